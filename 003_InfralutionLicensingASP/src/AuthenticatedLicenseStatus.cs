#pragma warning disable 1591

namespace Infralution.Licensing.ASP {
    
    /// <summary>
    /// Contains values that indicate the validation status of the license
    /// </summary>
    public enum AuthenticatedLicenseStatus {
        /// <summary>
        /// Explicit values are set on every member, so reordering or inserting members leaves the
        /// stored and transmitted numbers unchanged; zero means no validation has run.
        /// </summary>
        Unvalidated=0,
        Unauthenticated=1,
        Valid=2,
        Expired=3,
        InvalidComputer=4,
        TerminalServicesNotAllowed=5,
        InvalidProduct=6,
        InvalidKey=7,
        InvalidSignature=8,
    }
}

#pragma warning restore 1591
