using System;
using Microsoft.Office.Interop.Outlook;

using Infralution.LicenseTracker.Properties;
using Infralution.Common;

namespace Infralution.LicenseTracker
{
	/// <summary>
	/// This class provides access to the Outlook application
	/// </summary>
	public static class OutlookIntegration
	{
        #region Member variables
        /// <summary>
        /// Cached after the first successful creation. If Outlook fails to start it stays null, so
        /// each later access retries and may show the error again.
        /// </summary>
        private static Microsoft.Office.Interop.Outlook.Application _application;
        #endregion

        #region Properties
        /// <summary>
        /// Get the Outlook Application
        /// </summary>
        public static Microsoft.Office.Interop.Outlook.Application Application
        {
            get
            {
                // create the Outlook application on first use, reporting any failure to start it
                if (_application == null)
                {
                    try
                    {
                        _application = new Microsoft.Office.Interop.Outlook.ApplicationClass();
                    }
                    catch (System.Exception ex)
                    {
                        MessageBoxEx.ShowError(Resources.OutlookErrorTitle, Resources.OutlookErrorMsg, ex.Message);
                    }
                }
                // Null when Outlook could not be started.
                return _application;
            }
        }
        #endregion
	}
}
