









/// <summary>
/// Seven status codes with sequential values 0 through 6, not flags.
/// </summary>
internal enum StatusCode

{

    Zero,

    One,

    Two,

    Three,

    Four,

    Five,

    Six,

}
