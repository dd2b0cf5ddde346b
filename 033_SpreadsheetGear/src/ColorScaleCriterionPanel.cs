// --------------------------------------------------------------------------------
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


#endregion

// --------------------------------------------------------------------------------
#region SpreadsheetGear.Windows.Forms.ConditionalFormatting namespace

// ------------------------------------------------------------------------------
internal class ColorScaleCriterionPanel : ConditionPanelBase
{
	#region Private Fields

	// ------------------------------------------------------------------------------
	#region Class Members

	// ------------------------------------------------------------------------------
	// References to Managed Objects
	private ColorScalePanel colorScalePanel = null;
	/// <summary>
	/// The panel's position in the layout: 0 minimum, 1 midpoint, 2 maximum. It is the index into
	/// the scale's criteria only when GetCriterionIndex leaves it unchanged.
	/// </summary>
	private int criterionIndex = 0;
	/// <summary>
	/// Holds designer-managed components; Dispose releases it only when it is not null.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	// TableLayoutPanel
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain = null;

	// TextBox
	private System.Windows.Forms.TextBox textBoxValue = null;

	// ComboBox
	private System.Windows.Forms.ComboBox comboBoxValueType = null;

	// Label
	private System.Windows.Forms.Label labelCriterion = null;

	// SpreadsheetGear.Windows.Forms.ColorPicker
	private ColorPicker colorPickerFormatColor = null;

	// Formula Control
	private ComparisonInput valueInput = null;

	#endregion // Class Members

	#endregion // Private Fields

	#region Public Instance Constructors

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the ColorScaleCriterionPanel class.
	/// </summary>
	public ColorScaleCriterionPanel() : this( null, 0 ) { }

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the ColorScaleCriterionPanel class.
	/// </summary>
	internal ColorScaleCriterionPanel( ColorScalePanel colorScalePanel, int criterionIndex ) : base( colorScalePanel.GetEditorContext() )
	{
		//
		// Required for Windows Form Designer support
		//
		this.colorScalePanel = colorScalePanel;
		// criterionIndex must be set before GetLabelText and AvailableValueTypes run below,
		// because both switch on it.
		this.criterionIndex = criterionIndex;
		// InitializeComponent creates the label, combo box and text box that the next steps fill
		// in.
		this.InitializeComponent();

		// Setup initial UI values
		this.labelCriterion.Text = this.GetLabelText();

		// Initialize Comboboxes
		ContextMenuHelper.FillList( this.comboBoxValueType, ContextMenuHelper.GetDisplayNames( this.AvailableValueTypes() ) );
		// The drop-down is sized from the same position-specific list of value types that filled
		// it.
		this.SizeDropDown( this.comboBoxValueType, this.AvailableValueTypes().Length );

		// Create our controllers
		this.valueInput = this.CreateFormulaInput( this.textBoxValue, true );
	} // ColorScaleCriterionPanel()

	#endregion // Public Instance Constructors

	#region Public Instance Methods

	// ------------------------------------------------------------------------------
	internal override void UpdateState()
	{
		// The panel follows the editor context's edit permission, and UpdateControls, which
		// enables or disables the value box, runs only while editing is allowed.
		this.Enabled = this.EditorContext().CanEdit();
		if ( this.Enabled )
			this.UpdateControls();
	}

	// ------------------------------------------------------------------------------
	internal override void LoadValues()
	{
		// Verify we should display ourselves
		if ( this.IsShown() == false )
			return;

		// Set the Type
		ContextMenuHelper.SelectText( this.comboBoxValueType, ContextMenuHelper.GetValueTypeText( this.Criterion().Type ), true );

		// Set the color
		ContextMenuHelper.SetPickerColor( this.colorPickerFormatColor, this.Criterion().FormatColor, this.GetWorkbook() );

		// Allow formula to control it's appearance
		ContextMenuHelper.SetFormulaText( this.valueInput, ContextMenuHelper.GetCriterionValueText( this.Criterion() ) );

	} // LoadValues()


	// ------------------------------------------------------------------------------
	internal override void ApplyChange( object changedControl )
	{
		// Verify we should display ourselves
		if ( this.IsShown() == false )
			return;

		// The command stays null unless the color picker, the value text box or the value-type
		// combo box raised the change.
		SpreadsheetGear.Commands.Command command = null;

		// Create command based on which object caused the change
		if ( changedControl == this.colorPickerFormatColor ||
			 changedControl == this.textBoxValue ||
			 changedControl == this.comboBoxValueType  )
		{
			// The index comes from GetCriterionIndex, so on a scale of type ParseState.Up the
			// maximum panel writes criterion 1 rather than 2.
			ConditionCommands.SetCriterionCommand criterionCommand = new ConditionCommands.SetCriterionCommand( this.EditorContext().GetCommandTarget(), this.FormatCondition(), this.GetCriterionIndex() );

			// Each command sets only the one property that belongs to the changed control; the
			// other two properties are not sent.
			if ( changedControl == this.colorPickerFormatColor )
				criterionCommand.SetColor( this.colorPickerFormatColor.GetColor() );
			else if ( changedControl == this.textBoxValue )
				criterionCommand.SetValue( ContextMenuHelper.GetCriterionValue( this.textBoxValue, this.SelectedValueType() ) );
			else if ( changedControl == this.comboBoxValueType )
				criterionCommand.SetValueType( this.SelectedValueType() );

			// The built command is handed to ExecuteCommand below; when ExecuteCommand returns
			// false, RefreshValues reloads the controls.
			command = criterionCommand;
		}

		// Update the ui with the current state if nothing needs changed.
		if ( this.ExecuteCommand( command ) == false )
			this.RefreshValues();
	} // ApplyChange()


	// ------------------------------------------------------------------------------
	internal override bool AllowChange( object changedControl )
	{
		// An empty value is not accepted
		if ( changedControl == this.textBoxValue &&
			 string.IsNullOrEmpty( this.textBoxValue.Text ) )
			return false;

		// An empty value text is rejected; every other change, including color and value-type
		// changes, is allowed.
		return true;
	} // AllowChange()

	#endregion // Public Instance Methods

	#region Private Instance Methods

	// ------------------------------------------------------------------------------
	private SpreadsheetGear.ConditionValueTypes[] AvailableValueTypes()
	{
		// Picks the value types offered for this panel's position; the minimum, midpoint and
		// maximum positions each have their own list.
		switch ( this.criterionIndex )
		{
			case 0:	// Minimum
				return ContextMenuHelper.ConditionValueColorScaleMinTypesList;

			case 1:	// Midpoint
				return ContextMenuHelper.ConditionValueColorScaleMidTypesList;

			case 2:	// Maximum
				return ContextMenuHelper.ConditionValueColorScaleMaxTypesList;

			// An index outside 0 to 2 falls back to the minimum list.
			default:
				return ContextMenuHelper.ConditionValueColorScaleMinTypesList;
		} // switch
	} // AvailableValueTypes()

	// ------------------------------------------------------------------------------
	private int GetCriterionIndex()
	{
		// Verify what we have is what we are
		if ( this.ScaleType() == ParseState.Up )
		{
			// One less, since we aren't doing it
			if ( this.criterionIndex == 1 )
				return -1; // Special case for Midpoint

			// We know we are maximum
			if ( this.criterionIndex == 2 )
				return 1; // writing out for clarification
		}

		// We're good return the index we are setup for
		return this.criterionIndex;
	} // GetCriterionIndex()

	// ------------------------------------------------------------------------------
	private bool IsShown()
	{
		// The result is false only when GetCriterionIndex returns -1, which happens for the
		// midpoint panel on a scale of type ParseState.Up. LoadValues and ApplyChange return early
		// in that case, so Criterion is never indexed with -1.
		return !( this.GetCriterionIndex() == -1 );
	} // IsShown()

	// ------------------------------------------------------------------------------
	private string GetLabelText()
	{
		// The label follows the panel's position, not the mapped criterion index, so the maximum
		// panel reads "Maximum" on both scale types.
		switch ( this.criterionIndex )
		{
			case 0:
				return "M&inimum:";

			case 1:
				return "Mi&dpoint:";

			case 2:
				return "M&aximum:";

			// An index outside 0 to 2 gets the minimum label, matching the fallback in
			// AvailableValueTypes.
			default:
				return "M&inimum:";
		} // switch
	} // GetLabelText()

	// ------------------------------------------------------------------------------
	private SpreadsheetGear.ConditionValueTypes SelectedValueType()
	{
		// The combo text is resolved against the same position-specific list that filled the combo
		// box, so identical text is matched within this panel's own choices.
		return ContextMenuHelper.ParseValueType( this.AvailableValueTypes(), this.comboBoxValueType.Text );
	} // SelectedValueType()

	// ------------------------------------------------------------------------------
	private SpreadsheetGear.IWorkbook GetWorkbook()
	{
		// Without a worksheet there is no workbook, and SetPickerColor receives null.
		if ( this.EditorContext().HasWorksheet() == false )
			return null;

		return this.EditorContext().GetWorksheet().Workbook;
	} // GetWorkbook()

	// ------------------------------------------------------------------------------
	private SpreadsheetGear.IFormatCondition FormatCondition()
	{
		// The condition is taken from the parent panel, so all three criterion panels work on the
		// same condition.
		return this.colorScalePanel.FormatCondition();
	} // FormatCondition

	// ------------------------------------------------------------------------------
	private SpreadsheetGear.IColorScale ColorScale()
	{
		// The color scale comes from the parent panel as well, and is fetched again on each call.
		return this.colorScalePanel.ColorScale();
	} // ColorScale

	// ------------------------------------------------------------------------------
	private IColorScaleHost ColorScaleOwner()
	{
		// The owner is the parent's color scale viewed as IColorScaleHost; it supplies the scale
		// type used by GetCriterionIndex.
		return this.colorScalePanel.ColorScaleOwner();
	} // ColorScaleOwner

	// ------------------------------------------------------------------------------
	private SpreadsheetGear.IColorScaleCriterion Criterion()
	{
		// The index is mapped through GetCriterionIndex, so callers must check IsShown first to
		// avoid an index of -1.
		return this.ColorScale().ColorScaleCriteria[this.GetCriterionIndex()];
	} // Criterion

	// ------------------------------------------------------------------------------
	private ParseState ScaleType()
	{
		// GetScaleType returns a number that is cast to ParseState; ColorScalePanel.ApplyChange
		// applies the opposite cast when it sets the scale type.
		return ( ParseState )this.ColorScaleOwner().GetScaleType();
	} // ScaleType

	// ------------------------------------------------------------------------------
	private void UpdateControls()
	{
		// The lowest and highest value types take no value
		bool valueEnabled = true;
		// The value type comes from the combo box selection, so the text box reacts to the user's
		// choice before any command is applied.
		SpreadsheetGear.ConditionValueTypes valueType = this.SelectedValueType();
		switch ( valueType )
		{
			// The highest and lowest value types need no number, so the value text box is disabled
			// for them.
			case SpreadsheetGear.ConditionValueTypes.HighestValue:
			case SpreadsheetGear.ConditionValueTypes.LowestValue:
				valueEnabled = false;
				break;
			// Every other value type keeps the text box enabled.
			default:
				break;
		}

		// Set it
		if ( this.textBoxValue.Enabled != valueEnabled )
			this.textBoxValue.Enabled = valueEnabled;
	} // UpdateControls()


	// ------------------------------------------------------------------------------
	#endregion // Private Instance Methods

	#region Event Handlers

	// ------------------------------------------------------------------------------
	private void OnColorChanged( object sender, System.EventArgs e )
	{
		// Color picker changes go to HandleControlChanged with the picker as sender, which
		// ApplyChange turns into a SetColor command.
		this.HandleControlChanged( sender );
	} // OnColorChanged()


	// ------------------------------------------------------------------------------
	private void OnValueTypeChanged( object sender, System.EventArgs e )
	{
		// Value-type changes go to HandleControlChanged with the combo box as sender, which
		// ApplyChange turns into a SetValueType command.
		this.HandleControlChanged( sender );
	} // OnValueTypeChanged()

	#endregion // Event Handlers


	#region Dispose

	// ------------------------------------------------------------------------------
	protected override void Dispose( bool disposing )
	{
		// Managed resources are released only on an explicit Dispose, when disposing is true.
		if ( disposing )
		{
			if ( !( this.components == null ) )
			{
				components.Dispose();
			}
		}
		// The base class is always disposed last.
		base.Dispose( disposing );
	}

	#endregion // Dispose

	#region Windows Forms Designer Support Code 

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		this.textBoxValue = new System.Windows.Forms.TextBox();
		this.comboBoxValueType = new System.Windows.Forms.ComboBox();
		this.labelCriterion = new System.Windows.Forms.Label();
		this.colorPickerFormatColor = new ColorPicker();
		this.tableLayoutPanelMain.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanelMain
		// 
		this.tableLayoutPanelMain.AutoSize = true;
		this.tableLayoutPanelMain.ColumnCount = 4;
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 64F ) );
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
		this.tableLayoutPanelMain.Controls.Add( this.textBoxValue, 2, 1 );
		this.tableLayoutPanelMain.Controls.Add( this.comboBoxValueType, 3, 1 );
		this.tableLayoutPanelMain.Controls.Add( this.labelCriterion, 0, 1 );
		this.tableLayoutPanelMain.Controls.Add( this.colorPickerFormatColor, 1, 1 );
		this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
		this.tableLayoutPanelMain.Location = new System.Drawing.Point( 0, 0 );
		this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding( 5, 0, 0, 0 );
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.RowCount = 2;
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 5F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.Size = new System.Drawing.Size( 480, 32 );
		this.tableLayoutPanelMain.TabIndex = 0;
		// 
		// textBoxValue
		// 
		this.textBoxValue.Dock = System.Windows.Forms.DockStyle.Fill;
		this.textBoxValue.Location = new System.Drawing.Point( 180, 8 );
		this.textBoxValue.Margin = new System.Windows.Forms.Padding( 10, 3, 3, 3 );
		this.textBoxValue.Name = "textBoxValue";
		this.textBoxValue.Size = new System.Drawing.Size( 184, 20 );
		this.textBoxValue.TabIndex = 2;
		// 
		// comboBoxValueType
		// 
		this.comboBoxValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxValueType.FormattingEnabled = true;
		this.comboBoxValueType.Location = new System.Drawing.Point( 377, 8 );
		this.comboBoxValueType.Margin = new System.Windows.Forms.Padding( 10, 3, 3, 3 );
		this.comboBoxValueType.Name = "comboBoxValueType";
		this.comboBoxValueType.Size = new System.Drawing.Size( 100, 21 );
		this.comboBoxValueType.TabIndex = 3;
		this.comboBoxValueType.SelectedIndexChanged += new System.EventHandler( this.OnValueTypeChanged );
		// 
		// labelCriterion
		// 
		this.labelCriterion.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this.labelCriterion.AutoSize = true;
		this.labelCriterion.Location = new System.Drawing.Point( 3, 12 );
		this.labelCriterion.Name = "labelCriterion";
		this.labelCriterion.Size = new System.Drawing.Size( 54, 13 );
		this.labelCriterion.TabIndex = 0;
		this.labelCriterion.Text = "M&aximum:";
		// 
		// colorPickerFormatColor
		// 
		this.colorPickerFormatColor.Location = new System.Drawing.Point( 67, 8 );
		this.colorPickerFormatColor.Name = "colorPickerFormatColor";
		this.colorPickerFormatColor.Size = new System.Drawing.Size( 100, 21 );
		this.colorPickerFormatColor.TabIndex = 1;
		this.colorPickerFormatColor.Changed += new System.EventHandler( this.OnColorChanged );
		// 
		// PanelCFColorScaleCriterion
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSize = true;
		this.Controls.Add( this.tableLayoutPanelMain );
		this.Margin = new System.Windows.Forms.Padding( 0 );
		this.Name = "PanelCFColorScaleCriterion";
		this.Size = new System.Drawing.Size( 480, 480 );
		this.tableLayoutPanelMain.ResumeLayout( false );
		this.tableLayoutPanelMain.PerformLayout();
		this.ResumeLayout( false );
		this.PerformLayout();

	} // InitializeComponent()

	#endregion // Windows Forms Designer Support Code
} // class ColorScaleCriterionPanel

#endregion // SpreadsheetGear.Windows.Forms.ConditionalFormatting namespace
