using ADODB;
using System.Data.SqlClient;
using System.Data.OleDb;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Used to specify the type of database
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// use the OLEDB JET provider for the database - eg this is used for Microsoft Access databases
        /// </summary>
        JET,
        /// <summary>
        /// use the OLEDB SQLOLEDB provider for the database - used by Microsoft SQL Server
        /// </summary>
        SQLOLEDB,
        /// <summary>
        /// Other database type.  This must be supported by  <see cref="ConnectionStringManager"/>
        /// </summary>
        Other
    }
}
