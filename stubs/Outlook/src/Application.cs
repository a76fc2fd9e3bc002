// Stand-in for Microsoft Outlook and its interop assembly (Microsoft.Office.Interop.Outlook), which
// cannot be had here. It offers only the members the License Tracker calls, over a mailbox kept as
// files: the folder named by the appSettings key "OutlookMailbox" (relative to the user's
// application data folder) is the mailbox, its sub folders are mail folders, and each *.eml file
// (MIME, read and written with MimeKit) in them is a mail with its attachments. Inbox is the default
// inbox; a mail the program displays is shown in a window and written to the Outbox folder.
using System;
using System.Configuration;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Kinds of item that CreateItem makes
    /// </summary>
    public enum OlItemType
    {
        /// <summary>A mail message</summary>
        olMailItem = 0
    }

    /// <summary>
    /// The default folders of a mailbox
    /// </summary>
    public enum OlDefaultFolders
    {
        /// <summary>The inbox</summary>
        olFolderInbox = 6
    }

    /// <summary>
    /// The Outlook application
    /// </summary>
    public interface _Application
    {
        /// <summary>Returns the namespace of the given type ("MAPI")</summary>
        NameSpace GetNamespace(string type);

        /// <summary>Creates a new item of the given type</summary>
        object CreateItem(OlItemType itemType);
    }

    /// <summary>
    /// The Outlook application
    /// </summary>
    public interface Application : _Application
    {
    }

    /// <summary>
    /// Opens the mailbox folder named by the "OutlookMailbox" setting
    /// </summary>
    public class ApplicationClass : Application
    {
        private const string MailboxSetting = "OutlookMailbox";
        internal const string InboxName = "Inbox";
        private const string OutboxName = "Outbox";
        private NameSpaceClass _namespace;

        /// <summary>
        /// Starts the stand-in, failing as Outlook does when there is no mailbox to open
        /// </summary>
        public ApplicationClass()
        {
            string path = ConfigurationManager.AppSettings[MailboxSetting];
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("No mailbox folder is set (appSettings key " + MailboxSetting + ").");
            }
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), path);
            Directory.CreateDirectory(Path.Combine(path, InboxName));
            Directory.CreateDirectory(Path.Combine(path, OutboxName));
            OutboxFolder = Path.Combine(path, OutboxName);
            _namespace = new NameSpaceClass(path);
        }

        /// <summary>
        /// The folder that displayed mails are written to
        /// </summary>
        internal static string OutboxFolder { get; private set; }

        /// <inheritdoc/>
        public NameSpace GetNamespace(string type)
        {
            return _namespace;
        }

        /// <inheritdoc/>
        public object CreateItem(OlItemType itemType)
        {
            return new MailItemClass(new MimeKit.MimeMessage());
        }
    }

    /// <summary>
    /// The mail namespace: the mailbox
    /// </summary>
    public interface NameSpace
    {
        /// <summary>The top level folders (the mailbox itself)</summary>
        Folders Folders { get; }

        /// <summary>Returns a default folder of the mailbox</summary>
        MAPIFolder GetDefaultFolder(OlDefaultFolders folderType);
    }

    /// <summary>
    /// The mailbox folder as the namespace
    /// </summary>
    public class NameSpaceClass : NameSpace
    {
        private MAPIFolder _mailbox;

        internal NameSpaceClass(string path)
        {
            _mailbox = new MAPIFolder(path, this);
        }

        /// <inheritdoc/>
        public Folders Folders
        {
            get { return new Folders(new MAPIFolder[] { _mailbox }); }
        }

        /// <inheritdoc/>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            return _mailbox.Folders[ApplicationClass.InboxName];
        }
    }
}
