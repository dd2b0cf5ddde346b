/*
 * Panel that creates a series renderer, passing itself along with a view context, and an axis
 * renderer only for the primary chart group; every other group gets null.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;



internal class
ChartRendererFactory:
ChartPanelBase
{
  internal
  ChartRendererFactory(ChartContext chartContext, 
    IRangeOperations rangeOperations
  ) : base(chartContext, rangeOperations)
  {
  }

  internal override ChartRenderer
  CreateSeriesRenderer()
  {
    return 
    new ItemView(GetViewContext(), 
      this);
  }

  internal override ChartComponent
  CreateAxisRenderer(ChartGroup2 group)
  {
    return 
    (group == ChartGroup2.Primary) ? 
    new ContextItem(GetItemContext(), this) : 
    (ChartComponent)null;
  }
}
