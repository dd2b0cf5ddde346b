/*
 * Edits a color-scale conditional format: a scale-type list plus three criterion sub-panels that
 * are created up front. The constructor builds the sub-panels with positions 0 to 2.
 * doVisualArrangement runs when the pane is editable. It places the sub-panels in table rows 5 to
 * 7 the first time and shows the middle one only when the scale has three criteria.
 * LoadFromCondition selects the current scale type and refreshes every sub-panel. Changing the
 * scale type executes a ColorScaleTypeCommand that carries the parsed kind as an int.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal class ConditionEditorContext : ExplorerView
{
  private ConditionEditorOwner _parent;

  /// <summary>
  /// Always holds three sub-panels; list position equals the index passed to each panel.
  /// </summary>
  private List<ColorScaleCriterionPanel> _panelCFColorScaleControlsList;

  private const int _maxNumColorScaleCriterias = 3;

  private IContainer components;

  private TableLayoutPanel tableLayoutPanelMain;

  private Label labelScaleType;

  private ComboBox comboBoxScaleType;

  private Label labelCriteria;

  public ConditionEditorContext()
    : this(null)
  {
  }

  internal ConditionEditorContext(ConditionEditorOwner parent)
    : base(parent != null ? parent.getTaskPane() : null)
  {
    _parent = parent;
    InitializeComponent();
    SpreadsheetUiHelpers.Initialize(comboBoxScaleType, SpreadsheetUiHelpers.GetLocalizedItems(SpreadsheetUiHelpers.ColorScaleTypeList));
    SetMaxDropDownWidth(comboBoxScaleType, SpreadsheetUiHelpers.ColorScaleTypeList.Length);
    _panelCFColorScaleControlsList = new List<ColorScaleCriterionPanel>(3);
    for (int i = 0; i < 3; i++)
    {
      // Each sub-panel receives this context and its position 0, 1 or 2.
      _panelCFColorScaleControlsList.Add(new ColorScaleCriterionPanel(this, i));
    }
  }

  internal override void UpdateEnabled()
  {
    Enabled = base.task_pane.is_editable();
    if (Enabled)
    {
      doVisualArrangement();
    }
  }

  internal override void LoadFromCondition()
  {
    // GetColorScaleTarget uses an as-cast, so it yields null when the color scale is not a
    // ConditionRuleHolder.
    SpreadsheetUiHelpers.Select(comboBoxScaleType, SpreadsheetUiHelpers.GetColorScaleTypeString((ColorScaleKind)GetColorScaleTarget().GetScaleType()), true);
    int count = GetColorScale().ColorScaleCriteria.Count;
    for (int i = 0; i < 3; i++)
    {
      _panelCFColorScaleControlsList[i].RefreshView();
    }
  }

  internal override void OnControlChanged(object sender)
  {
    Command command = null;
    if (sender == comboBoxScaleType)
    {
      ColorScaleTypeCommand colorScale = new ColorScaleTypeCommand(base.task_pane.get_active_worksheet(), GetFormatCondition());
      // The selected kind is passed as its integer enum value.
      colorScale.SetOp((int)getSelectedScaleType());
      command = colorScale;
    }

    if (!ExecuteCommand(command))
    {
      RefreshView();
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal IFormatCondition GetFormatCondition()
  {
    return _parent.getIFormatCondition();
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal IColorScale GetColorScale()
  {
    return GetFormatCondition().ColorScale;
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal ConditionRuleHolder GetColorScaleTarget()
  {
    return GetColorScale() as ConditionRuleHolder;
  }

  [System.Runtime.CompilerServices.SpecialName]
  private ColorScaleKind getSelectedScaleType()
  {
    return SpreadsheetUiHelpers.ParseColorScaleKind(comboBoxScaleType.Text);
  }

  private void doVisualArrangement()
  {
    tableLayoutPanelMain.SuspendLayout();
    int count = GetColorScale().ColorScaleCriteria.Count;
    for (int i = 0; i < 3; i++)
    {
      ColorScaleCriterionPanel panelCFColorScaleControls = _panelCFColorScaleControlsList[i];
      // The middle panel shows only when there are three criteria. With a count of 2, panels 0 and
      // 2 are visible and panel 1 is hidden; with 3, all are shown.
      bool flag = count == 3 || i != 1;
      if (panelCFColorScaleControls.Visible != flag)
      {
        panelCFColorScaleControls.Visible = flag;
      }

      // Panel i goes in row 5 + i with the same tab index, so 0, 1 and 2 map to 5, 6 and 7. A
      // property is set only when it differs.
      int num = 5 + i;
      if (panelCFColorScaleControls.TabIndex != num)
      {
        panelCFColorScaleControls.TabIndex = num;
      }

      // A panel is added only while its row is empty, so repeated calls do not re-add panels
      // already placed.
      if (tableLayoutPanelMain.GetControlFromPosition(0, num) == null)
      {
        if (panelCFColorScaleControls.Dock != DockStyle.Fill)
        {
          panelCFColorScaleControls.Dock = DockStyle.Fill;
        }

        tableLayoutPanelMain.SetColumnSpan(panelCFColorScaleControls, 3);
        tableLayoutPanelMain.Controls.Add(panelCFColorScaleControls, 0, num);
      }
    }

    tableLayoutPanelMain.ResumeLayout();
  }

  private void comboBoxScaleType_SelectedIndexChanged(object sender, EventArgs e)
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

  /// <summary>
  /// The criterion sub-panels are not placed here; doVisualArrangement inserts them into rows 5 to
  /// 7.
  /// </summary>
  private void InitializeComponent()
  {
    this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
    this.labelScaleType = new System.Windows.Forms.Label();
    this.comboBoxScaleType = new System.Windows.Forms.ComboBox();
    this.labelCriteria = new System.Windows.Forms.Label();
    this.tableLayoutPanelMain.SuspendLayout();
    base.SuspendLayout();
    this.tableLayoutPanelMain.AutoSize = true;
    this.tableLayoutPanelMain.ColumnCount = 1;
    this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
    this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20f));
    this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20f));
    this.tableLayoutPanelMain.Controls.Add(this.labelScaleType, 0, 1);
    this.tableLayoutPanelMain.Controls.Add(this.comboBoxScaleType, 0, 2);
    this.tableLayoutPanelMain.Controls.Add(this.labelCriteria, 0, 4);
    this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
    this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
    this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
    this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
    this.tableLayoutPanelMain.RowCount = 8;
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
    this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
    this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 73);
    this.tableLayoutPanelMain.TabIndex = 0;
    this.labelScaleType.Anchor = System.Windows.Forms.AnchorStyles.Left;
    this.labelScaleType.AutoSize = true;
    this.labelScaleType.Location = new System.Drawing.Point(3, 10);
    this.labelScaleType.Name = "labelScaleType";
    this.labelScaleType.Size = new System.Drawing.Size(60, 13);
    this.labelScaleType.TabIndex = 0;
    this.labelScaleType.Text = "&Scale type:";
    this.comboBoxScaleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBoxScaleType.Location = new System.Drawing.Point(3, 26);
    this.comboBoxScaleType.Name = "comboBoxScaleType";
    this.comboBoxScaleType.Size = new System.Drawing.Size(124, 21);
    this.comboBoxScaleType.TabIndex = 1;
    this.comboBoxScaleType.SelectedIndexChanged += new System.EventHandler(comboBoxScaleType_SelectedIndexChanged);
    this.labelCriteria.Anchor = System.Windows.Forms.AnchorStyles.Left;
    this.labelCriteria.AutoSize = true;
    this.labelCriteria.Location = new System.Drawing.Point(3, 60);
    this.labelCriteria.Name = "labelCriteria";
    this.labelCriteria.Size = new System.Drawing.Size(68, 13);
    this.labelCriteria.TabIndex = 2;
    this.labelCriteria.Text = "Color &criteria:";
    base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
    base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.AutoSize = true;
    base.Controls.Add(this.tableLayoutPanelMain);
    base.Margin = new System.Windows.Forms.Padding(0);
    base.Name = "PanelCFColorScale";
    base.Size = new System.Drawing.Size(480, 480);
    this.tableLayoutPanelMain.ResumeLayout(false);
    this.tableLayoutPanelMain.PerformLayout();
    base.ResumeLayout(false);
    base.PerformLayout();
  }
}
