using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A license key record, with the sale it was sold in (if any) and the names of its product,
    /// distributor and customer
    /// </summary>
    public partial class LicenseKey : VirtualRecord
    {
        /// <summary>
        /// Return the license key with the given ID, or null if there is none
        /// </summary>
        public static LicenseKey GetLicenseKey(int id)
        {
            LicenseKeyRecordset keys = new LicenseKeyRecordset(id);
            return (keys.Count == 0) ? null : keys[0] as LicenseKey;
        }

        /// <summary>
        /// The primary key
        /// </summary>
        public int ID
        {
            get { return Convert.ToInt32(this["ID"]); }
        }

        /// <summary>
        /// The license key text
        /// </summary>
        public string Key
        {
            get { return (string)this["Key"]; }
            set { this["Key"] = value; }
        }

        /// <summary>
        /// The ID of the product the key is for
        /// </summary>
        public int Product_ID
        {
            get { return Convert.ToInt32(this["Product_ID"]); }
            set { this["Product_ID"] = value; }
        }

        /// <summary>
        /// The ID of the distributor the key was issued to
        /// </summary>
        public int Distributor_ID
        {
            get { return Convert.ToInt32(this["Distributor_ID"]); }
            set { this["Distributor_ID"] = value; }
        }

        /// <summary>
        /// The serial number encoded in the key
        /// </summary>
        public int SerialNo
        {
            get { return Convert.ToInt32(this["SerialNo"]); }
            set { this["SerialNo"] = value; }
        }

        /// <summary>
        /// The product information encoded in the key
        /// </summary>
        public string ProductInfo
        {
            get { return (string)this["ProductInfo"]; }
            set { this["ProductInfo"] = value; }
        }

        /// <summary>
        /// Comments about the key
        /// </summary>
        public string Comments
        {
            get { return (string)this["Comments"]; }
            set { this["Comments"] = value; }
        }

        /// <summary>
        /// The date the key was issued
        /// </summary>
        public DateTime? DateIssued
        {
            get { return ToDate(this["DateIssued"]); }
            set { this["DateIssued"] = value; }
        }

        /// <summary>
        /// The number of authentications allowed, or null for unlimited
        /// </summary>
        public int? MaxAuthentications
        {
            get
            {
                object value = this["MaxAuthentications"];
                return (value == null) ? (int?)null : Convert.ToInt32(value);
            }
            set { this["MaxAuthentications"] = value; }
        }

        /// <summary>
        /// The number of authentications allowed, as shown to the user (blank for unlimited)
        /// </summary>
        public string MaxAuthenticationsText
        {
            get
            {
                int? max = MaxAuthentications;
                return (max == null) ? "" : max.Value.ToString();
            }
        }

        /// <summary>
        /// The ID of the customer the key was sold to, or 0 if it has not been sold
        /// </summary>
        public int Customer_ID
        {
            get
            {
                object value = this["Customer_ID"];
                return (value == null) ? 0 : Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// The date of the sale the key was sold in
        /// </summary>
        public DateTime? SaleDate
        {
            get { return ToDate(this["SaleDate"]); }
        }

        /// <summary>
        /// The type of license of the key's base product
        /// </summary>
        public LicenseType LicenseType
        {
            get { return Product.GetProduct(Product_ID).BaseProduct.LicenseType; }
        }

        /// <summary>
        /// The name of the product
        /// </summary>
        public string ProductName
        {
            get { return (string)this["ProductName"]; }
        }

        /// <summary>
        /// The name of the distributor
        /// </summary>
        public string DistributorName
        {
            get { return (string)this["DistributorName"]; }
        }

        /// <summary>
        /// The full name of the customer the key was sold to
        /// </summary>
        public string CustomerName
        {
            get { return Customer.FormatName((string)this["CustomerLastName"], (string)this["CustomerFirstName"]); }
        }

        /// <summary>
        /// Return the key text
        /// </summary>
        public override string ToString()
        {
            return Key;
        }

        /// <summary>
        /// Convert a field value to a nullable date
        /// </summary>
        internal static DateTime? ToDate(object value)
        {
            return (value == null) ? (DateTime?)null : Convert.ToDateTime(value);
        }
    }
}
