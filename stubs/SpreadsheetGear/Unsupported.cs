// Stand-in for the spreadsheet library's engine (absent from the commit): the members of the API
// interfaces that no caller uses. They throw NotSupportedException.

namespace SpreadsheetGear.Shapes
{
    using System;
    using System.Collections;
    using System.Data;
    using System.IO;

    internal partial class Characters
    {
        /// <summary>
        /// Deleting or inserting characters throws NotSupportedException in this stub; in
        /// SpreadsheetGear these calls edit the shape's text.
        /// </summary>
        void ICharacters.Delete() { throw new NotSupportedException(); }
        void ICharacters.Insert(string text) { throw new NotSupportedException(); }
    }

    internal partial class TextFont
    {
        /// <summary>
        /// Every IFont member below throws NotSupportedException here, including the Defined flags,
        /// ColorIndex, and the strikethrough, subscript, superscript and theme settings, all of
        /// which SpreadsheetGear's shape fonts can read and set.
        /// </summary>
        bool IFont.BoldDefined { get { throw new NotSupportedException(); } }
        bool IFont.ColorDefined { get { throw new NotSupportedException(); } }
        int IFont.ColorIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.ItalicDefined { get { throw new NotSupportedException(); } }
        bool IFont.NameDefined { get { throw new NotSupportedException(); } }
        bool IFont.OutlineFont { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.OutlineFontDefined { get { throw new NotSupportedException(); } }
        bool IFont.Shadow { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.ShadowDefined { get { throw new NotSupportedException(); } }
        bool IFont.SizeDefined { get { throw new NotSupportedException(); } }
        bool IFont.Strikethrough { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.StrikethroughDefined { get { throw new NotSupportedException(); } }
        bool IFont.Subscript { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.SubscriptDefined { get { throw new NotSupportedException(); } }
        bool IFont.Superscript { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.SuperscriptDefined { get { throw new NotSupportedException(); } }
        SpreadsheetGear.Themes.ColorSchemeIndex IFont.ThemeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IFont.TintAndShade { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.UnderlineDefined { get { throw new NotSupportedException(); } }
    }
}

namespace SpreadsheetGear
{
    using System;
    using System.Collections;
    using System.Data;
    using System.IO;

    internal partial class Interior
    {
        /// <summary>
        /// These IInterior members throw NotSupportedException in this stub, while SpreadsheetGear
        /// returns and applies color indexes, gradients, pattern colors and theme tints for a
        /// range's interior.
        /// </summary>
        bool IInterior.ColorDefined { get { throw new NotSupportedException(); } }
        int IInterior.ColorIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IGradient IInterior.Gradient { get { throw new NotSupportedException(); } }
        bool IInterior.GradientDefined { get { throw new NotSupportedException(); } }
        Color IInterior.PatternColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IInterior.PatternColorDefined { get { throw new NotSupportedException(); } }
        int IInterior.PatternColorIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IInterior.PatternDefined { get { throw new NotSupportedException(); } }
        SpreadsheetGear.Themes.ColorSchemeIndex IInterior.PatternThemeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IInterior.PatternTintAndShade { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        SpreadsheetGear.Themes.ColorSchemeIndex IInterior.ThemeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IInterior.TintAndShade { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }

    internal partial class NamedStyle
    {
        /// <summary>
        /// A named style's interior supports only Color here; the pattern, color index, gradient
        /// and theme members that SpreadsheetGear provides all throw NotSupportedException.
        /// </summary>
        bool IInterior.ColorDefined { get { throw new NotSupportedException(); } }
        int IInterior.ColorIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IGradient IInterior.Gradient { get { throw new NotSupportedException(); } }
        bool IInterior.GradientDefined { get { throw new NotSupportedException(); } }
        Pattern IInterior.Pattern { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Color IInterior.PatternColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IInterior.PatternColorDefined { get { throw new NotSupportedException(); } }
        int IInterior.PatternColorIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IInterior.PatternDefined { get { throw new NotSupportedException(); } }
        SpreadsheetGear.Themes.ColorSchemeIndex IInterior.PatternThemeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IInterior.PatternTintAndShade { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        SpreadsheetGear.Themes.ColorSchemeIndex IInterior.ThemeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IInterior.TintAndShade { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }

    internal partial class Name
    {
        /// <summary>
        /// Index, RefersToR1C1 and Visible of a defined name throw here, while SpreadsheetGear
        /// reports the name's position, gives its formula in R1C1 form and can hide or show it.
        /// </summary>
        int IName.Index { get { throw new NotSupportedException(); } }
        string IName.RefersToR1C1 { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IName.Visible { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }

    internal partial class RangeFont
    {
        /// <summary>
        /// Unlike SpreadsheetGear, a range font here throws NotSupportedException for the Defined
        /// flags, the color index, outline, shadow, subscript, superscript and theme members.
        /// </summary>
        bool IFont.BoldDefined { get { throw new NotSupportedException(); } }
        bool IFont.ColorDefined { get { throw new NotSupportedException(); } }
        int IFont.ColorIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.ItalicDefined { get { throw new NotSupportedException(); } }
        bool IFont.NameDefined { get { throw new NotSupportedException(); } }
        bool IFont.OutlineFont { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.OutlineFontDefined { get { throw new NotSupportedException(); } }
        bool IFont.Shadow { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.ShadowDefined { get { throw new NotSupportedException(); } }
        bool IFont.SizeDefined { get { throw new NotSupportedException(); } }
        bool IFont.StrikethroughDefined { get { throw new NotSupportedException(); } }
        bool IFont.Subscript { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.SubscriptDefined { get { throw new NotSupportedException(); } }
        bool IFont.Superscript { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.SuperscriptDefined { get { throw new NotSupportedException(); } }
        SpreadsheetGear.Themes.ColorSchemeIndex IFont.ThemeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IFont.TintAndShade { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IFont.UnderlineDefined { get { throw new NotSupportedException(); } }
    }

    internal partial class Range
    {
        /// <summary>
        /// Every IRange member in this part throws NotSupportedException, while SpreadsheetGear
        /// implements them all, among them filling and auto-filling, sorting, inserting and
        /// deleting cells, grouping and outlining, borders, hyperlinks, conditional formats, data
        /// tables and saving a range.
        /// </summary>
        bool IRange.AddIndent { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IRange.AddIndentDefined { get { throw new NotSupportedException(); } }
        bool IRange.AllowEdit { get { throw new NotSupportedException(); } }
        void IRange.AutoFill(IRange destination, AutoFillType autoFillType) { throw new NotSupportedException(); }
        void IRange.AutoFilter() { throw new NotSupportedException(); }
        void IRange.AutoFilter(int field, object criteria1, AutoFilterOperator op, object criteria2, bool visibleDropDown) { throw new NotSupportedException(); }
        void IRange.AutoFit() { throw new NotSupportedException(); }
        IBorders IRange.Borders { get { throw new NotSupportedException(); } }
        void IRange.ClearOutline() { throw new NotSupportedException(); }
        bool IRange.ColumnWidthDefined { get { throw new NotSupportedException(); } }
        void IRange.CopyDown() { throw new NotSupportedException(); }
        void IRange.CopyFromDataTable(DataTable dataTable, SpreadsheetGear.Data.SetDataFlags flags) { throw new NotSupportedException(); }
        void IRange.CopyRight() { throw new NotSupportedException(); }
        IRange IRange.CurrentArray { get { throw new NotSupportedException(); } }
        IRange IRange.CurrentRegion { get { throw new NotSupportedException(); } }
        void IRange.DataSeries(bool fillDown, DataSeriesType type, DataSeriesDate date, double step, double stop, bool trend) { throw new NotSupportedException(); }
        void IRange.Delete() { throw new NotSupportedException(); }
        void IRange.Delete(DeleteShiftDirection shiftDirection) { throw new NotSupportedException(); }
        IRange IRange.EndDown { get { throw new NotSupportedException(); } }
        IRange IRange.EndLeft { get { throw new NotSupportedException(); } }
        IRange IRange.EndRight { get { throw new NotSupportedException(); } }
        IRange IRange.EndUp { get { throw new NotSupportedException(); } }
        IRange IRange.EntireMergeArea { get { throw new NotSupportedException(); } }
        void IRange.FillDown() { throw new NotSupportedException(); }
        void IRange.FillLeft() { throw new NotSupportedException(); }
        void IRange.FillRight() { throw new NotSupportedException(); }
        void IRange.FillUp() { throw new NotSupportedException(); }
        IFormatConditions IRange.FormatConditions { get { throw new NotSupportedException(); } }
        bool IRange.FormatConditionsDefined { get { throw new NotSupportedException(); } }
        string IRange.FormulaArray { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IRange.FormulaHidden { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IRange.FormulaHiddenDefined { get { throw new NotSupportedException(); } }
        IRange IRange.GetArea(int index) { throw new NotSupportedException(); }
        ICharacters IRange.GetCharacters(int start, int length) { throw new NotSupportedException(); }
        DataSet IRange.GetDataSet(SpreadsheetGear.Data.GetDataFlags flags) { throw new NotSupportedException(); }
        DataTable IRange.GetDataTable(SpreadsheetGear.Data.GetDataFlags flags) { throw new NotSupportedException(); }
        bool IRange.GoalSeek(double goal, IRange changingCell) { throw new NotSupportedException(); }
        void IRange.Group() { throw new NotSupportedException(); }
        bool IRange.HasArray { get { throw new NotSupportedException(); } }
        bool IRange.HasArrayDefined { get { throw new NotSupportedException(); } }
        bool IRange.HasFormulaDefined { get { throw new NotSupportedException(); } }
        double IRange.Height { get { throw new NotSupportedException(); } }
        bool IRange.HorizontalAlignmentDefined { get { throw new NotSupportedException(); } }
        IHyperlinks IRange.Hyperlinks { get { throw new NotSupportedException(); } }
        int IRange.IndentLevel { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void IRange.Insert() { throw new NotSupportedException(); }
        void IRange.Insert(InsertShiftDirection shiftDirection) { throw new NotSupportedException(); }
        bool IRange.IsVolatileOrCircularFormula { get { throw new NotSupportedException(); } }
        bool IRange.LockedDefined { get { throw new NotSupportedException(); } }
        bool IRange.MergeCellsDefined { get { throw new NotSupportedException(); } }
        bool IRange.NumberFormatDefined { get { throw new NotSupportedException(); } }
        NumberFormatType IRange.NumberFormatType { get { throw new NotSupportedException(); } }
        int IRange.Orientation { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IRange.OrientationDefined { get { throw new NotSupportedException(); } }
        int IRange.OutlineLevel { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IRange.OutlineLevelDefined { get { throw new NotSupportedException(); } }
        PageBreak IRange.PageBreak { set { throw new NotSupportedException(); } }
        char IRange.PrefixCharacter { get { throw new NotSupportedException(); } }
        bool IRange.PrefixCharacterDefined { get { throw new NotSupportedException(); } }
        int IRange.Replace(string what, string replacement, LookAt lookAt, SearchOrder searchOrder, bool matchCase) { throw new NotSupportedException(); }
        bool IRange.RowHeightDefined { get { throw new NotSupportedException(); } }
        void IRange.SaveAs(string filename, FileFormat fileFormat) { throw new NotSupportedException(); }
        byte[] IRange.SaveToMemory(FileFormat fileFormat) { throw new NotSupportedException(); }
        void IRange.SaveToStream(Stream stream, FileFormat fileFormat) { throw new NotSupportedException(); }
        bool IRange.ShowDetail { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IRange.ShrinkToFit { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IRange.ShrinkToFitDefined { get { throw new NotSupportedException(); } }
        void IRange.Sort(SortOrientation orientation, bool caseSensitive, params SortKey[] keys) { throw new NotSupportedException(); }
        bool IRange.StyleDefined { get { throw new NotSupportedException(); } }
        IRange IRange.Subtract(IRange range2) { throw new NotSupportedException(); }
        void IRange.Table(IRange rowInput, IRange columnInput) { throw new NotSupportedException(); }
        void IRange.Ungroup() { throw new NotSupportedException(); }
        bool IRange.ValidationDefined { get { throw new NotSupportedException(); } }
        bool IRange.VerticalAlignmentDefined { get { throw new NotSupportedException(); } }
        double IRange.Width { get { throw new NotSupportedException(); } }
        bool IRange.WrapTextDefined { get { throw new NotSupportedException(); } }
    }

    internal partial class SheetCollection
    {
        /// <summary>
        /// Adding a worksheet after or before a given sheet throws here; SpreadsheetGear inserts
        /// the new sheet at that position.
        /// </summary>
        IWorksheet IWorksheets.AddAfter(ISheet sheet) { throw new NotSupportedException(); }
        IWorksheet IWorksheets.AddBefore(ISheet sheet) { throw new NotSupportedException(); }
    }

    internal partial class Styles
    {
        /// <summary>
        /// New named styles cannot be added in this stub; SpreadsheetGear's IStyles.Add creates one
        /// with the given name.
        /// </summary>
        IStyle IStyles.Add(string name) { throw new NotSupportedException(); }
    }

    internal partial class Validation
    {
        /// <summary>
        /// The error message and title, the in-cell dropdown, the input title and Modify of a
        /// validation all throw here, though SpreadsheetGear reads and changes each of them.
        /// </summary>
        string IValidation.ErrorMessage { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IValidation.ErrorTitle { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IValidation.InCellDropdown { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IValidation.InputTitle { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void IValidation.Modify(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2) { throw new NotSupportedException(); }
    }

    internal partial class WorkbookSet
    {
        /// <summary>
        /// These IWorkbookSet members throw NotSupportedException here; in SpreadsheetGear they
        /// register custom functions, set calculation, iteration and default-font options, report
        /// row, column and sheet limits, and build addresses through GetAddress.
        /// </summary>
        void IWorkbookSet.Add(SpreadsheetGear.CustomFunctions.Function customFunction) { throw new NotSupportedException(); }
        string IWorkbookSet.AltStartupPath { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorkbookSet.CalculateBeforeSave { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void IWorkbookSet.CalculateFullRebuild() { throw new NotSupportedException(); }
        bool IWorkbookSet.CalculationOnDemand { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IList IWorkbookSet.CustomLists { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IWorkbookSet.DefaultFontName { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IWorkbookSet.DefaultFontSize { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IWorkbookSet.Experimental { set { throw new NotSupportedException(); } }
        string IWorkbookSet.GetAddress(int row1, int column1, int row2, int column2, int rowBase, int columnBase, bool row1Abs, bool column1Abs, bool row2Abs, bool column2Abs, bool forceRange, ReferenceStyle referenceStyle) { throw new NotSupportedException(); }
        bool IWorkbookSet.IsTrial { get { throw new NotSupportedException(); } }
        bool IWorkbookSet.Iteration { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IWorkbookSet.LibraryPath { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IWorkbookSet.MaxChange { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IWorkbookSet.MaxColumns { get { throw new NotSupportedException(); } }
        int IWorkbookSet.MaxIterations { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IWorkbookSet.MaxRecursions { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IWorkbookSet.MaxRows { get { throw new NotSupportedException(); } }
        int IWorkbookSet.MaxWorksheets { get { throw new NotSupportedException(); } }
        bool IWorkbookSet.NeverRecalc { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorkbookSet.ReadObjects { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorkbookSet.ReadVBA { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void IWorkbookSet.Remove(SpreadsheetGear.CustomFunctions.Function customFunction) { throw new NotSupportedException(); }
        void IWorkbookSet.RewindLock(int rewindCount) { throw new NotSupportedException(); }
        string IWorkbookSet.StartupPath { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IWorkbookSet.UnwindLock() { throw new NotSupportedException(); }
    }

    internal partial class Workbooks
    {
        /// <summary>
        /// Opening a password-protected workbook from a file, from memory or from a stream throws
        /// in this stub, while SpreadsheetGear opens it with the given password.
        /// </summary>
        IWorkbook IWorkbooks.Open(string filename, string password) { throw new NotSupportedException(); }
        IWorkbook IWorkbooks.OpenFromMemory(byte[] buffer, string password) { throw new NotSupportedException(); }
        IWorkbook IWorkbooks.OpenFromStream(Stream stream, string password) { throw new NotSupportedException(); }
    }

    internal partial class Workbook
    {
        /// <summary>
        /// Saving with a password or to a stream, protection, date and number conversion, themes,
        /// colors and the other IWorkbook members below throw NotSupportedException here;
        /// SpreadsheetGear implements each of them.
        /// </summary>
        IColors IWorkbook.Colors { get { throw new NotSupportedException(); } }
        double IWorkbook.DateTimeToNumber(DateTime dateTime) { throw new NotSupportedException(); }
        DisplayDrawingObjects IWorkbook.DisplayDrawingObjects { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        DataSet IWorkbook.GetDataSet(SpreadsheetGear.Data.GetDataFlags flags) { throw new NotSupportedException(); }
        DataSet IWorkbook.GetDataSet(string reference, SpreadsheetGear.Data.GetDataFlags flags) { throw new NotSupportedException(); }
        IIconSets IWorkbook.IconSets { get { throw new NotSupportedException(); } }
        DateTime IWorkbook.NumberToDateTime(double number) { throw new NotSupportedException(); }
        bool IWorkbook.PrecisionAsDisplayed { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void IWorkbook.Protect(string password, bool protectStructure, bool protectWindows) { throw new NotSupportedException(); }
        bool IWorkbook.ProtectStructure { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorkbook.ProtectWindows { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorkbook.ReadOnlyRecommended { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void IWorkbook.SaveAs(string filename, FileFormat fileFormat, string password) { throw new NotSupportedException(); }
        bool IWorkbook.SaveLinkValues { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        byte[] IWorkbook.SaveToMemory(FileFormat fileFormat, string password) { throw new NotSupportedException(); }
        Stream IWorkbook.SaveToStream(FileFormat fileFormat) { throw new NotSupportedException(); }
        void IWorkbook.SaveToStream(Stream stream, FileFormat fileFormat, string password) { throw new NotSupportedException(); }
        SpreadsheetGear.Themes.ITheme IWorkbook.Theme { get { throw new NotSupportedException(); } }
        void IWorkbook.Unprotect(string password) { throw new NotSupportedException(); }
        UpdateLinks IWorkbook.UpdateLinks { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IWorkbookWindowInfos IWorkbook.WindowInfos { get { throw new NotSupportedException(); } }
        bool IWorkbook.WriteReserved { get { throw new NotSupportedException(); } }
        string IWorkbook.WriteReservedBy { get { throw new NotSupportedException(); } }
    }

    internal partial class WorksheetWindowInfo
    {
        /// <summary>
        /// Pane, split, gridline, view, shape-selection and point-conversion members of a sheet
        /// window throw here, whereas SpreadsheetGear supports them.
        /// </summary>
        int IWorksheetWindowInfo.ActiveCellAreaIndex { get { throw new NotSupportedException(); } }
        double IWorksheetWindowInfo.ColumnToPoints(double column) { throw new NotSupportedException(); }
        bool IWorksheetWindowInfo.DisplayOutline { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorksheetWindowInfo.DisplayRightToLeft { get { throw new NotSupportedException(); } }
        Color IWorksheetWindowInfo.GridlineColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IWorksheetWindowInfo.GridlineColorIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IWorksheetWindowInfo.Index { get { throw new NotSupportedException(); } }
        IPanes IWorksheetWindowInfo.Panes { get { throw new NotSupportedException(); } }
        double IWorksheetWindowInfo.PointsToColumn(double x) { throw new NotSupportedException(); }
        double IWorksheetWindowInfo.PointsToRow(double y) { throw new NotSupportedException(); }
        double IWorksheetWindowInfo.RowToPoints(double row) { throw new NotSupportedException(); }
        void IWorksheetWindowInfo.SetSelection(SpreadsheetGear.Shapes.IShapeRange selection, bool replace) { throw new NotSupportedException(); }
        SpreadsheetGear.Shapes.IShapeRange IWorksheetWindowInfo.ShapeSelection { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IWorksheetWindowInfo.SplitHorizontal { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        double IWorksheetWindowInfo.SplitVertical { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        WindowView IWorksheetWindowInfo.View { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }

    internal partial class Worksheet
    {
        /// <summary>
        /// Copying or moving a sheet, evaluating formulas, page setup and page breaks, outlines,
        /// hyperlinks, auto filters and saving a single worksheet all throw NotSupportedException
        /// in this stub, unlike SpreadsheetGear.
        /// </summary>
        ISheet ISheet.CopyAfter(ISheet sheet) { throw new NotSupportedException(); }
        ISheet ISheet.CopyBefore(ISheet sheet) { throw new NotSupportedException(); }
        IRange[] ISheet.EvaluateRanges(string formula) { throw new NotSupportedException(); }
        object ISheet.EvaluateValue(string formula) { throw new NotSupportedException(); }
        object[] ISheet.EvaluateValues(string formula) { throw new NotSupportedException(); }
        ISheet ISheet.MoveAfter(ISheet sheet) { throw new NotSupportedException(); }
        ISheet ISheet.MoveBefore(ISheet sheet) { throw new NotSupportedException(); }
        ITab ISheet.Tab { get { throw new NotSupportedException(); } }
        IAutoFilter IWorksheet.AutoFilter { get { throw new NotSupportedException(); } }
        bool IWorksheet.AutoFilterMode { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorksheet.DisplayAutomaticPageBreaks { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IHPageBreaks IWorksheet.HPageBreaks { get { throw new NotSupportedException(); } }
        IHyperlinks IWorksheet.Hyperlinks { get { throw new NotSupportedException(); } }
        IOutline IWorksheet.Outline { get { throw new NotSupportedException(); } }
        IPageSetup IWorksheet.PageSetup { get { throw new NotSupportedException(); } }
        void IWorksheet.SaveAs(string filename, FileFormat fileFormat) { throw new NotSupportedException(); }
        byte[] IWorksheet.SaveToMemory(FileFormat fileFormat) { throw new NotSupportedException(); }
        void IWorksheet.SaveToStream(Stream stream, FileFormat fileFormat) { throw new NotSupportedException(); }
        double IWorksheet.StandardWidth { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorksheet.TransitionExpEval { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IWorksheet.TransitionFormEntry { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IVPageBreaks IWorksheet.VPageBreaks { get { throw new NotSupportedException(); } }
        IWorksheetWindowInfos IWorksheet.WindowInfos { get { throw new NotSupportedException(); } }
    }
}
