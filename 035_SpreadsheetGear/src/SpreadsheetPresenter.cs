/*
 * Presents a workbook view in spreadsheet mode, reaching the editor host, painter and target
 * through the view's editor painter. Added elements are registered once with the edit manager,
 * attached to the target and repainted when auto-refresh is on; initialization activates and
 * attaches the sheet's current element.
 */
using System.Threading.Tasks;
using SpreadsheetGear.Windows.Controls;

internal class SpreadsheetPresenter : SheetPresenterBase {
	internal SpreadsheetPresenter(EditManager manager) : base(manager) { }

	internal CellEditorHost Host => EditorPainter.EditorHost;

	internal Painter EditorPainter => Workbook.EditorPainter;

	/// <summary>
	/// The cast through object compiles for any View type, so a View that is not a WorkbookView
	/// throws InvalidCastException at runtime.
	/// </summary>
	internal WorkbookView Workbook => (WorkbookView)(object)View;

	#region Overrides

	internal override IEditorTarget Options => Target;

	internal override ViewMode Mode
		=> ViewMode.Spreadsheet;

	internal override void SetActive(bool active) { }

	internal override Task<Element> LoadAsync(IViewContext context, CellRange range)
		=> Manager.LoadElementAsync(context, ShouldAutoRefresh(), false);

	internal override void OffsetRanges(Context context, RangePair pair, out CellRange first, out CellRange second)
	{
		Transformer transformer = context.GetTransformer();
		// Both corners are copied, so the transform below leaves the pair itself unchanged.
		first = pair.FirstCell.Copy();
		second = pair.SecondCell.Copy();
		first.X = transformer.TransformX(first.X);
		first.Y = transformer.TransformY(first.Y);
		second.X = transformer.TransformX(second.X);
		second.Y = transformer.TransformY(second.Y);
	}

	internal override void OnItemAdded(object sender, Element element)
	{
		if (IsSource(sender)) return;

		// The Contains check keeps an element from being added or attached twice.
		if (!Manager.GetElements().Contains(element))
		{
			Manager.AddElement(element);
			// An element raised by the target itself is not attached back to it.
			if (!IsTarget(sender)) Target.Attach(element);

			if (ShouldAutoRefresh()) EditorPainter.Invalidate(true, false, true);
		}
	}

	internal override Task InitializeAsync(IViewContext context)
	{
		// Base initialization is started but not awaited, so the steps below can run before it
		// finishes.
		AwaitExtensions.Forget(base.InitializeAsync(context));
		var element = Sheet.GetCurrentElement();
		EditorPainter.EditorHost.ActivateEditor(element);
		Target.Attach(element);
		Target.Refresh();
		return AwaitExtensions.CompletedTask;
	}

	#endregion

	#region Helper Methods

	private IEditorTarget Target => EditorPainter.EditorTarget;

	private bool IsTarget(object sender) => sender == (object)Target;

	#endregion
}
