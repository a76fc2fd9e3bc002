using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Shows the name of the License Tracker and the version of the suite
    /// </summary>
    public class AboutDialog : BaseForm
    {
        private Label _label;
        private Button _okButton;

        /// <summary>
        /// Create the dialog
        /// </summary>
        public AboutDialog()
        {
            _label = new Label();
            _label.Location = new Point(12, 12);
            _label.Size = new Size(336, 90);
            // the version of the suite, which its Infralution library takes from SharedAssemblyInfo.cs
            _label.Text = string.Format(Resources.AboutText, typeof(BaseForm).Assembly.GetName().Version.ToString(3));
            _okButton = new Button();
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Location = new Point(273, 110);
            _okButton.Size = new Size(75, 25);
            _okButton.Text = "OK";
            this.AcceptButton = _okButton;
            this.CancelButton = _okButton;
            this.ClientSize = new Size(360, 147);
            this.Controls.Add(_label);
            this.Controls.Add(_okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About License Tracker";
        }
    }
}
