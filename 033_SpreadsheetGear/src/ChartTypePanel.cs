/// <summary>
/// Shows a chart type heading above a category list box and a chart type picker, laid out in a
/// two-column table. With showChartType true, the constructor passes mne(), the panel, the list box
/// and the picker to a new bob.ᜀ kept in co. Otherwise co stays null and the heading and picker
/// table are hidden. ShowChartType sets the heading from the chart type's kvo() and hands the chart
/// type to co.mex.
/// </summary>
internal class ChartTypePanel : ConditionPanelBase {
    private bob.ᜀ co;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.Label labelCategory;
    private LineLabel lineLabelChartType;
    private System.Windows.Forms.Label labelType;
    private System.Windows.Forms.ListBox listBoxCategory;
    private ChartTypePicker chartTypePicker1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelChartType;

    /// <summary>
    /// The public constructor passes a null context and shows the chart type controls by default.
    /// </summary>
    public ChartTypePanel() : this(null, true) {}
    internal ChartTypePanel(PanelContext context, bool showChartType) : base(context) {
        InitializeComponent();
        if (showChartType) {
            co = new bob.ᜀ(mne(), this, this.listBoxCategory, this.chartTypePicker1);
        } else {
            this.lineLabelChartType.Visible = false;
            this.tableLayoutPanelChartType.Visible = false;
        }
    }

    internal void ShowChartType(ᣀ.ᜀ chartType) {
        // On a panel built with showChartType false, co was never created, so this call changes
        // nothing, not even the heading text.
        if (co != null) {
            lineLabelChartType.Text = chartType.kvo();
            co.mex(chartType);
        }
    }

    /// <summary>
    /// Gets a description of the panel.
    /// </summary>
    internal override string HelpText {
        get {return "Select chart type options";}
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing && components != null )
        {
            components.Dispose();
        }
        base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.lineLabelChartType = new LineLabel();
            this.tableLayoutPanelChartType = new System.Windows.Forms.TableLayoutPanel();
            this.listBoxCategory = new System.Windows.Forms.ListBox();
            this.labelType = new System.Windows.Forms.Label();
            this.labelCategory = new System.Windows.Forms.Label();
            this.chartTypePicker1 = new ChartTypePicker();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelChartType.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.lineLabelChartType, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelChartType, 0, 2);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // lineLabelChartType
            // 
            this.lineLabelChartType.Dock = System.Windows.Forms.DockStyle.Top;
            this.lineLabelChartType.Location = new System.Drawing.Point(11, 8);
            this.lineLabelChartType.Name = "lineLabelChartType";
            this.lineLabelChartType.Size = new System.Drawing.Size(458, 15);
            this.lineLabelChartType.TabIndex = 4;
            this.lineLabelChartType.TabStop = false;
            this.lineLabelChartType.Text = "Chart type";
            // 
            // tableLayoutPanelChartType
            // 
            this.tableLayoutPanelChartType.AutoSize = true;
            this.tableLayoutPanelChartType.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelChartType.ColumnCount = 2;
            this.tableLayoutPanelChartType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelChartType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelChartType.Controls.Add(this.listBoxCategory, 0, 1);
            this.tableLayoutPanelChartType.Controls.Add(this.labelType, 1, 0);
            this.tableLayoutPanelChartType.Controls.Add(this.labelCategory, 0, 0);
            this.tableLayoutPanelChartType.Controls.Add(this.chartTypePicker1, 1, 1);
            this.tableLayoutPanelChartType.Location = new System.Drawing.Point(11, 34);
            this.tableLayoutPanelChartType.Name = "tableLayoutPanelChartType";
            this.tableLayoutPanelChartType.RowCount = 2;
            this.tableLayoutPanelChartType.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelChartType.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelChartType.Size = new System.Drawing.Size(296, 140);
            this.tableLayoutPanelChartType.TabIndex = 5;
            // 
            // listBoxCategory
            // 
            this.listBoxCategory.FormattingEnabled = true;
            this.listBoxCategory.Location = new System.Drawing.Point(3, 16);
            this.listBoxCategory.Name = "listBoxCategory";
            this.listBoxCategory.Size = new System.Drawing.Size(94, 121);
            this.listBoxCategory.TabIndex = 1;
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(103, 0);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(34, 13);
            this.labelType.TabIndex = 2;
            this.labelType.Text = "&Type:";
            // 
            // labelCategory
            // 
            this.labelCategory.AutoSize = true;
            this.labelCategory.Location = new System.Drawing.Point(3, 0);
            this.labelCategory.Name = "labelCategory";
            this.labelCategory.Size = new System.Drawing.Size(52, 13);
            this.labelCategory.TabIndex = 0;
            this.labelCategory.Text = "&Category:";
            // 
            // chartTypePicker1
            // 
            this.chartTypePicker1.Location = new System.Drawing.Point(103, 16);
            this.chartTypePicker1.Name = "chartTypePicker";
            this.chartTypePicker1.Size = new System.Drawing.Size(190, 66);
            this.chartTypePicker1.TabIndex = 3;
            this.chartTypePicker1.Text = "chartTypePicker1";
            // 
            // PanelChartType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "PanelChartType";
            this.Size = new System.Drawing.Size(480, 480);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.tableLayoutPanelChartType.ResumeLayout(false);
            this.tableLayoutPanelChartType.PerformLayout();
            this.ResumeLayout(false);

    }
    #endregion

}
