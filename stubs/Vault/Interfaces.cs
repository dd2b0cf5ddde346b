// Stand-in for the document vault's interface declarations that the part does not carry itself.
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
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
