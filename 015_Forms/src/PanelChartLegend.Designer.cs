using SpreadsheetGear.Charts;

internal class PanelChartLegend : PanelBase
{
    private System.ComponentModel.IContainer components;
    
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    
    private LineLabel lineLabelPosition;
    
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPosition;
    
    private System.Windows.Forms.RadioButton radioButtonRight;
    
    private System.Windows.Forms.RadioButton radioButtonLeft;
    
    private System.Windows.Forms.RadioButton radioButtonTop;
    
    private System.Windows.Forms.RadioButton radioButtonBottom;
    
    private System.Windows.Forms.RadioButton radioButtonTopRight;
    
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOptions;
    
    private System.Windows.Forms.CheckBox checkBoxShowLegend;
    
    private System.Windows.Forms.CheckBox checkBoxIncludeInLayout;
    public PanelChartLegend() : 
            this(null)
    {
    }

    internal PanelChartLegend(ParentHost host) : 
            base(host)
    {
        this.InitializeComponent();
    }

    internal override void UpdateEnabled()
    {
        this.Enabled = this.GetHost().CanEdit();
        if (this.Enabled)
        {
            bool hasLegend = this.Chart.HasLegend;
            this.lineLabelPosition.Enabled = hasLegend;
            this.radioButtonBottom.Enabled = hasLegend;
            this.radioButtonLeft.Enabled = hasLegend;
            this.radioButtonRight.Enabled = hasLegend;
            this.radioButtonTop.Enabled = hasLegend;
            this.radioButtonTopRight.Enabled = hasLegend;
            this.checkBoxIncludeInLayout.Enabled = hasLegend;
        }
    }

    internal override void UpdateValues()
    {
        bool flag = false;
        bool flag2 = false;
        LegendPosition legendPosition = LegendPosition.Custom;
        if (this.HasChart)
        {
            flag = this.Chart.HasLegend;
            if (flag)
            {
                flag2 = this.Legend.IncludeInLayout;
                legendPosition = this.Legend.Position;
            }
        }
        this.checkBoxShowLegend.Checked = flag;
        this.checkBoxIncludeInLayout.Checked = flag2;
        this.radioButtonBottom.Checked = (legendPosition == LegendPosition.Bottom);
        this.radioButtonLeft.Checked = (legendPosition == LegendPosition.Left);
        this.radioButtonRight.Checked = (legendPosition == LegendPosition.Right);
        this.radioButtonTop.Checked = (legendPosition == LegendPosition.Top);
        this.radioButtonTopRight.Checked = (legendPosition == LegendPosition.Corner);
    }

    internal override void ApplyChange(object source)
    {
        if (source == this.radioButtonBottom || source == this.radioButtonLeft || source == this.radioButtonRight || source == this.radioButtonTop || source == this.radioButtonTopRight || source == this.checkBoxShowLegend)
        {
            bool flag = this.checkBoxShowLegend.Checked;
            LegendPosition legendPosition;
            if (this.radioButtonBottom.Checked)
            {
                legendPosition = LegendPosition.Bottom;
            }
            else if (this.radioButtonLeft.Checked)
            {
                legendPosition = LegendPosition.Left;
            }
            else if (this.radioButtonTop.Checked)
            {
                legendPosition = LegendPosition.Top;
            }
            else if (this.radioButtonTopRight.Checked)
            {
                legendPosition = LegendPosition.Corner;
            }
            else
            {
                legendPosition = LegendPosition.Right;
            }
            AxisCommands.SetLegendCommand A_2 = new AxisCommands.SetLegendCommand(this.Chart, legendPosition, flag);
            this.ExecuteCommand(A_2);
        }
        else if (source == this.checkBoxIncludeInLayout)
        {
            bool flag2 = this.checkBoxIncludeInLayout.Checked;
            AxisCommands.SetLegendLayoutCommand A_3 = new AxisCommands.SetLegendLayoutCommand(this.Chart, flag2);
            this.ExecuteCommand(A_3);
        }
    }

    internal override string Description
    {
        get
        {
            return "Select legend options";
        }
    }

    private bool HasChart
    {
        get
        {
            return this.GetHost().HasChart();
        }
    }

    private IChart Chart
    {
        get
        {
            return this.GetHost().GetChart();
        }
    }

    private ILegend Legend
    {
        get
        {
            if (this.HasChart)
            {
                return this.Chart.Legend;
            }
            return null;
        }
    }

    private void OnCheckBoxCheckedChanged(object sender, System.EventArgs e)
    {
        this.HandleValueChanged(sender);
    }

    private void OnRadioButtonCheckedChanged(object sender, System.EventArgs e)
    {
        if (((System.Windows.Forms.RadioButton)sender).Checked)
        {
            this.HandleValueChanged(sender);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

	#region Windows Form Designer generated code

	private void InitializeComponent()
    {
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelOptions = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxShowLegend = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanelPosition = new System.Windows.Forms.TableLayoutPanel();
            this.radioButtonLeft = new System.Windows.Forms.RadioButton();
            this.checkBoxIncludeInLayout = new System.Windows.Forms.CheckBox();
            this.radioButtonRight = new System.Windows.Forms.RadioButton();
            this.radioButtonTop = new System.Windows.Forms.RadioButton();
            this.radioButtonBottom = new System.Windows.Forms.RadioButton();
            this.radioButtonTopRight = new System.Windows.Forms.RadioButton();
            this.lineLabelPosition = new LineLabel();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelOptions.SuspendLayout();
            this.tableLayoutPanelPosition.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelOptions, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelPosition, 0, 3);
            this.tableLayoutPanelMain.Controls.Add(this.lineLabelPosition, 0, 2);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
            this.tableLayoutPanelMain.RowCount = 4;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // tableLayoutPanelOptions
            // 
            this.tableLayoutPanelOptions.AutoSize = true;
            this.tableLayoutPanelOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOptions.ColumnCount = 1;
            this.tableLayoutPanelOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOptions.Controls.Add(this.checkBoxShowLegend, 0, 0);
            this.tableLayoutPanelOptions.Location = new System.Drawing.Point(11, 8);
            this.tableLayoutPanelOptions.Name = "tableLayoutPanelOptions";
            this.tableLayoutPanelOptions.RowCount = 1;
            this.tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanelOptions.Size = new System.Drawing.Size(94, 23);
            this.tableLayoutPanelOptions.TabIndex = 0;
            // 
            // checkBoxShowLegend
            // 
            this.checkBoxShowLegend.AutoSize = true;
            this.checkBoxShowLegend.Location = new System.Drawing.Point(3, 3);
            this.checkBoxShowLegend.Name = "checkBoxShowLegend";
            this.checkBoxShowLegend.Size = new System.Drawing.Size(88, 17);
            this.checkBoxShowLegend.TabIndex = 0;
            this.checkBoxShowLegend.Text = "&Show legend";
            this.checkBoxShowLegend.UseVisualStyleBackColor = true;
            this.checkBoxShowLegend.CheckedChanged += new System.EventHandler(this.OnCheckBoxCheckedChanged);
            // 
            // tableLayoutPanelPosition
            // 
            this.tableLayoutPanelPosition.AutoSize = true;
            this.tableLayoutPanelPosition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelPosition.ColumnCount = 1;
            this.tableLayoutPanelPosition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPosition.Controls.Add(this.radioButtonLeft, 0, 1);
            this.tableLayoutPanelPosition.Controls.Add(this.checkBoxIncludeInLayout, 0, 6);
            this.tableLayoutPanelPosition.Controls.Add(this.radioButtonRight, 0, 2);
            this.tableLayoutPanelPosition.Controls.Add(this.radioButtonTop, 0, 0);
            this.tableLayoutPanelPosition.Controls.Add(this.radioButtonBottom, 0, 3);
            this.tableLayoutPanelPosition.Controls.Add(this.radioButtonTopRight, 0, 4);
            this.tableLayoutPanelPosition.Location = new System.Drawing.Point(11, 63);
            this.tableLayoutPanelPosition.Name = "tableLayoutPanelPosition";
            this.tableLayoutPanelPosition.RowCount = 7;
            this.tableLayoutPanelPosition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPosition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPosition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPosition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPosition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPosition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 7F));
            this.tableLayoutPanelPosition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPosition.Size = new System.Drawing.Size(238, 145);
            this.tableLayoutPanelPosition.TabIndex = 2;
            // 
            // radioButtonLeft
            // 
            this.radioButtonLeft.AutoSize = true;
            this.radioButtonLeft.Location = new System.Drawing.Point(3, 26);
            this.radioButtonLeft.Name = "radioButtonLeft";
            this.radioButtonLeft.Size = new System.Drawing.Size(43, 17);
            this.radioButtonLeft.TabIndex = 1;
            this.radioButtonLeft.TabStop = true;
            this.radioButtonLeft.Text = "&Left";
            this.radioButtonLeft.UseVisualStyleBackColor = true;
            this.radioButtonLeft.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            // 
            // checkBoxIncludeInLayout
            // 
            this.checkBoxIncludeInLayout.AutoSize = true;
            this.checkBoxIncludeInLayout.Location = new System.Drawing.Point(3, 125);
            this.checkBoxIncludeInLayout.Name = "checkBoxIncludeInLayout";
            this.checkBoxIncludeInLayout.Size = new System.Drawing.Size(232, 17);
            this.checkBoxIncludeInLayout.TabIndex = 5;
            this.checkBoxIncludeInLayout.Text = "&Include the legend in automatic chart layout";
            this.checkBoxIncludeInLayout.UseVisualStyleBackColor = true;
            this.checkBoxIncludeInLayout.CheckedChanged += new System.EventHandler(this.OnCheckBoxCheckedChanged);
            // 
            // radioButtonRight
            // 
            this.radioButtonRight.AutoSize = true;
            this.radioButtonRight.Location = new System.Drawing.Point(3, 49);
            this.radioButtonRight.Name = "radioButtonRight";
            this.radioButtonRight.Size = new System.Drawing.Size(50, 17);
            this.radioButtonRight.TabIndex = 2;
            this.radioButtonRight.TabStop = true;
            this.radioButtonRight.Text = "&Right";
            this.radioButtonRight.UseVisualStyleBackColor = true;
            this.radioButtonRight.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            // 
            // radioButtonTop
            // 
            this.radioButtonTop.AutoSize = true;
            this.radioButtonTop.Location = new System.Drawing.Point(3, 3);
            this.radioButtonTop.Name = "radioButtonTop";
            this.radioButtonTop.Size = new System.Drawing.Size(44, 17);
            this.radioButtonTop.TabIndex = 0;
            this.radioButtonTop.TabStop = true;
            this.radioButtonTop.Text = "&Top";
            this.radioButtonTop.UseVisualStyleBackColor = true;
            this.radioButtonTop.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            // 
            // radioButtonBottom
            // 
            this.radioButtonBottom.AutoSize = true;
            this.radioButtonBottom.Location = new System.Drawing.Point(3, 72);
            this.radioButtonBottom.Name = "radioButtonBottom";
            this.radioButtonBottom.Size = new System.Drawing.Size(58, 17);
            this.radioButtonBottom.TabIndex = 3;
            this.radioButtonBottom.TabStop = true;
            this.radioButtonBottom.Text = "&Bottom";
            this.radioButtonBottom.UseVisualStyleBackColor = true;
            this.radioButtonBottom.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            // 
            // radioButtonTopRight
            // 
            this.radioButtonTopRight.AutoSize = true;
            this.radioButtonTopRight.Location = new System.Drawing.Point(3, 95);
            this.radioButtonTopRight.Name = "radioButtonTopRight";
            this.radioButtonTopRight.Size = new System.Drawing.Size(100, 17);
            this.radioButtonTopRight.TabIndex = 4;
            this.radioButtonTopRight.TabStop = true;
            this.radioButtonTopRight.Text = "T&op right corner";
            this.radioButtonTopRight.UseVisualStyleBackColor = true;
            this.radioButtonTopRight.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            // 
            // lineLabelPosition
            // 
            this.lineLabelPosition.Dock = System.Windows.Forms.DockStyle.Top;
            this.lineLabelPosition.Location = new System.Drawing.Point(11, 42);
            this.lineLabelPosition.Name = "lineLabelPosition";
            this.lineLabelPosition.Size = new System.Drawing.Size(458, 15);
            this.lineLabelPosition.TabIndex = 1;
            this.lineLabelPosition.TabStop = false;
            this.lineLabelPosition.Text = "Position";
            // 
            // PanelChartLegend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "PanelChartLegend";
            this.Size = new System.Drawing.Size(480, 480);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.tableLayoutPanelOptions.ResumeLayout(false);
            this.tableLayoutPanelOptions.PerformLayout();
            this.tableLayoutPanelPosition.ResumeLayout(false);
            this.tableLayoutPanelPosition.PerformLayout();
            this.ResumeLayout(false);
    }

	#endregion

}
