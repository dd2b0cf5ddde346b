using SpreadsheetGear;

internal partial class Worksheet2
{
	internal partial class RuleComparer
	{
		internal partial class ConditionRuleContainer
		{
			//-----------------------------------------------------------------------
			private void WriteTypeAttribute(XmlWriter writer)
			{
				// The type name is chosen from the condition type held in eof; TextString and
				// UniqueValues need a nested switch because one condition type maps to several
				// names, e.g. TextString with EndsWith gives endsWith.
				string cf_type;
				var condition_type = eof;
				switch (condition_type)
				{
					case FormatConditionType.Expression: cf_type = "expression"; break;
					case FormatConditionType.TextString:
					switch (containsOperator)
					{
						case ContainsOperator.BeginsWith: cf_type = "beginsWith"; break;
						case ContainsOperator.EndsWith: cf_type = "endsWith"; break;
						case ContainsOperator.DoesNotContain: cf_type = "notContainsText"; break;
						default: cf_type = "containsText"; break;
					}
					break;
					case FormatConditionType.ErrorsCondition: cf_type = "containsErrors"; break;
					case FormatConditionType.NoErrorsCondition: cf_type = "notContainsErrors"; break;
					case FormatConditionType.BlanksCondition: cf_type = "containsBlanks"; break;
					case FormatConditionType.NoBlanksCondition: cf_type = "notContainsBlanks"; break;
					case FormatConditionType.TimePeriod: cf_type = "timePeriod"; break;
					case FormatConditionType.AboveAverageCondition: cf_type = "aboveAverage"; break;
					case FormatConditionType.ColorScale: cf_type = "colorScale"; break;
					case FormatConditionType.Databar: cf_type = "dataBar"; break;
					case FormatConditionType.IconSets: cf_type = "iconSet"; break;
					case FormatConditionType.Top10: cf_type = "top10"; break;
					case FormatConditionType.UniqueValues:
					switch (eom().GetDupeUnique())
					{
						case DupeUnique.Duplicate: cf_type = "duplicateValues"; break;
						default: cf_type = "uniqueValues"; break;
					}
					break;
					// CellValue and any condition type not listed above fall through to cellIs.
					default: cf_type = "cellIs"; break;
				}
				// cf_type is assigned on every path, so a type attribute is always written.
				writer.ᜁ("type", cf_type);
			}
			//-----------------------------------------------------------------------
			private void WriteOperatorAttribute(XmlWriter writer)
			{
				// Only CellValue and TextString rules carry an operator; every other type sets
				// cf_op to null and no operator attribute is written.
				string cf_op;

				var condition_type = eof;

				switch (condition_type)
				{
					case FormatConditionType.CellValue:
						switch (cellOperator)
						{
							case FormatConditionOperator.Less: cf_op = "lessThan"; break;
							case FormatConditionOperator.LessEqual: cf_op = "lessThanOrEqual"; break;
							case FormatConditionOperator.Equal: cf_op = "equal"; break;
							case FormatConditionOperator.NotEqual: cf_op = "notEqual"; break;
							case FormatConditionOperator.GreaterEqual: cf_op = "greaterThanOrEqual"; break;
							case FormatConditionOperator.Greater: cf_op = "greaterThan"; break;
							case FormatConditionOperator.Between: cf_op = "between"; break;
							// Any operator not matched above, NotBetween included, yields
							// notBetween.
							default: cf_op = "notBetween"; break;
						}
						break;
					case SpreadsheetGear.FormatConditionType.TextString: 
						switch (containsOperator)
						{
							case SpreadsheetGear.ContainsOperator.BeginsWith: cf_op = "beginsWith"; break;
							case SpreadsheetGear.ContainsOperator.EndsWith: cf_op = "endsWith"; break;
							case SpreadsheetGear.ContainsOperator.DoesNotContain: cf_op = "notContains"; break;
							// Contains, or any operator not listed, yields containsText.
							default: cf_op = "containsText"; break;
						}
						break;
					default: cf_op = null; break;
				}
				if (cf_op != null)
					writer.ᜁ("operator", cf_op);
			}
			//-----------------------------------------------------------------------
			private void WriteTimePeriodAttribute(XmlWriter writer)
			{
				// Stays null unless the rule is a TimePeriod rule, so other rule types write no
				// timePeriod attribute.
				string cf_time_period = null;
				if (eof == FormatConditionType.TimePeriod)
				{
					switch (timePeriod)
					{
						case TimePeriods.Last7Days: cf_time_period = "last7Days"; break;
						case TimePeriods.LastMonth: cf_time_period = "lastMonth"; break;
						case TimePeriods.LastWeek: cf_time_period = "lastWeek"; break;
						case TimePeriods.NextMonth: cf_time_period = "nextMonth"; break;
						case TimePeriods.NextWeek: cf_time_period = "nextWeek"; break;
						case TimePeriods.ThisMonth: cf_time_period = "thisMonth"; break;
						case TimePeriods.ThisWeek: cf_time_period = "thisWeek"; break;
						case TimePeriods.Today: cf_time_period = "today"; break;
						case TimePeriods.Tomorrow: cf_time_period = "tomorrow"; break;
						// Any period not listed above, Yesterday included, maps to yesterday.
						default: cf_time_period = "yesterday"; break;
					}
				}
				if (cf_time_period != null)
					writer.ᜁ("timePeriod", cf_time_period);
			}
			//-----------------------------------------------------------------------
			private void WriteFormula(XmlWriter writer, Calc.FormulaHolder expr, string atttribute, string element, int xf_index, int style)
			{
				// When the holder yields null nothing is written; otherwise the value is converted
				// with the given xf_index and style and written under the attribute and element
				// names passed in.
				var val3 = expr.ᜀ();
				if (val3 != null)
				{
					SparseMap expr_atval = this.ᜀ(val3, xf_index, style, true);
					writer.ᜀ(atttribute, element, ref expr_atval);
				}
			}
			//-----------------------------------------------------------------------
			private void WriteTextAttribute(XmlWriter writer)
			{
				// Only TextString rules carry a text attribute; its value comes from eon().
				if (eof == FormatConditionType.TextString)
				{
					SparseMap text_atval = eon();
					writer.ᜀ("text", ref text_atval);
				}
			}
			//-----------------------------------------------------------------------
			private static global::CellFormat DecodeBorderEdge(int colors, int color_shift, int styles, int style_shift)
			{
				// Takes a 7-bit color index and a 4-bit line style from packed words. Example:
				// colors = 1280, color_shift = 7 gives (1280 >> 7) & 127 = 10, kept; an index of 3
				// or 70 is replaced by 64. styles = 0x21, style_shift = 4 gives 2.
				int line_idx = (colors >> color_shift) & 127;
				if (line_idx < 8 || line_idx >= 64)
					line_idx = 64;
				return new global::CellFormat((CellFlag)((styles >> style_shift) & 15), ColorValue.ᜂ(line_idx));
			}
			//-----------------------------------------------------------------------
			private void ResolveFormula(out Calc.FormulaEvaluator.EvalResult result, Calc.EvalResult expr)
			{
				// A null expression gives a default result, whose length WriteRule then writes as
				// the formula size; the second output of the evaluation call is discarded.
				if (expr != null)
				{
					Calc.FormulaEvaluator.EvalResult dummy;
					worksheetAccessor.Sheet().fgv().ᜀ(expr, false, true, out result, out dummy);
				}
				else
					result = default(Calc.FormulaEvaluator.EvalResult);
			}
			//-----------------------------------------------------------------------
			private void ReadRule(BiffWriter reader)
			{
				// Reads fields in the same order WriteRule writes them: type, operator, two
				// formula lengths, the flag word, then the optional font, border and fill blocks,
				// then the formula bytes.
				this.ᜀ((FormatConditionType)reader.fzk());
				cellOperator = (FormatConditionOperator)reader.fzk();
				eor();
				hasFormat = true;

				// These two values are used as the byte counts of the first and second formula at
				// the end of the method; zero means that formula is absent.
				int firstPartAtRow = reader.ᜠ();
				int firstPartAtCol = reader.ᜠ();

				// Bits 0x04000000, 0x10000000 and 0x20000000 announce the font, border and fill
				// blocks; a cleared bit in 0x400-0x2000 or 0x10000-0x40000 means that border edge
				// or fill part is present.
				var nVarFlags = reader.ᜡ();
				reader.fzh(2);

				// The skips and reads below must match the writer's layout byte for byte, or every
				// later field, including the formulas, is read from the wrong offset.
				if ((nVarFlags & 0x04000000) != 0)
				{
					reader.fzh(64);
					reader.fzp();
					int rgbf = reader.fzp();
					bool bBold = (rgbf & 0x02) != 0;
					bool bItalic = (rgbf & 0x80) != 0;
					// True when the read value is at least 700, e.g. 700 sets it and 400 clears
					// it.
					bool bStrth = reader.fzo() >= 700;
					reader.ᜠ();
					SpreadsheetGear.UnderlineStyle ufls = (SpreadsheetGear.UnderlineStyle)(reader.fzp() & 0x0003);
					int iFontColorIndex = reader.fzp();
					reader.fzh(4);
					int rgbt = reader.fzp();
					// In rgbt a cleared bit means the matching setting applies: bit 0x02 for the
					// first group, 0x80 for italic.
					bool bDisBoldI = (rgbt & 0x02) == 0;
					bool bDisIitalic = (rgbt & 0x80) == 0;
					reader.fzh(4);
					bool bDisUline = reader.fzp() == 0;
					reader.fzh(16);
					reader.ᜠ();
					FontData font = EnsureFont();

					// The same four calls as SetBoldFont and SetFontBoldFlag make, applied only
					// when the record marks the setting present.
					if (bDisBoldI)
					{
						font.ᜉ(bStrth);
						font.ᜊ(bBold);
						font.ᜐ(true);
						font.ᜑ(true);
					}
					if (bDisIitalic)
					{
						font.ᜍ(bItalic);
						font.__n6235e2d6b703075f237d6e78(true);
					}
					if (bDisUline)
					{
						font.ᜁ(ufls);
						font.gyf(true);
					}
					// -1 means no font color; any other value outside 8-63 is stored as 64, e.g.
					// 32767 from WriteRule becomes 64.
					if (iFontColorIndex != -1)
					{
                        if (iFontColorIndex < 8 || iFontColorIndex > 63)
							iFontColorIndex = 64;
						font.ᜀ(ColorValue.ᜂ(iFontColorIndex));
						font.gyd(true);
					}
				}
				if ((nVarFlags & 0x10000000) != 0)
				{
					int lineStyles = reader.ᜠ();
					int grbit = reader.fzp();
					reader.fzh(2);
					BorderData border = EnsureBorder();
					// Each edge is decoded only when its flag bit is clear; edge index, color
					// shift and style shift go 0/0/0, 1/7/4, 2/16/8, 3/23/12, mirroring
					// PackBorderEdge.
					if ((nVarFlags & 0x00000400) == 0)
					{
						border.ᜀ(0, DecodeBorderEdge(grbit, 0, lineStyles, 0));
						border.ᜃ(true);
					}
					if ((nVarFlags & 0x00000800) == 0)
					{
						border.ᜀ(1, DecodeBorderEdge(grbit, 7, lineStyles, 4));
						border.ᜅ(true);
					}
					if ((nVarFlags & 0x00001000) == 0)
					{
						border.ᜀ(2, DecodeBorderEdge(grbit, 16, lineStyles, 8));
						border.ᜂ(true);
					}
					if ((nVarFlags & 0x00002000) == 0)
					{
						border.ᜀ(3, DecodeBorderEdge(grbit, 23, lineStyles, 12));
						border.ᜄ(true);
					}
				}
				if ((nVarFlags & 0x20000000) != 0)
				{
					int icvBF = reader.ᜠ();
					int warstyA = reader.fzo();
					CellFormat2 pattern = EnsureFill();
					// Pattern sits in bits 10-15 of icvBF, e.g. 0x0400 gives 1.
					if ((nVarFlags & 0x00010000) == 0)
					{
						pattern.ᜂ((SpreadsheetGear.Pattern)((icvBF >> 10) & 0x3f));
						pattern.ᜀ(true);
					}
					if ((nVarFlags & 0x00040000) == 0)
					{
						// Foreground sits in bits 7-13 and background in bits 0-6 of warstyA; e.g.
						// 1292 = (10 << 7) | 12 gives foreground 10 and background 12. Values
						// above 63 become 65 for foreground and 64 for background.
						int warstyA_fgcolour = ((warstyA & 0x3F80) >> 7);
                        if (warstyA_fgcolour > 63)
							warstyA_fgcolour = 65;
						pattern.ᜀ(ColorValue.ᜂ(warstyA_fgcolour));
						pattern.ᜁ(true);
					}
					if ((nVarFlags & 0x00020000) == 0)
					{
						int warstyA_bgcolour = warstyA & 0x7F;
						if (warstyA_bgcolour > 63)
							warstyA_bgcolour = 64;
						pattern.ᜁ(ColorValue.ᜂ(warstyA_bgcolour));
						pattern.ᜂ(true);
					}
				}
				// Runs after all blocks are read, so for ColorScale, Databar and IconSets rules
				// the format just read is dropped and ruleFlags are recomputed.
				if (ruleFormat != null)
					ResetFormat();

				EvalContext context = reader.fzf().hsm;
                // Parsed only after the format blocks because the formula bytes come last in the
                // record.
                if (firstPartAtRow != 0)
					formula1.ᜀ(context, context.ᜀ(firstPartAtRow, reader, (Calc.ParseOptions)null, false, false, ParseFlags.ᜁ, reader.fzd(), false, true, false, false));
				if (firstPartAtCol != 0)
					formula2.ᜀ(context, context.ᜀ(firstPartAtCol, reader, (Calc.ParseOptions)null, false, false, ParseFlags.ᜁ, reader.fzd(), false, true, false, false));
			}
			//-----------------------------------------------------------------------
			private void WriteRule(BiffWriter writer)
			{
				// Writes the record read back by ReadRule. Condition types with no direct record
				// form are stored as Expression with a substituted formula.
				var sheet = OwnerSheet();
				var cp = sheet.fgj;
				writer.ᜀ(BiffWriter.RecordPart.ᜑ);

				FormatConditionType serialize_type = eof;
				Calc.EvalResult serialize_expr1 = formula1.ᜀ();
				Calc.EvalResult serialize_expr2 = formula2.ᜀ();
				bool fillDefaultRangeFormulaIfEmpty = false;
				// Text, blank, time-period and error rules keep their first formula and drop the
				// second.
				switch (eof)
				{
					case FormatConditionType.TextString:
					case FormatConditionType.BlanksCondition:
					case FormatConditionType.TimePeriod:
					case FormatConditionType.NoBlanksCondition:
					case FormatConditionType.ErrorsCondition:
					case FormatConditionType.NoErrorsCondition:
						serialize_type = FormatConditionType.Expression;
						serialize_expr2 = null;
						break;
					// Ranking rules take their first formula from rankingSource.BuildFormula and
					// set fillDefaultRangeFormulaIfEmpty.
					case FormatConditionType.AboveAverageCondition:
					case FormatConditionType.UniqueValues:
					case FormatConditionType.Top10:
						serialize_type = FormatConditionType.Expression;
						serialize_expr1 = rankingSource.BuildFormula();
						fillDefaultRangeFormulaIfEmpty = true;
						break;
				}
				writer.fzj((int)serialize_type);
				writer.fzj((int)cellOperator);
				Calc.FormulaEvaluator.EvalResult blk1, blk2;
				// The first formula is resolved and copied into its own array before the second
				// one is resolved, so its bytes are held apart from the second result; both
				// lengths are written here and the bytes only at the end.
				ResolveFormula(out blk2, serialize_expr1);
                if (fillDefaultRangeFormulaIfEmpty)
                    serialize_expr1.ឬ(sheet.fgv());
				byte[] rgceFirstCF = new byte[blk2.ᜁ()];
				if (rgceFirstCF.Length != 0)
					ArrayCopy.ᜀ(blk2.ᜀ(), rgceFirstCF, blk2.ᜁ());
				ResolveFormula(out blk1, serialize_expr2);
				writer.fzn(rgceFirstCF.Length);
				writer.fzn(blk1.ᜁ());

				// Starting flag word; block bits are added and presence bits cleared below, and if
				// nothing changes it is written as 0.
				uint nFlags = 0x803FFFFF;
				var font = FontDataAccessor();
				// The font block is written only when the font's value from ᜠ() is nonzero, which
				// also sets 0x04000000 for ReadRule.
				bool hasFontInfo = font != null && (uint)font.ᜠ() != 0;
				if (hasFontInfo)
					nFlags |= 0x04000000;

				var pattern = FillData();
				// Marks the fill block; 0x20000000 tells ReadRule to read it.
				bool hasBorder = pattern != null && (byte)pattern.ᜇ() != 0;
				bool isNotTransparentBg = false;
				if (hasBorder)
				{
					nFlags |= 0x20000000;

					bool hasPatternStyle, hasForeColor, hasBackColor;
					SpreadsheetGear.Pattern fill_pattern = pattern.ᜄ();
					// Gradient fills mark pattern, foreground and background as present and are
					// later written as Solid.
					if (fill_pattern == SpreadsheetGear.Pattern.LinearGradient || fill_pattern == SpreadsheetGear.Pattern.RectangularGradient)
					{
						isNotTransparentBg = hasPatternStyle = hasForeColor = hasBackColor = true;
					}
					else
					{
						hasPatternStyle = pattern.ᜌ();
						hasForeColor = pattern.ᜍ();
						hasBackColor = pattern.ᜎ();
					}

					// XOR with all ones builds a mask clearing only one bit; a cleared bit means
					// the part is present, matching ReadRule's == 0 checks.
					if (hasPatternStyle) nFlags &= (0xFFFFFFFF ^ 0x00010000);
					if (hasForeColor) nFlags &= (0xFFFFFFFF ^ 0x00040000);
					if (hasBackColor) nFlags &= (0xFFFFFFFF ^ 0x00020000);
				}

				var border = BorderDataAccessor();
				bool hasXLineData = border != null && (ushort)border.ᜌ() != 0;
				if (hasXLineData)
				{
					nFlags |= 0x10000000;
					// Same convention for the four edges: left, right, top, bottom clear 0x400,
					// 0x800, 0x1000, 0x2000.
					if (border.ᜎ()) nFlags &= (0xFFFFFFFF ^ 0x00000400);
					if (border.ᜐ()) nFlags &= (0xFFFFFFFF ^ 0x00000800);
					if (border.ᜍ()) nFlags &= (0xFFFFFFFF ^ 0x00001000);
					if (border.ᜏ()) nFlags &= (0xFFFFFFFF ^ 0x00002000);
				}

				// A word that kept its starting value carries no block or presence bit and is
				// written as 0.
				if (nFlags == 0x803FFFFF) nFlags = 0;

				((BiffSink)writer).ᜁ(nFlags);
				writer.fzo(2);
				if (hasFontInfo)
				{
					writer.fzo(64);
					// Writes -1 when there is no color index, the value ReadRule treats as none.
					writer.fzl(font.ᜥ() ? font.ᜑ() : -1);
					// Bit 2 and bit 128 are the positions ReadRule tests in rgbf.
					int compfont = 0;
					if (font.gyd())
						compfont = 2;
					if (font.gyi())
						compfont |= 128;
					writer.fzl(compfont);
					// Weight 700 or 400 when the setting is present, -1 otherwise; ReadRule
					// compares it against 700.
					writer.fzk(font.ᜡ() ? font.ᜎ() ? 700 : 400 : -1);
					writer.fzn(0xFFFF);
					if (font.ᜨ())
						compfont = (int)font.gym();
					else
						compfont = 255;
					writer.fzl(compfont);
					int fontcolour = -1;

					if (font.ᜤ())
					{
						fontcolour = font.gyg().ᜄ(cp, true);
                        // Indexes outside 8-63 are written as 32767; ReadRule maps that back to
                        // 64.
                        if (fontcolour < 8 || fontcolour > 63)
							fontcolour = 32767;
					}
					writer.fzl(fontcolour);
					writer.fzo(4);

					// Starts all ones and clears bit groups for present settings; ReadRule reads
					// the 0x02 and 0x80 bits of this word as applied when cleared.
					uint comp_flags = 0xFFFFFFFF;

					if (font.ᜢ()) comp_flags &= (0xFFFFFFFF ^ 0x00000003);
					if (font.ᜨ()) comp_flags &= (0xFFFFFFFF ^ 0x00000004);
					if (font.ᜧ()) comp_flags &= (0xFFFFFFFF ^ 0x00000080);
					((BiffSink)writer).ᜁ(comp_flags);
					writer.fzl(1);
					writer.fzl(font.ᜨ() ? 0 : 1);
					writer.fzl(font.ᜢ() ? 0 : 1);
					writer.fzl(1);
					writer.fzo(8);
					writer.fzk(1);
				}

				if (hasXLineData)
				{
					int warstyA = 0;
					int lwAtBorderComp = 0;

					// Packs each present edge: styles at shifts 0, 4, 8, 12 and color indexes at
					// 0, 7, 16, 23, the inverse of DecodeBorderEdge.
					PackBorderEdge(border, ref warstyA, 0, ref lwAtBorderComp, 0, 0, border.ᜎ());
					PackBorderEdge(border, ref warstyA, 4, ref lwAtBorderComp, 7, 1, border.ᜐ());
					PackBorderEdge(border, ref warstyA, 8, ref lwAtBorderComp, 16, 2, border.ᜍ());
					PackBorderEdge(border, ref warstyA, 12, ref lwAtBorderComp, 23, 3, border.ᜏ());
					writer.fzn(warstyA);
					writer.fzl(lwAtBorderComp);
					writer.fzo(2);
				}
				if (hasBorder)
				{
					SpreadsheetGear.Pattern pattern_of_cf = pattern.ᜄ();
					// Defaults 65 and 64 are kept when a color is unset or fails
					// ColorIndexValidator.ᜅ.
					int fg_colour = 65;
					int bg_colour = 64;

                    if (isNotTransparentBg)
					{
						pattern_of_cf = SpreadsheetGear.Pattern.Solid;
						// For gradients the foreground comes from the fill effect's ᜋ() value.
						fg_colour = pattern.ᜃ().ᜋ();
					}
					else
					{
						if (pattern.ᜍ())
						{
							int icv_fg = pattern.ᜅ().ᜄ(cp, false);
							if (ColorIndexValidator.ᜅ(icv_fg))
								fg_colour = icv_fg;
						}
						if (pattern.ᜎ())
						{
							int icv_bg = pattern.ᜆ().ᜄ(cp, true);
							if (ColorIndexValidator.ᜅ(icv_bg))
								bg_colour = icv_bg;
						}
					}
					// The pattern goes in bits 10-15 only when a pattern is set, e.g. a pattern
					// value of 1 gives 1024; otherwise 0.
					writer.fzn(pattern.ᜌ() ? (int)pattern_of_cf << 10 : 0);
					// Background in bits 0-6 and foreground in bits 7-13, the layout ReadRule
					// decodes; e.g. 64 | (65 << 7) = 8384.
					writer.fzn(bg_colour | (fg_colour << 7));
				}

				// Formula bytes come last, in the same order as their lengths earlier in the
				// record.
				writer.ᜀ(rgceFirstCF);
				if (blk1.ᜁ() != 0)
					writer.ᜁ(blk1.ᜀ(), 0, blk1.ᜁ());
				writer.ᜊ();
			}
			//-----------------------------------------------------------------------
			private void PackBorderEdge(BorderData border, ref int lines, int lines_shift, ref int lines_atborder, int lines_atborder_shift, int border_index, bool is_present)
			{
				// Absent edges leave both packed words unchanged, so their bits stay 0.
				if (is_present)
				{
					global::CellFormat border_format = border.ᜀ(border_index);
					lines = lines | ((int)border_format.ᜀ() << lines_shift);
					int border_icv = border_format.ᜁ().ᜄ(OwnerWorkbook(), true);
					lines_atborder =  lines_atborder | (border_icv << lines_atborder_shift);
				}
			}
			//-----------------------------------------------------------------------
			internal void ReleaseResources()
			{
				// Clears both formulas against the sheet's context, then drops ruleFormat and
				// rankingSource after calling dei and Detach on them.
				EvalContext context = worksheetAccessor.Sheet().fgv();
				formula1.ᜀ(context, (Calc.EvalResult)null);
				formula2.ᜀ(context, (Calc.EvalResult)null);
				if (ruleFormat != null)
				{
					ruleFormat.dei(); ruleFormat = null;
				}
				if (rankingSource != null)
				{
					rankingSource.Detach(); rankingSource = null;
				}
			}
			//-----------------------------------------------------------------------
			internal Worksheet2 OwnerSheet()
			{
				return worksheetAccessor.Sheet();
			}
			//-----------------------------------------------------------------------
			internal Workbook2 OwnerWorkbook()
			{
				return OwnerSheet().fgj;
			}

			//-----------------------------------------------------------------------
			private ColorValue ReadBorderColor(BorderData.BorderFlags bit, int idx)
			{
				// Returns ColorValue.gmf when there is no border data or the edge's bit is not set
				// in the mask.
				var cr = BorderDataAccessor();
				return (cr != null && (cr.ᜋ() & bit) != 0) ? cr.ᜀ(idx).ᜁ() : ColorValue.gmf;
			}
			private void WriteBorderColor(BorderData.BorderFlags bit, int idx, ColorValue value)
			{
				// Keeps the edge's existing style when its bit is set and the style is nonzero,
				// otherwise uses CellFlag.ᜁ, so setting only a color still gives a visible style.
				var cr = EnsureBorder();
				var format = CellFlag.ᜁ;
				var mask = cr.ᜋ();
				if ((mask & bit) != 0)
				{
					format = cr.ᜀ(idx).ᜀ();
					if ((int)format == 0)
						format = CellFlag.ᜁ;
				}
				cr.ᜀ(idx, new global::CellFormat(format, value));
				// Sets the edge's bit so ReadBorderColor and ReadBorderIndex then report the
				// stored value.
				cr.ᜀ(mask | bit);
			}
			//-----------------------------------------------------------------------
			private CellFlag ReadBorderIndex(BorderData.BorderFlags bit, int idx)
			{
				// Returns CellFlag.ᜀ when there is no border data or the edge's bit is not set.
				var cr = BorderDataAccessor();
				return (cr != null && (cr.ᜋ() & bit) != 0) ? cr.ᜀ(idx).ᜀ() : CellFlag.ᜀ;
			}
			private void WriteBorderIndex(BorderData.BorderFlags bit, int idx, CellFlag fmt)
			{
				// Keeps the edge's existing color when its bit is set, otherwise ColorValue.gmh.
				var cr = EnsureBorder();
				ColorValue color = ColorValue.gmh;
				var mask = cr.ᜋ();
				if ((mask & bit) != 0)
					color = cr.ᜀ(idx).ᜁ();
				cr.ᜀ(idx, new global::CellFormat(fmt, color));
				cr.ᜀ(mask | bit);
			}

			//-----------------------------------------------------------------------
			internal bool HasBorder()
			{
				var cr = BorderDataAccessor();
				return cr != null && cr.ᜎ();
			}
			/// <summary>
			/// Edge bits and indexes: left 8/0, right 32/1, top 16/2, bottom 64/3; the indexes
			/// match those in ReadRule and WriteRule.
			/// </summary>
			internal ColorValue LeftBorderColor() { return ReadBorderColor((BorderData.BorderFlags)8, 0); }
			internal void SetLeftBorderColor(ColorValue value) { WriteBorderColor((BorderData.BorderFlags)8, 0, value); }
			internal CellFlag LeftBorderIndex() { return ReadBorderIndex((BorderData.BorderFlags)8, 0); }
			internal void SetLeftBorderIndex(CellFlag value) { WriteBorderIndex((BorderData.BorderFlags)8, 0, value); }
			//-----------------------------------------------------------------------
			internal bool HasRightBorder()
			{
				var cr = BorderDataAccessor();
				return cr != null && cr.ᜐ();
			}
			internal ColorValue RightBorderColor() { return ReadBorderColor((BorderData.BorderFlags)32, 1); }
			internal void SetRightBorderColor(ColorValue value) { WriteBorderColor((BorderData.BorderFlags)32, 1, value); }
			internal CellFlag RightBorderIndex() { return ReadBorderIndex((BorderData.BorderFlags)32, 1); }
			internal void SetRightBorderIndex(CellFlag value) { WriteBorderIndex((BorderData.BorderFlags)32, 1, value); }
			//-----------------------------------------------------------------------
			internal bool HasTopBorder()
			{
				var cr = BorderDataAccessor();
				return cr != null && cr.ᜍ();
			}
			internal ColorValue TopBorderColor() { return ReadBorderColor((BorderData.BorderFlags)16, 2); }
			internal void SetTopBorderColor(ColorValue value) { WriteBorderColor((BorderData.BorderFlags)16, 2, value); }
			internal CellFlag TopBorderIndex() { return ReadBorderIndex((BorderData.BorderFlags)16, 2); }
			internal void SetTopBorderIndex(CellFlag value) { WriteBorderIndex((BorderData.BorderFlags)16, 2, value); }
			//-----------------------------------------------------------------------
			internal bool HasBottomBorder()
			{
				var fr = BorderDataAccessor();
				return fr != null && fr.ᜏ();
			}
			internal ColorValue BottomBorderColor() { return ReadBorderColor((BorderData.BorderFlags)64, 3); }
			internal void SetBottomBorderColor(ColorValue value) { WriteBorderColor((BorderData.BorderFlags)64, 3, value); }
			internal CellFlag BottomBorderIndex() { return ReadBorderIndex((BorderData.BorderFlags)64, 3); }
			internal void SetBottomBorderIndex(CellFlag value) { WriteBorderIndex((BorderData.BorderFlags)64, 3, value); }
			//-----------------------------------------------------------------------
			internal ColorValue FontColor()
			{
				// Reports ColorValue.gmf unless a font exists and ᜤ() holds.
				var f = FontDataAccessor(); return (f == null || !f.ᜤ()) ? ColorValue.gmf : f.gyg();
			}
			internal void SetFontColor(ColorValue value)
			{
				var f = EnsureFont(); f.ᜀ(value); f.gyd(true);
			}
			internal bool HasFontColor()
			{
				var f = FontDataAccessor(); return f != null && f.ᜤ();
			}
			//-----------------------------------------------------------------------
			internal int FontColorIndex()
			{
				// Returns -1 when no font or no index is set, the same none value WriteRule
				// writes.
				var f = FontDataAccessor(); return (f == null || !f.ᜥ()) ? -1 : f.ᜑ();
			}
			internal void SetFontColorIndex(int value)
			{
				var f = EnsureFont(); f.ᜀ(value); f.gye(true);
			}
			internal bool HasFontColorIndex()
			{
				var f = FontDataAccessor(); return f != null && f.ᜥ();
			}
			//-----------------------------------------------------------------------
			internal CellFormat2 FillData()
			{
				// Fill, font, protection and border accessors return null while ruleFormat is null
				// and never create it; the Ensure methods create it.
				return ruleFormat == null ? null : ruleFormat.ᜇ();
			}
			//-----------------------------------------------------------------------
			internal FontData FontDataAccessor()
			{
				return ruleFormat == null ? null : ruleFormat.ᜈ();
			}
			//-----------------------------------------------------------------------
			internal ColorInfo ProtectionData()
			{
				return ruleFormat == null ? null : ruleFormat.ᜉ();
			}
			internal void SetProtectionData(ColorInfo value)
			{
				EnsureFormat().ᜀ(value);
			}
			//-----------------------------------------------------------------------
			internal CellFormat2.FillEffect FillFlags()
			{
				var p = FillData();
				// Returns the fill effect only when a pattern is marked present.
				return (p == null || !p.ᜌ()) ? null : p.ᜃ();
			}
			//-----------------------------------------------------------------------
			internal BorderData BorderDataAccessor()
			{
				return ruleFormat == null ? null : ruleFormat.ᜆ();
			}
			//-----------------------------------------------------------------------
			internal bool AllowsDirectFormat()
			{
				// ColorScale, Databar and IconSets rules get no ruleFormat kept by ResetFormat.
				switch (eof)
				{
					case FormatConditionType.ColorScale:
					case FormatConditionType.Databar:
					case FormatConditionType.IconSets:
						return false;
					default:
						return true;
				}
			}
			//-------------------------------------------------------------------------
			internal void RefreshFormatRef()
			{
				if (ruleFormat != null)
				{
					// The replacement is obtained before dei is called on the old format, since
					// the workbook call takes the old one as input.
					var new_cf = worksheetAccessor.Sheet().fgj.ecr().ᜂ(ruleFormat);
					ruleFormat.dei();
					ruleFormat = new_cf;
				}
			}
			//-----------------------------------------------------------------------
			private void UpdateFlags()
			{
				// Sets one flag per format part that exists with a nonzero value, then replaces
				// only the bits covered by FlagMask496.
				var flags = RuleComparer.CellFlags.None;
				if (ruleFormat != null)
				{
					if (ruleFormat.ᜉ() != null)
						flags |= RuleComparer.CellFlags.Flag16;
					if (ruleFormat.ᜈ() != null)
					{
						FontData.FillKind kind = ruleFormat.ᜈ().ᜠ();
						if ((uint)kind != 0)
						{
							if ((kind & (FontData.FillKind)0x02000000) != 0)
								flags |= RuleComparer.CellFlags.Flag32;
							if ((kind & (FontData.FillKind)0x5DFF0000) != 0)
								flags |= RuleComparer.CellFlags.Flag64;
						}
					}
					if (ruleFormat.ᜇ() != null && (byte)ruleFormat.ᜇ().ᜇ() != 0)
						flags |= RuleComparer.CellFlags.Flag128;
					if (ruleFormat.ᜆ() != null && (ushort)ruleFormat.ᜆ().ᜌ() != 0)
						flags |= RuleComparer.CellFlags.Flag256;
				}
				SetFlags(flags, RuleComparer.CellFlags.FlagMask496);
			}
			//-----------------------------------------------------------------------
			private void SetFlags(RuleComparer.CellFlags value, RuleComparer.CellFlags mask)
			{
				// Bits outside mask are kept; e.g. mask 496 and value 32 clear bits 16-256 and set
				// 32. The value is then passed to the sheet's mergeAreas.
				ruleFlags = (ruleFlags & ~mask) | value;
				OwnerSheet().mergeAreas.ᜀ(value);
			}
			//-----------------------------------------------------------------------
			internal bool HasFlag(RuleComparer.CellFlags flag)
			{
				return (ruleFlags & flag) != 0;
			}
			//-----------------------------------------------------------------------
			internal void ResetFormat()
			{
				if (ruleFormat != null)
				{
					// Rule types that allow direct formatting get ruleFormat replaced by the value
					// from ᝪ().ᜄ(ruleFormat); others lose it.
					if (AllowsDirectFormat())
					{
						ruleFormat = ruleFormat.ᝪ().ᜄ(ruleFormat);
						ruleFormat.deh();
					}
					else
					{
						ruleFormat = null;
					}
				}
				UpdateFlags();
			}
			//-----------------------------------------------------------------------
			internal DxfStyle EnsureFormat()
			{
				// Creates the format on first use from the workbook's ecr(), so later Ensure calls
				// and accessors share this one object.
				if (ruleFormat == null)
				{
					ruleFormat = worksheetAccessor.Sheet().fgj.ecr().ᜐ();
					ruleFormat.ᜁ();
				}
				return ruleFormat;
			}
			//-----------------------------------------------------------------------
			internal BorderData EnsureBorder()
			{
				return EnsureFormat().ᜅ();
			}
			//-----------------------------------------------------------------------
			internal CellFormat2 EnsureFill()
			{
				return EnsureFormat().ᜄ();
			}
			//-----------------------------------------------------------------------
			internal FontData EnsureFont()
			{
				return EnsureFormat().ᜃ();
			}
			//-----------------------------------------------------------------------
			internal bool IsBoldFont()
			{
				var f = FontDataAccessor(); return f != null && f.ᜎ();
			}
			internal void SetBoldFont(bool value)
			{
				// Stores the value and makes the two marker calls also made by ReadRule's bold
				// branch.
				var f = EnsureFont(); f.ᜉ(value); f.ᜐ(true); f.ᜑ(true);
			}
			internal bool HasFontUnderline()
			{
				var f = FontDataAccessor(); return f != null && f.ᜡ();
			}
			//-----------------------------------------------------------------------
			internal bool FontBoldFlag()
			{
				var f = FontDataAccessor(); return f != null && f.gyd();
			}
			internal void SetFontBoldFlag(bool value)
			{
				var f = EnsureFont(); f.ᜊ(value); f.ᜐ(true); f.ᜑ(true);
			}
			//-----------------------------------------------------------------------
			internal bool FontItalicFlag()
			{
				var f = FontDataAccessor(); return f != null && f.ᜣ();
			}
			internal bool FontStrikeFlag()
			{
				var f = FontDataAccessor(); return f != null && f.gyi();
			}
			internal void SetFontStrikeFlag(bool value)
			{
				var f = EnsureFont(); f.ᜍ(value); f.__n6235e2d6b703075f237d6e78(true);
			}
			//-----------------------------------------------------------------------
			internal bool FontOutlineFlag()
			{
				var f = FontDataAccessor(); return f != null && f.ᜧ();
			}
			internal SpreadsheetGear.UnderlineStyle FontUnderlineStyle()
			{
				var f = FontDataAccessor(); return (f == null) ? SpreadsheetGear.UnderlineStyle.None : f.gym();
			}
			internal void SetFontUnderlineStyle(SpreadsheetGear.UnderlineStyle value)
			{
				var f = EnsureFont(); f.ᜁ(value); f.gyf(true);
			}
			internal bool HasFontShadow()
			{
				var f = FontDataAccessor(); return f != null && f.ᜨ();
			}
			//-----------------------------------------------------------------------
			internal SpreadsheetGear.Pattern FillPattern()
			{
				// Reports Pattern.None when no fill exists or no pattern is marked present.
				var p = FillData(); return (p == null || !p.ᜌ()) ? SpreadsheetGear.Pattern.None : p.ᜄ();
			}
			internal void SetFillPattern(SpreadsheetGear.Pattern value)
			{
				// Stores the pattern and marks it present with ᜀ(true).
				var p = EnsureFill(); p.ᜁ(value, true); p.ᜀ(true);
			}
			internal bool HasFillPattern()
			{
				var p = FillData(); return (p != null) && p.ᜌ();
			}
			//-----------------------------------------------------------------------
			internal ColorValue FillForeColor()
			{
				var p = FillData(); return (p == null || !p.ᜎ()) ? ColorValue.gmf : p.ᜆ();
			}
			internal void SetFillForeColor(ColorValue value)
			{
				var p = EnsureFill(); p.ᜁ(value, true); p.ᜂ(true);
			}
			internal bool HasFillBackColor()
			{
				var p = FillData(); return p != null && p.ᜎ();
			}
			//-----------------------------------------------------------------------
			internal ColorValue FillBackColor()
			{
				var p = FillData(); return (p == null || !p.ᜍ()) ? ColorValue.gmf : p.ᜅ();
			}
			internal void SetFillBackColor(ColorValue value)
			{
				var p = EnsureFill(); p.ᜀ(value, true); p.ᜁ(true);
			}
			internal bool HasFillForeColor()
			{
				var p = FillData();
				return p != null && p.ᜍ();
			}
		}
	}
}
