/*
 * Adds or removes a SpreadsheetGear toolbox tab in each Visual Studio version listed in Worker,
 * driving the IDE through its automation (DTE) object model. Main first registers Worker as the
 * thread's COM message filter. It then picks install or uninstall from the single command-line
 * argument, runs the matching Worker method, and revokes the filter in a finally block. While the
 * filter is registered, calls that the busy IDE rejects are retried instead of failing at once.
 * Each IDE version is handled in its own try block, so a failure is printed and the loop moves on.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;

namespace InstallToolboxControls
{
    [ComImport, Guid("00000016-0000-0000-C000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleMessageFilter
    {
        /// <summary>
        /// PreserveSig passes each int returned here back to COM unchanged instead of turning it
        /// into an exception.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);
 
        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);
 
        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }

    class Worker : IOleMessageFilter
    {
        const string TabName = "SpreadsheetGear 2017 DN2";

        /// <summary>
        /// Parallel to vsNames: entry i is the ProgID used to start an IDE, and vsNames[i] is the
        /// name printed if that attempt throws.
        /// </summary>
        string[] vsTypes = new string[] {
            "VisualStudio.DTE.9.0"
        };

        string[] vsNames = new string[] {
            "Visual Studio 2008"
        };

        [DllImport("ole32.dll")]
        private static extern int CoRegisterMessageFilter(
            IOleMessageFilter newFilter,
            out IOleMessageFilter oldFilter);

        /// <summary>
        /// COM activation and the message filter are used only on Windows NT platforms; elsewhere
        /// Register and Revoke return at once.
        /// </summary>
        static bool HasCom => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Visual Studio through COM where there is COM; elsewhere the stand-in of stubs/VisualStudio.
        /// </summary>
        static DTE CreateDte(string progId)
        {
            // If the ProgID is not registered, GetTypeFromProgID yields null and CreateInstance
            // throws, which the per-version catch in the callers reports.
            if (HasCom)
                return (DTE)Activator.CreateInstance(Type.GetTypeFromProgID(progId), true);
            return VisualStudioStandIn.StandInDte.Create(progId);
        }

        internal void RegisterControl()
        {
            for (int i = 0; i < vsTypes.Length; i++)
            {
                try
                {
                    DTE dte = CreateDte(vsTypes[i]);
                    try
                    {
                        // GetTempFileName creates a file such as tmpAB12.tmp, and its bare name
                        // becomes a folder under the temp path, e.g. C:\Temp\tmpAB12, because
                        // GetTempPath ends with a separator.
                        string randomName = Path.GetFileNameWithoutExtension(Path.GetTempFileName());
                        string projectPath = string.Format("{0}{1}", Path.GetTempPath(), randomName);
                        Solution2 sln = dte.Solution as Solution2;
                        string template = sln.GetProjectTemplate("WindowsApplication.zip", "CSharp");
                        try
                        {
                            // Passing false for the exclusive flag adds the C# Windows application
                            // project to the open solution instead of closing it first.
                            sln.AddFromTemplate(template, projectPath, "dummyproj", false);
                            ToolBox tbx = (ToolBox)dte.Windows.Item(EnvDTE.Constants.vsWindowKindToolbox).Object;
                            ToolBoxTab tab;
                            try
                            {
                                // Item throws when the tab is absent, and the empty catch absorbs
                                // that, so a rerun replaces an existing tab instead of adding a
                                // second one.
                                tab = tbx.ToolBoxTabs.Item(TabName);
                                if (tab != null)
                                {
                                    tab.Activate();
                                    tab.Delete();
                                }
                            }
                            catch { }
                            tab = tbx.ToolBoxTabs.Add(TabName);
                            tab.Activate();

                            string file = typeof(SpreadsheetGear.Windows.Forms.WorkbookView).Assembly.Location;
                            // Adds the .NET components found in the assembly that holds
                            // WorkbookView, located by its file path on disk.
                            tab.ToolBoxItems.Add(TabName, file, vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);
                        }
                        finally
                        {
                            // Runs even if adding the project or the toolbox items throws, and
                            // closes the solution without saving before the IDE quits.
                            dte.Solution.Close(false);
                        }
                    }
                    finally
                    {
                        dte.Quit();
                    }
                }
                catch (Exception ex)
                {
                    // Printing here instead of rethrowing lets the loop go on to the next IDE
                    // version.
                    Console.WriteLine("Register SpreadsheetGear controls into " + vsNames[i] + " toolbox threw exception\r\n" + ex.ToString());
                }
            }
        }

        internal void UnregisterControl()
        {
            for (int i = 0; i < vsTypes.Length; i++)
            {
                try
                {
                    DTE dte = CreateDte(vsTypes[i]);
                    // Uninstall opens no project; a missing tab makes Item throw, and the empty
                    // catch below absorbs that.
                    ToolBox tbx = (ToolBox)dte.Windows.Item(EnvDTE.Constants.vsWindowKindToolbox).Object;
                    try
                    {
                        ToolBoxTab tab = tbx.ToolBoxTabs.Item(TabName);
                        if (tab != null)
                        {
                            tab.Activate();
                            tab.Delete();
                        }
                    }
                    catch { }
                    dte.Quit();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Unregister SpreadsheetGear controls from " + vsNames[i] + " toolbox threw exception\r\n" + ex.ToString());
                }
            }
        }

        internal void Register()
        {
            if (!HasCom) return;
            IOleMessageFilter OldMF;
            // The filter applies to the calling thread, which Main marks STAThread; the previous
            // filter returned in OldMF is discarded.
            CoRegisterMessageFilter(this, out OldMF);
        }

        internal void Revoke()
        {
            if (!HasCom) return;
            IOleMessageFilter OldMF;
            // Passing null removes the filter registered by Register.
            CoRegisterMessageFilter(null, out OldMF);
        }

        public int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        {
            // Returning 0 accepts every incoming call.
            return 0;
        }

        /// <summary>
        /// A return of 100 or more asks COM to wait that many milliseconds and retry, so a rejected
        /// call is retried every 200 ms, while -1 cancels it and the caller sees an error.
        /// </summary>
        public int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            if (dwRejectType == 2)
            {
                // flag = SERVERCALL_RETRYLATER.
                return 200;
            }
            // Too busy; cancel call.
            return -1;
        }

        public int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            // Asks COM to keep waiting for the reply and to handle pending window messages in its
            // default way.
            return 2;
        }
    }

    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Worker worker = new Worker();
            worker.Register();
            try
            {
                bool install = true;
                // Runs at most once, since every path breaks or returns; with zero or two or more
                // arguments it is skipped and install stays true.
                while (args.Length == 1)
                {
                    if (args[0].Equals("-r", StringComparison.CurrentCultureIgnoreCase))
                        break;

                    if (args[0].Equals("-u", StringComparison.CurrentCultureIgnoreCase))
                    {
                        install = false;
                        break;
                    }

                    Console.WriteLine("RegisterSGToolbox [option]");
                    Console.WriteLine("\t-r\t\tRegisters SpreadsheetGear 2017 with the Visual Studio 2008 and / or Visual Studio 2010 Toolboxes.");
                    Console.WriteLine("\t-u\t\tUnregisters SpreadsheetGear 2017 with the Visual Studio 2008 and / or Visual Studio 2010 Toolboxes.");
                    Console.WriteLine("");
                    Console.WriteLine("If option is not specified, SpreadsheetGear 2017 is registered.");
                    return;
                }

                if (install)
                    worker.RegisterControl();
                else
                    worker.UnregisterControl();

                // Collects and finalizes unreferenced objects, including the COM wrappers created
                // above, while the message filter is still registered.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // Runs even after the usage text returns early, so the filter never outlives Main.
                worker.Revoke();
            }
        }
    }
}
