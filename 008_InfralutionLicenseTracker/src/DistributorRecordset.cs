using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The distributors, ordered by name
    /// </summary>
    public class DistributorRecordset : VirtualRecordset
    {
        /// <summary>
        /// Create a recordset of all distributors
        /// </summary>
        public DistributorRecordset()
            : base(LicenseDatabase.VirtualConnection, "Distributor", "ID", "SELECT * FROM Distributor")
        {
            SortField = "Name";
        }

        /// <summary>
        /// Create a new distributor, inserted by its Update
        /// </summary>
        public Distributor AddNew()
        {
            return (Distributor)NewRecord();
        }

        /// <summary>
        /// Create a distributor record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new Distributor();
        }
    }
}
