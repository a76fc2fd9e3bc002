namespace Infralution.Licensing.Data
{
    /// <summary>
    /// This class represents a row in the LicenseKeySale database table
    /// and encapsulates all interaction with the database
    /// </summary>
    public class LicenseKeySale
    {
        private Database _database;

        /// <summary>
        /// Gets or sets the license key ID
        /// </summary>
        public int LicenseKey_ID { get; set; }
        /// <summary>
        /// Gets or sets the sale ID
        /// </summary>
        public int Sale_ID { get; set; }

        /// <summary>
        /// Constructor 
        /// </summary>
        public LicenseKeySale(Database database)
        {
            if (database == null) { throw new System.ArgumentNullException("database"); }
            _database = database;
        }

        /// <summary>
        /// Insert a new sale into the database
        /// </summary>
        public void Insert()
        {
            // Column-name and value pairs for a row linking a key to a sale; nothing here checks
            // that either ID exists.
            _database.Insert("LicenseKeySale", new object[] {
                "LicenseKey_ID", LicenseKey_ID,
                "Sale_ID", Sale_ID });
        }
    }
}
