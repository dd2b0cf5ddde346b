/*
 * Starts MainForm on its default model and works a plug-in's WorkbookView through the DataGridView
 * inside it. Cells are selected by their sheet address, text goes through the grid's editing
 * control, and shapes are clicked through buttons whose Tag is the IShape. Application.DoEvents
 * runs after each step so that the program's handlers finish first. Exceptions from those handlers
 * are gathered in Errors instead of an error window, and temp files go to a folder unique to this
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Forms;
using Sysatro.Dorvoza;

namespace Dorvoza.UI.Tests
{
    /// <summary>Starts the host as its user does and drives its views through their grids and shape buttons.</summary>
    static class Ui
    {
        /// <summary>Exceptions thrown in the program's event handlers, which would otherwise wait in an error window.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static Ui()
        {
            // Registered once, when the class is first used. Start clears the list for each test.
            Application.ThreadException += (sender, e) => Errors.Add(e.Exception);
        }

        public static string Bin { get { return MainForm.Home; } }

        /// <summary>A file name in a folder of this test run only.</summary>
        public static string Temp(string name)
        {
            // Creating a folder that already exists does nothing, so every call can do this.
            Directory.CreateDirectory(TempDir);
            return Path.Combine(TempDir, name);
        }

        /// <summary>
        /// A 32-digit GUID with no dashes keeps the folders of separate runs apart.
        /// </summary>
        static readonly string TempDir = Path.Combine(Path.GetTempPath(), "dorvoza_ui_" + Guid.NewGuid().ToString("N"));

        public static MainForm Start()
        {
            Errors.Clear();
            var form = new MainForm(Path.Combine(Bin, "Dorvoza++.xml"));
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static WorkbookView Enter(MainForm form, string plugIn)
        {
            TabPage page = form.Tabs.TabPages["tab" + plugIn];
            form.Tabs.SelectedTab = page;
            Application.DoEvents();
            return page.Controls.OfType<WorkbookView>().Single();
        }

        static DataGridView Grid(WorkbookView view)
        {
            return view.Controls.OfType<DataGridView>().Single();
        }

        static DataGridView Select(WorkbookView view, string address)
        {
            DataGridView grid = Grid(view);
            IRange cell = view.ActiveWorksheet.Range[address];
            // The sheet's zero-based column and row are used directly as the grid's indexes.
            grid.CurrentCell = grid[cell.Column, cell.Row];
            return grid;
        }

        /// <summary>Picks an item from the drop-down of a cell with a list.</summary>
        public static void Pick(WorkbookView view, string address, string item)
        {
            Select(view, address).Controls.OfType<ComboBox>().Single(c => c.Name == "ValidationList").SelectedItem = item;
            Application.DoEvents();
        }

        public static void Type(WorkbookView view, string address, string text)
        {
            DataGridView grid = Select(view, address);
            // Editing runs through begin, text and end so that the grid commits the value as typed
            // input.
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
            Application.DoEvents();
        }

        /// <summary>Runs an action that shows a file dialog and answers the dialog with a file name.</summary>
        public static void AnswerFileDialog(string file, Action action)
        {
            // While the action's modal dialog runs its own message loop, the timer still ticks on
            // this thread every 200 ms.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                // Keeps polling until a modal form is open.
                if (dialog == null)
                    return;
                timer.Stop();
                // Types the path into the first editable drop-down and clicks the first Save, OK
                // or Open button, with the & of any access key removed.
                All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                All(dialog).OfType<Button>().First(b => new[] { "Save", "OK", "Open" }.Contains(b.Text.Replace("&", ""))).PerformClick();
            };
            timer.Start();
            action();
            // The timer is disposed once the action returns, whether or not a dialog was seen.
            timer.Dispose();
        }

        static IEnumerable<Control> All(Control parent)
        {
            // Depth-first: each child comes before its own descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public static void Click(WorkbookView view, string shape)
        {
            // The match is on the shape name held in the button's Tag.
            Grid(view).Controls.OfType<Button>().Single(b => ((IShape)b.Tag).Name == shape).PerformClick();
            Application.DoEvents();
        }
    }
}
