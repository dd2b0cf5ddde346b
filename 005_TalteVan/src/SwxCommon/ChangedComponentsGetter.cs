/*
 * Finds components that were renamed since their names were last stored in the "DPSMS_COMPNAME"
 * custom property, as a dictionary from the stored old name to the current name.
 * GetChangedComponentNames clears the shared static dictionary and checks the active document's
 * root component. It then lets GetChangendChildComponentNames add entries for the components of an
 * assembly. Every call returns the same dictionary instance, so a later call also clears what an
 * earlier caller still holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using SOLROTIA.FrameWork.Common;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using TalteVan.My.Resources.Languages;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swdocumentmgr;

namespace TalteVan.SwxCommon
{
	public abstract class ChangedComponentsGetter
	{
    /// <summary>
    /// Shared by both methods and reused across calls; its contents stay valid only until the next
    /// GetChangedComponentNames call.
    /// </summary>
    private static readonly Dictionary<string, string> ChangedNamesDictionary = new Dictionary<string, string>();

    protected ChangedComponentsGetter()
		{
		}

    internal static Dictionary<string, string> GetChangedComponentNames()
		{
			ChangedNamesDictionary.Clear();
			var model = MacroSheetMain.GetInstance().GetActiveModelDoc();
			var rootComponent = model.ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);
			string oldComponentNameInProps = "";
			string rawValue = "";
			string currentRootCompName = rootComponent.Name2;
			// Reads the resolved value of the stored name from the active document. The comparison
			// below is case-sensitive.
			MacroSheetMain.GetInstance().GetActiveCustomPropMan().Get4("DPSMS_COMPNAME", false, out rawValue, out oldComponentNameInProps);
			if (string.Compare(currentRootCompName, oldComponentNameInProps, false) != 0)
				ChangedNamesDictionary.Add(oldComponentNameInProps, currentRootCompName);
			return GetChangendChildComponentNames(model);
		}

    private static Dictionary<string, string> GetChangendChildComponentNames(ModelDoc2 model)
    {
      string rawValue = "";
      string oldComponentNameInProps = "";
      // A part document contributes only the root entry checked above.
      if (((IModelDoc2) model).GetType() != (int) swDocumentTypes_e.swDocASSEMBLY)
        return ChangedNamesDictionary;
      // GetComponents(false) asks for components at every level, not only the top level.
      object components = RuntimeHelpers.GetObjectValue(((AssemblyDoc) model).GetComponents(false));
      if (components == null)
        return ChangedNamesDictionary;
      SwDMClassFactory swDmClassFactory = new SwDMClassFactory();
      SwDMApplication swDmApplication = swDmClassFactory.GetApplication("YOUR_DOCUMENT_MANAGER_LICENSE_KEY");
      int upperBound = Information.UBound((Array) components, 1);
      for (int index = 0; index <= upperBound; index++)
      {
        Component2 componentObject = (Component2) NewLateBinding.LateIndexGet(components, new object[1]{ index }, null);
        string PathName = componentObject.GetPathName();
        string currentComponentName;
        if (!SwxCustomProperties.PathIsOnIgnoreList(Path.GetDirectoryName(PathName)))
        {
          // Components that are not resolved are read from their file on disk through the Document
          // Manager. Resolved components are read from their loaded model.
          if (!(componentObject.GetSuppression() == (int) swComponentSuppressionState_e.swComponentFullyResolved | componentObject.GetSuppression() == (int) swComponentSuppressionState_e.swComponentResolved))
          {
            currentComponentName = Path.GetFileNameWithoutExtension(PathName);
            // Missing files are skipped without a log entry. So are files whose extension marks
            // neither a part nor an assembly, and documents that fail to open.
            if (!System.IO.File.Exists(PathName))
              continue;
            // Gets the Document Manager application again, with a key from
            // Tools.GetDokumentManagerKey, when the latest supported file version is above 7000.
            // This runs for each unresolved component that reaches this point.
            if (swDmApplication != null && swDmApplication.GetLatestSupportedFileVersion() > 7000)
              swDmApplication = swDmClassFactory.GetApplication(Tools.GetDokumentManagerKey(swDmApplication.GetLatestSupportedFileVersion(), "YOUR_DOCUMENT_MANAGER_KEY_SALT"));
            string lower = Path.GetExtension(PathName).ToLower();
            SwDmDocumentType fileType;
            if (lower.EndsWith("sldprt", StringComparison.Ordinal))
              fileType = SwDmDocumentType.swDmDocumentPart;
            else if (lower.EndsWith("sldasm", StringComparison.Ordinal))
              fileType = SwDmDocumentType.swDmDocumentAssembly;
            else
              fileType = SwDmDocumentType.swDmDocumentUnknown;
            if (fileType == SwDmDocumentType.swDmDocumentUnknown)
              continue;
            SwDmDocumentOpenError pError;
            SwDMDocument swDmDocument = swDmApplication.GetDocument(PathName, fileType, true, out pError);
            if (pError != SwDmDocumentOpenError.swDmDocumentOpenErrorNone || swDmDocument == null)
              continue;
            // A failing read is swallowed and leaves the value empty, so it is reported below as a
            // missing property.
            try
            {
              oldComponentNameInProps = string.Empty;
              oldComponentNameInProps = swDmDocument.GetCustomProperty("DPSMS_COMPNAME", out SwDmCustomInfoType _);
            }
            catch (Exception ex)
            {
              ProjectData.SetProjectError(ex);
              ProjectData.ClearProjectError();
            }
          }
          else
          {
            ModelDoc2 modelDoc2 = (ModelDoc2) componentObject.GetModelDoc2();
            if (modelDoc2 == null)
              continue;
            currentComponentName = Path.GetFileNameWithoutExtension(PathName);
            CustomPropertyManager customPropertyManager = modelDoc2.Extension.CustomPropertyManager[""];
            oldComponentNameInProps = string.Empty;
            customPropertyManager.Get4("DPSMS_COMPNAME", false, out rawValue, out oldComponentNameInProps);
          }
          // The value is trimmed first, and an empty value logs an error naming the component. A
          // differing name is added only once, so when several instances carry the same old name,
          // the first one wins.
          oldComponentNameInProps = Strings.Trim(oldComponentNameInProps);
          if (oldComponentNameInProps.Length == 0)
            MacroSheetLog.WriteLogMessage(string.Format(Language.Error_ComponentDoesntContainProperty, currentComponentName, "DPSMS_COMPNAME"), LogLevel.Error, 0);
          else if (string.Compare(currentComponentName, oldComponentNameInProps, false) != 0 && !ChangedNamesDictionary.ContainsKey(oldComponentNameInProps))
            ChangedNamesDictionary.Add(oldComponentNameInProps, currentComponentName);
        }
      }
      return ChangedNamesDictionary;
    }
  }
}
