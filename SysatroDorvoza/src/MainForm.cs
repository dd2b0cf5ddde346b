using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.OutSsg;
using Sysatro.Dorvoza.PluLib;

namespace Sysatro.Dorvoza
{
    /// <summary>
    /// Dorvoza++ main window: the output workbook in the first tab, one tab per plug-in, a status
    /// bar; the plug-ins' requests on the model are answered here through SsgOutput.
    /// </summary>
    public class MainForm : Form
    {
        public const string ChartName = "Sim.Chart";

        /// <summary>The folder of the program, with the output workbook, the default model and PlugIns.</summary>
        public static readonly string Home = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        public readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
        public readonly WorkbookView View = new WorkbookView { Dock = DockStyle.Fill };
        public readonly ToolStripStatusLabel StatusText = new ToolStripStatusLabel { TextAlign = ContentAlignment.MiddleLeft };
        public readonly ToolStripProgressBar ProgressBar = new ToolStripProgressBar();
        public readonly PlugMan PlugMan;
        public TWorkModel Model;
        public SsgOutput Output;

        public MainForm(string modelFile)
        {
            Text = "Dorvoza++";
            Size = new Size(1200, 800);
            var status = new StatusStrip();
            status.Items.AddRange(new ToolStripItem[] { StatusText, ProgressBar });
            var page = new TabPage("Output");
            page.Controls.Add(View);
            Tabs.TabPages.Add(page);
            Controls.Add(Tabs);
            Controls.Add(status);

            View.ActiveWorkbookSet.Workbooks.Close();
            View.ActiveWorkbookSet.Workbooks.Open(Path.Combine(Home, "Dorvoza++.xlsx"));

            PlugMan = new PlugMan(Tabs);
            PlugMan.Load += OnLoad;
            PlugMan.Build += OnBuild;
            PlugMan.Comm += OnComm;
            PlugMan.Status += OnStatus;
            PlugMan.Progress += OnProgress;
            PlugMan.LoadPlugIns(Path.Combine(Home, "PlugIns"));
            Shown += (sender, e) => Open(modelFile);
        }

        /// <summary>Loads the model file and simulates it.</summary>
        public void Open(string modelFile)
        {
            try
            {
                PlugMan.DoLoad(File.ReadAllText(modelFile), ref Model);
                PlugMan.DoComm("Simulate");
                PlugMan.DoStatus(String.Format("{0}: simulated.", modelFile));
            }
            catch (Exception ex)
            {
                PlugMan.DoStatus(String.Format("ERROR: {0} [{1}]", modelFile, ex.Message));
            }
        }

        /// <summary>A model given as XML replaces the current one.</summary>
        string OnLoad(string xml, ref TWorkModel model)
        {
            model = TWorkModel.CreateFromXMLString(xml);
            model.Build();
            model.Simulator.SmartXend();
            Adopt(model);
            return model.Name;
        }

        /// <summary>A plug-in gets the current model on entering its tab and hands it back on leaving.</summary>
        string OnBuild(ref TWorkModel model, bool update)
        {
            if (!update)
                model = Model;
            else if (model != null && model != Model)
                Adopt(model);
            return null;
        }

        void Adopt(TWorkModel model)
        {
            Model = model;
            // the plug-ins' settings travel with the model
            if (model.AppXML == null)
                model.AppXML = new Dictionary<string, string>();
            PlugMan.AppXML = model.AppXML;
            Output = new SsgOutput(model, View, ChartName);
        }

        /// <summary>
        /// "Update" (the model was changed), "Simulate", "Store,&lt;file&gt;,&lt;label&gt;" (the
        /// observed curves, labelled, appended to an ECX file), "Load,&lt;file&gt;[,clear]".
        /// </summary>
        void OnComm(PlugEventArgs e)
        {
            string[] cmd = e.Data.ToString().Split(new[] { ',' }, 3);
            switch (cmd[0])
            {
                case "Update":
                    Output = new SsgOutput(Model, View, ChartName);
                    break;
                case "Simulate":
                    // the single events are made again from the objects' events, which a plug-in may have changed
                    Model.ExpandEvents();
                    Output.Run(SimMode.Simulate);
                    break;
                case "Store":
                    Output.StoreECX(cmd[1], null, "", cmd.Length > 2 ? cmd[2] : "");
                    break;
                case "Load":
                    Output.LoadECX(cmd[1], cmd.Length > 2 && cmd[2] == "clear");
                    break;
                default:
                    throw new ArgumentException("Unknown command: " + e.Data);
            }
        }

        /// <summary>Null clears the status bar; a range is a cell whose entry failed validation.</summary>
        string OnStatus(PlugEventArgs e)
        {
            IRange cell = e.Data as IRange;
            if (cell != null)
                StatusText.Text = String.Format("Invalid value in {0}!{1}: {2}", cell.Worksheet.Name, cell.Address, cell.Text);
            else
                StatusText.Text = e.Data == null ? "" : e.Data.ToString();
            return StatusText.Text;
        }

        void OnProgress(PlugEventArgs e)
        {
            ProgressBar.Value = Math.Max(0, Math.Min(100, Convert.ToInt32(e.Data)));
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : Path.Combine(Home, "Dorvoza++.xml")));
        }
    }
}
