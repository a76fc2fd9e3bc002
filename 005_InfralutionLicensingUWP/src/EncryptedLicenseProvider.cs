using System.IO;
using System.Threading.Tasks;
using Windows.Storage;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// Validates the encrypted license keys of a product (see the licensing library's
    /// EncryptedLicenseProvider) and installs a valid key in a license file of the app's local folder
    /// </summary>
    public class EncryptedLicenseProvider : Infralution.Licensing.EncryptedLicenseProvider
    {
        /// <summary>
        /// Create a provider for the given parameters
        /// </summary>
        /// <param name="parameters">The license parameters of the product</param>
        /// <param name="licenseFile">The name of the license file in the app's local folder (License.lic if null)</param>
        public EncryptedLicenseProvider(EncryptedLicenseParameters parameters, string licenseFile)
            : base(parameters, licenseFile)
        {
        }

        /// <summary>
        /// The license parameters of the product
        /// </summary>
        public EncryptedLicenseParameters Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// The path of the license file
        /// </summary>
        private string LicenseFilePath
        {
            get { return Path.Combine(ApplicationData.Current.LocalFolder.Path, string.IsNullOrEmpty(_licenseFile) ? "License.lic" : _licenseFile); }
        }

        /// <summary>
        /// Validate a license key
        /// </summary>
        /// <returns>The license of the key, or null if the key is not valid</returns>
        public EncryptedLicense ValidateLicenseKey(string licenseKey)
        {
            return ValidateLicenseKey(_parameters, licenseKey);
        }

        /// <summary>
        /// Install a license: its key is written to the license file
        /// </summary>
        public async Task InstallLicenseAsync(EncryptedLicense license)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LicenseFilePath));
            await File.WriteAllTextAsync(LicenseFilePath, license.LicenseKey);
        }

        /// <summary>
        /// Uninstall the license: the license file is deleted
        /// </summary>
        public async Task UninstallLicenseAsync()
        {
            await LicenseUtilities.UninstallLicenseFileAsync(LicenseFilePath);
        }
    }
}
