/*
 * Computes the fraction of a year between two serial dates under a day-count basis. The three
 * entry points read arguments either from the evaluation stack or from argument nodes, default the
 * basis to 0 when only two are given, pass GetFlag() as is1904, and all end in CalculateYearFrac.
 * That method checks the inputs, builds two DateValue instances and divides their Difference by
 * AverageYearLength.
 */
using SpreadsheetGear;

internal partial class Calc
{
	/// <summary>
	/// YEARFRAC
	/// </summary>
	internal class YearFracFunction : FunctionBase
	{
		internal YearFracFunction(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] parameterTypes, EvalResult returnType, bool flag)
			: base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, parameterTypes, returnType, flag)
		{
		}
		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ReadOptions options)
		{
			((IResultSink)options).SetValue(ComputeNumber(ref args));
		}
		/// <summary>
		/// index is the position of the first argument on the stack
		/// </summary>
		internal override void WriteYearFrac(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			// Start, end and, with three arguments, basis sit at index, index+1 and index+2.
			sink.SetValue(
				CalculateYearFrac(
				   ref args
				  , GetINT32Value(ref args, args.GetStack()[index])
				  , GetINT32Value(ref args, args.GetStack()[index + 1])
				  , Args() == 3 ? GetINT32Value(ref args, args.GetStack()[index + 2]) : 0
				  , GetFlag()
				  )
				);
		}
		internal override void EmitYearFrac(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, CalculateYearFrac(ref args, EvaluateINT32Value(ref args, arguments[0]), EvaluateINT32Value(ref args, arguments[1]), Args() == 3 ? EvaluateINT32Value(ref args, arguments[2]) : 0, GetFlag()));
		}
		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return CalculateYearFrac(ref args, EvaluateINT32Value(ref args, arguments[0]), EvaluateINT32Value(ref args, arguments[1]), Args() == 3 ? EvaluateINT32Value(ref args, arguments[2]) : 0, GetFlag());
		}
		internal static double CalculateYearFrac(ref EvalContext.EvalArgs args, int startDate, int endDate, int basis, bool is1904)
		{
			if (!args.IsError())
			{
				// Dates that IsNonNegativeSerial refuses, or a basis outside 0 to 4, set a Num
				// error. An earlier error skips all work, and both cases return 0.
				if (!DateValue.IsNonNegativeSerial(startDate, is1904) || !DateValue.IsNonNegativeSerial(endDate, is1904) || basis < 0 || basis > 4)
				{
					args.SetError(ValueError.Num);
				}
				else
				{
					DateValue.DayCountBasis dayCountBasis = (DateValue.DayCountBasis)basis;
					DateValue start = default(DateValue);
					DateValue end = default(DateValue);
					start.SetSerial(startDate, is1904);
					end.SetSerial(endDate, is1904);
					// For example, if Difference gives 73 days under basis 3 (Actual/365), the
					// result is 73/365 = 0.2.
					double rslt = start.Difference(end, dayCountBasis) / start.AverageYearLength(end, dayCountBasis);
					return args.PassResultThroughArrayFormulaFilter(rslt);
				}
			}
			return 0.0;
		}
	}
}
