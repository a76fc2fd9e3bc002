using System;
using System.IO;
using System.Windows.Forms;
using Infralution.LicenseTracker;
using Microsoft.Xml;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// A new tracker database made from License.schema for each test, with a distributor that
    /// sells one product and imports CSV sales, and a way to work a modal dialog from inside its
    /// own message loop
    /// </summary>
    public abstract class TrackerDatabase : IDisposable
    {
        protected const string Importer =
            "<CsvSalesImporter><EmailSubject>Sale</EmailSubject><ReferenceField>txn_id</ReferenceField><DateField>date</DateField>" +
            "<ProductField>item</ProductField><QuantityField>qty</QuantityField><PriceField>gross</PriceField>" +
            "<LastNameField>last_name</LastNameField><EmailField>email</EmailField><CountryField>country</CountryField></CsvSalesImporter>";

        protected const string Sales =
            "txn_id,date,item,qty,gross,last_name,email,country\n" +
            "T1,2024-03-05 10:00:00,W1,2,200.00,Lee,lee@example.com,Australia\n" +
            "T2,2024-05-01 09:00:00,W1,1,99.50,Ray,ray@example.com,France\n";

        protected string _path = Path.Combine(Path.GetTempPath(), "TrackerDialogs" + Guid.NewGuid().ToString("N") + ".mdb");

        protected TrackerDatabase()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License.schema"), _path);
            LicenseDatabase.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _path, "#{0:MM/dd/yyyy HH:mm:ss}#", "%", 255);
            // a product without keys, known to the distributor as W1
            int productID = NewRow("Product", "Widget");
            LicenseDatabase.VirtualConnection.Execute("UPDATE Product SET LicenseType = 3 WHERE ID = ?", productID);
            int distributorID = NewRow("Distributor", "Self");
            LicenseDatabase.VirtualConnection.Execute("UPDATE Distributor SET SaleImporter = ? WHERE ID = ?", Importer, distributorID);
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO DistributorProduct (Distributor_ID, Product_ID, Reference) VALUES (?, ?, ?)",
                                                      distributorID, productID, "W1");
        }

        public virtual void Dispose()
        {
            LicenseDatabase.Close();
            File.Delete(_path);
        }

        /// <summary>
        /// The distributor
        /// </summary>
        protected static Distributor Distributor
        {
            get { return (Distributor)new DistributorRecordset()[0]; }
        }

        /// <summary>
        /// Import the given CSV text with the distributor's importer
        /// </summary>
        protected void ImportSales(string csv)
        {
            XmlCsvReader reader = new XmlCsvReader();
            reader.FirstRowHasColumnNames = true;
            reader.TextReader = new StringReader(csv);
            using (SaleImportProgressForm progress = new SaleImportProgressForm())
            {
                ((XmlSalesImporter)Distributor.SaleImporter).Import(reader, progress);
            }
        }

        /// <summary>
        /// Add a row with the given name and return its ID
        /// </summary>
        protected static int NewRow(string table, string name)
        {
            LicenseDatabase.VirtualConnection.Execute("INSERT INTO " + table + " (Name) VALUES (?)", name);
            return Convert.ToInt32(LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT @@IDENTITY"));
        }

        /// <summary>
        /// Return the number of rows of a table that meet a condition
        /// </summary>
        protected static int Count(string table, string condition = "1 = 1")
        {
            return Convert.ToInt32(LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT COUNT(*) FROM " + table + " WHERE " + condition));
        }

        /// <summary>
        /// Run the action on the first shown form of the given type, from the message loop of the
        /// modal dialog that is about to open
        /// </summary>
        protected static void WhenShown<T>(Action<T> action) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is T && form.Visible)
                    {
                        timer.Dispose();
                        action((T)form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Answer every message box shown until the returned timer is disposed
        /// </summary>
        protected static IDisposable AnswerMessageBoxes(DialogResult answer)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Visible && form.GetType().Name.Contains("MessageBox"))
                    {
                        form.DialogResult = answer;
                        return;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Return the control of a form with the given name
        /// </summary>
        protected static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
