/// <summary>
/// Six ordinal categories, numbered 0 through 5, with no flag semantics.
/// </summary>
internal enum Category

{

    Zero,

    One,

    Two,

    Three,

    Four,

    Five,

}
