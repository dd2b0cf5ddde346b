/// <summary>
/// A combo-box-style control that paints the chosen item of a BindableWrapper&lt;T0&gt; content
/// next to a drop-down arrow, and shows that content in a popup below itself when clicked or when
/// Up, Down or Enter is pressed. The constructor gets the content from the subclass through
/// CreateContent, puts it in the component container so it is disposed with this control, and
/// subscribes to its value changes and mouse downs. The nested popup reports opening and closing
/// back through SetDroppedDown, the only place the droppedDown flag changes. When the content's
/// value changes, the popup hides, valueChanged subscribers are notified and the control repaints.
/// </summary>
internal abstract class ButtonWrapperBase<T0> : System.Windows.Forms.Control where T0 : ItemButtonBase
{
	/// <summary>
	/// Popup that hosts the content and gives the content first chance at each key.
	/// </summary>
	private class DropDownHost : System.Windows.Forms.ToolStripDropDown
	{
		private ButtonWrapperBase<T0> owner;

		internal DropDownHost(ButtonWrapperBase<T0> owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Arrows and Tab count as input keys so they reach OnKeyDown and the content instead of
		/// moving focus.
		/// </summary>
		protected override bool IsInputKey(System.Windows.Forms.Keys key)
		{
			switch (key & System.Windows.Forms.Keys.KeyCode)
			{
			case System.Windows.Forms.Keys.Left:
			case System.Windows.Forms.Keys.Up:
			case System.Windows.Forms.Keys.Right:
			case System.Windows.Forms.Keys.Down:
			case System.Windows.Forms.Keys.Tab:
				return true;
			default:
				return base.IsInputKey(key);
			}
		}

		/// <summary>
		/// If the content leaves a key unhandled, arrows and Tab are swallowed so focus stays in
		/// the popup, Return and Space close it, and any other key stays unhandled.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			GetContent().HandleKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			System.Windows.Forms.Keys keyCode = e.KeyCode;
			e.Handled = true;
			switch (keyCode)
			{
			case System.Windows.Forms.Keys.Left:
			case System.Windows.Forms.Keys.Up:
			case System.Windows.Forms.Keys.Right:
			case System.Windows.Forms.Keys.Down:
			case System.Windows.Forms.Keys.Tab:
				break;
			case System.Windows.Forms.Keys.Return:
			case System.Windows.Forms.Keys.Space:
				// Closing goes through the owner's ShowDropDown, so the droppedDown flag is
				// updated later in OnClosed, not here.
				CloseDropDown(accept: false);
				break;
			default:
				e.Handled = false;
				break;
			}
		}

		/// <summary>
		/// Updating the flag from the Opened and Closed events also covers closes the popup makes
		/// by itself, such as a click outside it.
		/// </summary>
		protected override void OnClosed(System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
		{
			base.OnClosed(e);
			owner.SetDroppedDown(droppedDown: false);
		}

		protected override void OnOpened(System.EventArgs e)
		{
			base.OnOpened(e);
			owner.SetDroppedDown(droppedDown: true);
		}

		private BindableWrapper<T0> GetContent()
		{
			return owner.GetContent();
		}

		private void CloseDropDown(bool accept)
		{
			owner.ShowDropDown(show: false);
		}
	}

	private System.ComponentModel.IContainer components;

	private BindableWrapper<T0> content;

	private DropDownHost dropDown;

	/// <summary>
	/// Cleared each time the popup closes and set again on mouse enter or mouse up, so a mouse-down
	/// that arrives just after the popup closes does not reopen it.
	/// </summary>
	private bool canOpenOnMouseDown;

	private bool droppedDown;

	private System.Drawing.Rectangle buttonRect = System.Drawing.Rectangle.Empty;

	private System.Drawing.Rectangle contentRect = System.Drawing.Rectangle.Empty;

	private static readonly int DefaultWidth;

	private static readonly int ButtonWidth;

	private static readonly int ButtonHeight;

	private static readonly int FixedHeight;

	private System.EventHandler valueChanged;

	internal abstract BindableWrapper<T0> CreateContent();

	/// <summary>
	/// The button is square, its side being the fixed height minus the picker margin at top and
	/// bottom; for example, height 21 and margin 2 give a 17 by 17 button.
	/// </summary>
	static ButtonWrapperBase()
	{
		DefaultWidth = SpreadsheetUiHelpers.DefaultControlWidth;
		int num = (FixedHeight = SpreadsheetUiHelpers.DefaultControlHeight);
		ButtonWidth = (ButtonHeight = num - SpreadsheetUiHelpers.DefaultPickerMargin * 2);
	}

	public ButtonWrapperBase()
	{
		components = new System.ComponentModel.Container();
		droppedDown = false;
		canOpenOnMouseDown = true;
		content = CreateContent();
		components.Add(content);
		content.SetOwner(this);
		content.AddValueChanged(OnContentValueChanged);
		((System.Windows.Forms.Control)content).MouseDown += OnContentMouseDown;
		dropDown = new DropDownHost(this);
		dropDown.BackColor = System.Windows.Forms.ProfessionalColors.ToolStripDropDownBackground;
		dropDown.Items.Add(new System.Windows.Forms.ToolStripControlHost(content));
		DoubleBuffered = true;
		SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, value: true);
		SetStyle(System.Windows.Forms.ControlStyles.UserPaint, value: true);
		SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, value: true);
		SetStyle(System.Windows.Forms.ControlStyles.FixedHeight, value: true);
	}

	/// <summary>
	/// Lock-free add: combine with the current list and retry through CompareExchange if another
	/// thread replaced the field in between.
	/// </summary>
	public void AddValueChanged(System.EventHandler handler)
	{
		System.EventHandler eventHandler = valueChanged;
		System.EventHandler eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			System.EventHandler value = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
			eventHandler = System.Threading.Interlocked.CompareExchange(ref valueChanged, value, eventHandler2);
		}
		while ((object)eventHandler != eventHandler2);
	}

	/// <summary>
	/// Same retry loop as AddValueChanged, removing instead of combining.
	/// </summary>
	public void RemoveValueChanged(System.EventHandler handler)
	{
		System.EventHandler eventHandler = valueChanged;
		System.EventHandler eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			System.EventHandler value = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
			eventHandler = System.Threading.Interlocked.CompareExchange(ref valueChanged, value, eventHandler2);
		}
		while ((object)eventHandler != eventHandler2);
	}

	internal BindableWrapper<T0> GetContent()
	{
		return content;
	}

	internal void UpdateContent()
	{
		GetContent().UpdateContent();
	}

	/// <summary>
	/// Subclasses may override this to paint something other than the selection; PaintContent draws
	/// whatever this returns.
	/// </summary>
	internal virtual T0 GetDisplayItem()
	{
		return GetSelectedItem();
	}

	internal bool HasSelection()
	{
		return GetContent().HasSelection();
	}

	/// <summary>
	/// When true, the content area runs from the left edge to the button at full height, and the
	/// focus rectangle is not inflated.
	/// </summary>
	internal virtual bool HasLeftButton()
	{
		return false;
	}

	internal int GetSelectedIndex()
	{
		return GetContent().GetSelectedIndex();
	}

	internal T0 GetSelectedItem()
	{
		return GetContent().GetSelectedItem();
	}

	protected override System.Drawing.Size DefaultSize => new System.Drawing.Size(DefaultWidth, FixedHeight);

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The requested height is always replaced by FixedHeight, so resizing only changes position
	/// and width.
	/// </summary>
	protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
	{
		base.SetBoundsCore(x, y, width, FixedHeight, specified);
	}

	/// <summary>
	/// OnPaint reads Enabled and Focused, so each change needs a repaint.
	/// </summary>
	protected override void OnEnabledChanged(System.EventArgs e)
	{
		base.OnEnabledChanged(e);
		Invalidate();
	}

	protected override void OnGotFocus(System.EventArgs e)
	{
		base.OnGotFocus(e);
		Invalidate();
	}

	protected override void OnLostFocus(System.EventArgs e)
	{
		base.OnLostFocus(e);
		Invalidate();
	}

	/// <summary>
	/// The button and content rectangles depend on ClientRectangle, so they are recomputed at init
	/// and on each resize.
	/// </summary>
	protected override void InitLayout()
	{
		base.InitLayout();
		UpdateLayout();
	}

	protected override void OnResize(System.EventArgs e)
	{
		base.OnResize(e);
		UpdateLayout();
	}

	protected override bool IsInputKey(System.Windows.Forms.Keys key)
	{
		switch (key & System.Windows.Forms.Keys.KeyCode)
		{
		case System.Windows.Forms.Keys.Up:
		case System.Windows.Forms.Keys.Down:
		case System.Windows.Forms.Keys.Return:
			return true;
		default:
			return base.IsInputKey(key);
		}
	}

	/// <summary>
	/// A disabled control leaves every key unhandled; otherwise Up, Down and Return open the popup.
	/// </summary>
	protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
	{
		base.OnKeyDown(e);
		if (!Enabled)
		{
			e.Handled = false;
			return;
		}
		switch (e.KeyCode)
		{
		case System.Windows.Forms.Keys.Up:
		case System.Windows.Forms.Keys.Down:
		case System.Windows.Forms.Keys.Return:
			e.Handled = true;
			ShowDropDown(show: true);
			break;
		default:
			e.Handled = false;
			break;
		}
	}

	protected override void OnMouseEnter(System.EventArgs e)
	{
		canOpenOnMouseDown = true;
	}

	/// <summary>
	/// Focus is taken even when the popup stays closed, so the focus rectangle is still drawn.
	/// </summary>
	protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
	{
		base.OnMouseDown(e);
		if (Enabled)
		{
			Focus();
			if (canOpenOnMouseDown)
			{
				ShowDropDown(show: true);
			}
		}
	}

	protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
	{
		canOpenOnMouseDown = true;
	}

	/// <summary>
	/// Painting order is background fill, button (visual-style renderer when supported, else the
	/// classic one), border, content inset by one pixel, then a focus rectangle while focused or
	/// open.
	/// </summary>
	protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
	{
		bool enabled = Enabled;
		System.Drawing.Graphics graphics = e.Graphics;
		System.Drawing.Rectangle clientRectangle = ClientRectangle;
		graphics.FillRectangle(enabled ? System.Drawing.SystemBrushes.Window : System.Drawing.SystemBrushes.Control, clientRectangle);
		if (System.Windows.Forms.ComboBoxRenderer.IsSupported)
		{
			System.Windows.Forms.VisualStyles.ComboBoxState state;
			if (enabled)
			{
				state = (IsDroppedDown() ? System.Windows.Forms.VisualStyles.ComboBoxState.Pressed : System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
			}
			else
			{
				state = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
			}
			System.Windows.Forms.ComboBoxRenderer.DrawDropDownButton(graphics, buttonRect, state);
		}
		else
		{
			System.Windows.Forms.ButtonState state2 = (enabled ? (IsDroppedDown() ? System.Windows.Forms.ButtonState.Pushed : System.Windows.Forms.ButtonState.Normal) : System.Windows.Forms.ButtonState.Inactive);
			System.Windows.Forms.ControlPaint.DrawComboButton(graphics, buttonRect, state2);
		}
		SpreadsheetUiHelpers.DrawBorder(graphics, clientRectangle, false);
		System.Drawing.Rectangle rc = contentRect;
		rc.Inflate(-1, -1);
		PaintContent(graphics, rc, enabled);
		if (enabled && (Focused || IsDroppedDown()))
		{
			System.Drawing.Rectangle rc2 = contentRect;
			if (!HasLeftButton())
			{
				rc2.Inflate(1, 1);
			}
			System.Windows.Forms.ControlPaint.DrawFocusRectangle(graphics, rc2);
		}
	}

	protected virtual void PaintContent(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, bool enabled)
	{
		T0 val = GetDisplayItem();
		if ((object)val != null)
		{
			val.Paint(graphics, bounds, true, enabled);
		}
	}

	/// <summary>
	/// OnPaint fills the whole client area itself, so the background erase is skipped.
	/// </summary>
	protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pe)
	{
	}

	private bool IsDroppedDown()
	{
		return droppedDown;
	}

	/// <summary>
	/// Only an actual change has an effect; a close also clears the content's hot item and blocks
	/// reopening until the next mouse up or enter.
	/// </summary>
	private void SetDroppedDown(bool droppedDown)
	{
		if (this.droppedDown != droppedDown)
		{
			this.droppedDown = droppedDown;
			if (!this.droppedDown)
			{
				canOpenOnMouseDown = false;
				GetContent().ClearHotItem();
			}
			Invalidate();
		}
	}

	/// <summary>
	/// Does nothing when the popup is already in the requested state; the flag itself is set by the
	/// popup's Opened and Closed events.
	/// </summary>
	private void ShowDropDown(bool show)
	{
		if (IsDroppedDown() != show)
		{
			if (show)
			{
				dropDown.Show(this, new System.Drawing.Point(0, Height), System.Windows.Forms.ToolStripDropDownDirection.BelowRight);
			}
			else
			{
				dropDown.Hide();
			}
		}
	}

	/// <summary>
	/// Example: client width 100, margin 2, button side 17 gives buttonRect at X 81, Y 2; without a
	/// left button the content is X 4, Y 4, width 81-2-4=75, height 19-2-4=13.
	/// </summary>
	private void UpdateLayout()
	{
		System.Drawing.Rectangle clientRectangle = ClientRectangle;
		int num = (SpreadsheetUiHelpers.DefaultPickerMargin);
		buttonRect.X = clientRectangle.Right - ButtonWidth - num;
		buttonRect.Y = num;
		buttonRect.Width = ButtonWidth;
		buttonRect.Height = ButtonHeight;

		if (HasLeftButton())
		{
			contentRect.X = 0;
			contentRect.Y = 0;
			contentRect.Width = buttonRect.X;
			contentRect.Height = clientRectangle.Height;
		}
		else
		{
			contentRect.X = num * 2;
			contentRect.Y = buttonRect.Y + num;
			contentRect.Width = buttonRect.X - num - contentRect.X;
			contentRect.Height = buttonRect.Bottom - num - contentRect.Y;
		}
	}

	/// <summary>
	/// Clicking the item that is already chosen closes the popup here; if GetItemAt and the
	/// selection are both null, the popup closes too.
	/// </summary>
	private void OnContentMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		if ((object)GetContent().GetItemAt(e.X, e.Y) == (object)GetSelectedItem())
		{
			ShowDropDown(show: false);
		}
	}

	/// <summary>
	/// The popup is hidden before subscribers run, and the repaint shows the new selection.
	/// </summary>
	private void OnContentValueChanged(object sender, System.EventArgs e)
	{
		ShowDropDown(show: false);
		RaiseValueChanged();
		Invalidate();
	}

	/// <summary>
	/// Subclasses can override this to act on a change before or instead of notifying subscribers.
	/// </summary>
	protected virtual void OnValueChanged(System.EventArgs e)
	{
		if (valueChanged != null)
		{
			valueChanged(this, e);
		}
	}

	private void RaiseValueChanged()
	{
		this.OnValueChanged(System.EventArgs.Empty);
	}
}
