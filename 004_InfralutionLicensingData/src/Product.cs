using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
using System.Data.Common;
using Infralution.Licensing.CustomGenerator;
using Infralution.Licensing.ASP;

namespace Infralution.Licensing.Data
{
    /// <summary>
    /// Represents a product in the license manager database
    /// </summary>
    public class Product
    {
        #region Instance Variables

        private Database                    _database;              // the database where the product will be saved
        private Product                     _parentProduct;         // shortcut to parent product
        private EncryptedLicenseParameters  _parameters;            // the license parameters
        private string                      _parametersText;        // the parameters text to read/write from the database
        private AuthenticationService       _authenticationService; // the authentication service for setting authentication limits 

        #endregion
        #region Product Properties

        /// <summary>
        /// The unique ID for the product
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// The name of the product
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The unique ID of the parent product (or null if this is a base product)
        /// </summary>
        public int? Parent_ID { get; set; }

        /// <summary>
        /// type of license to generate
        /// </summary>
        public LicenseType LicenseType { get; set; }

        /// <summary>
        /// the item name for the Ipn (eSellerate, RegNet, Cleverbridge etc) 
        /// </summary>
        public string IpnItemName { get; set; }

        /// <summary>
        /// the item number (usually product code) for the Ipn service provider 
        /// </summary>
        public string IpnItemNumber { get; set; }

        /// <summary>
        /// the currency for the Ipn (eSellerate, RegNet, Cleverbridge etc) 
        /// </summary>
        public string IpnCurrency { get; set; }

        /// <summary>
        /// the cost per unit for the IPN (eSellerate, RegNet, Cleverbridge etc) 
        /// </summary>
        public decimal IpnCostPerUnit { get; set; }

        /// <summary>
        /// the default product info for license keys (this is overridden by the Ipn 
        /// value if it is present 
        /// </summary>
        public string DefaultProductInfo { get; set; }

        /// <summary>
        /// the default authentication data for license keys (this is overridden by 
        /// the Ipn value if it is present 
        /// </summary>
        public string DefaultAuthenticationData { get; set; }

        /// <summary>
        /// The name of the custom generator to use for generating license keys for 
        /// this product (this is overridden by the Ipn value if it is present
        /// </summary>
        public string IpnCustomGenerator { get; set; }

        /// <summary>
        /// the email template for the Ipn Service (eSellerate, RegNet, Cleverbridge etc) 
        /// </summary>
        public string IpnEmailTemplate { get; set; }

        /// <summary>
        /// the location of the file to download for the Ipn service (use {KEY} where 
        /// you want the key to be inserted)
        /// </summary>
        public string IpnDownloadLocation { get; set; }

        /// <summary>
        /// the password needed to download the file (use {KEY} where you want the key to be inserted)
        /// </summary>
        public string IpnDownloadPassword { get; set; }

        /// <summary>
        /// Is this a product upgrade 
        /// </summary>
        public bool IpnIsUpgrade { get; set; }

        /// <summary>
        /// the code value to indicate that we are purchasing a package of this product 
        /// </summary>
        public int IpnPackageQuantity { get; set; }

        /// <summary>
        /// the item number of the product that is required as a prerequisite for an 
        /// upgrade product 
        /// </summary>
        public string IpnPrerequisiteItemNumber { get; set; }

        /// <summary>
        /// Should the upgrade be imported as an upgrade (allows to override IPNIsUpgrade flag)
        /// </summary>
        public bool ImportAsUpgrade { get; set; }

        /// <summary>
        /// Should sales of this product be imported as sales of the parent product
        /// </summary>
        public bool ImportAsParentProduct { get; set; }

        /// <summary>
        /// The maximum authentications on the product (this is overridden by the same 
        /// field in a license key) 
        /// </summary>
        public int? KeyMaxAuthentications { get; set; }

        /// <summary>
        /// The maximum deauthentications on the product (this is overridden by the same 
        /// field in a license key) 
        /// </summary>
        public int? KeyMaxDeauthentications { get; set; }

        /// <summary>
        /// The number of concurrent client licenses (this is overridden by the same 
        /// field in a license key) 
        /// </summary>
        public int? KeyNumFloatingLicenses { get; set; }

        /// <summary>
        /// the number of days until the keys for this product expire. Note: this is 
        /// overridden by the same field in a license key
        /// </summary>
        public int? ExpiryDays { get; set; }

        /// <summary>
        /// should the expiry date be set when license keys are authenticated or when 
        /// they are created. Note: this is overridden by the same field in a license 
        /// key
        /// </summary>
        public bool SetExpiryDateOnAuthentication { get; set; }

        /// <summary>
        /// specifies whether the product can be used under terminal services or ASP.NET 
        /// (this is overridden by the same field in a license key). 
        /// </summary>
        public bool? KeyBlockTerminalServices { get; set; }

        /// <summary>
        /// specifies whether to detect cloned computers when authenticating license 
        /// keys (this is overridden by the same field in a license key). 
        /// </summary>
        public bool? KeyDetectClonedComputers { get; set; }

        /// <summary>
        /// Comments
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// does this product have a parent
        /// </summary>
        public bool HasParent
        {
            get { return Parent_ID.HasValue; }
        }

        /// <summary>
        /// is this a base product
        /// </summary>
        public bool IsBaseProduct
        {
            get { return !Parent_ID.HasValue; }
        }

        /// <summary>
        /// the parent product for this product (or null if it does not have one)
        /// </summary>
        public Product ParentProduct
        {
            // The parent is fetched from the database the first time and then cached. Later
            // changes to Parent_ID are not reflected once a parent has been cached.
            get
            {
                if (_parentProduct == null && HasParent)
                {
                    _parentProduct = _database.GetProduct(Parent_ID.Value);
                }
                return _parentProduct;
            }
        }

        /// <summary>
        /// the top level ancestor of the product that does not have a parent
        /// </summary>
        public Product BaseProduct
        {
            // This walks up the chain recursively, so a cycle in Parent_ID would never finish.
            get 
            { 
                Product parentProd = ParentProduct; 
                if (parentProd == null)
                {
                    return this;
                }
                return parentProd.BaseProduct; 
            }
        }

        /// <summary>
        /// retrieve the child product variants
        /// </summary>
        public List<Product> GetVariants()
        {
            List<Product> variants = new List<Product>();
            using (DbDataReader reader = _database.OpenProductVariantReader(ID))
            {
                while (reader.Read())
                {
                    variants.Add(new Product(_database, reader));
                }
            }
            return variants;
        }

        /// <summary>
        /// retrieve license keys for this product
        /// </summary>
        /// <param name="serialNo">The serial number of the license key to get.</param>
        /// <returns>A license key.</returns>
        public LicenseKey GetLicenseKey(int serialNo)
        {
            // The product's own keys are searched first, then each variant in turn, depth first.
            // The first match wins.
            LicenseKey licenseKey = _database.GetLicenseKey(ID, serialNo);
            if (licenseKey == null)
            {
                List<Product> variants = GetVariants();
                foreach (Product variant in variants)
                {
                    licenseKey = variant.GetLicenseKey(serialNo);
                    if (licenseKey != null)
                    {
                        break;
                    }
                }
            }
            return licenseKey;
        }

        #endregion
        #region Auxiliary Properties

        /// <summary>
        /// the license parameters in the form appropriate for the license provider 
        /// (for child products this returns the licensing parameters from the 
        /// parent product)
        /// </summary>
        public EncryptedLicenseParameters LicenseParameters
        {
            // Child products never use their own parameters and always defer to the root, so
            // _parametersText on a child is stored but not read here.
            get 
            { 
                if (HasParent)
                {
                    return ParentProduct.LicenseParameters;
                }
                // The text is parsed once and then cached. If _parametersText is null, this
                // returns null and nothing is cached.
                if (_parameters == null && _parametersText != null)
                {
                    _parameters = LicenseUtilities.ReadLicenseParameters(_parametersText);
                }
                return _parameters;
            }
        }

        /// <summary>
        /// the license parameters as an <see cref="AuthenticatedLicenseParameters"/>
        /// or null if the product stores standard encrypted license parameters
        /// </summary>
        public AuthenticatedLicenseParameters AuthenticatedLicenseParameters
        {
            get { return LicenseParameters as AuthenticatedLicenseParameters; }
        }

        #endregion
        #region Constructors


        /// <summary>
        /// construct a product based on the current row of a database reader for the 
        /// product table
        /// </summary>
        public Product(Database database, DbDataReader reader) : this(database)
        {
            ID                              = (int)reader["ID"];
            Name                            = reader["Name"] as string;
            LicenseType                     = (LicenseType)reader["LicenseType"];
            _parametersText                 = reader["LicenseParameters"] as string;
            Parent_ID                       = Database.ReadNullableInt32(reader, "Parent_ID");
            IpnItemName                     = reader["IpnItemName"] as string;
            IpnItemNumber                   = reader["IpnItemNumber"] as string;
            IpnCurrency                     = reader["IpnCurrency"] as string;
            IpnCostPerUnit                  = (decimal)reader["IpnCostPerUnit"];
            DefaultProductInfo              = reader["DefaultProductInfo"] as string;
            DefaultAuthenticationData       = reader["DefaultAuthenticationData"] as string;
            IpnCustomGenerator              = reader["IpnCustomGenerator"] as string;
            IpnIsUpgrade                    = (bool)reader["IpnIsUpgrade"];
            IpnPackageQuantity              = (int)reader["IpnPackageQuantity"];
            IpnEmailTemplate                = reader["IpnEmailTemplate"] as string;
            IpnDownloadLocation             = reader["IpnDownloadLocation"] as string;
            IpnDownloadPassword             = reader["IpnDownloadPassword"] as string;
            IpnPrerequisiteItemNumber       = reader["IpnPrerequisiteItemNumber"] as string;
            ImportAsParentProduct           = (bool)reader["ImportAsParentProduct"];
            ImportAsUpgrade                 = (bool)reader["ImportAsUpgrade"];
            KeyMaxAuthentications           = Database.ReadNullableInt32(reader, "KeyMaxAuthentications");
            KeyMaxDeauthentications         = Database.ReadNullableInt32(reader, "KeyMaxDeauthentications");
            KeyNumFloatingLicenses          = Database.ReadNullableInt32(reader, "KeyNumFloatingLicenses");
            KeyBlockTerminalServices        = Database.ReadNullableBool(reader, "KeyBlockTerminalServices");
            KeyDetectClonedComputers        = Database.ReadNullableBool(reader, "KeyDetectClonedComputers");
            ExpiryDays                      = Database.ReadNullableInt32(reader, "ExpiryDays");
            SetExpiryDateOnAuthentication   = (bool)reader["SetExpiryDateOnAuthentication"];
            Comments                        = reader["Comments"] as string;
        }

        /// <summary>
        /// construct a product based on the supplied XML reader
        /// </summary>
        public Product(Database database, XmlReader xmlReader) : this(database)
        {
            xmlReader.ReadStartElement("Product");
            while (xmlReader.IsStartElement())
            {
                switch (xmlReader.Name)
                {
                    case "ID": 
                        ID = xmlReader.ReadElementContentAsInt(); 
                        break;
                    case "Name": 
                        Name = xmlReader.ReadElementString(); 
                        break;
                    case "LicenseType": 
                        LicenseType = (LicenseType)Enum.Parse(typeof(LicenseType), xmlReader.ReadElementString()); 
                        break;
                    case "AuthenticatedLicenseParameters":
                        AuthenticatedLicenseParameters authenticatedParameters = new AuthenticatedLicenseParameters();
                        authenticatedParameters.Read(xmlReader);
                        // XML parameters are kept as text in the same form the database column
                        // stores, so both constructors can share the lazy parse in
                        // LicenseParameters.
                        _parametersText = authenticatedParameters.WriteToString(true, true);
                        break;
                    case "EncryptedLicenseParameters":
                        EncryptedLicenseParameters encryptedParameters = new EncryptedLicenseParameters();
                        encryptedParameters.Read(xmlReader);
                        _parametersText = encryptedParameters.WriteToString(true);
                        break;
                    case "Parent_ID":
                        Parent_ID = xmlReader.ReadElementContentAsInt();
                        break;
                    case "IpnItemName": 
                        IpnItemName = xmlReader.ReadElementString(); 
                        break;
                    case "IpnItemNumber": 
                        IpnItemNumber = xmlReader.ReadElementString(); 
                        break;
                    case "IpnCurrency": 
                        IpnCurrency = xmlReader.ReadElementString(); 
                        break;
                    case "IpnCostPerUnit": 
                        // The invariant culture keeps the decimal separator the same whatever the
                        // machine's locale is.
                        IpnCostPerUnit = decimal.Parse(xmlReader.ReadElementString(), CultureInfo.InvariantCulture); 
                        break;
                    case "DefaultProductInfo": 
                        DefaultProductInfo = xmlReader.ReadElementString(); 
                        break;
                    case "DefaultAuthenticationData": 
                        DefaultAuthenticationData = xmlReader.ReadElementString(); 
                        break;
                    case "IpnCustomGenerator": 
                        IpnCustomGenerator = xmlReader.ReadElementString(); 
                        break;
                    case "IpnIsUpgrade": 
                        IpnIsUpgrade = bool.Parse(xmlReader.ReadElementString()); 
                        break;
                    case "IpnPackageQuantity": 
                        IpnPackageQuantity = xmlReader.ReadElementContentAsInt(); 
                        break;
                    case "IpnEmailTemplate": 
                        IpnEmailTemplate = xmlReader.ReadElementString(); 
                        break;
                    case "IpnDownloadLocation": 
                        IpnDownloadLocation = xmlReader.ReadElementString(); 
                        break;
                    case "IpnDownloadPassword": 
                        IpnDownloadPassword = xmlReader.ReadElementString(); 
                        break;
                    case "IpnPrerequisiteItemNumber": 
                        IpnPrerequisiteItemNumber = xmlReader.ReadElementString(); 
                        break;
                    case "ImportAsUpgrade": 
                        ImportAsUpgrade = bool.Parse(xmlReader.ReadElementString()); 
                        break;
                    case "ImportAsParentProduct": 
                        ImportAsParentProduct = bool.Parse(xmlReader.ReadElementString()); 
                        break;
                    case "KeyMaxAuthentications": 
                        KeyMaxAuthentications = xmlReader.ReadElementContentAsInt(); 
                        break;
                    case "KeyMaxDeauthentications": 
                        KeyMaxDeauthentications = xmlReader.ReadElementContentAsInt(); 
                        break;
                    case "KeyNumFloatingLicenses": 
                        KeyNumFloatingLicenses = xmlReader.ReadElementContentAsInt(); 
                        break;
                    case "KeyBlockTerminalServices": 
                        KeyBlockTerminalServices = bool.Parse(xmlReader.ReadElementString()); 
                        break;
                    case "KeyDetectClonedComputers": 
                        KeyDetectClonedComputers = bool.Parse(xmlReader.ReadElementString()); 
                        break;
                    case "ExpiryDays": 
                        ExpiryDays = xmlReader.ReadElementContentAsInt(); 
                        break;
                    case "SetExpiryDateOnAuthentication": 
                        SetExpiryDateOnAuthentication = bool.Parse(xmlReader.ReadElementString()); 
                        break;
                    case "Comments": 
                        Comments = xmlReader.ReadElementString(); 
                        break;
                    default:
                        xmlReader.Skip();
                        break;
                }
            }
            xmlReader.ReadEndElement();
        }

        /// <summary>
        /// private constructor
        /// </summary>
        /// <param name="database"></param>
        private Product(Database database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            _database = database;
            // Package quantity defaults to 1 when the row or XML leaves it unset.
            IpnPackageQuantity = 1;
        }

        #endregion
        #region Database Methods

        /// <summary>
        /// update a product to the database
        /// </summary>
        public bool Update()
        {
            return _database.Update("Product", ID, GetFieldValues());
        }

        /// <summary>
        /// insert a product into the database
        /// </summary>
        public void Insert()
        {
            if (_database.SchemaKind == SchemaKind.LicenseTracker)
            {
                ID = _database.InsertAndGetID("Product", GetFieldValues());
            }
            else
            {
                _database.Insert("Product", ID, GetFieldValues());
            }
        }

        /// <summary>
        /// update or insert the product into the database
        /// </summary>
        public void UpdateOrInsert()
        {
            // Update returning false is taken to mean the row does not exist yet.
            if (!Update())
            {
                Insert();
            }
        }

        #endregion
        #region Serial No Methods

        /// <summary>
        /// return the next available <see cref="LicenseKey"/> serial number for this product.  Note: license
        /// keys with the serial number may not exist in the database
        /// </summary>
        /// <param name="increment">The number to increment the serial number by</param>
        public int GetNextSerialNo(int increment)
        {
            // Child products share the base product's serial counter, so a variant never hands out
            // a number its parent or siblings have used.
            if (HasParent)
            {
                return ParentProduct.GetNextSerialNo(increment);
            }
            // This check runs after the delegation to the parent, so for a child product the base
            // product enforces it.
            if (increment < 1)
                throw new ArgumentOutOfRangeException("increment", "Increment must be one or greater"); 

            long nextSerialNo = 0;
            long maxSerialNo = LicenseParameters == null ? int.MaxValue : LicenseParameters.MaxSerialNo;

            using (DbCommand command = _database.Connection.CreateCommand())
            {
                do
                {
                    // get the existing serial no
                    command.CommandText = "SELECT LastSerialNo FROM Product WHERE ID=@pID";
                    command.Parameters.Clear();
                    Database.AddInputParameter(command, "pID", ID);
                    int lastSerialNo = (int)command.ExecuteScalar();

                    // get the new serial no
                    nextSerialNo = lastSerialNo + 1;
                    if (nextSerialNo > maxSerialNo)
                    {
                        nextSerialNo = 1;
                    }
                    // update the product with the last one allocated.  If another
                    // process has updated but this has not, then the update
                    // statement will return 0 rows updated and we go through the 
                    // loop again to get a new serial number
                    long updatedSerialNo = nextSerialNo + increment - 1;
                    if (updatedSerialNo > maxSerialNo)
                    {
                        updatedSerialNo -= maxSerialNo;
                    }
                    command.CommandText = "UPDATE Product SET LastSerialNo=@pNewSerialNo WHERE ID=@pID AND LastSerialNo=@pLastSerialNo";
                    command.Parameters.Clear();
                    Database.AddInputParameter(command, "pNewSerialNo", updatedSerialNo);
                    Database.AddInputParameter(command, "pID", ID);
                    Database.AddInputParameter(command, "pLastSerialNo", lastSerialNo);
                }
                while (command.ExecuteNonQuery() == 0);
            }
            // The value stays within 1..maxSerialNo, so the cast to int holds as long as
            // MaxSerialNo fits an int.
            return (int)nextSerialNo;
        }

        /// <summary>
        /// set the last serial number that for this product
        /// </summary>
        /// <param name="lastSerialNo"></param>
        public void SetLastSerialNo(int lastSerialNo)
        {
            using (DbCommand command = _database.Connection.CreateCommand())
            {
                command.CommandText = "UPDATE Product SET LastSerialNo=@pLastSerialNo WHERE ID=@pID";
                Database.AddInputParameter(command, "pLastSerialNo", lastSerialNo);
                Database.AddInputParameter(command, "pID", ID);
                command.ExecuteNonQuery();
            }
        }

        #endregion
        #region Create License Key Methods

        /// <summary>
        /// Creates a new <see cref="LicenseKey"/> instance for this product with a new serial 
        /// number.  Note: The <paramref name="data"/> is saved to the license key, and also
        /// checked for authentication data and limits to set on the license key.  If you do not
        /// wish to save the data to the license key you should supply a defensive copy if it, or
        /// a new instance without the data.
        /// </summary>
        /// <param name="distributorID">The ID of the distributor selling the license key.</param>
        /// <param name="data">Additional data to be written to the license key in a <see cref="CustomGeneratorData"/> instance.</param>
        /// <returns>The new <see cref="LicenseKey"/> instance.</returns>
        public LicenseKey CreateLicenseKey(int distributorID, CustomGeneratorData data)
        {
            int serialNo = GetNextSerialNo(1);
            return CreateLicenseKey(distributorID, data, serialNo);
        }

        /// <summary>
        /// Creates a new <see cref="LicenseKey"/> instance for this product with a new serial 
        /// number.  Note: The data is not saved to the license key, but is used to write out any
        /// authentication data and limits.
        /// </summary>
        /// <param name="distributorID">The ID of the distributor selling the license key.</param>
        /// <param name="productInfo">The product info for the license key.</param>
        /// <param name="authenticationData">The authentication data for the license key.</param>
        /// <returns>The new <see cref="LicenseKey"/> instance.</returns>
        public LicenseKey CreateLicenseKey(int distributorID, string productInfo, string authenticationData)
        {
            CustomGeneratorData data = new CustomGeneratorData(Name);
            data.ProductInfo         = productInfo;
            data.AuthenticationData  = authenticationData;
            data.ExpiryDate          = GetKeyExpiryDate();
            data.ExpiryDays          = GetKeyExpiryDays();
            return CreateLicenseKey(distributorID, data);
        }

        /// <summary>
        /// Creates a new <see cref="LicenseKey"/> instance for this product with a new serial 
        /// number using the default product info and authentication data for this product.
        /// </summary>
        /// <param name="distributorID">The ID of the distributor selling the license key.</param>
        /// <returns>The new <see cref="LicenseKey"/> instance.</returns>
        public LicenseKey CreateLicenseKey(int distributorID)
        {
            string productInfo = GetDefaultProductInfo();
            string authenticationData = GetDefaultAuthenticationData();
            return CreateLicenseKey(distributorID, productInfo, authenticationData);            
        }

        /// <summary>
        /// Creates new <see cref="LicenseKey"/> instances for this product
        /// </summary>
        /// <param name="distributorID">The ID of the distributor selling the license keys.</param>
        /// <param name="data">
        /// <see cref="CustomGeneratorData"/> containing the product info for all the 
        /// license keys to be created.  Any authentication data is written to each license key.
        /// </param>
        /// <param name="count">The number of license keys to generate</param>
        public LicenseKey[] CreateLicenseKeys(int distributorID, CustomGeneratorData data, int count)
        {
            // The same data instance is passed for every key, so any state the key or the
            // generator keeps on it is shared across the whole batch.
            LicenseKey[] licenseKeys = new LicenseKey[count];
            int serialNo = GetNextSerialNo(count);
            for (int i = 0; i < count; i++)
            {
                licenseKeys[i] = CreateLicenseKey(distributorID, data, serialNo);
                // This repeats the wrap rule from GetNextSerialNo so the keys follow the reserved
                // block in order. With MaxSerialNo 100, a start of 99 and a count of 3, the keys
                // are 99, 100, 1.
                if (serialNo >= (LicenseParameters == null ? int.MaxValue : LicenseParameters.MaxSerialNo))
                {
                    serialNo = 1;
                }
                else
                { 
                    serialNo += 1;
                }
            }
            return licenseKeys;
        }

        /// <summary>
        /// Creates new <see cref="LicenseKey"/> instances for this product
        /// </summary>
        /// <param name="distributorID">The ID of the distributor selling the license keys.</param>
        /// <param name="productInfo">The product info for the license key.</param>
        /// <param name="authenticationData">The authentication data for the license keys.</param>
        /// <param name="count">The number of license keys to create.</param>
        public LicenseKey[] CreateLicenseKeys(int distributorID, string productInfo, 
                                              string authenticationData, int count)
        {
            CustomGeneratorData data = new CustomGeneratorData(Name);
            data.ProductInfo         = productInfo;
            data.AuthenticationData  = authenticationData;
            data.ExpiryDate          = GetKeyExpiryDate();
            data.ExpiryDays          = GetKeyExpiryDays();
            return CreateLicenseKeys(distributorID, data, count);
        }

        /// <summary>
        /// Creates new <see cref="LicenseKey"/> instances for this product using the default
        /// product info and authentication data.
        /// </summary>
        /// <param name="distributorID">The ID of the distributor selling the license keys.</param>
        /// <param name="count">The number of license keys to create.</param>
        public LicenseKey[] CreateLicenseKeys(int distributorID, int count)
        {
            string productInfo = GetDefaultProductInfo();
            string authenticationData = GetDefaultAuthenticationData();
            return CreateLicenseKeys(distributorID, productInfo, authenticationData, count);           
        }

        #endregion
        #region Product Query Methods

        /// <summary>
        /// Get the sale product (the parent product if 'ImportAsParentProduct' is true).
        /// </summary>
        public Product GetSaleProduct()
        {
            if (ImportAsParentProduct && HasParent)
            {
                return ParentProduct.GetSaleProduct();
            }
            return this;
        }

        /// <summary>
        /// retrieve the custom generator for this product if it has one
        /// </summary>			
        public ICustomGenerator GetIpnCustomGenerator()
        {
            ICustomGenerator generator = null;
            // An empty name falls back to the parent. A name that is set but can't be loaded
            // throws instead of falling back.
            if (string.IsNullOrEmpty(IpnCustomGenerator))
            {
                if (ParentProduct != null)
                {
                    generator = ParentProduct.GetIpnCustomGenerator();
                }
            }
            else
            {
                // Type.GetType without an assembly name only searches the calling assembly and
                // mscorlib, so other types need an assembly-qualified name.
                Type generatorType = Type.GetType(IpnCustomGenerator);
                if (generatorType == null)
                {
                    throw new TypeLoadException(string.Format("Cannot load CustomGenerator type ({0})", IpnCustomGenerator));
                }
                generator = generatorType.Assembly.CreateInstance(generatorType.FullName) as ICustomGenerator;
                if (generator == null)
                {
                    throw new InvalidCastException(string.Format("CustomGenerator type ({0}) does not implement ICustomGenerator interface", IpnCustomGenerator));
                }
            }
            return generator;
        }

        /// <summary>
        /// get the default product info or from the parent 
        /// </summary>
        public string GetDefaultProductInfo()
        {
            // Only null inherits from the parent. An empty string is kept as an explicit value.
            string productInfo = DefaultProductInfo;
            if (productInfo == null)
            {
                Product parent = ParentProduct;
                if (parent != null)
                {
                    productInfo = parent.GetDefaultProductInfo();
                }
            }
            return productInfo;
        }

        /// <summary>
        /// get the default authentication data
        /// </summary>
        public string GetDefaultAuthenticationData()
        {
            string authenticationData = DefaultAuthenticationData;
            if (authenticationData == null)
            {
                Product parent = ParentProduct;
                if (parent != null)
                {
                    authenticationData = parent.GetDefaultAuthenticationData();
                }
            }
            return authenticationData;
        }

        /// <summary>
        /// get the max authentications or from the parent if not set
        /// </summary>
        public int? GetKeyMaxAuthentications()
        {
            int? maxAuthentications = KeyMaxAuthentications;
            if (!maxAuthentications.HasValue)
            {
                Product parent = ParentProduct;
                if (parent != null)
                {
                    maxAuthentications = parent.GetKeyMaxAuthentications();
                }
            }
            return maxAuthentications;
        }

        /// <summary>
        /// get the max deauthentications or from the parent if not set
        /// </summary>
        public int? GetKeyMaxDeauthentications()
        {
            int? maxDeauthentications = KeyMaxDeauthentications;
            if (!maxDeauthentications.HasValue)
            {
                Product parent = ParentProduct;
                if (parent != null)
                {
                    maxDeauthentications = parent.GetKeyMaxDeauthentications();
                }
            }
            return maxDeauthentications;
        }

        /// <summary>
        /// get the number of floating licenses or from the parent if not set
        /// </summary>
        public int? GetKeyNumFloatingLicenses()
        {
            int? numFloatingLicenses = KeyNumFloatingLicenses;
            if (!numFloatingLicenses.HasValue)
            {
                Product parent = ParentProduct;
                if (parent != null)
                {
                    numFloatingLicenses = parent.GetKeyNumFloatingLicenses();
                }
            }
            return numFloatingLicenses;
        }

        /// <summary>
        /// get the key block terminal services or from the parent if not set
        /// </summary>
        public bool? GetKeyBlockTerminalServices()
        {
            bool? blockTerminal = KeyBlockTerminalServices;
            if (!blockTerminal.HasValue)
            {
                Product parent = ParentProduct;
                if (parent != null)
                {
                    blockTerminal = parent.GetKeyBlockTerminalServices();
                }
            }
            return blockTerminal;
        }

        /// <summary>
        /// get the key detect cloned computers or from the parent if not set
        /// </summary>
        public bool? GetKeyDetectClonedComputers()
        {
            bool? detectClone = KeyDetectClonedComputers;
            if (!detectClone.HasValue)
            {
                Product parent = ParentProduct;
                if (parent != null)
                {
                    detectClone = parent.GetKeyDetectClonedComputers();
                }
            }
            return detectClone;
        }

        /// <summary>
        /// Get the IPN item number or from the parent product if none defined
        /// </summary>
        public string GetIpnItemNumber()
        {
            // Unlike the Default getters, an empty string here also falls through to the parent.
            if (!string.IsNullOrEmpty(IpnItemNumber))
            {
                return IpnItemNumber;
            }
            if (!HasParent)
            {
                return null;
            }
            else
            {
                return ParentProduct.GetIpnItemNumber();
            }
        }

        /// <summary>
        /// Get the IPN item name or from the parent product if none defined
        /// </summary>
        public string GetIpnItemName()
        {
            if (!string.IsNullOrEmpty(IpnItemName))
            {
                return IpnItemName;
            }
            if (!HasParent)
            {
                return null;
            }
            else
            {
                return ParentProduct.GetIpnItemName();
            }
        }

        /// <summary>
        /// Get the IPN currency or from the parent product if none defined
        /// </summary>
        public string GetIpnCurrency()
        {
            if (!string.IsNullOrEmpty(IpnCurrency))
            {
                return IpnCurrency;
            }
            if (!HasParent)
            {
                return null;
            }
            else
            {
                return ParentProduct.GetIpnCurrency();
            }
        }

        /// <summary>
        /// Get the IPN email template or from the parent product if none defined
        /// </summary>
        public string GetIpnEmailTemplate()
        {
            if (!string.IsNullOrEmpty(IpnEmailTemplate))
            {
                return IpnEmailTemplate;
            }
            if (!HasParent)
            {
                return null;
            }
            else
            {
                return ParentProduct.GetIpnEmailTemplate();
            }
        }

        /// <summary>
        /// Get the IPN download location or from the parent product if none defined
        /// </summary>
        public string GetIpnDownloadLocation()
        {
            if (!string.IsNullOrEmpty(IpnDownloadLocation))
            {
                return IpnDownloadLocation;
            }
            if (!HasParent)
            {
                return null;
            }
            else
            {
                return ParentProduct.GetIpnDownloadLocation();
            }
        }

        /// <summary>
        /// Get the IPN download password or from the parent product if none defined
        /// </summary>
        public string GetIpnDownloadPassword()
        {
            if (!string.IsNullOrEmpty(IpnDownloadPassword))
            {
                return IpnDownloadPassword;
            }
            if (!HasParent)
            {
                return null;
            }
            else
            {
                return ParentProduct.GetIpnDownloadPassword();
            }
        }

        /// <summary>
        /// Get the IPN prerequisite item number or from the parent product if none defined
        /// </summary>
        public string GetIpnPrerequisiteItemNumber()
        {
            if (!string.IsNullOrEmpty(IpnPrerequisiteItemNumber))
            {
                return IpnPrerequisiteItemNumber;
            }
            if (!HasParent)
            {
                return null;
            }
            else
            {
                return ParentProduct.GetIpnPrerequisiteItemNumber();
            }
        }

        /// <summary>
        /// work out if this product can be used to satisfy a prerequisite
        /// </summary>
        public bool MatchesIpnPrerequisite(string prerequisiteItemNumber)
        {
            bool match = false;

            // An upgrade product never satisfies a prerequisite, and neither do its parents
            // reached through it.
            if (!IpnIsUpgrade)
            {
                if (IpnItemNumber == prerequisiteItemNumber)
                {
                    match = true;
                }
                else if (HasParent)
                {
                    match = ParentProduct.MatchesIpnPrerequisite(prerequisiteItemNumber);
                }
            }
            return match;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// the authentication service for getting and setting authentication data 
        /// and limits
        /// </summary>
        private AuthenticationService AuthenticationService
        {
            get
            {
                if (_authenticationService == null)
                {
                    _authenticationService = new AuthenticationService();
                }
                return _authenticationService;
            }
        }

        /// <summary>
        /// returns the default expiry date in the form to set on the license for this product
        /// </summary>
        private DateTime? GetKeyExpiryDate()
        {
            DateTime? expiryDate = null;
            // The date is fixed at creation only when expiry starts at creation. The count is UTC
            // days from now.
            if (ExpiryDays != null && !SetExpiryDateOnAuthentication)
            {
                expiryDate = DateTime.UtcNow.AddDays(ExpiryDays.Value);
            }
            return expiryDate;
        }

        /// <summary>
        /// returns the default expiry days in the form to set on the license for this product
        /// </summary>
        private int? GetKeyExpiryDays()
        {
            int? expiryDays = null;
            // The days are passed only when expiry starts at authentication.
            if (SetExpiryDateOnAuthentication)
            {
                expiryDays = ExpiryDays;
            }
            return expiryDays;
        }

        /// <summary>
        /// generate a license key to the specified parameters creating the key if  it does
        /// not already exist into the database
        /// </summary>
        private LicenseKey CreateLicenseKey(int distributorID, CustomGeneratorData data, int serialNo)
        {
            // generate the key
            string key = null;
            AuthenticatedLicenseProvider keyProvider;
            EncryptedLicenseProvider encryptedKeyProvider;
            // Authenticated parameters are tested first because the cast only succeeds for that
            // subtype, and an authenticated key needs the authenticated provider. If neither set
            // of parameters exists, key stays null and the row is still inserted.
            if (AuthenticatedLicenseParameters != null)
            {
                keyProvider = new AuthenticatedLicenseProvider(AuthenticatedLicenseParameters, null);
                key = keyProvider.GenerateKey(data.ProductInfo, serialNo);
            }
            else if (LicenseParameters != null)
            {
                encryptedKeyProvider = new EncryptedLicenseProvider(LicenseParameters, null);
                key = encryptedKeyProvider.GenerateKey(data.ProductInfo, serialNo);
            }

            // add the key to the database
            LicenseKey licenseKey = new LicenseKey(_database);
            licenseKey.Product_ID = ID;
            licenseKey.Distributor_ID = distributorID;
            licenseKey.ProductInfo = data.ProductInfo;
            licenseKey.SerialNo = serialNo;
            licenseKey.Key = key;
            licenseKey.DateIssued = DateTime.UtcNow;
            licenseKey.SetLicenseData(data);
            licenseKey.Insert();

            // set the authentication limits on the key
            if (AuthenticatedLicenseParameters != null && _database.IsAuthenticationServerRemote())
            {
                if (data.AuthenticationLimitsSet)
                {
                    // must be carefull here to only set authentication limits that
                    // are set, otherwise we will overwrite these for the key - note:
                    // this is different than the same arguments to SetAuthenticationData
                    AuthenticationService.SetAuthenticationLimits(AuthenticatedLicenseParameters, key, 
                        data.MaxAuthentications, data.MaxDeauthentications, data.ExpiryDate, 
                        data.ExpiryDays, data.NumFloatingLicenses, data.BlockTerminalServices, 
                        data.DetectClonedComputers);
                }
                // A null value means no authentication data to send. An empty string is still
                // sent.
                if (data.AuthenticationData != null)
                {
                    AuthenticationService.SetAuthenticationData(AuthenticatedLicenseParameters, key, 
                        data.AuthenticationData);
                }
            }
            return licenseKey;
        }

        /// <summary>
        /// gets the Key_Value pairs for the insert or update SQL
        /// </summary>
        private object[] GetFieldValues()
        {
            // The values come in name/value pairs, and the lengths given to Truncate match the
            // column sizes. Long values are cut short silently. ID is not part of the list and is
            // passed on its own.
            return new object[] {
                "Name",                         Database.Truncate(Name, 100),
                "Parent_ID",                    Parent_ID,
                "LicenseType",                  LicenseType,
                "LicenseParameters",            _parametersText,
                "IpnItemName",                  Database.Truncate(IpnItemName, 100),
                "IpnItemNumber",                Database.Truncate(IpnItemNumber, 50),
                "IpnCurrency",                  Database.Truncate(IpnCurrency, 20),
                "IpnCostPerUnit",               IpnCostPerUnit,
                "DefaultProductInfo",           Database.Truncate(DefaultProductInfo, 255),
                "DefaultAuthenticationData",    DefaultAuthenticationData,
                "IpnCustomGenerator",           Database.Truncate(IpnCustomGenerator, 255),
                "IpnEmailTemplate",             Database.Truncate(IpnEmailTemplate, 255),
                "IpnDownloadLocation",          Database.Truncate(IpnDownloadLocation, 255),
                "IpnDownloadPassword",          Database.Truncate(IpnDownloadPassword, 255),
                "IpnIsUpgrade",                 IpnIsUpgrade,
                "IpnPackageQuantity",           IpnPackageQuantity,
                "IpnPrerequisiteItemNumber",    Database.Truncate(IpnPrerequisiteItemNumber, 50),
                "ImportAsUpgrade",              ImportAsUpgrade,
                "ImportAsParentProduct",        ImportAsParentProduct,
                "KeyMaxAuthentications",        KeyMaxAuthentications,
                "KeyMaxDeauthentications",      KeyMaxDeauthentications,
                "KeyNumFloatingLicenses",       KeyNumFloatingLicenses,
                "KeyBlockTerminalServices",     KeyBlockTerminalServices,
                "KeyDetectClonedComputers",     KeyDetectClonedComputers,
                "ExpiryDays",                   ExpiryDays,
                "SetExpiryDateOnAuthentication",SetExpiryDateOnAuthentication,
                "Comments",                     Comments,
                "Unused",                       false
            };
        }

        #endregion
    }

}
