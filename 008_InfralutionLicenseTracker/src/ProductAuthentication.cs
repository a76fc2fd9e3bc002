using System;
using System.Data.Common;
using System.Globalization;
using System.Xml.Linq;
using Infralution.Controls;
using Infralution.Licensing;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The authentications of a product's license keys, kept on the authentication server of its
    /// license parameters and copied into the database
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// The names of the authentication states, by the value stored in Authentication.Status
        /// </summary>
        private static readonly string[] AuthenticationStatusNames = { "Active", "Deauthenticated", "Deactivated" };

        /// <summary>
        /// The license parameters of the base product, which hold its authentication server
        /// </summary>
        private AuthenticatedLicenseParameters AuthenticationParameters
        {
            get { return BaseProduct.GetLicenseParameters() as AuthenticatedLicenseParameters; }
        }

        /// <summary>
        /// Import the authentications of the product's keys from the authentication server
        /// </summary>
        /// <param name="progress">The progress form of the import</param>
        /// <param name="importAll">True to import every key, false for the keys changed on the
        /// server since the latest change already imported</param>
        public void ImportAuthenticationData(ProgressForm progress, bool importAll)
        {
            DateTime fromDate = new DateTime(1900, 1, 1);
            object lastChange = LicenseDatabase.VirtualConnection.ExecuteScalar(
                "SELECT MAX(ChangedDate) FROM LicenseKey WHERE Product_ID = ?", ID);
            if (!importAll && lastChange != null && lastChange != DBNull.Value)
            {
                fromDate = Convert.ToDateTime(lastChange);
            }
            string records = new AuthenticationService().GetAuthenticationRecords(AuthenticationParameters, fromDate);
            foreach (XElement record in XElement.Parse(records).Elements("Key"))
            {
                XElement key = record.Element("LicenseKey");
                object keyID = LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT ID FROM LicenseKey WHERE [Key] = ?", (string)key.Element("Key"));
                // keys that were not issued by this database have no row to hold their authentications
                if (keyID == null || keyID == DBNull.Value) continue;
                LicenseDatabase.Execute("UPDATE LicenseKey SET MaxAuthentications = ?, NewAuthenticationCount = ?, " +
                    "FailedAuthenticationCount = ?, RevokedAuthenticationCount = ?, FirstAuthenticationDate = ?, " +
                    "LastAuthenticationDate = ?, ExpiryDate = ?, ChangedDate = ? WHERE ID = ?",
                    (int?)key.Element("MaxAuthentications"), (int?)key.Element("NewAuthenticationCount") ?? 0,
                    (int?)key.Element("FailedAuthenticationCount") ?? 0, (int?)key.Element("RevokedAuthenticationCount") ?? 0,
                    ReadDate(key, "FirstAuthenticationDate"), ReadDate(key, "LastAuthenticationDate"), ReadDate(key, "ExpiryDate"),
                    ReadDate(key, "ChangedDate"), keyID);
                LicenseDatabase.Execute("DELETE FROM Authentication WHERE LicenseKey_ID = ?", keyID);
                foreach (XElement authentication in record.Elements("Authentication"))
                {
                    InsertAuthentication(keyID, (string)authentication.Element("Computer"),
                        Array.IndexOf(AuthenticationStatusNames, (string)authentication.Element("Status")),
                        (string)authentication.Element("ApplicationData"), (string)authentication.Element("IPAddress"),
                        ReadDate(authentication, "FirstDate").Value, ReadDate(authentication, "LastDate").Value,
                        (int)authentication.Element("AuthenticationCount"), (int)authentication.Element("RevokedCount"));
                }
            }
        }

        /// <summary>
        /// Upload the authentications of the product's keys to the authentication server
        /// </summary>
        /// <param name="progress">The progress form of the export</param>
        public void ExportAuthenticationData(ProgressForm progress)
        {
            XElement records = new XElement("AuthenticationRecords");
            using (DbCommand cmd = LicenseDatabase.VirtualConnection.CreateCommand(
                "SELECT LicenseKey.ID, [Key], MaxAuthentications, AuthenticationData, Computer, Status, ApplicationData, IPAddress, " +
                "FirstDate, LastDate, AuthenticationCount, RevokedCount FROM LicenseKey LEFT JOIN Authentication " +
                "ON Authentication.LicenseKey_ID = LicenseKey.ID WHERE Product_ID = ? ORDER BY LicenseKey.ID", ID))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                XElement record = null;
                int keyID = 0;
                while (reader.Read())
                {
                    if (record == null || Convert.ToInt32(reader[0]) != keyID)
                    {
                        keyID = Convert.ToInt32(reader[0]);
                        XElement key = new XElement("LicenseKey", new XElement("Key", reader[1]));
                        if (!reader.IsDBNull(2)) key.Add(new XElement("MaxAuthentications", reader[2]));
                        if (!reader.IsDBNull(3)) key.Add(new XElement("AuthenticationData", reader[3]));
                        record = new XElement("Key", key);
                        records.Add(record);
                    }
                    if (reader.IsDBNull(4)) continue;
                    record.Add(new XElement("Authentication",
                        new XElement("Computer", reader[4]),
                        new XElement("Status", AuthenticationStatusNames[Convert.ToInt32(reader[5])]),
                        new XElement("ApplicationData", reader[6] as string),
                        new XElement("IPAddress", reader[7] as string),
                        new XElement("FirstDate", Convert.ToDateTime(reader[8]).ToString("u", CultureInfo.InvariantCulture)),
                        new XElement("LastDate", Convert.ToDateTime(reader[9]).ToString("u", CultureInfo.InvariantCulture)),
                        new XElement("AuthenticationCount", reader[10]),
                        new XElement("RevokedCount", reader[11])));
                }
            }
            new AuthenticationService().UploadAuthenticationRecords(AuthenticationParameters, records.ToString());
        }

        /// <summary>
        /// Record the authentication of a key that was signed here because the server could not be reached
        /// </summary>
        /// <param name="key">The license key</param>
        /// <param name="license">The license signed for the computer</param>
        public void AddLocalAuthentication(string key, AuthenticatedLicense license)
        {
            object keyID = LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT ID FROM LicenseKey WHERE [Key] = ?", key);
            if (keyID == null || keyID == DBNull.Value) return;
            DateTime now = DateTime.UtcNow;
            LicenseDatabase.Execute("DELETE FROM Authentication WHERE LicenseKey_ID = ? AND Computer = ?", keyID, license.ComputerID);
            // signed here, the authentication came from no address
            InsertAuthentication(keyID, license.ComputerID, 0, null, "", now, now, 1, 0);
        }

        /// <summary>
        /// Set the number of computers a key of this product may be authenticated on, on the server
        /// </summary>
        public void SetAuthenticationLimits(LicenseKey licenseKey, int maxAuthentications)
        {
            new AuthenticationService().SetAuthenticationLimits(AuthenticationParameters, licenseKey.Key,
                maxAuthentications, null, null, null, null, null, null);
        }

        /// <summary>
        /// Delete all authentications of a key of this product on the server
        /// </summary>
        public void DeleteAllAuthentications(LicenseKey licenseKey)
        {
            new AuthenticationService().DeleteAuthentication(AuthenticationParameters, licenseKey.Key, null);
        }

        /// <summary>
        /// Delete the authentication of a key of this product on a computer on the server
        /// </summary>
        public void DeleteAuthentication(LicenseKey licenseKey, string computer)
        {
            new AuthenticationService().DeleteAuthentication(AuthenticationParameters, licenseKey.Key, computer);
        }

        /// <summary>
        /// Add an authentication record to the database
        /// </summary>
        private static void InsertAuthentication(object keyID, string computer, int status, string applicationData,
            string ipAddress, DateTime firstDate, DateTime lastDate, int authenticationCount, int revokedCount)
        {
            LicenseDatabase.Execute("INSERT INTO Authentication (LicenseKey_ID, Computer, Status, ApplicationData, IPAddress, " +
                "FirstDate, LastDate, AuthenticationCount, RevokedCount) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                keyID, computer, (byte)status, applicationData, ipAddress, firstDate, lastDate, authenticationCount, revokedCount);
        }

        /// <summary>
        /// Read a UTC date written in the "u" format, or null if the element is missing
        /// </summary>
        private static DateTime? ReadDate(XElement parent, string name)
        {
            string text = (string)parent.Element(name);
            if (string.IsNullOrEmpty(text)) return null;
            return DateTime.ParseExact(text, "u", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }
    }
}
