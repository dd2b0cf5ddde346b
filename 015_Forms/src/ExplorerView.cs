/// <summary>
/// Adds only a constructor that passes its owner to the base class.
/// </summary>
internal class ExplorerView : វ
{
    internal ExplorerView(ស owner) : base(owner) { }
}
