/// <summary>
/// Three ordinal choices: Zero, One and Two take the values 0, 1 and 2.
/// </summary>
internal enum Choice

{

    Zero, One, Two

}
