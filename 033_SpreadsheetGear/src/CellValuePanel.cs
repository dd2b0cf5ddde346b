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
internal class CellValuePanel : ConditionPanelBase
{
	#region Private Fields

	// ------------------------------------------------------------------------------
	#region Class Members

	// ------------------------------------------------------------------------------
	// References to Managed Objects
	private ConditionHost host = null;
	/// <summary>
	/// Holds designer-managed components; Dispose releases it only when it is not null.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	// TableLayoutPanel
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain = null;

	// Label
	private System.Windows.Forms.Label labelOperator = null;

	// ComboBox
	private System.Windows.Forms.ComboBox comboBoxOperator = null;

	// TextBox
	private System.Windows.Forms.TextBox textBoxFormula1 = null;

	// Label
	private System.Windows.Forms.Label labelFormula2 = null;

	// TextBox
	private System.Windows.Forms.TextBox textBoxFormula2 = null;

	// Label
	private System.Windows.Forms.Label labelFormula1 = null;

	// Formula Controls
	private ComparisonInput formula1Input = null;
	/// <summary>
	/// Controller for the second value, which LoadValues and CreateCommand use only for the Between
	/// and NotBetween operators.
	/// </summary>
	private ComparisonInput formula2Input = null;

	#endregion // Class Members

	#endregion // Private Fields

	#region Public Instance Constructors

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the CellValuePanel class.
	/// </summary>
	public CellValuePanel() : this( null ) { }


	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the CellValuePanel class.
	/// </summary>
	internal CellValuePanel( ConditionHost host ) : base( host == null ? null : host.GetEditorContext() )
	{
		//
		// Required for Windows Form Designer support
		//
		this.host = host;
		// InitializeComponent must come first because filling the operator list and creating the
		// formula inputs both use controls it creates.
		this.InitializeComponent();

		// Setup initial UI values
		ContextMenuHelper.FillList( this.comboBoxOperator, ContextMenuHelper.GetOperatorNames( ContextMenuHelper.FormatConditionOperatorList ) );
		// The drop-down is sized from FormatConditionOperatorList, the same list whose operator
		// names FillList added.
		this.SizeDropDown( this.comboBoxOperator, ContextMenuHelper.FormatConditionOperatorList.Length );

		// Create formula controller
		this.formula1Input = this.CreateFormulaInput( this.textBoxFormula1, this.labelFormula1, true );
		// Each formula input pairs a text box with its label; both are created with the same flag.
		this.formula2Input = this.CreateFormulaInput( this.textBoxFormula2, this.labelFormula2, true );
	} // CellValuePanel()

	#endregion // Public Instance Constructors

	#region Public Instance Methods

	// ------------------------------------------------------------------------------
	internal override void UpdateState()
	{
		// The panel follows the editor context's edit permission, and UpdateControls, which shows
		// or hides the second value, runs only while editing is allowed.
		this.Enabled = this.EditorContext().CanEdit();
		if ( this.Enabled )
			this.UpdateControls();
	}

	// ------------------------------------------------------------------------------
	internal override void LoadValues()
	{
		// Set operator
		ContextMenuHelper.SelectText( this.comboBoxOperator, ContextMenuHelper.GetOperatorText( this.FormatCondition().Operator ), true );

		// Set Formula 1
		ContextMenuHelper.SetFormulaText( this.formula1Input, this.FormatCondition().Formula1 );

		// Set Formula 2
		SpreadsheetGear.FormatConditionOperator conditionOperator = this.FormatCondition().Operator;
		// Formula2 is loaded only for the two range operators; for any other operator
		// textBoxFormula2 keeps its earlier text, and UpdateControls hides it.
		switch ( conditionOperator ){
			case SpreadsheetGear.FormatConditionOperator.Between:
			case SpreadsheetGear.FormatConditionOperator.NotBetween:
				ContextMenuHelper.SetFormulaText( this.formula2Input, this.FormatCondition().Formula2 );
				break;

			default:
				break;
		} // switch()
	} // LoadValues()


	// ------------------------------------------------------------------------------
	internal override void ApplyChange( object changedControl )
	{
		// The command stays null for any control other than the operator combo box and the two
		// formula text boxes.
		SpreadsheetGear.Commands.Command command = null;

		// Create command based on which object caused the change
		if ( changedControl == this.comboBoxOperator ||
			 changedControl == this.textBoxFormula1 ||
			 changedControl == this.textBoxFormula2  )
			command = this.CreateCommand();

		// Update the ui with the current state if nothing needs changed.
		if ( this.ExecuteCommand( command ) == false )
			this.RefreshValues();
	} // ApplyChange()


	// ------------------------------------------------------------------------------
	internal override bool AllowChange( object changedControl )
	{
		// Every change is accepted, including empty formula text, unlike ColorScaleCriterionPanel,
		// which rejects an empty value.
		return true;
	} // AllowChange()

	#endregion // Public Instance Methods

	#region Private Instance Methods

	// ------------------------------------------------------------------------------
	internal SpreadsheetGear.Commands.Command CreateCommand()
	{
		// A complete command is rebuilt on every change: type CellValue, the selected operator and
		// Formula1 are all sent again, whichever control changed.
		ConditionCommands.FormatConditionCommand command = new ConditionCommands.FormatConditionCommand( this.EditorContext().GetCommandTarget(), this.FormatCondition(), SpreadsheetGear.FormatConditionType.CellValue );
		command.SetOperator( this.SelectedOperator() );
		command.SetFormula1( this.textBoxFormula1.Text );

		// The operator is read back from the command rather than the combo box, so the Formula2
		// decision matches what the command will apply; for example, Between sends
		// textBoxFormula2's text, and any other operator leaves Formula2 unset.
		SpreadsheetGear.FormatConditionOperator conditionOperator = command.GetOperator();
		switch ( conditionOperator ){
			case SpreadsheetGear.FormatConditionOperator.Between:
			case SpreadsheetGear.FormatConditionOperator.NotBetween:
				command.SetFormula2( this.textBoxFormula2.Text );
				break;

			default:
				break;
		} // switch()

		return command;
	} // CreateCommand()


	// ------------------------------------------------------------------------------
	private SpreadsheetGear.IFormatCondition FormatCondition()
	{
		return this.host.FormatCondition();
	} // FormatCondition

	// ------------------------------------------------------------------------------
	private SpreadsheetGear.FormatConditionOperator SelectedOperator()
	{
		// ParseOperator turns the combo text back into an operator, so its text must match what
		// GetOperatorNames put in the list.
		return ContextMenuHelper.ParseOperator( this.comboBoxOperator.Text );
	} // SelectedOperator()

	// ------------------------------------------------------------------------------
	private void UpdateControls()
	{
		// Allow components to initialize
		this.tableLayoutPanelMain.SuspendLayout();

		// Show the second value only for ranges
		SpreadsheetGear.FormatConditionOperator conditionOperator = this.SelectedOperator();
		// The combo box's current selection, not the stored condition, drives the layout, so the
		// labels and the second box switch as soon as the user picks an operator.
		switch ( conditionOperator ){
			case SpreadsheetGear.FormatConditionOperator.Between:
			case SpreadsheetGear.FormatConditionOperator.NotBetween:
				// The two labels use different mnemonic letters (V and l), so both text boxes stay
				// reachable by keyboard while both are shown.
				this.labelFormula1.Text = "&Value 1:";
				this.labelFormula2.Text = "Va&lue 2:";
				this.labelFormula2.Visible = true;
				this.textBoxFormula2.Visible = true;
				break;

			default:
				// With a single value the first label drops its number, and the second label and
				// text box are hidden together.
				this.labelFormula1.Text = "&Value:";
				this.labelFormula2.Visible = false;
				this.textBoxFormula2.Visible = false;
				break;
		} // switch()

		// Finish placing components
		this.tableLayoutPanelMain.ResumeLayout();
	} // UpdateControls()


	// ------------------------------------------------------------------------------
	#endregion // Private Instance Methods

	#region Event Handlers

	// ------------------------------------------------------------------------------
	private void OnAnyControlChanged( object sender, System.EventArgs e )
	{
		// Every control change goes to HandleControlChanged with the sender, which ApplyChange
		// compares against the combo box and the formula text boxes.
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

	#region Windows Forms Designer Support Code 

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		this.labelOperator = new System.Windows.Forms.Label();
		this.textBoxFormula1 = new System.Windows.Forms.TextBox();
		this.labelFormula2 = new System.Windows.Forms.Label();
		this.textBoxFormula2 = new System.Windows.Forms.TextBox();
		this.labelFormula1 = new System.Windows.Forms.Label();
		this.comboBoxOperator = new System.Windows.Forms.ComboBox();
		this.tableLayoutPanelMain.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanelMain
		// 
		this.tableLayoutPanelMain.AutoSize = true;
		this.tableLayoutPanelMain.ColumnCount = 1;
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
		this.tableLayoutPanelMain.Controls.Add( this.labelOperator, 0, 1 );
		this.tableLayoutPanelMain.Controls.Add( this.textBoxFormula1, 0, 5 );
		this.tableLayoutPanelMain.Controls.Add( this.labelFormula2, 0, 7 );
		this.tableLayoutPanelMain.Controls.Add( this.textBoxFormula2, 0, 8 );
		this.tableLayoutPanelMain.Controls.Add( this.labelFormula1, 0, 4 );
		this.tableLayoutPanelMain.Controls.Add( this.comboBoxOperator, 0, 2 );
		this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
		this.tableLayoutPanelMain.Location = new System.Drawing.Point( 0, 0 );
		this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding( 0 );
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.RowCount = 9;
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.Size = new System.Drawing.Size( 480, 148 );
		this.tableLayoutPanelMain.TabIndex = 0;
		// 
		// labelOperator
		// 
		this.labelOperator.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this.labelOperator.AutoSize = true;
		this.labelOperator.Location = new System.Drawing.Point( 3, 10 );
		this.labelOperator.Name = "labelOperator";
		this.labelOperator.Size = new System.Drawing.Size( 51, 13 );
		this.labelOperator.TabIndex = 0;
		this.labelOperator.Text = "&Operator:";
		// 
		// textBoxFormula1
		// 
		this.textBoxFormula1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.textBoxFormula1.Location = new System.Drawing.Point( 3, 76 );
		this.textBoxFormula1.Name = "textBoxFormula1";
		this.textBoxFormula1.Size = new System.Drawing.Size( 474, 20 );
		this.textBoxFormula1.TabIndex = 3;
		// 
		// labelFormula2
		// 
		this.labelFormula2.AutoSize = true;
		this.labelFormula2.Location = new System.Drawing.Point( 3, 109 );
		this.labelFormula2.Name = "labelFormula2";
		this.labelFormula2.Size = new System.Drawing.Size( 71, 13 );
		this.labelFormula2.TabIndex = 4;
		this.labelFormula2.Text = "Formula Two:";
		// 
		// textBoxFormula2
		// 
		this.textBoxFormula2.Dock = System.Windows.Forms.DockStyle.Fill;
		this.textBoxFormula2.Location = new System.Drawing.Point( 3, 125 );
		this.textBoxFormula2.Name = "textBoxFormula2";
		this.textBoxFormula2.Size = new System.Drawing.Size( 474, 20 );
		this.textBoxFormula2.TabIndex = 5;
		// 
		// labelFormula1
		// 
		this.labelFormula1.AutoSize = true;
		this.labelFormula1.Location = new System.Drawing.Point( 3, 60 );
		this.labelFormula1.Name = "labelFormula1";
		this.labelFormula1.Size = new System.Drawing.Size( 70, 13 );
		this.labelFormula1.TabIndex = 2;
		this.labelFormula1.Text = "Formula One:";
		// 
		// comboBoxOperator
		// 
		this.comboBoxOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxOperator.FormattingEnabled = true;
		this.comboBoxOperator.Location = new System.Drawing.Point( 3, 26 );
		this.comboBoxOperator.Name = "comboBoxOperator";
		this.comboBoxOperator.Size = new System.Drawing.Size( 124, 21 );
		this.comboBoxOperator.TabIndex = 1;
		this.comboBoxOperator.SelectedIndexChanged += new System.EventHandler( this.OnAnyControlChanged );
		// 
		// PanelCFCellValue
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSize = true;
		this.Controls.Add( this.tableLayoutPanelMain );
		this.Margin = new System.Windows.Forms.Padding( 0 );
		this.Name = "PanelCFCellValue";
		this.Size = new System.Drawing.Size( 480, 480 );
		this.tableLayoutPanelMain.ResumeLayout( false );
		this.tableLayoutPanelMain.PerformLayout();
		this.ResumeLayout( false );
		this.PerformLayout();
	} // InitializeComponent()

	#endregion // Windows Forms Designer Support Code
} // class CellValuePanel

#endregion // SpreadsheetGear.Windows.Forms.ConditionalFormatting namespace
