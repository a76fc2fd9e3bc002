/*
 * Tests the tracker's authentication import, export, limits and server configuration against an
 * authentication server that runs on a free loopback port. The constructor finds that port, builds
 * parameters for one product that allow one authentication per key, and stores the product with a
 * generated key of serial 7. It then writes the server settings file from that product's
 * parameters and starts the server on those settings. The static provider parameters are set last,
 * so client calls reach the same server. Each test authenticates keys over the network, then
 * checks what the tracker's records and the server report.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Infralution.Licensing;
using Infralution.Licensing.CustomGenerator;
using Infralution.LicenseTracker;
using Infralution.Tests.TrackerDialogs;
using Xunit;
using LicensingData = Infralution.Licensing.Data;

namespace Infralution.Tests.TrackerAuthentication
{
    /// <summary>
    /// The tracker's authentication jobs, through its Product and LicenseKey records, against the
    /// authentication server stand-in started on 127.0.0.1 with the settings the tracker writes
    /// </summary>
    public class TrackerAuthenticationTests : TrackerDatabase
    {
        /// <summary>
        /// The per-instance folder holds the settings file, the server's database and any test
        /// files, and Dispose deletes all of it.
        /// </summary>
        private string _folder = Path.Combine(Path.GetTempPath(), "TrackerAuthentication" + Guid.NewGuid().ToString("N"));
        private string _settingsFile;
        private global::AuthenticationServer.Server _server;
        private AuthenticatedLicenseParameters _parameters;
        private AuthenticatedLicenseProvider _provider = new AuthenticatedLicenseProvider();
        private Product _product;
        private LicenseKey _key;

        public TrackerAuthenticationTests()
        {
            Directory.CreateDirectory(_folder);
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once so the server can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _parameters = NewParameters(port);
            _product = NewProduct(_parameters);
            _key = NewKey(_product, 7);
            // Authentication > Configure: the settings file gets the parameters of each authenticated product
            _settingsFile = Path.Combine(_folder, "AuthenticationServer.xml");
            ((AuthenticatedLicenseParameters)_product.GetLicenseParameters()).ConfigureServerSettings(_settingsFile);
            // The server is given its database path and the settings file that was just written.
            _server = new global::AuthenticationServer.Server(Path.Combine(_folder, "Authentication.mdb"), _settingsFile);
            _server.Start(port);
            // This is a static value, so it applies to provider calls made without explicit
            // parameters.
            AuthenticatedLicenseProvider.Parameters = _parameters;
        }

        public override void Dispose()
        {
            // The server is disposed before its folder is deleted.
            _server.Dispose();
            Directory.Delete(_folder, true);
            base.Dispose();
        }

        /// <summary>
        /// Parameters of a product served on the given port, with new keys
        /// </summary>
        private static AuthenticatedLicenseParameters NewParameters(int port)
        {
            AuthenticatedLicenseParameters parameters = new AuthenticatedLicenseParameters();
            parameters.ProductName = "Authenticated Product";
            parameters.ProductPassword = "TEST";
            parameters.AuthenticationPassword = "AUTHENTICATEME";
            // The URL carries the chosen port, so every client built from these parameters talks
            // to this server.
            parameters.AuthenticationServerURL = string.Format("http://localhost:{0}/AuthenticationService.asmx", port);
            // With a limit of 1, a second computer on the same key is refused; several tests count
            // on that.
            parameters.MaxAuthentications = 1;
            return parameters;
        }

        private static Product NewProduct(AuthenticatedLicenseParameters parameters)
        {
            // The license type and the serialized parameters are stored on the product row, and
            // the product is then read back so the returned object carries them.
            int id = NewRow("Product", parameters.ProductName);
            LicenseDatabase.VirtualConnection.Execute("UPDATE Product SET LicenseType = ?, LicenseParameters = ? WHERE ID = ?",
                (int)LicenseType.AuthenticatedLicense, parameters.WriteToString(true, true), id);
            return Product.GetProduct(id);
        }

        private LicenseKey NewKey(Product product, int serialNo)
        {
            string key = _provider.GenerateKey((AuthenticatedLicenseParameters)product.GetLicenseParameters(), null, serialNo);
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO LicenseKey (Product_ID, SerialNo, [Key]) VALUES (?, ?, ?)",
                product.ID, serialNo, key);
            // @@IDENTITY returns the ID of the row just inserted on this connection, which is the
            // new key.
            return LicenseKey.GetLicenseKey(Convert.ToInt32(LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT @@IDENTITY")));
        }

        private AuthenticatedLicense Authenticate(string computer)
        {
            return _provider.AuthenticateKeyOnComputer(_key.Key, computer);
        }

        private string Computers()
        {
            string computers = "";
            // Each computer is followed by ";", so one authentication gives "FIRST;" and none
            // gives "".
            foreach (Authentication authentication in new AuthenticationRecordset(_key))
            {
                computers += authentication.Computer + ";";
            }
            return computers;
        }

        [Fact]
        public void ImportedAuthenticationsAppearUnderTheirKey()
        {
            Authenticate("FIRST");
            _product.ImportAuthenticationData(null, false);
            Assert.Equal("FIRST;", Computers());
            // The import brings in FIRST and marks the key as having one new authentication.
            Assert.Equal(1, Count("LicenseKey", "NewAuthenticationCount = ?", 1));
            // a second import takes the changes since the first, and they replace what it brought
            Assert.Throws<AuthenticationsExceededException>(() => Authenticate("SECOND"));
            _product.ImportAuthenticationData(null, false);
            Assert.Equal("FIRST;", Computers());
            Assert.Equal(1, Count("LicenseKey", "FailedAuthenticationCount = ?", 1));
        }

        [Fact]
        public void ASecondImportAsksOnlyForTheKeysChangedSinceTheFirst()
        {
            Authenticate("FIRST");
            // the server's dates reach the tracker to the second: the other key changes a second later
            Thread.Sleep(1100);
            Assert.NotNull(_provider.AuthenticateKeyOnComputer(NewKey(_product, 8).Key, "OTHER"));
            _product.ImportAuthenticationData(null, false);
            Assert.Equal("FIRST;", Computers());
            // the first key has not changed on the server since, so its authentication removed here stays removed
            Authentication.Delete(_key);
            _product.ImportAuthenticationData(null, false);
            Assert.Equal("", Computers());
        }

        [Fact]
        public void ExportedAuthenticationsReplaceThoseOfTheServer()
        {
            Authenticate("FIRST");
            // LOCAL is signed locally and recorded, and FIRST is removed locally, so the tracker
            // now holds only LOCAL.
            _product.AddLocalAuthentication(_key.Key, _provider.SignLicense(_parameters, _key.Key, "LOCAL"));
            Authentication.Delete(_key, "FIRST");
            // the export adds to the server a key that it does not hold, with no authentication
            NewKey(_product, 8);
            _product.ExportAuthenticationData(null);
            // Exporting a second time must give the same result as exporting once.
            _product.ExportAuthenticationData(null);
            Assert.NotNull(Authenticate("LOCAL"));
            // The server now holds LOCAL in the key's single slot, so LOCAL is accepted again and
            // FIRST is refused.
            Assert.Throws<AuthenticationsExceededException>(() => Authenticate("FIRST"));
        }

        [Fact]
        public void ALicenseRequestFileIsAuthenticatedByHand()
        {
            string file = Path.Combine(_folder, "request.lic");
            // The license is written without a signature, the way a request from a remote computer
            // would come in.
            _provider.WriteLicense(file, new AuthenticatedLicense(_parameters.ProductName, _key.Key, "REMOTE"));
            AuthenticatedLicense request = _provider.ReadLicense(file);
            Assert.False(request.Signed);
            // The request's product name leads back to the tracker's product.
            Assert.Equal(_product.ID, Product.GetProductByName(request.ProductName).ID);
            AuthenticatedLicense license = _provider.AuthenticateKeyOnComputer(request.LicenseKey, request.ComputerID);
            _product.ImportAuthenticationData(null, false);
            // The signed license is written over the request file, ready to go back to the remote
            // computer.
            _provider.WriteLicense(file, license);
            Assert.True(_provider.ReadLicense(file).Signed);
            Assert.Equal("REMOTE;", Computers());
        }

        [Fact]
        public void WithoutTheServerALicenseIsSignedAndRecordedHere()
        {
            // With the server gone, a network authentication fails. The license is instead signed
            // here and recorded as a local authentication.
            _server.Dispose();
            Assert.ThrowsAny<Exception>(() => Authenticate("REMOTE"));
            AuthenticatedLicense license = _provider.SignLicense(AuthenticatedLicenseProvider.Parameters, _key.Key, "REMOTE");
            _product.AddLocalAuthentication(_key.Key, license);
            Assert.True(license.Signed);
            Assert.Equal("REMOTE;", Computers());
            // A new server object is created but not started, so Dispose has an object to release.
            _server = new global::AuthenticationServer.Server(Path.Combine(_folder, "Authentication.mdb"), _settingsFile);
        }

        [Fact]
        public void NewLimitsReachTheServer()
        {
            // Raising the key's limit to 2 lets FIRST and SECOND in and refuses THIRD.
            _product.BaseProduct.SetAuthenticationLimits(_key, 2);
            Assert.NotNull(Authenticate("FIRST"));
            Assert.NotNull(Authenticate("SECOND"));
            Assert.Throws<AuthenticationsExceededException>(() => Authenticate("THIRD"));
        }

        [Fact]
        public void RemovedAuthenticationsFreeTheirComputers()
        {
            Authenticate("FIRST");
            // Removing FIRST on the server frees the single slot for SECOND, and removing all
            // authentications frees it again for THIRD.
            _product.DeleteAuthentication(_key, "FIRST");
            Assert.NotNull(Authenticate("SECOND"));
            _product.DeleteAllAuthentications(_key);
            Assert.NotNull(Authenticate("THIRD"));
            // After this import the tracker lists only THIRD.
            _product.ImportAuthenticationData(null, true);
            Assert.Equal("THIRD;", Computers());
        }

        [Fact]
        public void TheServerServesEachProductTheTrackerConfigures()
        {
            // A second product is given the running server's URL, and its settings are added to
            // the same settings file.
            AuthenticatedLicenseParameters parameters = NewParameters(0);
            parameters.ProductName = "Second Product";
            parameters.AuthenticationServerURL = _parameters.AuthenticationServerURL;
            Product product = NewProduct(parameters);
            ((AuthenticatedLicenseParameters)product.GetLicenseParameters()).ConfigureServerSettings(_settingsFile);
            string key = _provider.GenerateKey(parameters, null, 1);
            // The running server accepts a key of this second product, which shows it reads
            // products added to the settings after it started.
            Assert.Equal("Second Product", new AuthenticatedLicenseProvider(parameters, null).AuthenticateKeyOnComputer(key, "FIRST").ProductName);
        }

        [Fact]
        public void TheIpnSettingsConfigureTheIpnServersProducts()
        {
            // The IPN item number and cost per unit are set directly on the product row.
            LicenseDatabase.VirtualConnection.Execute("UPDATE Product SET IpnItemNumber = ?, IpnCostPerUnit = ? WHERE ID = ?", "ITEM-1", 9.5m, _product.ID);
            XmlDocument settings = new XmlDocument();
            settings.LoadXml("<Configure><Distributor><ID>1</ID><Name>PayPal</Name></Distributor></Configure>");
            Product.GetProduct(_product.ID).ConfigureIpnSettings(settings);
            // Configuring twice still leaves a single Product node, so a repeat replaces the node
            // instead of adding another.
            Product.GetProduct(_product.ID).ConfigureIpnSettings(settings);
            Assert.Equal(1, settings.SelectNodes("/Configure/Product").Count);
            string file = Path.Combine(_folder, "ipn.mdb");
            // An empty file is created, and InstallSchema then builds the IPN tables in it.
            File.WriteAllBytes(file, new byte[0]);
            using (LicensingData.Database database = new LicensingData.Database("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file, false, false))
            {
                database.InstallSchema(LicensingData.SchemaKind.IPN);
                database.Configure(new XmlNodeReader(settings));
                // The product is found by the item number the settings carried, together with its
                // cost.
                LicensingData.Product product = database.GetProductByIpnItemNumber("ITEM-1");
                Assert.Equal(9.5m, product.IpnCostPerUnit);
                // a key sold with limits and data sets them on the authentication server
                CustomGeneratorData data = new CustomGeneratorData(product.Name);
                // The key is generated with its own limit of 2, higher than the product's 1, so
                // both FIRST and SECOND are accepted.
                data.MaxAuthentications = 2;
                data.AuthenticationData = "data";
                LicensingData.LicenseKey key = product.CreateLicenseKey(1, data);
                Assert.NotNull(_provider.AuthenticateKeyOnComputer(key.Key, "FIRST"));
                Assert.NotNull(_provider.AuthenticateKeyOnComputer(key.Key, "SECOND"));
                using (LicensingData.Database server = new LicensingData.Database("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(_folder, "Authentication.mdb"), false, false))
                {
                    // The key's authentication data is read from the server's own database.
                    Assert.Equal("data", server.GetProductByName(product.Name).GetLicenseKey(key.SerialNo).AuthenticationData);
                }
            }
        }
    }
}
