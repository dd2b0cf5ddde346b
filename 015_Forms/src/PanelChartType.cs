/*
 * Shows chart-type choices through a selector that connects the category list to the type gallery.
 * When it is built without controls, the header and picker are hidden and no selector is created.
 */
using System.Windows.Forms;

internal partial class PanelChartType : PanelBase
{
    public PanelChartType() : this(null, true)
    {
    }

    internal PanelChartType(ParentHost propertyView, bool bInitializeControls) : base(propertyView)
    {
        this.InitializeComponent();
        if (bInitializeControls)
            this._propertyController = new ChartControlBinding.ChartTypeSelector(this.PropertyView, this, this.listBoxCategory, this.chartTypePicker);
        else
        {
            // No selector is assigned on this path, so LoadChartType does nothing while
            // _propertyController is null.
            this.lineLabelChartType.Visible = false;
            this.tableLayoutPanelChartType.Visible = false;
        }
    }

    internal void LoadChartType(SelectionSource.ChartTypeItem chartTypeItem)
    {
        if (null != _propertyController)
        {
            // A title such as "Bar" sets the header to "Bar type".
            this.lineLabelChartType.Text = chartTypeItem.Title() + " type";
            this._propertyController.SetCurrentSelection(chartTypeItem);
        }
    }

    #region Private
    override internal string Title { get { return "Select chart type options"; } }
    #endregion // Private

    #region Dispose
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (null != components)
                components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion // Dispose
}
