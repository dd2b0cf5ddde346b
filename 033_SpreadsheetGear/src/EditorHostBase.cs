/*
 * Runs in-place text editing for a single shape or comment. ApplyFormatAsync makes the shape
 * current and enters Editing, but only if the shape is not locked. ExecuteCommandAsync turns the
 * edited text into a command and runs it. ChangeModeAsync switches between Editing and Idle; on
 * Idle it leaves the edit and ends it. The nested CellFormatInfo reads the shape at index 0 of the
 * sheet's shape range for its colors, alignment, protection and text. It also lays out the
 * editor's text box, clipped to the visible area.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

/// <summary>
/// Hosts in-place text editing of shapes and comments.
/// </summary>
internal abstract class EditorHostBase : EditorHost
{
	internal EditorHostBase(IActionDispatcher dispatcher) : base(dispatcher)
	{
	}

	/// <summary>
	/// Gets the shape being edited.
	/// </summary>
	internal CellFormatInfo Target
	{
		// Throws InvalidCastException if the current context is not a CellFormatInfo.
		get { return (CellFormatInfo)this.Current; }
	}

	internal override EditorKind ClassifyShape
	{
		get
		{
			// Comment shapes get their own editor kind, and every other shape type is edited as a
			// generic shape.
			switch (this.Target.GetShape().Type)
			{
				case ShapeType.Comment:
					return EditorKind.Comment;
				default:
					return EditorKind.Shape;
			}
		}
	}

	internal override async ClipboardResult<bool> ApplyFormatAsync(Context context, HostContext info)
	{
		bool started = false;
		if (info.IsEditable)
		{
			// The context must be made current first, because ChangeModeAsync calls
			// Current.UpdateAsync.
			this.SetCurrent(info);
			await ActionHelper.Wait(this.ChangeModeAsync(context, EditMode.Editing));
			await ActionHelper.Wait(this.RefreshAsync(context));
			started = true;
		}
		else
		{
			await ActionHelper.Wait(this.Dialogs.ShowMessageAsync(context, "Locked shapes cannot be modified when protection is enabled."));
		}
		return started;
	}

	internal override async ClipboardResult<bool> ValidateAsync(Context context, EditFlags flags)
	{
		// The flags are ignored. Validation always returns to Idle and reports success.
		await ActionHelper.Wait(this.ChangeModeAsync(context, EditMode.Idle));
		return true;
	}

	internal override async ClipboardResult<CommitResult> ExecuteCommandAsync(Context context, EditAction action, EditFlags flags)
	{
		bool quiet = (flags & EditFlags.Quiet) != 0;
		// The outcome works out as follows. A command that succeeds gives Committed. A command
		// that fails gives Discarded when the flags hold Quiet, and otherwise KeepEditing, so the
		// user can correct the text. A missing shape gives Discarded.
		CommitResult result = CommitResult.KeepEditing;
		RenameCommands.TextCommand command = this.Target.CreateResult(action);
		if (command != null)
		{
			// Quiet mode also hides the command's error display.
			command.DisplayException = !quiet;
			if (await ActionHelper.WaitFor(this.Commands.ExecuteAsync(context, command)))
			{
				result = CommitResult.Committed;
			}
			else if (quiet)
			{
				result = CommitResult.Discarded;
			}
		}
		else
		{
			result = CommitResult.Discarded;
		}
		if (result != CommitResult.KeepEditing)
		{
			await ActionHelper.Wait(this.ChangeModeAsync(context, EditMode.Idle));
		}
		return result;
	}

	internal override ActionResult HandleKeyAsync(Context context, object sender, KeyInfo key)
	{
		Key code = key.KeyCode;
		if (code == Key.Tab || code == Key.Escape)
		{
			// The key is copied before it is marked handled and suppressed. The copy is then
			// replayed after the commit, so Tab or Escape still takes effect.
			KeyInfo pending = new KeyInfo(key);
			key.SuppressKeyPress = true;
			key.Handled = true;
			return context.Post(async () =>
			{
				IWorkbookApplication application = this.Application;
				await ActionHelper.Wait(application.CommitEditAsync(context));
				// If the commit replaced the application, the key is dropped rather than sent to a
				// different application.
				if (application == this.Application)
				{
					await ActionHelper.Wait(application.Keyboard.ProcessKeyAsync(context, pending));
				}
			});
		}
		return ActionHelper.Completed;
	}

	internal override void HandleKey(object sender, KeyInfo key)
	{
		Key code = key.KeyCode;
		// This synchronous path only swallows Tab and Escape; it does not commit the edit.
		if (code == Key.Tab || code == Key.Escape)
		{
			key.Handled = true;
			key.SuppressKeyPress = true;
		}
	}

	private async ActionResult ChangeModeAsync(Context context, EditMode newMode)
	{
		if (this.editMode == newMode)
		{
			return;
		}
		// The editing state is captured before the mode changes. The context is then updated only
		// when IsEditing actually flips, and EndEdit runs whenever the host ends up not editing.
		bool wasEditing = this.IsEditing;
		this.editMode = newMode;
		if (newMode == EditMode.Idle)
		{
			await ActionHelper.Wait(this.LeaveAsync(context));
		}
		if (wasEditing != this.IsEditing)
		{
			await ActionHelper.Wait(this.Current.UpdateAsync(context));
		}
		if (!this.IsEditing)
		{
			this.EndEdit();
		}
	}

	/// <summary>
	/// Edit state of a single shape's text.
	/// </summary>
	internal class CellFormatInfo : HostContext
	{
		private LayoutInfo sheet;

		internal CellFormatInfo(EditorHost host, Geometry geometry, LayoutInfo sheet, KeyCodes keys, EditMode mode, string text) : base(host, geometry)
		{
			this.sheet = sheet;
			if (text == null)
			{
				// When no text is given, editing starts from the shape's current text.
				text = this.GetShape().TextFrame.Characters.Text;
			}
			base.SetKeys(keys);
			base.SetMode(mode);
			this.SetText(text);
		}

		internal override Color FillColor
		{
			get { return FontConverter.ToColor(this.GetShape().Fill); }
		}

		internal override Color LineColor
		{
			get { return FontConverter.ToColor(this.GetShape().Line); }
		}

		internal override Color FontColor
		{
			get { return FontConverter.ToFontColor(this.GetTextFrame().Characters.Font); }
		}

		internal override ChartLayout GetTextRuns
		{
			get { return ((CharacterRuns)this.GetTextFrame().Characters).GetLayout(); }
		}

		internal HAlign GetHorizontalAlign()
		{
			switch (this.GetTextFrame().HorizontalAlignment)
			{
				// Distributed is shown as Center, and any value not listed here falls back to
				// Left.
				case HAlign.Center:
				case HAlign.Distributed:
					return HAlign.Center;
				case HAlign.Right:
					return HAlign.Right;
				default:
					return HAlign.Left;
			}
		}

		internal VAlign GetVerticalAlign()
		{
			switch (this.GetTextFrame().VerticalAlignment)
			{
				case VAlign.Center:
				case VAlign.Distributed:
					return VAlign.Center;
				case VAlign.Bottom:
					return VAlign.Bottom;
				default:
					return VAlign.Top;
			}
		}

		internal override bool IsEditable
		{
			get
			{
				bool hidden, locked;
				// Only the locked flag affects editability; the hidden flag is ignored.
				this.GetSheet().Host.GetProtection(this.GetShape(), out hidden, out locked);
				return !locked;
			}
		}

		internal IShape GetShape()
		{
			IShapeRange range = this.GetSheet().ShapeRange;
			if (range == null)
			{
				return null;
			}
			return range[0];
		}

		internal LayoutInfo GetSheet()
		{
			return sheet;
		}

		internal ITextFrame GetTextFrame()
		{
			// No null check is made, so this fails when GetShape returns null.
			return this.GetShape().TextFrame;
		}

		internal RenameCommands.TextCommand CreateResult(EditAction action)
		{
			IShape shape = this.GetShape();
			if (shape != null)
			{
				return new RenameCommands.TextCommand(shape, this.Value, action);
			}
			return null;
		}

		internal override void Release()
		{
			base.Release();
			// After Release, GetSheet returns null.
			sheet = null;
		}

		internal async ClipboardResult<int> CountCharactersAsync(Context context)
		{
			Pair<EditContext, SelectionContext> pair = await ActionHelper.WaitFor(this.GetSheet().TrySelectShape(context, this.GetShape()));
			// The result is the pane index of the selection made while selecting the shape.
			return pair.Second.PaneIndex;
		}

		internal async ClipboardResult<CellEditValue> LayoutTextAsync(Context context, bool measure, bool inset)
		{
			// When measure is false, the cleared value is returned with no layout applied.
			this.Value.Clear();
			if (measure)
			{
				ChartTransform layout = this.GetTextLayout();
				try
				{
					Pair<EditContext, SelectionContext> pair = await ActionHelper.WaitFor(this.GetSheet().TrySelectShape(context, this.GetShape()));
					EditContext edit = pair.First;
					SelectionContext selection = pair.Second;
					this.Value.SetPane(selection.PaneIndex);
					if (edit != null)
					{
						HAlign horizontal = this.GetHorizontalAlign();
						VAlign vertical = this.GetVerticalAlign();
						CellRange bounds, clip;
						this.Owner.GetTextBounds(selection, edit, out bounds, out clip);
						int clipLeft = clip.Left;
						int clipTop = clip.Top;
						int clipRight = clip.Right;
						int clipBottom = clip.Bottom;
						int left = bounds.Left;
						int top = bounds.Top;
						// The inset moves the left edge 2 units and the top edge 1 unit inward.
						// For example, bounds of 10,20 to 110,70 give left 12 and top 21, so width
						// is 98 and height is 49.
						if (inset)
						{
							left += 2;
							top++;
						}
						int right = bounds.Right;
						int bottom = bounds.Bottom;
						int width = right - left;
						int height = bottom - top;
						// Value is cleared again here and the pane set once more, after the shape
						// selection has finished, before the wrap width and layout are applied.
						this.Value.Clear();
						this.Value.SetPane(selection.PaneIndex);
						((TextStyle)this.Value).SetWrapWidth((float)width);
						layout.Apply(this.Value);
						// The visible area is the overlap of the text bounds and the clip. The
						// offsets go negative when the text starts left of or above the clip. For
						// example, clip left 50 with text left 12 gives visible left 50 and
						// offsetX -38.
						int visibleLeft = Math.Max(clipLeft, left);
						int visibleTop = Math.Max(clipTop, top);
						int visibleRight = Math.Min(clipRight, right);
						int visibleBottom = Math.Min(clipBottom, bottom);
						int visibleWidth = visibleRight - visibleLeft;
						int visibleHeight = visibleBottom - visibleTop;
						int offsetX = Math.Min(0, left - clipLeft);
						int offsetY = Math.Min(0, top - clipTop);
						this.Value.SetClip(visibleLeft, visibleTop, visibleWidth, visibleHeight);
						this.Value.SetTextBounds(new CellRange(offsetX, offsetY, width, height));
						((TextStyle)this.Value).SetAlignment(horizontal);
						((TextStyle)this.Value).SetAlignment(vertical);
					}
				}
				finally
				{
					// The sheet is redrawn even if selecting the shape throws.
					this.ApplyLayout();
				}
			}
			return this.Value;
		}

		internal ChartTransform GetTextLayout()
		{
			return this.GetSheet().GetAreaBounds();
		}

		internal void ApplyLayout()
		{
			this.GetSheet().Redraw();
		}

		internal override void GetBorders(out TagTable.TagRef[] borders)
		{
			TagTable table;
			// Only the border references are passed back; the tag table is discarded.
			FontConverter.GetBorders(this.GetTextFrame(), out table, out borders);
		}
	}
}
