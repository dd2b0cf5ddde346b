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
                view.RangeSelectionChanged += (s, e) => selected = e.RangeSelection;
                form.Show();
                Application.DoEvents();

                DataGridView grid = Grid(view);
                Assert.Equal("shown", grid[1, 2].FormattedValue);
                grid.CurrentCell = grid[1, 2];

                Assert.NotNull(selected);
                Assert.Equal("$B$3", selected.Address);
                Assert.Equal("$B$3", view.ActiveCell.Address);
            }
        }
    }
}
