/*
 * Reads and searches the cells of one block. A block is a run of Count consecutive rows starting
 * at Start, and its values live in one of the owning CellBlock's column arrays from CellOffset
 * onward. The block's Kind picks the array: doubleValues holds numbers, objectValues holds
 * formulas, and intValues holds string-table indexes and the codes of the flag and code kinds.
 * Each accessor turns the row into an offset from Start and checks it against Count. It then reads
 * the array, or hands the formula cell the sheet and row. Extend and Trim resize the block's slice
 * through a ValueColumn and store the new CellOffset it returns.
 */
using SpreadsheetGear;

internal partial class CellBlock : ColumnBase
{
  #region Block

  internal partial struct Block
  {
    #region Instance Methods

    /// <summary>
    /// Searches rows from..to in direction step for the first cell whose match kind equals kind,
    /// and writes that cell's absolute row to found. The clamps below handle step values of 1 and
    /// -1. Number and string blocks answer from the block kind alone, while formula and code blocks
    /// are scanned cell by cell.
    /// </summary>
    internal bool FindMatch(ref EvalContext.EvalArgs args, CellBlock block, int from, int to, Calc.MatchKind kind, ref int found, int step)
    {
      var first = from - Start;
      var last = to - Start;

      // The start is pulled into the block only toward the scan direction, and the end is clamped
      // into 0..Count-1. With Start 10, Count 5, from 8, to 20 and step 1, first -2 becomes 0 and
      // last 10 becomes 4.
      if (first < 0 && step == 1)
        first = 0;
      else if (first >= Count && step == -1)
        first = Count - 1;

      if (last >= Count)
        last = Count - 1;
      else if (last < 0)
        last = 0;

      // A range that lies wholly past the block in the scan direction ends up reversed and is
      // rejected. With from 25 and step 1 in the example above, first is 15 and last is 4, so (4 -
      // 15) * 1 is negative.
      if ((last - first) * step < 0)
        return false;

      switch (Kind)
      {
        // Every cell in a number block matches Number, so the first row of the clamped range is
        // reported without scanning.
        case CellKind.Numbers:
          if (kind == Calc.MatchKind.Number)
          {
            found = Start + first;
            return true;
          }
          return false;

        case CellKind.Formulas:
          var cells = block.objectValues.Items;
          for (; ; )
          {
            // The shared cursor in args is moved to the cell's row before the cell is asked for
            // its match kind, so the formula sees its own position.
            args.CellPosition.MoveTo(block, Start + first);
            if (cells[CellOffset + first].GetMatchKind(ref args) == kind)
            {
              found = Start + first;
              return true;
            }
            // The check comes after the test so that last itself is examined, and it ends the loop
            // in either scan direction.
            if (first == last)
              break;
            first += step;
          }
          return false;

        case CellKind.Strings:
          if (kind == Calc.MatchKind.Text)
          {
            found = Start + first;
            return true;
          }
          break;

        default:
          if (kind == Calc.MatchKind.Error || kind == Calc.MatchKind.Logical)
          {
            var codes = block.intValues.Items;
            for (; ; )
            {
              var code = codes[CellOffset + first];
              // Codes 255 and 0 count as logical values, and every other code counts as an error.
              if (kind == (code == 255 || code == 0 ? Calc.MatchKind.Logical : Calc.MatchKind.Error))
              {
                found = Start + first;
                return true;
              }
              if (first == last)
                break;
              first += step;
            }
          }
          return false;
      }
      return false;
    }

    internal bool VisitCell
    (
      CellBlock block,
      int row,
      Calc.IResultSink sink,
      bool force
    )
    {
      // Rows past the end of the block push an empty value into the sink and return false, so the
      // caller can tell a stored cell from the empty fill.
      int offset = row - Start;
      if (offset < Count)
      {
        switch (Kind)
        {
          case CellKind.Numbers:
            sink.AddNumber(block.doubleValues.Items[CellOffset + offset]);
            break;

          case CellKind.Formulas:
            block.objectValues.Items[CellOffset + offset].Visit
            (
              block.Sheet(),
              row,
              sink,
              force
            );
            break;

          case CellKind.Strings:
            block.StringTable().Visit
            (
              block.intValues.Items[CellOffset + offset],
              sink
            );
            break;

          default:
            // Flag and code blocks pass the raw stored code through to the sink.
            sink.AddCode(block.intValues.Items[CellOffset + offset]);
            break;
        }
        return true;
      }
      sink.AddEmpty();
      return false;
    }

    internal void NotifyCell
    (
      CellBlock block,
      int row,
      Calc.IResultSink sink
    )
    {
      int offset = row - Start;
      // Only formula cells are notified; other kinds, and rows past the end, do nothing.
      if (offset < Count && Kind == CellKind.Formulas)
        block.objectValues.Items[CellOffset + offset].Notify
        (
          block.Sheet(),
          sink,
          row
        );
    }

    internal bool IsPending(CellBlock block, int row)
    {
      int offset = row - Start;
      if (offset < Count && Kind == CellKind.Formulas)
      {
        Worksheet2.CellValueKind valueKind = block.objectValues.Items[CellOffset + offset].GetValueKind();
        return
          valueKind == Worksheet2.CellValueKind.Text2 ||
          valueKind == Worksheet2.CellValueKind.Empty2;
      }
      return false;
    }

    internal bool TryGetNumber
    (
      CellBlock block,
      int row,
      ref double value,
      bool force
    )
    {
      // Only number and formula cells can yield a number. For strings, codes and rows past the end
      // it returns false, and value keeps whatever the caller passed in.
      int offset = row - Start;
      if (offset < Count)
      {
        switch (Kind)
        {
          case CellKind.Numbers:
            value = block.doubleValues.Items[CellOffset + offset];
            return true;

          case CellKind.Formulas:
            return block.objectValues.Items[CellOffset + offset].TryGetNumber
            (
              block.Sheet(),
              row,
              ref value,
              force
            );
        }
      }

      return false;
    }

    internal double GetNumber(CellBlock block, int row)
    {
      int offset = row - Start;
      // Neither this method nor GetLogical checks Count, and any kind other than Numbers reads the
      // formula storage in objectValues.
      return Kind != CellKind.Numbers ?
        block.objectValues.Items[CellOffset + offset].GetNumber() :
        block.doubleValues.Items[CellOffset + offset];
    }

    internal bool GetLogical(CellBlock block, int row)
    {
      int offset = row - Start;
      return Kind != CellKind.Flags ?
        block.objectValues.Items[CellOffset + offset].GetLogical() :
        IsNonZero(block.intValues.Items[CellOffset + offset]);
    }

    internal SparseMap GetReference
    (
      CellBlock block,
      int row,
      ref SparseMap map,
      bool refresh
    )
    {
      int offset = row - Start;
      if (offset < Count)
      {
        switch (Kind)
        {
          case CellKind.Formulas:
            // When refresh is set, the formula cell is refreshed for its row before its reference
            // is read.
            if (refresh)
              block.objectValues.Items[CellOffset + offset].Refresh
              (
                block.Sheet(),
                row
              );
            return block.objectValues.Items[CellOffset + offset].GetReference(block.Sheet());

          case CellKind.Strings:
            // String cells fill the caller's map from the string table and return that same map.
            block.StringTable().Fill
            (
              block.intValues.Items[CellOffset + offset],
              ref map
            );
            return map;
        }
      }
      return SparseMap.Empty2;
    }

    internal object GetValue(CellBlock block, int row)
    {
      int offset = row - Start;
      if (offset < Count)
      {
        // From here on, offset indexes the column array directly rather than the block.
        offset += CellOffset;
        switch (Kind)
        {
          case CellKind.Numbers:
            return block.doubleValues.Items[offset];

          case CellKind.Formulas:
            return block.objectValues.Items[offset].GetValue(block.Sheet(), row);

          case CellKind.Strings:
            return block.StringTable().GetValue(block.intValues.Items[offset]);

          default:
            int code = block.intValues.Items[offset];
            // Boolean codes return the shared true or false objects set up in the static
            // constructor. Other codes map through ToValueError to a preallocated error object.
            if (IsBooleanValue(code))
            {
              if (!IsNonZero(code))
                return Marker9;

              return Marker8;
            }

            int error = (int)ToValueError(code);
            return Sentinels[error];
        }
      }
      return null;
    }

    #endregion
    #region Static Constructor

    static Block()
    {
      // The array order must match the numeric values ToValueError yields, because GetValue
      // indexes this array with them; slot 0 is null.
      Sentinels = new object[]
      {
        null,
        Marker1 = ValueError.Null,
        Marker2 = ValueError.Div0,
        Marker3 = ValueError.Value,
        Marker4 = ValueError.Ref,
        Marker5 = ValueError.Name,
        Marker6 = ValueError.Num,
        Marker7 = ValueError.NA,
      };
      Marker8 = true;
      Marker9 = false;
    }

    #endregion

    internal int Extend
    <
      T,
      TOp
    >
    (
      CellBlock block,
      ref ValueColumn<T, TOp> column,
      int newCount
    ) where TOp : struct, IOperation
    {
      // Resize receives the old CellOffset and Count and returns the slice's new start. That is
      // why Count is updated only after the call.
      CellOffset = column.Resize(CellOffset, Count, newCount, block);
      Count = newCount;
      return CellOffset;
    }

    internal int Trim
    <
      T,
      TOp
    >
    (
      CellBlock block,
      ref ValueColumn<T, TOp> column,
      int count
    ) where TOp : struct, IOperation
    {
      // Adds count cells in front of the block. GrowFront returns the new slice start, and Start
      // moves back by count. With Start 10, Count 5 and count 3, the block becomes Start 7 with
      // Count 8.
      CellOffset = column.GrowFront(CellOffset, Count, count, block);
      Start -= count;
      Count += count;
      return CellOffset;
    }

    internal void Validate(CellBlock block)
    {
    }

    internal SpreadsheetGear.ValueType GetValueType
    (
      CellBlock block,
      int row
    )
    {
      var offset = row - Start;
      if (offset < Count)
      {
        switch (Kind)
        {
          case CellKind.Numbers:
            return SpreadsheetGear.ValueType.Number;

          case CellKind.Strings:
            return SpreadsheetGear.ValueType.Text;

          case CellKind.Formulas:
            return block.objectValues.Items[CellOffset + offset].GetValueType(block.Sheet(), row);

          default:
            // Flag and code blocks report Logical for boolean codes and Error for the rest.
            return !IsBooleanValue(block.intValues.Items[CellOffset + offset]) ?
              SpreadsheetGear.ValueType.Error :
              SpreadsheetGear.ValueType.Logical;
        }
      }
      return SpreadsheetGear.ValueType.Empty;
    }
  }

  #endregion
  #region CellKind

  /// <summary>
  /// Flags and Codes both store their values in intValues and share the default branches above,
  /// though GetLogical reads only Flags from there.
  /// </summary>
  internal enum CellKind : byte
  {
    Numbers = 0,
    Formulas = 1,
    Strings = 2,
    Flags = 3,
    Codes = 4,
  }

  #endregion
}
