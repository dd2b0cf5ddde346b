/*
 * Aggregates worksheet values for functions such as SUM, AVERAGE, MAX, STDEV, MODE, MEDIAN, LARGE
 * and PERCENTILE, one aggregate kind per accumulator. Callers push numbers in batches through
 * AccumulateValues or AccumulateCells, report skipped, index-coded or error entries through
 * SkipValues, AccumulateIndices, CountNumber and AccumulateError, and then call Evaluate to write
 * the result to an IResultSink. Running kinds keep only count, runningValue and sumOfSquares.
 * Mode, Median and the order statistics keep their numbers in the shared value and index buffers
 * instead. The variance family needs two passes, and Evaluate returns false after the first so
 * that the caller feeds the same values again.
 */
using System.Diagnostics;
using System;
using SpreadsheetGear;

internal partial class Calc
{
  // Accumulates state which is associated with a single unit of work (for example summing up a range of cells).
  internal partial struct Accumulator
  {
    /// <summary>
    /// Depends on enum order: Largest and every member declared after it (Smallest and the four
    /// percentile and quartile kinds) count as order statistics, but Median does not.
    /// </summary>
    internal static bool IsOrderStatistic(AggregateKind kind)
    {
      return kind >= AggregateKind.Largest;
    }

    internal enum AccumulatorMode
    {
      /// <summary>
      /// Zero, so a default ArgumentInfo starts as Unset.
      /// </summary>
      Unset = 0,
      First,
      Second,
      Third,
      Fourth,
      Fifth,
      Sixth,
      Seventh,
      Eighth,
      Ninth
    }

    internal struct ArgumentInfo
    {
      internal AccumulatorMode Kind;
      internal IWorksheetBase Reference;
      internal LinkKind Sheet;
      internal AreaRef Area;
      internal int StartIndex;
      internal int EndIndex;
      internal int Position;
    }

    internal enum EvaluationMode
    {
      Idle = 0,
      Accumulating,
      Collecting
    }

    /// <summary>
    /// Declaration order matters, because IsOrderStatistic compares with &gt;= Largest.
    /// </summary>
    internal enum AggregateKind : byte
    {
      None = 0,
      Average,
      Count,
      CountA,
      Max,
      Min,
      Product,
      StDev,
      StDevP,
      Sum,
      Var,
      VarP,
      Median,
      Mode,
      Largest,
      Smallest,
      PercentileInclusive,
      QuartileInclusive,
      PercentileExclusive,
      QuartileExclusive
    }

    /// <summary>
    /// Reads length numbers from values starting at start. Average and Sum break out of the switch
    /// to the summing loop at the bottom, and every other kind returns from its case. For Max, Min
    /// and Product the first value ever seen (count == 0) seeds runningValue and sets count to 1,
    /// so an empty accumulator never compares or multiplies against an unset running value.
    /// </summary>
    internal void AccumulateValues(double[] values, int start, int length)
    {
      switch (this.Kind())
      {
      case AggregateKind.Average:
        count += length;
        break;

      case AggregateKind.Sum:
        break;

      case AggregateKind.Max:
      {
        double max = runningValue;
        if (count == 0)
        {
          max = values[start++];
          length--;
          count = 1;
        }
        for (int i = 0; i < length; i++)
        {
          if (max < values[start + i])
            max = values[start + i];
        }
        runningValue = max;
        return;
      }

      case AggregateKind.Min:
      {
        double min = runningValue;
        if (count == 0)
        {
          min = values[start++];
          length--;
          count = 1;
        }
        for (int i = 0; i < length; i++)
        {
          if (min > values[start + i])
            min = values[start + i];
        }
        runningValue = min;
        return;
      }

      case AggregateKind.Product:
      {
        double product = runningValue;
        if (count == 0)
        {
          product = values[start++];
          length--;
          count = 1;
        }
        for (int i = 0; i < length; i++)
        {
          product *= values[start + i];
          // Once the product's magnitude falls below 2.2250738585072014E-308 it is set to exactly
          // 0 and the rest of this batch is skipped. For example, 1e-200 times 1e-200 gives 0 and
          // not a tiny subnormal value.
          if (Math.Abs(product) < 2.2250738585072014E-308)
          {
            product = 0.0;
            break;
          }
        }
        runningValue = product;
        return;
      }

      case AggregateKind.StDev:
      case AggregateKind.StDevP:
      case AggregateKind.Var:
      case AggregateKind.VarP:
        // Second pass of the two-pass variance: by now Evaluate has replaced runningValue with the
        // mean and set dataKind to 1, so each value adds its squared deviation from that mean. On
        // the first pass (dataKind 0) the values are only counted and summed below.
        if (dataKind != 0)
        {
          double mean = runningValue;
          double squares = sumOfSquares;
          for (int i = 0; i < length; i++)
          {
            double deviation = values[start + i] - mean;
            squares += deviation * deviation;
          }
          sumOfSquares = squares;
          return;
        }
        count += length;
        break;

      // Count and CountA count every numeric value without summing it.
      case AggregateKind.Count:
      case AggregateKind.CountA:
        count += length;
        return;

      // Each value goes to AddDistinct, and Evaluate later reads the per-value numbers from the
      // index buffer to pick the mode.
      case AggregateKind.Mode:
        for (int i = 0; i < length; i++)
          this.AddDistinct(values[start + i]);
        return;

      // Order statistics and Median keep every value in the value buffer for Evaluate.
      default:
        this.AppendValues(values, start, length);
        return;
      }

      // Shared sum for Average, Sum and the first variance pass, accumulated in a local and stored
      // once.
      double sum = runningValue + values[start];
      for (int i = 1; i < length; i++)
        sum += values[start + i];
      runningValue = sum;
    }

    /// <summary>
    /// Same algorithm as AccumulateValues, but each number is taken from a cell through Number2(),
    /// and order statistics go to AppendRanges instead of AppendValues.
    /// </summary>
    internal void AccumulateCells(Worksheet2.Cell[] cells, int start, int length)
    {
      switch (this.Kind())
      {
      case AggregateKind.Average:
        count += length;
        break;

      case AggregateKind.Sum:
        break;

      case AggregateKind.Max:
      {
        double max = runningValue;
        if (count == 0)
        {
          max = cells[start++].Number2();
          length--;
          count = 1;
        }
        for (int i = 0; i < length; i++)
        {
          if (max < cells[start + i].Number2())
            max = cells[start + i].Number2();
        }
        runningValue = max;
        return;
      }

      case AggregateKind.Min:
      {
        double min = runningValue;
        if (count == 0)
        {
          min = cells[start++].Number2();
          length--;
          count = 1;
        }
        for (int i = 0; i < length; i++)
        {
          if (min > cells[start + i].Number2())
            min = cells[start + i].Number2();
        }
        runningValue = min;
        return;
      }

      case AggregateKind.Product:
      {
        double product = runningValue;
        if (count == 0)
        {
          product = cells[start++].Number2();
          length--;
          count = 1;
        }
        for (int i = 0; i < length; i++)
        {
          product *= cells[start + i].Number2();
          if (Math.Abs(product) < 2.2250738585072014E-308)
          {
            product = 0.0;
            break;
          }
        }
        runningValue = product;
        return;
      }

      case AggregateKind.StDev:
      case AggregateKind.StDevP:
      case AggregateKind.Var:
      case AggregateKind.VarP:
        if (dataKind != 0)
        {
          double mean = runningValue;
          double squares = sumOfSquares;
          for (int i = 0; i < length; i++)
          {
            double deviation = cells[start + i].Number2() - mean;
            squares += deviation * deviation;
          }
          sumOfSquares = squares;
          return;
        }
        count += length;
        break;

      case AggregateKind.Count:
      case AggregateKind.CountA:
        count += length;
        return;

      case AggregateKind.Mode:
        for (int i = 0; i < length; i++)
          this.AddDistinct(cells[start + i].Number2());
        return;

      default:
        this.AppendRanges(cells, start, length);
        return;
      }

      double sum = runningValue + cells[start].Number2();
      for (int i = 1; i < length; i++)
        sum += cells[start + i].Number2();
      runningValue = sum;
    }

    /// <summary>
    /// Non-numeric entries that are skipped still count toward CountA and are ignored by every
    /// other kind.
    /// </summary>
    internal void SkipValues(int length)
    {
      if (this.Kind() == AggregateKind.CountA)
        count += length;
    }

    /// <summary>
    /// Handles entries stored as int codes that CellBlock tests with IsBooleanValue. With
    /// ignoreErrors set, CountA counts only the entries that pass IsBooleanValue, and the other
    /// kinds ignore them all. Otherwise CountA counts every entry, and any other kind passes the
    /// ValueError of the first entry that fails IsBooleanValue to args and stops at that entry.
    /// </summary>
    internal void AccumulateIndices(ref EvalContext.EvalArgs args, int[] values, int start, int length)
    {
      switch (this.Kind())
      {
      case AggregateKind.Count:
        return;
      case AggregateKind.CountA:
        if (ignoreErrors)
        {
          for (int i = 0; i < length; ++i)
          {
            if (CellBlock.IsBooleanValue(values[start + i]))
              ++count;
          }
        }
        else
          count += length;
        return;
      default:
        if (ignoreErrors)
          return;
        for (int i = 0; i < length; ++i)
        {
          int value = values[start + i];
          if (CellBlock.IsBooleanValue(value))
            continue;
          args.ᜀ(CellBlock.ToValueError(value));
          return;
        }
        return;
      }
    }

    internal void CountNumber()
    {
      if (this.Kind() != AggregateKind.CountA)
        return;
      ++count;
    }

    /// <summary>
    /// Count never counts errors. CountA counts an error unless ignoreErrors is set. Every other
    /// kind passes the error to args unless ignoreErrors is set.
    /// </summary>
    internal void AccumulateError(ref EvalContext.EvalArgs args, ValueError error)
    {
      switch (this.Kind())
      {
      case AggregateKind.Count:
        return;
      case AggregateKind.CountA:
        if (ignoreErrors)
          return;
        ++count;
        break;
      default:
        if (ignoreErrors)
          break;
        args.ᜀ(error);
        break;
      }
    }

    /// <summary>
    /// Returns false only at the end of the first variance pass, after runningValue has become the
    /// mean and dataKind has been set to 1. The caller must then push the same values again and
    /// call Evaluate once more. Example: values 2, 4 and 6 give count 3 and sum 12, so the mean is
    /// 4. The second pass adds 4 + 0 + 4 = 8, giving Var = 8 / 2 = 4 and VarP = 8 / 3. Sample kinds
    /// need at least two values and population kinds at least one, otherwise the result is a Div0
    /// error.
    /// </summary>
    internal bool Evaluate(ref EvalContext.EvalArgs args, IResultSink sink, int argumentIndex = 0, int valueStart = 0)
    {
      switch (this.Kind())
      {
      case AggregateKind.Product:
      case AggregateKind.Sum:
        sink.ᜃ(ref args, ref this.runningValue);
        break;
      case AggregateKind.Count:
      case AggregateKind.CountA:
        sink.ᜁ((double) this.count);
        break;
      case AggregateKind.Average:
        if (this.count != 0)
          sink.ᜀ(ref args, this.runningValue / (double) this.count);
        else
          sink.ᜁ(ref args, ValueError.Div0);
        break;
      case AggregateKind.Max:
      case AggregateKind.Min:
        sink.ᜁ(this.runningValue);
        break;
      case AggregateKind.StDev:
        if (this.count < 2)
        {
          sink.ᜁ(ref args, ValueError.Div0);
          break;
        }
        if (this.dataKind == 0)
        {
          this.runningValue /= (double) this.count;
          this.dataKind = 1;
          return false;
        }
        sink.ᜀ(ref args, Math.Sqrt(this.sumOfSquares / (double) (this.count - 1)));
        break;
      case AggregateKind.StDevP:
        if (this.count == 0)
        {
          sink.ᜁ(ref args, ValueError.Div0);
          break;
        }
        if (this.dataKind == 0)
        {
          this.runningValue /= (double) this.count;
          this.dataKind = 1;
          return false;
        }
        sink.ᜀ(ref args, Math.Sqrt(this.sumOfSquares / (double) this.count));
        break;
      case AggregateKind.Var:
        if (this.count < 2)
        {
          sink.ᜁ(ref args, ValueError.Div0);
          break;
        }
        if (this.dataKind == 0)
        {
          this.runningValue /= (double) this.count;
          this.dataKind = 1;
          return false;
        }
        sink.ᜀ(ref args, this.sumOfSquares / (double) (this.count - 1));
        break;
      case AggregateKind.VarP:
        if (this.count == 0)
        {
          sink.ᜁ(ref args, ValueError.Div0);
          break;
        }
        if (this.dataKind == 0)
        {
          this.runningValue /= (double) this.count;
          this.dataKind = 1;
          return false;
        }
        sink.ᜀ(ref args, this.sumOfSquares / (double) this.count);
        break;
      case AggregateKind.Median:
      {
        // Median looks only at values stored from valueStart to ValueCount(). If that slice is
        // empty the result is a Num error.
        int first = valueStart;
        int length = this.ValueCount() - first;
        if (length != 0)
        {
          sink.ᜀ(ref args, Statistics.ᜂ(this.ValueBuffer(), first, length));
          break;
        }
        args.ᜀ(ValueError.Num);
        break;
      }
      case AggregateKind.Mode:
      {
        int total = this.count;
        int best = -1;
        int bestCount = 1;
        int[] indexes = this.IndexBuffer();
        int first = this.IndexOffset() - total;
        for (int index = 0; index < total; ++index)
        {
          int occurrences = indexes[first + index];
          if (occurrences > bestCount)
          {
            bestCount = occurrences;
            best = index;
          }
        }
        if (best >= 0)
        {
          sink.ᜀ(ref args, this.ValueBuffer()[this.ValueCount() - total + best]);
          break;
        }
        args.ᜀ(ValueError.NA);
        break;
      }
      case AggregateKind.Largest:
      case AggregateKind.Smallest:
      {
        int length = this.ValueCount() - valueStart;
        // The rank comes from the argument at argumentIndex + 3, read only when args.gvf() holds.
        // If reading it sets args.gve(), the result is a Value error.
        if (args.gvf())
        {
          double k = args.ᜧ()[argumentIndex + 3].ᜐ(ref args);
          if (args.gve())
          {
            args.ᜮ();
            args.ᜀ(ValueError.Value);
            break;
          }
          if (length != 0)
          {
            double[] values = this.ValueBuffer();
            switch (this.Kind())
            {
              case AggregateKind.Largest:
                // Indexing assumes the slice from valueStart is in ascending order. The rank must
                // be at least 1 and k must not exceed length. Example: with length 5 and rank 2,
                // Largest reads valueStart + 3 and Smallest reads valueStart + 1. Any other rank
                // gives a Num error.
                int rank = args.ᜐ(k);
                if (rank >= 1 && k <= length)
                  sink.ᜁ(values[valueStart + (length - rank)]);
                else
                  args.ᜀ(ValueError.Num);
                break;
              case AggregateKind.Smallest:
                int index = args.ᜐ(k);
                if (index >= 1 && k <= length)
                  sink.ᜁ(values[valueStart + index - 1]);
                else
                  args.ᜀ(ValueError.Num);
                break;
            }
            break;
          }
          args.ᜀ(ValueError.Num);
          break;
        }
        break;
      }
      case AggregateKind.PercentileInclusive:
      case AggregateKind.QuartileInclusive:
      case AggregateKind.PercentileExclusive:
      case AggregateKind.QuartileExclusive:
      {
        int length = this.ValueCount() - valueStart;
        if (args.gvf())
        {
          double position = args.ᜧ()[argumentIndex + 3].ᜐ(ref args);
          if (args.gve())
          {
            args.ᜮ();
            args.ᜀ(ValueError.Value);
            break;
          }
          if (length != 0)
          {
            double[] values = this.ValueBuffer();
            // A quartile number from 0 to 4 goes through args.ᜏ and is scaled by 0.25 into the 0
            // to 1 fraction range. A value outside 0 to 4 is left unchanged and fails the range
            // check that follows unless it is already between 0 and 1.
            if (this.Kind() == AggregateKind.QuartileInclusive || this.Kind() == AggregateKind.QuartileExclusive)
            {
              if (position >= 0.0 && position <= 4.0)
                position = args.ᜏ(position) * 0.25;
            }
            if (position >= 0.0 && position <= 1.0)
            {
              // Inclusive kinds scale the fraction by length - 1. Exclusive kinds scale by length
              // + 1 and subtract 1. With five values and 0.25, the inclusive path lands on index
              // 1.0. The exclusive path lands on 0.5, halfway between values[0] and values[1].
              if (this.Kind() == AggregateKind.QuartileInclusive || this.Kind() == AggregateKind.PercentileInclusive)
              {
                position *= (double) (length - 1);
              }
              else
              {
                position *= (double) (length + 1);
                --position;
              }
              double floor = Math.Floor(position);
              int index = (int) floor;
              // Example: five values with an inclusive fraction of 0.6 give position 2.4, so the
              // result is values[2] + (values[3] - values[2]) * 0.4. An exclusive fraction of 0.1
              // gives 0.1 * 6 - 1 = -0.4, whose floor is -1, so the result is a Num error.
              if (floor >= 0.0 && floor < (double) (length - 1))
              {
                double fraction = position - floor;
                // A fractional part that is negligible compared with the position returns the
                // value at the index directly, without interpolating.
                if (fraction <= position * 2.2204460492503131E-16)
                {
                  sink.ᜁ(values[index]);
                }
                else
                {
                  int next = index + 1;
                  sink.ᜀ(ref args, values[index] + (values[next] - values[index]) * fraction);
                }
              }
              else if (floor == (double) (length - 1) && Statistics.ᜂ(ref position, ref floor) == 0)
              {
                sink.ᜁ(values[index]);
              }
              else
              {
                args.ᜀ(ValueError.Num);
              }
            }
            else
            {
              args.ᜀ(ValueError.Num);
            }
            break;
          }
          args.ᜀ(ValueError.Num);
          break;
        }
        break;
      }
      }
      return true;
    }

    /// <summary>
    /// Marked Conditional("DEBUG"), so calls to these three checks are compiled only in DEBUG
    /// builds.
    /// </summary>
    [Conditional("DEBUG")]
    private void DebugCheckA()
    {
    }

    [Conditional("DEBUG")]
    private void DebugCheckB()
    {
    }

    [Conditional("DEBUG")]
    private void DebugCheckC()
    {
    }

    /// <summary>
    /// Hands the value-buffer slice from start to ValueCount() to Sorter.ᜅ.
    /// </summary>
    internal void DeleteValues(int start)
    {
      Sorter.ᜅ(this.ValueBuffer(), start, this.ValueCount() - start);
    }

    internal int[] IndexBuffer() => this.indexBuffer;

    internal int IndexOffset() => this.indexOffset;

    internal void IndexOffset(int value) => this.indexOffset = value;

    internal int IndexCount() => this.indexCount;

    internal double[] ValueBuffer() => this.valueBuffer;

    internal int ValueCount() => this.valueCount;

    internal void ValueCount(int value) => this.valueCount = value;

    internal int ValueOffset() => this.valueOffset;
  }
}
