/*
 * Supplies the component selection string for a part document: the active model's file name with
 * its extension, the same for every row whatever it holds.
 */
using System.IO;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using SolidWorks.Interop.sldworks;

namespace TalteVan.SwxCommon.ComponentSelectionStrings
{
  public class PartComponentSelectionString : IComponentSelectionString
  {
    public PartComponentSelectionString()
    {
    }

    public string GetComponentSelectionStringFromDataRow(MacroSheetDataRow data)
    {
      return Path.GetFileName(MacroSheetMain.GetInstance().GetActiveModelDoc().GetPathName());
    }
  }
}
