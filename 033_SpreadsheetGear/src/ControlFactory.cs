/// <summary>
/// Extends LayoutInfo to build chart parts, passing each new object a context from a base-class
/// getter plus this factory as its host. CreateByKind makes objects only for Group, Command and
/// ShapeAction. Panel, Annotation and any other kind return null, so callers must check the result
/// before using it.
/// </summary>
class ControlFactory : LayoutInfo {
  internal ControlFactory(ChartContext chartContext, IShapeOperations host) : base(chartContext, host) {
    return;
  }

  internal override ChartPanelBase CreateViewport() {
    return new ChartRendererFactory(this.GetChartContext(), this);
  }

  internal override ChartRenderer CreateOverlay() {
    return new TextItem(this.GetOverlayContext(), this);
  }

  internal override ChartComponent CreateByKind(ComponentKind kind) {
    switch (kind) {
      case ComponentKind.Group:
        return new ContextGroup(this.GetComponentContext(), this);
      case ComponentKind.Command:
        return new ContextCommand(this.GetComponentContext(), this);
      case ComponentKind.ShapeAction:
        return new ShapeActionHandler(this.GetComponentContext(), this);
      case ComponentKind.Panel:
      case ComponentKind.Annotation:
        return null;
      default:
        return null;
    }
  }
}
