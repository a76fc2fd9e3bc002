// The SOAP message contracts that AuthenticationServiceClient.cs names, in the shape svcutil generates
// them for the authentication web service: a request's body is <OpRequest> (<Op> for GetProductInfo,
// SetExpiryDate and Configure) holding its arguments in order, a response's body <OpResponse> holding
// <OpResult> (none where the operation returns nothing), all in the service's namespace.
namespace Infralution.Licensing.UWP.AuthenticationSoapService
{
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>The XML namespace of the service's messages</summary>
    internal static class Service { internal const string Namespace = "http://licensing-service.example/webservices"; }

    /// <summary>The arguments of a request for a product: its name, the session key and the encrypted arguments</summary>
    [DataContract(Namespace = Service.Namespace)]
    public class ProductRequestBody
    {
        /// <remarks/>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string productName;
        /// <remarks/>
        [DataMember(EmitDefaultValue = false, Order = 1)] public string sessionKey;
        /// <remarks/>
        [DataMember(EmitDefaultValue = false, Order = 2)] public byte[] encryptedArgs;
    }

    /// <summary>The arguments of a request for a product signed with the product's key</summary>
    [DataContract(Namespace = Service.Namespace)]
    public class SignedProductRequestBody : ProductRequestBody
    {
        /// <remarks/>
        [DataMember(EmitDefaultValue = false, Order = 3)] public byte[] signature;
    }

    /// <summary>The arguments of a signed request for the server: the session key, the encrypted data and the signature</summary>
    [DataContract(Namespace = Service.Namespace)]
    public class SignedDataRequestBody
    {
        /// <remarks/>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string sessionKey;
        /// <remarks/>
        [DataMember(EmitDefaultValue = false, Order = 1)] public byte[] encryptedData;
        /// <remarks/>
        [DataMember(EmitDefaultValue = false, Order = 2)] public byte[] signature;
    }

    /// <summary>
    /// IsWrapped = false adds no element of its own, so the SOAP body holds exactly one child, the
    /// AuthenticateRequest element named here, and the fields of the body class become that
    /// element's children in their DataMember order.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class AuthenticateRequest { [MessageBodyMember(Name = "AuthenticateRequest", Namespace = Service.Namespace, Order = 0)] public AuthenticateRequestBody Body; }
    /// <summary>
    /// Adds no members, so the children are the inherited productName, sessionKey and encryptedArgs
    /// in that order; the serializer writes a base type's members before any that a subclass adds.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class AuthenticateRequestBody : ProductRequestBody { }
    /// <summary>
    /// The element name given here is what the reply must carry; the class names themselves never
    /// appear on the wire.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class AuthenticateResponse { [MessageBodyMember(Name = "AuthenticateResponse", Namespace = Service.Namespace, Order = 0)] public AuthenticateResponseBody Body; }
    /// <summary>
    /// The byte array travels as base64 text; with EmitDefaultValue false a null result is left out
    /// entirely, and a reply without the element leaves AuthenticateResult null, so callers must
    /// allow for null.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class AuthenticateResponseBody { [DataMember(EmitDefaultValue = false, Order = 0)] public byte[] AuthenticateResult; }

    /// <summary>
    /// The request carries the same three product fields as Authenticate; only the body element
    /// name differs.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class DeauthenticateRequest { [MessageBodyMember(Name = "DeauthenticateRequest", Namespace = Service.Namespace, Order = 0)] public DeauthenticateRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeauthenticateRequestBody : ProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class DeauthenticateResponse { [MessageBodyMember(Name = "DeauthenticateResponse", Namespace = Service.Namespace, Order = 0)] public DeauthenticateResponseBody Body; }
    /// <summary>
    /// A bool has no null, and EmitDefaultValue stays at its default of true here, so false is
    /// written out rather than dropped; a reply that omits the element still reads as false.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class DeauthenticateResponseBody { [DataMember(Order = 0)] public bool DeauthenticateResult; }

    /// <summary>
    /// This is another request with the three product fields, answered with a flag rather than
    /// data.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class IsAuthenticatedRequest { [MessageBodyMember(Name = "IsAuthenticatedRequest", Namespace = Service.Namespace, Order = 0)] public IsAuthenticatedRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class IsAuthenticatedRequestBody : ProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class IsAuthenticatedResponse { [MessageBodyMember(Name = "IsAuthenticatedResponse", Namespace = Service.Namespace, Order = 0)] public IsAuthenticatedResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class IsAuthenticatedResponseBody { [DataMember(Order = 0)] public bool IsAuthenticatedResult; }

    /// <summary>
    /// Reauthenticate sends the same fields and, like Authenticate, gets back an optional byte
    /// array rather than a flag.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class ReauthenticateRequest { [MessageBodyMember(Name = "ReauthenticateRequest", Namespace = Service.Namespace, Order = 0)] public ReauthenticateRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class ReauthenticateRequestBody : ProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class ReauthenticateResponse { [MessageBodyMember(Name = "ReauthenticateResponse", Namespace = Service.Namespace, Order = 0)] public ReauthenticateResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class ReauthenticateResponseBody { [DataMember(EmitDefaultValue = false, Order = 0)] public byte[] ReauthenticateResult; }

    /// <summary>
    /// The element is GetProductInfo, without the Request suffix that the class name carries;
    /// renaming the class leaves the message unchanged, while changing Name changes the element the
    /// service receives.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class GetProductInfoRequest { [MessageBodyMember(Name = "GetProductInfo", Namespace = Service.Namespace, Order = 0)] public GetProductInfoRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class GetProductInfoRequestBody : ProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class GetProductInfoResponse { [MessageBodyMember(Name = "GetProductInfoResponse", Namespace = Service.Namespace, Order = 0)] public GetProductInfoResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class GetProductInfoResponseBody { [DataMember(EmitDefaultValue = false, Order = 0)] public byte[] GetProductInfoResult; }

    [MessageContract(IsWrapped = false)] public class GetAuthenticationDataRequest { [MessageBodyMember(Name = "GetAuthenticationDataRequest", Namespace = Service.Namespace, Order = 0)] public GetAuthenticationDataRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class GetAuthenticationDataRequestBody : ProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class GetAuthenticationDataResponse { [MessageBodyMember(Name = "GetAuthenticationDataResponse", Namespace = Service.Namespace, Order = 0)] public GetAuthenticationDataResponseBody Body; }
    /// <summary>
    /// This is an optional byte array like AuthenticateResult: a missing element reads as null.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class GetAuthenticationDataResponseBody { [DataMember(EmitDefaultValue = false, Order = 0)] public byte[] GetAuthenticationDataResult; }

    [MessageContract(IsWrapped = false)] public class RemainingAuthenticationsRequest { [MessageBodyMember(Name = "RemainingAuthenticationsRequest", Namespace = Service.Namespace, Order = 0)] public RemainingAuthenticationsRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class RemainingAuthenticationsRequestBody : ProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class RemainingAuthenticationsResponse { [MessageBodyMember(Name = "RemainingAuthenticationsResponse", Namespace = Service.Namespace, Order = 0)] public RemainingAuthenticationsResponseBody Body; }
    /// <summary>
    /// An int is always written, so zero remaining is sent as 0; a reply that omits the element
    /// also reads as 0, and the two cases cannot be told apart here.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class RemainingAuthenticationsResponseBody { [DataMember(Order = 0)] public int RemainingAuthenticationsResult; }

    /// <summary>
    /// From here on, the product requests carry a signature as a fourth field, written after the
    /// three inherited ones.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class SetAuthenticationLimitsRequest { [MessageBodyMember(Name = "SetAuthenticationLimitsRequest", Namespace = Service.Namespace, Order = 0)] public SetAuthenticationLimitsRequestBody Body; }
    /// <summary>
    /// Because it derives from SignedProductRequestBody, its children are productName, sessionKey,
    /// encryptedArgs and signature in that order; a null signature is left out rather than sent
    /// empty.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class SetAuthenticationLimitsRequestBody : SignedProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class SetAuthenticationLimitsResponse { [MessageBodyMember(Name = "SetAuthenticationLimitsResponse", Namespace = Service.Namespace, Order = 0)] public SetAuthenticationLimitsResponseBody Body; }
    /// <summary>
    /// The body has no members, so the response element is expected to be empty, and the call's
    /// only result is that it returns without a fault.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class SetAuthenticationLimitsResponseBody { }

    /// <summary>
    /// The request element is SetExpiryDate, without the suffix, yet it uses the same signed
    /// four-field body as SetAuthenticationLimits.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class SetExpiryDateRequest { [MessageBodyMember(Name = "SetExpiryDate", Namespace = Service.Namespace, Order = 0)] public SetExpiryDateRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class SetExpiryDateRequestBody : SignedProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class SetExpiryDateResponse { [MessageBodyMember(Name = "SetExpiryDateResponse", Namespace = Service.Namespace, Order = 0)] public SetExpiryDateResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class SetExpiryDateResponseBody { }

    [MessageContract(IsWrapped = false)] public class SetAuthenticationDataRequest { [MessageBodyMember(Name = "SetAuthenticationDataRequest", Namespace = Service.Namespace, Order = 0)] public SetAuthenticationDataRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class SetAuthenticationDataRequestBody : SignedProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class SetAuthenticationDataResponse { [MessageBodyMember(Name = "SetAuthenticationDataResponse", Namespace = Service.Namespace, Order = 0)] public SetAuthenticationDataResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class SetAuthenticationDataResponseBody { }

    /// <summary>
    /// Deactivate, delete and the other signed product operations below all share the four-field
    /// signed body and an empty response.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class DeactivateLicenseKeyRequest { [MessageBodyMember(Name = "DeactivateLicenseKeyRequest", Namespace = Service.Namespace, Order = 0)] public DeactivateLicenseKeyRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeactivateLicenseKeyRequestBody : SignedProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class DeactivateLicenseKeyResponse { [MessageBodyMember(Name = "DeactivateLicenseKeyResponse", Namespace = Service.Namespace, Order = 0)] public DeactivateLicenseKeyResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeactivateLicenseKeyResponseBody { }

    [MessageContract(IsWrapped = false)] public class DeactivateAuthenticationRequest { [MessageBodyMember(Name = "DeactivateAuthenticationRequest", Namespace = Service.Namespace, Order = 0)] public DeactivateAuthenticationRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeactivateAuthenticationRequestBody : SignedProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class DeactivateAuthenticationResponse { [MessageBodyMember(Name = "DeactivateAuthenticationResponse", Namespace = Service.Namespace, Order = 0)] public DeactivateAuthenticationResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeactivateAuthenticationResponseBody { }

    [MessageContract(IsWrapped = false)] public class DeleteAuthenticationRequest { [MessageBodyMember(Name = "DeleteAuthenticationRequest", Namespace = Service.Namespace, Order = 0)] public DeleteAuthenticationRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeleteAuthenticationRequestBody : SignedProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class DeleteAuthenticationResponse { [MessageBodyMember(Name = "DeleteAuthenticationResponse", Namespace = Service.Namespace, Order = 0)] public DeleteAuthenticationResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeleteAuthenticationResponseBody { }

    /// <summary>
    /// The same signed body appears again; each of these request classes differs only in its
    /// element name and its own type.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class DeleteLicenseKeyRequest { [MessageBodyMember(Name = "DeleteLicenseKeyRequest", Namespace = Service.Namespace, Order = 0)] public DeleteLicenseKeyRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeleteLicenseKeyRequestBody : SignedProductRequestBody { }
    [MessageContract(IsWrapped = false)] public class DeleteLicenseKeyResponse { [MessageBodyMember(Name = "DeleteLicenseKeyResponse", Namespace = Service.Namespace, Order = 0)] public DeleteLicenseKeyResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class DeleteLicenseKeyResponseBody { }

    /// <summary>
    /// This request fits neither base shape: it has no product name, session key or signature, only
    /// a single string.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class ExchangeConfigurationKeysRequest { [MessageBodyMember(Name = "ExchangeConfigurationKeysRequest", Namespace = Service.Namespace, Order = 0)] public ExchangeConfigurationKeysRequestBody Body; }
    /// <summary>
    /// licenseTrackerKey is the only child; a null key drops the element, and the request element
    /// is then empty.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class ExchangeConfigurationKeysRequestBody { [DataMember(EmitDefaultValue = false, Order = 0)] public string licenseTrackerKey; }
    [MessageContract(IsWrapped = false)] public class ExchangeConfigurationKeysResponse { [MessageBodyMember(Name = "ExchangeConfigurationKeysResponse", Namespace = Service.Namespace, Order = 0)] public ExchangeConfigurationKeysResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class ExchangeConfigurationKeysResponseBody { }

    /// <summary>
    /// The element name is Configure, without the suffix, and the body follows the server-level
    /// signed shape rather than the product one.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class ConfigureRequest { [MessageBodyMember(Name = "Configure", Namespace = Service.Namespace, Order = 0)] public ConfigureRequestBody Body; }
    /// <summary>
    /// It inherits sessionKey, encryptedData and signature in that order and has no productName,
    /// matching the other signed server requests.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class ConfigureRequestBody : SignedDataRequestBody { }
    [MessageContract(IsWrapped = false)] public class ConfigureResponse { [MessageBodyMember(Name = "ConfigureResponse", Namespace = Service.Namespace, Order = 0)] public ConfigureResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class ConfigureResponseBody { }

    [MessageContract(IsWrapped = false)] public class GetAuthenticationRecordsRequest { [MessageBodyMember(Name = "GetAuthenticationRecordsRequest", Namespace = Service.Namespace, Order = 0)] public GetAuthenticationRecordsRequestBody Body; }
    /// <summary>
    /// It lists the same three fields as SignedDataRequestBody but names the middle one
    /// encryptedArgs; element names come from field names, so reusing that base would change the
    /// XML.
    /// </summary>
    [DataContract(Namespace = Service.Namespace)] public class GetAuthenticationRecordsRequestBody
    {
        /// <summary>
        /// Order fixes the sequence as sessionKey, encryptedArgs, signature; the serializer sorts
        /// members by Order and breaks ties by name, so a field added without an Order would move
        /// ahead of these.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string sessionKey;
        [DataMember(EmitDefaultValue = false, Order = 1)] public byte[] encryptedArgs;
        [DataMember(EmitDefaultValue = false, Order = 2)] public byte[] signature;
    }
    [MessageContract(IsWrapped = false)] public class GetAuthenticationRecordsResponse { [MessageBodyMember(Name = "GetAuthenticationRecordsResponse", Namespace = Service.Namespace, Order = 0)] public GetAuthenticationRecordsResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class GetAuthenticationRecordsResponseBody { }

    /// <summary>
    /// Upload uses the server-level shape with encryptedData, unlike GetAuthenticationRecords,
    /// which names the same slot encryptedArgs.
    /// </summary>
    [MessageContract(IsWrapped = false)] public class UploadAuthenticationRecordsRequest { [MessageBodyMember(Name = "UploadAuthenticationRecordsRequest", Namespace = Service.Namespace, Order = 0)] public UploadAuthenticationRecordsRequestBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class UploadAuthenticationRecordsRequestBody : SignedDataRequestBody { }
    [MessageContract(IsWrapped = false)] public class UploadAuthenticationRecordsResponse { [MessageBodyMember(Name = "UploadAuthenticationRecordsResponse", Namespace = Service.Namespace, Order = 0)] public UploadAuthenticationRecordsResponseBody Body; }
    [DataContract(Namespace = Service.Namespace)] public class UploadAuthenticationRecordsResponseBody { }
}
