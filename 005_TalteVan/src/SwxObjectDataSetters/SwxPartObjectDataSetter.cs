/*
 * Applies spreadsheet row values to the active part document, mostly by delegating to
 * SwxObjectDataSetterHelper. The component visibility, component pattern suppression and component
 * replacement methods are left empty. The model and selection manager are fixed at construction.
 * Configuration rows select their target first, then switch the configuration of the selected
 * component's document.
 */
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using TalteVan.Selection;
using SolidWorks.Interop.sldworks;

namespace TalteVan.SwxObjectDataSetters
{
public class SwxPartObjectDataSetter : ISwxObjectDataSetter
    {
        private readonly ModelDoc2 _swModel;
        /// <summary>
        /// Selection manager of the document that was active at construction; SetConfigurationData
        /// reads the selector's result from it.
        /// </summary>
        private readonly SelectionMgr _swSelectionMan;
        private bool _selected;

        public SwxPartObjectDataSetter()
        {
            _swModel = MacroSheetMain.GetInstance().GetActiveModelDoc();
            _swSelectionMan = (SelectionMgr) _swModel.SelectionManager;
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
            // The target has to be selected first, since the configuration change acts on the
            // object read from the selection manager.
            _selected = SwxElemementSelector.GetInstance().SelectInSwx(data);

            if (_selected)
            {
                ((ModelDoc2) ((Component2) _swSelectionMan.GetSelectedObject5(1))
                        .GetModelDoc2())
                    .ShowConfiguration2(data.ObjectValue);
            }
            else
            {
                MacroSheetLog.WriteLogMessage(
                    string.Format(
                                 TalteVan.My.Resources.Languages.Language.Error_ObjectCouldNotBeSelectedToChangeSuppression,data.ObjectName), NLog.LogLevel.Error, data.RowNumber);
            }

        }

        public void SetFeatureFolderSuppressionData(MacroSheetDataRow data)
        {
            // For parts, folder suppression goes straight to the shared feature routine, without
            // the edit-mode switch that the assembly setter performs.
            SwxObjectDataSetterHelper.SetSwxFeatureData(data);
        }

        public void SetComponentVisibiltyData(MacroSheetDataRow data)
        {
            // this is an assembly only method
        }

        public void SetComponentPatternSuppressionData(MacroSheetDataRow data)
        {
            // this is an assembly only method
        }

        public void SetLibraryFeatureData(MacroSheetDataRow data)
        {
#pragma warning disable 612,618
            SwxLibraryFeature.InsertLibraryFeature(data);
#pragma warning restore 612,618
        }

        public void ReplaceComponent(MacroSheetDataRow data)
        {
            // this is an assembly only method
        }

        public void SetMateSuppressionData(MacroSheetDataRow data)
        {
            SwxObjectDataSetterHelper.SetSwxFeatureData(data);
        }
    }
}
