/*
 * Tests the tracker's main window against a new database that the constructor seeds with one
 * product, one distributor selling it under reference "W1", customers Smith and Jones, one sale to
 * Smith, and one license key linked to that sale. Each test works the window through its private
 * menu items, tab pages and status panels, which Field reaches by reflection. The message loop is
 * pumped after every action so the handlers finish before the asserts run. Message boxes and
 * dialogs are answered by timers or handlers armed before the click that opens them, because a
 * modal loop blocks the test thread until it closes.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infralution.LicenseTracker;
using Infralution.Licensing;
using Infralution.Tests.TrackerDialogs;
using Xunit;

namespace Infralution.Tests.Tracker
{
    /// <summary>
    /// The tracker's main window and its five lists, driven through its own menus on a new
    /// database (needs DISPLAY)
    /// </summary>
    public class MainFormTests : TrackerDatabase
    {
        /// <summary>
        /// Each test instance gets its own folder, so settings saved in one test are never read by
        /// another.
        /// </summary>
        private string _settingsFolder = Path.Combine(Path.GetTempPath(), "TrackerSettings" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can restore the variable; if it was null, setting it back removes the
        /// variable.
        /// </summary>
        private string _oldSettingsFolder = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private MainForm _form;
        private Customer _smith;
        private Sale _sale;
        private LicenseKey _key;

        public MainFormTests()
        {
            // the user settings file goes to a folder of its own
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _settingsFolder);
            int product = NewRow("Product", "Widget");
            int distributor = NewRow("Distributor", "Self");
            // This link row is the child that the distributor tab shows under "Self" when that row
            // is expanded.
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO DistributorProduct (Distributor_ID, Product_ID, Reference) VALUES (?, ?, ?)",
                                                      distributor, product, "W1");
            _smith = NewCustomer("Smith", "smith@example.com");
            NewCustomer("Jones", "jones@example.com");
            // The sale's quantity of 2 and price of 150 are the figures that the sales-totals and
            // revenue tests read from the status bar.
            _sale = new SaleRecordset(false).AddNew();
            _sale.Date = new DateTime(2024, 3, 5);
            _sale.Customer_ID = _smith.ID;
            _sale.Product_ID = product;
            _sale.Distributor_ID = distributor;
            _sale.Quantity = 2;
            _sale.Price = 150m;
            _sale.Update(true);
            _key = new LicenseKeyRecordset(false).AddNew();
            _key.Product_ID = product;
            _key.Distributor_ID = distributor;
            _key.Key = "AAAA-BBBB";
            _key.SerialNo = 1;
            _key.Update(false);
            // This ties the key to the sale, so the key belongs to Smith's purchase rather than
            // standing alone.
            LicenseKeySale link = new LicenseKeySaleRecordset().AddNew();
            link.LicenseKey_ID = _key.ID;
            link.Sale_ID = _sale.ID;
            link.Update(false);
            // The window is created last, so that its lists load with every seeded row already in
            // place.
            _form = Start();
        }

        public override void Dispose()
        {
            // The options are reset after the form is gone because Settings.Instance is shared,
            // outlives the test, and several tests switch these options on.
            _form.Dispose();
            Settings.Instance.ShowSalesTotals = false;
            Settings.Instance.MaintainStateOnSort = false;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldSettingsFolder);
            // Directory.Delete with true removes the folder and any settings file saved inside it.
            if (Directory.Exists(_settingsFolder))
            {
                Directory.Delete(_settingsFolder, true);
            }
            base.Dispose();
        }

        private static Customer NewCustomer(string lastName, string email)
        {
            Customer customer = new CustomerRecordset().AddNew();
            customer.LastName = lastName;
            customer.Email = email;
            customer.Update(true);
            return customer;
        }

        /// <summary>
        /// Create and show the main window as the program does
        /// </summary>
        private static MainForm Start()
        {
            // Start builds a new window each time it is called; the first test uses that to see
            // settings come back.
            MainForm form = new MainForm(false);
            form.Show();
            // Pumping the message loop once lets the show handlers fill the lists before a test
            // inspects them.
            Application.DoEvents();
            return form;
        }

        private T Field<T>(string name)
        {
            // This reads a private instance field of MainForm by name. A wrong name makes GetField
            // return null and the call throw, and a wrong T makes the cast throw.
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_form);
        }

        private void Click(string menu)
        {
            // PerformClick raises Click as a user's choice would, and DoEvents then runs any work
            // the handler queued.
            Field<ToolStripItem>(menu).PerformClick();
            Application.DoEvents();
        }

        private void SelectTab(string tab)
        {
            // Changing SelectedTab runs the window's tab-change handling, which refreshes the
            // status panels for the new list.
            Field<TabControl>("_tabControl").SelectedTab = Field<TabPage>(tab);
            Application.DoEvents();
        }

        private ITabView View(string tab)
        {
            // This assumes each tab page holds its view as its first control.
            return (ITabView)Field<TabPage>(tab).Controls[0];
        }

        private string Status(string panel)
        {
            return Field<StatusBarPanel>(panel).Text;
        }

        /// <summary>
        /// Answer the next message box with the given result and return the text it showed
        /// </summary>
        private static Func<string> WhenMessage(DialogResult answer)
        {
            // The text stays null until a message box has been answered, so the returned function
            // must be read after the click.
            string text = null;
            // The timer ticks on the UI thread, including inside the modal loop of the message
            // box, which is why it must be started before the click.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The list is copied because answering a box closes a form, and that can change
                // Application.OpenForms while it is being iterated.
                foreach (Form form in new ArrayList(Application.OpenForms))
                {
                    // A message box is recognised as any open form whose type has a private
                    // msgbox_text field.
                    FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field != null && form.Visible)
                    {
                        // The timer is disposed on the first match, so each call answers exactly
                        // one message box.
                        timer.Dispose();
                        text = (string)field.GetValue(form);
                        // Setting DialogResult on a modal form closes it and returns that answer
                        // to the code that showed it.
                        form.DialogResult = answer;
                        return;
                    }
                }
            };
            timer.Start();
            return () => text;
        }

        /// <summary>
        /// Let the wait timer of the main window run its process
        /// </summary>
        private static void Wait()
        {
            // This pumps messages for 400 ms of wall-clock time, long enough for the window's own
            // timer to fire at least once.
            DateTime end = DateTime.Now.AddMilliseconds(400);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
            }
        }

        [Fact]
        public void ColumnWidthsAndOptionsAreSavedOnExitAndRestoredAtTheNextStart()
        {
            // Column 2 of the customer list is given a width no default would have, so the test
            // can see whether it was restored.
            View("_customerTab").Tree.Columns[2].Width = 222;
            Click("_salesTotalsMenu");
            // Exiting is what writes the settings file, so the assert below checks for it right
            // after.
            Click("_exitMenu");
            Assert.True(File.Exists(Path.Combine(_settingsFolder, "Infralution", "LicenseTrackerSettings.xml")));

            // The shared option is cleared here, so a checked menu in the new window can only come
            // from the saved file.
            Settings.Instance.ShowSalesTotals = false;
            _form = Start();
            Assert.Equal(222, View("_customerTab").Tree.Columns[2].Width);
            Assert.True(Field<ToolStripMenuItem>("_salesTotalsMenu").Checked);
        }

        [Fact]
        public void RefreshShowsRecordsAddedElsewhere()
        {
            // The two seeded customers give the first count.
            Assert.Equal("Matching Items: 2", Status("_matchingItemsPanel"));
            // The raw insert goes past the recordsets, so the open list only learns of Brown
            // through Refresh.
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO Customer (LastName) VALUES (?)", "Brown");
            Click("_refreshMenu");
            Assert.Equal(3, View("_customerTab").Items.Count);
            Assert.Equal("Matching Items: 3", Status("_matchingItemsPanel"));
        }

        [Fact]
        public void EachTabListsItsRecordsAndTheStatusBarCountsThem()
        {
            string[] tabs = { "_customerTab", "_licenseKeyTab", "_saleTab", "_productTab", "_distributorTab" };
            // Each count follows from the constructor's rows: two customers, and one each of the
            // other records.
            int[] counts = { 2, 1, 1, 1, 1 };
            for (int i = 0; i < tabs.Length; i++)
            {
                SelectTab(tabs[i]);
                Assert.Equal(counts[i], View(tabs[i]).Items.Count);
                Assert.Equal("Matching Items: " + counts[i], Status("_matchingItemsPanel"));
            }
            // a distributor lists the products it sells under its own references
            Infralution.Controls.VirtualTree.VirtualTree tree = View("_distributorTab").Tree;
            tree.SelectedItem = View("_distributorTab").Items[0];
            // Expanding the distributor's row shows its DistributorProduct child. Select-all then
            // counts 2 rows: the distributor and that child.
            tree.SelectedRows[0].Expand();
            tree.SelectAllRows();
            Assert.Equal("Selected Items: 2", Status("_selectedItemsPanel"));
            Assert.Contains(tree.SelectedItems.Cast<object>(), item => item is DistributorProduct && ((DistributorProduct)item).Reference == "W1");
        }

        [Fact]
        public void OpenEditsTheSelectedCustomer()
        {
            View("_customerTab").Tree.SelectedItem = _smith;
            Assert.Equal(_smith, View("_customerTab").Tree.SelectedItem);
            bool shown = false;
            // The handler is registered before the click because the dialog opens modally and
            // blocks until OK is pressed.
            WhenShown<CustomerDialog>(dialog =>
            {
                shown = true;
                TextBox email = Find<TextBox>(dialog, "_emailText");
                email.Text = "js@example.com";
                // WriteValue pushes the edited text into the bound customer now, instead of
                // waiting for the binding's usual update.
                email.DataBindings["Text"].WriteValue();
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            Click("_openMenu");
            Assert.True(shown);
            // The customer is read again from the database, which proves the edit was saved and
            // not only changed in memory.
            Assert.Equal("js@example.com", Customer.GetCustomer(_smith.ID).Email);
        }

        [Fact]
        public void DeleteRemovesTheSelectedCustomerOnlyWhenConfirmed()
        {
            int id = _smith.ID;
            View("_customerTab").Tree.SelectedItem = _smith;
            // The first answer is No: the question's text is captured, and the customer must still
            // exist afterwards.
            Func<string> question = WhenMessage(DialogResult.No);
            Click("_deleteMenu");
            Assert.Equal("Do you want to delete the 1 selected item(s)?", question());
            Assert.NotNull(Customer.GetCustomer(id));

            // A second box is armed for the second delete. Answering Yes removes Smith and leaves
            // one of the two customers in the list.
            WhenMessage(DialogResult.Yes);
            Click("_deleteMenu");
            Assert.Null(Customer.GetCustomer(id));
            Assert.Equal("Matching Items: 1", Status("_matchingItemsPanel"));
        }

        [Fact]
        public void CopyPutsTheSelectedKeysAndAddressesOnTheClipboard()
        {
            SelectTab("_licenseKeyTab");
            View("_licenseKeyTab").Tree.SelectAllRows();
            Click("_copyMenu");
            // With the only key selected, the clipboard holds just its text, with no separator.
            Assert.Equal("AAAA-BBBB", Clipboard.GetText());

            SelectTab("_customerTab");
            View("_customerTab").Tree.SelectAllRows();
            Click("_copyAddressesMenu");
            // Both customers are selected, so the clipboard holds their addresses joined by "; ",
            // in the order the list gives them.
            Assert.Equal("jones@example.com; smith@example.com", Clipboard.GetText());
        }

        [Fact]
        public void GotoSelectsTheBuyerOfTheSelectedSaleAndExpandShowsItsSales()
        {
            SelectTab("_saleTab");
            View("_saleTab").Tree.SelectedItem = View("_saleTab").Items[0];
            // Goto switches to the customer tab and selects the customer who made the sale.
            Click("_gotoMenu");
            Assert.Same(Field<TabPage>("_customerTab"), Field<TabControl>("_tabControl").SelectedTab);
            Assert.Equal(_smith, View("_customerTab").Tree.SelectedItem);

            Click("_expandMenu");
            // The expansion completes through the window's wait timer, so Wait must run before
            // checking Expanded.
            Wait();
            Assert.True(View("_customerTab").Tree.SelectedRows[0].Expanded);
            Click("_selectAllMenu");
            // The selection count now includes the rows that expanding Smith revealed.
            Assert.Equal("Selected Items: 3", Status("_selectedItemsPanel"));
        }

        [Fact]
        public void APriceEditedInTheSalesListIsSavedAndCountsAfterARefresh()
        {
            // Totals must be on for the revenue panel to show a figure, and 150 comes from the
            // seeded price.
            Click("_salesTotalsMenu");
            SelectTab("_saleTab");
            Assert.Contains("150", Status("_revenuePanel"));
            SaleView view = (SaleView)View("_saleTab");
            Row row = view.Tree.FindRow(_sale);
            Column price = (Column)typeof(SaleView).GetField("colPrice", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            // The private cell-edit handler is called as the tree would call it after an edit,
            // taking the price column from the old value 150 to the new value 275.
            typeof(SaleView).GetMethod("_virtualTree_SetCellValue", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(view, new object[] { view.Tree, new SetCellValueEventArgs(row, price, 150m, 275m) });
            Click("_refreshMenu");
            // The price is read straight from the table, so the check does not depend on any
            // cached Sale object.
            Assert.Equal(275m, Convert.ToDecimal(LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT Price FROM Sale WHERE ID = ?", _sale.ID)));
            Assert.Contains("275", Status("_revenuePanel"));
        }

        [Fact]
        public void SalesTotalsAreShownOnlyWhileTheOptionIsOn()
        {
            // While the option is off, the panel stays empty.
            Assert.Equal("", Status("_salesPanel"));
            Click("_salesTotalsMenu");
            Assert.True(Settings.Instance.ShowSalesTotals);
            Assert.Equal("Total Sales: 2", Status("_salesPanel"));
            // On the sales tab the same panel reports matching sales instead of total sales.
            SelectTab("_saleTab");
            Assert.Equal("Matching Sales: 2", Status("_salesPanel"));
            Click("_salesTotalsMenu");
            Assert.Equal("", Status("_salesPanel"));
        }

        [Fact]
        public void MaintainStateOnSortReachesEveryTree()
        {
            // One click must change the shared setting and also every tree on the five tabs.
            Click("_maintainStateOnSortMenu");
            Assert.True(Settings.Instance.MaintainStateOnSort);
            foreach (string tab in new[] { "_customerTab", "_licenseKeyTab", "_saleTab", "_productTab", "_distributorTab" })
            {
                Assert.True(View(tab).Tree.MaintainStateOnSort);
            }
        }

        [Fact]
        public void HelpReportsTheMissingHelpFileAndAboutShowsTheDialog()
        {
            // The message box is armed first. With no help file available, the Reference menu
            // shows an error that the OK answer closes.
            Func<string> message = WhenMessage(DialogResult.OK);
            Click("_referenceMenu");
            Assert.StartsWith("The help file could not be shown", message());

            bool shown = false;
            WhenShown<AboutDialog>(dialog =>
            {
                shown = true;
                dialog.Close();
            });
            Click("_aboutMenu");
            Assert.True(shown);
        }

        [Fact]
        public void InstallingALicenseForTheTrackerIsRefused()
        {
            // The message-box timer is armed inside the handler, so it starts only once the
            // install form is open and just before Install is pressed.
            Func<string> message = null;
            WhenShown<AuthenticatedLicenseInstallForm>(form =>
            {
                form.Controls.OfType<TextBox>().First().Text = "AAAA-BBBB-CCCC";
                message = WhenMessage(DialogResult.OK);
                form.Controls.OfType<Button>().First(button => button.Text == "&Install").PerformClick();
                form.Close();
            });
            // A refused install returns null and leaves no license recorded.
            Assert.Null(Program.InstallLicense());
            Assert.StartsWith("The license could not be authenticated", message());
            Assert.Null(LicenseUtilities.ILSLicense);
        }

        [Fact]
        public void FilterDialogsAreOwnedByTheMainWindow()
        {
            Click("_filterCustomersMenu");
            Form dialog = Field<Form>("_customerFilterDialog");
            // The filter dialog the menu opens must have the main window as its owner.
            Assert.Same(_form, dialog.Owner);
            dialog.Close();
        }
    }
}
