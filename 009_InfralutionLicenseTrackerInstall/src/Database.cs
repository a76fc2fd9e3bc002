using System;
using ADODB;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Configuration;

using Infralution.Common;
using Infralution.Licensing;

namespace Infralution.LicenseTracker.Installer
{
    /// <summary>
    /// Encapsulates a database connection
    /// </summary>
    public abstract class Database
    {
        /// <summary>
        /// Identifies the various licensing schemes
        /// </summary>
        public enum LicenseType : int
        {
            EncryptedLicense = 0,
            AuthenticatedLicense = 1,
            None = 3
        }

        // current schema version
        protected const string SCHEMA_VERSION = "6.2.0";

        #region Sample data installation

        /// <summary>
        /// Licensing parameters used when installing sample data
        /// </summary>
        const string ENCRYPTED_SAMPLE_PARAMETERS =
             "<EncryptedLicenseParameters>" +
                "<ProductName>Sample Licensed Product</ProductName>" +
                "<ProductPassword>TEST</ProductPassword>" +
                "<RSAKeyValue>" +
                "<Modulus>zX4VW8ukM8aBMgIeYOhBsH6s+UlbYM3jv3kGy59NA5vBDxaCRclowIXkHC+Ue+ua" +
                "0am7brgWss/N7PetcaleXWUJacRaisC5yjl3WK2UWoPQ37HjKijXM++eCOq+mEPr" +
                "oZYO7Ux2Q8aA13glAXn5Ry9OePA3YmD4f+658k0x1AE=</Modulus>" +
                "<Exponent>AQAB</Exponent>" +
                "<P>9uIKCgjhqB+1NwNroNv/daLMyDWwUuKclY8F1C80MWKXNoEmpaIxHHiv4MfD/S2gF/AfP8sw" +
                "DOKakJ9Fpby6mw==</P>" +
                "<Q>1RTAMN+EJs3xvQjyGx8N6+7GQ5MR6w+oy4i/bQlKVndwtDrJ4H4qCwJbxhDqlb8udlosll7A" +
                "kl25dFETDbhXkw==</Q>" +
                "<DP>jguR8SIZC41qy0NJipzph3pqzoqtb5L4usg2d1XNdtid3ftDDCucjCAYOYFWj3XP1dYPdLno" +
                "ZJGAktNA1FIZHw==</DP>" +
                "<DQ>JYUl4nU5O+v/qR2uJABv3x+IYdW/zfhP7KcDrht4r4kQm2vOqG0O0il0J4hLBltH" +
                "vydZupCssBk40raD+GKBaQ==</DQ>" +
                "<InverseQ>AEi1n+Hx9KnkmQkRnFJVrMwUHEsGL1jlYVLsiyx8n8Dym8OIa6+cDCcI5sfqxnQy" +
                "Nq8WiHZ+D4LO9aCTSeKIXg==</InverseQ>" +
                "<D>VFhwQ+FuYKIV3YTpGzW54MveC+SEUVOxK6Jtm56jadvAfoTqq+Jj0MIkQz10YPjv7ycP" +
                "+/4rsvGAwMdYtdKjHE3USw+LfoaRF9kidCY+ml54ROnY5NaRaSmvCo7GsEF1p/GeeoqeMIE1" +
                "S9d40H5trAXLRQfwhMTS55NqYFWuGJE=</D>" +
                "</RSAKeyValue>" +
                "<DesignSignature>VyWFO92791568I4C/iw5bNi8y4yhv0GE4/m+5MWMsAlOdIe7GWr3v57rxtMo9iPyfMyHJhLLJHBkuANsI0gWUiaAfyMhpHdM8" +
                "93mkc4PEz8KS+ZSvUCVklNWiPWPQUT0cDd6FSxCVjujBoZmIGYe4KglA8vjd2YxtHm7ZgTPYG4=</DesignSignature>" +
                "<RuntimeSignature>YCO+TnF/qnmLuY+NiINXPal3uSZiBuCvlI6RUDtsoVxSV5eld0P4ava+m9+viKYMBLd/tOIiNH+Jh1ZQIMeWtDNndxyoRr2S1eRp0fb5XYHk8bvUUJB8" +
                "1a9eSrJ366YgZwzXuL2oNw4hilZBQCgUgDWEwD4c2meD0dkE5MkTOdI=</RuntimeSignature>" +
                "<KeyStrength>7</KeyStrength>" +
             "</EncryptedLicenseParameters>";

        /// <summary>
        /// Licensing parameters used when installing sample data
        /// </summary>
        const string AUTHENTICATED_SAMPLE_PARAMETERS =
               "<AuthenticatedLicenseParameters>" +
              "<EncryptedLicenseParameters>" +
                "<ProductName>Sample Authenticated Product</ProductName>" +
                "<ProductPassword>TEST</ProductPassword>" +
                "<RSAKeyValue>" +
                  "<Modulus>zX4VW8ukM8aBMgIeYOhBsH6s+UlbYM3jv3kGy59NA5vBDxaCRclowIXkHC+Ue+ua0am7brgWss/N7PetcaleXWUJacRaisC5yjl3WK2UWoPQ37Hj" +
                  "KijXM++eCOq+mEProZYO7Ux2Q8aA13glAXn5Ry9OePA3YmD4f+658k0x1AE=</Modulus>" +
                  "<Exponent>AQAB</Exponent>" +
                  "<P>9uIKCgjhqB+1NwNroNv/daLMyDWwUuKclY8F1C80MWKXNoEmpaIxHHiv4MfD/S2gF/AfP8swDOKakJ9Fpby6mw==</P>" +
                  "<Q>1RTAMN+EJs3xvQjyGx8N6+7GQ5MR6w+oy4i/bQlKVndwtDrJ4H4qCwJbxhDqlb8udlosll7Akl25dFETDbhXkw==</Q>" +
                  "<DP>jguR8SIZC41qy0NJipzph3pqzoqtb5L4usg2d1XNdtid3ftDDCucjCAYOYFWj3XP1dYPdLnoZJGAktNA1FIZHw==</DP>" +
                  "<DQ>JYUl4nU5O+v/qR2uJABv3x+IYdW/zfhP7KcDrht4r4kQm2vOqG0O0il0J4hLBltHvydZupCssBk40raD+GKBaQ==</DQ>" +
                  "<InverseQ>AEi1n+Hx9KnkmQkRnFJVrMwUHEsGL1jlYVLsiyx8n8Dym8OIa6+cDCcI5sfqxnQyNq8WiHZ+D4LO9aCTSeKIXg==</InverseQ>" +
                  "<D>VFhwQ+FuYKIV3YTpGzW54MveC+SEUVOxK6Jtm56jadvAfoTqq+Jj0MIkQz10YPjv7ycP+/4rsvGAwMdYtdKjHE3USw+LfoaRF9kidCY+ml54ROnY5NaRaSmvC" +
                  "o7GsEF1p/GeeoqeMIE1S9d40H5trAXLRQfwhMTS55NqYFWuGJE=</D>" +
                "</RSAKeyValue>" +
                "<DesignSignature>VyWFO92791568I4C/iw5bNi8y4yhv0GE4/m+5MWMsAlOdIe7GWr3v57rxtMo9iPyfMyHJhLLJHBkuANsI0gWUiaAfyMhpHdM8" +
                "93mkc4PEz8KS+ZSvUCVklNWiPWPQUT0cDd6FSxCVjujBoZmIGYe4KglA8vjd2YxtHm7ZgTPYG4=</DesignSignature>" +
                "<RuntimeSignature>YCO+TnF/qnmLuY+NiINXPal3uSZiBuCvlI6RUDtsoVxSV5eld0P4ava+m9+viKYMBLd/tOIiNH+Jh1ZQIMeWtDNndxyoRr2S1eRp0fb5XYHk8bvU" +
                "UJB81a9eSrJ366YgZwzXuL2oNw4hilZBQCgUgDWEwD4c2meD0dkE5MkTOdI=</RuntimeSignature>" +
                "<KeyStrength>7</KeyStrength>" +
                "<ShortSerialNo>False</ShortSerialNo>" +
              "</EncryptedLicenseParameters>" +
              "<CompatibleVersion>V6_0</CompatibleVersion>" +
              "<AuthenticationPassword>AUTHENTICATEME</AuthenticationPassword>" +
              "<MaxAuthentications>1</MaxAuthentications>" +
              "<MaxDeauthentications>2</MaxDeauthentications>" +
              "<MaxDeauthenticationsDays>365</MaxDeauthenticationsDays>" +
              "<IncludeApplicationData>False</IncludeApplicationData>" +
              "<DetectClonedComputers>True</DetectClonedComputers>" +
              "<BlockTerminalServices>True</BlockTerminalServices>" +
              "<DisableExpiredLicenses>True</DisableExpiredLicenses>" +
              "<AuthenticationServerURL>http://localhost:2142/AuthenticationService.asmx</AuthenticationServerURL>" +
              "<ServerRSAKeyValue>" +
                "<Modulus>1jNA0H1IvMUmotD8SFWEmG8DyOH9RDabaiikStpysvuZC2uj9+te/VpjL0OEvW+MZ7beUxoaSHp7vp5WGfxF75axnWshnrMpo620/CzC+pd8xl1t" +
                "2/EQ3r9OLGjY1Qt+G6BduWJ4kHQrddfEfx9LjWZycmRBaLxHF0VxKBG0Ucs=</Modulus>" +
                "<Exponent>AQAB</Exponent>" +
                "<P>/DjqT1HfpNmlV5L4R/PEDWUvozfmXBPyubzey6tTr9st4nSSFKEKNqdz3qT8tO0GRqkWK+PHffoNNrDdXi4AKw==</P>" +
                "<Q>2WiNKVO5+vyAo02N1mCoeclnadv0QO2DE53GfrxcCbSJ2V52Xdv83zH3/3Pbp2GaQ9bawFaBIFLCn7YA8ZCE4Q==</Q>" +
                "<DP>fOuHiU+or9IoJQ6ir6hZIrVJ+dH24wXyQvH7eu5ZHZE10aIgs9zq3RTku5IFo2p9oEOguo4vQQK2xq6khT/NTw==</DP>" +
                "<DQ>ngE8RoLRMbX9j7G3mcxZ5VkYzXjMBbwYfVM3hbhDc9JANThP8lsFZvkb8g4z32wx/4fRJ+Q2qFU9mXFfMjEEQQ==</DQ>" +
                "<InverseQ>unzQ9uz3paDR+yVj5Gn9Go68NljV/EQnhWe0TMcMvtObXbfKMvo8JNjRZx92z2bOkD2nM5C2o7DKcW5yFZtEqQ==</InverseQ>" +
                "<D>yAPyGP10R3ldm5nEipL4jxLTGOkWA3VuaJHs4Ezd4A4amlR4N1AdUjzt8zt8HxyjolFbh4QPWPCuzo+x3O/6KIooVxb4AhFK3Ex6IodVaukE6R+B/E2PWjLc" +
                "cabWhr/b+IF3lMNzQZHGz7PJOp5HabH04DrBhJcZl0yz8a3hpcE=</D>" +
              "</ServerRSAKeyValue>" +
            "</AuthenticatedLicenseParameters>";
        #endregion

        #region Schema commands

        // Command to create Category table
        protected const string CATEGORY_TABLE =
            "CREATE TABLE Category (" +
                "ID INT IDENTITY PRIMARY KEY," +
                "Name NVARCHAR(100) NOT NULL)";

        // Command to create an index on the category name to speed up imports
        protected const string CATEGORY_INDEX =
            "CREATE UNIQUE INDEX Category_Name ON Category(Name)";

        // Command to create the IPN server table
        protected const string IPN_SERVER_TABLE =
            "CREATE TABLE IpnServer (" +
                "URL NVARCHAR(255) PRIMARY KEY," +
                "ConfigurationKey TEXT NULL," +
                "Distributor_ID INT NOT NULL, " +
                "CONSTRAINT IpnSettings_Distributor_Constraint FOREIGN KEY(Distributor_ID) REFERENCES Distributor ON DELETE CASCADE," +
                "AllowTestPost BIT NOT NULL DEFAULT 0," +
                "VerifyPost BIT NOT NULL DEFAULT 1," +
                "MailServer NVARCHAR(255) NULL," +
                "SmtpUserName NVARCHAR(255) NULL," +
                "SmtpPassword NVARCHAR(255) NULL," +
                "SmtpPort INT NOT NULL DEFAULT 25," +
                "SmtpUseSSL BIT NOT NULL DEFAULT 0," +
                "PayPalEmail NVARCHAR(255) NULL," +
                "PurchaseFromEmail NVARCHAR(255) NULL," +
                "NotificationFromEmail NVARCHAR(255) NULL," +
                "NotificationToEmail NVARCHAR(255) NULL," +
                "DefaultCurrency NVARCHAR(20) NULL, " +
                "LastImportDate DATETIME NULL)";

        // Command to create the authentication server table
        protected const string AUTHENTICATION_SERVER_TABLE =
            "CREATE TABLE AuthenticationServer (" +
                "URL NVARCHAR(255) PRIMARY KEY," +
                "ConfigurationKey TEXT NULL)";

        #endregion

        // our database connection
        private Connection _connection;

        // the progress handler used to report progress on long running operations (such as installing)
        private ProgressHandler _progressHandler;

        // whether the database is "empty"
        private bool _isEmpty;

        // schema version of existing database
        private string _schema;

        // whether the database requires upgrade
        private bool _requiresUpgrade;

        /// <summary>
        /// Determines whether the connection details specified for this
        /// database are the same as another.  Does not compare actual data
        /// </summary>
        /// <param name="asDatabase">connection to compare with</param>
        /// <returns>true if database connection parameters are the same</returns>
        public abstract bool IsSame(Database asDatabase);

        /// <summary>
        /// Parameterless contructor for serialization
        /// </summary>
        protected Database()
        {
        }

        /// <summary>
        /// Creates the database if it does not exist
        /// </summary>
        protected abstract void CreateDatabase();

        /// <summary>
        /// Gets the connection string to use to connect to the database
        /// </summary>
        /// <returns>connection string</returns>
        protected abstract string GetConnectionString();

        /// <summary>
        /// Upgrades the schema from the specifid version
        /// </summary>
        /// <param name="schema">schema version to upgrade from</param>
        protected abstract void UpgradeSchema(string schema);

        /// <summary>
        /// Checks the data base connection
        /// </summary>
        /// <param name="createDatabase">true if the database should be created</param>
        /// <param name="errorMsg">error message to display if we can't connect</param>
        /// <remarks>also checks existing schema (if present) to determine if future
        /// actions are possible</remarks> 
        /// <returns>true if we could connect</returns>
        public bool CheckConnection(bool createDatabase, string errorMsg)
        {
            bool success = false;
            try
            {
                if (createDatabase)
                {
                    CreateDatabase();
                }
                OpenConnection();  // throws if can't connect

                _requiresUpgrade = false;
                _isEmpty = true;
                // The System table marks an existing schema. Without it the database is treated as
                // new and empty, so Install will create the schema and then add sample data.
                if (TableExists("System"))
                {  // existing database - check schema
                    _schema = GetSchemaVersion();
                    switch (_schema)
                    {
                        // Every older version listed here can be upgraded. This list must be kept
                        // in step with the one in GetSchemaVersion and with what UpgradeSchema
                        // implementations handle.
                        case "2.0.0":
                        case "2.1.0":
                        case "3.0.0":
                        case "3.1.0":
                        case "3.4.0":
                        case "3.6.0":
                        case "4.0.0":
                        case "4.1.0":
                        case "4.5.0":
                        case "4.5.1":
                        case "4.6.0":
                        case "5.0.0":
                        case "5.1.0":
                        case "5.1.1":
                        case "5.2.0":
                        case "5.3.0":
                        case "5.4.0":
                        case "5.5.0":
                        case "6.0.0":
                            _requiresUpgrade = true;
                            break;

                        case SCHEMA_VERSION:
                            _requiresUpgrade = false;
                            break;

                        // Any unknown schema is a hard error, which prevents the installer from
                        // touching a database from a newer or a different product.
                        default:
                            throw new ApplicationException("Invalid Schema Version: " + _schema);
                    }

                    // check whether the database is "empty" - i.e. no product / distributor / customer data
                    _isEmpty = IsTableEmpty("Product") && IsTableEmpty("Distributor") && IsTableEmpty("Customer");
                }

                CloseConnection();
                success = true;
            }
            catch (Exception e)
            {
                // All failures, including an invalid schema, are reported to the user together
                // with the connection string, and CheckConnection returns false instead of
                // throwing.
                CloseConnection();
                string connectionString = GetConnectionString();
                MessageBoxEx.ShowError(Properties.Resources.ConnectionErrorTitle, errorMsg, connectionString, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Gets the schema of a database previously checked with <see cref="CheckConnection"/>
        /// </summary>
        public string Schema
        {
            get { return _schema; }
        }

        /// <summary>
        /// Gets whether this is a version 4.x schema
        /// </summary>
        public bool IsSchemaV4
        {
            // This returns false until CheckConnection has read a schema.
            get { return (_schema != null) && (_schema.StartsWith("4.")); }
        }

        /// <summary>
        /// Gets whether the database requires upgrading to the latest version
        /// </summary>
        public bool RequiresUpgrade
        {
            get { return _requiresUpgrade; }
        }

        /// <summary>
        /// Gets whether the database is "empty" i.e. contains no user data
        /// </summary>
        public bool IsEmpty
        {
            get { return _isEmpty; }
        }

        /// <summary>
        /// Gets/sets the progress handler to use for reporting progress on
        /// long running operations like installation, or upgrade
        /// </summary>
        public ProgressHandler ProgressHandler
        {
            get { return _progressHandler; }
            set { _progressHandler = value; }
        }

        /// <summary>
        /// Creates the schema and copies data (if any) from an existing database
        /// </summary>
        /// <param name="copyFromDatabase">existing database we are copying from or null if none</param>
        /// <param name="progressHandler">progress handler for long running operations</param>
        public void Install(Database copyFromDatabase, ProgressHandler progressHandler)
        {
            _progressHandler = progressHandler;
            OpenConnection();
            try
            {
                // check the existing schema
                UpgradeSchemaIfRequired();

                // copy data
                if (copyFromDatabase != null)
                {
                    // Copying happens after this database has been upgraded, so the inserts target
                    // the current schema. The result then counts as non-empty even if the source
                    // held no rows, which suppresses the sample data.
                    CopyData(copyFromDatabase, true);
                    _isEmpty = false;
                }

                // install sample data if necessary
                if (IsEmpty)
                {
                    InstallSampleData();
                }
            }
            finally
            {
                // The connection is always closed and the handler cleared, even on failure, so
                // later progress calls do nothing.
                CloseConnection();
                _progressHandler = null;
            }
        }

        /// <summary>
        /// Writes the application settings for this database connection
        /// </summary>
        /// <param name="config">configuration to save to</param>
        public void WriteAppSettings(System.Configuration.Configuration config)
        {
            SetAppSetting(config, "ConnectionString", GetConnectionString());
            SetAppSetting(config, "DateFormat", DateFormat);
            SetAppSetting(config, "WildCard", WildCard);
            // These values are persisted so the application builds queries with the same dialect
            // as the installer's database type.
            SetAppSetting(config, "MaxLicenseKeyLength", MaxLicenseKeyLength.ToString());
        }

        /// <summary>
        /// Handles reporting progress from long running processes
        /// </summary>
        /// <param name="message">message to display</param>
        /// <param name="maxValue">maximum progress bar value</param>
        /// <param name="currentValue">current progress bar value</param>
        protected void OnProgress(string message, int maxValue, int currentValue)
        {
            if (_progressHandler != null)
            {
                _progressHandler(message, maxValue, currentValue);
            }
        }

        /// <summary>
        /// Gets the date format to use when generating queries
        /// </summary>
        protected virtual string DateFormat
        {
            // standard date format
            get { return "#{0:MM/dd/yyyy HH:mm:ss}#"; }
        }

        /// <summary>
        /// Gets the wild card character to use when generating queries
        /// </summary>
        protected virtual string WildCard
        {
            get { return "%"; }
        }

        /// <summary>
        /// Gets the maximum length of the license key
        /// </summary>
        protected virtual int MaxLicenseKeyLength
        {
            // standard max license key length    
            get { return 255; }
        }

        /// <summary>
        /// Gets the command to allow identity insert if necessary
        /// </summary>
        /// <param name="tableName">name of table to allow identity insert on</param>
        /// <returns>SQL statement to execute</returns>
        /// <remarks>used when copying data</remarks>
        protected virtual string AllowIdentityInsertCmd(string tableName)
        {
            return null;
        }

        /// <summary>
        /// Gets our ADODB database connection
        /// </summary>
        protected Connection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// Executes the specified query on the supplied connection
        /// </summary>
        /// <param name="connection">connection to use</param>
        /// <param name="command">command to execute</param>
        /// <returns>resulting recordset</returns>
        protected static Recordset Execute(Connection connection, string command)
        {
            object dummy;
            return connection.Execute(command, out dummy, 0);
        }

        /// <summary>
        /// Executes the passed command
        /// </summary>
        /// <param name="command">command to execute</param>
        /// <returns>resulting recordset</returns>
        protected Recordset Execute(string command)
        {
            object dummy;
            return Connection.Execute(command, out dummy, 0);
        }

        /// <summary>
        /// Executes the passed command ignoring errors
        /// </summary>
        /// <param name="command">command to execute</param>
        protected void ExecuteNoErrors(string command)
        {
            // All errors are swallowed. Use this only for statements that may legitimately fail,
            // such as dropping an object that might not exist.
            try
            {
                object dummy;
                Connection.Execute(command, out dummy, 0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the database connection
        /// </summary>
        protected void OpenConnection()
        {
            // Any previous connection is released first, which makes it safe to call
            // OpenConnection repeatedly.
            CloseConnection();
            Connection connection = new ConnectionClass();
            connection.Open(GetConnectionString(), null, null, (int)ConnectOptionEnum.adConnectUnspecified);
            _connection = connection;
        }

        /// <summary>
        /// Closes the database connection
        /// </summary>
        protected void CloseConnection()
        {
            if (_connection != null)
            {
                _connection.Close();
                // The COM object is released explicitly so the database file or connection is
                // freed now rather than at garbage collection. ReleaseComObject throws for an object
                // that is not a COM object (such as the ADO stand-in in stubs/ADODB).
                if (System.Runtime.InteropServices.Marshal.IsComObject(_connection))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_connection);
                }
                _connection = null;
            }
        }

        /// <summary>
        /// Determines whether the specified table exists
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <returns>true if the table exists</returns>
        protected bool TableExists(string tableName)
        {
            // Table names are compared case sensitively and the table type is ignored, so views
            // and system tables with a matching name also count.
            Recordset tables = Connection.OpenSchema(SchemaEnum.adSchemaTables);
            bool tableFound = false;
            while (!tables.EOF)
            {
                string table = tables.Fields["Table_Name"].Value as string;
                if (table == tableName)
                {
                    tableFound = true;
                    break;
                }
                tables.MoveNext();
            }
            tables.Close();
            return tableFound;
        }

        /// <summary>
        /// Opens a recordset on the supplied connection
        /// </summary>
        /// <param name="connection">connection to use</param>
        /// <param name="query">query to open</param>
        /// <returns>recordset</returns>
        protected static Recordset OpenRecordset(Connection connection, string query)
        {
            Recordset records = new RecordsetClass();
            records.Open(query, connection, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
            return records;
        }

        /// <summary>
        /// Opens a recordset on this databases existing connection
        /// </summary>
        /// <param name="query">query to open</param>
        /// <returns>recordset</returns>
        protected Recordset OpenRecordset(string query)
        {
            Recordset records = new RecordsetClass();
            records.Open(query, Connection, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
            return records;
        }

        /// <summary>
        /// Opens a recordset on this databases existing connection
        /// </summary>
        /// <param name="query">query to open (formatted with {0} for the format arguments)</param>
        /// <param name="arg0">format argument 1</param>
        /// <returns>recordset</returns>
        protected Recordset OpenRecordset(string query, object arg0)
        {
            return OpenRecordset(String.Format(query, arg0));
        }

        /// <summary>
        /// Opens a recordset on this databases existing connection
        /// </summary>
        /// <param name="query">query to open (formatted with {0} for the format arguments)</param>
        /// <param name="arg0">format argument 1</param>
        /// <param name="arg1">format argument 2</param>
        /// <returns>recordset</returns>
        protected Recordset OpenRecordset(string query, object arg0, object arg1)
        {
            return OpenRecordset(String.Format(query, arg0, arg1));
        }

        /// <summary>
        /// Opens a recordset on this databases existing connection
        /// </summary>
        /// <param name="query">query to open (formatted with {0} for the format arguments)</param>
        /// <param name="arg0">format argument 1</param>
        /// <param name="arg1">format argument 2</param>
        /// <param name="arg2">format argument 3</param>
        /// <returns>recordset</returns>
        protected Recordset OpenRecordset(string query, object arg0, object arg1, object arg2)
        {
            return OpenRecordset(String.Format(query, arg0, arg1, arg2));
        }

        /// <summary>
        /// Determines if the specified table is empty
        /// </summary>
        /// <param name="tableName">name of table</param>
        /// <returns>true if the table is empty</returns>
        protected bool IsTableEmpty(string tableName)
        {
            // The table name goes inside square brackets without any escaping, so a name
            // containing "]" would break the query.
            Recordset records = OpenRecordset("SELECT * FROM [{0}]", tableName);
            bool isEmpty = records.EOF;
            records.Close();
            return isEmpty;
        }

        /// <summary>
        /// Gets the schema version of the existing database
        /// </summary>
        /// <returns>schema version or null if there is not existing schema</returns>
        protected string GetSchemaVersion()
        {
            // Returns null for a database that has no schema yet. UpgradeSchemaIfRequired then
            // passes that null on to UpgradeSchema.
            if (!TableExists("System"))
            {
                return null;
            }
            // Only the first row of System is read; the schema version is expected to live in a
            // single row.
            Recordset system = OpenRecordset("SELECT * FROM [System]");
            string schema = null;
            try
            {
                schema = system.Fields["Schema"].Value as string;
                switch (schema)
                {
                    case "2.0.0":
                    case "2.1.0":
                    case "3.0.0":
                    case "3.1.0":
                    case "3.4.0":
                    case "3.6.0":
                    case "4.0.0":
                    case "4.1.0":
                    case "4.5.0":
                    case "4.5.1":
                    case "4.6.0":
                        break;

                    case "5.0.0":
                    case "5.1.0":
                    case "5.1.1":
                    case "5.2.0":
                    case "5.3.0":
                    case "5.4.0":
                    case "5.5.0":
                    case "6.0.0":
                    case SCHEMA_VERSION:
                        // SchemaKind is checked only from version 5.0.0 onward. Earlier schemas
                        // are accepted on their version number alone, so the column is presumably
                        // absent in those versions.
                        string schemaKind = system.Fields["SchemaKind"].Value as string;
                        if (schemaKind != "LicenseTracker")
                        {
                            throw new ApplicationException("Invalid Schema Kind: " + schemaKind);
                        }
                        break;

                    default:
                        throw new ApplicationException("Invalid Schema Version: " + schema);
                }
                return schema;
            }
            finally
            {
                system.Close();
            }
        }

        /// <summary>
        /// Sets the schema version on the existing database
        /// </summary>
        /// <param name="schemaVersion">schema version to set</param>
        protected void SetSchemaVersion(string schemaVersion)
        {
            Recordset system = OpenRecordset("SELECT * FROM [System]");
            // An empty System table gets a new row. Otherwise the first existing row is
            // overwritten, which keeps the table to a single row.
            if (system.EOF)
            {
                system.AddNew(Type.Missing, Type.Missing);
            }

            system.Fields["SchemaKind"].Value = "LicenseTracker";
            system.Fields["Schema"].Value = schemaVersion;
            system.Update(Type.Missing, Type.Missing);
            system.Close();
        }

        /// <summary>
        /// Copies data from one record to another
        /// </summary>
        /// <param name="fromDatabase">database we are reading from</param>
        /// <param name="table">table to copy from</param>
        /// <param name="idColumn">id column, if any</param>
        /// <param name="parentColumn">parent column, if any</param>
        /// <param name="fromRecordset">recordset to copy from</param>
        /// <param name="insertCmd">command used to insert</param>
        /// <remarks>
        /// In order to preserve relational integrity, if we have a parent id column,
        /// we recurse to copy the parent records first.  This should only need to be
        /// done on the product table as this is the only one that has a hierarchy
        /// (variants)
        /// </remarks>
        private void CopyRecordsetData(Database fromDatabase, string table, string idColumn,
                string parentColumn, Recordset fromRecordset, Command insertCmd)
        {
            // copy parent - this is really just for the product table
            bool recordExists = false;
            // Only the Product copy passes a parent column, so only Product rows are checked for
            // existence; every other table is inserted row by row without that check.
            if (parentColumn != null)
            {
                // The id lookup is built by string formatting, so it works only for an id column
                // whose values render as SQL literals, such as the integer IDs used here.
                string query = "SELECT * FROM [{0}] WHERE [{1}] = {2}";
                object id = fromRecordset.Fields[idColumn].Value;
                Recordset toRecordset = OpenRecordset(query, table, idColumn, id);
                // A record already present in the destination is skipped, not overwritten. This is
                // what stops a parent that was copied early, through recursion, from being
                // inserted a second time when the main loop reaches it.
                recordExists = !toRecordset.EOF;
                toRecordset.Close();

                if (!recordExists)
                {
                    object parent = fromRecordset.Fields[parentColumn].Value;
                    // A null Parent_ID marks a top-level product, which ends the recursion. Each
                    // level copies its own parent first, so for the chain A -> B -> C, copying C
                    // inserts A, then B, then C.
                    if (!Convert.IsDBNull(parent))
                    {
                        Recordset parentRecords = fromDatabase.OpenRecordset(query, table, idColumn, parent);
                        // The same insert command is reused for the parent. This works because the
                        // parent comes from the same table and therefore has the same columns.
                        CopyRecordsetData(fromDatabase, table, idColumn, parentColumn, parentRecords, insertCmd);
                        parentRecords.Close();
                    }
                }
            }

            // copy the record
            if (!recordExists)
            {
                foreach (Field field in fromRecordset.Fields)
                {
                    Parameter param = insertCmd.Parameters["p" + field.Name];
                    // workaround for Access driver bug
                    param.Size = field.ActualSize == 0 ? 1 : field.ActualSize;
                    param.Value = field.Value;
                }
                object recordsAffected = null;
                object parameters = System.Reflection.Missing.Value;
                insertCmd.Execute(out recordsAffected, ref parameters, 0);
            }
        }

        /// <summary>
        /// Copies all the data from one table
        /// </summary>
        /// <param name="fromDatabase">database we are copying from</param>
        /// <param name="table">destination table</param>
        /// <param name="idColumn">id column, if any</param>
        /// <param name="parentColumn">parent column if any</param>
        /// <remarks>in order to preserve relational integrity when copying data, we
        /// recursively copy parent records if present - this should only be necessary
        /// on the Product table to preserve the variant hierarchy
        /// </remarks>
        private void CopyTableData(Database fromDatabase, string table,
            string idColumn, string parentColumn)
        {

            // open the source table to get the columns
            string selectCmd = string.Format("SELECT * FROM [{0}]", table);
            Recordset select = fromDatabase.OpenRecordset(selectCmd);
            Command insertCmd = null;
            // RecordCount is used only as the progress maximum. With the keyset cursor used by
            // OpenRecordset it reflects the number of rows in the table.
            int rowCount = select.RecordCount;
            int record = 1;
            string progressMsg = String.Format(Properties.Resources.CopyTableProgressMsg, table);
            OnProgress(progressMsg, rowCount, 0);
            try
            {
                // copy each record
                while (!select.EOF)
                {
                    // first time through build the insert command
                    if (insertCmd == null)
                    {
                        insertCmd = new CommandClass();
                        insertCmd.CommandType = CommandTypeEnum.adCmdText;
                        insertCmd.ActiveConnection = Connection;

                        // build the insert statement with placeholders and set the parameters
                        string fields = null;
                        string placeHolders = null;
                        for (int f = 0; f < select.Fields.Count; f++)
                        {
                            Field field = select.Fields[f];
                            string fieldName = string.Format("[{0}]", field.Name);
                            string paramName = "p" + field.Name;
                            if (f == 0)
                            {
                                fields = fieldName;
                                placeHolders = "?";
                            }
                            else
                            {
                                fields = fields + ", " + fieldName;
                                placeHolders += ",?";
                            }
                            // create a parameter
                            DataTypeEnum fieldType = field.Type;
                            if (fieldType == DataTypeEnum.adDBTimeStamp)
                            {
                                // Timestamp fields are sent as adDate parameters. The parameter
                                // type comes from the first source row's field type, so every
                                // later row of the table must be compatible with it.
                                fieldType = DataTypeEnum.adDate;
                            }
                            // Each parameter is named "p" plus the column name, and
                            // CopyRecordsetData looks parameters up by that same name, so both
                            // places must use the same prefix.
                            Parameter param = insertCmd.CreateParameter(paramName, fieldType,
                                    ParameterDirectionEnum.adParamInput, field.DefinedSize, field.Value);
                            insertCmd.Parameters.Append(param);
                        }

                        // add the statement to allow identity insert
                        if (idColumn != null)
                        {
                            // AllowIdentityInsertCmd returns null in this base class, and
                            // appending a string to a null CommandText yields just the INSERT, so
                            // a provider only needs to override it when it must explicitly enable
                            // writing to identity columns. The returned text is prefixed directly,
                            // so an override must end with its own statement separator.
                            insertCmd.CommandText = AllowIdentityInsertCmd(table);
                        }

                        // add the insert statement
                        insertCmd.CommandText += string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})",
                            table, fields, placeHolders);
                    }

                    // copy the data
                    CopyRecordsetData(fromDatabase, table, idColumn, parentColumn, select, insertCmd);
                    OnProgress(progressMsg, rowCount, record++);
                    select.MoveNext();
                }
            }
            finally
            {
                select.Close();
            }
        }

        /// <summary>
        /// Copies all the data for the specified table
        /// </summary>
        /// <param name="fromDatabase">database to copy from</param>
        /// <param name="table">table to copy</param>
        /// <param name="idColumn">id column if any</param>
        private void CopyTableData(Database fromDatabase, string table, string idColumn)
        {
            CopyTableData(fromDatabase, table, idColumn, null);
        }

        /// <summary>
        /// Copies data from an existing database
        /// </summary>
        /// <param name="fromDatabase">database we are copying from</param>
        /// <param name="upgradeSchemaIfRequired">whether to upgrade the schema if required before copying</param>
        protected void CopyData(Database fromDatabase, bool upgradeSchemaIfRequired)
        {
            fromDatabase.OpenConnection();
            try
            {
                // The source is brought up to the current schema first, so its columns match the
                // destination's insert columns. Note that this writes to the source database.
                if (upgradeSchemaIfRequired)
                {
                    fromDatabase.UpgradeSchemaIfRequired();
                }

                // copy the category data
                CopyTableData(fromDatabase, "Category", "ID");

                // copy the product data
                CopyTableData(fromDatabase, "Product", "ID", "Parent_ID");

                // copy the distributor data
                CopyTableData(fromDatabase, "Distributor", "ID");

                // copy the customer data
                CopyTableData(fromDatabase, "Customer", "ID");

                // copy the license key data
                CopyTableData(fromDatabase, "LicenseKey", "ID");

                // copy the sale data
                CopyTableData(fromDatabase, "Sale", "ID");

                // copy the sale upgrade data
                CopyTableData(fromDatabase, "SaleUpgrade", null);

                // copy the license key sale data
                CopyTableData(fromDatabase, "LicenseKeySale", null);

                // copy distributor product data
                CopyTableData(fromDatabase, "DistributorProduct", "ID");

                // copy authentication data
                CopyTableData(fromDatabase, "Authentication", "ID");

                // copy IPN server data
                if (fromDatabase.TableExists("IpnServer"))
                {
                    CopyTableData(fromDatabase, "IpnServer", null);
                    CopyTableData(fromDatabase, "AuthenticationServer", null);
                }
            }
            finally
            {
                fromDatabase.CloseConnection();
            }
        }

        /// <summary>
        /// Upgrade to version 4.5 from version 3 products
        /// </summary>
        protected void UpgradeVersion3ProductParameters()
        {
            Recordset products = OpenRecordset("SELECT * FROM Product");
            while (!products.EOF)
            {
                EncryptedLicenseParameters parameters = new EncryptedLicenseParameters();
                // Direct casts require each of these version 3 columns to be non-null; a null
                // value throws and aborts the upgrade.
                parameters.ProductPassword = (string)products.Fields["Password"].Value;
                parameters.KeyStrength = (int)products.Fields["KeyStrength"].Value;
                parameters.TextEncoding = (TextEncoding)products.Fields["TextEncoding"].Value;
                parameters.ChecksumProductInfo = (bool)products.Fields["ChecksumProductInfo"].Value;
                // The old per-column settings are serialized into LicenseParameters, and the old
                // columns are left in place.
                products.Fields["LicenseParameters"].Value = parameters.WriteToString(true);
                products.Update(Type.Missing, Type.Missing);
                products.MoveNext();
            }
            products.Close();
        }

        /// <summary>
        /// Gets the distributor ID of the IPN distributor or zero if none defined
        /// </summary>
        /// <returns></returns>
        protected int GetIpnDistributorID()
        {
            // Only the first IpnServer row is consulted, so a single IPN server is assumed.
            Recordset ipnServer = OpenRecordset("SELECT * FROM IpnServer");
            int distributorID = 0;
            if (!ipnServer.EOF)
            {
                // The cast requires Distributor_ID to be an integer column, and the schema
                // declares it NOT NULL.
                distributorID = (int)ipnServer.Fields["Distributor_ID"].Value;
            }
            ipnServer.Close();
            return distributorID;
        }

        /// <summary>
        /// Converts the sale and license key dates to UTC from the server time used
        /// in 4.5 and earlier schemas - uses the UTC offset of the computer executing
        /// the installation
        /// </summary>
        protected void ConvertDatesToUtc(string hourParameter)
        {
            // get the distributor ID for dates from IPN (these are in UTC)
            int ipnDistributor = GetIpnDistributorID();
            // IPN sales are assumed to be stored at a fixed offset of 8 hours. A distributor ID of
            // zero means no IPN server is configured, and then only the general offset below
            // applies.
            if (ipnDistributor != 0)
            {
                // add 8 hours to convert from PST time
                Execute(String.Format(
                    "UPDATE Sale SET [Date] = DateAdd({0}, 8, [Date]) WHERE Distributor_ID = {1}",
                    hourParameter, ipnDistributor));
                Execute(String.Format(
                    "UPDATE LicenseKey SET DateIssued = DateAdd({0}, 8, DateIssued) WHERE Distributor_ID = {1} AND DateIssued IS NOT NULL",
                    hourParameter, ipnDistributor));
            }

            // add the time difference between UTC time and the time on the computer
            // executing the installation
            int utcHourOffset = -(int)Math.Round(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours);
            // The filter "<> ipnDistributor" keeps IPN rows from being shifted a second time. When
            // the ID is zero, the filter matches every distributor with a nonzero ID.
            Execute(String.Format(
                "UPDATE Sale SET [Date] = DateAdd({0}, {1}, [Date]) WHERE Distributor_ID <> {2}",
                hourParameter, utcHourOffset, ipnDistributor));
            Execute(String.Format(
                "UPDATE LicenseKey SET DateIssued = DateAdd({0}, {1}, DateIssued) WHERE Distributor_ID <> {2} AND DateIssued IS NOT NULL",
                hourParameter, utcHourOffset, ipnDistributor));
        }

        /// <summary>
        /// Upgrades the schema if required
        /// </summary>
        protected void UpgradeSchemaIfRequired()
        {
            string schema = GetSchemaVersion();
            // The version is written only after UpgradeSchema returns, so an upgrade that throws
            // leaves the old version in place and can be attempted again.
            if (schema != SCHEMA_VERSION)
            {
                UpgradeSchema(schema);
                SetSchemaVersion(SCHEMA_VERSION);
            }
        }

        /// <summary>
        /// Set a given application setting
        /// </summary>
        /// <param name="config">the application configuration</param>
        /// <param name="key">the key for the setting to set</param>
        /// <param name="value">the setting value</param>
        private void SetAppSetting(System.Configuration.Configuration config, string key, string value)
        {
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            // The setting is updated if present and added otherwise, so repeated installs never
            // duplicate keys. Saving the configuration is left to the caller.
            KeyValueConfigurationElement setting = settings[key];
            if (setting == null)
            {
                settings.Add(key, value);
            }
            else
            {
                setting.Value = value;
            }
        }

        #region Sample data installation

        /// <summary>
        /// Loads our sale importer for PayPal IPN
        /// </summary>
        /// <returns>importer or null if not found</returns>
        private string LoadPayPalSaleImporter()
        {
            string filePath = Path.Combine(Application.StartupPath, @"ImportDefinitions\PayPalIPN.xml");
            string saleImporter = null;
            // If the import definition file is missing, the distributor is created with a null
            // SaleImporter.
            if (File.Exists(filePath))
            {
                saleImporter = File.ReadAllText(filePath);
            }
            return saleImporter;
        }

        /// <summary>
        /// Create sample distributor used to track self sales
        /// </summary>
        /// <returns>id of the created distributor</returns>
        private int CreateSelfDistributor()
        {
            Recordset distributor = OpenRecordset("SELECT * FROM [Distributor]");
            distributor.AddNew(Type.Missing, Type.Missing);
            distributor.Fields["Name"].Value = "Self";
            distributor.Fields["SaleImporter"].Value = LoadPayPalSaleImporter();
            distributor.Update(Type.Missing, Type.Missing);
            // The identity ID is read after Update, which relies on the provider refreshing the
            // new row.
            int distributorID = (int)distributor.Fields["ID"].Value;
            distributor.Close();
            return distributorID;
        }

        /// <summary>
        /// Creates a sample product variant for IPN
        /// </summary>
        /// <param name="parentID">parent product ID</param>
        /// <param name="name">product name</param>
        /// <param name="ipnNumber">IPN product number</param>
        /// <param name="costPerUnit">cost per unit</param>
        /// <param name="packageQuantity">package quantity</param>
        /// <param name="isUpgrade">whether item is an upgrade</param>
        private void CreateSampleProductVariant(int parentID, string name,
            string ipnNumber, decimal costPerUnit, int packageQuantity, bool isUpgrade)
        {
            Recordset products = OpenRecordset("SELECT * FROM [Product]");
            products.AddNew(Type.Missing, Type.Missing);
            products.Fields["Parent_ID"].Value = parentID;
            products.Fields["Name"].Value = name;
            products.Fields["IpnItemName"].Value = name;
            products.Fields["IpnItemNumber"].Value = ipnNumber;
            products.Fields["IpnCostPerUnit"].Value = costPerUnit;
            products.Fields["IpnPackageQuantity"].Value = packageQuantity;
            products.Fields["IpnIsUpgrade"].Value = isUpgrade;
            products.Fields["ImportAsUpgrade"].Value = isUpgrade;
            // Variants are imported as their parent product, so sales of the variant are recorded
            // against the parent.
            products.Fields["ImportAsParentProduct"].Value = true;
            products.Update(Type.Missing, Type.Missing);
            products.Close();
        }
        /// <summary>
        /// Creates a sample product for IPN
        /// </summary>
        /// <param name="distributorID">distributor ID associated with product</param>
        /// <param name="name">product name</param>
        /// <param name="ipnNumber">product number for IPN</param>
        /// <param name="costPerUnit">cost per unit</param>
        /// <param name="licenseType">license type</param>
        /// <param name="licenseParameters">license parameters</param>
        /// <param name="expiryDays">days till expiry</param>
        /// <returns>ID of the created product</returns>
        private int CreateSampleProduct(int distributorID, string name, string ipnNumber, decimal costPerUnit,
            LicenseType licenseType, string licenseParameters, string prerequisiteItemNumber, int? expiryDays)
        {
            Recordset products = OpenRecordset("SELECT * FROM [Product]");
            products.AddNew(Type.Missing, Type.Missing);
            products.Fields["Name"].Value = name;
            products.Fields["LicenseType"].Value = (int)licenseType;
            products.Fields["LicenseParameters"].Value = licenseParameters;
            products.Fields["GenerateKeyOnSale"].Value = true;
            products.Fields["IpnItemName"].Value = name;
            products.Fields["IpnItemNumber"].Value = ipnNumber;
            products.Fields["IpnCostPerUnit"].Value = costPerUnit;
            products.Fields["IpnEmailTemplate"].Value = "Keys.htm";
            products.Fields["IpnPrerequisiteItemNumber"].Value = prerequisiteItemNumber;
            // A value for expiryDays marks the product as a subscription and switches the email
            // template to Subscription.htm.
            if (expiryDays != null)
            {
                products.Fields["ExpiryDays"].Value = expiryDays.Value;
                products.Fields["IpnEmailTemplate"].Value = "Subscription.htm";
            }
            products.Update(Type.Missing, Type.Missing);
            int productID = (int)products.Fields["ID"].Value;
            products.Close();
            // Each sample product is linked to the distributor using its IPN item number as the
            // reference.
            Recordset distributorProducts = OpenRecordset("SELECT * FROM [DistributorProduct]");
            distributorProducts.AddNew(Type.Missing, Type.Missing);
            distributorProducts.Fields["Distributor_ID"].Value = distributorID;
            distributorProducts.Fields["Product_ID"].Value = productID;
            distributorProducts.Fields["Reference"].Value = ipnNumber;
            distributorProducts.Update(Type.Missing, Type.Missing);
            distributorProducts.Close();
            return productID;
        }

        /// <summary>
        /// Installs the sample data
        /// </summary>
        private void InstallSampleData()
        {
            // The sample data is built in this order because products need the distributor's ID
            // and variants need the parent product's ID.
            int distributorID = CreateSelfDistributor();

            // create sample product
            int parentID = CreateSampleProduct(distributorID, "Sample Licensed Product", "SLP", 120, LicenseType.EncryptedLicense, ENCRYPTED_SAMPLE_PARAMETERS, null, null);
            // This is a pack of 5 at 450, compared with 120 for a single license.
            CreateSampleProductVariant(parentID, "Sample Licensed Product - 5 License Pack", "SLP5", 450, 5, false);

            // create sample product for upgrades
            CreateSampleProductVariant(parentID, "Sample Licensed Product - Upgrade", "SLPU", 30, 1, true);

            // create sample 5 pack upgrade
            CreateSampleProductVariant(parentID, "Sample Licensed Product - 5 License Pack Upgrade", "SLPU5", 110.00m, 5, true);

            // create sample source code license
            CreateSampleProduct(distributorID, "Sample Licensed Product Source Code", "SLPSC", 120, LicenseType.None, null, "SLP", null);

            // create sample subscription product
            CreateSampleProduct(distributorID, "Sample Authenticated Product", "SAP", 120, LicenseType.AuthenticatedLicense, AUTHENTICATED_SAMPLE_PARAMETERS, null, 32);
        }
        #endregion
    }
}
