using System;
using System.Data.Common;
using System.Xml;

namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Represents a product keys distributor
    /// </summary>
    public class Distributor
    {
        /// <summary>
        /// Reference to the database object we were created from
        /// </summary>
        private Database _database;

        /// <summary>
        /// The ID of the Distributor
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// The name of the Distributor
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Comments for this distributor 
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Create a Distributor from a database result
        /// </summary>
        public Distributor(Database database, DbDataReader reader) : this(database)
        {
            ID = (int) reader["ID"];
            Name = reader["Name"] as string;
            Comments = reader["Comments"] as string;
        }
        
        /// <summary>
        /// Create a Distributor from an Xml <paramref name="xmlReader"/> 
        /// </summary>
        public Distributor(Database database, XmlReader xmlReader) : this(database)
        {
            // The layout is the same as IpnServer: the child order is free, unknown elements are
            // skipped, and a missing ID stays 0.
            xmlReader.ReadStartElement("Distributor");
            while (xmlReader.IsStartElement())
            {
                switch (xmlReader.Name)
                {
                    case "ID": ID = xmlReader.ReadElementContentAsInt(); break;     
                    case "Name": Name = xmlReader.ReadElementString(); break;
                    case "Comments": Comments = xmlReader.ReadElementString(); break;
                    default: xmlReader.Skip(); break;
                } 
            }
            xmlReader.ReadEndElement();
        }

        /// <summary>
        /// Update the fields for this distributor in the database
        /// </summary>
        public bool Update()
        {
            return _database.Update("Distributor", ID, GetFieldValues());
        }

        /// <summary>
        /// Insert this distributor in the database
        /// </summary>
        public void Insert()
        {
            // A LicenseTracker schema gets its ID from the database. Otherwise the ID already
            // held, for example one read from XML, is stored as given.
            if (_database.SchemaKind == SchemaKind.LicenseTracker)
            {
                ID = _database.InsertAndGetID("Distributor", GetFieldValues());    
            }
            else
            {
                _database.Insert("Distributor", ID, GetFieldValues());
            }
        }

        /// <summary>
        /// Update or Insert this distributor in the database
        /// </summary>
        public void UpdateOrInsert()
        {
            // Insert runs only when Update returns false, so an existing ID is updated and not
            // duplicated.
            if (!Update())
            {
                Insert();
            }
        }

        private Distributor(Database database)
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
            return new object[] 
            {
                "Name", Database.Truncate(Name, 50),
                "Comments", Comments 
            };
        }
    }
}
