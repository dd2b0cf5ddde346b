// Stand-in for the spreadsheet library's Windows Forms RangeExplorer (absent from the commit): a
// window that shows the number format and the locking of the selected range of the active
// workbook of a set, and applies changes to them.
namespace SpreadsheetGear.Windows.Forms
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// This window edits only the number format and the Locked flag, whereas the library's Range
    /// Explorer also edits fonts, alignment, borders and other cell settings.
    /// </summary>
    public class RangeExplorer : Form
    {
        private readonly WorkbookSet _set;
        private readonly Label _address = new Label { Dock = DockStyle.Top };
        private readonly TextBox _numberFormat = new TextBox { Dock = DockStyle.Top };
        private readonly CheckBox _locked = new CheckBox { Dock = DockStyle.Top, Text = "Locked" };
        private readonly Button _apply = new Button { Dock = DockStyle.Bottom, Text = "Apply" };

        public RangeExplorer(IWorkbookSet workbookSet)
        {
            _set = (WorkbookSet)workbookSet;
            Text = "Range Explorer";
            Width = 300;
            Height = 160;
            Controls.Add(_locked);
            Controls.Add(_numberFormat);
            Controls.Add(_address);
            Controls.Add(_apply);
            _apply.Click += (s, e) => Apply();
            Load += (s, e) => ShowSelection();
        }

        private IRange Selection
        {
            get
            {
                Workbook book = _set.ActiveBook;
                return book == null || book.ActiveWorksheet == null ? null : book.ActiveWorksheet.WindowInfo.RangeSelection;
            }
        }

        private void ShowSelection()
        {
            IRange range = Selection;
            _address.Text = range == null ? "" : range.Address;
            _numberFormat.Text = range == null ? "" : range.NumberFormat;
            _locked.Checked = range != null && range.Locked;
        }

        private void Apply()
        {
            IRange range = Selection;
            if (range == null)
                return;
            _set.GetLock();
            try
            {
                range.NumberFormat = _numberFormat.Text;
                range.Locked = _locked.Checked;
            }
            finally
            {
                _set.ReleaseLock();
            }
        }
    }
}
