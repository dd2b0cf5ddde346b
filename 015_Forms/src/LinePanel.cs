/// <summary>
/// A property panel for a selected shape's outline that offers three choices: no line, a solid
/// line, or an automatic line. ApplyLineFormat reads the current format from the options source
/// into the radio buttons and the solid-line controls. Each user edit raises a change that comes
/// back through ExecuteCommand as a command built from the sender. SetOptionsSource must be called
/// before either method, because both use the source it stores.
/// </summary>
internal class LinePanel : PanelBase
{
	/// <summary>
	/// Weight reported by the source on the last ApplyLineFormat; ExecuteCommand applies it when
	/// the user switches to Solid.
	/// </summary>
	private double defaultWeight;

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelLineType;

	private System.Windows.Forms.RadioButton radioButtonLineNoLine;

	private System.Windows.Forms.RadioButton radioButtonLineSolid;

	private System.Windows.Forms.RadioButton radioButtonLineAuto;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSolid;

	private System.Windows.Forms.TrackBar trackBarSolidTransparency;

	private System.Windows.Forms.Label labelSolidTransparency;

	private System.Windows.Forms.Label labelSolidColor;

	private LineLabel lineLabelSolidOptions;

	private ColorPicker2 colorPickerSolid;

	private System.Windows.Forms.Label labelSolidWeight;

	private System.Windows.Forms.NumericUpDown numericUpDownSolidWeight;

	private DashStylePickerControl dashStylePicker;

	private System.Windows.Forms.Label labelDashStyle;

	public LinePanel()
		: this((ParentHost)null)
	{
	}

	internal LinePanel(ParentHost parentHost)
		: base(parentHost)
	{
		InitializeComponent();
		colorPickerSolid.SetShowAutomatic(false);
		colorPickerSolid.SetShowNone(false);
		// Binds the weight spinner through a points-based numeric box; ApplyLineFormat and
		// ExecuteCommand read and write the weight through this box, not through the spinner.
		numericBox = CreateNumericBox(numericUpDownSolidWeight, NumericBinding.Points, 0.0, 0.0);
	}

	internal override void RefreshEnabledState()
	{
		Enabled = source.IsEnabled();
	}

	internal void SetOptionsSource(LineCommandHost.LineOptionsSource optionsSource)
	{
		source = optionsSource;
		// The Automatic choice is hidden when the source cannot produce it.
		radioButtonLineAuto.Visible = optionsSource.SupportsAutomatic();
		base.ApplyProtection();
	}

	internal override void ApplyLineFormat()
	{
		LineChoice choice = LineChoice.Unknown;
		bool enabled;
		if (source.HasSelection())
		{
			SpreadsheetGear.Shapes.ILineFormat lineFormat;
			bool isAutomatic;
			bool isDefined;
			source.GetLineFormat(out lineFormat, out defaultWeight, out isAutomatic, out isDefined);
			// If nothing is selected or the format is undefined, choice stays Unknown, and all
			// three radios are shown unchecked and disabled.
			if (isDefined)
			{
				if (isAutomatic)
				{
					choice = LineChoice.Automatic;
				}
				else if (lineFormat.Visible)
				{
					choice = LineChoice.Solid;
					SpreadsheetGear.Shapes.IColorFormat foreColor = lineFormat.ForeColor;
					LineColorFormat color = ((ColorWrapper)(object)foreColor).GetLineColor();
					bool colorDefined = foreColor.SchemeColorDefined;
					SpreadsheetGear.Shapes.LineDashStyle dashStyle = lineFormat.DashStyle;
					bool dashStyleDefined = true;
					double transparency = lineFormat.Transparency;
					bool transparencyDefined = lineFormat.TransparencyDefined;
					double weight = lineFormat.Weight;
					bool weightDefined = lineFormat.WeightDefined;
					SetValue(colorPickerSolid, color, colorDefined);
					SetValue(dashStylePicker, dashStyle, dashStyleDefined);
					SetValue(trackBarSolidTransparency, transparency, transparencyDefined);
					SetValue(numericBox, weight, weightDefined);
					// Accepts the text just set so the box's current value matches the loaded
					// weight.
					numericBox.AcceptValue();
				}
				else
				{
					choice = LineChoice.None;
				}
			}
		}
		enabled = !(choice == LineChoice.Unknown);
		PickerLayout.SetRadioState(radioButtonLineNoLine, choice == LineChoice.None, enabled);
		PickerLayout.SetRadioState(radioButtonLineSolid, choice == LineChoice.Solid, enabled);
		PickerLayout.SetRadioState(radioButtonLineAuto, choice == LineChoice.Automatic, enabled);
		// These two calls must follow the radio updates, because visibility reads the radios'
		// checked state.
		UpdateSolidPanelVisibility();
		UpdateDashStyleColor();
	}

	internal override void ExecuteCommand(object sender)
	{
		if (source.HasSelection())
		{
			SpreadsheetGear.Commands.Command command;
			LineCommandHost.LineCommandTarget target;
			source.CreateCommand(out command, out target);
			LineChoice choice = GetSelectedChoice();
			switch (choice)
			{
			case LineChoice.Automatic:
				target.SetAutomatic();
				break;
			case LineChoice.None:
				target.SetNone();
				break;
			case LineChoice.Solid:
			{
				LineFlags flags = LineFlags.None;
				LineColorFormat color = colorPickerSolid.GetSelectedColor();
				SpreadsheetGear.Shapes.LineDashStyle dashStyle = dashStylePicker.GetDashStyle();
				double transparency = trackBarSolidTransparency.Value / 100.0;
				double weight = numericBox.GetValue();
				// Switching to Solid resets transparency to 0 and weight to defaultWeight, and
				// flags both. Color and dash style are flagged only if their pickers already hold
				// a value.
				if (sender == (object)radioButtonLineSolid)
				{
					transparency = 0.0;
					weight = defaultWeight;
					flags |= LineFlags.Transparency | LineFlags.Weight;
					if (colorPickerSolid.HasValue())
					{
						flags |= LineFlags.Color;
					}
					if (dashStylePicker.HasValue())
					{
						flags |= LineFlags.DashStyle;
					}
				}
				else if (sender == (object)colorPickerSolid)
				{
					flags |= LineFlags.Color;
				}
				else if (sender == (object)dashStylePicker)
				{
					flags |= LineFlags.DashStyle;
				}
				else if (sender == (object)trackBarSolidTransparency)
				{
					flags |= LineFlags.Transparency;
				}
				else if (sender == (object)numericUpDownSolidWeight)
				{
					flags |= LineFlags.Weight;
				}
				target.SetSolid(flags, color, dashStyle, transparency, weight);
				break;
			}
			}
			// If the command does not run, ApplyProtection is called again.
			if (!base.TryExecute(command))
			{
				ApplyProtection();
			}
		}
	}

	internal override string GetPanelTitle()
	{
		return "Select line options";
	}

	private LineChoice GetSelectedChoice()
	{
		if (radioButtonLineNoLine.Checked)
		{
			return LineChoice.None;
		}
		if (radioButtonLineSolid.Checked)
		{
			return LineChoice.Solid;
		}
		if (radioButtonLineAuto.Checked)
		{
			return LineChoice.Automatic;
		}
		return LineChoice.Unknown;
	}

	private void UpdateSolidPanelVisibility()
	{
		tableLayoutPanelMain.SuspendLayout();
		// The color, dash, transparency and weight controls show only while Solid is checked.
		tableLayoutPanelSolid.Visible = GetSelectedChoice() == LineChoice.Solid;
		tableLayoutPanelMain.ResumeLayout();
	}

	private void SetValue(ColorPicker2 picker, LineColorFormat color, bool defined)
	{
		ColorPicker innerPicker = picker.GetPicker();
		// Theme colors are set before the color, so theme-based colors can show against the
		// current theme.
		innerPicker.SetThemeColors((ColorValue)(object)GetParentHost().GetThemeColors(), true);
		if (defined)
		{
			innerPicker.SetColor(color);
		}
		else
		{
			innerPicker.ClearColor();
		}
	}

	private void SetValue(DashStylePickerControl picker, SpreadsheetGear.Shapes.LineDashStyle dashStyle, bool defined)
	{
		if (defined)
		{
			picker.SetDashStyle(dashStyle);
		}
		else
		{
			picker.ClearDashStyle();
		}
	}

	private void SetValue(System.Windows.Forms.TrackBar trackBar, double value, bool defined)
	{
		if (defined)
		{
			// Transparency from 0.0 to 1.0 maps onto the 0 to 100 slider; for example, 0.35
			// becomes 35. ExecuteCommand divides by 100 to reverse this.
			trackBar.Value = (int)(value * 100.0);
		}
		else
		{
			// An undefined transparency shows as the slider's midpoint.
			trackBar.Value = 50;
		}
	}

	private void SetValue(ValueTextBox textBox, double value, bool defined)
	{
		if (defined)
		{
			textBox.SetText(value.ToString());
		}
		else
		{
			textBox.SetText("");
		}
	}

	private void UpdateDashStyleColor()
	{
		ColorValue themeColors = (ColorValue)(object)GetParentHost().GetThemeColors();
		// With no theme colors, the color is treated as empty and falls back to the window text
		// color below.
		SpreadsheetGear.Drawing.Color color = (SpreadsheetGear.Drawing.Color)((object)themeColors == null ? SpreadsheetGear.Colors.Empty : colorPickerSolid.GetColor().Resolve(themeColors, true));
		if (color.IsEmpty)
		{
			color = (SpreadsheetGear.Drawing.Color)System.Drawing.SystemColors.WindowText;
		}
		// Forces full opacity so the dash style preview stays visible whatever the line's
		// transparency.
		color = (SpreadsheetGear.Drawing.Color)System.Drawing.Color.FromArgb(255, (System.Drawing.Color)color);
		dashStylePicker.SetLineColor((System.Drawing.Color)color);
	}

	private void OnRadioCheckedChanged(object sender, System.EventArgs e)
	{
		// CheckedChanged also fires on the button being unchecked, so only the newly checked
		// button raises a change.
		if (((System.Windows.Forms.RadioButton)sender).Checked)
		{
			base.RaiseChange(sender);
		}
	}

	private void OnPickerValueChanged(object sender, System.EventArgs e)
	{
		base.RaiseChange(sender);
	}

	private void OnTrackBarValueChanged(object sender, System.EventArgs e)
	{
		base.RaiseChange(sender);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		tableLayoutPanelLineType = new System.Windows.Forms.TableLayoutPanel();
		radioButtonLineNoLine = new System.Windows.Forms.RadioButton();
		radioButtonLineSolid = new System.Windows.Forms.RadioButton();
		radioButtonLineAuto = new System.Windows.Forms.RadioButton();
		tableLayoutPanelSolid = new System.Windows.Forms.TableLayoutPanel();
		trackBarSolidTransparency = new System.Windows.Forms.TrackBar();
		labelSolidTransparency = new System.Windows.Forms.Label();
		labelSolidColor = new System.Windows.Forms.Label();
		lineLabelSolidOptions = new LineLabel();
		colorPickerSolid = new ColorPicker2();
		labelSolidWeight = new System.Windows.Forms.Label();
		numericUpDownSolidWeight = new System.Windows.Forms.NumericUpDown();
		dashStylePicker = new DashStylePickerControl();
		labelDashStyle = new System.Windows.Forms.Label();
		tableLayoutPanelMain.SuspendLayout();
		tableLayoutPanelLineType.SuspendLayout();
		tableLayoutPanelSolid.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)trackBarSolidTransparency).BeginInit();
		((System.ComponentModel.ISupportInitialize)numericUpDownSolidWeight).BeginInit();
		SuspendLayout();
		tableLayoutPanelMain.ColumnCount = 3;
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelLineType, 0, 0);
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelSolid, 2, 0);
		tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
		tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
		tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
		tableLayoutPanelMain.RowCount = 1;
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
		tableLayoutPanelMain.TabIndex = 0;
		tableLayoutPanelLineType.AutoSize = true;
		tableLayoutPanelLineType.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelLineType.ColumnCount = 1;
		tableLayoutPanelLineType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelLineType.Controls.Add(radioButtonLineNoLine, 0, 0);
		tableLayoutPanelLineType.Controls.Add(radioButtonLineSolid, 0, 1);
		tableLayoutPanelLineType.Controls.Add(radioButtonLineAuto, 0, 2);
		tableLayoutPanelLineType.Location = new System.Drawing.Point(11, 8);
		tableLayoutPanelLineType.Name = "tableLayoutPanelLineType";
		tableLayoutPanelLineType.RowCount = 3;
		tableLayoutPanelLineType.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelLineType.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelLineType.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelLineType.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
		tableLayoutPanelLineType.Size = new System.Drawing.Size(78, 69);
		tableLayoutPanelLineType.TabIndex = 0;
		radioButtonLineNoLine.AutoSize = true;
		radioButtonLineNoLine.Location = new System.Drawing.Point(3, 3);
		radioButtonLineNoLine.Name = "radioButtonLineNoLine";
		radioButtonLineNoLine.Size = new System.Drawing.Size(51, 17);
		radioButtonLineNoLine.TabIndex = 0;
		radioButtonLineNoLine.TabStop = true;
		radioButtonLineNoLine.Text = "&None";
		radioButtonLineNoLine.UseVisualStyleBackColor = true;
		radioButtonLineNoLine.CheckedChanged += OnRadioCheckedChanged;
		radioButtonLineSolid.AutoSize = true;
		radioButtonLineSolid.Location = new System.Drawing.Point(3, 26);
		radioButtonLineSolid.Name = "radioButtonLineSolid";
		radioButtonLineSolid.Size = new System.Drawing.Size(48, 17);
		radioButtonLineSolid.TabIndex = 1;
		radioButtonLineSolid.TabStop = true;
		radioButtonLineSolid.Text = "&Solid";
		radioButtonLineSolid.UseVisualStyleBackColor = true;
		radioButtonLineSolid.CheckedChanged += OnRadioCheckedChanged;
		radioButtonLineAuto.AutoSize = true;
		radioButtonLineAuto.Location = new System.Drawing.Point(3, 49);
		radioButtonLineAuto.Name = "radioButtonLineAuto";
		radioButtonLineAuto.Size = new System.Drawing.Size(72, 17);
		radioButtonLineAuto.TabIndex = 2;
		radioButtonLineAuto.TabStop = true;
		radioButtonLineAuto.Text = "A&utomatic";
		radioButtonLineAuto.UseVisualStyleBackColor = true;
		radioButtonLineAuto.CheckedChanged += OnRadioCheckedChanged;
		tableLayoutPanelSolid.AutoSize = true;
		tableLayoutPanelSolid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelSolid.ColumnCount = 4;
		tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8f));
		tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8f));
		tableLayoutPanelSolid.Controls.Add(trackBarSolidTransparency, 1, 4);
		tableLayoutPanelSolid.Controls.Add(labelSolidTransparency, 0, 4);
		tableLayoutPanelSolid.Controls.Add(labelSolidColor, 0, 2);
		tableLayoutPanelSolid.Controls.Add(lineLabelSolidOptions, 0, 0);
		tableLayoutPanelSolid.Controls.Add(colorPickerSolid, 2, 2);
		tableLayoutPanelSolid.Controls.Add(labelSolidWeight, 0, 7);
		tableLayoutPanelSolid.Controls.Add(numericUpDownSolidWeight, 2, 7);
		tableLayoutPanelSolid.Controls.Add(dashStylePicker, 2, 5);
		tableLayoutPanelSolid.Controls.Add(labelDashStyle, 0, 5);
		tableLayoutPanelSolid.Location = new System.Drawing.Point(100, 8);
		tableLayoutPanelSolid.Name = "tableLayoutPanelSolid";
		tableLayoutPanelSolid.RowCount = 8;
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelSolid.Size = new System.Drawing.Size(260, 167);
		tableLayoutPanelSolid.TabIndex = 1;
		tableLayoutPanelSolid.SetColumnSpan(trackBarSolidTransparency, 3);
		trackBarSolidTransparency.Location = new System.Drawing.Point(81, 61);
		trackBarSolidTransparency.Maximum = 100;
		trackBarSolidTransparency.Name = "trackBarSolidTransparency";
		trackBarSolidTransparency.Size = new System.Drawing.Size(176, 45);
		trackBarSolidTransparency.TabIndex = 4;
		trackBarSolidTransparency.TickFrequency = 10;
		trackBarSolidTransparency.ValueChanged += OnTrackBarValueChanged;
		labelSolidTransparency.AutoSize = true;
		labelSolidTransparency.Location = new System.Drawing.Point(3, 66);
		labelSolidTransparency.Margin = new System.Windows.Forms.Padding(3, 8, 0, 0);
		labelSolidTransparency.Name = "labelSolidTransparency";
		labelSolidTransparency.Size = new System.Drawing.Size(75, 13);
		labelSolidTransparency.TabIndex = 3;
		labelSolidTransparency.Text = "&Transparency:";
		labelSolidColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelSolidColor.AutoSize = true;
		labelSolidColor.Location = new System.Drawing.Point(3, 33);
		labelSolidColor.Name = "labelSolidColor";
		labelSolidColor.Size = new System.Drawing.Size(34, 13);
		labelSolidColor.TabIndex = 1;
		labelSolidColor.Text = "&Color:";
		tableLayoutPanelSolid.SetColumnSpan(lineLabelSolidOptions, 4);
		lineLabelSolidOptions.Dock = System.Windows.Forms.DockStyle.Top;
		lineLabelSolidOptions.Location = new System.Drawing.Point(3, 3);
		lineLabelSolidOptions.Name = "lineLabelSolidOptions";
		lineLabelSolidOptions.Size = new System.Drawing.Size(254, 15);
		lineLabelSolidOptions.TabIndex = 0;
		lineLabelSolidOptions.Text = "Line options";
		colorPickerSolid.Dock = System.Windows.Forms.DockStyle.Fill;
		colorPickerSolid.Location = new System.Drawing.Point(89, 29);
		colorPickerSolid.Name = "colorPickerSolid";
		colorPickerSolid.Size = new System.Drawing.Size(160, 21);
		colorPickerSolid.TabIndex = 2;
		colorPickerSolid.Text = "colorPickerSolid";
		((ChangeNotifier2<ColorSelection>)colorPickerSolid).AddValueChanged(new System.EventHandler(OnPickerValueChanged));
		labelSolidWeight.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelSolidWeight.AutoSize = true;
		labelSolidWeight.Location = new System.Drawing.Point(3, 147);
		labelSolidWeight.Name = "labelSolidWeight";
		labelSolidWeight.Size = new System.Drawing.Size(44, 13);
		labelSolidWeight.TabIndex = 7;
		labelSolidWeight.Text = "&Weight:";
		numericUpDownSolidWeight.DecimalPlaces = 2;
		numericUpDownSolidWeight.Increment = new decimal(new int[4] { 25, 0, 0, 131072 });
		numericUpDownSolidWeight.Location = new System.Drawing.Point(89, 144);
		numericUpDownSolidWeight.Maximum = new decimal(new int[4] { 1584, 0, 0, 0 });
		numericUpDownSolidWeight.Name = "numericUpDownSolidWeight";
		numericUpDownSolidWeight.Size = new System.Drawing.Size(72, 20);
		numericUpDownSolidWeight.TabIndex = 8;
		dashStylePicker.Location = new System.Drawing.Point(89, 112);
		dashStylePicker.Name = "dashStylePicker";
		dashStylePicker.Size = new System.Drawing.Size(135, 21);
		dashStylePicker.TabIndex = 6;
		dashStylePicker.Text = "dashStylePicker";
		((ChangeNotifier2<DashStyleSource>)dashStylePicker).AddValueChanged(new System.EventHandler(OnPickerValueChanged));
		labelDashStyle.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelDashStyle.AutoSize = true;
		labelDashStyle.Location = new System.Drawing.Point(3, 116);
		labelDashStyle.Name = "labelDashStyle";
		labelDashStyle.Size = new System.Drawing.Size(59, 13);
		labelDashStyle.TabIndex = 5;
		labelDashStyle.Text = "&Dash style:";
		AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Controls.Add(tableLayoutPanelMain);
		Name = "PanelLine";
		Size = new System.Drawing.Size(480, 480);
		tableLayoutPanelMain.ResumeLayout(false);
		tableLayoutPanelMain.PerformLayout();
		tableLayoutPanelLineType.ResumeLayout(false);
		tableLayoutPanelLineType.PerformLayout();
		tableLayoutPanelSolid.ResumeLayout(false);
		tableLayoutPanelSolid.PerformLayout();
		((System.ComponentModel.ISupportInitialize)trackBarSolidTransparency).EndInit();
		((System.ComponentModel.ISupportInitialize)numericUpDownSolidWeight).EndInit();
		ResumeLayout(false);
	}
}
