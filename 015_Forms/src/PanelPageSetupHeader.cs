/*
 * Lets the user edit the left, center and right header text of a printable object's page setup,
 * and print or preview it. Reset copies the three header strings into multiline text boxes, or
 * clears them when no printable is set. Bind writes back only the header whose text box raised the
 * change. SetPrintable stores the target before calling the base Initialize. UpdateState disables
 * the whole panel while no printable is set.
 */
using SpreadsheetGear.Printing;
using System;
using System.Windows.Forms;

internal class PanelPageSetupHeader : PanelBase
{
	private SpreadsheetGear.IPrintable printable;

	private AppliesToEditor leftHeaderEditor;

	private AppliesToEditor centerHeaderEditor;

	private AppliesToEditor rightHeaderEditor;

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPrint;

	private System.Windows.Forms.Button buttonPrintPreview;

	private System.Windows.Forms.Button buttonPrint;

	private System.Windows.Forms.Label labelLeft;

	private System.Windows.Forms.Label labelCenter;

	private System.Windows.Forms.Label labelRight;

	private System.Windows.Forms.TextBox textBoxLeft;

	private System.Windows.Forms.TextBox textBoxCenter;

	private System.Windows.Forms.TextBox textBoxRight;

	public PanelPageSetupHeader() : this((ParentHost)null)
	{
	}

	internal PanelPageSetupHeader(ParentHost host)
		: base(host)
	{
		this.InitializeComponent();
		// Editors are attached only after InitializeComponent, because the text box fields are
		// null until it creates them.
		leftHeaderEditor = this.AttachEditor(textBoxLeft, false);
		centerHeaderEditor = this.AttachEditor(textBoxCenter, false);
		this.rightHeaderEditor = this.AttachEditor(textBoxRight, false);
	}

	internal override void UpdateState()
	{
		base.UpdateState();
		// The &= keeps a disable already applied by the base, and also disables the panel when
		// there is no printable.
		this.Enabled &= this.HasPrintable();
	}

	internal void SetPrintable(SpreadsheetGear.IPrintable value)
	{
		// The target is stored before Initialize so that the header methods read the new
		// printable.
		printable = value;
		base.Initialize();
	}

	internal override void Reset()
	{
		string leftHeader;
		string centerHeader;
		string rightHeader;
		if (this.HasPrintable())
		{
			leftHeader = GetPageSetup().LeftHeader;
			centerHeader = GetPageSetup().CenterHeader;
			rightHeader = GetPageSetup().RightHeader;
		}
		else
		{
			// Clearing all three boxes keeps text from an earlier target from staying on screen.
			string empty = "";
			rightHeader = empty;
			centerHeader = empty;
			leftHeader = empty;
		}
		textBoxLeft.Text = leftHeader;
		textBoxCenter.Text = centerHeader;
		textBoxRight.Text = rightHeader;
	}

	internal override void Bind(object sender)
	{
		// With no printable, edits stay only in the text boxes. Otherwise the sender picks the
		// single header to write, and any other sender is ignored.
		if (this.HasPrintable())
		{
			if (sender == textBoxLeft)
			{
				GetPageSetup().LeftHeader = textBoxLeft.Text;
			}
			else if (sender == textBoxCenter)
			{
				GetPageSetup().CenterHeader = textBoxCenter.Text;
			}
			else if (sender == textBoxRight)
			{
				GetPageSetup().RightHeader = textBoxRight.Text;
			}
		}
	}

	internal override bool IsValid(object sender)
	{
		// Any header text is accepted, including an empty string.
		return true;
	}

	internal override string HelpText()
	{
		return "Select or enter page setup options";
	}

	private bool HasPrintable()
	{
		return printable != null;
	}

	private SpreadsheetGear.IPageSetup GetPageSetup()
	{
		return PickerLayout.GetPageSetup(printable);
	}

	private void ButtonPrint_Click(object sender, System.EventArgs e)
	{
		// Print and preview pass opposite flag pairs to the shared Print method, both with the
		// current printable.
		this.Print(printable, false, true);
	}

	private void ButtonPrintPreview_Click(object sender, System.EventArgs e)
	{
		this.Print(printable, true, false);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		textBoxLeft = new System.Windows.Forms.TextBox();
		labelLeft = new System.Windows.Forms.Label();
		labelCenter = new System.Windows.Forms.Label();
		textBoxRight = new System.Windows.Forms.TextBox();
		textBoxCenter = new System.Windows.Forms.TextBox();
		labelRight = new System.Windows.Forms.Label();
		this.tableLayoutPanelPrint = new System.Windows.Forms.TableLayoutPanel();
		this.buttonPrintPreview = new System.Windows.Forms.Button();
		buttonPrint = new System.Windows.Forms.Button();
		this.tableLayoutPanelMain.SuspendLayout();
		this.tableLayoutPanelPrint.SuspendLayout();
		this.SuspendLayout();
		this.tableLayoutPanelMain.ColumnCount = 3;
		this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
		this.tableLayoutPanelMain.Controls.Add(textBoxLeft, 0, 1);
		this.tableLayoutPanelMain.Controls.Add(labelLeft, 0, 0);
		this.tableLayoutPanelMain.Controls.Add(labelCenter, 0, 3);
		this.tableLayoutPanelMain.Controls.Add(textBoxRight, 0, 7);
		this.tableLayoutPanelMain.Controls.Add(textBoxCenter, 0, 4);
		this.tableLayoutPanelMain.Controls.Add(labelRight, 0, 6);
		this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelPrint, 2, 0);
		this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
		this.tableLayoutPanelMain.MinimumSize = new System.Drawing.Size(372, 220);
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8);
		this.tableLayoutPanelMain.RowCount = 7;
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333f));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333f));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333f));
		this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
		this.tableLayoutPanelMain.TabIndex = 0;
		textBoxLeft.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxLeft.Location = new System.Drawing.Point(11, 24);
		textBoxLeft.Multiline = true;
		textBoxLeft.Name = "textBoxLeft";
		textBoxLeft.Size = new System.Drawing.Size(362, 132);
		textBoxLeft.TabIndex = 1;
		labelLeft.AutoSize = true;
		labelLeft.Location = new System.Drawing.Point(11, 8);
		labelLeft.Name = "labelLeft";
		labelLeft.Size = new System.Drawing.Size(63, 13);
		labelLeft.TabIndex = 0;
		labelLeft.Text = "&Left Header";
		labelCenter.AutoSize = true;
		labelCenter.Location = new System.Drawing.Point(11, 164);
		labelCenter.Name = "labelCenter";
		labelCenter.Size = new System.Drawing.Size(76, 13);
		labelCenter.TabIndex = 2;
		labelCenter.Text = "&Center Header";
		textBoxRight.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxRight.Location = new System.Drawing.Point(11, 336);
		textBoxRight.Multiline = true;
		textBoxRight.Name = "textBoxRight";
		textBoxRight.Size = new System.Drawing.Size(362, 133);
		textBoxRight.TabIndex = 5;
		textBoxCenter.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxCenter.Location = new System.Drawing.Point(11, 180);
		textBoxCenter.Multiline = true;
		textBoxCenter.Name = "textBoxCenter";
		textBoxCenter.Size = new System.Drawing.Size(362, 132);
		textBoxCenter.TabIndex = 3;
		labelRight.AutoSize = true;
		labelRight.Location = new System.Drawing.Point(11, 320);
		labelRight.Name = "labelRight";
		labelRight.Size = new System.Drawing.Size(70, 13);
		labelRight.TabIndex = 4;
		labelRight.Text = "&Right Header";
		this.tableLayoutPanelPrint.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
		this.tableLayoutPanelPrint.AutoSize = true;
		this.tableLayoutPanelPrint.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelPrint.ColumnCount = 1;
		this.tableLayoutPanelPrint.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
		this.tableLayoutPanelPrint.Controls.Add(this.buttonPrintPreview, 0, 2);
		this.tableLayoutPanelPrint.Controls.Add(buttonPrint, 0, 0);
		this.tableLayoutPanelPrint.Location = new System.Drawing.Point(384, 8);
		this.tableLayoutPanelPrint.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
		this.tableLayoutPanelPrint.Name = "tableLayoutPanelPrint";
		this.tableLayoutPanelPrint.RowCount = 3;
		this.tableLayoutPanelMain.SetRowSpan(this.tableLayoutPanelPrint, 6);
		this.tableLayoutPanelPrint.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
		this.tableLayoutPanelPrint.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		this.tableLayoutPanelPrint.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
		this.tableLayoutPanelPrint.Size = new System.Drawing.Size(85, 63);
		this.tableLayoutPanelPrint.TabIndex = 6;
		this.buttonPrintPreview.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.buttonPrintPreview.AutoSize = true;
		this.buttonPrintPreview.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.buttonPrintPreview.Location = new System.Drawing.Point(3, 37);
		this.buttonPrintPreview.Name = "buttonPrintPreview";
		this.buttonPrintPreview.Size = new System.Drawing.Size(79, 23);
		this.buttonPrintPreview.TabIndex = 1;
		this.buttonPrintPreview.Text = "Print Previe&w";
		this.buttonPrintPreview.UseVisualStyleBackColor = true;
		this.buttonPrintPreview.Click += new System.EventHandler(this.ButtonPrintPreview_Click);
		buttonPrint.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		buttonPrint.AutoSize = true;
		buttonPrint.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		buttonPrint.Location = new System.Drawing.Point(3, 3);
		buttonPrint.Name = "buttonPrint";
		buttonPrint.Size = new System.Drawing.Size(79, 23);
		buttonPrint.TabIndex = 0;
		buttonPrint.Text = "&Print...";
		buttonPrint.UseVisualStyleBackColor = true;
		buttonPrint.Click += new System.EventHandler(ButtonPrint_Click);
		this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.tableLayoutPanelMain);
		this.Name = "PanelPageSetupHeader";
		this.Size = new System.Drawing.Size(480, 480);
		this.tableLayoutPanelMain.ResumeLayout(false);
		this.tableLayoutPanelMain.PerformLayout();
		this.tableLayoutPanelPrint.ResumeLayout(false);
		this.tableLayoutPanelPrint.PerformLayout();
		this.ResumeLayout(false);
	}
}
