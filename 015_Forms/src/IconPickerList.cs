/*
 * Lays out the 53 conditional-format icons as picker buttons on a grid eight buttons wide, and
 * gives access to the icon sets of an optional worksheet's workbook. BuildItems places each icon
 * in array order. The first "no icon" entry fills a whole row, and the rest follow eight to a row.
 * ResolveIconIndex maps a column count and the allow flags to an icon index within the 0–52 range
 * of that array.
 */
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using Icon = SpreadsheetGear.Icon;

internal class IconPickerList : IItemSource<IconPickerItem>
{
	// Icons in the order in which they are laid out in the picker.
	static readonly Icon[] icons = new Icon[]
	{
		Icon.NoCellIcon,
		Icon.RedDownArrow,
		Icon.YellowDownInclineArrow,
		Icon.YellowSideArrow,
		Icon.YellowUpInclineArrow,
		Icon.GreenUpArrow,
		Icon.RedTrafficLight,
		Icon.YellowTrafficLight,
		Icon.GreenTrafficLight,
		Icon.GrayDownArrow,
		Icon.GrayDownInclineArrow,
		Icon.GraySideArrow,
		Icon.GrayUpInclineArrow,
		Icon.GrayUpArrow,
		Icon.RedDownTriangle,
		Icon.YellowDash,
		Icon.GreenUpTriangle,
		Icon.RedDiamond,
		Icon.YellowTriangle,
		Icon.RedCrossSymbol,
		Icon.YellowExclamationSymbol,
		Icon.GreenCheckSymbol,
		Icon.RedCross,
		Icon.YellowExclamation,
		Icon.GreenCheck,
		Icon.BlackCircle,
		Icon.GrayCircle,
		Icon.PinkCircle,
		Icon.RedCircle,
		Icon.BlackCircleWithBorder,
		Icon.RedCircleWithBorder,
		Icon.YellowCircle,
		Icon.GreenCircle,
		Icon.ZeroBars,
		Icon.OneBar,
		Icon.TwoBars,
		Icon.ThreeBars,
		Icon.FourBars,
		Icon.SilverStar,
		Icon.HalfGoldStar,
		Icon.GoldStar,
		Icon.RedFlag,
		Icon.YellowFlag,
		Icon.GreenFlag,
		Icon.ZeroFilledBoxes,
		Icon.OneFilledBox,
		Icon.TwoFilledBoxes,
		Icon.ThreeFilledBoxes,
		Icon.FourFilledBoxes,
		Icon.WhiteCircleAllWhiteQuarters,
		Icon.CircleWithThreeWhiteQuarters,
		Icon.CircleWithTwoWhiteQuarters,
		Icon.CircleWithOneWhiteQuarter,
	};

	// Overrides for IItemSource.
	static IconPickerList() {GridSize = new Size(PickerLayout.IconPickerButtonSize * 8 + PickerLayout.DefaultPickerMargin * 2, PickerLayout.IconPickerButtonSize * 8 + PickerLayout.DefaultPickerMargin * 2);}
	/// <summary>
	/// Row 0 holds only the wide entry, and the other 52 icons fill six full rows plus four
	/// buttons. That makes eight rows in all, which matches the 8-by-8 GridSize set in the static
	/// constructor.
	/// </summary>
	internal override List<IconPickerItem> BuildItems()
	{
		List<IconPickerItem> items = new List<IconPickerItem>(icons.Length);
		int x = PickerLayout.DefaultPickerMargin;
		int y = PickerLayout.DefaultPickerMargin;
		int column = 0;
		for (int i = 0; i < icons.Length; i++)
		{
			int width = PickerLayout.IconPickerButtonSize;
			int height = PickerLayout.IconPickerButtonSize;
			if (i == 0)
			{
				// The "no icon" entry takes up a whole row.
				width *= 8;
				// Setting column to 8 makes the increment below reach 9, which forces a wrap, so
				// the next icon starts at the left of row 1.
				column = 8;
			}
			IconPickerItem item = new IconPickerItem(this, i, icons[i]);
			item.Bounds = new Rectangle(x, y, width, height);
			column++;
			// After the eighth button in a row, x returns to the margin and y drops by one button
			// height.
			if (column >= 8)
			{
				column = 0;
				x = PickerLayout.DefaultPickerMargin;
				y += PickerLayout.IconPickerButtonSize;
			}
			else
				x += PickerLayout.IconPickerButtonSize;
			items.Add(item);
		}
		return items;
	}

	internal bool HasWorksheet() {return GetIconSets() != null;}
	/// <summary>
	/// Null when no worksheet is set, which HasWorksheet relies on.
	/// </summary>
	internal IIconSets GetIconSets() {return this.Worksheet == null ? null : this.Worksheet.Workbook.IconSets;}
	internal IWorksheet Worksheet
	{
		get {return this.worksheet;}
		set {this.worksheet = value;}
	}

	internal override int ResolveIconIndex(int columnCount, bool allowNone, bool allowCustom)
	{
		// 52 is the last index in the icons array.
		int result = 52;
		if (columnCount == 0)
		{
			// With a count of zero, the result is 52 when custom is not allowed, otherwise 4 with
			// allowNone and 1 without it.
			if (!allowCustom)
				return result;
			else
				return allowNone ? 4 : 1;
		}
		int rowCount = PickerLayout.MoveIndex(columnCount, 8, 8, allowNone, allowCustom);
		// Any index past 52 wraps back to 0.
		if (rowCount > result)
			rowCount = 0;
		return rowCount;
	}

	IWorksheet worksheet;
}
