namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Enumerates the possible license types
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// This is an encrypted license
        /// </summary>
        EncryptedLicense,

        /// <summary>
        /// This is an authenticated license
        /// </summary>
        AuthenticatedLicense,

        /// <summary>
        /// The type of the license is not known
        /// </summary>
        None = 3
    }
}
