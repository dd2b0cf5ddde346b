using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EPDM.Interop.epdm;
using SOLROTIA.FrameWork.SolidWorks.Enums;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using TalteVan.MacroSheet;
using TalteVan.My.Resources.Languages;
using TalteVan.SwxCommon;

namespace TalteVan.EPDM
{
    /// <summary>
    /// The exchange engine behind the part exchange dialog. GetDialogData lists the components of
    /// the active assembly, each with what the vault offers for its UIID: a component whose UIID
    /// names another vault file starts as Exchange. ProcessExchanges carries out the chosen
    /// actions: exchange against the vault file, or save as a new file (named by the vault's
    /// serial number generator or by the user), replace the component with it and add it to the
    /// vault; then it saves the assembly.
    /// </summary>
    internal sealed class SwxAssembly
    {
        private const string GeneratorPrefix = "Generator<";
        private readonly bool _debugMode;
        private readonly List<EpdmExchangeData> _exchangeDataList = new List<EpdmExchangeData>();
        private readonly Dictionary<EpdmExchangeData, Component2> _components = new Dictionary<EpdmExchangeData, Component2>();

        public SwxAssembly(bool debugMode)
        {
            _debugMode = debugMode;
        }

        public bool DebugMode { get { return _debugMode; } }

        /// <summary>One entry per component; Id and Parent nest them as in the assembly.</summary>
        public List<EpdmExchangeData> ExchangeDataList { get { return _exchangeDataList; } }

        public void GetDialogData()
        {
            _exchangeDataList.Clear();
            _components.Clear();
            var rootComponent = MacroSheetMain.GetInstance().GetActiveModelDoc().ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);
            AddChildren(rootComponent, "");
        }

        private void AddChildren(Component2 parent, string parentId)
        {
            foreach (Component2 component in (object[])parent.GetChildren())
            {
                var data = CreateExchangeData(component, parentId);
                _exchangeDataList.Add(data);
                _components.Add(data, component);
                AddChildren(component, data.Id);
            }
        }

        /// <summary>
        /// Prepares the save-as choice first, so the dialog finds it when the user switches to it,
        /// then settles on the starting action.
        /// </summary>
        private EpdmExchangeData CreateExchangeData(Component2 component, string parentId)
        {
            var settings = MacroSheetMain.GetInstance().Settings.GlobalSettings;
            var file = new FileInfo(component.GetPathName());
            var data = new EpdmExchangeData
            {
                Id = component.GetSelectByIDString(),
                Parent = parentId,
                SelectionString = component.GetSelectByIDString(),
                ComponentName = file.Name,
                ComponentDirectory = file.DirectoryName,
                FileExtension = file.Extension,
                Action = Language.Action_NoChanges
            };

            var model = (ModelDoc2)component.GetModelDoc2();
            if (model == null)
            {
                // A suppressed component has no model to save or exchange.
                data.ActionPossible = ActionPossible.NoActions;
                return data;
            }

            var isAssembly = data.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase);
            data.SwitchState(ExchangeAction.SaveAsGenerateNumber);
            new EpdmFilenames().SetNewNameByPriority(data, model);
            data.Action = isAssembly ? Language.Action_SaveAs_Assembly : Language.Action_SaveAs;

            data.Uiid = SwxCustomProperties.GetPropertyValueFromModel(model, settings.UiidInProperties);
            if (data.Uiid.Length == 0)
            {
                data.SwitchState(ExchangeAction.NoUiid);
                data.Action = Language.Action_FileHasNoUiid;
                data.ActionPossible = ActionPossible.OnlySaveAsGenerateNumber;
                return data;
            }

            var found = EpdmPartExchanger.SearchInVault(data.Uiid, settings.UiidInEpdm, settings.OnlyInLastVersion);
            string reason = null;
            if (found == null)
                reason = isAssembly ? Language.Action_NoChanges_Assembly : Language.Action_NoChanges;
            else if (string.Equals(Path.GetFullPath(found.File), file.FullName, StringComparison.OrdinalIgnoreCase))
                reason = Language.Action_FileHasSameUiid;
            else if (!string.Equals(Path.GetExtension(found.File), data.FileExtension, StringComparison.OrdinalIgnoreCase))
                reason = Language.Action_DifferentFiletypes;

            if (reason != null)
            {
                data.SwitchState(ExchangeAction.NoChanges);
                data.Action = reason;
                data.ActionPossible = ActionPossible.OnlySaveAsGenerateNumber;
            }
            else
            {
                data.SwitchState(ExchangeAction.Exchange);
                data.ExchangeComponentName = Path.GetFileName(found.File);
                data.ExchangeComponentDirectory = Path.GetDirectoryName(found.File);
                data.Action = Language.Action_Exchange;
            }
            return data;
        }

        /// <summary>
        /// Locked entries (inside an assembly that is exchanged as a whole) are left alone. The
        /// assembly is saved when all entries are done.
        /// </summary>
        public void ProcessExchanges()
        {
            var model = MacroSheetMain.GetInstance().GetActiveModelDoc();
            foreach (var data in _exchangeDataList)
            {
                if ((data.ActionIndex & ExchangeAction.Locked) != 0) continue;
                switch (data.ActionIndex)
                {
                    case ExchangeAction.Exchange:
                        ReplaceComponent(model, data, Path.Combine(data.ExchangeComponentDirectory, data.ExchangeComponentName));
                        break;
                    case ExchangeAction.SaveAsGenerateNumber:
                    case ExchangeAction.SaveAsName:
                        SaveAsNewFile(model, data);
                        break;
                }
            }

            var errors = 0;
            var warnings = 0;
            if (!model.Save3((int)swSaveAsOptions_e.swSaveAsOptions_Silent, ref errors, ref warnings))
                MessageBox.Show(Language.Error_FileCouldNotBeSaved, Language.Error_CouldNotSaveComponentToPath_Header, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private static bool ReplaceComponent(ModelDoc2 model, EpdmExchangeData data, string newPath)
        {
            var replaced = model.Extension.SelectByID2(data.SelectionString, MacroSheetConstants.SelectByIdComponent, 0, 0, 0, false, 0, null, 0)
                           && ((AssemblyDoc)model).ReplaceComponents(newPath, string.Empty, false, true);
            model.ClearSelection2(true);
            if (!replaced)
                MessageBox.Show(Language.Error_CouldNotReplaceReferencedDocument, Language.Error_CouldNotReplaceReferencedDocument_Header, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return replaced;
        }

        /// <summary>
        /// A "Generator&lt;name&gt;" file name takes the next number of that serial number
        /// generator; a name already in the vault folder gets a free variant.
        /// </summary>
        private void SaveAsNewFile(ModelDoc2 model, EpdmExchangeData data)
        {
            var componentModel = (ModelDoc2)_components[data].GetModelDoc2();
            var fileName = data.ExchangeComponentName;
            if (fileName.StartsWith(GeneratorPrefix, StringComparison.Ordinal))
            {
                var generator = fileName.Substring(GeneratorPrefix.Length).TrimEnd('>');
                var serialNumbers = (IEdmSerNoGen7)EpdmPartExchanger.EpdmVault.CreateUtility(EdmUtility.EdmUtil_SerNoGen);
                fileName = serialNumbers.GenerateSerNo(generator) + data.FileExtension;
            }
            var filenames = new EpdmFilenames();
            fileName = filenames.GetNewFileInstanceName(data.ExchangeComponentDirectory, fileName);
            var newPath = Path.Combine(data.ExchangeComponentDirectory, fileName);

            var errors = 0;
            var warnings = 0;
            if (componentModel == null || !componentModel.Extension.SaveAs(newPath, (int)swSaveAsVersion_e.swSaveAsCurrentVersion,
                    (int)(swSaveAsOptions_e.swSaveAsOptions_Silent | swSaveAsOptions_e.swSaveAsOptions_Copy), null, ref errors, ref warnings))
            {
                MessageBox.Show(string.Format(Language.Error_CouldNotSaveComponentToPath, Environment.NewLine, newPath),
                    Language.Error_CouldNotSaveComponentToPath_Header, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (!ReplaceComponent(model, data, newPath)) return;
            try
            {
                EpdmPartExchanger.PutDocumentToVault(newPath);
            }
            catch (Exception)
            {
                MessageBox.Show(Language.Info_FileIsNotInEpdmVault, Language.Info_FileIsNotInEpdmVault_Header, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
