using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

namespace TalteVan.My
{
    /// <summary>
    /// The project's "My" access: Application.Info describes this add-in's own assembly (its
    /// folder holds Templates and Manual.pdf), Computer the machine it runs on.
    /// </summary>
    internal static class MyProject
    {
        private static readonly MyApplication _application = new MyApplication();
        private static readonly Computer _computer = new Computer();

        internal static MyApplication Application { get { return _application; } }
        internal static Computer Computer { get { return _computer; } }

        internal sealed class MyApplication
        {
            internal AssemblyInfo Info { get { return new AssemblyInfo(typeof(MyProject).Assembly); } }
        }
    }
}
