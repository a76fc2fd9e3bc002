using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Xml;
using Infralution.Licensing.CustomGenerator;

namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Represents a product keys sale
    /// </summary>
    public class Sale : ISale
    {
        /// <summary>
        /// Reference to the database object we were created from
        /// </summary>
        private Database _database;

        /// <summary>
        /// The ID of the sale
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// The ID of the product 
        /// </summary>
        public int Product_ID { get; set; }

        /// <summary>
        /// The name of the product
        /// </summary>
        public string ProductName
        {
            get
            {
                // Looks the product up by ID on every read, so a Product_ID with no matching
                // product fails here rather than when the sale is loaded.
                return _database.GetProduct(Product_ID).Name;
            }
        }

        /// <summary>
        /// The Id of the Distributor for this sale
        /// </summary>
        public int Distributor_ID { get; set; }

        /// <summary>
        /// The name of the Distributor for this sale
        /// </summary>
        public string DistributorName
        {
            get
            {
                // Looks the distributor up on every read; a Distributor_ID with no matching row
                // fails here, not at load time.
                return _database.GetDistributor(Distributor_ID).Name;
            }
        }

        /// <summary>
        /// The customer this sale was to
        /// </summary>
        public int Customer_ID { get; set; }

        /// <summary>
        /// The date this sale was made
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Is this an evaluation
        /// </summary>
        public bool Evaluation { get; set; }

        /// <summary>
        /// A customer reference for this sale (e.g. purchase order #)
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Whether this sale is an upgrade 
        /// </summary>
        public bool IsUpgrade { get; set; }

        /// <summary>
        /// The price paid for this sale
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// The apparent quantity sold - (the product quantity may be specified
        /// as a multiple of this) 
        /// </summary>
        public short Quantity { get; set; }

        /// <summary>
        /// Comments for this sale
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Create a new sale
        /// </summary>
        public Sale(Database database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            _database = database;
        }

        /// <summary>
        /// Create a sale from a database result
        /// </summary>
        public Sale(Database database, DbDataReader reader) : this(database)
        {
            // Direct casts require these columns to be non-null and of exactly these types; a
            // DBNull or a widened column type throws InvalidCastException.
            ID = (int) reader["ID"];
            Distributor_ID = (int) reader["Distributor_ID"];
            Customer_ID = (int) reader["Customer_ID"];
            Product_ID = (int) reader["Product_ID"];
            Date = (DateTime) reader["Date"];
            Evaluation = (bool) reader["Evaluation"];
            // Reference and Comments use "as string", so a DBNull column becomes null instead of
            // throwing.
            Reference = reader["Reference"] as string;
            IsUpgrade = (bool) reader["IsUpgrade"];
            Price = (decimal) reader["Price"];
            // Quantity must be stored as a 16-bit integer column; an int column would not unbox to
            // short.
            Quantity = (short) reader["Quantity"];
            Comments = reader["Comments"] as string;
        }
        
        /// <summary>
        /// Write the sale as Xml
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Sale");
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("Distributor_ID", Distributor_ID.ToString());
            writer.WriteElementString("Customer_ID", Customer_ID.ToString());
            writer.WriteElementString("Product_ID", Product_ID.ToString());
            // The "u" format gives a sortable universal pattern such as "2010-03-05 14:30:00Z"
            // without converting the time, so the Z does not prove the value was UTC.
            writer.WriteElementString("Date", Date.ToString("u"));
            writer.WriteElementString("Evaluation", Evaluation.ToString());
            writer.WriteElementString("Reference", Reference);
            writer.WriteElementString("IsUpgrade", IsUpgrade.ToString());
            // Invariant culture keeps the decimal point a '.', so 12.50 is never written as
            // "12,50" on a machine using another culture.
            writer.WriteElementString("Price", Price.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Quantity", Quantity.ToString());
            writer.WriteElementString("Comments", Comments);
            writer.WriteEndElement();

        }

        /// <summary>
        /// Insert this sale in the database
        /// </summary>
        public void Insert()
        {
            // The database assigns the ID; call Insert before AddLicenseKey, otherwise the links
            // are written with the old ID.
            ID = _database.InsertAndGetID("Sale", GetFieldValues());
        }

        /// <summary>
        /// Update the fields for this sale in the database
        /// </summary>
        public bool Update()
        {
            // The ID must already identify a stored row; the result reports whether the update
            // succeeded.
            return _database.Update("Sale", ID, GetFieldValues());
        }

        /// <summary>
        /// Add a license key to the sale by adding a LicenseKeySale link
        /// </summary>
        public void AddLicenseKey(LicenseKey licenseKey)
        {
            // Each call inserts a new link row without checking for an existing one, so adding the
            // same key twice links it twice.
            LicenseKeySale keySale = new LicenseKeySale(_database);
            keySale.Sale_ID = ID;
            keySale.LicenseKey_ID = licenseKey.ID;
            keySale.Insert();
        }

        /// <summary>
        /// Add a set of license keys to the sale by adding LicenseKeySale links
        /// </summary>
        public void AddLicenseKeys(LicenseKey[] licenseKeys)
        {
            // Keys are linked one at a time; if one insert fails, the keys before it stay linked.
            foreach (LicenseKey licenseKey in licenseKeys)
            {
                AddLicenseKey(licenseKey);
            }
        }

        /// <summary>
        /// Get the set of license keys for this sale
        /// </summary>
        public LicenseKey[] GetLicenseKeys()
        {
            List<LicenseKey> licenseKeys = new List<LicenseKey>();
            // The reader is disposed before the array is returned, so callers never hold an open
            // reader.
            using (DbDataReader licenseKeyReader = _database.OpenSaleLicenseKeyReader(ID))
            {
                while (licenseKeyReader.Read())
                {
                    licenseKeys.Add(new LicenseKey(_database, licenseKeyReader));
                }
            }
            return licenseKeys.ToArray();
        }

        /// <summary>
        /// Remove a license key from the sale
        /// </summary>
        public void RemoveLicenseKey(LicenseKey licenseKey)
        {
            using (DbCommand cmd = _database.Connection.CreateCommand())
            {
                // Only the link row is deleted; the licence key itself stays in the database.
                cmd.CommandText = "DELETE FROM LicenseKeySale WHERE " + 
                                  "Sale_ID=@pSale_ID AND LicenseKey_ID=@pLicenseKey_ID";
                Database.AddInputParameter(cmd, "@pSale_ID", ID);
                Database.AddInputParameter(cmd, "@pLicenseKey_ID", licenseKey.ID);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Remove all license keys from the sale
        /// </summary>
        public void RemoveAllLicenseKeys()
        {
            using (DbCommand cmd = _database.Connection.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM LicenseKeySale WHERE Sale_ID=@pSale_ID";
                Database.AddInputParameter(cmd, "@pSale_ID", ID);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Get the field values as an array
        /// </summary>
        private object[] GetFieldValues()
        {
            // Entries alternate between column name and value, so the array length must stay even.
            // ID is left out because it is either assigned by the database or passed separately.
            return new object[] 
            {
                "Product_ID", Product_ID, 
                "Distributor_ID", Distributor_ID,
                "Customer_ID", Customer_ID,
                "Date", Date,
                "Evaluation", Evaluation,
                "Reference", Database.Truncate(Reference, 50),
                "IsUpgrade", IsUpgrade,
                "Price", Price,
                "Quantity", Quantity,
                "Comments", Comments 
            };
        }


    }
}
