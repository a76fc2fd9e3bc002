/*
 * Gives each test a tracker database holding one product and one distributor that sells it under
 * the reference W1. The distributor carries a CSV sale importer, so tests can turn CSV text into
 * sales. The constructor builds these rows for every test instance. ImportSales then parses the
 * text it is given and hands the rows to that distributor's importer.
 */
using System.IO;
using Infralution.LicenseTracker;
using Microsoft.Xml;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// A new tracker database with a distributor that sells one product and imports CSV sales
    /// </summary>
    public abstract class SalesDatabase : TrackerDatabase
    {
        /// <summary>
        /// Each field of the importer names a column of the header row in Sales. The product column
        /// is matched against the DistributorProduct reference.
        /// </summary>
        protected const string Importer =
            "<CsvSalesImporter><EmailSubject>Sale</EmailSubject><ReferenceField>txn_id</ReferenceField><DateField>date</DateField>" +
            "<ProductField>item</ProductField><QuantityField>qty</QuantityField><PriceField>gross</PriceField>" +
            "<LastNameField>last_name</LastNameField><EmailField>email</EmailField><CountryField>country</CountryField></CsvSalesImporter>";

        /// <summary>
        /// A header row followed by two sales of W1 in different months. Tests append further rows,
        /// each ending in a newline.
        /// </summary>
        protected const string Sales =
            "txn_id,date,item,qty,gross,last_name,email,country\n" +
            "T1,2024-03-05 10:00:00,W1,2,200.00,Lee,lee@example.com,Australia\n" +
            "T2,2024-05-01 09:00:00,W1,1,99.50,Ray,ray@example.com,France\n";

        protected SalesDatabase()
        {
            // a product without keys, known to the distributor as W1
            int productID = NewRow("Product", "Widget");
            LicenseDatabase.VirtualConnection.Execute("UPDATE Product SET LicenseType = 3 WHERE ID = ?", productID);
            int distributorID = NewRow("Distributor", "Self");
            // The importer is stored on the distributor row as XML, and Distributor.SaleImporter
            // reads it back from there.
            LicenseDatabase.VirtualConnection.Execute("UPDATE Distributor SET SaleImporter = ? WHERE ID = ?", Importer, distributorID);
            // This link lets the importer resolve the CSV item value W1 to the product created
            // above.
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO DistributorProduct (Distributor_ID, Product_ID, Reference) VALUES (?, ?, ?)",
                                                      distributorID, productID, "W1");
        }

        /// <summary>
        /// The distributor
        /// </summary>
        protected static Distributor Distributor
        {
            // Index 0 relies on the constructor having created the only distributor.
            get { return (Distributor)new DistributorRecordset()[0]; }
        }

        /// <summary>
        /// Import the given CSV text with the distributor's importer
        /// </summary>
        protected void ImportSales(string csv)
        {
            XmlCsvReader reader = new XmlCsvReader();
            // The first line supplies the column names that the importer's fields refer to.
            reader.FirstRowHasColumnNames = true;
            reader.TextReader = new StringReader(csv);
            using (SaleImportProgressForm progress = new SaleImportProgressForm())
            {
                ((XmlSalesImporter)Distributor.SaleImporter).Import(reader, progress);
            }
        }
    }
}
