using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls.Wizard
{
    /// <summary>
    /// A wizard that shows its pages one at a time, above Back, Next and Cancel buttons
    /// </summary>
    /// <remarks>
    /// Moving next or back raises CloseFromNext (or CloseFromBack) of the current page, whose
    /// handlers may choose another page or keep the current one, then makes the chosen page
    /// current, enables Next (and Back unless it is the first page) and raises ShowFromNext
    /// (or ShowFromBack) of the page. Handlers of these events may call Next or Back
    /// themselves, for instance to skip a page, and may disable the buttons. Next on the last
    /// page, or on a finish page, closes the form; so does Cancel.
    /// </remarks>
    public class Wizard : UserControl
    {
        private const int ButtonMargin = 12;

        private WizardPageCollection _pages;
        private WizardPage _page;
        private Button _backButton;
        private Button _nextButton;
        private Button _cancelButton;

        /// <summary>
        /// Create a new instance
        /// </summary>
        public Wizard()
        {
            _pages = new WizardPageCollection(this);
            _backButton = CreateButton("< &Back", new EventHandler(OnBackClick));
            _nextButton = CreateButton("&Next >", new EventHandler(OnNextClick));
            _cancelButton = CreateButton("Cancel", new EventHandler(OnCancelClick));
            _backButton.Enabled = false;
            SuspendLayout();
            Controls.AddRange(new Control[] { _backButton, _nextButton, _cancelButton });
            Dock = DockStyle.Fill;
            Size = new Size(500, 360);
            SetStyle(ControlStyles.ResizeRedraw, true);
            ResumeLayout(false);
        }

        /// <summary>
        /// The pages of the wizard, in the order Next moves through them
        /// </summary>
        public WizardPageCollection Pages
        {
            get { return _pages; }
        }

        /// <summary>
        /// The page that is shown
        /// </summary>
        public WizardPage Page
        {
            get { return _page; }
        }

        /// <summary>
        /// Is the Next (or Finish) button enabled
        /// </summary>
        public bool NextEnabled
        {
            get { return _nextButton.Enabled; }
            set { _nextButton.Enabled = value; }
        }

        /// <summary>
        /// Is the Back button enabled
        /// </summary>
        public bool BackEnabled
        {
            get { return _backButton.Enabled; }
            set { _backButton.Enabled = value; }
        }

        /// <summary>
        /// Is the Cancel button enabled
        /// </summary>
        public bool CancelEnabled
        {
            get { return _cancelButton.Enabled; }
            set { _cancelButton.Enabled = value; }
        }

        /// <summary>
        /// Move to the next page, or finish the wizard on the last page or a finish page
        /// </summary>
        public void Next()
        {
            if (_page == null) return;
            int index = _pages.IndexOf(_page);
            bool finish = _page.IsFinishPage || index == _pages.Count - 1;
            PageEventArgs e = new PageEventArgs(finish ? null : _pages[index + 1]);
            _page.OnCloseFromNext(e);
            if (e.Page == null)
            {
                CloseForm();
            }
            else if (e.Page != _page)
            {
                SetPage(e.Page);
                e.Page.OnShowFromNext(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Move back to the previous page
        /// </summary>
        public void Back()
        {
            if (_page == null) return;
            int index = _pages.IndexOf(_page);
            if (index <= 0) return;
            PageEventArgs e = new PageEventArgs(_pages[index - 1]);
            _page.OnCloseFromBack(e);
            if (e.Page != null && e.Page != _page)
            {
                SetPage(e.Page);
                e.Page.OnShowFromBack(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Add a page that was added to Pages to the controls; the first page is shown
        /// </summary>
        internal void OnPageAdded(WizardPage page)
        {
            if (!Controls.Contains(page))
            {
                Controls.Add(page);
            }
            SetPage(_page ?? page);
            PerformLayout();
        }

        /// <summary>
        /// Place the pages above the buttons
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int buttonTop = ClientSize.Height - _nextButton.Height - ButtonMargin;
            foreach (WizardPage page in _pages)
            {
                page.SetBounds(0, 0, ClientSize.Width, buttonTop - ButtonMargin);
            }
            int x = ClientSize.Width - ButtonMargin;
            foreach (Button button in new Button[] { _cancelButton, _nextButton, _backButton })
            {
                x -= button.Width;
                button.Location = new Point(x, buttonTop);
                if (button == _cancelButton)
                {
                    x -= ButtonMargin;
                }
            }
        }

        /// <summary>
        /// Draw the line between the pages and the buttons
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = ClientSize.Height - _nextButton.Height - 2 * ButtonMargin;
            ControlPaint.DrawBorder3D(e.Graphics, 0, y, ClientSize.Width, 2, Border3DStyle.Etched, Border3DSide.Top);
        }

        private Button CreateButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(75, 23);
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Show the given page and hide the others. Next is enabled, and Back unless the page
        /// is the first; Next reads Finish where it will finish the wizard.
        /// </summary>
        private void SetPage(WizardPage page)
        {
            _page = page;
            page.Visible = true;
            foreach (WizardPage other in _pages)
            {
                if (other != page)
                {
                    other.Visible = false;
                }
            }
            int index = _pages.IndexOf(page);
            _backButton.Enabled = index > 0;
            _nextButton.Enabled = true;
            _nextButton.Text = (page.IsFinishPage || index == _pages.Count - 1) ? "&Finish" : "&Next >";
        }

        private void CloseForm()
        {
            Form form = FindForm();
            if (form != null)
            {
                form.Close();
            }
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            Back();
        }

        private void OnNextClick(object sender, EventArgs e)
        {
            Next();
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            CloseForm();
        }
    }
}
