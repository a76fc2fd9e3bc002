using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A record linking a distributor's product code (its Reference) to a product. These records
    /// are deleted only along with their distributor.
    /// </summary>
    public class DistributorProduct : VirtualRecord
    {
        /// <summary>
        /// The name of the product
        /// </summary>
        public string ProductName
        {
            get { return this["ProductName"] as string; }
        }

        /// <summary>
        /// The ID of the product
        /// </summary>
        public int Product_ID
        {
            get { return Convert.ToInt32(this["Product_ID"]); }
            set { this["Product_ID"] = value; }
        }

        /// <summary>
        /// The distributor's own reference (product code) for the product
        /// </summary>
        public string Reference
        {
            get { return this["Reference"] as string; }
            set { this["Reference"] = value; }
        }

        /// <summary>
        /// Return the name of the product and the distributor's reference for it
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", ProductName, Reference);
        }
    }
}
