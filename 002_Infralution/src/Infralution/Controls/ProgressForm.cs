using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls
{
    /// <summary>
    /// A form that shows the progress of a long operation run on the UI thread, with a
    /// message, a progress bar and a button that lets the user cancel the operation.
    /// </summary>
    /// <remarks>
    /// The operation shows the form, then sets the Message, calls PerformStep and checks
    /// Cancelled as it goes; each of these lets the form repaint and handle the Cancel click.
    /// </remarks>
    public class ProgressForm : BaseForm
    {
        /// <summary>
        /// The button that cancels the operation
        /// </summary>
        protected Button cancellationButton;

        /// <summary>
        /// The bar showing the progress
        /// </summary>
        protected ProgressBar progressBar;

        /// <summary>
        /// The label showing the message
        /// </summary>
        protected Label label;

        private bool _cancelled;

        /// <summary>
        /// Create a new instance. The controls exist when the constructor of a derived form
        /// applies its resources to them.
        /// </summary>
        public ProgressForm()
        {
            cancellationButton = new Button();
            progressBar = new ProgressBar();
            label = new Label();
            SuspendLayout();
            label.Location = new Point(12, 12);
            label.Size = new Size(376, 20);
            label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label.Name = "label";
            progressBar.Location = new Point(12, 38);
            progressBar.Size = new Size(376, 20);
            progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            progressBar.Step = 1;
            progressBar.Name = "progressBar";
            cancellationButton.Location = new Point(313, 70);
            cancellationButton.Size = new Size(75, 23);
            cancellationButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancellationButton.Text = "Cancel";
            cancellationButton.Name = "cancellationButton";
            cancellationButton.Click += new EventHandler(OnCancellationButtonClick);
            ClientSize = new Size(400, 105);
            Controls.Add(label);
            Controls.Add(progressBar);
            Controls.Add(cancellationButton);
            CancelButton = cancellationButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }

        /// <summary>
        /// The message describing the current step
        /// </summary>
        public string Message
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                ProcessEvents();
            }
        }

        /// <summary>
        /// The value of the progress bar when the operation starts
        /// </summary>
        public int Minimum
        {
            get { return progressBar.Minimum; }
            set { progressBar.Minimum = value; }
        }

        /// <summary>
        /// The value of the progress bar when the operation is complete
        /// </summary>
        public int Maximum
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        /// <summary>
        /// True once the user has pressed the Cancel button
        /// </summary>
        public bool Cancelled
        {
            get
            {
                ProcessEvents();
                return _cancelled;
            }
        }

        /// <summary>
        /// Advance the progress bar by one step
        /// </summary>
        public void PerformStep()
        {
            progressBar.PerformStep();
            ProcessEvents();
        }

        /// <summary>
        /// Let the form repaint and handle a click on Cancel while the operation runs on the
        /// UI thread
        /// </summary>
        private void ProcessEvents()
        {
            if (Visible)
            {
                Application.DoEvents();
            }
        }

        private void OnCancellationButtonClick(object sender, EventArgs e)
        {
            _cancelled = true;
        }
    }
}
