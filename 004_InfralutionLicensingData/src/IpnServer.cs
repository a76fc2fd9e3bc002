using System;
using System.Data.Common;
using System.Xml;

namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Represents an IPN server used for PayPal notification messages
    /// </summary>
    public class IpnServer
    {
        /// <summary>
        /// Reference to the database object we were created from
        /// </summary>
        private Database _database;

        /// <summary>
        /// The URL to POST to for the IPN messages
        /// </summary>
        public string URL { get; private set; } 
        
        /// <summary>
        /// The Distributor_ID to use for sales from this purchase
        /// </summary>
        public int Distributor_ID { get; private set; } 

        /// <summary>
        /// Whether to allow test messages - used for development only
        /// </summary>
        public bool AllowTestPost { get; private set; } 

        /// <summary>
        /// Whether to verify PayPal post (turn off for PayPal sandbox testing)
        /// </summary>
        public bool VerifyPost { get; private set; } 
        
        /// <summary>
        /// Email server used for sending license key delivery emails
        /// </summary>
        public string MailServer { get; private set; } 

        /// <summary>
        /// Any username required to authenticate with SMTP server
        /// </summary>
        public string SmtpUserName { get; private set; } 

        /// <summary>
        /// Any password required to authenticate with SMTP server
        /// </summary>
        public string SmtpPassword { get; private set; } 

        /// <summary>
        /// The port to use for the SMTP server (25 is default). 
        /// </summary>
        public int SmtpPort { get; private set; } 

        /// <summary>
        /// Set to turn on SSL during STMP authentication (required for GMail)
        /// </summary>
        public bool SmtpUseSSL { get; private set; } 

        /// <summary>
        /// The PayPal email used to recieve money for sales - used to validate payments
        /// can be blank to skip this check 
        /// </summary>
        public string PayPalEmail { get; private set; } 

        /// <summary>
        /// The email used to send purchase orders - set to blank to suppress emails
        /// </summary>
        public string PurchaseFromEmail { get; private set; } 

        /// <summary>
        /// Optional email notification for every sale (text is sent back from PayPal)
        /// set to blank to suppress emails
        /// </summary>
        public string NotificationFromEmail { get; private set; } 

        /// <summary>
        /// The email address where to send notifications
        /// </summary>
        public string NotificationToEmail { get; private set; } 

        /// <summary>
        /// The default currency to use for transactions 
        /// </summary>
        public string DefaultCurrency { get; private set; }
        
        /// <summary>
        /// The PayPal API credentials used to obtain details about a customer's sale
        /// in the form: user=&lt;user&gt;::pwd=&lt;password&gt;:signature=&lt;signature&gt;
        /// </summary>
        public string APICredentials { get; private set; }

        /// <summary>
        /// Create an IpnServer object as read from the database
        /// </summary>
        public IpnServer(Database database, DbDataReader reader) : this(database)
        {
            // Text columns read through "as string" become null on DBNull; the int and bool
            // columns must be non-null or the cast throws.
            URL = reader["URL"] as string;
            Distributor_ID = (int) reader["Distributor_ID"];
            AllowTestPost = (bool) reader["AllowTestPost"];
            VerifyPost = (bool) reader["VerifyPost"]; 
            MailServer = reader["MailServer"] as string;
            SmtpUserName = reader["SmtpUserName"] as string;
            SmtpPassword = reader["SmtpPassword"] as string;
            SmtpPort = (int) reader["SmtpPort"];
            SmtpUseSSL = (bool)reader["SmtpUseSSL"]; 
            PayPalEmail = reader["PayPalEmail"] as string;
            PurchaseFromEmail = reader["PurchaseFromEmail"] as string;
            NotificationFromEmail = reader["NotificationFromEmail"] as string;
            NotificationToEmail = reader["NotificationToEmail"] as string;
            DefaultCurrency = reader["DefaultCurrency"] as string;
            APICredentials = reader["APICredentials"] as string;
        }

        /// <summary>
        /// Create an IpnServer object from an Xml <paramref name="xmlReader"/> 
        /// </summary>
        public IpnServer(Database database, XmlReader xmlReader) : this(database)
        {
            // The element must begin with IpnServer or ReadStartElement throws. Child elements may
            // come in any order, and unknown ones are skipped.
            xmlReader.ReadStartElement("IpnServer");
            while (xmlReader.IsStartElement())
            {
                switch (xmlReader.Name)
                {
                    case "URL": URL = xmlReader.ReadElementString(); break;     
                    case "Distributor_ID": Distributor_ID = xmlReader.ReadElementContentAsInt(); break;
                    // Boolean.Parse accepts only "True" or "False" (case-insensitive, surrounding
                    // spaces allowed), so XML values such as "1" throw a FormatException.
                    case "AllowTestPost": AllowTestPost = Boolean.Parse(xmlReader.ReadElementString()); break;
                    case "VerifyPost": VerifyPost = Boolean.Parse(xmlReader.ReadElementString()); break; 
                    case "MailServer": MailServer = xmlReader.ReadElementString(); break;
                    case "SmtpUserName": SmtpUserName = xmlReader.ReadElementString(); break;
                    case "SmtpPassword": SmtpPassword = xmlReader.ReadElementString(); break;
                    case "SmtpPort": SmtpPort = xmlReader.ReadElementContentAsInt(); break;
                    case "SmtpUseSSL": SmtpUseSSL = Boolean.Parse(xmlReader.ReadElementString()); break; 
                    case "PayPalEmail": PayPalEmail = xmlReader.ReadElementString(); break;
                    case "PurchaseFromEmail": PurchaseFromEmail = xmlReader.ReadElementString(); break;
                    case "NotificationFromEmail": NotificationFromEmail = xmlReader.ReadElementString(); break;
                    case "NotificationToEmail": NotificationToEmail = xmlReader.ReadElementString(); break;
                    case "DefaultCurrency": DefaultCurrency = xmlReader.ReadElementString(); break;
                    case "APICredentials": APICredentials = xmlReader.ReadElementString(); break;
                    default: xmlReader.Skip(); break;
                } 
            }
            // A field absent from the XML keeps its default value: null for strings, 0 for ints,
            // false for bools.
            xmlReader.ReadEndElement();
        }

        /// <summary>
        /// Update or Insert the IpnServer in the the database 
        /// </summary>
        public void UpdateOrInsert()
        {
            object[] fieldValues = GetFieldValues();
            // The update is called without an ID, so the table is treated as holding one settings
            // row. Insert runs only when the update reports failure.
            if (!_database.Update("IpnServer", fieldValues))
            {
                _database.Insert("IpnServer", fieldValues);
            }
        }

        /// <summary>
        /// Every public constructor chains here, so _database is never null after construction.
        /// </summary>
        private IpnServer(Database database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            _database = database;
        }

        /// <summary>
        /// Get the field values as an array 
        /// </summary>
        private object[] GetFieldValues()
        {
            // The column values are cut to 255 characters, except DefaultCurrency and
            // APICredentials, which are stored in full.
            return new object[] 
            {
                "URL", Database.Truncate(URL, 255), 
                "Distributor_ID", Distributor_ID, 
                "AllowTestPost", AllowTestPost, 
                "VerifyPost", VerifyPost, 
                "MailServer", Database.Truncate(MailServer, 255), 
                "SmtpUserName", Database.Truncate(SmtpUserName, 255), 
                "SmtpPassword", Database.Truncate(SmtpPassword, 255), 
                "SmtpPort", SmtpPort,
                "SmtpUseSSL", SmtpUseSSL, 
                "PayPalEmail", Database.Truncate(PayPalEmail, 255), 
                "PurchaseFromEmail", Database.Truncate(PurchaseFromEmail, 255), 
                "NotificationFromEmail", Database.Truncate(NotificationFromEmail, 255),
                "NotificationToEmail", Database.Truncate(NotificationToEmail, 255),
                "DefaultCurrency", DefaultCurrency,
                "APICredentials", APICredentials
            };
        }
    }
}
