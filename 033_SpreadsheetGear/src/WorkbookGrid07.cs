using System;
using System.Drawing;
using System.Windows.Forms;

internal class CachedSheetRenderer : ChartContext {
	internal CachedSheetRenderer(IWorkbookApplication application) : base(application) { }
	
	/// <summary>
	/// Bitmap that holds the cached layer, owned by this renderer: RenderCachedLayer creates it
	/// when missing, SetCachedBitmap replaces it, and ResetState and ReleaseResources dispose it
	/// and clear the field so the next render creates a new one.
	/// </summary>
	private Bitmap _formulaLayerBitmap;
	
	internal Bitmap CachedBitmap() {
		return _formulaLayerBitmap;
	}
	
	/// <summary>
	/// The previous bitmap is disposed before the new one is stored, so the caller hands ownership
	/// of the passed bitmap to this renderer.
	/// </summary>
	internal void SetCachedBitmap(Bitmap bitmap) {
		if (_formulaLayerBitmap != null)
			_formulaLayerBitmap.Dispose();
		_formulaLayerBitmap = bitmap;
	}
	
	internal SpreadsheetGear.Windows.Forms.WorkbookView Workbook() {
		return (SpreadsheetGear.Windows.Forms.WorkbookView) lmx();
	}
	
	/// <summary>
	/// Builds a state on a Graphics from the view's CreateGraphics, passing invalidate as false so
	/// lnb() is not called, and true for the last flag.
	/// </summary>
	internal override Cell CreateDrawState() {
		SpreadsheetGear.Windows.Forms.WorkbookView workbookView = Workbook();
		return CreateRenderState(workbookView.CreateGraphics(), false, true);
	}
	
	/// <summary>
	/// When invalidate is true, lnb() runs before anything else. Each brush is then copied from the
	/// view's Theme into a new GraphicsContext, except SheetExtraBrush, which comes from the view
	/// itself.
	/// </summary>
	internal GraphicsContext CreateRenderState(Graphics graphics, bool invalidate, bool flag) {
		if (invalidate)
			lnb();
		var workbookView = Workbook();
		BrushPalette theme = workbookView.Theme;
		GraphicsContext oz = new GraphicsContext();
		oz.ᜀ(graphics, ᜍ(), false, false, flag);
		oz.ᜀ(workbookView);
		oz.ᜂ(theme.BackgroundBrush());
		oz.ᜃ(theme.HeaderBrush());
		oz.ᜄ(theme.BorderBrush());
		oz.ᜅ(theme.GridBrush());
		oz.ᜀ(theme.SelectionBrush());
		oz.ᜆ(theme.TextBrush());
		oz.ᜇ(theme.ActiveBrush());
		oz.ᜈ(theme.InactiveBrush());
		oz.ᜉ(theme.FocusBrush());
		oz.ᜊ(theme.HighlightBrush());
		oz.ᜋ(workbookView.SheetExtraBrush);
		oz.ᜌ(theme.ErrorBrush());
		oz.ᜍ(theme.NoteBrush());
		oz.ᜎ(theme.LinkBrush());
		oz.ᜁ(theme.GridlineBrush());
		oz.ᜂ(theme.SheetTabBrush());
		oz.ᜀ(true);
		return oz;
	}
	
	internal override void ResetState() {
		base.ResetState();
		DisposeCachedBitmap();
	}
	
	/// <summary>
	/// The cell must be a GraphicsContext, or the cast throws. The cached layer is refreshed first,
	/// so the bitmap is current before it is drawn at the offsets from ᜇ() and ᜈ().
	/// </summary>
	internal override ActionResult Paint(Context context, Cell cell) {
		GraphicsContext graphicsContext = (GraphicsContext) cell;
		lnb();
		ActionHelper.ᜀ(this.ᜂ(context));
		RenderCachedLayer(context, graphicsContext);
		bool needsRedraw = cell.ᨽ(this.ᜆ());
		if (needsRedraw)
			graphicsContext.ozz().DrawImageUnscaled(CachedBitmap(), ᜇ(), ᜈ());
		// The five layer passes run in a fixed order. Each one records its RenderStage even when
		// needsRedraw is false and nothing is drawn.
		PaintFirstLayer(context, cell, needsRedraw);
		PaintSecondLayer(context, cell, needsRedraw);
		PaintThirdLayer(context, cell, needsRedraw);
		PaintFourthLayer(context, cell, needsRedraw);
		PaintFifthLayer(context, cell, needsRedraw);
		lmx().ᝍ().ᜇ();
		ActionHelper.ᜀ(this.ᜃ(context));
		return ActionHelper.jtl;
	}
	
	internal void Render(Context context) {
		lne();
		RenderUncached(context);
	}
	
	/// <summary>
	/// Passing null makes RenderCachedLayer build its own context and dispose it when done.
	/// </summary>
	internal void RenderUncached(Context context) {
		RenderCachedLayer(context, null);
	}
	
	protected override PartBuilder CreateGridPartBuilder() {
		return new ChartFactory(this);
	}

	protected override PartBuilder CreateHeaderPartBuilder() {
		return new ViewFactory(this);
	}
	
	protected override PartBuilder CreateCellPartBuilder() {
		return new CellPartBuilder(this);
	}

	protected override void ReleaseResources() {
		base.ReleaseResources();
		if (_formulaLayerBitmap != null) {
			_formulaLayerBitmap.Dispose();
			_formulaLayerBitmap = null;
		}
	}

	private void DisposeCachedBitmap() {
		if (_formulaLayerBitmap != null) {
			_formulaLayerBitmap.Dispose();
			_formulaLayerBitmap = null;
		}
	}

	private void RenderCachedLayer(Context context, GraphicsContext graphicsContext) {
		// Nothing happens unless this.ᜐ().ᜅ() is true. In that case the stage is advanced to
		// RenderStage.ᜇ after drawing.
		if (this.ᜐ().ᜅ()) {
			if (_formulaLayerBitmap == null) {
				// Each size is clamped to at least 1, because a Bitmap cannot have a zero
				// dimension. For example, if ᜉ() returns 0, a 1-pixel-wide bitmap is created.
				int width = Math.Max(ᜉ(), 1);
				int height = Math.Max(ᜊ(), 1);
				_formulaLayerBitmap = new Bitmap(width, height);
			}
			using (Graphics graphics = Graphics.FromImage(_formulaLayerBitmap)) {
				// The negative translation maps sheet coordinates onto the bitmap origin. For
				// example, with offsets of 100 and 40, the point (100, 40) is drawn at bitmap
				// pixel (0, 0). Paint then draws the image back at (100, 40).
				graphics.TranslateTransform(-ᜇ(), -ᜈ());
				// A caller's context is borrowed rather than owned. Its Graphics is saved in
				// graphics2, pointed at the bitmap for the pass, and restored in finally, so the
				// caller can keep drawing to its own surface.
				bool ownsContext = graphicsContext == null;
				Graphics graphics2 = ownsContext ? null : graphicsContext.ozz();
				try {
					if (ownsContext)
						graphicsContext = CreateRenderState(graphics, true, false);
					else
						graphicsContext.ᜀ(graphics);
					ActionHelper.ᜀ(this.ᜀ(context, graphicsContext, RenderPass.ᜁ, true));
				}
				finally {
					if (ownsContext)
						graphicsContext.Dispose();
					else
						graphicsContext.ᜀ(graphics2);
				}
			}
			this.ᜐ().ᜀ(RenderStage.ᜇ);
		}
	}

	private void PaintFirstLayer(Context context, Cell cell, bool needsRedraw) {
		if (needsRedraw)
			ActionHelper.ᜀ(this.ᜀ(context, cell, RenderPass.ᜂ, true));
		this.ᜐ().ᜀ(RenderStage.ᜈ);
	}

	private void PaintFifthLayer(Context context, Cell cell, bool needsRedraw) {
		if (needsRedraw)
			ActionHelper.ᜀ(this.ᜀ(context, cell, RenderPass.ᜆ, true));
		this.ᜐ().ᜀ(RenderStage.ᜌ);
	}

	private void PaintSecondLayer(Context context, Cell cell, bool needsRedraw) {
		if (needsRedraw)
			ActionHelper.ᜀ(this.ᜀ(context, cell, RenderPass.ᜃ, true));
		this.ᜐ().ᜀ(RenderStage.ᜉ);
	}

	private void PaintThirdLayer(Context context, Cell cell, bool needsRedraw) {
		if (needsRedraw)
			ActionHelper.ᜀ(this.ᜀ(context, cell, RenderPass.ᜄ, true));
		this.ᜐ().ᜀ(RenderStage.ᜊ);
	}

	private void PaintFourthLayer(Context context, Cell cell, bool needsRedraw) {
		if (needsRedraw)
			ActionHelper.ᜀ(this.ᜀ(context, cell, RenderPass.ᜅ, true));
		this.ᜐ().ᜀ(RenderStage.ᜋ);
	}
}

internal class TextCellPainter : CellPainter {
	internal TextCellPainter(IWorkbookApplication application) : base(application) { }
		
	internal override float DefaultRowHeight() {
		return 9;
	}

	internal override bool IsInteractive() {
		return false;
	}

	/// <summary>
	/// When suppress is true, no node is created and null is returned.
	/// </summary>
	internal override ChartComponent CreateAccessibilityNode(bool suppress) {
		if (!suppress)
			return new ContextSpacer(this.ᜎ());
		return null;
	}
	
	internal override bool TryHitTestCell(CellPainter.HitTarget target, ChartTransform transform, int x, int y) {
		HitTester asm = transform.npw();
		// The try/finally ensures ᨁ() is called on the tester even if nql or the hit test throws.
		try {
			asm.nql(target.ᜁ());
			return asm.ᨃ(x, y);
		}
		finally {
			asm.ᨁ();
		}
	}
}

/// <summary>
/// Theme contract. CreateRenderState reads brushes through these methods and copies them into each
/// new GraphicsContext.
/// </summary>
internal abstract class BrushPalette {
	internal abstract Brush BackgroundBrush();
	internal abstract Brush HeaderBrush();
	internal abstract Brush BorderBrush();
	internal abstract Brush GridBrush();
	internal abstract SolidBrush SelectionBrush();
	internal abstract Brush TextBrush();
	internal abstract Brush ActiveBrush();
	internal abstract Brush InactiveBrush();
	internal abstract Brush FocusBrush();
	internal abstract Brush HighlightBrush();
	internal abstract Brush ShadowBrush();
	internal abstract Brush ErrorBrush();
	internal abstract Brush NoteBrush();
	internal abstract Brush LinkBrush();
	internal abstract SolidBrush GridlineBrush();
	internal abstract SolidBrush SheetTabBrush();
	internal abstract void ApplyTheme();
}

/// <summary>
/// Each of these three theme classes adds only a parameterless constructor that calls the ThemeBase
/// constructor.
/// </summary>
internal class LightTheme : ThemeBase {
	public LightTheme() : base() { }
}

internal class DarkTheme : ThemeBase {
	public DarkTheme() : base() { }
}

internal class ClassicTheme : ThemeBase {
	public ClassicTheme() : base() { }
}
