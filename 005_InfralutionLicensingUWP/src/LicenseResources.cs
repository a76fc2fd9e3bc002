/*
 * Supplies the localized strings used by the licensing code, each exposed as a static read-only
 * property that looks up a resource key. A static constructor picks one ResourceLoader, once, on
 * first use of any property. It decides by comparing the assembly that holds the running
 * application's type with the assembly holding this class. Every property then asks that shared
 * loader for its key on each read, so nothing is cached in this class. Adding a string means
 * adding both a property and a matching resource entry.
 */
using Windows.ApplicationModel.Resources;
using Windows.UI.Xaml;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// This class is provides resources to the License class and related
    /// classes, dialogs, and controls.
    /// </summary>
    public class LicenseResources
    {
        // Resources are loaded from the application's own "LicenseResources" map when this class
        // is compiled into the application, otherwise from this library's "LicenseResources" map.
        static private ResourceLoader resourceLoader;
        /// <summary>
        /// Runs once, before the first property read, and reads Application.Current, so the
        /// application object must already exist; if this constructor throws, every later property
        /// access fails with a TypeInitializationException.
        /// </summary>
        static LicenseResources()
        {
            var appTypeName = Application.Current.GetType().AssemblyQualifiedName;
            // An assembly-qualified name has the form type, assembly, then further comma-separated
            // details, so element 1 is the assembly name with its leading space; for example
            // "MyApp.App, MyApp, ..." gives " MyApp".
            var appAssemblyName = appTypeName.Split(',')[1];
            // The same split on this class's own qualified name gives the assembly this class was
            // compiled into.
            var resourceTypeName = typeof(LicenseResources).AssemblyQualifiedName;
            var resourceAssemblyName = resourceTypeName.Split(',')[1];

            // Both sides keep the leading space, so the comparison is exact and case-sensitive; in
            // the matching case GetForCurrentView binds to the calling thread's view, so the first
            // property read must then come from a thread that has one.
            if (appAssemblyName.Equals(resourceAssemblyName))
                resourceLoader = ResourceLoader.GetForCurrentView("LicenseResources");
            else
                // the assembly name follows ", " in the qualified name: trimmed, so that the map is found
                resourceLoader = ResourceLoader.GetForViewIndependentUse(resourceAssemblyName.Trim() + "/LicenseResources");
        }

        /// <summary>
        /// Each getter passes a literal key rather than the property name, so renaming a property
        /// does not change what it loads; the key must exist in whichever map the static
        /// constructor selected.
        /// </summary>
        public static string AuthenticatingTxt { get { return resourceLoader.GetString("AuthenticatingTxt"); } }
        public static string AuthenticationErrorMsg { get { return resourceLoader.GetString("AuthenticationErrorMsg"); } }
        public static string AuthenticationErrorTitle { get { return resourceLoader.GetString("AuthenticationErrorTitle"); } }
        public static string AuthenticationsExceededMsg { get { return resourceLoader.GetString("AuthenticationsExceededMsg"); } }
        public static string CancelTxt { get { return resourceLoader.GetString("CancelTxt"); } }
        public static string ConfirmUninstallMsg { get { return resourceLoader.GetString("ConfirmUninstallMsg"); } }
        public static string ConfirmUninstallTitle { get { return resourceLoader.GetString("ConfirmUninstallTitle"); } }
        public static string ConnectionErrorMsg { get { return resourceLoader.GetString("ConnectionErrorMsg"); } }        
        public static string DeauthenticatingTxt { get { return resourceLoader.GetString("DeauthenticatingTxt"); } }
        public static string DeauthenticationConnectionErrorMsg { get { return resourceLoader.GetString("DeauthenticationConnectionErrorMsg"); } }
        /// <summary>
        /// Messages and titles are separate keys, such as DeauthenticationErrorMsg and
        /// DeauthenticationErrorTitle, so a caller showing both makes two lookups.
        /// </summary>
        public static string DeauthenticationErrorMsg { get { return resourceLoader.GetString("DeauthenticationErrorMsg"); } }
        public static string DeauthenticationErrorTitle { get { return resourceLoader.GetString("DeauthenticationErrorTitle"); } }
        public static string DeauthenticationsExceededMsg { get { return resourceLoader.GetString("DeauthenticationsExceededMsg"); } }
        public static string EvaluationExpiredMsg { get { return resourceLoader.GetString("EvaluationExpiredMsg"); } }
        public static string EvaluationInvalidMsg { get { return resourceLoader.GetString("EvaluationInvalidMsg"); } }
        public static string ExpiresTxt { get { return resourceLoader.GetString("ExpiresTxt"); } }
        public static string FloatingLicenseErrorTxt { get { return resourceLoader.GetString("FloatingLicenseErrorTxt"); } }
        public static string InvalidAuthenticationKeyMsg { get { return resourceLoader.GetString("InvalidAuthenticationKeyMsg"); } }
        public static string InvalidAuthenticationKeyTitle { get { return resourceLoader.GetString("InvalidAuthenticationKeyTitle"); } }
        public static string InvalidComputerMsg { get { return resourceLoader.GetString("InvalidComputerMsg"); } }
        public static string InvalidILSFile { get { return resourceLoader.GetString("InvalidILSFile"); } }
        public static string InvalidKeyMsg { get { return resourceLoader.GetString("InvalidKeyMsg"); } }
        public static string InvalidKeyTitle { get { return resourceLoader.GetString("InvalidKeyTitle"); } }
        public static string InvalidLicenseTitle { get { return resourceLoader.GetString("InvalidLicenseTitle"); } }
        public static string InvalidProductMsg { get { return resourceLoader.GetString("InvalidProductMsg"); } }
        public static string InvalidSignatureMsg { get { return resourceLoader.GetString("InvalidSignatureMsg"); } }
        public static string LicenseExpiredExceptionMsg { get { return resourceLoader.GetString("LicenseExpiredExceptionMsg"); } }        
        public static string LicenseExpiredMsg { get { return resourceLoader.GetString("LicenseExpiredMsg"); } }
        public static string LicenseFile { get { return resourceLoader.GetString("LicenseFile"); } }
        public static string LicenseFilesText { get { return resourceLoader.GetString("LicenseFilesText"); } }        
        public static string LicenseRevokedMsg { get { return resourceLoader.GetString("LicenseRevokedMsg"); } }
        public static string LoadLicenseTitle { get { return resourceLoader.GetString("LoadLicenseTitle"); } }
        public static string NoTxt { get { return resourceLoader.GetString("NoTxt"); } }
        public static string ReadErrorMsg { get { return resourceLoader.GetString("ReadErrorMsg"); } }
        public static string ReadErrorTitle { get { return resourceLoader.GetString("ReadErrorTitle"); } }
        public static string ReadXmlErrorMsg { get { return resourceLoader.GetString("ReadXmlErrorMsg"); } }
        public static string SaveLicenseTitle { get { return resourceLoader.GetString("SaveLicenseTitle"); } }
        /// <summary>
        /// The Status keys are separate entries, one per status text; this class maps no status
        /// value to a key and only returns the text for the key named.
        /// </summary>
        public static string StatusExpiredTxt { get { return resourceLoader.GetString("StatusExpiredTxt"); } }
        public static string StatusInvalidComputerTxt { get { return resourceLoader.GetString("StatusInvalidComputerTxt"); } }
        public static string StatusInvalidKeyTxt { get { return resourceLoader.GetString("StatusInvalidKeyTxt"); } }
        public static string StatusInvalidProductTxt { get { return resourceLoader.GetString("StatusInvalidProductTxt"); } }
        public static string StatusInvalidSignatureTxt { get { return resourceLoader.GetString("StatusInvalidSignatureTxt"); } }
        public static string StatusNoneTxt { get { return resourceLoader.GetString("StatusNoneTxt"); } }
        public static string StatusUnauthenticatedTxt { get { return resourceLoader.GetString("StatusUnauthenticatedTxt"); } }
        public static string StatusValidFloatingTxt { get { return resourceLoader.GetString("StatusValidFloatingTxt"); } }        
        public static string StatusValidTxt { get { return resourceLoader.GetString("StatusValidTxt"); } }
        public static string TerminalServicesNotAllowedMsg { get { return resourceLoader.GetString("TerminalServicesNotAllowedMsg"); } }
        public static string UnauthenticatedLicenseMsg { get { return resourceLoader.GetString("UnauthenticatedLicenseMsg"); } }
        public static string UninstallErrorMsg { get { return resourceLoader.GetString("UninstallErrorMsg"); } }
        public static string UninstallErrorTitle { get { return resourceLoader.GetString("UninstallErrorTitle"); } }
        public static string UninstallLicenseMsg { get { return resourceLoader.GetString("UninstallLicenseMsg"); } }        
        public static string WaitTxt { get { return resourceLoader.GetString("WaitTxt"); } }
        public static string WriteErrorMsg { get { return resourceLoader.GetString("WriteErrorMsg"); } }
        public static string WriteErrorTitle { get { return resourceLoader.GetString("WriteErrorTitle"); } }
        /// <summary>
        /// Because the loader is chosen once, every string here comes from that single map for as
        /// long as the class stays loaded; entries in the other map are never consulted.
        /// </summary>
        public static string YesTxt { get { return resourceLoader.GetString("YesTxt"); } }
    }
}
