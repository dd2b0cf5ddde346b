/// <summary>
/// Sheet view that adds nothing to SheetViewCore beyond passing the host.
/// </summary>
class SheetViewBase : SheetViewCore {
  internal SheetViewBase(ViewHost host) : base(host) {
    return;
  }
}
