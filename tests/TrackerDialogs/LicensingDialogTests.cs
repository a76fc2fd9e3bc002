/*
 * Tests the dialogs that make licensed products and keys. NewLicensedProduct stores a product with
 * encrypted license parameters, a known password and a last serial of 100. Validate turns a key
 * back into a license using that product's provider and parameters. Each test scripts a dialog
 * with WhenShown and Find, lets it write to the database, then rereads products and keys and
 * checks serial numbers, product info and links. Expected serials are counted from the stored
 * LastSerialNo, which both generation and import raise.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Infralution.Controls;
using Infralution.LicenseTracker;
using Infralution.Licensing;
using Xunit;

namespace Infralution.Tests.TrackerDialogs
{
    /// <summary>
    /// The dialogs that make products, keys and sales with keys, through their own code
    /// </summary>
    public class LicensingDialogTests : SalesDatabase
    {
        /// <summary>
        /// Add a product with encrypted license keys
        /// </summary>
        private static Product NewLicensedProduct(string name)
        {
            Product product = new ProductRecordset().AddNew();
            product.Name = name;
            product.LicenseType = LicenseType.EncryptedLicense;
            product.GenerateKeyOnSale = true;
            // Starting from 100, keys generated for the product take serials from 101 on.
            product.LastSerialNo = 100;
            EncryptedLicenseParameters parameters = new EncryptedLicenseParameters();
            parameters.ProductName = name;
            parameters.ProductPassword = "TEST";
            // The parameters are stored as text in the LicenseParameters field, and
            // GetLicenseParameters reads them back.
            product["LicenseParameters"] = parameters.WriteToString(true);
            product.Update(true);
            // Reread, so the caller gets the stored row.
            return Product.GetProduct(product.ID);
        }

        /// <summary>
        /// Return the license a key holds for the product, or null if it is not valid for it
        /// </summary>
        private static EncryptedLicense Validate(Product product, string key)
        {
            return LicenseKey.ValidateLicenseKey(product.GetLicenseProvider(), product.GetLicenseParameters(), key);
        }

        [Fact]
        public void NewProductGetsParametersThatItsKeysValidateWith()
        {
            Product product = new ProductRecordset().AddNew();
            // Set inside the nested handler and compared after both dialogs have closed.
            string shown = null;
            WhenShown<ProductDialog>(dialog =>
            {
                Find<TextBox>(dialog, "_nameText").Text = "Gadget";
                Find<TextBox>(dialog, "_passwordText").Text = "SECRET";
                // the parameters shown before OK are the ones saved
                WhenShown<LicenseKeyParametersDialog>(parametersDialog =>
                {
                    shown = Find<TextBox>(parametersDialog, "_dataText").Text;
                    Find<Button>(parametersDialog, "_okButton").PerformClick();
                    // Both OK clicks happen in the inner handler. The parameters dialog closes
                    // first and then the product dialog, so the ShowDialog call below returns with
                    // the product saved.
                    Find<Button>(dialog, "_okButton").PerformClick();
                });
                // The inner handler is registered before this click, because the click opens the
                // parameters dialog modally.
                Find<Button>(dialog, "_parametersButton").PerformClick();
            });
            new ProductDialog().ShowDialog(product);
            product = Product.GetProductByName("Gadget");
            EncryptedLicenseParameters parameters = product.GetLicenseParameters();
            // The text shown in the parameters dialog equals the formatted WriteToString(false)
            // form of the parameters that were saved.
            Assert.Equal(LicenseUtilities.FormatVBParameters(parameters.WriteToString(false)), shown);
            Assert.Equal(LicenseType.EncryptedLicense, product.LicenseType);
            Assert.Equal("SECRET", parameters.ProductPassword);
            // A key made outside the tracker with serial 5 validates against the stored product.
            string key = new EncryptedLicenseProvider().GenerateKey(parameters, "Pro", 5);
            Assert.Equal(5, Validate(product, key).SerialNo);
        }

        [Fact]
        public void NewVariantIsSavedUnderItsProduct()
        {
            Product parent = NewLicensedProduct("Gadget");
            Product variant = new ProductRecordset().AddNew();
            // The variant is tied to its parent before the dialog opens. The dialog only names it
            // and sets the import flag.
            variant.Parent_ID = parent.ID;
            variant.LicenseType = LicenseType.None;
            WhenShown<ProductDialog>(dialog =>
            {
                Find<TextBox>(dialog, "_nameText").Text = "Gadget 5 Pack";
                Find<CheckBox>(dialog, "_importAsParentCheckBox").Checked = true;
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            new ProductDialog().ShowDialog(variant);
            variant = Product.GetProductByName("Gadget 5 Pack");
            // With a single level of nesting, ParentProduct and BaseProduct are both the parent.
            Assert.Equal(parent, variant.ParentProduct);
            Assert.Equal(parent, variant.BaseProduct);
            Assert.True(Convert.ToBoolean(variant["ImportAsParentProduct"]));
        }

        [Fact]
        public void GeneratedKeysFollowTheLastSerialNumberAndValidate()
        {
            Product product = NewLicensedProduct("Gadget");
            WhenShown<LicenseKeyGenerateDialog>(dialog =>
            {
                // Three keys after LastSerialNo 100 get serials 101, 102 and 103, each holding the
                // typed product info. The product's LastSerialNo is left at 103.
                Find<NumericUpDown>(dialog, "_countUpDown").Value = 3;
                Find<TextBox>(dialog, "_productInfoText").Text = "Pro";
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            new LicenseKeyGenerateDialog().ShowDialog(product, null);
            LicenseKey[] keys = new LicenseKeyRecordset(true).Cast<LicenseKey>().OrderBy(k => k.SerialNo).ToArray();
            Assert.Equal(new[] { 101, 102, 103 }, keys.Select(k => k.SerialNo).ToArray());
            Assert.All(keys, k => Assert.Equal("Pro", Validate(product, k.Key).ProductInfo));
            Assert.Equal(103, Product.GetProduct(product.ID).LastSerialNo);
        }

        [Fact]
        public void ImportedKeysAreCheckedAndTheLastSerialNumberRaised()
        {
            Product product = NewLicensedProduct("Gadget");
            int productID = product.ID;
            EncryptedLicenseParameters parameters = product.GetLicenseParameters();
            // Serials 150 and 120 are both above the stored 100, and the second key carries no
            // product info.
            string key1 = new EncryptedLicenseProvider().GenerateKey(parameters, "Pro", 150);
            string key2 = new EncryptedLicenseProvider().GenerateKey(parameters, null, 120);
            // The lines hold a valid key, a blank, an invalid key, another valid key and a repeat
            // of the first. Only the two distinct valid keys end up stored.
            string[] lines = { key1, "", "NOT-A-KEY", key2, key1 };
            // the invalid and the duplicate key are skipped (Yes)
            using (AnswerMessageBoxes(DialogResult.Yes))
            {
                WhenShown<LicenseKeyImportDialog>(dialog =>
                {
                    Find<VirtualDropDownList>(dialog, "_productDropDown").SelectedItem = product;
                    Find<TextBox>(dialog, "_keysText").Lines = lines;
                    Find<Button>(dialog, "_okButton").PerformClick();
                });
                LicenseKeyImportDialog first = new LicenseKeyImportDialog(true);
                first.ShowDialog();

                // a key longer than the database allows is skipped too
                LicenseDatabase.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _path, "#{0:MM/dd/yyyy HH:mm:ss}#", "%", 10);
                // The product is reread after reopening, so the drop-down gets an object read from
                // the reopened database.
                product = Product.GetProduct(productID);
                WhenShown<LicenseKeyImportDialog>(dialog =>
                {
                    Find<VirtualDropDownList>(dialog, "_productDropDown").SelectedItem = product;
                    Find<TextBox>(dialog, "_keysText").Text = new EncryptedLicenseProvider().GenerateKey(parameters, null, 160);
                    Find<Button>(dialog, "_okButton").PerformClick();
                });
                LicenseKeyImportDialog second = new LicenseKeyImportDialog(true);
                second.ShowDialog();
                // the message boxes are released while the dialogs that own them are still whole
                GC.Collect();
                GC.WaitForPendingFinalizers();
                first.Dispose();
                second.Dispose();
            }
            LicenseKey[] keys = new LicenseKeyRecordset(true).Cast<LicenseKey>().OrderBy(k => k.SerialNo).ToArray();
            // Only serials 120 and 150 are stored, and the 150 key keeps "Pro". LastSerialNo rises
            // to the highest serial imported, 150.
            Assert.Equal(new[] { 120, 150 }, keys.Select(k => k.SerialNo).ToArray());
            Assert.Equal("Pro", keys[1].ProductInfo);
            Assert.Equal(150, Product.GetProduct(product.ID).LastSerialNo);
        }

        [Fact]
        public void NewSaleGetsGeneratedKeysLinkedToIt()
        {
            Product product = NewLicensedProduct("Gadget");
            Customer customer = new CustomerRecordset().AddNew();
            customer.LastName = "Lee";
            customer.Update(true);
            SaleDialog saleDialog = new SaleDialog();
            WhenShown<SaleDialog>(dialog =>
            {
                Find<NumericUpDown>(dialog, "_quantityUpDown").Value = 2;
                // Generate makes one key per unit of the quantity, here two, and OK then saves the
                // sale with them.
                Find<Button>(dialog, "_generateLicenseButton").PerformClick();
                Find<Button>(dialog, "_okButton").PerformClick();
            });
            saleDialog.ShowNewSaleDialog(customer, false);
            Sale sale = (Sale)new SaleRecordset(true)[0];
            Assert.Equal("Gadget", sale.ProductName);
            Assert.Equal(2, sale.Quantity);
            // Both keys are linked to the new sale, validate for the product and take the
            // customer's ID through the sale.
            LicenseKey[] keys = new LicenseKeyRecordset(sale).Cast<LicenseKey>().ToArray();
            Assert.Equal(2, keys.Length);
            Assert.All(keys, k => Assert.NotNull(Validate(product, k.Key)));
            Assert.All(keys, k => Assert.Equal(customer.ID, k.Customer_ID));
        }
    }
}
