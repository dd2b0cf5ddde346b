/*
 * Scrolls a set of panes together and computes their scroll-bar ranges. ScrollToAsync and
 * ScrollRangeAsync fill the shared scrollTargets list with the panes to move. RunScrollAsync
 * copies that list into MultiScrollStateMachine. The machine resets every pane's bounds, scrolls
 * each target and merges their change flags. When something changed in deferred mode, it marks
 * only the targets as UI-ready and awaits RunTargetScroll; if anything changed in either mode, it
 * reapplies all bars. The nested PaneScrollHandler implements RunTargetScroll: it recomputes pane
 * bounds, awaits ScrollPaneAsync, and only then rethrows any error from the bounds pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal abstract class MultiScrollHandler : ChartDrawer
{
	/// <summary>
	/// MultiScrollStateMachine passes its boundsChanged and rangeChanged flags in the animate and
	/// force slots.
	/// </summary>
	internal abstract ActionResult RunTargetScroll(
		Context request,
		SelectionContext.SurfaceCollection targetSet,
		List<SelectionContext> targets,
		bool animate,
		bool force,
		bool layoutChanged);

	/// <summary>
	/// Awaited before any pane moves, and only when the scroll is deferred.
	/// </summary>
	internal abstract ActionResult BeginTargetScroll(
		Context request);

	internal MultiScrollHandler(
		ContextBridge host)
		: base(host)
	{
		// Reused by every ScrollToAsync and ScrollRangeAsync call; RunScrollAsync copies it, so
		// refilling it does not disturb a scroll already running.
		scrollTargets = new List<SelectionContext>(1);
	}

	[SpecialName]
	internal RowLayoutState GetScrollContext()
	{
		// Casting through object throws InvalidCastException if the cell metrics are not a
		// RowLayoutState.
		return (RowLayoutState)(object)GetCellMetrics();
	}

	internal SelectionContext.SurfaceCollection GetTargetSet()
	{
		return GetScrollContext().lxl();
	}

	internal override int AdjustScrollValue(
		bool leading,
		bool vertical,
		bool forward,
		int value)
	{
		RowLayoutState layout = GetScrollContext();
		Worksheet sheet = layout.ᜱ();
		// Rows are checked when vertical and columns otherwise; only a value that fails the
		// sheet's check is moved, by a layout method chosen by axis and direction.
		if (!(vertical ? sheet.eph(value) : sheet.coh(value)))
		{
			if (vertical)
			{
				value = forward ? layout.ᜄ(value) : layout.ᜆ(value);
			}
			else
			{
				value = forward ? layout.ᜃ(value) : layout.ᜅ(value);
			}
		}

		return value;
	}

	internal override void SetScrollInfo(
		double ratio,
		int verticalOffset,
		int horizontalOffset,
		bool useRatio,
		bool horizontal,
		bool vertical)
	{
		SelectionContext.SurfaceCollection panes = GetTargetSet();
		bool frozen = GetScrollContext().ᜐ();
		bool hasTrailingColumns = horizontal && GetScrollContext().ᜮ();
		bool hasTrailingRows = vertical && GetScrollContext().ᜯ();
		// For example, with horizontal on, trailing columns and a frozen layout, the leading
		// column bar is hidden and linkColumns is false; when not frozen, both bars show and are
		// linked.
		bool showLeadingColumns = horizontal && (!hasTrailingColumns || !frozen);
		bool showLeadingRows = vertical && (!hasTrailingRows || !frozen);
		bool linkColumns = showLeadingColumns && hasTrailingColumns;
		bool linkRows = showLeadingRows && hasTrailingRows;
		int position = GetScrollModel().ᜇ();
		int minimum = GetScrollModel().ᜌ();
		int maximum = GetScrollModel().ᜋ();
		if (showLeadingRows)
		{
			SelectionContext pane = panes.FindPaneByState(true, true);
			int start = minimum;
			// The leading row bar gets minimum as both its start and next values.
			int next = start;
			int top = pane.BoundsY();
			int bottom = pane.CoordinateMap().ᜎ();
			int offset = verticalOffset;
			int length = pane.BoundsHeight();
			SetPaneBar(true, true, true, linkRows, start, next, top, bottom, offset, length);
		}
		else
		{
			SetPaneBar(true, true, false, linkRows, 0, 0, 0, 0, 0, 0);
		}

		if (hasTrailingRows)
		{
			SelectionContext pane = panes.FindPaneByState(false, true);
			int start = minimum;
			int next = start;
			// When the leading row bar is hidden, the trailing bar's top comes from the scroll
			// context instead of the pane's bounds.
			int top = showLeadingRows ? (pane.BoundsY() + 1) : GetScrollContext().ᝅ();
			int bottom = pane.CoordinateMap().ᜎ();
			int offset = verticalOffset;
			int length = pane.BoundsRight() - top;
			SetPaneBar(false, true, true, linkRows, start, next, top, bottom, offset, length);
		}
		else
		{
			SetPaneBar(false, true, false, linkRows, 0, 0, 0, 0, 0, 0);
		}

		// The split defaults to minimum plus the vertical offset; a column bar using the ratio
		// overwrites it.
		int splitPosition = minimum;
		if (vertical)
		{
			splitPosition += verticalOffset;
		}

		if (showLeadingColumns)
		{
			SelectionContext pane = panes.FindPaneByState(true, false);
			int left;
			if (useRatio)
			{
				// The cast truncates, so a ratio of 0.5 on a width of 201 gives 100.
				left = (int)(ratio * (double)pane.BoundsWidth());
				splitPosition = left;
			}
			else
			{
				left = pane.BoundsX();
			}

			int right = pane.CoordinateMap().ᜍ();
			int end = maximum;
			int width = pane.BoundsWidth();
			int offset = pane.BoundsBottom() - left;
			int length = horizontalOffset;
			SetPaneBar(true, false, true, linkColumns, left, right, end, width, offset, length);
		}
		else
		{
			SetPaneBar(true, false, false, linkColumns, 0, 0, 0, 0, 0, 0);
		}

		if (hasTrailingColumns)
		{
			SelectionContext pane = panes.FindPaneByState(false, false);
			int left;
			if (showLeadingColumns)
			{
				left = pane.BoundsX() + 1;
			}
			else if (useRatio)
			{
				// With no leading column bar, the ratio scales the scroll context's width rather
				// than the pane's.
				left = (int)(ratio * (double)GetScrollContext().ᝆ());
				splitPosition = left;
			}
			else
			{
				left = GetScrollContext().ᝄ();
			}

			int right = pane.CoordinateMap().ᜍ();
			int end = maximum;
			int width = GetScrollContext().ᝆ();
			int offset = pane.BoundsBottom() - left;
			int length = horizontalOffset;
			SetPaneBar(false, false, true, linkColumns, left, right, end, width, offset, length);
		}
		else
		{
			SetPaneBar(false, false, false, linkColumns, 0, 0, 0, 0, 0, 0);
		}

		// The split bar is shown only in ratio mode, offset by the split position minus the
		// model's position.
		if (useRatio)
		{
			int start = position;
			int end = maximum;
			int offset = splitPosition - start;
			int length = horizontalOffset;
			SetSplitBar(true, start, end, offset, length);
		}
		else
		{
			SetSplitBar(false, 0, 0, 0, 0);
		}
	}

	internal override void ApplyScrollState(
		bool leading,
		bool vertical)
	{
		// Bars for which the sheet's check returns false are left untouched.
		if (!GetScrollSheet().ᜀ(leading, vertical))
		{
			return;
		}

		SelectionContext pane = GetTargetSet().FindPaneByState(leading, vertical);
		SheetLayout layout = pane.RefreshVertical();
		int available = vertical ? layout.osz().ᜃ() : layout.osy().ᜃ();
		// A pane with no room on this axis keeps its bar settings unchanged.
		if (available <= 0)
		{
			return;
		}

		SpreadsheetGear.IRange usedRange = GetScrollContext().ᜱ().ᜟ();
		int scrollPosition;
		int visibleEnd;
		int firstIndex;
		int lastIndex;
		int usedEnd;
		int minimumEnd;
		if (vertical)
		{
			scrollPosition = layout.otd();
			visibleEnd = layout.ᜫ();
			firstIndex = pane.RowOffset();
			lastIndex = pane.RowAt();
			// Last used index: a used range starting at row 3 with 5 rows ends at 7.
			usedEnd = usedRange.Row + usedRange.RowCount - 1;
			minimumEnd = 20;
		}
		else
		{
			scrollPosition = layout.ᜣ();
			visibleEnd = layout.ᜱ();
			firstIndex = pane.ColumnOffset();
			lastIndex = pane.ColumnAt();
			usedEnd = usedRange.Column + usedRange.ColumnCount - 1;
			minimumEnd = 8;
		}

		// The maximum is the larger of the visible end, the used end and a floor of 20 rows or 8
		// columns, then capped at lastIndex. For example, visible end 15, used end 7 and lastIndex
		// 1000 give 20.
		int minimum = firstIndex;
		int maximum = visibleEnd;
		maximum = Math.Max(maximum, usedEnd);
		maximum = Math.Max(maximum, minimumEnd);
		maximum = Math.Min(maximum, lastIndex);
		int smallChange = 1;
		// This default page size is kept only if the later branches do not replace it.
		int largeChange = maximum - minimum - 1;
		int value;
		if (visibleEnd < maximum)
		{
			ChartTransform transform = GetScrollContext().jyw();
			try
			{
				int end = maximum;
				// The paired jyx call runs in finally, so it runs even when this page-size
				// computation throws.
				int pageSize = (vertical ? layout.ᜅ(transform, end) : layout.ᜄ(transform, end)) - scrollPosition;
				if (pageSize > 0)
				{
					// For example, maximum 20, scroll position 5 and a page size of 10 give a
					// large change of 6.
					largeChange = maximum - pageSize - scrollPosition + 1;
				}
			}
			finally
			{
				GetScrollContext().jyx();
			}
		}
		else
		{
			// When the view already reaches the maximum, the page size is capped at the available
			// room.
			largeChange = Math.Min(largeChange, available);
		}

		largeChange = Math.Max(largeChange, 1);
		value = CollectionHelper.ᜀ(minimum, scrollPosition, maximum);
		// An empty or inverted range collapses every setting to 1, so the sheet never receives a
		// maximum below its minimum.
		if (maximum <= minimum)
		{
			int single = 1;
			largeChange = single;
			smallChange = single;
			value = single;
			maximum = single;
			minimum = single;
		}

		GetScrollSheet().ᜀ(leading, vertical, minimum, maximum, smallChange, largeChange, value);
	}

	internal override ClipboardResult<bool> ScrollToAsync(
		Context request,
		bool vertical,
		ScrollKind kind,
		bool byPage,
		int amount,
		bool wrap)
	{
		SelectionContext.SurfaceCollection panes = GetTargetSet();
		// Collects the visible panes along the axis into the shared list; the scroll always runs
		// deferred.
		panes.CollectVisiblePanes(scrollTargets, vertical);
		return ActionHelper.ᜂ<bool>(RunScrollAsync(request, panes, scrollTargets, vertical, kind, byPage, amount, wrap, true));
	}

	internal override ClipboardResult<bool> ScrollRangeAsync(
		Context request,
		bool leading,
		bool vertical,
		ScrollKind kind,
		bool byPage,
		int amount,
		bool wrap,
		bool defer)
	{
		SelectionContext.SurfaceCollection panes = GetTargetSet();
		panes.CollectPanes(scrollTargets, leading, vertical);
		return ActionHelper.ᜂ<bool>(RunScrollAsync(request, panes, scrollTargets, vertical, kind, byPage, amount, wrap, defer));
	}

	internal ClipboardResult<bool> RunScrollAsync(
		Context request,
		SelectionContext.SurfaceCollection targetSet,
		List<SelectionContext> targets,
		bool vertical,
		ScrollKind kind,
		bool byPage,
		int amount,
		bool wrap,
		bool defer)
	{
		MultiScrollStateMachine stateMachine = default(MultiScrollStateMachine);
		stateMachine.owner = this;
		stateMachine.request = request;
		stateMachine.targetSet = targetSet;
		// Copied because the caller's list is scrollTargets, which the next scroll call refills.
		stateMachine.targets = new List<SelectionContext>(targets);
		stateMachine.vertical = vertical;
		stateMachine.kind = kind;
		stateMachine.byPage = byPage;
		stateMachine.amount = amount;
		stateMachine.wrap = wrap;
		stateMachine.defer = defer;
		stateMachine.builder = AsyncBuilder2<bool>.ᜀ();
		stateMachine.state = -1;
		AsyncBuilder2<bool> builder = stateMachine.builder;
		builder.ᜀ(ref stateMachine);
		return stateMachine.builder.ᜁ();
	}

	private void SetPaneBar(
		bool leading,
		bool vertical,
		bool visible,
		bool linked,
		int start,
		int next,
		int position,
		int end,
		int offset,
		int length)
	{
		// Negative offsets and lengths become 0; for example, -3 is passed as 0.
		offset = Math.Max(0, offset);
		length = Math.Max(0, length);
		GetScrollSheet().ᜀ(leading, vertical, visible, linked, start, next, position, end, offset, length);
	}

	private void SetSplitBar(
		bool visible,
		int start,
		int end,
		int offset,
		int length)
	{
		offset = Math.Max(0, offset);
		length = Math.Max(0, length);
		GetScrollSheet().ᜀ(visible, start, end, offset, length);
	}

	internal abstract class PaneScrollHandler : MultiScrollHandler
	{
		internal abstract void SetPaneActive(
			bool active);

		internal abstract void ApplyPaneBounds(
			CellRange paneRange,
			CellRange contentRange);

		internal abstract ActionResult ScrollPaneAsync(
			Context request,
			SelectionContext.SurfaceCollection targetSet);

		internal PaneScrollHandler(
			ContextBridge host)
			: base(host)
		{
		}

		/// <summary>
		/// Starts both ranges from the pane's bounds and scroll ends, then works out how far each
		/// range runs past the pane's limit on each axis. Both ranges are pulled back by the larger
		/// overshoot. For example, an overshoot of 5 for the content range and -2 for the pane
		/// range shifts both back by 5. When the same object is passed for both ranges, each
		/// assignment and each shift applies to that one range.
		/// </summary>
		internal void ComputePaneBounds(
			SelectionContext pane,
			CellRange paneRange,
			CellRange contentRange)
		{
			ScrollBoundsInfo bounds = pane.Metrics().oth();
			contentRange.ᜂ(bounds.ᜐ(), bounds.ᜑ());
			int endX = pane.GetScrollEndX(false);
			int endY = pane.GetScrollEndY(false);
			paneRange.ᜂ(endX, endY);
			int overflowX = Math.Max(contentRange.ᜅ() - (bounds.ᜐ() + pane.Metrics().ᜂ() + bounds.oum() + 1), paneRange.ᜅ() - (endX + pane.Metrics().ᜉ() + 1));
			if (overflowX > 0)
			{
				contentRange.ᜂ(contentRange.ᜂ() - overflowX);
				paneRange.ᜂ(paneRange.ᜂ() - overflowX);
			}

			int overflowY = Math.Max(contentRange.ᜇ() - (bounds.ᜑ() + pane.Metrics().ᜃ() + bounds.oun() + 1), paneRange.ᜇ() - (endY + pane.Metrics().ᜈ() + 1));
			if (overflowY > 0)
			{
				contentRange.ᜃ(contentRange.ᜃ() - overflowY);
				paneRange.ᜃ(paneRange.ᜃ() - overflowY);
			}

			ApplyPaneBounds(paneRange, contentRange);
		}

		internal override ActionResult RunTargetScroll(
			Context request,
			SelectionContext.SurfaceCollection targetSet,
			List<SelectionContext> targets,
			bool animate,
			bool force,
			bool layoutChanged)
		{
			PaneScrollStateMachine stateMachine = default(PaneScrollStateMachine);
			stateMachine.owner = this;
			stateMachine.request = request;
			stateMachine.targetSet = targetSet;
			stateMachine.targets = targets;
			stateMachine.animate = animate;
			stateMachine.force = force;
			stateMachine.builder = AsyncBuilder.ᜀ();
			stateMachine.state = -1;
			AsyncBuilder builder = stateMachine.builder;
			builder.ᜀ(ref stateMachine);
			return stateMachine.builder.ᜁ();
		}

		private struct PaneScrollStateMachine : IStateMachine
		{
			public int state;

			public AsyncBuilder builder;

			public PaneScrollHandler owner;

			public bool animate;

			public bool force;

			public SelectionContext.SurfaceCollection targetSet;

			public List<SelectionContext> targets;

			public Context request;

			/// <summary>
			/// Holds an error from the bounds pass so ScrollPaneAsync still runs before the error
			/// is rethrown.
			/// </summary>
			private Exception caughtException;

			private object pendingAwaiter;

			void IStateMachine.ᜀ()
			{
				int currentState = state;
				PaneScrollHandler handler = owner;
				try
				{
					AwaitResult awaiter;
					if (currentState != 0)
					{
						handler.SetPaneActive(animate | force);
						caughtException = null;
						try
						{
							if (animate | force)
							{
								// Panes outside the targets take bounds from their own extent;
								// targets take them from header-based ranges, and only when their
								// bounds report a change.
								for (int i = 0; i < targetSet.Count; i++)
								{
									SelectionContext pane = targetSet[i];
									if (!targets.Contains(pane))
									{
										CellRange extent = pane.GetExtent();
										handler.ComputePaneBounds(pane, extent, extent);
										continue;
									}

									ScrollBoundsInfo bounds = pane.Metrics().oth();
									if (!bounds.ᜉ())
									{
										continue;
									}

									if (bounds.ᜅ())
									{
										SheetHeaderPanel header = pane.GetRenderer();
										if (header.HasHeight())
										{
											CellRange range = CellRange.ᜀ(header.Left(), header.Top(), header.DataStartRow() + 1, header.EndY() + 1);
											handler.ComputePaneBounds(pane, range, range);
										}
									}
									else if (bounds.ᜆ())
									{
										SheetHeaderPanel header = pane.GetRenderer();
										if (header.HasWidth())
										{
											CellRange range = CellRange.ᜀ(header.Left(), header.Top(), header.EndX() + 1, header.SheetColumnCount() + 1);
											handler.ComputePaneBounds(pane, range, range);
										}
									}
								}
							}

							for (int i = 0; i < targets.Count; i++)
							{
								SelectionContext pane = targets[i];
								ScrollBoundsInfo bounds = pane.Metrics().oth();
								// Targets with neither an offset change nor a range change are
								// skipped.
								if (!(bounds.ᜄ() | bounds.ᜋ()))
								{
									continue;
								}

								CellRange2 previous = default(CellRange2);
								bounds.ᜀ(ref previous, false, false);
								// The pane's scroll model is configured with these fixed search,
								// font and chart settings before the previous range is passed to
								// it.
								SearchScope scope = SearchScope.Values | SearchScope.Comments | SearchScope.Names;
								FontStyles styles = FontStyles.Underline;
								ChartElements elements = ChartElements.None;
								ScrollModel model = pane.GetScrollModel();
								model.ᜀ(scope, styles, elements);
								model.ona().ᜀ(previous);
								if (!(bounds.ᜉ() | bounds.ᜋ()))
								{
									continue;
								}

								CellRange paneRange = bounds.ouo();
								CellRange contentRange = bounds.ᜏ();
								// When the content range's check returns true, this pane's bounds
								// are not recomputed.
								if (contentRange.ᜈ())
								{
									continue;
								}

								CellRange2 current = default(CellRange2);
								// Copies two coordinates from the previous range and picks a third
								// by the sign of the scroll delta; the result goes to the model
								// only when its check passes.
								if (bounds.ᜀ(ref current, true, true))
								{
									if (bounds.ᜅ())
									{
										current.ᜀ(previous.ᜃ());
										current.ᜁ(previous.ᜄ());
										if (bounds.ᜇ().ᜄ() > 0)
										{
											current.ᜃ(previous.ᜌ());
										}
										else
										{
											current.ᜂ(previous.ᜋ());
										}
									}
									else if (bounds.ᜆ())
									{
										current.ᜂ(previous.ᜋ());
										current.ᜃ(previous.ᜌ());
										if (bounds.ᜈ().ᜄ() > 0)
										{
											current.ᜁ(previous.ᜄ());
										}
										else
										{
											current.ᜀ(previous.ᜃ());
										}
									}

									if (current.evy())
									{
										model.ona().ᜁ(current);
									}
								}

								handler.ComputePaneBounds(pane, paneRange, contentRange);
							}
						}
						catch (Exception exception)
						{
							caughtException = exception;
						}

						// Runs even when the bounds pass failed, so the panes are always scrolled
						// before any error surfaces.
						awaiter = handler.ScrollPaneAsync(request, targetSet).ᜃ();
						if (!awaiter.ᜁ())
						{
							state = 0;
							pendingAwaiter = awaiter;
							builder.ᜀ(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = (AwaitResult)pendingAwaiter;
						pendingAwaiter = null;
						state = -1;
					}

					// The stored error is rethrown after the pane scroll completes and faults this
					// machine's result.
					awaiter.ᜂ();
					Exception error = caughtException;
					if (error != null)
					{
						throw error;
					}

					caughtException = null;
				}
				catch (Exception exception)
				{
					state = -2;
					builder.ᜀ(exception);
					return;
				}

				state = -2;
				builder.ᜂ();
			}

			[DebuggerHidden]
			void IStateMachine.ᜀ(
				IStateMachine stateMachine)
			{
				builder.ᜀ(stateMachine);
			}
		}
	}

	/// <summary>
	/// State 0 resumes after BeginTargetScroll, 1 after RunTargetScroll, -1 starts the machine and
	/// -2 ends it. The flags live in fields so they survive a suspension.
	/// </summary>
	private struct MultiScrollStateMachine : IStateMachine
	{
		public int state;

		public AsyncBuilder2<bool> builder;

		public List<SelectionContext> targets;

		public bool defer;

		public MultiScrollHandler owner;

		public Context request;

		public SelectionContext.SurfaceCollection targetSet;

		public bool vertical;

		public ScrollKind kind;

		public bool byPage;

		public int amount;

		public bool wrap;

		private bool offsetChanged;

		private bool boundsChanged;

		private bool rangeChanged;

		private bool layoutChanged;

		private int targetCount;

		private object pendingAwaiter;

		void IStateMachine.ᜀ()
		{
			int currentState = state;
			MultiScrollHandler handler = owner;
			bool result;
			try
			{
				AwaitResult awaiter;
				if (currentState == 1)
				{
					awaiter = (AwaitResult)pendingAwaiter;
					pendingAwaiter = null;
					state = -1;
					awaiter.ᜂ();
					// After a deferred target scroll, every pane is marked UI-ready again and the
					// bars are refreshed.
					targetSet.SetAllUiReady(true);
					handler.ApplyAllScrollStates();
				}
				else
				{
					if (currentState == 0)
					{
						awaiter = (AwaitResult)pendingAwaiter;
						pendingAwaiter = null;
						state = -1;
						awaiter.ᜂ();
					}
					else
					{
						offsetChanged = false;
						boundsChanged = false;
						rangeChanged = false;
						layoutChanged = false;
						targetCount = targets.Count;
						if (defer)
						{
							awaiter = ActionHelper.ᜃ(handler.BeginTargetScroll(request)).ᜃ();
							if (!awaiter.ᜁ())
							{
								state = 0;
								pendingAwaiter = awaiter;
								builder.ᜀ(ref awaiter, ref this);
								return;
							}

							awaiter.ᜂ();
						}
					}

					for (int i = 0; i < targetSet.Count; i++)
					{
						// Resets bounds on every pane in the set, not only the targets, before any
						// of them scrolls.
						targetSet[i].Metrics().oth().ᜂ();
					}

					for (int i = 0; i < targetCount; i++)
					{
						targets[i].RefreshVertical().ᜀ(vertical, kind, byPage, amount, wrap);
					}

					for (int i = 0; i < targetCount; i++)
					{
						ScrollBoundsInfo bounds = targets[i].RefreshVertical().oth();
						offsetChanged |= bounds.ᜄ();
						boundsChanged |= bounds.ᜉ();
						rangeChanged |= bounds.ᜋ();
						layoutChanged |= bounds.ᜎ();
						// The flags accumulate, so in deferred mode ᜁ() runs only on targets
						// before the first change. For example, if target A is unchanged and B
						// changes, only A gets it.
						if (!defer || !(offsetChanged | rangeChanged | layoutChanged))
						{
							bounds.ᜁ();
						}
					}

					if (offsetChanged | rangeChanged | layoutChanged)
					{
						if (defer)
						{
							// During the deferred scroll, only the targets are UI-ready; every
							// other pane in the set is not.
							targetSet.SetAllUiReady(false);
							for (int i = 0; i < targetCount; i++)
							{
								targets[i].SetUiReady(true);
							}

							awaiter = ActionHelper.ᜃ(handler.RunTargetScroll(request, targetSet, targets, boundsChanged, rangeChanged, layoutChanged)).ᜃ();
							if (!awaiter.ᜁ())
							{
								state = 1;
								pendingAwaiter = awaiter;
								builder.ᜀ(ref awaiter, ref this);
								return;
							}

							awaiter.ᜂ();
							targetSet.SetAllUiReady(true);
						}

						handler.ApplyAllScrollStates();
					}
				}

				// Only offset and range changes make the result true; a bounds or layout change
				// alone yields false.
				result = offsetChanged | rangeChanged;
			}
			catch (Exception exception)
			{
				state = -2;
				builder.ᜀ(exception);
				return;
			}

			state = -2;
			builder.ᜀ(result);
		}

		[DebuggerHidden]
		void IStateMachine.ᜀ(
			IStateMachine stateMachine)
		{
			builder.ᜀ(stateMachine);
		}
	}

	private List<SelectionContext> scrollTargets;
}
