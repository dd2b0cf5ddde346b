/// <summary>
/// Three ordinal strategies with the values 0, 1 and 2.
/// </summary>
internal enum Strategy

{

    Zero,

    One,

    Two,

}
