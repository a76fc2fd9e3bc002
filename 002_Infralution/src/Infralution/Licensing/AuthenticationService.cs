// Client of the authentication web service (a SOAP 1.1 service at the AuthenticationServerURL of the
// product's parameters, e.g. http://localhost:2142/AuthenticationService.asmx).
//
// Each call is an HTTP POST of text/xml; charset=utf-8 with the header
//   SOAPAction: "http://licensing-service.example/webservices/<Operation>"
// and the envelope
//   <soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body>
//     <Operation xmlns="http://licensing-service.example/webservices">
//       <productName>..</productName> <sessionKey>..</sessionKey> <encryptedArgs>..</encryptedArgs>
//       [<signature>..</signature>]
//     </Operation>
//   </soap:Body></soap:Envelope>
// The answer is <OperationResponse><OperationResult>..</OperationResult></OperationResponse> in the
// same namespace; a soap:Fault (HTTP 500) is thrown as an exception with its faultstring.
//
//   sessionKey    base64 of the RSA (PKCS#1 v1.5) encryption, with the public server key of the
//                 product (ServerRSAKeyValue), of a fresh TripleDES key (24 bytes) followed by its IV (8 bytes)
//   encryptedArgs base64 of the TripleDES (CBC, PKCS7) encryption of the UTF-8 text
//                 <Args><name>value</name>...</Args>
//   signature     base64 of the RSA PKCS#1 SHA-1 signature of the encryptedArgs bytes made with the
//                 private product key (RSAKeyValue); only on the operations that change the server
//
// Operations sent:
//   Authenticate            args computer, authenticationKey; result base64 of the encrypted text:
//                           the signed <AuthenticatedLicense> XML, or the name of an AuthenticationResult
//                           (Succeeded, InvalidKey, AuthenticationRevoked, ClonedComputerDetected,
//                           MaxAuthenticationsExceeded, LicenseExpired)
//   SetAuthenticationLimits args password (AuthenticationPassword), licenseKey and those of
//                           maxAuthentications, maxDeauthentications, expiryDate ("u" format, UTC),
//                           expiryDays, numFloatingLicenses, blockTerminalServices, detectClonedComputers
//                           that are set; signed; result true or false
//   SetAuthenticationData   args password, licenseKey, authenticationData; signed; result true or false
//   DeleteAuthentication    args password, licenseKey and, to delete only that one, computer; signed;
//                           result true or false
//   GetAuthenticationRecords args password, fromDate ("u" format, UTC); signed; result the
//                           <AuthenticationRecords> of the product's keys changed since then: a <Key>
//                           for each, holding its <LicenseKey> and <Authentication> elements
//   UploadAuthenticationRecords args password, records (<AuthenticationRecords> as above: each key's
//                           MaxAuthentications, AuthenticationData and authentications replace the
//                           server's); signed; result true
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Infralution.Licensing
{
    /// <summary>
    /// Client side access to the license authentication web service
    /// </summary>
    public class AuthenticationService
    {
        private static readonly XNamespace SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace ServiceNamespace = "http://licensing-service.example/webservices";

        /// <summary>
        /// Create a client of the service
        /// </summary>
        public AuthenticationService()
        {
        }

        /// <summary>
        /// Set the authentication limits of a license key on the server (null values are left as they are)
        /// </summary>
        /// <param name="parameters">The full license parameters of the product</param>
        /// <param name="licenseKey">The license key</param>
        public void SetAuthenticationLimits(AuthenticatedLicenseParameters parameters, string licenseKey,
            int? maxAuthentications, int? maxDeauthentications, DateTime? expiryDate, int? expiryDays,
            int? numFloatingLicenses, bool? blockTerminalServices, bool? detectClonedComputers)
        {
            XElement args = new XElement("Args", new XElement("password", parameters.AuthenticationPassword),
                new XElement("licenseKey", licenseKey));
            AddArg(args, "maxAuthentications", maxAuthentications);
            AddArg(args, "maxDeauthentications", maxDeauthentications);
            AddArg(args, "expiryDate", expiryDate.HasValue ? expiryDate.Value.ToUniversalTime().ToString("u", CultureInfo.InvariantCulture) : null);
            AddArg(args, "expiryDays", expiryDays);
            AddArg(args, "numFloatingLicenses", numFloatingLicenses);
            AddArg(args, "blockTerminalServices", blockTerminalServices);
            AddArg(args, "detectClonedComputers", detectClonedComputers);
            Call(parameters, "SetAuthenticationLimits", args, true);
        }

        /// <summary>
        /// Set the authentication data of a license key on the server
        /// </summary>
        /// <param name="parameters">The full license parameters of the product</param>
        /// <param name="licenseKey">The license key</param>
        /// <param name="authenticationData">The data handed to the application with each authentication</param>
        public void SetAuthenticationData(AuthenticatedLicenseParameters parameters, string licenseKey, string authenticationData)
        {
            XElement args = new XElement("Args", new XElement("password", parameters.AuthenticationPassword),
                new XElement("licenseKey", licenseKey), new XElement("authenticationData", authenticationData));
            Call(parameters, "SetAuthenticationData", args, true);
        }

        /// <summary>
        /// Delete the authentication of a license key on a computer, or all its authentications
        /// </summary>
        /// <param name="parameters">The full license parameters of the product</param>
        /// <param name="licenseKey">The license key</param>
        /// <param name="computer">The computer, or null for every computer</param>
        public void DeleteAuthentication(AuthenticatedLicenseParameters parameters, string licenseKey, string computer)
        {
            XElement args = new XElement("Args", new XElement("password", parameters.AuthenticationPassword),
                new XElement("licenseKey", licenseKey));
            AddArg(args, "computer", computer);
            Call(parameters, "DeleteAuthentication", args, true);
        }

        /// <summary>
        /// Return the product's license keys changed on the server since the given date, with their authentications
        /// </summary>
        /// <param name="parameters">The full license parameters of the product</param>
        /// <param name="fromDate">The date (UTC) of the earliest change returned</param>
        /// <returns>The &lt;AuthenticationRecords&gt; XML</returns>
        public string GetAuthenticationRecords(AuthenticatedLicenseParameters parameters, DateTime fromDate)
        {
            XElement args = new XElement("Args", new XElement("password", parameters.AuthenticationPassword),
                new XElement("fromDate", fromDate.ToString("u", CultureInfo.InvariantCulture)));
            return Call(parameters, "GetAuthenticationRecords", args, true);
        }

        /// <summary>
        /// Replace the limits and authentications of license keys on the server with those of the records
        /// </summary>
        /// <param name="parameters">The full license parameters of the product</param>
        /// <param name="records">The &lt;AuthenticationRecords&gt; XML</param>
        public void UploadAuthenticationRecords(AuthenticatedLicenseParameters parameters, string records)
        {
            XElement args = new XElement("Args", new XElement("password", parameters.AuthenticationPassword),
                new XElement("records", records));
            Call(parameters, "UploadAuthenticationRecords", args, true);
        }

        /// <summary>
        /// Authenticate a license key on a computer
        /// </summary>
        /// <returns>The signed license XML, or null if the server refused the key</returns>
        /// <exception cref="AuthenticationsExceededException">The key has been authenticated on too many computers</exception>
        internal string Authenticate(AuthenticatedLicenseParameters parameters, string computer, string authenticationKey)
        {
            XElement args = new XElement("Args", new XElement("computer", computer),
                new XElement("authenticationKey", authenticationKey));
            string result = Call(parameters, "Authenticate", args, false);
            if (result == null || result.StartsWith("<")) return result;
            if (result == "MaxAuthenticationsExceeded") throw new AuthenticationsExceededException();
            return null;
        }

        /// <summary>
        /// Add an argument if it has a value
        /// </summary>
        private static void AddArg(XElement args, string name, object value)
        {
            if (value != null) args.Add(new XElement(name, value));
        }

        /// <summary>
        /// Send a request and return its result (decrypted when the operation returns data)
        /// </summary>
        private string Call(AuthenticatedLicenseParameters parameters, string operation, XElement args, bool signed)
        {
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            {
                des.GenerateKey();
                des.GenerateIV();
                byte[] keys = new byte[32];
                Array.Copy(des.Key, keys, 24);
                Array.Copy(des.IV, 0, keys, 24, 8);
                string sessionKey;
                using (RSACryptoServiceProvider serverRsa = EncryptedLicenseParameters.CreateProvider(parameters.ServerRSAKeyXml))
                {
                    sessionKey = Convert.ToBase64String(serverRsa.Encrypt(keys, false));
                }
                byte[] argBytes = Encoding.UTF8.GetBytes(args.ToString(SaveOptions.DisableFormatting));
                byte[] encryptedArgs = des.CreateEncryptor().TransformFinalBlock(argBytes, 0, argBytes.Length);

                XElement request = new XElement(ServiceNamespace + operation,
                    new XElement(ServiceNamespace + "productName", parameters.ProductName),
                    new XElement(ServiceNamespace + "sessionKey", sessionKey),
                    new XElement(ServiceNamespace + "encryptedArgs", Convert.ToBase64String(encryptedArgs)));
                if (signed)
                {
                    using (RSACryptoServiceProvider productRsa = EncryptedLicenseParameters.CreateProvider(parameters.RSAKeyXml))
                    {
                        byte[] signature = productRsa.SignData(encryptedArgs, new SHA1CryptoServiceProvider());
                        request.Add(new XElement(ServiceNamespace + "signature", Convert.ToBase64String(signature)));
                    }
                }
                string result = Post(parameters.AuthenticationServerURL, operation, request);
                if (signed || string.IsNullOrEmpty(result)) return result;
                byte[] data = Convert.FromBase64String(result);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Post a SOAP request and return the text of its result element
        /// </summary>
        private static string Post(string url, string operation, XElement request)
        {
            XElement envelope = new XElement(SoapNamespace + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", SoapNamespace.NamespaceName),
                new XElement(SoapNamespace + "Body", request));
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(url);
            web.Method = "POST";
            web.ContentType = "text/xml; charset=utf-8";
            web.Headers.Add("SOAPAction", "\"" + ServiceNamespace.NamespaceName + "/" + operation + "\"");
            using (Stream stream = web.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            XElement response;
            try
            {
                using (WebResponse answer = web.GetResponse())
                {
                    response = XElement.Load(answer.GetResponseStream());
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                string fault = null;
                try
                {
                    fault = (string)XElement.Load(ex.Response.GetResponseStream()).Descendants("faultstring").FirstOrDefault();
                }
                catch (XmlException)
                {
                    // not a SOAP fault: the HTTP error is reported
                }
                throw new InvalidOperationException(fault ?? ex.Message, ex);
            }
            XElement resultElement = response.Descendants(ServiceNamespace + operation + "Result").FirstOrDefault();
            return (resultElement == null || resultElement.IsEmpty) ? null : resultElement.Value;
        }
    }
}
