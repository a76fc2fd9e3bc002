using System;
using System.Data.Common;
using System.Xml;
using System.Globalization;

namespace Infralution.Licensing.Data
{
    /// <summary>
    /// This class represents a row in the LicenseKey database table
    /// and encapsulates all interaction with the database
    /// </summary>
    public class LicenseKey
    {
        #region Member variables 

        private Database _database;
        
        #endregion 

        #region Fields
        /// <summary>
        /// Gets or sets the row ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Gets or sets the ID of the product that this license grants access to
        /// </summary>
        public int Product_ID { get; set; }
        /// <summary>
        /// Gets or sets the ID of the distributor associated with this license
        /// </summary>
        public int? Distributor_ID { get; set; }
        /// <summary>
        /// Gets or sets the date the license key was issued
        /// </summary>
        public DateTime? DateIssued { get; set; }
        /// <summary>
        /// Gets or sets the order sequence for the license key
        /// </summary>
        public int SerialNo { get; set; }
        /// <summary>
        /// Gets or sets the license key string
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Gets or sets the product information string stored in the license key
        /// </summary>
        public string ProductInfo { get; set; }
        /// <summary>
        /// Gets or sets the maximum number of computers this license allows to be authenticated
        /// </summary>
        public int? MaxAuthentications { get; set; }
        /// <summary>
        /// Gets or sets the maximum number of times computers with this license can be deauthenticated.
        /// When null this means no limit
        /// </summary>
        public int? MaxDeauthentications { get; set; }
        /// <summary>
        /// Gets or sets the number of floating licenses to issue for this license key.  If null, SPLA
        /// per user licensing is assumed 
        /// </summary>
        public int? NumFloatingLicenses { get; set; }
        /// <summary>
        /// Gets or sets whether authentications from computers with this license
        /// from a shared server are blocked. When null this means allow.
        /// </summary>
        public bool? BlockTerminalServices { get; set; }
        /// <summary>
        /// Whether to attempt to detect cloned computers i.e. two authentications with the same volume
        /// serial number but different computer names.  When null this means no detection.
        /// </summary>
        public bool? DetectClonedComputers { get; set; }
        /// <summary>
        /// Gets or sets the additional data that was sent by the product as part of authentication
        /// </summary>
        public string AuthenticationData { get; set; }
        /// <summary>
        /// Gets or sets the total number of new authentications with this license key
        /// </summary>
        public int NewAuthenticationCount { get; set; }
        /// <summary>
        /// Gets or sets the total number of failed authentications with this license key
        /// </summary>
        public int FailedAuthenticationCount { get; set; }
        /// <summary>
        /// Gets or sets the total number of revoked authentications with this license key
        /// </summary>
        public int RevokedAuthenticationCount { get; set; }
        /// <summary>
        /// Gets or sets the date of the last authentication with this license key
        /// </summary>
        public DateTime? LastAuthenticationDate { get; set; }
        /// <summary>
        /// Gets or sets the date of the first authentication with this license key
        /// </summary>
        public DateTime? FirstAuthenticationDate { get; set; }
        /// <summary>
        /// Gets or sets the date that this license expires
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
        /// <summary>
        /// Gets or sets the number of days to add from the date of the subscription or first activation until the
        /// license expires.  This can be used either to extend the expiry date of the license or to
        /// generate keys with a common expiry date based on date of first use rather than request date. 
        /// </summary>
        public int? ExpiryDays { get; set; }
        /// <summary>
        /// Gets or sets the date the license key was last changed
        /// </summary>
        public DateTime? ChangedDate { get; set; }
        /// <summary>
        /// Gets or sets any comments about the license key
        /// </summary>
        public string Comments { get; set; }
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseKey(Database database)
        {
            if (database == null) { throw new ArgumentNullException("database"); }
            _database = database;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseKey(Database database, DbDataReader reader) : this(database)
        {
            // Rows selected from a join name the first column differently, so the ID is read by
            // position when the first column is the key's own ID and by the qualified name
            // otherwise.
            if (reader.GetName(0) == "ID")
            {
                ID = (int)reader[0];
            }
            else
            {
                ID = (int)reader["LicenseKey.ID"];
            }
            // Non-nullable columns are cast directly, so a DBNull in any of them throws here
            // instead of loading a default.
            Product_ID = (int)reader["Product_ID"];
            Distributor_ID = Database.ReadNullableInt32(reader, "Distributor_ID");
            DateIssued = Database.ReadNullableDateTime(reader, "DateIssued");
            SerialNo = (int)reader["SerialNo"];
            // The as-cast turns DBNull into null, so missing strings load as null rather than
            // throwing.
            ProductInfo = reader["ProductInfo"] as string;
            Key = reader["Key"] as string;
            MaxAuthentications = Database.ReadNullableInt32(reader, "MaxAuthentications");
            MaxDeauthentications = Database.ReadNullableInt32(reader, "MaxDeauthentications");
            NumFloatingLicenses = Database.ReadNullableInt32(reader, "NumFloatingLicenses");
            BlockTerminalServices = Database.ReadNullableBool(reader, "BlockTerminalServices");
            DetectClonedComputers = Database.ReadNullableBool(reader, "DetectClonedComputers");
            AuthenticationData = reader["AuthenticationData"] as string;
            NewAuthenticationCount = (int)reader["NewAuthenticationCount"];
            FailedAuthenticationCount = (int)reader["FailedAuthenticationCount"];
            RevokedAuthenticationCount = (int)reader["RevokedAuthenticationCount"];
            LastAuthenticationDate = Database.ReadNullableDateTime(reader, "LastAuthenticationDate");
            FirstAuthenticationDate = Database.ReadNullableDateTime(reader, "FirstAuthenticationDate");
            ExpiryDate = Database.ReadNullableDateTime(reader, "ExpiryDate");
            ExpiryDays = Database.ReadNullableInt32(reader, "ExpiryDays");
            ChangedDate = Database.ReadNullableDateTime(reader, "ChangedDate");
            Comments = reader["Comments"] as string;
        }
        
        /// <summary>
        /// Constructor from XML
        /// </summary>
        public LicenseKey(Database database, XmlReader xmlReader) : this(database)
        {
            // Elements may come in any order and unknown ones are skipped, so files with extra or
            // fewer elements still load; absent elements keep their default values.
            xmlReader.ReadStartElement("LicenseKey");
            while (xmlReader.IsStartElement()) 
            {
                switch (xmlReader.Name) 
                {
                    case "Product_ID":
                        // The ID element written by WriteXml has no case here and is skipped, so a
                        // key read from XML has ID 0 until Insert assigns one.
                        Product_ID = xmlReader.ReadElementContentAsInt();
                        break;
                    case "Distributor_ID":
                        Distributor_ID = xmlReader.ReadElementContentAsInt();
                        break;
                    case "DateIssued":
                        // Dates are written with the "u" format and parsed with the invariant
                        // culture, so a round trip does not depend on the server's locale.
                        DateIssued = DateTime.Parse(xmlReader.ReadElementString(), CultureInfo.InvariantCulture).ToUniversalTime();
                        break;
                    case "SerialNo":
                        SerialNo = xmlReader.ReadElementContentAsInt();
                        break;
                    case "ProductInfo":
                        ProductInfo = xmlReader.ReadElementString();
                        break;
                    case "Key":
                        Key = xmlReader.ReadElementString();
                        break;
                    case "MaxAuthentications":
                        MaxAuthentications = xmlReader.ReadElementContentAsInt();
                        break;
                    case "MaxDeauthentications":
                        MaxDeauthentications = xmlReader.ReadElementContentAsInt();
                        break;
                    case "NumFloatingLicenses":
                        NumFloatingLicenses = xmlReader.ReadElementContentAsInt();
                        break;
                    case "BlockTerminalServices":
                        // Boolean.Parse accepts the "True"/"False" text that bool.ToString writes,
                        // ignoring case; any other text throws.
                        BlockTerminalServices = Boolean.Parse(xmlReader.ReadElementString());
                        break;
                    case "DetectClonedComputers":
                        DetectClonedComputers = Boolean.Parse(xmlReader.ReadElementString());
                        break;
                    case "AuthenticationData":
                        AuthenticationData = xmlReader.ReadElementString();
                        break;
                    case "NewAuthenticationCount":
                        NewAuthenticationCount = xmlReader.ReadElementContentAsInt();
                        break;
                    case "FailedAuthenticationCount":
                        FailedAuthenticationCount = xmlReader.ReadElementContentAsInt();
                        break;
                    case "RevokedAuthenticationCount":
                        RevokedAuthenticationCount = xmlReader.ReadElementContentAsInt();
                        break;
                    case "LastAuthenticationDate":
                        LastAuthenticationDate = DateTime.Parse(xmlReader.ReadElementString(), CultureInfo.InvariantCulture).ToUniversalTime();
                        break;
                    case "FirstAuthenticationDate":
                        FirstAuthenticationDate = DateTime.Parse(xmlReader.ReadElementString(), CultureInfo.InvariantCulture).ToUniversalTime();
                        break;
                    case "ExpiryDate":
                        ExpiryDate = DateTime.Parse(xmlReader.ReadElementString(), CultureInfo.InvariantCulture).ToUniversalTime();
                        break;
                    case "ExpiryDays":
                        ExpiryDays = xmlReader.ReadElementContentAsInt();
                        break;
                    case "Comments":
                        Comments = xmlReader.ReadElementString();
                        break;
                    default:    
                        // Skip also consumes the unknown element's children, so the loop resumes
                        // at the next sibling.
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
            // Nullable values are written only when set and the three counters only when above
            // zero, so a missing element reads back as null or zero.
            writer.WriteStartElement("LicenseKey");
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("Product_ID", Product_ID.ToString());
            if (Distributor_ID != null) { writer.WriteElementString("Distributor_ID", Distributor_ID.Value.ToString()); }
            if (DateIssued != null) { writer.WriteElementString("DateIssued", DateIssued.Value.ToString("u")); }
            writer.WriteElementString("SerialNo", SerialNo.ToString());
            // ProductInfo is written even when null, giving an empty element that reads back as an
            // empty string rather than null.
            writer.WriteElementString("ProductInfo", ProductInfo);
            if (Key != null) { writer.WriteElementString("Key", Key); }
            if (MaxAuthentications != null) { writer.WriteElementString("MaxAuthentications", MaxAuthentications.ToString()); }
            if (MaxDeauthentications != null) { writer.WriteElementString("MaxDeauthentications", MaxDeauthentications.ToString()); }
            if (NumFloatingLicenses != null) { writer.WriteElementString("NumFloatingLicenses", NumFloatingLicenses.ToString()); }
            if (BlockTerminalServices != null) { writer.WriteElementString("BlockTerminalServices", BlockTerminalServices.ToString()); }
            if (DetectClonedComputers != null) { writer.WriteElementString("DetectClonedComputers", DetectClonedComputers.ToString()); }
            if (AuthenticationData != null) { writer.WriteElementString("AuthenticationData", AuthenticationData); }
            if (NewAuthenticationCount > 0) { writer.WriteElementString("NewAuthenticationCount", NewAuthenticationCount.ToString()); }
            if (FailedAuthenticationCount > 0) { writer.WriteElementString("FailedAuthenticationCount", FailedAuthenticationCount.ToString()); }
            if (RevokedAuthenticationCount > 0) { writer.WriteElementString("RevokedAuthenticationCount", RevokedAuthenticationCount.ToString()); }
            if (LastAuthenticationDate != null) { writer.WriteElementString("LastAuthenticationDate", LastAuthenticationDate.Value.ToString("u")); }
            if (FirstAuthenticationDate != null) { writer.WriteElementString("FirstAuthenticationDate", FirstAuthenticationDate.Value.ToString("u")); }
            if (ExpiryDate != null) { writer.WriteElementString("ExpiryDate", ExpiryDate.Value.ToString("u")); }
            if (ExpiryDays != null) { writer.WriteElementString("ExpiryDays", ExpiryDays.Value.ToString()); }
            if (ChangedDate != null) { writer.WriteElementString("ChangedDate", ChangedDate.Value.ToString("u")); }
            if (Comments != null) { writer.WriteElementString("Comments", Comments); }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Delete the authentication record for the given computer
        /// </summary>
        public void DeleteAuthentication(string computer)
        {
            using (DbCommand cmd = _database.Connection.CreateCommand()) 
            {
                // Removes that computer's row outright rather than marking it deactivated, so it
                // no longer counts as active or deactivated.
                cmd.CommandText = "DELETE FROM Authentication WHERE LicenseKey_ID=@pID AND Computer=@pComputer";
                Database.AddInputParameter(cmd, "pID", ID);
                Database.AddInputParameter(cmd, "pComputer", computer);
                cmd.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Delete this record from the database
        /// </summary>
        public void Delete()
        {
            using (DbCommand cmd = _database.Connection.CreateCommand()) 
            {
                // Only the key row is deleted here; its Authentication and LicenseKeySale rows are
                // not touched by this statement.
                cmd.CommandText = "DELETE FROM LicenseKey WHERE ID=@pID";
                Database.AddInputParameter(cmd, "pID", ID);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Get the number of active authentications with this license key
        /// </summary>
        public int ActiveAuthenticationCount()
        {
            using (DbCommand cmd = _database.Connection.CreateCommand()) 
            {
                // active authentications are ones that are not deactivated
                cmd.CommandText = "SELECT COUNT(ID) FROM Authentication WHERE LicenseKey_ID=@pID AND Status<>2";
                Database.AddInputParameter(cmd, "pID", ID);
                return (int) cmd.ExecuteScalar();            
            }            
        }

        /// <summary>
        /// Get the number of authentications with this license key deactivated since the given date
        /// </summary>
        public int DeactivatedAuthenticationCount(DateTime sinceDate)
        {
            using (DbCommand cmd = _database.Connection.CreateCommand()) 
            {
                // The comparison is strictly after sinceDate, so a deactivation stamped exactly at
                // sinceDate is not counted.
                cmd.CommandText = "SELECT COUNT(ID) FROM Authentication WHERE LicenseKey_ID=@pID AND Status=2 AND LastDate > @pDate";
                Database.AddInputParameter(cmd, "pID", ID);
                Database.AddInputParameter(cmd, "pDate", sinceDate);
                return (int) cmd.ExecuteScalar();            
            }            
        }

        /// <summary>
        /// Get the number of deactivated authentications with this license key
        /// </summary>
        public int DeactivatedAuthenticationCount()
        {
            using (DbCommand cmd = _database.Connection.CreateCommand()) 
            {
                cmd.CommandText = "SELECT COUNT(ID) FROM Authentication WHERE LicenseKey_ID=@pID AND Status=2";
                Database.AddInputParameter(cmd, "pID", ID);
                return (int) cmd.ExecuteScalar();            
            }            
        }

        /// <summary>
        /// Select the authentication record for this computer or null if this computer has not registered before
        /// </summary>
        public Authentication GetAuthentication(string computer)
        {
            Authentication result = null;
            using (DbCommand cmd = _database.Connection.CreateCommand()) 
            {
                // Only the first matching row is read, so if the same computer appears more than
                // once for this key the rest are ignored.
                cmd.CommandText = "SELECT * FROM Authentication WHERE LicenseKey_ID=@pID AND Computer = @pComputer";
                Database.AddInputParameter(cmd, "pID", ID);
                Database.AddInputParameter(cmd, "pComputer", computer);
                using (DbDataReader reader = cmd.ExecuteReader()) 
                {
                    if (reader.Read())
                    {
                        result = new Authentication(_database, reader);
                    }
                }    
            }
            return result;
        }
        
        /// <summary>
        /// Check this license key is authenticated for the given computer.
        /// </summary>
        public bool CheckAuthenticated(string computer, bool checkExpiryDate)
        {
            Authentication authentication = GetAuthentication(computer);
            bool active = authentication != null && authentication.Status == AuthenticationStatus.Active;
            
            DateTime now = DateTime.UtcNow;
            // A computer that is unknown or not active counts as a revocation; the key's totals
            // are saved even when no authentication row exists.
            if (!active)
            {
                // update the revoked count for the authentication and the license key overall
                if (authentication != null)
                {
                    authentication.RevokedCount++;
                    authentication.LastDate = now;
                    authentication.Update();
                }
                RevokedAuthenticationCount++;
                LastAuthenticationDate = now;
                ChangedDate = now;
                // This saves the key whenever the check fails, so a check has the side effect of a
                // database write.
                Update();
            }
            // An expiry failure only clears the result; unlike the inactive case it updates no
            // counters and writes nothing.
            if (active)
            {
                // only check the expiry date if requested
                if (checkExpiryDate && ExpiryDate != null) 
                {
                    // if the expiry date is passed the license key is not valid
                    if (now > ExpiryDate.Value)
                    {
                        active = false;
                    }
                }
            }
            return active;
        }
        
        /// <summary>
        /// Deactivate all authentications on this key
        /// </summary>
        public void Deactivate()
        {
            using (DbCommand cmd = _database.Connection.CreateCommand()) 
            {
                cmd.CommandText = "UPDATE Authentication SET Status=2 WHERE LicenseKey_ID=@pID";
                Database.AddInputParameter(cmd, "pID", ID);
                cmd.ExecuteNonQuery();            
            }
            // force the customer to buy a new license key
            ChangedDate = DateTime.UtcNow; 
            // Setting the limit to 0 means no computer can take a new activation on this key once
            // every existing one is deactivated.
            MaxAuthentications = 0;
            Update();
        }
        
        /// <summary>
        /// Insert a new license key into the database
        /// </summary>
        public void Insert()
        {
            // A new key's changed date starts as its last authentication date, which is null for a
            // key never authenticated.
            ChangedDate = LastAuthenticationDate;
            ID = _database.InsertAndGetID("LicenseKey", GetFieldValues());
        }
        
        /// <summary>
        /// Update this license key in the database
        /// </summary>
        public bool Update()
        {
            // ChangedDate is only filled in when empty, so a date already set by the caller is
            // kept.
            if (ChangedDate == null) 
            {
                ChangedDate = LastAuthenticationDate;
            }
            return _database.Update("LicenseKey", ID, GetFieldValues());        
        }
        
        /// <summary>
        /// Generate the database fields from the license key data
        /// </summary>
        private object[] GetFieldValues() 
        {
            // Key and ProductInfo are cut to 450 characters on SQL Server and 255 elsewhere before
            // saving, so longer values are stored shortened.
            int maxLength = _database.IsSqlServer ? 450 : 255;
            // Alternating column-name and value pairs; ID is left out because it identifies the
            // row rather than being written to it.
            return new object[] { 
                "Product_ID", Product_ID,
                "Distributor_ID", Distributor_ID,
                "DateIssued", DateIssued, 
                "Key", Database.Truncate(Key, maxLength),
                "SerialNo", SerialNo,
                "ProductInfo", Database.Truncate(ProductInfo, maxLength),
                "MaxAuthentications", MaxAuthentications,
                "MaxDeauthentications", MaxDeauthentications,
                "NumFloatingLicenses", NumFloatingLicenses,
                "BlockTerminalServices", BlockTerminalServices,
                "DetectClonedComputers", DetectClonedComputers,
                "AuthenticationData", AuthenticationData,
                "NewAuthenticationCount", NewAuthenticationCount,
                "FailedAuthenticationCount", FailedAuthenticationCount,
                "RevokedAuthenticationCount", RevokedAuthenticationCount,
                "LastAuthenticationDate", LastAuthenticationDate,
                "FirstAuthenticationDate", FirstAuthenticationDate,
                "ExpiryDate", ExpiryDate,
                "ExpiryDays", ExpiryDays,
                "ChangedDate", ChangedDate,
                "Comments", Comments
            };
        }

        /// <summary>
        /// Set the license data from a custom generator data format
        /// </summary>
        public void SetLicenseData(Infralution.Licensing.CustomGenerator.CustomGeneratorData data)
        {
            // Every licence term is replaced, including with null, so any term the generator data
            // leaves unset clears the stored one.
            ProductInfo = data.ProductInfo;
            AuthenticationData = data.AuthenticationData;
            MaxAuthentications = data.MaxAuthentications;
            MaxDeauthentications = data.MaxDeauthentications;
            NumFloatingLicenses = data.NumFloatingLicenses;
            BlockTerminalServices = data.BlockTerminalServices;
            DetectClonedComputers = data.DetectClonedComputers;
            ExpiryDate = data.ExpiryDate;
            ExpiryDays = data.ExpiryDays;
            Comments = data.Comments;
        }
    }
    
}
