/*
 * Edits a cell-value conditional format: an operator and one or two formulas. The constructor
 * fills the operator list and attaches a binder to each formula box through setupAutoComplete.
 * LoadFromCondition copies the operator and Formula1 into the controls, and copies Formula2 only
 * for Between and NotBetween. A change to the operator or to either formula rebuilds the whole
 * rule from the current control texts and executes it. doFormat runs from UpdateEnabled when the
 * pane is editable. It relabels the first box and shows or hides the second pair to suit the
 * operator.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal class CellValuePanel : ExplorerView
{
  private ConditionEditorOwner _parent;

  /// <summary>
  /// Binder returned by setupAutoComplete for textBoxFormula1; LoadFromCondition casts it to
  /// ErrorIconBinder to show a formula.
  /// </summary>
  private ControlBinder _textBoxBaseFormula1;

  private ControlBinder _textBoxBaseFormula2;

  private IContainer components;

  private TableLayoutPanel tableLayoutPanelMain;

  private Label labelOperator;

  private TextBox textBoxFormula1;

  private Label labelFormula2;

  private TextBox textBoxFormula2;

  private Label labelFormula1;

  private ComboBox comboBoxOperator;

  public CellValuePanel()
    : this(null)
  {
  }

  internal CellValuePanel(ConditionEditorOwner parent)
    : base(parent != null ? parent.getTaskPane() : null)
  {
    _parent = parent;
    InitializeComponent();
    SpreadsheetUiHelpers.Initialize(comboBoxOperator, SpreadsheetUiHelpers.GetLocalizedOperatorItems(SpreadsheetUiHelpers.FormatConditionOperatorList));
    SetMaxDropDownWidth(comboBoxOperator, SpreadsheetUiHelpers.FormatConditionOperatorList.Length);
    _textBoxBaseFormula1 = setupAutoComplete(textBoxFormula1, labelFormula1, true);
    _textBoxBaseFormula2 = setupAutoComplete(textBoxFormula2, labelFormula2, true);
  }

  internal override void UpdateEnabled()
  {
    Enabled = base.task_pane.is_editable();
    if (Enabled)
    {
      doFormat();
    }
  }

  internal override void LoadFromCondition()
  {
    SpreadsheetUiHelpers.Select(comboBoxOperator, SpreadsheetUiHelpers.GetFormatConditionOperatorString(getIFormatCondition().Operator), true);
    SpreadsheetUiHelpers.UpdateFormulaBar((ErrorIconBinder)_textBoxBaseFormula1, getIFormatCondition().Formula1);
    // For any other operator, textBoxFormula2 keeps whatever text it already holds.
    FormatConditionOperator @operator = getIFormatCondition().Operator;
    if (@operator == FormatConditionOperator.Between || @operator == FormatConditionOperator.NotBetween)
    {
      SpreadsheetUiHelpers.UpdateFormulaBar((ErrorIconBinder)_textBoxBaseFormula2, getIFormatCondition().Formula2);
    }
  }

  internal override void OnControlChanged(object sender)
  {
    Command command = null;
    // Only the operator combo's event is wired in this class; any other sender leaves command
    // null.
    if (sender == comboBoxOperator || sender == textBoxFormula1 || sender == textBoxFormula2)
    {
      command = CreateCommand();
    }

    if (!ExecuteCommand(command))
    {
      RefreshView();
    }
  }

  /// <summary>
  /// Every sender is accepted.
  /// </summary>
  internal override bool IsChangeAllowed(object sender)
  {
    return true;
  }

  internal Command CreateCommand()
  {
    // The rule is rebuilt in full on each change, so operator and Formula1 are always re-sent. For
    // example, with Between, "=1" and "=10", all three are set. After switching to a single-value
    // operator, only the operator and "=1" are set.
    FormatConditionCommand cF = new FormatConditionCommand(base.task_pane.get_active_worksheet(), getIFormatCondition(), FormatConditionType.CellValue);
    cF.SetOperator(getFormatConditionOperator());
    cF.SetFormula1(textBoxFormula1.Text);
    // Reads back the operator just set on the command, so the Between test follows the command's
    // value.
    FormatConditionOperator formatConditionOperator = cF.GetOperator();
    if (formatConditionOperator == FormatConditionOperator.Between || formatConditionOperator == FormatConditionOperator.NotBetween)
    {
      cF.SetFormula2(textBoxFormula2.Text);
    }

    return cF;
  }

  private IFormatCondition getIFormatCondition()
  {
    return _parent.getIFormatCondition();
  }

  private FormatConditionOperator getFormatConditionOperator()
  {
    // The operator comes from the combo's displayed text, so that text must match a string
    // ParseFormatConditionOperator knows.
    return SpreadsheetUiHelpers.ParseFormatConditionOperator(comboBoxOperator.Text);
  }

  private void doFormat()
  {
    // Suspending layout lets the label and visibility changes settle in one layout pass.
    tableLayoutPanelMain.SuspendLayout();
    FormatConditionOperator formatConditionOperator = getFormatConditionOperator();
    if (formatConditionOperator == FormatConditionOperator.Between || formatConditionOperator == FormatConditionOperator.NotBetween)
    {
      // The ampersands set access keys: V for the first value, l for the second.
      labelFormula1.Text = "&Value 1:";
      labelFormula2.Text = "Va&lue 2:";
      labelFormula2.Visible = true;
      textBoxFormula2.Visible = true;
    }
    else
    {
      labelFormula1.Text = "&Value:";
      // Hidden, the second box keeps its text, but CreateCommand does not send it for these
      // operators.
      labelFormula2.Visible = false;
      textBoxFormula2.Visible = false;
    }

    tableLayoutPanelMain.ResumeLayout();
  }

  private void comboBoxOperator_SelectedIndexChanged(object sender, EventArgs e)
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
    this.labelOperator = new System.Windows.Forms.Label();
    this.textBoxFormula1 = new System.Windows.Forms.TextBox();
    this.labelFormula2 = new System.Windows.Forms.Label();
    this.textBoxFormula2 = new System.Windows.Forms.TextBox();
    this.labelFormula1 = new System.Windows.Forms.Label();
    this.comboBoxOperator = new System.Windows.Forms.ComboBox();
    this.tableLayoutPanelMain.SuspendLayout();
    base.SuspendLayout();
    this.tableLayoutPanelMain.AutoSize = true;
    this.tableLayoutPanelMain.ColumnCount = 1;
    this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
    this.tableLayoutPanelMain.Controls.Add(this.labelOperator, 0, 1);
    this.tableLayoutPanelMain.Controls.Add(this.textBoxFormula1, 0, 5);
    this.tableLayoutPanelMain.Controls.Add(this.labelFormula2, 0, 7);
    this.tableLayoutPanelMain.Controls.Add(this.textBoxFormula2, 0, 8);
    this.tableLayoutPanelMain.Controls.Add(this.labelFormula1, 0, 4);
    this.tableLayoutPanelMain.Controls.Add(this.comboBoxOperator, 0, 2);
    this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
    this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
    this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
    this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
    this.tableLayoutPanelMain.RowCount = 9;
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 148);
    this.tableLayoutPanelMain.TabIndex = 0;
    this.labelOperator.Anchor = System.Windows.Forms.AnchorStyles.Left;
    this.labelOperator.AutoSize = true;
    this.labelOperator.Location = new System.Drawing.Point(3, 10);
    this.labelOperator.Name = "labelOperator";
    this.labelOperator.Size = new System.Drawing.Size(51, 13);
    this.labelOperator.TabIndex = 0;
    this.labelOperator.Text = "&Operator:";
    this.textBoxFormula1.Dock = System.Windows.Forms.DockStyle.Fill;
    this.textBoxFormula1.Location = new System.Drawing.Point(3, 76);
    this.textBoxFormula1.Name = "textBoxFormula1";
    this.textBoxFormula1.Size = new System.Drawing.Size(474, 20);
    this.textBoxFormula1.TabIndex = 3;
    this.labelFormula2.AutoSize = true;
    this.labelFormula2.Location = new System.Drawing.Point(3, 109);
    this.labelFormula2.Name = "labelFormula2";
    this.labelFormula2.Size = new System.Drawing.Size(71, 13);
    this.labelFormula2.TabIndex = 4;
    this.labelFormula2.Text = "Formula Two:";
    this.textBoxFormula2.Dock = System.Windows.Forms.DockStyle.Fill;
    this.textBoxFormula2.Location = new System.Drawing.Point(3, 125);
    this.textBoxFormula2.Name = "textBoxFormula2";
    this.textBoxFormula2.Size = new System.Drawing.Size(474, 20);
    this.textBoxFormula2.TabIndex = 5;
    this.labelFormula1.AutoSize = true;
    this.labelFormula1.Location = new System.Drawing.Point(3, 60);
    this.labelFormula1.Name = "labelFormula1";
    this.labelFormula1.Size = new System.Drawing.Size(70, 13);
    this.labelFormula1.TabIndex = 2;
    this.labelFormula1.Text = "Formula One:";
    this.comboBoxOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBoxOperator.FormattingEnabled = true;
    this.comboBoxOperator.Location = new System.Drawing.Point(3, 26);
    this.comboBoxOperator.Name = "comboBoxOperator";
    this.comboBoxOperator.Size = new System.Drawing.Size(124, 21);
    this.comboBoxOperator.TabIndex = 1;
    this.comboBoxOperator.SelectedIndexChanged += new System.EventHandler(comboBoxOperator_SelectedIndexChanged);
    base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
    base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.AutoSize = true;
    base.Controls.Add(this.tableLayoutPanelMain);
    base.Margin = new System.Windows.Forms.Padding(0);
    base.Name = "PanelCFCellValue";
    base.Size = new System.Drawing.Size(480, 480);
    this.tableLayoutPanelMain.ResumeLayout(false);
    this.tableLayoutPanelMain.PerformLayout();
    base.ResumeLayout(false);
    base.PerformLayout();
  }
}
