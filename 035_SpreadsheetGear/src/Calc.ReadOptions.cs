/*
 * ReadOptions holds one evaluated formula operand. Its shape is tagged by a MatchKind and its
 * payload sits in the field that kind uses: the double foh, the bool fog, the SparseMap foi, an
 * ArrayResult, a RawValues vector, a saved single cell, a rectangular area, or a list of AreaRef
 * items on Sheet. CopyFrom clones another operand. The other methods convert the operand on
 * demand: they push values into EvalArgs or its accumulator (args.gtn), coerce to a number, truth
 * value or cell, or materialize an array or vector. Area cases pass coordinates through
 * args.gsg..gsj, so ExportRegion or an explicit copy must come before each sheet call that reads
 * them.
 */
using System;

internal partial class Calc
{
	internal partial class ReadOptions : Calc.IResultSink
	{
		/// <summary>
		/// Copies the source's kind first, then only the fields that kind uses; other fields here
		/// keep their old contents. With share true, array and vector kinds take the source's
		/// object by reference and are retagged ᜌ or ᜎ, so both operands see later changes to it.
		/// Otherwise an existing ArrayValue or RowVector is refilled in place, and a new one is
		/// allocated only when none exists.
		/// </summary>
		internal void CopyFrom(ref global::EvalContext.EvalArgs args, Calc.ReadOptions source, bool share)
		{
			Calc.MatchKind kind = source.fom();
			base.ᜁ(kind);
			switch (kind)
			{
			case Calc.MatchKind.ᜁ:
				this.foh = source.ᜱ();
				return;
			case Calc.MatchKind.ᜂ:
				this.foi.ᜅ(ref source.foi);
				return;
			case Calc.MatchKind.ᜋ:
				if (share)
				{
					this.ColumnArray = source.ᜐ();
					// Retagging after taking the shared array marks it as borrowed rather than
					// owned.
					base.ᜁ(Calc.MatchKind.ᜌ);
					return;
				}
				if (this.ArrayValue != null)
				{
					this.ArrayValue.ᜁ(source.ᜐ());
					return;
				}
				this.ArrayValue = new Calc.ArrayResult(source.ᜐ());
				return;
			case Calc.MatchKind.ᜍ:
			{
				RawValues values = source.ᜑ();
				if (share)
				{
					this.ColumnVector = values;
					base.ᜁ(Calc.MatchKind.ᜎ);
					return;
				}
				if (this.RowVector != null)
				{
					// The existing vector is resized to the source's dimensions before its values
					// are copied over.
					this.RowVector.ᜃ(values.ᜉ(), values.ᜁ());
					this.RowVector.ᜁ(values);
					return;
				}
				this.RowVector = new RawValues(values);
				return;
			}
			case Calc.MatchKind.ᜌ:
				this.ColumnArray = source.ᜃ();
				return;
			case Calc.MatchKind.ᜎ:
				this.ColumnVector = source.ᜄ();
				return;
			case Calc.MatchKind.ᜃ:
				this.fog = source.ᜰ();
				return;
			case Calc.MatchKind.ᜄ:
				base.ᜁ(ref args, source.ᜧ());
				return;
			case Calc.MatchKind.ᜅ:
				this.IsDirty = source.IsDirty;
				this.SavedLeft = source.SavedLeft;
				this.SavedTop = source.SavedTop;
				this.Sheet = source.Sheet;
				return;
			case Calc.MatchKind.ᜇ:
				this.IsDirty = source.IsDirty;
				this.SavedLeft = source.SavedLeft;
				this.FirstColumn = source.FirstColumn;
				this.LastColumn = source.LastColumn;
				this.SavedTop = source.SavedTop;
				this.FirstRow = source.FirstRow;
				this.Bottom = source.Bottom;
				this.Sheet = source.Sheet;
				return;
			case Calc.MatchKind.ᜆ:
			case Calc.MatchKind.ᜈ:
				this.IsDirty = source.IsDirty;
				this.SavedLeft = source.SavedLeft;
				this.FirstColumn = source.FirstColumn;
				this.LastColumn = source.LastColumn;
				this.SavedTop = source.SavedTop;
				this.FirstRow = source.FirstRow;
				this.Bottom = source.Bottom;
				this.ExtraFlags = source.ExtraFlags;
				this.ArrayView = source.ArrayView;
				return;
			case Calc.MatchKind.ᜉ:
			case Calc.MatchKind.ᜊ:
			{
				this.IsDirty = source.IsDirty;
				this.SavedLeft = source.SavedLeft;
				this.FirstColumn = source.FirstColumn;
				this.LastColumn = source.LastColumn;
				this.SavedTop = source.SavedTop;
				this.FirstRow = source.FirstRow;
				this.Bottom = source.Bottom;
				this.CurrentIndex = source.CurrentIndex;
				this.ItemCount = source.ItemCount;
				// For ᜊ one slot past ItemCount is copied as well, e.g. ItemCount 3 copies 4
				// AreaRefs. fom() already holds the source's kind because of the earlier
				// base.ᜁ(kind). Items is reallocated only when too short, so it may stay longer
				// than count.
				int count = this.ItemCount + (this.fom() == Calc.MatchKind.ᜊ ? 1 : 0);
				if (this.Items == null || count > this.Items.Length)
				{
					this.Items = new AreaRef[count];
				}
				ArrayCopy.ᜀ(source.Items, this.Items, count);
				this.Sheet = source.Sheet;
				return;
			}
			}
		}

		/// <summary>
		/// Only the single-cell, area and ᜄ kinds give a number here; every other kind reports
		/// #VALUE! and returns 0. For the area kind, ExportRegion must run first because Sheet.ᜀ
		/// reads the region from args.
		/// </summary>
		internal double EvaluateNumber(ref global::EvalContext.EvalArgs args)
		{
			switch (this.ftn())
			{
			case Calc.MatchKind.ᜅ:
				return this.GetRowRange(ref args).ᜃ(ref args);
			case Calc.MatchKind.ᜇ:
				this.ExportRegion(ref args);
				return this.Sheet.ᜀ(ref args);
			case Calc.MatchKind.ᜄ:
				args.ᜀ(this.ᜧ());
				return 0.0;
			}
			args.ᜀ(SpreadsheetGear.ValueError.Value);
			return 0.0;
		}

		/// <summary>
		/// ᜂ compares foi directly. ᜁ and ᜃ are first rendered into a fresh SparseMap by WriteValue
		/// and then compared. Every other kind, ranges included, returns false without comparing.
		/// </summary>
		internal bool MatchesCriteria(ref global::EvalContext.EvalArgs args, ref SparseMap criteria)
		{
			switch (this.ftn())
			{
			case Calc.MatchKind.ᜂ:
				return args.gvh().ᜁ(ref this.foi, ref criteria);
			case Calc.MatchKind.ᜁ:
			case Calc.MatchKind.ᜃ:
			{
				SparseMap text = SparseMap.Empty2;
				this.WriteValue(ref args, ref text);
				return args.gvh().ᜁ(ref text, ref criteria);
			}
			}
			return false;
		}

		/// <summary>
		/// Same dispatch as MatchesCriteria, but it uses the ᜂ comparison of args.gvh() instead of
		/// ᜁ.
		/// </summary>
		internal bool MatchesCriteriaWithin(ref global::EvalContext.EvalArgs args, ref SparseMap criteria)
		{
			switch (this.ftn())
			{
			case Calc.MatchKind.ᜂ:
				return args.gvh().ᜂ(ref this.foi, ref criteria);
			case Calc.MatchKind.ᜁ:
			case Calc.MatchKind.ᜃ:
			{
				SparseMap text = SparseMap.Empty2;
				this.WriteValue(ref args, ref text);
				return args.gvh().ᜂ(ref text, ref criteria);
			}
			}
			return false;
		}

		internal void RecalculateAndRestore(ref global::EvalContext.EvalArgs args)
		{
			// The accumulator's value count is recorded before evaluating, so that values appended
			// during this call can be dropped with DeleteValues when args.gvf() reports true.
			int savedCount = args.gtn.ValueCount();
			Calc.MatchKind kind = this.ftn();
			if (kind == Calc.MatchKind.ᜇ)
			{
				this.ExportRegion(ref args);
				AreaRef area = new AreaRef(args.gsg, args.gsh, args.gsi, args.gsj);
				// TryResume may continue an earlier pass over the same sheet and region. When it
				// succeeds, nothing more is evaluated here.
				if (args.gtn.TryResume(ref args, Calc.Accumulator.AccumulatorMode.ᜁ, this.Sheet, ref area))
				{
					return;
				}
				this.Sheet.ᜂ(ref args);
				if (args.gvf())
				{
					args.gtn.DeleteValues(savedCount);
					// Values are truncated back to the saved count before Begin restarts the
					// accumulator, and Begin receives that same count.
					args.gtn.Begin(ref args, Calc.Accumulator.AccumulatorMode.ᜁ, this.Sheet, ref area, savedCount);
					return;
				}
			}
			else
			{
				// Non-area kinds clear the accumulator mode and then go through the plain WriteTo
				// dispatch.
				args.gtn.ResetMode();
				this.WriteTo(ref args);
				if (args.gvf())
				{
					args.gtn.DeleteValues(savedCount);
				}
			}
		}

		/// <summary>
		/// Pushes the operand's values into args, one branch per kind. The multi-area branch walks
		/// only the first ItemCount items and copies each item's corners into gsg..gsj before
		/// calling the sheet. Kinds with no branch write nothing.
		/// </summary>
		internal void WriteTo(ref global::EvalContext.EvalArgs args)
		{
			Calc.MatchKind kind = this.ftn();
			switch (kind)
			{
			case Calc.MatchKind.ᜅ:
				this.GetRowRange(ref args).ᜂ(ref args);
				return;
			case Calc.MatchKind.ᜇ:
				this.ExportRegion(ref args);
				this.Sheet.ᜂ(ref args);
				return;
			case Calc.MatchKind.ᜆ:
			case Calc.MatchKind.ᜈ:
				this.ExportRegion(ref args);
				this.ArrayView.GetValue(ref args);
				return;
			case Calc.MatchKind.ᜉ:
			case Calc.MatchKind.ᜊ:
				for (int i = 0; i < this.ItemCount; i++)
				{
					args.gsg = this.Items[i].ᜋ();
					args.gsh = this.Items[i].ᜃ();
					args.gsi = this.Items[i].ᜌ();
					args.gsj = this.Items[i].ᜄ();
					this.Sheet.ᜂ(ref args);
				}
				return;
			case Calc.MatchKind.ᜁ:
				args.guv(this.foh);
				return;
			case Calc.MatchKind.ᜋ:
				this.ArrayValue.ᜀ(ref args);
				return;
			case Calc.MatchKind.ᜍ:
				// The vector kinds pass start index 0 and the length reported by ᜃ().
				args.ᜀ(this.RowVector.ᜇ(), 0, this.RowVector.ᜃ());
				return;
			case Calc.MatchKind.ᜌ:
				this.ColumnArray.ᜀ(ref args);
				return;
			case Calc.MatchKind.ᜎ:
				args.ᜀ(this.ColumnVector.ᜇ(), 0, this.ColumnVector.ᜃ());
				return;
			// A true boolean is pushed as the number 1.0; a false one goes through args.ᜰ().
			case Calc.MatchKind.ᜃ:
				if (this.fog)
				{
					args.guv(1.0);
				}
				else
				{
					args.ᜰ();
				}
				return;
			case Calc.MatchKind.ᜂ:
				args.ᜀ(ref this.foi);
				return;
			case Calc.MatchKind.ᜄ:
				args.ᜀ(this.ᜧ());
				// ᜰ is called after ᜧ() only while the accumulator is idle.
				if (args.gtn.IsIdle())
				{
					args.ᜰ();
				}
				return;
			case Calc.MatchKind.ᜀ:
				args.ᜱ();
				return;
			}
		}

		/// <summary>
		/// Mirrors RecalculateAndRestore but evaluates through Sheet.ᜁ and ApplyTo, and derives the
		/// accumulator mode from function.
		/// </summary>
		internal void RecalculateWithMode(ref global::EvalContext.EvalArgs args, int function)
		{
			int savedCount = args.gtn.ValueCount();
			Calc.MatchKind kind = this.ftn();
			if (kind == Calc.MatchKind.ᜇ)
			{
				this.ExportRegion(ref args);
				AreaRef area = new AreaRef(args.gsg, args.gsh, args.gsi, args.gsj);
				Calc.Accumulator.AccumulatorMode mode = Calc.Accumulator.AccumulatorMode.ᜁ;
				// A function value of 4 keeps mode ᜁ; any other value maps to the enum value 2 +
				// function, e.g. function 1 gives 3.
				if (function != 4)
				{
					mode = (Calc.Accumulator.AccumulatorMode)(2 + function);
				}
				if (args.gtn.TryResume(ref args, mode, this.Sheet, ref area))
				{
					return;
				}
				this.Sheet.ᜁ(ref args);
				if (args.gvf())
				{
					args.gtn.DeleteValues(savedCount);
					args.gtn.Begin(ref args, mode, this.Sheet, ref area, savedCount);
					return;
				}
			}
			else
			{
				args.gtn.ResetMode();
				this.ApplyTo(ref args);
				if (args.gvf())
				{
					args.gtn.DeleteValues(savedCount);
				}
			}
		}

		internal void ApplyTo(ref global::EvalContext.EvalArgs args)
		{
			Calc.MatchKind kind = this.ftn();
			switch (kind)
			{
			case Calc.MatchKind.ᜅ:
			{
				CellBlock block = this.GetRowRange(ref args);
				// The saved column must lie inside the block, e.g. a block of length 5 accepts
				// SavedLeft 0 through 4; otherwise nothing is accumulated.
				if (this.SavedLeft <= block.Length() - 1)
				{
					// Once the accumulator reports isDone, the cell is skipped only when the block
					// has a ghi and ghi.eht(SavedLeft) is false.
					if (!args.gtn.isDone || block.ghi == null || block.ghi.eht(this.SavedLeft))
					{
						block.ᜅ(ref args);
					}
				}
				return;
			}
			case Calc.MatchKind.ᜇ:
				this.ExportRegion(ref args);
				this.Sheet.ᜁ(ref args);
				return;
			case Calc.MatchKind.ᜆ:
			case Calc.MatchKind.ᜈ:
				this.ExportRegion(ref args);
				// The view is applied only when its first and last cell refs are the same object;
				// any other view gives #VALUE!.
				if (object.ReferenceEquals(this.ArrayView.GetFirstCellRef(), this.ArrayView.GetLastCellRef()))
				{
					this.ArrayView.SetValue(ref args);
					return;
				}
				args.ᜀ(SpreadsheetGear.ValueError.Value);
				return;
			case Calc.MatchKind.ᜉ:
			case Calc.MatchKind.ᜊ:
				for (int i = 0; i < this.ItemCount; i++)
				{
					args.gsg = this.Items[i].ᜋ();
					args.gsh = this.Items[i].ᜃ();
					args.gsi = this.Items[i].ᜌ();
					args.gsj = this.Items[i].ᜄ();
					this.Sheet.ᜁ(ref args);
				}
				return;
			case Calc.MatchKind.ᜁ:
				args.gtn.Accumulate(this.foh);
				return;
			case Calc.MatchKind.ᜋ:
				this.ArrayValue.ᜁ(ref args);
				return;
			case Calc.MatchKind.ᜍ:
				args.gtn.AccumulateValues(this.RowVector.ᜇ(), 0, this.RowVector.ᜃ());
				return;
			case Calc.MatchKind.ᜌ:
				this.ColumnArray.ᜁ(ref args);
				return;
			case Calc.MatchKind.ᜎ:
				args.gtn.AccumulateValues(this.ColumnVector.ᜇ(), 0, this.ColumnVector.ᜃ());
				return;
			// Unlike WriteTo, ApplyTo turns SparseMap and boolean operands into #VALUE! instead of
			// writing them.
			case Calc.MatchKind.ᜂ:
			case Calc.MatchKind.ᜃ:
				args.ᜀ(SpreadsheetGear.ValueError.Value);
				return;
			case Calc.MatchKind.ᜄ:
				args.ᜀ(this.ᜧ());
				if (args.gtn.IsIdle())
				{
					args.ᜰ();
				}
				return;
			case Calc.MatchKind.ᜀ:
				// The ᜀ kind calls ᜰ here, where WriteTo calls ᜱ.
				args.ᜰ();
				return;
			}
		}

		internal CellBlock GetRowRange(ref global::EvalContext.EvalArgs args)
		{
			// Fetches the block at row SavedTop and column SavedLeft of Sheet through args.grv.
			return args.grv.ᜀ(this.Sheet.ᜟ(this.SavedTop), this.SavedLeft);
		}

		internal CellBlock GetRefErrorRange(ref global::EvalContext.EvalArgs args)
		{
			// Returns a #REF! block built by IWorksheetBase.ᜀ, whatever this operand holds.
			return global::IWorksheetBase.ᜀ(ref args, SpreadsheetGear.ValueError.Ref);
		}

		/// <summary>
		/// Reduces the area to one cell. When args.gvd() is false it intersects with the caller's
		/// column args.ᜌ() and row args.ᜇ(). A single-row area accepts any column inside it, a
		/// single-column area accepts any row inside it, and a single cell always matches; e.g.
		/// area C2:C9 with a caller in row 5 gives C5. With no match, guw() is called and a #VALUE!
		/// block is returned.
		/// </summary>
		internal CellBlock GetIntersection(ref global::EvalContext.EvalArgs args)
		{
			if (!args.gvd())
			{
				int column = args.ᜌ();
				int row = args.ᜇ();
				if (column >= this.FirstColumn && column <= this.LastColumn)
				{
					if (row >= this.FirstRow && row <= this.Bottom)
					{
						return args.grv.ᜀ(this.Sheet.ᜟ(row), column);
					}
					if (this.FirstRow == this.Bottom)
					{
						return args.grv.ᜀ(this.Sheet.ᜟ(this.FirstRow), column);
					}
				}
				else if (row >= this.FirstRow && row <= this.Bottom)
				{
					if (this.FirstColumn == this.LastColumn)
					{
						return args.grv.ᜀ(this.Sheet.ᜟ(row), this.FirstColumn);
					}
				}
				else if (this.FirstColumn == this.LastColumn && this.FirstRow == this.Bottom)
				{
					return args.grv.ᜀ(this.Sheet.ᜟ(this.FirstRow), this.FirstColumn);
				}
				args.guw();
				return global::IWorksheetBase.ᜀ(ref args, SpreadsheetGear.ValueError.Value);
			}
			// When gvd() is true, the cell is found by offsets gry and grz from the top-left
			// corner, and a one-wide dimension stays fixed. E.g. FirstColumn 2, LastColumn 4, gry
			// 1 gives column 3. A target past the last column or row yields #N/A.
			int targetColumn = (this.FirstColumn == this.LastColumn) ? this.FirstColumn : (this.FirstColumn + args.gry);
			int targetRow = (this.FirstRow == this.Bottom) ? this.FirstRow : (this.FirstRow + args.grz);
			if (targetColumn <= this.LastColumn && targetRow <= this.Bottom)
			{
				return args.grv.ᜀ(this.Sheet.ᜟ(targetRow), targetColumn);
			}
			args.guw();
			return global::IWorksheetBase.ᜀ(ref args, SpreadsheetGear.ValueError.NA);
		}

		/// <summary>
		/// Same logic as GetIntersection, except that an offset past the area yields #VALUE!
		/// instead of #N/A.
		/// </summary>
		internal CellBlock GetIntersectionOrValue(ref global::EvalContext.EvalArgs args)
		{
			if (!args.gvd())
			{
				int column = args.ᜌ();
				int row = args.ᜇ();
				if (column >= this.FirstColumn && column <= this.LastColumn)
				{
					if (row >= this.FirstRow && row <= this.Bottom)
					{
						return args.grv.ᜀ(this.Sheet.ᜟ(row), column);
					}
					if (this.FirstRow == this.Bottom)
					{
						return args.grv.ᜀ(this.Sheet.ᜟ(this.FirstRow), column);
					}
				}
				else if (row >= this.FirstRow && row <= this.Bottom)
				{
					if (this.FirstColumn == this.LastColumn)
					{
						return args.grv.ᜀ(this.Sheet.ᜟ(row), this.FirstColumn);
					}
				}
				else if (this.FirstColumn == this.LastColumn && this.FirstRow == this.Bottom)
				{
					return args.grv.ᜀ(this.Sheet.ᜟ(this.FirstRow), this.FirstColumn);
				}
				args.guw();
				return global::IWorksheetBase.ᜀ(ref args, SpreadsheetGear.ValueError.Value);
			}
			int targetColumn = (this.FirstColumn == this.LastColumn) ? this.FirstColumn : (this.FirstColumn + args.gry);
			int targetRow = (this.FirstRow == this.Bottom) ? this.FirstRow : (this.FirstRow + args.grz);
			if (targetColumn <= this.LastColumn && targetRow <= this.Bottom)
			{
				return args.grv.ᜀ(this.Sheet.ᜟ(targetRow), targetColumn);
			}
			args.guw();
			return global::IWorksheetBase.ᜀ(ref args, SpreadsheetGear.ValueError.Value);
		}

		internal int GetLinearIndex()
		{
			// Passes all four area bounds to Sheet.ᜎ.
			return this.Sheet.ᜎ(this.FirstColumn, this.FirstRow, this.LastColumn, this.Bottom);
		}

		/// <summary>
		/// column is relative to the area. E.g. FirstColumn 3 and column 2 query absolute column 5
		/// across FirstRow..Bottom.
		/// </summary>
		internal int ShiftColumnIndex(int column)
		{
			column += this.FirstColumn;
			return this.Sheet.ᜎ(column, this.FirstRow, column, this.Bottom);
		}

		internal CellBlock GetOffsetRange(ref global::EvalContext.EvalArgs args, int columnOffset, int rowOffset)
		{
			// Both offsets are relative to the top-left corner, so (0, 0) addresses FirstColumn,
			// FirstRow.
			return args.grv.ᜀ(this.Sheet.ᜟ(this.FirstRow + rowOffset), this.FirstColumn + columnOffset);
		}

		internal int CountBetween(ref global::EvalContext.EvalArgs args, int columnOffset, int rowOffset)
		{
			// Sheet.ᜥ is queried at the column one past the offset column, and its result is made
			// relative again by subtracting FirstColumn + 1. E.g. FirstColumn 2 and columnOffset 0
			// query column 3; a result of 7 returns 4.
			return this.Sheet.ᜥ(this.FirstColumn + columnOffset + 1, this.FirstRow + rowOffset) - this.FirstColumn - 1;
		}

		internal int FindNextRowBreak(int rowOffset)
		{
			// The scan stops at the lesser of Bottom and Sheet.fgq() - 1.
			int lastRow = System.Math.Min(this.Sheet.fgq() - 1, (int)this.Bottom);
			// Scans the rows after FirstRow + rowOffset and returns the relative offset of the
			// first row whose ᜈ() exceeds FirstColumn. E.g. FirstRow 10, rowOffset 0 and a match
			// at row 13 give 3. With no match the result is 16384.
			for (int row = this.FirstRow + rowOffset + 1; row <= lastRow; row++)
			{
				if (this.FirstColumn < this.Sheet.ᜟ(row).ᜈ())
				{
					return row - this.FirstRow;
				}
			}
			return 16384;
		}

		internal Calc.ArrayResult GetOrCreateArray(ref global::EvalContext.EvalArgs args, int columns, int rows, bool forceNew)
		{
			Calc.ArrayResult array = this.ArrayValue;
			// ArrayValue is reused unless it is null, or ᜋ() is true and forceNew is set or its
			// size differs. In those cases the spare array parked in args.gue is taken, and gue is
			// cleared so no other caller receives the same instance.
			if (array == null || (this.ᜋ() && (forceNew || array.ᜄ() != columns || array.ᜁ() != rows)))
			{
				array = args.gue;
				args.gue = null;
			}
			if (array == null)
			{
				array = new Calc.ArrayResult(columns, rows);
			}
			else if (columns != array.ᜄ() || rows != array.ᜁ())
			{
				array.ᜃ(columns, rows);
			}
			return array;
		}

		internal void SetArray(ref global::EvalContext.EvalArgs args, Calc.ArrayResult array)
		{
			// The operand is always retagged as ᜋ, even when the same array is passed back in.
			base.ᜁ(Calc.MatchKind.ᜋ);
			if (!object.ReferenceEquals(array, this.ArrayValue))
			{
				// The replaced array is parked in args.gue for GetOrCreateArray to reuse. It is
				// parked only when no spare exists or its ᜂ() is at least the spare's.
				if (this.ArrayValue != null && (args.gue == null || this.ArrayValue.ᜂ() >= args.gue.ᜂ()))
				{
					args.gue = this.ArrayValue;
				}
				this.ArrayValue = array;
			}
		}

		/// <summary>
		/// Truth coercion. A number is true when nonzero and a boolean is returned as is. ᜄ passes
		/// ᜧ() to args and returns false, and ᜀ returns false.
		/// </summary>
		internal bool IsTruthy(ref global::EvalContext.EvalArgs args)
		{
			switch (this.ftn())
			{
			case Calc.MatchKind.ᜁ:
				return this.foh != 0.0;
			case Calc.MatchKind.ᜃ:
				return this.fog;
			case Calc.MatchKind.ᜂ:
				return args.ᜁ(ref this.foi);
			case Calc.MatchKind.ᜄ:
				args.ᜀ(this.ᜧ());
				return false;
			case Calc.MatchKind.ᜀ:
				return false;
			case Calc.MatchKind.ᜋ:
			{
				// An array is first narrowed to one element sink by args.ᜀ; when none is returned
				// the result is #N/A and false.
				Calc.IResultSink sink = args.ᜀ(this.ArrayValue);
				if (sink != null)
				{
					return sink.ᜡ(ref args);
				}
				args.ᜀ(SpreadsheetGear.ValueError.NA);
				return false;
			}
			case Calc.MatchKind.ᜍ:
				return args.ᜀ(this.RowVector) != 0.0;
			case Calc.MatchKind.ᜌ:
			{
				Calc.IResultSink sink = args.ᜀ(this.ColumnArray);
				if (sink != null)
				{
					return sink.ᜡ(ref args);
				}
				args.ᜀ(SpreadsheetGear.ValueError.NA);
				return false;
			}
			case Calc.MatchKind.ᜎ:
				return args.ᜀ(this.ColumnVector) != 0.0;
			case Calc.MatchKind.ᜅ:
				return this.GetRowRange(ref args).gho(ref args);
			// ᜆ always reads the #REF! block from GetRefErrorRange, while ᜈ reports #REF!
			// directly.
			case Calc.MatchKind.ᜆ:
				return this.GetRefErrorRange(ref args).gho(ref args);
			case Calc.MatchKind.ᜇ:
				return this.GetIntersection(ref args).gho(ref args);
			case Calc.MatchKind.ᜈ:
				args.ᜀ(SpreadsheetGear.ValueError.Ref);
				return false;
			default:
				args.ᜀ(SpreadsheetGear.ValueError.Value);
				return false;
			}
		}

		/// <summary>
		/// multiCellArea is set only for shapes with more than one column and more than one row, so
		/// a 1xN or Nx1 range leaves it false. Kinds not listed leave both outputs false.
		/// </summary>
		internal void GetMultiCellFlags(ref global::EvalContext.EvalArgs args, out bool multipleAreas, out bool multiCellArea)
		{
			multipleAreas = false;
			multiCellArea = false;
			Calc.MatchKind kind = this.ftn();
			switch (kind)
			{
			case Calc.MatchKind.ᜇ:
			case Calc.MatchKind.ᜈ:
				multiCellArea = this.ftm() > 1 && this.ᜁ() > 1;
				return;
			case Calc.MatchKind.ᜉ:
			case Calc.MatchKind.ᜊ:
				multipleAreas = this.ItemCount > 1;
				// The loop stops at the first area that is two-dimensional in both directions;
				// multipleAreas has already been set from ItemCount.
				for (int i = 0; i < this.ItemCount; i++)
				{
					if (this.Items[i].ᜍ() > 1 && this.Items[i].ᜅ() > 1)
					{
						multiCellArea = true;
						return;
					}
				}
				return;
			case Calc.MatchKind.ᜋ:
			case Calc.MatchKind.ᜌ:
			case Calc.MatchKind.ᜍ:
			case Calc.MatchKind.ᜎ:
			{
				int columns = 0;
				int rows = 0;
				this.ᜀ(ref columns, ref rows);
				multiCellArea = columns > 1 && rows > 1;
				return;
			}
			}
		}

		/// <summary>
		/// Prepares one slot per area for ᜉ and one slot otherwise, then evaluates each slot by
		/// temporarily pointing ArrayValue at the slot's array so results land there. After each
		/// slot the kind and the original ArrayValue are restored. Cell totals are capped at limit.
		/// </summary>
		internal void EvaluateSlots(ref global::EvalContext.EvalArgs args, EvaluationSlot.SlotCollection slots, bool flag, int limit)
		{
			Calc.MatchKind kind = this.fom();
			Calc.ArrayResult savedArray = this.ArrayValue;
			int slotCount = (kind == Calc.MatchKind.ᜉ) ? this.ItemCount : 1;
			slots.ᜀ(slotCount);
			System.Collections.Generic.List<EvaluationSlot> list = slots.ᜐ();
			int total = 0;
			for (int i = 0; i < slotCount && total < limit; i++)
			{
				EvaluationSlot slot = list[i];
				slot.ᜃ();
				this.ArrayValue = slot.ᜀ();
				Calc.MatchKind current = this.ftn();
				switch (current)
				{
				case Calc.MatchKind.ᜇ:
					this.ExportRegion(ref args);
					this.Sheet.ᜀ(ref args, this, slot, flag);
					break;
				case Calc.MatchKind.ᜉ:
				case Calc.MatchKind.ᜊ:
				{
					AreaRef area;
					this.GetRegion(out area, i);
					args.gsg = area.ᜋ();
					args.gsi = area.ᜌ();
					args.gsh = area.ᜃ();
					args.gsj = area.ᜄ();
					this.Sheet.ᜀ(ref args, this, slot, flag);
					break;
				}
				case Calc.MatchKind.ᜅ:
					// The single saved cell becomes a one-cell region by setting all four
					// coordinates to it.
					args.gsg = (args.gsi = this.SavedLeft);
					args.gsj = (args.gsh = this.SavedTop);
					this.Sheet.ᜀ(ref args, this, slot, flag);
					break;
				case Calc.MatchKind.ᜋ:
					// At this point ArrayValue is the slot's array, so the operand's own array is
					// copied into the slot.
					this.ArrayValue.ᜁ(savedArray);
					break;
				default:
					this.ApplyValue(ref args, false);
					break;
				}
				// When ᜪ() holds, the slot's content is replaced by a 1x1 array holding ᜧ().
				if (this.ᜪ())
				{
					this.ArrayValue.ᜃ(1, 1);
					this.ArrayValue.ᜀ(0).ᜃ(this.ᜧ());
					slot.ᜃ();
				}
				// A slot that would overrun limit is trimmed along its longer dimension. E.g.
				// limit 10, total 4, and ᜃ() giving 12 for a 3-column, 4-row slot gives rows = 6 /
				// 3 = 2.
				if (total + this.ArrayValue.ᜃ() > limit)
				{
					int columns = this.ArrayValue.ᜄ();
					int rows = this.ArrayValue.ᜁ();
					if (columns >= rows)
					{
						columns = (limit - total) / rows;
					}
					else
					{
						rows = (limit - total) / columns;
					}
					this.ArrayValue.ᜀ(0, 0, columns, rows);
					// Every later slot is emptied to 0x0. The pre-increment leaves i at slotCount,
					// which also ends the outer loop.
					while (++i < slotCount)
					{
						list[i].ᜀ().ᜃ(0, 0);
					}
				}
				total += this.ArrayValue.ᜃ();
				// The kind is restored because ApplyValue may have retagged the operand, e.g. from
				// ᜌ to ᜋ.
				base.ᜁ(kind);
				this.ArrayValue = savedArray;
			}
			slots.ᜁ(total);
		}

		/// <summary>
		/// Leaves an array operand tagged ᜌ, with ColumnArray aliasing ArrayValue. An operand
		/// already tagged ᜌ is untouched. Other kinds are converted by ApplyValue first and aliased
		/// only if that leaves the kind at ᜋ.
		/// </summary>
		internal void CommitArray(ref global::EvalContext.EvalArgs args, bool combineAreas)
		{
			Calc.MatchKind kind = this.ftn();
			if (kind == Calc.MatchKind.ᜋ)
			{
				this.ColumnArray = this.ArrayValue;
				base.ᜁ(Calc.MatchKind.ᜌ);
				return;
			}
			if (kind != Calc.MatchKind.ᜌ)
			{
				this.ApplyValue(ref args, combineAreas);
				if (this.fom() == Calc.MatchKind.ᜋ)
				{
					this.ColumnArray = this.ArrayValue;
					base.ᜁ(Calc.MatchKind.ᜌ);
					return;
				}
			}
		}

		/// <summary>
		/// Vector counterpart of CommitArray: ColumnVector is made to alias RowVector. ᜎ is left as
		/// it is, and other kinds are first converted strictly through ApplyWithSpill.
		/// </summary>
		internal void CommitSeries(ref global::EvalContext.EvalArgs args)
		{
			Calc.MatchKind kind = this.ftn();
			if (kind == Calc.MatchKind.ᜍ)
			{
				this.ColumnVector = this.RowVector;
				return;
			}
			if (kind == Calc.MatchKind.ᜎ)
			{
				return;
			}
			this.ApplyWithSpill(ref args);
			this.ColumnVector = this.RowVector;
		}

		/// <summary>
		/// Materializes the operand as an ArrayResult through GetOrCreateRowArray. Scalars become a
		/// 1x1 array holding the value at (0, 0). Kinds without a branch, and multi-area cases that
		/// cannot be combined, fall through to the #VALUE! at the end.
		/// </summary>
		internal void ApplyValue(ref global::EvalContext.EvalArgs args, bool combineAreas)
		{
			Calc.MatchKind kind = this.ftn();
			switch (kind)
			{
			case Calc.MatchKind.ᜁ:
				this.GetOrCreateRowArray(1, 1).ᜁ(0, 0).ᜁ(this.foh);
				return;
			case Calc.MatchKind.ᜄ:
				args.ᜀ(this.ᜧ());
				return;
			case Calc.MatchKind.ᜂ:
				this.GetOrCreateRowArray(1, 1).ᜁ(0, 0).ᜂ(ref this.foi);
				return;
			case Calc.MatchKind.ᜃ:
				this.GetOrCreateRowArray(1, 1).ᜁ(0, 0).ᜃ(this.fog);
				return;
			case Calc.MatchKind.ᜀ:
				this.GetOrCreateRowArray(1, 1).ᜁ(0, 0).foq();
				return;
			case Calc.MatchKind.ᜍ:
				this.GetOrCreateRowArray(this.RowVector.ᜉ(), this.RowVector.ᜁ()).ᜀ(ref args, this.RowVector);
				return;
			case Calc.MatchKind.ᜌ:
				// No copy is needed when ColumnArray is already ArrayValue; either way the kind
				// becomes ᜋ.
				if (!object.ReferenceEquals(this.ColumnArray, this.ArrayValue))
				{
					this.GetOrCreateRowArray(this.ColumnArray.ᜄ(), this.ColumnArray.ᜁ()).ᜁ(this.ColumnArray);
				}
				base.ᜁ(Calc.MatchKind.ᜋ);
				return;
			case Calc.MatchKind.ᜎ:
				this.GetOrCreateRowArray(this.ColumnVector.ᜉ(), this.ColumnVector.ᜁ()).ᜀ(ref args, this.ColumnVector);
				return;
			case Calc.MatchKind.ᜅ:
			{
				CellBlock block = this.GetRowRange(ref args);
				Calc.IResultSink target = this.GetOrCreateRowArray(1, 1).ᜁ(0, 0);
				block.ᜁ(ref args, target);
				return;
			}
			case Calc.MatchKind.ᜆ:
			{
				CellBlock block = this.GetRefErrorRange(ref args);
				Calc.IResultSink target = this.GetOrCreateRowArray(1, 1).ᜁ(0, 0);
				block.ᜁ(ref args, target);
				return;
			}
			case Calc.MatchKind.ᜇ:
				this.ExportRegion(ref args);
				this.Sheet.ᜁ(ref args, this);
				return;
			case Calc.MatchKind.ᜈ:
				this.ExportRegion(ref args);
				this.ArrayView.FormatValue(ref args, this);
				return;
			// Multiple areas are stacked into one array only if the first area is at most 2
			// columns wide or 2 rows tall. A wider-or-square first area stacks side by side,
			// summing columns and requiring equal row counts; otherwise areas stack vertically
			// with equal column counts. E.g. a 3x1 area then a 4x1 area give a 7x1 array, with the
			// second written at columnOffset 3.
			case Calc.MatchKind.ᜉ:
				if (combineAreas)
				{
					int columns = this.Items[0].ᜍ();
					int rows = this.Items[0].ᜅ();
					if (columns <= 2 || rows <= 2)
					{
						bool stackColumns = columns >= rows;
						int total = stackColumns ? columns : rows;
						bool consistent = true;
						for (int i = 1; i < this.ItemCount && consistent; i++)
						{
							if (stackColumns)
							{
								total += this.Items[i].ᜍ();
								consistent = rows == this.Items[i].ᜅ();
							}
							else
							{
								total += this.Items[i].ᜅ();
								consistent = columns == this.Items[i].ᜍ();
							}
						}
						if (consistent)
						{
							if (stackColumns)
							{
								this.GetOrCreateRowArray(total, rows);
							}
							else
							{
								this.GetOrCreateRowArray(columns, total);
							}
							int columnOffset = 0;
							int rowOffset = 0;
							for (int j = 0; j < this.ItemCount; j++)
							{
								args.gsg = this.Items[j].ᜋ();
								args.gsi = this.Items[j].ᜌ();
								// Each area's own width and height are recomputed from its corners
								// so the write offset advances by exactly that area.
								columns = args.gsi - args.gsg + 1;
								args.gsh = this.Items[j].ᜃ();
								args.gsj = this.Items[j].ᜄ();
								rows = args.gsj - args.gsh + 1;
								this.Sheet.ᜀ(ref args, this.ArrayValue, columnOffset, rowOffset);
								if (stackColumns)
								{
									columnOffset += columns;
								}
								else
								{
									rowOffset += rows;
								}
							}
							return;
						}
					}
				}
				break;
			case Calc.MatchKind.ᜋ:
				return;
			}
			base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
		}

		/// <summary>
		/// Strict variant of ApplyCellValue.
		/// </summary>
		internal void ApplyWithSpill(ref global::EvalContext.EvalArgs args)
		{
			this.ApplyCellValue(ref args, true);
		}

		/// <summary>
		/// Materializes the operand as a RawValues vector through GetOrCreateRowVector. args.gtt is
		/// set to strict for the duration and restored at the end; every case breaks rather than
		/// returns so the restore always runs.
		/// </summary>
		internal void ApplyCellValue(ref global::EvalContext.EvalArgs args, bool strict)
		{
			bool savedStrict = args.gtt;
			args.gtt = strict;
			Calc.MatchKind kind = this.ftn();
			switch (kind)
			{
			case Calc.MatchKind.ᜁ:
				this.GetOrCreateRowVector(1, 1).ᜀ(0, 0, this.foh);
				break;
			case Calc.MatchKind.ᜄ:
				args.ᜀ(this.ᜧ());
				break;
			case Calc.MatchKind.ᜀ:
			case Calc.MatchKind.ᜂ:
			case Calc.MatchKind.ᜃ:
				// In strict mode ᜀ, ᜂ and ᜃ become #VALUE!; otherwise they become a single 0.0.
				if (strict)
				{
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
				}
				else
				{
					this.GetOrCreateRowVector(1, 1).ᜀ(0, 0, 0.0);
				}
				break;
			case Calc.MatchKind.ᜋ:
				this.ArrayValue.ᜁ(ref args, this.GetOrCreateRowVector(this.ArrayValue.ᜄ(), this.ArrayValue.ᜁ()));
				break;
			case Calc.MatchKind.ᜌ:
				this.ColumnArray.ᜁ(ref args, this.GetOrCreateRowVector(this.ColumnArray.ᜄ(), this.ColumnArray.ᜁ()));
				break;
			case Calc.MatchKind.ᜍ:
				break;
			case Calc.MatchKind.ᜎ:
				// When ColumnVector already is RowVector, only the kind is retagged and no data is
				// copied.
				if (!object.ReferenceEquals(this.ColumnVector, this.RowVector))
				{
					this.GetOrCreateRowVector(this.ColumnVector.ᜉ(), this.ColumnVector.ᜁ()).ᜁ(this.ColumnVector);
				}
				else
				{
					base.ᜁ(Calc.MatchKind.ᜍ);
				}
				break;
			case Calc.MatchKind.ᜅ:
				this.GetRowRange(ref args).ᜁ(ref args, this.GetOrCreateRowVector(1, 1).ᜇ(), 0);
				break;
			case Calc.MatchKind.ᜆ:
				this.GetRefErrorRange(ref args).ᜁ(ref args, this.GetOrCreateRowVector(1, 1).ᜇ(), 0);
				break;
			case Calc.MatchKind.ᜇ:
				this.ExportRegion(ref args);
				// The vector size comes from the inclusive bounds, e.g. columns 2..4 and rows 5..5
				// give 3 by 1.
				this.Sheet.ᜀ(ref args, this.GetOrCreateRowVector(this.LastColumn - this.FirstColumn + 1, this.Bottom - this.FirstRow + 1));
				break;
			case Calc.MatchKind.ᜈ:
				this.ExportRegion(ref args);
				this.ArrayView.GetValueFormatted(ref args, this.GetOrCreateRowVector(this.LastColumn - this.FirstColumn + 1, this.Bottom - this.FirstRow + 1));
				break;
			default:
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
				break;
			}
			args.gtt = savedStrict;
		}

		/// <summary>
		/// Numeric coercion parallel to IsTruthy. A boolean gives 1 or 0 and ᜀ gives 0. The ᜄ,
		/// #REF! and #VALUE! cases report to args and return 0.
		/// </summary>
		internal double GetNumberValue(ref global::EvalContext.EvalArgs args)
		{
			Calc.MatchKind kind = this.ftn();
			switch (kind)
			{
			case Calc.MatchKind.ᜁ:
				return this.foh;
			case Calc.MatchKind.ᜃ:
				if (!this.fog)
				{
					return 0.0;
				}
				return 1.0;
			case Calc.MatchKind.ᜂ:
				return args.ᜂ(ref this.foi);
			case Calc.MatchKind.ᜄ:
				args.ᜀ(this.ᜧ());
				return 0.0;
			case Calc.MatchKind.ᜀ:
				return 0.0;
			case Calc.MatchKind.ᜋ:
			{
				Calc.IResultSink sink = args.ᜀ(this.ArrayValue);
				if (sink != null)
				{
					return sink.ᜢ(ref args);
				}
				args.ᜀ(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			case Calc.MatchKind.ᜍ:
				return args.ᜀ(this.RowVector);
			case Calc.MatchKind.ᜌ:
			{
				Calc.IResultSink sink = args.ᜀ(this.ColumnArray);
				if (sink != null)
				{
					return sink.ᜢ(ref args);
				}
				args.ᜀ(SpreadsheetGear.ValueError.NA);
				return 0.0;
			}
			case Calc.MatchKind.ᜎ:
				return args.ᜀ(this.ColumnVector);
			case Calc.MatchKind.ᜅ:
				return this.GetRowRange(ref args).ghp(ref args);
			case Calc.MatchKind.ᜆ:
				return this.GetRefErrorRange(ref args).ghp(ref args);
			case Calc.MatchKind.ᜇ:
				return this.GetIntersection(ref args).ghp(ref args);
			case Calc.MatchKind.ᜈ:
				args.ᜀ(SpreadsheetGear.ValueError.Ref);
				return 0.0;
			default:
				args.ᜀ(SpreadsheetGear.ValueError.Value);
				return 0.0;
			}
		}

		/// <summary>
		/// Writes the first column, first row, last column and last row into gsg, gsh, gsi and gsj,
		/// in that order of meaning, which the sheet calls read as their region.
		/// </summary>
		internal void ExportRegion(ref global::EvalContext.EvalArgs args)
		{
			args.gsg = this.FirstColumn;
			args.gsh = this.FirstRow;
			args.gsi = this.LastColumn;
			args.gsj = this.Bottom;
		}

		internal void GetSheetForRange(ref global::EvalContext.EvalArgs args, out global::IWorksheetBase sheet)
		{
			// Only the ᜇ kind, read through fom(), yields a sheet; every other kind reports
			// #VALUE! and outputs null, which callers must check.
			if (this.fom() != Calc.MatchKind.ᜇ)
			{
				args.ᜀ(SpreadsheetGear.ValueError.Value);
				sheet = null;
				return;
			}
			args.gsg = this.FirstColumn;
			args.gsh = this.FirstRow;
			args.gsi = this.LastColumn;
			args.gsj = this.Bottom;
			sheet = this.Sheet;
		}

		internal void GetRegion(out AreaRef area, int index)
		{
			Calc.MatchKind kind = this.ftn();
			// The single-area kinds return their own bounds and ignore index; multi-area kinds
			// return Items[index]; any other kind gets a default AreaRef.
			if (kind == Calc.MatchKind.ᜇ || kind == Calc.MatchKind.ᜈ)
			{
				area = new AreaRef(this.FirstColumn, (int)this.FirstRow, this.LastColumn, (int)this.Bottom);
				return;
			}
			if (kind == Calc.MatchKind.ᜉ || kind == Calc.MatchKind.ᜊ)
			{
				area = this.Items[index];
				return;
			}
			area = default(AreaRef);
		}

		internal bool TryGetSpillPosition(ref global::EvalContext.EvalArgs args, ref int column, ref int row)
		{
			Calc.MatchKind kind = this.ftn();
			// Short-circuiting means ArrayView is consulted only for ᜆ and ᜈ; for other kinds
			// column and row are left unchanged and the result is false.
			return (kind == Calc.MatchKind.ᜆ || kind == Calc.MatchKind.ᜈ) && this.ArrayView.TryGetIndices(ref args, ref column, ref row);
		}
	}
}
