namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A progress form displayed while authentications are imported
    /// </summary>
    public partial class AuthenticationImportProgressForm : Infralution.Controls.ProgressForm
    {
        #region Construction and Finalisation

        /// <summary>
        /// Create a new instance
        /// </summary>
        public AuthenticationImportProgressForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #endregion
    }
}
