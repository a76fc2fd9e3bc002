namespace Infralution.Common
{
    /// <summary>
    /// Utility functions for strings
    /// </summary>
    public static class StringUtilities
    {
        /// <summary>
        /// Convert blank strings to null
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <returns>Null if the value is null, empty or only white space, else the value</returns>
        public static string BlankToNull(string value)
        {
            if (value == null || value.Trim().Length == 0)
            {
                return null;
            }
            return value;
        }
    }
}
