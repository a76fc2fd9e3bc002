using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The customers, ordered by name
    /// </summary>
    public class CustomerRecordset : VirtualRecordset
    {
        /// <summary>
        /// Create a recordset of all customers
        /// </summary>
        public CustomerRecordset()
            : base(LicenseDatabase.VirtualConnection, "Customer", "ID", "SELECT * FROM Customer")
        {
            SortField = "LastName, FirstName";
        }

        /// <summary>
        /// Create a recordset of the customer with the given ID
        /// </summary>
        internal CustomerRecordset(int id) : this()
        {
            SetFixedFilter("Customer.ID = ?", id);
        }

        /// <summary>
        /// Create a new customer, inserted by its Update
        /// </summary>
        public Customer AddNew()
        {
            return (Customer)NewRecord();
        }

        /// <summary>
        /// Create a customer record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new Customer();
        }
    }
}
