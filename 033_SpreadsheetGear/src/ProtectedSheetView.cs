/// <summary>
/// Sheet view whose CanEdit returns false, so editing is refused.
/// </summary>
class ProtectedSheetView : SheetViewBase {
  internal ProtectedSheetView(ViewHost host) : base(host) {
    return;
  }

  internal override bool CanEdit() {
    return false;
  }
}
