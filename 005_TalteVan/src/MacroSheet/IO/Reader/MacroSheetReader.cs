/*
 * Reads rows of the variables sheet into MacroSheetDataRow objects. ReadExcelDataRows finds the
 * end of the used rows, then calls ReadExcelDataRow for each row from 2 up to it and keeps only
 * Complete ones. Each single read picks a part or assembly selection string builder from the
 * active document type, copies columns A to E under the workbook set lock, classifies the row, and
 * asks the builder for a selection string only for complete rows.
 */
using TalteVan.SwxCommon.ComponentSelectionStrings;
using Microsoft.VisualBasic.CompilerServices;

namespace TalteVan.MacroSheet.IO.Reader
{
    public class MacroSheetReader : IMacroSheetReader
    {
        private readonly SpreadsheetGear.IWorkbook _activeWorkbook;
        /// <summary>
        /// Feature tree root of the assembly, fetched on the first assembly row read and reused for
        /// every later row read through this instance.
        /// </summary>
        private SolidWorks.Interop.sldworks.TreeControlItem _rootNode;

        public MacroSheetReader(SpreadsheetGear.IWorkbook adminWorkbook)
        {
            _activeWorkbook = adminWorkbook;
        }

        public MacroSheetDataRow ReadExcelDataRow(ushort rowNumber)
        {
            IComponentSelectionString componentSelectionString;

            // Uses the document type cached by the last GetActiveModelDoc call; nothing here
            // refreshes it.
            if (MacroSheetMain.GetInstance().ActiveDocumentType
                == SolidWorks.Interop.swconst.swDocumentTypes_e.swDocASSEMBLY)
            {
                if (_rootNode == null)
                {
                    _rootNode =
                        MacroSheetMain.GetInstance()
                            .GetActiveModelDoc()
                            .FeatureManager.GetFeatureTreeRootItem();
                }

                componentSelectionString = new AssemblyComponentSelectionString(_rootNode);
            }
            else
            {
                componentSelectionString = new PartComponentSelectionString();
            }
            
            _activeWorkbook.WorkbookSet.GetLock();

            var data = new MacroSheetDataRow();
            var variablesSheet = _activeWorkbook.Worksheets[1];
            data.RowNumber = rowNumber;
            data.ObjectName = Conversions.ToString(variablesSheet.Range["A" + rowNumber].Value);
            data.ObjectType = Conversions.ToString(variablesSheet.Range["B" + rowNumber].Value);
            data.ObjectValue = Conversions.ToString(variablesSheet.Range["C" + rowNumber].Value);
            data.ObjectReadOnlyValue = Conversions.ToString(variablesSheet.Range["D" + rowNumber].Value);
            data.ObjectValueType = Conversions.ToString(variablesSheet.Range["E" + rowNumber].Value);

            try
            {
                // A row with a type but no name matches none of the branches and keeps the default
                // Empty, so it is dropped like a blank row.
                if (string.IsNullOrEmpty(data.ObjectName) & string.IsNullOrEmpty(data.ObjectType))
                {
                    data.DataRowType = MacroSheetDataRow.ExcelDataRowType.Empty;
                }
                else if (!string.IsNullOrEmpty(data.ObjectName) & string.IsNullOrEmpty(data.ObjectType))
                {
                    data.DataRowType = MacroSheetDataRow.ExcelDataRowType.Header;
                }
                else if (!string.IsNullOrEmpty(data.ObjectName) & !string.IsNullOrEmpty(data.ObjectType))
                {
                    data.DataRowType = MacroSheetDataRow.ExcelDataRowType.Complete;
                    // Runs after DataRowType and all five cell texts are set, because the builder
                    // receives the whole filled row, and still inside the lock.
                    data.ComponentSelectionString = componentSelectionString.GetComponentSelectionStringFromDataRow(data);
                }
            }
            finally
            {
                _activeWorkbook.WorkbookSet.ReleaseLock();
            }
            
            return data;
        }

        public System.Collections.Generic.List<MacroSheetDataRow> ReadExcelDataRows()
        {
            var dataRows = new System.Collections.Generic.List<MacroSheetDataRow>();

            // The lock is held only for the end scan; each ReadExcelDataRow call takes it again on
            // its own.
            _activeWorkbook.WorkbookSet.GetLock();
            var emptyRow = MacroSheetHandlingBasics.GetEmptyRowFromVariablesSheet(
                _activeWorkbook.Worksheets[1]);
            _activeWorkbook.WorkbookSet.ReleaseLock();
            
            // The bound is inclusive, so the first empty row itself is read too and then discarded
            // as Empty.
            for (ushort i = 2; i <= emptyRow; i++)
            {
                var data = ReadExcelDataRow(i);

                if (data.DataRowType == MacroSheetDataRow.ExcelDataRowType.Complete)
                {
                    dataRows.Add(data);
                }
            }

            return dataRows;
        }
    }
}
