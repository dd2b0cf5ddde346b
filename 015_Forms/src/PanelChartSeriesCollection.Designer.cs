using System.Windows.Forms;

internal class PanelChartSeriesCollection : PanelBase
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.Label labelNotes;
    private LineLabel lineLabelSeriesCollection;

    public PanelChartSeriesCollection()
        : this(null)
    {
    }

    internal PanelChartSeriesCollection(ParentHost parentHost)
        : base(parentHost)
    {
        this.InitializeComponent();
    }

    internal override void RefreshValues()
    {
    }

    internal override void HandleForeignInput(object thing)
    {
    }

    internal override string HelpText
    {
        get
        {
            return "Right click Series for available actions";
        }
    }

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
        this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        this.labelNotes = new System.Windows.Forms.Label();
        this.lineLabelSeriesCollection = new LineLabel();
        this.tableLayoutPanelMain.SuspendLayout();
        this.SuspendLayout();

        this.tableLayoutPanelMain.ColumnCount = 1;
        this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelMain.Controls.Add(this.labelNotes, 0, 1);
        this.tableLayoutPanelMain.Controls.Add(this.lineLabelSeriesCollection, 0, 0);
        this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        this.tableLayoutPanelMain.RowCount = 2;
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.TabIndex = 0;

        this.labelNotes.AutoSize = true;
        this.labelNotes.Location = new System.Drawing.Point(11, 29);
        this.labelNotes.Margin = new System.Windows.Forms.Padding(3);
        this.labelNotes.Name = "labelNotes";
        this.labelNotes.Size = new System.Drawing.Size(172, 91);
        this.labelNotes.TabIndex = 1;
        this.labelNotes.Text = "To Add a Series:\r\n\r\n  Right click on \"Series\",\r\n\r\n  Choose \"New Series\".\r\n\r\n  Set series options.";

        this.lineLabelSeriesCollection.Dock = System.Windows.Forms.DockStyle.Top;
        this.lineLabelSeriesCollection.Location = new System.Drawing.Point(11, 8);
        this.lineLabelSeriesCollection.Name = "lineLabelSeriesCollection";
        this.lineLabelSeriesCollection.Size = new System.Drawing.Size(458, 15);
        this.lineLabelSeriesCollection.TabIndex = 0;
        this.lineLabelSeriesCollection.TabStop = false;
        this.lineLabelSeriesCollection.Text = "Series collection";
        
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Name = "PanelChartSeriesCollection";
        this.Size = new System.Drawing.Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

}
