/*
 * Tests the VirtualTree control bound to an ItemList of Item objects. One row binding shows the
 * list's items. The other shows a name cell and a size cell for each item and answers the
 * GetChildren and GetParent events from _all. Items compare by Name, and every event builds fresh
 * copies, so the tree must match rows by equality, never by reference. Each test instance builds a
 * new tree in the constructor, sets DataSource, and reads the visible rows back through Shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using Infralution.Controls.VirtualTree;
using Xunit;
using Tree = Infralution.Controls.VirtualTree.VirtualTree;

namespace Infralution.Tests.VirtualTree
{
    /// <summary>
    /// An item compared by name, as records are compared by primary key
    /// </summary>
    public class Item
    {
        public Item(string name, int size, string parent = null)
        {
            Name = name;
            Size = size;
            // A null parent marks a top-level item of the list.
            ParentName = parent;
        }

        public string Name { get; set; }
        public int Size { get; set; }
        public string ParentName { get; set; }
        /// <summary>
        /// The text shown in the main column, e.g. "b" shows as "#b".
        /// </summary>
        public string Label { get { return "#" + Name; } }

        /// <summary>
        /// A deleted record throws when its key is read
        /// </summary>
        public bool Deleted;

        public override bool Equals(object obj)
        {
            Item item = obj as Item;
            // Any comparison that involves a deleted item throws, so a deleted record can never
            // match a row.
            if (Deleted || (item != null && item.Deleted)) throw new System.InvalidOperationException("deleted");
            return item != null && item.Name == Name;
        }

        public override int GetHashCode()
        {
            // Hashing by Name agrees with Equals. A null Name throws here.
            return Name.GetHashCode();
        }
    }

    /// <summary>
    /// A list that sorts itself by the property handed to ApplySort, as recordsets do
    /// </summary>
    public class ItemList : BindingList<Item>
    {
        public string SortField;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        /// <summary>
        /// Always sorts by Size, whatever the property, and only records the property's name. The
        /// factor is +1 for ascending and -1 for descending. For example, sizes b3, a2, c1 in
        /// ascending order give c, a, b.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            SortField = property.Name;
            List<Item> items = new List<Item>(this);
            items.Sort((x, y) => (direction == ListSortDirection.Ascending ? 1 : -1) * x.Size.CompareTo(y.Size));
            // Suppresses the per-item events while refilling, then raises a single Reset so the
            // tree rebuilds once.
            RaiseListChangedEvents = false;
            ClearItems();
            foreach (Item item in items) Add(item);
            RaiseListChangedEvents = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }

    public class VirtualTreeTests
    {
        private Tree _tree = new Tree();
        private Column _colMain = new Column() { Name = "colMain", DataField = "__MAIN__" };
        private Column _colSize = new Column() { Name = "colSize", DataField = "Size" };
        private ObjectRowBinding _listBinding = new ObjectRowBinding() { ChildProperty = "this", TypeName = typeof(ItemList).FullName };
        private ObjectRowBinding _itemBinding = new ObjectRowBinding() { TypedListName = "Item" };
        private ItemList _items = new ItemList();

        /// <summary>
        /// Set up the tree as the tracker's views do: designer code inside BeginInit/EndInit, then the
        /// data source. The children of an item are the items naming it as parent.
        /// </summary>
        public VirtualTreeTests()
        {
            ((ISupportInitialize)_tree).BeginInit();
            _tree.Columns.AddRange(new Column[] { _colMain, _colSize });
            _itemBinding.CellBindings.Add(new ObjectCellBinding() { Column = _colMain, Field = "Name", FormatField = "Label" });
            _itemBinding.CellBindings.Add(new ObjectCellBinding() { Column = _colSize, Field = "Size" });
            // Children are recomputed from _all on every request, as fresh copies.
            _itemBinding.GetChildren += (sender, e) => e.Children = Children((e.Row.Item as Item).Name);
            _itemBinding.GetParent += (sender, e) =>
            {
                string parent = (e.Item as Item).ParentName;
                // a fresh copy of the parent, as a record loaded by its key
                Item found = _all.Find(i => i.Name == parent);
                // A top-level item's parent is the list itself. Any other item's parent is a new
                // copy whose own parent is looked up, so the chain can be walked upward. For
                // example, a21 gives a copy of a2 with parent a. That gives a copy of a, which is
                // not in _all and so has a null parent, and that maps to the list.
                e.Parent = (parent == null) ? (object)_items : new Item(parent, 0, (found == null) ? null : found.ParentName);
            };
            _tree.RowBindings.AddRange(new RowBinding[] { _listBinding, _itemBinding });
            _tree.ShowRootRow = false;
            // Sorting by the main column shows a, b, c, although the items are added in the order
            // b, a, c.
            _tree.SortColumn = _colMain;
            ((ISupportInitialize)_tree).EndInit();
            _items.Add(new Item("b", 3));
            _items.Add(new Item("a", 2));
            _items.Add(new Item("c", 1));
        }

        /// <summary>
        /// Children of list items and one grandchild: a1 and a2 under a, and a21 under a2.
        /// </summary>
        private List<Item> _all = new List<Item>()
        {
            new Item("a1", 5, "a"), new Item("a2", 4, "a"), new Item("a21", 1, "a2")
        };

        /// <summary>
        /// A fresh list of the children each time, as the views build a new recordset
        /// </summary>
        private IList Children(string parent)
        {
            ArrayList children = new ArrayList();
            foreach (Item item in _all)
            {
                if (item.ParentName == parent) children.Add(new Item(item.Name, item.Size, item.ParentName));
            }
            return children;
        }

        /// <summary>
        /// The names of the rows shown, in order
        /// </summary>
        private string Shown()
        {
            // Selects every row shown, so collapsed children are left out. This replaces the
            // current selection.
            _tree.SelectAllRows();
            List<string> names = new List<string>();
            foreach (Item item in _tree.SelectedItems) names.Add(item.Name);
            return string.Join(",", names);
        }

        [Fact]
        public void RowsAndChildrenComeFromTheDataSourceAndTheEvents()
        {
            _tree.DataSource = _items;
            Assert.Equal("a,b,c", Shown());
            // A fresh Item equal by name finds the existing row.
            _tree.FindRow(new Item("a", 0)).Expand();
            Assert.Equal("a,a1,a2,b,c", Shown());

            // the tree's own GetChildren event comes before the binding's
            _tree.GetChildren += (sender, e) => e.Children = (e.Row.Item == _items) ? new ArrayList() { new Item("x", 0) } : null;
            // Rebuilds the rows with the tree's handler in place. It answers for the list with the
            // single item x.
            _tree.UpdateRows(true);
            Assert.Equal("x", Shown());
        }

        [Fact]
        public void AFreshEqualItemIsFoundThroughItsParentsAndSelected()
        {
            _tree.DataSource = _items;
            int changes = 0;
            _tree.SelectionChanged += (sender, e) => changes++;
            // This item is not shown yet. The tree reaches it through the GetParent chain a2, a,
            // list, and expands those rows.
            _tree.SelectedItem = new Item("a21", 0, "a2");
            Assert.Equal("a21", ((Item)_tree.SelectedItem).Name);
            Assert.Single(_tree.SelectedRows);
            // Expanding the ancestors raises no SelectionChanged of its own, so there is exactly
            // one.
            Assert.Equal(1, changes);
            Assert.Equal("a,a1,a2,a21,b,c", Shown());
            Assert.Null(_tree.FindRow(new Item("none", 0)));
        }

        [Fact]
        public void SortingReordersRowsThroughTheDataSourceOrByTheValuesShown()
        {
            _tree.DataSource = _items;
            _tree.FindRow(new Item("a", 0)).Expand();
            _tree.MaintainStateOnSort = true;
            // The list sorts itself, and because MaintainStateOnSort is on, a stays expanded.
            _tree.SortColumn = _colSize;
            // the list sorts itself on the column's DataField; the children are sorted by value
            Assert.Equal("Size", _items.SortField);
            // Top-level by size: c1, a2, b3. Under a, a2 (size 4) comes before a1 (size 5).
            Assert.Equal("c,a,a2,a1,b", Shown());

            // the main column sorts by the text shown; without MaintainStateOnSort rows collapse
            _tree.MaintainStateOnSort = false;
            StringReader text = new StringReader("<tree sortColumn='colMain' sortDirection='Descending'/>");
            XmlReader reader = XmlReader.Create(text);
            // Sorts descending by the shown text, "#c" before "#b" before "#a". With
            // MaintainStateOnSort off, a collapses.
            _tree.ReadXml(reader);
            Assert.Equal("c,b,a", Shown());
        }

        [Fact]
        public void WriteXmlAndReadXmlRestoreTheColumnSettings()
        {
            _colSize.Width = 77;
            _tree.RowHeight = 24;
            _tree.SortColumn = _colSize;
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("settings");
                // Writes the tree's settings as an element named tab, between siblings, so the
                // test can check that ReadXml consumes only that element.
                _tree.WriteXml(writer, "tab");
                writer.WriteElementString("next", "");
                writer.WriteEndElement();
            }
            VirtualTreeTests other = new VirtualTreeTests();
            XmlReader reader = XmlReader.Create(new StringReader(xml.ToString()));
            reader.ReadStartElement("settings");
            Assert.True(reader.IsStartElement("tab"));
            other._tree.ReadXml(reader);
            // ReadXml stopped right after tab, leaving the reader on the next sibling.
            Assert.True(reader.IsStartElement("next"));
            Assert.Equal(77, other._colSize.Width);
            Assert.Equal(24, other._tree.RowHeight);
            // The sort column is restored by name, to the new tree's own column object.
            Assert.Same(other._colSize, other._tree.SortColumn);
        }

        [Fact]
        public void ListChangedRefreshesTheRowsKeepingThemExpanded()
        {
            _tree.DataSource = _items;
            _tree.FindRow(new Item("a", 0)).Expand();
            // Changing _all raises nothing. Adding d raises ListChanged, and the refresh that
            // follows re-reads a's children, so a3 appears and a stays expanded.
            _all.Add(new Item("a3", 0, "a"));
            _items.Add(new Item("d", 0));
            Assert.Equal("a,a1,a2,a3,b,c,d", Shown());
        }

        [Fact]
        public void ARefreshAfterTheSelectedItemIsDeletedDropsItsRow()
        {
            _tree.DataSource = _items;
            _tree.SelectedItem = new Item("b", 0);
            // Index 0 is b, the first item added. It is marked deleted first, so any comparison
            // made with it after removal throws.
            _items[0].Deleted = true;
            _items.RemoveAt(0);
            // The refresh drops the selection together with the deleted row.
            Assert.Null(_tree.SelectedItem);
            Assert.Equal("a,c", Shown());
        }

        [Fact]
        public void CellsShowTheFormatFieldAndEditsWriteTheFieldConverted()
        {
            _tree.DataSource = _items;
            Row row = _tree.FindRow(new Item("b", 0));
            RowBinding binding = _tree.GetBindingForRow(row);
            CellData data = new CellData();
            binding.GetCellData(row, _colMain, data);
            // The main cell shows the FormatField Label rather than the Name.
            Assert.Equal("#b", data.Value);
            // a NumericUpDown gives a decimal
            binding.SetCellValue(row, _colSize, 3, 7m);
            Assert.Equal(7, ((Item)row.Item).Size);
        }
    }
}
