using System.Reflection;

[assembly: AssemblyTitle("TalteVan")]
[assembly: AssemblyProduct("SOLROTIA MacroSheet 2.0")]
[assembly: AssemblyCompany("SOLROTIA Software GmbH")]
[assembly: AssemblyCopyright("Copyright © SOLROTIA Software GmbH")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("2.0.0.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TalteVan.Tests")]
