/*
 * Implements a group of numeric, matrix and sheet-position worksheet functions as evaluator nodes.
 * Most classes expose the same entry points: EvaluateInto writes to an operand, ComputeElement
 * handles one element of an array evaluation by reading operands by index, Calculate stores into a
 * cell and ComputeNumber returns a double. Each class funnels these entry points into one helper.
 * That helper checks its inputs and, on bad input, records #NUM!, #VALUE!, #N/A or #REF! through
 * args.SetError and returns 0. MomentAccumulator, built on AggregateFunction2, replays the same
 * argument frames three times, using args.Accumulator.dataKind as the pass number and sharing its
 * sums in args.Accumulator, and then reduces them to a mean of cubed standardized deviations.
 */
using System;

internal partial class Calc
{
	internal sealed partial class FirstArgumentValue : ValueWriter
	{
		/// <summary>
		/// Both paths evaluate the first argument as a double and pass it through
		/// args.ArgumentValue. Calculate stores the result with the unvalidated SetNumber, while
		/// ComputeNumber hands it back to the caller.
		/// </summary>
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, args.ArgumentValue(Calc.EvaluateDouble(ref args, Arguments[0])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return args.ArgumentValue(Calc.EvaluateDouble(ref args, Arguments[0]));
		}
	}

	/// <summary>
	/// Takes one argument and returns what StandardNormalCdf gives for it, minus 0.5. The four
	/// entry points differ only in where the value goes and how it is checked: WriteNumber for an
	/// operand, SetNumberValidated for a cell, CheckNumber for a returned double.
	/// </summary>
	internal sealed class GaussFunction : ValueWriter
	{
		internal GaussFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).WriteNumber(ref args, Calc.StandardNormalCdf(Calc.EvaluateDouble(ref args, Arguments[0])) - 0.5);
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			// In element mode the argument is read from the operand at index instead of from
			// Arguments[0].
			sink.WriteNumber(ref args, Calc.StandardNormalCdf(Calc.EvaluateDouble(ref args, args.Operands()[index])) - 0.5);
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumberValidated(ref args, Calc.StandardNormalCdf(Calc.EvaluateDouble(ref args, Arguments[0])) - 0.5);
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return args.CheckNumber(Calc.StandardNormalCdf(Calc.EvaluateDouble(ref args, Arguments[0])) - 0.5);
		}
	}

	/// <summary>
	/// Counts selections of k items from n kinds when repetition is allowed, by passing n − 1 + k
	/// and k to args.Combin. Both inputs are evaluated as integers.
	/// </summary>
	internal sealed class CombinaFunction : ValueWriter
	{
		internal CombinaFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).SetNumber(this.CombinationCount(ref args, this.EvaluateInteger(ref args, Arguments[0]), this.EvaluateInteger(ref args, Arguments[1])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			// In element mode the two arguments sit in consecutive operands starting at index.
			sink.SetNumber(this.CombinationCount(ref args, this.ReadInteger(ref args, args.Operands()[index]), this.ReadInteger(ref args, args.Operands()[index + 1])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumberValidated(ref args, this.CombinationCount(ref args, this.EvaluateInteger(ref args, Arguments[0]), this.EvaluateInteger(ref args, Arguments[1])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return args.CheckNumber(this.CombinationCount(ref args, this.EvaluateInteger(ref args, Arguments[0]), this.EvaluateInteger(ref args, Arguments[1])));
		}

		internal double CombinationCount(ref EvalContext.EvalArgs args, int n, int k)
		{
			// num is n − 1, so num + k below is the first argument handed to Combin.
			int num = n - 1;
			// The sum is formed in doubles so the guard itself cannot overflow. It keeps the later
			// int addition num + k below int.MaxValue. A negative n or k fails the guard and gives
			// #NUM!.
			if (n >= 0 && k >= 0 && (double)num + (double)k < 2147483647.0)
			{
				// Here num is −1, so without this case Combin would receive (−1, 0); the pair is
				// answered directly with 1.
				if (n == 0 && k == 0)
				{
					return 1.0;
				}
				// Example: n = 4 and k = 3 give num = 3, so this calls Combin(6, 3).
				return args.Combin(num + k, k);
			}
			args.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Returns n raised to the power k for integer inputs, with the same four entry points as the
	/// other numeric functions here.
	/// </summary>
	internal sealed class PermutationAFunction : ValueWriter
	{
		internal PermutationAFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).SetNumber(this.PowerOf(ref args, this.EvaluateInteger(ref args, Arguments[0]), this.EvaluateInteger(ref args, Arguments[1])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(this.PowerOf(ref args, this.ReadInteger(ref args, args.Operands()[index]), this.ReadInteger(ref args, args.Operands()[index + 1])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumberValidated(ref args, this.PowerOf(ref args, this.EvaluateInteger(ref args, Arguments[0]), this.EvaluateInteger(ref args, Arguments[1])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return args.CheckNumber(this.PowerOf(ref args, this.EvaluateInteger(ref args, Arguments[0]), this.EvaluateInteger(ref args, Arguments[1])));
		}

		internal double PowerOf(ref EvalContext.EvalArgs args, int n, int k)
		{
			// Negative inputs give #NUM!, and so does n equal to int.MaxValue, because the
			// comparison is strict.
			if (n >= 0 && k >= 0 && n < int.MaxValue)
			{
				// Example: n = 3 and k = 2 give 9. n = 0 and k = 0 give 1, because that is what
				// Math.Pow returns for 0^0.
				return Math.Pow(n, k);
			}
			args.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Returns exp(−x²/2) divided by a fixed constant for one real argument.
	/// </summary>
	internal sealed class PhiFunction : ValueWriter
	{
		internal PhiFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).SetNumber(this.NormalDensityAt(ref args, this.EvaluateReal(ref args, Arguments[0])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(this.NormalDensityAt(ref args, this.ReadReal(ref args, args.Operands()[index])));
		}

		/// <summary>
		/// The cell and double paths take the argument through Arguments[0].ComputeNumber. The
		/// operand paths above go through EvaluateReal or ReadReal instead.
		/// </summary>
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumberValidated(ref args, this.NormalDensityAt(ref args, Arguments[0].ComputeNumber(ref args)));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return args.CheckNumber(this.NormalDensityAt(ref args, Arguments[0].ComputeNumber(ref args)));
		}

		internal double NormalDensityAt(ref EvalContext.EvalArgs args, double x)
		{
			// Only x·x enters the formula, so the result is the same for x and −x. x = 0 gives 1 /
			// 2.5066… ≈ 0.3989, and a large |x| drives the result towards 0.
			return Math.Exp((0.0 - x) * x * 0.5) / 2.5066282746310007;
		}
	}

	/// <summary>
	/// Each pass over the values does different work, chosen by dataKind. Pass 0 counts the values
	/// and sums them into runningValue. FinalizeAccumulation then turns that sum into the mean.
	/// Pass 1 adds squared deviations into sumOfSquares, which is then replaced by
	/// sqrt(sumOfSquares / count). Pass 2 adds cubed standardized deviations into lowerBound.
	/// FinishAverage divides that total by count.
	/// </summary>
	internal sealed class MomentAccumulator : AggregateFunction2
	{
		internal MomentAccumulator(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		/// <summary>
		/// Handles a block of plain doubles. Locals cache the accumulator fields, and only the
		/// field the current pass changes is written back.
		/// </summary>
		internal override void AccumulateValues(ref EvalContext.EvalArgs args, double[] values, int start, int count)
		{
			double center = args.Accumulator.runningValue;
			double spread = args.Accumulator.sumOfSquares;
			switch (args.Accumulator.dataKind)
			{
			// Pass 1. center already holds the mean here, and spread holds the running sum of
			// squared deviations.
			case 1:
				for (int i = 0; i < count; i++)
				{
					double deviation = values[start + i] - center;
					spread += deviation * deviation;
				}
				args.Accumulator.sumOfSquares = spread;
				return;
			// Pass 2. spread now holds the standard deviation that FinalizeAccumulation stored in
			// sumOfSquares, so each deviation is divided by it before cubing.
			case 2:
			{
				double cubes = args.Accumulator.lowerBound;
				for (int i = 0; i < count; i++)
				{
					double standardized = (values[start + i] - center) / spread;
					cubes += standardized * standardized * standardized;
				}
				args.Accumulator.lowerBound = cubes;
				return;
			}
			}
			// Pass 0, reached through the switch default: it adds to the count and to the running
			// sum.
			args.Accumulator.count += count;
			for (int i = 0; i < count; i++)
			{
				center += values[start + i];
			}
			args.Accumulator.runningValue = center;
		}

		/// <summary>
		/// Same three-pass logic as AccumulateValues, but it reads each value from a cell through
		/// Number2().
		/// </summary>
		internal override void AccumulateRefs(ref EvalContext.EvalArgs args, Worksheet2.Cell[] cells, int start, int count)
		{
			double center = args.Accumulator.runningValue;
			double spread = args.Accumulator.sumOfSquares;
			switch (args.Accumulator.dataKind)
			{
			case 1:
				for (int i = 0; i < count; i++)
				{
					double deviation = cells[start + i].Number2() - center;
					spread += deviation * deviation;
				}
				args.Accumulator.sumOfSquares = spread;
				return;
			case 2:
			{
				double cubes = args.Accumulator.lowerBound;
				for (int i = 0; i < count; i++)
				{
					double standardized = (cells[start + i].Number2() - center) / spread;
					cubes += standardized * standardized * standardized;
				}
				args.Accumulator.lowerBound = cubes;
				return;
			}
			}
			args.Accumulator.count += count;
			for (int i = 0; i < count; i++)
			{
				center += cells[start + i].Number2();
			}
			args.Accumulator.runningValue = center;
		}

		/// <summary>
		/// Single-value form of the same pass logic. It updates the accumulator fields directly
		/// instead of through locals.
		/// </summary>
		internal override void AccumulateValue(ref EvalContext.EvalArgs args, double value)
		{
			switch (args.Accumulator.dataKind)
			{
			case 1:
			{
				double deviation = value - args.Accumulator.runningValue;
				args.Accumulator.sumOfSquares += deviation * deviation;
				return;
			}
			case 2:
			{
				double standardized = (value - args.Accumulator.runningValue) / args.Accumulator.sumOfSquares;
				args.Accumulator.lowerBound += standardized * standardized * standardized;
				return;
			}
			}
			args.Accumulator.count++;
			args.Accumulator.runningValue += value;
		}

		/// <summary>
		/// An empty value counts as 0 in every pass. It therefore raises count and pulls the mean
		/// towards zero.
		/// </summary>
		internal override void AccumulateEmpty(ref EvalContext.EvalArgs args)
		{
			this.AccumulateValue(ref args, 0.0);
		}

		/// <summary>
		/// AccumulateSaved leaves its answer in args.Result, and this method copies it into the
		/// target.
		/// </summary>
		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			this.AccumulateSaved(ref args, false);
			((IResultSink)target).SetNumber(args.Result);
		}

		/// <summary>
		/// Same as EvaluateInto, except that the arguments are evaluated through
		/// EvaluateIntoReversed.
		/// </summary>
		internal override void EvaluateIntoReversed(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			this.AccumulateSaved(ref args, true);
			((IResultSink)target).SetNumber(args.Result);
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			this.AccumulateSaved(ref args, false);
			cell.Recalculate(ref args);
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			this.AccumulateSaved(ref args, false);
			return args.Result;
		}

		/// <summary>
		/// In the array-formula path the argument operands are already on the stack. Repeat
		/// therefore replays the topmost ArgumentCount frames instead of evaluating them again.
		/// </summary>
		internal override void ApplyArrayFormula(ref EvalContext.EvalArgs args)
		{
			// If PrepareArrayFormula returns false, this returns before touching the accumulator
			// and nothing is written.
			if (!this.PrepareArrayFormula(ref args, true))
			{
				return;
			}
			// Every accumulator field the passes use is saved first, because args.Accumulator is
			// shared with any enclosing aggregation.
			EvalResult savedOwner = args.Accumulator.currentOwner;
			Calc.Accumulator.EvaluationMode savedState = args.Accumulator.state;
			double savedRunning = args.Accumulator.runningValue;
			double savedSquares = args.Accumulator.sumOfSquares;
			double savedCubes = args.Accumulator.lowerBound;
			int savedCount = args.Accumulator.count;
			// The sums start from zero so that pass 0 measures only this function's values.
			args.Accumulator.runningValue = args.Accumulator.sumOfSquares = args.Accumulator.lowerBound = 0.0;
			args.Accumulator.count = 0;
			args.Accumulator.state = Calc.Accumulator.EvaluationMode.Idle;
			args.Accumulator.currentOwner = this;
			// Three passes match the three dataKind cases: sum, squared deviations, cubed
			// standardized deviations.
			this.Repeat(ref args, 3);
			this.FinishAverage(ref args);
			((IResultSink)args.TopOperand()).SetNumber(args.Result);
			// Restoring in full lets an outer caller that shares args.Accumulator resume with its
			// own sums and pass number.
			args.Accumulator.runningValue = savedRunning;
			args.Accumulator.sumOfSquares = savedSquares;
			args.Accumulator.lowerBound = savedCubes;
			args.Accumulator.count = savedCount;
			args.Accumulator.state = savedState;
			args.Accumulator.currentOwner = savedOwner;
		}

		/// <summary>
		/// Performs the same save, reset, three-pass and restore sequence as ApplyArrayFormula. The
		/// difference is that it obtains its values through Iterate, which evaluates the arguments
		/// itself.
		/// </summary>
		private void AccumulateSaved(ref EvalContext.EvalArgs args, bool reversed)
		{
			EvalResult savedOwner = args.Accumulator.currentOwner;
			Calc.Accumulator.EvaluationMode savedState = args.Accumulator.state;
			double savedRunning = args.Accumulator.runningValue;
			double savedSquares = args.Accumulator.sumOfSquares;
			double savedCubes = args.Accumulator.lowerBound;
			int savedCount = args.Accumulator.count;
			args.Accumulator.runningValue = args.Accumulator.sumOfSquares = args.Accumulator.lowerBound = 0.0;
			args.Accumulator.count = 0;
			args.Accumulator.state = Calc.Accumulator.EvaluationMode.Idle;
			args.Accumulator.currentOwner = this;
			// releaseOperands is false, so the evaluated frames stay on the stack for all three
			// replays. Iterate discards them afterwards.
			this.Iterate(ref args, reversed, 3, false);
			this.FinishAverage(ref args);
			args.Accumulator.runningValue = savedRunning;
			args.Accumulator.sumOfSquares = savedSquares;
			args.Accumulator.lowerBound = savedCubes;
			args.Accumulator.count = savedCount;
			args.Accumulator.state = savedState;
			args.Accumulator.currentOwner = savedOwner;
		}

		/// <summary>
		/// Runs before every pass, with dataKind already set to the pass about to start. Before
		/// pass 0 it does nothing.
		/// </summary>
		protected override void FinalizeAccumulation(ref EvalContext.EvalArgs args)
		{
			if (args.Accumulator.dataKind == 2)
			{
				// Population standard deviation. Example: for 1, 2 and 6 the squared deviations
				// sum to 14, so this gives sqrt(14 / 3) ≈ 2.1602.
				args.Accumulator.sumOfSquares = Math.Sqrt(args.Accumulator.sumOfSquares / args.Accumulator.count);
				return;
			}
			if (args.Accumulator.dataKind == 1)
			{
				// Before pass 1 the running sum becomes the mean. Example: 9 / 3 = 3 for 1, 2 and
				// 6.
				args.Accumulator.runningValue /= args.Accumulator.count;
			}
		}

		/// <summary>
		/// Divides the cubed standardized deviations by count. Example: for 1, 2 and 6 the cubes
		/// are about −0.7936, −0.0992 and 2.6783, which sum to 1.7854; divided by 3 the result is ≈
		/// 0.595.
		/// </summary>
		private void FinishAverage(ref EvalContext.EvalArgs args)
		{
			double deviation = args.Accumulator.sumOfSquares;
			// The deviation must be a positive normal double and finite; NaN fails both
			// comparisons. count must exceed 2.
			if (deviation >= 2.2250738585072014E-308 && deviation <= double.MaxValue && args.Accumulator.count > 2)
			{
				double count = args.Accumulator.count;
				args.Result = args.Accumulator.lowerBound / count;
				args.ValidateResult();
				return;
			}
			// Reached when the values are all equal (the deviation is 0) or when there are fewer
			// than three values. Example: 5, 5, 5 gives #DIV/0!.
			args.SetError(SpreadsheetGear.ValueError.Div0);
		}
	}

	/// <summary>
	/// Base for aggregates. EvaluateInto, Calculate and StoreResult all route through
	/// ComputeNumber, so a subclass that overrides ComputeNumber gets those three entry points from
	/// it.
	/// </summary>
	internal abstract class AggregateFunction2 : ValueWriter
	{
		internal AggregateFunction2(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, FunctionFlags flags, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, flags, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).SetNumber(this.ComputeNumber(ref args));
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, this.ComputeNumber(ref args));
		}

		internal override void StoreResult(ref EvalContext.EvalArgs args)
		{
			args.Stack.Push(this.ComputeNumber(ref args));
		}

		/// <summary>
		/// Returns false for every index.
		/// </summary>
		internal override bool IsReferenceArgument(int index)
		{
			return false;
		}

		/// <summary>
		/// Does nothing by default, so the passes run with no change to the accumulator between
		/// them.
		/// </summary>
		protected virtual void FinalizeAccumulation(ref EvalContext.EvalArgs args)
		{
		}

		/// <summary>
		/// Evaluates each argument once into its own operand frame, then replays those frames passCount
		/// times, with dataKind as the pass number. Every pass therefore sees identical values
		/// without re-evaluating. releaseOperands releases operands as they are consumed. dataKind is restored
		/// at the end so a caller's pass number survives.
		/// </summary>
		protected void Iterate(ref EvalContext.EvalArgs args, bool reversed, int passCount, bool releaseOperands)
		{
			// The caller's pass number is saved here and put back at the end.
			int savedKind = args.Accumulator.dataKind;
			args.Accumulator.dataKind = 0;
			// num is the stack index of the first frame pushed below. Argument i therefore sits at
			// num + i during the replays.
			int num = args.StackTop() + 1;
			if (reversed)
			{
				for (int i = 0; i < ArgumentCount(); i++)
				{
					args.PushFrame();
					ReadOptions a = args.TopOperand();
					Arguments[i].EvaluateIntoReversed(ref args, a);
					if (releaseOperands)
					{
						if (args.NeedsNormalizing())
						{
							a.Normalize(ref args);
						}
						args.ReleaseOperand();
					}
				}
			}
			else
			{
				for (int j = 0; j < ArgumentCount(); j++)
				{
					args.PushFrame();
					ReadOptions a2 = args.TopOperand();
					Arguments[j].EvaluateInto(ref args, a2);
					if (releaseOperands)
					{
						if (args.NeedsNormalizing())
						{
							a2.Normalize(ref args);
						}
						args.ReleaseOperand();
					}
				}
			}
			// The do-while always runs at least one pass, even when passCount is 1 or less.
			// FinalizeAccumulation is called only when more than one pass is requested.
			int k;
			do
			{
				if (passCount > 1)
				{
					this.FinalizeAccumulation(ref args);
				}
				for (int l = 0; l < ArgumentCount(); l++)
				{
					// Each pass writes the same stored argument values back through WriteTo, in
					// argument order.
					args.Operands()[num + l].WriteTo(ref args);
					if (releaseOperands)
					{
						args.ReleaseOperand();
					}
				}
				k = args.Accumulator.dataKind + 1;
				args.Accumulator.dataKind = k;
			}
			while (k < passCount);
			// Removes the ArgumentCount frames pushed above, leaving the stack as it was on entry.
			args.Discard(this.ArgumentCount());
			args.Accumulator.dataKind = savedKind;
		}

		/// <summary>
		/// Replays passCount passes over the topmost ArgumentCount operands already on the stack.
		/// It neither evaluates nor discards them.
		/// </summary>
		protected void Repeat(ref EvalContext.EvalArgs args, int passCount)
		{
			int savedKind = args.Accumulator.dataKind;
			args.Accumulator.dataKind = 0;
			int num;
			do
			{
				if (passCount > 1)
				{
					this.FinalizeAccumulation(ref args);
				}
				for (int i = 0; i < ArgumentCount(); i++)
				{
					// Example: with StackTop 10 and three arguments, each pass writes operands 8,
					// 9 and 10 in that order.
					args.Operands()[args.StackTop() - ArgumentCount() + 1 + i].WriteTo(ref args);
				}
				num = args.Accumulator.dataKind + 1;
				args.Accumulator.dataKind = num;
			}
			while (num < passCount);
			args.Accumulator.dataKind = savedKind;
		}
	}

	/// <summary>
	/// Takes three real arguments, evaluated in order, and routes every entry point through
	/// LogBaseValue.
	/// </summary>
	internal sealed class LogBase : ValueWriter
	{
		internal LogBase(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).SetNumber(this.LogBaseValue(ref args, this.EvaluateReal(ref args, Arguments[0]), this.EvaluateReal(ref args, Arguments[1]), this.EvaluateReal(ref args, Arguments[2])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(this.LogBaseValue(ref args, this.ReadReal(ref args, args.Operands()[index]), this.ReadReal(ref args, args.Operands()[index + 1]), this.ReadReal(ref args, args.Operands()[index + 2])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumberValidated(ref args, this.LogBaseValue(ref args, this.EvaluateReal(ref args, Arguments[0]), this.EvaluateReal(ref args, Arguments[1]), this.EvaluateReal(ref args, Arguments[2])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return args.CheckNumber(this.LogBaseValue(ref args, this.EvaluateReal(ref args, Arguments[0]), this.EvaluateReal(ref args, Arguments[1]), this.EvaluateReal(ref args, Arguments[2])));
		}

		/// <summary>
		/// Periods needed for an amount to grow from presentValue to futureValue at the given rate per period: (log fv −
		/// log pv) / log(1 + rate). The base of the logarithm cancels. For rate 0.025, 2000 and
		/// 2200 this is 0.041393 / 0.010724 ≈ 3.86. All three inputs must be positive, else #NUM!.
		/// </summary>
		internal double LogBaseValue(ref EvalContext.EvalArgs args, double rate, double presentValue, double futureValue)
		{
			// Written as a negated conjunction, so a NaN input also fails: every comparison with
			// NaN is false.
			if (!(rate > 0.0 && presentValue > 0.0 && futureValue > 0.0))
			{
				args.SetError(SpreadsheetGear.ValueError.Num);
				return 0.0;
			}
			return (Math.Log10(futureValue) - Math.Log10(presentValue)) / Math.Log10(1.0 + rate);
		}
	}

	/// <summary>
	/// Takes three real arguments and routes every entry point through CompoundRateValue.
	/// </summary>
	internal sealed class CompoundGrowthRate : ValueWriter
	{
		internal CompoundGrowthRate(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).SetNumber(this.CompoundRateValue(ref args, this.EvaluateReal(ref args, Arguments[0]), this.EvaluateReal(ref args, Arguments[1]), this.EvaluateReal(ref args, Arguments[2])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(this.CompoundRateValue(ref args, this.ReadReal(ref args, args.Operands()[index]), this.ReadReal(ref args, args.Operands()[index + 1]), this.ReadReal(ref args, args.Operands()[index + 2])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumberValidated(ref args, this.CompoundRateValue(ref args, this.EvaluateReal(ref args, Arguments[0]), this.EvaluateReal(ref args, Arguments[1]), this.EvaluateReal(ref args, Arguments[2])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return args.CheckNumber(this.CompoundRateValue(ref args, this.EvaluateReal(ref args, Arguments[0]), this.EvaluateReal(ref args, Arguments[1]), this.EvaluateReal(ref args, Arguments[2])));
		}

		/// <summary>
		/// Equivalent per-period growth rate over periodCount periods from presentValue to futureValue: (fv / pv)^(1 / n) −
		/// 1. For 2 periods from 100 to 121 it is 0.1. fv may be 0, which gives −1; n and pv must
		/// be positive, else #NUM!.
		/// </summary>
		internal double CompoundRateValue(ref EvalContext.EvalArgs args, double periodCount, double presentValue, double futureValue)
		{
			// The negated form rejects NaN as well. futureValue may be exactly 0, but periodCount
			// and presentValue must be strictly positive.
			if (!(periodCount > 0.0 && presentValue > 0.0 && futureValue >= 0.0))
			{
				args.SetError(SpreadsheetGear.ValueError.Num);
				return 0.0;
			}
			// Example: one period from 50 to 75 gives 1.5^1 − 1 = 0.5.
			return Math.Pow(futureValue / presentValue, 1.0 / periodCount) - 1.0;
		}
	}

	/// <summary>
	/// Builds number arrays in the target operand instead of a single number, which is why
	/// ReturnsNumber is absent from its flags.
	/// </summary>
	internal sealed class IdentityMatrix : ValueWriter
	{
		internal IdentityMatrix(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			this.FillIdentity(ref args, this.EvaluateInteger(ref args, Arguments[0]), target);
		}

		/// <summary>
		/// Outside an array context the argument is read as a size. Inside one, the argument's
		/// shape decides the result.
		/// </summary>
		internal override void EvaluateIntoReversed(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			if (!args.IsArrayContext())
			{
				this.FillIdentity(ref args, this.EvaluateInteger(ref args, Arguments[0]), target);
				return;
			}
			// The argument is evaluated into its own frame so that target stays free for the
			// result. Every return path pops this frame.
			args.PushFrame();
			ReadOptions operand = args.TopOperand();
			Arguments[0].EvaluateIntoReversed(ref args, operand);
			int columns = 1;
			int rows = 1;
			bool isScalar = false;
			// Single values and single-cell references are read as one integer size. Areas and
			// arrays contribute their dimensions.
			switch (operand.GetKind())
			{
			case Calc.MatchKind.Empty:
			case Calc.MatchKind.Number:
			case Calc.MatchKind.Text:
			case Calc.MatchKind.Boolean:
			case Calc.MatchKind.Error:
			case Calc.MatchKind.CellReference:
			case Calc.MatchKind.CellReference3D:
				isScalar = true;
				break;
			// Example: an area whose columns run from 1 to 3 and rows from 5 to 6 gives columns =
			// 3 and rows = 2.
			case Calc.MatchKind.AreaReference:
				columns = operand.LastColumn - operand.FirstColumn + 1;
				rows = operand.Bottom - operand.FirstRow + 1;
				break;
			case Calc.MatchKind.MixedArray:
				rows = operand.GetMixedArray().RowCount();
				columns = operand.GetMixedArray().ColumnCount();
				break;
			case Calc.MatchKind.ErrorArray:
				rows = operand.GetErrorArray().RowCount();
				columns = operand.GetErrorArray().ColumnCount();
				break;
			case Calc.MatchKind.NumberArray:
				rows = operand.GetNumberArray().RowCount();
				columns = operand.GetNumberArray().Width();
				break;
			case Calc.MatchKind.TextArray:
				rows = operand.GetTextArray().RowCount();
				columns = operand.GetTextArray().Width();
				break;
			// A 3D area is rejected with #REF!. The frame is popped before returning so the stack
			// stays balanced.
			case Calc.MatchKind.AreaReference3D:
				args.SetError(SpreadsheetGear.ValueError.Ref);
				target.SetErrorValue(args.LastError());
				args.PopFrame();
				return;
			// Any other kind gives #VALUE!, written into target.
			default:
				args.SetError(SpreadsheetGear.ValueError.Value);
				target.SetErrorValue(args.LastError());
				args.PopFrame();
				return;
			}
			if (isScalar)
			{
				this.FillIdentity(ref args, this.ReadInteger(ref args, operand), target);
			}
			else
			{
				// A non-scalar argument yields an array of ones with the argument's column and row
				// counts, not an identity matrix.
				this.FillRectangle(ref args, columns, rows, target);
			}
			args.PopFrame();
		}

		/// <summary>
		/// The size is read from the top operand before that same operand is overwritten with the
		/// matrix.
		/// </summary>
		internal override void ApplyArrayFormula(ref EvalContext.EvalArgs args)
		{
			ReadOptions operand = args.TopOperand();
			this.FillIdentity(ref args, this.ReadInteger(ref args, operand), operand);
		}

		/// <summary>
		/// Writes a size by size identity matrix. A zero or negative size gives #VALUE!. More than
		/// 268435455 cells, or any exception while allocating, gives #NUM!. 16383 squared is
		/// 268402689 and passes; 16384 squared is 268435456 and fails.
		/// </summary>
		internal void FillIdentity(ref EvalContext.EvalArgs args, int size, ReadOptions target)
		{
			// A size of zero or less skips straight to #VALUE!.
			if (size > 0)
			{
				try
				{
					// The product is taken in doubles so that a large size cannot overflow int.
					// For example, 50000 squared is 2.5e9, which is above int.MaxValue.
					if ((double)size * (double)size < 268435455.0)
					{
						target.GetOrCreateRowVector(size, size);
						target.GetNumberArray().SetIdentity();
						return;
					}
				}
				catch
				{
				}
				// Reached both when the size check fails and when the allocation throws.
				args.SetError(SpreadsheetGear.ValueError.Num);
			}
			else
			{
				args.SetError(SpreadsheetGear.ValueError.Value);
			}
			// Both error paths end here, storing the recorded error in target.
			target.SetErrorValue(args.LastError());
		}

		/// <summary>
		/// FillIdentity passes its size as both columnCount and rowCount.
		/// </summary>
		internal void FillRectangle(ref EvalContext.EvalArgs args, int columnCount, int rowCount, ReadOptions target)
		{
			// A zero or negative count in either direction gives #VALUE!.
			if (columnCount > 0 && rowCount > 0)
			{
				target.GetOrCreateRowVector(columnCount, rowCount);
				// Every cell from (0, 0) across columnCount by rowCount is set to 1.0.
				target.GetNumberArray().Fill(0, 0, columnCount, rowCount, 1.0);
				return;
			}
			args.SetError(SpreadsheetGear.ValueError.Value);
			target.SetErrorValue(args.LastError());
		}
	}

	/// <summary>
	/// Returns a 1-based sheet position: of the current sheet when called without arguments,
	/// otherwise of the sheet the argument refers to or names.
	/// </summary>
	internal sealed class RowNumber : ValueWriter
	{
		internal RowNumber(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			if (this.ArgumentCount() == 0)
			{
				((IResultSink)target).SetNumber(this.CurrentRowNumber(ref args));
			}
			else
			{
				// The argument is evaluated into target itself. RowNumberOf reads it before
				// SetNumber overwrites target with the number.
				Arguments[0].EvaluateInto(ref args, target);
				((IResultSink)target).SetNumber(this.RowNumberOf(ref args, target));
			}
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			if (this.ArgumentCount() == 0)
			{
				sink.SetNumber(this.CurrentRowNumber(ref args));
			}
			else
			{
				sink.SetNumber(this.RowNumberOf(ref args, args.Operands()[index]));
			}
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			if (this.ArgumentCount() == 0)
			{
				cell.SetNumber(ref args, this.CurrentRowNumber(ref args));
				return;
			}
			// The cell path pushes its own frame because there is no operand to evaluate into.
			// PopFrame follows once the number is stored.
			args.PushFrame();
			ReadOptions a = args.TopOperand();
			Arguments[0].EvaluateInto(ref args, a);
			cell.SetNumber(ref args, this.RowNumberOf(ref args, a));
			args.PopFrame();
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			if (this.ArgumentCount() == 0)
			{
				return this.CurrentRowNumber(ref args);
			}
			args.PushFrame();
			ReadOptions a = args.TopOperand();
			Arguments[0].EvaluateInto(ref args, a);
			double result = this.RowNumberOf(ref args, a);
			args.PopFrame();
			return result;
		}

		/// <summary>
		/// An error argument passes its own error through. 2D references use their sheet, 3D
		/// references use the first position from TryGetSpillPosition, and text is looked up as a
		/// sheet name. Anything else gives #N/A.
		/// </summary>
		internal double RowNumberOf(ref EvalContext.EvalArgs args, ReadOptions operand)
		{
			switch (operand.GetKind())
			{
			case Calc.MatchKind.Error:
				args.SetError(operand.GetError());
				return 0.0;
			case Calc.MatchKind.CellReference:
			case Calc.MatchKind.AreaReference:
			case Calc.MatchKind.UnionReference:
				// A reference without a sheet reference, or without a sheet, gives #N/A.
				if (operand.GetSheetReference() != null && operand.GetSheetReference().Sheet != null)
				{
					return operand.GetSheetReference().Sheet.Index + 1;
				}
				args.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			case Calc.MatchKind.CellReference3D:
			case Calc.MatchKind.AreaReference3D:
			{
				int num = 0;
				int num2 = 0;
				// The first value filled by TryGetSpillPosition is 0-based, so 1 is added.
				if (operand.TryGetSpillPosition(ref args, ref num, ref num2))
				{
					return num + 1;
				}
				args.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			case Calc.MatchKind.Text:
			{
				// The text is passed to FindSheet. When no sheet is found, the result is #N/A.
				Worksheet2 sheet = args.GetWorkbook().FindSheet(operand.TextValue);
				if (sheet != null)
				{
					return sheet.Index + 1;
				}
				args.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			default:
				args.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
		}

		/// <summary>
		/// Sheet.Index is 0-based. Example: index 0 gives 1.
		/// </summary>
		internal double CurrentRowNumber(ref EvalContext.EvalArgs args)
		{
			return args.CurrentSheet().Index + 1;
		}
	}

	/// <summary>
	/// Counts sheets: the whole workbook without arguments, otherwise the sheets a reference spans.
	/// </summary>
	internal sealed class RowCount : ValueWriter
	{
		internal RowCount(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			if (this.ArgumentCount() == 0)
			{
				((IResultSink)target).SetNumber(this.CurrentRowCount(ref args));
			}
			else
			{
				Arguments[0].EvaluateInto(ref args, target);
				((IResultSink)target).SetNumber(this.RowCountOf(ref args, target));
			}
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			if (this.ArgumentCount() == 0)
			{
				sink.SetNumber(this.CurrentRowCount(ref args));
			}
			else
			{
				sink.SetNumber(this.RowCountOf(ref args, args.Operands()[index]));
			}
		}

		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			if (this.ArgumentCount() == 0)
			{
				cell.SetNumber(ref args, this.CurrentRowCount(ref args));
				return;
			}
			args.PushFrame();
			ReadOptions a = args.TopOperand();
			Arguments[0].EvaluateInto(ref args, a);
			cell.SetNumber(ref args, this.RowCountOf(ref args, a));
			args.PopFrame();
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			if (this.ArgumentCount() == 0)
			{
				return this.CurrentRowCount(ref args);
			}
			args.PushFrame();
			ReadOptions a = args.TopOperand();
			Arguments[0].EvaluateInto(ref args, a);
			double result = this.RowCountOf(ref args, a);
			args.PopFrame();
			return result;
		}

		internal double RowCountOf(ref EvalContext.EvalArgs args, ReadOptions operand)
		{
			switch (operand.GetKind())
			{
			case Calc.MatchKind.Error:
				args.SetError(operand.GetError());
				return 0.0;
			case Calc.MatchKind.CellReference:
			case Calc.MatchKind.AreaReference:
			case Calc.MatchKind.UnionReference:
				if (operand.GetSheetReference() != null && operand.GetSheetReference().Sheet != null)
				{
					// A 2D reference always covers exactly one sheet.
					return 1.0;
				}
				args.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			case Calc.MatchKind.CellReference3D:
			case Calc.MatchKind.AreaReference3D:
			{
				int num = 0;
				int num2 = 0;
				if (operand.TryGetSpillPosition(ref args, ref num, ref num2))
				{
					// The span is inclusive. Example: positions 2 and 4 give 3.
					return num2 - num + 1;
				}
				args.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			// Unlike RowNumberOf, text is not treated as a sheet name here. Empty, text and
			// boolean arguments give #VALUE! rather than #N/A.
			case Calc.MatchKind.Empty:
			case Calc.MatchKind.Text:
			case Calc.MatchKind.Boolean:
				args.SetError(SpreadsheetGear.ValueError.Value);
				return 0.0;
			default:
				args.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
		}

		internal double CurrentRowCount(ref EvalContext.EvalArgs args)
		{
			return args.GetWorkbook().SheetCount();
		}
	}

	internal partial class EncodeUrlFunction : ValueWriter
	{
		/// <summary>
		/// Flagged as returning text. The two evaluation paths hand the argument operand to Encode,
		/// which writes into the result's TextValue.
		/// </summary>
		internal EncodeUrlFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		/// <summary>
		/// The argument gets its own frame because the result's text is reset before Encode reads
		/// the argument. Evaluating into target would clear the input.
		/// </summary>
		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			args.PushFrame();
			ReadOptions a = args.TopOperand();
			Arguments[0].EvaluateInto(ref args, a);
			target.ResetText();
			this.Encode(ref args, a, ref target.TextValue);
			args.PopFrame();
		}

		/// <summary>
		/// In element mode the argument operand already exists at index. Only the sink's text is
		/// reset before Encode writes into it.
		/// </summary>
		internal override void ComputeElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			ReadOptions a = args.Operands()[index];
			sink.ResetText();
			this.Encode(ref args, a, ref sink.TextValue);
		}
	}
}
