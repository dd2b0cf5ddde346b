/*
 * Turns objects picked in an assembly document into MacroSheetDataRow entries. ObjectType and
 * ObjectName name the selection, and for dimensions the value fields hold a converted, rounded
 * number. Body features, folders, patterns, mates and sketches all go through
 * SwxObjectDataGetterHelper.GetSwxFeatureData, differing only in the selection type passed in.
 * Components and dimensions have their own logic, driven by the option chosen in the matching
 * dialog. When the object is not the expected interop type, each path logs an error and returns a
 * blank row instead of null.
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
    /// Extraction of required assembly data. Results are converted into
    /// the MS common form.
    /// </summary>
    public sealed class SwxAssemblyObjectDataGetter : ISwxObjectDataGetter
    {
        public SwxAssemblyObjectDataGetter()
        {
        }

        /// <summary>
        /// Fills the value fields from the Dimension returned by GetDimension2(0). The row's
        /// ObjectType must already be set, because the final step checks it to decide which field
        /// receives the number.
        /// </summary>
        private static void SetDimensionTypeInExcelDataRow(MacroSheetDataRow dataRow, DisplayDimension stronglyTypedDimension)
        {
            // Stays 0 when the parameter type is not handled, so the default case still ends up
            // writing "0" as the value.
            double newValue = default;
            // The parameter type decides the conversion: integers are copied unchanged as a
            // quantity, angles go from radians to degrees, and lengths go from meters to
            // millimeters.
            switch ((swDimensionParamType_e)stronglyTypedDimension.GetDimension2(0).GetType())
            {
                case swDimensionParamType_e.swDimensionParamTypeInteger:
                    {
                        newValue = stronglyTypedDimension.GetDimension2(0).GetSystemValue2("");
                        dataRow.ObjectValueType = Language.ObjectValueTypeQuantity;
                        break;
                    }

                case swDimensionParamType_e.swDimensionParamTypeDoubleAngular:
                    {
                        // Example: a system value of 0.785398163 radians gives 0.785398163 * 180 /
                        // π ≈ 45 degrees.
                        newValue = stronglyTypedDimension.GetDimension2(0).GetSystemValue2("") * 180 / Math.PI;
                        dataRow.ObjectValueType = Language.ObjectValueTypeDegree;
                        break;
                    }

                case swDimensionParamType_e.swDimensionParamTypeDoubleLinear:
                    {
                        // Example: a system value of 0.025 meters becomes 25 millimeters.
                        newValue = stronglyTypedDimension.GetDimension2(0).GetSystemValue2("") * 1000;
                        dataRow.ObjectValueType = Language.ObjectValueTypeMillimeter;
                        break;
                    }

                default:
                    {
                        // ObjectValueType is left untouched in this case.
                        MacroSheetLog.WriteLogMessage(Language.Info_UnitNotSupported, LogLevel.Info);
                        break;
                    }
            }

            // Rounding to 8 decimals removes floating-point noise left by the conversion, e.g.
            // 24.999999999997 becomes 25.
            newValue = Math.Round(newValue, 8);
            dataRow.ObjectValue = Conversions.ToString(newValue);
            // The comparison ignores case. For read-only dimensions the number moves to
            // ObjectReadOnlyValue and ObjectValue is cleared, so only the read-only field carries
            // it.
            if (string.Compare(dataRow.ObjectType, "SWREADDIMENSIONS", true) == 0)
            {
                dataRow.ObjectValue = string.Empty;
                dataRow.ObjectReadOnlyValue = Conversions.ToString(newValue);
            }
        }

        /// <summary>
        /// Shared by the assembly and part getters. typeOfSelection becomes the row's ObjectType
        /// and also appears in the error message when the object is not a DisplayDimension; in that
        /// case the returned row stays blank.
        /// </summary>
        internal static MacroSheetDataRow GetDimensionDataHelper(string typeOfSelection, object dimension)
        {
            MacroSheetDataRow ret = new MacroSheetDataRow();
            DisplayDimension stronglyTypedDimension = dimension as DisplayDimension;
            if (stronglyTypedDimension == null)
            {
                MacroSheetLog.WriteLogMessage(
                    string.Format(Language.Error_ElementCouldNotBeSelected, typeOfSelection),
                    LogLevel.Error);
            }
            else
            {
                ret.ObjectType = typeOfSelection;
                ret.ObjectName = stronglyTypedDimension.GetDimension2(0).FullName;
                if (ret.ObjectName.EndsWith(".Assembly"))
                    {
                        string newObjectName = ret.ObjectName.Substring(
                        0,
                        ret.ObjectName.LastIndexOf("."));
                        ret.ObjectName = newObjectName + ".SLDASM";
                    }

                // Must come after ObjectType is assigned, since the value placement reads
                // ObjectType.
                SetDimensionTypeInExcelDataRow(ret, stronglyTypedDimension);
            }

            return ret;
        }

        public MacroSheetDataRow GetBodyFeatureData(object bodyFeature)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                bodyFeature,
                swSelectType_e.swSelBODYFEATURES,
                "SWSELBODYFEATURE");
        }

        /// <summary>
        /// Builds a component row whose type follows the dialog choice in assemblyOptions.Item1.
        /// Item2 is read only for user-defined properties.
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
                // The root component is named after its document, overriding the select-by-ID
                // string: Name2 "Top" gives "Top.SLDASM".
                ret.ObjectName = comp.GetSelectByIDString();
                if (comp.IsRoot())
                    ret.ObjectName = comp.Name2 + ".SLDASM";
                // Options not listed below leave ObjectType at whatever value the new row holds.
                switch(assemblyOptions.Item1)
                {
                    // None clears both fields, so the row names nothing.
                    case AssemblyOptionsEnum.None:
                        {
                            ret.ObjectName = "";
                            ret.ObjectType = "";
                            break;
                        }

                    case AssemblyOptionsEnum.ControlReferencedConfig:
                        {
                            // Enum.GetName yields the member's text, here "swSelCONFIGURATIONS".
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
                            // The property name is joined to the component name with "@": property
                            // "Cost" on "Bracket-1@Top" gives "Cost@Bracket-1@Top".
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

        /// <summary>
        /// ControlDimension and ReadDimension differ only in the ObjectType tag, which decides
        /// whether the number lands in ObjectValue or ObjectReadOnlyValue. None, and any value not
        /// listed, return the blank row created first.
        /// </summary>
        public MacroSheetDataRow GetDimensionData(object dimension, DimensionOptionsEnum dimensionOptions)
        {
            MacroSheetDataRow ret = new MacroSheetDataRow();
            switch (dimensionOptions)
            {
                case DimensionOptionsEnum.ControlDimension:
                    {
                        ret = GetDimensionDataHelper("SWSELDIMENSIONS", dimension);
                        break;
                    }

                case DimensionOptionsEnum.ReadDimension:
                    {
                        ret = GetDimensionDataHelper("SWREADDIMENSIONS", dimension);
                        break;
                    }

                case DimensionOptionsEnum.None:
                    {
                        break;
                    }
            }

            return ret;
        }

        /// <summary>
        /// Records the folder under swSelFTRFOLDER through the shared feature helper.
        /// </summary>
        public MacroSheetDataRow GetFeatureFolderData(object featureFolder, FeatureFolderOptionsEnum featureFolderOptions)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                featureFolder,
                swSelectType_e.swSelFTRFOLDER,
                "SWSELBODYFEATURE");
        }

        public MacroSheetDataRow GetComponentPatternData(object componentPattern)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                componentPattern,
                swSelectType_e.swSelCOMPPATTERN,
                "SWSELBODYFEATURE");
        }

        public MacroSheetDataRow GetMateData(object mate)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                mate,
                swSelectType_e.swSelMATES,
                "SWSELMATES");
        }

        public MacroSheetDataRow GetSketchData(object sketch)
        {
            return SwxObjectDataGetterHelper.GetSwxFeatureData(
                sketch,
                swSelectType_e.swSelSKETCHES,
                "SWSELSKETCH");
        }
    }
}
