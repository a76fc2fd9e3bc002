namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Enumeration of possible XML schema versions that are handled
    /// </summary>
    public enum SchemaKind
    {
        /// <summary>
        /// Default value, so an uninitialised field reads as Unknown.
        /// </summary>
        Unknown,
        LicenseTracker,
        Authentication,
        IPN
    }
}
