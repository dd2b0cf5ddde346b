/// <summary>
/// An editor session that builds the parts for a workbook view: a CellPart over the cell host, a
/// ShapePart for form-control shapes, a ShapeImageNode for text and a NodeFactory for pictures.
/// Each of the Default, Fill, Line, Text and Picture kinds gets its own PartView over the session's
/// renderer. Every other kind returns null, so callers must handle a missing view.
/// </summary>
internal class WorkbookViewSession : IEditorSession
{
    internal WorkbookViewSession(IHostContext context) : base(context)
    {
    }

    internal override ICellPart CreateCellPart()
    {
        return new CellPart(base.GetCellHost(), this);
    }

    internal override PartView CreateTypedPart(PartKind kind)
    {
        switch (kind)
        {
            case PartKind.Default:
                return new DefaultPartView(base.GetRenderer(), this);
            case PartKind.Fill:
                return new FillPartView(base.GetRenderer(), this);
            case PartKind.Line:
                return new LinePartView(base.GetRenderer(), this);
            case PartKind.Text:
                return new TextPartView(base.GetRenderer(), this);
            case PartKind.Picture:
                return new PicturePartView(base.GetRenderer(), this);
            case PartKind.FillPattern:
            case PartKind.LineArrow:
            case PartKind.TextEffect:
            case PartKind.PictureEffect:
                return null;
            default:
                return null;
        }
    }

    internal override IFormatRun CreateShapePart()
    {
        return new ShapePart(this);
    }

    internal override CollectionBase CreateTextPart()
    {
        return new ShapeImageNode(base.GetNodeOwner());
    }

    internal override WorkbookHost CreatePicturePart()
    {
        return new NodeFactory(base.GetWorkbookContext(), this);
    }
}
