/// <summary>
/// Thirteen field kinds with sequential values 0 through 12, used as plain ordinals.
/// </summary>
internal enum FieldKind

{

    Zero,

    One,

    Two,

    Three,

    Four,

    Five,

    Six,

    Seven,

    Eight,

    Nine,

    Ten,

    Eleven,

    Twelve,

}
