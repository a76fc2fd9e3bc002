#pragma warning disable 1591

namespace Infralution.Licensing.ASP {
    
    /// <summary>
    /// The result of activating a license
    /// </summary>
    public enum AuthenticationResult {
        /// <summary>
        /// Zero is success, so a default or uninitialised result reads as Succeeded; values are
        /// fixed explicitly.
        /// </summary>
        Succeeded=0,
        InvalidKey=1,
        AuthenticationRevoked=2,
        ClonedComputerDetected=3,
        MaxAuthenticationsExceeded=4,
        LicenseExpired=5,
    }
}

#pragma warning restore 1591
