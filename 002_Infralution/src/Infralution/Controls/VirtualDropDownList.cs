using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infralution.Controls
{
    /// <summary>
    /// A drop down list that shows the items of a list data source (such as a recordset) and
    /// follows the changes of the list
    /// </summary>
    /// <remarks>
    /// Items are matched with Equals, so a freshly loaded copy of an item selects it, and
    /// SelectedItemChanged is raised only when the selected item changes to an item that is
    /// not equal to it.
    /// </remarks>
    public class VirtualDropDownList : ComboBox
    {
        private IList _dataSource;
        private object _selectedItem;
        private bool _loading;

        /// <summary>
        /// Raised when the selected item changes
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Create a new instance
        /// </summary>
        public VirtualDropDownList()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// The list of items to show. The text of an item is its DisplayMember property (or
        /// ToString when DisplayMember is not set). Setting it selects the first item unless
        /// the list holds an item equal to the current selection.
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
        /// The selected item. Setting it selects the item of the list that equals the value
        /// (none if there is no such item).
        /// </summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set { SelectedIndex = ListItems.IndexOf(Items, value); }
        }

        /// <summary>
        /// Raise the SelectedItemChanged event
        /// </summary>
        protected virtual void OnSelectedItemChanged(EventArgs e)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, e);
            }
        }

        /// <summary>
        /// Raise SelectedItemChanged if the new selection is not equal to the last one
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!_loading)
            {
                CheckSelectedItem();
            }
        }

        /// <summary>
        /// Show the display member of the items
        /// </summary>
        protected override void OnDisplayMemberChanged(EventArgs e)
        {
            base.OnDisplayMemberChanged(e);
            RefreshItems();
        }

        private void CheckSelectedItem()
        {
            object item = base.SelectedItem;
            bool changed = !Equals(item, _selectedItem);
            _selectedItem = item;
            if (changed)
            {
                OnSelectedItemChanged(EventArgs.Empty);
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// Load the items from the data source, keeping the selected item if it is still there
        /// </summary>
        private void LoadItems()
        {
            _loading = true;
            try
            {
                BeginUpdate();
                ListItems.Load(Items, _dataSource);
                int index = ListItems.IndexOf(Items, _selectedItem);
                if (index < 0 && Items.Count > 0)
                {
                    index = 0;
                }
                SelectedIndex = index;
            }
            finally
            {
                EndUpdate();
                _loading = false;
            }
            CheckSelectedItem();
        }
    }
}
