/// <summary>
/// Four ordinal stages with values 0 through 3, used as plain values.
/// </summary>
internal enum Stage

{

    Zero,

    One,

    Two,

    Three,

}
