//
// STAND-IN: part of the authentication server stand-in (see Program.cs): the operations of the
// web service, done on part 004's Database.
//
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Infralution.Licensing;
using Infralution.Licensing.Data;

namespace AuthenticationServer
{
    /// <summary>
    /// The authentication server: the operations of the authentication web service on a
    /// <see cref="Database"/> of kind Authentication, with the products of a settings file
    /// </summary>
    public class Server : IDisposable
    {
        /// <summary>
        /// The XML namespace of the service's messages
        /// </summary>
        public const string ServiceNamespace = "http://licensing-service.example/webservices";

        /// <summary>
        /// The operations, not signed, whose result is text encrypted with the request's key
        /// </summary>
        private static readonly string[] EncryptedResultOperations = { "Authenticate", "Reauthenticate", "GetProductInfo", "GetAuthenticationData" };

        /// <summary>
        /// The operations, not signed, whose result is plain text (a bool or an int)
        /// </summary>
        private static readonly string[] PlainResultOperations = { "Deauthenticate", "IsAuthenticated", "RemainingAuthentications" };

        private Database _database;
        private string _settingsFile;
        private DateTime _settingsTime;
        private SoapListener _listener;

        /// <summary>
        /// Open (or create) the server's database
        /// </summary>
        /// <param name="databaseFile">The database file (a Jet stand-in file)</param>
        /// <param name="settingsFile">The file holding the parameters of each product served
        /// (written by AuthenticatedLicenseParameters.ConfigureServerSettings)</param>
        public Server(string databaseFile, string settingsFile)
        {
            // a new server starts with an empty database file, which gets the schema, and an empty
            // settings file for the License Key Generator and the License Tracker to choose
            foreach (string file in new string[] { databaseFile, settingsFile })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                if (!File.Exists(file))
                {
                    File.WriteAllBytes(file, new byte[0]);
                }
            }
            _database = new Database("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + databaseFile, false, false);
            _database.InstallSchema(SchemaKind.Authentication);
            _settingsFile = settingsFile;
        }

        /// <summary>
        /// Serve SOAP requests on the given port of this machine
        /// </summary>
        public void Start(int port)
        {
            _listener = new SoapListener(ServiceNamespace, Call);
            _listener.Start(port);
        }

        /// <summary>
        /// Stop serving and close the database
        /// </summary>
        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Dispose();
            }
            _database.Dispose();
        }

        /// <summary>
        /// Configure the products of the database from the settings file when it has changed
        /// </summary>
        private void ConfigureProducts()
        {
            DateTime time = File.GetLastWriteTimeUtc(_settingsFile);
            if (time == _settingsTime || new FileInfo(_settingsFile).Length == 0) return;
            // the settings hold the full parameters of each product; 004 takes them as <Configure>
            // with a <Product> for each, keyed by ID, so a product keeps the ID it was given
            XmlDocument settings = new XmlDocument();
            settings.Load(_settingsFile);
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Configure");
                int nextID = 1;
                foreach (XmlElement parameters in settings.DocumentElement.SelectNodes("AuthenticatedLicenseParameters"))
                {
                    string name = parameters.SelectSingleNode("EncryptedLicenseParameters/ProductName").InnerText;
                    Product product = _database.GetProductByName(name);
                    writer.WriteStartElement("Product");
                    writer.WriteElementString("ID", (product == null) ? NewProductID(ref nextID).ToString() : product.ID.ToString());
                    writer.WriteElementString("Name", name);
                    writer.WriteElementString("LicenseType", LicenseType.AuthenticatedLicense.ToString());
                    parameters.WriteTo(writer);
                    foreach (string setting in new string[] { "MaxAuthentications", "MaxDeauthentications", "DetectClonedComputers" })
                    {
                        XmlNode value = parameters.SelectSingleNode(setting);
                        if (value != null)
                        {
                            writer.WriteElementString("Key" + setting, value.InnerText);
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                _database.Configure(reader);
            }
            _settingsTime = time;
        }

        /// <summary>
        /// Return an ID that no product of the database has
        /// </summary>
        private int NewProductID(ref int nextID)
        {
            while (_database.GetProduct(nextID) != null)
            {
                nextID++;
            }
            return nextID++;
        }

        /// <summary>
        /// Return the product served under the given name
        /// </summary>
        private Product GetProduct(string productName)
        {
            ConfigureProducts();
            Product product = _database.GetProductByName(productName);
            if (product == null || product.AuthenticatedLicenseParameters == null)
            {
                throw new ArgumentException("The server does not serve the product " + productName);
            }
            return product;
        }

        /// <summary>
        /// Return the record of a license key of the product, creating it on first use; null if the
        /// key is not a key of the product
        /// </summary>
        private LicenseKey GetLicenseKey(Product product, string key)
        {
            EncryptedLicense license = new AuthenticatedLicenseProvider().ValidateLicenseKey(product.AuthenticatedLicenseParameters, key);
            if (license == null) return null;
            LicenseKey licenseKey = product.GetLicenseKey(license.SerialNo);
            if (licenseKey == null)
            {
                licenseKey = new LicenseKey(_database);
                licenseKey.Product_ID = product.ID;
                licenseKey.SerialNo = license.SerialNo;
                licenseKey.Key = key;
                licenseKey.ProductInfo = license.ProductInfo;
                licenseKey.MaxAuthentications = product.GetKeyMaxAuthentications();
                licenseKey.MaxDeauthentications = product.GetKeyMaxDeauthentications();
                licenseKey.Insert();
            }
            return licenseKey;
        }

        /// <summary>
        /// Authenticate a license key for a computer within the key's limits
        /// </summary>
        /// <returns>The license signed for the computer (XML), or the name of the
        /// AuthenticationResult that refuses it</returns>
        private string Authenticate(Product product, string key, string computer, string ipAddress, string applicationData)
        {
            LicenseKey licenseKey = GetLicenseKey(product, key);
            if (licenseKey == null) return "InvalidKey";
            DateTime now = DateTime.UtcNow;
            Authentication authentication = licenseKey.GetAuthentication(computer);
            if (authentication == null || authentication.Status != AuthenticationStatus.Active)
            {
                if (licenseKey.MaxAuthentications != null && licenseKey.ActiveAuthenticationCount() >= licenseKey.MaxAuthentications.Value)
                {
                    licenseKey.FailedAuthenticationCount++;
                    licenseKey.LastAuthenticationDate = now;
                    licenseKey.ChangedDate = now;
                    licenseKey.Update();
                    return "MaxAuthenticationsExceeded";
                }
                licenseKey.NewAuthenticationCount++;
            }
            if (licenseKey.ExpiryDate == null && licenseKey.ExpiryDays != null)
            {
                licenseKey.ExpiryDate = now.AddDays(licenseKey.ExpiryDays.Value);
            }
            if (licenseKey.ExpiryDate != null && licenseKey.ExpiryDate.Value < now)
            {
                return "LicenseExpired";
            }
            bool isNew = (authentication == null);
            if (isNew)
            {
                authentication = new Authentication(_database);
                authentication.LicenseKey_ID = licenseKey.ID;
                authentication.Computer = computer;
                authentication.FirstDate = now;
            }
            authentication.Status = AuthenticationStatus.Active;
            authentication.ApplicationData = applicationData;
            authentication.IPAddress = ipAddress;
            authentication.LastDate = now;
            authentication.AuthenticationCount++;
            if (isNew)
            {
                authentication.Insert();
            }
            else
            {
                authentication.Update();
            }
            if (licenseKey.FirstAuthenticationDate == null)
            {
                licenseKey.FirstAuthenticationDate = now;
            }
            licenseKey.LastAuthenticationDate = now;
            licenseKey.ChangedDate = now;
            licenseKey.Update();
            XElement license = new AuthenticatedLicenseProvider().SignLicense(product.AuthenticatedLicenseParameters, key, computer,
                licenseKey.ExpiryDate).ToElement();
            // the values that the UWP library also reads from the license (not signed)
            license.Add(new XElement("FirstAuthenticationDate", authentication.FirstDate.ToString("u", CultureInfo.InvariantCulture)),
                new XElement("LastAuthenticationDate", authentication.LastDate.ToString("u", CultureInfo.InvariantCulture)),
                new XElement("AuthenticationCount", authentication.AuthenticationCount),
                OptionalElement("AuthenticationData", licenseKey.AuthenticationData), OptionalElement("ApplicationData", applicationData),
                OptionalElement("NumFloatingLicenses", licenseKey.NumFloatingLicenses),
                OptionalElement("BlockTerminalServices", licenseKey.BlockTerminalServices));
            return license.ToString();
        }

        /// <summary>
        /// Return an element holding the value, or null (which XElement.Add leaves out) for none
        /// </summary>
        private static XElement OptionalElement(string name, object value)
        {
            return (value == null) ? null : new XElement(name, value);
        }

        /// <summary>
        /// Authenticate a license key again on a computer: while its authentication is active (unless
        /// the key detects cloned computers and the computer's authentication count is not the one
        /// its license holds), or anew within the key's limits when reactivation is allowed
        /// </summary>
        /// <returns>The license signed for the computer (XML), or the name of the
        /// AuthenticationResult that refuses it</returns>
        private string Reauthenticate(Product product, string key, string computer, string ipAddress, XElement args)
        {
            LicenseKey licenseKey = GetLicenseKey(product, key);
            if (licenseKey == null) return "InvalidKey";
            if (!(bool)args.Element("allowReactivation") && !licenseKey.CheckAuthenticated(computer, false))
            {
                return "AuthenticationRevoked";
            }
            Authentication authentication = licenseKey.GetAuthentication(computer);
            int? expectedCount = (int?)args.Element("expectedAuthenticationCount");
            if (authentication != null && authentication.Status == AuthenticationStatus.Active && expectedCount != null &&
                expectedCount != authentication.AuthenticationCount &&
                (licenseKey.DetectClonedComputers ?? product.GetKeyDetectClonedComputers() ?? false))
            {
                return "ClonedComputerDetected";
            }
            return Authenticate(product, key, computer, ipAddress, (string)args.Element("applicationData"));
        }

        /// <summary>
        /// Deauthenticate a license key on a computer, which frees its authentication, unless the key's
        /// deauthentications within the product's MaxDeauthenticationsDays have reached its MaxDeauthentications
        /// </summary>
        /// <returns>False if the deauthentication is refused</returns>
        private bool Deauthenticate(Product product, LicenseKey licenseKey, string computer)
        {
            Authentication authentication = licenseKey.GetAuthentication(computer);
            if (authentication == null || authentication.Status != AuthenticationStatus.Active) return true;
            DateTime now = DateTime.UtcNow;
            int? days = (int?)XElement.Parse(product.AuthenticatedLicenseParameters.WriteToString(false, true)).Element("MaxDeauthenticationsDays");
            int deauthentications = (days == null) ? licenseKey.DeactivatedAuthenticationCount()
                : licenseKey.DeactivatedAuthenticationCount(now.AddDays(-days.Value));
            if (licenseKey.MaxDeauthentications != null && deauthentications >= licenseKey.MaxDeauthentications.Value) return false;
            // 004 counts the authentications that are not Deactivated as active, and the Deactivated
            // ones (by their last date) as the key's deauthentications
            authentication.Status = AuthenticationStatus.Deactivated;
            authentication.LastDate = now;
            authentication.Update();
            licenseKey.ChangedDate = now;
            licenseKey.Update();
            return true;
        }

        /// <summary>
        /// Run an operation that the licensed applications call (not signed), with the license key
        /// sent as licenseKey or authenticationKey
        /// </summary>
        /// <returns>The text of the result, or null for none</returns>
        private string CallUnsigned(Product product, string operation, XElement args, string ipAddress)
        {
            string key = (string)(args.Element("licenseKey") ?? args.Element("authenticationKey"));
            string computer = (string)args.Element("computer");
            if (operation == "Authenticate") return Authenticate(product, key, computer, ipAddress, (string)args.Element("applicationData"));
            if (operation == "Reauthenticate") return Reauthenticate(product, key, computer, ipAddress, args);
            LicenseKey licenseKey = GetLicenseKey(product, key);
            switch (operation)
            {
                case "GetProductInfo":
                    return (licenseKey == null) ? null : licenseKey.ProductInfo;
                case "GetAuthenticationData":
                    return (licenseKey == null) ? null : licenseKey.AuthenticationData;
                case "IsAuthenticated":
                    return XmlConvert.ToString(licenseKey != null && licenseKey.CheckAuthenticated(computer, true));
                case "Deauthenticate":
                    return XmlConvert.ToString(licenseKey != null && Deauthenticate(product, licenseKey, computer));
                default:
                    // RemainingAuthentications: none for a key that is not the product's, and -1 (004's
                    // former value of MaxAuthentications for no limit) when the key has no maximum
                    if (licenseKey == null) return "0";
                    if (licenseKey.MaxAuthentications == null) return "-1";
                    return Math.Max(0, licenseKey.MaxAuthentications.Value - licenseKey.ActiveAuthenticationCount()).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Set the limits of a license key that the arguments hold; the others stay as they are
        /// </summary>
        private static void SetAuthenticationLimits(LicenseKey licenseKey, XElement args)
        {
            if (args.Element("maxAuthentications") != null) licenseKey.MaxAuthentications = (int)args.Element("maxAuthentications");
            if (args.Element("maxDeauthentications") != null) licenseKey.MaxDeauthentications = (int)args.Element("maxDeauthentications");
            if (args.Element("expiryDate") != null)
            {
                licenseKey.ExpiryDate = DateTime.ParseExact((string)args.Element("expiryDate"), "u", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            }
            if (args.Element("expiryDays") != null) licenseKey.ExpiryDays = (int)args.Element("expiryDays");
            if (args.Element("numFloatingLicenses") != null) licenseKey.NumFloatingLicenses = (int)args.Element("numFloatingLicenses");
            if (args.Element("blockTerminalServices") != null) licenseKey.BlockTerminalServices = (bool)args.Element("blockTerminalServices");
            if (args.Element("detectClonedComputers") != null) licenseKey.DetectClonedComputers = (bool)args.Element("detectClonedComputers");
        }

        /// <summary>
        /// Delete the authentication of a license key on a computer, or all of its authentications
        /// when no computer is given
        /// </summary>
        private void DeleteAuthentication(LicenseKey licenseKey, string computer)
        {
            if (computer != null)
            {
                licenseKey.DeleteAuthentication(computer);
                return;
            }
            List<string> computers = new List<string>();
            using (DbDataReader reader = _database.OpenLicenseKeyAuthenticationReader(DateTime.MinValue))
            {
                while (reader.Read())
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("Computer")) && (int)reader["LicenseKey_ID"] == licenseKey.ID)
                    {
                        computers.Add((string)reader["Computer"]);
                    }
                }
            }
            foreach (string name in computers)
            {
                licenseKey.DeleteAuthentication(name);
            }
        }

        /// <summary>
        /// Return the license keys of the product changed since the given date, each as a
        /// &lt;Key&gt; element holding its &lt;LicenseKey&gt; and &lt;Authentication&gt; elements
        /// </summary>
        private string GetAuthenticationRecords(Product product, DateTime fromDate)
        {
            XElement records = new XElement("AuthenticationRecords");
            XElement key = null;
            using (DbDataReader reader = _database.OpenLicenseKeyAuthenticationReader(fromDate))
            {
                while (reader.Read())
                {
                    LicenseKey licenseKey = new LicenseKey(_database, reader);
                    if (licenseKey.Product_ID != product.ID) continue;
                    if (key == null || (int)key.Attribute("ID") != licenseKey.ID)
                    {
                        key = new XElement("Key", new XAttribute("ID", licenseKey.ID), ToElement(licenseKey.WriteXml));
                        records.Add(key);
                    }
                    if (!reader.IsDBNull(reader.GetOrdinal("Computer")))
                    {
                        key.Add(ToElement(new Authentication(_database, reader).WriteXml));
                    }
                }
            }
            return records.ToString();
        }

        /// <summary>
        /// Take the authentications, limits and data of the license keys of the records as those of the server
        /// </summary>
        private void UploadAuthenticationRecords(Product product, XElement records)
        {
            foreach (XElement key in records.Elements("Key"))
            {
                LicenseKey uploaded = new LicenseKey(_database, key.Element("LicenseKey").CreateReader());
                LicenseKey licenseKey = GetLicenseKey(product, uploaded.Key);
                if (licenseKey == null) continue;
                // a limit or data that the records leave out stays as it is
                if (uploaded.MaxAuthentications != null) licenseKey.MaxAuthentications = uploaded.MaxAuthentications;
                if (uploaded.AuthenticationData != null) licenseKey.AuthenticationData = uploaded.AuthenticationData;
                licenseKey.ChangedDate = DateTime.UtcNow;
                licenseKey.Update();
                DeleteAuthentication(licenseKey, null);
                foreach (XElement element in key.Elements("Authentication"))
                {
                    Authentication authentication = new Authentication(_database, element.CreateReader());
                    authentication.LicenseKey_ID = licenseKey.ID;
                    authentication.Insert();
                }
            }
        }

        /// <summary>
        /// Return the element that a record's WriteXml writes
        /// </summary>
        private static XElement ToElement(Action<XmlWriter> writeXml)
        {
            XDocument document = new XDocument();
            using (XmlWriter writer = document.CreateWriter())
            {
                writeXml(writer);
            }
            return document.Root;
        }

        /// <summary>
        /// Answer a SOAP call of the AuthenticationService of the licensing library or of the UWP
        /// library: decrypt its arguments with the product's server key, check the signature and
        /// password of the operations that change the server, and run the operation
        /// </summary>
        private string Call(string operation, Dictionary<string, string> arguments)
        {
            lock (this)
            {
                Product product = GetProduct(arguments["productName"]);
                AuthenticatedLicenseParameters parameters = product.AuthenticatedLicenseParameters;
                using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
                {
                    using (RSACryptoServiceProvider serverRsa = EncryptedLicenseParameters.CreateProvider(parameters.ServerRSAKeyXml))
                    {
                        byte[] keys = serverRsa.Decrypt(Convert.FromBase64String(arguments["sessionKey"]), false);
                        des.Key = keys.Take(24).ToArray();
                        des.IV = keys.Skip(24).ToArray();
                    }
                    byte[] encryptedArgs = Convert.FromBase64String(arguments["encryptedArgs"]);
                    byte[] argBytes = des.CreateDecryptor().TransformFinalBlock(encryptedArgs, 0, encryptedArgs.Length);
                    XElement args = XElement.Parse(Encoding.UTF8.GetString(argBytes));
                    bool encryptedResult = Array.IndexOf(EncryptedResultOperations, operation) >= 0;
                    if (encryptedResult || Array.IndexOf(PlainResultOperations, operation) >= 0)
                    {
                        string result = CallUnsigned(product, operation, args, arguments[SoapListener.RemoteAddress]);
                        if (!encryptedResult || result == null) return result;
                        byte[] resultBytes = Encoding.UTF8.GetBytes(result);
                        return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(resultBytes, 0, resultBytes.Length));
                    }
                    using (RSACryptoServiceProvider productRsa = EncryptedLicenseParameters.CreateProvider(parameters.RSAKeyXml))
                    {
                        string signature;
                        if (!arguments.TryGetValue("signature", out signature) ||
                            !productRsa.VerifyData(encryptedArgs, new SHA1CryptoServiceProvider(), Convert.FromBase64String(signature)) ||
                            (string)args.Element("password") != parameters.AuthenticationPassword)
                        {
                            throw new UnauthorizedAccessException("The request is not signed with the product's key");
                        }
                    }
                    if (operation == "GetAuthenticationRecords")
                    {
                        return GetAuthenticationRecords(product, DateTime.ParseExact((string)args.Element("fromDate"), "u",
                            CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal));
                    }
                    if (operation == "UploadAuthenticationRecords")
                    {
                        UploadAuthenticationRecords(product, XElement.Parse((string)args.Element("records")));
                        return "true";
                    }
                    LicenseKey licenseKey = GetLicenseKey(product, (string)args.Element("licenseKey"));
                    if (licenseKey == null) return "false";
                    switch (operation)
                    {
                        case "SetAuthenticationLimits":
                            SetAuthenticationLimits(licenseKey, args);
                            break;
                        case "SetAuthenticationData":
                            licenseKey.AuthenticationData = (string)args.Element("authenticationData");
                            break;
                        case "DeleteAuthentication":
                            DeleteAuthentication(licenseKey, (string)args.Element("computer"));
                            break;
                        default:
                            throw new NotSupportedException("Unknown operation " + operation);
                    }
                    licenseKey.ChangedDate = DateTime.UtcNow;
                    licenseKey.Update();
                    return "true";
                }
            }
        }
    }
}
