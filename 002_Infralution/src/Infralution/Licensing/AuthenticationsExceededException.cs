using System;

namespace Infralution.Licensing
{
    /// <summary>
    /// Thrown when the authentication server refuses a key because it has been authenticated on
    /// the maximum number of computers
    /// </summary>
    public class AuthenticationsExceededException : AuthenticatedLicenseException
    {
        /// <summary>
        /// Create the exception
        /// </summary>
        public AuthenticationsExceededException()
            : base("The license key has been authenticated on the maximum number of computers")
        {
        }
    }
}
