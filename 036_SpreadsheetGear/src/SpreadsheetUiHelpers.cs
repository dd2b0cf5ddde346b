/*
 * Static helpers for a Windows Forms spreadsheet settings UI. Most of the code turns spreadsheet
 * enum values into display labels and back. Each parser walks an ordered list, renders every entry
 * with the matching ToString overload and returns the first exact match, or a fixed fallback. The
 * static constructor measures a default ComboBox and VScrollBar once and derives every picker
 * button size from that height. Other helpers adapt WinForms key, mouse and scroll event args to
 * neutral records and copy handler results back. The rest place, size and persist settings forms,
 * fill list controls with most-recently-used items, and show file dialogs and message boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;
using GradientKind = GradientKinds.GradientKind;
using GradientDirectionKind = GradientKinds.GradientDirectionKind;
using GradientStop = GradientKinds.GradientStop;

/// <summary>
/// Holds only static state and methods. Every static readonly size below is assigned once, when the
/// type initializes, so all callers share the values taken from the first ComboBox measured in that
/// process.
/// </summary>
internal class SpreadsheetUiHelpers : LabelHelperBase
{
	#region Static Fields

	/// <summary>
	/// All picker sizes from here down, except the two fields that have initializers, are set in
	/// the static constructor as percentages of DefaultControlHeight. The runtime runs that
	/// constructor before any field is read, so callers never see them unset.
	/// </summary>
	internal static readonly int AutoShapePickerButtonSize;
	internal static readonly int BorderPickerButtonWidth;
	internal static readonly int BorderPickerButtonHeight;
	internal static readonly int ChartTypePickerButtonSize;
	internal static readonly int DashStylePickerButtonWidth;
	internal static readonly int DashStylePickerButtonHeight;
	internal static readonly int DefaultControlHeight;
	internal static readonly int DefaultControlWidth;
	internal static readonly int DefaultListBoxPadding;
	internal static readonly int DefaultScrollBarWidth;
	/// <summary>
	/// Field initializers run before the static constructor body, so this 2 is already in place
	/// when the constructor runs; unlike the sizes around it, it does not scale with the measured
	/// control height.
	/// </summary>
	internal static readonly int DefaultPickerMargin = 2;
	internal static readonly int FillPickerButtonWidth;
	internal static readonly int FillPickerButtonHeight;
	internal static readonly int GradientPickerButtonSize;
	/// <summary>
	/// Fixed at 100 pixels, while LineLabelFixedHeight is scaled from the measured control height
	/// in the static constructor.
	/// </summary>
	internal static readonly int LineLabelDefaultWidth = 100;
	internal static readonly int LineLabelFixedHeight;
	internal static readonly int PatternPickerButtonSize;
	internal static readonly int IconSetsPickerButtonWidth;
	internal static readonly int IconSetsPickerButtonHeight;
	internal static readonly int IconPickerButtonSize;
	/// <summary>
	/// Filled once from FontFamily.Families in the static constructor, so it is a snapshot of the
	/// fonts installed when the type first initialized.
	/// </summary>
	internal static readonly List<string> FontNames = new List<string>();
	/// <summary>
	/// Exactly four entries in a fixed order (Regular, Italic, Bold, "Bold Italic").
	/// GetFontStyleString and GetFontStyleBooleans address them by index 0 to 3, so adding to or
	/// reordering this list changes what those methods return.
	/// </summary>
	internal static readonly List<string> FontStyles = new List<string>();
	/// <summary>
	/// Filled with the point sizes 8 through 72 as strings in the static constructor, ready to bind
	/// to a combo box.
	/// </summary>
	internal static readonly List<string> FontSizes = new List<string>();
	/// <summary>
	/// User-facing error texts for password entry and find operations, kept as constants so every
	/// dialog shows the same wording.
	/// </summary>
	internal const string MsgExceptionPasswordInvalid = "You have entered an invalid password.";
	internal const string MsgExceptionPasswordInvalidConfirmation = "Confirmation password must be identical to password.";
	internal const string MsgExceptionNoMatchFound = "No match was found.";
	/// <summary>
	/// Status bar hints for each settings page. StatusInfoName, StatusInfoWorkbook and
	/// StatusInfoWorksheet contain a {0} placeholder, so they must go through String.Format with a
	/// name before display.
	/// </summary>
	internal const string StatusInfoDefault = "Ready";
	internal const string StatusInfoAlignment = "Select alignment options";
	internal const string StatusInfoBorders = "Select border options";
	internal const string StatusInfoChartAxes = "Select axes options";
	internal const string StatusInfoChartArea = "Select chart area options";
	internal const string StatusInfoChartAreaFormat = "Select fill and line format options";
	internal const string StatusInfoChartAxisCategory = "Select or enter category axis options";
	internal const string StatusInfoChartAxisDate = "Select or enter date axis options";
	internal const string StatusInfoChartAxisTitle = "Select or enter axis title options";
	internal const string StatusInfoChartAxisValue = "Select or enter value axis options";
	internal const string StatusInfoChartData = "Select or enter chart data options";
	internal const string StatusInfoChartLegend = "Select legend options";
	internal const string StatusInfoChartRadarAxisLabels = "Select radar category axis label options";
	internal const string StatusInfoChartSeries = "Select series options";
	internal const string StatusInfoChartSeriesErrorBars = "Select or enter series error bar options";
	internal const string StatusInfoChartSeriesCollection = "Right click Series for available actions";
	internal const string StatusInfoChartSeriesData = "Select or enter series data options";
	internal const string StatusInfoChartTitle = "Select or enter chart title options";
	internal const string StatusInfoChartTrendline = "Select trendline options";
	internal const string StatusInfoChartTrendlines = "Right click Trendlines for available actions";
	internal const string StatusInfoChartType = "Select chart type options";
	internal const string StatusInfoConditionalFormat = "Select or enter conditional format options";
	internal const string StatusInfoConditionalFormats = "Right click Conditional Formats for available actions";
	internal const string StatusInfoFill = "Select fill options";
	internal const string StatusInfoFont = "Select or enter font options";
	internal const string StatusInfoHyperlink = "Select or enter hyperlink options";
	internal const string StatusInfoInterior = "Select interior options";
	internal const string StatusInfoLine = "Select line options";
	internal const string StatusInfoName = "Set defined name options, or right click {0} for available actions";
	internal const string StatusInfoNames = "Right click Defined Names for available actions";
	internal const string StatusInfoNumberFormat = "Select or enter a number format";
	internal const string StatusInfoOutline = "Select outline options";
	internal const string StatusInfoPageSetup = "Select or enter page setup options";
	internal const string StatusInfoProtection = "Select protection options";
	internal const string StatusInfoRange = "Select formatting options";
	internal const string StatusInfoShapeRange = "Select or enter formatting options";
	internal const string StatusInfoShapeRangeAutoShape = "Select auto shape options";
	internal const string StatusInfoShapeRangeControl = "Select or enter control options";
	internal const string StatusInfoValidation = "Use the Apply or Clear buttons to update validation";
	internal const string StatusInfoWorkbook = "Select workbook options, or right click {0} for available actions";
	internal const string StatusInfoDefaultWorkbookName = "workbook";
	internal const string StatusInfoWorkbookSet = "Select or enter workbook set options, or right click WorkbookSet for available actions";
	internal const string StatusInfoWorksheet = "Select worksheet options, or right click {0} for available actions";
	internal const string StatusInfoDefaultWorksheetName = "worksheet";
	internal const string StatusInfoChartSheet = "Select chart sheet options";
	internal const string StatusInfoTextBoxEntry = "Use the Enter key to apply the value";
	internal const string StatusInfoNumericUpDownEntry = "Use the spin buttons or Enter key to apply the value";
	/// <summary>
	/// Section captions and item texts for the color picker menus.
	/// </summary>
	internal const string LabelThemeColors = "Theme colors";
	internal const string LabelStandardColors = "Standard colors";
	internal const string LabelChartFills = "Chart fills";
	internal const string LabelChartLines = "Chart lines";
	internal const string LabelMoreColors = "More Colors...";
	internal const string LabelAutomatic = "Automatic";
	internal const string LabelNone = "None";
	internal const string LabelEmptyColor = "Empty Color";
	/// <summary>
	/// Format strings for a percentage shade; a value of 25 formats as "Darker 25%" or "Lighter
	/// 25%".
	/// </summary>
	internal const string LabelDarkerPercent = "Darker {0}%";
	internal const string LabelLighterPercent = "Lighter {0}%";
	/// <summary>
	/// Twelve theme color captions in a fixed order.
	/// </summary>
	internal static readonly string[] ThemeColorNames = new string[]
		{
			"Background 1",
			"Text 1",
			"Background 2",
			"Text 2",
			"Accent 1",
			"Accent 2",
			"Accent 3",
			"Accent 4",
			"Accent 5",
			"Accent 6",
			"Hyperlink",
			"Followed Hyperlink"
		};
	/// <summary>
	/// Captions used to mark evaluation builds at run time and in the designer.
	/// </summary>
	internal const string LabelEvalVersion = "Evaluation Version";
	internal const string LabelEvalVersionDesigner = "SpreadsheetGear Evaluation Version";
	/// <summary>
	/// Node name keys for the settings tree. NodeNameChartAxis and NodeNameCFDatabarAxis are both
	/// "Axis", so a string comparison alone cannot tell those two nodes apart.
	/// </summary>
	internal const string NodeNameAlignment = "Alignment";
	internal const string NodeNameAutoShape = "AutoShape";
	internal const string NodeNameBorders = "Borders";
	internal const string NodeNameBordersEdge = "BordersEdge";
	internal const string NodeNameChart = "Chart";
	internal const string NodeNameChartArea = "ChartArea";
	internal const string NodeNameChartAxes = "Axes";
	internal const string NodeNameChartAxis = "Axis";
	internal const string NodeNameChartAxisTitle = "AxisTitle";
	internal const string NodeNameChartData = "ChartData";
	internal const string NodeNameChartDownBars = "DownBars";
	internal const string NodeNameChartDropLines = "DropLines";
	internal const string NodeNameChartHighLowLines = "HighLowLines";
	internal const string NodeNameChartGridlines = "Gridlines";
	internal const string NodeNameChartLegend = "Legend";
	internal const string NodeNameChartPlotArea = "PlotArea";
	internal const string NodeNameChartRadarAxisLabels = "RadarAxisLabels";
	internal const string NodeNameChartSeries = "Series";
	internal const string NodeNameChartSeriesErrorBars = "SeriesErrorBars";
	internal const string NodeNameChartSeriesCollection = "SeriesCollection";
	internal const string NodeNameChartSeriesChartType = "SeriesChartType";
	internal const string NodeNameChartSeriesData = "SeriesData";
	internal const string NodeNameChartTitle = "ChartTitle";
	internal const string NodeNameChartTrendline = "Trendline";
	internal const string NodeNameChartTrendlines = "Trendlines";
	internal const string NodeNameChartUpBars = "UpBars";
	internal const string NodeNameCFDatabarAxis = "Axis";
	internal const string NodeNameConditionalFormat = "ConditionalFormat";
	internal const string NodeNameConditionalFormats = "ConditionalFormats";
	internal const string NodeNameControl = "Control";
	internal const string NodeNameDebug = "Debug";
	internal const string NodeNameDefinedName = "DefinedName";
	internal const string NodeNameDefinedNames = "DefinedNames";
	internal const string NodeNameFill = "Fill";
	internal const string NodeNameFont = "Font";
	internal const string NodeNameHyperlink = "Hyperlink";
	internal const string NodeNameInterior = "Interior";
	internal const string NodeNameLine = "Line";
	internal const string NodeNameNumberFormat = "NumberFormat";
	internal const string NodeNameOutline = "Outline";
	internal const string NodeNamePageSetup = "PageSetup";
	internal const string NodeNamePageSetupChart = "PageSetupChart";
	internal const string NodeNamePageSetupFooter = "PageSetupFooter";
	internal const string NodeNamePageSetupHeader = "PageSetupHeader";
	internal const string NodeNamePageSetupMargins = "PageSetupMargins";
	internal const string NodeNamePageSetupSheet = "PageSetupSheet";
	internal const string NodeNameProtection = "Protection";
	internal const string NodeNameRange = "Range";
	internal const string NodeNameShape = "Shape";
	internal const string NodeNameSheet = "Sheet";
	internal const string NodeNameSort = "Sort";
	internal const string NodeNameSortKey = "SortKey";
	internal const string NodeNameValidation = "Validation";
	internal const string NodeNameWorkbook = "Workbook";
	internal const string NodeNameWorkbookSet = "WorkbookSet";
	/// <summary>
	/// Label for the default font choice.
	/// </summary>
	internal const string DefaultFontDefault = "Default";
	/// <summary>
	/// These arrays do two jobs: their order is the order in which ToStringList shows the choices,
	/// and it is the search order the To&lt;Enum&gt;(String) parsers use, where the first label
	/// that matches wins.
	/// </summary>
	internal static readonly ValidationAlertStyle[] ValidationAlertStyleList = new ValidationAlertStyle[]
		{
			ValidationAlertStyle.Stop,
			ValidationAlertStyle.Warning,
			ValidationAlertStyle.Information
		};
	/// <summary>
	/// Eight validation types; InputOnly is shown as "Any value" and is also what the parser
	/// returns for unknown text.
	/// </summary>
	internal static readonly ValidationType[] ValidationTypeList = new ValidationType[]
		{
			ValidationType.InputOnly,
			ValidationType.WholeNumber,
			ValidationType.Decimal,
			ValidationType.List,
			ValidationType.Date,
			ValidationType.Time,
			ValidationType.TextLength,
			ValidationType.Custom
		};
	/// <summary>
	/// Starts with ValidationOperator.Default, which ToString labels "Between", so choosing
	/// "Between" in the UI yields Default.
	/// </summary>
	internal static readonly ValidationOperator[] ValidationOperatorList = new ValidationOperator[]
		{
			ValidationOperator.Default,
			ValidationOperator.NotBetween,
			ValidationOperator.Equal,
			ValidationOperator.NotEqual,
			ValidationOperator.Greater,
			ValidationOperator.Less,
			ValidationOperator.GreaterEqual,
			ValidationOperator.LessEqual
		};
	/// <summary>
	/// The full set of gradient kinds. ToGradientType searches this list, so it can also parse
	/// every label from the smaller cell list below.
	/// </summary>
	internal static readonly GradientKind[] GradientTypeListShapes = new GradientKind[]
		{
			GradientKind.LINEAR,
			GradientKind.RADIAL,
			GradientKind.RECT,
			GradientKind.PATH
		};
	/// <summary>
	/// Only linear and rectangular gradients are offered for cells.
	/// </summary>
	internal static readonly GradientKind[] GradientTypeListCells = new GradientKind[]
		{
			GradientKind.LINEAR,
			GradientKind.RECT
		};
	/// <summary>
	/// Fourteen condition types in menu order. The parser falls back to CellValue for text that
	/// matches none of their labels.
	/// </summary>
	internal static readonly FormatConditionType[] FormatConditionTypeList = new FormatConditionType[]
		{
			FormatConditionType.CellValue,
			FormatConditionType.TextString,
			FormatConditionType.TimePeriod,
			FormatConditionType.Top10,
			FormatConditionType.AboveAverageCondition,
			FormatConditionType.UniqueValues,
			FormatConditionType.ColorScale,
			FormatConditionType.Databar,
			FormatConditionType.IconSets,
			FormatConditionType.BlanksCondition,
			FormatConditionType.NoBlanksCondition,
			FormatConditionType.ErrorsCondition,
			FormatConditionType.NoErrorsCondition,
			FormatConditionType.Expression
		};
	/// <summary>
	/// The eight comparison operators for cell-value conditions, in the same order as the
	/// validation operators but starting with an explicit Between.
	/// </summary>
	internal static readonly FormatConditionOperator[] FormatConditionOperatorList = new FormatConditionOperator[]
		{
			FormatConditionOperator.Between,
			FormatConditionOperator.NotBetween,
			FormatConditionOperator.Equal,
			FormatConditionOperator.NotEqual,
			FormatConditionOperator.Greater,
			FormatConditionOperator.Less,
			FormatConditionOperator.GreaterEqual,
			FormatConditionOperator.LessEqual
		};
	/// <summary>
	/// Only the two operators an icon criterion offers, shown as "&gt;=" and "&gt;" through
	/// ToComparisonOperatorString rather than through their word labels.
	/// </summary>
	internal static readonly FormatConditionOperator[] FormatConditionOperatorListIC = new FormatConditionOperator[]
		{
			FormatConditionOperator.GreaterEqual,
			FormatConditionOperator.Greater
		};
	/// <summary>
	/// Text-match operators offered for text-string conditions.
	/// </summary>
	internal static readonly ContainsOperator[] ContainsOperatorList = new ContainsOperator[]
		{
			ContainsOperator.Contains,
			ContainsOperator.DoesNotContain,
			ContainsOperator.BeginsWith,
			ContainsOperator.EndsWith
		};
	/// <summary>
	/// Each ConditionValueTypes array below is the allowed set for one criterion slot;
	/// ToConditionValueTypes takes the array explicitly so that parsing stays within the slot's
	/// choices.
	/// </summary>
	internal static readonly ConditionValueTypes[] ConditionValueIconCriterionTypesList = new ConditionValueTypes[]
		{
			ConditionValueTypes.Number,
			ConditionValueTypes.Percent,
			ConditionValueTypes.Formula,
			ConditionValueTypes.Percentile
		};
	/// <summary>
	/// AutomaticMin and AutomaticMax share the label "Automatic"; keeping them in separate min and
	/// max arrays is what lets ToConditionValueTypes return the right one.
	/// </summary>
	internal static readonly ConditionValueTypes[] ConditionValueDataBarMinTypesList = new ConditionValueTypes[]
		{
			ConditionValueTypes.AutomaticMin,
			ConditionValueTypes.LowestValue,
			ConditionValueTypes.Number,
			ConditionValueTypes.Percent,
			ConditionValueTypes.Formula,
			ConditionValueTypes.Percentile
		};
	internal static readonly ConditionValueTypes[] ConditionValueDataBarMaxTypesList = new ConditionValueTypes[]
		{
			ConditionValueTypes.AutomaticMax,
			ConditionValueTypes.HighestValue,
			ConditionValueTypes.Number,
			ConditionValueTypes.Percent,
			ConditionValueTypes.Formula,
			ConditionValueTypes.Percentile
		};
	/// <summary>
	/// Color scale slots offer no automatic choice: the minimum may be LowestValue, the midpoint
	/// only explicit kinds, and the maximum HighestValue.
	/// </summary>
	internal static readonly ConditionValueTypes[] ConditionValueColorScaleMinTypesList = new ConditionValueTypes[]
		{
			ConditionValueTypes.LowestValue,
			ConditionValueTypes.Number,
			ConditionValueTypes.Percent,
			ConditionValueTypes.Formula,
			ConditionValueTypes.Percentile
		};
	internal static readonly ConditionValueTypes[] ConditionValueColorScaleMidTypesList = new ConditionValueTypes[]
		{
			ConditionValueTypes.Number,
			ConditionValueTypes.Percent,
			ConditionValueTypes.Formula,
			ConditionValueTypes.Percentile
		};
	internal static readonly ConditionValueTypes[] ConditionValueColorScaleMaxTypesList = new ConditionValueTypes[]
		{
			ConditionValueTypes.HighestValue,
			ConditionValueTypes.Number,
			ConditionValueTypes.Percent,
			ConditionValueTypes.Formula,
			ConditionValueTypes.Percentile
		};
	/// <summary>
	/// Two-choice lists for data bar fill, border and negative-bar color, each paired with its own
	/// ToString and parser further down.
	/// </summary>
	internal static readonly DataBarFillType[] DataBarFillTypeList = new DataBarFillType[]
		{
			DataBarFillType.Solid,
			DataBarFillType.Gradient
		};
	internal static readonly DataBarBorderType[] DataBarBorderTypeList = new DataBarBorderType[]
		{
			DataBarBorderType.None,
			DataBarBorderType.Solid
		};
	internal static readonly DataBarNegativeColorType[] DataBarNegativeColorTypeList = new DataBarNegativeColorType[]
		{
			DataBarNegativeColorType.Color,
			DataBarNegativeColorType.SameAsPositive
		};
	/// <summary>
	/// Two- and three-color scale kinds, labelled "2-Color Scale" and "3-Color Scale".
	/// </summary>
	internal static readonly ColorScaleKind[] ColorScaleTypeList = new ColorScaleKind[]
		{
			ColorScaleKind.CS2Color,
			ColorScaleKind.CS3Color
		};
	/// <summary>
	/// Ten relative date ranges for time-period conditions, in menu order; unknown text parses to
	/// Yesterday.
	/// </summary>
	internal static readonly TimePeriods[] TimePeriodsList = new TimePeriods[]
		{
			TimePeriods.Yesterday,
			TimePeriods.Today,
			TimePeriods.Tomorrow,
			TimePeriods.Last7Days,
			TimePeriods.LastWeek,
			TimePeriods.ThisWeek,
			TimePeriods.NextWeek,
			TimePeriods.LastMonth,
			TimePeriods.ThisMonth,
			TimePeriods.NextMonth
		};
	/// <summary>
	/// Duplicate comes first, and it is also the fallback for unknown text in ToDupeUnique.
	/// </summary>
	internal static readonly DupeUnique[] DupeUniqueList = new DupeUnique[]
		{
			DupeUnique.Duplicate,
			DupeUnique.Unique
		};
	/// <summary>
	/// Top comes first, and it is also the fallback for unknown text in ToTopBottom.
	/// </summary>
	internal static readonly TopBottom[] TopBottomList = new TopBottom[]
		{
			TopBottom.Top,
			TopBottom.Bottom
		};
	/// <summary>
	/// The ten entries follow the numeric order 0 to 9 of the nested AboveAverageType enum, and
	/// each maps to one (AboveBelow, std-dev count) pair in ToAboveBelow.
	/// </summary>
	internal static readonly AboveAverageType[] AboveAverageList = new AboveAverageType[]
		{
			AboveAverageType.ABOVE,
			AboveAverageType.BELOW,
			AboveAverageType.EQUAL_ABOVE,
			AboveAverageType.EQUAL_BELOW,
			AboveAverageType.ABOVE_1_STDDEV,
			AboveAverageType.BELOW_1_STDDEV,
			AboveAverageType.ABOVE_2_STDDEV,
			AboveAverageType.BELOW_2_STDDEV,
			AboveAverageType.ABOVE_3_STDDEV,
			AboveAverageType.BELOW_3_STDDEV
		};
	/// <summary>
	/// The nine categories offered in the chart type picker. Doughnut, Surface and Combination are
	/// not listed, so their ToString is "" and the category parser never returns them except
	/// Combination as its fallback.
	/// </summary>
	internal static readonly ChartCategory[] ChartTypeCategoryList = new ChartCategory[]
		{
			ChartCategory.Column,
			ChartCategory.Line,
			ChartCategory.Pie,
			ChartCategory.Bar,
			ChartCategory.Area,
			ChartCategory.Scatter,
			ChartCategory.Stock,
			ChartCategory.Bubble,
			ChartCategory.Radar
		};
	#endregion

	#region Static Constructor

	/// <summary>
	/// Runs once before first use of the class. Fonts and sizes are filled first, then real
	/// controls are created to measure platform defaults, and only after that are the dependent
	/// picker sizes derived, because each of them reads DefaultControlHeight.
	/// </summary>
	static SpreadsheetUiHelpers()
	{
		// Copies the name of every installed font family in the order the platform returns them.
		FontFamily[] systemFonts = FontFamily.Families;
		for (Int32 i = 0; i < systemFonts.Length; i++)
			FontNames.Add(systemFonts[i].Name);

		FontStyles.Add(FontStyle.Regular.ToString());
		FontStyles.Add(FontStyle.Italic.ToString());
		FontStyles.Add(FontStyle.Bold.ToString());
		// Builds "Bold Italic" from the two enum names joined by a space; GetFontStyleBooleans
		// only recognizes this exact text at index 3.
		FontStyles.Add(FontStyle.Bold.ToString() + " " + FontStyle.Italic.ToString());

		FontSizes.Add("8");
		FontSizes.Add("9");
		FontSizes.Add("10");
		FontSizes.Add("11");
		FontSizes.Add("12");
		FontSizes.Add("14");
		FontSizes.Add("16");
		FontSizes.Add("18");
		FontSizes.Add("20");
		FontSizes.Add("22");
		FontSizes.Add("24");
		FontSizes.Add("26");
		FontSizes.Add("28");
		FontSizes.Add("36");
		FontSizes.Add("48");
		FontSizes.Add("72");

		// A throwaway ComboBox gives the current system's default control height and preferred
		// width; the using block disposes it at once.
		using (ComboBox comboBox = new ComboBox())
		{
			DefaultControlHeight = comboBox.Height;
			DefaultControlWidth = comboBox.PreferredSize.Width;
		}

		// Width of a default vertical scroll bar, added to drop-down widths when the list will
		// scroll.
		using (VScrollBar scrollBox = new VScrollBar())
			DefaultScrollBarWidth = scrollBox.Width;

		// Extra horizontal room added by UpdateDropDownWidth to the widest measured item.
		DefaultListBoxPadding = 7;

		// Sizes are integer percentages of the control height, and & ~1 clears the lowest bit to
		// force an even number. With a height of 21: 21*180/100 = 37, and 37 & ~1 = 36.
		AutoShapePickerButtonSize = (DefaultControlHeight * 180 / 100) & ~1;
		// Integer division truncates; with a height of 21 the border button is 21*350/100 = 73
		// wide and 21*120/100 = 25 high.
		BorderPickerButtonWidth = (DefaultControlHeight * 350 / 100);
		BorderPickerButtonHeight = (DefaultControlHeight * 120 / 100);
		// Also forced even; a height of 21 gives 63, which becomes 62.
		ChartTypePickerButtonSize = (DefaultControlHeight * 300 / 100) & ~1;
		DashStylePickerButtonWidth = (DefaultControlHeight * 520 / 100);
		DashStylePickerButtonHeight = (DefaultControlHeight);
		FillPickerButtonWidth = (DefaultControlHeight * 200 / 100);
		FillPickerButtonHeight = (DefaultControlHeight * 88 / 100);
		GradientPickerButtonSize = (DefaultControlHeight * 180 / 100);
		LineLabelFixedHeight = (DefaultControlHeight * 75 / 100);
		PatternPickerButtonSize = (DefaultControlHeight * 144 / 100);
		// With a height of 21 this is 25, and the icon-set width on the next line is computed from
		// it rather than from the control height: 25*500/100 = 125.
		IconSetsPickerButtonHeight = ((DefaultControlHeight * 120) / 100);
		IconSetsPickerButtonWidth = ((IconSetsPickerButtonHeight * 500) / 100);
		IconPickerButtonSize = (DefaultControlHeight * 120 / 100);
	}

	#endregion

	#region Public / Internal / Protected / Private Static Methods

	#region ToString

	/// <summary>
	/// Maps each horizontal alignment to its display label. Fill reuses the NodeNameFill constant,
	/// whose text is also "Fill". Any value not in the switch is shown as "Center".
	/// </summary>
	internal static String ToString(HAlign hAlign)
	{
		switch (hAlign)
		{
			case HAlign.General:				return "General";
			case HAlign.Left:					return "Left";
			case HAlign.Center:					return "Center";
			case HAlign.Right:					return "Right";
			case HAlign.Fill:					return NodeNameFill;
			case HAlign.Justify:				return "Justify";
			case HAlign.CenterAcrossSelection:	return "Center Across Selection";
			case HAlign.Distributed:			return "Distributed";
		}
		return "Center";
	}

	/// <summary>
	/// Holds the calculation job's lock while every open settings form is told about a change, so
	/// form updates do not run in parallel with calculation. The release sits in finally, so an
	/// exception thrown by a form still frees the lock.
	/// </summary>
	internal static void Notify(DialogHost host, Object sender, SettingsChangeHandler handler)
	{
		CalculationJob calculationJob = host.GetCalculationJob();
		calculationJob.GetLock();
		try
			{ host.GetOpenForms().Notify(sender, handler); }
		finally
			{ calculationJob.ReleaseLock(); }
	}

	/// <summary>
	/// Builds labels in the same order as the input array, so a list index chosen in the UI maps
	/// back to the same array index.
	/// </summary>
	internal static List<String> ToStringList(HAlign[] hAligns)
	{
		List<String> hAlignStrings = new List<String>();
		for (Int32 i = 0; i < hAligns.Length; i++)
			hAlignStrings.Add(ToString(hAligns[i]));
		return hAlignStrings;
	}

	/// <summary>
	/// Reverse of ToString(HAlign): renders each value in HAligns and compares ordinally and
	/// case-sensitively. Null, empty or unknown text gives Center.
	/// </summary>
	internal static HAlign ToHAlign(String hAlignString)
	{
		for (Int32 i = 0; i < HAligns.Length; i++)
		{
			HAlign hAlign = HAligns[i];
			if (String.Equals(ToString(hAlign), hAlignString))
				return hAlign;
		}
		return HAlign.Center;
	}

	/// <summary>
	/// Maps vertical alignments to labels; any other value reads "Center".
	/// </summary>
	internal static String ToString(VAlign vAlign)
	{
		switch (vAlign)
		{
			case VAlign.Bottom:		 return "Bottom";
			case VAlign.Center:		 return "Center";
			case VAlign.Distributed: return "Distributed";
			case VAlign.Justify:	 return "Justify";
			case VAlign.Top:		 return "Top";
		}
		return "Center";
	}

	internal static List<String> ToStringList(VAlign[] vAligns)
	{
		List<String> vAlignStrings = new List<String>();
		for (Int32 i = 0; i < vAligns.Length; i++)
			vAlignStrings.Add(ToString(vAligns[i]));
		return vAlignStrings;
	}

	/// <summary>
	/// Searches VAligns for the value whose label equals the text exactly; no match gives Center.
	/// </summary>
	internal static VAlign ToVAlign(String vAlignString)
	{
		for (Int32 i = 0; i < VAligns.Length; i++)
		{
			VAlign vAlign = VAligns[i];
			if (String.Equals(ToString(vAlign), vAlignString))
				return vAlign;
		}
		return VAlign.Center;
	}

	/// <summary>
	/// None uses the shared LabelNone text; unknown values also read "None".
	/// </summary>
	internal static String ToString(UnderlineStyle underlineStyle)
	{
		switch (underlineStyle)
		{
			case UnderlineStyle.None:				return LabelNone;
			case UnderlineStyle.Single:				return "Single";
			case UnderlineStyle.Double:				return "Double";
			case UnderlineStyle.SingleAccounting:	return "Single Accounting";
			case UnderlineStyle.DoubleAccounting:	return "Double Accounting";
		}
		return LabelNone;
	}

	internal static List<String> ToStringList(UnderlineStyle[] underlineStyles)
	{
		List<String> underlineStylesStrings = new List<String>();
		for (Int32 i = 0; i < underlineStyles.Length; i++)
			underlineStylesStrings.Add(ToString(underlineStyles[i]));
		return underlineStylesStrings;
	}

	/// <summary>
	/// Linear search over UnderlineStyles; unknown text gives None.
	/// </summary>
	internal static UnderlineStyle ToUnderlineStyle(String underlineStyleString)
	{
		for (Int32 i = 0; i < UnderlineStyles.Length; i++)
		{
			UnderlineStyle underlineStyle = UnderlineStyles[i];
			if (String.Equals(ToString(underlineStyle), underlineStyleString))
				return underlineStyle;
		}
		return UnderlineStyle.None;
	}

	/// <summary>
	/// Unknown alert styles read as "Stop", the same value the parser below falls back to.
	/// </summary>
	internal static String ToString(ValidationAlertStyle validationAlertStyle)
	{
		switch (validationAlertStyle)
		{
			case ValidationAlertStyle.Stop:			 return "Stop";
			case ValidationAlertStyle.Warning:		 return "Warning";
			case ValidationAlertStyle.Information:	 return "Information";
		}
		return "Stop";
	}

	internal static List<String> ToStringList(ValidationAlertStyle[] validationAlertStyles)
	{
		List<String> validationAlertStylesStrings = new List<String>();
		for (Int32 i = 0; i < validationAlertStyles.Length; i++)
			validationAlertStylesStrings.Add(ToString(validationAlertStyles[i]));
		return validationAlertStylesStrings;
	}

	/// <summary>
	/// Exact-match search over ValidationAlertStyleList; no match gives Stop.
	/// </summary>
	internal static ValidationAlertStyle ToValidationAlertStyle(String validationAlertStyleString)
	{
		for (Int32 i = 0; i < ValidationAlertStyleList.Length; i++)
		{
			ValidationAlertStyle value = ValidationAlertStyleList[i];
			if (String.Equals(ToString(value), validationAlertStyleString))
				return value;
		}
		return ValidationAlertStyle.Stop;
	}

	/// <summary>
	/// InputOnly is labelled "Any value", which is also the fallback label for unknown types.
	/// </summary>
	internal static String ToString(ValidationType validationType)
	{
		switch (validationType)
		{
			case ValidationType.InputOnly:		return "Any value";
			case ValidationType.WholeNumber:	return "Whole number";
			case ValidationType.Decimal:		return "Decimal";
			case ValidationType.List:			return "List";
			case ValidationType.Date:			return "Date";
			case ValidationType.Time:			return "Time";
			case ValidationType.TextLength:		return "Text length";
			case ValidationType.Custom:			return "Custom";
		}
		return "Any value";
	}

	internal static List<String> ToStringList(ValidationType[] validationTypes)
	{
		List<String> validationTypesStrings = new List<String>();
		for (Int32 i = 0; i < validationTypes.Length; i++)
			validationTypesStrings.Add(ToString(validationTypes[i]));
		return validationTypesStrings;
	}

	/// <summary>
	/// A label that matches no entry of ValidationTypeList, such as "any value" in different case,
	/// gives InputOnly.
	/// </summary>
	internal static ValidationType ToValidationType(String validationTypeString)
	{
		for (Int32 i = 0; i < ValidationTypeList.Length; i++)
		{
			ValidationType value = ValidationTypeList[i];
			if (String.Equals(ToString(value), validationTypeString))
				return value;
		}
		return ValidationType.InputOnly;
	}

	/// <summary>
	/// Word labels for the validation operators; Default renders as "Between", and so does any
	/// unknown value.
	/// </summary>
	internal static String ToString(ValidationOperator validationOperator)
	{
		switch (validationOperator)
		{
			case ValidationOperator.Default:		return "Between";
			case ValidationOperator.NotBetween:		return "Not between";
			case ValidationOperator.Equal:			return "Equal";
			case ValidationOperator.NotEqual:		return "Not equal";
			case ValidationOperator.Greater:		return "Greater than";
			case ValidationOperator.Less:			return "Less than";
			case ValidationOperator.GreaterEqual:	return "Greater than or equal";
			case ValidationOperator.LessEqual:		return "Less than or equal";
		}
		return "Between";
	}

	internal static List<String> ToStringList(ValidationOperator[] validationOperators)
	{
		List<String> validationOperatorsStrings = new List<String>();
		for (Int32 i = 0; i < validationOperators.Length; i++)
			validationOperatorsStrings.Add(ToString(validationOperators[i]));
		return validationOperatorsStrings;
	}

	/// <summary>
	/// "Between" finds Default first, since Default is the first list entry and is labelled
	/// "Between".
	/// </summary>
	internal static ValidationOperator ToValidationOperator(String validationOperatorString)
	{
		for (Int32 i = 0; i < ValidationOperatorList.Length; i++)
		{
			ValidationOperator value = ValidationOperatorList[i];
			if (String.Equals(ToString(value), validationOperatorString))
				return value;
		}
		return ValidationOperator.Default;
	}

	/// <summary>
	/// The rotation is truncated to an integer before matching, so 45.9 reads as 45, "Diagonal From
	/// Upper Left". Only the eight multiples of 45 from 0 to 315 have labels; 46, -45 or 360 read
	/// as "Horizontal From Top".
	/// </summary>
	internal static String ToString(Double rotation)
	{
		switch ((Int32)rotation)
		{
			case 0:		return "Vertical From Left";
			case 45:	return "Diagonal From Upper Left";
			case 90:	return "Horizontal From Top";
			case 135:	return "Diagonal From Upper Right";
			case 180:	return "Vertical From Right";
			case 225:	return "Diagonal From Lower Right";
			case 270:	return "Horizontal From Bottom";
			case 315:	return "Diagonal From Lower Left";
		}
		return "Horizontal From Top";
	}

	/// <summary>
	/// Labels for where a rectangular or path gradient starts; unknown kinds read "From Center".
	/// </summary>
	internal static String ToString(GradientDirectionKind directionType)
	{
		switch (directionType)
		{
			case GradientDirectionKind.CENTER:			return "From Center";
			case GradientDirectionKind.CORNER_UP_LEFT: return "From Corner Upper Left";
			case GradientDirectionKind.CORNER_UP_RIGHT: return "From Corner Upper Right";
			case GradientDirectionKind.CORNER_LOW_LEFT: return "From Corner Lower Left";
			case GradientDirectionKind.CORNER_LOW_RIGHT: return "From Corner Lower Right";
		}
		return "From Center";
	}
	
	#endregion

	#region Conparing

	/// <summary>
	/// Equal when both references are the same object, including both null. Otherwise both must be
	/// non-null, have the same count, and match stop by stop in order using each stop's Equals, so
	/// the same stops in a different order compare unequal.
	/// </summary>
	internal static Boolean CompareGradientStops(List<GradientStop> gradientStops1, List<GradientStop> gradientStops2)
	{
		if (gradientStops1 == gradientStops2)
			return true;
		if (gradientStops1 == null || gradientStops2 == null || gradientStops1.Count != gradientStops2.Count)
			return false;
		for (Int32 i = 0; i < gradientStops1.Count; i++)
		{
			if (!gradientStops1[i].Equals(gradientStops2[i]))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Labels for gradient kinds; RECT is shown as "Rectangular" and unknown kinds as "Linear".
	/// </summary>
	internal static String ToString(GradientKind gradientType)
	{
		switch (gradientType)
		{
			case GradientKind.LINEAR:	 return "Linear";
			case GradientKind.PATH:	 return "Path";
			case GradientKind.RADIAL:	 return "Radial";
			case GradientKind.RECT:	 return "Rectangular";
		}
		return "Linear";
	}

	internal static List<String> ToStringList(GradientKind[] gradientTypes)
	{
		List<String> gradientTypeStrings = new List<String>();
		for (Int32 i = 0; i < gradientTypes.Length; i++)
			gradientTypeStrings.Add(ToString(gradientTypes[i]));
		return gradientTypeStrings;
	}

	/// <summary>
	/// Always searches the shape list, which includes both cell kinds, so one parser serves both
	/// pickers; unknown text gives LINEAR.
	/// </summary>
	internal static GradientKind ToGradientType(String gradientTypeString)
	{
		for (Int32 i = 0; i < GradientTypeListShapes.Length; i++)
		{
			GradientKind gradientType = GradientTypeListShapes[i];
			if (String.Equals(ToString(gradientType), gradientTypeString))
				return gradientType;
		}
		return GradientKind.LINEAR;
	}

	/// <summary>
	/// Only these six presets get hand-spaced names; every other preset uses its enum identifier as
	/// returned by Enum.ToString.
	/// </summary>
	internal static String ToString(PresetGradientType presetGradientType)
	{
		switch (presetGradientType)
		{
			case PresetGradientType.CalmWater:	return "Calm Water";
			case PresetGradientType.ChromeII:	return "Chrome II";
			case PresetGradientType.EarlySunset:return "Early Sunset";
			case PresetGradientType.GoldII:		return "Gold II";
			case PresetGradientType.LateSunset:	return "Late Sunset";
			case PresetGradientType.RainbowII:	return "Rainbow II";
		}
		return presetGradientType.ToString();
	}

	#endregion
	#region Format conditions

	/// <summary>
	/// Display labels for conditional-format types; unknown types read "Cell Value".
	/// </summary>
	internal static String ToString(FormatConditionType formatConditionType)
	{
		switch(formatConditionType)
		{
			case FormatConditionType.CellValue:			return "Cell Value";
			case FormatConditionType.TextString:		return "Text String";
			case FormatConditionType.TimePeriod:		return "Time Period";
			case FormatConditionType.BlanksCondition:   return "Blanks";
			case FormatConditionType.NoBlanksCondition: return "No Blanks";
			case FormatConditionType.ErrorsCondition:   return "Errors";
			case FormatConditionType.NoErrorsCondition: return "No Errors";
			case FormatConditionType.Expression:		return "Expression";
			case FormatConditionType.Top10:				return "Top 10";
			case FormatConditionType.AboveAverageCondition:		return "Above Average";
			case FormatConditionType.UniqueValues:		return "Unique Values";
			case FormatConditionType.IconSets:			return "Icon Sets";
			case FormatConditionType.Databar:			return "Data Bars";
			case FormatConditionType.ColorScale:		return "Color Scale";
		}
		return "Cell Value";
	}

	internal static List<String> ToStringList(FormatConditionType[] formatConditionTypes)
	{
		List<String> formatConditionTypesStrings = new List<String>();
		for (Int32 i = 0; i < formatConditionTypes.Length; i++)
			formatConditionTypesStrings.Add(ToString(formatConditionTypes[i]));
		return formatConditionTypesStrings;
	}

	/// <summary>
	/// Exact-label search over FormatConditionTypeList; no match gives CellValue.
	/// </summary>
	internal static FormatConditionType ToFormatConditionType(String formatConditionTypeString)
	{
		for (Int32 i = 0; i < FormatConditionTypeList.Length; i++)
		{
			FormatConditionType formatConditionType = FormatConditionTypeList[i];
			if (String.Equals(ToString(formatConditionType), formatConditionTypeString))
				return formatConditionType;
		}
		return FormatConditionType.CellValue;
	}

	/// <summary>
	/// Same wording as the validation operators, so labels stay consistent between the two dialogs.
	/// </summary>
	internal static String ToString(FormatConditionOperator formatConditionOperator)
	{
		switch (formatConditionOperator)
		{
			case FormatConditionOperator.Between:			return "Between";
			case FormatConditionOperator.NotBetween:		return "Not between";
			case FormatConditionOperator.Equal:				return "Equal";
			case FormatConditionOperator.NotEqual:			return "Not equal";
			case FormatConditionOperator.Greater:			return "Greater than";
			case FormatConditionOperator.Less:				return "Less than";
			case FormatConditionOperator.GreaterEqual:		return "Greater than or equal";
			case FormatConditionOperator.LessEqual:			return "Less than or equal";
		}
		return "Between";
	}

	internal static List<String> ToStringList(FormatConditionOperator[] formatConditionOperator)
	{
		List<String> formatConditionOperatorsStrings = new List<String>();
		for (Int32 i = 0; i < formatConditionOperator.Length; i++)
			formatConditionOperatorsStrings.Add(ToString(formatConditionOperator[i]));
		return formatConditionOperatorsStrings;
	}

	/// <summary>
	/// Searches FormatConditionOperatorList; unknown text gives Between.
	/// </summary>
	internal static FormatConditionOperator ToFormatConditionOperator(String formatConditionOperatorString)
	{
		for (Int32 i = 0; i < FormatConditionOperatorList.Length; i++)
		{
			FormatConditionOperator formatConditionOperator = FormatConditionOperatorList[i];
			if (String.Equals(ToString(formatConditionOperator), formatConditionOperatorString))
				return formatConditionOperator;
		}
		return FormatConditionOperator.Between;
	}

	/// <summary>
	/// Icon criteria show symbols instead of words. Only Greater becomes "&gt;"; every other
	/// operator, for example Less, becomes "&gt;=".
	/// </summary>
	internal static String ToComparisonOperatorString(FormatConditionOperator value)
	{
		return (value == FormatConditionOperator.Greater) ? ">" : ">=";
	}

	internal static List<String> ToComparisonOperatorStringList(FormatConditionOperator[] formatConditionOperator)
	{
		List<String> formatConditionOperatorsStrings = new List<String>();
		for (Int32 i = 0; i < formatConditionOperator.Length; i++)
			formatConditionOperatorsStrings.Add(ToComparisonOperatorString(formatConditionOperator[i]));
		return formatConditionOperatorsStrings;
	}

	/// <summary>
	/// Reverse of the symbol mapping over the two icon operators: "&gt;" gives Greater, and "&gt;="
	/// or any other text gives GreaterEqual.
	/// </summary>
	internal static FormatConditionOperator ToFormatConditionOperatorForIconCondition(String formatConditionOperatorString)
	{
		for (Int32 i = 0; i < FormatConditionOperatorListIC.Length; i++)
		{
			FormatConditionOperator formatConditionOperator = FormatConditionOperatorListIC[i];
			if (String.Equals(ToComparisonOperatorString(formatConditionOperator), formatConditionOperatorString))
				return formatConditionOperator;
		}
		return FormatConditionOperator.GreaterEqual;
	}

	/// <summary>
	/// Labels for text-match operators; unknown values read "Contains".
	/// </summary>
	internal static String ToString(ContainsOperator containsOperator)
	{
		switch (containsOperator)
		{
			case ContainsOperator.Contains:			return "Contains";
			case ContainsOperator.DoesNotContain:	return "Does not contain";
			case ContainsOperator.BeginsWith:		return "Begins with";
			case ContainsOperator.EndsWith:			return "Ends with";
		}
		return "Contains";
	}

	internal static List<String> ToStringList(ContainsOperator[] containsOperator)
	{
		List<String> containsOperatorsStrings = new List<String>();
		for (Int32 i = 0; i < containsOperator.Length; i++)
			containsOperatorsStrings.Add(ToString(containsOperator[i]));
		return containsOperatorsStrings;
	}

	/// <summary>
	/// Searches ContainsOperatorList; no match gives Contains.
	/// </summary>
	internal static ContainsOperator ToFormatTextOperator(String formatContainsOperatorString)
	{
		for (Int32 i = 0; i < ContainsOperatorList.Length; i++)
		{
			ContainsOperator formatContainsOperator = ContainsOperatorList[i];
			if (String.Equals(ToString(formatContainsOperator), formatContainsOperatorString))
				return formatContainsOperator;
		}
		return ContainsOperator.Contains;
	}

	/// <summary>
	/// AutomaticMin and AutomaticMax share one label, so round-tripping through text only works
	/// when the list being searched holds just one of them.
	/// </summary>
	internal static String ToString(ConditionValueTypes type)
	{
		switch (type)
		{
			case ConditionValueTypes.Number:			return "Number";
			case ConditionValueTypes.AutomaticMin:
			case ConditionValueTypes.AutomaticMax:		return LabelAutomatic;
			case ConditionValueTypes.LowestValue:		return "Lowest Value";
			case ConditionValueTypes.HighestValue:		return "Highest Value";
			case ConditionValueTypes.Percent:			return "Percent";
			case ConditionValueTypes.Formula:			return "Formula";
			case ConditionValueTypes.Percentile:		return "Percentile";
		}
		return "Number";
	}

	internal static List<String> ToStringList(ConditionValueTypes[] formatConditionTypes)
	{
		List<String> formatconditionTypesStrings = new List<String>();
		for (Int32 i = 0; i < formatConditionTypes.Length; i++)
			formatconditionTypesStrings.Add(ToString(formatConditionTypes[i]));
		return formatconditionTypesStrings;
	}

	/// <summary>
	/// Searches only the array the caller passes, so the same label resolves within that slot's
	/// allowed kinds. If nothing matches, Number is returned even when the array does not contain
	/// Number.
	/// </summary>
	internal static ConditionValueTypes ToConditionValueTypes(ConditionValueTypes[] formatConditionTypes, String formatConditionTypeString)
	{
		for (Int32 i = 0; i < formatConditionTypes.Length; i++)
		{
			ConditionValueTypes formatConditionType = formatConditionTypes[i];
			if (String.Equals(ToString(formatConditionType), formatConditionTypeString))
				return formatConditionType;
		}
		return ConditionValueTypes.Number;
	}

	/// <summary>
	/// Gives the placeholder shown in a value box for kinds that take no user value, such as
	/// "(Automatic)" or "(Lowest Value)". Every other kind gives null.
	/// </summary>
	internal static String GetValueText(ConditionValueTypes conditionType)
	{
		switch (conditionType)
		{
			case ConditionValueTypes.AutomaticMin:
			case ConditionValueTypes.AutomaticMax:
			case ConditionValueTypes.LowestValue:
			case ConditionValueTypes.HighestValue:
				return "(" + ToString(conditionType) + ")";

			default: return null;
		}
	}

    /// <summary>
    /// Turns a criterion's text box into the value to store. Kinds without a user value always give
    /// a boxed Int32 0. Otherwise a leftover placeholder such as "(Highest Value)" becomes "0" and
    /// then the Double 0. Text that parses as a number with Double.TryParse in the current culture
    /// becomes a Double, and anything else, including "" or a formula like "=A1", is returned as
    /// the raw String.
    /// </summary>
    internal static Object GetValueText(TextBox valueTextBox, ConditionValueTypes conditionType)
    {
        switch (conditionType)
        {
            case ConditionValueTypes.AutomaticMin:
            case ConditionValueTypes.AutomaticMax:
            case ConditionValueTypes.LowestValue:
            case ConditionValueTypes.HighestValue:
                return 0;

            default:
                Object value;
                String stringValue = valueTextBox.Text;
                if (String.Equals(GetValueText(ConditionValueTypes.AutomaticMin), stringValue) || 
                    String.Equals(GetValueText(ConditionValueTypes.AutomaticMax), stringValue) || 
                    String.Equals(GetValueText(ConditionValueTypes.LowestValue), stringValue) ||
                    String.Equals(GetValueText(ConditionValueTypes.HighestValue), stringValue))
                    stringValue = "0";
                Double doubleValue;
                if (Double.TryParse(stringValue, out doubleValue))
                    value = doubleValue;
                else
                    value = stringValue;
                return value;
        }
    }

    /// <summary>
    /// The three overloads below read Type and Value from a color-scale criterion, an icon
    /// criterion or a generic condition value and share the formatting of
    /// GetValueText(ConditionValueTypes, Object).
    /// </summary>
    internal static String GetValueText(IColorScaleCriterion colorScalCriterion)
	{
        return GetValueText(colorScalCriterion.Type, colorScalCriterion.Value);
    }

    internal static String GetValueText(IIconCriterion iconCriterion)
	{
        return GetValueText(iconCriterion.Type, iconCriterion.Value);
	}

    internal static String GetValueText(IConditionValue condValue)
    {
        return GetValueText(condValue.Type, condValue.Value);
    }

    /// <summary>
    /// Placeholder kinds give their bracketed label whatever the stored value. Otherwise a Double
    /// is formatted with the current culture, a String is returned as it is, and anything else,
    /// including null or a boxed Int32, gives an empty string.
    /// </summary>
    internal static String GetValueText(ConditionValueTypes conditionType, Object conditionValue)
    {
        switch (conditionType)
        {
            case ConditionValueTypes.AutomaticMin:
            case ConditionValueTypes.AutomaticMax:
            case ConditionValueTypes.LowestValue:
            case ConditionValueTypes.HighestValue:
                return GetValueText(conditionType);

            default:
                String result = String.Empty;
                if (conditionValue is Double)
                    result = ((Double)conditionValue).ToString();
                else if (conditionValue is String)
                    result = conditionValue as String;
                return result;
        }
    }

	/// <summary>
	/// Binds the menu to the workbook's colors and hides the Automatic and None entries before
	/// selecting the current color. The casts require the workbook to be a GradientModel and the
	/// color a ColorValue2, or an InvalidCastException is thrown.
	/// </summary>
	internal static void InitializeColorMenu(ColorMenu colorMenu, IFormatColor color, IWorkbook workbook)
	{
		colorMenu.Initialize((GradientModel)workbook, false);
		colorMenu.SetAutomaticVisible(false);
		colorMenu.SetNoneVisible(false);
		colorMenu.SetColor(((ColorValue2)color).ToColor());
	}

	/// <summary>
	/// Solid and Gradient labels; unknown values read "Solid".
	/// </summary>
	internal static String ToString(DataBarFillType dataBarFillType)
	{
		switch (dataBarFillType)
		{
			case DataBarFillType.Solid:		return "Solid";
			case DataBarFillType.Gradient:	return "Gradient";
		}
		return "Solid";
	}

	internal static List<String> ToStringList(DataBarFillType[] dataBarFillTypes)
	{
		List<String> dataBarTypeStrings = new List<String>();
		for (Int32 i = 0; i < dataBarFillTypes.Length; i++)
			dataBarTypeStrings.Add(ToString(dataBarFillTypes[i]));
		return dataBarTypeStrings;
	}

	/// <summary>
	/// Searches DataBarFillTypeList; unknown text gives Solid.
	/// </summary>
	internal static DataBarFillType ToDataBarFillType(String dataBarTypeString)
	{
		for (Int32 i = 0; i < DataBarFillTypeList.Length; i++)
		{
			DataBarFillType dataBarType = DataBarFillTypeList[i];
			if (String.Equals(ToString(dataBarType), dataBarTypeString))
				return dataBarType;
		}
		return DataBarFillType.Solid;
	}

	/// <summary>
	/// None shares the LabelNone text; unknown values also read "None".
	/// </summary>
	internal static String ToString(DataBarBorderType dataBarBorderType)
	{
		switch (dataBarBorderType)
		{
			case DataBarBorderType.None:	return LabelNone;
			case DataBarBorderType.Solid:	return "Solid";
		}
		return LabelNone;
	}

	internal static List<String> ToStringList(DataBarBorderType[] dataBarBorderTypes)
	{
		List<String> dataBarBorderTypeStrings = new List<String>();
		for (Int32 i = 0; i < dataBarBorderTypes.Length; i++)
			dataBarBorderTypeStrings.Add(ToString(dataBarBorderTypes[i]));
		return dataBarBorderTypeStrings;
	}

	/// <summary>
	/// Searches DataBarBorderTypeList; unknown text gives None.
	/// </summary>
	internal static DataBarBorderType ToDataBarBorderType(String dataBarBorderTypeString)
	{
		for (Int32 i = 0; i < DataBarBorderTypeList.Length; i++)
		{
			DataBarBorderType dataBarBorderType = DataBarBorderTypeList[i];
			if (String.Equals(ToString(dataBarBorderType), dataBarBorderTypeString))
				return dataBarBorderType;
		}
		return DataBarBorderType.None;
	}

	/// <summary>
	/// Color is shown as "Specified color", which is also the label for unknown values.
	/// </summary>
	internal static String ToString(DataBarNegativeColorType dataBarNegativeColorType)
	{
		switch (dataBarNegativeColorType)
		{
			case DataBarNegativeColorType.Color:			return "Specified color";
			case DataBarNegativeColorType.SameAsPositive:	return "Same as positive";
		}
		return "Specified color";
	}

	internal static List<String> ToStringList(DataBarNegativeColorType[] dataBarNegativeColorTypes)
	{
		List<String> dataBarnegativeColorTypesStrings = new List<String>();
		for (Int32 i = 0; i < dataBarNegativeColorTypes.Length; i++)
			dataBarnegativeColorTypesStrings.Add(ToString(dataBarNegativeColorTypes[i]));
		return dataBarnegativeColorTypesStrings;
	}

	/// <summary>
	/// Searches DataBarNegativeColorTypeList; text that matches neither label gives SameAsPositive.
	/// </summary>
	internal static DataBarNegativeColorType ToDataBarNegativeColorType(String dataBarNegativeColorTypeString)
	{
		for (Int32 i = 0; i < DataBarNegativeColorTypeList.Length; i++)
		{
			DataBarNegativeColorType dataBarNegativeColorType = DataBarNegativeColorTypeList[i];
			if (String.Equals(ToString(dataBarNegativeColorType), dataBarNegativeColorTypeString))
				return dataBarNegativeColorType;
		}
		return DataBarNegativeColorType.SameAsPositive;
	}
	
	/// <summary>
	/// Labels for the two color scale kinds; unknown values read "2-Color Scale".
	/// </summary>
	internal static String ToString(ColorScaleKind value)
	{
		switch (value)
		{
			case ColorScaleKind.CS2Color:return "2-Color Scale";
			case ColorScaleKind.CS3Color:return "3-Color Scale";
		}
		return "2-Color Scale";
	}

	internal static List<String> ToStringList(ColorScaleKind[] values)
	{
		List<String> strList = new List<String>();
		for (Int32 i = 0; i < values.Length; i++)
			strList.Add(ToString(values[i]));
		return strList;
	}

	/// <summary>
	/// Searches ColorScaleTypeList; unknown text gives CS2Color.
	/// </summary>
	internal static ColorScaleKind ToColorScaleType(String colorScaleTypeString)
	{
		for (Int32 i = 0; i < ColorScaleTypeList.Length; i++)
		{
			ColorScaleKind colorScaleType = ColorScaleTypeList[i];
			if (String.Equals(ToString(colorScaleType), colorScaleTypeString))
				return colorScaleType;
		}
		return ColorScaleKind.CS2Color;
	}

	/// <summary>
	/// Labels for the ten relative periods; unknown values read "Yesterday".
	/// </summary>
	internal static String ToString(TimePeriods timePeriod)
	{
		switch (timePeriod)
		{
			case TimePeriods.Yesterday:		return "Yesterday";
			case TimePeriods.Today:			return "Today";
			case TimePeriods.Tomorrow:		return "Tomorrow";
			case TimePeriods.Last7Days:		return "Last 7 days";
			case TimePeriods.LastWeek:		return "Last week";
			case TimePeriods.ThisWeek:		return "This week";
			case TimePeriods.NextWeek:		return "Next week";
			case TimePeriods.LastMonth:		return "Last month";
			case TimePeriods.ThisMonth:		return "This month";
			case TimePeriods.NextMonth:		return "Next month";
		}
		return "Yesterday";
	}

	internal static List<String> ToStringList(TimePeriods[] timePeriods)
	{
		List<String> timePeriodsStrings = new List<String>();
		for (Int32 i = 0; i < timePeriods.Length; i++)
			timePeriodsStrings.Add(ToString(timePeriods[i]));
		return timePeriodsStrings;
	}

	/// <summary>
	/// Searches TimePeriodsList; unknown text gives Yesterday.
	/// </summary>
	internal static TimePeriods ToTimePeriods(String timePeriodsString)
	{
		for (Int32 i = 0; i < TimePeriodsList.Length; i++)
		{
			TimePeriods timePeriods = TimePeriodsList[i];
			if (String.Equals(ToString(timePeriods), timePeriodsString))
				return timePeriods;
		}
		return TimePeriods.Yesterday;
	}

	/// <summary>
	/// Unknown values read "Duplicate".
	/// </summary>
	internal static String ToString(DupeUnique dupeUnique)
	{
		switch (dupeUnique)
		{
			case DupeUnique.Unique:		return "Unique";
			case DupeUnique.Duplicate:	return "Duplicate";
		}
		return "Duplicate";
	}

	internal static List<String> ToStringList(DupeUnique[] dupeUniqueFormats)
	{
		List<String> dupeUniqueFormatsStrings = new List<String>();
		for (Int32 i = 0; i < dupeUniqueFormats.Length; i++)
			dupeUniqueFormatsStrings.Add(ToString(dupeUniqueFormats[i]));
		return dupeUniqueFormatsStrings;
	}

	/// <summary>
	/// Searches DupeUniqueList; unknown text gives Duplicate.
	/// </summary>
	internal static DupeUnique ToDupeUnique(String dupeUniqueString)
	{
		for (Int32 i = 0; i < DupeUniqueList.Length; i++)
		{
			DupeUnique dupeUnique = DupeUniqueList[i];
			if (String.Equals(ToString(dupeUnique), dupeUniqueString))
				return dupeUnique;
		}
		return DupeUnique.Duplicate;
	}

	/// <summary>
	/// Unknown values read "Top".
	/// </summary>
	internal static String ToString(TopBottom topBottom)
	{
		switch (topBottom)
		{
			case TopBottom.Bottom:			return "Bottom";
			case TopBottom.Top:				return "Top";
		}
		return "Top";
	}

	internal static List<String> ToStringList(TopBottom[] topBottomFormats)
	{
		List<String> topBottomFormatsStrings = new List<String>();
		for (Int32 i = 0; i < topBottomFormats.Length; i++)
			topBottomFormatsStrings.Add(ToString(topBottomFormats[i]));
		return topBottomFormatsStrings;
	}

	/// <summary>
	/// Searches TopBottomList; unknown text gives Top.
	/// </summary>
	internal static TopBottom ToTopBottom(String topBottomString)
	{
		for (Int32 i = 0; i < TopBottomList.Length; i++)
		{
			TopBottom topBottom = TopBottomList[i];
			if (String.Equals(ToString(topBottom), topBottomString))
				return topBottom;
		}
		return TopBottom.Top;
	}

	/// <summary>
	/// Labels for the ten combined average choices; unknown values read "Above".
	/// </summary>
	internal static String ToString(AboveAverageType averageFormat)
	{
		switch (averageFormat)
		{
			case AboveAverageType.ABOVE:			return "Above";
			case AboveAverageType.BELOW:			return "Below";
			case AboveAverageType.EQUAL_ABOVE:		return "Equal or above";
			case AboveAverageType.EQUAL_BELOW:		return "Equal or below";
			case AboveAverageType.ABOVE_1_STDDEV:  return "1 std dev above";
			case AboveAverageType.BELOW_1_STDDEV:  return "1 std dev below";
			case AboveAverageType.ABOVE_2_STDDEV:  return "2 std dev above";
			case AboveAverageType.BELOW_2_STDDEV:  return "2 std dev below";
			case AboveAverageType.ABOVE_3_STDDEV:  return "3 std dev above";
			case AboveAverageType.BELOW_3_STDDEV:  return "3 std dev below";
		}
		return "Above";
	}

	/// <summary>
	/// Folds a rule's kind and standard-deviation count into one label. The count only matters for
	/// the two StdDev kinds: 2 or 3 picks that band, and any other count, including 0 or 5, picks
	/// 1. For example (BelowStdDev, 3) gives "3 std dev below". Unknown kinds read "Above".
	/// </summary>
	internal static String ToString(AboveBelow aboveBelow, Int32 value)
	{
		AboveAverageType averageFormat;
		switch (aboveBelow)
		{
			case AboveBelow.AboveAverage:       averageFormat = AboveAverageType.ABOVE; break;
			case AboveBelow.BelowAverage:		averageFormat = AboveAverageType.BELOW;break;
			case AboveBelow.EqualAboveAverage:	averageFormat = AboveAverageType.EQUAL_ABOVE;break;
			case AboveBelow.EqualBelowAverage:	averageFormat = AboveAverageType.EQUAL_BELOW;break;
			case AboveBelow.AboveStdDev:
				switch (value)
				{
					case 2: averageFormat = AboveAverageType.ABOVE_2_STDDEV; break;
					case 3: averageFormat = AboveAverageType.ABOVE_3_STDDEV; break;
					default: averageFormat = AboveAverageType.ABOVE_1_STDDEV; break;
				}
				break;
			case AboveBelow.BelowStdDev:
				switch (value)
				{
					case 2: averageFormat = AboveAverageType.BELOW_2_STDDEV; break;
					case 3: averageFormat = AboveAverageType.BELOW_3_STDDEV; break;
					default: averageFormat = AboveAverageType.BELOW_1_STDDEV; break;
				}
				break;
			default:
				averageFormat = AboveAverageType.ABOVE;
				break;
		}
		return ToString(averageFormat);
	}

	/// <summary>
	/// Builds labels in AboveAverageList order so a list index matches the array index.
	/// </summary>
	internal static List<String> ToStringList(AboveAverageType[] averageFormats)
	{
		List<String> averageFormatsStrings = new List<String>();
		for (Int32 i = 0; i < averageFormats.Length; i++)
			averageFormatsStrings.Add(ToString(averageFormats[i]));
		return averageFormatsStrings;
	}

	/// <summary>
	/// Reverse of ToString(AboveBelow, Int32). The outputs start as (AboveAverage, 1), which is
	/// also the result for "Above" (handled by the default branch) and for unknown text. A match
	/// only overrides the fields it needs, so "2 std dev below" gives (BelowStdDev, 2) and "1 std
	/// dev above" keeps the count 1. Labels are unique, so the loop changes the outputs at most
	/// once.
	/// </summary>
	internal static void ToAboveBelow(String averageFormatString, out AboveBelow aboveBelow, out Int32 value)
	{
		aboveBelow = AboveBelow.AboveAverage;
		value = 1;
		for (Int32 i = 0; i < AboveAverageList.Length; i++)
		{
			AboveAverageType aboveAverageType = AboveAverageList[i];
			if (String.Equals(ToString(aboveAverageType), averageFormatString))
			{
				switch (aboveAverageType)
				{
					case AboveAverageType.BELOW:
						aboveBelow = AboveBelow.BelowAverage;
						break;
					case AboveAverageType.EQUAL_ABOVE:
						aboveBelow = AboveBelow.EqualAboveAverage;
						break;
					case AboveAverageType.EQUAL_BELOW:
						aboveBelow = AboveBelow.EqualBelowAverage;
						break;
					
					case AboveAverageType.ABOVE_1_STDDEV:
						aboveBelow = AboveBelow.AboveStdDev;
						break;
					
					case AboveAverageType.ABOVE_2_STDDEV:
						aboveBelow = AboveBelow.AboveStdDev;
						value = 2;
						break;
					
					case AboveAverageType.ABOVE_3_STDDEV:
						aboveBelow = AboveBelow.AboveStdDev;
						value = 3;
						break;
					
					case AboveAverageType.BELOW_1_STDDEV:
						aboveBelow = AboveBelow.BelowStdDev;
						break;
					case AboveAverageType.BELOW_2_STDDEV:
						aboveBelow = AboveBelow.BelowStdDev;
						value = 2;
						break;
					case AboveAverageType.BELOW_3_STDDEV:
						aboveBelow = AboveBelow.BelowStdDev;
						value = 3;
						break;
					default:
						break;
				}
			}
		}
	}
	
	#endregion
	#region Charts

	/// <summary>
	/// Labels for the chart types the picker offers. Types not listed, such as 3D variants or
	/// doughnuts, give "" rather than a name.
	/// </summary>
	internal static String ToString(ChartType type)
	{
		switch (type)
		{
			case ChartType.Area:							return "Area";
			case ChartType.AreaStacked:						return "Area Stacked";
			case ChartType.AreaStacked100:					return "Area Stacked 100%";
			case ChartType.BarClustered:					return "Bar Clustered";
			case ChartType.BarStacked:						return "Bar Stacked";
			case ChartType.BarStacked100:					return "Bar Stacked 100%";
			case ChartType.Bubble:							return "Bubble";
			case ChartType.ColumnClustered:					return "Column Clustered";
			case ChartType.ColumnStacked:					return "Column Stacked";
			case ChartType.ColumnStacked100:				return "Column Stacked 100%";
			case ChartType.Line:							return "Line";
			case ChartType.LineStacked:						return "Line Stacked";
			case ChartType.LineStacked100:					return "Line Stacked 100%";
			case ChartType.LineMarkers:						return "Line with Markers";
			case ChartType.LineMarkersStacked:				return "Line with Markers Stacked";
			case ChartType.LineMarkersStacked100:			return "Line with Markers Stacked 100%";
			case ChartType.Pie:								return "Pie";
			case ChartType.PieExploded:						return "Pie Exploded";
			case ChartType.Radar:							return "Radar";
			case ChartType.RadarFilled:						return "Radar Filled";
			case ChartType.RadarMarkers:					return "Radar with Markers";
			case ChartType.StockHLC:						return "High-Low-Close";
			case ChartType.StockOHLC:						return "Open-High-Low-Close";
			case ChartType.StockVHLC:						return "Volume-High-Low-Close";
			case ChartType.StockVOHLC:						return "Volume-Open-High-Low-Close";
			case ChartType.XYScatter:						return "Scatter with Markers";
			case ChartType.XYScatterLines:					return "Scatter with Lines and Markers";
			case ChartType.XYScatterLinesNoMarkers:			return "Scatter with Lines";
			case ChartType.XYScatterSmooth:					return "Scatter with Smooth Lines and Markers";
			case ChartType.XYScatterSmoothNoMarkers:		return "Scatter with Smooth Lines";
			default: break;
		}
		return "";
	}

	/// <summary>
	/// Special cases come before the group lookup: bubble, combination, every radar variant and
	/// every stock variant are decided directly, so stock types never reach ChartTypeMapper.
	/// Remaining types are grouped, with 2D and 3D groups merged into one category. A group that is
	/// not listed gives Combination.
	/// </summary>
	internal static ChartCategory ToChartSeriesCategory(ChartType type)
	{
		if (type == ChartType.Bubble || type == ChartType.Bubble3DEffect)
		    return ChartCategory.Bubble;
        if (type == ChartType.Combination)
		    return ChartCategory.Combination;
		if (type == ChartType.Radar || type == ChartType.RadarFilled || type == ChartType.RadarMarkers)
		    return ChartCategory.Radar;
		if (type == ChartType.StockHLC || type == ChartType.StockOHLC || type == ChartType.StockVHLC || type == ChartType.StockVOHLC)
		    return ChartCategory.Stock;
		switch (ChartTypeMapper.GetChartTypeGroup(type))
		{
			case ChartTypeGroup.Area:
			case ChartTypeGroup.Area3D: return ChartCategory.Area;
			case ChartTypeGroup.Bar:
			case ChartTypeGroup.Bar3D: return ChartCategory.Bar;
			case ChartTypeGroup.Column:
			case ChartTypeGroup.Column3D: return ChartCategory.Column;
			case ChartTypeGroup.Doughnut: return ChartCategory.Doughnut;
			case ChartTypeGroup.Line:
			case ChartTypeGroup.Line3D: return ChartCategory.Line;
			case ChartTypeGroup.Pie:
			case ChartTypeGroup.Pie3D: return ChartCategory.Pie;
			case ChartTypeGroup.Radar: return ChartCategory.Radar;
			case ChartTypeGroup.Scatter: return ChartCategory.Scatter;
			case ChartTypeGroup.Surface: return ChartCategory.Surface;
			default: break;
		}
		return ChartCategory.Combination;
	}

	/// <summary>
	/// Labels for the nine picker categories; Doughnut, Surface, Combination and any other category
	/// give "".
	/// </summary>
	internal static String ToString(ChartCategory chartSeriesCategory)
	{
		switch (chartSeriesCategory)
		{
			case ChartCategory.Column:	return "Column";
			case ChartCategory.Line:		return "Line";
			case ChartCategory.Pie:		return "Pie";
			case ChartCategory.Bar:		return "Bar";
			case ChartCategory.Area:		return "Area";
			case ChartCategory.Scatter:	return "Scatter";
			case ChartCategory.Stock:		return "Stock";
			case ChartCategory.Bubble:	return "Bubble";
            case ChartCategory.Radar:		return "Radar";
		}
		return "";
	}

	internal static List<String> ToStringList(ChartCategory[] categories)
	{
		List<String> categoriesStrings = new List<String>();
		for (Int32 i = 0; i < categories.Length; i++)
			categoriesStrings.Add(ToString(categories[i]));
		return categoriesStrings;
	}

	/// <summary>
	/// Searches ChartTypeCategoryList only, so "" and unknown text give Combination.
	/// </summary>
	internal static ChartCategory ToChartSeriesCategory(String categoryString)
	{
		for (Int32 i = 0; i < ChartTypeCategoryList.Length; i++)
		{
			ChartCategory chartSeriesCategory = ChartTypeCategoryList[i];
			if (String.Equals(ToString(chartSeriesCategory), categoryString))
				return chartSeriesCategory;
		}
		return ChartCategory.Combination;
	}

	/// <summary>
	/// With visual styles the rectangle is shrunk by one pixel because GDI+ outlines reach one
	/// pixel past the right and bottom edges. rect is a struct copy, so the caller's rectangle does
	/// not change. Without visual styles a flat 3D border means enabled and a sunken one means
	/// disabled.
	/// </summary>
	internal static void DrawGripper(Graphics graphics, Rectangle rect, Boolean enabled)
	{
		if (VisualStyleRenderer.IsSupported)
		{
			rect.Width--;
			rect.Height--;
			ControlPaint.DrawVisualStyleBorder(graphics, rect);
		}
		else
		{
			ControlPaint.DrawBorder3D(graphics, rect, (enabled)? Border3DStyle.Flat : Border3DStyle.Sunken);
		}
	}

	/// <summary>
	/// Measures with the default system font and centers the text in rect, one pixel to the right
	/// of exact center. A rect 100 wide at X 10 with text 40 wide draws at X 10+1+30 = 41. Disabled
	/// text uses the gray system color. Returns the measured size so callers can lay out around it.
	/// </summary>
	internal static Size DrawText(Graphics graphics, FontStyle fontStyle, Rectangle rect, String text, Boolean enabled)
	{
		Size textSize = TextRenderer.MeasureText(graphics, text, SystemFonts.DefaultFont);
		Point loc = new Point(rect.X + 1 + (rect.Width - textSize.Width) / 2, rect.Y + (rect.Height - textSize.Height) / 2);
		System.Drawing.Color color = (enabled) ? System.Drawing.SystemColors.WindowText : System.Drawing.SystemColors.GrayText;
		TextRenderer.DrawText(graphics, text, SystemFonts.DefaultFont, loc, color);
		return textSize;
	}
	/// <summary>
	/// Same measuring and coloring, but the text starts at the given xCoord and is only centered
	/// vertically.
	/// </summary>
	internal static Size DrawText(Graphics graphics, FontStyle fontStyle, Rectangle rect, String text, Boolean enabled, Int32 xCoord)
	{
		Size textSize = TextRenderer.MeasureText(graphics, text, SystemFonts.DefaultFont);
		Point loc = new Point(xCoord, rect.Y + (rect.Height - textSize.Height) / 2);
		System.Drawing.Color color = (enabled) ? System.Drawing.SystemColors.WindowText : System.Drawing.SystemColors.GrayText;
		TextRenderer.DrawText(graphics, text, SystemFonts.DefaultFont, loc, color);
		return textSize;
	}

	/// <summary>
	/// In high-contrast mode it uses the shared system highlight brush and pen, which are not
	/// disposed. Otherwise it creates a fill and border from the professional menu colors and
	/// disposes both in finally, even if drawing throws. The outline covers one pixel beyond rect's
	/// right and bottom edges.
	/// </summary>
	internal static void FillHighlightRectangle(Graphics graphics, Rectangle rect)
	{
		if (DrawingHelper.IsHighContrast())
		{
			graphics.FillRectangle(SystemBrushes.Highlight, rect);
			graphics.DrawRectangle(SystemPens.HighlightText, rect);
		}
		else
		{
			Brush brush = new SolidBrush(ProfessionalColors.ButtonSelectedGradientEnd);
			Pen pen = new Pen(ProfessionalColors.ButtonSelectedHighlightBorder);
			try
			{
				graphics.FillRectangle(brush, rect);
				graphics.DrawRectangle(pen, rect);
			}
			finally
			{
				brush.Dispose();
				pen.Dispose();
			}
		}
	}

	/// <summary>
	/// The text layout has to be initialized on the worksheet and graphics first, because the
	/// render context is then initialized with that layout as its chart source. The worksheet must
	/// be a SheetObject, or the cast throws.
	/// </summary>
	internal static RenderContext2 CreateRenderContext(Graphics graphics, IWorksheet worksheet)
	{
		RenderContext2 renderContext = new RenderContext2();
		TextLayout textLayout = new TextLayout();
		textLayout.Initialize((SheetObject)worksheet, graphics, false, 100);
		renderContext.Initialize(graphics, (ChartSource)textLayout, false, false, false);
		return renderContext;
	}

    #region Keyboard event args

    /// <summary>
    /// Maps the WinForms key to KeyName by enum member name, so a key whose name has no KeyName
    /// counterpart becomes None. Modifier flags come from the event, but scroll lock is read live
    /// at the moment of the call. The suppress flag is copied separately through its setter.
    /// </summary>
    internal static KeyStroke GetKeyboardEventArgsProperties(KeyEventArgs ks)
    {
        KeyName keyCode;
        if (!Enum.TryParse(Enum.GetName(typeof(Keys), ks.KeyCode), out keyCode))
            keyCode = KeyName.None;
        KeyStroke p = new KeyStroke(
            keyCode, ks.Control, ks.Alt, ks.Shift, ScrollLockMode, ks.Handled);
        p.SetSuppressKeyPress(ks.SuppressKeyPress);
        return p;
    }

    /// <summary>
    /// Reads the current Scroll Lock toggle from the keyboard each time it is accessed.
    /// </summary>
    internal static bool ScrollLockMode
    {
        get { return Control.IsKeyLocked(Keys.Scroll); }
    }
    
    /// <summary>
    /// Copies the handler's verdict back into the WinForms args so Handled and SuppressKeyPress set
    /// on the record affect normal key processing.
    /// </summary>
    internal static void ConsumeKeyboardEventArgs(KeyEventArgs ea, KeyStroke updateProperties)
    {
        ea.Handled = updateProperties.GetHandled();
        ea.SuppressKeyPress = updateProperties.GetSuppressKeyPress();
    }

    /// <summary>
    /// KeyPressEventArgs carries no modifier state, so Ctrl, Alt and Shift are sampled from
    /// Control.ModifierKeys when this runs, which may differ from the state when the key was
    /// pressed.
    /// </summary>
    internal static KeyPressInfo GetKeypressEventArgsProperties(KeyPressEventArgs ks)
    {
        String c = ks.KeyChar.ToString();
        Keys modifiers = Control.ModifierKeys;
        KeyPressInfo p = new KeyPressInfo(c, 
            (modifiers & Keys.Control) == Keys.Control, 
            (modifiers & Keys.Alt) == Keys.Alt, 
            (modifiers & Keys.Shift) == Keys.Shift,
            ks.Handled);
        return p;
    }

    /// <summary>
    /// Writes back Handled and the key character, so a handler can consume the press or replace the
    /// character WinForms will insert.
    /// </summary>
    internal static void ConsumeKeypressEventArgs(KeyPressEventArgs ea, KeyPressInfo updateProperties)
    {
        ea.Handled = updateProperties.GetHandled();
        ea.KeyChar = updateProperties.GetKeyChar();
    }
    
    #endregion
    #region Mouse event args

    /// <summary>
    /// The button is converted numerically, so MouseButtonKind values must line up with the
    /// WinForms MouseButtons flags. Modifiers are sampled live, as with key presses.
    /// </summary>
    internal static MouseInfo GetMouseEventArgsProperties(MouseEventArgs e)
    {
        Keys modifiers = Control.ModifierKeys;
        MouseInfo updateProperties = new MouseInfo(
            (MouseButtonKind)e.Button, 
            e.Clicks, 
            e.X, 
            e.Y, 
            e.Delta, 
            (Keys.Control == (modifiers & Keys.Control)),
			(Keys.Alt == (modifiers & Keys.Alt)),
            (Keys.Shift == (modifiers & Keys.Shift)));
        return updateProperties;
    }
    
    #endregion
    #region Scroll event args

    /// <summary>
    /// Translates each WinForms scroll event kind one to one; EndScroll and any unlisted kind
    /// become EndScroll. The new value is carried through unchanged.
    /// </summary>
    internal static ScrollInfo GetScrollEventArgsProperties(ScrollEventArgs e)
    {
        ScrollKind scrollEventType;
        switch (e.Type)
        {
            case ScrollEventType.First:				scrollEventType = ScrollKind.First; break;
            case ScrollEventType.LargeDecrement:	scrollEventType = ScrollKind.LargeDecrement; break;
            case ScrollEventType.LargeIncrement:	scrollEventType = ScrollKind.LargeIncrement; break;
            case ScrollEventType.Last:				scrollEventType = ScrollKind.Last; break;
            case ScrollEventType.SmallDecrement:	scrollEventType = ScrollKind.SmallDecrement; break;
            case ScrollEventType.SmallIncrement:	scrollEventType = ScrollKind.SmallIncrement; break;
            case ScrollEventType.ThumbPosition:		scrollEventType = ScrollKind.ThumbPosition; break;
            case ScrollEventType.ThumbTrack:		scrollEventType = ScrollKind.ThumbTrack; break;
            case ScrollEventType.EndScroll:
            default:								scrollEventType = ScrollKind.EndScroll; break;
        }
        ScrollInfo updateProperties = new ScrollInfo(scrollEventType, e.NewValue);
        return updateProperties;
    }

    /// <summary>
    /// Sets the event's NewValue from the scroll bar's current Value, so sender must be a ScrollBar
    /// or the cast throws.
    /// </summary>
    internal static void ConsumeScrollEventArgs(Object sender, ScrollEventArgs ea, ScrollInfo updateProperties)
    {
		ea.NewValue = ((ScrollBar)sender).Value;
    }
    
    #endregion

    /// <summary>
    /// Collects axes in the order primary category, primary value, secondary category, secondary
    /// value, skipping any the chart lacks. Series axes are never collected.
    /// </summary>
    internal static List<IAxis> GetAxes(IChart chart)
	{
		List<IAxis> axes = new List<IAxis>(2);
		for (Int32 i = 0; i < 2; i++)
		{
			IAxis axis = GetAxis(chart, i, AxisType.Category);
			if (axis != null)
				axes.Add(axis);
			axis = GetAxis(chart, i, AxisType.Value);
			if (axis != null)
				axes.Add(axis);
		}
		return axes;
	}

	/// <summary>
	/// Returns null for a null chart, for a group index at or beyond the chart's group count, or
	/// when the group has no axis of that type. Chart.Axes must be an AxisGroup2.Collection.
	/// </summary>
	internal static IAxis GetAxis(IChart chart, Int32 axisGroup, AxisType axisType)
	{
		if (chart != null)
		{
			AxisGroup2.Collection axes = (AxisGroup2.Collection)chart.Axes;
			if (axes.GetGroupCount() > axisGroup)
			{
				AxisGroup2 axis = axes.GetGroup(axisGroup);
				if (axis.GetAxisTypes().HasAxisType(axisType))
					return axis.GetAxis(axisType);
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the axis's own group number, so a primary axis must report 0 to be labelled primary.
	/// </summary>
	internal static String ToString(IAxis axis)
	{
		return ToString(axis, (Int32)axis.AxisGroup, axis.Type);
	}

	/// <summary>
	/// Category axes are labelled by their category kind, and a null axis counts as a plain
	/// category axis. The default label is placed with the Value case, so any axis type other than
	/// category or series reads "Value Y". Group 0 adds " (Primary)" and every other number adds "
	/// (Secondary)"; a date axis in group 1 reads "Date X (Secondary)".
	/// </summary>
	internal static String ToString(IAxis axis, Int32 axisGroup, AxisType axisType)
	{
		String str;
		switch (axisType)
		{
			case AxisType.Category:
				AxisCategoryKind categoryAxisType = (axis != null)? ((AxisAccessor)axis).GetCategoryKind() : AxisCategoryKind.Category;
				switch (categoryAxisType)
				{
					case AxisCategoryKind.Category: str = "Category X"; break;
                    case AxisCategoryKind.Date: str = "Date X"; break;
					default: str = "Value X"; break;
				}
				break;
			case AxisType.Series: str = "Series Z"; break;
			default:
			case AxisType.Value: str = "Value Y"; break;
		}

		if (axisGroup == 0)
			str += " (Primary)";
		else
			str += " (Secondary)";

		return str;
	}

	/// <summary>
	/// Both outputs come from the series model and one chart group. The statistics context is
	/// created from that same group, so the format and the statistics describe the same grouping.
	/// series must be a SeriesAccessor.
	/// </summary>
	internal static void GetStatisticsAndSeriesFormatFormatElements(ISeries series, out SeriesFormat sf, out SeriesStatistics stats)
	{
		SeriesAccessor sx = (SeriesAccessor)series;
		SeriesModel spd = sx.GetModel();
		ChartGroupData chartGroup = spd.GetChartGroup();
		StatisticsContext context = spd.CreateStatisticsContext(chartGroup);

		sf = spd.GetSeriesFormat(chartGroup);
		stats = sx.GetStatistics(spd, context);
	}

    /// <summary>
    /// A user-named trendline shows its name. Otherwise moving-average lines show "Moving Avg" and
    /// other types show their enum name.
    /// </summary>
    internal static String GetText(ITrendline trendline)
	{
		if (!trendline.NameIsAuto)
			return trendline.Name;
		else
			return (trendline.Type == TrendlineType.MovingAvg) ? "Moving Avg" : trendline.Type.ToString();
	}

	/// <summary>
	/// Only worksheets and charts have a page setup; anything else gives null. A non-null result is
	/// marked active before it is returned, which requires it to be a SheetObject.PageSetupImpl.
	/// </summary>
	internal static IPageSetup GetPageSetup(IPrintable printable)
	{
		IPageSetup pageSetup;
        if (printable is IWorksheet)
            pageSetup = ((IWorksheet)printable).PageSetup;
        else if (printable is IChart)
            pageSetup = ((IChart)printable).PageSetup;
		else
			pageSetup = null;
		if (pageSetup != null)
			((SheetObject.PageSetupImpl)pageSetup).SetActive(true);
		return pageSetup;
	}

	/// <summary>
	/// Converts points to inches at 72 points per inch; 144 gives 2.0, and FromInches(1.5) gives
	/// 108. The string form uses the current culture.
	/// </summary>
	internal static Double ToInches(Double value)
	{
		return value / 72.0;
	}

	internal static String ToInchesString(Double value)
	{
		return ToInches(value).ToString();
	}

	internal static Double FromInches(Double value)
	{
		return value * 72.0;
	}

	#endregion

    #region Event Handlers

	/// <summary>
	/// Load handler shared by settings forms; sender must be both a Form and a SettingsForm. Saved
	/// bounds of -1 for both width and height mean none were saved, so the form's default size is
	/// used, scaled for DPI when requested. Only sizable forms are resized. A location of (-1, -1)
	/// centers the form; otherwise the saved spot is used and pulled back on screen. Settings load
	/// last, after geometry is set.
	/// </summary>
	internal static void OnPeersLoad(Object sender, EventArgs e)
	{
		Form form = sender as Form;
		Int32 x, y, width, height, defaultWidth, defaultHeight;
		Boolean scaleToDpi;
		(sender as SettingsForm).GetBounds(out x, out y, out width, out height, out defaultWidth, out defaultHeight, out scaleToDpi);
		SettingsForm settings = sender as SettingsForm;
		if (form.FormBorderStyle == FormBorderStyle.Sizable)
		{
			Size size = new Size(width, height);
            if (size.Width == -1 && size.Height == -1)
            {
                size = new Size(defaultWidth, defaultHeight);
                if (scaleToDpi)
                    size = FromSystemVisualStyleSize(size);
            }
            form.Size = size;
		}
		Point loc = new Point(x, y);
		if (loc.X == -1 && loc.Y == -1)
			CenterForm(form);
		else
		{
			form.Location = loc;
			EnsureFormVisible(form);
		}
		settings.LoadSettings();
	}
	
	/// <summary>
	/// Stores the final bounds only for sizable forms, saves settings, and drops the form from the
	/// host's open-form list so Notify no longer reaches it. Focus returns to the host view only
	/// when the user closed the form or no reason was given, not when for example the application
	/// or Windows is closing it.
	/// </summary>
	internal static void OnPeersFormClosed(DialogHost host, Object sender, FormClosedEventArgs e)
	{
		Form form = sender as Form;
        SettingsForm settings = sender as SettingsForm;
		if (form.FormBorderStyle == FormBorderStyle.Sizable)
		{
			Point desktopPoint = form.Location;
			Size size = form.Size;
		    settings.SetLocation(desktopPoint.X, desktopPoint.Y, size.Width, size.Height);
		}
		settings.SaveSettings();
		host.GetOpenForms().Remove((SettingsForm)sender);
		if (e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None)
			host.ActivateView();
	}

	/// <summary>
	/// Parents the form to the host's owner window. It opens modally only when properties exist and
	/// report Required(); otherwise it is shown modeless and this returns at once, leaving the form
	/// open and undisposed.
	/// </summary>
	internal static void ShowChildForm(DialogHost host, Object sender, Form childForm, ItemState properties)
	{
		DialogOwnerWindow ownerWindow = new DialogOwnerWindow();
		ownerWindow.SetHost(host);
		IWin32Window parent = ownerWindow.GetOwnerWindow(sender);
		if (properties != null && properties.Required())
			childForm.ShowDialog(parent);
		else
			childForm.Show(parent);

	}

	/// <summary>
	/// Runs the form modally under the host's owner window, then closes and disposes it, so the
	/// caller must collect any results through the returned DialogResult or from state read before
	/// disposal, and must not show the form again.
	/// </summary>
	internal static DialogResult ShowDialogChildForm(DialogHost host, Object sender, Form childForm)
	{
		DialogOwnerWindow ownerWindow = new DialogOwnerWindow();
		ownerWindow.SetHost(host);
		IWin32Window parent = ownerWindow.GetOwnerWindow(sender);
		DialogResult result = childForm.ShowDialog(parent);
		childForm.Close();
		childForm.Dispose();
		return result;
	}

	#endregion

	#region Message Box Logic

	#region Pictures

	/// <summary>
	/// FilterIndex is 1-based, so 2 preselects the "All Pictures" entry rather than "All Files".
	/// </summary>
	internal static String ShowOpenPictureDialog()
	{
		return ShowOpenFileDialog(
                "Insert Picture",
                "All Files (*.*)|*.*|All Pictures (*.emf;*.wmf;*.jpg;*.jpeg;*.png;*.bmp;*.dib;*.rle;*.gif)|*.emf;*.wmf;*.jpg;*.jpeg;*.png;*.bmp;*.dib;*.rle;*.gif"
				+ "|Windows Metafile (*.emf;*.wmf)|*.emf;*.wmf"
				+ "|JPEG File Interchange Format (*.jpg;*.jpeg)|*.jpg;*.jpeg"
                + "|Portable Network Graphics (*.png)|*.png"
				+ "|Windows Bitmap (*.bmp;*.dib;*.rle)|*.bmp;*.dib;*.rle"
                + "|Graphics Interchange Format (*.gif)|*.gif",
                2);
	}

	#endregion
    
    /// <summary>
    /// Index 2 preselects the Excel workbooks entry.
    /// </summary>
    internal static String ShowOpenFileDialog()
    {
        return ShowOpenFileDialog(
				"Open",
				"All Files (*.*)|*.*"
				+ "|Microsoft Excel Workbooks (*.xlsx;*.xlsm;*.xls;*.xlt)|*.xlsx;*.xlsm;*.xls;*.xlt"
				+ "|Text Files (*.txt;*.csv)|*.txt;*.csv",
				2);
    }

	/// <summary>
	/// Returns the chosen path, or null when the user cancels or closes the dialog.
	/// </summary>
	internal static String ShowOpenFileDialog(String title, String filter, Int32 filterIndex)
	{
		OpenFileDialog openFileDialog = new OpenFileDialog();
		openFileDialog.Title = title;
		openFileDialog.Filter = filter;
		openFileDialog.FilterIndex = filterIndex;
        if (openFileDialog.ShowDialog() == DialogResult.OK)
            return openFileDialog.FileName;
        return null;
	}

	/// <summary>
	/// Derives the file format from the path, which also yields the path to show, and passes both
	/// to the main overload.
	/// </summary>
	internal static DialogResult ShowSaveFileDialog(CancelEventHandler cancelHandler, String filePath, Object tag)
	{
		FileFormat fileFormat = GetFileFormat(filePath, out filePath);
		return ShowSaveFileDialog(cancelHandler, filePath, fileFormat, tag);
	}

	/// <summary>
	/// The filter order (xlsx, xlsm, xls, txt, csv) has to match the 1-based index
	/// GetWorkbookFilterIndex returns for the format. cancelHandler runs on FileOk and can set
	/// Cancel to keep the dialog open, and Tag lets that handler reach the caller's object through
	/// the sender.
	/// </summary>
	internal static DialogResult ShowSaveFileDialog(CancelEventHandler cancelHandler, String filePath, FileFormat fileFormat, Object tag)
	{
		SaveFileDialog saveFileDialog = new SaveFileDialog();
		saveFileDialog.Tag = tag;
		filePath = GetFileName(filePath);
		saveFileDialog.FileName = filePath;
		saveFileDialog.Filter =
			"Microsoft Excel Workbook (*.xlsx)|*.xlsx"
			+ "|Microsoft Excel Macro-Enabled Workbook (*.xlsm)|*.xlsm"
			+ "|Microsoft Excel 97-2003 Workbook (*.xls)|*.xls"
			+ "|Unicode Text (*.txt)|*.txt"
			+ "|CSV (Comma delimited) (*.csv)|*.csv";
		saveFileDialog.FilterIndex = GetWorkbookFilterIndex(fileFormat);
		saveFileDialog.FileOk += cancelHandler;
		return saveFileDialog.ShowDialog();
	}

	#region Fonts

	/// <summary>
	/// Picks from FontStyles by fixed index: 0 Regular, 1 Italic, 2 Bold, 3 "Bold Italic".
	/// </summary>
	internal static String GetFontStyleString(Boolean bold, Boolean italic)
	{
		if (bold)
		{
			if (italic)
				return FontStyles[3];
			return FontStyles[2];
		}
		else
		{
			if (italic)
				return FontStyles[1];
			else
				return FontStyles[0];
		}
	}

	/// <summary>
	/// A style text not found in FontStyles gives index -1, so both flags come out false; the
	/// lookup is case-sensitive.
	/// </summary>
	internal static void GetFontStyleBooleans(String fontStyleString, out Boolean bold, out Boolean italic)
	{
		Int32 index = FontStyles.IndexOf(fontStyleString);
		bold = (index == 2) || (index == 3);
		italic = (index == 1) || (index == 3);
	}

	#endregion


	/// <summary>
	/// A null collection leaves the list as it is, so a setting that was never saved does not wipe
	/// the defaults.
	/// </summary>
	internal static void LoadSettings(ListControl list, StringCollection settings, Boolean selectFirstItem)
	{
		if (settings == null) 
			return;
		LoadSettings(list, ToList(settings), selectFirstItem);
	}

	internal static void LoadSettings(ListControl list, List<String> settings)
	{
        LoadSettings(list, settings, false);
	}

	/// <summary>
	/// Clears the list and refills it from settings; a null list of settings leaves it untouched.
	/// Any control that is not a ListBox is handled as a ComboBox. With selectFirstItem set, the
	/// first item is selected when the list is not empty.
	/// </summary>
	internal static void LoadSettings(ListControl list, List<String> settings, Boolean selectFirstItem)
    {
		if (settings == null) 
			return;
		if (list is ListBox)
		{
			ListBox listBox = list as ListBox;
			if (listBox.Items.Count > 0)
				listBox.Items.Clear();
			listBox.Items.AddRange(settings.ToArray());
			if (selectFirstItem)
			{
				if (listBox.Items.Count > 0)
					listBox.SelectedIndex = 0;
			}
				
		}
		else
		{
			ComboBox comboBox = list as ComboBox;
			if (comboBox.Items.Count > 0)
				comboBox.Items.Clear();
			comboBox.Items.AddRange(settings.ToArray());
			if (selectFirstItem)
			{
				if (comboBox.Items.Count > 0)
					comboBox.SelectedIndex = 0;
			}
		}
	}

	/// <summary>
	/// Reloads only when the items differ from settings, because reloading clears the items and
	/// resets the current selection. Reloads never select the first item.
	/// </summary>
	internal static void UpdateListItems(ListControl list, List<String> settings)
	{
		IList items;
		if (list is ListBox)
			items = (list as ListBox).Items;
        else
            items = (list as ComboBox).Items;
        if (!CompareStrings(settings.ToArray(), items))
        {
            LoadSettings(list, settings);
        }
    }

	/// <summary>
	/// Copies every item's text for saving. An empty combo box gives null rather than an empty
	/// collection, which the StringCollection overload of LoadSettings treats as nothing saved.
	/// </summary>
	internal static StringCollection CreateMruLRUSettings(ComboBox comboBox)
	{
		if (comboBox.Items.Count > 0)
		{
			StringCollection settings = new StringCollection();
			for (Int32 i = 0; i < comboBox.Items.Count; i++)
			{
				String str = comboBox.Items[i].ToString();
				settings.Add(str);
			}
			return settings;
		}
		return null;
	}

	/// <summary>
	/// Moves the current text to the front of a most-recently-used list. Empty text does nothing,
	/// and text already first is not moved. New or later text is removed (a no-op if absent),
	/// inserted at 0, and the tail trimmed: items [A, B, C], max 3 and text D become [D, A, B, C],
	/// then [D, A, B]. The text is then selected.
	/// </summary>
	internal static void UpdateMruLru(ComboBox comboBox, Int32 maxItems)
	{
		String value = comboBox.Text;
		if (value.Length > 0)
		{
			Int32 i = comboBox.Items.IndexOf(value);
			if (i != 0)
			{
				comboBox.Items.Remove(value);
				comboBox.Items.Insert(0, value);
				while (comboBox.Items.Count > maxItems)
					comboBox.Items.RemoveAt(maxItems);
			}
			comboBox.SelectedItem = value;
		}
	}

	/// <summary>
	/// Returns the widest measured width among the first maxItemCount strings, with no padding
	/// added. A count of 3 stops after index 2, while 0 or a negative count never equals i + 1, so
	/// every string is measured. An empty list gives 0.
	/// </summary>
	internal static Int32 MaxStringWidth(Graphics graphics, Font font, List<String> strings, Int32 maxItemCount)
	{
		Int32 max = 0;
		Size size = Size.Empty;
		TextFormatFlags flags = TextFormatFlags.NoPadding;
		for (Int32 i = 0; i < strings.Count; i++)
		{
			String text = strings[i];
			Int32 width = TextRenderer.MeasureText(graphics, text, font, size, flags).Width;
			max = Math.Max(max, width);
			if (i + 1 == maxItemCount)
				break;
		}
		return max;
	}

	/// <summary>
	/// Null settings means the current items are measured. The widest item plus
	/// DefaultListBoxPadding, plus the scroll bar width when there are more items than
	/// MaxDropDownItems, is compared with the control width and the minimum. For example width 120,
	/// 10 items, 8 visible and a 17-pixel bar give 144; a 100-wide box then drops down 144 wide.
	/// </summary>
	internal static void UpdateDropDownWidth(ComboBox comboBox, List<String> settings, Int32 minDropDownWidth)
	{
		using (Graphics graphics = comboBox.CreateGraphics())
		{
			if (settings == null)
			{
				settings = new List<String>();
				ComboBox.ObjectCollection items = comboBox.Items;
				for (Int32 i = 0; i < items.Count; i++)
					settings.Add(items[i].ToString());
			}
			Int32 itemCount = settings.Count;
            Int32 maxWidth = MaxStringWidth(graphics, comboBox.Font, settings, itemCount);
            maxWidth += DefaultListBoxPadding;

			if (settings.Count > comboBox.MaxDropDownItems)
				maxWidth += DefaultScrollBarWidth;
			comboBox.DropDownWidth = Max(comboBox.Width, maxWidth, minDropDownWidth);
		}
	}

	/// <summary>
	/// Shows every separator first, so one hidden on an earlier call can reappear, then hides the
	/// last visible item again and again while it is a separator. Several separators in a row at
	/// the end are all hidden, and the loop stops at a non-separator or when nothing visible
	/// remains.
	/// </summary>
	internal static void HideTrailingSeparators(ToolStripItemCollection items)
	{
		ShowAllSeparators(items);
		for (ToolStripItem item = LastVisibleItem(items); item is ToolStripSeparator; item = LastVisibleItem(items))
			item.Visible = false;
	}

	/// <summary>
	/// Only separators are touched; other items keep their own visibility.
	/// </summary>
	private static void ShowAllSeparators(ToolStripItemCollection items)
	{
		for (Int32 i = 0; i < items.Count; i++)
		{
			ToolStripItem item = items[i];
			if (item is ToolStripSeparator)
				((ToolStripSeparator)item).Visible = true;
		}
	}

	/// <summary>
	/// Returns null when no item is visible, which ends the hiding loop.
	/// </summary>
	private static ToolStripItem LastVisibleItem(ToolStripItemCollection items)
	{
		ToolStripItem lastVisible = null;
		for (Int32 i = 0; i < items.Count; i++)
		{
			ToolStripItem item = items[i];
			if (item.Visible)
				lastVisible = item;
		}
		return lastVisible;
	}

	#endregion

	#region Form Location (Utilies, Center Form...)

    /// <summary>
    /// Closes each form owned by this one.
    /// </summary>
    internal static void CloseOwnedForms(Form form)
    {
        foreach (Form childForm in form.OwnedForms)
            childForm.Close();
    }

    /// <summary>
    /// The requested minimum is scaled for DPI first. The form only grows to meet it, never
    /// shrinks, and it is pulled back on screen only when its size actually changed.
    /// </summary>
    internal static void EnsureFormSizeVisible(Form form, Size size)
    {
        size = FromSystemVisualStyleSize(size);
        Size formSize = form.Size;
        formSize.Width = Math.Max(formSize.Width, size.Width);
        formSize.Height = Math.Max(formSize.Height, size.Height);
        if (form.Size != formSize)
        {
            form.Size = formSize;
            EnsureFormVisible(form);
        }
    }

    /// <summary>
    /// Treats the screens as one horizontal strip: X is the smallest left edge and Width is the sum
    /// of all working-area widths, while Y and Height come from the form's own screen. Two
    /// 1920-wide screens at X 0 and 1920 give a strip from 0 to 3840. The form is shifted left or
    /// up to fit the right and bottom edges, then clamped to the left and top, so the left and top
    /// edges win when the form is larger than the area.
    /// </summary>
    internal static void EnsureFormVisible(Form form)
    {
        // Compute the rectangle of all screen areas
        Rectangle screens = Screen.GetWorkingArea(form);
        screens.Width = 0;
        foreach (Screen screen in Screen.AllScreens)
        {
            Rectangle screenArea = screen.WorkingArea;
            screens.X = Math.Min(screens.X, screenArea.X);
            screens.Width += screenArea.Width;
        }
        // Ensure the form is entirely in the screen area
        Rectangle r = form.Bounds;
        if (r.Right > screens.Right)
            r.X -= r.Right - screens.Right;
        if (r.Bottom > screens.Bottom)
            r.Y -= r.Bottom - screens.Bottom;
        r.X = Math.Max(r.X, screens.X);
        r.Y = Math.Max(r.Y, screens.Y);
        if (form.Location != r.Location)
			form.Location = r.Location;
    }

	/// <summary>
	/// Centers over the owner's bounds when there is one. Otherwise it centers on the primary
	/// working area's size measured from (0, 0): a 1920 by 1040 area and a 400 by 300 form give
	/// (760, 370).
	/// </summary>
	internal static void CenterForm(Form form)
	{
		Form owner = form.Owner;
		if (owner != null)
		{
			Rectangle ownerBounds = owner.Bounds;
			form.Location = new Point(ownerBounds.X + (ownerBounds.Width - form.Width) / 2, ownerBounds.Y + (ownerBounds.Height - form.Height) / 2);
			return;
		}
		Rectangle screenBounds = Screen.PrimaryScreen.WorkingArea;
		form.Location = new Point((screenBounds.Width - form.Width) / 2, (screenBounds.Height - form.Height) / 2);
	}

	/// <summary>
	/// Restores saved geometry. A size of (-1, -1) means none was saved, so maxSize scaled for DPI
	/// is used. The form is pulled on screen after both location and size are set, and a saved
	/// minimized state reopens as Normal.
	/// </summary>
	internal static void UpdateForm(Form form, Point location, Size size, Size maxSize, FormWindowState windowStates)
	{
		if (form.Location != location)
			form.Location = location;

		if (size.Width == -1 && size.Height == -1)
            size = FromSystemVisualStyleSize(maxSize);
        if (form.Size != size)
			form.Size = size;
		EnsureFormVisible(form);
		if (windowStates == FormWindowState.Minimized)
			windowStates = FormWindowState.Normal;
		if (form.WindowState != windowStates)
			form.WindowState = windowStates;
	}

    /// <summary>
    /// Scales a size designed for 96 DPI up to the DPI of a scratch 1x1 bitmap's graphics, with
    /// rounding; at 144 DPI a width of 400 becomes 600. Lower DPI values leave the size unchanged,
    /// and any exception also returns it unchanged.
    /// </summary>
    internal static Size FromSystemVisualStyleSize(Size size)
    {
        try
        {
            using (Bitmap image = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                if (graphics.DpiX > 96) 
                    size.Width = (Int32)Math.Round(size.Width * graphics.DpiX / 96.0);
                if (graphics.DpiY > 96) 
                    size.Height = (Int32)Math.Round(size.Height * graphics.DpiY / 96.0);
            }
        }
        catch
        {
        }
        return size;
    }

    /// <summary>
    /// Places the drop-down just below the control's bottom-left corner first, so its Bounds carry
    /// the real size. It is then kept inside the control's screen horizontally, and flipped to open
    /// above the control when it would run past the bottom edge.
    /// </summary>
    internal static void OpenDropDownMenu(ToolStripDropDown toolStripDropDown, Control control)
    {
		Point p = control.PointToScreen(new Point(0, control.Height));
		toolStripDropDown.Location = p;
		Rectangle screen = Screen.GetWorkingArea(control);
		Rectangle r = toolStripDropDown.Bounds;
		if (r.Right > screen.Right)
			r.X = screen.Right - r.Width;
		if (r.X < screen.X)
		    r.X = screen.X;
		if (r.Bottom > screen.Bottom)
		{
			p = control.PointToScreen(new Point(0, 0));
			r.Y = p.Y - r.Height;
		}
		toolStripDropDown.Location = r.Location;
	}

    #endregion

	#region Control visibility stuff

	/// <summary>
	/// Returns the first enabled direct child in the container's collection order, or null when
	/// none is enabled.
	/// </summary>
	internal static Control NextEnabledControlInContainer(Control container)
	{
		Control.ControlCollection controls = container.Controls;
		for (Int32 i = 0; i < controls.Count; i++)
		{
			Control control = controls[i];
			if (control.Enabled)
				return control;
		}
		return null;
	}

	/// <summary>
	/// Returns the first checked RadioButton among direct children only, or null.
	/// </summary>
	internal static RadioButton ActiveRadioButtonInContainer(Control container)
	{
		Control.ControlCollection controls = container.Controls;
		for (Int32 i = 0; i < controls.Count; i++)
		{
			Control control = controls[i];
			if (control is RadioButton)
			{
				RadioButton radioButton = (RadioButton)control;
				if (radioButton.Checked)
					return radioButton;
			}
		}
		return null;
	}

	/// <summary>
	/// True only when a checked radio button exists and is itself enabled.
	/// </summary>
	internal static Boolean IsCheckedAndEnabled(Control container)
	{
		RadioButton radioButton = ActiveRadioButtonInContainer(container);
		return (radioButton != null && radioButton.Enabled);
	}

	/// <summary>
	/// Checks the first enabled child only if it is a RadioButton; when the first enabled child is
	/// some other control, nothing changes.
	/// </summary>
	internal static void MarkFirstEnabledControlAsChecked(Control container)
	{
		Control control = NextEnabledControlInContainer(container);
		if (control is RadioButton)
			((RadioButton)control).Checked = true;
	}

	/// <summary>
	/// When val is false the box becomes three-state and Indeterminate whatever hasUniformValues
	/// says. When true it is two-state, Checked if the values are uniform and Unchecked otherwise.
	/// Each property is assigned only when it differs, so unchanged state raises no change events.
	/// </summary>
	internal static void SetChecked(CheckBox checkBox, Boolean hasUniformValues, Boolean val, Boolean hasEnabledObject)
	{
		Boolean threeState;
		CheckState state;
		if (val)
		{
			threeState = false;
			state = hasUniformValues ? CheckState.Checked : CheckState.Unchecked;
		}
		else
		{
			threeState = true;
			state = CheckState.Indeterminate;
		}
		if (checkBox.CheckState != state)
			checkBox.CheckState = state;
		if (checkBox.ThreeState != threeState)
			checkBox.ThreeState = threeState;
		if (checkBox.Enabled != hasEnabledObject)
			checkBox.Enabled = hasEnabledObject;
	}

	/// <summary>
	/// Checked only when check is set and the values are uniform; assigned only on change.
	/// </summary>
	internal static void SetChecked(RadioButton radioButton, Boolean hasUniformValues, Boolean check)
	{
		Boolean val = check && hasUniformValues;
		if (radioButton.Checked != val)
			radioButton.Checked = val;
	}

	/// <summary>
	/// The comboBox parameter carries the text to show. With uniform values the text is set, and if
	/// it does not take, as happens when a list box or drop-down-list combo box has no item with
	/// that text, the control is cleared. Non-uniform values clear both the text and the selection.
	/// </summary>
	internal static void SetChecked(ListControl list, String comboBox, Boolean hasUniformValues)
	{
		Boolean clear = !hasUniformValues;
		if (hasUniformValues)
		{
			if (!String.Equals(list.Text, comboBox))
				list.Text = comboBox;
			clear = !String.Equals(list.Text, comboBox);
		}
		if (clear)
		{
			if (!String.Equals(list.Text, ""))
				list.Text = "";
			if (list.SelectedIndex != -1)
				list.SelectedIndex = -1;
		}
	}

	/// <summary>
	/// Assigns only when the text differs, so TextChanged does not fire for an unchanged value.
	/// </summary>
	internal static void SetChecked(TextBox textBox, String text)
	{
		if (!String.Equals(textBox.Text, text))
			textBox.Text = text;
	}

	/// <summary>
	/// The error binder's display is refreshed only when its text actually changed.
	/// </summary>
	internal static void SetChecked(ErrorIconBinder binder, String text)
	{
		if (!String.Equals(binder.GetText(), text))
		{
			binder.SetText(text);
			binder.UpdateDisplay();
		}
	}
    #endregion

	#region Message Box

    /// <summary>
    /// The WinForms enums are cast numerically, so DialogOutcome and MessageButtons must share
    /// their numeric values; the icon is always the exclamation mark.
    /// </summary>
    internal static DialogOutcome ShowMessageBoxError(String message, String caption, MessageButtons buttons)
    {
		return (DialogOutcome)MessageBox.Show(message, caption, (MessageBoxButtons)buttons, MessageBoxIcon.Exclamation);
	}

    /// <summary>
    /// Shows the message with the caption, buttons, icon and default button stored in the
    /// MessageInfo, then stores the chosen result back into it for the caller to read.
    /// </summary>
    internal static DialogOutcome ShowMessageBoxError(MessageInfo exceptionInfo)
    {
		DialogOutcome result = ShowMessageBoxError(null, exceptionInfo.Message, exceptionInfo.GetCaption(), exceptionInfo.GetButtons(), exceptionInfo.GetIcon(), exceptionInfo.GetDefaultButton());
		exceptionInfo.SetResult(result);
		return result;
	}

    /// <summary>
    /// An exception with a null or empty message is shown as "General Exception." so the box is
    /// never blank.
    /// </summary>
    internal static DialogOutcome ShowMessageBoxError(Exception exception)
    {
		String targetString = exception.Message;
		if (targetString == null || targetString.Length == 0)
			targetString = "General Exception.";
		return ShowMessageBoxError(targetString);
    }

    /// <summary>
    /// The overloads below fill in a null owner, the CaptionErrorDefault caption, an OK button, the
    /// exclamation icon and the first default button as needed, ending in the full owner overload.
    /// </summary>
    internal static DialogOutcome ShowMessageBoxError(String message)
    {
        return ShowMessageBoxError(null, message, CaptionErrorDefault);
    }

    internal static DialogOutcome ShowMessageBoxError(String message, String caption)
    {
        return ShowMessageBoxError(null, message, caption);
    }

    internal static DialogOutcome ShowMessageBoxError(IWin32Window owner, String message)
    {
        return ShowMessageBoxError(owner, message, CaptionErrorDefault);
    }

    internal static DialogOutcome ShowMessageBoxError(IWin32Window owner, String message, String caption)
    {
        return ShowMessageBoxError(owner, message, caption, MessageButtons.OK, MessageIconKind.Exclamation, MessageDefaultButton.Button1);
    }

    /// <summary>
    /// Every overload ends here; the enum arguments are cast numerically to the WinForms types, and
    /// the box result is cast back to DialogOutcome.
    /// </summary>
    internal static DialogOutcome ShowMessageBoxError(IWin32Window owner, String message, String caption, MessageButtons buttons, MessageIconKind icon, MessageDefaultButton defaultButton)
	{
		return (DialogOutcome)MessageBox.Show(owner, message, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon, (MessageBoxDefaultButton)defaultButton);
	}

	#endregion

	#region Utilities - Navigate, Find, List Manipulation
	
	/// <summary>
	/// Moves one cell through a grid stored row by row, with index = row * columns + column, so
	/// columns must be positive. With jump the move is vertical and wraps into the next or previous
	/// column; otherwise it is horizontal and wraps into the next or previous row. The far ends
	/// wrap round the whole grid: with 3 rows and 4 columns, index 11 moving right gives 0, and
	/// index 9 jumping down gives 2.
	/// </summary>
	internal static Int32 GetAddressWithOffset(Int32 index, Int32 rows, Int32 columns, Boolean jump, Boolean positiveOffset)
	{
		Int32 row = index / columns;
		Int32 column = index % columns;
		Int32 stepLimitRow = rows - 1;
		Int32 stepLimitColumn = columns - 1;
		if (jump)
		{
			if (positiveOffset)
			{
				row++;
				if (row > stepLimitRow)
				{
					row = 0;
					column++;
					if (column > stepLimitColumn)
						column = 0;
				}
			}
			else
			{
				row--;
				if (row < 0)
				{
					row = stepLimitRow;
					column--;
					if (column < 0)
						column = stepLimitColumn;
				}
			}
		}
		else
		{
			if (positiveOffset)
			{
				column++;
				if (column > stepLimitColumn)
				{
					column = 0;
					row++;
					if (row > stepLimitRow)
						row = 0;
				}
			}
			else
			{
				column--;
				if (column < 0)
				{
					column = stepLimitColumn;
					row--;
					if (row < 0)
						row = stepLimitRow;
				}
			}
		}
		return (row * columns + column);
	}
	
	/// <summary>
	/// Copies a settings StringCollection into a List in the same order; a null collection throws.
	/// </summary>
	internal static List<String> ToList(StringCollection ssettings)
	{
		List<String> settings = new List<String>(ssettings.Count);
		for (Int32 i = 0; i < ssettings.Count; i++)
			settings.Add(ssettings[i]);
		return settings;
	}

	/// <summary>
	/// Copies a list into a new StringCollection for saving, keeping the order.
	/// </summary>
	internal static StringCollection ToStringCollection(List<String> settings)
	{
		StringCollection ssettings = new StringCollection();
		for (Int32 i = 0; i < settings.Count; i++)
			ssettings.Add(settings[i]);
		return ssettings;
	}

	#endregion

	#endregion

	/// <summary>
	/// The values 0 to 9 follow the order of AboveAverageList. ToString(AboveBelow, Int32) and
	/// ToAboveBelow use this enum to join the rule's kind and its standard-deviation count into one
	/// choice.
	/// </summary>
	internal enum AboveAverageType
	{
		ABOVE = 0,
		BELOW = 1,
		EQUAL_ABOVE = 2,
		EQUAL_BELOW = 3,
		ABOVE_1_STDDEV = 4,
		BELOW_1_STDDEV = 5,
		ABOVE_2_STDDEV = 6,
		BELOW_2_STDDEV = 7,
		ABOVE_3_STDDEV = 8,
		BELOW_3_STDDEV = 9
	}
}
