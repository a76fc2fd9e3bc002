//
// STAND-IN: the authentication server.  The products with authenticated licenses call a web
// service (AuthenticationService.asmx) that is not in the repository.  This small program serves,
// over SOAP/HTTP on this machine (127.0.0.1), the operations that the AuthenticationService of the
// licensing library and that of the UWP library (005) send, and does their work with part 004 (a
// Database of kind Authentication on the Jet stand-in).  The port, the database file and the
// settings file that the License Key Generator and the License Tracker write
// (ConfigureServerSettings) come from AuthenticationServer.exe.config.
//
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace AuthenticationServer
{
    /// <summary>
    /// Starts the server with the settings of the configuration file and serves until stopped
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Start the server; relative paths in the settings are taken from the program's folder
        /// </summary>
        public static void Main()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            int port = int.Parse(ConfigurationManager.AppSettings["Port"]);
            using (Server server = new Server(Path.GetFullPath(ConfigurationManager.AppSettings["DatabaseFile"]),
                Path.GetFullPath(ConfigurationManager.AppSettings["SettingsFile"])))
            {
                server.Start(port);
                Console.WriteLine("Serving http://localhost:{0}/AuthenticationService.asmx", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
