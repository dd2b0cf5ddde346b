/*
 * Adapts a drop-down shape on a worksheet to a DropDownHandler. The control creates the handler,
 * hands it the shape, and then forwards clicks, job execution and release to it. The handler calls
 * back through the IOwner members to fill the entry list and items surface, create entries and
 * elements, ask for glyphs and formats, and load images. InitializeShape must run before the
 * forwarding members, because each of them dereferences Handler.
 */
using System.Threading.Tasks;
using System.Windows;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

///////////////////////////////////////////////////////////
// ShapeDropDown
///////////////////////////////////////////////////////////
internal class ShapeDropDown : ShapeControlBase, DropDownHandler.IOwner
{
	internal DropDownHandler Handler { get; set; }

	/// <summary>
	/// Drop-down behavior is on only while the UI manager does not suppress drop-downs and the
	/// worksheet's contents are unprotected; either condition alone turns it off.
	/// </summary>
	internal override bool IsDropDownEnabled
	{
		get { return !UIManager.IsDropDownSuppressed() && !Worksheet.ProtectContents; }
	}

	internal void InitializeShape(ShapeContext context, IShape shape)
	{
		// Base initialization runs first, so the control knows its context and sheet before the
		// handler is created with this control as its owner and initialized from the shape.
		base.Init(context, shape.Sheet);
		this.Handler = new DropDownHandler(this);
		this.Handler.Initialize(shape);
	}

	internal override void Release()
	{
		// The handler is detached before the base release runs.
		this.Handler.Detach();
		base.Release();
	}

	internal override Task ExecuteAsync(UIJob uiJob, object parameter)
	{
		return this.Handler.ExecuteAsync(uiJob, parameter);
	}

	protected override void OnClick(object sender, RoutedEventArgs e)
	{
		base.OnClick(sender, e);
		this.Handler.HandleClick();
	}

	void DropDownHandler.IOwner.SetEntries(ListEntry[] entries)
	{
		this.GetEntryList().SetEntries(entries);
		// After the entry list takes the new entries, RefreshEntries is called so the displayed
		// list shows them.
		this.RefreshEntries();
	}

	void DropDownHandler.IOwner.SetElements(SurfaceElement[] elements)
	{
		this.GetItemsSurface().SetItems(elements);
	}

	ListEntry DropDownHandler.IOwner.CreateEntry(EntryKind kind, EntryStyle style, string text, string value)
	{
		return CreateEntry(kind, style, text, value);
	}

	ListEntry DropDownHandler.IOwner.CreateDefaultEntry()
	{
		return CreateDefaultEntry();
	}

	SurfaceElement DropDownHandler.IOwner.CreateElement(object item, string text, bool selected)
	{
		return CreateElement(item, text, selected);
	}

	void DropDownHandler.IOwner.GetGlyph(ListEntry entry, int index, out int indent, out EntryGlyph glyph)
	{
		// Every entry gets an indent of 10 and no glyph, whatever its entry or index; GetFormat
		// below likewise gives an indent of 10 and no format.
		indent = 10;
		glyph = null;
	}

	void DropDownHandler.IOwner.GetFormat(ListEntry entry, int index, out int indent, out EntryFormat format)
	{
		indent = 10;
		format = null;
	}

	ImageResource DropDownHandler.IOwner.LoadImage(string name)
	{
		return UIManager.LoadImage(this, name);
	}

	ImageResource DropDownHandler.IOwner.LoadImage(string name, ImageOptions options)
	{
		return UIManager.LoadImage(this, name, options);
	}

	public ShapeDropDown() { }
}
