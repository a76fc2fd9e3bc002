/*
 * Looks up the key generator's user-interface strings by name from resources embedded in its own
 * assembly. A single ResourceManager is created on first use, and each string property passes its
 * own name to GetString, which resolves it for the current UI culture on every read.
 */
namespace Infralution.LicenseKeyGenerator.Properties
{
    using System.Resources;

    /// <summary>
    /// The strings of the License Key Generator (Resources.resx)
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// This stays null until ResourceManager is first read.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// The resource manager of Resources.resx
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                // The creation is not locked: two threads arriving together could each build a
                // manager and the last assignment wins, but both read the same resources, so the
                // strings returned are the same.
                if (_resourceManager == null)
                {
                    // The base name must match the namespace-qualified name of the embedded
                    // .resources; if none matches, GetString throws
                    // MissingManifestResourceException instead of returning a string.
                    _resourceManager = new ResourceManager("Infralution.LicenseKeyGenerator.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        private static string GetString(string name)
        {
            // Returns null when the name is found neither in the current culture's resources nor
            // in any fallback.
            return ResourceManager.GetString(name);
        }

        /// <summary>
        /// Nothing is cached per string, so a change of UI culture after startup takes effect on
        /// the next read of any of these properties.
        /// </summary>
        internal static string EvaluationMsg { get { return GetString("EvaluationMsg"); } }
        internal static string ErrorTitle { get { return GetString("ErrorTitle"); } }
        internal static string NullProductNameMsg { get { return GetString("NullProductNameMsg"); } }
        internal static string NullProductPasswordMsg { get { return GetString("NullProductPasswordMsg"); } }
        internal static string NullUrlMsg { get { return GetString("NullUrlMsg"); } }
        internal static string InvalidUrlMsg { get { return GetString("InvalidUrlMsg"); } }
        internal static string ServerSettingsTitle { get { return GetString("ServerSettingsTitle"); } }
        internal static string ServerSettingsFilter { get { return GetString("ServerSettingsFilter"); } }
        internal static string ConfigureSuccessMsg { get { return GetString("ConfigureSuccessMsg"); } }
        internal static string ConfigureErrorMsg { get { return GetString("ConfigureErrorMsg"); } }
        internal static string OpenSettingsTitle { get { return GetString("OpenSettingsTitle"); } }
        internal static string SettingsFilter { get { return GetString("SettingsFilter"); } }
        internal static string ReadErrorMsg { get { return GetString("ReadErrorMsg"); } }
        internal static string SaveSettingsTitle { get { return GetString("SaveSettingsTitle"); } }
        internal static string WriteErrorMsg { get { return GetString("WriteErrorMsg"); } }
    }
}
