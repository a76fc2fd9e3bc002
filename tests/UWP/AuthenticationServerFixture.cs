using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml;

namespace Infralution.Licensing.UWP.Tests
{
    /// <summary>
    /// The UWP app that the tests play, and the authentication server stand-in serving its product: run
    /// under mono from a copy of its build output in a temp folder, on a free port of this machine set in
    /// its .exe.config, with the product configured through the settings file that ConfigureServerSettings writes
    /// </summary>
    public sealed class AuthenticationServerFixture : IDisposable
    {
        private string _folder = Path.Combine(Path.GetTempPath(), "UWPTests" + Guid.NewGuid().ToString("N"));
        private Process _server;

        public AuthenticationServerFixture()
        {
            new Application();
            string build = typeof(AuthenticationServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "AuthenticationServer").Value;
            Directory.CreateDirectory(Path.Combine(_folder, "App_Data"));
            foreach (string file in Directory.GetFiles(build))
            {
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            }
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string config = Path.Combine(_folder, "AuthenticationServer.exe.config");
            XDocument settings = XDocument.Load(config);
            settings.Descendants("add").First(e => (string)e.Attribute("key") == "Port").SetAttributeValue("value", port);
            settings.Save(config);

            Parameters = new AuthenticatedLicenseParameters();
            Parameters.ProductName = "UWP Product";
            Parameters.ProductPassword = "TEST";
            Parameters.AuthenticationPassword = "AUTHENTICATEME";
            Parameters.AuthenticationServerURL = string.Format("http://localhost:{0}/AuthenticationService.asmx", port);
            Parameters.MaxAuthentications = 1;
            Parameters.ConfigureServerSettings(Path.Combine(_folder, "App_Data", "AuthenticationServer.xml"));

            ProcessStartInfo start = new ProcessStartInfo("mono", "AuthenticationServer.exe");
            start.WorkingDirectory = _folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            _server = Process.Start(start);
            // it writes its URL once it serves
            string line = _server.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("Serving")) throw new InvalidOperationException("The authentication server did not start");
        }

        /// <summary>
        /// The parameters of the product served (with its private keys)
        /// </summary>
        public AuthenticatedLicenseParameters Parameters { get; private set; }

        /// <summary>
        /// Return a key of the product, made as the Key Generator makes it
        /// </summary>
        public string Key(int serialNo, string productInfo = null)
        {
            return new EncryptedLicenseProvider(Parameters, null).GenerateKey(Parameters, productInfo, serialNo);
        }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }
}
