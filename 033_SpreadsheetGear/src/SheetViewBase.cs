/// <summary>
/// Adds nothing to SheetViewCore beyond passing the host through.
/// </summary>
class SheetViewBase : SheetViewCore {
  internal SheetViewBase(ViewHost A_0) : base(A_0) {
    return;
  }
}
