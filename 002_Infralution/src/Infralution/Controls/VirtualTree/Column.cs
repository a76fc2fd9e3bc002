using System.ComponentModel;
using System.Windows.Forms;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// A column of a VirtualTree: its caption, width, style, editor and the field the data source sorts on
    /// </summary>
    public class Column : Component
    {
        private string _name;
        private string _caption;
        private int _width = 100;
        private bool _visible = true;
        private string _accessibleDescription;
        private ColumnAutoSizePolicy _autoSizePolicy = ColumnAutoSizePolicy.Manual;
        private CellEditor _cellEditor;
        private Style _cellStyle = new Style();
        private bool _contextSensitive;
        private string _dataField;
        private bool _movable = true;
        private bool _pinned;

        /// <summary>
        /// The tree showing this column
        /// </summary>
        internal VirtualTree Tree;

        /// <summary>
        /// The column of the inner grid that shows this column
        /// </summary>
        internal DataGridViewColumn GridColumn;

        /// <summary>
        /// The name of the column (the key of its saved settings)
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The text of the column header
        /// </summary>
        [Localizable(true)]
        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                Changed();
            }
        }

        /// <summary>
        /// The width of the column in pixels
        /// </summary>
        [Localizable(true)]
        public int Width
        {
            get { return (GridColumn == null) ? _width : GridColumn.Width; }
            set
            {
                _width = value;
                Changed();
            }
        }

        /// <summary>
        /// Whether the column is shown
        /// </summary>
        [Localizable(true)]
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                Changed();
            }
        }

        /// <summary>
        /// Description of the column for accessibility aids
        /// </summary>
        public string AccessibleDescription
        {
            get { return _accessibleDescription; }
            set { _accessibleDescription = value; }
        }

        /// <summary>
        /// How the column adjusts its width to its content
        /// </summary>
        public ColumnAutoSizePolicy AutoSizePolicy
        {
            get { return _autoSizePolicy; }
            set
            {
                _autoSizePolicy = value;
                Changed();
            }
        }

        /// <summary>
        /// The editor for the cells of this column that have none of their own
        /// </summary>
        public CellEditor CellEditor
        {
            get { return _cellEditor; }
            set { _cellEditor = value; }
        }

        /// <summary>
        /// The style of the cells of this column
        /// </summary>
        public Style CellStyle
        {
            get { return _cellStyle; }
        }

        /// <summary>
        /// Whether the column is shown only when the focused row has a cell binding for it
        /// </summary>
        public bool ContextSensitive
        {
            get { return _contextSensitive; }
            set { _contextSensitive = value; }
        }

        /// <summary>
        /// The field that the data source sorts on when the user sorts by this column
        /// ("__MAIN__" or none: the rows are sorted by the text shown)
        /// </summary>
        public string DataField
        {
            get { return _dataField; }
            set { _dataField = value; }
        }

        /// <summary>
        /// Whether the user can move the column
        /// </summary>
        public bool Movable
        {
            get { return _movable; }
            set
            {
                _movable = value;
                Changed();
            }
        }

        /// <summary>
        /// Whether the column stays at the left when the tree scrolls sideways
        /// </summary>
        public bool Pinned
        {
            get { return _pinned; }
            set
            {
                _pinned = value;
                Changed();
            }
        }

        /// <summary>
        /// The width set by the program or the saved settings
        /// </summary>
        internal int DefinedWidth
        {
            get { return _width; }
        }

        /// <summary>
        /// Let the tree show a change
        /// </summary>
        private void Changed()
        {
            if (Tree != null) Tree.UpdateColumn(this);
        }
    }
}
