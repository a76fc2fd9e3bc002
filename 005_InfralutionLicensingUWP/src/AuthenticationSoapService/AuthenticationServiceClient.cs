namespace Infralution.Licensing.UWP.AuthenticationSoapService {
    using System;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AuthenticationServiceSoapClient : System.ServiceModel.ClientBase<AuthenticationServiceSoap>, AuthenticationServiceSoap {
        
    /// <summary>
    /// Implement this partial method to configure the service endpoint.
    /// </summary>
    /// <param name="serviceEndpoint">The endpoint to configure</param>
    /// <param name="clientCredentials">The client credentials</param>
    static partial void ConfigureEndpoint(System.ServiceModel.Description.ServiceEndpoint serviceEndpoint, System.ServiceModel.Description.ClientCredentials clientCredentials);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationServiceSoapClient"/> class.
        /// </summary>
        public AuthenticationServiceSoapClient() : 
                base(AuthenticationServiceSoapClient.GetDefaultBinding(), AuthenticationServiceSoapClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.AuthenticationServiceSoap.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationServiceSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        public AuthenticationServiceSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(AuthenticationServiceSoapClient.GetBindingForEndpoint(endpointConfiguration), AuthenticationServiceSoapClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationServiceSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public AuthenticationServiceSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(AuthenticationServiceSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationServiceSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public AuthenticationServiceSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(AuthenticationServiceSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationServiceSoapClient"/> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public AuthenticationServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<AuthenticateResponse> AuthenticationServiceSoap.AuthenticateAsync(AuthenticateRequest request) {
            return base.Channel.AuthenticateAsync(request);
        }
        
        public System.Threading.Tasks.Task<AuthenticateResponse> AuthenticateAsync(string productName, string sessionKey, byte[] encryptedArgs) {
            AuthenticateRequest inValue = new AuthenticateRequest();
            inValue.Body = new AuthenticateRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            return ((AuthenticationServiceSoap)(this)).AuthenticateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DeauthenticateResponse> AuthenticationServiceSoap.DeauthenticateAsync(DeauthenticateRequest request) {
            return base.Channel.DeauthenticateAsync(request);
        }
        
        public System.Threading.Tasks.Task<DeauthenticateResponse> DeauthenticateAsync(string productName, string sessionKey, byte[] encryptedArgs) {
            DeauthenticateRequest inValue = new DeauthenticateRequest();
            inValue.Body = new DeauthenticateRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            return ((AuthenticationServiceSoap)(this)).DeauthenticateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<IsAuthenticatedResponse> AuthenticationServiceSoap.IsAuthenticatedAsync(IsAuthenticatedRequest request) {
            return base.Channel.IsAuthenticatedAsync(request);
        }
        
        public System.Threading.Tasks.Task<IsAuthenticatedResponse> IsAuthenticatedAsync(string productName, string sessionKey, byte[] encryptedArgs) {
            IsAuthenticatedRequest inValue = new IsAuthenticatedRequest();
            inValue.Body = new IsAuthenticatedRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            return ((AuthenticationServiceSoap)(this)).IsAuthenticatedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ReauthenticateResponse> AuthenticationServiceSoap.ReauthenticateAsync(ReauthenticateRequest request) {
            return base.Channel.ReauthenticateAsync(request);
        }
        
        public System.Threading.Tasks.Task<ReauthenticateResponse> ReauthenticateAsync(string productName, string sessionKey, byte[] encryptedArgs) {
            ReauthenticateRequest inValue = new ReauthenticateRequest();
            inValue.Body = new ReauthenticateRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            return ((AuthenticationServiceSoap)(this)).ReauthenticateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetProductInfoResponse> AuthenticationServiceSoap.GetProductInfoAsync(GetProductInfoRequest request) {
            return base.Channel.GetProductInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetProductInfoResponse> GetProductInfoAsync(string productName, string sessionKey, byte[] encryptedArgs) {
            GetProductInfoRequest inValue = new GetProductInfoRequest();
            inValue.Body = new GetProductInfoRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            return ((AuthenticationServiceSoap)(this)).GetProductInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetAuthenticationDataResponse> AuthenticationServiceSoap.GetAuthenticationDataAsync(GetAuthenticationDataRequest request) {
            return base.Channel.GetAuthenticationDataAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetAuthenticationDataResponse> GetAuthenticationDataAsync(string productName, string sessionKey, byte[] encryptedArgs) {
            GetAuthenticationDataRequest inValue = new GetAuthenticationDataRequest();
            inValue.Body = new GetAuthenticationDataRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            return ((AuthenticationServiceSoap)(this)).GetAuthenticationDataAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RemainingAuthenticationsResponse> AuthenticationServiceSoap.RemainingAuthenticationsAsync(RemainingAuthenticationsRequest request) {
            return base.Channel.RemainingAuthenticationsAsync(request);
        }
        
        public System.Threading.Tasks.Task<RemainingAuthenticationsResponse> RemainingAuthenticationsAsync(string productName, string sessionKey, byte[] encryptedArgs) {
            RemainingAuthenticationsRequest inValue = new RemainingAuthenticationsRequest();
            inValue.Body = new RemainingAuthenticationsRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            return ((AuthenticationServiceSoap)(this)).RemainingAuthenticationsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SetAuthenticationLimitsResponse> AuthenticationServiceSoap.SetAuthenticationLimitsAsync(SetAuthenticationLimitsRequest request) {
            return base.Channel.SetAuthenticationLimitsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SetAuthenticationLimitsResponse> SetAuthenticationLimitsAsync(string productName, string sessionKey, byte[] encryptedArgs, byte[] signature) {
            SetAuthenticationLimitsRequest inValue = new SetAuthenticationLimitsRequest();
            inValue.Body = new SetAuthenticationLimitsRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).SetAuthenticationLimitsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SetExpiryDateResponse> AuthenticationServiceSoap.SetExpiryDateAsync(SetExpiryDateRequest request) {
            return base.Channel.SetExpiryDateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SetExpiryDateResponse> SetExpiryDateAsync(string productName, string sessionKey, byte[] encryptedArgs, byte[] signature) {
            SetExpiryDateRequest inValue = new SetExpiryDateRequest();
            inValue.Body = new SetExpiryDateRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).SetExpiryDateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SetAuthenticationDataResponse> AuthenticationServiceSoap.SetAuthenticationDataAsync(SetAuthenticationDataRequest request) {
            return base.Channel.SetAuthenticationDataAsync(request);
        }
        
        public System.Threading.Tasks.Task<SetAuthenticationDataResponse> SetAuthenticationDataAsync(string productName, string sessionKey, byte[] encryptedArgs, byte[] signature) {
            SetAuthenticationDataRequest inValue = new SetAuthenticationDataRequest();
            inValue.Body = new SetAuthenticationDataRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).SetAuthenticationDataAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DeactivateLicenseKeyResponse> AuthenticationServiceSoap.DeactivateLicenseKeyAsync(DeactivateLicenseKeyRequest request) {
            return base.Channel.DeactivateLicenseKeyAsync(request);
        }
        
        public System.Threading.Tasks.Task<DeactivateLicenseKeyResponse> DeactivateLicenseKeyAsync(string productName, string sessionKey, byte[] encryptedArgs, byte[] signature) {
            DeactivateLicenseKeyRequest inValue = new DeactivateLicenseKeyRequest();
            inValue.Body = new DeactivateLicenseKeyRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).DeactivateLicenseKeyAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DeactivateAuthenticationResponse> AuthenticationServiceSoap.DeactivateAuthenticationAsync(DeactivateAuthenticationRequest request) {
            return base.Channel.DeactivateAuthenticationAsync(request);
        }
        
        public System.Threading.Tasks.Task<DeactivateAuthenticationResponse> DeactivateAuthenticationAsync(string productName, string sessionKey, byte[] encryptedArgs, byte[] signature) {
            DeactivateAuthenticationRequest inValue = new DeactivateAuthenticationRequest();
            inValue.Body = new DeactivateAuthenticationRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).DeactivateAuthenticationAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DeleteAuthenticationResponse> AuthenticationServiceSoap.DeleteAuthenticationAsync(DeleteAuthenticationRequest request) {
            return base.Channel.DeleteAuthenticationAsync(request);
        }
        
        public System.Threading.Tasks.Task<DeleteAuthenticationResponse> DeleteAuthenticationAsync(string productName, string sessionKey, byte[] encryptedArgs, byte[] signature) {
            DeleteAuthenticationRequest inValue = new DeleteAuthenticationRequest();
            inValue.Body = new DeleteAuthenticationRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).DeleteAuthenticationAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DeleteLicenseKeyResponse> AuthenticationServiceSoap.DeleteLicenseKeyAsync(DeleteLicenseKeyRequest request) {
            return base.Channel.DeleteLicenseKeyAsync(request);
        }
        
        public System.Threading.Tasks.Task<DeleteLicenseKeyResponse> DeleteLicenseKeyAsync(string productName, string sessionKey, byte[] encryptedArgs, byte[] signature) {
            DeleteLicenseKeyRequest inValue = new DeleteLicenseKeyRequest();
            inValue.Body = new DeleteLicenseKeyRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).DeleteLicenseKeyAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ExchangeConfigurationKeysResponse> AuthenticationServiceSoap.ExchangeConfigurationKeysAsync(ExchangeConfigurationKeysRequest request) {
            return base.Channel.ExchangeConfigurationKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<ExchangeConfigurationKeysResponse> ExchangeConfigurationKeysAsync(string licenseTrackerKey) {
            ExchangeConfigurationKeysRequest inValue = new ExchangeConfigurationKeysRequest();
            inValue.Body = new ExchangeConfigurationKeysRequestBody();
            inValue.Body.licenseTrackerKey = licenseTrackerKey;
            return ((AuthenticationServiceSoap)(this)).ExchangeConfigurationKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ConfigureResponse> AuthenticationServiceSoap.ConfigureAsync(ConfigureRequest request) {
            return base.Channel.ConfigureAsync(request);
        }
        
        public System.Threading.Tasks.Task<ConfigureResponse> ConfigureAsync(string sessionKey, byte[] encryptedData, byte[] signature) {
            ConfigureRequest inValue = new ConfigureRequest();
            inValue.Body = new ConfigureRequestBody();
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedData = encryptedData;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).ConfigureAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetAuthenticationRecordsResponse> AuthenticationServiceSoap.GetAuthenticationRecordsAsync(GetAuthenticationRecordsRequest request) {
            return base.Channel.GetAuthenticationRecordsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetAuthenticationRecordsResponse> GetAuthenticationRecordsAsync(string sessionKey, byte[] encryptedArgs, byte[] signature) {
            GetAuthenticationRecordsRequest inValue = new GetAuthenticationRecordsRequest();
            inValue.Body = new GetAuthenticationRecordsRequestBody();
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedArgs = encryptedArgs;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).GetAuthenticationRecordsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UploadAuthenticationRecordsResponse> AuthenticationServiceSoap.UploadAuthenticationRecordsAsync(UploadAuthenticationRecordsRequest request) {
            return base.Channel.UploadAuthenticationRecordsAsync(request);
        }
        
        public System.Threading.Tasks.Task<UploadAuthenticationRecordsResponse> UploadAuthenticationRecordsAsync(string sessionKey, byte[] encryptedData, byte[] signature) {
            UploadAuthenticationRecordsRequest inValue = new UploadAuthenticationRecordsRequest();
            inValue.Body = new UploadAuthenticationRecordsRequestBody();
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.encryptedData = encryptedData;
            inValue.Body.signature = signature;
            return ((AuthenticationServiceSoap)(this)).UploadAuthenticationRecordsAsync(inValue);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.AuthenticationServiceSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.AuthenticationServiceSoap)) {
                return new System.ServiceModel.EndpointAddress("http://www.licensing-service.example/authenticate/AuthenticationService.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return AuthenticationServiceSoapClient.GetBindingForEndpoint(EndpointConfiguration.AuthenticationServiceSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return AuthenticationServiceSoapClient.GetEndpointAddress(EndpointConfiguration.AuthenticationServiceSoap);
        }
        
        /// <summary>
        /// Enumerates the configured endpoints.
        /// </summary>
        public enum EndpointConfiguration {
            
            /// <summary>
            /// AuthenticationServiceSoap endpoint.
            /// </summary>
            AuthenticationServiceSoap,
        }
    }
}
namespace Infralution.Licensing.UWP.AuthenticationSoapService
{
    using System;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://licensing-service.example/webservices", ConfigurationName = "AuthenticationSoapService.AuthenticationServiceSoap")]
    public interface AuthenticationServiceSoap
    {

        // CODEGEN: Generating message contract since the wrapper name (AuthenticateRequest) of message AuthenticateRequest does not match the default value (Authenticate)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/Authenticate", ReplyAction = "*")]
        System.Threading.Tasks.Task<AuthenticateResponse> AuthenticateAsync(AuthenticateRequest request);

        // CODEGEN: Generating message contract since the wrapper name (DeauthenticateRequest) of message DeauthenticateRequest does not match the default value (Deauthenticate)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/Deauthenticate", ReplyAction = "*")]
        System.Threading.Tasks.Task<DeauthenticateResponse> DeauthenticateAsync(DeauthenticateRequest request);

        // CODEGEN: Generating message contract since the wrapper name (IsAuthenticatedRequest) of message IsAuthenticatedRequest does not match the default value (IsAuthenticated)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/IsAuthenticated", ReplyAction = "*")]
        System.Threading.Tasks.Task<IsAuthenticatedResponse> IsAuthenticatedAsync(IsAuthenticatedRequest request);

        // CODEGEN: Generating message contract since the wrapper name (ReauthenticateRequest) of message ReauthenticateRequest does not match the default value (Reauthenticate)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/Reauthenticate", ReplyAction = "*")]
        System.Threading.Tasks.Task<ReauthenticateResponse> ReauthenticateAsync(ReauthenticateRequest request);

        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/GetProductInfo", ReplyAction = "*")]
        System.Threading.Tasks.Task<GetProductInfoResponse> GetProductInfoAsync(GetProductInfoRequest request);

        // CODEGEN: Generating message contract since the wrapper name (GetAuthenticationDataRequest) of message GetAuthenticationDataRequest does not match the default value (GetAuthenticationData)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/GetAuthenticationData", ReplyAction = "*")]
        System.Threading.Tasks.Task<GetAuthenticationDataResponse> GetAuthenticationDataAsync(GetAuthenticationDataRequest request);

        // CODEGEN: Generating message contract since the wrapper name (RemainingAuthenticationsRequest) of message RemainingAuthenticationsRequest does not match the default value (RemainingAuthentications)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/RemainingAuthentications", ReplyAction = "*")]
        System.Threading.Tasks.Task<RemainingAuthenticationsResponse> RemainingAuthenticationsAsync(RemainingAuthenticationsRequest request);

        // CODEGEN: Generating message contract since the wrapper name (SetAuthenticationLimitsRequest) of message SetAuthenticationLimitsRequest does not match the default value (SetAuthenticationLimits)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/SetAuthenticationLimits", ReplyAction = "*")]
        System.Threading.Tasks.Task<SetAuthenticationLimitsResponse> SetAuthenticationLimitsAsync(SetAuthenticationLimitsRequest request);

        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/SetExpiryDate", ReplyAction = "*")]
        System.Threading.Tasks.Task<SetExpiryDateResponse> SetExpiryDateAsync(SetExpiryDateRequest request);

        // CODEGEN: Generating message contract since the wrapper name (SetAuthenticationDataRequest) of message SetAuthenticationDataRequest does not match the default value (SetAuthenticationData)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/SetAuthenticationData", ReplyAction = "*")]
        System.Threading.Tasks.Task<SetAuthenticationDataResponse> SetAuthenticationDataAsync(SetAuthenticationDataRequest request);

        // CODEGEN: Generating message contract since the wrapper name (DeactivateLicenseKeyRequest) of message DeactivateLicenseKeyRequest does not match the default value (DeactivateLicenseKey)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/DeactivateLicenseKey", ReplyAction = "*")]
        System.Threading.Tasks.Task<DeactivateLicenseKeyResponse> DeactivateLicenseKeyAsync(DeactivateLicenseKeyRequest request);

        // CODEGEN: Generating message contract since the wrapper name (DeactivateAuthenticationRequest) of message DeactivateAuthenticationRequest does not match the default value (DeactivateAuthentication)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/DeactivateAuthentication", ReplyAction = "*")]
        System.Threading.Tasks.Task<DeactivateAuthenticationResponse> DeactivateAuthenticationAsync(DeactivateAuthenticationRequest request);

        // CODEGEN: Generating message contract since the wrapper name (DeleteAuthenticationRequest) of message DeleteAuthenticationRequest does not match the default value (DeleteAuthentication)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/DeleteAuthentication", ReplyAction = "*")]
        System.Threading.Tasks.Task<DeleteAuthenticationResponse> DeleteAuthenticationAsync(DeleteAuthenticationRequest request);

        // CODEGEN: Generating message contract since the wrapper name (DeleteLicenseKeyRequest) of message DeleteLicenseKeyRequest does not match the default value (DeleteLicenseKey)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/DeleteLicenseKey", ReplyAction = "*")]
        System.Threading.Tasks.Task<DeleteLicenseKeyResponse> DeleteLicenseKeyAsync(DeleteLicenseKeyRequest request);

        // CODEGEN: Generating message contract since the wrapper name (ExchangeConfigurationKeysRequest) of message ExchangeConfigurationKeysRequest does not match the default value (ExchangeConfigurationKeys)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/ExchangeConfigurationKeys", ReplyAction = "*")]
        System.Threading.Tasks.Task<ExchangeConfigurationKeysResponse> ExchangeConfigurationKeysAsync(ExchangeConfigurationKeysRequest request);

        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/Configure", ReplyAction = "*")]
        System.Threading.Tasks.Task<ConfigureResponse> ConfigureAsync(ConfigureRequest request);

        // CODEGEN: Generating message contract since the wrapper name (GetAuthenticationRecordsRequest) of message GetAuthenticationRecordsRequest does not match the default value (GetAuthenticationRecords)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/GetAuthenticationRecords", ReplyAction = "*")]
        System.Threading.Tasks.Task<GetAuthenticationRecordsResponse> GetAuthenticationRecordsAsync(GetAuthenticationRecordsRequest request);

        // CODEGEN: Generating message contract since the wrapper name (UploadAuthenticationRecordsRequest) of message UploadAuthenticationRecordsRequest does not match the default value (UploadAuthenticationRecords)
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action = "http://licensing-service.example/webservices/UploadAuthenticationRecords", ReplyAction = "*")]
        System.Threading.Tasks.Task<UploadAuthenticationRecordsResponse> UploadAuthenticationRecordsAsync(UploadAuthenticationRecordsRequest request);
    }
}
namespace Infralution.Licensing.UWP
{
    using Infralution.Licensing;
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml;
    using TLS = System.Text.Encoding;

    /// <summary>
    /// The status of the current authentication
    /// </summary>
    public enum AuthenticatedLicenseStatus : int
    {
        /// <summary>
        /// The license has not yet be validated by the web service
        /// </summary>
        Unvalidated = 0,

        /// <summary>
        /// The license is not authenticated
        /// </summary>
        Unauthenticated = 1,

        /// <summary>
        /// The license is currently authenticated and valid
        /// </summary>
        Valid = 2,

        /// <summary>
        /// The license was authenticated but has expired
        /// </summary>
        Expired = 3,

        /// <summary>
        /// The license was authenticated on a different computer
        /// </summary>
        InvalidComputer = 4,

        /// <summary>
        /// Authenticating with terminal services is not permitted
        /// </summary>
        TerminalServicesNotAllowed = 5,

        /// <summary>
        /// Invalid product
        /// </summary>
        InvalidProduct = 6,

        /// <summary>
        /// Invalid key
        /// </summary>
        InvalidKey = 7,

        /// <summary>
        /// Invalid signature 
        /// </summary>
        InvalidSignature = 8,
    }

    /// <summary>
    /// Identifies the text encoding used for binary data
    /// </summary>
    public enum TextEncoding : int
    {
        /// <summary>
        /// Hexadecimal encoding
        /// </summary>
        Hex = 0,

        /// <summary>
        /// Base32 encoding
        /// </summary>
        Base32 = 1,
    }

    /// <summary>
    /// Result codes returned by an authentication request
    /// </summary>
    public enum AuthenticationResult : int
    {
        /// <summary>
        /// The license key was validated successfully
        /// </summary>
        Succeeded = 0,

        /// <summary>
        /// The license key is not valid
        /// </summary>
        InvalidKey = 1,

        /// <summary>
        /// The license key has had authentications revoked 
        /// </summary>
        AuthenticationRevoked = 2,

        /// <summary>
        /// This authentication appears to be a clone of another authentication
        /// </summary>
        ClonedComputerDetected = 3,

        /// <summary>
        /// The maximum number of authentications for this license key has been exceeded
        /// </summary>
        MaxAuthenticationsExceeded = 4,

        /// <summary>
        /// The license has expired
        /// </summary>
        LicenseExpired = 5,
    }
    /// <summary>
    /// A delegate for handling background reauthentication failure events
    /// </summary>
    public delegate void BackgroundReauthenticationFailedHandler(object sender, BackgroundReauthenticationFailedEventArgs e);

    /// <summary>
    /// Actions that can be performed by a user answering the EvaluationMessage dialog.
    /// </summary>
    public enum EvaluationDialogResult : int
    {
        /// <summary>
        /// The user has chosen to exit by clicking on the quit button
        /// </summary>
        Exit = 0,

        /// <summary>
        /// The user has chosen to continue using the application in evaluation mode
        /// </summary>
        Continue = 1,

        /// <summary>
        /// The user has chosen to enter a new license key in response to an evaluation dialog warning
        /// </summary>
        InstallLicense = 2,
    }

    /// <summary>
    /// Represents the parameters to an RSA encryption/decryption operation.
    /// </summary>
    public struct RSAParameters
    {
        #region fields
        /// <summary>
        /// The private exponent.
        /// </summary>
        public byte[] D;

        /// <summary>
        /// A CRT parameter.
        /// </summary>
        public byte[] DP;

        /// <summary>
        /// A CRT parameter.
        /// </summary>
        public byte[] DQ;

        /// <summary>
        /// The public exponent.
        /// </summary>
        public byte[] Exponent;

        /// <summary>
        /// A CRT parameter.
        /// </summary>
        public byte[] InverseQ;

        /// <summary>
        /// The RSA modulus.
        /// </summary>
        public byte[] Modulus;

        /// <summary>
        /// A CRT parameter.
        /// </summary>
        public byte[] P;

        /// <summary>
        /// A CRT parameter.
        /// </summary>
        public byte[] Q;
        #endregion
    }
}
namespace Infralution.Licensing.UWP.Infralution_Licensing_UWP_XamlTypeInfo
{
    /// <summary>
    /// Creates an instance of a type and returns it as an object.
    /// </summary>
    /// <returns>The object instance.</returns>
    internal delegate object Activator();

    internal delegate void AddToCollection(object instance, object item);

    internal delegate void AddToDictionary(object instance, object key, object item);

    internal delegate object Getter(object instance);

    internal delegate void Setter(object instance, object value);
}
