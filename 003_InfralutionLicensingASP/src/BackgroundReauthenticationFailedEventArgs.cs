using System;

namespace Infralution.Licensing.ASP
{
    /// <summary>
    /// The detail of a failed background re-authentication of the product license
    /// </summary>
    public class BackgroundReauthenticationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// The exception giving the reason the re-authentication failed
        /// </summary>
        public readonly Exception Exception;

        /// <summary>
        /// Create a new instance for the given reason
        /// </summary>
        /// <param name="exception">the reason the re-authentication failed</param>
        public BackgroundReauthenticationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
