/*
 * A fixed information panel for the conditional-formats node. It holds a heading line and a note
 * on how to add a conditional format, and it has nothing to load or edit.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

internal class PanelConditionalFormats : PanelBase
{
	private IContainer components;
	private TableLayoutPanel tableLayoutPanelMain;
	private Label labelNotes;
	private LineLabel lineLabelConditionalFormats;

	public PanelConditionalFormats() : this(null)
	{
	}

	internal PanelConditionalFormats(ParentHost host) : base(host)
	{
		InitializeComponent_();
	}

	/// <summary>
	/// Empty because no control on this panel reflects a condition.
	/// </summary>
	internal override void LoadFromCondition()
	{
	}

	/// <summary>
	/// Text reported to the host, pointing the user to the context menu rather than to controls
	/// here.
	/// </summary>
	internal override string Description
	{
		get
		{
			return "Right click Conditional Formats for available actions";
		}
	}

	/// <summary>
	/// Disposes the designer container only on an explicit dispose and only when it exists, then
	/// lets the base class finish.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Stacks the heading line in row 0 above the note label in row 1 in a single stretching
	/// column.
	/// </summary>
	private void InitializeComponent_()
	{
		this.tableLayoutPanelMain = new TableLayoutPanel();
		this.labelNotes = new Label();
		this.lineLabelConditionalFormats = new LineLabel();
		this.tableLayoutPanelMain.SuspendLayout();
		base.SuspendLayout();
		this.tableLayoutPanelMain.ColumnCount = 1;
		this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		this.tableLayoutPanelMain.Controls.Add(this.labelNotes, 0, 1);
		this.tableLayoutPanelMain.Controls.Add(this.lineLabelConditionalFormats, 0, 0);
		this.tableLayoutPanelMain.Dock = DockStyle.Fill;
		this.tableLayoutPanelMain.Location = new Point(0, 0);
		this.tableLayoutPanelMain.Margin = new Padding(0);
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.Padding = new Padding(8, 5, 8, 8);
		this.tableLayoutPanelMain.RowCount = 2;
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
		this.tableLayoutPanelMain.Size = new Size(480, 480);
		this.tableLayoutPanelMain.TabIndex = 0;
		this.labelNotes.AutoSize = true;
		this.labelNotes.Location = new Point(11, 29);
		this.labelNotes.Margin = new Padding(3);
		this.labelNotes.Name = "labelNotes";
		this.labelNotes.Size = new Size(231, 13);
		this.labelNotes.TabIndex = 1;
		// The line breaks in the text give the auto-sized label its several lines of instructions.
		this.labelNotes.Text = "To Add a Conditional Format:\r\n\r\n  Right click on \"Conditional Formats\",\r\n\r\n  Choose \"New Conditional Format\".\r\n\r\n  Set conditional format options.";
		this.lineLabelConditionalFormats.Dock = DockStyle.Top;
		this.lineLabelConditionalFormats.Location = new Point(11, 8);
		this.lineLabelConditionalFormats.Name = "lineLabelConditionalFormats";
		this.lineLabelConditionalFormats.Size = new Size(458, 15);
		this.lineLabelConditionalFormats.TabIndex = 0;
		// The heading is excluded from tab order, so keyboard focus skips it.
		this.lineLabelConditionalFormats.TabStop = false;
		this.lineLabelConditionalFormats.Text = "Conditional Formats";
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(this.tableLayoutPanelMain);
		base.Name = "PanelConditionalFormats";
		base.Size = new Size(480, 480);
		this.tableLayoutPanelMain.ResumeLayout(false);
		this.tableLayoutPanelMain.PerformLayout();
		base.ResumeLayout(false);
	}
}
