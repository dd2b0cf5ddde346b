/*
 * Builds the formula-tree nodes for range references, two kinds of node that give a #REF! error on
 * every evaluation path, array constants, pass-through wrappers, offset scopes, whitespace
 * spacing, boolean literals and text concatenation. Each node overrides the same Argument hooks:
 * PrepareChild and PushOperand fill an IOperand, EvaluateToValue writes into a cell value source,
 * and EvaluateNumber, EvaluateVoid and WriteText give numeric, accumulated or text results.
 * UnaryNode, WrapperNode and SpreadNode hand almost every hook on to inner2, while
 * OffsetExpression rewrites the context's row and column offsets and origin around its inner
 * expression and clears them afterwards. Encode writes a kind tag and a payload to context.Writer,
 * and array items go to context.ExtraWriter. CloneWith returns the same instance unless the
 * RecordContext forces a copy or a child changes, and any new node is registered with that
 * context.
 */
using SpreadsheetGear;

internal partial class BondFunctions
{
	internal partial class ReferenceFunctionCallNode : TextNode
	{
		/// <summary>
		/// Clips the stored bounds into the context's FirstRow/LastRow/FirstColumn/LastColumn
		/// fields, then writes those clipped values rather than the stored fields. If clipping
		/// fails, only a reference error is encoded.
		/// </summary>
		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			context.FirstRow = firstRow;
			context.LastRow = lastRow;
			context.FirstColumn = firstColumn;
			context.LastColumn = lastColumn;
			// Each call gets two fixed bounds, the writer's own limit, the relative flags and the
			// current cell. Because of the short-circuit ||, columns are not clipped at all once
			// the row span fails.
			if (!Argument.TryClipSpan(ref context.FirstRow, ref context.LastRow, 65535, 1048575, context.Writer.RowLimit, this.IsFirstRowRelative(), this.IsLastRowRelative(), context.CurrentRow(), false) || !Argument.TryClipSpan(ref context.FirstColumn, ref context.LastColumn, 255, 16383, (int)context.Writer.ColumnLimit, this.IsFirstColumnRelative(), this.IsLastColumnRelative(), context.CurrentColumn(), false))
			{
				context.EncodeReferenceError(reference);
				return;
			}
			// Record layout: kind, reference, first row, last row, then two column words that
			// carry the relative flags.
			context.Writer.WriteKind(GetNodeKind());
			context.Writer.WriteReference(reference);
			context.Writer.WriteUInt16(context.FirstRow);
			context.Writer.WriteUInt16(context.LastRow);
			// The row words are written raw, so both relative flags live in the column word. Bit
			// 15 (32768) marks a relative row and bit 14 (16384) marks a relative column. For
			// example, column 3 with a relative first row and an absolute first column is written
			// as 3 | 32768 = 32771.
			int num = context.FirstColumn;
			if (this.IsFirstRowRelative())
			{
				num |= 32768;
			}
			if (this.IsFirstColumnRelative())
			{
				num |= 16384;
			}
			context.Writer.WriteUInt16(num);
			num = context.LastColumn;
			if (this.IsLastRowRelative())
			{
				num |= 32768;
			}
			if (this.IsLastColumnRelative())
			{
				num |= 16384;
			}
			context.Writer.WriteUInt16(num);
		}

		/// <summary>
		/// Resolves only when the reference has a record, that record is the same object as its
		/// definition, and the record has a sheet. Every other case yields an error row carrying
		/// Ref.
		/// </summary>
		protected Row ResolveTarget(ref FormulaCompiler.CalcContext context)
		{
			FormulaStore.FormulaRecord record = reference.GetRecord();
			if (record != null && (object)record == (object)reference.GetDefinition())
			{
				BaseSheet sheet = record.GetSheet();
				if (sheet != null)
				{
					return this.ResolveOnSheet(ref context, sheet);
				}
			}
			return BaseSheet.ErrorRow(ref context, ValueError.Ref);
		}

		/// <summary>
		/// Rebuilds the same reference through the compiler with the requested kind and the
		/// factory's result kind, keeping all four bounds and their relative flags.
		/// </summary>
		protected override Argument WithKind(ref FormulaCompiler.ResultFactory factory, CalcKind.NodeKind kind)
		{
			return factory.GetCompiler().CreateReferenceNode(kind, reference, this.FirstRow(), this.IsFirstRowRelative(), this.FirstColumn(), this.IsFirstColumnRelative(), this.LastRow(), this.IsLastRowRelative(), this.LastColumn(), this.IsLastColumnRelative(), factory.GetResultKind());
		}
	}

	internal sealed class ReferenceArrayNode : ReferenceFunctionCallNode
	{
		internal ReferenceArrayNode(ReferenceToken reference, int firstRow, bool firstRowRelative, int firstColumn, bool firstColumnRelative, int lastRow, bool lastRowRelative, int lastColumn, bool lastColumnRelative, global::ResultKind resultKind)
			: base(CalcKind.NodeKind.ReferenceArea, reference, firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind)
		{
		}

		/// <summary>
		/// Writes the resolved row's value into result, so result must be a CellValue2 or the cast
		/// throws.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.ResolveTarget(ref context).WriteValue(ref context, (CellValue2)result);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// A caller that wants a reference gets the base behaviour. Every other caller gets the
			// resolved value, just as PrepareChild does.
			if (context.WantsReference())
			{
				base.PushOperand(ref context, result);
				return;
			}
			this.ResolveTarget(ref context).WriteValue(ref context, (CellValue2)result);
		}
	}

	/// <summary>
	/// Every evaluation hook reports Ref, Format prints the Ref error text, and Encode writes only
	/// the kind and padding.
	/// </summary>
	internal sealed class UnaryMinusNode : NullaryNode
	{
		internal UnaryMinusNode(CalcKind.NodeKind kind)
			: base(kind, FunctionFlags.Bit3 | FunctionFlags.Bit6 | FunctionFlags.Bit10)
		{
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).SetError(ref context, ValueError.Ref);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).SetError(ref context, ValueError.Ref);
		}

		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			target.SetError(context.Owner, ValueError.Ref);
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			context.SetError(ValueError.Ref);
			return 0.0;
		}

		internal override void EvaluateVoid(ref FormulaCompiler.CalcContext context)
		{
			context.SetError(ValueError.Ref);
		}

		/// <summary>
		/// Sets the error and also empties the text, so a caller reading the buffer sees an empty
		/// string.
		/// </summary>
		internal override void WriteText(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			context.SetError(ValueError.Ref);
			text.SetLength(0);
		}

		/// <summary>
		/// The node holds nothing but its kind, so the same instance is shared unless the context
		/// forces a copy.
		/// </summary>
		internal override Argument CloneWith(RecordContext records)
		{
			if (!records.ForceCopy())
			{
				return this;
			}
			return records.Register(new UnaryMinusNode(GetNodeKind()));
		}

		/// <summary>
		/// Re-applies the same flag set the constructor passes to the base.
		/// </summary>
		internal override void Visit(FormulaCompiler compiler)
		{
			this.SetFlags(compiler, FunctionFlags.Bit3 | FunctionFlags.Bit6 | FunctionFlags.Bit10);
		}

		internal override void Format(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable text)
		{
			Argument.BeginFormat(parent, ref text);
			text.Append(context.GetSymbols().ErrorText(ValueError.Ref));
			this.AppendSpacing(ref context, ref text);
			Argument.EndFormat(parent, ref text);
		}

		/// <summary>
		/// Writes the kind followed by eight padding bytes, with no reference payload.
		/// </summary>
		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			context.Writer.WriteKind(GetNodeKind());
			context.Writer.WritePadding(8);
		}
	}

	/// <summary>
	/// Equals answers true for any other node, and the hash comes from the kind alone. Subclasses
	/// with data must therefore add their own checks on top of base.Equals.
	/// </summary>
	internal abstract class NullaryNode : Argument
	{
		internal override bool Equals(Argument other)
		{
			return true;
		}

		public override int GetHashCode()
		{
			return HashOps.Combine((int)GetNodeKind());
		}

		internal NullaryNode(CalcKind.NodeKind kind, FunctionFlags flags)
			: base(kind, flags, 0)
		{
		}
	}

	internal sealed class ReferenceFunctionNode : NullaryNode
	{
		/// <summary>
		/// The reference this node names. Its lifetime is tied to the node by Acquire in
		/// IncrementRefCount and Release in Dispose.
		/// </summary>
		private ReferenceToken target;

		internal override bool Equals(Argument other)
		{
			// Equality also requires the very same target instance. The cast throws if other is a
			// different node type.
			return base.Equals(other) && (object)this.target == (object)((ReferenceFunctionNode)other).target;
		}

		public override int GetHashCode()
		{
			return HashOps.Combine(base.GetHashCode(), this.target.GetBaseHashCode());
		}

		internal ReferenceFunctionNode(CalcKind.NodeKind kind, ReferenceToken target)
			: base(kind, FunctionFlags.Bit3 | FunctionFlags.Bit6 | FunctionFlags.Bit10)
		{
			this.target = target;
		}

		/// <summary>
		/// Acquires the target only when GetVisitCount is still zero, before the base increment.
		/// Dispose mirrors this by releasing after base.Dispose once the count is back to zero, so
		/// the acquire and release stay paired.
		/// </summary>
		internal override void IncrementRefCount()
		{
			if (this.GetVisitCount() == 0u)
			{
				this.target.Acquire();
			}
			base.IncrementRefCount();
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).SetError(ref context, ValueError.Ref);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).SetError(ref context, ValueError.Ref);
		}

		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			target.SetError(context.Owner, ValueError.Ref);
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			context.SetError(ValueError.Ref);
			return 0.0;
		}

		internal override void EvaluateVoid(ref FormulaCompiler.CalcContext context)
		{
			context.SetError(ValueError.Ref);
		}

		internal override void WriteText(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			context.SetError(ValueError.Ref);
			text.SetLength(0);
		}

		internal override ReferenceToken GetTarget()
		{
			return this.target;
		}

		internal override Argument CloneWith(RecordContext records)
		{
			// The mapped target decides reuse: the node is kept only when no copy is forced and
			// mapping returned the same instance.
			ReferenceToken mapped = records.MapReference(this.target);
			if (!records.ForceCopy() && (object)mapped == (object)this.target)
			{
				return this;
			}
			return records.Register(new ReferenceFunctionNode(GetNodeKind(), mapped));
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			this.SetFlags(compiler, FunctionFlags.Bit3 | FunctionFlags.Bit6 | FunctionFlags.Bit10);
		}

		internal override void Dispose(FormulaCompiler compiler)
		{
			base.Dispose(compiler);
			if (this.GetVisitCount() == 0u)
			{
				this.target.Release();
			}
		}

		internal override void Format(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable text)
		{
			Argument.BeginFormat(parent, ref text);
			// Appends the target's name. When AppendName returns true, the Ref error text follows
			// it.
			if (this.target.AppendName(ref context, ref text))
			{
				text.Append(context.GetSymbols().ErrorText(ValueError.Ref));
			}
			this.AppendSpacing(ref context, ref text);
			Argument.EndFormat(parent, ref text);
		}

		/// <summary>
		/// Writes the kind, the target reference and eight padding bytes.
		/// </summary>
		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			context.Writer.WriteKind(GetNodeKind());
			context.Writer.WriteReference(this.target);
			context.Writer.WritePadding(8);
		}
	}

	internal sealed class ArrayNode : Argument
	{
		/// <summary>
		/// The constant's values, shared by every node made from it by WithKind or CloneWith.
		/// </summary>
		private readonly ResultArray block;

		internal override bool Equals(Argument other)
		{
			// Compares contents, not identity, so two separately parsed equal arrays match. The
			// hash follows the same contents.
			ArrayNode arrayNode = (ArrayNode)other;
			return block.ContentEquals(arrayNode.block);
		}

		public override int GetHashCode()
		{
			return HashOps.Combine((int)GetNodeKind(), block.GetContentHash());
		}

		/// <summary>
		/// Flags depend on the kind: Bit5 for ArrayReference and Bit4 for any other kind, as
		/// ResolveFlags shows.
		/// </summary>
		internal ArrayNode(CalcKind.NodeKind kind, ResultArray block)
			: base(kind, ResolveFlags(kind), 0)
		{
			this.block = block;
		}

		/// <summary>
		/// GetArrayValue picks one value from the block for the current context. A null pick
		/// becomes #N/A.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			CellValue2 value = context.GetArrayValue(block);
			if (value != null)
			{
				value.CopyInto(ref context, (CellValue2)result);
				return;
			}
			((CellValue2)result).SetError(ref context, ValueError.NA);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			// The ArrayReference kind, or a caller that wants a reference, receives the whole
			// block through SetArray. Any other case gets the single picked value, or #N/A when
			// there is none.
			if (GetNodeKind() != CalcKind.NodeKind.ArrayReference && !context.WantsReference())
			{
				CellValue2 value = context.GetArrayValue(block);
				if (value != null)
				{
					value.CopyInto(ref context, (CellValue2)result);
					return;
				}
			}
			else
			{
				result.SetArray(block);
				return;
			}
			((CellValue2)result).SetError(ref context, ValueError.NA);
		}

		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			CellValue2 value = context.GetArrayValue(block);
			if (value != null)
			{
				value.CopyToValue(ref context, ref target);
				return;
			}
			context.SetError(ref target, ValueError.NA);
		}

		/// <summary>
		/// Recalculation and EvaluateVoid both act on the whole block rather than on one picked
		/// value.
		/// </summary>
		internal override void Recalculate(ref FormulaCompiler.CalcContext context)
		{
			block.Recalculate(ref context);
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			CellValue2 value = context.GetArrayValue(block);
			if (value != null)
			{
				return value.ToNumber(ref context);
			}
			context.SetError(ValueError.NA);
			return 0.0;
		}

		internal override void EvaluateVoid(ref FormulaCompiler.CalcContext context)
		{
			block.Accumulate(ref context);
		}

		internal override void WriteText(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			CellValue2 value = context.GetArrayValue(block);
			if (value != null)
			{
				value.ToText(ref context, ref text);
				return;
			}
			text.SetLength(0);
			context.SetError(ValueError.NA);
		}

		internal override Argument CloneWith(RecordContext records)
		{
			if (!records.ForceCopy())
			{
				return this;
			}
			return records.Register(new ArrayNode(GetNodeKind(), block));
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			this.SetFlags(compiler, ResolveFlags(GetNodeKind()));
		}

		private static FunctionFlags ResolveFlags(CalcKind.NodeKind kind)
		{
			if (kind != CalcKind.NodeKind.ArrayReference)
			{
				return FunctionFlags.Bit3 | FunctionFlags.Bit4;
			}
			return FunctionFlags.Bit3 | FunctionFlags.Bit5;
		}

		/// <summary>
		/// Formats in row-major order, with column separators inside a row and row separators
		/// between rows. A 2×2 block gives {a,b;c,d} when the symbols use ',' and ';'. The first
		/// item is written before any count check, so the block is expected to have at least one
		/// row and one column.
		/// </summary>
		internal override void Format(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable text)
		{
			Argument.BeginFormat(parent, ref text);
			text.Append('{');
			int row = 0;
			while (true)
			{
				int column = 0;
				while (true)
				{
					block.FormatItem(ref context, row, column, ref text);
					if (++column == block.ColumnCount())
					{
						break;
					}
					text.Append(context.GetSymbols().ColumnSeparator());
				}
				if (++row == block.RowCount())
				{
					break;
				}
				text.Append(context.GetSymbols().RowSeparator());
			}
			text.Append('}');
			this.AppendSpacing(ref context, ref text);
			Argument.EndFormat(parent, ref text);
		}

		/// <summary>
		/// The main stream gets the kind and seven padding bytes. The extra stream gets the column
		/// count minus one as a byte, the row count minus one as a 16-bit word, and then the items
		/// row by row. A 3-row by 2-column block writes 1, then 2, then six items.
		/// </summary>
		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			context.Writer.WriteKind(GetNodeKind());
			context.Writer.WritePadding(7);
			context.ExtraWriter.WriteByte(block.ColumnCount() - 1);
			context.ExtraWriter.WriteUInt16(block.RowCount() - 1);
			for (int i = 0; i < block.RowCount(); i++)
			{
				for (int j = 0; j < block.ColumnCount(); j++)
				{
					block.WriteItem(i, j, ref context.ExtraWriter);
				}
			}
		}

		protected override Argument WithKind(ref FormulaCompiler.ResultFactory factory, CalcKind.NodeKind kind)
		{
			// A new node is made only when the kind actually changes, and it shares the same
			// block.
			if (GetNodeKind() != kind)
			{
				return new ArrayNode(kind, block);
			}
			return this;
		}
	}

	internal sealed class WrapperNode : UnaryNode
	{
		/// <summary>
		/// Equal only when both wrap the very same inner instance. The hash mixes the inner hash
		/// with the constant 29.
		/// </summary>
		internal override bool Equals(Argument other)
		{
			return (object)inner2 == (object)((WrapperNode)other).inner2;
		}

		public override int GetHashCode()
		{
			return HashOps.Combine(inner2.GetHashCode(), 29);
		}

		/// <summary>
		/// Takes its kind from the node it wraps.
		/// </summary>
		internal WrapperNode(Argument inner)
			: base(inner.GetNodeKind(), inner)
		{
		}

		/// <summary>
		/// Routes PrepareChild to the inner node's PushOperand instead of its PrepareChild, so the
		/// wrapper always uses the operand path.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			inner2.PushOperand(ref context, result);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			inner2.PushOperand(ref context, result);
		}

		/// <summary>
		/// Evaluates the inner node into a fresh scratch operand and copies that into target.
		/// PushScratch and PopScratch must stay balanced around the copy.
		/// </summary>
		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			context.PushScratch();
			IOperand scratch = context.CurrentScratch();
			inner2.PushOperand(ref context, scratch);
			scratch.CopyTo(ref context, ref target);
			context.PopScratch();
		}

		internal override Argument CloneWith(RecordContext records)
		{
			// The wrapper is kept when cloning leaves the inner node unchanged. Otherwise a new
			// wrapper around the clone is registered.
			Argument cloned = inner2.CloneWith(records);
			if ((object)cloned == (object)inner2)
			{
				return this;
			}
			return records.Register(new WrapperNode(cloned));
		}
	}

	/// <summary>
	/// Hands every hook on to inner2. GetOperand and SetOperand ignore the index because there is
	/// only one operand.
	/// </summary>
	internal abstract class UnaryNode : Argument
	{
		protected Argument inner2;

		internal override Argument GetOperand(int index)
		{
			return inner2;
		}

		internal override void SetOperand(int index, Argument value)
		{
			// Replacing the operand also takes over its flags, so this node's flags always match
			// its child.
			inner2 = value;
			Flags = value.GetFlags();
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			inner2.PrepareChild(ref context, result);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			inner2.PushOperand(ref context, result);
		}

		internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			inner2.EvaluateInto(ref context, result);
		}

		internal override int EvaluateToInt(ref FormulaCompiler.CalcContext context)
		{
			return inner2.EvaluateToInt(ref context);
		}

		internal override int EvaluateToCount(ref FormulaCompiler.CalcContext context, bool flag)
		{
			return inner2.EvaluateToCount(ref context, flag);
		}

		internal override int GetDouble(ref FormulaCompiler.CalcContext context, ref double value)
		{
			return inner2.GetDouble(ref context, ref value);
		}

		internal override int GetText(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			return inner2.GetText(ref context, ref text);
		}

		internal override int GetOffset(ref FormulaCompiler.CalcContext context, Argument other)
		{
			return inner2.GetOffset(ref context, other);
		}

		internal override int GetOperand(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			return inner2.GetOperand(ref context, operand);
		}

		internal override int GetLength(ref FormulaCompiler.CalcContext context)
		{
			return inner2.GetLength(ref context);
		}

		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			inner2.EvaluateToValue(ref context, ref target);
		}

		internal override void Recalculate(ref FormulaCompiler.CalcContext context)
		{
			inner2.Recalculate(ref context);
		}

		internal override int GetStartIndex(ref FormulaCompiler.CalcContext context)
		{
			return inner2.GetStartIndex(ref context);
		}

		internal override int GetIndexed(ref FormulaCompiler.CalcContext context, int first, int second)
		{
			return inner2.GetIndexed(ref context, first, second);
		}

		internal override int GetIndexedRange(ref FormulaCompiler.CalcContext context, int first, int second, int third)
		{
			return inner2.GetIndexedRange(ref context, first, second, third);
		}

		internal override bool EvaluateBool(ref FormulaCompiler.CalcContext context)
		{
			return inner2.EvaluateBool(ref context);
		}

		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			return inner2.EvaluateNumber(ref context);
		}

		internal override double GetNumberOr(ref FormulaCompiler.CalcContext context, ref double value)
		{
			return inner2.GetNumberOr(ref context, ref value);
		}

		/// <summary>
		/// The incoming flag is dropped, and the inner node is always evaluated with false.
		/// </summary>
		internal override Argument.ResultKinds Evaluate(ref FormulaCompiler.CalcContext context, int index, EvalOptions options, bool flag = false)
		{
			return inner2.Evaluate(ref context, index, options, false);
		}

		internal override void EvaluateVoid(ref FormulaCompiler.CalcContext context)
		{
			inner2.EvaluateVoid(ref context);
		}

		internal override void WriteText(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			inner2.WriteText(ref context, ref text);
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			// The child is visited first so its flags are up to date before they are copied.
			inner2.Visit(compiler);
			Flags = inner2.GetFlags();
		}

		internal override void Begin(ref FormulaCompiler.CalcContext context)
		{
			inner2.Begin(ref context);
		}

		internal override void Reset()
		{
			inner2.Reset();
		}

		internal override void Format(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable text)
		{
			inner2.Format(ref context, parent, ref text);
		}

		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			inner2.Encode(ref context);
		}

		internal override void EncodeSpaced(ref FormulaCompiler.CalcContext context, SpreadNode spacing)
		{
			inner2.EncodeSpaced(ref context, spacing);
		}
	}

	internal sealed class OffsetExpression : Argument
	{
		private Argument inner;

		private CellRange2 range;

		internal byte flag;

		/// <summary>
		/// Invalidates the sheet's cache and copies the source bounds into a new CellRange2. Flags
		/// are the inner node's plus Bit3, with one operand.
		/// </summary>
		internal OffsetExpression(Worksheet sheet, CellRange2 source, Argument inner)
			: base(CalcKind.NodeKind.Offset, inner.GetFlags() | FunctionFlags.Bit3, 1)
		{
			sheet.InvalidateCache();
			range = new CellRange2(source.FirstRow(), source.FirstColumn(), source.LastRow(), source.LastColumn());
			this.inner = inner;
		}

		/// <summary>
		/// Equal only to itself, so two offset scopes are never merged.
		/// </summary>
		internal override bool Equals(Argument other)
		{
			return (object)this == (object)other;
		}

		internal override Argument GetOperand(int index)
		{
			return inner;
		}

		internal override void SetOperand(int index, Argument value)
		{
			inner = value;
		}

		internal bool IsAbsolute()
		{
			return range.IsAbsolute();
		}

		internal override CellRange2 GetConstantValue()
		{
			return range;
		}

		internal override void SetConstantValue(CellRange2 value)
		{
			range = value;
		}

		internal override Argument.EvalFlags GetEvaluationFlags()
		{
			return Argument.EvalFlags.None;
		}

		/// <summary>
		/// Offsets are measured from the current cell to the range's top-left corner. With current
		/// row 10 and first row 4, RowOffset becomes 6 and the origin row 4. Relative mode is on
		/// only for a range that is not absolute.
		/// </summary>
		private void ApplyOffsetX(ref FormulaCompiler.CalcContext context)
		{
			context.RowOffset = context.CurrentRow() - range.FirstRow();
			context.SetOriginRow(range.FirstRow());
			context.ColumnOffset = context.CurrentColumn() - range.FirstColumn();
			context.SetOriginColumn(range.FirstColumn());
			context.SetRelativeMode(!this.IsAbsolute());
		}

		/// <summary>
		/// Same as ApplyOffsetX but measured from the base cell, with relative mode always off.
		/// </summary>
		private void ApplyOffsetY(ref FormulaCompiler.CalcContext context)
		{
			context.RowOffset = context.BaseRow() - range.FirstRow();
			context.SetOriginRow(range.FirstRow());
			context.ColumnOffset = context.BaseColumn() - range.FirstColumn();
			context.SetOriginColumn(range.FirstColumn());
			context.SetRelativeMode(false);
		}

		/// <summary>
		/// Clears the offsets and origin, then sets the origin column back to the base column,
		/// which ClearOffsets does not do.
		/// </summary>
		internal static void ResetState(ref FormulaCompiler.CalcContext context)
		{
			context.ResetOrigin();
			context.RowOffset = 0;
			context.ColumnOffset = 0;
			context.SetOriginColumn(context.BaseColumn());
		}

		/// <summary>
		/// Applies the current-cell offsets and pushes a scratch operand. The caller must finish
		/// with FinishToValue, which pops it.
		/// </summary>
		private IOperand PrepareOperand(ref FormulaCompiler.CalcContext context)
		{
			context.RowOffset = context.CurrentRow() - range.FirstRow();
			context.SetOriginRow(range.FirstRow());
			context.ColumnOffset = context.CurrentColumn() - range.FirstColumn();
			context.SetOriginColumn(range.FirstColumn());
			context.SetRelativeMode(!this.IsAbsolute());
			context.PushScratch();
			return context.CurrentScratch();
		}

		/// <summary>
		/// Copies the scratch result out before popping it, then undoes the offsets exactly as
		/// ResetState does.
		/// </summary>
		internal static void FinishToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			context.CurrentScratch().CopyTo(ref context, ref target);
			context.PopScratch();
			context.ResetOrigin();
			context.RowOffset = 0;
			context.ColumnOffset = 0;
			context.SetOriginColumn(context.BaseColumn());
		}

		internal static void ClearOffsets(ref FormulaCompiler.CalcContext context)
		{
			context.ResetOrigin();
			context.RowOffset = 0;
			context.ColumnOffset = 0;
		}

		/// <summary>
		/// Evaluates the inner node under base-cell offsets, then clears them so later siblings see
		/// no offset.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			this.ApplyOffsetY(ref context);
			inner.PushOperand(ref context, result);
			ClearOffsets(ref context);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			PrepareChild(ref context, result);
		}

		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			inner.PushOperand(ref context, this.PrepareOperand(ref context));
			FinishToValue(ref context, ref target);
		}

		/// <summary>
		/// UseBaseCell selects between base-cell and current-cell offsets before the step is
		/// finished.
		/// </summary>
		internal override void Advance(ref FormulaCompiler.CalcContext context)
		{
			if (context.UseBaseCell)
			{
				this.ApplyOffsetY(ref context);
			}
			else
			{
				this.ApplyOffsetX(ref context);
			}
			context.FinishStep();
		}

		internal override Argument CloneWith(RecordContext records)
		{
			return records.CloneOffset(this);
		}

		/// <summary>
		/// Sets the current-cell offsets, evaluates the inner node, and then zeroes the offsets and
		/// origin before returning its result kinds.
		/// </summary>
		internal override Argument.ResultKinds Evaluate(ref FormulaCompiler.CalcContext context, int index, EvalOptions options, bool flag)
		{
			context.RowOffset = context.CurrentRow() - range.FirstRow();
			context.SetOriginRow(range.FirstRow());
			context.ColumnOffset = context.CurrentColumn() - range.FirstColumn();
			context.SetOriginColumn(range.FirstColumn());
			context.SetRelativeMode(!this.IsAbsolute());
			Argument.ResultKinds kinds = inner.Evaluate(ref context, index, options, false);
			context.RowOffset = 0;
			context.ColumnOffset = 0;
			context.ResetOrigin();
			return kinds;
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			inner.Visit(compiler);
			Flags = inner.GetFlags() | FunctionFlags.Bit3;
		}

		/// <summary>
		/// The offset scope is opened before the inner node begins, and this node is tracked after
		/// it.
		/// </summary>
		internal override void Begin(ref FormulaCompiler.CalcContext context)
		{
			context.BeginOffsetScope();
			inner.Begin(ref context);
			context.TrackNode((Argument)this);
		}

		internal override void Reset()
		{
			inner.Reset();
		}

		/// <summary>
		/// Matches only the range's top-left cell, not any cell inside the range.
		/// </summary>
		internal override bool IsAt(int row, int column)
		{
			return range.FirstRow() == row && range.FirstColumn() == column;
		}

		/// <summary>
		/// Temporarily makes the pending reference at the range's top-left the current cell, so
		/// relative references inside format as seen from that cell. It then restores the previous
		/// cell, mode, and current and origin position.
		/// </summary>
		internal override void Format(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable text)
		{
			Argument.BeginFormat(parent, ref text);
			Row.PendingReference previous = context.CurrentCell;
			Row.PendingReference cell = context.GetCellTable().GetPendingReference(range.FirstRow(), range.FirstColumn());
			context.CurrentCell = cell;
			context.SetRelativeMode(cell.IsRelativeMode());
			int column = cell.Column();
			context.SetCurrentColumn(column);
			context.SetOriginColumn(column);
			int row = cell.Row();
			context.SetCurrentRow(row);
			context.SetOriginRow(row);
			inner.Format(ref context, parent, ref text);
			context.CurrentCell = previous;
			context.SetRelativeMode(previous.IsRelativeMode());
			column = previous.Column();
			context.SetCurrentColumn(column);
			context.SetOriginColumn(column);
			row = previous.Row();
			context.SetCurrentRow(row);
			context.SetOriginRow(row);
			Argument.EndFormat(parent, ref text);
		}

		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			// Only the inner expression is encoded, with no record of its own for the offset.
			inner.Encode(ref context);
		}
	}

	internal sealed class SpreadNode : UnaryNode
	{
		/// <summary>
		/// The low byte selects a spacing mode and the high byte holds a repeat count.
		/// </summary>
		private readonly ushort spacing;

		internal override bool Equals(Argument other)
		{
			SpreadNode spreadNode = (SpreadNode)other;
			return (object)inner2 == (object)spreadNode.inner2 && spacing == spreadNode.spacing;
		}

		public override int GetHashCode()
		{
			return HashOps.Combine(25, (int)spacing, inner2.GetBaseHashCode());
		}

		internal SpreadNode(ushort spacing, Argument inner)
			: base(CalcKind.NodeKind.Spacing, inner)
		{
			this.spacing = spacing;
		}

		internal override Argument CloneWith(RecordContext records)
		{
			Argument cloned = inner2.CloneWith(records);
			if ((object)cloned == (object)inner2)
			{
				return this;
			}
			return records.Register(new SpreadNode(spacing, cloned));
		}

		/// <summary>
		/// The leading pass emits spaces for modes 0, 2 and 6 and newlines for modes 1 and 3, then
		/// returns. The trailing pass emits only mode 4 spaces or mode 5 newlines, and only when
		/// trailing is true. For example, spacing 0x0302 is mode 2 with count 3, giving three
		/// spaces when leading and nothing otherwise.
		/// </summary>
		internal void WriteSpacing(bool leading, bool trailing, ref TagTable text)
		{
			int value = 0;
			int num = 0;
			int value2 = 0;
			int num2 = 0;
			int num3 = (spacing >> 8) & 255;
			switch (spacing & 255)
			{
			case 0:
				value = num3;
				break;
			case 1:
				value2 = num3;
				break;
			case 2:
				value = num3;
				break;
			case 3:
				value2 = num3;
				break;
			case 4:
				if (trailing)
				{
					num = num3;
				}
				break;
			case 5:
				if (trailing)
				{
					num2 = num3;
				}
				break;
			case 6:
				value = num3;
				break;
			}
			if (leading)
			{
				while (value-- > 0)
				{
					text.Append(' ');
				}
				while (value2-- > 0)
				{
					text.Append("\n");
				}
				return;
			}
			while (num-- > 0)
			{
				text.Append(' ');
			}
			while (num2-- > 0)
			{
				text.Append("\n");
			}
		}

		/// <summary>
		/// Modes 0–3 and 6 format the inner node with this node as parent. Modes 4 and 5 format it
		/// with no parent and then insert count spaces or newlines before its last character. Any
		/// other mode formats nothing at all.
		/// </summary>
		internal override void Format(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable text)
		{
			int value = spacing >> 8;
			char value2 = ' ';
			switch (spacing & 255)
			{
			default:
				return;
			case 0:
			case 1:
			case 2:
			case 3:
			case 6:
				inner2.Format(ref context, this, ref text);
				return;
			case 4:
			case 5:
				if ((spacing & 255) == 5)
				{
					value2 = '\n';
				}
				inner2.Format(ref context, null, ref text);
				text.Insert(text.Length() - 1, value2, value);
				return;
			}
		}

		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			// Hands itself to the inner node as the spacing to encode with it.
			inner2.EncodeSpaced(ref context, this);
		}

		internal override void EncodeSpaced(ref FormulaCompiler.CalcContext context, SpreadNode spacingNode)
		{
			// A nested spread node passes the outer spacing node down unchanged, so encoding is
			// driven from the outermost one.
			inner2.EncodeSpaced(ref context, spacingNode);
		}

		/// <summary>
		/// Writes the kind, the byte 64 and the 16-bit spacing word, then the records of any
		/// directly nested spread nodes, outermost first.
		/// </summary>
		internal void EncodeSpacing(ref FormulaCompiler.CalcContext context)
		{
			context.Writer.WriteKind(CalcKind.NodeKind.Spacing);
			context.Writer.WriteByte(64);
			context.Writer.WriteUInt16(spacing);
			SpreadNode nested = inner2 as SpreadNode;
			if (nested != null)
			{
				nested.EncodeSpacing(ref context);
			}
		}
	}

	internal sealed class BooleanLiteral : Argument
	{
		private readonly bool value;

		/// <summary>
		/// Equal only to itself, even though the hash also mixes in the value.
		/// </summary>
		internal override bool Equals(Argument other)
		{
			return (object)this == (object)other;
		}

		public override int GetHashCode()
		{
			return HashOps.Combine(GetBaseHashCode(), (int)GetNodeKind(), value ? 1 : 0);
		}

		internal BooleanLiteral(bool value)
			: base(CalcKind.NodeKind.Boolean, FunctionFlags.Bit6 | FunctionFlags.Bit9, 0)
		{
			this.value = value;
		}

		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			result.SetBool(value);
		}

		internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			result.SetBool(value);
		}

		internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			target.SetBool(context.Owner, value);
		}

		internal override bool EvaluateBool(ref FormulaCompiler.CalcContext context)
		{
			return value;
		}

		/// <summary>
		/// True converts to 1 and false to 0.
		/// </summary>
		internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
		{
			if (!value)
			{
				return 0.0;
			}
			return 1.0;
		}

		/// <summary>
		/// Finishes the current step first, then pushes a scratch operand holding the value.
		/// </summary>
		internal override void Advance(ref FormulaCompiler.CalcContext context)
		{
			context.FinishStep();
			context.PushScratch();
			context.CurrentScratch().SetBool(value);
		}

		/// <summary>
		/// Only true adds to the accumulator, as 1, while false adds nothing.
		/// </summary>
		internal override void EvaluateVoid(ref FormulaCompiler.CalcContext context)
		{
			if (value)
			{
				context.Accumulator.Add(1.0);
			}
		}

		internal override void WriteText(ref FormulaCompiler.CalcContext context, ref TagTable text)
		{
			// Uses the invariant symbols, so the text value does not depend on the context's own
			// symbols, unlike Format below.
			text.Assign(context.GetInvariantSymbols().BooleanText(value));
		}

		internal override Argument CloneWith(RecordContext records)
		{
			if (!records.ForceCopy())
			{
				return this;
			}
			// A forced copy goes through the factory rather than calling the constructor directly.
			return records.Register(records.GetFactory().CreateBoolean(value));
		}

		internal override void Visit(FormulaCompiler compiler)
		{
			this.SetFlags(compiler, FunctionFlags.Bit6 | FunctionFlags.Bit9);
		}

		internal override void Format(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable text)
		{
			Argument.BeginFormat(parent, ref text);
			text.Append(context.GetSymbols().BooleanText(value));
			Argument.EndFormat(parent, ref text);
		}

		internal override void Encode(ref FormulaCompiler.CalcContext context)
		{
			context.Writer.WriteKind(GetNodeKind());
			// The value is encoded as a single byte, 1 for true and 0 for false.
			context.Writer.WriteByte(value ? 1 : 0);
		}
	}

	internal sealed partial class ConcatenateNode : BinaryExpression
	{
		internal ConcatenateNode(Argument left, Argument right)
			: base(CalcKind.NodeKind.Concatenate, FunctionFlags.Bit8 | FunctionFlags.Bit14, left, right)
		{
		}

		/// <summary>
		/// The left text goes straight into result.Format and the right text into a scratch
		/// operand. If their combined length is at most 32767 they are joined and marked as text;
		/// otherwise the result is #VALUE!. For example, 20000 + 15000 = 35000 gives #VALUE!. The
		/// scratch is popped on both paths.
		/// </summary>
		internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			firstOperand.WriteText(ref context, ref result.Format);
			context.PushScratch();
			IOperand right = context.CurrentScratch();
			this.secondOperand.WriteText(ref context, ref right.Format);
			if (result.Format.Length() + right.Format.Length() <= 32767)
			{
				result.Format.Append(ref right.Format);
				result.MarkAsText();
			}
			else
			{
				((CellValue2)result).SetError(ref context, ValueError.Value);
			}
			context.PopScratch();
		}

		/// <summary>
		/// Converts both operands to text and keeps the same 32767 limit. The left text is copied
		/// into result only when result is a different object from left, then the right text is
		/// appended.
		/// </summary>
		internal override void EmitPair(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right, CellValue2 result)
		{
			left.ConvertToText(ref context);
			right.ConvertToText(ref context);
			if (left.Format.Length() + right.Format.Length() <= 32767)
			{
				if ((object)result != (object)left)
				{
					result.SetText(ref left.Format);
				}
				result.Format.Append(ref right.Format);
				return;
			}
			result.SetError(ref context, ValueError.Value);
		}
	}
}
