/// <summary>
/// Drives a single-surface view. SetScrollInfo hides both trailing bars and shows the leading bars
/// only for enabled axes, sized from the scroll model. ApplyScrollState writes a fixed range, and
/// both scroll calls return a completed false without moving anything.
/// </summary>
internal abstract class SimpleScrollHandler : ChartDrawer
{
	internal override void SetScrollInfo(
		double ratio,
		int verticalOffset,
		int horizontalOffset,
		bool useRatio,
		bool horizontal,
		bool vertical)
	{
		int position = GetScrollModel().ᜇ();
		int extent = GetScrollModel().ᜈ();
		int minimum = GetScrollModel().ᜌ();
		int maximum = GetScrollModel().ᜋ();
		int width = GetScrollModel().ᜉ();
		int height = GetScrollModel().ᜊ();
		GetScrollSheet().ᜀ(false, true, false, false, 0, 0, 0, 0, 0, 0);
		GetScrollSheet().ᜀ(false, false, false, false, 0, 0, 0, 0, 0, 0);
		if (vertical)
		{
			int start = minimum;
			int size = extent;
			int offset = verticalOffset;
			int length = height;
			// The start is passed as both start and next, and the extent as both size values.
			GetScrollSheet().ᜀ(true, true, true, false, start, start, size, size, offset, length);
		}
		else
		{
			GetScrollSheet().ᜀ(true, true, false, false, 0, 0, 0, 0, 0, 0);
		}

		int splitPosition = minimum;
		if (vertical)
		{
			splitPosition += verticalOffset;
		}

		if (horizontal)
		{
			int start;
			if (useRatio)
			{
				start = (int)(ratio * (double)width);
				splitPosition = start;
			}
			else
			{
				start = position;
			}

			int size = maximum;
			// Not clamped, so it can be negative: ratio 0.25 on a width of 400 gives start 100,
			// and with minimum 0 the offset is -100.
			int offset = minimum - start;
			int length = horizontalOffset;
			GetScrollSheet().ᜀ(true, false, true, false, start, start, size, size, offset, length);
		}
		else
		{
			GetScrollSheet().ᜀ(true, false, false, false, 0, 0, 0, 0, 0, 0);
		}

		if (useRatio)
		{
			int start = position;
			int size = maximum;
			int offset = splitPosition - start;
			int length = horizontalOffset;
			GetScrollSheet().ᜀ(true, start, size, offset, length);
		}
		else
		{
			GetScrollSheet().ᜀ(false, 0, 0, 0, 0);
		}
	}

	internal override void ApplyScrollState(
		bool leading,
		bool vertical)
	{
		if (GetScrollSheet().ᜀ(leading, vertical))
		{
			// Fixed settings: minimum 0, maximum 9, small change 1, large change 10 and value 0.
			GetScrollSheet().ᜀ(leading, vertical, 0, 9, 1, 10, 0);
		}
	}

	internal override ClipboardResult<bool> ScrollToAsync(
		Context request,
		bool vertical,
		ScrollKind kind,
		bool byPage,
		int amount,
		bool wrap)
	{
		return ActionHelper.ᜀ(false);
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
		return ActionHelper.ᜀ(false);
	}

	internal SimpleScrollHandler(
		ContextBridge host)
		: base(host)
	{
	}
}
