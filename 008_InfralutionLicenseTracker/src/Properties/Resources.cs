/*
 * Gives typed, read-only access to the strings and images embedded under the resource name
 * "Infralution.LicenseTracker.Properties.Resources" in this assembly. One ResourceManager is
 * created on first use and shared by every property. Each string property goes through GetString
 * and each image property through GetBitmap, and the key is looked up again on every read. Only
 * the manager is kept, so a value always reflects the culture in force when it is read. Forms use
 * these properties directly, for example as tool-strip and menu images.
 */
namespace Infralution.LicenseTracker.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The strings and images of the License Tracker (Resources.resx)
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The shared manager, which stays null until the first read of ResourceManager creates it.
        /// Because the field is static, every property and every caller in the program uses the
        /// same instance.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// The resource manager of Resources.resx
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            // The manager is created lazily on the first read and the same instance is returned
            // afterwards. There is no lock, so this getter does not coordinate two threads that
            // make the first read at the same moment.
            get
            {
                // The null test is the only guard against creating the manager again, so nothing
                // else in this class may reset the field to null.
                if (_resourceManager == null)
                {
                    // The base name must equal the embedded resource's full name, meaning the
                    // namespace plus the .resx file name without its extension. If it does not
                    // match, the constructor still succeeds, and the first GetString or GetObject
                    // call throws MissingManifestResourceException instead.
                    _resourceManager = new ResourceManager("Infralution.LicenseTracker.Properties.Resources", typeof(Resources).Assembly);
                }
                // Every later call returns this same instance, so lookups share its cached
                // resource sets rather than reopening the manifest stream.
                return _resourceManager;
            }
        }

        /// <summary>
        /// This is the single path for all string properties below, so changing how strings are
        /// looked up here changes every message and title at once.
        /// </summary>
        private static string GetString(string name)
        {
            // The lookup uses the current UI culture and falls back through parent cultures to the
            // neutral resources. A key that is absent from all of them returns null rather than
            // throwing, so a renamed key shows up as a null message, not an exception.
            return ResourceManager.GetString(name);
        }

        /// <summary>
        /// This is the single path for all Bitmap properties. An absent key gives null, because
        /// casting null to Bitmap succeeds, so callers assigning the result to an Image get no
        /// picture rather than an error.
        /// </summary>
        private static Bitmap GetBitmap(string name)
        {
            // GetObject returns whatever type was stored under the key, so an entry of any type
            // other than Bitmap makes this cast throw InvalidCastException.
            return (Bitmap)ResourceManager.GetObject(name);
        }

        // the strings, then the images (blank placeholders for the missing art)
        internal static string ErrorTitle { get { return GetString("ErrorTitle"); } }
        /// <summary>
        /// The key is read on every access, not at start-up. If CurrentUICulture changes, the next
        /// read returns the text for the new culture without reloading anything. Each property name
        /// matches its key string exactly, and a typo in the key only appears as a null at run
        /// time.
        /// </summary>
        internal static string SettingsErrorMsg { get { return GetString("SettingsErrorMsg"); } }
        internal static string NoDistributorsForImportMsg { get { return GetString("NoDistributorsForImportMsg"); } }
        internal static string NoSalesImporterMsg { get { return GetString("NoSalesImporterMsg"); } }
        internal static string ImportSalesTitles { get { return GetString("ImportSalesTitles"); } }
        internal static string NoEvaluationImporterMsg { get { return GetString("NoEvaluationImporterMsg"); } }
        internal static string ImportEvaluationsTitle { get { return GetString("ImportEvaluationsTitle"); } }
        internal static string AuthenticationServerErrorQst { get { return GetString("AuthenticationServerErrorQst"); } }
        internal static string AuthenticationServerErrorTitle { get { return GetString("AuthenticationServerErrorTitle"); } }
        internal static string AuthenticationImportProgressMsg { get { return GetString("AuthenticationImportProgressMsg"); } }
        internal static string ExportAuthenticationsTitle { get { return GetString("ExportAuthenticationsTitle"); } }
        internal static string ExportAuthenticationsMsg { get { return GetString("ExportAuthenticationsMsg"); } }
        internal static string AuthenticationExportProgressMsg { get { return GetString("AuthenticationExportProgressMsg"); } }
        internal static string LoadLicenseTitle { get { return GetString("LoadLicenseTitle"); } }
        internal static string LicenseFileFilter { get { return GetString("LicenseFileFilter"); } }
        internal static string LicenseAlreadySignedMsg { get { return GetString("LicenseAlreadySignedMsg"); } }
        internal static string InvalidProductNameMsg { get { return GetString("InvalidProductNameMsg"); } }
        internal static string InvalidLicenseTypeMsg { get { return GetString("InvalidLicenseTypeMsg"); } }
        internal static string AuthenticationsExceededMsg { get { return GetString("AuthenticationsExceededMsg"); } }
        internal static string AuthenticationServerErrorMsg { get { return GetString("AuthenticationServerErrorMsg"); } }
        internal static string AuthenticateLicenseFileTitle { get { return GetString("AuthenticateLicenseFileTitle"); } }
        internal static string AuthenticateLicenseFileQst { get { return GetString("AuthenticateLicenseFileQst"); } }
        internal static string InvalidAuthenticationKeyTitle { get { return GetString("InvalidAuthenticationKeyTitle"); } }
        internal static string InvalidAuthenticationKeyMsg { get { return GetString("InvalidAuthenticationKeyMsg"); } }
        internal static string AuthenticationLimitsProgressMsg { get { return GetString("AuthenticationLimitsProgressMsg"); } }
        internal static string DeleteAuthenticationsTitle { get { return GetString("DeleteAuthenticationsTitle"); } }
        internal static string DeleteAuthenticationsQst { get { return GetString("DeleteAuthenticationsQst"); } }
        internal static string AuthenticationDeleteProgressMsg { get { return GetString("AuthenticationDeleteProgressMsg"); } }
        internal static string DeleteTitle { get { return GetString("DeleteTitle"); } }
        internal static string DeleteQst { get { return GetString("DeleteQst"); } }
        internal static string DeleteAssignedKeysTitle { get { return GetString("DeleteAssignedKeysTitle"); } }
        internal static string DeleteAssignedKeysMsg { get { return GetString("DeleteAssignedKeysMsg"); } }
        internal static string InvalidEmailFolderTitle { get { return GetString("InvalidEmailFolderTitle"); } }
        internal static string InvalidEmailFolderMsg { get { return GetString("InvalidEmailFolderMsg"); } }
        internal static string NothingToImportTitle { get { return GetString("NothingToImportTitle"); } }
        internal static string NothingToImportMsg { get { return GetString("NothingToImportMsg"); } }
        internal static string AuthenticationClipboardFormat { get { return GetString("AuthenticationClipboardFormat"); } }
        internal static string HelpErrorTitle { get { return GetString("HelpErrorTitle"); } }
        internal static string HelpErrorMsg { get { return GetString("HelpErrorMsg"); } }
        internal static string TotalRevenueText { get { return GetString("TotalRevenueText"); } }
        internal static string TotalSalesText { get { return GetString("TotalSalesText"); } }
        internal static string MatchingRevenueText { get { return GetString("MatchingRevenueText"); } }
        internal static string MatchingSalesText { get { return GetString("MatchingSalesText"); } }
        internal static string IpnSettingsTitle { get { return GetString("IpnSettingsTitle"); } }
        internal static string ConfigureSuccessMsg { get { return GetString("ConfigureSuccessMsg"); } }
        internal static string ConfigureErrorMsg { get { return GetString("ConfigureErrorMsg"); } }
        internal static string AuthenticationSettingsTitle { get { return GetString("AuthenticationSettingsTitle"); } }
        internal static string SettingsFileFilter { get { return GetString("SettingsFileFilter"); } }
        internal static string OutlookErrorTitle { get { return GetString("OutlookErrorTitle"); } }
        internal static string OutlookErrorMsg { get { return GetString("OutlookErrorMsg"); } }
        internal static string DataErrorMsg { get { return GetString("DataErrorMsg"); } }
        internal static string NoProductsForSaleMsg { get { return GetString("NoProductsForSaleMsg"); } }
        internal static string NoDistributorsForSaleMsg { get { return GetString("NoDistributorsForSaleMsg"); } }
        internal static string NewCustomerTitle { get { return GetString("NewCustomerTitle"); } }
        internal static string NewCustomerForSaleMsg { get { return GetString("NewCustomerForSaleMsg"); } }
        internal static string EvaluationText { get { return GetString("EvaluationText"); } }
        internal static string SaleText { get { return GetString("SaleText"); } }
        internal static string ImportSalesErrorTitle { get { return GetString("ImportSalesErrorTitle"); } }
        internal static string ImportErrorMsg { get { return GetString("ImportErrorMsg"); } }
        internal static string ImportKeyErrorTitle { get { return GetString("ImportKeyErrorTitle"); } }
        internal static string InvalidImportKeyMsg { get { return GetString("InvalidImportKeyMsg"); } }
        internal static string KeyTooLongMsg { get { return GetString("KeyTooLongMsg"); } }
        internal static string DuplicateImportKeyMsg { get { return GetString("DuplicateImportKeyMsg"); } }
        internal static string RevenueBreakdownTitle { get { return GetString("RevenueBreakdownTitle"); } }
        internal static string SalesBreakdownTitle { get { return GetString("SalesBreakdownTitle"); } }
        internal static string UpgradeText { get { return GetString("UpgradeText"); } }
        internal static string BreakdownRevenueText { get { return GetString("BreakdownRevenueText"); } }
        internal static string BreakdownSalesText { get { return GetString("BreakdownSalesText"); } }
        internal static string EvaluationMsg { get { return GetString("EvaluationMsg"); } }
        internal static string DatabaseErrorTitle { get { return GetString("DatabaseErrorTitle"); } }
        internal static string DatabaseErrorMsg { get { return GetString("DatabaseErrorMsg"); } }
        internal static string UnhandledExceptionTitle { get { return GetString("UnhandledExceptionTitle"); } }
        internal static string UnhandledExceptionMsg { get { return GetString("UnhandledExceptionMsg"); } }
        /// <summary>
        /// Like every string here, a missing entry gives null. Callers that pass the value to
        /// String.Format or to a message box receive that null unchanged.
        /// </summary>
        internal static string AboutText { get { return GetString("AboutText"); } }

        /// <summary>
        /// Each image property also calls GetObject anew on every read instead of keeping a field,
        /// so two reads of one property are separate lookups.
        /// </summary>
        internal static Bitmap Authentication { get { return GetBitmap("Authentication"); } }
        internal static Bitmap AuthenticationDelete { get { return GetBitmap("AuthenticationDelete"); } }
        internal static Bitmap AuthenticationExport { get { return GetBitmap("AuthenticationExport"); } }
        internal static Bitmap AuthenticationImport { get { return GetBitmap("AuthenticationImport"); } }
        internal static Bitmap AuthenticationMax { get { return GetBitmap("AuthenticationMax"); } }
        /// <summary>
        /// As with every image here, the key must name a Bitmap entry. Any other stored type makes
        /// GetBitmap throw InvalidCastException.
        /// </summary>
        internal static Bitmap BackgroundLogo { get { return GetBitmap("BackgroundLogo"); } }
        internal static Bitmap Clipboard { get { return GetBitmap("Clipboard"); } }
        internal static Bitmap CopyAddresses { get { return GetBitmap("CopyAddresses"); } }
        internal static Bitmap CountryBreakdown { get { return GetBitmap("CountryBreakdown"); } }
        internal static Bitmap Customer { get { return GetBitmap("Customer"); } }
        internal static Bitmap Delete { get { return GetBitmap("Delete"); } }
        internal static Bitmap Distributor { get { return GetBitmap("Distributor"); } }
        internal static Bitmap DistributorBreakdown { get { return GetBitmap("DistributorBreakdown"); } }
        internal static Bitmap Edit { get { return GetBitmap("Edit"); } }
        internal static Bitmap Evaluation { get { return GetBitmap("Evaluation"); } }
        internal static Bitmap EvaluationImport { get { return GetBitmap("EvaluationImport"); } }
        internal static Bitmap FilterCustomers { get { return GetBitmap("FilterCustomers"); } }
        internal static Bitmap FilterKeys { get { return GetBitmap("FilterKeys"); } }
        internal static Bitmap FilterSales { get { return GetBitmap("FilterSales"); } }
        internal static Bitmap GotoCustomer { get { return GetBitmap("GotoCustomer"); } }
        internal static Bitmap Help { get { return GetBitmap("Help"); } }
        internal static Bitmap Infralution { get { return GetBitmap("Infralution"); } }
        internal static Bitmap Key { get { return GetBitmap("Key"); } }
        internal static Bitmap KeyImport { get { return GetBitmap("KeyImport"); } }
        internal static Bitmap MailForward { get { return GetBitmap("MailForward"); } }
        internal static Bitmap NewMail { get { return GetBitmap("NewMail"); } }
        internal static Bitmap Print { get { return GetBitmap("Print"); } }
        internal static Bitmap PrintPreview { get { return GetBitmap("PrintPreview"); } }
        internal static Bitmap Product { get { return GetBitmap("Product"); } }
        internal static Bitmap ProductBreakdown { get { return GetBitmap("ProductBreakdown"); } }
        internal static Bitmap Refresh { get { return GetBitmap("Refresh"); } }
        internal static Bitmap SaleImport { get { return GetBitmap("SaleImport"); } }
        internal static Bitmap SaleImportOutlook { get { return GetBitmap("SaleImportOutlook"); } }
        internal static Bitmap SaleTransparent { get { return GetBitmap("SaleTransparent"); } }
        internal static Bitmap SalesTrend { get { return GetBitmap("SalesTrend"); } }

        /// <summary>The icon of an evaluation</summary>
        internal static Icon EvaluationIcon
        {
            // This property casts to Icon directly instead of going through GetBitmap, because an
            // icon entry is not a Bitmap. Storing a bitmap under this key would make this cast
            // throw InvalidCastException.
            get { return (Icon)ResourceManager.GetObject("EvaluationIcon"); }
        }
    }
}
