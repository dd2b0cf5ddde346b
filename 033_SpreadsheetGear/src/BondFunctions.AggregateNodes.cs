/*
 * Defines formula-tree nodes for one-, two-, four- and variable-argument numeric functions, plus a
 * wrapper node that brackets its inner node's evaluation with saving and restoring of context.hdf.
 * Most nodes offer five parallel entry points: into a CellValue2, into a value sink, as a returned
 * double, into context.hcl, or from operands that were evaluated earlier. All five feed the same
 * per-node computation. BinaryFunction2 and NaryOperatorNode hold the operands and supply cloning,
 * result-kind collection and reference marking. The argument-list aggregates keep running totals
 * in context.hdw, which any aggregate already in progress also uses, so each one saves those
 * fields, resets them, walks its arguments and then restores them.
 */
using System;
using SpreadsheetGear;

internal partial class BondFunctions
{
	internal sealed partial class SafeDivisionNode : UnaryFunction
	{
		/// <summary>
		/// Maps an operand's result kind to a number. Kinds Level5 through Level8 all give 1, and
		/// Level9 and Level10 give the operand's own gcz. Any other kind records a Value error on
		/// the context and returns 0, so callers get 0 rather than an exception.
		/// </summary>
		private static double EvaluateSafeDivision ( ref FormulaCompiler.CalcContext context , IOperand value ) {
			switch ( value.gdh ( ) ) {
				case ResultKind.Level5:
				case ResultKind.Level6:
				case ResultKind.Level7:
				case ResultKind.Level8:
					return 1;
				case ResultKind.Level9:
				case ResultKind.Level10:
					return value.gcz ;
			}
			context.ᜀ(ValueError.Value);
			return 0;
		}
	}

	/// <summary>
	/// Applies context.ᜄ to the single operand's number. The five overrides differ only in where
	/// that number comes from (operand.EvaluateNumber, or the already evaluated value in
	/// EmitBinding) and where it goes. Changing the computation means changing all five.
	/// </summary>
	internal sealed class ProductNode : UnaryFunction
	{
		internal ProductNode ( CalcKind.NodeKind kind , Argument argument ) : base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , argument ) { }
		/// <summary>
		/// The returned code identifies this node kind wherever OpCode is read. Changing it changes
		/// which node kind it reports.
		/// </summary>
		internal override int OpCode ( ) { return 98 ; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ( (CellValue2)destination ).ᜁ ( context.ᜄ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override void EmitBinding ( ref FormulaCompiler.CalcContext context , IOperand value , CellValue2 destination ) { destination.ᜁ ( context.ᜄ ( value.ᜐ(ref context) ) ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { sink.ᜀ ( ref context , context.ᜄ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { return context.ᜄ ( operand.EvaluateNumber ( ref context ) ) ; }
		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context ) { context.hcl.ᜀ ( context.ᜄ ( operand.EvaluateNumber ( ref context ) ) ) ; }
	}

	/// <summary>
	/// Same five-entry-point pattern as ProductNode, with every path going through context.ᜅ.
	/// </summary>
	internal sealed class SumSquaresNode : UnaryFunction
	{
		internal SumSquaresNode ( CalcKind.NodeKind kind , Argument argument ) : base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , argument ) { }
		internal override int OpCode ( ) { return 232 ; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ( (CellValue2)destination ).ᜁ ( context.ᜅ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override void EmitBinding ( ref FormulaCompiler.CalcContext context , IOperand value , CellValue2 destination ) { destination.ᜁ ( context.ᜅ ( value.ᜐ(ref context) ) ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { sink.ᜀ ( ref context , context.ᜅ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { return context.ᜅ ( operand.EvaluateNumber ( ref context ) ) ; }
		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context ) { context.hcl.ᜀ ( context.ᜅ ( operand.EvaluateNumber ( ref context ) ) ) ; }
	}

	/// <summary>
	/// Same pattern again, with every path going through context.ᜆ.
	/// </summary>
	internal sealed class MaxNode : UnaryFunction
	{
		internal MaxNode ( CalcKind.NodeKind kind , Argument argument ) : base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , argument ) { }
		internal override int OpCode ( ) { return 18 ; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ( (CellValue2)destination ).ᜁ ( context.ᜆ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override void EmitBinding ( ref FormulaCompiler.CalcContext context , IOperand value , CellValue2 destination ) { destination.ᜁ ( context.ᜆ ( value.ᜐ(ref context) ) ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { sink.ᜀ ( ref context , context.ᜆ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { return context.ᜆ ( operand.EvaluateNumber ( ref context ) ) ; }
		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context ) { context.hcl.ᜀ ( context.ᜆ ( operand.EvaluateNumber ( ref context ) ) ) ; }
	}

	/// <summary>
	/// Two-operand node whose entry points all pass the left number first and the right second to
	/// context.ᜁ. Swapping them changes the result of any order-dependent computation.
	/// </summary>
	internal sealed class PowerNode : BinaryFunction2
	{
		internal PowerNode ( CalcKind.NodeKind kind , Argument left , Argument right ) : base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , left , right ) { }
		/// <summary>
		/// BinaryFunction2.Rebase passes this code to the record factory when it rebuilds a changed
		/// node, so it must stay unique to this node kind.
		/// </summary>
		internal override int OpCode ( ) { return 97 ; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ( (CellValue2)destination ).ᜁ ( context.ᜁ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ) ; }
		internal override void EmitPair ( ref FormulaCompiler.CalcContext context , IOperand left , IOperand right , CellValue2 destination ) { destination.ᜁ ( context.ᜁ ( left.ᜐ(ref context) , right.ᜐ(ref context) ) ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { sink.ᜀ ( ref context , context.ᜁ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { return context.ᜁ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ; }
		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context ) { context.hcl.ᜀ ( context.ᜁ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ) ; }
	}

	/// <summary>
	/// Base for nodes with exactly two operands. It keeps them in two fields and exposes them to
	/// the generic tree code by index: 0 is left and every other index is right.
	/// </summary>
	internal abstract class BinaryFunction2 : FunctionBase2
	{
		protected Argument leftOperand ;
		protected Argument rightOperand ;

		/// <summary>
		/// The flags given to the base combine both operands' flags with a bitwise OR, so the node
		/// carries any flag either child has. The trailing 2 is the operand count.
		/// </summary>
		internal BinaryFunction2 ( CalcKind.NodeKind kind ,
			FunctionFlags flags ,
			Argument left ,
			Argument right ) : base ( kind , flags , left.GetFlags ( ) | right.GetFlags ( ) , 2 ) { leftOperand = left ; rightOperand = right ; }

		/// <summary>
		/// Any index other than 0, including negative or out-of-range values, resolves to the right
		/// operand instead of throwing.
		/// </summary>
		internal override Argument GetOperand ( int index ) { return index != 0 ? rightOperand : leftOperand ; }
		
		internal override void SetOperand ( int index , Argument value )
        {
			// Mirrors GetOperand, so a write to any nonzero index replaces the right operand.
			if ( index != 0 )
				rightOperand = value;
			else
				leftOperand = value;
		}
	
		/// <summary>
		/// Hands both operands, left then right, to the shared pair evaluation in the base.
		/// </summary>
		internal override void EvaluateWithContext ( ref FormulaCompiler.CalcContext context , IOperand destination ) { EvaluatePair ( ref context , destination , leftOperand , rightOperand ) ; }

		/// <summary>
		/// Builds a copy of this subtree against another record context. A new node is created only
		/// when at least one child actually changed.
		/// </summary>
		internal override Argument Rebase ( RecordContext records )
		{

			Argument left = leftOperand.CloneWith ( records ) ;
			Argument right = rightOperand.CloneWith ( records ) ;
			
			// If both clones are the same instances as the current operands, returning this keeps
			// the shared node and avoids a needless allocation.
			if ( left == leftOperand && right == rightOperand )
				return this ;
		
			// The rebuilt node gets the same node kind and OpCode, and the factory result is
			// registered with records.ᜁ before it is returned.
			return records.ᜁ ( records.ᜂ ( ).ᜀ( GetNodeKind ( ) , OpCode ( ) , left , right , records.ᜃ ( ) ) ) ;
		}

		/// <summary>
		/// The result kinds are intersected with a bitwise AND. A kind survives only if this node's
		/// flags and both operands all allow it; for example, if the left operand excludes a kind,
		/// the node does too. Operands are always evaluated with nested set to false, whatever
		/// value this call received.
		/// </summary>
		internal override Argument.ResultKinds CollectReferences( ref FormulaCompiler.CalcContext context , int start , EvalOptions options , bool nested = false )
		{
			return Argument.GetResultKinds( GetFlags ( ) ) & leftOperand.Evaluate( ref context , start , options , false ) & rightOperand.Evaluate( ref context , start , options , false ) ;
		}
		
		/// <summary>
		/// Uses the same Bit7 | Bit14 flag pair that every concrete subclass in this file passes to
		/// its constructor.
		/// </summary>
		internal override void EvaluateArray ( FormulaCompiler compiler ) { ᜀ ( compiler , FunctionFlags.Bit7 | FunctionFlags.Bit14 , leftOperand , rightOperand ) ; }
		
		/// <summary>
		/// Marks this node first, then the right operand, then the left: the reverse of operand
		/// order. ResetReferences walks them in forward order.
		/// </summary>
		internal override void MarkReferences ( ref FormulaCompiler.CalcContext context )
		{
			context.ᜀ ( this ) ;
			rightOperand.MarkReferences ( ref context ) ;
			leftOperand.MarkReferences ( ref context ) ;
		}
		
		internal override void ResetReferences ( )
		{
			leftOperand.ResetReferences ( ) ;
			rightOperand.ResetReferences ( ) ;
		}
	}

	/// <summary>
	/// Same single-operand pattern as ProductNode, with every path going through context.ᜇ.
	/// </summary>
	internal sealed class MinNode : UnaryFunction
	{
		internal MinNode ( CalcKind.NodeKind kind , Argument argument ) : base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , argument ) { }
		internal override int OpCode ( ) { return 234 ; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ( (CellValue2)destination ).ᜁ ( context.ᜇ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override void EmitBinding ( ref FormulaCompiler.CalcContext context , IOperand value , CellValue2 destination ) { destination.ᜁ ( context.ᜇ ( value.ᜐ(ref context) ) ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { sink.ᜀ ( ref context , context.ᜇ ( operand.EvaluateNumber ( ref context ) ) ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { return context.ᜇ ( operand.EvaluateNumber ( ref context ) ) ; }
		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context ) { context.hcl.ᜀ ( context.ᜇ ( operand.EvaluateNumber ( ref context ) ) ) ; }
	}

	/// <summary>
	/// Argument-list aggregate that works in two modes chosen by context.hdw.fsm. In mode 0 it sums
	/// values into frz and counts them in fsn. When fsm is 1, FinalizeResult turns frz into a mean.
	/// In the other mode it adds absolute distances from frz into fsa. The final value is fsa /
	/// fsn.
	/// </summary>
	internal sealed class AverageNode : ArgumentListFunction
	{
		internal AverageNode ( CalcKind.NodeKind kind , Argument [ ] args ) : base ( kind , args , 269 ) { }
		/// <summary>
		/// Adds _argCountEvaluated consecutive values starting at index start. The first element
		/// seeds the sum together with the previous total, so the loop begins at 1; the caller must
		/// pass a count of at least 1.
		/// </summary>
		internal override void AccumulateValues ( ref FormulaCompiler.CalcContext context , double [ ] _value , int start , int _argCountEvaluated )
		{
			// Example with 2, 4 and 9 in mode 0: frz becomes 15 and fsn becomes 3. After
			// FinalizeResult, frz is 5.
			if ( context.hdw.fsm == 0 )
			{
				double sum = context.hdw.frz + _value [ start ] ;
				context.hdw.fsn += _argCountEvaluated ;
				for ( int i = 1 ; i < _argCountEvaluated ; i++ )
					sum += _value [ start + i ] ;
				context.hdw.frz = sum ;
			}
			else
			{
				// Continuing the example, once frz is 5 this branch adds |2-5|, |4-5| and |9-5|,
				// so fsa gains 8 and the node's value becomes 8 / 3.
				double deviation = context.hdw.fsa + Math.Abs ( _value [ start ] - context.hdw.frz ) ;
				for ( int i = 1 ; i < _argCountEvaluated ; i++ )
					deviation += Math.Abs ( _value [ start + i ] - context.hdw.frz ) ;
				context.hdw.fsa = deviation ;
			}
		}
		/// <summary>
		/// Same accumulation as AccumulateValues, but each number is read through evf on a value
		/// source instead of from a double array.
		/// </summary>
		internal override void AccumulateNodes ( ref FormulaCompiler.CalcContext context , Worksheet.IValueSource[ ] _value , int start , int _argCountEvaluated )
		{
			if ( context.hdw.fsm == 0 )
			{
				double sum = context.hdw.frz + _value [ start ].evf ( ) ;
				context.hdw.fsn += _argCountEvaluated ;
				for ( int i = 1 ; i < _argCountEvaluated ; i++ )
					sum += _value [ start + i ].evf ( ) ;
				context.hdw.frz = sum ;
			}
			else
			{
				double deviation = context.hdw.fsa + Math.Abs ( _value [ start ].evf ( ) - context.hdw.frz ) ;
				for ( int i = 1 ; i < _argCountEvaluated ; i++ )
					deviation += Math.Abs ( _value [ start + i ].evf ( ) - context.hdw.frz ) ;
				context.hdw.fsa = deviation ;
			}
		}
		/// <summary>
		/// Single-number version of the two-mode update. The count is only incremented in mode 0,
		/// so the divisor reflects the first pass.
		/// </summary>
		internal override void AccumulateNumber ( ref FormulaCompiler.CalcContext context , double number )
		{
			if ( context.hdw.fsm == 0 )
			{
				context.hdw.frz += number ;
				context.hdw.fsn ++ ;
			}
			else
				context.hdw.fsa += Math.Abs ( number - context.hdw.frz ) ;
		}
		/// <summary>
		/// Counts an entry as if it were zero. Mode 0 adds to the count but not to the sum, and the
		/// other mode adds |0 - frz|, which keeps both passes consistent about that entry.
		/// </summary>
		internal override void CountValue ( ref FormulaCompiler.CalcContext context )
		{
			if ( context.hdw.fsm == 0 )
				context.hdw.fsn ++ ;
			else
				context.hdw.fsa += Math.Abs ( context.hdw.frz ) ;
		}
		/// <summary>
		/// PrepareChild and PushOperand differ only in the nested flag given to ComputeAggregate.
		/// Both write the result left in context.hef.
		/// </summary>
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ComputeAggregate ( ref context , false ) ; ( (CellValue2)destination ).ᜁ ( context.hef ) ; }
		internal override void PushOperand ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ComputeAggregate ( ref context , true ) ; ( (CellValue2)destination ).ᜁ ( context.hef ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { ComputeAggregate ( ref context , false ) ; sink.ᜏ ( ref context ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { ComputeAggregate ( ref context , false ) ; return context.hef ; }
		/// <summary>
		/// Cell-level evaluation. The shared hdw fields are saved before the guard so that, if the
		/// guard passes, the enclosing aggregate's totals can be put back exactly.
		/// </summary>
		internal override void EvaluateOnce ( ref FormulaCompiler.CalcContext context )
		{
			Argument savedNode = context.hdw.fsl;
			ValueTracking.EvaluationState savedState = context.hdw.fsv;
			double savedSum = context.hdw.frz;
			double savedDeviation = context.hdw.fsa;
			int savedCount = context.hdw.fsn;

			// The body runs only when ᜂ(ref context, true) returns true. Otherwise nothing is
			// assigned and hdw is left untouched.
			if ( ᜂ ( ref context , true ) )
			{
				context.hdw.frz = 0 ;
				context.hdw.fsa = 0 ;
				context.hdw.fsn = 0 ;
				context.hdw.fsv = ValueTracking.EvaluationState.ᜀ ;
				context.hdw.fsl = this ;
				
				// The argument walk is asked for 2, matching the two accumulation modes. The cell
				// then receives fsa / fsn directly rather than through context.hef.
				ᜁ ( ref context , 2 ) ;
				( (CellValue2)context.ᜍ ( ) ).AssignNumber ( ref context , context.hdw.fsa / context.hdw.fsn ) ;
			
				// Restoring in full matters: an outer aggregate sharing context.hdw would
				// otherwise continue from this node's totals.
				context.hdw.frz = savedSum ;
				context.hdw.fsa = savedDeviation ;
				context.hdw.fsn = savedCount ;
				context.hdw.fsv = savedState ;
				context.hdw.fsl = savedNode ;
			}
		}
		/// <summary>
		/// Runs between the modes: when fsm is 1, it turns the accumulated sum into the mean that
		/// the deviation pass measures against.
		/// </summary>
		protected override void FinalizeResult ( ref FormulaCompiler.CalcContext context ) { if ( context.hdw.fsm == 1 ) context.hdw.frz /= context.hdw.fsn ; }
		/// <summary>
		/// Shared computation for the non-cell entry points. It returns its value through
		/// context.hef, not a return value.
		/// </summary>
		private void ComputeAggregate ( ref FormulaCompiler.CalcContext context , bool nested )
		{
			Argument savedNode = context.hdw.fsl;
			ValueTracking.EvaluationState savedState = context.hdw.fsv ;
			double savedSum = context.hdw.frz ;
			double savedDeviation = context.hdw.fsa ;
			int savedCount = context.hdw.fsn ;
			
			// Fresh totals, a reset tracking state and fsl pointing at this node make the argument
			// callbacks accumulate for this aggregate only.
			context.hdw.frz = 0 ;
			context.hdw.fsa = 0 ;
			context.hdw.fsn = 0 ;
			context.hdw.fsv = ValueTracking.EvaluationState.ᜀ ;
			context.hdw.fsl = this ;
			
			// Walks the arguments with nested, 2 and false. The callbacks above fill frz, fsn and
			// fsa during the walk.
			ᜀ ( ref context , nested , 2 , false ) ;
			// The divisor is the count from the first mode. No separate zero-count check is made
			// here.
			context.hef = context.hdw.fsa / context.hdw.fsn ;
		
			// Puts back every hdw field saved on entry, in any nesting depth, before ᜬ runs on the
			// context.
			context.hdw.frz = savedSum ;
			context.hdw.fsa = savedDeviation ;
			context.hdw.fsn = savedCount ;
			context.hdw.fsv = savedState ;
			context.hdw.fsl = savedNode ;
			context.ᜬ ( ) ;
		}
	}

	/// <summary>
	/// Single-pass argument-list aggregate: it sums values into frz, counts them in fsn, and yields
	/// frz / fsn. An empty count gives a Div0 error. The id given to the constructor is stored as
	/// functionId and decides the initial tracking state.
	/// </summary>
	internal sealed class MedianNode : ArgumentListFunction
	{
		internal MedianNode ( CalcKind.NodeKind kind , Argument [ ] args , int id ) : base ( kind , args , id ) { }
		/// <summary>
		/// The first element seeds the sum with the previous total, so the caller must pass at
		/// least one value. Example: a running frz of 3 plus values 4 and 5 leaves frz at 12 and
		/// adds 2 to fsn.
		/// </summary>
		internal override void AccumulateValues ( ref FormulaCompiler.CalcContext context , double [ ] _value , int start , int _argCountEvaluated )
		{
			double sum = context.hdw.frz + _value [ start ] ;
			context.hdw.fsn += _argCountEvaluated ;
			for ( int i = 1 ; i < _argCountEvaluated ; i++ )
				sum += _value [ start + i ] ;
			context.hdw.frz = sum ;
		}
		internal override void AccumulateNodes ( ref FormulaCompiler.CalcContext context , Worksheet.IValueSource[ ] _value , int start , int _argCountEvaluated )
		{
			double sum = context.hdw.frz + _value [ start ].evf ( ) ;
			context.hdw.fsn += _argCountEvaluated ;
			for ( int i = 1 ; i < _argCountEvaluated ; i++ )
				sum += _value [ start + i ].evf ( ) ;
			context.hdw.frz = sum ;
		}
		internal override void AccumulateNumber ( ref FormulaCompiler.CalcContext context , double number ) { context.hdw.frz += number; context.hdw.fsn++; }
		/// <summary>
		/// Counts an entry without adding to the sum, so it lowers the quotient as a zero would.
		/// Values 6 and one such entry give 6 / 2 = 3.
		/// </summary>
		internal override void CountValue ( ref FormulaCompiler.CalcContext context ) { context.hdw.fsn++; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ComputeAggregate ( ref context , false ) ; ( (CellValue2)destination ).ᜁ ( context.hef ) ; }
		internal override void PushOperand ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ComputeAggregate ( ref context , true ) ; ( (CellValue2)destination ).ᜁ ( context.hef ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { ComputeAggregate ( ref context , false ) ; sink.ᜏ ( ref context ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { ComputeAggregate ( ref context , false ) ; return context.hef ; }
		internal override void EvaluateOnce ( ref FormulaCompiler.CalcContext context )
		{
			Argument savedNode = context.hdw.fsl;
			ValueTracking.EvaluationState savedState = context.hdw.fsv;
			double savedSum = context.hdw.frz;
			int savedCount = context.hdw.fsn;

			// The shared fields are saved before the guard. They are reset, used and restored only
			// if ᜂ(ref context, true) returns true.
			if ( ᜂ ( ref context , true ) )
			{
				context.hdw.frz = 0 ;
				context.hdw.fsn = 0 ;
				// The tracking state starts at 1 when functionId is 361 and at 0 for any other id.
				// ComputeAggregate uses the same rule, so the two paths agree.
				context.hdw.fsv = (ValueTracking.EvaluationState)(functionId == 361 ? 1 : 0) ;
				context.hdw.fsl = this ;
				
				ᜁ ( ref context , 1 ) ;
				// A zero count writes a Div0 error into the cell instead of dividing.
				if ( context.hdw.fsn != 0 )
					( (CellValue2)context.ᜍ ( ) ).AssignNumber ( ref context , context.hdw.frz / context.hdw.fsn ) ;
				else
					( (CellValue2)context.ᜍ ( ) ).ᜁ ( ref context , ValueError.Div0 ) ;
			
				context.hdw.frz = savedSum ;
				context.hdw.fsn = savedCount ;
				context.hdw.fsv = savedState ;
				context.hdw.fsl = savedNode ;
			}
		}
		/// <summary>
		/// Shared computation for the non-cell entry points. The value is left in context.hef, and
		/// a zero count also records Div0 on the context.
		/// </summary>
		private void ComputeAggregate ( ref FormulaCompiler.CalcContext context , bool nested )
		{
			Argument savedNode = context.hdw.fsl;
			ValueTracking.EvaluationState savedState = context.hdw.fsv ;
			double savedSum = context.hdw.frz ;
			int savedCount = context.hdw.fsn ;

			context.hdw.frz = 0 ;
			context.hdw.fsn = 0 ;
			context.hdw.fsv = (ValueTracking.EvaluationState)(functionId == 361 ? 1 : 0) ;
			context.hdw.fsl = this ;
			
			// Nested calls go through ᜁ. Otherwise each argument's fyr is called in order, and the
			// accumulation callbacks fill frz and fsn.
			if ( nested )
				ᜁ ( ref context ) ;
			else
				for ( int i = 0 ; i < this.GetChildCount ( ) ; i++ )
					arguments [ i ].fyr ( ref context );
				
			// Example: frz 12 and fsn 3 give hef 4. With fsn 0, hef is set to 0 after the error is
			// recorded, so callers always find a number there.
			if ( context.hdw.fsn != 0 )
				context.hef = context.hdw.frz / context.hdw.fsn ;
			else
			{
				context.ᜀ ( ValueError.Div0 ) ;
				context.hef = 0 ;
			}
			
			// Restores the enclosing aggregate's totals, tracking state and owner, so this node
			// can sit inside another aggregate's arguments.
			context.hdw.frz = savedSum ;
			context.hdw.fsn = savedCount ;
			context.hdw.fsv = savedState ;
			context.hdw.fsl = savedNode ;
		}
	}

	/// <summary>
	/// Wrapper with the same node kind as its inner node that forwards evaluation to it. Each
	/// forwarding call is bracketed by SaveState and RestoreState around context.hdf.
	/// </summary>
	internal class ArrayConvertNode : UnaryNode
	{
		/// <summary>
		/// Two wrappers are equal when their targets compare equal with ==. The argument is cast
		/// without a type check, so callers must pass an ArrayConvertNode.
		/// </summary>
		internal override bool Equals ( Argument other ) { return target == ( (ArrayConvertNode)other ).target ; }
		/// <summary>
		/// The hash is derived from the target's hash, so equal wrappers produce equal hashes as
		/// Equals requires.
		/// </summary>
		public override int GetHashCode ( ) { return HashOps.ᜀ(target.GetHashCode(), 29) ; }
		internal ArrayConvertNode ( Argument inner ) : base ( inner.GetNodeKind ( ) , inner ) { }
		/// <summary>
		/// The order SaveState, forwarded call, RestoreState is the same in all three forwarding
		/// methods. RestoreState relies on the flag and the saved value produced by SaveState.
		/// </summary>
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination )
		{
			bool restore ;
			ei saved ;
			SaveState ( ref context , out restore , out saved ) ;
			target.PrepareChild ( ref context , destination ) ;
			RestoreState ( ref context , restore , ref saved ) ;
		}
		internal override void PushOperand ( ref FormulaCompiler.CalcContext context , IOperand destination )
		{
			bool restore ;
			ei saved ;
			SaveState ( ref context , out restore , out saved ) ;
			target.PushOperand ( ref context , destination ) ;
			RestoreState ( ref context , restore , ref saved ) ;
		}
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink )
		{
			bool restore ;
			ei saved ;
			SaveState ( ref context , out restore , out saved ) ;
			target.EvaluateToValue ( ref context , ref sink ) ;
			RestoreState ( ref context , restore , ref saved ) ;
		}

		/// <summary>
		/// Calls ᜋ on the current hdf, then passes it to context.ᜑ().ᜀ with true. Only when
		/// SaveState reported restore does it put the saved hdf back and call ᜌ on it.
		/// </summary>
		private static void RestoreState ( ref FormulaCompiler.CalcContext context , bool restore , ref ei saved )
		{
			context.hdf.ᜋ ( ) ;
			context.ᜑ ( ).ᜀ ( context.ᜌ ( ) , context.ᜇ ( ) , context.hdf , true ) ;
			// When restore is false, hdf keeps whatever the forwarded call left in it.
			if ( restore )
			{
				context.hdf = saved ;
				context.hdf.ᜌ ( ) ;
			}
		}

		/// <summary>
		/// restore records what hdf.ᜃ() returned on entry. Only in that case is ᜋ called before the
		/// current hdf is stored in saved and ᜍ is called.
		/// </summary>
		private static FormulaCompiler.CalcContext SaveState ( ref FormulaCompiler.CalcContext context , out bool restore , out ei saved )
		{
			restore = context.hdf.ᜃ ( ) ;
			if ( restore )
				context.hdf.ᜋ ( ) ;
			saved = context.hdf ;
			context.hdf.ᜍ ( ) ;
			// The returned context is not used by any caller in this class; the effects happen
			// through the ref parameter.
			return context ;
		}

		/// <summary>
		/// Clones the target. If the clone is the same instance, the wrapper itself is reused;
		/// otherwise a new wrapper is registered with records.ᜁ.
		/// </summary>
		internal override Argument CloneWith ( RecordContext records )
		{
			Argument clone = target.CloneWith ( records ) ;
			
			if ( clone == target )
				return this ;
		
			return records.ᜁ ( new ArrayConvertNode ( clone ) ) ;
		}
		
		/// <summary>
		/// Calls ᜍ on hdf before the target is evaluated and ᜋ afterwards, without the save and
		/// restore used by the forwarding methods.
		/// </summary>
		internal override Argument.ResultKinds Evaluate( ref FormulaCompiler.CalcContext context , int start , EvalOptions options , bool nested )
		{
			context.hdf.ᜍ ( ) ;
			Argument.ResultKinds kinds = target.Evaluate( ref context , start , options , nested ) ;
			context.hdf.ᜋ ( ) ;
			// Unlike RestoreState, this passes false as the last argument to context.ᜑ().ᜀ.
			context.ᜑ ( ).ᜀ ( context.ᜌ ( ) , context.ᜇ ( ) , context.hdf , false ) ;
			return kinds ;
		}
	}

	/// <summary>
	/// Function with three required arguments and two optional ones, a lower and an upper bound.
	/// When left out, they default to 0 and 1, which keeps the scaling inside ComputeInterpolation
	/// an identity.
	/// </summary>
	internal sealed class InterpolationNode : ArgumentFunctionBase
	{
		/// <summary>
		/// functionId is stored from id. ComputeInterpolation chooses between its two formulas by
		/// comparing it with 270.
		/// </summary>
		internal InterpolationNode ( CalcKind.NodeKind kind , Argument [ ] args , int id ) : base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , args , id ) { }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination )
		{
			( (CellValue2)destination ).ᜁ ( ComputeInterpolation ( ref context , arguments [ 0 ].EvaluateNumber ( ref context ) , arguments [ 1 ].EvaluateNumber ( ref context ) , arguments [ 2 ].EvaluateNumber ( ref context ) ,
				this.GetChildCount ( ) > 3 ? arguments [ 3 ].EvaluateNumber ( ref context ) : 0 , this.GetChildCount ( ) > 4 ? arguments [ 4 ].fyw ( ref context , ref fpv ) : 1 ) ) ;
		}
		/// <summary>
		/// Reads the arguments from the pre-evaluated operand array at positions start to start+4.
		/// The positions must match the argument order of the other entry points.
		/// </summary>
		internal override void EvaluateIndexed ( ref FormulaCompiler.CalcContext context , int start , CellValue2 destination )
		{
			double alpha = context.ᜧ ( ) [ start ].ᜐ(ref context) ;
			double beta = context.ᜧ ( ) [ start + 1 ].ᜐ(ref context) ;
			double x = context.ᜧ ( ) [ start + 2 ].ᜐ(ref context) ;
			double lower = this.GetChildCount ( ) > 3 ? context.ᜧ ( ) [ start + 3 ].ᜐ(ref context) : 0 ;
			double upper = 1 ;
			// The fifth operand goes through gde first. Its number replaces the default of 1 only
			// when ᜩ() is false, so such an operand leaves the upper bound at 1.
			if ( this.GetChildCount ( ) > 4 )
			{
				IOperand bound = context.ᜧ ( ) [ start + 4 ] ;
				bound.gde(ref context ) ;
				if ( ! bound.ᜩ ( ) )
					upper = bound.ᜐ(ref context) ;
			}
			destination.ᜁ ( ComputeInterpolation ( ref context , alpha , beta , x , lower , upper ) ) ;
		}
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink )
		{
			sink.ᜀ ( ref context , ComputeInterpolation ( ref context , arguments [ 0 ].EvaluateNumber ( ref context ) , arguments [ 1 ].EvaluateNumber ( ref context ) , arguments [ 2 ].EvaluateNumber ( ref context ) ,
				this.GetChildCount ( ) > 3 ? arguments [ 3 ].EvaluateNumber ( ref context ) : 0 , this.GetChildCount ( ) > 4 ? arguments [ 4 ].fyw ( ref context , ref fpv ) : 1 ) ) ;
		}

		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context )
		{
			return ComputeInterpolation ( ref context , arguments [ 0 ].EvaluateNumber ( ref context ) , arguments [ 1 ].EvaluateNumber ( ref context ) , arguments [ 2 ].EvaluateNumber ( ref context ) ,
				this.GetChildCount ( ) > 3 ? arguments [ 3 ].EvaluateNumber ( ref context ) : 0 , this.GetChildCount ( ) > 4 ? arguments [ 4 ].fyw ( ref context , ref fpv ) : 1 ) ;
		}

		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context )
		{
			context.hcl.ᜀ ( ComputeInterpolation ( ref context , arguments [ 0 ].EvaluateNumber ( ref context ) , arguments [ 1 ].EvaluateNumber ( ref context ) , arguments [ 2 ].EvaluateNumber ( ref context ) ,
				this.GetChildCount ( ) > 3 ? arguments [ 3 ].EvaluateNumber ( ref context ) : 0 , this.GetChildCount ( ) > 4 ? arguments [ 4 ].fyw ( ref context , ref fpv ) : 1 ) ) ;
		}

		/// <summary>
		/// The loop body runs at most once. Every path in it returns or breaks, and break serves as
		/// a jump to the shared Num error at the end. Both _beta and _X must be positive.
		/// </summary>
		internal double ComputeInterpolation ( ref FormulaCompiler.CalcContext context , double _alpha , double _beta , double _X , double _A , double _B )
		{
			while ( _beta > 0 && _X > 0 )
			{
				// Bounds are checked only when the node has more than three children. With three,
				// _A and _B are the defaults 0 and 1.
				if ( this.GetChildCount ( ) != 3 )
				{
					if ( !( _B > _A ) )
						break;
					// For id 270, _alpha is rescaled into the unit interval: _A 2, _B 6 and _alpha
					// 3 give (3 - 2) / 4 = 0.25.
					if ( functionId == 270 )
						_alpha = ( _alpha - _A ) / ( _B - _A ) ;
				}
				// Written as a negated range test so that a NaN _alpha also fails and leads to the
				// Num error.
				if ( !( _alpha >= 0 && _alpha <= 1 ) )
					break ;
				double result ;
			
				// Id 270 returns Arithmetic.ᜄ unchanged. Every other id goes through Arithmetic.ᜂ
				// and is mapped from the unit interval onto [_A, _B].
				if ( functionId == 270 )
					result = Arithmetic.ᜄ ( _alpha , _beta , _X ) ;
				else
				{
					// Repeats the bound check for the three-argument case, where 1 > 0 passes.
					if ( !( _B > _A ) )
						break;
					// Example: a value of 0.5 from Arithmetic.ᜂ with _A 2 and _B 6 gives 0.5 * 4 +
					// 2 = 4.
					result = ( Arithmetic.ᜂ ( _alpha , _beta , _X ) * ( _B - _A ) ) + _A ;
				}
				
				double magnitude = Math.Abs ( result ) ;
				if ( !( magnitude <= Double.MaxValue ) ) // Inf / NaN.
						break ;
				// 2.2250738585072014e-308 is the smallest positive normal double. Anything smaller
				// but nonzero is returned as 0 rather than as a subnormal.
				if ( magnitude >= 2.2250738585072014e-308 )
					return result ;
				return 0 ; // Result was too small.
			}
			// Reached by every break. It records Num on the context and returns 0.
			context.ᜀ(ValueError.Num);
			return 0 ;
		}
	}

	/// <summary>
	/// Four-operand node that reads two integers, a number and a boolean from its operands and
	/// passes them to ComputeBeta in that order.
	/// </summary>
	internal sealed class BetaDistributionNode : NaryOperatorNode
	{
		internal BetaDistributionNode ( CalcKind.NodeKind kind , Argument first , Argument second , Argument third , Argument fourth )
			: base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , first , second , third , fourth ) { }
		/// <summary>
		/// Passed to the record factory by NaryOperatorNode.Rebase when a changed copy is built.
		/// </summary>
		internal override int OpCode ( ) { return 273 ; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ( (CellValue2)destination ).ᜁ ( ComputeBeta ( ref context , firstOperand.fys ( ref context ) , this.secondOperand.fys(ref context) , this.thirdOperand.EvaluateNumber(ref context) , this.fourthOperand.ខ(ref context) ) ) ; }
		/// <summary>
		/// Pre-evaluated version: operands at start to start+3 are read with the same integer,
		/// integer, number and boolean roles as the other entry points.
		/// </summary>
		internal override void EvaluateIndexed ( ref FormulaCompiler.CalcContext context , int start , CellValue2 destination ) { destination.ᜁ ( ComputeBeta ( ref context , context.ᜧ ( ) [ start ].ᜠ(ref context) , context.ᜧ ( ) [ start + 1 ].ᜠ(ref context) , context.ᜧ ( ) [ start + 2 ].ᜐ(ref context) , context.ᜧ ( ) [ start + 3 ].ᜍ(ref context) ) ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { sink.ᜀ ( ref context , ComputeBeta ( ref context , firstOperand.fys ( ref context ) , this.secondOperand.fys(ref context) , this.thirdOperand.EvaluateNumber(ref context) , this.fourthOperand.ខ(ref context) ) ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { return ComputeBeta ( ref context , firstOperand.fys ( ref context ) , this.secondOperand.fys(ref context) , this.thirdOperand.EvaluateNumber(ref context) , this.fourthOperand.ខ(ref context) ) ; }
		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context ) { context.hcl.ᜀ ( ComputeBeta ( ref context , firstOperand.fys ( ref context ) , this.secondOperand.fys(ref context) , this.thirdOperand.EvaluateNumber(ref context) , this.fourthOperand.ខ(ref context) ) ) ; }

		/// <summary>
		/// Returns 0 with no error when context.hfn() is false. Otherwise it validates the inputs,
		/// picks one of two computations on global::គ, and applies the same finiteness and
		/// underflow rules as ComputeInterpolation.
		/// </summary>
		internal static double ComputeBeta(ref FormulaCompiler.CalcContext context, int _n, int _s, double _p, bool _cummulative)
		{
			if (context.hfn())
			{
				// Requires 0 ≤ _n ≤ _s, _s below Int32.MaxValue and _p within [0, 1]. A NaN _p
				// fails these tests. For example, _n 5 with _s 3 goes straight to the Num error.
				if (_n >= 0 && _n <= _s && _s < Int32.MaxValue && _p >= 0 && _p <= 1)
				{
					// _cummulative selects global::គ.ᜁ; otherwise global::គ.ᜀ is used. Both take
					// the same three arguments.
					double result = _cummulative
						? global::គ.ᜁ(_n, _s, _p) : global::គ.ᜀ(_n, _s, _p);

					// A magnitude above Double.MaxValue, or NaN, fails this test and falls through
					// to the Num error below.
					double magnitude = Math.Abs(result);
					if (magnitude <= Double.MaxValue)
					{
						// Nonzero results below the smallest positive normal double are returned
						// as 0.
						if (magnitude >= 2.2250738585072014e-308)
						{
							return result;
						}
						return 0;
					}
				}
				// Reached by invalid inputs and by non-finite results alike.
				context.ᜀ(ValueError.Num);
			}
			return 0;
		}
	}

	/// <summary>
	/// Base for nodes with exactly four operands, stored in four fields and exposed by index as 0
	/// to 3.
	/// </summary>
	internal abstract class NaryOperatorNode : FunctionBase2
	{
		protected Argument firstOperand ;
		protected Argument secondOperand ;
		protected Argument thirdOperand ;
		protected Argument fourthOperand ;
		
		/// <summary>
		/// Combines all four operands' flags with a bitwise OR for the base, and passes 4 as the
		/// operand count.
		/// </summary>
		internal NaryOperatorNode ( CalcKind.NodeKind kind ,
			FunctionFlags flags ,
			Argument first , Argument second , Argument third , Argument fourth )
			: base ( kind , flags , first.GetFlags ( ) | second.GetFlags ( ) | third.GetFlags ( ) | fourth.GetFlags ( ) , 4 )
		{
			firstOperand = first;
			this.secondOperand = second;
			this.thirdOperand = third;
			this.fourthOperand = fourth;
		}

		/// <summary>
		/// Index 3 and any out-of-range index, including negative ones, fall to the default case
		/// and return the fourth operand.
		/// </summary>
		internal override Argument GetOperand ( int index )
		{
			switch ( index ) {
				case 0:
					return firstOperand ;
				case 1:
					return this.secondOperand ;
				case 2:
					return this.thirdOperand ;
				default:
					return this.fourthOperand ;
			}
		}
		
		/// <summary>
		/// Mirrors GetOperand: a write to any index other than 0, 1 or 2 replaces the fourth
		/// operand.
		/// </summary>
		internal override void SetOperand ( int index , Argument value ) {
			switch ( index ) {
				case 0:
					firstOperand = value;
					return ;
				case 1:
					this.secondOperand = value;
					return ;
				case 2:
					this.thirdOperand = value;
					return ;
				default:
					this.fourthOperand = value;
					return ;
			}
		} 

		/// <summary>
		/// Hands the operands to the shared four-operand evaluation in the base, in order from
		/// first to fourth.
		/// </summary>
		internal override void EvaluateWithContext ( ref FormulaCompiler.CalcContext context , IOperand destination ) { EvaluateQuad ( ref context , destination , firstOperand , this.secondOperand , this.thirdOperand , this.fourthOperand ) ; }

		/// <summary>
		/// Clones all four operands and rebuilds the node through the record factory, with the same
		/// kind and OpCode, only if any of them changed.
		/// </summary>
		internal override Argument Rebase ( RecordContext records )
		{
			Argument first = firstOperand.CloneWith ( records ) ;
			Argument second = this.secondOperand.CloneWith ( records ) ;
			Argument third = this.thirdOperand.CloneWith ( records ) ;
			Argument fourth = this.fourthOperand.CloneWith ( records ) ;

			// Reference comparison: if no child changed, the existing node is reused.
			if ( first == firstOperand && second == this.secondOperand && third == this.thirdOperand && fourth == this.fourthOperand )
				return this ;
		
			return records.ᜁ ( records.ᜂ ( ).ᜀ ( GetNodeKind ( ) , OpCode ( ) , first , second , third , fourth , records.ᜃ ( ) ) ) ;
		}

		/// <summary>
		/// Intersects this node's allowed result kinds with those of all four operands, so a kind
		/// survives only if every one allows it. Operands are evaluated with nested set to false.
		/// </summary>
		internal override Argument.ResultKinds CollectReferences( ref FormulaCompiler.CalcContext context , int start , EvalOptions options , bool nested = false )
		{
			return Argument.GetResultKinds( GetFlags ( ) ) & firstOperand.Evaluate( ref context , start , options , false ) & this.secondOperand.Evaluate( ref context , start , options , false ) & this.thirdOperand.Evaluate( ref context , start , options , false ) & this.fourthOperand.Evaluate( ref context , start , options , false ) ;
		}

		internal override void EvaluateArray ( FormulaCompiler compiler ) { ᜀ ( compiler , FunctionFlags.Bit7 | FunctionFlags.Bit14 , firstOperand , this.secondOperand , this.thirdOperand , this.fourthOperand ) ; }

		/// <summary>
		/// Marks this node first and then the operands from fourth to first, the reverse of
		/// ResetReferences' order.
		/// </summary>
		internal override void MarkReferences ( ref FormulaCompiler.CalcContext context )
		{
			context.ᜀ ( this ) ;
			this.fourthOperand.MarkReferences ( ref context ) ;
			this.thirdOperand.MarkReferences ( ref context ) ;
			this.secondOperand.MarkReferences ( ref context ) ;
			firstOperand.MarkReferences ( ref context ) ;
		}

		internal override void ResetReferences ( )
		{
			firstOperand.ResetReferences ( ) ;
			this.secondOperand.ResetReferences ( ) ;
			this.thirdOperand.ResetReferences ( ) ;
			this.fourthOperand.ResetReferences ( ) ;
		}
	}

	/// <summary>
	/// Two-operand node whose entry points pass the left number first and the right second to
	/// context.ᜂ. It inherits operand storage, cloning and marking from BinaryFunction2.
	/// </summary>
	internal sealed class ConcatenateNode2 : BinaryFunction2
	{
		internal ConcatenateNode2 ( CalcKind.NodeKind kind , Argument left , Argument right ) : base ( kind , FunctionFlags.Bit7 | FunctionFlags.Bit14 , left , right ) { }
		/// <summary>
		/// Passed to the record factory by BinaryFunction2.Rebase, so it must stay distinct from
		/// PowerNode's code.
		/// </summary>
		internal override int OpCode ( ) { return 288 ; }
		internal override void PrepareChild ( ref FormulaCompiler.CalcContext context , IOperand destination ) { ( (CellValue2)destination ).ᜁ ( context.ᜂ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ) ; }
		internal override void EmitPair ( ref FormulaCompiler.CalcContext context , IOperand left , IOperand right , CellValue2 destination ) { destination.ᜁ ( context.ᜂ ( left.ᜐ(ref context) , right.ᜐ(ref context) ) ) ; }
		internal override void EvaluateToValue ( ref FormulaCompiler.CalcContext context , ref Worksheet.IValueSource sink ) { sink.ᜀ ( ref context , context.ᜂ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ) ; }
		internal override double EvaluateNumber ( ref FormulaCompiler.CalcContext context ) { return context.ᜂ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ; }
		internal override void EvaluateVoid ( ref FormulaCompiler.CalcContext context ) { context.hcl.ᜀ ( context.ᜂ ( leftOperand.EvaluateNumber ( ref context ) , rightOperand.EvaluateNumber ( ref context ) ) ) ; }
	}
}
