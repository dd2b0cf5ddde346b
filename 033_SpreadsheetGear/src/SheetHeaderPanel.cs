/*
 * Keeps, lays out and paints the row, column and corner header items of one sheet pane, and finds
 * which header a point lies near. Draw rebuilds both header lists from the spans of the layout
 * reached through the mapper, one item per span in span order, and Paint draws them, marking
 * headers covered by an active range. RunRowSearch and RunColumnSearch hit-test the point and then
 * call SearchRowHeader or SearchColumnHeader, first with no span and then once per header from
 * last to first, stopping at the first result or at a header whose edge lies within tolerance of
 * the point. Each search step pairs a header with the layout span at the same index, so it relies
 * on Draw having rebuilt the lists from the current layout.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Row, column and corner headers of a sheet pane.
/// </summary>
internal class SheetHeaderPanel : Rendering.ElementBase
{
	/// <summary>
	/// Every layout value, pane view, workbook and scroll offset used here is read through this
	/// mapper at call time; nothing else is cached.
	/// </summary>
	private readonly CoordinateMapper mapper;
	/// <summary>
	/// The four bounds change only in SetBounds; a width or height of zero or less turns off the
	/// column or row headers respectively, and the corner needs both.
	/// </summary>
	private int left;
	private int width;
	private int top;
	private int height;
	/// <summary>
	/// The lists are reused across draws: UpdateColumnHeaders and UpdateRowHeaders call Reset with
	/// the span count and then Add one item per span.
	/// </summary>
	private readonly HeaderItem.HeaderItemList columnHeaders = new HeaderItem.HeaderItemList();
	private readonly HeaderItem.HeaderItemList rowHeaders = new HeaderItem.HeaderItemList();
	/// <summary>
	/// Drawn only when HasArea is true; Draw hides it otherwise.
	/// </summary>
	private readonly HeaderItem cornerHeader = new HeaderItem();

	internal SheetHeaderPanel(CoordinateMapper mapper)
	{
		this.mapper = mapper;
		// Passes -1 on both axes, the value the row builder gives the column axis and the column
		// builder gives the row axis.
		this.cornerHeader.ᜄ(-1, -1);
		this.cornerHeader.ᜀ(ElementKind.ᜅ);
	}

	internal int EndY()
	{
		// Exclusive end, so a point at exactly top + height misses in ContainsCell and
		// IsHitRowHeader.
		return top + height;
	}

	internal int Height()
	{
		return height;
	}

	internal int DataStartRow()
	{
		return this.Layout().ᜉ();
	}

	internal int ViewportBottom()
	{
		return this.mapper.ose() + this.Layout().ᜋ();
	}

	internal bool HasHeight()
	{
		return this.height > 0;
	}

	internal int Top()
	{
		return this.top;
	}

	internal int AbsoluteTop()
	{
		return this.mapper.ᜟ() + this.top;
	}

	internal int SheetColumnCount()
	{
		return this.Layout().ᜈ();
	}

	internal int AbsoluteSheetTop()
	{
		return this.mapper.ᜟ() + this.Layout().ᜊ();
	}

	internal CellRange Bounds()
	{
		SheetLayout layout = this.Layout();
		// Mixes layout values with this panel's own offsets: the x value is the layout's value
		// plus Left, and the width is this panel's Width.
		return new CellRange(layout.ᜍ() + this.Left(), layout.ᜎ(), this.Width(), layout.osr());
	}

	internal int EndX()
	{
		return this.left + this.width;
	}

	internal bool HasWidth()
	{
		return this.width > 0;
	}

	internal int Width()
	{
		return this.width;
	}

	internal int Left()
	{
		return this.left;
	}

	internal int ViewportLeft()
	{
		return this.mapper.ose() + this.left;
	}

	internal CellRange Rect()
	{
		return new CellRange(this.left, this.top, this.width, this.height);
	}

	internal bool HasArea()
	{
		return this.HasWidth() && this.HasHeight();
	}

	internal void Draw(Cell dgr)
	{
		// Nothing is rebuilt unless this check on the mapper passes; when it fails the lists keep
		// their items from the previous draw.
		if (this.mapper.ᜇ().ᜏ())
		{
			// Paint makes the same pair of calls with true around its painting, with the rebuild
			// between the false pair here.
			this.ᜃ(dgr, false);
			if (this.HasArea())
			{
				((GroupNode)this.cornerHeader).ᜂ(this.Rect());
			}
			else
			{
				this.cornerHeader.ᡎ(dgr, ViewState.Hidden);
			}
			// Column headers are rebuilt before row headers; each list either gets fresh items or
			// is cleared as Hidden when its axis has no size.
			this.UpdateColumnHeaders(dgr);
			this.UpdateRowHeaders(dgr);
			this.ᜂ(dgr, false);
			this.mapper.ᜇ().ᜀ(SearchScope.Comments);
		}
	}

	internal CellRange FindRowBounds(int row)
	{
		int i = this.rowHeaders.Count;
		// Scans from the last item to the first, so with duplicate indexes the later header wins.
		while (i-- > 0)
		{
			HeaderItem sheetRow = this.rowHeaders[i];
			if (sheetRow.ᜐ() == row)
			{
				CellRange result = sheetRow.ᝠ();
				// The mapper's ose() and ᜟ() values are passed to the found bounds before they are
				// returned.
				result.ᜂ(this.mapper.ose(), this.mapper.ᜟ());
				return result;
			}
		}
		// Returned when no header has that row, including when the list is empty.
		return CellRange.nse;
	}

	internal CellRange FindColumnBounds(int column)
	{
		int i = this.columnHeaders.Count;
		while (i-- > 0)
		{
			HeaderItem sheetColumn = this.columnHeaders[i];
			if (sheetColumn.ᜢ() == column)
			{
				CellRange result = sheetColumn.ᝠ();
				result.ᜂ(this.mapper.ose(), this.mapper.ᜟ());
				return result;
			}
		}
		return CellRange.nse;
	}

	internal bool IsHitRowHeader(ChartComponent component, int x, int y, bool includeMargin)
	{
		if (this.HasHeight())
		{
			SheetLayout layout = this.Layout();
			// The x range is half-open and widened only when includeMargin is set; for example, a
			// start of 0, an end of 40 and a margin of 4 accept x from 0 to 43.
			if (x >= layout.ᜂ() && x < layout.ᜉ() + ((!includeMargin) ? 0 : component.ᜁ(90)) && y >= this.Top())
			{
				return y < this.EndY();
			}
		}
		return false;
	}

	internal ClipboardResult<ResizeOutcome> RunRowSearch(Context request, SpreadsheetGear.IWorksheet worksheet, int row, int column, RowResizeContext token)
	{
		// Starting at state -1 makes Advance take its first-entry branch; the result comes from
		// the builder, set when the machine finishes or fails.
		RowSearchState search = default(RowSearchState);
		search.owner = this;
		search.request = request;
		search.worksheet = worksheet;
		search.row = row;
		search.column = column;
		search.token = token;
		search.builder = AsyncBuilder2<ResizeOutcome>.ᜀ();
		search.state = -1;
		AsyncBuilder2<ResizeOutcome> builder = search.builder;
		// The state is passed by reference so the builder can store it and resume it after an
		// awaited search.
		builder.ᜀ<RowSearchState>(ref search);
		return search.builder.ᜁ();
	}

	internal bool IsHitColumnHeader(ChartComponent component, int x, int y, bool includeMargin)
	{
		if (this.HasWidth())
		{
			SheetLayout layout = this.Layout();
			// Mirrors IsHitRowHeader with the axes swapped: x must lie within this panel's own
			// left and right, and only the y bound is widened by the margin.
			if (x >= this.Left() && x < this.EndX() && y >= layout.ᜃ())
			{
				return y < layout.ᜈ() + ((!includeMargin) ? 0 : component.ᜂ(60));
			}
			return false;
		}
		return false;
	}

	internal ClipboardResult<ResizeOutcome> RunColumnSearch(Context request, SpreadsheetGear.IWorksheet worksheet, int row, int column, RowResizeContext token)
	{
		ColumnSearchState search = default(ColumnSearchState);
		search.owner = this;
		search.request = request;
		search.worksheet = worksheet;
		search.row = row;
		search.column = column;
		search.token = token;
		search.builder = AsyncBuilder2<ResizeOutcome>.ᜀ();
		search.state = -1;
		AsyncBuilder2<ResizeOutcome> builder = search.builder;
		builder.ᜀ<ColumnSearchState>(ref search);
		return search.builder.ᜁ();
	}

	internal bool ContainsCell(int x, int y)
	{
		if (this.HasArea())
		{
			// Both ranges are half-open, and the test is false whenever either size is zero or
			// less.
			if (x >= this.Left() && x < this.EndX() && y >= this.Top())
			{
				return y < this.EndY();
			}
			return false;
		}
		return false;
	}

	internal override void DrawHeaders(Cell dgr)
	{
		// Paints without offsets or layout (doLayout false), marks headers from the mapper's
		// range, and always marks the corner.
		ElementCollection row = dgr.ᨕ(FillKind3.ᜄ);
		ElementCollection column = dgr.ᨕ(FillKind3.ᜍ);
		PathStroke palette = dgr.ᨡ(BorderKind.ᜂ);
		this.Paint(dgr, row, column, palette, this.mapper.ᜋ().ᜈ(), true, false);
	}

	/// <summary>
	/// Paints the headers, marking those of the active selection.
	/// </summary>
	internal void PaintHeaders(Cell dgr)
	{
		SelectionView selection = this.PaneView().ᜍ();
		ElementCollection row = dgr.ᨕ(FillKind3.ᜅ);
		ElementCollection column = dgr.ᨕ(FillKind3.ᜎ);
		PathStroke palette = dgr.ᨡ(BorderKind.ᜃ);
		bool flag = selection.ᜄ();
		// With no active selection the range is null, so no row or column header is marked and the
		// corner isn't either.
		ContentBrush activeRangeAddress = (flag ? selection.ᜆ() : null);
		bool obsolete = flag && selection.ᜅ();
		this.Paint(dgr, row, column, palette, activeRangeAddress, obsolete, true);
	}

	/// <summary>
	/// Sets the position and size of the headers.
	/// </summary>
	internal void SetBounds(int left, int top, int width, int height)
	{
		this.left = left;
		this.top = top;
		this.width = width;
		this.height = height;
	}

	private void Paint(Cell dgr, ElementCollection row, ElementCollection column, PathStroke palette, ContentBrush activeRangeAddress, bool obsolete, bool doLayout)
	{
		// Paint always starts with Draw, so the header lists are rebuilt, when the mapper allows
		// it, before anything is painted.
		this.Draw(dgr);
		this.ᜃ(dgr, true);
		int lEFT = 0;
		int tOP = 0;
		bool flag = false;
		if (doLayout)
		{
			// Offsets are read only when laying out; with both at zero, flag stays false and no
			// shifting or bounding is done.
			lEFT = this.mapper.ᜂ();
			tOP = this.mapper.ᜃ();
			flag = lEFT != 0 || tOP != 0;
		}
		if (this.HasWidth())
		{
			if (flag)
			{
				// The offset is passed negated before the headers and positive after. For example,
				// lEFT = 12 and tOP = 0 give -12 then 12 for the column pass and -12 then 12 for
				// the corner.
				dgr.ᩂ(-lEFT, 0f);
				dgr.ᨾ(new CellRange(0, this.Layout().ᜃ() - tOP, this.Layout().ᜉ(), this.Layout().ᜆ() + tOP));
			}
			// A column header is marked when the range accepts its column index; the row pass
			// below tests the row index with a different member of the range.
			int j = this.columnHeaders.Count;
			while (j-- > 0)
			{
				HeaderItem sheetColumn = this.columnHeaders[j];
				bool active = activeRangeAddress != null && activeRangeAddress.ᜄ(sheetColumn.ᜢ());
				this.PaintHeader(dgr, sheetColumn, column, palette, active, doLayout);
			}
			if (flag)
			{
				dgr.ᩀ();
				dgr.ᩂ(lEFT, 0f);
			}
		}
		if (this.HasHeight())
		{
			if (flag)
			{
				dgr.ᩂ(0f, -tOP);
				dgr.ᨾ(new CellRange(this.Layout().ᜂ() - lEFT, 0, this.Layout().ᜄ() + lEFT, this.Layout().ᜈ()));
			}
			int i = this.rowHeaders.Count;
			while (i-- > 0)
			{
				HeaderItem sheetRow = this.rowHeaders[i];
				bool active2 = activeRangeAddress != null && activeRangeAddress.ᜃ(sheetRow.ᜐ());
				this.PaintHeader(dgr, sheetRow, row, palette, active2, doLayout);
			}
			if (flag)
			{
				dgr.ᩀ();
				dgr.ᩂ(0f, tOP);
			}
		}
		if (this.HasArea())
		{
			if (flag)
			{
				dgr.ᩂ(-lEFT, -tOP);
			}
			// The corner is painted with the row fill collection and is marked by the obsolete
			// flag, not by any index.
			this.PaintHeader(dgr, this.cornerHeader, row, palette, obsolete, doLayout);
			if (flag)
			{
				dgr.ᩂ(lEFT, tOP);
			}
		}
		this.ᜂ(dgr, true);
	}

	private void PaintHeader(Cell dgr, HeaderItem headerItem, ElementCollection regional, PathStroke palette, bool active, bool doLayout)
	{
		// Four cases: active with layout sets cmv(true) and paints; active without layout clears
		// cmv only when the check fails, then paints; inactive with layout clears cmv and paints
		// only when the check passes; inactive without layout does nothing.
		bool flag = dgr.ᨊ(headerItem) == ChartType2.Bar;
		if (active)
		{
			if (doLayout)
			{
				headerItem.cmv(true);
			}
			else if (!flag)
			{
				headerItem.cmv(false);
			}
			headerItem.ᜀ(dgr, regional, palette);
		}
		else if (doLayout)
		{
			headerItem.cmv(false);
			if (flag)
			{
				headerItem.ᜀ(dgr, regional, palette);
			}
		}
	}

	/// <summary>
	/// Updates the row headers with the current layout.
	/// </summary>
	private void UpdateRowHeaders(Cell dgr)
	{
		if (this.HasHeight())
		{
			SpreadsheetGear.IWorkbookSet workbookSet = this.mapper.orz();
			ResizeOutcome.HeaderSpanList visibleHeight = this.RowSpans();
			// Running offset: it starts at the layout value and grows by each span's size. For
			// example, a start of 40 with sizes 64 and 80 places the headers at 40 and 104.
			int num = this.Layout().ᜂ();
			int count = visibleHeight.ᜃ();
			this.rowHeaders.Reset(count);
			this.GetHeaderFont(dgr, out string fontName, out float fontSize, out SpreadsheetGear.Color color);
			for (int i = 0; i < count; i++)
			{
				ResizeOutcome span = visibleHeight.ᜃ(i);
				int num2 = span.ᜀ();
				int num3 = span.ᜁ();
				HeaderItem sheetRow = this.rowHeaders.Add();
				sheetRow.ᜀ(ElementKind.ᜄ);
				sheetRow.ᣅ(num, this.top, num3, this.height);
				// -1 on the column axis and the span's index on the row axis; FindRowBounds and
				// the searches match and index on these values.
				sheetRow.ᜄ(-1, num2);
				((TextStyle)sheetRow).ᜁ(FontConverter.ᜀ(workbookSet, num2));
				((TextStyle)sheetRow).ᜀ(fontName);
				((TextStyle)sheetRow).ᜄ(fontSize);
				((TextStyle)sheetRow).ᜀ(color);
				sheetRow.ᜎ(false);
				sheetRow.nuv(false);
				num += num3;
			}
			// Runs after the loop with Minimized, once the item count has been reset to this
			// draw's span count.
			this.rowHeaders.RemoveUIElements(dgr, ViewState.Minimized);
		}
		else
		{
			// With no height, the whole list is cleared as Hidden and no new items are made.
			this.rowHeaders.Clear(dgr, ViewState.Hidden);
		}
	}

	/// <summary>
	/// Updates the column headers with the current layout.
	/// </summary>
	private void UpdateColumnHeaders(Cell dgr)
	{
		if (this.HasWidth())
		{
			ResizeOutcome.HeaderSpanList visibleWidth = this.ColumnSpans();
			int num = this.Layout().ᜃ();
			int count = visibleWidth.ᜃ();
			this.columnHeaders.Reset(count);
			this.GetHeaderFont(dgr, out string fontName, out float fontSize, out SpreadsheetGear.Color color);
			for (int i = 0; i < count; i++)
			{
				ResizeOutcome span = visibleWidth.ᜃ(i);
				int num2 = span.ᜀ();
				int num3 = span.ᜁ();
				HeaderItem sheetColumn = this.columnHeaders.Add();
				sheetColumn.ᜀ(ElementKind.ᜏ);
				// Column items step along the other coordinate from the row items, from the
				// layout's start value, and take this panel's left and width.
				sheetColumn.ᣅ(this.left, num, this.width, num3);
				// The text is the one-based span index from HeaderText, and column items alone are
				// aligned to the bottom.
				sheetColumn.ᜄ(num2, -1);
				((TextStyle)sheetColumn).ᜁ(this.HeaderText(num2));
				((TextStyle)sheetColumn).ᜀ(fontName);
				((TextStyle)sheetColumn).ᜄ(fontSize);
				((TextStyle)sheetColumn).ᜀ(color);
				sheetColumn.ᜎ(false);
				sheetColumn.nuv(false);
				((TextStyle)sheetColumn).ᜀ(SpreadsheetGear.VAlign.Bottom);
				num += num3;
			}
			this.columnHeaders.RemoveUIElements(dgr, ViewState.Minimized);
		}
		else
		{
			this.columnHeaders.Clear(dgr, ViewState.Hidden);
		}
	}

	/// <summary>
	/// Gets the font information for the headers.
	/// </summary>
	private void GetHeaderFont(Cell dgr, out string fontName, out float fontSize, out SpreadsheetGear.Color color)
	{
		SpreadsheetGear.IWorkbook workbook = this.mapper.osa().Workbook;
		// The font name and size come from the workbook the mapper currently returns, and the
		// colour is a fixed FontConverter value.
		fontName = FontConverter.ᜁ(workbook);
		fontSize = FontConverter.ᜀ(workbook);
		color = FontConverter.ᜋ;
	}

	private ClipboardResult<ResizeOutcome> SearchRowHeader(Context request, SpreadsheetGear.IWorksheet worksheet, int row, int start, int attempt, int size, RowResizeContext token)
	{
		RowHeaderState search = default(RowHeaderState);
		search.owner = this;
		search.request = request;
		search.row = row;
		search.start = start;
		search.attempt = attempt;
		search.size = size;
		search.token = token;
		search.builder = AsyncBuilder2<ResizeOutcome>.ᜀ();
		search.state = -1;
		AsyncBuilder2<ResizeOutcome> builder = search.builder;
		builder.ᜀ<RowHeaderState>(ref search);
		return search.builder.ᜁ();
	}

	private ClipboardResult<ResizeOutcome> SearchColumnHeader(Context request, SpreadsheetGear.IWorksheet worksheet, int column, int start, int attempt, int size, RowResizeContext token)
	{
		ColumnHeaderState search = default(ColumnHeaderState);
		search.owner = this;
		search.request = request;
		search.column = column;
		search.start = start;
		search.attempt = attempt;
		search.size = size;
		search.token = token;
		search.builder = AsyncBuilder2<ResizeOutcome>.ᜀ();
		search.state = -1;
		AsyncBuilder2<ResizeOutcome> builder = search.builder;
		builder.ᜀ<ColumnHeaderState>(ref search);
		return search.builder.ᜁ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	private ResizeOutcome.HeaderSpanList RowSpans()
	{
		return this.Layout().osy();
	}

	[System.Runtime.CompilerServices.SpecialName]
	private IPaneView PaneView()
	{
		return this.mapper.orv();
	}

	[System.Runtime.CompilerServices.SpecialName]
	private ResizeOutcome.HeaderSpanList ColumnSpans()
	{
		return this.Layout().osz();
	}

	[System.Runtime.CompilerServices.SpecialName]
	private SheetLayout Layout()
	{
		return this.mapper.orw();
	}

	private string HeaderText(int index)
	{
		// One-based: index 0 gives "1" and 25 gives "26".
		index++;
		return index.ToString();
	}

	/// <summary>
	/// Resumable row search. State -1 is the first entry, 0 is the wait on the first search, 1 is
	/// the wait inside the header loop, and -2 is finished with a result or an exception.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct RowSearchState : IStateMachine
	{
		public int state;
		public AsyncBuilder2<ResizeOutcome> builder;
		public RowResizeContext token;
		public SheetHeaderPanel owner;
		public int row;
		public int column;
		public Context request;
		public SpreadsheetGear.IWorksheet worksheet;
		/// <summary>
		/// These fields hold values across suspensions, which is why candidate and header are
		/// fields and not locals.
		/// </summary>
		private int tolerance;
		private int count;
		private object pending;
		private int index;
		private ResizeOutcome candidate;
		private HeaderItem header;

		void IStateMachine.ᜀ()
		{
			ResizeOutcome outcome;
			try
			{
				if (!this.Advance(out outcome))
				{
					return;
				}
			}
			catch (Exception exception)
			{
				this.state = -2;
				this.builder.ᜀ(exception);
				return;
			}
			this.state = -2;
			this.builder.ᜀ(outcome);
		}

		private bool Advance(out ResizeOutcome outcome)
		{
			SheetHeaderPanel owner = this.owner;
			Awaiter<ResizeOutcome> awaiter;
			// In state 1 the loop is entered straight at the awaited result, using the candidate
			// and header saved before suspending.
			bool resumed = this.state == 1;
			if (this.state == 0 || this.state == 1)
			{
				awaiter = (Awaiter<ResizeOutcome>)this.pending;
				this.pending = null;
				this.state = -1;
			}
			else
			{
				// Resets the token before the hit test; a miss completes the search with a null
				// outcome.
				this.token.ᜀ(-1);
				this.token.ᜁ(false);
				if (!owner.IsHitRowHeader((ChartComponent)this.token, this.row, this.column, true))
				{
					outcome = null;
					return true;
				}
				// The tolerance is the same expression the hit test uses as its margin, so the
				// loop's edge window matches the widened hit area.
				this.tolerance = ((ChartComponent)this.token).ᜁ(90);
				this.token.ᜆ = this.token.ᜊ().ᜨ().ᜂ(this.row) - this.row;
				this.token.ᜇ = 0;
				this.count = owner.rowHeaders.Count;
				if (this.count > 0)
				{
					// The first search starts from the data start when headers exist; otherwise it
					// starts from EndX.
					this.token.ᜀ(owner.DataStartRow());
				}
				else
				{
					this.token.ᜀ(owner.EndX());
				}
				// The first search passes -1 as the attempt, so SearchRowHeader uses the pane
				// view's value plus one.
				awaiter = ActionHelper.ᜂ<ResizeOutcome>(owner.SearchRowHeader(this.request, this.worksheet, this.row, this.token.ᜅ(), -1, this.tolerance, this.token)).ᜁ();
				if (!awaiter.ᜁ())
				{
					this.Suspend(0, awaiter);
					outcome = null;
					return false;
				}
			}
			if (!resumed)
			{
				outcome = awaiter.ᜀ();
				if (outcome != null)
				{
					return true;
				}
				// Starting at count makes the loop visit indexes count-1 down to 0; with no
				// headers it ends at once with null.
				this.index = this.count;
			}
			while (true)
			{
				if (!resumed)
				{
					int current = this.index;
					this.index = current - 1;
					if (current <= 0)
					{
						outcome = null;
						return true;
					}
					// The span and the header at the same index are taken together, which holds
					// because UpdateRowHeaders adds one header per span in order.
					this.candidate = owner.Layout().osy().ᜃ(this.index);
					this.header = owner.rowHeaders[this.index];
					this.token.ᜀ(this.header.ᝤ());
					awaiter = ActionHelper.ᜂ<ResizeOutcome>(owner.SearchRowHeader(this.request, this.worksheet, this.row, this.token.ᜅ(), this.candidate.ᜀ(), this.tolerance, this.token)).ᜁ();
					if (!awaiter.ᜁ())
					{
						this.Suspend(1, awaiter);
						outcome = null;
						return false;
					}
				}
				resumed = false;
				outcome = awaiter.ᜀ();
				if (outcome != null)
				{
					return true;
				}
				this.token.ᜀ(this.header.ᝡ());
				// Window check: with tolerance 3 and a token value of 100, rows 97 to 103 return
				// this candidate; otherwise the loop moves to the previous header.
				if (this.row >= this.token.ᜅ() - this.tolerance && this.row <= this.token.ᜅ() + this.tolerance)
				{
					outcome = this.candidate;
					return true;
				}
				this.candidate = null;
				this.header = null;
			}
		}

		/// <summary>
		/// The state and awaiter are stored before handing the struct to the builder, so the
		/// resumed call takes the matching branch.
		/// </summary>
		private void Suspend(int next, Awaiter<ResizeOutcome> awaiter)
		{
			this.state = next;
			this.pending = awaiter;
			this.builder.ᜀ<Awaiter<ResizeOutcome>, RowSearchState>(ref awaiter, ref this);
		}

		[DebuggerHidden]
		void IStateMachine.ᜀ(IStateMachine stateMachine)
		{
			this.builder.ᜀ(stateMachine);
		}
	}

	/// <summary>
	/// Column twin of RowSearchState. It uses the column hit test with margin 60, sets the other
	/// token offset, starts at SheetColumnCount or EndY, and reads the header's ᝥ() and cnd()
	/// values.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct ColumnSearchState : IStateMachine
	{
		public int state;
		public AsyncBuilder2<ResizeOutcome> builder;
		public RowResizeContext token;
		public SheetHeaderPanel owner;
		public int row;
		public int column;
		public Context request;
		public SpreadsheetGear.IWorksheet worksheet;
		private int tolerance;
		private int count;
		private object pending;
		private int index;
		private ResizeOutcome candidate;
		private HeaderItem header;

		void IStateMachine.ᜀ()
		{
			ResizeOutcome outcome;
			try
			{
				if (!this.Advance(out outcome))
				{
					return;
				}
			}
			catch (Exception exception)
			{
				this.state = -2;
				this.builder.ᜀ(exception);
				return;
			}
			this.state = -2;
			this.builder.ᜀ(outcome);
		}

		private bool Advance(out ResizeOutcome outcome)
		{
			SheetHeaderPanel owner = this.owner;
			Awaiter<ResizeOutcome> awaiter;
			bool resumed = this.state == 1;
			if (this.state == 0 || this.state == 1)
			{
				awaiter = (Awaiter<ResizeOutcome>)this.pending;
				this.pending = null;
				this.state = -1;
			}
			else
			{
				this.token.ᜀ(-1);
				this.token.ᜁ(false);
				if (!owner.IsHitColumnHeader((ChartComponent)this.token, this.row, this.column, true))
				{
					outcome = null;
					return true;
				}
				this.tolerance = this.token.ᜂ(60);
				this.token.ᜆ = 0;
				this.token.ᜇ = this.token.ᜊ().ᜨ().ᜃ(this.column) - this.column;
				this.count = owner.columnHeaders.Count;
				if (this.count > 0)
				{
					this.token.ᜀ(owner.SheetColumnCount());
				}
				else
				{
					this.token.ᜀ(owner.EndY());
				}
				awaiter = ActionHelper.ᜂ<ResizeOutcome>(owner.SearchColumnHeader(this.request, this.worksheet, this.column, this.token.ᜅ(), -1, this.tolerance, this.token)).ᜁ();
				if (!awaiter.ᜁ())
				{
					this.Suspend(0, awaiter);
					outcome = null;
					return false;
				}
			}
			if (!resumed)
			{
				outcome = awaiter.ᜀ();
				if (outcome != null)
				{
					return true;
				}
				this.index = this.count;
			}
			while (true)
			{
				if (!resumed)
				{
					int current = this.index;
					this.index = current - 1;
					if (current <= 0)
					{
						outcome = null;
						return true;
					}
					this.candidate = owner.Layout().osz().ᜃ(this.index);
					this.header = owner.columnHeaders[this.index];
					this.token.ᜀ(this.header.ᝥ());
					awaiter = ActionHelper.ᜂ<ResizeOutcome>(owner.SearchColumnHeader(this.request, this.worksheet, this.column, this.token.ᜅ(), this.candidate.ᜀ(), this.tolerance, this.token)).ᜁ();
					if (!awaiter.ᜁ())
					{
						this.Suspend(1, awaiter);
						outcome = null;
						return false;
					}
				}
				resumed = false;
				outcome = awaiter.ᜀ();
				if (outcome != null)
				{
					return true;
				}
				this.token.ᜀ(this.header.cnd());
				if (this.column >= this.token.ᜅ() - this.tolerance && this.column <= this.token.ᜅ() + this.tolerance)
				{
					outcome = this.candidate;
					return true;
				}
				this.candidate = null;
				this.header = null;
			}
		}

		private void Suspend(int next, Awaiter<ResizeOutcome> awaiter)
		{
			this.state = next;
			this.pending = awaiter;
			this.builder.ᜀ<Awaiter<ResizeOutcome>, ColumnSearchState>(ref awaiter, ref this);
		}

		[DebuggerHidden]
		void IStateMachine.ᜀ(IStateMachine stateMachine)
		{
			this.builder.ᜀ(stateMachine);
		}
	}

	/// <summary>
	/// Resumable single-span check. It leaves early with null unless the point is in the upper half
	/// of the span, then runs the layout lookup between two awaits on the request.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct RowHeaderState : IStateMachine
	{
		public int state;
		public AsyncBuilder2<ResizeOutcome> builder;
		public RowResizeContext token;
		public int row;
		public int start;
		public int size;
		public Context request;
		public SheetHeaderPanel owner;
		public int attempt;
		private object pending;
		private Exception fault;
		private int returned;
		private ResizeOutcome result;

		void IStateMachine.ᜀ()
		{
			ResizeOutcome outcome;
			try
			{
				if (!this.Advance(out outcome))
				{
					return;
				}
			}
			catch (Exception exception)
			{
				this.state = -2;
				this.builder.ᜀ(exception);
				return;
			}
			this.state = -2;
			this.builder.ᜀ(outcome);
		}

		private bool Advance(out ResizeOutcome outcome)
		{
			SheetHeaderPanel owner = this.owner;
			AwaitResult awaiter;
			outcome = null;
			if (this.state == 1)
			{
				awaiter = (AwaitResult)this.pending;
				this.pending = null;
				this.state = -1;
			}
			else
			{
				if (this.state == 0)
				{
					awaiter = (AwaitResult)this.pending;
					this.pending = null;
					this.state = -1;
				}
				else
				{
					this.token.ᜁ(false);
					// Integer halving: with start 100 and size 7 the point must lie from 103 to
					// 107 inclusive.
					if (this.row < this.start + this.size / 2 || this.row > this.start + this.size)
					{
						return true;
					}
					awaiter = ActionHelper.ᜃ(this.request.ᜌ()).ᜃ();
					if (!awaiter.ᜁ())
					{
						this.Suspend(0, awaiter);
						return false;
					}
				}
				awaiter.ᜂ();
				ChartTransform transform = owner.PaneView().cod();
				this.fault = null;
				this.returned = 0;
				// A failure in the lookup is stored, not thrown, so coe() and the second await
				// still run before it is raised.
				try
				{
					if (this.attempt == -1)
					{
						this.attempt = owner.PaneView().ᜆ() + 1;
					}
					ResizeOutcome match = owner.Layout().ᜀ(transform, this.attempt, false);
					if (match != null)
					{
						this.token.ᜁ(true);
						this.result = match;
						this.returned = 1;
					}
				}
				catch (Exception exception)
				{
					this.fault = exception;
				}
				// Runs after the lookup whether or not it threw.
				owner.PaneView().coe();
				awaiter = ActionHelper.ᜃ(this.request.ᜍ()).ᜃ();
				if (!awaiter.ᜁ())
				{
					this.Suspend(1, awaiter);
					return false;
				}
			}
			awaiter.ᜂ();
			// The stored exception is raised only after the second await has completed.
			if (this.fault != null)
			{
				throw this.fault;
			}
			if (this.returned == 1)
			{
				outcome = this.result;
				return true;
			}
			this.fault = null;
			this.result = null;
			return true;
		}

		private void Suspend(int next, AwaitResult awaiter)
		{
			this.state = next;
			this.pending = awaiter;
			this.builder.ᜀ<AwaitResult, RowHeaderState>(ref awaiter, ref this);
		}

		[DebuggerHidden]
		void IStateMachine.ᜀ(IStateMachine stateMachine)
		{
			this.builder.ᜀ(stateMachine);
		}
	}

	/// <summary>
	/// Column twin of RowHeaderState. An attempt of -1 takes the pane view's ᜇ() value plus one,
	/// and the lookup is called with true.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct ColumnHeaderState : IStateMachine
	{
		public int state;
		public AsyncBuilder2<ResizeOutcome> builder;
		public RowResizeContext token;
		public int column;
		public int start;
		public int size;
		public Context request;
		public SheetHeaderPanel owner;
		public int attempt;
		private object pending;
		private Exception fault;
		private int returned;
		private ResizeOutcome result;

		void IStateMachine.ᜀ()
		{
			ResizeOutcome outcome;
			try
			{
				if (!this.Advance(out outcome))
				{
					return;
				}
			}
			catch (Exception exception)
			{
				this.state = -2;
				this.builder.ᜀ(exception);
				return;
			}
			this.state = -2;
			this.builder.ᜀ(outcome);
		}

		private bool Advance(out ResizeOutcome outcome)
		{
			SheetHeaderPanel owner = this.owner;
			AwaitResult awaiter;
			outcome = null;
			if (this.state == 1)
			{
				awaiter = (AwaitResult)this.pending;
				this.pending = null;
				this.state = -1;
			}
			else
			{
				if (this.state == 0)
				{
					awaiter = (AwaitResult)this.pending;
					this.pending = null;
					this.state = -1;
				}
				else
				{
					this.token.ᜁ(false);
					if (this.column < this.start + this.size / 2 || this.column > this.start + this.size)
					{
						return true;
					}
					awaiter = ActionHelper.ᜃ(this.request.ᜌ()).ᜃ();
					if (!awaiter.ᜁ())
					{
						this.Suspend(0, awaiter);
						return false;
					}
				}
				awaiter.ᜂ();
				ChartTransform transform = owner.PaneView().cod();
				this.fault = null;
				this.returned = 0;
				try
				{
					if (this.attempt == -1)
					{
						this.attempt = owner.PaneView().ᜇ() + 1;
					}
					ResizeOutcome match = owner.Layout().ᜀ(transform, this.attempt, true);
					if (match != null)
					{
						this.token.ᜁ(true);
						this.result = match;
						this.returned = 1;
					}
				}
				catch (Exception exception)
				{
					this.fault = exception;
				}
				owner.PaneView().coe();
				awaiter = ActionHelper.ᜃ(this.request.ᜍ()).ᜃ();
				if (!awaiter.ᜁ())
				{
					this.Suspend(1, awaiter);
					return false;
				}
			}
			awaiter.ᜂ();
			if (this.fault != null)
			{
				throw this.fault;
			}
			if (this.returned == 1)
			{
				outcome = this.result;
				return true;
			}
			this.fault = null;
			this.result = null;
			return true;
		}

		private void Suspend(int next, AwaitResult awaiter)
		{
			this.state = next;
			this.pending = awaiter;
			this.builder.ᜀ<AwaitResult, ColumnHeaderState>(ref awaiter, ref this);
		}

		[DebuggerHidden]
		void IStateMachine.ᜀ(IStateMachine stateMachine)
		{
			this.builder.ᜀ(stateMachine);
		}
	}
}
