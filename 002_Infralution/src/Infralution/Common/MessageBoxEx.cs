using System;
using System.Windows.Forms;

namespace Infralution.Common
{
    /// <summary>
    /// Shows the standard message boxes used by the applications, formatting the message
    /// with the given arguments
    /// </summary>
    public static class MessageBoxEx
    {
        /// <summary>
        /// Show an error message
        /// </summary>
        /// <param name="title">The caption of the message box</param>
        /// <param name="message">The message, a format string when args are given</param>
        /// <param name="args">The arguments formatted into the message</param>
        /// <returns>The button the user pressed</returns>
        public static DialogResult ShowError(string title, string message, params object[] args)
        {
            return Show(title, message, args, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Show a question that the user answers Yes or No
        /// </summary>
        /// <param name="title">The caption of the message box</param>
        /// <param name="message">The question, a format string when args are given</param>
        /// <param name="args">The arguments formatted into the question</param>
        /// <returns>DialogResult.Yes or DialogResult.No</returns>
        public static DialogResult ShowQuestion(string title, string message, params object[] args)
        {
            return Show(title, message, args, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Show an information message
        /// </summary>
        /// <param name="title">The caption of the message box</param>
        /// <param name="message">The message, a format string when args are given</param>
        /// <param name="args">The arguments formatted into the message</param>
        /// <returns>The button the user pressed</returns>
        public static DialogResult ShowMessage(string title, string message, params object[] args)
        {
            return Show(title, message, args, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Format the message and show it. A message without args is shown as it is, so text
        /// that holds braces (such as a stack trace) can be passed already formatted.
        /// </summary>
        private static DialogResult Show(string title, string message, object[] args,
                                         MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (args != null && args.Length > 0)
            {
                message = String.Format(message, args);
            }
            return MessageBox.Show(message, title, buttons, icon);
        }
    }
}
