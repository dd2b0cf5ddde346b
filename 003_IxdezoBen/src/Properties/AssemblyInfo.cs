using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Ixdezo.Tests")]
