/*
 * Implements several formula function nodes, each offering several evaluation paths: into a result
 * cell, into an argument slot, as a plain number or onto a number stack. VarianceFunction2 and
 * TTestFunction accumulate into the shared context.Statistics record over numbered phases: phase 0
 * counts and sums, phase 1 sums squared deviations from the mean, and for VarianceFunction2 phase
 * 2 sums standardized third or fourth powers. TrendFunction collects its operands and fits a
 * least-squares model inside a context.Matrices Enter/Leave scope. It then writes predictions, a
 * coefficient row or a five-row statistics block back through the first operand. The remaining
 * classes are small wrappers for text conversion, a two-argument Truncate, the constant true and
 * context.Today().
 */
using System;

using SpreadsheetGear;

internal partial class BondFunctions
{
	internal sealed partial class VarianceFunction2 : ArgumentListFunction
	{
		/// <summary>
		/// Batch counterpart of AccumulateValue that does the same per-phase work in one loop and
		/// writes the totals back once at the end. Sum and SumOfSquares mean different things by
		/// phase: in phase 1 Sum already holds the mean, and in phase 2 SumOfSquares already holds
		/// the standard deviation that FinalizeResult produced.
		/// </summary>
		internal override void AccumulateValues( ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count )
		{
			double mean = context.Statistics.Sum;
			double spread = context.Statistics.SumOfSquares;
			switch( context.Statistics.Phase )
			{
				// Phase 1 sums squared deviations from the mean. For 1, 2, 3 the mean is 2 and the
				// total is 1 + 0 + 1 = 2.
				case 1:
					for( int i = 0; i < count; i++ )
					{
						double deviation = values[start + i].ToDouble() - mean;
						spread += deviation * deviation;
					}
					context.Statistics.SumOfSquares = spread;
					return;
				// Phase 2 divides each deviation by the standard deviation. It adds z³ when
				// functionId is 323 and z⁴ otherwise, with z⁴ built as the square of z².
				case 2:
					double moment = context.Statistics.HigherMoment;
					for( int i = 0; i < count; i++ )
					{
						double z = ( values[start + i].ToDouble() - mean ) / spread;
						if( functionId == 323 )
						{
							moment += z * z * z;
						}
						else
						{
							z *= z;
							moment += z * z;
						}
					}
					context.Statistics.HigherMoment = moment;
					return;
			}
			// Phase 0, and any other phase value, only counts the values and adds them to Sum.
			context.Statistics.Count += count;
			for( int i = 0; i < count; i++ )
			{
				mean += values[start + i].ToDouble();
			}
			context.Statistics.Sum = mean;
		}

		/// <summary>
		/// Single-value form of AccumulateValues, reading and updating context.Statistics directly
		/// instead of through locals.
		/// </summary>
		internal override void AccumulateValue( ref FormulaCompiler.CalcContext context, double value )
		{
			switch( context.Statistics.Phase )
			{
				case 1:
					double deviation = value - context.Statistics.Sum;
					context.Statistics.SumOfSquares += deviation * deviation;
					return;
				case 2:
					double z = ( value - context.Statistics.Sum ) / context.Statistics.SumOfSquares;
					if( functionId == 323 )
					{
						context.Statistics.HigherMoment += z * z * z;
						return;
					}
					z *= z;
					context.Statistics.HigherMoment += z * z;
					return;
			}
			context.Statistics.Count++;
			context.Statistics.Sum += value;
		}

		/// <summary>
		/// A zero is fed through AccumulateValue so that it is counted in phase 0 and contributes
		/// its deviation in phases 1 and 2, like any other value.
		/// </summary>
		internal override void AccumulateZero( ref FormulaCompiler.CalcContext context )
		{
			this.AccumulateValue( ref context, 0d );
		}

		/// <summary>
		/// The result is taken from context.NumberResult, which ComputeResult sets, and is written
		/// into the cell.
		/// </summary>
		internal override void EvaluateIntoCell( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			this.EvaluateWithState( ref context, false );
			( (CellValue2)result ).SetResult( context.NumberResult );
		}

		/// <summary>
		/// Same as EvaluateIntoCell, except that true is passed as the flag to RunPasses.
		/// </summary>
		internal override void EvaluateIntoCellChecked( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			this.EvaluateWithState( ref context, true );
			( (CellValue2)result ).SetResult( context.NumberResult );
		}

		internal override void EvaluateIntoArgument( ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target )
		{
			this.EvaluateWithState( ref context, false );
			target.StoreNumber( ref context );
		}

		internal override double EvaluateValue( ref FormulaCompiler.CalcContext context )
		{
			this.EvaluateWithState( ref context, false );
			return context.NumberResult;
		}

		/// <summary>
		/// Saves the outer Statistics record, runs three passes on a fresh record, writes the
		/// result into the operand on top of the stack and then restores the saved record. This way
		/// a nested evaluation does not disturb an outer accumulation. Nothing is evaluated or
		/// restored when PrepareArguments returns false.
		/// </summary>
		internal override void EvaluateIsolated( ref FormulaCompiler.CalcContext context )
		{
			Argument activeNode = context.Statistics.ActiveNode;
			ValueTracking.EvaluationState state = context.Statistics.State;
			double sum = context.Statistics.Sum;
			double sumOfSquares = context.Statistics.SumOfSquares;
			double higherMoment = context.Statistics.HigherMoment;
			int count = context.Statistics.Count;
			if( this.PrepareArguments( ref context, true ) )
			{
				// Every total and the count start at zero for each evaluation, because the phase
				// accumulators add to whatever they find.
				context.Statistics.Sum = context.Statistics.SumOfSquares = context.Statistics.HigherMoment = 0d;
				context.Statistics.Count = 0;
				context.Statistics.State = ValueTracking.EvaluationState.Initial;
				context.Statistics.ActiveNode = this;
				this.RunPasses( ref context, 3 );
				this.ComputeResult( ref context );
				( (CellValue2)context.Top() ).SetResult( context.NumberResult );
				context.Statistics.Sum = sum;
				context.Statistics.SumOfSquares = sumOfSquares;
				context.Statistics.HigherMoment = higherMoment;
				context.Statistics.Count = count;
				context.Statistics.State = state;
				context.Statistics.ActiveNode = activeNode;
			}
		}

		/// <summary>
		/// Shared body of the non-isolated entry points. It saves the outer statistics, runs three
		/// passes, leaves the value or error in context, and restores the saved fields even when
		/// ComputeResult set an error.
		/// </summary>
		private void EvaluateWithState( ref FormulaCompiler.CalcContext context, bool flagged )
		{
			Argument activeNode = context.Statistics.ActiveNode;
			ValueTracking.EvaluationState state = context.Statistics.State;
			double sum = context.Statistics.Sum;
			double sumOfSquares = context.Statistics.SumOfSquares;
			double higherMoment = context.Statistics.HigherMoment;
			int count = context.Statistics.Count;
			context.Statistics.Sum = context.Statistics.SumOfSquares = context.Statistics.HigherMoment = 0d;
			context.Statistics.Count = 0;
			context.Statistics.State = ValueTracking.EvaluationState.Initial;
			context.Statistics.ActiveNode = this;
			this.RunPasses( ref context, flagged, 3, false );
			this.ComputeResult( ref context );
			context.Statistics.Sum = sum;
			context.Statistics.SumOfSquares = sumOfSquares;
			context.Statistics.HigherMoment = higherMoment;
			context.Statistics.Count = count;
			context.Statistics.State = state;
			context.Statistics.ActiveNode = activeNode;
		}

		/// <summary>
		/// Converts totals between phases. When Phase is 1, the running Sum becomes the mean that
		/// phase 1 subtracts. When Phase is 2, SumOfSquares becomes sqrt(SS / (n - 1)), the sample
		/// standard deviation that phase 2 divides by. For 1, 2, 3 that is sqrt(2 / 2) = 1.
		/// </summary>
		protected override void FinalizeResult( ref FormulaCompiler.CalcContext context )
		{
			if( context.Statistics.Phase == 2 )
			{
				context.Statistics.SumOfSquares = Math.Sqrt( context.Statistics.SumOfSquares / ( context.Statistics.Count - 1 ) );
				return;
			}
			if( context.Statistics.Phase == 1 )
			{
				context.Statistics.Sum /= context.Statistics.Count;
			}
		}

		/// <summary>
		/// At this point SumOfSquares holds the standard deviation. Values below the smallest
		/// normal double, including zero, and non-finite values give Div0. Too few values also give
		/// Div0: 323 needs more than 2, the other form needs at least 4.
		/// </summary>
		private void ComputeResult( ref FormulaCompiler.CalcContext context )
		{
			if( context.Statistics.SumOfSquares >= 2.2250738585072014E-308 && context.Statistics.SumOfSquares <= double.MaxValue )
			{
				if( functionId == 323 )
				{
					if( context.Statistics.Count > 2 )
					{
						double n = context.Statistics.Count;
						// Computes n / ((n - 1)(n - 2)) · Σz³. For 1, 2, 3 the z values are -1, 0,
						// 1, so Σz³ = 0 and the result is 0.
						context.NumberResult = n / ( ( n - 1d ) * ( n - 2d ) ) * context.Statistics.HigherMoment;
						context.ValidateResult();
						return;
					}
				}
				else if( context.Statistics.Count >= 4 )
				{
					double n = context.Statistics.Count;
					// Computes n(n + 1) / ((n - 1)(n - 2)(n - 3)) · Σz⁴ - 3(n - 1)² / ((n - 2)(n -
					// 3)). For 1, 2, 3, 4 the standard deviation is sqrt(5/3) and Σz⁴ = 3.69, so
					// the result is 3.333 · 3.69 - 13.5 = -1.2.
					context.NumberResult = n * ( n + 1d ) / ( ( n - 1d ) * ( n - 2d ) * ( n - 3d ) ) * context.Statistics.HigherMoment
						- 3d * ( n - 1d ) * ( n - 1d ) / ( ( n - 2d ) * ( n - 3d ) );
					context.ValidateResult();
					return;
				}
			}
			context.SetError( ValueError.Div0 );
		}
	}

	internal sealed class TrendFunction : ArgumentFunctionBase
	{
		internal TrendFunction( CalcKind.NodeKind kind, Argument[] arguments, int id ) : base( kind, FunctionFlags.Bit14, arguments, id )
		{
		}

		internal override void EvaluateArgumentsIntoCell( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			this.EvaluateArguments( ref context, result, false );
		}

		internal override void EvaluateArgumentsIntoCellFlagged( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			this.EvaluateArguments( ref context, result, true );
		}

		/// <summary>
		/// Evaluates from operands already on the stack. Ids 49 and 51 take (knownY, knownX,
		/// constant flag, statistics flag). The other ids take (knownY, knownX, newX, constant
		/// flag, statistics flag). Missing trailing arguments default to a constant term and no
		/// statistics.
		/// </summary>
		internal override void EvaluateInPlace( ref FormulaCompiler.CalcContext context )
		{
			if( this.PrepareArguments( ref context, true ) )
			{
				short id = functionId;
				if( id == 49 || id == 51 )
				{
					this.EvaluateLinearFit( ref context, context.Top(),
						this.GetChildCount() >= 2 ? context.Operands()[context.OperandIndex() + 1] : null,
						(IOperand)null,
						this.GetChildCount() >= 3 ? context.Operands()[context.OperandIndex() + 2].ReadBoolean( ref context, true ) : true,
						this.GetChildCount() >= 4 ? context.Operands()[context.OperandIndex() + 3].ToBoolean( ref context ) : false,
						context.IsArrayEvaluation() );
					return;
				}
				this.EvaluateLinearFit( ref context, context.Top(),
					this.GetChildCount() >= 2 ? context.Operands()[context.OperandIndex() + 1] : null,
					this.GetChildCount() >= 3 ? context.Operands()[context.OperandIndex() + 2] : null,
					this.GetChildCount() >= 4 ? context.Operands()[context.OperandIndex() + 3].ReadBoolean( ref context, true ) : true,
					this.GetChildCount() >= 5 ? context.Operands()[context.OperandIndex() + 4].ToBoolean( ref context ) : false,
					context.IsArrayEvaluation() );
			}
		}

		internal override void RegisterContext( FormulaCompiler compiler )
		{
			this.RegisterArguments( compiler, FunctionFlags.Bit14, arguments );
		}

		/// <summary>
		/// The first argument is prepared into result itself. Each later argument gets a freshly
		/// pushed slot, so they sit at position + i. The argument layout depends on IsVariantC:
		/// newX is third only in those variants. Discard drops the pushed slots once the fit is
		/// done.
		/// </summary>
		private void EvaluateArguments( ref FormulaCompiler.CalcContext context, IOperand result, bool flagged )
		{
			IOperand knownY = result;
			IOperand knownX = null;
			IOperand newX = null;
			bool useConstant = true;
			bool withStatistics = false;
			int position = context.OperandIndex();
			for( int i = 0; i < this.GetChildCount(); i++ )
			{
				if( i != 0 )
				{
					context.Push();
				}
				if( flagged )
				{
					arguments[i].PushOperand( ref context, context.Operands()[position + i] );
				}
				else
				{
					arguments[i].PrepareChild( ref context, context.Operands()[position + i] );
				}
			}
			if( this.GetChildCount() >= 2 )
			{
				knownX = context.Operands()[position + 1];
				if( this.GetChildCount() >= 3 )
				{
					if( this.IsVariantC() )
					{
						newX = context.Operands()[position + 2];
						if( this.GetChildCount() >= 4 )
						{
							useConstant = context.Operands()[position + 3].ReadBoolean( ref context, true );
						}
					}
					else
					{
						useConstant = context.Operands()[position + 2].ReadBoolean( ref context, true );
						if( this.GetChildCount() >= 4 )
						{
							withStatistics = context.Operands()[position + 3].ToBoolean( ref context );
						}
					}
				}
			}
			this.EvaluateLinearFit( ref context, knownY, knownX, newX, useConstant, withStatistics, flagged );
			context.Discard( this.GetChildCount() - 1 );
		}

		/// <summary>
		/// Computes in place through the knownY operand, which receives the final matrix or array,
		/// or the error set in the finally block. Every early return still passes through finally,
		/// so scratch matrices made after Enter are released by Leave.
		/// </summary>
		private void EvaluateLinearFit( ref FormulaCompiler.CalcContext context, IOperand knownY, IOperand knownX, IOperand newX, bool useConstant, bool withStatistics, bool flagged )
		{
			if( context.HasError() )
			{
				return;
			}
			context.Matrices.Enter();
			try
			{
				// IsVariantD fits on log(y) and exponentiates the outputs. IsVariantC returns
				// predictions instead of coefficients.
				bool exponential = this.IsVariantD();
				bool predicts = this.IsVariantC();
				int rows = 1;
				int columns = 1;
				knownY.GetSize( ref rows, ref columns );
				// A knownX is normalized together with a two-dimensional knownY only when the two
				// have exactly the same shape.
				if( rows > 1 && columns > 1 )
				{
					knownY.Normalize();
					if( knownX != null )
					{
						int xRows = 1;
						int xColumns = 1;
						knownX.GetSize( ref xRows, ref xColumns );
						if( xRows == rows && xColumns == columns )
						{
							knownX.Normalize();
						}
					}
				}
				knownY.Materialize( ref context );
				if( context.HasError() )
				{
					return;
				}
				IResultRange y = knownY.ToMatrix();
				bool byRow = false;
				// A multi-column y is transposed into one column, and byRow records that the
				// outputs must be laid out along rows.
				if( y.ColumnCount() > 1 )
				{
					y.Transpose();
					byRow = true;
				}
				if( knownX != null && knownX.IsMissing() )
				{
					knownX = null;
				}
				if( newX != null && newX.IsMissing() )
				{
					newX = null;
				}
				bool transposeX = false;
				int constantColumns = 0;
				IResultRange x;
				bool singleVariable;
				if( knownX != null )
				{
					knownX.Materialize( ref context );
					if( context.HasError() )
					{
						return;
					}
					x = knownX.ToMatrix();
					// A single-row y paired with a single-column, multi-row x also switches to row
					// layout.
					if( y.OriginalRowCount() == 1 && x.ColumnCount() == 1 && x.RowCount() > 1 )
					{
						byRow = true;
					}
					if( byRow )
					{
						// When x cannot be transposed in place, transposeX defers the transpose to
						// the design-matrix step below.
						if( x.CanTransposeInPlace() )
						{
							x.Transpose();
						}
						else
						{
							transposeX = true;
						}
					}
					singleVariable = ( transposeX ? x.RowCount() : x.ColumnCount() ) == 1;
				}
				else
				{
					singleVariable = true;
					// Without knownX, x is generated with a sequence in column 0. It also gets a
					// column of 1s only when both a constant and statistics are requested.
					if( useConstant & withStatistics )
					{
						constantColumns = 1;
					}
					x = context.Matrices.Create( rows = y.RowCount(), 1 + constantColumns );
					x.FillSequence( 0, 0, rows, 1 );
					if( x.ColumnCount() == 2 )
					{
						x.Fill( 0, 1, rows, 1, 1d );
					}
				}
				int designColumns;
				IResultRange design;
				if( !transposeX )
				{
					columns = x.ColumnCount() - constantColumns;
					// A constant column of 1s is appended only when a constant is wanted and the
					// fit has several variables or statistics are requested. The single-variable
					// case handles the constant through StoreCoefficients instead.
					if( useConstant && knownX != null && ( !singleVariable | withStatistics ) )
					{
						constantColumns = 1;
						x.AppendColumn( 1d );
					}
					rows = x.RowCount();
					designColumns = x.ColumnCount();
					design = x;
					// design becomes a separate copy of x when the multi-variable solver or the
					// statistics step uses it, so that design and x are distinct matrices there.
					if( !singleVariable | withStatistics )
					{
						design = context.Matrices.Create( rows, designColumns );
						design.CopyFrom( x );
					}
				}
				else
				{
					// x still holds variables as rows here. design is built transposed, its
					// optional constant column at index columns is filled with 1s, and x is
					// overwritten with design so that both use the observation-by-variable layout.
					rows = x.ColumnCount();
					designColumns = columns = x.RowCount();
					if( useConstant && ( !singleVariable | withStatistics ) )
					{
						designColumns++;
					}
					design = context.Matrices.Create( rows, designColumns );
					design.CopyTransposed( x );
					if( designColumns > columns )
					{
						design.Fill( 0, columns, rows, 1, 1d );
					}
					x.Resize( rows, designColumns );
					x.CopyFrom( design );
				}
				IResultRange target = null;
				int targetColumns = 0;
				IResultRange observed = null;
				if( predicts )
				{
					if( newX != null )
					{
						int newRows = 1;
						int newColumns = 1;
						newX.GetSize( ref newRows, ref newColumns );
						if( byRow )
						{
							// When outputs run along rows, the newX dimensions are swapped so that
							// rows count observations.
							SequenceHelper.Swap( ref newRows, ref newColumns );
						}
						// In a non-array evaluation of a single-variable fit, only element (0, 0)
						// of newX is read into newX itself and treated as a 1×1 input.
						if( !flagged && columns == 1 )
						{
							newX.GetElement( ref context, 0, 0, (CellValue2)newX );
							newRows = newColumns = 1;
						}
						// A single-variable fit predicts one output column per newX column. A
						// multi-variable fit needs exactly one newX column per variable, otherwise
						// the result is a Ref error.
						targetColumns = columns == 1 ? newColumns : 1;
						if( columns != 1 && columns != newColumns )
						{
							context.SetError( ValueError.Ref );
						}
						else
						{
							newX.Materialize( ref context );
						}
						if( context.HasError() )
						{
							return;
						}
						target = newX.ToMatrix();
						if( byRow )
						{
							if( target.CanTransposeInPlace() )
							{
								target.Transpose();
							}
							else
							{
								IResultRange transposed = context.Matrices.Create( target.ColumnCount(), target.RowCount() );
								transposed.CopyTransposed( target );
								target = transposed;
							}
						}
					}
					else
					{
						// Without newX, predictions are made at the known x values, one output
						// column.
						target = design;
						targetColumns = 1;
					}
				}
				else
				{
					byRow = false;
				}
				// After layout, y must be a single column with one row per observation, otherwise
				// the result is a Ref error.
				if( rows != y.RowCount() || y.ColumnCount() != 1 )
				{
					context.SetError( ValueError.Ref );
					return;
				}
				if( exponential )
				{
					y.ApplyLog();
				}
				// The statistics path keeps a copy of the (possibly logged) y before padding and
				// solving, for use by RegressionState, and evaluates fitted values at design.
				if( withStatistics )
				{
					observed = context.Matrices.Create( rows, 1 );
					observed.CopyFrom( y );
					target = design;
					targetColumns = 1;
				}
				// y is padded when there are fewer observations than design columns, so that it
				// has at least as many rows as design has columns.
				if( rows < designColumns )
				{
					y.PadRows( designColumns - rows );
				}
				bool[] dropped = null;
				IResultRange.Vector coefficients;
				// A single variable uses the direct formula with one coefficient, or two with a
				// constant. Several variables go to the solver, which reports dropped columns and
				// fails with a Value error.
				if( singleVariable )
				{
					coefficients = context.Matrices.CreateVector( useConstant ? 2 : 1 );
					StoreCoefficients( x, y, ref coefficients );
				}
				else
				{
					coefficients = context.Matrices.CreateVector( designColumns );
					if( !IResultRange.RegressionSolver.Solve( design, x, y, ref coefficients, out dropped, useConstant, context.Matrices ) )
					{
						context.SetError( ValueError.Value );
						return;
					}
				}
				int totalColumns = design.ColumnCount();
				// Index of the constant coefficient. With two variables and a constant,
				// totalColumns = 3, designColumns = 3 and columns = 2 give index 2. It is also the
				// number of leading coefficients used in the dot product.
				int constantIndex = totalColumns - ( designColumns - columns );
				double intercept = useConstant ? coefficients.Get( constantIndex ) : 0d;
				if( target != null )
				{
					// Columns the solver flagged as dropped are zeroed in a separately supplied
					// target so that they add nothing to the dot product.
					if( dropped != null && (object)target != (object)design )
					{
						int k = dropped.Length;
						while( --k >= 0 )
						{
							if( dropped[k] )
							{
								target.ZeroColumn( k );
							}
						}
					}
					if( !byRow )
					{
						y.Resize( target.RowCount(), targetColumns );
					}
					else
					{
						y.Resize( targetColumns, target.RowCount() );
					}
					// Each fitted value is the dot product of the first constantIndex entries of a
					// target row with the coefficients, plus the intercept. It is written down a
					// column of y, or along a row when byRow.
					for( int c = 0; c < targetColumns; c++ )
					{
						IResultRange.Vector output;
						if( !byRow )
						{
							y.GetColumn( out output, c );
						}
						else
						{
							y.GetRow( out output, c );
						}
						for( int r = 0; r < target.RowCount(); r++ )
						{
							output.Set( r, VectorMath.DotProduct( constantIndex, target.Data(), target.IndexOf( r, c ), target.Stride(), coefficients.Values, coefficients.Offset, 1 ) + intercept );
						}
					}
				}
				if( predicts )
				{
					if( exponential )
					{
						y.ApplyExp();
					}
					knownY.CommitMatrix( ref context );
					return;
				}
				// Coefficients are stored in reverse column order with the intercept last. For
				// columns = 2 the order is [m2, m1, b]. A dropped column gets 0 and does not
				// advance next.
				IResultRange.Vector ordered = context.Matrices.CreateVector( columns + 1 );
				int index = columns;
				ordered.Set( index, intercept );
				int next = 0;
				for( int c = 0; c < columns; c++ )
				{
					ordered.Set( --index, dropped != null && dropped[c] ? 0d : coefficients.Get( next++ ) );
				}
				if( !withStatistics )
				{
					y.Resize( 1, columns + 1 );
					for( int j = 0; j <= columns; j++ )
					{
						// Without statistics, one row of columns + 1 values is returned,
						// exponentiated in the log variants.
						y.Set( 0, j, this.IsVariantD() ? Math.Exp( ordered.Get( j ) ) : ordered.Get( j ) );
					}
					knownY.CommitMatrix( ref context );
					return;
				}
				IResultRange.Vector errors = context.Matrices.CreateVector( totalColumns );
				IResultRange.Vector yColumn = y.Column( 0 );
				IResultRange.RegressionSolver.RegressionState regression = new IResultRange.RegressionSolver.RegressionState( rows, totalColumns, design, observed.Column( 0 ), ref coefficients, ref yColumn, ref errors, context.Matrices, useConstant );
				// The statistics block has 5 rows and columns + 1 cells: coefficients, their
				// standard errors, R² with the standard error of y, F with degrees of freedom, and
				// the regression and residual sums of squares.
				ResultArray output2 = knownY.CreateArray( 5, columns + 1 );
				for( int row = 0; row < 5; row++ )
				{
					// Rows 2 to 4 fill only columns 0 and 1, so column starts at 2 and the loop
					// below fills the rest with NA.
					int column = 2;
					switch( row )
					{
						case 0:
							for( column = 0; column <= columns; column++ )
							{
								output2.Cell( 0, column ).SetNumber( exponential ? Math.Exp( ordered.Get( column ) ) : ordered.Get( column ) );
							}
							break;
						case 1:
							index = columns;
							next = 0;
							for( column = 0; column < columns; column++ )
							{
								// Standard errors use the same reversed order as row 0. The
								// constant's error goes in the last column only when useConstant
								// is set; otherwise that cell becomes NA.
								output2.Cell( 1, --index ).SetNumber( dropped != null && dropped[column] ? 0d : errors.Get( next++ ) );
							}
							if( useConstant )
							{
								output2.Cell( 1, column++ ).SetNumber( errors.Get( next ) );
							}
							break;
						case 2:
							output2.Cell( 2, 0 ).SetNumber( regression.RSquared );
							output2.Cell( 2, 1 ).SetNumber( regression.StandardErrorY );
							break;
						case 3:
							output2.Cell( 3, 0 ).SetNumber( regression.FStatistic );
							output2.Cell( 3, 1 ).SetNumber( (double)regression.DegreesOfFreedom );
							break;
						case 4:
							output2.Cell( 4, 0 ).SetNumber( regression.RegressionSumOfSquares );
							output2.Cell( 4, 1 ).SetNumber( regression.ResidualSumOfSquares );
							break;
					}
					while( column <= columns )
					{
						output2.Cell( row, column++ ).SetError( ValueError.NA );
					}
				}
			}
			finally
			{
				context.Matrices.Leave();
				if( context.HasError() )
				{
					knownY.SetError( context.ErrorValue() );
				}
			}
		}

		/// <summary>
		/// With one slot only a slope is stored. With two slots, both values from the two-output
		/// SimpleRegression are stored in the order returned.
		/// </summary>
		private static void StoreCoefficients( IResultRange x, IResultRange y, ref IResultRange.Vector coefficients )
		{
			double slope;
			if( coefficients.Length == 1 )
			{
				IResultRange.SimpleRegression( x, y, out slope );
				coefficients.Set( 0, slope );
				return;
			}
			double first, second;
			IResultRange.SimpleRegression( x, y, out first, out second );
			coefficients.Set( 0, first );
			coefficients.Set( 1, second );
		}

		private bool IsVariantC()
		{
			return functionId == 50 || functionId == 52;
		}

		private bool IsVariantB()
		{
			return functionId == 49 || functionId == 51;
		}

		private bool IsVariantA()
		{
			return functionId == 50 || functionId == 49;
		}

		private bool IsVariantD()
		{
			return functionId == 52 || functionId == 51;
		}
	}

	internal sealed class AssignmentFunction : UnaryFunction
	{
		internal AssignmentFunction( CalcKind.NodeKind kind, Argument argument ) : base( kind, FunctionFlags.Bit8 | FunctionFlags.Bit14, argument )
		{
		}

		internal override int GetFunctionCode()
		{
			return 118;
		}

		/// <summary>
		/// The operand's text is rendered into the result's format buffer, trimmed and marked as
		/// text.
		/// </summary>
		internal override void CopyIntoCell( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			operand.WriteText( ref context, ref result.Format );
			result.Format.Trim();
			result.MarkText();
		}

		internal override void CopyToTarget( ref FormulaCompiler.CalcContext context, IOperand source, CellValue2 target )
		{
			source.ConvertToText( ref context );
			source.Format.Trim();
			// When source and target are the same object, the conversion above is already the
			// result, so no copy is made.
			if( (object)target != (object)source )
			{
				target.SetText( ref source.Format );
			}
		}

		internal override void CopyIntoArgument( ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target )
		{
			// A scratch slot is pushed to hold the text while it is assigned to target, then
			// popped so the stack is balanced.
			context.Push();
			IOperand text = context.Top();
			operand.WriteText( ref context, ref text.Format );
			text.Format.Trim();
			context.Assign( ref target, ref text.Format );
			context.Pop();
		}

		internal override void CopyValue( ref FormulaCompiler.CalcContext context, ref TagTable text )
		{
			operand.WriteText( ref context, ref text );
			text.Trim();
		}

		internal override void RegisterParameters( FormulaCompiler compiler )
		{
			this.RegisterOperand( compiler, FunctionFlags.Bit8 | FunctionFlags.Bit14, operand );
		}
	}

	internal sealed class ArithmeticFunction : ArgumentFunctionBase
	{
		internal ArithmeticFunction( CalcKind.NodeKind kind, Argument[] arguments ) : base( kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, 197 )
		{
		}

		/// <summary>
		/// Every path computes context.Truncate(first, second), with second defaulting to 0 when
		/// only one argument is given. The paths differ only in where the number goes.
		/// </summary>
		internal override void ApplyToCell( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			( (CellValue2)result ).SetResult( context.Truncate( arguments[0].EvaluateNumber( ref context ), this.GetChildCount() == 2 ? arguments[1].EvaluateNumber( ref context ) : 0d ) );
		}

		/// <summary>
		/// Reads both operands from consecutive stack slots starting at index.
		/// </summary>
		internal override void ApplyToElement( ref FormulaCompiler.CalcContext context, int index, CellValue2 target )
		{
			target.SetResult( context.Truncate( context.Operands()[index].ToNumber( ref context ), this.GetChildCount() == 2 ? context.Operands()[index + 1].ToNumber( ref context ) : 0d ) );
		}

		internal override void ApplyIntoArgument( ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target )
		{
			target.SetNumber( ref context, context.Truncate( arguments[0].EvaluateNumber( ref context ), this.GetChildCount() == 2 ? arguments[1].EvaluateNumber( ref context ) : 0d ) );
		}

		internal override double ApplyValue( ref FormulaCompiler.CalcContext context )
		{
			return context.Truncate( arguments[0].EvaluateNumber( ref context ), this.GetChildCount() == 2 ? arguments[1].EvaluateNumber( ref context ) : 0d );
		}

		internal override void PushResult( ref FormulaCompiler.CalcContext context )
		{
			context.NumberStack.Push( context.Truncate( arguments[0].EvaluateNumber( ref context ), this.GetChildCount() == 2 ? arguments[1].EvaluateNumber( ref context ) : 0d ) );
		}
	}

	internal sealed class TrueFunction : NullaryFunction
	{
		internal TrueFunction( CalcKind.NodeKind kind ) : base( kind, FunctionFlags.Bit6 | FunctionFlags.Bit9 )
		{
		}

		internal override int GetTypeCode()
		{
			return 34;
		}

		/// <summary>
		/// Every boolean path yields true, and the numeric paths EvaluateOne and PushOne yield 1.
		/// </summary>
		internal override void SetTrueIntoCell( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			result.SetBoolean( true );
		}

		internal override void SetTrueIntoCellChecked( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			result.SetBoolean( true );
		}

		internal override void SetTrueIntoArgument( ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target )
		{
			target.SetBoolean( context.Sheet, true );
		}

		internal override bool IsBooleanResult( ref FormulaCompiler.CalcContext context )
		{
			return true;
		}

		internal override double EvaluateOne( ref FormulaCompiler.CalcContext context )
		{
			return 1d;
		}

		internal override void PrepareTrueValue( ref FormulaCompiler.CalcContext context )
		{
			// Prepares the stack, then pushes a new slot and stores true in it.
			context.PrepareStack();
			context.Push();
			context.Top().SetBoolean( true );
		}

		internal override void PushOne( ref FormulaCompiler.CalcContext context )
		{
			context.NumberStack.Push( 1d );
		}

		internal override void Initialize( FormulaCompiler compiler )
		{
			this.RegisterFlags( compiler, FunctionFlags.Bit6 | FunctionFlags.Bit9 );
		}
	}

	internal sealed class ConstantFunction : NullaryFunction
	{
		internal ConstantFunction( CalcKind.NodeKind kind ) : base( kind, FunctionFlags.Bit5 | FunctionFlags.Bit7 | FunctionFlags.Bit13 | FunctionFlags.Bit14 )
		{
		}

		internal override int GetOpcodeValue()
		{
			return 221;
		}

		/// <summary>
		/// Each path returns the value of context.Today(). The argument path stores it with
		/// SetDate, and the others store it as a plain number.
		/// </summary>
		internal override void SetValueIntoCell( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			( (CellValue2)result ).SetResult( context.Today() );
		}

		internal override void SetValueIntoCellChecked( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			( (CellValue2)result ).SetResult( context.Today() );
		}

		internal override void SetValueIntoArgument( ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target )
		{
			target.SetDate( ref context, context.Today() );
		}

		internal override double GetValue( ref FormulaCompiler.CalcContext context )
		{
			return context.Today();
		}

		internal override void PrepareValue( ref FormulaCompiler.CalcContext context )
		{
			context.PrepareStack();
			context.Push();
			( (CellValue2)context.Top() ).SetResult( context.Today() );
		}

		internal override void PushValue( ref FormulaCompiler.CalcContext context )
		{
			context.NumberStack.Push( context.Today() );
		}

		internal override void Initialize( FormulaCompiler compiler )
		{
			this.RegisterFlags( compiler, FunctionFlags.Bit5 | FunctionFlags.Bit7 | FunctionFlags.Bit13 | FunctionFlags.Bit14 );
		}
	}

	internal sealed partial class TTestFunction : ArgumentListFunction
	{
		internal TTestFunction( CalcKind.NodeKind kind, Argument[] arguments ) : base( kind, arguments, 316 )
		{
		}

		/// <summary>
		/// Two-phase accumulation: phase 0 counts and sums. Any other phase adds squared deviations
		/// from Sum, which must hold the mean by then. For 2, 4 with mean 3 the total is 1 + 1 = 2.
		/// </summary>
		internal override void AccumulateDoubles( ref FormulaCompiler.CalcContext context, double[] values, int start, int count )
		{
			double mean = context.Statistics.Sum;
			if( context.Statistics.Phase == 0 )
			{
				context.Statistics.Count += count;
				for( int i = 0; i < count; i++ )
				{
					mean += values[start + i];
				}
				context.Statistics.Sum = mean;
				return;
			}
			double squares = context.Statistics.SumOfSquares;
			for( int i = 0; i < count; i++ )
			{
				double deviation = values[start + i] - mean;
				squares += deviation * deviation;
			}
			context.Statistics.SumOfSquares = squares;
		}

		internal override void AccumulateOperands( ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count )
		{
			double mean = context.Statistics.Sum;
			if( context.Statistics.Phase == 0 )
			{
				context.Statistics.Count += count;
				for( int i = 0; i < count; i++ )
				{
					mean += values[start + i].ToDouble();
				}
				context.Statistics.Sum = mean;
				return;
			}
			double squares = context.Statistics.SumOfSquares;
			for( int i = 0; i < count; i++ )
			{
				double deviation = values[start + i].ToDouble() - mean;
				squares += deviation * deviation;
			}
			context.Statistics.SumOfSquares = squares;
		}

		internal override void AccumulateSingleValue( ref FormulaCompiler.CalcContext context, double value )
		{
			if( context.Statistics.Phase == 0 )
			{
				context.Statistics.Count++;
				context.Statistics.Sum += value;
				return;
			}
			double deviation = value - context.Statistics.Sum;
			context.Statistics.SumOfSquares += deviation * deviation;
		}

		/// <summary>
		/// Counts an item as a zero. Phase 0 counts it without adding to Sum. Later phases add (0 -
		/// mean)², which equals Sum · Sum.
		/// </summary>
		internal override void AccumulateCount( ref FormulaCompiler.CalcContext context )
		{
			if( context.Statistics.Phase == 0 )
			{
				context.Statistics.Count++;
				return;
			}
			context.Statistics.SumOfSquares += context.Statistics.Sum * context.Statistics.Sum;
		}

		/// <summary>
		/// The first argument is prepared into result and the second into a pushed slot, which is
		/// popped after the computation.
		/// </summary>
		internal override void EvaluatePairIntoCell( ref FormulaCompiler.CalcContext context, IOperand result )
		{
			arguments[0].PrepareChild( ref context, result );
			context.Push();
			IOperand second = context.Top();
			arguments[1].PrepareChild( ref context, second );
			this.DispatchCorrelation( ref context, result, second, arguments[2].EvaluateInteger( ref context ), arguments[3].EvaluateInteger( ref context ), (CellValue2)result );
			context.Pop();
		}

		internal override void ApplyPairToElement( ref FormulaCompiler.CalcContext context, int index, CellValue2 target )
		{
			this.DispatchCorrelation( ref context, context.Operands()[index], context.Operands()[index + 1],
				context.Operands()[index + 2].ToInteger( ref context ), context.Operands()[index + 3].ToInteger( ref context ), target );
		}

		/// <summary>
		/// Only argument positions above 1 report true here; the first two arguments do not.
		/// </summary>
		internal override bool AcceptsMultipleArguments( int index )
		{
			return index > 1;
		}

		/// <summary>
		/// tails must be 1 or 2 and type 1 to 3, otherwise the result is a Num error. Type 1 uses
		/// the paired computation below; types 2 and 3 go to CalculateTTest.
		/// </summary>
		private void DispatchCorrelation( ref FormulaCompiler.CalcContext context, IOperand first, IOperand second, int tails, int type, CellValue2 target )
		{
			if( tails >= 1 && tails <= 2 && type >= 1 && type <= 3 )
			{
				if( type == 1 )
				{
					ComputeCorrelationByType( ref context, first, second, tails, target );
					return;
				}
				this.CalculateTTest( ref context, first, second, tails, type, target );
				return;
			}
			context.SetError( ValueError.Num );
		}

		/// <summary>
		/// Paired test over the two arrays. A single-value first operand gives Div0. Arrays with
		/// different element counts give NA.
		/// </summary>
		private static void ComputeCorrelationByType( ref FormulaCompiler.CalcContext context, IOperand first, IOperand second, int tails, CellValue2 target )
		{
			int firstRows = 1;
			int firstColumns = 1;
			first.GetSize( ref firstRows, ref firstColumns );
			int secondRows = 1;
			int secondColumns = 1;
			second.GetSize( ref secondRows, ref secondColumns );
			if( firstRows > 1 || firstColumns > 1 )
			{
				if( firstRows * firstColumns != secondRows * secondColumns )
				{
					target.SetError( ref context, ValueError.NA );
					return;
				}
				// PushPair supplies two scratch cells: left at OperandIndex() - 1 and right on
				// top. PopPair releases them after the loop.
				context.PushPair();
				IOperand left = context.Operands()[context.OperandIndex() - 1];
				IOperand right = context.Top();
				bool sameShape = firstRows == secondRows && firstColumns == secondColumns;
				int pairs = 0;
				double firstSum = 0d;
				double secondSum = 0d;
				double squaredDifferences = 0d;
				for( int column = 0; column < firstColumns; column++ )
				{
					for( int row = 0; row < firstRows; row++ )
					{
						first.GetElement( ref context, row, column, (CellValue2)left );
						if( sameShape )
						{
							second.GetElement( ref context, row, column, (CellValue2)right );
						}
						else
						{
							// When the shapes differ but the counts match, the first array's
							// row-major index is mapped into the second. In a 2×3 against a 3×2,
							// row 1, column 2 gives 5, which maps to row 2, column 1.
							int linear = row * firstColumns + column;
							second.GetElement( ref context, linear / secondColumns, linear % secondColumns, (CellValue2)right );
						}
						// A pair counts only when both elements are numbers; any other pair is
						// skipped entirely.
						if( left.IsNumber() && right.IsNumber() )
						{
							double a = left.NumberValue();
							double b = right.NumberValue();
							firstSum += a;
							secondSum += b;
							a -= b;
							squaredDifferences += a * a;
							pairs++;
						}
					}
				}
				context.PopPair();
				if( pairs != 0 )
				{
					// Computes t = sqrt(n - 1) · |Σd| / sqrt(n·Σd² - (Σd)²), where Σa - Σb = Σd.
					// The result is then passed to the t distribution with n - 1 degrees of
					// freedom and the given tails.
					target.AssignNumber( ref context, Arithmetic.TDistribution( Math.Sqrt( (double)( pairs - 1 ) ) * Math.Abs( firstSum - secondSum )
						/ Math.Sqrt( pairs * squaredDifferences - ( firstSum - secondSum ) * ( firstSum - secondSum ) ), (double)( pairs - 1 ), tails ) );
					return;
				}
			}
			target.SetError( ref context, ValueError.Div0 );
		}
	}
}
