using System.Runtime.CompilerServices;

// TextEncoding is internal; the programs that set it on their parameters, and the tests, are friends
[assembly: InternalsVisibleTo("LicenseKeyGenerator")]
[assembly: InternalsVisibleTo("LicenseTrackerInstall")]
[assembly: InternalsVisibleTo("Infralution.Tests")]
