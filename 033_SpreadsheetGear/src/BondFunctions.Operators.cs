internal partial class BondFunctions
{
	internal sealed partial class ConcatenateNode : BinaryExpression
	{
		/// <summary>
		/// Evaluates each operand into its own temp text buffer, then appends the right text to the
		/// left and stores the joined text in result. If the two lengths add up to more than 32767,
		/// the result is #VALUE! instead; for example, 20000 + 15000 = 35000 fails while 20000 +
		/// 12767 succeeds. PopTemps releases both pushed temps on either path.
		/// </summary>
		internal override void EmitCode(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			context.PushTemp();
			IOperand left = context.Top();
			firstOperand.EvaluateInto(ref context, ref left.Format);
			context.PushTemp();
			IOperand right = context.Top();
			this.secondOperand.EvaluateInto(ref context, ref right.Format);
			// The combined length is tested before Append, so the left buffer never grows past the
			// cap.
			if (left.Format.GetLength() + right.Format.GetLength() <= 32767)
			{
				left.Format.Append(ref right.Format);
				context.StoreText(ref result, ref left.Format);
			}
			else
			{
				context.SetError(SpreadsheetGear.ValueError.Value);
				context.StoreCurrentError(ref result);
			}
			context.PopTemps();
		}

		/// <summary>
		/// Builds the joined text in a temp buffer through EvaluateInto, then converts it with
		/// TextToNumber. An overflow leaves that buffer empty and the #VALUE! error set on the
		/// context.
		/// </summary>
		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			context.PushTemp();
			IOperand operand = context.Top();
			this.EvaluateInto(ref context, ref operand.Format);
			context.PopTemp();
			return context.TextToNumber(ref operand.Format);
		}

		/// <summary>
		/// Writes the numeric form of the joined text straight into the context's result cell.
		/// </summary>
		internal override void PushResult(ref FormulaCompiler.CalcContext context)
		{
			context.ResultCell.SetNumber(this.EvaluateNumber(ref context));
		}

		/// <summary>
		/// Unlike EmitCode, the first operand is written directly into the caller's buffer, so only
		/// one temp is pushed and popped. Chained concatenations therefore build up in a single
		/// buffer.
		/// </summary>
		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			firstOperand.EvaluateInto(ref context, ref text);
			context.PushTemp();
			IOperand right = context.Top();
			this.secondOperand.EvaluateInto(ref context, ref right.Format);
			if (text.GetLength() + right.Format.GetLength() <= 32767)
			{
				text.Append(ref right.Format);
			}
			else
			{
				// On overflow the partial text is cleared, so callers see empty text together with
				// the #VALUE! error.
				text.SetLength(0);
				context.SetError(SpreadsheetGear.ValueError.Value);
			}
			context.PopTemp();
		}

		/// <summary>
		/// RewriteOperands returns false when neither operand changed, and the existing node is
		/// reused. Otherwise a new node is built from the rewritten operands and interned.
		/// </summary>
		internal override Argument Simplify(RecordContext records)
		{
			Argument left = firstOperand;
			Argument right = this.secondOperand;
			if (!records.RewriteOperands(ref left, ref right))
			{
				return this;
			}
			return records.Intern(new ConcatenateNode(left, right));
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			this.VisitOperands(compiler, FunctionFlags.Bit8 | FunctionFlags.Bit14, firstOperand, this.secondOperand);
		}

		protected override string OperatorSymbol(ref FormulaCompiler.CalcContext context)
		{
			return "&";
		}
	}

	/// <summary>
	/// Pairs a fixed double with an inner node. The node kind, and the flags other than Bit14, come
	/// from that inner node.
	/// </summary>
	internal class NumberLiteral : UnaryNode
	{
		private double value;

		/// <summary>
		/// Equality looks only at the inner nodes, not at the stored numbers. The cast assumes
		/// other is a NumberLiteral.
		/// </summary>
		internal override bool Equals(Argument other)
		{
			return inner2 == ((NumberLiteral)other).inner2;
		}

		public override int GetHashCode()
		{
			// Mixes the inner node's base hash with the constant 23, so equal inner nodes give
			// equal hashes, matching Equals.
			return HashOps.Combine(inner2.GetBaseHashCode(), 23);
		}

		/// <summary>
		/// The flag mask keeps Bit0 through Bit13 and Bit15 of the inner node. Bit14 is always
		/// cleared.
		/// </summary>
		internal NumberLiteral(Argument inner, double number) : base(inner.GetNodeKind(), inner.GetFlags() & (FunctionFlags.Bit0 | FunctionFlags.Bit1 | FunctionFlags.Bit2 | FunctionFlags.Bit3 | FunctionFlags.Bit4 | FunctionFlags.Bit5 | FunctionFlags.Bit6 | FunctionFlags.Bit7 | FunctionFlags.Bit8 | FunctionFlags.Bit9 | FunctionFlags.Bit10 | FunctionFlags.Bit11 | FunctionFlags.Bit12 | FunctionFlags.Bit13 | FunctionFlags.Bit15), inner)
		{
			this.value = number;
		}

		/// <summary>
		/// Both operand paths load the constant into the target cell. The inner node is not
		/// evaluated.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).SetValue(this.value);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).SetValue(this.value);
		}

		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			result.SetNumber(ref context, this.value);
		}

		internal override void Recalculate(ref FormulaCompiler.CalcContext context)
		{
			context.PushNumber(this.value);
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return this.value;
		}

		internal override void EvaluateVoid(ref FormulaCompiler.CalcContext context)
		{
			context.ResultCell.SetNumber(this.value);
		}

		/// <summary>
		/// Discards the current top, then pushes a fresh temp holding the constant, so the stack
		/// depth stays the same.
		/// </summary>
		internal override void StoreTo(ref FormulaCompiler.CalcContext context)
		{
			context.Discard();
			context.PushTemp();
			((CellValue2)context.Top()).SetValue(this.value);
		}

		/// <summary>
		/// Reuses this node when cloning leaves the inner node as the same instance. Otherwise it
		/// interns a new literal with the same number.
		/// </summary>
		internal override Argument CloneWith(RecordContext records)
		{
			Argument rewritten = inner2.CloneWith(records);
			if (rewritten == inner2)
			{
				return this;
			}
			return records.Intern(new NumberLiteral(rewritten, this.value));
		}

		/// <summary>
		/// Visits the inner node first, so its flags are up to date before they are copied with the
		/// same mask as the constructor (Bit14 dropped).
		/// </summary>
		internal override void Visit(FormulaCompiler compiler)
		{
			inner2.Visit(compiler);
			this.UpdateFlags(compiler, inner2.GetFlags() & (FunctionFlags.Bit0 | FunctionFlags.Bit1 | FunctionFlags.Bit2 | FunctionFlags.Bit3 | FunctionFlags.Bit4 | FunctionFlags.Bit5 | FunctionFlags.Bit6 | FunctionFlags.Bit7 | FunctionFlags.Bit8 | FunctionFlags.Bit9 | FunctionFlags.Bit10 | FunctionFlags.Bit11 | FunctionFlags.Bit12 | FunctionFlags.Bit13 | FunctionFlags.Bit15));
		}

		internal override void Begin(ref FormulaCompiler.CalcContext context)
		{
			context.Record(this);
		}

		/// <summary>
		/// Nothing is cached here, so there is no state to clear.
		/// </summary>
		internal override void Reset()
		{
		}

		/// <summary>
		/// A literal whose number is 0.0 but which acts as an empty value in most paths. Operands
		/// are reset, EvaluateToValue stores empty, and Recalculate pushes empty. Only
		/// EvaluateNumber yields the 0.0.
		/// </summary>
		internal class MissingArgument : NumberLiteral
		{
			internal MissingArgument(Argument inner) : base(inner, 0.0)
			{
			}

			internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand target)
			{
				target.Reset();
			}

			internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand target)
			{
				target.Reset();
			}

			internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
			{
				result.SetEmpty(context.Host);
			}

			internal override void Recalculate(ref FormulaCompiler.CalcContext context)
			{
				context.PushEmpty();
			}

			internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
			{
				return 0.0;
			}

			/// <summary>
			/// Leaves the result cell untouched, where the base class would write the number.
			/// </summary>
			internal override void EvaluateVoid(ref FormulaCompiler.CalcContext context)
			{
			}
		}
	}

	/// <summary>
	/// Despite the class name, the node kind is Divide and the symbol is "/". Every path divides
	/// the first operand by the second. Both operands are always evaluated, numerator first, and
	/// only then is the denominator tested. For example, 6 and 3 give 2, while 6 and 0 give
	/// #DIV/0!.
	/// </summary>
	internal class NotEqualNode : BinaryExpression
	{
		internal NotEqualNode(Argument left, Argument right) : base(CalcKind.NodeKind.Divide, FunctionFlags.Bit7 | FunctionFlags.Bit14, left, right)
		{
		}

		internal override void StoreQuotient(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			double numerator = firstOperand.EvaluateNumber(ref context);
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				((CellValue2)target).AssignNumber(ref context, numerator / denominator);
				return;
			}
			((CellValue2)target).AssignError(ref context, SpreadsheetGear.ValueError.Div0);
		}

		/// <summary>
		/// Works on operands that were already evaluated, converting each with ToNumber instead of
		/// evaluating child nodes.
		/// </summary>
		internal override void ComputeQuotient(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right, CellValue2 target)
		{
			double numerator = left.ToNumber(ref context);
			double denominator = right.ToNumber(ref context);
			if (denominator != 0.0)
			{
				target.AssignNumber(ref context, numerator / denominator);
				return;
			}
			target.AssignError(ref context, SpreadsheetGear.ValueError.Div0);
		}

		internal override void EmitQuotient(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			double numerator = firstOperand.EvaluateNumber(ref context);
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				result.SetResult(ref context, numerator / denominator);
				return;
			}
			context.StoreError(ref result, SpreadsheetGear.ValueError.Div0);
		}

		/// <summary>
		/// A nonzero quotient passes through CheckNumber before it is returned. A zero denominator
		/// sets #DIV/0! on the context and returns 0.0 as a placeholder.
		/// </summary>
		internal override double EvaluateQuotient(ref FormulaCompiler.CalcContext context)
		{
			double numerator = firstOperand.EvaluateNumber(ref context);
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				return context.CheckNumber(numerator / denominator);
			}
			context.SetError(SpreadsheetGear.ValueError.Div0);
			return 0.0;
		}

		internal override void PushQuotient(ref FormulaCompiler.CalcContext context)
		{
			double numerator = firstOperand.EvaluateNumber(ref context);
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				context.ResultCell.SetNumber(numerator / denominator);
				return;
			}
			context.SetError(SpreadsheetGear.ValueError.Div0);
		}

		internal override Argument Simplify(RecordContext records)
		{
			Argument left = firstOperand;
			Argument right = this.secondOperand;
			if (!records.RewriteOperands(ref left, ref right))
			{
				return this;
			}
			// Rebuilds a node of this exact type with the rewritten operands, then interns it.
			return records.Intern(new NotEqualNode(left, right));
		}

		protected override string OperatorSymbol(ref FormulaCompiler.CalcContext context)
		{
			return "/";
		}
	}

	/// <summary>
	/// Division whose numerator is the constant in dividend and whose denominator is the second
	/// operand. The first operand is kept as a child but is never evaluated by these overrides. For
	/// example, a dividend of 1 over an operand of 4 gives 0.25, and over 0 gives #DIV/0!.
	/// </summary>
	internal class GreaterNode : NotEqualNode
	{
		private readonly double dividend;

		internal GreaterNode(Argument left, Argument right, double constant) : base(left, right)
		{
			this.dividend = constant;
		}

		internal override void StoreQuotient(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				((CellValue2)target).AssignNumber(ref context, this.dividend / denominator);
				return;
			}
			((CellValue2)target).AssignError(ref context, SpreadsheetGear.ValueError.Div0);
		}

		/// <summary>
		/// Same zero test as the base class, applied to an operand that was already evaluated, with
		/// the constant as numerator.
		/// </summary>
		internal override void ComputeConstantQuotient(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			double denominator = operand.ToNumber(ref context);
			if (denominator != 0.0)
			{
				target.AssignNumber(ref context, this.dividend / denominator);
				return;
			}
			target.AssignError(ref context, SpreadsheetGear.ValueError.Div0);
		}

		/// <summary>
		/// Passes the second operand, the only evaluated child, to EvaluateSingle.
		/// </summary>
		internal override void StoreConstantQuotientAlt(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			this.EvaluateSingle(ref context, target, this.secondOperand);
		}

		internal override void EmitQuotient(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				result.SetResult(ref context, this.dividend / denominator);
				return;
			}
			context.StoreError(ref result, SpreadsheetGear.ValueError.Div0);
		}

		internal override double EvaluateQuotient(ref FormulaCompiler.CalcContext context)
		{
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				return context.CheckNumber(this.dividend / denominator);
			}
			context.SetError(SpreadsheetGear.ValueError.Div0);
			return 0.0;
		}

		internal override void PushQuotient(ref FormulaCompiler.CalcContext context)
		{
			double denominator = this.secondOperand.EvaluateNumber(ref context);
			if (denominator != 0.0)
			{
				context.ResultCell.SetNumber(this.dividend / denominator);
				return;
			}
			context.SetError(SpreadsheetGear.ValueError.Div0);
		}

		internal override Argument Simplify(RecordContext records)
		{
			Argument left = firstOperand;
			Argument right = this.secondOperand;
			if (!records.RewriteOperands(ref left, ref right))
			{
				return this;
			}
			// The constant is carried into the rebuilt node. Without it the rebuilt node would
			// lose its dividend.
			return records.Intern(new GreaterNode(left, right, this.dividend));
		}
	}

	/// <summary>
	/// Division of the first operand by the constant in divisor. The second operand is not
	/// evaluated, and no denominator test is made here. For example, 10 with a divisor of 4 gives
	/// 2.5.
	/// </summary>
	internal class LessNode : NotEqualNode
	{
		private readonly double divisor;

		internal LessNode(Argument left, Argument right, double constant) : base(left, right)
		{
			this.divisor = constant;
		}

		internal override void StoreQuotient(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).AssignNumber(ref context, firstOperand.EvaluateNumber(ref context) / this.divisor);
		}

		internal override void ComputeQuotientByConstant(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 target)
		{
			target.AssignNumber(ref context, operand.ToNumber(ref context) / this.divisor);
		}

		internal override void StoreQuotientByConstantAlt(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			// Passes the first operand, the only evaluated child, to EvaluateSingle.
			this.EvaluateSingle(ref context, target, firstOperand);
		}

		internal override void EmitQuotient(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			result.SetResult(ref context, firstOperand.EvaluateNumber(ref context) / this.divisor);
		}

		/// <summary>
		/// Only this path sends the quotient through CheckNumber. The other paths store the raw
		/// division.
		/// </summary>
		internal override double EvaluateQuotient(ref FormulaCompiler.CalcContext context)
		{
			return context.CheckNumber(firstOperand.EvaluateNumber(ref context) / this.divisor);
		}

		internal override void PushQuotient(ref FormulaCompiler.CalcContext context)
		{
			context.ResultCell.SetNumber(firstOperand.EvaluateNumber(ref context) / this.divisor);
		}

		internal override Argument Simplify(RecordContext records)
		{
			Argument left = firstOperand;
			Argument right = this.secondOperand;
			if (!records.RewriteOperands(ref left, ref right))
			{
				return this;
			}
			return records.Intern(new LessNode(left, right, this.divisor));
		}
	}

	/// <summary>
	/// A constant error value. Every evaluation path either writes the error into the target or
	/// result, or sets it on the context.
	/// </summary>
	internal class ErrorLiteral : Argument
	{
		private readonly SpreadsheetGear.ValueError error;

		/// <summary>
		/// Equality is reference identity, while GetHashCode still mixes in the kind and the error
		/// code.
		/// </summary>
		internal override bool Equals(Argument other)
		{
			return this == other;
		}

		public override int GetHashCode()
		{
			return HashOps.Combine(this.GetBaseHashCode(), (int)this.GetNodeKind(), (int)this.error);
		}

		/// <summary>
		/// A leaf node: no children, node kind Error, flags Bit6 and Bit10.
		/// </summary>
		internal ErrorLiteral(SpreadsheetGear.ValueError value) : base(CalcKind.NodeKind.Error, FunctionFlags.Bit6 | FunctionFlags.Bit10, 0)
		{
			this.error = value;
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).AssignError(ref context, this.error);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).AssignError(ref context, this.error);
		}

		internal override void EmitError(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			result.SetError(context.Host, this.error);
		}

		/// <summary>
		/// Sets the error on the context and returns 0.0 as a placeholder number.
		/// </summary>
		internal override double EvaluateError(ref FormulaCompiler.CalcContext context)
		{
			context.SetError(this.error);
			return 0.0;
		}

		internal override void PushError(ref FormulaCompiler.CalcContext context)
		{
			context.SetError(this.error);
		}

		/// <summary>
		/// Clears the text buffer, so callers that read text after the error see it empty.
		/// </summary>
		internal override void EvaluateErrorInto(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			context.SetError(this.error);
			text.SetLength(0);
		}

		/// <summary>
		/// Keeps the same instance unless the record context replaces errors. In that case the
		/// factory builds a new error node with the same code, which is then interned.
		/// </summary>
		internal override Argument CloneWith(RecordContext records)
		{
			if (!records.ReplacesErrors())
			{
				return this;
			}
			return records.Intern(records.Factory().CreateError(this.error));
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			this.UpdateFlags(compiler, FunctionFlags.Bit6 | FunctionFlags.Bit10);
		}

		/// <summary>
		/// Renders the error's display name from the context's name table, with the owner's leading
		/// and trailing spacing around it.
		/// </summary>
		internal override void ApplyError(ref FormulaCompiler.CalcContext context, Argument owner, ref TagTable text)
		{
			Argument.WriteLeadingSpace(owner, ref text);
			text.AppendText(context.Names().ErrorName(this.error));
			Argument.WriteTrailingSpace(owner, ref text);
		}

		/// <summary>
		/// Writes the node kind first, then the 32-bit error code from Worksheet.ErrorCode.
		/// </summary>
		internal override void WriteErrorTag(ref FormulaCompiler.CalcContext context)
		{
			context.Encoder.Write(this.GetNodeKind());
			context.Encoder.WriteInt32((int)Worksheet.ErrorCode(this.error));
		}
	}

	/// <summary>
	/// A node with no kind and empty flags. It exists only as the four shared instances declared at
	/// the bottom, one for each combination of negated and flagged. The constructor is private, so
	/// these are the only instances.
	/// </summary>
	internal sealed class AvailabilityNode : Argument
	{
		private bool negated;

		private bool flagged;

		private AvailabilityNode(bool isNegated, bool isFlagged) : base(CalcKind.NodeKind.None, FunctionFlags.Empty, 0)
		{
			negated = isNegated;
			this.flagged = isFlagged;
		}

		internal override bool Equals(Argument other)
		{
			return this == other;
		}

		/// <summary>
		/// Does nothing unless the current frame resolves. When it does, the top operand is written
		/// into the evaluator's current value slot, then the temp is popped and one more entry is
		/// discarded. A flagged instance then steps the offset state forward or resets it,
		/// depending on IsForward. A negated instance finally negates whatever is now on top.
		/// </summary>
		internal override void ApplyFlags(ref FormulaCompiler.CalcContext context)
		{
			if (context.Frames()[context.FrameIndex()].TryResolve(ref context))
			{
				context.Top().WriteTo(ref context, ref context.Evaluator.Values()[context.Evaluator.ValueIndex()]);
				context.PopTemp();
				context.Discard();
				if (this.flagged)
				{
					if (context.IsForward)
					{
						OffsetExpression.StepForward(ref context);
					}
					else
					{
						OffsetExpression.ResetState(ref context);
					}
				}
				if (negated)
				{
					context.NegateTop();
				}
			}
		}

		/// <summary>
		/// Returns the flagged instance with the same negation as this one, so the result is always
		/// flagged.
		/// </summary>
		internal Argument SelectVariant()
		{
			if (!negated)
			{
				return PlainFlagged;
			}
			return NegatedFlagged;
		}

		/// <summary>
		/// Used as an operand, the node yields #N/A.
		/// </summary>
		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).AssignError(ref context, SpreadsheetGear.ValueError.NA);
		}

		/// <summary>
		/// Shared instances are never copied, so cloning returns the same object.
		/// </summary>
		internal override Argument CloneWith(RecordContext records)
		{
			return this;
		}

		internal override void Visit(FormulaCompiler compiler)
		{
		}

		internal static readonly AvailabilityNode NegatedPlain = new AvailabilityNode(true, false);

		internal static readonly AvailabilityNode PlainPlain = new AvailabilityNode(false, false);

		internal static readonly AvailabilityNode NegatedFlagged = new AvailabilityNode(true, true);

		internal static readonly AvailabilityNode PlainFlagged = new AvailabilityNode(false, true);
	}

	/// <summary>
	/// Wraps one inner node and caches its last evaluated value. The cached value is reused while
	/// the tracker stamp, the row's column and row kinds, the evaluation path and the array context
	/// still match. A number is kept in cachedValue with cachedExpression null; any other value is
	/// kept as a copy in cachedExpression.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	internal sealed class PrefixNode : Argument
	{
		/// <summary>
		/// columnCode and rowCode hold the row's CacheKind values, as bytes, from the time of
		/// caching.
		/// </summary>
		private byte columnCode;

		private byte rowCode;

		/// <summary>
		/// lastFlag records whether the cached value came from PushOperand (true) or PrepareChild
		/// (false).
		/// </summary>
		private bool lastFlag;

		private bool lastContext;

		/// <summary>
		/// Set to -1 by Visit when Bit4 is on. A negative sign makes CheckCache always miss.
		/// </summary>
		private sbyte sign;

		/// <summary>
		/// Holds the tracker stamp taken when the cache was filled. A value of 0 means nothing
		/// valid is cached.
		/// </summary>
		private int cacheStamp;

		/// <summary>
		/// The token that CheckCache returns on a hit. IsCacheValid compares the token against it
		/// again after the cached fields have been read.
		/// </summary>
		private int lastResult;

		private double cachedValue;

		private Argument innerNode;

		private IOperand cachedExpression;

		internal override bool Equals(Argument other)
		{
			PrefixNode node = (PrefixNode)other;
			// Two wrappers are equal if they are the same object, or if they share an inner node
			// that lacks Bit0.
			return node == this || (this.innerNode == node.innerNode && (this.innerNode.GetFlags() & FunctionFlags.Bit0) == 0);
		}

		public override int GetHashCode()
		{
			// Without Bit0 the hash comes from the inner node, matching Equals. With Bit0 set it
			// comes from this node itself.
			if ((this.GetFlags() & FunctionFlags.Bit0) == 0)
			{
				return HashOps.Combine(this.innerNode.GetBaseHashCode(), 23);
			}
			return this.GetBaseHashCode();
		}

		/// <summary>
		/// Copies the inner node's kind and its flags minus Bit14, and declares one child.
		/// </summary>
		internal PrefixNode(Argument inner) : base(inner.GetNodeKind(), inner.GetFlags() & (FunctionFlags.Bit0 | FunctionFlags.Bit1 | FunctionFlags.Bit2 | FunctionFlags.Bit3 | FunctionFlags.Bit4 | FunctionFlags.Bit5 | FunctionFlags.Bit6 | FunctionFlags.Bit7 | FunctionFlags.Bit8 | FunctionFlags.Bit9 | FunctionFlags.Bit10 | FunctionFlags.Bit11 | FunctionFlags.Bit12 | FunctionFlags.Bit13 | FunctionFlags.Bit15), 1)
		{
			this.innerNode = inner;
			// Starts lastResult at 1, so the OR test in CheckCache is not pushed negative by this
			// term, and a hit returns a nonzero token.
			this.lastResult = 1;
		}

		/// <summary>
		/// The index is ignored, because the single child is always the inner node.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		internal override Argument GetOperand(int index)
		{
			return this.innerNode;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal override void SetOperand(int index, Argument operand)
		{
			this.innerNode = operand;
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			this.EvaluateCached(ref context, target, false);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			this.EvaluateCached(ref context, target, true);
		}

		/// <summary>
		/// On a hit, the cached number or copy is returned; if validation then fails, evaluation
		/// falls through to the uncached call at the end. On a miss where CanCache is true, the
		/// inner node is evaluated through the same path and the result may be cached. Otherwise
		/// the inner node is evaluated with no caching.
		/// </summary>
		private void EvaluateCached(ref FormulaCompiler.CalcContext context, IOperand target, bool pushed)
		{
			int stamp = this.CheckCache(ref context, pushed);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					((CellValue2)target).SetValue(this.cachedValue);
					if (this.IsCacheValid(stamp))
					{
						return;
					}
				}
				else if (this.IsCacheValid(stamp))
				{
					target.CopyFrom(ref context, cached, true);
					return;
				}
			}
			else if (context.CanCache())
			{
				RowInfo row = context.CurrentRow();
				try
				{
					stamp = this.lastResult;
					if (!pushed)
					{
						this.innerNode.PrepareChild(ref context, target);
					}
					else
					{
						this.innerNode.PushOperand(ref context, target);
					}
					// The cache is filled only if evaluating the inner node left the context on
					// the same row.
					if (row == context.CurrentRow())
					{
						// The old cache is dropped before anything new is stored. An early return
						// below leaves nothing cached.
						this.cacheStamp = 0;
						this.cachedExpression = null;
						if (context.HasPendingError())
						{
							// A pending error is folded into the target, so that the cached value
							// includes it.
							target.ApplyError(context.PendingError());
						}
						if (target.IsNumber())
						{
							this.cachedValue = target.GetNumber();
						}
						else
						{
							// A blank result from a reference is not cached when the evaluator is
							// suspended, when the current node is not an OffsetExpression, or when
							// that offset is absolute.
							if (this.innerNode.IsReference() && target.IsBlank())
							{
								if (context.Evaluator.IsSuspended())
								{
									return;
								}
								OffsetExpression offset = context.Evaluator.CurrentNode() as OffsetExpression;
								if (offset == null)
								{
									return;
								}
								if (offset.IsAbsolute())
								{
									return;
								}
							}
							// Non-numeric results are copied into a separate operand, because the
							// target is reused by the caller.
							this.cachedExpression = new IOperand();
							this.cachedExpression.CopyFrom(ref context, target, false);
						}
						this.lastFlag = pushed;
						this.lastContext = context.IsArrayContext();
						this.CachedColumn(row.ColumnKind());
						this.CachedRow(row.RowKind());
						// Takes the new stamp last, after every other cache field is set.
						this.cacheStamp = context.Tracker.NextStamp();
					}
				}
				finally
				{
					this.lastResult = stamp;
				}
				return;
			}
			if (!pushed)
			{
				this.innerNode.PrepareChild(ref context, target);
				return;
			}
			this.innerNode.PushOperand(ref context, target);
		}

		/// <summary>
		/// A cached number maps to its sign: 1 if positive, -1 if negative, otherwise 0. For
		/// example, -3.5 gives -1, and NaN gives 0 because both comparisons are false. A cached
		/// non-number is used only if it is comparable; otherwise the base class computes the
		/// result.
		/// </summary>
		internal override int EvaluateToInt(ref FormulaCompiler.CalcContext context)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						if (!(number > 0.0))
						{
							if (!(number < 0.0))
							{
								return 0;
							}
							return -1;
						}
						else
						{
							return 1;
						}
					}
				}
				else if (this.IsCacheValid(stamp) && cached.IsComparable())
				{
					return cached.ToInt(ref context);
				}
			}
			return base.EvaluateToInt(ref context);
		}

		internal override int CompareToNumber(ref FormulaCompiler.CalcContext context, ref double other)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						return BetaHelper.Compare(ref number, ref other);
					}
				}
				else if (this.IsCacheValid(stamp) && cached.IsComparable())
				{
					return cached.CompareTo(ref context, ref other);
				}
			}
			return base.CompareToNumber(ref context, ref other);
		}

		internal override int CompareToNode(ref FormulaCompiler.CalcContext context, Argument other)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						// Asks the other node to compare itself with this value, then negates the
						// answer so the order reads as this versus other.
						return -other.CompareToNumber(ref context, ref number);
					}
				}
				else if (this.IsCacheValid(stamp) && cached.IsComparable())
				{
					return cached.CompareTo(ref context, other);
				}
			}
			return base.CompareToNode(ref context, other);
		}

		internal override int CompareToExpression(ref FormulaCompiler.CalcContext context, IOperand other)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						// The comparison is reversed as in CompareToNode. The non-number branch
						// tests whether other is comparable before comparing.
						return -other.CompareTo(ref context, ref number);
					}
				}
				else if (this.IsCacheValid(stamp) && other.IsComparable())
				{
					return cached.CompareTo(ref context, other);
				}
			}
			return base.CompareToExpression(ref context, other);
		}

		internal override int GetOrder(ref FormulaCompiler.CalcContext context)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						if (!(number > 0.0))
						{
							if (!(number < 0.0))
							{
								return 0;
							}
							return -1;
						}
						else
						{
							return 1;
						}
					}
				}
				else if (this.IsCacheValid(stamp) && cached.IsComparable())
				{
					return cached.GetOrder(ref context);
				}
			}
			return base.GetOrder(ref context);
		}

		internal override void EmitCached(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						result.SetNumber(ref context, number);
						return;
					}
				}
				else if (this.IsCacheValid(stamp))
				{
					cached.WriteTo(ref context, ref result);
					return;
				}
			}
			base.EmitCached(ref context, ref result);
		}

		internal override void PushCached(ref FormulaCompiler.CalcContext context)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						context.PushNumber(number);
						return;
					}
				}
				else if (this.IsCacheValid(stamp))
				{
					cached.PushTo(ref context);
					return;
				}
			}
			base.PushCached(ref context);
		}

		internal override bool IsTruthy(ref FormulaCompiler.CalcContext context)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				// The truth value is computed before validation and returned only if the token is
				// still valid. A cached number counts as true when it is nonzero.
				bool truth = (cached == null) ? (this.cachedValue != 0.0) : cached.ToBool(ref context);
				if (this.IsCacheValid(stamp))
				{
					return truth;
				}
			}
			return base.IsTruthy(ref context);
		}

		internal override double EvaluateCachedValue(ref FormulaCompiler.CalcContext context)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				double number = (cached == null) ? this.cachedValue : cached.ToNumber(ref context);
				if (this.IsCacheValid(stamp))
				{
					return number;
				}
			}
			return base.EvaluateCachedValue(ref context);
		}

		internal override void PushCachedValue(ref FormulaCompiler.CalcContext context)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						context.ResultCell.SetNumber(number);
						return;
					}
				}
				else if (this.IsCacheValid(stamp))
				{
					cached.StoreInResult(ref context);
					return;
				}
			}
			base.PushCachedValue(ref context);
		}

		internal override void EvaluateCachedInto(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			int stamp = this.CheckCache(ref context, false);
			if (stamp != 0)
			{
				IOperand cached = this.cachedExpression;
				if (cached == null)
				{
					double number = this.cachedValue;
					if (this.IsCacheValid(stamp))
					{
						// The buffer is cleared, then the number is appended with 15 and the
						// context's number format.
						text.SetLength(0);
						text.AppendNumber(number, 15, context.NumberFormat());
						return;
					}
				}
				else if (this.IsCacheValid(stamp))
				{
					cached.FormatInto(ref context, ref text);
					return;
				}
			}
			base.EvaluateCachedInto(ref context, ref text);
		}

		/// <summary>
		/// If the cloned inner node's flags among Bit4, Bit5 and Bit14 are not exactly Bit5 plus
		/// Bit14, the clone is returned unwrapped and the cache is dropped. The same inner node is
		/// reused as this wrapper unless this node is a reference.
		/// </summary>
		internal override Argument CloneWith(RecordContext records)
		{
			Argument rewritten = this.innerNode.CloneWith(records);
			if ((rewritten.GetFlags() & (FunctionFlags.Bit4 | FunctionFlags.Bit5 | FunctionFlags.Bit14)) != (FunctionFlags.Bit5 | FunctionFlags.Bit14))
			{
				return rewritten;
			}
			if (rewritten == this.innerNode && !this.IsReference())
			{
				return this;
			}
			return records.Intern(new PrefixNode(rewritten));
		}

		/// <summary>
		/// Evaluation goes straight to the inner node, bypassing the cache, and always passes false
		/// as the flag.
		/// </summary>
		internal override Argument.ResultKinds Evaluate(ref FormulaCompiler.CalcContext context, int depth, EvalOptions options, bool flag = false)
		{
			return this.innerNode.Evaluate(ref context, depth, options, false);
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			// The node is removed from the dependent cells before the inner node is visited,
			// because the visit may change Bit2. It is added back afterward if Bit2 is still set.
			if ((this.GetFlags() & FunctionFlags.Bit2) != 0)
			{
				compiler.RemoveDependentCell(this);
			}
			this.innerNode.Visit(compiler);
			this.UpdateFlags(compiler, this.innerNode.GetFlags() & (FunctionFlags.Bit0 | FunctionFlags.Bit1 | FunctionFlags.Bit2 | FunctionFlags.Bit3 | FunctionFlags.Bit4 | FunctionFlags.Bit5 | FunctionFlags.Bit6 | FunctionFlags.Bit7 | FunctionFlags.Bit8 | FunctionFlags.Bit9 | FunctionFlags.Bit10 | FunctionFlags.Bit11 | FunctionFlags.Bit12 | FunctionFlags.Bit13 | FunctionFlags.Bit15));
			// sign is recomputed on every visit, so clearing Bit4 turns caching back on.
			this.sign = 0;
			if ((this.GetFlags() & FunctionFlags.Bit4) != 0)
			{
				this.sign = -1;
			}
			if ((this.GetFlags() & FunctionFlags.Bit2) != 0)
			{
				compiler.AddDependentCell(this);
			}
		}

		internal override void Render(ref FormulaCompiler.CalcContext context)
		{
			this.innerNode.Render(ref context);
		}

		/// <summary>
		/// Clears this cache and also resets the inner node. ResetCache below clears only this
		/// node's stamp.
		/// </summary>
		internal override void Reset()
		{
			this.cacheStamp = 0;
			this.innerNode.Reset();
		}

		internal void ResetCache()
		{
			this.cacheStamp = 0;
		}

		internal override void ApplyTo(ref FormulaCompiler.CalcContext context, Argument owner, ref TagTable text)
		{
			this.innerNode.ApplyTo(ref context, owner, ref text);
		}

		internal override void WriteTag(ref FormulaCompiler.CalcContext context)
		{
			this.innerNode.WriteTag(ref context);
		}

		internal override void Accept(ref FormulaCompiler.CalcContext context, SpreadNode spread)
		{
			this.innerNode.Accept(ref context, spread);
		}

		private bool IsCacheValid(int stamp)
		{
			return stamp == this.lastResult;
		}

		/// <summary>
		/// The combined integer is negative when any one term is negative. The terms are the stored
		/// stamp minus the current stamp, the current row kinds minus the cached ones, sign, and
		/// lastResult. For example, a stamp of 5 against a current stamp of 7 gives -2 and misses.
		/// Matching stamps give 0 for that term. The path flag and the array context must also
		/// match. A hit returns lastResult; a miss returns 0.
		/// </summary>
		private int CheckCache(ref FormulaCompiler.CalcContext context, bool pushed)
		{
			int result = this.lastResult;
			int currentSign = this.sign;
			RowInfo row = context.CurrentRow();
			if ((this.cacheStamp - context.Tracker.CurrentStamp() | (int)row.ColumnKind() - (int)this.CachedColumn() | (int)row.RowKind() - (int)this.CachedRow() | currentSign | result) >= 0 && this.lastFlag == pushed && this.lastContext == context.IsArrayContext())
			{
				return result;
			}
			return 0;
		}

		/// <summary>
		/// CacheKind values are stored as bytes, so they must fit in 0–255.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		private CacheKind CachedColumn()
		{
			return (CacheKind)this.columnCode;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		private void CachedColumn(CacheKind kind)
		{
			this.columnCode = (byte)kind;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		private CacheKind CachedRow()
		{
			return (CacheKind)this.rowCode;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		private void CachedRow(CacheKind kind)
		{
			this.rowCode = (byte)kind;
		}
	}

	[global::System.Reflection.DefaultMember("Item")]
	internal abstract partial class ArgumentFunctionBase : FunctionBase2
	{
		/// <summary>
		/// The same array passed to the constructor, not a copy. SetOperand writes into it
		/// directly.
		/// </summary>
		protected readonly Argument[] arguments;

		protected readonly short functionId;

		/// <summary>
		/// Flags are combined from the operands unless the id is 255 and Bit10 is set, in which
		/// case the combined flags are Empty. The id is stored as a short.
		/// </summary>
		internal ArgumentFunctionBase(CalcKind.NodeKind kind, FunctionFlags flags, Argument[] operands, int id) : base(kind, flags, (id != 255 || (flags & FunctionFlags.Bit10) == 0) ? CombineFlags(operands) : FunctionFlags.Empty, operands.Length)
		{
			this.arguments = operands;
			this.functionId = (short)id;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal override Argument GetOperand(int index)
		{
			return this.arguments[index];
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal override void SetOperand(int index, Argument operand)
		{
			this.arguments[index] = operand;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal override int FunctionId()
		{
			return this.functionId;
		}

		/// <summary>
		/// Starts from the result kinds allowed by this node's flags and ANDs in each argument's
		/// kinds, so the result narrows to what every argument allows. With no arguments, the
		/// node's own kinds are returned.
		/// </summary>
		internal override Argument.ResultKinds ScanReferences(ref FormulaCompiler.CalcContext context, int depth, EvalOptions options, bool flag = false)
		{
			Argument.ResultKinds kinds = Argument.GetResultKinds(this.GetFlags());
			for (int i = 0; i < this.GetChildCount(); i++)
			{
				kinds &= this.arguments[i].Evaluate(ref context, depth, options, false);
			}
			return kinds;
		}

		/// <summary>
		/// Same as ScanReferences, except the argument at specialIndex is evaluated with
		/// specialOptions. An index outside the range leaves every argument on options.
		/// </summary>
		internal Argument.ResultKinds ScanArgumentReferences(ref FormulaCompiler.CalcContext context, int depth, EvalOptions options, int specialIndex, EvalOptions specialOptions)
		{
			Argument.ResultKinds kinds = Argument.GetResultKinds(this.GetFlags());
			for (int i = 0; i < this.GetChildCount(); i++)
			{
				kinds &= this.arguments[i].Evaluate(ref context, depth, (i == specialIndex) ? specialOptions : options, false);
			}
			return kinds;
		}
	}
}
