/// <summary>
/// Holds a group of shapes for a panel that shows no controls. SetGroupShapes stores the
/// IGroupShapes and calls Init, but RefreshView and HandleChange are empty, so nothing is read from
/// or written to the shapes. InitializeComponent only sets the panel's own size and scaling and
/// adds no child controls.
/// </summary>
internal class GroupShapesPanel : PanelBase
{
    SpreadsheetGear.Shapes.IGroupShapes _groupShapes;
    System.ComponentModel.IContainer components;

    public GroupShapesPanel() : this(null) {}

    internal GroupShapesPanel(ParentHost app) : base(app)
    {
        this.InitializeComponent();
    }
    internal void SetGroupShapes(SpreadsheetGear.Shapes.IGroupShapes groupShapes)
    {
        _groupShapes = groupShapes;
        this.Init();
    }
    internal override void RefreshView()
    {
    }
    internal override void HandleChange(object sender)
    {
    }
    internal override string Title
    {
        get{ return "GroupShapes (Debug Build Only)"; }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose( disposing );
    }
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // PanelGroupShapes
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = "PanelGroupShapes";
        this.Size = new System.Drawing.Size(288, 277);
        this.ResumeLayout(false);
    }
    #endregion
}
