/*
 * Implements the property and action surface of a worksheet cell range. Format getters read a
 * summary from GetCellBlock(). Format setters follow one shape: EnsureValid, PrepareEdit, an
 * optional argument check, then a RangeCursor walk that calls ResolveCell only for cells needing a
 * change. FlushCell is called on every cell, and Notify is raised once afterwards, and only if
 * something changed. Most single-cell queries (Value, Text, NumberFormatType, ValueType,
 * MergeCells) use the top-left cell of the primary `area`. Multi-area work (ApplyToAreas,
 * IsEntireColumns, MergeCellsDefined) walks the remaining areas after it.
 */
using System;
using System.Collections;

internal partial class Worksheet2 {
	#region Private Classes
	internal partial class CellRange : SpreadsheetGear.IRange, IEnumerable, SpreadsheetGear.IPrintable, SpreadsheetGear.IHyperlinks {
		/// <summary>
		/// Reads the alignment from the cell-block summary, while the setter writes it cell by cell
		/// with the shared cursor pattern.
		/// </summary>
		public SpreadsheetGear.HAlign HorizontalAlignment {
			get { 
				return this.GetCellBlock().HorizontalAlign(); 
			}
			set {
				this.EnsureValid();
				// PrepareEdit runs before the value is checked, so an invalid value still reaches
				// PrepareEdit before the exception is thrown.
				this.PrepareEdit(false, false, false, true);
				bool changed = false;
				// An invalid HAlign throws ArgumentException from the else branch without touching
				// any cell.
				if (ChangeTracker.IsValid(value)) {
					RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
					while (rangesCellsEnumerator.CurrentCell() != null) {
						// A cell is rewritten when its alignment differs, or when alignment isn't
						// flagged as defined yet, so re-setting the current value still marks
						// undefined cells as defined. Cells that already match and are defined are
						// skipped, so a repeated set raises no notification.
						if (rangesCellsEnumerator.CurrentCell().GetHorizontalAlignment() != value || !rangesCellsEnumerator.CurrentCell().IsAlignmentDefined()) {
							// The editor is resolved only for cells that need a change, so
							// unchanged cells are never edited.
							CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
							cellsGroup.SetHorizontalAlignment(value);
							cellsGroup.SetAlignmentDefined(true);
							changed = true;
						}
						// FlushCell runs for every cell, changed or not. CurrentCell is re-read on
						// each pass, and the loop ends when it yields null.
						rangesCellsEnumerator.FlushCell();
					}
					if (changed) {
						// One Format notification covers the whole range, however many cells
						// changed.
						this.Notify(CalcFlags.Format);
						return;
					}
				}
				else {
					throw new System.ArgumentException("Invalid HAlign value.");
				}
			}
		}
		public bool HorizontalAlignmentDefined {
			get {
				return this.GetCellBlock().HasIndent();
			}
		}
		/// <summary>
		/// The range object also implements IHyperlinks, so the range itself serves as its own
		/// hyperlink collection.
		/// </summary>
		public SpreadsheetGear.IHyperlinks Hyperlinks {
			get {
				return this;
			}
		}
		public int IndentLevel {
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1808:AvoidCallsThatBoxValueTypes")]
			get { 
				return this.GetCellBlock().IndentLevelValue(); 
			}
			set { 
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true);
				bool changed = false;
				// The level is validated before the walk, so a rejected value leaves every cell as
				// it was.
				ChangeTracker.ValidateIndentLevel(value);
				RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
				while (rangesCellsEnumerator.CurrentCell() != null) {
					SpreadsheetGear.HAlign hu = rangesCellsEnumerator.CurrentCell().GetHorizontalAlignment();
					// A nonzero indent forces the alignment to Left unless it is already Left,
					// Right or Distributed. For example, a Center cell set to indent 2 becomes
					// Left with indent 2, while a Right cell keeps Right. An indent of 0 keeps the
					// current alignment.
					if (value != 0 && hu != SpreadsheetGear.HAlign.Left && hu != SpreadsheetGear.HAlign.Right && hu != SpreadsheetGear.HAlign.Distributed)
						hu = SpreadsheetGear.HAlign.Left;
					// A cell counts as changed if its indent, its (possibly forced) alignment or
					// its alignment-defined flag differs, and all three are then written together.
					if (rangesCellsEnumerator.CurrentCell().GetIndentLevel() != value || rangesCellsEnumerator.CurrentCell().GetHorizontalAlignment() != hu || !rangesCellsEnumerator.CurrentCell().IsAlignmentDefined()) {
						CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
						cellsGroup.SetIndentLevel(value);
						cellsGroup.SetHorizontalAlignment(hu);
						cellsGroup.SetAlignmentDefined(true);
						changed = true;
					}
					rangesCellsEnumerator.FlushCell();
				}
				if (changed)
					this.Notify(CalcFlags.Format);
			}
		}
		public SpreadsheetGear.IInterior Interior {
			get {
				return this.GetCellBlock().Interior3();
			}
		}
		/// <summary>
		/// True only when the primary area and every extra area span whole columns.
		/// </summary>
		public bool IsEntireColumns {
			get {
				if (!area.IsEntireColumn())
					return false;
				// Element 0 of the areas array is the primary area already tested above, so the
				// loop starts at 1. A null array means the range has a single area.
				AreaRef[] areas = this.GetAreas();
				if (areas != null)
					for (int i = 1; i < areas.Length; i++)
						if (!areas[i].IsEntireColumn())
							return false;
				return true;
			}
		}
		public bool IsEntireRows {
			get {
				if (!area.IsEntireRow())
					return false;
				AreaRef[] areas = this.GetAreas();
				if (areas != null)
					for (int i = 1; i < areas.Length; i++)
						if (!areas[i].IsEntireRow())
							return false;
				return true;
			}
		}
		public bool IsVolatileOrCircularFormula {
			get {
				this.EnsureValid();
				// Only a single-cell, single-area range is accepted; anything else throws
				// InvalidOperationException.
				if (!area.IsSingleCell() || this.GetAreas() != null)
					throw new System.InvalidOperationException();
				global::CellBlock.CellCursor cell = worksheet.GetCellCursor(area.FirstRow(), area.FirstColumn());
				// An empty cell reports false. Otherwise the cursor is reset before it is queried.
				if (!cell.IsNull()) {
					cell.Reset();
					return cell.IsReadOnly();
				}
				return false;
			}
		}
		public bool Locked {
			get {
				return this.GetCellBlock().IsFormatKnown();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true);
				bool changed = false;
				RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
				while (rangesCellsEnumerator.CurrentCell() != null) {
					// The same cursor pattern applies here, keyed on the locked state and the
					// protection-defined flag instead of alignment.
					if (rangesCellsEnumerator.CurrentCell().IsLocked() != value || !rangesCellsEnumerator.CurrentCell().IsProtectionDefined()) {
						CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
						cellsGroup.SetLocked(value);
						cellsGroup.SetProtectionDefined(true);
						changed = true;
					}
					rangesCellsEnumerator.FlushCell();
				}
				if (changed)
					this.Notify(CalcFlags.Format);
			}
		}
		public bool LockedDefined {
			get {
				return this.GetCellBlock().IsNumberFormatKnown();
			}
		}
		public SpreadsheetGear.IRange MergeArea {
			get {
				this.EnsureValid();
				// Merge areas are looked up for single-area ranges only; ThrowIfMultiArea rejects
				// the others.
				this.ThrowIfMultiArea();
				return worksheet.dimensions.GetMergeArea(this);
			}
		}
		public bool MergeCells {
			get {
				this.EnsureValid();
				// Only the top-left cell (Row, Column) is tested, so a larger range answers for
				// that cell alone.
				return worksheet.IsMergedCell(Row, Column);
			}
			set {
				this.EnsureValid();
				this.SetMergeCells(value);
			}
		}
		/// <summary>
		/// A single cell is always defined. Otherwise every area must be a merged region, and any
		/// unmerged one yields false.
		/// </summary>
		public bool MergeCellsDefined {
			get {
				this.EnsureValid();
				if (this.IsSingleCell())
					return true;
				// The loop checks `area` first, then GetAreas()[1], [2] and so on. With three
				// areas it checks area, areas[1] and areas[2], then stops when index reaches 3.
				int index = 0;
				AreaRef current = area;
				while (true) {
					if (!worksheet.dimensions.IsMerged(current))
						return false;
					if (++index >= this.GetAreaCount())
						break;
					current = this.GetAreas()[index];
				}
				return true;
			}
		}
		public SpreadsheetGear.IName Name {
			get {
				this.EnsureValid();
				// Names are matched only for single-area ranges. The first defined name whose
				// RefersTo accepts this worksheet and area is returned, and null means none
				// matched or the range has several areas.
				if (this.GetAreaCount() == 1)
					foreach (Calc.DefinedName name in worksheet.workbook.GetNames().GetValues()) 
						if (name.RefersTo(worksheet, ref area))
							return name;
				return null;
			}
		}
		internal ColorInfo GetCellFormat() {
			return this.GetCellBlock().FormatInfoValue();
		}
		public string NumberFormat {
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1808:AvoidCallsThatBoxValueTypes")]
			get {
				return this.GetCellBlock().NumberFormat2();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true); 
				// The text is staged in the worksheet's cell-context buffer, which this setter
				// overwrites.
				CellContext context = worksheet.cellContext;
				if (value == null)
					throw new System.ArgumentNullException();
				context.formatText.Set(value);
				// An empty string is replaced by the provider's General format text before the
				// lookup.
				if (context.formatText.Length() == 0)
					context.GetFormatProvider().GetGeneralFormat(ref context.formatText);
				// Find maps the text to a format object; null means the text could not be used,
				// and ArgumentException is thrown before any cell is written.
				ColorInfo f = worksheet.workbook.GetNumberFormats().Find(context.formatText, false);
				if (f == null)
					throw new System.ArgumentException("Invalid number format.");
				bool changed = false;
				RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
				while (rangesCellsEnumerator.CurrentCell() != null) {
					// The cast to object makes this a reference comparison, so a cell is unchanged
					// only when it holds the same instance Find returned.
					if (((object)rangesCellsEnumerator.CurrentCell().GetNumberFormat()) != ((object)f) || !rangesCellsEnumerator.CurrentCell().IsNumberFormatDefined()) {
						CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
						cellsGroup.SetNumberFormat(f);
						cellsGroup.SetNumberFormatDefined(true);
						changed = true;
					}
					rangesCellsEnumerator.FlushCell();
				}

				// The format is invalidated whether or not any cell changed, but Notify fires only
				// on a change.
				this.InvalidateFormat(); 
				if (changed)
					this.Notify(CalcFlags.Format);
			}
		}
		public SpreadsheetGear.NumberFormatType NumberFormatType {
			get {
				this.EnsureValid();
				// The category comes from the flags of the top-left cell's format.
				ColorInfo.ColorFlags category = worksheet.GetCellAt(Row, Column).GetFormat().GetFlags();
				// Numeric and Elapsed are masked off before the switch and only consulted when
				// nothing else remains. For example, Currency|Numeric is matched as Currency.
				switch (category & ~(ColorInfo.ColorFlags.Numeric | ColorInfo.ColorFlags.Elapsed)) {
					case ColorInfo.ColorFlags.None: 
						// With no category bits left, Elapsed maps to Time, then Numeric to
						// Number, and otherwise the result is None.
						if ((category & ColorInfo.ColorFlags.Elapsed) != 0)
							return SpreadsheetGear.NumberFormatType.Time;
						else if ((category & ColorInfo.ColorFlags.Numeric) != 0)
							return SpreadsheetGear.NumberFormatType.Number;
						else
							return SpreadsheetGear.NumberFormatType.None;
					case ColorInfo.ColorFlags.General:
						return SpreadsheetGear.NumberFormatType.General;
					case ColorInfo.ColorFlags.Currency:
						return SpreadsheetGear.NumberFormatType.Currency;
					case ColorInfo.ColorFlags.Date:
						return SpreadsheetGear.NumberFormatType.Date;
					case ColorInfo.ColorFlags.Time:
						return SpreadsheetGear.NumberFormatType.Time;
					case ColorInfo.ColorFlags.Date | ColorInfo.ColorFlags.Time:
						return SpreadsheetGear.NumberFormatType.DateTime;
					case ColorInfo.ColorFlags.Scientific:
						return SpreadsheetGear.NumberFormatType.Scientific;
					case ColorInfo.ColorFlags.Percent:
						return SpreadsheetGear.NumberFormatType.Percent;
					case ColorInfo.ColorFlags.Fraction:
						return SpreadsheetGear.NumberFormatType.Fraction;
					case ColorInfo.ColorFlags.Text:
						return SpreadsheetGear.NumberFormatType.Text;
					// Any combination not listed, such as Date|Percent, falls back to General.
					default:
						return SpreadsheetGear.NumberFormatType.General;
				}
			}
		}
		public bool NumberFormatDefined {
			get {
				return this.GetCellBlock().IsFormatLoaded();
			}
		}
		public int Orientation { 
			get { 
				return this.GetCellBlock().IndentLevelCount();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true);
				// Accepted values are -90 through 90 inclusive, or exactly 255. Because && binds
				// tighter than ||, this reads as (range) || 255. Anything else throws
				// ArgumentOutOfRangeException.
				if (value >= -90 && value <= 90 || value == 255) {
					bool changed = false;
					RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
					while (rangesCellsEnumerator.CurrentCell() != null) {
						if (rangesCellsEnumerator.CurrentCell().GetOrientation() != value || !rangesCellsEnumerator.CurrentCell().IsAlignmentDefined()) {
							CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
							cellsGroup.SetOrientation(value);
							cellsGroup.SetAlignmentDefined(true);
							changed = true;
						}
						rangesCellsEnumerator.FlushCell();
					}
					if (changed) {
						// Row heights are marked dirty before the Format notification, as WrapText
						// also does.
						this.MarkRowHeightsDirty();
						this.Notify(CalcFlags.Format);
					}
				}
				else {
					throw new System.ArgumentOutOfRangeException("Invalid Orientation.");
				}
			}
		}
		public bool OrientationDefined {
			get {
				return this.GetCellBlock().HasIndentLevel();
			}
		}
		public int OutlineLevel {
			get {
				this.EnsureValid();
				this.CheckOutline(); 
				bool byCol;
				// The level is stored zero-based, so a stored 2 is reported as 3. The byCol out
				// value is unused here.
				int result = this.GetOutlineLevel(out byCol);
				return result + 1;
			}
			set {
				this.EnsureValid();
				// Public levels are 1 to 8 and are stored minus one, so setting 3 stores 2.
				if (value < 1 || value > 8) 
					throw new System.ArgumentException("OutlineLevel must be between 1 and 8.");
				this.CheckOutline();
				// The outline structure must exist before SetOutlineLevel writes into it.
				worksheet.EnsureOutline();
				this.SetOutlineLevel(value - 1);
				this.Notify(CalcFlags.Outline);
			}
		}
		public bool OutlineLevelDefined {
			get {
				this.EnsureValid();
				bool byCol = false;
				// The level is queried only for single-cell or whole-row/column ranges, and the
				// out flag from that query is the answer. Any other shape returns false.
				if ((this.GetAxisKind() & (AxisKind.SingleCell | AxisKind.Entirety)) != 0)
					this.GetOutlineLevel(out byCol);
				return byCol;
			}
		}
		public SpreadsheetGear.PageBreak PageBreak {
			set {
				this.EnsureValid();
				// Manual adds a row break at Row across columns 0 to 16383 when Row isn't 0 and
				// the range doesn't cover entire rows. It adds a column break at Column across
				// rows 0 to 1048575 under the matching condition. For example, B1:B5 has Row 0 and
				// Column 1, so only a column break is added. If neither applies,
				// InvalidOperationException is thrown.
				if (value == SpreadsheetGear.PageBreak.Manual) {
					bool added = false;
					if (Row != 0 && !this.CoversEntireRows()) {
						worksheet.rangeShifter.AddPageBreak(Row, 0, 16383); // MaxCol
						added = true;
					}
					if (Column != 0 && !this.CoversEntireColumns()) {
						worksheet.paneView.AddPageBreak(Column, 0, 1048575); // MaxRow
						added = true;
					}
					if (!added)
						throw new System.InvalidOperationException("Unable to set manual page breaks.");
				}
				else if (value == 0) {
					bool entireColumn = this.CoversEntireColumns() || (area.FirstColumn() == 0 && area.LastColumn() == 16383); // MaxCol
					bool entireRow = this.CoversEntireRows() || (area.FirstRow() == 0 && area.LastRow() == 1048575); // MaxRow
					if (entireColumn) {
						// Both sides entire clears every row and column break. Only columns entire
						// removes the row break at Row. Only rows entire removes the column break
						// at Column. Neither removes both.
						if (entireRow) {
							worksheet.rangeShifter.ClearPageBreaks();
							worksheet.paneView.ClearPageBreaks();
						}
						else {
							worksheet.rangeShifter.RemovePageBreak(Row);
						}
					}
					else {
						if (entireRow) {
							worksheet.paneView.RemovePageBreak(Column);
						}
						else {
							worksheet.rangeShifter.RemovePageBreak(Row);
							worksheet.paneView.RemovePageBreak(Column);
						}
					}
				}
				else {
					throw new System.ArgumentOutOfRangeException("Invalid PageBreak.");
				}
			}
		}
		public char PrefixCharacter {
			get {
				return this.GetCellBlock().PrefixCharacter2();
			}
			set {
				this.SetPrefixCharacter(value);
			}
		}
		public void SetPrefixCharacter(char prefix) {
			this.EnsureValid();
			// PrepareEdit is called with its first two flags set here, unlike the format setters,
			// which pass only the last one.
			this.PrepareEdit(true, true, false, true);
			bool flag;
			// Only '\0' (clears the prefix) and the apostrophe (sets it) are accepted, and the
			// check runs before any cell is visited.
			if (prefix == '\0')
				flag = false;
			else if (prefix == '\'')
				flag = true;
			else
				throw new System.ArgumentException("PrefixCharacter must be '\\0' or '\\''.");
			bool changed = false;
			RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
			while (rangesCellsEnumerator.CurrentCell() != null) {
				// Only the prefix flag is compared; unlike the format setters, there is no defined
				// flag to force a rewrite.
				if (rangesCellsEnumerator.CurrentCell().HasPrefix() != flag) {
					rangesCellsEnumerator.ResolveCell().SetPrefix(flag);
					changed = true;
				}
				rangesCellsEnumerator.FlushCell();
			}

			if (changed)
				this.Notify(CalcFlags.Format);
		}
		public bool PrefixCharacterDefined {
			get {
				return this.GetCellBlock().HasPrefixCharacter();
			}
		}
		public SpreadsheetGear.IRange Range {
			get {
				return Cells;
			}
		}

		/// <summary>
		/// Reports the top-left cell of the primary area.
		/// </summary>
		internal void GetRowAndColumn(out int row, out int column) {
			row = area.FirstRow();
			column = area.FirstColumn();
		}
		public int Row {
			get {
				return area.FirstRow();
			}
		}
		public int RowCount {
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1808:AvoidCallsThatBoxValueTypes")]
			get {
				return area.RowCount();
			}
		}
		public double RowHeight {
			get {
				this.EnsureValid();
				bool setManually;
				// The manual-height flag is discarded here; RowHeightDefined returns it instead.
				return this.GetRowHeight(out setManually);
			}
			set {
				this.EnsureValid();
				this.SetRowHeight(value);
			}
		}
		public bool RowHeightDefined {
			get {
				this.EnsureValid();
				bool RowHeightSetManuallyFlag;
				this.GetRowHeight(out RowHeightSetManuallyFlag);
				return RowHeightSetManuallyFlag;
			}
		}
		public SpreadsheetGear.IRange Rows {
			get {
				return this.GetColumnWidth(AxisKind.Entirety);
			}
		}
		public bool ShowDetail {
			get {
				this.EnsureValid();
				this.CheckOutline();
				// A range covering entire columns is answered from the row outline, at the first
				// row and with the row levels. Any other range uses the column outline at the
				// first column with the column levels. Prepare… runs before the read in each case.
				if (this.CoversEntireColumns()) {
					this.EnsureRowOutline();
					worksheet.displayOptions.PrepareRows(); 
					return worksheet.GetShowDetail(ref worksheet.cellFormats, area.FirstRow(), worksheet.displayOptions.rowLevels);
				}
				this.EnsureColumnOutline(); 
				worksheet.displayOptions.PrepareColumns();
				return worksheet.GetShowDetail(ref worksheet.cellFlags, area.FirstColumn(), worksheet.displayOptions.columnLevels);
			}
			set {
				this.EnsureValid();
				this.CheckOutline();
				worksheet.EnsureOutline();
				bool rowOrCol = this.CoversEntireColumns();
				// The outline is prepared across the whole sheet, rows 0 to 1048575 and columns 0
				// to 16383, for the chosen axis only.
				worksheet.PrepareOutlineRange(0, 0, 1048575, 16383, rowOrCol, !rowOrCol, false);
				if (rowOrCol) {
					this.EnsureRowOutline();
					worksheet.SetShowDetail(ref worksheet.cellFormats, area.FirstRow(), worksheet.displayOptions.rowLevels, value);
				}
				else {
					this.EnsureColumnOutline(); 
					worksheet.SetShowDetail(ref worksheet.cellFlags, area.FirstColumn(), worksheet.displayOptions.columnLevels, value);
				}
				// The change is announced on the worksheet with UpdateFormulas, not on the range
				// with a Format flag.
				worksheet.Notify(ComponentAction.UpdateFormulas);
			}
		}
		public bool ShrinkToFit {
			get {
				return this.GetCellBlock().IsMerged();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true);
				bool changed = false;
				RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
				while (rangesCellsEnumerator.CurrentCell() != null) {
					// The same cursor pattern applies here, keyed on shrink-to-fit and the
					// alignment-defined flag.
					if (rangesCellsEnumerator.CurrentCell().GetShrinkToFit() != value || !rangesCellsEnumerator.CurrentCell().IsAlignmentDefined()) {
						CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
						cellsGroup.SetShrinkToFit(value);
						cellsGroup.SetAlignmentDefined(true);
						changed = true;
					}
					rangesCellsEnumerator.FlushCell();
				}
				if (changed)
					this.Notify(CalcFlags.Format);
			}
		}
		public bool ShrinkToFitDefined {
			get {
				return this.GetCellBlock().IsMergedFlag();
			}
		}
		public SpreadsheetGear.IStyle Style {
			get {
				return this.GetCellBlock().InteriorInfoValue();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true);
				// The value must be an InteriorInfo, or the cast throws InvalidCastException.
				// Notify fires only when ApplyStyle reports that a cell changed.
				if (this.ApplyStyle(((InteriorInfo)value).GetCellEditor()))
					this.Notify(CalcFlags.Format);
			}
		}
		/// <summary>
		/// Gives every cell whose style differs from xf that style and clears its style-overridden
		/// flag, then returns whether any cell changed. It calls neither PrepareEdit nor Notify, so
		/// the caller must do both.
		/// </summary>
		internal bool ApplyStyle(CellEditor xf) {
			bool changed = false;
			RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
			while (rangesCellsEnumerator.CurrentCell() != null) {
				if (!rangesCellsEnumerator.CurrentCell().StyleEquals(xf)) {
					CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
					cellsGroup.SetStyle(xf);
					cellsGroup.SetStyleOverridden(false);
					changed = true;
				}
				rangesCellsEnumerator.FlushCell();
			}
			return changed;
		}
		public bool StyleDefined {
			get {
				return this.GetCellBlock().IsInteriorLoaded();
			}
		}
		public string Text {
			get {
				this.EnsureValid();
				// Multi-cell ranges return null. A single cell is recalculated first so the
				// display text is current.
				if (this.IsSingleCell()) {
					worksheet.Recalculate(ref area, RuleComparer.CellFlags.Flag16); 
					string itsText = worksheet.GetText(area.FirstRow(), area.FirstColumn(), TextFormat.Display);
					// EndRecalculate closes the Recalculate call above and must follow every
					// successful read.
					worksheet.EndRecalculate(); 
					return itsText;
				}
				return null;
			}
		}
		public SpreadsheetGear.IValidation Validation {
			get {
				// Each access builds a new RangeValidation wrapper over this range.
				return new RangeValidation(this);
			}
		}
		public bool ValidationDefined {
			get {
				this.EnsureValid();
				return worksheet.hyperlinks.HasValidation(this);
			}
		}

		/// <summary>
		/// Copies the top-left cell of the primary area into every area, including the primary one
		/// at index 0. An area that is exactly that single cell is skipped, since it would copy
		/// onto itself. The notify flags are passed by ref so the copies can widen them.
		/// </summary>
		private void ApplyToAreas(bool setToDirtyFlagExpected, ref CalcFlags notify) {
			int startRow = area.FirstRow();
			int startColumn = area.FirstColumn();
			int index = 0;
			while (true) {
				AreaRef range = this.GetArea(index);
				if (range.FirstRow() != startRow || range.LastRow() != startRow || range.FirstColumn() != startColumn || range.LastColumn() != startColumn) {
					// Each area's copy runs inside its own workbook batch, closed in finally even
					// if the copy throws.
					worksheet.workbook.BeginBatch();
					try {
						if (!worksheet.autoFilterEnabled) {
							worksheet.CopyCells(worksheet, startRow, startColumn, startRow, startColumn, range.FirstRow(), range.FirstColumn(), range.LastRow(), range.LastColumn(), false, setToDirtyFlagExpected, false, true, true, false, false, SpreadsheetGear.PasteOperation.None, false, ref notify, false, false, false, false, false);
						}
						else {
							// With autofilter on, the flag is switched off for the copy and
							// restored in finally. Only visible rows are written.
							worksheet.autoFilterEnabled = false;
							int endRowExActual = range.FirstRow();
							int endRowExExpected = range.LastRow();
							try {
								int startRowActual = 0;
								// Each FindVisibleRows call fills startRowActual..startRowExpected
								// with the next run to copy into. The next search starts just past
								// that run, and the loop stops when the search fails or reaches
								// the area's last row.
								int startRowExpected = endRowExActual - 1;
								while (startRowExpected < endRowExExpected) {
									if (!worksheet.FindVisibleRows(startRowExpected + 1, endRowExExpected, ref startRowActual, ref startRowExpected, false)) {
										break;
									}
									worksheet.CopyCells(worksheet, startRow, startColumn, startRow, startColumn, startRowActual, range.FirstColumn(), startRowExpected, range.LastColumn(), false, setToDirtyFlagExpected, false, true, true, false, false, SpreadsheetGear.PasteOperation.None, false, ref notify, false, false, false, false, false);
								}
							}
							finally {
								worksheet.autoFilterEnabled = true;
							}
						}
					}
					finally {
						worksheet.workbook.EndBatch();
					}
				}
				if (++index >= this.GetAreaCount())
					break;
			}
		}
		private object[,] ReadValues() {
			// The array covers only the primary area, indexed from 0 relative to its top-left
			// cell. Any other areas are not read.
			object[,] values = new object[area.RowCount(), area.ColumnCount()];
			for (int r = 0; r < area.RowCount(); ++r)
				for (int c = 0; c < area.ColumnCount(); ++c)
					values[r, c] = worksheet.GetValue(area.FirstRow() + r, area.FirstColumn() + c);
			return values;
		}
		public object Value {
			get {
				this.EnsureValid();
				// A single cell yields its scalar value; a larger range yields an object[,] from
				// ReadValues.
				if (area.IsSingleCell()) 
					return worksheet.GetValue(area.FirstRow(), area.FirstColumn());
				return this.ReadValues();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(true, false, false, true);
				// Values is the baseline flag, and ApplyToAreas may add to it through the ref
				// argument.
				CalcFlags notify = CalcFlags.Values;
				int row = area.FirstRow();
				int column = area.FirstColumn();
				bool isXLMacroCell;
				if (this.IsSingleCell()) {
					worksheet.SetValue(row, column, value, out isXLMacroCell, this);
				}
				else {
					object[,] valueArray = value as object[,];
					if (valueArray != null) {
						// Loop bounds come from the range, not the array. A smaller array throws
						// ArgumentException before any cell is written, and a
						// larger one has its extra items ignored.
						if (valueArray.GetLength(0) < area.RowCount() || valueArray.GetLength(1) < area.ColumnCount())
							throw new System.ArgumentException("Array is smaller than the range.");
						for (int r = 0; r < area.RowCount(); ++r) {
							for (int c = 0; c < area.ColumnCount(); ++c) {
								worksheet.SetValue(row + r, column + c, valueArray[r, c], out isXLMacroCell, this);
							}
						}
					}
					else {
						// A non-array value on a multi-cell range is written to the top-left cell,
						// then copied to every area by ApplyToAreas. The macro-cell flag from that
						// write is passed on as the copy's dirty flag.
						worksheet.SetValue(row, column, value, out isXLMacroCell, this);
						this.ApplyToAreas(isXLMacroCell, ref notify);
					}
				}
				this.Notify(notify);
			}
		}
		public SpreadsheetGear.ValueType ValueType {
			get {
				this.EnsureValid();
				// The type is read from the top-left cell, through its column's data.
				return worksheet.GetColumnData(Column).GetValueType(Row);
			}
		}
		public SpreadsheetGear.VAlign VerticalAlignment {
			get {
				return this.GetCellBlock().VerticalAlign();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true);
				// Invalid values throw ArgumentException before any cell is visited. Otherwise the
				// usual cursor pattern runs, keyed on vertical alignment.
				if (ChangeTracker.IsValid(value)) {
					bool changed = false;
					RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
					while (rangesCellsEnumerator.CurrentCell() != null) {
						if (rangesCellsEnumerator.CurrentCell().GetVerticalAlignment() != value || !rangesCellsEnumerator.CurrentCell().IsAlignmentDefined()) {
							CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
							cellsGroup.SetVerticalAlignment(value);
							cellsGroup.SetAlignmentDefined(true);
							changed = true;
						}
						rangesCellsEnumerator.FlushCell();
					}
					if (changed)
						this.Notify(CalcFlags.Format);
				}
				else {
					throw new System.ArgumentException("VerticalAlignment");
				}
			}
		}
		public bool VerticalAlignmentDefined {
			get {
				return this.GetCellBlock().IsVerticalLoaded();
			}
		}
		public double Width {
			get {
				this.EnsureValid();
				// Uses the column span of the primary area, from its first column to its last.
				return worksheet.GetColumnsWidth(this.GetColumnInfo(), area.FirstColumn(), area.LastColumn());
			}
		}

		SpreadsheetGear.IWorkbookSet SpreadsheetGear.IRange.WorkbookSet {
			get {
				return worksheet.GetWorkbookSet();
			}
		}
		/// <summary>
		/// Returns the workbook set typed as CellContext for internal callers.
		/// </summary>
		internal CellContext GetEngine() {
			return worksheet.GetWorkbookSet();
		}
		SpreadsheetGear.IWorksheet SpreadsheetGear.IRange.Worksheet {
			get {
				return worksheet;
			}
		}
		internal Worksheet2 GetWorksheet() {
			return worksheet;
		}
		public bool WrapText {
			get {
				return this.GetCellBlock().IsWrapLoaded();
			}
			set {
				this.EnsureValid();
				this.PrepareEdit(false, false, false, true);
				bool changed = false;
				RangeCursor rangesCellsEnumerator = new RangeCursor(this, false);
				while (rangesCellsEnumerator.CurrentCell() != null) {
					if (rangesCellsEnumerator.CurrentCell().GetWrapText() != value || !rangesCellsEnumerator.CurrentCell().IsAlignmentDefined()) {
						CellEditor cellsGroup = rangesCellsEnumerator.ResolveCell();
						cellsGroup.SetWrapText(value);
						cellsGroup.SetAlignmentDefined(true);
						changed = true;
					}
					rangesCellsEnumerator.FlushCell();
				}
				if (changed) {
					// Wrapping changes row heights, so they are marked dirty before the Format
					// notification.
					this.MarkRowHeightsDirty();
					this.Notify(CalcFlags.Format);
				}
			}
		}
		public bool WrapTextDefined {
			get {
				return this.GetCellBlock().IsWrapFlag();
			}
		}
		public void Activate() {
			this.EnsureValid();
			this.EnsureSheetActive();
			ChartListener activePane = worksheet.sheetData;
			CellRange text = activePane.GetActiveCell();
			int row = Row;
			int column = Column;
			// Selection work happens only when the active cell is elsewhere or a selection is
			// pending. UpdateSelection below runs in every case.
			if (text.Row != row || text.Column != column || activePane.pendingSelection != null) {
				// The active cell is this range when it is a single cell, or else a new range over
				// its top-left cell.
				text = this.IsSingleCell() ? this : new CellRange(worksheet, row, column);
				CellRange left = activePane.GetSelection();
				int index = activePane.GetSelectionIndex();
				// The current selection is kept if it contains the cell, and TryFindCell then
				// updates the index. Otherwise the selection shrinks to the active cell at index
				// 0.
				if (!left.TryFindCell(row, column, ref index)) {
					left = text;
					index = 0;
				}
				activePane.activePane.SetSelection(text, index, left, true);
			}
			worksheet.UpdateSelection(activePane, DirtyFlag.None);
		}
		public SpreadsheetGear.IComment AddComment(string text) {
			this.EnsureValid();
			this.ThrowIfMultiArea();
			// At most one comment is allowed per cell; a second one throws
			// InvalidOperationException naming the address.
			if (Comment != null)
				throw new System.InvalidOperationException(Address + " already contains a comment");
			int row = Row;
			int column = Column;
			double left; 
			double top;
			double right;
			double bottom;
			// The cell's left, top, right and bottom bounds are passed to the comments collection
			// to place the new comment.
			worksheet.GetCellBounds(row, column, out left, out top, out right, out bottom);
			return worksheet.GetComments().AddComment(text, row, column, left, top, right, bottom);
		}
		public void AutoFill(SpreadsheetGear.IRange destination, SpreadsheetGear.AutoFillType autoFillType) {
			this.EnsureValid();
			this.CheckSingleArea();
			this.CheckSameWorksheet(destination);
			CellRange destinationRange = (CellRange)destination;
			destinationRange.CheckSingleArea();
			// fillRange is trimmed below to the part of the destination outside the source.
			AreaRef fillRange = destinationRange.area;
			bool isValid = false;
			AutoFiller.FillDirection direction = AutoFiller.FillDirection.Down;

			// depending on whether the Source cell range is 1 row high or 
			// 1 column wide will determine which way the autofill goes
			if (area.FirstRow() == fillRange.FirstRow() && area.FirstColumn() == fillRange.FirstColumn()) {   
				// Down requires the same top-left corner and the same last column. For example,
				// source A1:B2 with destination A1:B6 gives fillRange A3:B6. Right requires the
				// same last row, and fillRange then starts one column past the source.
				if (fillRange.LastRow() > area.LastRow()) {
					// Extend down
					fillRange.SetFirstRow(area.LastRow() + 1);  
					if (fillRange.LastColumn() == area.LastColumn()) {
						isValid = true;
					}
				}
				else if (fillRange.LastRow() == area.LastRow() && fillRange.LastColumn() > area.LastColumn()) {
					// Extend right
					fillRange.SetFirstColumn(area.LastColumn() + 1);
					isValid = true;
					direction = AutoFiller.FillDirection.Right;
				}
			} else if (area.LastRow() == fillRange.LastRow() && area.LastColumn() == fillRange.LastColumn()) {   
				// Up and Left require the same bottom-right corner. Up also needs the same first
				// column, and fillRange ends one row above the source. Left also needs the same
				// first row, and fillRange ends one column before it.
				if (fillRange.FirstRow() < area.FirstRow()) {
					fillRange.SetLastRow(area.FirstRow() - 1);
					if (fillRange.FirstColumn() == area.FirstColumn()) {
						isValid = true;
					}
					direction = AutoFiller.FillDirection.Up;
				} else if (fillRange.FirstRow() == area.FirstRow() && fillRange.FirstColumn() < area.FirstColumn()) {
					fillRange.SetLastColumn(area.FirstColumn() - 1);
					isValid = true;
					direction = AutoFiller.FillDirection.Left;
				}
			} 

			// Any other shape, including a destination equal to the source, throws
			// ArgumentException.
			if (!isValid) {
				throw new System.ArgumentException("AutoFill destination must contain source and extend it either down or right.");
			}

			// Every fill type clears only the trimmed fill area, leaving the source intact.
			// The AutoFiller is later given both areas.
			worksheet.PrepareEdit(true, false, false, true, fillRange.FirstRow(), fillRange.FirstColumn(), fillRange.LastRow(), fillRange.LastColumn());
			worksheet.ClearContents(fillRange.FirstRow(), fillRange.FirstColumn(), fillRange.LastRow(), fillRange.LastColumn());

			SpreadsheetGear.DataSeriesType series = SpreadsheetGear.DataSeriesType.AutoFill;
			SpreadsheetGear.DataSeriesDate unit = SpreadsheetGear.DataSeriesDate.Day;
			bool cellsFilled = false;
			bool gtype = false;

			switch (autoFillType) {
				case SpreadsheetGear.AutoFillType.FillCopy:
					CalcFlags notify = CalcFlags.None;
					switch (direction) {
						case AutoFiller.FillDirection.Down:
						case AutoFiller.FillDirection.Right:
							{
								// For Down and Right, one CopyCells call targets the whole trimmed
								// fill area.
								worksheet.CopyCells(worksheet, area.FirstRow(), 
									area.FirstColumn(), 
									area.LastRow(), 
									area.LastColumn(), 
									fillRange.FirstRow(), fillRange.FirstColumn(), fillRange.LastRow(), fillRange.LastColumn(), 
									true, 
									false, 
									false, 
									true, true, false, false, SpreadsheetGear.PasteOperation.None, false, 
									ref notify, 
									false, true, true, true, false);
							}
							break;
						case AutoFiller.FillDirection.Up:
							{
								// moduloROW is the number of fill rows that don't form a whole
								// copy of the source. For example, source rows 5 to 7 (3 rows)
								// filling rows 0 to 4 (5 rows) gives 2. The first copy then
								// targets rows 2 to 4, and the second copies source rows 6 to 7
								// into rows 0 to 1. The row just above the source therefore always
								// receives the source's last row.
								int moduloROW = fillRange.RowCount() % area.RowCount();
								// Only run if there is material remaining to be copied
								if (fillRange.RowCount() > moduloROW) {
									worksheet.CopyCells(worksheet, area.FirstRow(), 
										area.FirstColumn(), 
										area.LastRow(), 
										area.LastColumn(), 
										fillRange.FirstRow() + moduloROW, fillRange.FirstColumn(), fillRange.LastRow(), fillRange.LastColumn(), 
										true, 
										false, 
										false, 
										true, true, false, false, SpreadsheetGear.PasteOperation.None, false, 
										ref notify, 
										false, true, true, true, false);
								}
								if (moduloROW != 0) {
									worksheet.CopyCells(worksheet, area.FirstRow() + (area.RowCount() - moduloROW), 
										area.FirstColumn(), 
										area.LastRow(), 
										area.LastColumn(), 
										fillRange.FirstRow(), fillRange.FirstColumn(), fillRange.FirstRow() + moduloROW - 1, fillRange.LastColumn(), 
										true, 
										false, 
										false, 
										true, true, false, false, SpreadsheetGear.PasteOperation.None, false, 
										ref notify, 
										false, true, true, true, false);
								}
							}
							break;
						default:
							{
								// Left mirrors Up column-wise. The remainder columns at the left
								// edge receive the source's last moduloCOLUMN columns, and the
								// rest receive full copies.
								int moduloCOLUMN = fillRange.ColumnCount() % area.ColumnCount();
								// Only run if there is material to be copied
								if (fillRange.ColumnCount() > moduloCOLUMN) {
									worksheet.CopyCells(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(),
										fillRange.FirstRow(), fillRange.FirstColumn() + moduloCOLUMN, fillRange.LastRow(), fillRange.LastColumn(),
										true, false, false, true, true, false, false, SpreadsheetGear.PasteOperation.None, false, ref notify, false, true, true, true, false);
								}
								if (moduloCOLUMN != 0) {
									worksheet.CopyCells(worksheet, area.FirstRow(), area.FirstColumn() + (area.ColumnCount() - moduloCOLUMN), area.LastRow(), area.LastColumn(),
										fillRange.FirstRow(), fillRange.FirstColumn(), fillRange.LastRow(), fillRange.FirstColumn() + moduloCOLUMN - 1,
										true, false, false, true, true, false, false, SpreadsheetGear.PasteOperation.None, false, ref notify, false, true, true, true, false);
								}
							}
							break;
					}
					cellsFilled = true;
					break;
				case SpreadsheetGear.AutoFillType.FillDays:
					series = SpreadsheetGear.DataSeriesType.Chronological;
					unit = SpreadsheetGear.DataSeriesDate.Day;
					break;
				case SpreadsheetGear.AutoFillType.FillDefault:
					series = SpreadsheetGear.DataSeriesType.AutoFill;
					break;
				case SpreadsheetGear.AutoFillType.FillFormats:
					// Formats are copied onto the whole destination argument, including the source
					// cells, not just the trimmed fillRange.
					Copy(destination, SpreadsheetGear.PasteType.Formats, SpreadsheetGear.PasteOperation.None, false, false);
					cellsFilled = true;
					break;
				case SpreadsheetGear.AutoFillType.FillMonths:
					series = SpreadsheetGear.DataSeriesType.Chronological;
					unit = SpreadsheetGear.DataSeriesDate.Month;
					break;
				case SpreadsheetGear.AutoFillType.FillSeries:
					// FillSeries and FillValues both map to a linear series with no trend flag,
					// while LinearTrend sets gtype as well.
					series = SpreadsheetGear.DataSeriesType.DataSeriesLinear;
					break;
				case SpreadsheetGear.AutoFillType.FillValues:
					series = SpreadsheetGear.DataSeriesType.DataSeriesLinear;
					break;
				case SpreadsheetGear.AutoFillType.FillWeekdays:
					series = SpreadsheetGear.DataSeriesType.Chronological;
					unit = SpreadsheetGear.DataSeriesDate.Weekday;
					break;
				case SpreadsheetGear.AutoFillType.FillYears:
					series = SpreadsheetGear.DataSeriesType.Chronological;
					unit = SpreadsheetGear.DataSeriesDate.Year;
					break;
				case SpreadsheetGear.AutoFillType.GrowthTrend:
					series = SpreadsheetGear.DataSeriesType.Growth;
					gtype = true;
					break;
				case SpreadsheetGear.AutoFillType.LinearTrend:
					series = SpreadsheetGear.DataSeriesType.DataSeriesLinear;
					gtype = true;
					break;
			}

			// Copy and Formats fill the cells themselves; every other type goes through
			// AutoFiller.
			if (!cellsFilled) {
				AutoFiller dataSeries = default(AutoFiller);

				// When fillRange equals the source, it is trimmed by direction the same way as in
				// the shape check above.
				if (area.Matches(fillRange)) {
					switch (direction) {
						case AutoFiller.FillDirection.Down:
							if (fillRange.LastRow() > area.LastRow())
								fillRange.SetFirstRow(area.LastRow() + 1);
							break;
						case AutoFiller.FillDirection.Right:
							if (fillRange.LastColumn() > area.LastColumn())
								fillRange.SetFirstColumn(area.LastColumn() + 1);
							break;
						case AutoFiller.FillDirection.Up:
							if (fillRange.FirstRow() < area.FirstRow())
								fillRange.SetLastRow(area.FirstRow() - 1);
							break;
						case AutoFiller.FillDirection.Left:
							if (fillRange.FirstColumn() < area.FirstColumn())
								fillRange.SetLastColumn(area.FirstColumn() - 1);
							break;
					}
				} 

				// AutoFiller receives the source, the trimmed fill area, the direction, the series
				// type, the date unit and the trend flag.
				dataSeries.Initialize(worksheet, area, fillRange, direction, series, unit, gtype);
			}

			// Column invalidation and the Selection notification use the full destination range,
			// not the trimmed fillRange.
			worksheet.InvalidateColumns(destinationRange.area.FirstColumn(), destinationRange.area.LastColumn(), false);
			destinationRange.Notify(CalcFlags.Selection);
		}
		/// <summary>
		/// Throws InvalidOperationException while the worksheet's autofilter flag is set, and does
		/// nothing otherwise.
		/// </summary>
		private void ThrowIfAutoFiltered() {
			if (worksheet.autoFilterEnabled) 
				throw new System.InvalidOperationException("Operation cannot be performed on a worksheet with autofilters enabled.");
		}
	}
	#endregion Private Classes

}
