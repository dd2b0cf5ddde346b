/// <summary>
/// Single-member enum, so Zero (0) is both the default and the only named value.
/// </summary>
internal enum Marker

{

    Zero,

}
