using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// The grid inside a VirtualTree: a DataGridView in virtual mode, whose rows are the visible rows of the tree
    /// </summary>
    internal class TreeGrid : DataGridView
    {
        private VirtualTree _tree;

        public TreeGrid(VirtualTree tree)
        {
            _tree = tree;
            VirtualMode = true;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            AllowUserToOrderColumns = true;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            BackgroundColor = SystemColors.Window;
            BorderStyle = BorderStyle.None;
            RowHeadersWidth = 24;
            RowTemplate.Height = 20;
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Paint the area below the rows with the background image of the tree
        /// </summary>
        protected override void PaintBackground(Graphics graphics, Rectangle clipBounds, Rectangle gridBounds)
        {
            base.PaintBackground(graphics, clipBounds, gridBounds);
            _tree.DrawBackgroundImage(graphics, ClientRectangle);
        }

        /// <summary>
        /// Let the tree note the focused row before the click moves it
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            _tree.OnGridMouseDown();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Let the tree handle the keys that expand, collapse and edit rows
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            return _tree.ProcessGridKey(keyData) || base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            return _tree.ProcessGridKey(e.KeyData) || base.ProcessDataGridViewKey(e);
        }
    }
}
