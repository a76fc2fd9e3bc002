using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls.Wizard
{
    /// <summary>
    /// The content of a welcome or summary page of a wizard: an image down the left side, and
    /// a large title with a description to the right of it
    /// </summary>
    public class InfoPage : UserControl
    {
        private const int Spacing = 16;

        private Image _image;
        private string _title;
        private string _description;

        /// <summary>
        /// Create a new instance
        /// </summary>
        public InfoPage()
        {
            Dock = DockStyle.Fill;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// The image shown down the left side
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The title of the page, shown in a large bold font
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The text shown below the title
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Draw the image, title and description
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int left = Spacing;
            if (_image != null)
            {
                g.DrawImage(_image, 0, 0, _image.Width, ClientSize.Height);
                left += _image.Width;
            }
            int width = ClientSize.Width - left - Spacing;
            using (Font titleFont = new Font(Font.FontFamily, 12, FontStyle.Bold))
            {
                Rectangle titleBounds = new Rectangle(left, Spacing, width, 2 * titleFont.Height);
                TextRenderer.DrawText(g, _title, titleFont, titleBounds, ForeColor, TextFormatFlags.WordBreak);
                int top = titleBounds.Bottom + Spacing;
                Rectangle bounds = new Rectangle(left, top, width, ClientSize.Height - top - Spacing);
                TextRenderer.DrawText(g, _description, Font, bounds, ForeColor, TextFormatFlags.WordBreak);
            }
        }
    }
}
