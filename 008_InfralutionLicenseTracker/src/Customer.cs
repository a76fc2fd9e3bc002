using System;
using Infralution.VirtualData;
using Infralution.Licensing.CustomGenerator;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A customer record
    /// </summary>
    public class Customer : VirtualRecord, ICustomer
    {
        /// <summary>
        /// Return the customer with the given ID, or null if there is none
        /// </summary>
        public static Customer GetCustomer(int id)
        {
            CustomerRecordset customers = new CustomerRecordset(id);
            return (customers.Count == 0) ? null : customers[0] as Customer;
        }

        /// <summary>
        /// The primary key
        /// </summary>
        public int ID
        {
            get { return Convert.ToInt32(this["ID"]); }
        }

        /// <summary>
        /// The last name
        /// </summary>
        public string LastName
        {
            get { return (string)this["LastName"]; }
            set { this["LastName"] = value; }
        }

        /// <summary>
        /// The first name
        /// </summary>
        public string FirstName
        {
            get { return (string)this["FirstName"]; }
            set { this["FirstName"] = value; }
        }

        /// <summary>
        /// The salutation (Mr, Ms, ...)
        /// </summary>
        public string Salutation
        {
            get { return (string)this["Salutation"]; }
            set { this["Salutation"] = value; }
        }

        /// <summary>
        /// The company name
        /// </summary>
        public string Company
        {
            get { return (string)this["Company"]; }
            set { this["Company"] = value; }
        }

        /// <summary>
        /// The street address
        /// </summary>
        public string Street
        {
            get { return (string)this["Street"]; }
            set { this["Street"] = value; }
        }

        /// <summary>
        /// The city
        /// </summary>
        public string City
        {
            get { return (string)this["City"]; }
            set { this["City"] = value; }
        }

        /// <summary>
        /// The state
        /// </summary>
        public string State
        {
            get { return (string)this["State"]; }
            set { this["State"] = value; }
        }

        /// <summary>
        /// The country
        /// </summary>
        public string Country
        {
            get { return (string)this["Country"]; }
            set { this["Country"] = value; }
        }

        /// <summary>
        /// The postal code
        /// </summary>
        public string ZIP
        {
            get { return (string)this["ZIP"]; }
            set { this["ZIP"] = value; }
        }

        /// <summary>
        /// The phone number
        /// </summary>
        public string Phone
        {
            get { return (string)this["Phone"]; }
            set { this["Phone"] = value; }
        }

        /// <summary>
        /// The fax number
        /// </summary>
        public string Fax
        {
            get { return (string)this["Fax"]; }
            set { this["Fax"] = value; }
        }

        /// <summary>
        /// The email address
        /// </summary>
        public string Email
        {
            get { return (string)this["Email"]; }
            set { this["Email"] = value; }
        }

        /// <summary>
        /// Comments about the customer
        /// </summary>
        public string Comments
        {
            get { return (string)this["Comments"]; }
            set { this["Comments"] = value; }
        }

        /// <summary>
        /// The name shown for the customer: "LastName, FirstName"
        /// </summary>
        public string FullName
        {
            get { return FormatName(LastName, FirstName); }
        }

        /// <summary>
        /// Return the full name of a customer from its parts
        /// </summary>
        internal static string FormatName(string lastName, string firstName)
        {
            return string.IsNullOrEmpty(firstName) ? lastName : lastName + ", " + firstName;
        }

        /// <summary>
        /// Return the full name
        /// </summary>
        public override string ToString()
        {
            return FullName;
        }
    }
}
