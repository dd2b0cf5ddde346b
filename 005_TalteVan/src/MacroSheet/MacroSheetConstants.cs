/*
 * Groups string constants shared across the macro sheet code: directory and configuration file
 * names, custom property names, UI labels, selection type tokens and select-by-ID tokens; the
 * private constructor keeps the class from being instantiated.
 */
namespace TalteVan.MacroSheet
{
    public sealed class MacroSheetConstants
    {
        public const string MacroSheetsDirectoryName = "MacroSheets";
        public const string ConfigFileNameAddin = @"TalteVanAddin.dll.config";
        public const string ConfigFileNameMacroSheet = @"TalteVan.dll.config";
        /// <summary>
        /// Ends in an underscore, unlike the two property names below it.
        /// </summary>
        public const string PropertySolrotiaMsVal = @"DPSMS_VAL_";
        public const string PropertySolrotiaMsType = @"DPSMS_TYPE";
        public const string PropertySolrotiaMsCompname = @"DPSMS_COMPNAME";
        public const string UiAdminWorkbookDesigner = @"Workbook Designer";
        public const string UiAdminWorkbookInfo = @"Info";
        public const string MsSelectionTypeDimension = @"SWSELDIMENSIONS";
        public const string MsSelectionTypeReadOnlyDimension = @"SWREADDIMENSIONS";
        public const string MsSelectionTypeProperty = @"SWSELPROPERTY";
        public const string MsSelectionTypeComponent = @"SWSELCOMPONENTS";
        public const string MsSelectionTypeSketch = @"SWSELSKETCH";
        /// <summary>
        /// Singular and plural tokens are separate values that differ only by a trailing S, as
        /// SWSELSKETCH and SWSELSKETCHES do, so a prefix comparison would not tell them apart.
        /// </summary>
        public const string MsSelectionTypeSketches = @"SWSELSKETCHES";
        public const string MsSelectionTypeBodyFeature = @"SWSELBODYFEATURE";
        public const string MsSelectionTypeBodyFeatures = @"SWSELBODYFEATURES";
        public const string MsSelectionTypeConfiguration = @"SWSELCONFIGURATIONS";
        /// <summary>
        /// The selection type tokens are all distinct, but this one has the same value as
        /// SelectByIdFeatureFolder, so a string matching one always matches the other.
        /// </summary>
        public const string MsSelectionTypeFeatureFolder = @"FTRFOLDER";
        public const string MsSelectionTypeSelFeatureFolder = @"SWSELFTRFOLDER";
        public const string MsSelectionTypeCommand = @"SWCOMMAND";
        public const string MsSelectionTypeLibPosFolder = @"SWLIBPOSFOLDER";
        public const string MsSelectionTypeHideComponent = @"SWHIDECOMPONENT";
        public const string MsSelectionTypeCompPattern = @"SWSELCOMPPATTERN";
        public const string MsSelectionTypeMates = @"SWSELMATES";
        public const string MsSelectionReplace = @"SWREPLACE";
        public const string SelectByIdFeatureFolder = @"FTRFOLDER";
        public const string SelectByIdComponent = @"COMPONENT";
        public const string SelectByIdSketch = @"SKETCH";
        public const string SelectByIdBodyFeature = @"BODYFEATURE";
        public const string SelectByIdDimension = @"DIMENSION";
        public const string SelectByIdComponentPattern = @"COMPPATTERN";
        public const string SelectByIdMate = @"MATE";
        public const string PosSelectionLetter = @"*";


        private MacroSheetConstants()
        { }
    }
}
