using System.Windows.Forms;

namespace Infralution.Controls
{
    /// <summary>
    /// Common base class for the forms of the applications
    /// </summary>
    public class BaseForm : Form
    {
        /// <summary>
        /// Create a new instance
        /// </summary>
        public BaseForm()
        {
        }
    }
}
