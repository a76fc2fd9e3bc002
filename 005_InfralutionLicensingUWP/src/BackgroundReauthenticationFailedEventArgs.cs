using System;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// The detail of a failed background reauthentication of the license
    /// </summary>
    public class BackgroundReauthenticationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// The exception giving the reason the reauthentication failed
        /// </summary>
        public readonly AuthenticatedLicenseException Exception;

        /// <summary>
        /// Create a new instance for the given reason
        /// </summary>
        /// <param name="exception">the reason the reauthentication failed</param>
        public BackgroundReauthenticationFailedEventArgs(AuthenticatedLicenseException exception)
        {
            Exception = exception;
        }
    }
}
