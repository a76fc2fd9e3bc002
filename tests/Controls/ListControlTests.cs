/*
 * Checks that VirtualDropDownList and VirtualListBox, bound to a BindingList of Record items, find
 * items by equality rather than by reference and keep their selection while the list is edited.
 * Record equality on ID lets a new copy with the same ID select the list's own instance. Each test
 * counts the selection-changed events to show which list edits raise them and which do not.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Controls;
using Xunit;

namespace Infralution.Tests.Controls
{
    /// <summary>
    /// The list controls bound to a list as the tracker binds them to recordsets
    /// </summary>
    public class ListControlTests
    {
        /// <summary>
        /// A record that equals another copy of itself, as a reloaded record does
        /// </summary>
        public class Record
        {
            public Record(int id, string name) { ID = id; Name = name; }
            public int ID { get; private set; }
            public string Name { get; private set; }
            /// <summary>
            /// Equality and hash use ID alone and ignore Name, so new Record(3, null) equals the
            /// list's "Product 3".
            /// </summary>
            public override bool Equals(object obj) { Record r = obj as Record; return r != null && r.ID == ID; }
            public override int GetHashCode() { return ID; }
        }

        /// <summary>
        /// Builds IDs 1 to 4 named "Product 1" to "Product 4", so index i holds ID i + 1.
        /// </summary>
        private static BindingList<Record> Records()
        {
            BindingList<Record> list = new BindingList<Record>();
            for (int id = 1; id <= 4; id++)
            {
                list.Add(new Record(id, "Product " + id));
            }
            return list;
        }

        [Fact]
        public void DropDownListSelectsEqualItemsAndKeepsTheSelectionWhenTheListChanges()
        {
            using (Form form = new Form())
            {
                VirtualDropDownList dropDown = new VirtualDropDownList();
                form.Controls.Add(dropDown);
                int changes = 0;
                // Counts every SelectedItemChanged event, including the one raised by the first
                // binding.
                dropDown.SelectedItemChanged += delegate { changes++; };
                dropDown.DisplayMember = "Name";
                BindingList<Record> records = Records();
                dropDown.DataSource = records;
                form.Show();
                // Binding and showing the form selects the first record, which raises exactly one
                // change.
                Assert.Equal(1, changes);
                Assert.Equal("Product 1", dropDown.Text);

                // The equal copy selects the list's own instance at index 2, not the object passed
                // in, as Assert.Same shows.
                dropDown.SelectedItem = new Record(3, null);
                Assert.Equal(2, changes);
                Assert.Same(records[2], dropDown.SelectedItem);

                // Replacing the selected record with an equal copy and removing an earlier record
                // raise no further change, yet Text follows the new Name.
                records[2] = new Record(3, "Renamed");
                records.RemoveAt(0);
                Assert.Equal(2, changes);
                Assert.Equal("Renamed", dropDown.Text);
            }
        }

        [Fact]
        public void ListBoxKeepsSelectedItemsThatStayInTheList()
        {
            using (Form form = new Form())
            {
                VirtualListBox listBox = new VirtualListBox();
                form.Controls.Add(listBox);
                int changes = 0;
                listBox.SelectedItemsChanged += delegate { changes++; };
                BindingList<Record> records = Records();
                listBox.DataSource = records;
                form.Show();
                listBox.SetSelected(1, true);
                listBox.SetSelected(2, true);
                Assert.Equal(2, listBox.SelectedItems.Count);

                // Reset so that only the events caused by the removal are counted.
                changes = 0;
                // Removing index 1 (ID 2) drops one of the two selected items; ID 3 shifts to
                // index 1, stays selected, and one event is raised.
                records.RemoveAt(1);
                Assert.Equal(1, changes);
                Assert.Equal(1, listBox.SelectedItems.Count);
                Assert.Same(records[1], listBox.SelectedItems[0]);

                listBox.SelectedItems.Clear();
                Assert.Equal(0, listBox.SelectedItems.Count);
                // Clearing DataSource also empties Items.
                listBox.DataSource = null;
                Assert.Equal(0, listBox.Items.Count);
            }
        }
    }
}
