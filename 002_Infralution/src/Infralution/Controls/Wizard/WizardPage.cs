using System;
using System.Windows.Forms;

namespace Infralution.Controls.Wizard
{
    /// <summary>
    /// A page of a Wizard. The wizard shows one page at a time and raises the events of the
    /// page as the user moves between them.
    /// </summary>
    public class WizardPage : UserControl
    {
        private bool _isFinishPage;

        /// <summary>
        /// Raised when the user moves from this page to the next one. A handler may change the
        /// page that is shown next.
        /// </summary>
        public event PageEventHandler CloseFromNext;

        /// <summary>
        /// Raised when the user moves from this page back to the previous one. A handler may
        /// change the page that is shown.
        /// </summary>
        public event PageEventHandler CloseFromBack;

        /// <summary>
        /// Raised when this page is shown by moving next
        /// </summary>
        public event EventHandler ShowFromNext;

        /// <summary>
        /// Raised when this page is shown by moving back
        /// </summary>
        public event EventHandler ShowFromBack;

        /// <summary>
        /// Does the Next button finish the wizard on this page. Next always finishes on the
        /// last page.
        /// </summary>
        public bool IsFinishPage
        {
            get { return _isFinishPage; }
            set { _isFinishPage = value; }
        }

        /// <summary>
        /// Raise the CloseFromNext event
        /// </summary>
        protected internal virtual void OnCloseFromNext(PageEventArgs e)
        {
            if (CloseFromNext != null)
            {
                CloseFromNext(this, e);
            }
        }

        /// <summary>
        /// Raise the CloseFromBack event
        /// </summary>
        protected internal virtual void OnCloseFromBack(PageEventArgs e)
        {
            if (CloseFromBack != null)
            {
                CloseFromBack(this, e);
            }
        }

        /// <summary>
        /// Raise the ShowFromNext event
        /// </summary>
        protected internal virtual void OnShowFromNext(EventArgs e)
        {
            if (ShowFromNext != null)
            {
                ShowFromNext(this, e);
            }
        }

        /// <summary>
        /// Raise the ShowFromBack event
        /// </summary>
        protected internal virtual void OnShowFromBack(EventArgs e)
        {
            if (ShowFromBack != null)
            {
                ShowFromBack(this, e);
            }
        }
    }
}
