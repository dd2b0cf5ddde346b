/*
 * Adds assembly references to the project open in the hosting IDE. GetCurrentDTE scans the COM
 * Running Object Table for the automation object registered by this same process. AddReference
 * walks from that object's active document to the containing VSProject, skips names already
 * referenced, and adds the rest from the folder above the executing assembly's Design folder.
 * Failures are swallowed, so callers get no signal either way.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using System.Reflection;
using VSLangProj;

namespace SpreadsheetGear.Design
{
    static class IDEAutomationHelper
    {
        [DllImport("ole32.dll")]
        private static extern void CreateBindCtx(int reserved, out IBindCtx ppbc);

        [DllImport("ole32.dll")]
        private static extern void GetRunningObjectTable(int reserved, out IRunningObjectTable prot);

        /// <summary>
        /// Matching ignores case and looks only at the end of each reference path. Any exception
        /// for one name moves on to the next name. An exception before the loop, such as one raised
        /// when there is no active document, ends the call with nothing added.
        /// </summary>
        public static void AddReference(string[] dllNames)
        {
            try
            {
                var vsProject = GetCurrentDTE().ActiveDocument.ProjectItem.ContainingProject.Object as VSProject;
                foreach (string dllName in dllNames)
                {
                    try
                    {
                        bool add = true;
                        foreach (Reference r in vsProject.References)
                        {
                            if (r.Path.ToLower().EndsWith(dllName.ToLower()))
                            {
                                add = false;
                                break;
                            }
                        }
                        if (add == true)
                        {
                            string currentAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                            int index = currentAssemblyPath.ToLower().LastIndexOf("/design/");
                            if (index >= 0)
                            {
                                currentAssemblyPath = currentAssemblyPath.Substring(0, index + 1);
                                System.Uri uri = new System.Uri(currentAssemblyPath);
                                string fullPath = uri.LocalPath + dllName;

                                vsProject.References.Add(fullPath);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when no entry matches. The display name must contain "VisualStudio.DTE" and
        /// end with ":" plus this process's id, for example ":4120" for process 4120. Only the IDE
        /// instance running this code is chosen.
        /// </summary>
        public static EnvDTE.DTE GetCurrentDTE()
        {
            string currentProcessID = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();

            IRunningObjectTable runningObjectTable;
            GetRunningObjectTable(0, out runningObjectTable);
            IEnumMoniker enumMoniker;
            runningObjectTable.EnumRunning(out enumMoniker);
            enumMoniker.Reset();
            IntPtr fetchedCount = IntPtr.Zero;
            IMoniker[] moniker = new IMoniker[1];
            // Fetches one moniker per call; any nonzero result ends the scan.
            while (enumMoniker.Next(1, moniker, fetchedCount) == 0)
            {
                IBindCtx bindCtx;
                CreateBindCtx(0, out bindCtx);
                string displayName;
                moniker[0].GetDisplayName(bindCtx, null, out displayName);
                if (displayName.Contains("VisualStudio.DTE") && displayName.EndsWith(":" + currentProcessID))
                {
                    object output;
                    runningObjectTable.GetObject(moniker[0], out output);
                    return (EnvDTE.DTE)output;
                }
            }

            return null;
        }
    }
}
