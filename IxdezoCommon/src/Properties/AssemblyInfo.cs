using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Ixdezo.Tests")]
[assembly: InternalsVisibleTo("IxdezoApps.Tests")]
