// Stand-in for the document vault's interface declarations that the part does not carry itself.
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
    /// <summary>
    /// The part's declarations carry [TypeIdentifier], which marks embedded interop types that
    /// compilers hide from other assemblies. Here it binds to this plain attribute instead (names
    /// of the enclosing namespace come before imported ones), so they build as ordinary public
    /// interfaces that the add-in can use.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class TypeIdentifierAttribute : System.Attribute
    {
        public TypeIdentifierAttribute() { }
        public TypeIdentifierAttribute(string scope, string identifier) { }
    }

    public interface IEdmObject5
    {
        int ID { get; }
        string Name { get; }
    }

    public interface IEdmEnumeratorVariable5 { }

    public interface IEdmEnumeratorVariable6 : IEdmEnumeratorVariable5 { }

    public interface IEdmVariableValue6
    {
        string VariableName { get; }
        object GetValue(string configName);
    }

    public interface IEdmSearchResult5
    {
        string Path { get; }
        int ID { get; }
        int ParentFolderID { get; }
    }

    public interface IEdmSearch5
    {
        bool FindFiles { get; set; }
        bool FindFolders { get; set; }
        string FileName { get; set; }
        bool Recursive { get; set; }
        int StartFolderID { get; set; }
        IEdmSearchResult5 GetFirstResult();
        IEdmSearchResult5 GetNextResult();
    }

    public interface IEdmSearch6 : IEdmSearch5
    {
        void SetToken(EdmSearchToken token, object value);
        void AddVariable(ref object variableNameOrId, ref object value);
    }

    public enum EdmUtility { EdmUtil_SerNoGen = 1 }

    public interface IEdmSerNoGen7
    {
        /// <summary>The next serial number of the named generator.</summary>
        string GenerateSerNo(string serNoName);
    }
}
