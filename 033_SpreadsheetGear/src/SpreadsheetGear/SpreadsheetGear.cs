/*
 * Declares the public contract of a spreadsheet object model as interfaces and enums, with no
 * implementation. An IWorkbookSet exposes IWorkbooks; each IWorkbook exposes ISheets, IWorksheets,
 * IStyles and window info; each IWorksheet exposes IRange values, page breaks and window info.
 * Most IRange navigation members return another IRange, so calls chain from one block of cells to
 * the next. Every plural-named collection interface has an int indexer and a Count, and some add
 * IEnumerable, Add, Contains or a string indexer. The enums supply the option and result codes
 * these members use, several with explicit, gapped or shared numbers that matter when values are
 * cast or stored as integers.
 */
namespace SpreadsheetGear
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// A single pane of a worksheet window. ScrollRow and ScrollColumn are both readable and
    /// writable, so a caller can save a pane's scroll position and restore it later.
    /// </summary>
    public interface IPane
    {
        int Index { get; }

        int ScrollColumn { get; set; }

        int ScrollRow { get; set; }

        void Activate();
    }

    /// <summary>
    /// Read-only collection reached through IWorksheetWindowInfo.Panes. It has no Add and is not
    /// IEnumerable, so callers walk it with a loop over the int indexer up to Count.
    /// </summary>
    public interface IPanes
    {
        IPane this[int index] { get; }

        int Count { get; }
    }

    /// <summary>
    /// Central cell-block contract. It implements the non-generic IEnumerable, so a foreach over it
    /// yields object items that need a cast.
    /// </summary>
    public interface IRange : System.Collections.IEnumerable, IPrintable
    {
        /// <summary>
        /// Three indexers select a sub-block by address text, by one row and column pair, or by two
        /// corner pairs. Each returns IRange, so the result can be indexed again.
        /// </summary>
        IRange this[string address] { get; }

        IRange this[int row, int column] { get; }

        IRange this[int row1, int column1, int row2, int column2] { get; }

        /// <summary>
        /// Many settable format properties come with a read-only bool of the same name plus
        /// Defined, as AddIndent does here. A format property added to this contract would follow
        /// the same pairing.
        /// </summary>
        bool AddIndent { get; set; }

        bool AddIndentDefined { get; }

        string Address { get; }

        bool AllowEdit { get; }

        int AreaCount { get; }

        IAreas Areas { get; }

        IBorders Borders { get; }

        IRange Cells { get; }

        int Column { get; }

        int ColumnCount { get; }

        IRange Columns { get; }

        double ColumnWidth { get; set; }

        bool ColumnWidthDefined { get; }

        IComment Comment { get; }

        /// <summary>
        /// Count returns int while CellCount returns long. A block of 100,000 rows by 30,000
        /// columns holds 3,000,000,000 cells, which exceeds int.MaxValue (2,147,483,647), so new
        /// code should use CellCount, RowCount or ColumnCount as the attribute directs.
        /// </summary>
        [Obsolete("Use IRange.CellCount, IRange.RowCount or IRange.ColumnCount")]
        int Count { get; }

        long CellCount { get; }

        IRange CurrentArray { get; }

        IRange CurrentRegion { get; }

        IRange EndDown { get; }

        IRange EndLeft { get; }

        IRange EndRight { get; }

        IRange EndUp { get; }

        IRange EntireColumn { get; }

        IRange EntireMergeArea { get; }

        IRange EntireRow { get; }

        string Entry { get; }

        IFont Font { get; }

        IFormatConditions FormatConditions { get; }

        bool FormatConditionsDefined { get; }

        string Formula { get; set; }

        string FormulaArray { get; set; }

        bool FormulaHidden { get; set; }

        bool FormulaHiddenDefined { get; }

        string FormulaR1C1 { get; set; }

        bool HasArray { get; }

        bool HasArrayDefined { get; }

        bool HasFormula { get; }

        bool HasFormulaDefined { get; }

        bool HasValidation { get; }

        double Height { get; }

        bool Hidden { get; set; }

        HAlign HorizontalAlignment { get; set; }

        bool HorizontalAlignmentDefined { get; }

        IHyperlinks Hyperlinks { get; }

        /// <summary>
        /// IRange, ISheet, IWorkbook and IWorkbookSet each expose IsDisposed, so a caller holding
        /// any of them can test it before use.
        /// </summary>
        bool IsDisposed { get; }

        bool IsEntireColumns { get; }

        bool IsEntireRows { get; }

        bool IsVolatileOrCircularFormula { get; }

        int IndentLevel { get; set; }

        IInterior Interior { get; }

        bool Locked { get; set; }

        bool LockedDefined { get; }

        IRange MergeArea { get; }

        bool MergeCells { get; set; }

        bool MergeCellsDefined { get; }

        IName Name { get; }

        string NumberFormat { get; set; }

        NumberFormatType NumberFormatType { get; }

        bool NumberFormatDefined { get; }

        int OutlineLevel { get; set; }

        bool OutlineLevelDefined { get; }

        int Orientation { get; set; }

        bool OrientationDefined { get; }

        /// <summary>
        /// PageBreak has only a setter, so a range's break state cannot be read back through
        /// IRange. The worksheet's VPageBreaks collection exposes break locations as IRange values.
        /// </summary>
        PageBreak PageBreak { set; }

        char PrefixCharacter { get; }

        bool PrefixCharacterDefined { get; }

        IRange Range { get; }

        int Row { get; }

        int RowCount { get; }

        double RowHeight { get; set; }

        bool RowHeightDefined { get; }

        IRange Rows { get; }

        bool ShowDetail { get; set; }

        bool ShrinkToFit { get; set; }

        bool ShrinkToFitDefined { get; }

        IStyle Style { get; set; }

        bool StyleDefined { get; }

        string Text { get; }

        IValidation Validation { get; }

        bool ValidationDefined { get; }

        /// <summary>
        /// Value is typed object, so callers must test or cast what they read. The ValueType
        /// property below reports one of Empty, Number, Text, Logical or Error for the same range.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// This name binds to the ValueType enum declared in this namespace, not to
        /// System.ValueType. Members of the enclosing namespace are looked up before names brought
        /// in by the using System directive.
        /// </summary>
        ValueType ValueType { get; }

        VAlign VerticalAlignment { get; set; }

        bool VerticalAlignmentDefined { get; }

        double Width { get; }

        /// <summary>
        /// Each range links back to its worksheet and workbook set, so code given only an IRange
        /// can climb the object tree.
        /// </summary>
        IWorkbookSet WorkbookSet { get; }

        IWorksheet Worksheet { get; }

        bool WrapText { get; set; }

        bool WrapTextDefined { get; }

        void Activate();

        IComment AddComment(string text);

        void AutoFill(IRange destination, AutoFillType autoFillType);

        void AutoFilter();

        void AutoFilter(int field, object criteria1, AutoFilterOperator op, object criteria2, bool visibleDropDown);

        void AutoFit();

        void Clear();

        void ClearComments();

        void ClearContents();

        void ClearFormats();

        void ClearOutline();

        void Copy(IRange destination);

        /// <summary>
        /// The long Copy overload takes a PasteType and a PasteOperation from the enums below, plus
        /// skipBlanks and transpose flags. The one-argument overload above takes none of these
        /// options.
        /// </summary>
        void Copy(IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose);

        [Obsolete("Use IRange.FillDown")]
        void CopyDown();

        /// <summary>
        /// CopyFromDataTable, GetDataTable and GetDataSet take System.Data types together with flag
        /// types from the nested Data namespace.
        /// </summary>
        void CopyFromDataTable(DataTable dataTable, SpreadsheetGear.Data.SetDataFlags flags);

        [Obsolete("Use IRange.FillRight")]
        void CopyRight();

        void DataSeries(bool fillDown, DataSeriesType type, DataSeriesDate date, double step, double stop, bool trend);

        void Delete();

        void Delete(DeleteShiftDirection shiftDirection);

        void FillDown();

        void FillLeft();

        void FillRight();

        void FillUp();

        /// <summary>
        /// Find takes the range to search after, the lookIn, lookAt, searchOrder and
        /// searchDirection enums, and a matchCase flag, and it returns an IRange.
        /// </summary>
        IRange Find(string what, IRange after, FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SearchDirection searchDirection, bool matchCase);

        /// <summary>
        /// Replace shares Find's lookAt, searchOrder and matchCase options but has no direction or
        /// start range. It returns an int rather than a range.
        /// </summary>
        int Replace(string what, string replacement, LookAt lookAt, SearchOrder searchOrder, bool matchCase);

        /// <summary>
        /// Unlike the option-free Address property, GetAddress takes separate absolute flags for
        /// row and column, a ReferenceStyle, an external flag and a relativeTo range.
        /// </summary>
        string GetAddress(bool rowAbsolute, bool colAbsolute, ReferenceStyle referenceStyle, bool external, IRange relativeTo);

        IRange GetArea(int index);

        ICharacters GetCharacters(int start, int length);

        DataTable GetDataTable(SpreadsheetGear.Data.GetDataFlags flags);

        DataSet GetDataSet(SpreadsheetGear.Data.GetDataFlags flags);

        bool GoalSeek(double goal, IRange changingCell);

        void Group();

        void Insert();

        void Insert(InsertShiftDirection shiftDirection);

        IRange Intersect(IRange range2);

        void Merge();

        IRange Offset(int rowOffset, int columnOffset);

        void SaveAs(string filename, FileFormat fileFormat);

        byte[] SaveToMemory(FileFormat fileFormat);

        void SaveToStream(Stream stream, FileFormat fileFormat);

        void Select();

        /// <summary>
        /// Sort takes its keys as a params array, so callers may pass any number of SortKey values
        /// inline or as an array, including none at all.
        /// </summary>
        void Sort(SortOrientation orientation, bool caseSensitive, params SortKey[] keys);

        /// <summary>
        /// Subtract, Intersect and Union each combine two ranges into a new IRange. A result made
        /// of several parts is inspected through AreaCount, Areas and GetArea.
        /// </summary>
        IRange Subtract(IRange range2);

        void Table(IRange rowInput, IRange columnInput);

        void Ungroup();

        IRange Union(IRange range2);

        void UnMerge();
    }

    public interface IRectangularGradient : IGradient
    {
        double RectangleBottom { get; set; }

        double RectangleLeft { get; set; }

        double RectangleRight { get; set; }

        double RectangleTop { get; set; }
    }

    /// <summary>
    /// Base sheet contract that IWorksheet extends. Type returns a SheetType, so code holding an
    /// ISheet can check the kind before casting to IWorksheet.
    /// </summary>
    public interface ISheet : IPrintable
    {
        int Index { get; }

        bool IsDisposed { get; }

        string Name { get; set; }

        ITab Tab { get; }

        SheetType Type { get; }

        SheetVisibility Visible { get; set; }

        IWorkbook Workbook { get; }

        IWorkbookSet WorkbookSet { get; }

        /// <summary>
        /// CopyAfter, CopyBefore, MoveAfter and MoveBefore each take the neighbouring sheet as the
        /// anchor and return an ISheet.
        /// </summary>
        ISheet CopyAfter(ISheet sheet);

        ISheet CopyBefore(ISheet sheet);

        void Delete();

        /// <summary>
        /// Each Evaluate method takes a formula string. EvaluateRange and EvaluateValue return a
        /// single result, while EvaluateRanges and EvaluateValues return arrays.
        /// </summary>
        IRange EvaluateRange(string formula);

        IRange[] EvaluateRanges(string formula);

        object EvaluateValue(string formula);

        object[] EvaluateValues(string formula);

        ISheet MoveAfter(ISheet sheet);

        ISheet MoveBefore(ISheet sheet);

        void Select();
    }

    /// <summary>
    /// Lists sheets of every kind as ISheet rather than IWorksheet. It offers Contains but no Add;
    /// adding worksheets goes through IWorksheets.Add, AddAfter or AddBefore.
    /// </summary>
    public interface ISheets : IEnumerable
    {
        ISheet this[int index] { get; }

        IWorkbookSet WorkbookSet { get; }

        int Count { get; }

        bool Contains(ISheet sheet);
    }

    /// <summary>
    /// Styles can be reached by int position or by string name through two indexers. Add takes a
    /// name and returns the new IStyle.
    /// </summary>
    public interface IStyles : IEnumerable
    {
        IStyle this[int index] { get; }

        IStyle this[string index] { get; }

        int Count { get; }

        IStyle Add(string name);
    }

    public interface ITab
    {
        Color Color { get; set; }

        int ColorIndex { get; set; }

        SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor { get; set; }

        double TintAndShade { get; set; }
    }

    public interface ITop10
    {
        bool Percent { get; set; }

        int Rank { get; set; }

        TopBottom TopBottom { get; set; }
    }

    public interface IUniqueValues
    {
        DupeUnique DupeUnique { get; set; }
    }

    /// <summary>
    /// A vertical page break. Location is a settable IRange, while Extent is read-only and reports
    /// Full or Partial.
    /// </summary>
    public interface IVPageBreak
    {
        PageBreakExtent Extent { get; }

        IRange Location { get; set; }

        void Delete();
    }

    public interface IVPageBreaks
    {
        IVPageBreak this[int index] { get; }

        int Count { get; }

        /// <summary>
        /// Add takes the range the break goes before and returns the new IVPageBreak.
        /// </summary>
        IVPageBreak Add(IRange before);
    }

    /// <summary>
    /// Type, AlertStyle, Operator, Formula1 and Formula2 are read-only here, so they change only
    /// through Add or Modify, which take all five together. The message, title and flag properties
    /// are set one at a time.
    /// </summary>
    public interface IValidation
    {
        ValidationAlertStyle AlertStyle { get; }

        string ErrorMessage { get; set; }

        string ErrorTitle { get; set; }

        string Formula1 { get; }

        string Formula2 { get; }

        bool IgnoreBlank { get; set; }

        bool InCellDropdown { get; set; }

        string InputMessage { get; set; }

        string InputTitle { get; set; }

        ValidationOperator Operator { get; }

        bool ShowError { get; set; }

        bool ShowInputMessage { get; set; }

        ValidationType Type { get; }

        bool Value { get; }

        /// <summary>
        /// Add and Modify share one parameter list, so a caller switching between them passes the
        /// same five values.
        /// </summary>
        void Add(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2);

        void Modify(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2);

        void Delete();
    }

    /// <summary>
    /// Workbook contract reached through IWorkbooks. It holds sheets, styles, names, theme and
    /// window info, and can save to a file, a byte array or a stream.
    /// </summary>
    public interface IWorkbook : IPrintable
    {
        ISheet ActiveSheet { get; }

        IWorksheet ActiveWorksheet { get; }

        IColors Colors { get; }

        bool Date1904 { get; }

        DisplayDrawingObjects DisplayDrawingObjects { get; set; }

        FileFormat FileFormat { get; }

        string FullName { get; set; }

        IIconSets IconSets { get; }

        bool IsDisposed { get; }

        bool IsModified { get; set; }

        string Name { get; }

        INames Names { get; }

        bool PrecisionAsDisplayed { get; set; }

        bool ProtectStructure { get; set; }

        bool ProtectWindows { get; set; }

        bool ReadOnlyRecommended { get; set; }

        bool SaveLinkValues { get; set; }

        ISheets Sheets { get; }

        IStyles Styles { get; }

        SpreadsheetGear.Themes.ITheme Theme { get; }

        UpdateLinks UpdateLinks { get; set; }

        IWorkbookSet WorkbookSet { get; }

        IWorkbookWindowInfo WindowInfo { get; }

        IWorkbookWindowInfos WindowInfos { get; }

        IWorksheets Worksheets { get; }

        bool WriteReserved { get; }

        string WriteReservedBy { get; }

        void Close();

        /// <summary>
        /// DateTimeToNumber and NumberToDateTime convert in opposite directions by signature.
        /// Date1904 is a read-only setting on the same workbook.
        /// </summary>
        double DateTimeToNumber(DateTime dateTime);

        DataSet GetDataSet(SpreadsheetGear.Data.GetDataFlags flags);

        DataSet GetDataSet(string reference, SpreadsheetGear.Data.GetDataFlags flags);

        void Protect(string password, bool protectStructure, bool protectWindows);

        DateTime NumberToDateTime(double number);

        /// <summary>
        /// Save takes no file name while SaveAs takes one. SaveAs, SaveToMemory and the
        /// stream-writing SaveToStream each come in a password form and a no-password form.
        /// </summary>
        void Save();

        void SaveAs(string filename, FileFormat fileFormat);

        void SaveAs(string filename, FileFormat fileFormat, string password);

        byte[] SaveToMemory(FileFormat fileFormat);

        byte[] SaveToMemory(FileFormat fileFormat, string password);

        void SaveToStream(Stream stream, FileFormat fileFormat);

        void SaveToStream(Stream stream, FileFormat fileFormat, string password);

        /// <summary>
        /// This SaveToStream overload returns a Stream instead of taking one from the caller, and
        /// it has no password form.
        /// </summary>
        Stream SaveToStream(FileFormat fileFormat);

        void Unprotect(string password);
    }

    /// <summary>
    /// Root object exposing the workbooks, calculation, iteration, culture and default-font
    /// settings. It is IDisposable, so callers should dispose it when done, for example with a
    /// using block.
    /// </summary>
    public interface IWorkbookSet : IDisposable
    {
        string AltStartupPath { get; set; }

        bool BackgroundCalculation { get; set; }

        Calculation Calculation { get; set; }

        bool CalculateBeforeSave { get; set; }

        bool CalculationOnDemand { get; set; }

        CultureInfo Culture { get; }

        IList CustomLists { get; set; }

        string DefaultFontName { get; set; }

        double DefaultFontSize { get; set; }

        /// <summary>
        /// Experimental and IRange.PageBreak are the only write-only properties in this file.
        /// Values assigned to them cannot be read back through these interfaces.
        /// </summary>
        string Experimental { set; }

        /// <summary>
        /// HasLock, GetLock, ReleaseLock, UnwindLock and RewindLock form one locking group on the
        /// set. UnwindLock returns an int and RewindLock takes an int count, so the two match by
        /// type.
        /// </summary>
        bool HasLock { get; }

        bool IsDisposed { get; }

        bool IsTrial { get; }

        bool Iteration { get; set; }

        string LibraryPath { get; set; }

        double MaxChange { get; set; }

        /// <summary>
        /// MaxRows, MaxColumns and MaxWorksheets are read-only limits, unlike MaxIterations,
        /// MaxRecursions and MaxChange, which callers may set.
        /// </summary>
        int MaxColumns { get; }

        int MaxIterations { get; set; }

        int MaxRows { get; }

        int MaxRecursions { get; set; }

        int MaxWorksheets { get; }

        bool NeverRecalc { get; set; }

        bool ReadObjects { get; set; }

        bool ReadVBA { get; set; }

        ReferenceStyle ReferenceStyle { get; set; }

        string StartupPath { get; set; }

        int SheetsInNewWorkbook { get; set; }

        IWorkbooks Workbooks { get; }

        /// <summary>
        /// Custom functions are registered on the whole set with Add and removed with Remove. Both
        /// take a Function type from the nested CustomFunctions namespace.
        /// </summary>
        void Add(SpreadsheetGear.CustomFunctions.Function customFunction);

        /// <summary>
        /// BeginUpdate has a matching EndUpdate. Calling them in try/finally keeps the pair
        /// balanced even when the work between them throws.
        /// </summary>
        void BeginUpdate();

        void Calculate();

        void CalculateFull();

        void CalculateFullRebuild();

        void EndUpdate();

        /// <summary>
        /// The short GetAddress takes one row and one column. The long form takes two corners, a
        /// row and column base, four absolute flags, a forceRange flag and a ReferenceStyle.
        /// </summary>
        string GetAddress(int row, int col);

        string GetAddress(int row1, int column1, int row2, int column2, int rowBase, int columnBase, bool row1Abs, bool column1Abs, bool row2Abs, bool column2Abs, bool forceRange, ReferenceStyle referenceStyle);

        void GetLock();

        void ReleaseLock();

        void Remove(SpreadsheetGear.CustomFunctions.Function customFunction);

        void RewindLock(int rewindCount);

        int UnwindLock();
    }

    public interface IWorkbookWindowInfos
    {
        IWorkbookWindowInfo this[int index] { get; }

        int Count { get; }

        IWorkbook Workbook { get; }

        IWorkbookWindowInfo Add();
    }

    /// <summary>
    /// Workbooks can be opened from a file name, a byte array or a stream, each with or without a
    /// password, and can be looked up by int position or by name.
    /// </summary>
    public interface IWorkbooks : IEnumerable
    {
        IWorkbook this[int index] { get; }

        IWorkbook this[string name] { get; }

        int Count { get; }

        IWorkbookSet WorkbookSet { get; }

        IWorkbook Add();

        void Close();

        bool Contains(IWorkbook workbook);

        IWorkbook Open(string filename);

        IWorkbook Open(string filename, string password);

        IWorkbook OpenFromMemory(byte[] buffer);

        IWorkbook OpenFromMemory(byte[] buffer, string password);

        IWorkbook OpenFromStream(Stream stream);

        IWorkbook OpenFromStream(Stream stream, string password);
    }

    /// <summary>
    /// Extends ISheet with cell access through Cells, Range and UsedRange, plus page setup, page
    /// breaks, outline, shapes, window info and protection. IPrintable is listed again although
    /// ISheet already inherits it, which changes nothing in C#.
    /// </summary>
    public interface IWorksheet : ISheet, IPrintable
    {
        IAutoFilter AutoFilter { get; }

        bool AutoFilterMode { get; set; }

        IRange Cells { get; }

        bool DisplayAutomaticPageBreaks { get; set; }

        IHPageBreaks HPageBreaks { get; }

        IHyperlinks Hyperlinks { get; }

        INames Names { get; }

        IOutline Outline { get; }

        IPageSetup PageSetup { get; }

        bool ProtectContents { get; set; }

        IRange Range { get; }

        /// <summary>
        /// These three save members match IRange's SaveAs, SaveToMemory and SaveToStream
        /// signatures. Unlike IWorkbook's save members, they have no password overloads.
        /// </summary>
        void SaveAs(string filename, FileFormat fileFormat);

        byte[] SaveToMemory(FileFormat fileFormat);

        void SaveToStream(Stream stream, FileFormat fileFormat);

        SpreadsheetGear.Shapes.IShapes Shapes { get; }

        double StandardWidth { get; set; }

        bool TransitionExpEval { get; set; }

        bool TransitionFormEntry { get; set; }

        IRange UsedRange { get; }

        IVPageBreaks VPageBreaks { get; }

        IWorksheetWindowInfo WindowInfo { get; }

        IWorksheetWindowInfos WindowInfos { get; }

        void Protect(string password);

        void Unprotect(string password);
    }

    /// <summary>
    /// View state for one worksheet window: selection, active cell and pane, display flags,
    /// gridline colour, scroll position, split and freeze settings, and zoom.
    /// </summary>
    public interface IWorksheetWindowInfo
    {
        IRange ActiveCell { get; }

        int ActiveCellAreaIndex { get; }

        IPane ActivePane { get; }

        bool DisplayFormulas { get; set; }

        bool DisplayGridlines { get; set; }

        bool DisplayHeadings { get; set; }

        bool DisplayOutline { get; set; }

        bool DisplayRightToLeft { get; }

        bool DisplayZeros { get; set; }

        bool FreezePanes { get; set; }

        Color GridlineColor { get; set; }

        int GridlineColorIndex { get; set; }

        int Index { get; }

        IPanes Panes { get; }

        IRange RangeSelection { get; set; }

        SpreadsheetGear.Shapes.IShapeRange ShapeSelection { get; set; }

        int ScrollColumn { get; set; }

        int ScrollRow { get; set; }

        int SplitColumns { get; set; }

        double SplitHorizontal { get; set; }

        int SplitRows { get; set; }

        double SplitVertical { get; set; }

        WindowView View { get; set; }

        IWorksheet Worksheet { get; }

        int Zoom { get; set; }

        /// <summary>
        /// ColumnToPoints pairs with PointsToColumn, and RowToPoints with PointsToRow. All four
        /// take and return double, so the signatures allow fractional rows and columns.
        /// </summary>
        double ColumnToPoints(double column);

        double PointsToColumn(double x);

        double PointsToRow(double y);

        double RowToPoints(double row);

        /// <summary>
        /// One SetSelection overload is for cell ranges and takes the active cell and its area
        /// index. The other is for shapes and takes a replace flag.
        /// </summary>
        void SetSelection(IRange selection, IRange activeCell, int activeCellAreaIndex);

        void SetSelection(SpreadsheetGear.Shapes.IShapeRange selection, bool replace);
    }

    public interface IWorksheetWindowInfos
    {
        IWorksheetWindowInfo this[int index] { get; }

        int Count { get; }

        IWorksheet Worksheet { get; }
    }

    /// <summary>
    /// Typed as IWorksheet only. Unlike ISheets, it can add sheets at the end or next to an
    /// existing ISheet and look them up by name.
    /// </summary>
    public interface IWorksheets : IEnumerable
    {
        IWorksheet this[int index] { get; }

        IWorksheet this[string name] { get; }

        int Count { get; }

        IWorkbookSet WorkbookSet { get; }

        IWorksheet Add();

        IWorksheet AddAfter(ISheet sheet);

        IWorksheet AddBefore(ISheet sheet);

        bool Contains(IWorksheet worksheet);
    }

    /// <summary>
    /// Values run 1 to 52 and NoCellIcon is -1, so zero has no name. This means default(Icon) is an
    /// unnamed 0.
    /// </summary>
    public enum Icon
    {
        NoCellIcon = -1,
        GreenUpArrow = 1,
        YellowSideArrow = 2,
        RedDownArrow = 3,
        GrayUpArrow = 4,
        GraySideArrow = 5,
        GrayDownArrow = 6,
        GreenFlag = 7,
        YellowFlag = 8,
        RedFlag = 9,
        GreenCircle = 10,
        YellowCircle = 11,
        RedCircleWithBorder = 12,
        BlackCircleWithBorder = 13,
        GreenTrafficLight = 14,
        YellowTrafficLight = 15,
        RedTrafficLight = 16,
        YellowTriangle = 17,
        RedDiamond = 18,
        GreenCheckSymbol = 19,
        YellowExclamationSymbol = 20,
        RedCrossSymbol = 21,
        GreenCheck = 22,
        YellowExclamation = 23,
        RedCross = 24,
        YellowUpInclineArrow = 25,
        YellowDownInclineArrow = 26,
        GrayUpInclineArrow = 27,
        GrayDownInclineArrow = 28,
        RedCircle = 29,
        PinkCircle = 30,
        GrayCircle = 31,
        BlackCircle = 32,
        CircleWithOneWhiteQuarter = 33,
        CircleWithTwoWhiteQuarters = 34,
        CircleWithThreeWhiteQuarters = 35,
        WhiteCircleAllWhiteQuarters = 36,
        ZeroBars = 37,
        OneBar = 38,
        TwoBars = 39,
        ThreeBars = 40,
        FourBars = 41,
        GoldStar = 42,
        HalfGoldStar = 43,
        SilverStar = 44,
        GreenUpTriangle = 45,
        YellowDash = 46,
        RedDownTriangle = 47,
        FourFilledBoxes = 48,
        ThreeFilledBoxes = 49,
        TwoFilledBoxes = 50,
        OneFilledBox = 51,
        ZeroFilledBoxes = 52
    }

    /// <summary>
    /// Custom is -1 and the named sets run 1 to 20, so, as with Icon, default(IconSet) is 0, which
    /// has no name here.
    /// </summary>
    public enum IconSet
    {
        Custom = -1,
        ThreeArrows = 1,
        ThreeArrowsGray = 2,
        ThreeFlags = 3,
        ThreeTrafficLights1 = 4,
        ThreeTrafficLights2 = 5,
        ThreeSigns = 6,
        ThreeSymbols = 7,
        ThreeSymbols2 = 8,
        FourArrows = 9,
        FourArrowsGray = 10,
        FourRedToBlack = 11,
        FourCRV = 12,
        FourTrafficLights = 13,
        FiveArrows = 14,
        FiveArrowsGray = 15,
        FiveCRV = 16,
        FiveQuarters = 17,
        ThreeStars = 18,
        ThreeTriangles = 19,
        FiveBoxes = 20
    }

    /// <summary>
    /// No explicit values are given, so Right is 0 and Down is 1, which makes Right the default.
    /// </summary>
    public enum InsertShiftDirection
    {
        Right,
        Down
    }

    /// <summary>
    /// Continuous and Continous both equal 6. They compare equal, a switch cannot hold a case for
    /// each, and Enum.ToString on 6 may return either name.
    /// </summary>
    public enum LineStyle
    {
        None = 0,
        DashDotDot = 1,
        DashDot = 2,
        Dot = 3,
        Dash = 4,
        SlantDashDot = 5,
        Continuous = 6,
        Continous = 6,
        Double = 7
    }

    public enum LookAt
    {
        Part,
        Whole
    }

    public enum NumberFormatType
    {
        None = 0,
        General = 1,
        Number = 2,
        Currency = 3,
        Scientific = 4,
        Percent = 5,
        Fraction = 6,
        Text = 7,
        Date = 8,
        Time = 9,
        DateTime = 10
    }

    public enum Order
    {
        DownThenOver,
        OverThenDown
    }

    public enum PageBreak
    {
        None = 0,
        Manual = 1,
        Automatic = 2
    }

    public enum PageBreakExtent
    {
        Full,
        Partial
    }

    /// <summary>
    /// Landscape holds 0, so default(PageOrientation) is Landscape, not Portrait.
    /// </summary>
    public enum PageOrientation
    {
        Landscape = 0,
        Portrait = 1
    }

    public enum PasteOperation
    {
        None = 0,
        Add = 1,
        Subtract = 2,
        Multiply = 3,
        Divide = 4
    }

    /// <summary>
    /// All is 0, so an uninitialised PasteType selects All.
    /// </summary>
    public enum PasteType
    {
        All = 0,
        AllExceptBorders = 1,
        ColumnWidths = 2,
        Comments = 3,
        Formats = 4,
        Formulas = 5,
        FormulasAndNumberFormats = 6,
        Validation = 7,
        Values = 8,
        ValuesAndNumberFormats = 9
    }

    /// <summary>
    /// Values are not in listing order: Automatic is -1, None 0, Solid 1, and the gradients 19 and
    /// 20. Code storing patterns as integers must keep these exact numbers.
    /// </summary>
    public enum Pattern
    {
        None = 0,
        Automatic = -1,
        Checker = 9,
        CrissCross = 16,
        Down = 7,
        Gray16 = 17,
        Gray25 = 4,
        Gray50 = 2,
        Gray75 = 3,
        Gray8 = 18,
        Grid = 15,
        Horizontal = 5,
        LightDown = 13,
        LightHorizontal = 11,
        LightVertical = 12,
        LightUp = 14,
        SemiGray75 = 10,
        LinearGradient = 19,
        RectangularGradient = 20,
        Solid = 1,
        Up = 8,
        Vertical = 6
    }

    public enum PrintErrors
    {
        AsDisplayed,
        AsBlank,
        AsDash,
        AsNA
    }

    public enum PrintLocation
    {
        InPlace,
        NoComments,
        SheetEnd
    }

    /// <summary>
    /// Backed by short rather than int, so integer casts go through a 16-bit value. R1C1 is 0,
    /// which makes it the default instead of A1.
    /// </summary>
    public enum ReferenceStyle : short
    {
        R1C1 = 0,
        A1 = 1
    }

    public enum SearchDirection
    {
        Next,
        Previous
    }

    public enum SearchOrder
    {
        ByRows,
        ByColumns
    }

    /// <summary>
    /// Worksheet, Excel4MacroSheet and Chart take 0, 1 and 2 implicitly, then VisualBasicModule
    /// jumps to 6. Values 3 to 5 have no name.
    /// </summary>
    public enum SheetType
    {
        Worksheet,
        Excel4MacroSheet,
        Chart,
        VisualBasicModule = 6
    }

    public enum SheetVisibility
    {
        Visible,
        Hidden,
        VeryHidden
    }

    public enum SortDataOption
    {
        TextAsNumbers,
        Normal
    }

    public enum SortOrder
    {
        Ascending,
        Descending
    }

    public enum SortOrientation
    {
        Rows,
        Columns
    }

    public enum SummaryColumn
    {
        Left,
        Right
    }

    public enum SummaryRow
    {
        Above,
        Below
    }

    /// <summary>
    /// Apart from None, the names are listed alphabetically while the values run Today 1, Tomorrow
    /// 2, Yesterday 3, ThisWeek 4 and so on up to Last7Days 10. Enum.GetValues returns them in
    /// numeric order, not in this listing.
    /// </summary>
    public enum TimePeriods
    {
        None = 0,
        Last7Days = 10,
        LastMonth = 9,
        LastWeek = 6,
        NextMonth = 8,
        NextWeek = 5,
        ThisMonth = 7,
        ThisWeek = 4,
        Today = 1,
        Tomorrow = 2,
        Yesterday = 3
    }

    /// <summary>
    /// Bottom is 0 and Top is 1, so default(TopBottom) is Bottom.
    /// </summary>
    public enum TopBottom
    {
        Bottom,
        Top
    }

    public enum UnderlineStyle
    {
        None = 0,
        Single = 1,
        Double = 2,
        SingleAccounting = 3,
        DoubleAccounting = 4
    }

    public enum UpdateLinks
    {
        UserSetting,
        Never,
        Always
    }

    public enum VAlign
    {
        Top,
        Center,
        Bottom,
        Justify,
        Distributed
    }

    /// <summary>
    /// Stop is 0, Warning 1 and Information 2, despite the listing order, so
    /// default(ValidationAlertStyle) is Stop.
    /// </summary>
    public enum ValidationAlertStyle
    {
        Information = 2,
        Stop = 0,
        Warning = 1
    }

    /// <summary>
    /// Default and Between share 0, so a rule left at the default operator cannot be told apart
    /// from Between, and Enum.ToString on 0 may print either name. The other operators take 1 to 7
    /// out of listing order.
    /// </summary>
    public enum ValidationOperator
    {
        Default = 0,
        Between = 0,
        Equal = 2,
        Greater = 4,
        GreaterEqual = 6,
        Less = 5,
        LessEqual = 7,
        NotBetween = 1,
        NotEqual = 3
    }

    /// <summary>
    /// The listing is alphabetical, not numeric: InputOnly is 0 and therefore the default, and
    /// Custom is 7.
    /// </summary>
    public enum ValidationType
    {
        Custom = 7,
        Date = 4,
        Decimal = 2,
        InputOnly = 0,
        List = 3,
        TextLength = 6,
        Time = 5,
        WholeNumber = 1
    }

    /// <summary>
    /// None is 0 and the error codes take 1 to 7 in order, so default(ValueError) is None.
    /// </summary>
    public enum ValueError
    {
        None = 0,
        Null = 1,
        Div0 = 2,
        Value = 3,
        Ref = 4,
        Name = 5,
        Num = 6,
        NA = 7
    }

    /// <summary>
    /// Implicit values run 0 to 4, so Empty is 0 and is the default. This is the type that
    /// IRange.ValueType returns.
    /// </summary>
    public enum ValueType
    {
        Empty,
        Number,
        Text,
        Logical,
        Error
    }

    /// <summary>
    /// Normal is 0, so a default WindowView is Normal.
    /// </summary>
    public enum WindowView
    {
        Normal,
        PageBreakPreview
    }
}
