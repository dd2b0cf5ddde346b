internal partial class Calc
{
	#region BondPriceFunction
	internal partial class BondPriceFunction : FunctionBase
	{
		/// <summary>
		/// Passes the caller's parameter and return types to the base, together with the
		/// ReturnsNumber and AcceptsArrays flags.
		/// </summary>
		internal BondPriceFunction(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] parameterTypes, EvalResult returnType, bool flag)
			: base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, parameterTypes, returnType, flag)
		{
		}
		/// <summary>
		/// Computes the value through ComputeNumber and stores it by casting options to
		/// IResultSink, so options must implement that interface.
		/// </summary>
		internal override void EvaluateBondInto(ref EvalContext.EvalArgs args, ReadOptions options)
		{
			((IResultSink)options).SetValue(ComputeNumber(ref args));
		}
		/// <summary>
		/// Reads eight values from the evaluation stack starting at index. Slots index to index+5
		/// are always read, and index+4 falls back to 1000 when IsMissing reports it empty. Slots
		/// index+6 and index+7 are read only when Args() counts them; otherwise 0 and true are
		/// passed.
		/// </summary>
		internal override void WriteBondPrice(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			double par = args.GetStack()[index + 4].IsMissing() ? 1000d : GetDoubleValue(ref args, args.GetStack()[index + 4]);
			sink.SetValue(ComputeBondPrice(ref args
				, GetINT32Value(ref args, args.GetStack()[index])
				, GetINT32Value(ref args, args.GetStack()[index + 1])
				, GetINT32Value(ref args, args.GetStack()[index + 2])
				, GetDoubleValue(ref args, args.GetStack()[index + 3])
				, par
				, GetINT32Value(ref args, args.GetStack()[index + 5])
				, Args() > 6 ? GetINT32Value(ref args, args.GetStack()[index + 6]) : 0
				, Args() > 7 ? GetBooleanValue(ref args, args.GetStack()[index + 7]) : true
				));
		}
		/// <summary>
		/// Uses the same argument order as WriteBondPrice, but evaluates the argument nodes and
		/// writes the number into cell. Here the fifth argument's 1000 default is supplied through
		/// EvaluateDoubleValue.
		/// </summary>
		internal override void EmitBondPrice(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, ComputeBondPrice(ref args
				, EvaluateINT32Value(ref args, arguments[0])
				, EvaluateINT32Value(ref args, arguments[1])
				, EvaluateINT32Value(ref args, arguments[2])
				, EvaluateDoubleValue(ref args, arguments[3])
				, EvaluateDoubleValue(ref args, arguments[4], 1000d)
				, EvaluateINT32Value(ref args, arguments[5])
				, Args() > 6 ? EvaluateINT32Value(ref args, arguments[6]) : 0
				, Args() > 7 ? EvaluateBooleanValue(ref args, arguments[7]) : true
				));
		}
		/// <summary>
		/// Shares the argument order and defaults of EmitBondPrice but returns the number instead
		/// of writing it; EvaluateBondInto relies on this.
		/// </summary>
		internal override double ComputeNumber(ref EvalContext.EvalArgs args)
		{
			return ComputeBondPrice(ref args
				, EvaluateINT32Value(ref args, arguments[0])
				, EvaluateINT32Value(ref args, arguments[1])
				, EvaluateINT32Value(ref args, arguments[2])
				, EvaluateDoubleValue(ref args, arguments[3])
				, EvaluateDoubleValue(ref args, arguments[4], 1000d)
				, EvaluateINT32Value(ref args, arguments[5])
				, Args() > 6 ? EvaluateINT32Value(ref args, arguments[6]) : 0
				, Args() > 7 ? EvaluateBooleanValue(ref args, arguments[7]) : true
				);
		}
	}
	#endregion
}
