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
internal class AboveAveragePanel : ConditionPanelBase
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
	private System.Windows.Forms.Label labelAboveAverage = null;

	// ComboBox
	private System.Windows.Forms.ComboBox comboBoxAboveAverage = null;

	#endregion // Class Members

	#endregion // Private Fields

	#region Public Instance Constructors

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the AboveAveragePanel class.
	/// </summary>
	public AboveAveragePanel() : this( null ) { }

	// ------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the AboveAveragePanel class.
	/// </summary>
	internal AboveAveragePanel( ConditionHost host ) : base( host != null ? host.GetEditorContext() : null )
	{
		//
		// Required for Windows Form Designer support
		//
		this.host = host;
		// InitializeComponent creates comboBoxAboveAverage, so it must run before the combo box is
		// filled and sized below.
		this.InitializeComponent();

		// Initialize MinAvgMaxCombo
		ContextMenuHelper.FillList( comboBoxAboveAverage, ContextMenuHelper.GetDisplayNames( ContextMenuHelper.AboveAverageList ) );
		// The drop-down is sized from the length of the same AboveAverageList whose display names
		// FillList just added, so the height matches the number of entries.
		this.SizeDropDown( comboBoxAboveAverage, ContextMenuHelper.AboveAverageList.Length );
	} // AboveAveragePanel()

	#endregion // Public Instance Constructors

	#region Public Instance Methods

	// ------------------------------------------------------------------------------
	internal override void UpdateState()
	{
		// The panel follows the editor context's edit permission, and UpdateControls runs only
		// while editing is allowed; here UpdateControls has no body, so only Enabled changes.
		this.Enabled = this.EditorContext().CanEdit();
		if ( this.Enabled )
			this.UpdateControls();
	}

	// ------------------------------------------------------------------------------
	internal override void LoadValues()
	{
		// Let's set all our controls based on the selected format condition
		ContextMenuHelper.SelectText( comboBoxAboveAverage, ContextMenuHelper.GetAboveAverageText( this.AboveAverage().AboveBelow, this.AboveAverage().NumStdDev ), true );
	}

	// ------------------------------------------------------------------------------
	internal override void ApplyChange( object changedControl )
	{
		// The command stays null unless the combo box raised the change; ExecuteCommand then
		// receives null.
		SpreadsheetGear.Commands.Command command = null;

		// Create command based on which object caused the change
		if ( changedControl == this.comboBoxAboveAverage )
		{
			SpreadsheetGear.AboveBelow aboveBelow;
			int numStdDev;
			// ParseAboveAverageText reverses GetAboveAverageText from LoadValues, turning the
			// combo text back into a direction and a standard deviation count, so both helpers
			// must agree on the text format.
			ContextMenuHelper.ParseAboveAverageText( this.comboBoxAboveAverage.Text, out aboveBelow, out numStdDev );
			// One command carries both the direction and the deviation count, so a single
			// selection updates both properties of the condition together.
			ConditionCommands.SetAboveBelowCommand aboveBelowCommand = new ConditionCommands.SetAboveBelowCommand( this.EditorContext().GetCommandTarget(), this.FormatCondition() );
			aboveBelowCommand.SetAboveBelow( aboveBelow );
			aboveBelowCommand.SetNumStdDev( numStdDev );
			command = aboveBelowCommand;
		}

		// Update the ui with the current state if nothing needs changed.
		if ( this.ExecuteCommand( command ) == false )
			this.RefreshValues();
	} // ApplyChange()

	#endregion // Public Instance Methods

	#region Private Instance Methods

	// ------------------------------------------------------------------------------
	internal SpreadsheetGear.Commands.Command CreateCommand()
	{
		// Builds a command that only sets the condition type to AboveAverageCondition, without
		// direction or deviation values; ApplyChange does not call it.
		return new ConditionCommands.FormatConditionCommand( this.EditorContext().GetCommandTarget(), this.FormatCondition(), SpreadsheetGear.FormatConditionType.AboveAverageCondition );
	} // CreateCommand()


	// ------------------------------------------------------------------------------
	private SpreadsheetGear.IAboveAverage AboveAverage()
	{
		// The AboveAverage object is read fresh from the host's condition on each call, so
		// LoadValues fetches it twice, once per property.
		return this.FormatCondition().AboveAverage;
	} // AboveAverage


	// ------------------------------------------------------------------------------
	private SpreadsheetGear.IFormatCondition FormatCondition()
	{
		// Every read of the condition goes through host, so the panel always works on whichever
		// condition host currently returns.
		return this.host.FormatCondition();
	} // FormatCondition


	// ------------------------------------------------------------------------------
	private void UpdateControls()
	{
	} // UpdateControls()

	#endregion // Private Instance Methods


	#region Event Handlers

	// ------------------------------------------------------------------------------
	private void OnAnyControlChanged( object sender, System.EventArgs e )
	{
		// Every control change goes to the base class's HandleControlChanged with the sender,
		// which ApplyChange later matches by reference against the panel's controls.
		this.HandleControlChanged( sender );
	} // OnAnyControlChanged()

	#endregion // Event Handlers


	#region Dispose

	// ------------------------------------------------------------------------------
	protected override void Dispose( bool disposing )
	{
		// Managed resources are released only on an explicit Dispose, when disposing is true, not
		// during finalization.
		if ( disposing )
		{
			if ( !( this.components == null ) )
			{
				components.Dispose();
			}
		}
		// The base class is always disposed last, whether or not disposing is true.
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
		this.labelAboveAverage = new System.Windows.Forms.Label();
		this.comboBoxAboveAverage = new System.Windows.Forms.ComboBox();
		this.tableLayoutPanelMain.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanelMain
		// 
		this.tableLayoutPanelMain.AutoSize = true;
		this.tableLayoutPanelMain.ColumnCount = 1;
		this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
		this.tableLayoutPanelMain.Controls.Add( this.labelAboveAverage, 0, 1 );
		this.tableLayoutPanelMain.Controls.Add( this.comboBoxAboveAverage, 0, 2 );
		this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
		this.tableLayoutPanelMain.Location = new System.Drawing.Point( 0, 0 );
		this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding( 0 );
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.RowCount = 3;
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
		this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
		this.tableLayoutPanelMain.Size = new System.Drawing.Size( 480, 50 );
		this.tableLayoutPanelMain.TabIndex = 0;
		// 
		// labelAboveAverage
		// 
		this.labelAboveAverage.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this.labelAboveAverage.AutoSize = true;
		this.labelAboveAverage.Location = new System.Drawing.Point( 3, 10 );
		this.labelAboveAverage.Name = "labelAboveAverage";
		this.labelAboveAverage.Size = new System.Drawing.Size( 76, 13 );
		this.labelAboveAverage.TabIndex = 0;
		this.labelAboveAverage.Text = "&Format values:";
		// 
		// comboBoxAboveAverage
		// 
		this.comboBoxAboveAverage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxAboveAverage.FormattingEnabled = true;
		this.comboBoxAboveAverage.Location = new System.Drawing.Point( 3, 26 );
		this.comboBoxAboveAverage.Name = "comboBoxAboveAverage";
		this.comboBoxAboveAverage.Size = new System.Drawing.Size( 124, 21 );
		this.comboBoxAboveAverage.TabIndex = 1;
		this.comboBoxAboveAverage.SelectedIndexChanged += new System.EventHandler( this.OnAnyControlChanged );
		// 
		// PanelCFAboveAverage
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSize = true;
		this.Controls.Add( this.tableLayoutPanelMain );
		this.Margin = new System.Windows.Forms.Padding( 0 );
		this.Name = "PanelCFAboveAverage";
		this.Size = new System.Drawing.Size( 480, 480 );
		this.tableLayoutPanelMain.ResumeLayout( false );
		this.tableLayoutPanelMain.PerformLayout();
		this.ResumeLayout( false );
		this.PerformLayout();
	}

	#endregion // Windows Forms Designer Support Code
}; // class AboveAveragePanel

#endregion // SpreadsheetGear.Windows.Forms.ConditionalFormatting namespace
// --------------------------------------------------------------------------------
