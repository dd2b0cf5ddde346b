/// <summary>
/// A panel with two checkboxes, Locked and Lock text, and a note saying they need worksheet
/// protection. The checkboxes are tied to the shape source by a LockBinding, and ApplyProtection
/// refreshes them from it.
/// </summary>
internal class ProtectionPanel : PanelBase
{
	private ShapeFormatBinding.LockBinding lockBinding;

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

	private System.Windows.Forms.CheckBox checkBoxLocked;

	private System.Windows.Forms.CheckBox checkBoxLockText;

	private System.Windows.Forms.Label labelNotes;

	public ProtectionPanel()
		: this((ParentHost)null)
	{
	}

	internal ProtectionPanel(ParentHost parentHost)
		: base(parentHost)
	{
		InitializeComponent();
		// Created after InitializeComponent, because the binding needs both checkboxes to exist.
		lockBinding = new ShapeFormatBinding.LockBinding(GetShapeSource(), this, checkBoxLocked, checkBoxLockText);
	}

	internal override void ApplyProtection()
	{
		lockBinding.Refresh();
	}

	internal override string GetPanelTitle()
	{
		return "Select protection options";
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
		checkBoxLocked = new System.Windows.Forms.CheckBox();
		labelNotes = new System.Windows.Forms.Label();
		checkBoxLockText = new System.Windows.Forms.CheckBox();
		tableLayoutPanelMain.SuspendLayout();
		SuspendLayout();
		tableLayoutPanelMain.AutoSize = true;
		tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelMain.ColumnCount = 2;
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.Controls.Add(checkBoxLocked, 0, 0);
		tableLayoutPanelMain.Controls.Add(labelNotes, 0, 3);
		tableLayoutPanelMain.Controls.Add(checkBoxLockText, 0, 1);
		tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
		tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8);
		tableLayoutPanelMain.RowCount = 4;
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.Size = new System.Drawing.Size(341, 147);
		tableLayoutPanelMain.TabIndex = 0;
		checkBoxLocked.AutoSize = true;
		checkBoxLocked.Location = new System.Drawing.Point(11, 11);
		checkBoxLocked.Name = "checkBoxLocked";
		checkBoxLocked.Size = new System.Drawing.Size(62, 17);
		checkBoxLocked.TabIndex = 0;
		checkBoxLocked.Text = "&Locked";
		checkBoxLocked.UseVisualStyleBackColor = true;
		labelNotes.AutoSize = true;
		tableLayoutPanelMain.SetColumnSpan(labelNotes, 2);
		labelNotes.Location = new System.Drawing.Point(11, 97);
		labelNotes.Margin = new System.Windows.Forms.Padding(3);
		labelNotes.Name = "labelNotes";
		labelNotes.Size = new System.Drawing.Size(319, 39);
		labelNotes.TabIndex = 2;
		labelNotes.Text = "You must enable worksheet protection in order for these options to\r\ntake affect.  Use the Workbook Explorer to enable and disable \r\nworksheet protection for any worksheet in a workbook.";
		checkBoxLockText.AutoSize = true;
		checkBoxLockText.Location = new System.Drawing.Point(11, 34);
		checkBoxLockText.Name = "checkBoxLockText";
		checkBoxLockText.Size = new System.Drawing.Size(70, 17);
		checkBoxLockText.TabIndex = 1;
		checkBoxLockText.Text = "Lock &text";
		checkBoxLockText.UseVisualStyleBackColor = true;
		AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Controls.Add(tableLayoutPanelMain);
		Name = "PanelShapeRangeProtection";
		Size = new System.Drawing.Size(480, 480);
		tableLayoutPanelMain.ResumeLayout(false);
		tableLayoutPanelMain.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}
}
