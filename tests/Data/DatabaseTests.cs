/*
 * Runs the server Database class against a new Jet file for each test. The tests cover schema
 * install and upgrade, rejection of foreign or mismatched files, the configuration-key exchange,
 * XML configuration, lookups, case-insensitive text, sales, license-key creation, and the export
 * and import of authentications. Install writes an empty file, installs a schema through one
 * Database, disposes it and returns a second Database opened on the same file. Configure wraps
 * element strings in a Configure root, so the XML constants can be joined. Dispose deletes the
 * file after each test.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Xml;
using Infralution.Licensing;
using Infralution.Licensing.Data;
using Xunit;

namespace Infralution.Tests.Data
{
    /// <summary>
    /// The jobs of the server data library on a Jet database (the SQLite stand-in), as a server calls them
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A new GUID makes the name unique to each test instance, so tests never share a file.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "ils-data-" + Guid.NewGuid().ToString("N") + ".mdb");

        private string ConnectionString
        {
            // Every Database in a test opens the same temp file through this string.
            get { return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _path; }
        }

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so cleanup also succeeds when a test
            // never created one.
            File.Delete(_path);
        }

        private Database Install(SchemaKind kind)
        {
            // Truncating to zero bytes first means a database left from an earlier install in the
            // same test is not reused.
            File.WriteAllBytes(_path, new byte[0]);
            // The installing instance uses the three-argument constructor and is disposed first.
            // The returned instance uses the two-argument form, which OpeningRejects… shows
            // rejects files without a valid schema.
            using (Database database = new Database(ConnectionString, false, false))
            {
                database.InstallSchema(kind);
            }
            return new Database(ConnectionString, false);
        }

        private static void Configure(Database database, string elements)
        {
            // The root element lets a test pass several sibling elements, such as Distributor +
            // Products, as one document.
            database.Configure(XmlReader.Create(new StringReader("<Configure>" + elements + "</Configure>")));
        }

        private static void Execute(Database database, string sql)
        {
            using (DbCommand cmd = database.Connection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ID 1 is the Distributor_ID that the sale test and other tests refer to.
        /// </summary>
        private const string Distributor = "<Distributor><ID>1</ID><Name>PayPal</Name></Distributor>";

        /// <summary>
        /// Product 10 is a base with item number W-1, cost 19.95, an email template and
        /// ImportAsUpgrade. Product 11 is its variant through Parent_ID 10 and has only an item
        /// number of its own, so lookups can show settings inherited from the base.
        /// </summary>
        private const string Products = "<Product><ID>10</ID><Name>Widget</Name><LicenseType>None</LicenseType><IpnItemNumber>W-1</IpnItemNumber>" +
            "<IpnCostPerUnit>19.95</IpnCostPerUnit><IpnEmailTemplate>Keys.htm</IpnEmailTemplate><ImportAsUpgrade>true</ImportAsUpgrade></Product>" +
            "<Product><ID>11</ID><Name>Widget Pro</Name><LicenseType>None</LicenseType><Parent_ID>10</Parent_ID><IpnItemNumber>W-2</IpnItemNumber></Product>";

        [Theory]
        [InlineData(SchemaKind.IPN, "Sale")]
        [InlineData(SchemaKind.Authentication, "Authentication")]
        public void InstallSchemaCreatesTheServerDatabaseOfTheKind(SchemaKind kind, string table)
        {
            using (Database database = Install(kind))
            {
                Assert.Equal(kind, database.SchemaKind);
                Assert.Single(database.Connection.GetSchema("tables").Select("TABLE_NAME = '" + table + "'"));
                // Installing the same kind again is accepted, while installing the other kind on
                // top throws InvalidDataException.
                database.InstallSchema(kind);
                Assert.Throws<InvalidDataException>(() => database.InstallSchema(kind == SchemaKind.IPN ? SchemaKind.Authentication : SchemaKind.IPN));

                // back to the 5.5.0 layout: the upgrade adds the columns again
                foreach (string column in new[] { "Product.KeyNumFloatingLicenses", "Product.KeyBlockTerminalServices", "Product.KeyDetectClonedComputers",
                    "LicenseKey.NumFloatingLicenses", "LicenseKey.BlockTerminalServices", "LicenseKey.DetectClonedComputers" })
                {
                    // Replace turns "Product.KeyNumFloatingLicenses" into "ALTER TABLE Product
                    // DROP COLUMN KeyNumFloatingLicenses".
                    Execute(database, "ALTER TABLE " + column.Replace(".", " DROP COLUMN "));
                }
                if (kind == SchemaKind.IPN)
                {
                    // The APICredentials column is dropped only for the IPN kind.
                    Execute(database, "ALTER TABLE IpnServer DROP COLUMN APICredentials");
                }
                // Marking the file with the older schema value makes the next InstallSchema run
                // the upgrade on a current install.
                Execute(database, "UPDATE [System] SET [Schema] = '5.5.0'");
                database.InstallSchema(kind);
            }
            // After the upgrade, a reopened file accepts a new key; the product's first key is
            // looked up as serial 10001, and its NumFloatingLicenses reads back null.
            using (Database database = new Database(ConnectionString, false))
            {
                Configure(database, Distributor + Products);
                database.GetProduct(10).CreateLicenseKey(1);
                Assert.Null(database.GetLicenseKey(10, 10001).NumFloatingLicenses);
            }
        }

        [Fact]
        public void OpeningRejectsADatabaseNotOfTheSuiteOrOfAnotherVersion()
        {
            // An empty file that was never installed fails to open with the "not an ILS database"
            // message.
            File.WriteAllBytes(_path, new byte[0]);
            Exception unknown = Assert.Throws<InvalidDataException>(() => new Database(ConnectionString, false));
            Assert.Contains("not an ILS database", unknown.Message);
            using (Database database = Install(SchemaKind.IPN))
            {
                // Any Schema value other than the installed one makes the next open fail with the
                // version message.
                Execute(database, "UPDATE [System] SET [Schema] = '6.0.0'");
            }
            Exception version = Assert.Throws<InvalidDataException>(() => new Database(ConnectionString, false));
            Assert.Contains("Invalid server database version", version.Message);
        }

        [Fact]
        public void ConfigurationKeysAreExchangedOnceUntilReset()
        {
            // Two different tracker keys, each written from a new RSA provider.
            string trackerKey = LicenseUtilities.WriteConfigurationKey(LicenseUtilities.CreateRSACryptoServiceProvider(), false);
            string otherKey = LicenseUtilities.WriteConfigurationKey(LicenseUtilities.CreateRSACryptoServiceProvider(), false);
            string serverKey;
            using (Database database = Install(SchemaKind.Authentication))
            {
                serverKey = database.ExchangeConfigurationKeys(trackerKey);
                // Repeating the exchange with the same tracker key returns the same server key,
                // while a different key is refused with InvalidOperationException.
                Assert.Equal(serverKey, database.ExchangeConfigurationKeys(trackerKey));
                Assert.Throws<InvalidOperationException>(() => database.ExchangeConfigurationKeys(otherKey));
            }
            using (Database database = new Database(ConnectionString, false))
            {
                // The exchanged keys are stored in the file: after reopening, ServerRsa and
                // LicenseTrackerRsa write back to the same strings.
                Assert.Equal(serverKey, LicenseUtilities.WriteConfigurationKey(database.ServerRsa, false));
                Assert.Equal(trackerKey, LicenseUtilities.WriteConfigurationKey(database.LicenseTrackerRsa, false));
                database.ResetConfigurationKeys();
                // After ResetConfigurationKeys, a different tracker key is accepted and a new
                // server key is returned.
                Assert.NotEqual(serverKey, database.ExchangeConfigurationKeys(otherKey));
            }
        }

        [Fact]
        public void ConfigureStoresDistributorsIpnServerAndProductsAndDropsTheRest()
        {
            using (Database database = Install(SchemaKind.IPN))
            {
                // SmtpPort and VerifyPost arrive as element text. Product 12 sits inside an
                // unknown element and is not stored.
                Configure(database, Distributor + "<IpnServer><URL>http://localhost/ipn</URL><Distributor_ID>1</Distributor_ID><SmtpPort>587</SmtpPort>" +
                    "<VerifyPost>False</VerifyPost></IpnServer><Unknown><Product><ID>12</ID></Product></Unknown>" + Products);
                Assert.Equal(587, database.GetIpnServer().SmtpPort);
                Assert.False(database.GetIpnServer().VerifyPost);
                Assert.Equal("PayPal", database.GetDistributor(1).Name);
                Assert.True(database.GetProduct(10).ImportAsUpgrade);
                Assert.Null(database.GetProduct(12));

                // A second Configure replaces the whole product set: product 10 is renamed and
                // product 11, now absent, is gone.
                Configure(database, Distributor + "<Product><ID>10</ID><Name>Widget 2</Name><LicenseType>None</LicenseType></Product>");
                Assert.Equal("Widget 2", database.GetProduct(10).Name);
                Assert.Null(database.GetProduct(11));
            }
        }

        [Fact]
        public void LookUpsFindProductsDistributorsAndInheritedSettings()
        {
            using (Database database = Install(SchemaKind.IPN))
            {
                Configure(database, Distributor + Products);
                // Variant 11 has no email template of its own, so GetIpnEmailTemplate returns the
                // base's "Keys.htm".
                Product variant = database.GetProductByIpnItemNumber("W-2");
                Assert.Equal("Widget Pro", variant.Name);
                Assert.Equal(10, variant.BaseProduct.ID);
                Assert.Equal("Keys.htm", variant.GetIpnEmailTemplate());
                Assert.Equal(11, Assert.Single(database.GetProduct(10).GetVariants()).ID);
                // Cost 19.95 finds only product 10; the variant, which has no cost, is not
                // returned.
                Assert.Equal(10, Assert.Single(database.GetProductsByPrice(19.95m)).ID);
                Assert.Equal(10, database.GetProductByName("Widget").ID);
                Assert.Equal(1, database.GetDistributorByName("PayPal").ID);
                Assert.Null(database.GetProductByName("Gadget"));
            }
        }

        [Fact]
        public void TextComparesWithoutRegardToCaseAsInJet()
        {
            using (Database database = Install(SchemaKind.IPN))
            {
                Configure(database, Distributor + Products);
                new Customer(database) { LastName = "Müller", Email = "Mueller@Example.org" }.Insert();
                // Stored text is matched without regard to case, both through lookups and through
                // raw SQL: "MÜLLER" with = and 'mÜ%' with LIKE both match "Müller", so the update
                // runs and the later lookup by the old email finds nothing.
                Assert.Equal(10, database.GetProductByName("wIDGET").ID);
                Assert.Equal("Müller", database.GetCustomerByEmail("mueller@example.ORG").LastName);
                Execute(database, "UPDATE Customer SET Email = 'x' WHERE LastName = 'MÜLLER' AND LastName LIKE 'mÜ%'");
                Assert.Null(database.GetCustomerByEmail("mueller@example.org"));
            }
        }

        [Fact]
        public void ASaleIsRecordedWithItsCustomerAndLicenseKeysAndExported()
        {
            using (Database database = Install(SchemaKind.IPN))
            {
                Configure(database, Distributor + Products);
                Product product = database.GetProductByIpnItemNumber("W-1");
                Customer customer = new Customer(database) { LastName = "Smith", Email = "smith@example.org" };
                customer.Insert();
                Sale sale = new Sale(database) { Product_ID = product.ID, Distributor_ID = 1, Customer_ID = customer.ID,
                    Date = new DateTime(2024, 3, 5, 10, 30, 0), Reference = "TX-1", Quantity = 2, Price = 39.90m };
                sale.Insert();
                // Keys created together get consecutive serial numbers, as checked below.
                LicenseKey[] keys = product.CreateLicenseKeys(1, 2);
                sale.AddLicenseKeys(keys);

                Assert.True(database.SaleWithReferenceExists("TX-1"));
                Assert.Equal(39.90m, database.GetLatestSaleByReference("TX-1").Price);
                Assert.Equal(new[] { keys[0].ID, keys[1].ID }, Array.ConvertAll(sale.GetLicenseKeys(), k => k.ID));
                Assert.Equal(keys[0].SerialNo + 1, keys[1].SerialNo);
                // Sales are selected by day: a sale at 10:30 counts for midnight of its own day
                // and not for the next day.
                Assert.Equal(1, database.GetSaleReaderCount(new DateTime(2024, 3, 5)));
                Assert.Equal(0, database.GetSaleReaderCount(new DateTime(2024, 3, 6)));
                using (DbDataReader reader = database.OpenSaleReader(new DateTime(2024, 3, 5)))
                {
                    Assert.True(reader.Read());
                    Sale read = new Sale(database, reader);
                    Assert.Equal(sale.Date, read.Date);
                    // Quantity reads back as a short.
                    Assert.Equal((short)2, read.Quantity);
                }
                // Removing one key leaves the other one linked to the sale.
                sale.RemoveLicenseKey(keys[0]);
                Assert.Single(sale.GetLicenseKeys());
            }
        }

        [Theory]
        [InlineData(SchemaKind.IPN, false)]
        [InlineData(SchemaKind.Authentication, true)]
        public void LicenseKeysAreMadeWithTheProductParametersAndWrapAtTheLastSerialNo(SchemaKind kind, bool authenticated)
        {
            // Both parameter kinds share ProductName, ProductPassword and ShortSerialNo; their
            // serialized text goes into the Product element, so the database creates its keys with
            // them.
            EncryptedLicenseParameters parameters = authenticated ? new AuthenticatedLicenseParameters() : new EncryptedLicenseParameters();
            parameters.ProductName = "Widget";
            parameters.ProductPassword = "password";
            parameters.ShortSerialNo = true;
            string text = authenticated ? ((AuthenticatedLicenseParameters)parameters).WriteToString(true, true) : parameters.WriteToString(true);
            using (Database database = Install(kind))
            {
                Configure(database, Distributor + "<Product><ID>20</ID><Name>Widget</Name><LicenseType>" +
                    (authenticated ? "AuthenticatedLicense" : "EncryptedLicense") + "</LicenseType>" + text +
                    "<ExpiryDays>30</ExpiryDays><SetExpiryDateOnAuthentication>true</SetExpiryDateOnAuthentication></Product>");
                Product product = database.GetProduct(20);
                // With short serial numbers and 65534 as the last serial, the next three keys are
                // 65535 and then wrap to 1 and 2, skipping 0.
                product.SetLastSerialNo(ushort.MaxValue - 1);
                LicenseKey[] keys = product.CreateLicenseKeys(1, "Pro", null, 3);
                Assert.Equal(new[] { (int)ushort.MaxValue, 1, 2 }, Array.ConvertAll(keys, k => k.SerialNo));
                foreach (LicenseKey key in keys)
                {
                    // Each stored key validates against the same parameters and carries its own
                    // serial number and the product info "Pro".
                    EncryptedLicense license = new EncryptedLicenseProvider().ValidateLicenseKey(parameters, database.GetLicenseKey(20, key.SerialNo).Key);
                    Assert.Equal(key.SerialNo, license.SerialNo);
                    Assert.Equal("Pro", license.ProductInfo);
                    // the expiry starts at authentication, so the key keeps the days
                    Assert.Equal(30, database.GetLicenseKey(20, key.SerialNo).ExpiryDays);
                }
            }
        }

        [Fact]
        public void CustomersWithTheSameEmailAreBothStoredAndTheFirstIsFound()
        {
            using (Database database = Install(SchemaKind.IPN))
            {
                Customer first = new Customer(database) { LastName = "Smith", Email = "smith@example.org" };
                first.Insert();
                Customer second = new Customer(database) { LastName = "Jones", Email = "smith@example.org" };
                second.Insert();
                // Email is not unique: both inserts succeed, and the lookup returns the customer
                // inserted first.
                Assert.NotEqual(first.ID, second.ID);
                Assert.Equal(first.ID, database.GetCustomerByEmail("smith@example.org").ID);
            }
        }

        private static LicenseKey AuthenticatedKey(Database database, params string[] computers)
        {
            // Configures product 10, creates one key and adds one Authentication row per computer,
            // each with a count of 1.
            Configure(database, Distributor + Products);
            LicenseKey key = database.GetProduct(10).CreateLicenseKey(1);
            foreach (string computer in computers)
            {
                new Authentication(database) { LicenseKey_ID = key.ID, Computer = computer, IPAddress = "127.0.0.1",
                    FirstDate = DateTime.UtcNow, LastDate = DateTime.UtcNow, AuthenticationCount = 1 }.Insert();
            }
            return key;
        }

        [Fact]
        public void AuthenticationsAreCheckedCountedAndDeactivated()
        {
            using (Database database = Install(SchemaKind.Authentication))
            {
                LicenseKey key = AuthenticatedKey(database, "PC-1", "PC-2");
                Assert.Equal(2, key.ActiveAuthenticationCount());
                // The check finds PC-1. For the unknown PC-3 it returns false, and the stored
                // RevokedAuthenticationCount of the key rises to 1.
                Assert.True(key.CheckAuthenticated("PC-1", true));
                Assert.False(key.CheckAuthenticated("PC-3", true));
                Assert.Equal(1, database.GetLicenseKey(10, key.SerialNo).RevokedAuthenticationCount);

                // With an expiry one day in the past, the check with true fails while the check
                // with false still passes.
                key.ExpiryDate = DateTime.UtcNow.AddDays(-1);
                Assert.False(key.CheckAuthenticated("PC-1", true));
                Assert.True(key.CheckAuthenticated("PC-1", false));

                // Deactivate moves both authentications to deactivated. A later check for PC-2
                // then fails and raises that authentication's RevokedCount to 1.
                key.Deactivate();
                Assert.Equal(0, key.ActiveAuthenticationCount());
                Assert.Equal(2, key.DeactivatedAuthenticationCount());
                Assert.False(key.CheckAuthenticated("PC-2", false));
                Assert.Equal(1, key.GetAuthentication("PC-2").RevokedCount);
            }
        }

        [Fact]
        public void AuthenticationRecordsAreExportedWithTheirOwnIDsAndImported()
        {
            StringWriter xml = new StringWriter();
            using (Database database = Install(SchemaKind.Authentication))
            {
                LicenseKey key = AuthenticatedKey(database, "PC-1", "PC-2");
                // Sets a fixed ChangedDate so that the export reader selects this key's rows by
                // that day.
                key.ChangedDate = new DateTime(2024, 3, 5);
                key.Update();
                LicenseKey loaded = database.GetLicenseKey(10, key.SerialNo);
                // The second update goes through a reloaded copy and sets Comments, which the
                // import must carry over. The count of 2 shows that the rows are still selected by
                // that day.
                loaded.Comments = "checked";
                loaded.Update();
                Assert.Equal(2, database.GetLicenseKeyAuthenticationReaderCount(new DateTime(2024, 3, 5)));

                using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                using (DbDataReader reader = database.OpenLicenseKeyAuthenticationReader(new DateTime(2024, 3, 5)))
                {
                    // Each row joins the key with one authentication, so both can be built from
                    // the same reader. The key is written once, before the first authentication,
                    // which the import below relies on.
                    int row = 0;
                    while (reader.Read())
                    {
                        Assert.Equal(key.ID, new LicenseKey(database, reader).ID);
                        Authentication authentication = new Authentication(database, reader);
                        // Exported authentications keep their source IDs.
                        Assert.Equal(key.GetAuthentication(authentication.Computer).ID, authentication.ID);
                        if (row++ == 0)
                        {
                            new LicenseKey(database, reader).WriteXml(writer);
                        }
                        authentication.WriteXml(writer);
                    }
                    Assert.Equal(2, row);
                }
            }
            // Deleting the file means Install builds an empty database to import into.
            File.Delete(_path);
            using (Database database = Install(SchemaKind.Authentication))
            {
                Configure(database, Distributor + Products);
                XmlReader reader = XmlReader.Create(new StringReader(xml.ToString()), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
                // The first element is the key; the loop then reads authentications until the
                // content is no longer an element.
                reader.MoveToContent();
                LicenseKey key = new LicenseKey(database, reader);
                key.Insert();
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    Authentication authentication = new Authentication(database, reader);
                    // Each imported authentication is linked to the key just inserted into this
                    // database.
                    authentication.LicenseKey_ID = key.ID;
                    authentication.Insert();
                }
                Assert.Equal(2, key.ActiveAuthenticationCount());
                Assert.Equal("checked", database.GetLicenseKey(10, key.SerialNo).Comments);
            }
        }
    }
}
