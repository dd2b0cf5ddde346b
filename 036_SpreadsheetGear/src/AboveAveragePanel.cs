/*
 * Edits an above- or below-average conditional format rule through a single drop-down list. The
 * constructor fills the list with localized entries from AboveAverageList. LoadFromCondition
 * selects the entry that matches the condition's AboveBelow and NumStdDev values. When the user
 * picks an entry, its text is parsed back into a direction and a deviation count, which go into an
 * AboveAverageCommand for the active worksheet. The condition itself is always fetched through the
 * owner given to the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal class AboveAveragePanel : ExplorerView
{
  private ConditionEditorOwner _parent;

  private IContainer components;

  private TableLayoutPanel tableLayoutPanelMain;

  private Label labelAboveAverage;

  private ComboBox comboBoxAboveAverage;

  public AboveAveragePanel()
    : this(null)
  {
  }

  /// <summary>
  /// The task pane comes from the owner when there is one; a null owner passes a null task pane to
  /// the base.
  /// </summary>
  internal AboveAveragePanel(ConditionEditorOwner parent)
    : base(parent != null ? parent.getTaskPane() : null)
  {
    _parent = parent;
    InitializeComponent();
    SpreadsheetUiHelpers.Initialize(comboBoxAboveAverage, SpreadsheetUiHelpers.GetLocalizedItems(SpreadsheetUiHelpers.AboveAverageList));
    // The entry count of AboveAverageList is the item count used to size the drop-down.
    SetMaxDropDownWidth(comboBoxAboveAverage, SpreadsheetUiHelpers.AboveAverageList.Length);
  }

  internal override void UpdateEnabled()
  {
    Enabled = base.task_pane.is_editable();
    if (Enabled)
    {
      reInit();
    }
  }

  internal override void LoadFromCondition()
  {
    // Each getIAboveAverage call fetches the condition afresh through the owner.
    SpreadsheetUiHelpers.Select(comboBoxAboveAverage, SpreadsheetUiHelpers.GetAboveAverageString(getIAboveAverage().AboveBelow, getIAboveAverage().NumStdDev), true);
  }

  internal override void OnControlChanged(object sender)
  {
    Command command = null;
    if (sender == comboBoxAboveAverage)
    {
      AboveBelow aboveBelow;
      int dev;
      // The displayed text is parsed, not the index, so each entry must round-trip with the
      // strings that GetAboveAverageString produces.
      SpreadsheetUiHelpers.ParseAboveAverageText(comboBoxAboveAverage.Text, out aboveBelow, out dev);
      AboveAverageCommand modifyAboveAverage = new AboveAverageCommand(base.task_pane.get_active_worksheet(), getIFormatCondition());
      modifyAboveAverage.SetAboveBelow(aboveBelow);
      modifyAboveAverage.SetNumStdDev(dev);
      command = modifyAboveAverage;
    }
    // When ExecuteCommand returns false, RefreshView is called.
    if (!ExecuteCommand(command))
    {
      RefreshView();
    }
  }

  /// <summary>
  /// Only changes the condition type to AboveAverageCondition; direction and deviation are left
  /// unset, and the caller executes the command.
  /// </summary>
  internal Command CreateCommand()
  {
    return new FormatConditionCommand(base.task_pane.get_active_worksheet(), getIFormatCondition(), FormatConditionType.AboveAverageCondition);
  }

  private IAboveAverage getIAboveAverage()
  {
    return getIFormatCondition().AboveAverage;
  }

  private IFormatCondition getIFormatCondition()
  {
    return _parent.getIFormatCondition();
  }

  private void reInit()
  {
  }

  private void comboBoxAboveAverage_SelectedIndexChanged(object sender, EventArgs e)
  {
    OnControlChanged(sender);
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
    this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
    this.labelAboveAverage = new System.Windows.Forms.Label();
    this.comboBoxAboveAverage = new System.Windows.Forms.ComboBox();
    this.tableLayoutPanelMain.SuspendLayout();
    base.SuspendLayout();
    this.tableLayoutPanelMain.AutoSize = true;
    this.tableLayoutPanelMain.ColumnCount = 1;
    this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
    this.tableLayoutPanelMain.Controls.Add(this.labelAboveAverage, 0, 1);
    this.tableLayoutPanelMain.Controls.Add(this.comboBoxAboveAverage, 0, 2);
    this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
    this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
    this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
    this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
    this.tableLayoutPanelMain.RowCount = 3;
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
    this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 50);
    this.tableLayoutPanelMain.TabIndex = 0;
    this.labelAboveAverage.Anchor = System.Windows.Forms.AnchorStyles.Left;
    this.labelAboveAverage.AutoSize = true;
    this.labelAboveAverage.Location = new System.Drawing.Point(3, 10);
    this.labelAboveAverage.Name = "labelAboveAverage";
    this.labelAboveAverage.Size = new System.Drawing.Size(76, 13);
    this.labelAboveAverage.TabIndex = 0;
    this.labelAboveAverage.Text = "&Format values:";
    this.comboBoxAboveAverage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBoxAboveAverage.FormattingEnabled = true;
    this.comboBoxAboveAverage.Location = new System.Drawing.Point(3, 26);
    this.comboBoxAboveAverage.Name = "comboBoxAboveAverage";
    this.comboBoxAboveAverage.Size = new System.Drawing.Size(124, 21);
    this.comboBoxAboveAverage.TabIndex = 1;
    this.comboBoxAboveAverage.SelectedIndexChanged += new System.EventHandler(comboBoxAboveAverage_SelectedIndexChanged);
    base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
    base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.AutoSize = true;
    base.Controls.Add(this.tableLayoutPanelMain);
    base.Margin = new System.Windows.Forms.Padding(0);
    base.Name = "PanelCFAboveAverage";
    base.Size = new System.Drawing.Size(480, 480);
    this.tableLayoutPanelMain.ResumeLayout(false);
    this.tableLayoutPanelMain.PerformLayout();
    base.ResumeLayout(false);
    base.PerformLayout();
  }
}
