using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Text;
using Infralution.Licensing.ASP;

namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Access to the licensing database
    /// </summary>
    public class Database : IDisposable
    {
        /// <summary>
        /// Current server schema version
        /// </summary>
        private const string SERVER_SCHEMA_VERSION = "6.2.0";
        private const string LICENSE_TRACKER_SCHEMA_VERSION = "6.2";
        /// <summary>
        /// Underlying connection
        /// </summary>
        private DbConnection _connection;
        /// <summary>
        /// The kind of server database this is
        /// </summary>
        private SchemaKind _schemaKind;
        /// <summary>
        /// Schema kind and version for this database
        /// </summary>
        private string _schemaVersion;
        /// <summary>
        /// The RSA cryptography service provider for the License Tracker
        /// </summary>
        private RSACryptoServiceProvider _licenseTrackerRsa;
        /// <summary>
        /// The RSA cryptography service provider for the server
        /// </summary>
        private RSACryptoServiceProvider _serverRsa;
        /// <summary>
        /// Constructor - open this database
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        /// <param name="isSQLServer">Database uses Sql Server underlying provider</param>
        /// <param name="checkSchema">Check schema on connection</param>
        public Database(string connectionString, bool isSQLServer, bool checkSchema)
        {
            // The provider decides which SQL variants the rest of this class uses, through
            // IsSqlServer.
            if (isSQLServer)
            {
                _connection = new SqlConnection(connectionString);
            }
            else
            {
                _connection = new OleDbConnection(connectionString);
            }
            // The connection stays open for the life of this object and is closed only by Dispose,
            // which is also called when the schema check refuses the database.
            _connection.Open();

            if (checkSchema)
            {
                ReadSchema();
                if (_schemaKind == SchemaKind.Unknown)
                {
                    Dispose();
                    throw new InvalidDataException("The database is not an ILS database");
                }
                if (_schemaKind == SchemaKind.LicenseTracker)
                {
                    // License Tracker databases are accepted on a version prefix, so "6.2" matches
                    // "6.2.0" or "6.2.5", while server databases must match exactly.
                    if (!_schemaVersion.StartsWith(LICENSE_TRACKER_SCHEMA_VERSION))
                    {
                        string message = String.Format("Invalid License Tracker database version.  Expected ({0}) got ({1})", 
                                                    LICENSE_TRACKER_SCHEMA_VERSION, _schemaVersion);
                        Dispose();
                        throw new InvalidDataException(message);
                    }
                }
                else
                {
                    // The constructor does not upgrade; a server database of another version has
                    // to go through InstallSchema first.
                    if (_schemaVersion != SERVER_SCHEMA_VERSION)
                    {
                        string message = String.Format("Invalid server database version.  Expected ({0}) got ({1})", 
                                                    SERVER_SCHEMA_VERSION, _schemaVersion);
                        Dispose();
                        throw new InvalidDataException(message);
                    }
                }
            }
        }

        /// <summary>
        /// Constructor - open this database
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        /// <param name="isSQLServer">Database uses Sql Server underlying provider</param>
        public Database(string connectionString, bool isSQLServer) : this(connectionString, isSQLServer, true)
        {
            
        }
        /// <summary>
        /// Underlying connection
        /// </summary>
        public DbConnection Connection
        {
            get { return _connection; }
        }
        /// <summary>
        /// The kind of database (Server, Authentication Server or License Tracker)
        /// </summary>
        public SchemaKind SchemaKind 
        {
            get { return _schemaKind; }
        }
        /// <summary>
        /// Current version of the schema
        /// </summary>
        private string SchemaVersion 
        {
            get { return _schemaVersion; }
        }
        /// <summary>
        /// Exchange encryption keys with the License Tracker - returns a key to be sent to the License Tracker.
        /// This must be called before and encryption/decryption is performed.
        /// </summary>
        /// <param name="licenseTrackerKey">The configuration key passed from the License Tracker</param>
        /// <returns>Configuration key to be passed to the License Tracker</returns>
        public string ExchangeConfigurationKeys(string licenseTrackerKey)
        {
            // this operation is not supported on a License Tracker database
            if (SchemaKind == SchemaKind.LicenseTracker)
            {
                return null;
            }
            // The first call stores the tracker key and creates a new server key pair; later calls
            // must pass the same tracker key and reuse the stored server key, so the tracker
            // always gets the same public key back.
            string licenseTrackerConfigurationKey = LicenseTrackerConfigurationKey;
            if (licenseTrackerConfigurationKey == null)
            {
                _licenseTrackerRsa = LicenseUtilities.ReadConfigurationKey(licenseTrackerKey);
                LicenseTrackerConfigurationKey = licenseTrackerKey;

                _serverRsa = LicenseUtilities.CreateRSACryptoServiceProvider();
                ServerConfigurationKey = LicenseUtilities.WriteConfigurationKey(_serverRsa, true);
            }
            else
            {
                // A different tracker key is rejected rather than replacing the stored one;
                // ResetConfigurationKeys clears both keys so a new exchange can take place.
                if (licenseTrackerKey != licenseTrackerConfigurationKey)
                {
                    throw new System.InvalidOperationException("Invalid License Tracker Key");
                }
                _serverRsa = LicenseUtilities.ReadConfigurationKey(ServerConfigurationKey);
            }
            // Only the public part of the server key is returned, while the stored copy written
            // with true holds the private key too.
            return LicenseUtilities.WriteConfigurationKey(_serverRsa, false);
        }
        /// <summary>
        /// Cryptography service provider containing the public/private key for this License Tracker
        /// </summary>
        public RSACryptoServiceProvider LicenseTrackerRsa
        {
            // The key is loaded lazily from the database, so it also works in a later process
            // after the exchange was done once.
            get 
            {   if (_licenseTrackerRsa == null)
                {
                    string licenseTrackerKey = LicenseTrackerConfigurationKey;
                    if (licenseTrackerKey == null)
                    {
                        throw new InvalidOperationException("ExchangeConfigurationKeys has not been called");
                    }
                    _licenseTrackerRsa = LicenseUtilities.ReadConfigurationKey(licenseTrackerKey);
                }
                return _licenseTrackerRsa;
            }
        }
        /// <summary>
        /// Cryptography service provider containing the public key for the server (or a License Tracker proxy)
        /// </summary>
        public RSACryptoServiceProvider ServerRsa
        {
            get 
            {   if (_serverRsa == null)
                {
                    string serverKey = ServerConfigurationKey;
                    if (serverKey == null)
                    {
                        throw new InvalidOperationException("ExchangeConfigurationKeys has not been called");
                    }
                    _serverRsa = LicenseUtilities.ReadConfigurationKey(serverKey);
                }
                return _serverRsa;
            }
        }
        /// <summary>
        /// Reset the configuration keys used for authentication request encryption/decryption
        /// </summary>
        public void ResetConfigurationKeys()
        {
            // this operation is not supported on a License Tracker database
            if (SchemaKind == SchemaKind.LicenseTracker)
            {
                return;
            }
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // Clearing both keys makes the next ExchangeConfigurationKeys call take the
                // first-exchange path and create a new server key.
                cmd.CommandText = "UPDATE [System] SET ServerKey=NULL, LicenseTrackerKey=NULL";
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Configure this database (distributors, products etc with supplied XML)
        /// </summary>
        /// <param name="xmlReader">XMLReader containing parameters to configure</param>
        public void Configure(XmlReader xmlReader)
        {
            // Every product is marked unused before import; products that the XML updates are
            // expected to clear the flag, and the rest are deleted at the end.
            StartProductUpdate();
            xmlReader.MoveToContent();
            // IsEmptyElement has to be read before ReadStartElement, since an empty Configure
            // element has no end tag to read.
            bool isEmpty = xmlReader.IsEmptyElement;

            xmlReader.ReadStartElement("Configure");            
            if (!isEmpty) 
            {
                while (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case "Distributor":
                            Distributor distributor = new Distributor(this, xmlReader);
                            distributor.UpdateOrInsert();
                            break;
                        case "IpnServer":
                            IpnServer ipnServer = new IpnServer(this, xmlReader);
                            ipnServer.UpdateOrInsert();
                            break;
                        case "Product":
                            Product product = new Product(this, xmlReader);
                            product.UpdateOrInsert();
                            break;
                        default:
                            // Unknown elements are skipped as a whole subtree so the loop
                            // continues at the next sibling.
                            xmlReader.Skip();
                            break;
                    }
                }
                xmlReader.ReadEndElement();
            }
            // With an empty or product-less Configure element this deletes every product, and keys
            // and sales cascade with them.
            DeleteUnusedProducts();
        }
        /// <summary>
        /// Return server parameters from the database
        /// </summary>
        /// <returns>The server parameters or null if none exist</returns>
        public IpnServer GetIpnServer()
        {
            IpnServer serverObj = null;
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM IpnServer";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row is used; any further IpnServer rows are ignored.
                    if (reader.Read())
                    {
                        serverObj = new IpnServer(this, reader);
                    }
                }
            }
            return serverObj;
        }
        /// <summary>
        /// Get a product by ID
        /// </summary>
        /// <param name="productID">ID of product to get</param>
        /// <returns>The product or null if it does not exist</returns>
        public Product GetProduct(int productID)
        {
            using (DbDataReader reader = GetReader("Product", "ID", productID))
            {
                // GetReader returns a reader already placed on the first matching row, or null
                // when nothing matches.
                return reader == null ? null : new Product(this, reader);
            }
        }                    
        /// <summary>
        /// Get a product by name
        /// </summary>
        /// <param name="productName">Name of product to get</param>
        /// <returns>The product or null if it does not exist</returns>
        public Product GetProductByName(string productName)
        {
            using (DbDataReader reader = GetReader("Product", "Name", productName))
            {
                return reader == null ? null : new Product (this, reader);
            }
        }         
         /// <summary>
        /// Get a product by IPN Item Number
        /// </summary>
        /// <param name="ipnItemNumber">Item number of product to get</param>
        /// <returns>The product or null if it does not exist</returns>
        public Product GetProductByIpnItemNumber(string ipnItemNumber)
        {
            using (DbDataReader reader = GetReader("Product", "IpnItemNumber", ipnItemNumber))
            {
                return reader == null ? null : new Product(this, reader);
            }
        }     
        /// <summary>
        /// Get a list of products that have a particular IPN cost per unit
        /// </summary>
        /// <param name="costPerUnit">The cost per unit to match</param>
        public List<Product> GetProductsByPrice(decimal costPerUnit)
        {
            List<Product> prodList = new List<Product>();
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = string.Format("SELECT * FROM Product WHERE IpnCostPerUnit=@pCost");
                AddInputParameter(cmd, "pCost", costPerUnit);
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        prodList.Add(new Product(this, reader));
                    }
                }
            }
            return prodList;
        }
        /// <summary>
        /// Get a distributor by ID
        /// </summary>
        /// <param name="distributorID">ID of distributor to get</param>
        /// <returns>The distributor or null if it does not exist</returns>
        public Distributor GetDistributor(int distributorID)
        {
            using (DbDataReader reader = GetReader("Distributor", "ID", distributorID))
            {
                return reader == null ? null : new Distributor(this, reader);
            }
        }     
        /// <summary>
        /// Get a distributor by name
        /// </summary>
        /// <param name="distributorName">Name of distributor to get</param>
        /// <returns>The distributor or null if it does not exist</returns>
        public Distributor GetDistributorByName(string distributorName)
        {
            using (DbDataReader reader = GetReader("Distributor", "Name", distributorName ))
            {
                return reader == null ? null : new Distributor(this, reader);
            }
        }
        /// <summary>
        /// Get a customer by ID
        /// </summary>
        /// <param name="customerID">ID of customer to get</param>
        /// <returns>The customer or null if it does not exist</returns>
        public Customer GetCustomer(int customerID)
        {
            using (DbDataReader reader = GetReader("Customer", "ID", customerID))
            {
                return reader == null ? null : new Customer(this, reader);
            }
        }
         /// <summary>
        /// Get a customer by email
        /// </summary>
        /// <param name="email">Email address of customer to get</param>
        /// <returns>The customer or null if it does not exist</returns>
        public Customer GetCustomerByEmail(string email)
        {
            using (DbDataReader reader = GetReader("Customer", "Email", email))
            {
                return reader == null ? null : new Customer(this, reader);
            }
        }
        /// <summary>
        /// Get the latest sale with the specified reference
        /// </summary>
        /// <param name="reference">Reference code to match</param>
        /// <returns>The latest sale or null if none exist</returns>
        public Sale GetLatestSaleByReference(string reference)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM SALE WHERE Reference=@pValue ORDER BY [Date] DESC";
                AddInputParameter(cmd, "pValue", reference);
                using (var reader = cmd.ExecuteReader())
                {
                    // The order by date descending makes the first row the latest sale with this
                    // reference.
                    return (reader.Read() ? new Sale(this, reader) : null);
                }
            }
        }
        /// <summary>
        /// Check if a sale exists with the specified reference code
        /// </summary>
        /// <param name="reference">Reference code to match</param>
        public bool SaleWithReferenceExists(string reference)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM SALE WHERE Reference=@pReference";
                AddInputParameter(cmd, "pReference", reference);
                // On SQL Server COUNT returns an int, which is what the cast expects.
                int count = (int)cmd.ExecuteScalar();
                return (count > 0);
            }
        }
        /// <summary>
        /// Retrieve the license key with the specified product and key serial number
        /// </summary>
        /// <param name="productID">Product ID of key</param>
        /// <param name="serialNo">Serial number of key</param>
        /// <returns>The license key or null if it does not exist</returns>
        public LicenseKey GetLicenseKey(int productID, int serialNo)
        {
            LicenseKey key = null;
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // query by product and serial number
                cmd.CommandText = "SELECT LicenseKey.* FROM LicenseKey WHERE Product_ID=@pProductID AND SerialNo=@pSerialNo";
                AddInputParameter(cmd, "pProductID", productID);
                AddInputParameter(cmd, "pSerialNo", serialNo);
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        key = new LicenseKey(this, reader);
                    }
                }
            }
            return key;
        }
        /// <summary>
        /// Open a reader for license keys in the specified sale
        /// </summary>
        /// <param name="saleID">ID of the sale to open</param>
        public DbDataReader OpenSaleLicenseKeyReader(int saleID)
        {
            // Disposing the command does not close the reader returned from it; the caller owns
            // the reader and must close it.
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT LicenseKey.* FROM LicenseKeySale INNER JOIN LicenseKey ON LicenseKeySale.LicenseKey_ID = LicenseKey.ID " + 
                                  "WHERE Sale_ID=@pSaleID";
                AddInputParameter(cmd, "pSaleID", saleID);

                return cmd.ExecuteReader();
            }
        }
        /// <summary>
        /// Return the number of authentications since the specified date
        /// </summary>
        /// <param name="fromDate">Date to get authentications from</param>
        public int GetLicenseKeyAuthenticationReaderCount(DateTime fromDate)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // The left join keeps keys without authentications, but the filter on ChangedDate
                // drops rows where it is NULL.
                cmd.CommandText = @"SELECT COUNT(*) FROM LicenseKey LEFT JOIN Authentication ON LicenseKey.ID = Authentication.LicenseKey_ID
                                    WHERE ChangedDate >= @pFromDate";
                AddInputParameter(cmd, "pFromDate", fromDate);
                return (int)cmd.ExecuteScalar();
            }

        }
        /// <summary>
        /// Open a reader for license key authentications since the specified date
        /// </summary>
        /// <param name="fromDate">Date to get authentications from</param>
        public DbDataReader OpenLicenseKeyAuthenticationReader(DateTime fromDate)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = @"SELECT * FROM LicenseKey LEFT JOIN Authentication ON LicenseKey.ID = Authentication.LicenseKey_ID
                                    WHERE ChangedDate >= @pFromDate ORDER BY Product_ID, ChangedDate ASC";
                AddInputParameter(cmd, "pFromDate", fromDate);
                return cmd.ExecuteReader();
            }
        }
        /// <summary>
        /// Return the number of sales since the specified date
        /// </summary>
        /// <param name="soldFromDate">Date sales were started</param>
        public int GetSaleReaderCount(DateTime soldFromDate)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM Sale WHERE [Date] >= @pFromDate";
                AddInputParameter(cmd, "pFromDate", soldFromDate);
                return (int)cmd.ExecuteScalar();
            }

        }
        /// <summary>
        /// Open a reader for sales since the spevified date
        /// </summary>
        /// <param name="soldFromDate">Date sales were started</param>
        public DbDataReader OpenSaleReader(DateTime soldFromDate)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM Sale WHERE [Date] >= @pFromDate ORDER BY Product_ID, [Date] ASC";
                AddInputParameter(cmd, "pFromDate", soldFromDate);
                return cmd.ExecuteReader();
            }
        }
        /// <summary>
        /// Open a reader for products with specified parent product
        /// </summary>
        /// <param name="productID">ID of the parent product to match</param>
        /// <returns>Open reader</returns>
        public DbDataReader OpenProductVariantReader(int productID)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = string.Format("SELECT * FROM Product WHERE Product.Parent_ID=@pValue", productID);
                AddInputParameter(cmd, "pValue", productID);
                return cmd.ExecuteReader();
            }
        }
        /// <summary>
        /// Create a blank licensing database if required and upgrade schema if required
        /// </summary>
        /// <param name="schemaKind">The kind of schema to install</param>
        public void InstallSchema(SchemaKind schemaKind)
        {
            // A License Tracker layout is never created or upgraded by this class; this method
            // only installs server kinds.
            if (schemaKind == SchemaKind.LicenseTracker)
            {
                throw new System.ArgumentException("Invalid schema kind");
            }
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // check if database is blank
                DataTable schema = Connection.GetSchema("tables");
                // A database without a System table is treated as blank and gets a full new
                // layout.
                if (schema.Select("TABLE_NAME = 'System'").Length == 0)
                {
                    _schemaKind = schemaKind; 
                    _schemaVersion = null;
                    UpgradeSchema();
                }
                else
                {
                    ReadSchema();
                    if (SchemaKind == SchemaKind.LicenseTracker)
                    {
                        if (!_schemaVersion.StartsWith(LICENSE_TRACKER_SCHEMA_VERSION))
                        {
                            string message = String.Format("Invalid License Tracker database version.  Expected ({0}) got ({1})", 
                                                        LICENSE_TRACKER_SCHEMA_VERSION, _schemaVersion);
                            throw new InvalidDataException(message);
                        }
                    }
                    else 
                    {
                        // An existing server database must be of the requested kind; it is never
                        // converted to another kind.
                        if (SchemaKind != schemaKind)
                        {
                            throw new InvalidDataException("Invalid database schema kind: " + SchemaKind.ToString());
                        }
                        if (SchemaVersion != SERVER_SCHEMA_VERSION)
                        {
                            UpgradeSchema();                         
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Get a reader positioned on the row with the specified field value
        /// </summary>
        /// <param name="table">Name of the table</param>
        /// <param name="field">Name of the key field</param>
        /// <param name="value">The key field value to retrieve</param>
        /// <returns>A reader or null if the key does not exist</returns>
        private DbDataReader GetReader(string table, string field, object value)
        {   
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // Table and field names are put into the SQL text directly, so they must come from
                // code and never from input; only the value is a parameter.
                cmd.CommandText = string.Format("SELECT * FROM {0} WHERE {0}.{1}=@pValue", table, field);
                AddInputParameter(cmd, "pValue", value); 
                DbDataReader reader = cmd.ExecuteReader();
                // When no row is found the reader is closed here, so callers only need to dispose
                // a non-null reader.
                if (!reader.Read())
                {   
                    reader.Close();
                    reader = null;
                }
                return reader;
            }
        }                
        /// <summary>
        /// Helper to read a nullable int32 from a reader
        /// </summary>
        /// <param name="reader">Reader to read from</param>
        /// <param name="field">Name of the field to read</param>
        /// <remarks>This expects the source field to be an integer</remarks>
        internal static Nullable<Int32> ReadNullableInt32(DbDataReader reader, String field)
        {
            object val = reader[field];
            // The cast needs the column to hold a boxed Int32; other numeric types throw
            // InvalidCastException.
            return Convert.IsDBNull(val) ? null : new Nullable<Int32>((Int32)val);
        }
        /// <summary>
        /// Helper to read a nullable DateTime from a reader
        /// </summary>
        /// <param name="reader">Reader to read from</param>
        /// <param name="field">Name of the DateField of the reader to read</param>
        /// <remarks>This expects the source field to be a datetime</remarks>
        internal static Nullable<DateTime> ReadNullableDateTime(DbDataReader reader, String field)
        {
            object val = reader[field];
            return Convert.IsDBNull(val) ? null : new Nullable<DateTime>((DateTime)val);
        }
        /// <summary>
        /// Helper to read a nullable bool from a reader
        /// </summary>
        /// <param name="reader">Reader to read from</param>
        /// <param name="field">Name of the DateField of the reader to read</param>
        /// <remarks>This expects the source field to be an integer (or Microsoft Access yes/no field)</remarks>
        internal static Nullable<bool> ReadNullableBool(DbDataReader reader, String field)
        {
            object val = reader[field];
            // Convert.ToBoolean accepts both integer columns and Access yes/no values, where any
            // non-zero value is true.
            return Convert.IsDBNull (val) ? null : new Nullable<bool>(Convert.ToBoolean (val));
        }
        /// <summary>
        /// Helper to add an input parameter to a command
        /// </summary>
        /// <param name="cmd">Comand to add parameter to</param>
        /// <param name="name">Name of the parameter</param>
        /// <param name="value">Value of the parameter</param>
        internal static DbParameter AddInputParameter(DbCommand cmd, string name, object value)
        {
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = name;
            param.Direction = ParameterDirection.Input;
            // A null value is sent as DBNull because providers do not treat a parameter set to
            // null as SQL NULL.
            if (value == null)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = value;
            }
            cmd.Parameters.Add(param);
            return param;
        }
        /// <summary>
        /// Helper to add an input date parameter to a command
        /// </summary>
        /// <param name="cmd">Comand to add parameter to</param>
        /// <param name="name">Name of the parameter</param>
        /// <param name="value">Value of the parameter</param>
        /// <remarks>Microsoft Access requires the date in US format, while SQL server is slightly different</remarks>
        internal static DbParameter AddInputParameter(DbCommand cmd, string name, DateTime value)
        {
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = name;
            param.Direction = ParameterDirection.Input;
            // The SQL Server branch is chosen by the command type, so an OleDb command on Access
            // never gets the two day shift.
            double shift = 0d;
            if (cmd is SqlCommand)
            {   
                // SQL Server datetime range starts at 1/1/1753.  date.ToOADate() returns a numeric in a range consistent 
                // with Microsoft Access - that is date - 2 
                // When generating revocation lists (for example) the code will use DateTime.MinValue, so we need to 
                // shift the dates to make sure results are returned
                shift = 2d;
            }
            // Dates are always sent as an OLE Automation number rather than a DateTime, so both
            // providers receive the same numeric form.
            param.Value = value.ToOADate() - shift;
            cmd.Parameters.Add(param);
            return param;
        }
        /// <summary>
        /// Helper to truncate a string to the specified length
        /// </summary>
        /// <param name="value">Value to truncate</param>
        /// <param name="length">Maxmimum length</param>
        internal static string Truncate(String value, int length)
        {
            // A null string is returned as null; for example Truncate("abcdef", 4) gives "abcd".
            return value == null || value.Length <= length ? value : value.Substring(0, length);
        }
        /// <summary>
        /// Helper to build an INSERT command from a format string and a set of field name/value pairs
        /// </summary>
        /// <param name="cmd">Command to add paramters to</param>
        /// <param name="format">Format string</param>
        /// <param name="table">Table name</param>
        /// <param name="fieldValues">Field names and values</param>
        private void FormatInsertCmd(DbCommand cmd, string format, string table, params object[] fieldValues)
        {
            // Arguments come in name, value pairs, so an odd count or a non-string name throws
            // before any SQL is built.
            if (fieldValues == null || fieldValues.Length % 2 != 0)
            {
                throw new ArgumentException("Method requires pairs of fields and values", "fieldValues");
            }
            StringBuilder firstPart = new StringBuilder();
            StringBuilder secondPart = new StringBuilder();
            for (int ptr = 0; ptr < fieldValues.Length; ptr += 2)
            {
                string field = fieldValues[ptr] as string;
                object value = fieldValues[ptr + 1];
                if (field == null)
                {
                    throw new ArgumentException("Invalid field name", "fieldValues");
                }
                // DateTime values are routed to the date overload so they get the same OADate
                // conversion as query dates.
                if (value is DateTime)
                {
                    AddInputParameter(cmd, "p" + field, (DateTime)value);
                }
                else
                {
                    AddInputParameter(cmd, "p" + field, value);
                }
                if (ptr > 0) 
                {
                    firstPart.AppendFormat (", [{0}]", field);
                    secondPart.AppendFormat (", @p{0}", field);
                }
                else
                {
                    firstPart.AppendFormat("[{0}]", field);
                    secondPart.AppendFormat("@p{0}", field);
                }
            }
            // The format gets the table as {0}, the bracketed column list as {1} and the parameter
            // list as {2}.
            cmd.CommandText = string.Format(format, table, firstPart, secondPart); 
        }
        /// <summary>
        /// Helper to build an UPDATE command from a format string and a set of field name/value pairs
        /// </summary>
        /// <param name="cmd">Command to add paramters to</param>
        /// <param name="format">Format string</param>
        /// <param name="table">Table name</param>
        /// <param name="fieldValues">Field names and values</param>
        private void FormatUpdateCmd(DbCommand cmd, string format, string table, params object[] fieldValues)
        {
            if (fieldValues == null || fieldValues.Length % 2 != 0)
            {
                throw new ArgumentException("Method requires pairs of fields and values", "fieldValues");
            }
            StringBuilder setClause = new StringBuilder();
            for (int ptr = 0; ptr < fieldValues.Length; ptr += 2)
            {
                string field = fieldValues[ptr] as string;
                object value = fieldValues[ptr + 1];
                if (field == null)
                {
                    throw new ArgumentException("Invalid field name", "fieldValues");
                }
                if (value is DateTime)
                {
                    AddInputParameter(cmd, "p" + field, (DateTime)value);
                }
                else
                {
                    AddInputParameter(cmd, "p" + field, value);
                }
                if (ptr > 0) 
                {
                    setClause.AppendFormat (", [{0}]=@p{0}", field);
                }
                else
                {
                    setClause.AppendFormat("[{0}]=@p{0}", field);
                }
            }
            cmd.CommandText = string.Format(format, table, setClause); 
        }
        /// <summary>
        /// Helper to insert a new row into a table and return the identifier
        /// </summary>
        /// <param name="table">Table to insert row into</param>
        /// <param name="fieldValues">Field names and values</param>
        /// <returns>Identity of the new object</returns>
        internal int InsertAndGetID(string table, params object[] fieldValues)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // SQL Server returns the new ID through OUTPUT INSERTED.ID in the same statement;
                // Access needs a second query on the same connection.
                if (IsSqlServer)
                {
                    FormatInsertCmd(cmd, "INSERT INTO {0} ({1}) OUTPUT INSERTED.ID VALUES ({2})", table, fieldValues);
                    return (int)cmd.ExecuteScalar();
                }
                FormatInsertCmd(cmd, "INSERT INTO {0} ({1}) VALUES ({2})", table, fieldValues);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "SELECT @@IDENTITY";
                // @@IDENTITY gives the last identity made on this connection, so no other insert
                // may run in between.
                return (int)cmd.ExecuteScalar();
            }
        }
        /// <summary>
        /// Helper to insert a new row into a table
        /// </summary>
        /// <param name="table">Table to insert row into</param>
        /// <param name="fieldValues">Field names and values</param>
        internal void Insert(string table, params object[] fieldValues)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                FormatInsertCmd(cmd, "INSERT INTO {0} ({1}) VALUES ({2})", table, fieldValues);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Helper to insert a new row with explicit id into a table
        /// </summary>
        /// <param name="table">Table to insert row into</param>
        /// <param name="id">Identifier of the new row</param>
        /// <param name="fieldValues">Field names and values</param>
        internal void Insert(string table, int id, params object[] fieldValues)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                AddInputParameter(cmd, "pID", id);
                // The explicit ID parameter is added first so it comes before the field
                // parameters, which matters for OleDb because it binds parameters by position.
                FormatInsertCmd(cmd, "INSERT INTO {0} (ID, {1}) VALUES (@pID, {2})", table, fieldValues);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Helper to update attributes in all rows of a table
        /// </summary>
        /// <param name="table">Table to update</param>
        /// <param name="fieldValues">Field names and values</param>
        /// <returns>true if any rows were modified</returns>
        internal bool Update(string table, params object[] fieldValues)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                FormatUpdateCmd(cmd, "UPDATE {0} SET {1} ", table, fieldValues);
                return cmd.ExecuteNonQuery() > 0;
            }
        }
        /// <summary>
        /// Helper to update attributes in a row on a table
        /// </summary>
        /// <param name="table">Table to update</param>
        /// <param name="id">Identifier of the row to update</param>
        /// <param name="fieldValues">Field names and values</param>
        /// <returns>true if any rows were modified</returns>
        internal bool Update(string table, int id, params object[] fieldValues)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                FormatUpdateCmd(cmd, "UPDATE {0} SET {1} WHERE ID=@pID", table, fieldValues);
                // The ID parameter is added after the SET parameters to match its place at the end
                // of the statement, since OleDb binds by position.
                AddInputParameter(cmd, "@pID", id);
                return cmd.ExecuteNonQuery() > 0;
            }
        }
        /// <summary>
        /// Return true if this is schema has the specified table
        /// </summary>
        /// <param name="tableName">Name of the table to look for</param>
        private bool HasTable(string tableName)
        {
            DataTable schema = Connection.GetSchema("tables");
            string filter = String.Format("TABLE_NAME = '{0}'", tableName);
            // The match must be exactly one row; more than one table with the same name, such as
            // under different schemas, counts as absent.
            return schema.Select(filter).Length == 1;
        }
        /// <summary>
        /// Read schema information on this database
        /// </summary>
        private void ReadSchema()
        { 
            // Any failure while reading, such as a missing System table or an unknown kind name,
            // leaves the kind as Unknown, which the constructor reports as not an ILS database.
            try
            {
                _schemaKind = SchemaKind.Unknown;
                _schemaVersion = null;
                using (DbCommand cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT [Schema] FROM [System]";
                    _schemaVersion = cmd.ExecuteScalar() as string;

                    // Older versions do not store a SchemaKind column, so the kind is inferred
                    // from the version number alone.
                    switch (_schemaVersion)
                    {
                        case "2.0.0":
                        case "2.1.0":
                        case "3.0.0":
                        case "3.1.0":
                        case "3.4.0":
                        case "3.6.0":
                        case "4.1.0":
                        case "4.5.0":
                        case "4.5.1":
                        case "4.6.0":
                            // only license trackers should have these schema versions
                            _schemaKind = SchemaKind.LicenseTracker;
                            break;

                        case "4.0.0":
                        case "4.2.0":
                            // we can't tell the difference between the Authentication Server and the License Tracker
                            // by the schema so check for the Product table 
                            if (HasTable("Product"))
                            {
                                _schemaKind = SchemaKind.LicenseTracker;
                            }
                            else
                            {
                                _schemaKind = SchemaKind.Authentication;
                            }
                            break;

                        default:
                            cmd.CommandText = "SELECT [SchemaKind] FROM [System]";
                            string kind = cmd.ExecuteScalar() as string;
                            // Enum.Parse throws on a null or unknown kind string; the catch below
                            // turns that into Unknown.
                            _schemaKind = (SchemaKind) Enum.Parse(typeof(SchemaKind), kind);
                            break;
                    }
                }
            }
            catch
            {
                // will report as unknown database type
            }
        }
        /// <summary>
        /// Starts a product import
        /// </summary>
        private void StartProductUpdate()
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "UPDATE Product SET Unused=1";
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Deletes any unused products after a configure
        /// </summary>
        private void DeleteUnusedProducts()
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // Any non-zero Unused value counts, so both 1 and Access's -1 for true are
                // deleted.
                cmd.CommandText = "DELETE FROM Product WHERE Unused<>0";
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Determine if the database is SQL server
        /// </summary>
        internal bool IsSqlServer
        {
            get { return (_connection is SqlConnection); }
        }
        /// <summary>
        /// Check if this should be considered an Authentication Server database 
        /// </summary>
        internal bool IsAuthenticationServerRemote()
        {
            // Server kinds other than Authentication, such as IPN, count as remote.
            bool isRemote = true;
            switch (_schemaKind)
            {
                case Licensing.Data.SchemaKind.Authentication:
                    isRemote = false;
                    break;
                case Licensing.Data.SchemaKind.LicenseTracker:
                    {
                        // Check if there are any local Authentication Servers.  If there are then the
                        // License Tracker is also the Authentication server we will use the License Tracker
                        // database for unencryption and revocation methods
                        using (DbCommand cmd = Connection.CreateCommand())
                        {
                            // A License Tracker that has local Authentication Servers acts as one
                            // itself and uses its own database.
                            cmd.CommandText = "SELECT COUNT(*) FROM AuthenticationServer WHERE IsRemote=0";
                            int numLocal = (int)cmd.ExecuteScalar();
                            isRemote = numLocal == 0;
                        }
                        break;
                    }

            }
            return isRemote;
        }
        /// <summary>
        /// Helper to return the last identity added to the database
        /// </summary>
        /// <param name="cmd">An existing command to reuse on this connection</param>
        internal int GetLastInsertIdentity(DbCommand cmd)
        {
            cmd.CommandText = "Select @@Identity";
            return (int)cmd.ExecuteScalar();
        }
        /// <summary>
        /// Helper to execute a command in the database
        /// </summary>
        /// <param name="cmd">Command to execute</param>
        /// <param name="commandText">Command to execute</param>
        internal static void Execute(DbCommand cmd, string commandText)
        {
            cmd.CommandText = commandText;
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Helper to delete Sql Server default constraint
        /// </summary>
        /// <param name="cmd">Command to execute</param>
        /// <param name="table">Table to which to delete constraint from</param>
        /// <param name="column">Column to which to delete constraint from</param>
        private void DeleteSQLDefaultConstraint(DbCommand cmd, string table, string column)
        {
            // SQL Server gives default constraints generated names, so the name is looked up in
            // the system views before it is dropped.
            string commandText = @"DECLARE @ConstraintName nvarchar(200)
                  SELECT @ConstraintName = d.name FROM sys.tables t   
                    JOIN sys.default_constraints d ON d.parent_object_id = t.object_id  
                    JOIN sys.columns c ON c.object_id = t.object_id AND c.column_id = d.parent_column_id
                    WHERE t.name = '{0}' AND c.name = '{1}'
                  EXEC('ALTER TABLE {0} DROP CONSTRAINT ' + @ConstraintName);";
            Execute(cmd, string.Format(commandText, table, column));
        }

        /// <summary>
        /// Upgrade the current schema to reflect the latest version
        /// </summary>
        private void UpgradeSchema()
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // Schema versions 4.0.0 and 4.2.0 are replaced wholesale: the System,
                // Authentication and LicenseKey tables are dropped and the version cleared so the
                // blank database branch below recreates them.
                if (_schemaVersion == "4.2.0" || _schemaVersion == "4.0.0")
                {
                    Execute(cmd, "DROP TABLE [System]");
                    Execute(cmd, "DROP TABLE Authentication");
                    Execute(cmd, "DROP TABLE LicenseKey");
                    _schemaVersion = null;
                }
                // A null version means either an empty database or one whose old tables were just
                // dropped; every step below then runs in order, each one setting the version that
                // the next step matches.
                if (_schemaVersion == null)
                {
                    // create a blank database
                    int maxStringSize = IsSqlServer ? 450 : 255;
                    Execute(cmd, @"CREATE TABLE [System] (
                        [SchemaKind] NVARCHAR(50) NOT NULL,
                        [Schema] NVARCHAR(50) NOT NULL,
                        LicenseTrackerKey TEXT NULL,
                        ServerKey TEXT NULL)");

                    // add an index to the system table for SQL performance
                    if (IsSqlServer)
                    {
                        Execute(cmd, "CREATE CLUSTERED INDEX Schema_Index ON [System]([Schema])");
                    }

                    // create the product table (does not have a LastStoredVersion as this is always saved)

                    Execute(cmd, @"CREATE TABLE Product(
                        ID INT PRIMARY KEY,
                        Name NVARCHAR(100) NULL,
                        Parent_ID INT NULL,
                        DefaultProductInfo NVARCHAR(255) NULL,
                        DefaultAuthenticationData NTEXT NULL,
                        KeyMaxAuthentications INT NOT NULL DEFAULT -1,
                        LicenseType INT NOT NULL DEFAULT 0,
                        LicenseParameters TEXT NULL,
                        LastSerialNo INT NOT NULL DEFAULT 10000,
                        IpnItemName NVARCHAR(100) NULL,
                        IpnItemNumber NVARCHAR(50) NULL,
                        IpnCurrency NVARCHAR(20) NULL,
                        IpnCostPerUnit MONEY NOT NULL DEFAULT 0.0,
                        IpnCustomGenerator NVARCHAR(255) NULL,
                        IpnIsUpgrade BIT NOT NULL DEFAULT 0,
                        IpnPackageQuantity INT NOT NULL DEFAULT 1,
                        IpnEmailTemplate NVARCHAR(255) NULL,
                        IpnDownloadLocation NVARCHAR(255) NULL,
                        IpnDownloadPassword NVARCHAR(255) NULL,
                        IpnPrerequisiteItemNumber  NVARCHAR(50) NULL, 
                        ImportAsUpgrade BIT NOT NULL DEFAULT 0,
                        ImportAsParentProduct BIT NOT NULL DEFAULT 0,
                        Comments NTEXT NULL,
                        Unused BIT NOT NULL DEFAULT 0)");
                    Execute(cmd, "CREATE UNIQUE INDEX ProductName_Index ON Product(Name)");
                    Execute(cmd, "CREATE INDEX ProductParent_Index ON Product(Parent_ID)");

                    // create distributors
                    Execute(cmd, @"CREATE TABLE Distributor (
                        ID INT PRIMARY KEY,
                        Name NVARCHAR(50) NOT NULL,
                        Comments NTEXT NULL)");
                    Execute(cmd, "CREATE UNIQUE INDEX DistributorName_Index ON Distributor(Name)");

                    // create the license key table
                    Execute(cmd, String.Format(@"CREATE TABLE LicenseKey (
                        ID INT IDENTITY PRIMARY KEY,
                        Product_ID INT NOT NULL,
                        CONSTRAINT LicenseKeyProduct FOREIGN KEY(Product_ID) REFERENCES Product ON DELETE CASCADE,
                        DateIssued DATETIME NULL,
                        [Key] NVARCHAR({0}) NULL,
                        SerialNo INT NOT NULL,
                        ProductInfo NVARCHAR({0}) NULL,
                        MaxAuthentications INT NOT NULL DEFAULT -1,
                        AuthenticationData NTEXT NULL,
                        Distributor_ID INT NULL,
                        CONSTRAINT LicenseKey_Distributor_Constraint FOREIGN KEY(Distributor_ID) REFERENCES Distributor ON DELETE CASCADE,
                        NewAuthenticationCount INT NOT NULL DEFAULT 0,
                        FailedAuthenticationCount INT NOT NULL DEFAULT 0,
                        RevokedAuthenticationCount INT NOT NULL DEFAULT 0,
                        LastAuthenticationDate DATETIME NULL,
                        Comments NTEXT NULL)", maxStringSize));

                    // when SchemaKind is IPN create tables used for IPN payment processing
                    if (SchemaKind == SchemaKind.IPN)
                    {
                        // create the customer table
                        Execute(cmd, @"CREATE TABLE Customer(
                            ID INT IDENTITY PRIMARY KEY,
                            Salutation NVARCHAR(10) NULL,
                            LastName NVARCHAR(50) NOT NULL,
                            FirstName NVARCHAR(50) NULL,
                            Company NVARCHAR(50) NULL,
                            Street NVARCHAR(50) NULL,
                            City NVARCHAR(50) NULL,
                            State NVARCHAR(50) NULL,
                            Country NVARCHAR(50) NULL,
                            ZIP NVARCHAR(20) NULL,
                            Phone NVARCHAR(50) NULL,
                            Fax NVARCHAR(50) NULL,
                            Email NVARCHAR(50) NULL,
                            Comments NTEXT NULL)");

                        // create the sale table
                        Execute(cmd, @"CREATE TABLE Sale(
                            ID INT IDENTITY PRIMARY KEY,
                            [Date] DATETIME NULL,
                            Customer_ID INT NULL,   
                            CONSTRAINT Sale_Customer_Constraint FOREIGN KEY(Customer_ID) REFERENCES Customer ON DELETE CASCADE,
                            Product_ID INT NULL,
                            CONSTRAINT Sale_Product_Constraint FOREIGN KEY(Product_ID) REFERENCES Product ON DELETE CASCADE,
                            Distributor_ID INT NULL,
                            CONSTRAINT Sale_Distributor_Constraint FOREIGN KEY(Distributor_ID) REFERENCES Distributor ON DELETE CASCADE,
                            Evaluation BIT NOT NULL DEFAULT 0,
                            Reference NVARCHAR(50) NULL,
                            Quantity SMALLINT NOT NULL DEFAULT 1,
                            IsUpgrade BIT NOT NULL DEFAULT 0,
                            Price MONEY NOT NULL DEFAULT 0.0,
                            Comments NTEXT NULL)");
                        Execute(cmd, "CREATE INDEX SaleDate_Index ON Sale([Date])");
                        Execute(cmd, "CREATE INDEX SaleCustomer_Index ON Sale([Customer_ID])");
                        Execute(cmd, "CREATE INDEX SaleProduct_Index ON Sale(Product_ID)");

                        // create the sale license key table
                        if (IsSqlServer)
                        {
                            Execute(cmd, @"CREATE TABLE LicenseKeySale(
	                            LicenseKey_ID INT PRIMARY KEY,
                                CONSTRAINT LicenseKeySale_LicenseKey_Constraint FOREIGN KEY (LicenseKey_ID) REFERENCES LicenseKey ON DELETE CASCADE,
	                            Sale_ID INT NULL,
                                CONSTRAINT LicenseKeySale_Sale_Constraint FOREIGN KEY (Sale_ID) REFERENCES Sale)");

                            // SQL server does not allow cascading delete through two paths so needs a trigger
                            Execute(cmd, @"CREATE TRIGGER Sale_DTrig ON Sale AFTER DELETE AS SET NOCOUNT ON
	                            DELETE FROM LicenseKeySale WHERE Sale_ID IN (SELECT ID FROM deleted)");
                        }
                        else
                        {   // Access has the constraint on sale as cascade since it does not allow a trigger
                            Execute(cmd, @"CREATE TABLE LicenseKeySale(
	                            LicenseKey_ID INT PRIMARY KEY,
                                CONSTRAINT LicenseKeySale_LicenseKey_Constraint FOREIGN KEY (LicenseKey_ID) REFERENCES LicenseKey ON DELETE CASCADE,
	                            Sale_ID INT NULL,
                                CONSTRAINT LicenseKeySale_Sale_Constraint FOREIGN KEY (Sale_ID) REFERENCES Sale ON DELETE CASCADE)");
                        }
                        // create the IPN server table
                        Execute(cmd, @"CREATE TABLE IpnServer (
                            URL NVARCHAR(255) PRIMARY KEY,
                            Distributor_ID INT NOT NULL, 
                            CONSTRAINT IpnServer_Distributor_Constraint FOREIGN KEY(Distributor_ID) REFERENCES Distributor ON DELETE CASCADE,
                            AllowTestPost BIT NOT NULL DEFAULT 0,
                            VerifyPost BIT NOT NULL DEFAULT 1,
                            MailServer NVARCHAR(255) NULL,
                            SmtpUserName NVARCHAR(255) NULL,
                            SmtpPassword NVARCHAR(255) NULL,
                            SmtpPort INT NOT NULL DEFAULT 25,
                            SmtpUseSSL BIT NOT NULL DEFAULT 0,
                            PayPalEmail NVARCHAR(255) NULL,
                            PurchaseFromEmail NVARCHAR(255) NULL,
                            NotificationFromEmail NVARCHAR(255) NULL,
                            NotificationToEmail NVARCHAR(255) NULL,
                            DefaultCurrency NVARCHAR(20) NULL, 
                            LastImportDate DATETIME NULL)");
                    }

                    // when SchemaKind is Authentication create tables used for license authentication
                    if (SchemaKind == SchemaKind.Authentication)
                    {
                        // create the authentication table
                        Execute(cmd, @"CREATE TABLE Authentication (
                            ID INT IDENTITY PRIMARY KEY,
                            LicenseKey_ID INT NOT NULL,
                            CONSTRAINT LicenseKeyAuthentication FOREIGN KEY (LicenseKey_ID) REFERENCES LicenseKey ON DELETE CASCADE,
                            Computer NVARCHAR(255) NOT NULL,
                            IPAddress NVARCHAR(30) NOT NULL,
                            ApplicationData NTEXT NULL,
                            FirstDate DATETIME NOT NULL,
                            LastDate DATETIME NOT NULL,
                            AuthenticationCount INT NOT NULL DEFAULT 1)");
                        Execute(cmd, "CREATE UNIQUE INDEX AuthenticationComputer_Index ON Authentication(LicenseKey_ID, Computer)");
                    }
                    // add the schema kind
                    Execute(cmd, String.Format("INSERT INTO [System] (SchemaKind, [Schema]) VALUES ('{0}', '{1}')", SchemaKind.ToString(), SERVER_SCHEMA_VERSION)); 
                    // The version is set back to 5.0.0 after the insert so that every later
                    // upgrade step still runs on a new database; the final UPDATE of System
                    // rewrites the stored version once all steps are done.
                    _schemaVersion = "5.0.0";
                }
                if (_schemaVersion == "5.0.0")
                {
                    // Always create a version 5.0.0 database as has no encryption keys stored - so first upgrade to 5.1.0 to add these
                    _schemaVersion = "5.1.0";
                }
                if (_schemaVersion == "5.1.0")
                {
                    // add a first authentication date field to the license key table for version 5.1.1.  This is required by
                    // the revocation list generator
                    Execute(cmd, "ALTER TABLE LicenseKey ADD FirstAuthenticationDate DATETIME NULL");
                    // Only Authentication databases have an Authentication table, so existing rows
                    // are back-filled only for that kind.
                    if (SchemaKind == SchemaKind.Authentication)
                    {
                        // update the first authentication date for existing rows
                        if (IsSqlServer)
                        {
                            cmd.CommandText = "UPDATE LicenseKey SET FirstAuthenticationDate = (SELECT Min(FirstDate) FROM Authentication WHERE Authentication.LicenseKey_ID=LicenseKey.ID)";
                        }
                        else
                        {
                            // Access has no correlated subquery update, so the domain function
                            // DMin looks up the earliest FirstDate per key, as Min does on SQL
                            // Server.
                            cmd.CommandText = "UPDATE LicenseKey SET FirstAuthenticationDate = DMin(\"FirstDate\",\"Authentication\",\"LicenseKey_ID=\" & ID)";
                        }
                        cmd.ExecuteNonQuery();
                    }
                    _schemaVersion = "5.2.0";
                }
                if (_schemaVersion == "5.2.0")
                {
                    // add a changed date field to the license key table that stores the last changed date for the key
                    Execute(cmd, "ALTER TABLE LicenseKey ADD ChangedDate DATETIME NULL");

                    // update the changed date to the last authentication date
                    Execute(cmd, "UPDATE LicenseKey SET ChangedDate = LastAuthenticationDate");
                    _schemaVersion = "5.2.1";
                }
                if (_schemaVersion == "5.2.1")
                {   
                    // On SQL Server for the IPN Server part of the database this could have either fixed FK constraint *OR* a cascading FK constraint 
                    // depending on whether it was created with v4.6.0 or less or v4.6.1 through v5.2.1  Try and drop the fixed FK constraint.
                    //  It is safe to ignore any errors as it will just mean it has the cascading constraint.
                    // Ignore this on the LicenseTracker as the constraint is hardcoded.
                    if (IsSqlServer && SchemaKind == SchemaKind.IPN)
                    {
                        try
                        {
                            Execute(cmd, "ALTER TABLE LicenseKeySale DROP CONSTRAINT LicenseKeySale_Sale_Constraint");
                        }
                        catch
                        {
                        }
                    }
                    _schemaVersion = "5.3.0";
                }
                if (_schemaVersion == "5.3.0")
                {
                    // Add support for Deauthentication

                    // Add status field to authentication - on authentication servers always 0 but use for common
                    // code in the server and License Tracker
                    if (SchemaKind == SchemaKind.Authentication)
                    {
                        Execute(cmd, "ALTER TABLE Authentication ADD Status TINYINT NOT NULL DEFAULT 0");
                        Execute(cmd, "UPDATE Authentication SET Status = 0");
                        // Add RevokeCount field so that a revocation list does not have to enumerate the entire 
                        // authentication table - always 0 on License Trackers
                        Execute(cmd, "ALTER TABLE Authentication ADD RevokedCount INT NOT NULL DEFAULT 0");
                        Execute(cmd, "UPDATE Authentication SET RevokedCount = 0");
                    }
                    // Change MaxAuthentications field of LicenseKey and Product to NULL and add support for Max Deauthentications
                    // on both tables
                    if (IsSqlServer)
                    {
                        Execute(cmd, "ALTER TABLE LicenseKey ALTER COLUMN MaxAuthentications INT NULL");
                    }
                    else
                    {
                        // Access cannot change a column to nullable in place, so the column is
                        // copied to a temporary column, dropped, re-added as nullable and copied
                        // back; this order keeps the data.
                        Execute(cmd, "ALTER TABLE LicenseKey ADD MaxAuthenticationsTemp INT NULL");
                        Execute(cmd, "UPDATE LicenseKey SET MaxAuthenticationsTemp = MaxAuthentications");
                        Execute(cmd, "ALTER TABLE LicenseKey DROP MaxAuthentications");
                        Execute(cmd, "ALTER TABLE LicenseKey ADD MaxAuthentications INT NULL");
                        Execute(cmd, "UPDATE LicenseKey SET MaxAuthentications = MaxAuthenticationsTemp");
                        Execute(cmd, "ALTER TABLE LicenseKey DROP MaxAuthenticationsTemp");
                    }
                    // A value of -1 was used for no limit before; after the column allows NULL,
                    // NULL takes over that meaning.
                    Execute(cmd, "UPDATE LicenseKey SET MaxAuthentications = NULL WHERE MaxAuthentications = -1");
                    Execute(cmd, "ALTER TABLE LicenseKey ADD MaxDeauthentications INT NULL");
                    Execute(cmd, "ALTER TABLE LicenseKey ADD ExpiryDate DATETIME NULL");

                    if (IsSqlServer)
                    {
                        Execute(cmd, "ALTER TABLE Product ALTER COLUMN KeyMaxAuthentications INT NULL"); ;
                        // On SQL Server the old DEFAULT -1 constraint would still fill new rows
                        // with -1, so it is dropped after the column becomes nullable.
                        DeleteSQLDefaultConstraint(cmd, "Product", "KeyMaxAuthentications");
                    }
                    else
                    {
                        Execute(cmd, "ALTER TABLE Product ADD KeyMaxAuthenticationsTemp INT NULL");
                        Execute(cmd, "UPDATE Product SET KeyMaxAuthenticationsTemp = KeyMaxAuthentications");
                        Execute(cmd, "ALTER TABLE Product DROP KeyMaxAuthentications");

                        Execute(cmd, "ALTER TABLE Product ADD KeyMaxAuthentications INT NULL");
                        Execute(cmd, "UPDATE Product SET KeyMaxAuthentications = KeyMaxAuthenticationsTemp");
                        Execute(cmd, "ALTER TABLE Product DROP KeyMaxAuthenticationsTemp");
                    }
                    Execute(cmd, "UPDATE Product SET KeyMaxAuthentications = NULL WHERE KeyMaxAuthentications = -1");
                    Execute(cmd, "ALTER TABLE Product ADD KeyMaxDeauthentications INT NULL");
                    Execute(cmd, "ALTER TABLE Product ADD ExpiryDays INT NULL");
                    Execute(cmd, "ALTER TABLE Product ADD SetExpiryDateOnAuthentication BIT NOT NULL DEFAULT 0");
                    Execute(cmd, "UPDATE Product SET SetExpiryDateOnAuthentication = 0");

                    // For the IPN Server we need to convert from PST to UTC for existing keys
                    if (SchemaKind == SchemaKind.IPN)
                    {
                        // SQL Server's DateAdd takes the HOUR keyword while Access takes the
                        // quoted 'h' interval.
                        string hourStr = IsSqlServer ? "HOUR" : @"'h'";
                        // Sale and key dates are moved forward by 8 hours so they are stored in
                        // UTC, for example 10:00 becomes 18:00; this must run only once, which the
                        // version check ensures.
                        Execute(cmd, String.Format("UPDATE Sale SET [Date] = DateAdd({0}, 8, [Date])", hourStr));
                        Execute(cmd, String.Format("UPDATE LicenseKey SET DateIssued = DateAdd({0}, 8, DateIssued) WHERE DateIssued IS NOT NULL", hourStr));
                    }
                    _schemaVersion = "5.4.0";
                }
                if (_schemaVersion == "5.4.0")
                {
                    // Add support for expiry date policies on key
                   Execute(cmd, "ALTER TABLE LicenseKey ADD ExpiryDays INT NULL");

                   // Remove the default constraint on MaxAuthentications as null is a valid value
                   // See schema version 5.3.0
                   if (IsSqlServer)
                   {
                       // This finishes the 5.3.0 change for LicenseKey on SQL Server, where the
                       // default -1 would otherwise still be written when no value is given.
                       DeleteSQLDefaultConstraint(cmd, "LicenseKey", "MaxAuthentications");
                   }
                   _schemaVersion = "5.5.0";
                }
                // upgrade function to 6.0.0
                if (_schemaVersion == "5.5.0")
                {
                    Execute(cmd, "ALTER TABLE Product ADD KeyNumFloatingLicenses INT NULL");
                    Execute(cmd, "ALTER TABLE Product ADD KeyBlockTerminalServices TINYINT NULL");
                    Execute(cmd, "ALTER TABLE Product ADD KeyDetectClonedComputers TINYINT NULL");
                    Execute(cmd, "ALTER TABLE LicenseKey ADD NumFloatingLicenses INT NULL");
                    Execute(cmd, "ALTER TABLE LicenseKey ADD BlockTerminalServices TINYINT NULL");
                    Execute(cmd, "ALTER TABLE LicenseKey ADD DetectClonedComputers TINYINT NULL");
                    _schemaVersion = "6.0.0";
                }
                // upgrade function to the current version
                if (_schemaVersion == "6.0.0")
                {
                    if (SchemaKind == SchemaKind.IPN)
                    {
                        Execute(cmd, "ALTER TABLE IpnServer ADD APICredentials NVARCHAR(255) NULL");
                    }
                    _schemaVersion = SERVER_SCHEMA_VERSION;
                }
                // Any version not matched by the chain, such as one newer than this code, ends
                // here and throws instead of being stamped as current.
                if (_schemaVersion != SERVER_SCHEMA_VERSION)
                {
                    throw new ApplicationException("Invalid Schema Version: " + _schemaVersion);
                }
                // Kind and version are written together only after every step has succeeded, so a
                // failed upgrade leaves the older version stored and the upgrade is tried again
                // next time.
                Execute(cmd, string.Format("UPDATE [System] SET SchemaKind='{0}', [Schema] = '{1}'", SchemaKind.ToString(), SERVER_SCHEMA_VERSION));
            }
        }
        /// <summary>
        /// Retrieve a string containing the RSA configuration key
        /// </summary>
        string GetConfigurationKey(string name)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                // The column name goes into the SQL text, so only the fixed names used by the
                // properties below may be passed.
                cmd.CommandText = string.Format("SELECT {0} FROM [System]", name);
                return cmd.ExecuteScalar() as string;
            }
        }
        /// <summary>
        /// Store a string containing the RSA configuration key
        /// </summary>
        void SetConfigurationKey(string name, string key)
        {
            using (DbCommand cmd = Connection.CreateCommand())
            {
                cmd.CommandText = string.Format("UPDATE [System] SET {0}=@pConfigurationKey", name);
                AddInputParameter(cmd, "pConfigurationKey", key);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns the Server RSA Key from the database
        /// </summary>
        string ServerConfigurationKey
        {
            get { return GetConfigurationKey("ServerKey"); }
            set { SetConfigurationKey("ServerKey", value); }
        }
        /// <summary>
        /// Returns the License Tracker RSA Key from the database
        /// </summary>
        string LicenseTrackerConfigurationKey
        {
            get { return GetConfigurationKey("LicenseTrackerKey"); }
            set { SetConfigurationKey("LicenseTrackerKey", value); }
        }
        /// <summary>
        /// Close this database connection (and release any locks on the database)
        /// </summary>
        public void Dispose()
        {
            // Calling Dispose again does nothing, because the connection is set to null after it
            // is closed.
            if (_connection != null)
            {
                _connection.Close();
                _connection = null;
            }
        }
    }
}
