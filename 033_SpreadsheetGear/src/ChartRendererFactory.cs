using System.Windows.Forms;
using System.Drawing.Drawing2D;



internal class
ChartRendererFactory:
ChartPanelBase
{
  internal
  ChartRendererFactory(ChartContext A_0, 
    IRangeOperations A_1
  ) : base(A_0, A_1)
  {
  }

  internal override ChartRenderer
  CreateSeriesRenderer()
  {
    return 
    new ItemView(GetViewContext(), 
      this);
  }

  /// <summary>
  /// Only the primary group gets an axis renderer; any other group gives null, so callers must
  /// allow for it.
  /// </summary>
  internal override ChartComponent
  CreateAxisRenderer(ChartGroup2 A_0)
  {
    return 
    (A_0 == ChartGroup2.Primary) ? 
    new ContextItem(GetItemContext(), this) : 
    (ChartComponent)null;
  }
}
