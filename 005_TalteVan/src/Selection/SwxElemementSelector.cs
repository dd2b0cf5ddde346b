/*
 * Selects the SolidWorks element that a macro sheet row refers to in the active document and
 * reports whether anything was selected. It calls SelectByID2 with a selection type chosen from
 * the row's object type. Assembly dimensions need their component name completed with an instance
 * number, so helpers parse the dimension string and look up a matching component. Another helper
 * resolves '*n' position references to the n-th component under a tree node. One shared instance
 * is created on first use by GetInstance.
 */
using System.IO;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System.Linq;
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.InteropServices;

namespace TalteVan.Selection
{
 public sealed class SwxElemementSelector
 {
  static SwxElemementSelector _instance;

  private SwxElemementSelector()
  {

  }

  public static SwxElemementSelector GetInstance()
  {
   if (_instance == null)
   {
    _instance = new SwxElemementSelector();
   }
   return _instance;
  }

  public bool SelectInSwx(MacroSheetDataRow dataRow)
  {
   ModelDoc2 swxDocumentModel = MacroSheetMain.GetInstance().GetActiveModelDoc();
   ModelDocExtension swxDocumentModelExtension = swxDocumentModel.Extension;
   string elementName = "";
   string featureName = "";
   string componentName = "";
   // The active file's name without extension becomes the last level of rebuilt dimension
   // selection strings.
   string prefixForSelection = Path.GetFileNameWithoutExtension(swxDocumentModel.GetPathName());

   bool foundMatchingElement = false;
   // If either field is empty, or the type is not listed below, the method returns false without
   // selecting.
   if (!string.IsNullOrEmpty(dataRow.ObjectName) & !string.IsNullOrEmpty(dataRow.ObjectType))
   {   //Steps for selection
       //Select component from MacroSheet search string
       //Identify type of element searched for
       //Populate element type
       //Choose selection method based on element type.
    switch (dataRow.ObjectType.ToUpper())
    {
     case "SWSELDIMENSIONS":
     case "SWREADDIMENSIONS":
      if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocASSEMBLY)
      {
       GetInstanceToHighlight(ref elementName,ref featureName,ref componentName,dataRow.ObjectName);
       string componentSelectionString = "";
       string matchingComponentName = SwxElemementSelector.GetMatchingComponentNameWithInstanceNumber(swxDocumentModel, componentName, ref componentSelectionString);
       string extendedComponentSelectionString = $"{elementName}@{featureName}@{matchingComponentName}@{prefixForSelection}";
       foundMatchingElement = swxDocumentModelExtension.SelectByID2(extendedComponentSelectionString, "DIMENSION", 0d, 0d, 0d, false, 0, null,0);

       //Try to look at the component that is the highest in hierarchy - first component instance in FM
       if (!foundMatchingElement)
       {
        extendedComponentSelectionString = $"{elementName}@{featureName}@{matchingComponentName}-1@{prefixForSelection}";
        foundMatchingElement = swxDocumentModelExtension.SelectByID2(extendedComponentSelectionString, "DIMENSION", 0d, 0d, 0d, false, 0, null, 0);
       }
       // The last fallback uses the stored name exactly as written.
       if (!foundMatchingElement)
       {
        foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "DIMENSION", 0d, 0d, 0d, false, 0, null, 0);
       }
      }
      else if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocPART)
      {
       foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "DIMENSION", 0d, 0d, 0d, false, 0, null, 0);
      }
      break;

     case "SWSELCOMPONENTS":
     case "SWSELCONFIGURATIONS":
     case "SWHIDECOMPONENT":
      foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "COMPONENT", 0d, 0d, 0d, false, 0, null, 0);
      break;

     case "SWSELPROPERTY":
     case "SWREPLACE":
      // These two types select by the row's ComponentSelectionString instead of its object name.
      foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ComponentSelectionString, "COMPONENT", 0d, 0d, 0d, false, 0, null, 0);
      break;


     case "SWSELBODYFEATURE":
     case "SWSELBODYFEATURES":
      foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "BODYFEATURE", 0d, 0d, 0d, false, 0, null, 0);
      break;

     case "FTRFOLDER":
     case "SWSELFTRFOLDER":
      foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "FTRFOLDER", 0d, 0d, 0d, false, 0, null, 0);
      break;
     case "SWSELSKETCH":
     case "SWSELSKETCHES":
      foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "SKETCH", 0d, 0d, 0d, false, 0, null, 0);
      break;

     case "SWSELCOMPPATTERN":
      foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "COMPPATTERN", 0d, 0d, 0d, false, 0, null, 0);
      break;

     case "SWSELMATES":
      foundMatchingElement = swxDocumentModelExtension.SelectByID2(dataRow.ObjectName, "MATE", 0d, 0d, 0d, false, 0, null, 0);
      break;
    }
   }
   return foundMatchingElement;
  }

  /// <summary>
  /// With a '.', the text before the first '.' is split at '@' into element (first), feature
  /// (second to last) and component (last), which needs at least one '@' there. With only '@',
  /// element and component are set and featureName keeps the caller's value. Otherwise nothing is
  /// set.
  /// </summary>
  internal static void GetInstanceToHighlight(ref string elementName, ref string featureName, ref string componentName, string selectionString)
  {
   if (selectionString.Contains("."))
   {
    string[] parts = selectionString.Split('.')[0].Split('@');
    elementName = parts[0];
    featureName = parts[parts.Length-2];
    componentName = parts[parts.Length-1];
   }
   else if (selectionString.Contains("@"))
   {
    string[] parts = selectionString.Split('@');
    elementName = parts[0];
    componentName = parts[parts.Length - 1];
   }
  }

  /// <summary>
  /// Returns Name2 of the first component, from all levels since GetComponents gets false, whose
  /// Name contains componentName as a case-sensitive substring, and passes its SelectByID string
  /// out through the ref parameter. No match gives an empty name and leaves the ref unchanged. The
  /// document must be an assembly.
  /// </summary>
  internal static string GetMatchingComponentNameWithInstanceNumber(ModelDoc2 activeModelDoc, string componentName,[Optional, DefaultParameterValue("")] ref string componentSelectionString)
  {
   AssemblyDoc activeAssemblyDoc = activeModelDoc as AssemblyDoc;
   object[] components = (object[])activeAssemblyDoc.GetComponents(false);
   string matchingComponentName = "";
   foreach (Component2 component in components)
   {
    if (component.Name.Contains(componentName))
    {
     matchingComponentName = component.Name2;
     componentSelectionString = component.GetSelectByIDString();
     break;
    }

   }
   return matchingComponentName;
  }
  /// <summary>
  /// Only names starting with '*' are resolved; others come back unchanged. Component items among
  /// the direct children of rootNode, or of the FeatureManager root when it is null, are listed in
  /// tree order. The number after '*' is a 1-based position: *2@Assem1 becomes Plate-1@Assem1 when
  /// Plate-1 is the second component. It must lie between 1 and the count of listed components.
  /// </summary>
  internal static string GetMatchingComponentNameWithInstanceNumberFromPositionSelString(ModelDoc2 activeModelDoc, string componentName, TreeControlItem rootNode)
  {
   if (componentName.StartsWith("*"))
   {
    List<string> components = new List<string>();
    if (rootNode==null)
     rootNode = activeModelDoc.FeatureManager.GetFeatureTreeRootItem();
    for (TreeControlItem node = rootNode.GetFirstChild(); node != null;node=node.GetNext())
    {
     if (node.ObjectType == (int)swTreeControlItemType_e.swFeatureManagerItem_Component)
     {
      Component2 component = (Component2)node.Object;
      components.Add(component.Name2);
     }
    }
    string componentNamePrefix = componentName.Split('@')[0];
    // The number is parsed as a double in the current culture and rounded to the nearest integer,
    // with halves going to even.
    int componentOrder = Convert.ToInt32(Math.Round(Convert.ToDouble(componentNamePrefix.Replace("*",string.Empty))));
    return componentName.Replace(componentNamePrefix, components[componentOrder-1]);
   }
   return componentName;
  }

 }
}
