using System;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Type of license created
    /// </summary>
    public enum LicenseType : int 
    {
        /// <summary>
        /// Encrypted only license 
        /// </summary>
        EncryptedLicense = 0,
        
        /// <summary>
        /// Authenticated license 
        /// </summary>
        AuthenticatedLicense = 1,
        
        /// <summary>
        /// Evaluation license (tracker only)
        /// </summary>
        None = 3
    }
}
