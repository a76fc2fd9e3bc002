/*
 * Shows a modal, read-only dialog that displays license file parameters as VB-formatted,
 * C#-formatted or raw text, and lets the user copy that text to the clipboard. ShowDialog(string)
 * stores the parameters, renders them for the checked radio button, and then opens the form. Each
 * radio button's CheckedChanged event re-renders the text from the stored parameters. The copy
 * button takes whatever text is currently shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Licensing;

namespace Infralution.LicenseKeyGenerator
{
    /// <summary>
    /// Allows viewing of the license file parameters in a format suitable for
    /// cutting and pasting
    /// </summary>
    public class ParametersForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The license file parameters
        /// </summary>
        private string _parameters;

        public ParametersForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Show the parameters in this form
        /// </summary>
        public void ShowDialog(string parameters)
        {
            // Must be set before UpdateFormatting, which reads this field rather than taking an
            // argument.
            _parameters = parameters;
            UpdateFormatting();
            // Blocks until the dialog closes, and its DialogResult is discarded.
            base.ShowDialog();
        }

        /// <summary>
        /// Update the formatting on the parameters
        /// </summary>
        private void UpdateFormatting()
        {
            // The VB button is checked in the designer, so the first display uses the VB format
            // unless the user has already switched.
            if (_vbFormatButton.Checked)
            {
                _dataText.Text = LicenseUtilities.FormatVBParameters(_parameters);
                // Wrapping is off for both formatted views and on only for the raw string.
                _dataText.WordWrap = false;
            }
            else if (_csFormatButton.Checked)
            {
                _dataText.Text = LicenseUtilities.FormatCSParameters(_parameters);
                _dataText.WordWrap = false;;
            }
            else
            {
                _dataText.Text = _parameters;
                _dataText.WordWrap = true;
            }
        }

        /// <summary>
        /// Copy the parameters to the clipboard
        /// </summary>
        private void _copyButton_Click(object sender, System.EventArgs e)
        {
            // Copies the displayed text, so the clipboard receives the format that is currently
            // selected.
            Clipboard.SetDataObject(_dataText.Text);
        }

        /// <summary>
        /// Called when the format has been changed
        /// </summary>
        private void OnFormatChanged(object sender, EventArgs e)
        {
            // Before ShowDialog(string) supplies parameters, there is nothing to format.
            if (_parameters == null)
                return;

            RadioButton button = sender as RadioButton;
            // A switch raises CheckedChanged on both the old and the new button, so acting only on
            // the checked one formats the text once per switch.
            if (button.Checked)
                UpdateFormatting();
        }


        /// <summary>
        /// Cleanup any resources being used
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Designer components are released only on explicit disposal, and only if a
                // container exists.
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersForm));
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
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._okButton, "_okButton");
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
            this._vbFormatButton.CheckedChanged += new EventHandler(OnFormatChanged);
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
            this._unformattedButton.CheckedChanged += new EventHandler(OnFormatChanged);
            // 
            // _csFormatButton
            // 
			resources.ApplyResources(this._csFormatButton, "_csFormatButton");
            this._csFormatButton.Name = "_csFormatButton";
            this._csFormatButton.UseVisualStyleBackColor = true;
            this._csFormatButton.CheckedChanged += new EventHandler(OnFormatChanged);
            // 
            // ParametersForm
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
            this.Name = "ParametersForm";
            this._formatGroup.ResumeLayout(false);
            this._formatGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Label _explanationLabel;
        private System.Windows.Forms.TextBox _dataText;
        private System.Windows.Forms.Button _copyButton;
        private System.Windows.Forms.RadioButton _vbFormatButton;
        private System.Windows.Forms.GroupBox _formatGroup;
        private System.Windows.Forms.RadioButton _unformattedButton;
        private System.Windows.Forms.RadioButton _csFormatButton;
        private System.ComponentModel.Container components;
    }
}
