/*
 * Runs the installer's Access database jobs end to end on real Jet files in a temporary folder
 * that belongs to one test. The jobs are creating a database, installing sample data, writing the
 * tracker's app settings, upgrading a 2.0.0 database in place, and copying an existing database's
 * data into a new one. The helpers open their own ADODB connections to seed databases with raw SQL
 * and to read back values, row counts and column lists, so every check reads the file directly and
 * not through the installer. OnProgress records each progress callback for the upgrade test.
 * ConnectionFailure and SchemaReader reach the two refusal paths: the message shown when a
 * connection fails, and the schema checks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ADODB;
using Infralution.LicenseTracker.Installer;
using Xunit;

namespace Infralution.Tests.Installer
{
    /// <summary>
    /// The installer's jobs through Database and AccessDatabase as MainForm calls them, on the Jet
    /// stand-in (a new database is copied from License.schema beside the tests)
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// A License Tracker database at schema 2.0.0, the oldest the installer upgrades, with a
        /// product, a customer, a sale and its key
        /// </summary>
        private static readonly string[] Schema200 =
        {
            "CREATE TABLE [System] ([Schema] NVARCHAR(50))",
            "CREATE TABLE Product (ID INT IDENTITY PRIMARY KEY, Name NVARCHAR(50) NOT NULL, [Password] NVARCHAR(50), " +
                "DefaultProductInfo NVARCHAR(100), LastSerialNo INT NOT NULL DEFAULT 10000, Comments NTEXT)",
            "CREATE UNIQUE INDEX ProductName_Index ON Product(Name)",
            "CREATE TABLE Distributor (ID INT IDENTITY PRIMARY KEY, Name NVARCHAR(50) NOT NULL, SaleImporter NTEXT, " +
                "EvaluationImporter NTEXT, Comments NTEXT)",
            "CREATE UNIQUE INDEX DistributorName_Index ON Distributor(Name)",
            "CREATE TABLE DistributorProduct (ID INT IDENTITY PRIMARY KEY, " +
                "Distributor_ID INT NOT NULL, CONSTRAINT DistributorProductDistributor FOREIGN KEY (Distributor_ID) REFERENCES Distributor ON DELETE CASCADE, " +
                "Product_ID INT NOT NULL, CONSTRAINT DistributorProductProduct FOREIGN KEY (Product_ID) REFERENCES Product ON DELETE CASCADE, " +
                "Reference NVARCHAR(50))",
            "CREATE TABLE Customer (ID INT IDENTITY PRIMARY KEY, Salutation NVARCHAR(10), LastName NVARCHAR(50) NOT NULL, " +
                "FirstName NVARCHAR(50), Company NVARCHAR(50), Street NVARCHAR(50), City NVARCHAR(50), State NVARCHAR(50), " +
                "Country NVARCHAR(50), ZIP NVARCHAR(20), Phone NVARCHAR(50), Fax NVARCHAR(50), Email NVARCHAR(50), Comments NTEXT)",
            "CREATE TABLE Sale (ID INT IDENTITY PRIMARY KEY, [Date] DATETIME, " +
                "Customer_ID INT, CONSTRAINT Sale_Customer_Constraint FOREIGN KEY (Customer_ID) REFERENCES Customer ON DELETE CASCADE, " +
                "Product_ID INT, CONSTRAINT Sale_Product_Constraint FOREIGN KEY (Product_ID) REFERENCES Product ON DELETE CASCADE, " +
                "Distributor_ID INT, CONSTRAINT Sale_Distributor_Constraint FOREIGN KEY (Distributor_ID) REFERENCES Distributor ON DELETE CASCADE, " +
                "Evaluation BIT NOT NULL DEFAULT 0, Reference NVARCHAR(50), Quantity SMALLINT NOT NULL DEFAULT 1, Comments NTEXT)",
            "CREATE INDEX SaleDate_Index ON Sale([Date])",
            "CREATE INDEX SaleCustomer_Index ON Sale(Customer_ID)",
            "CREATE INDEX SaleProduct_Index ON Sale(Product_ID)",
            "CREATE TABLE LicenseKey (ID INT IDENTITY PRIMARY KEY, " +
                "Product_ID INT NOT NULL, CONSTRAINT ProductLicenseKey FOREIGN KEY (Product_ID) REFERENCES Product ON DELETE CASCADE, " +
                "Distributor_ID INT NOT NULL, CONSTRAINT DistributorLicenseKey FOREIGN KEY (Distributor_ID) REFERENCES Distributor ON DELETE CASCADE, " +
                "DateIssued DATETIME NOT NULL, [Key] NVARCHAR(100), SerialNo INT NOT NULL, ProductInfo NVARCHAR(255), Comments NTEXT)",
            "CREATE INDEX Distributor_ID ON LicenseKey(Distributor_ID)",
            "CREATE UNIQUE INDEX LicenseKey_Key ON LicenseKey([Key])",
            "CREATE TABLE LicenseKeySale (LicenseKey_ID INT PRIMARY KEY, " +
                "CONSTRAINT LicenseKeySale_LicenseKey_Constraint FOREIGN KEY (LicenseKey_ID) REFERENCES LicenseKey ON DELETE CASCADE, " +
                "Sale_ID INT NULL, CONSTRAINT LicenseKeySale_Sale_Constraint FOREIGN KEY (Sale_ID) REFERENCES Sale ON DELETE CASCADE)",
            "INSERT INTO [System] ([Schema]) VALUES ('2.0.0')",
            "INSERT INTO Product (Name, [Password], DefaultProductInfo) VALUES ('Old Product', 'SECRET', 'info')",
            "INSERT INTO Distributor (Name) VALUES ('Self')",
            "INSERT INTO DistributorProduct (Distributor_ID, Product_ID, Reference) VALUES (1, 1, 'OLD')",
            "INSERT INTO Customer (LastName, FirstName) VALUES ('Smith', 'Ann')",
            "INSERT INTO Sale ([Date], Customer_ID, Product_ID, Distributor_ID, Reference) VALUES (#01/02/2005 10:00:00#, 1, 1, 1, 'S1')",
            "INSERT INTO LicenseKey (Product_ID, Distributor_ID, DateIssued, [Key], SerialNo) VALUES (1, 1, #01/02/2005 10:00:00#, 'OLD-KEY', 10001)",
            "INSERT INTO LicenseKeySale (LicenseKey_ID, Sale_ID) VALUES (1, 1)",
        };

        /// <summary>
        /// The tables of a License Tracker database, in the order the installer copies them
        /// </summary>
        private static readonly string[] Tables =
        {
            "Category", "Product", "Distributor", "Customer", "LicenseKey", "Sale", "SaleUpgrade", "LicenseKeySale",
            "DistributorProduct", "Authentication", "IpnServer", "AuthenticationServer", "System"
        };

        /// <summary>
        /// The GUID gives each test its own folder, because xUnit builds a new instance of the
        /// class for every test, so no two tests share database or config files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "InstallerTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each entry is the pair {maxValue, currentValue} from one progress callback, in call
        /// order.
        /// </summary>
        private readonly List<int[]> _progress = new List<int[]>();

        public InstallerTests()
        {
            // The folder must exist before Connect, MakeSchema200Database or
            // OpenTrackerConfiguration write into it.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so it removes the .mdb files and the copied exe with its
            // config. It would fail on a file still held open, which is why every helper closes
            // its connection before returning.
            Directory.Delete(_folder, true);
        }

        private void OnProgress(string message, int maxValue, int currentValue)
        {
            // The message is dropped; only the two numbers matter, for the checks that
            // currentValue never passes maxValue and ends equal to it.
            _progress.Add(new int[] { maxValue, currentValue });
        }

        /// <summary>
        /// Connect to (and create) an Access database the way the wizard's Access page does
        /// </summary>
        private AccessDatabase Connect(string path, bool create)
        {
            AccessDatabase database = new AccessDatabase();
            database.DatabasePath = Path.Combine(_folder, path);
            // CheckConnection can change DatabasePath: a name with no extension gets .mdb, and a
            // folder gets License.mdb inside it. Callers therefore read DatabasePath back and do
            // not reuse the name they passed. A failed connection fails the test here.
            Assert.True(database.CheckConnection(create, "{0} {1}"));
            return database;
        }

        private static Connection Open(string path)
        {
            Connection connection = new ConnectionClass();
            // The user and password are null; -1 is ADO's unspecified connect option, so the open
            // is synchronous.
            connection.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path, null, null, -1);
            return connection;
        }

        private static void Execute(string path, params string[] commands)
        {
            Connection connection = Open(path);
            object recordsAffected;
            foreach (string command in commands)
            {
                // Each command is a separate Execute call, because Jet runs one SQL statement per
                // call; the affected-row count is ignored.
                connection.Execute(command, out recordsAffected, 0);
            }
            // Closing here releases the file before the code under test or the next helper opens
            // it.
            connection.Close();
        }

        /// <summary>
        /// The values of a column in the rows of a query
        /// </summary>
        private static List<object> Values(string path, string query, object column)
        {
            Connection connection = Open(path);
            object recordsAffected;
            Recordset records = connection.Execute(query, out recordsAffected, 0);
            List<object> values = new List<object>();
            while (!records.EOF)
            {
                // The column can be a name or an index, since ADO's Fields collection accepts
                // either; null fields come back as DBNull.Value, and a query with no rows gives an
                // empty list.
                values.Add(records.Fields[column].Value);
                records.MoveNext();
            }
            records.Close();
            connection.Close();
            return values;
        }

        private static int Count(string path, string table)
        {
            // The brackets let reserved table names such as System through. Every row is read just
            // to count it, so a large table costs a full scan.
            return Values(path, "SELECT * FROM [" + table + "]", 0).Count;
        }

        /// <summary>
        /// Returns the table name followed by its column names in lower case and sorted, such as
        /// "Sale: comments, customer_id, …". Two databases can then be compared as strings whatever
        /// the column order or case, and a mismatch names its table.
        /// </summary>
        private static string Columns(string path, string table)
        {
            Connection connection = Open(path);
            object recordsAffected;
            Recordset records = connection.Execute("SELECT * FROM [" + table + "]", out recordsAffected, 0);
            List<string> names = new List<string>();
            foreach (Field field in records.Fields)
            {
                names.Add(field.Name.ToLowerInvariant());
            }
            records.Close();
            connection.Close();
            names.Sort();
            return table + ": " + string.Join(", ", names);
        }

        /// <summary>
        /// Make a database at schema 2.0.0
        /// </summary>
        private string MakeSchema200Database(string name)
        {
            string path = Path.Combine(_folder, name);
            // Writes an empty file at the path, then runs Schema200's statements in array order:
            // tables before their indexes and foreign keys, parents before the rows that reference
            // them.
            File.WriteAllBytes(path, new byte[0]);
            Execute(path, Schema200);
            return path;
        }

        /// <summary>
        /// The License Tracker configuration the installer writes to
        /// </summary>
        private Configuration OpenTrackerConfiguration()
        {
            string exePath = Path.Combine(_folder, "LicenseTracker.exe");
            if (!File.Exists(exePath))
            {
                // OpenExeConfiguration needs an executable at the path, so the test assembly is
                // copied in once as LicenseTracker.exe; its settings then go to a .config file
                // beside it in the test folder.
                File.Copy(typeof(InstallerTests).Assembly.Location, exePath);
            }
            return ConfigurationManager.OpenExeConfiguration(exePath);
        }

        [Fact]
        public void NewAccessDatabaseGetsTheSchemaSampleDataAndTheTrackerSettings()
        {
            // The name "License" has no extension and comes back as License.mdb. A new file
            // reports the current schema, needs no upgrade and counts as empty, which is the state
            // in which Install adds sample data.
            AccessDatabase database = Connect("License", true);
            string path = Path.Combine(_folder, "License.mdb");
            Assert.Equal(path, database.DatabasePath);
            Assert.Equal("6.2.0", database.Schema);
            Assert.False(database.RequiresUpgrade);
            Assert.True(database.IsEmpty);

            // With a null source, Install fills in sample data: one distributor whose sale
            // importer is the text of an import definition file beside the application, six
            // products of which three have product 1 as parent, and three distributor product
            // references.
            database.Install(null, OnProgress);
            Assert.Equal(new object[] { "Self" }, Values(path, "SELECT * FROM Distributor", "Name"));
            string importer = File.ReadAllText(Path.Combine(Application.StartupPath, "ImportDefinitions", "PayPalIPN.xml"));
            Assert.Equal(new object[] { importer }, Values(path, "SELECT * FROM Distributor", "SaleImporter"));
            List<object> products = Values(path, "SELECT * FROM Product ORDER BY ID", "IpnItemNumber");
            Assert.Equal(new object[] { "SLP", "SLP5", "SLPU", "SLPU5", "SLPSC", "SAP" }, products);
            Assert.Equal(3, Values(path, "SELECT * FROM Product WHERE Parent_ID = 1", "ID").Count);
            Assert.Equal(new object[] { "SLP", "SLPSC", "SAP" }, Values(path, "SELECT * FROM DistributorProduct ORDER BY ID", "Reference"));

            Configuration config = OpenTrackerConfiguration();
            database.WriteAppSettings(config);
            // The settings are saved and reopened, so the checks read what reached the file rather
            // than the object in memory.
            config.Save();
            config = OpenTrackerConfiguration();
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path, config.AppSettings.Settings["ConnectionString"].Value);
            // The date format wraps values in # as Jet's date literals need, the same form as the
            // literals in Schema200.
            Assert.Equal("#{0:MM/dd/yyyy HH:mm:ss}#", config.AppSettings.Settings["DateFormat"].Value);
            Assert.Equal("255", config.AppSettings.Settings["MaxLicenseKeyLength"].Value);
        }

        [Fact]
        public void AFolderGetsLicenseMdbInIt()
        {
            // The folder already exists, so Connect puts License.mdb inside it and creates the
            // file there.
            Directory.CreateDirectory(Path.Combine(_folder, "Data"));
            AccessDatabase database = Connect("Data", true);
            Assert.Equal(Path.Combine(_folder, "Data", "License.mdb"), database.DatabasePath);
            Assert.True(File.Exists(database.DatabasePath));
        }

        [Fact]
        public void RerunOnTheConfiguredDatabaseKeepsItsData()
        {
            AccessDatabase database = Connect("License.mdb", true);
            database.Install(null, OnProgress);
            Execute(database.DatabasePath, "INSERT INTO Customer (LastName) VALUES ('Smith')");
            Configuration config = OpenTrackerConfiguration();
            database.WriteAppSettings(config);

            // as MainForm loads the configured database and connects to the one chosen again
            string connectionString = config.AppSettings.Settings["ConnectionString"].Value;
            AccessDatabase existing = new AccessDatabase(new ConnectionParameters(connectionString));
            AccessDatabase again = Connect("License.mdb", true);
            Assert.True(again.IsSame(existing));
            // A database that already holds data is not empty, so the second Install must not add
            // sample data again: there are still 6 products, and the customer added by hand is
            // still there.
            Assert.False(again.IsEmpty);
            again.Install(null, OnProgress);
            Assert.Equal(6, Count(again.DatabasePath, "Product"));
            Assert.Equal(1, Count(again.DatabasePath, "Customer"));
        }

        [Fact]
        public void Schema200DatabaseIsUpgradedInPlaceTo620()
        {
            string path = MakeSchema200Database("Old.mdb");
            // Connect opens the existing file and creates nothing; it reads schema 2.0.0, which
            // needs an upgrade, and the seeded rows make it non-empty.
            AccessDatabase database = Connect("Old.mdb", true);
            Assert.Equal("2.0.0", database.Schema);
            Assert.True(database.RequiresUpgrade);
            Assert.False(database.IsEmpty);

            database.Install(null, OnProgress);
            // After the upgrade the System row holds both the new schema and a SchemaKind value
            // that the 2.0.0 table never had.
            Assert.Equal(new object[] { "6.2.0" }, Values(path, "SELECT * FROM [System]", "Schema"));
            Assert.Equal(new object[] { "LicenseTracker" }, Values(path, "SELECT * FROM [System]", "SchemaKind"));
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License.schema");
            // Each table's sorted column list must match the template's, so a missing, extra or
            // renamed column in any upgrade step fails here and names its table.
            foreach (string table in Tables)
            {
                Assert.Equal(Columns(template, table), Columns(path, table));
            }
            // the product's password went into its license parameters, the unlimited -1 became NULL
            string parameters = (string)Values(path, "SELECT * FROM Product", "LicenseParameters").Single();
            Assert.Contains("<ProductPassword>SECRET</ProductPassword>", parameters);
            Assert.Equal(DBNull.Value, Values(path, "SELECT * FROM LicenseKey", "MaxAuthentications").Single());
            // The upgrade adds no sample data; the single seeded product is the only one.
            Assert.Equal(1, Count(path, "Product"));

            // the bar is full at the last step
            Assert.True(_progress.Count > 20);
            // Every callback must keep currentValue within maxValue, and there must be more than
            // 20 of them.
            Assert.All(_progress, p => Assert.True(p[1] <= p[0]));
            Assert.Equal(_progress.Last()[0], _progress.Last()[1]);
        }

        [Fact]
        public void TheTrackerStartUpgradesAnOlderDatabaseThenOpensIt()
        {
            string path = MakeSchema200Database("Old.mdb");
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path;
            // The tracker refuses to open a database on an older schema, so UpgradeDatabase must
            // run first.
            Assert.Throws<InvalidDataException>(() => Infralution.LicenseTracker.LicenseDatabase.Open(connectionString, "#{0:MM/dd/yyyy HH:mm:ss}#", "%", 255));
            // UpgradeDatabase returns true when it upgraded the database and false when the
            // database is already current, as the second call shows.
            Assert.True(Infralution.LicenseTracker.Program.UpgradeDatabase(connectionString, OnProgress));
            Assert.Equal(new object[] { "6.2.0" }, Values(path, "SELECT * FROM [System]", "Schema"));
            Assert.False(Infralution.LicenseTracker.Program.UpgradeDatabase(connectionString, OnProgress));
            Infralution.LicenseTracker.LicenseDatabase.Open(connectionString, "#{0:MM/dd/yyyy HH:mm:ss}#", "%", 255);
            try
            {
                // Reads the seeded customer through the tracker's own recordset, which proves the
                // upgraded file opens and its data survived.
                Assert.Equal("Smith", new Infralution.LicenseTracker.CustomerRecordset()[0]["LastName"]);
            }
            finally
            {
                // LicenseDatabase is opened and closed through static calls, so closing in finally
                // frees the file for Dispose even when the check fails.
                Infralution.LicenseTracker.LicenseDatabase.Close();
            }
        }

        [Fact]
        public void DataOfTheConfiguredDatabaseIsCopiedIntoANewOne()
        {
            AccessDatabase existing = Connect("Existing.mdb", true);
            existing.Install(null, OnProgress);
            // Seeds at least one row into each table the copy covers, including a category link on
            // product 5 and a decimal price, so both lookups and typed values can be checked after
            // the copy.
            Execute(existing.DatabasePath,
                "INSERT INTO Category (Name) VALUES ('Tools')",
                "UPDATE Product SET Category1_ID = 1 WHERE ID = 5",
                "INSERT INTO Customer (LastName) VALUES ('Smith')",
                "INSERT INTO Sale ([Date], Customer_ID, Product_ID, Distributor_ID, Price) VALUES (#03/04/2020 12:00:00#, 1, 2, 1, 450)",
                "INSERT INTO LicenseKey (Product_ID, Distributor_ID, [Key], SerialNo) VALUES (1, 1, 'KEY-1', 10001)",
                "INSERT INTO LicenseKeySale (LicenseKey_ID, Sale_ID) VALUES (1, 1)",
                "INSERT INTO Authentication (LicenseKey_ID, Computer, IPAddress, FirstDate, LastDate) VALUES (1, 'PC', '127.0.0.1', #03/05/2020#, #03/06/2020#)",
                "INSERT INTO IpnServer (URL, Distributor_ID) VALUES ('http://localhost/ipn', 1)");

            AccessDatabase database = Connect("New.mdb", true);
            Assert.True(database.IsEmpty);
            Assert.False(database.IsSame(existing));
            // The source is checked without create, as the wizard checks the configured database
            // before copying from it.
            Assert.True(existing.CheckConnection(false, "{0} {1}"));
            // Because the new database is empty and is not the source, Install copies the source's
            // data in place of sample data.
            database.Install(existing, OnProgress);

            foreach (string table in Tables)
            {
                // The table name is joined to each count so that a failing comparison shows which
                // table's row count differed.
                Assert.Equal(table + Count(existing.DatabasePath, table), table + Count(database.DatabasePath, table));
            }
            // The same Parent_ID sequence in ID order shows that the product hierarchy, and the
            // IDs it refers to, survive the copy.
            Assert.Equal(Values(existing.DatabasePath, "SELECT * FROM Product ORDER BY ID", "Parent_ID"),
                         Values(database.DatabasePath, "SELECT * FROM Product ORDER BY ID", "Parent_ID"));
            // The price comes back as the decimal 450, so the column type kept its precision
            // through the copy.
            Assert.Equal(new object[] { 450m }, Values(database.DatabasePath, "SELECT * FROM Sale", "Price"));
            Assert.Equal(new object[] { 1 }, Values(database.DatabasePath, "SELECT * FROM Product WHERE ID = 5", "Category1_ID"));
        }

        [Fact]
        public void AnOlderSourceIsUpgradedBeforeItsDataIsCopied()
        {
            string source = MakeSchema200Database("Old.mdb");
            // create is false, so the 2.0.0 file is opened as it is and used only as the source.
            AccessDatabase existing = Connect("Old.mdb", false);
            AccessDatabase database = Connect("New.mdb", true);
            // Install upgrades the source file itself before copying, which is why the source's
            // System row reads 6.2.0 afterwards. The new database gets only the source's rows, not
            // sample data.
            database.Install(existing, OnProgress);
            Assert.Equal(new object[] { "6.2.0" }, Values(source, "SELECT * FROM [System]", "Schema"));
            Assert.Equal(new object[] { "Old Product" }, Values(database.DatabasePath, "SELECT * FROM Product", "Name"));
            Assert.Equal(new object[] { "OLD-KEY" }, Values(database.DatabasePath, "SELECT * FROM LicenseKey", "Key"));
            Assert.Equal(1, Count(database.DatabasePath, "Sale"));
        }

        /// <summary>
        /// Connect as the wizard does to a database that cannot be reached: the program's own
        /// message is shown (and closed here), and the wizard stays on its page
        /// </summary>
        private static string ConnectionFailure(Database database)
        {
            string title = null;
            // CheckConnection shows the program's message modally and blocks. A Windows Forms
            // timer still ticks inside that modal message loop, so it can find the message and
            // close it, letting CheckConnection return. If no form is ever shown, the timer never
            // ticks and the title stays null.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Visible)
                    {
                        // The timer is disposed before the form is closed, so it acts only once
                        // and leaves later tests alone.
                        timer.Dispose();
                        title = form.Text;
                        form.Close();
                        return;
                    }
                }
            };
            timer.Start();
            Assert.False(database.CheckConnection(true, "{0} {1}"));
            return title;
        }

        [Fact]
        public void ADatabaseThatCannotBeReachedIsReported()
        {
            SqlDatabase server = new SqlDatabase();
            // An empty server name with integrated security gives a connection that cannot be
            // opened, which takes the failure path.
            server.ServerName = "";
            server.DatabaseName = SqlDatabase.DefaultDatabaseName;
            server.IntegratedSecurity = true;
            Assert.Equal("Database Connection Error", ConnectionFailure(server));
        }

        /// <summary>
        /// Reads the schema version as CheckConnection and Install do
        /// </summary>
        private class SchemaReader : AccessDatabase
        {
            public string ReadSchemaVersion()
            {
                OpenConnection();
                try
                {
                    return GetSchemaVersion();
                }
                finally
                {
                    // The connection is closed in finally because both test cases expect
                    // GetSchemaVersion to throw, and the file must still be released for Dispose.
                    CloseConnection();
                }
            }
        }

        /// <summary>
        /// Each case changes one field away from what is accepted: an older version with the right
        /// kind, then the current version with another kind. Each must be refused with its own
        /// message.
        /// </summary>
        [Theory]
        [InlineData("1.0.0", "LicenseTracker", "Invalid Schema Version: 1.0.0")]
        [InlineData("6.2.0", "Authentication", "Invalid Schema Kind: Authentication")]
        public void AnotherSchemaIsRefused(string schema, string schemaKind, string message)
        {
            SchemaReader database = new SchemaReader();
            database.DatabasePath = Path.Combine(_folder, "Other.mdb");
            File.WriteAllBytes(database.DatabasePath, new byte[0]);
            Execute(database.DatabasePath, "CREATE TABLE [System] ([Schema] NVARCHAR(50), SchemaKind NVARCHAR(50))");
            Connection connection = Open(database.DatabasePath);
            Command insert = new CommandClass();
            insert.ActiveConnection = connection;
            // The ? placeholders are bound by position from the values array on the Execute call,
            // so the test strings go in as parameters and not as SQL text.
            insert.CommandText = "INSERT INTO [System] ([Schema], SchemaKind) VALUES (?, ?)";
            object recordsAffected;
            object values = new object[] { schema, schemaKind };
            insert.Execute(out recordsAffected, ref values, 0);
            connection.Close();
            ApplicationException e = Assert.Throws<ApplicationException>(() => database.ReadSchemaVersion());
            Assert.Equal(message, e.Message);
        }
    }
}
