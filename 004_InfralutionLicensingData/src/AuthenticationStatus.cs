namespace Infralution.Licensing.Data
{

    /// <summary>
    /// Enumeration for possible authentication status
    /// </summary>
    public enum AuthenticationStatus
    {
        /// <summary>
        /// There are currently xx active authentications for this licence.
        /// </summary>
        /// <remarks>
        /// NOTE: This string must be kept in sync with the "Status" enumeration in the web application
        /// as this string is parsed by the web application to set the status.
        /// </remarks>
        Active,

        /// <summary>
        /// The authentication has been deactivated and should no longer be valid. 
        /// </summary>
        /// <remarks>
        /// NOTE: This string must be kept in sync with the "Status" enumeration in the web application
        /// as this string is parsed by the web application to set the status.
        /// </remarks>
        Deauthenticated,

        /// <summary>
        /// The account associated with the authentication has been disabled.
        /// </summary>
        /// <remarks>
        /// NOTE: This string must be kept in sync with the "Status" enumeration in the web application
        /// as this string is parsed by the web application to set the status.
        /// </remarks>
        Deactivated
    }
}
