/*
 * Hosts the workbook view's two vertical scroll bars, a main one and a secondary one, on a canvas
 * inside a WPF panel. CheckUIElements picks the canvas by name, then the first unnamed Canvas
 * child, then a new Canvas. It creates both bars with one ScrollBarInfo each and routes their
 * Scroll events to the view. The view writes positions and values into the ScrollBarInfo objects
 * through SetScrollbarBounds and SetScrollbarValues, and UpdateScrollBarInfo copies them onto the
 * real bars. MeasureOverride asks the view whether a vertical bar is displayed and requests at
 * least 18 units of width, while ArrangeOverride rechecks layout and pushes bounds as well as
 * values. IsArrangeOverride keeps InvalidateGUI and SetScrollbarValues from starting work while an
 * arrange pass is in progress.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using DWrite = System.Windows.Media;
using WColor = System.Windows.Media.Color;
using System.Windows.Threading;

namespace SpreadsheetGear.Windows.Controls
{
#pragma warning disable 0693

	///////////////////////////////////////////////////
	// VerticalScrollbarsPresenter
	///////////////////////////////////////////////////
	public sealed partial class VerticalScrollbarsPresenter : Panel
	{
		///////////////////////////////////////////////////
		// VerticalScrollbarsPresenter ctor	
		///////////////////////////////////////////////////
		public VerticalScrollbarsPresenter() { }

		///////////////////////////////////////////////////
		// VerticalScrollbarsPresenter.Canvas
		///////////////////////////////////////////////////
		Canvas _canvas;
		private Canvas Canvas { get { return _canvas; } }
		private bool HasCanvas { get { return this.Canvas != null; } }
		/// <summary>
		/// A disposed view counts as absent, which also makes LayoutDetail return null and GetLock
		/// and ReleaseLock do nothing.
		/// </summary>
		private bool HasWorkbookView { get { return this.WorkbookView != null && !this.WorkbookView.IsDisposedView; } }

		/// <summary>
		/// The last final size seen by ArrangeOverride; a change from it is reported to the view as
		/// a layout change.
		/// </summary>
		internal Size FinalSize { get { return _finalSize; } }

		///////////////////////////////////////////////////
		// VerticalScrollbarsPresenter.CheckUIElements
		///////////////////////////////////////////////////
		internal void CheckUIElements()
		{
			_canvas = this.FindName("VerticalScrollbarsCanvas") as Canvas;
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
			// Both bars and both info objects are created anew on each call, and each new bar is
			// added to the canvas.
			_scrollBar = new ScrollBar();
			_scrollBarSecondary = new ScrollBar();
			_scrollBarInfo = new ScrollBarInfo();
			_scrollBarInfoSecondary = new ScrollBarInfo();

			// The bars show the arrow cursor, are not tab stops and are oriented vertically.
			_scrollBar.Cursor = System.Windows.Input.Cursors.Arrow;
			_scrollBar.IsTabStop = false;
			_scrollBar.Orientation = System.Windows.Controls.Orientation.Vertical;
			_scrollBarSecondary.Cursor = System.Windows.Input.Cursors.Arrow;
			_scrollBarSecondary.IsTabStop = false;
			_scrollBarSecondary.Orientation = System.Windows.Controls.Orientation.Vertical;

			// Both Scroll events funnel into one method with a flag that tells the view which bar
			// moved.
			_scrollBar.Scroll += Scroll;
			_scrollBarSecondary.Scroll += ScrollSecondary;

			_canvas.Children.Add(_scrollBar);
			_canvas.Children.Add(_scrollBarSecondary);
		}

		internal void ClearUIElements() { this.Children.Clear(); this.WorkbookView = null; }
		///////////////////////////////////////////////////
		// VerticalScrollbarsPresenter.InvalidateGUI
		///////////////////////////////////////////////////
		internal void InvalidateGUI(bool measure)
		{
			// During an arrange pass no invalidation is requested; otherwise measure is
			// invalidated only when asked, and arrange always.
			if (!IsArrangeOverride)
			{
				if (measure)
					this.InvalidateMeasure();   
				this.InvalidateArrange();
			}
		}

		///////////////////////////////////////////////////
		// VerticalScrollbarsPresenter.ArrangeOverride
		///////////////////////////////////////////////////
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (this.HasCanvas)
			{
				this.IsArrangeOverride = true;
				try
				{
					double width = Math.Max(0, finalSize.Width);
					double height = Math.Max(0, finalSize.Height);

					Rect visibleRect = WpfConvert.Rect(0, 0, width, height);
					IRectangle thickness = WpfConvert.Thickness(visibleRect);

					WpfConvert.FrameworkElement(this.Canvas, 0, 0, width, height);
					WpfConvert.UIElement(this.Canvas, thickness);
					WorkbookView wbv = this.WorkbookView;
					if (this.HasWorkbookView)
					{
						this.WorkbookView.WithUIJobAndLock(UIJob.Kind.VerticalScrollbarsPresenterArrange, delegate(UIJob uiJob)
						{
							// Only a change in final size reports LayoutChanged, so repeated
							// arranges at the same size skip it; the stored size is updated after
							// the report.
							if (_finalSize != finalSize)
							{
								this.LayoutDetail.DetailChange(LayoutMode.LayoutChanged);
								_finalSize = finalSize;
							}
							wbv.CheckLayoutActiveAsync(uiJob).AwaitResult();
							wbv.CheckLayoutControls();
							wbv.ScrollHandler.ResetImageBrushes();
							// Passing true makes the update carry bounds as well as values for
							// both bars.
							UpdateScrollBarInfo(true);
						});
					}
					else
					{
						// Without a live view the bars get placeholder state that fills the panel:
						// the main bar visible and the secondary hidden, each with range 0 to 20,
						// small change 1, large change 10 and value 0.
						SetScrollbarBounds(true, true, 0, 0, width, height);
						SetScrollbarBounds(false, false, 0, 0, width, height);
						SetScrollbarValues(true, 0, 20, 1, 10, 0);
						SetScrollbarValues(false, 0, 20, 1, 10, 0);
						UpdateScrollBarInfo(true);
					}
					this.Canvas.Arrange(visibleRect);
				}
				finally
				{
					this.IsArrangeOverride = false;
				}
			}
			return finalSize;
		}

		///////////////////////////////////////////////////
		// VerticalScrollbarsPresenter.MeasureOverride
		///////////////////////////////////////////////////
		protected override Size MeasureOverride(Size availableSize)
		{

			// The desired size starts at 0 by 0, so with no canvas or no displayed bar the panel
			// asks for no space.
			Size desiredSize = new Size();
			if (this.HasCanvas)
			{
				// Determine if we'll display the vertical scroll bar or not.
				bool display = true;
				// The flag stays true when there is no live view, so the main bar is measured
				// anyway.
				if (this.HasWorkbookView)
				{
					WorkbookView wbv = this.WorkbookView;
					this.WorkbookView.WithUIJobAndLock(UIJob.Kind.VerticalScrollbarsPresenterMeasure, delegate(UIJob uiJob)
					{
						wbv.CheckLayoutActiveAsync(uiJob).AwaitResult();
						wbv.CheckLayoutControls();
						display = wbv.DisplayVerticalScrollBar;
					});
				}
				if (display)
				{
					ScrollBar scrollBar = this.GetScrollBar(true);
					WpfConvert.UIElement(scrollBar, display);
					scrollBar.Measure(availableSize);
					Size measuredSize = scrollBar.DesiredSize;
					// Width is held at 18 or more: a bar measuring 12 wide gives a desired width
					// of 18, and one measuring 20 gives 20.
					double desiredWidth = Math.Max(measuredSize.Width, 18);
					double desiredHeight = measuredSize.Height;
					desiredSize.Width = Math.Max(desiredSize.Width, desiredWidth);
					desiredSize.Height = Math.Max(desiredSize.Height, desiredHeight);
				}
				// The canvas is measured whether or not the bar is displayed.
				this.Canvas.Measure(availableSize);
			}
			return desiredSize;
		}

		private bool IsArrangeOverride { get; set; }

		///////////////////////////////////////////////////
		// VerticalScrollbarsPresenter.ScrollBars
		///////////////////////////////////////////////////
		ScrollBar _scrollBar;
		ScrollBar _scrollBarSecondary;
		ScrollBarInfo _scrollBarInfo;
		ScrollBarInfo _scrollBarInfoSecondary;
		Size _finalSize;

		/// <summary>
		/// True selects the main bar's info and false the secondary's; GetScrollBar below follows
		/// the same rule.
		/// </summary>
		internal ScrollBarInfo GetScrollBarInfo(bool main)				{ return main ? _scrollBarInfo : _scrollBarInfoSecondary; }
		internal bool IsScrollbarVisible(bool main)						{ return this.GetScrollBarInfo(main).IsVisible; }
		internal void SetScrollbarBounds(bool main, bool visible, double x, double y, double width, double height)	
																		{ this.GetScrollBarInfo(main).SetBounds(visible, 0, y, width, height); }
		internal void SetScrollbarValues(bool main, double minimum, double maximum, double smallChange
			, double largeChange, double value)
		{
			// Values are stored in the info. Outside an arrange pass they are pushed onto both
			// bars at once, without bounds; during one, ArrangeOverride's own update applies them.
			this.GetScrollBarInfo(main).SetValues(true, minimum, maximum, smallChange, largeChange, value);
			if (!this.IsArrangeOverride)
				this.UpdateScrollBarInfo(false);
		}

		private LayoutDetail LayoutDetail	                { get { return this.HasWorkbookView ? this.WorkbookView.LayoutDetail : null; } }
		private void GetLock()                              { if (this.HasWorkbookView) this.WorkbookView.GetLock(); }
		private void ReleaseLock()                          { if (this.HasWorkbookView) this.WorkbookView.ReleaseLock(); }
		private ScrollBar GetScrollBar(bool main)			{ return main ? _scrollBar : _scrollBarSecondary; }
		private void Scroll(object sender, ScrollEventArgs e) { this.Scroll(sender, e, true); }
		private void ScrollSecondary(object sender, ScrollEventArgs e) { this.Scroll(sender, e, false); }
		private void Scroll(object sender, ScrollEventArgs e, bool main)
		{
			// Scroll events are dropped when there is no live view; otherwise the view is told
			// whether the main bar moved.
			if (this.HasWorkbookView)
				this.WorkbookView.Scroll(sender, e, main, true);
		}
		private void SetScrollBarInfo(bool main, bool bounds)
		{
			ScrollBar scrollBar = this.GetScrollBar(main);
			ScrollBarInfo scrollBarInfo = this.GetScrollBarInfo(main);
			WpfConvert.ScrollBar(scrollBar, scrollBarInfo, bounds);
		}
		/// <summary>
		/// Main is updated before secondary, and the bounds flag is passed through unchanged to
		/// WpfConvert.ScrollBar for each bar.
		/// </summary>
		private void UpdateScrollBarInfo(bool bounds)
		{
			this.SetScrollBarInfo(true, bounds);
			this.SetScrollBarInfo(false, bounds);
		}
	}
#pragma warning restore 0693
}
