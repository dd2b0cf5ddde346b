/// <summary>
/// Shows font name, size, style, underline, color and effect controls and hands all editing of them
/// to a ChartControlBase.FontPanelController. The constructor builds the controls in
/// InitializeComponent first and only then creates the controller, passing it the host, this panel
/// and the controls, so the controller receives real instances rather than nulls. SetFont forwards
/// a FontSelection to the controller's Init, and the panel keeps no font state and wires no event
/// handlers of its own. The superscript and subscript check boxes start hidden in the layout.
/// </summary>
internal class FontPanel : PanelBase
{
    ChartControlBase.FontPanelController _fontHelper;
    System.ComponentModel.IContainer components;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelLeft;
    System.Windows.Forms.Label labelName;
    System.Windows.Forms.ListBox listBoxName;
    System.Windows.Forms.Label labelSize;
    System.Windows.Forms.ListBox listBoxSize;
    System.Windows.Forms.Label labelStyle;
    System.Windows.Forms.ListBox listBoxStyle;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelRight;
    System.Windows.Forms.ComboBox comboBoxUnderline;
    System.Windows.Forms.Label labelUnderline;
    System.Windows.Forms.Label labelColor;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelEffects;
    System.Windows.Forms.CheckBox checkBoxStrikethrough;
    System.Windows.Forms.CheckBox checkBoxSuperscript;
    System.Windows.Forms.CheckBox checkBoxSubscript;
    LineLabel lineLabelEffects;
    ColorPicker2 colorPickerColor;

    public FontPanel() : this(null) {}
   
    internal FontPanel(ParentHost app) : base(app)
    {
        this.InitializeComponent();
        // 
        // _fontHelper
        // 
        _fontHelper = new ChartControlBase.FontPanelController(
            this.GetHost(),
            this,
            this.labelName,
            this.labelSize,
            this.listBoxName,
            this.listBoxStyle,
            this.listBoxSize,
            this.comboBoxUnderline,
            this.colorPickerColor,
            this.checkBoxStrikethrough,
            this.checkBoxSuperscript,
            this.checkBoxSubscript
        );
    }
    /// <summary>
    /// Both constructors reach the one that creates _fontHelper, so this call works on any
    /// instance.
    /// </summary>
    internal void SetFont(FontSelection fontFormat)
    {
        _fontHelper.Init(fontFormat);
    }
    internal override PanelCategory Kind
    {
		get { return PanelCategory.None; }
	}
    internal override string Title
	{
		get{return "Select or enter font options";}
	}
	protected override void Dispose( bool disposing )
	{
		if( disposing && ( components != null ) )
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
        this.tableLayoutPanelLeft = new System.Windows.Forms.TableLayoutPanel();
        this.listBoxName = new System.Windows.Forms.ListBox();
        this.labelName = new System.Windows.Forms.Label();
        this.tableLayoutPanelRight = new System.Windows.Forms.TableLayoutPanel();
        this.comboBoxUnderline = new System.Windows.Forms.ComboBox();
        this.labelUnderline = new System.Windows.Forms.Label();
        this.labelColor = new System.Windows.Forms.Label();
        this.listBoxSize = new System.Windows.Forms.ListBox();
        this.labelStyle = new System.Windows.Forms.Label();
        this.labelSize = new System.Windows.Forms.Label();
        this.listBoxStyle = new System.Windows.Forms.ListBox();
        this.tableLayoutPanelEffects = new System.Windows.Forms.TableLayoutPanel();
        this.checkBoxSuperscript = new System.Windows.Forms.CheckBox();
        this.checkBoxSubscript = new System.Windows.Forms.CheckBox();
        this.checkBoxStrikethrough = new System.Windows.Forms.CheckBox();
        this.lineLabelEffects = new LineLabel();
        this.colorPickerColor = new ColorPicker2();
        this.tableLayoutPanelMain.SuspendLayout();
        this.tableLayoutPanelLeft.SuspendLayout();
        this.tableLayoutPanelRight.SuspendLayout();
        this.tableLayoutPanelEffects.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        this.tableLayoutPanelMain.ColumnCount = 3;
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelLeft, 0, 0);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelRight, 2, 0);
        this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelMain.MinimumSize = new System.Drawing.Size(320, 260);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8);
        this.tableLayoutPanelMain.RowCount = 1;
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.TabIndex = 0;
        // 
        // tableLayoutPanelLeft
        // 
        this.tableLayoutPanelLeft.ColumnCount = 1;
        this.tableLayoutPanelLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelLeft.Controls.Add(this.listBoxName, 0, 1);
        this.tableLayoutPanelLeft.Controls.Add(this.labelName, 0, 0);
        this.tableLayoutPanelLeft.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelLeft.Location = new System.Drawing.Point(8, 8);
        this.tableLayoutPanelLeft.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelLeft.Name = "tableLayoutPanelLeft";
        this.tableLayoutPanelLeft.RowCount = 2;
        this.tableLayoutPanelLeft.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelLeft.Size = new System.Drawing.Size(299, 464);
        this.tableLayoutPanelLeft.TabIndex = 0;
        // 
        // listBoxName
        // 
        this.listBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
        this.listBoxName.IntegralHeight = false;
        this.listBoxName.Location = new System.Drawing.Point(3, 16);
        this.listBoxName.Name = "listBoxName";
        this.listBoxName.ScrollAlwaysVisible = true;
        this.listBoxName.Size = new System.Drawing.Size(293, 445);
        this.listBoxName.TabIndex = 2;
        // 
        // labelName
        // 
        this.labelName.AutoSize = true;
        this.labelName.Location = new System.Drawing.Point(3, 0);
        this.labelName.Name = "labelName";
        this.labelName.Size = new System.Drawing.Size(38, 13);
        this.labelName.TabIndex = 0;
        this.labelName.Text = "&Name:";
        // 
        // tableLayoutPanelRight
        // 
        this.tableLayoutPanelRight.ColumnCount = 3;
        this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65F));
        this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
        this.tableLayoutPanelRight.Controls.Add(this.comboBoxUnderline, 0, 3);
        this.tableLayoutPanelRight.Controls.Add(this.labelUnderline, 0, 2);
        this.tableLayoutPanelRight.Controls.Add(this.labelColor, 0, 4);
        this.tableLayoutPanelRight.Controls.Add(this.listBoxSize, 2, 1);
        this.tableLayoutPanelRight.Controls.Add(this.labelStyle, 0, 0);
        this.tableLayoutPanelRight.Controls.Add(this.labelSize, 2, 0);
        this.tableLayoutPanelRight.Controls.Add(this.listBoxStyle, 0, 1);
        this.tableLayoutPanelRight.Controls.Add(this.tableLayoutPanelEffects, 0, 8);
        this.tableLayoutPanelRight.Controls.Add(this.lineLabelEffects, 0, 7);
        this.tableLayoutPanelRight.Controls.Add(this.colorPickerColor, 0, 5);
        this.tableLayoutPanelRight.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelRight.Location = new System.Drawing.Point(312, 8);
        this.tableLayoutPanelRight.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelRight.Name = "tableLayoutPanelRight";
        this.tableLayoutPanelRight.RowCount = 9;
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelRight.Size = new System.Drawing.Size(160, 464);
        this.tableLayoutPanelRight.TabIndex = 1;
        // 
        // comboBoxUnderline
        // 
        this.comboBoxUnderline.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.tableLayoutPanelRight.SetColumnSpan(this.comboBoxUnderline, 3);
        this.comboBoxUnderline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxUnderline.FormattingEnabled = true;
        this.comboBoxUnderline.Location = new System.Drawing.Point(3, 97);
        this.comboBoxUnderline.Name = "comboBoxUnderline";
        this.comboBoxUnderline.Size = new System.Drawing.Size(154, 21);
        this.comboBoxUnderline.TabIndex = 7;
        // 
        // labelUnderline
        // 
        this.labelUnderline.AutoSize = true;
        this.tableLayoutPanelRight.SetColumnSpan(this.labelUnderline, 3);
        this.labelUnderline.Location = new System.Drawing.Point(3, 81);
        this.labelUnderline.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
        this.labelUnderline.Name = "labelUnderline";
        this.labelUnderline.Size = new System.Drawing.Size(55, 13);
        this.labelUnderline.TabIndex = 6;
        this.labelUnderline.Text = "&Underline:";
        // 
        // labelColor
        // 
        this.labelColor.AutoSize = true;
        this.tableLayoutPanelRight.SetColumnSpan(this.labelColor, 3);
        this.labelColor.Location = new System.Drawing.Point(3, 127);
        this.labelColor.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
        this.labelColor.Name = "labelColor";
        this.labelColor.Size = new System.Drawing.Size(34, 13);
        this.labelColor.TabIndex = 8;
        this.labelColor.Text = "&Color:";
        // 
        // listBoxSize
        // 
        this.listBoxSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.listBoxSize.Location = new System.Drawing.Point(108, 16);
        this.listBoxSize.Name = "listBoxSize";
        this.listBoxSize.ScrollAlwaysVisible = true;
        this.listBoxSize.Size = new System.Drawing.Size(49, 56);
        this.listBoxSize.TabIndex = 5;
        // 
        // labelStyle
        // 
        this.labelStyle.AutoSize = true;
        this.labelStyle.Location = new System.Drawing.Point(3, 0);
        this.labelStyle.Name = "labelStyle";
        this.labelStyle.Size = new System.Drawing.Size(33, 13);
        this.labelStyle.TabIndex = 0;
        this.labelStyle.Text = "S&tyle:";
        // 
        // labelSize
        // 
        this.labelSize.AutoSize = true;
        this.labelSize.Location = new System.Drawing.Point(108, 0);
        this.labelSize.Name = "labelSize";
        this.labelSize.Size = new System.Drawing.Size(30, 13);
        this.labelSize.TabIndex = 3;
        this.labelSize.Text = "&Size:";
        // 
        // listBoxStyle
        // 
        this.listBoxStyle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.listBoxStyle.Location = new System.Drawing.Point(3, 16);
        this.listBoxStyle.Name = "listBoxStyle";
        this.listBoxStyle.ScrollAlwaysVisible = true;
        this.listBoxStyle.Size = new System.Drawing.Size(94, 56);
        this.listBoxStyle.TabIndex = 2;
        // 
        // tableLayoutPanelEffects
        // 
        this.tableLayoutPanelEffects.AutoSize = true;
        this.tableLayoutPanelEffects.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelEffects.ColumnCount = 1;
        this.tableLayoutPanelRight.SetColumnSpan(this.tableLayoutPanelEffects, 3);
        this.tableLayoutPanelEffects.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelEffects.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelEffects.Controls.Add(this.checkBoxSuperscript, 0, 1);
        this.tableLayoutPanelEffects.Controls.Add(this.checkBoxSubscript, 0, 1);
        this.tableLayoutPanelEffects.Controls.Add(this.checkBoxStrikethrough, 0, 0);
        this.tableLayoutPanelEffects.Location = new System.Drawing.Point(3, 201);
        this.tableLayoutPanelEffects.Name = "tableLayoutPanelEffects";
        this.tableLayoutPanelEffects.RowCount = 2;
        this.tableLayoutPanelEffects.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelEffects.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelEffects.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelEffects.Size = new System.Drawing.Size(95, 69);
        this.tableLayoutPanelEffects.TabIndex = 11;
        // 
        // checkBoxSuperscript
        // 
        this.checkBoxSuperscript.AutoSize = true;
        this.checkBoxSuperscript.Location = new System.Drawing.Point(3, 26);
        this.checkBoxSuperscript.Name = "checkBoxSuperscript";
        this.checkBoxSuperscript.Size = new System.Drawing.Size(79, 17);
        this.checkBoxSuperscript.TabIndex = 1;
        this.checkBoxSuperscript.Text = "Sup&erscript";
        this.checkBoxSuperscript.UseVisualStyleBackColor = true;
        this.checkBoxSuperscript.Visible = false;
        // 
        // checkBoxSubscript
        // 
        this.checkBoxSubscript.AutoSize = true;
        this.checkBoxSubscript.Location = new System.Drawing.Point(3, 49);
        this.checkBoxSubscript.Name = "checkBoxSubscript";
        this.checkBoxSubscript.Size = new System.Drawing.Size(70, 17);
        this.checkBoxSubscript.TabIndex = 2;
        this.checkBoxSubscript.Text = "Su&bscript";
        this.checkBoxSubscript.UseVisualStyleBackColor = true;
        this.checkBoxSubscript.Visible = false;
        // 
        // checkBoxStrikethrough
        // 
        this.checkBoxStrikethrough.AutoSize = true;
        this.checkBoxStrikethrough.Location = new System.Drawing.Point(3, 3);
        this.checkBoxStrikethrough.Name = "checkBoxStrikethrough";
        this.checkBoxStrikethrough.Size = new System.Drawing.Size(89, 17);
        this.checkBoxStrikethrough.TabIndex = 0;
        this.checkBoxStrikethrough.Text = "Stri&kethrough";
        this.checkBoxStrikethrough.UseVisualStyleBackColor = true;
        // 
        // lineLabelEffects
        // 
        this.tableLayoutPanelRight.SetColumnSpan(this.lineLabelEffects, 3);
        this.lineLabelEffects.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelEffects.Location = new System.Drawing.Point(3, 180);
        this.lineLabelEffects.Name = "lineLabelEffects";
        this.lineLabelEffects.Size = new System.Drawing.Size(154, 15);
        this.lineLabelEffects.TabIndex = 10;
        this.lineLabelEffects.TabStop = false;
        this.lineLabelEffects.Text = "Effects";
        // 
        // colorPickerColor
        // 
        this.tableLayoutPanelRight.SetColumnSpan(this.colorPickerColor, 3);
        this.colorPickerColor.Location = new System.Drawing.Point(3, 143);
        this.colorPickerColor.Name = "colorPickerColor";
        this.colorPickerColor.Size = new System.Drawing.Size(154, 21);
        this.colorPickerColor.TabIndex = 12;
        this.colorPickerColor.Text = "themeColorPickerDropDown1";
        // 
        // PanelFont
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Name = "PanelFont";
        this.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelLeft.ResumeLayout(false);
        this.tableLayoutPanelLeft.PerformLayout();
        this.tableLayoutPanelRight.ResumeLayout(false);
        this.tableLayoutPanelRight.PerformLayout();
        this.tableLayoutPanelEffects.ResumeLayout(false);
        this.tableLayoutPanelEffects.PerformLayout();
        this.ResumeLayout(false);

	}
	#endregion
}
