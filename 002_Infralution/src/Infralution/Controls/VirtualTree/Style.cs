using System.Drawing;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Appearance of rows and cells: colours, transparency, alignment and wrapping
    /// </summary>
    public class Style
    {
        private Color _backColor = Color.Empty;
        private byte _alphaBlend = 255;
        private StringAlignment? _horzAlignment;
        private bool? _wordWrap;

        /// <summary>
        /// The background colour (Empty = that of the parent style)
        /// </summary>
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        /// <summary>
        /// Opacity of the background (0 to 255), so that the tree's background image shows through
        /// </summary>
        public byte AlphaBlend
        {
            get { return _alphaBlend; }
            set { _alphaBlend = value; }
        }

        /// <summary>
        /// Horizontal alignment of the text
        /// </summary>
        public StringAlignment HorzAlignment
        {
            get { return _horzAlignment ?? StringAlignment.Near; }
            set { _horzAlignment = value; }
        }

        /// <summary>
        /// Whether long text wraps onto several lines
        /// </summary>
        public bool WordWrap
        {
            get { return _wordWrap ?? false; }
            set { _wordWrap = value; }
        }

        /// <summary>
        /// True when the alignment was set on this style
        /// </summary>
        internal bool HasHorzAlignment
        {
            get { return _horzAlignment.HasValue; }
        }
    }
}
