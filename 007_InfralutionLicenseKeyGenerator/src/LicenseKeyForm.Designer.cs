namespace Infralution.LicenseKeyGenerator
{
    partial class LicenseKeyForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseKeyForm));
            this._numUpDown = new System.Windows.Forms.NumericUpDown();
            this._productLabel = new System.Windows.Forms.Label();
            this._serialNoUpDown = new System.Windows.Forms.NumericUpDown();
            this._serialNoLabel = new System.Windows.Forms.Label();
            this._productInfo = new System.Windows.Forms.TextBox();
            this._numLabel = new System.Windows.Forms.Label();
            this._keysText = new System.Windows.Forms.TextBox();
            this._copyButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._generateButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._numUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._serialNoUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _numUpDown
            // 
            resources.ApplyResources(this._numUpDown, "_numUpDown");
            this._numUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._numUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numUpDown.Name = "_numUpDown";
            this._numUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numUpDown.ValueChanged += new System.EventHandler(this._numUpDown_ValueChanged);
            // 
            // _productLabel
            // 
            resources.ApplyResources(this._productLabel, "_productLabel");
            this._productLabel.Name = "_productLabel";
            // 
            // _serialNoUpDown
            // 
            resources.ApplyResources(this._serialNoUpDown, "_serialNoUpDown");
            this._serialNoUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this._serialNoUpDown.Name = "_serialNoUpDown";
            // 
            // _serialNoLabel
            // 
            resources.ApplyResources(this._serialNoLabel, "_serialNoLabel");
            this._serialNoLabel.Name = "_serialNoLabel";
            // 
            // _productInfo
            // 
            resources.ApplyResources(this._productInfo, "_productInfo");
            this._productInfo.Name = "_productInfo";
            // 
            // _numLabel
            // 
            resources.ApplyResources(this._numLabel, "_numLabel");
            this._numLabel.Name = "_numLabel";
            // 
            // _keysText
            // 
            resources.ApplyResources(this._keysText, "_keysText");
            this._keysText.BackColor = System.Drawing.SystemColors.Window;
            this._keysText.Name = "_keysText";
            this._keysText.ReadOnly = true;
            // 
            // _copyButton
            // 
            resources.ApplyResources(this._copyButton, "_copyButton");
            this._copyButton.Name = "_copyButton";
            this._copyButton.Click += new System.EventHandler(this._copyButton_Click);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            // 
            // _generateButton
            // 
            resources.ApplyResources(this._generateButton, "_generateButton");
            this._generateButton.Name = "_generateButton";
            this._generateButton.Click += new System.EventHandler(this._generateButton_Click);
            // 
            // LicenseKeyForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._generateButton);
            this.Controls.Add(this._copyButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._keysText);
            this.Controls.Add(this._numUpDown);
            this.Controls.Add(this._productLabel);
            this.Controls.Add(this._serialNoUpDown);
            this.Controls.Add(this._serialNoLabel);
            this.Controls.Add(this._productInfo);
            this.Controls.Add(this._numLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseKeyForm";
            ((System.ComponentModel.ISupportInitialize)(this._numUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._serialNoUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.NumericUpDown _numUpDown;
        private System.Windows.Forms.Label _productLabel;
        private System.Windows.Forms.NumericUpDown _serialNoUpDown;
        private System.Windows.Forms.Label _serialNoLabel;
        private System.Windows.Forms.TextBox _productInfo;
        private System.Windows.Forms.Label _numLabel;
        private System.Windows.Forms.TextBox _keysText;
        private System.Windows.Forms.Button _copyButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _generateButton;
    }

    #endregion
}
