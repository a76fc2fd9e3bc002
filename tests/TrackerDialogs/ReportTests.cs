/*
 * Checks the monthly trend report and the pie breakdown report against sales imported through the
 * CSV importer that SalesDatabase sets up. Each test first imports the sales. It then opens report
 * windows over a SaleRecordset and reads back the totals or the pie slices those windows computed.
 * The windows are closed in a finally block so that a failed assertion does not leave them open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Infralution.LicenseTracker;
using Xunit;
using ZedGraph;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// The sales reports, drawn from the sales that the sales list holds
    /// </summary>
    public class ReportTests : SalesDatabase
    {
        [Fact]
        public void TrendReportTotalsEachMonthFromTheFirstSaleToTheLast()
        {
            ImportSales(Sales);
            SalesTrendReport report = new SalesTrendReport();
            report.ShowReport(null, new SaleRecordset(true));
            try
            {
                // The keys are the first day of each month. A month between the first and last
                // sale that has no sale still gets a key, with a total of zero.
                SortedDictionary<DateTime, double> totals = report.GetMonthlyTotals();
                Assert.Equal(new[] { new DateTime(2024, 3, 1), new DateTime(2024, 4, 1), new DateTime(2024, 5, 1) }, totals.Keys.ToArray());
                // The two-unit sale counts as 200.0, which is its gross column as imported and not
                // twice that. The middle month has no sale and so totals 0.0.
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
            // The extra row is a third sale of 10.00 whose country field is empty.
            ImportSales(Sales + "T3,2024-05-02 09:00:00,W1,1,10.00,Kim,kim@example.com,\n");
            // a customer whose country was never entered
            LicenseDatabase.VirtualConnection.Execute("UPDATE Customer SET Country = NULL WHERE LastName = ?", "Kim");
            // Both windows share one recordset, so the Refresh below reaches both of them.
            SaleRecordset sales = new SaleRecordset(true);
            SalesBreakdownReport byProduct = new SalesBreakdownReport();
            byProduct.ShowReport(null, sales, BreakdownType.Product);
            SalesBreakdownReport byCountry = new SalesBreakdownReport();
            byCountry.ShowReport(null, sales, BreakdownType.Country);
            try
            {
                Dictionary<string, double> slices = Slices(byCountry);
                Assert.Equal(200.0, slices["Australia"]);
                Assert.Equal(99.5, slices["France"]);
                // A customer with no country gets a slice of its own, labelled with the empty
                // string, so that sale is counted rather than dropped.
                Assert.Equal(10.0, slices[""]);
                Assert.Equal(3, slices.Count);
                // each window keeps its own breakdown when the sales change
                sales.Refresh();
                // The product breakdown still holds every sale on the one product after the
                // refresh: 200 + 99.5 + 10 = 309.5.
                Assert.Equal(309.5, Slices(byProduct)["Widget"]);
            }
            finally
            {
                byProduct.Close();
                byCountry.Close();
            }
            // closed windows no longer follow the sales filter
            Delegate filterChanged = (Delegate)typeof(SaleFilterDialog).GetField("FilterChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.True(filterChanged == null || !filterChanged.GetInvocationList().Any(handler => handler.Target == byCountry));
        }

        /// <summary>
        /// Return the values of the pie slices of a breakdown report by their labels
        /// </summary>
        private static Dictionary<string, double> Slices(SalesBreakdownReport report)
        {
            // Find searches nested controls, and index 0 throws if no control with that name
            // exists.
            ZedGraphControl graph = (ZedGraphControl)report.Controls.Find("_graphControl", true)[0];
            // Slices are keyed by their label text, so two slices with the same label would make
            // ToDictionary throw.
            return graph.GraphPane.CurveList.Cast<PieItem>().ToDictionary(p => p.Label.Text, p => p.Value);
        }
    }
}
