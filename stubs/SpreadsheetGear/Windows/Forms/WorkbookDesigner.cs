// Stand-in for the spreadsheet library's Windows Forms WorkbookDesigner (absent from the commit): a
// window with a formula bar and a view over a workbook set, for editing its workbooks.
namespace SpreadsheetGear.Windows.Forms
{
    using System.Windows.Forms;

    public class WorkbookDesigner : Form
    {
        private readonly WorkbookView _view;

        public WorkbookDesigner(IWorkbookSet workbookSet)
        {
            Text = "Workbook Designer";
            Width = 900;
            Height = 600;
            _view = new WorkbookView(workbookSet) { Dock = DockStyle.Fill };
            var bar = new FormulaBar { Dock = DockStyle.Top };
            _view.FormulaBar = bar;
            Controls.Add(_view);
            Controls.Add(bar);
        }

        public WorkbookView WorkbookView { get { return _view; } }
    }
}
