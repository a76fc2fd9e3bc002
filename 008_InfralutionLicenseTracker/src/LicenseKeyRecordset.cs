using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// License keys, with the sale and customer they were sold to and the names of their product
    /// and distributor
    /// </summary>
    /// <remarks>
    /// Filters may name the fields of Sale and Customer; the fields that LicenseKey shares with
    /// Sale are written LicenseKey.Product_ID and LicenseKey.Distributor_ID.
    /// </remarks>
    public class LicenseKeyRecordset : VirtualRecordset
    {
        private const string Query =
            "SELECT LicenseKey.*, Sale.Customer_ID AS Customer_ID, Sale.[Date] AS SaleDate, " +
            "Customer.LastName AS CustomerLastName, Customer.FirstName AS CustomerFirstName, " +
            "Product.Name AS ProductName, Distributor.Name AS DistributorName " +
            "FROM ((((LicenseKey LEFT JOIN LicenseKeySale ON LicenseKey.ID=LicenseKeySale.LicenseKey_ID) " +
            "LEFT JOIN Sale ON LicenseKeySale.Sale_ID=Sale.ID) LEFT JOIN Customer ON Sale.Customer_ID=Customer.ID) " +
            "LEFT JOIN Product ON LicenseKey.Product_ID=Product.ID) LEFT JOIN Distributor ON LicenseKey.Distributor_ID=Distributor.ID";

        /// <summary>
        /// Create a recordset of all license keys
        /// </summary>
        /// <param name="load">False for a recordset used only to add keys. The keys are read
        /// when first needed, so none are read for such a recordset.</param>
        public LicenseKeyRecordset(bool load)
            : base(LicenseDatabase.VirtualConnection, "LicenseKey", "ID", Query)
        {
        }

        /// <summary>
        /// Create a recordset of the keys sold in the given sale
        /// </summary>
        public LicenseKeyRecordset(Sale sale) : this(false)
        {
            SetFixedFilter("LicenseKeySale.Sale_ID = ?", sale.ID);
        }

        /// <summary>
        /// Create a recordset of the key with the given ID
        /// </summary>
        internal LicenseKeyRecordset(int id) : this(false)
        {
            SetFixedFilter("LicenseKey.ID = ?", id);
        }

        /// <summary>
        /// Create a new license key, inserted by its Update
        /// </summary>
        public LicenseKey AddNew()
        {
            return (LicenseKey)NewRecord();
        }

        /// <summary>
        /// Create a license key record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new LicenseKey();
        }
    }
}
