internal partial class Calc
{
	internal sealed partial class LinestFunction : MultiArgumentFunctionBase
	{
		/// <summary>
		/// Fits a least-squares line or plane of knownY against knownX, or against a generated x
		/// column when knownX is absent. It then writes either predictions or a coefficient row,
		/// optionally with four more statistics rows, back through knownY. Mode codes 50 and 52
		/// (IsLogMode) take the prediction path and return early at the predict branch. Codes 51
		/// and 52 (IsSquareMode) pass y through yValues.ᜍ() before fitting, and outputs through ᜌ()
		/// or Math.Exp. useConstant adds a constant column, and withStatistics forces a separate
		/// design matrix and the five-row result.
		/// </summary>
		private void EvaluateArray(ref global::EvalContext.EvalArgs args, ReadOptions knownY, ReadOptions knownX, ReadOptions newX, bool useConstant, bool withStatistics, bool keepNewXShape)
		{
			if (args.gve())
				return;
			// Paired with args.gts.ᜀ() in the finally block, so every early return below still
			// runs that call; all RawValues taken from args.gts in between are requested inside
			// this bracket.
			args.gts.ᜁ();
			try
			{
				bool exponential = this.IsSquareMode();
				bool predict = this.IsLogMode();
				int rows = 1;
				int columns = 1;
				knownY.ᜀ(ref rows, ref columns);

				// Only a knownY with more than one row and more than one column gets ftl(). knownX
				// gets the same call only when its shape matches knownY exactly, so a 3x2 y with a
				// 3x2 x treats both alike, but a 3x2 y with a 6x1 x leaves x untouched.
				if (rows > 1 && columns > 1)
				{
					knownY.ftl();
					if (knownX != null)
					{
						int xRows = 1, xColumns = 1;
						knownX.ᜀ(ref xRows, ref xColumns);
						if (xRows == rows && xColumns == columns)
							knownX.ftl();
					}
				}

				knownY.ApplyWithSpill(ref args);
				if (args.gve())
					return;
				RawValues yValues = knownY.ᜑ();
				bool transposed = false;

				// ᜁ() is the second size given to args.gts.ᜀ (see the default x below), so a y
				// wider than one is flipped by hjd(), and the whole fit then runs in transposed
				// orientation.
				if (yValues.ᜁ() > 1)
				{
					yValues.hjd();
					transposed = true;
				}

				// An argument for which ᜩ() reports true is set to null and from then on follows
				// exactly the omitted-argument paths.
				if (knownX != null && knownX.ᜩ())
					knownX = null;
				if (newX != null && newX.ᜩ())
					newX = null;

				bool xTransposed = false;
				int extraColumn = 0;
				bool singleVariable;
				RawValues xValues;
				if (knownX != null)
				{
					knownX.ApplyWithSpill(ref args);
					if (args.gve())
						return;

					xValues = knownX.ᜑ();
					// A y whose ᜃ() is one paired with an x of one ᜁ() and several ᜉ() also
					// switches to transposed orientation, even when y was not flipped above.
					if (yValues.ᜃ() == 1 && xValues.ᜁ() == 1 && xValues.ᜉ() > 1)
						transposed = true;
					if (transposed)
					{
						// In transposed orientation x is flipped in place when ᜆ() allows it.
						// Otherwise xTransposed defers the work to the copying branch further
						// down.
						if (xValues.ᜆ())
							xValues.hjd();
						else
							xTransposed = true;
					}
					// Counts variables along the orientation actually used; exactly one variable
					// selects the FillResult path rather than the general solver.
					singleVariable = ((!xTransposed) ? xValues.ᜁ() : xValues.ᜉ()) == 1;
				}
				else
				{
					// With no knownX there is always exactly one variable. A 4-row y with both
					// useConstant and withStatistics gets a 4x2 x, whose second column is set to
					// 1.0; otherwise x is 4x1.
					singleVariable = true;
					if (useConstant && withStatistics)
					{
						extraColumn = 1;
					}
					xValues = args.gts.ᜀ(rows = yValues.ᜉ(), 1 + extraColumn);
					xValues.ᜀ(0, 0, rows, 1);
					if (xValues.ᜁ() == 2)
					{
						xValues.ᜀ(0, 1, rows, 1, 1.0);
					}
				}

				int width;
				RawValues design;
				if (!xTransposed)
				{
					// columns is the number of variables, excluding any constant column that is
					// already counted in extraColumn.
					columns = xValues.ᜁ() - extraColumn;
					// Knowing x gets a constant column only when there are several variables or
					// statistics are wanted. A single-variable fit without statistics leaves the
					// intercept to FillResult.
					if (useConstant && knownX != null && (!singleVariable | withStatistics))
					{
						extraColumn = 1;
						xValues.ᜀ(1.0);
					}
					rows = xValues.ᜉ();
					width = xValues.ᜁ();
					design = xValues;
					// The general solver and the statistics both take design and xValues as
					// separate arguments, so here design gets its own allocation filled from
					// xValues. Otherwise the two names share one object.
					if (!singleVariable || withStatistics)
					{
						design = args.gts.ᜀ(rows, width);
						design.ᜁ(xValues);
					}
				}
				else
				{
					// Copying branch for an x that could not be flipped in place. For example, 3
					// variables over 10 observations with useConstant gives rows 10, columns 3 and
					// width 4. The design is filled from x, and column 3 is set to 1.0. xValues is
					// then resized and refilled from design, so both share one layout.
					rows = xValues.ᜁ();
					width = (columns = xValues.ᜉ());
					if (useConstant && (!singleVariable || withStatistics))
					{
						width++;
					}
					design = args.gts.ᜀ(rows, width);
					design.ᜃ(xValues);
					if (width > columns)
						design.ᜀ(0, columns, rows, 1, 1.0);
					xValues.ᜃ(rows, width);
					xValues.ᜁ(design);
				}

				RawValues newXValues = null;
				int newXCount = 0;
				RawValues yCopy = null;
				// Prediction path. newXCount is the number of output columns, and newXValues holds
				// the points to evaluate.
				if (predict)
				{
					if (newX != null)
					{
						int newRows = 1, newColumns = 1;
						newX.ᜀ(ref newRows, ref newColumns);
						// Keeps newX's reported shape in the same orientation as the fit.
						if (transposed)
							TextAndByteHelpers.SwapInts(ref newRows, ref newColumns);
						// With one variable and keepNewXShape false, only the first cell of newX
						// is used, so exactly one prediction results.
						if (!keepNewXShape && columns == 1)
						{
							newX.VisitCell(ref args, 0, 0, newX);
							newColumns = (newRows = 1);
						}
						// One variable gives one output column per newX column. Several variables
						// need newX to have exactly `columns` columns: with 2 variables, a 5x3
						// newX yields a Ref error.
						newXCount = ((columns != 1) ? 1 : newColumns);
						if (columns != 1 && columns != newColumns)
							args.ᜀ(SpreadsheetGear.ValueError.Ref);
						else
							newX.ApplyWithSpill(ref args);
						if (args.gve())
							return;
						newXValues = newX.ᜑ();
						// Same in-place-or-copy choice as for x. The copy swaps the two sizes when
						// allocating, then fills through ᜃ.
						if (transposed)
							if (newXValues.ᜆ())
								newXValues.hjd();
							else
							{
								RawValues swapped = args.gts.ᜀ(newXValues.ᜁ(), newXValues.ᜉ());
								swapped.ᜃ(newXValues);
								newXValues = swapped;
							}
					}
					else
					{
						// Without newX, predictions are made at the known points themselves, in
						// one output column.
						newXValues = design;
						newXCount = 1;
					}
				}
				else
				{
					// Outside prediction the output is never laid out transposed, even if the fit
					// itself was.
					transposed = false;
				}
				// After any flipping, y must be a single column with one entry per observation
				// row; otherwise the result is a Ref error.
				if (rows != yValues.ᜉ() || yValues.ᜁ() != 1)
				{
					args.ᜀ(SpreadsheetGear.ValueError.Ref);
					return;
				}
				if (exponential)
					yValues.ᜍ();
				// yCopy keeps y before padding and fitting, for the statistics. Fitted values at
				// the design points are also requested, so yValues column 0 later holds them for
				// the residuals argument.
				if (withStatistics)
				{
					yCopy = args.gts.ᜀ(rows, 1);
					yCopy.ᜁ(yValues);
					newXValues = design;
					newXCount = 1;
				}
				// When there are fewer observations than unknowns, y is extended by width - rows
				// before solving.
				if (rows < width)
					yValues.ᜀ(width - rows);
				bool[] dropped = null;
				RawValues.ajj coefficients;
				if (singleVariable)
				{
					// Single variable uses a 2-slot vector (slope, intercept) with a constant, or
					// a 1-slot vector without one.
					coefficients = args.gts.ᜃ(useConstant ? 2 : 1);
					FillResult(xValues, yValues, ref coefficients);
				}
				else
				{
					coefficients = args.gts.ᜃ(width);
					// The general solver may flag columns it drops in `dropped`; a false return
					// becomes a Value error.
					if (!RawValues.ajh.ᜀ(design, xValues, yValues, ref coefficients, out dropped, useConstant, args.gts))
					{
						args.ᜀ(SpreadsheetGear.ValueError.Value);
						return;
					}
				}
				int designColumns = design.ᜁ();
				// Locates the constant's coefficient. For example, design columns 4, width 4 and 3
				// variables give index 3. With one variable and no statistics, design columns 1,
				// width 1 and 1 variable give index 1, the intercept slot FillResult writes.
				// Without a constant the index is unused and intercept is 0.0.
				int interceptIndex = designColumns - (width - columns);
				double intercept = (useConstant ? coefficients.ᜀ(interceptIndex) : 0.0);
				if (newXValues != null)
				{
					// When prediction points are separate from design, newXValues.ᜁ(k) is called
					// for each dropped column, walking k from last to first.
					if (dropped != null && (newXValues != design))
						for (int k = dropped.Length; (k -= 1) >= 0;)
							if (dropped[k])
								newXValues.ᜁ(k);
					// Output is rows-by-count, or count-by-rows when transposed.
					if (!transposed)
						yValues.ᜃ(newXValues.ᜉ(), newXCount);
					else
						yValues.ᜃ(newXCount, newXValues.ᜉ());
					for (int column = 0; column < newXCount; column++)
					{
						RawValues.ajj output;
						if (!transposed)
							yValues.ᜀ(out output, column);
						else
							yValues.ᜁ(out output, column);
						for (int row = 0; row < newXValues.ᜉ(); row++)
							output.ᜀ(row, afi.ᜁ(interceptIndex, newXValues.ᜇ(), newXValues.ᜁ(row, column), newXValues.ᜂ(), coefficients.hjk, coefficients.hjl, 1) + intercept);
					}
				}
				// Predictions leave through knownY.ᜁ, after the exponential mode's ᜌ() step.
				if (predict)
				{
					if (exponential)
						yValues.ᜌ();
					knownY.ᜁ(ref args);
					return;
				}
				// Estimates are stored in reverse variable order, with the intercept last. For
				// example, 3 variables, coefficients [a,b] and dropped[1] true give estimates [b,
				// 0, a, intercept]. A dropped variable reads 0.0 and uses up no coefficient.
				RawValues.ajj estimates = args.gts.ᜃ(columns + 1);
				int position = columns;
				estimates.ᜀ(position, intercept);
				int coefficientIndex = 0;
				for (int k = 0; k < columns; k++)
					estimates.ᜀ(position -= 1, dropped != null && dropped[k] ? 0.0 : coefficients.ᜀ(coefficientIndex++));
				// Without statistics the result is one row of columns + 1 values, each passed
				// through Math.Exp in exponential mode.
				if (!withStatistics)
				{
					yValues.ᜃ(1, columns + 1);
					for (int k = 0; k <= columns; k++)
						yValues.ᜀ(0, k, this.IsSquareMode() ? System.Math.Exp(estimates.ᜀ(k)) : estimates.ᜀ(k));
					knownY.ᜁ(ref args);
					return;
				}
				// standardErrors runs in design-column order, and residuals is the fitted-value
				// column written above. aji receives these, together with the untouched yCopy.
				RawValues.ajj standardErrors = args.gts.ᜃ(designColumns);
				RawValues.ajj residuals = yValues.ᜂ(0);
				RawValues.ajh.aji statistics = new RawValues.ajh.aji(rows, designColumns, design, yCopy.ᜂ(0), ref coefficients, ref residuals, ref standardErrors, args.gts, useConstant);
				// Five rows by columns + 1. Row 0 holds the estimates, and row 1 the standard
				// errors in the same reversed order, with the constant's last. Rows 2 to 4 each
				// take two values from the statistics object. Every cell not written is set to NA.
				ArrayResult result = knownY.GetOrCreateRowArray(5, columns + 1);
				for (int row = 0; row < 5; row++)
				{
					// Starting at 2 means rows 2 to 4 fill NA from column 2 onward. For 2
					// variables, each of those rows is [v, v, NA].
					int column = 2;
					switch (row)
					{
					case 0:
						for (column = 0; column <= columns; column++)
						{
							result.ᜁ(0, column).ᜂ(exponential ? System.Math.Exp(estimates.ᜀ(column)) : estimates.ᜀ(column));
						}
						break;
					case 1:
						position = columns;
						coefficientIndex = 0;
						for (column = 0; column < columns; column++)
						{
							result.ᜁ(1, position -= 1).ᜂ((dropped != null && dropped[column]) ? 0.0 : standardErrors.ᜀ(coefficientIndex++));
						}
						// Without a constant, the loop leaves column equal to columns, so the
						// intercept slot of row 1 falls to the NA filler.
						if (useConstant)
							result.ᜁ(1, column++).ᜂ(standardErrors.ᜀ(coefficientIndex));
						break;
					case 2:
						result.ᜁ(2, 0).ᜂ(statistics.ᜀ);
						result.ᜁ(2, 1).ᜂ(statistics.ᜁ);
						break;
					case 3:
						result.ᜁ(3, 0).ᜂ(statistics.ᜂ);
						result.ᜁ(3, 1).ᜂ((double)statistics.ᜃ);
						break;
					case 4:
						result.ᜁ(4, 0).ᜂ(statistics.ᜄ);
						result.ᜁ(4, 1).ᜂ(statistics.ᜅ);
						break;
					default:
						break;
					}
					while (column <= columns)
						result.ᜁ(row, column++).ᜃ(SpreadsheetGear.ValueError.NA);
				}
			}
			finally
			{
				args.gts.ᜀ();
				// On the error path knownY receives args.gux(), after the bracket is closed.
				if (args.gve())
					knownY.ᜃ(args.gux());
			}
		}
		/// <summary>
		/// Single-variable fit: a 1-slot result takes only the slope from RawValues.ᜀ, and a 2-slot
		/// result takes slope at 0 and intercept at 1. This matches interceptIndex 1 in
		/// EvaluateArray.
		/// </summary>
		private static void FillResult(RawValues xValues, RawValues yValues, ref RawValues.ajj result)
		{
			if (result.hjm == 1)
			{
				double slope;
				RawValues.ᜀ(xValues, yValues, out slope);
				result.ᜀ(0, slope);
			}
			else
			{
				double slope, intercept;
				RawValues.ᜀ(xValues, yValues, out slope, out intercept);
				result.ᜀ(0, slope);
				result.ᜀ(1, intercept);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		private bool IsLogMode()
		{
			// Codes 50 and 52 select the prediction path.
			return this.fqo == 50 || this.fqo == 52;
		}
		[System.Runtime.CompilerServices.SpecialName]
		private bool IsLinearMode()
		{
			// Codes 49 and 51, the complement of IsLogMode among the four codes.
			return this.fqo == 49 || this.fqo == 51;
		}
		[System.Runtime.CompilerServices.SpecialName]
		private bool IsDoubledMode()
		{
			// Codes 49 and 50, the complement of IsSquareMode among the four codes.
			return this.fqo == 50 || this.fqo == 49;
		}
		[System.Runtime.CompilerServices.SpecialName]
		private bool IsSquareMode()
		{
			// Codes 51 and 52 select the exponential treatment. For example, code 51 fits
			// exponentially but returns coefficients, while 52 fits exponentially and predicts.
			return this.fqo == 52 || this.fqo == 51;
		}
	}

	/// <summary>
	/// Function id 118. It evaluates its single argument into a SparseMap and applies hmf() to it.
	/// Every entry point differs only in where that value comes from and where it is delivered.
	/// </summary>
	internal sealed class ReferenceValueFunction : SingleArgumentFunctionBase
	{
		internal ReferenceValueFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ᜉ | FunctionFlags.AcceptsArrays, argument) { }

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FunctionId()
		{
			return 118;
		}
		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			// After the argument is written into target.foi and adjusted, fou() completes the
			// target.
			this.fqp.EvaluateAt(ref args, ref target.foi);
			target.foi.hmf();
			target.fou();
		}
		internal override void EvaluateInto(ref global::EvalContext.EvalArgs args, ReadOptions target, IResultSink sink)
		{
			// Uses the value already in target, and copies it to sink only when sink is a
			// different object.
			target.ftt(ref args);
			target.foi.hmf();
			if (sink != target)
				sink.ᜂ(ref target.foi);
		}
		internal override void EvaluateToArray(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			// gvu() and gvq() bracket the temporary target taken from args.ᜍ(), which exists only
			// long enough to write the cell.
			args.gvu();
			ReadOptions value = args.ᜍ();
			this.fqp.EvaluateAt(ref args, ref value.foi);
			value.foi.hmf();
			args.ᜀ(ref cell, ref value.foi);
			args.gvq();
		}
		internal override void EvaluateAt(ref global::EvalContext.EvalArgs args, ref SparseMap text)
		{
			this.fqp.EvaluateAt(ref args, ref text);
			text.hmf();
		}
		internal override void Emit(global::EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)(ushort)16640, this.fqp);
		}
	}

	/// <summary>
	/// Combines the first argument's number with the second, or with 0.0 when only one argument
	/// exists, through args.ᜍ. All five entry points compute the same value and differ only in
	/// where they deliver it.
	/// </summary>
	internal sealed class PairArgumentFunction : MultiArgumentFunctionBase
	{
		internal PairArgumentFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, 197) { }

		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(args.ᜍ(this.fqn[0].__neaa93b72becc065d0664707f(ref args), this.ᜎ() == 2 ? this.fqn[1].__neaa93b72becc065d0664707f(ref args) : 0.0));
		}
		internal override void EvaluateIndexed(ref global::EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			// Indexed form reads both operands from args.ᜧ() at index and index + 1 instead of
			// from child nodes.
			sink.ᜁ(args.ᜍ(args.ᜧ()[index].GetNumberValue(ref args), this.ᜎ() == 2 ? args.ᜧ()[index + 1].GetNumberValue(ref args) : 0.0));
		}
		internal override void EvaluateToArray(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, args.ᜍ(this.fqn[0].__neaa93b72becc065d0664707f(ref args), this.ᜎ() == 2 ? this.fqn[1].__neaa93b72becc065d0664707f(ref args) : 0.0));
		}
		internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
		{
			return args.ᜍ(this.fqn[0].__neaa93b72becc065d0664707f(ref args), this.ᜎ() == 2 ? this.fqn[1].__neaa93b72becc065d0664707f(ref args) : 0.0);
		}
		internal override void PushResult(ref global::EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(args.ᜍ(this.fqn[0].__neaa93b72becc065d0664707f(ref args), this.ᜎ() == 2 ? this.fqn[1].__neaa93b72becc065d0664707f(ref args) : 0.0));
		}
	}
	/// <summary>
	/// Function id 34, a constant: true as a value, reference or cell, 1.0 as a number, and always
	/// truthy.
	/// </summary>
	internal sealed class TrueFunction : ᡑ
	{
		internal TrueFunction(FormulaEvaluator.NodeKind kind) : base(kind, FunctionFlags.ᜇ | FunctionFlags.ᜊ) { }

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FunctionId()
		{
			return 34;
		}
		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			target.ᜃ(true);
		}
		internal override void EvaluateReference(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			target.ᜃ(true);
		}
		internal override void EvaluateToArray(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetBool(args.gtf, true);
		}
		internal override bool IsTruthy(ref global::EvalContext.EvalArgs args)
		{
			return true;
		}
		internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
		{
			return 1.0;
		}
		internal override void PushReference(ref global::EvalContext.EvalArgs args)
		{
			// Reference push: gvp() and gvu(), then the new slot from args.ᜍ() receives true.
			args.gvp();
			args.gvu();
			args.ᜍ().ᜃ(true);
		}
		internal override void PushResult(ref global::EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(1.0);
		}
		internal override void Emit(global::EvalContext context)
		{
			this.ᜁ(context, (FunctionFlags)0x240);
		}
	}

	/// <summary>
	/// Function id 221. Every entry point yields the same number, args.ᜥ(), delivered as value,
	/// reference, cell, plain double or pushed result.
	/// </summary>
	internal sealed class CurrentDateFunction : ᡑ
	{
		internal CurrentDateFunction(FormulaEvaluator.NodeKind kind) : base(kind, FunctionFlags.ᜆ | FunctionFlags.ReturnsNumber | FunctionFlags.ᜎ | FunctionFlags.AcceptsArrays) { }

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FunctionId()
		{
			return 221;
		}
		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(args.ᜥ());
		}
		internal override void EvaluateReference(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(args.ᜥ());
		}
		internal override void EvaluateToArray(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumberDirect(ref args, args.ᜥ());
		}
		internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
		{
			return args.ᜥ();
		}
		internal override void PushReference(ref global::EvalContext.EvalArgs args)
		{
			args.gvp();
			args.gvu();
			((IResultSink)args.ᜍ()).ᜁ(args.ᜥ());
		}
		internal override void PushResult(ref global::EvalContext.EvalArgs args)
		{
			args.gsc.ᜀ(args.ᜥ());
		}
		internal override void Emit(global::EvalContext context)
		{
			this.ᜁ(context, (FunctionFlags)0x60A0);
		}
	}
	/// <summary>
	/// Two-sample test over four arguments: two data sets, tails and type. The accumulate overrides
	/// run in two passes chosen by gtn.dataKind. Pass 0 counts items and sums them into
	/// runningValue. Pass 1 sums squared deviations from runningValue into sumOfSquares, once
	/// ComputeTTest has turned runningValue into the mean.
	/// </summary>
	internal sealed class StatisticalTestFunction : AggregateFunctionBase
	{
		internal StatisticalTestFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments) : base(kind, arguments, 0x13C)
		{

		}
		internal override void AccumulateValues(ref global::EvalContext.EvalArgs args, double[] values, int start, int length)
		{
			// In pass 1, runningValue holds the mean, so it serves as the centre for the
			// deviations.
			double mean = args.gtn.runningValue;
			
			if (args.gtn.dataKind == 0)
			{
				args.gtn.count += length;

				for (int k = 0; k < length; k++)
					mean += values[start + k];
				
				args.gtn.runningValue = mean;
				return;
			}
			double squares = args.gtn.sumOfSquares;

			for (int k = 0; k < length; k++)
			{
				double deviation = values[start + k] - mean;
				squares += deviation * deviation;
			}

			args.gtn.sumOfSquares = squares;
		}
		internal override void AccumulateObjects(ref global::EvalContext.EvalArgs args, Worksheet2.Cell[] cells, int start, int length)
		{
			double mean = args.gtn.runningValue;

			if (args.gtn.dataKind == 0)
			{
				args.gtn.count += length;

				for (int k = 0; k < length; k++)
					mean += cells[start + k].Number2();

				args.gtn.runningValue = mean;
				return;
			}
			double squares = args.gtn.sumOfSquares;

			for (int k = 0; k < length; k++)
			{
				double deviation = cells[start + k].Number2() - mean;
				squares += deviation * deviation;
			}

			args.gtn.sumOfSquares = squares;
		}
		internal override void AccumulateValue(ref global::EvalContext.EvalArgs args, double value)
		{
			if (args.gtn.dataKind == 0)
			{
				args.gtn.count++;
				args.gtn.runningValue += value;
				return;
			}
			double deviation = value - args.gtn.runningValue;
			args.gtn.sumOfSquares += deviation * deviation;
		}
		/// <summary>
		/// A counted item without a value acts as 0: pass 0 counts it but adds nothing, and pass 1
		/// adds (0 - mean)², that is mean².
		/// </summary>
		internal override void AccumulateCount(ref global::EvalContext.EvalArgs args)
		{
			if (args.gtn.dataKind == 0)
			{
				args.gtn.count++;
				return;
			}
			args.gtn.sumOfSquares += args.gtn.runningValue * args.gtn.runningValue;
		}
		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			this.fqn[0].EvaluateValue(ref args, target);
			args.gvu();
			ReadOptions second = args.ᜍ();
			this.fqn[1].EvaluateValue(ref args, second);
			// The third and fourth arguments are the tails and type integers. The second data set
			// uses a temporary target that gvu() and gvq() bracket.
			this.DispatchTest(ref args, target, second, this.fqn[2].__n0aa1649a85ae58c783e44402(ref args), this.fqn[3].__n0aa1649a85ae58c783e44402(ref args), target);
			args.gvq();
		}
		internal override void EvaluateIndexed(ref global::EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			this.DispatchTest(ref args, args.ᜧ()[index], args.ᜧ()[index + 1], args.ᜧ()[index + 2].ᜠ(ref args), args.ᜧ()[index + 3].ᜠ(ref args), sink);
		}
		internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
		{
			// Argument positions 2 and 3, the tails and type integers, answer true; the two data
			// sets answer false.
			return index > 1;
		}
		private void DispatchTest(ref global::EvalContext.EvalArgs args, ReadOptions first, ReadOptions second, int tails, int type, IResultSink sink)
		{
			// Tails must be 1 or 2 and type 1, 2 or 3, otherwise Num. Type 1 goes to the paired
			// computation, and types 2 and 3 to the two-sample computations.
			if (tails < 1 || tails > 2 || type < 1 || type > 3)
				args.ᜀ(SpreadsheetGear.ValueError.Num);
			else if (type == 1)
				ComputeCorrelation(ref args, first, second, tails, sink);
			else
				this.ComputeTTest(ref args, first, second, tails, type, sink);
		}
		/// <summary>
		/// Paired-difference t test. A single-cell first argument gets Div0, and unequal cell
		/// counts get NA. The statistic is √(n-1)·|Σd| / √(nΣd² − (Σd)²) with n - 1 degrees of
		/// freedom. For example, pairs (3,1),(5,2),(4,4) give d = 2,3,0, Σd 5, Σd² 13 and n 3, so t
		/// = √2·5/√14 ≈ 1.89 with df 2.
		/// </summary>
		private static void ComputeCorrelation(ref global::EvalContext.EvalArgs args, ReadOptions first, ReadOptions second, int tails, IResultSink sink)
		{
			int firstRows = 1;
			int firstColumns = 1;
			first.ᜀ(ref firstRows, ref firstColumns);
			int secondRows = 1;
			int secondColumns = 1;
			second.ᜀ(ref secondRows, ref secondColumns);
			if (firstRows > 1 || firstColumns > 1)
			{
				if (firstRows * firstColumns != secondRows * secondColumns)
				{
					sink.ᜁ(ref args, SpreadsheetGear.ValueError.NA);
					return;
				}
				// gvr() and gvn() bracket the two scratch targets; firstCell is the last entry of
				// args.ᜧ().
				args.gvr();
				ReadOptions firstCell = args.ᜧ()[args.ᜪ() - 1];
				ReadOptions secondCell = args.ᜍ();
				bool sameShape = firstRows == secondRows && firstColumns == secondColumns;
				int count = 0;
				double firstSum = 0.0;
				double secondSum = 0.0;
				double squares = 0.0;
				for (int column = 0; column < firstColumns; column++)
				{
					int row = 0;
					while (row < firstRows)
					{
						first.VisitCell(ref args, row, column, firstCell);
						if (sameShape)
						{
							second.VisitCell(ref args, row, column, secondCell);
						}
						else
						{
							// Shapes with the same cell count but different dimensions pair cells
							// in row-major order. For a 2x3 first and a 3x2 second, cell (1,2) is
							// position 5, which maps to second's (2,1).
							int position = row * firstColumns + column;
							second.VisitCell(ref args, position / secondColumns, position % secondColumns, secondCell);
						}
						// A pair counts only when both cells pass ᜫ(). If no pair qualifies, count
						// stays 0 and the result falls through to Div0.
						if (firstCell.ᜫ() && secondCell.ᜫ())
						{
							double firstValue = firstCell.ᜱ();
							double secondValue = secondCell.ᜱ();
							firstSum += firstValue;
							secondSum += secondValue;
							firstValue -= secondValue;
							squares += firstValue * firstValue;
							count++;
						}
						row++;
					}
				}
				args.gvn();
				if (count != 0)
				{
					sink.ᜀ(ref args, BetaMath.ᜀ(System.Math.Sqrt((double)(count - 1)) * System.Math.Abs(firstSum - secondSum) / System.Math.Sqrt((double)count * squares - (firstSum - secondSum) * (firstSum - secondSum)), (double)(count - 1), tails));
					return;
				}
			}
			sink.ᜁ(ref args, SpreadsheetGear.ValueError.Div0);
		}
		private void ComputeTTest(ref global::EvalContext.EvalArgs args, ReadOptions first, ReadOptions second, int tails, int type, IResultSink sink)
		{
			// The shared gtn accumulator is saved here and restored at the end, so an enclosing
			// aggregation resumes unchanged. currentOwner is set to this for the duration.
			EvalResult previousOwner = args.gtn.currentOwner;
			Accumulator.EvaluationMode previousState = args.gtn.state;
			double previousValue = args.gtn.runningValue;
			double previousSquares = args.gtn.sumOfSquares;
			int previousCount = args.gtn.count;
			int previousKind = args.gtn.dataKind;
			args.gtn.state = Accumulator.EvaluationMode.Idle;
			args.gtn.currentOwner = this;
			args.gtn.runningValue = (args.gtn.sumOfSquares = 0.0);
			args.gtn.count = 0;
			args.gtn.dataKind = 0;
			first.WriteTo(ref args);
			bool handled = false;
			// Each sample needs at least 2 counted items, and the two squared-deviation totals
			// must not both be zero. Otherwise the result is Div0, written to args rather than to
			// sink.
			int firstCount = args.gtn.count;
			if (firstCount >= 2)
			{
				// Pass 0 leaves the sum in runningValue; dividing gives the mean, and that mean is
				// the centre for the pass-1 write of the same data.
				args.gtn.runningValue /= (double)firstCount;
				double firstMean = args.gtn.runningValue;
				args.gtn.dataKind = 1;
				first.WriteTo(ref args);
				double firstSquares = args.gtn.sumOfSquares;
				args.gtn.runningValue = (args.gtn.sumOfSquares = 0.0);
				args.gtn.count = 0;
				args.gtn.dataKind = 0;
				second.WriteTo(ref args);
				int secondCount = args.gtn.count;
				if (secondCount >= 2)
				{
					args.gtn.runningValue /= (double)secondCount;
					double secondMean = args.gtn.runningValue;
					args.gtn.dataKind = 1;
					second.WriteTo(ref args);
					double secondSquares = args.gtn.sumOfSquares;
					if (firstSquares > 0.0 || secondSquares > 0.0)
					{
						handled = true;
						if (type == 2)
						{
							// Two-sample equal variance
							double degFreedom = (double)(firstCount + secondCount - 2);
							// Pooled-variance t: |m1−m2|/√(S1+S2)·√(n1·n2·df/(n1+n2)), with df =
							// n1+n2−2. For {1,2,3} and {4,5,6}, S1 = S2 = 2 and df 4, so t =
							// 3/2·√6 ≈ 3.67.
							double t = System.Math.Abs(firstMean - secondMean) / System.Math.Sqrt(firstSquares + secondSquares) * System.Math.Sqrt((double)firstCount * (double)secondCount * degFreedom / (double)(firstCount + secondCount));
							sink.ᜀ(ref args, BetaMath.ᜀ(t, degFreedom, tails));
						}
						else
						{
							// Two-sample unequal variance
							double firstVariance = firstSquares / (double)(firstCount - 1) / (double)firstCount;
							double secondVariance = secondSquares / (double)(secondCount - 1) / (double)secondCount;
							if (firstVariance + secondVariance == 0.0)
							{
								sink.ᜁ(ref args, SpreadsheetGear.ValueError.Div0);
							}
							else
							{
								double t = System.Math.Abs(firstMean - secondMean) / System.Math.Sqrt(firstVariance + secondVariance);
								double ratio = firstVariance / (firstVariance + secondVariance);
								// Welch–Satterthwaite degrees of freedom. In the example above,
								// ratio 0.5 gives df = 1/(0.25/2 + 0.25/2) = 4.
								double degFreedom = 1.0 / (ratio * ratio / (double)(firstCount - 1) + (1.0 - ratio) * (1.0 - ratio) / (double)(secondCount - 1));
								sink.ᜀ(ref args, BetaMath.ᜀ(t, degFreedom, tails));
							}
						}
					}
				}
			}
			if (!handled)
				args.ᜀ(SpreadsheetGear.ValueError.Div0);
			args.gtn.runningValue = previousValue;
			args.gtn.sumOfSquares = previousSquares;
			args.gtn.count = previousCount;
			args.gtn.dataKind = previousKind;
			args.gtn.state = previousState;
			args.gtn.currentOwner = previousOwner;
		}
	}
	/// <summary>
	/// Function id 86. It maps the kind of its evaluated argument to a numeric code: 1, 2, 4 or 64
	/// for listed kinds, otherwise 16.
	/// </summary>
	internal sealed class TypeCodeFunction : SingleArgumentFunctionBase
	{
		internal TypeCodeFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument) { }

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FunctionId()
		{
			return 86;
		}
		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			// Only when args.gvf() reports true is the argument evaluated; otherwise target takes
			// args.gux().
			if (args.gvf())
			{
				this.fqp.__n852702052147b7bb46659040(ref args, target);
				this.EvaluateInto(ref args, target, target);
				return;
			}
			target.ᜃ(args.gux());
		}
		internal override void EvaluateReference(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			if (args.gvf())
			{
				this.fqp.__n852702052147b7bb46659040(ref args, target);
				this.EvaluateInto(ref args, target, target);
				return;
			}
			target.ᜃ(args.gux());
		}
		internal override void EvaluateInto(ref global::EvalContext.EvalArgs args, ReadOptions target, IResultSink sink)
		{
			// 16 is kept both when args.gve() reports true and for any kind the switch does not
			// list.
			int code = 16;
			if (!args.gve())
			{
				switch (target.ftn())
				{
				case MatchKind.ᜀ:
				case MatchKind.ᜁ:
					code = 1;
					break;
				case MatchKind.ᜂ:
					code = 2;
					break;
				case MatchKind.ᜃ:
					code = 4;
					break;
				case MatchKind.ᜊ:
				case MatchKind.ᜋ:
				case MatchKind.ᜌ:
				case MatchKind.ᜍ:
				case MatchKind.ᜎ:
					code = 0x40;
					break;
				}
			}
			sink.ᜁ((double)code);
			// Runs after the code is written to sink, on every path through this method.
			args.ᜮ();
		}
		internal override void EvaluateToArray(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, this.__neaa93b72becc065d0664707f(ref args));
		}
		internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
		{
			// No argument position answers true here.
			return false;
		}
	}
	/// <summary>
	/// Every evaluation path yields a Name error, as value, reference, indexed result or pushed
	/// reference.
	/// </summary>
	internal class NotSupportedFunction : MultiArgumentFunctionBase
	{
		internal NotSupportedFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments, int functionCode) : base(kind, SelectFlags(functionCode), arguments, functionCode) { }

		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			((IResultSink)target).ᜁ(ref args, SpreadsheetGear.ValueError.Name);
		}
		internal override void EvaluateReference(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			this.EvaluateValue(ref args, target);
		}
		internal override void EvaluateIndexed(ref global::EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.ᜁ(ref args, SpreadsheetGear.ValueError.Name);
		}
		internal override void PushReference(ref global::EvalContext.EvalArgs args)
		{
			args.gvp();
			args.gvu();
			((IResultSink)args.ᜍ()).ᜁ(ref args, SpreadsheetGear.ValueError.Name);
		}
		/// <summary>
		/// Code 0x17B alone gets ᜄ added to the common ᜇ | ᜋ flags; Emit reuses this choice through
		/// FunctionId().
		/// </summary>
		internal static FunctionFlags SelectFlags(int functionCode)
		{
			if (functionCode != 0x17B)
				return FunctionFlags.ᜇ | FunctionFlags.ᜋ;
			return FunctionFlags.ᜄ | FunctionFlags.ᜇ | FunctionFlags.ᜋ;
		}
		internal override void Emit(global::EvalContext context)
		{
			this.ᜀ(context, SelectFlags(this.FunctionId()), this.fqn);
		}
		internal override void PushSelf(ref global::EvalContext.EvalArgs args)
		{
			// Pushes this node itself onto args.
			args.ᜀ((EvalResult)this);
		}
		internal override void ReleaseResources()
		{
		}
	}

	/// <summary>
	/// Function id 113. It evaluates its argument into a SparseMap and applies ᜂ(args.gvh()). This
	/// mirrors ReferenceValueFunction, which applies hmf() instead.
	/// </summary>
	internal sealed class StringFunction : SingleArgumentFunctionBase
	{
		internal StringFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ᜉ | FunctionFlags.AcceptsArrays, argument) { }

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FunctionId()
		{
			return 113;
		}
		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			this.fqp.EvaluateAt(ref args, ref target.foi);
			target.foi.ᜂ(args.gvh());
			target.fou();
		}
		internal override void EvaluateInto(ref global::EvalContext.EvalArgs args, ReadOptions target, IResultSink sink)
		{
			target.ftt(ref args);
			target.foi.ᜂ(args.gvh());
			if (sink != target)
				sink.ᜂ(ref target.foi);
		}
		internal override void EvaluateToArray(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			args.gvu();
			ReadOptions value = args.ᜍ();
			this.fqp.EvaluateAt(ref args, ref value.foi);
			value.foi.ᜂ(args.gvh());
			args.ᜀ(ref cell, ref value.foi);
			args.gvq();
		}
		internal override void EvaluateAt(ref global::EvalContext.EvalArgs args, ref SparseMap text)
		{
			this.fqp.EvaluateAt(ref args, ref text);
			text.ᜂ(args.gvh());
		}
		internal override void Emit(global::EvalContext context)
		{
			this.ᜀ(context, (FunctionFlags)(ushort)16640, this.fqp);
		}
	}
	internal sealed partial class TypeCheckFunction : SingleArgumentFunctionBase
	{
		/// <summary>
		/// Function id 33. It evaluates and visits its argument, then rewrites the target by kind:
		/// ᜁ is left as is, and ᜂ is replaced by the number args.ᜂ returns. ᜀ goes through fox(),
		/// and ᜃ becomes a Value error. Any other kind is left unchanged.
		/// </summary>
		internal TypeCheckFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument) { }

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FunctionId()
		{
			return 33;
		}
		internal override void EvaluateValue(ref global::EvalContext.EvalArgs args, ReadOptions target)
		{
			this.fqp.EvaluateValue(ref args, target);
			target.Visit(ref args);
			switch (target.ftn())
			{
			case MatchKind.ᜁ:
				break;
			case MatchKind.ᜂ:
				((IResultSink)target).ᜁ(args.ᜂ(ref target.foi));
				break;
			case MatchKind.ᜀ:
				target.fox();
				break;
			case MatchKind.ᜃ:
				((IResultSink)target).ᜁ(ref args, SpreadsheetGear.ValueError.Value);
				break;
			}
		}
	}
}
