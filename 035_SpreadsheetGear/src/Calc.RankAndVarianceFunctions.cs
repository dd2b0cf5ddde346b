/*
 * Implements a set of worksheet functions nested in Calc. Each is a node class that evaluates its
 * argument nodes and pushes a number, reference or error into one of four places: a ReadOptions
 * target, an IResultSink, a worksheet cell or the args.gsc stack. Several numeric functions send
 * every entry point through one private compute method, which checks the inputs and flushes
 * results below the smallest normal double to zero. VarianceAccumulator scans its data in several
 * passes over shared state in args.gtn, saving and restoring that state around each evaluation.
 * LinestFunction evaluates its arguments into consecutive slots of args.ᜧ() and decodes the
 * optional positions before calling EvaluateArray.
 */
using System;
using System.Runtime.CompilerServices;
using SpreadsheetGear;


internal partial class Calc
{
	
	
	/// <summary>
	/// Four-argument numeric function: cost, salvage, life and period are read as numbers and
	/// combined in ComputeSeriesSum, and each entry point below differs only in where it sends the
	/// result.
	/// </summary>
	internal sealed class SeriesSumFunction2 : ArgumentFunctionBase
	{
		
		internal SeriesSumFunction2(FormulaEvaluator.NodeKind kind, EvalResult argument1, EvalResult argument2, EvalResult argument3, EvalResult argument4) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument1, argument2, argument3, argument4)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 143;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(ComputeSeriesSum(ref args, fqu.__neaa93b72becc065d0664707f(ref args), this.ᜁ.__neaa93b72becc065d0664707f(ref args), this.ᜂ.__neaa93b72becc065d0664707f(ref args), this.ᜃ.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override void PushElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			// Array path: the four arguments sit in consecutive args.ᜧ() entries starting at
			// index, in the order cost, salvage, life, period, and must stay in that order to
			// match ComputeSeriesSum's parameters.
			sink.ᜁ(ComputeSeriesSum(ref args, args.ᜧ()[index].GetNumberValue(ref args), args.ᜧ()[index + 1].GetNumberValue(ref args), args.ᜧ()[index + 2].GetNumberValue(ref args), args.ᜧ()[index + 3].GetNumberValue(ref args)));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, ComputeSeriesSum(ref args, fqu.__neaa93b72becc065d0664707f(ref args), this.ᜁ.__neaa93b72becc065d0664707f(ref args), this.ᜂ.__neaa93b72becc065d0664707f(ref args), this.ᜃ.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
		{
			return ComputeSeriesSum(ref args, fqu.__neaa93b72becc065d0664707f(ref args), this.ᜁ.__neaa93b72becc065d0664707f(ref args), this.ᜂ.__neaa93b72becc065d0664707f(ref args), this.ᜃ.__neaa93b72becc065d0664707f(ref args));
		}

		internal override void PushNumber(ref EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(ComputeSeriesSum(ref args, fqu.__neaa93b72becc065d0664707f(ref args), this.ᜁ.__neaa93b72becc065d0664707f(ref args), this.ᜂ.__neaa93b72becc065d0664707f(ref args), this.ᜃ.__neaa93b72becc065d0664707f(ref args)));
		}

		/// <summary>
		/// Computes (cost - salvage) * (life - period + 1) * 2 / (life * (life + 1)), the
		/// sum-of-years'-digits share for one period; any failed check raises #NUM and returns 0.
		/// </summary>
		private static double ComputeSeriesSum(ref EvalContext.EvalArgs args, double cost, double salvage, double life, double period)
		{
            // Requiring 0 < period <= life also forces life > 0, so the divisor cannot be zero;
            // NaN inputs fail every comparison and fall through to #NUM.
            if (salvage >= 0.0 && period > 0.0 && period <= life)
            {
                // Example: cost 1000, salvage 100, life 5, period 1 gives 900 * 5 * 2 / 30 = 300;
                // period 5 gives 900 * 1 * 2 / 30 = 60.
                double num = (cost - salvage) * (life - period + 1.0) * 2.0 / (life * (life + 1.0));
                double num2 = Math.Abs(num);
                // Abs of infinity or NaN fails this test, so overflowing or undefined results end
                // in #NUM rather than being returned.
                if (num2 <= 1.7976931348623157E+308)
                {
                    // Nonzero magnitudes below the smallest normal double are returned as exactly
                    // 0.
                    if (num2 >= 2.2250738585072014E-308)
                    {
                        return num;
                    }
                    return 0.0;
                }
            }
            args.ᜀ(ValueError.Num);
            return 0.0;
		}
	}

	
	internal sealed class ReferenceFunction : SingleArgumentFunctionBase
	{
		
		/// <summary>
		/// Passes its argument through as a reference or as a top-left value, depending on which
		/// entry point the evaluator calls.
		/// </summary>
		internal ReferenceFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ᜉ | FunctionFlags.AcceptsArrays, argument)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 130;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			// Evaluates the argument into target, then reads cell (0, 0) of that result back into
			// target itself. If target.ᜯ() is then false, target.fos() replaces the content.
			fqp.__n22961783c688a3947d7f4bb9(ref args, target);
			target.VisitCell(ref args, 0, 0, (IResultSink)target);
			if (!target.ᜯ())
			{
				target.fos();
			}
		}

		internal override void PushReference(ref EvalContext.EvalArgs args, ReadOptions source, IResultSink sink)
		{
			// When source and sink are the same object the visited value is already in place, so
			// copying source.foi is skipped.
			source.Visit(ref args);
			if (source.ᜯ())
			{
				if (!object.ReferenceEquals(source, sink))
				{
					sink.ᜂ(ref source.foi);
				}
			}
			else
			{
				sink.fos();
			}
		}

		internal override void PushReferenceOrValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			// The argument is evaluated in reference form first. If this.ᜁ accepts it at slot 0,
			// the reference path ᜊ takes over and the cell read below is skipped.
			fqp.__n425ca45b935a07a89990d32f(ref args, target);
			if (this.ᜁ(ref args, fqp, target, 0))
			{
				this.ᜊ(ref args, target);
				return;
			}
			target.VisitCell(ref args, 0, 0, (IResultSink)target);
			if (!target.ᜯ())
			{
				target.fos();
			}
		}

		internal override void Register(EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)16640, fqp);
		}
	}

	
	/// <summary>
	/// Single-argument numeric function: every entry point reads the argument as a number and
	/// transforms it with args.ᜤ. Changing that call means changing all five paths together.
	/// </summary>
	internal sealed class UnaryMathFunctionA : SingleArgumentFunctionBase
	{
		
		internal UnaryMathFunctionA(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 17;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(args.ᜤ(fqp.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override void PushReference(ref EvalContext.EvalArgs args, ReadOptions source, IResultSink sink)
		{
			sink.ᜁ(args.ᜤ(source.GetNumberValue(ref args)));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, args.ᜤ(fqp.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
		{
			return args.ᜤ(fqp.__neaa93b72becc065d0664707f(ref args));
		}

		internal override void PushNumber(ref EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(args.ᜤ(fqp.__neaa93b72becc065d0664707f(ref args)));
		}
	}

	
	/// <summary>
	/// Same shape as UnaryMathFunctionA but applies args.ᜥ; all five entry points must stay in
	/// step.
	/// </summary>
	internal sealed class UnaryMathFunctionB : SingleArgumentFunctionBase
	{
		
		internal UnaryMathFunctionB(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 231;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(args.ᜥ(fqp.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override void PushReference(ref EvalContext.EvalArgs args, ReadOptions source, IResultSink sink)
		{
			sink.ᜁ(args.ᜥ(source.GetNumberValue(ref args)));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, args.ᜥ(fqp.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
		{
			return args.ᜥ(fqp.__neaa93b72becc065d0664707f(ref args));
		}

		internal override void PushNumber(ref EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(args.ᜥ(fqp.__neaa93b72becc065d0664707f(ref args)));
		}
	}

	
	/// <summary>
	/// Three-argument function: one number and two integer-read arguments go through
	/// ComputeDepreciation. The integers come from __n0aa1649a85ae58c783e44402, or from ᜠ on the
	/// array path.
	/// </summary>
	internal sealed class DepreciationFunction : ThreeArgumentFunctionBase
	{

		internal DepreciationFunction(FormulaEvaluator.NodeKind kind, EvalResult argument1, EvalResult argument2, EvalResult argument3) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument1, argument2, argument3)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 301;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(ComputeDepreciation(ref args, fqw.__neaa93b72becc065d0664707f(ref args), fqx.__n0aa1649a85ae58c783e44402(ref args), this.ᜂ.__n0aa1649a85ae58c783e44402(ref args)));
		}

		internal override void PushElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.ᜁ(ComputeDepreciation(ref args, args.ᜧ()[index].GetNumberValue(ref args), args.ᜧ()[index + 1].ᜠ(ref args), args.ᜧ()[index + 2].ᜠ(ref args)));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, ComputeDepreciation(ref args, fqw.__neaa93b72becc065d0664707f(ref args), fqx.__n0aa1649a85ae58c783e44402(ref args), this.ᜂ.__n0aa1649a85ae58c783e44402(ref args)));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
		{
			return ComputeDepreciation(ref args, fqw.__neaa93b72becc065d0664707f(ref args), fqx.__n0aa1649a85ae58c783e44402(ref args), this.ᜂ.__n0aa1649a85ae58c783e44402(ref args));
		}

		internal override void PushNumber(ref EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(DepreciationFunction.ComputeDepreciation(ref args, fqw.__neaa93b72becc065d0664707f(ref args), fqx.__n0aa1649a85ae58c783e44402(ref args), this.ᜂ.__n0aa1649a85ae58c783e44402(ref args)));
		}

		/// <summary>
		/// Requires value &gt;= 0, count &gt; 0 and mode equal to 1 or 2 before calling BetaMath.ᜀ.
		/// Out-of-range input, or a result that is infinite or NaN, raises #NUM and returns 0. A
		/// subnormal result is returned as 0.
		/// </summary>
		internal static double ComputeDepreciation(ref EvalContext.EvalArgs args, double value, int count, int mode)
		{
			if (value >= 0.0 && count > 0)
			{
				if (mode == 1 || mode == 2)
				{
					double num = BetaMath.ᜀ(value, (double)count, mode);
					double magnitude = Math.Abs(num);
					// The same finiteness and flush-to-zero screen as ComputeSeriesSum, applied to
					// BetaMath.ᜀ's result.
					if (magnitude <= 1.7976931348623157E+308)
					{
						if (magnitude >= 2.2250738585072014E-308)
						{
							return num;
						}
						return 0.0;
					}
				}
			}
			args.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	
	/// <summary>
	/// Two-argument function whose result is written into a SparseMap rather than pushed as a
	/// number. Every path ends in ComputeRank, which writes either args.gtp.ᜉ or 0 plus #VALUE.
	/// </summary>
	internal sealed class RankFunction : TwoArgumentFunctionBase
	{
		
		internal RankFunction(FormulaEvaluator.NodeKind kind, EvalResult argument1, EvalResult argument2) : base(kind, FunctionFlags.ᜆ | FunctionFlags.ᜉ | FunctionFlags.AcceptsArrays, argument1, argument2)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 48;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			// RankInto writes into target.foi, and target.fou() then runs on that stored result.
			this.RankInto(ref args, ref target.foi);
			target.fou();
		}

		internal override void PushPair(ref EvalContext.EvalArgs args, ReadOptions first, ReadOptions second, IResultSink sink)
		{
			// second.ftt runs before its foi map is handed to ComputeRank, so the map is prepared
			// before it is read.
			second.ftt(ref args);
			RankFunction.ComputeRank(ref args, first, ref second.foi, ref sink.foi);
			sink.fou();
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			// gvu and gvq bracket the use of the ReadOptions taken from args.ᜍ() and must stay
			// paired. The result is copied from options.foi into the cell before gvq runs.
			args.gvu();
			ReadOptions options = args.ᜍ();
			this.RankInto(ref args, ref options.foi);
			args.ᜀ(ref cell, ref options.foi);
			args.gvq();
		}

		internal override void RankInto(ref EvalContext.EvalArgs args, ref SparseMap text)
		{
			args.gvu();
			ReadOptions options = args.ᜍ();
			// The first argument is evaluated into the ReadOptions from args.ᜍ(), and the second
			// is written into text by ᜆ.
			fqs.__n22961783c688a3947d7f4bb9(ref args, options);
			fqt.ឆ(ref args, ref text);
			// text is passed both as input and as result. ComputeRank writes result only in its
			// last step, after the cursor and both info.ᜀ checks have used the input.
			RankFunction.ComputeRank(ref args, options, ref text, ref text);
			args.gvq();
		}

		internal override void Register(EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)16672, fqs, fqt);
		}

		/// <summary>
		/// Builds a TextCursor over text and runs a first info.ᜀ check. It then visits value,
		/// rewrites value as a plain number when value.ᜯ() holds and the number reads without
		/// error, and runs a second info.ᜀ check with arguments 10 and true. Only if both checks
		/// pass is args.gtp.ᜉ stored; every other branch stores 0 and raises #VALUE.
		/// </summary>
		private static void ComputeRank(ref EvalContext.EvalArgs args, ReadOptions value, ref SparseMap text, ref SparseMap result)
		{
			ColorInfo info = args.ᜦ();
			TextCursor cursor = new TextCursor(args.gvh(), text);
			if (info.ᜀ(args.gtf, ref cursor, ref args.gub, false))
			{
				value.Visit(ref args);
				// args.gve() is checked after Visit and again after GetNumberValue. An error from
				// either step skips the number rewrite.
				if (!args.gve())
				{
					if (value.ᜯ())
					{
						double num = value.GetNumberValue(ref args);
						if (!args.gve())
						{
							((IResultSink)value).ᜁ(num);
						}
						else
						{
							// The number read set the error state, and args.ᜮ() runs instead of
							// storing the number. The second info.ᜀ check below still runs.
							args.ᜮ();
						}
					}
					if (info.ᜀ(args.ᜐ(), (IResultSink)value, ref args.gtp, 10, true))
					{
						result.ᜅ(ref args.gtp.ᜉ);
						return;
					}
				}
			}
			result.ᜅ(0);
			args.ᜀ(ValueError.Value);
		}
	}

	
	/// <summary>
	/// Numeric function of two arguments: the first is read as a double, the second with the
	/// integer readers, and both are combined by args.ᜀ.
	/// </summary>
	internal sealed class BinaryMathFunction : TwoArgumentFunctionBase
	{
		
		internal BinaryMathFunction(FormulaEvaluator.NodeKind kind, EvalResult argument1, EvalResult argument2) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument1, argument2)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 332;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(args.ᜀ(fqs.__neaa93b72becc065d0664707f(ref args), fqt.__n0aa1649a85ae58c783e44402(ref args)));
		}

		internal override void PushPair(ref EvalContext.EvalArgs args, ReadOptions first, ReadOptions second, IResultSink sink)
		{
			sink.ᜁ(args.ᜀ(first.GetNumberValue(ref args), second.ᜠ(ref args)));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, args.ᜀ(fqs.__neaa93b72becc065d0664707f(ref args), fqt.__n0aa1649a85ae58c783e44402(ref args)));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
		{
			return args.ᜀ(fqs.__neaa93b72becc065d0664707f(ref args), fqt.__n0aa1649a85ae58c783e44402(ref args));
		}

		internal override void PushNumber(ref EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(args.ᜀ(fqs.__neaa93b72becc065d0664707f(ref args), fqt.__n0aa1649a85ae58c783e44402(ref args)));
		}
	}

	
	/// <summary>
	/// Builds a value from three numbers (hours, minutes, seconds) and returns the fraction of a
	/// day it represents. The bool constructor argument is stored by the base class and reaches
	/// DateSpan.ᜁ through this.ᜀ().
	/// </summary>
	internal sealed class TimeFractionFunction : FourArgumentFunctionBase
	{
		
		internal TimeFractionFunction(FormulaEvaluator.NodeKind kind, EvalResult argument1, EvalResult argument2, EvalResult argument3, bool option) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument1, argument2, argument3, option)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 66;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(this.ComputeTimeFraction(ref args, fqw.__neaa93b72becc065d0664707f(ref args), fqx.__neaa93b72becc065d0664707f(ref args), this.ᜂ.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override void PushElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.ᜁ(this.ComputeTimeFraction(ref args, args.ᜧ()[index].GetNumberValue(ref args), args.ᜧ()[index + 1].GetNumberValue(ref args), args.ᜧ()[index + 2].GetNumberValue(ref args)));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, this.ComputeTimeFraction(ref args, fqw.__neaa93b72becc065d0664707f(ref args), fqx.__neaa93b72becc065d0664707f(ref args), this.ᜂ.__neaa93b72becc065d0664707f(ref args)));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
		{
			return this.ComputeTimeFraction(ref args, fqw.__neaa93b72becc065d0664707f(ref args), fqx.__neaa93b72becc065d0664707f(ref args), this.ᜂ.__neaa93b72becc065d0664707f(ref args));
		}

		internal override void Register(EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)16512, fqw, fqx, this.ᜂ);
		}

		/// <summary>
		/// Each part must lie in -32768..32767, the range of a 16-bit signed integer, or #NUM is
		/// raised. Each part passes through args.ᜏ before being scaled to seconds and divided by
		/// 86400.
		/// </summary>
		private double ComputeTimeFraction(ref EvalContext.EvalArgs args, double hours, double minutes, double seconds)
		{
			if (hours >= -32768.0 && hours <= 32767.0 && minutes >= -32768.0 && minutes <= 32767.0 && seconds >= -32768.0 && seconds <= 32767.0)
			{
				// Example: if args.ᜏ yields 6, 0 and 0, the total is 21600 seconds and num is
				// 0.25.
				double num = ((double)args.ᜏ(hours) * 3600.0 + (double)args.ᜏ(minutes) * 60.0 + (double)args.ᜏ(seconds)) / 86400.0;
				if (DateSpan.ᜁ(num, this.ᜀ()))
				{
					// Only the fractional part is kept, so results lie in [0, 1). Example: num of
					// -0.25 gives -0.25 - (-1) = 0.75, and num of 1.25 gives 0.25.
					return num - Math.Floor(num);
				}
			}
			args.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	
	/// <summary>
	/// Evaluates its argument, then tries to turn the sink's content into a number with args.ᜁ,
	/// raising #VALUE when that fails.
	/// </summary>
	internal sealed class ValueFunction : SingleArgumentFunctionBase
	{
		
		internal ValueFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 141;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			fqp.__n22961783c688a3947d7f4bb9(ref args, target);
			ValueFunction.SetValueOrError(ref args, target);
		}

		internal override void PushReference(ref EvalContext.EvalArgs args, ReadOptions source, IResultSink sink)
		{
			if (!object.ReferenceEquals(sink, source))
			{
				// Dispatch copies source into sink only when they differ; when they are the same
				// object the value is already there.
				source.Dispatch(ref args, sink);
			}
			ValueFunction.SetValueOrError(ref args, sink);
		}

		internal override void Register(EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)16512, fqp);
		}

		private static void SetValueOrError(ref EvalContext.EvalArgs args, IResultSink sink)
		{
			// Both conditions must hold: sink.ᜯ() is checked first, so args.ᜁ runs only when it
			// holds. Success finishes with sink.fot(), and any failure stores #VALUE in the sink.
			if (sink.ᜯ() && args.ᜁ(ref sink.foi, ref sink.foh))
			{
				sink.fot();
				return;
			}
			sink.ᜁ(ref args, ValueError.Value);
		}
	}

	
	/// <summary>
	/// Single-argument node with no ReturnsNumber flag. It evaluates its argument into the target
	/// and finishes with target.foo(), running ApplyIfPending when args.gvf() reports a pending
	/// step.
	/// </summary>
	internal sealed class AccumulateFunction : SingleArgumentFunctionBase
	{
		
		internal AccumulateFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.AcceptsArrays, argument)
		{
		}

		[SpecialName]
		internal override int FunctionCode()
		{
			return 83;
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			fqp.__n22961783c688a3947d7f4bb9(ref args, target);
			target.Visit(ref args);
			target.foo();
		}

		internal override void PushReferenceOrValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			fqp.__n425ca45b935a07a89990d32f(ref args, target);
			this.ApplyIfPending(ref args, target);
			if (this.ᜨ())
			{
				// foo() runs only when this.ᜨ() holds, unlike PushValue, which always calls it.
				target.foo();
			}
		}

		internal override void Recalculate(ref EvalContext.EvalArgs args)
		{
			// Recalculation uses a ReadOptions from args.ᜍ() and only proceeds when this.ᜂ(ref
			// args, false) returns true.
			if (this.ᜂ(ref args, false))
			{
				this.ApplyIfPending(ref args, args.ᜍ());
			}
		}

		internal override void Register(EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)16384, fqp);
		}

		/// <summary>
		/// When args.gvf() is true, target.ᜄ is applied to the ReadOptions from args.ᜍ(), inside a
		/// gvu/gvq pair that must stay balanced.
		/// </summary>
		private void ApplyIfPending(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			if (args.gvf())
			{
				args.gvu();
				target.ᜄ(ref args, args.ᜍ());
				args.gvq();
			}
		}
	}

	
	/// <summary>
	/// Computes a skewness-style (fqo 323) or kurtosis-style statistic in passes chosen by
	/// args.gtn.dataKind. Kind 1 uses runningValue as the mean, and kind 2 uses sumOfSquares as the
	/// sample standard deviation.
	/// </summary>
	internal sealed class VarianceAccumulator : AggregateFunctionBase
	{
		
		internal VarianceAccumulator(FormulaEvaluator.NodeKind kind, EvalResult[] arguments, int count) : base(kind, arguments, count)
		{
		}

		internal override void AccumulateValues(ref EvalContext.EvalArgs args, double[] values, int start, int count)
		{
			// Locals cache args.gtn so the loops avoid repeated field access; each branch writes
			// back only the field it changed.
			double runningValue = args.gtn.runningValue;
			double num = args.gtn.sumOfSquares;
			int dataKind = args.gtn.dataKind;
			// Any dataKind other than 1 or 2 is the first pass: it adds values into runningValue
			// and increments count by the number of values.
			if (dataKind != 1)
			{
				if (dataKind != 2)
				{
					args.gtn.count += count;
					for (int i = 0; i < count; i++)
					{
						runningValue += values[start + i];
					}
					args.gtn.runningValue = runningValue;
				}
				else
				{
					double lowerBound = args.gtn.lowerBound;
					for (int j = 0; j < count; j++)
					{
						// Kind 2: each value is standardized as (value - mean) / sd, and the cube
						// (fqo 323) or fourth power is added to lowerBound.
						double num2 = (values[start + j] - runningValue) / num;
						if (this.fqo == 323)
						{
							lowerBound += num2 * num2 * num2;
						}
						else
						{
							num2 *= num2;
							lowerBound += num2 * num2;
						}
					}
					args.gtn.lowerBound = lowerBound;
				}
			}
			else
			{
				for (int j = 0; j < count; j++)
				{
					// Kind 1: squared deviations from the mean in runningValue are summed into
					// sumOfSquares.
					double num3 = values[start + j] - runningValue;
					num += num3 * num3;
				}
				args.gtn.sumOfSquares = num;
			}
		}

		/// <summary>
		/// Same three passes as AccumulateValues, reading each cell's number through Number2(); the
		/// two methods must stay in step.
		/// </summary>
		internal override void AccumulatePoints(ref EvalContext.EvalArgs args, Worksheet2.Cell[] cells, int start, int count)
		{
			double runningValue = args.gtn.runningValue;
			double num = args.gtn.sumOfSquares;
			int dataKind = args.gtn.dataKind;
			if (dataKind != 1)
			{
				if (dataKind != 2)
				{
					args.gtn.count += count;
					for (int i = 0; i < count; i++)
					{
						runningValue += cells[start + i].Number2();
					}
					args.gtn.runningValue = runningValue;
				}
				else
				{
					double lowerBound = args.gtn.lowerBound;
					for (int j = 0; j < count; j++)
					{
						double num2 = (cells[start + j].Number2() - runningValue) / num;
						if (this.fqo == 323)
						{
							lowerBound += num2 * num2 * num2;
						}
						else
						{
							num2 *= num2;
							lowerBound += num2 * num2;
						}
					}
					args.gtn.lowerBound = lowerBound;
				}
			}
			else
			{
				for (int j = 0; j < count; j++)
				{
					double num3 = cells[start + j].Number2() - runningValue;
					num += num3 * num3;
				}
				args.gtn.sumOfSquares = num;
			}
		}

		/// <summary>
		/// Single-value form of the same passes, writing args.gtn directly instead of through
		/// locals.
		/// </summary>
		internal override void AccumulateValue(ref EvalContext.EvalArgs args, double value)
		{
			int dataKind = args.gtn.dataKind;
			if (dataKind != 1)
			{
				if (dataKind != 2)
				{
					args.gtn.count++;
					args.gtn.runningValue += value;
				}
				else
				{
					double num = (value - args.gtn.runningValue) / args.gtn.sumOfSquares;
					if (this.fqo == 323)
					{
						args.gtn.lowerBound += num * num * num;
					}
					else
					{
						num *= num;
						args.gtn.lowerBound += num * num;
					}
				}
			}
			else
			{
				double num2 = value - args.gtn.runningValue;
				args.gtn.sumOfSquares += num2 * num2;
			}
		}

		internal override void AccumulateZero(ref EvalContext.EvalArgs args)
		{
			// A zero counts as a real data point: it adds to count in the first pass and to the
			// deviation sums in later passes.
			this.AccumulateValue(ref args, 0.0);
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			this.ComputeWithState(ref args, false);
			((IResultSink)target).ᜁ(args.gtw);
		}

		internal override void PushReferenceOrValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			this.ComputeWithState(ref args, true);
			((IResultSink)target).ᜁ(args.gtw);
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			// The result is left in args.gtw by ComputeWithState before cell.Recalculate runs.
			this.ComputeWithState(ref args, false);
			cell.Recalculate(ref args);
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
		{
			this.ComputeWithState(ref args, false);
			return args.gtw;
		}

		internal override void Recalculate(ref EvalContext.EvalArgs args)
		{
			// Every args.gtn field this class uses is saved. The state is cleared and ownership
			// taken for this evaluation, then everything is restored, so any accumulation already
			// in progress on args.gtn resumes unchanged.
			EvalResult savedOwner = args.gtn.currentOwner;
			Accumulator.EvaluationMode savedState = args.gtn.state;
			double savedRunningValue = args.gtn.runningValue;
			double savedSumOfSquares = args.gtn.sumOfSquares;
			double savedLowerBound = args.gtn.lowerBound;
			int savedCount = args.gtn.count;
			if (this.ᜂ(ref args, true))
			{
				// The reset must follow the saves above; reversing the order would lose the outer
				// state.
				args.gtn.runningValue = (args.gtn.sumOfSquares = (args.gtn.lowerBound = 0.0));
				args.gtn.count = 0;
				args.gtn.state = Accumulator.EvaluationMode.Idle;
				args.gtn.currentOwner = this;
				// this.ᜁ is called with 3 and ComputeResult follows; the result in args.gtw is
				// pushed into args.ᜍ() before the state is restored.
				this.ᜁ(ref args, 3);
				this.ComputeResult(ref args);
				((IResultSink)args.ᜍ()).ᜁ(args.gtw);
				args.gtn.runningValue = savedRunningValue;
				args.gtn.sumOfSquares = savedSumOfSquares;
				args.gtn.lowerBound = savedLowerBound;
				args.gtn.count = savedCount;
				args.gtn.state = savedState;
				args.gtn.currentOwner = savedOwner;
			}
		}

		/// <summary>
		/// Shared by the push paths: asReference is passed to this.ᜀ together with 3 and false.
		/// args.gtw holds the result or error when the method returns, while args.gtn holds the
		/// caller's state again.
		/// </summary>
		private void ComputeWithState(ref EvalContext.EvalArgs args, bool asReference)
		{
			EvalResult savedOwner = args.gtn.currentOwner;
			Accumulator.EvaluationMode savedState = args.gtn.state;
			double savedRunningValue = args.gtn.runningValue;
			double savedSumOfSquares = args.gtn.sumOfSquares;
			double savedLowerBound = args.gtn.lowerBound;
			int savedCount = args.gtn.count;
			args.gtn.runningValue = (args.gtn.sumOfSquares = (args.gtn.lowerBound = 0.0));
			args.gtn.count = 0;
			args.gtn.state = Accumulator.EvaluationMode.Idle;
			args.gtn.currentOwner = this;
			this.ᜀ(ref args, asReference, 3, false);
			this.ComputeResult(ref args);
			args.gtn.runningValue = savedRunningValue;
			args.gtn.sumOfSquares = savedSumOfSquares;
			args.gtn.lowerBound = savedLowerBound;
			args.gtn.count = savedCount;
			args.gtn.state = savedState;
			args.gtn.currentOwner = savedOwner;
		}

		/// <summary>
		/// Kind 1 converts the first pass's sum into the mean, which the squared-deviation pass
		/// reads. Kind 2 converts the sum of squares into sqrt(SS / (n - 1)), which the
		/// standardizing pass divides by.
		/// </summary>
		protected override void Finish(ref EvalContext.EvalArgs args)
		{
			if (args.gtn.dataKind == 2)
			{
				// Example: values 1, 2, 3 give mean 2 and SS 2, so sd is sqrt(2 / 2) = 1.
				args.gtn.sumOfSquares = Math.Sqrt(args.gtn.sumOfSquares / (double)(args.gtn.count - 1));
			}
			else if (args.gtn.dataKind == 1)
			{
				args.gtn.runningValue /= (double)args.gtn.count;
			}
		}

		private void ComputeResult(ref EvalContext.EvalArgs args)
		{
			// The standard deviation must be a positive normal finite double. Otherwise, or when
			// there are too few points, the result is #DIV/0.
			if (args.gtn.sumOfSquares >= 2.2250738585072014E-308 && args.gtn.sumOfSquares <= 1.7976931348623157E+308)
			{
				if (this.fqo == 323)
				{
					if (args.gtn.count > 2)
					{
						double num = (double)args.gtn.count;
						// Example: for 1, 2, 3 the standardized values are -1, 0 and 1, their
						// cubes sum to 0, and the result is 3 / (2 * 1) * 0 = 0.
						args.gtw = num / ((num - 1.0) * (num - 2.0)) * args.gtn.lowerBound;
						args.ᜬ();
						return;
					}
				}
				else if (args.gtn.count >= 4)
				{
					double num2 = (double)args.gtn.count;
					// Example: for 1, 2, 3, 4 (mean 2.5, sd sqrt(5/3)) the fourth powers sum to
					// 3.69. That gives 20 / 6 * 3.69 - 3 * 9 / 2 = 12.3 - 13.5 = -1.2.
					args.gtw = num2 * (num2 + 1.0) / ((num2 - 1.0) * (num2 - 2.0) * (num2 - 3.0)) * args.gtn.lowerBound - 3.0 * (num2 - 1.0) * (num2 - 1.0) / ((num2 - 2.0) * (num2 - 3.0));
					args.ᜬ();
					return;
				}
			}
			args.ᜀ(ValueError.Div0);
		}
	}

	
	internal sealed partial class LinestFunction : MultiArgumentFunctionBase
	{
		
		/// <summary>
		/// Multi-argument array function: it gathers known-y, optional known-x, optional new-x, and
		/// two flags, then leaves the work to EvaluateArray.
		/// </summary>
		internal LinestFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments, int count) : base(kind, FunctionFlags.AcceptsArrays, arguments, count)
		{
		}

		internal override void PushValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			this.InvokeArguments(ref args, target, false);
		}

		internal override void PushReferenceOrValue(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			this.InvokeArguments(ref args, target, true);
		}

		internal override void Recalculate(ref EvalContext.EvalArgs args)
		{
			if (this.ᜂ(ref args, true))
			{
				short functionId = this.fqo;
				// Codes 49 and 51 take (y, x, const, stats) with no new-x. Other codes take (y, x,
				// newX, const, stats). A const flag missing from the list defaults to true and a
				// missing stats flag to false.
				if (functionId == 49 || functionId == 51)
				{
					this.EvaluateArray(ref args, args.ᜍ(), (this.ᜎ() >= 2) ? args.ᜧ()[args.ᜪ() + 1] : null, null, this.ᜎ() < 3 || args.ᜧ()[args.ᜪ() + 2].ᜄ(ref args, true), this.ᜎ() >= 4 && args.ᜧ()[args.ᜪ() + 3].IsTruthy(ref args), args.guy());
					return;
				}
				this.EvaluateArray(ref args, args.ᜍ(), (this.ᜎ() >= 2) ? args.ᜧ()[args.ᜪ() + 1] : null, (this.ᜎ() >= 3) ? args.ᜧ()[args.ᜪ() + 2] : null, this.ᜎ() < 4 || args.ᜧ()[args.ᜪ() + 3].ᜄ(ref args, true), this.ᜎ() >= 5 && args.ᜧ()[args.ᜪ() + 4].IsTruthy(ref args), args.guy());
			}
		}

		internal override void Register(EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)16384, fqn);
		}

		/// <summary>
		/// Each argument i is evaluated into args.ᜧ() at the position args.ᜪ() had on entry plus i,
		/// as a reference when asReference is set. A gvu call precedes every argument after the
		/// first.
		/// </summary>
		private void InvokeArguments(ref EvalContext.EvalArgs args, ReadOptions target, bool asReference)
		{
			ReadOptions knownY = target;
			ReadOptions knownX = null;
			ReadOptions newX = null;
			bool includeConstant = true;
			bool includeStatistics = false;
			int argumentListPosition = args.ᜪ();
			for (int i = 0; i < this.ᜎ(); i++)
			{
				if (i != 0)
				{
					args.gvu();
				}
				if (asReference)
				{
					this.fqn[i].__n425ca45b935a07a89990d32f(ref args, args.ᜧ()[argumentListPosition + i]);
				}
				else
				{
					this.fqn[i].__n22961783c688a3947d7f4bb9(ref args, args.ᜧ()[argumentListPosition + i]);
				}
			}
			if (this.ᜎ() >= 2)
			{
				knownX = args.ᜧ()[argumentListPosition + 1];
				if (this.ᜎ() >= 3)
				{
					// In log mode the third argument is new-x and the fourth the const flag.
					// Otherwise the third is the const flag and the fourth the stats flag, so a
					// fourth argument means different things in the two modes.
					if (this.IsLogMode())
					{
						newX = args.ᜧ()[argumentListPosition + 2];
						if (this.ᜎ() >= 4)
						{
							// ᜄ is given true, and includeConstant also starts as true, so the
							// constant is kept when no flag is supplied.
							includeConstant = args.ᜧ()[argumentListPosition + 3].ᜄ(ref args, true);
						}
					}
					else
					{
						includeConstant = args.ᜧ()[argumentListPosition + 2].ᜄ(ref args, true);
						if (this.ᜎ() >= 4)
						{
							includeStatistics = args.ᜧ()[argumentListPosition + 3].IsTruthy(ref args);
						}
					}
				}
			}
			this.EvaluateArray(ref args, knownY, knownX, newX, includeConstant, includeStatistics, asReference);
			// Releases ᜎ() - 1 slots, matching the gvu calls made for arguments after the first in
			// the loop above.
			args.ᜆ(this.ᜎ() - 1);
		}
	}
}
