/*
 * Shared routines that write one spreadsheet row into the active document, used by both the part
 * and the assembly setters. Dimensions are found by parameter name or through the selection, then
 * converted between sheet units (degrees, millimetres, plain quantities) and system units
 * (radians, metres). Properties, component suppression and feature suppression first select the
 * row's target with SwxElemementSelector and then act on what is selected. Failures are written to
 * MacroSheetLog with the row number.
 */
using System;
using SolidWorks.Interop.sldworks;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TalteVan.MacroSheet.IO;
using TalteVan.MacroSheet;
using TalteVan.Selection;
using SolidWorks.Interop.swconst;
using NLog;
using TalteVan.Helper;
using System.Collections.ObjectModel;

namespace TalteVan.SwxObjectDataSetters
{
public sealed class SwxObjectDataSetterHelper
    {
        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private SwxObjectDataSetterHelper()
        {
        }

        public static void SetSwxDimensionData(MacroSheetDataRow data)
        {
            Dimension swDimension = (Dimension)GetStronglyTypedDimensionFromSwxSelection(data);
 
            string tmpValue = "";

            // convert data.ObjectValue due to data.ObjectValueType...
            string tmpValueType = data.ObjectValueType.ToUpper();
            // Degrees become radians, with 4·atan(1) as π; for example, 90 becomes about 1.5708.
            if (tmpValueType == TalteVan.My.Resources.Languages.Language.ObjectValueTypeDegree.ToUpper())
            {
                // if degree: convert degree to radiant
                tmpValue = Conversions.ToString(Conversions.ToDouble(data.ObjectValue) * (4 * Math.Atan(1d) / 180d));
            }
            else if (tmpValueType == TalteVan.My.Resources.Languages.Language.ObjectValueTypeQuantity.ToUpper())
            {
                tmpValue = data.ObjectValue;
            }
            else if (tmpValueType == TalteVan.My.Resources.Languages.Language.ObjectValueTypeMillimeter.ToUpper())
            {
                // if Millimeter: solidworks commences with SI-Metric-Unit in 10^3, so divide by a factor of 1000!
                tmpValue = Conversions.ToString(Conversions.ToDouble(data.ObjectValue) / 1000);
            }

            // An unrecognised ObjectValueType leaves tmpValue empty, so such rows end here and
            // only an error is logged.
            if (swDimension == null || tmpValue.Length == 0)
            {
                MacroSheetLog.WriteLogMessage(TalteVan.My.Resources.Languages.Language.Error_DrivenDimensionCouldNotBeWritten,
                                              LogLevel.Error, data.RowNumber);
            }

            else if (((Array)swDimension.GetSystemValue3((int)swInConfigurationOpts_e.swThisConfiguration,null)).GetValue(0).ToString().Length > 0)
            {
                swDimension.SetSystemValue3(Conversions.ToDouble(tmpValue),(int)swSetValueInConfiguration_e.swSetValue_InAllConfigurations, null);
            }
        }

        public static void SetSwxReadOnlyDimensionData(MacroSheetDataRow data)
        {
            Dimension swDimension = (Dimension) GetStronglyTypedDimensionFromSwxSelection(data);
            double tmpData;

            if (swDimension == null)
            {
                MacroSheetLog.WriteLogMessage(TalteVan.My.Resources.Languages.Language.Error_CantGetReadOnlyDimensionValue, LogLevel.Error, data.RowNumber);
                return;
            }
            else
            {
                // GetSystemValue3 returns an array; element 0 holds the value for the active
                // configuration, in system units.
                tmpData = Conversions.ToDouble(((Array)swDimension.GetSystemValue3((int)swInConfigurationOpts_e.swThisConfiguration, null)).GetValue(0));
            }

            // Check for Unit of Measures and convert them to [deg] or [mm] or [-]
            double tmpResult = 0;
            string tmpValueType = data.ObjectValueType.ToUpper();
            if (tmpValueType == TalteVan.My.Resources.Languages.Language.ObjectValueTypeDegree.ToUpper())
            {
                // if degree: convert radiant to degree
                tmpResult = (tmpData * 180d / Math.PI);
            }
            else if (tmpValueType == TalteVan.My.Resources.Languages.Language.ObjectValueTypeQuantity.ToUpper())
            {
                tmpResult = tmpData;
            }
            else if (tmpValueType == TalteVan.My.Resources.Languages.Language.ObjectValueTypeMillimeter.ToUpper())
            {
                // if Millimeter: solidworks commences with SI-Metric-Unit in 10^3, so multiply by a factor of 1000!
                tmpResult = (tmpData * 1000);
            }

            // round to 4 digits after decimal point (sometimes there are conversion erros from rad to degree)
            tmpResult = Math.Round(tmpResult, 4);
            
            data.ObjectReadOnlyValue = Conversions.ToString(tmpResult);
        }

        /// <summary>
        /// Gets from an IDimension2 which was select before as an typed IDimension object. (or return Nothing if not possibl)
        /// </summary>
        /// <param name="data">Row data</param>
        private static IDimension GetStronglyTypedDimensionFromSwxSelection(MacroSheetDataRow data)
        {
            // First tries ObjectName as a named dimension parameter. Only if that returns nothing
            // is the row's object selected and inspected.
            IDimension tmpSwDimension = (IDimension)MacroSheetMain.GetInstance().GetActiveModelDoc().Parameter(data.ObjectName);

           if (tmpSwDimension == null)
            {
                SwxElemementSelector.GetInstance().SelectInSwx(data);
                ReadOnlyCollection<SelectionInfo> tmpSelInfos = (ReadOnlyCollection<SelectionInfo>)SelectionInfo.GetSelectionInfos(MacroSheetMain.GetInstance().GetActiveModelDoc(),
                                                                                                                                    SelectionInfo.GetPropertyFlag.SelectType | SelectionInfo.GetPropertyFlag.Object);

                //if an iDisplay dimension was selected, convert it to an IDimension.
                if (tmpSelInfos.Count > 0)
                {
                    // A result comes only when the first selected object is a display dimension,
                    // whose dimension GetDimension2(0) returns; any other selection leaves null.
                    IDisplayDimension tmpSelDisplayDimension = tmpSelInfos[0].SelectedObject as IDisplayDimension;

                    if (tmpSelDisplayDimension != null)
                    {
                        tmpSwDimension = tmpSelDisplayDimension.GetDimension2(0);
                    }
                }
           }

            return tmpSwDimension;
           
        }

        public static void SetSwxPropertyData(MacroSheetDataRow data)
        {

            // The property name is the part of ObjectName before the first '@'; for example,
            // "Material@Part1" gives "Material".
            string propName = Strings.Left(data.ObjectName, Strings.InStr(data.ObjectName, "@") - 1);

            if (SwxElemementSelector.GetInstance().SelectInSwx(data))
            {
                // The first selected object is taken as a component, and the property goes to that
                // component's own document. The empty configuration name addresses the properties
                // for the whole document.
                CustomPropertyManager tmpCustomPropMgr = ((ModelDoc2)(MacroSheetMain.GetInstance().GetActiveSelectionMan().GetSelectedObject6(1, -1)
                                                            as Component2).GetModelDoc2()).Extension.get_CustomPropertyManager("");

                // Add2 creates the property as text if it is missing, and Set then writes the
                // value, so this works whether or not the property already existed.
                tmpCustomPropMgr.Add2(propName, (int)swCustomInfoType_e.swCustomInfoText, "");
                tmpCustomPropMgr.Set(propName, data.ObjectValue);
            }
            else
            {
                // On a failed selection two errors are logged: one for the object and one for the
                // property.
                MacroSheetLog.WriteLogMessage(string.Format(TalteVan.My.Resources.Languages.Language.Error_FeatureFolderCouldNotBeSelected,data.ObjectName),
                                                             LogLevel.Error, data.RowNumber);

                MacroSheetLog.WriteLogMessage(string.Format(TalteVan.My.Resources.Languages.Language.Error_PropertyCouldNotBeWritten,propName),LogLevel.Error, data.RowNumber);
            }
        }

        public static void SetSwxComponentSuppressionData(MacroSheetDataRow data)
        {
            ModelDoc2 swModel = MacroSheetMain.GetInstance().GetActiveModelDoc();
            SwxElemementSelector.GetInstance().SelectInSwx(data);
            
            // Success is judged from the document's selection afterwards, not from the selector's
            // return value.
            if(((ReadOnlyCollection<SelectionInfo>)SelectionInfo.GetSelectionInfos(MacroSheetMain.GetInstance().GetActiveModelDoc(), SelectionInfo.GetPropertyFlag.SelectType | SelectionInfo.GetPropertyFlag.Object)).Count > 0)
            {
                // Suppress component. Note: This routine does not suppress any feature inside the component or patterns of that component
                switch (data.ObjectValue.ToUpper())
                {
                    case "1":
                    case "UNTERDRÜCKUNG AUFHEBEN":
                        swModel.EditUnsuppress2();
                        break;

                    case "0":
                    case "UNTERDRÜCKEN":
                        swModel.EditSuppress2();
                        break;

                    default:
                        // An unrecognised value is logged at Info level, not as an error.
                        MacroSheetLog.WriteLogMessage(TalteVan.My.Resources.Languages.Language.Info_SupressValueWrong, LogLevel.Info, data.RowNumber);
                        break;
                }
            }
            else
            {
                MacroSheetLog.WriteLogMessage(string.Format(TalteVan.My.Resources.Languages.Language.Error_ObjectCouldNotBeSelectedToChangeSuppression, data.ObjectName),
                                              LogLevel.Error, data.RowNumber);
            }
        }

        public static void SetSwxFeatureData(MacroSheetDataRow data)
        {
            // used for suppress and unsuppress features, patterns, folders, SketchTable, ExplodeView, ...
            SwxElemementSelector.GetInstance().SelectInSwx(data);
            ReadOnlyCollection<SelectionInfo> tmpSelInfo = (ReadOnlyCollection<SelectionInfo>)SelectionInfo.GetSelectionInfos(MacroSheetMain.GetInstance().GetActiveModelDoc(),
                                                                                                                              SelectionInfo.GetPropertyFlag.SelectType | SelectionInfo.GetPropertyFlag.Object);

            if (tmpSelInfo.Count > 0)
            {
                // The first selected object is taken as the feature to change.
                Feature tmpDoc = tmpSelInfo[0].SelectedObject as Feature;
                string tmpFeatureType = data.ObjectType;
                ModelDoc2 tmpActiveModelDoc = MacroSheetMain.GetInstance().GetActiveModelDoc();

                switch (data.ObjectValue.ToUpper())
                {
                    // Unsupress
                    case "1":
                    case "UNTERDRÜCKUNG AUFHEBEN":
                        // Folders are changed through the document's suppress commands on the
                        // current selection. All other features go through SetSuppression2, in the
                        // active configuration only.
                        if ((string.Compare(tmpFeatureType, "FTRFOLDER", true) == 0) |
                           (string.Compare(tmpFeatureType, "SWSELFTRFOLDER", true) == 0))
                        {
                            tmpActiveModelDoc.EditUnsuppress2();
                        }
                        else
                        {
                            tmpDoc.SetSuppression2((int)swFeatureSuppressionAction_e.swUnSuppressFeature, (int)swInConfigurationOpts_e.swThisConfiguration, null);
                        }
                        break;

                        // Supress
                    case "0":
                    case "UNTERDRÜCKEN":
                        if ((string.Compare(tmpFeatureType, "FTRFOLDER", true) == 0) |
                            (string.Compare(tmpFeatureType, "SWSELFTRFOLDER", true) == 0))
                        {
                            tmpActiveModelDoc.EditSuppress2();
                        }
                        else
                        {
                            tmpDoc.SetSuppression2((int)swFeatureSuppressionAction_e.swSuppressFeature, (int)swInConfigurationOpts_e.swThisConfiguration, null);
                        }
                        break;

                        // invalid value
                    default:
                        MacroSheetLog.WriteLogMessage(TalteVan.My.Resources.Languages.Language.Info_SupressValueWrong, LogLevel.Info, data.RowNumber);
                        break;
                }
            }

            else
            {
                MacroSheetLog.WriteLogMessage(string.Format(TalteVan.My.Resources.Languages.Language.Error_ObjectCouldNotBeSelectedToChangeSuppression, data.ObjectName),
                                              LogLevel.Error, data.RowNumber);
            }

        }
    }
}
