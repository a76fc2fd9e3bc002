using System;

namespace Infralution.Controls 
{
    /// <summary>
    /// Delegate for handling ValidateTextError events - these occur when 
    /// a Text Validation rule is violated.
    /// </summary>
    public delegate void ValidateTextErrorHandler(object sender, ValidateTextErrorEventArgs e);

    /// <summary>
    /// Arguments for ValidateTextError events
    /// </summary>
    public class ValidateTextErrorEventArgs : EventArgs
    {
    }
}
