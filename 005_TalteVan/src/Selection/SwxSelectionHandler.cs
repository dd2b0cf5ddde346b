using System;
using System.Collections.Generic;
using TalteVan.Configuration;
using TalteVan.Forms.DialogEnums;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using TalteVan.MacroSheet.IO.Reader;
using TalteVan.MacroSheet.IO.Writer;
using TalteVan.My.Resources.Languages;
using TalteVan.SwxObjectDataGetters;
using TalteVan.SwxObjectDataSetters;
using Microsoft.VisualBasic;
using NLog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SpreadsheetGear;

namespace TalteVan.Selection
{
    /// <summary>
    /// Applies spreadsheet rows from the admin workbook to the active model, and turns the current
    /// model selection into a new sheet row.
    /// </summary>
    public class SwxSelectionHandler
    {
        #region "Classes"

        public class ProgressEventArgs : EventArgs
        {
            public object Tag;
            public readonly int ProgressPercentage;

            public ProgressEventArgs(int progressPercentage, object tag)
            {
                ProgressPercentage = progressPercentage;
                Tag = tag;
            }
        }

        #endregion

        #region "Delegates"

        public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

        #endregion

        #region "Fields"

        private readonly IMacroSheetWriter _macroSheetWriter;
        private readonly IMacroSheetReader _macroSheetReader;
        /// <summary>
        /// Trial limit. It is applied to list indexes, not to sheet row numbers, so only indexes 0
        /// to 9 can ever be processed.
        /// </summary>
        public const int TestLicenseMaxRowCount = 10;

        #endregion

        #region "Events"

        public event ProgressEventHandler Progress;

        #endregion

        /// <summary>
        /// The reader and the writer work on the same workbook, so rows written by the writer are
        /// seen by later reads.
        /// </summary>
        public SwxSelectionHandler(IWorkbook adminWorkbook)
        {
            _macroSheetWriter = new MacroSheetWriter(adminWorkbook);
            _macroSheetReader = new MacroSheetReader(adminWorkbook);
        }

        /// <summary>
        /// Only the first selected object is captured. The getter is chosen by document type:
        /// assemblies get the assembly getter, and every other document type gets the part getter.
        /// </summary>
        internal void GetSelectedObject()
        {
            ISwxObjectDataGetter swxObjectDataGetter;

            if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocASSEMBLY)
                swxObjectDataGetter = new SwxAssemblyObjectDataGetter();
            else
                swxObjectDataGetter = new SwxPartObjectDataGetter();

            var selInfos = SelectionInfo.GetSelectionInfos(MacroSheetMain.GetInstance().GetActiveModelDoc(), SelectionInfo.GetPropertyFlag.SelectType | SelectionInfo.GetPropertyFlag.Object);

            if (selInfos.Count == 0)
            {
                MacroSheetLog.WriteLogMessage(Language.Info_SelectionNotSupported, LogLevel.Info);

                return;
            }

            MacroSheetDataRow dataRow;
            // Any further selections are ignored.
            var selOpt = selInfos[0].TypeOfSelectedObject;
            switch (selOpt)
            {
                case swSelectType_e.swSelSKETCHES:
                    dataRow = swxObjectDataGetter.GetSketchData(selInfos[0].SelectedObject);
                    break;
                case swSelectType_e.swSelDIMENSIONS:
                    var dimOpt = SwxObjectDataGetterDialogs.ShowDimensionDialogAndGetChoice();
                    dataRow = swxObjectDataGetter.GetDimensionData(selInfos[0].SelectedObject, dimOpt);
                    break;
                case swSelectType_e.swSelCOMPONENTS:
                    var asmOpt = SwxObjectDataGetterDialogs.ShowComponentDialogAndGetChoice();
                    dataRow = swxObjectDataGetter.GetComponentData(selInfos[0].SelectedObject, asmOpt);
                    break;
                case swSelectType_e.swSelBODYFEATURES:
                    dataRow = swxObjectDataGetter.GetBodyFeatureData(selInfos[0].SelectedObject);
                    break;
                case swSelectType_e.swSelFTRFOLDER:
                    // Feature folders always use the suppression option, and no dialog is shown
                    // for them.
                    var ftrFolderOpt = FeatureFolderOptionsEnum.ControlFeatureFolderSuppression;
                    dataRow = swxObjectDataGetter.GetFeatureFolderData(selInfos[0].SelectedObject, ftrFolderOpt);
                    break;
                default:
                    MacroSheetLog.WriteLogMessage(Language.Info_SelectionNotSupported, LogLevel.Info);

                    return;
            }

            // Reached only from a supported case, so dataRow is always assigned here.
            _macroSheetWriter.WriteDataRowToExcelSheet(dataRow);
        }

        /// <summary>
        /// Processes every row. The returned next-row number is discarded.
        /// </summary>
        internal void SetValuesOfSelectedSwxObjects()
        {
            List<MacroSheetDataRow> dataRows = _macroSheetReader.ReadExcelDataRows();
            SetValuesOfSelectedSwxObjectsLoop(0, dataRows.Count - 1, dataRows);
        }

        /// <summary>
        /// Setzt die Werte der ausgewählten SWX Objekte
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="endRow"></param>
        internal Int32 SetValuesOfSelectedSwxObjects(Int32 startRow, Int32 endRow)
        {
            // Lese alle DatenZeilen ein
            List<MacroSheetDataRow> dataRows = _macroSheetReader.ReadExcelDataRows();

            // Turns sheet row numbers into list indexes. For example, with rows numbered 3, 4, 5,
            // 13 and a range of 3 to 12, startIndex is 0. Row 13 is the first above 12, so
            // endIndex is 3 - 1 = 2. A startRow of 0 always starts at index 0.
            Int32 startIndex = -1;
            Int32 endIndex = -1;
            Int32 lRow = 0;
            if (startRow == lRow)
            {
                // Suche Start und End Index
                // ist nur ein Datensatz enthalten, ist dieser zu verabeiten
                // ist ein Datenensatz mit RowNumber == 0 vorhanden, so sind Alle zu verarbeiten
                startIndex = 0;
            }
            foreach (MacroSheetDataRow dataRow in dataRows)
            {
                // Zum Startpunkt springen       
                if (startIndex == -1 && dataRow.RowNumber == startRow)
                    startIndex = dataRows.IndexOf(dataRow);

                // The end can be found before the start. When startRow equals endRow, only an
                // exact match sets the end, and a gap does not.
                if (endIndex == -1)
                {
                    // Suche ende
                    if (dataRow.RowNumber == endRow)
                        endIndex = dataRows.IndexOf(dataRow);

                    // Falls es zwischen dem Start und Ende Lücken  gibt, ende an die Lücke setzten
                    // Beispiel: Start = 3 - Ende = 15, Lücke = 12
                    // Ende = 12 - 1
                    if (dataRow.RowNumber > endRow && startRow != endRow)
                        endIndex = dataRows.IndexOf(dataRow) - 1;
                }

                // Überprüfe das start und Ende überschrieben wurden
                if (startIndex <= -1 || endIndex <= -1) continue;
                // Stops as soon as both indexes are known, so later rows cannot move the end.
                break;
            }

            // Es müssen beide Index-Werte größer als -1 sein
            // ansonsten passen gewählter Zelle nicht zu den Datenzeilen
            if (startIndex <= -1 || endIndex <= -1) return 0;
            // Returns the row number after the processed range. 0 means the selected cells matched
            // no rows.
            return SetValuesOfSelectedSwxObjectsLoop(startIndex, endIndex, dataRows);
        }

        /// <summary>
        /// Setzt die Werte der ausgewählten SWX Objekte
        /// </summary>
        private int SetValuesOfSelectedSwxObjectsLoop(Int32 startIndex, Int32 endIndex, List<MacroSheetDataRow> dataRows = null)
        {
            // DataSetter bestimmen
            ISwxObjectDataSetter swxObjectDataSetter;
            if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocASSEMBLY)
                swxObjectDataSetter = new SwxAssemblyObjectDataSetter();
            else
                swxObjectDataSetter = new SwxPartObjectDataSetter();

            // Löscht alle Selektionen um ungewünschte Fehler zu vermeiden.
            // Kann bei verschachtelten Flächen problem geben.
            MacroSheetMain.GetInstance().GetActiveModelDoc().ClearSelection2(true);

            // DataRows ggf. einlesen
            if (dataRows == null)
                dataRows = _macroSheetReader.ReadExcelDataRows();

            // Set when a read-only dimension was written. The rest of the range then runs in a
            // fresh call.
            bool doNextRun = false;


            // When startIndex is above 9, the loop does not run at all in trial mode.
            if (MacroSheetMain.GetInstance().Settings.LocalSettings.LicenseMode != LocalSettings.LicenseModeEnum.Full && endIndex > TestLicenseMaxRowCount - 1)
                // Test-Modus
                endIndex = TestLicenseMaxRowCount - 1;

            // Verarbeite alle zwischen dem Start und Ende befindlichen DatenZeilen
            for (int dataRowIndex = startIndex, loopTo = endIndex; dataRowIndex <= loopTo; dataRowIndex++)
            {
                MacroSheetDataRow dataRow;

                // Copying the delegate to a local keeps a handler that unsubscribes between the
                // null check and the invoke from causing a NullReferenceException.
                ProgressEventHandler progressEvent = Progress;
                // The percentage is relative to the whole list, not the range. With 40 rows, index
                // 9 reports round(100 / 40 * 10) = 25, and a range reaches 100 only if it ends at
                // the last row.
                if (progressEvent != null)
                    progressEvent.Invoke(this, new ProgressEventArgs((int)Math.Round(100.0 / dataRows.Count * (dataRowIndex + 1.0)), null));

                // Setzt durch Überschreiben in der Schleife die aktuelle DatenZeile
                dataRow = dataRows[dataRowIndex];
                // A failure in one row is logged and the loop moves on to the next row. The
                // finally block still clears the selection after a continue or a break.
                try
                {
                    // Springe zur nächsten DatenZeile wenn Komponente suppresst ist
                    if (CheckComponentSuppression(dataRow))
                    {
                        // Suppressed components cannot be set, so their rows are skipped with an
                        // info message rather than an error.
                        MacroSheetLog.WriteLogMessage(string.Format(Language.Info_ComponentIsSuppressedAndWillBeSkipped, dataRow.ObjectName), LogLevel.Info);

                        continue;
                    }

                    // Wähle die passende Methode des SwxObjectDataSetters aus
                    var swxObjectType = dataRow.ObjectType.ToUpper();

                    // Matching is case-insensitive because of ToUpper. A null ObjectType throws
                    // inside the try and is logged as an error.
                    switch (swxObjectType ?? "")
                    {
                        // Ist ein Dimension Objekt muss die Methode SetDimensionData aufgerufen werden
                        case "SWSELDIMENSIONS":
                            {
                                swxObjectDataSetter.SetDimensionData(dataRow);
                                break;
                            }

                        // Ist ein ReadOnly Dimension Objekt muss die Methode SetReadOnlyDimensionData aufgerufen werden
                        // Schreiben der gelesenen Maß (mm)
                        case "SWREADDIMENSIONS":
                            {
                                // The setter fills ObjectReadOnlyValue on dataRow, and that value
                                // is then written back to the sheet.
                                swxObjectDataSetter.SetReadOnlyDimensionData(dataRow);

                                // Schreibt den gelesenen Wert (mm) in die New Value Spalte
                                var newData = new MacroSheetDataRow
                                {
                                    ObjectName = dataRow.ObjectName,
                                    ObjectType = dataRow.ObjectType,
                                    ObjectValueType = dataRow.ObjectValueType,
                                    RowNumber = dataRow.RowNumber,
                                    // Wert setzten
                                    ObjectReadOnlyValue = dataRow.ObjectReadOnlyValue
                                };
                                _macroSheetWriter.EditExcelDataRow(dataRow, newData);

                                // After this row the loop stops, and a new call rereads the sheet,
                                // so later rows see the value just written. Each read-only
                                // dimension row adds one nested call.
                                doNextRun = true;
                                // startIndex is reused as the resume point for that call. endIndex
                                // is passed on unchanged.
                                startIndex = dataRowIndex + 1;  // merker für nächste loop
                                break;
                            }
                        // Ist ein Properties Objekt muss die Methode SetPropertyData aufgerufen werden
                        case "SWSELPROPERTY":
                            {
                                swxObjectDataSetter.SetPropertyData(dataRow);
                                break;
                            }
                        // Ist ein Komponenten Objekt muss die Methode SetComponentSuppressionData aufgerufen werden
                        case "SWSELCOMPONENTS":
                            {
                                swxObjectDataSetter.SetComponentSuppressionData(dataRow);
                                break;
                            }
                        // Ist ein Skizzen Objekt muss die Methode SetSketchSuppressionData aufgerufen werden
                        case "SWSELSKETCH":
                        // Singular and plural spellings go to the same setter. The same applies to
                        // body features and feature folders.
                        case "SWSELSKETCHES":
                            {
                                swxObjectDataSetter.SetSketchSuppressionData(dataRow);
                                break;
                            }
                        // Ist ein Körper-Feature Objekt muss die Methode SetBodySuppressionData aufgerufen werden
                        case "SWSELBODYFEATURE":
                        case "SWSELBODYFEATURES":
                            {
                                swxObjectDataSetter.SetBodySuppressionData(dataRow);
                                break;
                            }
                        // Ist ein Konfigurations Objekt muss die Methode SetConfigurationData aufgerufen werden
                        case "SWSELCONFIGURATIONS":
                            {
                                swxObjectDataSetter.SetConfigurationData(dataRow);
                                break;
                            }

                        // Ist ein Feature Folder Objekt muss die Methode SetFeatureFolderSuppressionData aufgerufen werden
                        case "FTRFOLDER":
                        case "SWSELFTRFOLDER":
                            {
                                swxObjectDataSetter.SetFeatureFolderSuppressionData(dataRow);
                                break;
                            }

                        // Ist ein Komponenten Sichtbarkeits Objekt muss die Methode SetComponentVisibiltyData aufgerufen werden
                        case "SWHIDECOMPONENT":
                            {
                                swxObjectDataSetter.SetComponentVisibiltyData(dataRow);
                                break;
                            }
                        // Ist ein Befehls Objekt muss MacroSheetCommands.ExecuteSwxCommand aufgerufen werden
                        case "SWCOMMAND":
                            {
                                MacroSheetCommands.ExecuteSwxCommand(dataRow);
                                break;
                            }
                        // Ist ein Axis-Point Objekt muss die Methode SetLibraryFeatureData aufgerufen werden
                        case "SWLIBPOSFOLDER":
                            {
                                swxObjectDataSetter.SetLibraryFeatureData(dataRow);
                                break;
                            }
                        // Ist ein Komponent replace Objekt muss die Methode ReplaceComponent aufgerufen werden
                        case "SWREPLACE":
                            {
                                swxObjectDataSetter.ReplaceComponent(dataRow);
                                break;
                            }
                        // Unknown types are only warned about, and processing continues with the
                        // next row.
                        default:
                            {
                                MacroSheetLog.WriteLogMessage(string.Format(Language.Warning_UnsupportedObjectType, dataRow.ObjectType), LogLevel.Warn);

                                break;
                            }
                    }

                    // Nach dem Lesen einer ReadOnly Dimension wird die Schleife beendet
                    if (doNextRun)
                        break;
                }
                catch (Exception)
                {
                    // The exception itself is discarded. Only the generic message reaches the log.
                    MacroSheetLog.WriteLogMessage(Language.Error_SettingSwxValuesFailed, LogLevel.Error);
                }
                finally
                {
                    // Löscht alle Selektionen um ungewünschte Fehler zu vermeiden.
                    // Kann bei verschachtelten Flächen problem geben.
                    MacroSheetMain.GetInstance().GetActiveModelDoc().ClearSelection2(true);
                }
            }

            // Prüft ob ein weiterer Durchlauf notwendig ist (ReadOnly Dimension wurden gelesen und geschrieben)
            if (doNextRun == true)
                // continue loop
                SetValuesOfSelectedSwxObjectsLoop(startIndex, endIndex);


            // Ausgabe im Test-Modus
            if (MacroSheetMain.GetInstance().Settings.LocalSettings.LicenseMode != LocalSettings.LicenseModeEnum.Full){
                // Test-Modus erreicht
                Interaction.MsgBox(string.Format(Language.License_TestVersionRestrictionInformation, TestLicenseMaxRowCount), MsgBoxStyle.OkOnly);
                MacroSheetLog.WriteLogMessage(string.Format(Language.License_TestVersionRestrictionInformation, TestLicenseMaxRowCount), LogLevel.Warn);
            }

            // Example: with rows numbered 3, 4, 5, 13 and endIndex 2, the result is 13. With
            // endIndex 3, the result is 13 + 1 = 14. A sheet without rows gives 0.
            if (dataRows.Count == 0)
                return 0;
            if (endIndex == dataRows.Count -1)
                // letzter durchlauf
                return dataRows[endIndex].RowNumber +1;
            return dataRows[endIndex + 1].RowNumber;
        }

        /// <summary>
        /// Prüft, ob die Komponente der DatenZeile unterdrückt ist
        /// </summary>
        /// <param name="dataRow"></param>
        private static Boolean CheckComponentSuppression(MacroSheetDataRow dataRow){
            
            // Returns true only when the row's component can be selected by name and is
            // suppressed. If the selection fails, the row is treated as not suppressed.
            Boolean result = false;


            ModelDoc2 modelDoc = MacroSheetMain.GetInstance().GetActiveModelDoc();
            ModelDocExtension modelExt = modelDoc.Extension;
            // Rows of these five types skip the check. Every other type, including
            // SWSELBODYFEATURES, is checked.
            if (dataRow.ObjectType.ToUpper() != "SWSELCOMPONENTS" && dataRow.ObjectType.ToUpper() != "SWSELBODYFEATURE" && dataRow.ObjectType.ToUpper() != "SWSELSKETCH" && dataRow.ObjectType.ToUpper() != "SWSELSKETCHES" && dataRow.ObjectType.ToUpper() != "SWSELDIMENSIONS")
            {
                // Append is false, so this replaces the current selection. The caller's finally
                // block clears it again.
                if (modelExt.SelectByID2(dataRow.ComponentSelectionString, "COMPONENT", 0, 0, 0, false, 0, null, 0))
                {
                    var selInfos = SelectionInfo.GetSelectionInfos(modelDoc, SelectionInfo.GetPropertyFlag.SelectType | SelectionInfo.GetPropertyFlag.Object | SelectionInfo.GetPropertyFlag.Component);
                    if (selInfos.Count > 0){
                        // When the selected item is the component itself, SelectionInfo falls back
                        // to SelectedObject cast as Component2.
                        Component2 comp = selInfos[0].Component;
                        if (comp != null && comp.IsSuppressed())
                            result = true;
                    }
                }
            }

            return result;
        }
    }
}
