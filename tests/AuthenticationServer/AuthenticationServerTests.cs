using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Infralution.Licensing;
using Xunit;

namespace Infralution.Tests.AuthenticationServer
{
    /// <summary>
    /// The authentication server stand-in, started on 127.0.0.1 by each test, answering the
    /// licensing library's client for a product configured with ConfigureServerSettings
    /// </summary>
    public class AuthenticationServerTests : IDisposable
    {
        private string _folder = Path.Combine(Path.GetTempPath(), "AuthenticationServer" + Guid.NewGuid().ToString("N"));
        private global::AuthenticationServer.Server _server;
        private AuthenticatedLicenseParameters _parameters;
        private AuthenticatedLicenseProvider _provider = new AuthenticatedLicenseProvider();

        public AuthenticationServerTests()
        {
            Directory.CreateDirectory(_folder);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _parameters = NewParameters(port);
            _parameters.ConfigureServerSettings(Path.Combine(_folder, "AuthenticationServer.xml"));
            _server = new global::AuthenticationServer.Server(Path.Combine(_folder, "Authentication.mdb"),
                Path.Combine(_folder, "AuthenticationServer.xml"));
            _server.Start(port);
            AuthenticatedLicenseProvider.Parameters = _parameters;
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Parameters of a product served on the given port, with new keys
        /// </summary>
        internal static AuthenticatedLicenseParameters NewParameters(int port)
        {
            AuthenticatedLicenseParameters parameters = new AuthenticatedLicenseParameters();
            parameters.ProductName = "Authenticated Product";
            parameters.ProductPassword = "TEST";
            parameters.AuthenticationPassword = "AUTHENTICATEME";
            parameters.AuthenticationServerURL = string.Format("http://localhost:{0}/AuthenticationService.asmx", port);
            parameters.MaxAuthentications = 1;
            return parameters;
        }

        [Fact]
        public void AKeyIsAuthenticatedOnAsManyComputersAsItsLimitAllows()
        {
            string key = _provider.GenerateKey(_parameters, null, 7);
            AuthenticatedLicense license = _provider.AuthenticateKeyOnComputer(key, "FIRST");
            Assert.True(license.Signed);
            Assert.Equal("FIRST", license.ComputerID);
            Assert.Throws<AuthenticationsExceededException>(() => _provider.AuthenticateKeyOnComputer(key, "SECOND"));
            // the computer that holds the authentication gets it again
            Assert.NotNull(_provider.AuthenticateKeyOnComputer(key, "FIRST"));
            // a key made with another product password is refused
            AuthenticatedLicenseParameters other = NewParameters(0);
            other.ProductPassword = "OTHER";
            Assert.Null(_provider.AuthenticateKeyOnComputer(_provider.GenerateKey(other, null, 7), "FIRST"));
        }
    }
}
