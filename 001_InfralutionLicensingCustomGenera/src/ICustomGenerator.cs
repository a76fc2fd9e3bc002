namespace Infralution.Licensing.CustomGenerator
{
    /// <summary>
    /// This interface must be implemented by a custom license key generator
    /// </summary>
    public interface ICustomGenerator
    {
        /// <summary>
        /// Asks the generator for extra data to be stored with this license key.  This is invoked when the 
        /// user clicks the edit authentication data button from the activation wizard
        /// </summary>
        /// <param name="data">Contains extra information to be stored in the license key</param>
        /// <param name="customer">The customer being activated</param>
        /// <param name="sale">The sale record being activated</param>
        void GetLicenseKeyData(CustomGeneratorData data, ICustomer customer, ISale sale);

        /// <summary>
        /// Asks the generator for extra data to be stored with the authentication record on 
        /// the server.  This is invoked when the user clicks the edit authentication data button
        /// on the License Server Client 
        /// </summary>
        /// <param name="data">Contains extra information to be stored in the license key</param>
        /// <param name="customer">The customer to update</param>
        /// <param name="sale">The sale record to update</param>
        void UpdateAuthenticationData(CustomGeneratorData data, ICustomer customer, ISale sale);

        /// <summary>
        /// Does this generator implement the GetLicenseKeyData method.  If is doesn't then the
        /// license key data link will be disabled in the activation wizard
        /// </summary>
        /// <returns>True if the GetLicenseKeyData method is implemented</returns>
        bool SupportsGetLicenseKeyData();

        /// <summary>
        /// Does this generator implement the UpdateAuthenticationData method.  If is doesn't then the
        /// authentication data link will be disabled on the Update Authentication form in the License
        /// Server Client
        /// </summary>
        /// <returns>True if the UpdateAuthenticationData method is implemented</returns>
        bool SupportsUpdateAuthenticationData();
    }
}
