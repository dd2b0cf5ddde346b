/*
 * Runs InstallToolboxControls.exe under mono as a child process, then checks its standard output
 * and the toolbox file. Each line of the toolbox file is tab-separated, with the tab name first
 * and the control type second. Each test uses its own home folder, which Dispose deletes if the
 * program created it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace InstallToolbox.Tests
{
    // Runs the program as its user does (mono InstallToolboxControls.exe [option]); the Visual Studio
    // stand-in keeps its toolbox under XDG_DATA_HOME, which each test points at its own folder.
    public class InstallToolboxTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "vsstandin_" + Guid.NewGuid().ToString("N"));
        private string ToolboxFile => Path.Combine(home, "VisualStudio.DTE.9.0", "toolbox.txt");

        public void Dispose() { if (Directory.Exists(home)) Directory.Delete(home, true); }

        private string Run(params string[] args)
        {
            // The arguments are joined with spaces and not quoted. The working directory is the
            // test output folder, where the executable is expected.
            var psi = new ProcessStartInfo("mono", "InstallToolboxControls.exe " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            psi.EnvironmentVariables["XDG_DATA_HOME"] = home;
            using (var p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // stall the child.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Returns the distinct tab names, taken from the first tab-separated field of each line.
        /// </summary>
        private string[] Tabs() => File.ReadAllLines(ToolboxFile).Select(l => l.Split('\t')[0]).Distinct().ToArray();

        [Fact]
        public void Install_adds_the_tab_with_the_workbook_view_and_reports_it()
        {
            string output = Run("-r");
            Assert.Contains("'SpreadsheetGear 2017 DN2' holds SpreadsheetGear.Windows.Forms.WorkbookView", output);
            Assert.DoesNotContain("threw exception", output);
            Assert.Contains(File.ReadAllLines(ToolboxFile), l => l.StartsWith("SpreadsheetGear 2017 DN2\tSpreadsheetGear.Windows.Forms.WorkbookView\t"));
        }

        [Fact]
        public void Installing_again_keeps_one_tab()
        {
            // Running with no option and then with -R must still leave exactly one tab and one
            // WorkbookView line.
            Run();
            Run("-R");
            Assert.Equal(new[] { "SpreadsheetGear 2017 DN2" }, Tabs());
            Assert.Single(File.ReadAllLines(ToolboxFile), l => l.Contains("WorkbookView"));
        }

        [Fact]
        public void Uninstall_removes_the_tab()
        {
            Run("-r");
            string output = Run("-u");
            Assert.Contains("tab 'SpreadsheetGear 2017 DN2' deleted", output);
            // Uninstall leaves the toolbox file in place but empty.
            Assert.Empty(File.ReadAllLines(ToolboxFile));
        }

        [Fact]
        public void An_unknown_argument_prints_the_usage_and_changes_nothing()
        {
            string output = Run("-x");
            Assert.StartsWith("RegisterSGToolbox [option]", output);
            // An unknown option prints the usage first and never creates the toolbox file.
            Assert.False(File.Exists(ToolboxFile));
        }
    }
}
