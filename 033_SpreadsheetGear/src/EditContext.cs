/*
 * Tracks and draws the shapes on one sheet area. ShapeLocation holds an ordered list of
 * EditContext items. Depending on the owner's style flags, ProcessAsync clears and rebuilds that
 * list, marks and sweeps it, or updates each item in place. AddShape creates or reuses items
 * during a rebuild while Rebuild exposes the active sheet. PaintAsync processes first, then paints
 * the items in list order with one popped-up shape deferred to the end. Hit tests walk the list
 * from the end. Each EditContext keeps its shape, its bounds and a pending clip range. Draw clips
 * when these ranges differ, shifts the origin to the shape and calls PaintContent.
 */
using SpreadsheetGear.Shapes;
using System;
using System.Collections.Generic;

internal abstract class EditContext : Rendering.ElementBase
{
	[System.Reflection.DefaultMember("Item")]
	internal class ShapeLocation : Rendering.ElementBase
	{
		private readonly List<EditContext> shapes;

		private readonly ShapeHost host;

		private readonly LayoutEngine layout;

		/// <summary>
		/// Created lazily by Cache() and emptied by ClearShapes; items reach it through
		/// Formatting().
		/// </summary>
		private FillOptions cache;

		private CellRange bounds;

		/// <summary>
		/// Non-null only while Rebuild runs, so AddShape can update items against that sheet.
		/// </summary>
		private Cell activeSheet;

		private bool hasChart;

		private bool hasForm;

		/// <summary>
		/// Starts true and is cleared only by MarkFirstPassDone; while true, CurrentBounds is
		/// shifted and shrunk.
		/// </summary>
		private bool firstPass;

		/// <summary>
		/// The position in shapes where the next reused-or-new item goes. Rebuild resets it to 0
		/// and each successful AddShape advances it, so after a rebuild it counts the placed items.
		/// </summary>
		private int insertIndex;

		internal ShapeLocation(ShapeHost host)
		{
			this.host = host;
			shapes = new List<EditContext>();
			layout = new LayoutEngine(this);
			firstPass = true;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int Count()
		{
			return shapes.Count;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal EditContext GetShape(int index)
		{
			return shapes[index];
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal CellRange CurrentBounds()
		{
			// For example, with the owner returning 3 and 2, bounds (10, 20, 100, 50) become (8,
			// 19, 99, 49): the origin is offset by 1 minus each owner value and both sizes lose 1.
			CellRange result = bounds;
			if (firstPass)
			{
				int offsetX = 1 - Owner().ᜆ();
				int offsetY = 1 - Owner().ᜅ();
				result.ᜀ(result.ᜀ() + offsetX);
				result.ᜁ(result.ᜁ() + offsetY);
				int size = result.ᜂ();
				result.ᜂ(size - 1);
				size = result.ᜃ();
				result.ᜃ(size - 1);
			}
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal ChartTransform Format()
		{
			if (ActiveSheet() == null)
			{
				return null;
			}
			return ActiveSheet().nqx();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal Cell ActiveSheet()
		{
			return activeSheet;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal bool HasChart()
		{
			return hasChart;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal bool HasForm()
		{
			return hasForm;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int Left()
		{
			return bounds.ᜀ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int Top()
		{
			return bounds.ᜁ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int Width()
		{
			return bounds.ᜂ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int Height()
		{
			return bounds.ᜃ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal Formatting Host()
		{
			return host.ᜁ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal LayoutEngine Layout()
		{
			return layout;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal ShapeHost Owner()
		{
			return host;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal FillOptions Cache()
		{
			// The cache is allocated on first use and stays shared by every item in this location.
			if (cache == null)
			{
				cache = new FillOptions();
			}
			return cache;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void MarkFirstPassDone(bool value)
		{
			firstPass = false;
		}

		internal EditContext AddShape(IShape shape, CellRange shapeBounds, CellRange clipBounds)
		{
			FontStyles styles = Owner().ᜃ();
			ShapeLibrary.ShapeImpl impl = (ShapeLibrary.ShapeImpl)shape;
			// Shapes rejected by either ColorResolver check, or by the owner when the second check
			// applies, get no item.
			if (!ColorResolver.ᜂ(shape))
			{
				return null;
			}
			if (ColorResolver.ᜄ(shape) && !Owner().ᜀ(shape))
			{
				return null;
			}
			ShapeType type = shape.Type;
			// When Strikethrough is set in the owner styles, no lookup is done: every shape
			// becomes a new item appended at the end. Otherwise an existing item for the same
			// shape is reused, and new items are inserted at insertIndex.
			bool append = (FontStyles.Strikethrough & styles) != 0;
			EditContext item = (append ? null : FindShape(shape));
			bool isNew = item == null;
			if (isNew)
			{
				// The owner may supply the item. Only when it does not is one chosen by shape
				// type; other types leave item null and the shape is skipped.
				item = Owner().ᜀ(this, shape);
				if (item == null)
				{
					switch (type)
					{
					case ShapeType.AutoShape:
					case ShapeType.Comment:
					case ShapeType.Line:
					case ShapeType.Picture:
					case ShapeType.TextBox:
						item = new bui(this);
						break;
					case ShapeType.Chart:
						item = new ChartShape(this);
						break;
					case ShapeType.Group:
						item = new ᨂ(this);
						break;
					case ShapeType.FormControl:
						item = Owner().ᜁ(this, shape);
						break;
					}
				}
			}
			if (item == null)
			{
				return null;
			}
			if (isNew)
			{
				item.Attach(shape);
				if (append)
				{
					shapes.Add(item);
				}
				else
				{
					shapes.Insert(insertIndex, item);
				}
				// New items are updated with every style, because none of their state has been
				// computed yet.
				styles = FontStyles.AllStyles;
			}
			item.Update(ActiveSheet(), styles);
			shapeBounds.ᜂ(Left(), Top());
			clipBounds.ᜂ(Left(), Top());
			item.SetBounds(shapeBounds);
			item.SetPendingBounds(clipBounds);
			// Locking marks the item as placed in this pass. ProcessAsync's sweep removes items
			// left unlocked. Example: with list [A,B,C] and shapes A, D, C added, A is reused, D
			// is inserted at 1 giving [A,D,B,C], C is reused, insertIndex ends at 3, and B is
			// swept.
			item.IsLocked(true);
			insertIndex++;
			if (type == ShapeType.Chart)
			{
				hasChart = true;
			}
			else if (type == ShapeType.FormControl)
			{
				hasForm = true;
			}
			return item;
		}

		internal async ActionResult ProcessAsync(Context context, Cell sheet)
		{
			// The calculation value is captured here and written back at the end, so processing
			// leaves it as it found it.
			FeatureFlags flags = sheet.nqx().ᜋ();
			SpreadsheetGear.Calculation calculation = flags.ifs();
			this.ᜄ(sheet);
			this.ᜃ(sheet, false);
			FontStyles styles = await ActionHelper.ᜂ<FontStyles>(Owner().ᜀ(context));
			if (styles != FontStyles.None)
			{
				// Strikethrough discards all items and rebuilds from scratch. Underline rebuilds
				// in place with a mark-and-sweep. Any other flag only updates the existing items.
				if ((styles & FontStyles.Strikethrough) != 0)
				{
					ClearShapes(sheet, false);
					Rebuild(sheet, context != null);
				}
				else if ((styles & FontStyles.Underline) != 0)
				{
					for (int i = 0; i < Count(); i++)
					{
						shapes[i].IsLocked(false);
					}
					Rebuild(sheet, context != null);
					// The sweep is skipped when the list holds no more items than the rebuild
					// placed.
					if (Count() > insertIndex)
					{
						int index = Count();
						// Walking backward keeps RemoveAt from shifting the indexes still to be
						// visited.
						while (index-- > 0)
						{
							EditContext item = shapes[index];
							if (!item.IsLocked())
							{
								item.Reset();
								item.ᡎ(sheet, ViewState.Hidden);
								shapes.RemoveAt(index);
							}
						}
					}
				}
				else
				{
					for (int j = 0; j < Count(); j++)
					{
						shapes[j].Update(sheet, styles);
					}
				}
				// The owner's style flags are handled once per pass, and AllStyles is handed back
				// to the owner afterwards.
				Owner().ᜀ(FontStyles.AllStyles);
			}
			ChartElements elements = Owner().ᜂ();
			if (elements != ChartElements.None)
			{
				// Chart refresh is skipped when the last rebuild placed no chart. Non-chart items
				// ignore Refresh anyway.
				if (HasChart())
				{
					for (int k = 0; k < Count(); k++)
					{
						shapes[k].Refresh(elements);
					}
				}
				Owner().ᜀ(ChartElements.AllElements);
			}
			this.ᜂ(sheet, false);
			flags.ᜁ(calculation);
		}

		internal void ClearShapes(Cell sheet, bool notify)
		{
			// sheet may be null, and then only the items and cache are cleared. notify brackets
			// the sheet call with the ᜃ/ᜂ pair.
			if (sheet != null)
			{
				if (notify)
				{
					this.ᜃ(sheet, false);
				}
				sheet.ᨍ();
				if (notify)
				{
					this.ᜂ(sheet, false);
				}
			}
			int index = Count();
			while (index-- > 0)
			{
				EditContext item = GetShape(index);
				item.Reset();
				item.cmr(false);
			}
			shapes.Clear();
			if (cache != null)
			{
				cache.ᜋ();
			}
		}

		internal EditContext FindShape(IShape shape)
		{
			for (int i = 0; i < Count(); i++)
			{
				EditContext item = GetShape(i);
				// The object cast forces a reference comparison, so only the exact shape instance
				// matches.
				if ((object)item.Shape() == shape)
				{
					return item;
				}
			}
			return null;
		}

		internal EditContext FindShapeById(int id)
		{
			for (int i = 0; i < Count(); i++)
			{
				EditContext item = GetShape(i);
				// Items already Reset have a null shape and are skipped rather than read.
				if (item.Shape() != null && item.ShapeId() == id)
				{
					return item;
				}
			}
			return null;
		}

		internal EditContext HitTestShapes(ChartComponent component, int x, int y)
		{
			// Hit tests return nothing while the owner has Underline or Strikethrough set.
			if (IsSuspended())
			{
				return null;
			}
			if (bounds.ᜀ(x, y))
			{
				// Later items are painted over earlier ones, so the search runs from the end and
				// the topmost hit wins.
				for (int i = Count() - 1; i >= 0; i--)
				{
					EditContext item = GetShape(i);
					if (item.HitTest(component, x, y))
					{
						return item;
					}
				}
			}
			return null;
		}

		internal EditContext HitTestLayout(ChartComponent component, int x, int y)
		{
			if (IsSuspended())
			{
				return null;
			}
			if (bounds.ᜀ(x, y))
			{
				return Layout().ᜀ(component, x, y);
			}
			return null;
		}

		internal btw GetHitTarget(int x, int y, bool exact)
		{
			if (!IsSuspended() && bounds.ᜀ(x, y))
			{
				return Layout().ᜀ(x, y, exact);
			}
			return btw.ntf;
		}

		internal override async ActionResult PaintAsync(Context context, Cell sheet)
		{
			// Processing runs before painting so the item list and flags match the current sheet.
			await ActionHelper.ᜃ(ProcessAsync(context, sheet));
			this.ᜃ(sheet, true);
			int count = Count();
			if (count > 0)
			{
				sheet.ᩁ(CurrentBounds());
				bool filtered = sheet.ᜢ();
				EditContext poppedUp = null;
				for (int i = 0; i < count; i++)
				{
					EditContext item = shapes[i];
					IShape shape = item.Shape();
					// When the sheet is filtered, only shapes the owner accepts are painted, and
					// nothing is deferred. Otherwise a popped-up shape that fails the
					// ColorResolver check is held back and painted after the loop, so it appears
					// over the others.
					if (filtered)
					{
						if (Owner().ᜁ(shape))
						{
							await ActionHelper.ᜃ(item.PaintAsync(context, sheet));
						}
					}
					else if (((ShapeLibrary.ShapeImpl)shape).PoppedUp != 0 && !ColorResolver.ᜄ(shape))
					{
						poppedUp = item;
					}
					else
					{
						await ActionHelper.ᜃ(item.PaintAsync(context, sheet));
					}
					// Hidden and marked flags are refreshed for every item, whether or not it was
					// painted.
					item.RefreshFlags();
				}
				if (poppedUp != null)
				{
					await ActionHelper.ᜃ(poppedUp.PaintAsync(context, sheet));
				}
				// Ends the bracket opened by sheet.ᩁ(CurrentBounds()), which is entered only when
				// there are items.
				sheet.ᩀ();
			}
			this.ᜂ(sheet, true);
		}

		internal void SetBounds(int left, int top, int width, int height)
		{
			bounds.ᜀ(left);
			bounds.ᜁ(top);
			bounds.ᜂ(width);
			bounds.ᜃ(height);
		}

		internal bool HasPendingChildChanges()
		{
			// Only form controls can report child changes, so the scan is skipped when no form
			// control was placed.
			if (HasForm())
			{
				for (int i = 0; i < Count(); i++)
				{
					EditContext item = GetShape(i);
					if (item.HasChildChanges())
					{
						return true;
					}
				}
			}
			return false;
		}

		[System.Runtime.CompilerServices.SpecialName]
		private bool IsSuspended()
		{
			FontStyles styles = Owner().ᜃ();
			return ((FontStyles.Underline | FontStyles.Strikethrough) & styles) != 0;
		}

		private void Rebuild(Cell sheet, bool hasContext)
		{
			// The try/finally clears activeSheet even when the owner throws. After a rebuild,
			// Format() returns null and ResolveFormat falls back to the worksheet.
			activeSheet = sheet;
			try
			{
				insertIndex = 0;
				hasChart = false;
				hasForm = false;
				Owner().ᜀ(hasContext);
			}
			finally
			{
				activeSheet = null;
			}
		}
	}

	private ShapeLocation owner;

	private IShape shape;

	private ShapeType shapeKind;

	private CellRange bounds;

	/// <summary>
	/// The clip range set by AddShape. Draw clips to it only when it differs from bounds.
	/// </summary>
	private CellRange pendingBounds;

	private bool isDisposed;

	private bool isLocked;

	private bool isHidden;

	private bool isMarked;

	private bool hasFill;

	/// <summary>
	/// Set by BuildLine, or by subclasses, and read by hit tests to widen the target.
	/// </summary>
	private int lineWidth;

	internal abstract bool HitTest(ChartComponent component, int x, int y);

	internal abstract void PaintContent(Cell cell);

	internal EditContext(ShapeLocation owner)
	{
		this.owner = owner;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal CellRange Bounds()
	{
		return bounds;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal CellRange ZeroBasedBounds()
	{
		// The range starts at 0,0 because Draw translates to Left/Top before PaintContent runs.
		return new CellRange(0, 0, Width(), Height());
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int Left()
	{
		return bounds.ᜀ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int Top()
	{
		return bounds.ᜁ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int Width()
	{
		return bounds.ᜂ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int Height()
	{
		return bounds.ᜃ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int MarginRight()
	{
		return bounds.ᜇ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int MarginBottom()
	{
		return bounds.ᜅ();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool HasFill()
	{
		return hasFill;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void HasFill(bool value)
	{
		hasFill = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool HasText()
	{
		return ShapeImpl().HasText;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsHorizontallyFlipped()
	{
		return Shape().HorizontalFlip;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsDisposed()
	{
		return isDisposed;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsHidden()
	{
		return isHidden;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void IsHidden(bool value)
	{
		isHidden = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsMarked()
	{
		return isMarked;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void IsMarked(bool value)
	{
		isMarked = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal virtual bool IsTransparent()
	{
		return false;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int LineWidth()
	{
		return lineWidth;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void LineWidth(int value)
	{
		lineWidth = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal float Rotation()
	{
		return 0f;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Formatting Sheet()
	{
		return owner.Host();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal IShape Shape()
	{
		return shape;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int ShapeId()
	{
		return shape.ID;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal ShapeLibrary.ShapeImpl ShapeImpl()
	{
		return (ShapeLibrary.ShapeImpl)Shape();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal ShapeLocation Owner()
	{
		return owner;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal ShapeType ShapeKind()
	{
		return shapeKind;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal ITextFrame TextFrame()
	{
		if (!HasText())
		{
			return null;
		}
		return Shape().TextFrame;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal FillOptions Formatting()
	{
		return Owner().Cache();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal IShape TopLevel()
	{
		return ShapeImpl().TopLevelShape;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal override ElementKind Category()
	{
		return ElementKind.ᜐ;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsVerticallyFlipped()
	{
		return Shape().VerticalFlip;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsLocked()
	{
		return isLocked;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void IsLocked(bool value)
	{
		isLocked = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SpreadsheetGear.IWorkbookSet WorkbookSet()
	{
		return Shape().Sheet.WorkbookSet;
	}

	internal void RefreshFlags()
	{
		bool hidden;
		bool marked;
		// Hidden and marked come from the host two levels up, not from the shape itself.
		Owner().Owner().ᜀ(Shape(), out hidden, out marked);
		IsHidden(hidden);
		IsMarked(marked);
	}

	internal void ApplyVisibility()
	{
		// The item is shown only when it is not hidden and the host also accepts its shape.
		cmv(!IsHidden() && owner.Host().ᜁ(Shape()));
	}

	internal virtual void Reset()
	{
		// After Reset, Shape() is null and IsDisposed() is true. The finders skip such items, and
		// most members that read the shape cannot be used.
		shape = null;
		owner = null;
		isDisposed = true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected ChartTransform ResolveFormat()
	{
		ChartTransform transform = Owner().Format();
		if (transform == null)
		{
			// Used when no rebuild is in progress, because Owner().Format() depends on the active
			// sheet.
			transform = ShapeImpl().Worksheet.ᜭ();
		}
		return transform;
	}

	protected ElementCollection BuildFill(Cell cell)
	{
		IFillFormat fill = Shape().Fill;
		hasFill = fill.Visible;
		return cell.nqq(fill, ZeroBasedBounds(), true, true, false);
	}

	protected ElementCollection BuildFillWith(Cell cell, FillOptions2 options)
	{
		IFillFormat fill = Shape().Fill;
		hasFill = fill.Visible;
		return cell.nqo(fill, options);
	}

	protected PathStroke BuildLine(Cell cell)
	{
		ILineFormat line = Shape().Line;
		PathStroke stroke = cell.ᨥ(line);
		// With no stroke, the width is 0, so hit tolerance falls back to other values.
		lineWidth = ((stroke != null) ? (int)stroke.ᩓ() : 0);
		return stroke;
	}

	internal virtual void PaintBackground(Cell cell, btx painter)
	{
		painter.ᜁ(IsTransparent());
		ShapeType type = shapeKind;
		if (type == ShapeType.Line)
		{
			// For lines, the border pair depends on whether the two flips agree: both or neither
			// flipped uses Top|Footer, and exactly one flipped uses Left|Outside.
			if (IsVerticallyFlipped() == IsHorizontallyFlipped())
			{
				painter.ᜀ(cell, bounds, BorderStyles.Top | BorderStyles.Footer);
			}
			else
			{
				painter.ᜀ(cell, bounds, BorderStyles.Left | BorderStyles.Outside);
			}
		}
		else
		{
			painter.ᜀ(cell, bounds, BorderStyles.All);
		}
	}

	internal void PaintSimple(Cell cell, btx painter)
	{
		painter.ᜁ(IsTransparent());
		painter.ᜀ(cell, bounds);
	}

	internal virtual void Attach(IShape shape)
	{
		this.shape = shape;
		shapeKind = shape.Type;
	}

	internal virtual void Refresh(ChartElements elements)
	{
	}

	internal virtual void Update(Cell cell, FontStyles styles)
	{
	}

	internal virtual void SetBounds(CellRange bounds)
	{
		this.bounds = bounds;
	}

	internal virtual void SetPendingBounds(CellRange bounds)
	{
		pendingBounds = bounds;
	}

	internal virtual void Accept(ISheetResolver resolver)
	{
	}

	internal virtual bool HasChildChanges()
	{
		return false;
	}

	internal override void Draw(Cell cell)
	{
		this.ᜄ(cell);
		this.ᜃ(cell, true);
		DrawOverlay(cell);
		// Clipping is applied only when CellRange.ᜂ reports a difference between bounds and
		// pendingBounds, and it is popped after painting.
		bool clipped = CellRange.ᜂ(bounds, pendingBounds);
		if (clipped)
		{
			cell.ᨾ(pendingBounds);
		}
		// Content is drawn in shape-local coordinates. The translation is undone with the negated
		// offsets, so calls after PaintContent see the original origin.
		cell.ᩂ(Left(), Top());
		PaintContent(cell);
		cell.ᩂ(-Left(), -Top());
		if (clipped)
		{
			cell.ᩀ();
		}
		this.ᜂ(cell, true);
	}

	protected virtual void DrawOverlay(Cell cell)
	{
	}
}
