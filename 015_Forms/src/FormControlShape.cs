/*
 * Hosts live Windows Forms controls on top of spreadsheet form-control shapes: buttons, check
 * boxes, option buttons, labels, group boxes, list boxes, combo boxes, spinners, scroll bars,
 * classic drop-down hosts, and controls supplied from outside. Create picks a subclass from the
 * shape's form-control type, and CreateHosted wraps a control that the view's tools supply. Each
 * shape keeps its control inside a HostPanel container. When IsContainerCalculated holds,
 * AttachShape adds both to the workbook view, UpdateBounds and LayoutControls clip them to the
 * visible pane, and Release removes and disposes them. Sheet changes reach the control through
 * ApplyDirtyFlags, while user actions go back through InvokeFormControl, AssignMarkedValue and
 * FireAction. Several subclasses clear a flag while they push sheet data into the control, so the
 * change events this raises skip writing back.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Forms;

/// <summary>
/// Base for every hosted form-control shape. Subclasses supply Control and may override TextTarget,
/// PreferredWidth, PreferredHeight and ControlContainsFocus to tune layout, font sync and wheel
/// routing.
/// </summary>
internal abstract class FormControlShape : ShapeHostBase
{
	internal FormControlShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
		: base (workbookViewImpl, sheetView, shapeIndex)
	{
		// The container is made before any subclass control exists. Release, ControlCursor and
		// LayoutControls all use it.
		windowsContainer = new HostPanel ();
	}

	/// <summary>
	/// Returns an ExternalControlShape only when all of these hold: a view is given, the shape is
	/// not a classic control, the UI manager is the Windows Forms UIManager, and the tools return a
	/// control for the shape. In every other case it returns null.
	/// </summary>
	internal static FormControlShape CreateHosted (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, IShape shape, int shapeIndex)
	{
		if (workbookViewImpl != null && !ShapeHelper.IsClassicControl (shape) && workbookViewImpl.tools.UIManager is SpreadsheetGear.Windows.Forms.UIManager)
		{
			// A direct cast: a null result passes through to the null check, but a non-Control
			// object would throw InvalidCastException.
			System.Windows.Forms.Control windowsControl = (System.Windows.Forms.Control)workbookViewImpl.tools.GetControl (shape);
			if (windowsControl != null)
				return new ExternalControlShape (workbookViewImpl, sheetView, windowsControl, shapeIndex);
		}
		return null;
	}

	/// <summary>
	/// Maps the shape's FormControlType to a subclass. Any type not listed in the switch yields
	/// null.
	/// </summary>
	internal static FormControlShape Create (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, IShape shape, int shapeIndex)
	{
		switch (shape.FormControlType)
		{
			case FormControlType.Button:
				return new ButtonShape (workbookViewImpl, sheetView, shapeIndex);
			case FormControlType.CheckBox:
				return new CheckBoxShape (workbookViewImpl, sheetView, shapeIndex);
			case FormControlType.DropDown:
				// A classic DropDown of kind ClassicEdit gets a drop-down button and ClassicList
				// gets a drop-down list. A classic shape of any other kind falls through to
				// ComboBoxShape, as every non-classic drop-down does.
				if (ShapeHelper.IsClassicControl (shape))
					switch (ShapeHelper.GetFormKind (shape))
					{
						case ShapeEnums.FormKind.ClassicEdit:
							return new DropDownButtonShape (workbookViewImpl, sheetView, shapeIndex);
						case ShapeEnums.FormKind.ClassicList:
							return new DropDownListShape (workbookViewImpl, sheetView, shapeIndex);
					}

				return new ComboBoxShape (workbookViewImpl, sheetView, shapeIndex);

			case FormControlType.Label:
				return new LabelShape (workbookViewImpl, sheetView, shapeIndex);
			case FormControlType.GroupBox:
				return new GroupBoxShape (workbookViewImpl, sheetView, shapeIndex);
			case FormControlType.Spinner:
				return new SpinnerShape (workbookViewImpl, sheetView, shapeIndex);
			case FormControlType.ScrollBar:
				return new ScrollBarShape (workbookViewImpl, sheetView, shapeIndex);
			case FormControlType.OptionButton:
				return new RadioButtonShape (workbookViewImpl, sheetView, shapeIndex);
			case FormControlType.ListBox:
				return new ListBoxShape (workbookViewImpl, sheetView, shapeIndex);
		}
		return null;
	}

	#region Abstract and Virtual Members

	/// <summary>
	/// The control that receives the font in SyncProperties. Text and fore colour still go to
	/// Control.
	/// </summary>
	internal virtual System.Windows.Forms.Control TextTarget
	{
		get
		{
			return Control;
		}
	}

	/// <summary>
	/// -1 means no preference, and LayoutControls then uses BoundsHeight + 1. Subclasses return a
	/// fixed pixel height instead, for example a combo box's own PreferredHeight.
	/// </summary>
	internal virtual int PreferredHeight
	{
		get
		{
			return -1;
		}
	}

	/// <summary>
	/// Same -1 convention as PreferredHeight, applied to the width.
	/// </summary>
	internal virtual int PreferredWidth
	{
		get
		{
			return -1;
		}
	}

	/// <summary>
	/// Gives the control and its container the same cursor. Each is assigned only when it differs,
	/// which avoids redundant cursor sets on every pointer update.
	/// </summary>
	internal override PointerState ControlCursor
	{
		set
		{
			System.Windows.Forms.Cursor cursor = PickerLayout.GetCursor (value);
			if (Control.Cursor != cursor)
				Control.Cursor = cursor;
			if (windowsContainer.Cursor != cursor)
				windowsContainer.Cursor = cursor;
		}
	}

	/// <summary>
	/// When true, On_MouseWheel leaves the wheel to the control. When false, the wheel is forwarded
	/// to the workbook view.
	/// </summary>
	internal virtual bool ControlContainsFocus
	{
		get
		{
			return false;
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Controls are detached only under the same IsContainerCalculated condition under which
	/// AttachShape added them, but they are disposed either way. Setting the field to null makes a
	/// second Release skip straight to base.Release. Control is disposed here even when it came
	/// from outside, as with ExternalControlShape.
	/// </summary>
	internal override void Release ()
	{
		if (windowsContainer != null)
		{
			if (IsContainerCalculated)
			{
				windowsContainer.Controls.Remove (Control);
				workbookView.Controls.Remove (windowsContainer);
			}
			Control.Dispose ();
			windowsContainer.Dispose ();
			windowsContainer = null;
		}
		base.Release ();
	}

	internal virtual void FireAction (ShapeActionType shapeActionType)
	{
		// Passes the shape, the action type and the live control to the view's FireShapeAction
		// handler.
		workbookView.FireShapeAction (Shape, shapeActionType, Control);
	}

	/// <summary>
	/// Subclasses that build Control lazily, such as DropDownButtonShape and DropDownListShape,
	/// must create it before calling this method, because the control is added to the container
	/// here.
	/// </summary>
	internal override void AttachShape (IShape value)
	{
		base.AttachShape (value);
		if (IsContainerCalculated)
		{
			windowsContainer.Controls.Add (Control);
			workbookView.Controls.Add (windowsContainer);
			// Child index 0 puts the container at the front of the view's z-order, so it sits
			// above the grid.
			workbookView.Controls.SetChildIndex (windowsContainer, 0);
			// Handlers go on both the control and the container, so presses on the container's
			// visible area outside the control are routed the same way.
			Control.MouseDown += On_MouseDown;
			Control.MouseMove += On_MouseMove;
			Control.MouseUp += On_MouseUp;
			Control.MouseWheel += On_MouseWheel;
			windowsContainer.MouseDown += On_MouseDown;
			windowsContainer.MouseMove += On_MouseMove;
			windowsContainer.MouseUp += On_MouseUp;
			windowsContainer.MouseWheel += On_MouseWheel;
		}
	}

	internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
	{
		base.ApplyDirtyFlags (context, flags);
	}

	internal override void OnPreUpdate (GraphicsContext context)
	{
	}

	internal override void OnPostUpdate (GraphicsContext context)
	{
	}

	/// <summary>
	/// The rectangle's top-left corner is mapped from pane to window coordinates before layout. The
	/// base class receives the unmapped rectangle.
	/// </summary>
	internal override void UpdateBounds (ColorRect boundingRectangle)
	{
		base.UpdateBounds (boundingRectangle);
		AdjustLocation (ref boundingRectangle);
		LayoutControls (boundingRectangle);
	}

	#endregion

	#region Underlying Type Helpers

	/// <summary>
	/// Clips the container to the visible pane and shifts the control left or up inside it, so the
	/// part outside the pane is hidden. Example: visible left 100 and right 400, shape left 80,
	/// BoundsWidth 50, no preferred width. The control width is 51. The container spans max(100,
	/// 80) = 100 to min(400, 131) = 131, a width of 31. The control sits at x = min(0, 80 - 100) =
	/// -20, so only its right 31 pixels show.
	/// </summary>
	protected virtual void LayoutControls (ColorRect boundingRectangle)
	{
		ColorRect visibleRect = SheetView.VisibleRect;
		// Only the visible rect's top-left corner is mapped here. Right and Bottom are read from
		// the same struct afterwards.
		AdjustLocation (ref visibleRect);
		int visibleLeft = visibleRect.Left;
		int visibleTop = visibleRect.Top;
		int visibleRight = visibleRect.Right;
		int visibleBottom = visibleRect.Bottom;
		int left = boundingRectangle.Left;
		int top = boundingRectangle.Top;
		int containerLeft = Math.Max (visibleLeft, left);
		int containerTop = Math.Max (visibleTop, top);

		int preferredWidth = PreferredWidth;
		int controlWidth = 0;
		// A zero or negative BoundsWidth leaves the control width 0. Otherwise the control spans
		// one pixel more than the bounds, unless a preferred width overrides that.
		if (BoundsWidth > 0)
			controlWidth = preferredWidth == -1 ? BoundsWidth + 1 : preferredWidth;
		int containerRight = Math.Min (visibleRight, left + controlWidth);

		int preferredHeight = PreferredHeight;
		int controlHeight = 0;
		if (BoundsHeight > 0)
			controlHeight = preferredHeight == -1 ? BoundsHeight + 1 : preferredHeight;
		int containerBottom = Math.Min (visibleBottom, top + controlHeight);

		// Zero when the shape starts inside the visible area. It is negative by the amount cut off
		// on the left or top.
		int controlLeft = Math.Min (0, left - visibleLeft);
		int controlTop = Math.Min (0, top - visibleTop);
		Control.SetBounds (controlLeft, controlTop, controlWidth, controlHeight);
		windowsContainer.SetBounds (containerLeft, containerTop, containerRight - containerLeft, containerBottom - containerTop);
	}

	/// <summary>
	/// Converts a pane-relative point to window coordinates through the context's mapper for this
	/// shape's pane.
	/// </summary>
	private void AdjustLocation (ref int x, ref int y)
	{
		Context.GetMapper ().MapToWindow (Pane, ref x, ref y);
	}

	/// <summary>
	/// Only Left and Top pass through the mapper and are written back.
	/// </summary>
	private void AdjustLocation (ref ColorRect rect)
	{
		int x = rect.Left;
		int y = rect.Top;
		AdjustLocation (ref x, ref y);
		rect.Left = x;
		rect.Top = y;
	}

	/// <summary>
	/// Copies the chosen text properties from the shape's text frame characters onto the control.
	/// Text and fore colour go to Control, and the font goes to TextTarget.
	/// </summary>
	protected void SyncProperties (bool text, bool font, bool textColor)
	{
		ICharacters chars = Shape.TextFrame.Characters;

		// UpdateText.
		if (text)
			Control.Text = chars.Text;

		// Update Font.
		if (font)
		{
			FontSpec fontSpec = ((CharacterFont)chars).GetFontSpec ();
			FontContext fontContext = SheetView.Fonts;
			FontFactory fontFactory = (FontFactory)fontContext.GetFactory ();
			try
			{
				// Clone gives the control its own Font object rather than the instance the font
				// factory returned.
				System.Drawing.Font fnt = (System.Drawing.Font)fontFactory.GetFont (fontSpec).Clone ();
				TextTarget.Font = fnt;
			}
			finally
			{
				// Runs even when GetFont or Clone throws, so the font context is always released
				// after this method acquired it.
				fontContext.Release ();
			}
		}

		// Update TextColor.
		if (textColor)
		{
			IFont chFont = chars.Font;
			// Reads the colour from the characters' font, not from a fill. CheckBoxShape passes
			// false for this flag and sets its BackColor from the fill instead.
			Control.ForeColor = SpreadsheetGear.Drawing.Color.GetDrawingColor (ColorHelper.GetFontColor (chFont));
		}
	}

	/// <summary>
	/// Waits for EnsureReadyAsync and stops if it returns false. Outside design mode, the press is
	/// forwarded to the workbook view only when the shape is selected or the right button is used.
	/// The view then captures the mouse and takes focus. Otherwise nothing is forwarded and the
	/// press stays with the control.
	/// </summary>
	private void On_MouseDown (object sender, MouseEventArgs passedE)
	{
		InvokeFormControl (GotoTarget.ActionKind.MouseDown, target =>
		{
			// Copied to a local so the converted args can replace it without reassigning the
			// captured parameter.
			MouseEventArgs e = passedE;
			if (!TaskHelper.Wait<bool> (EnsureReadyAsync (target)))
				return;
			if (!((IMouseHost)this).IsInDesignMode ())
				if (((IFocusHost)this).IsSelected || e.Button == MouseButtons.Right)
				{
					e = ConvertMouseEventArgs (e);
					workbookView.Capture = true;
					workbookView.HandleMouseDown (target, e);
					workbookView.Focus ();
				}
		});
	}

	/// <summary>
	/// Every pointer move over the control or its container triggers RealTimeForm.
	/// </summary>
	private void On_MouseMove (object sender, MouseEventArgs e)
	{
		RealTimeForm ();
	}

	private void On_MouseUp (object sender, MouseEventArgs e)
	{
	}

	/// <summary>
	/// Unless the control claims focus through ControlContainsFocus, the wheel scrolls the sheet.
	/// Marking the args Handled keeps the control from also scrolling. The cast requires the args
	/// to be HandledMouseEventArgs.
	/// </summary>
	private void On_MouseWheel (object sender, System.Windows.Forms.MouseEventArgs e)
	{
		if (!ControlContainsFocus)
		{
			workbookView.HandleMouseWheel (e);
			((HandledMouseEventArgs)e).Handled = true;
		}
	}

	/// <summary>
	/// Turns control-relative coordinates into window coordinates. Example: a press at (5, 3) with
	/// BoundsLeft 200 and BoundsTop 40 becomes (205, 43) before mapping. Button, clicks and delta
	/// are kept.
	/// </summary>
	private MouseEventArgs ConvertMouseEventArgs (MouseEventArgs passed)
	{
		int x = passed.X + BoundsLeft;
		int y = passed.Y + BoundsTop;
		AdjustLocation (ref x, ref y);

		return new System.Windows.Forms.MouseEventArgs (passed.Button, passed.Clicks, x, y, passed.Delta);
	}

	private WorkbookView workbookView
	{
		// Throws if WorkbookViewImpl is not a WorkbookView.
		get {return (WorkbookView)this.WorkbookViewImpl;}
	}

	/// <summary>
	/// Returns focus to the grid only when not in design mode, the control is attached, and the
	/// control itself currently holds focus, so focus is never pulled away from some other control.
	/// </summary>
	private void FocusWorkbookView ()
	{
		if (!IsDesignMode && IsContainerCalculated && Control.Focused)
			workbookView.Focus ();
	}

	#endregion

	/// <summary>
	/// Holds the control inside the workbook view. It is null after Release.
	/// </summary>
	private HostPanel windowsContainer;

	/// <summary>
	/// An empty Control subclass used only as the clipping container for the hosted control.
	/// </summary>
	internal class HostPanel : System.Windows.Forms.Control {public HostPanel () {}}

	/// <summary>
	/// The drop-down button of a classic edit shape. Its control is a DropDownHost built in
	/// AttachShape, laid out as a square of calculatedSize pixels.
	/// </summary>
	internal class DropDownButtonShape : FormControlShape
	{
		internal DropDownButtonShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
		}

		internal DropDownHost DropDown
		{
			get
			{
				return dropDown;
			}
		}

		internal SelectionState Selection
		{
			get
			{
				return DropDown.DropDownHost2;
			}
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return dropDown;
			}
		}

		/// <summary>
		/// calculatedSize is set by LayoutControls, so both preferred sizes are 0 until the first
		/// layout.
		/// </summary>
		internal override int PreferredHeight
		{
			get
			{
				return calculatedSize;
			}
		}

		internal override int PreferredWidth
		{
			get
			{
				return calculatedSize;
			}
		}

		internal override bool HasOuterBorder
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The host must exist before base.AttachShape adds Control to the container. Closing the
		/// drop-down returns focus to the grid.
		/// </summary>
		internal override void AttachShape (IShape value)
		{
			dropDown = new DropDownHost (this, value);
			dropDown.GetDropDown ().Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler (On_DropDown_Closed);
			base.AttachShape (value);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			// Data changes refresh the selection state, and text changes repaint the host.
			if ((flags & ChangeFlags.Data) != 0)
				RefreshSelection ();
			if ((flags & ChangeFlags.Text) != 0)
				dropDown.Invalidate ();
		}

		/// <summary>
		/// Guards against a data update arriving before AttachShape has created the host.
		/// </summary>
		private void RefreshSelection ()
		{
			if (dropDown != null)
				Selection.Refresh ();
		}

		/// <summary>
		/// Places a square button in the bottom-right corner of the text rect, clamped so it never
		/// starts left of or above that rect. Example: rect left 10, top 20, right 110, bottom 40,
		/// size 18. Left is max(10, 91) = 91 and top is max(20, 21) = 21.
		/// </summary>
		protected override void LayoutControls (ColorRect boundingRectangle)
		{
			ColorRect rect = GetTextRectWRTBoundingRect (true, out calculatedSize);
			int width = calculatedSize;
			int height = calculatedSize;
			int left = Math.Max (rect.Left, rect.Right - width - 1);
			int top = Math.Max (rect.Top, rect.Bottom - height - 1);
			base.LayoutControls (new ColorRect (left, top, width, height));
		}

		private void On_DropDown_Closed (object sender, System.EventArgs e)
		{
			FocusWorkbookView ();
		}

		private DropDownHost dropDown;
		private int calculatedSize;
	}

	/// <summary>
	/// A push button whose click fires a Click action and returns focus to the grid. Its colours
	/// start from the system control colours and are overwritten by SyncProperties on a text
	/// change.
	/// </summary>
	internal class ButtonShape : FormControlShape
	{
		internal ButtonShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsButton = new System.Windows.Forms.Button ();
			winformsButton.AutoSize = false;
			winformsButton.BackColor = System.Drawing.SystemColors.Control;
			winformsButton.ForeColor = System.Drawing.SystemColors.ControlText;
			winformsButton.Click += new System.EventHandler (On_winformsButton_Click);
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsButton;
			}
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
			{
				// A text change also reapplies alignment, so text, font, colour and alignment stay
				// in step.
				SyncProperties (true, true, true);  // text, font, textColor
				winformsButton.TextAlign = TextAlignFromTextFrame (TextFrame);
			}
		}

		/// <summary>
		/// Maps the text frame's alignment pair onto the nine ContentAlignment values. A vertical
		/// alignment other than Top or Bottom uses the Middle row. A horizontal alignment other
		/// than Left or Right uses the Center column. Example: Bottom with any other horizontal
		/// alignment gives BottomCenter.
		/// </summary>
		private System.Drawing.ContentAlignment TextAlignFromTextFrame (ITextFrame textFrame)
		{
			HAlign hAlign = textFrame.HorizontalAlignment;
			switch (textFrame.VerticalAlignment) 
			{
				case VAlign.Top:	
					switch (hAlign) 
					{
						case HAlign.Left:	
							return System.Drawing.ContentAlignment.TopLeft;
						case HAlign.Right:
							return System.Drawing.ContentAlignment.TopRight;
						default:	
							return System.Drawing.ContentAlignment.TopCenter;
					}
				case VAlign.Bottom:											
					switch (hAlign) 
					{
						case HAlign.Left:	
							return System.Drawing.ContentAlignment.BottomLeft;
						case HAlign.Right:	
							return System.Drawing.ContentAlignment.BottomRight;
						default:	
							return System.Drawing.ContentAlignment.BottomCenter;
					}
				default: 
					switch (hAlign) 
					{
						case HAlign.Left:	
							return System.Drawing.ContentAlignment.MiddleLeft;
						case HAlign.Right:	
							return System.Drawing.ContentAlignment.MiddleRight;
						default:	
							return System.Drawing.ContentAlignment.MiddleCenter;
					}
			}
		}

		private void On_winformsButton_Click (object sender, System.EventArgs e)
		{
			InvokeFormControl (GotoTarget.ActionKind.Click, On_winformsButton_ClickDo);
		}

		private void On_winformsButton_ClickDo (GotoTarget target)
		{
			FireAction (ShapeActionType.Click);
			FocusWorkbookView ();
		}

		private System.Windows.Forms.Button winformsButton;
	}

	/// <summary>
	/// A check box linked to a numeric value. The left padding of 5 pixels spaces the box from the
	/// container edge.
	/// </summary>
	internal class CheckBoxShape : FormControlShape
	{
		internal CheckBoxShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsCheckBox = new System.Windows.Forms.CheckBox ();
			winformsCheckBox.AutoSize = false;
			winformsCheckBox.Padding = new System.Windows.Forms.Padding (5, 0, 0, 0);
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsCheckBox;
			}
		}

		internal override void AttachShape (IShape value)
		{
			base.AttachShape (value);
			// Records the starting state, truncated to int, before the handler is attached. The
			// first user change can then be compared against it.
			this.checkState = (int)ExcelValue;
			winformsCheckBox.CheckStateChanged += new System.EventHandler (On_winformsCheckBox_CheckStateChanged);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			// Set on every dirty update, whatever the flags.
			Control.BackColor = SpreadsheetGear.Drawing.Color.GetDrawingColor (ColorHelper.GetFillColor (Shape.Fill));
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (true, true, false);  // text, font, textColor
			if ((flags & ChangeFlags.Data) != 0)
				UpdateCheckedState ();
		}

		/// <summary>
		/// Value 1 gives checked with indeterminate allowed, and 2 gives unchecked with
		/// indeterminate not allowed. Any other value, such as 0, 3 or -1, gives unchecked with
		/// indeterminate allowed. The pair is handed to PickerLayout.SetCheckState.
		/// </summary>
		private void UpdateCheckedState ()
		{
			bool isChecked;
			bool canBeIndeterminate;
			switch ((int)ExcelValue)
			{
				case 1:
					isChecked = true;
					canBeIndeterminate = true;
					break;
				default:
					isChecked = false;
					canBeIndeterminate = true;
					break;
				case 2:
					isChecked = false;
					canBeIndeterminate = false;
					break;
			}
			PickerLayout.SetCheckState (winformsCheckBox, isChecked, canBeIndeterminate, true);
		}

		private void On_winformsCheckBox_CheckStateChanged (object sender, System.EventArgs e)
		{
			System.Windows.Forms.CheckState cs = winformsCheckBox.CheckState;
			int intValue;
			// Checked maps to 1, Indeterminate to 2, and anything else (Unchecked) to 0. The
			// number is taken from the state at event time, outside the deferred action.
			switch (cs)
			{
				case System.Windows.Forms.CheckState.Checked: intValue = 1; break;
				default: intValue = 0; break;
				case System.Windows.Forms.CheckState.Indeterminate: intValue = 2; break;
			}
			InvokeFormControl (GotoTarget.ActionKind.CheckStateChanged, target =>
			{
				// The new value is always written to the linked cell. The action fires only when
				// the value differs from the last one recorded, so repeating the same state raises
				// no duplicate CheckStateChanged.
				TaskHelper.Wait (AssignMarkedValue (target, (double)intValue));
				if (this.checkState != intValue)
				{
					this.checkState = intValue;
					FireAction (ShapeActionType.CheckStateChanged);
					FocusWorkbookView ();
				}
			});
		}

		System.Windows.Forms.CheckBox winformsCheckBox;
		private int checkState;
	}

	/// <summary>
	/// Wraps a Control supplied by the view's tools. The base Release disposes it along with the
	/// container.
	/// </summary>
	internal class ExternalControlShape : FormControlShape
	{
		internal ExternalControlShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, System.Windows.Forms.Control windowsControl, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			this.windowsControl = windowsControl;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return windowsControl;
			}
		}

		internal override bool HasOuterBorder
		{
			get
			{
				return false;
			}
		}

		private System.Windows.Forms.Control windowsControl;
	}

	/// <summary>
	/// A classic drop-down list. Its control is a DropDownListHost whose list receives the font.
	/// listBoxMode is false only while sheet data is pushed into the list, and selection changes
	/// made then skip writing back.
	/// </summary>
	internal class DropDownListShape : FormControlShape
	{
		internal DropDownListShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			this.listBoxMode = true;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return dropDownListHost;
			}
		}

		internal override System.Windows.Forms.Control TextTarget
		{
			get
			{
				return ListControl;
			}
		}

		internal override int PreferredHeight
		{
			get
			{
				return calculatedSize;
			}
		}

		internal override int PreferredWidth
		{
			get
			{
				return calculatedSize;
			}
		}

		internal DropDownBase.DropDownKit.ListDropDown ListControl
		{
			get
			{
				return dropDownListHost.GetListDropDown ();
			}
		}

		internal override bool HasOuterBorder
		{
			get
			{
				return false;
			}
		}

		internal override void AttachShape (IShape value)
		{
			// Seeds the remembered index from the shape's control format before any handler can
			// compare against it.
			this.selectedIndex = ((ShapeImpl)value).GetControlFormat ().ListIndex;
			// Created before base.AttachShape, which adds this host to the container.
			dropDownListHost = new DropDownListHost (this, value);
			dropDownListHost.GetDropDown ().Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler (On_DropDown_Closed);
			dropDownListHost.GetListDropDown ().SelectedIndexChanged += new System.EventHandler (On_comboBox_SelectedIndexChanged);
			base.AttachShape (value);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (false, true, false);  // text, font, textColor
			if ((flags & ChangeFlags.Data) != 0)
				UpdateDropDeownInfo ();
		}

		private void UpdateDropDeownInfo ()
		{
			// The finally block restores the flag even if filling the list throws, so later user
			// selections still write back.
			listBoxMode = false;
			try
			{
				DropDownBase.DropDownKit.ListDropDown editor = ListControl;
				editor.SetString (ComboBoxInfo.List);
				int dropDownLines = ComboBoxInfo.DropDownLines;
				// Clamped to the range 1 to 100. For example, 0 becomes 1, 250 becomes 100, and 8
				// stays 8.
				dropDownLines = Math.Max (1, Math.Min (100, dropDownLines));
				if (editor.DropDownLines != dropDownLines)
					editor.DropDownLines = dropDownLines;
				int selectedIndex = ListIndex;
				if (editor.SelectedIndex != selectedIndex)
					editor.SelectedIndex = selectedIndex;
			}
			finally
			{
				listBoxMode = true;
			}
		}

		/// <summary>
		/// Places a square button just right of the text rect, bottom-aligned and clamped to its
		/// top. The distance from the text rect's left edge to the button rect's right edge, never
		/// negative, is passed to ShrinkListWidth before the base layout.
		/// </summary>
		protected override void LayoutControls (ColorRect boundingRectangle)
		{
			ColorRect rect = GetTextRectWRTBoundingRect (true, out calculatedSize);
			int width = calculatedSize;
			int height = calculatedSize;
			int right = rect.Right + 1;
			int bottom = Math.Max (rect.Top, rect.Bottom - height - 1);
			ColorRect comboBoxRect = new ColorRect (right, bottom, width, height);
			int adjust = Math.Max (comboBoxRect.Right - rect.Left, 0);
			ListControl.ShrinkListWidth (adjust);
			base.LayoutControls (comboBoxRect);
		}

		/// <summary>
		/// Always scrolls the list up through the host and reports success.
		/// </summary>
		internal override bool TryToScrollListBoxUp ()
		{
			dropDownListHost.ScrollListBox (true);
			return true;
		}

		private void On_DropDown_Closed (object sender, System.EventArgs e)
		{
			FocusWorkbookView ();
		}

		/// <summary>
		/// Outside an update, the new index is written to the linked cell. The comparison with the
		/// remembered index still runs during updates, and FireAction is raised only on a real
		/// change.
		/// </summary>
		private void On_comboBox_SelectedIndexChanged (object sender, System.EventArgs e)
		{
			InvokeFormControl (GotoTarget.ActionKind.SelectedIndexChanged, target =>
			{
				int index = ListControl.SelectedIndex;
				if (listBoxMode)
					TaskHelper.Wait (AssignMarkedValue (target, index));
				if (this.selectedIndex != index)
				{
					this.selectedIndex = index;
					FireAction (ShapeActionType.SelectedIndexChanged);
				}
			});
		}

		private bool listBoxMode;
		private int selectedIndex;
		private int calculatedSize;
		private DropDownListHost dropDownListHost;
	}

	/// <summary>
	/// A combo box restricted to choosing from its list (DropDownList style). sizeMatched marks
	/// that the drop-down width must be refitted on the next open. sizeMatchedCombo is false only
	/// while sheet data is pushed in, which suppresses write-back.
	/// </summary>
	internal class ComboBoxShape : FormControlShape
	{
		internal ComboBoxShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsComboBox = new System.Windows.Forms.ComboBox ();
			winformsComboBox.AutoSize = false;
			winformsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			winformsComboBox.IntegralHeight = false;
			this.sizeMatched = true;
			this.sizeMatchedCombo = true;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsComboBox;
			}
		}

		/// <summary>
		/// Height follows the combo's own preferred height, while the width comes from the shape
		/// bounds.
		/// </summary>
		internal override int PreferredHeight
		{
			get
			{
				return winformsComboBox.PreferredHeight;
			}
		}

		internal override bool ControlContainsFocus
		{
			get
			{
				// Claims the wheel only while the list is both focused and open, so a closed combo
				// lets the wheel scroll the sheet.
				return winformsComboBox.ContainsFocus && winformsComboBox.DroppedDown;
			}
		}

		internal override void AttachShape (IShape value)
		{
			base.AttachShape (value);
			this.selectedIndex = ListIndex;
			winformsComboBox.DropDown += new System.EventHandler (On_winformsComboBox_DropDown);
			winformsComboBox.DropDownClosed += new System.EventHandler (On_winformsComboBox_DropDownClosed);
			winformsComboBox.SelectedIndexChanged += new System.EventHandler (On_winformsComboBox_SelectedIndexChanged);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (false, true, false);  // text, font, textColor
			if ((flags & ChangeFlags.Data) != 0)
				UpdateDropDeownInfo ();
		}

		protected override void LayoutControls (ColorRect boundingRectangle)
		{
			// Any open list is closed before the control moves.
			winformsComboBox.DroppedDown = false;
			base.LayoutControls (boundingRectangle);
		}

		private void UpdateDropDeownInfo ()
		{
			sizeMatchedCombo = false;
			try
			{
				string[] list = ComboBoxInfo.List;
				// Items are replaced only when they differ from the sheet list, which avoids
				// needless rebuilds. A rebuild sets sizeMatched so the next drop-down refits its
				// width.
				if (!ItemCollectionHelper.Compare (list, winformsComboBox.Items))
				{
					sizeMatched = true;
					winformsComboBox.BeginUpdate ();
					winformsComboBox.Items.Clear ();
					winformsComboBox.Items.AddRange (list);
					winformsComboBox.EndUpdate ();
				}
				int dropDownLines = ComboBoxInfo.DropDownLines;
				// Same 1 to 100 clamp as the classic drop-down list.
				dropDownLines = Math.Max (1, Math.Min (100, dropDownLines));
				if (winformsComboBox.MaxDropDownItems != dropDownLines)
					winformsComboBox.MaxDropDownItems = dropDownLines;
				int selectedIndex = ListIndex;
				// Runs after the items are replaced, so the index refers to the new list.
				if (winformsComboBox.SelectedIndex != selectedIndex)
					winformsComboBox.SelectedIndex = selectedIndex;
			}
			finally
			{
				sizeMatchedCombo = true;
			}
		}

		private void On_winformsComboBox_DropDown (object sender, EventArgs e)
		{
			// Refits the width once after each item rebuild, then clears the flag so later opens
			// skip the work.
			if (sizeMatched)
			{
				PickerLayout.AdjustDropDownWidth (sender as System.Windows.Forms.ComboBox, null, 320);
				sizeMatched = false;
			}
		}

		private void On_winformsComboBox_DropDownClosed (object sender, EventArgs e)
		{
			FocusWorkbookView ();
		}

		/// <summary>
		/// Outside an update, the new index is written to the linked cell. An action fires only
		/// when the index differs from the remembered one.
		/// </summary>
		private void On_winformsComboBox_SelectedIndexChanged (object sender, System.EventArgs e)
		{
			InvokeFormControl (GotoTarget.ActionKind.SelectedIndexChanged, target =>
			{
				int index = winformsComboBox.SelectedIndex;
				if (sizeMatchedCombo)
					TaskHelper.Wait (AssignMarkedValue (target, index));
				if (this.selectedIndex != index)
				{
					this.selectedIndex = index;
					FireAction (ShapeActionType.SelectedIndexChanged);
				}
			});
		}

		private System.Windows.Forms.ComboBox winformsComboBox;
		private bool sizeMatched;
		private bool sizeMatchedCombo;
		private int selectedIndex;
	}

	/// <summary>
	/// A group box drawn with double buffering enabled through the nested subclass.
	/// </summary>
	internal class GroupBoxShape : FormControlShape
	{
		internal GroupBoxShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsGroupBox = new DoubleBufferedGroupBox ();
			winformsGroupBox.AutoSize = false;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsGroupBox;
			}
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (true, true, false);  // text, font, textColor
		}

		private DoubleBufferedGroupBox winformsGroupBox;

		private class DoubleBufferedGroupBox : System.Windows.Forms.GroupBox
		{
			internal DoubleBufferedGroupBox ()
			{
				this.DoubleBuffered = true;
			}
		}
	}

	/// <summary>
	/// A label whose click fires a Click action. Unlike a button, it does not return focus to the
	/// grid afterwards.
	/// </summary>
	internal class LabelShape : FormControlShape
	{
		internal LabelShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsLabel = new System.Windows.Forms.Label ();
			winformsLabel.AutoSize = false;
			winformsLabel.Click += new System.EventHandler (On_winformsLabel_Click);
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsLabel;
			}
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (true, true, false);  // text, font, textColor
		}

		private void On_winformsLabel_Click (object sender, System.EventArgs e)
		{
			InvokeFormControl (GotoTarget.ActionKind.Click, On_winformsLabel_ClickDo);
		}

		private void On_winformsLabel_ClickDo (GotoTarget target)
		{
			FireAction (ShapeActionType.Click);
		}

		private System.Windows.Forms.Label winformsLabel;
	}

	/// <summary>
	/// A list box that always shows its scroll bar and does not snap its height to whole items.
	/// listBoxMode is false only while sheet data is pushed in, and selection events raised then
	/// skip writing back.
	/// </summary>
	internal class ListBoxShape : FormControlShape
	{
		internal ListBoxShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsListBox = new System.Windows.Forms.ListBox ();
			winformsListBox.AutoSize = false;
			winformsListBox.IntegralHeight = false;
			winformsListBox.ScrollAlwaysVisible = true;
			this.listBoxMode = true;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsListBox;
			}
		}

		internal override bool ControlContainsFocus
		{
			get
			{
				// Claims the wheel whenever it holds focus, so a focused list scrolls itself
				// instead of the sheet.
				return winformsListBox.ContainsFocus;
			}
		}

		internal override void AttachShape (IShape value)
		{
			base.AttachShape (value);
			this.selectedIndex = ListIndex;
			winformsListBox.SelectedIndexChanged += new System.EventHandler (On_winformsListBox_SelectedIndexChanged);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (false, true, false);  // text, font, textColor
			if ((flags & ChangeFlags.Data) != 0)
				UpdateListInfo ();
		}

		private void UpdateListInfo ()
		{
			listBoxMode = false;
			try
			{
				string[] list = ComboBoxInfo.List;
				// The list is rebuilt only when its contents differ. The selected index is synced
				// afterwards against the current items.
				if (!ItemCollectionHelper.Compare (list, winformsListBox.Items))
				{
					winformsListBox.BeginUpdate ();
					winformsListBox.Items.Clear ();
					winformsListBox.Items.AddRange (list);
					winformsListBox.EndUpdate ();
				}
				int selectedIndex = ListIndex;
				if (winformsListBox.SelectedIndex != selectedIndex)
					winformsListBox.SelectedIndex = selectedIndex;
			}
			finally
			{
				listBoxMode = true;
			}
		}

		private void On_winformsListBox_SelectedIndexChanged (object sender, System.EventArgs e)
		{
			// Outside an update, the new index is written to the linked cell. An action fires only
			// when the index differs from the remembered one.
			InvokeFormControl (GotoTarget.ActionKind.SelectedIndexChanged, target =>
			{
				int index = winformsListBox.SelectedIndex;
				if (listBoxMode)
					TaskHelper.Wait (AssignMarkedValue (target, index));
				if (this.selectedIndex != index)
				{
					this.selectedIndex = index;
					FireAction (ShapeActionType.SelectedIndexChanged);
				}
			});
		}

		private System.Windows.Forms.ListBox winformsListBox;
		private bool listBoxMode;
		private int selectedIndex;
	}

	/// <summary>
	/// An option button that fires a CheckStateChanged action on each CheckedChanged. Windows Forms
	/// raises that event both when the button becomes checked and when it becomes unchecked.
	/// </summary>
	internal class RadioButtonShape : FormControlShape
	{
		internal RadioButtonShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsRadioButton = new System.Windows.Forms.RadioButton ();
			winformsRadioButton.AutoSize = false;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsRadioButton;
			}
		}

		internal override void AttachShape (IShape value)
		{
			base.AttachShape (value);
			winformsRadioButton.CheckedChanged += new System.EventHandler (On_winformsRadioButton_CheckedChanged);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (true, true, false);  // text, font, textColor
			if ((flags & ChangeFlags.Data) != 0)
				UpdateCheckedState ();
		}

		private void UpdateCheckedState ()
		{
		}

		private void On_winformsRadioButton_CheckedChanged (object sender, System.EventArgs e)
		{
			InvokeFormControl (GotoTarget.ActionKind.CheckStateChanged, On_winformsRadioButton_CheckedChanged_Do);
		}

		private void On_winformsRadioButton_CheckedChanged_Do (GotoTarget target)
		{
			FireAction (ShapeActionType.CheckStateChanged);
			FocusWorkbookView ();
		}

		private System.Windows.Forms.RadioButton winformsRadioButton;
	}

	/// <summary>
	/// A vertical scroll bar linked to a numeric value. Its value writes back while
	/// HandlingWheelScroll is true. Action failures are held until the drag ends and shown once at
	/// EndScroll.
	/// </summary>
	internal class ScrollBarShape : FormControlShape
	{
		internal ScrollBarShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsVScrollBar = new FilteredScrollBar ();
			HandlingWheelScroll = true;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsVScrollBar;
			}
		}

		internal override void AttachShape (IShape value)
		{
			base.AttachShape (value);
			// The starting value is recorded before ValueChanged is hooked, so the first user
			// change compares against it.
			this.value = ExcelValue;
			winformsVScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler (On_winformsVScrollBar_Scroll);
			winformsVScrollBar.ValueChanged += new System.EventHandler (On_winformsVScrollBar_ValueChanged);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Data) != 0)
				UpdateScrollInfo ();
		}

		private void UpdateScrollInfo ()
		{
			HandlingWheelScroll = false;
			try
			{
				// The sheet's limits are truncated to int.
				int max = (int)MaxValue;
				int min = (int)MinValue;
				int smallChange = (int)SmallChange;
				int largeChange = (int)PageChange;

				// A Windows Forms scroll bar can only reach Maximum - LargeChange + 1. Adding
				// LargeChange - 1 lets the thumb reach MaxValue. Example: min 0, max 100, page 10
				// gives Maximum 109, and the highest reachable value is 109 - 10 + 1 = 100.
				max += largeChange - 1;

				if (winformsVScrollBar.Maximum != max)
					winformsVScrollBar.Maximum = max;
				if (winformsVScrollBar.Minimum != min)
					winformsVScrollBar.Minimum = min;
				if (winformsVScrollBar.SmallChange != smallChange)
					winformsVScrollBar.SmallChange = smallChange;
				if (winformsVScrollBar.LargeChange != largeChange)
					winformsVScrollBar.LargeChange = largeChange;
				// Value is set last, after the range, because Windows Forms throws if Value lies
				// outside Minimum to Maximum.
				int scrollValue = (int)ExcelValue;
				if (winformsVScrollBar.Value != scrollValue)
					winformsVScrollBar.Value = scrollValue;
			}
			finally
			{
				HandlingWheelScroll = true;
			}
		}

		/// <summary>
		/// Keeps only the latest failure instead of showing it mid-drag.
		/// On_winformsVScrollBar_EndScrollDo shows it and clears it.
		/// </summary>
		internal override System.Threading.Tasks.Task OnActionFailed (GotoTarget target, Exception ex)
		{
			this.queuedException = ex;
			return TaskHelper.CompletedTask;
		}

		private void On_winformsVScrollBar_Scroll (object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			ScrollEventType type = e.Type;
			// Only the end of a scroll gesture triggers the deferred error display. Value changes
			// go through ValueChanged.
			if (type == ScrollEventType.EndScroll)
				InvokeFormControl (GotoTarget.ActionKind.EndScroll, On_winformsVScrollBar_EndScrollDo);
		}

		private void On_winformsVScrollBar_ValueChanged (object sender, System.EventArgs e)
		{
			InvokeFormControl (GotoTarget.ActionKind.ValueChanged, target =>
			{
				double value = winformsVScrollBar.Value;
				// Programmatic changes made in UpdateScrollInfo skip the write. The action still
				// fires when the value differs from the remembered one.
				if (HandlingWheelScroll)
					TaskHelper.Wait (AssignMarkedValue (target, value));
				if (this.value != value)
				{
					this.value = value;
					FireAction (ShapeActionType.ValueChanged);
				}
			});
		}

		private void On_winformsVScrollBar_EndScrollDo (GotoTarget target)
		{
			TaskHelper.Wait<bool> (EnsureReadyAsync (target));
			if (this.queuedException != null)
			{
				TaskHelper.Wait (ShowCalculationException (target, this.queuedException));
				queuedException = null;
			}
		}

		private FilteredScrollBar winformsVScrollBar;
		private bool HandlingWheelScroll;
		private double value;
		private Exception queuedException;

		/// <summary>
		/// Ignores the wheel unless the bar holds focus. This shape keeps the base
		/// ControlContainsFocus of false, so On_MouseWheel forwards the wheel to the sheet anyway.
		/// </summary>
		private class FilteredScrollBar : System.Windows.Forms.VScrollBar
		{
			protected override void OnMouseWheel (System.Windows.Forms.MouseEventArgs e)
			{
				if (this.ContainsFocus)
					base.OnMouseWheel (e);
			}
		}
	}

	/// <summary>
	/// A NumericUpDown linked to a numeric value. While HandlingWheelScroll is false during
	/// UpdateSpinnerInfo, its change events are ignored entirely.
	/// </summary>
	internal class SpinnerShape : FormControlShape
	{
		internal SpinnerShape (WorkbookHost workbookViewImpl, RenderContext.RenderState sheetView, int shapeIndex)
			: base (workbookViewImpl, sheetView, shapeIndex)
		{
			winformsSpinner = new System.Windows.Forms.NumericUpDown ();
			winformsSpinner.AutoSize = false;
		}

		internal override System.Windows.Forms.Control Control
		{
			get
			{
				return winformsSpinner;
			}
		}

		internal override int PreferredHeight
		{
			get
			{
				return winformsSpinner.PreferredHeight;
			}
		}

		internal override void AttachShape (IShape value)
		{
			base.AttachShape (value);
			this.value = ExcelValue;
			winformsSpinner.ValueChanged += new System.EventHandler (On_winformsSpinner_ValueChanged);
		}

		internal override void ApplyDirtyFlags (GraphicsContext context, ChangeFlags flags)
		{
			base.ApplyDirtyFlags (context, flags);
			if ((flags & ChangeFlags.Text) != 0)
				SyncProperties (false, true, false);  // text, font, textColor
			if ((flags & ChangeFlags.Data) != 0)
				UpdateSpinnerInfo ();
		}

		private void UpdateSpinnerInfo ()
		{
			HandlingWheelScroll = false;
			try
			{
				// Casting a double to decimal throws OverflowException for NaN, infinity or values
				// beyond the decimal range.
				decimal max = (decimal)MaxValue;
				if (winformsSpinner.Maximum != max)
					winformsSpinner.Maximum = max;
				decimal min = (decimal)MinValue;
				if (winformsSpinner.Minimum != min)
					winformsSpinner.Minimum = min;
				decimal increment = (decimal)SmallChange;
				if (winformsSpinner.Increment != increment)
					winformsSpinner.Increment = increment;
				// Set after the range and increment, because NumericUpDown throws if Value lies
				// outside Minimum to Maximum.
				decimal value = (decimal)ExcelValue;
				if (winformsSpinner.Value != value)
					winformsSpinner.Value = value;
			}
			finally
			{
				HandlingWheelScroll = true;
			}
		}

		private void On_winformsSpinner_ValueChanged (object sender, System.EventArgs e)
		{
			// Unlike the scroll bar, a programmatic change skips the whole action, so it neither
			// writes back nor fires. A user change writes the value, fires ValueChanged if it
			// differs, and returns focus to the grid.
			if (HandlingWheelScroll)
				InvokeFormControl (GotoTarget.ActionKind.ValueChanged, target =>
				{
					double value = (double)winformsSpinner.Value;
					TaskHelper.Wait (AssignMarkedValue (target, value));
					if (this.value != value)
					{
						this.value = value;
						FireAction (ShapeActionType.ValueChanged);
						FocusWorkbookView ();
					}
				});
		}

		private System.Windows.Forms.NumericUpDown winformsSpinner;
		private bool HandlingWheelScroll;
		private double value;
	}
}
