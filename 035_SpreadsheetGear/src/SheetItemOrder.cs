/*
 * Pairs a worksheet with a shape placement so sheet items can be sorted. SetPlacement must run
 * before any position or ordering call, because those read the placement. CompareTo orders by left
 * plus top, then workbook name, sheet index, column and row.
 */
using System;
using System.Linq;

internal struct SheetItemOrder : IComparable<SheetItemOrder>
{
	internal SheetItemOrder(Worksheet2 inK)
	{
		this.worksheet = inK;
		this.placement = null;
	}
	internal void SetPlacement(Worksheet2.ShapePlacement inV)
	{
		this.placement = inV;
	}
	public SpreadsheetGear.IWorksheet Worksheet()
	{
		return this.worksheet;
	}
	public int Column()
	{
		return this.placement.Column();
	}
	public int Row()
	{
		return this.placement.Row();
	}
	public double Left()
	{
		return this.placement.Left().Value();
	}
	public double Top()
	{
		return this.placement.Top().Value();
	}
	public double SortKey()
	{
		// Left 10 and Top 20 give 30, the same as Left 20 and Top 10, so such items tie here and
		// fall to the later keys.
		return this.Left() + this.Top();
	}
	public int CompareTo(SheetItemOrder other)
	{
		int num = 1;
		// num is fixed at 1, so num2 is always 1 and every result keeps ascending order.
		int num2 = (num == 0) ? -1 : 1;
		double num3 = this.SortKey();
		double num4 = other.SortKey();
		if (num3 > num4)
		{
			return num2;
		}
		if (num3 < num4)
		{
			return -num2;
		}
		if (this.Worksheet().Workbook != other.Worksheet().Workbook)
		{
			return this.Worksheet().Workbook.Name.CompareTo(other.Worksheet().Workbook.Name) * num2;
		}
		if (this.Worksheet().Index > other.Worksheet().Index)
		{
			return num2;
		}
		if (this.Worksheet().Index < other.Worksheet().Index)
		{
			return -num2;
		}
		if (this.Column() > other.Column())
		{
			return num2;
		}
		if (this.Column() < other.Column())
		{
			return -num2;
		}
		if (this.Row() > other.Row())
		{
			return num2;
		}
		if (this.Row() < other.Row())
		{
			return -num2;
		}
		return 0;
	}
	private Worksheet2 worksheet;
	private Worksheet2.ShapePlacement placement;
}
