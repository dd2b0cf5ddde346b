/*
 * Shows modal option dialogs and returns the user's choice to the object data getters. Each method
 * reads the result after ShowDialog returns but still inside its using block, so the values are
 * taken before the form is disposed.
 */
using TalteVan.Forms;
using TalteVan.Forms.DialogEnums;
using TalteVan.MacroSheet;
using System;

namespace TalteVan.SwxObjectDataGetters
{
    public sealed class SwxObjectDataGetterDialogs
    {
        /// <summary>
        /// The private constructor means the class is used only through its static methods.
        /// </summary>
        private SwxObjectDataGetterDialogs()
        {
        }

        /// <summary>
        /// Item1 is the chosen option and Item2 the trimmed property text, which the component
        /// getters read only for user-defined properties.
        /// </summary>
        public static Tuple<AssemblyOptionsEnum, string> ShowComponentDialogAndGetChoice()
        {
            using (AssemblyOptionsDialog selectComponentDialog = new AssemblyOptionsDialog())
            {
                selectComponentDialog.ShowDialog();
                return new Tuple<AssemblyOptionsEnum, string>(selectComponentDialog.SelectedOption, selectComponentDialog.tbxPropertyValue.Text.Trim());
            }
        }

        public static DimensionOptionsEnum ShowDimensionDialogAndGetChoice()
        {
            using (DimensionOptionsDialog selectDimensionDialog = new DimensionOptionsDialog())
            {
                selectDimensionDialog.ShowDialog();
                return selectDimensionDialog.SelectedOption;
            }
        }

        /// <summary>
        /// Only part documents get the folder dialog. Any other active document type returns None
        /// without showing anything.
        /// </summary>
        public static FeatureFolderOptionsEnum ShowFeatureFolderDialogAndGetChoice()
        {
            switch (MacroSheetMain.GetInstance().ActiveDocumentType)
            {
                case SolidWorks.Interop.swconst.swDocumentTypes_e.swDocPART:
                    {
                        using (FeatureFolderOptionsDialog selectFolderDialog = new FeatureFolderOptionsDialog())
                        {
                            selectFolderDialog.ShowDialog();
                            return selectFolderDialog.SelectedOption;
                        }
                    }
                default:
                    {
                        return FeatureFolderOptionsEnum.None;
                    }
            }
        }
    }
}
