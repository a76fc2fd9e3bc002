using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Drop down list for selecting a distributor
    /// </summary>
    public class DistributorDropDownList : VirtualDropDownList
    {
        /// <summary>
        /// Constructor - create a new instance
        /// </summary>
        public DistributorDropDownList()
        {
            // With no open database the list is left without a data source and shows nothing.
            if (LicenseDatabase.IsOpen)
            {
                this.DataSource = new DistributorRecordset();
            }
        }

        /// <summary>
        /// Get and set the distributor by ID
        /// </summary>
        public int SelectedDistributorID
        {
            get
            {
                // Zero means no selection, or a selected item that is not a Distributor.
                Distributor distributor = this.SelectedItem as Distributor;
                return (distributor == null) ? 0 : distributor.ID;
            }
            set
            {
                DistributorRecordset distributors = this.DataSource as DistributorRecordset;
                if (distributors != null)
                {
                    int index = distributors.FindUsingPrimaryKey(value);
                    SelectedItem = (index < 0) ? null : distributors[index];
                }
            }
        }
    }
}
