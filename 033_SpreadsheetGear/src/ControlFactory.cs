class ControlFactory : LayoutInfo {
  internal ControlFactory(ChartContext A_0, IShapeOperations A_1) : base(A_0, A_1) {
    return;
  }

  internal override ChartPanelBase CreateViewport() {
    return new ChartRendererFactory(this.GetChartContext(), this);
  }

  internal override ChartRenderer CreateOverlay() {
    return new TextItem(this.GetOverlayContext(), this);
  }

  /// <summary>
  /// Panel, Annotation and any unknown kind produce null, so callers must handle a missing
  /// component.
  /// </summary>
  internal override ChartComponent CreateByKind(ComponentKind A_0) {
    switch (A_0) {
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
