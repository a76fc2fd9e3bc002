using System.Runtime.CompilerServices;

// TextEncoding is internal; the programs that set it on their parameters, and the tests, are friends;
// so is the authentication server stand-in, which answers the requests with the products' keys
[assembly: InternalsVisibleTo("LicenseKeyGenerator")]
[assembly: InternalsVisibleTo("LicenseTrackerInstall")]
[assembly: InternalsVisibleTo("Infralution.Tests")]
[assembly: InternalsVisibleTo("AuthenticationServer")]
