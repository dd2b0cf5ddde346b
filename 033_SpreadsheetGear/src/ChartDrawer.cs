/*
 * Turns scroll-bar events into scroll requests and keeps the scroll bars in step with the view. It
 * leaves bar layout and the actual scrolling to subclasses. The accessors form a chain from the
 * host: GetHost gives GetScrollSheet, and that gives GetScrollModel and GetScrollRange, which the
 * other getters read through. BeginScroll runs a hand-built async state machine. It reads the
 * event's position and type, awaits ScrollRangeAsync and then sets or clears the suspended flag.
 * While that flag is set, ApplyAllScrollStates does nothing, so bar ranges stay frozen during a
 * thumb drag until ThumbPosition or EndScroll clears it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal abstract class ChartDrawer
{
	/// <summary>
	/// Lays out the pane bars and the split bar; when useRatio is set, ratio scales a width to
	/// place the split.
	/// </summary>
	internal abstract void SetScrollInfo(
		double ratio,
		int verticalOffset,
		int horizontalOffset,
		bool useRatio,
		bool horizontal,
		bool vertical);

	/// <summary>
	/// Refreshes one of the four bars, picked by leading and vertical; ApplyAllScrollStates calls
	/// it for every combination.
	/// </summary>
	internal abstract void ApplyScrollState(
		bool leading,
		bool vertical);

	internal abstract ClipboardResult<bool> ScrollToAsync(
		Context request,
		bool vertical,
		ScrollKind kind,
		bool byPage,
		int amount,
		bool wrap = true);

	/// <summary>
	/// BeginScroll awaits this for thumb and step events; defer is passed through to the subclass's
	/// scroll run.
	/// </summary>
	internal abstract ClipboardResult<bool> ScrollRangeAsync(
		Context request,
		bool leading,
		bool vertical,
		ScrollKind kind,
		bool byPage,
		int amount,
		bool wrap = true,
		bool defer = true);

	internal ChartDrawer(
		ContextBridge host)
	{
		this.host = host;
		// The suspended flag is not set here, so it starts false and bar refreshes are allowed
		// from the start.
		enabled = true;
	}

	[SpecialName]
	internal virtual bool CanScroll()
	{
		return true;
	}

	[SpecialName]
	internal IActionDispatcher GetLayoutInfo()
	{
		return GetScrollRange().lri();
	}

	[SpecialName]
	internal ViewInfo GetViewInfo()
	{
		return GetScrollModel().ᜐ();
	}

	[SpecialName]
	internal ContextBridge GetHost()
	{
		return host;
	}

	[SpecialName]
	internal PartBuilder GetCellMetrics()
	{
		return GetScrollModel().ᜑ();
	}

	[SpecialName]
	internal ChartContext GetScrollModel()
	{
		return GetScrollSheet().ᝎ();
	}

	[SpecialName]
	internal bool IsEnabled()
	{
		return enabled;
	}

	[SpecialName]
	internal void SetEnabled(
		bool value)
	{
		enabled = value;
	}

	[SpecialName]
	internal bool IsSuspended()
	{
		return suspended;
	}

	[SpecialName]
	internal PanelContext GetScrollRange()
	{
		return GetScrollSheet().egf();
	}

	[SpecialName]
	internal IWorkbookApplication GetScrollSheet()
	{
		return GetHost().ᜆ();
	}

	internal void ScrollIfNeeded()
	{
		// Bars are reapplied and the render stage advanced only when the view info's check returns
		// true; otherwise nothing changes.
		if (GetViewInfo().ᜍ())
		{
			ApplyAllScrollStates();
			GetViewInfo().ᜀ(RenderStage.ᜃ);
		}
	}

	/// <summary>
	/// The base returns the value unchanged; BeginScroll calls this only for ThumbTrack, with
	/// forward computed from the current bar value.
	/// </summary>
	internal virtual int AdjustScrollValue(
		bool leading,
		bool vertical,
		bool forward,
		int value)
	{
		return value;
	}

	internal ActionResult BeginScroll(
		Context request,
		object sender,
		Handler options,
		bool animate,
		bool force)
	{
		// State -1 marks a fresh start; the returned result completes when the machine reaches
		// state -2.
		ScrollStateMachine stateMachine = default(ScrollStateMachine);
		stateMachine.owner = this;
		stateMachine.request = request;
		stateMachine.options = options;
		stateMachine.animate = animate;
		stateMachine.force = force;
		stateMachine.builder = AsyncBuilder.ᜀ();
		stateMachine.state = -1;
		AsyncBuilder builder = stateMachine.builder;
		builder.ᜀ(ref stateMachine);
		return stateMachine.builder.ᜁ();
	}

	internal void Notify(
		ExecuteFlags flags)
	{
		GetScrollModel().ᜀ(flags);
	}

	internal void ApplyAllScrollStates()
	{
		// Skipped during a drag, so the bars are not rewritten while ThumbTrack scrolls are still
		// arriving.
		if (suspended)
		{
			return;
		}

		ApplyScrollState(true, true);
		ApplyScrollState(false, true);
		ApplyScrollState(true, false);
		ApplyScrollState(false, false);
	}

	private ContextBridge host;

	private bool enabled;

	/// <summary>
	/// Set after a ThumbTrack scroll; cleared by ThumbPosition or by an EndScroll that finds it
	/// set, each followed by one bar refresh.
	/// </summary>
	private bool suspended;

	/// <summary>
	/// States 0, 1 and 2 are resume points after the step, ThumbTrack and ThumbPosition awaits; -1
	/// starts the machine and -2 ends it.
	/// </summary>
	private struct ScrollStateMachine : IStateMachine
	{
		public int state;

		public AsyncBuilder builder;

		public Handler options;

		public ChartDrawer owner;

		public Context request;

		public bool animate;

		public bool force;

		/// <summary>
		/// Holds the awaiter across a suspension; each resume case reads it back and clears it
		/// before fetching the result.
		/// </summary>
		private object pendingAwaiter;

		void IStateMachine.ᜀ()
		{
			int currentState = state;
			ChartDrawer drawer = owner;
			try
			{
				Awaiter<bool> awaiter;
				switch (currentState)
				{
					case 0:
						awaiter = (Awaiter<bool>)pendingAwaiter;
						pendingAwaiter = null;
						state = -1;
						awaiter.ᜀ();
						break;
					// Resumed after a ThumbTrack scroll; it suspends refreshes just as the
					// synchronous path does.
					case 1:
						awaiter = (Awaiter<bool>)pendingAwaiter;
						pendingAwaiter = null;
						state = -1;
						awaiter.ᜀ();
						drawer.suspended = true;
						break;
					case 2:
						awaiter = (Awaiter<bool>)pendingAwaiter;
						pendingAwaiter = null;
						state = -1;
						awaiter.ᜀ();
						drawer.suspended = false;
						drawer.ApplyScrollState(animate, force);
						break;
					default:
					{
						// Math.Round uses banker's rounding, so 12.5 gives 12 and 13.5 gives 14.
						int position = (int)Math.Round(options.ᜀ());
						ScrollEventType eventType = options.ᜁ();
						switch (eventType)
						{
							case ScrollEventType.EndScroll:
								// EndScroll scrolls nothing; it only ends a drag by clearing the
								// flag and refreshing the bar.
								if (drawer.suspended)
								{
									drawer.suspended = false;
									drawer.ApplyScrollState(animate, force);
								}

								break;
							case ScrollEventType.ThumbPosition:
								// animate and force go into the leading and vertical slots, so
								// they choose which pane bar the scroll applies to.
								awaiter = ActionHelper.ᜂ<bool>(drawer.ScrollRangeAsync(request, animate, force, ScrollKind.Thumb, false, position)).ᜁ();
								// When the scroll has not completed, the state is saved and the
								// builder calls back into case 2 later.
								if (!awaiter.ᜁ())
								{
									state = 2;
									pendingAwaiter = awaiter;
									builder.ᜀ(ref awaiter, ref this);
									return;
								}

								awaiter.ᜀ();
								drawer.suspended = false;
								drawer.ApplyScrollState(animate, force);
								break;
							case ScrollEventType.ThumbTrack:
							{
								// For example, a bar currently at 10 dragged to 14 gives forward =
								// true.
								bool forward = position > drawer.GetScrollSheet().ᜁ(animate, force).ᜄ();
								position = drawer.AdjustScrollValue(animate, force, forward, position);
								awaiter = ActionHelper.ᜂ<bool>(drawer.ScrollRangeAsync(request, animate, force, ScrollKind.Thumb, false, position)).ᜁ();
								if (!awaiter.ᜁ())
								{
									state = 1;
									pendingAwaiter = awaiter;
									builder.ᜀ(ref awaiter, ref this);
									return;
								}

								awaiter.ᜀ();
								drawer.suspended = true;
								break;
							}
							case ScrollEventType.LargeDecrement:
							case ScrollEventType.LargeIncrement:
							case ScrollEventType.SmallDecrement:
							case ScrollEventType.SmallIncrement:
							{
								ScrollEventType stepType = options.ᜁ();
								bool smallIncrement = stepType == ScrollEventType.SmallIncrement;
								bool smallDecrement = stepType == ScrollEventType.SmallDecrement;
								bool largeIncrement = stepType == ScrollEventType.LargeIncrement;
								bool largeDecrement = stepType == ScrollEventType.LargeDecrement;
								if (!(smallIncrement | smallDecrement | largeIncrement | largeDecrement))
								{
									break;
								}

								// Increments scroll forward and decrements backward. byPage is
								// true only for the large events, and the
								// amount is always 1.
								awaiter = ActionHelper.ᜂ<bool>(drawer.ScrollRangeAsync(request, animate, force, (smallIncrement | largeIncrement) ? ScrollKind.Forward : ScrollKind.Backward, largeIncrement | largeDecrement, 1)).ᜁ();
								if (!awaiter.ᜁ())
								{
									state = 0;
									pendingAwaiter = awaiter;
									builder.ᜀ(ref awaiter, ref this);
									return;
								}

								awaiter.ᜀ();
								break;
							}
						}

						break;
					}
				}
			}
			catch (Exception exception)
			{
				// Marks the machine finished and faults the returned result with the exception.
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

	internal enum ScrollKind
	{
		Unspecified,
		Backward,
		Forward,
		Thumb,
		Start,
		End
	}
}
