using System.ComponentModel;

namespace Infralution.Licensing
{
    /// <summary>
    /// A license given by a valid encrypted license key
    /// </summary>
    public class EncryptedLicense : License
    {
        private string _licenseKey;

        /// <summary>
        /// Create a license for a validated key
        /// </summary>
        internal EncryptedLicense(string licenseKey, int serialNo, string productInfo)
        {
            _licenseKey = licenseKey;
            SerialNo = serialNo;
            ProductInfo = productInfo;
        }

        /// <summary>
        /// The license key
        /// </summary>
        public override string LicenseKey
        {
            get { return _licenseKey; }
        }

        /// <summary>
        /// The serial number carried by the key
        /// </summary>
        public int SerialNo { get; private set; }

        /// <summary>
        /// The product info carried by the key (null if none)
        /// </summary>
        public string ProductInfo { get; private set; }

        /// <summary>
        /// Nothing to release
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
