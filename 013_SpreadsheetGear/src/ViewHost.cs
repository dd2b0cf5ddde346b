/// <summary>
/// A ViewBase subclass that passes its context to the base constructor.
/// </summary>
internal class ViewHost : ViewBase
{
  internal ViewHost(ViewContext context) : base(context) { }
}
