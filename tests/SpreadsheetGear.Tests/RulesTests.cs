/*
 * Checks SpreadsheetGear workbook rules: how A1 and row/column addresses map to cells, and how
 * typed entries are parsed. It also covers how references across sheets and named ranges resolve,
 * and how sheet protection stops command-manager edits but not direct assignment. Further facts
 * check where frozen panes land, how copy and paste-values behave, and how the WorkbookView
 * refuses to edit a locked cell. Each fact builds its own workbook, mostly through TwoSheets, so
 * the facts share no state.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Commands.CommandRange;
using SpreadsheetGear.Windows.Forms;
using Xunit;

namespace SpreadsheetGear.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Builds a fresh workbook whose first sheet is renamed Inputs and appends a second sheet
        /// named Results, so Worksheets[0] is Inputs and Worksheets[1] is Results.
        /// </summary>
        private static IWorkbook TwoSheets()
        {
            IWorkbook book = Factory.GetWorkbook();
            book.Worksheets[0].Name = "Inputs";
            book.Worksheets.Add().Name = "Results";
            return book;
        }

        [Fact]
        public void Addressing_A1_AndRowColumn_NameTheSameCells()
        {
            IWorksheet sheet = Factory.GetWorkbook().Worksheets[0];
            // Cells[row, column] is zero-based, so [2, 1] is the third row and second column, B3.
            // The four-argument form takes first row, first column, last row and last column,
            // giving B2:D3.
            Assert.Equal("$B$3", sheet.Cells[2, 1].Address);
            Assert.Equal("$B$2:$D$3", sheet.Cells[1, 1, 2, 3].Address);
            sheet.Cells["B3"].Value = 7.0;
            Assert.Equal(7.0, sheet.Cells[2, 1].Value);

            IRange block = sheet.Cells["C3:D4"];
            // Indexing a range is relative to its top-left cell: A1 of C3:D4 is C3 and [1, 1] is
            // D4, and the 2 by 2 block holds 4 cells.
            Assert.Equal("$C$3", block["A1"].Address);
            Assert.Equal("$D$4", block[1, 1].Address);
            Assert.Equal(2, block.RowCount);
            Assert.Equal(4L, block.CellCount);
            // A comma joins areas, so A1:A2 plus C5 is three cells in two areas.
            Assert.Equal(3, sheet.Cells["A1:A2,C5"].CellCount);
            Assert.Equal(2, sheet.Cells["A1:A2,C5"].AreaCount);
            Assert.Equal("$A:$A", sheet.Cells["A:A"].Address);
            // The arguments are row-absolute, column-absolute, style, external and a relative-to
            // cell. With no base cell the row is written as R3. With A1 as base, B3 is two rows
            // below it, so the relative row becomes R[2] while the absolute column stays C2.
            Assert.Equal("R3C2", sheet.Cells["B3"].GetAddress(false, true, ReferenceStyle.R1C1, false, null));
            Assert.Equal("R[2]C2", sheet.Cells["B3"].GetAddress(false, true, ReferenceStyle.R1C1, false, sheet.Cells["A1"]));

            // R[-1]C in B4 means one row up in the same column, so the formula reads back in A1
            // form as =B3*2 and evaluates to 7 times 2, which is 14.
            sheet.Cells["B4"].FormulaR1C1 = "=R[-1]C*2";
            Assert.Equal("=B3*2", sheet.Cells["B4"].Formula);
            Assert.Equal(14.0, sheet.Cells["B4"].Value);
            // A string that is neither a reference nor a defined name throws instead of returning
            // a range.
            Assert.Throws<ArgumentException>(() => sheet.Cells["no such place"]);
        }

        [Fact]
        public void Entries_AreParsedLikeTyping()
        {
            // The workbook set uses the invariant culture, so 1.5 and true parse the same whatever
            // the machine's locale.
            IWorksheet sheet = Factory.GetWorkbookSet(System.Globalization.CultureInfo.InvariantCulture).Workbooks.Add().Worksheets[0];
            sheet.Cells["A1"].Formula = "1.5";
            sheet.Cells["A2"].Formula = "true";
            // A leading apostrophe stores the rest as text, so A3 holds the string 12, not a
            // number. Dividing by zero stores the Div0 error value, whose text is #DIV/0!.
            sheet.Cells["A3"].Formula = "'12";
            sheet.Cells["A4"].Formula = "=A1/0";
            Assert.Equal(1.5, sheet.Cells["A1"].Value);
            Assert.Equal(true, sheet.Cells["A2"].Value);
            Assert.Equal("12", sheet.Cells["A3"].Value);
            Assert.Equal(ValueError.Div0, sheet.Cells["A4"].Value);
            Assert.Equal("#DIV/0!", sheet.Cells["A4"].Text);
            // The Value of a multi-cell range is a two-dimensional array indexed [row, column]
            // from 0.
            object[,] values = (object[,])sheet.Cells["A1:A2"].Value;
            Assert.Equal(1.5, values[0, 0]);
            Assert.Equal(true, values[1, 0]);
        }

        [Fact]
        public void RangesAcrossSheets_ResolveOnTheirOwnSheet()
        {
            IWorkbook book = TwoSheets();
            IWorksheet inputs = book.Worksheets["Inputs"], results = book.Worksheets["Results"];
            results.Cells["A1"].Value = 5.0;
            // A sheet-qualified address given to another sheet's Cells resolves on the named
            // sheet, Results. Its Address leaves out the sheet name.
            IRange remote = inputs.Cells["Results!A1:B2"];
            Assert.Same(results, remote.Worksheet);
            Assert.Equal("$A$1:$B$2", remote.Address);
            Assert.Equal(5.0, inputs.EvaluateRange("=Results!A1").Value);
            // Ranges on different sheets never intersect, so Intersect gives null, while a Union
            // of them throws.
            Assert.Null(inputs.Cells["A1:B2"].Intersect(remote));
            Assert.Throws<ArgumentException>(() => inputs.Cells["A1"].Union(remote));

            // B1 depends on Results!A1: 5 times 2 is 10. After A1 becomes 6, reading B1 gives 12
            // with no explicit Calculate call.
            inputs.Cells["B1"].Formula = "=Results!A1*2";
            Assert.Equal(10.0, inputs.Cells["B1"].Value);
            results.Cells["A1"].Value = 6.0;
            Assert.Equal(12.0, inputs.Cells["B1"].Value);
        }

        [Fact]
        public void NamedRanges_ResolveSheetScopeFirst_AndCanBeDeleted()
        {
            IWorkbook book = TwoSheets();
            IWorksheet inputs = book.Worksheets["Inputs"], results = book.Worksheets["Results"];
            // The same name is defined twice: at workbook scope for Results!B2 and at Inputs sheet
            // scope for Inputs!C3. Lookup from Inputs finds its own sheet-level name first.
            // Results has no sheet-level name, so it falls back to the workbook name.
            book.Names.Add("Total", "=Results!$B$2");
            inputs.Names.Add("Total", "=Inputs!$C$3");
            Assert.Equal("$C$3", inputs.Cells["Total"].Address);
            Assert.Same(results, results.Cells["Total"].Worksheet);
            Assert.Equal("$B$2", results.Cells["Total"].Address);

            // Writing 4 through the name fills Results!B2, and =Total+1 on Results evaluates 4
            // plus 1, which is 5. B2 in turn reports Total as its name.
            results.Cells["Total"].Value = 4.0;
            results.Cells["A1"].Formula = "=Total+1";
            Assert.Equal(5.0, results.Cells["A1"].Value);
            Assert.Equal("Total", results.Cells["B2"].Name.Name);
            Assert.Equal("=Results!$B$2", book.Names["Total"].RefersTo);

            // After the workbook-level name is deleted, the indexer returns null. Results has no
            // sheet-level Total, so it can no longer resolve the name.
            book.Names["Total"].Delete();
            Assert.Null(book.Names["Total"]);
            Assert.Throws<ArgumentException>(() => results.Cells["Total"]);
        }

        [Fact]
        public void LockedCells_OfAProtectedSheet_RefuseCommandsButNotCode()
        {
            IWorkbook book = TwoSheets();
            IWorksheet sheet = book.Worksheets[0];
            sheet.Cells["A1"].Value = 1.0;
            // New cells are locked by default. Unlocking B1:B2 and then relocking B2 leaves B1 as
            // the one unlocked cell here.
            sheet.Cells["B1:B2"].Locked = false;
            sheet.Cells["B2"].Locked = true;
            Assert.True(sheet.Cells["A1"].Locked);
            Assert.False(sheet.Cells["B1"].Locked);
            // The lock flags take effect once the sheet is protected. Commands run through the
            // CommandManager check them.
            sheet.Protect("");
            var commands = new CommandManager(book.WorkbookSet);

            // Clearing A1:B1 fails as a whole because A1 is locked, and A1 keeps its value.
            // Clearing B1 alone succeeds because B1 is unlocked.
            Assert.Throws<InvalidOperationException>(() => commands.Execute(new ClearContents(sheet.Cells["A1:B1"])));
            Assert.Equal(1.0, sheet.Cells["A1"].Value);
            sheet.Cells["B1"].Value = 2.0;
            Assert.True(commands.Execute(new ClearContents(sheet.Cells["B1"])));
            Assert.Null(sheet.Cells["B1"].Value);

            // Assignment from code is not blocked by protection, so locked A1 still changes to 3.
            // After the sheet is unprotected, the same ClearContents command on A1 succeeds.
            sheet.Cells["A1"].Value = 3.0;
            Assert.Equal(3.0, sheet.Cells["A1"].Value);
            sheet.Unprotect("");
            Assert.True(commands.Execute(new ClearContents(sheet.Cells["A1"])));
            Assert.Null(sheet.Cells["A1"].Value);
        }

        [Fact]
        public void FreezePanes_FreezesAtTheActiveCell_UnlessSplitAlready()
        {
            IWorkbook book = TwoSheets();
            IWorksheet output = book.Worksheets[0], inputs = book.Worksheets[1];
            // Selecting D4 makes it the active cell. Freezing then splits above it and to its
            // left: 3 rows (1 to 3) and 3 columns (A to C).
            output.Cells["D4"].Select();
            output.WindowInfo.FreezePanes = true;
            inputs.Cells["D4"].Select();
            // Inputs already has a 2-row split, so freezing keeps that split, 2 rows and no
            // columns, instead of using the active cell.
            inputs.WindowInfo.SplitRows = 2;
            inputs.WindowInfo.FreezePanes = true;

            Assert.Equal(new[] { 3, 3 }, new[] { output.WindowInfo.SplitRows, output.WindowInfo.SplitColumns });
            Assert.Equal(new[] { 2, 0 }, new[] { inputs.WindowInfo.SplitRows, inputs.WindowInfo.SplitColumns });
        }

        [Fact]
        public void CopyAndPasteValues_GoThroughTheCommandManager()
        {
            IWorksheet sheet = Factory.GetWorkbook().Worksheets[0];
            sheet.Cells["A1"].Value = 2.0;
            sheet.Cells["A2"].Formula = "=A1*3";
            var commands = new CommandManager(sheet.WorkbookSet);
            // Copy puts A1:A2 on the command manager's clipboard. PasteSpecial with Values writes
            // the evaluated results at C1, so C2 gets 2 times 3, which is 6, and no formula.
            commands.Execute(new Copy(sheet.Cells["A1:A2"]));
            commands.Execute(new PasteSpecial(sheet.Cells["C1"], PasteType.Values, PasteOperation.None, false, false));
            Assert.Equal(6.0, sheet.Cells["C2"].Value);
            Assert.False(sheet.Cells["C2"].HasFormula);

            // Range.Copy to a destination copies formulas and shifts relative references: A2's
            // =A1*3 lands in D6 as =D5*3.
            sheet.Cells["A1:A2"].Copy(sheet.Cells["D5"]);
            Assert.Equal("=D5*3", sheet.Cells["D6"].Formula);
        }

        [Fact]
        public void EditingALockedCellInTheView_IsRefusedWithAnError()
        {
            // The view is placed on a shown form, and pending messages are pumped before its inner
            // DataGridView is looked up and driven.
            using (var form = new Form())
            {
                var view = new WorkbookView { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                view.ActiveWorksheet.Cells["B1"].Locked = false;
                view.ActiveWorksheet.Protect("");
                string error = null;
                bool began = false;
                // The ShowError handler records the message and marks the error handled.
                // CellBeginEdit records whether an edit started.
                view.ShowError += (s, e) => { error = e.Message; e.Handled = true; };
                view.CellBeginEdit += (s, e) => began = true;
                form.Show();
                Application.DoEvents();
                DataGridView grid = view.Controls.OfType<DataGridView>().Single();

                // Grid cell [0, 0] is A1, which stays locked under protection, so BeginEdit raises
                // ShowError and no edit begins. Cell [1, 0] is B1, which is unlocked, so editing
                // starts.
                grid.CurrentCell = grid[0, 0];
                view.BeginEdit();
                Assert.NotNull(error);
                Assert.False(began);

                grid.CurrentCell = grid[1, 0];
                view.BeginEdit();
                Assert.True(began);
            }
        }
    }
}
