/// <summary>
/// Five unit values, 0 through 4, read by IWorkbookHost.Mode and written by SetUnit.
/// </summary>
internal enum Unit

{

    Zero, One, Two, Three, Four,

}
