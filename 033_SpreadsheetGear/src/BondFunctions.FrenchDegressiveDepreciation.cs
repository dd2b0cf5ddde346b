/*
 * These are formula-tree nodes for spreadsheet worksheet functions. Each node type computes its
 * result the same way in every evaluation entry point: Evaluate writes into a supplied operand,
 * EvaluateElement reads pre-evaluated operands from consecutive slots of context.ᜧ() starting at
 * index, EvaluateIntoCell hands the value to a destination, EvaluateNumber returns it, and
 * WriteResult passes it to context.hcl. The numeric nodes flag ValueError.Num on out-of-domain or
 * non-finite results, and they return 0.0 for results whose magnitude is below
 * 2.2250738585072014E-308, the smallest normal double. Scratch operands come from context.ᜍ()
 * after context.hgc() and are released by a matching later call, such as hfy, hfv or ᜆ(2).
 */
using System;
using SpreadsheetGear;

internal partial class BondFunctions
{
	internal sealed partial class FrenchDegressiveDepreciation : ArgumentFunctionBase
	{
		/// <summary>
		/// Computes one period's depreciation from cost, salvage, life, period and first-year month
		/// count. It returns 0.0 with no error when cost does not exceed salvage or when the rate
		/// is too small, and it flags ValueError.Num on invalid arguments or a non-finite rate.
		/// </summary>
		private static double ComputeDegressiveDepreciation(ref FormulaCompiler.CalcContext context, double cost, double salvage, double life, double period, double month)
		{
			// Only whole parts of life, period and month drive the period branching and month
			// proration below; the range check still uses the unfloored values.
			int wholeLife = (int)Math.Floor(life);
			int wholePeriod = (int)Math.Floor(period);
			int wholeMonth = (int)Math.Floor(month);
			// Accepts period up to life + 1, so there is one extra period beyond life, and month
			// must lie strictly between 0 and 13. For example, month 12.5 passes the check and
			// floors to 12.
			if ((((cost >= 0.0) && (salvage >= 0.0)) && ((life > 0.0) && (period > 0.0))) && ((period <= (life + 1.0)) && ((month > 0.0) && (month < 13.0))))
			{
				// Covers salvage equal to cost as well, so the division by cost below never sees
				// cost 0 here, because salvage >= 0 forces that case into this return.
				if (cost <= salvage)
				{
					return 0.0;
				}
				// The rate is one minus BetaHelper.ᜁ applied to salvage/cost and 1/life. It is
				// then range-checked before anything depends on it.
				double rate = 1.0 - BetaHelper.ᜁ(salvage / cost, 1.0 / life);
				double absRate = Math.Abs(rate);
				// The <= MaxValue test is false for infinity and NaN, so a non-finite rate falls
				// through to the Num error at the end. A finite rate below the smallest normal
				// double returns 0.0 instead.
				if (absRate <= double.MaxValue)
				{
					if (absRate >= 2.2250738585072014E-308)
					{
						BetaHelper.ᜃ(ref rate, 3);
						double depreciation = cost * rate;
						// Only the first period is prorated by months. For example, rate 0.3, cost
						// 1000 and month 7 give 300 * 7 / 12 = 175; month 12 leaves the full 300.
						if (wholeMonth < 12)
						{
							depreciation *= ((double)wholeMonth) / 12.0;
						}
						// cost now holds the value after the first period, and the later-period
						// formulas start from it.
						cost -= depreciation;
						// Period 1 skips this block and returns the prorated first-period amount.
						if (wholePeriod > 1)
						{
							if (wholePeriod > 2)
							{
								// Periods 3 and later apply BetaHelper.ᜁ(1 - rate, wholePeriod -
								// 2) to the post-first-period value; period 2 uses that value
								// unchanged.
								cost *= BetaHelper.ᜁ(1.0 - rate, (double)(wholePeriod - 2));
							}
							// Periods within the whole life take the full rate on the current
							// value.
							if (wholePeriod <= wholeLife)
							{
								depreciation = cost * rate;
							}
							else
							{
								// The period after the whole life takes the months the first
								// period did not use. For example, month 7 leaves 5/12 of cost *
								// rate.
								depreciation = cost * rate * (12 - wholeMonth) / 12.0;
								// With month 12 the trailing share is (12 - 12) / 12 = 0. The Num
								// error is recorded, and the zero result then returns 0.0 through
								// the small-value test below.
								if (wholeMonth == 12)
								{
									context.ᜀ(ValueError.Num);
								}
							}
						}
						// A non-finite depreciation skips both returns here and reaches the plain
						// 0.0 return below without an error.
						double absDepreciation = Math.Abs(depreciation);
						if (absDepreciation <= double.MaxValue)
						{
							if (absDepreciation < 2.2250738585072014E-308)
							{
								return 0.0;
							}
							return depreciation;
						}
					}
					// Reached for a rate below the smallest normal double, or for a non-finite
					// depreciation. Neither case sets an error.
					return 0.0;
				}
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Declining-balance node with function id 144. It takes four or five arguments in the order
	/// cost, salvage, life, period and factor. When there is no fifth argument, factor is 2.
	/// </summary>
	internal sealed class DecliningBalanceDepreciation : ArgumentFunctionBase
	{
		internal DecliningBalanceDepreciation(CalcKind.NodeKind kind, Argument[] args) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, args, 144)
		{
		}

		/// <summary>
		/// Arguments are read in order 0 to 4, and the fifth is read only when the child count is
		/// exactly 5.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(ComputeDecliningBalance(ref context, this.arguments[0].fql(ref context), this.arguments[1].fql(ref context), this.arguments[2].fql(ref context), this.arguments[3].fql(ref context), (this.GetChildCount() == 5) ? this.arguments[4].fql(ref context) : 2));
		}

		/// <summary>
		/// Array form: the five operands sit at index through index + 4 in context.ᜧ(), in the same
		/// order as the arguments.
		/// </summary>
		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			target.ᜁ(ComputeDecliningBalance(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context), context.ᜧ()[index + 3].ᜐ(ref context), (this.GetChildCount() == 5) ? context.ᜧ()[index + 4].ᜐ(ref context) : 2));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, ComputeDecliningBalance(ref context, this.arguments[0].fql(ref context), this.arguments[1].fql(ref context), this.arguments[2].fql(ref context), this.arguments[3].fql(ref context), (this.GetChildCount() == 5) ? this.arguments[4].fql(ref context) : 2));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return ComputeDecliningBalance(ref context, this.arguments[0].fql(ref context), this.arguments[1].fql(ref context), this.arguments[2].fql(ref context), this.arguments[3].fql(ref context), (this.GetChildCount() == 5) ? this.arguments[4].fql(ref context) : 2);
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(ComputeDecliningBalance(ref context, this.arguments[0].fql(ref context), this.arguments[1].fql(ref context), this.arguments[2].fql(ref context), this.arguments[3].fql(ref context), (this.GetChildCount() == 5) ? this.arguments[4].fql(ref context) : 2));
		}

		/// <summary>
		/// Returns the depreciation for one period, capped so the book value never drops below
		/// salvage. Invalid arguments or a non-finite depreciation flag ValueError.Num and return
		/// 0.0.
		/// </summary>
		private static double ComputeDecliningBalance(ref FormulaCompiler.CalcContext context, double cost, double salvage, double life, double period, double factor)
		{
			// Period must not exceed life here, unlike the degressive variant's life + 1 bound,
			// and period is used unfloored.
			if ((((cost >= 0.0) && (salvage >= 0.0)) && ((life > 0.0) && (period > 0.0))) && ((period <= life) && (factor > 0.0)))
			{
				// For example, factor 2 and life 5 give rate 0.4. Factor 3 and life 2 give 1.5,
				// which is capped to 1 below so one period can take the whole book value.
				double rate = factor / life;
				if (rate > 1.0)
				{
					rate = 1.0;
				}
				// Period 1, or any period up to 1, uses the full cost. Later periods reduce cost
				// by BetaHelper.ᜁ(1 - rate, period - 1).
				double bookValue = (period > 1.0) ? (cost * BetaHelper.ᜁ(1.0 - rate, period - 1.0)) : cost;
				double remaining = bookValue - salvage;
				// When the book value has already reached salvage, or is below it, nothing remains
				// to depreciate, so the result is 0.0 with no error.
				if (remaining < 2.2250738585072014E-308)
				{
					return 0.0;
				}
				double depreciation = bookValue * rate;
				if (Math.Abs(depreciation) <= double.MaxValue)
				{
					// This is the salvage cap. For example, cost 1000, salvage 100, life 1 and
					// factor 2 give rate 1 and depreciation 1000, which exceeds the remaining 900,
					// so 900 is returned. With life 5 the result is 1000 * 0.4 = 400.
					if (depreciation > remaining)
					{
						return remaining;
					}
					if (depreciation < 2.2250738585072014E-308)
					{
						return 0.0;
					}
					return depreciation;
				}
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Node with function id 343. Every entry point returns context.ᜎ applied to the single
	/// operand's numeric value.
	/// </summary>
	internal sealed class Identity : UnaryFunction
	{
		internal Identity(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		internal override int FunctionId()
		{
			return 343;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.ᜎ(this.gac.fql(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			target.ᜁ(context.ᜎ(operand.ᜐ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.ᜎ(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.ᜎ(this.gac.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.ᜎ(this.gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Formats a number as text, with optional decimals (default 2) and an optional third flag
	/// passed through as noCommas (default false). The function id passed to the constructor
	/// changes the format used, as shown in FormatNumber.
	/// </summary>
	internal sealed class TextFormat : ArgumentFunctionBase
	{
		internal TextFormat(CalcKind.NodeKind kind, Argument[] args, int functionId) : base(kind, FunctionFlags.Bit5 | FunctionFlags.Bit8 | FunctionFlags.Bit14, args, functionId)
		{
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// The text is built directly in result.Format; result.fxs() is then called on that
			// same operand.
			this.EvaluateIntoBuffer(ref context, ref result.Format);
			result.fxs();
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			// The defaults apply when the optional arguments are absent. The third slot is read
			// only when a second one exists.
			double decimals = 2.0;
			bool noCommas = false;
			if (this.GetChildCount() >= 2)
			{
				decimals = context.ᜧ()[index + 1].ᜐ(ref context);
				if (this.GetChildCount() >= 3)
				{
					noCommas = context.ᜧ()[index + 2].ᜄ(ref context, true);
				}
			}
			this.FormatNumber(ref context, context.ᜧ()[index], decimals, noCommas, ref target.Format);
			target.fxs();
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			// The scratch operand from context.ᜍ() holds the text between hgc and hfy, and it must
			// be handed to destination before hfy.
			context.hgc();
			IOperand operand = context.ᜍ();
			this.EvaluateIntoBuffer(ref context, ref operand.Format);
			context.ᜀ(ref destination, ref operand.Format);
			context.hfy();
		}

		internal override void EvaluateIntoBuffer(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			context.hgc();
			IOperand operand = context.ᜍ();
			// The first argument is prepared into the scratch operand, so FormatNumber receives it
			// as an operand rather than as a plain double.
			this.arguments[0].PrepareChild(ref context, operand);
			double decimals = 2.0;
			bool noCommas = false;
			if (this.GetChildCount() >= 2)
			{
				decimals = this.arguments[1].fql(ref context);
				if (this.GetChildCount() >= 3)
				{
					noCommas = this.arguments[2].fyv(ref context, true);
				}
			}
			this.FormatNumber(ref context, operand, decimals, noCommas, ref text);
			context.hfy();
		}

		internal override void Initialize(FormulaCompiler compiler)
		{
			this.ᜀ(compiler, FunctionFlags.Bit5 | FunctionFlags.Bit8 | FunctionFlags.Bit14, this.arguments);
		}

		/// <summary>
		/// Writes the formatted text into text. It either returns after formatting or, when the
		/// value check fails, decimals exceed 127, or the format pattern is rejected, clears text
		/// and flags ValueError.Value.
		/// </summary>
		private void FormatNumber(ref FormulaCompiler.CalcContext context, IOperand value, double decimals, bool noCommas, ref TagTable text)
		{
			value.gdl(ref context);
			// The loop body runs at most once, because it either returns or breaks. The loop form
			// only gives a shared exit to the Value error below.
			while (value.ᜫ() && (decimals <= 127.0))
			{
				Format format;
				// Two decimals with grouping, outside function id 0xcc, use a ready-made format
				// from the context. For id 13 that is context.ᜆ(); otherwise it is context.hfj().
				if (((decimals == 2.0) && !noCommas) && (this.FunctionId() != 0xcc))
				{
					format = (this.FunctionId() == 13) ? context.ᜆ() : context.hfj();
				}
				else
				{
					format = context.ᜦ();
					// Negative decimals act on the number itself before formatting. From -325
					// upward, value.NumberValue is passed to BetaHelper.ᜃ with the converted
					// count; below that the value becomes 0. Either way, decimals then becomes 0.
					if (decimals < 0.0)
					{
						if (decimals >= -325.0)
						{
							BetaHelper.ᜃ(ref value.NumberValue, context.ᜐ(decimals));
						}
						else
						{
							((CellValue2)value).ᜁ(0.0);
						}
						decimals = 0.0;
					}
					// digits is the converted decimal count that sets how many zeros follow each
					// decimal separator in the pattern.
					int digits = context.ᜐ(decimals);
					char decimalSeparator = context.hfp().ᜇ();
					FormulaTokenizer tokenizer;
					// Function ids 13 and 0xcc start from an existing pattern, either the one
					// context.hfp().ᜁ writes for 7 or a fixed string, and then adjust its decimal
					// places.
					if ((this.FunctionId() == 13) || (this.FunctionId() == 0xcc))
					{
						if (this.FunctionId() == 13)
						{
							context.hfp().ᜁ(ref text, 7);
						}
						else
						{
							text.ᜅ("\"$\"#,##0.00_);(\"$\"#,##0.00)");
						}
						// If the first '_' is followed directly by ')', that two-character span at
						// the '_' position is passed to text.ᜁ.
						int index = text.ᜁ('_', 0);
						if (((index >= 0) && ((index + 1) < text.ᜇ())) && (text.ᜄ(index + 1) == ')'))
						{
							text.ᜁ(index, 2);
						}
						index = 0;
						// The separator search starts at position 1, and each later search begins
						// just after the previous hit, so every separator in a multi-section
						// pattern is adjusted.
						while ((index = text.ᜁ(decimalSeparator, index + 1)) >= 0)
						{
							// zeroCount counts the separator plus the run of '0' after it. For
							// ".00" it ends at 3.
							int zeroCount = 1;
							while (((index + zeroCount) < text.ᜇ()) && (text.ᜄ(index + zeroCount) == '0'))
							{
								zeroCount++;
							}
							if (digits == 0)
							{
								// With no decimals wanted, the whole span, the separator plus its
								// zeros, starting at the separator is passed to text.ᜁ. For ".00"
								// that is length 3.
								text.ᜁ(index, zeroCount);
							}
							else
							{
								// After these two steps, index points at the first zero and
								// zeroCount is just the zero run. For example, ".00" gives a run
								// of 2; digits 1 passes one excess zero to text.ᜁ, and digits 4
								// passes 2 to text.ᜀ with '0'.
								index++;
								zeroCount--;
								if (digits < zeroCount)
								{
									text.ᜁ(index, zeroCount - digits);
								}
								else
								{
									text.ᜀ(index, '0', digits - zeroCount);
								}
							}
						}
					}
					else
					{
						// Other function ids build a pattern from scratch. The characters handed
						// over are '#', the locale group separator and '#' twice (skipped when
						// noCommas is set), then '0', then the decimal separator and digits zeros
						// when digits is nonzero.
						text.ᜅ(0);
						if (!noCommas)
						{
							char groupSeparator = context.hfp().ᜊ();
							text.ᜃ('#');
							text.ᜃ(groupSeparator);
							text.ᜀ('#', 2);
						}
						text.ᜃ('0');
						if (digits != 0)
						{
							text.ᜃ(decimalSeparator);
							text.ᜀ('0', digits);
						}
					}
					// The built pattern is tokenized with the same locale object that supplied the
					// separators. A pattern that format.ᜀ rejects breaks out to the Value error.
					tokenizer = new FormulaTokenizer(context.hfp(), text);
					if (!format.ᜀ(context.hdo, ref tokenizer, ref context.hek, false))
					{
						break;
					}
				}
				// Formatting writes into context.hdy, and the resulting text is then taken from
				// context.hdy.ᜉ.
				format.ᜀ(context.ᜐ(), (CellValue2)value, ref context.hdy, 10, true);
				text.ᜅ(ref context.hdy.ᜉ);
				return;
			}
			// Reached when the operand check or the decimals <= 127 limit fails, or when the
			// pattern is rejected.
			text.ᜅ(0);
			context.ᜀ(ValueError.Value);
		}
	}

	/// <summary>
	/// Node with function id 0x105. When context.hfn() is false, it produces context.hff() as the
	/// result instead of evaluating its argument.
	/// </summary>
	internal sealed class IntegerPart : UnaryFunction
	{
		internal IntegerPart(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		internal override int FunctionId()
		{
			return 0x105;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			if (context.hfn())
			{
				this.gac.PrepareChild(ref context, result);
				// The argument is prepared into result, and result.gde runs before ReadInteger
				// reads from the context.
				result.gde(ref context);
				((CellValue2)result).ᜁ(ReadInteger(ref context));
			}
			else
			{
				result.ᜃ(context.hff());
			}
		}

		internal override void EvaluateReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			if (context.hfn())
			{
				this.EvaluateSingle(ref context, result, this.gac);
			}
			else
			{
				result.ᜃ(context.hff());
			}
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			operand.gde(ref context);
			target.ᜁ(ReadInteger(ref context));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, this.EvaluateNumber(ref context));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			if (context.hfn())
			{
				context.hgc();
				this.gac.PrepareChild(ref context, context.ᜍ());
				context.hfy();
				return ReadInteger(ref context);
			}
			// EvaluateNumber returns 0.0 with no error when context.hfn() is false, while Evaluate
			// writes context.hff() in that case.
			return 0.0;
		}

		/// <summary>
		/// Produces the context's hff() value cast to int, so any fraction is truncated toward
		/// zero, and calls context.ᜮ() after the read. When context.hfm() is false, it flags
		/// ValueError.NA and returns 0.
		/// </summary>
		private static double ReadInteger(ref FormulaCompiler.CalcContext context)
		{
			if (context.hfm())
			{
				double value = (int)context.hff();
				context.ᜮ();
				return value;
			}
			context.ᜀ(ValueError.NA);
			return 0d;
		}
	}

	/// <summary>
	/// Node with function id 0x117. Every entry point returns context.hfe applied to the single
	/// operand's numeric value.
	/// </summary>
	internal sealed class Sign : UnaryFunction
	{
		internal Sign(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		internal override int FunctionId()
		{
			return 0x117;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.hfe(this.gac.fql(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			target.ᜁ(context.hfe(operand.ᜐ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.hfe(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.hfe(this.gac.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.hfe(this.gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Node with function id 0x75. It evaluates both operands as text into Format buffers and
	/// returns the boolean from left.Format.ᜆ(ref right.Format).
	/// </summary>
	internal sealed class Equality : BinaryFunction2
	{
		internal Equality(CalcKind.NodeKind kind, Argument left, Argument right) : base(kind, FunctionFlags.Bit9 | FunctionFlags.Bit14, left, right)
		{
		}

		internal override int FunctionId()
		{
			return 0x75;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// The left text goes straight into result.Format, and only the right side needs a
			// scratch operand. The result then overwrites result with the boolean.
			this.leftOperand.ច(ref context, ref result.Format);
			context.hgc();
			IOperand right = context.ᜍ();
			this.rightOperand.ច(ref context, ref right.Format);
			result.ᜃ(result.Format.ᜆ(ref right.Format));
			context.hfy();
		}

		internal override void EvaluateBinary(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right, CellValue2 target)
		{
			left.gdn(ref context);
			right.gdn(ref context);
			target.ᜃ(left.Format.ᜆ(ref right.Format));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			context.ᜀ(ref destination, this.EvaluateBool(ref context));
		}

		internal override bool EvaluateBool(ref FormulaCompiler.CalcContext context)
		{
			// hfz and hfv bracket this evaluation, and the two operand slots used are the adjacent
			// ones at positions ᜪ() - 1 and ᜪ() in context.ᜧ().
			context.hfz();
			IOperand left = context.ᜧ()[context.ᜪ() - 1];
			IOperand right = context.ᜧ()[context.ᜪ()];
			this.leftOperand.ច(ref context, ref left.Format);
			this.rightOperand.ច(ref context, ref right.Format);
			context.hfv();
			return left.Format.ᜆ(ref right.Format);
		}

		internal override void EvaluateArray(FormulaCompiler compiler)
		{
			// Registers the node with the compiler again, using the same flags the constructor
			// uses.
			this.ᜀ(compiler, FunctionFlags.Bit9 | FunctionFlags.Bit14, this.leftOperand, this.rightOperand);
		}
	}

	/// <summary>
	/// Node with function id 0x15. Every entry point returns context.hff applied to the single
	/// operand's numeric value.
	/// </summary>
	internal sealed class Absolute : UnaryFunction
	{
		internal Absolute(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		internal override int FunctionId()
		{
			return 0x15;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.hff(this.gac.fql(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			target.ᜁ(context.hff(operand.ᜐ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.hff(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.hff(this.gac.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.hff(this.gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Node with function id 280. It takes x, lambda and a boolean third argument that selects the
	/// cumulative form in ExponentialValue.
	/// </summary>
	internal sealed class ArgumentTripleOperations : TernaryFunction2
	{
		internal ArgumentTripleOperations(CalcKind.NodeKind kind, Argument first, Argument second, Argument third) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, first, second, third)
		{
		}

		internal override int FunctionId()
		{
			return 280;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(ExponentialValue(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.ខ(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			target.ᜁ(ExponentialValue(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜍ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, ExponentialValue(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.ខ(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return ExponentialValue(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.ខ(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(ExponentialValue(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.ខ(ref context)));
		}

		/// <summary>
		/// Returns 1 - e^(-lambda*x) when cumulative is true, or lambda*e^(-lambda*x) otherwise.
		/// For example, x = 1 and lambda = 2 give about 0.8647 cumulative and about 0.2707
		/// otherwise. Negative x or non-positive lambda flag ValueError.Num.
		/// </summary>
		internal static double ExponentialValue(ref FormulaCompiler.CalcContext context, double x, double lambda, bool cumulative)
		{
			if ((x >= 0.0) && (lambda > 0.0))
			{
				double value = cumulative ? (1.0 - Math.Exp(-lambda * x)) : (Math.Exp(-lambda * x) * lambda);
				double absValue = Math.Abs(value);
				// Very large x drives e^(-lambda*x) toward 0, so the density falls below the
				// smallest normal double and returns 0.0, while the cumulative form tends to 1.
				if (absValue <= double.MaxValue)
				{
					if (absValue >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0.0;
				}
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Node with function id 0xb8. Every entry point returns context.hfg applied to the single
	/// operand's numeric value.
	/// </summary>
	internal sealed class SquareRoot : UnaryFunction
	{
		internal SquareRoot(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		internal override int FunctionId()
		{
			return 0xb8;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.hfg(this.gac.fql(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			target.ᜁ(context.hfg(operand.ᜐ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.hfg(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.hfg(this.gac.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.hfg(this.gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Node with function id 0x23 and no arguments. Every entry point yields false, or 0.0 in
	/// number form.
	/// </summary>
	internal sealed class LogicalFalse : NullaryFunction
	{
		internal LogicalFalse(CalcKind.NodeKind kind) : base(kind, FunctionFlags.Bit6 | FunctionFlags.Bit9)
		{
		}

		internal override int FunctionId()
		{
			return 0x23;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			result.ᜃ(false);
		}

		internal override void EvaluateReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			result.ᜃ(false);
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(context.hdo, false);
		}

		internal override bool EvaluateBool(ref FormulaCompiler.CalcContext context)
		{
			return false;
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return 0.0;
		}

		/// <summary>
		/// WriteResult has an empty body for this node, so nothing is passed to context.hcl.
		/// </summary>
		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
		}

		internal override void Initialize(FormulaCompiler compiler)
		{
			// These flags replace NullaryFunction's Bit6 | Bit7 registration for this node.
			this.ᜁ(compiler, FunctionFlags.Bit6 | FunctionFlags.Bit9);
		}
	}

	/// <summary>
	/// Base for argument-free nodes; it passes 0 as the child count to the base constructor.
	/// </summary>
	internal abstract class NullaryFunction : FunctionBase2
	{
		internal NullaryFunction(CalcKind.NodeKind kind, FunctionFlags flags) : base(kind, flags, 0)
		{
		}

		internal override Argument ElementAt(int index)
		{
			// There are no children, so every index returns null.
			return null;
		}

		internal override Argument Resolve(RecordContext record)
		{
			// When record.ᜄ() is false the node resolves to itself. Otherwise the result comes
			// from record.ᜂ().ᜀ, built from this node's kind, function id and record.ᜃ() with
			// zeros for the other two values.
			if (!record.ᜄ())
			{
				return this;
			}
			return record.ᜁ(record.ᜂ().ᜀ(this.GetNodeKind(), this.FunctionId(), 0, 0, record.ᜃ()));
		}

		internal override void Initialize(FormulaCompiler compiler)
		{
			this.ᜁ(compiler, FunctionFlags.Bit6 | FunctionFlags.Bit7);
		}
	}

	/// <summary>
	/// Node whose function id comes from the constructor. It takes a numeric value and two integer
	/// counts, read with fys or ᜠ, and id 0x119 selects a different formula in ComputeRate.
	/// </summary>
	internal sealed class PeriodicRate : TernaryFunction2
	{
		/// <summary>
		/// Stored as a short, so ids outside the short range would wrap; FunctionId widens it back
		/// to int.
		/// </summary>
		private short functionId;

		internal PeriodicRate(CalcKind.NodeKind kind, Argument first, Argument second, Argument third, int id) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, first, second, third)
		{
			this.functionId = (short)id;
		}

		internal override int FunctionId()
		{
			return this.functionId;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(this.ComputeRate(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fys(ref context), this.ThirdOperand.fys(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			target.ᜁ(this.ComputeRate(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜠ(ref context), context.ᜧ()[index + 2].ᜠ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, this.ComputeRate(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fys(ref context), this.ThirdOperand.fys(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return this.ComputeRate(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fys(ref context), this.ThirdOperand.fys(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(this.ComputeRate(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fys(ref context), this.ThirdOperand.fys(ref context)));
		}

		/// <summary>
		/// Both counts must be positive, otherwise the result is a ValueError.Num.
		/// </summary>
		internal double ComputeRate(ref FormulaCompiler.CalcContext context, double value, int degrees1, int degrees2)
		{
			if ((degrees1 > 0) && (degrees2 > 0))
			{
				double result;
				if (this.functionId == 0x119)
				{
					// For id 0x119 the value is turned into d2 / (d2 + d1 * value) before
					// Arithmetic.ᜄ, with half of each count as the other two arguments.
					result = Arithmetic.ᜄ(((double)degrees2) / (degrees2 + (degrees1 * value)), ((double)degrees2) * 0.5, ((double)degrees1) * 0.5);
				}
				else if (value == 1.0)
				{
					return 0.0;
				}
				else
				{
					result = Arithmetic.ᜂ(value, ((double)degrees2) * 0.5, ((double)degrees1) * 0.5);
					// For example, with d1 = 4, d2 = 6 and an intermediate result of 0.5, (6 - 3)
					// / (4 * 0.5) = 1.5. An intermediate of 0 divides by zero, giving infinity,
					// which the check below turns into ValueError.Num.
					result = (degrees2 - (degrees2 * result)) / (degrees1 * result);
				}
				double absResult = Math.Abs(result);
				if (absResult <= double.MaxValue)
				{
					if (absResult >= 2.2250738585072014E-308)
					{
						return result;
					}
					return 0.0;
				}
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Returns the 1-based position of the find text inside the within text, starting at an
	/// optional 1-based start (default 1). A miss flags ValueError.Value.
	/// </summary>
	internal sealed class FindPosition : ArgumentFunctionBase
	{
		private bool caseSensitive;

		internal FindPosition(CalcKind.NodeKind kind, Argument[] args, int functionId) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, args, functionId)
		{
			// Function ids 0x7c and 0xcd use the exact-match search. All other ids search through
			// the locale object from context.hfp().
			this.caseSensitive = (functionId == 0x7c) || (functionId == 0xcd);
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ((double)this.EvaluateNumber(ref context));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			IOperand findOperand = context.ᜧ()[index];
			IOperand withinOperand = context.ᜧ()[index + 1];
			int start = 1;
			findOperand.gdn(ref context);
			withinOperand.gdn(ref context);
			if (this.GetChildCount() == 3)
			{
				// The start argument is read only with three children, passing 1 and the within
				// text's ᜇ() + 1 as its bounds. This is why the within text must be evaluated
				// first.
				start = context.ᜧ()[index + 2].ᜃ(ref context, 1, withinOperand.Format.ᜇ() + 1);
			}
			target.ᜁ((double)this.FindOffset(ref context, ref findOperand.Format, ref withinOperand.Format, start));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, this.EvaluateNumber(ref context));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			// Each text gets its own scratch operand from a separate hgc call, and the two are
			// released by the single hfv call after the start position is read.
			context.hgc();
			IOperand findOperand = context.ᜍ();
			this.arguments[0].ច(ref context, ref findOperand.Format);
			context.hgc();
			IOperand withinOperand = context.ᜍ();
			this.arguments[1].ច(ref context, ref withinOperand.Format);
			int startIndex = 1;
			if (this.GetChildCount() == 3)
			{
				startIndex = this.arguments[2].fyt(ref context, 1, withinOperand.Format.ᜇ() + 1);
			}
			context.hfv();
			return (double)this.FindOffset(ref context, ref findOperand.Format, ref withinOperand.Format, startIndex);
		}

		private int FindOffset(ref FormulaCompiler.CalcContext context, ref TagTable findText, ref TagTable withinText, int start)
		{
			// Converts the 1-based start to the 0-based offset the searches take. The 0-based hit
			// is then converted back, so a hit at offset 4 returns 5.
			start--;
			if (this.caseSensitive)
			{
				int position = withinText.ᜀ(ref findText, start);
				if (position >= 0)
				{
					return position + 1;
				}
			}
			else
			{
				int matchLength;
				// matchLength receives the length of the match but is not used in the result.
				int position = context.hfp().ᜀ(ref withinText, start, out matchLength, ref findText, 0, false);
				if (position >= 0)
				{
					return position + 1;
				}
			}
			context.ᜀ(ValueError.Value);
			return 0;
		}
	}

	/// <summary>
	/// Node with function id 0x11b. Every entry point returns context.hfh applied to the single
	/// operand's numeric value.
	/// </summary>
	internal sealed class Tangent : UnaryFunction
	{
		internal Tangent(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		internal override int FunctionId()
		{
			return 0x11b;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.hfh(this.gac.fql(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			target.ᜁ(context.hfh(operand.ᜐ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.hfh(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.hfh(this.gac.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.hfh(this.gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Node with function id 0x11c. Every entry point returns context.hfi applied to the single
	/// operand's numeric value.
	/// </summary>
	internal sealed class Log10 : UnaryFunction
	{
		internal Log10(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		internal override int FunctionId()
		{
			return 0x11c;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.hfi(this.gac.fql(ref context)));
		}

		internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			target.ᜁ(context.hfi(operand.ᜐ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.hfi(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.hfi(this.gac.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.hfi(this.gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Node with function id 0x11d. Every entry point returns context.ᜅ applied to the left and
	/// right operands' numeric values, in that order.
	/// </summary>
	internal sealed class Concatenation : BinaryFunction2
	{
		internal Concatenation(CalcKind.NodeKind kind, Argument left, Argument right) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, left, right)
		{
		}

		internal override int FunctionId()
		{
			return 0x11d;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.ᜅ(this.leftOperand.fql(ref context), this.rightOperand.fql(ref context)));
		}

		internal override void EvaluateBinary(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right, CellValue2 target)
		{
			target.ᜁ(context.ᜅ(left.ᜐ(ref context), right.ᜐ(ref context)));
		}

		internal override void EvaluateIntoCell(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.ᜅ(this.leftOperand.fql(ref context), this.rightOperand.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.ᜅ(this.leftOperand.fql(ref context), this.rightOperand.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.ᜅ(this.leftOperand.fql(ref context), this.rightOperand.fql(ref context)));
		}
	}

	internal sealed partial class ForecastFunction : TernaryFunction2
	{
		/// <summary>
		/// Node with function id 0x135 and three operands, which ComputeForecast receives in
		/// argument order.
		/// </summary>
		internal ForecastFunction(CalcKind.NodeKind kind, Argument first, Argument second, Argument third) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, first, second, third)
		{
		}

		internal override int FunctionId()
		{
			return 0x135;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// The first operand is prepared into result itself, and the other two go into scratch
			// operands from two separate hgc calls.
			this.LeftOperand.PrepareChild(ref context, result);
			context.hgc();
			IOperand knownY = context.ᜍ();
			this.RightOperand.PrepareChild(ref context, knownY);
			context.hgc();
			IOperand knownX = context.ᜍ();
			this.ThirdOperand.PrepareChild(ref context, knownX);
			((CellValue2)result).ᜁ(this.ComputeForecast(ref context, result, knownY, knownX));
			// Releases the two scratch operands taken above, and only after ComputeForecast has
			// read them.
			context.ᜆ(2);
		}
	}
}
