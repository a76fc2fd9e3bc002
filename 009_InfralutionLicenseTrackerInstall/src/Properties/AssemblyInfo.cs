using System.Runtime.CompilerServices;

// the tests drive the installer's database classes as MainForm does
[assembly: InternalsVisibleTo("Infralution.Tests")]
