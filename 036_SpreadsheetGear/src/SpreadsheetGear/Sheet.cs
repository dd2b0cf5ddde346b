namespace SpreadsheetGear
{

	//==========================================================================================
	/// <summary>
	/// A worksheet or chart sheet.
	/// </summary>
	public partial interface ISheet : IModule, IPrintable
	{
	}
}

//==========================================================================================
/// <summary>
/// Sheet module built on the common sheet base.
/// </summary>
internal class SheetModule : SheetBase, SpreadsheetGear.IModule, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable
{
	/// <summary>
	/// The sheet object is passed to SheetBase unchanged; this constructor adds no state or checks
	/// of its own.
	/// </summary>
	internal SheetModule(SheetObject sheetObject) : base(sheetObject)
	{
	}
}
