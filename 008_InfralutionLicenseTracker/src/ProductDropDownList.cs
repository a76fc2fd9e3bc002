using System.Windows.Forms;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
	/// <summary>
	/// Drop down list for selecting a product
	/// </summary>
	public class ProductDropDownList : VirtualDropDownList
	{
		/// <summary>
		/// Constructor - create a new instance
		/// </summary>
		public ProductDropDownList()
		{
			// With no open database the list is left without a data source and shows nothing.
			if (LicenseDatabase.IsOpen)
            {
			    this.DataSource = ProductRecordset.NonImportProducts();
            }
		}

        /// <summary>
        /// Get and set the product by ID
        /// </summary>
        public int SelectedProductID
        {
            get
            {
            // Zero means no selection, or a selected item that is not a Product.
            Product product = this.SelectedItem as Product;
                if (product != null)
                {
                    return product.ID;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // While the database is closed, setting this does nothing and the current
                // selection stays.
                if (LicenseDatabase.IsOpen)
                {
                    SelectedItem = Product.GetProduct(value);
                }
            }
        }
	}
}
