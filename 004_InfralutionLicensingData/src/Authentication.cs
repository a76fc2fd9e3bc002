namespace Infralution.Licensing.Data 
{
    using System;
    using System.Data.Common;
    using System.Xml;
    using System.Globalization;

    /// <summary>
    /// This class represents a row in the Authentication database table
    /// and encapsulates all interaction with the database
    /// </summary>
    public class Authentication
    {
        private Database _database;
        
        /// <summary>
        /// Gets or sets the row ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Gets or sets the ID of the license key granting access
        /// </summary>
        public int LicenseKey_ID { get; set; }
        /// <summary>
        /// Gets or sets the computer name of the authenticated computer
        /// </summary>
        public string Computer { get; set; }
        /// <summary>
        /// Gets or sets the authentication status
        /// </summary>
        public AuthenticationStatus Status { get; set; }
        /// <summary>
        /// Gets or sets the application data sent by the product as part of authentication
        /// </summary>
        public string ApplicationData { get; set; }
        /// <summary>
        /// Gets or sets the IP address of the computer 
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// Gets or sets the first activation date of this computer
        /// </summary>
        public DateTime FirstDate { get; set; }
        /// <summary>
        /// Gets or sets the last activation date of this computer
        /// </summary>
        public DateTime LastDate { get; set; }
        /// <summary>
        /// Gets or sets the number of times this computer name has authenticated
        /// </summary>
        public int AuthenticationCount { get; set; }
        /// <summary>
        /// Gets or sets the number of times this computer name has been denied access due to max authentications
        /// </summary>
        public int RevokedCount { get; set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public Authentication(Database database) 
        {
            if (database == null) { throw new ArgumentNullException("database"); }
            _database = database;            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Authentication(Database database, DbDataReader reader) : this(database)
        {
            // The ID is the column before LicenseKey_ID, also in a join with the license key
            // table whose first column "ID" is the key's (SQL Server names); Jet names joined
            // columns by table.
            if (reader.GetName(0) == "ID")
            {
                ID = (int)reader[reader.GetOrdinal("LicenseKey_ID") - 1];
            }
            else 
            {
                ID = (int)reader["Authentication.ID"];
            }
            LicenseKey_ID = (int) reader["LicenseKey_ID"];
            Computer = reader["Computer"] as string;
            // Status is unboxed as byte, so the column must come back from the reader as a byte;
            // GetFieldValues writes it as a short.
            Status = (AuthenticationStatus)((byte) reader["Status"]);
            IPAddress = reader["IPAddress"] as string;
            ApplicationData = reader["ApplicationData"] as string;
            // FirstDate and LastDate are non-nullable, so a DBNull date makes this cast throw.
            FirstDate = (DateTime) reader["FirstDate"];
            LastDate = (DateTime) reader["LastDate"];
            AuthenticationCount = (int) reader["AuthenticationCount"];
            RevokedCount = (int) reader["RevokedCount"];
        }
        
        /// <summary>
        /// Constructor from XML
        /// </summary>
        public Authentication(Database database, XmlReader xmlReader) : this(database)
        {
            xmlReader.ReadStartElement("Authentication");
            while (xmlReader.IsStartElement()) 
            {
                switch (xmlReader.Name) 
                {
                    case "LicenseKey_ID":
                        LicenseKey_ID = xmlReader.ReadElementContentAsInt();
                        break;
                    case "Computer":
                        Computer = xmlReader.ReadElementString();
                        break;
                    case "Status":
                        // Enum.Parse expects the member name that WriteXml writes with
                        // Status.ToString(); numeric text is also accepted.
                        Status = (AuthenticationStatus) Enum.Parse(typeof(AuthenticationStatus), xmlReader.ReadElementString());
                        break;
                    case "IPAddress":
                        IPAddress = xmlReader.ReadElementString();
                        break;
                    case "ApplicationData":
                        ApplicationData = xmlReader.ReadElementString();
                        break;
                    case "FirstDate":
                        // Dates written with the "u" format are read back with the invariant
                        // culture and converted to UTC.
                        FirstDate = DateTime.Parse(xmlReader.ReadElementString(), CultureInfo.InvariantCulture).ToUniversalTime();
                        break;
                    case "LastDate":
                        LastDate = DateTime.Parse(xmlReader.ReadElementString(), CultureInfo.InvariantCulture).ToUniversalTime();
                        break;
                    case "AuthenticationCount":
                        AuthenticationCount = xmlReader.ReadElementContentAsInt();
                        break;
                    case "RevokedCount":
                        RevokedCount = xmlReader.ReadElementContentAsInt();
                        break;
                    default:    
                        xmlReader.Skip();
                        break;
                }
            }
            xmlReader.ReadEndElement();
        }

        /// <summary>
        /// Write this object as an XML element
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Authentication");
            writer.WriteElementString("LicenseKey_ID", LicenseKey_ID.ToString());
            // Computer, ApplicationData and IPAddress are always written, so a null value becomes
            // an empty element that reads back as an empty string.
            writer.WriteElementString("Computer", Computer);
            writer.WriteElementString("Status", Status.ToString());
            writer.WriteElementString("ApplicationData", ApplicationData);
            writer.WriteElementString("IPAddress", IPAddress);
            writer.WriteElementString("FirstDate", FirstDate.ToString("u")); 
            writer.WriteElementString("LastDate", LastDate.ToString("u")); 
            writer.WriteElementString("AuthenticationCount", AuthenticationCount.ToString());
            writer.WriteElementString("RevokedCount", RevokedCount.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Insert a new authentication in the database
        /// </summary>
        public void Insert()
        {
            ID = _database.InsertAndGetID("Authentication", GetFieldValues());
        }
        
        /// <summary>
        /// Update this authentication in the database
        /// </summary>
        public bool Update()
        {
            return _database.Update("Authentication", ID, GetFieldValues());
        }

        /// <summary>
        /// Generate the database fields from the authentication data
        /// </summary>
        private object[] GetFieldValues() 
        {
            // Computer is cut to 255 characters and IPAddress to 30 before saving, so longer
            // values are stored shortened.
            return new object[] { 
                "LicenseKey_ID", LicenseKey_ID,
                "Computer", Database.Truncate(Computer, 255),
                "Status", (short) Status,
                "ApplicationData", ApplicationData,
                "IPAddress", Database.Truncate(IPAddress, 30),
                "FirstDate", FirstDate, 
                "LastDate", LastDate,
                "AuthenticationCount", AuthenticationCount,
                "RevokedCount", RevokedCount
            };
        }
    }
}
