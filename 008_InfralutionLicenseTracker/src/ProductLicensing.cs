using System;
using Infralution.Licensing;
using Infralution.Licensing.CustomGenerator;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The license parameters of a product, kept as XML in its record
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// Return the product's license parameters (the authenticated ones for an authenticated
        /// product), or null if it has none
        /// </summary>
        public EncryptedLicenseParameters GetLicenseParameters()
        {
            string parameters = (string)this["LicenseParameters"];
            return string.IsNullOrEmpty(parameters) ? null : LicenseUtilities.ReadLicenseParameters(parameters);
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

        /// <summary>
        /// Return the custom generator of the product's keys (its own, or else its parent's), or
        /// null if it has none
        /// </summary>
        public ICustomGenerator GetCustomGenerator()
        {
            string typeName = (string)this["CustomGenerator"];
            if (string.IsNullOrEmpty(typeName))
            {
                return IsBaseProduct ? null : ParentProduct.GetCustomGenerator();
            }
            Type type = Type.GetType(typeName);
            if (type == null)
            {
                throw new TypeLoadException(string.Format("Cannot load CustomGenerator type ({0})", typeName));
            }
            ICustomGenerator generator = Activator.CreateInstance(type) as ICustomGenerator;
            if (generator == null)
            {
                throw new InvalidCastException(string.Format("CustomGenerator type ({0}) does not implement ICustomGenerator interface", typeName));
            }
            return generator;
        }
    }
}
