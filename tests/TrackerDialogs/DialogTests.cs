using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infralution.LicenseTracker;
using Microsoft.Xml;
using Xunit;
using ZedGraph;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// The tracker's record dialogs, importers, filters and reports, through their own code
    /// </summary>
    public class DialogTests : TrackerDatabase
    {
        private const string Importer =
            "<CsvSalesImporter><EmailSubject>Sale</EmailSubject><ReferenceField>txn_id</ReferenceField><DateField>date</DateField>" +
            "<ProductField>item</ProductField><QuantityField>qty</QuantityField><PriceField>gross</PriceField>" +
            "<LastNameField>last_name</LastNameField><EmailField>email</EmailField><CountryField>country</CountryField></CsvSalesImporter>";

        private const string Sales =
            "txn_id,date,item,qty,gross,last_name,email,country\n" +
            "T1,2024-03-05 10:00:00,W1,2,200.00,Lee,lee@example.com,Australia\n" +
            "T2,2024-05-01 09:00:00,W1,1,99.50,Ray,ray@example.com,France\n";

        private int _productID;
        private int _distributorID;

        public DialogTests()
        {
            // a product without keys, known to the distributor as W1
            _productID = NewRow("Product", "Widget");
            LicenseDatabase.VirtualConnection.Execute("UPDATE Product SET LicenseType = 3 WHERE ID = ?", _productID);
            _distributorID = NewRow("Distributor", "Self");
            LicenseDatabase.VirtualConnection.Execute("UPDATE Distributor SET SaleImporter = ? WHERE ID = ?", Importer, _distributorID);
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO DistributorProduct (Distributor_ID, Product_ID, Reference) VALUES (?, ?, ?)",
                                                      _distributorID, _productID, "W1");
        }

        private Distributor Distributor
        {
            get { return (Distributor)new DistributorRecordset()[0]; }
        }

        /// <summary>
        /// Import the given CSV text with the distributor's importer
        /// </summary>
        private void ImportSales(string csv)
        {
            XmlCsvReader reader = new XmlCsvReader();
            reader.FirstRowHasColumnNames = true;
            reader.TextReader = new StringReader(csv);
            using (SaleImportProgressForm progress = new SaleImportProgressForm())
            {
                ((XmlSalesImporter)Distributor.SaleImporter).Import(reader, progress);
            }
        }

        [Fact]
        public void NewCustomerIsSavedOnlyWhenTheDialogIsConfirmed()
        {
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
                Find<TextBox>(dialog, "_saleImporterText").Text = Importer;
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            new DistributorDialog().ShowDialog(distributor);
            Assert.Equal(1, Count("Distributor", "Name = 'Reseller'"));
            Assert.IsType<CsvSalesImporter>(new DistributorRecordset().Cast<Distributor>().Single(d => d.Name == "Reseller").SaleImporter);
        }

        [Fact]
        public void CsvSalesAreImportedOnceWithTheirCustomers()
        {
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
            dialog.Show(null, sales);
            try
            {
                Find<TextBox>(dialog, "_countryText").Text = "fr*";
                Find<Button>(dialog, "_applyButton").PerformClick();
                Assert.Equal("T2", sales.Cast<Sale>().Single().Reference);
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

        [Fact]
        public void TrendReportTotalsEachMonthFromTheFirstSaleToTheLast()
        {
            ImportSales(Sales);
            SalesTrendReport report = new SalesTrendReport();
            report.ShowReport(null, new SaleRecordset(true));
            try
            {
                SortedDictionary<DateTime, double> totals = report.GetMonthlyTotals();
                Assert.Equal(new[] { new DateTime(2024, 3, 1), new DateTime(2024, 4, 1), new DateTime(2024, 5, 1) }, totals.Keys.ToArray());
                Assert.Equal(new[] { 200.0, 0.0, 99.5 }, totals.Values.ToArray());
            }
            finally
            {
                report.Close();
            }
        }

        [Fact]
        public void BreakdownByCountryHasASliceForEachCountryWithItsRevenue()
        {
            ImportSales(Sales);
            SalesBreakdownReport report = new SalesBreakdownReport();
            report.ShowReport(null, new SaleRecordset(true), BreakdownType.Country);
            try
            {
                ZedGraphControl graph = (ZedGraphControl)report.Controls.Find("_graphControl", true)[0];
                Dictionary<string, double> slices = graph.GraphPane.CurveList.Cast<PieItem>().ToDictionary(p => p.Label.Text, p => p.Value);
                Assert.Equal(200.0, slices["Australia"]);
                Assert.Equal(99.5, slices["France"]);
                Assert.Equal(2, slices.Count);
            }
            finally
            {
                report.Close();
            }
        }
    }
}
