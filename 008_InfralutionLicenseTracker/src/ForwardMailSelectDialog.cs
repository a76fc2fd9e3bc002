/*
 * Lets the user browse Outlook's MAPI folder hierarchy in a virtual tree and pick one mail item.
 * The tree loads lazily: GetChildren supplies a node's subfolders and mail items when it is
 * expanded, GetBinding picks a row binding from the item's type and, for folders, the type of its
 * parent, and GetCellData fills the single column's text. A selection change enables OK only for a
 * mail item, and SelectedMailItem hands that item back once the dialog closes. Without connect, or
 * with no Outlook application, the tree has no data source and stays empty.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Infralution.Controls.VirtualTree;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog for selecting an outlook email to forward
    /// </summary>
    public partial class ForwardMailSelectDialog : Infralution.Controls.BaseForm
    {
        #region Construction and Finalisation

        /// <summary>
        /// Create a new instance
        /// </summary>
        public ForwardMailSelectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Create a new instance and optionally connect to Outlook
        /// </summary>
        public ForwardMailSelectDialog(bool connect)
            : this()
        {
            // When connect is false or OutlookIntegration.Application returns null, no data source
            // is set.
            if (connect)
            {
                Outlook._Application application = OutlookIntegration.Application;
                if (application != null)
                {
                    Outlook.NameSpace mapi = application.GetNamespace("MAPI");
                    // The namespace becomes the hidden root row, since ShowRootRow is false, so
                    // its folders appear as the top-level rows.
                    _virtualTree.DataSource = mapi;
                }
            }
        }

        /// <summary>
        /// The selected mail item
        /// </summary>
        public Outlook.MailItem SelectedMailItem
        {
            get
            {
                // Returns null for folders or when nothing is selected, because the is test fails
                // on null.
                if (_virtualTree.SelectedItem is Outlook.MailItem)
                {
                    return _virtualTree.SelectedItem as Outlook.MailItem;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region Event handlers creating a virtual tree of Outlook items

        /// <summary>
        /// Called to get the children of a node - we add all the item and folders
        /// </summary>
        private void _virtualTree_GetChildren(object sender, GetChildrenEventArgs e)
        {
            // The wait cursor stays set while the Outlook collections below are enumerated.
            this.Cursor = Cursors.WaitCursor;
            if (e.Row.Item is Outlook.NameSpace)
            {
                Outlook.NameSpace ns = e.Row.Item as Outlook.NameSpace;
                ArrayList folders = new ArrayList();
                foreach (Outlook.MAPIFolder folder in ns.Folders)
                {
                    folders.Add(folder);
                }
                e.Children = folders;
            }
            else if (e.Row.Item is Outlook.MAPIFolder)
            {
                Outlook.MAPIFolder folder = e.Row.Item as Outlook.MAPIFolder;
                ArrayList children = new ArrayList();
                // Subfolders are added first. Each mail item is then inserted at index 0, so mail
                // items come before the folders and in reverse of their Items order: items A and B
                // plus folder F give B, A, F. Items that are not mail items are skipped.
                foreach (Outlook.MAPIFolder child in folder.Folders)
                {
                    children.Add(child);
                }
                foreach (object item in folder.Items)
                {
                    if (item is Outlook.MailItem)
                    {
                        children.Insert(0, item);
                    }
                }
                e.Children = children;
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Called to retrieve the relevant binding for an item
        /// </summary>
        private void _virtualTree_GetBinding(object sender, GetBindingEventArgs e)
        {
            if (e.Item is Outlook.NameSpace)
            {
                e.RowBinding = rowBindingNamespace;
            }
            else if (e.Item is Outlook.MAPIFolder)
            {
                // A folder whose parent is not a MAPIFolder, such as a top-level folder under the
                // namespace, gets the root binding instead.
                if ((e.Item as Outlook.MAPIFolder).Parent is Outlook.MAPIFolder)
                {
                    e.RowBinding = rowBindingMAPIFolder;
                }
                else
                {
                    e.RowBinding = rowBindingRootFolder;
                }
            }
            else if (e.Item is Outlook.MailItem)
            {
                e.RowBinding = rowBindingMailItem;
            }
        }

        /// <summary>
        /// Called to retrieve the cell data for an item
        /// </summary>
        private void _virtualTree_GetCellData(object sender, GetCellDataEventArgs e)
        {
            RowBinding binding = _virtualTree.GetBindingForItem(e.Row.Item);
            if (binding == null) return;

            // The binding fills the default cell data first. For folders and mail items the value
            // is then overwritten below.
            binding.GetCellData(e.Row, e.Column, e.CellData);
            if (e.Row.Item is Outlook.MAPIFolder)
            {
                e.CellData.Value = (e.Row.Item as Outlook.MAPIFolder).Name;
            }
            else if (e.Row.Item is Outlook.MailItem)
            {
                Outlook.MailItem mailItem = e.Row.Item as Outlook.MailItem;
                // Shows the subject followed by the creation time in parentheses, as a two-digit
                // day, an abbreviated month name and a four-digit year.
                e.CellData.Value = String.Format("{0} ({1:dd MMM yyyy})", mailItem.Subject, mailItem.CreationTime);
            }
        }
        #endregion

        #region Event Handlers

        private void _virtualTree_SelectionChanged(object sender, EventArgs e)
        {
            // This also gates the double-click shortcut below, which acts only while OK is
            // enabled.
            _okButton.Enabled = (_virtualTree.SelectedItem is Outlook.MailItem);
        }

        private void _virtualTree_CellDoubleClick(object sender, EventArgs e)
        {
            if (_okButton.Enabled)
            {
                // Setting DialogResult closes a modal dialog with OK, just as clicking the OK
                // button does.
                DialogResult = DialogResult.OK;
            }
        }

        #endregion
    }
}
