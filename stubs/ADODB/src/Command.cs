//
// STAND-IN: part of the ADO stand-in (see Connection.cs): commands with parameters bound by
// position.
//
using System;
using System.Collections.Generic;

namespace ADODB
{
    /// <summary>
    /// A statement with parameters
    /// </summary>
    public interface Command
    {
        /// <summary>The kind of command (text only)</summary>
        CommandTypeEnum CommandType { get; set; }
        /// <summary>The connection it runs on</summary>
        Connection ActiveConnection { get; set; }
        /// <summary>The SQL text</summary>
        string CommandText { get; set; }
        /// <summary>The parameters, bound by position</summary>
        Parameters Parameters { get; }
        /// <summary>Create a parameter</summary>
        Parameter CreateParameter(string Name, DataTypeEnum Type, ParameterDirectionEnum Direction, int Size, object Value);
        /// <summary>Run the command</summary>
        Recordset Execute(out object RecordsAffected, ref object Parameters, int Options);
    }

    /// <summary>
    /// A statement with parameters
    /// </summary>
    public class CommandClass : Command
    {
        private readonly ParametersClass _parameters = new ParametersClass();

        /// <summary>The kind of command (text only)</summary>
        public CommandTypeEnum CommandType { get; set; }
        /// <summary>The connection it runs on</summary>
        public Connection ActiveConnection { get; set; }
        /// <summary>The SQL text</summary>
        public string CommandText { get; set; }

        /// <summary>The parameters, bound by position</summary>
        public Parameters Parameters
        {
            get { return _parameters; }
        }

        /// <summary>Create a parameter</summary>
        public Parameter CreateParameter(string Name, DataTypeEnum Type, ParameterDirectionEnum Direction, int Size, object Value)
        {
            return new ParameterClass { Name = Name, Size = Size, Value = Value };
        }

        /// <summary>Run the command with the values of its parameters (or those given as an array)</summary>
        public Recordset Execute(out object RecordsAffected, ref object Parameters, int Options)
        {
            IList<object> values = Parameters as object[];
            if (values == null)
            {
                values = _parameters.List.ConvertAll(p => p.Value);
            }
            return ((ConnectionClass)ActiveConnection).Run(CommandText, values, out RecordsAffected);
        }
    }

    /// <summary>
    /// The parameters of a command
    /// </summary>
    public interface Parameters
    {
        /// <summary>Add a parameter</summary>
        void Append(object Object);
        /// <summary>A parameter by name or position</summary>
        Parameter this[object Index] { get; }
    }

    internal class ParametersClass : Parameters
    {
        internal readonly List<Parameter> List = new List<Parameter>();

        public void Append(object Object)
        {
            List.Add((Parameter)Object);
        }

        public Parameter this[object Index]
        {
            get
            {
                string name = Index as string;
                int index = (name == null) ? Convert.ToInt32(Index) : List.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (index < 0 || index >= List.Count)
                {
                    throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
                }
                return List[index];
            }
        }
    }

    /// <summary>
    /// A parameter of a command
    /// </summary>
    public interface Parameter
    {
        /// <summary>The name</summary>
        string Name { get; set; }
        /// <summary>The size</summary>
        int Size { get; set; }
        /// <summary>The value</summary>
        object Value { get; set; }
    }

    internal class ParameterClass : Parameter
    {
        public string Name { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
    }
}
