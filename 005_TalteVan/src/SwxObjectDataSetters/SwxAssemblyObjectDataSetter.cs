/*
 * Applies spreadsheet row values to the active assembly document. Most row kinds go to
 * SwxObjectDataSetterHelper; configuration, visibility and component replacement are handled here.
 * Each of those methods selects the row's target with SwxElemementSelector and then works on the
 * resulting selection. The document is captured once, when the setter is built. Feature folder
 * suppression is wrapped in an edit-mode switch and then returns to assembly editing.
 */
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using TalteVan.Selection;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace TalteVan.SwxObjectDataSetters
{
public sealed class SwxAssemblyObjectDataSetter : ISwxObjectDataSetter
    {
        private readonly ModelDoc2 _swModel;
        /// <summary>
        /// Same object as _swModel, seen through the assembly interface; both are fixed in the
        /// constructor, so the setter always works on the document that was active when it was
        /// created.
        /// </summary>
        private readonly AssemblyDoc _swAssembly;
        /// <summary>
        /// Result of the latest selection; each selecting method overwrites it before reading it,
        /// so no value is carried from one row to the next.
        /// </summary>
        private bool _selected;

        public SwxAssemblyObjectDataSetter()
        {
            _swModel = MacroSheetMain.GetInstance().GetActiveModelDoc();
            _swAssembly = (AssemblyDoc) _swModel;
        }

        public void SetDimensionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxDimensionData(data);
        }

        public void SetReadOnlyDimensionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxReadOnlyDimensionData(data);
        }

        public void SetComponentSuppressionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxComponentSuppressionData(data);
        }

        public void SetPropertyData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxPropertyData(data);
        }

        /// <summary>
        /// Component pattern rows are suppressed like any feature, through the shared feature
        /// routine.
        /// </summary>
        public void SetComponentPatternSuppressionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxFeatureData(data);
        }

        public void SetLibraryFeatureData(MacroSheetDataRow data)
        {
            // Not supported for swxAssemblies
        }

        public void ReplaceComponent(MacroSheetDataRow data)
        {
            // The target has to be selected first because ReplaceComponents acts on the current
            // selection.
            _selected = SwxElemementSelector.GetInstance().SelectInSwx(data);

            if ((_selected) & (_swAssembly != null))
            {
                // Replaces the selected component with the file named in ObjectValue; the empty
                // string passes no configuration name.
                _swAssembly.ReplaceComponents(data.ObjectValue, string.Empty, false, true);
                
            }
            else
            {
                MacroSheetLog.WriteLogMessage(string.Format("Fehler bei Replace: Komponente konnte nicht selektiert werden.",
                                                      data.ObjectName), LogLevel.Error, data.RowNumber);
            }

        }

        public void SetSketchSuppressionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxFeatureData(data);
        }

        public void SetBodySuppressionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxFeatureData(data);
        }

        public void SetConfigurationData(MacroSheetDataRow data)
        {
            _selected = SwxElemementSelector.GetInstance().SelectInSwx(data);

            if ((_selected) & (_swAssembly != null))
            {
                SelectionMgr swxSelMgr = (SelectionMgr)_swModel.SelectionManager;

                // find out, if component should be excluded from BOM
                bool excludeFromBOM = false;
                // Reads the BOM exclusion of the first selected component so the call below passes
                // it back unchanged; if nothing is selected or the selection has no component,
                // false is passed.
                if (swxSelMgr.GetSelectedObjectCount2(-1) > 0)
                {
                    Component2 component = swxSelMgr.GetSelectedObjectsComponent3(1, -1);
                    if (component != null)
                    { excludeFromBOM = component.ExcludeFromBOM; }
                }

                // Sets the selected component to fully resolved and points it at the configuration
                // named in ObjectValue.
                _swAssembly.CompConfigProperties4((int) swComponentSuppressionState_e.swComponentFullyResolved,
                                                  0, true, true, data.ObjectValue, excludeFromBOM);
            }
            else
            {
                MacroSheetLog.WriteLogMessage(string.Format(TalteVan.My.Resources.Languages.Language.Error_ElementCouldNotBeSelected,
                                                      data.ObjectName), LogLevel.Error, data.RowNumber);
            }

        }

        public void SetFeatureFolderSuppressionData(MacroSheetDataRow data)
        {
            // Assemblies must be in edit mode before feature suppression!
            ActivateEditMode(data);

            SwxObjectDataSetterHelper.SetSwxFeatureData(data);

            // Leaves the edit mode entered by ActivateEditMode and returns to top-level assembly
            // editing, so later rows run in assembly context.
            _swAssembly.EditAssembly();
        }

        public void SetComponentVisibiltyData(MacroSheetDataRow data)
        {
            _selected = SwxElemementSelector.GetInstance().SelectInSwx(data);

            if (_selected)
            {
                // Any number other than zero shows the component: "0" hides it, while "1" or "2"
                // show it.
                if (Conversions.ToDouble(data.ObjectValue) == 0)
                {
                    _swModel.HideComponent2();
                }
                else
                {
                    _swModel.ShowComponent2();
                }
            }
            else
            {
                MacroSheetLog.WriteLogMessage(string.Format(TalteVan.My.Resources.Languages.Language.Error_ObjectCouldNotBeSelectedToChangeSuppression,
                                                      data.ObjectName), LogLevel.Error, data.RowNumber);
            }
        }

      
        public void SetMateSuppressionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxFeatureData(data);
        }

        /// <summary>
        /// Chooses the edit mode from the active document type. An assembly is switched to assembly
        /// editing, and a part to part editing with its status checked. Any other type is left as
        /// it is.
        /// </summary>
        private void ActivateEditMode(MacroSheetDataRow data)
        {
            if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocASSEMBLY)
            {
                _swAssembly.EditAssembly();
            }
            else
            {
                if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocPART)
                {
                    int editStatus = 0;
                    // EditPart2 writes its result code into editStatus. A code other than
                    // successful is logged against the row, but processing goes on.
                    _swAssembly.EditPart2(true, false, ref editStatus);

                    if (editStatus != (int)swEditPartCommandStatus_e.swEditPartSuccessful)
                    {
                        MacroSheetLog.WriteLogMessage(
                            TalteVan.My.Resources.Languages.Language.Error_CouldNotActivateEditMode,LogLevel.Error, data.RowNumber);
                    }
                }
            }
        }

    }
}
