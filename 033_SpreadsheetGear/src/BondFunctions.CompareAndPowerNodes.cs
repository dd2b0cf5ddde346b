/*
 * Defines expression-tree nodes for formulas: range intersection, six comparison tests, a
 * missing-argument placeholder, multiplication, number constants, parentheses, a node that divides
 * its operand by 100 and prints a trailing '%', and exponentiation. Several subclasses fold a
 * stored constant or a fixed power into the arithmetic. Most nodes offer parallel evaluation
 * paths, and the overrides in each class repeat the same arithmetic: PrepareChild or PushOperand
 * fill an operand slot, StoreResult writes to a value source, EvaluateNumber returns a double and
 * PushNumber pushes onto context.Numbers. Operator nodes write their operands before their own
 * kind when serialized. CloneWith returns the same instance when the RecordContext reports nothing
 * to rebase or copy, and otherwise registers a rebuilt node of the same class.
 */
using System;
using System.Reflection;
using SpreadsheetGear;
internal partial class BondFunctions
{
    internal abstract partial class BinaryNode : BondFunctions.BinaryFunction2
    {
        /// <summary>
        /// Base for range-operator nodes. The base constructor receives the RangeOperator kind
        /// merged by WithClass with the class bits of nodeKind. operatorKind is stored separately
        /// in kind, and that stored value is what Precedence switches on and what Compile writes as
        /// the operator.
        /// </summary>
        internal BinaryNode(BondFunctions.CalcKind.NodeKind nodeKind, BondFunctions.CalcKind.NodeKind operatorKind, BondFunctions.FunctionFlags flags, BondFunctions.Argument left, BondFunctions.Argument right) : base(BondFunctions.Argument.WithClass(BondFunctions.CalcKind.NodeKind.RangeOperator, BondFunctions.Argument.GetClass(nodeKind)), flags, left, right)
        {
            this.kind = operatorKind;
        }
        /// <summary>
        /// Each operator kind gets its own value: Intersect 380, Union 381 and any other kind 382.
        /// The three are therefore ordered Intersect below Union below the rest.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal override int Precedence()
        {
            switch (this.kind)
            {
                case BondFunctions.CalcKind.NodeKind.Intersect:
                    return 380;
                case BondFunctions.CalcKind.NodeKind.Union:
                    return 381;
                default:
                    return 382;
            }
        }
        internal override void Format(ref global::FormulaCompiler.CalcContext context, BondFunctions.Argument parent, ref TagTable builder)
        {
            // Both operands are formatted with a null parent, so they get no spacing from this
            // node. Only the operator name is wrapped in the parent-driven leading and trailing
            // space. For IntersectNode the name is a single space, so the text is the left
            // operand, a space, then the right operand.
            leftOperand.Format(ref context, null, ref builder);
            BondFunctions.Argument.WriteLeadingSpace(parent, ref builder);
            builder.Append(this.GetName(ref context));
            BondFunctions.Argument.WriteTrailingSpace(parent, ref builder);
            rightOperand.Format(ref context, null, ref builder);
        }
        internal override void Compile(ref global::FormulaCompiler.CalcContext context, BondFunctions.SpreadNode spacing)
        {
            // When lengths are not omitted, a header comes first: a MemoryFunction kind carrying
            // this node's class, followed by two reserved bytes. Those bytes are back-patched with
            // the body length once the body has been written.
            bool omitLength = context.Options.OmitsLengths();
            int start = 0;
            if (!omitLength)
            {
                context.Output.WriteKind(BondFunctions.Argument.WithClass(BondFunctions.CalcKind.NodeKind.MemoryFunction, BondFunctions.Argument.GetClass(this.GetNodeKind())));
                // start records where the reserved length slot begins, so WriteInt16At can fill it
                // after the body size is known.
                start = context.Output.Position();
                context.Output.Skip(2);
            }
            // Operands are written before the operator kind, which gives postfix order. Spacing,
            // when supplied, goes between the right operand and the operator. A null spacing
            // simply skips that step.
            this.leftOperand.Serialize(ref context);
            this.rightOperand.Serialize(ref context);
            if (spacing != null)
            {
                spacing.EncodeSpacing(ref context);
            }
            context.Output.WriteKind(this.kind);
            if (!omitLength)
            {
                // The length counts only what follows the two reserved bytes. For example, start
                // 10 and a final position of 25 give 25 - 10 - 2 = 13.
                int length = context.Output.Position() - start - 2;
                context.Output.WriteInt16At(length, start);
            }
        }
    }
    /// <summary>
    /// Range intersection node. Its operator text is a single space. The flag set passed to the
    /// base here matches the one Visit uses, so the two must be changed together.
    /// </summary>
    internal sealed class IntersectNode : BondFunctions.BinaryNode
    {
        internal IntersectNode(BondFunctions.CalcKind.NodeKind nodeKind, BondFunctions.Argument left, BondFunctions.Argument right) : base(nodeKind, BondFunctions.CalcKind.NodeKind.Intersect, BondFunctions.FunctionFlags.Bit3 | BondFunctions.FunctionFlags.Bit11 | BondFunctions.FunctionFlags.Bit14, left, right) { }
        /// <summary>
        /// The left result goes straight into target, while the right result needs its own scratch
        /// slot. That slot is pushed first, filled by the right operand, intersected into target
        /// and only then popped. Popping before Intersect would release the slot while it is still
        /// read.
        /// </summary>
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.leftOperand.PrepareChild(ref context, target);
            context.PushSlot();
            BondFunctions.IOperand slot = context.TopSlot();
            this.rightOperand.PrepareChild(ref context, slot);
            target.Intersect(ref context, target, slot);
            context.PopSlot();
        }
        /// <summary>
        /// Same push, fill, intersect, pop sequence as PrepareChild, but each operand is filled
        /// through PushOperand.
        /// </summary>
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.leftOperand.PushOperand(ref context, target);
            context.PushSlot();
            BondFunctions.IOperand slot = context.TopSlot();
            this.rightOperand.PushOperand(ref context, slot);
            target.Intersect(ref context, target, slot);
            context.PopSlot();
        }
        /// <summary>
        /// Pops the pending argument and the current slot, then intersects the new top slot in
        /// place with the entry at SlotIndex() + 1, which is the slot just popped. This reads that
        /// entry after PopSlot, so its contents must still be present in Slots() at that point.
        /// </summary>
        internal override void Close(ref global::FormulaCompiler.CalcContext context)
        {
            context.PopArgument();
            context.PopSlot();
            BondFunctions.IOperand slot = context.TopSlot();
            slot.Intersect(ref context, slot, context.Slots()[context.SlotIndex() + 1]);
        }
        /// <summary>
        /// TryRebase may swap in new left and right operands. When it returns false, this node is
        /// returned unchanged. Otherwise a new IntersectNode with the same node kind is registered
        /// with the record.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.leftOperand;
            BondFunctions.Argument right = this.rightOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.IntersectNode(this.GetNodeKind(), left, right));
        }
        /// <summary>
        /// The incoming options and force are not passed on: the base evaluation always runs with
        /// Range2. The reference is then marked as used, and no result kinds are reported back to
        /// the caller.
        /// </summary>
        internal override BondFunctions.Argument.ResultKinds Evaluate(ref global::FormulaCompiler.CalcContext context, int depth, BondFunctions.EvalOptions options, bool force = false)
        {
            base.Evaluate(ref context, depth, BondFunctions.EvalOptions.Range2);
            context.MarkReferenceUsed();
            return BondFunctions.Argument.ResultKinds.None;
        }
        internal override void Visit(global::FormulaCompiler compiler)
        {
            this.CompileWith(compiler, BondFunctions.FunctionFlags.Bit3 | BondFunctions.FunctionFlags.Bit11 | BondFunctions.FunctionFlags.Bit14, this.leftOperand, this.rightOperand);
        }
        protected override string GetName(ref global::FormulaCompiler.CalcContext context)
        {
            return " ";
        }
    }
    /// <summary>
    /// Stateless test types used as T0 by the comparison nodes. Each receives the int result of a
    /// comparison. This one matches values below zero: -1 matches, while 0 and 1 do not.
    /// </summary>
    internal struct IsNegativeTest : BondFunctions.ICompareTest
    {
        public bool IsMatch(int value)
        {
            return value < 0;
        }
    }
    /// <summary>
    /// Matches zero and below: -1 and 0 match, 1 does not.
    /// </summary>
    internal struct IsNotPositiveTest : BondFunctions.ICompareTest
    {
        public bool IsMatch(int value)
        {
            return value <= 0;
        }
    }
    /// <summary>
    /// Matches only 0.
    /// </summary>
    internal struct IsZeroTest : BondFunctions.ICompareTest
    {
        public bool IsMatch(int value)
        {
            return value == 0;
        }
    }
    /// <summary>
    /// Matches zero and above: 0 and 1 match, -1 does not.
    /// </summary>
    internal struct IsNotNegativeTest : BondFunctions.ICompareTest
    {
        public bool IsMatch(int value)
        {
            return value >= 0;
        }
    }
    /// <summary>
    /// Matches only values above zero, so 1 matches and 0 does not.
    /// </summary>
    internal struct IsPositiveTest : BondFunctions.ICompareTest
    {
        public bool IsMatch(int value)
        {
            return value > 0;
        }
    }
    /// <summary>
    /// Matches any non-zero result, whether -1 or 1.
    /// </summary>
    internal struct IsNotZeroTest : BondFunctions.ICompareTest
    {
        public bool IsMatch(int value)
        {
            return value != 0;
        }
    }
    /// <summary>
    /// Comparison node. Its outcome is a T0 test applied to an int comparison result, and every
    /// value path here derives from Holds. A subclass that overrides Holds therefore changes the
    /// boolean, the 1/0 numeric form and the stored result all at once.
    /// </summary>
    internal class CompareNode<T0> : BondFunctions.BinaryExpression where T0 : BondFunctions.ICompareTest
    {
        /// <summary>
        /// Never assigned, so it holds default(T0). The test structs declare no fields, so calling
        /// IsMatch on that default value behaves the same as on any instance. Each closed
        /// CompareNode&lt;T0&gt; type has its own copy of this static.
        /// </summary>
        protected static T0 Tester;
        internal CompareNode(BondFunctions.CalcKind.NodeKind nodeKind, BondFunctions.Argument left, BondFunctions.Argument right) : base(nodeKind, BondFunctions.FunctionFlags.Bit9 | BondFunctions.FunctionFlags.Bit14, left, right) { }
        /// <summary>
        /// Computes Holds from the operand nodes and stores the boolean into the target slot.
        /// </summary>
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            target.SetBool(this.Holds(ref context));
        }
        /// <summary>
        /// For values already in operand slots: left is compared against right through CompareTo,
        /// and that int result is handed to the test.
        /// </summary>
        internal override void EmitPair(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand left, BondFunctions.IOperand right, BondFunctions.CellValue2 result)
        {
            result.SetBool(BondFunctions.CompareNode<T0>.TestValue(left.CompareTo(ref context, right)));
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            context.StoreBool(ref source, this.Holds(ref context));
        }
        /// <summary>
        /// firstOperand.CompareToNode(secondOperand) yields the int that is tested. For example,
        /// under IsNotPositiveTest a result of 0 or -1 holds and 1 does not.
        /// </summary>
        internal override bool Holds(ref global::FormulaCompiler.CalcContext context)
        {
            return BondFunctions.CompareNode<T0>.TestValue(this.firstOperand.CompareToNode(ref context, this.secondOperand));
        }
        /// <summary>
        /// A true comparison gives 1 and a false one gives 0.
        /// </summary>
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            if (!this.Holds(ref context))
            {
                return 0d;
            }
            return 1d;
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            // A true comparison pushes 1 and a false one pushes 0.
            context.Numbers.Push(this.Holds(ref context) ? 1d : 0d);
        }
        /// <summary>
        /// Rebuilds with the same T0 and node kind when TryRebase changed the operands; otherwise
        /// this node is reused.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.CompareNode<T0>(this.GetNodeKind(), left, right));
        }
        internal override void Visit(global::FormulaCompiler compiler)
        {
            this.CompileWith(compiler, BondFunctions.FunctionFlags.Bit9 | BondFunctions.FunctionFlags.Bit14, this.firstOperand, this.secondOperand);
        }
        /// <summary>
        /// The displayed operator comes from OperatorText for this node's kind, so a single class
        /// can stand for several comparison operators.
        /// </summary>
        protected override string GetName(ref global::FormulaCompiler.CalcContext context)
        {
            return BondFunctions.OperatorText(this.GetNodeKind());
        }
        /// <summary>
        /// Shared entry point for all Holds overrides, so every variant applies T0 the same way.
        /// </summary>
        protected static bool TestValue(int value)
        {
            return BondFunctions.CompareNode<T0>.Tester.IsMatch(value);
        }
    }
    /// <summary>
    /// Variant that compares the second operand against a stored threshold. Holds does not read the
    /// first operand, although it is kept for cloning.
    /// </summary>
    internal class NegatedCompareNode<T0> : BondFunctions.CompareNode<T0> where T0 : BondFunctions.ICompareTest
    {
        /// <summary>
        /// Constant compared against the second operand. CloneWith passes it on to the rebuilt
        /// node.
        /// </summary>
        private double threshold;
        internal NegatedCompareNode(BondFunctions.CalcKind.NodeKind nodeKind, BondFunctions.Argument left, BondFunctions.Argument right, double threshold) : base(nodeKind, left, right)
        {
            this.threshold = threshold;
        }
        /// <summary>
        /// CompareValue measures the second operand against the threshold. Negating that result
        /// swaps the order, so the test sees threshold against operand. For example, a CompareValue
        /// of 1 reaches the test as -1, which IsNegativeTest accepts.
        /// </summary>
        internal sealed override bool Holds(ref global::FormulaCompiler.CalcContext context)
        {
            return BondFunctions.CompareNode<T0>.TestValue(-this.secondOperand.CompareValue(ref context, ref this.threshold));
        }
        /// <summary>
        /// Rebuilt nodes carry the same threshold.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.NegatedCompareNode<T0>(this.GetNodeKind(), left, right, this.threshold));
        }
    }
    /// <summary>
    /// Variant that tests the negated sign of the second operand. The first operand is not read by
    /// Holds.
    /// </summary>
    internal class NegatedRightCompareNode<T0> : BondFunctions.CompareNode<T0> where T0 : BondFunctions.ICompareTest
    {
        internal NegatedRightCompareNode(BondFunctions.CalcKind.NodeKind nodeKind, BondFunctions.Argument left, BondFunctions.Argument right) : base(nodeKind, left, right) { }
        /// <summary>
        /// For example, a GetSign of 1 reaches the test as -1, so IsNotPositiveTest holds and
        /// IsPositiveTest does not.
        /// </summary>
        internal sealed override bool Holds(ref global::FormulaCompiler.CalcContext context)
        {
            return BondFunctions.CompareNode<T0>.TestValue(-this.secondOperand.GetSign(ref context));
        }
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.NegatedRightCompareNode<T0>(this.GetNodeKind(), left, right));
        }
    }
    /// <summary>
    /// Variant that compares the first operand against a stored threshold without negation. The
    /// second operand is not read by Holds.
    /// </summary>
    internal class OffsetCompareNode<T0> : BondFunctions.CompareNode<T0> where T0 : BondFunctions.ICompareTest
    {
        private double threshold;
        internal OffsetCompareNode(BondFunctions.CalcKind.NodeKind nodeKind, BondFunctions.Argument left, BondFunctions.Argument right, double threshold) : base(nodeKind, left, right)
        {
            this.threshold = threshold;
        }
        /// <summary>
        /// The result of CompareValue goes to the test unchanged. For example, a result of 1
        /// satisfies IsPositiveTest and IsNotNegativeTest.
        /// </summary>
        internal sealed override bool Holds(ref global::FormulaCompiler.CalcContext context)
        {
            return BondFunctions.CompareNode<T0>.TestValue(this.firstOperand.CompareValue(ref context, ref this.threshold));
        }
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.OffsetCompareNode<T0>(this.GetNodeKind(), left, right, this.threshold));
        }
    }
    /// <summary>
    /// Variant that tests the first operand's sign directly. The second operand is not read by
    /// Holds.
    /// </summary>
    internal class RightCompareNode<T0> : BondFunctions.CompareNode<T0> where T0 : BondFunctions.ICompareTest
    {
        internal RightCompareNode(BondFunctions.CalcKind.NodeKind nodeKind, BondFunctions.Argument left, BondFunctions.Argument right) : base(nodeKind, left, right) { }
        internal sealed override bool Holds(ref global::FormulaCompiler.CalcContext context)
        {
            return BondFunctions.CompareNode<T0>.TestValue(this.firstOperand.GetSign(ref context));
        }
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.RightCompareNode<T0>(this.GetNodeKind(), left, right));
        }
    }
    /// <summary>
    /// Operand-less node built with the MissingArgument kind. It writes missing into operand slots
    /// and an empty value into sources, evaluates to 0 as a number and returns the caller's
    /// fallback for boolean and ref-number requests.
    /// </summary>
    internal sealed class CellReferenceNode : BondFunctions.NullaryNode
    {
        internal CellReferenceNode() : base(BondFunctions.CalcKind.NodeKind.MissingArgument, BondFunctions.FunctionFlags.Bit6) { }
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            target.SetMissing();
        }
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            target.SetMissing();
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.SetEmpty(context.EmptyResult);
        }
        /// <summary>
        /// No operands, so the count is 0.
        /// </summary>
        internal override int ArgumentCount(ref global::FormulaCompiler.CalcContext context)
        {
            return 0;
        }
        /// <summary>
        /// Accepts the range only when 0 lies inside first..last. For example, first -2 and last 3
        /// return 0. First 1 and last 3 instead set the Value error and return first, which is 1.
        /// </summary>
        internal override int ValidateRange(ref global::FormulaCompiler.CalcContext context, int first, int last)
        {
            if (first <= 0 && last >= 0)
            {
                return 0;
            }
            context.SetError(SpreadsheetGear.ValueError.Value);
            return first;
        }
        /// <summary>
        /// Always picks the third choice; first and second are ignored.
        /// </summary>
        internal override int SelectThird(ref global::FormulaCompiler.CalcContext context, int first, int second, int third)
        {
            return third;
        }
        /// <summary>
        /// Has no value of its own, so the caller's fallback decides the result.
        /// </summary>
        internal override bool ToBoolean(ref global::FormulaCompiler.CalcContext context, bool fallback)
        {
            return fallback;
        }
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return 0d;
        }
        /// <summary>
        /// Likewise returns the supplied fallback unchanged.
        /// </summary>
        internal override double GetValueRef(ref global::FormulaCompiler.CalcContext context, ref double fallback)
        {
            return fallback;
        }
        /// <summary>
        /// Replaces the current argument with a newly pushed slot marked missing. The index and
        /// result parameters are not used.
        /// </summary>
        internal override void EmitError(ref global::FormulaCompiler.CalcContext context, int index, BondFunctions.CellValue2 result)
        {
            context.PopArgument();
            context.PushSlot();
            context.TopSlot().SetMissing();
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context) { }
        /// <summary>
        /// The text form of this node is the integer 0.
        /// </summary>
        internal override void WriteText(ref global::FormulaCompiler.CalcContext context, ref TagTable builder)
        {
            builder.AppendInteger(0);
        }
        /// <summary>
        /// Outside of copying the instance is reused. When copying, a fresh node is registered,
        /// since there is no state to carry over.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            if (!record.IsCopying())
            {
                return this;
            }
            return record.Register(new BondFunctions.CellReferenceNode());
        }
        /// <summary>
        /// Compiles as a constant, with the same Bit6 flag the constructor passes.
        /// </summary>
        internal override void Visit(global::FormulaCompiler compiler)
        {
            this.CompileConstant(compiler, BondFunctions.FunctionFlags.Bit6);
        }
    }
    /// <summary>
    /// Multiplication of two operand nodes.
    /// </summary>
    internal class ProductNode2 : BondFunctions.BinaryExpression
    {
        internal ProductNode2(BondFunctions.Argument left, BondFunctions.Argument right) : base(BondFunctions.CalcKind.NodeKind.Multiply, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, left, right) { }
        /// <summary>
        /// target must be a CellValue2, otherwise the cast throws InvalidCastException. C#
        /// evaluates firstOperand before secondOperand, so any effect the first has on context
        /// happens first.
        /// </summary>
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).AssignNumber(ref context, this.firstOperand.EvaluateNumber(ref context) * this.secondOperand.EvaluateNumber(ref context));
        }
        /// <summary>
        /// Converts each slot value with ToNumber before multiplying; for example, slots holding 3
        /// and 4 give 12.
        /// </summary>
        internal override void EmitPair(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand left, BondFunctions.IOperand right, BondFunctions.CellValue2 result)
        {
            result.AssignNumber(ref context, left.ToNumber(ref context) * right.ToNumber(ref context));
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.AssignNumber(ref context, this.firstOperand.EvaluateNumber(ref context) * this.secondOperand.EvaluateNumber(ref context));
        }
        /// <summary>
        /// In this class the product passes through context.CheckNumber only on this path.
        /// PushNumber below pushes the raw product.
        /// </summary>
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return context.CheckNumber(this.firstOperand.EvaluateNumber(ref context) * this.secondOperand.EvaluateNumber(ref context));
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            context.Numbers.Push(this.firstOperand.EvaluateNumber(ref context) * this.secondOperand.EvaluateNumber(ref context));
        }
        /// <summary>
        /// Operands are rebased as a pair, and a new product is built only if TryRebase reports a
        /// change.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.ProductNode2(left, right));
        }
        protected override string GetName(ref global::FormulaCompiler.CalcContext context)
        {
            return "*";
        }
    }
    /// <summary>
    /// Product variant that multiplies the second operand by a stored factor. The first operand is
    /// kept for CloneWith but never evaluated. For example, a second operand of 4 with factor 2.5
    /// gives 10.
    /// </summary>
    internal sealed class ScaledRightProductNode : BondFunctions.ProductNode2
    {
        private double factor;
        internal ScaledRightProductNode(BondFunctions.Argument left, BondFunctions.Argument right, double factor) : base(left, right)
        {
            this.factor = factor;
        }
        /// <summary>
        /// Same CellValue2 cast requirement as the base class. Only the right operand is evaluated.
        /// </summary>
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).AssignNumber(ref context, this.GetRightOperand().EvaluateNumber(ref context) * this.factor);
        }
        /// <summary>
        /// Single-operand path: the one slot value times factor. For example, 4 with factor 0.5
        /// gives 2.
        /// </summary>
        internal override void EmitBinding(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand operand, BondFunctions.CellValue2 result)
        {
            result.AssignNumber(ref context, operand.ToNumber(ref context) * this.factor);
        }
        /// <summary>
        /// Routes evaluation through EvaluateSingle with only the right operand, so the left one is
        /// never evaluated here.
        /// </summary>
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.EvaluateSingle(ref context, target, this.GetRightOperand());
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.AssignNumber(ref context, this.GetRightOperand().EvaluateNumber(ref context) * this.factor);
        }
        /// <summary>
        /// Like the base class, only this path wraps the result in context.CheckNumber.
        /// </summary>
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return context.CheckNumber(this.GetRightOperand().EvaluateNumber(ref context) * this.factor);
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            context.Numbers.Push(this.GetRightOperand().EvaluateNumber(ref context) * this.factor);
        }
        /// <summary>
        /// The factor is copied into the rebuilt node so the scaling survives rebasing.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.ScaledRightProductNode(left, right, this.factor));
        }
        /// <summary>
        /// Named accessor for secondOperand, used by every evaluation path in this class.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        private BondFunctions.Argument GetRightOperand()
        {
            return this.secondOperand;
        }
    }
    /// <summary>
    /// Mirror of the right-scaled variant: the first operand times a stored factor, with the second
    /// operand kept but not evaluated. For example, a left operand of -3 with factor 2 gives -6.
    /// </summary>
    internal sealed class ScaledLeftProductNode : BondFunctions.ProductNode2
    {
        private double factor;
        internal ScaledLeftProductNode(BondFunctions.Argument left, BondFunctions.Argument right, double factor) : base(left, right)
        {
            this.factor = factor;
        }
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).AssignNumber(ref context, this.GetLeftOperand().EvaluateNumber(ref context) * this.factor);
        }
        /// <summary>
        /// The one slot value is multiplied by factor. For example, 5 with factor 3 gives 15.
        /// </summary>
        internal override void EmitBinding(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand operand, BondFunctions.CellValue2 result)
        {
            result.AssignNumber(ref context, operand.ToNumber(ref context) * this.factor);
        }
        /// <summary>
        /// Only the left operand goes through EvaluateSingle.
        /// </summary>
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.EvaluateSingle(ref context, target, this.GetLeftOperand());
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.AssignNumber(ref context, this.GetLeftOperand().EvaluateNumber(ref context) * this.factor);
        }
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return context.CheckNumber(this.GetLeftOperand().EvaluateNumber(ref context) * this.factor);
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            context.Numbers.Push(this.GetLeftOperand().EvaluateNumber(ref context) * this.factor);
        }
        /// <summary>
        /// Carries the factor across to the rebuilt node.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.ScaledLeftProductNode(left, right, this.factor));
        }
        /// <summary>
        /// Named accessor for firstOperand, used by every evaluation path in this class.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        private BondFunctions.Argument GetLeftOperand()
        {
            return this.firstOperand;
        }
    }
    /// <summary>
    /// Numeric constant node. It holds a single double, returns it on every evaluation path,
    /// compares it against other nodes, and serializes it as its kind followed by the value.
    /// </summary>
    internal sealed class NumberNode2 : BondFunctions.Argument
    {
        private double value;
        /// <summary>
        /// The caller must pass a NumberNode2, or the cast throws. Double == treats 0.0 and -0.0 as
        /// equal and NaN as unequal to itself.
        /// </summary>
        internal override bool Equals(BondFunctions.Argument other)
        {
            BondFunctions.NumberNode2 node = (BondFunctions.NumberNode2)other;
            return this.value == node.value;
        }
        /// <summary>
        /// The hash combines the node kind with the stored value.
        /// </summary>
        public override int GetHashCode()
        {
            return global::HashOps.Combine((int)this.GetNodeKind(), ref this.value);
        }
        internal NumberNode2(double value) : base(BondFunctions.CalcKind.NodeKind.Number, BondFunctions.FunctionFlags.Bit6 | BondFunctions.FunctionFlags.Bit7, 0)
        {
            this.value = value;
        }
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).StoreNumber(this.value);
        }
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).StoreNumber(this.value);
        }
        /// <summary>
        /// Only strictly positive values give 1. Zero, negatives and NaN all give -1; for example,
        /// 0.5 gives 1 and 0 gives -1.
        /// </summary>
        internal override int EvaluateToInt(ref global::FormulaCompiler.CalcContext context)
        {
            if (!(this.value > 0d))
            {
                return -1;
            }
            return 1;
        }
        /// <summary>
        /// Delegates the three-way comparison of this value with other to BetaHelper.Compare.
        /// </summary>
        internal override int CompareValue(ref global::FormulaCompiler.CalcContext context, ref double other)
        {
            return BetaHelper.Compare(ref this.value, ref other);
        }
        /// <summary>
        /// Asks the other node to compare itself against this value, then negates the result so it
        /// reads as this node against other. If other reports 1, this returns -1.
        /// </summary>
        internal override int CompareToNode(ref global::FormulaCompiler.CalcContext context, BondFunctions.Argument other)
        {
            return -other.CompareValue(ref context, ref this.value);
        }
        /// <summary>
        /// Same negation trick as CompareToNode, but against a slot operand.
        /// </summary>
        internal override int CompareToStack(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand operand)
        {
            return -operand.CompareToNumber(ref context, ref this.value);
        }
        /// <summary>
        /// Same two-way mapping as EvaluateToInt: 2 gives 1, while 0 and -2 give -1. No input
        /// produces 0 here.
        /// </summary>
        internal override int GetSign(ref global::FormulaCompiler.CalcContext context)
        {
            if (!(this.value > 0d))
            {
                return -1;
            }
            return 1;
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.SetConstant(ref context, this.value);
        }
        internal override void PushLiteral(ref global::FormulaCompiler.CalcContext context)
        {
            context.PushNumber(this.value);
        }
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return this.value;
        }
        /// <summary>
        /// Replaces the pending argument with a newly pushed slot holding this value.
        /// </summary>
        internal override void Close(ref global::FormulaCompiler.CalcContext context)
        {
            context.PopArgument();
            context.PushSlot();
            ((BondFunctions.CellValue2)context.TopSlot()).StoreNumber(this.value);
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            context.Numbers.Push(this.value);
        }
        /// <summary>
        /// Outside of copying the instance is reused. A zero value, including -0.0 since it equals
        /// 0d, is mapped to the owner's ZeroNode instead of a fresh node. Either result goes
        /// through Register.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            if (!record.IsCopying())
            {
                return this;
            }
            BondFunctions.RecordContext owner = record;
            BondFunctions.Argument copy;
            if (this.value == 0d)
            {
                copy = record.Owner().ZeroNode;
            }
            else
            {
                copy = new BondFunctions.NumberNode2(this.value);
            }
            return owner.Register(copy);
        }
        internal override void Visit(global::FormulaCompiler compiler)
        {
            this.CompileConstant(compiler, BondFunctions.FunctionFlags.Bit6 | BondFunctions.FunctionFlags.Bit7);
        }
        /// <summary>
        /// The number is written with the context's number culture, so the decimal separator
        /// follows that culture.
        /// </summary>
        internal override void Format(ref global::FormulaCompiler.CalcContext context, BondFunctions.Argument parent, ref TagTable builder)
        {
            BondFunctions.Argument.WriteLeadingSpace(parent, ref builder);
            builder.AppendNumber(this.value, context.NumberCulture());
            BondFunctions.Argument.WriteTrailingSpace(parent, ref builder);
        }
        /// <summary>
        /// The node kind is written first, then the double itself.
        /// </summary>
        internal override void Serialize(ref global::FormulaCompiler.CalcContext context)
        {
            context.Output.WriteKind(this.GetNodeKind());
            context.Output.WriteDouble(ref this.value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal double GetValue()
        {
            return this.value;
        }
        /// <summary>
        /// Equals and GetHashCode both read value. Changing it while the node sits in a hash-based
        /// collection would leave it under its old hash.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetValue(double value)
        {
            this.value = value;
        }
    }
    /// <summary>
    /// Keeps an explicit pair of parentheses around one inner node. This class overrides equality,
    /// hashing, cloning, text output and serialization.
    /// </summary>
    internal sealed class ParenthesizedNode : BondFunctions.UnaryNode
    {
        /// <summary>
        /// The caller must pass a ParenthesizedNode, or the cast throws. The inner nodes are
        /// compared with ==.
        /// </summary>
        internal override bool Equals(BondFunctions.Argument other)
        {
            BondFunctions.ParenthesizedNode node = (BondFunctions.ParenthesizedNode)other;
            return inner2 == node.inner2;
        }
        /// <summary>
        /// Combines the constant 21 with the inner node's base hash.
        /// </summary>
        public override int GetHashCode()
        {
            return global::HashOps.Combine(21, inner2.GetBaseHashCode());
        }
        internal ParenthesizedNode(BondFunctions.Argument inner) : base(BondFunctions.CalcKind.NodeKind.Parenthesis, inner) { }
        /// <summary>
        /// The inner node is cloned first. If it comes back as the same instance, this wrapper is
        /// reused; otherwise a new wrapper is registered around the copy.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument copy = this.inner2.CloneWith(record);
            if (copy == inner2)
            {
                return this;
            }
            return record.Register(new BondFunctions.ParenthesizedNode(copy));
        }
        /// <summary>
        /// The inner node is formatted with a null parent, so spacing applies only outside the
        /// parentheses. A sum inside therefore prints as "(A1+B1)".
        /// </summary>
        internal override void Format(ref global::FormulaCompiler.CalcContext context, BondFunctions.Argument parent, ref TagTable builder)
        {
            BondFunctions.Argument.WriteLeadingSpace(parent, ref builder);
            builder.Append('(');
            this.inner2.Format(ref context, null, ref builder);
            builder.Append(')');
            BondFunctions.Argument.WriteTrailingSpace(parent, ref builder);
        }
        /// <summary>
        /// Postfix order: the inner node is written first, then the Parenthesis kind.
        /// </summary>
        internal override void Serialize(ref global::FormulaCompiler.CalcContext context)
        {
            this.inner2.Serialize(ref context);
            context.Output.WriteKind(BondFunctions.CalcKind.NodeKind.Parenthesis);
        }
        /// <summary>
        /// spacing is used without a null check, so callers must pass a SpreadNode here.
        /// BinaryNode.Compile, by contrast, accepts null.
        /// </summary>
        internal override void Compile(ref global::FormulaCompiler.CalcContext context, BondFunctions.SpreadNode spacing)
        {
            this.inner2.Serialize(ref context);
            spacing.EncodeSpacing(ref context);
            context.Output.WriteKind(BondFunctions.CalcKind.NodeKind.Parenthesis);
        }
    }
    /// <summary>
    /// Unary node built with the Percent kind. Every numeric path divides its operand by 100, so 25
    /// becomes 0.25, and its text appends '%' after the operand.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    internal sealed class ErrorNode : BondFunctions.Argument
    {
        /// <summary>
        /// The node's only operand.
        /// </summary>
        private BondFunctions.Argument operand;
        /// <summary>
        /// The caller must pass an ErrorNode, or the cast throws. The two operands are compared
        /// with ==.
        /// </summary>
        internal override bool Equals(BondFunctions.Argument other)
        {
            BondFunctions.ErrorNode node = (BondFunctions.ErrorNode)other;
            return this.operand == node.operand;
        }
        public override int GetHashCode()
        {
            return global::HashOps.Combine((int)this.GetNodeKind(), this.operand.GetBaseHashCode());
        }
        internal ErrorNode(BondFunctions.Argument inner) : base(BondFunctions.CalcKind.NodeKind.Percent, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, inner.GetFlags(), 1)
        {
            this.operand = inner;
        }
        /// <summary>
        /// There is a single operand, so index is ignored and always yields it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal override BondFunctions.Argument GetOperand(int index)
        {
            return this.operand;
        }
        /// <summary>
        /// Likewise replaces the single operand whatever index is passed.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal override void SetOperand(int index, BondFunctions.Argument value)
        {
            this.operand = value;
        }
        /// <summary>
        /// target must be a CellValue2, otherwise the cast throws. The operand's number is divided
        /// by 100.
        /// </summary>
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).AssignNumber(ref context, this.operand.EvaluateNumber(ref context) / 100d);
        }
        internal override void EmitBinding(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand value, BondFunctions.CellValue2 result)
        {
            result.AssignNumber(ref context, value.ToNumber(ref context) / 100d);
        }
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.EvaluateSingle(ref context, target, this.operand);
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.AssignNumber(ref context, this.operand.EvaluateNumber(ref context) / 100d);
        }
        /// <summary>
        /// Only this path wraps the quotient in context.CheckNumber; PushNumber pushes it directly.
        /// </summary>
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return context.CheckNumber(this.operand.EvaluateNumber(ref context) / 100d);
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            context.Numbers.Push(this.operand.EvaluateNumber(ref context) / 100d);
        }
        /// <summary>
        /// Reuses this node when cloning the operand returned the same instance.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument copy = this.operand.CloneWith(record);
            if (copy == this.operand)
            {
                return this;
            }
            return record.Register(new BondFunctions.ErrorNode(copy));
        }
        /// <summary>
        /// Evaluation is fully delegated to the operand with the same depth and options. force is
        /// not passed on.
        /// </summary>
        internal override BondFunctions.Argument.ResultKinds Evaluate(ref global::FormulaCompiler.CalcContext context, int depth, BondFunctions.EvalOptions options, bool force = false)
        {
            return this.operand.Evaluate(ref context, depth, options);
        }
        internal override void Visit(global::FormulaCompiler compiler)
        {
            this.CompileWith(compiler, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, this.operand);
        }
        /// <summary>
        /// Records this node as visited before descending into its operand.
        /// </summary>
        internal override void MarkVisited(ref global::FormulaCompiler.CalcContext context)
        {
            context.AddVisited(this);
            this.operand.MarkVisited(ref context);
        }
        internal override void Reset()
        {
            this.operand.Reset();
        }
        /// <summary>
        /// The operand comes first, then '%', so 25 prints as "25%". Spacing from the parent wraps
        /// only the '%' sign.
        /// </summary>
        internal override void Format(ref global::FormulaCompiler.CalcContext context, BondFunctions.Argument parent, ref TagTable builder)
        {
            this.operand.Format(ref context, null, ref builder);
            BondFunctions.Argument.WriteLeadingSpace(parent, ref builder);
            builder.Append('%');
            BondFunctions.Argument.WriteTrailingSpace(parent, ref builder);
        }
        /// <summary>
        /// Postfix order: the operand is written first, then this node's kind.
        /// </summary>
        internal override void Serialize(ref global::FormulaCompiler.CalcContext context)
        {
            this.operand.Serialize(ref context);
            context.Output.WriteKind(this.GetNodeKind());
        }
        /// <summary>
        /// As in ParenthesizedNode, spacing must not be null here.
        /// </summary>
        internal override void Compile(ref global::FormulaCompiler.CalcContext context, BondFunctions.SpreadNode spacing)
        {
            this.operand.Serialize(ref context);
            spacing.EncodeSpacing(ref context);
            context.Output.WriteKind(this.GetNodeKind());
        }
    }
    /// <summary>
    /// Exponentiation node. Every path calls context.Power with firstOperand as the base and
    /// secondOperand as the exponent. The subclasses below replace that general call with a square,
    /// a cube or a stored exponent.
    /// </summary>
    internal class PowerNode2 : BondFunctions.BinaryExpression
    {
        internal PowerNode2(BondFunctions.Argument left, BondFunctions.Argument right) : base(BondFunctions.CalcKind.NodeKind.Power, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, left, right) { }
        /// <summary>
        /// Same CellValue2 cast requirement as elsewhere. The base is evaluated before the
        /// exponent.
        /// </summary>
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).StoreNumber(context.Power(this.firstOperand.EvaluateNumber(ref context), this.secondOperand.EvaluateNumber(ref context)));
        }
        internal override void EmitPair(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand left, BondFunctions.IOperand right, BondFunctions.CellValue2 result)
        {
            result.StoreNumber(context.Power(left.ToNumber(ref context), right.ToNumber(ref context)));
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.SetNumber(ref context, context.Power(this.firstOperand.EvaluateNumber(ref context), this.secondOperand.EvaluateNumber(ref context)));
        }
        /// <summary>
        /// The value from context.Power is returned as is, without a separate CheckNumber call.
        /// </summary>
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return context.Power(this.firstOperand.EvaluateNumber(ref context), this.secondOperand.EvaluateNumber(ref context));
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            context.Numbers.Push(context.Power(this.firstOperand.EvaluateNumber(ref context), this.secondOperand.EvaluateNumber(ref context)));
        }
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.PowerNode2(left, right));
        }
        protected override string GetName(ref global::FormulaCompiler.CalcContext context)
        {
            return "^";
        }
    }
    /// <summary>
    /// Cube variant. The base is evaluated once into a local and multiplied by itself twice, so the
    /// base operand runs only once and the exponent operand is never read. For example, 2 gives 8
    /// and -3 gives -27.
    /// </summary>
    internal sealed class CubeNode : BondFunctions.PowerNode2
    {
        internal CubeNode(BondFunctions.Argument left, BondFunctions.Argument right) : base(left, right) { }
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            ((BondFunctions.CellValue2)target).AssignNumber(ref context, number * number * number);
        }
        /// <summary>
        /// A single slot value is cubed; 1.5 gives 3.375.
        /// </summary>
        internal override void EmitBinding(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand operand, BondFunctions.CellValue2 result)
        {
            double number = operand.ToNumber(ref context);
            result.AssignNumber(ref context, number * number * number);
        }
        /// <summary>
        /// Only the base operand goes through EvaluateSingle.
        /// </summary>
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.EvaluateSingle(ref context, target, this.firstOperand);
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            source.AssignNumber(ref context, number * number * number);
        }
        /// <summary>
        /// Unlike PowerNode2.EvaluateNumber, this path does pass its result through
        /// context.CheckNumber.
        /// </summary>
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            return context.CheckNumber(number * number * number);
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            context.Numbers.Push(number * number * number);
        }
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.CubeNode(left, right));
        }
    }
    /// <summary>
    /// Power variant with a stored exponent. The second operand is kept for CloneWith but not
    /// evaluated; the base is raised to exponent through context.Power.
    /// </summary>
    internal sealed class PowerByConstantNode : BondFunctions.PowerNode2
    {
        /// <summary>
        /// Fixed at construction and copied into rebuilt nodes.
        /// </summary>
        private readonly double exponent;
        internal PowerByConstantNode(BondFunctions.Argument left, BondFunctions.Argument right, double exponent) : base(left, right)
        {
            this.exponent = exponent;
        }
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            ((BondFunctions.CellValue2)target).StoreNumber(context.Power(this.firstOperand.EvaluateNumber(ref context), this.exponent));
        }
        /// <summary>
        /// The single slot value is raised to the stored exponent.
        /// </summary>
        internal override void EmitBinding(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand operand, BondFunctions.CellValue2 result)
        {
            result.StoreNumber(context.Power(operand.ToNumber(ref context), this.exponent));
        }
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.EvaluateSingle(ref context, target, this.firstOperand);
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            source.SetNumber(ref context, context.Power(this.firstOperand.EvaluateNumber(ref context), this.exponent));
        }
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            return context.Power(this.firstOperand.EvaluateNumber(ref context), this.exponent);
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            context.Numbers.Push(context.Power(this.firstOperand.EvaluateNumber(ref context), this.exponent));
        }
        /// <summary>
        /// Carries the exponent across to the rebuilt node.
        /// </summary>
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.PowerByConstantNode(left, right, this.exponent));
        }
    }
    /// <summary>
    /// Square variant: the base is evaluated once and multiplied by itself, and the second operand
    /// is not read. For example, -3 gives 9 and 0.5 gives 0.25.
    /// </summary>
    internal sealed class SquareNode : BondFunctions.PowerNode2
    {
        internal SquareNode(BondFunctions.Argument left, BondFunctions.Argument right) : base(left, right) { }
        internal override void PrepareChild(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            ((BondFunctions.CellValue2)target).AssignNumber(ref context, number * number);
        }
        /// <summary>
        /// A single slot value is squared; 4 gives 16.
        /// </summary>
        internal override void EmitBinding(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand operand, BondFunctions.CellValue2 result)
        {
            double number = operand.ToNumber(ref context);
            result.AssignNumber(ref context, number * number);
        }
        /// <summary>
        /// Only the base operand goes through EvaluateSingle.
        /// </summary>
        internal override void PushOperand(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand target)
        {
            this.EvaluateSingle(ref context, target, this.firstOperand);
        }
        internal override void StoreResult(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource source)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            source.AssignNumber(ref context, number * number);
        }
        /// <summary>
        /// The square passes through context.CheckNumber before it is returned.
        /// </summary>
        internal override double EvaluateNumber(ref global::FormulaCompiler.CalcContext context)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            return context.CheckNumber(number * number);
        }
        internal override void PushNumber(ref global::FormulaCompiler.CalcContext context)
        {
            double number = this.firstOperand.EvaluateNumber(ref context);
            context.Numbers.Push(number * number);
        }
        internal override BondFunctions.Argument CloneWith(BondFunctions.RecordContext record)
        {
            BondFunctions.Argument left = this.firstOperand;
            BondFunctions.Argument right = this.secondOperand;
            if (!record.TryRebase(ref left, ref right))
            {
                return this;
            }
            return record.Register(new BondFunctions.SquareNode(left, right));
        }
    }
    internal sealed partial class ExponentNode : BondFunctions.PowerNode2
    {
        /// <summary>
        /// This constructor forwards both operands to PowerNode2 unchanged.
        /// </summary>
        internal ExponentNode(BondFunctions.Argument left, BondFunctions.Argument right) : base(left, right) { }
    }
}
