/*
 * Turns untyped objects into MacroSheetDataRow records, one method per object kind; some getters
 * also take a dialog option that picks what is read.
 */
using System;
using TalteVan;
using TalteVan.MacroSheet.IO;
using TalteVan.Forms.DialogEnums;

namespace TalteVan.SwxObjectDataGetters
{
    public interface ISwxObjectDataGetter
    {
        MacroSheetDataRow GetDimensionData(object dimension, DimensionOptionsEnum dimensionOptions);
        MacroSheetDataRow GetSketchData(object sketch);
        /// <summary>
        /// Component options pair an AssemblyOptionsEnum value with a string.
        /// </summary>
        MacroSheetDataRow GetComponentData(object component, Tuple<AssemblyOptionsEnum, string> assemblyOptions);
        MacroSheetDataRow GetBodyFeatureData(object bodyFeature);
        MacroSheetDataRow GetFeatureFolderData(object featureFolder, FeatureFolderOptionsEnum featureFolderOptions);
        MacroSheetDataRow GetComponentPatternData(object componentPattern);
        MacroSheetDataRow GetMateData(object mate);
    }
}
