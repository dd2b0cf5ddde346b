/*
 * Holds a cell-value holder that turns a boxed value or a text source into a number, text, boolean
 * or error result, and then writes that result out as text or a serialized record. It also holds
 * the abstract base for formula-tree nodes. The base keeps the node's flags, a child count fixed
 * at construction and a visit counter, and answers structural questions by recursing through its
 * children with the indexer. Its evaluation helpers push each argument's operand onto the
 * context's slot stack and check whether any argument is an array. They then call the per-element
 * hook once, or loop over rows and columns, loading each element into scratch slots and storing
 * results or errors in a result array. Each helper pairs its slot pushes with pops and restores
 * the context's array row, array column and error state after looping.
 */
using System;

internal partial class BondFunctions
{
    internal partial class CellValue2 : SpreadsheetGear.CustomFunctions.IValue
    {
        /// <summary>
        /// Bits that ConvertOperand tests one at a time. The Numbers bit only decides whether
        /// leading whitespace is skipped before the later parses. The Text bit gates the full
        /// number parse, and Booleans and Errors gate the other two reads.
        /// </summary>
        [Flags]
        internal enum ConversionFlags
        {
            Numbers = 1,
            Text = 2,
            Booleans = 4,
            Errors = 8,
            /// <summary>
            /// All is 1|2|4|8. NonNumeric (0xE) drops only the Numbers bit, so ConvertOperand then
            /// leaves leading whitespace in front of the later parses.
            /// </summary>
            All = 0xF,
            NonNumeric = 0xE
        }

        /// <summary>
        /// Written through the out argument of TryReadBoolean even when trailing text keeps the
        /// kind from becoming Boolean.
        /// </summary>
        internal bool BoolValue;

        /// <summary>
        /// Passed by ref to the tokenizer reads, the writer and the normalizers, which all act on
        /// this field directly.
        /// </summary>
        internal double NumberValue;

        /// <summary>
        /// Serves both as the format handed to the tokenizer and as the payload of a Text result in
        /// WriteValue and SerializeTo.
        /// </summary>
        internal TagTable Format;

        /// <summary>
        /// Holds a ValueError narrowed to a byte. GetErrorValue casts it back.
        /// </summary>
        private byte errorCode;

        /// <summary>
        /// Dispatches on the runtime type of the boxed value. Only double, string, bool and
        /// ValueError are accepted. Anything else, including null or a boxed int such as 5, returns
        /// false and leaves the value untouched.
        /// </summary>
        internal bool TrySetValue(object value)
        {
            if (value is double)
            {
                SetDouble((double)value);
            }
            else if (value is string)
            {
                SetText(value.ToString());
            }
            else if (value is bool)
            {
                SetBool((bool)value);
            }
            else
            {
                if (!(value is SpreadsheetGear.ValueError))
                {
                    return false;
                }
                SetError((SpreadsheetGear.ValueError)value);
            }
            return true;
        }

        /// <summary>
        /// Sets the kind to Number first, then screens the magnitude. NaN and infinities fail the
        /// first test, because Math.Abs(NaN) is NaN and compares false, so they become #NUM!.
        /// Magnitudes below the smallest normal double are flushed to 0.0. For example, 1e-310
        /// stores 0.0 and -0.0 stores +0.0, while 3.5 is kept as is.
        /// </summary>
        internal void SetNumber(double value)
        {
            SetKind(ResultKind.Number);
            double magnitude = Math.Abs(value);
            if (magnitude <= 1.7976931348623157E+308)
            {
                if (magnitude >= 2.2250738585072014E-308)
                {
                    NumberValue = value;
                }
                else
                {
                    NumberValue = 0.0;
                }
            }
            else
            {
                SetError(SpreadsheetGear.ValueError.Num);
            }
        }

        /// <summary>
        /// Applies the same screening as SetNumber to the value already in NumberValue. It reports
        /// #NUM! through the context overload of SetError. The negated test sends NaN to the error
        /// branch as well as infinities.
        /// </summary>
        internal void NormalizeNumber(ref FormulaCompiler.CalcContext context)
        {
            SetKind(ResultKind.Number);
            double magnitude = Math.Abs(NumberValue);
            if (!(magnitude <= 1.7976931348623157E+308))
            {
                SetError(ref context, SpreadsheetGear.ValueError.Num);
            }
            else if (magnitude < 2.2250738585072014E-308)
            {
                NumberValue = 0.0;
            }
        }

        /// <summary>
        /// The store has to come first, because NormalizeNumber reads the field rather than a
        /// parameter.
        /// </summary>
        internal void AssignNumber(ref FormulaCompiler.CalcContext context, double value)
        {
            NumberValue = value;
            NormalizeNumber(ref context);
        }

        /// <summary>
        /// The referenced double is only read. Normalization changes NumberValue, not the caller's
        /// variable.
        /// </summary>
        internal void AssignNumberByRef(ref FormulaCompiler.CalcContext context, ref double value)
        {
            NumberValue = value;
            NormalizeNumber(ref context);
        }

        /// <summary>
        /// Leaves the holder as the number 0.
        /// </summary>
        internal void Reset()
        {
            NumberValue = 0.0;
            SetKind(ResultKind.Number);
        }

        /// <summary>
        /// A Number result is added to the context's accumulator and an Error result is raised on
        /// the context. Any other kind, such as Text or Boolean, contributes nothing.
        /// </summary>
        internal void WriteResult(ref FormulaCompiler.CalcContext context)
        {
            if (GetKind() == ResultKind.Number)
            {
                context.Accumulator.Add(NumberValue);
            }
            else if (GetKind() == ResultKind.Error)
            {
                context.SetError(GetError());
            }
        }

        /// <summary>
        /// Takes the source, parse flag and parse mode from the context and forwards them with the
        /// caller's flags.
        /// </summary>
        internal void EvaluateWithFlags(ref FormulaCompiler.CalcContext context, ConversionFlags flags)
        {
            ConvertOperand(context.GetParseSource(), context.GetParseFlag(), flags, context.GetParseMode());
        }

        /// <summary>
        /// Makes two passes over the source. First it skips whitespace and tries a plain number
        /// read; any outcome other than NoNumber makes the result a Number. Otherwise it rewinds
        /// and tries, as the flags allow, a full number parse, a boolean word, then an error
        /// literal. A boolean or error counts only if it ends the source. When nothing matches, the
        /// kind is left as it was.
        /// </summary>
        internal void ConvertOperand(ValueSource source, bool parseOption, ConversionFlags flags, int parseMode = -1)
        {
            FormulaTokenizer tokenizer = new FormulaTokenizer(source, Format);
            tokenizer.SkipWhitespace();
            if (tokenizer.ReadNumber(ref NumberValue, false, false) != FormulaTokenizer.ReadResult.NoNumber)
            {
                SetKind(ResultKind.Number);
                return;
            }
            // Passed by ref to TryParseNumber and not read again here.
            int startOfFraction = 0;
            // Rewinds so the flagged attempts start from the beginning of the source, wherever the
            // first read stopped.
            tokenizer.SetPosition(0);
            if ((flags & ConversionFlags.Numbers) != 0)
            {
                tokenizer.SkipWhitespace();
            }
            if ((flags & ConversionFlags.Text) != 0 && tokenizer.TryParseNumber(ref NumberValue, ref startOfFraction, parseOption, parseMode, false))
            {
                SetKind(ResultKind.Number);
            }
            else if ((flags & ConversionFlags.Booleans) != 0 && tokenizer.TryReadBoolean(out BoolValue))
            {
                // A boolean word followed by more characters leaves the kind unchanged, although
                // BoolValue has already been written.
                if (tokenizer.IsAtEnd())
                {
                    SetKind(ResultKind.Boolean);
                }
            }
            else if ((flags & ConversionFlags.Errors) != 0 && tokenizer.TryReadError(out SpreadsheetGear.ValueError error))
            {
                // The error code is stored before the end check, so it changes even when trailing
                // text keeps the kind unchanged.
                SetErrorValue(error);
                if (tokenizer.IsAtEnd())
                {
                    SetKind(ResultKind.Error);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as ConvertOperand with every conversion enabled and the parse
        /// flag and mode taken from the context. It does not rewind after the first read, and it
        /// raises #VALUE! on the context when no parse matches.
        /// </summary>
        internal void ConvertArgument(ref FormulaCompiler.CalcContext context)
        {
            FormulaTokenizer tokenizer = new FormulaTokenizer(context.GetParseSource(), Format);
            tokenizer.SkipWhitespace();
            if (tokenizer.ReadNumber(ref NumberValue, false, false) != FormulaTokenizer.ReadResult.NoNumber)
            {
                SetKind(ResultKind.Number);
                return;
            }
            // There is no SetPosition(0) here, so the later attempts continue from the tokenizer's
            // current position.
            int startOfFraction = 0;
            if (tokenizer.TryParseNumber(ref NumberValue, ref startOfFraction, context.GetParseFlag(), context.GetParseMode(), false))
            {
                SetKind(ResultKind.Number);
            }
            else if (tokenizer.TryReadBoolean(out BoolValue))
            {
                if (tokenizer.IsAtEnd())
                {
                    SetKind(ResultKind.Boolean);
                }
            }
            else if (tokenizer.TryReadError(out SpreadsheetGear.ValueError error))
            {
                SetErrorValue(error);
                if (tokenizer.IsAtEnd())
                {
                    SetKind(ResultKind.Error);
                }
            }
            else
            {
                // Reached only when all three attempts fail. A boolean or error literal followed
                // by extra text does not raise #VALUE!; it just leaves the kind unchanged.
                context.SetError(SpreadsheetGear.ValueError.Value);
            }
        }

        /// <summary>
        /// Renders with the context's format source.
        /// </summary>
        internal void WriteTo(ref FormulaCompiler.CalcContext context, ref TagTable tags, bool replace)
        {
            WriteValue(context.GetFormatSource(), ref tags, replace);
        }

        /// <summary>
        /// Appends the current value to tags. A number goes through AppendNumber with 15 as its
        /// precision argument. Text copies the Format tags, replacing the target's contents when
        /// replace is set and appending otherwise. Booleans and errors are turned into text by the
        /// source. Any other kind appends nothing.
        /// </summary>
        internal void WriteValue(ValueSource source, ref TagTable tags, bool replace)
        {
            switch (GetKind())
            {
                case ResultKind.Number:
                    tags.AppendNumber(NumberValue, 15, source);
                    break;
                case ResultKind.Text:
                    if (replace)
                    {
                        tags.Assign(ref Format);
                    }
                    else
                    {
                        tags.Append(ref Format);
                    }
                    break;
                case ResultKind.Boolean:
                    tags.AppendText(source.ToText(GetBool()));
                    break;
                case ResultKind.Error:
                    tags.AppendText(source.ToText(GetError()));
                    break;
            }
        }

        /// <summary>
        /// Writes an integer tag followed by a payload: 1 and the double, 2 and the format tags, 4
        /// and 0 or 1, or 16 and the worksheet error code. The boolean and error forms are followed
        /// by WritePadding(7). The default branch also catches any kind not listed, such as Empty,
        /// and writes it in the error form.
        /// </summary>
        internal void SerializeTo(ref CalcKind.ResultWriter writer)
        {
            switch (GetKind())
            {
                case ResultKind.Number:
                    writer.WriteInt(1);
                    writer.WriteDouble(ref NumberValue);
                    break;
                case ResultKind.Text:
                    writer.WriteInt(2);
                    writer.WriteTags(ref Format, false);
                    break;
                case ResultKind.Boolean:
                    writer.WriteInt(4);
                    writer.WriteInt(GetBool() ? 1 : 0);
                    writer.WritePadding(7);
                    break;
                default:
                    writer.WriteInt(16);
                    writer.WriteInt((int)Worksheet.ToErrorCode(GetError()));
                    writer.WritePadding(7);
                    break;
            }
        }

        /// <summary>
        /// Reads the byte stored by SetErrorValue back as a ValueError.
        /// </summary>
        internal SpreadsheetGear.ValueError GetErrorValue()
        {
            return (SpreadsheetGear.ValueError)errorCode;
        }

        internal void SetErrorValue(SpreadsheetGear.ValueError value)
        {
            errorCode = (byte)value;
        }
    }

    internal abstract partial class Argument : IFormulaNode, IEquatable<Argument>
    {
        /// <summary>
        /// Set once in the constructors and read by the flag tests below.
        /// </summary>
        protected FunctionFlags Flags;

        /// <summary>
        /// Fixed at construction from the count argument. The recursive helpers loop up to this
        /// value and reach the children through the indexer.
        /// </summary>
        private readonly byte childCount;

        /// <summary>
        /// Counts calls to IncrementRefCount. Only the call that finds it at zero recurses into the
        /// children.
        /// </summary>
        private uint visitCount;

        private byte auxiliaryTag;

        /// <summary>
        /// Delegates to GetBaseHashCode. Equality is left to the abstract Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return GetBaseHashCode();
        }

        /// <summary>
        /// A node whose kind counts as a number kind always gets ImplicitWrap added to the flags it
        /// was given.
        /// </summary>
        internal Argument(CalcKind.NodeKind kind, FunctionFlags flags, int count)
        {
            SetNodeKind(kind);
            if (BondFunctions.IsNumberKind(kind))
            {
                flags |= FunctionFlags.ImplicitWrap;
            }
            Flags = flags;
            childCount = (byte)count;
        }

        /// <summary>
        /// Unless the node's own flags include Isolated, it inherits the listed reference,
        /// constant, array, conditional, wrap, result, operator and volatile bits from
        /// inheritedFlags. An Isolated node inherits only Constant. For example, inheritedFlags of
        /// Volatile|Constant gives an Isolated node just Constant.
        /// </summary>
        internal Argument(CalcKind.NodeKind kind, FunctionFlags flags, FunctionFlags inheritedFlags, int count)
        {
            SetNodeKind(kind);
            if (BondFunctions.IsNumberKind(kind))
            {
                flags |= FunctionFlags.ImplicitWrap;
            }
            if ((flags & FunctionFlags.Isolated) == 0)
            {
                flags |= inheritedFlags & (FunctionFlags.Reference | FunctionFlags.CellReference | FunctionFlags.NamedReference | FunctionFlags.Constant | FunctionFlags.ArrayArgument | FunctionFlags.Conditional | FunctionFlags.ImplicitWrap | FunctionFlags.ArrayResult | FunctionFlags.Operator | FunctionFlags.Volatile);
            }
            else
            {
                flags |= inheritedFlags & FunctionFlags.Constant;
            }
            Flags = flags;
            childCount = (byte)count;
        }

        /// <summary>
        /// Subclasses define equality. GetHashCode stays on the base hash code.
        /// </summary>
        public abstract bool Equals(Argument other);

        /// <summary>
        /// Places this node's value into result. The evaluation helpers below call this for each
        /// argument before deciding how to compute.
        /// </summary>
        internal abstract void PushOperand(ref FormulaCompiler.CalcContext context, IOperand result);

        /// <summary>
        /// Produces a copy of this node tied to the given record context.
        /// </summary>
        internal abstract Argument CloneWith(RecordContext context);

        internal abstract void Visit(FormulaCompiler compiler);

        /// <summary>
        /// The base has no children: get returns null and set is ignored. The recursive helpers
        /// call this[i] for each i below the child count, so a subclass with children has to
        /// override it.
        /// </summary>
        internal virtual Argument this[int index]
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal int GetChildCount()
        {
            return childCount;
        }

        /// <summary>
        /// Default is an empty range. The setter below ignores its value.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal virtual CellRange2 GetConstantValue()
        {
            return default(CellRange2);
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal virtual void SetConstantValue(CellRange2 value)
        {
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal FunctionFlags GetFlags()
        {
            return Flags;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsVolatile()
        {
            return (Flags & FunctionFlags.Volatile) != 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsImplicitlyWrapped()
        {
            return (GetFlags() & FunctionFlags.ImplicitWrap) != 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsOperandFlagged()
        {
            // Tests only the NamedReference bit. ReleaseUnusedChildren uses it to decide which
            // children to walk into.
            return (GetFlags() & FunctionFlags.NamedReference) != 0;
        }

        /// <summary>
        /// True when any of the Reference, CellReference or NamedReference bits is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasOperandFlags()
        {
            return (GetFlags() & (FunctionFlags.Reference | FunctionFlags.CellReference | FunctionFlags.NamedReference)) != 0;
        }

        /// <summary>
        /// True if this is a RangeNode with more than one child, otherwise if any descendant
        /// qualifies. A leaf that is not such a range returns false without looping.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool ContainsRangeReference()
        {
            byte count = childCount;
            if (count > 1 && this is RangeNode)
            {
                return true;
            }
            for (int i = 0; i < count; i++)
            {
                if (this[i].ContainsRangeReference())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like ContainsRangeReference, but an AggregateFunction also qualifies when it has more
        /// than two children. With three children it returns true at once; with two the search goes
        /// on into the children.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool ContainsMultiRange()
        {
            byte count = childCount;
            if (count > 1 && ((this is RangeNode) || (count > 2 && this is AggregateFunction)))
            {
                return true;
            }
            for (int i = 0; i < count; i++)
            {
                if (this[i].ContainsMultiRange())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A node qualifies only if it carries a reference bit. An operator qualifies if it is a
        /// binary node whose two children both qualify, or a unary or prefix node whose child
        /// qualifies; any other operator fails. A non-operator qualifies if it is a leaf or if its
        /// first child qualifies; later children are not checked.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsSimpleConstant()
        {
            if (!HasOperandFlags())
            {
                return false;
            }
            if ((GetFlags() & FunctionFlags.Operator) != 0)
            {
                if (GetChildCount() == 2 && this is BinaryNode)
                {
                    return this[0].IsSimpleConstant() && this[1].IsSimpleConstant();
                }
                if (GetChildCount() == 1 && (this is UnaryNode || this is PrefixNode))
                {
                    return this[0].IsSimpleConstant();
                }
                return false;
            }
            if (GetChildCount() == 0)
            {
                return true;
            }
            return this[0].IsSimpleConstant();
        }

        /// <summary>
        /// Any of the CellReference, NamedReference or ArrayResult bits gives true at once. Without
        /// those, only a node with the Reference bit looks further: numeric and text nodes ask
        /// DependsOnCell, and other nodes ask each child in turn. A node with none of these bits
        /// returns false.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool ReferencesCell()
        {
            if ((GetFlags() & (FunctionFlags.CellReference | FunctionFlags.NamedReference | FunctionFlags.ArrayResult)) != 0)
            {
                return true;
            }
            if (IsReference())
            {
                NumericNode numericNode = this as NumericNode;
                if (numericNode != null)
                {
                    return numericNode.DependsOnCell();
                }
                TextNode textNode = this as TextNode;
                if (textNode != null)
                {
                    return textNode.DependsOnCell();
                }
                for (int i = 0; i < GetChildCount(); i++)
                {
                    if (this[i].ReferencesCell())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The base cannot evaluate on its own. It returns false and leaves range untouched.
        /// </summary>
        internal virtual bool TryEvaluate(Worksheet sheet, ref CellRange2 range)
        {
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsRangeOperand()
        {
            return (Flags & FunctionFlags.RangeOperand) != 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsReference()
        {
            return (Flags & FunctionFlags.Reference) != 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsCellReference()
        {
            return (Flags & FunctionFlags.CellReference) != 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal CalcKind.NodeKind GetNodeKind()
        {
            return GetStoredKind();
        }

        /// <summary>
        /// Looks through unary and prefix nodes to the kind of their operand, at any depth.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool ReturnsNumber()
        {
            if (this is UnaryNode || this is PrefixNode)
            {
                return this[0].ReturnsNumber();
            }
            return BondFunctions.IsNumberKind(GetNodeKind());
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool ReturnsText()
        {
            if (this is UnaryNode || this is PrefixNode)
            {
                return this[0].ReturnsText();
            }
            return BondFunctions.IsTextKind(GetNodeKind());
        }

        /// <summary>
        /// Looks through unary nodes only. A prefix node is judged by its own kind.
        /// </summary>
        internal bool IsBlankOperand()
        {
            if (this is UnaryNode)
            {
                return this[0].IsBlankOperand();
            }
            return GetNodeKind() == CalcKind.NodeKind.Blank;
        }

        /// <summary>
        /// True for any flag combination other than none.
        /// </summary>
        internal static bool IsNonZero(EvalFlags flags)
        {
            return flags != 0;
        }

        /// <summary>
        /// The base reports no flags, so CanUseCache and IsOptionalArgument are false unless a
        /// subclass overrides this.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal virtual EvalFlags GetEvaluationFlags()
        {
            return 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool CanUseCache()
        {
            return (GetEvaluationFlags() & EvalFlags.Cacheable) != 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsSpecialForm()
        {
            return BondFunctions.IsSpecialFormFlags(GetFlags());
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsNonVolatile()
        {
            return BondFunctions.IsNonVolatileFlags(GetFlags());
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsErrorKind()
        {
            return BondFunctions.IsErrorNodeKind(GetNodeKind());
        }

        /// <summary>
        /// True when the Constant flag is set or the node's kind is not a volatile kind.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool AlwaysConstant()
        {
            if ((this.GetFlags() & FunctionFlags.Constant) == 0)
            {
                return !this.IsVolatileKind();
            }
            return true;
        }

        /// <summary>
        /// A node that AlwaysConstant accepts answers true for every row and column. Other nodes
        /// search their range operands through ContainsAny.
        /// </summary>
        internal bool ContainsValue(int row, int column)
        {
            if (this.AlwaysConstant())
            {
                return true;
            }
            return this.ContainsAny(row, column);
        }

        /// <summary>
        /// SingleResult limits the result to Scalar; without it, Array and Reference are both
        /// allowed.
        /// </summary>
        internal static ResultKinds GetResultKinds(FunctionFlags flags)
        {
            if ((flags & FunctionFlags.SingleResult) != 0)
            {
                return ResultKinds.Scalar;
            }
            return ResultKinds.Array | ResultKinds.Reference;
        }

        /// <summary>
        /// A special form reports Array|Reference without registering a dependency. Other nodes add
        /// a dependency to the context and report Scalar.
        /// </summary>
        internal virtual ResultKinds Evaluate(ref FormulaCompiler.CalcContext context, int index, EvalOptions options, bool force = false)
        {
            if (IsSpecialForm())
            {
                return ResultKinds.Array | ResultKinds.Reference;
            }
            context.AddDependency();
            return ResultKinds.Scalar;
        }

        /// <summary>
        /// Searches only children flagged as range operands. A leaf, or a node whose children are
        /// not range operands, gives false.
        /// </summary>
        protected virtual bool ContainsAny(int row, int column)
        {
            for (int i = 0; i < GetChildCount(); i++)
            {
                if (this[i].IsRangeOperand() && this[i].ContainsAny(row, column))
                {
                    return true;
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool ReturnsBoolean()
        {
            if (this is UnaryNode || this is PrefixNode)
            {
                return this[0].ReturnsBoolean();
            }
            return BondFunctions.IsBooleanKind(GetNodeKind());
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsOptionalArgument()
        {
            return (this.GetEvaluationFlags() & EvalFlags.Optional) != 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsStringKind()
        {
            return BondFunctions.IsStringNodeKind(GetNodeKind());
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsVolatileKind()
        {
            return BondFunctions.IsVolatileNodeKind(GetNodeKind());
        }

        /// <summary>
        /// Returns true when this node carries a reference or volatile bit. Otherwise it walks down
        /// through chained unary and prefix nodes, looking at each node's base kind. Indirect or
        /// offset kinds give true, and a function kind hands the answer to
        /// RequiresFunctionErrorCheck, called on this node. The walk stops with false at the first
        /// node that is neither kind and not a unary or prefix node.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool RequiresErrorCheck()
        {
            if ((Flags & (FunctionFlags.Reference | FunctionFlags.CellReference | FunctionFlags.NamedReference | FunctionFlags.Volatile)) != 0)
            {
                return true;
            }
            Argument current = this;
            while (true)
            {
                CalcKind.NodeKind kind = BondFunctions.GetBaseKind(current.GetStoredKind());
                if (kind == CalcKind.NodeKind.Function)
                {
                    return RequiresFunctionErrorCheck();
                }
                if (kind == CalcKind.NodeKind.Indirect || kind == CalcKind.NodeKind.Offset || kind == CalcKind.NodeKind.IndirectArray || kind == CalcKind.NodeKind.OffsetArray)
                {
                    return true;
                }
                if (!(current is UnaryNode) && !(current is PrefixNode))
                {
                    break;
                }
                current = current[0];
            }
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsArrayResult()
        {
            return (GetFlags() & FunctionFlags.ArrayResult) != 0;
        }

        /// <summary>
        /// Removes one layer only: a parenthesis or wrapper node yields its first child, and a
        /// Missing node yields null. Callers must handle null, and nested parentheses need repeated
        /// calls.
        /// </summary>
        internal Argument GetUnwrapped()
        {
            switch (GetNodeKind())
            {
                case CalcKind.NodeKind.Parenthesis:
                    return this[0];
                case CalcKind.NodeKind.Missing:
                    return null;
                default:
                    if (this is WrapperNode)
                    {
                        return this[0];
                    }
                    return this;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal uint GetVisitCount()
        {
            return visitCount;
        }

        /// <summary>
        /// Keeps only bits 5 and 6 of the kind. For example, kind value 0x47 maps to category 0x40.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal NodeCategory GetNodeCategory()
        {
            return (NodeCategory)((int)GetNodeKind() & 0x60);
        }

        /// <summary>
        /// Post-increments the counter and recurses only when it was zero before. A shared subtree
        /// reached twice is walked on the first visit; the second visit only raises this node's
        /// count from 1 to 2.
        /// </summary>
        internal virtual void IncrementRefCount()
        {
            if (visitCount++ == 0)
            {
                for (int i = 0; i < GetChildCount(); i++)
                {
                    this[i].IncrementRefCount();
                }
            }
        }

        /// <summary>
        /// A leaf that is a CellReferenceExpression is released. An inner node recurses only into
        /// children carrying the NamedReference bit, so other branches are never visited.
        /// </summary>
        internal void ReleaseUnusedChildren()
        {
            if (GetChildCount() == 0)
            {
                if (this is CellReferenceExpression expression)
                {
                    expression.Release();
                }
            }
            else
            {
                for (int i = 0; i < childCount; i++)
                {
                    if (this[i].IsOperandFlagged())
                    {
                        this[i].ReleaseUnusedChildren();
                    }
                }
            }
        }

        /// <summary>
        /// The emit hooks below do nothing in the base. Subclasses override the ones they support.
        /// </summary>
        internal virtual void EmitBool(ref FormulaCompiler.CalcContext context, bool value)
        {
        }

        internal virtual void EmitNumber(ref FormulaCompiler.CalcContext context, double value)
        {
        }

        /// <summary>
        /// Calls EmitNumber for values[offset] through values[offset + count - 1] in order. A count
        /// of zero emits nothing.
        /// </summary>
        internal virtual void EmitNumbers(ref FormulaCompiler.CalcContext context, double[] values, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                EmitNumber(ref context, values[offset + i]);
            }
        }

        /// <summary>
        /// Same as EmitNumbers, but each number is read from a value source with GetNumber.
        /// </summary>
        internal virtual void EmitQzValues(ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                EmitNumber(ref context, values[offset + i].GetNumber());
            }
        }

        internal virtual void EmitNode(ref FormulaCompiler.CalcContext context)
        {
        }

        /// <summary>
        /// By default this just forwards to EmitNode.
        /// </summary>
        internal virtual void Emit(ref FormulaCompiler.CalcContext context)
        {
            EmitNode(ref context);
        }

        /// <summary>
        /// Computes one element from operand into result. If operand is already the top slot,
        /// EmitError runs on it in place. Otherwise the operand is copied into a freshly pushed
        /// scratch slot and the computation uses that slot. When result is the slot that was on top
        /// before the push, the value is computed into the scratch slot and copied back. The
        /// scratch slot is popped before returning.
        /// </summary>
        internal virtual void EmitBinding(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 result)
        {
            IOperand top = context.Top();
            if (operand == top)
            {
                EmitError(ref context, context.TopIndex(), result);
                return;
            }
            context.PushSlot();
            IOperand temp = context.Top();
            temp.CopyFrom(ref context, operand, true);
            if (result != top)
            {
                EmitError(ref context, context.TopIndex(), result);
            }
            else
            {
                EmitError(ref context, context.TopIndex(), temp);
                temp.CopyTo(ref context, result);
            }
            context.PopSlot();
        }

        /// <summary>
        /// The two-operand form of EmitBinding. When left and right already occupy the top two
        /// slots, the hook runs on them in place. Otherwise both are copied into a new pair of
        /// slots, and the result goes through the copy when it aliases the slot that was second
        /// from the top. The pair is popped afterwards.
        /// </summary>
        internal virtual void EmitPair(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right, CellValue2 result)
        {
            int index = context.TopIndex() - 1;
            IOperand first = context.Slots()[index];
            if (left == first && right == context.Slots()[index + 1])
            {
                EmitError(ref context, index, result);
                return;
            }
            context.PushSlotPair();
            index = context.TopIndex() - 1;
            IOperand copy = context.Slots()[index];
            copy.CopyFrom(ref context, left, true);
            context.Slots()[index + 1].CopyFrom(ref context, right, true);
            if (result != first)
            {
                EmitError(ref context, index, result);
            }
            else
            {
                EmitError(ref context, index, copy);
                copy.CopyTo(ref context, result);
            }
            context.PopSlotPair();
        }

        /// <summary>
        /// The base per-element hook used by EmitBinding, EmitPair and the range loops. It ignores
        /// the slots at index and sets #N/A on result.
        /// </summary>
        internal virtual void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            result.SetError(ref context, SpreadsheetGear.ValueError.NA);
        }

        /// <summary>
        /// The base sets #N/A. The cast requires result to be a CellValue2; any other IOperand
        /// throws InvalidCastException.
        /// </summary>
        internal virtual void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetError(ref context, SpreadsheetGear.ValueError.NA);
        }

        /// <summary>
        /// After the argument fills result, an array triggers the element-by-element loop. Anything
        /// else is computed once through EmitBinding, with result acting as both input and output.
        /// </summary>
        internal void EvaluateSingle(ref FormulaCompiler.CalcContext context, IOperand result, Argument argument)
        {
            argument.PushOperand(ref context, result);
            if (IsArrayArgument(ref context, argument, result, 0))
            {
                EvaluateArray(ref context, result);
            }
            else
            {
                EmitBinding(ref context, result, result);
            }
        }

        /// <summary>
        /// The second operand lives in a pushed slot, which is popped at the end. The
        /// non-short-circuit | makes IsArrayArgument run for both arguments even when the first is
        /// already an array.
        /// </summary>
        internal void EvaluatePair(ref FormulaCompiler.CalcContext context, IOperand result, Argument first, Argument second)
        {
            first.PushOperand(ref context, result);
            context.PushSlot();
            IOperand secondOperand = context.Top();
            second.PushOperand(ref context, secondOperand);
            if (IsArrayArgument(ref context, first, result, 0) | IsArrayArgument(ref context, second, secondOperand, 1))
            {
                EvaluateBroadcast(ref context, result, secondOperand);
            }
            else
            {
                EmitPair(ref context, result, secondOperand, result);
            }
            context.PopSlot();
        }

        /// <summary>
        /// Captures the top index before pushing, because EvaluateRange reads the arguments from
        /// slot start onward. This assumes result is the slot at the current top. Every
        /// IsArrayArgument call runs, and the two pushed slots are popped afterwards.
        /// </summary>
        internal void EvaluateTriple(ref FormulaCompiler.CalcContext context, IOperand result, Argument first, Argument second, Argument third)
        {
            int start = context.TopIndex();
            first.PushOperand(ref context, result);
            context.PushSlot();
            IOperand secondOperand = context.Top();
            second.PushOperand(ref context, secondOperand);
            context.PushSlot();
            IOperand thirdOperand = context.Top();
            third.PushOperand(ref context, thirdOperand);
            if (IsArrayArgument(ref context, first, result, 0) | IsArrayArgument(ref context, second, secondOperand, 1) | IsArrayArgument(ref context, third, thirdOperand, 2))
            {
                EvaluateRange(ref context, start, false);
            }
            else
            {
                EmitError(ref context, start, result);
            }
            context.PopSlots(2);
        }

        /// <summary>
        /// Same as EvaluateTriple with a fourth argument: three slots are pushed above result and
        /// PopSlots(3) removes them.
        /// </summary>
        internal void EvaluateQuad(ref FormulaCompiler.CalcContext context, IOperand result, Argument first, Argument second, Argument third, Argument fourth)
        {
            int start = context.TopIndex();
            first.PushOperand(ref context, result);
            context.PushSlot();
            IOperand secondOperand = context.Top();
            second.PushOperand(ref context, secondOperand);
            context.PushSlot();
            IOperand thirdOperand = context.Top();
            third.PushOperand(ref context, thirdOperand);
            context.PushSlot();
            IOperand fourthOperand = context.Top();
            fourth.PushOperand(ref context, fourthOperand);
            if (IsArrayArgument(ref context, first, result, 0) | IsArrayArgument(ref context, second, secondOperand, 1) | IsArrayArgument(ref context, third, thirdOperand, 2) | IsArrayArgument(ref context, fourth, fourthOperand, 3))
            {
                EvaluateRange(ref context, start, false);
            }
            else
            {
                EmitError(ref context, start, result);
            }
            context.PopSlots(3);
        }

        /// <summary>
        /// Loops to the node's child count rather than arguments.Length, so the array must hold at
        /// least that many entries. With four children it pushes three slots, one per extra
        /// argument, and PopSlots(3) removes them.
        /// </summary>
        internal void EvaluateAll(ref FormulaCompiler.CalcContext context, IOperand result, Argument[] arguments)
        {
            int start = context.TopIndex();
            Argument argument = arguments[0];
            argument.PushOperand(ref context, result);
            bool needsArray = IsArrayArgument(ref context, argument, result, 0);
            for (int i = 1; i < GetChildCount(); i++)
            {
                context.PushSlot();
                IOperand operand = context.Top();
                argument = arguments[i];
                argument.PushOperand(ref context, operand);
                needsArray |= IsArrayArgument(ref context, argument, operand, i);
            }
            if (needsArray)
            {
                EvaluateRange(ref context, start, false);
            }
            else
            {
                EmitError(ref context, start, result);
            }
            context.PopSlots(GetChildCount() - 1);
        }

        /// <summary>
        /// Fills result and stores any context error into it. Kinds below 64 keep whatever was
        /// produced. Kinds from 64 to 95 keep plain values and single-cell ranges, convert
        /// multi-cell ranges to values, and convert any other kind and return. Kinds from 96 up
        /// convert arrays and matrices, resolve references, and leave everything else alone.
        /// </summary>
        internal virtual void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            PushOperand(ref context, result);
            if (context.HasError())
            {
                result.StoreError(ref context);
                return;
            }
            if ((int)GetNodeKind() < 64)
            {
                return;
            }
            if ((int)GetNodeKind() < 96)
            {
                switch (result.GetResultKind())
                {
                    case ResultKind.Empty:
                    case ResultKind.Number:
                    case ResultKind.Text:
                    case ResultKind.Boolean:
                    case ResultKind.Error:
                    case ResultKind.Missing:
                        break;
                    case ResultKind.Range:
                        if (result.GetReference().IsMultiCell)
                        {
                            result.ConvertToValue(ref context);
                        }
                        break;
                    default:
                        result.ConvertToValue(ref context);
                        return;
                }
            }
            else
            {
                switch (result.GetResultKind())
                {
                    case ResultKind.Array:
                    case ResultKind.Matrix:
                        {
                            result.ConvertToValue(ref context);
                            return;
                        }
                    case ResultKind.Reference:
                        break;
                    default:
                        return;
                }
                result.Resolve(ref context, false);
            }
        }

        /// <summary>
        /// Does nothing but copy the error into operand when the context already holds one.
        /// Otherwise it builds a result array of the operand's size and fills it row by row through
        /// one scratch slot. An error from an element lands in that element, and the context is
        /// cleared before the next one. For example, with 2 columns and 3 rows, row 1 column 0 gets
        /// index 2.
        /// </summary>
        internal void EvaluateArray(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            int columns = 0;
            int rows = 0;
            int savedColumn = context.ArrayColumn;
            int savedRow = context.ArrayRow;
            if (context.IsOk())
            {
                bool savedState = context.SaveErrorState();
                operand.GetDimensions(ref columns, ref rows);
                ResultArray results = operand.CreateResultArray(ref context, columns, rows, false);
                context.PushSlot();
                IOperand element = context.Top();
                int index = 0;
                for (int row = 0; row < rows; row++)
                {
                    context.ArrayRow = row;
                    for (int column = 0; column < columns; column++)
                    {
                        context.ArrayColumn = column;
                        context.ResetError();
                        operand.LoadElement(ref context, element);
                        EmitBinding(ref context, element, results.ItemAt(index));
                        if (context.HasError())
                        {
                            results.ItemAt(index).SetError(context.GetError());
                        }
                        index++;
                    }
                }
                // The scratch slot is popped and the saved error state and array position are
                // restored before the array is stored, so the caller sees the context as it was.
                context.PopSlot();
                context.RestoreErrorState(savedState);
                context.ArrayColumn = savedColumn;
                context.ArrayRow = savedRow;
                context.ResetError();
                operand.SetArray(ref context, results);
            }
            else
            {
                operand.SetError(context.GetError());
            }
        }

        /// <summary>
        /// Each array side gets its own scratch slot for per-element loads, while a scalar side is
        /// used in place. An error held by a scalar side is raised again for every element. Both
        /// GetDimensions calls write the same columns and rows variables. With neither side an
        /// array they stay 0 and no element is computed. Nothing changes when the context already
        /// holds an error.
        /// </summary>
        internal void EvaluateBroadcast(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right)
        {
            ResultArray results = null;
            int columns = 0;
            int rows = 0;
            int savedColumn = context.ArrayColumn;
            int savedRow = context.ArrayRow;
            IOperand leftElement = left;
            IOperand rightElement = right;
            if (context.IsOk())
            {
                bool savedState = context.SaveErrorState();
                bool leftIsScalar = false;
                if (leftElement.IsArray)
                {
                    leftElement.GetDimensions(ref columns, ref rows);
                    context.PushSlot();
                    leftElement = context.Top();
                }
                else
                {
                    leftIsScalar = true;
                }
                if (rightElement.IsArray)
                {
                    rightElement.GetDimensions(ref columns, ref rows);
                    context.PushSlot();
                    rightElement = context.Top();
                }
                results = left.CreateResultArray(ref context, columns, rows, leftIsScalar);
                int index = 0;
                for (int row = 0; row < rows; row++)
                {
                    context.ArrayRow = row;
                    for (int column = 0; column < columns; column++)
                    {
                        context.ArrayColumn = column;
                        context.ResetError();
                        if (leftElement != left)
                        {
                            left.LoadElement(ref context, leftElement);
                        }
                        else if (leftElement.IsError())
                        {
                            context.SetError(leftElement.GetError());
                        }
                        if (rightElement != right)
                        {
                            right.LoadElement(ref context, rightElement);
                        }
                        else if (rightElement.IsError())
                        {
                            context.SetError(rightElement.GetError());
                        }
                        EmitPair(ref context, leftElement, rightElement, results.ItemAt(index));
                        if (context.HasError())
                        {
                            results.ItemAt(index).SetError(context.GetError());
                        }
                        index++;
                    }
                }
                context.RestoreErrorState(savedState);
                context.ArrayColumn = savedColumn;
                context.ArrayRow = savedRow;
                context.ResetError();
                left.SetArray(ref context, results);
                // Pops exactly the scratch slots pushed above. The comparison with the original
                // operands shows which sides received one.
                if (leftElement != left)
                {
                    context.PopSlot();
                }
                if (rightElement != right)
                {
                    context.PopSlot();
                }
            }
        }

        /// <summary>
        /// Operands sit in slots start through start + childCount - 1, and one scratch slot per
        /// child is pushed above them. For example, with start 5, three children and top 7, pushing
        /// gives top 10 and copyStart 8. Scalars are copied into their scratch slot once and array
        /// elements are loaded on each pass, so the hook always reads the scratch slots. Nothing
        /// happens when the context already holds an error.
        /// </summary>
        internal void EvaluateRange(ref FormulaCompiler.CalcContext context, int start, bool stopOnError = false)
        {
            int columns = 0;
            int rows = 0;
            int savedColumn = context.ArrayColumn;
            int savedRow = context.ArrayRow;
            ResultArray results = null;
            if (context.IsOk())
            {
                bool savedState = context.SaveErrorState();
                context.PushSlots(GetChildCount());
                int copyStart = context.TopIndex() - GetChildCount() + 1;
                bool firstIsScalar = false;
                for (int i = 0; i < GetChildCount(); i++)
                {
                    IOperand operand = context.Slots()[start + i];
                    if (operand.IsArray)
                    {
                        operand.GetDimensions(ref columns, ref rows);
                        continue;
                    }
                    if (i == 0)
                    {
                        firstIsScalar = true;
                    }
                    context.Slots()[copyStart + i].CopyFrom(ref context, operand, true);
                }
                results = context.Slots()[start].CreateResultArray(ref context, columns, rows, firstIsScalar);
                for (int row = 0; row < rows; row++)
                {
                    context.ArrayRow = row;
                    for (int column = 0; column < columns; column++)
                    {
                        context.ArrayColumn = column;
                        context.ResetError();
                        for (int k = 0; k < GetChildCount(); k++)
                        {
                            IOperand source = context.Slots()[start + k];
                            IOperand element = context.Slots()[copyStart + k];
                            if (source.IsArray)
                            {
                                source.LoadElement(ref context, element);
                            }
                            else if (element.IsError())
                            {
                                context.SetError(element.GetError());
                            }
                        }
                        EmitError(ref context, copyStart, results.ItemAt(column, row));
                        if (context.HasError())
                        {
                            if (stopOnError)
                            {
                                // Setting row to rows and breaking ends the inner loop and fails
                                // the outer condition, so the first error stops all computation.
                                row = rows;
                                break;
                            }
                            results.ItemAt(column, row).SetError(context.GetError());
                        }
                    }
                }
                context.RestoreErrorState(savedState);
                context.ArrayColumn = savedColumn;
                context.ArrayRow = savedRow;
                // Only without stopOnError is the error cleared here. With it, the remaining error
                // state decides below whether the start slot receives the array or the error.
                if (!stopOnError)
                {
                    context.ResetError();
                }
                if (context.IsOk())
                {
                    context.Slots()[start].SetArray(ref context, results);
                }
                else
                {
                    context.Slots()[start].SetError(context.GetError());
                }
                context.PopSlots(GetChildCount());
            }
        }

        /// <summary>
        /// Evaluates into a temporary slot through PrepareChild, which in the base sets #N/A,
        /// converts the value with ToInt and pops the slot before returning.
        /// </summary>
        internal virtual int EvaluateToInt(ref FormulaCompiler.CalcContext context)
        {
            context.PushSlot();
            IOperand operand = context.Top();
            PrepareChild(ref context, operand);
            int result = operand.ToInt(ref context);
            context.PopSlot();
            return result;
        }

        /// <summary>
        /// Same as EvaluateToInt, but converts with ToCount and passes option through.
        /// </summary>
        internal virtual int EvaluateToCount(ref FormulaCompiler.CalcContext context, bool option)
        {
            context.PushSlot();
            IOperand operand = context.Top();
            PrepareChild(ref context, operand);
            int result = operand.ToCount(ref context, option);
            context.PopSlot();
            return result;
        }
    }

}
