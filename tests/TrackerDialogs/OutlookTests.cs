/*
 * Runs the main window's mail jobs against a mailbox kept as a folder under the user's application
 * data, named by the OutlookMailbox setting. Mails to be read are written as .eml files into its
 * Inbox, and mails the form sends appear as files in its Outbox. The constructor empties both
 * folders and shows a MainForm. Tests call the form's private handlers by name through Run and
 * read the outbox back with MimeKit. Dispose closes leftover message windows, then the form, then
 * the base database.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infralution.LicenseTracker;
using MimeKit;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// The main window's Outlook jobs on the Outlook stand-in's mailbox (the folder the test
    /// configuration names)
    /// </summary>
    public class OutlookTests : SalesDatabase
    {
        private string _mailbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                               ConfigurationManager.AppSettings["OutlookMailbox"]);
        private MainForm _form;

        public OutlookTests()
        {
            // Both folders are created if absent and emptied. Files from an earlier test are then
            // never read or counted.
            foreach (string folder in new[] { "Inbox", "Outbox" })
            {
                Directory.CreateDirectory(Path.Combine(_mailbox, folder));
                foreach (string file in Directory.GetFiles(Path.Combine(_mailbox, folder)))
                {
                    File.Delete(file);
                }
            }
            _form = new MainForm(false);
            _form.Show();
            // DoEvents lets the new form handle its pending messages before a test calls into it.
            Application.DoEvents();
        }

        public override void Dispose()
        {
            // A copy of OpenForms is walked, because closing a form removes it from that
            // collection.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Any window other than the main form whose caption contains Message is closed.
                if (form != _form && form.Text.Contains("Message")) form.Close();
            }
            _form.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Put a mail with the given subject and a CSV attachment in the inbox
        /// </summary>
        private void Receive(string file, string subject, string csv)
        {
            BodyBuilder body = new BodyBuilder();
            body.TextBody = "Sales attached";
            // The CSV is attached as UTF-8 bytes under the name sales.csv, which the forward test
            // later looks for.
            body.Attachments.Add("sales.csv", System.Text.Encoding.UTF8.GetBytes(csv));
            MimeMessage message = new MimeMessage();
            message.Subject = subject;
            message.From.Add(new MailboxAddress("", "shop@example.com"));
            message.Body = body.ToMessageBody();
            message.WriteTo(Path.Combine(_mailbox, "Inbox", file));
        }

        private void Run(string method)
        {
            // The handlers are private instance methods, so they are found by name through
            // reflection. DoEvents then lets any window they open or change process its messages.
            typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_form, null);
            Application.DoEvents();
        }

        /// <summary>
        /// Select every customer in the customers list
        /// </summary>
        private void SelectAllCustomers()
        {
            // RefreshData loads the lists. Selecting every row in the customer tab's tree makes
            // all customers the recipients of the mail jobs.
            Run("RefreshData");
            TabPage tab = (TabPage)typeof(MainForm).GetField("_customerTab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_form);
            ((ITabView)tab.Controls[0]).Tree.SelectAllRows();
        }

        /// <summary>
        /// Return the mails written to the outbox
        /// </summary>
        private MimeMessage[] Outbox()
        {
            // Every file in the Outbox is parsed as a message, and the tests expect exactly one.
            return Directory.GetFiles(Path.Combine(_mailbox, "Outbox")).Select(f => MimeMessage.Load(f)).ToArray();
        }

        [Fact]
        public void SalesAttachedToMatchingMailsAreImported()
        {
            Receive("1.eml", "Sale notification", Sales);
            // The Newsletter mail names an unknown product. Only T1 and T2 being imported shows
            // its attachment was never read.
            Receive("2.eml", "Newsletter", "txn_id,item\nT9,NOPE\n");
            Run("ImportSalesFromOutlook");
            Assert.Equal(new[] { "T1", "T2" }, new SaleRecordset(true).Cast<Sale>().Select(s => s.Reference).OrderBy(r => r).ToArray());
        }

        [Fact]
        public void NewEmailIsAddressedToTheSelectedCustomers()
        {
            ImportSales(Sales);
            SelectAllCustomers();
            Run("NewEmail");
            MimeMessage mail = Outbox().Single();
            // The addresses of both imported customers go into Bcc, sorted here for comparison.
            Assert.Equal(new[] { "lee@example.com", "ray@example.com" }, mail.Bcc.Mailboxes.Select(m => m.Address).OrderBy(a => a).ToArray());
        }

        [Fact]
        public void ChosenMailIsForwardedWithItsAttachmentsToTheSelectedCustomers()
        {
            ImportSales(Sales);
            Receive("1.eml", "Price list", "item,price\nW1,100\n");
            SelectAllCustomers();
            WhenShown<ForwardMailSelectDialog>(dialog =>
            {
                // open the folders down to the mail and choose it
                Infralution.Controls.VirtualTree.VirtualTree tree = Find<Infralution.Controls.VirtualTree.VirtualTree>(dialog, "_virtualTree");
                FieldInfo rows = tree.GetType().GetField("_visibleRows", BindingFlags.Instance | BindingFlags.NonPublic);
                object mail = null;
                // Makes up to four passes over the visible rows, expanding each one. A copy is
                // walked because expanding adds rows to the list, and the loop stops after the
                // pass that finds the first mail item.
                for (int i = 0; i < 4 && mail == null; i++)
                {
                    foreach (Row row in ((IList)rows.GetValue(tree)).Cast<Row>().ToArray())
                    {
                        if (row.Item is Outlook.MailItem) mail = row.Item;
                        row.Expand();
                    }
                }
                tree.SelectedItem = mail;
                // When no mail is found, Cancel closes the dialog instead, and the outbox check
                // fails.
                Find<Button>(dialog, mail != null ? "_okButton" : "_cancelButton").PerformClick();
            });
            Run("ForwardEmail");
            MimeMessage forward = Outbox().Single();
            Assert.Equal("Price list", forward.Subject);
            Assert.Equal(2, forward.Bcc.Count);
            // The forward keeps the received subject and its single sales.csv attachment, and goes
            // to both selected customers in Bcc.
            Assert.Equal("sales.csv", forward.Attachments.OfType<MimePart>().Single().FileName);
        }
    }
}
