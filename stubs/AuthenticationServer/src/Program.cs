//
// STAND-IN: the authentication server.  The products with authenticated licenses call a web
// service (AuthenticationService.asmx) that is not in the repository.  This small program serves,
// over SOAP/HTTP on this machine (127.0.0.1), the operations that the licensing library's
// AuthenticationService sends, and does their work with part 004 (a Database of kind
// Authentication on the Jet stand-in).  The port, the database file and the settings file that the
// License Key Generator and the License Tracker write (ConfigureServerSettings) come from
// AuthenticationServer.exe.config.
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
        /// Start the server
        /// </summary>
        public static void Main()
        {
            int port = int.Parse(Setting("Port"));
            using (Server server = new Server(Path.GetFullPath(Setting("DatabaseFile")), Path.GetFullPath(Setting("SettingsFile"))))
            {
                server.Start(port);
                Console.WriteLine("Serving http://localhost:{0}/AuthenticationService.asmx", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Return a setting of the configuration file; relative paths are taken from the program's folder
        /// </summary>
        private static string Setting(string key)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            return ConfigurationManager.AppSettings[key];
        }
    }
}
