//
// STAND-IN: the System.Data.OleDb face of the Jet engine stand-in (stubs/Jet/src/JetConnection.cs).
// Mono's OleDbConnection throws "not implemented", so this class is compiled into the assemblies
// that create one, where it takes precedence over Mono's (warning CS0436 is expected there).
//
using Jet;

namespace System.Data.OleDb
{
    /// <summary>
    /// A connection to a Jet database through the engine stand-in
    /// </summary>
    internal sealed class OleDbConnection : JetConnection
    {
        /// <summary>
        /// Create a closed connection with the given connection string
        /// </summary>
        public OleDbConnection(string connectionString) : base(connectionString)
        {
        }
    }
}
