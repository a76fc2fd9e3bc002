using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Infralution.Licensing
{
    /// <summary>
    /// A license for a key authenticated on a computer, signed by the authentication server
    /// </summary>
    /// <remarks>
    /// As XML: &lt;AuthenticatedLicense&gt; with ProductName, EncryptedLicenseKey, ComputerID, an optional
    /// ExpiryDate (UTC, "u" format) and, once signed, Signature.  The signature is an RSA PKCS#1 SHA-1
    /// signature, made with the server key of the product, of these values joined by line feeds.
    /// </remarks>
    public class AuthenticatedLicense : License
    {
        internal string _licenseKey;

        /// <summary>
        /// Create an unsigned license
        /// </summary>
        internal AuthenticatedLicense(string productName, string licenseKey, string computerID)
        {
            ProductName = productName;
            _licenseKey = licenseKey;
            ComputerID = computerID;
        }

        /// <summary>
        /// The name of the licensed product
        /// </summary>
        public string ProductName { get; internal set; }

        /// <summary>
        /// The license key that was authenticated
        /// </summary>
        public override string LicenseKey
        {
            get { return _licenseKey; }
        }

        /// <summary>
        /// The ID of the computer the license is authenticated on
        /// </summary>
        public string ComputerID { get; internal set; }

        /// <summary>
        /// The date the license expires (null if it never expires)
        /// </summary>
        internal DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// The server signature (base64) or null if the license is not signed
        /// </summary>
        internal string Signature { get; set; }

        /// <summary>
        /// True if the license carries a signature
        /// </summary>
        public bool Signed
        {
            get { return !string.IsNullOrEmpty(Signature); }
        }

        /// <summary>
        /// Nothing to release
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// The text covered by the signature
        /// </summary>
        internal string SignedText
        {
            get
            {
                string expiry = ExpiryDate.HasValue ? ExpiryDate.Value.ToString("u", CultureInfo.InvariantCulture) : "";
                return string.Join("\n", ProductName, LicenseKey, ComputerID, expiry);
            }
        }

        /// <summary>
        /// Check the signature with the server key of the parameters
        /// </summary>
        internal bool VerifySignature(AuthenticatedLicenseParameters parameters)
        {
            try
            {
                using (RSACryptoServiceProvider rsa = EncryptedLicenseParameters.CreateProvider(parameters.ServerRSAKeyXml))
                {
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(SignedText), new SHA1CryptoServiceProvider(),
                        Convert.FromBase64String(Signature));
                }
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Return the license as XML
        /// </summary>
        internal XElement ToElement()
        {
            XElement element = new XElement("AuthenticatedLicense",
                new XElement("ProductName", ProductName),
                new XElement("EncryptedLicenseKey", LicenseKey),
                new XElement("ComputerID", ComputerID));
            if (ExpiryDate.HasValue) element.Add(new XElement("ExpiryDate", ExpiryDate.Value.ToString("u", CultureInfo.InvariantCulture)));
            if (Signed) element.Add(new XElement("Signature", Signature));
            return element;
        }

        /// <summary>
        /// Read a license from its XML
        /// </summary>
        internal static AuthenticatedLicense FromElement(XElement element)
        {
            AuthenticatedLicense license = new AuthenticatedLicense((string)element.Element("ProductName"),
                (string)element.Element("EncryptedLicenseKey"), (string)element.Element("ComputerID"));
            string expiry = (string)element.Element("ExpiryDate");
            if (!string.IsNullOrEmpty(expiry))
            {
                license.ExpiryDate = DateTime.ParseExact(expiry, "u", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            }
            license.Signature = (string)element.Element("Signature");
            return license;
        }
    }
}
