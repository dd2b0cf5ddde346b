// Stand-in for the CAD system's document manager (swdocumentmgr), a licensed library that reads
// model files without the CAD program. Its licence stays in force: GetApplication refuses every
// key, as no real key exists here, so the application and document interfaces are never handed out.
namespace SolidWorks.Interop.swdocumentmgr
{
    public enum SwDmDocumentType { swDmDocumentUnknown = 0, swDmDocumentPart = 1, swDmDocumentAssembly = 2 }
    public enum SwDmDocumentOpenError { swDmDocumentOpenErrorNone = 0, swDmDocumentOpenErrorFail = 1 }
    public enum SwDmCustomInfoType { swDmCustomInfoUnknown = 0, swDmCustomInfoText = 1 }

    public interface SwDMApplication
    {
        int GetLatestSupportedFileVersion();
        SwDMDocument GetDocument(string fullPathName, SwDmDocumentType docType, bool allowReadOnly, out SwDmDocumentOpenError error);
    }

    public interface SwDMDocument
    {
        string GetCustomProperty(string fieldName, out SwDmCustomInfoType fieldType);
    }

    public class SwDMClassFactory
    {
        /// <summary>Refuses: the licence key can't be checked without the real library.</summary>
        public SwDMApplication GetApplication(string licenseKey)
        {
            return null;
        }
    }
}
