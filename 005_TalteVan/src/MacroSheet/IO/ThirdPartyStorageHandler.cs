using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace TalteVan.MacroSheet.IO
{
    public class ThirdPartyStorageHandler
    {
        /// <summary>
        /// The stream name identifies the local copy inside existing model documents; renaming it
        /// leaves previously stored copies unreachable.
        /// </summary>
        private const string StorageName = "DPSMSLocalMsfFile"; //do not change the Name from here
        private const int StatFlagNoName = 1;
        private SolidWorks.Interop.sldworks.ModelDoc2 _swModel;
        private IStream _comStream;

        public ThirdPartyStorageHandler()
        {
        }

        internal bool LoadLocalMacroSheet(ref string tempPathForLocalMacroSheet)
        {
            _swModel = MacroSheetMain.GetInstance().GetActiveModelDoc();
            // The false argument opens the storage for reading; it is released in the finally
            // block below.
            _comStream = (IStream) _swModel.IGet3rdPartyStorage(StorageName, false);

            var success = false;
            try
            {
                /* Important Note for new msf's: if local msf (streams in sw doc) have additional streams within, is has to be edited so that is becomes readable by excel
                    * If Excel is showing a message windows when opening local excel => 3rd partzstream has to be edited
                    */
                var status = new STATSTG();

                // StatFlagNoName skips returning the stream name; only the size is needed to size the
                // buffer.
                _comStream.Stat(out status, StatFlagNoName);
                // checked throws OverflowException if the stored stream exceeds int range instead of
                // truncating the length.
                var buffer = new byte[checked((int) status.cbSize)];

                _comStream.Read(buffer, checked((int) status.cbSize), new IntPtr());
                if ((buffer != null))
                {
                    var tempPath = Path.GetTempPath();

                    // The temp file name is fixed, so each load overwrites the previous extracted
                    // copy.
                    tempPathForLocalMacroSheet = Path.Combine(tempPath, "TempLocalMacroSheet.msf");
                    File.WriteAllBytes(tempPathForLocalMacroSheet, buffer);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                MacroSheetLog.WriteLogMessage("Error loading Local MacroSheet", NLog.LogLevel.Error, 0, ex);
            }
            finally
            {
                // Storage must be released even on failure, or later access to the same stream
                // from the document fails.
                _swModel.IRelease3rdPartyStorage(StorageName);
            }

            return success;
        }

        internal bool SaveLocalMacroSheet(string msfFilePath)
        {
            var result = false;

            // Returns false without touching the document when the source file is missing.
            if (!File.Exists(msfFilePath)) return result;

            _swModel = MacroSheetMain.GetInstance().GetActiveModelDoc();
            // The true argument opens the storage for writing.
            _comStream = (IStream) _swModel.IGet3rdPartyStorage(StorageName, true);

            try
            {
                //Das gleicht immer die Temp.msf mit der/dem richtigem MS ab

                var buffer = File.ReadAllBytes(msfFilePath);
                // Writes the whole file in one call; the result is true once Write returns without
                // throwing.
                _comStream.Write(buffer, buffer.Length, new IntPtr());
                result = true;
            }
            catch (Exception ex)
            {
                MacroSheetLog.WriteLogMessage("Error Saving Local MacroSheet", NLog.LogLevel.Error, 0, ex);
            }
            //wichtig: sonst kommt bei open der zip fehler
            finally
            {
                _swModel.IRelease3rdPartyStorage(StorageName);
            }

            return result;
        }
    }
}
