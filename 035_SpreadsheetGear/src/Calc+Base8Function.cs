/*
 * Reads its first argument as up to ten binary digits in two's complement (-512 to 511) and writes
 * it in octal; places outside 1 to 10 gives #NUM, and 1111111111 becomes 7777777777.
 */
using SpreadsheetGear;

internal partial class Calc
{
    internal class Base8Function : RadixFunctionBase
    {
        internal Base8Function(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, arguments, owner)
        { }

        internal override void FormatRadix(ref EvalContext.EvalArgs args, ReadOptions operand, int places, ref SparseMap result)
        {
            if ((places > 0 && places <= 10) || ArgumentCount() == 1)
            {
                double value = Base16Function.ParseRadix(ref args, operand, 2, -512L, 511L);
                Base16Function.WriteRadix(ref args, value, 8, places, ref result);
                return;
            }
            args.SetError(ValueError.Num);
        }
    }
}
