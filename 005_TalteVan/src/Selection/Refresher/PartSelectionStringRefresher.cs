/*
 * Rewrites the stored selection strings of a macro sheet row after components have been renamed,
 * using a dictionary that maps old names to new ones. RefreshSelectionString is the entry point.
 * It picks a strategy from the row's object type. It then passes the name, or the part after its
 * first "@", to RefreshComponentString or RefreshDimensionString, and writes the result back into
 * the row. Matching against the dictionary ignores case throughout, and object types that no case
 * handles pass through unchanged.
 */
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.Selection.Refresher
{
  internal sealed class PartSelectionStringRefresher : SelectionStringRefresherBase
  {
    public PartSelectionStringRefresher() { }

    protected override string RefreshComponentString(string oldSelectionString, Dictionary<string, string> changedNamesDictionary)
    {
      string returnValue;
      // A string with "@" is a component path made of "/"-separated instance segments; a string
      // without one is handled as a file name.
      if (oldSelectionString.Contains("@"))
      {
        var splittedCompStrings = new List<string>();
        var returnList = new List<string>();

        splittedCompStrings.AddRange(oldSelectionString.Split(new[] { "/" }, StringSplitOptions.None));
        for (int ctr = 0; ctr <= splittedCompStrings.Count - 1; ctr++)
        {
          // The cut in each segment comes after its last "@". For "Part1-1@Assem1", atSignPos is
          // 8, so parentName becomes "Part1", newName "-1@" and instNumber "Assem1". Only the text
          // before the dash can therefore match a dictionary key.
          int atSignPos = splittedCompStrings[ctr].LastIndexOf("@", StringComparison.CurrentCultureIgnoreCase) + 1;
          string parentAndNewName = splittedCompStrings[ctr].Substring(0, atSignPos);
          int dashPos = parentAndNewName.LastIndexOf("-", StringComparison.CurrentCultureIgnoreCase);
          // A segment with no dash before its last "@" is left out of the result entirely.
          if (dashPos >= 0)
          {
            string parentName = parentAndNewName.Substring(0, dashPos);
            string instNumber = splittedCompStrings[ctr].Substring(atSignPos);
            string newName = splittedCompStrings[ctr].Substring(dashPos, atSignPos - dashPos);
            // The separator goes before every kept segment except the one at split index 0.
            if (ctr > 0)
              returnList.Add("/");
            returnList.Add(parentName);
            returnList.Add(newName);
            returnList.Add(instNumber);
          }
        }

        foreach (KeyValuePair<string, string> changedComponents in changedNamesDictionary)
        {
          for (int ctr = 0; ctr <= returnList.Count - 1; ctr++)
          {
            // Each whole token is compared with every key. With Part1→Part2, the tokens join back
            // into "Part2-1@Assem1".
            if (string.Compare(returnList[ctr], changedComponents.Key, true) == 0)
              returnList[ctr] = changedComponents.Value;
          }
        }

        returnValue = string.Join("", returnList.ToArray());
      }
      else
      {
        // Only the file name and its extension survive, so any directory part is dropped. The
        // first key that matches the bare name wins.
        string fileName = System.IO.Path.GetFileNameWithoutExtension(oldSelectionString);
        string extension = System.IO.Path.GetExtension(oldSelectionString);
        foreach (KeyValuePair<string, string> changedComponents in changedNamesDictionary)
          if (string.Compare(fileName, changedComponents.Key, true) == 0)
          {
            fileName = changedComponents.Value;
            break;
          }
        returnValue = fileName + extension;
      }
      return returnValue;
    }

    protected override string RefreshDimensionString(string oldSelectionString, Dictionary<string, string> changedNamesDictionary)
    {
      int atSignPos = oldSelectionString.LastIndexOf("@", StringComparison.CurrentCultureIgnoreCase) + 1;
      string returnValue = oldSelectionString.Substring(0, atSignPos);

      string tmpCompAndDimVarName = oldSelectionString.Substring(atSignPos);
      int dotPos = tmpCompAndDimVarName.LastIndexOf(".", StringComparison.CurrentCultureIgnoreCase) + 1;

      string tmpCompVarName = tmpCompAndDimVarName.Substring(0, (dotPos - 1));
      string compVarName = tmpCompVarName;

      foreach (KeyValuePair<string, string> changedComponents in changedNamesDictionary)
      {
        // A name that already equals a new value is kept, so a string that was refreshed once is
        // not mapped again. Otherwise a matching key is replaced by its value.
        if (string.Compare(changedComponents.Value, tmpCompVarName, true) == 0)
        {
          compVarName = changedComponents.Value;
          break;
        }
        else if (string.Compare(changedComponents.Key, tmpCompVarName, true) == 0)
        {
          compVarName = changedComponents.Value;
          break;
        }
      }
      // Replace swaps every occurrence of the old name in the tail, giving "Part2.SLDPRT" for
      // Part1→Part2.
      tmpCompAndDimVarName = tmpCompAndDimVarName.Replace(tmpCompVarName, compVarName);

      returnValue += tmpCompAndDimVarName;

      return returnValue;
    }

    protected override string RefreshSelectionString(MacroSheetDataRow oldMacroSheetDataRow, Dictionary<string, string> changedNamesDictionary)
    {
      string returnValue;
      string tmpObjectName = oldMacroSheetDataRow.ObjectName;
      switch (oldMacroSheetDataRow.ObjectType.ToUpper())
      {
        case "FTRFOLDER":
        case "SWSELBODYFEATURE":
        case "SWSELPROPERTY":
        case "SWSELSKETCH":
          {
            // Feature-like names look like "Sketch1@Part1-1@Assem1". The text after the first "@"
            // is refreshed as a component path and the feature prefix is put back, giving
            // "Sketch1@Part2-1@Assem1".
            int atSignPos = oldMacroSheetDataRow.ObjectName.IndexOf("@", StringComparison.CurrentCultureIgnoreCase) + 1;
            string oldObjectName = oldMacroSheetDataRow.ObjectName.Substring(atSignPos);
            oldMacroSheetDataRow.ObjectName = RefreshComponentString(oldObjectName, changedNamesDictionary);
            // A name without "@" is restored as it was, which discards the file-name refresh done
            // just above.
            if (tmpObjectName.Contains("@"))
              oldMacroSheetDataRow.ObjectName = tmpObjectName.Split(new[] { '@' })[0] + "@" + oldMacroSheetDataRow.ObjectName;
            else
              oldMacroSheetDataRow.ObjectName = tmpObjectName;
            break;
          }
        case "SWSELCOMPONENTS":
        case "SWSELCONFIGURATIONS":
          oldMacroSheetDataRow.ObjectName = RefreshComponentString(oldMacroSheetDataRow.ObjectName, changedNamesDictionary);
          break;
        case "SWSELDIMENSIONS":
        case "SWREADDIMENSIONS":
          oldMacroSheetDataRow.ObjectName = RefreshDimensionString(oldMacroSheetDataRow.ObjectName, changedNamesDictionary);
          break;
      }
      // The row is changed in place. Both branches return the same text as the row's new
      // ObjectName.
      if(Operators.CompareString(tmpObjectName, oldMacroSheetDataRow.ObjectName, false) == 0)
          returnValue = tmpObjectName;
      else
          returnValue = oldMacroSheetDataRow.ObjectName;
      
      return returnValue;
    }
  }
}
