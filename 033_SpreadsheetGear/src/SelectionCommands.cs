/*
 * Decides captions and enabled states for the edit, insert, delete, format and shape commands from
 * the current selection, and carries out those commands. Each query takes a CommandValidator that
 * describes the selection, and most queries forward to it, some combining the result with the
 * host's protection flag. Actions first await the active validator from the CommandManager. They
 * then build a command for the selected range, shapes or worksheet, run it through the shared
 * ExecuteAsync, and usually select the new shape afterwards. Dialog methods read the
 * CommandManager's ActiveValidator synchronously and route to the chart, shape, range or sheet
 * explorers on the host. All shared state comes through the PanelContext given to the constructor.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

/// <summary>
/// Captions, enabled states and actions for the commands of the active selection
/// </summary>
internal class SelectionCommands
{
	/// <summary>
	/// Set once in the constructor; every property below reads through it, so the protection flag,
	/// command manager and dispatcher are fetched fresh on each use.
	/// </summary>
	private PanelContext panelContext;

	internal SelectionCommands(PanelContext context)
	{
		panelContext = context;
	}

	#region Properties

	internal SpreadsheetGear.Commands.CommandManager CommandService
	{
		get { return this.Host.CommandManager; }
	}

	internal IActionDispatcher Explorer
	{
		get { return this.Host.ActionDispatcher; }
	}

	/// <summary>
	/// Protection flag of the host; the editing queries CanEditSelection, CanFormatCells, CanPaste,
	/// CanEditShapeText and CanEditChartOrText all test it.
	/// </summary>
	internal bool IsProtected
	{
		get { return this.Host.IsProtected; }
	}

	internal PanelContext Host
	{
		get { return panelContext; }
	}

	#endregion

	#region Selection State

	internal IChart GetChart(CommandValidator validator)
	{
		return validator.GetChart();
	}

	internal bool CanEditSelection(CommandValidator validator)
	{
		return !this.IsProtected && IsCellOrShape(validator);
	}

	internal bool CanFormat(CommandValidator validator)
	{
		// True only when the selection is a range and the validator also reports that it can
		// group.
		return this.IsRangeSelection(validator) && CanGroup(validator);
	}

	/// <summary>
	/// Checks cells, then columns, and otherwise falls back to rows, the same order as CanDelete.
	/// For example, a selection of entire rows only fails IsDeleteCells (column flag false, row
	/// flag true) and IsDeleteColumns, so it reads "&amp;Delete Rows". The ampersand marks the
	/// access-key letter.
	/// </summary>
	internal string GetDeleteCaption(CommandValidator validator)
	{
		if (this.IsDeleteCells(validator))
		{
			return "&Delete Cells...";
		}
		if (this.IsDeleteColumns(validator))
		{
			return "&Delete Columns";
		}
		return "&Delete Rows";
	}

	/// <summary>
	/// Asks the validator about the same operation whose caption GetDeleteCaption shows, so the
	/// caption and the enabled state stay paired.
	/// </summary>
	internal bool CanDelete(CommandValidator validator)
	{
		if (this.IsDeleteCells(validator))
		{
			return validator.CanDeleteCells();
		}
		if (this.IsDeleteColumns(validator))
		{
			return validator.CanDeleteColumns();
		}
		return validator.CanDeleteRows();
	}

	internal bool HasSheetWindow(CommandValidator validator)
	{
		return validator.HasSheetWindow();
	}

	internal bool CanEditFont(CommandValidator validator)
	{
		// Requires the selection to cover the entire sheet and a sheet window to exist, in
		// addition to being a range.
		return this.IsRangeSelection(validator) && this.IsEntireSheet(validator) && this.HasSheetWindow(validator);
	}

	/// <summary>
	/// Chart selections and shape-only selections get "&amp;Font..." first. Other shape selections
	/// are labelled by whether they are a chart object, and anything else falls to cells. This
	/// order matches the branches of OpenFormatDialog.
	/// </summary>
	internal string GetFormatCaption(CommandValidator validator)
	{
		if (this.CanShowFormat(validator))
		{
			return "&Font...";
		}
		if (IsShapeSelected(validator))
		{
			if (this.IsChartObject(validator))
			{
				return "Ch&art...";
			}
			return "Shap&e...";
		}
		return "C&ells...";
	}

	/// <summary>
	/// When the host is unprotected, range or picture selections qualify. When it is protected,
	/// only the cases CanShowFormat accepts (chart selection or shape only) stay enabled.
	/// </summary>
	internal bool CanFormatCells(CommandValidator validator)
	{
		if (!this.IsProtected)
		{
			return this.IsRangeSelection(validator) || this.IsPictureSelection(validator);
		}
		return this.CanShowFormat(validator);
	}

	internal bool CanShowFormat(CommandValidator validator)
	{
		return this.IsChartSelection(validator) || this.IsShapeOnly(validator);
	}

	internal bool CanEditRange(CommandValidator validator)
	{
		return this.IsRangeSelection(validator);
	}

	internal bool IsRangeSelection(CommandValidator validator)
	{
		return validator.IsRangeSelection();
	}

	internal bool IsChartSelection(CommandValidator validator)
	{
		return validator.IsChartSelection();
	}

	internal bool IsPictureSelection(CommandValidator validator)
	{
		return validator.IsPictureSelection();
	}

	internal bool IsShapeOnly(CommandValidator validator)
	{
		return validator.IsShapeOnly();
	}

	internal bool HasFormulas(CommandValidator validator)
	{
		return validator.HasFormulas();
	}

	internal bool IsEntireSheet(CommandValidator validator)
	{
		return validator.IsEntireSheet();
	}

	internal bool IsChartObject(CommandValidator validator)
	{
		return validator.IsChartObject();
	}

	internal bool IsTextBox(CommandValidator validator)
	{
		return validator.IsTextBox();
	}

	internal bool CanGroup(CommandValidator validator)
	{
		return validator.CanGroup();
	}

	internal bool CanUngroup(CommandValidator validator)
	{
		return validator.CanUngroup();
	}

	internal bool CanRename(CommandValidator validator)
	{
		return validator.CanRename();
	}

	internal bool IsCellSelection(CommandValidator validator)
	{
		return validator.IsCellSelection();
	}

	internal bool IsCellOrShape(CommandValidator validator)
	{
		return IsCellSelection(validator) || IsShapeSelected(validator);
	}

	internal bool IsShapeSelected(CommandValidator validator)
	{
		return validator.IsShapeSelected();
	}

	internal bool IsPicture(CommandValidator validator)
	{
		return validator.IsPicture();
	}

	/// <summary>
	/// Needs the validator to allow renaming and a sheet window to exist.
	/// </summary>
	internal bool CanEditRangeNotReadOnly(CommandValidator validator)
	{
		return CanRename(validator) && this.HasSheetWindow(validator);
	}

	/// <summary>
	/// Same order and fallback as GetDeleteCaption: cells, then columns, otherwise rows.
	/// </summary>
	internal string GetInsertCaption(CommandValidator validator)
	{
		if (this.IsInsertCells(validator))
		{
			return "&Insert Cells...";
		}
		if (this.IsInsertColumns(validator))
		{
			return "&Insert Columns";
		}
		return "&Insert Rows";
	}

	internal bool CanInsert(CommandValidator validator)
	{
		if (this.IsInsertCells(validator))
		{
			return validator.CanInsertCells();
		}
		if (this.IsInsertColumns(validator))
		{
			return validator.CanInsertColumns();
		}
		return validator.CanInsertRows();
	}

	internal bool CanInsertCellsRange(CommandValidator validator)
	{
		// The opposite of CanEditFont on the whole-sheet test: a range that covers the entire
		// sheet is refused here.
		return this.IsRangeSelection(validator) && !this.IsEntireSheet(validator) && this.HasSheetWindow(validator);
	}

	internal bool CanPaste(CommandValidator validator)
	{
		// Paste needs all four conditions: an unprotected host, a cell or shape selection, a
		// non-empty clipboard and a sheet window.
		return !this.IsProtected && IsCellOrShape(validator) && !validator.IsClipboardEmpty() && this.HasSheetWindow(validator);
	}

	internal bool IsDeleteCells(CommandValidator validator)
	{
		// The selection counts as cells when the entire-column and entire-row flags agree and no
		// row header is selected: both flags are false for an ordinary block and both are true for
		// the whole sheet. An entire column alone gives columns. An entire row alone, or a row
		// header without an entire column, gives rows. Both flags true together with a row header
		// match none of the three, so DeleteAsync does nothing in that case.
		return validator.IsEntireColumn() == validator.IsEntireRow() && !validator.IsRowHeaderSelection();
	}

	internal bool IsDeleteColumns(CommandValidator validator)
	{
		return validator.IsEntireColumn() && !validator.IsEntireRow();
	}

	internal bool IsDeleteRows(CommandValidator validator)
	{
		return (validator.IsEntireRow() || validator.IsRowHeaderSelection()) && !validator.IsEntireColumn();
	}

	/// <summary>
	/// Uses the same rule as IsDeleteCells, so insert and delete classify a selection identically.
	/// </summary>
	internal bool IsInsertCells(CommandValidator validator)
	{
		return validator.IsEntireColumn() == validator.IsEntireRow() && !validator.IsRowHeaderSelection();
	}

	internal bool IsInsertColumns(CommandValidator validator)
	{
		return validator.IsEntireColumn() && !validator.IsEntireRow();
	}

	internal bool IsInsertRows(CommandValidator validator)
	{
		return (validator.IsEntireRow() || validator.IsRowHeaderSelection()) && !validator.IsEntireColumn();
	}

	internal bool CanEditShapeText(CommandValidator validator)
	{
		// Text editing requires an unprotected host and a selected shape whose validator reports a
		// text frame, and it excludes chart objects.
		return !this.IsProtected && IsShapeSelected(validator) && validator.HasTextFrame() && !this.IsChartObject(validator);
	}

	internal bool CanEditChartOrText(CommandValidator validator)
	{
		return !this.IsProtected && (IsPicture(validator) || IsTextBox(validator));
	}

	internal IRange GetRange(CommandValidator validator)
	{
		return validator.GetRange();
	}

	internal ViewOptions2 GetLinkTarget(CommandValidator validator)
	{
		return validator.GetLinkTarget();
	}

	internal IShapeRange GetShapes(CommandValidator validator)
	{
		return validator.GetShapes();
	}

	internal IShape GetFirstShape(CommandValidator validator)
	{
		// Takes index 0 of the selected shapes; RenameAsync acts on this shape alone.
		return this.GetShapes(validator)[0];
	}

	internal bool CanUngroupSelection(CommandValidator validator)
	{
		return CanUngroup(validator) && this.HasSheetWindow(validator);
	}

	internal IWorksheet GetWorksheet(CommandValidator validator)
	{
		return validator.GetWorksheet();
	}

	internal IWorksheetWindowInfo GetWindowInfo(CommandValidator validator)
	{
		return validator.GetWindowInfo();
	}

	/// <summary>
	/// A shape selection is checked first and reaches the workbook through the shapes' sheet. A
	/// cell selection goes through the range's worksheet. Any other selection yields null.
	/// </summary>
	internal IWorkbook GetWorkbook(CommandValidator validator)
	{
		if (IsShapeSelected(validator))
		{
			return this.GetShapes(validator).Sheet.Workbook;
		}
		if (IsCellSelection(validator))
		{
			return this.GetRange(validator).Worksheet.Workbook;
		}
		return null;
	}

	#endregion

	#region Actions

	/// <summary>
	/// Shape selections get a ClearCellCommand over the shapes; otherwise the command manager
	/// builds a clear command for the selected range.
	/// </summary>
	internal async ActionResult ClearCellsAsync(Context context)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		SpreadsheetGear.Commands.Command command = this.IsShapeSelected(validator) ? new ClearCommands.ClearCellCommand(this.GetShapes(validator)) : this.CommandService.CreateCommandClear(this.GetRange(validator));
		await this.ExecuteAsync(context, command);
	}

	internal async ActionResult ClearFormatsAsync(Context context)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		ConditionCommands.DeleteRowsCommand command = new ConditionCommands.DeleteRowsCommand(this.GetRange(validator));
		await this.ExecuteAsync(context, command);
	}

	/// <summary>
	/// Follows the same classification as GetDeleteCaption. A cell-type selection opens the
	/// DeleteCellsDialog instead of deleting directly. Rows are deleted only when IsDeleteRows
	/// holds.
	/// </summary>
	internal async ActionResult DeleteAsync(Context context, object dialogOwner)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		if (this.IsDeleteCells(validator))
		{
			this.OpenDialog(dialogOwner, "DeleteCellsDialog");
		}
		else if (this.IsDeleteColumns(validator))
		{
			await this.DeleteColumnsAsync(context, this.GetRange(validator));
		}
		else if (this.IsDeleteRows(validator))
		{
			await this.DeleteRowsAsync(context, this.GetRange(validator));
		}
	}

	internal async ActionResult DeleteRowsAsync(Context context, IRange range)
	{
		// The range is widened to entire rows before the command is created. The explicit cast
		// throws if the manager returns another command type, while null passes through and skips
		// the reselect step.
		CommandRange.Delete command = (CommandRange.Delete)this.CommandService.CreateCommandDelete(range.EntireRow);
		if (command != null)
		{
			// The original, narrower range becomes ReselectRange, so the command carries the
			// user's range rather than the widened entire-row range.
			command.ReselectRange = range;
		}
		await this.ExecuteAsync(context, command);
	}

	internal async ActionResult DeleteColumnsAsync(Context context, IRange range)
	{
		// Same pattern as DeleteRowsAsync, but the range is widened to entire columns.
		CommandRange.Delete command = (CommandRange.Delete)this.CommandService.CreateCommandDelete(range.EntireColumn);
		if (command != null)
		{
			command.ReselectRange = range;
		}
		await this.ExecuteAsync(context, command);
	}

	internal async ActionResult EditCommentAsync(Context context)
	{
		// BeginUpdate and EndUpdate bracket the work; the finally block makes EndUpdate run even
		// if fetching the comment, selecting it or dispatching throws.
		await ActionHelper.AsAction(context.BeginUpdate());
		try
		{
			CommandValidator validator = await this.GetActiveValidatorAsync(context);
			IComment comment = validator.GetComment();
			// Default comment fill colours are applied before the comment's shape is selected.
			// Dispatching EditText then puts the user into typing mode in the comment.
			ColorResolver.ApplyDefaultColors(comment, ShapeLibrary.ShapeImpl.FillStyle.Comment);
			comment.Shape.Select(true);
			await ActionHelper.AsResult<bool>(this.Explorer.DispatchAsync(context, KeyCodes.EditText));
		}
		finally
		{
			await ActionHelper.AsAction(context.EndUpdate());
		}
	}

	internal ClipboardResult<CommandValidator> GetActiveValidatorAsync(Context context)
	{
		// Actions await this on every call instead of caching it, so each action sees the
		// selection as it is at the moment it runs.
		return this.CommandService.GetActiveValidatorAsync(context);
	}

	internal async ActionResult InsertAsync(Context context, object dialogOwner)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		if (this.IsInsertCells(validator))
		{
			this.OpenDialog(dialogOwner, "InsertCellsDialog");
		}
		else if (this.IsInsertColumns(validator))
		{
			await this.InsertColumnsAsync(context, this.GetRange(validator));
		}
		else if (this.IsInsertRows(validator))
		{
			await this.InsertRowsAsync(context, this.GetRange(validator));
		}
	}

	internal async ActionResult InsertRowsAsync(Context context, IRange range)
	{
		// Mirrors DeleteRowsAsync: widen to entire rows, cast, and keep the original range as
		// ReselectRange.
		CommandRange.Insert command = (CommandRange.Insert)this.CommandService.CreateCommandInsert(range.EntireRow);
		if (command != null)
		{
			command.ReselectRange = range;
		}
		await this.ExecuteAsync(context, command);
	}

	internal async ActionResult InsertColumnsAsync(Context context, IRange range)
	{
		CommandRange.Insert command = (CommandRange.Insert)this.CommandService.CreateCommandInsert(range.EntireColumn);
		if (command != null)
		{
			command.ReselectRange = range;
		}
		await this.ExecuteAsync(context, command);
	}

	internal async ActionResult AddAutoShapeAsync(Context context, AutoShapeType shapeType)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		// The point is 5 points past the active cell, or 10 points past the top-left of the
		// selected shapes; the new shape is 72 by 72 points.
		Pair<double, double> point = await this.GetPointAsync(context, 5);
		double left = point.First;
		double top = point.Second;
		double width = 72d;
		double height = 72d;
		ShapeCommands.ShapeSizeCommand command = new ShapeCommands.ShapeSizeCommand(this.GetWorksheet(validator).Shapes, shapeType, left, top, width, height);
		await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command));
		command.GetShape().Select(true);
	}

	internal async ActionResult AddChartAsync(Context context, IRange range)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		IWorksheetWindowInfo windowInfo = this.GetWindowInfo(validator);
		IWorksheet worksheet = this.GetWorksheet(validator);
		// The chart's data comes from the window's current range selection; the range argument is
		// used only for sizing and placement.
		IRange selection = windowInfo.RangeSelection;
		int firstRow = range.Row;
		int firstColumn = range.Column;
		// The last row and column are inclusive: a range starting at row 4 with RowCount 3 ends at
		// row 6.
		int lastRow = range.Row + range.RowCount - 1;
		int lastColumn = range.Column + range.ColumnCount - 1;
		double scrollLeft = windowInfo.ColumnToPoints(windowInfo.ScrollColumn);
		double scrollTop = windowInfo.RowToPoints(windowInfo.ScrollRow);
		double rangeWidth = windowInfo.ColumnToPoints(lastColumn) - windowInfo.ColumnToPoints(firstColumn);
		double rangeHeight = windowInfo.RowToPoints(lastRow) - windowInfo.RowToPoints(firstRow);
		// The right and bottom limits are the scroll origin plus the range extent, so placement is
		// relative to the visible top-left corner, not to the range's own position.
		double right = scrollLeft + rangeWidth;
		double bottom = scrollTop + rangeHeight;
		double width = 360d;
		double height = 216d;
		// Centres the 360 by 216 chart within the extent, with a minimum margin of 10. With
		// rangeWidth 500, offsetX = max(10, 70) = 70; with rangeWidth 200, offsetX = max(10, -80)
		// = 10.
		double offsetX = Math.Max(10d, (rangeWidth - width) / 2d);
		double offsetY = Math.Max(10d, (rangeHeight - height) / 2d);
		double left = scrollLeft + offsetX;
		double top = scrollTop + offsetY;
		// A chart that would pass the right limit snaps back to the scroll origin. With rangeWidth
		// 200: left = scrollLeft + 10 and right = scrollLeft + 200, and 10 + 360 > 200, so left
		// becomes scrollLeft.
		if (left + width > right)
		{
			left = scrollLeft;
		}
		if (top + height > bottom)
		{
			top = scrollTop;
		}
		// The chart type is fixed to clustered column, and the shape is selected only when the
		// command reports success.
		ShapeCommands.ChartCommand command = new ShapeCommands.ChartCommand(worksheet.Shapes, selection, ChartType.ColumnClustered, left, top, width, height);
		if (await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command)))
		{
			command.GetShape().Select(true);
		}
	}

	internal async ActionResult InsertCommentAsync(Context context)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		// Adds a comment with empty text on the active cell, then hands over to EditCommentAsync
		// to colour it, select it and open it for typing.
		ConditionCommands.CommentCommand command = new ConditionCommands.CommentCommand(validator.GetActiveCell(), "");
		await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command));
		await ActionHelper.AsAction(this.EditCommentAsync(context));
	}

	internal async ActionResult AddFormControlAsync(Context context, FormControlType controlType)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		// Form controls use a 3-point offset and a size looked up per control type from the host's
		// FormControlSizes.
		Pair<double, double> point = await this.GetPointAsync(context, 3);
		double left = point.First;
		double top = point.Second;
		double width;
		double height;
		this.Host.FormControlSizes.GetSize(controlType, out width, out height);
		ShapeCommands.ButtonCommand command = new ShapeCommands.ButtonCommand(this.GetWorksheet(validator).Shapes, controlType, left, top, width, height);
		await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command));
		command.GetShape().Select(true);
	}

	internal async ActionResult AddPictureAsync(Context context)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		Pair<double, double> point = await this.GetPointAsync(context, 5);
		double left = point.First;
		double top = point.Second;
		// The picture command takes right and bottom edges rather than a width and height, which
		// gives a 96 by 72 point box.
		double right = left + 96d;
		double bottom = top + 72d;
		ShapeCommands.PictureCommand command = new ShapeCommands.PictureCommand(this.GetWorksheet(validator).Shapes, left, top, right, bottom);
		await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command));
		command.GetShape().Select(true);
	}

	internal async ClipboardResult<bool> AddTextShapeAsync(Context context, string text)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		Pair<double, double> point = await this.GetPointAsync(context, 5);
		double left = point.First;
		double top = point.Second;
		ShapeCommands.ShapeCommandLine command = new ShapeCommands.ShapeCommandLine(this.GetWorksheet(validator).Shapes, text, left, top);
		// Unlike the other add actions, this one returns the execution result and selects the
		// shape only on success.
		bool result = await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command));
		if (result)
		{
			command.GetShape().Select(true);
		}
		return result;
	}

	internal async ActionResult AddTextBoxAsync(Context context)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		Pair<double, double> point = await this.GetPointAsync(context, 5);
		double left = point.First;
		double top = point.Second;
		double width = 96d;
		double height = 72d;
		// After the 96 by 72 text box is created and selected, EditText is dispatched so typing
		// goes straight into the box.
		ShapeCommands.ShapeGroupCommand command = new ShapeCommands.ShapeGroupCommand(this.GetWorksheet(validator).Shapes, left, top, width, height);
		await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command));
		command.GetShape().Select(true);
		await ActionHelper.AsResult<bool>(this.Explorer.DispatchAsync(context, KeyCodes.EditText));
	}

	/// <summary>
	/// Computes the anchor point for new shapes. For a cell selection it takes the active cell's
	/// column and row in points and adds the offset on both axes. Otherwise it takes the smallest
	/// Left and the smallest Top over all selected shapes and adds 10, whatever the offset. For
	/// example, shapes at (100, 40) and (60, 80) give (70, 50).
	/// </summary>
	private async ClipboardResult<Pair<double, double>> GetPointAsync(Context context, int offset)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		double left;
		double top;
		if (this.IsCellSelection(validator))
		{
			IWorksheetWindowInfo windowInfo = this.GetWindowInfo(validator);
			IRange cell = validator.GetActiveCell();
			left = windowInfo.ColumnToPoints(cell.Column);
			top = windowInfo.RowToPoints(cell.Row);
			left += offset;
			top += offset;
		}
		else
		{
			IShapeRange shapes = this.GetShapes(validator);
			// Starting at double.MaxValue lets any shape lower the values; with zero shapes the
			// loop leaves them at that maximum.
			left = double.MaxValue;
			top = double.MaxValue;
			for (int i = 0; i < shapes.Count; i++)
			{
				IShape shape = shapes[i];
				left = Math.Min(left, shape.Left);
				top = Math.Min(top, shape.Top);
			}
			left += 10d;
			top += 10d;
		}
		return new Pair<double, double>(left, top);
	}

	internal async ActionResult SetOptionAsync(Context context, bool optionValue)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		((Worksheet.SaveSettings)this.GetRange(validator)).SetOption(optionValue);
	}

	internal async ActionResult RenameAsync(Context context, string newName)
	{
		CommandValidator validator = await this.GetActiveValidatorAsync(context);
		// Only the first selected shape is renamed.
		RenameCommands.RenameCommand command = new RenameCommands.RenameCommand(this.GetFirstShape(validator), newName);
		await ActionHelper.AsResult<bool>(this.ExecuteAsync(context, command));
	}

	#endregion

	#region Dialogs

	internal void OpenHyperlink(object owner)
	{
		// Opens the "Hyperlink" page, non-modal and not expanded, in whichever explorer
		// ExecuteExplorer picks for the selection.
		this.ExecuteExplorer(owner, (object)"Hyperlink", (string)null, false, false);
	}

	/// <summary>
	/// Uses the synchronous ActiveValidator. Shape-only selections open the Font page, and other
	/// shape selections open the chart or shape explorer dialog. Chart selections without a
	/// selected shape open the Font page, and everything else opens the range explorer.
	/// </summary>
	internal void OpenFormatDialog(object owner)
	{
		CommandValidator validator = this.CommandService.ActiveValidator;
		if (IsShapeSelected(validator))
		{
			if (this.IsShapeOnly(validator))
			{
				this.ExecuteExplorer(owner, (object)"Font", (string)null, false, false);
				return;
			}
			if (this.IsChartObject(validator))
			{
				this.OpenDialog(owner, "ChartExplorer");
				return;
			}
			this.OpenDialog(owner, "ShapeExplorer");
			return;
		}
		if (this.IsChartSelection(validator))
		{
			this.ExecuteExplorer(owner, (object)"Font", (string)null, false, false);
			return;
		}
		this.OpenDialog(owner, "RangeExplorer");
	}

	/// <summary>
	/// Routes by selection: chart objects among selected shapes go to the chart explorer and other
	/// shapes to the shape explorer. Any selection where IsShapeSelected is false goes to the range
	/// explorer. The page, field, modal and expand arguments pass through unchanged.
	/// </summary>
	internal void ExecuteExplorer(object owner, object page, string field, bool modal, bool expand)
	{
		CommandValidator validator = this.CommandService.ActiveValidator;
		if (IsShapeSelected(validator))
		{
			if (this.IsChartObject(validator))
			{
				this.Host.ShowChartExplorer(owner, page, field, modal, expand);
				return;
			}
			this.Host.ShowShapeExplorer(owner, page, field, modal, expand);
			return;
		}
		this.Host.ShowRangeExplorer(owner, page, field, modal, expand);
	}

	/// <summary>
	/// Page setup always opens modally. A chart object passes the chart's PageSetup to the chart
	/// explorer; any other selection passes the worksheet's PageSetup to the sheet explorer.
	/// </summary>
	internal void OpenPageSetup(object owner)
	{
		CommandValidator validator = this.CommandService.ActiveValidator;
		if (this.IsChartObject(validator))
		{
			this.Host.ShowChartExplorer(owner, (object)this.GetChart(validator).PageSetup, (string)null, true, false);
			return;
		}
		this.Host.ShowSheetExplorer(owner, (object)this.GetWorksheet(validator).PageSetup, (string)null, true, false);
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Single path for running commands: wraps the CommandManager's ExecuteAsync into a boolean
	/// result that callers await.
	/// </summary>
	private ClipboardResult<bool> ExecuteAsync(Context context, SpreadsheetGear.Commands.Command command)
	{
		return ActionHelper.AsResult<bool>(this.CommandService.ExecuteAsync(context, command));
	}

	/// <summary>
	/// Opens the named dialog through the host and returns the host's window layout.
	/// </summary>
	private IWindowLayout OpenDialog(object owner, string name)
	{
		return this.Host.OpenDialog(owner, name);
	}

	#endregion
}
