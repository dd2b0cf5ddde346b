using System;
using System.IO;

namespace Sysatro.Dorvoza.FileLib
{
    /// <summary>
    /// Every member returns a result or an error message instead of throwing, except RelativePath,
    /// whose Uri constructors throw on relative or malformed input.
    /// </summary>
    public static class FileExt
    {

        /// <summary>
        /// Return relative path from the reference path to the full path.
        /// See [StackOverflow] http://stackoverflow.com/questions/480426/how-to-calculate-relative-path-from-2-absolute-paths/12562367#12562367
        /// </summary>
        /// <param name="fulPath">
        /// Path to convert to a relative offset
        /// </param> 
        /// <param name="refPath">
        /// Path to use as reference to produce the difference
        /// </param>
        /// <returns>
        /// String containing the relative offset
        /// </returns>
        public static string RelativePath(string fulPath, string refPath)
        {
            // Both arguments must be absolute paths or URIs; a relative string makes the Uri
            // constructor throw UriFormatException.
            var path1 = new Uri(fulPath);
            // A reference folder needs a trailing separator, because MakeRelativeUri resolves
            // against the last segment; "C:\a\b" and "C:\a\b\" give different results.
            var path2 = new Uri(refPath);

            // decode URI here to handle cases like Url encoded space-characters (%20)
            return Uri.UnescapeDataString(path2.MakeRelativeUri(path1).ToString());
        }

        /// <summary>
        /// Read all data from a file handling errors by a user base calling function.
        /// </summary>
        /// <param name="file">
        /// File to be read
        /// </param>
        /// <returns>
        /// Returns the data read; NULL if an error occurs
        /// </returns>
        public static string ReadFile(this string file)
        {
            // The message is discarded, so a caller of this overload sees only the null return.
            string junk;
            return ReadFile(file, out junk);
        }

        /// <summary>
        /// Read all data from a file handling errors by a user base calling function.
        /// </summary>
        /// <param name="file">
        /// File to be read
        /// </param>
        /// <param name="error">
        /// Receives the IO error string; empty if no error occurs
        /// </param>
        /// <returns>
        /// Returns the data read; NULL if an error occurs (see error for exception message)
        /// </returns>
        public static string ReadFile(this string file, out string error)
        {
            StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(file);
                // The error is set to empty before reading, so a failure inside ReadToEnd still
                // replaces it with the exception message.
                error = "";
                return sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
            finally
            {
                // Null when the constructor threw, so there is nothing to close.
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Write all data to a file handling errors by a user base calling function.
        /// </summary>
        /// <param name="file">
        /// File to be written
        /// </param>
        /// <param name="data">
        /// Data to be written
        /// </param>
        /// <returns>
        /// Returns true if the write is successful; otherwise false
        /// </returns>
        public static bool WriteFile(this string file, string data)
        {
            // The message is discarded; only the false return reports a failure.
            string junk;
            return WriteFile(file, data, out junk);
        }

        /// <summary>
        /// Write all data to a file handling errors by a user base calling function.
        /// </summary>
        /// <param name="file">
        /// File to be written
        /// </param>
        /// <param name="data">
        /// Data to be written
        /// </param>
        /// <param name="error">
        /// Receives the IO error string; empty if no error occurs
        /// </param>
        /// <returns>
        /// Returns true if the write is successful; otherwise false
        /// </returns>
        public static bool WriteFile(this string file, string data, out string error)
        {
            StreamWriter sw = null;
            try
            {
                // This StreamWriter constructor overwrites any existing file rather than
                // appending.
                sw = new StreamWriter(file);
                sw.Write(data);
                sw.Flush();
                error = "";
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
            finally
            {
                // Data is already flushed in the try block, so a write error there is reported
                // through error; Close here releases the file.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }
    }
}
