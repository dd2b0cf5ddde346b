/*
 * Runs the in-cell text editor of a workbook view: a panel holding a borderless multiline text box
 * is added to the host view's controls on attach, collapsed and cleared on each command, and
 * styled, shown, laid out and focused when the command completes. Key, mouse and text-change
 * events on the text box go to the edit manager as input, and edit-model values come back through
 * ApplySelection to the own text box and to any linked editor. Layout places the panel over the
 * edited cell by alignment and wrapping, then grows it across neighbouring rows or columns when
 * the text does not fit, clipped to the layout's expansion limits. A factory builds this host and
 * a second host type from the view's edit manager.
 */
using System;

//=========================================================================================
//
// CellEditorHost
//
//=========================================================================================
internal class CellEditorHost : TextEditorHostBase
{
	#region Constructor

	internal CellEditorHost(IActionDispatcher editManager) : base(editManager)
	{
		// The panel exists from construction until ReleaseResources sets the field to null; the
		// other members use it without a null check.
		editor = new EditorPanel(this);
	}

	#endregion

	#region GetWorkbookView

	internal SpreadsheetGear.Windows.Forms.WorkbookView GetWorkbookView()
	{
		// The cast throws InvalidCastException if the view is not a WorkbookView.
		return (SpreadsheetGear.Windows.Forms.WorkbookView)GetView();
	}

	internal SpreadsheetGear.Windows.Forms.WorkbookView GetHostWorkbookView()
	{
		return (SpreadsheetGear.Windows.Forms.WorkbookView)GetHostView();
	}

	#endregion

	#region GetActiveEditor

	internal override ITextEditor GetActiveEditor()
	{
		// An active linked editor takes precedence; otherwise input goes to this host's own text
		// box.
		if (IsLinkedEditorActive())
			return GetLinkedEditor().GetEditor();
		return GetOwnEditor();
	}

	ITextEditor GetOwnEditor()
	{
		return editor.GetTextBox();
	}

	#endregion

	#region GetDefaultMode

	internal override EditorKind GetDefaultMode()
	{
		return EditorKind.InCell;
	}

	#endregion

	#region SetEditorVisible

	internal override void SetEditorVisible(bool relayout)
	{
		// ShouldShowEditor is evaluated twice, and Visible is only assigned when it differs from
		// the current value. The relayout pass uses false, so the margins do not grow to the
		// panel's current extent.
		if (editor.Visible != ShouldShowEditor())
			editor.Visible = ShouldShowEditor();
		if (relayout)
			editor.LayoutEditor(false);
	}

	#endregion

	#region OnAttach & OnDetach

	internal override void OnAttach(HostContext context)
	{
		base.OnAttach(context);
		// The panel becomes a child of the host view, so its bounds are in that view's client
		// coordinates.
		GetHostWorkbookView().Controls.Add(editor);
	}

	internal override void OnDetach()
	{
		// Removal happens before the base detach, the reverse of the order used in OnAttach.
		GetHostWorkbookView().Controls.Remove(editor);
		base.OnDetach();
	}

	#endregion

	#region ReleaseResources

	internal override void ReleaseResources()
	{
		PanelContext panelContext = GetPanelContext();
		// The flags are read before base.ReleaseResources runs and are then held across disposal
		// of the panel.
		FeatureFlags featureFlags = panelContext != null ? panelContext.GetFeatureFlags() : null;
		base.ReleaseResources();
		if (editor != null)
		{
			if (featureFlags != null)
				featureFlags.Suspend();
			// Resume sits in finally, so the flags are resumed even if disposing the panel throws.
			try
			{
				editor.Dispose();
			}
			finally
			{
				if (featureFlags != null)
					featureFlags.Resume();
			}
			// Clearing the field makes a second call skip disposal.
			editor = null;
		}
	}

	#endregion

	#region ProcessCommand

	internal override ActionResult ProcessCommand(Context context)
	{
		// The panel is hidden, shrunk to zero and emptied before the base runs the command;
		// ProcessCommandCompleted shows it again.
		editor.ResetEditor();
		ActionHelper.Verify(base.ProcessCommand(context));
		return ActionHelper.Done;
	}

	internal override ActionResult ProcessKeyInput(Context context, object source, KeyCharInfo keyInfo)
	{
		// Tab, line feed and carriage return are marked handled and never reach the base, so they
		// do not become text in the cell. All other characters go through the base, and Done is
		// returned in either case.
		switch (keyInfo.GetKeyChar())
		{
			case '\t':
			case '\n':
			case '\r':
				keyInfo.SetHandled(true);
				break;
			default:
				ActionHelper.Verify(base.ProcessKeyInput(context, source, keyInfo));
				break;
		}
		return ActionHelper.Done;
	}

	internal override ActionResult ProcessCommandCompleted(Context context)
	{
		// The base finishes first, then the panel is styled, shown and laid out, and only then is
		// a linked editor given the model's value.
		ActionHelper.Verify(base.ProcessCommandCompleted(context));
		editor.ShowEditor();
		if (HasLinkedEditor())
			GetLinkedEditor().SetEditValue(GetEditModel().GetValue());
		return ActionHelper.Done;
	}

	#endregion

	#region ForwardMouseWheel

	internal void ForwardMouseWheel(System.Windows.Forms.MouseEventArgs e)
	{
		GetWorkbookView().HandleMouseWheel(e);
	}

	#endregion

	#region ApplySelection

	internal override void ApplySelection(object source, CellEditValue value)
	{
		// An equal value returns early, so an editor echoing the value back does not start another
		// round of updates.
		if (GetEditModel().GetValue().IsEqual(value))
			return;

		GetEditModel().SetValue(value);
		CellEditValue current = GetEditModel().GetValue();
		// The own text box is skipped only when it was the source and the model kept the very same
		// instance. If SetValue produced a different object, the source is updated too. The linked
		// editor follows the same rule using IsEventSource.
		if (!ReferenceEquals(source, GetOwnEditor()) || !ReferenceEquals(current, value))
			GetOwnEditor().SetEditValue(current);
		if (HasLinkedEditor())
		{
			if (!IsEventSource(source) || !ReferenceEquals(current, value))
				GetLinkedEditor().SetEditValue(current);
		}
	}

	#endregion

	#region EditorPanel inner class

	internal class EditorPanel : System.Windows.Forms.Control
	{
		#region Constructor & Dispose

		// ##### Constructor #####
		internal EditorPanel(CellEditorHost host)
		{
			this.host = host;
			// AllPaintingInWmPaint, UserPaint and DoubleBuffered together make the control paint
			// through an off-screen buffer, and ResizeRedraw repaints the whole panel on every
			// resize.
			SetStyle( System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( System.Windows.Forms.ControlStyles.UserPaint, true );
			SetStyle( System.Windows.Forms.ControlStyles.ResizeRedraw, true );
			// Layout is suspended while the text box is configured and added, then resumed without
			// forcing a layout pass.
			this.SuspendLayout();
			this.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.DoubleBuffered = true;
			this.Margin = new System.Windows.Forms.Padding(0,0,0,0);
			this.Padding = new System.Windows.Forms.Padding(0,0,0,0);

			textBox = new EditorTextBox(this);
			// The default border style is Fixed3D which looks awful.
			this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox.Margin      = new System.Windows.Forms.Padding(0,0,0,0);
			this.textBox.Padding     = new System.Windows.Forms.Padding(0,0,0,0);
			this.textBox.Multiline   = true;

			this.Controls.Add(this.textBox);
			this.ResumeLayout(false);

			// A new panel starts hidden, at zero bounds and with no text.
			ResetEditor();
		}

		#endregion

		#region GetTextBox

		internal EditorTextBox GetTextBox()
		{
			return textBox;
		} 

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			// The text box is disposed only on the disposing path, and clearing the field prevents
			// a second dispose.
			if (disposing && textBox != null)
			{
				textBox.Dispose();
				textBox = null;
			}
			base.Dispose(disposing);
		} 

		#endregion

		#region ResetEditor

		internal void ResetEditor()
		{
			this.Visible = false;
			UpdateBounds();
			textBox.ClearText();
		}

		#endregion

		#region UpdateBounds

		void UpdateBounds()
		{
			// SetBounds is called only when the bounds are not already empty, so a collapsed panel
			// is not resized again.
			if( !Bounds.IsEmpty )
				SetBounds( 0, 0, 0, 0 );
		}

		#endregion

		#region GetHost & GetEditSession

		CellEditorHost GetHost()
		{
			return host;
		}

		EditSession GetEditSession()
		{
			return GetHost().GetEditSession();
		}

		#endregion

		#region LayoutEditor

		/// <summary>
		/// firstDisplay is true only from the text box's OnTextChanged. ShowEditor and
		/// SetEditorVisible pass false. When not editing, the method does nothing. A hidden panel
		/// is collapsed to zero instead of being laid out.
		/// </summary>
		internal void LayoutEditor(bool firstDisplay)
		{
			// ##### Editing #####
			if (!GetHost().IsEditing())
				return;

			// ##### Visible #####
			if (!this.Visible)
			{
				UpdateBounds();
				return;
			}

			// ##### Layout #####
			GetHost().BeginUpdate();
			try
			{
				#region ##### Layout #####

				EditSession session = GetEditSession();

				// ##### mergeLayout #####
				RowLayoutState mergeLayout = session.GetLayoutState();
				// MergeArea makes a merged cell use its top-left row and column for the layout
				// entry.
				SpreadsheetGear.IRange rangeEdited = session.GetEditedRange().MergeArea;
				SelectionContext textLayout = mergeLayout.GetLayout().GetEntry(rangeEdited.Row, rangeEdited.Column, LayoutType.Data, true);

				// ##### textLayoutBounds #####
				LayoutRange bnds = textLayout.GetLayoutRange();
				CellRange2 textLayoutBounds = UISelectionOperation.GetSelectionBounds(rangeEdited);

				// ##### Try To Get Bounds #####
				bool hasBounds = bnds.HasBounds(
					textLayoutBounds.GetLeft(), textLayoutBounds.GetTop(), 
					textLayoutBounds.GetLeft(), textLayoutBounds.GetTop(), 
					LayoutRange.GetBoundsKind.DataMargins );

				// When the layout has no bounds for the cell, the panel is collapsed to zero size.
				if (!hasBounds)
				{
					UpdateBounds();
					return;
				}

				// ##### Text Layout Entity #####
				CellRange textLayoutEntity = bnds.Evaluate(textLayoutBounds, true, LayoutRange.GetBoundsKind.DataMargins);

				// ##### Margins #####
				int marginLeft   = textLayoutEntity.GetLeft();
				int marginTop    = textLayoutEntity.GetTop();
				int marginRight  = textLayoutEntity.GetRight();
				int marginBottom = textLayoutEntity.GetBottom();

				// These one-pixel thresholds are added to the final left and top edges. In the
				// growth step below they also set the margins one pixel before the panel's current
				// location.
				int widthThreshold = 1;
				int heightThreshold = 1;

				// ##### If Editor Has Size, Expand Margins #####
				if (firstDisplay && !this.Size.IsEmpty)
				{
					marginLeft = Math.Min(marginLeft, this.Location.X - widthThreshold);
					marginTop =  Math.Min(marginTop,  this.Location.Y - heightThreshold);
					marginRight = Math.Max(marginRight,  this.Right);
				}

				SpreadsheetGear.HAlign horzAlign;
				SpreadsheetGear.VAlign vertAlign;
				bool wrapText;
				session.GetAlignment(out horzAlign, out vertAlign, out wrapText);

				// In right-to-left mode the horizontal alignment is always treated as Left.
				if (GetHost().GetEditManager().IsRightToLeft())
				{
					horzAlign = SpreadsheetGear.HAlign.Left;
				}

				#region ##### Clip To Cell(s) #####

				// With wrapping, the horizontal limits are the cell's own edges, so the editor
				// only grows vertically. Without wrapping, they are the layout's expansion limits.
				// The right and bottom limits are also capped by the entry's limits.
				int initialAllowedWidth  = wrapText ? marginLeft : bnds.GetExpandLeft();
				int initialAllowedHeight = bnds.GetExpandTop();

				// ##### If There Are No Cells Available To The Right #####
				int initialRight =  Math.Min(wrapText ? marginRight : bnds.GetExpandRight(), textLayout.GetRightLimit());
				int initialBottom = Math.Min(bnds.GetExpandBottom(), textLayout.GetBottomLimit());

				// ##### Try And Compress Down To Allowed Ranges #####
				marginLeft = Math.Max(marginLeft, initialAllowedWidth);
				marginTop =  Math.Max(marginTop,  initialAllowedHeight);
				marginRight = Math.Min(marginRight, initialRight);
				marginBottom = Math.Min(marginBottom, initialBottom);

				#endregion ##### Clip To Cell(s) #####

				// This is the midpoint of the clamped cell; centered text grows symmetrically
				// around it.
				int justifyLeftPosition  = (marginLeft + marginRight) / 2;

				int locationX;
				int textWidth;

				switch (horzAlign)
				{
					case SpreadsheetGear.HAlign.Center:
						// Example: left 100, right 160, allowed 40 to 300 gives spaces 60 and 140
						// and an increment of 60. The range becomes 40 to 220, locationX is -60
						// and textWidth is 180. The text box starts left of the panel's own edge.
						int leftAvailableSpace = marginLeft - initialAllowedWidth;
						int rightAvailableSpace = initialRight - marginRight;
						int increment = Math.Min(leftAvailableSpace, rightAvailableSpace);

						initialAllowedWidth = marginLeft - increment;
						initialRight = marginRight + increment;
						locationX = initialAllowedWidth - marginLeft;
						textWidth = initialRight - initialAllowedWidth;
						this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
						break;

					case SpreadsheetGear.HAlign.Right:
						// The text box runs from the leftmost allowed x to the cell's right edge,
						// so right-aligned text grows leftwards.
						locationX = initialAllowedWidth - marginLeft;
						textWidth = marginRight - initialAllowedWidth;
						this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
						break;

					case SpreadsheetGear.HAlign.Left:
					default:
						// Left-aligned text starts at the panel's left and may run to the right
						// limit.
						locationX = 0;
						textWidth = initialRight - marginLeft - locationX;
						this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
						break;
				}

				// Get Text Box Height
				int lineHeight = this.textBox.GetPreferredHeight();

				// marginIncrementY is the text box's vertical offset inside the panel. The line
				// height comes from ApplyStyle.
				int marginIncrementY;
				int textBoxHeight;

				switch (vertAlign)
				{
					case SpreadsheetGear.VAlign.Center:
						// Example: top 200, bottom 240 and line height 16 give an offset of (40 -
						// 16) / 2 = 12.
						marginIncrementY = (marginBottom - marginTop - lineHeight) / 2;
						textBoxHeight = initialBottom - marginTop - marginIncrementY;
						break;
					case SpreadsheetGear.VAlign.Bottom:
						marginIncrementY = marginBottom - marginTop - lineHeight - 1;
						textBoxHeight = initialBottom - marginTop - marginIncrementY;
						break;
					case SpreadsheetGear.VAlign.Top:
					default:
						marginIncrementY = 0;
						textBoxHeight = initialBottom - marginTop - marginIncrementY;
						break;
				}

				// Account for Auto-extend and Text Size Expansion
				// Extend Rows and Re-Layout If Necessary
				{
					// Width and height are set before counting lines, so a multiline box reports
					// lines wrapped to that width.
					this.textBox.Width = textWidth;
					this.textBox.Height = textBoxHeight;

					// GetLineFromCharIndex at the end of the text gives the zero-based last line,
					// so lineCount + 1 is the number of lines. Three lines of 16 pixels make
					// textHeight 48.
					int lineCount = this.textBox.GetLineFromCharIndex(this.textBox.TextLength);
					int preferredWidth = this.textBox.PreferredSize.Width;
					int textHeight = (lineCount + 1) * lineHeight;

					if (wrapText)
					{
						// Example: top 200, offset 12 and textHeight 48 need bottom 260, which is
						// more than 240. The offset becomes 12 - 20 = -8, then is clamped to 0.
						int requiredMarginBottom = marginTop + marginIncrementY + textHeight;
						if (marginBottom < requiredMarginBottom)
						{
							marginIncrementY = marginIncrementY - (requiredMarginBottom - marginBottom);
						}
						marginIncrementY = Math.Max(marginIncrementY, 0);
					}
					else
					{
						// This holds only when the offset is negative, as with Bottom alignment in
						// a cell shorter than one line. The top row then moves up to the row under
						// that y.
						int requiredMarginTop = (marginTop + marginIncrementY);
						if (marginTop > requiredMarginTop)
						{
							// Excel expands vertically to auto-fit text.
							FormulaRef topCell = bnds.HitTest(marginLeft, requiredMarginTop);
							textLayoutBounds.SetTopRow(topCell.GetRow());
							CellRange expandedTextLayout = bnds.Evaluate(textLayoutBounds, true, LayoutRange.GetBoundsKind.DataMargins);
							int offsetAdjustment = marginTop - expandedTextLayout.GetTop();
							marginIncrementY = marginIncrementY + offsetAdjustment;
							marginTop = expandedTextLayout.GetTop();
							marginBottom = expandedTextLayout.GetBottom();
						}
					}

					int requiredBottom = (marginTop + marginIncrementY + textHeight);
					// Text that runs past the bottom extends the range down to the row hit at the
					// required y. Top and bottom are then taken from the re-evaluated range.
					if (marginBottom < requiredBottom)
					{
						FormulaRef bottomCell = bnds.HitTest(marginLeft, requiredBottom);
						textLayoutBounds.SetBottomRow(bottomCell.GetRow());
						CellRange expandedTextLayout = bnds.Evaluate(textLayoutBounds, true, LayoutRange.GetBoundsKind.DataMargins);
						marginTop = expandedTextLayout.GetTop();
						marginBottom = expandedTextLayout.GetBottom();
					}

					if (!wrapText)
					{
						switch (horzAlign)
						{
							case SpreadsheetGear.HAlign.Center:
								// Example: midpoint 130 and preferred width 100 need 80 to 180. If
								// the cell is narrower, columns are hit-tested at both ends and
								// the result is clamped to the allowed range. The smaller of the
								// two distances from the midpoint keeps the margins symmetric.
								int halfWidth = preferredWidth / 2;
								int requiredMarginLeft = justifyLeftPosition - halfWidth;
								int requiredMarginRight = justifyLeftPosition + halfWidth;

								if ((marginLeft > requiredMarginLeft) ||
									(marginRight < requiredMarginRight))
								{
									FormulaRef leftCell = bnds.HitTest(requiredMarginLeft, marginTop);
									FormulaRef rightCell = bnds.HitTest(requiredMarginRight, marginTop);
									textLayoutBounds.SetLeftColumn(leftCell.GetColumn());
									textLayoutBounds.SetRightColumn(rightCell.GetColumn());
									CellRange expandedTextLayout = bnds.Evaluate(textLayoutBounds, true, LayoutRange.GetBoundsKind.DataMargins);
									int mk = Math.Max(expandedTextLayout.GetLeft(), initialAllowedWidth);
									int mtr = Math.Min(expandedTextLayout.GetRight(), initialRight);

									int offset1 = justifyLeftPosition - mk;
									int offset2 = mtr - justifyLeftPosition;

									int offset = Math.Min(offset1, offset2);

									marginLeft = justifyLeftPosition - offset;
									marginRight = justifyLeftPosition + offset;

									locationX = initialAllowedWidth - marginLeft;
								}
								break;

							case SpreadsheetGear.HAlign.Right:
								// offset3 is where right-aligned text would begin. If the cell
								// starts after it, the left column moves to the column under that
								// x.
								int offset3 = marginRight - preferredWidth;
								if (marginLeft > offset3)
								{
									textLayoutBounds.SetLeftColumn(bnds.HitTest(offset3, marginTop).GetColumn());
									CellRange expandedTextLayout = bnds.Evaluate(textLayoutBounds, true, LayoutRange.GetBoundsKind.DataMargins);
									marginLeft = expandedTextLayout.GetLeft();
									marginRight = expandedTextLayout.GetRight();
									locationX = initialAllowedWidth - marginLeft;
								}
								break;

							case SpreadsheetGear.HAlign.Left:
							default:
								// Left-aligned text extends the right column to the one under the
								// text's end x.
								int requiredRight = marginLeft + preferredWidth;
								if (marginRight < requiredRight)
								{
									FormulaRef rightCell = bnds.HitTest(requiredRight, marginTop);
									textLayoutBounds.SetRightColumn(rightCell.GetColumn());
									CellRange expandedTextLayout = bnds.Evaluate(textLayoutBounds, true, LayoutRange.GetBoundsKind.DataMargins);
									marginLeft = expandedTextLayout.GetLeft();
									marginRight = expandedTextLayout.GetRight();
								}
								break;
						}
					}

					// The location is relative to the panel, so a negative x places the text box
					// left of the panel's left edge.
					this.textBox.Location = new System.Drawing.Point(locationX, marginIncrementY);
				} // ##### Extended Widths or Re-Layout #####

				// ##### Set Final Size #####
				marginLeft = Math.Max(marginLeft, initialAllowedWidth) + widthThreshold;
				marginTop =  Math.Max(marginTop, initialAllowedHeight) + heightThreshold;
				marginRight = Math.Min(marginRight, initialRight);
				marginBottom = Math.Min(marginBottom, initialBottom);

				this.SetBounds(marginLeft, marginTop, marginRight - marginLeft, marginBottom - marginTop);
				#endregion
			}
			finally
			{
				GetHost().EndUpdate();
			}
		}

		#endregion

		#region ShowEditor

		internal void ShowEditor()
		{
			// Styling comes first because layout depends on the font's preferred height and on the
			// text. Visible is set before LayoutEditor, which collapses a hidden panel. Focus
			// comes last.
			textBox.ApplyStyle();
			UpdateBounds();
			this.Visible = true;
			LayoutEditor(false);
			textBox.Focus();
		}

		#endregion

		#region Overrides

		#region OnGotFocus

		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus (e);
			// Focus given to the panel is passed straight on to the text box.
			textBox.Focus();
		}

		#endregion

		#region OnMouseDown

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown (e);
			// Clicking the panel focuses it, which OnGotFocus forwards to the text box.
			Focus();
		}

		#endregion

		#region OnMouseWheel

		protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			// The base handler is not called; the wheel goes to the workbook view instead.
			GetHost().ForwardMouseWheel( e );
		}

		#endregion

		#endregion

		#region EditorTextBox inner class

		internal class EditorTextBox : System.Windows.Forms.TextBox, ITextEditor, IControlState
		{
			#region Constructor

			internal EditorTextBox(EditorPanel inCellEditor)
			{
				this.inCellEditor = inCellEditor;
			}

			#endregion

			#region GetPreferredHeight

			internal int GetPreferredHeight()
			{
				return inCellEditorHeight;
			}

			#endregion

			#region ClearText

			internal void ClearText()
			{
				// Setting Text raises OnTextChanged. The default font is assigned before the owned
				// font is disposed, so the control never holds a disposed font.
				this.Text = "";
				UpdateBounds();
				if (font != null)
				{
					this.Font = System.Drawing.SystemFonts.DefaultFont;
					font.Dispose();
					font = null;
				}
			}

			#endregion

			#region UpdateBounds
			void UpdateBounds()
			{
				if (!this.Bounds.IsEmpty)
					this.SetBounds(0, 0, 0, 0);
			}
			#endregion

			#region InCellEditor

			EditorPanel InCellEditor
			{
				get { return inCellEditor; }
			}

			#endregion

			#region GetHost

			CellEditorHost GetHost()
			{
				return this.InCellEditor.GetHost();
			}

			#endregion

			#region MenuIsSelected

			bool MenuIsSelected
			{
				// This is true while Alt is held.
				get { return (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Alt) != 0; }
			}

			#endregion

			#region ApplyStyle

			internal void ApplyStyle()
			{
				// Colors come from the session, and the panel takes the same back color so no gap
				// shows around the text box.
				UpdateBounds();
				EditSession session = this.InCellEditor.GetEditSession();

				// ##### BackColor #####
				this.BackColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(session.GetBackColor());
				this.InCellEditor.BackColor = this.BackColor;

				// ##### ForeColor #####
				this.ForeColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(session.GetForeColor());

				// ##### Font #####
				FontProvider fontProvider = session.GetFont() as FontProvider;
				try
				{
					System.Drawing.Font fontDrawing = fontProvider.CreateFont(session.GetZoom());
					// The clone is kept in the font field and disposed by ClearText. ReleaseFont
					// runs in finally even if creation fails.
					font = (System.Drawing.Font)fontDrawing.Clone();
					this.Font = font;
				}
				finally { session.ReleaseFont(); }

				// The height is read after the font is set, because PreferredHeight depends on it.
				inCellEditorHeight = this.PreferredHeight;
				// Applying the value sets Text last. While editing, that raises a layout and sends
				// the value to the edit manager.
				ApplyEditValue(session.GetValue());
			}

			#endregion

			#region Edit Value

			CellEditValue CreateEditValue()
			{
				// The session's current value is copied with the box's text replacing its text,
				// with false as the second argument.
				return this.InCellEditor.GetEditSession().GetValue().WithText(this.Text, false);
			}

			void ApplyEditValue(CellEditValue value)
			{
				string text = value.GetText();
				this.Text = text;
				if (value.HasCaretPosition())
				{
					int caretIndex = value.GetCaretPosition();
					// A caret position of -1 means the end of the text; for "abc" that is index 3.
					if (caretIndex == -1)
						caretIndex = text.Length;
					this.Select(caretIndex, 0);
				}
			}

			#endregion

			#region Overrides

			#region IsInputKey

			protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
			{
				// Tab and Return are reported as input keys, so they reach OnKeyDown instead of
				// being used for dialog navigation.
				if (keyData == System.Windows.Forms.Keys.Tab)
					return true;
				if (keyData == System.Windows.Forms.Keys.Return)
					return true;
				return base.IsInputKey(keyData);
			}

			#endregion

			#region OnGotFocus

			protected override void OnGotFocus(System.EventArgs e)
			{
				// The base handler is not called; the host is told the editor received focus.
				GetHost().NotifyGotFocus(FocusReason.Editor);
			}

			#endregion

			#region OnKeyDown

			protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
			{
				KeyInfo keyState = ContextMenuHelper.ToKeyInfo(e);
				IActionDispatcher commandSource = GetHost().GetEditManager();
				// The key runs in a preview operation. The handled state is then copied back, and
				// only unhandled keys reach the TextBox default handling.
				commandSource.GetStateManager().ExecutePreview(
					Context.OperationKind.KeyDown,
					context => ActionHelper.Verify(commandSource.ProcessInput(context, this, keyState)));
				ContextMenuHelper.ApplyKeyInfo(e, keyState);
				if (!e.Handled)
					base.OnKeyDown(e);
			}

			#endregion

			#region OnKeyPress

			protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
			{
				// The whole key press runs inside one KeyPress operation. A character the edit
				// manager leaves unhandled goes to the TextBox's own OnKeyPress through
				// InCellEditor_OnKeyPress.
				GetHost().GetEditManager().Execute(
					Context.OperationKind.KeyPress, 
					context =>
					{
						KeyCharInfo keyInfo = ContextMenuHelper.ToKeyInfo(e);
						ActionHelper.Verify(GetHost().GetEditManager().ProcessInput(context, this, keyInfo));
						ContextMenuHelper.ApplyKeyInfo(e, keyInfo);
						if (!e.Handled)
							InCellEditor_OnKeyPress(e);
					} );
			}

			#endregion

			#region OnKeyUp

			protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
			{
				KeyInfo keyInfo = ContextMenuHelper.ToKeyInfo(e);
				// Key up uses the ProcessInput overload without a context and is not wrapped in an
				// operation.
				GetHost().GetEditManager().ProcessInput(this, keyInfo);
				ContextMenuHelper.ApplyKeyInfo(e, keyInfo);
				if (!e.Handled)
					base.OnKeyUp(e);
			}

			#endregion

			#region OnMouseDown

			protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
			{
				// The base runs first, so the TextBox handles the click before the host processes
				// the mouse input.
				base.OnMouseDown(e);
				GetHost().GetEditManager().Execute(
					Context.OperationKind.MouseDown,
					context => GetHost().ProcessMouseInput(context, this, ContextMenuHelper.ToMouseInfo(e)));
			}

			#endregion

			#region OnMouseWheel

			protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
			{
				GetHost().ForwardMouseWheel( e );
			}

			#endregion

			#region OnTextChanged

			protected override void OnTextChanged(System.EventArgs e)
			{
				base.OnTextChanged(e);
				// Changes made outside editing, such as ClearText, are not laid out or reported.
				// While editing, the layout passes true so the panel grows but does not narrow,
				// and the new value is sent.
				if( GetHost().IsEditing() )
				{
					// ##### Auto Sizing #####
					this.InCellEditor.LayoutEditor(true);
					GetHost().GetEditManager().ProcessInput(this, CreateEditValue());
				}
			}

			#endregion

			#endregion

			#region Inner Class Extensions

			void InCellEditor_OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
			{
				base.OnKeyPress(e);
			}

			#endregion

			#region IControlState Members

			bool IControlState.IsBusy()
			{
				// Busy means the focus is inside this control; ready means the control itself has
				// focus.
				return this.ContainsFocus;
			}
			bool IControlState.IsReady()
			{
				return this.Focused;
			}
			EditMode IControlState.ResetText()
			{
				return EditMode.Source;
			}
			void IControlState.SetEditMode(EditMode mode)
			{
			}
			void IControlState.Reset()
			{
				this.Focus();
			}

			#endregion

			#region ITextEditor Members

			bool ITextEditor.GetPreferredHeight()
			{
				return false;
			}
			SpreadsheetGear.IFont ITextEditor.ClearText()
			{
				return null;
			}
			int ITextEditor.SelectionLength
			{
				get { return this.SelectionLength; }
			}
			int ITextEditor.SelectionStart
			{
				get { return this.SelectionStart; }
			}
			void ITextEditor.ApplyStyle()
			{
				// This explicit interface method replaces the current selection with a CR LF line
				// break. It is separate from the internal ApplyStyle above.
				this.SelectedText = "\r\n";
			}
			void ITextEditor.SetSelection(int start, int length)
			{
			}

			void ITextEditor.Cut() { this.Cut(); }
			void ITextEditor.Copy() { this.Copy(); }
			void ITextEditor.Paste()
			{
				base.Paste();
			}

			void ITextEditor.SetCaretIndex()
			{
				// This moves the caret to the end of the text with no selection.
				int textLength = this.Text.Length;
				this.Select( textLength, 0 );							
			}
			void ITextEditor.Select(int idx, int length) 
			{
				this.Select( idx, length );
			}
			void ITextEditor.SetEditValue(CellEditValue value)
			{
				this.ApplyEditValue(value);
			}
			#endregion

			#region Fields

			EditorPanel inCellEditor;
			/// <summary>
			/// This holds the font clone created by ApplyStyle and released by ClearText.
			/// </summary>
			System.Drawing.Font font;
			/// <summary>
			/// This is the single-line preferred height captured in ApplyStyle and used by
			/// LayoutEditor.
			/// </summary>
			int inCellEditorHeight;

			#endregion
		}

		#endregion

		#region Fields
		EditorTextBox textBox;
		CellEditorHost host;
		#endregion
	}

	#endregion EditorPanel inner class

	#region Fields

	EditorPanel editor;

	#endregion
}

class EditorHostFactory : IDocumentPair
{
	internal EditorHostFactory( SpreadsheetGear.Windows.Forms.WorkbookView workbookView )
	{
		this.workbookView = workbookView;
	}
	#region IDocumentPair

	/// <summary>
	/// Each call builds a new host that uses the view's EditManager.
	/// </summary>
	TextEditorHostBase IDocumentPair.GetFirst()
	{
		return new CellEditorHost(this.GetEditManager());
	}

	EditorHostBase IDocumentPair.GetSecond()
	{
		// The second host is built from the same edit manager.
		return new CellEditorHost2(this.GetEditManager());
	}

	#endregion	

	IActionDispatcher GetEditManager()
	{
		return this.workbookView.EditManager;
	}

	SpreadsheetGear.Windows.Forms.WorkbookView GetWorkbookView()
	{
		return this.workbookView;
	}

	SpreadsheetGear.Windows.Forms.WorkbookView workbookView;
}
