using Infralution.Licensing;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The license parameters of a product, kept as XML in its record
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// Return the product's license parameters (the authenticated ones for an authenticated product)
        /// </summary>
        public EncryptedLicenseParameters GetLicenseParameters()
        {
            return LicenseUtilities.ReadLicenseParameters((string)this["LicenseParameters"]);
        }

        /// <summary>
        /// Return the provider of the product's licenses
        /// </summary>
        public System.ComponentModel.LicenseProvider GetLicenseProvider()
        {
            if (LicenseType == LicenseType.AuthenticatedLicense)
            {
                return new AuthenticatedLicenseProvider();
            }
            return new EncryptedLicenseProvider();
        }
    }
}
