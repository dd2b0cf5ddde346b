/*
 * Maintains a worksheet's list of conditional-formatting groups (`entries`, each a `PivotItem`
 * covering an area) and the rules those groups hold. Queries such as `MatchRules`, `EvaluateRules`
 * and `FindMatch` first call `Recalculate`, which merges fully resolved groups whose areas overlap
 * no other group once enough changes have been counted. Rules gathered for a range are sorted
 * through this class's own comparer, so lower `Priority` values come first. `BuildFormulas` and
 * `CreateFormula` turn operator, text, time-period or formula input into frozen parsed formulas
 * anchored at the range's top-left cell. BIFF and XML loading append a new group before reading
 * into it; XML writing and BIFF saving walk `entries` in list order.
 */
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using System;
using System.Collections.Generic;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
	internal partial class RuleComparer : IComparer<RuleComparer.ConditionRuleContainer>
	{
		/// <summary>
		/// Returns null when `flags` shares no bit with the enabled flags, when the block isn't
		/// tracked, or when no entry adds a rule. `matchedFlags` is built up by the entries as they
		/// contribute rules.
		/// </summary>
		internal ItemList<ConditionRuleContainer> MatchRules(int firstRow, int firstColumn, int lastRow, int lastColumn, CellFlags flags, out CellFlags matchedFlags)
		{
			// Merges pending group changes first, so the entries scanned below are in their
			// consolidated form.
			Recalculate(1);
			ItemList<ConditionRuleContainer> list = null;
			matchedFlags = CellFlags.None;
			if (HasFlag(flags) && ChangeTracker.IsTracked(firstRow, firstColumn, lastRow, lastColumn))
			{
				for (int i = 0; i < count; i++)
				{
					entries[i].CollectMatchingRules(firstRow, firstColumn, lastRow, lastColumn, ref list, flags, ref matchedFlags);
				}
				if (list != null)
				{
					// Orders the collected rules by ascending `Priority` through the `Compare`
					// method below.
					list.Sort(this);
				}
			}
			return list;
		}

		/// <summary>
		/// `isSingle` stays true only when no entry contains `range`, or when exactly one does and
		/// that entry also passes `OverlapsRange`. `match` is the first containing entry that also
		/// covers `range`. Every entry is offered `range` through `CollectRulesForRange`,
		/// containing or not, and `lastMatchIndex` is threaded through those calls. `rules` must
		/// not be null because it is sorted at the end.
		/// </summary>
		internal void EvaluateRules(CellRange range, ItemList<ConditionRuleContainer> rules, out ConditionRuleContainer.PivotItem match, out bool isSingle, int level)
		{
			Recalculate(level);
			// Reset here so that `LastMatchIndex` reports only this evaluation.
			lastMatchIndex = 0;
			match = null;
			isSingle = true;
			bool found = false;
			for (int i = 0; i < count; i++)
			{
				ConditionRuleContainer.PivotItem item = entries[i];
				bool contains = item.ContainsRange(range);
				if (contains)
				{
					if (found)
					{
						isSingle = false;
					}
					else
					{
						found = true;
						if (!item.OverlapsRange(range))
						{
							isSingle = false;
						}
					}
					if (match == null)
					{
						if (item.CoversRange(range))
						{
							match = item;
						}
					}
				}
				item.CollectRulesForRange(range, rules, contains, ref lastMatchIndex);
			}
			rules.Sort(this);
		}

		/// <summary>
		/// Finds the first entry, in list order, that covers the whole range, or returns null.
		/// </summary>
		internal ConditionRuleContainer.PivotItem FindMatch(CellRange range)
		{
			Recalculate(1);
			for (int i = 0; i < count; i++)
			{
				ConditionRuleContainer.PivotItem item = entries[i];
				if (item.CoversRange(range))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Does nothing when `changeCount` is below `level` or not positive; for example, a
		/// `changeCount` of 1 with `level` 2 skips the merge. With fewer than two entries, only the
		/// counter is cleared.
		/// </summary>
		internal void Recalculate(int level)
		{
			if (changeCount < level || changeCount <= 0)
			{
				return;
			}
			if (count > 1)
			{
				// The scratch sets belong to the cell context and may hold earlier contents, so
				// both are cleared before use.
				RangeSet seen = owner.cellContext.ScratchRangeSetA();
				RangeSet shared = owner.cellContext.ScratchRangeSetB();
				seen.Clear();
				shared.Clear();
				// `shared` collects every area that intersects an earlier entry's area. It thus
				// marks groups that overlap some other group and must not be merged.
				for (int i = 0; i < count; i++)
				{
					RangeSet area = entries[i].Area();
					if (seen.Intersects(area))
					{
						shared.Add(area);
					}
					seen.Add(area);
				}
				WorksheetCollection<ConditionRuleContainer.PivotItem>.DictionaryEx lookup = new WorksheetCollection<ConditionRuleContainer.PivotItem>.DictionaryEx(count);
				// Walks backward so that removing the current entry doesn't shift any index still
				// to be visited. The highest-index group that reaches `lookup` survives, and
				// later-visited equivalents are unioned into it and removed.
				for (int index = count; index-- > 0; )
				{
					ConditionRuleContainer.PivotItem item = entries[index];
					if (item.AreAllRulesResolved() && !shared.Intersects(item.Area()))
					{
						ConditionRuleContainer.PivotItem existing = lookup.AddIfNeeded(item);
						if (existing != item)
						{
							existing.UnionWith(item);
							Remove(item);
						}
					}
				}
			}
			// Cleared even when no merge ran, so later queries skip the work until new changes are
			// counted.
			changeCount = 0;
		}

		/// <summary>
		/// Passes the same offset to every group's `ShiftPriorities`.
		/// </summary>
		internal void ResetRanks(int offset)
		{
			for (int i = 0; i < count; i++)
			{
				entries[i].ShiftPriorities(offset);
			}
		}

		/// <summary>
		/// Shifts each group's area for an inserted or deleted block. Groups left with no cells are
		/// dropped.
		/// </summary>
		internal void UpdateRanges(int firstRow, int firstColumn, int lastRow, int lastColumn, int rowOffset, int columnOffset)
		{
			for (int i = 0; i < count; i++)
			{
				ConditionRuleContainer.PivotItem item = entries[i];
				item.ShiftArea(firstRow, firstColumn, lastRow, lastColumn, rowOffset, columnOffset);
				if (!item.HasCells())
				{
					RemoveAt(i);
					// Steps back so that the entry moved into slot `i` by the removal is not
					// skipped.
					i--;
				}
			}
		}

		/// <summary>
		/// Same test as the `isSingle` result of `EvaluateRules`, but it does not recalculate and
		/// it stops at the first failure. It returns true when no entry contains `range`.
		/// </summary>
		internal bool IsSingleMatch(CellRange range)
		{
			bool result = true;
			bool found = false;
			for (int i = 0; i < count; i++)
			{
				ConditionRuleContainer.PivotItem item = entries[i];
				if (item.ContainsRange(range))
				{
					if (found)
					{
						result = false;
						break;
					}
					found = true;
					if (!item.OverlapsRange(range))
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Merges `item` into a group with equal rules, or appends it. It then passes that group a
		/// single-column block starting at (`row`, `column`); for example, `row` 5 with `rowCount`
		/// 3 gives rows 5 to 7.
		/// </summary>
		internal ConditionRuleContainer.PivotItem SplitRange(ConditionRuleContainer.PivotItem item, int row, int column, int rowCount)
		{
			ConditionRuleContainer.PivotItem merged = MergeRange(item);
			merged.OffsetArea(row, column, row + rowCount - 1, column);
			return merged;
		}

		/// <summary>
		/// Linear search for the first entry whose rules equal `item`'s. If one is found, `item`'s
		/// rule states are cleared and the existing entry is returned; otherwise `item` is appended
		/// and returned itself. Callers detect a merge by comparing the result with `item`.
		/// </summary>
		internal ConditionRuleContainer.PivotItem MergeRange(ConditionRuleContainer.PivotItem item)
		{
			int index = 0;
			while (true)
			{
				if (index == count)
				{
					Add(item);
					break;
				}
				ConditionRuleContainer.PivotItem existing = entries[index];
				if (existing.EqualsRules(item, false))
				{
					item.ClearRuleStates();
					item = existing;
					break;
				}
				index++;
			}
			return item;
		}

		/// <summary>
		/// Accepts only the types listed in the cases. `CellValue`, `Expression`, `TextString` and
		/// `TimePeriod` throw here and are checked by the validators below.
		/// </summary>
		internal void ValidateType(FormatConditionType type)
		{
			switch (type)
			{
			default:
				throw new ArgumentException("Invalid conditional format type.");
			case FormatConditionType.ColorScale:
			case FormatConditionType.Databar:
			case FormatConditionType.Top10:
			case FormatConditionType.IconSets:
			case FormatConditionType.UniqueValues:
			case FormatConditionType.BlanksCondition:
			case FormatConditionType.AboveAverageCondition:
			case FormatConditionType.NoBlanksCondition:
			case FormatConditionType.ErrorsCondition:
			case FormatConditionType.NoErrorsCondition:
				break;
			}
		}

		/// <summary>
		/// Only the type is checked; the operator and both formula texts are not examined.
		/// </summary>
		internal void ValidateCellValueType(FormatConditionType type, ref FormatConditionOperator op, string formula1, string formula2)
		{
			if (type != FormatConditionType.CellValue && type != FormatConditionType.Expression)
			{
				throw new ArgumentException("Invalid conditional format type.");
			}
		}

		internal void ValidateTextType(FormatConditionType type, ContainsOperator textOperator, string text)
		{
			if (type != FormatConditionType.TextString)
			{
				throw new ArgumentException("Invalid conditional format type.");
			}
			// Rejects the enum's default (zero) value.
			if (textOperator == default(ContainsOperator))
			{
				throw new ArgumentException("Invalid text operator.");
			}
		}

		internal void ValidateTimePeriodType(FormatConditionType type, TimePeriods period)
		{
			if (type != FormatConditionType.TimePeriod)
			{
				throw new ArgumentException("Invalid conditional format type.");
			}
			if (period == default(TimePeriods))
			{
				throw new ArgumentException("Invalid period operator.");
			}
		}

		/// <summary>
		/// Text, blank, error and time-period types get an A1 expression built against the range's
		/// top-left cell, parsed with `forceA1` set. Other types parse `formula1Text` instead.
		/// `formula2` is set only for `TextString` (from `text`) and for `CellValue` or
		/// `Expression` (from `formula2Text`), and stays null for every other type.
		/// </summary>
		internal void BuildFormulas(FormatConditionType type, FormatConditionOperator op, ContainsOperator textOperator, TimePeriods period, string formula1Text, string formula2Text, string text, CellRange range, out Calc.EvalResult formula1, out Calc.EvalResult formula2)
		{
			formula2 = null;
			int row = range.Row;
			int column = range.Column;
			HeaderCodeMap codes = owner.GetHeaderCodes();
			string expression = null;
			global::CellContext context = owner.cellContext;
			switch (type)
			{
			case FormatConditionType.TextString:
			{
				string address = context.GetAddress(row, column);
				// The search text is parsed as formula 2 and then formatted back into text, so it
				// can be embedded in the expression below.
				formula2 = CreateFormula(type, op, text, 2, row, column, false, false, codes);
				// `FormulaText` is a shared buffer; it is emptied so that a null `formula2` leaves
				// it at length 0.
				context.FormulaText.SetLength(0);
				if (formula2 != null)
				{
					context.Evaluator.FormatFormula(ref context.Evaluator.GetFormatState().Buffer, owner, row, column, formula2, context.GetReferenceStyle(), ref context.FormulaText);
				}
				// An empty search text becomes an empty string literal, so the built expression
				// still parses.
				string quoted = ((context.FormulaText.Length() == 0) ? "\"\"" : context.FormulaText.ToString());
				// With cell A1 and formatted text T, `BeginsWith` yields `=LEFT(A1,LEN(T))=T`. Any
				// operator not named in the cases falls to the contains test.
				switch (textOperator)
				{
				case ContainsOperator.BeginsWith:
					expression = "=LEFT(" + address + ",LEN(" + quoted + "))=" + quoted;
					break;
				case ContainsOperator.EndsWith:
					expression = "=RIGHT(" + address + ",LEN(" + quoted + "))=" + quoted;
					break;
				case ContainsOperator.DoesNotContain:
					expression = "=ISERROR(SEARCH(" + quoted + "," + address + "))";
					break;
				default:
					expression = "=NOT(ISERROR(SEARCH(" + quoted + "," + address + ")))";
					break;
				}
				break;
			}
			case FormatConditionType.ErrorsCondition:
				expression = "=ISERROR(" + context.GetAddress(row, column) + ")";
				break;
			case FormatConditionType.NoErrorsCondition:
				expression = "=NOT(ISERROR(" + context.GetAddress(row, column) + "))";
				break;
			case FormatConditionType.BlanksCondition:
				expression = "=LEN(TRIM(" + context.GetAddress(row, column) + "))=0";
				break;
			case FormatConditionType.NoBlanksCondition:
				expression = "=LEN(TRIM(" + context.GetAddress(row, column) + "))>0";
				break;
			case FormatConditionType.TimePeriod:
				// Each test reads the cell's whole-day part. `WEEKDAY` counts Sunday as 1, so when
				// today is a Wednesday (4), `ThisWeek` accepts dates up to 3 days back and up to 3
				// days ahead, Sunday through Saturday. Any period not listed falls to the
				// previous-day test.
				switch (period)
				{
				case TimePeriods.Last7Days:
					expression = "=AND(TODAY()-FLOOR(" + context.GetAddress(row, column) + ",1)<=6,FLOOR(" + context.GetAddress(row, column) + ",1)<=TODAY())";
					break;
				case TimePeriods.LastWeek:
					// With today a Wednesday (4), this accepts dates 4 to 10 days back, the
					// previous Saturday back to the previous Sunday.
					expression = "=AND(TODAY()-ROUNDDOWN(" + context.GetAddress(row, column) + ",0)>=(WEEKDAY(TODAY())),TODAY()-ROUNDDOWN(" + context.GetAddress(row, column) + ",0)<(WEEKDAY(TODAY())+7))";
					break;
				case TimePeriods.LastMonth:
					expression = "=AND(MONTH(" + context.GetAddress(row, column) + ")=MONTH(EDATE(TODAY(),0-1)),YEAR(" + context.GetAddress(row, column) + ")=YEAR(EDATE(TODAY(),0-1)))";
					break;
				case TimePeriods.ThisWeek:
					expression = "=AND(TODAY()-ROUNDDOWN(" + context.GetAddress(row, column) + ",0)<=WEEKDAY(TODAY())-1,ROUNDDOWN(" + context.GetAddress(row, column) + ",0)-TODAY()<=7-WEEKDAY(TODAY()))";
					break;
				case TimePeriods.NextWeek:
					expression = "=AND(ROUNDDOWN(" + context.GetAddress(row, column) + ",0)-TODAY()>(7-WEEKDAY(TODAY())),ROUNDDOWN(" + context.GetAddress(row, column) + ",0)-TODAY()<(15-WEEKDAY(TODAY())))";
					break;
				case TimePeriods.ThisMonth:
					expression = "=AND(MONTH(" + context.GetAddress(row, column) + ")=MONTH(TODAY()),YEAR(" + context.GetAddress(row, column) + ")=YEAR(TODAY()))";
					break;
				case TimePeriods.NextMonth:
					expression = "=AND(MONTH(" + context.GetAddress(row, column) + ")=MONTH(EDATE(TODAY(),0+1)),YEAR(" + context.GetAddress(row, column) + ")=YEAR(EDATE(TODAY(),0+1)))";
					break;
				case TimePeriods.Today:
					expression = "=FLOOR(" + context.GetAddress(row, column) + ",1)=TODAY()";
					break;
				case TimePeriods.Tomorrow:
					expression = "=FLOOR(" + context.GetAddress(row, column) + ",1)=TODAY()+1";
					break;
				default:
					expression = "=FLOOR(" + context.GetAddress(row, column) + ",1)=TODAY()-1";
					break;
				}
				break;
			case FormatConditionType.CellValue:
			case FormatConditionType.Expression:
				formula2 = CreateFormula(type, op, formula2Text, 2, row, column, false, false, codes);
				break;
			}
			// Built expressions are parsed with `forceA1`, because they were written in A1 style
			// regardless of the workbook's reference style.
			if (expression != null)
			{
				formula1 = CreateFormula(type, op, expression, 1, row, column, false, true, codes);
			}
			else
			{
				formula1 = CreateFormula(type, op, formula1Text, 1, row, column, false, false, codes);
			}
		}

		/// <summary>
		/// Returns null for null or empty text. A non-empty second formula is accepted only for
		/// `CellValue` with `Between` or `NotBetween`, and for `TextString`; any other case throws.
		/// Text starting with '=' is parsed as a formula. Other text becomes a number, date or
		/// boolean constant for the value-like types, and otherwise a text constant. Every result
		/// is frozen before it is returned.
		/// </summary>
		internal Calc.EvalResult CreateFormula(FormatConditionType type, FormatConditionOperator op, string text, int formulaIndex, int row, int column, bool isExpression, bool forceA1, HeaderCodeMap codes)
		{
			bool allowsSecond = false;
			switch (type)
			{
			case FormatConditionType.CellValue:
				if (op == FormatConditionOperator.Between || op == FormatConditionOperator.NotBetween)
				{
					allowsSecond = true;
				}
				break;
			case FormatConditionType.TextString:
				allowsSecond = true;
				break;
			}
			if (text != null && text.Length > 0)
			{
				if (formulaIndex != 1 && !allowsSecond)
				{
					throw new ArgumentException("Conditional format requires only one formula.");
				}
				Worksheet2 worksheet = owner;
				global::CellContext context = worksheet.cellContext;
				EvalContext evaluator = context.Evaluator;
				if (text[0] == '=' || isExpression)
				{
					ReferenceStyle style;
					if (forceA1)
					{
						// Invariant header codes go with A1 style so that built expressions parse
						// the same under any workbook settings.
						codes = HeaderCodeMap.Invariant;
						style = ReferenceStyle.A1;
					}
					else
					{
						// Expressions fall back to A1 unless the workbook keeps its reference
						// style. Plain formulas use the context's current style.
						style = ((!isExpression || worksheet.workbook.KeepsReferenceStyle()) ? context.GetReferenceStyle() : ReferenceStyle.A1);
					}
					Calc.EvalResult result = evaluator.ParseFormula(codes, text, worksheet, row, column, ParseFlags.None, style, worksheet, EvalContext.ParseSettings.Mode.Default, true, false, false, false);
					if (result == null)
					{
						throw new ArgumentException("Invalid conditional format formula.");
					}
					result.Freeze();
					// Resets the shared evaluator after the parse, as `CloneFor` also does after
					// each `Translate`.
					evaluator.Reset();
					return result;
				}
				context.InputText.Assign(text);
				Calc.EvalResult value = null;
				TextCursor cursor = new TextCursor(codes, context.InputText);
				cursor.SkipWhitespace();
				// Only these types try typed constants; every other type keeps the input as text.
				if (type == FormatConditionType.CellValue || type == FormatConditionType.Expression || type == FormatConditionType.ColorScale || type == FormatConditionType.Databar || type == FormatConditionType.IconSets)
				{
					double number = 0.0;
					if (cursor.ParseNumber(ref number, false, false) != TextCursor.ParseResult.None)
					{
						value = evaluator.CreateConstant(evaluator.CreateNumber(number));
					}
					else
					{
						int dateFormat = 0;
						bool boolValue;
						// Date parsing honours the workbook's 1904 date system.
						if (cursor.TryParseDate(ref number, ref dateFormat, worksheet.workbook.Date1904, -1, false))
						{
							value = evaluator.CreateConstant(evaluator.CreateNumber(number));
						}
						else if (cursor.TryParseBool(out boolValue) && cursor.AtEnd())
						{
							value = evaluator.CreateConstant(boolValue);
						}
					}
				}
				if (value == null)
				{
					// Text constants are capped at 255 characters; longer input throws rather than
					// being truncated.
					if (context.InputText.Length() > 255)
					{
						throw new InvalidOperationException($"Conditional format text limited to {255} characters.");
					}
					value = evaluator.CreateConstant(evaluator.CreateText(ref context.InputText, worksheet.workbook));
				}
				value.Freeze();
				return value;
			}
			return null;
		}

		/// <summary>
		/// The group is added before it reads the record and is kept whatever the read produces.
		/// </summary>
		internal void AddRangeRule(BiffWriter record)
		{
			ConditionRuleContainer.PivotItem item = new ConditionRuleContainer.PivotItem(owner);
			Add(item);
			item.ReadFrom(record);
		}

		internal void AddRuleWithFlag(IXmlReader reader, bool flag)
		{
			ConditionRuleContainer.PivotItem item = new ConditionRuleContainer.PivotItem(owner);
			Add(item);
			// A failed read drops the group again by removing the last slot. This assumes the read
			// added no other entry after it.
			if (!item.ReadFormatting(reader, flag))
			{
				RemoveAt(count - 1);
			}
		}

		internal void AddRuleOrReplace(IXmlReader reader)
		{
			ConditionRuleContainer.PivotItem item = new ConditionRuleContainer.PivotItem(owner);
			Add(item);
			if (!item.ReadFormattingRules(reader))
			{
				RemoveAt(count - 1);
			}
		}

		/// <summary>
		/// Each `ConditionalFormatting` element is handed to a callback on a reader bound to this
		/// instance.
		/// </summary>
		internal void AddRule(IXmlReader reader)
		{
			ConditionalFormattingReader formattingReader = new ConditionalFormattingReader();
			formattingReader.worksheet = this;
			formattingReader.reader = reader;
			formattingReader.reader.ReadElements(XmlNames.ConditionalFormatting, new ReaderCallback(formattingReader.ReadElement));
		}

		internal void Render(XmlWriter writer)
		{
			// Closes the start tag the caller opened, then writes each group in list order.
			writer.CloseStartTag();
			for (int i = 0; i < count; i++)
			{
				entries[i].WriteXml(writer);
			}
		}

		/// <summary>
		/// First hands every item's area to `ApplyRangeSet`, and only then merges the items back.
		/// Each item joins a group with equal rules, with its area unioned in, or is appended
		/// itself. The surviving group is notified that its area changed.
		/// </summary>
		internal void RemoveRanges(List<ConditionRuleContainer.PivotItem> items)
		{
			int itemCount = items.Count;
			for (int i = 0; i < itemCount; i++)
			{
				ApplyRangeSet(items[i].Area());
			}
			for (int j = 0; j < itemCount; j++)
			{
				ConditionRuleContainer.PivotItem item = items[j];
				ConditionRuleContainer.PivotItem merged = MergeRange(item);
				if (merged != item)
				{
					merged.UnionWith(item);
				}
				merged.NotifyAreaChanged();
			}
		}

		/// <summary>
		/// `items` may start as null; the entries receive it by reference and add the groups that
		/// match `range`.
		/// </summary>
		internal void CollectRanges(CellRange range, ref List<ConditionRuleContainer.PivotItem> items)
		{
			for (int i = 0; i < count; i++)
			{
				entries[i].CollectGroupsForRange(range, ref items);
			}
		}

		/// <summary>
		/// Each group writes its own records in list order; nothing is written when the list is
		/// empty.
		/// </summary>
		internal void ApplyToRange(BiffWriter writer)
		{
			if (count != 0)
			{
				for (int i = 0; i < count; i++)
				{
					entries[i].SaveRecords(writer);
				}
			}
		}

		internal int LastMatchIndex()
		{
			return lastMatchIndex;
		}

		internal int Count6()
		{
			return count;
		}

		private void AddFlag(CellFlags flag)
		{
			enabledFlags |= flag;
		}

		internal bool HasFlag(CellFlags flag)
		{
			return (enabledFlags & flag) != 0;
		}

		/// <summary>
		/// Ascending by priority: priorities 3 and 1 give 2, so the rule with priority 1 sorts
		/// first.
		/// </summary>
		int IComparer<ConditionRuleContainer>.Compare(ConditionRuleContainer x, ConditionRuleContainer y)
		{
			return x.Priority2() - y.Priority2();
		}

		internal partial class ConditionRuleContainer
		{
			private const uint DefaultFlagsA = 2151677951u;

			private const uint DefaultFlagsB = 3720191u;

			private const uint FlagBit26 = 67108864u;

			private const uint FlagBit28 = 268435456u;

			private const uint FlagBit10 = 1024u;

			private const uint FlagBit11 = 2048u;

			private const uint FlagBit12 = 4096u;

			private const uint FlagBit13 = 8192u;

			private const uint FlagBit29 = 536870912u;

			private const uint FlagBit16 = 65536u;

			private const uint FlagBit17 = 131072u;

			private const uint FlagBit18 = 262144u;

			/// <summary>
			/// Holds one rule's type, operator, text operator, time period, two formulas, priority,
			/// style and the extra data kept in `rankingSource`.
			/// </summary>
			private string RuleGuid;

			/// <summary>
			/// Differential style for the rule; `CloneFor` may share it between rules through
			/// `AddRef`.
			/// </summary>
			private DxfStyle ruleFormat;

			private FormatConditionOperator cellOperator;

			private ContainsOperator containsOperator;

			private TimePeriods timePeriod;

			private int Priority;

			/// <summary>
			/// Backs `StopIfTrue`; `SetStopIfTrue` leaves it unchanged for scale, bar and icon
			/// types.
			/// </summary>
			private bool hasFormat;

			private CellFlags ruleFlags;

			private FormatConditionType ruleType;

			private Calc.FormulaHolder formula1;

			private Calc.FormulaHolder formula2;

			/// <summary>
			/// The group that owns this rule; area, sheet and evaluator are reached through it.
			/// </summary>
			private PivotItem worksheetAccessor;

			/// <summary>
			/// Extra data for rule kinds that need it; the `As…` accessors cast it.
			/// </summary>
			private ConditionRuleBase rankingSource;

			/// <summary>
			/// The style is shared, with its reference count raised, only when `target` is this
			/// rule's own group and `shareFormat` is set. Otherwise it is copied into the target
			/// workbook's style table. Without `calc`, formulas are set as-is; with it, each
			/// non-null formula is translated with `ParseFlags.Copy` for the clone's sheet.
			/// </summary>
			internal ConditionRuleContainer CloneFor(PivotItem target, Calc.CalcContext calc, bool shareFormat)
			{
				ConditionRuleContainer clone = new ConditionRuleContainer(target);
				clone.SetRuleType(ruleType);
				clone.cellOperator = cellOperator;
				clone.containsOperator = containsOperator;
				clone.timePeriod = timePeriod;
				clone.Priority = Priority;
				clone.hasFormat = hasFormat;
				if (rankingSource != null)
				{
					clone.rankingSource.CopyFrom(rankingSource);
				}
				if (ruleFormat != null)
				{
					if (target == worksheetAccessor && shareFormat)
					{
						clone.ruleFormat = ruleFormat;
						ruleFormat.AddRef();
						clone.UpdateFlags();
					}
					else
					{
						clone.ruleFormat = target.Sheet().workbook.GetDxfStyles().Copy(ruleFormat);
						if (shareFormat)
						{
							clone.ResetFormat();
						}
						else
						{
							clone.UpdateFlags();
						}
					}
				}
				EvalContext evaluator = target.Sheet().GetEvaluator();
				if (calc == null)
				{
					clone.formula1.Set(evaluator, formula1.Value());
					clone.formula2.Set(evaluator, formula2.Value());
				}
				else
				{
					Calc.EvalResult formula = formula1.Value();
					if (formula != null)
					{
						clone.formula1.Set(evaluator, calc.Translate(formula, 0, 0, 0, 0, ParseFlags.Copy, clone.OwnerSheet(), false));
						calc.GetEvaluator().Reset();
					}
					formula = formula2.Value();
					if (formula != null)
					{
						clone.formula2.Set(evaluator, calc.Translate(formula, 0, 0, 0, 0, ParseFlags.Copy, clone.OwnerSheet(), false));
						calc.GetEvaluator().Reset();
					}
				}
				return clone;
			}

			/// <summary>
			/// Both formula holders are always created, so `Value()` calls never meet a null
			/// holder.
			/// </summary>
			internal ConditionRuleContainer(PivotItem owner)
			{
				worksheetAccessor = owner;
				formula1 = new Calc.FormulaHolder();
				formula2 = new Calc.FormulaHolder();
			}

			internal ConditionRuleContainer(PivotItem owner, FormatConditionType type, FormatConditionOperator op, ContainsOperator textOperator, TimePeriods period, Calc.EvalResult first, Calc.EvalResult second)
				: this(owner)
			{
				SetRuleType(type);
				cellOperator = op;
				containsOperator = textOperator;
				timePeriod = period;
				EvalContext evaluator = owner.Sheet().GetEvaluator();
				formula1.Set(evaluator, first);
				formula2.Set(evaluator, second);
			}

			internal CellRange Area()
			{
				return worksheetAccessor.CellRange();
			}

			internal AreaRef Scope()
			{
				return worksheetAccessor.CellAddress();
			}

			internal TimePeriods TimePeriodValue()
			{
				return timePeriod;
			}

			/// <summary>
			/// `TextString` fails when `Kind` reports `End`, meaning a non-constant search formula.
			/// `Top10` applies only when `rangeCount` is at most 1; with 2 it returns false.
			/// `AboveAverageCondition` with several ranges applies only without a standard
			/// deviation. Scale, bar and icon types never apply; all other types always do.
			/// </summary>
			internal bool Applies(int rangeCount)
			{
				switch (ruleType)
				{
				default:
					return true;
				case FormatConditionType.TextString:
					if ((Kind() & IconSetCategory.End) != 0)
					{
						return false;
					}
					return true;
				case FormatConditionType.Top10:
					if (rangeCount <= 1)
					{
						return true;
					}
					return false;
				case FormatConditionType.AboveAverageCondition:
					if (rangeCount <= 1)
					{
						return true;
					}
					return !AsColorScale().HasStdDev();
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
					return false;
				}
			}

			/// <summary>
			/// Rebinds both formulas to the owning workbook's cell context.
			/// </summary>
			internal void RebindFormulas()
			{
				global::CellContext context = OwnerWorkbook().cellContext;
				formula1.Rebind(context);
				formula2.Rebind(context);
			}

			/// <summary>
			/// Returns true when a required formula is missing. For `CellValue` that is `formula1`,
			/// plus `formula2` for `Between`/`NotBetween`. The expression-style types need only
			/// `formula1`; other types always return false.
			/// </summary>
			internal bool HasRequiredFormulas()
			{
				switch (ruleType)
				{
				case FormatConditionType.CellValue:
					if (formula1.Value() == null)
					{
						return true;
					}
					if (cellOperator != FormatConditionOperator.Between && cellOperator != FormatConditionOperator.NotBetween)
					{
						return false;
					}
					if (formula2.Value() == null)
					{
						return true;
					}
					return false;
				case FormatConditionType.Expression:
				case FormatConditionType.TextString:
				case FormatConditionType.BlanksCondition:
				case FormatConditionType.TimePeriod:
				case FormatConditionType.NoBlanksCondition:
				case FormatConditionType.ErrorsCondition:
				case FormatConditionType.NoErrorsCondition:
					if (formula1.Value() == null)
					{
						return true;
					}
					return false;
				default:
					return false;
				}
			}

			/// <summary>
			/// `TextString` reports `End` when `formula2` exists and its root is not a string
			/// constant, and `Middle` otherwise. Scale, bar and icon types defer to
			/// `rankingSource`.
			/// </summary>
			internal IconSetCategory Kind()
			{
				switch (ruleType)
				{
				case FormatConditionType.TextString:
				{
					Calc.EvalResult formula = formula2.Value();
					if (formula != null && formula.RootKind() != Calc.FormulaEvaluator.NodeKind.StringConstant)
					{
						return IconSetCategory.End;
					}
					return IconSetCategory.Middle;
				}
				default:
					return IconSetCategory.Middle;
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
					return rankingSource.RuleKind();
				}
			}

			/// <summary>
			/// True when either formula has sheet references; missing formulas count as having
			/// none.
			/// </summary>
			internal bool ReferencesOtherSheets()
			{
				Calc.EvalResult formula = formula1.Value();
				if (formula == null || !formula.HasSheetReferences())
				{
					formula = formula2.Value();
					if (formula == null || !formula.HasSheetReferences())
					{
						return false;
					}
					return true;
				}
				return true;
			}

			internal FormatConditionOperator Operator()
			{
				return cellOperator;
			}

			internal PivotItem Range()
			{
				return worksheetAccessor;
			}

			internal int Priority2()
			{
				return Priority;
			}

			internal void SetPriority(int priority)
			{
				Priority = priority;
			}

			internal bool StopIfTrue()
			{
				return hasFormat;
			}

			internal void SetStopIfTrue(bool stopIfTrue)
			{
				switch (ruleType)
				{
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
					break;
				default:
					hasFormat = stopIfTrue;
					break;
				}
			}

			internal ContainsOperator TextOperator()
			{
				return containsOperator;
			}

			/// <summary>
			/// True when either formula is resolved. Otherwise the rule depends on `rankingSource`
			/// being applicable, and it is false when there is no `rankingSource`.
			/// </summary>
			internal bool IsComplete()
			{
				Calc.EvalResult formula = formula1.Value();
				if (formula == null || !formula.IsResolved())
				{
					formula = formula2.Value();
					if (formula == null || !formula.IsResolved())
					{
						return rankingSource?.IsApplicable() ?? false;
					}
				}
				return true;
			}

			internal FormatConditionType Type()
			{
				return ruleType;
			}

			/// <summary>
			/// Each `As…` accessor is a type test on `rankingSource`, returning null when it holds
			/// another kind or is absent.
			/// </summary>
			internal ConditionRuleBase.AboveAverageRule AsColorScale()
			{
				return rankingSource as ConditionRuleBase.AboveAverageRule;
			}

			internal ConditionRuleBase.ColorScaleFormat AsDatabar()
			{
				return rankingSource as ConditionRuleBase.ColorScaleFormat;
			}

			internal ConditionRuleBase.DataBarFormat AsIconSet()
			{
				return rankingSource as ConditionRuleBase.DataBarFormat;
			}

			internal ConditionRuleBase.IconSetFormat AsTop10()
			{
				return rankingSource as ConditionRuleBase.IconSetFormat;
			}

			internal ConditionRuleBase.Top10Rule AsExtension()
			{
				return rankingSource as ConditionRuleBase.Top10Rule;
			}

			internal ConditionRuleBase.UniqueVariant AsOtherData()
			{
				return rankingSource as ConditionRuleBase.UniqueVariant;
			}
		}
	}
}
