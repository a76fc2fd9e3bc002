namespace Infralution.LicenseTracker.Installer
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._wizard = new Infralution.Controls.Wizard.Wizard();
            this._sqlPage = new Infralution.Controls.Wizard.WizardPage();
            this._sqlServerCombo = new System.Windows.Forms.ComboBox();
            this._sqlLoginPanel = new System.Windows.Forms.Panel();
            this._savePasswordCheck = new System.Windows.Forms.CheckBox();
            this._encryptSettingsCheck = new System.Windows.Forms.CheckBox();
            this._sqlPasswordText = new System.Windows.Forms.TextBox();
            this._sqlPasswordLabel = new System.Windows.Forms.Label();
            this._sqlUserText = new System.Windows.Forms.TextBox();
            this._sqlUserLabel = new System.Windows.Forms.Label();
            this._sqlIntegratedCheck = new System.Windows.Forms.CheckBox();
            this._sqlDatabaseText = new System.Windows.Forms.TextBox();
            this._sqlDatabaseLabel = new System.Windows.Forms.Label();
            this._sqlServerLabel = new System.Windows.Forms.Label();
            this._sqlHeader = new Infralution.Controls.Wizard.Header();
            this._accessPage = new Infralution.Controls.Wizard.WizardPage();
            this._accessBrowseButton = new System.Windows.Forms.Button();
            this._accessPathText = new System.Windows.Forms.TextBox();
            this._accessPathLabel = new System.Windows.Forms.Label();
            this._accessHeader = new Infralution.Controls.Wizard.Header();
            this._databaseTypePage = new Infralution.Controls.Wizard.WizardPage();
            this._dbTypeSqlButton = new System.Windows.Forms.RadioButton();
            this._dbTypeAccessButton = new System.Windows.Forms.RadioButton();
            this._databaseTypeHeader = new Infralution.Controls.Wizard.Header();
            this._infoPage = new Infralution.Controls.Wizard.WizardPage();
            this._info = new Infralution.Controls.Wizard.InfoPage();
            this._progressPage = new Infralution.Controls.Wizard.WizardPage();
            this._progressLabel = new System.Windows.Forms.Label();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._progressHeader = new Infralution.Controls.Wizard.Header();
            this._upgradePage = new Infralution.Controls.Wizard.WizardPage();
            this._v4UpgradeLabel = new System.Windows.Forms.Label();
            this._noUpgradeButton = new System.Windows.Forms.RadioButton();
            this._upgradeYesButton = new System.Windows.Forms.RadioButton();
            this._upgradeHeader = new Infralution.Controls.Wizard.Header();
            this._copyExistingPage = new Infralution.Controls.Wizard.WizardPage();
            this._copyExistingNoButton = new System.Windows.Forms.RadioButton();
            this._copyExistingYesButton = new System.Windows.Forms.RadioButton();
            this._copyExistingHeader = new Infralution.Controls.Wizard.Header();
            this._accessButton = new System.Windows.Forms.RadioButton();
            this._wizard.SuspendLayout();
            this._sqlPage.SuspendLayout();
            this._sqlLoginPanel.SuspendLayout();
            this._accessPage.SuspendLayout();
            this._databaseTypePage.SuspendLayout();
            this._infoPage.SuspendLayout();
            this._progressPage.SuspendLayout();
            this._upgradePage.SuspendLayout();
            this._copyExistingPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // _wizard
            // 
            this._wizard.Controls.Add(this._infoPage);
            this._wizard.Controls.Add(this._databaseTypePage);
            this._wizard.Controls.Add(this._accessPage);
            this._wizard.Controls.Add(this._sqlPage);
            this._wizard.Controls.Add(this._progressPage);
            this._wizard.Controls.Add(this._upgradePage);
            this._wizard.Controls.Add(this._copyExistingPage);
            resources.ApplyResources(this._wizard, "_wizard");
            this._wizard.Name = "_wizard";
            this._wizard.Pages.AddRange(new Infralution.Controls.Wizard.WizardPage[] {
            this._infoPage,
            this._databaseTypePage,
            this._accessPage,
            this._sqlPage,
            this._copyExistingPage,
            this._upgradePage,
            this._progressPage});
            // 
            // _sqlPage
            // 
            this._sqlPage.Controls.Add(this._sqlServerCombo);
            this._sqlPage.Controls.Add(this._sqlLoginPanel);
            this._sqlPage.Controls.Add(this._sqlIntegratedCheck);
            this._sqlPage.Controls.Add(this._sqlDatabaseText);
            this._sqlPage.Controls.Add(this._sqlDatabaseLabel);
            this._sqlPage.Controls.Add(this._sqlServerLabel);
            this._sqlPage.Controls.Add(this._sqlHeader);
            resources.ApplyResources(this._sqlPage, "_sqlPage");
            this._sqlPage.IsFinishPage = false;
            this._sqlPage.Name = "_sqlPage";
            this._sqlPage.CloseFromNext += new Infralution.Controls.Wizard.PageEventHandler(this._sqlPage_CloseFromNext);
            this._sqlPage.CloseFromBack += new Infralution.Controls.Wizard.PageEventHandler(this._sqlPage_CloseFromBack);
            // 
            // _sqlServerCombo
            // 
            resources.ApplyResources(this._sqlServerCombo, "_sqlServerCombo");
            this._sqlServerCombo.FormattingEnabled = true;
            this._sqlServerCombo.Name = "_sqlServerCombo";
            // 
            // _sqlLoginPanel
            // 
            resources.ApplyResources(this._sqlLoginPanel, "_sqlLoginPanel");
            this._sqlLoginPanel.Controls.Add(this._savePasswordCheck);
            this._sqlLoginPanel.Controls.Add(this._encryptSettingsCheck);
            this._sqlLoginPanel.Controls.Add(this._sqlPasswordText);
            this._sqlLoginPanel.Controls.Add(this._sqlPasswordLabel);
            this._sqlLoginPanel.Controls.Add(this._sqlUserText);
            this._sqlLoginPanel.Controls.Add(this._sqlUserLabel);
            this._sqlLoginPanel.Name = "_sqlLoginPanel";
            // 
            // _savePasswordCheck
            // 
            resources.ApplyResources(this._savePasswordCheck, "_savePasswordCheck");
            this._savePasswordCheck.Checked = true;
            this._savePasswordCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this._savePasswordCheck.Name = "_savePasswordCheck";
            this._savePasswordCheck.UseVisualStyleBackColor = true;
            // 
            // _encryptSettingsCheck
            // 
            resources.ApplyResources(this._encryptSettingsCheck, "_encryptSettingsCheck");
            this._encryptSettingsCheck.Checked = true;
            this._encryptSettingsCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this._encryptSettingsCheck.Name = "_encryptSettingsCheck";
            this._encryptSettingsCheck.UseVisualStyleBackColor = true;
            // 
            // _sqlPasswordText
            // 
            resources.ApplyResources(this._sqlPasswordText, "_sqlPasswordText");
            this._sqlPasswordText.Name = "_sqlPasswordText";
            this._sqlPasswordText.UseSystemPasswordChar = true;
            // 
            // _sqlPasswordLabel
            // 
            resources.ApplyResources(this._sqlPasswordLabel, "_sqlPasswordLabel");
            this._sqlPasswordLabel.Name = "_sqlPasswordLabel";
            // 
            // _sqlUserText
            // 
            resources.ApplyResources(this._sqlUserText, "_sqlUserText");
            this._sqlUserText.Name = "_sqlUserText";
            // 
            // _sqlUserLabel
            // 
            resources.ApplyResources(this._sqlUserLabel, "_sqlUserLabel");
            this._sqlUserLabel.Name = "_sqlUserLabel";
            // 
            // _sqlIntegratedCheck
            // 
            resources.ApplyResources(this._sqlIntegratedCheck, "_sqlIntegratedCheck");
            this._sqlIntegratedCheck.Checked = true;
            this._sqlIntegratedCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this._sqlIntegratedCheck.Name = "_sqlIntegratedCheck";
            this._sqlIntegratedCheck.UseVisualStyleBackColor = true;
            this._sqlIntegratedCheck.CheckedChanged += new System.EventHandler(this._sqlIntegratedCheck_CheckedChanged);
            // 
            // _sqlDatabaseText
            // 
            resources.ApplyResources(this._sqlDatabaseText, "_sqlDatabaseText");
            this._sqlDatabaseText.Name = "_sqlDatabaseText";
            // 
            // _sqlDatabaseLabel
            // 
            resources.ApplyResources(this._sqlDatabaseLabel, "_sqlDatabaseLabel");
            this._sqlDatabaseLabel.Name = "_sqlDatabaseLabel";
            // 
            // _sqlServerLabel
            // 
            resources.ApplyResources(this._sqlServerLabel, "_sqlServerLabel");
            this._sqlServerLabel.Name = "_sqlServerLabel";
            // 
            // _sqlHeader
            // 
            this._sqlHeader.BackColor = System.Drawing.SystemColors.Control;
            this._sqlHeader.CausesValidation = false;
            resources.ApplyResources(this._sqlHeader, "_sqlHeader");
            this._sqlHeader.Image = Infralution.LicenseTracker.Installer.Properties.Resources.Installer_48;
            this._sqlHeader.Name = "_sqlHeader";
            // 
            // _accessPage
            // 
            this._accessPage.Controls.Add(this._accessBrowseButton);
            this._accessPage.Controls.Add(this._accessPathText);
            this._accessPage.Controls.Add(this._accessPathLabel);
            this._accessPage.Controls.Add(this._accessHeader);
            resources.ApplyResources(this._accessPage, "_accessPage");
            this._accessPage.IsFinishPage = false;
            this._accessPage.Name = "_accessPage";
            this._accessPage.CloseFromNext += new Infralution.Controls.Wizard.PageEventHandler(this._accessPage_CloseFromNext);
            this._accessPage.CloseFromBack += new Infralution.Controls.Wizard.PageEventHandler(this._accessPage_CloseFromBack);
            this._accessPage.ShowFromBack += new System.EventHandler(this._accessPage_ShowFromBack);
            // 
            // _accessBrowseButton
            // 
            resources.ApplyResources(this._accessBrowseButton, "_accessBrowseButton");
            this._accessBrowseButton.Name = "_accessBrowseButton";
            this._accessBrowseButton.UseVisualStyleBackColor = true;
            this._accessBrowseButton.Click += new System.EventHandler(this._accessBrowseButton_Click);
            // 
            // _accessPathText
            // 
            resources.ApplyResources(this._accessPathText, "_accessPathText");
            this._accessPathText.Name = "_accessPathText";
            // 
            // _accessPathLabel
            // 
            resources.ApplyResources(this._accessPathLabel, "_accessPathLabel");
            this._accessPathLabel.Name = "_accessPathLabel";
            // 
            // _accessHeader
            // 
            this._accessHeader.BackColor = System.Drawing.SystemColors.Control;
            this._accessHeader.CausesValidation = false;
            resources.ApplyResources(this._accessHeader, "_accessHeader");
            this._accessHeader.Image = Infralution.LicenseTracker.Installer.Properties.Resources.Installer_48;
            this._accessHeader.Name = "_accessHeader";
            // 
            // _databaseTypePage
            // 
            this._databaseTypePage.Controls.Add(this._dbTypeSqlButton);
            this._databaseTypePage.Controls.Add(this._dbTypeAccessButton);
            this._databaseTypePage.Controls.Add(this._databaseTypeHeader);
            resources.ApplyResources(this._databaseTypePage, "_databaseTypePage");
            this._databaseTypePage.IsFinishPage = false;
            this._databaseTypePage.Name = "_databaseTypePage";
            this._databaseTypePage.CloseFromNext += new Infralution.Controls.Wizard.PageEventHandler(this._databaseTypePage_CloseFromNext);
            // 
            // _dbTypeSqlButton
            // 
            resources.ApplyResources(this._dbTypeSqlButton, "_dbTypeSqlButton");
            this._dbTypeSqlButton.Name = "_dbTypeSqlButton";
            this._dbTypeSqlButton.UseVisualStyleBackColor = true;
            // 
            // _dbTypeAccessButton
            // 
            resources.ApplyResources(this._dbTypeAccessButton, "_dbTypeAccessButton");
            this._dbTypeAccessButton.Checked = true;
            this._dbTypeAccessButton.Name = "_dbTypeAccessButton";
            this._dbTypeAccessButton.TabStop = true;
            this._dbTypeAccessButton.UseVisualStyleBackColor = true;
            // 
            // _databaseTypeHeader
            // 
            this._databaseTypeHeader.BackColor = System.Drawing.SystemColors.Control;
            this._databaseTypeHeader.CausesValidation = false;
            resources.ApplyResources(this._databaseTypeHeader, "_databaseTypeHeader");
            this._databaseTypeHeader.Image = Infralution.LicenseTracker.Installer.Properties.Resources.Installer_48;
            this._databaseTypeHeader.Name = "_databaseTypeHeader";
            // 
            // _infoPage
            // 
            this._infoPage.Controls.Add(this._info);
            resources.ApplyResources(this._infoPage, "_infoPage");
            this._infoPage.IsFinishPage = false;
            this._infoPage.Name = "_infoPage";
            // 
            // _info
            // 
            this._info.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this._info, "_info");
            this._info.Image = Infralution.LicenseTracker.Installer.Properties.Resources.SideBar;
            this._info.Name = "_info";
            // 
            // _progressPage
            // 
            this._progressPage.Controls.Add(this._progressLabel);
            this._progressPage.Controls.Add(this._progressBar);
            this._progressPage.Controls.Add(this._progressHeader);
            resources.ApplyResources(this._progressPage, "_progressPage");
            this._progressPage.IsFinishPage = false;
            this._progressPage.Name = "_progressPage";
            this._progressPage.ShowFromNext += new System.EventHandler(this._progressPage_ShowFromNext);
            // 
            // _progressLabel
            // 
            resources.ApplyResources(this._progressLabel, "_progressLabel");
            this._progressLabel.Name = "_progressLabel";
            // 
            // _progressBar
            // 
            resources.ApplyResources(this._progressBar, "_progressBar");
            this._progressBar.Name = "_progressBar";
            // 
            // _progressHeader
            // 
            this._progressHeader.BackColor = System.Drawing.SystemColors.Control;
            this._progressHeader.CausesValidation = false;
            resources.ApplyResources(this._progressHeader, "_progressHeader");
            this._progressHeader.Image = Infralution.LicenseTracker.Installer.Properties.Resources.Installer_48;
            this._progressHeader.Name = "_progressHeader";
            // 
            // _upgradePage
            // 
            this._upgradePage.Controls.Add(this._v4UpgradeLabel);
            this._upgradePage.Controls.Add(this._noUpgradeButton);
            this._upgradePage.Controls.Add(this._upgradeYesButton);
            this._upgradePage.Controls.Add(this._upgradeHeader);
            resources.ApplyResources(this._upgradePage, "_upgradePage");
            this._upgradePage.IsFinishPage = false;
            this._upgradePage.Name = "_upgradePage";
            this._upgradePage.ShowFromBack += new System.EventHandler(this._upgradePage_ShowFromBack);
            this._upgradePage.ShowFromNext += new System.EventHandler(this._upgradePage_ShowFromNext);
            // 
            // _v4UpgradeLabel
            // 
            this._v4UpgradeLabel.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            resources.ApplyResources(this._v4UpgradeLabel, "_v4UpgradeLabel");
            this._v4UpgradeLabel.Name = "_v4UpgradeLabel";
            // 
            // _noUpgradeButton
            // 
            resources.ApplyResources(this._noUpgradeButton, "_noUpgradeButton");
            this._noUpgradeButton.Checked = true;
            this._noUpgradeButton.Name = "_noUpgradeButton";
            this._noUpgradeButton.TabStop = true;
            this._noUpgradeButton.UseVisualStyleBackColor = true;
            // 
            // _upgradeYesButton
            // 
            resources.ApplyResources(this._upgradeYesButton, "_upgradeYesButton");
            this._upgradeYesButton.Name = "_upgradeYesButton";
            this._upgradeYesButton.UseVisualStyleBackColor = true;
            this._upgradeYesButton.CheckedChanged += new System.EventHandler(this._upgradeYesButton_CheckedChanged);
            // 
            // _upgradeHeader
            // 
            this._upgradeHeader.BackColor = System.Drawing.SystemColors.Control;
            this._upgradeHeader.CausesValidation = false;
            resources.ApplyResources(this._upgradeHeader, "_upgradeHeader");
            this._upgradeHeader.Image = Infralution.LicenseTracker.Installer.Properties.Resources.Installer_48;
            this._upgradeHeader.Name = "_upgradeHeader";
            // 
            // _copyExistingPage
            // 
            this._copyExistingPage.Controls.Add(this._copyExistingNoButton);
            this._copyExistingPage.Controls.Add(this._copyExistingYesButton);
            this._copyExistingPage.Controls.Add(this._copyExistingHeader);
            resources.ApplyResources(this._copyExistingPage, "_copyExistingPage");
            this._copyExistingPage.IsFinishPage = false;
            this._copyExistingPage.Name = "_copyExistingPage";
            this._copyExistingPage.CloseFromNext += new Infralution.Controls.Wizard.PageEventHandler(this._copyExistingPage_CloseFromNext);
            this._copyExistingPage.CloseFromBack += new Infralution.Controls.Wizard.PageEventHandler(this._copyExistingPage_CloseFromBack);
            this._copyExistingPage.ShowFromBack += new System.EventHandler(this._copyExistingPage_ShowFromBack);
            this._copyExistingPage.ShowFromNext += new System.EventHandler(this._copyExistingPage_ShowFromNext);
            // 
            // _copyExistingNoButton
            // 
            resources.ApplyResources(this._copyExistingNoButton, "_copyExistingNoButton");
            this._copyExistingNoButton.Name = "_copyExistingNoButton";
            this._copyExistingNoButton.UseVisualStyleBackColor = true;
            // 
            // _copyExistingYesButton
            // 
            resources.ApplyResources(this._copyExistingYesButton, "_copyExistingYesButton");
            this._copyExistingYesButton.Checked = true;
            this._copyExistingYesButton.Name = "_copyExistingYesButton";
            this._copyExistingYesButton.TabStop = true;
            this._copyExistingYesButton.UseVisualStyleBackColor = true;
            // 
            // _copyExistingHeader
            // 
            this._copyExistingHeader.BackColor = System.Drawing.SystemColors.Control;
            this._copyExistingHeader.CausesValidation = false;
            resources.ApplyResources(this._copyExistingHeader, "_copyExistingHeader");
            this._copyExistingHeader.Image = Infralution.LicenseTracker.Installer.Properties.Resources.Installer_48;
            this._copyExistingHeader.Name = "_copyExistingHeader";
            // 
            // _accessButton
            // 
            resources.ApplyResources(this._accessButton, "_accessButton");
            this._accessButton.Checked = true;
            this._accessButton.Name = "_accessButton";
            this._accessButton.TabStop = true;
            this._accessButton.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._wizard);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this._wizard.ResumeLayout(false);
            this._wizard.PerformLayout();
            this._sqlPage.ResumeLayout(false);
            this._sqlPage.PerformLayout();
            this._sqlLoginPanel.ResumeLayout(false);
            this._sqlLoginPanel.PerformLayout();
            this._accessPage.ResumeLayout(false);
            this._accessPage.PerformLayout();
            this._databaseTypePage.ResumeLayout(false);
            this._databaseTypePage.PerformLayout();
            this._infoPage.ResumeLayout(false);
            this._progressPage.ResumeLayout(false);
            this._progressPage.PerformLayout();
            this._upgradePage.ResumeLayout(false);
            this._upgradePage.PerformLayout();
            this._copyExistingPage.ResumeLayout(false);
            this._copyExistingPage.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Infralution.Controls.Wizard.Wizard _wizard;
        private Infralution.Controls.Wizard.WizardPage _databaseTypePage;
        private Infralution.Controls.Wizard.Header _databaseTypeHeader;
        private Infralution.Controls.Wizard.WizardPage _infoPage;
        private Infralution.Controls.Wizard.InfoPage _info;
        private System.Windows.Forms.RadioButton _dbTypeSqlButton;
        private System.Windows.Forms.RadioButton _dbTypeAccessButton;
        private Infralution.Controls.Wizard.WizardPage _accessPage;
        private Infralution.Controls.Wizard.Header _accessHeader;
        private Infralution.Controls.Wizard.WizardPage _sqlPage;
        private Infralution.Controls.Wizard.Header _sqlHeader;
        private Infralution.Controls.Wizard.WizardPage _upgradePage;
        private Infralution.Controls.Wizard.Header _upgradeHeader;
        private System.Windows.Forms.Button _accessBrowseButton;
        private System.Windows.Forms.TextBox _accessPathText;
        private System.Windows.Forms.Label _accessPathLabel;
        private Infralution.Controls.Wizard.WizardPage _copyExistingPage;
        private Infralution.Controls.Wizard.Header _copyExistingHeader;
        private System.Windows.Forms.RadioButton _copyExistingNoButton;
        private System.Windows.Forms.RadioButton _copyExistingYesButton;
        private System.Windows.Forms.Panel _sqlLoginPanel;
        private System.Windows.Forms.TextBox _sqlPasswordText;
        private System.Windows.Forms.Label _sqlPasswordLabel;
        private System.Windows.Forms.TextBox _sqlUserText;
        private System.Windows.Forms.Label _sqlUserLabel;
        private System.Windows.Forms.CheckBox _sqlIntegratedCheck;
        private System.Windows.Forms.TextBox _sqlDatabaseText;
        private System.Windows.Forms.Label _sqlDatabaseLabel;
        private System.Windows.Forms.Label _sqlServerLabel;
        private System.Windows.Forms.RadioButton _noUpgradeButton;
        private System.Windows.Forms.RadioButton _upgradeYesButton;
        private System.Windows.Forms.RadioButton _accessButton;
        private System.Windows.Forms.ComboBox _sqlServerCombo;
        private Infralution.Controls.Wizard.WizardPage _progressPage;
        private System.Windows.Forms.ProgressBar _progressBar;
        private Infralution.Controls.Wizard.Header _progressHeader;
        private System.Windows.Forms.Label _progressLabel;
        private System.Windows.Forms.CheckBox _encryptSettingsCheck;
        private System.Windows.Forms.Label _v4UpgradeLabel;
        private System.Windows.Forms.CheckBox _savePasswordCheck;
    }
}
