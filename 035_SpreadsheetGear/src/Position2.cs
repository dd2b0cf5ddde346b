/// <summary>
/// Four position values, 0 through 3, taken by IWorkbookHost.SetPosition.
/// </summary>
internal enum Position2

{

    Zero,

    One,

    Two,

    Three,

}
