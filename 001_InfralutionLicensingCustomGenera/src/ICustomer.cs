namespace Infralution.Licensing.CustomGenerator
{
    /// <summary>
    /// This interface must be implemented by a customer object passed to an
    /// ICustomGenerator instance from the License Server Client
    /// </summary>
    public interface ICustomer
    {
        /// <summary>
        /// Last name
        /// </summary>
        string LastName { get; }

        /// <summary>
        /// First name
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// Salutation
        /// </summary>
        string Salutation { get; }

        /// <summary>
        /// Email address
        /// </summary>
        string Email { get; }

        /// <summary>
        /// Company name
        /// </summary>
        string Company { get; }

        /// <summary>
        /// Street address
        /// </summary>
        string Street { get; }

        /// <summary>
        /// City name
        /// </summary>
        string City { get; }

        /// <summary>
        /// State or region
        /// </summary>
        string State { get; }

        /// <summary>
        /// Zip or postal code
        /// </summary>
        string ZIP { get; }

        /// <summary>
        /// Country name
        /// </summary>
        string Country { get; }

        /// <summary>
        /// Fax number
        /// </summary>
        string Fax { get; }

        /// <summary>
        /// Phone number
        /// </summary>
        string Phone { get; }

        /// <summary>
        /// Additional comments
        /// </summary>
        string Comments { get; }
    }
}
