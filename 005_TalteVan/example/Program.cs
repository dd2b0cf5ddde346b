// The host's part for the add-in: the stand-in CAD application with a small assembly (a plate and
// a bolt with dimensions and custom properties) in a folder vault, the add-in loaded through its
// entry class, and a window that offers its commands, lets the user select a dimension and shows
// the model.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EPDM.Interop.epdm;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace TalteVanExample
{
    /// <summary>
    /// Builds a demo model in a folder vault, loads the TalteVan add-in and offers its commands in
    /// a small window.
    /// </summary>
    public static class Program
    {
        /// <summary>Builds the model in workspace/Vaults/Demo and makes the assembly the active document.</summary>
        public static SldWorks CreateCad(string workspace)
        {
            var vault = Path.Combine(workspace, "Vaults", "Demo");
            Directory.CreateDirectory(vault);
            // The vault root is the Vaults folder, so Demo is a vault beneath it.
            EdmVault5.VaultsFolder = Path.Combine(workspace, "Vaults");
            // The first line is a number format that pads to six digits, so 7 becomes 000007; the
            // second line holds 0.
            File.WriteAllLines(Path.Combine(vault, "PartNo.serno"), new[] { "{0:000000}", "0" });
            var sw = new SldWorks();
            // Dimension values are in metres: the plate's D1 of 0.1 shows as 100 mm in Describe.
            Part(sw, Path.Combine(vault, "Plate.sldprt"), "PLATE", ("D1", 0.1), ("D2", 0.05));
            Part(sw, Path.Combine(vault, "Bolt.sldprt"), "BOLT-M8", ("D1", 0.008), ("D2", 0.04));
            // Bolt10 is saved in the vault but not placed in the assembly.
            Part(sw, Path.Combine(vault, "Bolt10.sldprt"), "BOLT-M10", ("D1", 0.01), ("D2", 0.05));
            var asm = sw.CreateAssembly(Path.Combine(vault, "Demo.sldasm"));
            asm.AddComponent(Path.Combine(vault, "Plate.sldprt"));
            asm.AddComponent(Path.Combine(vault, "Bolt.sldprt"));
            int errors = 0, warnings = 0;
            asm.Save3((int)swSaveAsOptions_e.swSaveAsOptions_Silent, ref errors, ref warnings);
            sw.ActiveDoc = asm;
            return sw;
        }

        /// <summary>
        /// Each part gets its dimensions in Sketch1 and two text properties: UIID, and a
        /// Description taken from the file name, so Plate.sldprt gets Plate.
        /// </summary>
        private static void Part(SldWorks sw, string path, string uiid, params (string Name, double Value)[] dims)
        {
            var part = sw.CreatePart(path);
            foreach (var d in dims) part.AddDimension(d.Name, "Sketch1", d.Value);
            part.Extension.CustomPropertyManager[""].Add2("UIID", (int)swCustomInfoType_e.swCustomInfoText, uiid);
            part.Extension.CustomPropertyManager[""].Add2("Description", (int)swCustomInfoType_e.swCustomInfoText, Path.GetFileNameWithoutExtension(path));
            int errors = 0, warnings = 0;
            part.Save3((int)swSaveAsOptions_e.swSaveAsOptions_Silent, ref errors, ref warnings);
        }

        /// <summary>A text view of the assembly: components, their dimensions (mm) and properties.</summary>
        public static string Describe(AssemblyDoc asm)
        {
            // GetComponents(true) returns the top-level components as an object array, which is
            // cast one by one to Component2.
            var lines = ((object[])asm.GetComponents(true)).Cast<Component2>().Select(c =>
            {
                var doc = (ModelDoc2)c.GetModelDoc2();
                object names = null, types = null, values = null;
                doc.Extension.get_CustomPropertyManager("").GetAll(ref names, ref types, ref values);
                // GetAll fills names and values as parallel arrays, so Zip pairs each name with
                // its value.
                var props = ((string[])names).Zip((string[])values, (n, v) => n + "=" + v);
                // Names that Parameter does not resolve to a Dimension yield null and are dropped.
                // SystemValue is in metres, so the bolt's 0.008 becomes 8 mm, rounded to four
                // places.
                var dims = new[] { "D1@Sketch1", "D2@Sketch1" }.Select(n => doc.Parameter(n) as Dimension).Where(d => d != null)
                    .Select(d => d.Name + "=" + Math.Round(d.SystemValue * 1000, 4) + " mm");
                return c.Name2 + " (" + Path.GetFileName(c.GetPathName()) + "): " + string.Join(", ", dims) + "; " + string.Join(", ", props);
            });
            return string.Join(Environment.NewLine, lines);
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // With no argument, the workspace is TalteVanExample in the temp folder.
            var workspace = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "TalteVanExample");
            // The add-in's installation provides its settings folder and the folder of its sheets.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SOLROTIA Software", "MacroSheet", "MacroSheets"));
            var sw = CreateCad(workspace);
            var asm = (AssemblyDoc)sw.ActiveDoc;
            // Reading window.Handle creates the window's handle, and the next line gives it to the
            // frame before the add-in loads.
            var window = new Form { Text = "CAD (stand-in) - " + Path.GetFileName(asm.GetPathName()), Width = 900, Height = 500 };
            ((Frame)sw.Frame()).Handle = window.Handle;
            var addin = new TalteVan.TalteVanAddin();
            sw.LoadAddIn(addin);
            var model = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };
            var dimensions = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            var commands = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            // Rebuilds the text and the list of selectable dimensions, clearing the list first so
            // entries don't double. Each entry is D1 or D2 of Sketch1 followed by the component's
            // select ID.
            Action refresh = () =>
            {
                model.Text = Describe(asm);
                dimensions.Items.Clear();
                foreach (Component2 c in (object[])asm.GetComponents(true))
                    dimensions.Items.AddRange(new object[] { "D1@Sketch1@" + c.GetSelectByIDString(), "D2@Sketch1@" + c.GetSelectByIDString() });
            };
            // Append is false, so picking a dimension replaces the current selection.
            dimensions.SelectedIndexChanged += (s, e) =>
                asm.Extension.SelectByID2((string)dimensions.SelectedItem, "DIMENSION", 0, 0, 0, false, 0, null, 0);
            foreach (var title in sw.Commands)
            {
                var button = new Button { Text = title, AutoSize = true };
                // Each button captures its own title, runs that command and then refreshes the
                // view.
                button.Click += (s, e) => { sw.RunCommand(title); refresh(); };
                commands.Controls.Add(button);
            }
            // With Dock Top the last added control docks first, so the commands sit above the
            // dimension list and the model fills the rest.
            window.Controls.Add(model);
            window.Controls.Add(dimensions);
            window.Controls.Add(commands);
            // On activation only the text is rebuilt, not the dimension list.
            window.Activated += (s, e) => model.Text = Describe(asm);
            // Closing the window unloads the add-in, after which Application.Run returns.
            window.FormClosed += (s, e) => sw.UnloadAddIn(addin);
            refresh();
            Application.Run(window);
        }
    }
}
