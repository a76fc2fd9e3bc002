//
// STAND-IN: part of the ADO stand-in (see Connection.cs): the enumerations the suite uses.
//
namespace ADODB
{
    /// <summary>Options of Connection.Open</summary>
    public enum ConnectOptionEnum
    {
        /// <summary>Synchronous open</summary>
        adConnectUnspecified = -1,
    }

    /// <summary>Schema sets of Connection.OpenSchema</summary>
    public enum SchemaEnum
    {
        /// <summary>The tables (TABLE_NAME, TABLE_TYPE)</summary>
        adSchemaTables = 20,
    }

    /// <summary>Cursor types (every recordset here is a keyset)</summary>
    public enum CursorTypeEnum
    {
        /// <summary>Keyset</summary>
        adOpenKeyset = 1,
    }

    /// <summary>Lock types (every recordset of one table here is updatable)</summary>
    public enum LockTypeEnum
    {
        /// <summary>Optimistic</summary>
        adLockOptimistic = 3,
    }

    /// <summary>Command types</summary>
    public enum CommandTypeEnum
    {
        /// <summary>SQL text</summary>
        adCmdText = 1,
    }

    /// <summary>Parameter directions</summary>
    public enum ParameterDirectionEnum
    {
        /// <summary>Input</summary>
        adParamInput = 1,
    }

    /// <summary>Field and parameter types</summary>
    public enum DataTypeEnum
    {
        /// <summary>16-bit integer</summary>
        adSmallInt = 2,
        /// <summary>32-bit integer</summary>
        adInteger = 3,
        /// <summary>Double</summary>
        adDouble = 5,
        /// <summary>Currency</summary>
        adCurrency = 6,
        /// <summary>Date (an OLE Automation number)</summary>
        adDate = 7,
        /// <summary>Boolean</summary>
        adBoolean = 11,
        /// <summary>Byte</summary>
        adUnsignedTinyInt = 17,
        /// <summary>Date and time of SQL Server</summary>
        adDBTimeStamp = 135,
        /// <summary>Text</summary>
        adVarWChar = 202,
        /// <summary>Memo</summary>
        adLongVarWChar = 203,
    }
}
