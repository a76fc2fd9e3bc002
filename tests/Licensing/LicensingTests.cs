/*
 * Checks the licensing library directly, with no forms involved. It covers generating and
 * validating keys across both providers, refusing altered keys or a wrong product or password, how
 * key strength, text encoding and the product info checksum change a key, the short serial number
 * limit, signed licenses written to files and checked against runtime parameters, the suite
 * license lookup, the registry evaluation count, and authentication against a server that cannot
 * be reached. NewParameters builds new parameters on every call, so changes made in one test never
 * reach another.
 */
using System;
using System.IO;
using Infralution.Licensing;
using Microsoft.Win32;
using Xunit;

namespace Infralution.Tests.Licensing
{
    /// <summary>
    /// The licensing library as the key generator, the tracker and the data library call it
    /// </summary>
    public class LicensingTests
    {
        private static AuthenticatedLicenseParameters NewParameters(string productName = "My Product")
        {
            AuthenticatedLicenseParameters parameters = new AuthenticatedLicenseParameters();
            parameters.ProductName = productName;
            parameters.ProductPassword = "TEST";
            parameters.AuthenticationPassword = "AUTHENTICATEME";
            // The server URL points at port 1 on the local machine, which the last test expects to
            // refuse the connection.
            parameters.AuthenticationServerURL = "http://localhost:1/AuthenticationService.asmx";
            return parameters;
        }

        [Fact]
        public void GeneratedKeyValidatesWithSerialAndInfo()
        {
            AuthenticatedLicenseParameters parameters = NewParameters();
            string key = new AuthenticatedLicenseProvider().GenerateKey(parameters, "Pro edition", 42);
            // A key generated by the authenticated provider validates with the plain encrypted
            // provider, so both providers share the key format.
            EncryptedLicense license = new EncryptedLicenseProvider().ValidateLicenseKey(parameters, key);
            Assert.Equal(42, license.SerialNo);
            Assert.Equal("Pro edition", license.ProductInfo);

            // 004's shape: the provider holds the parameters, the product info may be null
            string noInfoKey = new EncryptedLicenseProvider(parameters, null).GenerateKey(null, 7);
            // The key is lower-cased before validation, and it still validates, so validation
            // ignores case.
            license = new EncryptedLicenseProvider().ValidateLicenseKey(parameters, noInfoKey.ToLowerInvariant());
            Assert.Equal(7, license.SerialNo);
            Assert.Null(license.ProductInfo);
        }

        [Fact]
        public void InvalidKeysAreRejected()
        {
            EncryptedLicenseParameters parameters = NewParameters();
            EncryptedLicenseProvider provider = new EncryptedLicenseProvider();
            string key = provider.GenerateKey(parameters, "info", 1);

            char[] changed = key.ToCharArray();
            // One character is changed to a different letter, and the altered key must fail to
            // validate.
            changed[2] = (changed[2] == 'A') ? 'B' : 'A';
            Assert.Null(provider.ValidateLicenseKey(parameters, new string(changed)));
            // The same key must fail under another product name and under another password, since
            // both feed into the key.
            Assert.Null(provider.ValidateLicenseKey(NewParameters("Other Product"), key));
            parameters.ProductPassword = "WRONG";
            Assert.Null(provider.ValidateLicenseKey(parameters, key));
        }

        [Fact]
        public void EncodingStrengthAndChecksumChangeTheKey()
        {
            EncryptedLicenseParameters parameters = NewParameters();
            EncryptedLicenseProvider provider = new EncryptedLicenseProvider();
            string base32 = provider.GenerateKey(parameters, null, 1);
            parameters.KeyStrength = 31;
            string strong = provider.GenerateKey(parameters, null, 1);
            Assert.Equal(1, provider.ValidateLicenseKey(parameters, strong).SerialNo);
            // A key strength of 31 makes the key more than 30 characters longer than the default
            // strength does, and it still validates.
            Assert.True(strong.Length > base32.Length + 30);
            parameters.TextEncoding = TextEncoding.Hex;
            string hex = provider.GenerateKey(parameters, null, 1);
            // Hex encoding uses only digits and the upper-case letters A to F.
            Assert.Matches("^[0-9A-F]+$", hex);
            Assert.Equal(1, provider.ValidateLicenseKey(parameters, hex).SerialNo);

            // the product info of a key is protected only with ChecksumProductInfo
            parameters.KeyStrength = 7;
            string key = provider.GenerateKey(parameters, "AAAA", 1);
            // Only the second-to-last character changes: a '0' becomes '1', and anything else
            // becomes '0'.
            string altered = key.Substring(0, key.Length - 2) + (key[key.Length - 2] == '0' ? '1' : '0') + key[key.Length - 1];
            // Without the checksum, the altered key still validates but decodes different product
            // info.
            Assert.NotEqual("AAAA", provider.ValidateLicenseKey(parameters, altered).ProductInfo);
            parameters.ChecksumProductInfo = true;
            key = provider.GenerateKey(parameters, "AAAA", 1);
            altered = key.Substring(0, key.Length - 2) + (key[key.Length - 2] == '0' ? '1' : '0') + key[key.Length - 1];
            // With ChecksumProductInfo set, the same alteration makes validation return null.
            Assert.Null(provider.ValidateLicenseKey(parameters, altered));
        }

        [Fact]
        public void ShortSerialNumbersStopAt65535()
        {
            EncryptedLicenseParameters parameters = NewParameters();
            EncryptedLicenseProvider provider = new EncryptedLicenseProvider();
            // With short serial numbers the top serial number is 65535; it round-trips, and 65536
            // is refused when generating.
            Assert.Equal(65535, parameters.MaxSerialNo);
            Assert.Equal(65535, provider.ValidateLicenseKey(parameters, provider.GenerateKey(parameters, null, 65535)).SerialNo);
            Assert.Throws<ArgumentOutOfRangeException>(() => provider.GenerateKey(parameters, null, 65536));
            parameters.ShortSerialNo = false;
            // Turning off short serial numbers lets int.MaxValue round-trip.
            Assert.Equal(int.MaxValue, provider.ValidateLicenseKey(parameters, provider.GenerateKey(parameters, null, int.MaxValue)).SerialNo);
        }

        [Fact]
        public void SignedLicensesValidateAndRoundTripThroughFiles()
        {
            AuthenticatedLicenseParameters parameters = NewParameters();
            AuthenticatedLicenseProvider provider = new AuthenticatedLicenseProvider();
            string key = provider.GenerateKey(parameters, null, 5);
            // SignLicense returns null for a key from another product.
            Assert.Null(provider.SignLicense(parameters, provider.GenerateKey(NewParameters("Other"), null, 5), LicenseUtilities.ComputerID));

            AuthenticatedLicense license = provider.SignLicense(parameters, key, LicenseUtilities.ComputerID);
            string file = Path.GetTempFileName();
            try
            {
                provider.WriteLicense(file, license);
                AuthenticatedLicense read = provider.ReadLicense(file);
                // The license read back from the file must still be signed and must carry the same
                // key.
                Assert.True(read.Signed);
                Assert.Equal(key, read.LicenseKey);
                // the runtime parameters (public server key only) check it
                AuthenticatedLicenseParameters runtime = (AuthenticatedLicenseParameters)LicenseUtilities.ReadLicenseParameters(parameters.WriteToString(false));
                Assert.True(AuthenticatedLicenseProvider.IsValid(read, runtime));
                // A license signed for another computer must fail on this one.
                Assert.False(AuthenticatedLicenseProvider.IsValid(provider.SignLicense(parameters, key, "OtherComputer"), runtime));
                // The computer ID is matched with the '<' that ends its element and replaced, so
                // only that value changes. After the change the signature check must fail.
                File.WriteAllText(file, File.ReadAllText(file).Replace(LicenseUtilities.ComputerID + "<", "X<"));
                Assert.False(AuthenticatedLicenseProvider.IsValid(provider.ReadLicense(file), runtime));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SuiteLicenseIsNullWithoutAValidFile()
        {
            string file = LicenseUtilities.ILSLicenseFile;
            // This test needs the suite license file to be absent when it starts, and it must be
            // absent before a forged file is written.
            Assert.False(File.Exists(file));
            Assert.Null(LicenseUtilities.ILSLicense);

            // a license signed with any key but the suite's server key is rejected
            AuthenticatedLicenseParameters forged = NewParameters("ILS");
            AuthenticatedLicenseProvider provider = new AuthenticatedLicenseProvider();
            // The license folder may not exist yet; the finally removes only the file.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            try
            {
                provider.WriteLicense(file, provider.SignLicense(forged, provider.GenerateKey(forged, null, 1), LicenseUtilities.ComputerID));
                Assert.Null(LicenseUtilities.ILSLicense);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RegistryMonitorCountsOncePerDay()
        {
            string productId = "Test" + Guid.NewGuid().ToString("N");
            string keyName = RegistryEvaluationMonitor.BaseKey + productId;
            try
            {
                // Two constructions on the same day count as one use.
                Assert.Equal(1, new RegistryEvaluationMonitor(productId).UsageCount);
                Assert.Equal(1, new RegistryEvaluationMonitor(productId).UsageCount);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, true))
                {
                    // LastUseDate is set back one day, in the round-trip "o" format, so the next
                    // construction sees a new day.
                    key.SetValue("LastUseDate", DateTime.Now.AddDays(-1).ToString("o"));
                }
                RegistryEvaluationMonitor monitor = new RegistryEvaluationMonitor(productId);
                Assert.Equal(2, monitor.UsageCount);
                // The first use date stays today, because it was recorded on the first
                // construction and backdating LastUseDate does not move it.
                Assert.Equal(DateTime.Today, monitor.FirstUseDate.Date);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyName);
            }
        }

        [Fact]
        public void AuthenticationWithoutAServerFails()
        {
            // The parameters are set on the static property before the provider is built. With no
            // server reachable at the URL, authentication throws a WebException.
            AuthenticatedLicenseProvider.Parameters = NewParameters();
            AuthenticatedLicenseProvider provider = new AuthenticatedLicenseProvider();
            Assert.Throws<System.Net.WebException>(() => provider.AuthenticateKeyOnComputer("KEY", LicenseUtilities.ComputerID));
        }
    }
}
