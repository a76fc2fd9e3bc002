using System;
using System.Reflection;
using System.Windows.Forms;
using Infralution.Common;
using Xunit;

namespace Infralution.Tests.Controls
{
    /// <summary>
    /// Infralution.Common as the tracker and installer use it (needs DISPLAY for the message boxes)
    /// </summary>
    public class CommonTests
    {
        /// <summary>
        /// Show a message box, answer it with the given result and return the text it showed
        /// (read from Mono's message box form)
        /// </summary>
        private static string Answer(Func<DialogResult> show, DialogResult answer, out DialogResult result)
        {
            string text = null;
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                {
                    FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field != null)
                    {
                        timer.Stop();
                        text = (string)field.GetValue(form);
                        form.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            result = show();
            timer.Dispose();
            return text;
        }

        [Fact]
        public void MessagesAreFormattedOnlyWhenArgumentsAreGiven()
        {
            DialogResult result;
            Assert.Equal("Delete 2 keys?", Answer(() => MessageBoxEx.ShowQuestion("Title", "Delete {0} keys?", 2), DialogResult.No, out result));
            Assert.Equal(DialogResult.No, result);
            Assert.Equal("at {Main}", Answer(() => MessageBoxEx.ShowError("Title", "at {Main}"), DialogResult.OK, out result));
        }
    }
}
