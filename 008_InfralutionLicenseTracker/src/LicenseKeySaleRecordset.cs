using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The links of license keys to the sales they were sold in
    /// </summary>
    public class LicenseKeySaleRecordset : VirtualRecordset
    {
        /// <summary>
        /// Create a recordset of all links
        /// </summary>
        public LicenseKeySaleRecordset()
            : base(LicenseDatabase.VirtualConnection, "LicenseKeySale", "LicenseKey_ID", "SELECT * FROM LicenseKeySale")
        {
        }

        /// <summary>
        /// Create a new link, inserted by its Update
        /// </summary>
        public LicenseKeySale AddNew()
        {
            return (LicenseKeySale)NewRecord();
        }

        /// <summary>
        /// Create a link record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new LicenseKeySale();
        }
    }
}
