/*
 * Data validation rules for a worksheet, together with the in-cell drop-down shape that list rules
 * show at the active cell. DataValidationSet holds the sheet's rules. It places, hides or deletes
 * the drop-down when the selection changes, checks whether a range may take validation, and writes
 * a binary header record followed by each rule. TableItem is one rule: a packed flag word, four
 * texts, two formulas and a set of cell ranges. It reads and writes the binary and XML forms, and
 * when relative formulas are translated it can split itself into per-block rules. Any change to a
 * List rule goes through RefreshOwner so the owner's list cache is dropped.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2> {

	internal partial class DataValidationSet
	{
		/// <summary>
		/// Shows the drop-down for the first List rule that covers the active cell and has its
		/// drop-down enabled, then returns. If no rule matches, an existing drop-down is deleted
		/// when delete is true and hidden otherwise. Once the shape is gone, the stored object id
		/// and window values are cleared.
		/// </summary>
		internal void UpdateDropDown(bool delete)
		{
			if (this.ruleCount != 0)
			{
				ChartListener window = this.owner.sheetData;
				IRange activeCell = window.ActiveCell;
				int row = activeCell.Row;
				int column = activeCell.Column;
				for (int i = 0; i < this.ruleCount; i++)
				{
					TableItem rule = this.rules[i];
					// Rules are checked in order, so when two List rules both cover the cell, the
					// earlier one supplies the drop-down.
					if (rule.ContainsCell(row, column) && rule.Type() == ValidationType.List && rule.ShowDropDown())
					{
						this.CreateDropDown();
						this.activeShape.Visible = true;
						double height = 19.0;
						this.activeShape.Height = height;
						double rowHeight = (double)this.owner.GetRowHeight(row);
						double rowTop = window.RowToPoints(row);
						// Keeps the 19-point button inside the row, bottom-aligned but never above
						// rowTop + 1. For a 15-point row, 15 - 19 = -4, so Top = rowTop + 1. For a
						// 30-point row, Top = rowTop + 11.
						this.activeShape.Top = Math.Max(rowTop + 1.0, rowTop + (rowHeight - height));
						double width = 15.0;
						this.activeShape.Width = width;
						// Positions the button one point past the point position of column + 1,
						// which puts it beside the cell rather than over it.
						this.activeShape.Left = window.ColumnToPoints(column + 1) + 1.0;
						DrawingObject dropDown = this.activeShape.Obj;
						if (dropDown != null)
						{
							bool containsBlank;
							// The blank flag from GetListValues is not used here; only the values
							// and the source cells reach the shape.
							dropDown.SetListValues(rule.GetListValues(row, column, out containsBlank));
							dropDown.SetListCells(rule.ListCells);
							CellContext context = this.owner.GetCellContext();
							// Links the drop-down to the active cell, using an address built in
							// the context's current reference style.
							dropDown.SetCellLink(((IWorkbookSet)context).GetAddress(row, column, row, column, 0, 0, true, true, true, true, false, context.GetReferenceStyle()), false);
							this.activeShape.NotifyChanged(ShapeChange.Content);
						}
						// Manual placement is kept while the drop-down is shown; the hide branch
						// below switches it back to Auto.
						this.activeShape.PoppedUp = DrawingShapes.ShapeImpl.PlacementMode.Manual;
						return;
					}
				}
			}
			// Reached when no rule matched. A shape is only looked up when an id was stored
			// earlier, so a sheet that never had a drop-down skips this block.
			if (this.lastObjId != -1)
			{
				if (this.activeShape == null)
				{
					this.activeShape = this.owner.GetDrawingShapes().FindShape(this.lastObjId);
				}
				if (this.activeShape != null)
				{
					if (delete)
					{
						this.activeShape.Delete();
						this.activeShape = null;
					}
					else
					{
						this.activeShape.Visible = false;
						this.activeShape.PoppedUp = DrawingShapes.ShapeImpl.PlacementMode.Auto;
					}
				}
				if (this.activeShape == null)
				{
					this.lastObjId = -1;
					this.yWindow = (this.xWindow = 0);
				}
			}
		}

		/// <summary>
		/// Returns the cached shape, or looks it up by the stored object id. When the lookup fails,
		/// the id is reset to -1 and the window values to 0, so callers get null and later calls
		/// don't search again.
		/// </summary>
		internal DrawingShapes.ShapeImpl GetDropDown()
		{
			if (this.activeShape != null)
			{
				return this.activeShape;
			}
			if (this.lastObjId != -1)
			{
				this.activeShape = this.owner.GetDrawingShapes().FindShape(this.lastObjId);
				if (this.activeShape != null)
				{
					return this.activeShape;
				}
				this.lastObjId = -1;
				this.yWindow = (this.xWindow = 0);
			}
			return null;
		}

		internal bool IsDropDownShape(SpreadsheetGear.Shapes.IShape shape)
		{
			return shape == this.activeShape;
		}

		/// <summary>
		/// Reuses an existing drop-down when GetDropDown finds one. Otherwise it adds a new shape
		/// and records its ObjID, so the shape can be found again after activeShape is cleared.
		/// </summary>
		private DrawingShapes.ShapeImpl CreateDropDown()
		{
			this.GetDropDown();
			if (this.activeShape != null)
			{
				return this.activeShape;
			}
			this.activeShape = this.owner.GetDrawingShapes().AddDropDown();
			this.lastObjId = this.activeShape.ObjID;
			return this.activeShape;
		}

		/// <summary>
		/// Returns false as soon as any area of the range fails. A rule that fully contains an area
		/// only needs CanApplyValidation for that area, and the rule scan for that area stops
		/// there. A rule that only partly overlaps must pass CanOverlap. An empty range returns
		/// true.
		/// </summary>
		internal bool IsValidEntry(CellRange range)
		{
			int areaCount = range.AreaCount();
			for (int i = 0; i < areaCount; i++)
			{
				AreaRef area = range.GetAreaAt(i);
				int j = 0;
				while (j < this.ruleCount)
				{
					TableItem rule = this.rules[j];
					if (rule.IntersectsArea(area))
					{
						if (rule.ContainsArea(area))
						{
							if (!this.owner.CanApplyValidation(area, rule))
							{
								return false;
							}
							// The break ends the rule scan for this area only; later areas are
							// still checked against every rule.
							break;
						}
						else if (!rule.CanOverlap(area))
						{
							return false;
						}
					}
					j++;
				}
			}
			return true;
		}

		/// <summary>
		/// Writes nothing when there are no rules. Otherwise it writes a DVal header, then each
		/// rule's own record.
		/// </summary>
		internal void WriteRecord(BiffWriter writer)
		{
			if (this.ruleCount != 0)
			{
				int recordCount = 0;
				for (int i = 0; i < this.ruleCount; i++)
				{
					// Each rule is counted as one record per 512 ranges, rounded up. For example,
					// 1000 ranges give (1000 + 511) / 512 = 2, 512 ranges give 1, and 0 ranges
					// give 0.
					recordCount += (this.rules[i].CountRanges() + 512 - 1) / 512;
				}
				writer.BeginRecord(BiffWriter.RecordPart.DVal);
				writer.WriteUInt16((ushort)this.mode);
				writer.WriteInt32(this.xWindow);
				writer.WriteInt32(this.yWindow);
				writer.WriteInt32(this.lastObjId);
				writer.WriteInt32(recordCount);
				writer.EndRecord();
				for (int j = 0; j < this.ruleCount; j++)
				{
					this.rules[j].Write(writer);
				}
			}
		}

		internal void ResetRules()
		{
			for (int i = 0; i < this.ruleCount; i++)
			{
				this.rules[i].Refresh();
			}
		}

		internal partial class TableItem
		{
			/// <summary>
			/// Starts with no flags, empty texts, empty formula holders and an empty range set. The
			/// set is bounded by column 16383 and row 1048575, and the same bounds are used
			/// everywhere else in this class.
			/// </summary>
			internal TableItem(Worksheet2 owner)
			{
				this.Owner = owner;
				this.Ranges = new RangeSet(16383, 1048575);
				this.ErrorMessage = (this.ErrorTitle = (this.Prompt = (this.PromptTitle = "")));
				this.Formula1 = new Calc.FormulaHolder();
				this.Formula2 = new Calc.FormulaHolder();
			}

			internal TableItem(Worksheet2 owner, ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, Calc.EvalResult formula1, Calc.EvalResult formula2) : this(owner)
			{
				// The initial value sets bits 256, 262144 and 524288, which the accessors below
				// read as AllowBlank, ShowInputMessage and ShowErrorMessage. The type, alert style
				// and operator fields are then filled by their setters.
				this.Flags = 786688U;
				this.SetType(type);
				this.SetAlertStyle(alertStyle);
				this.SetOperator(validationOperator);
				EvalContext context = owner.GetEvalContext();
				this.Formula1.SetFormula(context, formula1);
				this.Formula2.SetFormula(context, formula2);
				this.UpdateListFlag();
			}

			internal ValidationAlertStyle AlertStyle()
			{
				// The alert style occupies bits 4 to 6 of Flags.
				return (ValidationAlertStyle)(this.Flags >> 4 & 7U);
			}

			internal void SetAlertStyle(ValidationAlertStyle style)
			{
				// The mask clears bits 4 to 6 before the new style is ORed in; the style value
				// itself is not masked.
				this.Flags = ((this.Flags & 4294967183U) | (uint)((uint)style << 4));
			}

			/// <summary>
			/// Bit 512 is stored inverted: when it is set, the drop-down is hidden.
			/// </summary>
			internal bool ShowDropDown()
			{
				return (this.Flags & 512U) == 0U;
			}

			internal void SetShowDropDown(bool show)
			{
				if (!show)
				{
					this.Flags |= 512U;
				}
				else
				{
					this.Flags &= 4294966783U;
				}
				// The owner is refreshed because drop-down visibility matters to List rules.
				this.RefreshOwner();
			}

			internal string ErrorText()
			{
				return this.ErrorMessage;
			}

			internal void SetErrorText(string text)
			{
				// Each text setter stores the value through ChangeTracker.Normalize, while the
				// getters return the stored string as is.
				this.ErrorMessage = ChangeTracker.Normalize(text);
			}

			internal string ErrorTitle2()
			{
				return this.ErrorTitle;
			}

			internal void SetErrorTitle(string title)
			{
				this.ErrorTitle = ChangeTracker.Normalize(title);
			}

			internal string Formula1Text(int row, int column)
			{
				// Produces display text: not the file form, in the owner's reference style,
				// relative to the given cell.
				return this.FormatFormula(this.Owner.GetCodeMap(), this.Formula1.GetFormula(), row, column, false);
			}

			internal string Formula2Text(int row, int column)
			{
				return this.FormatFormula(this.Owner.GetCodeMap(), this.Formula2.GetFormula(), row, column, false);
			}

			internal bool AllowBlank()
			{
				return (this.Flags & 256U) != 0U;
			}

			internal void SetAllowBlank(bool allow)
			{
				if (allow)
				{
					this.Flags |= 256U;
					return;
				}
				this.Flags &= 4294967039U;
			}

			internal string PromptText()
			{
				return this.Prompt;
			}

			internal void SetPromptText(string text)
			{
				this.Prompt = ChangeTracker.Normalize(text);
			}

			internal string PromptTitle2()
			{
				return this.PromptTitle;
			}

			internal void SetPromptTitle(string title)
			{
				this.PromptTitle = ChangeTracker.Normalize(title);
			}

			internal ValidationOperator Operator()
			{
				// The operator occupies bits 20 to 23 of Flags; the setter's mask clears just
				// those four bits.
				return (ValidationOperator)(this.Flags >> 20 & 15U);
			}

			internal void SetOperator(ValidationOperator validationOperator)
			{
				this.Flags = ((this.Flags & 4279238655U) | (uint)((uint)validationOperator << 20));
			}

			internal RangeSet Ranges2()
			{
				return this.Ranges;
			}

			internal bool ShowErrorMessage()
			{
				return (this.Flags & 524288U) != 0U;
			}

			internal void SetShowErrorMessage(bool show)
			{
				if (show)
				{
					this.Flags |= 524288U;
					return;
				}
				this.Flags &= 4294443007U;
			}

			internal bool ShowInputMessage()
			{
				return (this.Flags & 262144U) != 0U;
			}

			internal void SetShowInputMessage(bool show)
			{
				if (show)
				{
					this.Flags |= 262144U;
					return;
				}
				this.Flags &= 4294705151U;
			}

			internal bool IgnoreBlank()
			{
				// For List rules, UpdateListFlag reuses this bit to record whether Formula1 is a
				// constant list.
				return (this.Flags & 128U) != 0U;
			}

			internal void SetIgnoreBlank(bool value)
			{
				if (value)
				{
					this.Flags |= 128U;
					return;
				}
				this.Flags &= 4294967167U;
			}

			internal ValidationType Type()
			{
				// The type occupies the low four bits of Flags.
				return (ValidationType)(this.Flags & 15U);
			}

			/// <summary>
			/// The owner is refreshed both before and after the change, so the list cache is
			/// dropped when a rule switches either to or from List.
			/// </summary>
			internal void SetType(ValidationType type)
			{
				this.RefreshOwner();
				this.SetTypeBits(type);
				this.RefreshOwner();
			}

			/// <summary>
			/// Changes only the bits, with no refresh; SetType wraps this with the refreshes.
			/// </summary>
			internal void SetTypeBits(ValidationType type)
			{
				this.Flags = ((this.Flags & 4294967280U) | (uint)type);
			}

			internal bool HasRanges()
			{
				return !this.Ranges.IsEmpty();
			}

			/// <summary>
			/// Setting CachedVersion to 0 resets the cached list state kept in the fields at the
			/// end of this class.
			/// </summary>
			internal void ResetIndex()
			{
				this.CachedVersion = 0;
			}

			internal void AddArea(int firstRow, int firstColumn, int lastRow, int lastColumn)
			{
				// RangeSet takes columns before rows, so the arguments are swapped here.
				// ContainsCell and RemoveArea do the same.
				this.Ranges.Add(firstColumn, firstRow, lastColumn, lastRow);
				this.RefreshOwner();
			}

			internal void AddRanges(CellRange range)
			{
				this.Ranges.Add(range);
				this.RefreshOwner();
			}

			internal void MergeRanges(TableItem other)
			{
				this.Ranges.AddAll(other.Ranges);
				this.RefreshOwner();
			}

			internal void UpdateListFlag()
			{
				// Sets IgnoreBlank only for a List rule whose Formula1 is a ConstantNode, and
				// clears it in every other case. Both constructors with settings, UpdateSettings
				// and ReadXml call this after the formulas are set.
				this.SetIgnoreBlank(this.Type() == ValidationType.List && this.Formula1.GetFormula() is Calc.ConstantNode);
			}

			/// <summary>
			/// Only List rules affect the owner's list cache, so refreshes from other types do
			/// nothing.
			/// </summary>
			internal void RefreshOwner()
			{
				if (this.Type() == ValidationType.List)
				{
					this.Owner.InvalidateListCache();
				}
			}

			internal void RemoveArea(int firstRow, int firstColumn, int lastRow, int lastColumn)
			{
				this.Ranges.Remove(firstColumn, firstRow, lastColumn, lastRow);
				this.RefreshOwner();
			}

			internal void AddRangeSet(RangeSet ranges)
			{
				this.Ranges.Combine(ranges);
				this.RefreshOwner();
			}

			internal bool ContainsRanges(CellRange range)
			{
				return this.Ranges.Contains(range);
			}

			internal bool ContainsArea(AreaRef area)
			{
				return this.Ranges.Contains(area);
			}

			internal bool ContainsCell(int row, int column)
			{
				return this.Ranges.Contains(column, row);
			}

			/// <summary>
			/// Copies flags, texts and formulas from source; ranges are copied only when copyRanges
			/// is true. With a copy context, each non-null formula goes through CopyFormula with
			/// zero offsets and the tracker is marked changed. Without one, the source's formula is
			/// set directly. A null source formula leaves this rule's holder untouched.
			/// </summary>
			internal void CopyFrom(Calc.CalcContext copyContext, TableItem source, bool copyRanges)
			{
				this.Flags = source.Flags;
				this.PromptTitle = source.PromptTitle;
				this.ErrorTitle = source.ErrorTitle;
				this.Prompt = source.Prompt;
				this.ErrorMessage = source.ErrorMessage;
				EvalContext context = this.Owner.GetEvalContext();
				Calc.EvalResult formula = source.Formula1.GetFormula();
				if (formula != null)
				{
					if (copyContext != null)
					{
						this.Formula1.SetFormula(context, copyContext.CopyFormula(formula, 0, 0, 0, 0, ParseFlags.Validation, this.Owner, false));
						copyContext.GetTracker().MarkChanged();
					}
					else
					{
						this.Formula1.SetFormula(context, formula);
					}
				}
				formula = source.Formula2.GetFormula();
				if (formula != null)
				{
					if (copyContext != null)
					{
						this.Formula2.SetFormula(context, copyContext.CopyFormula(formula, 0, 0, 0, 0, ParseFlags.Validation, this.Owner, false));
						copyContext.GetTracker().MarkChanged();
					}
					else
					{
						this.Formula2.SetFormula(context, formula);
					}
				}
				if (copyRanges)
				{
					this.Ranges.CopyFrom(source.Ranges);
				}
				this.RefreshOwner();
			}

			/// <summary>
			/// The clone gets this rule's flags, texts and formulas but starts with an empty range
			/// set. Callers add the ranges they need, as RecordUndo and CollectMatching do.
			/// </summary>
			internal TableItem Clone2()
			{
				TableItem clone = new TableItem(this.Owner);
				clone.Flags = this.Flags;
				clone.PromptTitle = this.PromptTitle;
				clone.ErrorTitle = this.ErrorTitle;
				clone.Prompt = this.Prompt;
				clone.ErrorMessage = this.ErrorMessage;
				EvalContext context = this.Owner.GetEvalContext();
				clone.Formula1.SetFormula(context, this.Formula1.GetFormula());
				clone.Formula2.SetFormula(context, this.Formula2.GetFormula());
				clone.RefreshOwner();
				return clone;
			}

			internal void AssignShifted(TableItem source, int firstRow, int firstColumn, int lastRow, int lastColumn, int destFirstRow, int destFirstColumn, int destLastRow, int destLastColumn)
			{
				// Takes the part of source's ranges inside the first rectangle and places it
				// shifted into the destination rectangle, within the sheet bounds.
				this.Ranges.CopyShifted(source.Ranges, firstColumn, firstRow, lastColumn, lastRow, destFirstColumn, destFirstRow, destLastColumn, destLastRow, 16383, 1048575);
				this.RefreshOwner();
			}

			internal void OffsetRanges(int startRow, int startColumn, int endRow, int endColumn, int rowShift, int columnShift)
			{
				// Offset returns a new set, which replaces the field; ReplaceRanges below works
				// the same way.
				this.Ranges = this.Ranges.Offset(startRow, startColumn, endRow, endColumn, rowShift, columnShift);
				this.RefreshOwner();
			}

			internal bool HasSameSettings(TableItem other)
			{
				// Compares flags, both formulas (with ==) and all four texts. Ranges are not
				// compared.
				return this.Flags == other.Flags && this.Formula1.GetFormula() == other.Formula1.GetFormula() && this.Formula2.GetFormula() == other.Formula2.GetFormula() && this.Prompt.Equals(other.Prompt) && this.PromptTitle.Equals(other.PromptTitle) && this.ErrorMessage.Equals(other.ErrorMessage) && this.ErrorTitle.Equals(other.ErrorTitle);
			}

			internal bool MatchesSettings(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, Calc.EvalResult formula1, Calc.EvalResult formula2)
			{
				// Checks only type, alert style, operator and the two formulas; flags such as
				// AllowBlank and the texts are ignored.
				return this.Type() == type && this.AlertStyle() == alertStyle && this.Operator() == validationOperator && this.Formula1.GetFormula() == formula1 && this.Formula2.GetFormula() == formula2;
			}

			/// <summary>
			/// Translates this rule's formulas through the visitor. When neither formula is
			/// relative, one translation covers every cell, and the rule is updated in place if
			/// anything changed. Otherwise the ranges are walked per column in blocks of
			/// visitor.BlockSize rows. Each block whose translated formulas differ is removed from
			/// this rule and added to the set as a clone carrying the new formulas. On return, the
			/// processed ranges are combined into scope.
			/// </summary>
			internal void UpdateFormulas(Calc.IShapeVisitor visitor, ref RangeSet scope)
			{
				Calc.EvalResult formula1 = this.Formula1.GetFormula();
				Calc.EvalResult formula2 = this.Formula2.GetFormula();
				EvalContext context = this.Owner.GetEvalContext();
				if ((formula1 == null || !formula1.IsRelative()) && (formula2 == null || !formula2.IsRelative()))
				{
					Calc.EvalResult resolved1 = this.ResolveFormula(formula1, visitor);
					Calc.EvalResult resolved2 = this.ResolveFormula(formula2, visitor);
					if (formula1 != resolved1 || formula2 != resolved2)
					{
						// Undo is recorded before the formulas are replaced, so the saved copy
						// holds the old formulas.
						this.RecordUndo();
						this.Formula1.SetFormula(context, resolved1);
						this.Formula2.SetFormula(context, resolved2);
					}
					return;
				}
				RangeSet pending = new RangeSet(16383, 1048575);
				// The rule's ranges are copied so that RemoveArea below, which edits this.Ranges,
				// does not change the set being enumerated.
				pending.CopyFrom(this.Ranges);
				bool recorded = false;
				if (scope == null)
				{
					// A null scope is replaced by the full sheet and pending is left whole. A
					// non-null scope limits pending to the ranges it covers.
					scope = new RangeSet(16383, 1048575);
					scope.Add(0, 0, 16383, 1048575);
				}
				else
				{
					pending.Intersect(scope);
				}
				RangeSet.RangeSetEnumerator enumerator = new RangeSet.RangeSetEnumerator(pending);
				DataValidationSet validations = this.Owner.hyperlinks;
				while (enumerator.MoveNext())
				{
					AreaRef area;
					enumerator.GetCurrent(out area);
					for (int column = area.FirstColumn(); column <= area.LastColumn(); column++)
					{
						int row = area.FirstRow();
						while (row <= area.LastRow())
						{
							Calc.EvalResult newFormula1 = this.ResolveFormulaRange(formula1, row, column, area.LastRow() - row + 1, visitor);
							Calc.EvalResult newFormula2 = this.ResolveFormulaRange(formula2, row, column, visitor.BlockSize, visitor);
							if (newFormula1 != formula1 || newFormula2 != formula2)
							{
								if (!recorded)
								{
									// Undo is recorded only once per call, before the first split,
									// however many blocks change.
									this.RecordUndo();
									recorded = true;
								}
								TableItem split = this.Clone2();
								split.Formula1.SetFormula(context, newFormula1);
								split.Formula2.SetFormula(context, newFormula2);
								// The block removed is BlockSize rows of this single column,
								// starting at row. For example, row 10 with a BlockSize of 5
								// removes rows 10 to 14.
								this.RemoveArea(row, column, row + visitor.BlockSize - 1, column);
								validations.AddRule(split, row, column, visitor.BlockSize);
							}
							row += visitor.BlockSize;
						}
					}
				}
				scope.Combine(pending);
			}

			/// <summary>
			/// Does nothing outside an edit scope. Because Clone2 leaves out ranges, MergeRanges
			/// adds this rule's current ranges to the undo copy.
			/// </summary>
			internal void RecordUndo()
			{
				CellRange.RangeEditScope editScope = this.Owner.cellContext.GetEditScope();
				if (editScope != null)
				{
					TableItem undo = this.Clone2();
					undo.MergeRanges(this);
					editScope.TrackObject(undo);
				}
			}

			/// <summary>
			/// Translates at cell 0,0 for a count of 1, which suits formulas that are not relative.
			/// </summary>
			internal Calc.EvalResult ResolveFormula(Calc.EvalResult formula, Calc.IShapeVisitor visitor)
			{
				if (formula != null)
				{
					formula = visitor.TranslateFormula(this.Owner, 0, 0, 1, false, ParseFlags.Validation, formula);
				}
				return formula;
			}

			/// <summary>
			/// Translates for count rows starting at row, column, as needed by relative formulas in
			/// UpdateFormulas.
			/// </summary>
			internal Calc.EvalResult ResolveFormulaRange(Calc.EvalResult formula, int row, int column, int count, Calc.IShapeVisitor visitor)
			{
				if (formula != null)
				{
					formula = visitor.TranslateFormula(this.Owner, row, column, count, true, ParseFlags.Validation, formula);
				}
				return formula;
			}

			/// <summary>
			/// Builds formula text in the owner's shared text buffer, which is cleared first, and
			/// returns a string copied from it. Text constants and numbers are written directly.
			/// Other formulas go to the evaluator, in A1 style for files and in the context's style
			/// for display, where an '=' is added in front. A null formula or empty output gives
			/// "".
			/// </summary>
			internal string FormatFormula(HeaderCodeMap codeMap, Calc.EvalResult formula, int row, int column, bool forFile)
			{
				CellContext context = this.Owner.cellContext;
				context.textBuffer.SetLength(0);
				if (formula != null)
				{
					ValidationType validationType = this.Type();
					switch (formula.GetNodeKind())
					{
					case Calc.FormulaEvaluator.NodeKind.Text:
					{
						// Quotes are added only for the file form of List and Custom rules.
						bool quoted = (validationType == ValidationType.List || validationType == ValidationType.Custom) && forFile;
						if (quoted)
						{
							context.textBuffer.Append('"');
						}
						SparseMap text = ((Calc.ConstantNode)(object)formula).GetText();
						context.textBuffer.AppendText(ref text);
						if (validationType == ValidationType.List)
						{
							// List items are stored with '\0' between them. Each '\0' becomes ','
							// in the file form or the code map's list separator for display, and
							// each '"' is doubled. The scan starts at the second character. For
							// example, a\0b becomes "a,b" in the file form.
							for (int i = 1; i < context.textBuffer.Length(); i++)
							{
								switch (context.textBuffer.CharAt(i))
								{
								case '\0':
									context.textBuffer.SetCharAt(i, forFile ? ',' : codeMap.ListSeparator());
									break;
								case '"':
									// i moves to the position after the quote and a second quote
									// is inserted there; the loop's i++ then steps past the
									// inserted quote, so it is not doubled again.
									i = i + 1;
									context.textBuffer.Insert(i, '"');
									break;
								}
							}
						}
						if (quoted)
						{
							context.textBuffer.Append('"');
						}
						// Setting formula to null stops the evaluator step below, because the text
						// is already complete.
						formula = null;
						break;
					}
					case Calc.FormulaEvaluator.NodeKind.Number:
					case Calc.FormulaEvaluator.NodeKind.Integer:
					{
						double value = formula.EvaluateNumber(ref context.evaluator.GetScratch().State);
						if (!forFile)
						{
							ValidationType numberType = this.Type();
							// For display, Date rules use built-in format 14 and Time rules
							// built-in format 19, and the result is returned directly without
							// using the buffer. Every other case appends the plain number.
							if (numberType == ValidationType.Date)
							{
								SparseMap dateText;
								this.Owner.FormatNumber(this.Owner.workbook.GetNumberFormats().GetBuiltIn(14), value, out dateText);
								return dateText.ToString();
							}
							if (numberType == ValidationType.Time)
							{
								SparseMap timeText;
								this.Owner.FormatNumber(this.Owner.workbook.GetNumberFormats().GetBuiltIn(19), value, out timeText);
								return timeText.ToString();
							}
						}
						context.textBuffer.AppendNumber(value, codeMap);
						formula = null;
						break;
					}
					default:
					{
						if (!forFile)
						{
							context.textBuffer.Append('=');
						}
						break;
					}
					}
					if (formula != null)
					{
						ReferenceStyle referenceStyle;
						if (forFile)
						{
							referenceStyle = ReferenceStyle.A1;
						}
						else
						{
							referenceStyle = context.GetReferenceStyle();
						}
						context.evaluator.FormatFormula(ref context.evaluator.GetScratch().State, this.Owner, row, column, formula, referenceStyle, ref context.textBuffer);
					}
					if (context.textBuffer.Length() != 0)
					{
						return context.textBuffer.ToString();
					}
				}
				return "";
			}

			/// <summary>
			/// Replace returns a new set that takes the field's place, and the owner is refreshed.
			/// </summary>
			internal void ReplaceRanges(int startRow, int startColumn, int endRow, int endColumn, int rowShift, int columnShift)
			{
				this.Ranges = this.Ranges.Replace(startRow, startColumn, endRow, endColumn, rowShift, columnShift);
				this.RefreshOwner();
			}

			/// <summary>
			/// Returns false if any of this rule's areas that intersects area fails
			/// CanApplyValidation for this rule; otherwise it returns true.
			/// </summary>
			internal bool CanOverlap(AreaRef area)
			{
				RangeSet.RangeSetEnumerator enumerator = new RangeSet.RangeSetEnumerator(this.Ranges);
				while (enumerator.MoveNext())
				{
					AreaRef current;
					enumerator.GetCurrent(out current);
					if (current.Intersects(area) && !this.Owner.CanApplyValidation(current, this))
					{
						return false;
					}
				}
				return true;
			}

			internal bool ContainsRect(int firstRow, int firstColumn, int lastRow, int lastColumn)
			{
				// Despite the name, this returns true when the rectangle merely intersects the
				// ranges, with columns passed first.
				return this.Ranges.Intersects(firstColumn, firstRow, lastColumn, lastRow);
			}

			internal bool IntersectsRanges(CellRange range)
			{
				return this.Ranges.Overlaps(range);
			}

			internal bool IntersectsArea(AreaRef area)
			{
				return this.Ranges.Intersects(area);
			}

			internal bool ContainsAllRanges(CellRange range)
			{
				return this.Ranges.Intersects(range);
			}

			/// <summary>
			/// Same sequence as the full constructor, with an extra refresh before and after so the
			/// cache is dropped for both the old and the new settings.
			/// </summary>
			internal void UpdateSettings(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, Calc.EvalResult formula1, Calc.EvalResult formula2)
			{
				this.RefreshOwner();
				this.SetType(type);
				this.SetAlertStyle(alertStyle);
				this.SetOperator(validationOperator);
				EvalContext context = this.Owner.GetEvalContext();
				this.Formula1.SetFormula(context, formula1);
				this.Formula2.SetFormula(context, formula2);
				this.UpdateListFlag();
				this.RefreshOwner();
			}

			/// <summary>
			/// Reads flags and four strings, then peeks ahead to find the formula lengths and the
			/// first range's first row and column before parsing. Setting that cell as the reader's
			/// base cell first means the formulas are parsed relative to the top-left of the first
			/// range.
			/// </summary>
			internal void ReadRecord(BiffWriter reader)
			{
				this.Flags = reader.ReadUInt32();
				this.ReadString(reader, ref this.PromptTitle);
				this.ReadString(reader, ref this.ErrorTitle);
				this.ReadString(reader, ref this.Prompt);
				this.ReadString(reader, ref this.ErrorMessage);
				// Each formula starts with a 2-byte length followed by 2 more bytes. The range
				// list begins with a 2-byte count, and each range then holds first row, last row,
				// first column and last column. The peek offsets step over these fields.
				int formula1Length = reader.PeekUInt16(0);
				int formula2Length = reader.PeekUInt16(2 + formula1Length + 2);
				int firstRow = reader.PeekUInt16(4 + formula1Length + 4 + formula2Length + 2);
				int firstColumn = reader.PeekUInt16(4 + formula1Length + 4 + formula2Length + 2 + 2 + 2);
				((BiffSink)reader).SetBaseCell(firstRow, firstColumn);
				// Skips the length and the following 2 bytes, which puts the reader at the formula
				// data.
				reader.Skip(4);
				EvalContext evaluator = reader.GetContext().evaluator;
				// A zero length leaves the holder as it was, so the rule keeps no formula.
				if (formula1Length != 0)
				{
					this.Formula1.SetFormula(evaluator, evaluator.ParseFormula(formula1Length, reader, (Calc.ParseOptions)null, false, false, ParseFlags.Validation, reader.GetSheetIndex(), false, true, false, false));
				}
				reader.Skip(4);
				if (formula2Length != 0)
				{
					this.Formula2.SetFormula(evaluator, evaluator.ParseFormula(formula2Length, reader, (Calc.ParseOptions)null, false, false, ParseFlags.Validation, reader.GetSheetIndex(), false, true, false, false));
				}
				int rangeCount = reader.ReadUInt16();
				for (int i = 0; i < rangeCount; i++)
				{
					int rowFirst = reader.ReadUInt16();
					int rowLast = reader.ReadUInt16();
					int columnFirst = reader.ReadUInt16();
					int columnLast = reader.ReadUInt16();
					// Ranges with first greater than last are dropped.
					if (columnFirst <= columnLast && rowFirst <= rowLast)
					{
						this.Ranges.Add(columnFirst, rowFirst, columnLast, rowLast);
					}
				}
				this.RefreshOwner();
				reader.EndRead();
			}

			/// <summary>
			/// Attributes and then child elements are read through one DataValidationReader state,
			/// which writes into this rule. The list flag is updated afterwards, once both formulas
			/// are known.
			/// </summary>
			internal void ReadXml(IXmlReader reader, bool hasRange)
			{
				DataValidationReader state = new DataValidationReader();
				state.Validation2 = this;
				state.Reader = reader;
				state.HasRange = hasRange;
				state.FirstRow = 0;
				state.FirstColumn = 0;
				state.Reader.ReadAttributes(new ReaderCallback(state.ReadAttribute));
				state.Formula2 = null;
				state.FormulaIndex = 0;
				state.Reader.ReadElements(new ReaderCallback(state.ReadElement));
				this.UpdateListFlag();
			}

			/// <summary>
			/// Attributes are written only when they differ from the defaults: type none, error
			/// style stop, operator between, false flags and empty texts. showDropDown is written
			/// as true when the inverted 512 bit is set.
			/// </summary>
			internal void WriteXml(XmlWriter writer)
			{
				writer.WriteStartElement("dataValidation");
				ValidationType validationType = this.Type();
				if (validationType != ValidationType.InputOnly)
				{
					writer.WriteAttribute("type", TableItem.FormatType(validationType));
				}
				ValidationAlertStyle validationAlertStyle = this.AlertStyle();
				if (validationAlertStyle != ValidationAlertStyle.Stop)
				{
					writer.WriteAttribute("errorStyle", TableItem.FormatAlertStyle(validationAlertStyle));
				}
				ValidationOperator validationOperator = this.Operator();
				if (validationOperator != ValidationOperator.Default)
				{
					writer.WriteAttribute("operator", TableItem.FormatOperator(validationOperator));
				}
				if (this.AllowBlank())
				{
					writer.WriteAttribute("allowBlank", true);
				}
				if (!this.ShowDropDown())
				{
					writer.WriteAttribute("showDropDown", true);
				}
				if (this.ShowInputMessage())
				{
					writer.WriteAttribute("showInputMessage", true);
				}
				if (this.ShowErrorMessage())
				{
					writer.WriteAttribute("showErrorMessage", true);
				}
				if (this.ErrorTitle.Length != 0)
				{
					writer.WriteEscapedAttribute("errorTitle", this.ErrorTitle);
				}
				if (this.ErrorMessage.Length != 0)
				{
					writer.WriteEscapedAttribute("error", this.ErrorMessage);
				}
				if (this.PromptTitle.Length != 0)
				{
					writer.WriteEscapedAttribute("promptTitle", this.PromptTitle);
				}
				if (this.Prompt.Length != 0)
				{
					writer.WriteEscapedAttribute("prompt", this.Prompt);
				}
				writer.GetWriter().WriteStartAttribute("sqref");
				int row;
				int column;
				// WriteSqref also gives back a row and column; both formulas are formatted
				// relative to that cell.
				this.Ranges.WriteSqref(writer, out row, out column);
				writer.GetWriter().WriteEndAttribute();
				this.WriteFormula(writer, "formula1", this.Formula1, row, column);
				this.WriteFormula(writer, "formula2", this.Formula2, row, column);
				writer.WriteEndElement();
			}

			private void WriteFormula(XmlWriter writer, string elementName, Calc.FormulaHolder holder, int row, int column)
			{
				Calc.EvalResult formula = holder.GetFormula();
				if (formula != null)
				{
					writer.WriteStartElement(elementName);
					// Formats with forFile true, so the file text is in A1 style, has no '=' and
					// uses ',' between list items.
					writer.GetWriter().WriteString(this.FormatFormula(writer.GetCodeMap(), formula, row, column, true));
					writer.WriteEndElement();
				}
			}

			/// <summary>
			/// Maps the XML value to a style. A null or unrecognised value is reported as invalid,
			/// and Information is returned.
			/// </summary>
			internal static ValidationAlertStyle ParseAlertStyle(IXmlReader reader, string value)
			{
				if (value != null)
				{
					if (!(value == "information"))
					{
						if (!(value == "stop"))
						{
							if (value == "warning")
							{
								return ValidationAlertStyle.Warning;
							}
						}
						else
						{
							return ValidationAlertStyle.Stop;
						}
					}
					else
					{
						return ValidationAlertStyle.Information;
					}
				}
				reader.ReportInvalid();
				return ValidationAlertStyle.Information;
			}

			/// <summary>
			/// Any style other than Stop or Information is written as "warning".
			/// </summary>
			internal static string FormatAlertStyle(ValidationAlertStyle style)
			{
				if (style == ValidationAlertStyle.Stop)
				{
					return "stop";
				}
				if (style == ValidationAlertStyle.Information)
				{
					return "information";
				}
				return "warning";
			}

			/// <summary>
			/// "between" maps to ValidationOperator.Default. A null or unknown value is reported as
			/// invalid and falls back to Default.
			/// </summary>
			internal static ValidationOperator ParseOperator(IXmlReader reader, string value)
			{
				if (value != null)
				{
					if (!(value == "between"))
					{
						if (!(value == "equal"))
						{
							if (!(value == "greaterThan"))
							{
								if (!(value == "greaterThanOrEqual"))
								{
									if (!(value == "lessThan"))
									{
										if (!(value == "lessThanOrEqual"))
										{
											if (!(value == "notBetween"))
											{
												if (value == "notEqual")
												{
													return ValidationOperator.NotEqual;
												}
											}
											else
											{
												return ValidationOperator.NotBetween;
											}
										}
										else
										{
											return ValidationOperator.LessEqual;
										}
									}
									else
									{
										return ValidationOperator.Less;
									}
								}
								else
								{
									return ValidationOperator.GreaterEqual;
								}
							}
							else
							{
								return ValidationOperator.Greater;
							}
						}
						else
						{
							return ValidationOperator.Equal;
						}
					}
					else
					{
						return ValidationOperator.Default;
					}
				}
				reader.ReportInvalid();
				return ValidationOperator.Default;
			}

			/// <summary>
			/// Operators without a case of their own, NotEqual included, are written as "notEqual".
			/// </summary>
			internal static string FormatOperator(ValidationOperator validationOperator)
			{
				switch (validationOperator)
				{
				case ValidationOperator.Default:
					return "between";
				case ValidationOperator.Equal:
					return "equal";
				case ValidationOperator.Greater:
					return "greaterThan";
				case ValidationOperator.GreaterEqual:
					return "greaterThanOrEqual";
				case ValidationOperator.Less:
					return "lessThan";
				case ValidationOperator.LessEqual:
					return "lessThanOrEqual";
				case ValidationOperator.NotBetween:
					return "notBetween";
				default:
					return "notEqual";
				}
			}

			/// <summary>
			/// "none" maps to InputOnly. A null or unknown value is reported as invalid and treated
			/// as Custom.
			/// </summary>
			internal static ValidationType ParseType(IXmlReader reader, string value)
			{
				if (value != null)
				{
					if (!(value == "custom"))
					{
						if (!(value == "date"))
						{
							if (!(value == "decimal"))
							{
								if (!(value == "list"))
								{
									if (!(value == "none"))
									{
										if (!(value == "textLength"))
										{
											if (!(value == "time"))
											{
												if (value == "whole")
												{
													return ValidationType.WholeNumber;
												}
											}
											else
											{
												return ValidationType.Time;
											}
										}
										else
										{
											return ValidationType.TextLength;
										}
									}
									else
									{
										return ValidationType.InputOnly;
									}
								}
								else
								{
									return ValidationType.List;
								}
							}
							else
							{
								return ValidationType.Decimal;
							}
						}
						else
						{
							return ValidationType.Date;
						}
					}
					else
					{
						return ValidationType.Custom;
					}
				}
				reader.ReportInvalid();
				return ValidationType.Custom;
			}

			/// <summary>
			/// Types without a case of their own, WholeNumber included, are written as "whole".
			/// </summary>
			internal static string FormatType(ValidationType type)
			{
				switch (type)
				{
				case ValidationType.Custom:
					return "custom";
				case ValidationType.Date:
					return "date";
				case ValidationType.Decimal:
					return "decimal";
				case ValidationType.List:
					return "list";
				case ValidationType.InputOnly:
					return "none";
				case ValidationType.TextLength:
					return "textLength";
				case ValidationType.Time:
					return "time";
				default:
					return "whole";
				}
			}

			/// <summary>
			/// Reads through the reader's shared string buffer. An empty string or a single '\0'
			/// character is stored as "".
			/// </summary>
			internal void ReadString(BiffWriter reader, ref string text)
			{
				text = "";
				reader.ReadString(ref reader.stringBuffer);
				if (reader.stringBuffer.Length() == 0 || (reader.stringBuffer.Length() == 1 && reader.stringBuffer.CharAt(0) == '\0'))
				{
					text = "";
					return;
				}
				text = reader.stringBuffer.ToString();
			}

			/// <summary>
			/// When this rule overlaps range, adds a clone whose ranges are the intersection of
			/// range with this rule's ranges. The list is created only when the first match is
			/// found.
			/// </summary>
			internal void CollectMatching(CellRange range, ref List<TableItem> matches)
			{
				if (this.IntersectsRanges(range))
				{
					TableItem match = this.Clone2();
					match.Ranges.Add(range);
					match.Ranges.Intersect(this.Ranges);
					if (matches == null)
					{
						matches = new List<TableItem>();
					}
					matches.Add(match);
				}
			}

			internal int CachedRow;

			internal int CachedColumn;

			/// <summary>
			/// ResetIndex sets this field to 0.
			/// </summary>
			internal int CachedVersion;

			internal bool ContainsBlankValue;

			internal string[] ListValues;

			/// <summary>
			/// Passed to the drop-down shape by UpdateDropDown as the cells behind its list.
			/// </summary>
			internal Calc.IResultSink[] ListCells;

			/// <summary>
			/// Bit layout: type in bits 0 to 3 and alert style in bits 4 to 6. Bit 128 is
			/// IgnoreBlank and the list flag, bit 256 is AllowBlank and bit 512 hides the
			/// drop-down. Bit 262144 shows the input message, bit 524288 shows the error message,
			/// and the operator sits in bits 20 to 23.
			/// </summary>
			private uint Flags;

			private string PromptTitle;

			private string ErrorTitle;

			private string Prompt;

			private string ErrorMessage;

			private Calc.FormulaHolder Formula1;

			private Calc.FormulaHolder Formula2;

			/// <summary>
			/// Replaced, not changed in place, by OffsetRanges and ReplaceRanges.
			/// </summary>
			private RangeSet Ranges;

			private Worksheet2 Owner;

			private Calc.IResultSink ValidationValue;
		}
	}
}
