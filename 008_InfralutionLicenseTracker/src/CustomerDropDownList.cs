using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Drop down list for selecting a customer
    /// </summary>
    public class CustomerDropDownList : VirtualDropDownList
    {
        /// <summary>
        /// Constructor - create a new instance
        /// </summary>
        public CustomerDropDownList()
        {
            // With no open database the list is left without a data source and shows nothing.
            if (LicenseDatabase.IsOpen)
            {
                this.DataSource = new CustomerRecordset();
            }
        }

        /// <summary>
        /// Get and set the customer by ID
        /// </summary>
        public int SelectedCustomerID
        {
            get
            {
                // Zero means no selection, or a selected item that is not a Customer.
                Customer customer = this.SelectedItem as Customer;
                return (customer == null) ? 0 : customer.ID;
            }
            set
            {
                if (LicenseDatabase.IsOpen)
                {
                    SelectedItem = Customer.GetCustomer(value);
                }
            }
        }
    }
}
