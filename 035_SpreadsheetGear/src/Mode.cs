/// <summary>
/// Four ordinal modes with values 0 through 3, not flag bits.
/// </summary>
internal enum Mode

{

    Zero,

    One,

    Two,

    Three,

}
