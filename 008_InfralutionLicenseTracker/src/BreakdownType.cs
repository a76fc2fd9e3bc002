using System.ComponentModel;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Represents the type of breakdown of the license count
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum BreakdownType
    {
        /// <summary>
        /// Breakdown by product version/name.
        /// </summary>        
        Product = 0,
        /// <summary>
        /// Breakdown by country the license was sold in
        /// </summary>
        Country = 1,
        /// <summary>
        /// Breakdown by sales person the license was sold by
        /// </summary>
        Distributor = 2
    }
}
