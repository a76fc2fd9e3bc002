using System;

namespace Infralution.Controls.Wizard
{
    /// <summary>
    /// Delegate for handling the CloseFromNext and CloseFromBack events of a wizard page
    /// </summary>
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>
    /// Arguments for the CloseFromNext and CloseFromBack events of a wizard page
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        private WizardPage _page;

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="page">The page the wizard moves to unless a handler changes it</param>
        public PageEventArgs(WizardPage page)
        {
            _page = page;
        }

        /// <summary>
        /// The page the wizard moves to. A handler may set another page, or the page being
        /// closed to keep the user on it. Null when Next finishes the wizard.
        /// </summary>
        public WizardPage Page
        {
            get { return _page; }
            set { _page = value; }
        }
    }
}
