using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// A tree of rows with columns, whose items are read from a data source only when they are shown.
    /// </summary>
    /// <remarks>
    /// The root row shows the DataSource; the children of each row come from the GetChildren event, or
    /// else from the row's binding. The rows shown are the lines of an inner DataGridView in virtual mode.
    /// </remarks>
    public class VirtualTree : BorderedControl, ISupportInitialize
    {
        #region Private Fields

        private const int IndentWidth = 16;
        private const int GlyphSize = 9;
        private const string MainField = "__MAIN__";

        private TreeGrid _grid;
        private ColumnList _columns;
        private RowBindingList _rowBindings = new RowBindingList();
        private CellEditorList _editors = new CellEditorList();
        private RowList _selectedRows;
        private object _dataSource;
        private Row _rootRow;
        private List<Row> _visibleRows = new List<Row>();
        private Row _focusRow;
        private Column _mainColumn;
        private Column _sortColumn;
        private ListSortDirection _sortDirection = ListSortDirection.Ascending;
        private bool _maintainStateOnSort;
        private bool _showRootRow = true;
        private bool _autoFitColumns;
        private bool _enableDragSelect;
        private bool _enableRowHeaderDragSelect;
        private bool _expandOnDoubleClick = true;
        private SelectionMode _selectionMode = SelectionMode.MultiExtended;
        private Style _rowStyle = new Style();
        private Style _rowOddStyle = new Style();
        private ImageDrawMode _backgroundImageMode = ImageDrawMode.Tile;
        private bool _printBackgroundImage = true;
        private bool _initializing;
        private int _updating;
        private int _loading;
        private int _committing;
        private bool _reloadPending;
        private List<IBindingList> _boundLists = new List<IBindingList>();
        private Row _editRow;
        private Column _editColumn;
        private CellEditor _editor;
        private object _editOldValue;
        private Row _mouseDownFocus;
        private bool _glyphClicked;

        #endregion

        #region Events

        /// <summary>
        /// Raised to get the children of a row (else the row binding gives them)
        /// </summary>
        public event GetChildrenHandler GetChildren;

        /// <summary>
        /// Raised to get the parent of an item when a row is looked for (else the row binding gives it)
        /// </summary>
        public event GetParentHandler GetParent;

        /// <summary>
        /// Raised to get the row binding of an item (else the first matching RowBindings entry is used)
        /// </summary>
        public event GetBindingHandler GetBinding;

        /// <summary>
        /// Raised to get the data of a cell (else the row binding fills it in)
        /// </summary>
        public event GetCellDataHandler GetCellData;

        /// <summary>
        /// Raised when the user has edited a cell (else the row binding writes the value)
        /// </summary>
        public event SetCellValueHandler SetCellValue;

        /// <summary>
        /// Raised when the selected rows change
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised when the user double clicks a cell
        /// </summary>
        public event EventHandler CellDoubleClick;

        #endregion

        #region Construction

        /// <summary>
        /// Create a new tree
        /// </summary>
        public VirtualTree()
        {
            _columns = new ColumnList(this);
            _selectedRows = new RowList(this);
            _grid = new TreeGrid(this);
            _grid.CellPainting += OnCellPainting;
            _grid.CellMouseDown += OnCellMouseDown;
            _grid.CellClick += OnCellClick;
            _grid.CellDoubleClick += OnCellDoubleClick;
            _grid.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
            _grid.SelectionChanged += OnGridSelectionChanged;
            _grid.CurrentCellChanged += OnGridCurrentCellChanged;
            _grid.Scroll += OnGridScroll;
            Controls.Add(_grid);
        }

        /// <summary>
        /// Start the initialization by the designer code
        /// </summary>
        public void BeginInit()
        {
            _initializing = true;
        }

        /// <summary>
        /// End the initialization: show the columns and rows
        /// </summary>
        public void EndInit()
        {
            _initializing = false;
            UpdateColumns();
            UpdateGridSettings();
            RefreshGrid();
        }

        /// <summary>
        /// The context menu shows over the rows too
        /// </summary>
        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            _grid.ContextMenuStrip = ContextMenuStrip;
            base.OnContextMenuStripChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) UnbindLists();
            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The item of the root row; the rows below it are its children
        /// </summary>
        [DefaultValue(null)]
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                EndEdit(false);
                UnbindLists();
                _dataSource = value;
                _rootRow = (value == null) ? null : new Row(this, value, null, null);
                if (_rootRow != null)
                {
                    _rootRow.SetExpanded(true);
                    BindList(value as IList);
                }
                _focusRow = null;
                _selectedRows.Updating = true;
                _selectedRows.Clear();
                _selectedRows.Updating = false;
                RefreshGrid();
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// The item of the root row (the DataSource)
        /// </summary>
        public object RootItem
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// The columns of the tree
        /// </summary>
        public ColumnList Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// The row bindings, tried in order for each item
        /// </summary>
        public RowBindingList RowBindings
        {
            get { return _rowBindings; }
        }

        /// <summary>
        /// The cell editors used by the columns and cell bindings
        /// </summary>
        public CellEditorList Editors
        {
            get { return _editors; }
        }

        /// <summary>
        /// The column showing the indentation and expand buttons (default: the first column)
        /// </summary>
        public Column MainColumn
        {
            get { return _mainColumn ?? ((_columns.Count > 0) ? _columns[0] : null); }
            set
            {
                _mainColumn = value;
                _grid.Invalidate();
            }
        }

        /// <summary>
        /// The column the rows are sorted by (null = the order of the data source)
        /// </summary>
        public Column SortColumn
        {
            get { return _sortColumn; }
            set
            {
                _sortColumn = value;
                Sort();
            }
        }

        /// <summary>
        /// Whether a sort keeps the rows expanded and selected as they were
        /// </summary>
        public bool MaintainStateOnSort
        {
            get { return _maintainStateOnSort; }
            set { _maintainStateOnSort = value; }
        }

        /// <summary>
        /// Whether the root row is shown (else its children are the top rows)
        /// </summary>
        public bool ShowRootRow
        {
            get { return _showRootRow; }
            set
            {
                _showRootRow = value;
                RefreshGrid();
            }
        }

        /// <summary>
        /// Whether the row headers are shown
        /// </summary>
        public bool ShowRowHeaders
        {
            get { return _grid.RowHeadersVisible; }
            set { _grid.RowHeadersVisible = value; }
        }

        /// <summary>
        /// Whether the column headers are shown
        /// </summary>
        public bool ShowColumnHeaders
        {
            get { return _grid.ColumnHeadersVisible; }
            set { _grid.ColumnHeadersVisible = value; }
        }

        /// <summary>
        /// Whether the columns share the width of the tree between them
        /// </summary>
        public bool AutoFitColumns
        {
            get { return _autoFitColumns; }
            set
            {
                _autoFitColumns = value;
                UpdateColumns();
            }
        }

        /// <summary>
        /// Whether rows are selected by dragging the mouse over the cells
        /// </summary>
        public bool EnableDragSelect
        {
            get { return _enableDragSelect; }
            set { _enableDragSelect = value; }
        }

        /// <summary>
        /// Whether rows are selected by dragging the mouse over the row headers
        /// </summary>
        public bool EnableRowHeaderDragSelect
        {
            get { return _enableRowHeaderDragSelect; }
            set { _enableRowHeaderDragSelect = value; }
        }

        /// <summary>
        /// Whether a double click expands or collapses the row
        /// </summary>
        public bool ExpandOnDoubleClick
        {
            get { return _expandOnDoubleClick; }
            set { _expandOnDoubleClick = value; }
        }

        /// <summary>
        /// Whether one or several rows can be selected
        /// </summary>
        public SelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                _selectionMode = value;
                UpdateGridSettings();
            }
        }

        /// <summary>
        /// The style of all rows
        /// </summary>
        public Style RowStyle
        {
            get { return _rowStyle; }
        }

        /// <summary>
        /// The style of every second row, over RowStyle
        /// </summary>
        public Style RowOddStyle
        {
            get { return _rowOddStyle; }
        }

        /// <summary>
        /// The height of the rows in pixels
        /// </summary>
        public int RowHeight
        {
            get { return _grid.RowTemplate.Height; }
            set
            {
                _grid.RowTemplate.Height = value;
                _updating++;
                _grid.RowCount = 0;
                _updating--;
                RefreshGrid();
            }
        }

        /// <summary>
        /// The image drawn behind the rows
        /// </summary>
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set
            {
                base.BackgroundImage = value;
                _grid.Invalidate();
            }
        }

        /// <summary>
        /// How the background image is drawn
        /// </summary>
        public ImageDrawMode BackgroundImageMode
        {
            get { return _backgroundImageMode; }
            set
            {
                _backgroundImageMode = value;
                _grid.Invalidate();
            }
        }

        /// <summary>
        /// Whether a VirtualTreePrintDocument prints the background image
        /// </summary>
        public bool PrintBackgroundImage
        {
            get { return _printBackgroundImage; }
            set { _printBackgroundImage = value; }
        }

        /// <summary>
        /// The item of the focused row; setting it finds the row of an equal item, expands its
        /// parents and selects it
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedItem
        {
            get
            {
                if (_focusRow != null) return _focusRow.Item;
                return (_selectedRows.Count > 0) ? _selectedRows[0].Item : null;
            }
            set
            {
                SelectRow(FindRow(value));
            }
        }

        /// <summary>
        /// A copy of the list of the items of the selected rows
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList SelectedItems
        {
            get
            {
                ArrayList items = new ArrayList();
                foreach (Row row in _selectedRows)
                {
                    items.Add(row.Item);
                }
                return items;
            }
        }

        /// <summary>
        /// The selected rows; changing the list changes the selection
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RowList SelectedRows
        {
            get { return _selectedRows; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Select every row shown
        /// </summary>
        public void SelectAllRows()
        {
            if (_selectionMode == SelectionMode.One) return;
            _selectedRows.Updating = true;
            _selectedRows.Clear();
            foreach (Row row in _visibleRows)
            {
                _selectedRows.Add(row);
            }
            _selectedRows.Updating = false;
            ShowSelection();
            OnSelectionChanged();
        }

        /// <summary>
        /// Return the row of the item equal to the given one, reading the children of its parents
        /// as needed (null if the item has no row)
        /// </summary>
        public Row FindRow(object item)
        {
            if (item == null || _rootRow == null) return null;
            Row row = FindLoadedRow(_rootRow, item);
            if (row != null) return row;
            object parent = GetParentItem(item);
            if (parent == null) return null;
            Row parentRow = SameItem(parent, _rootRow.Item) ? _rootRow : FindRow(parent);
            if (parentRow == null) return null;
            foreach (Row child in parentRow.Children)
            {
                if (SameItem(item, child.Item)) return child;
            }
            return null;
        }

        /// <summary>
        /// Show the rows again; with refresh, read the children of every row again first, keeping
        /// the rows of equal items expanded and selected
        /// </summary>
        public void UpdateRows(bool refresh)
        {
            if (refresh)
            {
                Reload(true);
            }
            else
            {
                RefreshGrid();
            }
        }

        /// <summary>
        /// Return the binding for the row: from the GetBinding event, else the default one
        /// </summary>
        public RowBinding GetBindingForRow(Row row)
        {
            if (GetBinding != null)
            {
                GetBindingEventArgs e = new GetBindingEventArgs(row.Item, row);
                GetBinding(this, e);
                if (e.RowBinding != null) return e.RowBinding;
            }
            return GetRowBinding(row);
        }

        /// <summary>
        /// Return the binding for an item that may have no row: from the GetBinding event, else
        /// the default one (null if none matches)
        /// </summary>
        public RowBinding GetBindingForItem(object item)
        {
            if (GetBinding != null)
            {
                GetBindingEventArgs e = new GetBindingEventArgs(item, null);
                GetBinding(this, e);
                if (e.RowBinding != null) return e.RowBinding;
            }
            return DefaultBinding(item, null);
        }

        /// <summary>
        /// Return the default binding for the row: the first of RowBindings matching its item
        /// </summary>
        public RowBinding GetRowBinding(Row row)
        {
            return DefaultBinding(row.Item, row.List);
        }

        /// <summary>
        /// Write the column widths, order and visibility, the sort and the row height as an element
        /// </summary>
        public void WriteXml(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);
            if (_sortColumn != null)
            {
                writer.WriteAttributeString("sortColumn", _sortColumn.Name);
                writer.WriteAttributeString("sortDirection", _sortDirection.ToString());
            }
            writer.WriteAttributeString("rowHeight", XmlConvert.ToString(RowHeight));
            foreach (Column column in _columns)
            {
                writer.WriteStartElement("Column");
                writer.WriteAttributeString("name", column.Name);
                writer.WriteAttributeString("width", XmlConvert.ToString(column.Width));
                writer.WriteAttributeString("visible", XmlConvert.ToString(column.Visible));
                if (column.GridColumn != null)
                {
                    writer.WriteAttributeString("displayIndex", XmlConvert.ToString(column.GridColumn.DisplayIndex));
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Read the settings written by WriteXml from the element the reader is on, and move past it
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            string rowHeight = reader.GetAttribute("rowHeight");
            Column sortColumn = FindColumn(reader.GetAttribute("sortColumn"));
            string sortDirection = reader.GetAttribute("sortDirection");
            SortedList<int, Column> order = new SortedList<int, Column>();
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!empty)
            {
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    Column column = FindColumn(reader.GetAttribute("name"));
                    if (reader.Name == "Column" && column != null)
                    {
                        string width = reader.GetAttribute("width");
                        string visible = reader.GetAttribute("visible");
                        string displayIndex = reader.GetAttribute("displayIndex");
                        if (width != null) column.Width = XmlConvert.ToInt32(width);
                        if (visible != null) column.Visible = XmlConvert.ToBoolean(visible);
                        if (displayIndex != null) order[XmlConvert.ToInt32(displayIndex)] = column;
                    }
                    reader.Skip();
                }
                reader.ReadEndElement();
            }
            foreach (KeyValuePair<int, Column> entry in order)
            {
                if (entry.Value.GridColumn != null && entry.Key < _grid.Columns.Count)
                {
                    entry.Value.GridColumn.DisplayIndex = entry.Key;
                }
            }
            if (rowHeight != null) RowHeight = XmlConvert.ToInt32(rowHeight);
            if (sortColumn != null)
            {
                _sortDirection = (sortDirection == ListSortDirection.Descending.ToString()) 
                    ? ListSortDirection.Descending : ListSortDirection.Ascending;
                SortColumn = sortColumn;
            }
        }

        #endregion

        #region Rows and Bindings

        /// <summary>
        /// Return the column with the given name (null if none)
        /// </summary>
        private Column FindColumn(string name)
        {
            foreach (Column column in _columns)
            {
                if (name != null && column.Name == name) return column;
            }
            return null;
        }

        /// <summary>
        /// Select and focus the row alone (none when null), expanding its parents and scrolling to it
        /// </summary>
        private void SelectRow(Row row)
        {
            if (row != null)
            {
                for (Row parent = row.ParentRow; parent != null; parent = parent.ParentRow)
                {
                    parent.SetExpanded(true);
                }
            }
            _focusRow = row;
            _selectedRows.Updating = true;
            _selectedRows.Clear();
            if (row != null) _selectedRows.Add(row);
            _selectedRows.Updating = false;
            RefreshGrid();
            int index = _visibleRows.IndexOf(row);
            if (index >= 0 && _grid.IsHandleCreated && !_grid.Rows[index].Displayed)
            {
                _updating++;
                _grid.FirstDisplayedScrollingRowIndex = index;
                _updating--;
            }
            OnSelectionChanged();
        }

        /// <summary>
        /// Whether two items are equal; an item that can no longer be read (a deleted record) equals none
        /// </summary>
        private static bool SameItem(object x, object y)
        {
            try
            {
                return x != null && x.Equals(y);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether the list holds an item equal to the given one
        /// </summary>
        private static bool Contains(List<object> items, object item)
        {
            foreach (object x in items)
            {
                if (SameItem(x, item)) return true;
            }
            return false;
        }

        /// <summary>
        /// Return the first row binding that matches the item
        /// </summary>
        private RowBinding DefaultBinding(object item, IList list)
        {
            foreach (RowBinding binding in _rowBindings)
            {
                if (binding.Matches(item, list)) return binding;
            }
            return null;
        }

        /// <summary>
        /// Return the child policy of the row's binding
        /// </summary>
        internal RowChildPolicy GetChildPolicy(Row row)
        {
            RowBinding binding = GetBindingForRow(row);
            return (binding == null) ? RowChildPolicy.Normal : binding.ChildPolicy;
        }

        /// <summary>
        /// Return the child items of a row: from the GetChildren event, else from its binding
        /// </summary>
        internal IList GetChildList(Row row)
        {
            IList list = null;
            _loading++;
            try
            {
                if (GetChildren != null)
                {
                    GetChildrenEventArgs e = new GetChildrenEventArgs(row);
                    GetChildren(this, e);
                    list = e.Children;
                }
                else
                {
                    RowBinding binding = GetBindingForRow(row);
                    if (binding != null) list = binding.GetChildList(row);
                }
            }
            finally
            {
                _loading--;
            }
            BindList(list);
            return list;
        }

        /// <summary>
        /// Return the parent item of an item: from the GetParent event, else from its binding
        /// </summary>
        private object GetParentItem(object item)
        {
            if (GetParent != null)
            {
                GetParentEventArgs e = new GetParentEventArgs(item);
                GetParent(this, e);
                return e.Parent;
            }
            RowBinding binding = GetBindingForItem(item);
            return (binding == null) ? null : binding.GetParentItem(item);
        }

        /// <summary>
        /// Return the row of an equal item among the rows whose children have been read
        /// </summary>
        private Row FindLoadedRow(Row row, object item)
        {
            if (SameItem(item, row.Item)) return row;
            if (row.ChildrenLoaded)
            {
                foreach (Row child in row.Children)
                {
                    Row found = FindLoadedRow(child, item);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Create the rows for the items of a child list, in the order of the sort column
        /// </summary>
        internal List<Row> CreateChildRows(Row parent, IList list)
        {
            List<Row> rows = new List<Row>();
            if (list == null) return rows;
            string field = (_sortColumn == null) ? null : _sortColumn.DataField;
            IBindingList bindingList = list as IBindingList;
            PropertyDescriptor property = null;
            if (bindingList != null && bindingList.SupportsSorting && !string.IsNullOrEmpty(field) && field != MainField)
            {
                property = FindProperty(list, field);
            }
            if (property != null)
            {
                // the data source sorts on the column's field
                if (!bindingList.IsSorted || bindingList.SortProperty == null || 
                    bindingList.SortProperty.Name != property.Name || bindingList.SortDirection != _sortDirection)
                {
                    _loading++;
                    try
                    {
                        bindingList.ApplySort(property, _sortDirection);
                    }
                    finally
                    {
                        _loading--;
                    }
                }
            }
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                rows.Add(new Row(this, list[i], parent, list));
            }
            if (property == null && _sortColumn != null)
            {
                SortRows(rows);
            }
            return rows;
        }

        /// <summary>
        /// Return the property of the list's items with the given name (null if none)
        /// </summary>
        private static PropertyDescriptor FindProperty(IList list, string name)
        {
            ITypedList typedList = list as ITypedList;
            PropertyDescriptorCollection properties = null;
            if (typedList != null)
            {
                properties = typedList.GetItemProperties(null);
            }
            else if (list.Count > 0 && list[0] != null)
            {
                properties = TypeDescriptor.GetProperties(list[0]);
            }
            return (properties == null) ? null : properties.Find(name, true);
        }

        /// <summary>
        /// Sort rows by the values shown in the sort column
        /// </summary>
        private void SortRows(List<Row> rows)
        {
            Column column = _sortColumn;
            List<KeyValuePair<object, Row>> keys = new List<KeyValuePair<object, Row>>();
            foreach (Row row in rows)
            {
                CellData data = GetCellDataSafe(row, column);
                keys.Add(new KeyValuePair<object, Row>(data.Value is DBNull ? null : data.Value, row));
            }
            int sign = (_sortDirection == ListSortDirection.Ascending) ? 1 : -1;
            Comparison<KeyValuePair<object, Row>> compare = delegate(KeyValuePair<object, Row> x, KeyValuePair<object, Row> y)
            {
                if (x.Key == null || y.Key == null) return sign * ((x.Key == null ? 0 : 1) - (y.Key == null ? 0 : 1));
                if (x.Key.GetType() == y.Key.GetType() && x.Key is IComparable) return sign * ((IComparable)x.Key).CompareTo(y.Key);
                return sign * string.Compare(x.Key.ToString(), y.Key.ToString(), StringComparison.CurrentCultureIgnoreCase);
            };
            // a stable sort: equal values keep the order of the data source
            List<KeyValuePair<object, Row>> sorted = new List<KeyValuePair<object, Row>>();
            foreach (KeyValuePair<object, Row> key in keys)
            {
                int index = sorted.Count;
                while (index > 0 && compare(sorted[index - 1], key) > 0) index--;
                sorted.Insert(index, key);
            }
            rows.Clear();
            foreach (KeyValuePair<object, Row> key in sorted)
            {
                rows.Add(key.Value);
            }
        }

        /// <summary>
        /// Listen to the changes of a list shown by the tree
        /// </summary>
        private void BindList(IList list)
        {
            IBindingList bindingList = list as IBindingList;
            if (bindingList != null && !_boundLists.Contains(bindingList))
            {
                bindingList.ListChanged += OnListChanged;
                _boundLists.Add(bindingList);
            }
        }

        /// <summary>
        /// Stop listening to the lists shown
        /// </summary>
        private void UnbindLists()
        {
            foreach (IBindingList list in _boundLists)
            {
                list.ListChanged -= OnListChanged;
            }
            _boundLists.Clear();
        }

        /// <summary>
        /// A list shown has changed: read the rows again. Once the tree is shown, this waits for
        /// the message loop, so that lists refreshed together give one reload.
        /// </summary>
        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (_loading > 0) return;
            if (_committing == 0 && !IsHandleCreated)
            {
                Reload(true);
            }
            else if (!_reloadPending)
            {
                _reloadPending = true;
                if (IsHandleCreated) BeginInvoke(new MethodInvoker(ReloadPending));
            }
        }

        /// <summary>
        /// Read the rows again if a list changed since the last reload
        /// </summary>
        private void ReloadPending()
        {
            if (_reloadPending) Reload(true);
        }

        /// <summary>
        /// Read all rows again from the data source
        /// </summary>
        /// <param name="keepExpanded">keep the rows of the items expanded before expanded</param>
        private void Reload(bool keepExpanded)
        {
            _reloadPending = false;
            if (_rootRow == null) return;
            EndEdit(false);
            List<object> expanded = new List<object>();
            if (keepExpanded) CollectExpanded(_rootRow, expanded);
            List<object> selected = new List<object>(SelectedItems.Count);
            foreach (Row row in _selectedRows)
            {
                selected.Add(row.Item);
            }
            object focus = (_focusRow == null) ? null : _focusRow.Item;
            UnbindLists();
            BindList(_dataSource as IList);
            _rootRow = new Row(this, _dataSource, null, null);
            _rootRow.SetExpanded(true);
            foreach (Row row in _rootRow.Children)
            {
                Expand(row, expanded);
            }
            _focusRow = null;
            _selectedRows.Updating = true;
            _selectedRows.Clear();
            foreach (Row row in BuildVisibleRows())
            {
                if (Contains(selected, row.Item)) _selectedRows.Add(row);
                if (SameItem(focus, row.Item)) _focusRow = row;
            }
            _selectedRows.Updating = false;
            RefreshGrid();
            if (_selectedRows.Count != selected.Count) OnSelectionChanged();
        }

        /// <summary>
        /// Collect the items of the expanded rows
        /// </summary>
        private static void CollectExpanded(Row row, List<object> items)
        {
            if (!row.ChildrenLoaded) return;
            foreach (Row child in row.Children)
            {
                if (child.Expanded) items.Add(child.Item);
                CollectExpanded(child, items);
            }
        }

        /// <summary>
        /// Expand the row, and its children, where their items are in the list
        /// </summary>
        private static void Expand(Row row, List<object> items)
        {
            if (!Contains(items, row.Item)) return;
            row.SetExpanded(true);
            foreach (Row child in row.Children)
            {
                Expand(child, items);
            }
        }

        /// <summary>
        /// Sort the rows by the sort column
        /// </summary>
        private void Sort()
        {
            foreach (Column column in _columns)
            {
                if (column.GridColumn != null)
                {
                    column.GridColumn.HeaderCell.SortGlyphDirection = (column != _sortColumn) ? SortOrder.None :
                        (_sortDirection == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
                }
            }
            if (!_initializing) Reload(_maintainStateOnSort);
        }

        /// <summary>
        /// A row was expanded or collapsed
        /// </summary>
        internal void OnExpandedChanged(Row row)
        {
            EndEdit(true);
            // SelectedRows keeps the rows hidden now: the caller may be going through it
            if (!row.Expanded && _focusRow != null && IsDescendant(_focusRow, row)) _focusRow = row;
            RefreshGrid();
        }

        /// <summary>
        /// Whether row is below parent
        /// </summary>
        private static bool IsDescendant(Row row, Row parent)
        {
            for (Row r = row.ParentRow; r != null; r = r.ParentRow)
            {
                if (r == parent) return true;
            }
            return false;
        }

        /// <summary>
        /// Return the rows shown, in order
        /// </summary>
        private List<Row> BuildVisibleRows()
        {
            List<Row> rows = new List<Row>();
            if (_rootRow != null)
            {
                if (_showRootRow)
                {
                    AddVisibleRows(_rootRow, rows);
                }
                else
                {
                    foreach (Row child in _rootRow.Children)
                    {
                        AddVisibleRows(child, rows);
                    }
                }
            }
            return rows;
        }

        private static void AddVisibleRows(Row row, List<Row> rows)
        {
            rows.Add(row);
            if (row.Expanded)
            {
                foreach (Row child in row.Children)
                {
                    AddVisibleRows(child, rows);
                }
            }
        }

        /// <summary>
        /// The rows shown, in order
        /// </summary>
        internal List<Row> VisibleRows
        {
            get { return _visibleRows; }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Build the columns of the grid from Columns
        /// </summary>
        internal void UpdateColumns()
        {
            if (_initializing) return;
            _updating++;
            _grid.Columns.Clear();
            foreach (Column column in _columns)
            {
                DataGridViewTextBoxColumn gridColumn = new DataGridViewTextBoxColumn();
                gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                gridColumn.Tag = column;
                column.Tree = this;
                column.GridColumn = null;
                _grid.Columns.Add(gridColumn);
                column.GridColumn = gridColumn;
                UpdateColumn(column);
            }
            _updating--;
            Sort();
        }

        /// <summary>
        /// Show the properties of a column in its grid column
        /// </summary>
        internal void UpdateColumn(Column column)
        {
            DataGridViewColumn gridColumn = column.GridColumn;
            if (gridColumn == null) return;
            gridColumn.HeaderText = column.Caption ?? column.Name;
            gridColumn.Visible = column.Visible;
            gridColumn.Frozen = column.Pinned;
            bool fill = _autoFitColumns || column.AutoSizePolicy == ColumnAutoSizePolicy.FillBlank;
            gridColumn.AutoSizeMode = fill ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
            if (!fill) gridColumn.Width = Math.Max(column.DefinedWidth, gridColumn.MinimumWidth);
        }

        /// <summary>
        /// Show the selection mode in the grid
        /// </summary>
        private void UpdateGridSettings()
        {
            _grid.MultiSelect = (_selectionMode != SelectionMode.One);
        }

        /// <summary>
        /// Show the rows again, with the selection
        /// </summary>
        private void RefreshGrid()
        {
            if (_initializing) return;
            EndEdit(true);
            _visibleRows = BuildVisibleRows();
            _updating++;
            try
            {
                if (_grid.RowCount != _visibleRows.Count)
                {
                    if (_visibleRows.Count < _grid.RowCount) _grid.RowCount = 0;
                    _grid.RowCount = _visibleRows.Count;
                }
                ShowSelection();
            }
            finally
            {
                _updating--;
            }
            ShowContextColumns();
            AutoSizeColumns();
            _grid.Invalidate();
        }

        /// <summary>
        /// Show the context sensitive columns that the binding of the focused row (else of the
        /// first row) has a cell binding for, and hide the others
        /// </summary>
        private void ShowContextColumns()
        {
            Row row = _focusRow ?? ((_visibleRows.Count > 0) ? _visibleRows[0] : null);
            RowBinding binding = (row == null) ? null : GetBindingForRow(row);
            _updating++;
            try
            {
                foreach (Column column in _columns)
                {
                    DataGridViewColumn gridColumn = column.GridColumn;
                    if (gridColumn == null || !column.ContextSensitive) continue;
                    bool visible = column.Visible && (binding == null || binding.FindCellBinding(column) != null);
                    if (!visible && _grid.CurrentCell != null && _grid.CurrentCell.ColumnIndex == gridColumn.Index)
                    {
                        int first = FirstVisibleColumn();
                        if (first >= 0 && first != gridColumn.Index) _grid.CurrentCell = _grid.Rows[_grid.CurrentCell.RowIndex].Cells[first];
                    }
                    if (gridColumn.Visible != visible) gridColumn.Visible = visible;
                }
            }
            finally
            {
                _updating--;
            }
        }

        /// <summary>
        /// SelectedRows was changed from outside: the focus stays only on a selected row
        /// </summary>
        internal void OnSelectedRowsChanged()
        {
            if (!_selectedRows.Contains(_focusRow)) _focusRow = null;
            ShowSelection();
            OnSelectionChanged();
        }

        /// <summary>
        /// Show SelectedRows and the focused row in the grid
        /// </summary>
        internal void ShowSelection()
        {
            _updating++;
            try
            {
                int focus = _visibleRows.IndexOf(_focusRow);
                if (focus >= 0 && _grid.ColumnCount > 0)
                {
                    int column = (_grid.CurrentCell != null && _grid.Columns[_grid.CurrentCell.ColumnIndex].Visible) 
                        ? _grid.CurrentCell.ColumnIndex : FirstVisibleColumn();
                    if (column >= 0) _grid.CurrentCell = _grid.Rows[focus].Cells[column];
                }
                else
                {
                    _grid.CurrentCell = null;
                }
                _grid.ClearSelection();
                foreach (Row row in _selectedRows)
                {
                    int index = _visibleRows.IndexOf(row);
                    if (index >= 0) _grid.Rows[index].Selected = true;
                }
            }
            finally
            {
                _updating--;
            }
        }

        private int FirstVisibleColumn()
        {
            DataGridViewColumn column = _grid.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
            return (column == null) ? -1 : column.Index;
        }

        /// <summary>
        /// Widen the columns whose policy makes them fit the rows shown
        /// </summary>
        private void AutoSizeColumns()
        {
            if (_visibleRows.Count == 0) return;
            int first = Math.Max(0, _grid.FirstDisplayedScrollingRowIndex);
            int last = Math.Min(_visibleRows.Count, first + _grid.DisplayedRowCount(true) + 1);
            foreach (Column column in _columns)
            {
                ColumnAutoSizePolicy policy = column.AutoSizePolicy;
                if (column.GridColumn == null || policy == ColumnAutoSizePolicy.Manual || 
                    policy == ColumnAutoSizePolicy.FillBlank || _autoFitColumns) continue;
                int width = 0;
                for (int i = first; i < last; i++)
                {
                    Row row = _visibleRows[i];
                    Size size = TextRenderer.MeasureText(GetCellText(GetCellDataSafe(row, column)), _grid.Font);
                    width = Math.Max(width, size.Width + 8 + ((column == MainColumn) ? TextIndent(row) : 0));
                }
                if (policy == ColumnAutoSizePolicy.AgressiveUpto)
                {
                    width = Math.Min(width, Math.Max(column.GridColumn.Width, _grid.ClientSize.Width / 2));
                }
                if (width > column.GridColumn.Width) column.GridColumn.Width = width;
            }
        }

        private void OnGridScroll(object sender, ScrollEventArgs e)
        {
            EndEdit(true);
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll) AutoSizeColumns();
        }

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (_updating > 0) return;
            _selectedRows.Updating = true;
            _selectedRows.Clear();
            for (int i = 0; i < _visibleRows.Count && i < _grid.RowCount; i++)
            {
                if (_grid.Rows.GetRowState(i).HasFlag(DataGridViewElementStates.Selected)) _selectedRows.Add(_visibleRows[i]);
            }
            _selectedRows.Updating = false;
            OnSelectionChanged();
        }

        private void OnGridCurrentCellChanged(object sender, EventArgs e)
        {
            if (_updating > 0) return;
            EndEdit(true);
            DataGridViewCell cell = _grid.CurrentCell;
            _focusRow = (cell != null && cell.RowIndex < _visibleRows.Count) ? _visibleRows[cell.RowIndex] : null;
            ShowContextColumns();
        }

        /// <summary>
        /// Raise SelectionChanged
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
        }

        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            Column column = _grid.Columns[e.ColumnIndex].Tag as Column;
            if (column == null) return;
            _sortDirection = (column == _sortColumn && _sortDirection == ListSortDirection.Ascending)
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            SortColumn = column;
        }

        /// <summary>
        /// Return the row and column of a cell of the grid (false outside the rows)
        /// </summary>
        private bool GetCell(int rowIndex, int columnIndex, out Row row, out Column column)
        {
            row = (rowIndex >= 0 && rowIndex < _visibleRows.Count) ? _visibleRows[rowIndex] : null;
            column = (columnIndex >= 0) ? _grid.Columns[columnIndex].Tag as Column : null;
            return row != null && column != null;
        }

        private void OnCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            Row row;
            Column column;
            _glyphClicked = false;
            if (!GetCell(e.RowIndex, e.ColumnIndex, out row, out column)) return;
            EndEdit(true);
            if (e.Button == MouseButtons.Right && !_selectedRows.Contains(row))
            {
                // the context menu acts on the row clicked
                SelectRow(row);
            }
            if (e.Button == MouseButtons.Left && column == MainColumn && row.HasChildren)
            {
                int glyph = GlyphLeft(row);
                if (e.X >= glyph - 2 && e.X < glyph + GlyphSize + 2)
                {
                    row.Expanded = !row.Expanded;
                    _mouseDownFocus = null;
                    _glyphClicked = true;
                }
            }
        }

        /// <summary>
        /// Note the focused row before a click moves it: a click on the focused row edits the cell
        /// </summary>
        internal void OnGridMouseDown()
        {
            _mouseDownFocus = _focusRow;
        }

        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            Row row;
            Column column;
            if (!GetCell(e.RowIndex, e.ColumnIndex, out row, out column)) return;
            CellData data = GetCellDataSafe(row, column);
            CellEditor editor = data.Editor;
            if (editor == null || editor.Control == null) return;
            if (editor.Control is CheckBox && editor.DisplayMode != CellEditorDisplayMode.OnEdit)
            {
                // a check box shown in every cell toggles with one click
                object value = data.HasEditValue ? data.EditValue : data.Value;
                bool isChecked = value is bool && (bool)value;
                CommitValue(row, column, value, !isChecked);
            }
            else if (row == _mouseDownFocus)
            {
                BeginEdit(row, column);
            }
        }

        private void OnCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _visibleRows.Count || _glyphClicked) return;
            Row row = _visibleRows[e.RowIndex];
            if (_expandOnDoubleClick && row.HasChildren) row.Expanded = !row.Expanded;
            if (CellDoubleClick != null) CellDoubleClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handle the keys that expand (Right, +), collapse (Left, -) and edit (F2) the focused row
        /// </summary>
        internal bool ProcessGridKey(Keys keyData)
        {
            if (_editor != null)
            {
                if (keyData != Keys.Enter && keyData != Keys.Escape) return false;
                EndEdit(keyData == Keys.Enter);
                return true;
            }
            Row row = _focusRow;
            if (row == null) return false;
            switch (keyData)
            {
                case Keys.Right:
                case Keys.Add:
                    if (!row.HasChildren || row.Expanded) return false;
                    row.Expanded = true;
                    return true;
                case Keys.Left:
                case Keys.Subtract:
                    if (!row.Expanded || !row.HasChildren) return false;
                    row.Expanded = false;
                    return true;
                case Keys.F2:
                    if (_grid.CurrentCell == null) return false;
                    BeginEdit(row, _grid.Columns[_grid.CurrentCell.ColumnIndex].Tag as Column);
                    return true;
            }
            return false;
        }

        #endregion

        #region Cells and Painting

        /// <summary>
        /// Return the data of a cell: from the GetCellData event, else from the row binding.
        /// An item that can no longer be read (a deleted record) gives a blank cell.
        /// </summary>
        internal CellData GetCellDataSafe(Row row, Column column)
        {
            CellData data = new CellData();
            try
            {
                if (GetCellData != null)
                {
                    GetCellData(this, new GetCellDataEventArgs(row, column, data));
                }
                else
                {
                    RowBinding binding = GetBindingForRow(row);
                    if (binding != null) binding.GetCellData(row, column, data);
                }
            }
            catch (Exception)
            {
                data = new CellData();
            }
            return data;
        }

        /// <summary>
        /// Return the text shown for cell data
        /// </summary>
        internal static string GetCellText(CellData data)
        {
            object value = data.Value;
            if (value == null || value is DBNull) return "";
            IFormattable formattable = value as IFormattable;
            if (data.Format != null && formattable != null) return formattable.ToString(data.Format, null);
            return value.ToString();
        }

        /// <summary>
        /// The indentation of the text of the main column for the row
        /// </summary>
        internal int TextIndent(Row row)
        {
            int level = row.Level - (_showRootRow ? 0 : 1);
            return level * IndentWidth + IndentWidth + 4;
        }

        /// <summary>
        /// The left of the expand button of the row, from the left of the cell
        /// </summary>
        private int GlyphLeft(Row row)
        {
            return TextIndent(row) - IndentWidth - 4 + (IndentWidth - GlyphSize) / 2;
        }

        /// <summary>
        /// Draw the content of a cell: indentation and expand button, check box or text (printed
        /// text as VirtualTreePrintDocument.DrawText draws it)
        /// </summary>
        internal void DrawCellContent(Graphics graphics, Rectangle bounds, Row row, Column column, Font font, Color foreColor, bool print)
        {
            Rectangle textBounds = bounds;
            if (column == MainColumn)
            {
                if (row.HasChildren)
                {
                    Rectangle glyph = new Rectangle(bounds.X + GlyphLeft(row), bounds.Y + (bounds.Height - GlyphSize) / 2, GlyphSize - 1, GlyphSize - 1);
                    graphics.FillRectangle(Brushes.White, glyph);
                    graphics.DrawRectangle(Pens.Gray, glyph);
                    int middle = glyph.Y + glyph.Height / 2;
                    graphics.DrawLine(Pens.Black, glyph.X + 2, middle, glyph.Right - 2, middle);
                    if (!row.Expanded)
                    {
                        int centre = glyph.X + glyph.Width / 2;
                        graphics.DrawLine(Pens.Black, centre, glyph.Y + 2, centre, glyph.Bottom - 2);
                    }
                }
                int indent = Math.Min(TextIndent(row), bounds.Width);
                textBounds = new Rectangle(bounds.X + indent, bounds.Y, bounds.Width - indent, bounds.Height);
            }
            if (row == _editRow && column == _editColumn) return;
            CellData data = GetCellDataSafe(row, column);
            Style style = (data.Style != null && data.Style.HasHorzAlignment) ? data.Style : column.CellStyle;
            CellEditor editor = data.Editor;
            if (editor != null && editor.Control is CheckBox && editor.DisplayMode != CellEditorDisplayMode.OnEdit)
            {
                object value = data.HasEditValue ? data.EditValue : data.Value;
                Rectangle box = new Rectangle(0, 0, 13, 13);
                box.X = textBounds.X + (textBounds.Width - box.Width) / 2;
                box.Y = textBounds.Y + (textBounds.Height - box.Height) / 2;
                ControlPaint.DrawCheckBox(graphics, box, (value is bool && (bool)value) ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
                return;
            }
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | 
                (style.WordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            if (style.HorzAlignment == StringAlignment.Center) flags |= TextFormatFlags.HorizontalCenter;
            if (style.HorzAlignment == StringAlignment.Far) flags |= TextFormatFlags.Right;
            textBounds.Inflate(-2, 0);
            if (print)
            {
                VirtualTreePrintDocument.DrawText(graphics, GetCellText(data), font, textBounds, style.HorzAlignment);
                return;
            }
            TextRenderer.DrawText(graphics, GetCellText(data), font, textBounds, foreColor, flags);
        }

        /// <summary>
        /// Draw the background image over the given area (the client area of the grid)
        /// </summary>
        internal void DrawBackgroundImage(Graphics graphics, Rectangle area)
        {
            Image image = BackgroundImage;
            if (image == null) return;
            switch (_backgroundImageMode)
            {
                case ImageDrawMode.Stretch:
                    graphics.DrawImage(image, area);
                    break;
                case ImageDrawMode.Centered:
                    graphics.DrawImage(image, area.X + (area.Width - image.Width) / 2, area.Y + (area.Height - image.Height) / 2, image.Width, image.Height);
                    break;
                case ImageDrawMode.StretchSymmetric:
                    float scale = Math.Max((float)area.Width / image.Width, (float)area.Height / image.Height);
                    graphics.DrawImage(image, area.X, area.Y, image.Width * scale, image.Height * scale);
                    break;
                default:
                    for (int x = area.X; x < area.Right; x += image.Width)
                    {
                        for (int y = area.Y; y < area.Bottom; y += image.Height)
                        {
                            graphics.DrawImage(image, x, y, image.Width, image.Height);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The background colour of a row that is not selected
        /// </summary>
        internal Color RowBackColor(int index)
        {
            Color color = _rowStyle.BackColor;
            if (index % 2 == 1 && !_rowOddStyle.BackColor.IsEmpty) color = _rowOddStyle.BackColor;
            return color.IsEmpty ? SystemColors.Window : color;
        }

        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Row row;
            Column column;
            if (!GetCell(e.RowIndex, e.ColumnIndex, out row, out column)) return;
            Graphics graphics = e.Graphics;
            Rectangle bounds = e.CellBounds;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            Color backColor = selected ? _grid.DefaultCellStyle.SelectionBackColor : RowBackColor(e.RowIndex);
            if (BackgroundImage != null)
            {
                graphics.SetClip(bounds);
                DrawBackgroundImage(graphics, _grid.ClientRectangle);
                graphics.ResetClip();
                if (!selected) backColor = Color.FromArgb(_rowStyle.AlphaBlend, backColor);
            }
            using (Brush brush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(brush, bounds);
            }
            using (Pen pen = new Pen(_grid.GridColor))
            {
                graphics.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
                graphics.DrawLine(pen, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
            }
            Color foreColor = selected ? _grid.DefaultCellStyle.SelectionForeColor : _grid.DefaultCellStyle.ForeColor;
            try
            {
                DrawCellContent(graphics, bounds, row, column, _grid.Font, foreColor.IsEmpty ? ForeColor : foreColor, false);
            }
            catch (Exception)
            {
                // an item that can no longer be read (a deleted record) leaves its cell blank
            }
            e.Handled = true;
        }

        #endregion

        #region Editing

        /// <summary>
        /// Place the control of the cell's editor over the cell, holding the value of the cell
        /// </summary>
        private void BeginEdit(Row row, Column column)
        {
            EndEdit(true);
            if (row == null || column == null || column.GridColumn == null) return;
            CellData data = GetCellDataSafe(row, column);
            CellEditor editor = data.Editor;
            if (editor == null || editor.Control == null) return;
            int rowIndex = _visibleRows.IndexOf(row);
            Rectangle cell = _grid.GetCellDisplayRectangle(column.GridColumn.Index, rowIndex, true);
            if (cell.Width <= 0 || cell.Height <= 0) return;
            object value = data.HasEditValue ? data.EditValue : data.Value;
            Control control = editor.Control;
            editor.SetValue(value);
            Rectangle bounds = cell;
            if (column == MainColumn)
            {
                int indent = Math.Min(TextIndent(row), cell.Width - 10);
                bounds = new Rectangle(cell.X + indent, cell.Y, cell.Width - indent, cell.Height);
            }
            if (!editor.UseCellWidth)
            {
                int width = Math.Min(control.Width, bounds.Width);
                ContentAlignment align = editor.CellAlignment;
                if ((align & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                    bounds.X += (bounds.Width - width) / 2;
                else if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                    bounds.X += bounds.Width - width;
                bounds.Width = width;
            }
            if (!editor.UseCellHeight)
            {
                bounds.Y += (bounds.Height - control.Height) / 2;
                bounds.Height = control.Height;
            }
            _editRow = row;
            _editColumn = column;
            _editor = editor;
            _editOldValue = value;
            _grid.Controls.Add(control);
            control.Bounds = bounds;
            control.Visible = true;
            control.BringToFront();
            control.Leave += OnEditorLeave;
            control.KeyDown += OnEditorKeyDown;
            control.Focus();
        }

        private void OnEditorLeave(object sender, EventArgs e)
        {
            EndEdit(true);
        }

        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                EndEdit(e.KeyCode == Keys.Enter);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Remove the editor control; with commit, write its value if it changed
        /// </summary>
        private void EndEdit(bool commit)
        {
            CellEditor editor = _editor;
            if (editor == null) return;
            _editor = null;
            Control control = editor.Control;
            control.Leave -= OnEditorLeave;
            control.KeyDown -= OnEditorKeyDown;
            object newValue = commit ? editor.GetValue() : null;
            Row row = _editRow;
            Column column = _editColumn;
            _editRow = null;
            _editColumn = null;
            control.Visible = false;
            _grid.Controls.Remove(control);
            _grid.Focus();
            if (commit && !object.Equals(Convert.ToString(newValue), Convert.ToString(_editOldValue)))
            {
                CommitValue(row, column, _editOldValue, newValue);
            }
            _grid.Invalidate();
        }

        /// <summary>
        /// Write an edited value: through the SetCellValue event, else through the row binding
        /// </summary>
        private void CommitValue(Row row, Column column, object oldValue, object newValue)
        {
            _committing++;
            try
            {
                if (SetCellValue != null)
                {
                    SetCellValue(this, new SetCellValueEventArgs(row, column, oldValue, newValue));
                }
                else
                {
                    RowBinding binding = GetBindingForRow(row);
                    if (binding != null) binding.SetCellValue(row, column, oldValue, newValue);
                }
            }
            finally
            {
                _committing--;
            }
            if (_reloadPending)
            {
                Reload(true);
            }
            else
            {
                _grid.Invalidate();
            }
        }

        #endregion
    }
}
