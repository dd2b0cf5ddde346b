using System;
using System.IO;

using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

class ClipboardFormats
{
  internal static string Biff8Format = "Biff8";
  internal static string ClipboardIdentifierName = "SpreadsheetGearClipboardID";

  /// <summary>
  /// The id is created once and kept for the process, and marks clipboard contents placed from
  /// here.
  /// </summary>
  private static string GetClipboardId ()
  {
    if (clipboardId == null)
      clipboardId = Guid.NewGuid().ToString();
    return clipboardId;
  }

  private static IRange clipboardRange, cutRange;
  private static string clipboardText, clipboardId;

  private static void CopyAll (IRange A_0, IRange A_1)
  {
    A_0.Copy (A_1, PasteType.All, PasteOperation.None, false, false);
  }

  internal static IRange GetClipboardRange ()
  {
    return clipboardRange;
  }

  private static void ClearClipboard ()
  {
    if (clipboardRange != null)
    {
      // Disposing the workbook set releases the temporary clipboard workbook.
      clipboardRange.WorkbookSet.Dispose ();
      cutRange = null;
      clipboardRange = null;
      clipboardText = null;
    }
  }

  internal static IRange GetCutRange ()
  {
    return cutRange;
  }

  internal static void SetCutRange (IRange A_0)
  {
    cutRange = A_0;
  }

  #region misc methods

  /// <summary>
  /// Shapes are never accepted, so the shape cut, copy and paste methods always throw.
  /// </summary>
  internal static bool CanCutShapes (IShapeRange A_0)
  {
    return false;
  }

  internal static bool CanCopyShapes (IShapeRange A_0)
  {
    return false;
  }

  internal static bool CanPasteShapes (IShapeRange A_0)
  {
    return false;
  }

  internal static void CutShapes (IShapeRange A_0)
  {
    if (!CanCutShapes (A_0))
      throw new InvalidOperationException ("Unable to cut.");
  }

  internal static void CopyShapes (IShapeRange A_0)
  {
    if (!CanCopyShapes (A_0))
      throw new InvalidOperationException ("Unable to copy.");
  }

  internal static void PasteShapes (IShapeRange A_0)
  {
    if (!CanPasteShapes (A_0))
      throw new InvalidOperationException ("Unable to paste.");
  }

  internal static bool CanCutRange (IPrintCommands A_0, IRange A_1)
  {
    return A_0 != null && A_1 != null;
  }

  internal static bool CanCopyRange (IPrintCommands A_0, IRange A_1)
  {
    return A_0 != null && A_1 != null;
  }

  internal static async ClipboardResult<bool> PasteRangeAsync (IPrintCommands A_0, IRange A_1)
  {
    if (clipboardRange != null)
    {
      if (A_0.IsPrintable)
      {
        string x = A_0.ᜁ (ClipboardIdentifierName) as string;

        // The internal copy is used only while the system clipboard still holds this process's id,
        // or the same text; otherwise it is dropped and the clipboard data is read instead.
        if (x == null || x != GetClipboardId())
          ClearClipboard ();
      }
      else
      {
        string y = await ActionHelper.ᜂ<string> (A_0.ᜄ());

        if (y == null || !string.Equals (clipboardText, y))
          ClearClipboard ();
      }
    }

    return A_1 != null;
  }
  #endregion

  #region clipboard commands

  internal static ᜀ CutRange2 (Command A_0, IRange A_1)
  {
    if (!CanCutRange (A_0.CommandManagerDelegate, A_1))
      throw new InvalidOperationException ("Unable to cut.");

    ((Worksheet.SaveSettings) A_1).ᜪ();
    return CopyToClipboard (A_0, A_1, true);
  }

  internal static ᜀ CopyRange (Command A_0, IRange A_1)
  {
    if (!CanCopyRange (A_0.CommandManagerDelegate, A_1))
      throw new InvalidOperationException ("Unable to copy.");

    ((Worksheet.SaveSettings) A_1).ᜪ();
    return CopyToClipboard (A_0, A_1, false);
  }

  internal static async ActionResult PasteRangeCore (Context A_0, Command A_1, IRange A_2, PasteType A_3, PasteOperation A_4, bool A_5, bool A_6)
  {
    IPrintCommands commandManagerDelegate = A_1.CommandManagerDelegate;
    bool canPaste = false;
    if (commandManagerDelegate != null)
    {
      commandManagerDelegate.ᜂ();
      try
      {
        canPaste = await ActionHelper.ᜂ<bool> (PasteRangeAsync (commandManagerDelegate, A_2));
        if (canPaste)
        {
          // Sources are tried in order: the internal copy, then the Biff8 stream, then plain text.
          if (clipboardRange != null)
          {
            await ActionHelper.ᜃ (A_1.WorkbookSet.ᜀ (A_0, new ᜀ (() => PasteAreas (clipboardRange, A_2, A_3, A_4, A_5, A_6))));
          }
          else
          {
            Stream stream = await ActionHelper.ᜂ<object> (commandManagerDelegate.ᜀ (Biff8Format)) as Stream;
            if (stream != null)
            {
              await ActionHelper.ᜃ (A_1.WorkbookSet.ᜀ (A_0, new ᜀ (() => PasteFromStream (A_1, A_2, A_3, A_4, A_5, A_6, stream))));
            }
            else
            {
              string text = await ActionHelper.ᜂ<string> (commandManagerDelegate.ᜄ());
              if (text != null)
                await ActionHelper.ᜃ (A_1.WorkbookSet.ᜀ (A_0, new ᜀ (() => PasteText (A_2, text))));
            }
          }
        }
      }
      finally
      {
        // Runs even when reading the clipboard or pasting throws.
        commandManagerDelegate.ᜃ();
      }
    }
    // Text that is null pastes nothing but does not throw.
    if (!canPaste)
      throw new InvalidOperationException ("Unable to paste.");
  }
  #endregion

  #region private methods

  private static void PasteText (IRange A_0, string A_1)
  {
    Worksheet.SaveSettings selection = (Worksheet.SaveSettings) A_0.Worksheet.WindowInfo.RangeSelection;
    selection.ᜪ();
    Worksheet worksheet = selection.fft();
    int firstRow = selection.Row;
    int lastRow = firstRow;
    int firstColumn = selection.Column;
    int lastColumn = firstColumn;
    Worksheet.SaveSettings target = null;
    int row = firstRow;
    int column = firstColumn;
    int start = 0;
    int pos = 0;
    // Two passes over the text: the first only measures the pasted block, the second writes the
    // cells into the range that was checked and created at the end of the first pass.
    while (true)
    {
      char c = pos < A_1.Length ? A_1 [pos] : '\0';
      // A value also ends after 32767 characters; the rest of that text then continues in the next
      // row at the first column, because pos is not advanced here.
      bool endOfValue = c == '\0' || c == '\t' || c == '\n' || c == '\r' || pos - start == 32767;
      if (!endOfValue)
      {
        pos++;
        continue;
      }
      if (start < pos)
      {
        if (row > lastRow)
          lastRow = row;
        if (target != null)
        {
          bool unused;
          worksheet.SetTextValue (row, column, A_1.Substring (start, pos - start), ReferenceStyle.A1, out unused, false);
        }
      }
      else if (c != '\0' && row > lastRow)
        lastRow = row;

      if (c == '\t')
      {
        pos++;
        column++;
        if (column > lastColumn)
          lastColumn = column;
      }
      else if (c == '\r' || c == '\n')
      {
        pos++;
        row++;
        column = firstColumn;
        // A CRLF pair counts as one row break.
        if (c == '\r' && pos < A_1.Length && A_1 [pos] == '\n')
          pos++;
      }
      else if (c != '\0')
      {
        row++;
        column = firstColumn;
      }
      else if (target == null)
      {
        if (!ArgumentValidator.ᜀ (firstRow, firstColumn, lastRow, lastColumn))
          throw new InvalidOperationException ("Pasting would extend beyond worksheet bounds.");
        target = (Worksheet.SaveSettings) worksheet.Cells [firstRow, firstColumn, lastRow, lastColumn];
        SaveRangeState (target);
        target.ffv();
        target.Select();
        start = pos = 0;
        row = firstRow;
        column = firstColumn;
      }
      else
      {
        target.ᜀ (NameChangeKind.Changed);
        return;
      }
      start = pos;
    }
  }

  private static void PasteFromStream (Command A_0, IRange A_1, PasteType A_2, PasteOperation A_3, bool A_4, bool A_5, Stream A_6)
  {
    IWorkbookSet workbookSet = Factory.GetWorkbookSet (A_1.WorkbookSet.Culture);
    workbookSet.NeverRecalc = true;
    IWorkbook workbook = workbookSet.Workbooks.OpenFromStream (A_6);
    workbook.FullName = "__biff8";
    // Disposing the workbook set closes the opened stream workbook when the paste is done.
    using (workbook.WorkbookSet)
    {
      Worksheet worksheet = (Worksheet) workbook.Worksheets [0];
      IRange rangeSelection = worksheet.ᜢ().RangeSelection;
      worksheet.ᝍ ();
      CellRange2 rfVar1 = worksheet.eqb();
      CellRange2 rfVar2 = new CellRange2 (rangeSelection.Row, rangeSelection.Column, rangeSelection.Row + rangeSelection.RowCount - 1, rangeSelection.Column + rangeSelection.ColumnCount - 1);
      PasteAreas (rfVar2.ᜁ (rfVar1) ? rangeSelection : worksheet.Cells [rfVar1.ᜋ(), rfVar1.ᜃ(), rfVar1.ᜌ(), rfVar1.ᜄ()], A_1, A_2, A_3, A_4, A_5);
    }
  }

  private static void PasteAreas (IRange A_0, IRange A_1, PasteType A_2, PasteOperation A_3, bool A_4, bool A_5)
  {
    string s = null;
    for (int index = 0; index < A_1.AreaCount; ++index)
    {
      Worksheet.SaveSettings workingRange = (Worksheet.SaveSettings) A_1.GetArea (index);
      // With transpose, the source's row and column counts swap roles.
      int num1 = !A_5 ? A_0.RowCount : A_0.ColumnCount;
      // The target grows to a whole multiple of the source so the copy tiles, e.g. a 2-row source
      // into 6 selected rows fills 6 rows, but into 5 rows fills only 2.
      if (workingRange.RowCount > num1 && workingRange.RowCount%num1 == 0)
        num1 = workingRange.RowCount;
      int num2 = !A_5 ? A_0.ColumnCount : A_0.RowCount;
      if (workingRange.ColumnCount > num2 && workingRange.ColumnCount%num2 == 0)
        num2 = workingRange.ColumnCount;
      workingRange = (Worksheet.SaveSettings) workingRange [0, 0, num1 - 1, num2 - 1];
      SaveRangeState (workingRange);
      if (s == null)
        s = workingRange.Address;
      else
        s = s + workingRange.ffs().ifw().ᜃ().ToString() + workingRange.Address;
      if ((A_2 != PasteType.All || A_3 != PasteOperation.None) | A_4 | A_5 || cutRange != null)
      {
        ((Worksheet.SaveSettings) A_0).ᜀ ((IRange) workingRange, A_2, A_3, A_4, A_5, (Worksheet.SaveSettings) cutRange);
        // The pending cut is consumed by the first area; later areas copy without moving.
        cutRange = null;
      }
      else
        A_0.Copy (workingRange);
    }
    IRange range1 = A_1.Worksheet.Cells [s];
    IRange range2 = range1 [0, 0];
    A_1.Worksheet.WindowInfo.SetSelection (range1, range2, 0);
  }

  private static void SaveRangeState (Worksheet.SaveSettings A_0)
  {
    // Range state is saved only while a PasteSpecial command is executing.
    CommandRange.PasteSpecial executingCommand = PanelContext.ᜀ (A_0.ffs(), true).lre().ExecutingCommand as CommandRange.PasteSpecial;
    if (executingCommand == null)
      return;
    executingCommand.SaveRangeStateForPaste (A_0, clipboardRange, cutRange);
  }

  private static ᜀ CopyToClipboard (Command A_0, IRange A_1, bool A_2)
  {
    Worksheet.SaveSettings tn1 = (Worksheet.SaveSettings) A_1;
    FeatureFlags ad1 = (FeatureFlags) Factory.GetWorkbookSet (A_1.WorkbookSet.Culture);
    ad1.NeverRecalc = true;
    ad1.ᜀ (tn1.ffs());
    IWorkbook wb = ad1.ifh().ᜅ();
    wb.FullName = "__clipboard";
    IWorksheet worksheet = wb.Worksheets [0];
    int row1 = A_1.Row;
    int row2 = row1 + A_1.RowCount - 1;
    int column1 = A_1.Column;
    int column2 = column1 + A_1.ColumnCount - 1;
    if (tn1.fft().ᜏ())
    {
      int num = tn1.fft().cof(row1, row2);
      if (num != 0)
      {
        int key = tn1.fft().epy(row1, row2);
        if (key <= row2)
          row1 = key;
        row2 = row1 + num - 1;
      }
    }
    // The copy keeps the source's row and column addresses inside the temporary sheet.
    IRange range1 = worksheet.Cells [row1, column1, row2, column2];
    CopyAll(A_1, range1);
    if (!A_1.IsEntireColumns)
      A_1.Copy (range1, PasteType.ColumnWidths, PasteOperation.None, false, false);
    range1.Select();
    IPrintCommands cmbd = A_0.CommandManagerDelegate;
    MemoryStream memStrm = null;
    string biff8 = null;
    bool saveAsBiff = cmbd.IsPrintable;
    if (saveAsBiff)
    {
      memStrm = new MemoryStream();
      GradientFillFormat noVar = (GradientFillFormat) wb;
      noVar.ehk = true;
      // The flag is set only for the duration of the save and is reset even if saving fails.
      try
      {
        wb.SaveToStream (memStrm, FileFormat.Excel8);
      }
      finally
      {
        noVar.ehk = false;
      }
    }
    biff8 = ((Worksheet.SaveSettings) A_1).ᜦ();
    if (A_2)
    {
      // A cut clears the source right away; the source range is kept for the paste that follows.
      A_1.Clear();
      ((Worksheet.SaveSettings) A_1).ᜥ();
      // ClearClipboard also resets cutRange, so it has to run before the cut source is stored.
      ClearClipboard();
      cutRange = A_1;
    }
    else
      ClearClipboard();
    // The system clipboard and clipboardRange are updated only when the caller runs the returned
    // action.
    return () =>
    {
      cmbd.ᜀ ((object) memStrm, biff8, GetClipboardId ());
      clipboardRange = range1;
      if (!saveAsBiff)
        clipboardText = biff8;
    };
  }
  #endregion
}
