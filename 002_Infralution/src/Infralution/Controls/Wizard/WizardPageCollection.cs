using System.Collections.ObjectModel;

namespace Infralution.Controls.Wizard
{
    /// <summary>
    /// The pages of a Wizard, in the order Next moves through them
    /// </summary>
    public class WizardPageCollection : Collection<WizardPage>
    {
        private Wizard _wizard;

        /// <summary>
        /// Create the collection of the given wizard
        /// </summary>
        internal WizardPageCollection(Wizard wizard)
        {
            _wizard = wizard;
        }

        /// <summary>
        /// Add the given pages in order
        /// </summary>
        public void AddRange(WizardPage[] pages)
        {
            foreach (WizardPage page in pages)
            {
                Add(page);
            }
        }

        /// <summary>
        /// Add the page to the wizard's controls too
        /// </summary>
        protected override void InsertItem(int index, WizardPage item)
        {
            base.InsertItem(index, item);
            _wizard.OnPageAdded(item);
        }
    }
}
