// Stand-in for the spreadsheet library's Windows Forms FormulaBar (absent from the commit): the
// address of the active cell and its entry, which the user can edit and commit with Enter.
namespace SpreadsheetGear.Windows.Forms
{
    using System.Windows.Forms;

    public class FormulaBar : UserControl
    {
        private readonly Label _address = new Label();
        private readonly TextBox _entry = new TextBox();
        private WorkbookView _view;

        public FormulaBar()
        {
            _address.Dock = DockStyle.Left;
            _address.Width = 80;
            _address.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            _entry.Dock = DockStyle.Fill;
            _entry.KeyDown += OnEntryKeyDown;
            Controls.Add(_entry);
            Controls.Add(_address);
            Height = _entry.PreferredHeight;
        }

        /// <summary>The view whose active cell the bar shows; WorkbookView.FormulaBar sets it.</summary>
        public WorkbookView WorkbookView
        {
            get { return _view; }
            set
            {
                _view = value;
                ShowActiveCell();
            }
        }

        internal void ShowActiveCell()
        {
            IRange cell = _view == null ? null : _view.ActiveCell;
            _address.Text = cell == null ? "" : cell.GetAddress(false, false, ReferenceStyle.A1, false, null);
            _entry.Text = cell == null ? "" : ((Range)cell).Entry;
        }

        private void OnEntryKeyDown(object sender, KeyEventArgs e)
        {
            if (_view == null || _view.ActiveCell == null)
                return;
            if (e.KeyCode == Keys.Enter)
            {
                _view.CommitEntry((Range)_view.ActiveCell, _entry.Text);
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Escape)
                ShowActiveCell();
        }
    }
}
