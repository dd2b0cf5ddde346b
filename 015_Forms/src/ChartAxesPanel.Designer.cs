using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Charts;
using Math = System.Math;
using Type = System.Type;

internal class ChartAxesPanel : PanelBase
{
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPrimaryX;
    private System.Windows.Forms.CheckBox checkBoxPrimaryX;
    private System.Windows.Forms.CheckBox checkBoxPrimaryXMajorGridlines;
    private LineLabel lineLabelPrimaryX;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPrimaryY;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPrimaryXOptions;
    private LineLabel lineLabelPrimaryY;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPrimaryYOptions;
    private System.Windows.Forms.CheckBox checkBoxPrimaryY;
    private System.Windows.Forms.CheckBox checkBoxPrimaryYMajorGridlines;
    private System.Windows.Forms.CheckBox checkBoxPrimaryYMinorGridlines;
    private System.Windows.Forms.CheckBox checkBoxPrimaryXMinorGridlines;
    private System.Windows.Forms.Label labelPrimaryXCategoryType;
    private System.Windows.Forms.RadioButton radioButtonPrimaryXTypeAuto;
    private System.Windows.Forms.RadioButton radioButtonPrimaryXTypeCategory;
    private System.Windows.Forms.RadioButton radioButtonPrimaryXTypeTime;
    public ChartAxesPanel() : this(null) {}
    internal ChartAxesPanel(ParentHost parent) : base(parent)
    {
        InitializeComponent();
    }

    internal override void UpdateEnabledState()
    {
        Enabled = HasChart();
    }

    internal override void RefreshAxisOptions()
    {
        LoadAxis(0, AxisType.Category, this.tableLayoutPanelPrimaryX, this.lineLabelPrimaryX, this.checkBoxPrimaryX, this.checkBoxPrimaryXMajorGridlines, this.checkBoxPrimaryXMinorGridlines, false);
        LoadAxis(0, AxisType.Value, this.tableLayoutPanelPrimaryY, this.lineLabelPrimaryY, this.checkBoxPrimaryY, this.checkBoxPrimaryYMajorGridlines, this.checkBoxPrimaryYMinorGridlines, false);
        LoadAxis(0, AxisType.Category, this.radioButtonPrimaryXTypeAuto, this.radioButtonPrimaryXTypeCategory, this.radioButtonPrimaryXTypeTime);
    }

    internal override void HandleAxisOptionCommand(object sender)
    {
        if (sender == checkBoxPrimaryX || sender == checkBoxPrimaryXMajorGridlines || sender == checkBoxPrimaryXMinorGridlines)
        {
            bool showAxis = checkBoxPrimaryX.Checked;
            bool showMajorGridlines = checkBoxPrimaryXMajorGridlines.Checked;
            bool showMinorGridlines = checkBoxPrimaryXMinorGridlines.Checked;
            ExecuteCommand(new AxisCommands.SetAxisDisplayCommand(GetChart(), AxisGroup.Primary, AxisType.Category, showAxis, showMajorGridlines, showMinorGridlines));
        }
        else if (sender == checkBoxPrimaryY || sender == checkBoxPrimaryYMajorGridlines || sender == checkBoxPrimaryYMinorGridlines)
        {
            bool showAxis = checkBoxPrimaryY.Checked;
            bool showMajorGridlines = checkBoxPrimaryYMajorGridlines.Checked;
            bool showMinorGridlines = checkBoxPrimaryYMinorGridlines.Checked;
            ExecuteCommand(new AxisCommands.SetAxisDisplayCommand(GetChart(), AxisGroup.Primary, AxisType.Value, showAxis, showMajorGridlines, showMinorGridlines));
        }
        else if (sender == radioButtonPrimaryXTypeAuto || sender == radioButtonPrimaryXTypeCategory || sender == radioButtonPrimaryXTypeTime)
        {
            CategoryType categoryType = (sender == radioButtonPrimaryXTypeAuto) ? CategoryType.AutomaticScale : (sender == radioButtonPrimaryXTypeCategory) ? CategoryType.CategoryScale : CategoryType.TimeScale;
            ExecuteCommand(new AxisCommands.SetCategoryTypeCommand(GetChart(), AxisGroup.Primary, AxisType.Category, categoryType));
        }
    }

    internal override string GetDisplayName()
    {
        return "Select axes options";
    }

    private IChart GetChart()     { return Parent_().GetChart();                           }
    private bool   HasChart()     { return Parent_().HasChart();                           }
    private bool   HasUI()        { return Parent_().HasUI();                              }

    private void LoadAxis(int axisGroupIndex, AxisType axisType, TableLayoutPanel tableLayoutPanel, LineLabel lineLabel, CheckBox checkBox, CheckBox checkBox1, CheckBox checkBox2, bool showDetailsOnlyIfAxisVisible)
    {
        var axis = (AxisWrapper)PickerLayout.GetAxis(GetChart(), axisGroupIndex, axisType);
        string text = PickerLayout.GetAxisText(axis, axisGroupIndex, axisType);
        var hasAxis = axis != null;
        var showAxis = hasAxis && axis.IsAxisVisible();
        var showMajorGridlines = hasAxis && axis.HasMajorGridlines;
        var showMinorGridlines = hasAxis && axis.HasMinorGridlines;
        if (showDetailsOnlyIfAxisVisible)
        {
            tableLayoutPanel.Visible = hasAxis;
            tableLayoutPanel.Enabled = HasChart();
        }
        else
            tableLayoutPanel.Enabled = hasAxis && HasChart();
        checkBox.Checked = showAxis;
        checkBox1.Checked = showMajorGridlines;
        checkBox2.Checked = showMinorGridlines;
        lineLabel.Text = text;
    }

    private void LoadAxis(int axisGroupIndex, AxisType axisType, RadioButton radioButtonAuto, RadioButton radioButtonCategory, RadioButton radioButtonTime)
    {
        var axis = (AxisWrapper)PickerLayout.GetAxis(GetChart(), axisGroupIndex, axisType);
        var hasAxis = axis != null && HasChartGroupSupportsCategoryType(axis);
        this.labelPrimaryXCategoryType.Visible = this.radioButtonPrimaryXTypeAuto.Visible = this.radioButtonPrimaryXTypeCategory.Visible = this.radioButtonPrimaryXTypeTime.Visible = hasAxis;
        if (hasAxis)
        {
            switch (axis.CategoryType)
            {
                case CategoryType.CategoryScale:  radioButtonCategory  .Checked = true; break;
                case CategoryType.TimeScale:      radioButtonTime      .Checked = true; break;
                default:                          radioButtonAuto      .Checked = true; break;
            }
        }
    }

    private bool HasChartGroupSupportsCategoryType(AxisWrapper axis)
    {
        return axis.GetChartGroup().SupportsCategoryType() && axis.GetDefaultChartGroup(false).SupportsCategoryType();
    }

    #region Event Handlers
    private void OnCheckBoxChanged(object sender, EventArgs e)
    {
        CommitChange(sender);
    }

    private void OnRadioButtonChanged(object sender, EventArgs e)
    {
        if (((RadioButton)sender).Checked)
        {
            CommitChange(sender);
        }
    }
    #endregion

    #region Dispose, InitializeComponent
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        this.tableLayoutPanelPrimaryY = new System.Windows.Forms.TableLayoutPanel();
        lineLabelPrimaryY = new LineLabel();
        tableLayoutPanelPrimaryYOptions = new System.Windows.Forms.TableLayoutPanel();
        checkBoxPrimaryY = new System.Windows.Forms.CheckBox();
        checkBoxPrimaryYMajorGridlines = new System.Windows.Forms.CheckBox();
        checkBoxPrimaryYMinorGridlines = new System.Windows.Forms.CheckBox();
        tableLayoutPanelPrimaryX = new System.Windows.Forms.TableLayoutPanel();
        this.lineLabelPrimaryX = new LineLabel();
        this.tableLayoutPanelPrimaryXOptions = new System.Windows.Forms.TableLayoutPanel();
        this.checkBoxPrimaryX = new System.Windows.Forms.CheckBox();
        labelPrimaryXCategoryType = new System.Windows.Forms.Label();
        checkBoxPrimaryXMajorGridlines = new System.Windows.Forms.CheckBox();
        checkBoxPrimaryXMinorGridlines = new System.Windows.Forms.CheckBox();
        radioButtonPrimaryXTypeAuto = new System.Windows.Forms.RadioButton();
        this.radioButtonPrimaryXTypeCategory = new System.Windows.Forms.RadioButton();
        this.radioButtonPrimaryXTypeTime = new System.Windows.Forms.RadioButton();
        this.tableLayoutPanelMain.SuspendLayout();
        this.tableLayoutPanelPrimaryY.SuspendLayout();
        tableLayoutPanelPrimaryYOptions.SuspendLayout();
        tableLayoutPanelPrimaryX.SuspendLayout();
        this.tableLayoutPanelPrimaryXOptions.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        this.tableLayoutPanelMain.ColumnCount = 1;
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelPrimaryY, 0, 1);
        this.tableLayoutPanelMain.Controls.Add(tableLayoutPanelPrimaryX, 0, 0);
        this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        this.tableLayoutPanelMain.RowCount = 2;
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.TabIndex = 0;
        // 
        // tableLayoutPanelPrimaryY
        // 
        this.tableLayoutPanelPrimaryY.AutoSize = true;
        this.tableLayoutPanelPrimaryY.ColumnCount = 1;
        this.tableLayoutPanelPrimaryY.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelPrimaryY.Controls.Add(lineLabelPrimaryY, 0, 0);
        this.tableLayoutPanelPrimaryY.Controls.Add(tableLayoutPanelPrimaryYOptions, 0, 1);
        this.tableLayoutPanelPrimaryY.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelPrimaryY.Location = new System.Drawing.Point(8, 111);
        this.tableLayoutPanelPrimaryY.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelPrimaryY.Name = "tableLayoutPanelPrimaryY";
        this.tableLayoutPanelPrimaryY.RowCount = 3;
        this.tableLayoutPanelPrimaryY.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPrimaryY.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPrimaryY.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelPrimaryY.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelPrimaryY.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelPrimaryY.Size = new System.Drawing.Size(464, 361);
        this.tableLayoutPanelPrimaryY.TabIndex = 1;
        // 
        // lineLabelPrimaryY
        // 
        lineLabelPrimaryY.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelPrimaryY.Location = new System.Drawing.Point(3, 3);
        lineLabelPrimaryY.Name = "lineLabelPrimaryY";
        lineLabelPrimaryY.Size = new System.Drawing.Size(458, 15);
        lineLabelPrimaryY.TabIndex = 0;
        lineLabelPrimaryY.TabStop = false;
        lineLabelPrimaryY.Text = "Primary Y Axis";
        // 
        // tableLayoutPanelPrimaryYOptions
        // 
        tableLayoutPanelPrimaryYOptions.AutoSize = true;
        tableLayoutPanelPrimaryYOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelPrimaryYOptions.ColumnCount = 1;
        tableLayoutPanelPrimaryYOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelPrimaryYOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelPrimaryYOptions.Controls.Add(checkBoxPrimaryY, 0, 0);
        tableLayoutPanelPrimaryYOptions.Controls.Add(checkBoxPrimaryYMajorGridlines, 0, 1);
        tableLayoutPanelPrimaryYOptions.Controls.Add(checkBoxPrimaryYMinorGridlines, 0, 2);
        tableLayoutPanelPrimaryYOptions.Location = new System.Drawing.Point(3, 24);
        tableLayoutPanelPrimaryYOptions.Name = "tableLayoutPanelPrimaryYOptions";
        tableLayoutPanelPrimaryYOptions.RowCount = 3;
        tableLayoutPanelPrimaryYOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelPrimaryYOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelPrimaryYOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelPrimaryYOptions.Size = new System.Drawing.Size(99, 69);
        tableLayoutPanelPrimaryYOptions.TabIndex = 1;
        // 
        // checkBoxPrimaryY
        // 
        checkBoxPrimaryY.AutoSize = true;
        checkBoxPrimaryY.Location = new System.Drawing.Point(3, 3);
        checkBoxPrimaryY.Name = "checkBoxPrimaryY";
        checkBoxPrimaryY.Size = new System.Drawing.Size(74, 17);
        checkBoxPrimaryY.TabIndex = 0;
        checkBoxPrimaryY.Text = "&Show axis";
        checkBoxPrimaryY.UseVisualStyleBackColor = true;
        checkBoxPrimaryY.CheckedChanged += new System.EventHandler(this.OnCheckBoxChanged);
        // 
        // checkBoxPrimaryYMajorGridlines
        // 
        checkBoxPrimaryYMajorGridlines.AutoSize = true;
        checkBoxPrimaryYMajorGridlines.Location = new System.Drawing.Point(3, 26);
        checkBoxPrimaryYMajorGridlines.Name = "checkBoxPrimaryYMajorGridlines";
        checkBoxPrimaryYMajorGridlines.Size = new System.Drawing.Size(93, 17);
        checkBoxPrimaryYMajorGridlines.TabIndex = 1;
        checkBoxPrimaryYMajorGridlines.Text = "&Major gridlines";
        checkBoxPrimaryYMajorGridlines.UseVisualStyleBackColor = true;
        checkBoxPrimaryYMajorGridlines.CheckedChanged += new System.EventHandler(this.OnCheckBoxChanged);
        // 
        // checkBoxPrimaryYMinorGridlines
        // 
        checkBoxPrimaryYMinorGridlines.AutoSize = true;
        checkBoxPrimaryYMinorGridlines.Location = new System.Drawing.Point(3, 49);
        checkBoxPrimaryYMinorGridlines.Name = "checkBoxPrimaryYMinorGridlines";
        checkBoxPrimaryYMinorGridlines.Size = new System.Drawing.Size(93, 17);
        checkBoxPrimaryYMinorGridlines.TabIndex = 2;
        checkBoxPrimaryYMinorGridlines.Text = "M&inor gridlines";
        checkBoxPrimaryYMinorGridlines.UseVisualStyleBackColor = true;
        checkBoxPrimaryYMinorGridlines.CheckedChanged += new System.EventHandler(this.OnCheckBoxChanged);
        // 
        // tableLayoutPanelPrimaryX
        // 
        tableLayoutPanelPrimaryX.AutoSize = true;
        tableLayoutPanelPrimaryX.ColumnCount = 1;
        tableLayoutPanelPrimaryX.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanelPrimaryX.Controls.Add(this.lineLabelPrimaryX, 0, 0);
        tableLayoutPanelPrimaryX.Controls.Add(this.tableLayoutPanelPrimaryXOptions, 0, 1);
        tableLayoutPanelPrimaryX.Dock = System.Windows.Forms.DockStyle.Fill;
        tableLayoutPanelPrimaryX.Location = new System.Drawing.Point(8, 5);
        tableLayoutPanelPrimaryX.Margin = new System.Windows.Forms.Padding(0);
        tableLayoutPanelPrimaryX.Name = "tableLayoutPanelPrimaryX";
        tableLayoutPanelPrimaryX.RowCount = 3;
        tableLayoutPanelPrimaryX.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelPrimaryX.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelPrimaryX.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        tableLayoutPanelPrimaryX.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelPrimaryX.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelPrimaryX.Size = new System.Drawing.Size(464, 106);
        tableLayoutPanelPrimaryX.TabIndex = 0;
        // 
        // lineLabelPrimaryX
        // 
        this.lineLabelPrimaryX.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelPrimaryX.Location = new System.Drawing.Point(3, 3);
        this.lineLabelPrimaryX.Name = "lineLabelPrimaryX";
        this.lineLabelPrimaryX.Size = new System.Drawing.Size(458, 15);
        this.lineLabelPrimaryX.TabIndex = 0;
        this.lineLabelPrimaryX.TabStop = false;
        this.lineLabelPrimaryX.Text = "Primary X Axis";
        // 
        // tableLayoutPanelPrimaryXOptions
        // 
        this.tableLayoutPanelPrimaryXOptions.AutoSize = true;
        this.tableLayoutPanelPrimaryXOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelPrimaryXOptions.ColumnCount = 3;
        this.tableLayoutPanelPrimaryXOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelPrimaryXOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelPrimaryXOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelPrimaryXOptions.Controls.Add(this.checkBoxPrimaryX, 0, 0);
        this.tableLayoutPanelPrimaryXOptions.Controls.Add(labelPrimaryXCategoryType, 1, 0);
        this.tableLayoutPanelPrimaryXOptions.Controls.Add(checkBoxPrimaryXMajorGridlines, 0, 1);
        this.tableLayoutPanelPrimaryXOptions.Controls.Add(checkBoxPrimaryXMinorGridlines, 0, 2);
        this.tableLayoutPanelPrimaryXOptions.Controls.Add(radioButtonPrimaryXTypeAuto, 2, 0);
        this.tableLayoutPanelPrimaryXOptions.Controls.Add(this.radioButtonPrimaryXTypeCategory, 2, 1);
        this.tableLayoutPanelPrimaryXOptions.Controls.Add(this.radioButtonPrimaryXTypeTime, 2, 2);
        this.tableLayoutPanelPrimaryXOptions.Location = new System.Drawing.Point(3, 24);
        this.tableLayoutPanelPrimaryXOptions.Name = "tableLayoutPanelPrimaryXOptions";
        this.tableLayoutPanelPrimaryXOptions.RowCount = 3;
        this.tableLayoutPanelPrimaryXOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPrimaryXOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPrimaryXOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPrimaryXOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelPrimaryXOptions.Size = new System.Drawing.Size(346, 69);
        this.tableLayoutPanelPrimaryXOptions.TabIndex = 1;
        // 
        // checkBoxPrimaryX
        // 
        this.checkBoxPrimaryX.AutoSize = true;
        this.checkBoxPrimaryX.Location = new System.Drawing.Point(3, 3);
        this.checkBoxPrimaryX.Name = "checkBoxPrimaryX";
        this.checkBoxPrimaryX.Size = new System.Drawing.Size(74, 17);
        this.checkBoxPrimaryX.TabIndex = 0;
        this.checkBoxPrimaryX.Text = "&Show axis";
        this.checkBoxPrimaryX.UseVisualStyleBackColor = true;
        this.checkBoxPrimaryX.CheckedChanged += new System.EventHandler(this.OnCheckBoxChanged);
        // 
        // labelPrimaryXCategoryType
        // 
        labelPrimaryXCategoryType.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right);
        labelPrimaryXCategoryType.AutoSize = true;
        labelPrimaryXCategoryType.Location = new System.Drawing.Point(105, 5);
        labelPrimaryXCategoryType.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
        labelPrimaryXCategoryType.Name = "labelPrimaryXCategoryType";
        labelPrimaryXCategoryType.Size = new System.Drawing.Size(52, 13);
        labelPrimaryXCategoryType.TabIndex = 3;
        labelPrimaryXCategoryType.Text = "Axis type:";
        // 
        // checkBoxPrimaryXMajorGridlines
        // 
        checkBoxPrimaryXMajorGridlines.AutoSize = true;
        checkBoxPrimaryXMajorGridlines.Location = new System.Drawing.Point(3, 26);
        checkBoxPrimaryXMajorGridlines.Name = "checkBoxPrimaryXMajorGridlines";
        checkBoxPrimaryXMajorGridlines.Size = new System.Drawing.Size(93, 17);
        checkBoxPrimaryXMajorGridlines.TabIndex = 1;
        checkBoxPrimaryXMajorGridlines.Text = "&Major gridlines";
        checkBoxPrimaryXMajorGridlines.UseVisualStyleBackColor = true;
        checkBoxPrimaryXMajorGridlines.CheckedChanged += new System.EventHandler(this.OnCheckBoxChanged);
        // 
        // checkBoxPrimaryXMinorGridlines
        // 
        checkBoxPrimaryXMinorGridlines.AutoSize = true;
        checkBoxPrimaryXMinorGridlines.Location = new System.Drawing.Point(3, 49);
        checkBoxPrimaryXMinorGridlines.Name = "checkBoxPrimaryXMinorGridlines";
        checkBoxPrimaryXMinorGridlines.Size = new System.Drawing.Size(93, 17);
        checkBoxPrimaryXMinorGridlines.TabIndex = 2;
        checkBoxPrimaryXMinorGridlines.Text = "M&inor gridlines";
        checkBoxPrimaryXMinorGridlines.UseVisualStyleBackColor = true;
        checkBoxPrimaryXMinorGridlines.CheckedChanged += new System.EventHandler(this.OnCheckBoxChanged);
        // 
        // radioButtonPrimaryXTypeAuto
        // 
        radioButtonPrimaryXTypeAuto.AutoSize = true;
        radioButtonPrimaryXTypeAuto.Location = new System.Drawing.Point(163, 3);
        radioButtonPrimaryXTypeAuto.Name = "radioButtonPrimaryXTypeAuto";
        radioButtonPrimaryXTypeAuto.Size = new System.Drawing.Size(180, 17);
        radioButtonPrimaryXTypeAuto.TabIndex = 4;
        radioButtonPrimaryXTypeAuto.TabStop = true;
        radioButtonPrimaryXTypeAuto.Text = "&Automatically determined by data";
        radioButtonPrimaryXTypeAuto.UseVisualStyleBackColor = true;
        radioButtonPrimaryXTypeAuto.CheckedChanged += new System.EventHandler(this.OnRadioButtonChanged);
        // 
        // radioButtonPrimaryXTypeCategory
        // 
        this.radioButtonPrimaryXTypeCategory.AutoSize = true;
        this.radioButtonPrimaryXTypeCategory.Location = new System.Drawing.Point(163, 26);
        this.radioButtonPrimaryXTypeCategory.Name = "radioButtonPrimaryXTypeCategory";
        this.radioButtonPrimaryXTypeCategory.Size = new System.Drawing.Size(67, 17);
        this.radioButtonPrimaryXTypeCategory.TabIndex = 5;
        this.radioButtonPrimaryXTypeCategory.TabStop = true;
        this.radioButtonPrimaryXTypeCategory.Text = "&Category";
        this.radioButtonPrimaryXTypeCategory.UseVisualStyleBackColor = true;
        this.radioButtonPrimaryXTypeCategory.CheckedChanged += new System.EventHandler(this.OnRadioButtonChanged);
        // 
        // radioButtonPrimaryXTypeTime
        // 
        this.radioButtonPrimaryXTypeTime.AutoSize = true;
        this.radioButtonPrimaryXTypeTime.Location = new System.Drawing.Point(163, 49);
        this.radioButtonPrimaryXTypeTime.Name = "radioButtonPrimaryXTypeTime";
        this.radioButtonPrimaryXTypeTime.Size = new System.Drawing.Size(48, 17);
        this.radioButtonPrimaryXTypeTime.TabIndex = 6;
        this.radioButtonPrimaryXTypeTime.TabStop = true;
        this.radioButtonPrimaryXTypeTime.Text = "&Date";
        this.radioButtonPrimaryXTypeTime.UseVisualStyleBackColor = true;
        this.radioButtonPrimaryXTypeTime.CheckedChanged += new System.EventHandler(this.OnRadioButtonChanged);
        // 
        // PanelChartAxes
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Name = "PanelChartAxes";
        this.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.tableLayoutPanelPrimaryY.ResumeLayout(false);
        this.tableLayoutPanelPrimaryY.PerformLayout();
        tableLayoutPanelPrimaryYOptions.ResumeLayout(false);
        tableLayoutPanelPrimaryYOptions.PerformLayout();
        tableLayoutPanelPrimaryX.ResumeLayout(false);
        tableLayoutPanelPrimaryX.PerformLayout();
        this.tableLayoutPanelPrimaryXOptions.ResumeLayout(false);
        this.tableLayoutPanelPrimaryXOptions.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion
}
