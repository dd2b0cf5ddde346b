/// <summary>
/// Builds the sheet view, cell handle and annotation from contexts supplied by the base class.
/// Unlike ControlFactory, it does not pass itself as host.
/// </summary>
class ViewFactory : ViewFactoryBase {
  internal ViewFactory(ChartContext chartContext) : base(chartContext) {
    return;
  }

  internal override ChartDrawer CreateSheetView() {
    return new SheetViewBase(this.GetViewHost());
  }

  internal override ChartRenderer CreateCellHandle() {
    return new StatusItem(this.GetCellHandleContext());
  }

  internal override ChartComponent CreateAnnotation() {
    return new ContextPanel(this.GetAnnotationContext());
  }
}
