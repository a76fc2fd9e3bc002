/*
 * Installs or upgrades the license tracking database on SQL Server through ADO. CreateDatabase
 * connects to the server's master database and creates the named database only when sysdatabases
 * has no row for it. UpgradeSchema then either builds every table of a new database or moves an
 * existing one forward one schema version at a time. Both connections are built by
 * GetConnectionString from the public server, database and login fields, which the second
 * constructor can fill from a parsed connection string. Deletes that SQL Server cannot cascade are
 * done by triggers, created by the new-schema path and by the upgrade steps that add the tables
 * involved.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ADODB;
using Microsoft.Win32;

namespace Infralution.LicenseTracker.Installer
{
    /// <summary>
    /// SQL Server backend for the installer: the database is created on the server if it does not
    /// exist, and a new database gets the whole schema from <see cref="UpgradeSchema"/>.
    /// </summary>
    /// <remarks>
    /// SQL Server does not allow a table to be reached by more than one cascading path, nor a
    /// cascade from a table to itself, so the deletes that Access cascades through the product
    /// parent, the categories, the sale upgrades and the license key sales are made by triggers.
    /// </remarks>
    class SqlDatabase : Database
    {

        #region Member Variables

        /// <summary>
        /// The OleDb provider to use
        /// </summary>
        public const string Provider = "SQLOLEDB.1";

        /// <summary>
        /// The registry key whose value names are the SQL Server instances of this computer
        /// </summary>
        const string INSTANCE_NAMES_KEY = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

        /// <summary>
        /// The name of the default (unnamed) SQL Server instance
        /// </summary>
        const string DEFAULT_INSTANCE = "MSSQLSERVER";

        /// <summary>
        /// Name of the SQL Server (and instance) holding the database
        /// </summary>
        public string ServerName;

        /// <summary>
        /// Name of the database on the server
        /// </summary>
        public string DatabaseName;

        /// <summary>
        /// Whether to log on with the user's Windows account
        /// </summary>
        public bool IntegratedSecurity;

        /// <summary>
        /// SQL Server login name (if not using integrated security)
        /// </summary>
        public string UserName;

        /// <summary>
        /// SQL Server login password (if not using integrated security)
        /// </summary>
        public string Password;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public SqlDatabase() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parameters">the parameters of a connection string written by this class</param>
        public SqlDatabase(ConnectionParameters parameters)
        {
            // The keys read here are the lower-case forms of the ones GetConnectionString writes,
            // so a string built by this class gives back the same server, database and login.
            ServerName = parameters["data source"];
            DatabaseName = parameters["initial catalog"];
            string security = parameters["integrated security"].ToLowerInvariant();
            // Any of "sspi", "true" or "yes", in any case because the value is lowered first,
            // selects Windows logon. Any other value leaves IntegratedSecurity false, so the user
            // ID and password are used.
            IntegratedSecurity = (security == "sspi" || security == "true" || security == "yes");
            UserName = parameters["user id"];
            Password = parameters["password"];
        }

        /// <summary>
        /// Returns true if this database object represents the same database as the one passed in
        /// </summary>
        public override bool IsSame(Database asDatabase)
        {
            // Only the server and database names are compared, ignoring case, so two objects
            // reaching the same database with different logins count as the same. A null argument
            // or a Database of another type is never the same.
            SqlDatabase sqlDatabase = (asDatabase as SqlDatabase);
            if (sqlDatabase == null)
            {
                return false;
            }
            return string.Equals(sqlDatabase.ServerName, ServerName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(sqlDatabase.DatabaseName, DatabaseName, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The default name of the database
        /// </summary>
        public static string DefaultDatabaseName
        {
            get { return "LicenseTracker"; }
        }

        /// <summary>
        /// The SQL Server instances installed on this computer (from the registry, in both the 64 and
        /// 32 bit views)
        /// </summary>
        public static List<string> LocalServerNames
        {
            get
            {
                List<string> serverNames = new List<string>();
                try
                {
                    // The 64 bit view is read first, so its instances lead the list. An instance
                    // registered in both views is added only once, by AddServerNames.
                    AddServerNames(serverNames, RegistryWOW.GetValueNames64(RegistryHive.LocalMachine, INSTANCE_NAMES_KEY));
                    AddServerNames(serverNames, RegistryWOW.GetValueNames32(RegistryHive.LocalMachine, INSTANCE_NAMES_KEY));
                }
                catch (DllNotFoundException)
                {
                    // the registry functions (advapi32) exist on Windows only: no local servers
                }
                // An empty list means no instance was found or the registry could not be read.
                return serverNames;
            }
        }

        /// <summary>
        /// Add the server names of the given instances to a list (once each)
        /// </summary>
        private static void AddServerNames(List<string> serverNames, string[] instances)
        {
            foreach (string instance in instances)
            {
                // The default instance is reached by the bare machine name and a named one as
                // machine\instance. For instances "MSSQLSERVER" and "SQLEXPRESS" on machine PC1
                // this adds "PC1" and "PC1\SQLEXPRESS".
                string serverName = (instance == DEFAULT_INSTANCE) 
                                  ? Environment.MachineName 
                                  : Environment.MachineName + @"\" + instance;
                // This check is what stops an instance seen in both registry views from being
                // listed twice.
                if (!serverNames.Contains(serverName))
                {
                    serverNames.Add(serverName);
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Create the database on the server if it does not exist
        /// </summary>
        protected override void CreateDatabase()
        {
            // The master database is used because the target database may not exist yet, and a
            // connection whose initial catalog is missing fails to open.
            Connection master = new ConnectionClass();
            master.Open(GetConnectionString("master"), null, null, (int)ConnectOptionEnum.adConnectUnspecified);
            try
            {
                Command query = new CommandClass();
                query.CommandType = CommandTypeEnum.adCmdText;
                query.ActiveConnection = master;
                // The name is bound as a 128 character parameter, the length of a SQL Server
                // identifier, instead of being placed in the SQL text. Passing Missing.Value as
                // the parameter array makes Execute use the parameters appended to the command.
                query.CommandText = "SELECT name FROM master..sysdatabases WHERE name = ?";
                query.Parameters.Append(query.CreateParameter("name", DataTypeEnum.adVarWChar, 
                    ParameterDirectionEnum.adParamInput, 128, DatabaseName));
                object recordsAffected;
                object parameters = System.Reflection.Missing.Value;
                Recordset databases = query.Execute(out recordsAffected, ref parameters, 0);
                // EOF straight after execution means no row matched, so no database of that name
                // is on the server. The recordset is closed before any CREATE runs on the same
                // connection.
                bool exists = !databases.EOF;
                databases.Close();
                if (!exists)
                {
                    // A database that already exists is left untouched; only a missing one is
                    // created.
                    Execute(master, string.Format("CREATE DATABASE [{0}]", DatabaseName));
                }
            }
            finally
            {
                // The finally block closes the master connection whether the check and create
                // succeeded or threw.
                master.Close();
                // ReleaseComObject throws for an object that is not a COM object (such as the ADO
                // stand-in in stubs/ADODB)
                if (Marshal.IsComObject(master))
                {
                    // Releasing the wrapper frees the ADO connection now instead of waiting for
                    // garbage collection.
                    Marshal.ReleaseComObject(master);
                }
            }
        }

        /// <summary>
        /// Gets the connection string for the Db
        /// </summary>
        protected override string GetConnectionString()
        {
            // Schema work uses the configured database, unlike the master connection opened by
            // CreateDatabase.
            return GetConnectionString(DatabaseName);
        }

        /// <summary>
        /// Gets the connection string for a database on the server
        /// </summary>
        /// <param name="databaseName">the database to connect to</param>
        private string GetConnectionString(string databaseName)
        {
            // For server "PC1\SQLEXPRESS" and database "master" with integrated security, this
            // gives "Provider=SQLOLEDB.1;Data Source=PC1\SQLEXPRESS;Initial
            // Catalog=master;Integrated Security=SSPI".
            string connectionString = string.Format("Provider={0};Data Source={1};Initial Catalog={2}", 
                Provider, ServerName, databaseName);
            if (IntegratedSecurity)
            {
                // With Windows logon the user name and password are left out of the string
                // altogether.
                return connectionString + ";Integrated Security=SSPI";
            }
            return connectionString + string.Format(";User ID={0};Password={1}", UserName, Password);
        }

        /// <summary>
        /// Gets the date format to use when generating queries (one SQL Server reads in any language)
        /// </summary>
        protected override string DateFormat
        {
            // string.Format fills the {0} placeholder with a DateTime. The result carries its own
            // quotes, so it can go straight into a query as a literal.
            get { return "'{0:yyyyMMdd HH:mm:ss}'"; }
        }

        /// <summary>
        /// Gets the maximum length of the license key (the longest an index key allows)
        /// </summary>
        protected override int MaxLicenseKeyLength
        {
            // 450 NVARCHAR characters take 900 bytes, the index key size limit, so the unique
            // index on LicenseKey.[Key] can hold a whole key. CreateSchema also uses this length
            // for ProductInfo.
            get { return 450; }
        }

        /// <summary>
        /// Gets the command to allow the identity column to be written while copying data
        /// </summary>
        /// <param name="tableName">name of table to allow identity insert on</param>
        /// <returns>SQL statement to execute</returns>
        protected override string AllowIdentityInsertCmd(string tableName)
        {
            // The command ends with "; " so further SQL can follow it in the same command text.
            // IDENTITY_INSERT stays on only for the session that runs it.
            return string.Format("SET IDENTITY_INSERT [{0}] ON; ", tableName);
        }

        /// <summary>
        /// Drop the default constraint of a column (SQL Server names it itself), which must go
        /// before the column is dropped or altered
        /// </summary>
        /// <param name="table">the table</param>
        /// <param name="column">the column</param>
        private void DropDefaultConstraint(string table, string column)
        {
            Command command = new CommandClass();
            command.CommandType = CommandTypeEnum.adCmdText;
            command.ActiveConnection = Connection;
            // The name is looked up in the catalog views because defaults declared inline, such as
            // DEFAULT 0 in this class, get generated names. When the column has no default,
            // @ConstraintName stays NULL and nothing is dropped.
            command.CommandText = string.Format(@"DECLARE @ConstraintName nvarchar(200)
                SELECT @ConstraintName = d.name FROM sys.tables t
                    JOIN sys.default_constraints d ON d.parent_object_id = t.object_id
                    JOIN sys.columns c ON c.object_id = t.object_id AND c.column_id = d.parent_column_id
                    WHERE t.name = ? AND c.name = ?
                IF @ConstraintName IS NOT NULL EXEC('ALTER TABLE [{0}] DROP CONSTRAINT ' + @ConstraintName)", 
                table);
            // The table name is formatted into the dynamic ALTER TABLE and also bound here for the
            // lookup. The two ? markers take the parameters in the order they are appended: table
            // first, then column.
            command.Parameters.Append(command.CreateParameter("table", DataTypeEnum.adVarWChar, 
                ParameterDirectionEnum.adParamInput, 128, table));
            command.Parameters.Append(command.CreateParameter("column", DataTypeEnum.adVarWChar, 
                ParameterDirectionEnum.adParamInput, 128, column));
            object recordsAffected;
            object parameters = System.Reflection.Missing.Value;
            // Runs on the base class's Connection instead of opening a connection of its own.
            command.Execute(out recordsAffected, ref parameters, 0);
        }

        /// <summary>
        /// Create the triggers that delete what SQL Server cannot cascade
        /// </summary>
        private void CreateDeleteTriggers()
        {
            // The trigger is dropped first, with any error ignored, so the CREATE succeeds whether
            // or not it already exists.
            ExecuteNoErrors("DROP TRIGGER Sale_DTrig");
            // The deleted pseudo-table holds every row removed by the statement. So one delete of
            // many sales removes all their key links, and every upgrade pair in which any of them
            // is the earlier or the later sale.
            Execute(@"CREATE TRIGGER Sale_DTrig ON Sale AFTER DELETE AS SET NOCOUNT ON
                DELETE FROM LicenseKeySale WHERE Sale_ID IN (SELECT ID FROM deleted)
                DELETE FROM SaleUpgrade WHERE From_ID IN (SELECT ID FROM deleted) OR To_ID IN (SELECT ID FROM deleted)");
            ExecuteNoErrors("DROP TRIGGER Category_DTrig");
            // Products survive the loss of a category; only their reference to it is cleared, in
            // whichever of the two category slots it sits.
            Execute(@"CREATE TRIGGER Category_DTrig ON Category AFTER DELETE AS SET NOCOUNT ON
                UPDATE Product SET Category1_ID = NULL WHERE Category1_ID IN (SELECT ID FROM deleted)
                UPDATE Product SET Category2_ID = NULL WHERE Category2_ID IN (SELECT ID FROM deleted)");
        }

        /// <summary>
        /// Create the trigger that deletes the variants of a deleted product
        /// </summary>
        private void CreateProductDeleteTrigger()
        {
            // Removing the child products then removes their license keys, sales and distributor
            // links through the ON DELETE CASCADE keys on those tables.
            Execute(@"CREATE TRIGGER Product_DTrig ON Product AFTER DELETE AS SET NOCOUNT ON
                DELETE FROM Product WHERE Parent_ID IN (SELECT ID FROM deleted)");
        }

        /// <summary>
        /// Create the schema of a new database
        /// </summary>
        private void CreateSchema()
        {
            // SchemaKind is created here directly, while the upgrade path adds it in the 4.5.1
            // step.
            Execute("CREATE TABLE [System] ([Schema] NVARCHAR(50) NOT NULL, SchemaKind NVARCHAR(50) NULL)");
            // Tables are created in dependency order, because a REFERENCES clause naming a table
            // that does not exist yet fails.
            Execute(CATEGORY_TABLE);
            Execute(CATEGORY_INDEX);
            Execute(@"CREATE TABLE Distributor (ID INT IDENTITY PRIMARY KEY, Name NVARCHAR(50) NOT NULL,
                SaleImporter NTEXT NULL, EvaluationImporter NTEXT NULL, Comments NTEXT NULL)");
            Execute("CREATE UNIQUE INDEX DistributorName_Index ON Distributor(Name)");
            Execute(@"CREATE TABLE Product (ID INT IDENTITY PRIMARY KEY, Name NVARCHAR(100) NOT NULL,
                DefaultProductInfo NVARCHAR(255) NULL, LastSerialNo INT NOT NULL DEFAULT 10000, Comments NTEXT NULL,
                GenerateKeyOnSale BIT NOT NULL DEFAULT 0, CustomGenerator NVARCHAR(100) NULL, LicenseParameters NTEXT NULL,
                LicenseType INT NOT NULL DEFAULT 0, IpnItemName NVARCHAR(100) NULL, IpnItemNumber NVARCHAR(50) NULL,
                IpnCostPerUnit MONEY NOT NULL DEFAULT 0, IpnCustomGenerator NVARCHAR(255) NULL, IpnEmailTemplate NVARCHAR(255) NULL,
                Parent_ID INT NULL, ImportAsUpgrade BIT NOT NULL DEFAULT 0, ImportAsParentProduct BIT NOT NULL DEFAULT 0,
                IpnIsUpgrade BIT NOT NULL DEFAULT 0, IpnPackageQuantity INT NOT NULL DEFAULT 1, IpnDownloadLocation NVARCHAR(255) NULL,
                IpnDownloadPassword NVARCHAR(255) NULL, IpnPrerequisiteItemNumber NVARCHAR(50) NULL, IpnCurrency NVARCHAR(20) NULL,
                DefaultAuthenticationData NTEXT NULL, IsActive BIT NOT NULL DEFAULT 1, Category1_ID INT NULL, Category2_ID INT NULL,
                KeyMaxAuthentications INT NULL, KeyMaxDeauthentications INT NULL, ExpiryDays INT NULL,
                SetExpiryDateOnAuthentication BIT NOT NULL DEFAULT 0, KeyNumFloatingLicenses INT NULL,
                KeyBlockTerminalServices TINYINT NULL, KeyDetectClonedComputers TINYINT NULL)");
            Execute("CREATE UNIQUE INDEX ProductName_Index ON Product(Name)");
            Execute("CREATE INDEX Parent_ID ON Product(Parent_ID)");
            // The Product trigger is created right after its table. The Sale and Category triggers
            // wait until the end because their bodies touch LicenseKeySale, SaleUpgrade and
            // Product.
            CreateProductDeleteTrigger();
            Execute(@"CREATE TABLE DistributorProduct (ID INT IDENTITY PRIMARY KEY, 
                Distributor_ID INT NOT NULL REFERENCES Distributor ON DELETE CASCADE,
                Product_ID INT NOT NULL REFERENCES Product ON DELETE CASCADE, Reference NVARCHAR(50) NULL)");
            Execute(@"CREATE TABLE Customer (ID INT IDENTITY PRIMARY KEY, Salutation NVARCHAR(10) NULL,
                LastName NVARCHAR(50) NOT NULL, FirstName NVARCHAR(50) NULL, Company NVARCHAR(50) NULL, Street NVARCHAR(50) NULL,
                City NVARCHAR(50) NULL, State NVARCHAR(50) NULL, Country NVARCHAR(50) NULL, ZIP NVARCHAR(20) NULL,
                Phone NVARCHAR(50) NULL, Fax NVARCHAR(50) NULL, Email NVARCHAR(50) NULL, Comments NTEXT NULL, Ipn_ID INT NULL)");
            // Sale already has IsUpgrade, Price and Ipn_ID, which the upgrade steps add to older
            // databases, so a new database ends in the same shape as an upgraded one.
            Execute(@"CREATE TABLE Sale (ID INT IDENTITY PRIMARY KEY, [Date] DATETIME NULL,
                Customer_ID INT NULL REFERENCES Customer ON DELETE CASCADE, Product_ID INT NULL REFERENCES Product ON DELETE CASCADE,
                Distributor_ID INT NULL REFERENCES Distributor ON DELETE CASCADE, Evaluation BIT NOT NULL DEFAULT 0,
                Reference NVARCHAR(50) NULL, Quantity SMALLINT NOT NULL DEFAULT 1, Comments NTEXT NULL,
                IsUpgrade BIT NOT NULL DEFAULT 0, Price MONEY NOT NULL DEFAULT 0, Ipn_ID INT NULL)");
            Execute("CREATE INDEX SaleDate_Index ON Sale([Date])");
            Execute("CREATE INDEX SaleCustomer_Index ON Sale(Customer_ID)");
            Execute("CREATE INDEX SaleProduct_Index ON Sale(Product_ID)");
            // From_ID as the key and To_ID as unique means a sale is upgraded from at most one
            // sale and into at most one. Neither column has a foreign key, so Sale_DTrig removes
            // the pairs of a deleted sale.
            Execute("CREATE TABLE SaleUpgrade (From_ID INT PRIMARY KEY, To_ID INT NOT NULL UNIQUE)");
            Execute("CREATE INDEX SaleUpgradeTo_Index ON SaleUpgrade(To_ID)");
            Execute(string.Format(@"CREATE TABLE LicenseKey (ID INT IDENTITY PRIMARY KEY, 
                Product_ID INT NOT NULL CONSTRAINT ProductLicenseKey REFERENCES Product ON DELETE CASCADE,
                [Key] NVARCHAR({0}) NULL, SerialNo INT NOT NULL, ProductInfo NVARCHAR({0}) NULL, Comments NTEXT NULL,
                Distributor_ID INT NULL CONSTRAINT DistributorLicenseKey REFERENCES Distributor ON DELETE CASCADE,
                AuthenticationData NTEXT NULL, NewAuthenticationCount INT NOT NULL DEFAULT 0,
                FailedAuthenticationCount INT NOT NULL DEFAULT 0, RevokedAuthenticationCount INT NOT NULL DEFAULT 0,
                LastAuthenticationDate DATETIME NULL, DateIssued DATETIME NULL, FirstAuthenticationDate DATETIME NULL,
                ChangedDate DATETIME NULL, MaxAuthentications INT NULL, MaxDeauthentications INT NULL, ExpiryDate DATETIME NULL,
                ExpiryDays INT NULL, NumFloatingLicenses INT NULL, BlockTerminalServices TINYINT NULL, DetectClonedComputers TINYINT NULL)",
                MaxLicenseKeyLength));
            Execute("CREATE INDEX Distributor_ID ON LicenseKey(Distributor_ID)");
            // The filtered index keeps non-null keys unique while allowing any number of rows that
            // have no key yet. A plain unique index would allow only one NULL.
            Execute("CREATE UNIQUE INDEX LicenseKey_Key ON LicenseKey([Key]) WHERE [Key] IS NOT NULL");
            // A LicenseKeySale row goes with its key through the cascade. Sale_ID has no foreign
            // key, so rows for deleted sales are removed by Sale_DTrig instead.
            Execute(@"CREATE TABLE LicenseKeySale (LicenseKey_ID INT PRIMARY KEY REFERENCES LicenseKey ON DELETE CASCADE,
                Sale_ID INT NULL)");
            Execute(@"CREATE TABLE Authentication (ID INT IDENTITY PRIMARY KEY,
                LicenseKey_ID INT NOT NULL CONSTRAINT LicenseKeyAuthentication REFERENCES LicenseKey ON DELETE CASCADE,
                Computer NVARCHAR(255) NOT NULL, IPAddress NVARCHAR(30) NOT NULL, ApplicationData NTEXT NULL,
                FirstDate DATETIME NOT NULL, LastDate DATETIME NOT NULL, AuthenticationCount INT NOT NULL DEFAULT 1,
                Status TINYINT NOT NULL DEFAULT 0, RevokedCount INT NOT NULL DEFAULT 0)");
            // Allows one row per key and computer, the same rule the 4.5.1 upgrade step enforces
            // when it merges rows.
            Execute("CREATE UNIQUE INDEX AuthenticationComputer_Index ON Authentication(LicenseKey_ID, Computer)");
            // The shared server table definitions are extended with the columns that later upgrade
            // steps add. This way both paths give identical IpnServer and AuthenticationServer
            // tables.
            Execute(IPN_SERVER_TABLE);
            Execute(@"ALTER TABLE IpnServer ADD IsRemote BIT NOT NULL DEFAULT 1, UpdateRequired BIT NOT NULL DEFAULT 0,
                APICredentials NVARCHAR(255) NULL");
            Execute(AUTHENTICATION_SERVER_TABLE);
            Execute(@"ALTER TABLE AuthenticationServer ADD LastImportDate DATETIME NULL, IsRemote BIT NOT NULL DEFAULT 1,
                UpdateRequired BIT NOT NULL DEFAULT 0");
            // The triggers come last, so every table they read or write exists.
            CreateDeleteTriggers();
        }

        /// <summary>
        /// Upgrade the Database schema from the current schema version to the latest one, or create
        /// the schema of a new database
        /// </summary>
        protected override void UpgradeSchema(string schema)
        {
            string statusMessage = Properties.Resources.UpgradingDatabaseSchemaMsg;
            // the last of the values reported below
            int maxValue = 14;
            // Each OnProgress call reports value and then increments it. Fifteen calls can run,
            // reporting 0 to 14, but four of them sit inside the 4.5.1 and 5.3.0 steps. A new
            // database skips those steps, so it stops at 10.
            int value = 0;
            OnProgress(statusMessage, maxValue, value++);

            // A null schema means the database has no schema yet. It gets the full current schema
            // and is set straight to SCHEMA_VERSION, so the version steps below are meant to be
            // passed over.
            if (schema == null)
            {
                CreateSchema();
                schema = SCHEMA_VERSION;
            }

            // Each step tests the version left by the one before and then moves the string on, so
            // a database at any known version falls through every later step in order. For
            // "5.4.0", only the 5.4.0, 5.5.0 and 6.0.0 steps run.
            if (schema == "2.0.0")
            {
                Execute("ALTER TABLE LicenseKey ALTER COLUMN [Key] NVARCHAR(255) NULL");
                Execute("ALTER TABLE Product ADD GenerateKeyOnSale BIT NOT NULL DEFAULT 0, CustomGenerator NVARCHAR(100) NULL");
                schema = "2.1.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "2.1.0")
            {
                Execute("ALTER TABLE Product ADD KeyStrength INT NOT NULL DEFAULT 7");
                schema = "3.0.0";
            }
            if (schema == "3.0.0")
            {
                Execute("ALTER TABLE Sale ADD IsUpgrade BIT NOT NULL DEFAULT 0, Price MONEY NOT NULL DEFAULT 0");
                schema = "3.1.0";
            }
            if (schema == "3.1.0")
            {
                Execute("ALTER TABLE Product ADD ChecksumProductInfo BIT NOT NULL DEFAULT 0");
                schema = "3.4.0";
            }
            if (schema == "3.4.0")
            {
                Execute("ALTER TABLE Product ADD TextEncoding INT NOT NULL DEFAULT 0");
                schema = "3.6.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "3.6.0")
            {
                Execute(@"ALTER TABLE Product ADD LicenseParameters NTEXT NULL, LicenseType INT NOT NULL DEFAULT 0,
                    IpnItemName NVARCHAR(100) NULL, IpnItemNumber NVARCHAR(50) NULL, IpnCostPerUnit MONEY NOT NULL DEFAULT 0,
                    IpnProductInfo NVARCHAR(255) NULL, IpnCustomGenerator NVARCHAR(255) NULL, IpnEmailTemplate NVARCHAR(255) NULL,
                    AuthenticationImportDate DATETIME NULL");
                // Existing products get a fixed early import date in place of NULL.
                Execute("UPDATE Product SET AuthenticationImportDate = '19010101' WHERE AuthenticationImportDate IS NULL");
                // Runs while Password, KeyStrength, ChecksumProductInfo and TextEncoding still
                // exist; they are dropped only after this call.
                UpgradeVersion3ProductParameters();
                // A column whose default constraint is still bound cannot be dropped, so each
                // default is removed first.
                DropDefaultConstraint("Product", "KeyStrength");
                DropDefaultConstraint("Product", "ChecksumProductInfo");
                DropDefaultConstraint("Product", "TextEncoding");
                Execute("ALTER TABLE Product DROP COLUMN [Password], KeyStrength, ChecksumProductInfo, TextEncoding");
                Execute("ALTER TABLE LicenseKey ADD MaxAuthentications INT NOT NULL DEFAULT -1");

                // the distributor of a key becomes optional
                ExecuteNoErrors("ALTER TABLE LicenseKey DROP CONSTRAINT DistributorLicenseKey");
                ExecuteNoErrors("DROP INDEX Distributor_ID ON LicenseKey");
                Execute("ALTER TABLE LicenseKey ALTER COLUMN Distributor_ID INT NULL");
                Execute("CREATE INDEX Distributor_ID ON LicenseKey(Distributor_ID)");
                Execute(@"ALTER TABLE LicenseKey ADD CONSTRAINT DistributorLicenseKey FOREIGN KEY (Distributor_ID) 
                    REFERENCES Distributor ON DELETE CASCADE");

                // This is the older shape of Authentication, with a single AuthenticationDate; the
                // 4.5.1 step converts it.
                Execute(@"CREATE TABLE Authentication (ID INT IDENTITY PRIMARY KEY,
                    LicenseKey_ID INT NOT NULL CONSTRAINT LicenseKeyAuthentication REFERENCES LicenseKey ON DELETE CASCADE,
                    Computer NVARCHAR(255) NOT NULL, IPAddress NVARCHAR(30) NOT NULL, AuthenticationDate DATETIME NOT NULL)");
                schema = "4.0.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "4.0.0")
            {
                Execute(@"ALTER TABLE Product ADD Parent_ID INT NULL, ImportAsUpgrade BIT NOT NULL DEFAULT 0,
                    ImportAsParentProduct BIT NOT NULL DEFAULT 0, IpnIsUpgrade BIT NOT NULL DEFAULT 0,
                    IpnPackageQuantity INT NOT NULL DEFAULT 1, IpnDownloadLocation NVARCHAR(255) NULL,
                    IpnDownloadPassword NVARCHAR(255) NULL, IpnPrerequisiteItemNumber NVARCHAR(50) NULL");
                Execute("CREATE INDEX Parent_ID ON Product(Parent_ID)");
                CreateProductDeleteTrigger();
                schema = "4.1.0";
            }
            if (schema == "4.1.0")
            {
                Execute("ALTER TABLE Product ADD KeyMaxAuthentications INT NOT NULL DEFAULT -1");
                schema = "4.5.0";
            }
            if (schema == "4.5.0")
            {
                Execute("ALTER TABLE Product ALTER COLUMN [Name] NVARCHAR(100) NOT NULL");
                schema = "4.5.1";
            }
            OnProgress(statusMessage, maxValue, value++);

            // A database at 4.6.0 takes the same step as one at 4.5.1.
            if (schema == "4.5.1" || schema == "4.6.0")
            {
                Execute("ALTER TABLE [System] ADD SchemaKind NVARCHAR(50) NULL");
                Execute(IPN_SERVER_TABLE);
                Execute(AUTHENTICATION_SERVER_TABLE);
                Execute("ALTER TABLE Product ADD IpnCurrency NVARCHAR(20) NULL, DefaultAuthenticationData NTEXT NULL");
                Execute("ALTER TABLE Product DROP COLUMN IpnProductInfo");
                Execute("ALTER TABLE Product ALTER COLUMN DefaultProductInfo NVARCHAR(255) NULL");
                OnProgress(statusMessage, maxValue, value++);

                Execute(@"ALTER TABLE LicenseKey ADD AuthenticationData NTEXT NULL, NewAuthenticationCount INT NOT NULL DEFAULT 0,
                    FailedAuthenticationCount INT NOT NULL DEFAULT 0, RevokedAuthenticationCount INT NOT NULL DEFAULT 0,
                    LastAuthenticationDate DATETIME NULL");
                // FirstDate and LastDate are added as nullable because existing rows have no value
                // for them. FirstDate is filled from AuthenticationDate and only then made NOT
                // NULL.
                Execute(@"ALTER TABLE Authentication ADD ApplicationData NTEXT NULL, FirstDate DATETIME NULL, 
                    LastDate DATETIME NULL, AuthenticationCount INT NOT NULL DEFAULT 1");
                Execute("UPDATE Authentication SET FirstDate = AuthenticationDate");
                Execute("ALTER TABLE Authentication DROP COLUMN AuthenticationDate");
                Execute("ALTER TABLE Authentication ALTER COLUMN FirstDate DATETIME NOT NULL");
                OnProgress(statusMessage, maxValue, value++);

                // the authentications of a key on one computer are merged into one row
                Execute(@"UPDATE Authentication SET 
                    AuthenticationCount = (SELECT COUNT(*) FROM Authentication a 
                        WHERE a.LicenseKey_ID = Authentication.LicenseKey_ID AND a.Computer = Authentication.Computer),
                    LastDate = (SELECT MAX(a.FirstDate) FROM Authentication a 
                        WHERE a.LicenseKey_ID = Authentication.LicenseKey_ID AND a.Computer = Authentication.Computer)");
                Execute("ALTER TABLE Authentication ALTER COLUMN LastDate DATETIME NOT NULL");
                // Only the lowest ID of each key and computer pair is kept, so row 7 survives in
                // that example with its own FirstDate. The unique index created next would fail if
                // any duplicate remained.
                Execute(@"DELETE FROM Authentication WHERE ID NOT IN 
                    (SELECT MIN(ID) FROM Authentication GROUP BY LicenseKey_ID, Computer)");
                Execute("CREATE UNIQUE INDEX AuthenticationComputer_Index ON Authentication(LicenseKey_ID, Computer)");
                // With the rows merged, NewAuthenticationCount becomes the number of distinct
                // computers for a key. A key with no rows gets 0 and a NULL
                // LastAuthenticationDate.
                Execute(@"UPDATE LicenseKey SET 
                    NewAuthenticationCount = (SELECT COUNT(*) FROM Authentication a WHERE a.LicenseKey_ID = LicenseKey.ID),
                    LastAuthenticationDate = (SELECT MAX(a.LastDate) FROM Authentication a WHERE a.LicenseKey_ID = LicenseKey.ID)");
                schema = "5.0.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            // A database at 5.1.0 takes the same step as one at 5.0.0.
            if (schema == "5.0.0" || schema == "5.1.0")
            {
                Execute("ALTER TABLE LicenseKey ALTER COLUMN DateIssued DATETIME NULL");
                schema = "5.1.1";
            }
            if (schema == "5.1.1")
            {
                Execute("ALTER TABLE LicenseKey ADD FirstAuthenticationDate DATETIME NULL");
                // Keys with no authentication rows keep NULL.
                Execute(@"UPDATE LicenseKey SET FirstAuthenticationDate = 
                    (SELECT MIN(a.FirstDate) FROM Authentication a WHERE a.LicenseKey_ID = LicenseKey.ID)");
                schema = "5.2.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "5.2.0")
            {
                Execute("ALTER TABLE LicenseKey ADD ChangedDate DATETIME NULL");
                Execute("UPDATE LicenseKey SET ChangedDate = LastAuthenticationDate");
                Execute("ALTER TABLE AuthenticationServer ADD LastImportDate DATETIME NULL");
                // Every server gets the earliest import date found on any product, read before
                // that column is dropped on the next line. With no products, the value is NULL.
                Execute("UPDATE AuthenticationServer SET LastImportDate = (SELECT MIN(AuthenticationImportDate) FROM Product)");
                Execute("ALTER TABLE Product DROP COLUMN AuthenticationImportDate");
                // Existing products become active and have no categories.
                Execute("ALTER TABLE Product ADD IsActive BIT NOT NULL DEFAULT 1, Category1_ID INT NULL, Category2_ID INT NULL");
                Execute(CATEGORY_TABLE);
                Execute(CATEGORY_INDEX);
                Execute("CREATE TABLE SaleUpgrade (From_ID INT PRIMARY KEY, To_ID INT NOT NULL UNIQUE)");
                Execute("CREATE INDEX SaleUpgradeTo_Index ON SaleUpgrade(To_ID)");
                // The triggers are created only now, after SaleUpgrade and the Category table
                // exist.
                CreateDeleteTriggers();
                schema = "5.3.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "5.3.0")
            {
                Execute("ALTER TABLE Authentication ADD Status TINYINT NOT NULL DEFAULT 0, RevokedCount INT NOT NULL DEFAULT 0");

                // -1 no longer means unlimited: NULL does
                DropDefaultConstraint("LicenseKey", "MaxAuthentications");
                // The default is dropped first and the column made nullable before the UPDATE,
                // since a NOT NULL column cannot take NULL. A key with -1 becomes NULL, and one
                // with 3 keeps 3.
                Execute("ALTER TABLE LicenseKey ALTER COLUMN MaxAuthentications INT NULL");
                Execute("UPDATE LicenseKey SET MaxAuthentications = NULL WHERE MaxAuthentications = -1");
                Execute("ALTER TABLE LicenseKey ADD MaxDeauthentications INT NULL, ExpiryDate DATETIME NULL");
                DropDefaultConstraint("Product", "KeyMaxAuthentications");
                // Product gets the same change as the keys: its default goes first, then -1 is
                // replaced by NULL.
                Execute("ALTER TABLE Product ALTER COLUMN KeyMaxAuthentications INT NULL");
                Execute("UPDATE Product SET KeyMaxAuthentications = NULL WHERE KeyMaxAuthentications = -1");
                Execute(@"ALTER TABLE Product ADD KeyMaxDeauthentications INT NULL, ExpiryDays INT NULL,
                    SetExpiryDateOnAuthentication BIT NOT NULL DEFAULT 0");
                OnProgress(statusMessage, maxValue, value++);

                Execute("ALTER TABLE AuthenticationServer ADD IsRemote BIT NOT NULL DEFAULT 1");
                Execute("ALTER TABLE IpnServer ADD IsRemote BIT NOT NULL DEFAULT 1");
                Execute("ALTER TABLE Customer ADD Ipn_ID INT NULL");
                Execute("ALTER TABLE Sale ADD Ipn_ID INT NULL");
                OnProgress(statusMessage, maxValue, value++);

                // Called last in the step, after ExpiryDate and the Ipn_ID columns have been
                // added.
                ConvertDatesToUtc("HOUR");
                schema = "5.4.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "5.4.0")
            {
                Execute("ALTER TABLE LicenseKey ADD ExpiryDays INT NULL");
                schema = "5.5.0";
            }
            if (schema == "5.5.0")
            {
                Execute("ALTER TABLE AuthenticationServer ADD UpdateRequired BIT NOT NULL DEFAULT 0");
                Execute("ALTER TABLE IpnServer ADD UpdateRequired BIT NOT NULL DEFAULT 0");
                Execute(@"ALTER TABLE Product ADD KeyNumFloatingLicenses INT NULL, KeyBlockTerminalServices TINYINT NULL,
                    KeyDetectClonedComputers TINYINT NULL");
                Execute(@"ALTER TABLE LicenseKey ADD NumFloatingLicenses INT NULL, BlockTerminalServices TINYINT NULL,
                    DetectClonedComputers TINYINT NULL");
                schema = "6.0.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "6.0.0")
            {
                Execute("ALTER TABLE IpnServer ADD APICredentials NVARCHAR(255) NULL");
                // After 6.0.0 the string jumps to SCHEMA_VERSION, the version that CreateSchema
                // builds.
                schema = SCHEMA_VERSION;
            }
            OnProgress(statusMessage, maxValue, value++);

            // A version none of the steps knows, such as "2.0.5", falls through unchanged and ends
            // here with no change made. The same happens for any version newer than
            // SCHEMA_VERSION.
            if (schema != SCHEMA_VERSION)
            {
                throw new System.ApplicationException("Invalid Schema Version: " + schema);
            }
        }

        #endregion
    }
}
