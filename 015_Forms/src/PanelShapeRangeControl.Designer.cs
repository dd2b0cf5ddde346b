internal partial class PanelShapeRangeControl : PanelBase
{
    private ShapeFormatBinding.ControlFormatBinding controlFormatBinding;
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.Label labelText;
    private System.Windows.Forms.TextBox textBoxText;
    private System.Windows.Forms.Label labelLinkedCell;
    private System.Windows.Forms.TextBox textBoxLinkedCell;
    private System.Windows.Forms.Label labelListFillRange;
    private System.Windows.Forms.TextBox textBoxListFillRange;
    private System.Windows.Forms.Label labelDropDownLines;
    private System.Windows.Forms.TextBox textBoxDropDownLines;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCheckedValues;
    private LineLabel lineLabelValue;
    private System.Windows.Forms.RadioButton radioButtonUnchecked;
    private System.Windows.Forms.RadioButton radioButtonChecked;
    private System.Windows.Forms.RadioButton radioButtonIndeterminate;
    private LineLabel lineLabelProperties;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelScrollValues;
    private System.Windows.Forms.Label labelMinimum;
    private System.Windows.Forms.Label labelMaximum;
    private System.Windows.Forms.Label labelSmallChange;
    private System.Windows.Forms.Label labelLargeChange;
    private System.Windows.Forms.NumericUpDown numericUpDownMinimum;
    private System.Windows.Forms.NumericUpDown numericUpDownMaximum;
    private System.Windows.Forms.NumericUpDown numericUpDownSmallChange;
    private System.Windows.Forms.NumericUpDown numericUpDownLargeChange;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        lineLabelValue = new LineLabel();
        labelText = new System.Windows.Forms.Label();
        textBoxText = new System.Windows.Forms.TextBox();
        labelLinkedCell = new System.Windows.Forms.Label();
        textBoxLinkedCell = new System.Windows.Forms.TextBox();
        labelListFillRange = new System.Windows.Forms.Label();
        textBoxListFillRange = new System.Windows.Forms.TextBox();
        labelDropDownLines = new System.Windows.Forms.Label();
        textBoxDropDownLines = new System.Windows.Forms.TextBox();
        lineLabelProperties = new LineLabel();
        tableLayoutPanelCheckedValues = new System.Windows.Forms.TableLayoutPanel();
        radioButtonUnchecked = new System.Windows.Forms.RadioButton();
        radioButtonChecked = new System.Windows.Forms.RadioButton();
        radioButtonIndeterminate = new System.Windows.Forms.RadioButton();
        tableLayoutPanelScrollValues = new System.Windows.Forms.TableLayoutPanel();
        labelMinimum = new System.Windows.Forms.Label();
        labelMaximum = new System.Windows.Forms.Label();
        labelSmallChange = new System.Windows.Forms.Label();
        labelLargeChange = new System.Windows.Forms.Label();
        numericUpDownMinimum = new System.Windows.Forms.NumericUpDown();
        numericUpDownMaximum = new System.Windows.Forms.NumericUpDown();
        numericUpDownSmallChange = new System.Windows.Forms.NumericUpDown();
        numericUpDownLargeChange = new System.Windows.Forms.NumericUpDown();
        tableLayoutPanelMain.SuspendLayout();
        tableLayoutPanelCheckedValues.SuspendLayout();
        tableLayoutPanelScrollValues.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownMinimum).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownMaximum).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownSmallChange).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownLargeChange).BeginInit();
        SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        tableLayoutPanelMain.ColumnCount = 3;
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
        tableLayoutPanelMain.Controls.Add(lineLabelValue, 0, 9);
        tableLayoutPanelMain.Controls.Add(labelText, 0, 1);
        tableLayoutPanelMain.Controls.Add(textBoxText, 1, 1);
        tableLayoutPanelMain.Controls.Add(labelLinkedCell, 0, 3);
        tableLayoutPanelMain.Controls.Add(textBoxLinkedCell, 1, 3);
        tableLayoutPanelMain.Controls.Add(labelListFillRange, 0, 5);
        tableLayoutPanelMain.Controls.Add(textBoxListFillRange, 1, 5);
        tableLayoutPanelMain.Controls.Add(labelDropDownLines, 0, 7);
        tableLayoutPanelMain.Controls.Add(textBoxDropDownLines, 1, 7);
        tableLayoutPanelMain.Controls.Add(lineLabelProperties, 0, 0);
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelCheckedValues, 0, 10);
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelScrollValues, 0, 11);

        tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        tableLayoutPanelMain.MinimumSize = new System.Drawing.Size(280, 220);
        tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8);
        tableLayoutPanelMain.RowCount = 13;
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
        tableLayoutPanelMain.TabIndex = 0;
        // 
        // lineLabelValue
        // 
        tableLayoutPanelMain.SetColumnSpan(lineLabelValue, 3);
        lineLabelValue.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelValue.Location = new System.Drawing.Point(11, 166);
        lineLabelValue.Name = "lineLabelValue";
        lineLabelValue.Size = new System.Drawing.Size(458, 15);
        lineLabelValue.TabIndex = 9;
        lineLabelValue.TabStop = false;
        lineLabelValue.Text = "Value";
        // 
        // labelText
        // 
        labelText.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        labelText.AutoSize = true;
        labelText.Location = new System.Drawing.Point(11, 35);
        labelText.Name = "labelText";
        labelText.Size = new System.Drawing.Size(86, 13);
        labelText.TabIndex = 1;
        labelText.Text = "&Text:";
        // 
        // textBoxText
        // 
        textBoxText.Dock = System.Windows.Forms.DockStyle.Fill;
        textBoxText.Location = new System.Drawing.Point(103, 32);
        textBoxText.Name = "textBoxText";
        textBoxText.Size = new System.Drawing.Size(351, 20);
        textBoxText.TabIndex = 2;
        // 
        // labelLinkedCell
        // 
        labelLinkedCell.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelLinkedCell.AutoSize = true;
        labelLinkedCell.Location = new System.Drawing.Point(11, 66);
        labelLinkedCell.Name = "labelLinkedCell";
        labelLinkedCell.Size = new System.Drawing.Size(46, 13);
        labelLinkedCell.TabIndex = 3;
        labelLinkedCell.Text = "&Cell link:";
        // 
        // textBoxLinkedCell
        // 
        textBoxLinkedCell.Dock = System.Windows.Forms.DockStyle.Fill;
        textBoxLinkedCell.Location = new System.Drawing.Point(103, 63);
        textBoxLinkedCell.Name = "textBoxLinkedCell";
        textBoxLinkedCell.Size = new System.Drawing.Size(351, 20);
        textBoxLinkedCell.TabIndex = 4;
        // 
        // labelListFillRange
        // 
        labelListFillRange.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelListFillRange.AutoSize = true;
        labelListFillRange.Location = new System.Drawing.Point(11, 97);
        labelListFillRange.Name = "labelListFillRange";
        labelListFillRange.Size = new System.Drawing.Size(64, 13);
        labelListFillRange.TabIndex = 5;
        labelListFillRange.Text = "&Input range:";
        // 
        // textBoxListFillRange
        // 
        textBoxListFillRange.Dock = System.Windows.Forms.DockStyle.Fill;
        textBoxListFillRange.Location = new System.Drawing.Point(103, 94);
        textBoxListFillRange.Name = "textBoxListFillRange";
        textBoxListFillRange.Size = new System.Drawing.Size(351, 20);
        textBoxListFillRange.TabIndex = 6;
        // 
        // labelDropDownLines
        // 
        labelDropDownLines.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelDropDownLines.AutoSize = true;
        labelDropDownLines.Location = new System.Drawing.Point(11, 128);
        labelDropDownLines.Name = "labelDropDownLines";
        labelDropDownLines.Size = new System.Drawing.Size(86, 13);
        labelDropDownLines.TabIndex = 7;
        labelDropDownLines.Text = "&Drop down lines:";
        // 
        // textBoxDropDownLines
        // 
        textBoxDropDownLines.Location = new System.Drawing.Point(103, 125);
        textBoxDropDownLines.Name = "textBoxDropDownLines";
        textBoxDropDownLines.Size = new System.Drawing.Size(80, 20);
        textBoxDropDownLines.TabIndex = 8;
        // 
        // lineLabelProperties
        // 
        tableLayoutPanelMain.SetColumnSpan(lineLabelProperties, 3);
        lineLabelProperties.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelProperties.Location = new System.Drawing.Point(11, 11);
        lineLabelProperties.Name = "lineLabelProperties";
        lineLabelProperties.Size = new System.Drawing.Size(458, 15);
        lineLabelProperties.TabIndex = 0;
        lineLabelProperties.TabStop = false;
        lineLabelProperties.Text = "Properties";
        // 
        // tableLayoutPanelCheckedValues
        // 
        tableLayoutPanelCheckedValues.AutoSize = true;
        tableLayoutPanelCheckedValues.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelCheckedValues.ColumnCount = 1;
        tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelCheckedValues, 3);
        tableLayoutPanelCheckedValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelCheckedValues.Controls.Add(radioButtonUnchecked, 0, 0);
        tableLayoutPanelCheckedValues.Controls.Add(radioButtonChecked, 0, 1);
        tableLayoutPanelCheckedValues.Controls.Add(radioButtonIndeterminate, 0, 2);
        tableLayoutPanelCheckedValues.Location = new System.Drawing.Point(11, 187);
        tableLayoutPanelCheckedValues.Name = "tableLayoutPanelCheckedValues";
        tableLayoutPanelCheckedValues.RowCount = 3;
        tableLayoutPanelCheckedValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelCheckedValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelCheckedValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelCheckedValues.Size = new System.Drawing.Size(95, 69);
        tableLayoutPanelCheckedValues.TabIndex = 10;
        // 
        // radioButtonUnchecked
        // 
        radioButtonUnchecked.AutoSize = true;
        radioButtonUnchecked.Location = new System.Drawing.Point(3, 3);
        radioButtonUnchecked.Name = "radioButtonUnchecked";
        radioButtonUnchecked.Size = new System.Drawing.Size(81, 17);
        radioButtonUnchecked.TabIndex = 0;
        radioButtonUnchecked.TabStop = true;
        radioButtonUnchecked.Text = "&Unchecked";
        radioButtonUnchecked.UseVisualStyleBackColor = true;
        // 
        // radioButtonChecked
        // 
        radioButtonChecked.AutoSize = true;
        radioButtonChecked.Location = new System.Drawing.Point(3, 26);
        radioButtonChecked.Name = "radioButtonChecked";
        radioButtonChecked.Size = new System.Drawing.Size(68, 17);
        radioButtonChecked.TabIndex = 1;
        radioButtonChecked.TabStop = true;
        radioButtonChecked.Text = "C&hecked";
        radioButtonChecked.UseVisualStyleBackColor = true;
        // 
        // radioButtonIndeterminate
        // 
        radioButtonIndeterminate.AutoSize = true;
        radioButtonIndeterminate.Location = new System.Drawing.Point(3, 49);
        radioButtonIndeterminate.Name = "radioButtonIndeterminate";
        radioButtonIndeterminate.Size = new System.Drawing.Size(89, 17);
        radioButtonIndeterminate.TabIndex = 2;
        radioButtonIndeterminate.TabStop = true;
        radioButtonIndeterminate.Text = "I&ndeterminate";
        radioButtonIndeterminate.UseVisualStyleBackColor = true;
        // 
        // tableLayoutPanelScrollValues
        // 
        tableLayoutPanelScrollValues.AutoSize = true;
        tableLayoutPanelScrollValues.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelScrollValues.ColumnCount = 2;
        tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelScrollValues, 3);
        tableLayoutPanelScrollValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelScrollValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelScrollValues.Controls.Add(labelMinimum, 0, 0);
        tableLayoutPanelScrollValues.Controls.Add(labelMaximum, 0, 1);
        tableLayoutPanelScrollValues.Controls.Add(labelSmallChange, 0, 2);
        tableLayoutPanelScrollValues.Controls.Add(labelLargeChange, 0, 3);
        tableLayoutPanelScrollValues.Controls.Add(numericUpDownMinimum, 1, 0);
        tableLayoutPanelScrollValues.Controls.Add(numericUpDownMaximum, 1, 1);
        tableLayoutPanelScrollValues.Controls.Add(numericUpDownSmallChange, 1, 2);
        tableLayoutPanelScrollValues.Controls.Add(numericUpDownLargeChange, 1, 3);
        tableLayoutPanelScrollValues.Location = new System.Drawing.Point(11, 262);
        tableLayoutPanelScrollValues.Name = "tableLayoutPanelScrollValues";
        tableLayoutPanelScrollValues.RowCount = 4;
        tableLayoutPanelScrollValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelScrollValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelScrollValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelScrollValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelScrollValues.Size = new System.Drawing.Size(169, 104);
        tableLayoutPanelScrollValues.TabIndex = 11;
        // 
        // labelMinimum
        // 
        labelMinimum.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelMinimum.AutoSize = true;
        labelMinimum.Location = new System.Drawing.Point(3, 6);
        labelMinimum.Name = "labelMinimum";
        labelMinimum.Size = new System.Drawing.Size(51, 13);
        labelMinimum.TabIndex = 0;
        labelMinimum.Text = "&Minimum:";
        // 
        // labelMaximum
        // 
        labelMaximum.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelMaximum.AutoSize = true;
        labelMaximum.Location = new System.Drawing.Point(3, 32);
        labelMaximum.Name = "labelMaximum";
        labelMaximum.Size = new System.Drawing.Size(54, 13);
        labelMaximum.TabIndex = 2;
        labelMaximum.Text = "Ma&ximum:";
        // 
        // labelSmallChange
        // 
        labelSmallChange.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelSmallChange.AutoSize = true;
        labelSmallChange.Location = new System.Drawing.Point(3, 58);
        labelSmallChange.Name = "labelSmallChange";
        labelSmallChange.Size = new System.Drawing.Size(75, 13);
        labelSmallChange.TabIndex = 4;
        labelSmallChange.Text = "&Small Change:";
        // 
        // labelLargeChange
        // 
        labelLargeChange.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelLargeChange.AutoSize = true;
        labelLargeChange.Location = new System.Drawing.Point(3, 84);
        labelLargeChange.Name = "labelLargeChange";
        labelLargeChange.Size = new System.Drawing.Size(77, 13);
        labelLargeChange.TabIndex = 6;
        labelLargeChange.Text = "&Large Change:";
        // 
        // numericUpDownMinimum
        // 
        numericUpDownMinimum.Location = new System.Drawing.Point(86, 3);
        numericUpDownMinimum.Maximum = new decimal(new int[] { 30000, 0, 0, 0 });
        numericUpDownMinimum.Name = "numericUpDownMinimum";
        numericUpDownMinimum.Size = new System.Drawing.Size(80, 20);
        numericUpDownMinimum.TabIndex = 1;
        // 
        // numericUpDownMaximum
        // 
        numericUpDownMaximum.Location = new System.Drawing.Point(86, 29);
        numericUpDownMaximum.Maximum = new decimal(new int[] { 30000, 0, 0, 0 });
        numericUpDownMaximum.Name = "numericUpDownMaximum";
        numericUpDownMaximum.Size = new System.Drawing.Size(80, 20);
        numericUpDownMaximum.TabIndex = 3;
        // 
        // numericUpDownSmallChange
        // 
        numericUpDownSmallChange.Location = new System.Drawing.Point(86, 55);
        numericUpDownSmallChange.Maximum = new decimal(new int[] { 30000, 0, 0, 0 });
        numericUpDownSmallChange.Name = "numericUpDownSmallChange";
        numericUpDownSmallChange.Size = new System.Drawing.Size(80, 20);
        numericUpDownSmallChange.TabIndex = 5;
        // 
        // numericUpDownLargeChange
        // 
        numericUpDownLargeChange.Location = new System.Drawing.Point(86, 81);
        numericUpDownLargeChange.Maximum = new decimal(new int[] { 30000, 0, 0, 0 });
        numericUpDownLargeChange.Name = "numericUpDownLargeChange";
        numericUpDownLargeChange.Size = new System.Drawing.Size(80, 20);
        numericUpDownLargeChange.TabIndex = 7;
        // 
        // PanelShapeRangeControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(tableLayoutPanelMain);
        Name = "PanelShapeRangeControl";
        Size = new System.Drawing.Size(480, 480);
        tableLayoutPanelMain.ResumeLayout(false);
        tableLayoutPanelMain.PerformLayout();
        tableLayoutPanelCheckedValues.ResumeLayout(false);
        tableLayoutPanelCheckedValues.PerformLayout();
        tableLayoutPanelScrollValues.ResumeLayout(false);
        tableLayoutPanelScrollValues.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownMinimum).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownMaximum).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownSmallChange).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownLargeChange).EndInit();
        ResumeLayout(false);
    }

    #endregion
}
