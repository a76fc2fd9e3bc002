using System.Runtime.CompilerServices;

// the tests drive the installer's database classes as MainForm does
[assembly: InternalsVisibleTo("Infralution.Tests")]
// the License Tracker's start upgrades an older database with them
[assembly: InternalsVisibleTo("LicenseTracker")]
