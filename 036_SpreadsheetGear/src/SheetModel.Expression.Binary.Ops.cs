internal partial class SheetModel
{
	//***************************************************************************************************
	internal sealed partial class BinaryNode : ᡔ
	{
		/// <summary>
		/// The left operand fzf writes straight into result. The right operand gets its own
		/// Reference from context.ᜎ, which is called only after context.hfa. context.hew runs only
		/// after result.ᜀ has read both, so right is used entirely between hfa and hew. Keep that
		/// order if steps are added.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			fzf.WriteNumber(ref context, result);
			context.hfa();
			Reference right = context.ᜎ();
			fzg.WriteNumber(ref context, right);
			result.ᜀ(ref context, result, right);
			context.hew();
		}

		/// <summary>
		/// Follows the same order as WriteNumber, but both operands are evaluated through
		/// WriteArray. The right operand lands in the Reference handed out between context.hfa and
		/// context.hew, and result.ᜀ merges it into result.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			fzf.WriteArray(ref context, result);
			context.hfa();
			Reference right = context.ᜎ();
			fzg.WriteArray(ref context, right);
			result.ᜀ(ref context, result, right);
			context.hew();
		}

		/// <summary>
		/// hev and hew both run before ᜎ, so top is taken only after both calls. The other operand
		/// is read from context.ᜨ() at index ᜫ() + 1; for example, if ᜫ() returns 3, element 4 is
		/// combined into top.
		/// </summary>
		internal override void ជ(ref FormulaReader.EvalContext context)
		{
			context.hev();
			context.hew();
			Reference top = context.ᜎ();
			top.ᜀ(ref context, top, context.ᜨ()[context.ᜫ() + 1]);
		}

		/// <summary>
		/// Both children are copied into locals that rewriter.ᜀ may replace by ref. On false the
		/// existing node is returned unchanged. Otherwise a new BinaryNode with the same fxz() and
		/// the new children is passed through rewriter.ᜁ, and that result is returned.
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fzf;
			ObjectBinding second = fzg;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new BinaryNode(fxz(), first, second));
		}

		/// <summary>
		/// The incoming flags and nested are ignored: base is called with ContextFlags.ᜂ and false,
		/// and its result is discarded. context.ᜆ then runs, and ValueFlags.ᜀ is returned in every
		/// case.
		/// </summary>
		internal override ObjectBinding.ValueFlags GetValueFlags(ref FormulaReader.EvalContext context, int index, ContextFlags flags, bool nested = false)
		{
			base.GetValueFlags(ref context, index, ContextFlags.ᜂ, false);
			context.ᜆ();
			return ObjectBinding.ValueFlags.ᜀ;
		}

		internal override void Resolve(FormulaReader reader)
		{
			this.ᜀ(reader, (NodeFlags)18440, fzf, fzg);
		}

		protected override string __n47e44253504dae17985ba744(ref FormulaReader.EvalContext context)
		{
			return " ";
		}
	}

	//***************************************************************************************************
	internal struct LessThanZero : ᡖ
	{
		/// <summary>
		/// Each struct below turns an int comparison result into the boolean that
		/// ComparisonNode.Compare returns. The operator is chosen by the type argument T0, not by a
		/// runtime value. Here -1 gives true, and 0 or 1 give false.
		/// </summary>
		public bool __n3c0a566a46d696aec32ea1ff(int value)
		{
			return value < 0;
		}
	}

	internal struct LessOrEqualZero : ᡖ
	{
		/// <summary>
		/// Gives true for -1 and 0, and false for 1.
		/// </summary>
		public bool __n3c0a566a46d696aec32ea1ff(int value)
		{
			return value <= 0;
		}
	}

	internal struct EqualsZero : ᡖ
	{
		/// <summary>
		/// Gives true only for 0; -1 and 1 give false.
		/// </summary>
		public bool __n3c0a566a46d696aec32ea1ff(int value)
		{
			return value == 0;
		}
	}

	internal struct GreaterOrEqualZero : ᡖ
	{
		/// <summary>
		/// Gives true for 0 and 1, and false for -1.
		/// </summary>
		public bool __n3c0a566a46d696aec32ea1ff(int value)
		{
			return value >= 0;
		}
	}

	internal struct GreaterThanZero : ᡖ
	{
		/// <summary>
		/// Gives true only for a positive value such as 1; 0 and -1 give false.
		/// </summary>
		public bool __n3c0a566a46d696aec32ea1ff(int value)
		{
			return value > 0;
		}
	}

	internal struct NotEqualsZero : ᡖ
	{
		/// <summary>
		/// Gives true for -1 and 1, and false only for 0.
		/// </summary>
		public bool __n3c0a566a46d696aec32ea1ff(int value)
		{
			return value != 0;
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Implements the comparison operators.
	/// </summary>
	/// <typeparam name="T0">
	/// The type determining the comparison operator to use; it tests the result of a comparison.
	/// </typeparam>
	internal class ComparisonNode<T0> : ឌ where T0 : ᡖ
	{
		/// <summary>
		/// Static, so every ComparisonNode of the same T0 shares it. The structs above hold no
		/// fields, so their default value already answers correctly.
		/// </summary>
		protected static T0 Comparer;

		/// <summary>
		/// op is read back through fxz(), both by ឝ when the operator text is produced and by
		/// Rewrite when the node is rebuilt.
		/// </summary>
		internal ComparisonNode(FormulaContextHolder.FunctionContext op, ObjectBinding first, ObjectBinding second)
			: base(op, NodeFlags.ᜊ | NodeFlags.ᜏ, first, second)
		{
		}

		/// <summary>
		/// Goes through IsTrue, so the subclasses below that seal IsTrue change what is handed to
		/// result.ᜃ as well.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			result.ᜃ(IsTrue(ref context));
		}

		/// <summary>
		/// Used when both operands are already References: left.ᜀ yields the comparison int, and
		/// Compare maps it to the boolean handed to target.ᜃ.
		/// </summary>
		internal override void រ(ref FormulaReader.EvalContext context, Reference left, Reference right, ChangeTracker target)
		{
			target.ᜃ(Compare(left.ᜀ(ref context, right)));
		}

		/// <summary>
		/// Goes through IsTrue for the same reason as WriteNumber: the result matches whichever
		/// comparison form the concrete node uses.
		/// </summary>
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			context.ᜀ(ref writer, IsTrue(ref context));
		}

		/// <summary>
		/// General form: the left child fyd compares itself with the right child ᜁ through ឣ, and
		/// the int it returns goes to Compare. The subclasses below replace this with forms that
		/// compare one child with a number or use its sign.
		/// </summary>
		internal override bool IsTrue(ref FormulaReader.EvalContext context)
		{
			return Compare(fyd.ឣ(ref context, this.ᜁ));
		}

		/// <summary>
		/// Gives 1d when IsTrue holds and 0d otherwise; no other value is possible.
		/// </summary>
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context)
		{
			if (!IsTrue(ref context))
				return 0d;
			return 1d;
		}

		/// <summary>
		/// context.hay.ᜀ(1d) is called only when the comparison holds. When it is false no call is
		/// made at all, whereas MultiplyNode.WriteToStack calls hay.ᜀ on every path.
		/// </summary>
		internal override void WriteToStack(ref FormulaReader.EvalContext context)
		{
			if (IsTrue(ref context))
			{
				context.hay.ᜀ(1d);
			}
		}

		/// <summary>
		/// Same rebuild pattern as BinaryNode.Rewrite. Each subclass overrides this so that the
		/// rebuilt node keeps its own type and any extra field.
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new ComparisonNode<T0>(fxz(), first, second));
		}

		internal override void Resolve(FormulaReader reader)
		{
			this.ᜀ(reader, (NodeFlags)16896, fyd, this.ᜁ);
		}

		/// <summary>
		/// Picks the symbol from the op stored at construction. Five op values are listed, and any
		/// other value falls to the default "&lt;&gt;".
		/// </summary>
		protected override string ឝ(ref FormulaReader.EvalContext context)
		{
			switch (fxz())
			{
				case FormulaContextHolder.FunctionContext.ᜉ: return "<";
				case FormulaContextHolder.FunctionContext.ᜊ: return "<=";
				case FormulaContextHolder.FunctionContext.ᜋ: return "=";
				case FormulaContextHolder.FunctionContext.ᜌ: return ">=";
				case FormulaContextHolder.FunctionContext.ᜍ: return ">";
				default: return "<>";
			}
		}

		/// <summary>
		/// For example, with T0 = GreaterOrEqualZero, Compare(0) and Compare(1) are true and
		/// Compare(-1) is false.
		/// </summary>
		protected static bool Compare(int value)
		{
			return Comparer.__n3c0a566a46d696aec32ea1ff(value);
		}
	}

	//***************************************************************************************************
	internal class OffsetComparisonNode<T0> : ComparisonNode<T0> where T0 : ᡖ
	{
		/// <summary>
		/// Not readonly because IsTrue passes it by ref to CompareAbsolute, and C# does not allow a
		/// readonly field to be passed by ref outside a constructor.
		/// </summary>
		private double offset;

		internal OffsetComparisonNode(FormulaContextHolder.FunctionContext op, ObjectBinding first, ObjectBinding second, double offset)
			: base(op, first, second)
		{
			this.offset = offset;
		}

		/// <summary>
		/// Only the right child ᜁ is evaluated, against offset; the left child fyd is not read
		/// here. The sign is negated before Compare, so a CompareAbsolute result of 1 reaches T0 as
		/// -1. With LessThanZero that makes the node true.
		/// </summary>
		internal sealed override bool IsTrue(ref FormulaReader.EvalContext context)
		{
			return Compare(-this.ᜁ.CompareAbsolute(ref context, ref this.offset));
		}

		/// <summary>
		/// The rebuilt node carries the same offset, because NodeRewriter sees only the two
		/// children.
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new OffsetComparisonNode<T0>(fxz(), first, second, this.offset));
		}
	}

	//***************************************************************************************************
	internal class NegatedZeroComparisonNode<T0> : ComparisonNode<T0> where T0 : ᡖ
	{
		internal NegatedZeroComparisonNode(FormulaContextHolder.FunctionContext op, ObjectBinding first, ObjectBinding second)
			: base(op, first, second)
		{
		}

		/// <summary>
		/// Uses only the sign of the right child, negated. For example, if ᜁ.Sign returns 1,
		/// Compare receives -1, so GreaterThanZero gives false and LessThanZero gives true. fyd is
		/// not evaluated.
		/// </summary>
		internal sealed override bool IsTrue(ref FormulaReader.EvalContext context)
		{
			return Compare(-this.ᜁ.Sign(ref context));
		}

		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new NegatedZeroComparisonNode<T0>(fxz(), first, second));
		}
	}

	//***************************************************************************************************
	internal class ValueComparisonNode<T0> : ComparisonNode<T0> where T0 : ᡖ
	{
		/// <summary>
		/// Non-readonly for the same reason as OffsetComparisonNode.offset: it is passed by ref to
		/// CompareAbsolute.
		/// </summary>
		private double offset;

		internal ValueComparisonNode(FormulaContextHolder.FunctionContext op, ObjectBinding first, ObjectBinding second, double offset)
			: base(op, first, second)
		{
			this.offset = offset;
		}

		/// <summary>
		/// Compares the left child fyd with offset and does not negate the result, unlike
		/// OffsetComparisonNode. The right child ᜁ is not evaluated.
		/// </summary>
		internal sealed override bool IsTrue(ref FormulaReader.EvalContext context)
		{
			return Compare(fyd.CompareAbsolute(ref context, ref this.offset));
		}

		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new ValueComparisonNode<T0>(fxz(), first, second, this.offset));
		}
	}

	//***************************************************************************************************
	internal class ZeroComparisonNode<T0> : ComparisonNode<T0> where T0 : ᡖ
	{
		internal ZeroComparisonNode(FormulaContextHolder.FunctionContext op, ObjectBinding first, ObjectBinding second)
			: base(op, first, second)
		{
		}

		/// <summary>
		/// Uses the left child's sign directly. For example, fyd.Sign returning -1 makes
		/// LessThanZero true and GreaterOrEqualZero false. The right child is kept only for
		/// Rewrite.
		/// </summary>
		internal sealed override bool IsTrue(ref FormulaReader.EvalContext context)
		{
			return Compare(fyd.Sign(ref context));
		}

		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new ZeroComparisonNode<T0>(fxz(), first, second));
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a blank argument.
	/// </summary>
	internal sealed class BlankNode : ᡨ
	{
		internal BlankNode() : base((FormulaContextHolder.FunctionContext)22, NodeFlags.ᜇ) { }

		/// <summary>
		/// Both number and array requests do nothing more than call result.gcf, and nothing is
		/// evaluated.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result) { result.gcf(); }
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result) { result.gcf(); }
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer) { writer.ᜏ(context.hce); }
		/// <summary>
		/// A blank argument reads as 0 here.
		/// </summary>
		internal override int __n0aa1649a85ae58c783e44402(ref FormulaReader.EvalContext context) { return 0; }
		/// <summary>
		/// The blank is accepted as 0 only when the range [low, high] contains 0. For example, with
		/// low = 1 and high = 5, a Value error is set on context and low (1) is returned, so the
		/// caller still receives an in-range number.
		/// </summary>
		internal override int __n458ba28fa98a14c01cfb8a25(ref FormulaReader.EvalContext context, int low, int high)
		{
			if (low <= 0 && high >= 0)
				return 0;
			context.ᜀ(SpreadsheetGear.ValueError.Value);
			return low;
		}
		/// <summary>
		/// Blank means "not supplied", so the caller's fallback is returned unchanged; the
		/// overloads at 313 and 315 do the same.
		/// </summary>
		internal override int __n8730cabbe881fdfb13a99009(ref FormulaReader.EvalContext context, int low, int high, int fallback) { return fallback; }
		internal override bool __naf4886a34f48b04404adf0af(ref FormulaReader.EvalContext context, bool fallback) { return fallback; }
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context) { return 0d; }
		internal override double __nbfff162cfcd67dc0a3397d8e(ref FormulaReader.EvalContext context, ref double fallback) { return fallback; }
		/// <summary>
		/// index and target are ignored. The call order hev, hfa, then ᜎ().gcf matches the order
		/// NumberNode.ជ uses before writing its value.
		/// </summary>
		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker target)
		{
			context.hev();
			context.hfa();
			context.ᜎ().gcf();
		}
		/// <summary>
		/// Nothing is handed to the stack for a blank argument.
		/// </summary>
		internal override void WriteToStack(ref FormulaReader.EvalContext context) { }
		internal override void WriteFormat(ref FormulaReader.EvalContext context, ref CharBuffer buffer) { buffer.ᜅ(0); }
		/// <summary>
		/// The node has no children, so only rewriter.ᜄ decides whether a fresh copy is made.
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			if (!rewriter.ᜄ())
				return this;
			return rewriter.ᜁ(new BlankNode());
		}
		internal override void Resolve(FormulaReader reader) { this.ᜁ(reader, (NodeFlags)64); }
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a multiplication between two expressions.
	/// </summary>
	internal class MultiplyNode : ឌ
	{
		internal MultiplyNode(ObjectBinding first, ObjectBinding second)
			: base(FormulaContextHolder.FunctionContext.ᜅ, NodeFlags.ᜈ | NodeFlags.ᜏ, first, second) { }

		/// <summary>
		/// C# evaluates fyd before ᜁ, so any effect the left operand has on context happens first.
		/// The raw product goes straight to ᜀ.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).ᜀ(ref context, fyd.__neaa93b72becc065d0664707f(ref context) * this.ᜁ.__neaa93b72becc065d0664707f(ref context));
		}
		/// <summary>
		/// The per-element form: each Reference yields its number through ᜐ, and the product goes
		/// to target.ᜀ.
		/// </summary>
		internal override void រ(ref FormulaReader.EvalContext context, Reference left, Reference right, ChangeTracker target)
		{
			target.ᜀ(ref context, left.ᜐ(ref context) * right.ᜐ(ref context));
		}
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.ᜂ(ref context, fyd.__neaa93b72becc065d0664707f(ref context) * this.ᜁ.__neaa93b72becc065d0664707f(ref context));
		}
		/// <summary>
		/// Only this scalar path passes the product through context.ᜈ. WriteNumber, WriteValue and
		/// WriteToStack hand on the raw product.
		/// </summary>
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context)
		{
			return context.ᜈ(fyd.__neaa93b72becc065d0664707f(ref context) * this.ᜁ.__neaa93b72becc065d0664707f(ref context));
		}
		internal override void WriteToStack(ref FormulaReader.EvalContext context)
		{
			context.hay.ᜀ(fyd.__neaa93b72becc065d0664707f(ref context) * this.ᜁ.__neaa93b72becc065d0664707f(ref context));
		}
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new MultiplyNode(first, second));
		}
		protected override string ឝ(ref FormulaReader.EvalContext context) { return "*"; }
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a multiplication of the right operand by a fixed factor.
	/// </summary>
	internal sealed class ScaledMultiplyNode : MultiplyNode
	{
		/// <summary>
		/// A fixed factor set at construction; Rewrite copies it into the rebuilt node.
		/// </summary>
		private double scale;

		internal ScaledMultiplyNode(ObjectBinding first, ObjectBinding second, double scale)
			: base(first, second) { this.scale = scale; }

		/// <summary>
		/// Only the right operand is evaluated, and the left child fyd is kept just so Rewrite can
		/// pass it on. For example, with scale = 2 and a right operand of 5, 10 is written.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).ᜀ(ref context, RightOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		/// <summary>
		/// The per-element form: each value from source is multiplied by scale, with no second
		/// operand involved.
		/// </summary>
		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target)
		{
			target.ᜀ(ref context, source.ᜐ(ref context) * scale);
		}
		/// <summary>
		/// Hands only the right operand to the inherited ᜀ helper, because the other factor is the
		/// constant scale.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			this.ᜀ(ref context, result, RightOperand);
		}
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.ᜂ(ref context, RightOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		/// <summary>
		/// As in MultiplyNode, only this scalar form goes through context.ᜈ.
		/// </summary>
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context)
		{
			return context.ᜈ(RightOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		internal override void WriteToStack(ref FormulaReader.EvalContext context)
		{
			context.hay.ᜀ(RightOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new ScaledMultiplyNode(first, second, scale));
		}

		/// <summary>
		/// Names ᜁ so that every evaluation path above visibly reads the same child.
		/// </summary>
		private ObjectBinding RightOperand
		{
			get { return this.ᜁ; }
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a multiplication of the left operand by a fixed factor.
	/// </summary>
	internal sealed class ScaledLeftMultiplyNode : MultiplyNode
	{
		private double scale;

		internal ScaledLeftMultiplyNode(ObjectBinding first, ObjectBinding second, double scale)
			: base(first, second) { this.scale = scale; }

		/// <summary>
		/// The mirror of ScaledMultiplyNode: only fyd is evaluated and ᜁ is ignored. For example,
		/// with a left operand of 3 and scale = 4, 12 is written.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).ᜀ(ref context, LeftOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target)
		{
			target.ᜀ(ref context, source.ᜐ(ref context) * scale);
		}
		/// <summary>
		/// Passes the left operand to the inherited ᜀ helper; the right child plays no part in the
		/// array result.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			this.ᜀ(ref context, result, LeftOperand);
		}
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.ᜂ(ref context, LeftOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context)
		{
			return context.ᜈ(LeftOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		internal override void WriteToStack(ref FormulaReader.EvalContext context)
		{
			context.hay.ᜀ(LeftOperand.__neaa93b72becc065d0664707f(ref context) * scale);
		}
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new ScaledLeftMultiplyNode(first, second, scale));
		}

		private ObjectBinding LeftOperand
		{
			get { return fyd; }
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a numeric constant.
	/// </summary>
	internal sealed class NumberNode : ObjectBinding
	{
		private double number;

		/// <summary>
		/// The cast requires node to be a NumberNode; any other type makes it throw
		/// InvalidCastException. Equality is plain == on the stored doubles.
		/// </summary>
		internal override bool IsEquivalent(ObjectBinding node)
		{
			NumberNode other = (NumberNode)node;
			return number == other.number;
		}
		/// <summary>
		/// Mixes the op value from fxz() with the constant, so equal constants hash alike, which
		/// matches IsEquivalent.
		/// </summary>
		public override int GetHashCode() { return HashCombiner.ᜀ((int)fxz(), ref number); }

		internal NumberNode(double number) : base((FormulaContextHolder.FunctionContext)31, (NodeFlags)192, 0) { this.number = number; }

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result) { ((ChangeTracker)result).ᜁ(number); }
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result) { ((ChangeTracker)result).ᜁ(number); }
		/// <summary>
		/// Two outcomes only: a positive number gives 1, and anything else gives -1. For example, 3
		/// gives 1, and 0 or -2 give -1.
		/// </summary>
		internal override int ហ(ref FormulaReader.EvalContext context)
		{
			if (!(number > 0d))
				return -1;
			return 1;
		}
		/// <summary>
		/// Comparison against a plain double is delegated to SortMath.ᜂ, with both values passed by
		/// ref.
		/// </summary>
		internal override int CompareAbsolute(ref FormulaReader.EvalContext context, ref double other) { return SortMath.ᜂ(ref number, ref other); }
		/// <summary>
		/// Asks the other node to compare itself with this constant, then negates the result,
		/// swapping which side the sign describes. For example, if other returns 1, this method
		/// returns -1.
		/// </summary>
		internal override int ឣ(ref FormulaReader.EvalContext context, ObjectBinding other) { return -other.CompareAbsolute(ref context, ref number); }
		/// <summary>
		/// Same negation as ឣ, but the other side is a Reference instead of a node.
		/// </summary>
		internal override int CompareTo(ref FormulaReader.EvalContext context, Reference other) { return -other.ᜀ(ref context, ref number); }
		/// <summary>
		/// Same two-outcome rule as ហ: 1 when number &gt; 0, otherwise -1.
		/// </summary>
		internal override int Sign(ref FormulaReader.EvalContext context)
		{
			if (!(number > 0d))
				return -1;
			return 1;
		}
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.ᜃ(ref context, number);
		}
		internal override void __nf3ddde79136ee08b394b1047(ref FormulaReader.EvalContext context) { context.hea(number); }
		/// <summary>
		/// Returns the constant directly, without the context.ᜈ step used by the arithmetic nodes.
		/// </summary>
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context) { return number; }
		/// <summary>
		/// Calls hev and hfa before ᜎ, the same order as BlankNode.WriteError, and then hands
		/// number to the Reference obtained.
		/// </summary>
		internal override void ជ(ref FormulaReader.EvalContext context)
		{
			context.hev();
			context.hfa();
			((ChangeTracker)context.ᜎ()).ᜁ(number);
		}
		internal override void WriteToStack(ref FormulaReader.EvalContext context) { context.hay.ᜀ(number); }
		/// <summary>
		/// When rewriter.ᜄ says to copy, a zero constant is replaced by rewriter.ᜂ().gxo instead of
		/// a new NumberNode, and any other value gets a fresh NumberNode.
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			if (!rewriter.ᜄ())
				return this;
			ObjectBinding replacement;
			if (number == 0d)
				replacement = rewriter.ᜂ().gxo;
			else
				replacement = new NumberNode(number);
			return rewriter.ᜁ(replacement);
		}
		internal override void Resolve(FormulaReader reader) { this.ᜁ(reader, (NodeFlags)192); }
		/// <summary>
		/// The constant is formatted with context.hem() and placed between ObjectBinding.ᜀ and
		/// ObjectBinding.ᜁ, each of which receives the parent.
		/// </summary>
		internal override void WriteFormula(ref FormulaReader.EvalContext context, ObjectBinding parent, ref CharBuffer buffer)
		{
			ObjectBinding.ᜀ(parent, ref buffer);
			buffer.ᜀ(number, context.hem());
			ObjectBinding.ᜁ(parent, ref buffer);
		}
		/// <summary>
		/// Puts on the output stream the node id followed by the number.
		/// </summary>
		internal override void WriteSyntax(ref FormulaReader.EvalContext context)
		{
			context.hdf.ᜀ(fxz());
			context.hdf.ᜀ(ref number);
		}

		/// <summary>
		/// Writes change the constant in place, and GetHashCode and IsEquivalent then read the new
		/// value.
		/// </summary>
		internal double RightOperand
		{
			get { return number; }
			set { number = value; }
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a parenthesized expression.
	/// </summary>
	internal sealed class ParenthesizedNode : ភ
	{
		/// <summary>
		/// Compares the inner expressions by reference, so two equal but separately built inner
		/// trees are not equivalent.
		/// </summary>
		internal override bool IsEquivalent(ObjectBinding node)
		{
			ParenthesizedNode other = (ParenthesizedNode)node;
			return (object)fyo == (object)other.fyo;
		}
		/// <summary>
		/// The literal 21 is the same value the constructor passes as op, so this hash is
		/// consistent with the other nodes that hash fxz().
		/// </summary>
		public override int GetHashCode() { return HashCombiner.ᜀ(21, fyo.GetBaseHashCode()); }

		internal ParenthesizedNode(ObjectBinding inner) : base((FormulaContextHolder.FunctionContext)21, inner) { }

		/// <summary>
		/// Rewrites the inner expression directly and rebuilds only if a different object comes
		/// back. This node itself is never copied merely because rewriter.ᜄ would allow it.
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding replacement = fyo.Rewrite(rewriter);
			if ((object)replacement == (object)fyo)
				return this;
			return rewriter.ᜁ(new ParenthesizedNode(replacement));
		}
		/// <summary>
		/// The outer parent goes to ᜀ and ᜁ around the parentheses, while the inner expression is
		/// written with a null parent.
		/// </summary>
		internal override void WriteFormula(ref FormulaReader.EvalContext context, ObjectBinding parent, ref CharBuffer buffer)
		{
			ObjectBinding.ᜀ(parent, ref buffer);
			buffer.ᜃ('(');
			fyo.WriteFormula(ref context, null, ref buffer);
			buffer.ᜃ(')');
			ObjectBinding.ᜁ(parent, ref buffer);
		}
		/// <summary>
		/// Postfix order: the inner expression's syntax is written first, then the id 21 after it.
		/// </summary>
		internal override void WriteSyntax(ref FormulaReader.EvalContext context)
		{
			fyo.WriteSyntax(ref context);
			context.hdf.ᜀ((FormulaContextHolder.FunctionContext)21);
		}
		/// <summary>
		/// Same postfix order as WriteSyntax, with visitor.ᜀ called between the inner expression's
		/// syntax and this node's id.
		/// </summary>
		internal override void __neec3542752978f9ed482b336(ref FormulaReader.EvalContext context, NodeVisitor visitor)
		{
			fyo.WriteSyntax(ref context);
			visitor.ᜀ(ref context);
			context.hdf.ᜀ((FormulaContextHolder.FunctionContext)21);
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a percent expression.
	/// </summary>
	internal sealed class PercentNode : ObjectBinding
	{
		/// <summary>
		/// The single child; GetChild and SetChild expose it, and Rewrite replaces the whole node
		/// instead of assigning it here.
		/// </summary>
		private ObjectBinding operand;

		internal override bool IsEquivalent(ObjectBinding node)
		{
			PercentNode other = (PercentNode)node;
			return (object)operand == (object)other.operand;
		}
		public override int GetHashCode() { return HashCombiner.ᜀ((int)fxz(), operand.GetBaseHashCode()); }

		internal PercentNode(ObjectBinding operand)
			: base((FormulaContextHolder.FunctionContext)20, (NodeFlags)16512, operand.ᜏ(), 1)
		{
			this.operand = operand;
		}

		/// <summary>
		/// There is only one child, so index is ignored and any index returns operand.
		/// </summary>
		internal override ObjectBinding GetChild(int index) { return operand; }
		internal override void SetChild(int index, ObjectBinding child) { operand = child; }

		/// <summary>
		/// Divides by 100; for example, an operand of 50 writes 0.5.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).ᜀ(ref context, operand.__neaa93b72becc065d0664707f(ref context) / 100d);
		}
		/// <summary>
		/// The per-element form applies the same division to each value from source.
		/// </summary>
		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target)
		{
			target.ᜀ(ref context, source.ᜐ(ref context) / 100d);
		}
		/// <summary>
		/// Hands the operand to the inherited ᜀ helper, as the scaled multiply nodes do with their
		/// single evaluated child.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			this.ᜀ(ref context, result, operand);
		}
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.ᜂ(ref context, operand.__neaa93b72becc065d0664707f(ref context) / 100d);
		}
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context)
		{
			return context.ᜈ(operand.__neaa93b72becc065d0664707f(ref context) / 100d);
		}
		internal override void WriteToStack(ref FormulaReader.EvalContext context)
		{
			context.hay.ᜀ(operand.__neaa93b72becc065d0664707f(ref context) / 100d);
		}
		/// <summary>
		/// Rewrites the single child directly and rebuilds only when a different object is
		/// returned.
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = operand.Rewrite(rewriter);
			if ((object)first == (object)operand)
				return this;
			return rewriter.ᜁ(new PercentNode(first));
		}
		/// <summary>
		/// The flags pass straight through to the operand, with nested forced to false.
		/// </summary>
		internal override ObjectBinding.ValueFlags GetValueFlags(ref FormulaReader.EvalContext context, int index, ContextFlags flags, bool nested = false)
		{
			return operand.GetValueFlags(ref context, index, flags, false);
		}
		internal override void Resolve(FormulaReader reader) { this.ᜀ(reader, (NodeFlags)16512, operand); }
		/// <summary>
		/// Registers this node with context before descending, so a parent is seen before its
		/// operand.
		/// </summary>
		internal override void Traverse(ref FormulaReader.EvalContext context)
		{
			context.ᜀ((ObjectBinding)this);
			operand.Traverse(ref context);
		}
		internal override void ClearCache()
		{
			operand.ClearCache();
		}
		/// <summary>
		/// The operand is written with a null parent and comes before the '%' sign. Only the sign
		/// is placed between ᜀ and ᜁ with the outer parent, giving text such as "50%".
		/// </summary>
		internal override void WriteFormula(ref FormulaReader.EvalContext context, ObjectBinding parent, ref CharBuffer buffer)
		{
			operand.WriteFormula(ref context, null, ref buffer);
			ObjectBinding.ᜀ(parent, ref buffer);
			buffer.ᜃ('%');
			ObjectBinding.ᜁ(parent, ref buffer);
		}
		/// <summary>
		/// Postfix order, as in ParenthesizedNode: the operand's syntax comes first, then this
		/// node's id.
		/// </summary>
		internal override void WriteSyntax(ref FormulaReader.EvalContext context)
		{
			operand.WriteSyntax(ref context);
			context.hdf.ᜀ(fxz());
		}
		internal override void __neec3542752978f9ed482b336(ref FormulaReader.EvalContext context, NodeVisitor visitor)
		{
			operand.WriteSyntax(ref context);
			visitor.ᜀ(ref context);
			context.hdf.ᜀ(fxz());
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a power operation between two expressions.
	/// </summary>
	internal class PowerNode : ឌ
	{
		internal PowerNode(ObjectBinding first, ObjectBinding second)
			: base(FormulaContextHolder.FunctionContext.ᜇ, NodeFlags.ᜈ | NodeFlags.ᜏ, first, second) { }

		/// <summary>
		/// Both operands go to context.ᜉ, left first. The result is handed to ᜁ, not the ᜀ that
		/// MultiplyNode uses.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).ᜁ(context.ᜉ(fyd.__neaa93b72becc065d0664707f(ref context), this.ᜁ.__neaa93b72becc065d0664707f(ref context)));
		}
		internal override void រ(ref FormulaReader.EvalContext context, Reference left, Reference right, ChangeTracker target)
		{
			target.ᜁ(context.ᜉ(left.ᜐ(ref context), right.ᜐ(ref context)));
		}
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			writer.ᜀ(ref context, context.ᜉ(fyd.__neaa93b72becc065d0664707f(ref context), this.ᜁ.__neaa93b72becc065d0664707f(ref context)));
		}
		/// <summary>
		/// Returns context.ᜉ's value as is, with no extra context.ᜈ step.
		/// </summary>
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context)
		{
			return context.ᜉ(fyd.__neaa93b72becc065d0664707f(ref context), this.ᜁ.__neaa93b72becc065d0664707f(ref context));
		}
		internal override void WriteToStack(ref FormulaReader.EvalContext context)
		{
			context.hay.ᜀ(context.ᜉ(fyd.__neaa93b72becc065d0664707f(ref context), this.ᜁ.__neaa93b72becc065d0664707f(ref context)));
		}
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new PowerNode(first, second));
		}
		protected override string ឝ(ref FormulaReader.EvalContext context) { return "^"; }
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents the third power of an expression.
	/// </summary>
	internal sealed class CubeNode : PowerNode
	{
		internal CubeNode(ObjectBinding first, ObjectBinding second)
			: base(first, second) { }

		/// <summary>
		/// Multiplies the left operand by itself three times instead of calling context.ᜉ; for
		/// example, 2 gives 8. The right child is kept for Rewrite but not evaluated.
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			double value = fyd.__neaa93b72becc065d0664707f(ref context);
			((ChangeTracker)result).ᜀ(ref context, value * value * value);
		}
		/// <summary>
		/// The per-element form cubes each value from source.
		/// </summary>
		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target)
		{
			double value = source.ᜐ(ref context);
			target.ᜀ(ref context, value * value * value);
		}
		/// <summary>
		/// Only fyd is passed to the inherited ᜀ helper, since the exponent is fixed.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			this.ᜀ(ref context, result, fyd);
		}
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer)
		{
			double value = fyd.__neaa93b72becc065d0664707f(ref context);
			writer.ᜂ(ref context, value * value * value);
		}
		/// <summary>
		/// Unlike PowerNode's scalar form, the cube goes through context.ᜈ before it is returned.
		/// </summary>
		internal override double __neaa93b72becc065d0664707f(ref FormulaReader.EvalContext context)
		{
			double value = fyd.__neaa93b72becc065d0664707f(ref context);
			return context.ᜈ(value * value * value);
		}
		internal override void WriteToStack(ref FormulaReader.EvalContext context)
		{
			double value = fyd.__neaa93b72becc065d0664707f(ref context);
			context.hay.ᜀ(value * value * value);
		}
		internal override ObjectBinding Rewrite(NodeRewriter rewriter)
		{
			ObjectBinding first = fyd;
			ObjectBinding second = this.ᜁ;
			if (!rewriter.ᜀ(ref first, ref second))
				return this;
			return rewriter.ᜁ(new CubeNode(first, second));
		}
	}

	//***************************************************************************************************
	/// <summary>
	/// Represents a power operation with a fixed exponent.
	/// </summary>
	internal sealed partial class ConstantExponentPowerNode : PowerNode
	{
		/// <summary>
		/// Readonly, since it is passed by value to context.ᜉ and never by ref.
		/// </summary>
		private readonly double exponent;

		internal ConstantExponentPowerNode(ObjectBinding first, ObjectBinding second, double exponent)
			: base(first, second) { this.exponent = exponent; }

		/// <summary>
		/// Only the base fyd is evaluated, and the stored exponent replaces the right child. For
		/// example, with exponent = 0.5 the call is context.ᜉ(value, 0.5).
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result)
		{
			((ChangeTracker)result).ᜁ(context.ᜉ(fyd.__neaa93b72becc065d0664707f(ref context), this.exponent));
		}
		/// <summary>
		/// The per-element form passes each value from source together with the fixed exponent to
		/// context.ᜉ.
		/// </summary>
		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target)
		{
			target.ᜁ(context.ᜉ(source.ᜐ(ref context), this.exponent));
		}
		/// <summary>
		/// The base alone is handed to the inherited ᜀ helper, because the exponent is the stored
		/// constant.
		/// </summary>
		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result)
		{
			this.ᜀ(ref context, result, fyd);
		}
	}
}
