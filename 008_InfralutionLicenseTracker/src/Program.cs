using System;
using System.Threading;
using System.Windows.Forms;
using Infralution.Common;
using Infralution.Licensing;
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
                LicenseDatabase.Open();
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
