/// <summary>
/// Collects doubles into a growable list for numeric sinks; AddValues raises the count first, then
/// writes each cell's number straight into the underlying buffer.
/// </summary>
internal class NumberBuffer : ItemList<double>, IDoubleSink
{
  internal void Reset() => Clear();

  internal void Skip(long count) => Advance(count);

  public void Add(double value) => base.Append(value);

  public void AddRange(double[] values, int start, int count) => AppendRange(values, start, count);

  public void AddValues(Worksheet2.Cell[] cells, int start, int count)
  {
    var first = Count();
    SetCount(Count() + count);
    var buffer = Buffer();
    for (int index = 0; index < count; index++)
      buffer[first + index] = cells[start + index].GetNumber();
  }
}
