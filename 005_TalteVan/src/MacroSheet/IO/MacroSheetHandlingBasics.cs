/*
 * Finds where the used part of the variables sheet ends by scanning columns A and B downward and
 * treating three consecutive empty rows as the end; the result is also kept in a static field that
 * EmptyRowNumber exposes.
 */
using Microsoft.VisualBasic.CompilerServices;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

namespace TalteVan.MacroSheet.IO
{
    internal sealed class MacroSheetHandlingBasics
    {
        private static int _emptyRowNumber = 0;

        internal static int EmptyRowNumber { get { return _emptyRowNumber; } }

        private MacroSheetHandlingBasics()
        { }

        internal static int GetEmptyRowFromVariablesSheet(IWorksheet variablesTable)
        {
            var i = 2;
            var emptyRowCounter = 3;
            
            while (emptyRowCounter != 0)
            {
                var idColumnValueAsString =
                        Conversions.ToString(variablesTable.Range["A" + i].Value);
                var functionsColumnValueAsString =
                        Conversions.ToString(variablesTable.Range["B" + i].Value);

                if (string.IsNullOrEmpty(idColumnValueAsString) &
                    string.IsNullOrEmpty(functionsColumnValueAsString)) 
                {
                    emptyRowCounter--;
                }
                else
                {
                    emptyRowCounter = 3;
                }
                
                i++;
            }

            // The loop stops with i one past the third empty row, so i - 3 is the first of them:
            // data in rows 2 and 3 gives i = 7 and returns 4, and an empty sheet returns 2. Gaps
            // shorter than three rows are passed over.
            _emptyRowNumber = (i - 3);
            
            return _emptyRowNumber;
        }
    }
}
