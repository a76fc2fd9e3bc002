using System;
using System.Xml;
using System.Data.Common;
using Infralution.Licensing.CustomGenerator;

namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Represents a customer in the license manager database
    /// </summary>
    public class Customer : ICustomer
    {
        #region Instance Variables

        private Database        _database;          // the database where the customer will be saved

        #endregion
        #region Customer Properties

        /// <summary>
        /// the unique ID for the customer
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// the last name for the customer
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// the first name for the customer
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// the salutation used to address this customer 
        /// </summary>
        public string Salutation { get; set; }

        /// <summary>
        /// the email address of the customer
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// the company associated with this customer 
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// the street address of the customer 
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// the city where the customer is located 
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// the state where the customer is located 
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// the ZIP or postal code for the customer 
        /// </summary>
        public string ZIP { get; set; }

        /// <summary>
        /// the country that the customer is located in 
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// the fax number of the customer 
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        /// the phone number of the customer 
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// any comments in relation to this customer 
        /// </summary>
        public string Comments { get; set; }

        #endregion
        #region Constructors

        /// <summary>
        /// create a customer associated with the specified database 
        /// </summary>
        public Customer(Database database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            _database = database;
        }

        /// <summary>
        /// construct a customer based on the current row of a database reader 
        /// for the customer table
        /// </summary>
        public Customer(Database database, DbDataReader reader) : this(database)
        {
            ID              = (int)reader["ID"];
            LastName        = reader["LastName"] as string;
            FirstName       = reader["FirstName"] as string;
            Salutation      = reader["Salutation"] as string;
            Email           = reader["Email"] as string;
            Company         = reader["Company"] as string;
            Street          = reader["Street"] as string;
            City            = reader["City"] as string;
            State           = reader["State"] as string;
            Country         = reader["Country"] as string;
            ZIP             = reader["ZIP"] as string;
            Fax             = reader["Fax"] as string;
            Phone           = reader["Phone"] as string;
            Comments        = reader["Comments"] as string;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// insert a customer into the database
        /// </summary>
        public void Insert()
        {
            // Insert always takes the ID the database assigns, whatever the schema kind, unlike
            // Product.Insert.
            ID = _database.InsertAndGetID("Customer", GetFieldValues());
        }

        /// <summary>
        /// update a customer in the database
        /// </summary>
        public bool Update()
        {
            return _database.Update("Customer", ID, GetFieldValues());
        }

        /// <summary>
        /// write this Customer node to the supplied XML writer
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Null properties still produce an element, so empty and null values look the same
            // once written out.
            writer.WriteStartElement("Customer");
            writer.WriteElementString("ID",             ID.ToString());
            writer.WriteElementString("LastName",       LastName);
            writer.WriteElementString("FirstName",      FirstName);
            writer.WriteElementString("Salutation",     Salutation);
            writer.WriteElementString("Email",          Email);
            writer.WriteElementString("Company",        Company);
            writer.WriteElementString("Street",         Street);
            writer.WriteElementString("City",           City);
            writer.WriteElementString("State",          State);
            writer.WriteElementString("Country",        Country);
            writer.WriteElementString("ZIP",            ZIP);
            writer.WriteElementString("Fax",            Fax);
            writer.WriteElementString("Phone",          Phone);
            writer.WriteElementString("Comments",       Comments);
            writer.WriteEndElement();
        }

        #endregion
        #region Private Helper Functions

        /// <summary>
        /// gets the Key_Value pairs for the insert or update SQL
        /// </summary>
        private object[] GetFieldValues()
        {
            // These truncation lengths must match the Customer column sizes. Comments has no limit
            // applied.
            return new object[] {
                "LastName",             Database.Truncate(LastName, 50),
                "FirstName",            Database.Truncate(FirstName, 50),
                "Salutation",           Database.Truncate(Salutation, 10),
                "Email",                Database.Truncate(Email, 50),
                "Company",              Database.Truncate(Company, 50),
                "Street",               Database.Truncate(Street, 50),
                "City",                 Database.Truncate(City, 50),
                "State",                Database.Truncate(State, 50),
                "ZIP",                  Database.Truncate(ZIP, 20),
                "Country",              Database.Truncate(Country, 50),
                "Fax",                  Database.Truncate(Fax, 50),
                "Phone",                Database.Truncate(Phone, 50),
                "Comments",             Comments
            };
        }

        #endregion
    }

}
