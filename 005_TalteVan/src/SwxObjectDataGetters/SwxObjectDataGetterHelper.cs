/*
 * Provides the shared path for selection entries backed by a Feature: it names the feature and
 * tags it with a SolidWorks selection type.
 */
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using TalteVan.My.Resources.Languages;
using NLog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;

namespace TalteVan.SwxObjectDataGetters
{
    public sealed class SwxObjectDataGetterHelper
    {
        private SwxObjectDataGetterHelper()
        {
        }

        /// <summary>
        /// msSelectionType appears only in the error message. When the object is not a Feature, the
        /// error is logged and the row comes back blank.
        /// </summary>
        public static MacroSheetDataRow GetSwxFeatureData(
            object swxFeature,
            swSelectType_e swxSelectionType,
            string msSelectionType)
        {
            MacroSheetDataRow ret = new MacroSheetDataRow();
            Feature feature = swxFeature as Feature;
            if (feature == null)
            {
                MacroSheetLog.WriteLogMessage(
                    string.Format(Language.Error_ElementCouldNotBeSelected, msSelectionType),
                    LogLevel.Error);
            }
            else
            {
                string selString = string.Empty;
                ret.ObjectName = feature.GetNameForSelection(out selString);
                // Enum.GetName gives the member's text, e.g. swSelMATES becomes "swSelMATES".
                ret.ObjectType = Enum.GetName(typeof(swSelectType_e), swxSelectionType);
            }

            return ret;
        }
    }
}
