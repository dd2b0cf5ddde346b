/// <summary>
/// Popup with a row height of 9 that disallows selection and creates sub-entries only for non-root
/// requests. It hit-tests a row through an evaluation context, which is released even when the test
/// throws.
/// </summary>
internal class PopupItem : PopupBase
{
	internal PopupItem(ControlHost host) : base(host)
	{
	}

	internal override float RowHeight
	{
		get {return 9f;}
	}

	internal override bool AllowsSelection
	{
		get {return false;}
	}

	internal override EntryBase CreateSubItem(bool isRoot)
	{
		if (!isRoot)
			return new SubEntry(base.GetChildFactory());
		return null;
	}

	internal override bool EvaluateCondition(PopupBase.Row row, Evaluator evaluator, int x, int y)
	{
		EvaluationContext context = evaluator.CreateContext();
		try
		{
			context.SetTarget(row.GetTarget());
			return context.HitTest(x, y);
		}
		finally
		{
			context.Release();
		}
	}
}
