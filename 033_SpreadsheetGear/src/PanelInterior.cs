/*
 * Builds a Windows Forms panel that shows and edits a cell interior's fill as none, pattern or
 * gradient. BindDocument stores the selection and hands it to the FillController, which owns the
 * solid color, pattern color and pattern pickers, then calls Reinitialize. RefreshInterior reads
 * the bound interior, chooses the fill kind, and for gradients loads the stops into the shared
 * gradient_stops list and fills in every gradient control. Event handlers pass the sending control
 * to base.ApplyChange, and ApplyInteriorChange chooses an interior command from the checked fill
 * radio button and that sender. selected_gradient_stop_index carries a stop index from an edit
 * into the next refresh, which consumes it.
 */
using System;
using System.Collections.Generic;

class PanelInterior : ConditionPanelBase
{
	/// <summary>
	/// The selection being edited; RefreshEnabledState, RefreshInterior and ApplyInteriorChange
	/// dereference it, so BindDocument must run before any of them.
	/// </summary>
	InteriorOptions2.DocumentSelection apply_object;
	FillController apply_interior;
	/// <summary>
	/// Wrappers returned by HookupDigitizedNumericUpDown; refreshes push text through SetText, and
	/// GradientAngle and GradientStopPosition read their Value.
	/// </summary>
	CommitOnEnterBinding digitized_numeric_up_down_gradient_angle;
	CommitOnEnterBinding digitized_numeric_up_down_gradient_stop_position;
	/// <summary>
	/// A reused buffer that RefreshInterior fills from the document or clears; its Count decides
	/// whether choosing Gradient reapplies stops or clears the gradient.
	/// </summary>
	List<GradientStop> gradient_stops = null;
	/// <summary>
	/// -1 means no pending selection; otherwise it is the stop to select on the next gradient
	/// refresh, set by Add, Delete and successful ChangeStop edits.
	/// </summary>
	int selected_gradient_stop_index;

	public PanelInterior() : this(null)
	{
	}

	internal PanelInterior(PanelContext panel_context) : base(panel_context)
	{
		this.InitializeComponent();
		this.apply_interior = new FillController(this.ServiceProvider, this, this.colorPickerColor.ApplyObject, this.colorPickerPatternColor.ApplyObject, this.patternPicker.ApplyObject, false);
		ContextMenuHelper.InitializeListControlWithCells(this.comboBoxGradientType, ContextMenuHelper.GetListCells(ContextMenuHelper.GradientTypeListCells));
		// Both flags are false, so stop colors need be neither fully transparent nor fully opaque.
		this.colorPickerGradientStop.RequireFullyTransparent = false;
		this.colorPickerGradientStop.RequireFullyOpaque = false;

		// The angle box takes 0 to 360; the stop position box takes 0 to 100, a percentage that
		// GradientStopPosition turns into a fraction.
		this.digitized_numeric_up_down_gradient_angle = this.HookupDigitizedNumericUpDown(this.numericUpDownGradientAngle, ExportFormat.Xml, 0.0, 360.0);
		this.digitized_numeric_up_down_gradient_stop_position = this.HookupDigitizedNumericUpDown(this.numericUpDownGradientStopPosition, ExportFormat.Xml, 0.0, 100.0);

		this.selected_gradient_stop_index = -1;
		this.gradient_stops = new List<GradientStop>();
	}

	internal override void RefreshEnabledState()
	{
		this.Enabled = this.apply_object.CanApplyControlEdits;
	}

	internal void BindDocument(InteriorOptions2.DocumentSelection apply_object)
	{
		this.apply_object = apply_object;
		// The controller receives the selection before Reinitialize, so it refers to the new
		// selection by the time Reinitialize runs.
		this.apply_interior.SetApplyObject(apply_object);
		base.Reinitialize();
	}

	internal override void RefreshInterior()
	{
		// Stays Indeterminate when no interior is defined, which makes all three radio buttons
		// indeterminate below.
		FillKind2 fill_type = FillKind2.Indeterminate;
		if (this.apply_object.ApplyObjectIsDefined)
		{
			SpreadsheetGear.IInterior interior = this.apply_object.ApplyObject;
			SpreadsheetGear.Pattern pattern = interior.Pattern;
			bool pattern_defined = interior.PatternDefined;
			switch (pattern)
			{
				case SpreadsheetGear.Pattern.None:
					// Pattern.None counts as no fill only when the pattern is defined; otherwise
					// it shows as Pattern.
					fill_type = pattern_defined ? FillKind2.None : FillKind2.Pattern;
					break;
				case SpreadsheetGear.Pattern.LinearGradient:
				case SpreadsheetGear.Pattern.RectangularGradient:
					fill_type = FillKind2.Gradient;
					{
						GradientData gradient_data = (interior as IGradientSource).GetGradientData();
						bool is_linear_gradient = (pattern == SpreadsheetGear.Pattern.LinearGradient);
						bool gradient_stops_defined = interior.GradientDefined;
						int gradient_stop_count = 0;
						// Placeholders used only when stops are defined and overwritten there;
						// with undefined stops the controls are reset instead.
						SpreadsheetGear.Shapes.PresetGradientType preset_gradient = SpreadsheetGear.Shapes.PresetGradientType.Brass;
						GradientShape gradient_type = GradientShape.Linear;
						GradientDirection gradient_direction = GradientDirection.FromCenter;
						ToggleMode direction_mode = ToggleMode.Angle;
						double angle = 0.0;
						int stop_index = 0;
						double stop_position = 0.0;
						ColorItem stop_color = null;
						if (gradient_stops_defined)
						{
							gradient_data.GetGradientStops(this.gradient_stops);
							gradient_stop_count = this.gradient_stops.Count;
							List<string> list = new List<string>(gradient_stop_count);
							for (int i = 0; i < gradient_stop_count; ++i)
								list.Add("Stop " + (i + 1));
							ContextMenuHelper.InitializeListControl(this.comboBoxGradientStops, list);
							preset_gradient = PresetGradients.GetPresetGradientType(this.gradient_stops);
							gradient_type = is_linear_gradient ? GradientShape.Linear : GradientShape.Rectangular;
							gradient_direction = gradient_data.Direction;
							direction_mode = is_linear_gradient ? ToggleMode.Angle : ToggleMode.Direction;
							angle = is_linear_gradient ? gradient_data.Angle : 0.0;
							// A pending index wins over the combo's current selection, then is
							// clamped into range; a pending 5 with four stops becomes 3, and -1
							// becomes 0.
							stop_index = this.selected_gradient_stop_index != -1 ? this.selected_gradient_stop_index : this.SelectedGradientStopIndex;
							if (stop_index < 0)
								stop_index = 0;
							else if (stop_index >= gradient_stop_count)
								stop_index = gradient_stop_count - 1;
							stop_color = gradient_data.GetStopColor(stop_index);
							stop_position = gradient_data.GetStopPosition(stop_index);
						}
						else
						{
							this.gradient_stops.Clear();
						}
						this.gradient_preset_picker.SetFillFormat(this.FillFormat);
						this.labelGradientPreset.Enabled = this.gradient_preset_picker.Enabled = true;
						if (gradient_stops_defined)
							this.gradient_preset_picker.Gradient = preset_gradient;
						else
							this.gradient_preset_picker.Reset();
						this.labelGradientType.Enabled = this.comboBoxGradientType.Enabled = true;
						if (gradient_stops_defined)
							this.comboBoxGradientType.Text = ContextMenuHelper.GetListControlStringFromGradientType(gradient_type);
						else
							this.comboBoxGradientType.SelectedIndex = -1;
						this.gradient_direction_picker.Setup(this.FillFormat, direction_mode, gradient_type, this.gradient_stops);
						this.labelGradientDirection.Enabled = this.gradient_direction_picker.Enabled = gradient_stops_defined;
						if (gradient_stops_defined)
						{
							switch (direction_mode)
							{
								case ToggleMode.Angle:
									this.gradient_direction_picker.Angle = angle;
									break;
								case ToggleMode.Direction:
									this.gradient_direction_picker.Direction = gradient_direction;
									break;
							}
						}
						else
							this.gradient_direction_picker.Reset();
						// The angle box is enabled only for linear gradients; rectangular ones use
						// the direction picker.
						this.labelGradientAngle.Enabled = this.numericUpDownGradientAngle.Enabled = gradient_stops_defined && is_linear_gradient;
						this.digitized_numeric_up_down_gradient_angle.SetText(gradient_stops_defined ? angle.ToString() : "");
						this.comboBoxGradientStops.Enabled = gradient_stops_defined;
						this.comboBoxGradientStops.SelectedIndex = gradient_stops_defined ? stop_index : -1;
						// Add is allowed below 10 stops and Delete only above 2, so these buttons
						// keep the count between 2 and 10.
						this.buttonGradientStopAdd.Enabled = gradient_stops_defined && gradient_stop_count < 10;
						this.buttonGradientStopDelete.Enabled = gradient_stops_defined && gradient_stop_count > 2;
						this.labelGradientStopPosition.Enabled = this.numericUpDownGradientStopPosition.Enabled = gradient_stops_defined;
						// Positions are fractions shown as percentages: 0.25 is displayed as "25".
						this.digitized_numeric_up_down_gradient_stop_position.SetText(gradient_stops_defined ? (stop_position * 100.0).ToString() : "");
						this.labelGradientStopColor.Enabled = this.colorPickerGradientStop.Enabled = gradient_stops_defined;
						this.colorPickerGradientStop.SetPresetThemeColorsFromTheme(this.FillFormat, false);
						if (gradient_stops_defined)
							this.colorPickerGradientStop.SetColor(stop_color);
						else
							this.colorPickerGradientStop.Reset();
						this.digitized_numeric_up_down_gradient_angle.OnValueChanged();
						this.digitized_numeric_up_down_gradient_stop_position.OnValueChanged();
						// Consumes the pending stop index so later refreshes follow the combo
						// again.
						this.selected_gradient_stop_index = -1;
					}
					break;

				default:
					// Any other pattern, solid fills included, is shown under Pattern.
					fill_type = FillKind2.Pattern;
					break;
			}
		}
		bool determinate = fill_type != FillKind2.Indeterminate;
		ContextMenuHelper.SetRadioButtonState(this.radioButtonFillNone, fill_type == FillKind2.None, determinate);
		ContextMenuHelper.SetRadioButtonState(this.radioButtonFillPattern, fill_type == FillKind2.Pattern, determinate);
		ContextMenuHelper.SetRadioButtonState(this.radioButtonFillGradient, fill_type == FillKind2.Gradient, determinate);
		// Shows the pattern or gradient section that matches the radio state just set.
		this.UpdatePatternOrGradient();
	}

	internal override void ApplyInteriorChange(object sender)
	{
		if (this.apply_object.ApplyObjectIsDefined)
		{
			SpreadsheetGear.Commands.Command command;
			InteriorOptions2.InteriorCommand apply_interior_command;
			// command is checked afterwards by ApplyObjectWasModified; apply_interior_command
			// receives the edit.
			this.apply_object.GetSpreadsheetGearCommandAndApplyInteriorCommand(out command, out apply_interior_command);
			// Branches on the checked radio button, not on the sender; the sender only picks the
			// gradient operation.
			switch (this.FillType)
			{
				case FillKind2.None:
					apply_interior_command.ApplyNone();
					break;
				case FillKind2.Pattern:
					apply_interior_command.ApplyPattern();
					break;
				case FillKind2.Gradient:
					// Choosing Gradient reapplies the stops from the last refresh with the current
					// type, direction and angle, or clears the gradient when no stops were loaded.
					if (sender == this.radioButtonFillGradient)
					{
						if (this.gradient_stops.Count > 0)
							apply_interior_command.ApplyGradientShadingType(InteriorActionKind.SetGradient, InteriorOptions.None, this.GradientType, this.SelectedGradientDirection, this.GradientAngle, this.gradient_stops);
						else
							apply_interior_command.ApplyClearGradient(InteriorActionKind.ClearGradient);
					}
					else if (sender == this.gradient_preset_picker)
					{
						apply_interior_command.ApplyGradientPreset(InteriorActionKind.Preset, this.PresetGradient);
					}
					else if (sender == this.comboBoxGradientType || sender == this.gradient_direction_picker || sender == this.numericUpDownGradientAngle)
					{
						InteriorActionKind action_kind = InteriorActionKind.Default;
						GradientShape gradient_type = GradientShape.Linear;
						InteriorOptions gradient = InteriorOptions.None;
						GradientDirection gradient_direction = GradientDirection.FromCenter;
						double gradient_angle = 0.0;
						List<GradientStop> gradient_stops = null;
						if (sender == this.comboBoxGradientType)
						{
							gradient |= InteriorOptions.Stops | InteriorOptions.Type;
							gradient_stops = this.gradient_stops;
							// A type change resets the geometry: Linear gets a 90 degree angle,
							// Rectangular gets FromCenter.
							switch (gradient_type = this.GradientType)
							{
								case GradientShape.Linear:
									gradient_angle = 90.0;
									gradient |= InteriorOptions.Angle;
									break;
								case GradientShape.Rectangular:
									gradient_direction = GradientDirection.FromCenter;
									gradient |= InteriorOptions.Direction;
									break;
							}
						}
						else if (sender == this.gradient_direction_picker)
						{
							switch (this.gradient_direction_picker.Mode)
							{
								case ToggleMode.Angle:
									gradient_angle = this.DirectionAngle;
									gradient |= InteriorOptions.Angle;
									break;
								case ToggleMode.Direction:
									gradient_direction = this.SelectedGradientDirection;
									gradient |= InteriorOptions.Direction;
									break;
							}
						}
						else if (sender == this.numericUpDownGradientAngle)
						{
							gradient_angle = this.GradientAngle;
							gradient |= InteriorOptions.Angle;
						}
						apply_interior_command.ApplyGradientShadingType(action_kind, gradient, gradient_type, gradient_direction, gradient_angle, gradient_stops);
					}
					else if (sender == this.buttonGradientStopAdd || sender == this.buttonGradientStopDelete || sender == this.numericUpDownGradientStopPosition || sender == this.colorPickerGradientStop)
					{
						// Position and color are always read from the controls, even when adding
						// or deleting a stop.
						InteriorActionKind edit_gradient_stop_command;
						InteriorOptions gradient = InteriorOptions.None;
						int selected_gradient_index = this.SelectedGradientStopIndex;
						double gradient_stop_position = this.GradientStopPosition;
						ColorSelection gradient_stop_color = this.GradientStopColor;
						if (sender == this.buttonGradientStopAdd)
						{
							edit_gradient_stop_command = InteriorActionKind.AddStop;
							// Add passes the index after the selected stop and makes it pending:
							// with stop 2 (index 1) selected, the command gets index 2 and stop 3
							// is selected next.
							this.selected_gradient_stop_index = ++selected_gradient_index;
						}
						else if (sender == this.buttonGradientStopDelete)
						{
							edit_gradient_stop_command = InteriorActionKind.DeleteStop;
							// Delete passes the selected index and makes the previous stop
							// pending: deleting index 2 selects index 1 next.
							this.selected_gradient_stop_index = selected_gradient_index - 1;
						}
						else if (sender == this.numericUpDownGradientStopPosition)
						{
							edit_gradient_stop_command = InteriorActionKind.ChangeStop;
							gradient |= InteriorOptions.Position;
						}
						else
						{
							edit_gradient_stop_command = InteriorActionKind.ChangeStop;
							gradient |= InteriorOptions.Color;
						}
						apply_interior_command.ApplyGradientStop(edit_gradient_stop_command, gradient, selected_gradient_index, gradient_stop_position, gradient_stop_color);
					}
					break;
			}
			// After a successful ChangeStop edit the panel adopts the index the command reports;
			// when nothing changed it falls back to Reinitialize.
			if (this.ApplyObjectWasModified(command))
			{
				InteriorActionKind apply_gradient_stop_command = apply_interior_command.GradientStopCommand;
				if (apply_gradient_stop_command == InteriorActionKind.ChangeStop)
				{
					this.selected_gradient_stop_index = apply_interior_command.GradientStopIndexAfterEdit;
				}
			}
			else
				this.Reinitialize();
		}
	}

	internal override string PanelTitle
	{
		get { return "Select interior options"; }
	}

	/// <summary>
	/// Returns the first checked radio button; with none checked it reports Indeterminate.
	/// </summary>
	FillKind2 FillType
	{
		get
		{
			if (this.radioButtonFillNone.Checked)
				return FillKind2.None;
			if (this.radioButtonFillPattern.Checked)
				return FillKind2.Pattern;
			if (this.radioButtonFillGradient.Checked)
				return FillKind2.Gradient;
			return FillKind2.Indeterminate;
		}
	}

	double GradientAngle
	{
		get { return this.digitized_numeric_up_down_gradient_angle.Value; }
	}

	/// <summary>
	/// Returns 0 when the direction picker is in Direction mode.
	/// </summary>
	double DirectionAngle
	{
		get
		{
			ToggleMode mode = this.gradient_direction_picker.Mode;
			if (mode == ToggleMode.Angle)
				return this.gradient_direction_picker.Angle;
			return 0.0;
		}
	}

	/// <summary>
	/// Returns FromCenter when the direction picker is in Angle mode.
	/// </summary>
	GradientDirection SelectedGradientDirection
	{
		get
		{
			ToggleMode mode = this.gradient_direction_picker.Mode;
			if (mode == ToggleMode.Direction)
				return this.gradient_direction_picker.Direction;
			return GradientDirection.FromCenter;
		}
	}

	/// <summary>
	/// Parsed back from the combo text set by RefreshInterior from
	/// GetListControlStringFromGradientType.
	/// </summary>
	GradientShape GradientType
	{
		get { return ContextMenuHelper.GetGradientTypeFromListControlString(this.comboBoxGradientType.Text); }
	}

	SpreadsheetGear.Shapes.PresetGradientType PresetGradient
	{
		get { return this.gradient_preset_picker.Gradient; }
	}

	ColorSelection GradientStopColor
	{
		get { return this.colorPickerGradientStop.SelectedColor; }
	}

	int SelectedGradientStopIndex
	{
		get { return this.comboBoxGradientStops.SelectedIndex; }
	}

	/// <summary>
	/// Converts percent to a clamped fraction: 150 gives 1.0, -5 gives 0.0 and 40 gives 0.4.
	/// </summary>
	double GradientStopPosition
	{
		get
		{
			double position = this.digitized_numeric_up_down_gradient_stop_position.Value / 100.0;
			if (position < 0.0)
				position = 0.0;
			else if (position > 1.0)
				position = 1.0;
			return position;
		}
	}

	/// <summary>
	/// The as cast yields null when the host's fill format is not a GradientFillFormat.
	/// </summary>
	GradientFillFormat FillFormat
	{
		get { return this.GetHost().GetFillFormat() as GradientFillFormat; }
	}

	/// <summary>
	/// None and Indeterminate hide both sections; Visible is assigned only when it differs, inside
	/// one suspended layout pass.
	/// </summary>
	void UpdatePatternOrGradient()
	{
		this.tableLayoutPanelMain.SuspendLayout();
		bool show_pattern = false;
		bool show_gradient = false;
		FillKind2 fill_type = this.FillType;
		if (fill_type == FillKind2.Gradient)
			show_gradient = true;
		else if (fill_type == FillKind2.Pattern)
			show_pattern = true;
		if (this.tableLayoutPanelPattern.Visible != show_pattern)
			this.tableLayoutPanelPattern.Visible = show_pattern;
		if (this.tableLayoutPanelGradient.Visible != show_gradient)
			this.tableLayoutPanelGradient.Visible = show_gradient;
		this.tableLayoutPanelMain.ResumeLayout();
	}

	void ButtonGradientStops_Click(object sender, EventArgs e)
	{
		base.ApplyChange(sender);
	}

	/// <summary>
	/// CheckedChanged fires on both the unchecked and the checked button, so only the newly checked
	/// one applies, giving one change per switch.
	/// </summary>
	void radioButtonFill_CheckedChanged(object sender, EventArgs e)
	{
		if (((System.Windows.Forms.RadioButton)sender).Checked)
			base.ApplyChange(sender);
	}

	void ChildControl_ValueChanged(object sender, EventArgs e)
	{
		base.ApplyChange(sender);
	}

	/// <summary>
	/// Shared by both combo boxes: picking a stop edits nothing and only reinitializes to show that
	/// stop, skipped while refreshing so that setting SelectedIndex in RefreshInterior does not
	/// recurse.
	/// </summary>
	void comboBoxGradientType_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (sender == this.comboBoxGradientStops)
		{
			if (!this.IsRefreshing)
				this.Reinitialize();
		}
		else
			base.ApplyChange(sender);
	}

	#region Autogenerated GUI elements/initialization - do not directly modify this code - use the Designer
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Disposes the designer container before the base control.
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
        this.gradient_preset_picker = new PresetPicker();
        this.gradient_direction_picker = new DirectionPicker();
        this.tableLayoutPanelGradientStops = new System.Windows.Forms.TableLayoutPanel();
        this.labelGradientStopColor = new System.Windows.Forms.Label();
        this.colorPickerGradientStop = new ColorPicker();
        this.labelGradientStopPosition = new System.Windows.Forms.Label();
        this.numericUpDownGradientStopPosition = new System.Windows.Forms.NumericUpDown();
        this.linelabelGradientStops = new LineLabel();
        this.tableLayoutPanelGradientStopButtons = new System.Windows.Forms.TableLayoutPanel();
        this.comboBoxGradientStops = new System.Windows.Forms.ComboBox();
        this.buttonGradientStopAdd = new System.Windows.Forms.Button();
        this.buttonGradientStopDelete = new System.Windows.Forms.Button();
        this.lineLabelGradientOptions = new LineLabel();
        this.tableLayoutPanelPattern = new System.Windows.Forms.TableLayoutPanel();
        this.patternPicker = new PatternPicker();
        this.colorPickerPatternColor = new ColorPicker();
        this.labelColor = new System.Windows.Forms.Label();
        this.lineLabelPatternOptions = new LineLabel();
        this.colorPickerColor = new ColorPicker();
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
        this.tableLayoutPanelGradient.Controls.Add(this.linelabelGradientStops, 0, 3);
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
        this.tableLayoutPanelGradientOptions.Controls.Add(this.gradient_preset_picker, 1, 0);
        this.tableLayoutPanelGradientOptions.Controls.Add(this.gradient_direction_picker, 1, 2);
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
        this.comboBoxGradientType.SelectedIndexChanged += new System.EventHandler(this.comboBoxGradientType_SelectedIndexChanged);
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
        // gradient_preset_picker
        // 
        this.gradient_preset_picker.Location = new System.Drawing.Point(61, 3);
        this.gradient_preset_picker.Name = "gradientPresetPicker";
        this.gradient_preset_picker.Size = new System.Drawing.Size(86, 21);
        this.gradient_preset_picker.TabIndex = 1;
        this.gradient_preset_picker.Text = "gradientPresetPickerDropDown1";
        this.gradient_preset_picker.UserPicked += new System.EventHandler(this.ChildControl_ValueChanged);
        // 
        // gradient_direction_picker
        // 
        this.gradient_direction_picker.Location = new System.Drawing.Point(61, 57);
        this.gradient_direction_picker.Name = "gradientDirectionPicker";
        this.gradient_direction_picker.Size = new System.Drawing.Size(86, 21);
        this.gradient_direction_picker.TabIndex = 5;
        this.gradient_direction_picker.Text = "gradientDirectionPickerDropDown1";
        this.gradient_direction_picker.UserPicked += new System.EventHandler(this.ChildControl_ValueChanged);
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
        this.colorPickerGradientStop.UserPicked += new System.EventHandler(this.ChildControl_ValueChanged);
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
        // linelabelGradientStops
        // 
        this.linelabelGradientStops.Dock = System.Windows.Forms.DockStyle.Top;
        this.linelabelGradientStops.Location = new System.Drawing.Point(3, 142);
        this.linelabelGradientStops.Name = "lineLabelGradientStops";
        this.linelabelGradientStops.Size = new System.Drawing.Size(260, 15);
        this.linelabelGradientStops.TabIndex = 2;
        this.linelabelGradientStops.Text = "Gradient stops";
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
        this.comboBoxGradientStops.SelectedIndexChanged += new System.EventHandler(this.comboBoxGradientType_SelectedIndexChanged);
        // 
        // buttonGradientStopAdd
        // 
        this.buttonGradientStopAdd.Location = new System.Drawing.Point(89, 3);
        this.buttonGradientStopAdd.Name = "buttonGradientStopAdd";
        this.buttonGradientStopAdd.Size = new System.Drawing.Size(75, 21);
        this.buttonGradientStopAdd.TabIndex = 1;
        this.buttonGradientStopAdd.Text = "&Add";
        this.buttonGradientStopAdd.UseVisualStyleBackColor = true;
        this.buttonGradientStopAdd.Click += new System.EventHandler(this.ButtonGradientStops_Click);
        // 
        // buttonGradientStopDelete
        // 
        this.buttonGradientStopDelete.Location = new System.Drawing.Point(170, 3);
        this.buttonGradientStopDelete.Name = "buttonGradientStopDelete";
        this.buttonGradientStopDelete.Size = new System.Drawing.Size(75, 21);
        this.buttonGradientStopDelete.TabIndex = 2;
        this.buttonGradientStopDelete.Text = "De&lete";
        this.buttonGradientStopDelete.UseVisualStyleBackColor = true;
        this.buttonGradientStopDelete.Click += new System.EventHandler(this.ButtonGradientStops_Click);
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
        this.tableLayoutPanelPattern.Controls.Add(this.colorPickerColor, 2, 2);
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
        // colorPickerColor
        // 
        this.colorPickerColor.Dock = System.Windows.Forms.DockStyle.Fill;
        this.colorPickerColor.Location = new System.Drawing.Point(87, 29);
        this.colorPickerColor.Name = "colorPickerColor";
        this.colorPickerColor.Size = new System.Drawing.Size(162, 21);
        this.colorPickerColor.TabIndex = 2;
        this.colorPickerColor.Text = "colorPickerSolid";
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

    /// <summary>
    /// Designer-created controls; ApplyInteriorChange compares the sender against several of these
    /// by reference, so replacing one means updating those comparisons.
    /// </summary>
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelFillType;
    System.Windows.Forms.RadioButton radioButtonFillNone;
    System.Windows.Forms.RadioButton radioButtonFillPattern;
    System.Windows.Forms.RadioButton radioButtonFillGradient;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradient;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientOptions;
    System.Windows.Forms.Label labelGradientType;
    System.Windows.Forms.ComboBox comboBoxGradientType;
    System.Windows.Forms.Label labelGradientDirection;
    DirectionPicker gradient_direction_picker;
    System.Windows.Forms.Label labelGradientAngle;
    System.Windows.Forms.NumericUpDown numericUpDownGradientAngle;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStops;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStopButtons;
    System.Windows.Forms.Button buttonGradientStopAdd;
    System.Windows.Forms.Button buttonGradientStopDelete;
    System.Windows.Forms.Label labelGradientStopColor;
    ColorPicker colorPickerGradientStop;
    System.Windows.Forms.Label labelGradientStopPosition;
    System.Windows.Forms.NumericUpDown numericUpDownGradientStopPosition;
    LineLabel linelabelGradientStops;
    System.Windows.Forms.ComboBox comboBoxGradientStops;
    System.Windows.Forms.TableLayoutPanel tableLayoutPanelPattern;
    PatternPicker patternPicker;
    ColorPicker colorPickerPatternColor;
    System.Windows.Forms.Label labelColor;
    LineLabel lineLabelPatternOptions;
    ColorPicker colorPickerColor;
    System.Windows.Forms.Label labelPatternColor;
    System.Windows.Forms.Label labelPattern;
    private System.Windows.Forms.Label labelGradientPreset;
    private PresetPicker gradient_preset_picker;
    private LineLabel lineLabelGradientOptions;
}
