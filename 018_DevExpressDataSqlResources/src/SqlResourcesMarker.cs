/*
 * Returns the assembly that contains the marker type, via typeof, so no instance is ever needed.
 */
using System.Reflection;

namespace DevExpress.Data.SqlResources {
    public sealed class SqlResourceMarker {
        private SqlResourceMarker() { }
    }

    public static class SqlResourceAssembly {
        public static Assembly Current { get { return typeof(SqlResourceMarker).Assembly; } }
    }
}
