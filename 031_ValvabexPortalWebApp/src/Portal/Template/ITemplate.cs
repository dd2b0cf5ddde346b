namespace Valvabex.Portal.Template
{
    /// <summary>
    /// A template stored as an XML file; its Name is what lists show.
    /// </summary>
    public interface ITemplate
    {
        string Name { get; }
    }
}
