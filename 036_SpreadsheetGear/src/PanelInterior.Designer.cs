partial class PanelInterior
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        this.tableLayoutPanelFillType = new System.Windows.Forms.TableLayoutPanel();
        this.radioButtonFillNone = new System.Windows.Forms.RadioButton();
        this.radioButtonFillPattern = new System.Windows.Forms.RadioButton();
        this.radioButtonFillGradient = new System.Windows.Forms.RadioButton();
        this.tableLayoutPanelGradient = new System.Windows.Forms.TableLayoutPanel();
        this.tableLayoutPanelGradientOptions = new System.Windows.Forms.TableLayoutPanel();
        this.labelGradientType = new System.Windows.Forms.Label();
        this.comboBoxGradientType = new System.Windows.Forms.ComboBox();
        this.labelGradientDirection = new System.Windows.Forms.Label();
        this.labelGradientAngle = new System.Windows.Forms.Label();
        this.numericUpDownGradientAngle = new System.Windows.Forms.NumericUpDown();
        this.labelGradientPreset = new System.Windows.Forms.Label();
        this.ctxGradientPresetPicker = new GradientPresetPicker();
        this.ctxGradientDirectionPicker = new GradientDirectionPicker();
        this.tableLayoutPanelGradientStops = new System.Windows.Forms.TableLayoutPanel();
        this.labelGradientStopColor = new System.Windows.Forms.Label();
        this.colorPickerGradientStop = new ColorMenu();
        this.labelGradientStopPosition = new System.Windows.Forms.Label();
        this.numericUpDownGradientStopPosition = new System.Windows.Forms.NumericUpDown();
        this.lineLabelGradientStops = new LineLabel();
        this.tableLayoutPanelGradientStopButtons = new System.Windows.Forms.TableLayoutPanel();
        this.comboBoxGradientStops = new System.Windows.Forms.ComboBox();
        this.buttonGradientStopAdd = new System.Windows.Forms.Button();
        this.buttonGradientStopDelete = new System.Windows.Forms.Button();
        this.lineLabelGradientOptions = new LineLabel();
        this.tableLayoutPanelPattern = new System.Windows.Forms.TableLayoutPanel();
        this.patternPicker = new FillColorSetter();
        this.colorPickerPatternColor = new ColorMenu();
        this.labelColor = new System.Windows.Forms.Label();
        this.lineLabelPatternOptions = new LineLabel();
        this.colorPicker = new ColorMenu();
        this.labelPatternColor = new System.Windows.Forms.Label();
        this.labelPattern = new System.Windows.Forms.Label();
        this.tableLayoutPanelMain.SuspendLayout();
        this.tableLayoutPanelFillType.SuspendLayout();
        this.tableLayoutPanelGradient.SuspendLayout();
        this.tableLayoutPanelGradientOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGradientAngle)).BeginInit();
        this.tableLayoutPanelGradientStops.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGradientStopPosition)).BeginInit();
        this.tableLayoutPanelGradientStopButtons.SuspendLayout();
        this.tableLayoutPanelPattern.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        this.tableLayoutPanelMain.ColumnCount = 3;
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelFillType, 0, 0);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelGradient, 2, 0);
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelPattern, 1, 0);
        this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        this.tableLayoutPanelMain.RowCount = 1;
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.Size = new System.Drawing.Size(680, 480);
        this.tableLayoutPanelMain.TabIndex = 0;
        // 
        // tableLayoutPanelFillType
        // 
        this.tableLayoutPanelFillType.AutoSize = true;
        this.tableLayoutPanelFillType.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelFillType.ColumnCount = 1;
        this.tableLayoutPanelFillType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelFillType.Controls.Add(this.radioButtonFillNone, 0, 0);
        this.tableLayoutPanelFillType.Controls.Add(this.radioButtonFillPattern, 0, 1);
        this.tableLayoutPanelFillType.Controls.Add(this.radioButtonFillGradient, 0, 2);
        this.tableLayoutPanelFillType.Location = new System.Drawing.Point(11, 8);
        this.tableLayoutPanelFillType.Name = "tableLayoutPanelFillType";
        this.tableLayoutPanelFillType.RowCount = 3;
        this.tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelFillType.Size = new System.Drawing.Size(71, 69);
        this.tableLayoutPanelFillType.TabIndex = 0;
        // 
        // radioButtonFillNone
        // 
        this.radioButtonFillNone.AutoSize = true;
        this.radioButtonFillNone.Location = new System.Drawing.Point(3, 3);
        this.radioButtonFillNone.Name = "radioButtonFillNone";
        this.radioButtonFillNone.Size = new System.Drawing.Size(51, 17);
        this.radioButtonFillNone.TabIndex = 0;
        this.radioButtonFillNone.TabStop = true;
        this.radioButtonFillNone.Text = "&None";
        this.radioButtonFillNone.UseVisualStyleBackColor = true;
        this.radioButtonFillNone.CheckedChanged += new System.EventHandler(this.radioButtonFill_CheckedChanged);
        // 
        // radioButtonFillPattern
        // 
        this.radioButtonFillPattern.AutoSize = true;
        this.radioButtonFillPattern.Location = new System.Drawing.Point(3, 26);
        this.radioButtonFillPattern.Name = "radioButtonFillPattern";
        this.radioButtonFillPattern.Size = new System.Drawing.Size(59, 17);
        this.radioButtonFillPattern.TabIndex = 1;
        this.radioButtonFillPattern.TabStop = true;
        this.radioButtonFillPattern.Text = "&Pattern";
        this.radioButtonFillPattern.UseVisualStyleBackColor = true;
        this.radioButtonFillPattern.CheckedChanged += new System.EventHandler(this.radioButtonFill_CheckedChanged);
        // 
        // radioButtonFillGradient
        // 
        this.radioButtonFillGradient.AutoSize = true;
        this.radioButtonFillGradient.Location = new System.Drawing.Point(3, 49);
        this.radioButtonFillGradient.Name = "radioButtonFillGradient";
        this.radioButtonFillGradient.Size = new System.Drawing.Size(65, 17);
        this.radioButtonFillGradient.TabIndex = 2;
        this.radioButtonFillGradient.TabStop = true;
        this.radioButtonFillGradient.Text = "&Gradient";
        this.radioButtonFillGradient.UseVisualStyleBackColor = true;
        this.radioButtonFillGradient.CheckedChanged += new System.EventHandler(this.radioButtonFill_CheckedChanged);
        // 
        // tableLayoutPanelGradient
        // 
        this.tableLayoutPanelGradient.AutoSize = true;
        this.tableLayoutPanelGradient.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelGradient.ColumnCount = 1;
        this.tableLayoutPanelGradient.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradient.Controls.Add(this.tableLayoutPanelGradientOptions, 0, 1);
        this.tableLayoutPanelGradient.Controls.Add(this.tableLayoutPanelGradientStops, 0, 7);
        this.tableLayoutPanelGradient.Controls.Add(this.lineLabelGradientStops, 0, 3);
        this.tableLayoutPanelGradient.Controls.Add(this.tableLayoutPanelGradientStopButtons, 0, 5);
        this.tableLayoutPanelGradient.Controls.Add(this.lineLabelGradientOptions, 0, 0);
        this.tableLayoutPanelGradient.Location = new System.Drawing.Point(354, 8);
        this.tableLayoutPanelGradient.Name = "tableLayoutPanelGradient";
        this.tableLayoutPanelGradient.RowCount = 8;
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelGradient.Size = new System.Drawing.Size(266, 262);
        this.tableLayoutPanelGradient.TabIndex = 2;
        // 
        // tableLayoutPanelGradientOptions
        // 
        this.tableLayoutPanelGradientOptions.AutoSize = true;
        this.tableLayoutPanelGradientOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelGradientOptions.ColumnCount = 2;
        this.tableLayoutPanelGradientOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradientOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradientOptions.Controls.Add(this.labelGradientType, 0, 1);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.comboBoxGradientType, 1, 1);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.labelGradientDirection, 0, 2);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.labelGradientAngle, 0, 3);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.numericUpDownGradientAngle, 1, 3);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.labelGradientPreset, 0, 0);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.ctxGradientPresetPicker, 1, 0);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.ctxGradientDirectionPicker, 1, 2);
        this.tableLayoutPanelGradientOptions.Location = new System.Drawing.Point(3, 24);
        this.tableLayoutPanelGradientOptions.Name = "tableLayoutPanelGradientOptions";
        this.tableLayoutPanelGradientOptions.RowCount = 4;
        this.tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradientOptions.Size = new System.Drawing.Size(150, 107);
        this.tableLayoutPanelGradientOptions.TabIndex = 1;
        // 
        // labelGradientType
        // 
        this.labelGradientType.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelGradientType.AutoSize = true;
        this.labelGradientType.Location = new System.Drawing.Point(3, 34);
        this.labelGradientType.Name = "labelGradientType";
        this.labelGradientType.Size = new System.Drawing.Size(34, 13);
        this.labelGradientType.TabIndex = 2;
        this.labelGradientType.Text = "T&ype:";
        // 
        // comboBoxGradientType
        // 
        this.comboBoxGradientType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxGradientType.FormattingEnabled = true;
        this.comboBoxGradientType.Location = new System.Drawing.Point(61, 30);
        this.comboBoxGradientType.Name = "comboBoxGradientType";
        this.comboBoxGradientType.Size = new System.Drawing.Size(86, 21);
        this.comboBoxGradientType.TabIndex = 3;
        this.comboBoxGradientType.SelectedIndexChanged += new System.EventHandler(this.comboBoxListType_SelectedIndexChanged);
        // 
        // labelGradientDirection
        // 
        this.labelGradientDirection.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelGradientDirection.AutoSize = true;
        this.labelGradientDirection.Location = new System.Drawing.Point(3, 61);
        this.labelGradientDirection.Name = "labelGradientDirection";
        this.labelGradientDirection.Size = new System.Drawing.Size(52, 13);
        this.labelGradientDirection.TabIndex = 4;
        this.labelGradientDirection.Text = "&Direction:";
        // 
        // labelGradientAngle
        // 
        this.labelGradientAngle.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelGradientAngle.AutoSize = true;
        this.labelGradientAngle.Location = new System.Drawing.Point(3, 87);
        this.labelGradientAngle.Name = "labelGradientAngle";
        this.labelGradientAngle.Size = new System.Drawing.Size(37, 13);
        this.labelGradientAngle.TabIndex = 6;
        this.labelGradientAngle.Text = "Angl&e:";
        // 
        // numericUpDownGradientAngle
        // 
        this.numericUpDownGradientAngle.Increment = new decimal(new int[] {
        10,
        0,
        0,
        0});
        this.numericUpDownGradientAngle.Location = new System.Drawing.Point(61, 84);
        this.numericUpDownGradientAngle.Maximum = new decimal(new int[] {
        360,
        0,
        0,
        0});
        this.numericUpDownGradientAngle.Name = "numericUpDownGradientAngle";
        this.numericUpDownGradientAngle.Size = new System.Drawing.Size(52, 20);
        this.numericUpDownGradientAngle.TabIndex = 7;
        // 
        // labelGradientPreset
        // 
        this.labelGradientPreset.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelGradientPreset.AutoSize = true;
        this.labelGradientPreset.Location = new System.Drawing.Point(3, 7);
        this.labelGradientPreset.Name = "labelGradientPreset";
        this.labelGradientPreset.Size = new System.Drawing.Size(33, 13);
        this.labelGradientPreset.TabIndex = 0;
        this.labelGradientPreset.Text = "Style:";
        // 
        // ctxGradientPresetPicker
        // 
        this.ctxGradientPresetPicker.Location = new System.Drawing.Point(61, 3);
        this.ctxGradientPresetPicker.Name = "gradientPresetPicker";
        this.ctxGradientPresetPicker.Size = new System.Drawing.Size(86, 21);
        this.ctxGradientPresetPicker.TabIndex = 1;
        this.ctxGradientPresetPicker.Text = "gradientPresetPickerDropDown1";
        this.ctxGradientPresetPicker.SelectedPresetChanged += new System.EventHandler(this.ctxPresetGradientPicker_SelectedPresetChanged);
        // 
        // ctxGradientDirectionPicker
        // 
        this.ctxGradientDirectionPicker.Location = new System.Drawing.Point(61, 57);
        this.ctxGradientDirectionPicker.Name = "gradientDirectionPicker";
        this.ctxGradientDirectionPicker.Size = new System.Drawing.Size(86, 21);
        this.ctxGradientDirectionPicker.TabIndex = 5;
        this.ctxGradientDirectionPicker.Text = "gradientDirectionPickerDropDown1";
        this.ctxGradientDirectionPicker.SelectedDirectionChanged += new System.EventHandler(this.ctxPresetGradientPicker_SelectedPresetChanged);
        // 
        // tableLayoutPanelGradientStops
        // 
        this.tableLayoutPanelGradientStops.AutoSize = true;
        this.tableLayoutPanelGradientStops.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelGradientStops.ColumnCount = 4;
        this.tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        this.tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        this.tableLayoutPanelGradientStops.Controls.Add(this.labelGradientStopColor, 0, 1);
        this.tableLayoutPanelGradientStops.Controls.Add(this.colorPickerGradientStop, 2, 1);
        this.tableLayoutPanelGradientStops.Controls.Add(this.labelGradientStopPosition, 0, 0);
        this.tableLayoutPanelGradientStops.Controls.Add(this.numericUpDownGradientStopPosition, 2, 0);
        this.tableLayoutPanelGradientStops.Location = new System.Drawing.Point(3, 206);
        this.tableLayoutPanelGradientStops.Name = "tableLayoutPanelGradientStops";
        this.tableLayoutPanelGradientStops.RowCount = 2;
        this.tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelGradientStops.Size = new System.Drawing.Size(255, 53);
        this.tableLayoutPanelGradientStops.TabIndex = 4;
        // 
        // labelGradientStopColor
        // 
        this.labelGradientStopColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelGradientStopColor.AutoSize = true;
        this.labelGradientStopColor.Location = new System.Drawing.Point(3, 33);
        this.labelGradientStopColor.Name = "labelGradientStopColor";
        this.labelGradientStopColor.Size = new System.Drawing.Size(34, 13);
        this.labelGradientStopColor.TabIndex = 2;
        this.labelGradientStopColor.Text = "&Color:";
        // 
        // colorPickerGradientStop
        // 
        this.colorPickerGradientStop.Dock = System.Windows.Forms.DockStyle.Fill;
        this.colorPickerGradientStop.Location = new System.Drawing.Point(64, 29);
        this.colorPickerGradientStop.Name = "colorPickerGradientStop";
        this.colorPickerGradientStop.Size = new System.Drawing.Size(180, 21);
        this.colorPickerGradientStop.TabIndex = 3;
        this.colorPickerGradientStop.Text = "colorPickerDropDown1";
        this.colorPickerGradientStop.SelectedColorChanged += new System.EventHandler(this.ctxColorPicker_SelectedColorChanged);
        // 
        // labelGradientStopPosition
        // 
        this.labelGradientStopPosition.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelGradientStopPosition.AutoSize = true;
        this.labelGradientStopPosition.Location = new System.Drawing.Point(3, 6);
        this.labelGradientStopPosition.Name = "labelGradientStopPosition";
        this.labelGradientStopPosition.Size = new System.Drawing.Size(47, 13);
        this.labelGradientStopPosition.TabIndex = 0;
        this.labelGradientStopPosition.Text = "P&osition:";
        // 
        // numericUpDownGradientStopPosition
        // 
        this.numericUpDownGradientStopPosition.Location = new System.Drawing.Point(64, 3);
        this.numericUpDownGradientStopPosition.Name = "numericUpDownGradientStopPosition";
        this.numericUpDownGradientStopPosition.Size = new System.Drawing.Size(52, 20);
        this.numericUpDownGradientStopPosition.TabIndex = 1;
        // 
        // lineLabelGradientStops
        // 
        this.lineLabelGradientStops.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelGradientStops.Location = new System.Drawing.Point(3, 142);
        this.lineLabelGradientStops.Name = "lineLabelGradientStops";
        this.lineLabelGradientStops.Size = new System.Drawing.Size(260, 15);
        this.lineLabelGradientStops.TabIndex = 2;
        this.lineLabelGradientStops.Text = "Gradient stops";
        // 
        // tableLayoutPanelGradientStopButtons
        // 
        this.tableLayoutPanelGradientStopButtons.AutoSize = true;
        this.tableLayoutPanelGradientStopButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelGradientStopButtons.ColumnCount = 4;
        this.tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGradientStopButtons.Controls.Add(this.comboBoxGradientStops, 0, 0);
        this.tableLayoutPanelGradientStopButtons.Controls.Add(this.buttonGradientStopAdd, 2, 0);
        this.tableLayoutPanelGradientStopButtons.Controls.Add(this.buttonGradientStopDelete, 3, 0);
        this.tableLayoutPanelGradientStopButtons.Location = new System.Drawing.Point(3, 168);
        this.tableLayoutPanelGradientStopButtons.Name = "tableLayoutPanelGradientStopButtons";
        this.tableLayoutPanelGradientStopButtons.RowCount = 1;
        this.tableLayoutPanelGradientStopButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGradientStopButtons.Size = new System.Drawing.Size(248, 27);
        this.tableLayoutPanelGradientStopButtons.TabIndex = 3;
        // 
        // comboBoxGradientStops
        // 
        this.comboBoxGradientStops.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxGradientStops.FormattingEnabled = true;
        this.comboBoxGradientStops.Location = new System.Drawing.Point(3, 3);
        this.comboBoxGradientStops.Name = "comboBoxGradientStops";
        this.comboBoxGradientStops.Size = new System.Drawing.Size(75, 21);
        this.comboBoxGradientStops.TabIndex = 0;
        this.comboBoxGradientStops.SelectedIndexChanged += new System.EventHandler(this.comboBoxListType_SelectedIndexChanged);
        // 
        // buttonGradientStopAdd
        // 
        this.buttonGradientStopAdd.Location = new System.Drawing.Point(89, 3);
        this.buttonGradientStopAdd.Name = "buttonGradientStopAdd";
        this.buttonGradientStopAdd.Size = new System.Drawing.Size(75, 21);
        this.buttonGradientStopAdd.TabIndex = 1;
        this.buttonGradientStopAdd.Text = "&Add";
        this.buttonGradientStopAdd.UseVisualStyleBackColor = true;
        this.buttonGradientStopAdd.Click += new System.EventHandler(this.buttonListProperty_Click);
        // 
        // buttonGradientStopDelete
        // 
        this.buttonGradientStopDelete.Location = new System.Drawing.Point(170, 3);
        this.buttonGradientStopDelete.Name = "buttonGradientStopDelete";
        this.buttonGradientStopDelete.Size = new System.Drawing.Size(75, 21);
        this.buttonGradientStopDelete.TabIndex = 2;
        this.buttonGradientStopDelete.Text = "De&lete";
        this.buttonGradientStopDelete.UseVisualStyleBackColor = true;
        this.buttonGradientStopDelete.Click += new System.EventHandler(this.buttonListProperty_Click);
        // 
        // lineLabelGradientOptions
        // 
        this.lineLabelGradientOptions.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelGradientOptions.Location = new System.Drawing.Point(3, 3);
        this.lineLabelGradientOptions.Name = "lineLabelGradientOptions";
        this.lineLabelGradientOptions.Size = new System.Drawing.Size(260, 15);
        this.lineLabelGradientOptions.TabIndex = 0;
        this.lineLabelGradientOptions.Text = "Fill options";
        // 
        // tableLayoutPanelPattern
        // 
        this.tableLayoutPanelPattern.AutoSize = true;
        this.tableLayoutPanelPattern.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelPattern.ColumnCount = 4;
        this.tableLayoutPanelPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        this.tableLayoutPanelPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        this.tableLayoutPanelPattern.Controls.Add(this.patternPicker, 2, 6);
        this.tableLayoutPanelPattern.Controls.Add(this.colorPickerPatternColor, 2, 4);
        this.tableLayoutPanelPattern.Controls.Add(this.labelColor, 0, 2);
        this.tableLayoutPanelPattern.Controls.Add(this.lineLabelPatternOptions, 0, 0);
        this.tableLayoutPanelPattern.Controls.Add(this.colorPicker, 2, 2);
        this.tableLayoutPanelPattern.Controls.Add(this.labelPatternColor, 0, 4);
        this.tableLayoutPanelPattern.Controls.Add(this.labelPattern, 0, 6);
        this.tableLayoutPanelPattern.Location = new System.Drawing.Point(88, 8);
        this.tableLayoutPanelPattern.Name = "tableLayoutPanelPattern";
        this.tableLayoutPanelPattern.RowCount = 7;
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelPattern.Size = new System.Drawing.Size(260, 117);
        this.tableLayoutPanelPattern.TabIndex = 1;
        // 
        // patternPicker
        // 
        this.patternPicker.Dock = System.Windows.Forms.DockStyle.Fill;
        this.patternPicker.Location = new System.Drawing.Point(87, 93);
        this.patternPicker.Name = "patternPicker";
        this.patternPicker.Size = new System.Drawing.Size(162, 21);
        this.patternPicker.TabIndex = 6;
        this.patternPicker.Text = "themeColorPickerDropDown2";
        // 
        // colorPickerPatternColor
        // 
        this.colorPickerPatternColor.Dock = System.Windows.Forms.DockStyle.Fill;
        this.colorPickerPatternColor.Location = new System.Drawing.Point(87, 61);
        this.colorPickerPatternColor.Name = "colorPickerPatternColor";
        this.colorPickerPatternColor.Size = new System.Drawing.Size(162, 21);
        this.colorPickerPatternColor.TabIndex = 4;
        this.colorPickerPatternColor.Text = "colorPickerPatternColor";
        // 
        // labelColor
        // 
        this.labelColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelColor.AutoSize = true;
        this.labelColor.Location = new System.Drawing.Point(3, 33);
        this.labelColor.Name = "labelColor";
        this.labelColor.Size = new System.Drawing.Size(34, 13);
        this.labelColor.TabIndex = 1;
        this.labelColor.Text = "&Color:";
        // 
        // lineLabelPatternOptions
        // 
        this.tableLayoutPanelPattern.SetColumnSpan(this.lineLabelPatternOptions, 4);
        this.lineLabelPatternOptions.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelPatternOptions.Location = new System.Drawing.Point(3, 3);
        this.lineLabelPatternOptions.Name = "lineLabelPatternOptions";
        this.lineLabelPatternOptions.Size = new System.Drawing.Size(254, 15);
        this.lineLabelPatternOptions.TabIndex = 0;
        this.lineLabelPatternOptions.Text = "Fill options";
        // 
        // colorPicker
        // 
        this.colorPicker.Dock = System.Windows.Forms.DockStyle.Fill;
        this.colorPicker.Location = new System.Drawing.Point(87, 29);
        this.colorPicker.Name = "colorPickerColor";
        this.colorPicker.Size = new System.Drawing.Size(162, 21);
        this.colorPicker.TabIndex = 2;
        this.colorPicker.Text = "colorPickerSolid";
        // 
        // labelPatternColor
        // 
        this.labelPatternColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelPatternColor.AutoSize = true;
        this.labelPatternColor.Location = new System.Drawing.Point(3, 65);
        this.labelPatternColor.Name = "labelPatternColor";
        this.labelPatternColor.Size = new System.Drawing.Size(70, 13);
        this.labelPatternColor.TabIndex = 3;
        this.labelPatternColor.Text = "&Pattern color:";
        // 
        // labelPattern
        // 
        this.labelPattern.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.labelPattern.AutoSize = true;
        this.labelPattern.Location = new System.Drawing.Point(3, 97);
        this.labelPattern.Name = "labelPattern";
        this.labelPattern.Size = new System.Drawing.Size(44, 13);
        this.labelPattern.TabIndex = 5;
        this.labelPattern.Text = "&Pattern:";
        // 
        // PanelInterior
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Name = "PanelInterior";
        this.Size = new System.Drawing.Size(680, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.tableLayoutPanelFillType.ResumeLayout(false);
        this.tableLayoutPanelFillType.PerformLayout();
        this.tableLayoutPanelGradient.ResumeLayout(false);
        this.tableLayoutPanelGradient.PerformLayout();
        this.tableLayoutPanelGradientOptions.ResumeLayout(false);
        this.tableLayoutPanelGradientOptions.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGradientAngle)).EndInit();
        this.tableLayoutPanelGradientStops.ResumeLayout(false);
        this.tableLayoutPanelGradientStops.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGradientStopPosition)).EndInit();
        this.tableLayoutPanelGradientStopButtons.ResumeLayout(false);
        this.tableLayoutPanelPattern.ResumeLayout(false);
        this.tableLayoutPanelPattern.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFillType;
    private System.Windows.Forms.RadioButton radioButtonFillNone;
    private System.Windows.Forms.RadioButton radioButtonFillPattern;
    private System.Windows.Forms.RadioButton radioButtonFillGradient;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradient;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientOptions;
    private System.Windows.Forms.Label labelGradientType;
    private System.Windows.Forms.ComboBox comboBoxGradientType;
    private System.Windows.Forms.Label labelGradientDirection;
    private System.Windows.Forms.Label labelGradientAngle;
    private System.Windows.Forms.NumericUpDown numericUpDownGradientAngle;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStops;
    private System.Windows.Forms.ComboBox comboBoxGradientStops;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStopButtons;
    private System.Windows.Forms.Button buttonGradientStopAdd;
    private System.Windows.Forms.Button buttonGradientStopDelete;
    private System.Windows.Forms.Label labelGradientStopColor;
    private ColorMenu colorPickerGradientStop;
    private System.Windows.Forms.Label labelGradientStopPosition;
    private System.Windows.Forms.NumericUpDown numericUpDownGradientStopPosition;
    private LineLabel lineLabelGradientStops;
    private LineLabel lineLabelGradientOptions;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPattern;
    private System.Windows.Forms.Label labelColor;
    private LineLabel lineLabelPatternOptions;
    private ColorMenu colorPicker;
    private System.Windows.Forms.Label labelGradientPreset;
    private GradientPresetPicker ctxGradientPresetPicker;
    private GradientDirectionPicker ctxGradientDirectionPicker;
    private FillColorSetter patternPicker;
    private ColorMenu colorPickerPatternColor;
    private System.Windows.Forms.Label labelPatternColor;
    private System.Windows.Forms.Label labelPattern;
}
