/*
 * Builds a tree of Argument nodes from a binary formula token stream by replaying the tokens on a
 * postfix stack. CompileTokens reads one token kind at a time through a TokenCursor. Operand
 * tokens push a new node, and operator tokens pop their operands from the shared NodeStack and
 * push the combined node. Control tokens only skip bytes or record state, such as the range kind
 * or pending whitespace, for later nodes. Each finished node passes through AddNode before it is
 * stored on the stack, and exactly one node must remain, which ApplyImplicitConversion may wrap.
 * The Emit helpers write into the bottom slots of the same NodeStack, which a running compile also
 * uses.
 */
using System;
using SpreadsheetGear;
using Argument = BondFunctions.Argument;
using FunctionInfo = BondFunctions.FunctionInfo;
using NodeKind = BondFunctions.CalcKind.NodeKind;
using ReferenceToken = BondFunctions.ReferenceToken;
using TokenCursor = BondFunctions.CalcKind.TokenCursor;
using TokenFlags = BondFunctions.CalcKind.TokenFlags;

internal sealed partial class FormulaCompiler : FormulaNodeBase {
	/// <summary>
	/// Compiles the tokens starting at position and returns the single root node. Reference tokens
	/// are shifted through AdjustRow and AdjustColumn according to relativeToCell. On any
	/// exception, the nodes still on the stack are released and the exception is rethrown.
	/// </summary>
	internal Argument CompileTokens(int position, ChartBinaryReader reader, BondFunctions.ParsedFormula formula, bool localNames, bool relativeToCell, ResultKind resultKind, Worksheet worksheet, bool rewind, bool inlineMemArea, bool convertArrays, bool implicitReference) {
		if (((FunctionCallContext)reader).NeedsPreparation) {
			this.Prepare(reader);
		}
		// top is the index of the last filled slot, so -1 means the stack is empty.
		Argument[] stack = NodeStack;
		int top = -1;
		CompileFrame frame = AcquireFrame();
		// The frame scope is bound to the reader's format for the whole compile and detached again
		// on both the success path and the failure path.
		frame.Scope.Attach(reader.GetFormat());
		try {
			if (rewind) {
				reader.Rewind();
			}
			TokenCursor cursor;
			reader.BeginTokens(position, out cursor, formula);
			// ushort.MaxValue is the sentinel for "no space attribute waiting to be applied".
			ushort pendingSpace = ushort.MaxValue;
			ushort pendingGroupSpace = ushort.MaxValue;
			// Intersect, Union and Range nodes take this kind. It starts as MemFunc and is
			// overwritten by the most recent MemArea or MemFunc token.
			NodeKind rangeKind = NodeKind.MemFunc;
			do {
				NodeKind kind = cursor.ReadKind();
				Argument node = null;
				switch (kind) {
				// Unary operators read stack[top] without popping it, so the new node replaces its
				// operand in the same slot at the end of the loop.
				case NodeKind.UnaryPlus:
					this.CheckStack(top, 1);
					node = new BondFunctions.NumberNode(stack[top]);
					break;
				case NodeKind.UnaryMinus:
					this.CheckStack(top, 1);
					node = new BondFunctions.BooleanNode(stack[top]);
					break;
				case NodeKind.Percent:
					this.CheckStack(top, 1);
					node = new BondFunctions.ErrorNode(stack[top]);
					break;
				// Binary pattern: top is decremented first, so stack[top] is the left operand and
				// stack[top + 1] the right one. For example, with [a, b] and top 1, top becomes 0
				// and the result overwrites stack[0].
				case NodeKind.Add:
					top--;
					this.CheckStack(top, 2);
					// When this is the last token (no bytes remain), a plain binary node is built;
					// otherwise CreateComparison may fold constant operands.
					node = ((cursor.Remaining() <= 0) ? ((Argument)new BondFunctions.AddNodeBinary(stack[top], stack[top + 1])) : this.CreateComparison(stack[top], stack[top + 1], top));
					break;
				case NodeKind.Subtract:
					top--;
					this.CheckStack(top, 2);
					// Same last-token choice as for Add, using CreateProduct when more tokens
					// follow.
					node = ((cursor.Remaining() <= 0) ? ((Argument)new BondFunctions.MultiplyNode(stack[top], stack[top + 1])) : this.CreateProduct(stack[top], stack[top + 1], top));
					break;
				case NodeKind.Multiply:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateScaled(stack[top], stack[top + 1], top);
					break;
				case NodeKind.Divide:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateSubtraction(stack[top], stack[top + 1], top);
					break;
				case NodeKind.Power:
					top--;
					this.CheckStack(top, 2);
					node = this.CreatePower(stack[top], stack[top + 1], top);
					break;
				case NodeKind.Concat:
					top--;
					this.CheckStack(top, 2);
					node = new BondFunctions.ConcatenateNode(stack[top], stack[top + 1]);
					break;
				case NodeKind.LessThan:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateRelation<BondFunctions.CompareLessNode>(NodeKind.LessThan, stack[top], stack[top + 1], top);
					break;
				case NodeKind.LessEqual:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateRelation<BondFunctions.CompareLessEqualNode>(NodeKind.LessEqual, stack[top], stack[top + 1], top);
					break;
				case NodeKind.Equal:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateRelation<BondFunctions.CompareEqualNode>(NodeKind.Equal, stack[top], stack[top + 1], top);
					break;
				case NodeKind.GreaterEqual:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateRelation<BondFunctions.CompareGreaterEqualNode>(NodeKind.GreaterEqual, stack[top], stack[top + 1], top);
					break;
				case NodeKind.GreaterThan:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateRelation<BondFunctions.CompareGreaterNode>(NodeKind.GreaterThan, stack[top], stack[top + 1], top);
					break;
				case NodeKind.NotEqual:
					top--;
					this.CheckStack(top, 2);
					node = this.CreateRelation<BondFunctions.CompareNotEqualNode>(NodeKind.NotEqual, stack[top], stack[top + 1], top);
					break;
				// Intersect, Union and Range pass the currently recorded rangeKind to the node.
				case NodeKind.Intersect:
					top--;
					this.CheckStack(top, 2);
					node = new BondFunctions.IntersectNode(rangeKind, stack[top], stack[top + 1]);
					break;
				case NodeKind.Union:
					top--;
					this.CheckStack(top, 2);
					node = new BondFunctions.UnionNode(rangeKind, stack[top], stack[top + 1]);
					break;
				case NodeKind.Range:
					top--;
					this.CheckStack(top, 2);
					node = new BondFunctions.RangeNode2(rangeKind, stack[top], stack[top + 1]);
					break;
				// Pushes the shared CurrentCellReference node rather than allocating a new one.
				case NodeKind.MissingArg:
					top++;
					node = CurrentCellReference;
					break;
				case NodeKind.String:
					// The text is read into ModelContext.PendingText and handed on by reference to
					// build the node.
					cursor.ReadString(ModelContext, ref ModelContext.PendingText);
					top++;
					node = this.CreateTextNode(ref ModelContext.PendingText, reader.GetFormat());
					break;
				// Each known extended subtype has a fixed payload that is skipped unread; for
				// example, subtype 10 skips 13 bytes. The pushed node is always a Name error.
				case NodeKind.Extended: {
					reader.HasExtendedTokens = true;
					top++;
					int extendedType = cursor.ReadByte();
					int length;
					switch (extendedType) {
					case 1:
					case 2:
					case 3:
					case 6:
					case 7:
						length = 4;
						break;
					case 10:
						length = 13;
						break;
					default:
						// An unknown extended subtype cannot be sized, so the formula is rejected
						// as malformed.
						top--;
						reader.ThrowMalformed();
						length = cursor.Remaining();
						break;
					}
					cursor.Skip(length);
					node = this.CreateErrorNode(SpreadsheetGear.ValueError.Name);
					break;
				}
				case NodeKind.Error:
					top++;
					node = this.CreateErrorNode(Worksheet.ToValueError((ErrorCode)cursor.ReadByte()));
					break;
				case NodeKind.Boolean:
					top++;
					node = this.CreateBooleanNode(cursor.ReadByte() != 0);
					break;
				case NodeKind.Integer: {
					top++;
					// The integer is unsigned 16-bit, so the node value is in 0..65535.
					int value = cursor.ReadUInt16();
					node = this.CreateIntegerNode(value);
					break;
				}
				case NodeKind.Number:
					top++;
					node = cursor.ReadNumber(this);
					break;
				// Array dimensions and values come from the reader, not the cursor. Stored counts
				// are one less than the size, and values are read column by column. For example,
				// stored 1 and 2 give 2 rows and 3 columns, with column 0's two rows read first.
				// The cursor then skips the token's own 7 bytes.
				case NodeKind.Array:
				case NodeKind.ArrayV:
				case NodeKind.ArrayA: {
					int rows = reader.ReadRowCount() + 1;
					int columns = reader.ReadCount() + 1;
					BondFunctions.ResultArray array = new BondFunctions.ResultArray(columns, rows);
					for (int column = 0; column < columns; column++) {
						for (int row = 0; row < rows; row++) {
							array.ReadValue(column, row, reader);
						}
					}
					array.IsConstant = true;
					top++;
					node = new BondFunctions.ArrayNode(kind, array);
					cursor.Skip(7);
					break;
				}
				case NodeKind.Name:
				case NodeKind.NameV:
				case NodeKind.NameA:
					top++;
					// CreateNameReference reads the name index through the shared cursor, and the
					// 2 bytes after it are skipped here.
					node = CreateNameReference(reader, localNames, worksheet, ref cursor, kind);
					cursor.Skip(2);
					break;
				case NodeKind.Ref:
				case NodeKind.RefV:
				case NodeKind.RefA: {
					// The high two bits of the column word carry the row-relative and
					// column-relative flags, and the low byte is the column. For example, 0xC005
					// gives both flags set and column 5.
					int row = cursor.ReadUInt16();
					int column = cursor.ReadUInt16();
					bool rowRelative = (column & 0x8000) != 0;
					bool columnRelative = (column & 0x4000) != 0;
					column &= (int)byte.MaxValue;
					if (rowRelative) {
						row = AdjustRow(relativeToCell, row, reader);
					}
					if (columnRelative) {
						column = AdjustColumn(relativeToCell, column, reader);
					}
					top++;
					node = this.CreateCellNode(kind, reader.GetWorksheet(), row, rowRelative, column, columnRelative, implicitReference);
					break;
				}
				case NodeKind.Area:
				case NodeKind.AreaV:
				case NodeKind.AreaA: {
					int firstRow = cursor.ReadUInt16();
					int lastRow = cursor.ReadUInt16();
					int firstColumn = cursor.ReadUInt16();
					int lastColumn = cursor.ReadUInt16();
					bool firstRowRelative = (firstColumn & 0x8000) != 0;
					bool firstColumnRelative = (firstColumn & 0x4000) != 0;
					firstColumn &= (int)byte.MaxValue;
					bool lastRowRelative = (lastColumn & 0x8000) != 0;
					bool lastColumnRelative = (lastColumn & 0x4000) != 0;
					lastColumn &= (int)byte.MaxValue;
					// A span from row 0 to 65535 is widened to end at row 1048575, and a span from
					// column 0 to 255 to end at column 16383, before relative adjustment.
					if (firstRow == 0 && lastRow == 65535) {
						lastRow = 1048575;
					}
					if (firstColumn == 0 && lastColumn == 255) {
						lastColumn = 16383;
					}
					if (firstRowRelative) {
						firstRow = AdjustRow(relativeToCell, firstRow, reader);
					}
					if (firstColumnRelative) {
						firstColumn = AdjustColumn(relativeToCell, firstColumn, reader);
					}
					// With relativeToCell, a last row that was just widened to 1048575 is not
					// adjusted, so a whole-column span is not shifted. A 16-bit read can only
					// reach that value through the widening.
					if (lastRowRelative && (!relativeToCell || lastRow != 1048575)) {
						lastRow = AdjustRow(relativeToCell, lastRow, reader);
					}
					if (lastColumnRelative && (!relativeToCell || lastColumn != 16383)) {
						lastColumn = AdjustColumn(relativeToCell, lastColumn, reader);
					}
					top++;
					node = this.CreateFunctionNode(kind, reader.GetWorksheet(), firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind);
					break;
				}
				case NodeKind.MemArea:
				case NodeKind.MemAreaV:
				case NodeKind.MemAreaA:
					// The range kind is set to the enum value three above this MemArea kind. When
					// the area list is not inline, its count and 8 bytes per entry are skipped in
					// the reader after the tokens.
					rangeKind = (NodeKind)((int)kind + 3);
					cursor.Skip(6);
					if (!inlineMemArea) {
						int count = reader.ReadCount();
						reader.Skip(count * 8);
					}
					break;
				case NodeKind.MemErr:
				case NodeKind.MemErrV:
				case NodeKind.MemErrA:
					cursor.Skip(6);
					break;
				// RefErr nodes carry only their kind; the 4 stored bytes are skipped.
				case NodeKind.RefErr:
				case NodeKind.RefErrV:
				case NodeKind.RefErrA:
					cursor.Skip(4);
					top++;
					node = new BondFunctions.UnaryPlusNode(kind);
					break;
				case NodeKind.AreaErr:
				case NodeKind.AreaErrV:
				case NodeKind.AreaErrA:
					cursor.Skip(8);
					top++;
					node = new BondFunctions.UnaryMinusNode(kind);
					break;
				// For RefN tokens, the base cell is added in the 16-bit row and 8-bit column space
				// and then subtracted in the wider 20-bit and 14-bit space. For example, stored
				// row 65535 with BaseRow 10 gives (65535 + 10) & 0xFFFF = 9, then (9 - 10) &
				// 0xFFFFF = 1048575. The node is created with a kind eight values lower.
				case NodeKind.RefN:
				case NodeKind.RefNV:
				case NodeKind.RefNA: {
					int row = cursor.ReadUInt16();
					int column = cursor.ReadUInt16();
					bool rowRelative = (column & 0x8000) != 0;
					bool columnRelative = (column & 0x4000) != 0;
					column &= (int)byte.MaxValue;
					if (rowRelative) {
						row = row + reader.BaseRow() & 0xFFFF;
						row = row - reader.BaseRow() & 0xFFFFF;
					}
					if (columnRelative) {
						column = column + reader.BaseColumn() & 0xFF;
						column = column - reader.BaseColumn() & 0x3FFF;
					}
					top++;
					node = this.CreateCellNode((NodeKind)((int)kind - 8), reader.GetWorksheet(), row, rowRelative, column, columnRelative, implicitReference);
					break;
				}
				// For AreaN tokens, the base is added first so that the full-span widening checks
				// absolute positions, and then subtracted again in the wider field. A relative
				// last row of 1048575 becomes (1048575 - BaseRow) masked to 20 bits.
				case NodeKind.AreaN:
				case NodeKind.AreaNV:
				case NodeKind.AreaNA: {
					int firstRow = cursor.ReadUInt16();
					int lastRow = cursor.ReadUInt16();
					int firstColumn = cursor.ReadUInt16();
					int lastColumn = cursor.ReadUInt16();
					bool firstRowRelative = (firstColumn & 0x8000) != 0;
					bool firstColumnRelative = (firstColumn & 0x4000) != 0;
					firstColumn &= (int)byte.MaxValue;
					bool lastRowRelative = (lastColumn & 0x8000) != 0;
					bool lastColumnRelative = (lastColumn & 0x4000) != 0;
					lastColumn &= (int)byte.MaxValue;
					if (firstRowRelative) {
						firstRow = firstRow + reader.BaseRow() & 0xFFFF;
					}
					if (lastRowRelative) {
						lastRow = lastRow + reader.BaseRow() & 0xFFFF;
					}
					if (firstColumnRelative) {
						firstColumn = firstColumn + reader.BaseColumn() & 0xFF;
					}
					if (lastColumnRelative) {
						lastColumn = lastColumn + reader.BaseColumn() & 0xFF;
					}
					if (firstRow == 0 && lastRow == 65535) {
						lastRow = 1048575;
					}
					if (firstColumn == 0 && lastColumn == 255) {
						lastColumn = 16383;
					}
					if (firstRowRelative) {
						firstRow = firstRow - reader.BaseRow() & 0xFFFFF;
					}
					if (lastRowRelative) {
						lastRow = lastRow - reader.BaseRow() & 0xFFFFF;
					}
					if (firstColumnRelative) {
						firstColumn = firstColumn - reader.BaseColumn() & 0x3FFF;
					}
					if (lastColumnRelative) {
						lastColumn = lastColumn - reader.BaseColumn() & 0x3FFF;
					}
					top++;
					node = this.CreateFunctionNode((NodeKind)((int)kind - 8), reader.GetWorksheet(), firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind);
					break;
				}
				case NodeKind.NameX:
				case NodeKind.NameXV:
				case NodeKind.NameXA: {
					ReferenceToken token = cursor.ReadReference(reader);
					// The stored name index is 1-based, so 1 becomes 0.
					int nameIndex = cursor.ReadUInt16() - 1;
					cursor.Skip(2);
					BondFunctions.ParsedFormula definition = null;
					BondFunctions.ResolvedReference resolved = null;
					top++;
					// A missing reference token yields an NA error node instead of a name
					// expression.
					if (token == null) {
						node = this.CreateErrorNode(SpreadsheetGear.ValueError.NA);
					} else {
						// If the referenced source has its own names, those are used, and an
						// external source that is not loaded is rejected. Otherwise the name is
						// resolved against this format's names for the current sheet.
						if (token.GetSource().GetNames() != null && token.GetSource().GetNames().Count != 0) {
							if (token.GetSource().IsExternal() && !token.GetSource().IsLoaded()) {
								reader.ThrowMalformed();
							}
							definition = token.GetSource().GetNames().Resolve((FunctionCallContext)reader, nameIndex);
						} else {
							resolved = reader.GetFormat().GetNames().Resolve(reader.Header.SheetIndex, nameIndex, localNames);
						}
						node = new BondFunctions.NamedRangeExpression(kind, token, definition, resolved);
					}
					break;
				}
				case NodeKind.Ref3d:
				case NodeKind.Ref3dV:
				case NodeKind.Ref3dA: {
					ReferenceToken token = cursor.ReadReference(reader);
					int row = cursor.ReadUInt16();
					int column = cursor.ReadUInt16();
					bool rowRelative = (column & 0x8000) != 0;
					bool columnRelative = (column & 0x4000) != 0;
					column &= (int)byte.MaxValue;
					if (rowRelative) {
						row = AdjustRow(relativeToCell, row, reader);
					}
					if (columnRelative) {
						column = AdjustColumn(relativeToCell, column, reader);
					}
					top++;
					// Ref3d follows the Ref path, but with a reference token; a null token yields
					// an NA error.
					node = ((token != null) ? this.CreateCellReferenceNode(kind, token, row, rowRelative, column, columnRelative, implicitReference) : this.CreateErrorNode(SpreadsheetGear.ValueError.NA));
					break;
				}
				case NodeKind.Area3d:
				case NodeKind.Area3dV:
				case NodeKind.Area3dA: {
					ReferenceToken token = cursor.ReadReference(reader);
					int firstRow = cursor.ReadUInt16();
					int lastRow = cursor.ReadUInt16();
					int firstColumn = cursor.ReadUInt16();
					int lastColumn = cursor.ReadUInt16();
					bool firstRowRelative = (firstColumn & 0x8000) != 0;
					bool firstColumnRelative = (firstColumn & 0x4000) != 0;
					firstColumn &= (int)byte.MaxValue;
					bool lastRowRelative = (lastColumn & 0x8000) != 0;
					bool lastColumnRelative = (lastColumn & 0x4000) != 0;
					lastColumn &= (int)byte.MaxValue;
					// Area3d applies the same widening and relative rules as Area.
					if (firstRow == 0 && lastRow == 65535) {
						lastRow = 1048575;
					}
					if (firstColumn == 0 && lastColumn == 255) {
						lastColumn = 16383;
					}
					if (firstRowRelative) {
						firstRow = AdjustRow(relativeToCell, firstRow, reader);
					}
					if (firstColumnRelative) {
						firstColumn = AdjustColumn(relativeToCell, firstColumn, reader);
					}
					if (lastRowRelative && (!relativeToCell || lastRow != 1048575)) {
						lastRow = AdjustRow(relativeToCell, lastRow, reader);
					}
					if (lastColumnRelative && (!relativeToCell || lastColumn != 16383)) {
						lastColumn = AdjustColumn(relativeToCell, lastColumn, reader);
					}
					top++;
					node = ((token != null) ? this.CreateReferenceNode(kind, token, firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind) : this.CreateErrorNode(SpreadsheetGear.ValueError.NA));
					break;
				}
				case NodeKind.RefErr3d:
				case NodeKind.RefErr3dV:
				case NodeKind.RefErr3dA: {
					// Only the reference token is read; a null token gives an NA error, and the 4
					// cell bytes are skipped unread.
					top++;
					ReferenceToken token = cursor.ReadReference(reader);
					Argument reference;
					if (token == null) {
						reference = this.CreateErrorNode(SpreadsheetGear.ValueError.NA);
					} else {
						reference = new BondFunctions.NameReferenceNode(kind, token);
					}
					node = reference;
					cursor.Skip(4);
					break;
				}
				case NodeKind.AreaErr3d:
				case NodeKind.AreaErr3dV:
				case NodeKind.AreaErr3dA: {
					// Like RefErr3d, but with 8 area bytes skipped.
					top++;
					ReferenceToken token = cursor.ReadReference(reader);
					Argument reference;
					if (token == null) {
						reference = this.CreateErrorNode(SpreadsheetGear.ValueError.NA);
					} else {
						reference = new BondFunctions.ReferenceFunctionNode(kind, token);
					}
					node = reference;
					cursor.Skip(8);
					break;
				}
				// Exp and Table tokens are rejected as malformed.
				case NodeKind.Exp:
					reader.ThrowMalformed();
					break;
				case NodeKind.Table:
					reader.ThrowMalformed();
					break;
				// Paren wraps the top node in place without changing the stack depth.
				case NodeKind.Paren:
					this.CheckStack(top, 1);
					node = new BondFunctions.GroupingNode(stack[top]);
					break;
				// An attribute is a flag byte followed by a 16-bit value. Choose skips data + 1
				// 16-bit entries; for example, data 3 skips 8 bytes. Sum wraps the top node in
				// place. Space stores data in one of two pending slots, chosen by bit 4. Other
				// flags produce no node.
				case NodeKind.Attribute: {
					TokenFlags flags = (TokenFlags)cursor.ReadByte();
					ushort data = cursor.ReadUInt16();
					if ((flags & TokenFlags.Choose) != 0) {
						cursor.Skip((data + 1) * 2);
					} else if ((flags & TokenFlags.Sum) != 0) {
						this.CheckStack(top, 1);
						node = new BondFunctions.ParenthesisNode(NodeKind.FunctionVarV, stack[top]);
					} else if ((flags & TokenFlags.Space) != 0) {
						if ((data & 4) == 0) {
							pendingSpace = data;
						} else {
							pendingGroupSpace = data;
						}
					}
					break;
				}
				case NodeKind.MemNoMem:
				case NodeKind.MemNoMemV:
				case NodeKind.MemNoMemA:
					cursor.Skip(6);
					break;
				// Records this kind for the Intersect, Union and Range tokens that follow.
				case NodeKind.MemFunc:
				case NodeKind.MemFuncV:
				case NodeKind.MemFuncA:
					rangeKind = kind;
					cursor.Skip(2);
					break;
				case NodeKind.MemAreaN:
				case NodeKind.MemAreaNV:
				case NodeKind.MemAreaNA:
					cursor.Skip(2);
					break;
				case NodeKind.MemNoMemN:
				case NodeKind.MemNoMemNV:
				case NodeKind.MemNoMemNA:
					cursor.Skip(2);
					break;
				// A fixed-arity function must have MinArgs equal to MaxArgs.
				case NodeKind.Function:
				case NodeKind.FunctionV:
				case NodeKind.FunctionA: {
					int index = cursor.ReadUInt16();
					FunctionInfo info = this.GetFunctionInfo(reader, index);
					int argumentCount = info.MinArgs;
					if (argumentCount != info.MaxArgs) {
						reader.ThrowMalformed();
					}
					// top moves to the first argument's slot, which the call node overwrites. For
					// example, top 4 with 3 arguments gives 2, covering slots 2 to 4. With 0
					// arguments top rises by one, so the call is pushed, and Math.Max makes
					// CheckStack cover that new slot.
					top = top - argumentCount + 1;
					this.CheckStack(top, Math.Max(argumentCount, 1));
					node = this.CreateFunctionCall(kind, index, top, argumentCount, reader.GetFormat());
					break;
				}
				case NodeKind.FunctionVar:
				case NodeKind.FunctionVarV:
				case NodeKind.FunctionVarA: {
					int argumentCount = cursor.ReadByte();
					int index = cursor.ReadUInt16();
					// Index 255 consumes one stack entry below its arguments that is not counted
					// as an argument. For example, count 3 gives 2 arguments; top 5 becomes 4,
					// slots 3 to 5 are checked, and top then drops to 3 so the call replaces that
					// extra entry.
					if (index == 255) {
						argumentCount--;
					}
					top = top - argumentCount + 1;
					FunctionInfo info = this.GetFunctionInfo(reader, index);
					if (argumentCount < info.MinArgs || argumentCount > info.MaxArgs) {
						reader.ThrowMalformed();
					}
					if (index == 255) {
						this.CheckStack(top - 1, argumentCount + 1);
					} else {
						this.CheckStack(top, Math.Max(argumentCount, 1));
					}
					node = this.CreateFunctionCall(kind, index, top, argumentCount, resultKind, reader.GetFormat());
					if (index == 255) {
						top--;
					}
					break;
				}
				default:
					reader.ThrowMalformed();
					break;
				}
				// In a do-while loop, continue jumps to the loop condition, so tokens that produce
				// no node leave the stack untouched.
				if (node == null) {
					continue;
				}
				node = this.AddNode(node);
				// A pending space wraps the next produced node and is then cleared.
				if (pendingSpace != ushort.MaxValue) {
					node = this.AddNode(new BondFunctions.SpreadNode(pendingSpace, node));
					pendingSpace = ushort.MaxValue;
				}
				// A group space applies only to a non-empty ConstantNode or a GroupingNode,
				// looking through one SpreadNode layer. Otherwise it stays pending for a later
				// node.
				if (pendingGroupSpace != ushort.MaxValue) {
					Argument inner = node;
					if (inner is BondFunctions.SpreadNode) {
						inner = inner.GetChild(0);
					}
					if ((inner is BondFunctions.ConstantNode && !inner.IsEmpty()) || inner is BondFunctions.GroupingNode) {
						node = this.AddNode(new BondFunctions.SpreadNode(pendingGroupSpace, node));
						pendingGroupSpace = ushort.MaxValue;
					}
				}
				stack[top] = node;
			}
			while (cursor.Remaining() > 0);
			// All bytes must be consumed and exactly one node must remain.
			if (cursor.Remaining() != 0 || top != 0) {
				reader.ThrowMalformed();
			}
			this.CheckStack(0, 1);
			Argument result = stack[0];
			result = this.ApplyImplicitConversion(result, resultKind, convertArrays);
			frame.Scope.Attach((GradientFillFormat)null);
			return result;
		} catch {
			while (top >= 0) {
				Argument pending = stack[top--];
				pending.IncrementRefCount();
				pending.Release(this);
			}
			frame.Scope.Attach((GradientFillFormat)null);
			throw;
		}
	}

	/// <summary>
	/// Reads the 1-based name index and resolves it for the current sheet. A name resolved to a
	/// different, non-null worksheet becomes a NamedRangeExpression; its kind is moved by the same
	/// offset from the Name family to the NameX family (for example, NameV becomes NameXV), and the
	/// reference token for that worksheet is passed along. Any other name becomes a
	/// CellReferenceExpression.
	/// </summary>
	private static Argument CreateNameReference(ChartBinaryReader reader, bool localNames, Worksheet worksheet, ref TokenCursor cursor, NodeKind kind) {
		BondFunctions.ResolvedReference resolved = reader.GetFormat().GetNames().Resolve(reader.Header.SheetIndex, cursor.ReadUInt16() - 1, localNames);
		if (resolved.GetWorksheet() != null && resolved.GetWorksheet() != worksheet) {
			return new BondFunctions.NamedRangeExpression((NodeKind)((int)NodeKind.NameX + ((int)kind - (int)NodeKind.Name)), reader.GetFormat().GetTokens().GetReference(resolved.GetWorksheet()), null, resolved);
		}
		return new BondFunctions.CellReferenceExpression(kind, resolved, worksheet);
	}

	/// <summary>
	/// Array conversion requires both the argument and the ModelContext flag. The wrapper check
	/// then runs on the possibly converted node and is skipped when a Reference result is wanted.
	/// </summary>
	internal Argument ApplyImplicitConversion(Argument node, ResultKind resultKind, bool convertArrays) {
		if (convertArrays && ModelContext.ConvertArrays) {
			node = this.AddNode(new BondFunctions.ArrayConvertNode(node));
		}
		if (node.IsImplicitlyWrapped() && resultKind != ResultKind.Reference) {
			node = this.AddNode(new BondFunctions.WrapperNode(node));
		}
		return node;
	}

	/// <summary>
	/// An index outside FunctionTable and an empty table entry are both reported through
	/// reader.Fail.
	/// </summary>
	private FunctionInfo GetFunctionInfo(ChartBinaryReader reader, int index) {
		FunctionInfo info = null;
		if (index >= 0 && index < FunctionTable.Length) {
			info = FunctionTable[index];
		}
		if (info == null) {
			reader.Fail($"Unable to read unsupported function {index}");
		}
		return info;
	}

	/// <summary>
	/// Depending on the ᜡ field, the node either goes through ᜭ.AddIfNeeded, whose returned node is
	/// used instead, or comes back unchanged.
	/// </summary>
	internal Argument AddNode(Argument node) {
		if (!this.ᜡ) {
			return this.ᜭ.AddIfNeeded(node);
		}
		return node;
	}

	internal Argument AddNodeUncached(Argument node) {
		return this.ᜭ.AddIfNeeded(node);
	}

	internal BondFunctions.NameNode AddNameNode(BondFunctions.NameNode node) {
		return this.ᜮ.AddIfNeeded(node);
	}

	/// <summary>
	/// TryFoldOperands may rewrite both operands and set a constant; scaled selects the scaled
	/// constant node. Without folding, a plain BinaryAddNode is built.
	/// </summary>
	internal Argument CreateComparison(Argument left, Argument right, int position) {
		bool scaled;
		bool reversed;
		double constant = 0.0;
		if (this.TryFoldOperands(ref left, ref right, position, out scaled, out reversed, ref constant)) {
			if (!scaled) {
				return new BondFunctions.ConstantAddNode(left, right, constant);
			}
			return new BondFunctions.ConstantScaleAddNode(left, right, constant);
		}
		return new BondFunctions.BinaryAddNode(left, right);
	}

	/// <summary>
	/// With no worksheet, worksheet-free node types are built. In both branches, the AreaV kind
	/// gets its own node type.
	/// </summary>
	internal Argument CreateFunctionNode(NodeKind kind, Worksheet worksheet, int firstRow, bool firstRowRelative, int firstColumn, bool firstColumnRelative, int lastRow, bool lastRowRelative, int lastColumn, bool lastColumnRelative, ResultKind resultKind) {
		if (worksheet == null) {
			if (kind != NodeKind.AreaV) {
				return new BondFunctions.TextNode(kind, firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative);
			}
			return new BondFunctions.ArgumentFunctionNode(firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative);
		}
		if (kind != NodeKind.AreaV) {
			return new BondFunctions.FunctionNode(kind, worksheet, firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind);
		}
		return new BondFunctions.ArgumentNode(worksheet, firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind);
	}

	/// <summary>
	/// Only Area3dV gets ReferenceArrayNode; the other kinds share ReferenceFunctionCallNode.
	/// </summary>
	internal Argument CreateReferenceNode(NodeKind kind, ReferenceToken token, int firstRow, bool firstRowRelative, int firstColumn, bool firstColumnRelative, int lastRow, bool lastRowRelative, int lastColumn, bool lastColumnRelative, ResultKind resultKind) {
		if (kind != NodeKind.Area3dV) {
			return new BondFunctions.ReferenceFunctionCallNode(kind, token, firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind);
		}
		return new BondFunctions.ReferenceArrayNode(token, firstRow, firstRowRelative, firstColumn, firstColumnRelative, lastRow, lastRowRelative, lastColumn, lastColumnRelative, resultKind);
	}

	/// <summary>
	/// Scaled folds give GreaterNode, and a non-zero constant gives LessNode. A fold whose constant
	/// stays 0.0 falls through to NotEqualNode, just like a failed fold.
	/// </summary>
	internal Argument CreateSubtraction(Argument left, Argument right, int position) {
		bool scaled;
		bool reversed;
		double constant = 0.0;
		if (this.TryFoldOperands(ref left, ref right, position, out scaled, out reversed, ref constant)) {
			if (scaled) {
				return new BondFunctions.GreaterNode(left, right, constant);
			}
			if (constant != 0.0) {
				return new BondFunctions.LessNode(left, right, constant);
			}
		}
		return new BondFunctions.NotEqualNode(left, right);
	}

	/// <summary>
	/// Each Emit helper places its operands at the bottom of NodeStack, builds the call at position
	/// 0, and clears the slots so the stack does not keep those nodes.
	/// </summary>
	internal Argument EmitUnary(NodeKind kind, int functionIndex, Argument operand, GradientFillFormat format) {
		Argument[] stack = this.NodeStack;
		stack[0] = operand;
		Argument result = this.CreateFunctionCall(kind, functionIndex, 0, 1, format);
		stack[0] = null;
		return result;
	}

	internal Argument EmitBinary(NodeKind kind, int functionIndex, Argument first, Argument second, GradientFillFormat format) {
		Argument[] stack = this.NodeStack;
		stack[0] = first;
		stack[1] = second;
		Argument result = this.CreateFunctionCall(kind, functionIndex, 0, 2, format);
		stack[0] = (stack[1] = null);
		return result;
	}

	/// <summary>
	/// The three operands fill slots 0 to 2 and are cleared after the call is built.
	/// </summary>
	internal Argument EmitTernary(NodeKind kind, int functionIndex, Argument first, Argument second, Argument third, ResultKind resultKind, GradientFillFormat format) {
		Argument[] stack = this.NodeStack;
		stack[0] = first;
		stack[1] = second;
		stack[2] = third;
		Argument result = this.CreateFunctionCall(kind, functionIndex, 0, 3, format);
		stack[0] = (stack[1] = (stack[2] = null));
		return result;
	}

	/// <summary>
	/// The four operands fill slots 0 to 3 and are cleared after the call is built.
	/// </summary>
	internal Argument EmitQuaternary(NodeKind kind, int functionIndex, Argument first, Argument second, Argument third, Argument fourth, GradientFillFormat format) {
		Argument[] stack = this.NodeStack;
		stack[0] = first;
		stack[1] = second;
		stack[2] = third;
		stack[3] = fourth;
		Argument result = this.CreateFunctionCall(kind, functionIndex, 0, 4, format);
		stack[0] = (stack[1] = (stack[2] = (stack[3] = null)));
		return result;
	}
}
