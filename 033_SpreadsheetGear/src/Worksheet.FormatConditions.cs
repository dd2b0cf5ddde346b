/*
 * Decides whether one conditional-format rule applies to a given cell, renders the rule's formulas
 * as text, merges the rule's differential font, fill and border settings into values being built
 * for a cell, and reads and writes the rule as spreadsheet XML. Matches is the evaluation entry
 * point: expression-like rules evaluate their first formula, scale, bar and icon rules and ranking
 * rules defer to the per-type handler, and cell-value rules compare the cell's own value against
 * one or two formulas. The Apply methods share a convention: a mask marks which attributes are
 * still open, and each attribute a rule supplies clears its bit, so the first rule to supply it
 * wins. SetConditionType keeps the type handler in step with the condition type, and SetFormulas
 * notifies the owner before either formula slot changes. GetGuid caches one id per rule so the
 * main and x14 XML records of the same rule carry the same value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SpreadsheetGear;

internal partial class Worksheet
{
	internal partial class FormatConditionComparer : IComparer<Worksheet.FormatConditionComparer.ConditionalFormatKey>
	{
		internal partial class ConditionalFormatKey
		{
			/// <summary>
			/// Returns true when this rule applies to the cell in context. Formulas are evaluated
			/// relative to the cell's column and row, and the compiler's shared value frame
			/// supplies the scratch operands.
			/// </summary>
			internal bool Matches(CellContext context)
			{
				int column = context.GetColumn();
				int row = context.GetRow();
				Worksheet sheet = owner.GetWorksheet();
				FormulaCompiler compiler = sheet.GetFormulaCompiler();
				FormulaCompiler.CompileFrame frame = compiler.GetFrame();
				bool flag = false;
				switch (GetConditionType())
				{
				case FormatConditionType.Expression:
				case FormatConditionType.TextString:
				case FormatConditionType.BlanksCondition:
				case FormatConditionType.TimePeriod:
				case FormatConditionType.NoBlanksCondition:
				case FormatConditionType.ErrorsCondition:
				case FormatConditionType.NoErrorsCondition:
				{
					// For expression-style types the first formula is the whole test. It matches
					// only when the formula evaluates to true and carries no error; a null formula
					// leaves the rule unmatched.
					if (firstFormula.GetFormula() != null)
					{
						BondFunctions.IOperand precedent = compiler.Evaluate(sheet, firstFormula.GetFormula(), column, row, true);
						if (precedent.GetValueAsBool(ref frame.Values, false) && !precedent.HasError())
						{
							flag = true;
						}
					}

					break;
				}
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
				{
					// For scales, data bars and icon sets the first formula, when present, acts as
					// a gate. A false or error result breaks out with flag still false, so the
					// type handler is never consulted; with no formula the handler decides alone.
					if (firstFormula.GetFormula() != null)
					{
						BondFunctions.IOperand precedent = compiler.Evaluate(sheet, firstFormula.GetFormula(), column, row, true);
						bool isTrue = precedent.GetValueAsBool(ref frame.Values, false);
						if (precedent.HasError() || !isTrue)
						{
							break;
						}
					}

					flag = typeHandler.Matches(context);
					break;
				}
				case FormatConditionType.Top10:
				case FormatConditionType.UniqueValues:
				case FormatConditionType.AboveAverageCondition:
				{
					// Ranking and average rules take no formula here; the handler made by
					// SetConditionType answers directly.
					flag = typeHandler.Matches(context);
					break;
				}
				default:
				{
					// Cell-value comparison, which is also the path for any type not listed above.
					// Resize and Next take a pooled operand for the cell value, and the Release
					// further down returns it on every path out of this case.
					frame.Values.Resize();
					BondFunctions.IOperand value = frame.Values.Next();
					sheet.GetRow(row).GetCellValue(column, (BondFunctions.CellValue2)value, false);
					// A cell holding an error never matches a comparison, whatever the operator.
					if (!value.HasError())
					{
						bool error = false;
						BondFunctions.IOperand value2 = EvaluateFormula(firstFormula.GetFormula(), column, row, ref error);
						// The sign of num follows the operator cases below: positive means the
						// cell value is greater than the first formula's value, zero equal,
						// negative less.
						int num = value.Compare(ref frame.Values, value2);
						if (!error)
						{
							switch (GetOperator())
							{
							case FormatConditionOperator.Between:
							case FormatConditionOperator.NotBetween:
							{
								value2 = EvaluateFormula(secondFormula.GetFormula(), column, row, ref error);
								if (error)
								{
									break;
								}

								int num2 = value.Compare(ref frame.Values, value2);
								// The range test accepts the bounds in either order. Example: cell
								// 5, first bound 10, second 1 gives num < 0 and num2 > 0, so the
								// first clause fails but the second holds and the value counts as
								// between.
								bool flag2 = num >= 0 && num2 <= 0 || num2 >= 0 && !(num > 0);
								if (GetOperator() == FormatConditionOperator.Between)
								{
									flag = flag2;
								}
								else
								{
									flag = !flag2;
								}

								break;
							}
							case FormatConditionOperator.Equal:
							{
								flag = (num == 0);
								break;
							}
							case FormatConditionOperator.Greater:
							{
								flag = (num > 0);
								break;
							}
							case FormatConditionOperator.GreaterEqual:
							{
								flag = (num >= 0);
								break;
							}
							case FormatConditionOperator.Less:
							{
								flag = (num < 0);
								break;
							}
							case FormatConditionOperator.LessEqual:
							{
								flag = (num <= 0);
								break;
							}
							case FormatConditionOperator.NotEqual:
							{
								flag = (num != 0);
								break;
							}
							}
						}
					}

					// Releases the operand taken at the start of this case, including when the
					// cell had an error or a formula reported one.
					frame.Values.Release();
					break;
				}
				}

				return flag;
			}

			/// <summary>
			/// Evaluates one formula at the given cell and reports a formula error through the
			/// error flag. The flag is only ever set, never cleared, so callers start it at false
			/// and can pass it through several calls.
			/// </summary>
			internal BondFunctions.IOperand EvaluateFormula(BondFunctions.Argument formula, int column, int row, ref bool error)
			{
				BondFunctions.IOperand value;
				Worksheet sheet = owner.GetWorksheet();
				FormulaCompiler compiler = sheet.GetFormulaCompiler();
				FormulaCompiler.CompileFrame frame = compiler.GetFrame();
				if (formula != null)
				{
					value = compiler.Evaluate(sheet, formula, column, row, true);
					if (frame.Values.HasError())
					{
						error = true;
					}
				}
				else
				{
					// With no formula the result is an empty operand taken from and returned to
					// the shared frame, so a missing bound compares as an empty value.
					frame.Values.Resize();
					value = frame.Values.Next();
					value.SetEmpty();
					frame.Values.Release();
				}

				return value;
			}

			/// <summary>
			/// Gives the first formula's text only for color scales, data bars and icon sets; every
			/// other type gets an empty string.
			/// </summary>
			internal string GetFirstFormulaText(int column, int row)
			{
				if (conditionType == FormatConditionType.ColorScale || conditionType == FormatConditionType.Databar || conditionType == FormatConditionType.IconSets)
				{
					return BuildFormula(firstFormula.GetFormula(), column, row, false).ToString();
				}

				return string.Empty;
			}

			/// <summary>
			/// Gives the first formula's text for cell-value and expression-like types; scale, bar,
			/// icon, ranking and uniqueness rules get an empty string.
			/// </summary>
			internal string GetTextFormulaText(int column, int row)
			{
				if (conditionType == FormatConditionType.CellValue || conditionType == FormatConditionType.Expression || conditionType == FormatConditionType.TextString || conditionType == FormatConditionType.BlanksCondition || conditionType == FormatConditionType.TimePeriod || conditionType == FormatConditionType.NoBlanksCondition || conditionType == FormatConditionType.ErrorsCondition || conditionType == FormatConditionType.NoErrorsCondition)
				{
					return BuildFormula(firstFormula.GetFormula(), column, row, false).ToString();
				}

				return string.Empty;
			}

			/// <summary>
			/// Only cell-value rules expose a second formula here, the upper bound of Between and
			/// NotBetween.
			/// </summary>
			internal string GetSecondFormulaText(int column, int row)
			{
				if (conditionType == FormatConditionType.CellValue)
				{
					return BuildFormula(secondFormula.GetFormula(), column, row, false).ToString();
				}

				return string.Empty;
			}

			/// <summary>
			/// Writes the formula into the sheet's shared text buffer and returns that buffer, so
			/// the result is only valid until the next call; the text getters above call ToString
			/// at once. A null formula, or nothing written, returns TagTable.Empty.
			/// </summary>
			internal TagTable BuildFormula(BondFunctions.Argument formula, int column, int row, bool omitEquals)
			{
				Worksheet sheet = owner.GetWorksheet();
				FeatureFlags flags = sheet.Flags;
				// Clearing first keeps text from an earlier call out of this result.
				flags.TextBuffer.SetLength(0);
				if (formula != null)
				{
					formula.GetNodeKind();
					if (!omitEquals)
					{
						flags.TextBuffer.Append('=');
					}

					if (formula != null)
					{
						ReferenceStyle rs;
						// With omitEquals the text has no leading '=' and always uses A1
						// references; otherwise it gets '=' and the sheet's current reference
						// style.
						if (omitEquals)
						{
							rs = ReferenceStyle.A1;
						}
						else
						{
							rs = flags.GetReferenceStyle();
						}

						flags.Compiler.WriteRangeToken(ref flags.Compiler.GetFrame().Values, sheet, column, row, formula, rs, ref flags.TextBuffer);
					}

					// When omitEquals is false the '=' already makes the length nonzero, so the
					// empty result can only come back for a null formula or an omitEquals call
					// that wrote nothing.
					if (flags.TextBuffer.Length() != 0)
					{
						return flags.TextBuffer;
					}
				}

				return TagTable.Empty;
			}

			/// <summary>
			/// Returns the literal text of a TextString rule, held in the second formula slot. Any
			/// other type, a missing second formula, or a node that is not a string literal gives
			/// TagTable.Empty.
			/// </summary>
			internal TagTable GetTextValue()
			{
				if (conditionType == FormatConditionType.TextString)
				{
					BondFunctions.Argument node = secondFormula.GetFormula();
					if (node != null)
					{
						BondFunctions.CalcKind.NodeKind kind = node.GetNodeKind();
						if (kind == BondFunctions.CalcKind.NodeKind.StringLiteral)
						{
							return ((BondFunctions.StringLiteral)node).GetText();
						}
					}
				}

				return TagTable.Empty;
			}

			internal string GetValueText()
			{
				return GetTextValue().ToString();
			}

			/// <summary>
			/// Creates the id lazily as an upper-case GUID wrapped in braces and caches it. Because
			/// it is cached, the x14:id written by WriteRule and the id written by WriteX14Rule
			/// hold the same string for a given rule.
			/// </summary>
			internal string GetGuid()
			{
				if (ruleGuid == null)
				{
					ruleGuid = ("{" + Guid.NewGuid().ToString().ToUpperInvariant()) + "}";
				}

				return ruleGuid;
			}

			/// <summary>
			/// Merges this rule's font settings into the caller's values. Each attribute is applied
			/// only if the rule defines it and its bit is still set in dxfMask; the bit is then
			/// cleared, so a later call with the same mask leaves that attribute alone and the
			/// first rule to set it wins.
			/// </summary>
			internal void ApplyFontFormat(ref ChartLayout.FontFlags dxfMask, ref ChartLayout.FontFlags newmask, ref UnderlineStyle underlineStyle, 
				ref Color fontColor, ref bool hasFontColor)
			{
				ChartLayout font = GetFontFormat();
				if (font != null)
				{
					if (font.HasBold() && (dxfMask & ChartLayout.FontFlags.BoldMask) != 0)
					{
						if (font.IsBold())
						{
							newmask |= ChartLayout.FontFlags.Bold;
						}
						else
						{
							// An explicit "not bold" in the rule clears the bit rather than
							// leaving the base value, so the rule can switch bold off as well as
							// on.
							newmask &= ~ChartLayout.FontFlags.Bold;
						}

						dxfMask &= ~ChartLayout.FontFlags.BoldMask;
					}

					if (font.HasItalic() && (dxfMask & ChartLayout.FontFlags.ItalicMask) != 0)
					{
						if (font.IsItalic())
						{
							newmask |= ChartLayout.FontFlags.Italic;
						}
						else
						{
							newmask &= ~ChartLayout.FontFlags.Italic;
						}

						dxfMask &= ~ChartLayout.FontFlags.ItalicMask;
					}

					if (font.HasStrikethrough() && (dxfMask & ChartLayout.FontFlags.StrikethroughMask) != 0)
					{
						if (font.IsStrikethrough())
						{
							newmask |= ChartLayout.FontFlags.Strikethrough;
						}
						else
						{
							newmask &= ~ChartLayout.FontFlags.Strikethrough;
						}

						dxfMask &= ~ChartLayout.FontFlags.StrikethroughMask;
					}

					if (font.HasUnderline() && (dxfMask & ChartLayout.FontFlags.UnderlineMask) != 0)
					{
						underlineStyle = font.GetUnderlineStyle();
						dxfMask &= ~ChartLayout.FontFlags.UnderlineMask;
					}

					if (font.HasColor() && (dxfMask & ChartLayout.FontFlags.ColorMask) != 0)
					{
						// The color is resolved to a concrete value here, and hasFontColor tells
						// the caller that fontColor now holds one.
						fontColor = font.GetColor().Resolve(GetColorContext(), true);
						hasFontColor = true;
						dxfMask &= ~ChartLayout.FontFlags.ColorMask;
					}
				}
			}

			/// <summary>
			/// Takes this rule's number format only while pending is true and the rule has one;
			/// pending is then cleared, so the first rule with a format wins.
			/// </summary>
			internal void CopyFormatIfSet(ref bool pending, ref Format format)
			{
				if (pending)
				{
					Format ownFormat = GetFormat();
					if (ownFormat != null)
					{
						format = ownFormat;
						pending = false;
					}
				}
			}

			/// <summary>
			/// Merges this rule's fill into the caller's values, using flags to mark which parts
			/// are still open. A color scale supplies the whole fill and returns before the rule's
			/// own interior is read.
			/// </summary>
			internal void ApplyInterior(CellContext context, ref InteriorFormat.InteriorFlags flags, ref SpreadsheetGear.Pattern pattern, ref Color color, ref Color patternColor, ref InteriorFormat.GradientData gradient)
			{
				RuleExtension.IColorScaleHost colorScale = GetColorScale();
				if (colorScale != null)
				{
					colorScale.ApplyColor(context, ref flags, ref pattern, ref color);
					return;
				}

				InteriorFormat interior = GetInterior();
				if (interior != null)
				{
					// wantsPattern is captured before the pattern step clears its bit, so the
					// color step below still knows the caller asked for a pattern.
					bool wantsPattern = (flags & InteriorFormat.InteriorFlags.Pattern) != 0;
					if (wantsPattern && interior.HasPattern())
					{
						SpreadsheetGear.Pattern ownPattern = GetPattern();
						if (ownPattern != 0)
						{
							pattern = ownPattern;
							// A gradient fill replaces everything, so all flags are cleared and
							// the color and pattern-color steps below are skipped.
							if (interior.GetGradient() != null)
							{
								gradient = interior.GetGradient();
								flags = InteriorFormat.InteriorFlags.None;
							}
							else
							{
								flags &= ~InteriorFormat.InteriorFlags.Pattern;
							}
						}
					}

					if ((flags & InteriorFormat.InteriorFlags.Color) != 0)
					{
						if (interior.HasColor())
						{
							ColorSelection fill = interior.GetColor();
							if (!fill.IsEmpty())
							{
								// A fill color with no pattern chosen yet forces a solid pattern,
								// otherwise the color would not show.
								if (wantsPattern && pattern == 0)
								{
									pattern = SpreadsheetGear.Pattern.Solid;
								}

								color = fill.Resolve(GetColorContext(), false);
							}
							else if (wantsPattern)
							{
								// An empty fill color while a pattern is wanted sets the pattern
								// to None, leaving the cell unfilled.
								pattern = SpreadsheetGear.Pattern.None;
							}

							flags &= ~InteriorFormat.InteriorFlags.Color;
						}
						else if (interior.HasPattern() && color.IsEmptyOrTransparent)
						{
							// When the rule has a pattern but no color and nothing has supplied a
							// color yet, an automatic color falls back to the window background.
							if (interior.GetColor().IsAutomatic())
							{
								color = SpreadsheetGear.SystemColors.Window;
							}
						}
					}

					if ((flags & InteriorFormat.InteriorFlags.PatternColor) != 0)
					{
						if (interior.HasPatternColor())
						{
							// The return skips the automatic pattern-color fallback below once an
							// explicit pattern color has been applied.
							patternColor = interior.GetPatternColor().Resolve(GetColorContext(), true);
							flags &= ~InteriorFormat.InteriorFlags.PatternColor;
							return;
						}

						if (interior.HasPattern() && patternColor.IsEmptyOrTransparent)
						{
							if (interior.GetPatternColor().IsAutomatic())
							{
								// Mirrors the background fallback: an automatic pattern color with
								// nothing set yet becomes the window text color.
								patternColor = SpreadsheetGear.SystemColors.WindowText;
							}
						}
					}
				}
			}

			/// <summary>
			/// Resolves the rule's pattern, then applies the top and bottom borders when the rule
			/// defines them and their bits are still open in dxfMask, clearing each bit and setting
			/// its has-flag.
			/// </summary>
			internal void ApplyBorderOffsets(ref StyleTable.BorderMask dxfMask, ref CellBorder topBorder, ref bool hasTopBorder, ref CellBorder bottomBorder, ref bool hasBottomBorder, ref SpreadsheetGear.Pattern formatConditionPattern)
			{
				ResolvePattern(ref formatConditionPattern);
				if (HasTopBorder() && (dxfMask & StyleTable.BorderMask.Top) != 0)
				{
					topBorder = new CellBorder(GetTopBorderStyle(), GetTopBorderColor());
					dxfMask &= ~StyleTable.BorderMask.Top;
					hasTopBorder = true;
				}

				if (HasBottomBorder() && (dxfMask & StyleTable.BorderMask.Bottom) != 0)
				{
					bottomBorder = new CellBorder(GetBottomBorderStyle(), GetBottomBorderColor());
					dxfMask &= ~StyleTable.BorderMask.Bottom;
					hasBottomBorder = true;
				}
			}

			/// <summary>
			/// Same contract as ApplyBorderOffsets, for the left border only.
			/// </summary>
			internal void ApplyPatternOffsets(ref StyleTable.BorderMask dxfMask, ref CellBorder border, ref bool hasBorder, ref SpreadsheetGear.Pattern formatConditionPattern)
			{
				ResolvePattern(ref formatConditionPattern);
				if (HasLeftBorder() && (dxfMask & StyleTable.BorderMask.Left) != 0)
				{
					border = new CellBorder(GetLeftBorderStyle(), GetLeftBorderColor());
					dxfMask &= ~StyleTable.BorderMask.Left;
					hasBorder = true;
				}
			}

			/// <summary>
			/// Same contract as ApplyBorderOffsets, for the right border only.
			/// </summary>
			internal void ApplyAltOffsets(ref StyleTable.BorderMask dxfMask, ref CellBorder border, ref bool hasBorder, ref SpreadsheetGear.Pattern formatConditionPattern)
			{
				ResolvePattern(ref formatConditionPattern);
				if (HasRightBorder() && (dxfMask & StyleTable.BorderMask.Right) != 0)
				{
					border = new CellBorder(GetRightBorderStyle(), GetRightBorderColor());
					dxfMask &= ~StyleTable.BorderMask.Right;
					hasBorder = true;
				}
			}

			/// <summary>
			/// Chooses the pattern in priority order: a color scale always gives Solid, then the
			/// rule's own pattern, then the data bar setting; with none of these the value passed
			/// in is kept.
			/// </summary>
			private void ResolvePattern(ref SpreadsheetGear.Pattern formatConditionPattern)
			{
				if (GetColorScale() != null)
				{
					formatConditionPattern = SpreadsheetGear.Pattern.Solid;
					return;
				}

				if (HasPattern())
				{
					formatConditionPattern = GetPattern();
					return;
				}

				if (IsDataBar())
				{
					// A data bar with a color turns the pattern solid only when none is set yet
					// (zero); a bar with an empty color sets None.
					if (!GetDataBarColor().IsEmpty())
					{
						if (formatConditionPattern == 0)
						{
							formatConditionPattern = SpreadsheetGear.Pattern.Solid;
						}
					}
					else
					{
						formatConditionPattern = SpreadsheetGear.Pattern.None;
					}

					return;
				}
			}

			/// <summary>
			/// Combines the type, operators, time period and stopIfTrue, then the format, formulas
			/// and handler when present. stopIfTrue maps to 2 or 3, so both states add a nonzero
			/// value.
			/// </summary>
			public override int GetHashCode()
			{
				int num = HashOps.Combine((int)conditionType, (int)formatOperator, (int)containsOperator, (int)timePeriod, (!stopIfTrue) ? 2 : 3);
				if (differentialFormat != null)
				{
					num = HashOps.Combine(num, differentialFormat.GetHashCode());
				}

				if (firstFormula.GetFormula() != null)
				{
					num = HashOps.Combine(num, firstFormula.GetFormula().GetHashCode());
				}

				if (secondFormula.GetFormula() != null)
				{
					num = HashOps.Combine(num, secondFormula.GetFormula().GetHashCode());
				}

				if (typeHandler != null)
				{
					num = HashOps.Combine(num, typeHandler.GetHashCode());
				}

				return num;
			}

			/// <summary>
			/// Compares rule definitions. Format and formulas must be the same objects, not just
			/// equal ones. Priority is ignored when sameCollection is true, and a null handler on
			/// the other rule counts as matching.
			/// </summary>
			internal bool IsSameAs(ConditionalFormatKey other, bool sameCollection)
			{
				return object.ReferenceEquals(other.differentialFormat, differentialFormat) && object.ReferenceEquals(other.firstFormula.GetFormula(), firstFormula.GetFormula()) && object.ReferenceEquals(other.secondFormula.GetFormula(), secondFormula.GetFormula()) && (sameCollection || other.priority == priority) && other.stopIfTrue == stopIfTrue && other.formatOperator == formatOperator && other.containsOperator == containsOperator && other.timePeriod == timePeriod && other.conditionType == conditionType && (other.typeHandler == null || other.typeHandler.IsSameAs(typeHandler));
			}

			/// <summary>
			/// True when type, both operators, time period and both formula references all equal
			/// the arguments; format, priority and stopIfTrue are not compared.
			/// </summary>
			internal bool MatchesDefinition(FormatConditionType type, FormatConditionOperator formatConditionOperator, ContainsOperator containsOperator, TimePeriods timePeriod, BondFunctions.Argument formula1, BondFunctions.Argument formula2)
			{
				return conditionType == type && formatOperator == formatConditionOperator && this.containsOperator == containsOperator && this.timePeriod == timePeriod && object.ReferenceEquals(firstFormula.GetFormula(), formula1) && object.ReferenceEquals(secondFormula.GetFormula(), formula2);
			}

			internal void ResetTypeHandler()
			{
				if (typeHandler != null)
				{
					typeHandler.Reset();
				}
			}

			/// <summary>
			/// The type is set first so its handler exists before the formulas change.
			/// </summary>
			internal void SetDefinition(FormatConditionType type, FormatConditionOperator formatConditionOperator, ContainsOperator containsOperator, TimePeriods timePeriod, BondFunctions.Argument formula1, BondFunctions.Argument formula2)
			{
				SetConditionType(type);
				formatOperator = formatConditionOperator;
				this.containsOperator = containsOperator;
				this.timePeriod = timePeriod;
				SetFormulas(formula1, formula2);
			}

			/// <summary>
			/// Does nothing when the type is unchanged, so the current handler and its settings
			/// survive. Otherwise it builds the handler for the new type; types not listed get no
			/// handler and an empty rule mask.
			/// </summary>
			private void SetConditionType(FormatConditionType type)
			{
				if (conditionType != type)
				{
					RuleMask mask = RuleMask.None;
					RuleExtension handler = null;
					conditionType = type;
					switch (conditionType)
					{
					case FormatConditionType.AboveAverageCondition:
					{
						handler = new RuleExtension.AboveAverageRule(this);
						break;
					}
					case FormatConditionType.ColorScale:
					{
						handler = new RuleExtension.IColorScaleHost(this);
						mask = RuleMask.ColorScale;
						break;
					}
					case FormatConditionType.Databar:
					{
						handler = new RuleExtension.DataBarRule(this);
						mask = RuleMask.DataBar;
						break;
					}
					case FormatConditionType.IconSets:
					{
						handler = new RuleExtension.IconSetRule(this);
						mask = RuleMask.IconSet;
						break;
					}
					case FormatConditionType.Top10:
					{
						handler = new RuleExtension.Top10Rule(this);
						break;
					}
					case FormatConditionType.UniqueValues:
					{
						handler = new RuleExtension.UniqueValuesRule(this);
						break;
					}
					}

					// The old handler is detached before it is replaced.
					if (typeHandler != null)
					{
						typeHandler.Detach();
					}

					typeHandler = handler;
					SetRuleMask(mask, RuleMask.All);
				}
			}

			/// <summary>
			/// Parses both formula strings for the current type, operators and time period and
			/// stores them through SetFormulas.
			/// </summary>
			internal void SaveFormulas(string formula1, string formula2, SaveSettings options)
			{
				Worksheet sheet = GetSheet();
				BondFunctions.Argument leftRule = null;
				BondFunctions.Argument rightRule = null;
				try
				{
					sheet.FormulaParser.ParseConditionalFormattingFormula(conditionType, formatOperator, containsOperator, timePeriod, formula1, formula2, null, options, out leftRule, out rightRule);
					SetFormulas(leftRule, rightRule);
				}
				finally
				{
					// The finally block releases the parsed nodes even when parsing or storing
					// throws; on success they are released after the slots have been given them.
					if (leftRule != null)
					{
						leftRule.Release(sheet.GetFormulaCompiler());
					}

					if (rightRule != null)
					{
						rightRule.Release(sheet.GetFormulaCompiler());
					}
				}
			}

			/// <summary>
			/// When both references are already the ones stored, nothing happens and the owner is
			/// not notified.
			/// </summary>
			internal void SetFormulas(BondFunctions.Argument leftRule, BondFunctions.Argument rightRule)
			{
				if (!object.ReferenceEquals(firstFormula.GetFormula(), leftRule) || !object.ReferenceEquals(secondFormula.GetFormula(), rightRule))
				{
					// The owner hears about the change before either slot is replaced.
					owner.OnFormulasChanging();
					FormulaCompiler compiler = owner.GetWorksheet().GetFormulaCompiler();
					firstFormula.SetFormula(compiler, leftRule);
					secondFormula.SetFormula(compiler, rightRule);
				}
			}

			/// <summary>
			/// Moves this rule to the owner's next priority value.
			/// </summary>
			internal void UpdatePriority()
			{
				priority = owner.NextPriority();
			}

			internal void MarkDirty()
			{
				GetParent().OnChanged(NameChangeKind.Modified);
			}

			/// <summary>
			/// Reads a rule element: attributes first, then children, with the column and row bases
			/// used to parse formulas relative to the range. Result starts true, and the callbacks
			/// on the state object can set it false.
			/// </summary>
			internal bool ReadRule(ChartXmlReader reader, int columnBase, int rowBase)
			{
				ConditionalFormatKey.RuleReadState state = new ConditionalFormatKey.RuleReadState();
				state.Reader = reader;
				state.Key = this;
				state.ColumnBase = columnBase;
				state.RowBase = rowBase;
				state.Result = true;
				state.Reader.ReadAttributes(new ReadCallback(state.ReadAttribute));
				// FormulaIndex is reset before the children are read, where the formula elements
				// appear.
				state.FormulaIndex = 0;
				state.Reader.ReadChildren(new ReadCallback(state.ReadChild));
				return state.Result;
			}

			/// <summary>
			/// Reads the attributes of an x14 rule body. When no matching attribute is found, the
			/// read still succeeds only if this rule already has an id, and hasGuid reports that
			/// case.
			/// </summary>
			internal bool ReadRuleBody(ChartXmlReader reader, out bool hasGuid)
			{
				ConditionalFormatKey.RuleBodyState state = new ConditionalFormatKey.RuleBodyState();
				state.Reader = reader;
				state.Key = this;
				hasGuid = false;
				state.Result = true;
				state.Found = false;
				state.Reader.ReadAttributes(new ReadCallback(state.ReadAttribute));
				if (!state.Found)
				{
					if (ruleGuid != null)
					{
						hasGuid = true;
					}
					else
					{
						state.Result = false;
					}
				}

				return state.Result;
			}

			/// <summary>
			/// Collects up to two formula strings from elements in the main, x14 and xm namespaces;
			/// a formula that is not found stays null.
			/// </summary>
			internal bool ReadFormulaStrings(ChartXmlReader reader, out string formula1, out string formula2)
			{
				ConditionalFormatKey.FormulaStringsState state = new ConditionalFormatKey.FormulaStringsState();
				state.Reader = reader;
				state.Key = this;
				state.Result = true;
				state.Index = 0;
				state.First = null;
				state.Second = null;
				state.Reader.ReadElements(new string[] { XmlNamespaces.Main, XmlNamespaces.X14, XmlNamespaces.Xm }, new ReadCallback(state.ReadElement));
				formula1 = state.First;
				formula2 = state.Second;
				return state.Result;
			}

			/// <summary>
			/// Maps the XML type attribute onto a condition type. An unknown value is reported and
			/// leaves the type as it was, and the method returns true in every case.
			/// </summary>
			private bool ReadType(ChartXmlReader node)
			{
				bool result = true;
				switch (node.GetValue())
				{
				case "expression":
					SetConditionType(FormatConditionType.Expression);
					break;
				case "cellIs":
					SetConditionType(FormatConditionType.CellValue);
					break;
				case "colorScale":
					SetConditionType(FormatConditionType.ColorScale);
					break;
				case "dataBar":
					SetConditionType(FormatConditionType.Databar);
					break;
				case "iconSet":
					SetConditionType(FormatConditionType.IconSets);
					break;
				case "top10":
					SetConditionType(FormatConditionType.Top10);
					break;
				case "uniqueValues":
					// uniqueValues and duplicateValues share one condition type; only the
					// handler's DupeUnique setting tells them apart.
					SetConditionType(FormatConditionType.UniqueValues);
					GetUniqueValuesRule().SetDupeUnique(DupeUnique.Unique);
					break;
				case "duplicateValues":
					SetConditionType(FormatConditionType.UniqueValues);
					GetUniqueValuesRule().SetDupeUnique(DupeUnique.Duplicate);
					break;
				// All four text tests map to TextString; which test applies comes from the
				// operator attribute, read by ReadOperator.
				case "containsText":
				case "notContainsText":
				case "beginsWith":
				case "endsWith":
					SetConditionType(FormatConditionType.TextString);
					break;
				case "containsBlanks":
					SetConditionType(FormatConditionType.BlanksCondition);
					break;
				case "notContainsBlanks":
					SetConditionType(FormatConditionType.NoBlanksCondition);
					break;
				case "containsErrors":
					SetConditionType(FormatConditionType.ErrorsCondition);
					break;
				case "notContainsErrors":
					SetConditionType(FormatConditionType.NoErrorsCondition);
					break;
				case "timePeriod":
					SetConditionType(FormatConditionType.TimePeriod);
					break;
				case "aboveAverage":
					SetConditionType(FormatConditionType.AboveAverageCondition);
					break;
				default:
					node.ReportUnexpected();
					break;
				}
				return result;
			}

			/// <summary>
			/// The same operator attribute fills formatOperator for comparison rules and
			/// containsOperator for text rules; an unknown value is reported and changes neither.
			/// </summary>
			private void ReadOperator(ChartXmlReader node)
			{
				switch (node.GetValue())
				{
				case "lessThan":
					formatOperator = FormatConditionOperator.Less;
					break;
				case "lessThanOrEqual":
					formatOperator = FormatConditionOperator.LessEqual;
					break;
				case "equal":
					formatOperator = FormatConditionOperator.Equal;
					break;
				case "notEqual":
					formatOperator = FormatConditionOperator.NotEqual;
					break;
				case "greaterThanOrEqual":
					formatOperator = FormatConditionOperator.GreaterEqual;
					break;
				case "greaterThan":
					formatOperator = FormatConditionOperator.Greater;
					break;
				case "between":
					formatOperator = FormatConditionOperator.Between;
					break;
				case "notBetween":
					formatOperator = FormatConditionOperator.NotBetween;
					break;
				case "containsText":
					containsOperator = ContainsOperator.Contains;
					break;
				case "notContains":
					containsOperator = ContainsOperator.DoesNotContain;
					break;
				case "beginsWith":
					containsOperator = ContainsOperator.BeginsWith;
					break;
				case "endsWith":
					containsOperator = ContainsOperator.EndsWith;
					break;
				default:
					node.ReportUnexpected();
					break;
				}
			}

			/// <summary>
			/// Maps the timePeriod attribute onto a TimePeriods value; an unknown value is reported
			/// and the current value is kept.
			/// </summary>
			private void ReadTimePeriod(ChartXmlReader node)
			{
				switch (node.GetValue())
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
					node.ReportUnexpected();
					break;
				}
			}

			private void ReadFormulaInfo(ChartXmlReader node, int operatorIndex, int columnBase, int rowBase)
			{
				ParseFormula(node, operatorIndex, columnBase, rowBase, node.ReadElementString());
			}

			/// <summary>
			/// Parses formula text relative to the given column and row base and stores it in a
			/// formula slot.
			/// </summary>
			internal void ParseFormula(ChartXmlReader node, int operatorIndex, int columnBase, int rowBase, string formulaText)
			{
				Worksheet sheet = owner.GetWorksheet();
				FormulaCompiler compiler = sheet.GetFormulaCompiler();
				// Index 1 selects the first formula; any other index, including 0 and 2, selects
				// the second.
				BondFunctions.FormulaSlot slot = (operatorIndex != 1) ? secondFormula : firstFormula;
				slot.SetFormula(compiler, sheet.FormulaParser.ParseConditionalFormattingFormula(conditionType, formatOperator, formulaText, operatorIndex, columnBase, rowBase, true, false, node.GetContext()));
				// As in SaveFormulas, the parsed node is released once the slot has been given it.
				slot.GetFormula().Release(compiler);
			}

			/// <summary>
			/// Reads the attribute value as a cell reference and stores the resulting node in the
			/// second formula slot.
			/// </summary>
			private void ReadFormulaText(ChartXmlReader node)
			{
				string value = node.GetValue();
				Worksheet sheet = owner.GetWorksheet();
				FeatureFlags flags = sheet.Flags;
				FormulaCompiler compiler = sheet.GetFormulaCompiler();
				flags.InputBuffer.Assign(value);
				BondFunctions.Argument formula = compiler.AddNode(compiler.CreateCellReference(ref flags.InputBuffer, sheet.Book));
				secondFormula.SetFormula(compiler, formula);
			}

			private void ReadChildElements(ChartXmlReader node)
			{
				ConditionalFormatKey.ChildElementsState state = new ConditionalFormatKey.ChildElementsState();
				state.Reader = node;
				state.Key = this;
				state.Reader.ReadChildren(new ReadCallback(state.ReadChild));
			}

			/// <summary>
			/// Writes the main cfRule element. The attributes come first, in a fixed order: type,
			/// dxfId when a format exists, priority, stopIfTrue only when true, then operator, time
			/// period and type-specific extras. Formula children follow, then the handler's own
			/// XML.
			/// </summary>
			internal void WriteRule(ChartXmlWriter gear, ConditionalFormatKey.XmlMode mode, int columnBase, int rowBase)
			{
				gear.XmlStartElement("cfRule");
				WriteTypeAttribute(gear);
				if (differentialFormat != null)
				{
					gear.XmlWriteAttribute("dxfId", differentialFormat.GetIndex());
				}

				gear.XmlWriteAttribute("priority", priority);
				if (stopIfTrue)
				{
					gear.XmlWriteAttribute("stopIfTrue", stopIfTrue);
				}

				WriteOperatorAttribute(gear);
				WriteTimePeriodAttribute(gear);
				WriteExtraAttributes(gear);
				switch (conditionType)
				{
				case FormatConditionType.CellValue:
				{
					WriteFormula(gear, firstFormula, null, "formula", columnBase, rowBase);
					// Only Between and NotBetween write the second formula; other comparisons have
					// a single operand.
					if (formatOperator == FormatConditionOperator.Between || formatOperator == FormatConditionOperator.NotBetween)
					{
						WriteFormula(gear, secondFormula, null, "formula", columnBase, rowBase);
					}

					break;
				}
				case FormatConditionType.Expression:
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
				case FormatConditionType.TextString:
				case FormatConditionType.BlanksCondition:
				case FormatConditionType.TimePeriod:
				case FormatConditionType.NoBlanksCondition:
				case FormatConditionType.ErrorsCondition:
				case FormatConditionType.NoErrorsCondition:
				{
					WriteFormula(gear, firstFormula, null, "formula", columnBase, rowBase);
					break;
				}
				}

				// Ranking, uniqueness and average rules write no formula above, so their settings
				// come only from the handler here.
				if (typeHandler != null)
				{
					typeHandler.WriteXml(gear);
				}

				// XmlMode is tested as flags here. When the X14 bit is set, an extLst is added
				// that holds this rule's id, so the main record can be tied to the x14 record
				// written by WriteX14Rule.
				if ((mode & ConditionalFormatKey.XmlMode.X14) != 0)
				{
					gear.XmlStartElement("extLst");
					gear.XmlStartElement("ext");
					gear.GetXmlWriter().WriteAttributeString("xmlns", "x14", null, XmlNamespaces.X14);
					gear.XmlWriteStringAttribute("uri", "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}");
					gear.XmlWritePrefixedAttribute("x14", "id", GetGuid());
					gear.XmlEndElement();
					gear.XmlEndElement();
				}

				gear.XmlEndElement();
			}

			/// <summary>
			/// Writes the x14 form of the rule under the x14 prefix, always with the cached id
			/// attribute.
			/// </summary>
			internal void WriteX14Rule(ChartXmlWriter gear, ConditionalFormatKey.XmlMode mode, int columnBase, int rowBase)
			{
				gear.XmlStartElementWithNameSpace("x14", "cfRule");
				WriteTypeAttribute(gear);
				// Priority, stopIfTrue, operator and time period are written only when mode is
				// exactly X14, not merely when its bit is set.
				bool flag = mode == ConditionalFormatKey.XmlMode.X14;
				if (flag)
				{
					gear.XmlWriteAttribute("priority", priority);
					if (stopIfTrue)
					{
						gear.XmlWriteAttribute("stopIfTrue", stopIfTrue);
					}

					WriteOperatorAttribute(gear);
					WriteTimePeriodAttribute(gear);
				}

				gear.XmlWriteStringAttribute("id", GetGuid());
				switch (conditionType)
				{
				case FormatConditionType.TextString:
				{
					// Text rules write both formulas as xm:f and their differential format inline
					// under the x14 prefix.
					WriteFormula(gear, firstFormula, "xm", "f", columnBase, rowBase);
					WriteFormula(gear, secondFormula, "xm", "f", columnBase, rowBase);
					if (differentialFormat != null)
					{
						differentialFormat.WriteXml(gear, "x14");
					}

					break;
				}
				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.IconSets:
				{
					// activePresent and the gating formula are written only in exact X14 mode.
					if (flag)
					{
						if (firstFormula.GetFormula() != null)
						{
							gear.XmlWriteAttribute("activePresent", true);
						}

						WriteFormula(gear, firstFormula, "xm", "f", columnBase, rowBase);
					}

					// These three types always have a handler, because SetConditionType creates
					// one for each of them.
					typeHandler.WriteX14Xml(gear);
					break;
				}
				}

				gear.XmlEndElement();
			}
		}
	}
}
