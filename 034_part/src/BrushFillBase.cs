/// <summary>
/// Abstract fill painter whose Reset override clears nothing.
/// </summary>
internal abstract class BrushFillBase : FillPainterBase
{
	internal override void Reset()
	{
	}

	protected BrushFillBase()
	{
	}
}
