using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Sales and evaluations, with the names of their customer, product and distributor
    /// </summary>
    /// <remarks>
    /// The sales reports apply the <see cref="VirtualRecordset.WhereClause"/> of the sales view to
    /// the same joins, so the two must stay alike.
    /// </remarks>
    public class SaleRecordset : VirtualRecordset
    {
        private const string Query =
            "SELECT Sale.*, Customer.LastName AS CustomerLastName, Customer.FirstName AS CustomerFirstName, " +
            "Customer.Email AS CustomerEmail, Customer.Country AS CustomerCountry, Customer.Company AS CustomerCompany, " +
            "Product.Name AS ProductName, Distributor.Name AS DistributorName " +
            "FROM ((Sale LEFT JOIN Customer ON Sale.Customer_ID=Customer.ID) LEFT JOIN Distributor ON Sale.Distributor_ID=Distributor.ID) " +
            "LEFT JOIN Product ON Sale.Product_ID=Product.ID";

        /// <summary>
        /// Create a recordset of all sales
        /// </summary>
        /// <param name="load">False for a recordset used only to add sales. The sales are read
        /// when first needed, so none are read for such a recordset.</param>
        public SaleRecordset(bool load)
            : base(LicenseDatabase.VirtualConnection, "Sale", "ID", Query)
        {
        }

        /// <summary>
        /// Create a recordset of the sales to the given customer
        /// </summary>
        public SaleRecordset(Customer customer) : this(false)
        {
            SetFixedFilter("Sale.Customer_ID = ?", customer.ID);
        }

        /// <summary>
        /// Create a new sale, inserted by its Update
        /// </summary>
        public Sale AddNew()
        {
            return (Sale)NewRecord();
        }

        /// <summary>
        /// Create a sale record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new Sale();
        }
    }
}
