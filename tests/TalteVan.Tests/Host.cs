using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SpreadsheetGear;
using TalteVan;
using TalteVan.MacroSheet;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalteVan.Tests
{
    /// <summary>
    /// The example's model (a plate and a bolt in a folder vault) with the add-in loaded, sheets in
    /// the workspace, and answers for the modal windows: each shown form is handed to the first
    /// responder for its type name (message boxes and the register screen are confirmed).
    /// </summary>
    internal sealed class Host : IDisposable
    {
        internal readonly string Workspace = Path.Combine(Path.GetTempPath(), "TalteVanTests", Guid.NewGuid().ToString("N"));
        internal readonly SldWorks Sw;
        internal readonly AssemblyDoc Asm;
        internal readonly List<string> Shown = new List<string>();
        internal readonly Dictionary<string, Action<Form>> Responders = new Dictionary<string, Action<Form>>();
        private readonly TalteVanAddin _addin = new TalteVanAddin();
        private readonly Form _cadWindow = new Form();
        private readonly Timer _timer = new Timer { Interval = 50 };
        private readonly HashSet<Form> _handled = new HashSet<Form>();
        private readonly HashSet<Form> _seen = new HashSet<Form>();

        internal Host()
        {
            Sw = TalteVanExample.Program.CreateCad(Workspace);
            Asm = (AssemblyDoc)Sw.ActiveDoc;
            ((Frame)Sw.Frame()).Handle = _cadWindow.Handle;
            Sw.LoadAddIn(_addin);
            var global = Main.Settings.GlobalSettings;
            global.SolrotiaMsWorkPath = Path.Combine(Workspace, "Sheets");
            global.EpdmVaultName = "Demo";
            global.EpdmSerialGenerator = "PartNo";
            Directory.CreateDirectory(global.SolrotiaMsWorkPath);
            _timer.Tick += (s, e) => Respond();
            Application.ThreadException += (s, e) => System.Console.Error.WriteLine("WINFORMS EXCEPTION " + e.Exception);
            _timer.Start();
        }

        internal MacroSheetMain Main { get { return MacroSheetMain.GetInstance(); } }

        private void Respond()
        {
            // A form is answered on the tick after it shows, once its modal loop runs.
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !_handled.Contains(f)).ToList())
            {
                if (_seen.Add(form)) continue;
                _handled.Add(form);
                var type = form.GetType().Name;
                Shown.Add(type + ": " + form.Text);
                Action<Form> respond;
                // Answered outside the timer's tick, so windows the answer opens get answered too.
                if (Responders.TryGetValue(type, out respond)) form.BeginInvoke(respond, form);
                else if (type == "MessageBoxForm") form.DialogResult = DialogResult.Yes;
                else if (type == "LicenseForm") form.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>Lets the windows' queued work run, the log's included.</summary>
        internal void Pump()
        {
            NLog.LogManager.Flush();
            for (var i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        internal Dimension Dim(string component, string name)
        {
            var c = ((object[])Asm.GetComponents(true)).Cast<Component2>().First(x => x.Name2 == component);
            return (Dimension)((ModelDoc2)c.GetModelDoc2()).Parameter(name);
        }

        /// <summary>A sheet made from the template with the given rows, linked to the assembly.</summary>
        internal void WriteSheet(string name, params string[][] rows)
        {
            var path = Path.Combine(Main.Settings.GlobalSettings.SolrotiaMsWorkPath, name + ".msf");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(TalteVanAddin).Assembly.Location), "Templates", "MasterSheet.msf"), path);
            var book = Factory.GetWorkbook(path);
            for (var r = 0; r < rows.Length; r++)
                for (var c = 0; c < rows[r].Length; c++)
                    book.Worksheets[1].Cells[r + 1, c].Value = rows[r][c];
            book.Save();
            book.Close();
            Asm.Extension.CustomPropertyManager[""].Add2("DPSMS_TYPE", (int)swCustomInfoType_e.swCustomInfoText, name);
        }

        public void Dispose()
        {
            _timer.Stop();
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) { if (form is Forms.ExcelAdmin admin) admin.ApiCall = true; form.Close(); }
            Sw.UnloadAddIn(_addin);
            _cadWindow.Dispose();
        }
    }
}
