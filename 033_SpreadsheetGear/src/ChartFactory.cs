/*
 * Builds the chart's panel, legend and title, each from a context read from the base; the panel
 * also receives this factory as its range operations.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;



internal class
ChartFactory:
ChartFactoryBase
{
  internal
  ChartFactory(ChartContext chartContext) : base(chartContext)
  {
  }

  internal override ChartPanelBase
  CreatePanel()
  {
    return 
    new ChartRendererFactory(GetContext(), 
      this);
  }

  internal override ChartComponent
  CreateLegend()
  {
    return 
    new ContextPanel(GetPanelContext());
  }

  internal override ChartDrawer
  CreateTitle()
  {
    return 
    new ProtectedSheetView(GetSheetContext());
  }
}
