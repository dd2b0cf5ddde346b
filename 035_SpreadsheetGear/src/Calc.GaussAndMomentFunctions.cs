using System;

internal partial class Calc
{
	internal sealed partial class FirstArgumentValue : ValueWriter
	{
		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumber(ref A_0, A_0.ArgumentValue(Calc.EvaluateDouble(ref A_0, Arguments[0])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.ArgumentValue(Calc.EvaluateDouble(ref A_0, Arguments[0]));
		}
	}

	/// <summary>
	/// Returns Φ(z) − 0.5, the probability that a standard normal value lies between its mean and
	/// the argument. It is 0 for z = 0, negative for z &lt; 0, and never beyond ±0.5.
	/// </summary>
	internal sealed class GaussFunction : ValueWriter
	{
		internal GaussFunction(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			((IResultSink)A_1).WriteNumber(ref A_0, Calc.StandardNormalCdf(Calc.EvaluateDouble(ref A_0, Arguments[0])) - 0.5);
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			A_2.WriteNumber(ref A_0, Calc.StandardNormalCdf(Calc.EvaluateDouble(ref A_0, A_0.Operands()[A_1])) - 0.5);
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumberValidated(ref A_0, Calc.StandardNormalCdf(Calc.EvaluateDouble(ref A_0, Arguments[0])) - 0.5);
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.CheckNumber(Calc.StandardNormalCdf(Calc.EvaluateDouble(ref A_0, Arguments[0])) - 0.5);
		}
	}

	internal sealed class CombinaFunction : ValueWriter
	{
		internal CombinaFunction(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			((IResultSink)A_1).SetNumber(this.CombinationCount(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), this.EvaluateInteger(ref A_0, Arguments[1])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			// In element mode the two arguments sit in consecutive operands starting at A_1.
			A_2.SetNumber(this.CombinationCount(ref A_0, this.ReadInteger(ref A_0, A_0.Operands()[A_1]), this.ReadInteger(ref A_0, A_0.Operands()[A_1 + 1])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumberValidated(ref A_0, this.CombinationCount(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), this.EvaluateInteger(ref A_0, Arguments[1])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.CheckNumber(this.CombinationCount(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), this.EvaluateInteger(ref A_0, Arguments[1])));
		}

		/// <summary>
		/// Counts combinations with repetition as C(n + k − 1, k). For n = 4 and k = 3 that is C(6,
		/// 3) = 20. Negative inputs, or n − 1 + k reaching int.MaxValue, give #NUM!.
		/// </summary>
		internal double CombinationCount(ref EvalContext.EvalArgs A_0, int A_1, int A_2)
		{
			int num = A_1 - 1;
			// The sum is taken in doubles so the bound test itself cannot overflow int.
			if (A_1 >= 0 && A_2 >= 0 && (double)num + (double)A_2 < 2147483647.0)
			{
				// With n = 0 the general formula would ask for C(k − 1, k), so the case k = 0 is
				// answered as 1 directly.
				if (A_1 == 0 && A_2 == 0)
				{
					return 1.0;
				}
				return A_0.Combin(num + A_2, A_2);
			}
			A_0.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}

	internal sealed class PermutationAFunction : ValueWriter
	{
		internal PermutationAFunction(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			((IResultSink)A_1).SetNumber(this.PowerOf(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), this.EvaluateInteger(ref A_0, Arguments[1])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			A_2.SetNumber(this.PowerOf(ref A_0, this.ReadInteger(ref A_0, A_0.Operands()[A_1]), this.ReadInteger(ref A_0, A_0.Operands()[A_1 + 1])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumberValidated(ref A_0, this.PowerOf(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), this.EvaluateInteger(ref A_0, Arguments[1])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.CheckNumber(this.PowerOf(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), this.EvaluateInteger(ref A_0, Arguments[1])));
		}

		/// <summary>
		/// Counts ordered selections with repetition as n^k, so 3 and 2 give 9, and 0 and 0 give
		/// Math.Pow's 1. Negative inputs, or n equal to int.MaxValue, give #NUM!.
		/// </summary>
		internal double PowerOf(ref EvalContext.EvalArgs A_0, int A_1, int A_2)
		{
			if (A_1 >= 0 && A_2 >= 0 && A_1 < int.MaxValue)
			{
				return Math.Pow(A_1, A_2);
			}
			A_0.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}

	internal sealed class PhiFunction : ValueWriter
	{
		internal PhiFunction(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			((IResultSink)A_1).SetNumber(this.NormalDensityAt(ref A_0, this.EvaluateReal(ref A_0, Arguments[0])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			A_2.SetNumber(this.NormalDensityAt(ref A_0, this.ReadReal(ref A_0, A_0.Operands()[A_1])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumberValidated(ref A_0, this.NormalDensityAt(ref A_0, Arguments[0].ComputeNumber(ref A_0)));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.CheckNumber(this.NormalDensityAt(ref A_0, Arguments[0].ComputeNumber(ref A_0)));
		}

		/// <summary>
		/// Standard normal density, where 2.5066282746310007 is sqrt(2π). At 0 the result is about
		/// 0.39894, and it tends to 0 for large |x| without an error.
		/// </summary>
		internal double NormalDensityAt(ref EvalContext.EvalArgs A_0, double A_1)
		{
			return Math.Exp((0.0 - A_1) * A_1 * 0.5) / 2.5066282746310007;
		}
	}

	/// <summary>
	/// Computes population skewness in three passes over the same arguments. Pass 0 sums the values
	/// and counts them, pass 1 sums squared deviations from the mean, and pass 2 sums cubed
	/// standardized deviations. For 1, 2 and 6 the mean is 3, the sum of squares 14, the deviation
	/// sqrt(14 / 3) ≈ 2.1602, the sum of cubes ≈ 1.7854, and the result 1.7854 / 3 ≈ 0.5951.
	/// </summary>
	internal sealed class MomentAccumulator : AggregateFunction2
	{
		internal MomentAccumulator(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void AccumulateValues(ref EvalContext.EvalArgs A_0, double[] A_1, int A_2, int A_3)
		{
			// After FinalizeAccumulation has run, center is the mean in passes 1 and 2. spread is
			// the sum of squares in pass 1 but the standard deviation in pass 2.
			double center = A_0.Accumulator.runningValue;
			double spread = A_0.Accumulator.sumOfSquares;
			switch (A_0.Accumulator.dataKind)
			{
			case 1:
				for (int i = 0; i < A_3; i++)
				{
					double deviation = A_1[A_2 + i] - center;
					spread += deviation * deviation;
				}
				A_0.Accumulator.sumOfSquares = spread;
				return;
			case 2:
			{
				double cubes = A_0.Accumulator.lowerBound;
				for (int i = 0; i < A_3; i++)
				{
					double standardized = (A_1[A_2 + i] - center) / spread;
					cubes += standardized * standardized * standardized;
				}
				A_0.Accumulator.lowerBound = cubes;
				return;
			}
			}
			// Only pass 0 counts, so count matches the number of values every later pass visits.
			A_0.Accumulator.count += A_3;
			for (int i = 0; i < A_3; i++)
			{
				center += A_1[A_2 + i];
			}
			A_0.Accumulator.runningValue = center;
		}

		internal override void AccumulateRefs(ref EvalContext.EvalArgs A_0, Worksheet2.Cell[] A_1, int A_2, int A_3)
		{
			double center = A_0.Accumulator.runningValue;
			double spread = A_0.Accumulator.sumOfSquares;
			switch (A_0.Accumulator.dataKind)
			{
			case 1:
				for (int i = 0; i < A_3; i++)
				{
					double deviation = A_1[A_2 + i].Number2() - center;
					spread += deviation * deviation;
				}
				A_0.Accumulator.sumOfSquares = spread;
				return;
			case 2:
			{
				double cubes = A_0.Accumulator.lowerBound;
				for (int i = 0; i < A_3; i++)
				{
					double standardized = (A_1[A_2 + i].Number2() - center) / spread;
					cubes += standardized * standardized * standardized;
				}
				A_0.Accumulator.lowerBound = cubes;
				return;
			}
			}
			A_0.Accumulator.count += A_3;
			for (int i = 0; i < A_3; i++)
			{
				center += A_1[A_2 + i].Number2();
			}
			A_0.Accumulator.runningValue = center;
		}

		internal override void AccumulateValue(ref EvalContext.EvalArgs A_0, double A_1)
		{
			switch (A_0.Accumulator.dataKind)
			{
			case 1:
			{
				double deviation = A_1 - A_0.Accumulator.runningValue;
				A_0.Accumulator.sumOfSquares += deviation * deviation;
				return;
			}
			case 2:
			{
				double standardized = (A_1 - A_0.Accumulator.runningValue) / A_0.Accumulator.sumOfSquares;
				A_0.Accumulator.lowerBound += standardized * standardized * standardized;
				return;
			}
			}
			A_0.Accumulator.count++;
			A_0.Accumulator.runningValue += A_1;
		}

		internal override void AccumulateEmpty(ref EvalContext.EvalArgs A_0)
		{
			// An empty entry is taken as zero and adds to the count, so it shifts both the mean
			// and the skewness.
			this.AccumulateValue(ref A_0, 0.0);
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			this.AccumulateSaved(ref A_0, false);
			((IResultSink)A_1).SetNumber(A_0.Result);
		}

		internal override void EvaluateIntoReversed(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			this.AccumulateSaved(ref A_0, true);
			((IResultSink)A_1).SetNumber(A_0.Result);
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			this.AccumulateSaved(ref A_0, false);
			A_1.Recalculate(ref A_0);
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			this.AccumulateSaved(ref A_0, false);
			return A_0.Result;
		}

		internal override void ApplyArrayFormula(ref EvalContext.EvalArgs A_0)
		{
			if (!this.PrepareArrayFormula(ref A_0, true))
			{
				return;
			}
			// Same save, reset and restore as AccumulateSaved. After PrepareArrayFormula the
			// operands are already on the stack, so Repeat replays them instead of evaluating the
			// arguments again.
			EvalResult savedOwner = A_0.Accumulator.currentOwner;
			Calc.Accumulator.EvaluationMode savedState = A_0.Accumulator.state;
			double savedRunning = A_0.Accumulator.runningValue;
			double savedSquares = A_0.Accumulator.sumOfSquares;
			double savedCubes = A_0.Accumulator.lowerBound;
			int savedCount = A_0.Accumulator.count;
			A_0.Accumulator.runningValue = A_0.Accumulator.sumOfSquares = A_0.Accumulator.lowerBound = 0.0;
			A_0.Accumulator.count = 0;
			A_0.Accumulator.state = Calc.Accumulator.EvaluationMode.Idle;
			A_0.Accumulator.currentOwner = this;
			this.Repeat(ref A_0, 3);
			this.FinishAverage(ref A_0);
			((IResultSink)A_0.TopOperand()).SetNumber(A_0.Result);
			A_0.Accumulator.runningValue = savedRunning;
			A_0.Accumulator.sumOfSquares = savedSquares;
			A_0.Accumulator.lowerBound = savedCubes;
			A_0.Accumulator.count = savedCount;
			A_0.Accumulator.state = savedState;
			A_0.Accumulator.currentOwner = savedOwner;
		}

		private void AccumulateSaved(ref EvalContext.EvalArgs A_0, bool A_1)
		{
			// The accumulator lives in the shared evaluation arguments, so its fields are saved
			// and zeroed here and restored afterwards. An enclosing aggregate that is partway
			// through its own passes gets its totals back unchanged.
			EvalResult savedOwner = A_0.Accumulator.currentOwner;
			Calc.Accumulator.EvaluationMode savedState = A_0.Accumulator.state;
			double savedRunning = A_0.Accumulator.runningValue;
			double savedSquares = A_0.Accumulator.sumOfSquares;
			double savedCubes = A_0.Accumulator.lowerBound;
			int savedCount = A_0.Accumulator.count;
			A_0.Accumulator.runningValue = A_0.Accumulator.sumOfSquares = A_0.Accumulator.lowerBound = 0.0;
			A_0.Accumulator.count = 0;
			A_0.Accumulator.state = Calc.Accumulator.EvaluationMode.Idle;
			A_0.Accumulator.currentOwner = this;
			this.Iterate(ref A_0, A_1, 3, false);
			this.FinishAverage(ref A_0);
			A_0.Accumulator.runningValue = savedRunning;
			A_0.Accumulator.sumOfSquares = savedSquares;
			A_0.Accumulator.lowerBound = savedCubes;
			A_0.Accumulator.count = savedCount;
			A_0.Accumulator.state = savedState;
			A_0.Accumulator.currentOwner = savedOwner;
		}

		/// <summary>
		/// Called at the start of each pass with the number of the pass about to run. Before pass 1
		/// the sum becomes the mean. Before pass 2 the sum of squares becomes the population
		/// standard deviation sqrt(sumOfSquares / count). Before pass 0 nothing changes. With no
		/// values both divisions give NaN, which FinishAverage then rejects.
		/// </summary>
		protected override void FinalizeAccumulation(ref EvalContext.EvalArgs A_0)
		{
			if (A_0.Accumulator.dataKind == 2)
			{
				A_0.Accumulator.sumOfSquares = Math.Sqrt(A_0.Accumulator.sumOfSquares / A_0.Accumulator.count);
				return;
			}
			if (A_0.Accumulator.dataKind == 1)
			{
				A_0.Accumulator.runningValue /= A_0.Accumulator.count;
			}
		}

		private void FinishAverage(ref EvalContext.EvalArgs A_0)
		{
			double deviation = A_0.Accumulator.sumOfSquares;
			// Fewer than three values gives #DIV/0!. So does a standard deviation that is zero,
			// subnormal, infinite or NaN; all values being equal is one such case.
			if (deviation >= 2.2250738585072014E-308 && deviation <= double.MaxValue && A_0.Accumulator.count > 2)
			{
				double count = A_0.Accumulator.count;
				A_0.Result = A_0.Accumulator.lowerBound / count;
				A_0.ValidateResult();
				return;
			}
			A_0.SetError(SpreadsheetGear.ValueError.Div0);
		}
	}

	internal abstract class AggregateFunction2 : ValueWriter
	{
		internal AggregateFunction2(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, FunctionFlags A_2, EvalResult[] A_3, EvalResult A_4)
			: base(A_0, A_1, A_2, A_3, A_4)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			((IResultSink)A_1).SetNumber(this.ComputeNumber(ref A_0));
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumber(ref A_0, this.ComputeNumber(ref A_0));
		}

		internal override void StoreResult(ref EvalContext.EvalArgs A_0)
		{
			A_0.Stack.Push(this.ComputeNumber(ref A_0));
		}

		/// <summary>
		/// Every argument is read as values, never kept as a reference.
		/// </summary>
		internal override bool IsReferenceArgument(int A_0)
		{
			return false;
		}

		protected virtual void FinalizeAccumulation(ref EvalContext.EvalArgs A_0)
		{
		}

		/// <summary>
		/// Evaluates each argument once into its own operand frame, then replays those frames A_2
		/// times, with dataKind as the pass number. Every pass therefore sees identical values
		/// without re-evaluating. A_3 releases operands as they are consumed. dataKind is restored
		/// at the end so a caller's pass number survives.
		/// </summary>
		protected void Iterate(ref EvalContext.EvalArgs A_0, bool A_1, int A_2, bool A_3)
		{
			int savedKind = A_0.Accumulator.dataKind;
			A_0.Accumulator.dataKind = 0;
			// The first argument's frame sits directly above the current top, so argument l is
			// found at num + l.
			int num = A_0.StackTop() + 1;
			if (A_1)
			{
				for (int i = 0; i < ArgumentCount(); i++)
				{
					A_0.PushFrame();
					ReadOptions a = A_0.TopOperand();
					Arguments[i].EvaluateIntoReversed(ref A_0, a);
					if (A_3)
					{
						if (A_0.NeedsNormalizing())
						{
							a.Normalize(ref A_0);
						}
						A_0.ReleaseOperand();
					}
				}
			}
			else
			{
				for (int j = 0; j < ArgumentCount(); j++)
				{
					A_0.PushFrame();
					ReadOptions a2 = A_0.TopOperand();
					Arguments[j].EvaluateInto(ref A_0, a2);
					if (A_3)
					{
						if (A_0.NeedsNormalizing())
						{
							a2.Normalize(ref A_0);
						}
						A_0.ReleaseOperand();
					}
				}
			}
			int k;
			do
			{
				// With a single pass there is nothing to finalize between passes.
				if (A_2 > 1)
				{
					this.FinalizeAccumulation(ref A_0);
				}
				for (int l = 0; l < ArgumentCount(); l++)
				{
					A_0.Operands()[num + l].WriteTo(ref A_0);
					if (A_3)
					{
						A_0.ReleaseOperand();
					}
				}
				k = A_0.Accumulator.dataKind + 1;
				A_0.Accumulator.dataKind = k;
			}
			while (k < A_2);
			// Drops the argument frames pushed above, leaving the stack as it was on entry.
			A_0.Discard(this.ArgumentCount());
			A_0.Accumulator.dataKind = savedKind;
		}

		/// <summary>
		/// Replays operands already on the stack from its top, without evaluating or discarding
		/// them.
		/// </summary>
		protected void Repeat(ref EvalContext.EvalArgs A_0, int A_1)
		{
			int savedKind = A_0.Accumulator.dataKind;
			A_0.Accumulator.dataKind = 0;
			int num;
			do
			{
				if (A_1 > 1)
				{
					this.FinalizeAccumulation(ref A_0);
				}
				for (int i = 0; i < ArgumentCount(); i++)
				{
					A_0.Operands()[A_0.StackTop() - ArgumentCount() + 1 + i].WriteTo(ref A_0);
				}
				num = A_0.Accumulator.dataKind + 1;
				A_0.Accumulator.dataKind = num;
			}
			while (num < A_1);
			A_0.Accumulator.dataKind = savedKind;
		}
	}

	internal sealed class LogBase : ValueWriter
	{
		internal LogBase(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			((IResultSink)A_1).SetNumber(this.LogBaseValue(ref A_0, this.EvaluateReal(ref A_0, Arguments[0]), this.EvaluateReal(ref A_0, Arguments[1]), this.EvaluateReal(ref A_0, Arguments[2])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			A_2.SetNumber(this.LogBaseValue(ref A_0, this.ReadReal(ref A_0, A_0.Operands()[A_1]), this.ReadReal(ref A_0, A_0.Operands()[A_1 + 1]), this.ReadReal(ref A_0, A_0.Operands()[A_1 + 2])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumberValidated(ref A_0, this.LogBaseValue(ref A_0, this.EvaluateReal(ref A_0, Arguments[0]), this.EvaluateReal(ref A_0, Arguments[1]), this.EvaluateReal(ref A_0, Arguments[2])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.CheckNumber(this.LogBaseValue(ref A_0, this.EvaluateReal(ref A_0, Arguments[0]), this.EvaluateReal(ref A_0, Arguments[1]), this.EvaluateReal(ref A_0, Arguments[2])));
		}

		/// <summary>
		/// Periods needed for an amount to grow from A_2 to A_3 at rate A_1 per period: (log fv −
		/// log pv) / log(1 + rate). The base of the logarithm cancels. For rate 0.025, 2000 and
		/// 2200 this is 0.041393 / 0.010724 ≈ 3.86. All three inputs must be positive, else #NUM!.
		/// </summary>
		internal double LogBaseValue(ref EvalContext.EvalArgs A_0, double A_1, double A_2, double A_3)
		{
			if (!(A_1 > 0.0 && A_2 > 0.0 && A_3 > 0.0))
			{
				A_0.SetError(SpreadsheetGear.ValueError.Num);
				return 0.0;
			}
			return (Math.Log10(A_3) - Math.Log10(A_2)) / Math.Log10(1.0 + A_1);
		}
	}

	internal sealed class CompoundGrowthRate : ValueWriter
	{
		internal CompoundGrowthRate(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			((IResultSink)A_1).SetNumber(this.CompoundRateValue(ref A_0, this.EvaluateReal(ref A_0, Arguments[0]), this.EvaluateReal(ref A_0, Arguments[1]), this.EvaluateReal(ref A_0, Arguments[2])));
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			A_2.SetNumber(this.CompoundRateValue(ref A_0, this.ReadReal(ref A_0, A_0.Operands()[A_1]), this.ReadReal(ref A_0, A_0.Operands()[A_1 + 1]), this.ReadReal(ref A_0, A_0.Operands()[A_1 + 2])));
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			A_1.SetNumberValidated(ref A_0, this.CompoundRateValue(ref A_0, this.EvaluateReal(ref A_0, Arguments[0]), this.EvaluateReal(ref A_0, Arguments[1]), this.EvaluateReal(ref A_0, Arguments[2])));
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.CheckNumber(this.CompoundRateValue(ref A_0, this.EvaluateReal(ref A_0, Arguments[0]), this.EvaluateReal(ref A_0, Arguments[1]), this.EvaluateReal(ref A_0, Arguments[2])));
		}

		/// <summary>
		/// Equivalent per-period growth rate over A_1 periods from A_2 to A_3: (fv / pv)^(1 / n) −
		/// 1. For 2 periods from 100 to 121 it is 0.1. fv may be 0, which gives −1; n and pv must
		/// be positive, else #NUM!.
		/// </summary>
		internal double CompoundRateValue(ref EvalContext.EvalArgs A_0, double A_1, double A_2, double A_3)
		{
			if (!(A_1 > 0.0 && A_2 > 0.0 && A_3 >= 0.0))
			{
				A_0.SetError(SpreadsheetGear.ValueError.Num);
				return 0.0;
			}
			return Math.Pow(A_3 / A_2, 1.0 / A_1) - 1.0;
		}
	}

	internal sealed class IdentityMatrix : ValueWriter
	{
		internal IdentityMatrix(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			this.FillIdentity(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), A_1);
		}

		/// <summary>
		/// In array context a scalar argument still yields one identity matrix. An area or array
		/// argument instead yields a block of 1.0 shaped like that argument; only its dimensions
		/// are read, not its values.
		/// </summary>
		internal override void EvaluateIntoReversed(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			if (!A_0.IsArrayContext())
			{
				this.FillIdentity(ref A_0, this.EvaluateInteger(ref A_0, Arguments[0]), A_1);
				return;
			}
			A_0.PushFrame();
			ReadOptions operand = A_0.TopOperand();
			Arguments[0].EvaluateIntoReversed(ref A_0, operand);
			int columns = 1;
			int rows = 1;
			bool isScalar = false;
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
			case Calc.MatchKind.AreaReference3D:
				A_0.SetError(SpreadsheetGear.ValueError.Ref);
				A_1.SetErrorValue(A_0.LastError());
				A_0.PopFrame();
				return;
			default:
				A_0.SetError(SpreadsheetGear.ValueError.Value);
				A_1.SetErrorValue(A_0.LastError());
				A_0.PopFrame();
				return;
			}
			if (isScalar)
			{
				this.FillIdentity(ref A_0, this.ReadInteger(ref A_0, operand), A_1);
			}
			else
			{
				this.FillRectangle(ref A_0, columns, rows, A_1);
			}
			A_0.PopFrame();
		}

		internal override void ApplyArrayFormula(ref EvalContext.EvalArgs A_0)
		{
			ReadOptions operand = A_0.TopOperand();
			this.FillIdentity(ref A_0, this.ReadInteger(ref A_0, operand), operand);
		}

		/// <summary>
		/// Writes an A_1 by A_1 identity matrix. A zero or negative size gives #VALUE!. More than
		/// 268435455 cells, or any exception while allocating, gives #NUM!. 16383 squared is
		/// 268402689 and passes; 16384 squared is 268435456 and fails.
		/// </summary>
		internal void FillIdentity(ref EvalContext.EvalArgs A_0, int A_1, ReadOptions A_2)
		{
			if (A_1 > 0)
			{
				try
				{
					// Squared in doubles so a large size cannot wrap around in int arithmetic.
					if ((double)A_1 * (double)A_1 < 268435455.0)
					{
						A_2.GetOrCreateRowVector(A_1, A_1);
						A_2.GetNumberArray().SetIdentity();
						return;
					}
				}
				catch
				{
				}
				A_0.SetError(SpreadsheetGear.ValueError.Num);
			}
			else
			{
				A_0.SetError(SpreadsheetGear.ValueError.Value);
			}
			A_2.SetErrorValue(A_0.LastError());
		}

		/// <summary>
		/// A_1 is the column count and A_2 the row count; FillIdentity passes its size for both.
		/// </summary>
		internal void FillRectangle(ref EvalContext.EvalArgs A_0, int A_1, int A_2, ReadOptions A_3)
		{
			if (A_1 > 0 && A_2 > 0)
			{
				A_3.GetOrCreateRowVector(A_1, A_2);
				A_3.GetNumberArray().Fill(0, 0, A_1, A_2, 1.0);
				return;
			}
			A_0.SetError(SpreadsheetGear.ValueError.Value);
			A_3.SetErrorValue(A_0.LastError());
		}
	}

	internal sealed class RowNumber : ValueWriter
	{
		internal RowNumber(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			if (this.ArgumentCount() == 0)
			{
				((IResultSink)A_1).SetNumber(this.CurrentRowNumber(ref A_0));
			}
			else
			{
				// The argument is evaluated straight into the result slot and read back before
				// SetNumber overwrites it, so these two steps cannot swap.
				Arguments[0].EvaluateInto(ref A_0, A_1);
				((IResultSink)A_1).SetNumber(this.RowNumberOf(ref A_0, A_1));
			}
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			if (this.ArgumentCount() == 0)
			{
				A_2.SetNumber(this.CurrentRowNumber(ref A_0));
			}
			else
			{
				A_2.SetNumber(this.RowNumberOf(ref A_0, A_0.Operands()[A_1]));
			}
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			if (this.ArgumentCount() == 0)
			{
				A_1.SetNumber(ref A_0, this.CurrentRowNumber(ref A_0));
				return;
			}
			// A scratch frame holds the argument's value, and PopFrame must follow on every path
			// that pushes it.
			A_0.PushFrame();
			ReadOptions a = A_0.TopOperand();
			Arguments[0].EvaluateInto(ref A_0, a);
			A_1.SetNumber(ref A_0, this.RowNumberOf(ref A_0, a));
			A_0.PopFrame();
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			if (this.ArgumentCount() == 0)
			{
				return this.CurrentRowNumber(ref A_0);
			}
			A_0.PushFrame();
			ReadOptions a = A_0.TopOperand();
			Arguments[0].EvaluateInto(ref A_0, a);
			double result = this.RowNumberOf(ref A_0, a);
			A_0.PopFrame();
			return result;
		}

		/// <summary>
		/// Returns the 1-based position of a sheet. A reference on one sheet gives that sheet, and
		/// a reference spanning sheets gives the first of them. Text is looked up as a sheet name.
		/// An error argument passes its error through; anything else, or a reference without a
		/// sheet, gives #N/A.
		/// </summary>
		internal double RowNumberOf(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			switch (A_1.GetKind())
			{
			case Calc.MatchKind.Error:
				A_0.SetError(A_1.GetError());
				return 0.0;
			case Calc.MatchKind.CellReference:
			case Calc.MatchKind.AreaReference:
			case Calc.MatchKind.UnionReference:
				if (A_1.GetSheetReference() != null && A_1.GetSheetReference().Sheet != null)
				{
					return A_1.GetSheetReference().Sheet.Index + 1;
				}
				A_0.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			case Calc.MatchKind.CellReference3D:
			case Calc.MatchKind.AreaReference3D:
			{
				int num = 0;
				int num2 = 0;
				if (A_1.TryGetSpillPosition(ref A_0, ref num, ref num2))
				{
					return num + 1;
				}
				A_0.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			case Calc.MatchKind.Text:
			{
				Worksheet2 sheet = A_0.GetWorkbook().FindSheet(A_1.TextValue);
				if (sheet != null)
				{
					return sheet.Index + 1;
				}
				A_0.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			default:
				A_0.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
		}

		/// <summary>
		/// Without an argument the formula's own sheet is used; Index is 0-based, hence the + 1.
		/// </summary>
		internal double CurrentRowNumber(ref EvalContext.EvalArgs A_0)
		{
			return A_0.CurrentSheet().Index + 1;
		}
	}

	internal sealed class RowCount : ValueWriter
	{
		internal RowCount(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			if (this.ArgumentCount() == 0)
			{
				((IResultSink)A_1).SetNumber(this.CurrentRowCount(ref A_0));
			}
			else
			{
				Arguments[0].EvaluateInto(ref A_0, A_1);
				((IResultSink)A_1).SetNumber(this.RowCountOf(ref A_0, A_1));
			}
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			if (this.ArgumentCount() == 0)
			{
				A_2.SetNumber(this.CurrentRowCount(ref A_0));
			}
			else
			{
				A_2.SetNumber(this.RowCountOf(ref A_0, A_0.Operands()[A_1]));
			}
		}

		internal override void Calculate(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1)
		{
			if (this.ArgumentCount() == 0)
			{
				A_1.SetNumber(ref A_0, this.CurrentRowCount(ref A_0));
				return;
			}
			A_0.PushFrame();
			ReadOptions a = A_0.TopOperand();
			Arguments[0].EvaluateInto(ref A_0, a);
			A_1.SetNumber(ref A_0, this.RowCountOf(ref A_0, a));
			A_0.PopFrame();
		}

		internal override double ComputeNumber(ref EvalContext.EvalArgs A_0)
		{
			if (this.ArgumentCount() == 0)
			{
				return this.CurrentRowCount(ref A_0);
			}
			A_0.PushFrame();
			ReadOptions a = A_0.TopOperand();
			Arguments[0].EvaluateInto(ref A_0, a);
			double result = this.RowCountOf(ref A_0, a);
			A_0.PopFrame();
			return result;
		}

		/// <summary>
		/// Counts the sheets an argument covers. A single-sheet reference gives 1, and one spanning
		/// sheets gives last − first + 1, so sheets 2 to 4 give 3. Empty, text and boolean
		/// arguments give #VALUE!, other non-references give #N/A, and errors pass through.
		/// </summary>
		internal double RowCountOf(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			switch (A_1.GetKind())
			{
			case Calc.MatchKind.Error:
				A_0.SetError(A_1.GetError());
				return 0.0;
			case Calc.MatchKind.CellReference:
			case Calc.MatchKind.AreaReference:
			case Calc.MatchKind.UnionReference:
				if (A_1.GetSheetReference() != null && A_1.GetSheetReference().Sheet != null)
				{
					return 1.0;
				}
				A_0.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			case Calc.MatchKind.CellReference3D:
			case Calc.MatchKind.AreaReference3D:
			{
				int num = 0;
				int num2 = 0;
				if (A_1.TryGetSpillPosition(ref A_0, ref num, ref num2))
				{
					return num2 - num + 1;
				}
				A_0.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			case Calc.MatchKind.Empty:
			case Calc.MatchKind.Text:
			case Calc.MatchKind.Boolean:
				A_0.SetError(SpreadsheetGear.ValueError.Value);
				return 0.0;
			default:
				A_0.SetError(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
		}

		/// <summary>
		/// Without an argument the count covers every sheet in the workbook.
		/// </summary>
		internal double CurrentRowCount(ref EvalContext.EvalArgs A_0)
		{
			return A_0.GetWorkbook().SheetCount();
		}
	}

	internal partial class EncodeUrlFunction : ValueWriter
	{
		internal EncodeUrlFunction(EvalContext A_0, Calc.FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3)
			: base(A_0, A_1, Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.AcceptsArrays, A_2, A_3)
		{
		}

		/// <summary>
		/// The argument gets its own frame because the result's text is reset before Encode reads
		/// the argument. Evaluating into A_1 would clear the input.
		/// </summary>
		internal override void EvaluateInto(ref EvalContext.EvalArgs A_0, ReadOptions A_1)
		{
			A_0.PushFrame();
			ReadOptions a = A_0.TopOperand();
			Arguments[0].EvaluateInto(ref A_0, a);
			A_1.ResetText();
			this.Encode(ref A_0, a, ref A_1.TextValue);
			A_0.PopFrame();
		}

		internal override void ComputeElement(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2)
		{
			ReadOptions a = A_0.Operands()[A_1];
			A_2.ResetText();
			this.Encode(ref A_0, a, ref A_2.TextValue);
		}
	}
}
