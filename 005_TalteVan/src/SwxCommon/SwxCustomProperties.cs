/*
 * Moves values between a SpreadsheetGear workbook and the custom properties of the active
 * SolidWorks document, and stores component names for rename detection. Input cells are listed
 * from row 2 of column A on worksheet index 4. Each listed name addresses a range on worksheet 0,
 * whose value is kept as a "DPSMS_VAL_" property. WriteInputCellPropertiesToSwx and
 * WriteParameterTableValuesToModelDoc copy over that list in opposite directions.
 * WriteComponentNamesInSwxProperties stores "DPSMS_COMPNAME" on the root and on each loaded,
 * non-ignored child, which are the values ChangedComponentsGetter later compares against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using TalteVan.My.Resources.Languages;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using NLog;
using SpreadsheetGear;

namespace TalteVan.SwxCommon
{
	internal sealed class SwxCustomProperties
	{
    /// <summary>
    /// Integers read from cells B2 and C2 of worksheet index 4 by
    /// WriteParameterTableValuesToModelDoc. They default to 900 and 600 when those cells fail to
    /// convert.
    /// </summary>
    private static int _x;
    private static int _y;

    internal static int X
    {
      get
      {
        return _x;
      }

      private set
      {
        _x = value;
      }
    }

    internal static int Y
    {
      get
      {
        return _y;
      }

      private set
      {
        _y = value;
      }
    }

    private SwxCustomProperties()
		{
		}

    internal static void WriteParameterTableValuesToModelDoc(IWorkbook theWorkbook)
		{
			int index = 2;
			string propertyValue = "";
			// The workbook set stays locked for the loop and for the X/Y reads. The lock is
			// released in the finally below.
			theWorkbook.WorkbookSet.GetLock();
			// Walks column A from row 2 and stops at the first cell equal to an empty string. Each
			// value serves both as the property suffix and as the range name on worksheet 0.
			while (Conversions.ToBoolean(Operators.NotObject(Operators.CompareObjectEqual(theWorkbook.Worksheets[4].Cells["A" + Conversions.ToString(index)].Value, "", false))))
			{
				string text = Conversions.ToString(theWorkbook.Worksheets[4].Range["A" + Conversions.ToString(index)].Value);
				var propertyName = "DPSMS_VAL_" + text;
				string rawValue;
				// The cell receives the resolved value from the second out parameter, not the raw
				// expression.
				MacroSheetMain.GetInstance().GetActiveCustomPropMan().Get4(propertyName, false, out rawValue, out propertyValue);
				theWorkbook.Worksheets[0].Range[text].Value = propertyValue;
				checked
				{
					++index;
				}
			}
			try
			{
				// Convert.ToInt32 turns an empty (null) cell into 0 instead of taking the
				// defaults. Only values that fail to cast or parse fall back to 900/600.
				X = Convert.ToInt32(RuntimeHelpers.GetObjectValue(theWorkbook.Worksheets[4].Cells["B2"].Value));
				Y = Convert.ToInt32(RuntimeHelpers.GetObjectValue(theWorkbook.Worksheets[4].Cells["C2"].Value));
			}
			catch (InvalidCastException exception)
			{
				ProjectData.SetProjectError(exception);
				X = 900;
				Y = 600;
				ProjectData.ClearProjectError();
			}
			catch (FormatException exception2)
			{
				ProjectData.SetProjectError(exception2);
				X = 900;
				Y = 600;
				ProjectData.ClearProjectError();
			}
			finally
			{
				theWorkbook.WorkbookSet.ReleaseLock();
			}
		}

    internal static bool IsSolrotiaMsCompnameAndRootCompSame()
		{
			bool result = false;
			var macroSheetComponentName = GetMacroSheetProperty("DPSMS_COMPNAME");
			ModelDoc2 doc = MacroSheetMain.GetInstance().GetActiveModelDoc();
			// doc is tested before rootComponent is used, so having no active document gives
			// false. The name comparison ignores case.
			Component2 rootComponent = doc == null ? null : doc.ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);
			if (doc != null && string.Compare(macroSheetComponentName, rootComponent.Name2, true) == 0)
        result = true;
			return result;
		}

    internal static string GetMacroSheetProperty(string propertyName)
		{
      string result = "";
      CustomPropertyManager customPropertyManager = MacroSheetMain.GetInstance().GetActiveCustomPropMan();
      // Having no property manager yields an empty string instead of a lookup.
      if (customPropertyManager == null)
      {
        return result;
      }
      string rawValue;
      customPropertyManager.Get4(propertyName, false, out rawValue, out result);
      return result;
		}

    internal static string GetPropertyValueFromModel(ModelDoc2 swModel, string propertyName)
		{
      string propertyValue = default(string);
			// The empty configuration name selects the document-level custom properties rather
			// than those of a configuration.
			CustomPropertyManager customPropertyManager = swModel.Extension.CustomPropertyManager[""];
      string rawValue = default(string);
			customPropertyManager.Get4(propertyName, false, out rawValue, out propertyValue);
      return propertyValue;
		}

    internal static void WriteProperty(ModelDoc2 swModel, string propName, string propValue)
		{
			// Any Add2 result other than 1 falls back to Set, so a property that already exists
			// gets its value overwritten.
			if (swModel.Extension.CustomPropertyManager[""].Add2(propName, (int) swCustomInfoType_e.swCustomInfoText, propValue) != 1)
				swModel.Extension.CustomPropertyManager[""].Set(propName, propValue);
		}

    internal static void WriteInputCellPropertiesToSwx(IWorkbook aWorkbook)
		{
			// All old "DPSMS_VAL_" properties are removed first, so names that are no longer
			// listed in the workbook don't linger on the model.
			DeleteInputCellPropertiesFromSwx();
			int index = 2;
			var wbSet = aWorkbook.WorkbookSet;
			wbSet.GetLock();
			while (Conversions.ToBoolean(Operators.NotObject(Operators.CompareObjectEqual(aWorkbook.Worksheets[4].Range["A" + Conversions.ToString(index)].Value, "", false))))
			{
				string text = Conversions.ToString(aWorkbook.Worksheets[4].Range["A" + Conversions.ToString(index)].Value);
				// Each listed range on worksheet 0 is stored as text. The lock is released only
				// after the loop.
				string newValString = Conversions.ToString(aWorkbook.Worksheets[0].Range[text].Value);
				string newPropName = "DPSMS_VAL_" + text;
				SwxCustomProperties.WriteProperty(MacroSheetMain.GetInstance().GetActiveModelDoc(), newPropName, newValString);
				checked
				{
					++index;
				}
			}
			wbSet.ReleaseLock();
		}

		private static void DeleteInputCellPropertiesFromSwx()
		{
			object oNames = null;
			CustomPropertyManager customPropMan = MacroSheetMain.GetInstance().GetActiveCustomPropMan();
			object oTypes = null;
			object oValues = null;
			// All names are fetched in one GetAll call before any deletion. The prefix test
			// upper-cases the first 10 characters, so a name like "dpsms_val_x" is removed as
			// well.
			customPropMan.GetAll(ref oNames, ref oTypes, ref oValues);
			if (oNames == null)
				return;
			IEnumerator enumerator = default(IEnumerator);
			try
			{
				enumerator = ((IEnumerable)oNames).GetEnumerator();
				while (enumerator.MoveNext())
				{
					string name = Conversions.ToString(enumerator.Current);
					if (Operators.CompareString(Strings.Left(name, 10).ToUpper(), "DPSMS_VAL_", false) == 0)
						MacroSheetMain.GetInstance().GetActiveCustomPropMan().Delete(name);
				}
			}
			finally
			{
				if (enumerator is IDisposable)
					(enumerator as IDisposable).Dispose();
			}
		}

    internal static void WriteComponentNamesInSwxProperties()
    {
      // The root stores its component Name2, while children store their file name without
      // extension. These are the forms ChangedComponentsGetter compares each one against.
      Component2 rootComponent = MacroSheetMain.GetInstance().GetActiveModelDoc().ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);
      SwxCustomProperties.WriteProperty((ModelDoc2) rootComponent.GetModelDoc2(), "DPSMS_COMPNAME", rootComponent.Name2);
      SwxCustomProperties.WriteChildComponents(rootComponent);
    }

    private static void WriteChildComponents(Component2 rootComponent)
    {
      // Recursion descends only into components that were written, so an ignored or suppressed
      // component also hides its whole subtree.
      object children = RuntimeHelpers.GetObjectValue(rootComponent.GetChildren());
      if (children == null)
        return;
      int upperBound = Information.UBound((Array) children, 1);
      for (int index = 0; index <= upperBound; index++)
      {
        Component2 componentObject = (Component2) NewLateBinding.LateIndexGet(children, new object[1]{ index }, null);
        string paramName = Language.NameNotAvailable;
        if (componentObject != null)
          paramName = componentObject.Name2;
        if (!PathIsOnIgnoreList(Path.GetDirectoryName(componentObject.GetPathName())))
        {
          if (componentObject.IsSuppressed())
            MacroSheetLog.WriteLogMessage(string.Format(Language.Warning_ComponentIsSuppressedAndWillBeSkipped, paramName), LogLevel.Warn, 0);
          else
          {
            ModelDoc2 modelDoc = (ModelDoc2)componentObject.GetModelDoc2();
            if (modelDoc == null)
            {
              MacroSheetLog.WriteLogMessage(string.Format(Language.Warning_ComponentIsSuppressedOrControlledBySwxTable, paramName), LogLevel.Warn, 0);
              // Only this component is skipped; its siblings are still written.
              continue;
            }
            string WriteableString = Path.GetFileNameWithoutExtension(modelDoc.GetPathName());
            SwxCustomProperties.WriteProperty(modelDoc, "DPSMS_COMPNAME", WriteableString);
            SwxCustomProperties.WriteChildComponents(componentObject);
          }
        }
      }
    }

    internal static bool PathIsOnIgnoreList(string path)
    {
      string ignoreDirs = MacroSheetMain.GetInstance().Settings.GlobalSettings.IgnoreDirectorys;
      bool result = false;
      if (string.IsNullOrEmpty(ignoreDirs)) return false;
      // IgnoreDirectorys holds one directory per line, and blank entries are skipped.
      List<string> dirList = ignoreDirs.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries).ToList();
      foreach (string directory in dirList)
      {
        if (string.IsNullOrEmpty(directory) || string.IsNullOrWhiteSpace(directory)) continue;
        string fullPath;
        // Both sides are lower-cased and given a trailing backslash before a substring test. With
        // C:\Lib listed, "C:\Lib\Std" matches but "C:\Library" doesn't, and the listed directory
        // may appear anywhere inside the path.
        if (path.EndsWith("\\", StringComparison.InvariantCultureIgnoreCase)) 
          fullPath = path.ToLower();
        else
          fullPath = (path + "\\").ToLower();

        string fullDirectory;
        if (directory.EndsWith("\\", StringComparison.InvariantCultureIgnoreCase))
          fullDirectory = directory.ToLower();
        else
          fullDirectory = (directory + "\\").ToLower();

        if (fullPath.Contains(fullDirectory))
        {
          result = true;
          break;
        }
      }
      return result;
    }
  }
}
