/*
 * Implements spreadsheet formula nodes for reciprocal, inverse and hyperbolic trigonometric
 * functions of a real number, trigonometric functions of a complex number returned as text,
 * bitwise AND, OR, XOR and shifts, conversion of a number to a digit string in a chosen radix, and
 * one integer-parameterised function over an evaluated first argument. Each node reads its
 * arguments from its m_arguments children, or in EmitError from consecutive value-stack slots
 * starting at argIndex, then stores either a number or a text buffer. All nodes share the
 * CalcContext passed by reference, which holds the value stack and the error state written by
 * AppendError. The bitwise and base-conversion code skips its work when HasNoError is false. Text
 * paths that need scratch space push a stack slot, write from it and pop it again, so pushes and
 * pops stay balanced.
 */
#pragma warning disable 1591

using System;

using SpreadsheetGear;

internal partial class BondFunctions
{
	#region Abstract Classes

	#region BinaryFunction

	/// <summary>
	/// Base class for functions of two numbers
	/// </summary>
	internal abstract partial class BinaryFunction : MathFunction
	{
		#region Instance Methods

		/// <summary>
		/// Evaluates argument 0 and then argument 1 to numbers, in that order because C# evaluates
		/// call arguments left to right, passes both to Compute and stores the number in the
		/// worksheet value source.
		/// </summary>
		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			result.SetNumber(ref evaluator, Compute(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetValue(ref evaluator, m_arguments[1])));
		}

		/// <summary>
		/// Computes the same value as EvaluateInto but returns it as a double, passed through the
		/// evaluator's CalculateValueFast before returning.
		/// </summary>
		internal override double Evaluate(ref FormulaCompiler.CalcContext evaluator)
		{
			return evaluator.CalculateValueFast(Compute(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetValue(ref evaluator, m_arguments[1])));
		}

		#endregion
	}

	#endregion

	#region TernaryFunction

	/// <summary>
	/// Base class for functions of three numbers
	/// </summary>
	internal abstract class TernaryFunction : MathFunction
	{
		#region Constructor

		/// <summary>
		/// Forwards every setting unchanged to MathFunction; each subclass chooses its own
		/// FunctionFlags.
		/// </summary>
		internal TernaryFunction
		(
			FormulaCompiler compiler,
			CalcKind.NodeKind functionInfo,
			FunctionFlags valueTypes,
			Argument[] argumentTypes,
			Argument returnType
		)
		   : base(compiler, functionInfo, valueTypes, argumentTypes, returnType)
		{
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Implemented by each three-argument function; it receives the already evaluated numbers
		/// in argument order, and the evaluator is passed through for the implementation to use.
		/// </summary>
		internal abstract double Compute(ref FormulaCompiler.CalcContext evaluator, double v1, double v2, double v3);

		/// <summary>
		/// Evaluates the three children and writes the computed number into result, which is cast
		/// to CellValue2 without a check, so any other IOperand throws InvalidCastException.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			((CellValue2)result).AssignNumber
			(
				ref evaluator,
				Compute(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetValue(ref evaluator, m_arguments[1]), BondFunctions.GetValue(ref evaluator, m_arguments[2]))
			);
		}

		/// <summary>
		/// Performs the same computation, but the inputs come from value-stack slots argIndex,
		/// argIndex + 1 and argIndex + 2 rather than from the child nodes, so the caller must have
		/// pushed them consecutively; for example, argIndex 4 reads slots 4, 5 and 6.
		/// </summary>
		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			result.AssignNumber
			(
				ref evaluator,
				Compute
				(
					ref evaluator,
					BondFunctions.GetValue(ref evaluator, evaluator.GetValueStack()[argIndex]),
					BondFunctions.GetValue(ref evaluator, evaluator.GetValueStack()[argIndex + 1]),
					BondFunctions.GetValue(ref evaluator, evaluator.GetValueStack()[argIndex + 2])
				)
			);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			// The count 3 passed here equals the number of values Compute takes.
			EvaluateArguments(ref evaluator, result, 3);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			// Stores the three-argument result as a number in the worksheet value source, reading
			// the children in index order.
			result.SetNumber(ref evaluator, Compute(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetValue(ref evaluator, m_arguments[1]), BondFunctions.GetValue(ref evaluator, m_arguments[2])));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext evaluator)
		{
			// Returns the three-argument result as a double through CalculateValueFast.
			return evaluator.CalculateValueFast(Compute(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetValue(ref evaluator, m_arguments[1]), BondFunctions.GetValue(ref evaluator, m_arguments[2])));
		}

		#endregion
	}

	#endregion

	#endregion

	#region Unary Classes

	#region Cot

	/// <summary>
	/// Calculates COT
	/// </summary>
	internal sealed class CotFunction : UnaryFunction
	{
		/// <summary>
		/// Registers the node as a standard function with a number result; the remaining
		/// constructor arguments are passed through unchanged.
		/// </summary>
		internal CotFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// Computes the cotangent as the reciprocal of Math.Tan, with v in radians as Math.Tan
		/// expects; for example, v = 0.5 gives Math.Tan(0.5) ≈ 0.5463 and a result of about 1.8305.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// Zero is rejected first because 1 / Math.Tan(0) divides by 0.0, which yields positive
			// infinity in double arithmetic rather than a spreadsheet error.
			if (v != 0.0)
				return 1 / Math.Tan(v);
			evaluator.AppendError(ValueError.Div0);
			// The value 0 goes with the Div0 error just recorded; the error, not the number,
			// reports the failure.
			return 0;
		}
	}

	#endregion

	#region Sec

	/// <summary>
	/// Calculates SEC
	/// </summary>
	internal sealed class SecFunction : UnaryFunction
	{
		internal SecFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// Unlike CotFunction, no zero check is made in this class; the argument goes to
			// evaluator.Sec unchanged.
			return evaluator.Sec(v);
		}
	}

	#endregion

	#region Csc

	/// <summary>
	/// Calculates CSC
	/// </summary>
	internal sealed class CscFunction : UnaryFunction
	{
		internal CscFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// The input is handed straight to evaluator.Csc; this class gives zero no special
			// treatment.
			return evaluator.Csc(v);
		}
	}

	#endregion

	#region Acot

	/// <summary>
	/// Calculates ACOT
	/// </summary>
	internal sealed class AcotFunction : UnaryFunction
	{
		internal AcotFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// Delegates the whole computation to the evaluator's Acot helper.
			return evaluator.Acot(v);
		}
	}

	#endregion

	#region Coth

	/// <summary>
	/// Calculates COTH
	/// </summary>
	internal sealed class CothFunction : UnaryFunction
	{
		internal CothFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// Delegates to evaluator.Coth with no range check in this class.
			return evaluator.Coth(v);
		}
	}

	#endregion

	#region Csch

	/// <summary>
	/// Calculates CSCH
	/// </summary>
	internal sealed class CschFunction : UnaryFunction
	{
		internal CschFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// Delegates to evaluator.Csch with no range check in this class.
			return evaluator.Csch(v);
		}
	}

	#endregion

	#region Sech

	/// <summary>
	/// Calculates SECH
	/// </summary>
	internal sealed class SechFunction : UnaryFunction
	{
		internal SechFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// Delegates to evaluator.Sech with the argument unchanged.
			return evaluator.Sech(v);
		}
	}

	#endregion

	#region Acoth

	/// <summary>
	/// Calculates ACOTH
	/// </summary>
	internal sealed class AcothFunction : UnaryFunction
	{
		internal AcothFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v)
		{
			// Delegates to evaluator.Acoth; any domain handling happens inside that helper, if at
			// all.
			return evaluator.Acoth(v);
		}
	}

	#endregion

	#endregion

	#region Complex Classes

	#region ArrayReferenceFunctionOne

	/// <summary>
	/// Computes the hyperbolic cosine of a complex number loaded from argument 0 and produces it as
	/// text; an argument whose imaginary part has magnitude 1.34217728E+8 or more yields a Num
	/// error instead.
	/// </summary>
	internal class ArrayReferenceFunctionOne : ComplexOperation
	{
		internal ArrayReferenceFunctionOne(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// Loads the complex argument from child 0, prepares result for text and lets ComputeValue
		/// write the formatted number into its Format buffer.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		/// <summary>
		/// Reads the complex argument from value-stack slot argIndex instead of child 0; the rest
		/// matches PrepareChild.
		/// </summary>
		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		/// <summary>
		/// Uses a pushed scratch stack slot as the text buffer, copies its text to the value source
		/// with WriteText and then pops the slot; WriteText must come before PopValue because the
		/// buffer belongs to the slot being popped.
		/// </summary>
		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		/// <summary>
		/// Writes straight into the caller's TagTable, with no scratch slot and without clearing it
		/// first.
		/// </summary>
		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			// Only the imaginary part is bounded: for example, 3 + 2i passes and is converted,
			// while 1 + 2E8i adds a Num error and nothing is written.
			if (Math.Abs(value.GetImaginary()) < 1.34217728E+8)
			{
				// The same value is both source and target, so the hyperbolic cosine replaces the
				// loaded argument before WriteTo formats it.
				value.SetCosh(value);
				value.WriteTo(ref evaluator, ref result);
				return;
			}
			evaluator.AppendError(ValueError.Num);
		}
	}

	#endregion

	#region ArrayReferenceFunctionTwo

	/// <summary>
	/// Computes the complex cotangent of argument 0 as text; unlike the bounded variants, no
	/// magnitude check is made before computing.
	/// </summary>
	internal class ArrayReferenceFunctionTwo : ComplexOperation
	{
		internal ArrayReferenceFunctionTwo(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			// The scratch slot is pushed only after Load has read argument 0, and it is popped
			// once its text has been copied out.
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			// SetCot runs for every loaded value, so whatever SetCot produces is what WriteTo
			// formats; this class adds no error of its own.
			value.SetCot(value);
			value.WriteTo(ref evaluator, ref result);
		}
	}

	#endregion

	#region ArrayReferenceFunctionThree

	/// <summary>
	/// Computes the complex cosecant of argument 0 as text; here the real part, not the imaginary
	/// part, must stay below 1.34217728E+8 in magnitude.
	/// </summary>
	internal class ArrayReferenceFunctionThree : ComplexOperation
	{
		internal ArrayReferenceFunctionThree(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			// For example, -2E8 + 1i fails because Math.Abs(-2E8) is 2E8, while 1 + 5E8i passes
			// because the imaginary part is not checked.
			if (Math.Abs(value.GetReal()) < 1.34217728E+8)
			{
				value.SetCsc(value);
				value.WriteTo(ref evaluator, ref result);
				return;
			}
			evaluator.AppendError(ValueError.Num);
		}
	}

	#endregion

	#region ArrayReferenceFunctionFour

	/// <summary>
	/// Computes the complex hyperbolic cosecant of argument 0 as text, with the same bound on the
	/// imaginary part as the hyperbolic cosine.
	/// </summary>
	internal class ArrayReferenceFunctionFour : ComplexOperation
	{
		internal ArrayReferenceFunctionFour(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			// On a Num error ComputeValue writes nothing, so WriteText copies whatever PrepareText
			// left in the scratch buffer.
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			// The bound is strict: an imaginary part of exactly 1.34217728E+8 already fails and
			// adds a Num error.
			if (Math.Abs(value.GetImaginary()) < 1.34217728E+8)
			{
				value.SetCsch(value);
				value.WriteTo(ref evaluator, ref result);
				return;
			}
			evaluator.AppendError(ValueError.Num);
		}
	}

	#endregion

	#region ArrayReferenceFunctionFive

	/// <summary>
	/// Computes the complex secant of argument 0 as text; like the cosecant, the check is on the
	/// real part.
	/// </summary>
	internal class ArrayReferenceFunctionFive : ComplexOperation
	{
		internal ArrayReferenceFunctionFive(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			// For example, 2 + 3E9i passes because only the real part is tested, while 3E8 + 0i
			// adds a Num error.
			if (Math.Abs(value.GetReal()) < 1.34217728E+8)
			{
				value.SetSec(value);
				value.WriteTo(ref evaluator, ref result);
				return;
			}
			evaluator.AppendError(ValueError.Num);
		}
	}

	#endregion

	#region ArrayReferenceFunctionSix

	/// <summary>
	/// Computes the complex hyperbolic secant of argument 0 as text, rejecting imaginary parts of
	/// magnitude 1.34217728E+8 or more.
	/// </summary>
	internal class ArrayReferenceFunctionSix : ComplexOperation
	{
		internal ArrayReferenceFunctionSix(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			if (Math.Abs(value.GetImaginary()) < 1.34217728E+8)
			{
				value.SetSech(value);
				value.WriteTo(ref evaluator, ref result);
				return;
			}
			evaluator.AppendError(ValueError.Num);
		}
	}

	#endregion

	#region ArrayReferenceFunctionSeven

	/// <summary>
	/// Computes the complex hyperbolic sine of argument 0 as text, with the same imaginary-part
	/// bound as the other hyperbolic variants.
	/// </summary>
	internal class ArrayReferenceFunctionSeven : ComplexOperation
	{
		internal ArrayReferenceFunctionSeven(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			if (Math.Abs(value.GetImaginary()) < 1.34217728E+8)
			{
				// The result overwrites the loaded value before WriteTo appends it to the TagTable
				// passed in.
				value.SetSinh(value);
				value.WriteTo(ref evaluator, ref result);
				return;
			}
			evaluator.AppendError(ValueError.Num);
		}
	}

	#endregion

	#region ArrayReferenceFunctionEight

	/// <summary>
	/// Computes the complex tangent of argument 0 as text; like the cotangent class, it applies no
	/// magnitude check.
	/// </summary>
	internal class ArrayReferenceFunctionEight : ComplexOperation
	{
		internal ArrayReferenceFunctionEight(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, evaluator.GetValueStack()[argIndex]);
			result.PrepareText();
			ComputeValue(ref evaluator, value, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ComputeValue(ref evaluator, value, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			Complex value = default(Complex);
			value.Load(ref evaluator, m_arguments[0]);
			ComputeValue(ref evaluator, value, ref result);
		}

		void ComputeValue(ref FormulaCompiler.CalcContext evaluator, Complex value, ref TagTable result)
		{
			value.SetTan(value);
			value.WriteTo(ref evaluator, ref result);
		}
	}

	#endregion

	#endregion

	#region Binary Classes

	#region BitAnd

	/// <summary>
	/// Calculates BIT AND
	/// </summary>
	internal sealed class BitAndFunction : BinaryFunction
	{
		internal BitAndFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// Both inputs must be whole numbers in [0, 2^48), where 281474976710656 is 2^48; comparing
		/// each ulong cast back with its double makes fractions such as 2.5, and negative values,
		/// fail and add a Num error. Example: 12 AND 10 gives 8, since 1100 &amp; 1010 = 1000.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v1, double v2)
		{
			// When an argument has already produced an error, nothing is computed and 0 is
			// returned without adding another error.
			if (evaluator.HasNoError())
			{
				ulong n1 = (ulong)v1, n2 = (ulong)v2;
				// The largest input accepted is 281474976710655; 281474976710656 itself fails the
				// strict comparison.
				if (v1 < 281474976710656 && v2 < 281474976710656 && n1 == v1 && n2 == v2)
					return n1 & n2;
				evaluator.AppendError(ValueError.Num);
			}
			return 0;
		}
	}

	#endregion
	
	#region BitOr

	/// <summary>
	/// Calculates BIT OR
	/// </summary>
	internal sealed class BitOrFunction : BinaryFunction
	{
		internal BitOrFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// Validates inputs exactly as BitAndFunction does. Example: 12 OR 10 gives 14, since 1100
		/// | 1010 = 1110.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v1, double v2)
		{
			if (evaluator.HasNoError())
			{
				ulong n1 = (ulong)v1, n2 = (ulong)v2;
				if (v1 < 281474976710656 && v2 < 281474976710656 && n1 == v1 && n2 == v2)
					return n1 | n2;
				evaluator.AppendError(ValueError.Num);
			}
			return 0;
		}
	}

	#endregion
	
	#region BitXor

	/// <summary>
	/// Calculates BIT XOR
	/// </summary>
	internal sealed class BitXorFunction : BinaryFunction
	{
		internal BitXorFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// Validates inputs exactly as BitAndFunction does. Example: 12 XOR 10 gives 6, since 1100
		/// ^ 1010 = 0110.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v1, double v2)
		{
			if (evaluator.HasNoError())
			{
				ulong n1 = (ulong)v1, n2 = (ulong)v2;
				if (v1 < 281474976710656 && v2 < 281474976710656 && n1 == v1 && n2 == v2)
					return n1 ^ n2;
				evaluator.AppendError(ValueError.Num);
			}
			return 0;
		}
	}

	#endregion

	#region BitLshift

	/// <summary>
	/// Calculates BITLSHIFT
	/// </summary>
	internal sealed class BitLShiftFunction : BinaryFunction
	{
		internal BitLShiftFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// A positive count shifts left, a negative count shifts right, and 0 returns the number
		/// unchanged; for example, 4 with count 2 gives 16, and 4 with count -1 gives 2.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v1, double v2)
		{
			if (evaluator.HasNoError())
			{
				long n1 = (long)v1;
				int n2 = (int)v2;
				// The number must be a whole value in [0, 2^48) and the count a whole value of
				// magnitude at most 53; n2 == v2 rejects fractional counts such as 1.5, whose int
				// cast truncates to 1.
				if (v1 >= 0 && Math.Abs(v2) <= 53 && v1 < 281474976710656 && n1 == v1 && n2 == v2)
				{
					if (n2 > 0)
					{
						// Counts from 49 to 53 return 0 without an error, before the MaxValue
						// lookup is reached.
						if (n2 > 48)
							return 0;
						// The MaxValue entry for this count is ANDed with n1; any bit left set
						// adds a Num error and yields 0 instead of the shifted value.
						if ((n1 & MaxValue[n2]) > 0)
						{
							evaluator.AppendError(ValueError.Num);
							return 0;
						}
						return (n1 << n2);
					}
					if (n2 < 0)
						return (n1 >> -n2);
					return n1;
				}
				evaluator.AppendError(ValueError.Num);
			}
			return 0;
		}
	}

	#endregion
	
	#region BitRshift

	/// <summary>
	/// Calculates BITRSHIFT
	/// </summary>
	internal sealed class BitRShiftFunction : BinaryFunction
	{
		internal BitRShiftFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// Mirrors BitLShiftFunction with the directions swapped: a positive count shifts right,
		/// and a negative count shifts left under the same MaxValue check. Example: 13 with count 2
		/// gives 3, since 1101 &gt;&gt; 2 = 11, and 3 with count -2 gives 12.
		/// </summary>
		internal override double Compute(ref FormulaCompiler.CalcContext evaluator, double v1, double v2)
		{
			if (evaluator.HasNoError())
			{
				long n1 = (long)v1;
				int n2 = (int)v2;
				if (v1 >= 0 && Math.Abs(v2) <= 53 && v1 < 281474976710656 && n1 == v1 && n2 == v2)
				{
					if (n2 < 0)
					{
						// Left shifts by more than 48, that is counts -49 to -53, give 0 with no
						// error.
						if (n2 < -48)
							return 0;
						// MaxValue is indexed by the magnitude -n2, so a count of -3 uses entry 3;
						// a set bit in the AND adds a Num error.
						if ((n1 & MaxValue[-n2]) > 0)
						{
							evaluator.AppendError(ValueError.Num);
							return 0;
						}
						return (n1 << -n2);
					}
					if (n2 > 0)
						return (n1 >> n2);
					return n1;
				}
				evaluator.AppendError(ValueError.Num);
			}
			return 0;
		}
	}

	#endregion

	#region BaseFunction

	/// <summary>
	/// Calculates BASE
	/// </summary>
	internal sealed class BaseConversion : ComplexOperation
	{
		/// <summary>
		/// Registers BASE as a standard function with a text result.
		/// </summary>
		internal BaseConversion(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.TextResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		/// <summary>
		/// Reads the number from child 0, the radix from child 1 and, only when a third child
		/// exists, the minimum length from child 2; with two children the minimum length is 0, so
		/// no padding occurs.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			result.PrepareText();
			ConvertToBase(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetInteger(ref evaluator, m_arguments[1]),
				GetChildCount() > 2 ? BondFunctions.GetInteger(ref evaluator, m_arguments[2]) : 0, ref result.Format);
		}

		/// <summary>
		/// Outside implicit wrapping and array contexts this is just PrepareChild. Inside them,
		/// each argument is first pushed onto the value stack, so that an array-valued argument can
		/// be detected and the function applied through EvaluateRange.
		/// </summary>
		internal override void PushOperand(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			if (IsImplicitlyWrapped() || evaluator.IsArrayContext())
			{
				// The error-propagation flag and the stack height are saved here and restored at
				// the end, so that after a normal return argument evaluation leaves neither
				// changed for the caller.
				bool errorPropagation = evaluator.GetErrorPropagation();
				int valueStackIndex = evaluator.GetStackIndex();
				bool hasArrayArgument = false;
				for (int i = 0; i < GetChildCount(); i++)
				{
					evaluator.PushValue();
					IOperand arg = evaluator.TopValue();
					Argument argument = m_arguments[i];
					// Number-returning arguments are pushed through their own PushOperand; other
					// arguments are prepared into the new slot with PrepareChild.
					if (argument.ReturnsNumber())
						argument.PushOperand(ref evaluator, arg);
					else
						argument.PrepareChild(ref evaluator, arg);

					// Because TakesSingleValue returns true for every index, any argument whose
					// evaluated result is an array sets hasArrayArgument.
					if (TakesSingleValue(i) && IsArrayResult(ref evaluator, argument, arg))
						hasArrayArgument = true;
				}

				if (evaluator.HasNoError())
				{
					if (hasArrayArgument)
					{
						// EvaluateRange starts at the first slot above the saved index, which
						// holds argument 0, and result is afterwards assigned from that same slot.
						EvaluateRange(ref evaluator, valueStackIndex + 1, false);
						result.Assign(ref evaluator, evaluator.GetValueStack()[valueStackIndex + 1], false);
					}
					else
					{
						// With only single values present, PrepareChild computes the result by
						// evaluating the children again from m_arguments, not from the values just
						// pushed.
						PrepareChild(ref evaluator, result);
					}
				}
				else
				{
					// An error from any argument becomes the result, and the conversion is not
					// run.
					result.SetError(evaluator.GetError());
				}
				// Pops everything pushed since valueStackIndex was read, restoring the stack
				// height saved at entry.
				evaluator.PopValues(evaluator.GetStackIndex() - valueStackIndex);
				evaluator.SetErrorPropagation(errorPropagation);
				return;
			}

			PrepareChild(ref evaluator, result);
		}

		/// <summary>
		/// Every argument position expects a single value, so an array in any of them triggers the
		/// element-wise path in PushOperand.
		/// </summary>
		internal override bool TakesSingleValue(int index)
		{
			return true;
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext evaluator, int argIndex, CellValue2 result)
		{
			// Reads the number, radix and optional minimum length from stack slots argIndex,
			// argIndex + 1 and argIndex + 2; the third slot is read only when the node has more
			// than two children.
			result.PrepareText();
			ConvertToBase(ref evaluator, BondFunctions.GetValue(ref evaluator, evaluator.GetValueStack()[argIndex]), BondFunctions.GetInteger(ref evaluator, evaluator.GetValueStack()[argIndex + 1]),
				GetChildCount() > 2 ? BondFunctions.GetInteger(ref evaluator, evaluator.GetValueStack()[argIndex + 2]) : 0, ref result.Format);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext evaluator, ref Worksheet.IValueSource result)
		{
			// Formats into a scratch slot's text buffer, copies the text to the value source with
			// WriteText and then pops the slot.
			evaluator.PushValue();
			IOperand top = evaluator.TopValue();
			top.PrepareText();
			ConvertToBase(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetInteger(ref evaluator, m_arguments[1]),
				GetChildCount() > 2 ? BondFunctions.GetInteger(ref evaluator, m_arguments[2]) : 0, ref top.Format);
			evaluator.WriteText(ref result, ref top.Format);
			evaluator.PopValue();
		}

		internal override void ApplyToRef(ref FormulaCompiler.CalcContext evaluator, ref TagTable result)
		{
			// The caller's TagTable is cleared first, because ConvertToBase inserts at position 0
			// and would otherwise put its digits in front of existing text.
			result.Clear();
			ConvertToBase(ref evaluator, BondFunctions.GetValue(ref evaluator, m_arguments[0]), BondFunctions.GetInteger(ref evaluator, m_arguments[1]),
				GetChildCount() > 2 ? BondFunctions.GetInteger(ref evaluator, m_arguments[2]) : 0, ref result);
		}

		/// <summary>
		/// Builds the digit string by repeated division, inserting each remainder at the front so
		/// the most significant digit ends up first. Example: 255 in radix 16 gives remainders 15
		/// and 15, so 'F' and then 'F' produce FF, which minLength 4 pads to 00FF.
		/// </summary>
		internal static void ConvertToBase(ref FormulaCompiler.CalcContext evaluator, double number, int radix, int minLength, ref TagTable result)
		{
			if (evaluator.HasNoError())
			{
				// The long cast truncates toward zero, so 10.9 is converted as 10, and any value
				// that truncates to a negative number fails the range check.
				long remaining = (long)number;
				// Accepted inputs are a truncated number from 0 up to but excluding
				// 9007199254740992, a radix from 2 to 36 (digits 0-9 then A-Z) and a minLength
				// from 0 to 255; anything else adds a Num error and writes no digits.
				if (remaining >= 0 && remaining < 9007199254740992 && radix >= 2 && radix <= 36 && minLength >= 0 && minLength <= 255)
				{
					// For a number of 0 the loop does not run, so only the minLength padding can
					// add characters; 0 with minLength 3 becomes 000.
					while (remaining > 0)
					{
						long digit = remaining % radix;
						remaining /= radix;
						// Remainders 10 to 35 map to 'A' through 'Z'; for example, 35 gives 'A' +
						// 25, which is 'Z'.
						if (digit > 9)
							result.Insert(0, (char)('A' + digit - 10));
						else
							result.Insert(0, (char)('0' + digit));
					}
					// Pads with leading '0' characters up to minLength but never truncates, so 255
					// in radix 2 with minLength 4 stays 11111111.
					if (result.GetLength() < minLength)
						result.Insert(0, '0', minLength - result.GetLength());
				}
				else
				{
					evaluator.AppendError(ValueError.Num);
				}
			}
		}
	}

	#endregion

	#region ArrayFormulaFunction

	internal sealed partial class ArrayFormulaFunction : ComplexOperation
	{
		internal ArrayFormulaFunction(FormulaCompiler compiler, CalcKind.NodeKind functionInfo, Argument[] argumentTypes, Argument returnType) :
			base(compiler, functionInfo, FunctionFlags.NumberResult | FunctionFlags.Standard, argumentTypes, returnType)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext evaluator, IOperand result)
		{
			// Runs first because ComputeResult receives result only after it holds the evaluated
			// first argument; the integer from child 1 is read next, and the returned number then
			// overwrites that same operand, which is cast to CellValue2 without a check.
			EvaluateArgument(ref evaluator, m_arguments[0], result);
			((CellValue2)result).AssignNumber(ref evaluator, ComputeResult(ref evaluator, result, BondFunctions.GetInteger(ref evaluator, m_arguments[1])));
		}
	}

	#endregion

	#endregion
}

#pragma warning restore 1591
