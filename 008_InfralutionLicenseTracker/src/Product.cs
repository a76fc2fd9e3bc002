using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A product record. A product with a parent is a variant of its base product, and takes its
    /// license parameters and serial numbers from it.
    /// </summary>
    public partial class Product : VirtualRecord
    {
        /// <summary>
        /// Return the product with the given ID, or null if there is none
        /// </summary>
        public static Product GetProduct(int id)
        {
            ProductRecordset products = new ProductRecordset("ID = ?", id);
            return (products.Count == 0) ? null : products[0] as Product;
        }

        /// <summary>
        /// Return the product with the given name, or null if there is none
        /// </summary>
        public static Product GetProductByName(string name)
        {
            ProductRecordset products = new ProductRecordset("Name = ?", name);
            return (products.Count == 0) ? null : products[0] as Product;
        }

        /// <summary>
        /// The primary key
        /// </summary>
        public int ID
        {
            get { return Convert.ToInt32(this["ID"]); }
        }

        /// <summary>
        /// The name of the product
        /// </summary>
        public string Name
        {
            get { return (string)this["Name"]; }
            set { this["Name"] = value; }
        }

        /// <summary>
        /// The ID of the parent product, or null for a base product
        /// </summary>
        public int? Parent_ID
        {
            get
            {
                object value = this["Parent_ID"];
                return (value == null) ? (int?)null : Convert.ToInt32(value);
            }
            set { this["Parent_ID"] = value; }
        }

        /// <summary>
        /// The type of license keys issued for the product
        /// </summary>
        public LicenseType LicenseType
        {
            get { return (LicenseType)Convert.ToInt32(this["LicenseType"]); }
            set { this["LicenseType"] = (int)value; }
        }

        /// <summary>
        /// True if keys are generated when the product is sold
        /// </summary>
        public bool GenerateKeyOnSale
        {
            get { return Convert.ToBoolean(this["GenerateKeyOnSale"]); }
            set { this["GenerateKeyOnSale"] = value; }
        }

        /// <summary>
        /// The serial number of the last key issued
        /// </summary>
        public int LastSerialNo
        {
            get { return Convert.ToInt32(this["LastSerialNo"]); }
            set { this["LastSerialNo"] = value; }
        }

        /// <summary>
        /// Comments about the product
        /// </summary>
        public string Comments
        {
            get { return (string)this["Comments"]; }
            set { this["Comments"] = value; }
        }

        /// <summary>
        /// The product information put into new keys
        /// </summary>
        public string DefaultProductInfo
        {
            get { return (string)this["DefaultProductInfo"]; }
            set { this["DefaultProductInfo"] = value; }
        }

        /// <summary>
        /// The item name of the product in instant payment notifications
        /// </summary>
        public string IpnItemName
        {
            get { return (string)this["IpnItemName"]; }
            set { this["IpnItemName"] = value; }
        }

        /// <summary>
        /// The item number of the product in instant payment notifications
        /// </summary>
        public string IpnItemNumber
        {
            get { return (string)this["IpnItemNumber"]; }
            set { this["IpnItemNumber"] = value; }
        }

        /// <summary>
        /// The item number a buyer must already own to buy this product
        /// </summary>
        public string IpnPrerequisiteItemNumber
        {
            get { return (string)this["IpnPrerequisiteItemNumber"]; }
            set { this["IpnPrerequisiteItemNumber"] = value; }
        }

        /// <summary>
        /// The download location sent to buyers
        /// </summary>
        public string IpnDownloadLocation
        {
            get { return (string)this["IpnDownloadLocation"]; }
            set { this["IpnDownloadLocation"] = value; }
        }

        /// <summary>
        /// The download password sent to buyers
        /// </summary>
        public string IpnDownloadPassword
        {
            get { return (string)this["IpnDownloadPassword"]; }
            set { this["IpnDownloadPassword"] = value; }
        }

        /// <summary>
        /// The email template sent to buyers
        /// </summary>
        public string IpnEmailTemplate
        {
            get { return (string)this["IpnEmailTemplate"]; }
            set { this["IpnEmailTemplate"] = value; }
        }

        /// <summary>
        /// The price of one unit
        /// </summary>
        public decimal IpnCostPerUnit
        {
            get { return Convert.ToDecimal(this["IpnCostPerUnit"]); }
            set { this["IpnCostPerUnit"] = value; }
        }

        /// <summary>
        /// True if a purchase of the product is an upgrade
        /// </summary>
        public bool IpnIsUpgrade
        {
            get { return Convert.ToBoolean(this["IpnIsUpgrade"]); }
            set { this["IpnIsUpgrade"] = value; }
        }

        /// <summary>
        /// The number of licenses in one unit
        /// </summary>
        public int IpnPackageQuantity
        {
            get { return Convert.ToInt32(this["IpnPackageQuantity"]); }
            set { this["IpnPackageQuantity"] = value; }
        }

        /// <summary>
        /// True if the product has no parent
        /// </summary>
        public bool IsBaseProduct
        {
            get { return Parent_ID == null; }
        }

        /// <summary>
        /// The parent product, or null for a base product
        /// </summary>
        public Product ParentProduct
        {
            get { return IsBaseProduct ? null : GetProduct(Parent_ID.Value); }
        }

        /// <summary>
        /// The base product: this product itself if it has no parent
        /// </summary>
        public Product BaseProduct
        {
            get { return IsBaseProduct ? this : ParentProduct.BaseProduct; }
        }

        /// <summary>
        /// The variants of this product
        /// </summary>
        public ProductRecordset VariantProducts
        {
            get { return new ProductRecordset("Parent_ID = ?", ID); }
        }

        /// <summary>
        /// Return the name
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
