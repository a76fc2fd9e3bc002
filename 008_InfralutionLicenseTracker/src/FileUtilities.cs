using System;
using System.IO;
using System.Windows.Forms;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Locates the settings files of the authentication and IPN servers
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>
        /// Ask the user for the settings file of the authentication server
        /// </summary>
        /// <returns>The chosen file, or null if the user cancelled</returns>
        public static string GetAuthenticationSettingsFile()
        {
            return GetSettingsFile(Resources.AuthenticationSettingsTitle, "AuthenticationServer");
        }

        /// <summary>
        /// Ask the user for the settings file (ipn.settings) of the IPN server
        /// </summary>
        /// <returns>The chosen file, or null if the user cancelled</returns>
        public static string GetIpnSettingsFile()
        {
            return GetSettingsFile(Resources.IpnSettingsTitle, "IpnServer");
        }

        /// <summary>
        /// Ask for a settings file, starting in the data folder where the server is installed
        /// </summary>
        private static string GetSettingsFile(string title, string server)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = title;
            dialog.Filter = Resources.SettingsFileFilter;
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
                @"\Infralution\Infralution Licensing System\" + server + @"\App_Data";
            return (dialog.ShowDialog() == DialogResult.OK) ? dialog.FileName : null;
        }
    }
}
