using System.Collections.ObjectModel;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// The columns of a VirtualTree
    /// </summary>
    public class ColumnList : Collection<Column>
    {
        private VirtualTree _tree;

        internal ColumnList(VirtualTree tree)
        {
            _tree = tree;
        }

        /// <summary>
        /// Add the given columns in order
        /// </summary>
        public void AddRange(Column[] columns)
        {
            foreach (Column column in columns)
            {
                Add(column);
            }
        }

        protected override void InsertItem(int index, Column item)
        {
            base.InsertItem(index, item);
            _tree.UpdateColumns();
        }
    }

    /// <summary>
    /// The row bindings of a VirtualTree
    /// </summary>
    public class RowBindingList : Collection<RowBinding>
    {
        /// <summary>
        /// Add the given bindings in order
        /// </summary>
        public void AddRange(RowBinding[] bindings)
        {
            foreach (RowBinding binding in bindings)
            {
                Add(binding);
            }
        }
    }

    /// <summary>
    /// The cell bindings of a row binding
    /// </summary>
    public class CellBindingList : Collection<CellBinding>
    {
        /// <summary>
        /// Add the given bindings in order
        /// </summary>
        public void AddRange(CellBinding[] bindings)
        {
            foreach (CellBinding binding in bindings)
            {
                Add(binding);
            }
        }
    }

    /// <summary>
    /// The cell editors of a VirtualTree
    /// </summary>
    public class CellEditorList : Collection<CellEditor>
    {
        /// <summary>
        /// Add the given editors in order
        /// </summary>
        public void AddRange(CellEditor[] editors)
        {
            foreach (CellEditor editor in editors)
            {
                Add(editor);
            }
        }
    }

    /// <summary>
    /// The selected rows of a VirtualTree: clearing this list clears the selection shown
    /// </summary>
    public class RowList : Collection<Row>
    {
        private VirtualTree _tree;

        /// <summary>
        /// True while the tree itself fills the list
        /// </summary>
        internal bool Updating;

        internal RowList(VirtualTree tree)
        {
            _tree = tree;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            if (!Updating) _tree.OnSelectedRowsChanged();
        }
    }
}
