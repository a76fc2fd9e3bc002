using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infralution.Controls
{
    /// <summary>
    /// A list box that shows the items of a list data source (such as a recordset), follows
    /// the changes of the list and lets the user select one or several items
    /// </summary>
    public class VirtualListBox : ListBox, ISupportInitialize
    {
        private IList _dataSource;
        private bool _loading;

        /// <summary>
        /// Raised when the selected items change
        /// </summary>
        public event EventHandler SelectedItemsChanged;

        /// <summary>
        /// Create a new instance
        /// </summary>
        public VirtualListBox()
        {
            SelectionMode = SelectionMode.MultiExtended;
        }

        /// <summary>
        /// The list of items to show (null for none). Items that are still in the list after
        /// it changes stay selected.
        /// </summary>
        public new object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = ListItems.SetDataSource(_dataSource, value as IList, OnListChanged);
                LoadItems();
            }
        }

        /// <summary>
        /// Can the user select more than one item
        /// </summary>
        public bool AllowMultiSelect
        {
            get { return SelectionMode != SelectionMode.One; }
            set { SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        /// <summary>
        /// Is a horizontal scroll bar shown for items wider than the list
        /// </summary>
        public bool AllowHorizontalScrolling
        {
            get { return HorizontalScrollbar; }
            set { HorizontalScrollbar = value; }
        }

        /// <summary>
        /// Raise the SelectedItemsChanged event
        /// </summary>
        protected virtual void OnSelectedItemsChanged(EventArgs e)
        {
            if (SelectedItemsChanged != null)
            {
                SelectedItemsChanged(this, e);
            }
        }

        /// <summary>
        /// Raise SelectedItemsChanged, once for each load of the items
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!_loading)
            {
                OnSelectedItemsChanged(e);
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// Load the items from the data source and select again those that were selected
        /// </summary>
        private void LoadItems()
        {
            ArrayList selected = new ArrayList(SelectedItems);
            _loading = true;
            try
            {
                BeginUpdate();
                ListItems.Load(Items, _dataSource);
                foreach (object item in selected)
                {
                    int index = ListItems.IndexOf(Items, item);
                    if (index >= 0)
                    {
                        SetSelected(index, true);
                    }
                }
            }
            finally
            {
                EndUpdate();
                _loading = false;
            }
            OnSelectedItemsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Signals the start of initialization by the designer code. The items are loaded
        /// when DataSource is set, so nothing is deferred.
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// Signals the end of initialization by the designer code
        /// </summary>
        public void EndInit()
        {
        }
    }
}
