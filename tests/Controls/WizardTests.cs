/*
 * Drives a Wizard whose pages log every show and close event into _events, so each test can
 * compare the exact order of events. A ShowFromNext or ShowFromBack handler that calls Next or
 * Back makes the wizard pass through a page, and a handler can also change the button states. A
 * CloseFromNext handler can set PageEventArgs.Page to send the wizard to another page or keep it
 * on the current one. Pages are added both to the wizard's Controls and to its Pages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infralution.Controls.Wizard;
using Xunit;

namespace Infralution.Tests.Controls
{
    /// <summary>
    /// The wizard navigation as the installer drives it from its page event handlers
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// Holds one entry per event, written as "page.Event". A test clears it when it checks a
        /// later step on its own, and xUnit builds a new instance for each test, so every test
        /// starts with an empty log.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        private WizardPage AddPage(Wizard wizard, string name)
        {
            WizardPage page = new WizardPage();
            page.Name = name;
            // The logging handlers are attached before any handler a test adds, so each log entry
            // comes before that handler's effects.
            page.CloseFromNext += delegate (object sender, PageEventArgs e) { _events.Add(name + ".CloseFromNext"); };
            page.CloseFromBack += delegate (object sender, PageEventArgs e) { _events.Add(name + ".CloseFromBack"); };
            page.ShowFromNext += delegate { _events.Add(name + ".ShowFromNext"); };
            page.ShowFromBack += delegate { _events.Add(name + ".ShowFromBack"); };
            wizard.Controls.Add(page);
            wizard.Pages.Add(page);
            return page;
        }

        [Fact]
        public void ShowHandlersSkipPagesAndSetTheButtons()
        {
            using (Form form = new Form())
            {
                Wizard wizard = new Wizard();
                form.Controls.Add(wizard);
                WizardPage info = AddPage(wizard, "info");
                WizardPage copy = AddPage(wizard, "copy");
                WizardPage upgrade = AddPage(wizard, "upgrade");
                AddPage(wizard, "progress");
                // copy's handlers keep moving in the same direction, so copy is passed through: it
                // is shown and closed within one Next or Back.
                copy.ShowFromNext += delegate { wizard.Next(); };
                copy.ShowFromBack += delegate { wizard.Back(); };
                // The assertion after the move shows that NextEnabled, when set to false here,
                // stays false once the page is shown.
                upgrade.ShowFromNext += delegate { wizard.NextEnabled = false; };
                form.Show();
                Assert.Same(info, wizard.Page);
                // Back is disabled on the first page.
                Assert.False(wizard.BackEnabled);

                // One Next produces four events in order: info closes, copy shows, copy's handler
                // moves on, copy closes and upgrade shows.
                wizard.Next();
                Assert.Equal(new[] { "info.CloseFromNext", "copy.ShowFromNext", "copy.CloseFromNext", "upgrade.ShowFromNext" }, _events);
                Assert.Same(upgrade, wizard.Page);
                Assert.True(upgrade.Visible);
                Assert.False(copy.Visible);
                Assert.False(wizard.NextEnabled);
                Assert.True(wizard.BackEnabled);

                _events.Clear();
                // Back mirrors this path and passes copy in reverse; on the first page Next is
                // enabled again and Back is disabled.
                wizard.Back();
                Assert.Equal(new[] { "upgrade.CloseFromBack", "copy.ShowFromBack", "copy.CloseFromBack", "info.ShowFromBack" }, _events);
                Assert.Same(info, wizard.Page);
                Assert.True(wizard.NextEnabled);
                Assert.False(wizard.BackEnabled);
            }
        }

        [Fact]
        public void CloseHandlersRedirectOrKeepThePageAndNextFinishesOnTheLastPage()
        {
            using (Form form = new Form())
            {
                Wizard wizard = new Wizard();
                form.Controls.Add(wizard);
                WizardPage type = AddPage(wizard, "type");
                AddPage(wizard, "access");
                WizardPage sql = AddPage(wizard, "sql");
                bool connected = false;
                // While connected is false, e.Page is set to type itself, so Next stays on type
                // and logs no ShowFromNext; once connected is true, Next skips access and goes to
                // sql.
                type.CloseFromNext += delegate (object sender, PageEventArgs e) { e.Page = connected ? sql : type; };
                bool closed = false;
                form.FormClosed += delegate { closed = true; };
                form.Show();

                wizard.Next();
                Assert.Same(type, wizard.Page);
                Assert.Equal(new[] { "type.CloseFromNext" }, _events);

                connected = true;
                wizard.Next();
                Assert.Same(sql, wizard.Page);
                Assert.Equal("sql.ShowFromNext", _events[_events.Count - 1]);
                Assert.False(closed);

                // Next on the last page logs CloseFromNext and then closes the form, which the
                // FormClosed handler records.
                wizard.Next();
                Assert.Equal("sql.CloseFromNext", _events[_events.Count - 1]);
                Assert.True(closed);
            }
        }
    }
}
