using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A distributor record: a reseller, or the vendor itself, through which sales are made
    /// </summary>
    public partial class Distributor : VirtualRecord
    {
        /// <summary>
        /// The primary key
        /// </summary>
        public int ID
        {
            get { return Convert.ToInt32(this["ID"]); }
        }

        /// <summary>
        /// The name of the distributor
        /// </summary>
        public string Name
        {
            get { return (string)this["Name"]; }
            set { this["Name"] = value; }
        }

        /// <summary>
        /// Return the name
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
