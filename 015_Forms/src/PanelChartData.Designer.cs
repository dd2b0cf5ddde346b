using System.Drawing;
using System.Windows.Forms;

partial class PanelChartData
{
    #region Component Designer generated code

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        this.tableLayoutPanelDataOptions = new System.Windows.Forms.TableLayoutPanel();
        this.radioButtonDispBlanksInterpolated = new System.Windows.Forms.RadioButton();
        this.labelDisplayBlanksAs = new System.Windows.Forms.Label();
        this.checkBoxPlotVisibleOnly = new System.Windows.Forms.CheckBox();
        this.radioButtonDispBlanksNotPlotted = new System.Windows.Forms.RadioButton();
        this.radioButtonDispBlanksZero = new System.Windows.Forms.RadioButton();
        this.lineLabelDataOptions = new LineLabel();
        this.lineLabelDataSource = new LineLabel();
        this.tableLayoutPanelDataSource = new System.Windows.Forms.TableLayoutPanel();
        this.tableLayoutPanelPlotBy = new System.Windows.Forms.TableLayoutPanel();
        this.radioButtonPlotByRows = new System.Windows.Forms.RadioButton();
        this.radioButtonPlotByColumns = new System.Windows.Forms.RadioButton();
        this.labelFormula = new System.Windows.Forms.Label();
        this.textBoxFormula = new System.Windows.Forms.TextBox();
        this.labelPlotBy = new System.Windows.Forms.Label();
        this.tableLayoutPanelMain.SuspendLayout();
        this.tableLayoutPanelDataOptions.SuspendLayout();
        this.tableLayoutPanelDataSource.SuspendLayout();
        this.tableLayoutPanelPlotBy.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        this.tableLayoutPanelMain.ColumnCount = 1;
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelDataOptions, 0, 4);
        this.tableLayoutPanelMain.Controls.Add(this.lineLabelDataOptions, 0, 3);
        this.tableLayoutPanelMain.Controls.Add(this.lineLabelDataSource, 0, 0);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelDataSource, 0, 1);
        this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        this.tableLayoutPanelMain.RowCount = 5;
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.TabIndex = 0;
        // 
        // tableLayoutPanelDataOptions
        // 
        this.tableLayoutPanelDataOptions.AutoSize = true;
        this.tableLayoutPanelDataOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelDataOptions.ColumnCount = 2;
        this.tableLayoutPanelDataOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelDataOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelDataOptions.Controls.Add(this.radioButtonDispBlanksInterpolated, 1, 2);
        this.tableLayoutPanelDataOptions.Controls.Add(this.labelDisplayBlanksAs, 0, 0);
        this.tableLayoutPanelDataOptions.Controls.Add(this.checkBoxPlotVisibleOnly, 0, 4);
        this.tableLayoutPanelDataOptions.Controls.Add(this.radioButtonDispBlanksNotPlotted, 1, 1);
        this.tableLayoutPanelDataOptions.Controls.Add(this.radioButtonDispBlanksZero, 1, 0);
        this.tableLayoutPanelDataOptions.Location = new System.Drawing.Point(11, 121);
        this.tableLayoutPanelDataOptions.Name = "tableLayoutPanelDataOptions";
        this.tableLayoutPanelDataOptions.RowCount = 5;
        this.tableLayoutPanelDataOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDataOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDataOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDataOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelDataOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDataOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelDataOptions.Size = new System.Drawing.Size(242, 102);
        this.tableLayoutPanelDataOptions.TabIndex = 3;
        // 
        // radioButtonDispBlanksInterpolated
        // 
        this.radioButtonDispBlanksInterpolated.AutoSize = true;
        this.radioButtonDispBlanksInterpolated.Location = new System.Drawing.Point(158, 49);
        this.radioButtonDispBlanksInterpolated.Name = "radioButtonDispBlanksInterpolated";
        this.radioButtonDispBlanksInterpolated.Size = new System.Drawing.Size(81, 17);
        this.radioButtonDispBlanksInterpolated.TabIndex = 3;
        this.radioButtonDispBlanksInterpolated.TabStop = true;
        this.radioButtonDispBlanksInterpolated.Text = "&Interpolated";
        this.radioButtonDispBlanksInterpolated.UseVisualStyleBackColor = true;
        this.radioButtonDispBlanksInterpolated.CheckedChanged += new System.EventHandler(this.EventHandlerSetProperty_CheckedChanged);
        // 
        // labelDisplayBlanksAs
        // 
        this.labelDisplayBlanksAs.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelDisplayBlanksAs.AutoSize = true;
        this.labelDisplayBlanksAs.Location = new System.Drawing.Point(3, 5);
        this.labelDisplayBlanksAs.Name = "labelDisplayBlanksAs";
        this.labelDisplayBlanksAs.Size = new System.Drawing.Size(149, 13);
        this.labelDisplayBlanksAs.TabIndex = 0;
        this.labelDisplayBlanksAs.Text = "Plot empty worksheet cells as:";
        // 
        // checkBoxPlotVisibleOnly
        // 
        this.checkBoxPlotVisibleOnly.AutoSize = true;
        this.tableLayoutPanelDataOptions.SetColumnSpan(this.checkBoxPlotVisibleOnly, 2);
        this.checkBoxPlotVisibleOnly.Location = new System.Drawing.Point(3, 82);
        this.checkBoxPlotVisibleOnly.Name = "checkBoxPlotVisibleOnly";
        this.checkBoxPlotVisibleOnly.Size = new System.Drawing.Size(174, 17);
        this.checkBoxPlotVisibleOnly.TabIndex = 4;
        this.checkBoxPlotVisibleOnly.Text = "Plot &visible worksheet cells only";
        this.checkBoxPlotVisibleOnly.UseVisualStyleBackColor = true;
        this.checkBoxPlotVisibleOnly.CheckedChanged += new System.EventHandler(this.EventHandlerSetProperty);
        // 
        // radioButtonDispBlanksNotPlotted
        // 
        this.radioButtonDispBlanksNotPlotted.AutoSize = true;
        this.radioButtonDispBlanksNotPlotted.Location = new System.Drawing.Point(158, 26);
        this.radioButtonDispBlanksNotPlotted.Name = "radioButtonDispBlanksNotPlotted";
        this.radioButtonDispBlanksNotPlotted.Size = new System.Drawing.Size(77, 17);
        this.radioButtonDispBlanksNotPlotted.TabIndex = 2;
        this.radioButtonDispBlanksNotPlotted.TabStop = true;
        this.radioButtonDispBlanksNotPlotted.Text = "&Not plotted";
        this.radioButtonDispBlanksNotPlotted.UseVisualStyleBackColor = true;
        this.radioButtonDispBlanksNotPlotted.CheckedChanged += new System.EventHandler(this.EventHandlerSetProperty_CheckedChanged);
        // 
        // radioButtonDispBlanksZero
        // 
        this.radioButtonDispBlanksZero.AutoSize = true;
        this.radioButtonDispBlanksZero.Location = new System.Drawing.Point(158, 3);
        this.radioButtonDispBlanksZero.Name = "radioButtonDispBlanksZero";
        this.radioButtonDispBlanksZero.Size = new System.Drawing.Size(47, 17);
        this.radioButtonDispBlanksZero.TabIndex = 1;
        this.radioButtonDispBlanksZero.TabStop = true;
        this.radioButtonDispBlanksZero.Text = "&Zero";
        this.radioButtonDispBlanksZero.UseVisualStyleBackColor = true;
        this.radioButtonDispBlanksZero.CheckedChanged += new System.EventHandler(this.EventHandlerSetProperty_CheckedChanged);
        // 
        // lineLabelDataOptions
        // 
        this.lineLabelDataOptions.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelDataOptions.Location = new System.Drawing.Point(11, 100);
        this.lineLabelDataOptions.Name = "lineLabelDataOptions";
        this.lineLabelDataOptions.Size = new System.Drawing.Size(458, 15);
        this.lineLabelDataOptions.TabIndex = 2;
        this.lineLabelDataOptions.TabStop = false;
        this.lineLabelDataOptions.Text = "Data options";
        // 
        // lineLabelDataSource
        // 
        this.lineLabelDataSource.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelDataSource.Location = new System.Drawing.Point(11, 8);
        this.lineLabelDataSource.Name = "lineLabelDataSource";
        this.lineLabelDataSource.Size = new System.Drawing.Size(458, 15);
        this.lineLabelDataSource.TabIndex = 0;
        this.lineLabelDataSource.TabStop = false;
        this.lineLabelDataSource.Text = "Chart data";
        // 
        // tableLayoutPanelDataSource
        // 
        this.tableLayoutPanelDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.tableLayoutPanelDataSource.AutoSize = true;
        this.tableLayoutPanelDataSource.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelDataSource.ColumnCount = 3;
        this.tableLayoutPanelDataSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelDataSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelDataSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
        this.tableLayoutPanelDataSource.Controls.Add(this.tableLayoutPanelPlotBy, 1, 1);
        this.tableLayoutPanelDataSource.Controls.Add(this.labelFormula, 0, 0);
        this.tableLayoutPanelDataSource.Controls.Add(this.textBoxFormula, 1, 0);
        this.tableLayoutPanelDataSource.Controls.Add(this.labelPlotBy, 0, 1);
        this.tableLayoutPanelDataSource.Location = new System.Drawing.Point(11, 29);
        this.tableLayoutPanelDataSource.Name = "tableLayoutPanelDataSource";
        this.tableLayoutPanelDataSource.RowCount = 2;
        this.tableLayoutPanelDataSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDataSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDataSource.Size = new System.Drawing.Size(458, 55);
        this.tableLayoutPanelDataSource.TabIndex = 1;
        // 
        // tableLayoutPanelPlotBy
        // 
        this.tableLayoutPanelPlotBy.AutoSize = true;
        this.tableLayoutPanelPlotBy.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelPlotBy.ColumnCount = 2;
        this.tableLayoutPanelPlotBy.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelPlotBy.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelPlotBy.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelPlotBy.Controls.Add(this.radioButtonPlotByRows, 0, 0);
        this.tableLayoutPanelPlotBy.Controls.Add(this.radioButtonPlotByColumns, 1, 0);
        this.tableLayoutPanelPlotBy.Location = new System.Drawing.Point(95, 29);
        this.tableLayoutPanelPlotBy.Name = "tableLayoutPanelPlotBy";
        this.tableLayoutPanelPlotBy.RowCount = 1;
        this.tableLayoutPanelPlotBy.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPlotBy.Size = new System.Drawing.Size(129, 23);
        this.tableLayoutPanelPlotBy.TabIndex = 3;
        // 
        // radioButtonPlotByRows
        // 
        this.radioButtonPlotByRows.AutoSize = true;
        this.radioButtonPlotByRows.Location = new System.Drawing.Point(3, 3);
        this.radioButtonPlotByRows.Name = "radioButtonPlotByRows";
        this.radioButtonPlotByRows.Size = new System.Drawing.Size(52, 17);
        this.radioButtonPlotByRows.TabIndex = 0;
        this.radioButtonPlotByRows.Text = "&Rows";
        this.radioButtonPlotByRows.UseVisualStyleBackColor = true;
        this.radioButtonPlotByRows.CheckedChanged += new System.EventHandler(this.EventHandlerSetProperty_CheckedChanged);
        // 
        // radioButtonPlotByColumns
        // 
        this.radioButtonPlotByColumns.AutoSize = true;
        this.radioButtonPlotByColumns.Checked = true;
        this.radioButtonPlotByColumns.Location = new System.Drawing.Point(61, 3);
        this.radioButtonPlotByColumns.Name = "radioButtonPlotByColumns";
        this.radioButtonPlotByColumns.Size = new System.Drawing.Size(65, 17);
        this.radioButtonPlotByColumns.TabIndex = 1;
        this.radioButtonPlotByColumns.TabStop = true;
        this.radioButtonPlotByColumns.Text = "&Columns";
        this.radioButtonPlotByColumns.UseVisualStyleBackColor = true;
        this.radioButtonPlotByColumns.CheckedChanged += new System.EventHandler(this.EventHandlerSetProperty_CheckedChanged);
        // 
        // labelFormula
        // 
        this.labelFormula.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelFormula.AutoSize = true;
        this.labelFormula.Location = new System.Drawing.Point(3, 6);
        this.labelFormula.Name = "labelFormula";
        this.labelFormula.Size = new System.Drawing.Size(86, 13);
        this.labelFormula.TabIndex = 0;
        this.labelFormula.Text = "&New data range:";
        // 
        // textBoxFormula
        // 
        this.textBoxFormula.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBoxFormula.Location = new System.Drawing.Point(95, 3);
        this.textBoxFormula.Name = "textBoxFormula";
        this.textBoxFormula.Size = new System.Drawing.Size(345, 20);
        this.textBoxFormula.TabIndex = 1;
        // 
        // labelPlotBy
        // 
        this.labelPlotBy.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelPlotBy.AutoSize = true;
        this.labelPlotBy.Location = new System.Drawing.Point(3, 34);
        this.labelPlotBy.Name = "labelPlotBy";
        this.labelPlotBy.Size = new System.Drawing.Size(72, 13);
        this.labelPlotBy.TabIndex = 2;
        this.labelPlotBy.Text = "&Plot series by:";
        // 
        // PanelChartData
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Name = "PanelChartData";
        this.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.tableLayoutPanelDataOptions.ResumeLayout(false);
        this.tableLayoutPanelDataOptions.PerformLayout();
        this.tableLayoutPanelDataSource.ResumeLayout(false);
        this.tableLayoutPanelDataSource.PerformLayout();
        this.tableLayoutPanelPlotBy.ResumeLayout(false);
        this.tableLayoutPanelPlotBy.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion // Component Designer generated code

    private TableLayoutPanel tableLayoutPanelMain;
    private LineLabel lineLabelDataSource;
    private TableLayoutPanel tableLayoutPanelDataSource;
    private LineLabel lineLabelDataOptions;
    private TableLayoutPanel tableLayoutPanelDataOptions;
    private Label labelFormula;
    private Label labelDisplayBlanksAs;
    private CheckBox checkBoxPlotVisibleOnly;
    private RadioButton radioButtonDispBlanksZero;
    private RadioButton radioButtonDispBlanksNotPlotted;
    private RadioButton radioButtonDispBlanksInterpolated;
    private TextBox textBoxFormula;
    private TableLayoutPanel tableLayoutPanelPlotBy;
    private RadioButton radioButtonPlotByRows;
    private RadioButton radioButtonPlotByColumns;
    private Label labelPlotBy;
}
