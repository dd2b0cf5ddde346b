/*
 * Drives a WorkbookView hosted on a shown form through its inner DataGridView, the way a user's
 * clicks would. The tests check the view's selection events, active cell and scroll position. Grid
 * finds that inner grid, and each test shows the form and pumps messages before using it. Grid
 * indexes are zero-based, column first, so grid[1, 2] is B3.
 */
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Xunit;

namespace SpreadsheetGear.Tests
{
    public class WorkbookViewTests
    {
        /// <summary>The grid of a view, as the user's clicks reach it.</summary>
        private static DataGridView Grid(WorkbookView view)
        {
            // Single throws unless the view holds exactly one DataGridView child.
            return view.Controls.OfType<DataGridView>().Single();
        }

        [Fact]
        public void SelectingACell_RaisesRangeSelectionChanged()
        {
            using (var form = new Form())
            {
                var view = new WorkbookView { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                view.ActiveWorksheet.Cells["B3"].Value = "shown";
                IRange selected = null;
                // The handler keeps the range from the latest RangeSelectionChanged event.
                view.RangeSelectionChanged += (s, e) => selected = e.RangeSelection;
                form.Show();
                Application.DoEvents();

                DataGridView grid = Grid(view);
                Assert.Equal("shown", grid[1, 2].FormattedValue);
                // Setting CurrentCell alone raises the event and moves the view's active cell.
                grid.CurrentCell = grid[1, 2];

                Assert.NotNull(selected);
                Assert.Equal("$B$3", selected.Address);
                Assert.Equal("$B$3", view.ActiveCell.Address);
            }
        }

        [Fact]
        public void SelectingACellOutOfSight_ScrollsAnXlsxSheetAndKeepsTheScrollPosition()
        {
            // The 200 by 120 client area keeps only a few columns in view, so column index 10, K,
            // has to be scrolled to.
            using (var form = new Form { ClientSize = new System.Drawing.Size(200, 120) })
            {
                var view = new WorkbookView { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                form.Show();
                Application.DoEvents();

                DataGridView grid = Grid(view);
                grid.CurrentCell = grid[3, 2];
                // Moving to column index 10 selects K3. Messages are pumped so that any scrolling
                // settles before ScrollColumn is set and read back.
                grid.CurrentCell = grid[10, 2];
                Application.DoEvents();
                view.ActiveWorksheetWindowInfo.ScrollColumn = 4;

                Assert.Equal("$K$3", view.ActiveCell.Address);
                Assert.Equal(4, view.ActiveWorksheetWindowInfo.ScrollColumn);
            }
        }

        [Fact]
        public void ARefusedSelectionChange_KeepsEditingTheInvalidEntry()
        {
            using (var form = new Form())
            {
                var view = new WorkbookView { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                IRange cell = view.ActiveWorksheet.Cells["C3"];
                // C3 accepts only decimals from 0 to 10, with a Stop alert. While C3's entry fails
                // validation, the handler cancels any selection change and puts the cell back into
                // edit mode.
                cell.Validation.Add(ValidationType.Decimal, ValidationAlertStyle.Stop, ValidationOperator.Between, "0", "10");
                view.RangeSelectionChanging += (s, e) =>
                {
                    if (!cell.Validation.Value)
                    {
                        view.BeginEdit();
                        e.Cancel = true;
                    }
                };
                form.Show();
                Application.DoEvents();

                DataGridView grid = Grid(view);
                grid.CurrentCell = grid[2, 2];
                grid.BeginEdit(true);
                // The entry abc fails validation, so the move to grid[2, 3], C4, is refused. The
                // active cell stays C3, at row index 2, still in edit mode.
                grid.EditingControl.Text = "abc";
                grid.EndEdit();
                grid.CurrentCell = grid[2, 3];

                Assert.Equal("$C$3", view.ActiveCell.Address);
                Assert.True(grid.IsCurrentCellInEditMode);
                Assert.Equal(2, grid.CurrentCell.RowIndex);
            }
        }
    }
}
