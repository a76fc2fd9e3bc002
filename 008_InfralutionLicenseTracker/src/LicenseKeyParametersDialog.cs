/*
 * Shows a license parameter string in a read-only text box, either raw or passed through
 * LicenseUtilities' VB or CS formatting, and copies whatever is displayed to the clipboard.
 * ShowDialog(string) must be used so the string is stored before the first formatting. The three
 * radio buttons then reformat that same stored string through OnFormatChanged and
 * UpdateFormatting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Licensing;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Displays the license key parameters and allows the user to copy them to the clipboard
    /// </summary>
    public class LicenseKeyParametersDialog : BaseForm
    {
        private Button _okButton;
        private Label _explanationLabel;
        private TextBox _dataText;
        private Button _copyButton;
        private RadioButton _vbFormatButton;
        private GroupBox _formatGroup;
        private RadioButton _unformattedButton;
        private RadioButton _csFormatButton;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Raw parameter string; it stays null until ShowDialog(string) runs, and OnFormatChanged
        /// relies on that to skip formatting.
        /// </summary>
        private string _parameters;

        /// <summary>
        /// Creates a new instance of the dialog and initializes the form
        /// </summary>
        public LicenseKeyParametersDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog
        /// </summary>
        public void ShowDialog(string parameters)
        {
            _parameters = parameters;
            UpdateFormatting();
            // Calls the base parameterless overload, so the form opens modally only after the text
            // box is filled; its DialogResult is discarded.
            ShowDialog();
        }

        /// <summary>
        /// Updates the license parameters based on the selected formatting
        /// </summary>
        private void UpdateFormatting()
        {
            // The VB button starts checked in InitializeComponent, so the first display uses VB
            // formatting. Formatted output turns word wrap off and raw text turns it on.
            if (_vbFormatButton.Checked)
            {
                _dataText.Text = LicenseUtilities.FormatVBParameters(_parameters);
                _dataText.WordWrap = false;
            }
            else if (_csFormatButton.Checked)
            {
                _dataText.Text = LicenseUtilities.FormatCSParameters(_parameters);
                _dataText.WordWrap = false;
            }
            else
            {
                _dataText.Text = _parameters;
                _dataText.WordWrap = true;
            }
        }

        private void _copyButton_Click(object sender, EventArgs e)
        {
            // Copies the text box contents, so the clipboard gets the currently selected format
            // rather than the raw string.
            System.Windows.Forms.Clipboard.SetDataObject(_dataText.Text);
        }

        /// <summary>
        /// Called when the format is changed, to update the display
        /// </summary>
        private void OnFormatChanged(object sender, EventArgs e)
        {
            if (_parameters == null) return;
            RadioButton button = sender as RadioButton;
            // CheckedChanged fires both for the button being unchecked and for the one being
            // checked; acting only on the checked one formats once per switch.
            if (button.Checked)
                UpdateFormatting();
        }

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseKeyParametersDialog));
            this._okButton = new System.Windows.Forms.Button();
            this._explanationLabel = new System.Windows.Forms.Label();
            this._dataText = new System.Windows.Forms.TextBox();
            this._copyButton = new System.Windows.Forms.Button();
            this._vbFormatButton = new System.Windows.Forms.RadioButton();
            this._formatGroup = new System.Windows.Forms.GroupBox();
            this._unformattedButton = new System.Windows.Forms.RadioButton();
            this._csFormatButton = new System.Windows.Forms.RadioButton();
            this._formatGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            // 
            // _explanationLabel
            // 
            resources.ApplyResources(this._explanationLabel, "_explanationLabel");
            this._explanationLabel.Name = "_explanationLabel";
            // 
            // _dataText
            // 
            resources.ApplyResources(this._dataText, "_dataText");
            this._dataText.BackColor = System.Drawing.SystemColors.Window;
            this._dataText.Name = "_dataText";
            this._dataText.ReadOnly = true;
            // 
            // _copyButton
            // 
            resources.ApplyResources(this._copyButton, "_copyButton");
            this._copyButton.Name = "_copyButton";
            this._copyButton.Click += new System.EventHandler(this._copyButton_Click);
            // 
            // _vbFormatButton
            // 
            resources.ApplyResources(this._vbFormatButton, "_vbFormatButton");
            this._vbFormatButton.Checked = true;
            this._vbFormatButton.Name = "_vbFormatButton";
            this._vbFormatButton.TabStop = true;
            this._vbFormatButton.UseVisualStyleBackColor = true;
            this._vbFormatButton.CheckedChanged += new System.EventHandler(this.OnFormatChanged);
            // 
            // _formatGroup
            // 
            this._formatGroup.Controls.Add(this._unformattedButton);
            this._formatGroup.Controls.Add(this._csFormatButton);
            this._formatGroup.Controls.Add(this._vbFormatButton);
            resources.ApplyResources(this._formatGroup, "_formatGroup");
            this._formatGroup.Name = "_formatGroup";
            this._formatGroup.TabStop = false;
            // 
            // _unformattedButton
            // 
            resources.ApplyResources(this._unformattedButton, "_unformattedButton");
            this._unformattedButton.Name = "_unformattedButton";
            this._unformattedButton.UseVisualStyleBackColor = true;
            this._unformattedButton.CheckedChanged += new System.EventHandler(this.OnFormatChanged);
            // 
            // _csFormatButton
            // 
            resources.ApplyResources(this._csFormatButton, "_csFormatButton");
            this._csFormatButton.Name = "_csFormatButton";
            this._csFormatButton.UseVisualStyleBackColor = true;
            this._csFormatButton.CheckedChanged += new System.EventHandler(this.OnFormatChanged);
            // 
            // LicenseKeyParametersDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._formatGroup);
            this.Controls.Add(this._copyButton);
            this.Controls.Add(this._dataText);
            this.Controls.Add(this._explanationLabel);
            this.Controls.Add(this._okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseKeyParametersDialog";
            this._formatGroup.ResumeLayout(false);
            this._formatGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
