/*
 * Edits a chart sheet's hidden state and tab color through the controls built in
 * InitializeComponent. SetSheet stores the sheet and then calls Init, so _sheet must be set before
 * RefreshView, HandleChange or the Workbook property run, because each one reads it without a null
 * check. RefreshView copies the sheet's visibility and tab color into the check box and the color
 * picker. HandleChange turns a change in either control back into a SetSheetVisibilityCommand or a
 * SetTabColorCommand and runs it through ExecuteCommand.
 */
using SpreadsheetGear;

internal class ChartSheetPanel : PanelBase
{
    ISheet _sheet;
    System.ComponentModel.IContainer components;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    System.Windows.Forms.CheckBox checkBoxHidden;
    System.Windows.Forms.Label labelNotes;
    LineLabel lineLabelProtection;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelProtection;
    LineLabel lineLabelSeparator1;
    LineLabel lineLabelTabOptions;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelTabColor;
    System.Windows.Forms.Label labelTabColor;
    ColorPicker2 colorPickerDropDownTabs;

    public ChartSheetPanel() : this(null) {}

    internal ChartSheetPanel(ParentHost app) : base(app)
    {
        this.InitializeComponent();
    }
    internal override void UpdateProtectionState()
    {
        base.UpdateProtectionState();
        // This only narrows the base result: when the base leaves the panel enabled, the check box
        // is disabled while the workbook structure is protected, and a panel the base disabled is
        // left as it is.
        if (this.Enabled) // Diisable if the workbook is protected.
            this.checkBoxHidden.Enabled = !this.Workbook.ProtectStructure;
    }
    internal void SetSheet(ISheet sheet)
    {
        _sheet = sheet;
        this.Init();
    }
    internal override void RefreshView()
    {
        // Only Hidden checks the box, so any other visibility value shows as unchecked.
        this.checkBoxHidden.Checked = _sheet.Visible == SheetVisibility.Hidden;
        colorPickerDropDownTabs.Init(this.Workbook, false);
        colorPickerDropDownTabs.Default = false;
        // The cast requires the sheet's Tab to be a SheetTabInfo, and any other type throws
        // InvalidCastException.
        colorPickerDropDownTabs.Color = ((SheetTabInfo)_sheet.Tab).GetColor();
    }
    internal override void HandleChange(object sender)
    {
        if (sender == this.checkBoxHidden)
        {
            SheetVisibility visibility = this.checkBoxHidden.Checked ? SheetVisibility.Hidden : SheetVisibility.Visible;
            SetSheetVisibilityCommand cmd = new SetSheetVisibilityCommand(_sheet, visibility);
            if (!this.ExecuteCommand(cmd))
                // We failed!  Set the checkbox back to whatever the worksheet value is. 
                this.checkBoxHidden.Checked = _sheet.Visible == SheetVisibility.Hidden;
        }
        else if(sender == colorPickerDropDownTabs && colorPickerDropDownTabs.Defined)
        {
            // This runs only when the picker reports Defined, so an undefined selection sends no
            // command. Unlike the visibility branch, a failed command leaves the picker showing
            // the rejected color.
            SetTabColorCommand cmd = new SetTabColorCommand(_sheet, colorPickerDropDownTabs.Color);
            this.ExecuteCommand(cmd);
        }
    }
    internal override string Title
    {
        get{ return "Select chart sheet options"; }
    }
    private void checkBoxHidden_CheckedChanged(object sender, System.EventArgs e)
    {
        this.OnControlChanged(sender);
    }
    private void colorPickerDropDownTabs_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        this.OnControlChanged(sender);
    }
    IWorkbook Workbook
    {
        get{ return _sheet.Workbook; }
    }
    IColors Colors
    {
        // This is null when the sheet has no workbook, but _sheet itself must not be null.
        get{ return this.Workbook != null ? this.Workbook.Colors : null; }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose( disposing );
    }
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        this.labelNotes = new System.Windows.Forms.Label();
        this.lineLabelProtection = new LineLabel();
        this.tableLayoutPanelProtection = new System.Windows.Forms.TableLayoutPanel();
        this.checkBoxHidden = new System.Windows.Forms.CheckBox();
        this.lineLabelSeparator1 = new LineLabel();
        this.lineLabelTabOptions = new LineLabel();
        this.tableLayoutPanelTabColor = new System.Windows.Forms.TableLayoutPanel();
        this.labelTabColor = new System.Windows.Forms.Label();
        this.colorPickerDropDownTabs = new ColorPicker2();
        this.tableLayoutPanelMain.SuspendLayout();
        this.tableLayoutPanelProtection.SuspendLayout();
        this.tableLayoutPanelTabColor.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        this.tableLayoutPanelMain.ColumnCount = 1;
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelMain.Controls.Add(this.labelNotes, 0, 7);
        this.tableLayoutPanelMain.Controls.Add(this.lineLabelProtection, 0, 0);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelProtection, 0, 1);
        this.tableLayoutPanelMain.Controls.Add(this.lineLabelSeparator1, 0, 6);
        this.tableLayoutPanelMain.Controls.Add(this.lineLabelTabOptions, 0, 3);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelTabColor, 0, 4);
        this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        this.tableLayoutPanelMain.RowCount = 8;
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.TabIndex = 0;
        // 
        // labelNotes
        // 
        this.labelNotes.AutoSize = true;
        this.labelNotes.Location = new System.Drawing.Point(11, 178);
        this.labelNotes.Margin = new System.Windows.Forms.Padding(3);
        this.labelNotes.Name = "labelNotes";
        this.labelNotes.Size = new System.Drawing.Size(278, 39);
        this.labelNotes.TabIndex = 5;
        this.labelNotes.Text = "Rendering of chart sheets is not currently supported in\r\nthe WorkbookView control" +
            ".  These sheets are maintained\r\nin memory and in the file format.";
        // 
        // lineLabelProtection
        // 
        this.lineLabelProtection.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelProtection.Location = new System.Drawing.Point(11, 8);
        this.lineLabelProtection.Name = "lineLabelProtection";
        this.lineLabelProtection.Size = new System.Drawing.Size(458, 15);
        this.lineLabelProtection.TabIndex = 0;
        this.lineLabelProtection.TabStop = false;
        this.lineLabelProtection.Text = "Protection";
        // 
        // tableLayoutPanelProtection
        // 
        this.tableLayoutPanelProtection.AutoSize = true;
        this.tableLayoutPanelProtection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelProtection.ColumnCount = 1;
        this.tableLayoutPanelProtection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelProtection.Controls.Add(this.checkBoxHidden, 0, 0);
        this.tableLayoutPanelProtection.Location = new System.Drawing.Point(11, 29);
        this.tableLayoutPanelProtection.Name = "tableLayoutPanelProtection";
        this.tableLayoutPanelProtection.RowCount = 1;
        this.tableLayoutPanelProtection.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelProtection.Size = new System.Drawing.Size(110, 23);
        this.tableLayoutPanelProtection.TabIndex = 1;
        // 
        // checkBoxHidden
        // 
        this.checkBoxHidden.AutoSize = true;
        this.checkBoxHidden.Location = new System.Drawing.Point(3, 3);
        this.checkBoxHidden.Name = "checkBoxHidden";
        this.checkBoxHidden.Size = new System.Drawing.Size(104, 17);
        this.checkBoxHidden.TabIndex = 0;
        this.checkBoxHidden.Text = "H&ide chart sheet";
        this.checkBoxHidden.UseVisualStyleBackColor = true;
        this.checkBoxHidden.CheckedChanged += new System.EventHandler(this.checkBoxHidden_CheckedChanged);
        // 
        // lineLabelSeparator1
        // 
        this.lineLabelSeparator1.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelSeparator1.Location = new System.Drawing.Point(11, 157);
        this.lineLabelSeparator1.Name = "lineLabelSeparator1";
        this.lineLabelSeparator1.Size = new System.Drawing.Size(458, 15);
        this.lineLabelSeparator1.TabIndex = 4;
        this.lineLabelSeparator1.TabStop = false;
        // 
        // lineLabelTabOptions
        // 
        this.lineLabelTabOptions.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelTabOptions.Location = new System.Drawing.Point(11, 68);
        this.lineLabelTabOptions.Name = "lineLabelTabOptions";
        this.lineLabelTabOptions.Size = new System.Drawing.Size(458, 15);
        this.lineLabelTabOptions.TabIndex = 2;
        this.lineLabelTabOptions.TabStop = false;
        this.lineLabelTabOptions.Text = "Tab options";
        // 
        // tableLayoutPanelTabColor
        // 
        this.tableLayoutPanelTabColor.AutoSize = true;
        this.tableLayoutPanelTabColor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelTabColor.ColumnCount = 2;
        this.tableLayoutPanelTabColor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelTabColor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelTabColor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelTabColor.Controls.Add(this.labelTabColor, 0, 0);
        this.tableLayoutPanelTabColor.Controls.Add(this.colorPickerDropDownTabs, 1, 0);
        this.tableLayoutPanelTabColor.Location = new System.Drawing.Point(11, 89);
        this.tableLayoutPanelTabColor.Name = "tableLayoutPanelTabColor";
        this.tableLayoutPanelTabColor.RowCount = 1;
        this.tableLayoutPanelTabColor.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelTabColor.Size = new System.Drawing.Size(222, 27);
        this.tableLayoutPanelTabColor.TabIndex = 3;
        // 
        // labelTabColor
        // 
        this.labelTabColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelTabColor.AutoSize = true;
        this.labelTabColor.Location = new System.Drawing.Point(3, 7);
        this.labelTabColor.Name = "labelTabColor";
        this.labelTabColor.Size = new System.Drawing.Size(55, 13);
        this.labelTabColor.TabIndex = 0;
        this.labelTabColor.Text = "T&ab color:";
        // 
        // colorPickerDropDownTabs
        // 
        this.colorPickerDropDownTabs.Location = new System.Drawing.Point(64, 3);
        this.colorPickerDropDownTabs.Name = "colorPickerDropDownTabs";
        this.colorPickerDropDownTabs.Size = new System.Drawing.Size(155, 21);
        this.colorPickerDropDownTabs.TabIndex = 2;
        this.colorPickerDropDownTabs.Text = "themeColorPickerDropDown1";
        this.colorPickerDropDownTabs.SelectedIndexChanged += new System.EventHandler(this.colorPickerDropDownTabs_SelectedIndexChanged);
        // 
        // PanelChartSheet
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Name = "PanelChartSheet";
        this.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.tableLayoutPanelProtection.ResumeLayout(false);
        this.tableLayoutPanelProtection.PerformLayout();
        this.tableLayoutPanelTabColor.ResumeLayout(false);
        this.tableLayoutPanelTabColor.PerformLayout();
        this.ResumeLayout(false);
    }
    #endregion
}
