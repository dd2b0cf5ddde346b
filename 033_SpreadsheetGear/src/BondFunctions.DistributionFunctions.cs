using System;

internal partial class BondFunctions
{
	internal partial class BinomDistFunction : ComplexOperation
	{
		/// <summary>
		/// Reads four consecutive slots starting at index: two integers, then a double and a
		/// boolean. This is the order ResolveReference pushes them from start + 1, and the
		/// ComputeBeta result is stored in target.
		/// </summary>
		internal override void WriteArgument(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			target.AssignResult(BetaDistributionNode.ComputeBeta(ref context, BondFunctions.EvaluateInteger(ref context, context.Stack()[index]), BondFunctions.EvaluateInteger(ref context, context.Stack()[index + 1]), BondFunctions.EvaluateDouble(ref context, context.Stack()[index + 2]), BondFunctions.EvaluateBoolean(ref context, context.Stack()[index + 3])));
		}

		/// <summary>
		/// Takes the slot-by-slot path only when the node is implicitly wrapped or the context is
		/// in array mode; in every other case it goes straight to EvaluateScalar.
		/// </summary>
		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			if (this.IsImplicitlyWrapped() || context.IsArrayMode())
			{
				// The argument scope is opened before any slot is pushed and closed with the saved
				// value only after the slots are popped, so the pair brackets all stack work on
				// both the error and success branches.
				bool savedScope = context.BeginArgumentScope();
				// start is the stack top before the pushes, so argument i lands in slot start + 1
				// + i; for the four arguments here that is start + 1 through start + 4.
				int start = context.StackTop();
				bool hasArray = false;
				for (int index = 0; index < this.GetChildCount(); index++)
				{
					context.PushSlot();
					IOperand slot = context.TopSlot();
					Argument argument = this.arguments[index];
					// Numeric arguments are pushed as operands and others are prepared into the
					// slot; either way each argument fills exactly one slot, which keeps the
					// offsets read by WriteArgument aligned.
					if (argument.ReturnsNumber())
					{
						argument.PushOperand(ref context, slot);
					}
					else
					{
						argument.PrepareChild(ref context, slot);
					}
					// This check is not filtered by TakesSingleValue, unlike the other
					// ComplexOperation classes below, so any argument that IsArrayArgument accepts
					// selects the array path.
					if (this.IsArrayArgument(ref context, argument, slot))
					{
						hasArray = true;
					}
				}
				// An error raised while filling the slots skips both evaluations and is copied
				// into result instead.
				if (context.HasNoError())
				{
					if (hasArray)
					{
						// EvaluateRange is handed the first argument slot, and the answer is read
						// back from that same slot rather than from the stack top.
						this.EvaluateRange(ref context, start + 1, false);
						result.CopyFrom(ref context, context.Stack()[start + 1], false);
					}
					else
					{
						EvaluateScalar(ref context, result);
					}
				}
				else
				{
					result.SetError(context.LastError());
				}
				// Pops exactly as many slots as were pushed since start, so the caller finds the
				// stack as it was on either branch.
				context.PopSlots(context.StackTop() - start);
				context.EndArgumentScope(savedScope);
				return;
			}
			EvaluateScalar(ref context, result);
		}

		/// <summary>
		/// Evaluates the four arguments from the child nodes rather than from stack slots and
		/// stores the number in the value source.
		/// </summary>
		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			result.StoreNumber(ref context, BetaDistributionNode.ComputeBeta(ref context, BondFunctions.EvaluateInteger(ref context, this.arguments[0]), BondFunctions.EvaluateInteger(ref context, this.arguments[1]), BondFunctions.EvaluateDouble(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3])));
		}

		/// <summary>
		/// Same computation as EvaluateInto, returned as a plain double.
		/// </summary>
		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return BetaDistributionNode.ComputeBeta(ref context, BondFunctions.EvaluateInteger(ref context, this.arguments[0]), BondFunctions.EvaluateInteger(ref context, this.arguments[1]), BondFunctions.EvaluateDouble(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3]));
		}
	}

	internal class BinomInvFunction : TernaryFunction
	{
		internal BinomInvFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double trials, double probability, double alpha)
		{
			// Only trials goes through ToInteger; probability and alpha are passed on unchanged.
			return TernaryMathHelpers.ComputeDistribution(ref context, context.ToInteger(trials), probability, alpha);
		}
	}

	internal class ChiSqDistFunction : ComplexOperation
	{
		internal ChiSqDistFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// The third argument picks the branch: true gives ChiSquareCumulative, false
		/// ChiSquareDensity. In both, the second argument goes through ToDegreesOfFreedom first.
		/// The flag is evaluated before the other two arguments.
		/// </summary>
		internal override void EvaluateScalar(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			if (BondFunctions.EvaluateBoolean(ref context, this.arguments[2]))
			{
				((CellValue2)result).AssignResult(context.ChiSquareCumulative(BondFunctions.EvaluateDouble(ref context, this.arguments[0]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, this.arguments[1]))));
				return;
			}
			((CellValue2)result).AssignResult(context.ChiSquareDensity(BondFunctions.EvaluateDouble(ref context, this.arguments[0]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, this.arguments[1]))));
		}

		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// Same slot-filling scheme as BinomDistFunction.ResolveReference, here with three
			// slots from start + 1.
			if (this.IsImplicitlyWrapped() || context.IsArrayMode())
			{
				bool savedScope = context.BeginArgumentScope();
				int start = context.StackTop();
				bool hasArray = false;
				for (int index = 0; index < this.GetChildCount(); index++)
				{
					context.PushSlot();
					IOperand slot = context.TopSlot();
					Argument argument = this.arguments[index];
					if (argument.ReturnsNumber())
					{
						argument.PushOperand(ref context, slot);
					}
					else
					{
						argument.PrepareChild(ref context, slot);
					}
					// TakesSingleValue returns true in this class, so any of the three
					// arguments can switch the call to the array path.
					if (TakesSingleValue(index) && this.IsArrayArgument(ref context, argument, slot))
					{
						hasArray = true;
					}
				}
				if (context.HasNoError())
				{
					if (hasArray)
					{
						this.EvaluateRange(ref context, start + 1, false);
						result.CopyFrom(ref context, context.Stack()[start + 1], false);
					}
					else
					{
						EvaluateScalar(ref context, result);
					}
				}
				else
				{
					result.SetError(context.LastError());
				}
				context.PopSlots(context.StackTop() - start);
				context.EndArgumentScope(savedScope);
				return;
			}
			EvaluateScalar(ref context, result);
		}

		/// <summary>
		/// Returning true for every index lets each argument be tested by IsArrayArgument in
		/// ResolveReference.
		/// </summary>
		internal override bool TakesSingleValue(int index)
		{
			return true;
		}

		/// <summary>
		/// Reads slots index, index + 1 and index + 2 in argument order, with the cumulative flag
		/// in the last one.
		/// </summary>
		internal override void WriteArgument(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			if (BondFunctions.EvaluateBoolean(ref context, context.Stack()[index + 2]))
			{
				target.AssignResult(context.ChiSquareCumulative(BondFunctions.EvaluateDouble(ref context, context.Stack()[index]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, context.Stack()[index + 1]))));
				return;
			}
			target.AssignResult(context.ChiSquareDensity(BondFunctions.EvaluateDouble(ref context, context.Stack()[index]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, context.Stack()[index + 1]))));
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			if (BondFunctions.EvaluateBoolean(ref context, this.arguments[2]))
			{
				result.StoreNumber(ref context, context.ChiSquareCumulative(BondFunctions.EvaluateDouble(ref context, this.arguments[0]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, this.arguments[1]))));
				return;
			}
			result.StoreNumber(ref context, context.ChiSquareDensity(BondFunctions.EvaluateDouble(ref context, this.arguments[0]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, this.arguments[1]))));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			if (BondFunctions.EvaluateBoolean(ref context, this.arguments[2]))
			{
				return context.ChiSquareCumulative(BondFunctions.EvaluateDouble(ref context, this.arguments[0]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, this.arguments[1])));
			}
			return context.ChiSquareDensity(BondFunctions.EvaluateDouble(ref context, this.arguments[0]), context.ToDegreesOfFreedom(BondFunctions.EvaluateDouble(ref context, this.arguments[1])));
		}
	}

	internal class ChiSqDistRtFunction : BinaryFunction
	{
		internal ChiSqDistRtFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// Only the degrees argument is converted by ToDegreesOfFreedom; value is passed as given.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext context, double value, double degrees)
		{
			return context.ChiSquareRightTail(value, context.ToDegreesOfFreedom(degrees));
		}
	}

	internal class ChiSqInvFunction : BinaryFunction
	{
		internal ChiSqInvFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// probability is passed as given; degrees is converted as in ChiSqDistRtFunction.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext context, double probability, double degrees)
		{
			return context.ChiSquareInverse(probability, context.ToDegreesOfFreedom(degrees));
		}
	}

	internal class ChiSqInvRtFunction : BinaryFunction
	{
		internal ChiSqInvRtFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double probability, double degrees)
		{
			return context.ChiSquareInverseRightTail(probability, context.ToDegreesOfFreedom(degrees));
		}
	}

	internal class ChiSqTestFunction : ComplexOperation
	{
		internal ChiSqTestFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// The first argument is prepared into result itself, so result holds the observed data
		/// until the test value overwrites it. Only the expected data needs a scratch slot, which
		/// is popped after the computation.
		/// </summary>
		internal override void EvaluateScalar(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.arguments[0].PrepareChild(ref context, result);
			context.PushSlot();
			IOperand expected = context.TopSlot();
			this.arguments[1].PrepareChild(ref context, expected);
			((CellValue2)result).AssignResult(SequenceOperations.ChiSquareTest(ref context, result, expected));
			context.PopSlot();
		}

		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// Same layout as EvaluateScalar, but both arguments are pushed as operands instead of
			// prepared.
			this.arguments[0].PushOperand(ref context, result);
			context.PushSlot();
			IOperand expected = context.TopSlot();
			this.arguments[1].PushOperand(ref context, expected);
			((CellValue2)result).AssignResult(SequenceOperations.ChiSquareTest(ref context, result, expected));
			context.PopSlot();
		}

		internal override void FinalizeResult(ref FormulaCompiler.CalcContext context)
		{
			// When CollectArguments succeeds, the two arguments occupy the top two slots: observed
			// at StackTop() - 1 and expected at StackTop().
			if (this.CollectArguments(ref context, false))
			{
				IOperand actual = context.Stack()[context.StackTop() - 1];
				((CellValue2)actual).AssignResult(SequenceOperations.ChiSquareTest(ref context, actual, context.Stack()[context.StackTop()]));
				// GetChildCount() - 1 slots are popped, which for two children removes only the
				// expected slot and leaves the test value where the first argument was.
				context.PopSlots(this.GetChildCount() - 1);
			}
		}
	}

	internal sealed class ConfidenceNormFunction : TernaryFunction
	{
		internal ConfidenceNormFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double alpha, double deviation, double size)
		{
			// size goes through ToInteger before the helper sees it; alpha and deviation are
			// passed unchanged.
			return TernaryStatHelpers.NormalConfidence(ref context, alpha, deviation, context.ToInteger(size));
		}
	}

	internal sealed class ConfidenceTFunction : TernaryFunction
	{
		internal ConfidenceTFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double alpha, double deviation, double size)
		{
			int count = context.ToInteger(size);
			// All four conditions must hold or control falls through to #NUM: alpha strictly
			// between 0 and 1, deviation above 0, and a count of at least 1 after integer
			// conversion.
			if (alpha > 0d && alpha < 1d && deviation > 0d && count > 0)
			{
				// Degrees of freedom are count - 1. For alpha 0.05, deviation 2 and size 4 this is
				// InverseStudentT(0.05, 3) * 2 / 2, the inverse value itself.
				double interval = context.InverseStudentT(alpha, count - 1) * deviation / System.Math.Sqrt((double)count);
				double magnitude = System.Math.Abs(interval);
				// NaN and infinities fail the <= double.MaxValue test and reach #NUM. Finite
				// magnitudes below 2.2250738585072014E-308, the smallest normal double, are
				// flushed to 0, so a subnormal value is never returned.
				if (magnitude <= double.MaxValue)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return interval;
					}
					return 0d;
				}
			}
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0d;
		}
	}

	internal sealed class CovarianceFunction : ComplexOperation
	{
		/// <summary>
		/// Selects the divisor in ComputeCovariance: 54 divides by count - 1, 53 by count, and any
		/// other value yields 0. It is set once by the constructor.
		/// </summary>
		private int statisticKind;

		internal CovarianceFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, int statistic) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
			this.statisticKind = statistic;
		}

		/// <summary>
		/// As in ChiSqTestFunction, result first holds the first array and is then overwritten by
		/// the covariance; the second array uses one scratch slot.
		/// </summary>
		internal override void EvaluateScalar(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.arguments[0].PrepareChild(ref context, result);
			context.PushSlot();
			IOperand second = context.TopSlot();
			this.arguments[1].PrepareChild(ref context, second);
			((CellValue2)result).AssignResult(this.ComputeCovariance(ref context, result, second));
			context.PopSlot();
		}

		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.arguments[0].PushOperand(ref context, result);
			context.PushSlot();
			IOperand second = context.TopSlot();
			this.arguments[1].PushOperand(ref context, second);
			((CellValue2)result).AssignResult(this.ComputeCovariance(ref context, result, second));
			context.PopSlot();
		}

		/// <summary>
		/// Same stack layout as ChiSqTestFunction.FinalizeResult: the first array sits just below
		/// the top and the second at the top, and the result is left in the first array's slot.
		/// </summary>
		internal override void FinalizeResult(ref FormulaCompiler.CalcContext context)
		{
			if (this.CollectArguments(ref context, false))
			{
				IOperand first = context.Stack()[context.StackTop() - 1];
				((CellValue2)first).AssignResult(this.ComputeCovariance(ref context, first, context.Stack()[context.StackTop()]));
				context.PopSlots(this.GetChildCount() - 1);
			}
		}

		/// <summary>
		/// Pairs the two arrays item by item and keeps only pairs where both items are numeric. It
		/// then computes the covariance in two passes: first the means, then the products of
		/// deviations from those means. On error it writes the error into firstArray and returns 0.
		/// </summary>
		private double ComputeCovariance(ref FormulaCompiler.CalcContext context, IOperand firstArray, IOperand secondArray)
		{
			// Sizes start at 1 by 1 before GetSize fills them in.
			int firstRows = 1;
			int firstColumns = 1;
			firstArray.GetSize(ref firstRows, ref firstColumns);
			int secondRows = 1;
			int secondColumns = 1;
			secondArray.GetSize(ref secondRows, ref secondColumns);
			// Only the element counts must match, not the shapes, so a 1 by 4 row can pair with a
			// 4 by 1 column. Unequal counts give #N/A without any slots being pushed.
			if (firstRows * firstColumns == secondRows * secondColumns)
			{
				// The two pushed slots are reusable buffers for one item of each array. They are
				// popped before every return below, so each path from here on leaves the stack
				// balanced.
				context.PushTwoSlots();
				IOperand first = context.Stack()[context.StackTop() - 1];
				IOperand second = context.TopSlot();
				bool sameShape = firstRows == secondRows && firstColumns == secondColumns;
				double sumFirst = 0d;
				double sumSecond = 0d;
				int count = 0;
				for (int column = 0; column < firstColumns; column++)
				{
					for (int row = 0; row < firstRows; row++)
					{
						firstArray.GetItem(ref context, row, column, (CellValue2)first);
						if (sameShape)
						{
							secondArray.GetItem(ref context, row, column, (CellValue2)second);
						}
						else
						{
							// Maps the item to its row-major position and reads the item at the
							// same position in the second array. For a 2 by 3 first array and a 3
							// by 2 second, row 1, column 2 gives position 5, which reads row 2,
							// column 1 of the second.
							int position = row * firstColumns + column;
							secondArray.GetItem(ref context, position / secondColumns, position % secondColumns, (CellValue2)second);
						}
						// A pair with a non-numeric item on either side is left out of both sums
						// and of count, so the two sides stay matched.
						if (first.IsNumeric() && second.IsNumeric())
						{
							count++;
							sumFirst += first.GetNumber();
							sumSecond += second.GetNumber();
						}
					}
				}
				// When count is 0 these divisions give NaN, but the count test after the second
				// pass turns that case into #DIV/0! before any covariance is formed.
				double meanFirst = sumFirst / count;
				double meanSecond = sumSecond / count;
				double sumSquaresFirst = 0d;
				double sumSquaresSecond = 0d;
				double sumProducts = 0d;
				// The second pass reads the items in the same order with the same pairing, so
				// exactly the pairs counted above contribute. Subtracting the means first avoids
				// working with large raw sums of products.
				for (int column = 0; column < firstColumns; column++)
				{
					for (int row = 0; row < firstRows; row++)
					{
						firstArray.GetItem(ref context, row, column, (CellValue2)first);
						if (sameShape)
						{
							secondArray.GetItem(ref context, row, column, (CellValue2)second);
						}
						else
						{
							int position = row * firstColumns + column;
							secondArray.GetItem(ref context, position / secondColumns, position % secondColumns, (CellValue2)second);
						}
						if (first.IsNumeric() && second.IsNumeric())
						{
							double deltaFirst = first.GetNumber() - meanFirst;
							double deltaSecond = second.GetNumber() - meanSecond;
							sumProducts += deltaFirst * deltaSecond;
							sumSquaresFirst += deltaFirst * deltaFirst;
							sumSquaresSecond += deltaSecond * deltaSecond;
						}
					}
				}
				// Popped before the count check so that the error and success returns below all
				// leave the stack as found.
				context.PopTwoSlots();
				// Kind 53 needs at least one numeric pair and every other kind at least two; fewer
				// gives #DIV/0!. Example: pairs (1,2) and (3,6) give means 2 and 4, deviations
				// (-1,-2) and (1,2), and sumProducts 4. Kind 54 then returns 4 / 1 = 4 and kind 53
				// returns 4 / 2 = 2.
				if (count > (this.statisticKind == 53 ? 0 : 1))
				{
					double covariance;
					switch (this.statisticKind)
					{
					case 54:
						covariance = sumProducts / (count - 1);
						break;
					case 53:
						covariance = sumProducts / count;
						break;
					default:
						covariance = 0d;
						break;
					}
					// Same magnitude rule as ConfidenceTFunction: NaN or infinite gives #NUM and a
					// subnormal value becomes 0.
					double magnitude = System.Math.Abs(covariance);
					if (magnitude <= double.MaxValue)
					{
						if (magnitude >= 2.2250738585072014E-308)
						{
							return covariance;
						}
						return 0d;
					}
					((CellValue2)firstArray).AssignError(ref context, SpreadsheetGear.ValueError.Num);
					return 0d;
				}
				((CellValue2)firstArray).AssignError(ref context, SpreadsheetGear.ValueError.Div0);
				return 0d;
			}
			((CellValue2)firstArray).AssignError(ref context, SpreadsheetGear.ValueError.NA);
			return 0d;
		}
	}

	internal sealed class ExponDistFunction : ComplexOperation
	{
		internal ExponDistFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// Passes two doubles and the flag to ExponentialValue; here the flag is evaluated last,
		/// not first as in ChiSqDistFunction.
		/// </summary>
		internal override void EvaluateScalar(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).AssignResult(ArgumentTripleOperations.ExponentialValue(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateDouble(ref context, this.arguments[1]), BondFunctions.EvaluateBoolean(ref context, this.arguments[2])));
		}

		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// Same slot-filling scheme as the other ComplexOperation classes, with three slots
			// from start + 1.
			if (this.IsImplicitlyWrapped() || context.IsArrayMode())
			{
				bool savedScope = context.BeginArgumentScope();
				int start = context.StackTop();
				bool hasArray = false;
				for (int index = 0; index < this.GetChildCount(); index++)
				{
					context.PushSlot();
					IOperand slot = context.TopSlot();
					Argument argument = this.arguments[index];
					if (argument.ReturnsNumber())
					{
						argument.PushOperand(ref context, slot);
					}
					else
					{
						argument.PrepareChild(ref context, slot);
					}
					if (TakesSingleValue(index) && this.IsArrayArgument(ref context, argument, slot))
					{
						hasArray = true;
					}
				}
				if (context.HasNoError())
				{
					if (hasArray)
					{
						this.EvaluateRange(ref context, start + 1, false);
						result.CopyFrom(ref context, context.Stack()[start + 1], false);
					}
					else
					{
						EvaluateScalar(ref context, result);
					}
				}
				else
				{
					result.SetError(context.LastError());
				}
				context.PopSlots(context.StackTop() - start);
				context.EndArgumentScope(savedScope);
				return;
			}
			EvaluateScalar(ref context, result);
		}

		/// <summary>
		/// True for every index, so each of the three arguments may trigger the array path.
		/// </summary>
		internal override bool TakesSingleValue(int index)
		{
			return true;
		}

		/// <summary>
		/// Reads the three consecutive slots from index in argument order, with the flag last.
		/// </summary>
		internal override void WriteArgument(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			target.AssignResult(ArgumentTripleOperations.ExponentialValue(ref context, BondFunctions.EvaluateDouble(ref context, context.Stack()[index]), BondFunctions.EvaluateDouble(ref context, context.Stack()[index + 1]), BondFunctions.EvaluateBoolean(ref context, context.Stack()[index + 2])));
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			result.StoreNumber(ref context, ArgumentTripleOperations.ExponentialValue(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateDouble(ref context, this.arguments[1]), BondFunctions.EvaluateBoolean(ref context, this.arguments[2])));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return ArgumentTripleOperations.ExponentialValue(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateDouble(ref context, this.arguments[1]), BondFunctions.EvaluateBoolean(ref context, this.arguments[2]));
		}
	}

	internal sealed class FDistRtFunction : TernaryFunction
	{
		internal FDistRtFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double value, double numeratorDegrees, double denominatorDegrees)
		{
			// Both degree arguments are converted by ToInteger. The value is computed only when
			// both degrees are above 0 and value is at least 0; otherwise the result is #NUM.
			int numerator = context.ToInteger(numeratorDegrees);
			int denominator = context.ToInteger(denominatorDegrees);
			if (numerator > 0 && denominator > 0 && value >= 0d)
			{
				// Regularized beta at d / (d + n*x) with parameters d/2 and n/2; for n = 2, d = 4
				// and x = 1 that is the beta at 4/6 with parameters 2 and 1. Since d / (d + n*x) =
				// 1 - n*x / (d + n*x) and the parameters are swapped, this is the complement of
				// the cumulative branch in FDistFunction.ComputeTDistribution.
				double probability = Arithmetic.RegularizedBeta(denominator / (denominator + numerator * value), denominator * 0.5, numerator * 0.5);
				double magnitude = System.Math.Abs(probability);
				// Same magnitude rule as above: NaN or infinite reaches #NUM, and a subnormal
				// value becomes 0.
				if (magnitude <= double.MaxValue)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return probability;
					}
					return 0d;
				}
			}
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0d;
		}
	}

	internal sealed class FInvRtFunction : TernaryFunction
	{
		internal FInvRtFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double probability, double numeratorDegrees, double denominatorDegrees)
		{
			int numerator = context.ToInteger(numeratorDegrees);
			int denominator = context.ToInteger(denominatorDegrees);
			// probability must lie in the closed range [0, 1]; the value 1 is accepted and
			// answered with 0 before any inversion.
			if (numerator > 0 && denominator > 0 && probability >= 0d && probability <= 1d)
			{
				double value;
				if (probability != 1d)
				{
					// Let y be the inverse beta at probability with parameters d/2 and n/2.
					// Solving y = d / (d + n*x) for x gives x = (d - d*y) / (n*y). If y is 0 the
					// quotient is infinite and the magnitude test gives #NUM.
					value = Arithmetic.InverseRegularizedBeta(probability, denominator * 0.5, numerator * 0.5);
					value = (denominator - denominator * value) / (numerator * value);
				}
				else
				{
					return 0d;
				}
				double magnitude = System.Math.Abs(value);
				if (magnitude <= double.MaxValue)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0d;
				}
			}
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0d;
		}
	}

	internal sealed class FDistFunction : ComplexOperation
	{
		internal FDistFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// Passes value, two integer degrees and the cumulative flag to ComputeTDistribution.
		/// </summary>
		internal override void EvaluateScalar(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).AssignResult(this.ComputeTDistribution(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateInteger(ref context, this.arguments[1]), BondFunctions.EvaluateInteger(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3])));
		}

		/// <summary>
		/// Same slot-filling scheme, here with four slots from start + 1.
		/// </summary>
		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			if (this.IsImplicitlyWrapped() || context.IsArrayMode())
			{
				bool savedScope = context.BeginArgumentScope();
				int start = context.StackTop();
				bool hasArray = false;
				for (int index = 0; index < this.GetChildCount(); index++)
				{
					context.PushSlot();
					IOperand slot = context.TopSlot();
					Argument argument = this.arguments[index];
					if (argument.ReturnsNumber())
					{
						argument.PushOperand(ref context, slot);
					}
					else
					{
						argument.PrepareChild(ref context, slot);
					}
					if (TakesSingleValue(index) && this.IsArrayArgument(ref context, argument, slot))
					{
						hasArray = true;
					}
				}
				if (context.HasNoError())
				{
					if (hasArray)
					{
						this.EvaluateRange(ref context, start + 1, false);
						result.CopyFrom(ref context, context.Stack()[start + 1], false);
					}
					else
					{
						EvaluateScalar(ref context, result);
					}
				}
				else
				{
					result.SetError(context.LastError());
				}
				context.PopSlots(context.StackTop() - start);
				context.EndArgumentScope(savedScope);
				return;
			}
			EvaluateScalar(ref context, result);
		}

		internal override bool TakesSingleValue(int index)
		{
			return true;
		}

		/// <summary>
		/// Reads four consecutive slots from index: value, the two degrees and then the flag.
		/// </summary>
		internal override void WriteArgument(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			target.AssignResult(this.ComputeTDistribution(ref context, BondFunctions.EvaluateDouble(ref context, context.Stack()[index]), BondFunctions.EvaluateInteger(ref context, context.Stack()[index + 1]), BondFunctions.EvaluateInteger(ref context, context.Stack()[index + 2]), BondFunctions.EvaluateBoolean(ref context, context.Stack()[index + 3])));
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			result.StoreNumber(ref context, this.ComputeTDistribution(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateInteger(ref context, this.arguments[1]), BondFunctions.EvaluateInteger(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3])));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return this.ComputeTDistribution(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateInteger(ref context, this.arguments[1]), BondFunctions.EvaluateInteger(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3]));
		}

		internal double ComputeTDistribution(ref FormulaCompiler.CalcContext context, double value, int numerator, int denominator, bool cumulative)
		{
			// Requires positive degrees and a nonnegative value. A value of exactly 0 returns 0
			// for both the cumulative and the density form without calling either routine.
			if (numerator > 0 && denominator > 0 && value >= 0d)
			{
				if (value == 0d)
				{
					return 0d;
				}
				if (cumulative)
				{
					// Cumulative form: regularized beta at n*x / (d + n*x) with parameters n/2 and
					// d/2. With n = 2, d = 4 and x = 1 this is the beta at 2/6 with parameters 1
					// and 2.
					double probability = Arithmetic.RegularizedBeta(numerator * value / (denominator + numerator * value), numerator * 0.5, denominator * 0.5);
					double magnitude = System.Math.Abs(probability);
					if (magnitude <= double.MaxValue)
					{
						if (magnitude >= 2.2250738585072014E-308)
						{
							return probability;
						}
						return 0d;
					}
				}
				else
				{
					// Density form: the degrees are passed to FDensity as doubles, and the same
					// magnitude rule applies to its result.
					double density = Arithmetic.FDensity(value, (double)numerator, (double)denominator);
					double magnitude = System.Math.Abs(density);
					if (magnitude <= double.MaxValue)
					{
						if (magnitude >= 2.2250738585072014E-308)
						{
							return density;
						}
						return 0d;
					}
				}
			}
			// Reached on invalid input, or on a NaN or infinite result from either branch.
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0d;
		}
	}

	internal sealed class FInvFunction : TernaryFunction
	{
		internal FInvFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double probability, double numeratorDegrees, double denominatorDegrees)
		{
			int numerator = context.ToInteger(numeratorDegrees);
			int denominator = context.ToInteger(denominatorDegrees);
			// Unlike FInvRtFunction, probability 1 is rejected with #NUM rather than answered with
			// 0.
			if (numerator > 0 && denominator > 0 && probability >= 0d && probability < 1d)
			{
				// Let y be the inverse beta at probability with parameters n/2 and d/2. Solving y
				// = n*x / (d + n*x) for x gives x = d*y / (n - n*y). Probability 0 passes the
				// range check, and whatever y comes back goes through the same magnitude rule.
				double value = Arithmetic.InverseRegularizedBeta(probability, numerator * 0.5, denominator * 0.5);
				value = denominator * value / (numerator - numerator * value);
				double magnitude = System.Math.Abs(value);
				if (magnitude <= double.MaxValue)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0d;
				}
			}
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0d;
		}
	}

	internal sealed class GammaDistFunction : ComplexOperation
	{
		internal GammaDistFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// The three doubles and the flag are passed straight to
		/// InverseGammaFunction.ComputeInverseGamma; no range check is made in this class.
		/// </summary>
		internal override void EvaluateScalar(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).AssignResult(InverseGammaFunction.ComputeInverseGamma(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateDouble(ref context, this.arguments[1]), BondFunctions.EvaluateDouble(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3])));
		}

		/// <summary>
		/// Same slot-filling scheme, here with four slots from start + 1.
		/// </summary>
		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			if (this.IsImplicitlyWrapped() || context.IsArrayMode())
			{
				bool savedScope = context.BeginArgumentScope();
				int start = context.StackTop();
				bool hasArray = false;
				for (int index = 0; index < this.GetChildCount(); index++)
				{
					context.PushSlot();
					IOperand slot = context.TopSlot();
					Argument argument = this.arguments[index];
					if (argument.ReturnsNumber())
					{
						argument.PushOperand(ref context, slot);
					}
					else
					{
						argument.PrepareChild(ref context, slot);
					}
					if (TakesSingleValue(index) && this.IsArrayArgument(ref context, argument, slot))
					{
						hasArray = true;
					}
				}
				if (context.HasNoError())
				{
					if (hasArray)
					{
						this.EvaluateRange(ref context, start + 1, false);
						result.CopyFrom(ref context, context.Stack()[start + 1], false);
					}
					else
					{
						EvaluateScalar(ref context, result);
					}
				}
				else
				{
					result.SetError(context.LastError());
				}
				context.PopSlots(context.StackTop() - start);
				context.EndArgumentScope(savedScope);
				return;
			}
			EvaluateScalar(ref context, result);
		}

		internal override bool TakesSingleValue(int index)
		{
			return true;
		}

		/// <summary>
		/// Reads four consecutive slots from index: three doubles, then the flag.
		/// </summary>
		internal override void WriteArgument(ref FormulaCompiler.CalcContext context, int index, CellValue2 target)
		{
			target.AssignResult(InverseGammaFunction.ComputeInverseGamma(ref context, BondFunctions.EvaluateDouble(ref context, context.Stack()[index]), BondFunctions.EvaluateDouble(ref context, context.Stack()[index + 1]), BondFunctions.EvaluateDouble(ref context, context.Stack()[index + 2]), BondFunctions.EvaluateBoolean(ref context, context.Stack()[index + 3])));
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			result.StoreNumber(ref context, InverseGammaFunction.ComputeInverseGamma(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateDouble(ref context, this.arguments[1]), BondFunctions.EvaluateDouble(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3])));
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return InverseGammaFunction.ComputeInverseGamma(ref context, BondFunctions.EvaluateDouble(ref context, this.arguments[0]), BondFunctions.EvaluateDouble(ref context, this.arguments[1]), BondFunctions.EvaluateDouble(ref context, this.arguments[2]), BondFunctions.EvaluateBoolean(ref context, this.arguments[3]));
		}
	}

	internal sealed class GammaInvFunction : TernaryFunction
	{
		internal GammaInvFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext context, double probability, double alpha, double beta)
		{
			// All three numbers go unconverted to InverseBetaFunction.ComputeInverseBeta; unlike
			// the F and confidence nodes, no ToInteger step applies.
			return InverseBetaFunction.ComputeInverseBeta(ref context, probability, alpha, beta);
		}
	}

	internal sealed class GammaLnPreciseFunction : UnaryFunctionBase
	{
		internal GammaLnPreciseFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		internal override double ComputeUnary(ref FormulaCompiler.CalcContext context, double value)
		{
			// Returns LogGamma of the value as given, with no range check in this class.
			return context.LogGamma(value);
		}
	}

	internal sealed partial class HypGeomDistFunction : ComplexOperation
	{
		internal HypGeomDistFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, parent)
		{
		}

		/// <summary>
		/// The first four arguments are evaluated as integers and the fifth as the flag before
		/// ComputeHypergeometric runs.
		/// </summary>
		internal override void EvaluateScalar(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).AssignResult(ComputeHypergeometric(ref context, BondFunctions.EvaluateInteger(ref context, this.arguments[0]), BondFunctions.EvaluateInteger(ref context, this.arguments[1]), BondFunctions.EvaluateInteger(ref context, this.arguments[2]), BondFunctions.EvaluateInteger(ref context, this.arguments[3]), BondFunctions.EvaluateBoolean(ref context, this.arguments[4])));
		}

		/// <summary>
		/// Same slot-filling scheme, here with five slots from start + 1.
		/// </summary>
		internal override void ResolveReference(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			if (this.IsImplicitlyWrapped() || context.IsArrayMode())
			{
				bool savedScope = context.BeginArgumentScope();
				int start = context.StackTop();
				bool hasArray = false;
				for (int index = 0; index < this.GetChildCount(); index++)
				{
					context.PushSlot();
					IOperand slot = context.TopSlot();
					Argument argument = this.arguments[index];
					if (argument.ReturnsNumber())
					{
						argument.PushOperand(ref context, slot);
					}
					else
					{
						argument.PrepareChild(ref context, slot);
					}
					if (TakesSingleValue(index) && this.IsArrayArgument(ref context, argument, slot))
					{
						hasArray = true;
					}
				}
				if (context.HasNoError())
				{
					if (hasArray)
					{
						this.EvaluateRange(ref context, start + 1, false);
						result.CopyFrom(ref context, context.Stack()[start + 1], false);
					}
					else
					{
						EvaluateScalar(ref context, result);
					}
				}
				else
				{
					result.SetError(context.LastError());
				}
				context.PopSlots(context.StackTop() - start);
				context.EndArgumentScope(savedScope);
				return;
			}
			EvaluateScalar(ref context, result);
		}

		/// <summary>
		/// True for each of the five indexes, so any argument may switch the call to the array
		/// path.
		/// </summary>
		internal override bool TakesSingleValue(int index)
		{
			return true;
		}
	}
}
