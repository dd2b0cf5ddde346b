/*
 * Stores one cell's icon and its index as a small value type; "no icon" means Icon is NoCellIcon
 * and the index is zero.
 */
using SpreadsheetGear;

internal struct CellIcon
{

	internal static readonly CellIcon Empty;

	internal SpreadsheetGear.Icon Icon;

	internal int IconIndex;

	static CellIcon()
	{
		// Reset is still called because default(CellIcon) only zeroes the fields.
		CellIcon.Empty = default(CellIcon);
		CellIcon.Empty.Reset();
	}

	internal bool HasIcon()
	{
		return this.Icon != SpreadsheetGear.Icon.NoCellIcon;
	}

	internal void CopyFrom(CellIcon source)
	{
		this.Icon = source.Icon;
		this.IconIndex = source.IconIndex;
	}

	internal void Reset()
	{
		this.Icon = SpreadsheetGear.Icon.NoCellIcon;
		this.IconIndex = 0;
	}
}
