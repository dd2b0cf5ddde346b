/*
 * Central state for the add-in: one shared instance holds the SolidWorks application, settings,
 * license, the user and admin forms and the owner window for dialogs, and opens each UI on
 * request. Apart from the constructors, only GetActiveModelDoc updates ActiveDocumentType, so
 * other code that reads it, such as the sheet reader and the tree builder, sees a value only as
 * fresh as the last call to it. The Run methods call the registration screen before showing their
 * window, and dialogs are parented to the SolidWorks window once SetSwApp has received an
 * application.
 */
using TalteVan.Helper;
using NLog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using SOLROTIA.FrameWork.Common;
using TalteVan.Configuration;
using TalteVan.EPDM;
using TalteVan.Forms;
using TalteVan.My.Resources.Languages;
using TalteVan.SwxCommon;
using Application = System.Windows.Forms.Application;

namespace TalteVan.MacroSheet
{
    public sealed class MacroSheetMain
    {
        private readonly AppConfig _settings;
        private License _license;
        
        private readonly ExternalAccess _external;
        private readonly ExcelUser _userUi;
        private ExcelAdmin _adminUi;
        private SldWorks _swApp;
        private swDocumentTypes_e _activeDocumentType;
        /// <summary>
        /// Set true when the admin UI opens and false when the user UI runs, and keeps its last
        /// value afterwards.
        /// </summary>
        private bool _clickedAdminMode;
        private EpdmPartExchanger _epdmPartExchanger;
        /// <summary>
        /// Both windows are set only by SetSwApp with a non-null application, and stay null until
        /// then.
        /// </summary>
        private Win32Window _solidWorksWindow;
        private Win32Window _ownerWindow;

        public AppConfig Settings { get { return _settings; } }
        public SldWorks SwApp { get { return _swApp; } }
        public swDocumentTypes_e ActiveDocumentType { get { return _activeDocumentType; } private set { _activeDocumentType = value; } }
        public bool ClickedAdminMode { get { return _clickedAdminMode; } private set { _clickedAdminMode = value; } }

        public License License
        {
            get
            {
                if (_license == null)
                {
                    // Built once from the settings' application ID and stored key plus a key
                    // computed for this computer; a later change to LicenseKey in the settings
                    // does not rebuild it.
                    _license = new License(Settings.LocalSettings.ApplicationIdTest,
                        License.GetKey1ForComputer(true), Settings.LocalSettings.LicenseKey);
                }

                return _license;
            }
        }

        internal ExcelAdmin AdminUi { get { return _adminUi; } }

        private static MacroSheetMain _instance;

        /// <summary>
        /// Clears the shared reference so the next GetInstance builds a new object; references
        /// already held keep the old one.
        /// </summary>
        public void DestroyInstance()
        {
            _instance = null;
        }

        public static MacroSheetMain GetInstance()
        {
            // The lazily created instance uses the parameterless constructor, so SwApp stays null
            // until SetSwApp is called on it.
            if (_instance == null)
            {
                _instance = new MacroSheetMain();
            }

            return _instance;
        }

        public void SetSwApp(SldWorks solidWorks)
        {
            // A null argument is ignored, and the previous application and windows are kept.
            if (solidWorks != null)
            {
                _swApp = solidWorks;
                _solidWorksWindow = new Win32Window(_swApp);
                // This owner window, built from the SolidWorks window handle, is passed to Show
                // and ShowDialog so the add-in's forms are owned by SolidWorks.
                _ownerWindow = new Win32Window(_solidWorksWindow.Handle);
            }
        }

        public MacroSheetMain()
        {
            _settings = new AppConfig();
            _external = new ExternalAccess();
            _userUi = new ExcelUser();
            _activeDocumentType = swDocumentTypes_e.swDocNONE;
        }

        public MacroSheetMain(SldWorks swApp)
        {
            _settings = new AppConfig();
            _external = new ExternalAccess();
            _userUi = new ExcelUser();
            _activeDocumentType = swDocumentTypes_e.swDocNONE;

            _swApp = swApp;
            SetSwApp(_swApp);
        }

        public ModelDoc2 GetActiveModelDoc()
        {
            var modelDoc2 = (ModelDoc2)SwApp.ActiveDoc;
            if (modelDoc2 != null)
            {
                var modelDoctType = ((IModelDoc2)modelDoc2).GetType();
                // GetType returns an int, and only assemblies and parts are mapped; any other
                // type, such as a drawing, leaves ActiveDocumentType at its previous value, while
                // no open document sets it to swDocNONE.
                switch (modelDoctType)
                {
                    case (int)swDocumentTypes_e.swDocASSEMBLY:
                        ActiveDocumentType = swDocumentTypes_e.swDocASSEMBLY;
                        break;
                    case (int)swDocumentTypes_e.swDocPART:
                        ActiveDocumentType = swDocumentTypes_e.swDocPART;
                        break;
                }
            }
            else
            {
                ActiveDocumentType = swDocumentTypes_e.swDocNONE;
            }

            return modelDoc2;
        }

        public CustomPropertyManager GetActiveCustomPropMan()
        {
            // Going through GetActiveModelDoc also refreshes ActiveDocumentType as a side effect.
            var modelDoc2 = GetActiveModelDoc();
            CustomPropertyManager customPropertyManager = null;

            if (modelDoc2 != null)
                customPropertyManager = modelDoc2.Extension.CustomPropertyManager[""];


            return customPropertyManager;
        }

        public SelectionMgr GetActiveSelectionMan()
        {
            var modelDoc2 = GetActiveModelDoc();
            SelectionMgr selectionManager = null;

            if (modelDoc2 != null)
                selectionManager = (SelectionMgr) modelDoc2.SelectionManager;

            return selectionManager;
        }

        /// <summary>
        /// Runs only in Unregistered license mode. It stores a serial number that registration returned if
        /// it differs from the saved key.
        /// </summary>
        private void ShowAnnoyingRegisterScreen()
        {
            if (Settings.LocalSettings.LicenseMode == LocalSettings.LicenseModeEnum.Unregistered)
            {
                // Make sure that in all settings forms the selected language will be used
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.LocalSettings.Language);

                SplashScreen.Register(
                    Settings.LocalSettings.ApplicationIdTest,
                    Language.MenuHint,
                    My.MyProject.Application.Info.Version.ToString(),
                    My.MyProject.Application.Info.Copyright,
                    License, Thread.CurrentThread.CurrentUICulture, this);

                if (License.Sn.Length > 0 & !Settings.LocalSettings.LicenseKey.Equals(License.Sn))
                {
                    Settings.LocalSettings.LicenseKey = License.Sn;
                    Settings.LocalSettings.Save();
                }
            }
        }

        public void RunAdminUi()
        {
            RunAdminUi(false);
        }

        private void RunAdminUi(bool saveMacroSheetAfterWindowIsLoaded)
        {
            // Only one admin form may be open; a call while one is open does nothing, not even
            // setting ClickedAdminMode.
            var isOpened = Application.OpenForms.OfType<ExcelAdmin>().Any();

            if (!isOpened)
            {
                ClickedAdminMode = true;

                _adminUi = new ExcelAdmin(saveMacroSheetAfterWindowIsLoaded);
                // The log panel starts collapsed, and WriteLogMessage expands it when a message is
                // written.
                _adminUi.scExcelAndLogAndToolstrip.Panel2Collapsed = true;

                ShowAnnoyingRegisterScreen();

                // Shown modeless, so the call returns while the form stays open.
                AdminUi.Show(_ownerWindow);
            }
        }

        internal void RestartAdminUi()
        {
            // Closes the current admin form and opens a new one with the constructor flag set to
            // true; the public RunAdminUi always passes false.
            _adminUi.Close();
            RunAdminUi(true);
        }

        public void RunUserUi()
        {
            ClickedAdminMode = false;

            // The same user form instance is reused on every call; a form shown with ShowDialog is
            // hidden rather than disposed when closed, so it can be shown again.
            _userUi.scTableLog.Panel2Collapsed = true;
            
            ShowAnnoyingRegisterScreen();
            _userUi.ShowDialog(_ownerWindow);
        }

        public void RunPartExchangeUi()
        {
            // Called for its side effect of refreshing _activeDocumentType before the check below.
            GetActiveModelDoc();

            if (_activeDocumentType == swDocumentTypes_e.swDocASSEMBLY)
            {
                var macroSheetName = SwxCustomProperties.GetMacroSheetProperty(
                    MacroSheetConstants.PropertySolrotiaMsCompname);

                var rootComponent = GetActiveModelDoc().ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);

                // The exchange is refused when the stored component-name property is non-empty and
                // equals the root component's name exactly (ordinal, case-sensitive); an empty
                // property always lets it through.
                if (macroSheetName.Length > 0 
                    & string.Compare(macroSheetName, rootComponent.Name2, StringComparison.Ordinal) == 0)
                {
                    MessageBox.Show(
                        Language.Error_CantExchangeMasterParts,
                        Language.Error_CantExchangeMasterParts_Header,                       
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
                else
                {
                    // A new exchanger is created from the current settings on every call.
                    _epdmPartExchanger = new EpdmPartExchanger(_settings);
                    ShowAnnoyingRegisterScreen();
                    _epdmPartExchanger.RunExchangeDialog();
                }
            }
            else
            {
                MessageBox.Show(
                    Language.Info_WorksOnlyInAssemblies,
                    Language.Info_WorksOnlyInAssemblies_Header,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);              
            }
        }

        public void RunOptionsUi()
        {
            // Opens the settings editor modally, unless one is already open.
            var isOpened = Application.OpenForms.OfType<SettingsEditor>().Any();
            if (!isOpened)
            {
                var settingsEditor = new SettingsEditor();
                ShowAnnoyingRegisterScreen();
                settingsEditor.ShowDialog(_ownerWindow);
            }
        }

        internal void CopyMasterAssembly(string copyPath, string newMasterSheetName = "")
        {
            var modelDoc2 = GetActiveModelDoc();

            // Save it under chosen file name:
            var modelDocExtension = modelDoc2.Extension;
            var errors = 0;
            var warnings = 0;

            // Silently writes the active assembly to copyPath in the current format; on failure a
            // warning is logged and no macro sheet is copied.
            if (!modelDocExtension.SaveAs(copyPath, (int)swSaveAsVersion_e.swSaveAsCurrentVersion,
                (int)swSaveAsOptions_e.swSaveAsOptions_Silent, null, ref errors, ref warnings))
            {
                MacroSheetLog.WriteLogMessage(Language.Warning_MasterAssemblyCouldntBeCopied, LogLevel.Warn);
                return;
            }

            // Find matching macro sheet and copy it as well
            var macroSheetType = SwxCustomProperties.GetPropertyValueFromModel(
                modelDoc2, MacroSheetConstants.PropertySolrotiaMsType);

            var macroSheetPath = Settings.GlobalSettings.SolrotiaMsWorkPath;
            // The matching sheet is found through the assembly's type property, so a type of Frame
            // looks for Frame.msf in the global work path.
            var file = new FileInfo(Path.Combine(macroSheetPath, (macroSheetType + ".msf")));

            if (file.Exists)
            {
                var extension = ".msf";
                // The new sheet name defaults to copyPath's file name without extension, so a copy
                // saved as Frame2 gives Frame2.msf, unless newMasterSheetName is non-empty.
                var newFileName = Path.GetFileNameWithoutExtension(copyPath);
                if (newMasterSheetName.Length > 0)
                {
                    newFileName = newMasterSheetName;
                }
                var newFullPath = Path.Combine(
                    macroSheetPath, (newFileName + extension));
                // Overwrites any existing sheet of that name, then points the saved assembly's
                // type property at the new name so that it uses its own sheet.
                file.CopyTo(newFullPath,true);
                SwxCustomProperties.WriteProperty(modelDoc2, MacroSheetConstants.PropertySolrotiaMsType, newFileName);
                // Save newly saved document again
                modelDoc2.Save3((int)swSaveAsOptions_e.swSaveAsOptions_Silent, ref errors,
                    ref warnings);
            }
            else
            {
                // Without a matching sheet, the saved assembly copy still stands and only an info
                // message is logged.
                MacroSheetLog.WriteLogMessage(Language.Info_NoMatchingMacroSheetForThisFile, LogLevel.Info);
            }
        }

        public void WriteValuesToMacroSheet(System.Collections.Generic.Dictionary<string, string> cellsAndValues)
        {
            _external.WriteValuesToSheet(cellsAndValues);
        }

        public void RefreshModel()
        {
            _external.RefreshModel();
        }
    }
}
