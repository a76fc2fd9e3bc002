// Example of the UWP licensing library: a console program playing the part of a UWP app. It validates a
// license key of the sample encrypted parameters, then authenticates a key of the sample authenticated
// product with the authentication server, and prints the license's status and the key's remaining
// authentications.  Usage: dotnet run -- ENCRYPTED-KEY AUTHENTICATED-KEY (see README).
using System;
using Infralution.Licensing.UWP;
using Windows.UI.Xaml;

// the parameters the app holds: those of the Key Generator's samples, without their private keys
const string EncryptedParameters = "<EncryptedLicenseParameters><ProductName>My Product</ProductName>" +
    "<ProductPassword>TEST</ProductPassword><KeyStrength>7</KeyStrength></EncryptedLicenseParameters>";
const string AuthenticatedParameters = "<AuthenticatedLicenseParameters><EncryptedLicenseParameters>" +
    "<ProductName>My Product</ProductName><ProductPassword>TEST</ProductPassword><KeyStrength>7</KeyStrength>" +
    "<ShortSerialNo>False</ShortSerialNo></EncryptedLicenseParameters>" +
    "<AuthenticationServerURL>http://localhost:2142/AuthenticationService.asmx</AuthenticationServerURL>" +
    "<ServerRSAKeyValue><Modulus>1jNA0H1IvMUmotD8SFWEmG8DyOH9RDabaiikStpysvuZC2uj9+te/VpjL0OEvW+MZ7beUxoaSHp7vp5WGfxF" +
    "75axnWshnrMpo620/CzC+pd8xl1t2/EQ3r9OLGjY1Qt+G6BduWJ4kHQrddfEfx9LjWZycmRBaLxHF0VxKBG0Ucs=</Modulus>" +
    "<Exponent>AQAB</Exponent></ServerRSAKeyValue></AuthenticatedLicenseParameters>";

new Application();
// (the encrypted license parameters and license are the licensing library's, in Infralution.Licensing)
var encrypted = new Infralution.Licensing.EncryptedLicenseParameters();
encrypted.ReadFromString(EncryptedParameters);
var key = new EncryptedLicenseProvider(encrypted, null).ValidateLicenseKey(args[0]);
Console.WriteLine(key == null ? "The key {0} is not valid" : "The key {0} is valid: serial number {1}", args[0], key?.SerialNo);

AuthenticatedLicenseProvider provider = new AuthenticatedLicenseProvider(AuthenticatedParameters, null);
AuthenticatedLicense license = await provider.AuthenticateKeyAsync(args[1]);
Console.WriteLine("License status: {0}", (license == null) ? "the server refused the key" : provider.GetLicenseStatusText(license));
Console.WriteLine("Remaining authentications: {0}", await new AuthenticationService().RemainingAuthenticationsAsync(provider.Parameters, args[1]));
