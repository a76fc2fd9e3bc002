using System;

namespace Infralution.Licensing
{
    /// <summary>
    /// Thrown when the authentication server refuses a license, with the reason as its message
    /// </summary>
    public class AuthenticatedLicenseException : Exception
    {
        /// <summary>
        /// Create the exception
        /// </summary>
        /// <param name="message">The reason the license is refused</param>
        public AuthenticatedLicenseException(string message)
            : base(message)
        {
        }
    }
}
