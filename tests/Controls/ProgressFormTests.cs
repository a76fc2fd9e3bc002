using System;
using System.Windows.Forms;
using Infralution.Controls;
using Xunit;

namespace Infralution.Tests.Controls
{
    public class ProgressFormTests
    {
        /// <summary>
        /// The tracker runs its operations on the UI thread and checks Cancelled between steps,
        /// so a click on Cancel that is waiting in the queue must be seen there.
        /// </summary>
        [Fact]
        public void CancelClickedDuringTheOperationIsSeen()
        {
            using (TestProgressForm form = new TestProgressForm())
            {
                form.Maximum = 3;
                form.Show();
                form.Message = "Step 1";
                Assert.False(form.Cancelled);
                form.PerformStep();
                form.BeginInvoke(new MethodInvoker(form.ClickCancel));
                Assert.True(form.Cancelled);
                Assert.Equal(1, form.Value);
                form.Close();
            }
        }

        private class TestProgressForm : ProgressForm
        {
            public int Value { get { return progressBar.Value; } }
            public void ClickCancel() { cancellationButton.PerformClick(); }
        }
    }
}
