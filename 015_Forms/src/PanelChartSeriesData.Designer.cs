using System.Windows.Forms;

internal class PanelChartSeriesData : PanelBase
{
    private SpreadsheetGear.Charts.ISeries _seriesToEdit;
    private AppliesToEditor _textBoxLabelNameWatcher;
    private AppliesToEditor _textBoxLabelXValWatcher;
    private AppliesToEditor _textBoxLabelYValWatcher;
    private AppliesToEditor _textBoxLabelBubbleSizeWatcher;
    private SeriesDataMode _currentLayoutState;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSeriesName;
    private LineLabel lineLabelSeriesData;
    private System.Windows.Forms.TextBox textBoxSeriesName;
    private System.Windows.Forms.Label labelSeriesName;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSeriesXValues;
    private System.Windows.Forms.TextBox textBoxSeriesXValues;
    private System.Windows.Forms.Label labelSeriesXValues;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSeriesBubbleSizes;
    private System.Windows.Forms.TextBox textBoxSeriesBubbleSizes;
    private System.Windows.Forms.Label labelSeriesBubbleSizes;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSeriesYValues;
    private System.Windows.Forms.TextBox textBoxSeriesYValues;
    private System.Windows.Forms.Label labelSeriesYValues;

    public PanelChartSeriesData()
        : this(null)
    {
    }

    internal PanelChartSeriesData(ParentHost parentHost)
        : base(parentHost)
    {
        this.InitializeComponent();

        _textBoxLabelNameWatcher = CreateTextBoxLabelWatcher(this.textBoxSeriesName, this.labelSeriesName, true);
        _textBoxLabelXValWatcher = CreateTextBoxLabelWatcher(this.textBoxSeriesXValues, this.labelSeriesXValues, true);
        _textBoxLabelYValWatcher = CreateTextBoxLabelWatcher(this.textBoxSeriesYValues, this.labelSeriesYValues, true);
        _textBoxLabelBubbleSizeWatcher = CreateTextBoxLabelWatcher(this.textBoxSeriesBubbleSizes, this.labelSeriesBubbleSizes, true);
        _textBoxLabelNameWatcher.StartWatching(true);
        _textBoxLabelXValWatcher.StartWatching(true);
        _textBoxLabelYValWatcher.StartWatching(true);
        _textBoxLabelBubbleSizeWatcher.StartWatching(true);
        _currentLayoutState = SeriesDataMode.Any;
    }

    internal override void UpdateEnabled()
    {
        this.Enabled = this.ChartEditor.HasValidData;
    }

    #region Series

    internal void SetSeries(SpreadsheetGear.Charts.ISeries series)
    {
        _seriesToEdit = series;
        _BaseOnRun();
    }
    #endregion

    internal override void RefreshValues()
    {
        this.textBoxSeriesName.Text = this.SeriesEx.SeriesName;
        this.textBoxSeriesXValues.Text = this.SeriesEx.XValues;
        this.textBoxSeriesYValues.Text = this.SeriesEx.YValues;
        this.textBoxSeriesBubbleSizes.Text = this.SeriesEx.BubbleSizes;
        _textBoxLabelNameWatcher.UpdateTextBox();
        _textBoxLabelXValWatcher.UpdateTextBox();
        _textBoxLabelYValWatcher.UpdateTextBox();
        _textBoxLabelBubbleSizeWatcher.UpdateTextBox();
        _UpdateEditSheet();
    }

    internal override void HandleForeignInput(object thing)
    {
    }

    internal override bool ApplyEdit(object thing)
    {

        bool ok = true;
        try
        {
            System.Windows.Forms.TextBox textBox = thing as System.Windows.Forms.TextBox;
            string val = textBox.Text;

            AxisCommands.SeriesDataCommand seriesEditor = new AxisCommands.SeriesDataCommand(this.ActiveChart, this.Series);
        
            if (thing == this.textBoxSeriesName)
            {
                seriesEditor.SeriesName = val;
            }
            else if (thing == this.textBoxSeriesXValues)
            {
                seriesEditor.XValues = val;
            }
            else if (thing == this.textBoxSeriesYValues)
            {
                seriesEditor.YValues = val;
            }
            else if (thing == this.textBoxSeriesBubbleSizes)
            {
                seriesEditor.BubbleSizes = val;
            }
            seriesEditor.DisplayException = false;
            ok = this.RunCommand(seriesEditor);
        }
        catch (System.Exception)
        {
            ok = false;
        }
        return ok;
    }

    internal override string HelpText
    {
        get
        {
            return "Select or enter series data options";
        }
    }

    #region Privates

    private SpreadsheetGear.Charts.IChart ActiveChart
    { 
        get { return this.SeriesEditSheet.Chart; }
    }

    private ChartGroupWrapper SeriesEditSheet
    {
        get { return this.SeriesEx.ChartSeriesEditSheet; }
    }

    private SpreadsheetGear.Charts.ISeries Series
    {
        get { return _seriesToEdit; }
    }

    private SeriesItem SeriesEx 
    { 
        get { return (SeriesItem)this.Series; }
    }

    private bool _IsScatterSeries()
    {
        switch (this.Series.ChartType)
        {
            case SpreadsheetGear.Charts.ChartType.XYScatter:
            case SpreadsheetGear.Charts.ChartType.XYScatterLines:
            case SpreadsheetGear.Charts.ChartType.XYScatterLinesNoMarkers:
            case SpreadsheetGear.Charts.ChartType.XYScatterSmooth:
            case SpreadsheetGear.Charts.ChartType.XYScatterSmoothNoMarkers:
                return true;
            default:
                return false;
        }
    }

    private void _UpdateEditSheet()
    {
        ChartGroupWrapper editSheet = this.SeriesEditSheet;
        SeriesDataMode newState;
        if (editSheet.HasValidData)
        {
            if (editSheet.IsBubbleChart)
                newState = SeriesDataMode.BubbleChart;
            else if (_IsScatterSeries())
                newState = SeriesDataMode.XValues;
            else
                newState = SeriesDataMode.YValuesOnly;
        }
        else
        {
            newState = SeriesDataMode.YValuesOnly;
        }
        if (_currentLayoutState != newState)
        {
            this.tableLayoutPanelMain.SuspendLayout();
            bool renameXValSeries = false;
            bool showBubbles = false;
            switch (newState)
            {
                case SeriesDataMode.XValues:
                    renameXValSeries = true;
                    break;

                case SeriesDataMode.BubbleChart:
                    renameXValSeries = true;
                    showBubbles = true;
                    break;

                case SeriesDataMode.YValuesOnly:
                    break;
            }
            int firstRow;
            int secondRow;
            if (renameXValSeries)
            {
                firstRow = 1;
                secondRow = 2;
                labelSeriesXValues.Text = "&X values:";
                labelSeriesYValues.Text = "&Y values:";
            }
            else
            {
                firstRow = 2;
                secondRow = 1;
                labelSeriesXValues.Text = "&Category axis labels";
                labelSeriesYValues.Text = "&Values";
            }
            this.tableLayoutPanelMain.Controls.Remove(tableLayoutPanelSeriesXValues);
            this.tableLayoutPanelMain.Controls.Remove(tableLayoutPanelSeriesYValues);
            this.tableLayoutPanelMain.Controls.Add(tableLayoutPanelSeriesXValues, 0, firstRow);
            this.tableLayoutPanelMain.Controls.Add(tableLayoutPanelSeriesYValues, 0, secondRow);
            tableLayoutPanelSeriesXValues.TabIndex = firstRow;
            tableLayoutPanelSeriesYValues.TabIndex = secondRow;
            
            tableLayoutPanelSeriesBubbleSizes.Visible = showBubbles;
            this.tableLayoutPanelMain.ResumeLayout();
            _currentLayoutState = newState;
        }
    }
    #endregion // Privates

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        this.tableLayoutPanelSeriesXValues = new System.Windows.Forms.TableLayoutPanel();
        this.textBoxSeriesXValues = new System.Windows.Forms.TextBox();
        this.labelSeriesXValues = new System.Windows.Forms.Label();
        this.tableLayoutPanelSeriesName = new System.Windows.Forms.TableLayoutPanel();
        this.lineLabelSeriesData = new LineLabel();
        this.textBoxSeriesName = new System.Windows.Forms.TextBox();
        this.labelSeriesName = new System.Windows.Forms.Label();
        this.tableLayoutPanelSeriesYValues = new System.Windows.Forms.TableLayoutPanel();
        this.textBoxSeriesYValues = new System.Windows.Forms.TextBox();
        this.labelSeriesYValues = new System.Windows.Forms.Label();
        this.tableLayoutPanelSeriesBubbleSizes = new System.Windows.Forms.TableLayoutPanel();
        this.textBoxSeriesBubbleSizes = new System.Windows.Forms.TextBox();
        this.labelSeriesBubbleSizes = new System.Windows.Forms.Label();
        this.tableLayoutPanelMain.SuspendLayout();
        this.tableLayoutPanelSeriesXValues.SuspendLayout();
        this.tableLayoutPanelSeriesName.SuspendLayout();
        this.tableLayoutPanelSeriesYValues.SuspendLayout();
        this.tableLayoutPanelSeriesBubbleSizes.SuspendLayout();
        this.SuspendLayout();

        this.tableLayoutPanelMain.ColumnCount = 1;
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelSeriesBubbleSizes, 0, 3);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelSeriesYValues, 0, 2);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelSeriesXValues, 0, 1);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelSeriesName, 0, 0);
        this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        this.tableLayoutPanelMain.RowCount = 4;
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.TabIndex = 0;

        this.tableLayoutPanelSeriesXValues.AutoSize = true;
        this.tableLayoutPanelSeriesXValues.ColumnCount = 1;
        this.tableLayoutPanelSeriesXValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelSeriesXValues.Controls.Add(this.textBoxSeriesXValues, 0, 1);
        this.tableLayoutPanelSeriesXValues.Controls.Add(this.labelSeriesXValues, 0, 0);
        this.tableLayoutPanelSeriesXValues.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelSeriesXValues.Location = new System.Drawing.Point(8, 83);
        this.tableLayoutPanelSeriesXValues.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelSeriesXValues.Name = "tableLayoutPanelSeriesXValues";
        this.tableLayoutPanelSeriesXValues.RowCount = 3;
        this.tableLayoutPanelSeriesXValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesXValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesXValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelSeriesXValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelSeriesXValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelSeriesXValues.Size = new System.Drawing.Size(464, 49);
        this.tableLayoutPanelSeriesXValues.TabIndex = 1;

        this.textBoxSeriesXValues.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.textBoxSeriesXValues.Location = new System.Drawing.Point(3, 16);
        this.textBoxSeriesXValues.Name = "textBoxSeriesXValues";
        this.textBoxSeriesXValues.Size = new System.Drawing.Size(458, 20);
        this.textBoxSeriesXValues.TabIndex = 1;

        this.labelSeriesXValues.AutoSize = true;
        this.labelSeriesXValues.Location = new System.Drawing.Point(3, 0);
        this.labelSeriesXValues.Name = "labelSeriesXValues";
        this.labelSeriesXValues.Size = new System.Drawing.Size(51, 13);
        this.labelSeriesXValues.TabIndex = 0;
        this.labelSeriesXValues.Text = "&X values:";

        this.tableLayoutPanelSeriesName.AutoSize = true;
        this.tableLayoutPanelSeriesName.ColumnCount = 1;
        this.tableLayoutPanelSeriesName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelSeriesName.Controls.Add(this.lineLabelSeriesData, 0, 0);
        this.tableLayoutPanelSeriesName.Controls.Add(this.textBoxSeriesName, 0, 3);
        this.tableLayoutPanelSeriesName.Controls.Add(this.labelSeriesName, 0, 2);
        this.tableLayoutPanelSeriesName.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelSeriesName.Location = new System.Drawing.Point(8, 5);
        this.tableLayoutPanelSeriesName.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelSeriesName.Name = "tableLayoutPanelSeriesName";
        this.tableLayoutPanelSeriesName.RowCount = 5;
        this.tableLayoutPanelSeriesName.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        this.tableLayoutPanelSeriesName.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesName.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelSeriesName.Size = new System.Drawing.Size(464, 78);
        this.tableLayoutPanelSeriesName.TabIndex = 0;

        this.lineLabelSeriesData.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelSeriesData.Location = new System.Drawing.Point(3, 3);
        this.lineLabelSeriesData.Name = "lineLabelSeriesData";
        this.lineLabelSeriesData.Size = new System.Drawing.Size(458, 15);
        this.lineLabelSeriesData.TabIndex = 0;
        this.lineLabelSeriesData.TabStop = false;
        this.lineLabelSeriesData.Text = "Series data";

        this.textBoxSeriesName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.textBoxSeriesName.Location = new System.Drawing.Point(3, 45);
        this.textBoxSeriesName.Name = "textBoxSeriesName";
        this.textBoxSeriesName.Size = new System.Drawing.Size(458, 20);
        this.textBoxSeriesName.TabIndex = 2;

        this.labelSeriesName.AutoSize = true;
        this.labelSeriesName.Location = new System.Drawing.Point(3, 29);
        this.labelSeriesName.Name = "labelSeriesName";
        this.labelSeriesName.Size = new System.Drawing.Size(38, 13);
        this.labelSeriesName.TabIndex = 1;
        this.labelSeriesName.Text = "&Name:";

        this.tableLayoutPanelSeriesYValues.AutoSize = true;
        this.tableLayoutPanelSeriesYValues.ColumnCount = 1;
        this.tableLayoutPanelSeriesYValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelSeriesYValues.Controls.Add(this.textBoxSeriesYValues, 0, 1);
        this.tableLayoutPanelSeriesYValues.Controls.Add(this.labelSeriesYValues, 0, 0);
        this.tableLayoutPanelSeriesYValues.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelSeriesYValues.Location = new System.Drawing.Point(8, 132);
        this.tableLayoutPanelSeriesYValues.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelSeriesYValues.Name = "tableLayoutPanelSeriesYValues";
        this.tableLayoutPanelSeriesYValues.RowCount = 3;
        this.tableLayoutPanelSeriesYValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesYValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesYValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelSeriesYValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelSeriesYValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelSeriesYValues.Size = new System.Drawing.Size(464, 49);
        this.tableLayoutPanelSeriesYValues.TabIndex = 2;

        this.textBoxSeriesYValues.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.textBoxSeriesYValues.Location = new System.Drawing.Point(3, 16);
        this.textBoxSeriesYValues.Name = "textBoxSeriesYValues";
        this.textBoxSeriesYValues.Size = new System.Drawing.Size(458, 20);
        this.textBoxSeriesYValues.TabIndex = 1;

        this.labelSeriesYValues.AutoSize = true;
        this.labelSeriesYValues.Location = new System.Drawing.Point(3, 0);
        this.labelSeriesYValues.Name = "labelSeriesYValues";
        this.labelSeriesYValues.Size = new System.Drawing.Size(51, 13);
        this.labelSeriesYValues.TabIndex = 0;
        this.labelSeriesYValues.Text = "&Y values:";

        this.tableLayoutPanelSeriesBubbleSizes.AutoSize = true;
        this.tableLayoutPanelSeriesBubbleSizes.ColumnCount = 1;
        this.tableLayoutPanelSeriesBubbleSizes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelSeriesBubbleSizes.Controls.Add(this.textBoxSeriesBubbleSizes, 0, 1);
        this.tableLayoutPanelSeriesBubbleSizes.Controls.Add(this.labelSeriesBubbleSizes, 0, 0);
        this.tableLayoutPanelSeriesBubbleSizes.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelSeriesBubbleSizes.Location = new System.Drawing.Point(8, 181);
        this.tableLayoutPanelSeriesBubbleSizes.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelSeriesBubbleSizes.Name = "tableLayoutPanelSeriesBubbleSizes";
        this.tableLayoutPanelSeriesBubbleSizes.RowCount = 3;
        this.tableLayoutPanelSeriesBubbleSizes.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesBubbleSizes.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelSeriesBubbleSizes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelSeriesBubbleSizes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelSeriesBubbleSizes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelSeriesBubbleSizes.Size = new System.Drawing.Size(464, 291);
        this.tableLayoutPanelSeriesBubbleSizes.TabIndex = 3;

        this.textBoxSeriesBubbleSizes.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.textBoxSeriesBubbleSizes.Location = new System.Drawing.Point(3, 16);
        this.textBoxSeriesBubbleSizes.Name = "textBoxSeriesBubbleSizes";
        this.textBoxSeriesBubbleSizes.Size = new System.Drawing.Size(458, 20);
        this.textBoxSeriesBubbleSizes.TabIndex = 1;

        this.labelSeriesBubbleSizes.AutoSize = true;
        this.labelSeriesBubbleSizes.Location = new System.Drawing.Point(3, 0);
        this.labelSeriesBubbleSizes.Name = "labelSeriesBubbleSizes";
        this.labelSeriesBubbleSizes.Size = new System.Drawing.Size(69, 13);
        this.labelSeriesBubbleSizes.TabIndex = 0;
        this.labelSeriesBubbleSizes.Text = "Bubble &sizes:";

        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Name = "PanelChartSeriesData";
        this.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.tableLayoutPanelSeriesXValues.ResumeLayout(false);
        this.tableLayoutPanelSeriesXValues.PerformLayout();
        this.tableLayoutPanelSeriesName.ResumeLayout(false);
        this.tableLayoutPanelSeriesName.PerformLayout();
        this.tableLayoutPanelSeriesYValues.ResumeLayout(false);
        this.tableLayoutPanelSeriesYValues.PerformLayout();
        this.tableLayoutPanelSeriesBubbleSizes.ResumeLayout(false);
        this.tableLayoutPanelSeriesBubbleSizes.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

}
