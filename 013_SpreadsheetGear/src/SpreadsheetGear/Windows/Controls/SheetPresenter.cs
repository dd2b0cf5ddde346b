/*
 * Hosts the sheet's drawing canvas as a WPF panel and drives the sheet and editor layout from its
 * arrange pass. CheckUIElements picks the canvas: the element named SheetCanvas, else the first
 * unnamed Canvas child, else a new Canvas added as a child. ArrangeOverride runs under the
 * workbook view's UI job and lock. It sizes the canvas to the final size, lays out the SheetPanel
 * and EditorPainter, and gives them a shared scratch surface when either needs one before the
 * canvas is arranged. IsArrangeOverride marks that pass, so InvalidateGUI does not request another
 * arrange from inside it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using DWrite = System.Windows.Media;
using WColor = System.Windows.Media.Color;

namespace SpreadsheetGear.Windows.Controls
{
#pragma warning disable 0693

	///////////////////////////////////////////////////
	// SheetPresenter
	///////////////////////////////////////////////////
	public sealed partial class SheetPresenter : Panel
	{
		///////////////////////////////////////////////////
		// SheetPresenter ctor	
		///////////////////////////////////////////////////
		public SheetPresenter() { }
        internal bool IsArrangeOverride { get; set; }

		///////////////////////////////////////////////////
		// SheetPresenter.Canvas
		///////////////////////////////////////////////////
		Canvas _canvas;
		internal Canvas Canvas { get { return _canvas; } }
		bool HasCanvas { get { return this.Canvas != null; } }
		/// <summary>
		/// A view that exists but is disposed counts as absent, so SheetPanel and EditorPainter
		/// then return null.
		/// </summary>
		private bool HasWorkbookView { get { return this.WorkbookView != null && !this.WorkbookView.IsDisposedView; } }

		///////////////////////////////////////////////////
		// SheetPresenter.CheckUIElements
		///////////////////////////////////////////////////
		internal void CheckUIElements()
		{
			_canvas = this.FindName("SheetCanvas") as Canvas;
			if (_canvas == null)
			{
				for (int i = 0; i < this.Children.Count; i++)
				{
					Canvas c = this.Children[i] as Canvas;
					if (c != null && String.IsNullOrEmpty(c.Name))
					{
						_canvas = c;
						break;
					}
				}
			}
			if (_canvas == null)
			{
				// Use Canvas
				_canvas = new Canvas();
				_canvas.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				_canvas.VerticalAlignment = VerticalAlignment.Top;
				this.Children.Add(_canvas);
			}
			// Layout rounding is turned off and device-pixel snapping on for whichever canvas was
			// found or created.
			_canvas.UseLayoutRounding = false;
			_canvas.SnapsToDevicePixels = true;
		}

		private SheetPanelLayout SheetPanel { get { return this.HasWorkbookView ? this.WorkbookView.SheetPanel : null; } }
		private EditorPainter EditorPainter { get { return this.HasWorkbookView ? this.WorkbookView.EditorPainter : null; } }

		internal void ClearUIElements() 
		{ 
			this.SheetPanel.ResetUIElementSurface(); 
			this.Children.Clear(); 
			this.WorkbookView = null; 
		}

		///////////////////////////////////////////////////
		// SheetPresenter.InvalidateGUI
		///////////////////////////////////////////////////
		internal void InvalidateGUI() { if (!this.IsArrangeOverride) this.InvalidateArrange(); }

		///////////////////////////////////////////////////
		// SheetPresenter.ArrangeOverride
		///////////////////////////////////////////////////
		protected override Size ArrangeOverride(Size finalSize)
		{
			// If WorkbookView is null the delegate never runs and nothing is arranged, but
			// finalSize is still returned.
			this.WithUIJobAndLock(delegate(UIJob uiJob)
			{
				if (this.HasCanvas)
				{
					this.IsArrangeOverride = true;
					try
					{
						// Width and height are held at zero or above before the visible rectangle
						// and the canvas bounds are built from them.
						double width = Math.Max(0, finalSize.Width);
						double height = Math.Max(0, finalSize.Height);

						Rect visibleRect = WpfConvert.Rect(0, 0, width, height);
						IRectangle thickness = WpfConvert.Thickness(visibleRect);

						WpfConvert.FrameworkElement(this.Canvas, 0, 0, width, height);
						WpfConvert.UIElement(this.Canvas, thickness);

						Brush sheetExtraBrush = this.WorkbookView.SheetExtraBrush;
						// The background is assigned only when the brush instance differs, so an
						// unchanged brush does not set the property again.
						if (this.Canvas.Background != sheetExtraBrush)
							this.Canvas.Background = sheetExtraBrush;

						// The view's layout is checked first, so the panel and painter lay out
						// against the current state; AwaitResult blocks until that asynchronous
						// check completes.
						this.WorkbookView.CheckLayoutActiveAsync(uiJob).AwaitResult();
						this.SheetPanel.Layout(thickness);
						this.EditorPainter.Layout(thickness);

						if (this.SheetPanel.NeedsScratchSurface || this.EditorPainter.NeedsScratchSurface)
						{
							// One scratch surface serves both panel and painter: it is attached to
							// the canvas only for the finalize steps, then detached and disposed
							// by the using block.
							using (ISurface surface = this.SheetPanel.GetScratchSurface())
							{
								this.SetUIElementSurface(surface);
								if (this.SheetPanel.NeedsScratchSurface)
									this.SheetPanel.FinalizeLayoutAsync(uiJob, surface).AwaitResult();
								if (this.EditorPainter.NeedsScratchSurface)
									this.EditorPainter.FinalizeLayout(uiJob, surface);
								this.ResetUIElementSurface(surface);
							}
						}
						this.WorkbookView.ScrollHandler.ResetImageBrushes(); 

						this.Canvas.Arrange(visibleRect);
					}
					finally
					{
						this.IsArrangeOverride = false;
					}
				}
			});
			return finalSize;
		}

		internal void ResetUIElementSurface(ISurface surface)	{ surface.ResetUIElementSurface(); }
		internal void SetUIElementSurface(ISurface surface)		{ surface.SetUIElementSurface(this.Canvas); }

		private void WithUIJobAndLock(Action<UIJob> action) { WorkbookView wbv = this.WorkbookView; if (wbv != null) wbv.WithUIJobAndLock(UIJob.Kind.SheetPresenterArrange, action); }
	}
#pragma warning restore 0693
}
