/*
 * Stores a possibly disjoint set of cells as row bands, each band holding runs of columns, and
 * provides set operations on it: adding and removing rectangles, union, difference, intersection,
 * containment and overlap tests, and conversion to and from address strings. Most rectangle
 * operations walk the rows band by band. FindBand or Contains positions the RowBands cursor on the
 * band at a row, the band's ColumnRuns is then inspected through currentBand, and the walk resumes
 * at the row after that band. When a band only partly overlaps the requested rows, AddRange and
 * RemoveRange split it by copying its runs and setting only the overlapping rows. AreaEnumerator
 * reads the same currentBand and currentSpan cursor that these lookups move.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SpreadsheetGear;

	/// <summary>
	/// Specifies a 2 dimensional set of cells which may or may not be contiguous.
	/// </summary>
	internal class AreaSet
	{
		#region Constants
		internal const int DefaultDepth = 4;
		internal const int MaxPosition = int.MaxValue - 1;
		#endregion

		#region Instance Fields
		/// <summary>
		/// Row bands, each carrying a ColumnRuns of covered columns; also serves as the cursor that
		/// lookups and AreaEnumerator read through currentBand.
		/// </summary>
		RowBands _ranges;  // maintains consolidated rows and columns
		/// <summary>
		/// Column limit given to each new ColumnRuns in AddRange, tested by IsFullWidth, and
		/// carried over by CopyFrom and IntersectWith.
		/// </summary>
		int _maxColCount;  // # of columns where this set of ranges fits
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="maxRowCount">Maximum number of rows that this range set can contain.</param>
		/// <param name="maxColumnCount">Maximum number of columns that this range set can contain.</param>
		internal AreaSet(int maxRowCount, int maxColumnCount)
		{
			_maxColCount = maxColumnCount;
			// An empty run set sized to the column limit is given to the row bands together with
			// the row limit.
			ColumnRuns tail = default(ColumnRuns);
			tail.Initialize(false, maxColumnCount);
			_ranges.Initialize(tail, maxRowCount);
		}
		#endregion

		#region Instance Properties
		internal bool IsEmpty { get { return _ranges.GetCount() == 0; } }
		/// <summary>
		/// Only a column limit of exactly 16383 counts. GetCurrentArea uses it to decide which
		/// bounds become the first and third Area arguments. Sets built by SelectOverlapping,
		/// SelectWithin and MatchesRanges use 1048575 columns, so this is false for them.
		/// </summary>
		internal bool IsFullWidth { get { return _maxColCount == 16383; } }
		#endregion

		/// <summary>
		/// Number of areas in this set which pass the selected test.
		/// </summary>
		internal int CountMatching(bool bNoEmptyCells)
		{
			int n = 0;
			AreaEnumerator ire = new AreaEnumerator(this);
			while (ire.MoveNext())
			{
				Area irc;
				ire.GetCurrentArea(out irc);
				// The flag picks which Area test decides whether an enumerated area is counted.
				if (bNoEmptyCells ? irc.IsNotEmpty() : irc.IsValid())
					n++;
			}

			return n;
		}

		#region Instance Methods

		/// <summary>
		/// Add the range iRow0/iCol0 to iRow1/iCol1 to this set.
		/// </summary>
		internal void AddRange(int iRow0, int iCol0, int iRow1, int iCol1)
		{
			// Each pass handles the band or gap that FindBand reports at iRow0 and then resumes
			// after it; when iRow0 > iRow1 nothing changes.
			while (iRow0 <= iRow1)
			{
				int rs, re;
				bool bHasRow = _ranges.FindBand(iRow0, out rs, out re);
				bool bClipped = false;

				// The reported extent is clipped to the requested rows; bClipped records that the
				// band reaches outside them, so it must be split rather than edited in place.
				if (rs < iRow0)
				{
					rs = iRow0;
					bClipped = true;
				}

				if (re > iRow1)
				{
					re = iRow1;
					bClipped = true;
				}

				// Rows in no band get a fresh ColumnRuns holding only iCol0..iCol1.
				if (bHasRow)
				{
					int cs, ce;
					bool bInfCol;
					// FindRun reports the run or gap at iCol0; bInfCol tells whether iCol0 lies in
					// a run.
					_ranges.currentBand.columns.FindRun(iCol0, out cs, out ce, out bInfCol);

					// If the column doesn't exist or cs/ce aren't large enough...
					if (!bInfCol || (cs > iCol0 || iCol1 > ce))
					{
						// Example: band rows 2..9 with columns 0..3, then AddRange(5, 2, 7, 6).
						// Rows clip to 5..7 and the run 0..3 does not reach column 6. A copy of
						// the runs is widened to 0..6 and set on rows 5..7 only, so rows 2..4 and
						// 8..9 keep their old runs.
						if (bClipped)
						{
							ColumnRuns ranges = default(ColumnRuns);
							ranges.CopyFrom(ref _ranges.currentBand.columns);
							ranges.SetRange(iCol0, iCol1, true);
							_ranges.SetRows(rs, re, ranges);
						}
						else
						{
							_ranges.currentBand.columns.SetRange(iCol0, iCol1, true);
							// The unclipped path edits the band in place and then calls Normalize;
							// the split path goes through SetRows instead.
							_ranges.Normalize();
						}
					}
				}
				else
					_ranges.SetRows(rs, re, new ColumnRuns(false, _maxColCount, iCol0, iCol1, true));

				// re is the clipped band or gap end, so the next pass starts on the first row not
				// yet handled.
				iRow0 = re + 1;
			}
		}
		
		/// <summary>
		/// Add an area to this set.
		/// </summary>
		internal void AddArea(Area ir) { AddRange(ir.GetFirstRow(), ir.GetFirstColumn(), ir.GetLastRow(), ir.GetLastColumn()); }

		/// <summary>
		/// Add a range with rows and columns swapped.
		/// </summary>
		internal void AddRangeTransposed(int iRow0, int iCol0, int iRow1, int iCol1)
		{
			// Swapping the argument pairs makes the column span the row span and vice versa.
			AddRange(iCol0, iRow0, iCol1, iRow1);
		}

		/// <summary>
		/// Add an area with rows and columns swapped.
		/// </summary>
		internal void AddAreaTransposed(Area ir) { AddRange(ir.GetFirstColumn(), ir.GetFirstRow(), ir.GetLastColumn(), ir.GetLastRow()); }

		/// <summary>
		/// Parse a space separated list of addresses and add each of them to this set.
		/// </summary>
		internal void ParseAddressList(CalculationJob row_list, ParserContext ws, string ranges, ref int left, ref int top, bool append)
		{
			int start = 0;
			bool ff = true;
			while (start < ranges.Length)
			{
				// The job's scratch buffer is reused for every token, so it is emptied before each
				// one.
				row_list.scratchBuffer.SetLength(0);
				Area rc;
				ReferenceParser _formula;
				do
				{
					// Characters are copied up to the next space or the end of the string; the
					// space itself is consumed and not copied.
					char c = ranges[start++];
					if (c == ' ')
						break;
					
					row_list.scratchBuffer.Append(c);
				} while (start != ranges.Length);
				_formula = new ReferenceParser(ws, row_list.scratchBuffer);
				// Each token must parse as an A1 area; otherwise ThrowCorruptStream is called on
				// the job.
				if (_formula.TryParseArea(0, 0, out rc, ReferenceStyle.A1, false, false))
				{
					AddArea(rc);

					// The first area always sets left and top. Later areas can lower them only
					// when append is false, so with append true the corner stays at the first
					// area's first column and row.
					if (ff)
					{
						left = rc.GetFirstColumn();
						top = rc.GetFirstRow();
						ff = false;
					}
					else if (!append)
					{
						if (rc.GetFirstColumn() < left) left = rc.GetFirstColumn();
						if (rc.GetFirstRow() < top) top = rc.GetFirstRow();
					}
				}
				else row_list.ThrowCorruptStream();
			}
		}
		
		/// <summary>
		/// Write the addresses of this set and return the smallest column and row.
		/// </summary>
		/// <param name="irc"></param>
		/// <param name="left"></param>
		/// <param name="top"></param>
		internal void GetMinCorner(AreaWriter irc, out int left, out int top)
		{
			// Areas are written space separated through the AreaWriter. left and top become the
			// smallest first column and first row, and stay 0 when there are no areas.
			AreaEnumerator ire = new AreaEnumerator(this);
			CalculationJob sheets = irc.GetOwner().GetCalculationJob();
			bool ff = true;

			left = 0;
			top = 0;
			while (ire.MoveNext())
			{
				Area r;
				ire.GetCurrentArea(out r);
				if (ff)
				{
					left = r.GetFirstColumn();
					top = r.GetFirstRow();
					ff = false;
				}
				else
				{
					if (r.GetFirstColumn() < left) left = r.GetFirstColumn();
					if (r.GetFirstRow() < top) top = r.GetFirstRow();
					irc.GetWriter().WriteString(" ");
				}
				// GetAddressPart is given columns before rows.
				irc.Write(sheets.GetAddressPart(r.GetFirstColumn(), r.GetFirstRow(), r.GetLastColumn(), r.GetLastRow()));
			}
		}
		
		/// <summary>
		/// The compiler removes calls to this method unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		internal void CheckInvariants(AreaSet shouldMatch)
		{
		}
		
		/// <summary>
		/// Combine this range with other.
		/// </summary>
		/// <param name="rangeSet"></param>
		internal void UnionWith(AreaSet rangeSet) { _ranges.UnionWith(ref rangeSet._ranges); }

		/// <summary>
		/// Adds each area of the range in index order; AddRangesTransposed does the same with rows
		/// and columns swapped.
		/// </summary>
		internal void AddRanges(SheetObject.RangeCore ranges)
		{
			for (int n = ranges.AreaCount, i = 0; i < n; i++) AddArea(ranges.GetArea(i));
		}

		internal void AddRangesTransposed(SheetObject.RangeCore ranges)
		{
			for (int n = ranges.AreaCount, i = 0; i < n; i++) AddAreaTransposed(ranges.GetArea(i));
		}

		/// <summary>
		/// Clear this range.
		/// </summary>
		internal void Clear() { _ranges.Clear(); }

		/// <summary>
		/// Does this contain the position iRow/iCol?
		/// </summary>
		/// <param name="iRow"></param>
		/// <param name="iCol"></param>
		/// <returns></returns>
		internal bool ContainsCell(int iRow, int iCol)
		{
			// Contains positions currentBand on the band holding iRow. The && keeps the column
			// test from running when the row is in no band.
			return _ranges.Contains(iRow) && _ranges.currentBand.columns.Contains(iCol);
		}

		internal bool ContainsRange(int iRow0, int iCol0, int iRow1, int iCol1)
		{
			// Each band holding iRow0 must have one run spanning all of iCol0..iCol1, and the walk
			// then jumps past that band. An empty row span returns true.
			while (iRow0 <= iRow1)
			{
				if (_ranges.Contains(iRow0) &&
					_ranges.currentBand.columns.Contains(iCol0) &&
					(_ranges.currentBand.columns.currentSpan.GetStart() <= iCol0 && _ranges.currentBand.columns.currentSpan.GetEnd() >= iCol1))

					iRow0 = _ranges.currentBand.GetEnd() + 1;
				else
					return false;
			}
			return true;
		}

		internal bool ContainsArea(Area irc)
		{
			return ContainsRange(irc.GetFirstRow(), irc.GetFirstColumn(), irc.GetLastRow(), irc.GetLastColumn());
		}
		
		internal bool ContainsAllRanges(SheetObject.RangeCore ranges)
		{
			// True only when every area is contained, so an empty list gives true.
			for (int n = ranges.AreaCount, i = 0; i < n; i++)
				if (!ContainsArea(ranges.GetArea(i))) return false;
			return true;
		}

		/// <summary>
		/// Remove a range of ranges from this range.
		/// </summary>
		/// <param name="rangeSet"></param>
		internal void ExceptWith(AreaSet rangeSet) { _ranges.ExceptWith(ref rangeSet._ranges); }

		/// <summary>
		/// Copy another range into this range.
		/// </summary>
		/// <param name="rangeSet"></param>
		internal void CopyFrom(AreaSet rangeSet)
		{
			// The column limit is copied along with the bands.
			_maxColCount = rangeSet._maxColCount;
			_ranges.CopyFrom(ref rangeSet._ranges);
		}

		internal void TileFrom(AreaSet rs, int row0, int col0, int row1, int col1, int firstRow, int firstCol, int rowLimit, int colLimit, int maxRowCount, int maxColumnCount)
		{
			int vrows, vcols;
			
			// The tile step is the size of the source block; for example, rows 3..5 give vrows 3.
			vrows = row1 - row0 + 1;
			vcols = col1 - col0 + 1;
			AreaSet rs2 = new AreaSet(maxRowCount, maxColumnCount);
			
			for (int i = firstRow; i <= rowLimit;)
			{
				for (int j = firstCol; j <= colLimit;)
				{
					// rs2 is cleared and refilled on each tile with the part of rs inside the
					// source block.
					rs2.PasteRange(rs, row0, col0, row1, col1, true);

					rs2.AddCell(i - row0, j - col0);
					
					// A one-row block is stretched by ProtectRow, and the row step becomes the
					// whole span, so the outer loop runs once. With firstRow 10 and rowLimit 19,
					// vrows becomes 10, and i goes from 10 to 20, which ends the loop. The
					// one-column case does the same for j.
					if (row0 == row1)
					{
						rs2.ProtectRow(rowLimit - firstRow);
						vrows = rowLimit - firstRow + 1;
					}
					
					if (col0 == col1)
					{
						rs2.ProtectCol(colLimit - firstCol);
						vcols = colLimit - firstCol + 1;
					}

					// Each tile's cells are merged into this set.
					this.UnionWith(rs2);

					j += vcols;
				}
				
				i += vrows;
			}
		}

		private void ProtectRow(int rows)
		{
			_ranges.ExtendRows(rows);
		}

		private void ProtectCol(int cols)
		{
			_ranges.ExtendColumns(cols);
		}

		internal AreaSet SelectOverlapping(int row0, int col0, int row1, int col1, int rows, int cols)
		{
			// The result set has 16383 rows and 1048575 columns; every area passing Overlaps is
			// added whole.
			AreaSet ranges = new AreaSet(16383, 1048575);
			AreaEnumerator ire = new AreaEnumerator(this);
			while (ire.MoveNext())
			{
				Area irc;
				ire.GetCurrentArea(out irc);

				if (irc.Overlaps(row0, col0, row1, col1, rows, cols))
				{
					ranges.AddArea(irc);
				}
			}
			
			return ranges;
		}

		internal bool IsEqualTo(AreaSet ranges)
		{
			// Band counts must match before the sets are compared band by band, in order, through
			// GetIndex.
			int n = _ranges.GetCount();
			if (n != ranges._ranges.GetCount())
				return false;

			for (int i = 0; i < n; i++)
				if (!_ranges.GetBands()[_ranges.GetIndex(i)].IsEqualTo(ref ranges._ranges.GetBands()[ranges._ranges.GetIndex(i)]))
					return false;

			return true;
		}

		internal bool MatchesRanges(SheetObject.RangeCore oArea2)
		{
			// When GetAreas returns null, GetArea(0) is the only area checked. It matches only
			// when this set is one band with one run and both have exactly that area's bounds.
			Area[] arrIRangeSpecs = oArea2.GetAreas();
			if (arrIRangeSpecs == null)
			{
				if (_ranges.GetCount() != 1)
					return false;

				RowBands.RowBand r1 = _ranges.GetBands()[_ranges.GetIndex(0)];
				Area r = oArea2.GetArea(0);
				if (r1.GetStart() != r.GetFirstRow() || r1.GetEnd() != r.GetLastRow() || r1.columns.GetCount() != 1)
					return false;

				ColumnRuns.RunSpan span = r1.columns.GetSpans()[r1.columns.GetIndex(0)];
				return span.GetStart() == r.GetFirstColumn() && span.GetEnd() == r.GetLastColumn();
			}
			else
			{
				// Otherwise the areas are added through AddRange, the same path that fills this
				// set, and the two sets are then compared.
				AreaSet _outerNAreas = new AreaSet(16383, 1048575);
				for (int i = 0; i < arrIRangeSpecs.Length; i++)
				{
					Area irc = arrIRangeSpecs[i];
					_outerNAreas.AddRange(irc.GetFirstRow(), irc.GetFirstColumn(), irc.GetLastRow(), irc.GetLastColumn());
				}
				
				return _outerNAreas.IsEqualTo(this);
			}
		}

		internal int FindFirstGap(int iStart, int iLimit, int cmpFirst)
		{
			int x, y;
			ColumnRuns cols;
			// When row cmpFirst is in a band, its runs are walked from iStart, jumping past each
			// run that covers the position. For example, runs 2..5 and 8..9 with iStart 3 and
			// iLimit 9 return 6. If no column is uncovered, or the row is in no band, the result
			// is iLimit + 1.
			if (_ranges.FindBand(cmpFirst, out x, out y, out cols))
			{
				while (iStart <= iLimit)
				{
					if (!cols.FindRun(iStart, out x, out y))
						return iStart;
					iStart = y + 1;
				}
			}
			
			return iLimit + 1;
		}

		internal void GetExtent(ref Area irc)
		{
			// Expects at least one band: the first band's start and the last band's end become the
			// row bounds.
			RowBands.RowBand[] rows = _ranges.GetBands();
			int row0 = rows[_ranges.GetIndex(0)].GetStart();
			int row1 = rows[_ranges.GetIndex(_ranges.GetCount() - 1)].GetEnd();
			
			// Column bounds start at 1048575 and 0 and are narrowed by each band's first run start
			// and last run end.
			int col0 = 1048575;
			int col1 = 0;
			
			for (int i = 0; i < _ranges.GetCount(); i++)
			{
				int n = _ranges.GetIndex(i);
				int c = rows[n].columns.GetCount();
				col0 = Math.Min(col0, rows[n].columns.GetSpans()[rows[n].columns.GetIndex(0)].GetStart());
				col1 = Math.Max(col1, rows[n].columns.GetSpans()[rows[n].columns.GetIndex(c - 1)].GetEnd());
			}

			irc.SetFirstColumn(col0);
			irc.SetLastColumn(col1);
			irc.SetFirstRow(row0);
			irc.SetLastRow(row1);
		}
		
		/// <summary>
		/// Sums the number of column runs in every band, so a band of many rows with one run adds
		/// 1.
		/// </summary>
		internal int GetCellCount()
		{
			int n = 0;
			for (int r = 0; r < this._ranges.GetCount(); r++)
				n += _ranges.GetBands()[this._ranges.GetIndex(r)].columns.GetCount();

			return n;
		}
		
		internal AreaSet SelectWithin(int row0, int col0, int row1, int col1, int rows, int cols)
		{
			// Works like SelectOverlapping but keeps the areas that pass IsWithin.
			AreaSet ranges = new AreaSet(16383, 1048575);
			AreaEnumerator ire = new AreaEnumerator(this);
			while (ire.MoveNext())
			{
				Area irc;
				ire.GetCurrentArea(out irc);

				if (irc.IsWithin(row0, col0, row1, col1, rows, cols))
				{
					ranges.AddArea(irc);
				}
			}
			
			return ranges;
		}

		/// <summary>
		/// Keep only the cells which are also in other.
		/// </summary>
		internal void IntersectWith(AreaSet other)
		{
			// Works on a copy because AssignIntersection clears this set before reading its first
			// argument. If either side is empty, the set is simply cleared.
			if (_ranges.GetCount() != 0 && other._ranges.GetCount() != 0)
			{
				AreaSet copy = new AreaSet(_ranges.GetMaxCount(), _maxColCount);
				copy.CopyFrom(this);
				AssignIntersection(copy, other);
				return;
			}
			Clear();
		}

		/// <summary>
		/// Replace this set with the cells that are in both first and second.
		/// </summary>
		internal void AssignIntersection(AreaSet first, AreaSet second)
		{
			// For each band and run of first, the part of second inside that rectangle is added
			// without clearing, so the result builds up across all rectangles.
			Clear();
			if (first._ranges.GetCount() != 0 && second._ranges.GetCount() != 0)
			{
				for (int n = first._ranges.GetCount(), i = 0; i < n; i++)
				{
					RowBands.RowBand band = first._ranges.GetBands()[first._ranges.GetIndex(i)];
					for (int c = band.columns.GetCount(), j = 0; j < c; j++)
					{
						ColumnRuns.RunSpan span = band.columns.GetSpans()[band.columns.GetIndex(j)];
						PasteRange(second, band.GetStart(), span.GetStart(), band.GetEnd(), span.GetEnd(), false);
					}
				}
			}
		}

		/// <summary>
		/// Add the part of source which lies within iRow0/iCol0 to iRow1/iCol1.
		/// </summary>
		internal void PasteRange(AreaSet source, int iRow0, int iCol0, int iRow1, int iCol1, bool clear = true)
		{
			// firstCol keeps the starting column because the column walk advances iCol0 and it
			// must restart for each band.
			int firstCol = iCol0;
			if (clear)
				Clear();

			if (source._ranges.GetCount() != 0)
			{
				while (iRow0 <= iRow1)
				{
					int r1, r2;
					// Only bands are copied, clipped to the requested rows; gaps are skipped.
					if (source._ranges.FindBand(iRow0, out r1, out r2))
					{
						if (r1 < iRow0)
							r1 = iRow0;
						if (r2 > iRow1)
							r2 = iRow1;

						iCol0 = firstCol;
						int next;
						do
						{
							int c1, c2;
							bool bCol;
							// A found run is clipped to the requested columns and added. In either
							// case the walk resumes after the c2 that FindRun reported.
							if (source._ranges.currentBand.columns.FindRun(iCol0, out c1, out c2, out bCol))
							{
								if (c1 < iCol0)
									c1 = iCol0;
								if (c2 > iCol1)
									c2 = iCol1;
								AddRange(r1, c1, r2, c2);
							}
							next = c2 + 1;
							iCol0 = next;
						} while (next <= iCol1);
					}
					// Resume after the band or gap just handled.
					iRow0 = r2 + 1;
				}
			}
		}

		internal bool IntersectsRange(int iRow0, int iCol0, int iRow1, int iCol1)
		{
			while (iRow0 <= iRow1)
			{
				int r1, r2;
				if (_ranges.FindBand(iRow0, out r1, out r2))
				{
					int c1, c2;
					bool bColInf;
					// FindRun reports the run or gap at iCol0 and whether iCol0 lies in a run.
					_ranges.currentBand.columns.FindRun(iCol0, out c1, out c2, out bColInf);

					// Cells are shared when iCol0 lies in a run or when the bounds reported around
					// iCol0 don't span iCol0..iCol1; RemoveRange uses the same test to decide
					// whether to remove.
					if (bColInf || c1 > iCol0 || iCol1 > c2)
						return true;
				}
				iRow0 = r2 + 1;
			}

			return false;
		}

		internal bool IntersectsArea(Area irc)
		{
			return IntersectsRange(irc.GetFirstRow(), irc.GetFirstColumn(), irc.GetLastRow(), irc.GetLastColumn());
		}

		internal bool IntersectsAnyRange(SheetObject.RangeCore ranges)
		{
			// An empty set overlaps nothing, so the areas are not checked.
			if (this._ranges.GetCount() != 0)
			{
				for (int n = ranges.AreaCount, i = 0; i < n; i++)
					if (IntersectsArea(ranges.GetArea(i)))
						return true;
			}
			return false;
		}

		internal bool Intersects(AreaSet rc)
		{ 
			return _ranges.Intersects(ref rc._ranges);
		}

		internal void AddCell(int iRow, int iCol)
		{
			_ranges.AddCell(iRow, iCol);
		}

		internal void RemoveRange(int iRow0, int iCol0, int iRow1, int iCol1)
		{
			while (iRow0 <= iRow1)
			{
				int r1, r2;
				// Mirrors AddRange: bands reaching outside the rows are split by copying their
				// runs, trimming the copy and setting it on the clipped rows.
				bool bInf = _ranges.FindBand(iRow0, out r1, out r2);
				bool bClipped = false;

				if (r1 < iRow0)
				{
					r1 = iRow0;
					bClipped = true;
				}

				if (r2 > iRow1)
				{
					r2 = iRow1;
					bClipped = true;
				}

				if (bInf)
				{
					int c1, c2;
					bool bCol;
					_ranges.currentBand.columns.FindRun(iCol0, out c1, out c2, out bCol);
					
					if (bCol || c1 > iCol0 || iCol1 > c2)
					{
						if (bClipped)
						{
							ColumnRuns ranges = default(ColumnRuns);
							ranges.CopyFrom(ref _ranges.currentBand.columns);
							ranges.RemoveRange(iCol0, iCol1);
							// A copy with no columns left clears those rows instead of storing an
							// empty band.
							if (!ranges.IsEmpty())
								_ranges.SetRows(r1, r2, ranges);
							else
								_ranges.ClearRows(r1, r2);
						}
						else
						{
							_ranges.currentBand.columns.RemoveRange(iCol0, iCol1);
							// An in-place edit that empties the band removes it; otherwise
							// Normalize runs.
							if (!_ranges.currentBand.columns.IsEmpty())
								_ranges.Normalize();
							else
								_ranges.RemoveCurrent();
						}
					}
				}
				
				iRow0 = r2 + 1;
			}
		}
		
		internal void RemoveArea(Area irc) { RemoveRange(irc.GetFirstRow(), irc.GetFirstColumn(), irc.GetLastRow(), irc.GetLastColumn()); }

		internal void RemoveRangeTransposed(int iRow0, int iCol0, int iRow1, int iCol1)
		{
			RemoveRange(iCol0, iRow0, iCol1, iRow1);
		}

		internal void RemoveAreaTransposed(Area irc) { RemoveRange(irc.GetFirstColumn(), irc.GetFirstRow(), irc.GetLastColumn(), irc.GetLastRow()); }

		internal void SubtractCells(AreaSet rectRCs)
		{
			// Removes each band-by-run rectangle of rectRCs from this set.
			for (int n = rectRCs._ranges.GetCount(), i = 0; i < n; i++)
			{
				RowBands.RowBand band = rectRCs._ranges.GetBands()[rectRCs._ranges.GetIndex(i)];
				for (int c = band.columns.GetCount(), j = 0; j < c; j++)
				{
					ColumnRuns.RunSpan span = band.columns.GetSpans()[band.columns.GetIndex(j)];
					RemoveRange(band.GetStart(), span.GetStart(), band.GetEnd(), span.GetEnd());
				}
			}
		}
		
		internal void RemoveRanges(SheetObject.RangeCore ranges)
		{
			for (int n = ranges.AreaCount, i = 0; i < n; i++)
				RemoveArea(ranges.GetArea(i));
		}

		internal void RemoveRangesTransposed(SheetObject.RangeCore ranges)
		{
			for (int n = ranges.AreaCount, i = 0; i < n; i++)
				RemoveAreaTransposed(ranges.GetArea(i));
		}

		/// <summary>
		/// Comma separated addresses of the areas in this set.
		/// </summary>
		internal string ToAddressString(CalculationJob job)
		{
			// The job's shared address buffer is reset and reused.
			CharBuffer buffer = job.addressBuffer;
			buffer.SetLength(0);
			AreaEnumerator ire = new AreaEnumerator(this);
			Area area;
			bool first = true;
			while (ire.MoveNext())
			{
				ire.GetCurrentArea(out area);
				if (!first)
					buffer.Append(',');

				// Areas are joined with commas, each written in A1 style.
				job.AppendAddress(area, 0, 0, false, false, false, false, false, ReferenceStyle.A1, ref buffer);
				first = false;
			}
			// buffer was passed by ref, so it is written back to keep the job's field in step with
			// the local copy.
			job.addressBuffer = buffer;
			return buffer.ToString();
		}
		#endregion

		/// <summary>
		/// Walks the set's areas one band-by-run rectangle at a time. Its position is the set's own
		/// currentBand and currentSpan, so other lookups on the same set during a walk share that
		/// cursor.
		/// </summary>
		internal struct AreaEnumerator
		{
			AreaSet _ranges;
			bool _bIsOnCols;

			internal AreaEnumerator(AreaSet range)
			{
				_ranges = range;
				_bIsOnCols = false;
			}

			internal bool MoveNext()
			{
				// After the first area, the walk advances within the band's runs and then to the
				// next band. At the end the flag is reset, so the next MoveNext starts over.
				if (_bIsOnCols)
				{
					if (_ranges._ranges.currentBand.columns.MoveNext())
						return true;
					if (!_ranges._ranges.MoveNext())
					{
						_bIsOnCols = false;
						return false;
					}
				}
				else if (_ranges._ranges.MoveFirst())
					_bIsOnCols = true;
				else
					return false;

				// Each newly reached band starts at its first run.
				_ranges._ranges.currentBand.columns.MoveFirst();
				return true;
			}

			/// <summary>
			/// The next MoveNext restarts from the first band.
			/// </summary>
			internal void Reset() { _bIsOnCols = false; }

			internal void GetCurrentArea(out Area irc)
			{
				// With the 16383 column limit, the band bounds are passed first and third;
				// otherwise the run bounds are.
				if (_ranges.IsFullWidth)
				{
					irc = new Area(
						_ranges._ranges.currentBand.GetStart(),
						_ranges._ranges.currentBand.columns.currentSpan.GetStart(),
						_ranges._ranges.currentBand.GetEnd(),
						_ranges._ranges.currentBand.columns.currentSpan.GetEnd());
				}
				else
				{
					irc = new Area(
						_ranges._ranges.currentBand.columns.currentSpan.GetStart(),
						_ranges._ranges.currentBand.GetStart(),
						_ranges._ranges.currentBand.columns.currentSpan.GetEnd(),
						_ranges._ranges.currentBand.GetEnd());
				}
			}

			internal void GetCurrentBounds(out CellRange r)
			{
				int rowStart = _ranges._ranges.currentBand.GetStart();
				int rowEnd = _ranges._ranges.currentBand.GetEnd();
				int colStart = _ranges._ranges.currentBand.columns.currentSpan.GetStart();
				int colEnd = _ranges._ranges.currentBand.columns.currentSpan.GetEnd();
				// Built from the start row, the start column and the row and column counts; rows
				// 2..4 with columns 5..5 give (2, 5, 3, 1).
				r = new CellRange(rowStart, colStart, rowEnd - rowStart + 1, colEnd - colStart + 1);
			}
		}
	}
