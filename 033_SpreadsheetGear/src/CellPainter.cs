/*
 * Draws and drives a strip of per-sheet targets with four arrow handles at its start. The bounds
 * node holds the whole area, and UpdateRange splits it into a row of handles and a selection
 * range. OverlaySelection lays out one HitTarget per sheet, starting at its active index, until
 * the range width is used up. While tracking, cmz forces both scales to 100 and draws, in order,
 * the targets whose ᝬ() is false, the border, the targets whose ᝬ() is true and then the handles,
 * before restoring the scales. Handles and navigation move the active index, which flags the view
 * state and asks the application to repaint. MarkPending then FlushPending swaps in new selection,
 * handle and bounds objects.
 */
using System;
using System.Runtime.CompilerServices;
using SpreadsheetGear;

/// <summary>
/// Subclasses supply the zoom, the anchoring mode, the two commands and the point test for a
/// target; everything else here is shared.
/// </summary>
internal abstract
class CellPainter : Rendering.ElementBase
{
	private readonly IWorkbookApplication application;
	private CellPainter.OverlaySelection selection;
	private CellPainter.HandleGroup handles;
	private GroupNode bounds;
	private ChartComponent negativeCommand;
	private ChartComponent positiveCommand;
	/// <summary>
	/// Set by MarkPending; FlushPending acts only while this is true.
	/// </summary>
	private bool pending;
	/// <summary>
	/// Set by FlushPending and cleared by the next cmz after it restores the normal view state.
	/// </summary>
	private bool resetRequired;
	/// <summary>
	/// Gates both painting and RefreshRange; when false, cmz hides the targets and handles, and no
	/// repaint requests reach the application.
	/// </summary>
	private bool tracking;

	#region Abstract Methods and Properties

	/// <summary>
	/// Passed as the font size to HitTarget.Layout for every sheet target.
	/// </summary>
	[SpecialName]
	internal abstract float ZoomFactor();

	/// <summary>
	/// When true, the handles get full size with 1-pixel gaps, targets get no slanted indent, and
	/// cmz skips the fill and border lines.
	/// </summary>
	[SpecialName]
	internal abstract bool IsAnchoredEnd();

	/// <summary>
	/// Called twice from the constructor, first with false and then with true; RunAsyncTask picks
	/// between the two results by request.ᜀ().
	/// </summary>
	internal abstract ChartComponent CreateCommand(bool positive);
	internal abstract bool TryPlaceCell(HitTarget target, ChartTransform transform, int x, int y);

	#endregion

	/// <summary>
	/// Initialize must run first so that the selection, handles and bounds exist. CreateCommand is
	/// called from this base constructor, before any derived constructor body runs, so an override
	/// sees only base state.
	/// </summary>
	internal CellPainter(IWorkbookApplication application)
	{
		this.application = application;
		this.Initialize();

		this.negativeCommand = this.CreateCommand(false);
		this.positiveCommand = this.CreateCommand(true);
	}

	[SpecialName]
	internal CellRange CurrentRange()
	{
		return this.bounds.ᝠ();
	}

	[SpecialName]
	internal void UpdateRange(CellRange value)
	{
		// Nothing below runs unless CellRange.ᜂ holds for the old and new range, so setting the
		// same range again does not re-arrange anything.
		if (CellRange.ᜂ(this.CurrentRange(), value))
		{
			this.bounds.ᜂ(value);

			int handleWidth,
				handleHeight,
				tabHeight;

			// Example with GetLastRowIndex() = 18: anchored gives 18, 18, 18; otherwise handles
			// are 17 wide and 16 high, and the targets are 17 high.
			if (this.IsAnchoredEnd())
			{
				handleWidth = this.GetLastRowIndex();
				handleHeight = this.GetLastRowIndex();
				tabHeight = this.GetLastRowIndex();
			}
			else
			{
				handleWidth = this.GetLastRowIndex() - 1;
				handleHeight = this.GetLastRowIndex() - 2;
				tabHeight = this.GetLastRowIndex() - 1;
			}

			// The start-row value is used as the left and the start column as the top.
			// Non-anchored with left 0 and width 17 gives 0 + 1 + 4 × 17 = 69. Anchored with width
			// 18 gives 4 × (18 + 1) = 76.
			int tabsLeft = this.handles.ArrangeHandles(this.GetStartRow(), this.GetStartColumn(), handleWidth, handleHeight);
			// The targets get whatever is left of the total size after the handles, e.g. 300 − 69
			// = 231.
			int tabsWidth = this.GetTotalSize() - tabsLeft;
			this.selection.SetRange(new CellRange(tabsLeft, this.GetStartColumn(), tabsWidth, tabHeight));
		}
	}

	[SpecialName]
	internal int GetStartRow()
	{
		return this.bounds.ᝤ();
	}

	[SpecialName]
	internal int GetStartColumn()
	{
		return this.bounds.ᝥ();
	}

	[SpecialName]
	internal int GetEndRow()
	{
		return this.bounds.ᝣ();
	}

	[SpecialName]
	internal int GetLastRowIndex()
	{
		return this.bounds.cne();
	}

	[SpecialName]
	internal int GetLastColumnIndex()
	{
		return this.bounds.cnd();
	}

	[SpecialName]
	internal int GetTotalSize()
	{
		return this.bounds.ᝡ();
	}

	[SpecialName]
	internal WorkbookViewBase GetActiveSheet()
	{
		return this.GetSheetView().ᝉ();
	}

	[SpecialName]
	internal HandleGroup GetHandles()
	{
		return this.handles;
	}

	[SpecialName]
	internal OverlaySelection GetSelection()
	{
		return this.selection;
	}

	[SpecialName]
	internal override ElementKind ᜄ()
	{
		return ElementKind.ᜁᠱ;
	}

	[SpecialName]
	internal bool IsTracking()
	{
		return this.tracking;
	}

	[SpecialName]
	internal void SetTracking(bool value)
	{
		this.tracking = value;
	}

	[SpecialName]
	internal IWorkbookApplication GetSheetView()
	{
		return this.application;
	}

	[SpecialName]
	internal bool IsPending()
	{
		return this.pending;
	}

	/// <summary>
	/// New selection, handles and bounds objects replace the old ones, so the range, active index
	/// and target list start empty; the two commands are kept.
	/// </summary>
	internal void FlushPending()
	{
		if (this.pending)
		{
			this.Initialize();
			this.resetRequired = true;
			this.pending = false;
		}
	}

	/// <summary>
	/// Returns null without running either command when GetViewInfo().ᜐ() is true. Otherwise it
	/// returns the chosen command only if its awaited result is true.
	/// </summary>
	internal async ClipboardResult<ChartComponent> RunAsyncTask(Context context, OperationRequest request)
	{
		if (this.GetViewInfo().ᜐ())
		{
			return null;
		}

		if (request.ᜀ())
		{
			if (await ActionHelper.ᜂ<bool>(this.positiveCommand.ᢤ(context, request)))
			{
				return this.positiveCommand;
			}
			return null;
		}

		if (await ActionHelper.ᜂ<bool>(this.negativeCommand.ᢤ(context, request)))
		{
			return this.negativeCommand;
		}
		return null;
	}

	internal void MarkPending()
	{
		this.pending = true;
	}

	internal void RefreshRange(ExecuteFlags value)
	{
		this.RefreshRange(this.CurrentRange(), value);
	}

	/// <summary>
	/// A pending reset is handled before anything else so that the fresh objects from FlushPending
	/// start from ViewState.Normal.
	/// </summary>
	internal override void cmz(Cell cell)
	{
		if (this.resetRequired)
		{
			this.ᡎ(cell, ViewState.Normal);
			this.cmx();
			this.resetRequired = false;
		}

		this.ᜄ(cell);
		this.ᜃ(cell, true);

		if (this.IsTracking())
		{
			// Painting happens only when cell.ᨽ reports the current range; both scales are saved
			// and forced to 100 for the duration, then put back at the end.
			if (cell.ᨽ(this.CurrentRange()))
			{
				ChartTransform transform = cell.nqx();
				int oldTransformScale = transform.ᜌ();
				int oldCellScale = cell.ᜩ();
				transform.ᜀ(100);
				cell.ᜀ(100);

				// Fill and border are drawn only in non-anchored mode, and the border stops one
				// unit short of the end-row and last-row values.
				cell.ᨾ(this.CurrentRange());

				if (!this.IsAnchoredEnd())
				{
					ElementCollection fill = cell.ᨕ(FillKind3.ᜆ);
					this.bounds.ᜀ(cell, fill, (PathStroke)null);
				}

				// Lays out the targets if the view state asks for it, then draws those whose ᝬ()
				// is false; the true ones are drawn after the border by ArrangeCells.
				this.selection.RefreshCells(cell);

				if (!this.IsAnchoredEnd())
				{
					PathStroke border = cell.ᨡ(BorderKind.ᜁ);
					cell.ᨼ(border, this.GetStartRow(), this.GetStartColumn(), this.GetEndRow() - 1, this.GetLastRowIndex() - 1);
				}

				this.selection.ArrangeCells(cell);

				this.handles.PaintHandles(cell);

				// Edge is the left of the selection range, i.e. the x returned by ArrangeHandles.
				// One line runs from the start across to that x, and a second runs down at that x
				// to the last-column value.
				if (!this.IsAnchoredEnd())
				{
					int edge = this.selection.GetRange().ᜀ();
					PathStroke line = cell.ᨡ(BorderKind.ᜁ);
					cell.ᨮ(line, this.GetStartRow(), this.GetStartColumn(), edge, this.GetStartColumn());
					cell.ᨮ(line, edge, this.GetStartColumn(), edge, this.GetLastColumnIndex());
				}

				cell.ᩀ();

				transform.ᜀ(oldTransformScale);
				cell.ᜀ(oldCellScale);
			}
		}
		else
		{
			// Not tracking: every target is cleared to ViewState.Hidden and every handle is
			// hidden.
			this.selection.ClearCells(cell);
			this.handles.DrawHandles(cell);
		}

		this.ᜂ(cell, true);
	}

	/// <summary>
	/// While tracking, the dispatcher is consulted first. If its kth() is true and the neighbouring
	/// sheet exists but its ᜃ() is false, CollectionHelper.ᜁ() is called and nothing moves. A false
	/// result from the dispatcher's ᜃ also stops the move.
	/// </summary>
	internal async ActionResult RunCommandAsync(Context context, bool forward)
	{
		if (this.IsTracking())
		{
			if (this.GetDispatcher().kth())
			{
				Geometry target = forward ? this.selection.GetNextCell() : this.selection.GetPreviousCell();
				if (target != null && !target.ᜃ())
				{
					CollectionHelper.ᜁ();
					return;
				}
			}

			if (!await ActionHelper.ᜂ<bool>(this.GetDispatcher().ᜃ(context)))
			{
				return;
			}
		}

		// Moves relative to the sheet collection's current index, not to the first visible target.
		if (forward)
		{
			await ActionHelper.ᜃ(this.selection.GetNextCommand(context));
		}
		else
		{
			await ActionHelper.ᜃ(this.selection.GetPreviousCommand(context));
		}
	}

	[SpecialName]
	private IActionDispatcher GetDispatcher()
	{
		return this.GetPanelContext().lri();
	}

	[SpecialName]
	private ViewInfo GetViewInfo()
	{
		return this.GetChartContext().ᜐ();
	}

	[SpecialName]
	private ChartContext GetChartContext()
	{
		return this.GetSheetView().ᝎ();
	}

	[SpecialName]
	private PanelContext GetPanelContext()
	{
		return this.GetSheetView().egf();
	}

	/// <summary>
	/// Builds all three parts together; HandleGroup and OverlaySelection both keep this painter as
	/// owner.
	/// </summary>
	private void Initialize()
	{
		this.selection = new CellPainter.OverlaySelection(this);
		this.handles = new CellPainter.HandleGroup(this);
		this.bounds = new GroupNode();
	}

	/// <summary>
	/// A no-op while not tracking, so handle and index changes made then request no repaint.
	/// </summary>
	private void RefreshRange(CellRange range, ExecuteFlags value)
	{
		if (this.IsTracking())
		{
			this.GetSheetView().ᜀ(range, ᢑ.ᜂ, value);
		}
	}

	/// <summary>
	/// Keeps the list of sheet targets laid out in a range. The targets start at activeIndex, or
	/// end there when fillBackward is set, and the list is rebuilt lazily during painting.
	/// </summary>
	internal class OverlaySelection
	{
		private readonly CellPainter owner;
		private readonly CellPainter.HitTarget.CellList cells;
		private CellRange range;
		/// <summary>
		/// When set, the next layout places sheets from activeIndex downward so that this sheet
		/// becomes the last visible target; layout clears it again.
		/// </summary>
		private bool fillBackward;
		/// <summary>
		/// Sheet index of the first target; it can become −1 when there are no sheets.
		/// </summary>
		private int activeIndex;
		internal OverlaySelection(CellPainter owner)
		{
			this.owner = owner;
			this.cells = new CellPainter.HitTarget.CellList(this);
			this.activeIndex = 0;
		}

		[SpecialName]
		internal bool IsOwnerAnchored()
		{
			return this.owner.IsAnchoredEnd();
		}

		[SpecialName]
		internal CellRange GetRange()
		{
			return this.range;
		}

		[SpecialName]
		internal void SetRange(CellRange value)
		{
			// An unchanged range causes no state change; a new one flags the state with
			// ImportMode.Single so the next paint re-lays out the targets.
			if (CellRange.ᜂ(this.range, value))
			{
				this.range = value;
				this.GetOwnerState().ᜁ(ImportMode.Single);
			}
		}

		[SpecialName]
		internal ViewInfo GetOwnerState()
		{
			return this.owner.GetViewInfo();
		}

		[SpecialName]
		internal CellPainter.HitTarget GetCurrentCell()
		{
			return this.cells[this.activeIndex];
		}

		[SpecialName]
		internal int GetActiveIndex()
		{
			return this.activeIndex;
		}

		/// <summary>
		/// The slant of each target's trapezoid; both edges use it, so a target is twice this wider
		/// than its text.
		/// </summary>
		[SpecialName]
		internal int GetIndentWidth()
		{
			if (!this.IsOwnerAnchored())
			{
				return 8;
			}
			return 0;
		}

		[SpecialName]
		internal CellPainter GetOwner()
		{
			return this.owner;
		}

		[SpecialName]
		internal int GetCellCount()
		{
			return this.cells.Count;
		}

		internal void ClearCells(Cell cell)
		{
			this.cells.Clear(cell, ViewState.Hidden);
		}

		/// <summary>
		/// Based on the collection's current index. With 3 sheets and current 2 this returns null;
		/// GetPreviousCell returns null at index 0.
		/// </summary>
		internal Geometry GetNextCell()
		{
			ᤚ sheets = this.owner.GetSheetView().ᝐ();
			int current = sheets.ᜃ();
			if (current < sheets.ᜄ() - 1)
			{
				return sheets.ᜀ(current + 1);
			}
			return null;
		}

		internal Geometry GetPreviousCell()
		{
			ᤚ sheets = this.owner.GetSheetView().ᝐ();
			int current = sheets.ᜃ();
			if (current > 0)
			{
				return sheets.ᜀ(current - 1);
			}
			return null;
		}

		/// <summary>
		/// Only points inside the range are tested against the targets, so targets that spill past
		/// the range's end cannot be hit there.
		/// </summary>
		internal HitTarget FindCell(int x, int y)
		{
			if (this.GetRange().ᜀ(x, y))
			{
				ChartTransform transform = this.owner.GetChartContext().ᜍ();
				return this.cells.FindCell(transform, x, y);
			}
			return null;
		}

		internal HitTarget GetCell(int index)
		{
			return this.cells[index];
		}

		internal Geometry FindCellFor(int x, int y)
		{
			HitTarget target = this.FindCell(x, y);
			if (target == null)
			{
				return null;
			}
			return target.GetCell();
		}

		internal void RefreshCells(Cell cell)
		{
			this.UpdateLayout(cell);
			this.cells.RenderCells(cell, false);
		}

		internal void ArrangeCells(Cell cell)
		{
			this.cells.RenderCells(cell, true);
		}

		/// <summary>
		/// Forward moves only if the last sheet is not already fully shown; with toEnd it jumps to
		/// the last sheet and fills backward so that sheet ends up at the right. The result is
		/// clamped to [0, last]. With no sheets, last is −1, so the index ends up −1.
		/// </summary>
		internal bool MoveActiveIndex(bool forward, bool toEnd, ExecuteFlags flags)
		{
			int first = 0;
			int last = this.owner.GetSheetView().ᝐ().ᜄ() - 1;
			int index = this.activeIndex;
			if (forward)
			{
				if (!this.IsLastVisible())
				{
					if (toEnd)
					{
						this.fillBackward = true;
					}
					index = (toEnd ? last : (this.activeIndex + 1));
				}
			}
			else
			{
				index = (toEnd ? first : (this.activeIndex - 1));
			}
			if (index < first)
			{
				index = first;
			}
			if (index > last)
			{
				index = last;
			}
			return this.SetActiveIndex(index, flags);
		}

		internal ActionResult GetNextCommand(Context context)
		{
			Geometry next = this.GetNextCell();
			if (next != null)
			{
				return next.ᜀ(context, true);
			}
			return ActionHelper.jtl;
		}

		internal ActionResult GetPreviousCommand(Context context)
		{
			Geometry previous = this.GetPreviousCell();
			if (previous != null)
			{
				return previous.ᜀ(context, true);
			}
			return ActionHelper.jtl;
		}

		/// <summary>
		/// Returns true only on a real change, which also flags the state and repaints the whole
		/// range.
		/// </summary>
		internal bool SetActiveIndex(int index, ExecuteFlags flags)
		{
			if (this.activeIndex != index)
			{
				this.activeIndex = index;
				this.GetOwnerState().ᜁ(ImportMode.Single);
				this.owner.RefreshRange(flags);
				return true;
			}
			return false;
		}

		internal void SelectSheet(ISheet sheet, ExecuteFlags flags)
		{
			int index = this.owner.GetSheetView().ᝐ().ᜁ(sheet);
			if (index >= 0)
			{
				this.SelectIndex(index, flags);
			}
		}

		/// <summary>
		/// Earlier sheets become the first target. A sheet at or past the last laid-out target is
		/// filled backward, e.g. active 2 with 4 targets moves for index 5 (5 − 2 + 1 = 4) but not
		/// for index 4. Sheets in between cause no change.
		/// </summary>
		internal void SelectIndex(int index, ExecuteFlags flags)
		{
			if (index < this.activeIndex)
			{
				this.SetActiveIndex(index, flags);
				return;
			}
			if (index - this.activeIndex + 1 >= this.GetCellCount())
			{
				this.fillBackward = true;
				this.SetActiveIndex(index, flags);
			}
		}

		internal bool ContainsCell(int x, int y)
		{
			return this.GetRange().ᜀ(x, y) && this.cells.ContainsCellAt(x, y);
		}

		[SpecialName]
		private bool IsLastVisible()
		{
			// True only when the last target is the collection's last sheet and its ᝤ() plus ᝣ()
			// does not pass the range's left plus width.
			if (this.GetCellCount() != 0)
			{
				HitTarget lastTarget = this.cells[this.GetCellCount() - 1];
				ᤚ sheets = this.owner.GetSheetView().ᝐ();
				if ((object)lastTarget.GetCell() == (object)sheets.ᜀ(sheets.ᜄ() - 1) && lastTarget.ᝤ() + lastTarget.ᝣ() <= this.range.ᜀ() + this.range.ᜂ())
				{
					return true;
				}
			}
			return false;
		}

		private void UpdateLayout(Cell cell)
		{
			// Works only when ᜐ or ᜑ is set on the view state. The ᜑ part re-aims activeIndex at
			// the current sheet, and the ᜐ part rebuilds the target list.
			if (this.GetOwnerState().ᜐ() | this.GetOwnerState().ᜑ())
			{
				IWorkbookApplication application = this.owner.GetSheetView();
				ᤚ sheets = application.ᝐ();
				if (this.GetOwnerState().ᜑ())
				{
					int current = sheets.ᜃ();
					if (current < this.activeIndex)
					{
						this.activeIndex = current;
						this.GetOwnerState().ᜁ(ImportMode.Single);
					}
					else if (current - this.activeIndex + 1 >= this.GetCellCount())
					{
						if (!this.IsLastVisible())
						{
							this.activeIndex = current;
							this.fillBackward = true;
							this.GetOwnerState().ᜁ(ImportMode.Single);
						}
					}
					else if (this.GetCellCount() > 1 && current - this.activeIndex + 2 == this.GetCellCount() && this.cells[this.GetCellCount() - 2].ᝡ() + this.GetIndentWidth() > this.range.ᜅ())
					{
						this.activeIndex = current;
						this.fillBackward = true;
						this.GetOwnerState().ᜁ(ImportMode.Single);
					}
					this.GetOwnerState().ᜀ(ImportMode.Double);
				}
				if (this.GetOwnerState().ᜐ())
				{
					this.cells.Reset(0);

					FillOptions fillOptions = this.cells.GetElementState();

					// With zero sheets this becomes −1 and no targets are built.
					this.activeIndex = Math.Min(this.activeIndex, sheets.ᜄ() - 1);
					if (this.activeIndex >= 0)
					{
						int top = this.range.ᜁ();
						int height = this.range.ᜃ();
						int usedWidth = 0;

						string fontName = FontConverter.ᜀ((IWorkbookSet)application.ddb());
						float zoom = this.GetOwner().ZoomFactor();
						// In forward mode sheets activeIndex + i are placed left to right until
						// the width is used; the target that crosses the width is kept. In
						// backward mode activeIndex drops each pass, so i + activeIndex stays
						// fixed and the loop ends only through the switch back to forward mode.
						for (int i = 0; i + this.activeIndex < sheets.ᜄ(); i++)
						{
							int sheetIndex = this.activeIndex;
							if (!this.fillBackward)
							{
								sheetIndex += i;
							}
							Geometry sheet = sheets.ᜀ(sheetIndex);
							HitTarget target = this.cells.Add();
							int left = this.range.ᜀ() + usedWidth;
							int width = target.Layout(cell, fillOptions, sheet, fontName, zoom, left, top, height);
							usedWidth += width;
							if (this.fillBackward)
							{
								int indent = this.GetIndentWidth() * 2;
								this.activeIndex--;
								// Example: 5 sheets, A = 4, range width 100, targets 40 wide,
								// indent 8. Sheets 4 and 3 give 80. Sheet 2 gives 120 + 16 > 100,
								// so it is dropped, activeIndex becomes 3, and the reversed list
								// shows sheets 3 and 4. If activeIndex runs below 0 first, the
								// remaining width is then filled forward.
								if (this.activeIndex < 0 || usedWidth + indent > this.range.ᜂ())
								{
									this.activeIndex++;
									bool exc = false;
									if (usedWidth + indent >= this.range.ᜂ() && this.GetCellCount() > 1)
									{
										exc = true;
										this.activeIndex++;
										i--;
										usedWidth -= width;
									}
									this.cells.Rearrange(this.range.ᜀ(), exc);
									this.fillBackward = false;
								}
							}
							else if (usedWidth >= this.range.ᜂ())
							{
								break;
							}
						}
					}
					this.cells.RemoveUIElements(cell, ViewState.Minimized);
					this.GetOwnerState().ᜀ(ImportMode.Single);
				}
			}
		}
	}

	/// <summary>
	/// One sheet's target: a trapezoid given by four corners, sized from its text and the
	/// selection's indent.
	/// </summary>
	internal class HitTarget : ShapeElement
	{
		private readonly CellPainter.HitTarget.CellList list;
		private Geometry cell;
		private CellValue2[] corners;
		internal HitTarget(CellPainter.HitTarget.CellList list) : base()
		{
			this.list = list;
			this.corners = new CellValue2[4];
		}

		[SpecialName]
		internal int GetHeight()
		{
			return this.ᝣ() + (int)this.ᝍ().ᜃ();
		}

		[SpecialName]
		internal CellValue2[] GetCorners()
		{
			return this.corners;
		}

		[SpecialName]
		internal CellPainter GetOwnerView()
		{
			return this.GetSelection().GetOwner();
		}

		[SpecialName]
		internal CellPainter.OverlaySelection GetSelection()
		{
			return this.list.GetSelection();
		}

		[SpecialName]
		internal override ElementKind ᜄ()
		{
			return ElementKind.ᜑ;
		}

		[SpecialName]
		internal Geometry GetCell()
		{
			return this.cell;
		}

		internal bool Contains(ChartTransform transform, int x, int y)
		{
			return this.GetOwnerView().TryPlaceCell(this, transform, x, y);
		}

		internal bool IsOnSheet(ISheet sheet)
		{
			return this.GetCell().ᜑ().Index == sheet.Index;
		}

		/// <summary>
		/// Example: indent 8 and text width 50 give width 66, with corner x at left, left + 8, left
		/// + 58 and left + 66. The return value is what callers advance by, and Rearrange uses the
		/// same GetHeight.
		/// </summary>
		internal int Layout(Cell target, FillOptions fillOptions, Geometry sheet, string fontName, float fontSize, int left, int top, int height)
		{
			this.cell = sheet;
			this.cmv(sheet.ᜅ());
			base.ᜎ(false);
			base.nuv(false);

			base.ᜀ(fontName, fontSize, CellBorderFlags.None, SystemColors.WindowText);
			((TextStyle)this).ᜁ(sheet.ᜎ());
			int indent = this.GetSelection().GetIndentWidth();
			int padding = indent * 2;
			this.ᜂ(target, fillOptions);
			int width = (int)this.ᜧ() + padding;
			this.corners[0].ᜀ(left);
			this.corners[0].ᜁ(top);
			this.corners[1].ᜀ(left + indent);
			this.corners[1].ᜁ(top + height);
			this.corners[2].ᜀ(left + width - indent);
			this.corners[2].ᜁ(top + height);
			this.corners[3].ᜀ(left + width);
			this.corners[3].ᜁ(top);
			this.ᣅ(left, top, width, height - 1);
			return this.GetHeight();
		}

		internal override void ᜀ(Cell target, FillOptions fillOptions)
		{
			base.ᜀ(SystemColors.WindowText);
			ElementCollection fill;
			PathStroke stroke;
			if (this.ᝬ())
			{
				fill = target.ᨕ(FillKind3.ᜑ);
				stroke = target.ᨡ(BorderKind.ᜈ);
			}
			else
			{
				ITab tab = this.GetCell().luu();
				// A tab ColorIndex of −2 uses the standard fill. Otherwise the tab color fills the
				// target, and the text turns black when R + G + B exceeds 384 (average above 128):
				// (200, 200, 0) = 400 gives black.
				if (tab.ColorIndex == -2)
				{
					fill = target.ᨕ(FillKind3.ᜐ);
				}
				else
				{
					Color tabColor = tab.Color;
					fill = target.nqu(tabColor);
					if (tabColor.R + tabColor.G + tabColor.B > 384)
					{
						base.ᜀ(Colors.Black);
					}
					else
					{
						base.ᜀ(Colors.White);
					}
				}
				stroke = target.ᨡ(BorderKind.ᜇ);
			}
			base.ᜀ(target, fill, stroke);
		}

		/// <summary>
		/// Moves all four corners and the ᝤ() position by the same offset, keeping the shape
		/// intact.
		/// </summary>
		internal void Shift(int offset)
		{
			for (int i = 0; i < this.corners.Length; i++)
			{
				ref CellValue2 corner = ref corners[i];
				corner.ᜀ(corner.ᜀ() + offset);
			}
			this.ᜊ(this.ᝤ() + offset);
		}

		internal class CellList : Rendering.UIList<HitTarget>
		{
			private readonly CellPainter.OverlaySelection selection;
			private readonly FillOptions fillOptions;
			internal CellList(CellPainter.OverlaySelection selection) : base()
			{
				this.selection = selection;
				this.fillOptions = new FillOptions();
			}

			[SpecialName]
			internal CellPainter.OverlaySelection GetSelection()
			{
				return this.selection;
			}

			[SpecialName]
			internal FillOptions GetElementState()
			{
				return this.fillOptions;
			}

			internal override Rendering CreateUIElement()
			{
				return new CellPainter.HitTarget(this);
			}

			internal bool ContainsCellAt(int x, int y)
			{
				for (int i = 0; i < this.Count; i++)
				{
					if (this[i].ᜅ(x, y))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Used after a backward fill, which added sheets right to left. Reversing and
			/// re-placing from the range's left gives left-to-right order; dropLast first removes
			/// the last-added target, which did not fit.
			/// </summary>
			internal void Rearrange(int left, bool dropLast)
			{
				if (dropLast)
				{
					base.SetCount(this.Count - 1);
				}
				base.Reverse();

				for (int i = 0; i < this.Count; i++)
				{
					HitTarget target = this[i];
					target.Shift(left - target.ᝤ());
					left += target.GetHeight();
				}
			}

			/// <summary>
			/// Searches from the end, so a later target wins where two overlap.
			/// </summary>
			internal CellPainter.HitTarget FindCell(ChartTransform transform, int x, int y)
			{
				int i = this.Count;
				while (i-- > 0)
				{
					CellPainter.HitTarget target = this[i];
					if (target.Contains(transform, x, y))
					{
						return target;
					}
				}
				return null;
			}

			internal CellPainter.HitTarget FindCellOnSheet(ISheet sheet)
			{
				int i = this.Count;
				while (i-- > 0)
				{
					CellPainter.HitTarget target = this[i];
					if (target.IsOnSheet(sheet))
					{
						return target;
					}
				}
				return null;
			}

			/// <summary>
			/// Draws only the targets whose ᝬ() equals selected, letting cmz draw the two groups at
			/// different points.
			/// </summary>
			internal void RenderCells(Cell cell, bool selected)
			{
				int i = this.Count;
				while (i-- > 0)
				{
					CellPainter.HitTarget target = this[i];
					if (target.ᝬ() == selected)
					{
						target.ᜀ(cell, this.GetElementState());
					}
				}
			}
		}
	}

	/// <summary>
	/// Four arrow handles in a fixed order, brz.ᜀ, ᜃ, ᜂ, ᜁ. Through HitTest these move to the first
	/// sheet, one back, one forward and to the last sheet.
	/// </summary>
	internal class HandleGroup
	{
		private readonly CellPainter owner;
		private CellPainter.ResizeHandle[] handles;
		internal HandleGroup(CellPainter owner)
		{
			this.owner = owner;
			this.handles = new CellPainter.ResizeHandle[4];

			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				brz type;
				switch (i)
				{
					case 0:
						type = brz.ᜀ;
						break;
					case 1:
						type = brz.ᜃ;
						break;
					case 2:
						type = brz.ᜂ;
						break;
					default:
						type = brz.ᜁ;
						break;
				}

				this.handles[i] = new CellPainter.ResizeHandle(this, type);
			}
		}

		[SpecialName]
		internal int GetHandleCount()
		{
			return this.handles.Length;
		}

		[SpecialName]
		internal bool IsOwnerReversed()
		{
			return this.GetOwner().IsAnchoredEnd();
		}

		[SpecialName]
		internal CellPainter GetOwner()
		{
			return this.owner;
		}

		internal bool ContainsPoint(int x, int y)
		{
			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				if (this.handles[i].ᜅ(x, y))
				{
					return true;
				}
			}
			return false;
		}

		internal void DrawHandles(Cell cell)
		{
			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				this.handles[i].DrawHandle(cell);
			}
		}

		internal void PaintHandles(Cell cell)
		{
			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				this.handles[i].cmz(cell);
			}
		}

		/// <summary>
		/// Stops at the first handle hit, so at most one handle moves the index per call.
		/// </summary>
		internal bool IsOnHandle(int x, int y)
		{
			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				if (this.handles[i].HitTest(x, y))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets each handle's visibility to whether the point lies on it.
		/// </summary>
		internal void MoveHandles(int x, int y)
		{
			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				this.handles[i].ContainsPointAt(x, y);
			}
		}

		internal void ResetHandles()
		{
			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				this.handles[i].SetVisible(false);
			}
		}

		/// <summary>
		/// Returns the x just past the last handle; UpdateRange uses it as the left of the targets.
		/// </summary>
		internal int ArrangeHandles(int left, int top, int width, int height)
		{
			int x = left;
			int y = top;
			int spacing = 1;
			if (!this.IsOwnerReversed())
			{
				x++;
				y++;
				spacing = 0;
			}
			for (int i = 0; i < this.GetHandleCount(); i++)
			{
				this.handles[i].ᣅ(x, y, width, height);
				x += width + spacing;
			}
			return x;
		}
	}

	internal class ResizeHandle : GroupNode
	{
		private readonly CellPainter.HandleGroup group;
		private readonly brz position;
		private readonly CellValue2[] corners;
		private EdgeInset outline;
		internal ResizeHandle(CellPainter.HandleGroup group, brz position) : base()
		{
			this.group = group;
			this.corners = new CellValue2[3];
			this.position = position;
		}

		[SpecialName]
		internal bool IsGroupReversed()
		{
			return this.group.IsOwnerReversed();
		}

		[SpecialName]
		internal bool IsLeftOrTop()
		{
			return this.position == brz.ᜀ || this.position == brz.ᜁ;
		}

		[SpecialName]
		internal bool IsRightOrBottom()
		{
			return this.position == brz.ᜂ || this.position == brz.ᜁ;
		}

		[SpecialName]
		internal CellValue2[] GetCorners()
		{
			return this.corners;
		}

		[SpecialName]
		internal EdgeInset GetOutline()
		{
			return this.outline;
		}

		[SpecialName]
		internal brz GetPosition()
		{
			return this.position;
		}

		[SpecialName]
		internal override ElementKind ᜄ()
		{
			return ElementKind.ᜁᠮ;
		}

		/// <summary>
		/// Returns whether the visibility actually changed.
		/// </summary>
		internal bool ContainsPointAt(int x, int y)
		{
			return this.SetVisible(this.ᜅ(x, y));
		}

		internal void DrawHandle(Cell cell)
		{
			this.ᡎ(cell, ViewState.Hidden);
		}

		internal bool SetVisible(bool visible)
		{
			if (this.ᝬ() != visible)
			{
				this.cmv(visible);
				this.cmu(false);
				// Repaints only this handle's own ᝠ() region.
				this.group.GetOwner().RefreshRange(this.ᝠ(), ExecuteFlags.ᜁ | ExecuteFlags.ᜂ);
				return true;
			}
			return false;
		}

		internal bool HitTest(int x, int y)
		{
			if (this.ᜅ(x, y))
			{
				CellRange range = CellRange.nse;
				CellPainter owner = this.group.GetOwner();
				// IsRightOrBottom picks the direction and IsLeftOrTop picks jumping to the end,
				// per the type order in HandleGroup. The return is true for any point on the
				// handle, even if the index did not move.
				if (owner.GetSelection().MoveActiveIndex(this.IsRightOrBottom(), this.IsLeftOrTop(), ExecuteFlags.ᜀ))
				{
					range = owner.CurrentRange();
				}
				// When ᝫ() is false, it is set through cmu(true), and a range for which ᜈ() holds
				// is replaced by this handle's own ᝠ() region.
				if (!this.ᝫ())
				{
					this.cmu(true);
					if (range.ᜈ())
					{
						range = this.ᝠ();
					}
				}
				if (!range.ᜈ())
				{
					owner.RefreshRange(range, ExecuteFlags.ᜁ | ExecuteFlags.ᜂ);
				}
				return true;
			}
			return false;
		}

		internal override void ᣅ(int left, int top, int width, int height)
		{
			base.ᣅ(left, top, width, height);
			// Example: width 17 gives size max(2, 425 / 100) = 4 and margin 6, so the arrow spans
			// left + 6 to left + 10 and reaches 4 above and below the middle.
			int size = Math.Max(2, width * 25 / 100);
			int margin = (width - size) / 2;
			int startX = left + margin;
			int endX = startX + size;
			int middleY = top + height / 2;
			int topY = middleY - size;
			int bottomY = middleY + size;
			// corners[0] is the tip; swapping puts it on the right for the forward handles.
			if (this.IsRightOrBottom())
			{
				int swap = startX;
				startX = endX;
				endX = swap;
			}
			this.corners[0].ᜀ(startX);
			this.corners[0].ᜁ(middleY);
			this.corners[1].ᜀ(endX);
			this.corners[1].ᜁ(topY);
			this.corners[2].ᜀ(endX);
			this.corners[2].ᜁ(bottomY);
			// The two jump-to-end handles also get a vertical bar just beyond the tip: at startX +
			// 1 when pointing right, or startX − 2 when pointing left.
			if (this.IsLeftOrTop())
			{
				int lineX = this.IsRightOrBottom() ? (startX + 1) : (startX - 2);
				this.outline.ᜀ(lineX, topY + 1, lineX, bottomY - 1);
			}
		}
	}
}
