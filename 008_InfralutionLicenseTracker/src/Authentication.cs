using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A record of a license key authenticated on a computer
    /// </summary>
    public class Authentication : VirtualRecord
    {
        /// <summary>
        /// Delete the authentications of a license key
        /// </summary>
        public static void Delete(LicenseKey licenseKey)
        {
            LicenseDatabase.Execute("DELETE FROM Authentication WHERE LicenseKey_ID = ?", licenseKey.ID);
        }

        /// <summary>
        /// Delete the authentication of a license key on a computer
        /// </summary>
        public static void Delete(LicenseKey licenseKey, string computer)
        {
            LicenseDatabase.Execute("DELETE FROM Authentication WHERE LicenseKey_ID = ? AND Computer = ?", licenseKey.ID, computer);
        }

        /// <summary>
        /// The ID of the license key
        /// </summary>
        public int LicenseKey_ID
        {
            get { return Convert.ToInt32(this["LicenseKey_ID"]); }
        }

        /// <summary>
        /// The name of the computer
        /// </summary>
        public string Computer
        {
            get { return (string)this["Computer"]; }
        }

        /// <summary>
        /// The IP address the authentication came from
        /// </summary>
        public string IPAddress
        {
            get { return (string)this["IPAddress"]; }
        }

        /// <summary>
        /// The date the key was first authenticated on the computer
        /// </summary>
        public DateTime AuthenticationDate
        {
            get { return Convert.ToDateTime(this["FirstDate"]); }
        }

        /// <summary>
        /// Return the computer name
        /// </summary>
        public override string ToString()
        {
            return Computer;
        }
    }
}
