// --------------------------------------------------------------------------------
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


#endregion

// --------------------------------------------------------------------------------
#region SpreadsheetGear.Windows.Forms.ConditionalFormatting namespace

// ------------------------------------------------------------------------------
internal class ColorScalePanel : ConditionPanelBase
{
	#region Private Fields

	// ------------------------------------------------------------------------------
	// References to Managed Objects
	private ConditionHost host = null;
	/// <summary>
	/// Holds the three criterion panels created in the constructor; UpdateCriterionControls adds
	/// them to the table layout when they are not placed yet.
	/// </summary>
	private List<ColorScaleCriterionPanel> criterionPanels = null;

	// Number of criterion controls; no color scale uses more than 3 points
	private const int MaxCriteria = 3;

	/// <summary>
	/// Holds designer-managed components; Dispose releases it only when it is not null.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	// TableLayoutPanel
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain = null;

	// Label
	private System.Windows.Forms.Label labelScaleType = null;

	// ComboBox
	private System.Windows.Forms.ComboBox comboBoxScaleType = null;

	// Label
	private System.Windows.Forms.Label labelCriteria = null;

	#endregion // Private Fields

	#region Public Instance Constructors

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the ColorScalePanel class.
	/// </summary>
	public ColorScalePanel() : this( null ) { }


	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the ColorScalePanel class.
	/// </summary>
	internal ColorScalePanel( ConditionHost host ) : base( host != null ? host.GetEditorContext() : null )
	{
		//
		// Required for Windows Form Designer support
		//
		this.host = host;
		// InitializeComponent builds the table layout before the scale-type list is filled and the
		// criterion panels are placed into it.
		this.InitializeComponent();

		// Setup initial UI values
		ContextMenuHelper.FillList( this.comboBoxScaleType, ContextMenuHelper.GetDisplayNames( ContextMenuHelper.ColorScaleTypeList ) );
		// The drop-down is sized from ColorScaleTypeList, the same list whose display names
		// FillList added.
		this.SizeDropDown( this.comboBoxScaleType, ContextMenuHelper.ColorScaleTypeList.Length );

		// Create our worker classes
		criterionPanels = new List<ColorScaleCriterionPanel>( MaxCriteria );
		// Each child gets this panel and its position 0 to 2. The children reach the condition,
		// color scale and owner only through this panel, so host must be set before they load
		// values.
		for ( int index = 0; index < MaxCriteria; index++ )
			criterionPanels.Add( new ColorScaleCriterionPanel( this, index ) );
	} // ColorScalePanel()

	#endregion // Public Instance Constructors

	#region Public Instance Methods

	// ------------------------------------------------------------------------------
	internal override void UpdateState()
	{
		// The panel follows the editor context's edit permission, and the criterion panels are
		// shown, ordered and placed only while editing is allowed.
		this.Enabled = this.EditorContext().CanEdit();
		if ( this.Enabled )
			this.UpdateCriterionControls();
	}

	// ------------------------------------------------------------------------------
	internal override void LoadValues()
	{
		// Set ColorScaleType
		ContextMenuHelper.SelectText( this.comboBoxScaleType, ContextMenuHelper.GetColorScaleTypeText( ( ParseState )this.ColorScaleOwner().GetScaleType() ), true );

		// Allow controller to update UI for each color section
		for ( int index = 0; index < MaxCriteria; index++ )
			this.criterionPanels[index].RefreshValues();

	} // LoadValues()


	// ------------------------------------------------------------------------------
	internal override void ApplyChange( object changedControl )
	{
		// The command stays null unless the scale-type combo box raised the change.
		SpreadsheetGear.Commands.Command command = null;

		// Create command based on which object caused the change
		if ( changedControl == this.comboBoxScaleType )
		{
			ConditionCommands.SetColorScaleTypeCommand scaleTypeCommand = new ConditionCommands.SetColorScaleTypeCommand( this.EditorContext().GetCommandTarget(), this.FormatCondition() );
			// The parsed ParseState is cast to int for the command, the opposite of the cast
			// LoadValues applies to GetScaleType.
			scaleTypeCommand.SetScaleType( (int)( this.SelectedScaleType() ) );

			command = scaleTypeCommand;
		} // if

		// Update the ui with the current state if nothing needs changed.
		if ( this.ExecuteCommand( command ) == false )
			this.RefreshValues();
	} // ApplyChange()


	#endregion // Public Instance Methods

	#region Private Instance Methods

	// ------------------------------------------------------------------------------
	internal SpreadsheetGear.IFormatCondition FormatCondition()
	{
		// Every read of the condition goes through host, and the child panels read it through here
		// as well.
		return this.host.FormatCondition();
	} // FormatCondition

	// ------------------------------------------------------------------------------
	internal SpreadsheetGear.IColorScale ColorScale()
	{
		// The color scale is read fresh from the condition on each call.
		return this.FormatCondition().ColorScale;
	} // ColorScale

	// ------------------------------------------------------------------------------
	internal IColorScaleHost ColorScaleOwner()
	{
		// The "as" cast gives null when the color scale does not implement IColorScaleHost.
		return this.ColorScale() as IColorScaleHost;
	} // ColorScaleOwner

	// ------------------------------------------------------------------------------
	private ParseState SelectedScaleType()
	{
		// ParseColorScaleType turns the combo text back into a ParseState, so it must agree with
		// the text from GetColorScaleTypeText.
		return ContextMenuHelper.ParseColorScaleType( this.comboBoxScaleType.Text );
	} // SelectedScaleType()

	// ------------------------------------------------------------------------------
	private void UpdateCriterionControls()
	{
		// Allow components to initialize
		this.tableLayoutPanelMain.SuspendLayout();

		// The criteria count is read once per update. A count of 3 shows all panels; any other
		// count hides the middle one. For example, a count of 2 shows positions 0 and 2 and hides
		// position 1.
		int criteriaCount = this.ColorScale().ColorScaleCriteria.Count;
		for ( int index = 0; index < MaxCriteria; index++ )
		{
			// Each panel's visibility, tab order and table placement are handled in turn.
			ColorScaleCriterionPanel criterionPanel = this.criterionPanels[index];

			// Do we need to show
			bool visible = ( ( criteriaCount == ColorScalePanel.MaxCriteria ) || // Three Point - Show all
						   ( index != 1 ) );    // Two Point - Only show 0 and 2

			// Update visibility only if it changed
			if ( criterionPanel.Visible != visible )
				criterionPanel.Visible = visible;

			// Row and tab order for this criterion
			int row = 5 + index;
			// Each panel's tab index equals its row, 5 to 7, so tab order follows the order on
			// screen and comes after the "Color criteria" label at tab index 2.
			if ( criterionPanel.TabIndex != row )
				criterionPanel.TabIndex = row;

			// Is it already in our table?
			if ( this.tableLayoutPanelMain.GetControlFromPosition( 0, row ) == null )
			{
				// The panel is docked to fill its cell before it is first added to the table.
				if ( criterionPanel.Dock != DockStyle.Fill )
					criterionPanel.Dock = DockStyle.Fill; // Make it look Good!

				// The column span is set before the panel is added, so it spans 3 columns when it
				// is placed.
				this.tableLayoutPanelMain.SetColumnSpan( criterionPanel, 3 ); // Hard-code to 3
				// A panel is added only while its row is empty, so repeated UpdateState calls do
				// not add the same panel twice.
				this.tableLayoutPanelMain.Controls.Add( criterionPanel, 0, row );
			}
		}

		// Finish Placing components
		this.tableLayoutPanelMain.ResumeLayout();
	} // UpdateCriterionControls()


	#endregion // Private Instance Methods


	#region Event Handlers

	// ------------------------------------------------------------------------------
	private void OnAnyControlChanged( object sender, System.EventArgs e )
	{
		// Scale-type changes go to HandleControlChanged with the combo box as sender, which
		// ApplyChange matches to build a SetColorScaleTypeCommand.
		this.HandleControlChanged( sender );
	} // OnAnyControlChanged()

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

	#region Code Generated by the Windows Form Developement Form

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		this.labelScaleType = new System.Windows.Forms.Label();
		this.comboBoxScaleType = new System.Windows.Forms.ComboBox();
		this.labelCriteria = new System.Windows.Forms.Label();
		this.tableLayoutPanelMain.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanelMain
		// 
		this.tableLayoutPanelMain.AutoSize = true;
		this.tableLayoutPanelMain.ColumnCount = 1;
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
		this.tableLayoutPanelMain.Controls.Add( this.labelScaleType, 0, 1 );
		this.tableLayoutPanelMain.Controls.Add( this.comboBoxScaleType, 0, 2 );
		this.tableLayoutPanelMain.Controls.Add( this.labelCriteria, 0, 4 );
		this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
		this.tableLayoutPanelMain.Location = new System.Drawing.Point( 0, 0 );
		this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding( 0 );
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.RowCount = 8;
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
		this.tableLayoutPanelMain.Size = new System.Drawing.Size( 480, 73 );
		this.tableLayoutPanelMain.TabIndex = 0;
		// 
		// labelScaleType
		// 
		this.labelScaleType.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this.labelScaleType.AutoSize = true;
		this.labelScaleType.Location = new System.Drawing.Point( 3, 10 );
		this.labelScaleType.Name = "labelScaleType";
		this.labelScaleType.Size = new System.Drawing.Size( 60, 13 );
		this.labelScaleType.TabIndex = 0;
		this.labelScaleType.Text = "&Scale type:";
		// 
		// comboBoxScaleType
		// 
		this.comboBoxScaleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxScaleType.Location = new System.Drawing.Point( 3, 26 );
		this.comboBoxScaleType.Name = "comboBoxScaleType";
		this.comboBoxScaleType.Size = new System.Drawing.Size( 124, 21 );
		this.comboBoxScaleType.TabIndex = 1;
		this.comboBoxScaleType.SelectedIndexChanged += new System.EventHandler( this.OnAnyControlChanged );
		// 
		// labelCriteria
		// 
		this.labelCriteria.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this.labelCriteria.AutoSize = true;
		this.labelCriteria.Location = new System.Drawing.Point( 3, 60 );
		this.labelCriteria.Name = "labelCriteria";
		this.labelCriteria.Size = new System.Drawing.Size( 68, 13 );
		this.labelCriteria.TabIndex = 2;
		this.labelCriteria.Text = "Color &criteria:";
		// 
		// PanelCFColorScale
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSize = true;
		this.Controls.Add( this.tableLayoutPanelMain );
		this.Margin = new System.Windows.Forms.Padding( 0 );
		this.Name = "PanelCFColorScale";
		this.Size = new System.Drawing.Size( 480, 480 );
		this.tableLayoutPanelMain.ResumeLayout( false );
		this.tableLayoutPanelMain.PerformLayout();
		this.ResumeLayout( false );
		this.PerformLayout();
	}

	#endregion // Code Generated by the Windows Form Developement Form
} // class ColorScalePanel

#endregion // SpreadsheetGear.Windows.Forms.ConditionalFormatting namespace
