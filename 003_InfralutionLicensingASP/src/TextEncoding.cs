namespace Infralution.Licensing.ASP
{
    /// <summary>
    /// The text encoding used to transmit sign-up, key activation and product feature data  
    /// </summary>
    public enum TextEncoding
    {
        /// <summary>
        /// Hex encoded text (supported for backwards compatibility)
        /// </summary>
        Hex,

        /// <summary>
        /// Base 32 encoded text (more compact than hex)
        /// </summary>
        Base32,
    }
}
