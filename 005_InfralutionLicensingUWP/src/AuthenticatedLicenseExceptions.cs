namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// Thrown when the authentication server refuses a key because its license has expired
    /// </summary>
    public class LicenseExpiredException : AuthenticatedLicenseException
    {
        /// <summary>
        /// Create the exception
        /// </summary>
        public LicenseExpiredException()
            : base(LicenseResources.LicenseExpiredExceptionMsg)
        {
        }
    }

    /// <summary>
    /// Thrown when the authentication server no longer authenticates a license on the computer
    /// </summary>
    public class LicenseRevokedException : AuthenticatedLicenseException
    {
        /// <summary>
        /// Create the exception
        /// </summary>
        public LicenseRevokedException()
            : base(LicenseResources.LicenseRevokedMsg)
        {
        }
    }

    /// <summary>
    /// Thrown when the authentication server refuses to deauthenticate a license because the key has been
    /// deauthenticated the maximum number of times
    /// </summary>
    public class DeauthenticationsExceededException : AuthenticatedLicenseException
    {
        /// <summary>
        /// Create the exception
        /// </summary>
        public DeauthenticationsExceededException()
            : base(LicenseResources.DeauthenticationsExceededMsg)
        {
        }
    }
}
