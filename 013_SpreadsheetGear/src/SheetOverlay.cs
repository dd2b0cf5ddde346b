/*
 * Provides a transparent Canvas overlay tied to a WorkbookView that holds a TextBlock label and,
 * for some object kinds, a Rectangle marker. Initialize builds these children, so Label and Marker
 * stay null until it runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SpreadsheetGear.Windows.Controls;

internal class SheetOverlay : Canvas
{
  private Rectangle _rectangle;
  private TextBlock _textBlock;
  private WorkbookView _workbookView;
  private bool _isShown;

  internal Rectangle Marker
  {
    get { return this._rectangle; }
    set { this._rectangle = value; }
  }

  internal TextBlock Label
  {
    get { return this._textBlock; }
    set { this._textBlock = value; }
  }

  internal WorkbookView View
  {
    get { return this._workbookView; }
    set { this._workbookView = value; }
  }

  internal bool IsShown
  {
    get { return this._isShown; }
    set { this._isShown = value; }
  }

  /// <summary>
  /// Each call adds new children without removing old ones, so a second call leaves two labels on
  /// the canvas.
  /// </summary>
  internal void Initialize(WorkbookView workbookView, ObjectKind objectKind)
  {
    this.View = workbookView;
    // With a null Background, the empty parts of the canvas take no hit tests, so mouse input
    // there reaches the elements beneath.
    this.Background = (Brush) null;
    this.HorizontalAlignment = HorizontalAlignment.Left;
    this.VerticalAlignment = VerticalAlignment.Top;
    // Only these five kinds get a marker, and for any other kind Marker stays null.
    if (objectKind == ObjectKind.VerticalAlignment || objectKind == ObjectKind.CFIBars || (objectKind == ObjectKind.CFIIcons || objectKind == ObjectKind.ForegroundColor) || objectKind == ObjectKind.BackgroundColor)
    {
      this.Marker = new Rectangle();
      this.Marker.HorizontalAlignment = HorizontalAlignment.Left;
      this.Marker.VerticalAlignment = VerticalAlignment.Top;
      this.Children.Add((UIElement) this.Marker);
    }
    this.Label = new TextBlock();
    this.Children.Add((UIElement) this.Label);
  }

  private bool UsingPerObjectColor
  {
    get
    {
      // This is true whenever a WorkbookView was set, either by Initialize or through View.
      return this.View != null;
    }
  }
}
