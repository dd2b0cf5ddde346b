/*
 * Exposes a Worksheet2 through the ISheet interface by forwarding every property and method to the
 * wrapped worksheet. The adapter keeps no state of its own beyond that reference.
 */
using SpreadsheetGear;

internal class SheetAdapter : ISheet, IPrintable
{
  #region Gets

  public int Index
  {
    get
    {
      return worksheet.Index;
    }
  }

  public bool IsDisposed
  {
    get
    {
      return worksheet.IsDisposed;
    }
  }

  public string Name
  {
    get
    {
      return worksheet.Name;
    }
    set
    {
      worksheet.Name = value;
    }
  }

  public SpreadsheetGear.ITab Tab
  {
    get
    {
      // The worksheet itself serves as the tab, so no separate object is created.
      return worksheet;
    }
  }

  public SpreadsheetGear.SheetType Type
  {
    get
    {
      return worksheet.Type;
    }
  }

  public SpreadsheetGear.SheetVisibility Visible
  {
    get
    {
      return worksheet.Visible;
    }
    set
    {
      worksheet.Visible = value;
    }
  }

  public SpreadsheetGear.IWorkbook Workbook
  {
    get
    {
      // Workbook and WorkbookSet are fetched from the worksheet on each read rather than cached
      // here.
      return worksheet.GetWorkbook();
    }
  }

  public SpreadsheetGear.IWorkbookSet WorkbookSet
  {
    get
    {
      return worksheet.GetWorkbookSet();
    }
  }

  #endregion
  #region Methods

  /// <summary>
  /// Copy and move calls return whatever sheet the worksheet returns.
  /// </summary>
  public SpreadsheetGear.ISheet CopyAfter(SpreadsheetGear.ISheet sheet)
  {
    return worksheet.CopyAfter(sheet);
  }

  public SpreadsheetGear.ISheet CopyBefore(SpreadsheetGear.ISheet sheet)
  {
    return worksheet.CopyBefore(sheet);
  }

  public void Delete()
  {
    worksheet.Delete();
  }

  public SpreadsheetGear.IRange EvaluateRange(string formula)
  {
    return worksheet.EvaluateRange(formula);
  }

  public SpreadsheetGear.IRange[] EvaluateRanges(string formula)
  {
    return worksheet.EvaluateRanges(formula);
  }

  public object EvaluateValue(string formula)
  {
    return worksheet.EvaluateValue(formula);
  }

  public object[] EvaluateValues(string formula)
  {
    return worksheet.EvaluateValues(formula);
  }

  public SpreadsheetGear.ISheet MoveAfter(SpreadsheetGear.ISheet sheet)
  {
    return worksheet.MoveAfter(sheet);
  }

  public SpreadsheetGear.ISheet MoveBefore(SpreadsheetGear.ISheet sheet)
  {
    return worksheet.MoveBefore(sheet);
  }

  public void Select()
  {
    worksheet.Select();
  }

  #endregion
  #region Private Data Members

  /// <summary>
  /// Set once in the constructor. IsDisposed reports the worksheet's own state, so this adapter
  /// does not track disposal itself.
  /// </summary>
  private readonly Worksheet2 worksheet;

  #endregion
  #region Internal Methods

  internal SheetAdapter(Worksheet2 worksheet)
  {
    this.worksheet = worksheet;
  }

  #endregion
  #region Internal Members

  /// <summary>
  /// Gives internal callers the same Worksheet2 that the adapter forwards to.
  /// </summary>
  internal Worksheet2 Inner()
  {
    return worksheet;
  }

  #endregion
}
