/// <summary>
/// Two-state switch with Zero as 0 and One as 1.
/// </summary>
internal enum Switch

{

    Zero,

    One,

}
