using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The authentications of a license key
    /// </summary>
    public class AuthenticationRecordset : VirtualRecordset
    {
        /// <summary>
        /// Create a recordset of the authentications of the given license key
        /// </summary>
        public AuthenticationRecordset(LicenseKey licenseKey)
            : base(LicenseDatabase.VirtualConnection, "Authentication", "ID", "SELECT * FROM Authentication")
        {
            SetFixedFilter("LicenseKey_ID = ?", licenseKey.ID);
        }

        /// <summary>
        /// Create an authentication record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new Authentication();
        }
    }
}
