using System;

namespace Infralution.Licensing.ASP {
    
    /// <summary>
    /// Delegate for the event that is raised when periodic re-authentication of the 
    /// product license fails.   You can use this event to respond appropriately in
    /// your application, for example by closing open documents and preventing the
    /// user from making any further changes.
    /// </summary>
    /// <param name="sender">the object sending the event</param>
    /// <param name="e">The detail of the result of the re-authentication</param>
    [Serializable]
    public delegate void BackgroundReauthenticationFailedHandler(object sender,BackgroundReauthenticationFailedEventArgs e);
}
