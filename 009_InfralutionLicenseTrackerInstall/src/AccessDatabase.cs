/*
 * Creates, addresses and upgrades a Microsoft Access (Jet) license database for the installer, as
 * one kind of the Database base class. The constructor takes its file path from the connection
 * parameters, or falls back to a default location. If the file is missing, CreateDatabase copies a
 * schema file to that path. GetConnectionString then builds a Jet OLE DB connection string from
 * whatever path is current at that moment. UpgradeSchema runs version blocks in sequence. Each
 * block rewrites the schema string to the next version, so a database at any known version passes
 * through every later block and ends at SCHEMA_VERSION.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Infralution.LicenseTracker.Installer
{
    /// <summary>
    /// Holds one mutable DatabasePath field. CreateDatabase can rewrite it by appending a file
    /// name, adding an extension or prefixing the application directory, so later calls such as
    /// IsSame and GetConnectionString see the adjusted path.
    /// </summary>
    class AccessDatabase : Database
    {

        #region Member Variables

        /// <summary>
        /// The OleDb provider to use
        /// </summary>
        public const string Provider = "Microsoft.Jet.OLEDB.4.0";

        /// <summary>
        /// Full path to the Access database file
        /// </summary>
        public string DatabasePath;

        #endregion

        #region Construction 

        /// <summary>
        /// Constructor
        /// </summary>
        public AccessDatabase() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AccessDatabase(ConnectionParameters parameters)
        {
            // The parameter key is looked up in lowercase ("data source"), as the indexer on
            // ConnectionParameters is given it.
            DatabasePath = parameters["data source"];
            // An empty value, or the literal unfilled placeholder "{0}", means no path was
            // supplied. For example, "Data Source={0}" resolves to DefaultDatabasePath.
            if (DatabasePath == "" || DatabasePath == "{0}")
            {
                // The default is worked out at the moment of construction, so it depends on
                // whether License.mdb exists beside the executable at that time.
                DatabasePath = DefaultDatabasePath;
            }
        }

        /// <summary>
        /// Returns true if this database object represents the same location 
        /// passed in
        /// </summary>
        public override bool IsSame(Database asDatabase)
        {
            // The "as" cast gives null for any other Database subclass, so an Access database is
            // never treated as the same as a database of another kind.
            AccessDatabase accessDatabase = (asDatabase as AccessDatabase);
            if (accessDatabase == null)
            {
                return false;
            }
            // This is plain ordinal string equality with no path normalisation.
            // "C:\Data\License.mdb" and "c:\data\license.mdb" count as different locations.
            return accessDatabase.DatabasePath == DatabasePath;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The default database file name
        /// </summary>
        public static string DefaultDatabasePath
        {
            // Each read re-checks the file system, so two reads can return different paths if
            // License.mdb appears or disappears in the base directory in between.
            get
            {
                // first check in the current application directory (for the sample application)
                string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "License.mdb");
                // A License.mdb beside the executable takes precedence. The shared location is
                // used only when that file is absent.
                if (!System.IO.File.Exists(path))
                {
                    // CommonApplicationData is the machine-wide data folder, for example
                    // C:\ProgramData on current Windows, so every user shares this database file.
                    string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                    path = System.IO.Path.Combine(dir, @"Infralution\ILS\License.mdb");
                }
                return path;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Create the database file
        /// </summary>
        protected override void CreateDatabase()
        {
            // A path naming an existing folder is turned into a file inside it. For example,
            // "C:\Licenses" becomes "C:\Licenses\License.mdb".
            if (System.IO.Directory.Exists(DatabasePath))
            {
                DatabasePath = System.IO.Path.Combine(DatabasePath, "License.mdb");
            }

            // add the MDB file extension if it is missing
            string extension = System.IO.Path.GetExtension(DatabasePath);
            // The comparison ignores case, so "Data.MDB" is kept as it is. Any other extension is
            // appended to rather than replaced, so "Data.accdb" becomes "Data.accdb.mdb" and
            // "Data" becomes "Data.mdb".
            if (extension.ToLower() != ".mdb")
            {
                DatabasePath += ".mdb";
            }

            // An existing file is left untouched. No schema copy is made and the directory
            // permissions are not changed, so the schema is brought up to date later through
            // UpgradeSchema, not here.
            if (!System.IO.File.Exists(DatabasePath))
            {
                // Access can't create an MDB file unless we provide some schema
                // so we make a copy of the license schema MDB file and change it's name to
                // the one specified 
                string schemaPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "License.schema");
                // For a bare file name such as "Licenses.mdb", GetDirectoryName returns an empty
                // string, so that case is handled separately.
                string directory = System.IO.Path.GetDirectoryName(DatabasePath);
                if (string.IsNullOrEmpty(directory))
                {
                    directory = System.AppDomain.CurrentDomain.BaseDirectory;
                    // A bare name is resolved against the application base directory rather than
                    // the process working directory. For example, "Licenses.mdb" becomes
                    // "<BaseDirectory>\Licenses.mdb". No CreateDirectory call is needed because
                    // that directory already exists.
                    DatabasePath = System.IO.Path.Combine(directory, DatabasePath);
                } 
                else
                {
                    // CreateDirectory creates any missing parent folders and does nothing if the
                    // folder already exists. This must happen before the access rule is read and
                    // before the copy.
                    System.IO.Directory.CreateDirectory(directory);
                }
                // Modify the security on the directory so that non-administrator users can write to the database
                // If this fails we carry on so that application can be run from a CD Rom or some such.
                try
                {
                    // The rule is added to the directory, not to the file, so it has to be in
                    // place before the file is created in order to cover it.
                    DirectorySecurity security = System.IO.Directory.GetAccessControl(directory);
                    // BuiltinUsersSid is the local Users group. A null domain SID is allowed for
                    // this builtin account.
                    SecurityIdentifier id = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    FileSystemAccessRule rule = new FileSystemAccessRule(id, FileSystemRights.Modify,
                        AccessControlType.Allow);
                    // Modify covers read, write and delete, which Jet needs for its lock file
                    // beside the database as well as for the .mdb itself.
                    security.AddAccessRule(rule);
                    System.IO.Directory.SetAccessControl(directory, security);
                }                
                catch {}

                // File.Copy with no overwrite flag throws if the target exists; the earlier
                // existence check rules that out here. It also throws if License.schema is not in
                // the base directory, and that exception is not caught here.
                System.IO.File.Copy(schemaPath, DatabasePath);
            }
        }
        /// <summary>
        /// Gets the connection string for the Db
        /// </summary>
        protected override string GetConnectionString()
        {
            // For example, this yields "Provider=Microsoft.Jet.OLEDB.4.0;Data
            // Source=C:\ProgramData\Infralution\ILS\License.mdb". The path is inserted unquoted
            // and unescaped.
            return string.Format("Provider={0};Data Source={1}", Provider, DatabasePath);
        }

        /// <summary>
        /// Upgrade the Database schema from the current schema version to 
        /// the latest one.
        /// </summary>
        protected override void UpgradeSchema(string schema)
        {
            // The same status text is passed with every progress report, so only the numeric value
            // changes as the upgrade advances.
            string statusMessage = Properties.Resources.UpgradingDatabaseSchemaMsg;
            // maxValue is the last value reported along the longest path, from 2.0.0 (25 OnProgress
            // calls, 0 to 24). Starting later still reports every step between the blocks, so the
            // bar still reaches its end.
            int maxValue = 24;
            // value is post-incremented at each report, so the first report sends 0 and each later
            // report sends one more than the previous one.
            int value = 0;
            OnProgress(statusMessage, maxValue, value++);

            // The blocks are deliberately not else-if. Each sets schema to the next version so the
            // following test matches. For example, a "3.1.0" database runs the 3.1.0, 3.4.0, 3.6.0
            // and later blocks in turn.
            if (schema == "2.0.0")
            {
                // [Key] is bracketed because KEY is a reserved word in Jet SQL. The same applies
                // to [Password], [Name] and [System] further down.
                Execute("ALTER TABLE LicenseKey ALTER COLUMN [Key] NVARCHAR(255)");
                Execute("ALTER TABLE Product ADD GenerateKeyOnSale LOGICAL NOT NULL DEFAULT FALSE");
                Execute("ALTER TABLE Product ADD CustomGenerator NVARCHAR(100)");
                Execute("UPDATE Product SET GenerateKeyOnSale = FALSE WHERE GenerateKeyOnSale IS NULL");
                // Assigning the next version here is what chains into the following block.
                // Removing it would leave the database at this step and end in the exception at
                // the end of the method.
                schema = "2.1.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            // A schema string that no block recognises passes through every test unchanged. It is
            // reported only by the exception at the end, after no changes have been made.
            if (schema == "2.1.0")
            {
                Execute("ALTER TABLE Product ADD KeyStrength INT NOT NULL DEFAULT 7");
                Execute("UPDATE Product SET KeyStrength = 7 WHERE KeyStrength IS NULL");
                schema = "3.0.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "3.0.0")
            {
                // Each added NOT NULL column with a default is followed by an UPDATE of NULL rows.
                // This fills existing rows whose new column Jet left empty when the column was
                // added.
                Execute("ALTER TABLE Sale ADD IsUpgrade BIT NOT NULL DEFAULT 0");
                Execute("UPDATE Sale SET IsUpgrade = 0 WHERE IsUpgrade IS NULL");
                Execute("ALTER TABLE Sale ADD Price MONEY NOT NULL DEFAULT 0.0");
                Execute("UPDATE Sale SET Price = 0.0 WHERE Price IS NULL");
                schema = "3.1.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "3.1.0")
            {
                Execute("ALTER TABLE Product ADD ChecksumProductInfo BIT NOT NULL DEFAULT 0");
                Execute("UPDATE Product SET ChecksumProductInfo = 0 WHERE ChecksumProductInfo IS NULL");
                schema = "3.4.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "3.4.0")
            {
                Execute("ALTER TABLE Product ADD TextEncoding INT NOT NULL DEFAULT 0");
                Execute("UPDATE Product SET TextEncoding = 0 WHERE TextEncoding IS NULL");
                schema = "3.6.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "3.6.0")
            {
                // Adding new columns
                Execute("ALTER TABLE Product ADD LicenseParameters TEXT");
                Execute("ALTER TABLE Product ADD LicenseType INT NOT NULL DEFAULT 0");
                Execute("UPDATE Product SET LicenseType = 0 WHERE LicenseType IS NULL");
                Execute("ALTER TABLE Product ADD IpnItemName NVARCHAR(100)");
                Execute("ALTER TABLE Product ADD IpnItemNumber NVARCHAR(50)");
                Execute("ALTER TABLE Product ADD IpnCostPerUnit MONEY NOT NULL DEFAULT 0.0");
                Execute("UPDATE Product SET IpnCostPerUnit = 0.0 WHERE IpnCostPerUnit IS NULL");
                Execute("ALTER TABLE Product ADD IpnProductInfo NVARCHAR(255)");
                Execute("ALTER TABLE Product ADD IpnCustomGenerator NVARCHAR(255)");
                Execute("ALTER TABLE Product ADD IpnEmailTemplate NVARCHAR(255)");
                Execute("ALTER TABLE Product ADD AuthenticationImportDate DATETIME");
                // A fixed early date stands in for "never imported" on existing products, so that
                // the 5.2.0 block's DMin over this column has a real value to use.
                Execute("UPDATE Product SET AuthenticationImportDate = '1901-01-01' WHERE AuthenticationImportDate IS NULL");
                // The product parameters are converted while the old columns still exist. The
                // columns it presumably reads (Password, KeyStrength, ChecksumProductInfo,
                // TextEncoding) are dropped only after this call returns.
                UpgradeVersion3ProductParameters();

                // removing old columns
                Execute("ALTER TABLE Product DROP COLUMN [Password]");
                Execute("ALTER TABLE Product DROP COLUMN KeyStrength");
                Execute("ALTER TABLE Product DROP COLUMN ChecksumProductInfo");
                Execute("ALTER TABLE Product DROP COLUMN TextEncoding");

                Execute("ALTER TABLE LicenseKey Add MaxAuthentications INT NOT NULL DEFAULT -1");
                Execute("UPDATE LicenseKey SET MaxAuthentications = -1 WHERE MaxAuthentications IS NULL");
                // Jet will not drop a column that is still part of a relationship or index. So
                // both constraints and the Distributor_ID index must be gone before the column
                // swap below. ExecuteNoErrors is used for these drops rather than Execute.
                ExecuteNoErrors("ALTER TABLE LicenseKey DROP CONSTRAINT DistributorLicenseKey");
                ExecuteNoErrors("ALTER TABLE LicenseKey DROP CONSTRAINT ProductLicenseKey");

                // remove the Distributor_ID index before recreating the Distributor_ID column
                ExecuteNoErrors("DROP INDEX Distributor_ID ON LicenseKey");

                // Recreate the Distributor_ID column as nullable by moving the data to a
                // temporary column, dropping the original column and then adding it back in.
                Execute("ALTER TABLE LicenseKey ADD Temp_ID INT NULL");
                // Data is copied out before the drop and back after the re-add. This is how an
                // existing column is made nullable here while keeping its values. The same pattern
                // is used later for DateIssued and the MaxAuthentications columns.
                Execute("UPDATE LicenseKey SET Temp_ID=Distributor_ID");
                Execute("ALTER TABLE LicenseKey DROP COLUMN Distributor_ID");
                Execute("ALTER TABLE LicenseKey ADD Distributor_ID INT NULL");
                Execute("UPDATE LicenseKey SET Distributor_ID=Temp_ID");
                Execute("ALTER TABLE LicenseKey DROP COLUMN Temp_ID");

                // The index and both relationships are recreated only after the new Distributor_ID
                // is populated, so the foreign key is checked against the copied values.
                Execute("CREATE INDEX Distributor_ID ON LicenseKey(Distributor_ID)");
                Execute("ALTER TABLE LicenseKey " +
                        "ADD CONSTRAINT DistributorLicenseKey FOREIGN KEY (Distributor_ID) " +
                        "REFERENCES Distributor ON DELETE CASCADE");
                Execute("ALTER TABLE LicenseKey " +
                        "ADD CONSTRAINT ProductLicenseKey FOREIGN KEY (Product_ID) " +
                        "REFERENCES Product ON DELETE CASCADE");
                
                // creating the authentication table
                Execute(@"CREATE TABLE Authentication (
                    ID INT IDENTITY PRIMARY KEY,
                    LicenseKey_ID INT NOT NULL,
                    CONSTRAINT LicenseKeyAuthentication FOREIGN KEY (LicenseKey_ID) REFERENCES LicenseKey ON DELETE CASCADE,
                    Computer NVARCHAR(255) NOT NULL,
                    IPAddress NVARCHAR(30) NOT NULL,
                    AuthenticationDate DATETIME NOT NULL)");
                
                schema = "4.0.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "4.0.0")
            {
                // Adding new columns
                Execute("ALTER TABLE Product ADD Parent_ID INT NULL");
                Execute("CREATE INDEX Parent_ID ON Product(Parent_ID)");
                Execute("ALTER TABLE Product ADD CONSTRAINT ProductParent FOREIGN KEY (Parent_ID) REFERENCES Product ON DELETE CASCADE");

                Execute("ALTER TABLE Product ADD ImportAsUpgrade BIT NOT NULL DEFAULT 0");
                Execute("UPDATE Product SET ImportAsUpgrade = 0 WHERE ImportAsUpgrade IS NULL");
                Execute("ALTER TABLE Product ADD ImportAsParentProduct BIT NOT NULL DEFAULT 0");
                Execute("UPDATE Product SET ImportAsParentProduct = 0 WHERE ImportAsParentProduct IS NULL");
                Execute("ALTER TABLE Product ADD IpnIsUpgrade BIT NOT NULL DEFAULT 0");
                Execute("UPDATE Product SET IpnIsUpgrade = 0 WHERE IpnIsUpgrade IS NULL");
                Execute("ALTER TABLE Product ADD IpnPackageQuantity INT NOT NULL DEFAULT 1");
                Execute("UPDATE Product SET IpnPackageQuantity = 1 WHERE IpnPackageQuantity IS NULL");
                Execute("ALTER TABLE Product ADD IpnDownloadLocation NVARCHAR(255)");
                Execute("ALTER TABLE Product ADD IpnDownloadPassword NVARCHAR(255)");
                Execute("ALTER TABLE Product ADD IpnPrerequisiteItemNumber NVARCHAR(50)");
                schema = "4.1.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "4.1.0")
            {
                Execute("ALTER TABLE Product ADD KeyMaxAuthentications INT NOT NULL DEFAULT -1");
                Execute("UPDATE Product SET KeyMaxAuthentications = -1 WHERE KeyMaxAuthentications IS NULL");
                schema = "4.5.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "4.5.0")
            {
                Execute("ALTER TABLE Product ALTER COLUMN [Name] NVARCHAR(100)");
                schema = "4.5.1";
            }
            OnProgress(statusMessage, maxValue, value++);

            // Databases at 4.5.1 and 4.6.0 share one block, so no separate 4.6.0 step exists. This
            // block reports progress between its stages, so the bar moves during the long
            // conversion.
            if (schema == "4.5.1" || schema == "4.6.0") 
            {
                // add new columns / tables
                Execute("ALTER TABLE [System] ADD SchemaKind NVARCHAR(50)");
                Execute(IPN_SERVER_TABLE);
                Execute(AUTHENTICATION_SERVER_TABLE);
                // IPN_SERVER_TABLE and AUTHENTICATION_SERVER_TABLE are DDL strings defined in the
                // base class. Later blocks alter the IpnServer and AuthenticationServer tables,
                // which must already exist by then.
                OnProgress(statusMessage, maxValue, value++);

                // convert products
                Execute("ALTER TABLE Product ADD IpnCurrency NVARCHAR(20) NULL");
                Execute("ALTER TABLE Product ADD DefaultAuthenticationData NTEXT NULL");
                Execute("ALTER TABLE Product DROP COLUMN IpnProductInfo");
                Execute("ALTER TABLE Product ALTER COLUMN DefaultProductInfo NVARCHAR(255)");
                OnProgress(statusMessage, maxValue, value++);

                // convert license key table 
                Execute("ALTER TABLE LicenseKey ADD AuthenticationData NTEXT NULL");
                Execute("ALTER TABLE LicenseKey ADD NewAuthenticationCount INT NULL DEFAULT 0");
                Execute("ALTER TABLE LicenseKey ADD FailedAuthenticationCount INT NULL DEFAULT 0");
                Execute("ALTER TABLE LicenseKey ADD RevokedAuthenticationCount INT NULL DEFAULT 0");
                Execute("ALTER TABLE LicenseKey ADD LastAuthenticationDate DATETIME NULL");
                OnProgress(statusMessage, maxValue, value++);
                
                // convert authentications table. 
                Execute("ALTER TABLE Authentication ADD ApplicationData NTEXT NULL");
                Execute("ALTER TABLE Authentication ADD FirstDate DATETIME NULL");
                Execute("ALTER TABLE Authentication ADD LastDate DATETIME NULL");
                Execute("ALTER TABLE Authentication ADD AuthenticationCount INT NULL DEFAULT 1");
                OnProgress(statusMessage, maxValue, value++);

                // FirstDate is filled from the old column before that column is dropped, and only
                // then made NOT NULL. The ALTER would fail if any row were still NULL.
                Execute("UPDATE Authentication SET FirstDate = AuthenticationDate");
                Execute("ALTER TABLE Authentication DROP COLUMN AuthenticationDate");
                Execute("ALTER TABLE Authentication ALTER COLUMN FirstDate DATETIME NOT NULL");
                OnProgress(statusMessage, maxValue, value++);

                // DCount is the Access domain aggregate, evaluated per row. Each row gets the
                // number of rows with the same LicenseKey_ID and Computer. For example, three rows
                // for key 5 on "PC1" each get 3. This has to run before the duplicates are deleted
                // below.
                Execute("UPDATE Authentication SET AuthenticationCount = " +
                                "DCount(\"*\",\"Authentication\",\"LicenseKey_ID=\" & LicenseKey_ID & \" AND Computer='\" & Computer & \"'\")");
                Execute("ALTER TABLE Authentication ALTER COLUMN AuthenticationCount INT NOT NULL DEFAULT 1");
                OnProgress(statusMessage, maxValue, value++);
                
                // DMax gives each row the latest FirstDate among its key-and-computer duplicates.
                // After deduplication the single remaining row then holds both the first date and
                // the last date.
                Execute("UPDATE Authentication SET LastDate = " +
                                "DMax(\"FirstDate\",\"Authentication\",\"LicenseKey_ID=\" & LicenseKey_ID & \" AND Computer='\" & Computer & \"'\")");
                Execute("ALTER TABLE Authentication ALTER COLUMN LastDate DATETIME NOT NULL");
                OnProgress(statusMessage, maxValue, value++);
                
                // Only the row with the smallest ID is kept per LicenseKey_ID and Computer pair.
                // The unique index on the next line would fail to build if any duplicates were
                // left.
                Execute("DELETE FROM Authentication WHERE ID NOT IN " +
                               "(SELECT Min(ID) FROM Authentication GROUP BY LicenseKey_ID, Computer)");
                // From here on, each license key can have at most one Authentication row per
                // computer name.
                Execute("CREATE UNIQUE INDEX AuthenticationComputer_Index ON Authentication(LicenseKey_ID, Computer)");
                OnProgress(statusMessage, maxValue, value++);

                // This counts after deduplication, so NewAuthenticationCount is the number of
                // distinct computers per key rather than the number of raw authentication records.
                Execute("UPDATE LicenseKey SET NewAuthenticationCount = " +
                               "DCount(\"*\",\"Authentication\",\"LicenseKey_ID=\"&ID)");
                Execute("ALTER TABLE LicenseKey ALTER COLUMN NewAuthenticationCount INT NOT NULL DEFAULT 0" );
                Execute("UPDATE LicenseKey SET FailedAuthenticationCount = 0");
                Execute("ALTER TABLE LicenseKey ALTER COLUMN FailedAuthenticationCount INT NOT NULL DEFAULT 0" ); 
                Execute("UPDATE LicenseKey SET RevokedAuthenticationCount = 0");
                Execute("ALTER TABLE LicenseKey ALTER COLUMN RevokedAuthenticationCount INT NOT NULL DEFAULT 0" );
                // This uses the LastDate values computed above, so it must follow them. Keys with
                // no Authentication rows get NULL, which is allowed because LastAuthenticationDate
                // was added as nullable.
                Execute("UPDATE LicenseKey SET LastAuthenticationDate = " + 
                               "DMax(\"LastDate\",\"Authentication\",\"LicenseKey_ID=\" & ID)");
                
                schema = "5.0.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            // 5.0.0 and 5.1.0 share this block. The DateIssued swap uses the same temporary-column
            // pattern as Distributor_ID, ending with a nullable DateIssued.
            if (schema == "5.0.0" || schema == "5.1.0") 
            {
                // recreate the DateIssued column using a temporary column to store the dates
                Execute("ALTER TABLE LicenseKey ADD COLUMN Temp DATETIME NULL");
                // Every value is copied to Temp before DateIssued is dropped. Reordering these
                // steps would lose the issue dates.
                Execute("UPDATE LicenseKey SET Temp = DateIssued");
                Execute("ALTER TABLE LicenseKey DROP COLUMN DateIssued");
                Execute("ALTER TABLE LicenseKey ADD COLUMN DateIssued DATETIME NULL");
                Execute("UPDATE LicenseKey SET DateIssued = Temp");
                Execute("ALTER TABLE LicenseKey DROP COLUMN Temp");

                schema = "5.1.1";
            }
            OnProgress(statusMessage, maxValue, value++);

            // This block reports progress after adding the column, one more step that is skipped
            // when the database starts after 5.1.1.
            if (schema == "5.1.1") 
            {
                Execute("ALTER TABLE LicenseKey ADD COLUMN FirstAuthenticationDate DATETIME NULL");
                OnProgress(statusMessage, maxValue, value++);
                
                Execute("UPDATE LicenseKey SET FirstAuthenticationDate = " +
                               "DMin(\"FirstDate\",\"Authentication\",\"LicenseKey_ID=\" & ID)");

                schema = "5.2.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "5.2.0") 
            {
                Execute("ALTER TABLE LicenseKey ADD ChangedDate DATETIME NULL");
                // ChangedDate starts as the last authentication date, so it is NULL for keys that
                // were never authenticated.
                Execute("UPDATE LicenseKey SET ChangedDate = LastAuthenticationDate");

                // move the authentication import date out of the Product table and make the
                // earliest product import date the last import date of the authentication server
                Execute("ALTER TABLE AuthenticationServer ADD LastImportDate DATETIME NULL"); 
                // DMin without criteria takes the earliest AuthenticationImportDate over all
                // products. Every AuthenticationServer row gets that one value. Products that were
                // never imported hold the 1901-01-01 value set earlier.
                Execute("UPDATE AuthenticationServer SET LastImportDate = " +
                               "DMin(\"AuthenticationImportDate\",\"Product\")");
                Execute("ALTER TABLE Product DROP COLUMN AuthenticationImportDate");

                // add is Active column
                Execute("ALTER TABLE Product ADD IsActive BIT NOT NULL DEFAULT -1");
                // In Access a true Boolean is stored as -1, so every existing product is marked
                // active.
                Execute("UPDATE Product SET IsActive = -1");

                // add category table
                Execute(CATEGORY_TABLE);
                // CATEGORY_TABLE and CATEGORY_INDEX come from the base class. The Category table
                // must exist before the two foreign keys below can reference it.
                Execute(CATEGORY_INDEX);        
                Execute("ALTER TABLE Product ADD Category1_ID INT NULL");
                Execute("ALTER TABLE Product ADD Category2_ID INT NULL");
                Execute("ALTER TABLE Product ADD CONSTRAINT ProductCategory1 " +
                              "FOREIGN KEY (Category1_ID) REFERENCES Category ON DELETE SET NULL");
                Execute("ALTER TABLE Product ADD CONSTRAINT ProductCategory2 " +
                              "FOREIGN KEY (Category2_ID) REFERENCES Category ON DELETE SET NULL");

                // add upgrades table
                Execute(@"CREATE TABLE SaleUpgrade(
	                From_ID INT PRIMARY KEY,
                    CONSTRAINT SaleUpgrade_From_Constraint FOREIGN KEY (From_ID) REFERENCES Sale ON DELETE CASCADE,
	                To_ID INT NOT NULL UNIQUE,
                    CONSTRAINT SaleUpgrade_To_Constraint FOREIGN KEY (To_ID) REFERENCES Sale ON DELETE CASCADE)");
                // From_ID as primary key and To_ID as UNIQUE means a sale can be upgraded from at
                // most once and upgraded to at most once.
                Execute(@"CREATE INDEX SaleUpgradeTo_Index ON SaleUpgrade(To_ID)");

                schema = "5.3.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "5.3.0")
            {
                // authentication data
                Execute("ALTER TABLE Authentication ADD Status TINYINT NOT NULL DEFAULT 0");
                // Existing authentications start with status 0 and no revocations.
                Execute("UPDATE Authentication SET Status = 0");
                Execute("ALTER TABLE Authentication ADD RevokedCount INT NOT NULL DEFAULT 0");
                Execute("UPDATE Authentication SET RevokedCount = 0");

                // license keys / de-authentications
                Execute("ALTER TABLE LicenseKey ADD MaxAuthenticationsTemp INT NULL");
                Execute("UPDATE LicenseKey SET MaxAuthenticationsTemp = MaxAuthentications");
                // MaxAuthentications was NOT NULL with default -1 since 3.6.0. It is recreated as
                // nullable before -1 can be replaced with NULL on the next lines.
                Execute("ALTER TABLE LicenseKey DROP MaxAuthentications");
                Execute("ALTER TABLE LicenseKey ADD MaxAuthentications INT NULL");
                Execute("UPDATE LicenseKey SET MaxAuthentications = MaxAuthenticationsTemp");
                Execute("ALTER TABLE LicenseKey DROP MaxAuthenticationsTemp");
                // After this, -1 no longer means unlimited in LicenseKey. NULL takes its place,
                // and the same conversion is applied to Product.KeyMaxAuthentications below.
                Execute("UPDATE LicenseKey SET MaxAuthentications = NULL WHERE MaxAuthentications = -1");
                Execute("ALTER TABLE LicenseKey ADD MaxDeauthentications INT NULL");
                Execute("ALTER TABLE LicenseKey ADD ExpiryDate DATETIME NULL");

                // product
                Execute("ALTER TABLE Product ADD KeyMaxAuthenticationsTemp INT NULL");
                Execute("UPDATE Product SET KeyMaxAuthenticationsTemp = KeyMaxAuthentications");
                Execute("ALTER TABLE Product DROP KeyMaxAuthentications");
                Execute("ALTER TABLE Product ADD KeyMaxAuthentications INT NULL");
                Execute("UPDATE Product SET KeyMaxAuthentications = KeyMaxAuthenticationsTemp");
                Execute("ALTER TABLE Product DROP KeyMaxAuthenticationsTemp");
                // This matches the LicenseKey conversion above, so products and keys use the same
                // NULL convention for no limit.
                Execute("UPDATE Product SET KeyMaxAuthentications = NULL WHERE KeyMaxAuthentications = -1");
                Execute("ALTER TABLE Product ADD KeyMaxDeauthentications INT NULL");
                Execute("ALTER TABLE Product ADD ExpiryDays INT NULL");
                Execute("ALTER TABLE Product ADD SetExpiryDateOnAuthentication BIT NOT NULL DEFAULT 0");
                Execute("UPDATE Product SET SetExpiryDateOnAuthentication = 0");

                // ipn/auth data
                Execute("ALTER TABLE AuthenticationServer ADD IsRemote BIT NOT NULL DEFAULT 1");
                // Servers that already exist are flagged as remote.
                Execute("UPDATE AuthenticationServer SET IsRemote = 1");
                Execute("ALTER TABLE IpnServer ADD IsRemote BIT NOT NULL DEFAULT 1");
                Execute("UPDATE IpnServer SET IsRemote = 1");

                // link customer to sale
                Execute("ALTER TABLE Customer ADD Ipn_ID INT NULL");
                Execute("ALTER TABLE Sale ADD Ipn_ID INT NULL");

                // ConvertDatesToUtc runs last in this block, after all of its column changes are
                // in place.
                ConvertDatesToUtc("'h'");
                schema = "5.4.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            // This one-column block adds ExpiryDays to LicenseKey, matching the Product column
            // added in 5.3.0.
            if (schema == "5.4.0")
            {
                Execute("ALTER TABLE LicenseKey ADD ExpiryDays INT NULL");
                schema = "5.5.0";
            }
            OnProgress(statusMessage, maxValue, value++);

            if (schema == "5.5.0") 
            {
                // Both server tables start with UpdateRequired cleared.
                Execute("ALTER TABLE AuthenticationServer ADD UpdateRequired BIT NOT NULL DEFAULT 0");
                Execute("UPDATE AuthenticationServer SET UpdateRequired = 0");
                Execute("ALTER TABLE IpnServer ADD UpdateRequired BIT NOT NULL DEFAULT 0");
                Execute("UPDATE IpnServer SET UpdateRequired = 0");

                Execute("ALTER TABLE Product ADD KeyNumFloatingLicenses INT NULL");
                Execute("ALTER TABLE Product ADD KeyBlockTerminalServices TINYINT NULL");
                Execute("ALTER TABLE Product ADD KeyDetectClonedComputers TINYINT NULL");

                Execute("ALTER TABLE LicenseKey ADD NumFloatingLicenses INT NULL");
                Execute("ALTER TABLE LicenseKey ADD BlockTerminalServices TINYINT NULL");
                Execute("ALTER TABLE LicenseKey ADD DetectClonedComputers TINYINT NULL");

                // The following block must stay after this one, because setting 6.0.0 here is what
                // lets it run in the same call.
                schema = "6.0.0";
            }
            // There is no OnProgress call between 5.5.0 and 6.0.0.
            if (schema == "6.0.0")
            {
                Execute("ALTER TABLE IpnServer ADD APICredentials NVARCHAR(255) NULL");
                // The last block jumps directly to SCHEMA_VERSION. A new version step would go
                // before this assignment, with this block setting that intermediate version
                // instead.
                schema = SCHEMA_VERSION;
            }

            // Reaching here with any other value means the starting version matched no block.
            // Because no block matched, nothing was changed before the exception is thrown.
            if (schema != SCHEMA_VERSION)
            {
                throw new System.ApplicationException("Invalid Schema Version: " + schema);
            }
        }
        #endregion
    }
}
