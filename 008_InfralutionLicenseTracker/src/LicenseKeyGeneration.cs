using System;
using System.Collections.Generic;
using Infralution.Licensing;
using Infralution.Licensing.CustomGenerator;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Generating and validating license keys with the licensing library
    /// </summary>
    public partial class LicenseKey
    {
        /// <summary>
        /// Generate and save keys for a product, with its default product info. The serial numbers
        /// continue from the base product's last serial number, which is raised to the last one used.
        /// </summary>
        /// <param name="distributor">The distributor the keys are issued to</param>
        /// <param name="product">The product (or variant) the keys are for</param>
        /// <param name="customer">The customer the keys are sold to (null if none)</param>
        /// <param name="sale">The sale the keys are for (null if none); the caller links the keys to it</param>
        /// <param name="quantity">The number of keys</param>
        /// <returns>The new keys</returns>
        public static List<LicenseKey> GenerateKeys(Distributor distributor, Product product, Customer customer, Sale sale, int quantity)
        {
            return GenerateKeys(distributor, product, customer, sale, quantity, product.DefaultProductInfo);
        }

        /// <summary>
        /// Generate and save keys for a product with the given product info. The product's custom
        /// generator, if it has one, is handed the customer and sale and may change the data of the
        /// keys or cancel.
        /// </summary>
        /// <param name="distributor">The distributor the keys are issued to</param>
        /// <param name="product">The product (or variant) the keys are for</param>
        /// <param name="customer">The customer the keys are sold to (null if none)</param>
        /// <param name="sale">The sale the keys are for (null if none); the caller links the keys to it</param>
        /// <param name="quantity">The number of keys</param>
        /// <param name="productInfo">The product info encoded in the keys (may be null)</param>
        /// <returns>The new keys, or null if the base product has no license parameters or the
        /// custom generator cancels</returns>
        public static List<LicenseKey> GenerateKeys(Distributor distributor, Product product, Customer customer, Sale sale,
                                                    int quantity, string productInfo)
        {
            Product baseProduct = product.BaseProduct;
            EncryptedLicenseParameters parameters = baseProduct.GetLicenseParameters();
            if (parameters == null)
            {
                return null;
            }
            CustomGeneratorData data = new CustomGeneratorData(product.Name);
            data.ProductInfo = productInfo;
            ICustomGenerator generator = product.GetCustomGenerator();
            if (generator != null && generator.SupportsGetLicenseKeyData())
            {
                generator.GetLicenseKeyData(data, customer, sale);
                if (data.Cancel)
                {
                    return null;
                }
                productInfo = data.ProductInfo;
            }
            AuthenticatedLicenseParameters authenticatedParameters = parameters as AuthenticatedLicenseParameters;
            int serialNo = baseProduct.LastSerialNo;
            LicenseKeyRecordset keys = new LicenseKeyRecordset(false);
            List<LicenseKey> result = new List<LicenseKey>();
            for (int i = 0; i < quantity; i++)
            {
                // serial numbers wrap round to 1 after the largest the parameters allow
                serialNo = (serialNo >= parameters.MaxSerialNo) ? 1 : serialNo + 1;
                LicenseKey key = keys.AddNew();
                key.Product_ID = product.ID;
                key.Distributor_ID = distributor.ID;
                key.SerialNo = serialNo;
                key.ProductInfo = productInfo;
                key.Comments = data.Comments;
                key.MaxAuthentications = data.MaxAuthentications;
                key.DateIssued = DateTime.Now;
                key.Key = (authenticatedParameters != null)
                    ? new AuthenticatedLicenseProvider().GenerateKey(authenticatedParameters, productInfo, serialNo)
                    : new EncryptedLicenseProvider().GenerateKey(parameters, productInfo, serialNo);
                key.Update(true);
                result.Add(key);
            }
            baseProduct.LastSerialNo = serialNo;
            return result;
        }

        /// <summary>
        /// Return the license that the given key holds, or null if the key is not valid for the
        /// given parameters
        /// </summary>
        /// <param name="provider">The provider of the product's licenses</param>
        /// <param name="parameters">The product's license parameters</param>
        /// <param name="key">The license key</param>
        public static EncryptedLicense ValidateLicenseKey(System.ComponentModel.LicenseProvider provider, EncryptedLicenseParameters parameters, string key)
        {
            return ((EncryptedLicenseProvider)provider).ValidateLicenseKey(parameters, key);
        }
    }
}
