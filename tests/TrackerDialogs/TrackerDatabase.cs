using System;
using System.IO;
using System.Windows.Forms;
using Infralution.LicenseTracker;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// A new tracker database made from License.schema for each test, and a way to work a modal
    /// dialog from inside its own message loop
    /// </summary>
    public abstract class TrackerDatabase : IDisposable
    {
        protected string _path = Path.Combine(Path.GetTempPath(), "TrackerDialogs" + Guid.NewGuid().ToString("N") + ".mdb");
        private Timer _watchdog = new Timer();

        protected TrackerDatabase()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License.schema"), _path);
            LicenseDatabase.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _path, "#{0:MM/dd/yyyy HH:mm:ss}#", "%", 255);
            // a dialog that a test leaves waiting (an unexpected message, say) is cancelled after a
            // while, so the test fails instead of hanging
            DateTime end = DateTime.Now.AddSeconds(30);
            _watchdog.Interval = 1000;
            _watchdog.Tick += delegate
            {
                if (DateTime.Now < end) return;
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Modal) form.DialogResult = DialogResult.Cancel;
                }
            };
            _watchdog.Start();
        }

        public virtual void Dispose()
        {
            _watchdog.Dispose();
            LicenseDatabase.Close();
            File.Delete(_path);
        }

        /// <summary>
        /// Add a row with the given name and return its ID
        /// </summary>
        protected static int NewRow(string table, string name)
        {
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO " + table + " (Name) VALUES (?)", name);
            return Convert.ToInt32(LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT @@IDENTITY"));
        }

        /// <summary>
        /// Return the number of rows of a table that meet a condition, with a ? for each value
        /// </summary>
        protected static int Count(string table, string condition = "1 = 1", params object[] values)
        {
            return Convert.ToInt32(LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT COUNT(*) FROM " + table + " WHERE " + condition, values));
        }

        /// <summary>
        /// Run the action on the first shown form of the given type, from the message loop of the
        /// modal dialog that is about to open
        /// </summary>
        protected static void WhenShown<T>(Action<T> action) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is T && form.Visible)
                    {
                        timer.Dispose();
                        action((T)form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Answer every message box shown until the returned timer is disposed
        /// </summary>
        protected static IDisposable AnswerMessageBoxes(DialogResult answer)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Visible && form.GetType().Name.Contains("MessageBox"))
                    {
                        form.DialogResult = answer;
                        return;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Return the control of a form with the given name
        /// </summary>
        protected static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
