/*
 * Exposes a SheetObject through the dialog-sheet, sheet and printable interfaces by passing it
 * unchanged to SheetBase.
 */
using SpreadsheetGear;

internal class SheetAdapter : SheetBase, IDialogSheet, ISheet, IPrintable
{
    internal SheetAdapter(SheetObject sheet)
      : base(sheet)
    {
    }
}
