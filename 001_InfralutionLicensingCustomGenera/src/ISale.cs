using System;

namespace Infralution.Licensing.CustomGenerator
{
    /// <summary>
    /// This interface must be implemented by a sale object passed to an
    /// ICustomGenerator instance from the License Server Client
    /// </summary>
    public interface ISale
    {
        /// <summary>
        /// Name of the product being sold
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Name of the distributor or reseller of the product (blank for direct sale)
        /// </summary>
        string DistributorName { get; }

        /// <summary>
        /// Date the product was sold
        /// </summary>
        DateTime Date { get; }

        /// <summary>
        /// A reference number for the sale, typically the invoice number
        /// </summary>
        string Reference { get; }

        /// <summary>
        /// Quantity sold
        /// </summary>
        short Quantity { get; }

        /// <summary>
        /// Is this an evaluation or short term license
        /// </summary>
        bool Evaluation { get; }

        /// <summary>
        /// Is this licenses sold as an upgrade (Note: this applies to the sale informaiton only
        /// activation must be managed explicitly by the user).
        /// </summary>
        bool IsUpgrade { get; }

        /// <summary>
        /// Price of the license sold
        /// </summary>
        decimal Price { get; }

        /// <summary>
        /// Notes about any additional information of use
        /// </summary>
        string Comments { get; }
    }
}
