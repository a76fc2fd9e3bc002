using System.ComponentModel;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Progress form shown while the authentication limits of license keys are set. The
    /// cancellation button, progress bar and label are inherited from ProgressForm; only the
    /// caption and message differ from the other progress forms.
    /// </summary>
    public class AuthenticationLimitsProgressForm : ProgressForm
    {
        /// <summary>
        /// The default constructor
        /// </summary>
        public AuthenticationLimitsProgressForm()
        {
            new ComponentResourceManager(typeof(AuthenticationLimitsProgressForm)).ApplyResources(this, "$this");
            this.Message = "Setting Authentication Limits";
        }
    }
}
