/*
 * Item control for picking a chart type, backed by a lazily created layout store that supplies its
 * items, its layout and its preferred size. Changing the layout resizes the control to that
 * preferred size and repaints it. Chart types are read and selected through the base item
 * selection, and Combination is reported when nothing is selected.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;



internal class
ChartTypePicker:
ItemControlBase<ChartItem>
{
  private ChartLayoutStore
  store;

  /// <summary>
  /// Creates the store on first use. GetLayout and SetLayout don't call this, so they need the
  /// store to exist already.
  /// </summary>
  internal override IItemProvider<ChartItem>
  EnsureProvider()
  {
    if  (store == 
    null)
    {
      store = 
      new ChartLayoutStore();
    }

    return 
    store;
  }

  internal ChartTypePickerLayout
  GetLayout()
  {
    return 
    store.GetLayout();
  }

  internal void
  SetLayout(ChartTypePickerLayout layout)
  {
    if (store.GetLayout() != layout)
    {
      store.SetLayout(layout);
      Size =
      DefaultSize;
      Invalidate();
    }
  }

  internal SpreadsheetGear.Charts.ChartType
  GetChartType()
  {
    ChartItem item =GetSelectedChartItem();
    if (item == null)
       return SpreadsheetGear.Charts.ChartType.Combination;
    return item.GetChartType();
  }

  /// <summary>
  /// Selects the first item whose chart type equals chartType, as chosen by the base SelectItem.
  /// </summary>
  internal void
  SetChartType(SpreadsheetGear.Charts.ChartType chartType)
  {
    ChartTypeFilter filter = new ChartTypeFilter();
    filter.TargetType = chartType;
    this.SelectItem(new System.Predicate<ChartItem>(filter.Matches));
  }

  protected override Size
  DefaultSize
  {
    get
    {
      EnsureProvider();

      return 
      store.GetPreferredSize();
    }
  }

  private ChartItem
  GetSelectedChartItem()
  {
    return 
    GetSelectedItem();
  }

  private sealed class ChartTypeFilter
  {
    public SpreadsheetGear.Charts.ChartType TargetType;

    internal bool Matches(ChartItem item) { return item.GetChartType() == TargetType; }
  }
}
