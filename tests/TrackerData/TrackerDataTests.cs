/*
 * Exercises the tracker's record classes against a newly made database. Small helpers add a
 * customer, a sale tied to a product and a distributor, and a key joined to a sale through a
 * LicenseKeySale row. The tests build their data with these helpers and then check what the
 * recordsets, the sales view and the key generator read back. Product and distributor rows come
 * from the inherited NewRow, which returns the new row's ID. Every test uses the LicenseDatabase
 * that is already open when it starts, and transactions, change notification and sort state all
 * live on that shared connection.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infralution.LicenseTracker;
using Infralution.Licensing;
using Infralution.Licensing.CustomGenerator;
using Infralution.Tests.TrackerDialogs;
using Infralution.VirtualData;
using Xunit;

namespace Infralution.Tests.TrackerData
{
    /// <summary>
    /// The tracker's data layer as the views and dialogs use it, on a new database made from
    /// License.schema (which the build puts beside the tests)
    /// </summary>
    public class TrackerDataTests : TrackerDatabase
    {
        /// <summary>
        /// Adds and saves a customer with only a last name set. The returned object carries the ID
        /// the insert gave it, and the sale helper reads that ID.
        /// </summary>
        private static Customer NewCustomer(string lastName)
        {
            Customer customer = new CustomerRecordset().AddNew();
            customer.LastName = lastName;
            customer.Update(true);
            return customer;
        }

        /// <summary>
        /// Adds and saves a one-unit sale on a fixed date for the given customer, product and
        /// distributor. The evaluation flag marks a trial sale, which the filters and totals below
        /// leave out with Evaluation = 0.
        /// </summary>
        private static Sale NewSale(Customer customer, int productID, int distributorID, decimal price, bool evaluation)
        {
            Sale sale = new SaleRecordset(false).AddNew();
            sale.Evaluation = evaluation;
            sale.Date = new DateTime(2024, 3, 5);
            sale.Customer_ID = customer.ID;
            sale.Product_ID = productID;
            sale.Distributor_ID = distributorID;
            sale.Quantity = 1;
            sale.Price = price;
            sale.Update(true);
            return sale;
        }

        /// <summary>
        /// Adds a key with serial 1 for the sale's product and distributor, then a LicenseKeySale
        /// row joining key and sale. Key recordsets built from a sale find the key through that
        /// row, and the key's customer is read through it as well.
        /// </summary>
        private static LicenseKey NewKey(Sale sale, string text)
        {
            LicenseKey key = new LicenseKeyRecordset(false).AddNew();
            key.Product_ID = sale.Product_ID;
            key.Distributor_ID = sale.Distributor_ID;
            key.Key = text;
            key.SerialNo = 1;
            key.Update(false);
            LicenseKeySale link = new LicenseKeySaleRecordset().AddNew();
            link.LicenseKey_ID = key.ID;
            link.Sale_ID = sale.ID;
            link.Update(false);
            return key;
        }

        [Fact]
        public void OpenRejectsADatabaseThatIsNotATrackerDatabaseOfThisVersion()
        {
            // The database is open when the test starts. The test overwrites the schema value in
            // the System table and reopens, and Open must then throw InvalidDataException and
            // leave IsOpen false.
            Assert.True(LicenseDatabase.IsOpen);
            LicenseDatabase.VirtualConnection.Execute("UPDATE [System] SET [Schema] = ?", "5.4.0");
            LicenseDatabase.Close();
            Assert.Throws<InvalidDataException>(() =>
                LicenseDatabase.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _path, "{0}", "%", 255));
            Assert.False(LicenseDatabase.IsOpen);
        }

        [Fact]
        public void SaleWithKeysIsWrittenInOneTransactionAndRolledBackAsAWhole()
        {
            Customer customer = NewCustomer("Jones");
            int productID = NewRow("Product", "Widget");
            int distributorID = NewRow("Distributor", "Self");

            // Customer, product and distributor are saved outside the transaction. Only the sale,
            // the key and the link row are written between Begin and Commit.
            LicenseDatabase.BeginTransaction();
            Sale sale = NewSale(customer, productID, distributorID, 10m, false);
            LicenseKey key = NewKey(sale, "KEY-1");
            LicenseDatabase.CommitTransaction();

            LicenseKeyRecordset keys = new LicenseKeyRecordset(sale);
            Assert.Single(keys);
            LicenseKey soldKey = (LicenseKey)keys[0];
            // NewKey never sets Customer_ID on the key. The ID and the joined customer and product
            // names come from the sale that the link row points to.
            Assert.Equal(customer.ID, soldKey.Customer_ID);
            Assert.Equal("Jones", soldKey.CustomerName);
            Assert.Equal("Widget", soldKey.ProductName);
            Assert.Equal("Widget", ((Sale)new SaleRecordset(customer)[0]).ProductName);

            // the sale dialog cancelled: a new customer, a sale and its keys all go
            LicenseDatabase.BeginTransaction();
            Customer newCustomer = NewCustomer("Brown");
            Sale cancelled = NewSale(newCustomer, productID, distributorID, 20m, false);
            NewKey(cancelled, "KEY-2");
            // The ID is read before the rollback, because after it the row no longer exists.
            int newCustomerID = newCustomer.ID;
            LicenseDatabase.RollbackTransaction();

            // After the rollback, the customer lookup returns null and only the committed sale and
            // key remain. A cancelled sale dialog therefore leaves nothing half written.
            Assert.Null(Customer.GetCustomer(newCustomerID));
            Assert.Single(new SaleRecordset(true));
            Assert.Single(new LicenseKeyRecordset(true));
        }

        [Fact]
        public void FiltersAndSortOfTheViewsApplyToTheRecordsetsAndTheReports()
        {
            int productID = NewRow("Product", "Widget");
            int distributorID = NewRow("Distributor", "Self");
            NewSale(NewCustomer("Smith"), productID, distributorID, 10m, false);
            NewSale(NewCustomer("smithers"), productID, distributorID, 15m, false);
            // Two real sales at 10 and 15, and an evaluation sale at 0. The non-evaluation total
            // below is 10 + 15 = 25.
            NewSale(NewCustomer("Adams"), productID, distributorID, 0m, true);

            CustomerRecordset customers = new CustomerRecordset();
            // With no clause set, customers come back ordered by last name, so Adams is first.
            Assert.Equal("Adams", ((Customer)customers[0]).LastName);
            // The pattern uses the database's own wildcard character. It matches both Smith and
            // smithers despite their different case, and the DESC sort then puts smithers first.
            customers.WhereClause = "LastName LIKE 'smith" + LicenseDatabase.WildCard + "'";
            Assert.Equal(2, customers.Count);
            customers.SortField = "LastName DESC";
            Assert.Equal("smithers", ((Customer)customers[0]).LastName);

            // the sales filter and the sales totals of the main form
            SaleRecordset sales = new SaleRecordset(true);
            // Sale fields and the joined customer LastName are filtered together. LIKE with no
            // wildcard matches Smith only, and the evaluation sale drops out, which leaves one
            // row.
            sales.WhereClause = string.Format("Evaluation = 0 AND Product_ID = {0} AND LastName LIKE 'Smith'", productID);
            Assert.Single(sales);
            // The totals query runs on the report connection with the same joins as the sales
            // list. A clause written for the sales view therefore also works on it.
            VirtualRecordset totals = new VirtualRecordset(LicenseDatabase.ReportConnection, "Sale", null,
                "SELECT Sum(Sale.Price) AS SumOfPrice, Sum(Sale.Quantity) as SumOfQuantity " +
                "FROM ((Sale LEFT JOIN Customer ON Sale.Customer_ID=Customer.ID) LEFT JOIN Distributor ON Sale.Distributor_ID=Distributor.ID) LEFT JOIN Product ON Sale.Product_ID=Product.ID");
            totals.WhereClause = "Evaluation = 0";
            // Refresh runs the query with the clause just set, before row 0 is read.
            totals.Refresh(false);
            Assert.Equal(25m, Convert.ToDecimal(totals[0]["SumOfPrice"]));
        }

        /// <summary>
        /// Click the header of a column of a tree as the user does
        /// </summary>
        private static void ClickHeader(Column column)
        {
            MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            // OnColumnHeaderMouseClick is not public, so it is invoked by reflection. Row index -1
            // marks a header cell, so the tree's own sort handling runs as it does for a real
            // click.
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(column.GridColumn.DataGridView, new object[] { new DataGridViewCellMouseEventArgs(column.GridColumn.Index, -1, 0, 0, mouse) });
        }

        [Fact]
        public void AColumnHeaderOfTheSalesViewSortsInTheDatabaseOrByTheNamesShown()
        {
            int distributorID = NewRow("Distributor", "Self");
            Sale smith = NewSale(NewCustomer("Smith"), NewRow("Product", "Widget"), distributorID, 0m, false);
            Sale young = NewSale(NewCustomer("Young"), NewRow("Product", "Gadget"), distributorID, 0m, false);
            using (Form form = new Form())
            {
                // The view is placed on a shown form, as in the main window, before its headers
                // are clicked.
                SaleView view = new SaleView();
                form.Controls.Add(view);
                form.Show();
                Infralution.Controls.VirtualTree.VirtualTree tree = view.Tree;
                Column product = tree.Columns.Cast<Column>().First(column => column.DataField == "ProductName");
                Column customer = tree.Columns.Cast<Column>().First(column => column.DataField == "CustomerName");
                // a sale that is not in the view's list yet has the cells of a sale too
                Assert.Same(tree.GetBindingForItem(view.Sales[0]), tree.GetBindingForItem(smith));

                // the query sorts by the product name; a second click turns the order round
                ClickHeader(product);
                // Sorting on a query column goes into the recordset's SortField, in brackets.
                // Gadget sorts before Widget, so the Gadget sale is first both in the recordset
                // and in the tree's selected rows.
                Assert.Equal("[ProductName]", view.Sales.SortField);
                Assert.Equal(young, view.Sales[0]);
                tree.SelectAllRows();
                Assert.Equal(young, tree.SelectedItems[0]);
                ClickHeader(product);
                // A second click on the same header appends DESC, which brings the Widget sale to
                // the front.
                Assert.Equal("[ProductName] DESC", view.Sales.SortField);
                Assert.Equal(smith, view.Sales[0]);

                // the customer name is made from two fields: the tree sorts the names it shows
                ClickHeader(customer);
                // Two clicks on the computed column leave SortField at its product order. The tree
                // reorders its rows by the names it shows instead, and after the second click the
                // sale held in young comes first.
                ClickHeader(customer);
                Assert.Equal("[ProductName] DESC", view.Sales.SortField);
                tree.SelectAllRows();
                Assert.Equal(young, tree.SelectedItems[0]);
            }
        }

        [Fact]
        public void RefreshRecordsetsRaisesListChangedUnlessNotificationIsSuspended()
        {
            CustomerRecordset customers = new CustomerRecordset();
            int resets = 0;
            customers.ListChanged += delegate(object sender, ListChangedEventArgs e)
            {
                // Only Reset events are counted. A refresh reports a whole new list this way.
                if (e.ListChangedType == ListChangedType.Reset) resets++;
            };
            NewCustomer("Smith");
            // RefreshRecordsets(false) requeries the connection's recordsets. This one raises one
            // Reset and then sees the new customer.
            LicenseDatabase.VirtualConnection.RefreshRecordsets(false);
            Assert.Equal(1, resets);
            Assert.Equal(1, customers.Count);

            // suspended once per selected record, as the main form deletes
            customers.SuspendChangeNotification();
            // Suspensions nest. After two suspends and one resume, notification is still off, so
            // the next refresh raises nothing. Only the second resume lets the following refresh
            // raise a Reset, which makes the count 2.
            customers.SuspendChangeNotification();
            customers.ResumeChangeNotification(false);
            LicenseDatabase.VirtualConnection.RefreshRecordsets(false);
            Assert.Equal(1, resets);
            customers.ResumeChangeNotification(false);
            LicenseDatabase.VirtualConnection.RefreshRecordsets(false);
            Assert.Equal(2, resets);
        }

        /// <summary>
        /// A custom generator that puts the customer's name into the keys
        /// </summary>
        public class CustomerNameGenerator : ICustomGenerator
        {
            public void GetLicenseKeyData(CustomGeneratorData data, ICustomer customer, ISale sale)
            {
                // Writes the customer's last name, a space and the sale quantity into ProductInfo.
                // A key for a one-unit sale therefore carries the last name followed by " 1".
                data.ProductInfo = customer.LastName + " " + sale.Quantity;
            }

            public void UpdateAuthenticationData(CustomGeneratorData data, ICustomer customer, ISale sale)
            {
            }

            /// <summary>
            /// Only key data is reported as supported; the empty update method reports false.
            /// </summary>
            public bool SupportsGetLicenseKeyData()
            {
                return true;
            }

            public bool SupportsUpdateAuthenticationData()
            {
                return false;
            }
        }

        [Fact]
        public void KeysGeneratedForAVariantContinueTheSerialsOfItsBaseProductAndValidate()
        {
            EncryptedLicenseParameters parameters = new EncryptedLicenseParameters();
            parameters.ProductName = "Widget";
            parameters.ProductPassword = "TEST";
            // KeyStrength and ShortSerialNo set the range that MaxSerialNo gives. The test reads
            // MaxSerialNo instead of assuming its value.
            parameters.KeyStrength = 7;
            parameters.ShortSerialNo = true;
            Product baseProduct = Product.GetProduct(NewRow("Product", "Widget"));
            // The parameters and the generator type are stored on the base product only. The
            // variant reaches them through Parent_ID.
            baseProduct["LicenseParameters"] = parameters.WriteToString(true);
            baseProduct["CustomGenerator"] = typeof(CustomerNameGenerator).AssemblyQualifiedName;
            // One below the maximum, so the first key takes MaxSerialNo and the next one wraps
            // round to 1.
            baseProduct.LastSerialNo = parameters.MaxSerialNo - 1;
            Product variant = new ProductRecordset().AddNew();
            variant.Name = "Widget Pro";
            variant.Parent_ID = baseProduct.ID;
            variant.Update(true);
            Customer customer = NewCustomer("Jones");
            Sale sale = NewSale(customer, variant.ID, NewRow("Distributor", "Self"), 20m, false);

            // Generating for the variant raises the base product's counter, not the variant's.
            // After two keys, the base LastSerialNo is 1.
            var keys = LicenseKey.GenerateKeys((Distributor)new DistributorRecordset()[0], variant, customer, sale, 2);

            Assert.Equal(new[] { parameters.MaxSerialNo, 1 }, new[] { keys[0].SerialNo, keys[1].SerialNo });
            Assert.Equal(1, Product.GetProduct(baseProduct.ID).LastSerialNo);
            // The second key validates with the base product's provider and parameters and holds
            // serial 1. Its ProductInfo comes from the custom generator, while the key row itself
            // keeps the variant's product ID.
            EncryptedLicense license = LicenseKey.ValidateLicenseKey(baseProduct.GetLicenseProvider(),
                baseProduct.GetLicenseParameters(), LicenseKey.GetLicenseKey(keys[1].ID).Key);
            Assert.Equal(1, license.SerialNo);
            Assert.Equal("Jones 1", license.ProductInfo);
            Assert.Equal(variant.ID, keys[1].Product_ID);
        }

        [Fact]
        public void RecordReadAfterAStaticDeleteIsInvalidAndCanStillBeDeleted()
        {
            Customer customer = NewCustomer("Smith");
            int productID = NewRow("Product", "Widget");
            int distributorID = NewRow("Distributor", "Self");
            LicenseKey key = NewKey(NewSale(customer, productID, distributorID, 10m, false), "KEY-1");
            // The authentication row is inserted with plain SQL, with the values passed in column
            // order.
            LicenseDatabase.VirtualConnection.Execute(
                "INSERT INTO Authentication (LicenseKey_ID, Computer, IPAddress, FirstDate, LastDate) VALUES (?, ?, ?, ?, ?)",
                key.ID, "PC1", "127.0.0.1", DateTime.Now, DateTime.Now);
            Authentication authentication = (Authentication)new AuthenticationRecordset(key)[0];
            Assert.Equal("PC1", authentication.Computer);

            // the main form removes the authentications, then deletes the selected records
            Authentication.Delete(key, authentication.Computer);
            Assert.Throws<InvalidRecord>(() => authentication[authentication.VirtualRecordset.PrimaryKey]);
            authentication.Delete(false);
            Assert.Empty(new AuthenticationRecordset(key));
        }
    }
}
