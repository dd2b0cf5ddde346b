/*
 * Keeps one process-wide clipboard for cell ranges in static fields shared by every method here.
 * Copy and cut copy the range into a private scratch workbook set and return a deferred action
 * that passes the data and an identifier to the command manager delegate, and only then records
 * the clipboard range. Paste first checks that the system clipboard still holds this process's
 * copy and drops the copy if it does not. It then pastes from the in-memory range, from a Biff8
 * stream, or from tab- and newline-separated text, in that order of preference. Shape operations
 * always refuse.
 */
using System;
using System.IO;

using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

class ClipboardFormats
{
  /// <summary>
  /// Format name requested from the delegate in PasteRangeCore when no in-memory range is held.
  /// </summary>
  internal static string Biff8Format = "Biff8";
  /// <summary>
  /// Key read back through ᜁ in PasteRangeAsync and compared with GetClipboardId to tell whether
  /// the clipboard still holds this process's copy.
  /// </summary>
  internal static string ClipboardIdentifierName = "SpreadsheetGearClipboardID";

  /// <summary>
  /// The GUID is made on first use and then reused for every later copy, because clipboardId is
  /// never reset.
  /// </summary>
  private static string GetClipboardId ()
  {
    if (clipboardId == null)
      clipboardId = Guid.NewGuid().ToString();
    return clipboardId;
  }

  /// <summary>
  /// clipboardRange lives in a scratch workbook set that ClearClipboard disposes. cutRange is the
  /// source of a pending cut and is used up by the first pasted area.
  /// </summary>
  private static IRange clipboardRange, cutRange;
  private static string clipboardText, clipboardId;

  private static void CopyAll (IRange source, IRange destination)
  {
    source.Copy (destination, PasteType.All, PasteOperation.None, false, false);
  }

  internal static IRange GetClipboardRange ()
  {
    return clipboardRange;
  }

  /// <summary>
  /// Fields are reset only when a clipboard range exists, so a cutRange set without one survives
  /// this call.
  /// </summary>
  private static void ClearClipboard ()
  {
    if (clipboardRange != null)
    {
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

  internal static void SetCutRange (IRange range)
  {
    cutRange = range;
  }

  #region misc methods

  /// <summary>
  /// These three checks always return false, so CutShapes, CopyShapes and PasteShapes always throw.
  /// </summary>
  internal static bool CanCutShapes (IShapeRange shapes)
  {
    return false;
  }

  internal static bool CanCopyShapes (IShapeRange shapes)
  {
    return false;
  }

  internal static bool CanPasteShapes (IShapeRange shapes)
  {
    return false;
  }

  internal static void CutShapes (IShapeRange shapes)
  {
    if (!CanCutShapes (shapes))
      throw new InvalidOperationException ("Unable to cut.");
  }

  internal static void CopyShapes (IShapeRange shapes)
  {
    if (!CanCopyShapes (shapes))
      throw new InvalidOperationException ("Unable to copy.");
  }

  internal static void PasteShapes (IShapeRange shapes)
  {
    if (!CanPasteShapes (shapes))
      throw new InvalidOperationException ("Unable to paste.");
  }

  /// <summary>
  /// Only null checks: any non-null range with a delegate can be cut or copied.
  /// </summary>
  internal static bool CanCutRange (IPrintCommands commandManagerDelegate, IRange range)
  {
    return commandManagerDelegate != null && range != null;
  }

  internal static bool CanCopyRange (IPrintCommands commandManagerDelegate, IRange range)
  {
    return commandManagerDelegate != null && range != null;
  }

  /// <summary>
  /// Needs a non-null delegate whenever clipboardRange is set. When IsPrintable is true it compares
  /// the stored identifier with GetClipboardId. Otherwise it compares the clipboard text with
  /// clipboardText saved at copy time. A missing or different value drops the in-memory copy. The
  /// result depends only on range being non-null.
  /// </summary>
  internal static async ClipboardResult<bool> PasteRangeAsync (IPrintCommands commandManagerDelegate, IRange range)
  {
    if (clipboardRange != null)
    {
      if (commandManagerDelegate.IsPrintable)
      {
        string x = commandManagerDelegate.ᜁ (ClipboardIdentifierName) as string;

        if (x == null || x != GetClipboardId())
          ClearClipboard ();
      }
      else
      {
        string y = await ActionHelper.ᜂ<string> (commandManagerDelegate.ᜄ());

        if (y == null || !string.Equals (clipboardText, y))
          ClearClipboard ();
      }
    }

    return range != null;
  }
  #endregion

  #region clipboard commands

  /// <summary>
  /// Returns the action from CopyToClipboard with cut set, which clears the source and records it
  /// as cutRange.
  /// </summary>
  internal static ᜀ CutRange2 (Command command, IRange range)
  {
    if (!CanCutRange (command.CommandManagerDelegate, range))
      throw new InvalidOperationException ("Unable to cut.");

    ((Worksheet.SaveSettings) range).ᜪ();
    return CopyToClipboard (command, range, true);
  }

  internal static ᜀ CopyRange (Command command, IRange range)
  {
    if (!CanCopyRange (command.CommandManagerDelegate, range))
      throw new InvalidOperationException ("Unable to copy.");

    ((Worksheet.SaveSettings) range).ᜪ();
    return CopyToClipboard (command, range, false);
  }

  /// <summary>
  /// ᜂ and ᜃ bracket the whole paste, and the finally block runs ᜃ even on failure. It throws when
  /// the delegate or destination is null. A valid paste that finds no stream and no text quietly
  /// does nothing.
  /// </summary>
  internal static async ActionResult PasteRangeCore (Context context, Command command, IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose)
  {
    IPrintCommands commandManagerDelegate = command.CommandManagerDelegate;
    bool canPaste = false;
    if (commandManagerDelegate != null)
    {
      commandManagerDelegate.ᜂ();
      try
      {
        canPaste = await ActionHelper.ᜂ<bool> (PasteRangeAsync (commandManagerDelegate, destination));
        if (canPaste)
        {
          if (clipboardRange != null)
          {
            await ActionHelper.ᜃ (command.WorkbookSet.ᜀ (context, new ᜀ (() => PasteAreas (clipboardRange, destination, pasteType, pasteOperation, skipBlanks, transpose))));
          }
          else
          {
            // A returned object that is not a Stream falls through to the text path.
            Stream stream = await ActionHelper.ᜂ<object> (commandManagerDelegate.ᜀ (Biff8Format)) as Stream;
            if (stream != null)
            {
              await ActionHelper.ᜃ (command.WorkbookSet.ᜀ (context, new ᜀ (() => PasteFromStream (command, destination, pasteType, pasteOperation, skipBlanks, transpose, stream))));
            }
            else
            {
              string text = await ActionHelper.ᜂ<string> (commandManagerDelegate.ᜄ());
              if (text != null)
                await ActionHelper.ᜃ (command.WorkbookSet.ᜀ (context, new ᜀ (() => PasteText (destination, text))));
            }
          }
        }
      }
      finally
      {
        commandManagerDelegate.ᜃ();
      }
    }
    if (!canPaste)
      throw new InvalidOperationException ("Unable to paste.");
  }
  #endregion

  #region private methods

  /// <summary>
  /// Parses the text twice. The first pass (target null) only measures the block's extent from the
  /// selection's top-left cell, then checks bounds, builds and selects the target range, and
  /// rewinds. The second pass writes each value. For example, "a\tb\r\nc" from row 1, column 1
  /// gives lastRow 2 and lastColumn 2, a 2x2 target.
  /// </summary>
  private static void PasteText (IRange destination, string text)
  {
    Worksheet.SaveSettings selection = (Worksheet.SaveSettings) destination.Worksheet.WindowInfo.RangeSelection;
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
    while (true)
    {
      // '\0' marks the end of the text.
      char c = pos < text.Length ? text [pos] : '\0';
      // A value is cut off after 32767 characters.
      bool endOfValue = c == '\0' || c == '\t' || c == '\n' || c == '\r' || pos - start == 32767;
      if (!endOfValue)
      {
        pos++;
        continue;
      }
      // Empty values write nothing. A separator after an empty value still counts its row, so
      // blank lines widen the block, but a trailing newline does not, because the '\0' branch adds
      // no row.
      if (start < pos)
      {
        if (row > lastRow)
          lastRow = row;
        if (target != null)
        {
          bool unused;
          worksheet.SetTextValue (row, column, text.Substring (start, pos - start), ReferenceStyle.A1, out unused, false);
        }
      }
      else if (c != '\0' && row > lastRow)
        lastRow = row;

      // A trailing tab still widens lastColumn by one.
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
        // CRLF counts as one line break.
        if (c == '\r' && pos < text.Length && text [pos] == '\n')
          pos++;
      }
      else if (c != '\0')
      {
        // A value cut at the length limit continues on the next row. pos is not advanced, so no
        // character is lost.
        row++;
        column = firstColumn;
      }
      else if (target == null)
      {
        // This check happens before any cell is written, so a failed check leaves the sheet
        // unchanged.
        if (!ArgumentValidator.ᜀ (firstRow, firstColumn, lastRow, lastColumn))
          throw new InvalidOperationException ("Pasting would extend beyond worksheet bounds.");
        target = (Worksheet.SaveSettings) worksheet.Cells [firstRow, firstColumn, lastRow, lastColumn];
        SaveRangeState (target);
        target.ffv();
        target.Select();
        // Rewind for the writing pass.
        start = pos = 0;
        row = firstRow;
        column = firstColumn;
      }
      else
      {
        // The second '\0' ends the writing pass, and this is the only way out of the loop.
        target.ᜀ (NameChangeKind.Changed);
        return;
      }
      start = pos;
    }
  }

  /// <summary>
  /// Loads the stream into a throwaway workbook set in the destination's culture with recalculation
  /// off, and disposes it after pasting. The source is the first sheet's selection or a range built
  /// from eqb's bounds, depending on ᜁ.
  /// </summary>
  private static void PasteFromStream (Command command, IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose, Stream stream)
  {
    IWorkbookSet workbookSet = Factory.GetWorkbookSet (destination.WorkbookSet.Culture);
    workbookSet.NeverRecalc = true;
    IWorkbook workbook = workbookSet.Workbooks.OpenFromStream (stream);
    workbook.FullName = "__biff8";
    using (workbook.WorkbookSet)
    {
      Worksheet worksheet = (Worksheet) workbook.Worksheets [0];
      IRange rangeSelection = worksheet.ᜢ().RangeSelection;
      worksheet.ᝍ ();
      CellRange2 rfVar1 = worksheet.eqb();
      CellRange2 rfVar2 = new CellRange2 (rangeSelection.Row, rangeSelection.Column, rangeSelection.Row + rangeSelection.RowCount - 1, rangeSelection.Column + rangeSelection.ColumnCount - 1);
      PasteAreas (rfVar2.ᜁ (rfVar1) ? rangeSelection : worksheet.Cells [rfVar1.ᜋ(), rfVar1.ᜃ(), rfVar1.ᜌ(), rfVar1.ᜄ()], destination, pasteType, pasteOperation, skipBlanks, transpose);
    }
  }

  /// <summary>
  /// Each destination area takes the source's size (swapped when transposing). A larger dimension
  /// is kept only when it is an exact multiple, so the source tiles. For example, 2 source rows
  /// into 6 gives 6, into 5 gives 2, and into 1 gives 2. The area addresses are joined into one
  /// selection with its first cell active.
  /// </summary>
  private static void PasteAreas (IRange source, IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose)
  {
    string s = null;
    for (int index = 0; index < destination.AreaCount; ++index)
    {
      Worksheet.SaveSettings workingRange = (Worksheet.SaveSettings) destination.GetArea (index);
      int num1 = !transpose ? source.RowCount : source.ColumnCount;
      if (workingRange.RowCount > num1 && workingRange.RowCount%num1 == 0)
        num1 = workingRange.RowCount;
      int num2 = !transpose ? source.ColumnCount : source.RowCount;
      if (workingRange.ColumnCount > num2 && workingRange.ColumnCount%num2 == 0)
        num2 = workingRange.ColumnCount;
      workingRange = (Worksheet.SaveSettings) workingRange [0, 0, num1 - 1, num2 - 1];
      SaveRangeState (workingRange);
      if (s == null)
        s = workingRange.Address;
      else
        s = s + workingRange.ffs().ifw().ᜃ().ToString() + workingRange.Address;
      // Non-default options or a pending cut take the ᜀ path. Clearing cutRange afterwards means
      // only the first area is pasted as a cut, and later areas are plain copies.
      if ((pasteType != PasteType.All || pasteOperation != PasteOperation.None) | skipBlanks | transpose || cutRange != null)
      {
        ((Worksheet.SaveSettings) source).ᜀ ((IRange) workingRange, pasteType, pasteOperation, skipBlanks, transpose, (Worksheet.SaveSettings) cutRange);
        cutRange = null;
      }
      else
        source.Copy (workingRange);
    }
    IRange range1 = destination.Worksheet.Cells [s];
    IRange range2 = range1 [0, 0];
    destination.Worksheet.WindowInfo.SetSelection (range1, range2, 0);
  }

  /// <summary>
  /// Has an effect only while a CommandRange.PasteSpecial is executing. Both paste paths call it
  /// before writing, so it sees the cells as they were before the paste.
  /// </summary>
  private static void SaveRangeState (Worksheet.SaveSettings range)
  {
    CommandRange.PasteSpecial executingCommand = PanelContext.ᜀ (range.ffs(), true).lre().ExecutingCommand as CommandRange.PasteSpecial;
    if (executingCommand == null)
      return;
    executingCommand.SaveRangeStateForPaste (range, clipboardRange, cutRange);
  }

  /// <summary>
  /// Copies into row and column positions that match the source in a recalc-free scratch workbook,
  /// with row bounds adjusted via cof and epy when ᜏ holds. Column widths are copied unless whole
  /// columns are taken. A Biff8 stream is saved only when IsPrintable is true, with ehk set for the
  /// save and reset in finally.
  /// </summary>
  private static ᜀ CopyToClipboard (Command command, IRange range, bool cut)
  {
    Worksheet.SaveSettings tn1 = (Worksheet.SaveSettings) range;
    FeatureFlags ad1 = (FeatureFlags) Factory.GetWorkbookSet (range.WorkbookSet.Culture);
    ad1.NeverRecalc = true;
    ad1.ᜀ (tn1.ffs());
    IWorkbook wb = ad1.ifh().ᜅ();
    wb.FullName = "__clipboard";
    IWorksheet worksheet = wb.Worksheets [0];
    int row1 = range.Row;
    int row2 = row1 + range.RowCount - 1;
    int column1 = range.Column;
    int column2 = column1 + range.ColumnCount - 1;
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
    IRange range1 = worksheet.Cells [row1, column1, row2, column2];
    CopyAll(range, range1);
    if (!range.IsEntireColumns)
      range.Copy (range1, PasteType.ColumnWidths, PasteOperation.None, false, false);
    range1.Select();
    IPrintCommands cmbd = command.CommandManagerDelegate;
    MemoryStream memStrm = null;
    string biff8 = null;
    bool saveAsBiff = cmbd.IsPrintable;
    if (saveAsBiff)
    {
      memStrm = new MemoryStream();
      GradientFillFormat noVar = (GradientFillFormat) wb;
      noVar.ehk = true;
      try
      {
        wb.SaveToStream (memStrm, FileFormat.Excel8);
      }
      finally
      {
        noVar.ehk = false;
      }
    }
    biff8 = ((Worksheet.SaveSettings) range).ᜦ();
    // cutRange is set after ClearClipboard, which would otherwise null it.
    if (cut)
    {
      range.Clear();
      ((Worksheet.SaveSettings) range).ᜥ();
      ClearClipboard();
      cutRange = range;
    }
    else
      ClearClipboard();
    // clipboardRange is set only when the returned action runs, so until then a paste sees no
    // in-memory copy.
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
