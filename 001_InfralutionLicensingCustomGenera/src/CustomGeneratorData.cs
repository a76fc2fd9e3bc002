using System;

namespace Infralution.Licensing.CustomGenerator
{
    /// <summary>
    /// This class provides storage for information that can be added to the license key or
    /// authentication data.  New settables data can be added as appropriate when the <see cref="ProductName"/>
    /// is known
    /// </summary>
    public class CustomGeneratorData
    {
        /// <summary>
        /// Name of the product this data applies to
        /// </summary>
        public readonly string ProductName;

        /// <summary>
        /// Any extra information to be stored with this product for display in the core activation form.
        /// </summary>
        public string ProductInfo;

        /// <summary>
        /// Any authentication limits applied to this product
        /// </summary>
        public int? MaxAuthentications = null;

        /// <summary>
        /// Any deauthentication limits applied to this product
        /// </summary>
        public int? MaxDeauthentications = null;

        /// <summary>
        /// Any authentication expiry date limits applied to this product
        /// </summary>
        public DateTime? ExpiryDate;

        /// <summary>
        /// Any authentication expiry day limits applied to this product
        /// </summary>
        public int? ExpiryDays;

        /// <summary>
        /// Any authentication limit on floating licenses applied to this product
        /// </summary>
        public int? NumFloatingLicenses;

        /// <summary>
        /// Is terminal server authentication blocked on this product
        /// </summary>
        public bool? BlockTerminalServices;

        /// <summary>
        /// Should we check for cloned computes on this product
        /// </summary>
        public bool? DetectClonedComputers;

        /// <summary>
        /// A custom user defined string 
        /// </summary>
        public string AuthenticationData;

        /// <summary>
        /// Any comments to put in the license server log when the key is authenticated
        /// </summary>
        public string Comments;

        /// <summary>
        /// Set to true if the user elected to cancel the process of editing the authentication data
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// Constructor for a new instance
        /// </summary>
        /// <param name="productName">name of the product the authentication data will
        /// apply to</param>
        public CustomGeneratorData(string productName)
        {
            // ProductName is readonly, so it is fixed here and cannot be changed after
            // construction. A null product name is stored as given, because nothing here checks
            // it. Every other field starts out at its default: the nullable limits start as null
            // and Cancel starts as false.
            this.ProductName = productName;
        }

        /// <summary>
        /// Do any authentication limits need to be set
        /// </summary>
        public bool AuthenticationLimitsSet
        {
            // This value is worked out again from the current fields on every read. Nothing is
            // cached, so changes made to the limits later show up in the result straight away.
            get
            {
                // Only the limit fields count here; ProductInfo, AuthenticationData, Comments and
                // Cancel never make this true. A limit that has been given a value counts even
                // when that value is zero or false. For example, BlockTerminalServices = false
                // still returns true, and so does MaxAuthentications = 0. To clear a limit, set it
                // back to null.
                return this.MaxAuthentications.HasValue ||
                       this.MaxDeauthentications.HasValue ||
                       this.ExpiryDate.HasValue ||
                       this.ExpiryDays.HasValue ||
                       this.NumFloatingLicenses.HasValue ||
                       this.BlockTerminalServices.HasValue ||
                       this.DetectClonedComputers.HasValue;
            }
        }
    }
}
