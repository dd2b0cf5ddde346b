/*
 * Renders either a worksheet range or a single shape or chart onto System.Drawing output. GetSize
 * and Draw each wrap their work between Start and Finish. Start builds a fresh graphics provider
 * and UI context and swaps the workbook set's Factory; Finish disposes them and restores the
 * Factory. GetSizeImpl derives the pixel size from the shape's point dimensions, or from the
 * range's column and row extents, and Draw rejects any destination rectangle of a different size.
 * Paint then picks a shape or range painter, shifts the origin to the destination corner, and may
 * overlay a centred watermark. Each public constructor sets either _range or _shape, and Worksheet
 * reads from whichever is set.
 */
namespace SpreadsheetGear.Drawing
{
	using System;

	/// <summary><para>An in memory representation of an Excel image.</para></summary>
	public sealed partial class Image :
	Image.IImageHost
	{
		public System.Drawing.Brush BackgroundBrush { get; set; }

		/// <summary>Gets a copy of this image in 32 bit (with alpha) format as a
		/// <see cref='System.Drawing.Bitmap'/> object.</summary>
		public System.Drawing.Bitmap GetBitmap()
		{
			// GetBitmap(pixelFormat) sizes the bitmap with GetSize and fills it through Draw.
			return this.GetBitmap(System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		}

		/// <summary>Same as <see cref='GetBitmap()'/> except a specific pixel format can be
		/// used to generate <see cref='System.Drawing.Bitmap'/> objects.</summary>
		/// <param name='pixelFormat'>The <see cref='System.Drawing.Imaging.PixelFormat'/> to be
		/// used to create the <see cref='System.Drawing.Bitmap'/>.</param>
		public System.Drawing.Bitmap GetBitmap(System.Drawing.Imaging.PixelFormat pixelFormat)
		{
			// GetSize and Draw each run their own Start/Finish cycle, so the measuring context is
			// torn down before drawing begins.
			var intSize = this.GetSize();
			int width = intSize.Width;
			int height = intSize.Height;
			System.Drawing.Bitmap bitmap = null;
			try
			{
				// The caller owns the returned bitmap; on any failure below, the partly built
				// bitmap is disposed and the exception is rethrown unchanged.
				bitmap = new System.Drawing.Bitmap(width, height, pixelFormat);
				using (var g = System.Drawing.Graphics.FromImage(bitmap))
					this.Draw(g, new System.Drawing.Rectangle(0, 0, width, height));
				return bitmap;
			}
			catch
			{
				if (bitmap != null)
					bitmap.Dispose();
				throw;
			}
		}

		/// <summary>Get the image width and height in pixels.</summary>
		public System.Drawing.Size GetSize()
		{
			return this.GetSize(null);
		}

		/// <summary>Get the image width and height in pixels.</summary>
		public System.Drawing.Size GetSize(System.Drawing.Graphics graphics)
		{
			// A null graphics makes Start create and later release its own core graphics, while a
			// supplied one is only borrowed and not released.
			this.Start(graphics);
			try
			{
				return DrawingConverter.Convert(this.GetSizeImpl());
			}
			finally
			{
				this.Finish();
			}
		}

		/// <summary>The bounds returned by <see cref='GetSize(System.Drawing.Graphics)'/> are used as reference
		/// for comparison to the <paramref name='destRect'/> bounds.</summary>
		public void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle destRect)
		{
			// The read-lock and chart checks run before Start, so a failure here leaves the
			// Factory untouched and Finish never runs.
			this.CheckLock();
			this.WorkbookSet.ChartCheck();
			this.Start(graphics);
			try
			{
				var intDestRect = DrawingConverter.Convert(destRect);
				// Because the width and height must equal GetSizeImpl, a caller who got 289x200
				// from GetSize must pass a 289x200 destRect, at any position.
				this.CheckSize(intDestRect);
				if (this.HasBackGroundBrush)
					graphics.FillRectangle(this.BackgroundBrush, destRect);
				this.Paint(intDestRect);
			}
			finally
			{
				this.Finish();
			}
		}

		/// <summary>
		/// Any exception while fetching or decoding the picture stream is swallowed, so null means
		/// either no stream or a failed decode.
		/// </summary>
		public static System.Drawing.Image GetImage(SpreadsheetGear.Shapes.IPictureFormat pictureFormat)
		{
			try
			{
				var stream = PictureStreams.GetStream(pictureFormat);
				if (stream != null)
					return System.Drawing.Image.FromStream(stream);
			}
			catch { }
			return null;
		}

		private Image()
		: base()
		{
			this.Init();
			// IsPrinting and the watermark flag both start true, and the background defaults to
			// white; setting BackgroundBrush to null skips the fill in Draw.
			this.BackgroundBrush = System.Drawing.Brushes.White;
		}

		private void Start(System.Drawing.Graphics g)
		{
			var worksheet = this.Worksheet;
			var windowInfo = this.WindowInfo;
			int zoom = windowInfo.Zoom;
			bool displayFormulas = windowInfo.DisplayFormulas;

			// A new provider is made on every call, and Finish clears both contexts, so Start and
			// Finish must alternate one-to-one.
			this._graphicsCore = new FontProvider();
			if (g == null)
			{
				this._graphicsCore.Start(worksheet, displayFormulas, zoom);
				this.IsDisposeCoreGraphics = true;
			}
			else
			{
				this._graphicsCore.Start(worksheet, g, displayFormulas, zoom);
				this.IsDisposeCoreGraphics = false;
			}
			this._graphicsUI = new GraphicsContext();
			this._graphicsUI.Start(this._graphicsCore.GraphicsUI, this._graphicsCore, this.IsPrinting, false, false);

			// StartShared saves the current Factory in _factoryType, and Finish restores it even
			// when the work between them throws.
			this.StartShared(WorkbookSetFactoryTypes.SpreadsheetGear);
		}

		/// <summary><para><see cref='Image'/> constructor that takes an <see cref='IRange'/> object.
		/// Also see <see cref='SpreadsheetGear.Drawing.Image.GetBitmap()'/>
		/// for important information.</para></summary>
		/// <param name='range'>The <see cref='IRange'/> defining the range to render.</param>
		public Image(IRange range)
		: this()
		{
			if (range == null)
				throw new System.ArgumentNullException("range");
			// The cast requires the library's own range implementation; any other IRange
			// implementation throws InvalidCastException.
			this._range = (Worksheet.SaveSettings)range;
			this._range.RefreshObjectModelData();
		}

		/// <summary><para><see cref='Image'/> constructor that takes an
		/// <see cref='SpreadsheetGear.Shapes.IShape'/> object.  Also see
		/// <see cref='SpreadsheetGear.Drawing.Image.GetBitmap()'/> for important information.</para></summary>
		/// <param name='shape'>The <see cref='SpreadsheetGear.Shapes.IShape'/> object to retrieve.</param>
		public Image(SpreadsheetGear.Shapes.IShape shape)
		: this()
		{
			if (shape == null)
				throw new System.ArgumentNullException("shape");
			this._shape = (SpreadsheetGear.Shapes.ShapeImpl)shape;
		}

		/// <summary><para><see cref='Image'/> constructor that takes an
		/// <see cref='SpreadsheetGear.Charts.IChart'/> object.  Also see
		/// <see cref='SpreadsheetGear.Drawing.Image.GetBitmap()'/> for important information.</para></summary>
		/// <param name='chart'>The <see cref='SpreadsheetGear.Charts.IChart'/> object to retrieve.</param>
		public Image(SpreadsheetGear.Charts.IChart chart)
		: this()
		{
			if (chart == null)
				throw new System.ArgumentNullException("chart");
			ChartModel chartImpl = (ChartModel)chart;
			// A chart is rendered through its container shape, so it follows the same shape path
			// as the IShape constructor.
			this._shape = chartImpl.Container;
		}

		internal bool IsPrinting	{get; set;}
		internal bool IsShowTrialWatermark	{get; set;}

		private bool IsDisposeCoreGraphics {get; set;}

		private bool HasBackGroundBrush {get{return this.BackgroundBrush != null;}}

		private ChartTransform GraphicsCore {get{return this._graphicsCore;}}
		private Cell GraphicsUI {get{return this._graphicsUI;}}

		private Worksheet.SaveSettings Range		{get{return this._range;}}
		private SpreadsheetGear.Shapes.ShapeImpl Shape {get{return this._shape;}}
		private Worksheet.SpanInfo WindowInfo {get{return this.Worksheet.WindowInfo;}}
		private GradientFillFormat Workbook {get{return this.Worksheet.Workbook;}}
		private FeatureFlags WorkbookSet {get{return this.Worksheet.WorkbookSet;}}
		/// <summary>
		/// The range takes precedence when set; otherwise the shape supplies the worksheet, and the
		/// window info, zoom, workbook set and factory all hang off it.
		/// </summary>
		private Worksheet Worksheet {get{return this.Range == null ? this.Shape.Worksheet : this.Range.Worksheet;}}

		private void CheckLock()
		{
			this.WorkbookSet.CheckLockRead();
		}

		private void CheckSize(CellRange destRect)
		{
			IntSize size = this.GetSizeImpl();
			if (size.Width != destRect.Width || size.Height != destRect.Height)
				throw new System.ArgumentOutOfRangeException("Width and Height of destRect must match size returned by Image.GetSize()");
		}

		private void StartShared(WorkbookSetFactoryTypes factoryType)
		{
			this._factoryType = this.WorkbookSet.Factory;
			this.WorkbookSet.Factory = factoryType;
		}

		private void Finish()
		{
			// Finish tolerates a partial Start, because each context is released only if it was
			// created.
			if (this._graphicsUI != null)
			{
				this._graphicsUI.Dispose();
				this._graphicsUI = null;
			}
			if (this._graphicsCore != null)
			{
				if (this.IsDisposeCoreGraphics)
					this._graphicsCore.Release();
				this._graphicsCore = null;
			}
			this.WorkbookSet.Factory = this._factoryType;
		}

		private int GetLineWidth(SpreadsheetGear.Shapes.IShape shape)
		{
			// The result is at least 1 pixel: an invisible outline stays at 1, and a visible one
			// is converted from its weight and clamped to 1 or more.
			int lineWidth = 1;
			SpreadsheetGear.Shapes.ILineFormat line;
			if (this.Shape.HasChart)
				line = this.Shape.Chart.ChartArea.Format.Line;
			else
				line = this.Shape.Line;
			if (line.Visible)
			{
				double weight = line.Weight;
				lineWidth = this.GraphicsCore.CalcLineWidth(weight);
				lineWidth = System.Math.Max(lineWidth, 1);
			}
			return lineWidth;
		}

		private IntSize GetSizeImpl()
		{
			int width, height;
			if (this.Shape != null)
			{
				// Shape sizes are in points, hence the division by 72; for example, a 144-point
				// width with ScaleForPrinterX 96 at zoom 150 gives 144*96/72*1.5 = 288, plus a
				// 1-pixel line gives 289.
				double zoom = this.WindowInfo.Zoom / 100.0;
				width = (int)System.Math.Round(this.Shape.Width * (this.GraphicsUI.ScaleForPrinterX / 72.0) * zoom);
				height = (int)System.Math.Round(this.Shape.Height * (this.GraphicsUI.ScaleForPrinterY / 72.0) * zoom);
				int lineWidth = this.GetLineWidth(this.Shape);
				width += lineWidth;
				height += lineWidth;
			}
			else
			{
				// The pixel span covers the first through last column inclusive, so Column 2 with
				// ColumnCount 3 measures columns 2 to 4, and the extra pixel leaves room for the
				// closing gridline.
				width = this.Worksheet.GetPixelWidth(this.GraphicsCore, this.Range.Column, this.Range.Column + this.Range.ColumnCount - 1) + 1;
				height = this.Worksheet.GetPixelHeight(this.GraphicsCore, this.Range.Row, this.Range.Row + this.Range.RowCount - 1) + 1;
			}
			return new IntSize(width, height);
		}

		private void Init()
		{
			this.IsPrinting = true;
			this.IsShowTrialWatermark = true;
		}

		private void Paint(CellRange destRect)
		{
			// Each branch stores its own release call here, so the finally block frees whichever
			// painter was created, even after an exception.
			System.Action disposeAction = null;
			var rangePainter = default(CoordinateMapper);
			try
			{
				if (this.Shape != null)
				{
					var shapePainter = new ShapePainter(this.Shape);
					disposeAction = () => { shapePainter.Release(); };
					var dstShapeRect = new CellRange(0, 0, destRect.Width, destRect.Height);
					CellRange dstShapeArea = dstShapeRect;
					// The outline straddles the shape edge: for thickness 3 (odd 1, rem 1) the
					// area shrinks by 1 and is offset by -1, while for thickness 2 it keeps its
					// size and is offset by -1.
					int thickness = this.GetLineWidth(this.Shape);
					int odd = thickness % 2;
					int rem = thickness / 2;
					dstShapeArea.Width -= odd;
					dstShapeArea.Height -= odd;
					dstShapeArea.Offset(-rem, -rem);
					// The view is translated to the destination corner and back again afterwards,
					// so later drawing on the same context is not shifted.
					this.GraphicsUI.TranslateViewState(destRect.Left, destRect.Top);
					shapePainter.Paint(this.GraphicsUI, dstShapeRect, dstShapeArea);
					this.GraphicsUI.TranslateViewState(-destRect.Left, -destRect.Top);

					// AfterPaintAction receives the live painter before the finally block releases
					// it.
					if (this.AfterPaintAction != null)
						this.AfterPaintAction(shapePainter);
				}
				else
				{
					rangePainter = new CoordinateMapper(this);
					disposeAction = () => { rangePainter.Release(this.GraphicsUI); };

					rangePainter.AddressTooltipPainter.Display = false;
					// The range painter is started on the destination rectangle with the tooltip
					// display turned off.
					rangePainter.Start(destRect, 0, 0, 0, 0);
					rangePainter.AutoFilterDropDownPainter.DrawEndPoints();
					rangePainter.WorksheetPainter.FormatPaint(SearchScope.All, FontStyles.AllStyles, ChartElements.AllElements);

					// Move to destRect.Left/Top so we are free to translate the origin to 0,0 for the RangePainter.
					this.GraphicsUI.TranslateViewState(destRect.Left, destRect.Top);
					ActionHelper.Execute(rangePainter.PaintShapes(null, this.GraphicsUI));
					// Overlay shapes are drawn only when IsPrinting is false, which is not the
					// default.
					if (!this.IsPrinting)
						ActionHelper.Execute(rangePainter.PaintOverlayShapes(null, this.GraphicsUI));
					this.GraphicsUI.TranslateViewState(-destRect.Left, -destRect.Top);

					if (this.AfterPaintAction != null)
						this.AfterPaintAction(rangePainter);
				}

				// The watermark is drawn only when both the instance flag is set and the workbook
				// set reports IsTrial.
				if (this.IsShowTrialWatermark && this.WorkbookSet.IsTrial)
				{
					var trialText = new WheatDrawable.TrialText();
					var idealSize = new FillOptions();
					trialText.TextBrush = SpreadsheetGear.Color.FromArgb(0x7f7f7f7f);
					trialText.Font = "Arial";
					trialText.FontSize = 10;
					trialText.FontBold = true;
					trialText.Text = "SpreadsheetGear\r\nEvaluation";

					float prevFontSize = trialText.FontSize;
					// The font starts at 10 and grows by 1 while the text stays under 87.5% of the
					// destination in both directions, or shrinks by 1 while it does not. The loop
					// ends at the first failed measurement that follows growth, or once the size
					// reaches 72 or 4.
					while (true)
					{
						float currentFontSize = trialText.FontSize;
						trialText.Setup(destRect);
						trialText.MeasureSize(this.GraphicsUI, idealSize);

						int trialWidth = trialText.GetNeutralWidth();
						int trialHeight = trialText.GetNeutralHeight();
						// expand to requested font size as long as it fits.
						if (trialWidth < 0.875 * destRect.Width && trialHeight <= 0.875 * destRect.Height)
							trialText.FontSize += 1;
						else
						{
							if (trialText.FontSize > prevFontSize)
								break;
							trialText.FontSize -= 1;
						}
						// avoid extreme cases.
						if (trialText.FontSize >= 72 || trialText.FontSize <= 4)
							break;
						prevFontSize = currentFontSize;
					}
					// The text is measured again at its final size and centred with integer
					// division, so an odd leftover pixel goes to the right and bottom.
					trialText.Setup(destRect);
					trialText.MeasureSize(this.GraphicsUI, idealSize);
					trialText.X = (destRect.Width - trialText.GetNeutralWidth()) / 2;
					trialText.Y = (destRect.Height - trialText.GetNeutralHeight()) / 2;
					trialText.Draw(this.GraphicsUI, idealSize);
				}
			}
			finally
			{
				if (disposeAction != null)
					disposeAction();
			}
		}

		/// <summary>
		/// This callback is invoked with either a ShapePainter or a CoordinateMapper, so receivers
		/// must check the type.
		/// </summary>
		internal System.Action<object> AfterPaintAction;

		private WorkbookSetFactoryTypes _factoryType;
		private FontProvider _graphicsCore;
		private GraphicsContext _graphicsUI;
		private Worksheet.SaveSettings _range;
		private SpreadsheetGear.Shapes.ShapeImpl _shape;

		#region IImageHost Members
		ChartTransform IImageHost.GetGraphicsCore() { return this.GraphicsCore; }
		/// <summary>
		/// Most host members are fixed stubs: the origin offsets are zero, the rendering and attach
		/// calls do nothing, and the text drawers are null.
		/// </summary>
		void IImageHost.ResetClip() { }
		bool IImageHost.DisplayFormulas { get { return this.WindowInfo.DisplayFormulas; } }
		bool IImageHost.DisplayZeros { get { return this.WindowInfo.DisplayZeros; } }
		/// <summary>
		/// The setters ignore their values, so the host's view always starts at the range's first
		/// row and column.
		/// </summary>
		int IImageHost.Column { get { return this.Range.Column; } set { } }
		int IImageHost.Row { get { return this.Range.Row; } set { } }
		bool IImageHost.IsVisible { get { return true; } }

		int IImageHost.RightColumn { get { return this.Range.Column + this.Range.ColumnCount - 1; } }

		int IImageHost.BottomRow { get { return this.Range.Row + this.Range.RowCount - 1; } }

		/// <summary>
		/// The freeze point is the range's own top-left cell, which makes the whole range one pane.
		/// </summary>
		int IImageHost.FreezeColumn { get { return this.Range.Column; } }
		int IImageHost.FreezeRow { get { return this.Range.Row; } }

		SortOrder2 IImageHost.PaneDisplayStatus { get { return SortOrder2.Descending; } }
		ShapeRawPainter IImageHost.ShapeStartRawPainter { get { return null; } }

		ScrollablePaneHelper IImageHost.ScrollableHelper { get { return null; } }

		int IImageHost.GetVirtualPixelColumn(bool useViewTransform) { return 0; }
		int IImageHost.GetVirtualPixelRow(bool useViewTransform) { return 0; }
		int IImageHost.VirtualPixelLeft { get { return 0; } }
		int IImageHost.VirtualPixelTop { get { return 0; } }

		void IImageHost.SuspendRendering() { }

		void IImageHost.ResumeRendering() { }

		IWorksheet IImageHost.Worksheet { get { return this.Worksheet; } }

		IWorksheetWindowInfo IImageHost.WorkbookWindowInfo { get { return this.WindowInfo; } }
		int IImageHost.Zoom { get { return this.WindowInfo.Zoom; } }

		void IImageHost.AttachControl(object ctrl) { }

		void IImageHost.DetachControl(object ctrl) { }

		ITextDrawer IImageHost.CreateShapeTextDrawer(EditContext.ShapesPainter shapesPainter, SpreadsheetGear.Shapes.IShape shape)
		{
			return null;
		}

		ITextDrawer IImageHost.CreateRangeTextDrawer(EditContext.ShapesPainter shapesPainter, SpreadsheetGear.Shapes.IShape shape)
		{
			return null;
		}

		bool IImageHost.IsAutoFilterArrowArea(SpreadsheetGear.Shapes.IShape shape)
		{
			return false;
		}

		/// <summary>
		/// Gridline colour, colour index and visibility come straight from the worksheet's window
		/// settings.
		/// </summary>
		void IImageHost.GetGridLinesColorProperties(out SpreadsheetGear.Color color, out int colorIndex, out bool display)
		{
			IWorksheetWindowInfo windowInfo = this.WindowInfo;
			color = windowInfo.GridlineColor;
			colorIndex = windowInfo.GridlineColorIndex;
			display = windowInfo.DisplayGridlines;
		}
		#endregion
	}
}
