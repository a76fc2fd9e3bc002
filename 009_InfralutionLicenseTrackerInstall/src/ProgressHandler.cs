namespace Infralution.LicenseTracker.Installer
{
    /// <summary>
    /// Reports the progress of a long running operation, such as installing or upgrading a database
    /// </summary>
    /// <param name="message">message to display</param>
    /// <param name="maxValue">maximum progress bar value</param>
    /// <param name="currentValue">current progress bar value</param>
    public delegate void ProgressHandler(string message, int maxValue, int currentValue);
}
