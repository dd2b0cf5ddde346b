using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Windows;

internal partial class SheetModel {
	internal sealed partial class CachedReferenceNode : ObjectBinding {
		/// <summary>
		/// When the cache is valid, compare using the cached number or reference; otherwise fall
		/// through to full evaluation.
		/// </summary>
		internal override int CompareTo(ref FormulaReader.EvalContext A_0, Reference A_1) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double cellValue = cachedValue;
					if (IsCachedId(num)) {
						// The comparison is made from A_1's side, so the result is negated to keep
						// the order of this node against A_1.
						return -A_1.ᜀ(ref A_0, ref cellValue);
					}
				} else if (IsCachedId(num) && A_1.ᜭ()) {
					// The cached reference is used only when A_1.ᜭ() also holds; otherwise the
					// base path compares.
					return cachedReference.ᜀ(ref A_0, A_1);
				}
			}
			return base.CompareTo(ref A_0, A_1);
		}

		internal override int Sign(ref FormulaReader.EvalContext A_0) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					// The id is checked again after the cached fields are read, so a value is used
					// only if the id still matches; if not, the base path recomputes.
					double num2 = cachedValue;
					if (IsCachedId(num)) {
						if (num2 > 0.0) {
							return 1;
						}
						if (num2 < 0.0) {
							return -1;
						}
						return 0;
					}
				} else if (IsCachedId(num) && cachedReference.ᜭ()) {
					return cachedReference.ᜄ(ref A_0);
				}
			}
			return base.Sign(ref A_0);
		}

		internal override void WriteValue(ref FormulaReader.EvalContext A_0, ref SheetObject.ResultWriter A_1) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double num2 = cachedValue;
					if (IsCachedId(num)) {
						A_1.ᜁ(ref A_0, num2);
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.ᜀ(ref A_0, ref A_1);
					return;
				}
			}
			base.WriteValue(ref A_0, ref A_1);
		}

		internal override void StoreResult(ref FormulaReader.EvalContext A_0) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double num2 = cachedValue;
					if (IsCachedId(num)) {
						A_0.hea(num2);
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.ᜇ(ref A_0);
					return;
				}
			}
			base.StoreResult(ref A_0);
		}

		internal override bool IsTrue(ref FormulaReader.EvalContext A_0) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				// Read the value first and test the id after, as in the other overrides, so a
				// value read during a change is discarded.
				bool flag = (cachedReference == null) ? (cachedValue != 0.0) : cachedReference.ᜍ(ref A_0);
				if (IsCachedId(num)) {
					return flag;
				}
			}
			return base.IsTrue(ref A_0);
		}

		internal override double GetNumber(ref FormulaReader.EvalContext A_0) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				double num2 = cachedReference?.ᜐ(ref A_0) ?? cachedValue;
				if (IsCachedId(num)) {
					return num2;
				}
			}
			return base.GetNumber(ref A_0);
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext A_0) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double d = cachedValue;
					if (IsCachedId(num)) {
						A_0.hay.ᜀ(d);
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.gch(ref A_0);
					return;
				}
			}
			base.WriteToStack(ref A_0);
		}

		internal override void WriteFormat(ref FormulaReader.EvalContext A_0, ref CharBuffer A_1) {
			int num = ComputeCacheId(ref A_0, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double d = cachedValue;
					if (IsCachedId(num)) {
						A_1.ᜅ(0);
						A_1.ᜀ(d, 15, A_0.ᜟ());
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.ᜃ(ref A_0, ref A_1);
					return;
				}
			}
			base.WriteFormat(ref A_0, ref A_1);
		}

		internal override ObjectBinding Rewrite(NodeRewriter A_0) {
			ObjectBinding rewritten = inner.Rewrite(A_0);
			// Keep the cache wrapper only when ᜆ and ᜏ are set and ᜅ is clear; otherwise return
			// the rewritten inner node without it.
			if ((rewritten.ᜏ() & (NodeFlags.ᜅ | NodeFlags.ᜆ | NodeFlags.ᜏ)) != (NodeFlags.ᜆ | NodeFlags.ᜏ)) {
				return rewritten;
			}
			// Reuse this node when the inner node is unchanged and fxx() is false, so no new
			// wrapper is allocated.
			if (rewritten == inner && !fxx()) {
				return this;
			}
			return A_0.ᜁ(new CachedReferenceNode(rewritten));
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext A_0, int A_1, ContextFlags A_2, bool A_3 = false) {
			// Always passes false for the last argument, whatever A_3 was.
			return inner.GetValueFlags(ref A_0, A_1, A_2, false);
		}

		internal override void Resolve(FormulaReader A_0) {
			if ((ᜏ() & NodeFlags.ᜃ) != 0) {
				A_0.ᜄ((ObjectBinding)this);
			}
			ᜏ();
			inner.Resolve(A_0);
			ᜁ(A_0, inner.ᜏ() & (NodeFlags.ᜁ | NodeFlags.ᜂ | NodeFlags.ᜃ | NodeFlags.ᜄ | NodeFlags.ᜅ | NodeFlags.ᜆ | NodeFlags.ᜇ | NodeFlags.ᜈ | NodeFlags.ᜉ | NodeFlags.ᜊ | NodeFlags.ᜋ | NodeFlags.ᜌ | NodeFlags.ᜍ | NodeFlags.ᜎ | NodeFlags.ᜐ));
			// Each resolve resets the state; -1 sets the sign bit, so ComputeCacheId then always
			// misses and a node with ᜅ is never served from cache.
			dirtyState = 0;
			if ((ᜏ() & NodeFlags.ᜅ) != 0) {
				dirtyState = -1;
			}
			if ((ᜏ() & NodeFlags.ᜃ) != 0) {
				A_0.ᜀ((ObjectBinding)this);
			}
		}

		internal override void Traverse(ref FormulaReader.EvalContext A_0) {
			inner.Traverse(ref A_0);
		}

		internal override void ClearCache() {
			// A zero serial fails the serial test in ComputeCacheId whenever the context serial is
			// positive, so the next read recomputes.
			cachedSerial = 0;
			inner.ClearCache();
		}

		internal void ResetSerial() {
			cachedSerial = 0;
		}

		internal override void WriteFormula(ref FormulaReader.EvalContext A_0, ObjectBinding A_1, ref CharBuffer A_2) {
			inner.WriteFormula(ref A_0, A_1, ref A_2);
		}

		internal override void WriteSyntax(ref FormulaReader.EvalContext A_0) {
			inner.WriteSyntax(ref A_0);
		}

		internal override void WriteTokens(ref FormulaReader.EvalContext A_0, NodeVisitor A_1) {
			inner.WriteTokens(ref A_0, A_1);
		}

		[Conditional("DEBUG")]
		private void ValidateState(ref FormulaReader.EvalContext A_0) {
		}

		[Conditional("DEBUG")]
		private void TraceState(ref FormulaReader.EvalContext A_0, bool A_1) {
		}

		private bool IsCachedId(int A_0) {
			global::ᜏ.ᜁ();
			if (A_0 == cachedId) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns cachedId when the cache is usable and 0 otherwise; every caller treats 0 as
		/// "evaluate normally".
		/// </summary>
		private int ComputeCacheId(ref FormulaReader.EvalContext A_0, bool A_1) {
			int num = cachedId;
			global::ᜏ.ᜁ();
			int num2 = dirtyState;
			SheetInfo sheetInfo = A_0.ᜌ();
			// The OR is negative if any term is negative, so one sign test covers all five rules:
			// serial not behind, both kind bytes not behind, dirtyState not -1, cachedId not
			// negative. Example: serial 5 against 7 gives -2, so it misses.
			if (((cachedSerial - A_0.hck.ᜢ()) | ((int)sheetInfo.hui() - (int)ValueKind()) | ((int)sheetInfo.huj() - (int)ResultKind()) | num2 | num) >= 0 && calcFlag == A_1 && sheetFlag == A_0.ᝄ()) {
				return num;
			}
			return 0;
		}

		[SpecialName]
		private CellValueKind ValueKind() {
			return (CellValueKind)valueKind;
		}

		[SpecialName]
		private void ValueKind(CellValueKind value) {
			valueKind = (byte)value;
		}

		[SpecialName]
		private CellValueKind ResultKind() {
			return (CellValueKind)resultKind;
		}

		[SpecialName]
		private void ResultKind(CellValueKind value) {
			resultKind = (byte)value;
		}
	}

	[DefaultMember("Item")]
	internal abstract class ChildListNode : ExpressionNode {
		protected readonly ObjectBinding[] children;

		protected readonly short childCount;

		/// <summary>
		/// With A_3 of 255 and ᜋ set, the flags start at ᜀ instead of the union of the child flags.
		/// </summary>
		internal ChildListNode(FormulaContextHolder.FunctionContext A_0, NodeFlags A_1, ObjectBinding[] A_2, int A_3)
			: base(A_0, A_1, (A_3 == 255 && (A_1 & NodeFlags.ᜋ) != 0) ? NodeFlags.ᜀ : CombineFlags(A_2), A_2.Length) {
			children = A_2;
			// This holds the A_3 id that ArgumentIndex returns, not the number of children, and it
			// must fit in a short.
			childCount = (short)A_3;
		}

		[SpecialName]
		internal override ObjectBinding GetChild(int A_0) {
			return children[A_0];
		}

		[SpecialName]
		internal override void SetChild(int A_0, ObjectBinding A_1) {
			children[A_0] = A_1;
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return childCount;
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext A_0, int A_1, ContextFlags A_2, bool A_3 = false) {
			ValueFlags flags = ObjectBinding.ᜀ(ᜏ());
			// The node's own flags are narrowed by each child's flags; the loop runs to ᜎ(), not
			// to children.Length.
			for (int i = 0; i < ᜎ(); i++) {
				flags &= children[i].GetValueFlags(ref A_0, A_1, A_2, false);
			}
			return flags;
		}

		/// <summary>
		/// Only the child at index A_3 gets context A_4; if A_3 is out of range, every child gets
		/// A_2.
		/// </summary>
		internal ValueFlags GetValueFlagsWithOverride(ref FormulaReader.EvalContext A_0, int A_1, ContextFlags A_2, int A_3, ContextFlags A_4) {
			ValueFlags flags = ObjectBinding.ᜀ(ᜏ());
			for (int i = 0; i < ᜎ(); i++) {
				flags &= children[i].GetValueFlags(ref A_0, A_1, (i == A_3) ? A_4 : A_2, false);
			}
			return flags;
		}

		internal override void WriteArray(ref FormulaReader.EvalContext A_0, Reference A_1) {
			ᜀ(ref A_0, A_1, children);
		}

		internal override ObjectBinding Rewrite(NodeRewriter A_0) {
			ObjectBinding[] rewritten = A_0.ᜀ(children);
			// Rebuild through the factory only when the rewriter returned a different array; the
			// same array means nothing changed.
			if (rewritten == children) {
				return this;
			}
			return A_0.ᜁ(A_0.ᜂ().ᜀ(fxz(), ArgumentIndex(), rewritten, A_0.ᜅ(), A_0.ᜃ()));
		}

		internal override void Resolve(FormulaReader A_0) {
			ᜀ(A_0, NodeFlags.ᜈ | NodeFlags.ᜏ, children);
		}

		internal override void Traverse(ref FormulaReader.EvalContext A_0) {
			// This node is visited first, then the children in reverse index order.
			A_0.ᜀ((ObjectBinding)this);
			int index = ᜎ();
			while (index-- > 0) {
				children[index].Traverse(ref A_0);
			}
		}

		internal override void ClearCache() {
			foreach (ObjectBinding child in children) {
				child.ClearCache();
			}
		}

		internal virtual bool IsVolatile() {
			return false;
		}

		/// <summary>
		/// An empty array gives ᜀ.
		/// </summary>
		private static NodeFlags CombineFlags(ObjectBinding[] A_0) {
			NodeFlags flags = NodeFlags.ᜀ;
			for (int i = 0; i < A_0.Length; i++) {
				flags |= A_0[i].ᜏ();
			}
			return flags;
		}
	}
}
