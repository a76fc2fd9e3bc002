/*
 * A Windows Forms tool for editing license parameters and then generating keys, showing the
 * parameters, configuring an authentication server, or saving and loading them as XML settings
 * files. Main first runs a license check loop and only shows the form once a license is installed
 * or the user chooses to continue evaluating. All handlers share one _parameters object, whose
 * concrete type follows the authenticated/encrypted radio buttons. UpdateFormData copies that
 * object into the controls. GetFormData validates the controls and copies them back, and each
 * action that uses the parameters calls it first so stale or invalid input never reaches the other
 * forms or files.
 */
using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Licensing;
using System.Xml;
using System.IO;

namespace Infralution.LicenseKeyGenerator
{
    /// <summary>
    /// Main form for License key generator application 
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the message label, the two button panels and the three group boxes in that order,
        /// so hiding the authentication group lets the later button panel move up and
        /// UpdateLicenseType can size the form to that panel's bottom edge.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel _flowPanel;
        private System.Windows.Forms.GroupBox _licenseTypeGroup;
        private System.Windows.Forms.Label _licenseTypeLabel;
        private System.Windows.Forms.TextBox _productNameText;
        private System.Windows.Forms.Label _nameLabel;
        private System.Windows.Forms.RadioButton _authenticatedLicenseButton;
        private System.Windows.Forms.RadioButton _encryptedLicenseButton;
        private System.Windows.Forms.GroupBox _licenseGroup;
        private System.Windows.Forms.CheckBox _shortSerialCheckBox;
        private System.Windows.Forms.ComboBox _encodingCombo;
        private System.Windows.Forms.Label _encodingLabel;
        private System.Windows.Forms.TextBox _productPasswordText;
        private System.Windows.Forms.Label _productPasswordLabel;
        private System.Windows.Forms.CheckBox _checksumCheckBox;
        /// <summary>
        /// Its range is 7 to 31 and its default is 7, both set in InitializeComponent; GetFormData
        /// casts its value straight to int on the strength of that range.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _keyStrengthUpDown;
        private System.Windows.Forms.Label _keyStrengthLabel;
        /// <summary>
        /// Visible only while the authenticated license button is checked; UpdateLicenseType
        /// toggles it together with the configure server button.
        /// </summary>
        private System.Windows.Forms.GroupBox _authenticationGroup;
        private System.Windows.Forms.TextBox _authenticationPasswordText;
        private System.Windows.Forms.Label _authenticationPasswordLabel;
        private System.Windows.Forms.TextBox _serverUrlText;
        private System.Windows.Forms.Label _serverUrlLabel;
        private System.Windows.Forms.Panel _buttonPanel2;
        private System.Windows.Forms.Button _parametersButton;
        private System.Windows.Forms.Label _msgLabel;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.Button _generateKeysButton;
        private System.Windows.Forms.Button _configureServerButton;
        private System.Windows.Forms.Panel _buttonPanel1;
        private System.Windows.Forms.Button _sampleSettingsButton;
        private System.Windows.Forms.Button _saveSettingsButton;
        private System.Windows.Forms.Button _loadSettingsButton;
        /// <summary>
        /// Owns the tooltip component and is disposed in Dispose; the other controls are disposed
        /// through the form's Controls collection.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its range is 1 to 1,000,000 and its default is 1, so the value cast to int in
        /// GetFormData always fits.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _maxAuthenticationsUpDown;
        private System.Windows.Forms.Label _maxAuthenticationsLabel;

        /// <summary>
        /// The license parameters being edited
        /// </summary>
        private EncryptedLicenseParameters _parameters = new EncryptedLicenseParameters();

        /// <summary>
        /// Windows Forms and the common file dialogs used by the handlers need a single-threaded
        /// apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();  
      
            // use the regional settings for the UI language when the language is Italian
            string language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // Only an Italian culture changes the UI culture; for any other language the resources
            // resolve against the default UI culture.
            if (language == "it")
            {
                // Copying the regional culture into CurrentUICulture makes the resource manager
                // pick localized strings that match the regional settings rather than the
                // installed UI language.
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            }

            // check for license
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + 
                @"\Infralution\Licenses\";
            // The install form is given this full file name as the place to store an installed
            // license.
            string filename = path + "ILS4.lic";
            // A null value is treated as having no valid license, and it starts the evaluation
            // loop below.
            AuthenticatedLicense license = LicenseUtilities.ILSLicense;
            // The loop repeats until a license is installed or the user picks Exit or Continue;
            // any other dialog result simply shows the evaluation dialog again.
            while (license == null)
            {
                // display the evaluation dialog if the license is invalid or not installed
                RegistryEvaluationMonitor monitor = new RegistryEvaluationMonitor("ILSaHJ56");
                // The monitor is created afresh on each pass and handed to the dialog so the
                // dialog can report evaluation status from it.
                EvaluationDialog dlg = new EvaluationDialog(monitor);
                dlg.EvaluationMessage = Properties.Resources.EvaluationMsg;
                EvaluationDialogResult result = dlg.ShowDialog();
                if (result == EvaluationDialogResult.Exit)
                {
                    // Exiting returns from Main before Application.Run, so the main form is never
                    // created.
                    return;
                }
                else if (result == EvaluationDialogResult.Continue)
                {
                    // Continuing leaves license null; the form then runs in evaluation mode and
                    // UpdateFormData locks both passwords to fixed values.
                    break;
                }
                else if (result == EvaluationDialogResult.InstallLicense)
                {     
                    AuthenticatedLicenseInstallForm licenseInstallForm = new AuthenticatedLicenseInstallForm();
                    // If the install form returns null, for example because installation was
                    // cancelled, the loop shows the evaluation dialog again.
                    license = licenseInstallForm.ShowDialog(filename, license);
                }
            }
            Application.Run(new MainForm());
        }


        /// <summary>
        /// Constructor 
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            // The combo lists the TextEncoding values as boxed enum items, which is why
            // SelectedItem can be set and read back as a TextEncoding.
            _encodingCombo.DataSource = Enum.GetValues(typeof(TextEncoding));
            _encodingCombo.SelectedItem = TextEncoding.Base32;
            // UpdateLicenseType must run before UpdateFormData so _parameters already has the type
            // of the checked radio button (encrypted by default) when its values are copied into
            // the controls.
            UpdateLicenseType();
            UpdateFormData();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when called from Dispose rather than
            // from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create and lay out the controls of the form
        /// </summary>
        private void InitializeComponent()
        {
		    this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._productNameText = new System.Windows.Forms.TextBox();
            this._authenticatedLicenseButton = new System.Windows.Forms.RadioButton();
            this._encryptedLicenseButton = new System.Windows.Forms.RadioButton();
            this._shortSerialCheckBox = new System.Windows.Forms.CheckBox();
            this._encodingCombo = new System.Windows.Forms.ComboBox();
            this._productPasswordText = new System.Windows.Forms.TextBox();
            this._checksumCheckBox = new System.Windows.Forms.CheckBox();
            this._keyStrengthUpDown = new System.Windows.Forms.NumericUpDown();
            this._authenticationPasswordText = new System.Windows.Forms.TextBox();
            this._serverUrlText = new System.Windows.Forms.TextBox();
            this._parametersButton = new System.Windows.Forms.Button();
            this._generateKeysButton = new System.Windows.Forms.Button();
            this._configureServerButton = new System.Windows.Forms.Button();
            this._loadSettingsButton = new System.Windows.Forms.Button();
            this._saveSettingsButton = new System.Windows.Forms.Button();
            this._sampleSettingsButton = new System.Windows.Forms.Button();
            this._maxAuthenticationsUpDown = new System.Windows.Forms.NumericUpDown();
            this._flowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._msgLabel = new System.Windows.Forms.Label();
            this._buttonPanel1 = new System.Windows.Forms.Panel();
            this._licenseTypeGroup = new System.Windows.Forms.GroupBox();
            this._licenseTypeLabel = new System.Windows.Forms.Label();
            this._nameLabel = new System.Windows.Forms.Label();
            this._licenseGroup = new System.Windows.Forms.GroupBox();
            this._encodingLabel = new System.Windows.Forms.Label();
            this._productPasswordLabel = new System.Windows.Forms.Label();
            this._keyStrengthLabel = new System.Windows.Forms.Label();
            this._authenticationGroup = new System.Windows.Forms.GroupBox();
            this._maxAuthenticationsLabel = new System.Windows.Forms.Label();
            this._authenticationPasswordLabel = new System.Windows.Forms.Label();
            this._serverUrlLabel = new System.Windows.Forms.Label();
            this._buttonPanel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._keyStrengthUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxAuthenticationsUpDown)).BeginInit();
            this._flowPanel.SuspendLayout();
            this._buttonPanel1.SuspendLayout();
            this._licenseTypeGroup.SuspendLayout();
            this._licenseGroup.SuspendLayout();
            this._authenticationGroup.SuspendLayout();
            this._buttonPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _productNameText
            // 
            resources.ApplyResources(this._productNameText, "_productNameText");
            this._productNameText.Name = "_productNameText";
            this._toolTip.SetToolTip(this._productNameText, resources.GetString("_productNameText.ToolTip"));
            // 
            // _authenticatedLicenseButton
            // 
            resources.ApplyResources(this._authenticatedLicenseButton, "_authenticatedLicenseButton");
            this._authenticatedLicenseButton.Name = "_authenticatedLicenseButton";
            this._toolTip.SetToolTip(this._authenticatedLicenseButton, resources.GetString("_authenticatedLicenseButton.ToolTip"));
            this._authenticatedLicenseButton.UseVisualStyleBackColor = true;
            this._authenticatedLicenseButton.CheckedChanged += new System.EventHandler(this._authenticatedLicenseButton_CheckedChanged);
            // 
            // _encryptedLicenseButton
            // 
            resources.ApplyResources(this._encryptedLicenseButton, "_encryptedLicenseButton");
            this._encryptedLicenseButton.Checked = true;
            this._encryptedLicenseButton.Name = "_encryptedLicenseButton";
            this._encryptedLicenseButton.TabStop = true;
            this._toolTip.SetToolTip(this._encryptedLicenseButton, resources.GetString("_encryptedLicenseButton.ToolTip"));
            this._encryptedLicenseButton.UseVisualStyleBackColor = true;
            // 
            // _shortSerialCheckBox
            // 
            resources.ApplyResources(this._shortSerialCheckBox, "_shortSerialCheckBox");
            this._shortSerialCheckBox.Checked = true;
            this._shortSerialCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._shortSerialCheckBox.Name = "_shortSerialCheckBox";
            this._toolTip.SetToolTip(this._shortSerialCheckBox, resources.GetString("_shortSerialCheckBox.ToolTip"));
            this._shortSerialCheckBox.UseVisualStyleBackColor = true;
            // 
            // _encodingCombo
            // 
            this._encodingCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._encodingCombo.FormattingEnabled = true;
            resources.ApplyResources(this._encodingCombo, "_encodingCombo");
            this._encodingCombo.Name = "_encodingCombo";
            this._toolTip.SetToolTip(this._encodingCombo, resources.GetString("_encodingCombo.ToolTip"));
            // 
            // _productPasswordText
            // 
            resources.ApplyResources(this._productPasswordText, "_productPasswordText");
            this._productPasswordText.Name = "_productPasswordText";
            this._toolTip.SetToolTip(this._productPasswordText, resources.GetString("_productPasswordText.ToolTip"));
            // 
            // _checksumCheckBox
            // 
            resources.ApplyResources(this._checksumCheckBox, "_checksumCheckBox");
            this._checksumCheckBox.Name = "_checksumCheckBox";
            this._toolTip.SetToolTip(this._checksumCheckBox, resources.GetString("_checksumCheckBox.ToolTip"));
            this._checksumCheckBox.UseVisualStyleBackColor = true;
            // 
            // _keyStrengthUpDown
            // 
            resources.ApplyResources(this._keyStrengthUpDown, "_keyStrengthUpDown");
            this._keyStrengthUpDown.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this._keyStrengthUpDown.Minimum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this._keyStrengthUpDown.Name = "_keyStrengthUpDown";
            this._toolTip.SetToolTip(this._keyStrengthUpDown, resources.GetString("_keyStrengthUpDown.ToolTip"));
            this._keyStrengthUpDown.Value = new decimal(new int[] {
            7,
            0,
            0,
            0});
            // 
            // _authenticationPasswordText
            // 
            resources.ApplyResources(this._authenticationPasswordText, "_authenticationPasswordText");
            this._authenticationPasswordText.Name = "_authenticationPasswordText";
            this._toolTip.SetToolTip(this._authenticationPasswordText, resources.GetString("_authenticationPasswordText.ToolTip"));
            // 
            // _serverUrlText
            // 
            resources.ApplyResources(this._serverUrlText, "_serverUrlText");
            this._serverUrlText.Name = "_serverUrlText";
            this._toolTip.SetToolTip(this._serverUrlText, resources.GetString("_serverUrlText.ToolTip"));
            // 
            // _parametersButton
            // 
            resources.ApplyResources(this._parametersButton, "_parametersButton");
            this._parametersButton.Name = "_parametersButton";
            this._toolTip.SetToolTip(this._parametersButton, resources.GetString("_parametersButton.ToolTip"));
            this._parametersButton.Click += new System.EventHandler(this._parametersButton_Click);
            // 
            // _generateKeysButton
            // 
            resources.ApplyResources(this._generateKeysButton, "_generateKeysButton");
            this._generateKeysButton.Name = "_generateKeysButton";
            this._toolTip.SetToolTip(this._generateKeysButton, resources.GetString("_generateKeysButton.ToolTip"));
            this._generateKeysButton.UseVisualStyleBackColor = true;
            this._generateKeysButton.Click += new System.EventHandler(this._generateKeysButton_Click);
            // 
            // _configureServerButton
            // 
            resources.ApplyResources(this._configureServerButton, "_configureServerButton");
            this._configureServerButton.Name = "_configureServerButton";
            this._toolTip.SetToolTip(this._configureServerButton, resources.GetString("_configureServerButton.ToolTip"));
            this._configureServerButton.Click += new System.EventHandler(this._configureServerButton_Click);
            // 
            // _loadSettingsButton
            // 
            resources.ApplyResources(this._loadSettingsButton, "_loadSettingsButton");
            this._loadSettingsButton.Name = "_loadSettingsButton";
            this._toolTip.SetToolTip(this._loadSettingsButton, resources.GetString("_loadSettingsButton.ToolTip"));
            this._loadSettingsButton.UseVisualStyleBackColor = true;
            this._loadSettingsButton.Click += new System.EventHandler(this._loadSettingsButton_Click);
            // 
            // _saveSettingsButton
            // 
            resources.ApplyResources(this._saveSettingsButton, "_saveSettingsButton");
            this._saveSettingsButton.Name = "_saveSettingsButton";
            this._toolTip.SetToolTip(this._saveSettingsButton, resources.GetString("_saveSettingsButton.ToolTip"));
            this._saveSettingsButton.UseVisualStyleBackColor = true;
            this._saveSettingsButton.Click += new System.EventHandler(this._saveSettingsButton_Click);
            // 
            // _sampleSettingsButton
            // 
            resources.ApplyResources(this._sampleSettingsButton, "_sampleSettingsButton");
            this._sampleSettingsButton.Name = "_sampleSettingsButton";
            this._toolTip.SetToolTip(this._sampleSettingsButton, resources.GetString("_sampleSettingsButton.ToolTip"));
            this._sampleSettingsButton.UseVisualStyleBackColor = true;
            this._sampleSettingsButton.Click += new System.EventHandler(this._sampleSettingsButton_Click);
            // 
            // _maxAuthenticationsUpDown
            // 
            resources.ApplyResources(this._maxAuthenticationsUpDown, "_maxAuthenticationsUpDown");
            this._maxAuthenticationsUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this._maxAuthenticationsUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._maxAuthenticationsUpDown.Name = "_maxAuthenticationsUpDown";
            this._toolTip.SetToolTip(this._maxAuthenticationsUpDown, resources.GetString("_maxAuthenticationsUpDown.ToolTip"));
            this._maxAuthenticationsUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _flowPanel
            // 
            this._flowPanel.Controls.Add(this._msgLabel);
            this._flowPanel.Controls.Add(this._buttonPanel1);
            this._flowPanel.Controls.Add(this._licenseTypeGroup);
            this._flowPanel.Controls.Add(this._licenseGroup);
            this._flowPanel.Controls.Add(this._authenticationGroup);
            this._flowPanel.Controls.Add(this._buttonPanel2);
            resources.ApplyResources(this._flowPanel, "_flowPanel");
            this._flowPanel.Name = "_flowPanel";
            // 
            // _msgLabel
            // 
            resources.ApplyResources(this._msgLabel, "_msgLabel");
            this._msgLabel.Name = "_msgLabel";
            // 
            // _buttonPanel1
            // 
            this._buttonPanel1.Controls.Add(this._sampleSettingsButton);
            this._buttonPanel1.Controls.Add(this._saveSettingsButton);
            this._buttonPanel1.Controls.Add(this._loadSettingsButton);
            resources.ApplyResources(this._buttonPanel1, "_buttonPanel1");
            this._buttonPanel1.Name = "_buttonPanel1";
            // 
            // _licenseTypeGroup
            // 
            this._licenseTypeGroup.Controls.Add(this._licenseTypeLabel);
            this._licenseTypeGroup.Controls.Add(this._productNameText);
            this._licenseTypeGroup.Controls.Add(this._nameLabel);
            this._licenseTypeGroup.Controls.Add(this._authenticatedLicenseButton);
            this._licenseTypeGroup.Controls.Add(this._encryptedLicenseButton);
            resources.ApplyResources(this._licenseTypeGroup, "_licenseTypeGroup");
            this._licenseTypeGroup.Name = "_licenseTypeGroup";
            this._licenseTypeGroup.TabStop = false;
            // 
            // _licenseTypeLabel
            // 
            resources.ApplyResources(this._licenseTypeLabel, "_licenseTypeLabel");
            this._licenseTypeLabel.Name = "_licenseTypeLabel";
            // 
            // _nameLabel
            // 
            resources.ApplyResources(this._nameLabel, "_nameLabel");
            this._nameLabel.Name = "_nameLabel";
            // 
            // _licenseGroup
            // 
            this._licenseGroup.Controls.Add(this._shortSerialCheckBox);
            this._licenseGroup.Controls.Add(this._encodingCombo);
            this._licenseGroup.Controls.Add(this._encodingLabel);
            this._licenseGroup.Controls.Add(this._productPasswordText);
            this._licenseGroup.Controls.Add(this._productPasswordLabel);
            this._licenseGroup.Controls.Add(this._checksumCheckBox);
            this._licenseGroup.Controls.Add(this._keyStrengthUpDown);
            this._licenseGroup.Controls.Add(this._keyStrengthLabel);
            resources.ApplyResources(this._licenseGroup, "_licenseGroup");
            this._licenseGroup.Name = "_licenseGroup";
            this._licenseGroup.TabStop = false;
            // 
            // _encodingLabel
            // 
            resources.ApplyResources(this._encodingLabel, "_encodingLabel");
            this._encodingLabel.Name = "_encodingLabel";
            // 
            // _productPasswordLabel
            // 
            resources.ApplyResources(this._productPasswordLabel, "_productPasswordLabel");
            this._productPasswordLabel.Name = "_productPasswordLabel";
            // 
            // _keyStrengthLabel
            // 
            resources.ApplyResources(this._keyStrengthLabel, "_keyStrengthLabel");
            this._keyStrengthLabel.Name = "_keyStrengthLabel";
            // 
            // _authenticationGroup
            // 
            this._authenticationGroup.Controls.Add(this._maxAuthenticationsUpDown);
            this._authenticationGroup.Controls.Add(this._maxAuthenticationsLabel);
            this._authenticationGroup.Controls.Add(this._authenticationPasswordText);
            this._authenticationGroup.Controls.Add(this._authenticationPasswordLabel);
            this._authenticationGroup.Controls.Add(this._serverUrlText);
            this._authenticationGroup.Controls.Add(this._serverUrlLabel);
            resources.ApplyResources(this._authenticationGroup, "_authenticationGroup");
            this._authenticationGroup.Name = "_authenticationGroup";
            this._authenticationGroup.TabStop = false;
            // 
            // _maxAuthenticationsLabel
            // 
            resources.ApplyResources(this._maxAuthenticationsLabel, "_maxAuthenticationsLabel");
            this._maxAuthenticationsLabel.Name = "_maxAuthenticationsLabel";
            // 
            // _authenticationPasswordLabel
            // 
            resources.ApplyResources(this._authenticationPasswordLabel, "_authenticationPasswordLabel");
            this._authenticationPasswordLabel.Name = "_authenticationPasswordLabel";
            // 
            // _serverUrlLabel
            // 
            resources.ApplyResources(this._serverUrlLabel, "_serverUrlLabel");
            this._serverUrlLabel.Name = "_serverUrlLabel";
            // 
            // _buttonPanel2
            // 
            this._buttonPanel2.Controls.Add(this._generateKeysButton);
            this._buttonPanel2.Controls.Add(this._configureServerButton);
            this._buttonPanel2.Controls.Add(this._parametersButton);
            resources.ApplyResources(this._buttonPanel2, "_buttonPanel2");
            this._buttonPanel2.Name = "_buttonPanel2";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._flowPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            ((System.ComponentModel.ISupportInitialize)(this._keyStrengthUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxAuthenticationsUpDown)).EndInit();
            this._flowPanel.ResumeLayout(false);
            this._buttonPanel1.ResumeLayout(false);
            this._licenseTypeGroup.ResumeLayout(false);
            this._licenseTypeGroup.PerformLayout();
            this._licenseGroup.ResumeLayout(false);
            this._licenseGroup.PerformLayout();
            this._authenticationGroup.ResumeLayout(false);
            this._authenticationGroup.PerformLayout();
            this._buttonPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Update the parameters type and the visible controls to match the selected license type
        /// </summary>
        private void UpdateLicenseType()
        {
            // The current type is tested so a new parameters object is created only when the
            // selection actually changes, not on every call.
            bool isAuthenticated = _parameters is AuthenticatedLicenseParameters;
            if (_authenticatedLicenseButton.Checked)
            {
                if (!isAuthenticated)
                {
                    // The replacement object starts from its own defaults. Values shown on the
                    // form survive because GetFormData later writes the controls into it, but
                    // anything held only in the old object is not carried over.
                    _parameters = new AuthenticatedLicenseParameters();
                }
            }
            else
            {
                if (isAuthenticated)
                {
                    _parameters = new EncryptedLicenseParameters();
                }
            }
            // Both authentication controls follow the same flag, so an encrypted license never
            // shows server or password settings.
            _authenticationGroup.Visible = _authenticatedLicenseButton.Checked;
            _configureServerButton.Visible = _authenticatedLicenseButton.Checked;
            Size sz = ClientSize;
            // Setting the height to the bottom of the last button panel shrinks the form when the
            // authentication group is hidden and grows it back when it is shown.
            sz.Height = _buttonPanel2.Bottom;
            ClientSize = sz;
        }

        /// <summary>
        /// Update the form with the parameters data 
        /// </summary>
        private void UpdateFormData()
        {
            // A null result means plain encrypted parameters; it decides both the radio buttons
            // and whether the authentication fields are filled.
            AuthenticatedLicenseParameters parameters = _parameters as AuthenticatedLicenseParameters;
            // Changing Checked raises CheckedChanged and so calls UpdateLicenseType; because
            // _parameters already has the matching type, that call only adjusts visibility and
            // form size.
            _authenticatedLicenseButton.Checked = (parameters != null);
            _encryptedLicenseButton.Checked = (parameters == null);
            _productNameText.Text = _parameters.ProductName;
            _productPasswordText.Text = _parameters.ProductPassword;
            // NumericUpDown.Value throws if the value lies outside 7 to 31, so a loaded file with
            // another strength fails here and the load handler reports it.
            _keyStrengthUpDown.Value = _parameters.KeyStrength;
            _shortSerialCheckBox.Checked = _parameters.ShortSerialNo;
            _encodingCombo.SelectedItem = _parameters.TextEncoding;
            _checksumCheckBox.Checked = _parameters.ChecksumProductInfo;
            // For encrypted parameters the authentication controls keep whatever text and value
            // they already had, but they stay hidden.
            if (parameters != null)
            {
                _authenticationPasswordText.Text = parameters.AuthenticationPassword;
                _serverUrlText.Text = parameters.AuthenticationServerURL;
                _maxAuthenticationsUpDown.Value = parameters.MaxAuthentications;
            }
            // Checking the installed license again means a license installed at startup leaves the
            // password fields editable, while evaluation mode overrides any loaded or sample
            // password.
            if (LicenseUtilities.ILSLicense == null)
            {
                // Can't change when in evaluation mode
                _productPasswordText.Text = "TEST";
                _productPasswordText.ReadOnly = true;
                // These fixed values are the same passwords the built-in sample settings use.
                _authenticationPasswordText.Text = "AUTHENTICATEME";
                _authenticationPasswordText.ReadOnly = true;
            }
        }

        /// <summary>
        /// Check the URL is valid
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private bool ValidURL(string url) 
        {
            try
            {
                new Uri(url);
                return true;
            }
            catch
            {
                // Every exception, including one for null input, is turned into false so the
                // caller can show a single invalid-URL message.
                return false;
            }
        }

        /// <summary>
        /// Update the parameters with the user input
        /// </summary>
        private bool GetFormData()
        {
            // A null result means encrypted parameters, and then the server URL checks and
            // authentication fields are skipped.
            AuthenticatedLicenseParameters authenticatedParameters = _parameters as AuthenticatedLicenseParameters;
			
            // confirm settings
            string error = null;
            // Checks run in order and only the first failure is reported: product name, then
            // product password, then, for authenticated parameters, an empty URL and then a
            // malformed one.
            if (string.IsNullOrEmpty(_productNameText.Text))
            {
                error = Properties.Resources.NullProductNameMsg;
            }
            else if (string.IsNullOrEmpty(_productPasswordText.Text))
            {
                error = Properties.Resources.NullProductPasswordMsg;
            }
            else if (authenticatedParameters != null)
            {
                if (string.IsNullOrEmpty(_serverUrlText.Text)) 
                {
                    error = Properties.Resources.NullUrlMsg;
                } 
                else if (!ValidURL(_serverUrlText.Text)) 
                {
                    // The resource string takes the rejected URL as its {0} argument.
                    error = string.Format(Properties.Resources.InvalidUrlMsg, _serverUrlText.Text);
                }
            }

            if (error != null) 
            {
                MessageBox.Show(
                    error, 
                    Properties.Resources.ErrorTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                // On failure nothing has yet been copied into _parameters, so it keeps its
                // previous values and the caller does nothing further.
                return false;
            }
            _parameters.ProductName = _productNameText.Text;
            _parameters.ProductPassword = _productPasswordText.Text;
            // The cast cannot lose data because the control limits the value to whole numbers from
            // 7 to 31.
            _parameters.KeyStrength = (int) _keyStrengthUpDown.Value;
            _parameters.ShortSerialNo = _shortSerialCheckBox.Checked;
            // Unboxes the enum item chosen in the combo; the constructor sets a selection, so an
            // item is present here.
            _parameters.TextEncoding = (TextEncoding) _encodingCombo.SelectedItem;
            _parameters.ChecksumProductInfo = _checksumCheckBox.Checked;

            if (authenticatedParameters != null)
            {
                authenticatedParameters.AuthenticationPassword = _authenticationPasswordText.Text;
                authenticatedParameters.AuthenticationServerURL = _serverUrlText.Text;
                // Fits in int because the control caps the value at 1,000,000.
                authenticatedParameters.MaxAuthentications = (int) _maxAuthenticationsUpDown.Value;
            }

            return true;     
        }

        /// <summary>
        /// Called when the generate keys button is clicked - display the license key form
        /// for the current parameters
        /// </summary>
        private void _generateKeysButton_Click(object sender, System.EventArgs e)
        {
            // Keys are generated only from parameters that passed validation and were just
            // refreshed from the controls.
            if (this.GetFormData())
            {
                LicenseKeyForm frm = new LicenseKeyForm();
                frm.ShowDialog(_parameters);
            }
        }

        /// <summary>
        /// Called when the license parameters button is clicked - display the parameters form
        /// </summary>
        private void _parametersButton_Click(object sender, System.EventArgs e)
        {
            if (this.GetFormData())
            {
                // The parameters are serialized to a string, and the dialog receives that text
                // rather than the live object.
                string parameters = _parameters.WriteToString(false);
                ParametersForm frm = new ParametersForm();
                frm.ShowDialog(parameters);
            }
        }

        /// <summary>
        /// Called when the configure server button is clicked 
        /// </summary>
        private void _configureServerButton_Click(object sender, System.EventArgs e)
        {
			// The form data is validated first so the server is configured with the URL and
			// passwords currently shown.
			if (this.GetFormData())
			{
                AuthenticatedLicenseParameters authenticatedParameters =
                    _parameters as AuthenticatedLicenseParameters;
                // Returns when the parameters are not authenticated; the button is hidden in that
                // case, so this only guards a direct call.
                if (authenticatedParameters == null) return;
			
                // get program files path
                string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
       
                // try to locate ILS installation
                OpenFileDialog dlg = new OpenFileDialog();
                // Opens the dialog in the default installation folder for the server's data files
                // under Program Files; the user can still browse elsewhere.
                dlg.InitialDirectory = Path.Combine(programFiles, 
                    @"Infralution\Infralution Licensing System\AuthenticationServer\App_Data");
                dlg.Title = Properties.Resources.ServerSettingsTitle;
                dlg.Filter = Properties.Resources.ServerSettingsFilter;
                
                // invoke dialog and configure the selected server settings file
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Any exception while writing the chosen server settings file is caught
                        // below, and its message is inserted into the error text.
                        authenticatedParameters.ConfigureServerSettings(dlg.FileName);
                        MessageBox.Show(
                            Properties.Resources.ConfigureSuccessMsg,
                            Properties.Resources.ServerSettingsTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format(Properties.Resources.ConfigureErrorMsg, ex.Message);
                        MessageBox.Show(
                            msg,
                            Properties.Resources.ErrorTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
					
                }
            }
        }

        /// <summary>
        /// Called when the authenticated / unauthenticated button changed
        /// </summary>
        private void _authenticatedLicenseButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only this radio button has a handler, and because the two buttons form a pair, it
            // fires both when authenticated is selected and when it is cleared.
            UpdateLicenseType();
        }

        /// <summary>
        /// Called when the load settings button is clicked 
        /// </summary>
        private void _loadSettingsButton_Click(object sender, System.EventArgs e)
        {

            // Unlike the other actions, loading does not call GetFormData first, so unsaved edits
            // on the form are replaced by the file's contents.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Properties.Resources.OpenSettingsTitle;
            dlg.Filter = Properties.Resources.SettingsFilter;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (XmlTextReader reader = new XmlTextReader(dlg.FileName))
                    {
                        // With DTDs prohibited and no resolver, a settings file that contains a
                        // DTD makes reading throw, and the catch below reports the error instead
                        // of processing it.
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        reader.XmlResolver = null;
                        // The file decides the parameter type, so _parameters may switch between
                        // encrypted and authenticated here, and UpdateFormData then sets the radio
                        // buttons to match.
                        _parameters = LicenseUtilities.ReadLicenseParameters(reader);
                        UpdateFormData();
                    }
                }
                catch (Exception ex)
                {
                    // The resource string takes the exception message as {0} and the file name as
                    // {1}.
                    string msg = string.Format(Properties.Resources.ReadErrorMsg, ex.Message, dlg.FileName);
                    MessageBox.Show(msg,
                        Properties.Resources.ErrorTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Called when the save settings button is clicked - save the settings file
        /// </summary>
        private void _saveSettingsButton_Click(object sender, System.EventArgs e)
        {
            // Settings are saved only after validation, so a file is never written with an empty
            // product name or password.
            if (GetFormData()) 
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = Properties.Resources.SaveSettingsTitle;
                dlg.Filter = Properties.Resources.SettingsFilter;
                // The .ils extension is added when the user types a file name without one.
                dlg.DefaultExt = ".ils";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try 
                    {
                        // The using block closes the file even if Write throws, and the error is
                        // then reported by the catch.
                        using (XmlTextWriter writer = new XmlTextWriter(dlg.FileName, Encoding.UTF8))
                        {
                            writer.Formatting = System.Xml.Formatting.Indented;
                            _parameters.Write(writer, true);
                        }
                    } 
                    catch (Exception ex) 
                    {
                        string msg = string.Format(Properties.Resources.WriteErrorMsg, ex.Message, dlg.FileName); 
                        MessageBox.Show(msg,
                            Properties.Resources.ErrorTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the load sample settings button is clicked
        /// </summary>
        private void _sampleSettingsButton_Click(object sender, System.EventArgs e)
        {
            // The sample is chosen to match the current parameter type, so loading a sample never
            // changes the selected license type.
            if (_parameters is AuthenticatedLicenseParameters)
            {
                // The authenticated sample nests a full set of encrypted parameters and adds an
                // authentication password, a local server URL and server key values.
                _parameters.ReadFromString(AUTHENTICATED_SAMPLE_PARAMETERS);
            }
            else
            {
                _parameters.ReadFromString(ENCRYPTED_SAMPLE_PARAMETERS);
            }
            // The form is refreshed from the parameters just read; in evaluation mode the
            // passwords are still forced back to their fixed values.
            UpdateFormData();
        }


        // sample encrypted parameters
        const string ENCRYPTED_SAMPLE_PARAMETERS =
@"<EncryptedLicenseParameters>
                <ProductName>My Product</ProductName>
                <ProductPassword>TEST</ProductPassword>
                <RSAKeyValue>
                <Modulus>zX4VW8ukM8aBMgIeYOhBsH6s+UlbYM3jv3kGy59NA5vBDxaCRclowIXkHC+Ue+ua0am7brgWss/N7PetcaleXWUJacRaisC5yjl3WK2UWoPQ37HjKijXM++eCOq+mEProZYO7Ux2Q8aA13glAXn5Ry9OePA3YmD4f+658k0x1AE=</Modulus>
                <Exponent>AQAB</Exponent>
                <P>9uIKCgjhqB+1NwNroNv/daLMyDWwUuKclY8F1C80MWKXNoEmpaIxHHiv4MfD/S2gF/AfP8swDOKakJ9Fpby6mw==</P>
                <Q>1RTAMN+EJs3xvQjyGx8N6+7GQ5MR6w+oy4i/bQlKVndwtDrJ4H4qCwJbxhDqlb8udlosll7Akl25dFETDbhXkw==</Q>
                <DP>jguR8SIZC41qy0NJipzph3pqzoqtb5L4usg2d1XNdtid3ftDDCucjCAYOYFWj3XP1dYPdLnoZJGAktNA1FIZHw==</DP>
                <DQ>JYUl4nU5O+v/qR2uJABv3x+IYdW/zfhP7KcDrht4r4kQm2vOqG0O0il0J4hLBltHvydZupCssBk40raD+GKBaQ==</DQ>
                <InverseQ>AEi1n+Hx9KnkmQkRnFJVrMwUHEsGL1jlYVLsiyx8n8Dym8OIa6+cDCcI5sfqxnQyNq8WiHZ+D4LO9aCTSeKIXg==</InverseQ>
                <D>VFhwQ+FuYKIV3YTpGzW54MveC+SEUVOxK6Jtm56jadvAfoTqq+Jj0MIkQz10YPjv7ycP+/4rsvGAwMdYtdKjHE3USw+LfoaRF9kidCY+ml54ROnY5NaRaSmvCo7GsEF1p/GeeoqeMIE1S9d40H5trAXLRQfwhMTS55NqYFWuGJE=</D>
                </RSAKeyValue>
                <DesignSignature>VyWFO92791568I4C/iw5bNi8y4yhv0GE4/m+5MWMsAlOdIe7GWr3v57rxtMo9iPyfMyHJhLLJHBkuANsI0gWUiaAfyMhpHdM893mkc4PEz8KS+ZSvUCVklNWiPWPQUT0cDd6FSxCVjujBoZmIGYe4KglA8vjd2YxtHm7ZgTPYG4=</DesignSignature>
                <RuntimeSignature>YCO+TnF/qnmLuY+NiINXPal3uSZiBuCvlI6RUDtsoVxSV5eld0P4ava+m9+viKYMBLd/tOIiNH+Jh1ZQIMeWtDNndxyoRr2S1eRp0fb5XYHk8bvUUJB81a9eSrJ366YgZwzXuL2oNw4hilZBQCgUgDWEwD4c2meD0dkE5MkTOdI=</RuntimeSignature>
                <KeyStrength>7</KeyStrength>
             </EncryptedLicenseParameters>";

        // sample authenticated parameters
        const string AUTHENTICATED_SAMPLE_PARAMETERS =
@"<AuthenticatedLicenseParameters>
                <EncryptedLicenseParameters>
                  <ProductName>My Product</ProductName>
                  <ProductPassword>TEST</ProductPassword>
                  <RSAKeyValue>
                  <Modulus>zX4VW8ukM8aBMgIeYOhBsH6s+UlbYM3jv3kGy59NA5vBDxaCRclowIXkHC+Ue+ua0am7brgWss/N7PetcaleXWUJacRaisC5yjl3WK2UWoPQ37HjKijXM++eCOq+mEProZYO7Ux2Q8aA13glAXn5Ry9OePA3YmD4f+658k0x1AE=</Modulus>
                  <Exponent>AQAB</Exponent>
                  <P>9uIKCgjhqB+1NwNroNv/daLMyDWwUuKclY8F1C80MWKXNoEmpaIxHHiv4MfD/S2gF/AfP8swDOKakJ9Fpby6mw==</P>
                  <Q>1RTAMN+EJs3xvQjyGx8N6+7GQ5MR6w+oy4i/bQlKVndwtDrJ4H4qCwJbxhDqlb8udlosll7Akl25dFETDbhXkw==</Q>
                  <DP>jguR8SIZC41qy0NJipzph3pqzoqtb5L4usg2d1XNdtid3ftDDCucjCAYOYFWj3XP1dYPdLnoZJGAktNA1FIZHw==</DP>
                  <DQ>JYUl4nU5O+v/qR2uJABv3x+IYdW/zfhP7KcDrht4r4kQm2vOqG0O0il0J4hLBltHvydZupCssBk40raD+GKBaQ==</DQ>
                  <InverseQ>AEi1n+Hx9KnkmQkRnFJVrMwUHEsGL1jlYVLsiyx8n8Dym8OIa6+cDCcI5sfqxnQyNq8WiHZ+D4LO9aCTSeKIXg==</InverseQ>
                  <D>VFhwQ+FuYKIV3YTpGzW54MveC+SEUVOxK6Jtm56jadvAfoTqq+Jj0MIkQz10YPjv7ycP+/4rsvGAwMdYtdKjHE3USw+LfoaRF9kidCY+ml54ROnY5NaRaSmvCo7GsEF1p/GeeoqeMIE1S9d40H5trAXLRQfwhMTS55NqYFWuGJE=</D>
                  </RSAKeyValue>
                  <DesignSignature>VyWFO92791568I4C/iw5bNi8y4yhv0GE4/m+5MWMsAlOdIe7GWr3v57rxtMo9iPyfMyHJhLLJHBkuANsI0gWUiaAfyMhpHdM893mkc4PEz8KS+ZSvUCVklNWiPWPQUT0cDd6FSxCVjujBoZmIGYe4KglA8vjd2YxtHm7ZgTPYG4=</DesignSignature>
                  <RuntimeSignature>YCO+TnF/qnmLuY+NiINXPal3uSZiBuCvlI6RUDtsoVxSV5eld0P4ava+m9+viKYMBLd/tOIiNH+Jh1ZQIMeWtDNndxyoRr2S1eRp0fb5XYHk8bvUUJB81a9eSrJ366YgZwzXuL2oNw4hilZBQCgUgDWEwD4c2meD0dkE5MkTOdI=</RuntimeSignature>
                  <KeyStrength>7</KeyStrength>
	              <ShortSerialNo>False</ShortSerialNo>
               </EncryptedLicenseParameters>              
                <AuthenticationPassword>AUTHENTICATEME</AuthenticationPassword>
                <AuthenticationServerURL>http://localhost:2142/AuthenticationService.asmx</AuthenticationServerURL>
                <ServerRSAKeyValue>
                <Modulus>1jNA0H1IvMUmotD8SFWEmG8DyOH9RDabaiikStpysvuZC2uj9+te/VpjL0OEvW+MZ7beUxoaSHp7vp5WGfxF75axnWshnrMpo620/CzC+pd8xl1t2/EQ3r9OLGjY1Qt+G6BduWJ4kHQrddfEfx9LjWZycmRBaLxHF0VxKBG0Ucs=</Modulus>
                <Exponent>AQAB</Exponent>
                <P>/DjqT1HfpNmlV5L4R/PEDWUvozfmXBPyubzey6tTr9st4nSSFKEKNqdz3qT8tO0GRqkWK+PHffoNNrDdXi4AKw==</P>
                <Q>2WiNKVO5+vyAo02N1mCoeclnadv0QO2DE53GfrxcCbSJ2V52Xdv83zH3/3Pbp2GaQ9bawFaBIFLCn7YA8ZCE4Q==</Q>
                <DP>fOuHiU+or9IoJQ6ir6hZIrVJ+dH24wXyQvH7eu5ZHZE10aIgs9zq3RTku5IFo2p9oEOguo4vQQK2xq6khT/NTw==</DP>
                <DQ>ngE8RoLRMbX9j7G3mcxZ5VkYzXjMBbwYfVM3hbhDc9JANThP8lsFZvkb8g4z32wx/4fRJ+Q2qFU9mXFfMjEEQQ==</DQ>
                <InverseQ>unzQ9uz3paDR+yVj5Gn9Go68NljV/EQnhWe0TMcMvtObXbfKMvo8JNjRZx92z2bOkD2nM5C2o7DKcW5yFZtEqQ==</InverseQ>
                <D>yAPyGP10R3ldm5nEipL4jxLTGOkWA3VuaJHs4Ezd4A4amlR4N1AdUjzt8zt8HxyjolFbh4QPWPCuzo+x3O/6KIooVxb4AhFK3Ex6IodVaukE6R+B/E2PWjLccabWhr/b+IF3lMNzQZHGz7PJOp5HabH04DrBhJcZl0yz8a3hpcE=</D>
                </ServerRSAKeyValue>
              </AuthenticatedLicenseParameters>";


    }
}
