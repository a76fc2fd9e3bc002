// Part of the Outlook stand-in (see Application.cs): a mail is a MIME message (MimeKit); displaying
// one writes it to the Outbox folder and shows it in a plain window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MimeKit;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A mail message
    /// </summary>
    public interface MailItem
    {
        /// <summary>The To recipients, separated by semicolons</summary>
        string To { get; set; }

        /// <summary>The BCC recipients, separated by semicolons</summary>
        string BCC { get; set; }

        /// <summary>The subject</summary>
        string Subject { get; set; }

        /// <summary>When the mail was made</summary>
        DateTime CreationTime { get; }

        /// <summary>The attached files</summary>
        Attachments Attachments { get; }

        /// <summary>Returns a new mail forwarding this one with its attachments</summary>
        MailItem Forward();

        /// <summary>Shows the mail (and writes it to the outbox)</summary>
        void Display(object Modal);
    }

    /// <summary>
    /// A mail message read from or written to a mailbox folder
    /// </summary>
    public class MailItemClass : MailItem
    {
        private MimeMessage _message;

        internal MailItemClass(MimeMessage message)
        {
            _message = message;
        }

        /// <inheritdoc/>
        public string To
        {
            get { return GetAddresses(_message.To); }
            set { SetAddresses(_message.To, value); }
        }

        /// <inheritdoc/>
        public string BCC
        {
            get { return GetAddresses(_message.Bcc); }
            set { SetAddresses(_message.Bcc, value); }
        }

        /// <inheritdoc/>
        public string Subject
        {
            get { return _message.Subject; }
            set { _message.Subject = value; }
        }

        /// <inheritdoc/>
        public DateTime CreationTime
        {
            get { return _message.Date.LocalDateTime; }
        }

        /// <inheritdoc/>
        public Attachments Attachments
        {
            get { return new Attachments(_message.Attachments); }
        }

        /// <inheritdoc/>
        public MailItem Forward()
        {
            BodyBuilder body = new BodyBuilder();
            body.TextBody = string.Format("\r\n\r\n-----Original Message-----\r\nFrom: {0}\r\nSent: {1}\r\nSubject: {2}\r\n\r\n{3}",
                _message.From, CreationTime, Subject, _message.TextBody);
            foreach (MimePart part in _message.Attachments)
            {
                MemoryStream content = new MemoryStream();
                part.Content.DecodeTo(content);
                body.Attachments.Add(part.FileName, content.ToArray());
            }
            MimeMessage message = new MimeMessage();
            message.Subject = "FW: " + Subject;
            message.Body = body.ToMessageBody();
            return new MailItemClass(message);
        }

        /// <inheritdoc/>
        public void Display(object Modal)
        {
            _message.Date = DateTimeOffset.Now;
            string file = Path.Combine(ApplicationClass.OutboxFolder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".eml");
            _message.WriteTo(file);

            StringBuilder text = new StringBuilder();
            text.AppendLine("To: " + To);
            text.AppendLine("BCC: " + BCC);
            text.AppendLine("Subject: " + Subject);
            foreach (MimePart part in _message.Attachments)
            {
                text.AppendLine("Attachment: " + part.FileName);
            }
            text.AppendLine();
            text.Append(_message.TextBody);
            Form form = new Form();
            form.Text = (Subject ?? "") + " - Message (saved to " + file + ")";
            form.ClientSize = new Size(560, 400);
            TextBox box = new TextBox();
            box.Multiline = true;
            box.ReadOnly = true;
            box.ScrollBars = ScrollBars.Both;
            box.Dock = DockStyle.Fill;
            box.Text = text.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
            form.Controls.Add(box);
            form.Shown += delegate { box.Select(0, 0); };
            if (Modal is bool && (bool)Modal)
            {
                form.ShowDialog();
            }
            else
            {
                form.Show();
            }
        }

        private static string GetAddresses(InternetAddressList list)
        {
            List<string> addresses = new List<string>();
            foreach (MailboxAddress address in list.Mailboxes)
            {
                addresses.Add(address.Address);
            }
            return string.Join("; ", addresses.ToArray());
        }

        private static void SetAddresses(InternetAddressList list, string value)
        {
            list.Clear();
            foreach (string address in (value ?? "").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (address.Trim().Length > 0) list.Add(new MailboxAddress("", address.Trim()));
            }
        }
    }

    /// <summary>
    /// The attachments of a mail
    /// </summary>
    public class Attachments : IEnumerable
    {
        private List<Attachment> _attachments = new List<Attachment>();

        internal Attachments(IEnumerable<MimeEntity> parts)
        {
            foreach (MimeEntity part in parts)
            {
                if (part is MimePart) _attachments.Add(new Attachment((MimePart)part));
            }
        }

        /// <inheritdoc/>
        public IEnumerator GetEnumerator()
        {
            return _attachments.GetEnumerator();
        }
    }

    /// <summary>
    /// An attached file
    /// </summary>
    public class Attachment
    {
        private MimePart _part;

        internal Attachment(MimePart part)
        {
            _part = part;
        }

        /// <summary>Saves the attached file under the given path</summary>
        public void SaveAsFile(string Path)
        {
            using (FileStream stream = File.Create(Path))
            {
                _part.Content.DecodeTo(stream);
            }
        }
    }
}
