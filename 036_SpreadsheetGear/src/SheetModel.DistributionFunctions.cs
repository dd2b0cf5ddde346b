/*
 * Formula-tree nodes for statistical distribution worksheet functions. Each node reads its
 * argument children, checks their ranges, calls a shared math helper, and reports invalid input or
 * a non-finite result by setting a Num error on the evaluation context. The FunctionNode
 * subclasses share one WriteArray routine. It pushes a stack slot per argument and evaluates each
 * child into it. When any argument expands to an array, EvaluateArray computes the elements
 * through WriteError, which reads the arguments back from consecutive stack positions; otherwise
 * the routine falls back to the scalar WriteNumber. The DistributionNode subclasses supply only
 * ComputeDistribution over three doubles, and most range-checked calculations clamp their result
 * the same way before returning it.
 */
using System;

internal partial class SheetModel
{
	internal sealed partial class AggregateNode : FunctionNode
	{
		/// <summary>
		/// Broadcasts the node over array arguments. The array path runs only when the node itself
		/// is an array node or the caller is already evaluating in an array context; otherwise the
		/// scalar WriteNumber writes straight into result.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			if (this.IsArrayNode() || context.IsArrayContext())
			{
				// Read on entry and restored after the stack is popped, so the caller sees the
				// array mode it had before this call.
				bool savedMode = context.GetArrayMode();
				// Stack height before any argument slot is pushed. It is used both to locate the
				// argument slots for EvaluateArray and to pop exactly what this call pushed.
				int stackBase = context.StackSize();
				bool anyArray = false;
				for (int i = 0; i < this.ChildCount(); i++)
				{
					// One slot per child, pushed in argument order, so each argument sits at a
					// fixed offset from stackBase; WriteError relies on this order when it reads
					// index, index + 1 and index + 2.
					context.PushSlot();
					Reference slot = context.TopSlot();
					ObjectBinding child = children[i];
					// Array-valued children write their whole array into the slot; scalar children
					// write one number.
					if (child.IsArray())
					{
						child.WriteArray(ref context, slot);
					}
					else
					{
						child.WriteNumber(ref context, slot);
					}
					// AcceptsArray is true for every index here, so any argument that
					// ExpandsToArray reports as an array switches the node to element-wise
					// evaluation.
					if (this.AcceptsArray(i) && this.ExpandsToArray(ref context, child, slot))
					{
						anyArray = true;
					}
				}
				// If any child evaluation left the context invalid, the node computes nothing and
				// copies the context's current error into result.
				if (context.IsValid())
				{
					if (anyArray)
					{
						// Element-wise evaluation over the pushed arguments starting at stackBase
						// + 1; the combined array is then read from that same position and copied
						// into result.
						this.EvaluateArray(ref context, stackBase + 1, false);
						result.CopyFrom(ref context, context.Stack()[stackBase + 1], false);
					}
					else
					{
						// No argument expanded, so the scalar path computes from the children
						// directly rather than from the pushed slots.
						this.WriteNumber(ref context, result);
					}
				}
				else
				{
					result.SetError(context.CurrentError());
				}
				// Pops everything pushed since entry on both the valid and the error path, so the
				// stack is balanced before the mode is restored.
				context.Pop(context.StackSize() - stackBase);
				context.SetArrayMode(savedMode);
			}
			else
			{
				// Outside any array context the node is evaluated once as a scalar, with no slots
				// pushed.
				this.WriteNumber(ref context, result);
			}
		}

		/// <summary>
		/// Every argument position may take an array, so none is excluded from broadcasting.
		/// </summary>
		internal override bool AcceptsArray(int index)
		{
			return true;
		}

		/// <summary>
		/// Per-element callback for EvaluateArray: the three arguments are read from stack
		/// positions index, index + 1 and index + 2 as two numbers and a boolean, and the result
		/// goes straight into tracker.
		/// </summary>
		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker tracker)
		{
			tracker.SetNumber(MathHelpers.Evaluate(ref context, ReadNumber(ref context, context.Stack()[index]), ReadNumber(ref context, context.Stack()[index + 1]), ReadBoolean(ref context, context.Stack()[index + 2])));
		}

		/// <summary>
		/// Same calculation as ComputeNumber, but written through the result writer instead of
		/// returned.
		/// </summary>
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.WriteNumber(ref context, MathHelpers.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadBoolean(ref context, this.children[2])));
		}

		/// <summary>
		/// Reads children 0 and 1 as numbers and child 2 as a boolean, and leaves every range check
		/// to MathHelpers.Evaluate, which is passed the context.
		/// </summary>
		internal override double ComputeNumber(ref FormulaReader.EvalContext context)
		{
			return MathHelpers.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadBoolean(ref context, this.children[2]));
		}
	}


	/// <summary>
	/// Distribution node whose ComputeDistribution receives x and two degree values as doubles and
	/// converts the degrees to integers itself.
	/// </summary>
	internal sealed class BetaDistributionFunction : DistributionNode
	{
		/// <summary>
		/// The flags mark the node as numeric and scalar; every constructor here passes the same
		/// pair.
		/// </summary>
		internal BetaDistributionFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		/// <summary>
		/// Returns the computed value, or 0.0 together with the Num error set on the context.
		/// </summary>
		internal override double ComputeDistribution(ref FormulaReader.EvalContext context, double x, double degrees1Value, double degrees2Value)
		{
			// Both degree values go through context.ToInteger before the checks, so the range test
			// applies to the converted integers, not the raw doubles.
			int degrees1 = context.ToInteger(degrees1Value);
			int degrees2 = context.ToInteger(degrees2Value);
			// Both degrees must be at least 1 and x must be non-negative; anything else falls
			// through to the Num error below.
			if (degrees1 > 0 && degrees2 > 0 && x >= 0.0)
			{
				// The beta argument is d2 / (d2 + d1·x) with shapes d2/2 and d1/2. Example: d1 =
				// 2, d2 = 4, x = 1 gives IncompleteBeta(4/6 ≈ 0.667, 2, 1). Because x ≥ 0 and both
				// degrees are positive, the denominator is at least d2 and never zero.
				double value = StatisticsMath.IncompleteBeta((double)degrees2 / ((double)degrees2 + (double)degrees1 * x), (double)degrees2 * 0.5, (double)degrees1 * 0.5);
				// 1.7976931348623157E+308 is double.MaxValue and 2.2250738585072014E-308 is the
				// smallest normal double. Math.Abs of NaN is NaN, which fails both comparisons, so
				// NaN and infinities skip to the error, while zero and subnormal results come back
				// as exactly 0.0.
				double magnitude = Math.Abs(value);
				if (magnitude <= 1.7976931348623157E+308)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0.0;
				}
			}
			// Reached on invalid arguments or a non-finite result; the returned 0.0 accompanies
			// the error set on the context.
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}


	/// <summary>
	/// Distribution node that takes a probability and two degree values, finds an incomplete-beta
	/// inverse, and maps it back to an x value.
	/// </summary>
	internal sealed class BetaInverseFunction : DistributionNode
	{
		internal BetaInverseFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override double ComputeDistribution(ref FormulaReader.EvalContext context, double probability, double degrees1Value, double degrees2Value)
		{
			int degrees1 = context.ToInteger(degrees1Value);
			int degrees2 = context.ToInteger(degrees2Value);
			// The probability must lie in the closed range 0 to 1, and both degrees must be
			// positive after ToInteger.
			if (degrees1 > 0 && degrees2 > 0 && probability >= 0.0 && probability <= 1.0)
			{
				double value;
				// A probability of exactly 1 returns 0.0 without calling InverseIncompleteBeta.
				if (probability != 1.0)
				{
					// Shapes are d2/2 and d1/2, the same order BetaDistributionFunction uses.
					value = StatisticsMath.InverseIncompleteBeta(probability, (double)degrees2 * 0.5, (double)degrees1 * 0.5);
					// Maps the quantile v to (d2 − d2·v) / (d1·v). Example: v = 0.5, d1 = 2, d2 =
					// 4 gives (4 − 2) / 1 = 2. If v is 0, the quotient is positive infinity and
					// the clamp below turns it into the Num error.
					value = ((double)degrees2 - (double)degrees2 * value) / ((double)degrees1 * value);
				}
				else
				{
					value = 0.0;
				}
				// Finite normal values pass, subnormals and zero become 0.0, and infinities or NaN
				// fall through to the Num error.
				double magnitude = Math.Abs(value);
				if (magnitude <= 1.7976931348623157E+308)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0.0;
				}
			}
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}


	/// <summary>
	/// Four-argument node: a number x, two integer degrees read with ReadInteger, and a cumulative
	/// flag that chooses between an incomplete-beta value and FDensity.
	/// </summary>
	internal sealed class BinomialFunction : FunctionNode
	{
		internal BinomialFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		/// <summary>
		/// Scalar path: reads children 0 to 3 and stores the ComputeBinomial result through result
		/// cast to ChangeTracker.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).SetNumber(this.ComputeBinomial(ref context, ReadNumber(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadInteger(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		/// <summary>
		/// Same broadcast routine as AggregateNode.WriteArray, here over four argument slots.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			if (this.IsArrayNode() || context.IsArrayContext())
			{
				bool savedMode = context.GetArrayMode();
				int stackBase = context.StackSize();
				bool anyArray = false;
				for (int i = 0; i < this.ChildCount(); i++)
				{
					context.PushSlot();
					Reference slot = context.TopSlot();
					ObjectBinding child = children[i];
					if (child.IsArray())
					{
						child.WriteArray(ref context, slot);
					}
					else
					{
						child.WriteNumber(ref context, slot);
					}
					if (this.AcceptsArray(i) && this.ExpandsToArray(ref context, child, slot))
					{
						anyArray = true;
					}
				}
				// An error raised while evaluating any of the four children stops here and becomes
				// the result.
				if (context.IsValid())
				{
					if (anyArray)
					{
						this.EvaluateArray(ref context, stackBase + 1, false);
						result.CopyFrom(ref context, context.Stack()[stackBase + 1], false);
					}
					else
					{
						this.WriteNumber(ref context, result);
					}
				}
				else
				{
					result.SetError(context.CurrentError());
				}
				// Pops the four argument slots and anything else pushed since stackBase.
				context.Pop(context.StackSize() - stackBase);
				context.SetArrayMode(savedMode);
			}
			else
			{
				this.WriteNumber(ref context, result);
			}
		}

		internal override bool AcceptsArray(int index)
		{
			return true;
		}

		/// <summary>
		/// Element callback: stack positions index through index + 3 hold x, the two degrees and
		/// the flag, in the order WriteArray pushed them.
		/// </summary>
		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker tracker)
		{
			tracker.SetNumber(this.ComputeBinomial(ref context, ReadNumber(ref context, context.Stack()[index]), ReadInteger(ref context, context.Stack()[index + 1]), ReadInteger(ref context, context.Stack()[index + 2]), ReadBoolean(ref context, context.Stack()[index + 3])));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.WriteNumber(ref context, this.ComputeBinomial(ref context, ReadNumber(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadInteger(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		internal override double ComputeNumber(ref FormulaReader.EvalContext context)
		{
			return this.ComputeBinomial(ref context, ReadNumber(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadInteger(ref context, this.children[2]), ReadBoolean(ref context, this.children[3]));
		}

		/// <summary>
		/// Validation and dispatch shared by every entry point of this class; the degrees arrive
		/// already converted by ReadInteger, unlike the DistributionNode classes that call
		/// context.ToInteger.
		/// </summary>
		internal double ComputeBinomial(ref FormulaReader.EvalContext context, double x, int degrees1, int degrees2, bool cumulative)
		{
			if (degrees1 > 0 && degrees2 > 0 && x >= 0.0)
			{
				// x = 0 returns 0.0 for both the cumulative and the non-cumulative form, before
				// either helper is called.
				if (x == 0.0)
				{
					return 0.0;
				}
				if (cumulative)
				{
					// Beta argument d1·x / (d2 + d1·x) with shapes d1/2 and d2/2; degrees1 * x
					// multiplies an int by a double, so the product is a double. Example: d1 = 2,
					// d2 = 4, x = 1 gives IncompleteBeta(2/6 ≈ 0.333, 1, 2).
					double value = StatisticsMath.IncompleteBeta(degrees1 * x / (degrees2 + degrees1 * x), (double)degrees1 * 0.5, (double)degrees2 * 0.5);
					double magnitude = Math.Abs(value);
					if (magnitude <= 1.7976931348623157E+308)
					{
						if (magnitude >= 2.2250738585072014E-308)
						{
							return value;
						}
						return 0.0;
					}
				}
				else
				{
					// The non-cumulative form is FDensity(x, d1, d2), clamped the same way as the
					// cumulative value.
					double value = StatisticsMath.FDensity(x, (double)degrees1, (double)degrees2);
					double magnitude = Math.Abs(value);
					if (magnitude <= 1.7976931348623157E+308)
					{
						if (magnitude >= 2.2250738585072014E-308)
						{
							return value;
						}
						return 0.0;
					}
				}
			}
			// Reached for non-positive degrees, negative x, or a NaN or infinite result from
			// either branch.
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}


	/// <summary>
	/// Distribution node that maps a probability and two degree values to an x value through
	/// InverseIncompleteBeta.
	/// </summary>
	internal sealed class FInvFunction : DistributionNode
	{
		internal FInvFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override double ComputeDistribution(ref FormulaReader.EvalContext context, double probability, double degrees1Value, double degrees2Value)
		{
			int degrees1 = context.ToInteger(degrees1Value);
			int degrees2 = context.ToInteger(degrees2Value);
			// The probability range here is half-open, 0 ≤ p < 1. A probability of 1 is a Num
			// error, whereas BetaInverseFunction returns 0.0 for it.
			if (degrees1 > 0 && degrees2 > 0 && probability >= 0.0 && probability < 1.0)
			{
				// Shapes are d1/2 and d2/2, the reverse of BetaInverseFunction's order.
				double value = StatisticsMath.InverseIncompleteBeta(probability, (double)degrees1 * 0.5, (double)degrees2 * 0.5);
				// Maps the quantile v to d2·v / (d1 − d1·v). Example: v = 0.5, d1 = 2, d2 = 4
				// gives 2 / 1 = 2. If v were 1, the denominator would be 0 and the clamp would
				// turn the infinite result into the Num error.
				value = ((double)degrees2 * value) / ((double)degrees1 - (double)degrees1 * value);
				double magnitude = Math.Abs(value);
				if (magnitude <= 1.7976931348623157E+308)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0.0;
				}
			}
			// Reached for an out-of-range probability, non-positive degrees, or a result outside
			// the finite range.
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}


	/// <summary>
	/// Four-argument node whose calculation lives entirely in ChiSquareMath.Evaluate; the class
	/// only reads three numbers and a flag and routes them through the scalar and array paths.
	/// </summary>
	internal sealed class ChiSquareFunction : FunctionNode
	{
		internal ChiSquareFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).SetNumber(ChiSquareMath.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		/// <summary>
		/// Same broadcast routine; ChildCount decides how many slots are pushed.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			if (this.IsArrayNode() || context.IsArrayContext())
			{
				bool savedMode = context.GetArrayMode();
				int stackBase = context.StackSize();
				bool anyArray = false;
				for (int i = 0; i < this.ChildCount(); i++)
				{
					context.PushSlot();
					Reference slot = context.TopSlot();
					ObjectBinding child = children[i];
					if (child.IsArray())
					{
						child.WriteArray(ref context, slot);
					}
					else
					{
						child.WriteNumber(ref context, slot);
					}
					if (this.AcceptsArray(i) && this.ExpandsToArray(ref context, child, slot))
					{
						anyArray = true;
					}
				}
				if (context.IsValid())
				{
					if (anyArray)
					{
						this.EvaluateArray(ref context, stackBase + 1, false);
						result.CopyFrom(ref context, context.Stack()[stackBase + 1], false);
					}
					else
					{
						this.WriteNumber(ref context, result);
					}
				}
				else
				{
					result.SetError(context.CurrentError());
				}
				context.Pop(context.StackSize() - stackBase);
				context.SetArrayMode(savedMode);
			}
			else
			{
				this.WriteNumber(ref context, result);
			}
		}

		internal override bool AcceptsArray(int index)
		{
			return true;
		}

		/// <summary>
		/// Element callback reading the three numbers and the flag from positions index through
		/// index + 3.
		/// </summary>
		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker tracker)
		{
			tracker.SetNumber(ChiSquareMath.Evaluate(ref context, ReadNumber(ref context, context.Stack()[index]), ReadNumber(ref context, context.Stack()[index + 1]), ReadNumber(ref context, context.Stack()[index + 2]), ReadBoolean(ref context, context.Stack()[index + 3])));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.WriteNumber(ref context, ChiSquareMath.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		/// <summary>
		/// No range checks here; validation is left to ChiSquareMath.Evaluate, which is passed the
		/// context.
		/// </summary>
		internal override double ComputeNumber(ref FormulaReader.EvalContext context)
		{
			return ChiSquareMath.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3]));
		}
	}


	/// <summary>
	/// Three-argument distribution node that passes its inputs unchanged and in order to
	/// FDistributionMath.Evaluate; it does no integer conversion or range check of its own.
	/// </summary>
	internal sealed class FDistributionFunction : DistributionNode
	{
		internal FDistributionFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override double ComputeDistribution(ref FormulaReader.EvalContext context, double first, double second, double third)
		{
			return FDistributionMath.Evaluate(ref context, first, second, third);
		}
	}
	
	
	/// <summary>
	/// Single-argument node: ComputeSingle receives one number and returns context.Erf of it.
	/// </summary>
	internal sealed class ErrorFunction : SingleValueFunctionNode
	{
		internal ErrorFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}
		
		internal override double ComputeSingle(ref FormulaReader.EvalContext context, double value)
		{
			return context.Erf(value);
		}
	}


	/// <summary>
	/// Five-argument node: four integers (sample successes, sample size, population successes,
	/// population size) and a cumulative flag choosing between HypergeometricMath.Cumulative and
	/// Probability.
	/// </summary>
	internal sealed class HypergeometricFunction : FunctionNode
	{
		internal HypergeometricFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).SetNumber(ComputeHypergeometric(ref context, ReadInteger(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadInteger(ref context, this.children[2]), ReadInteger(ref context, this.children[3]), ReadBoolean(ref context, this.children[4])));
		}

		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			// Same broadcast routine, with five argument slots.
			if (this.IsArrayNode() || context.IsArrayContext())
			{
				bool savedMode = context.GetArrayMode();
				int stackBase = context.StackSize();
				bool anyArray = false;
				for (int i = 0; i < this.ChildCount(); i++)
				{
					context.PushSlot();
					Reference slot = context.TopSlot();
					ObjectBinding child = children[i];
					if (child.IsArray())
					{
						child.WriteArray(ref context, slot);
					}
					else
					{
						child.WriteNumber(ref context, slot);
					}
					if (this.AcceptsArray(i) && this.ExpandsToArray(ref context, child, slot))
					{
						anyArray = true;
					}
				}
				if (context.IsValid())
				{
					if (anyArray)
					{
						this.EvaluateArray(ref context, stackBase + 1, false);
						result.CopyFrom(ref context, context.Stack()[stackBase + 1], false);
					}
					else
					{
						this.WriteNumber(ref context, result);
					}
				}
				else
				{
					result.SetError(context.CurrentError());
				}
				context.Pop(context.StackSize() - stackBase);
				context.SetArrayMode(savedMode);
			}
			else
			{
				this.WriteNumber(ref context, result);
			}
		}

		internal override bool AcceptsArray(int index)
		{
			return true;
		}

		/// <summary>
		/// Element callback: positions index through index + 3 are the four integers in
		/// ComputeHypergeometric's parameter order, and index + 4 is the flag.
		/// </summary>
		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker tracker)
		{
			tracker.SetNumber(ComputeHypergeometric(ref context, ReadInteger(ref context, context.Stack()[index]), ReadInteger(ref context, context.Stack()[index + 1]), ReadInteger(ref context, context.Stack()[index + 2]), ReadInteger(ref context, context.Stack()[index + 3]), ReadBoolean(ref context, context.Stack()[index + 4])));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.WriteNumber(ref context, ComputeHypergeometric(ref context, ReadInteger(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadInteger(ref context, this.children[2]), ReadInteger(ref context, this.children[3]), ReadBoolean(ref context, this.children[4])));
		}

		internal override double ComputeNumber(ref FormulaReader.EvalContext context)
		{
			return ComputeHypergeometric(ref context, ReadInteger(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadInteger(ref context, this.children[2]), ReadInteger(ref context, this.children[3]), ReadBoolean(ref context, this.children[4]));
		}

		/// <summary>
		/// The counts must form a feasible draw before either helper runs: populationSize &gt; 0, 0
		/// ≤ populationSuccesses ≤ populationSize, 0 ≤ sampleSize ≤ populationSize, and
		/// sampleSuccesses between max(0, sampleSize − populationSize + populationSuccesses) and
		/// min(sampleSize, populationSuccesses).
		/// </summary>
		static double ComputeHypergeometric(ref FormulaReader.EvalContext context, int sampleSuccesses, int sampleSize, int populationSuccesses, int populationSize, bool cumulative)
		{
			// Example: sampleSuccesses 1, sampleSize 4, populationSuccesses 8, populationSize 20
			// gives bounds 0 and 4, so it passes. With sampleSize 15 the lower bound becomes 15 −
			// 20 + 8 = 3, and sampleSuccesses 1 is a Num error.
			if (sampleSuccesses >= 0 && sampleSuccesses <= sampleSize && sampleSuccesses <= Math.Min(sampleSize, populationSuccesses) && sampleSuccesses >= Math.Max(0, sampleSize - populationSize + populationSuccesses) && sampleSize >= 0 && sampleSize <= populationSize && populationSuccesses >= 0 && populationSuccesses <= populationSize && populationSize > 0)
			{
				double value = 0.0;
				// The cumulative flag picks the helper; both helpers take the same four integers
				// in the same order.
				if (cumulative)
				{
					value = HypergeometricMath.Cumulative(sampleSuccesses, sampleSize, populationSuccesses, populationSize);
				}
				else
				{
					value = HypergeometricMath.Probability(sampleSuccesses, sampleSize, populationSuccesses, populationSize);
				}
				// Finite normal results pass, subnormals and zero become 0.0, and infinite or NaN
				// results become the Num error.
				double magnitude = Math.Abs(value);
				if (magnitude <= 1.7976931348623157E+308)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0.0;
				}
			}
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}


	/// <summary>
	/// Four-argument node: x, a mean, a deviation and a cumulative flag, all evaluated by
	/// ComputeLognormal.
	/// </summary>
	internal sealed class LognormDistFunction : FunctionNode
	{
		internal LognormDistFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).SetNumber(ComputeLognormal(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			// Same broadcast routine over four argument slots.
			if (this.IsArrayNode() || context.IsArrayContext())
			{
				bool savedMode = context.GetArrayMode();
				int stackBase = context.StackSize();
				bool anyArray = false;
				for (int i = 0; i < this.ChildCount(); i++)
				{
					context.PushSlot();
					Reference slot = context.TopSlot();
					ObjectBinding child = children[i];
					if (child.IsArray())
					{
						child.WriteArray(ref context, slot);
					}
					else
					{
						child.WriteNumber(ref context, slot);
					}
					if (this.AcceptsArray(i) && this.ExpandsToArray(ref context, child, slot))
					{
						anyArray = true;
					}
				}
				if (context.IsValid())
				{
					if (anyArray)
					{
						this.EvaluateArray(ref context, stackBase + 1, false);
						result.CopyFrom(ref context, context.Stack()[stackBase + 1], false);
					}
					else
					{
						this.WriteNumber(ref context, result);
					}
				}
				else
				{
					result.SetError(context.CurrentError());
				}
				context.Pop(context.StackSize() - stackBase);
				context.SetArrayMode(savedMode);
			}
			else
			{
				this.WriteNumber(ref context, result);
			}
		}

		internal override bool AcceptsArray(int index)
		{
			return true;
		}

		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker tracker)
		{
			tracker.SetNumber(ComputeLognormal(ref context, ReadNumber(ref context, context.Stack()[index]), ReadNumber(ref context, context.Stack()[index + 1]), ReadNumber(ref context, context.Stack()[index + 2]), ReadBoolean(ref context, context.Stack()[index + 3])));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.WriteNumber(ref context, ComputeLognormal(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		internal override double ComputeNumber(ref FormulaReader.EvalContext context)
		{
			return ComputeLognormal(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3]));
		}

		/// <summary>
		/// Requires x &gt; 0, so Math.Log(x) is finite, and deviation &gt; 0, so the division is
		/// defined; mean is not range-checked.
		/// </summary>
		internal static double ComputeLognormal(ref FormulaReader.EvalContext context, double x, double mean, double deviation, bool cumulative)
		{
			if (x > 0.0 && deviation > 0.0)
			{
				// The cumulative form standardizes the log. For x = e, mean = 1 and deviation = 2,
				// (ln e − 1) / 2 = 0 is passed to LogMath.NormalCdf. The other form calls
				// LognormalDensity with the raw arguments.
				double value = cumulative ? LogMath.NormalCdf((Math.Log(x) - mean) / deviation) : LognormalDensity(x, mean, deviation);
				double magnitude = Math.Abs(value);
				if (magnitude <= 1.7976931348623157E+308)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0.0;
				}
			}
			// Reached for x ≤ 0, deviation ≤ 0, or a non-finite result.
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}


	/// <summary>
	/// Three-argument distribution node forwarding its inputs in order to GammaMath.Evaluate, with
	/// no checks of its own.
	/// </summary>
	internal sealed class GammaDistributionFunction : DistributionNode
	{
		internal GammaDistributionFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override double ComputeDistribution(ref FormulaReader.EvalContext context, double first, double second, double third)
		{
			return GammaMath.Evaluate(ref context, first, second, third);
		}
	}


	/// <summary>
	/// Four-argument node: integer successes and trials, a probability and a cumulative flag.
	/// </summary>
	internal sealed class BinomialTailFunction : FunctionNode
	{
		internal BinomialTailFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).SetNumber(ComputeBinomialTail(ref context, ReadInteger(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			// Same broadcast routine over four argument slots.
			if (this.IsArrayNode() || context.IsArrayContext())
			{
				bool savedMode = context.GetArrayMode();
				int stackBase = context.StackSize();
				bool anyArray = false;
				for (int i = 0; i < this.ChildCount(); i++)
				{
					context.PushSlot();
					Reference slot = context.TopSlot();
					ObjectBinding child = children[i];
					if (child.IsArray())
					{
						child.WriteArray(ref context, slot);
					}
					else
					{
						child.WriteNumber(ref context, slot);
					}
					if (this.AcceptsArray(i) && this.ExpandsToArray(ref context, child, slot))
					{
						anyArray = true;
					}
				}
				if (context.IsValid())
				{
					if (anyArray)
					{
						this.EvaluateArray(ref context, stackBase + 1, false);
						result.CopyFrom(ref context, context.Stack()[stackBase + 1], false);
					}
					else
					{
						this.WriteNumber(ref context, result);
					}
				}
				else
				{
					result.SetError(context.CurrentError());
				}
				context.Pop(context.StackSize() - stackBase);
				context.SetArrayMode(savedMode);
			}
			else
			{
				this.WriteNumber(ref context, result);
			}
		}

		internal override bool AcceptsArray(int index)
		{
			return true;
		}

		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker tracker)
		{
			tracker.SetNumber(ComputeBinomialTail(ref context, ReadInteger(ref context, context.Stack()[index]), ReadInteger(ref context, context.Stack()[index + 1]), ReadNumber(ref context, context.Stack()[index + 2]), ReadBoolean(ref context, context.Stack()[index + 3])));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.WriteNumber(ref context, ComputeBinomialTail(ref context, ReadInteger(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		internal override double ComputeNumber(ref FormulaReader.EvalContext context)
		{
			return ComputeBinomialTail(ref context, ReadInteger(ref context, this.children[0]), ReadInteger(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3]));
		}

		/// <summary>
		/// Requires successes ≥ 0, trials ≥ 1 and 0 ≤ probability &lt; 1; any other values give the
		/// Num error.
		/// </summary>
		internal static double ComputeBinomialTail(ref FormulaReader.EvalContext context, int successes, int trials, double probability, bool cumulative)
		{
			if (successes >= 0 && trials > 0 && probability >= 0.0 && probability < 1.0)
			{
				// The non-cumulative result is returned from BinomialMath.Evaluate directly,
				// without the magnitude clamp used on the cumulative path.
				if (!cumulative)
				{
					return BinomialMath.Evaluate(ref context, successes, trials, probability);
				}
				// The cumulative form is IncompleteBeta(probability, trials, successes + 1).
				// Example: successes 2, trials 5, probability 0.3 gives IncompleteBeta(0.3, 5, 3).
				double value = StatisticsMath.IncompleteBeta(probability, (double)trials, (double)(successes + 1));
				double magnitude = Math.Abs(value);
				if (magnitude <= 1.7976931348623157E+308)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						return value;
					}
					return 0.0;
				}
			}
			// Reached for out-of-range arguments or a NaN or infinite cumulative result.
			context.SetError(SpreadsheetGear.ValueError.Num);
			return 0.0;
		}
	}


	/// <summary>
	/// Four-argument node (three numbers and a flag) that forwards to TDistributionMath.Evaluate
	/// and does no validation of its own.
	/// </summary>
	internal sealed class NormDistFunction : FunctionNode
	{
		internal NormDistFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).SetNumber(TDistributionMath.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			// Same broadcast routine over four argument slots.
			if (this.IsArrayNode() || context.IsArrayContext())
			{
				bool savedMode = context.GetArrayMode();
				int stackBase = context.StackSize();
				bool anyArray = false;
				for (int i = 0; i < this.ChildCount(); i++)
				{
					context.PushSlot();
					Reference slot = context.TopSlot();
					ObjectBinding child = children[i];
					if (child.IsArray())
					{
						child.WriteArray(ref context, slot);
					}
					else
					{
						child.WriteNumber(ref context, slot);
					}
					if (this.AcceptsArray(i) && this.ExpandsToArray(ref context, child, slot))
					{
						anyArray = true;
					}
				}
				if (context.IsValid())
				{
					if (anyArray)
					{
						this.EvaluateArray(ref context, stackBase + 1, false);
						result.CopyFrom(ref context, context.Stack()[stackBase + 1], false);
					}
					else
					{
						this.WriteNumber(ref context, result);
					}
				}
				else
				{
					result.SetError(context.CurrentError());
				}
				context.Pop(context.StackSize() - stackBase);
				context.SetArrayMode(savedMode);
			}
			else
			{
				this.WriteNumber(ref context, result);
			}
		}

		internal override bool AcceptsArray(int index)
		{
			return true;
		}

		/// <summary>
		/// Element callback reading the three numbers and the flag from stack positions index
		/// through index + 3.
		/// </summary>
		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker tracker)
		{
			tracker.SetNumber(TDistributionMath.Evaluate(ref context, ReadNumber(ref context, context.Stack()[index]), ReadNumber(ref context, context.Stack()[index + 1]), ReadNumber(ref context, context.Stack()[index + 2]), ReadBoolean(ref context, context.Stack()[index + 3])));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.WriteNumber(ref context, TDistributionMath.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3])));
		}

		internal override double ComputeNumber(ref FormulaReader.EvalContext context)
		{
			return TDistributionMath.Evaluate(ref context, ReadNumber(ref context, this.children[0]), ReadNumber(ref context, this.children[1]), ReadNumber(ref context, this.children[2]), ReadBoolean(ref context, this.children[3]));
		}
	}


	/// <summary>
	/// Three-argument distribution node forwarding its inputs in order to WeibullMath.Evaluate.
	/// </summary>
	internal sealed class NormInvFunction : DistributionNode
	{
		internal NormInvFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override double ComputeDistribution(ref FormulaReader.EvalContext context, double first, double second, double third)
		{
			return WeibullMath.Evaluate(ref context, first, second, third);
		}
	}


	internal sealed partial class NormSDistFunction : FunctionNode
	{
		/// <summary>
		/// Two-argument node: a number in child 0 and a cumulative flag in child 1.
		/// </summary>
		internal NormSDistFunction(FormulaReader reader, FormulaContextHolder.FunctionContext functionContext, ObjectBinding[] arguments, ObjectBinding owner) : base(reader, functionContext, NodeFlags.Numeric | NodeFlags.Scalar, arguments, owner)
		{
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			// The flag is read before the number. The result is stored with SetCheckedNumber,
			// which takes the context, instead of the SetNumber used by the other nodes.
			bool cumulative = ReadBoolean(ref context, this.children[1]);
			((ChangeTracker)result).SetCheckedNumber(ref context, cumulative ? StandardNormalCdf(ReadNumber(ref context, this.children[0])) : StandardNormalDensity(ReadNumber(ref context, this.children[0])));
		}
	}
}
