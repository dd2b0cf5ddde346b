/*
 * Defines function-call formula nodes: their equality, hashing, formula text, token output and
 * evaluation. ExpressionNode compares nodes by ArgumentIndex, child count and child identity,
 * writes text as a name followed by the children in parentheses, and emits each child's tokens
 * before the function token. UnaryNode holds a single operand, and AbsoluteValueNode, TruncateNode
 * and RoundNode pass the operand's number through one transform on every output path.
 * CustomFunctionNode binds a SpreadsheetGear.CustomFunctions.Function found by walking first
 * children down to a CellRefNode or AreaRefNode, and derives flags from the function's volatility
 * and return type. It evaluates arguments into context slots before the call, while SequenceNode
 * reads up to five arguments into a CharBuffer.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Windows;
using SpreadsheetGear;

internal partial class SheetModel {
	internal abstract class ExpressionNode : ObjectBinding {
		[SpecialName]
		internal abstract int ArgumentIndex();

		internal override bool IsEquivalent(ObjectBinding node) {
			// The cast throws if node is not an ExpressionNode. Children are compared by reference,
			// not by structure.
			ExpressionNode other = (ExpressionNode)node;
			if (ArgumentIndex() == other.ArgumentIndex() && ᜎ() == other.ᜎ()) {
				int num = ᜎ();
				for (int i = 0; i < num; i++) {
					if (GetChild(i) != other.GetChild(i)) {
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Seeds with fxz() as an int, then folds in ᜎ(), ArgumentIndex() and each child's
		/// GetBaseHashCode() in index order through HashCombiner.ᜀ, so reordering children changes
		/// the hash.
		/// </summary>
		public override int GetHashCode() {
			int num = ᜎ();
			int num2 = (int)fxz();
			num2 = HashCombiner.ᜀ(num2, num);
			num2 = HashCombiner.ᜀ(num2, ArgumentIndex());
			for (int i = 0; i < num; i++) {
				num2 = HashCombiner.ᜀ(num2, GetChild(i).GetBaseHashCode());
			}
			return num2;
		}

		protected ExpressionNode(FormulaContextHolder.FunctionContext op, NodeFlags flags, int childCount)
			: base(op, flags, childCount) {
		}

		protected ExpressionNode(FormulaContextHolder.FunctionContext op, NodeFlags flags, NodeFlags childFlags, int childCount)
			: base(op, flags, childFlags, childCount) {
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext context, int index, ContextFlags contextFlags, bool nested = false) {
			ValueFlags flags = ObjectBinding.ᜀ(ᜏ());
			int num = ᜎ();
			for (int i = 0; i < num; i++) {
				flags &= GetChild(i).GetValueFlags(ref context, index, contextFlags, false);
			}
			return flags;
		}

		internal override void WriteFormula(ref FormulaReader.EvalContext context, ObjectBinding parent, ref CharBuffer buffer) {
			ᜀ(parent, ref buffer);
			WriteFunctionName(ref context, ref buffer);
			ᜁ(ref context, ref buffer);
			ᜁ(parent, ref buffer);
			buffer.ᜃ('(');
			// The separator comes from context.hem().ᜃ() and goes only between children. Example:
			// children A and B give the name, '(', A, separator, B, ')'. Children are written with
			// a null parent.
			int num = ᜎ();
			for (int i = 0; i < num; i++) {
				if (i > 0) {
					buffer.ᜃ(context.hem().ᜃ());
				}
				GetChild(i).WriteFormula(ref context, null, ref buffer);
			}
			buffer.ᜃ(')');
		}

		internal override void WriteSyntax(ref FormulaReader.EvalContext context) {
			WriteTokens(ref context, null);
		}

		internal override void WriteTokens(ref FormulaReader.EvalContext context, NodeVisitor visitor) {
			int num = ᜎ();
			// Above 30 children no child is written, and a single ᜥ token carrying the
			// ValueError.Value code is emitted instead; 31 arguments take this path.
			if (num <= 30) {
				// Children go first so their tokens precede the function token; the visitor, when
				// given, runs between them.
				for (int i = 0; i < num; i++) {
					GetChild(i).WriteSyntax(ref context);
				}
				visitor?.ᜀ(ref context);
				context.hdf.ᜀ(fxz());
				// Operands after the function token depend on SheetModel.ᜇ(fxz()): ᜟ adds
				// ArgumentIndex(), ᜠ adds ᜎ() and then ArgumentIndex(), and any other kind adds 16
				// and 2.
				switch (SheetModel.ᜇ(fxz())) {
				case FormulaContextHolder.FunctionContext.ᜟ:
					context.hdf.fws(ArgumentIndex());
					break;
				case FormulaContextHolder.FunctionContext.ᜠ:
					context.hdf.ᜁ(ᜎ());
					context.hdf.fws(ArgumentIndex());
					break;
				default:
					context.hdf.ᜁ(16);
					context.hdf.ᜄ(2);
					break;
				}
			} else {
				context.hdf.ᜀ(FormulaContextHolder.FunctionContext.ᜥ);
				context.hdf.ᜁ((int)SheetObject.ᜀ(ValueError.Value));
			}
		}

		[Conditional("DEBUG")]
		protected void DebugCheck(ref FormulaReader.EvalContext context) {
		}

		/// <summary>
		/// ArgumentIndex() indexes FormulaReader.gxa, so it must lie within that table; subclasses
		/// override this method to supply another name.
		/// </summary>
		protected virtual void WriteFunctionName(ref FormulaReader.EvalContext context, ref CharBuffer buffer) {
			buffer.ᜄ(FormulaReader.gxa[ArgumentIndex()].ᜁ());
		}
	}

	/// <summary>
	/// Each evaluation path takes Math.Abs of the operand's number: -3.5 yields 3.5, -0.0 yields
	/// 0.0 and NaN stays NaN.
	/// </summary>
	internal sealed class AbsoluteValueNode : UnaryNode {
		internal AbsoluteValueNode(FormulaContextHolder.FunctionContext op, ObjectBinding operand)
			: base(op, NodeFlags.ᜈ | NodeFlags.ᜏ, operand) {
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return 24;
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result) {
			((ChangeTracker)result).ᜁ(Math.Abs(operand.GetNumber(ref context)));
		}

		/// <summary>
		/// Applies the same transform to the number read from source rather than from operand.
		/// </summary>
		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target) {
			target.ᜁ(Math.Abs(source.ᜐ(ref context)));
		}

		/// <summary>
		/// Compares the absolute operand value with other through SortMath.ᜂ, passing both by ref.
		/// </summary>
		internal override int CompareAbsolute(ref FormulaReader.EvalContext context, ref double other) {
			double d = Math.Abs(operand.GetNumber(ref context));
			return SortMath.ᜂ(ref d, ref other);
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer) {
			writer.ᜀ(ref context, Math.Abs(operand.GetNumber(ref context)));
		}

		internal override double GetNumber(ref FormulaReader.EvalContext context) {
			return Math.Abs(operand.GetNumber(ref context));
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext context) {
			context.hay.ᜀ(Math.Abs(operand.GetNumber(ref context)));
		}
	}

	/// <summary>
	/// The constructor passes the operand's flags as the child flags with a child count of 1.
	/// </summary>
	[DefaultMember("Item")]
	internal abstract class UnaryNode : ExpressionNode {
		protected ObjectBinding operand;

		internal UnaryNode(FormulaContextHolder.FunctionContext op, NodeFlags flags, ObjectBinding child)
			: base(op, flags, child.ᜏ(), 1) {
			operand = child;
		}

		/// <summary>
		/// index is ignored, so any index returns operand, and SetChild likewise replaces operand
		/// for any index.
		/// </summary>
		[SpecialName]
		internal override ObjectBinding GetChild(int index) {
			return operand;
		}

		[SpecialName]
		internal override void SetChild(int index, ObjectBinding child) {
			operand = child;
		}

		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result) {
			ᜀ(ref context, result, operand);
		}

		/// <summary>
		/// Returns this when the operand rewrites to the same object; otherwise rewriter.ᜂ() builds
		/// a replacement with the same fxz() and ArgumentIndex().
		/// </summary>
		internal override ObjectBinding Rewrite(NodeRewriter rewriter) {
			ObjectBinding rewritten = operand.Rewrite(rewriter);
			if (rewritten == operand) {
				return this;
			}
			return rewriter.ᜁ(rewriter.ᜂ().ᜀ(fxz(), ArgumentIndex(), rewritten, rewriter.ᜃ()));
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext context, int index, ContextFlags contextFlags, bool nested = false) {
			// A flag survives only if both this node and its operand carry it.
			return ObjectBinding.ᜀ(ᜏ()) & operand.GetValueFlags(ref context, index, contextFlags, false);
		}

		internal override void Resolve(FormulaReader reader) {
			ᜀ(reader, NodeFlags.ᜈ | NodeFlags.ᜏ, operand);
		}

		internal override void Traverse(ref FormulaReader.EvalContext context) {
			context.ᜀ((ObjectBinding)this);
			operand.Traverse(ref context);
		}

		internal override void ClearCache() {
			operand.ClearCache();
		}
	}

	/// <summary>
	/// Each path sends the operand's number through context.ᜀ before storing, returning or pushing
	/// it.
	/// </summary>
	internal sealed class TruncateNode : UnaryNode {
		internal TruncateNode(FormulaContextHolder.FunctionContext op, ObjectBinding operand)
			: base(op, NodeFlags.ᜈ | NodeFlags.ᜏ, operand) {
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return 99;
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result) {
			((ChangeTracker)result).ᜁ(context.ᜀ(operand.GetNumber(ref context)));
		}

		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target) {
			target.ᜁ(context.ᜀ(source.ᜐ(ref context)));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer) {
			writer.ᜀ(ref context, context.ᜀ(operand.GetNumber(ref context)));
		}

		internal override double GetNumber(ref FormulaReader.EvalContext context) {
			return context.ᜀ(operand.GetNumber(ref context));
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext context) {
			context.hay.ᜀ(context.ᜀ(operand.GetNumber(ref context)));
		}
	}

	/// <summary>
	/// Same shape as TruncateNode, but the transform on every path is context.ᜁ.
	/// </summary>
	internal sealed class RoundNode : UnaryNode {
		internal RoundNode(FormulaContextHolder.FunctionContext op, ObjectBinding operand)
			: base(op, NodeFlags.ᜈ | NodeFlags.ᜏ, operand) {
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return 233;
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result) {
			((ChangeTracker)result).ᜁ(context.ᜁ(operand.GetNumber(ref context)));
		}

		internal override void WriteNumberTo(ref FormulaReader.EvalContext context, Reference source, ChangeTracker target) {
			target.ᜁ(context.ᜁ(source.ᜐ(ref context)));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer) {
			writer.ᜀ(ref context, context.ᜁ(operand.GetNumber(ref context)));
		}

		internal override double GetNumber(ref FormulaReader.EvalContext context) {
			return context.ᜁ(operand.GetNumber(ref context));
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext context) {
			context.hay.ᜀ(context.ᜁ(operand.GetNumber(ref context)));
		}
	}

	internal class CustomFunctionNode : FunctionCallBase {
		private FormulaReader host;

		/// <summary>
		/// When this is null, evaluation and WriteError produce ValueError.Name.
		/// </summary>
		private SpreadsheetGear.CustomFunctions.Function function;

		/// <summary>
		/// FindFunctionFlags runs before the base constructor, so the flags come from a static walk
		/// of functionNode; ResolveFunction then binds function starting from fqb.
		/// </summary>
		internal CustomFunctionNode(FormulaReader reader, FormulaContextHolder.FunctionContext op, ObjectBinding[] arguments, ObjectBinding functionNode)
			: base(reader, op, FindFunctionFlags(arguments, functionNode), arguments, functionNode) {
			host = reader;
			ResolveFunction();
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result) {
			InvokeFunction(ref context, result, asArray: false);
		}

		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result) {
			InvokeFunction(ref context, result, asArray: true);
		}

		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker target) {
			if (function != null) {
				context.ᜀ(this, function, index, ᜎ(), target);
			} else {
				target.ᜁ(ref context, ValueError.Name);
			}
		}

		internal void ResolveFunction() {
			ResolveFunction(fqb);
		}

		internal void ResolveFunction(ObjectBinding node) {
			// Follows GetChild(0) until a CellRefNode or AreaRefNode is reached, and whatever that
			// node returns, including null, becomes function.
			while (true) {
				CellRefNode cellRef = node as CellRefNode;
				if (cellRef != null) {
					function = cellRef.ᜆ();
					return;
				}
				AreaRefNode areaRef = node as AreaRefNode;
				if (areaRef != null) {
					function = areaRef.ᜄ();
					return;
				}
				node = node.GetChild(0);
			}
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext context, int index, ContextFlags contextFlags, bool nested = false) {
			// Defaults to ᜁ | ᜂ; a function with nonzero Volatility replaces this with
			// context.ᜄ(context.hea().elo). The result is then ANDed with the flags the base
			// computes from the children.
			ValueFlags flags = ValueFlags.ᜁ | ValueFlags.ᜂ;
			if (function != null) {
				SpreadsheetGear.CustomFunctions.Volatility volatility = function.Volatility;
				if (volatility != 0) {
					flags = context.ᜄ(context.hea().elo);
				}
			}
			return flags & base.GetValueFlags(ref context, index, contextFlags, false);
		}

		internal override void Resolve(FormulaReader reader) {
			ResolveFunction();
			if (function != null) {
				// Here the ᜄ seed comes from fqb, whereas the constructor takes it from the
				// reference node found by its walk.
				ᜀ(reader, BuildFlags(children, (fqb.ᜏ() & NodeFlags.ᜄ) != 0, function), children);
			} else {
				ᜁ(reader, BuildFlags(children, (fqb.ᜏ() & NodeFlags.ᜄ) != 0, null));
			}
		}

		/// <summary>
		/// Without a function the flags are ᜃ | ᜇ | ᜋ. With one: ᜃ, plus ᜇ for zero arguments or ᜏ
		/// otherwise. VolatileEveryInstance adds ᜅ | ᜎ | ᜏ and any other nonzero volatility adds ᜆ
		/// | ᜎ | ᜏ. The return type adds ᜈ, ᜉ, ᜊ or ᜋ, and other types add none. ᜄ is added when
		/// flagged is passed in or any argument carries it. Example: two arguments,
		/// VolatileEveryInstance and a Number result give ᜃ | ᜏ | ᜅ | ᜎ | ᜈ.
		/// </summary>
		private static NodeFlags BuildFlags(ObjectBinding[] arguments, bool flagged, SpreadsheetGear.CustomFunctions.Function function) {
			NodeFlags flags = NodeFlags.ᜃ | NodeFlags.ᜇ | NodeFlags.ᜋ;
			for (int i = 0; i < arguments.Length; i++) {
				if ((arguments[i].ᜏ() & NodeFlags.ᜄ) != 0) {
					flagged = true;
					break;
				}
			}
			if (function != null) {
				flags = NodeFlags.ᜃ | ((arguments.Length == 0) ? NodeFlags.ᜇ : NodeFlags.ᜏ);
				SpreadsheetGear.CustomFunctions.Volatility volatility = function.Volatility;
				if (volatility != 0) {
					// Under CachedReferenceNode.Rewrite's mask, ᜅ from the first branch keeps a
					// node out of a caching wrapper, while ᜆ with ᜏ passes that test.
					flags |= ((volatility == SpreadsheetGear.CustomFunctions.Volatility.VolatileEveryInstance) ? (NodeFlags.ᜅ | NodeFlags.ᜎ | NodeFlags.ᜏ) : (NodeFlags.ᜆ | NodeFlags.ᜎ | NodeFlags.ᜏ));
				}
				switch (function.ReturnType) {
				case SpreadsheetGear.CustomFunctions.ValueType.Number:
					flags |= NodeFlags.ᜈ;
					break;
				case SpreadsheetGear.CustomFunctions.ValueType.Text:
					flags |= NodeFlags.ᜉ;
					break;
				case SpreadsheetGear.CustomFunctions.ValueType.Logical:
					flags |= NodeFlags.ᜊ;
					break;
				case SpreadsheetGear.CustomFunctions.ValueType.Error:
					flags |= NodeFlags.ᜋ;
					break;
				}
			}
			if (flagged) {
				flags |= NodeFlags.ᜄ;
			}
			return flags;
		}

		private static NodeFlags FindFunctionFlags(ObjectBinding[] arguments, ObjectBinding functionNode) {
			while (true) {
				CellRefNode cellRef = functionNode as CellRefNode;
				if (cellRef != null) {
					return BuildFlags(arguments, (cellRef.ᜏ() & NodeFlags.ᜄ) != 0, cellRef.ᜆ());
				}
				AreaRefNode areaRef = functionNode as AreaRefNode;
				if (areaRef != null) {
					return BuildFlags(arguments, (areaRef.ᜏ() & NodeFlags.ᜄ) != 0, areaRef.ᜄ());
				}
				functionNode = functionNode.GetChild(0);
			}
		}

		private void InvokeFunction(ref FormulaReader.EvalContext context, Reference result, bool asArray) {
			// A missing function, or context.hek() already true on entry, writes ValueError.Name
			// into result without evaluating any argument.
			if (function == null || context.hek()) {
				((ChangeTracker)result).ᜁ(ref context, ValueError.Name);
				return;
			}
			int num = 0;
			// num2 is captured before any slot is added, and WriteError reads the evaluated
			// arguments starting from that index.
			int num2 = context.ᜫ();
			ValueError valueError = ValueError.None;
			for (int i = 0; i < ᜎ(); i++) {
				// The first argument reuses result when result is the current slot; every other argument
				// gets a new one from hfa, counted in num.
				if (i != 0 || result != context.ᜎ()) {
					context.hfa();
					num++;
				}
				Reference argument = context.ᜎ();
				if (!asArray) {
					children[i].WriteNumber(ref context, argument);
				} else {
					children[i].WriteArray(ref context, argument);
				}
				// When an argument sets context.hek(), the first error code is kept from
				// context.hed(), argument.ᜥ and context.ᜯ() run, and the remaining arguments are
				// still evaluated. The kept error goes to context.ᜀ after the loop.
				if (context.hek()) {
					if (valueError == ValueError.None) {
						valueError = context.hed();
					}
					argument.ᜥ(ref context);
					context.ᜯ();
				}
			}
			if (valueError != 0) {
				context.ᜀ(valueError);
			}
			WriteError(ref context, num2, result);
			// The result is copied back into result only when every argument had its own slot.
			// Example: 3 arguments with the first written into result give num 2, so no copy is made.
			if (num == ᜎ() && num != 0) {
				result.ᜀ(ref context, context.ᜨ()[num2], false);
			}
			// num equals the number of context.hfa() calls above, so the count passed to context.ᜆ
			// matches what this call added. With no arguments, nothing is added, no copy is made
			// and context.ᜆ(0) runs.
			context.ᜆ(num);
		}
	}

	internal sealed partial class SequenceNode : ChildListNode {
		internal SequenceNode(FormulaContextHolder.FunctionContext op, ObjectBinding[] arguments)
			: base(op, NodeFlags.ᜉ | NodeFlags.ᜏ, arguments, 219) {
		}

		/// <summary>
		/// Formats into result.fww through WriteFormat, then calls result.fxh().
		/// </summary>
		internal override void WriteNumber(ref FormulaReader.EvalContext context, Reference result) {
			WriteFormat(ref context, ref result.fww);
			result.fxh();
		}

		/// <summary>
		/// Reads already evaluated arguments from context.ᜨ() starting at index rather than
		/// evaluating children. mode defaults to 1 and enabled to true, and each optional argument
		/// is read only when every earlier one exists; with three arguments only mode changes.
		/// </summary>
		internal override void WriteError(ref FormulaReader.EvalContext context, int index, ChangeTracker target) {
			int num = context.ᜨ()[index].ᜠ(ref context);
			int num2 = context.ᜨ()[index + 1].ᜠ(ref context);
			int mode = 1;
			bool enabled = true;
			target.fww.ᜅ(0);
			if (ᜎ() >= 3) {
				mode = ((ChangeTracker)context.ᜨ()[index + 2]).ᜀ(ref context, 1, 4, 1);
				if (ᜎ() >= 4) {
					enabled = context.ᜨ()[index + 3].ᜄ(ref context, true);
					if (ᜎ() >= 5) {
						context.ᜨ()[index + 4].ᜃ(ref context, ref target.fww);
					}
				}
			}
			ᜀ(ref context, num, num2, mode, enabled, ref target.fww);
			target.fxh();
		}

		/// <summary>
		/// Formats into a scratch slot taken with context.hfa(), hands that buffer to writer
		/// through context.ᜀ, then calls context.hew().
		/// </summary>
		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer) {
			context.hfa();
			Reference scratch = context.ᜎ();
			WriteFormat(ref context, ref scratch.fww);
			context.ᜀ(ref writer, ref scratch.fww);
			context.hew();
		}

		/// <summary>
		/// Same argument handling as WriteError, but the children are evaluated directly. A fifth
		/// argument writes into buffer after buffer.ᜅ(0) and before the final ᜀ call receives
		/// buffer.
		/// </summary>
		internal override void WriteFormat(ref FormulaReader.EvalContext context, ref CharBuffer buffer) {
			int num = children[0].__n0aa1649a85ae58c783e44402(ref context);
			int num2 = children[1].__n0aa1649a85ae58c783e44402(ref context);
			int mode = 1;
			bool enabled = true;
			buffer.ᜅ(0);
			if (ᜎ() >= 3) {
				mode = children[2].__n8730cabbe881fdfb13a99009(ref context, 1, 4, 1);
				if (ᜎ() >= 4) {
					enabled = children[3].__naf4886a34f48b04404adf0af(ref context, true);
					if (ᜎ() >= 5) {
						children[4].WriteFormat(ref context, ref buffer);
					}
				}
			}
			ᜀ(ref context, num, num2, mode, enabled, ref buffer);
		}
	}
}
