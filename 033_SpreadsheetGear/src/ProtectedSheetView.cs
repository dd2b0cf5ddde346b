/// <summary>
/// Sheet view whose CanEdit always reports false.
/// </summary>
class ProtectedSheetView : SheetViewBase {
  internal ProtectedSheetView(ViewHost A_0) : base(A_0) {
    return;
  }

  internal override bool CanEdit() {
    return false;
  }
}
