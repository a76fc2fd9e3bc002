/*
 * Drives the tracker's dialogs on a database that the SalesDatabase base class provides. Each test
 * registers a handler with WhenShown that fills named controls, found with Find, and clicks a
 * button. It then opens the dialog modally and checks what the database holds once the dialog
 * returns. The handler is registered before ShowDialog, because ShowDialog does not return until a
 * button closes the dialog. Imports go through the inherited ImportSales, given the Sales text or
 * a variant of it, and row counts come from Count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infralution.Controls;
using Infralution.LicenseTracker;
using Microsoft.Xml;
using Xunit;
using ZedGraph;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// The tracker's record dialogs, importers, filters and reports, through their own code
    /// </summary>
    public class DialogTests : SalesDatabase
    {
        [Fact]
        public void NewCustomerIsSavedOnlyWhenTheDialogIsConfirmed()
        {
            // The customer is added but not saved, and only OK in the dialog stores it.
            // GetCustomer reads the stored row back.
            Customer customer = new CustomerRecordset().AddNew();
            WhenShown<CustomerDialog>(dialog =>
            {
                Find<TextBox>(dialog, "_lastNameText").Text = "Smith";
                Find<TextBox>(dialog, "_emailText").Text = "smith@example.com";
                // leaving the fields (as a click on OK does) writes them to the customer
                dialog.ValidateChildren();
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            new CustomerDialog().ShowDialog(customer);
            Assert.Equal("smith@example.com", Customer.GetCustomer(customer.ID).Email);

            // editing it again and cancelling leaves it as it was
            WhenShown<CustomerDialog>(dialog =>
            {
                Find<TextBox>(dialog, "_emailText").Text = "other@example.com";
                dialog.ValidateChildren();
                Find<Button>(dialog, "_cancelButton").PerformClick();
            });
            // A fresh read is passed in and read again after Cancel, so the check sees the stored
            // value and not the edited object.
            new CustomerDialog().ShowDialog(Customer.GetCustomer(customer.ID));
            Assert.Equal("smith@example.com", Customer.GetCustomer(customer.ID).Email);
        }

        [Fact]
        public void NewDistributorIsSavedWithItsImporter()
        {
            Distributor distributor = new DistributorRecordset().AddNew();
            WhenShown<DistributorDialog>(dialog =>
            {
                Find<TextBox>(dialog, "_nameText").Text = "Reseller";
                // The inherited Importer text is saved on the distributor, and its SaleImporter
                // then resolves to a CsvSalesImporter.
                Find<TextBox>(dialog, "_saleImporterText").Text = Importer;
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            new DistributorDialog().ShowDialog(distributor);
            Assert.Equal(1, Count("Distributor", "Name = ?", "Reseller"));
            Assert.IsType<CsvSalesImporter>(new DistributorRecordset().Cast<Distributor>().Single(d => d.Name == "Reseller").SaleImporter);
        }

        [Fact]
        public void DistributorProductsAreSavedWithTheDistributor()
        {
            // a new distributor is saved along with the product picked and its reference
            Distributor distributor = new DistributorRecordset().AddNew();
            WhenShown<DistributorDialog>(dialog =>
            {
                Find<TextBox>(dialog, "_nameText").Text = "Reseller";
                Find<TextBox>(dialog, "_referenceText").Text = "R-W";
                // Add stores the product selected in the dialog together with the reference typed.
                // A list item shows as the name followed by the reference in brackets.
                Find<Button>(dialog, "_addProductButton").PerformClick();
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            new DistributorDialog().ShowDialog(distributor);
            Assert.Equal("Widget (R-W)", new DistributorProductRecordset(distributor)[0].ToString());

            // a change is dropped with Cancel, a removal kept with OK
            WhenShown<DistributorDialog>(dialog =>
            {
                Find<VirtualListBox>(dialog, "_productListBox").SelectedIndex = 0;
                Find<TextBox>(dialog, "_referenceText").Text = "R-2";
                // Change updates the list inside the dialog at once, as the inner assert shows.
                // Cancel then drops it, and the stored reference stays R-W.
                Find<Button>(dialog, "_changeProductButton").PerformClick();
                Assert.Equal("Widget (R-2)", Find<VirtualListBox>(dialog, "_productListBox").Items[0].ToString());
                Find<Button>(dialog, "_cancelButton").PerformClick();
            });
            new DistributorDialog().ShowDialog(distributor);
            Assert.Equal(1, Count("DistributorProduct", "Reference = 'R-W'"));
            WhenShown<DistributorDialog>(dialog =>
            {
                Find<VirtualListBox>(dialog, "_productListBox").SelectedIndex = 0;
                // Remove followed by OK deletes the distributor's only product row.
                Find<Button>(dialog, "_removeProductButton").PerformClick();
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            new DistributorDialog().ShowDialog(distributor);
            Assert.Equal(0, Count("DistributorProduct", "Distributor_ID = " + distributor.ID));
        }

        [Fact]
        public void CsvSalesAreImportedOnceWithTheirCustomers()
        {
            // Importing the same text twice still leaves two sales and two customers, so rows
            // already imported are not added again. The fields of T1 are read back from the file's
            // columns.
            ImportSales(Sales);
            ImportSales(Sales);
            SaleRecordset sales = new SaleRecordset(true);
            Assert.Equal(2, sales.Count);
            Sale sale = sales.Cast<Sale>().Single(s => s.Reference == "T1");
            Assert.Equal("Widget", sale.ProductName);
            Assert.Equal(2, sale.Quantity);
            Assert.Equal(200m, sale.Price);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), sale.Date);
            Assert.Equal("lee@example.com", sale.CustomerEmail);
            Assert.Equal(2, Count("Customer"));
        }

        [Fact]
        public void ImportOfAFileWithAnUnknownProductAddsNothing()
        {
            // The added line names a product the database lacks. The import throws FormatException
            // naming it and stores nothing, neither the valid sales before it nor any customer.
            string csv = Sales + "T3,2024-05-02 09:00:00,NOPE,1,10.00,Kim,kim@example.com,Japan\n";
            FormatException error = Assert.Throws<FormatException>(() => ImportSales(csv));
            Assert.Contains("NOPE", error.Message);
            Assert.Equal(0, Count("Sale"));
            Assert.Equal(0, Count("Customer"));
            // a file without the product column
            Assert.Throws<FormatException>(() => ImportSales("txn_id,qty\nT9,1\n"));
        }

        [Fact]
        public void SalesFilterShowsTheSalesOfTheChosenCountryUntilCleared()
        {
            ImportSales(Sales);
            SaleRecordset sales = new SaleRecordset(true);
            SaleFilterDialog dialog = new SaleFilterDialog();
            // The dialog is shown modeless with no owner, so the test can click it while it stays
            // open. The finally block closes it even when an assert fails.
            dialog.Show(null, sales);
            try
            {
                // The pattern keeps only sales whose country starts with fr, which leaves T2.
                Find<TextBox>(dialog, "_countryText").Text = "fr*";
                Find<Button>(dialog, "_applyButton").PerformClick();
                Assert.Equal("T2", sales.Cast<Sale>().Single().Reference);
                // FilterClear is static. It is false while a filter applies and true once Clear
                // has put both sales back.
                Assert.False(SaleFilterDialog.FilterClear);
                Find<Button>(dialog, "_clearButton").PerformClick();
                Assert.Equal(2, sales.Count);
                Assert.True(SaleFilterDialog.FilterClear);
            }
            finally
            {
                dialog.Close();
            }
        }
    }
}
