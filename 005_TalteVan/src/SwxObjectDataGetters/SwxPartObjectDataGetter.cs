/*
 * Turns objects picked in a part document into MacroSheetDataRow entries, mirroring the assembly
 * getter. Dimensions reuse the assembly getter's internal GetDimensionDataHelper. Sketches, body
 * features, component patterns and mates go through SwxObjectDataGetterHelper.GetSwxFeatureData.
 * Components and feature folders have their own logic: components fall back to a ".SLDPRT" name,
 * and folders can be tagged as a library feature position. An object of the wrong type produces a
 * logged error and a blank row rather than an exception from the cast.
 */
using TalteVan.Forms.DialogEnums;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using TalteVan.My.Resources.Languages;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;

namespace TalteVan.SwxObjectDataGetters
{
    /// <summary>
    /// Extraction of required part data. Results are converted into
    /// the MS common form.
    /// </summary>
    public class SwxPartObjectDataGetter : ISwxObjectDataGetter
    {
        public SwxPartObjectDataGetter()
        {
        }

        /// <summary>
        /// The option only picks the ObjectType tag handed to the shared helper. None, and any
        /// value not listed, return the empty row created first.
        /// </summary>
        public MacroSheetDataRow GetDimensionData(
            object dimension, DimensionOptionsEnum dimensionOptions)
        {
            MacroSheetDataRow ret = new MacroSheetDataRow();

            switch (dimensionOptions)
            {
                case DimensionOptionsEnum.ControlDimension:
                    {
                        // This is the same helper the assembly getter uses, so value conversion,
                        // rounding and ".Assembly" renaming behave identically for parts.
                        ret = SwxAssemblyObjectDataGetter.GetDimensionDataHelper(
                            "SWSELDIMENSIONS", dimension);
                        break;
                    }

                case DimensionOptionsEnum.ReadDimension:
                    {
                        ret = SwxAssemblyObjectDataGetter.GetDimensionDataHelper(
                            "SWREADDIMENSIONS", dimension);
                        break;
                    }

                case DimensionOptionsEnum.None:
                    {
                        break;
                    }
            }

            return ret;
        }

        public MacroSheetDataRow GetSketchData(object sketch)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                sketch, swSelectType_e.swSelSKETCHES, "SWSELSKETCH");
        }

        /// <summary>
        /// Uses the same option handling as the assembly getter; only the naming fallback differs.
        /// </summary>
        public MacroSheetDataRow GetComponentData(
            object component, Tuple<AssemblyOptionsEnum, string> assemblyOptions)
        {
            Component2 comp = component as Component2;
            MacroSheetDataRow ret = new MacroSheetDataRow();
            if (comp == null)
            {
                MacroSheetLog.WriteLogMessage(
                    string.Format(Language.Error_ElementCouldNotBeSelected, "Komponente"),
                    LogLevel.Error);
            }
            else
            {
                ret.ObjectName = comp.GetSelectByIDString();
                // When the select-by-ID string is null or empty, the name is built from Name2, so
                // "Bracket" gives "Bracket.SLDPRT".
                if (string.IsNullOrEmpty(ret.ObjectName))
                    ret.ObjectName = comp.Name2 + ".SLDPRT";

                // AssemblyOptionsEnum values not listed leave ObjectType at whatever the new row
                // holds.
                switch(assemblyOptions.Item1)
                {
                    case AssemblyOptionsEnum.None:
                        {
                            ret.ObjectName = "";
                            ret.ObjectType = "";
                            break;
                        }

                    case AssemblyOptionsEnum.ControlReferencedConfig:
                        {
                            ret.ObjectType = Enum.GetName(typeof(swSelectType_e), swSelectType_e.swSelCONFIGURATIONS);
                            break;
                        }

                    case AssemblyOptionsEnum.ChangeComponentSuppression:
                        {
                            ret.ObjectType = Enum.GetName(typeof(swSelectType_e), swSelectType_e.swSelCOMPONENTS);
                            break;
                        }

                    case AssemblyOptionsEnum.WriteUserDefinedProperty:
                        {
                            ret.ObjectType = "SWSELPROPERTY";
                            string newObjectName = assemblyOptions.Item2 + "@" + ret.ObjectName;
                            ret.ObjectName = newObjectName;
                            break;
                        }

                    case AssemblyOptionsEnum.HideComponent:
                        {
                            ret.ObjectType = "SWHIDECOMPONENT";
                            break;
                        }
                }
            }

            return ret;
        }

        public MacroSheetDataRow GetBodyFeatureData(object bodyFeature)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                bodyFeature, swSelectType_e.swSelBODYFEATURES, "SWSELBODYFEATURE");
        }

        /// <summary>
        /// Folders are handled here rather than through the shared helper because the dialog choice
        /// may replace or clear the type tag after the name is read.
        /// </summary>
        public MacroSheetDataRow GetFeatureFolderData(
            object featureFolder, FeatureFolderOptionsEnum featureFolderOptions)
        {
            MacroSheetDataRow ret = new MacroSheetDataRow();
            Feature fTR = featureFolder as Feature;
            if (fTR == null)
            {
                MacroSheetLog.WriteLogMessage(
                    string.Format(Language.Error_ElementCouldNotBeSelected, "FTRFOLDER"),
                    LogLevel.Error);
            }
            else
            {
                // The default tag is "swSelFTRFOLDER". It is kept when the option is neither None
                // nor SetAsLibraryFeaturePosition.
                ret.ObjectType = Enum.GetName(typeof(swSelectType_e), swSelectType_e.swSelFTRFOLDER);
                string selString = Conversions.ToString(94);
                ret.ObjectName = fTR.GetNameForSelection(out selString);
                switch (featureFolderOptions)
                {
                    case Forms.DialogEnums.FeatureFolderOptionsEnum.None:
                        {
                            // None clears both fields, matching the component None case, so the
                            // row names nothing.
                            ret.ObjectType = "";
                            ret.ObjectName = "";
                            break;
                        }

                    case Forms.DialogEnums.FeatureFolderOptionsEnum.SetAsLibraryFeaturePosition:
                        {
                            // Only the tag changes here; the folder name from GetNameForSelection
                            // is kept.
                            ret.ObjectType = "SWLIBPOSFOLDER";
                            break;
                        }
                }
            }

            return ret;
        }

        /// <summary>
        /// Goes through the shared helper; "SWSELCOMPPATTERN" appears only in the error log when
        /// the object is not a Feature.
        /// </summary>
        public MacroSheetDataRow GetComponentPatternData(object componentPattern)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                componentPattern,
                swSelectType_e.swSelCOMPPATTERN,
                "SWSELCOMPPATTERN");
        }

        public MacroSheetDataRow GetMateData(object mate)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                mate, swSelectType_e.swSelMATES, "SWSELMATES");
        }
    }
}
