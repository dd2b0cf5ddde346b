/*
 * Async document workflow run against an IViewContext: checking whether it can open, beginning,
 * closing, evaluating, verifying and applying. Cursor and RenderHelper values are resolved
 * synchronously.
 */
using System;


using System.Threading.Tasks;

using SpreadsheetGear;



internal interface IDocumentService

{

    Task<bool> CanOpen(IViewContext context);

    Task Begin(IViewContext context);

    Task Close(IViewContext context);

    /// <summary>
    /// The bool and the ChartAccessor come back together in one Tuple, because a Task can carry
    /// only a single result.
    /// </summary>
    Task<Tuple<bool, ChartAccessor>> Evaluate(IViewContext context, RenderHelper helper, Cursor cursor, ChartAccessor accessor, bool flag);

    RenderHelper GetTarget(IViewContext context, int index);

    Cursor Normalize(Cursor cursor);

    Task<bool> Verify(IViewContext context, RenderHelper helper);

    Task Apply(IViewContext context, LockReleaseReason reason);

    bool IsEmpty(Cursor cursor);

}
