using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("IxdezoApps.Tests")]
