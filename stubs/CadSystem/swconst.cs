// Stand-in for the CAD system's constant enums (swconst); only the members the add-in uses.
namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e { swDocNONE = 0, swDocPART = 1, swDocASSEMBLY = 2, swDocDRAWING = 3 }

    /// <summary>
    /// Unlike the real swSelectType_e, whose members are not numbered in sequence (swSelDIMENSIONS
    /// is 14 and swSelCOMPONENTS is 20), these values run from 0 to 8, so raw numbers from the CAD
    /// system won't match them.
    /// </summary>
    public enum swSelectType_e
    {
        swSelNOTHING = 0, swSelDIMENSIONS = 1, swSelSKETCHES = 2, swSelCOMPONENTS = 3, swSelBODYFEATURES = 4,
        swSelCONFIGURATIONS = 5, swSelCOMPPATTERN = 6, swSelMATES = 7, swSelFTRFOLDER = 8
    }

    public enum swDimensionParamType_e
    {
        swDimensionParamTypeUnknown = 0, swDimensionParamTypeDoubleLinear = 1, swDimensionParamTypeDoubleAngular = 2,
        swDimensionParamTypeInteger = 3
    }

    public enum swSaveAsVersion_e { swSaveAsCurrentVersion = 0 }
    public enum swSaveAsOptions_e { swSaveAsOptions_Silent = 1, swSaveAsOptions_Copy = 2 }

    public enum swComponentSuppressionState_e
    {
        swComponentSuppressed = 0, swComponentLightweight = 1, swComponentFullyResolved = 2, swComponentResolved = 3
    }

    public enum swCustomInfoType_e { swCustomInfoUnknown = 0, swCustomInfoText = 30 }
    public enum swTreeControlItemType_e { swFeatureManagerItem_Feature = 1, swFeatureManagerItem_Component = 2 }
    public enum swFeatureSuppressionAction_e { swSuppressFeature = 0, swUnSuppressFeature = 1 }
    public enum swInConfigurationOpts_e { swThisConfiguration = 1, swAllConfiguration = 2 }
    public enum swSetValueInConfiguration_e { swSetValue_InThisConfiguration = 1, swSetValue_InAllConfigurations = 2 }
    public enum swEditPartCommandStatus_e { swEditPartSuccessful = 0, swEditPartFailure = 1 }
}
