/*
 * Works out the target file name and directory for a component that is to be exchanged. It uses
 * the model custom properties named in the global settings, an optional serial generator setting
 * and a search in the connected vault. SetNewNameByPriority reads the model's path and properties
 * and fills the target fields of an EpdmExchangeData, while GetNewFilename and GetNewDirectory
 * return the same kind of values directly. Where a proposed name is checked against the vault,
 * GetNewFileInstanceName keeps changing it until a non-recursive search of the target folder finds
 * no file by that name. The vault reference is taken from EpdmPartExchanger when an instance is
 * built, so that connection must exist first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using EPDM.Interop.epdm;
using TalteVan.MacroSheet;
using TalteVan.SwxCommon;
using SolidWorks.Interop.sldworks;

namespace TalteVan.EPDM
{
    class EpdmFilenames
    {
        private readonly EdmVault5 _epdmVault;
        
        public EpdmFilenames()
        {
            // Copied once here; an instance built before RunExchangeDialog has connected keeps a
            // null vault even after the connection succeeds.
            _epdmVault = EpdmPartExchanger.EpdmVault;
        }
        private string _SerialGeneratorName;
        public string SerialGeneratorName
        {
            get { return _SerialGeneratorName; }
            set { _SerialGeneratorName = value; }
        }

        /// <summary>
        /// Liest die Dateinamen und Pfad Properties der Datei und schreibt diese in das exchangeData EpdmExchange Objekt.
        /// Eigenschaften werden nach Priorität gesetzt:
        /// 1. Eigenschaften SOLROTIA: Datei using Path und Datei using Name
        /// 2. Eigenschaften von SolidWorks: Datei using Path und Dateiname um eine (1) erhöhen 
        /// Liegt bereits eine Datei unter diesen Namen vor wird der Dateiname erhöht
        /// </summary>
        /// <param name="exchangeData"></param>
        /// <param name="activeChildModelDoc"></param>
        internal void SetNewNameByPriority(EpdmExchangeData exchangeData, ModelDoc2 activeChildModelDoc)
        {
            // The current document path supplies the fallback directory, the file name and the
            // extension used below.
            FileInfo info = new FileInfo(activeChildModelDoc.GetPathName());

            string saveNameProperty = SwxCustomProperties.GetPropertyValueFromModel(activeChildModelDoc,
                MacroSheetMain.GetInstance().Settings.GlobalSettings.FileNameProp);
            string savePathProperty = SwxCustomProperties.GetPropertyValueFromModel(activeChildModelDoc,
                MacroSheetMain.GetInstance().Settings.GlobalSettings.FilePathProp);

            SetNewNameByPriority(exchangeData, info, saveNameProperty,savePathProperty);
        }

        /// <summary>
        /// Dateinamengenerator von epdm mit Priorität:
        /// 1. SerialGenerator Name
        /// 2. Eigenschaften SOLROTIA: Datei using Name
        /// 3. Dateiname hochzählen.
        /// </summary>
        /// <param name="exchangeData"></param>
        /// <param name="childInfo"></param>
        /// <param name="saveNameProperty"></param>
        /// <param name="savePathProperty"></param>
        internal void SetNewNameByPriority(EpdmExchangeData exchangeData, FileInfo childInfo, string saveNameProperty, string savePathProperty)
        {

            // Re-read from the settings on every call, so a value set through the property only
            // lasts until the next call.
            SerialGeneratorName = MacroSheetMain.GetInstance().Settings.GlobalSettings.EpdmSerialGenerator;
            
            
            // A path property is taken as relative to the vault root, e.g. root C:\Vault and
            // property Parts\Steel give C:\Vault\Parts\Steel; without it the component stays in
            // its current directory. The directory is set first because the name checks below
            // search in it.
            if (savePathProperty.Length > 0)
            {
                string newPath = Path.Combine(_epdmVault.RootFolderPath, savePathProperty);
                exchangeData.ExchangeComponentDirectory = newPath;
            }
            else
            {
                exchangeData.ExchangeComponentDirectory = childInfo.DirectoryName;
            }


            // A configured generator wins over both properties: the name becomes the placeholder
            // text Generator<name>, and no uniqueness check is done here.
            if (SerialGeneratorName.Length > 0)
            {
                try
                {
                    exchangeData.ExchangeComponentName =
                        "Generator<" + SerialGeneratorName + ">";
                }

                catch (COMException ex)
                {
                    // Fallback inside the handler: the name property plus the current extension,
                    // renamed only when a file with that name already exists on disk in the target
                    // directory.
                    ProjectData.SetProjectError(ex);
                    COMException comException = ex;
                    exchangeData.ExchangeComponentName = saveNameProperty + childInfo.Extension;
                    if (File.Exists(Path.Combine(exchangeData.ExchangeComponentDirectory,
                        exchangeData.ExchangeComponentName)))
                    {
                        exchangeData.ExchangeComponentName =
                            GetNewFileInstanceName(exchangeData.ExchangeComponentDirectory,
                                exchangeData.ExchangeComponentName);
                    }
                    ProjectData.ClearProjectError();

                }
            }
            else if (saveNameProperty.Length > 0 || savePathProperty.Length > 0)
            {
                // Without a generator, a name property gives the name plus the current extension,
                // made unique in the vault folder; when only the path property is set, the current
                // file name is kept. If neither property nor a generator is set,
                // ExchangeComponentName is left as it was.
                if (saveNameProperty.Length > 0)
                {
                    exchangeData.ExchangeComponentName = saveNameProperty + childInfo.Extension;
                    exchangeData.ExchangeComponentName = GetNewFileInstanceName(
                        exchangeData.ExchangeComponentDirectory, exchangeData.ExchangeComponentName);
                }
                else
                {
                    // FileInfo.Name already includes the extension, e.g. A.sldprt.
                    exchangeData.ExchangeComponentName = childInfo.Name;
                }
            }
            
            
            
            
        }



        /// <summary>
        /// Returns filename unchanged if the folder search finds no file by that name; otherwise it
        /// builds numbered variants and searches again until one is free. Example: with A.sldprt
        /// taken the candidates are A (0).sldprt, then A (1).sldprt and so on; with Bracket
        /// (2).sldprt taken, the number in the parentheses is raised to Bracket (3).sldprt, then
        /// (4).
        /// </summary>
        internal string GetNewFileInstanceName(string pathname, string filename)
        {
            IEdmSearch5 epdmSearch5 = null;
            try
            {
                epdmSearch5 = _epdmVault.CreateSearch();
                epdmSearch5.FindFiles = true;
                epdmSearch5.FindFolders = false;
                epdmSearch5.FileName = filename;
                epdmSearch5.Recursive = false;
                // The folder is looked up by path; if the vault has no such folder, the start
                // folder is left at the search's default.
                if (_epdmVault.GetFolderFromPath(pathname) != null)
                {
                    epdmSearch5.StartFolderID =
                        _epdmVault.GetFolderFromPath(pathname).ID;

                }
            }
            catch (NullReferenceException ex)
            {
                // A null reference while building the search is swallowed and the method carries
                // on.
                ProjectData.SetProjectError(ex);
                NullReferenceException nullReferenceException = ex;
                ProjectData.ClearProjectError();
            }


            IEdmSearchResult5 searchResult = epdmSearch5.GetFirstResult();
            string newName = filename;
            // Counter for the appended suffix; it starts at 0 and only advances when a suffix is
            // built.
            ushort iterator = 0;

            while (searchResult != null)
            {

                // This tests the original filename rather than newName. Text between the
                // parentheses that is not a number falls back to the numbered variants.
                if (filename.Contains("(") & filename.Contains(")"))
                {
                    // Locates the first parenthesised text of the current candidate: lchar is just
                    // after the opening bracket and rchar is at the closing one.
                    ushort lchar = (ushort)(newName.IndexOf("(", StringComparison.InvariantCulture) + 1);
                    ushort rchar = (ushort)(newName.IndexOf(")", StringComparison.InvariantCulture));
                    ushort number;
                    if (UInt16.TryParse(newName.Substring(lchar, (ushort)(rchar - lchar)), out number))
                    {
                        // The replacement is textual, so every occurrence of the same bracketed
                        // number in the name is raised.
                        newName = newName.Replace("(" + number.ToString() + ")", "(" + (number + 1) + ")");
                    }
                    else
                    {
                        newName = Path.GetFileNameWithoutExtension(filename) + " (" + iterator + ")" +
                                  Path.GetExtension(filename);
                        iterator = (ushort)(iterator + 1);
                    }
                }
                else
                {
                    newName = Path.GetFileNameWithoutExtension(filename) + " (" + iterator + ")" +
                              Path.GetExtension(filename);
                    iterator = (ushort)(iterator + 1);
                }
                // Each new candidate is searched with the same settings; the loop ends at the
                // first candidate with no hit.
                epdmSearch5.FileName = newName;
                searchResult = epdmSearch5.GetFirstResult();


            }

            return newName;
        }





        /// <summary>
        /// Proposes a file name from the name property named in the settings, falling back to the
        /// component's current file name when the setting or the property value is empty. The
        /// result is then made unique in the component's current directory, not in any directory
        /// from the path property.
        /// </summary>
        internal string GetNewFilename(FileInfo childCompFileInfo, ModelDoc2 childModelDoc)
        {
            string saveNameProperty = MacroSheetMain.GetInstance().Settings.GlobalSettings.FileNameProp;   //Datei using Name
            string @returnValue = childCompFileInfo.Name;                 //eventuelles Ergebnis

            if (saveNameProperty.Length > 0)
            {
                string saveNameValue = SwxCustomProperties.GetPropertyValueFromModel(childModelDoc,
                    saveNameProperty);
                if (saveNameValue.Length > 0)
                {
                    @returnValue = saveNameValue + childCompFileInfo.Extension;
                }
            }

            @returnValue = GetNewFileInstanceName(childCompFileInfo.DirectoryName, @returnValue);

            return @returnValue;

        }




        /// <summary>
        /// Returns the path property value as stored, or the component's current directory when the
        /// setting or value is empty. Unlike SetNewNameByPriority it does not prefix the vault
        /// root, and no existence check is made.
        /// </summary>
        internal string GetNewDirectory(FileInfo childCompFileInfo, ModelDoc2 childModelDoc)
        {
            string saveNameProperty = MacroSheetMain.GetInstance().Settings.GlobalSettings.FilePathProp;
            string @returnValue = childCompFileInfo.DirectoryName;                                         //eventuelles Ergebnis

            if (saveNameProperty.Length > 0)
            {
                string saveNameValue = SwxCustomProperties.GetPropertyValueFromModel(childModelDoc,
                    saveNameProperty);
                if (saveNameValue.Length > 0)
                {
                    @returnValue =  saveNameValue;
                }
            }

            return @returnValue;

        }
    }
}
