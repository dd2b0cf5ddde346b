/*
 * Creates the control for a form-control shape, hosted or plain, from the session's workbook host,
 * the render state, the shape and this part's shape index.
 */
using SpreadsheetGear.Shapes;

internal class ShapePart : IFormatRun
{
    internal ShapePart(IEditorSession session) : base(session)
    {
    }

    internal override IMouseHost CreateHostedControl(RenderContext.RenderState state, IShape shape)
    {
        return FormControlShape.CreateHosted(base.GetSession().GetWorkbookHost(), state, shape, base.GetShapeIndex());
    }

    internal override IMouseHost CreateControl(RenderContext.RenderState state, IShape shape)
    {
        return FormControlShape.Create(base.GetSession().GetWorkbookHost(), state, shape, base.GetShapeIndex());
    }
}
