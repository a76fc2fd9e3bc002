using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls.Wizard
{
    /// <summary>
    /// The banner at the top of a wizard page: a title, a description below it and an image
    /// at the right
    /// </summary>
    public class Header : UserControl
    {
        private const int Spacing = 8;

        private Image _image;
        private string _title;
        private string _description;

        /// <summary>
        /// Create a new instance
        /// </summary>
        public Header()
        {
            Dock = DockStyle.Top;
            Height = 64;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// The image shown at the right of the header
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
        /// The title of the page, shown in bold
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
        /// The description of the page, shown below the title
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
        /// Draw the title, description, image and the line at the bottom
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int textRight = ClientSize.Width - Spacing;
            if (_image != null)
            {
                int x = ClientSize.Width - _image.Width - Spacing;
                g.DrawImage(_image, x, (ClientSize.Height - _image.Height) / 2, _image.Width, _image.Height);
                textRight = x - Spacing;
            }
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                Rectangle titleBounds = new Rectangle(2 * Spacing, Spacing, textRight - 2 * Spacing, bold.Height + Spacing / 2);
                TextRenderer.DrawText(g, _title, bold, titleBounds, ForeColor, TextFormatFlags.EndEllipsis);
                int top = titleBounds.Bottom;
                Rectangle bounds = new Rectangle(4 * Spacing, top, textRight - 4 * Spacing, ClientSize.Height - top - Spacing);
                TextRenderer.DrawText(g, _description, Font, bounds, ForeColor, TextFormatFlags.WordBreak);
            }
            ControlPaint.DrawBorder3D(g, 0, ClientSize.Height - 2, ClientSize.Width, 2, Border3DStyle.Etched, Border3DSide.Top);
        }
    }
}
