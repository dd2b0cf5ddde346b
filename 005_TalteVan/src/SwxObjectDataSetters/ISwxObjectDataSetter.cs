/*
 * Each method takes one MacroSheetDataRow and applies it to one kind of target: dimension values,
 * properties, suppression of several object kinds, configuration, visibility, library features and
 * component replacement.
 */
using TalteVan;
using TalteVan.MacroSheet.IO;

namespace TalteVan.SwxObjectDataSetters
{
    public interface ISwxObjectDataSetter
    {
        void SetDimensionData(MacroSheetDataRow data);
        /// <summary>
        /// Read-only dimension rows go through their own entry point, apart from SetDimensionData.
        /// </summary>
        void SetReadOnlyDimensionData(MacroSheetDataRow data);
        void SetPropertyData(MacroSheetDataRow data);
        void SetComponentSuppressionData(MacroSheetDataRow data);
        void SetSketchSuppressionData(MacroSheetDataRow data);
        void SetBodySuppressionData(MacroSheetDataRow data);
        void SetConfigurationData(MacroSheetDataRow data);
        void SetFeatureFolderSuppressionData(MacroSheetDataRow data);
        void SetComponentVisibiltyData(MacroSheetDataRow data);
        void SetComponentPatternSuppressionData(MacroSheetDataRow data);
        void SetMateSuppressionData(MacroSheetDataRow data);
        void SetLibraryFeatureData(MacroSheetDataRow data);
        void ReplaceComponent(MacroSheetDataRow data);
    }
}
