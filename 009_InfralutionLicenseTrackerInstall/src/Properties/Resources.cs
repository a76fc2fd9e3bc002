using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Infralution.LicenseTracker.Installer.Properties
{
    /// <summary>
    /// The installer's strings (Resources.resx) and images
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        /// <summary>
        /// The resource manager of Resources.resx
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("Infralution.LicenseTracker.Installer.Properties.Resources",
                                                           typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        private static string GetString(string name)
        {
            return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        internal static string UnhandledExceptionTitle { get { return GetString("UnhandledExceptionTitle"); } }
        internal static string UnhandledExceptionMsg { get { return GetString("UnhandledExceptionMsg"); } }
        internal static string ConnectionErrorTitle { get { return GetString("ConnectionErrorTitle"); } }
        internal static string ConnectionErrorMsg { get { return GetString("ConnectionErrorMsg"); } }
        internal static string ExistingConnectionErrorMsg { get { return GetString("ExistingConnectionErrorMsg"); } }
        internal static string CopyTableProgressMsg { get { return GetString("CopyTableProgressMsg"); } }
        internal static string UpgradingDatabaseSchemaMsg { get { return GetString("UpgradingDatabaseSchemaMsg"); } }
        internal static string ProgressCompleteMsg { get { return GetString("ProgressCompleteMsg"); } }
        internal static string AccessLocationTitle { get { return GetString("AccessLocationTitle"); } }
        internal static string AccessLocationFilter { get { return GetString("AccessLocationFilter"); } }
        internal static string CancelTitle { get { return GetString("CancelTitle"); } }
        internal static string CancelMsg { get { return GetString("CancelMsg"); } }
        internal static string CancelNoDatabaseMsg { get { return GetString("CancelNoDatabaseMsg"); } }

        /// <summary>
        /// The image of the page headers (a blank placeholder: the art is not in the repository)
        /// </summary>
        internal static Bitmap Installer_48 { get { return new Bitmap(48, 48); } }

        /// <summary>
        /// The side bar of the welcome page (a blank placeholder: the art is not in the repository)
        /// </summary>
        internal static Bitmap SideBar { get { return new Bitmap(164, 314); } }
    }
}
