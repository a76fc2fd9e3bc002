/*
 * Sends licensing requests to a remote SOAP authentication server and decodes the replies. Each
 * public method points the one shared `_client` at the server URL from the parameters, then builds
 * a fresh Triple DES key and IV for that call. It puts the request fields in a Hashtable and
 * encrypts them with that key. It also encrypts the key and IV themselves with the server's RSA
 * provider, then sends both blobs with the product name. Replies that carry text are decrypted
 * with the same key and IV. `DecryptLicenseData` turns status words in place of license XML into
 * null or exceptions.
 */
using System;
using System.Collections;
using System.IO.IsolatedStorage;
using System.ServiceModel;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// Client side access to the license authentication web service
    /// </summary>
    public class AuthenticationService
    {
        // reference to the web service proxy
        private AuthenticationSoapService.AuthenticationServiceSoapClient _client;

        /// <summary>
        /// Constructs a new service
        /// </summary>
        public AuthenticationService()
        {
            // The client is built once and reused by every call; each public method overwrites its
            // endpoint address before sending, so consecutive calls may target different servers
            // through this same instance.
            _client = new AuthenticationSoapService.AuthenticationServiceSoapClient();
        }

        /// <summary>
        /// Requests authentication based on the information entered in the
        /// product authentication and licensing form
        /// </summary>
        /// <param name="parameters">the authenticated license parameters</param>
        /// <param name="computer">the name of the computer</param>
        /// <param name="authenticationKey">the authentication key for this product</param>
        /// <param name="applicationData">custom application-specific data</param>
        /// <returns>the authenticated license data</returns>
        /// <exception cref="AuthenticationsExceededException">Thrown if there
        /// are too many authentications for the license key</exception>
        /// <exception cref="LicenseExpiredException">Thrown if the license has expired</exception>
        public async Task<string> AuthenticateAsync(AuthenticatedLicenseParameters parameters,
                                                    string computer,
                                                    string authenticationKey,
                                                    string applicationData)
        {
            // set the service URI and authenticate
            _client.Endpoint.Address = new EndpointAddress(parameters.AuthenticationServerURL);

            // generate a new crypto key
            IBuffer keyBuffer;
            IBuffer ivBuffer;
            // A new random key and IV are made for every request, and the same pair must be kept
            // until the reply arrives because the reply is decrypted with them.
            CryptographicKey cryptoKey = CreateCryptoKey(out keyBuffer, out ivBuffer);

            // Using a hashtable means we don't have to leak the type
            // declaration out to the client - simplifies the API.
            var values = new Hashtable();
            // Field names are the strings the server reads from the decrypted Hashtable, so they
            // must match exactly; misspelling one means the server will not find that value.
            values["computer"] = computer;
            values["authenticationKey"] = authenticationKey;
            // A null applicationData is left out of the table altogether rather than stored as a
            // null entry.
            if (applicationData != null) values["applicationData"] = applicationData;

            // encrypt the values and the keys sent to the server
            var encryptedValues = LicenseUtilities.EncryptValues(cryptoKey, ivBuffer, values);
            // The 24-byte key and 8-byte IV are wrapped with the server's RSA provider, so the
            // server can recover them and read the values encrypted just above.
            var encryptedKeys = LicenseUtilities.EncryptKeys(parameters.ServerRSAProvider, keyBuffer, ivBuffer);
            // Only the product name goes to the server unencrypted; both other arguments are the
            // encrypted blobs built above.
            var response = await _client.AuthenticateAsync(parameters.ProductName, encryptedKeys, encryptedValues);
            byte[] resultData = response.Body.AuthenticateResult;
            // A null reply, or a status name that maps to null, makes this return null;
            // MaxAuthenticationsExceeded and LicenseExpired surface as exceptions from
            // DecryptLicenseData.
            return DecryptLicenseData(cryptoKey, ivBuffer, resultData);
        }

        /// <summary>
        /// Deauthenticates the product on a computer
        /// </summary>
        /// <param name="parameters">the authenticated license parameters</param>
        /// <param name="computer">the name of the computer</param>
        /// <param name="licenseKey">the license key</param>
        /// <returns>the task for the deauthentication</returns>
        /// <exception cref="DeauthenticationsExceededException">Thrown if the
        /// server refuses the deauthentication</exception>
        public async Task DeauthenticateAsync(AuthenticatedLicenseParameters parameters,
                                              string computer,
                                              string licenseKey)
        {
            // set the service URI and deauthenticate
            _client.Endpoint.Address = new EndpointAddress(parameters.AuthenticationServerURL);

            // generate a new crypto key
            IBuffer keyBuffer;
            IBuffer ivBuffer;
            // Deauthentication returns no text, yet the key and IV are still needed because the
            // server can only read the values when they are encrypted with them.
            CryptographicKey cryptoKey = CreateCryptoKey(out keyBuffer, out ivBuffer);

            // Using a hashtable means we don't have to leak the type
            // declaration out to the client - simplifies the API.
            var values = new Hashtable();
            values["computer"] = computer;
            // Unlike authentication, this request identifies the license by licenseKey rather than
            // authenticationKey.
            values["licenseKey"] = licenseKey;

            // encrypt the values and the keys sent to the server
            var encryptedValues = LicenseUtilities.EncryptValues(cryptoKey, ivBuffer, values);
            var encryptedKeys = LicenseUtilities.EncryptKeys(parameters.ServerRSAProvider, keyBuffer, ivBuffer);
            var response = await _client.DeauthenticateAsync(parameters.ProductName, encryptedKeys, encryptedValues);
            // The server answers with a plain boolean; the returned task completes normally only
            // when it is true, otherwise it faults with DeauthenticationsExceededException.
            if (!response.Body.DeauthenticateResult)
            {
                throw new DeauthenticationsExceededException();
            }
        }

        /// <summary>
        /// Get the product code that corresponds to a specified authentication key
        /// </summary>
        /// <param name="parameters">the authenticated license parameters</param>
        /// <param name="authenticationKey">the authentication key to find the product for</param>
        /// <returns>the product info</returns>
        public async Task<string> GetProductInfoAsync(AuthenticatedLicenseParameters parameters,
                                                      string authenticationKey)
        {
            // set the service URI
            _client.Endpoint.Address = new EndpointAddress(parameters.AuthenticationServerURL);

            // generate a new crypto key
            IBuffer keyBuffer;
            IBuffer ivBuffer;
            CryptographicKey cryptoKey = CreateCryptoKey(out keyBuffer, out ivBuffer);

            // Using a hashtable means we don't have to leak the type
            // declaration out to the client - simplifies the API.
            var values = new Hashtable();
            // Only the authentication key is sent; no computer name is part of this request.
            values["authenticationKey"] = authenticationKey;

            // encrypt the keys and the values sent to the server
            var encryptedKeys = LicenseUtilities.EncryptKeys(parameters.ServerRSAProvider, keyBuffer, ivBuffer);
            var encryptedValues = LicenseUtilities.EncryptValues(cryptoKey, ivBuffer, values);
            var response = await _client.GetProductInfoAsync(parameters.ProductName, encryptedKeys, encryptedValues);
            byte[] resultData = response.Body.GetProductInfoResult;
            // The decrypted text is returned as is, without the status-name check in
            // DecryptLicenseData, and a null reply gives null without attempting decryption.
            return resultData == null ? null : LicenseUtilities.DecryptText(cryptoKey, ivBuffer, resultData);
        }

        /// <summary>
        /// Gets the authentication data that corresponds to the specified
        /// authentication key
        /// </summary>
        /// <param name="parameters">the authenticated license parameters</param>
        /// <param name="authenticationKey">the authentication key</param>
        /// <returns>the authentication data</returns>
        public async Task<string> GetAuthenticationDataAsync(AuthenticatedLicenseParameters parameters,
                                                             string authenticationKey)
        {
            // set the service URI
            _client.Endpoint.Address = new EndpointAddress(parameters.AuthenticationServerURL);

            // generate a new crypto key
            IBuffer keyBuffer;
            IBuffer ivBuffer;
            CryptographicKey cryptoKey = CreateCryptoKey(out keyBuffer, out ivBuffer);

            // Using a hashtable means we don't have to leak the type
            // declaration out to the client - simplifies the API.
            var values = new Hashtable();
            values["authenticationKey"] = authenticationKey;

            // encrypt the keys and the values sent to the server
            var encryptedKeys = LicenseUtilities.EncryptKeys(parameters.ServerRSAProvider, keyBuffer, ivBuffer);
            var encryptedValues = LicenseUtilities.EncryptValues(cryptoKey, ivBuffer, values);
            var response = await _client.GetAuthenticationDataAsync(parameters.ProductName, encryptedKeys, encryptedValues);
            byte[] resultData = response.Body.GetAuthenticationDataResult;
            // Same handling as GetProductInfoAsync: null stays null, otherwise the decrypted text
            // is passed straight back.
            return resultData == null ? null : LicenseUtilities.DecryptText(cryptoKey, ivBuffer, resultData);
        }

        /// <summary>
        /// Checks whether a product is authenticated
        /// </summary>
        /// <param name="parameters">the authenticated license parameters</param>
        /// <param name="licenseKey">the license key</param>
        /// <param name="computer">the name of the computer</param>
        /// <returns>true if the product is authenticated</returns>
        public async Task<bool> IsAuthenticatedAsync(AuthenticatedLicenseParameters parameters,
                                                     string licenseKey,
                                                     string computer)
        {
            // set the service URI
            _client.Endpoint.Address = new EndpointAddress(parameters.AuthenticationServerURL);

            // generate a new crypto key
            IBuffer keyBuffer;
            IBuffer ivBuffer;
            CryptographicKey cryptoKey = CreateCryptoKey(out keyBuffer, out ivBuffer);

            // Using a hashtable means we don't have to leak the type
            // declaration out to the client - simplifies the API.
            var values = new Hashtable();
            values["licenseKey"] = licenseKey;
            // Key order in the Hashtable carries no meaning; the server looks values up by name.
            values["computer"] = computer;

            // encrypt the keys and the values sent to the server
            var encryptedKeys = LicenseUtilities.EncryptKeys(parameters.ServerRSAProvider, keyBuffer, ivBuffer);
            var encryptedValues = LicenseUtilities.EncryptValues(cryptoKey, ivBuffer, values);
            var response = await _client.IsAuthenticatedAsync(parameters.ProductName, encryptedKeys, encryptedValues);
            // The boolean comes back unencrypted, so the symmetric key made for this call is used
            // only for the outgoing values.
            return response.Body.IsAuthenticatedResult;
        }

        /// <summary>
        /// Reauthenticate a computer
        /// </summary>
        /// <param name="parameters">the authenticated license parameters</param>
        /// <param name="computer">the name of the computer to reauthenticate</param>
        /// <param name="licenseKey">the license key</param>
        /// <param name="applicationData">custom application data</param>
        /// <param name="allowReactivation">whether to allow the license to be reactivated</param>
        /// <param name="expectedAuthenticationCount">the expected authentication count</param>
        /// <returns>the authenticated license data for the license</returns>
        /// <exception cref="LicenseRevokedException">Thrown if the computer is not authenticated</exception>
        public async Task<string> ReauthenticateAsync(AuthenticatedLicenseParameters parameters,
                                                      string computer,
                                                      string licenseKey,
                                                      string applicationData,
                                                      bool allowReactivation,
                                                      int? expectedAuthenticationCount)
        {
            // set the service URI and reauthenticate
            _client.Endpoint.Address = new EndpointAddress(parameters.AuthenticationServerURL);

            // generate a new crypto key
            IBuffer keyBuffer;
            IBuffer ivBuffer;
            CryptographicKey cryptoKey = CreateCryptoKey(out keyBuffer, out ivBuffer);

            // Using a hashtable means we don't have to leak the type
            // declaration out to the client - simplifies the API.
            var values = new Hashtable();
            values["computer"] = computer;
            values["licenseKey"] = licenseKey;
            // As in AuthenticateAsync, a null applicationData is omitted rather than sent as null.
            if (applicationData != null) values["applicationData"] = applicationData;
            // The flag is stored as text, so the server receives "True" or "False" from
            // bool.ToString().
            values["allowReactivation"] = allowReactivation.ToString();
            if (expectedAuthenticationCount.HasValue)
            {
                // The count is stored as a boxed int, not a string, and is added only when the
                // caller supplied one, so the server sees no entry when it is null.
                values["expectedAuthenticationCount"] = expectedAuthenticationCount.Value;
            }

            // encrypt the keys and the values sent to the server
            var encryptedKeys = LicenseUtilities.EncryptKeys(parameters.ServerRSAProvider, keyBuffer, ivBuffer);
            var encryptedValues = LicenseUtilities.EncryptValues(cryptoKey, ivBuffer, values);
            var response = await _client.ReauthenticateAsync(parameters.ProductName, encryptedKeys, encryptedValues);
            byte[] resultData = response.Body.ReauthenticateResult;
            // DecryptLicenseData already throws for MaxAuthenticationsExceeded and LicenseExpired,
            // so only XML license text or null reaches the check below.
            string reauthenticationData = DecryptLicenseData(cryptoKey, ivBuffer, resultData);
            // Null covers both an empty reply and every status that DecryptLicenseData maps to
            // null; all of them become LicenseRevokedException here.
            if (reauthenticationData == null)
            {
                throw new LicenseRevokedException();
            }
            return reauthenticationData;
        }

        /// <summary>
        /// Gets the number of remaining authentications
        /// </summary>
        /// <param name="parameters">the authenticated license parameters</param>
        /// <param name="licenseKey">the license key</param>
        /// <returns>the remaining authentications</returns>
        public async Task<int> RemainingAuthenticationsAsync(AuthenticatedLicenseParameters parameters,
                                                             string licenseKey)
        {
            // set the service URI
            _client.Endpoint.Address = new EndpointAddress(parameters.AuthenticationServerURL);

            // generate a new crypto key
            IBuffer keyBuffer;
            IBuffer ivBuffer;
            CryptographicKey cryptoKey = CreateCryptoKey(out keyBuffer, out ivBuffer);

            // Using a hashtable means we don't have to leak the type
            // declaration out to the client - simplifies the API.
            var values = new Hashtable();
            // Only the license key is needed to count authentications; no computer name is sent.
            values["licenseKey"] = licenseKey;

            // encrypt the keys and the values sent to the server
            var encryptedKeys = LicenseUtilities.EncryptKeys(parameters.ServerRSAProvider, keyBuffer, ivBuffer);
            var encryptedValues = LicenseUtilities.EncryptValues(cryptoKey, ivBuffer, values);
            var response = await _client.RemainingAuthenticationsAsync(parameters.ProductName, encryptedKeys, encryptedValues);
            // The count is returned as the server sends it, with no decryption step.
            return response.Body.RemainingAuthenticationsResult;
        }

        /// <summary>
        /// Create a symmetric key to encrypt communication
        /// </summary>
        /// <param name="keyBuffer">the key buffer</param>
        /// <param name="ivBuffer">the iv buffer</param>
        /// <returns>the crypto key</returns>
        private CryptographicKey CreateCryptoKey(
            out IBuffer keyBuffer,
            out IBuffer ivBuffer)
        {
            // Triple DES in CBC mode with PKCS7 padding takes a 24-byte key, three 8-byte DES
            // keys, and an IV equal to its 8-byte block size, which is why the random buffers
            // below have those lengths.
            SymmetricKeyAlgorithmProvider provider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.TripleDesCbcPkcs7);
            keyBuffer = CryptographicBuffer.GenerateRandom(24);
            ivBuffer = CryptographicBuffer.GenerateRandom(8);
            // The raw keyBuffer is still passed out through the out parameter because EncryptKeys
            // needs those bytes to send to the server, not just the CryptographicKey object.
            return provider.CreateSymmetricKey(keyBuffer);
        }

        /// <summary>
        /// Decrypts license data
        /// </summary>
        /// <param name="cryptoKey">the crypto key</param>
        /// <param name="ivBuffer">the initialisation vector</param>
        /// <param name="resultData">the encrypted result data</param>
        /// <returns>the decrypted result data</returns>
        private string DecryptLicenseData(CryptographicKey cryptoKey, IBuffer ivBuffer, byte[] resultData)
        {
            // decrypt the result
            string result = null;
            // An absent reply skips decryption and falls through to return null.
            if (resultData != null)
            {
                // Decryption uses the key and IV generated for this same request; text from
                // another call's key would not decrypt correctly here.
                result = LicenseUtilities.DecryptText(cryptoKey, ivBuffer, resultData);

                // license data always starts with "<", other results are enumeration names
                if (!result.StartsWith("<"))
                {
                    // try to parse the Result, will error if we get back an invalid
                    // response, if so we throw an internal server error exception
                    AuthenticationResult r;
                    // Enum.Parse throws for a name the enum does not have, and the catch turns
                    // that, or the FormatException below, into AuthenticatedLicenseException; for
                    // example a reply of "Bogus" becomes "Unknown Result: Bogus".
                    try
                    {
                        r = (AuthenticationResult)Enum.Parse(typeof(AuthenticationResult), result);
                        // Enum.Parse also takes a number, which may name no result: that is unknown too
                        if (!Enum.IsDefined(typeof(AuthenticationResult), r)) throw new FormatException(result);
                    }
                    catch
                    {
                        // The catch is untyped, so any failure while parsing is reported the same
                        // way, with the raw decrypted text in the message.
                        throw new AuthenticatedLicenseException("Unknown Result: " + result);
                    }

                    // handle known authentication results
                    switch (r)
                    {
                        // These four statuses all yield null; for example a reply of "InvalidKey"
                        // makes AuthenticateAsync return null and makes ReauthenticateAsync throw
                        // LicenseRevokedException.
                        case AuthenticationResult.Succeeded:
                        case AuthenticationResult.InvalidKey:
                        case AuthenticationResult.AuthenticationRevoked:
                        case AuthenticationResult.ClonedComputerDetected:
                            result = null;
                            break;

                        // This status is raised as an exception, so callers of AuthenticateAsync
                        // and ReauthenticateAsync see it as a throw rather than a return value.
                        case AuthenticationResult.MaxAuthenticationsExceeded:
                            throw new AuthenticationsExceededException();

                        // An expired license also surfaces as an exception instead of a null
                        // result.
                        case AuthenticationResult.LicenseExpired:
                            // A defined status not listed in this switch leaves result holding its
                            // name, which is then returned to the caller as if it were license
                            // data.
                            throw new LicenseExpiredException();
                    }
                }
            }

            // return the result
            return result;
        }
    }
}
