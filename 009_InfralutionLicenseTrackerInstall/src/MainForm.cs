using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;
using Infralution.Controls.Wizard;
using Infralution.Common;
using Infralution.LicenseTracker.Installer.Properties;

namespace Infralution.LicenseTracker.Installer
{
    /// <summary>
    /// Wizard for installing the database
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Saved in place of the password when the user chooses not to store it; recognised again
        /// when the settings are reloaded.
        /// </summary>
        const string PASSWORD_PLACEHOLDER = "[Password]";

        /// <summary>
        /// Configuration of LicenseTracker.exe, read at startup and saved by DoInstall.
        /// </summary>
        private Configuration _config;
        /// <summary>
        /// Null when no recognised connection string was found.
        /// </summary>
        private Database _existingDatabase;
        private Database _newDatabase;
        private bool _showCopyExistingPage;
        private bool _showUpgradePage;
        private bool _copyExistingData;
        private bool _designTime = true;
        
        //============================================================
        #region Construction and cleanup
        //============================================================

        /// <summary>
        /// Create a new instance of the installer
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            // Width may grow to twice the designed size; height is fixed.
            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(this.Size.Width * 2, this.Size.Height);
        }

        /// <summary>
        /// Create a new installer.  This signature is used to test the
        /// installation forms during the design
        /// </summary>
        /// <param name="designTime">Set to true for the design time constructor</param>
        public MainForm(bool designTime)
        {
            InitializeComponent();
            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(this.Size.Width * 2, this.Size.Height);
            // _designTime starts true, so the parameterless constructor leaves every page handler
            // inert; only MainForm(false) loads the configuration.
            _designTime = designTime;
            if (!designTime)
            {
                // Defaults are set first so LoadExistingDatabase can overwrite them with the
                // current settings.
                InitializeControls();
                // Throws FileNotFoundException when LicenseTracker.exe is not in the installer's
                // folder.
                LoadExistingDatabase();
                Assembly assembly = Assembly.GetExecutingAssembly();
                Version version = assembly.GetName().Version;
                this.Text = String.Format("{0} {1}.{2}.{3}", 
                    this.Text, version.Major, version.Minor, version.Build);
            }
        }

        #endregion
      
        //============================================================
        #region Database connection
        //============================================================

        /// <summary>
        /// Return the path of the License Tracker executable
        /// </summary>
        private string GetLicenseTrackerPath()
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseTracker.exe");
        }

        /// <summary>
        /// Initialize the database controls with their default values
        /// </summary>        
        private void InitializeControls()
        {
            this._accessPathText.Text = AccessDatabase.DefaultDatabasePath;

            // setup the SQL server database
            List<string> serverNames = SqlDatabase.LocalServerNames;
            foreach (string s in serverNames)
            {
                _sqlServerCombo.Items.Add(s);
            }
            if (serverNames.Count > 0)
            {
                // The first local server is preselected; with none found the box is left blank.
                _sqlServerCombo.Text = serverNames[0];
            }
            _sqlDatabaseText.Text = SqlDatabase.DefaultDatabaseName;
        }

        /// <summary>
        /// Returns null rather than throwing when the key is missing.
        /// </summary>
        private string GetAppSetting(Configuration config, string key)
        {
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.Value;
            }
        }

        /// <summary>
        /// Load the existing database
        /// </summary>
        private void LoadExistingDatabase()
        {
            string exePath = GetLicenseTrackerPath();
            if (!System.IO.File.Exists(exePath))
            {
                throw new System.IO.FileNotFoundException(
                    String.Format("Can't locate License Tracker executable at ({0})", exePath));
            }
            
            // load the existing config file
            _config = System.Configuration.ConfigurationManager.OpenExeConfiguration(exePath);
            // Null when the key is absent; _existingDatabase then stays null, which hides the copy
            // page and changes the cancel message.
            string connectionString = this.GetAppSetting(_config, "ConnectionString");
            if (connectionString != null)
            {
                ConnectionParameters parameters = new ConnectionParameters(connectionString);
                string provider = parameters["provider"];
                // Only these two providers are recognised; any other leaves _existingDatabase
                // null.
                if (provider.Equals(SqlDatabase.Provider, StringComparison.InvariantCultureIgnoreCase))
                {
                    SqlDatabase database = new SqlDatabase(parameters);
                    this._dbTypeSqlButton.Checked = true;
                    // Added so the saved server appears even when it was not among the local
                    // servers found.
                    _sqlServerCombo.Items.Add(database.ServerName);
                    _sqlServerCombo.Text = database.ServerName;
                    _sqlDatabaseText.Text = database.DatabaseName;
                    _sqlIntegratedCheck.Checked = database.IntegratedSecurity;
                    _sqlUserText.Text = database.UserName;
                    _sqlPasswordText.Text = database.Password;
                    _existingDatabase = database;
                }
                else if (provider.Equals(AccessDatabase.Provider, StringComparison.InvariantCultureIgnoreCase))
                {
                    AccessDatabase database = new AccessDatabase(parameters);
                    _dbTypeAccessButton.Checked = true;
                    this._accessPathText.Text = database.DatabasePath;
                    _existingDatabase = database;
                }
            }
            // A stored placeholder means the password was not saved last time; untick the option
            // and blank the box so the placeholder is never used as a password.
            if (_sqlPasswordText.Text == PASSWORD_PLACEHOLDER)
            {
                _savePasswordCheck.Checked = false;
                _sqlPasswordText.Text = "";
            }
            // Encryption defaults on when the existing section was already protected or integrated
            // security is ticked; the integrated box starts ticked, so this also holds when no SQL
            // Server settings were loaded.
            _encryptSettingsCheck.Checked = _sqlIntegratedCheck.Checked || _config.AppSettings.SectionInformation.IsProtected;
        }

        /// <summary>
        /// Create the new database from the user's selections and check the connection to it
        /// </summary>
        /// <returns>True if the connection to the new database succeeded</returns>
        private bool ConnectNewDatabase()
        {
            // A new database object is built on every attempt from the trimmed entries, replacing
            // any earlier one.
            if (_dbTypeSqlButton.Checked)
            {
                SqlDatabase database = new SqlDatabase();
                database.ServerName = _sqlServerCombo.Text.Trim();
                database.DatabaseName = _sqlDatabaseText.Text.Trim();
                database.IntegratedSecurity = _sqlIntegratedCheck.Checked;
                database.UserName = _sqlUserText.Text.Trim();
                database.Password = _sqlPasswordText.Text.Trim();
                _newDatabase = database;
            }
            else
            {
                AccessDatabase database = new AccessDatabase();
                database.DatabasePath = _accessPathText.Text.Trim();
                _newDatabase = database;
            }
            return _newDatabase.CheckConnection(true, Resources.ConnectionErrorMsg);
        }

        #endregion
        
        //============================================================
        #region Wizard navigation
        //============================================================

        // Based on user selections the wizard may include only a subset of
        // the possible pages, for example there may not need not be a copy of the
        // existing database if this is a reinstall, or databse ugprade may not be
        // required

        #region The wizard pages

        private void _sqlIntegratedCheck_CheckedChanged(object sender, EventArgs e)
        {
            // Hides the user, password, save and encrypt options when integrated security is used.
            this._sqlLoginPanel.Visible = !this._sqlIntegratedCheck.Checked;
        }

        #endregion
        
        #region Method: DoInstall()
        //------------------------------------------------------------
        /// <summary>
        /// Performs the actual installation
        /// </summary>
        //------------------------------------------------------------
        private void DoInstall()
        {
            // The cursor is restored even when Install or Save throws; the exception still reaches
            // the caller.
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // install database
                Database existingDatabase = _copyExistingData ? _existingDatabase : null;
                _newDatabase.Install(existingDatabase, new ProgressHandler(OnInstallProgress));
                if (this._dbTypeSqlButton.Checked)
                {
                    // The placeholder replaces the password only after Install has run with the
                    // real one and before WriteAppSettings, so only the saved settings lack it.
                    if (!this._savePasswordCheck.Checked)
                    {
                        (_newDatabase as SqlDatabase).Password = PASSWORD_PLACEHOLDER;
                    }
                }
                // Settings must be written before the section is protected or unprotected, and
                // both before Save.
                _newDatabase.WriteAppSettings(_config);
                // Encryption applies only to SQL Server logins with a user name and password;
                // integrated security and Access settings are always written unprotected, which
                // also undoes any earlier protection.
                if (this._dbTypeSqlButton.Checked
                    && (!this._sqlIntegratedCheck.Checked) 
                    && this._encryptSettingsCheck.Checked)
                {
                    // This provider uses the Windows Data Protection API (DPAPI).
                    _config.AppSettings.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                }
                else
                {
                    _config.AppSettings.SectionInformation.UnprotectSection();
                }
                // Writes the changes back to the LicenseTracker.exe configuration file.
                _config.Save();

                // update finished status
                OnInstallProgress(Resources.ProgressCompleteMsg, 1, 1);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        #endregion     
        #region Method _upgradeYesButton_CheckedChanged(object, EventArgs)
        //------------------------------------------------------------
        /// <summary>
        /// Enable moving to the next page only when the user chooses 
        /// to perform the upgrade
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // ------------------------------------------------------------
        private void _upgradeYesButton_CheckedChanged(object sender, EventArgs e)
        {
            // Next stays disabled while No, the default, is selected, so an upgrade needs explicit
            // consent.
            _wizard.NextEnabled = _upgradeYesButton.Checked;
        }
        #endregion

        #region Method: _accessBrowseButton_Click()
        //------------------------------------------------------------
        /// <summary>
        /// Prompts the user for the database path
        /// </summary>
        //------------------------------------------------------------
        private void _accessBrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Resources.AccessLocationTitle;
            dlg.Filter = Resources.AccessLocationFilter;
            dlg.CheckPathExists = true;
            // A file that does not exist yet may be chosen; only its folder must exist.
            dlg.CheckFileExists = false;
            dlg.FileName = this._accessPathText.Text;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this._accessPathText.Text = dlg.FileName;
            }
        }
        #endregion

        #region Method: _databaseTypePage_CloseFromNext(object, PageEventArgs)
        private void _databaseTypePage_CloseFromNext(object sender, PageEventArgs e)
        {
            if (_designTime) return;
            
            // Page order is info, type, Access, SQL, copy, upgrade, progress, so each step routes
            // past the database page not chosen.
            if (this._dbTypeSqlButton.Checked)
            {
                e.Page = this._sqlPage;
            }
            else
            {
                e.Page = this._accessPage;
            }
        }
        #endregion
        #region Method: _sqlPage_CloseFromBack(object, PageEventArgs)
        private void _sqlPage_CloseFromBack(object sender, PageEventArgs e)
        {
            if (_designTime) return;
            
            // Without this, Back would land on the Access page.
            e.Page = this._databaseTypePage;
        }

        #endregion
        #region Method: _accessPage_CloseFromBack(object, PageEventArgs)
        private void _accessPage_CloseFromBack(object sender, PageEventArgs e)
        {
            if (_designTime) return;
            
            e.Page = this._databaseTypePage;
        }

        #endregion

        #region Method: OnDatabaseDetailsComplete
        //------------------------------------------------------------
        /// <summary>
        /// Handle the user pressing next on their database selection
        /// </summary>
        /// <param name="currentPage">The current page - used to cancel 
        /// moving if we can't connect to the database</param>
        /// <param name="e">The Wizard page navigation event</param>
        //------------------------------------------------------------
        private void OnDatabaseDetailsComplete(WizardPage currentPage, PageEventArgs e)
        {
            if (ConnectNewDatabase())
            {
                e.Page = _copyExistingPage;
            }
            else
            {
                // A failed connection keeps the user on the same page.
                e.Page = currentPage;
            }
        }

        #endregion
        #region Method: _sqlPage_CloseFromNext(object, PageEventArgs)
        private void _sqlPage_CloseFromNext(object sender, PageEventArgs e)
        {
            if (_designTime) return;

            this.Cursor = Cursors.WaitCursor;
            OnDatabaseDetailsComplete(_sqlPage, e);
            this.Cursor = Cursors.Default;
        }

        #endregion
        #region Method: _accessPage_CloseFromNext(object, PageEventArgs)
        private void _accessPage_CloseFromNext(object sender, PageEventArgs e)
        {
            if (_designTime) return;

           OnDatabaseDetailsComplete(_accessPage, e);
        }

        #endregion
        #region Method: _accessPage_ShowFromBack(object, EventArgs)
        private void _accessPage_ShowFromBack(object sender, EventArgs e)
        {
            if (_designTime) return;

            // Going back from the copy page, _newDatabase holds the AccessDatabase built from this
            // page, so the trimmed path is shown.
            _accessPathText.Text = (_newDatabase as AccessDatabase).DatabasePath;
        }
        #endregion
        #region Method: _copyExistingPage_CloseFromBack(object, PageEventArgs)
        private void _copyExistingPage_CloseFromBack(object sender, PageEventArgs e)
        {
            if (_designTime) return;

            // Without this, Back would always land on the SQL page.
            if (_dbTypeSqlButton.Checked)
            {
                e.Page = _sqlPage;
            }
            else
            {
                e.Page = _accessPage;
            }
        }
        #endregion

        #region Method: _copyExistingPage_CloseFromNext(object, PageEventArgs)
        //------------------------------------------------------------
        /// <summary>
        /// This method validates the existing user database if the
        /// user has chosen to copy their existing installation 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The page navigation event.  If the existing 
        /// database fails validation the user stays on this page
        /// </param>
        //------------------------------------------------------------
        private void _copyExistingPage_CloseFromNext(object sender, PageEventArgs e)
        {
            if (_designTime) return;

            // Reset on every pass so returning and choosing No clears an earlier Yes.
            _copyExistingData = false;
            // When this page is skipped by _wizard.Next(), this handler still runs and the Yes
            // button is checked by default, so the _showCopyExistingPage test is what stops a copy
            // from a hidden page.
            if (_showCopyExistingPage && _copyExistingYesButton.Checked)
            {
                if (_existingDatabase.CheckConnection(false, Resources.ExistingConnectionErrorMsg))
                {
                    _copyExistingData = true;
                }
                else
                {
                    // Stay here when the existing database cannot be reached.
                    e.Page = _copyExistingPage;
                }

            }
        }
        #endregion

        #region Method: _copyExistingPage_ShowFromNext(object, EventArgs)
        //------------------------------------------------------------
        /// <summary>
        /// Determines whether to show the next page in the series depending
        /// on whether the we should show this page.  Copy existing will only
        /// be shown if we have both an existing database and a different 
        /// target database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //------------------------------------------------------------
        private void _copyExistingPage_ShowFromNext(object sender, EventArgs e)
        {
            if (_designTime) return;

            // Copying is offered only when there is an existing database, the target is a
            // different one, and the target is empty.
            _showCopyExistingPage = (_existingDatabase != null
                                        && !_newDatabase.IsSame(_existingDatabase)
                                        && (_newDatabase.IsEmpty));
            if (!_showCopyExistingPage)
            {
                // Skip the page; _copyExistingPage_CloseFromNext still runs.
                _wizard.Next();
            }
        }

        #endregion
        #region Method: _copyExistingPage_ShowFromBack(object, EventArgs)
        //------------------------------------------------------------
        /// <summary>
        /// Determines whether to go back a page depending on whether
        /// we should show copy existing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //------------------------------------------------------------
        private void _copyExistingPage_ShowFromBack(object sender, EventArgs e)
        {
            if (_designTime) return;
            
            // Skip back over the page when it was hidden going forward.
            if (!_showCopyExistingPage)
            {
                _wizard.Back();
            }
        }

        #endregion

        #region Method: _upgradePage_ShowFromNext(object, EventArgs)
        //------------------------------------------------------------
        /// <summary>
        /// Determines whether to  move to the next page 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //------------------------------------------------------------
        private void _upgradePage_ShowFromNext(object sender, EventArgs e)
        {
            if (_designTime) return;

            // An upgrade is needed if the target needs one, or if data is being copied from an
            // existing database that does.
            _showUpgradePage = (_newDatabase.RequiresUpgrade 
                                || (_copyExistingData && _existingDatabase.RequiresUpgrade));
            // The V4 notice refers to the database the data comes from.
            if (_copyExistingData)
            {
                _v4UpgradeLabel.Visible = _existingDatabase.IsSchemaV4;
            }
            else
            {
                _v4UpgradeLabel.Visible = _newDatabase.IsSchemaV4;
            }
            if (_showUpgradePage)
            {
                // Follows _upgradeYesButton_CheckedChanged, which does not fire when Yes is still
                // checked from an earlier visit.
                _wizard.NextEnabled = _upgradeYesButton.Checked;
            }
            else
            {
                _wizard.Next();
            }
        }

        #endregion
        #region Method: _upgradePage_ShowFromBack(object, EventArgs)
        //------------------------------------------------------------
        /// <summary>
        /// Determine whether to move back depending on whether we should show upgrade
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //------------------------------------------------------------
        private void _upgradePage_ShowFromBack(object sender, EventArgs e)
        {
            if (_designTime) return;

            // Skip back over the page when it was hidden going forward.
            if (!_showUpgradePage)
            {
                _wizard.Back();
            }
        }

        #endregion

        #region Method: _progressPage_ShowFromNext(object, EventArgs)
        //------------------------------------------------------------
        /// <summary>
        /// Start the installation when moving to this page form 
        /// the previous one.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //------------------------------------------------------------
        private void _progressPage_ShowFromNext(object sender, EventArgs e)
        {
            if (_designTime) return;

            _wizard.NextEnabled = false;
            _wizard.BackEnabled = false;
            _wizard.CancelEnabled = false;
            // Paint the progress page before DoInstall blocks the UI thread.
            _progressPage.Refresh();
            DoInstall();
            // Only Next is re-enabled; Back and Cancel stay disabled once the install has run.
            _wizard.NextEnabled = true;
        }

        #endregion

        #region Method: OnInstallProgress(string, int, int)
        //------------------------------------------------------------
        /// <summary>
        /// Updates the progress bar
        /// </summary>
        //------------------------------------------------------------
        private void OnInstallProgress(String message, int maxValue, int currentValue)
        {
            if (message != this._progressLabel.Text)
            {
                this._progressLabel.Text = message;
                this._progressLabel.Invalidate();
            }
            // work in terms of percentages for large values

            if (maxValue > 100)
            {
                // Integer division scales to a percentage: maxValue 250 gives divisor 2, so 120 of
                // 250 shows as 60 of 100. For maxValue 150 to 199 the divisor is 1, so
                // currentValue can stay above 100, hence the clamp below.
                int divisor = maxValue / 100;
                currentValue /= divisor;
                maxValue = 100;
            }
            if (currentValue > maxValue)
            {
                currentValue = maxValue;
            }
            if (_progressBar.Value != currentValue || _progressBar.Maximum != maxValue)
            {
                // Maximum is set before Value so that a Value above the old Maximum is not
                // rejected.
                _progressBar.Maximum = maxValue;
                _progressBar.Value = currentValue;
                _progressLabel.Invalidate();
            }
            // The install runs on the UI thread, so the form is repainted here; otherwise the
            // label and bar would not redraw until it finished.
            this.Update();
        }
        #endregion
        #region Method: MainForm_FormClosing(object, FormClosingEventArgs)

        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (_designTime) return;

            // The question is skipped only on the progress page once Next is enabled again, that
            // is after the install completed.
            bool showQuestion = (_wizard.Page != _progressPage) || (!_wizard.NextEnabled);
            if (showQuestion)
            {
                // The wording differs when there was no existing database to fall back on.
                string cancelMessage = _existingDatabase == null 
                                       ? Resources.CancelNoDatabaseMsg 
                                       : Resources.CancelMsg;
                if (MessageBoxEx.ShowQuestion(Resources.CancelTitle, cancelMessage) == DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion

        #endregion
    }
}
