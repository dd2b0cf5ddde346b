/*
 * Caches an evaluated result in front of an inner formula node and forwards everything else to
 * that node. Each evaluation override asks ComputeCacheId whether the cached entry still matches
 * the context. When it does and cachedId has not changed since, the answer comes from the held
 * reference, or from cachedValue when no reference is held; otherwise the base implementation
 * evaluates. Formula text, syntax, tokens, traversal and value flags go straight to inner, while
 * ClearCache, ResetSerial and Resolve change the fields the cache test reads. ChildListNode keeps
 * a child array for multi-argument nodes and combines the children's flags.
 */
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
		/// A nonzero id only opens the cached path; IsCachedId rereads cachedId, and if it no
		/// longer equals num the call falls through to base.CompareTo. A held reference takes
		/// precedence over cachedValue.
		/// </summary>
		internal override int CompareTo(ref FormulaReader.EvalContext context, Reference other) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double cellValue = cachedValue;
					if (IsCachedId(num)) {
						// The comparison is made from other's side, so the result is negated to keep
						// the order of this node against other.
						return -other.ᜀ(ref context, ref cellValue);
					}
				} else if (IsCachedId(num) && other.ᜭ()) {
					// The cached reference is used only when other.ᜭ() also holds; otherwise the
					// base path compares.
					return cachedReference.ᜀ(ref context, other);
				}
			}
			return base.CompareTo(ref context, other);
		}

		internal override int Sign(ref FormulaReader.EvalContext context) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double num2 = cachedValue;
					if (IsCachedId(num)) {
						if (num2 > 0.0) {
							return 1;
						}
						if (num2 < 0.0) {
							return -1;
						}
						// Reached for 0.0, -0.0 and NaN, since NaN fails both comparisons above.
						return 0;
					}
				} else if (IsCachedId(num) && cachedReference.ᜭ()) {
					return cachedReference.ᜄ(ref context);
				}
			}
			return base.Sign(ref context);
		}

		internal override void WriteValue(ref FormulaReader.EvalContext context, ref SheetObject.ResultWriter writer) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double num2 = cachedValue;
					if (IsCachedId(num)) {
						writer.ᜁ(ref context, num2);
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.ᜀ(ref context, ref writer);
					return;
				}
			}
			base.WriteValue(ref context, ref writer);
		}

		internal override void StoreResult(ref FormulaReader.EvalContext context) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double num2 = cachedValue;
					if (IsCachedId(num)) {
						context.hea(num2);
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.ᜇ(ref context);
					return;
				}
			}
			base.StoreResult(ref context);
		}

		internal override bool IsTrue(ref FormulaReader.EvalContext context) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				// The value is read before IsCachedId checks the id, so a value read while
				// cachedId changes is dropped and base.IsTrue answers. A cached number counts as
				// true when nonzero, and NaN also counts as true because NaN != 0.0.
				bool flag = (cachedReference == null) ? (cachedValue != 0.0) : cachedReference.ᜍ(ref context);
				if (IsCachedId(num)) {
					return flag;
				}
			}
			return base.IsTrue(ref context);
		}

		internal override double GetNumber(ref FormulaReader.EvalContext context) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				// Takes the held reference's number when one is held, else cachedValue; the value
				// is used only if cachedId still equals num.
				double num2 = cachedReference?.ᜐ(ref context) ?? cachedValue;
				if (IsCachedId(num)) {
					return num2;
				}
			}
			return base.GetNumber(ref context);
		}

		internal override void WriteToStack(ref FormulaReader.EvalContext context) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double d = cachedValue;
					if (IsCachedId(num)) {
						context.hay.ᜀ(d);
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.gch(ref context);
					return;
				}
			}
			base.WriteToStack(ref context);
		}

		internal override void WriteFormat(ref FormulaReader.EvalContext context, ref CharBuffer buffer) {
			int num = ComputeCacheId(ref context, false);
			if (num != 0) {
				Reference cachedReference = reference;
				if (cachedReference == null) {
					double d = cachedValue;
					if (IsCachedId(num)) {
						buffer.ᜅ(0);
						buffer.ᜀ(d, 15, context.ᜟ());
						return;
					}
				} else if (IsCachedId(num)) {
					cachedReference.ᜃ(ref context, ref buffer);
					return;
				}
			}
			base.WriteFormat(ref context, ref buffer);
		}

		internal override ObjectBinding Rewrite(NodeRewriter rewriter) {
			ObjectBinding rewritten = inner.Rewrite(rewriter);
			// The mask keeps three flags: the wrapper survives only when ᜆ and ᜏ are set and ᜅ is
			// clear. For any other mix, such as ᜅ set, the rewritten inner node is returned
			// unwrapped.
			if ((rewritten.ᜏ() & (NodeFlags.ᜅ | NodeFlags.ᜆ | NodeFlags.ᜏ)) != (NodeFlags.ᜆ | NodeFlags.ᜏ)) {
				return rewritten;
			}
			// An unchanged inner node reuses this wrapper unless fxx() holds, in which case a new
			// wrapper is built and passed through rewriter.ᜁ.
			if (rewritten == inner && !fxx()) {
				return this;
			}
			return rewriter.ᜁ(new CachedReferenceNode(rewritten));
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext context, int index, ContextFlags contextFlags, bool nested = false) {
			// Always passes false for the last argument, whatever nested was.
			return inner.GetValueFlags(ref context, index, contextFlags, false);
		}

		internal override void Resolve(FormulaReader reader) {
			// reader.ᜄ and reader.ᜀ bracket the resolution when ᜃ is set; the second test reads
			// the flags after they are updated below.
			if ((ᜏ() & NodeFlags.ᜃ) != 0) {
				reader.ᜄ((ObjectBinding)this);
			}
			ᜏ();
			inner.Resolve(reader);
			// Copies inner's flags onto this node, leaving ᜏ and ᜀ out of the mask.
			ᜁ(reader, inner.ᜏ() & (NodeFlags.ᜁ | NodeFlags.ᜂ | NodeFlags.ᜃ | NodeFlags.ᜄ | NodeFlags.ᜅ | NodeFlags.ᜆ | NodeFlags.ᜇ | NodeFlags.ᜈ | NodeFlags.ᜉ | NodeFlags.ᜊ | NodeFlags.ᜋ | NodeFlags.ᜌ | NodeFlags.ᜍ | NodeFlags.ᜎ | NodeFlags.ᜐ));
			// A dirtyState of -1 makes the OR in ComputeCacheId negative on every call, so it
			// returns 0 and nodes flagged ᜅ never answer from the cache.
			dirtyState = 0;
			if ((ᜏ() & NodeFlags.ᜅ) != 0) {
				dirtyState = -1;
			}
			if ((ᜏ() & NodeFlags.ᜃ) != 0) {
				reader.ᜀ((ObjectBinding)this);
			}
		}

		internal override void Traverse(ref FormulaReader.EvalContext context) {
			inner.Traverse(ref context);
		}

		/// <summary>
		/// Zeroing cachedSerial makes the serial difference in ComputeCacheId negative whenever
		/// context.hck.ᜢ() is positive, so the next evaluation misses the cache. inner's caches are
		/// cleared too.
		/// </summary>
		internal override void ClearCache() {
			cachedSerial = 0;
			inner.ClearCache();
		}

		/// <summary>
		/// Same reset as ClearCache, but inner is left untouched.
		/// </summary>
		internal void ResetSerial() {
			cachedSerial = 0;
		}

		internal override void WriteFormula(ref FormulaReader.EvalContext context, ObjectBinding parent, ref CharBuffer buffer) {
			inner.WriteFormula(ref context, parent, ref buffer);
		}

		internal override void WriteSyntax(ref FormulaReader.EvalContext context) {
			inner.WriteSyntax(ref context);
		}

		internal override void WriteTokens(ref FormulaReader.EvalContext context, NodeVisitor visitor) {
			inner.WriteTokens(ref context, visitor);
		}

		[Conditional("DEBUG")]
		private void ValidateState(ref FormulaReader.EvalContext context) {
		}

		[Conditional("DEBUG")]
		private void TraceState(ref FormulaReader.EvalContext context, bool flag) {
		}

		/// <summary>
		/// Rereads cachedId after global::ᜏ.ᜁ(), so an id captured earlier by ComputeCacheId
		/// matches only if the field is unchanged.
		/// </summary>
		private bool IsCachedId(int id) {
			global::ᜏ.ᜁ();
			if (id == cachedId) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns cachedId when the cache fits context and 0 otherwise, so a cachedId of 0 never
		/// hits. The OR of the terms is non-negative only when each term is: cachedSerial -
		/// context.hck.ᜢ(), the sheet's hui() and huj() minus the stored ValueKind and ResultKind,
		/// dirtyState and cachedId. Example: cachedSerial 5 against a serial of 7 gives -2, the OR
		/// is negative and 0 is returned. calcFlag and sheetFlag must also match exactly.
		/// </summary>
		private int ComputeCacheId(ref FormulaReader.EvalContext context, bool expectedCalcFlag) {
			int num = cachedId;
			global::ᜏ.ᜁ();
			int num2 = dirtyState;
			SheetInfo sheetInfo = context.ᜌ();
			if (((cachedSerial - context.hck.ᜢ()) | ((int)sheetInfo.hui() - (int)ValueKind()) | ((int)sheetInfo.huj() - (int)ResultKind()) | num2 | num) >= 0 && calcFlag == expectedCalcFlag && sheetFlag == context.ᝄ()) {
				return num;
			}
			return 0;
		}

		/// <summary>
		/// ValueKind and ResultKind are stored as bytes and are cast to and from CellValueKind by
		/// these accessors.
		/// </summary>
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
		/// <summary>
		/// The caller's array is stored as is, so SetChild writes into that same array.
		/// </summary>
		protected readonly ObjectBinding[] children;

		protected readonly short childCount;

		/// <summary>
		/// With argumentIndex of 255 and ᜋ set, the flags start at ᜀ instead of the union of the child flags.
		/// </summary>
		internal ChildListNode(FormulaContextHolder.FunctionContext op, NodeFlags flags, ObjectBinding[] childNodes, int argumentIndex)
			: base(op, flags, (argumentIndex == 255 && (flags & NodeFlags.ᜋ) != 0) ? NodeFlags.ᜀ : CombineFlags(childNodes), childNodes.Length) {
			children = childNodes;
			// This holds the argumentIndex that ArgumentIndex returns, not the number of children, and it
			// must fit in a short.
			childCount = (short)argumentIndex;
		}

		[SpecialName]
		internal override ObjectBinding GetChild(int index) {
			return children[index];
		}

		[SpecialName]
		internal override void SetChild(int index, ObjectBinding child) {
			children[index] = child;
		}

		[SpecialName]
		internal override int ArgumentIndex() {
			return childCount;
		}

		internal override ValueFlags GetValueFlags(ref FormulaReader.EvalContext context, int index, ContextFlags contextFlags, bool nested = false) {
			// Starts from this node's own flags through ObjectBinding.ᜀ and ANDs in each child's,
			// so any child lacking a flag removes it. When ᜎ() is 0, the node's own flags are
			// returned unchanged.
			ValueFlags flags = ObjectBinding.ᜀ(ᜏ());
			for (int i = 0; i < ᜎ(); i++) {
				flags &= children[i].GetValueFlags(ref context, index, contextFlags, false);
			}
			return flags;
		}

		/// <summary>
		/// Only the child at index overrideIndex gets context overrideFlags; if overrideIndex is out of range, every child gets
		/// contextFlags.
		/// </summary>
		internal ValueFlags GetValueFlagsWithOverride(ref FormulaReader.EvalContext context, int index, ContextFlags contextFlags, int overrideIndex, ContextFlags overrideFlags) {
			ValueFlags flags = ObjectBinding.ᜀ(ᜏ());
			for (int i = 0; i < ᜎ(); i++) {
				flags &= children[i].GetValueFlags(ref context, index, (i == overrideIndex) ? overrideFlags : contextFlags, false);
			}
			return flags;
		}

		internal override void WriteArray(ref FormulaReader.EvalContext context, Reference result) {
			ᜀ(ref context, result, children);
		}

		internal override ObjectBinding Rewrite(NodeRewriter rewriter) {
			// rewriter.ᜀ returns the same array when no child changed, which keeps this node.
			// Otherwise rewriter.ᜂ() builds a new node with the same fxz() and ArgumentIndex()
			// over the new array.
			ObjectBinding[] rewritten = rewriter.ᜀ(children);
			if (rewritten == children) {
				return this;
			}
			return rewriter.ᜁ(rewriter.ᜂ().ᜀ(fxz(), ArgumentIndex(), rewritten, rewriter.ᜅ(), rewriter.ᜃ()));
		}

		internal override void Resolve(FormulaReader reader) {
			ᜀ(reader, NodeFlags.ᜈ | NodeFlags.ᜏ, children);
		}

		/// <summary>
		/// Visits this node first, then its children from the last index down to 0.
		/// </summary>
		internal override void Traverse(ref FormulaReader.EvalContext context) {
			context.ᜀ((ObjectBinding)this);
			int index = ᜎ();
			while (index-- > 0) {
				children[index].Traverse(ref context);
			}
		}

		/// <summary>
		/// Walks the whole children array, not only the first ᜎ() entries that the other loops use.
		/// </summary>
		internal override void ClearCache() {
			foreach (ObjectBinding child in children) {
				child.ClearCache();
			}
		}

		internal virtual bool IsVolatile() {
			return false;
		}

		/// <summary>
		/// ORs the flags of every node, starting from ᜀ; an empty array yields ᜀ.
		/// </summary>
		private static NodeFlags CombineFlags(ObjectBinding[] nodes) {
			NodeFlags flags = NodeFlags.ᜀ;
			for (int i = 0; i < nodes.Length; i++) {
				flags |= nodes[i].ᜏ();
			}
			return flags;
		}
	}
}
