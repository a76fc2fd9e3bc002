namespace Infralution.LicenseTracker.Installer
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using Infralution.Common;
    using Infralution.LicenseTracker.Installer.Properties;

    /// <summary>
    /// Application entry point class
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            // handle exceptions
            Application.ThreadException
                += new ThreadExceptionEventHandler(OnThreadException);
            // This must run before any window is created, so it stays ahead of Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);

            // need to init CurrentUICulture explicitly to be sure that resouces will be found
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            
            try 
            {
                Application.Run(new MainForm(false));
            }
            catch (Exception ex)
            {
                // Exceptions that escape Run, such as those thrown while constructing MainForm,
                // are caught here.
                HandleException(ex);
            }
        }

        /// <summary>
        /// Handle an unhandled exception - just displays it for now
        /// </summary>
        static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
            // After the error is shown the application exits rather than continuing in an unknown
            // state.
            Application.Exit();
        }

        /// <summary>
        /// Handle an exception
        /// </summary>
        static void HandleException(Exception ex)
        {
            // get the inner most exception
            Exception inner = ExceptionUtilities.GetInnermostException(ex);
            
            // Trim the stack trace if it is long
            string stack = inner.StackTrace;
            // Stack traces longer than 1000 characters are cut to the first 1000 with "..."
            // appended, which keeps the message box a usable size.
            if (stack.Length > 1000)
            {
                stack = stack.Substring(0,1000) + "...";
            }

            // put up the the error message
            string message = string.Format(Resources.UnhandledExceptionMsg,
                inner.GetType().Name,
                inner.Message,
                stack);
            MessageBoxEx.ShowError(Resources.UnhandledExceptionTitle, message);
        }
    }
}
