using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Prints a VirtualTree as it is shown: the visible columns in their order, the headers and the
    /// rows shown, over as many pages as needed (the columns that do not fit go on further pages)
    /// </summary>
    public class VirtualTreePrintDocument : PrintDocument
    {
        private VirtualTree _tree;
        private List<Row> _rows;
        private List<List<Column>> _columnPages;
        private int _columnPage;
        private int _nextRow;

        /// <summary>
        /// Create a document printing the given tree
        /// </summary>
        public VirtualTreePrintDocument(VirtualTree tree)
        {
            _tree = tree;
        }

        /// <summary>
        /// Take the rows and columns shown and split the columns into groups that fit the page width
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            _rows = new List<Row>(_tree.VisibleRows);
            SortedList<int, Column> columns = new SortedList<int, Column>();
            foreach (Column column in _tree.Columns)
            {
                if (column.GridColumn != null && column.GridColumn.Visible)
                {
                    columns.Add(column.GridColumn.DisplayIndex, column);
                }
            }
            PageSettings settings = DefaultPageSettings;
            Margins margins = settings.Margins;
            int paperWidth = settings.Landscape ? settings.PaperSize.Height : settings.PaperSize.Width;
            int pageWidth = paperWidth - margins.Left - margins.Right;
            _columnPages = new List<List<Column>>();
            List<Column> page = new List<Column>();
            int width = 0;
            foreach (Column column in columns.Values)
            {
                if (page.Count > 0 && width + column.Width > pageWidth)
                {
                    _columnPages.Add(page);
                    page = new List<Column>();
                    width = 0;
                }
                page.Add(column);
                width += column.Width;
            }
            _columnPages.Add(page);
            _columnPage = 0;
            _nextRow = 0;
        }

        /// <summary>
        /// Print the header and as many rows as fit on the page
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Graphics graphics = e.Graphics;
            Rectangle area = e.MarginBounds;
            Font font = _tree.Font;
            int rowHeight = _tree.RowHeight;
            List<Column> columns = _columnPages[_columnPage];
            if (!PrintController.IsPreview && Type.GetType("Mono.Runtime") != null)
            {
                // Mono's printer graphics place and size text in points whatever the page unit: in
                // points scaled to hundredths of an inch (the unit of the page's bounds), text and
                // lines agree (the graphics serves every page)
                graphics.PageUnit = GraphicsUnit.Point;
                graphics.ResetTransform();
                graphics.ScaleTransform(0.72f, 0.72f);
            }
            if (_tree.PrintBackgroundImage && _tree.BackgroundImage != null)
            {
                graphics.SetClip(area);
                _tree.DrawBackgroundImage(graphics, area);
                graphics.ResetClip();
            }
            int y = area.Top;
            using (Font headerFont = new Font(font, FontStyle.Bold))
            {
                int x = area.Left;
                foreach (Column column in columns)
                {
                    Rectangle cell = new Rectangle(x, y, column.Width, rowHeight);
                    graphics.FillRectangle(Brushes.LightGray, cell);
                    graphics.DrawRectangle(Pens.Gray, cell);
                    cell.Inflate(-2, 0);
                    DrawText(graphics, column.GridColumn.HeaderText, headerFont, cell, StringAlignment.Near);
                    x += column.Width;
                }
            }
            y += rowHeight;
            int index = _nextRow;
            for (; index < _rows.Count && y + rowHeight <= area.Bottom; index++)
            {
                int x = area.Left;
                Color backColor = _tree.RowBackColor(index);
                foreach (Column column in columns)
                {
                    Rectangle cell = new Rectangle(x, y, column.Width, rowHeight);
                    if (!_tree.PrintBackgroundImage || _tree.BackgroundImage == null)
                    {
                        using (Brush brush = new SolidBrush(backColor))
                        {
                            graphics.FillRectangle(brush, cell);
                        }
                    }
                    graphics.DrawRectangle(Pens.LightGray, cell);
                    _tree.DrawCellContent(graphics, cell, _rows[index], column, font, Color.Black, true);
                    x += column.Width;
                }
                y += rowHeight;
            }
            if (index < _rows.Count)
            {
                _nextRow = index;
            }
            else
            {
                _nextRow = 0;
                _columnPage++;
            }
            e.HasMorePages = _columnPage < _columnPages.Count;
        }

        /// <summary>
        /// Draw printed text in black, centred vertically in its bounds and trimmed with an ellipsis,
        /// without a clip: Mono's printer drops text that is clipped (as TextRenderer's is, by its
        /// bounds, or by SetClip)
        /// </summary>
        internal static void DrawText(Graphics graphics, string text, Font font, Rectangle bounds, StringAlignment alignment)
        {
            using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
            {
                format.Alignment = alignment;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                graphics.DrawString(text, font, Brushes.Black, bounds, format);
            }
        }
    }
}
