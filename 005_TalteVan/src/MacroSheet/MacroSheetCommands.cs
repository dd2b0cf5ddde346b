/*
 * Runs a command row from the sheet against the active document, matching the row's name
 * case-insensitively by upper-casing it first.
 */
using TalteVan.MacroSheet.IO;
using NLog;
using Microsoft.VisualBasic;

namespace TalteVan.MacroSheet
{
    internal sealed class MacroSheetCommands
    {
        private MacroSheetCommands()
        { }

        internal static void ExecuteSwxCommand(MacroSheetDataRow data)
        {
            var commandUpper = data.ObjectName.ToUpper();

            switch (commandUpper)
            {
                case "REBUILD":
                    var modelDoc = MacroSheetMain.GetInstance().GetActiveModelDoc();
                    modelDoc.ForceRebuild3(false);                   
                    break;
                default:
                    // An unknown command name is not an error: a warning carrying the row number
                    // is logged and execution goes on.
                    MacroSheetLog.WriteLogMessage(My.Resources.Languages.Language.Warning_SwCommandUnknown, LogLevel.Warn, data.RowNumber);
                    break;
            }
        }
    }
}
