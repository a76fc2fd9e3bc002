using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Infralution.Licensing
{
    /// <summary>
    /// Generates keys for authenticated licenses, authenticates them with the authentication server
    /// and reads, writes, signs and checks the licenses
    /// </summary>
    /// <remarks>
    /// The keys are encrypted license keys (see <see cref="EncryptedLicenseProvider"/>).
    /// </remarks>
    public class AuthenticatedLicenseProvider : EncryptedLicenseProvider
    {
        /// <summary>
        /// Create a provider - it uses the parameters passed to each call or, failing those,
        /// <see cref="Parameters"/>
        /// </summary>
        public AuthenticatedLicenseProvider()
        {
        }

        /// <summary>
        /// Create a provider for the given parameters
        /// </summary>
        /// <param name="parameters">The license parameters of the product</param>
        /// <param name="licenseFile">The license file of the product (may be null)</param>
        public AuthenticatedLicenseProvider(AuthenticatedLicenseParameters parameters, string licenseFile)
            : base(parameters, licenseFile)
        {
        }

        /// <summary>
        /// The parameters used by providers created without parameters
        /// </summary>
        public static AuthenticatedLicenseParameters Parameters { get; set; }

        /// <summary>
        /// The parameters of this provider
        /// </summary>
        private AuthenticatedLicenseParameters CurrentParameters
        {
            get { return (_parameters as AuthenticatedLicenseParameters) ?? Parameters; }
        }

        /// <summary>
        /// Generate a license key
        /// </summary>
        /// <param name="parameters">The license parameters of the product</param>
        /// <param name="productInfo">Product information carried by the key (may be null)</param>
        /// <param name="serialNo">The serial number</param>
        public string GenerateKey(AuthenticatedLicenseParameters parameters, string productInfo, int serialNo)
        {
            return base.GenerateKey(parameters, productInfo, serialNo);
        }

        /// <summary>
        /// Authenticate a license key for a computer with the authentication server of the parameters
        /// </summary>
        /// <param name="licenseKey">The license key</param>
        /// <param name="computerID">The ID of the computer</param>
        /// <returns>The signed license, or null if the server refused the key</returns>
        /// <exception cref="AuthenticationsExceededException">The key has been authenticated on too many computers</exception>
        public AuthenticatedLicense AuthenticateKeyOnComputer(string licenseKey, string computerID)
        {
            string xml = new AuthenticationService().Authenticate(CurrentParameters, computerID, licenseKey);
            return (xml == null) ? null : AuthenticatedLicense.FromElement(XElement.Parse(xml));
        }

        /// <summary>
        /// Sign a license for a computer with the server key of the parameters
        /// </summary>
        /// <param name="parameters">The full license parameters (holding the private server key)</param>
        /// <param name="licenseKey">The license key</param>
        /// <param name="computerID">The ID of the computer</param>
        /// <param name="expiryDate">The date the license expires (null if it never expires)</param>
        /// <returns>The signed license, or null if the key is not valid for the parameters</returns>
        public AuthenticatedLicense SignLicense(AuthenticatedLicenseParameters parameters, string licenseKey, string computerID,
            DateTime? expiryDate = null)
        {
            if (ValidateLicenseKey(parameters, licenseKey) == null) return null;
            AuthenticatedLicense license = new AuthenticatedLicense(parameters.ProductName, licenseKey, computerID);
            license.ExpiryDate = expiryDate;
            using (RSACryptoServiceProvider rsa = EncryptedLicenseParameters.CreateProvider(parameters.ServerRSAKeyXml))
            {
                byte[] signature = rsa.SignData(Encoding.UTF8.GetBytes(license.SignedText), new SHA1CryptoServiceProvider());
                license.Signature = Convert.ToBase64String(signature);
            }
            return license;
        }

        /// <summary>
        /// Read a license file
        /// </summary>
        /// <returns>The license, or null if the file is missing or is not a license</returns>
        public AuthenticatedLicense ReadLicense(string licenseFile)
        {
            try
            {
                return AuthenticatedLicense.FromElement(XElement.Load(licenseFile));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Write a license file
        /// </summary>
        public void WriteLicense(string licenseFile, AuthenticatedLicense license)
        {
            license.ToElement().Save(licenseFile);
        }

        /// <summary>
        /// Return the license in the license file given to the constructor if it is valid on this computer
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            AuthenticatedLicense license = ReadLicense(_licenseFile);
            return IsValid(license, CurrentParameters) ? license : null;
        }

        /// <summary>
        /// Check a license: for the product, signed by its server, for this computer and not expired
        /// </summary>
        internal static bool IsValid(AuthenticatedLicense license, AuthenticatedLicenseParameters parameters)
        {
            if (license == null || !license.Signed || license.ProductName != parameters.ProductName) return false;
            if (!string.Equals(license.ComputerID, LicenseUtilities.ComputerID, StringComparison.OrdinalIgnoreCase)) return false;
            if (license.ExpiryDate.HasValue && license.ExpiryDate.Value < DateTime.UtcNow) return false;
            return license.VerifySignature(parameters);
        }
    }
}
