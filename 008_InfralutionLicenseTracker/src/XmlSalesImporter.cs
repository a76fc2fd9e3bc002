using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Infralution.Common;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Imports sales (or evaluations) from XML: the root element holds one element per sale, whose
    /// child elements hold its fields. The importer's properties name the fields to read.
    /// </summary>
    /// <remarks>
    /// For each sale the customer is found by email (or added), the product is found through the
    /// distributor's product references (or by name), and license keys are generated and linked
    /// when the product generates keys on sale. A sale whose reference was already imported for the
    /// distributor is skipped. A file is imported in one transaction: an error imports none of it.
    /// </remarks>
    public class XmlSalesImporter : Importer
    {
        #region Member Variables

        private bool _evaluation;
        private string _dateFormat;
        private string _referenceField;
        private string _dateField;
        private string _productField;
        private string _quantityField;
        private string _priceField;
        private string _firstNameField;
        private string _lastNameField;
        private string _companyField;
        private string _emailField;
        private string _streetField;
        private string _cityField;
        private string _stateField;
        private string _zipField;
        private string _countryField;
        private string _phoneField;

        #endregion

        #region Properties

        /// <summary>True if the importer adds evaluations rather than sales</summary>
        public bool Evaluation
        {
            get { return _evaluation; }
            set { _evaluation = value; }
        }

        /// <summary>The exact format of the dates, or null to read any invariant date</summary>
        public string DateFormat
        {
            get { return _dateFormat; }
            set { _dateFormat = value; }
        }

        /// <summary>The field holding the distributor's reference for the sale</summary>
        public string ReferenceField
        {
            get { return _referenceField; }
            set { _referenceField = value; }
        }

        /// <summary>The field holding the date of the sale (the import date if not set)</summary>
        public string DateField
        {
            get { return _dateField; }
            set { _dateField = value; }
        }

        /// <summary>The field holding the distributor's product reference (or the product name)</summary>
        public string ProductField
        {
            get { return _productField; }
            set { _productField = value; }
        }

        /// <summary>The field holding the quantity sold (1 if not set)</summary>
        public string QuantityField
        {
            get { return _quantityField; }
            set { _quantityField = value; }
        }

        /// <summary>The field holding the price of the sale</summary>
        public string PriceField
        {
            get { return _priceField; }
            set { _priceField = value; }
        }

        /// <summary>The field holding the customer's first name</summary>
        public string FirstNameField
        {
            get { return _firstNameField; }
            set { _firstNameField = value; }
        }

        /// <summary>The field holding the customer's last name</summary>
        public string LastNameField
        {
            get { return _lastNameField; }
            set { _lastNameField = value; }
        }

        /// <summary>The field holding the customer's company</summary>
        public string CompanyField
        {
            get { return _companyField; }
            set { _companyField = value; }
        }

        /// <summary>The field holding the customer's email, which identifies existing customers</summary>
        public string EmailField
        {
            get { return _emailField; }
            set { _emailField = value; }
        }

        /// <summary>The field holding the customer's street</summary>
        public string StreetField
        {
            get { return _streetField; }
            set { _streetField = value; }
        }

        /// <summary>The field holding the customer's city</summary>
        public string CityField
        {
            get { return _cityField; }
            set { _cityField = value; }
        }

        /// <summary>The field holding the customer's state</summary>
        public string StateField
        {
            get { return _stateField; }
            set { _stateField = value; }
        }

        /// <summary>The field holding the customer's ZIP code</summary>
        public string ZipField
        {
            get { return _zipField; }
            set { _zipField = value; }
        }

        /// <summary>The field holding the customer's country</summary>
        public string CountryField
        {
            get { return _countryField; }
            set { _countryField = value; }
        }

        /// <summary>The field holding the customer's phone number</summary>
        public string PhoneField
        {
            get { return _phoneField; }
            set { _phoneField = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Imports the sales in the given XML file
        /// </summary>
        public override void Import(string fileName, SaleImportProgressForm progressForm)
        {
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(fileName, settings))
                {
                    Import(reader, progressForm);
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(Properties.Resources.ImportSalesErrorTitle, Properties.Resources.ImportErrorMsg, ex.Message);
            }
        }

        /// <summary>
        /// Imports the sales read from the given reader
        /// </summary>
        /// <param name="reader">The XML of the sales</param>
        /// <param name="progressForm">Shows the progress and allows cancelling</param>
        /// <exception cref="XmlException">The XML is malformed</exception>
        /// <exception cref="FormatException">A field of a sale is missing or malformed, or its product is unknown</exception>
        public void Import(XmlReader reader, SaleImportProgressForm progressForm)
        {
            XmlDocument document = new XmlDocument();
            document.Load(reader);
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element) continue;
                Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (XmlNode field in node.ChildNodes)
                {
                    if (field.NodeType == XmlNodeType.Element)
                    {
                        row[XmlConvert.DecodeName(field.LocalName)] = field.InnerText.Trim();
                    }
                }
                rows.Add(row);
            }
            progressForm.Minimum = 0;
            progressForm.Maximum = rows.Count;
            LicenseDatabase.BeginTransaction();
            try
            {
                foreach (Dictionary<string, string> row in rows)
                {
                    if (progressForm.Cancelled) break;
                    ImportSale(row);
                    progressForm.PerformStep();
                }
                LicenseDatabase.CommitTransaction();
            }
            catch
            {
                LicenseDatabase.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Return the value of the given field of a row, or null if the field is not set or blank
        /// </summary>
        private static string GetValue(Dictionary<string, string> row, string field)
        {
            string value = null;
            if (field != null && row.TryGetValue(field, out value) && value.Length == 0)
            {
                value = null;
            }
            return value;
        }

        /// <summary>
        /// Add the sale in the given row, with its customer and keys
        /// </summary>
        private void ImportSale(Dictionary<string, string> row)
        {
            VirtualData.VirtualConnection connection = LicenseDatabase.VirtualConnection;
            string reference = GetValue(row, _referenceField);
            if (reference != null &&
                Convert.ToInt32(connection.ExecuteScalar("SELECT COUNT(*) FROM Sale WHERE Reference = ? AND Distributor_ID = ?", reference, Distributor.ID)) > 0)
            {
                return;
            }

            // find the product from the distributor's reference for it, or its name
            string productReference = GetValue(row, _productField);
            if (productReference == null)
            {
                throw new FormatException(string.Format("A sale has no product ({0}).", _productField));
            }
            object productID = connection.ExecuteScalar("SELECT Product_ID FROM DistributorProduct WHERE Distributor_ID = ? AND Reference = ?",
                                                        Distributor.ID, productReference);
            Product product = (productID == null || productID is DBNull) ? Product.GetProductByName(productReference)
                                                                            : Product.GetProduct(Convert.ToInt32(productID));
            if (product == null)
            {
                throw new FormatException(string.Format("Unknown product: {0}", productReference));
            }
            bool isUpgrade = Convert.ToBoolean(product["ImportAsUpgrade"] ?? false);
            if (product.ParentProduct != null && Convert.ToBoolean(product["ImportAsParentProduct"] ?? false))
            {
                product = product.ParentProduct;
            }

            Customer customer = FindOrAddCustomer(row);

            string date = GetValue(row, _dateField);
            string quantity = GetValue(row, _quantityField);
            string price = GetValue(row, _priceField);
            Sale sale = new SaleRecordset(false).AddNew();
            sale.Evaluation = _evaluation;
            sale.Date = (date == null) ? DateTime.Now
                      : (_dateFormat == null) ? DateTime.Parse(date, CultureInfo.InvariantCulture)
                      : DateTime.ParseExact(date, _dateFormat, CultureInfo.InvariantCulture);
            sale.Customer_ID = customer.ID;
            sale.Product_ID = product.ID;
            sale.Distributor_ID = Distributor.ID;
            sale.Quantity = (quantity == null) ? (short)1 : short.Parse(quantity, CultureInfo.InvariantCulture);
            sale.Price = (price == null) ? 0 : decimal.Parse(price, CultureInfo.InvariantCulture);
            sale.IsUpgrade = isUpgrade;
            sale.Reference = reference;
            sale.Update(true);

            Product baseProduct = product.BaseProduct;
            if (baseProduct.LicenseType != LicenseType.None && baseProduct.GenerateKeyOnSale)
            {
                List<LicenseKey> keys = LicenseKey.GenerateKeys(Distributor, product, customer, sale, sale.Quantity);
                if (keys != null)
                {
                    LicenseKeySaleRecordset keySales = new LicenseKeySaleRecordset();
                    foreach (LicenseKey key in keys)
                    {
                        LicenseKeySale keySale = keySales.AddNew();
                        keySale.LicenseKey_ID = key.ID;
                        keySale.Sale_ID = sale.ID;
                        keySale.Update(false);
                    }
                }
            }
        }

        /// <summary>
        /// Return the customer with the email of the given row, adding a new customer if there is none
        /// </summary>
        private Customer FindOrAddCustomer(Dictionary<string, string> row)
        {
            string email = GetValue(row, _emailField);
            if (email != null)
            {
                object id = LicenseDatabase.VirtualConnection.ExecuteScalar("SELECT ID FROM Customer WHERE Email = ?", email);
                if (id != null && !(id is DBNull))
                {
                    return Customer.GetCustomer(Convert.ToInt32(id));
                }
            }
            Customer customer = new CustomerRecordset().AddNew();
            customer.FirstName = GetValue(row, _firstNameField);
            customer.LastName = GetValue(row, _lastNameField) ?? GetValue(row, _companyField) ?? email;
            customer.Company = GetValue(row, _companyField);
            customer.Email = email;
            customer.Street = GetValue(row, _streetField);
            customer.City = GetValue(row, _cityField);
            customer.State = GetValue(row, _stateField);
            customer.ZIP = GetValue(row, _zipField);
            customer.Country = GetValue(row, _countryField);
            customer.Phone = GetValue(row, _phoneField);
            customer.Update(true);
            return customer;
        }

        #endregion
    }
}
