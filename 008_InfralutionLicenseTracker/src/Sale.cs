using System;
using Infralution.VirtualData;
using Infralution.Licensing.CustomGenerator;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A sale or evaluation record
    /// </summary>
    public class Sale : VirtualRecord, ISale
    {
        /// <summary>
        /// The primary key
        /// </summary>
        public int ID
        {
            get { return Convert.ToInt32(this["ID"]); }
        }

        /// <summary>
        /// The date of the sale
        /// </summary>
        public DateTime Date
        {
            get { return Convert.ToDateTime(this["Date"]); }
            set { this["Date"] = value; }
        }

        /// <summary>
        /// The ID of the customer (0 for none)
        /// </summary>
        public int Customer_ID
        {
            get { return Convert.ToInt32(this["Customer_ID"]); }
            set { this["Customer_ID"] = value; }
        }

        /// <summary>
        /// The ID of the product sold
        /// </summary>
        public int Product_ID
        {
            get { return Convert.ToInt32(this["Product_ID"]); }
            set { this["Product_ID"] = value; }
        }

        /// <summary>
        /// The ID of the distributor that made the sale
        /// </summary>
        public int Distributor_ID
        {
            get { return Convert.ToInt32(this["Distributor_ID"]); }
            set { this["Distributor_ID"] = value; }
        }

        /// <summary>
        /// True for an evaluation rather than a sale
        /// </summary>
        public bool Evaluation
        {
            get { return Convert.ToBoolean(this["Evaluation"]); }
            set { this["Evaluation"] = value; }
        }

        /// <summary>
        /// True if the sale is an upgrade
        /// </summary>
        public bool IsUpgrade
        {
            get { return Convert.ToBoolean(this["IsUpgrade"]); }
            set { this["IsUpgrade"] = value; }
        }

        /// <summary>
        /// The distributor's reference for the sale
        /// </summary>
        public string Reference
        {
            get { return (string)this["Reference"]; }
            set { this["Reference"] = value; }
        }

        /// <summary>
        /// Comments about the sale
        /// </summary>
        public string Comments
        {
            get { return (string)this["Comments"]; }
            set { this["Comments"] = value; }
        }

        /// <summary>
        /// The number of licenses sold
        /// </summary>
        public short Quantity
        {
            get { return Convert.ToInt16(this["Quantity"]); }
            set { this["Quantity"] = value; }
        }

        /// <summary>
        /// The price of the sale
        /// </summary>
        public decimal Price
        {
            get { return Convert.ToDecimal(this["Price"]); }
            set { this["Price"] = value; }
        }

        /// <summary>
        /// The full name of the customer
        /// </summary>
        public string CustomerName
        {
            get { return Customer.FormatName(CustomerLastName, CustomerFirstName); }
        }

        /// <summary>
        /// The last name of the customer
        /// </summary>
        public string CustomerLastName
        {
            get { return (string)this["CustomerLastName"]; }
        }

        /// <summary>
        /// The first name of the customer
        /// </summary>
        public string CustomerFirstName
        {
            get { return (string)this["CustomerFirstName"]; }
        }

        /// <summary>
        /// The email address of the customer
        /// </summary>
        public string CustomerEmail
        {
            get { return (string)this["CustomerEmail"]; }
        }

        /// <summary>
        /// The country of the customer
        /// </summary>
        public string CustomerCountry
        {
            get { return (string)this["CustomerCountry"]; }
        }

        /// <summary>
        /// The company of the customer
        /// </summary>
        public string CustomerCompany
        {
            get { return (string)this["CustomerCompany"]; }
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
        /// Return the product and date of the sale
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1:d}", ProductName, Date);
        }
    }
}
