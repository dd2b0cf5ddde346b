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

		internal override bool IsEquivalent(ObjectBinding A_0) {
			// The cast throws if A_0 is not an ExpressionNode. Children are compared by reference,
			// not by structure.
			ExpressionNode other = (ExpressionNode)A_0;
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
		/// Built from the same ArgumentIndex and children that IsEquivalent compares, so equivalent
		/// nodes hash alike.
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

		protected ExpressionNode(FormulaContextHolder.FunctionContext A_0, NodeFlags A_1, int A_2)
			: base(A_0, A_1, A_2) {
		}

		protected ExpressionNode(FormulaContextHolder.FunctionContext A_0, NodeFlags A_1, NodeFlags A_2, int A_3)
			: base(A_0, A_1, A_2, A_3) {
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext A_0, int A_1, ContextFlags A_2, bool A_3 = false) {
			ValueFlags flags = ObjectBinding.ᜀ(ᜏ());
			int num = ᜎ();
			for (int i = 0; i < num; i++) {
				flags &= GetChild(i).GetValueFlags(ref A_0, A_1, A_2, false);
			}
			return flags;
		}

		internal override void WriteFormula(ref FormulaReader.EvalContext A_0, ObjectBinding A_1, ref CharBuffer A_2) {
			ᜀ(A_1, ref A_2);
			WriteFunctionName(ref A_0, ref A_2);
			ᜁ(ref A_0, ref A_2);
			ᜁ(A_1, ref A_2);
			// Arguments are written inside parentheses, separated by the character the context
			// supplies; children get null as their parent.
			A_2.ᜃ('(');
			int num = ᜎ();
			for (int i = 0; i < num; i++) {
				if (i > 0) {
					A_2.ᜃ(A_0.hem().ᜃ());
				}
				GetChild(i).WriteFormula(ref A_0, null, ref A_2);
			}
			A_2.ᜃ(')');
		}

		internal override void WriteSyntax(ref FormulaReader.EvalContext A_0) {
			WriteTokens(ref A_0, null);
		}

		internal override void WriteTokens(ref FormulaReader.EvalContext A_0, NodeVisitor A_1) {
			int num = ᜎ();
			// Children are written before the function token. More than 30 arguments are not
			// written as a call; an error constant carrying ValueError.Value is written instead.
			if (num <= 30) {
				for (int i = 0; i < num; i++) {
					GetChild(i).WriteSyntax(ref A_0);
				}
				A_1?.ᜀ(ref A_0);
				A_0.hdf.ᜀ(fxz());
				switch (SheetModel.ᜇ(fxz())) {
				case FormulaContextHolder.FunctionContext.ᜟ:
					A_0.hdf.fws(ArgumentIndex());
					break;
				// This kind also writes the argument count before the id.
				case FormulaContextHolder.FunctionContext.ᜠ:
					A_0.hdf.ᜁ(ᜎ());
					A_0.hdf.fws(ArgumentIndex());
					break;
				default:
					A_0.hdf.ᜁ(16);
					A_0.hdf.ᜄ(2);
					break;
				}
			} else {
				A_0.hdf.ᜀ(FormulaContextHolder.FunctionContext.ᜥ);
				A_0.hdf.ᜁ((int)SheetObject.ᜀ(ValueError.Value));
			}
		}

		[Conditional("DEBUG")]
		protected void DebugCheck(ref FormulaReader.EvalContext A_0) {
		}

		protected virtual void WriteFunctionName(ref FormulaReader.EvalContext A_0, ref CharBuffer A_1) {
			// ArgumentIndex must be a valid index into FormulaReader.gxa.
			A_1.ᜄ(FormulaReader.gxa[ArgumentIndex()].ᜁ());
		}
	}

	internal sealed class AbsoluteValueNode : UnaryNode {
		internal AbsoluteValueNode(FormulaContextHolder.FunctionContext A_0, ObjectBinding A_1)
			: base(A_0, NodeFlags.ᜈ | NodeFlags.ᜏ, A_1) {
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return 24;
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext A_0, Reference A_1) {
			((ChangeTracker)A_1).ᜁ(Math.Abs(operand.GetNumber(ref A_0)));
		}

		internal override void WriteNumberTo(ref FormulaReader.EvalContext A_0, Reference A_1, ChangeTracker A_2) {
			A_2.ᜁ(Math.Abs(A_1.ᜐ(ref A_0)));
		}

		internal override int CompareAbsolute(ref FormulaReader.EvalContext A_0, ref double A_1) {
			double d = Math.Abs(operand.GetNumber(ref A_0));
			return SortMath.ᜂ(ref d, ref A_1);
		}

		internal override void WriteValue(ref FormulaReader.EvalContext A_0, ref SheetObject.ResultWriter A_1) {
			A_1.ᜀ(ref A_0, Math.Abs(operand.GetNumber(ref A_0)));
		}

		internal override double GetNumber(ref FormulaReader.EvalContext A_0) {
			return Math.Abs(operand.GetNumber(ref A_0));
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext A_0) {
			A_0.hay.ᜀ(Math.Abs(operand.GetNumber(ref A_0)));
		}
	}

	[DefaultMember("Item")]
	internal abstract class UnaryNode : ExpressionNode {
		protected ObjectBinding operand;

		/// <summary>
		/// A unary node always reports one child and starts with its operand's flags.
		/// </summary>
		internal UnaryNode(FormulaContextHolder.FunctionContext A_0, NodeFlags A_1, ObjectBinding A_2)
			: base(A_0, A_1, A_2.ᜏ(), 1) {
			operand = A_2;
		}

		[SpecialName]
		internal override ObjectBinding GetChild(int A_0) {
			// Any index returns the single operand.
			return operand;
		}

		[SpecialName]
		internal override void SetChild(int A_0, ObjectBinding A_1) {
			operand = A_1;
		}

		internal override void WriteArray(ref FormulaReader.EvalContext A_0, Reference A_1) {
			ᜀ(ref A_0, A_1, operand);
		}

		internal override ObjectBinding Rewrite(NodeRewriter A_0) {
			ObjectBinding rewritten = operand.Rewrite(A_0);
			if (rewritten == operand) {
				return this;
			}
			return A_0.ᜁ(A_0.ᜂ().ᜀ(fxz(), ArgumentIndex(), rewritten, A_0.ᜃ()));
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext A_0, int A_1, ContextFlags A_2, bool A_3 = false) {
			return ObjectBinding.ᜀ(ᜏ()) & operand.GetValueFlags(ref A_0, A_1, A_2, false);
		}

		internal override void Resolve(FormulaReader A_0) {
			ᜀ(A_0, NodeFlags.ᜈ | NodeFlags.ᜏ, operand);
		}

		internal override void Traverse(ref FormulaReader.EvalContext A_0) {
			A_0.ᜀ((ObjectBinding)this);
			operand.Traverse(ref A_0);
		}

		internal override void ClearCache() {
			operand.ClearCache();
		}
	}

	internal sealed class TruncateNode : UnaryNode {
		internal TruncateNode(FormulaContextHolder.FunctionContext A_0, ObjectBinding A_1)
			: base(A_0, NodeFlags.ᜈ | NodeFlags.ᜏ, A_1) {
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return 99;
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext A_0, Reference A_1) {
			((ChangeTracker)A_1).ᜁ(A_0.ᜀ(operand.GetNumber(ref A_0)));
		}

		internal override void WriteNumberTo(ref FormulaReader.EvalContext A_0, Reference A_1, ChangeTracker A_2) {
			A_2.ᜁ(A_0.ᜀ(A_1.ᜐ(ref A_0)));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext A_0, ref SheetObject.ResultWriter A_1) {
			A_1.ᜀ(ref A_0, A_0.ᜀ(operand.GetNumber(ref A_0)));
		}

		internal override double GetNumber(ref FormulaReader.EvalContext A_0) {
			return A_0.ᜀ(operand.GetNumber(ref A_0));
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext A_0) {
			A_0.hay.ᜀ(A_0.ᜀ(operand.GetNumber(ref A_0)));
		}
	}

	internal sealed class RoundNode : UnaryNode {
		internal RoundNode(FormulaContextHolder.FunctionContext A_0, ObjectBinding A_1)
			: base(A_0, NodeFlags.ᜈ | NodeFlags.ᜏ, A_1) {
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return 233;
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext A_0, Reference A_1) {
			((ChangeTracker)A_1).ᜁ(A_0.ᜁ(operand.GetNumber(ref A_0)));
		}

		internal override void WriteNumberTo(ref FormulaReader.EvalContext A_0, Reference A_1, ChangeTracker A_2) {
			A_2.ᜁ(A_0.ᜁ(A_1.ᜐ(ref A_0)));
		}

		internal override void WriteValue(ref FormulaReader.EvalContext A_0, ref SheetObject.ResultWriter A_1) {
			A_1.ᜀ(ref A_0, A_0.ᜁ(operand.GetNumber(ref A_0)));
		}

		internal override double GetNumber(ref FormulaReader.EvalContext A_0) {
			return A_0.ᜁ(operand.GetNumber(ref A_0));
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext A_0) {
			A_0.hay.ᜀ(A_0.ᜁ(operand.GetNumber(ref A_0)));
		}
	}

	internal class CustomFunctionNode : FunctionCallBase {
		private FormulaReader host;

		private SpreadsheetGear.CustomFunctions.Function function;

		internal CustomFunctionNode(FormulaReader A_0, FormulaContextHolder.FunctionContext A_1, ObjectBinding[] A_2, ObjectBinding A_3)
			: base(A_0, A_1, FindFunctionFlags(A_2, A_3), A_2, A_3) {
			host = A_0;
			// Runs after the base constructor, which already has the flags that FindFunctionFlags
			// built from the same chain.
			ResolveFunction();
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext A_0, Reference A_1) {
			InvokeFunction(ref A_0, A_1, A_2: false);
		}

		internal override void WriteArray(ref FormulaReader.EvalContext A_0, Reference A_1) {
			InvokeFunction(ref A_0, A_1, A_2: true);
		}

		internal override void WriteError(ref FormulaReader.EvalContext A_0, int A_1, ChangeTracker A_2) {
			if (function != null) {
				A_0.ᜀ(this, function, A_1, ᜎ(), A_2);
			} else {
				A_2.ᜁ(ref A_0, ValueError.Name);
			}
		}

		internal void ResolveFunction() {
			ResolveFunction(fqb);
		}

		/// <summary>
		/// Walks down first children until it reaches a CellRefNode or AreaRefNode; there is no
		/// other exit from the loop.
		/// </summary>
		internal void ResolveFunction(ObjectBinding A_0) {
			while (true) {
				CellRefNode cellRef = A_0 as CellRefNode;
				if (cellRef != null) {
					function = cellRef.ᜆ();
					return;
				}
				AreaRefNode areaRef = A_0 as AreaRefNode;
				if (areaRef != null) {
					function = areaRef.ᜄ();
					return;
				}
				A_0 = A_0.GetChild(0);
			}
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext A_0, int A_1, ContextFlags A_2, bool A_3 = false) {
			ValueFlags flags = ValueFlags.ᜁ | ValueFlags.ᜂ;
			if (function != null) {
				SpreadsheetGear.CustomFunctions.Volatility volatility = function.Volatility;
				// A volatility of 0 keeps ᜁ|ᜂ; any other value takes the flags from the context.
				if (volatility != 0) {
					flags = A_0.ᜄ(A_0.hea().elo);
				}
			}
			return flags & base.GetValueFlags(ref A_0, A_1, A_2, false);
		}

		internal override void Resolve(FormulaReader A_0) {
			ResolveFunction();
			if (function != null) {
				ᜀ(A_0, BuildFlags(children, (fqb.ᜏ() & NodeFlags.ᜄ) != 0, function), children);
			} else {
				ᜁ(A_0, BuildFlags(children, (fqb.ᜏ() & NodeFlags.ᜄ) != 0, null));
			}
		}

		private static NodeFlags BuildFlags(ObjectBinding[] A_0, bool A_1, SpreadsheetGear.CustomFunctions.Function A_2) {
			// Flags used when no function is found. If any child has ᜄ, ᜄ is set on the result as
			// well.
			NodeFlags flags = NodeFlags.ᜃ | NodeFlags.ᜇ | NodeFlags.ᜋ;
			for (int i = 0; i < A_0.Length; i++) {
				if ((A_0[i].ᜏ() & NodeFlags.ᜄ) != 0) {
					A_1 = true;
					break;
				}
			}
			if (A_2 != null) {
				// ᜇ for a call with no arguments, ᜏ otherwise; return types not listed below add
				// no flag.
				flags = NodeFlags.ᜃ | ((A_0.Length == 0) ? NodeFlags.ᜇ : NodeFlags.ᜏ);
				SpreadsheetGear.CustomFunctions.Volatility volatility = A_2.Volatility;
				if (volatility != 0) {
					flags |= ((volatility == SpreadsheetGear.CustomFunctions.Volatility.VolatileEveryInstance) ? (NodeFlags.ᜅ | NodeFlags.ᜎ | NodeFlags.ᜏ) : (NodeFlags.ᜆ | NodeFlags.ᜎ | NodeFlags.ᜏ));
				}
				switch (A_2.ReturnType) {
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
			if (A_1) {
				flags |= NodeFlags.ᜄ;
			}
			return flags;
		}

		private static NodeFlags FindFunctionFlags(ObjectBinding[] A_0, ObjectBinding A_1) {
			while (true) {
				CellRefNode cellRef = A_1 as CellRefNode;
				if (cellRef != null) {
					return BuildFlags(A_0, (cellRef.ᜏ() & NodeFlags.ᜄ) != 0, cellRef.ᜆ());
				}
				AreaRefNode areaRef = A_1 as AreaRefNode;
				if (areaRef != null) {
					return BuildFlags(A_0, (areaRef.ᜏ() & NodeFlags.ᜄ) != 0, areaRef.ᜄ());
				}
				A_1 = A_1.GetChild(0);
			}
		}

		private void InvokeFunction(ref FormulaReader.EvalContext A_0, Reference A_1, bool A_2) {
			// An unresolved function or a context already in error gives ValueError.Name.
			if (function == null || A_0.hek()) {
				((ChangeTracker)A_1).ᜁ(ref A_0, ValueError.Name);
				return;
			}
			int num = 0;
			int num2 = A_0.ᜫ();
			ValueError valueError = ValueError.None;
			for (int i = 0; i < ᜎ(); i++) {
				// The first argument reuses A_1 when A_1 is the current slot; every other argument
				// gets a new one from hfa, counted in num.
				if (i != 0 || A_1 != A_0.ᜎ()) {
					A_0.hfa();
					num++;
				}
				Reference argument = A_0.ᜎ();
				if (!A_2) {
					children[i].WriteNumber(ref A_0, argument);
				} else {
					children[i].WriteArray(ref A_0, argument);
				}
				if (A_0.hek()) {
					// Only the first argument error is kept and reported.
					if (valueError == ValueError.None) {
						valueError = A_0.hed();
					}
					argument.ᜥ(ref A_0);
					A_0.ᜯ();
				}
			}
			if (valueError != 0) {
				A_0.ᜀ(valueError);
			}
			WriteError(ref A_0, num2, A_1);
			// The result is copied back into A_1 only when every argument had its own slot.
			// Example: 3 arguments with the first written into A_1 give num 2, so no copy is made.
			if (num == ᜎ() && num != 0) {
				A_1.ᜀ(ref A_0, A_0.ᜨ()[num2], false);
			}
			// The same count of hfa calls is passed to ᜆ.
			A_0.ᜆ(num);
		}
	}

	internal sealed partial class SequenceNode : ChildListNode {
		internal SequenceNode(FormulaContextHolder.FunctionContext A_0, ObjectBinding[] A_1)
			: base(A_0, NodeFlags.ᜉ | NodeFlags.ᜏ, A_1, 219) {
		}

		internal override void WriteNumber(ref FormulaReader.EvalContext A_0, Reference A_1) {
			WriteFormat(ref A_0, ref A_1.fww);
			A_1.fxh();
		}

		internal override void WriteError(ref FormulaReader.EvalContext A_0, int A_1, ChangeTracker A_2) {
			int num = A_0.ᜨ()[A_1].ᜠ(ref A_0);
			int num2 = A_0.ᜨ()[A_1 + 1].ᜠ(ref A_0);
			int mode = 1;
			bool enabled = true;
			// The buffer is cleared first because the fifth argument writes into it before ᜀ is
			// called.
			A_2.fww.ᜅ(0);
			// An optional argument is read only when all earlier ones are present; without a third
			// argument mode stays 1, and without a fourth enabled stays true.
			if (ᜎ() >= 3) {
				mode = ((ChangeTracker)A_0.ᜨ()[A_1 + 2]).ᜀ(ref A_0, 1, 4, 1);
				if (ᜎ() >= 4) {
					enabled = A_0.ᜨ()[A_1 + 3].ᜄ(ref A_0, true);
					if (ᜎ() >= 5) {
						A_0.ᜨ()[A_1 + 4].ᜃ(ref A_0, ref A_2.fww);
					}
				}
			}
			ᜀ(ref A_0, num, num2, mode, enabled, ref A_2.fww);
			A_2.fxh();
		}

		internal override void WriteValue(ref FormulaReader.EvalContext A_0, ref SheetObject.ResultWriter A_1) {
			// The scratch slot from hfa holds the text only until it is handed to the writer; hew
			// follows.
			A_0.hfa();
			Reference scratch = A_0.ᜎ();
			WriteFormat(ref A_0, ref scratch.fww);
			A_0.ᜀ(ref A_1, ref scratch.fww);
			A_0.hew();
		}

		internal override void WriteFormat(ref FormulaReader.EvalContext A_0, ref CharBuffer A_1) {
			// Needs at least two children; the first two are always read.
			int num = children[0].__n0aa1649a85ae58c783e44402(ref A_0);
			int num2 = children[1].__n0aa1649a85ae58c783e44402(ref A_0);
			int mode = 1;
			bool enabled = true;
			A_1.ᜅ(0);
			if (ᜎ() >= 3) {
				mode = children[2].__n8730cabbe881fdfb13a99009(ref A_0, 1, 4, 1);
				if (ᜎ() >= 4) {
					enabled = children[3].__naf4886a34f48b04404adf0af(ref A_0, true);
					if (ᜎ() >= 5) {
						children[4].WriteFormat(ref A_0, ref A_1);
					}
				}
			}
			ᜀ(ref A_0, num, num2, mode, enabled, ref A_1);
		}
	}
}
