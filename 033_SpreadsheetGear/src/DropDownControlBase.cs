/*
 * Implements a button-like control that paints a box with a down arrow and opens a drop-down on a
 * mouse press, Enter, Up or Down, together with the drop-down types it hosts. The control asks its
 * subclass for the drop-down once, at construction, and shows it through ShowDropDown. The
 * drop-downs report back through SetDroppedState in their OnOpened and OnClosed, and that flag
 * drives both IsDropped and the painted face. Menu drop-downs rebuild through RebuildMenu and run
 * clicked items through ExecuteAction; the list drop-down hosts one self-sizing list box, and the
 * check-tree menu adds checkable nodes with OK and Cancel buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal abstract class DropDownControlBase : Control
{
	private System.ComponentModel.IContainer components;
	private ToolStripDropDown dropDown;
	private readonly PanelContext cache;
	private readonly IWorksheet worksheet;
	private ViewHost ribbon;
	/// <summary>
	/// Gates OnMouseDown: set by every paint and cleared when the dropped state ends, so a press
	/// arriving after a close but before the repaint does not reopen the drop-down at once.
	/// </summary>
	private bool ribbonMouseDown;
	/// <summary>
	/// Despite its name, this holds the dropped state: it backs IsDropped and changes only through
	/// SetDroppedState.
	/// </summary>
	private bool ribbonMouseOver;

	#region Abstract

	protected abstract bool CanDropDown { get; }

	protected abstract ToolStripDropDown CreateDropDown();

	protected abstract void ShowDropDown();

	#endregion

	#region Constructor

	internal DropDownControlBase(ViewHost ribbon, ISheet sheet)
	{
		this.ribbon = ribbon;
		// Null when the sheet is not a worksheet; TryClose checks for that before using it.
		this.worksheet = sheet as IWorksheet;
		this.cache = PanelContext.ᜀ(sheet.WorkbookSet);
		this.components = new System.ComponentModel.Container();
		// CreateDropDown is virtual and runs inside this base constructor, before any subclass
		// constructor body, so an override must not depend on fields that body sets; the owner,
		// worksheet and cache fields are already assigned above.
		this.dropDown = CreateDropDown();
		this.ribbonMouseOver = false;

		// All drawing goes to a back buffer in OnPaint and the background pass is empty, so the
		// control is painted in one step; FixedHeight keeps the height fixed when the control is
		// auto-scaled.
		DoubleBuffered = true;
		SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		SetStyle(ControlStyles.UserPaint, true);
		SetStyle(ControlStyles.ResizeRedraw, true);
		SetStyle(ControlStyles.FixedHeight, true);
	}

	#endregion

	#region Properties

	#region DropDown

	internal ToolStripDropDown DropDown
	{
		get { return dropDown; }
	}

	#endregion

	#region SetDropped

	internal void SetDropped(bool value)
	{
		// When the requested state already matches, nothing happens, so repeated calls have no
		// effect.
		if (IsDropped != value)
		{
			if (value)
			{
				ShowDropDown();
				return;
			}
			// Focus returns to this control before the drop-down closes; for the drop-down types
			// below, OnClosed then calls SetDroppedState(false).
			Focus();
			dropDown.Close(ToolStripDropDownCloseReason.ItemClicked);
		}
	}

	#endregion

	#region Commands

	protected CommandManager Commands
	{
		get { return this.Cache.lre(); }
	}

	#endregion

	#region IsDropped

	protected bool IsDropped
	{
		get { return ribbonMouseOver; }
	}

	/// <summary>
	/// Called by the drop-downs when they open or close. Leaving the dropped state also clears the
	/// mouse-down gate, and the Invalidate repaint sets it again while redrawing the normal face.
	/// </summary>
	protected void SetDroppedState(bool value)
	{
		if (ribbonMouseOver != value)
		{
			ribbonMouseOver = value;
			if (!ribbonMouseOver)
				ribbonMouseDown = false;
			Invalidate();
		}
	}

	#endregion

	#region Owner

	protected ViewHost Owner
	{
		get { return ribbon; }
	}

	#endregion

	#region Presenter

	protected IWorkbookApplication Presenter
	{
		get { return this.Owner.kze(); }
	}

	#endregion

	#region Worksheet

	protected IWorksheet Worksheet
	{
		get { return worksheet; }
	}

	#endregion

	#region Cache

	protected PanelContext Cache
	{
		get { return cache; }
	}

	#endregion

	#endregion

	#region Methods

	#region Dispose

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null)
				components.Dispose();
		}
		base.Dispose(disposing);
	}

	#endregion

	#region TryClose

	/// <summary>
	/// Returns true only when a worksheet is present, is not disposed and passes the presenter
	/// check; only then does the cache call below run, and RebuildMenu pairs it with FlushCache
	/// afterwards.
	/// </summary>
	protected virtual bool TryClose()
	{
		if (Worksheet != null && !Worksheet.IsDisposed && Presenter.ᜀ(Worksheet))
		{
			Cache.lru();
			return true;
		}
		return false;
	}

	#endregion

	#region FlushCache

	protected void FlushCache()
	{
		this.Cache.lrv();
	}

	#endregion

	#region Input

	/// <summary>
	/// Enter, Up and Down are claimed as input keys so they reach OnKeyDown instead of being used
	/// for dialog navigation; modifiers are masked off first, so Shift+Down counts as Down.
	/// </summary>
	protected override bool IsInputKey(Keys key)
	{
		switch (key & Keys.KeyCode)
		{
			case Keys.Return:
			case Keys.Up:
			case Keys.Down:
			{
				return true;
			}
		}
		return base.IsInputKey(key);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		// A disabled control leaves every key unhandled.
		if (!Enabled)
		{
			e.Handled = false;
			return;
		}

		e.Handled = true;
		switch (e.KeyCode)
		{
			case Keys.Return:
			case Keys.Up:
			case Keys.Down:
			{
				SetDropped(true);
				break;
			}
			default:
			{
				e.Handled = false;
				break;
			}
		}
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		// Opening by mouse also needs the subclass to allow it and the gate that OnPaint sets.
		if (Enabled && CanDropDown && ribbonMouseDown)
		{
			SetDropped(true);
		}
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics g = e.Graphics;
		Rectangle bounds = this.ClientRectangle;

		DrawContent(g, bounds);
		ribbonMouseDown = true;
	}

	protected override void OnPaintBackground(PaintEventArgs pe)
	{
	}

	#endregion

	protected virtual void DrawContent(Graphics graphics, Rectangle bounds)
	{
		// One pixel comes off width and height because DrawRectangle covers Width+1 by Height+1
		// pixels, so the border would otherwise fall outside the client area.
		Rectangle rect = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);

		if (IsDropped)
			ContextMenuHelper.ᜀ(graphics, rect);
		else
		{
			graphics.FillRectangle(SystemBrushes.ButtonFace, rect);
			graphics.DrawRectangle(SystemPens.ControlDark, rect);
		}

		Rectangle triangleRect = bounds;
		Brush textBrush = new SolidBrush(SystemColors.ControlText);
		// A triangle in unit coordinates around the origin, one wide and half high, with its apex
		// at the bottom because y grows downward; the helper call gets it with the full client
		// bounds before it is filled.
		PointF[] points = new PointF[3] {
			new PointF(-0.5F, -0.25F), new PointF(0.5F, -0.25F), new PointF(0, 0.25F)
		};
		System.Drawing.Drawing2D.GraphicsPath arrow = new System.Drawing.Drawing2D.GraphicsPath();
		arrow.AddPolygon(points);
		try
		{
			GdiConverter.ᜀ(arrow, triangleRect, 0.0F, false, false);
			graphics.FillPath(textBrush, arrow);
		}
		finally
		{
			textBrush.Dispose();
			arrow.Dispose();
		}
	}

	#endregion

	#region CheckTreeMenu

	/// <summary>
	/// Menu drop-down with a checkbox tree and an OK/Cancel panel; InitializeItems creates the
	/// controls, AddCustomItems places them, and OK runs ExecuteAction with the OK button as the
	/// item.
	/// </summary>
	internal abstract class CheckTreeMenu : MenuDropDownBase
	{
		private TreeView treeView;
		private UserControl panel;
		private NameableButton btnOK;
		private NameableButton btnCancel;
		/// <summary>
		/// Backs IsCheckSuppressed; when set, OnPaint draws a check mark in the renderer's check
		/// area beside the tree.
		/// </summary>
		private bool mouseFlag;
		/// <summary>
		/// Records that the current press expanded or collapsed a node, so NodeMouseClick must not
		/// toggle it.
		/// </summary>
		private bool mouseClick;
		/// <summary>
		/// Set by every mouse press in the tree; while set, BeforeCheck cancels checkbox changes.
		/// </summary>
		private bool topLevelClick;
		/// <summary>
		/// Guards treeView_AfterCheck against re-entry.
		/// </summary>
		private bool updatingChecks;

		internal CheckTreeMenu(DropDownControlBase ribbon) : base(ribbon) { }

		protected bool IsCheckSuppressed { get { return mouseFlag; } }

		protected void SetCheckSuppressed(bool value) { mouseFlag = value; }

		internal TreeView GetCheckTree()
		{
			return treeView;
		}

		virtual
		internal void AddCustomItems()
		{
			Items.Add(new ToolStripSeparator());
			Items.Add(new ToolStripControlHost(treeView));
			Items.Add(new ToolStripSeparator());
			Items.Add(new ToolStripControlHost(panel));
		}

		internal ITreeNode CreateItem(object tag, string name, bool isChecked)
		{
			// Name and Text both take the given name; the tag carries the caller's object.
			return new DefaultCheckTreeNode() { Checked = isChecked, Name = name, Text = name, Tag = tag };
		}

		/// <summary>
		/// Runs from the MenuDropDownBase constructor, so the controls exist before any layout or
		/// paint; base.InitializeItems runs last to set the background and renderer.
		/// </summary>
		override protected void InitializeItems()
		{
			this.treeView = new TreeView();
			this.panel = new UserControl();
			this.btnOK = new NameableButton();
			this.btnCancel = new NameableButton();

			this.treeView.BorderStyle = BorderStyle.None;
			this.treeView.CheckBoxes = true;
			this.treeView.AfterCheck += new TreeViewEventHandler(treeView_AfterCheck);
			this.treeView.BeforeCheck += new TreeViewCancelEventHandler(treeView_BeforeCheck);
			this.treeView.MouseDown += new MouseEventHandler(treeView_MouseDown);
			this.treeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(treeView_NodeMouseClick);
			this.treeView.AfterCollapse += new TreeViewEventHandler(treeView_AfterCollapse);
			this.treeView.AfterExpand += new TreeViewEventHandler(treeView_AfterExpand);

			this.btnOK.Name = "buttonOK";
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(btnOK_Click);

			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(btnCancel_Click);

			this.panel.Controls.Add(btnOK);
			this.panel.Controls.Add(btnCancel);
			base.InitializeItems();
		}

		/// <summary>
		/// Buttons are right-aligned in a panel as wide as the wider of the 200-pixel tree and both
		/// buttons plus a 5-pixel gap. With two 75-pixel buttons the total is 155, the panel is
		/// 200, OK sits at 45 and Cancel at 125.
		/// </summary>
		override protected void ApplyLayout()
		{
			const int hPadding = 5;
			const int treeViewWidth = 200;
			const int treeViewHeight = 200;
			int okWidth = btnOK.Width;
			int cancelWidth = btnCancel.Width;
			int totalWidth = okWidth + hPadding + cancelWidth;
			int maxWidth = Math.Max(totalWidth, treeViewWidth);
			int totalHeight = btnOK.Height;

			treeView.Width = treeViewWidth;
			treeView.Height = treeViewHeight;
			panel.Width = maxWidth;
			panel.Height = totalHeight;

			btnOK.Left = maxWidth - totalWidth;
			btnCancel.Left = maxWidth - cancelWidth;
			base.ApplyLayout();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics graphics = e.Graphics;

			// Vertical lines are drawn 2 pixels left of the panel's left and right edges, spanning
			// the tree's height.
			int panelL = panel.Left - 2;
			int panelR = panel.Right - 2;
			int treeT = treeView.Top;
			int treeB = treeView.Bottom;

			graphics.DrawLine(SystemPens.ControlDark, panelL, treeT, panelL, treeB);
			graphics.DrawLine(SystemPens.ControlDark, panelR, treeT, panelR, treeB);

			// The check is two 2-pixel strokes meeting at (x, y+3), a short one from (x-3, y) and
			// a long one from (x+6, y-3), centred in the renderer's check rectangle after it is
			// moved to the tree's top; the edge variables are reused as stroke endpoints.
			if (IsCheckSuppressed)
			{
				Rectangle checkRect = ((MenuRenderer)Renderer).ᜀ();
				checkRect.Y = treeT;
				ContextMenuHelper.ᜀ(graphics, checkRect);
				using (Pen pen = new Pen(Color.Black, 2F))
				{
					int x = (checkRect.Left + checkRect.Right) / 2;
					int y = (checkRect.Top + checkRect.Bottom) / 2;

					panelL = x - 3;
					treeT = y;
					panelR = x;
					treeB = y + 3;
					graphics.DrawLine(pen, panelL, treeT, panelR, treeB);

					panelL = x + 6;
					treeT = y - 3;
					graphics.DrawLine(pen, panelL, treeT, panelR, treeB);
				}
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			bool flag = false;
			// Enter on OK or in the tree confirms and Enter on Cancel cancels; other keys, or
			// Enter elsewhere, go to the base handling.
			if (keyData == Keys.Return)
			{
				if (btnOK.Focused || treeView.Focused)
				{
					btnOK_Click(btnOK, EventArgs.Empty);
					flag = true;
				}
				if (btnCancel.Focused)
				{
					btnCancel_Click(btnCancel, EventArgs.Empty);
					flag = true;
				}
			}
			return flag || base.ProcessDialogKey(keyData);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// The owner closes before the action runs, and the sender is what ExecuteAction passes
			// on as the item.
			CloseOwner();
			ExecuteAction(sender);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			CloseOwner();
		}

		private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Skipped while RebuildMenu repopulates the tree, and while this handler's own helper
			// calls run, since a change to Checked on another node raises AfterCheck again.
			if (IsRefreshing || updatingChecks)
				return;
			updatingChecks = true;

			ITreeNode item = e.Node as ITreeNode;
			CollectionHelper.ᜃ(item);
			CollectionHelper.ᜀ(item);

			updatingChecks = false;
		}

		private void treeView_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			if (topLevelClick)
				mouseClick = true;
		}

		private void treeView_AfterExpand(object sender, TreeViewEventArgs e)
		{
			if (topLevelClick)
				mouseClick = true;
		}

		private void treeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// A checkbox change during a mouse press is cancelled, so the tree's own checkbox
			// toggle never applies; NodeMouseClick clears topLevelClick and toggles the node
			// itself.
			if (topLevelClick)
				e.Cancel = true;
		}

		private void treeView_MouseDown(object sender, MouseEventArgs e)
		{
			topLevelClick = true;
			mouseClick = false;
		}

		private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Example: a click on a node's text raises no expand or collapse, so mouseClick stays
			// false and the node toggles; a click on the plus sign expands the node, sets
			// mouseClick and leaves Checked as it was. Either way the clicked node becomes
			// selected.
			if (!mouseClick)
			{
				topLevelClick = false;
				e.Node.Checked = !e.Node.Checked;
			}

			if (treeView.SelectedNode != e.Node)
				treeView.SelectedNode = e.Node;

			mouseClick = false;
		}
	}

	#endregion

	#region ListDropDownBase

	/// <summary>
	/// Drop-down holding a single borderless list box with no margin or padding around its host.
	/// </summary>
	internal abstract class ListDropDownBase : ToolStripDropDown
	{
		private DropDownControlBase ribbon;
		private DropDownListBox listBox;

		internal ListDropDownBase(DropDownControlBase ribbon)
		{
			this.ribbon = ribbon;
			SuspendLayout();
			BuildItems();
			ResumeLayout();
		}

		internal DropDownControlBase Owner { get { return ribbon; } }
		internal DropDownListBox Content { get { return listBox; } }
		protected void CloseOwner() { Owner.SetDropped(false); }

		protected void BuildItems()
		{
			BackColor = ProfessionalColors.ToolStripDropDownBackground;
			Padding = new Padding(1, 1, 1, 1);
			listBox = new DropDownListBox(this);
			listBox.BorderStyle = BorderStyle.None;
			ToolStripControlHost host = new ToolStripControlHost(listBox);
			host.Margin = new Padding(0, 0, 0, 0);
			host.Padding = new Padding(0, 0, 0, 0);
			Items.Add(host);
		}

		protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
		{
			base.OnClosed(e);
			Owner.SetDroppedState(false);
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			listBox.Focus();
			Owner.SetDroppedState(true);
		}

		/// <summary>
		/// Up or Down closes the drop-down before dialog handling; while Alt is held the key is
		/// reported as handled and does not reach the base.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			bool altPressed = (Control.ModifierKeys & Keys.Alt) != 0;
			Keys key = keyData & Keys.KeyCode;
			if (key == Keys.Up || key == Keys.Down)
			{
				CloseOwner();
			}
			return altPressed || base.ProcessDialogKey(keyData);
		}

		internal class DropDownListBox : ListBox
		{
			private ListDropDownBase owner;
			private int visibleRows;
			private int minimumWidth;
			/// <summary>
			/// Dirty flag: set when the items, visible rows or minimum width change, and cleared
			/// when GetPreferredSize recomputes cachedListSize.
			/// </summary>
			private bool listBoxSizeChanged;

			private System.Drawing.Size cachedListSize;
			/// <summary>
			/// Also the lowest width GetPreferredSize returns.
			/// </summary>
			private const int defaultWidth = 64;

			internal DropDownListBox(ListDropDownBase owner)
				: base()
			{
				this.owner = owner;
				visibleRows = 8;
				minimumWidth = defaultWidth;
			}

			internal int GetMaxWidth() { return minimumWidth; }
			internal void SetMaxWidth(int value)
			{
				if (minimumWidth != value)
				{
					minimumWidth = value;
					listBoxSizeChanged = true;
				}
			}

			internal int GetVisibleItemCount() { return visibleRows; }
			internal void SetVisibleItemCount(int value)
			{
				if (visibleRows != value)
				{
					visibleRows = value;
					listBoxSizeChanged = true;
				}
			}

			internal void SetItems(string[] list)
			{
				ObjectCollection items = Items;
				// Items are replaced only when the helper comparison with the current items
				// returns false; otherwise the items and the size cache stay as they are.
				if (!CollectionHelper.ᜀ(list, items))
				{
					BeginUpdate();
					items.Clear();
					items.AddRange(list);
					listBoxSizeChanged = true;
					EndUpdate();
				}
			}

			internal void RefreshLayout()
			{
				// The owning drop-down is laid out again only after a size input changed, so it
				// can pick up the new preferred size.
				if (listBoxSizeChanged)
					owner.PerformLayout();
			}

			public override Size GetPreferredSize(Size proposedSize)
			{
				// proposedSize is ignored; the cached size is returned until a size input changes.
				if (listBoxSizeChanged)
				{
					using (Graphics graphics = CreateGraphics())
					{
						List<string> list = new List<string>();
						ObjectCollection items = Items;
						int count = items.Count;
						for (int i = 0; i < count; i++)
							list.Add(items[i].ToString());
						// Width is the measured text plus padding, plus a scroll bar when there
						// are more items than visible rows, capped at 320, then raised to at least
						// minimumWidth - 2 and at least 64. With the default minimum, a 400-pixel
						// result becomes 320 and a 30-pixel one becomes 64.
						int width = ContextMenuHelper.ᜀ(graphics, Font, list, count);
						width += ContextMenuHelper.DefaultListBoxPadding;
						if (count > GetVisibleItemCount())
							width += ContextMenuHelper.DefaultScrollBarWidth;
						int maxWidth = Math.Min(width, 320);
						int actualWidth = Math.Max(minimumWidth - 2, maxWidth);
						actualWidth = Math.Max(actualWidth, defaultWidth);
						// Shows up to visibleRows items and never less than one row: with 8 rows
						// and ItemHeight 13, 3 items give 39, 20 items give 104 and an empty list
						// gives 13.
						int height = Math.Max(Math.Min(count, GetVisibleItemCount()), 1) * ItemHeight;
						cachedListSize = new Size(actualWidth, height);
					}
					listBoxSizeChanged = false;
				}
				return cachedListSize;
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);
				Keys key = e.KeyCode;
				if (key == Keys.Return)
				{
					owner.CloseOwner();
				}
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				// Any mouse release in the list closes the drop-down.
				owner.CloseOwner();
			}
		}
	}

	#endregion

	#region MenuDropDownBase

	internal abstract class MenuDropDownBase : ToolStripDropDownMenu
	{
		private DropDownControlBase ribbon;
		private bool ribbonLoading;

		internal MenuDropDownBase(DropDownControlBase ribbon)
		{
			this.ribbon = ribbon;
			SuspendLayout();
			// InitializeItems is virtual and runs here, before any subclass constructor body.
			InitializeItems();
			ResumeLayout();
		}

		internal DropDownControlBase Owner { get { return ribbon; } }

		internal void RebuildMenu()
		{
			// Raising the refreshing flag makes check handlers ignore changes made while items are
			// rebuilt.
			ribbonLoading = true;
			SuspendLayout();

			bool ribbonStatus = false;

			try
			{
				// ApplyLayout runs only when TryClose succeeds; an exception goes to the cache
				// call instead of propagating.
				ribbonStatus = TryCloseOwner();
				if (ribbonStatus)
					ApplyLayout();
			}
			catch (Exception ex)
			{
				Cache.ᜀ(ex);
			}
			finally
			{
				ribbonLoading = false;
				// FlushCache runs only after a successful TryClose, keeping the two cache calls
				// paired, and the flag is cleared even when an exception was caught.
				if (ribbonStatus)
					FlushOwnerCache();
				ResumeLayout();
			}
		}

		internal IToolItem CreateMenuItem(ItemDesign design, ItemFlags flags, string name, string text)
		{
			CheckableMenuItem item = new CheckableMenuItem();
			item.Name = name;
			item.Text = text;
			// Clickable items run ExecuteAction on click; Checked, Bold and Disabled designs get
			// the Paint hook to DrawItem, Disabled items are also disabled, and other designs get
			// neither.
			bool mtFlag = (flags & ItemFlags.Clickable) != 0;
			bool tpFlag = false;
			switch (design)
			{
				case ItemDesign.Checked:
				case ItemDesign.Bold:
				{
					tpFlag = true;
					break;
				}
				case ItemDesign.Disabled:
				{
					item.Enabled = false;
					tpFlag = true;
					break;
				}
			}
			if (mtFlag)
				item.Click += new EventHandler(OnItemClick);
			if (tpFlag)
				item.Paint += new PaintEventHandler(OnItemPaint);
			return item;
		}

		internal IToolItem CreateSeparator()
		{
			return new SeparatorMenuItem();
		}

		protected CommandManager Commands { get { return Owner.Commands; } }
		protected bool IsRefreshing { get { return ribbonLoading; } }
		protected PanelContext Cache { get { return Owner.Cache; } }
		protected IWorkbookSet WorkbookSet { get { return Cache.lrr(); } }
		protected IWorksheet Worksheet { get { return Owner.Worksheet; } }

		protected bool ExecuteCommand(Command command) { return Commands.Execute(command); }
		protected bool TryCloseOwner() { return Owner.TryClose(); }
		protected void FlushOwnerCache() { Owner.FlushCache(); }
		protected void CloseOwner() { Owner.SetDropped(false); }

		virtual protected void InitializeItems()
		{
			BackColor = ProfessionalColors.ToolStripDropDownBackground;
			Renderer = new MenuRenderer();
		}

		virtual protected void ApplyLayout() { }

		/// <summary>
		/// Entries that are not menu items are skipped; an empty array returns false.
		/// </summary>
		protected bool AnyItemChecked(ToolStripItem[] items)
		{
			for (int i = 0; i < items.Length; i++)
			{
				ToolStripMenuItem item = items[i] as ToolStripMenuItem;
				if (item != null && item.Checked)
					return true;
			}
			return false;
		}

		protected void OnItemClick(object sender, EventArgs e)
		{
			ExecuteAction(sender);
		}

		protected void OnItemPaint(object sender, PaintEventArgs e)
		{
			DrawItem(e.Graphics, sender as ToolStripMenuItem);
		}

		protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
		{
			base.OnClosed(e);
			Owner.SetDroppedState(false);
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			Owner.SetDroppedState(true);
		}

		virtual protected void DrawItem(Graphics graphics, ToolStripMenuItem ribbonItem) { }

		protected void ExecuteAction(object ribbonItem)
		{
			// The delegate captures the item and is handed to the cache call with the presenter
			// and the MenuCommand kind; it returns GetDefaultResult, and the cache call's result
			// goes to the ActionHelper call.
			ActionHelper.ᜀ(Cache.ᜀ(Owner.Presenter, Context.OperationKind.MenuCommand,
				delegate(Context context)
				{
					return GetDefaultResult(context, ribbonItem);
				}));
		}

		/// <summary>
		/// Subclasses override this to supply the result for the clicked item.
		/// </summary>
		virtual protected ActionResult GetDefaultResult(Context context, object ribbonItem)
		{
			return ActionHelper.jtl;
		}
	}

	#endregion
}
