/*
 * Wraps a chart shape so it can be laid out, hit-tested and painted alongside other shapes. It
 * owns a PlotAreaFormat, created in the constructor and released in Reset. Attach and Refresh pass
 * element flags into that format's state object. PaintContent and SetBounds also forward their
 * work to it.
 */
using System;

internal class ChartShape : EditContext, IChartHost
{
	private PlotAreaFormat plotArea;

	[System.Runtime.CompilerServices.SpecialName]
	internal SpreadsheetGear.Charts.IChart ChartArea()
	{
		return Shape().Chart;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal PlotAreaFormat Painter()
	{
		return plotArea;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal ChartModel.ChartAreaRef ChartArea2()
	{
		Formatting formatting = Sheet();
		// A chart-area reference is returned only when the host sheet exists and accepts this
		// chart. Otherwise null is returned, and IChartHost.ChartArea passes that null on.
		if (formatting != null && formatting.ᜀ(ChartArea()))
		{
			return formatting.ᜊ().iqj();
		}
		return null;
	}

	internal ChartShape(EditContext.ShapeLocation owner)
		: base(owner)
	{
		plotArea = new PlotAreaFormat(this);
	}

	internal override void Reset()
	{
		// The null check makes a second Reset harmless. The format is released before base.Reset
		// clears the shape and owner.
		if (plotArea != null)
		{
			plotArea.odu();
			plotArea = null;
		}
		base.Reset();
	}

	internal override bool HitTest(ChartComponent component, int x, int y)
	{
		// The tolerance is the larger of a component-derived value and half the current line
		// width, so a 10-unit line gives at least 5. Bounds are adjusted by this tolerance before
		// the point test, which keeps thick lines clickable along their edges.
		int tolerance = Math.Max(component.ᜁ(75), LineWidth() / 2);
		CellRange hitBounds = Bounds();
		hitBounds.ᜁ(tolerance, tolerance);
		return hitBounds.ᜀ(x, y);
	}

	internal override void Attach(SpreadsheetGear.Shapes.IShape shape)
	{
		base.Attach(shape);
		// Newly attached charts start with every element flagged, so the first paint covers the
		// whole chart.
		State().ᜁ(ChartElements.AllElements);
	}

	internal override void Refresh(ChartElements elements)
	{
		State().ᜁ(elements);
	}

	internal override void PaintContent(Cell cell)
	{
		plotArea.cmz(cell);
		// LineWidth is updated only after painting, from the chart area's line weight passed
		// through the cell's nqx() object; HitTest then uses it.
		LineWidth(cell.nqx().ᜅ(Painter().ᜃ().Format.Line.Weight));
	}

	internal override void SetBounds(CellRange bounds)
	{
		base.SetBounds(bounds);
		plotArea.ᜂ(bounds.ᜂ(), bounds.ᜃ());
	}

	[System.Runtime.CompilerServices.SpecialName]
	private ChartState State()
	{
		return plotArea.ᜏ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	SpreadsheetGear.Charts.IChart IChartHost.Chart()
	{
		return ChartArea();
	}

	[System.Runtime.CompilerServices.SpecialName]
	ChartModel.ChartAreaRef IChartHost.ChartArea()
	{
		return ChartArea2();
	}
}
