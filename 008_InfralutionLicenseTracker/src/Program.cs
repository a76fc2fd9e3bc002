using System;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Infralution.Common;
using Infralution.Licensing;
using Infralution.LicenseTracker.Installer;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Application entry point class
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The key under which the evaluation of the suite is recorded
        /// </summary>
        private const string EvaluationKey = "ILSaHJ56";

        private static MainForm _mainForm;

        /// <summary>
        /// The main form of the running program
        /// </summary>
        public static MainForm MainForm
        {
            get { return _mainForm; }
        }

        /// <summary>
        /// The main entry point for the application: check the license, open the database named
        /// by the application configuration and show the main form.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);

            // check for license
            AuthenticatedLicense license = LicenseUtilities.ILSLicense;
            while (license == null)
            {
                // display the evaluation dialog if the license is invalid or not installed
                EvaluationDialog dlg = new EvaluationDialog(new RegistryEvaluationMonitor(EvaluationKey));
                dlg.EvaluationMessage = Resources.EvaluationMsg;
                EvaluationDialogResult result = dlg.ShowDialog();
                if (result == EvaluationDialogResult.Exit)
                {
                    return;
                }
                else if (result == EvaluationDialogResult.Continue)
                {
                    break;
                }
                // a failed or cancelled install returns null, which shows the evaluation dialog again
                license = InstallLicense();
            }

            try
            {
                try
                {
                    LicenseDatabase.Open();
                }
                catch (InvalidDataException)
                {
                    // a database of an older schema is upgraded as the installer does it, then opened
                    DatabaseUpgradeProgressForm progress = new DatabaseUpgradeProgressForm();
                    progress.Show();
                    try
                    {
                        if (!UpgradeDatabase(ConfigurationManager.AppSettings["ConnectionString"],
                            delegate(string message, int maxValue, int currentValue)
                            {
                                progress.Message = message;
                                progress.Maximum = maxValue;
                                progress.PerformStep();
                            }))
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        progress.Close();
                    }
                    LicenseDatabase.Open();
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(Resources.DatabaseErrorTitle, Resources.DatabaseErrorMsg, ex.Message);
                return;
            }
            try
            {
                _mainForm = new MainForm(false);
                Application.Run(_mainForm);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                LicenseDatabase.Close();
            }
        }

        /// <summary>
        /// Upgrade the database to the installer's schema, as the installer does, if its schema is older
        /// </summary>
        /// <param name="connectionString">The connection string the installer wrote</param>
        /// <param name="progressHandler">Reports the progress of the upgrade</param>
        /// <returns>True if the database was upgraded</returns>
        public static bool UpgradeDatabase(string connectionString, ProgressHandler progressHandler)
        {
            ConnectionParameters parameters = new ConnectionParameters(connectionString);
            Database database;
            if (parameters["provider"].Equals("SQLOLEDB.1", StringComparison.InvariantCultureIgnoreCase))
            {
                database = new SqlDatabase(parameters);
            }
            else
            {
                database = new AccessDatabase(parameters);
            }
            if (!database.CheckConnection(false, Installer.Properties.Resources.ConnectionErrorMsg) || !database.RequiresUpgrade)
            {
                return false;
            }
            database.Install(null, progressHandler);
            return true;
        }

        /// <summary>
        /// Let the user install a license for the License Tracker
        /// </summary>
        /// <returns>The installed license, or null if none was installed</returns>
        public static AuthenticatedLicense InstallLicense()
        {
            string filename = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                @"\Infralution\Licenses\ILS4.lic";
            AuthenticatedLicenseInstallForm licenseInstallForm = new AuthenticatedLicenseInstallForm();
            return licenseInstallForm.ShowDialog(filename, LicenseUtilities.ILSLicense);
        }

        /// <summary>
        /// Handle an unhandled exception: show it, then exit
        /// </summary>
        static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
            Application.Exit();
        }

        /// <summary>
        /// Show the innermost exception with its (shortened) stack trace
        /// </summary>
        static void HandleException(Exception ex)
        {
            Exception inner = ExceptionUtilities.GetInnermostException(ex);
            string stack = inner.StackTrace ?? "";
            if (stack.Length > 1000)
            {
                stack = stack.Substring(0, 1000) + "...";
            }
            MessageBoxEx.ShowError(Resources.UnhandledExceptionTitle, Resources.UnhandledExceptionMsg,
                inner.GetType().Name, inner.Message, stack);
        }
    }
}
