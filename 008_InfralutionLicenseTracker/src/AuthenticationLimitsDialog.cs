/*
 * A modal form that asks for a single number. The caller sets MaxAuthentications, shows the form
 * and reads the value back after OK. The OK and Cancel buttons set DialogResult, and Enter and
 * Escape are mapped to them.
 */
using System.Windows.Forms;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog asking for the number of computers the selected license keys may be authenticated on
    /// </summary>
    public class AuthenticationLimitsDialog : BaseForm
    {
        #region Member Variables

        private Label _maxAuthenticationsLabel;
        private NumericUpDown _maxAuthenticationsUpDown;
        private Button _okButton;
        private Button _cancelButton;
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// Create a new dialog
        /// </summary>
        public AuthenticationLimitsDialog()
        {
            InitializeComponent();
        }

        #region Public Interface

        /// <summary>
        /// The maximum number of authentications allowed for each key
        /// </summary>
        public int MaxAuthentications
        {
            // The control holds a decimal; the cast drops any fraction, and since Maximum is set
            // to 1000000, the result always fits in an int.
            get { return (int)_maxAuthenticationsUpDown.Value; }
            // NumericUpDown rejects a value outside Minimum..Maximum with
            // ArgumentOutOfRangeException, so callers must pass at most 1000000 and no less than
            // the control's minimum.
            set { _maxAuthenticationsUpDown.Value = value; }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationLimitsDialog));
            this._maxAuthenticationsLabel = new System.Windows.Forms.Label();
            this._maxAuthenticationsUpDown = new System.Windows.Forms.NumericUpDown();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._maxAuthenticationsUpDown)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this._maxAuthenticationsLabel, "_maxAuthenticationsLabel");
            this._maxAuthenticationsLabel.Name = "_maxAuthenticationsLabel";
            resources.ApplyResources(this._maxAuthenticationsUpDown, "_maxAuthenticationsUpDown");
            this._maxAuthenticationsUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this._maxAuthenticationsUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this._maxAuthenticationsUpDown.Name = "_maxAuthenticationsUpDown";
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // AuthenticationLimitsDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._maxAuthenticationsLabel);
            this.Controls.Add(this._maxAuthenticationsUpDown);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "AuthenticationLimitsDialog";
            ((System.ComponentModel.ISupportInitialize)(this._maxAuthenticationsUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
