/*
 * Builds formula-tree nodes for a calculation engine: a shared base for three-operand functions,
 * plus nodes for one-operand text, range and numeric functions, joining arguments, statistics over
 * paired arrays, counting, a reduction, and flagged three-operand functions. Each node offers
 * several evaluation entry points: into an IOperand, into a CellValue2, into a
 * Worksheet.IValueSource, as a plain double, or onto the context's operand stack. Several nodes
 * send all these paths through one private helper, so the paths give the same result. A scratch
 * operand is taken from context.ᜍ() between a context.hgc() and its matching context.hfy(), and
 * some nodes turn results that are not finite, normal doubles into 0 or a ValueError.
 */
using System;
using SpreadsheetGear;

internal partial class BondFunctions
{
	internal abstract partial class TernaryFunction2 : FunctionBase2
	{
		/// <summary>
		/// Evaluates in vector form with all three operands. When the third operand is absent,
		/// context.hdu.gzf is passed in its place, so EvaluateTriple never receives null there.
		/// </summary>
		internal override void EvaluateVector(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.EvaluateTriple(ref context, result, this.LeftOperand, this.RightOperand, (this.ThirdOperand != null) ? this.ThirdOperand : context.hdu.gzf);
		}

		/// <summary>
		/// Clones each operand against the record. If every clone is the same reference as the
		/// original, the node is shared unchanged; otherwise a new node is built with the same
		/// kind, function code and cloned operands.
		/// </summary>
		internal override Argument WithOperands(RecordContext record)
		{
			Argument left = this.LeftOperand.CloneWith(record);
			Argument right = this.RightOperand.CloneWith(record);
			Argument third = (this.ThirdOperand != null) ? this.ThirdOperand.CloneWith(record) : null;
			// Reference comparison: for an absent third operand, both sides are null, so the third
			// operand does not force a rebuild.
			if (left == this.LeftOperand && right == this.RightOperand && third == this.ThirdOperand)
			{
				return this;
			}
			return record.ᜁ(record.ᜂ().ᜀ(this.GetNodeKind(), this.GetFunctionCode(), left, right, third, record.ᜅ(), record.ᜃ()));
		}

		/// <summary>
		/// Intersects, bit by bit, the result kinds allowed by this node's flags with the kinds
		/// each operand's Evaluate reports. A kind survives only if every present operand allows
		/// it. The third operand is skipped when null.
		/// </summary>
		internal override Argument.ResultKinds GetCapabilities(ref FormulaCompiler.CalcContext context, int index, EvalOptions options, bool nested = false)
		{
			Argument.ResultKinds kinds = Argument.GetResultKinds(this.GetFlags()) & this.LeftOperand.Evaluate(ref context, index, options, false) & this.RightOperand.Evaluate(ref context, index, options, false);
			if (this.ThirdOperand != null)
			{
				kinds &= this.ThirdOperand.Evaluate(ref context, index, options, false);
			}
			return kinds;
		}

		internal override void Compile(FormulaCompiler compiler)
		{
			this.CompileWith(compiler, FunctionFlags.Bit7 | FunctionFlags.Bit14);
		}

		/// <summary>
		/// Picks the three-operand or two-operand overload of ᜀ depending on whether ThirdOperand
		/// is present.
		/// </summary>
		internal void CompileWith(FormulaCompiler compiler, FunctionFlags flags)
		{
			if (this.ThirdOperand != null)
			{
				this.ᜀ(compiler, flags, this.LeftOperand, this.RightOperand, this.ThirdOperand);
				return;
			}
			this.ᜀ(compiler, flags, this.LeftOperand, this.RightOperand);
		}

		/// <summary>
		/// Registers this node with the context first, then walks the operands in reverse: third
		/// (if any), right, left.
		/// </summary>
		internal override void CollectDependencies(ref FormulaCompiler.CalcContext context)
		{
			context.ᜀ(this);
			if (this.ThirdOperand != null)
				this.ThirdOperand.fyx(ref context);
			this.RightOperand.fyx(ref context);
			this.LeftOperand.fyx(ref context);
		}

		/// <summary>
		/// Runs fyz on each operand in left-to-right order, skipping a null third operand.
		/// </summary>
		internal override void Validate()
		{
			this.LeftOperand.fyz();
			this.RightOperand.fyz();
			if (this.ThirdOperand != null)
				this.ThirdOperand.fyz();
		}
	}

	internal sealed class UnaryTextFunctionNode : UnaryFunction
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 111;
		}

		internal UnaryTextFunctionNode(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit8 | FunctionFlags.Bit14, operand)
		{
		}

		/// <summary>
		/// Reads the operand through fys, passes it through context.ᜅ and stores that in the
		/// result's Format, then calls fxs on the result.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			result.Format.ᜄ(context.ᜅ(this.gac.fys(ref context)));
			result.fxs();
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand source, CellValue2 output)
		{
			output.Format.ᜄ(context.ᜅ(source.ᜠ(ref context)));
			output.fxs();
		}

		/// <summary>
		/// Builds the value in a scratch operand, then hands its Format to the destination before
		/// the matching context.hfy().
		/// </summary>
		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			context.hgc();
			IOperand scratch = context.ᜍ();
			scratch.Format.ᜄ(context.ᜅ(this.gac.fys(ref context)));
			context.ᜀ(ref destination, ref scratch.Format);
			context.hfy();
		}

		/// <summary>
		/// Writes straight into the caller's TagTable, with no scratch operand or finishing fxs
		/// call.
		/// </summary>
		internal override void EvaluateToAccumulator(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			text.ᜄ(context.ᜅ(this.gac.fys(ref context)));
		}

		internal override void Compile(FormulaCompiler compiler)
		{
			this.ᜀ(compiler, FunctionFlags.Bit8 | FunctionFlags.Bit14, this.gac);
		}
	}

	internal sealed class UnaryRangeFunctionNode : UnaryFunction
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 162;
		}

		internal UnaryRangeFunctionNode(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit8 | FunctionFlags.Bit14, operand)
		{
		}

		/// <summary>
		/// Lets the operand write into the result's Format, calls Format.ᜍ() on it, then finishes
		/// with fxs.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.gac.ច(ref context, ref result.Format);
			result.Format.ᜍ();
			result.fxs();
		}

		/// <summary>
		/// Works in place on the source operand. When the source and output are different objects,
		/// the source's Format is copied into the output.
		/// </summary>
		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand source, CellValue2 output)
		{
			source.gdn(ref context);
			source.Format.ᜍ();
			if (source != output)
			{
				output.ᜂ(ref source.Format);
			}
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			context.hgc();
			IOperand scratch = context.ᜍ();
			this.gac.ច(ref context, ref scratch.Format);
			scratch.Format.ᜍ();
			context.ᜀ(ref destination, ref scratch.Format);
			context.hfy();
		}

		/// <summary>
		/// Same steps as Evaluate, but applied to the caller's TagTable, with no fxs call.
		/// </summary>
		internal override void EvaluateToAccumulator(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			this.gac.ច(ref context, ref text);
			text.ᜍ();
		}

		internal override void Compile(FormulaCompiler compiler)
		{
			this.ᜀ(compiler, FunctionFlags.Bit8 | FunctionFlags.Bit14, this.gac);
		}
	}

	internal sealed class SingleValueFunctionNode : UnaryFunction
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 121;
		}

		internal SingleValueFunctionNode(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		/// <summary>
		/// The operand fills the result's Format. If Format.ᜅ() is false, element 0 is turned into
		/// a number through context.ᜀ. Otherwise the result becomes ValueError.Value.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.gac.ច(ref context, ref result.Format);
			if (!result.Format.ᜅ())
			{
				((CellValue2)result).ᜁ((double)context.ᜀ(result.Format.ᜄ(0)));
				return;
			}
			((CellValue2)result).ᜁ(ref context, ValueError.Value);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand source, CellValue2 output)
		{
			source.gdn(ref context);
			if (!source.Format.ᜅ())
			{
				output.ᜁ((double)context.ᜀ(source.Format.ᜄ(0)));
				return;
			}
			output.ᜁ(ref context, ValueError.Value);
		}

		/// <summary>
		/// Goes through EvaluateNumber, so the destination gets 0.0 in the error case, and the
		/// error itself is reported on the context.
		/// </summary>
		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, this.EvaluateNumber(ref context));
		}

		/// <summary>
		/// In the error branch, the error goes to the context and 0.0 is returned as a placeholder.
		/// </summary>
		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			context.hgc();
			IOperand scratch = context.ᜍ();
			this.gac.ច(ref context, ref scratch.Format);
			context.hfy();
			if (!scratch.Format.ᜅ())
			{
				return context.ᜀ(scratch.Format.ᜄ(0));
			}
			context.ᜀ(ValueError.Value);
			return 0.0;
		}
	}

	/// <summary>
	/// Joins the text of all arguments into one TagTable, with the function code 336 given to the
	/// base class.
	/// </summary>
	internal sealed class SumOfArgumentsNode : ArgumentFunctionBase
	{
		internal SumOfArgumentsNode(CalcKind.NodeKind kind, Argument[] arguments) : base(kind, FunctionFlags.Bit8 | FunctionFlags.Bit14, arguments, 336)
		{
		}

		/// <summary>
		/// Accumulates straight into the result's Format, then finishes it with fxs.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.EvaluateToAccumulator(ref context, ref result.Format);
			result.fxs();
		}

		/// <summary>
		/// Combines the evaluated operands in stack slots first through first + child count - 1
		/// into output. Slot 0 starts the accumulation and each later slot is appended. An operand
		/// that is the output object itself is skipped. If context.hfn() turns false, output takes
		/// context.hff() and returns without fxs.
		/// </summary>
		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int first, CellValue2 output)
		{
			for (int i = 0; i < this.GetChildCount(); i++)
			{
				IOperand operand = context.ᜧ()[first + i];
				operand.gdn(ref context);
				if (context.hfn())
				{
					if (output != operand)
					{
						if (i != 0)
						{
							// The combined ᜇ() sizes may not exceed 32767, the largest short. For
							// example, 30000 plus 3000 goes over, so output becomes
							// ValueError.Value and the loop stops.
							if ((int)output.Format.ᜇ() + (int)operand.Format.ᜇ() <= 32767)
							{
								output.Format.ᜁ(ref operand.Format);
								continue;
							}
							output.ᜁ(ref context, ValueError.Value);
							return;
						}
						// For i == 0 the output is set from the operand with ᜅ instead of appended
						// to.
						output.Format.ᜅ(ref operand.Format);
						continue;
					}
					continue;
				}
				else
				{
					output.ᜃ(context.hff());
				}
				return;
			}
			output.fxs();
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			context.hgc();
			IOperand scratch = context.ᜍ();
			this.EvaluateToAccumulator(ref context, ref scratch.Format);
			context.ᜀ(ref destination, ref scratch.Format);
			context.hfy();
		}

		/// <summary>
		/// Argument 0 writes straight into text. Each later argument goes into a scratch operand
		/// and is appended only while context.hfn() holds and the combined ᜇ() size stays within
		/// 32767. On the first failure, ValueError.Value is reported, text is set with ᜅ(0), and no
		/// further arguments are read.
		/// </summary>
		internal override void EvaluateToAccumulator(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			this.arguments[0].ច(ref context, ref text);
			context.hgc();
			IOperand scratch = context.ᜍ();
			for (int i = 1; i < this.GetChildCount(); i++)
			{
				this.arguments[i].ច(ref context, ref scratch.Format);
				if (context.hfn() && (int)text.ᜇ() + (int)scratch.Format.ᜇ() <= 32767)
				{
					text.ᜁ(ref scratch.Format);
				}
				else
				{
					context.ᜀ(ValueError.Value);
					text.ᜅ(0);
					break;
				}
			}
			context.hfy();
		}

		internal override void Compile(FormulaCompiler compiler)
		{
			this.ᜀ(compiler, FunctionFlags.Bit8 | FunctionFlags.Bit14, this.arguments);
		}
	}

	/// <summary>
	/// Computes a statistic over two equal-sized operands read as paired samples. The stored mode
	/// selects the formula and is also returned as the function code.
	/// </summary>
	internal sealed class StatisticalRegressionNode : BinaryFunction2
	{
		private short mode;

		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return this.mode;
		}

		internal StatisticalRegressionNode(CalcKind.NodeKind kind, Argument left, Argument right, int mode) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, left, right)
		{
			this.mode = (short)mode;
		}

		/// <summary>
		/// PrepareChild puts the left operand into result and the right into a scratch slot, then
		/// result is overwritten with the statistic. ComputeStatistic may instead set an error on
		/// result.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.leftOperand.PrepareChild(ref context, result);
			context.hgc();
			IOperand scratch = context.ᜍ();
			this.rightOperand.PrepareChild(ref context, scratch);
			((CellValue2)result).ᜁ(this.ComputeStatistic(ref context, result, scratch));
			context.hfy();
		}

		/// <summary>
		/// Same as Evaluate, but the operands are filled with PushOperand instead of PrepareChild.
		/// </summary>
		internal override void EvaluateWithContext(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.leftOperand.PushOperand(ref context, result);
			context.hgc();
			IOperand scratch = context.ᜍ();
			this.rightOperand.PushOperand(ref context, scratch);
			((CellValue2)result).ᜁ(this.ComputeStatistic(ref context, result, scratch));
			context.hfy();
		}

		/// <summary>
		/// When ᜂ succeeds, the two operands are the stack slots at ᜪ()-1 and ᜪ(). The statistic is
		/// written into the lower slot, which becomes the result.
		/// </summary>
		internal override void ApplyToStack(ref FormulaCompiler.CalcContext context)
		{
			if (this.ᜂ(ref context, false))
			{
				IOperand target = context.ᜧ()[(int)(context.ᜪ() - 1)];
				((CellValue2)target).ᜁ(this.ComputeStatistic(ref context, target, context.ᜧ()[(int)context.ᜪ()]));
				context.hfy();
			}
		}

		/// <summary>
		/// Two passes over the paired cells. The first sums the pairs where both values pass ᜫ()
		/// and counts them, to get the means. The second sums squared deviations and cross products
		/// over the same pairs. Mismatched element counts give ValueError.NA. Too few pairs give
		/// ValueError.Div0. Non-finite results give ValueError.Num. Any error is written onto the
		/// first operand and 0.0 is returned.
		/// </summary>
		private double ComputeStatistic(ref FormulaCompiler.CalcContext context, IOperand first, IOperand second)
		{
			int rows = 1;
			int columns = 1;
			first.ᜀ(ref rows, ref columns);
			int otherRows = 1;
			int otherColumns = 1;
			second.ᜀ(ref otherRows, ref otherColumns);
			// Only the total element count must match, not the shape. A 2x3 range can be paired
			// with a 1x6 range, but not with a 2x2.
			if (rows * columns == otherRows * otherColumns)
			{
				context.hfz();
				// The working values are the stack slot at ᜪ()-1 after hfz() and the operand from
				// ᜍ(). They are reused for every cell and released by hfv() after the second pass.
				IOperand firstValue = context.ᜧ()[(int)(context.ᜪ() - 1)];
				IOperand secondValue = context.ᜍ();
				bool sameShape = rows == otherRows && columns == otherColumns;
				double firstSum = 0.0;
				double secondSum = 0.0;
				int count = 0;
				for (int i = 0; i < columns; i++)
				{
					for (int j = 0; j < rows; j++)
					{
						first.ᜀ(ref context, j, i, (CellValue2)firstValue);
						if (sameShape)
						{
							second.ᜀ(ref context, j, i, (CellValue2)secondValue);
						}
						else
						{
							// For a different shape, the first operand's position is turned into a
							// row-major index into the second. With rows=2, columns=3, cell (j=1,
							// i=2) gives index 5, which maps to (0,5) in a 1x6 second operand.
							int index = j * columns + i;
							second.ᜀ(ref context, index / otherColumns, index % otherColumns, (CellValue2)secondValue);
						}
						// Cells where either side fails ᜫ() are dropped from both operands, so the
						// two samples stay paired.
						if (firstValue.ᜫ() && secondValue.ᜫ())
						{
							count++;
							firstSum += firstValue.ᜱ();
							secondSum += secondValue.ᜱ();
						}
					}
				}
				// When count is 0 these means are NaN, but the count check below sends that case
				// to ValueError.Div0 before the means are used.
				double firstMean = firstSum / (double)count;
				double secondMean = secondSum / (double)count;
				double firstSquares = 0.0;
				double secondSquares = 0.0;
				double crossProducts = 0.0;
				for (int k = 0; k < columns; k++)
				{
					for (int l = 0; l < rows; l++)
					{
						first.ᜀ(ref context, l, k, (CellValue2)firstValue);
						if (sameShape)
						{
							second.ᜀ(ref context, l, k, (CellValue2)secondValue);
						}
						else
						{
							int index = l * columns + k;
							second.ᜀ(ref context, index / otherColumns, index % otherColumns, (CellValue2)secondValue);
						}
						if (firstValue.ᜫ() && secondValue.ᜫ())
						{
							double firstDeviation = firstValue.ᜱ() - firstMean;
							double secondDeviation = secondValue.ᜱ() - secondMean;
							crossProducts += firstDeviation * secondDeviation;
							firstSquares += firstDeviation * firstDeviation;
							secondSquares += secondDeviation * secondDeviation;
						}
					}
				}
				context.hfv();
				// Minimum pairs needed: more than 0 for mode 308, more than 2 for 314, more than 1
				// for every other mode.
				if (count > ((this.mode == 308) ? 0 : ((this.mode == 314) ? 2 : 1)))
				{
					double value;
					switch (this.mode)
					{
						// Sums below use first as y and second as x. For y={1,2,3}, x={2,4,6}:
						// means 2 and 4, crossProducts=4, firstSquares=2, secondSquares=8. Mode
						// 308 gives 4/3.
						case 308:
							value = crossProducts / (double)count;
							break;
						// Intercept: mean y minus slope times mean x. For the example, 2 - (4/8)*4
						// = 0. The MaxValue check turns an infinite or NaN secondSquares into NaN,
						// and NaN becomes ValueError.Num below.
						case 311:
							value = (secondSquares <= double.MaxValue) ? (firstMean - crossProducts / secondSquares * secondMean) : double.NaN;
							break;
						// Squared correlation. For the example, sqrt(2*8)=4, 4/4=1, squared is 1.
						// A zero denominator gives an infinite or NaN value, which is caught by
						// the magnitude check.
						case 313:
							value = Math.Sqrt(firstSquares * secondSquares);
							if (Math.Abs(value) <= double.MaxValue)
							{
								value = crossProducts / value;
								value *= value;
							}
							break;
						// Square root of the residual sum of squares over count - 2. The residual
						// is firstSquares minus crossProducts squared over secondSquares; for the
						// example, 2 - 16/8 = 0, so the result is 0.
						case 314:
							value = (secondSquares <= double.MaxValue) ? Math.Sqrt(1.0 / (double)(count - 2) * (firstSquares - crossProducts * crossProducts / secondSquares)) : double.NaN;
							break;
						// Slope of y on x: crossProducts / secondSquares, which is 0.5 for the
						// example. If every x is equal, 0/0 gives NaN, which leads to
						// ValueError.Num.
						case 315:
							value = (secondSquares <= double.MaxValue) ? (crossProducts / secondSquares) : double.NaN;
							break;
						// Any other mode gives the plain correlation, crossProducts /
						// sqrt(firstSquares * secondSquares), without squaring.
						default:
							value = Math.Sqrt(firstSquares * secondSquares);
							if (Math.Abs(value) <= double.MaxValue)
							{
								value = crossProducts / value;
							}
							break;
					}
					// NaN and infinity fail the MaxValue test and become ValueError.Num. Finite
					// values smaller in magnitude than 2.2250738585072014E-308, the smallest
					// normal double, are returned as 0.0.
					double magnitude = Math.Abs(value);
					if (magnitude <= double.MaxValue)
					{
						if (magnitude >= 2.2250738585072014E-308)
						{
							return value;
						}
						return 0.0;
					}
					((CellValue2)first).ᜁ(ref context, ValueError.Num);
					return 0.0;
				}
				else
				{
					((CellValue2)first).ᜁ(ref context, ValueError.Div0);
				}
			}
			else
			{
				((CellValue2)first).ᜁ(ref context, ValueError.NA);
			}
			return 0.0;
		}
	}

	internal sealed class ScalarPassThroughNode : UnaryFunction
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 16;
		}

		internal ScalarPassThroughNode(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		/// <summary>
		/// Every path passes the operand's fql value through context.ᜉ and stores or returns that
		/// number.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.ᜉ(this.gac.fql(ref context)));
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand source, CellValue2 output)
		{
			output.ᜁ(context.ᜉ(source.ᜐ(ref context)));
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.ᜉ(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.ᜉ(this.gac.fql(ref context));
		}

		internal override void EvaluateToCell(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.ᜉ(this.gac.fql(ref context)));
		}
	}

	internal sealed class HyperbolicCosineNode : UnaryFunction
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 230;
		}

		internal HyperbolicCosineNode(CalcKind.NodeKind kind, Argument operand) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand)
		{
		}

		/// <summary>
		/// Stores Math.Cosh of the operand's fql value.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(Math.Cosh(this.gac.fql(ref context)));
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand source, CellValue2 output)
		{
			output.ᜁ(context.ᜊ(source.ᜐ(ref context)));
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, context.ᜊ(this.gac.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return context.ᜊ(this.gac.fql(ref context));
		}

		internal override void EvaluateToCell(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.ᜊ(this.gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Counts items by resetting the shared counter context.hdw.fsn and letting the argument walk
	/// call back into the Count* overrides, which add to it.
	/// </summary>
	internal sealed class CountFunctionNode : ArgumentListFunction
	{
		internal CountFunctionNode(CalcKind.NodeKind kind, Argument[] arguments, int functionId) : base(kind, arguments, functionId)
		{
		}

		/// <summary>
		/// A block of values adds its length to the counter, whatever the values are.
		/// </summary>
		internal override void CountDoubles(ref FormulaCompiler.CalcContext context, double[] values, int start, int count)
		{
			context.hdw.fsn += count;
		}

		internal override void CountObjects(ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count)
		{
			context.hdw.fsn += count;
		}

		internal override void CountNumber(ref FormulaCompiler.CalcContext context, double value)
		{
			context.hdw.fsn++;
		}

		internal override void CountOne(ref FormulaCompiler.CalcContext context)
		{
			context.hdw.fsn++;
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ((double)this.CountItems(ref context, false));
		}

		internal override void EvaluateVector(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ((double)this.CountItems(ref context, true));
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			int count = this.CountItems(ref context, false);
			destination.ᜀ(ref context, (double)count);
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return (double)this.CountItems(ref context, false);
		}

		/// <summary>
		/// Works only when ᜂ succeeds and context.hfn() holds. It uses the same save, reset and
		/// restore of the hdw fields as CountItems, so an outer count in progress keeps its total.
		/// </summary>
		internal override void ApplyToStack(ref FormulaCompiler.CalcContext context)
		{
			Argument savedSource = context.hdw.fsl;
			ValueTracking.EvaluationState savedState = context.hdw.fsv;
			int savedCount = context.hdw.fsn;
			if (this.ᜂ(ref context, true) && context.hfn())
			{
				context.hdw.fsn = 0;
				// functionId 169 picks evaluation state ᜁ; any other id picks ᜀ.
				context.hdw.fsv = ((this.functionId == 169) ? ValueTracking.EvaluationState.ᜁ : ValueTracking.EvaluationState.ᜀ);
				context.hdw.fsl = this;
				this.EvaluateRange(ref context, 1);
				((CellValue2)context.ᜍ()).ᜁ((double)context.hdw.fsn);
				context.ᜮ();
				context.hdw.fsn = savedCount;
				context.hdw.fsv = savedState;
				context.hdw.fsl = savedSource;
			}
		}

		/// <summary>
		/// Saves the counter, state and source fields of context.hdw, resets the counter to 0 and
		/// marks this node as the source, then runs the arguments. The final counter is the result,
		/// and the saved fields are restored afterwards. If context.hfn() is false at entry, it
		/// returns 0 and leaves those fields as they were.
		/// </summary>
		private int CountItems(ref FormulaCompiler.CalcContext context, bool vector)
		{
			Argument savedSource = context.hdw.fsl;
			ValueTracking.EvaluationState savedState = context.hdw.fsv;
			int savedCount = context.hdw.fsn;
			int result = 0;
			if (context.hfn())
			{
				context.hdw.fsn = 0;
				context.hdw.fsv = ((this.functionId == 169) ? ValueTracking.EvaluationState.ᜁ : ValueTracking.EvaluationState.ᜀ);
				context.hdw.fsl = this;
				// The scalar path evaluates each argument with fyr and calls context.ᜮ() after
				// each one. The vector path makes one ᜀ call over the whole argument list.
				if (!vector)
				{
					int i = 0;
					while (i < this.GetChildCount())
					{
						this.arguments[i].fyr(ref context);
						context.ᜮ();
						i++;
					}
				}
				else
				{
					this.ᜀ(ref context, true, 1, true);
				}
				result = context.hdw.fsn;
				context.hdw.fsn = savedCount;
				context.hdw.fsv = savedState;
				context.hdw.fsl = savedSource;
			}
			return result;
		}
	}

	internal sealed class ColumnReductionNode : ArgumentListFunction
	{
		internal ColumnReductionNode(CalcKind.NodeKind kind, Argument[] arguments) : base(kind, arguments, 347)
		{
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(this.ComputeAggregate(ref context, false));
		}

		internal override void EvaluateVector(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(this.ComputeAggregate(ref context, true));
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, this.ComputeAggregate(ref context, false));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return this.ComputeAggregate(ref context, false);
		}

		/// <summary>
		/// Replaces the top operand with its own ᜅ result, but only when ᜂ succeeds and
		/// context.hfn() holds.
		/// </summary>
		internal override void ApplyToStack(ref FormulaCompiler.CalcContext context)
		{
			if (this.ᜂ(ref context, true) && context.hfn())
			{
				IOperand top = context.ᜍ();
				((CellValue2)top).ᜁ(top.ᜅ(ref context));
			}
		}

		/// <summary>
		/// Evaluates only the first argument into a scratch operand. PushOperand is used in vector
		/// mode, PrepareChild otherwise. The result is read with ᜅ, or is 0.0 when context.hfn() is
		/// false afterwards.
		/// </summary>
		private double ComputeAggregate(ref FormulaCompiler.CalcContext context, bool vector)
		{
			context.hgc();
			IOperand scratch = context.ᜍ();
			if (!vector)
			{
				this.arguments[0].PrepareChild(ref context, scratch);
			}
			else
			{
				this.arguments[0].PushOperand(ref context, scratch);
			}
			double result = context.hfn() ? scratch.ᜅ(ref context) : 0.0;
			context.hfy();
			return result;
		}
	}

	internal sealed class TernaryMathHelpers : TernaryFunction2
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 278;
		}

		internal TernaryMathHelpers(CalcKind.NodeKind kind, Argument first, Argument second, Argument third) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, first, second, third)
		{
		}

		/// <summary>
		/// The left operand is read as an integer through fys; the other two are read as doubles
		/// through fql. Every path ends in ComputeDistribution.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(TernaryMathHelpers.ComputeDistribution(ref context, this.LeftOperand.fys(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.fql(ref context)));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 output)
		{
			// The three inputs sit in consecutive stack slots starting at index.
			output.ᜁ(TernaryMathHelpers.ComputeDistribution(ref context, context.ᜧ()[index].ᜠ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context)));
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, TernaryMathHelpers.ComputeDistribution(ref context, this.LeftOperand.fys(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return TernaryMathHelpers.ComputeDistribution(ref context, this.LeftOperand.fys(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.fql(ref context));
		}

		internal override void EvaluateToCell(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(TernaryMathHelpers.ComputeDistribution(ref context, this.LeftOperand.fys(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.fql(ref context)));
		}

		/// <summary>
		/// Passes the inputs to គ.ᜀ. A NaN or infinite result reports ValueError.Num and returns
		/// 0.0. A finite result smaller in magnitude than the smallest normal double is returned as
		/// 0.0.
		/// </summary>
		internal static double ComputeDistribution(ref FormulaCompiler.CalcContext context, int count, double first, double second)
		{
			double value = global::គ.ᜀ(count, first, second);
			double magnitude = Math.Abs(value);
			if (magnitude <= double.MaxValue)
			{
				if (magnitude >= 2.2250738585072014E-308)
				{
					return value;
				}
				return 0.0;
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Adds a fixed boolean to three-operand nodes and makes it part of equality and hashing, so
	/// otherwise equal nodes with different flags are not treated as the same.
	/// </summary>
	internal abstract class ModeFlaggedTernaryNode : TernaryFunction2
	{
		private readonly bool flagged;

		[System.Runtime.CompilerServices.SpecialName]
		protected bool IsFlagged()
		{
			return this.flagged;
		}

		internal override bool IsEquivalentTo(Argument other)
		{
			// && short-circuits, so the cast to ModeFlaggedTernaryNode runs only after
			// base.IsEquivalentTo has returned true.
			return base.IsEquivalentTo(other) && this.IsFlagged() == ((ModeFlaggedTernaryNode)other).IsFlagged();
		}

		public override int GetHashCode()
		{
			// Mixes in 1 or 3 depending on the flag, so two nodes that are equal under
			// IsEquivalentTo also get the same hash.
			return HashOps.ᜀ(base.GetHashCode(), this.IsFlagged() ? 1 : 3);
		}

		internal ModeFlaggedTernaryNode(CalcKind.NodeKind kind, FunctionFlags flags, Argument first, Argument second, Argument third, bool flagged) : base(kind, flags, first, second, third)
		{
			this.flagged = flagged;
		}
	}

	internal sealed class FlaggedTernaryFunctionNode : ModeFlaggedTernaryNode
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 65;
		}

		internal FlaggedTernaryFunctionNode(CalcKind.NodeKind kind, Argument first, Argument second, Argument third, bool flagged) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, first, second, third, flagged)
		{
		}

		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(this.ComputeIntegerResult(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.fql(ref context)));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 output)
		{
			output.ᜁ(this.ComputeIntegerResult(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context)));
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			destination.ᜀ(ref context, this.ComputeIntegerResult(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.fql(ref context)));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return this.ComputeIntegerResult(ref context, this.LeftOperand.fql(ref context), this.RightOperand.fql(ref context), this.ThirdOperand.fql(ref context));
		}

		internal override void Compile(FormulaCompiler compiler)
		{
			this.ᜀ(compiler, FunctionFlags.Bit7 | FunctionFlags.Bit14, this.LeftOperand, this.RightOperand, this.ThirdOperand);
		}

		/// <summary>
		/// The bounds are exclusive. The first two inputs must lie strictly between -32768 and
		/// 32767, and the third strictly inside the int range. Each value goes through context.ᜐ
		/// before DateUtils.ᜀ is called with the flag. An input of 40000, or a negative result from
		/// DateUtils.ᜀ, gives ValueError.Num and 0.0.
		/// </summary>
		private double ComputeIntegerResult(ref FormulaCompiler.CalcContext context, double first, double second, double third)
		{
			if (first > -32768.0 && first < 32767.0 && second > -32768.0 && second < 32767.0 && third > -2147483648.0 && third < 2147483647.0)
			{
				int value = DateUtils.ᜀ(context.ᜐ(first), context.ᜐ(second), context.ᜐ(third), this.IsFlagged());
				if (value >= 0)
				{
					return (double)value;
				}
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	internal sealed partial class FlaggedIndexedTernaryNode : ModeFlaggedTernaryNode
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal override int GetFunctionCode()
		{
			return 351;
		}

		internal FlaggedIndexedTernaryNode(CalcKind.NodeKind kind, Argument first, Argument second, Argument third, bool flagged) : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, first, second, third, flagged)
		{
		}

		/// <summary>
		/// Delegates to EvaluateNumber, so both paths share the same scratch handling.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(this.EvaluateNumber(ref context));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 output)
		{
			// Calls gdh on the third operand's slot first, then passes that operand to ᜀ. The
			// first two slots are converted to double with ᜐ and cast to int, dropping any
			// fraction.
			context.ᜧ()[index + 2].gdh(ref context);
			output.ᜁ(this.ᜀ(ref context, (int)context.ᜧ()[index].ᜐ(ref context), (int)context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2]));
		}

		internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource destination)
		{
			context.hgc();
			IOperand scratch = context.ᜍ();
			this.ThirdOperand.PrepareChild(ref context, scratch);
			destination.ᜀ(ref context, this.ᜀ(ref context, (int)this.LeftOperand.fql(ref context), (int)this.RightOperand.fql(ref context), scratch));
			context.hfy();
		}

		/// <summary>
		/// The third operand is prepared into a scratch operand and passed to ᜀ as an IOperand. The
		/// left and right operands are cast to int, so 3.9 becomes 3. The scratch is released after
		/// the call.
		/// </summary>
		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			context.hgc();
			IOperand scratch = context.ᜍ();
			this.ThirdOperand.PrepareChild(ref context, scratch);
			double result = this.ᜀ(ref context, (int)this.LeftOperand.fql(ref context), (int)this.RightOperand.fql(ref context), scratch);
			context.hfy();
			return result;
		}

		internal override void Compile(FormulaCompiler compiler)
		{
			this.ᜀ(compiler, FunctionFlags.Bit7 | FunctionFlags.Bit14, this.LeftOperand, this.RightOperand, this.ThirdOperand);
		}
	}
}
