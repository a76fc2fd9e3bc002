using System.ComponentModel;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Represents the applicable filter when analysing sales
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SalesFilter
    {
        /// <summary>
        /// Include all licences
        /// </summary>
        All = 0,
        /// <summary>
        /// Include evaluation licences only
        /// </summary>
        Evaluations = 1,
        /// <summary>
        /// Include sales only (exclude evaluations and upgrades)
        /// </summary>
        Sales = 2,
        /// <summary>
        /// Include upgrades only (exclude sales and evaluations)
        /// </summary>
        Upgrades = 3,
        /// <summary>
        /// Include new sales only (exclude upgrades sales and evaluations)
        /// </summary>
        NewSales = 4
    }
}
