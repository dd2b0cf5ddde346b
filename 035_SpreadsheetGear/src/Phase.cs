/// <summary>
/// Three ordinal phases with the values 0, 1 and 2.
/// </summary>
internal enum Phase

{

    Zero,

    One,

    Two,

}
