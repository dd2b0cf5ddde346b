/*
 * Rewrites macro sheet object names so they use new component names from a dictionary of old to
 * new names, matched ignoring case. RefreshSelectionString chooses a rule from the row's object
 * type. Component paths are split into name, instance and owner tokens and renamed token by token.
 * Plain file names get their base name swapped, and dimension names get the text before their last
 * dot swapped. The result is written back into the row and also returned.
 */
using TalteVan.MacroSheet.IO;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;


namespace TalteVan.Selection.Refresher
{
 sealed class AssemblySelectionStringRefresher : SelectionStringRefresherBase
 {
  /// <summary>
  /// Strings containing '@' are treated as '/'-separated levels, strings passing FilenameIsOK as
  /// file names, and anything else is returned unchanged.
  /// </summary>
  protected override string RefreshComponentString(string oldSelectionString, Dictionary<string, string> changedNamesDictionary)
  {
   if (oldSelectionString.Contains("@"))
   {
    List<string> componentSelectionStringParts = new List<string>();
    List<string> newSelectionString = new List<string>();

    componentSelectionStringParts.AddRange(oldSelectionString.Split('/'));

    for (int partIndex = 0; partIndex <= componentSelectionStringParts.Count - 1; partIndex++)
    {

     // This is the index just past the last '@'. For Bracket-2@Assem1 it is 10, giving
     // instanceName Bracket-2@ and partNr Assem1.
     int instanceNr = componentSelectionStringParts[partIndex].LastIndexOf("@", StringComparison.CurrentCultureIgnoreCase) + 1;

     string instanceName = componentSelectionStringParts[partIndex].Substring(0, instanceNr);

     int idx = instanceName.LastIndexOf("-", StringComparison.CurrentCultureIgnoreCase);
     // A level starting with '*' is kept whole as componentName with an empty instance token. Any
     // other level without a '-' before its '@' is left out of the result.
     if (instanceName.StartsWith("*"))
      idx = instanceName.Length;
     else if (idx < 0)
      continue; //this level is not from matching component

     string componentName = instanceName.Substring(0, idx);
     string partNr = componentSelectionStringParts[partIndex].Substring(instanceNr);
     string instanceNrStr = componentSelectionStringParts[partIndex].Substring(idx, instanceNr - idx);
     if (partIndex > 0) newSelectionString.Add("/");
     newSelectionString.Add(componentName);
     newSelectionString.Add(instanceNrStr);
     newSelectionString.Add(partNr);
    }
    // Each token equal to a key, ignoring case, is replaced. With Bracket mapped to Holder, the
    // tokens Bracket, -2@, Assem1, /, Plate, -1@, Bracket join to Holder-2@Assem1/Plate-1@Holder.
    foreach (KeyValuePair<string, string> kvPair in changedNamesDictionary)
    {
     for (int i = 0; i <= newSelectionString.Count - 1; i++)
     {
      if (string.Compare(newSelectionString[i], kvPair.Key, true) == 0)
      {
       newSelectionString[i] = kvPair.Value;
      }
     }
    }
    return string.Join("", newSelectionString.ToArray());
   }
   else if (FilenameIsOK(oldSelectionString))
   {
    string oldComponentName = Path.GetFileNameWithoutExtension(oldSelectionString);
    string extension = Path.GetExtension(oldSelectionString);
    foreach (KeyValuePair<string, string> kvPair in changedNamesDictionary)
    {
     if (string.Compare(oldComponentName, kvPair.Key, true) == 0)
     {
      oldComponentName = kvPair.Value;
      break;
     }

    }
    return oldComponentName + extension;
   }
   else
   {
    return oldSelectionString;
   }
  }

  /// <summary>
  /// Any exception from the path helpers makes the check return false.
  /// </summary>
  public static bool FilenameIsOK(string fileName)
  {
   try
   {
    return !Path.GetFileName(fileName).Intersect(Path.GetInvalidFileNameChars()).Any() && !(Path.GetDirectoryName(fileName).Intersect(Path.GetInvalidPathChars()).Any());
   }
   catch (Exception)
   {
    return false;
   }
  }

  protected override string RefreshDimensionString(string oldSelectionString, Dictionary<string, string> changedNamesDictionary)
  {

   int instanceNr = oldSelectionString.LastIndexOf("@", StringComparison.CurrentCultureIgnoreCase) + 1;
   string instanceName = oldSelectionString.Substring(0, instanceNr);
   string dimensionName = oldSelectionString.Substring(instanceNr);
   int dimensionOnFeatureNrIdx = dimensionName.LastIndexOf(".", StringComparison.CurrentCultureIgnoreCase) + 1;

   if (dimensionOnFeatureNrIdx > 0)
   {
    string componentDimensionName = dimensionName.Substring(0, dimensionOnFeatureNrIdx-1);
    string correctedComponentDimensionName = componentDimensionName;
    foreach (KeyValuePair<string, string> kvPair in changedNamesDictionary)
    {
     // Reaching a pair whose new name already equals the name ends the search with that name, so
     // an updated string is not treated as an old one.
     if(string.Compare(kvPair.Value,componentDimensionName,true)==0){
      correctedComponentDimensionName = kvPair.Value;
      break;
     }

     if (string.Compare(kvPair.Key, componentDimensionName, true) == 0)
     {
      correctedComponentDimensionName = kvPair.Value;
      break;
     }
    }
    dimensionName = dimensionName.Replace(componentDimensionName, correctedComponentDimensionName);
   }

   return instanceName + dimensionName;
  }

  protected override string RefreshSelectionString(MacroSheetDataRow oldMacroSheetDataRow, Dictionary<string, string> changedNamesDictionary)
  {
   string oldObjectName = oldMacroSheetDataRow.ObjectName;
   switch (oldMacroSheetDataRow.ObjectType.ToUpper())
   {
   case "SWSELPROPERTY":
   case "FTRFOLDER":
   case "SWLIBPOSFOLDER":
   case "SWSELFTRFOLDER":  
   case "SWSELBODYFEATURE":
   case "SWSELBODYFEATURES":
    // The name is split at the first '@': the element prefix, such as Sketch1@, is kept and only
    // the component path after it is refreshed. With no '@', the whole name is refreshed.
    int instanceNr = oldMacroSheetDataRow.ObjectName.IndexOf("@", StringComparison.CurrentCultureIgnoreCase) + 1;
    string instanceName = oldMacroSheetDataRow.ObjectName.Substring(0, instanceNr);
    string partName = oldMacroSheetDataRow.ObjectName.Substring(instanceNr);
    oldMacroSheetDataRow.ObjectName = RefreshComponentString(partName, changedNamesDictionary);
    oldMacroSheetDataRow.ObjectName = instanceName + oldMacroSheetDataRow.ObjectName;
    break;

   case "SWSELSKETCH":
   case "SWSELSKETCHES":
    instanceNr = oldMacroSheetDataRow.ObjectName.IndexOf("@", StringComparison.CurrentCultureIgnoreCase) + 1;
    instanceName = oldMacroSheetDataRow.ObjectName.Substring(0, instanceNr);
    partName = oldMacroSheetDataRow.ObjectName.Substring(instanceNr);
    oldMacroSheetDataRow.ObjectName = RefreshComponentString(partName, changedNamesDictionary);
    oldMacroSheetDataRow.ObjectName = instanceName + oldMacroSheetDataRow.ObjectName;
    break;

    //go directly to component
   case "SWSELCOMPONENTS":
   case "SWSELCONFIGURATIONS":
   case "SWHIDECOMPONENT":
   case "SWREPLACE":
    oldMacroSheetDataRow.ObjectName = RefreshComponentString(oldMacroSheetDataRow.ObjectName, changedNamesDictionary);
    break;

   case "SWSELDIMENSIONS":
   case "SWREADDIMENSIONS":
    oldMacroSheetDataRow.ObjectName = RefreshDimensionString(oldMacroSheetDataRow.ObjectName, changedNamesDictionary);
    break;
   default:
    break;

   }
   // Either branch yields text equal to the updated ObjectName; the comparison only picks which
   // string instance is returned.
   return (string.Compare(oldObjectName,oldMacroSheetDataRow.ObjectName,false)==0)?oldObjectName:oldMacroSheetDataRow.ObjectName;
  }
 }
}
