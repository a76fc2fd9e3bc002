using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The products a distributor sells under its own references, with the names of the products
    /// </summary>
    public class DistributorProductRecordset : VirtualRecordset
    {
        /// <summary>
        /// Create a recordset of the products of the given distributor
        /// </summary>
        public DistributorProductRecordset(Distributor distributor)
            : base(LicenseDatabase.VirtualConnection, "DistributorProduct", "ID",
                   "SELECT DistributorProduct.*, Product.Name AS ProductName " +
                   "FROM DistributorProduct LEFT JOIN Product ON DistributorProduct.Product_ID=Product.ID")
        {
            SetFixedFilter("DistributorProduct.Distributor_ID = ?", distributor.ID);
            SortField = "ProductName";
        }

        /// <summary>
        /// Create a new product of the distributor, inserted by its Update
        /// </summary>
        public DistributorProduct AddNew()
        {
            return (DistributorProduct)NewRecord();
        }

        /// <summary>
        /// Create a distributor product record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new DistributorProduct();
        }
    }
}
