/// <summary>
/// Abstract layout holding Width and Height, with PerformLayout left to subclasses.
/// </summary>
internal abstract class LayoutBase
{
	internal double Width;

	internal double Height;

	internal abstract void PerformLayout();

	protected LayoutBase()
	{
	}
}
