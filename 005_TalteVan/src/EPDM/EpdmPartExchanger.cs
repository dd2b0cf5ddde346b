/*
 * Connects to a PDM vault, drives the part exchange dialog and offers static helpers that search,
 * copy and add vault files. RunExchangeDialog logs into the vault named in the global settings,
 * publishes the connection through the static EpdmVault property, reads the assembly data and then
 * shows the dialog modally. The static helpers and EpdmFilenames all rely on that shared
 * connection, so they only work after a successful RunExchangeDialog. SearchInVault looks for a
 * file whose card variable holds a given value, in either its current version or any version, and
 * makes sure the matching version is present locally before returning it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalteVan.Configuration;
using TalteVan.My.Resources.Languages;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using EPDM.Interop.epdm;
using SolidWorks.Interop.sldworks;

namespace TalteVan.EPDM
{
    internal sealed class EpdmPartExchanger
    {

        private readonly bool _debugMode;
        private readonly AppConfig _applicationSettings;

        /// <summary>
        /// Created once with a back reference to this exchanger and reused for every ShowDialog
        /// call.
        /// </summary>
        private readonly PartExchangeDialog _exchangeDialog;
        private SwxAssembly _swxAssembly;

        private static EdmVault5 _epdmVault;
        public static EdmVault5 EpdmVault
        {
            get { return _epdmVault; }
            private set { _epdmVault = value; }
        }

        public SwxAssembly SwxAssembly
        {
            get { return _swxAssembly; }
        }

        internal EpdmPartExchanger(AppConfig settings)
        {
            _debugMode = settings.LocalSettings.IsDebugMode;
            _applicationSettings = settings;
            _exchangeDialog = new PartExchangeDialog(this);
        }



        internal void RunExchangeDialog()
        {

            // The connection is replaced on each run; a failed login leaves EpdmVault null, which
            // the check below turns into an error message.
            EpdmVault = AutoConnectToEpdm(_applicationSettings.GlobalSettings.EpdmVaultName);

            if (EpdmVault == null)
            {
                MessageBox.Show(Language.Error_EpdmLoginFailed, Language.Error_EpdmLoginFailed_Header,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // A new assembly reader is built on each run and its data is read before the dialog is
            // shown, so the dialog sees the current state.
            _swxAssembly = new SwxAssembly(_debugMode);
            _swxAssembly.GetDialogData();


            _exchangeDialog.ShowDialog();
        }


        /// <summary>
        /// Creates a new vault object on every call and logs in automatically with the given vault
        /// name, passing 0 as the parent window handle; any exception, including a failed login,
        /// yields null.
        /// </summary>
        private static EdmVault5 AutoConnectToEpdm(string vaultName)
        {
            EdmVault5 epdmVault = null;

            try
            {

                if (epdmVault == null)
                {
                    epdmVault = new EdmVault5();

                }
                if (!epdmVault.IsLoggedIn)
                {
                    epdmVault.LoginAuto(vaultName, 0);
                }


            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception e = ex;
                epdmVault = null;
                ProjectData.ClearProjectError();
            }


            return epdmVault;
        }


        /// <summary>
        /// Returns the first result whose card variable searchVariable equals searchItem, or null.
        /// With onlyInLastVersion the value must be in the version the result reports; otherwise
        /// all versions are searched and the newest matching version is chosen. Either way a local
        /// copy is fetched when the local version differs.
        /// </summary>
        internal static SearchResult SearchInVault(string searchItem, string searchVariable, bool onlyInLastVersion)
        {

            IEdmSearch6 epdmSearch5 = (IEdmSearch6)EpdmVault.CreateSearch();

            // AllVersions is on exactly when older versions should be matched too.
            epdmSearch5.SetToken(EdmSearchToken.Edmstok_AllVersions, !onlyInLastVersion);
            epdmSearch5.FindFiles = true;
            epdmSearch5.FindFolders = false;

            object epdmFileCard6Path = searchVariable;
            object epdmFileCard6Value = searchItem;
            // The values are passed by ref as objects for the COM call and read back afterwards,
            // so the later comparisons use what the search left in them.
            epdmSearch5.AddVariable(ref epdmFileCard6Path, ref epdmFileCard6Value);
            searchItem = Conversions.ToString(epdmFileCard6Value);
            searchVariable = Conversions.ToString(epdmFileCard6Path);

            IEdmSearchResult5 epdmSearchResult = epdmSearch5.GetFirstResult();

            while (epdmSearchResult != null)
            {

                IEdmFile5 edmFile5 = (IEdmFile5)epdmSearchResult;

                SearchResult searchReturn = new SearchResult(epdmSearchResult);

                // Each search hit is checked again against the variable values rather than taken
                // as a match on its own; in all-versions mode a match in any version also counts.
                if (CheckFileVariable(edmFile5, searchReturn.FolderId, searchReturn.Version, searchVariable, searchItem) ||
                    (!onlyInLastVersion && FindVersion(edmFile5, searchVariable, searchItem) > -1))
                {
                    try
                    {
                        // Compares the wanted version with the one in the local cache to decide
                        // whether a copy must be fetched.
                        object parentFolder = epdmSearchResult.ParentFolderID;
                        int currentLocalVersion = edmFile5.GetLocalVersionNo(ref parentFolder);

                        if (onlyInLastVersion)
                        {
                            if (searchReturn.Version != currentLocalVersion)
                            {
                                object versionNo = 0;
                                object folderId = epdmSearchResult.ParentFolderID;
                                edmFile5.GetFileCopy(0, ref versionNo, ref folderId, 0, "");
                            }
                        }
                        else
                        {
                            // Version becomes the newest matching version while LatestVersion
                            // keeps the version count. Example: with 5 versions and the value in
                            // versions 2 and 3, Version is 3 and LatestVersion is 5.
                            int version = FindVersion((IEdmFile5)epdmSearchResult, searchVariable, searchItem);
                            if (version > -1)
                            {
                                searchReturn.Version = version;
                                if (searchReturn.Version != currentLocalVersion)
                                {
                                    object versionNo = version;
                                    object folderId = epdmSearchResult.ParentFolderID;
                                    edmFile5.GetFileCopy(0, ref versionNo, ref folderId, 0, "");
                                }
                            }
                        }

                        // The first usable hit ends the search; an exception while reading or
                        // copying skips to the next hit instead.
                        return searchReturn;
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }


                }

                epdmSearchResult = epdmSearch5.GetNextResult();
            }

            return null;
        }

        /// <summary>
        /// Walks the versions from CurrentVersion down to 1 in the file's first folder and returns
        /// the first, and so the newest, version whose variable equals the value, or -1 when none
        /// does. Names and values are compared as exact, case-sensitive strings, with the value
        /// read for the configuration @.
        /// </summary>
        private static int FindVersion(IEdmFile5 file, string variableName, string variableValue)
        {
            IEdmEnumeratorVariable7 epdmEnumeratorVariable7 =
                (IEdmEnumeratorVariable7)file.GetEnumeratorVariable("");

            int folderNum = file.GetNextFolder(file.GetFirstFolderPosition()).ID;

            object[] varObject = null;
            EdmGetVarData EGVD = new EdmGetVarData();
            string[] multiVal = null;


            for (int  epdmCounter = file.CurrentVersion; epdmCounter >= 1; epdmCounter = epdmCounter + -1)
            {
                file.GetFirstFolderPosition();
                epdmEnumeratorVariable7.GetVersionVars(epdmCounter, folderNum, out varObject, out multiVal, ref EGVD);

                foreach (object obj in varObject)
                {
                    IEdmVariableValue6 valueVar = (IEdmVariableValue6)obj;
                    if (valueVar.VariableName.Equals(variableName) &&
                        valueVar.GetValue("@").ToString().Equals(variableValue))
                    {
                        return epdmCounter;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Same comparison as FindVersion, but for one given version in one given folder.
        /// </summary>
        private static bool CheckFileVariable(IEdmFile5 file, int folderId, int version, string variableName, string variableValue)
        {
            // Get an array of the variables
            IEdmEnumeratorVariable7 epdmEnumeratorVariable7 = (IEdmEnumeratorVariable7)file.GetEnumeratorVariable("");

            object[] varObject = null;
            string[] multiVal = null;
            EdmGetVarData variableData = new EdmGetVarData();
            epdmEnumeratorVariable7.GetVersionVars(version, folderId, out varObject, out multiVal, ref variableData);
            foreach (object obj in varObject)
            {
                IEdmVariableValue6 valueVar = (IEdmVariableValue6)obj;
                if (valueVar.VariableName.Equals(variableName) &&
                    valueVar.GetValue("@").ToString().Equals(variableValue))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the file at filePath to the vault folder that matches its own directory, so that
        /// folder has to exist in the vault already.
        /// </summary>
        internal static void PutDocumentToVault(string filePath)
        {
            IEdmFolder5 fol = EpdmVault.GetFolderFromPath(Path.GetDirectoryName(filePath));
            fol.AddFile(0, filePath, "", 0);
        }


        /// <summary>
        /// Snapshot of one search hit: Version starts as the hit's version count, and LatestVersion
        /// keeps that count after SearchInVault may lower Version.
        /// </summary>
        public class SearchResult
        {
            public SearchResult(IEdmSearchResult5 sr)
            {
                Version = 0;
                LatestVersion = 0;
                File = sr.Path;
                FileId = sr.ID;
                FolderId = sr.ParentFolderID;
                int? nullable = (sr as IEdmEnumeratorVersion5)?.VersionCount;
                Version = (int) nullable;
                LatestVersion = Version;
            }

            private string _File;
            public string File
            {
                get { return _File; }
                set { _File = value; }
            }

            private int _Version;
            public int Version
            {
                get { return _Version; }
                set { _Version = value; }
            }

            private int _LatestVersion;
            public int LatestVersion
            {
                get { return _LatestVersion; }
                set { _LatestVersion = value; }
            }

            private int _FileId;
            public int FileId
            {
                get { return _FileId; }
                set { _FileId = value; }
            }

            private int _FolderId;
            public int FolderId
            {
                get { return _FolderId; }
                set { _FolderId = value; }
            }
        }



    }
}
