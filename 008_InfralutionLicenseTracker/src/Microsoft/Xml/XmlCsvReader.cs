/*
 * Streams comma separated text as a read-only sequence of XML nodes, so XML tools can read CSV
 * data through the XmlReader interface. Read drives a small state machine: each call advances
 * _state by one node, pulling a whole line into _row through ReadRow when a row starts and
 * stepping _fieldIndex across its fields. NodeType, LocalName, Value and Depth are all derived
 * from the current state and that index. TextReader, and FirstRowHasColumnNames if wanted, must be
 * set before the first Read, because the header is consumed on that call. Names are atomized in
 * one NameTable, and no attributes or namespaces are ever produced.
 */
namespace Microsoft.Xml
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// An XmlReader that presents comma separated values as XML: a root element holding one row
    /// element per line, each holding one element per field, named after the column.
    /// </summary>
    /// <remarks>
    /// With FirstRowHasColumnNames the first line supplies the column names (made valid XML names);
    /// otherwise the fields are named field1, field2, ...  Fields may be quoted with double quotes,
    /// and a quoted field may hold commas, doubled quotes and line breaks.
    /// </remarks>
    public class XmlCsvReader : XmlReader
    {
        /// <summary>
        /// Names of the outer element and the per-line element, atomized into the name table when
        /// they are returned.
        /// </summary>
        private const string RootName = "root";
        private const string RowName = "row";

        private TextReader _textReader;
        private bool _firstRowHasColumnNames;
        private XmlNameTable _nameTable = new NameTable();
        /// <summary>
        /// The current node; it starts at Initial and ends at Eof, and together with _row and
        /// _fieldIndex it is the reader's whole position.
        /// </summary>
        private State _state = State.Initial;
        /// <summary>
        /// Atomized names from the header line, or null without a header, in which case every field
        /// is named fieldN.
        /// </summary>
        private string[] _columnNames;
        /// <summary>
        /// Fields of the line being presented, or null once the text is exhausted.
        /// </summary>
        private List<string> _row;
        /// <summary>
        /// Zero-based index into _row of the field being presented.
        /// </summary>
        private int _fieldIndex;

        /// <summary>
        /// Creates a new reader - set TextReader before reading
        /// </summary>
        public XmlCsvReader()
        {
        }

        /// <summary>
        /// The reader supplying the comma separated text
        /// </summary>
        public TextReader TextReader
        {
            get { return _textReader; }
            set { _textReader = value; }
        }

        /// <summary>
        /// Whether the first line holds the names of the columns
        /// </summary>
        public bool FirstRowHasColumnNames
        {
            get { return _firstRowHasColumnNames; }
            set { _firstRowHasColumnNames = value; }
        }

        /// <summary>
        /// Reads the next line of fields, or returns null at the end of the text
        /// </summary>
        private List<string> ReadRow()
        {
            // Reads character by character so quoted fields can span line breaks; a row ends only
            // at an unquoted CR, LF or CRLF, or at the end of the text.
            int c = _textReader.Read();
            // skip blank lines
            while (c == '\r' || c == '\n')
            {
                c = _textReader.Read();
            }
            // The end of the text was reached before any field, so there are no more rows; blank
            // lines, including trailing ones, never produce empty rows.
            if (c < 0) return null;
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            while (c >= 0)
            {
                if (quoted)
                {
                    if (c == '"')
                    {
                        // A doubled quote inside quotes is an escaped quote. For example, the
                        // input a,"b,""c""" yields the two fields a and b,"c".
                        if (_textReader.Peek() == '"')
                        {
                            _textReader.Read();
                            field.Append('"');
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        field.Append((char)c);
                    }
                }
                else if (c == '"')
                {
                    // A quote opens quoting even in the middle of a field, and text after the
                    // closing quote is appended to the same field, so ab"c,d"e reads as the single
                    // field abc,de.
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    // Resetting Length reuses the builder for the next field.
                    field.Length = 0;
                }
                else if (c == '\r' || c == '\n')
                {
                    // Consumes the LF of a CRLF pair here, so the pair is taken as one line break.
                    if (c == '\r' && _textReader.Peek() == '\n') _textReader.Read();
                    break;
                }
                else
                {
                    field.Append((char)c);
                }
                c = _textReader.Read();
            }
            // The last field is always added, so a line ending in a comma gives a trailing empty
            // field and a line with no commas gives one field.
            fields.Add(field.ToString());
            return fields;
        }

        /// <summary>
        /// Return the element name of the given field
        /// </summary>
        private string GetColumnName(int index)
        {
            // Fields beyond the header's count fall back to generated names; with a two-name
            // header, a row's third field is named field3.
            if (_columnNames != null && index < _columnNames.Length)
            {
                return _columnNames[index];
            }
            return _nameTable.Add("field" + (index + 1));
        }

        /// <summary>
        /// Moves to the next node
        /// </summary>
        public override bool Read()
        {
            // Each call moves one node. For a header-less line x,,y the sequence after root is
            // row, field1, text x, end field1, field2, end field2, field3, text y, end field3, end
            // row, then the next row or the end of root.
            switch (_state)
            {
                case State.Initial:
                    // The header is consumed before the root element is reported, so it never
                    // appears as a row.
                    if (_firstRowHasColumnNames)
                    {
                        List<string> names = ReadRow();
                        if (names != null)
                        {
                            _columnNames = new string[names.Count];
                            for (int i = 0; i < names.Count; i++)
                            {
                                // Names are trimmed and encoded with XmlConvert.EncodeLocalName,
                                // so a header such as Order Date becomes Order_x0020_Date;
                                // duplicate names are kept as given.
                                _columnNames[i] = _nameTable.Add(XmlConvert.EncodeLocalName(names[i].Trim()));
                            }
                        }
                    }
                    // Empty text still yields the root element followed by its end, because
                    // ReadRow returns null on the next call.
                    _state = State.Root;
                    return true;
                case State.Root:
                case State.EndRow:
                    _row = ReadRow();
                    _state = (_row == null) ? State.EndRoot : State.Row;
                    _fieldIndex = 0;
                    return true;
                case State.Row:
                case State.EndField:
                    // Coming from EndField moves to the next field, while coming from Row starts
                    // at the index 0 set when the row was read.
                    if (_state == State.EndField) _fieldIndex++;
                    _state = (_fieldIndex < _row.Count) ? State.Field : State.EndRow;
                    return true;
                case State.Field:
                    // Empty fields produce no text node, so they read as an element with no
                    // content.
                    _state = (_row[_fieldIndex].Length > 0) ? State.FieldValue : State.EndField;
                    return true;
                case State.FieldValue:
                    _state = State.EndField;
                    return true;
                // Reached from both EndRoot and Eof, so every Read after the end keeps returning
                // false.
                default:
                    _state = State.Eof;
                    return false;
            }
        }

        /// <inheritdoc/>
        public override XmlNodeType NodeType
        {
            get
            {
                switch (_state)
                {
                    case State.Root:
                    case State.Row:
                    case State.Field:
                        return XmlNodeType.Element;
                    case State.FieldValue:
                        return XmlNodeType.Text;
                    case State.EndField:
                    case State.EndRow:
                    case State.EndRoot:
                        return XmlNodeType.EndElement;
                    default:
                        return XmlNodeType.None;
                }
            }
        }

        /// <inheritdoc/>
        public override string LocalName
        {
            get
            {
                switch (_state)
                {
                    case State.Root:
                    case State.EndRoot:
                        return _nameTable.Add(RootName);
                    case State.Row:
                    case State.EndRow:
                        return _nameTable.Add(RowName);
                    case State.Field:
                    case State.EndField:
                        return GetColumnName(_fieldIndex);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <inheritdoc/>
        public override string Value
        {
            // The field text has its enclosing quotes already removed and its doubled quotes
            // collapsed by ReadRow.
            get { return (_state == State.FieldValue) ? _row[_fieldIndex] : string.Empty; }
        }

        /// <inheritdoc/>
        public override int Depth
        {
            get
            {
                switch (_state)
                {
                    case State.Row:
                    case State.EndRow:
                        return 1;
                    case State.Field:
                    case State.EndField:
                        return 2;
                    case State.FieldValue:
                        return 3;
                    default:
                        return 0;
                }
            }
        }

        /// <inheritdoc/>
        public override ReadState ReadState
        {
            get
            {
                switch (_state)
                {
                    case State.Initial:
                        return ReadState.Initial;
                    case State.Eof:
                        // Close sets the text reader to null, which tells a closed reader apart
                        // from one that simply read to the end.
                        return (_textReader == null) ? ReadState.Closed : ReadState.EndOfFile;
                    default:
                        return ReadState.Interactive;
                }
            }
        }

        /// <inheritdoc/>
        public override bool EOF
        {
            get { return _state == State.Eof; }
        }

        /// <summary>
        /// Closes the reader and the text reader beneath it
        /// </summary>
        public override void Close()
        {
            // A second Close finds the reader null and only sets the state.
            if (_textReader != null)
            {
                _textReader.Close();
                _textReader = null;
            }
            _state = State.Eof;
        }

        /// <inheritdoc/>
        public override XmlNameTable NameTable
        {
            get { return _nameTable; }
        }

        /// <inheritdoc/>
        public override string NamespaceURI
        {
            get { return string.Empty; }
        }

        /// <inheritdoc/>
        public override string Prefix
        {
            get { return string.Empty; }
        }

        /// <inheritdoc/>
        public override string BaseURI
        {
            get { return string.Empty; }
        }

        /// <inheritdoc/>
        public override bool IsEmptyElement
        {
            // Always false, so even an empty field appears as a start element followed by an end
            // element.
            get { return false; }
        }

        /// <inheritdoc/>
        public override int AttributeCount
        {
            get { return 0; }
        }

        /// <inheritdoc/>
        public override string GetAttribute(int i)
        {
            // The reader never has attributes, so every index is out of range.
            throw new ArgumentOutOfRangeException("i");
        }

        /// <inheritdoc/>
        public override string GetAttribute(string name)
        {
            return null;
        }

        /// <inheritdoc/>
        public override string GetAttribute(string name, string namespaceURI)
        {
            return null;
        }

        /// <inheritdoc/>
        public override string LookupNamespace(string prefix)
        {
            return null;
        }

        /// <inheritdoc/>
        public override bool MoveToAttribute(string name)
        {
            return false;
        }

        /// <inheritdoc/>
        public override bool MoveToAttribute(string name, string ns)
        {
            return false;
        }

        /// <inheritdoc/>
        public override bool MoveToElement()
        {
            return false;
        }

        /// <inheritdoc/>
        public override bool MoveToFirstAttribute()
        {
            return false;
        }

        /// <inheritdoc/>
        public override bool MoveToNextAttribute()
        {
            return false;
        }

        /// <inheritdoc/>
        public override bool ReadAttributeValue()
        {
            return false;
        }

        /// <inheritdoc/>
        public override void ResolveEntity()
        {
            // No entity reference nodes are ever produced, so there is nothing to resolve.
            throw new InvalidOperationException();
        }
    }
}
