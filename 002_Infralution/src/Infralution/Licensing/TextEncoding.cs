namespace Infralution.Licensing
{
    /// <summary>
    /// Enumeration of valid encodings for text keys
    /// </summary>
    enum TextEncoding
    {
        /// <summary>
        /// Hexadecimal encoding (2 characters per byte)
        /// </summary>
        Hex,
        /// <summary>
        /// Base32 encoding
        /// </summary>
        Base32
    }
}
