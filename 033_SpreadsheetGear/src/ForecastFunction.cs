/*
 * Worksheet function nodes that compute a least-squares linear forecast, bin counts over a set of
 * bounds, a ratio test on two sample variances, a rate-and-period payment formula, two
 * parameter-checked distribution values, log-based and reciprocal-based means, and a
 * single-argument transform. Each node reads its arguments through the shared CalcContext and
 * hands back a number in one of several ways: into an operand, into a value source, into
 * context.hcl, or as a return value. The aggregating nodes keep their running state in the scratch
 * fields of context.hdw, such as sum, count, pass flag, owner and state. The methods that walk an
 * operand therefore save those fields, reset them, and restore them afterward, so nested
 * evaluations can share one context. The forecast, payment and distribution calculations turn an
 * infinite or NaN result into ValueError.Num, and return zero for any nonzero result smaller in
 * magnitude than the smallest normal double.
 */
using System;
using System.Runtime.CompilerServices;
using SpreadsheetGear;

internal partial class BondFunctions
{
	internal sealed partial class ForecastFunction : ᠾ
	{
		/// <summary>
		/// The three operands sit in consecutive stack slots starting at index, in the order target
		/// x, known y values, known x values.
		/// </summary>
		internal override void Evaluate(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(ComputeForecast(ref context, context.ᜧ()[index], context.ᜧ()[index + 1], context.ᜧ()[index + 2]));
		}

		/// <summary>
		/// Only the first argument, the target x, is taken as one value; the known y and x
		/// arguments are walked element by element.
		/// </summary>
		internal override bool TakesSingleValue(int index)
		{
			return index == 0;
		}

		/// <summary>
		/// Example: known y {2,4,6}, known x {1,2,3}, target 4. The means are 4 and 2, the sum of
		/// deviation products is 4 and the sum of squared x deviations is 2. That gives slope 2,
		/// intercept 0 and forecast 8.
		/// </summary>
		private double ComputeForecast(ref FormulaCompiler.CalcContext context, IOperand x, IOperand knownY, IOperand knownX)
		{
			double target = x.ᜐ(ref context);
			int yRows = 1;
			int yColumns = 1;
			knownY.ᜀ(ref yRows, ref yColumns);
			int xRows = 1;
			int xColumns = 1;
			knownX.ᜀ(ref xRows, ref xColumns);
			// The two known ranges only need the same number of elements, not the same shape; if
			// the counts differ, ValueError.NA is set on x.
			if (yRows * yColumns == xRows * xColumns)
			{
				// hfz must come before the two scratch operands are read from the stack, and hfv
				// closes it after both passes.
				context.hfz();
				IOperand yValue = context.ᜧ()[context.ᜪ() - 1];
				IOperand xValue = context.ᜍ();
				// When the shapes differ, each y element is paired with the x element at the same
				// row-major position.
				bool sameShape = yRows == xRows && yColumns == xColumns;
				double sumY = 0.0;
				double sumX = 0.0;
				int count = 0;
				for (int column = 0; column < yColumns; column++)
				{
					for (int row = 0; row < yRows; row++)
					{
						knownY.ᜀ(ref context, row, column, (CellValue2)yValue);
						if (sameShape)
						{
							knownX.ᜀ(ref context, row, column, (CellValue2)xValue);
						}
						else
						{
							// Example: y has 2 rows and 3 columns and x has 3 rows and 2 columns;
							// y at row 1, column 0 gives position 3, which maps to x at row 1,
							// column 1.
							int position = row * yColumns + column;
							knownX.ᜀ(ref context, position / xColumns, position % xColumns, (CellValue2)xValue);
						}
						// A pair counts only when both elements pass ᜫ; if only one of them
						// passes, both are skipped, so the two means always cover the same pairs.
						if (yValue.ᜫ() && xValue.ᜫ())
						{
							count++;
							sumY += yValue.ᜱ();
							sumX += xValue.ᜱ();
						}
					}
				}
				// If no pair qualifies, count is zero and both means become NaN; the count check
				// further down reports ValueError.Div0 before these means are used.
				double meanY = sumY / count;
				double meanX = sumX / count;
				double sumSquaresX = 0.0;
				double sumProducts = 0.0;
				// The second pass must repeat the exact pairing and filter of the first so that
				// the deviations line up with the means.
				for (int column = 0; column < yColumns; column++)
				{
					for (int row = 0; row < yRows; row++)
					{
						knownY.ᜀ(ref context, row, column, (CellValue2)yValue);
						if (sameShape)
						{
							knownX.ᜀ(ref context, row, column, (CellValue2)xValue);
						}
						else
						{
							int position = row * yColumns + column;
							knownX.ᜀ(ref context, position / xColumns, position % xColumns, (CellValue2)xValue);
						}
						if (yValue.ᜫ() && xValue.ᜫ())
						{
							double deviationY = yValue.ᜱ() - meanY;
							double deviationX = xValue.ᜱ() - meanX;
							sumProducts += deviationY * deviationX;
							sumSquaresX += deviationX * deviationX;
						}
					}
				}
				// The scratch scope is closed before any result or error is reported.
				context.hfv();
				// Fewer than two usable pairs cannot define a line, so ValueError.Div0 is set.
				if (count > 1)
				{
					// This comparison is false for both infinity and NaN, so an overflowed sum of
					// squares is reported as ValueError.Num. A zero sum still passes, and its
					// infinite or NaN slope is caught by the magnitude test below.
					if (sumSquaresX <= double.MaxValue)
					{
						double slope = sumProducts / sumSquaresX;
						double intercept = meanY - slope * meanX;
						double forecast = target * slope + intercept;
						double magnitude = Math.Abs(forecast);
						if (!(magnitude <= double.MaxValue))
						{
							((CellValue2)x).ᜁ(ref context, ValueError.Num);
							return 0.0;
						}
						// Results below the smallest normal double in magnitude are flushed to
						// zero instead of returning a subnormal value.
						if (!(magnitude < 2.2250738585072014E-308))
						{
							return forecast;
						}
						return 0.0;
					}
					((CellValue2)x).ᜁ(ref context, ValueError.Num);
					return 0.0;
				}
				((CellValue2)x).ᜁ(ref context, ValueError.Div0);
				return 0.0;
			}
			((CellValue2)x).ᜁ(ref context, ValueError.NA);
			return 0.0;
		}
	}

	/// <summary>
	/// Counts how many data values fall into each bin. The bin bounds are collected first into a
	/// sorted array held in context.hdw, and then each data value is tallied against them; both
	/// phases go through Accumulate.
	/// </summary>
	internal sealed class PercentileFunction : aae
	{
		/// <summary>
		/// The flags value and the id 252 are passed to the base unchanged.
		/// </summary>
		internal PercentileFunction(CalcKind.NodeKind kind, Argument[] arguments)
			: base(kind, (FunctionFlags)16384, arguments, 252)
		{
		}

		/// <summary>
		/// The search range covers the last fsn entries of the sorted bounds, which end at position
		/// ᜐ() minus one; the final bound is the positive infinity seeded by CountIntoBins.
		/// </summary>
		internal override void Accumulate(ref FormulaCompiler.CalcContext context, double value)
		{
			int high = context.hdw.ᜐ() - 1;
			int low = high - context.hdw.fsn + 1;
			int middle = (low + high) / 2;
			double[] sorted = context.hdw.ᜏ();
			// This binary search stops at the smallest bound that is greater than or equal to
			// value. Example: with bounds {1,5,+inf} and value 3, it lands on 5.
			while (low != high)
			{
				if (value > sorted[middle])
				{
					low = middle + 1;
				}
				else
				{
					if (middle == low || value > sorted[middle - 1])
					{
						break;
					}
					high = middle - 1;
				}
				middle = (low + high) / 2;
			}
			// tail is the number of bounds from middle to the end; subtracting it from the count
			// array end gives the parallel slot for that bound.
			int tail = context.hdw.ᜐ() - middle;
			int countIndex = context.hdw.ᜍ() - tail;
			// A negative fso marks the tallying phase, in which the value only increments the
			// tally of its bin.
			if (context.hdw.fso < 0)
			{
				context.hdw.ᜌ()[countIndex]++;
				return;
			}
			// In the collecting phase, a bound equal to one already stored is not inserted again,
			// so duplicate bounds share one bin. A new bound is stored at middle, and its count
			// slot records fso, the order in which the bound arrived.
			if (value < sorted[middle])
			{
				context.hdw.ᜇ();
				context.hdw.ᜅ(0);
				sorted = context.hdw.ᜏ();
				ArrayHelper.ᜀ(sorted, middle, sorted, middle + 1, tail);
				sorted[middle] = value;
				int[] counts = context.hdw.ᜌ();
				ArrayHelper.ᜀ(counts, countIndex, counts, countIndex + 1, tail);
				counts[countIndex] = context.hdw.fso;
				context.hdw.fsn++;
			}
			// fso counts every bound seen, including duplicates, while fsn counts only the
			// distinct ones.
			context.hdw.fso++;
		}

		/// <summary>
		/// A zero routed through Accumulate becomes either a bound or a tallied data value,
		/// depending on the current phase.
		/// </summary>
		internal override void AccumulateZero(ref FormulaCompiler.CalcContext context)
		{
			Accumulate(ref context, 0.0);
		}

		/// <summary>
		/// Rank prepares the operand through PrepareChild, RankAscending pushes it through
		/// PushOperand and asks for an array result.
		/// </summary>
		internal override void Rank(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			EvaluateOperands(ref context, operand, false);
		}

		internal override void RankAscending(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			EvaluateOperands(ref context, operand, true);
		}

		/// <summary>
		/// Runs only when ᜂ reports success; the data and bins operands are taken from the stack
		/// top and the slot below it.
		/// </summary>
		internal override void Percentile(ref FormulaCompiler.CalcContext context)
		{
			if (this.ᜂ(ref context, false))
			{
				CountIntoBins(ref context, context.ᜧ()[context.ᜪ() - 1], context.ᜧ()[context.ᜪ()], ReturnsNumber());
				context.hfy();
			}
		}

		internal override void Sort(FormulaCompiler compiler)
		{
			this.ᜀ(compiler, (FunctionFlags)16384, fzz);
		}

		/// <summary>
		/// Both children are prepared the same way, pushed or prepared as chosen by asArray, before
		/// the counting starts; hgc must come before the bins operand is fetched with ᜍ.
		/// </summary>
		private void EvaluateOperands(ref FormulaCompiler.CalcContext context, IOperand operand, bool asArray)
		{
			if (asArray)
			{
				fzz[0].PushOperand(ref context, operand);
			}
			else
			{
				fzz[0].PrepareChild(ref context, operand);
			}
			context.hgc();
			IOperand bins = context.ᜍ();
			if (asArray)
			{
				fzz[1].PushOperand(ref context, bins);
			}
			else
			{
				fzz[1].PrepareChild(ref context, bins);
			}
			CountIntoBins(ref context, operand, bins, asArray);
			context.hfy();
		}

		/// <summary>
		/// The layout read at the end is as follows. From savedCountEnd, the first binCount slots
		/// hold each bin's arrival order, and the next binCount slots hold its tally. The positive
		/// infinity bin is last and catches every value above the highest bound.
		/// </summary>
		private void CountIntoBins(ref FormulaCompiler.CalcContext context, IOperand data, IOperand bins, bool asArray)
		{
			// When hfm reports true, the data operand receives hff and no counting is done.
			if (context.hfm())
			{
				data.ᜃ(context.hff());
				return;
			}
			context.hdw.ᜈ();
			// All hdw state this method overwrites is saved here and restored at the end, so a
			// caller's accumulation in progress survives.
			Argument savedOwner = context.hdw.fsl;
			ᝬ.EvaluationState savedState = context.hdw.fsv;
			int savedValueEnd = context.hdw.ᜐ();
			int savedCountEnd = context.hdw.ᜍ();
			int savedBinCount = context.hdw.fsn;
			int savedPosition = context.hdw.fso;
			// Collecting starts with one bin, the positive infinity bound with count slot zero,
			// and with fso at zero.
			context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
			context.hdw.fsn = 1;
			context.hdw.fso = 0;
			context.hdw.fsl = this;
			double upperBound = double.PositiveInfinity;
			context.hdw.ᜂ(upperBound);
			context.hdw.ᜅ(0);
			int rows = 0;
			int columns = 0;
			bins.ᜀ(ref rows, ref columns);
			// A bins range with several rows and columns is fed element by element through a
			// scratch item; a single row or column is walked directly.
			if (rows > 1 && columns > 1)
			{
				context.hgc();
				IOperand item = context.ᜍ();
				for (int row = 0; row < rows; row++)
				{
					for (int column = 0; column < columns; column++)
					{
						bins.ᜀ(ref context, row, column, (CellValue2)item);
						item.ddc(ref context);
					}
				}
				context.hfy();
			}
			else
			{
				bins.ᜇ(ref context);
			}
			// If no bound was added, zero is used as the only bound, so there are two bins: values
			// at or below zero, and values above it.
			if (context.hdw.fsn == 1)
			{
				AccumulateZero(ref context);
			}
			// binTotal is read before fso is changed, because it becomes the output row of the
			// overflow bin.
			int binTotal = context.hdw.fso;
			int binCount = context.hdw.fsn;
			context.hdw.ᜃ(binCount);
			for (int i = 0; i < binCount; i++)
			{
				context.hdw.ᜅ(0);
			}
			// Setting fso to minus one switches Accumulate from collecting bounds to tallying
			// data.
			context.hdw.fso = -1;
			data.ᜇ(ref context);
			int[] counts = context.hdw.ᜌ();
			// The infinity bin's arrival order is replaced with binTotal, so its count lands in
			// the last output row.
			counts[savedCountEnd + binCount - 1] = binTotal;
			if (asArray)
			{
				// The result has binTotal plus one rows. Each distinct bin writes its tally to the
				// row of its first arrival, and rows of duplicate bounds get no value from this
				// loop.
				IResultRange results = data.ᜁ(binTotal + 1, 1);
				results.ᜐ();
				for (int i = 0; i < binCount; i++)
				{
					results.ᜀ(counts[savedCountEnd + i], 0, (double)counts[savedCountEnd + binCount + i]);
				}
			}
			else
			{
				// For a single value, the result is the tally of the bin whose arrival order is
				// zero, which is the first bound given.
				for (int i = 0; i < binCount; i++)
				{
					if (counts[savedCountEnd + i] == 0)
					{
						((CellValue2)data).ᜁ((double)counts[savedCountEnd + binCount + i]);
						break;
					}
				}
			}
			// The saved array ends are handed back to hdw first, and then the scalar fields are
			// restored.
			context.hdw.ᜉ(savedValueEnd);
			context.hdw.ᜈ(savedCountEnd);
			context.hdw.fsn = savedBinCount;
			context.hdw.fso = savedPosition;
			context.hdw.fsv = savedState;
			context.hdw.fsl = savedOwner;
		}
	}

	/// <summary>
	/// Compares the sample variances of two operands. Each variance is found in two passes over its
	/// operand: fsm 0 sums and counts, and fsm 1 sums squared deviations from the mean stored in
	/// frz.
	/// </summary>
	internal sealed class VarianceFunction : aae
	{
		internal VarianceFunction(CalcKind.NodeKind kind, Argument[] arguments)
			: base(kind, arguments, 310)
		{
		}

		/// <summary>
		/// In pass 0 the batch adds its count and sum; in pass 1 frz already holds the mean, and
		/// each value adds its squared deviation to fsa.
		/// </summary>
		internal override void AccumulateNumbers(ref FormulaCompiler.CalcContext context, double[] values, int start, int count)
		{
			if (context.hdw.fsm == 0)
			{
				context.hdw.fsn += count;
				double sum = context.hdw.frz + values[start];
				for (int i = 1; i < count; i++)
				{
					sum += values[start + i];
				}
				context.hdw.frz = sum;
			}
			else
			{
				double sumSquares = context.hdw.fsa;
				for (int i = 0; i < count; i++)
				{
					double deviation = values[start + i] - context.hdw.frz;
					sumSquares += deviation * deviation;
				}
				context.hdw.fsa = sumSquares;
			}
		}

		internal override void AccumulateValues(ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count)
		{
			if (context.hdw.fsm == 0)
			{
				context.hdw.fsn += count;
				double sum = context.hdw.frz + values[start].evf();
				for (int i = 1; i < count; i++)
				{
					sum += values[start + i].evf();
				}
				context.hdw.frz = sum;
			}
			else
			{
				double sumSquares = context.hdw.fsa;
				for (int i = 0; i < count; i++)
				{
					double deviation = values[start + i].evf() - context.hdw.frz;
					sumSquares += deviation * deviation;
				}
				context.hdw.fsa = sumSquares;
			}
		}

		/// <summary>
		/// This is the single-value form of the same two-pass rule.
		/// </summary>
		internal override void AccumulateNumber(ref FormulaCompiler.CalcContext context, double value)
		{
			if (context.hdw.fsm == 0)
			{
				context.hdw.fsn++;
				context.hdw.frz += value;
				return;
			}
			double deviation = value - context.hdw.frz;
			context.hdw.fsa += deviation * deviation;
		}

		/// <summary>
		/// Here an item is counted as a zero value: pass 0 only counts it, and pass 1 adds (0 minus
		/// mean) squared, which is the mean squared.
		/// </summary>
		internal override void AccumulateCount(ref FormulaCompiler.CalcContext context)
		{
			if (context.hdw.fsm == 0)
			{
				context.hdw.fsn++;
				return;
			}
			context.hdw.fsa += context.hdw.frz * context.hdw.frz;
		}

		/// <summary>
		/// Variance prepares both children and VarianceAsync pushes them; apart from that the two
		/// methods are the same.
		/// </summary>
		internal override void Variance(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			fzz[0].PrepareChild(ref context, operand);
			context.hgc();
			IOperand second = context.ᜍ();
			fzz[1].PrepareChild(ref context, second);
			ComputeVariance(ref context, operand, second);
			context.hfy();
		}

		internal override void VarianceAsync(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			fzz[0].PushOperand(ref context, operand);
			context.hgc();
			IOperand second = context.ᜍ();
			fzz[1].PushOperand(ref context, second);
			ComputeVariance(ref context, operand, second);
			context.hfy();
		}

		/// <summary>
		/// Runs only when ᜂ succeeds, and takes the two operands from the stack top and the slot
		/// above it.
		/// </summary>
		internal override void Deviation(ref FormulaCompiler.CalcContext context)
		{
			if (this.ᜂ(ref context, true))
			{
				ComputeVariance(ref context, context.ᜍ(), context.ᜧ()[context.ᜪ() + 1]);
			}
		}

		/// <summary>
		/// Example: {1,2,3} gives count 3 and sum 6 in pass 0, so the mean is 2. Pass 1 gives a
		/// deviation sum of 2, and the sample variance is 2/(3-1) = 1.
		/// </summary>
		private void ComputeVariance(ref FormulaCompiler.CalcContext context, IOperand first, IOperand second)
		{
			Argument savedOwner = context.hdw.fsl;
			ᝬ.EvaluationState savedState = context.hdw.fsv;
			double savedSum = context.hdw.frz;
			double savedSumSquares = context.hdw.fsa;
			int savedCount = context.hdw.fsn;
			int savedPass = context.hdw.fsm;
			context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
			context.hdw.fsl = this;
			context.hdw.frz = (context.hdw.fsa = 0.0);
			context.hdw.fsn = 0;
			context.hdw.fsm = 0;
			first.ᜇ(ref context);
			bool computed = false;
			int firstCount = context.hdw.fsn;
			// An operand with fewer than two values has no sample variance, so the second operand
			// is never walked and ValueError.Div0 follows.
			if (firstCount >= 2)
			{
				context.hdw.frz /= (double)firstCount;
				context.hdw.fsm = 1;
				first.ᜇ(ref context);
				double firstVariance = context.hdw.fsa / (double)(firstCount - 1);
				context.hdw.frz = (context.hdw.fsa = 0.0);
				context.hdw.fsn = 0;
				context.hdw.fsm = 0;
				second.ᜇ(ref context);
				int secondCount = context.hdw.fsn;
				if (secondCount >= 2)
				{
					context.hdw.frz /= (double)secondCount;
					context.hdw.fsm = 1;
					second.ᜇ(ref context);
					double secondVariance = context.hdw.fsa / (double)(secondCount - 1);
					// Both variances must be positive. The larger variance is put on top with its
					// own degrees of freedom passed first, and the result of Arithmetic.ᜁ is
					// doubled.
					if (firstVariance > 0.0 && secondVariance > 0.0)
					{
						((CellValue2)first).AssignNumber(ref context, (firstVariance > secondVariance) ? (Arithmetic.ᜁ(firstVariance / secondVariance, (double)(firstCount - 1), (double)(secondCount - 1)) * 2.0) : (Arithmetic.ᜁ(secondVariance / firstVariance, (double)(secondCount - 1), (double)(firstCount - 1)) * 2.0));
						computed = true;
					}
				}
			}
			// This covers too few values in either operand and any zero variance.
			if (!computed)
			{
				context.ᜀ(ValueError.Div0);
			}
			// The caller's accumulators are restored whether or not a result was produced.
			context.hdw.frz = savedSum;
			context.hdw.fsa = savedSumSquares;
			context.hdw.fsn = savedCount;
			context.hdw.fsm = savedPass;
			context.hdw.fsv = savedState;
			context.hdw.fsl = savedOwner;
		}
	}

	/// <summary>
	/// Evaluates a rate, periods, payment formula with an optional fourth and fifth argument,
	/// through five entry points that differ only in where the result goes.
	/// </summary>
	internal sealed class ParameterizedDistribution : ម
	{
		internal ParameterizedDistribution(CalcKind.NodeKind kind, Argument[] arguments)
			: base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, 57)
		{
		}

		/// <summary>
		/// A fourth or fifth argument that is absent is taken as 0.0.
		/// </summary>
		internal override void Calculate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(ComputeDistribution(ref context, fzz[0].fql(ref context), fzz[1].fql(ref context), fzz[2].fql(ref context), (this.GetChildCount() > 3) ? fzz[3].fql(ref context) : 0.0, (this.GetChildCount() > 4) ? fzz[4].fql(ref context) : 0.0));
		}

		internal override void CalculateAt(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(ComputeDistribution(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context), (this.GetChildCount() > 3) ? context.ᜧ()[index + 3].ᜐ(ref context) : 0.0, (this.GetChildCount() > 4) ? context.ᜧ()[index + 4].ᜐ(ref context) : 0.0));
		}

		internal override void CalculateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			target.ᜀ(ref context, ComputeDistribution(ref context, fzz[0].fql(ref context), fzz[1].fql(ref context), fzz[2].fql(ref context), (this.GetChildCount() > 3) ? fzz[3].fql(ref context) : 0.0, (this.GetChildCount() > 4) ? fzz[4].fql(ref context) : 0.0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return ComputeDistribution(ref context, fzz[0].fql(ref context), fzz[1].fql(ref context), fzz[2].fql(ref context), (this.GetChildCount() > 3) ? fzz[3].fql(ref context) : 0.0, (this.GetChildCount() > 4) ? fzz[4].fql(ref context) : 0.0);
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(ComputeDistribution(ref context, fzz[0].fql(ref context), fzz[1].fql(ref context), fzz[2].fql(ref context), (this.GetChildCount() > 3) ? fzz[3].fql(ref context) : 0.0, (this.GetChildCount() > 4) ? fzz[4].fql(ref context) : 0.0));
		}

		/// <summary>
		/// With a nonzero rate, a nonzero type scales the payment by 1 + rate before the payment
		/// term (1 - compound) / rate is combined with presentValue * compound through context.ᜌ.
		/// </summary>
		internal static double ComputeDistribution(ref FormulaCompiler.CalcContext context, double rate, double periods, double payment, double presentValue, double type)
		{
			double result;
			if (rate != 0.0)
			{
				double growth = rate + 1.0;
				double compound = BetaHelper.ᜁ(growth, periods);
				result = context.ᜌ(((type == 0.0) ? payment : (payment * growth)) * (1.0 - compound) / rate, presentValue * compound);
			}
			else
			{
				// With a zero rate, the result is the negated combination of presentValue and
				// payment * periods, so the rate is never used as a divisor.
				result = 0.0 - context.ᜃ(presentValue, payment * periods);
			}
			// Infinity or NaN becomes ValueError.Num, and subnormal magnitudes are flushed to
			// zero.
			double magnitude = Math.Abs(result);
			if (!(magnitude <= double.MaxValue))
			{
				context.ᜀ(ValueError.Num);
				return 0.0;
			}
			if (!(magnitude < 2.2250738585072014E-308))
			{
				return result;
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Reads x, alpha, beta and a cumulative flag, and evaluates them through the same five entry
	/// points.
	/// </summary>
	internal sealed class InverseGammaFunction : aaf
	{
		internal InverseGammaFunction(CalcKind.NodeKind kind, Argument x, Argument alpha, Argument beta, Argument cumulative)
			: base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, x, alpha, beta, cumulative)
		{
		}

		[SpecialName]
		internal override int FunctionId()
		{
			return 286;
		}

		internal override void Calculate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(ComputeInverseGamma(ref context, gai.fql(ref context), this.ᜁ.fql(ref context), this.ᜂ.fql(ref context), this.ᜃ.ខ(ref context)));
		}

		internal override void CalculateAt(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(ComputeInverseGamma(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context), context.ᜧ()[index + 3].ᜍ(ref context)));
		}

		internal override void CalculateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			target.ᜀ(ref context, ComputeInverseGamma(ref context, gai.fql(ref context), this.ᜁ.fql(ref context), this.ᜂ.fql(ref context), this.ᜃ.ខ(ref context)));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return ComputeInverseGamma(ref context, gai.fql(ref context), this.ᜁ.fql(ref context), this.ᜂ.fql(ref context), this.ᜃ.ខ(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(ComputeInverseGamma(ref context, gai.fql(ref context), this.ᜁ.fql(ref context), this.ᜂ.fql(ref context), this.ᜃ.ខ(ref context)));
		}

		/// <summary>
		/// x must be zero or more, and alpha and beta must be positive, otherwise the result is
		/// ValueError.Num. The cumulative branch divides x by beta before passing it on, while the
		/// other branch passes all three values.
		/// </summary>
		internal static double ComputeInverseGamma(ref FormulaCompiler.CalcContext context, double x, double alpha, double beta, bool cumulative)
		{
			if (x >= 0.0 && alpha > 0.0 && beta > 0.0)
			{
				double result = cumulative ? MathHelper.ᜅ(x / beta, alpha) : MathHelper.ᜀ(x, alpha, beta);
				double magnitude = Math.Abs(result);
				if (!(magnitude <= double.MaxValue))
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				if (!(magnitude < 2.2250738585072014E-308))
				{
					return result;
				}
				return 0.0;
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Reads a probability, alpha and scale, and evaluates them through the same five entry points.
	/// </summary>
	internal sealed class InverseBetaFunction : ᠾ
	{
		internal InverseBetaFunction(CalcKind.NodeKind kind, Argument probability, Argument alpha, Argument scale)
			: base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, probability, alpha, scale)
		{
		}

		[SpecialName]
		internal override int FunctionId()
		{
			return 287;
		}

		internal override void Calculate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(ComputeInverseBeta(ref context, gak.fql(ref context), gal.fql(ref context), this.ᜂ.fql(ref context)));
		}

		internal override void CalculateAt(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(ComputeInverseBeta(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context)));
		}

		internal override void CalculateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			target.ᜀ(ref context, ComputeInverseBeta(ref context, gak.fql(ref context), gal.fql(ref context), this.ᜂ.fql(ref context)));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return ComputeInverseBeta(ref context, gak.fql(ref context), gal.fql(ref context), this.ᜂ.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(ComputeInverseBeta(ref context, gak.fql(ref context), gal.fql(ref context), this.ᜂ.fql(ref context)));
		}

		/// <summary>
		/// The probability must be in [0,1], and alpha and scale must be positive. The helper
		/// result is multiplied by scale, and then the usual overflow and underflow rules apply.
		/// </summary>
		internal static double ComputeInverseBeta(ref FormulaCompiler.CalcContext context, double probability, double alpha, double scale)
		{
			if (probability >= 0.0 && probability <= 1.0 && alpha > 0.0 && scale > 0.0)
			{
				double result = MathHelper.ᜁ(probability, alpha) * scale;
				double magnitude = Math.Abs(result);
				if (!(magnitude <= double.MaxValue))
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				if (!(magnitude < 2.2250738585072014E-308))
				{
					return result;
				}
				return 0.0;
			}
			context.ᜀ(ValueError.Num);
			return 0.0;
		}
	}

	/// <summary>
	/// Passes its one argument through context.hfj; every entry point does only this.
	/// </summary>
	internal sealed class ValueTransformFunction : aad
	{
		internal ValueTransformFunction(CalcKind.NodeKind kind, Argument argument)
			: base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, argument)
		{
		}

		[SpecialName]
		internal override int FunctionId()
		{
			return 271;
		}

		internal override void Calculate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			((CellValue2)result).ᜁ(context.hfj(gac.fql(ref context)));
		}

		internal override void CalculateAt(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 result)
		{
			result.ᜁ(context.hfj(operand.ᜐ(ref context)));
		}

		internal override void CalculateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			target.ᜀ(ref context, context.hfj(gac.fql(ref context)));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return context.hfj(gac.fql(ref context));
		}

		internal override void WriteResult(ref FormulaCompiler.CalcContext context)
		{
			context.hcl.ᜀ(context.hfj(gac.fql(ref context)));
		}
	}

	/// <summary>
	/// Computes exp(mean of natural logs). Example: {2,8} gives ln 16 / 2, and exp of that is 4.
	/// </summary>
	internal sealed class GeometricMeanFunction : aae
	{
		internal GeometricMeanFunction(CalcKind.NodeKind kind, Argument[] arguments)
			: base(kind, arguments, 319)
		{
		}

		/// <summary>
		/// A zero value adds negative infinity and a negative value adds NaN through Math.Log; the
		/// final check turns either one into ValueError.Num.
		/// </summary>
		internal override void AccumulateNumbers(ref FormulaCompiler.CalcContext context, double[] values, int start, int count)
		{
			double sum = context.hdw.frz;
			context.hdw.fsn += count;
			for (int i = 0; i < count; i++)
			{
				sum += System.Math.Log(values[start + i]);
			}
			context.hdw.frz = sum;
		}

		internal override void AccumulateValues(ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count)
		{
			double sum = context.hdw.frz;
			context.hdw.fsn += count;
			for (int i = 0; i < count; i++)
			{
				sum += System.Math.Log(values[start + i].evf());
			}
			context.hdw.frz = sum;
		}

		internal override void AccumulateNumber(ref FormulaCompiler.CalcContext context, double value)
		{
			context.hdw.frz += System.Math.Log(value);
			context.hdw.fsn++;
		}

		/// <summary>
		/// Any error value in the input makes the whole result ValueError.Num.
		/// </summary>
		internal override void AccumulateError(ref FormulaCompiler.CalcContext context)
		{
			context.ᜀ(ValueError.Num);
		}

		internal override void Calculate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			ComputeGeometricMean(ref context, false);
			((CellValue2)result).ᜁ(context.hef);
		}

		internal override void CalculateAsync(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			ComputeGeometricMean(ref context, true);
			((CellValue2)result).ᜁ(context.hef);
		}

		internal override void CalculateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			ComputeGeometricMean(ref context, false);
			target.ᜏ(ref context);
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			ComputeGeometricMean(ref context, false);
			return context.hef;
		}

		/// <summary>
		/// The caller's accumulators are saved before ᜂ is tried, but they are reset and restored
		/// only when ᜂ succeeds; the result is written to the stack-top operand.
		/// </summary>
		internal override void Finish(ref FormulaCompiler.CalcContext context)
		{
			Argument savedOwner = context.hdw.fsl;
			ᝬ.EvaluationState savedState = context.hdw.fsv;
			double savedSum = context.hdw.frz;
			int savedCount = context.hdw.fsn;
			if (this.ᜂ(ref context, true))
			{
				context.hdw.frz = 0.0;
				context.hdw.fsn = 0;
				context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
				context.hdw.fsl = this;
				this.ᜁ(ref context, 1);
				if (double.IsInfinity(context.hdw.frz) || double.IsNaN(context.hdw.frz))
				{
					((CellValue2)context.ᜍ()).ᜁ(ref context, ValueError.Num);
				}
				else
				{
					((CellValue2)context.ᜍ()).AssignNumber(ref context, System.Math.Exp(context.hdw.frz / (double)context.hdw.fsn));
				}
				context.hdw.frz = savedSum;
				context.hdw.fsn = savedCount;
				context.hdw.fsv = savedState;
				context.hdw.fsl = savedOwner;
			}
		}

		/// <summary>
		/// pushed selects ᜁ for pushed arguments; otherwise each child is walked in turn through
		/// fyr. The result is left in context.hef for the caller.
		/// </summary>
		private void ComputeGeometricMean(ref FormulaCompiler.CalcContext context, bool pushed)
		{
			Argument savedOwner = context.hdw.fsl;
			ᝬ.EvaluationState savedState = context.hdw.fsv;
			double savedSum = context.hdw.frz;
			int savedCount = context.hdw.fsn;
			context.hdw.frz = 0.0;
			context.hdw.fsn = 0;
			context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
			context.hdw.fsl = this;
			if (pushed)
			{
				this.ᜁ(ref context);
			}
			else
			{
				for (int i = 0; i < this.GetChildCount(); i++)
				{
					fzz[i].fyr(ref context);
				}
			}
			// Infinite or NaN log sums are reported as ValueError.Num, and context.hef is then
			// left unchanged.
			if (double.IsInfinity(context.hdw.frz) || double.IsNaN(context.hdw.frz))
			{
				context.ᜀ(ValueError.Num);
			}
			else
			{
				context.hef = System.Math.Exp(context.hdw.frz / (double)context.hdw.fsn);
			}
			context.hdw.frz = savedSum;
			context.hdw.fsn = savedCount;
			context.hdw.fsv = savedState;
			context.hdw.fsl = savedOwner;
			context.ᜬ();
		}
	}

	/// <summary>
	/// Computes count divided by the sum of reciprocals. Example: {1,4} gives 1 + 0.25 = 1.25, and
	/// 2 / 1.25 = 1.6.
	/// </summary>
	internal sealed class HarmonicMeanFunction : aae
	{
		internal HarmonicMeanFunction(CalcKind.NodeKind kind, Argument[] arguments)
			: base(kind, arguments, 320)
		{
		}

		/// <summary>
		/// Every value must be positive. The first value that is not positive sets ValueError.Num
		/// and ends the batch without storing its partial sum.
		/// </summary>
		internal override void AccumulateNumbers(ref FormulaCompiler.CalcContext context, double[] values, int start, int count)
		{
			double sum = context.hdw.frz;
			context.hdw.fsn += count;
			for (int i = 0; i < count; i++)
			{
				double value = values[start + i];
				if (value > 0.0)
				{
					sum += 1.0 / value;
				}
				else
				{
					context.ᜀ(ValueError.Num);
					return;
				}
			}
			context.hdw.frz = sum;
		}

		internal override void AccumulateValues(ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count)
		{
			double sum = context.hdw.frz;
			context.hdw.fsn += count;
			for (int i = 0; i < count; i++)
			{
				double value = values[start + i].evf();
				if (value > 0.0)
				{
					sum += 1.0 / value;
					continue;
				}
				context.ᜀ(ValueError.Num);
				return;
			}
			context.hdw.frz = sum;
		}

		/// <summary>
		/// The single-value form adds to the sum and the count only for positive values.
		/// </summary>
		internal override void AccumulateNumber(ref FormulaCompiler.CalcContext context, double value)
		{
			if (value > 0.0)
			{
				context.hdw.frz += 1.0 / value;
				context.hdw.fsn++;
			}
			else
			{
				context.ᜀ(ValueError.Num);
			}
		}

		internal override void AccumulateError(ref FormulaCompiler.CalcContext context)
		{
			context.ᜀ(ValueError.Num);
		}

		internal override void Calculate(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			ComputeHarmonicMean(ref context, false);
			((CellValue2)result).ᜁ(context.hef);
		}

		internal override void CalculateAsync(ref FormulaCompiler.CalcContext context, IOperand result)
		{
			ComputeHarmonicMean(ref context, true);
			((CellValue2)result).ᜁ(context.hef);
		}

		internal override void CalculateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
		{
			ComputeHarmonicMean(ref context, false);
			target.ᜏ(ref context);
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			ComputeHarmonicMean(ref context, false);
			return context.hef;
		}

		/// <summary>
		/// This follows the same save, reset and restore rule as the geometric mean, with count
		/// over reciprocal sum as the result.
		/// </summary>
		internal override void Finish(ref FormulaCompiler.CalcContext context)
		{
			Argument savedOwner = context.hdw.fsl;
			ᝬ.EvaluationState savedState = context.hdw.fsv;
			double savedSum = context.hdw.frz;
			int savedCount = context.hdw.fsn;
			if (this.ᜂ(ref context, true))
			{
				context.hdw.frz = 0.0;
				context.hdw.fsn = 0;
				context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
				context.hdw.fsl = this;
				this.ᜁ(ref context, 1);
				((CellValue2)context.ᜍ()).AssignNumber(ref context, (double)context.hdw.fsn / context.hdw.frz);
				context.hdw.frz = savedSum;
				context.hdw.fsn = savedCount;
				context.hdw.fsv = savedState;
				context.hdw.fsl = savedOwner;
			}
		}

		/// <summary>
		/// The result goes to context.hef, and the caller's accumulators are restored before ᜬ is
		/// called.
		/// </summary>
		private void ComputeHarmonicMean(ref FormulaCompiler.CalcContext context, bool pushed)
		{
			Argument savedOwner = context.hdw.fsl;
			ᝬ.EvaluationState savedState = context.hdw.fsv;
			double savedSum = context.hdw.frz;
			int savedCount = context.hdw.fsn;
			context.hdw.frz = 0.0;
			context.hdw.fsn = 0;
			context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
			context.hdw.fsl = this;
			if (pushed)
			{
				this.ᜁ(ref context);
			}
			else
			{
				for (int i = 0; i < this.GetChildCount(); i++)
				{
					fzz[i].fyr(ref context);
				}
			}
			context.hef = (double)context.hdw.fsn / context.hdw.frz;
			context.hdw.frz = savedSum;
			context.hdw.fsn = savedCount;
			context.hdw.fsv = savedState;
			context.hdw.fsl = savedOwner;
			context.ᜬ();
		}
	}

	internal sealed partial class CountedFunction : ម
	{
		/// <summary>
		/// The flags passed to the base are computed from the argument array by ᜀ.
		/// </summary>
		internal CountedFunction(CalcKind.NodeKind kind, Argument[] arguments, int functionId)
			: base(kind, ᜀ(arguments), arguments, functionId)
		{
		}
	}
}
