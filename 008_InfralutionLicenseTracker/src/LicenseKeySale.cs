using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A record linking a license key to the sale it was sold in
    /// </summary>
    public class LicenseKeySale : VirtualRecord
    {
        /// <summary>
        /// Delete the links of a sale to its license keys
        /// </summary>
        public static void Delete(Sale sale)
        {
            LicenseDatabase.Execute("DELETE FROM LicenseKeySale WHERE Sale_ID = ?", sale.ID);
        }

        /// <summary>
        /// Delete the link of a sale to a license key
        /// </summary>
        public static void Delete(Sale sale, LicenseKey licenseKey)
        {
            LicenseDatabase.Execute("DELETE FROM LicenseKeySale WHERE Sale_ID = ? AND LicenseKey_ID = ?", sale.ID, licenseKey.ID);
        }

        /// <summary>
        /// The ID of the license key (the primary key)
        /// </summary>
        public int LicenseKey_ID
        {
            get { return Convert.ToInt32(this["LicenseKey_ID"]); }
            set { this["LicenseKey_ID"] = value; }
        }

        /// <summary>
        /// The ID of the sale
        /// </summary>
        public int Sale_ID
        {
            get { return Convert.ToInt32(this["Sale_ID"]); }
            set { this["Sale_ID"] = value; }
        }
    }
}
