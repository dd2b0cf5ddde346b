/*
 * Turns the updater's command-line arguments into an UpdateRequest. Each "--key=value" argument is
 * split into a dictionary that ignores case. Required keys are then read strictly, and the auth
 * key loosely. Parse throws before any update work starts if a required key is missing or blank.
 */
using System;
using System.Collections.Generic;

namespace AppUpdater
{
    public static class CommandLineHelper
    {
        /// <summary>
        /// Parse tham số kiểu:
        /// AppUpdater.exe --url=https://.../update.zip --zip="D:\tmp\update.zip" --extract="D:\tmp\extract" --target="D:\app\myapp" --mainExe="D:\app\myapp\myapp.exe" --processNames="myapp,myapp2" --version="1.2.3.4"
        /// </summary>
        public static UpdateRequest Parse(string[] args)
        {
            // Keys match whatever their case, so "--Version=1.2" fills the "version" entry; a
            // repeated key keeps its last value.
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var arg in args ?? new string[0])
            {
                if (string.IsNullOrWhiteSpace(arg)) continue;
                if (!arg.StartsWith("--")) continue;

                var idx = arg.IndexOf('=');
                // Skips arguments with no '=' (IndexOf gives -1) and ones with an empty key such
                // as "--=x", where '=' sits at index 2.
                if (idx <= 2) continue;

                string key = arg.Substring(2, idx - 2).Trim();
                string value = arg.Substring(idx + 1).Trim().Trim('"');

                dict[key] = value;
            }

            return new UpdateRequest
            {
                DownloadUrl = GetString(dict, "url"),
                DownloadZipPath = GetString(dict, "zip"),
                ExtractFolder = GetString(dict, "extract"),
                TargetFolder = GetString(dict, "target"),
                MainExePath = GetString(dict, "mainExe"),
                ProcessNames = GetString(dict, "processNames"),
                NewVersion = GetString(dict, "version"),
                AuthorizationHeader = GetOptionalString(dict, "auth")
            };
        }

        private static string GetString(Dictionary<string, string> dict, string key)
        {
            // A key given with only whitespace counts as missing, and the exception message names
            // the argument with its "--" prefix.
            if (!dict.TryGetValue(key, out string value) || string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("Thiếu tham số --" + key);

            return value;
        }

        private static string GetOptionalString(Dictionary<string, string> dict, string key)
        {
            // Unlike GetString, an empty or blank value is returned as is; only an absent key
            // yields null.
            if (!dict.TryGetValue(key, out string value))
                return null;

            return value;
        }
    }
}
