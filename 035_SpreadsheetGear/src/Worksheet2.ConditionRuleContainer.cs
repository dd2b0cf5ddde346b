/*
 * Evaluates, formats, compares and serializes one conditional-formatting rule held by
 * ConditionRuleContainer. The rule's state is its type (the eof field), a cell operator, a text
 * operator, a time period, two formula holders, an optional format (ruleFormat) and, for ranking
 * and visual types, a ConditionRuleBase in rankingSource. SetRuleType keeps rankingSource matched
 * to the type, and most other methods branch on that type. Evaluate and EvaluateFormula push and
 * pop slots on the sheet's shared calc stack. FormulaString writes into the sheet's shared text
 * buffer, and the Read and Write methods map the rule to and from cfRule XML elements and their
 * x14 extension twins.
 */
using System;
using System.Collections.Generic;
using Calc;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
	internal partial class RuleComparer : IComparer<RuleComparer.ConditionRuleContainer>
	{
		internal partial class ConditionRuleContainer
		{
			/// <summary>
			/// Returns whether this rule matches the cell at the context's row and column.
			/// Formula-driven types test formula1 as a boolean. Ranking and visual types defer to
			/// rankingSource. The default branch compares the cell's own value with formula1, and
			/// with formula2 as well for Between and NotBetween.
			/// </summary>
			internal bool Evaluate(CellContext context)
			{
				int row = context.GetRow();
				int column = context.GetColumn();
				Worksheet2 sheet = worksheetAccessor.Sheet();
				EvalContext evalContext = sheet.GetEvalContext();
				EvalContext.CalcState state = evalContext.GetCalcState();
				bool result = false;
				FormatConditionType type = Type();
				switch (type)
				{
				// These types carry their whole test in formula1. A missing formula leaves the
				// result false, and an error value also counts as false even when it converts to
				// true.
				case FormatConditionType.Expression:
				case FormatConditionType.TextString:
				case FormatConditionType.BlanksCondition:
				case FormatConditionType.TimePeriod:
				case FormatConditionType.NoBlanksCondition:
				case FormatConditionType.ErrorsCondition:
				case FormatConditionType.NoErrorsCondition:
				{
					if (formula1.Value() != null)
					{
						ReadOptions value = evalContext.Evaluate(sheet, formula1.Value(), row, column, true);
						bool isTrue = value.ToBoolean(ref state.Stack, false);
						result = (!value.IsError() && isTrue);
					}
					break;
				}
				// For visual types, formula1 is an optional gate. When it is present and is an
				// error or false, the cell gets no visual format and rankingSource is never asked.
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
				{
					if (formula1.Value() != null)
					{
						ReadOptions value = evalContext.Evaluate(sheet, formula1.Value(), row, column, true);
						bool isTrue = value.ToBoolean(ref state.Stack, false);
						if (value.IsError() || !isTrue)
						{
							break;
						}
					}
					result = rankingSource.Evaluate(context);
					break;
				}
				case FormatConditionType.Top10:
				case FormatConditionType.UniqueValues:
				case FormatConditionType.AboveAverageCondition:
					result = rankingSource.Evaluate(context);
					break;
				// Cell-value comparison. The pushed slot receives the cell value and must be
				// popped on every path, so the Pop below sits outside all the inner branches.
				default:
				{
					state.Stack.Push();
					ReadOptions cellValue = state.Stack.Top();
					sheet.GetColumnCells(column).GetValue(row, cellValue, false);
					if (!cellValue.IsError())
					{
						bool aborted = false;
						// A null formula1 comes back as an empty value from EvaluateFormula, so
						// the cell is compared with an empty value rather than skipped.
						ReadOptions operand = EvaluateFormula(formula1.Value(), row, column, ref aborted);
						int comparison = cellValue.Compare(ref state.Stack, operand);
						if (!aborted)
						{
							FormatConditionOperator conditionOperator = Operator();
							switch (conditionOperator)
							{
							case FormatConditionOperator.Between:
							case FormatConditionOperator.NotBetween:
							{
								operand = EvaluateFormula(formula2.Value(), row, column, ref aborted);
								if (!aborted)
								{
									int secondComparison = cellValue.Compare(ref state.Stack, operand);
									// Bounds may be given in either order. For example, with cell
									// 5, formula1 10 and formula2 1, comparison is below 0 and
									// secondComparison is above 0, so the second disjunct makes
									// inRange true.
									bool inRange = (comparison >= 0 && secondComparison <= 0) || (secondComparison >= 0 && comparison <= 0);
									result = ((Operator() == FormatConditionOperator.Between) ? inRange : (!inRange));
								}
								break;
							}
							case FormatConditionOperator.Equal:
								result = (comparison == 0);
								break;
							case FormatConditionOperator.Greater:
								result = (comparison > 0);
								break;
							case FormatConditionOperator.GreaterEqual:
								result = (comparison >= 0);
								break;
							case FormatConditionOperator.Less:
								result = (comparison < 0);
								break;
							case FormatConditionOperator.LessEqual:
								result = (comparison <= 0);
								break;
							case FormatConditionOperator.NotEqual:
								result = (comparison != 0);
								break;
							}
						}
					}
					state.Stack.Pop();
					break;
				}
				}
				return result;
			}

			/// <summary>
			/// Evaluates one operand formula at the cell's row and column. It sets aborted when the
			/// shared calc stack reports an abort, and it leaves aborted untouched otherwise, so
			/// callers start it at false. For a null formula it returns a slot set to empty.
			/// </summary>
			internal ReadOptions EvaluateFormula(EvalResult formula, int row, int column, ref bool aborted)
			{
				Worksheet2 sheet = worksheetAccessor.Sheet();
				EvalContext evalContext = sheet.GetEvalContext();
				EvalContext.CalcState state = evalContext.GetCalcState();
				ReadOptions result;
				if (formula != null)
				{
					ReadOptions value = evalContext.Evaluate(sheet, formula, row, column, true);
					if (state.Stack.IsAborted())
					{
						aborted = true;
					}
					result = value;
				}
				else
				{
					// Push, set and pop keep the stack depth unchanged, so the caller's own pushed
					// cell value stays on top.
					state.Stack.Push();
					ReadOptions empty = state.Stack.Top();
					empty.SetEmpty();
					state.Stack.Pop();
					result = empty;
				}
				return result;
			}

			/// <summary>
			/// Gives the display text of formula1 only for color scale, data bar and icon set
			/// rules, and an empty string for every other type.
			/// </summary>
			internal string ColorScaleText(int row, int column)
			{
				FormatConditionType formatConditionType = eof;
				switch (formatConditionType)
				{
				default:
					return string.Empty;
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
					break;
				}
				return FormulaString(formula1.Value(), row, column, false).ToString();
			}

			/// <summary>
			/// The nested switches come down to one rule: formula1 text is returned for CellValue,
			/// Expression, TextString, the blank and error conditions, and TimePeriod, and an empty
			/// string for every other type.
			/// </summary>
			internal string RuleValueText(int row, int column)
			{
				FormatConditionType formatConditionType = eof;
				switch (formatConditionType)
				{
				default:
					switch (formatConditionType)
					{
					default:
						switch (formatConditionType)
						{
						default:
							return string.Empty;
						case FormatConditionType.CellValue:
						case FormatConditionType.Expression:
						case FormatConditionType.TextString:
						case FormatConditionType.BlanksCondition:
						case FormatConditionType.TimePeriod:
						case FormatConditionType.NoBlanksCondition:
						case FormatConditionType.ErrorsCondition:
						case FormatConditionType.NoErrorsCondition:
							break;
						}
						break;
					case FormatConditionType.AboveAverageCondition:
					case FormatConditionType.UniqueValues:
						return string.Empty;
					}
					break;
				case FormatConditionType.IconSets:
				case FormatConditionType.Top10:
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
					return string.Empty;
				}
				return FormulaString(formula1.Value(), row, column, false).ToString();
			}

			/// <summary>
			/// Only CellValue rules expose a second formula as text; for every other type this is
			/// empty.
			/// </summary>
			internal string Formula2Text(int row, int column)
			{
				return (eof == FormatConditionType.CellValue) ? FormulaString(formula2.Value(), row, column, false).ToString() : string.Empty;
			}

			/// <summary>
			/// Renders a formula relative to the given cell into the sheet's shared textBuffer and
			/// returns that buffer itself. The caller must read it before the next call overwrites
			/// it, which is why the text helpers above call ToString at once.
			/// </summary>
			internal SparseMap FormulaString(EvalResult formula, int row, int column, bool a1Style)
			{
				Worksheet2 sheet = worksheetAccessor.Sheet();
				global::CellContext context = sheet.cellContext;
				context.textBuffer.SetLength(0);
				if (formula != null)
				{
					formula.GetKind();
					// With a1Style the text is bare and in A1 notation. Without it, the text gets
					// a leading '=' and follows the context's current reference style.
					if (!a1Style)
					{
						context.textBuffer.Append('=');
					}
					if (formula != null)
					{
						ReferenceStyle style = a1Style ? ReferenceStyle.A1 : context.GetReferenceStyle();
						context.evalContext.FormatFormula(ref context.evalContext.GetCalcState().Stack, sheet, row, column, formula, style, ref context.textBuffer);
					}
					// A null formula, or one that formats to nothing, yields SparseMap.Empty2
					// rather than the shared buffer.
					if (context.textBuffer.Length() != 0)
					{
						return context.textBuffer;
					}
				}
				return SparseMap.Empty2;
			}

			/// <summary>
			/// Returns the literal text a text rule matches against. This works only when the type
			/// is TextString and formula2 is a node of the kind cast here to ConstantNode;
			/// otherwise it returns SparseMap.Empty2.
			/// </summary>
			internal SparseMap TextOperand()
			{
				return (eof == FormatConditionType.TextString && formula2.Value() != null && formula2.Value().GetKind() == (FormulaEvaluator.NodeKind)23) ? ((ConstantNode)(object)formula2.Value()).GetText() : SparseMap.Empty2;
			}

			internal string TextOperandString()
			{
				return TextOperand().ToString();
			}

			/// <summary>
			/// Creates the rule's id lazily as an upper-case GUID in braces and then reuses it.
			/// WriteRule and WriteExtensionRule both read the id through here, so the main element
			/// and its extension twin carry the same value.
			/// </summary>
			internal string EnsureGuid()
			{
				if (RuleGuid == null)
				{
					RuleGuid = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
				}
				return RuleGuid;
			}

			/// <summary>
			/// Folds this rule's font settings into the caller's running font state. An attribute
			/// changes only when the rule's font sets it and the caller still has that attribute
			/// pending. The matching pending bit is then masked, so a later rule handled with the
			/// same pending value can't override it. Without a font, nothing changes.
			/// </summary>
			internal void ApplyFontOverrides(ref FontData.FillKind pending, ref FontData.FillKind flags, ref UnderlineStyle underline, ref Color color, ref bool colorSet)
			{
				FontData font = FontDataAccessor();
				if (font == null)
				{
					return;
				}
				// Bold set to false actively clears the Bold flag rather than leaving it, so a
				// rule can switch off bold that comes from the cell's own format.
				if (font.IsBoldSet() && (pending & FontData.FillKind.BoldSet) != 0)
				{
					flags = ((!font.IsBold()) ? (flags & ~FontData.FillKind.Bold) : (flags | FontData.FillKind.Bold));
					pending = (pending & (FontData.FillKind)4294443007u);
				}
				if (font.IsItalicSet() && (pending & (FontData.FillKind)1048576u) != 0)
				{
					flags = ((!font.IsItalic()) ? (flags & ~FontData.FillKind.Italic) : (flags | FontData.FillKind.Italic));
					pending = (pending & (FontData.FillKind)4293918719u);
				}
				if (font.IsStrikeSet() && (pending & (FontData.FillKind)2097152u) != 0)
				{
					flags = ((!font.IsStrike()) ? (flags & ~FontData.FillKind.Strikeout) : (flags | FontData.FillKind.Strikeout));
					pending = (pending & (FontData.FillKind)4292870143u);
				}
				if (font.IsUnderlineSet() && (pending & (FontData.FillKind)134217728u) != 0)
				{
					underline = font.Underline();
					pending = (pending & (FontData.FillKind)4160749567u);
				}
				// colorSet tells the caller that color now holds a rule color and was not left at
				// its incoming value.
				if (font.IsColorSet() && (pending & (FontData.FillKind)33554432u) != 0)
				{
					color = font.Color().ToColor(OwnerWorkbook(), true);
					colorSet = true;
					pending = (pending & (FontData.FillKind)4261412863u);
				}
			}

			/// <summary>
			/// Supplies ProtectionData once while pending is true, and clears pending only when
			/// that data exists.
			/// </summary>
			internal void ApplyBorderOverride(ref bool pending, ref ColorInfo protection)
			{
				if (pending)
				{
					ColorInfo data = ProtectionData();
					if (data != null)
					{
						protection = data;
						pending = false;
					}
				}
			}

			/// <summary>
			/// Folds this rule's fill into the caller's fill state, honouring the flags that are
			/// still requested. A data-bar style format returned by AsDatabar takes over completely
			/// and returns early; otherwise the rule's FillData supplies the pattern, the color and
			/// the pattern color in that order.
			/// </summary>
			internal void ApplyFillOverrides(CellContext context, ref CellFormat2.ApplyFlags flags, ref Pattern pattern, ref Color color, ref Color patternColor, ref CellFormat2.FillEffect gradient)
			{
				ColorScaleFormat colorScale = AsDatabar();
				if (colorScale != null)
				{
					colorScale.ApplyFormat(context, ref flags, ref pattern, ref color);
					return;
				}
				CellFormat2 fill = FillData();
				if (fill == null)
				{
					return;
				}
				// applyPattern records the caller's request before flags are narrowed below, so
				// the color step still knows whether it may adjust the pattern.
				bool applyPattern = (flags & CellFormat2.ApplyFlags.Pattern) != 0;
				if (applyPattern && fill.HasPattern())
				{
					Pattern fillPattern = FillPattern();
					if ((int)fillPattern != 0)
					{
						pattern = fillPattern;
						// A gradient sets flags to None, so no later rule can add color or pattern
						// color over it.
						if (fill.GetGradient() != null)
						{
							gradient = fill.GetGradient();
							flags = CellFormat2.ApplyFlags.None;
						}
						else
						{
							flags = (flags & ~CellFormat2.ApplyFlags.Pattern);
						}
					}
				}
				if ((flags & CellFormat2.ApplyFlags.Color) != 0)
				{
					if (fill.HasColor())
					{
						ColorValue fillColor = fill.GetColor();
						if (!fillColor.IsNone())
						{
							// A color with no pattern yet becomes a solid fill. For example,
							// incoming pattern 0 with a red rule color gives Solid and red.
							if (applyPattern && (int)pattern == 0)
							{
								pattern = Pattern.Solid;
							}
							color = fillColor.ToColor(OwnerWorkbook(), false);
						}
						else if (applyPattern)
						{
							pattern = Pattern.None;
						}
						flags = (flags & ~CellFormat2.ApplyFlags.Color);
					}
					else if (fill.HasPattern() && color.IsEmptyOrTransparent && fill.GetColor().IsAutomatic())
					{
						color = SystemColors.Window;
					}
				}
				if ((flags & CellFormat2.ApplyFlags.PatternColor) == 0)
				{
					return;
				}
				if (fill.HasPatternColor())
				{
					patternColor = fill.GetPatternColor().ToColor(OwnerWorkbook(), true);
					flags = (flags & ~CellFormat2.ApplyFlags.PatternColor);
				}
				else if (fill.HasPattern() && patternColor.IsEmptyOrTransparent && fill.GetPatternColor().IsAutomatic())
				{
					patternColor = SystemColors.WindowText;
				}
			}

			/// <summary>
			/// Resolves the pattern, then supplies the top and left borders. Each side is applied
			/// only when the rule defines it and the side is still pending, and then it is cleared
			/// from pending and its set flag is raised.
			/// </summary>
			internal void ApplyCellOverrides(ref BorderData.BorderFlags pending, ref global::CellFormat top, ref bool topSet, ref global::CellFormat left, ref bool leftSet, ref Pattern pattern)
			{
				ResolvePattern(ref pattern);
				if (HasTopBorder() && (pending & BorderData.BorderFlags.Top) != 0)
				{
					top = new global::CellFormat(TopBorderIndex(), TopBorderColor());
					pending &= ~BorderData.BorderFlags.Top;
					topSet = true;
				}
				if (HasBorder() && (pending & BorderData.BorderFlags.Left) != 0)
				{
					left = new global::CellFormat(LeftBorderIndex(), LeftBorderColor());
					pending &= ~BorderData.BorderFlags.Left;
					leftSet = true;
				}
			}

			/// <summary>
			/// Same scheme for the bottom border; pattern resolution is repeated here so that every
			/// border entry point leaves the pattern consistent.
			/// </summary>
			internal void ApplyPatternOverride(ref BorderData.BorderFlags pending, ref global::CellFormat bottom, ref bool bottomSet, ref Pattern pattern)
			{
				ResolvePattern(ref pattern);
				if (HasBottomBorder() && (pending & BorderData.BorderFlags.Bottom) != 0)
				{
					bottom = new global::CellFormat(BottomBorderIndex(), BottomBorderColor());
					pending &= ~BorderData.BorderFlags.Bottom;
					bottomSet = true;
				}
			}

			/// <summary>
			/// Same scheme for the right border.
			/// </summary>
			internal void ApplyFillOffset(ref BorderData.BorderFlags pending, ref global::CellFormat right, ref bool rightSet, ref Pattern pattern)
			{
				ResolvePattern(ref pattern);
				if (HasRightBorder() && (pending & BorderData.BorderFlags.Right) != 0)
				{
					right = new global::CellFormat(RightBorderIndex(), RightBorderColor());
					pending &= ~BorderData.BorderFlags.Right;
					rightSet = true;
				}
			}

			/// <summary>
			/// Picks the pattern for this rule's fill. A data-bar style format forces Solid, and an
			/// explicit fill pattern wins next. Failing both, a fore color with a real back color
			/// gives Solid only if no pattern is set yet, and a back color of none clears the
			/// pattern.
			/// </summary>
			private void ResolvePattern(ref Pattern pattern)
			{
				if (AsDatabar() != null)
				{
					pattern = Pattern.Solid;
				}
				else if (HasFillPattern())
				{
					pattern = FillPattern();
				}
				else
				{
					if (!HasFillForeColor())
					{
						return;
					}
					if (!FillBackColor().IsNone())
					{
						if ((int)pattern == 0)
						{
							pattern = Pattern.Solid;
						}
					}
					else
					{
						pattern = Pattern.None;
					}
				}
			}

			/// <summary>
			/// Hashes the same fields IsSameRule compares, apart from Priority, with hasFormat
			/// mapped to 3 or 2. Null parts are left out rather than hashed as zero.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = HashCombiner.Combine((int)eof, (int)cellOperator, (int)containsOperator, (int)timePeriod, hasFormat ? 3 : 2);
				if (ruleFormat != null)
				{
					hash = HashCombiner.Combine(hash, ruleFormat.GetHashCode());
				}
				if (formula1.Value() != null)
				{
					hash = HashCombiner.Combine(hash, formula1.Value().GetHashCode());
				}
				if (formula2.Value() != null)
				{
					hash = HashCombiner.Combine(hash, formula2.Value().GetHashCode());
				}
				if (rankingSource != null)
				{
					hash = HashCombiner.Combine(hash, rankingSource.GetHashCode());
				}
				return hash;
			}

			/// <summary>
			/// Two rules match when they share the same format and formula objects by reference and
			/// agree on every operator, period, flag and type field. Priority is compared unless
			/// ignorePriority is set. Ranking behaviour is compared last, and a null ranking source
			/// on other passes.
			/// </summary>
			internal bool IsSameRule(ConditionRuleContainer other, bool ignorePriority)
			{
				if ((object)other.ruleFormat == ruleFormat && (object)other.formula1.Value() == formula1.Value() && (object)other.formula2.Value() == formula2.Value() && (ignorePriority || other.Priority == Priority) && other.hasFormat == hasFormat && other.cellOperator == cellOperator && other.containsOperator == containsOperator && other.timePeriod == timePeriod && other.eof == eof)
				{
					return other.rankingSource == null || other.rankingSource.EqualsRule(rankingSource);
				}
				return false;
			}

			/// <summary>
			/// Tests a rule definition as a whole; the formulas are compared by reference, so equal
			/// text parsed twice does not match.
			/// </summary>
			internal bool MatchesDefinition(FormatConditionType type, FormatConditionOperator conditionOperator, ContainsOperator textOperator, TimePeriods period, EvalResult first, EvalResult second)
			{
				return eof == type && cellOperator == conditionOperator && containsOperator == textOperator && timePeriod == period && (object)formula1.Value() == first && (object)formula2.Value() == second;
			}

			internal void ReleaseBehavior()
			{
				rankingSource?.ResetState();
			}

			/// <summary>
			/// The type is set first because SetRuleType may replace rankingSource, and SetFormulas
			/// runs last so that a rule change is begun only when a formula object differs.
			/// </summary>
			internal void SetDefinition(FormatConditionType type, FormatConditionOperator conditionOperator, ContainsOperator textOperator, TimePeriods period, EvalResult first, EvalResult second)
			{
				SetRuleType(type);
				cellOperator = conditionOperator;
				containsOperator = textOperator;
				timePeriod = period;
				SetFormulas(first, second);
			}

			/// <summary>
			/// Does nothing when the type is unchanged, so an existing ranking source and its state
			/// survive a repeated set. Types without ranking behaviour get a null rankingSource and
			/// Flag8, while each visual type gets its own flag. The old source is detached before
			/// it is replaced.
			/// </summary>
			private void SetRuleType(FormatConditionType type)
			{
				if (eof != type)
				{
					CellFlags flag = CellFlags.Flag8;
					ConditionRuleBase rule = null;
					eof = type;
					switch (type)
					{
					case FormatConditionType.AboveAverageCondition:
						rule = new ConditionRuleBase.AboveAverageRule(this);
						break;
					case FormatConditionType.ColorScale:
						rule = new ConditionRuleBase.ColorScaleFormat(this);
						flag = CellFlags.Flag1;
						break;
					case FormatConditionType.Databar:
						rule = new ConditionRuleBase.DataBarFormat(this);
						flag = CellFlags.Flag4;
						break;
					case FormatConditionType.IconSets:
						rule = new ConditionRuleBase.IconSetFormat(this);
						flag = CellFlags.Flag2;
						break;
					case FormatConditionType.Top10:
						rule = new ConditionRuleBase.Top10Rule(this);
						break;
					case FormatConditionType.UniqueValues:
						rule = new ConditionRuleBase.UniqueVariant(this);
						break;
					}
					rankingSource?.Detach();
					rankingSource = rule;
					SetFlags(flag, CellFlags.LowNibble);
				}
			}

			/// <summary>
			/// Parses formula text for this rule's current type and operators against range and
			/// stores the results. The local results are released in finally, whether parsing or
			/// storing succeeds or throws.
			/// </summary>
			internal void TranslateFormulas(string firstText, string secondText, CellRange range)
			{
				Worksheet2 sheet = OwnerSheet();
				EvalResult first = null;
				EvalResult second = null;
				try
				{
					sheet.mergeAreas.ParseConditionFormulas(eof, cellOperator, containsOperator, timePeriod, firstText, secondText, null, range, out first, out second);
					SetFormulas(first, second);
				}
				finally
				{
					first?.Release(sheet.GetEvalContext());
					second?.Release(sheet.GetEvalContext());
				}
			}

			/// <summary>
			/// Rebuilds nothing when both formula objects are already in place. Otherwise
			/// BeginRuleChange runs before either holder is replaced.
			/// </summary>
			internal void SetFormulas(EvalResult first, EvalResult second)
			{
				if ((object)formula1.Value() != first || (object)formula2.Value() != second)
				{
					worksheetAccessor.BeginRuleChange();
					EvalContext evalContext = worksheetAccessor.Sheet().GetEvalContext();
					formula1.SetValue(evalContext, first);
					formula2.SetValue(evalContext, second);
				}
			}

			/// <summary>
			/// Priority is taken from the current format count on the worksheet accessor.
			/// </summary>
			internal void CaptureVersion()
			{
				Priority = worksheetAccessor.GetFormatCount();
			}

			internal void MarkDirty()
			{
				Area().Invalidate((CalcFlags)2);
			}

			/// <summary>
			/// Reads a cfRule element: attributes first, then children with the formula counter
			/// reset to zero. The result is the reader's typeMatched, which starts true and can be
			/// cleared by the callbacks.
			/// </summary>
			internal bool ReadRule(IXmlReader reader, int row, int column)
			{
				CfRuleAttributeReader attributeReader = new CfRuleAttributeReader();
				attributeReader.rule = this;
				attributeReader.reader = reader;
				attributeReader.firstFormulaStart = row;
				attributeReader.secondFormulaStart = column;
				attributeReader.typeMatched = true;
				attributeReader.reader.ReadAttributes(attributeReader.ReadAttribute);
				attributeReader.formulaIndex = 0;
				attributeReader.reader.ReadChildren(attributeReader.ReadChild);
				return attributeReader.typeMatched;
			}

			internal bool TryReadGuid(IXmlReader reader, out bool hasGuid)
			{
				CfRulePriorityReader priorityReader = new CfRulePriorityReader();
				priorityReader.rule = this;
				priorityReader.reader = reader;
				hasGuid = false;
				priorityReader.typeMatched = true;
				priorityReader.prioritySeen = false;
				priorityReader.reader.ReadAttributes(priorityReader.ReadPriorityAttribute);
				// Without a priority attribute, the rule is still accepted if it already has a
				// GUID, and hasGuid reports that case; otherwise the read fails.
				if (!priorityReader.prioritySeen)
				{
					if (RuleGuid != null)
					{
						hasGuid = true;
					}
					else
					{
						priorityReader.typeMatched = false;
					}
				}
				return priorityReader.typeMatched;
			}

			/// <summary>
			/// Collects up to two formula texts from children in the main, x14 and xm namespaces.
			/// The return value is the reader's formulaPending flag, which starts true.
			/// </summary>
			internal bool TryReadAttributes(IXmlReader reader, out string firstFormula, out string secondFormula)
			{
				CfRuleFormulaReader formulaReader = new CfRuleFormulaReader();
				formulaReader.rule = this;
				formulaReader.reader = reader;
				formulaReader.formulaPending = true;
				formulaReader.formulaIndex = 0;
				formulaReader.firstFormula = null;
				formulaReader.secondFormula = null;
				formulaReader.reader.ReadChildren(new string[3]
				{
					XmlNames.MainNamespace,
					XmlNames.X14Namespace,
					XmlNames.XmNamespace
				}, formulaReader.ReadFormulaElement);
				firstFormula = formulaReader.firstFormula;
				secondFormula = formulaReader.secondFormula;
				return formulaReader.formulaPending;
			}

			/// <summary>
			/// Maps a cfRule type attribute to a rule type. The four text variants all become
			/// TextString and are told apart by the operator attribute. An unknown value is
			/// reported to the reader, yet the method still returns true.
			/// </summary>
			private bool ReadRuleType(IXmlReader reader)
			{
				bool result = true;
				switch (reader.ValueString())
				{
				case "dataBar":
					SetRuleType(FormatConditionType.Databar);
					break;
				case "iconSet":
					SetRuleType(FormatConditionType.IconSets);
					break;
				case "colorScale":
					SetRuleType(FormatConditionType.ColorScale);
					break;
				case "aboveAverage":
					SetRuleType(FormatConditionType.AboveAverageCondition);
					break;
				case "duplicateValues":
					SetRuleType(FormatConditionType.UniqueValues);
					// The duplicate and unique variants share one type, so SetRuleType must run
					// first to create the UniqueVariant that AsOtherData then configures.
					AsOtherData().SetDupeUnique(DupeUnique.Duplicate);
					break;
				case "uniqueValues":
					SetRuleType(FormatConditionType.UniqueValues);
					AsOtherData().SetDupeUnique(DupeUnique.Unique);
					break;
				case "containsText":
				case "notContainsText":
				case "beginsWith":
				case "endsWith":
					SetRuleType(FormatConditionType.TextString);
					break;
				case "containsBlanks":
					SetRuleType(FormatConditionType.BlanksCondition);
					break;
				case "notContainsBlanks":
					SetRuleType(FormatConditionType.NoBlanksCondition);
					break;
				case "containsErrors":
					SetRuleType(FormatConditionType.ErrorsCondition);
					break;
				case "notContainsErrors":
					SetRuleType(FormatConditionType.NoErrorsCondition);
					break;
				case "timePeriod":
					SetRuleType(FormatConditionType.TimePeriod);
					break;
				case "expression":
					SetRuleType(FormatConditionType.Expression);
					break;
				case "cellIs":
					SetRuleType(FormatConditionType.CellValue);
					break;
				case "top10":
					SetRuleType(FormatConditionType.Top10);
					break;
				default:
					reader.UnexpectedValue();
					break;
				}
				return result;
			}

			/// <summary>
			/// Text operators set containsOperator and comparison operators set cellOperator, so
			/// one attribute fills whichever field fits the rule type.
			/// </summary>
			private void ReadOperator(IXmlReader reader)
			{
				switch (reader.ValueString())
				{
				case "beginsWith":
					containsOperator = ContainsOperator.BeginsWith;
					break;
				case "endsWith":
					containsOperator = ContainsOperator.EndsWith;
					break;
				case "notContains":
					containsOperator = ContainsOperator.DoesNotContain;
					break;
				case "containsText":
					containsOperator = ContainsOperator.Contains;
					break;
				case "lessThan":
					cellOperator = FormatConditionOperator.Less;
					break;
				case "lessThanOrEqual":
					cellOperator = FormatConditionOperator.LessEqual;
					break;
				case "equal":
					cellOperator = FormatConditionOperator.Equal;
					break;
				case "notEqual":
					cellOperator = FormatConditionOperator.NotEqual;
					break;
				case "greaterThanOrEqual":
					cellOperator = FormatConditionOperator.GreaterEqual;
					break;
				case "greaterThan":
					cellOperator = FormatConditionOperator.Greater;
					break;
				case "between":
					cellOperator = FormatConditionOperator.Between;
					break;
				case "notBetween":
					cellOperator = FormatConditionOperator.NotBetween;
					break;
				default:
					reader.UnexpectedValue();
					break;
				}
			}

			private void ReadTimePeriod(IXmlReader reader)
			{
				switch (reader.ValueString())
				{
				case "last7Days":
					timePeriod = TimePeriods.Last7Days;
					break;
				case "lastMonth":
					timePeriod = TimePeriods.LastMonth;
					break;
				case "lastWeek":
					timePeriod = TimePeriods.LastWeek;
					break;
				case "nextMonth":
					timePeriod = TimePeriods.NextMonth;
					break;
				case "nextWeek":
					timePeriod = TimePeriods.NextWeek;
					break;
				case "thisMonth":
					timePeriod = TimePeriods.ThisMonth;
					break;
				case "thisWeek":
					timePeriod = TimePeriods.ThisWeek;
					break;
				case "today":
					timePeriod = TimePeriods.Today;
					break;
				case "tomorrow":
					timePeriod = TimePeriods.Tomorrow;
					break;
				case "yesterday":
					timePeriod = TimePeriods.Yesterday;
					break;
				default:
					reader.UnexpectedValue();
					break;
				}
			}

			private void ReadFormulaRange(IXmlReader reader, int index, int row, int column)
			{
				ReadFormulaText(reader, index, row, column, reader.ElementText());
			}

			/// <summary>
			/// An index of 1 selects formula1, and any other index selects formula2. The text is
			/// parsed relative to the given row and column, then stored, and then the holder's
			/// value is released.
			/// </summary>
			internal void ReadFormulaText(IXmlReader reader, int index, int row, int column, string text)
			{
				Worksheet2 sheet = worksheetAccessor.Sheet();
				EvalContext evalContext = sheet.GetEvalContext();
				FormulaHolder holder = (index == 1) ? formula1 : formula2;
				holder.SetValue(evalContext, sheet.mergeAreas.ParseConditionFormula(eof, cellOperator, text, index, row, column, true, false, reader.Context()));
				holder.Value().Release(evalContext);
			}

			/// <summary>
			/// Parses an attribute value straight into formula2 through the sheet's shared parse
			/// buffer and parse scope.
			/// </summary>
			private void ReadSecondFormula(IXmlReader reader)
			{
				string text = reader.ValueString();
				Worksheet2 sheet = worksheetAccessor.Sheet();
				global::CellContext context = sheet.cellContext;
				EvalContext evalContext = sheet.GetEvalContext();
				context.parseBuffer.Assign(text);
				EvalResult formula = evalContext.CreateFormula(evalContext.ParseFormula(ref context.parseBuffer, sheet.parseScope));
				formula2.SetValue(evalContext, formula);
			}

			private void ReadExtensionList(IXmlReader reader)
			{
				CfRuleExtReader extReader = new CfRuleExtReader();
				extReader.rule = this;
				extReader.reader = reader;
				extReader.reader.ReadChildren(extReader.ReadExtElement);
			}

			/// <summary>
			/// Writes a cfRule element with its attributes in a fixed order: type, dxfId, priority,
			/// stopIfTrue, operator, period and text. Then come the formulas by type and any
			/// ranking body. A CellValue rule writes formula2 only for Between and NotBetween.
			/// </summary>
			internal void WriteRule(XmlWriter writer, IconSetCategory scope, int row, int column)
			{
				writer.WriteStartElement("cfRule");
				WriteTypeAttribute(writer);
				if (ruleFormat != null)
				{
					writer.WriteAttribute("dxfId", ruleFormat.Index());
				}
				writer.WriteAttribute("priority", Priority);
				if (hasFormat)
				{
					writer.WriteAttribute("stopIfTrue", hasFormat);
				}
				WriteOperatorAttribute(writer);
				WriteTimePeriodAttribute(writer);
				WriteTextAttribute(writer);
				switch (eof)
				{
				case FormatConditionType.CellValue:
					WriteFormula(writer, formula1, null, "formula", row, column);
					switch (cellOperator)
					{
					case FormatConditionOperator.Between:
					case FormatConditionOperator.NotBetween:
						WriteFormula(writer, formula2, null, "formula", row, column);
						break;
					}
					break;
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
				case FormatConditionType.TextString:
				case FormatConditionType.BlanksCondition:
				case FormatConditionType.TimePeriod:
				case FormatConditionType.NoBlanksCondition:
				case FormatConditionType.ErrorsCondition:
				case FormatConditionType.NoErrorsCondition:
				case FormatConditionType.Expression:
					WriteFormula(writer, formula1, null, "formula", row, column);
					break;
				}
				rankingSource?.WriteRule(writer);
				// When the scope has the End bit, an extLst/ext child points at the extension rule
				// by the GUID from EnsureGuid, and WriteExtensionRule writes that same id.
				if ((scope & IconSetCategory.End) != 0)
				{
					writer.WriteStartElement("extLst");
					writer.WriteStartElement("ext");
					writer.BaseWriter().WriteAttributeString("xmlns", "x14", null, XmlNames.X14Namespace);
					writer.WriteAttribute("uri", "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}");
					writer.WriteAttribute("x14", "id", EnsureGuid());
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			internal void WriteExtensionRule(XmlWriter writer, IconSetCategory scope, int row, int column)
			{
				writer.WriteStartElement("x14", "cfRule");
				WriteTypeAttribute(writer);
				// Unlike WriteRule's bit test, complete here requires the scope to equal End
				// exactly. Only then are priority, the operators and the period repeated on the
				// extension rule.
				bool complete = scope == IconSetCategory.End;
				if (complete)
				{
					writer.WriteAttribute("priority", Priority);
					if (hasFormat)
					{
						writer.WriteAttribute("stopIfTrue", hasFormat);
					}
					WriteOperatorAttribute(writer);
					WriteTimePeriodAttribute(writer);
				}
				writer.WriteAttribute("id", EnsureGuid());
				switch (eof)
				{
				case FormatConditionType.TextString:
					WriteFormula(writer, formula1, "xm", "f", row, column);
					WriteFormula(writer, formula2, "xm", "f", row, column);
					if (ruleFormat != null)
					{
						ruleFormat.WriteXml(writer, "x14");
					}
					break;
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
					if (complete)
					{
						if (formula1.Value() != null)
						{
							writer.WriteAttribute("activePresent", true);
						}
						WriteFormula(writer, formula1, "xm", "f", row, column);
					}
					// No null check is made here because SetRuleType always creates a ranking
					// source for these three types.
					rankingSource.WriteBody(writer);
					break;
				}
				writer.WriteEndElement();
			}
		}
	}
}
