/// <summary>
/// Draws an overlay of two range bands and a selection line on a canvas during one render phase.
/// SetRanges fills or resets the vertical and horizontal ranges, and SetSelection stores the two
/// endpoints. DrawSelection later reads both, and it draws only when the context reports
/// RenderPhase.ᜅ. Each drawing pass resets both renderers through ClearDrawing, adds lines and
/// fills, and ends with RemoveElements.
/// </summary>
internal class SelectionOverlay : RenderElementNode.OverlayBase
{
	private GridMetrics metrics;
	private EllipseBounds.BorderRenderer borderRenderer;
	private LineNode.LineRenderer lineRenderer;
	private CellRange horizontalRange;
	private CellRange verticalRange;
	/// <summary>
	/// Replaced only as a pair by SetSelection; HasSelection needs both to fail the ᜂ check.
	/// </summary>
	private CellPoint selectionStart;
	private CellPoint selectionEnd;

	internal SelectionOverlay(GridMetrics gridMetrics)
	{
		metrics = gridMetrics;
		borderRenderer = new EllipseBounds.BorderRenderer();
		lineRenderer = new LineNode.LineRenderer();
	}

	internal bool HasSelection
	{
		get
		{
			return !this.selectionStart.ᜂ() && !this.selectionEnd.ᜂ();
		}
	}

	internal bool HasVerticalRange
	{
		get
		{
			return !this.verticalRange.ᜈ();
		}
	}

	internal bool HasHorizontalRange
	{
		get
		{
			return !this.horizontalRange.ᜈ();
		}
	}

	internal int VerticalLength
	{
		get
		{
			return this.verticalRange.ᜂ();
		}
	}

	internal int HorizontalLength
	{
		get
		{
			return this.horizontalRange.ᜃ();
		}
	}

	internal bool SetSelection(CellPoint start, CellPoint end, int x, int y)
	{
		// When either endpoint is empty by the ᜂ check, both are moved to the same (x, y), so the stored
		// selection collapses to one point instead of keeping a half-valid pair.
		if ((start.ᜂ() || end.ᜂ()))
		{
			start.ᜀ(x, y);
			end.ᜀ(x, y);
		}
		// A change in either endpoint overwrites both fields. A false result means nothing was
		// stored.
		if ((CellPoint.ᜀ(this.selectionStart, start) || CellPoint.ᜀ(this.selectionEnd, end)))
		{
			this.selectionStart = start;
			this.selectionEnd = end;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Vertical takes x first and size third, with two extents from metrics; horizontal takes y
	/// second and size fourth. For example, SetRanges(true, false, 40, 0, 3) gives vertical 40,
	/// metrics.ᝅ(), 3, metrics.ᝇ(), and resets horizontal to CellRange.nkh.
	/// </summary>
	internal void SetRanges(bool showVertical, bool showHorizontal, int x, int y, int size)
	{
		if (showVertical)
		{
			this.verticalRange.ᜀ(x);
			this.verticalRange.ᜁ(this.metrics.ᝅ());
			this.verticalRange.ᜂ(size);
			this.verticalRange.ᜃ(this.metrics.ᝇ());
		}
		else
		{
			this.verticalRange = CellRange.nkh;
		}
		if (showHorizontal)
		{
			this.horizontalRange.ᜀ(this.metrics.ᝄ());
			this.horizontalRange.ᜁ(y);
			this.horizontalRange.ᜂ(this.metrics.ᝆ());
			this.horizontalRange.ᜃ(size);
			// Returning here skips the reset below.
			return;
		}
		this.horizontalRange = CellRange.nkh;
	}

	internal void DrawSelection(RenderContext context)
	{
		RenderPhase phase = context.ᜁ();
		// In any other phase the call does nothing.
		if ((phase == RenderPhase.ᜅ))
		{
			Canvas2 canvas = context.ᜀ();
			this.ᜃ(canvas, true);
			this.ClearDrawing();
			// In simple mode each range gets one ᜊ line reaching an extent of metrics.ᜧ().
			// Otherwise each range gets two ᜁ edge lines plus a fill.
			bool simpleMode = this.metrics.ᜐ();
			if (this.HasHorizontalRange)
			{
				int left = this.horizontalRange.ᜀ();
				int top = this.horizontalRange.ᜁ();
				if (simpleMode)
				{
					int right = this.metrics.ᜧ().ᜃ();
					CellBorderInfo border = canvas.ᨏ(DefaultLineKind.ᜊ);
					this.lineRenderer.ᜀ(canvas, border, left, top, right, top);
				}
				else
				{
					int right = this.horizontalRange.ᜅ();
					int bottom = this.horizontalRange.ᜇ();
					CellBorderInfo border = canvas.ᨏ(DefaultLineKind.ᜁ);
					this.lineRenderer.ᜀ(canvas, border, left, top, right, top);
					this.lineRenderer.ᜀ(canvas, border, left, bottom, right, bottom);
				}
			}
			if (this.HasVerticalRange)
			{
				int left = this.verticalRange.ᜀ();
				int top = this.verticalRange.ᜁ();
				if (simpleMode)
				{
					int bottom = this.metrics.ᜧ().ᜄ();
					CellBorderInfo border = canvas.ᨏ(DefaultLineKind.ᜊ);
					this.lineRenderer.ᜀ(canvas, border, left, top, left, bottom);
				}
				else
				{
					int right = this.verticalRange.ᜅ();
					int bottom = this.verticalRange.ᜇ();
					CellBorderInfo border = canvas.ᨏ(DefaultLineKind.ᜁ);
					this.lineRenderer.ᜀ(canvas, border, left, top, left, bottom);
					this.lineRenderer.ᜀ(canvas, border, right, top, right, bottom);
				}
			}
			if ((this.HasHorizontalRange && !simpleMode))
			{
				Brush2 brush = canvas.ᨃ(BrushKind.ᜆ);
				// The fill is offset by one from the range: second value plus one and fourth minus
				// one. With y = 20 and size = 5 it receives 21 and 4.
				this.borderRenderer.ᜀ(canvas, brush, this.horizontalRange.ᜀ(), (this.horizontalRange.ᜁ() + 1), this.horizontalRange.ᜂ(), (this.horizontalRange.ᜃ() - 1));
			}
			if ((this.HasVerticalRange && !simpleMode))
			{
				Brush2 brush = canvas.ᨃ(BrushKind.ᜆ);
				// This mirrors the horizontal fill on the other axis: with x = 40 and size = 3, it
				// receives 41 and 2.
				this.borderRenderer.ᜀ(canvas, brush, (this.verticalRange.ᜀ() + 1), this.verticalRange.ᜁ(), (this.verticalRange.ᜂ() - 1), this.verticalRange.ᜃ());
			}
			if (this.HasSelection)
			{
				CellBorderInfo border = canvas.ᨏ(DefaultLineKind.ᜆ);
				this.lineRenderer.ᜀ(canvas, border, this.selectionStart, this.selectionEnd);
			}
			this.RemoveElements(canvas, RenderLayer.ᜁ);
			this.ᜂ(canvas, true);
		}
	}

	internal override void ClearDrawing()
	{
		this.borderRenderer.Reset(0);
		this.lineRenderer.Reset(0);
	}

	internal override void RemoveElements(Canvas2 canvas, RenderLayer layer)
	{
		// Both renderers always receive RenderLayer.ᜁ, whatever layer the caller passes.
		this.borderRenderer.RemoveUIElements(canvas, RenderLayer.ᜁ);
		this.lineRenderer.RemoveUIElements(canvas, RenderLayer.ᜁ);
	}
}
