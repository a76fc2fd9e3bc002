-- The License Tracker database at schema 6.2.0, as the installer's upgrade steps leave it, with its
-- System row. The build runs it into an empty SQLite file, License.schema, beside the installer:
-- the template that a new Access database (on the Jet stand-in, stubs/Jet) is copied from.
CREATE TABLE [System] ([Schema] NVARCHAR(50) NOT NULL, SchemaKind NVARCHAR(50) NULL);
CREATE TABLE Category (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(100) NOT NULL);
CREATE UNIQUE INDEX Category_Name ON Category(Name);
CREATE TABLE Distributor (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(50) NOT NULL, SaleImporter NTEXT NULL,
  EvaluationImporter NTEXT NULL, Comments NTEXT NULL);
CREATE UNIQUE INDEX DistributorName_Index ON Distributor(Name);
CREATE TABLE Product (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(100) NOT NULL, DefaultProductInfo NVARCHAR(255) NULL,
  LastSerialNo INT NOT NULL DEFAULT 10000, Comments NTEXT NULL, GenerateKeyOnSale BIT NOT NULL DEFAULT 0, CustomGenerator NVARCHAR(100) NULL,
  LicenseParameters TEXT NULL, LicenseType INT NOT NULL DEFAULT 0, IpnItemName NVARCHAR(100) NULL, IpnItemNumber NVARCHAR(50) NULL,
  IpnCostPerUnit MONEY NOT NULL DEFAULT 0.0, IpnCustomGenerator NVARCHAR(255) NULL, IpnEmailTemplate NVARCHAR(255) NULL,
  Parent_ID INT NULL, ImportAsUpgrade BIT NOT NULL DEFAULT 0, ImportAsParentProduct BIT NOT NULL DEFAULT 0, IpnIsUpgrade BIT NOT NULL DEFAULT 0,
  IpnPackageQuantity INT NOT NULL DEFAULT 1, IpnDownloadLocation NVARCHAR(255) NULL, IpnDownloadPassword NVARCHAR(255) NULL,
  IpnPrerequisiteItemNumber NVARCHAR(50) NULL, IpnCurrency NVARCHAR(20) NULL, DefaultAuthenticationData NTEXT NULL,
  IsActive BIT NOT NULL DEFAULT -1, Category1_ID INT NULL, Category2_ID INT NULL, KeyMaxAuthentications INT NULL,
  KeyMaxDeauthentications INT NULL, ExpiryDays INT NULL, SetExpiryDateOnAuthentication BIT NOT NULL DEFAULT 0,
  KeyNumFloatingLicenses INT NULL, KeyBlockTerminalServices TINYINT NULL, KeyDetectClonedComputers TINYINT NULL,
  CONSTRAINT ProductParent FOREIGN KEY (Parent_ID) REFERENCES Product ON DELETE CASCADE,
  CONSTRAINT ProductCategory1 FOREIGN KEY (Category1_ID) REFERENCES Category ON DELETE SET NULL,
  CONSTRAINT ProductCategory2 FOREIGN KEY (Category2_ID) REFERENCES Category ON DELETE SET NULL);
CREATE UNIQUE INDEX ProductName_Index ON Product(Name);
CREATE INDEX Parent_ID ON Product(Parent_ID);
CREATE TABLE DistributorProduct (ID INTEGER PRIMARY KEY AUTOINCREMENT, Distributor_ID INT NOT NULL, Product_ID INT NOT NULL,
  Reference NVARCHAR(50) NULL,
  CONSTRAINT DistributorProductDistributor FOREIGN KEY (Distributor_ID) REFERENCES Distributor ON DELETE CASCADE,
  CONSTRAINT DistributorProductProduct FOREIGN KEY (Product_ID) REFERENCES Product ON DELETE CASCADE);
CREATE TABLE Customer (ID INTEGER PRIMARY KEY AUTOINCREMENT, Salutation NVARCHAR(10) NULL, LastName NVARCHAR(50) NOT NULL,
  FirstName NVARCHAR(50) NULL, Company NVARCHAR(50) NULL, Street NVARCHAR(50) NULL, City NVARCHAR(50) NULL, State NVARCHAR(50) NULL,
  Country NVARCHAR(50) NULL, ZIP NVARCHAR(20) NULL, Phone NVARCHAR(50) NULL, Fax NVARCHAR(50) NULL, Email NVARCHAR(50) NULL,
  Comments NTEXT NULL, Ipn_ID INT NULL);
CREATE TABLE Sale (ID INTEGER PRIMARY KEY AUTOINCREMENT, [Date] DATETIME NULL, Customer_ID INT NULL, Product_ID INT NULL,
  Distributor_ID INT NULL, Evaluation BIT NOT NULL DEFAULT 0, Reference NVARCHAR(50) NULL, Quantity SMALLINT NOT NULL DEFAULT 1,
  Comments NTEXT NULL, IsUpgrade BIT NOT NULL DEFAULT 0, Price MONEY NOT NULL DEFAULT 0.0, Ipn_ID INT NULL,
  CONSTRAINT Sale_Customer_Constraint FOREIGN KEY (Customer_ID) REFERENCES Customer ON DELETE CASCADE,
  CONSTRAINT Sale_Product_Constraint FOREIGN KEY (Product_ID) REFERENCES Product ON DELETE CASCADE,
  CONSTRAINT Sale_Distributor_Constraint FOREIGN KEY (Distributor_ID) REFERENCES Distributor ON DELETE CASCADE);
CREATE INDEX SaleDate_Index ON Sale([Date]);
CREATE INDEX SaleCustomer_Index ON Sale(Customer_ID);
CREATE INDEX SaleProduct_Index ON Sale(Product_ID);
CREATE TABLE SaleUpgrade (From_ID INT PRIMARY KEY, To_ID INT NOT NULL UNIQUE,
  CONSTRAINT SaleUpgrade_From_Constraint FOREIGN KEY (From_ID) REFERENCES Sale ON DELETE CASCADE,
  CONSTRAINT SaleUpgrade_To_Constraint FOREIGN KEY (To_ID) REFERENCES Sale ON DELETE CASCADE);
CREATE INDEX SaleUpgradeTo_Index ON SaleUpgrade(To_ID);
CREATE TABLE LicenseKey (ID INTEGER PRIMARY KEY AUTOINCREMENT, Product_ID INT NOT NULL, [Key] NVARCHAR(255) NULL,
  SerialNo INT NOT NULL, ProductInfo NVARCHAR(255) NULL, Comments NTEXT NULL, Distributor_ID INT NULL,
  AuthenticationData NTEXT NULL, NewAuthenticationCount INT NOT NULL DEFAULT 0, FailedAuthenticationCount INT NOT NULL DEFAULT 0,
  RevokedAuthenticationCount INT NOT NULL DEFAULT 0, LastAuthenticationDate DATETIME NULL, DateIssued DATETIME NULL,
  FirstAuthenticationDate DATETIME NULL, ChangedDate DATETIME NULL, MaxAuthentications INT NULL, MaxDeauthentications INT NULL,
  ExpiryDate DATETIME NULL, ExpiryDays INT NULL, NumFloatingLicenses INT NULL, BlockTerminalServices TINYINT NULL,
  DetectClonedComputers TINYINT NULL,
  CONSTRAINT ProductLicenseKey FOREIGN KEY (Product_ID) REFERENCES Product ON DELETE CASCADE,
  CONSTRAINT DistributorLicenseKey FOREIGN KEY (Distributor_ID) REFERENCES Distributor ON DELETE CASCADE);
CREATE INDEX Distributor_ID ON LicenseKey(Distributor_ID);
CREATE UNIQUE INDEX LicenseKey_Key ON LicenseKey([Key]);
CREATE TABLE LicenseKeySale (LicenseKey_ID INT PRIMARY KEY, Sale_ID INT NULL,
  CONSTRAINT LicenseKeySale_LicenseKey_Constraint FOREIGN KEY (LicenseKey_ID) REFERENCES LicenseKey ON DELETE CASCADE,
  CONSTRAINT LicenseKeySale_Sale_Constraint FOREIGN KEY (Sale_ID) REFERENCES Sale ON DELETE CASCADE);
CREATE TABLE Authentication (ID INTEGER PRIMARY KEY AUTOINCREMENT, LicenseKey_ID INT NOT NULL, Computer NVARCHAR(255) NOT NULL,
  IPAddress NVARCHAR(30) NOT NULL, ApplicationData NTEXT NULL, FirstDate DATETIME NOT NULL, LastDate DATETIME NOT NULL,
  AuthenticationCount INT NOT NULL DEFAULT 1, Status TINYINT NOT NULL DEFAULT 0, RevokedCount INT NOT NULL DEFAULT 0,
  CONSTRAINT LicenseKeyAuthentication FOREIGN KEY (LicenseKey_ID) REFERENCES LicenseKey ON DELETE CASCADE);
CREATE UNIQUE INDEX AuthenticationComputer_Index ON Authentication(LicenseKey_ID, Computer);
CREATE TABLE IpnServer (URL NVARCHAR(255) PRIMARY KEY, ConfigurationKey TEXT NULL, Distributor_ID INT NOT NULL,
  AllowTestPost BIT NOT NULL DEFAULT 0, VerifyPost BIT NOT NULL DEFAULT 1, MailServer NVARCHAR(255) NULL,
  SmtpUserName NVARCHAR(255) NULL, SmtpPassword NVARCHAR(255) NULL, SmtpPort INT NOT NULL DEFAULT 25,
  SmtpUseSSL BIT NOT NULL DEFAULT 0, PayPalEmail NVARCHAR(255) NULL, PurchaseFromEmail NVARCHAR(255) NULL,
  NotificationFromEmail NVARCHAR(255) NULL, NotificationToEmail NVARCHAR(255) NULL, DefaultCurrency NVARCHAR(20) NULL,
  LastImportDate DATETIME NULL, IsRemote BIT NOT NULL DEFAULT 1, UpdateRequired BIT NOT NULL DEFAULT 0,
  APICredentials NVARCHAR(255) NULL,
  CONSTRAINT IpnSettings_Distributor_Constraint FOREIGN KEY (Distributor_ID) REFERENCES Distributor ON DELETE CASCADE);
CREATE TABLE AuthenticationServer (URL NVARCHAR(255) PRIMARY KEY, ConfigurationKey TEXT NULL, LastImportDate DATETIME NULL,
  IsRemote BIT NOT NULL DEFAULT 1, UpdateRequired BIT NOT NULL DEFAULT 0);
INSERT INTO [System] ([Schema], SchemaKind) VALUES ('6.2.0', 'LicenseTracker');
