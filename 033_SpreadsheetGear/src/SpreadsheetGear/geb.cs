using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

[Flags]
internal enum ExportOptions
{
	None = 0,
	Headers = 1,
	Formats = 2,
	Values = 4,
	/// <summary>
	/// HeadersAndFormats is the bitwise OR of Headers (1) and Formats (2). It must stay at 3 so
	/// that a HasFlag test for either bit succeeds on the combined value.
	/// </summary>
	HeadersAndFormats = 3
}

internal enum ExportFormat
{
	Default = 0,
	Text = 1,
	Csv = 2,
	Html = 3,
	Pdf = 4,
	Xml = 5,
	Json = 6
}

internal delegate void SimpleEventHandler(object sender, EventArgs e);

internal delegate void CancelEventHandler(object sender, System.ComponentModel.CancelEventArgs e);

[Flags]
internal enum CellBorderFlags
{
	None = 0,
	Left = 1,
	Right = 2,
	Top = 4,
	Bottom = 8
}

internal enum SortState
{
	NoSort = 0,
	Ascending = 1,
	Descending = 2
}

internal enum ChartType2
{
	Unknown = 0,
	Line = 1,
	/// <summary>
	/// Linear has the same value as Line, so the two names are interchangeable and a value of 1
	/// converts back to whichever name ToString picks first. Adding a member between them changes
	/// nothing, but giving Linear its own value would make the two names stop matching.
	/// </summary>
	Linear = 1,
	Column = 2,
	Bar = 3
}

internal enum Orientation
{
	Horizontal = 0,
	Vertical = 1,
	Diagonal = 2
}

internal enum ErrorCode
{
	/// <summary>
	/// Unspecified is negative so that it stays apart from NoError (0) and from the positive error
	/// codes. Tests such as "code &gt; 0" treat it as not being an error.
	/// </summary>
	Unspecified = -1,
	NoError = 0,
	DivideByZero = 1,
	InvalidValue = 2,
	InvalidReference = 3,
	InvalidName = 4,
	InvalidNumber = 5,
	NotAvailable = 6,
	NullIntersection = 7
}

[Flags]
internal enum BorderStyles
{
	None = 0,
	Top = 1,
	Bottom = 2,
	Left = 4,
	Right = 8,
	Inside = 16,
	Outside = 32,
	Header = 64,
	Footer = 128,
	/// <summary>
	/// All is 255, which sets every bit from Top (1) through Footer (128). A new flag at 256 or
	/// above would not be included in All unless this value is widened as well.
	/// </summary>
	All = 255
}

internal enum ViewState
{
	Normal = 0,
	Minimized = 1,
	Maximized = 2,
	Hidden = 3
}

[Flags]
internal enum ViewOptions2
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option3 = 4,
	Option4 = 8,
	Option5 = 16,
	Option6 = 32,
	Option7 = 64,
	Option8 = 128,
	Option9 = 256,
	Option10 = 512,
	Option11 = 1024,
	Option12 = 2048,
	Option13 = 4096,
	Option14 = 8192,
	Option15 = 16384,
	Option16 = 32768,
	Option17 = 65536,
	Option18 = 131072,
	Option19 = 262144,
	Option20 = 524288,
	Option21 = 1048576,
	/// <summary>
	/// 378 is 2 + 8 + 16 + 32 + 64 + 256, which is Option2, Option4, Option5, Option6, Option7 and
	/// Option9. Renumbering any of those options silently changes what this combination means.
	/// </summary>
	CombinedOptions378 = 378,
	/// <summary>
	/// 24576 is 8192 + 16384, which is Option14 together with Option15.
	/// </summary>
	CombinedOptions24576 = 24576,
	/// <summary>
	/// 51201 is 1 + 2048 + 16384 + 32768, which is Option1, Option12, Option15 and Option16.
	/// </summary>
	CombinedOptions51201 = 51201
}

[Flags]
internal enum FontStyles
{
	None = 0,
	Bold = 1,
	Italic = 2,
	Underline = 4,
	Strikethrough = 8,
	/// <summary>
	/// AllStyles is 15, the OR of the four style bits 1, 2, 4 and 8. A fifth style would need this
	/// value raised to 31.
	/// </summary>
	AllStyles = 15
}

internal enum RecordType
{
	Empty = 0,
	Number = 1,
	Text = 2,
	Boolean = 3,
	Error = 4,
	Formula = 5,
	Blank = 6
}

internal enum SheetVisibility2
{
	Visible = 0,
	Hidden = 1,
	VeryHidden = 2
}

internal enum CopyMode
{
	None = 0,
	Copy = 1,
	Move = 2,
	Link = 3
}

internal enum ToggleState
{
	Off = 0,
	On = 1
}

internal enum ProtectionLevel
{
	None = 0,
	Sheet = 1,
	Workbook = 2,
	Range = 3,
	Scenario = 4,
	All = 5
}

[Flags]
internal enum ChartElements
{
	None = 0,
	Title = 1,
	Legend = 2,
	Axes = 4,
	Gridlines = 8,
	DataLabels = 16,
	Trendline = 32,
	ErrorBars = 64,
	Series128 = 128,
	Series256 = 256,
	Series512 = 512,
	Series1024 = 1024,
	/// <summary>
	/// 755 is 1 + 2 + 16 + 32 + 64 + 128 + 512. That is Title, Legend, DataLabels, Trendline,
	/// ErrorBars, Series128 and Series512, leaving out Axes, Gridlines and Series256.
	/// </summary>
	CombinedElements755 = 755,
	/// <summary>
	/// 2047 sets all eleven bits from Title (1) through Series1024 (1024).
	/// </summary>
	AllElements = 2047
}

[Flags]
internal enum PrintSections
{
	None = 0,
	Header = 1,
	Footer = 2,
	Titles = 4,
	Gridlines = 8,
	Headings = 16,
	Notes = 32,
	Comments = 64
}

internal enum ShapeType
{
	None = 0,
	Rectangle = 1,
	Oval = 2,
	Line = 3
}

internal enum ZoomMode
{
	Normal = 0,
	FitPage = 1,
	FitWidth = 2
}

[Flags]
internal enum ViewFlags
{
	None = 0,
	Grid = 1,
	Ruler = 2
}

[Flags]
internal enum PaneFlags
{
	None = 0,
	Frozen = 1,
	Split = 2,
	Locked = 4,
	Hidden = 8
}

internal enum TextAlignment
{
	Start = 0,
	Center = 1,
	End = 2
}

internal enum TriState
{
	False = 0,
	True = 1,
	Indeterminate = 2
}

[Flags]
internal enum ExportFlags : short
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option3 = 4,
	Option4 = 8,
	Option5 = 16,
	Option6 = 32,
	Option7 = 64,
	Option8 = 128,
	Option9 = 256,
	Option10 = 512,
	Option11 = 1024,
	Option12 = 2048,
	Option13 = 4096
}

[Flags]
internal enum SaveOptions
{
	None = 0,
	Backup = 1,
	Compress = 2
}

internal enum ReadMode
{
	ReadOnly = 0,
	ReadWrite = 1,
	Exclusive = 2,
	Shared = 3
}

[Flags]
internal enum SearchScope
{
	None = 0,
	Values = 1,
	Formulas = 2,
	Comments = 4,
	Names = 8,
	Hyperlinks = 16,
	/// <summary>
	/// All is 15, which covers Values, Formulas, Comments and Names but not Hyperlinks (16). A
	/// search with All therefore does not include the Hyperlinks bit.
	/// </summary>
	All = 15
}

internal enum ScaleMode
{
	Linear = 0,
	Logarithmic = 1,
	Percent = 2,
	Auto = 3,
	Custom = 4,
	Fixed = 5,
	Default = 6
}

internal enum SortOrder2
{
	Ascending = 0,
	Descending = 1,
	Custom = 2
}

internal enum DirectionKind
{
	Up = 0,
	Down = 1,
	Left = 2,
	Right = 3
}

namespace SpreadsheetGear
{
	/// <summary>
	/// Specifies the kind of above or below average conditional formatting.
	/// </summary>
	public enum AboveBelow
	{
		/// <summary>
		/// The values are not in declaration order. Above and below average use 0 and 1, the equal
		/// variants use 2 and 3, and the standard-deviation variants use 4 and 5. Code that depends
		/// on the stored numbers must use these exact values, not the order in which the members
		/// are declared.
		/// </summary>
		AboveAverage = 0,
		AboveStdDev = 4,
		BelowAverage = 1,
		BelowStdDev = 5,
		EqualAboveAverage = 2,
		EqualBelowAverage = 3
	}

	/// <summary>
	/// Specifies the type of AutoFill to perform.
	/// </summary>
	public enum AutoFillType
	{
		/// <summary>
		/// These members and those of the other enums without explicit values are numbered by
		/// position, starting at 0. Inserting or reordering a member shifts every later value,
		/// including any that are already stored or passed across a boundary.
		/// </summary>
		FillCopy,
		FillDays,
		FillDefault,
		FillFormats,
		FillMonths,
		FillSeries,
		FillValues,
		FillWeekdays,
		FillYears,
		GrowthTrend,
		LinearTrend
	}

	/// <summary>
	/// Specifies the group of the AutoFilter to reapply.
	/// </summary>
	public enum AutoFilterDateTimeGrouping
	{
		Year,
		Month,
		Day,
		Hour,
		Minute,
		Second
	}

	/// <summary>
	/// AutoFilter operator.
	/// </summary>
	public enum AutoFilterOperator
	{
		Custom,
		And,
		Bottom10Items,
		Bottom10Percent,
		AutomaticFontColor,
		CellColor,
		Dynamic,
		FontColor,
		Icon,
		NoFill,
		NoIcon,
		Values,
		Or,
		Top10Items,
		Top10Percent
	}

	/// <summary>
	/// Defines the weight of a border.
	/// </summary>
	public enum BorderWeight
	{
		Hairline,
		Thin,
		Medium,
		Thick
	}

	/// <summary>
	/// Defines the border which the BordersIndex is referring to.
	/// </summary>
	public enum BordersIndex
	{
		DiagonalDown,
		DiagonalUp,
		EdgeBottom,
		EdgeLeft,
		EdgeRight,
		EdgeTop,
		InsideHorizontal,
		InsideVertical
	}

	/// <summary>
	/// Define whether you want your workbook to calculate automatically, manually,
	/// or have the workbook calculate automatically except for data tables.
	/// </summary>
	public enum Calculation : short
	{
		Manual           = 0,
		Automatic        = 1,
		SemiAutomatic    = 2,
	}

	/// <summary>
	/// Specifies the format of a value used in a ConditionValue, ColorScaleCriterion,
	/// IconCriterion, or Databar.
	/// </summary>
	public enum ConditionValueTypes
	{
		/// <summary>None specified.</summary>
		None       = -1,
		/// <summary>Numeric types.</summary>
		Number     = 0,
		/// <summary>Lowest value in the current context.</summary>
		LowestValue  = 1,
		/// <summary>Highest value in a specified range.</summary>
		HighestValue = 2,
		/// <summary>Percent.</summary>
		Percent    = 3,
		/// <summary>Result of a formula.</summary>
		Formula    = 4,
		/// <summary>Percentile.</summary>
		Percentile = 5,
		/// <summary>
		/// The two automatic kinds follow Percentile at 6 and 7. New kinds should take 8 or higher
		/// so that values already persisted keep their meaning.
		/// </summary>
		AutomaticMin = 6,
		AutomaticMax = 7,
	}

	/// <summary>
	/// The ContainsOperator allows you to specify the kind
	/// of string comparison performed in the comparison.
	/// </summary>
	public enum ContainsOperator
	{
		/// <summary>
		/// No string comparison.
		/// </summary>
		None = 0,
		/// <summary>
		/// Contains string comparison
		/// </summary>
		Contains = 1,
		/// <summary>
		/// DoesNotContain string comparison.
		/// </summary>
		DoesNotContain = 2,
		/// <summary>
		/// BeginsWith string comparison.
		/// </summary>
		BeginsWith = 3,
		/// <summary>
		/// EndsWith string comparison.
		/// </summary>
		EndsWith = 4
	}

	/// <summary>
	/// Specifies whether a DataBar has an axis, and if it does where it is located.
	/// </summary>
	public enum DataBarAxisPosition
	{
		Automatic = 0,
		Midpoint  = 1,
		None      = 2
	}

	/// <summary>
	/// Specifies the type of border, if any.
	/// </summary>
	public enum DataBarBorderType
	{
		None  = 0,
		Solid = 1
	}

	/// <summary>
	/// Specifies the type of fill.
	/// </summary>
	public enum DataBarFillType
	{
		Solid    = 0,
		Gradient = 1
	}

	/// <summary>
	/// Specifies the type of color, if any.
	/// </summary>
	public enum DataBarNegativeColorType
	{
		Color = 0,
		SameAsPositive = 1
	}

	/// <summary>
	/// Specifies the unit of time for the date values to be filled when using the
	/// AutoFill method.
	/// </summary>
	public enum DataSeriesDate
	{
		Day,
		Month,
		Weekday,
		Year
	}

	/// <summary>
	/// Specifies the type of the series.
	/// </summary>
	public enum DataSeriesType
	{
		AutoFill,
		Chronological,
		DataSeriesLinear,
		Growth
	}

	/// <summary>
	/// Specifies the direction that surrounding cells are to be shifted.
	/// </summary>
	public enum DeleteShiftDirection
	{
		Left = 0,
		Up   = 1
	}

	/// <summary>
	/// Displays or hides drawing objects.
	/// </summary>
	public enum DisplayDrawingObjects
	{
		DisplayShapes = 0,
		Placeholders  = 1,
		Hide          = 2
	}

	/// <summary>
	/// Specifies the marking of duplicate or unique values for a conditional format based on visual values that are in the selected range.
	/// </summary>
	public enum DupeUnique
	{
		Unique = 0,
		Duplicate = 1
	}

	/// <summary>
	/// DynamicFilterCriteria specifies one of the dynamic filter criteria values.
	/// </summary>
	public enum DynamicFilterCriteria
	{
		/// <summary>
		/// The values are fixed numbers, not declaration order. The members are listed
		/// alphabetically, while the numbers group by period: 1-3 for days, 4-6 for weeks, 7-9 for
		/// months, 10-12 for quarters, 13-16 for years, 17-20 for quarters of any year, 21-32 for
		/// months of any year, and 33-34 for averages.
		/// </summary>
		AboveAverage                = 33,
		AllDatesInPeriodApril       = 24,
		AllDatesInPeriodAugust      = 28,
		AllDatesInPeriodDecember    = 32,
		AllDatesInPeriodFebruary    = 22,
		AllDatesInPeriodJanuary     = 21,
		AllDatesInPeriodJuly        = 27,
		AllDatesInPeriodJune        = 26,
		AllDatesInPeriodMarch       = 23,
		AllDatesInPeriodMay         = 25,
		AllDatesInPeriodNovember    = 31,
		AllDatesInPeriodOctober     = 30,
		AllDatesInPeriodQuarter1    = 17,
		AllDatesInPeriodQuarter2    = 18,
		AllDatesInPeriodQuarter3    = 19,
		AllDatesInPeriodQuarter4    = 20,
		AllDatesInPeriodSeptember   = 29,
		BelowAverage                = 34,
		LastMonth                   = 8,
		LastQuarter                 = 11,
		LastWeek                    = 5,
		LastYear                    = 14,
		NextMonth                   = 9,
		NextQuarter                 = 12,
		NextWeek                    = 6,
		NextYear                    = 15,
		ThisMonth                   = 7,
		ThisQuarter                 = 10,
		ThisWeek                    = 4,
		ThisYear                    = 13,
		Today                       = 1,
		Tomorrow                    = 3,
		YearToDate                  = 16,
		Yesterday                   = 2,
	}

	/// <summary>
	/// End Calculate event handler.  This event is emitted after calculation has
	/// finished on a <see cref="IWorkbookSet"/>.
	/// </summary>
	/// <param name="sender">
	/// sender.
	/// </param>
	/// <param name="e">
	/// <see cref="EndCalculateEventArgs"/>.
	/// </param>
	public delegate void EndCalculateEventHandler(object sender, EndCalculateEventArgs e);

	/// <summary>
	/// SpreadsheetGear workbook file types which can be used when saving
	/// a workbook.
	/// </summary>
	public enum FileFormat
	{
		/// <summary>
		/// A file format used when saving Excel 97-2007 (BIFF8) workbooks.
		/// </summary>
		Excel8               = 0,
		/// <summary>
		/// A file format used when saving OpenXML workbooks (*.xlsx).
		/// </summary>
		OpenXMLWorkbook      = 2,
		/// <summary>
		/// Same as <see cref="Excel8"/>.
		/// </summary>
		[Obsolete("Use FileFormat.Excel8")]
		XLS97                = Excel8,
		/// <summary>
		/// A file format used when saving Comma Separated Values (CSV) workbooks (*.csv).
		/// </summary>
		CSV                  = 3,
		/// <summary>
		/// A file format used when saving Unicode Text files (*.txt).
		/// </summary>
		UnicodeText          = 4,
		/// <summary>
		/// A file format used when saving OpenXML workbooks with VBA macros (*.xlsm).
		/// </summary>
		OpenXMLWorkbookMacroEnabled = 5
	}

	/// <summary>
	/// Defines what Find and related
	/// functions search for.
	/// </summary>
	public enum FindLookIn
	{
		/// <summary>
		/// Look in formulas.
		/// </summary>
		Formulas = 0,
		/// <summary>
		/// Look only in displayed cell values.
		/// </summary>
		Values   = 1
	}

	/// <summary>
	/// Comparison operator in a FormatCondition.
	/// </summary>
	public enum FormatConditionOperator
	{
		/// <summary>
		/// None is 0, so a default-initialized operator means no comparison. Between and NotBetween
		/// are the only operators that use both a lower and an upper formula.
		/// </summary>
		None         = 0,
		Between      = 1,
		NotBetween   = 2,
		Equal        = 3,
		NotEqual     = 4,
		Greater      = 5,
		Less         = 6,
		GreaterEqual = 7,
		LessEqual    = 8,
	}

	/// <summary>
	/// FormatCondition types.
	/// </summary>
	public enum FormatConditionType
	{
		/// <summary>
		/// Blank.
		/// </summary>
		None              = 0,
		/// <summary>
		/// CellValue condition.
		/// </summary>
		CellValue         = 1,
		/// <summary>
		/// Expression condition.
		/// </summary>
		Expression        = 2,
		/// <summary>
		/// Color scale condition.
		/// </summary>
		ColorScale        = 3,
		/// <summary>
		/// Databar condition.
		/// </summary>
		Databar           = 4,
		/// <summary>
		/// Top10 condition.
		/// </summary>
		Top10             = 5,
		/// <summary>
		/// IconSets condition.
		/// </summary>
		IconSets          = 6,
		/// <summary>
		/// UniqueValues condition.
		/// </summary>
		UniqueValues      = 8,
		/// <summary>
		/// TextString condition.
		/// </summary>
		TextString        = 9,
		/// <summary>
		/// TimePeriod condition.
		/// </summary>
		TimePeriod        = 11,
		/// <summary>
		/// BlanksCondition.
		/// </summary>
		BlanksCondition    = 10,
		/// <summary>
		/// Above Average
		/// </summary>
		AboveAverageCondition = 12,
		/// <summary>
		/// Contains no empty cell values.
		/// </summary>
		NoBlanksCondition = 13,
		/// <summary>
		/// Errors condition.
		/// </summary>
		ErrorsCondition = 16,
		/// <summary>
		/// Contains no cell errors.
		/// </summary>
		NoErrorsCondition = 17
	}

	/// <summary>
	/// Specifies the alignment selected in the Horizontal control of the Alignment
	/// tab in the Format Cells dialog box.
	/// </summary>
	public enum HAlign
	{
		General              = 0,
		Left                 = 1,
		Center               = 2,
		Right                = 3,
		Fill                 = 4,
		Justify              = 5,
		CenterAcrossSelection = 6,
		Distributed          = 7,
	}

	/// <summary>
	/// This interface contains the properties that apply to the above average conditional formatting.
	/// </summary>
	public interface IAboveAverage
	{
		AboveBelow AboveBelow { get; set; }
		int NumStdDev { get; set; }
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to multiple range objects.
	/// </summary>
	public interface IAreas : System.Collections.IEnumerable
	{
		IRange this[int index] { get; }
		int Count { get; }
		IWorkbookSet WorkbookSet { get; }
	}

	/// <summary>
	/// This interface contains properties and methods applicable to an AutoFilter.
	/// </summary>
	public interface IAutoFilter
	{
		IFilters Filters { get; }
		IRange Range { get; }
		void ApplyFilter();
		void ShowAllData();
	}

	/// <summary>
	/// This interface represents a single <em>border</em> element which may have
	/// different settings than nearby borders.
	/// </summary>
	public interface IBorder
	{
		/// <summary>
		/// Each property here is paired with a ...Defined flag. The flag is false when the border
		/// set being described holds more than one setting, and the value should be read only when
		/// its flag is true.
		/// </summary>
		Color Color { get; set; }
		bool ColorDefined { get; }
		int ColorIndex { get; set; }
		LineStyle LineStyle { get; set; }
		bool LineStyleDefined { get; }
		SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor { get; set; }
		double TintAndShade { get; set; }
		/// <summary>
		/// The border line thickness.
		/// <remarks>
		/// You can test to see if this value has been defined for 
		/// this interface with <see cref="WeightDefined"/>.
		/// </remarks>
		/// </summary>
		BorderWeight Weight { get; set; }
		/// <summary>
		/// Indicates if <see cref="Weight"/> is defined.
		/// </summary>
		bool WeightDefined { get; }

		IWorkbookSet WorkbookSet { get; }
	}

	/// <summary>
	/// This interface represents multiple <em>border</em> elements rather than a single one.
	/// </summary>
	public interface IBorders
	{
		IWorkbookSet WorkbookSet { get; }
		/// <summary>
		/// As with IBorder, the values describe several borders at once, so each ...Defined flag
		/// reports whether they all agree.
		/// </summary>
		Color Color { get; set; }
		bool ColorDefined { get; }
		int ColorIndex { get; set; }
		int Count { get; }
		LineStyle LineStyle { get; set; }
		bool LineStyleDefined { get; }
		SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor { get; set; }
		double TintAndShade { get; set; }
		/// <summary>
		/// The border line thickness.
		/// <remarks>
		/// You can test to see if this value has been defined for 
		/// this interface with <see cref="WeightDefined"/>.
		/// </remarks>
		/// </summary>
		BorderWeight Weight { get; set; }
		/// <summary>
		/// Indicates if <see cref="Weight"/> is defined.
		/// </summary>
		bool WeightDefined { get; }
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to a single character or a range of characters in a cell.
	/// </summary>
	public interface ICharacters
	{
		int Count { get; }
		IFont Font { get; }
		string Text { get; set; }
		IWorkbookSet WorkbookSet { get; }
		void Delete();
		void Insert(string text);
	}

	/// <summary>
	/// This interface represents a worksheet that contains a chart.
	/// </summary>
	public interface IChartSheet : ISheet, IPrintable
	{
		/// <summary>
		/// The chart.
		/// </summary>
		SpreadsheetGear.Charts.IChart Chart { get; }
	}

	/// <summary>
	/// This interface contains methods and properties that apply to a Colorscale object.
	/// </summary>
	public interface IColorScale
	{
		/// <summary>
		/// Picks up the collection of stop colors.
		/// </summary>
		IColorScaleCriteria ColorScaleCriteria { get; }

		/// <summary>
		/// Gets or sets the formula.
		/// </summary>
		string Formula { get; set; }
	}

	/// <summary>
	/// This interface represents a collection of the colors and specifies multiple color scale criteria.
	/// </summary>
	public interface IColorScaleCriteria
	{
		IColorScaleCriterion this[int index] { get; }
		int Count { get; }
	}

	/// <summary>
	/// This interface represents the color scale criterion of an interior color in a specified format condition.
	/// </summary>
	public interface IColorScaleCriterion
	{
		IFormatColor FormatColor { get; }
		int Index { get; }
		ConditionValueTypes Type { get; set; }
		object Value { get; set; }
	}

	/// <summary>
	/// This interface contains read-write methods and properties that apply to a single color
	/// in a format condition color scale.
	/// </summary>
	public interface IColorStop
	{
		/// <summary>
		/// Get or set a System.Drawing.Color color for this SpreadsheetGear.IColorStop.
		/// </summary>
		Color Color { get; set; }
		/// <summary>
		/// Returns or sets the location in the scale of this <see cref="IColorStop"/>.
		/// <para>Valid values are 0 to 100 percent.</para>
		/// </summary>
		double Position { get; set; }
		/// <summary>
		/// Get or set the theme ColorSchemeIndex for this SpreadsheetGear.IColorStop.
		/// </summary>
		SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor { get; set; }
		/// <summary>
		/// Get or set the tint and shade color value for this SpreadsheetGear.IColorStop.
		/// </summary>
		double TintAndShade { get; set; }
		/// <summary>
		/// This methods deletes this <see cref="IColorStop"/>.
		/// <para>
		/// Throws an exception if there are fewer than three color stops.
		/// </para>
		/// </summary>
		void Delete();
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to a collection of ColorStop objects.
	/// </summary>
	public interface IColorStops
	{
		IColorStop this[int index] { get; }
		int Count { get; }
		/// <summary>
		/// position uses the 0 to 100 percent range described on IColorStop.Position.
		/// </summary>
		IColorStop Add(double position);
		void Clear();
	}

	/// <summary>
	/// This interface represents information about basic colors that are used in the colors scale conditional formatting.
	/// </summary>
	public interface IColors
	{
		int Count { get; }
	}

	/// <summary>
	/// This interface represends a cell comment.
	/// </summary>
	public interface IComment
	{
		/// <summary>
		/// The author name.
		/// </summary>
		string Author { get; set; }
		/// <summary>
		/// The underlying comment shape.
		/// </summary>
		SpreadsheetGear.Shapes.IShape Shape { get; }
		/// <summary>
		/// If true, the comment is visible.
		/// </summary>
		bool Visible { get; set; }
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to a condition value.
	/// </summary>
	public interface IConditionValue
	{
		/// <summary>
		/// This property returns the type of the condition value.
		/// </summary>
		ConditionValueTypes Type { get; }
		/// <summary>
		/// This property returns the value of the condition.
		/// </summary>
		object Value { get; }
		/// <summary>
		/// This method modifies the type and value of a condition value.
		/// </summary>
		void Modify(ConditionValueTypes newType, object newValue);
	}

	/// <summary>
	/// This interface contains information about the border for a DataBar.
	/// </summary>
	public interface IDataBarBorder
	{
		IFormatColor Color { get; }
		DataBarBorderType Type { get; set; }
	}

	/// <summary>
	/// This interface contains methods and properties that apply to DataBar.
	/// </summary>
	public interface IDatabar
	{
		IFormatColor AxisColor { get; }
		DataBarAxisPosition AxisPosition { get; set; }
		IDataBarBorder BarBorder { get; }
		IFormatColor BarColor { get; }
		DataBarFillType BarFillType { get; set; }
		string Formula { get; set; }
		IConditionValue MaxPoint { get;  }
		IConditionValue MinPoint { get;  }
		INegativeBarFormat NegativeBarFormat { get; }
		/// <summary>
		/// PercentMin and PercentMax are integer percentages that bound how long a bar is drawn.
		/// Keep PercentMin less than or equal to PercentMax.
		/// </summary>
		int PercentMax { get; set; }
		int PercentMin { get; set; }
		bool ShowValue { get; set; }
	}

	/// <summary>
	/// This interface contains the properties that apply to an AutoFilter Filter object.
	/// </summary>
	public interface IFilter
	{
		object Criteria1 { get; }
		object Criteria2 { get; }
		bool On { get; }
		AutoFilterOperator Operator { get; }
	}

	/// <summary>
	/// This interface represents a collection of the AutoFilters.
	/// </summary>
	public interface IFilters
	{
		/// <summary>
		/// Indexed access sits alongside Count. Callers should keep the index between 0 and Count
		/// minus 1.
		/// </summary>
		IFilter this[int index] { get; }
		int Count { get; }
	}

	/// <summary>
	/// This interface represents a single font which may have different settings than the other fonts in
	/// a RangeCharacters collection.
	/// </summary>
	public interface IFont
	{
		/// <summary>
		/// Every attribute has a matching ...Defined flag. When it is false, the characters or
		/// cells covered hold mixed settings, and the attribute's value is not representative.
		/// </summary>
		bool Bold { get; set; }
		bool BoldDefined { get; }
		Color Color { get; set; }
		bool ColorDefined { get; }
		int ColorIndex { get; set; }
		bool Italic { get; set; }
		bool ItalicDefined { get; }
		string Name { get; set; }
		bool NameDefined { get; }
		bool OutlineFont { get; set; }
		bool OutlineFontDefined { get; }
		bool Shadow { get; set; }
		bool ShadowDefined { get; }
		double Size { get; set; }
		bool SizeDefined { get; }
		bool Strikethrough { get; set; }
		bool StrikethroughDefined { get; }
		bool Subscript { get; set; }
		bool SubscriptDefined { get; }
		bool Superscript { get; set; }
		bool SuperscriptDefined { get; }
		SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor { get; set; }
		double TintAndShade { get; set; }
		UnderlineStyle Underline { get; set; }
		bool UnderlineDefined { get; }
		IWorkbookSet WorkbookSet { get; }
	}

	/// <summary>
	/// This interface represents a color used in conditional formats.
	/// </summary>
	public interface IFormatColor
	{
		/// <summary>
		/// Get or set the System.Drawing.Color for this IFormatColor.
		/// </summary>
		Color Color { get; set; }
		/// <summary>
		/// Returns the color index.
		/// </summary>
		int ColorIndex { get; set; }
		/// <summary>
		/// Return or set the theme ColorSchemeIndex for this IFormatColor.
		/// </summary>
		SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor { get; set; }
		/// <summary>
		/// Get or set the tint and shade color value for this IFormatColor.
		/// </summary>
		double TintAndShade { get; set; }
	}

	/// <summary>
	/// This interface allows manipulation of an individual FormatCondition.
	/// </summary>
	public interface IFormatCondition
	{
		IAboveAverage AboveAverage { get; }
		IRange AppliesTo { get; }
		IBorders Borders { get; }
		IColorScale ColorScale { get; }
		IDatabar Databar { get; }
		TimePeriods DateOperator { get; }
		IFont Font { get; }
		string Formula1 { get; }
		string Formula2 { get; }
		IIconSetCondition IconSetCondition { get; }
		IInterior Interior { get; }
		string NumberFormat { get; set; }
		FormatConditionOperator Operator { get; }
		bool StopIfTrue { get; set; }
		string Text { get; }
		ContainsOperator TextOperator { get; }
		ITop10 Top10 { get; }
		/// <summary>
		/// The type of the specified format condition.
		/// </summary>
		FormatConditionType Type { get; }
		IUniqueValues UniqueValues { get; }

		/// <summary>
		/// Deletes this format condition.
		/// </summary>
		void Delete();

		void Modify(FormatConditionType type);
		/// <summary>
		/// Between and NotBetween use both formula1 and formula2, while the other operators compare
		/// against formula1 only.
		/// </summary>
		void Modify(FormatConditionType type, FormatConditionOperator formatConditionOperator, string formula1, string formula2);
		void Modify(FormatConditionType type, ContainsOperator textOperator, string comparisonText);
		void Modify(FormatConditionType type, TimePeriods periodOperator);
		void ModifyAppliesToRange(IRange range);
	}

	/// <summary>
	/// This interface represents a collection of FormatConditions.
	/// </summary>
	public interface IFormatConditions
	{
		int Count { get; }
		/// <summary>
		/// Adds a new format condition or conditional formatting.
		/// </summary>
		/// <param name="type">
		/// The type of the format condition.
		/// </param>
		/// <returns>
		/// Returns the format condition object representing the condition
		/// that was added to the range.
		/// </returns>
		IFormatCondition Add(FormatConditionType type);
		IFormatCondition Add(FormatConditionType type, FormatConditionOperator formatConditionOperator, string formula1, string formula2);
		IFormatCondition Add(FormatConditionType type, ContainsOperator textOperator, string comparisonText);
		IFormatCondition Add(FormatConditionType type, TimePeriods periodOperator);
		IFormatCondition AddAboveAverage();
		/// <summary>
		/// colorScaleType is a plain int rather than an enum, so the range of accepted values is
		/// set by the implementation.
		/// </summary>
		IFormatCondition AddColorScale(int colorScaleType);
		IFormatCondition AddDatabar();
		IFormatCondition AddIconSetCondition();
		IFormatCondition AddTop10();
		IFormatCondition AddUniqueValues();

		void Delete();
	}

	/// <summary>
	/// This interface contains the properties that apply to the gradient color of an interior object.
	/// </summary>
	public interface IGradient
	{
		IColorStops ColorStops { get; }
	}

	/// <summary>
	/// This interface represents a single horizontal open page break.
	/// </summary>
	public interface IHPageBreak
	{
		PageBreakExtent Extent { get; }
		IRange Location { get; set; }
		void Delete();
	}

	/// <summary>
	/// This interface represents a collection of open page breaks.
	/// </summary>
	public interface IHPageBreaks
	{
		IHPageBreak this[int index] { get; }
		int Count { get; }
		/// <summary>
		/// The new break goes before the given range, so the row of that range becomes the first
		/// row of the next page.
		/// </summary>
		IHPageBreak Add(IRange before);
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to a Hyperlink object.
	/// </summary>
	public interface IHyperlink
	{
		string Address { get; set; }
		string EmailSubject { get; set; }
		IRange Range { get; }
		string ScreenTip { get; set; }
		string SubAddress { get; set; }
		string TextToDisplay { get; set; }
		void Delete();
	}

	/// <summary>
	/// This interface represents a collection of Hyperlink objects.
	/// </summary>
	public interface IHyperlinks
	{
		IHyperlink this[int index] { get; }
		int Count { get; }
		/// <summary>
		/// subAddress, screenTip and textToDisplay are separate parameters, matching the
		/// SubAddress, ScreenTip and TextToDisplay properties of the returned link.
		/// </summary>
		IHyperlink Add(IRange anchor, string address, string subAddress, string screenTip, string textToDisplay);
		void Delete();
	}

	/// <summary>
	/// This interface contains the properties that apply to an Icon.
	/// </summary>
	public interface IIcon
	{
		/// <summary>
		/// Returns the index of the icon.
		/// </summary>
		int Index { get; }
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to IconCriteria.
	/// </summary>
	public interface IIconCriteria
	{
		IIconCriterion this[int index] { get; }
		int Count { get; }
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to IconCriterion.
	/// </summary>
	public interface IIconCriterion
	{
		Icon Icon { get; set; }
		int Index { get; }
		FormatConditionOperator Operator { get; set; }
		ConditionValueTypes Type { get; set; }
		object Value { get; set; }
	}

	/// <summary>
	/// This interface contains the properties that apply to an IconSet.
	/// </summary>
	public interface IIconSet
	{
		IIcon this[int index] { get; }
		int Count { get; }
		IconSet ID { get; }
	}

	/// <summary>
	/// This interface contains the properties and methods that apply to an icon set conditional formatting.
	/// </summary>
	public interface IIconSetCondition
	{
		string Formula { get; set;  }
		IIconCriteria IconCriteria { get; }
		IIconSet IconSet { get; set; }
		bool ReverseOrder { get; set; }
		bool ShowIconOnly { get; set; }
	}

	/// <summary>
	/// This interface represents a collection of IconSets.
	/// </summary>
	public interface IIconSets
	{
		/// <summary>
		/// This indexer is keyed by the IconSet enum rather than by position, so Count does not
		/// bound the keys that can be used.
		/// </summary>
		IIconSet this[IconSet id] { get; }
		int Count { get; }
	}

	/// <summary>
	/// This interface represents a object's interior which may have different settings
	/// than nearby interiors.
	/// </summary>
	public interface IInterior
	{
		/// <summary>
		/// The ...Defined flags report whether the color, gradient, pattern and pattern color are
		/// uniform across what this interior covers.
		/// </summary>
		Color Color { get; set; }
		bool ColorDefined { get; }
		int ColorIndex { get; set; }
		IGradient Gradient { get; }
		bool GradientDefined { get; }
		Pattern Pattern { get; set; }
		bool PatternDefined { get; }
		Color PatternColor { get; set; }
		bool PatternColorDefined { get; }
		int PatternColorIndex { get; set; }
		SpreadsheetGear.Themes.ColorSchemeIndex PatternThemeColor { get; set; }
		double PatternTintAndShade { get; set; }
		SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor { get; set; }
		double TintAndShade { get; set; }
	}

	/// <summary>
	/// This interface contains the properties that apply to a linear gradient color of an interior object.
	/// </summary>
	public interface ILinearGradient : IGradient
	{

		/// <summary>
		/// Gets or sets the direction of the shading gradient; the direction is specified by an angle.
		/// </summary>
		double Degree { get; set; }
	}

	/// <summary>
	/// This interface represents a specified defined name.
	/// </summary>
	public interface IName
	{
		string Comment { get; set; }
		/// <summary>
		/// The index of this Name in a collections.
		/// </summary>
		int Index { get; }
		/// <summary>
		/// The name of the range, without the workbook name or external 
		/// reference.
		/// </summary>
		string Name { get; set; }
		/// <remarks>
		/// The cell formula in the language of the macro. 
		/// </remarks>
		string RefersTo { get; set; }
		/// <remarks>
		/// The definition of the name in terms of R1C1-style references.
		/// </remarks>
		string RefersToR1C1 { get; set; }
		/// <remarks>
		/// If a range name was assigned, return the equivalent range, else null.
		/// </remarks>
		IRange RefersToRange { get; }
		/// <summary>
		/// True to display the name on the worksheet, otherwise false.
		/// </summary>
		bool Visible { get; set; }
		/// <summary>
		/// Delete this name object.
		/// </summary>
		void Delete();
	}

	/// <summary>
	/// This interface represents a collection of names.
	/// </summary>
	public interface INames : System.Collections.IEnumerable
	{
		/// <summary>
		/// Returns Name object for specified Index or null if the index passed int is less
		/// than 0 or greater than the number of national names in this collection minus 1.
		/// </summary>
		IName this[int index] { get; }
		/// <summary>
		/// Returns Name object for specified index or null if not found.
		/// </summary>
		IName this[string index] { get; }
		/// <summary>
		/// The number of names.
		/// </summary>
		int Count { get; }
		/// <summary>
		/// Add a new defined Name to the collection.
		/// </summary>
		/// <param name="name">
		/// The name to add. If the name already exists, a new one will not be added,
		/// and the existing Name will be returned.
		/// </param>
		/// <param name="formula">
		/// The defining formula for the name.
		/// </param>
		/// <returns>
		/// Returns the Name that was added.
		/// </returns>
		IName Add(string name, string formula);
		/// <summary>
		/// Add a new defined Name to the collection.
		/// </summary>
		/// <param name="name">
		/// The name to add. If the name already exists, a new one will not be added,
		/// and the existing Name will be returned.
		/// </param>
		/// <param name="formula">
		/// The defining formula for the name.
		/// </param>
		/// <param name="referenceStyle">
		/// <see cref="ReferenceStyle.A1"/> if <paramref name="formula"/>
		/// is and A1-style name, <see cref="ReferenceStyle.R1C1"/> if
		/// it is an R1C1-style name.
		/// </param>
		/// <returns>
		/// Returns the Name that was added.
		/// </returns>
		IName Add(string name, string formula, ReferenceStyle referenceStyle);
		/// <summary>
		/// Returns true if the specified name is contained in the collection.
		/// </summary>
		bool Contains(IName name);
	}

	/// <summary>
	/// This interface contains properties and methods that apply to the
	/// border around negative data bars.
	/// </summary>
	public interface INegativeBarFormat
	{
		IFormatColor BorderColor { get; }
		DataBarNegativeColorType BorderColorType { get; set; }
		IFormatColor Color { get; }
		DataBarNegativeColorType ColorType { get; set; }
	}

	/// <summary>
	/// This interface contains properties that apply to outlines.
	/// </summary>
	public interface IOutline
	{
		SummaryColumn SummaryColumn { get; set; }
		SummaryRow SummaryRow { get; set; }
		/// <summary>
		/// rowLevels and columnLevels select how many outline levels stay expanded in each
		/// direction.
		/// </summary>
		void ShowLevels(int rowLevels, int columnLevels);
	}
}
