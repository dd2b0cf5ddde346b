/*
 * Runs an explorer-style window that pairs a tree of ExplorerNode items with a main panel showing
 * the view of the selected node. A selection made by mouse, keyboard, drag or a pending
 * ActivationInfo reaches UpdateMainPanel, which swaps in the view the node creates. Expand,
 * collapse and select events recapture a TreeViewState that the IDialog settings methods save and
 * load, and InitialActivate reapplies it. SetUpdatesSuspended defers panel changes until
 * ResumeUpdates, and most event handlers bracket their work with BeginUiLock/EndUiLock. Subclasses
 * supply the actual controls through virtual properties that return null here.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

namespace RENNOTIA.Windows.Forms
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ExplorerBase : Form, IManagedWindow, IDialog
	{
		/// <summary>
		/// Source of the CommandManager, DialogManager and WorkbookSet used below; only the
		/// internal constructor assigns it.
		/// </summary>
		UiContext x_uiManager;
		/// <summary>
		/// Passed to every node's CreateView and disposed together with the form.
		/// </summary>
		NodeHost contextMenuManager;
		/// <summary>
		/// Pending activation request, consumed once by InitialActivate, which then clears it.
		/// </summary>
		ActivationInfo x_activateInfo;
		/// <summary>
		/// Name of a control to focus inside the current panel; ControlFocus clears it after a
		/// single attempt.
		/// </summary>
		string x_activateProc;
		/// <summary>
		/// While true, UpdateMainPanel and RefreshSelectedNode return early and the TreeView is
		/// inside BeginUpdate.
		/// </summary>
		bool x_selectedNodeLocked;
		/// <summary>
		/// Selection as it was before the latest write through the SelectedNode setter;
		/// TreeView_BeforeLabelEdit compares it to block an edit on the click that changed the
		/// selection.
		/// </summary>
		ExplorerNode previouslySelectedNode;
		/// <summary>
		/// Last captured or loaded tree layout; saved into settings and reapplied by
		/// ApplyPendingTreeState.
		/// </summary>
		TreeViewState x_treeViewState;
		bool x_refreshState;
		ExplorerNode draggedNode;
		ExplorerNode previousDropNode;
		/// <summary>
		/// False only while BeginNodeEdit runs, so edits started from code skip the
		/// selection-change check.
		/// </summary>
		bool validateLabelEdit = true;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public ExplorerBase() {}

		/// <summary>
		/// The context must be created first because DialogManager is read from it.
		/// </summary>
		internal ExplorerBase(IWorkbookSet workbookSet)
		{
			x_uiManager = UiContext.Create(workbookSet);
			DialogManager.LoadSettingsAndActivateAsNecessary(this);
			contextMenuManager = new NodeHost(x_uiManager);
		}

		/// <summary>
		/// Escape closes the form; Delete, while the tree has focus, activates the selected node if
		/// it allows both selection and activation.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			bool processed = false;
			switch (keyData)
			{
				case Keys.Escape:
					Close();
					processed = true;
					break;
				case Keys.Delete:
					if (TreeView.Focused)
					{
						ExplorerNode selNode = SelectedNode;
						if (selNode != null)
						{
							BeginUiLock();
							try
							{
								if (selNode.CanSelect() && selNode.CanActivate())
								{
									selNode.OnActivated();
									processed = true;
								}
							}
							finally
							{
								EndUiLock();								
							}
						}
					}
					break;
			}
			// A key handled here returns true without reaching the base handler.
			return processed || base.ProcessDialogKey(keyData);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				contextMenuManager.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns true only when activation info was pending. The target is resolved this way: an
		/// ExplorerNode is used as is, a string is matched against node names, and any other object
		/// is matched through FindNodeByTag.
		/// </summary>
		bool InitialActivate(bool foreground)
		{
			if (x_activateInfo != null)
			{
				ExplorerNode activateNode = null;
				object activateObject = x_activateInfo.ActivateObject;
				bool expand = x_activateInfo.Expand;
				bool startNameEdit = x_activateInfo.StartNameEdit;
				string focusControlName =  x_activateInfo.FocusControlName;

				if (activateObject is ExplorerNode)
					activateNode = (ExplorerNode)activateObject;
				else if (activateObject is string)
					activateNode = FindArbitraryNode(TreeView.Nodes, (string)activateObject);
				else if (activateObject != null)
					activateNode = FindNode(TreeView.Nodes, activateObject);

				TreeViewState tvState = (TreeViewState)x_activateInfo.TreeViewState;
				if (tvState != null)
				{
					tvState.ApplyTo(TreeView);
					// When TryActivateObjectFirst is false, the selection saved in the tree state
					// overrides the requested target, and expansion is then skipped.
					if (x_activateInfo.TryActivateObjectFirst == false && tvState.SelectedObject != null)
					{
						activateNode = (ExplorerNode)tvState.SelectedObject;
						expand = false;
					}
				}

				if (activateNode != null)
				{
					// A target that has a parent node is replaced by that parent, so the parent is
					// what gets selected.
					ExplorerNode m = activateNode.GetParentNode();
					if (m != null)
						activateNode = m;
					this.SelectedNode = activateNode;
					if (expand)
						activateNode.Expand();
					activateNode.EnsureVisible();
					if (startNameEdit)
					{
						BeginNodeEdit(activateNode);
					}
				}

				// Stored even when not in the foreground, so Form_Shown can apply the focus later
				// through ControlFocus.
				x_activateProc = focusControlName;
				if (foreground)
					ControlFocus();
				// Cleared so the same request is never applied twice.
				x_activateInfo = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Searches the current panel's control tree recursively and focuses a match only when
		/// exactly one control has the name; the name is cleared even when there is no panel.
		/// </summary>
		void ControlFocus()
		{
			if (x_activateProc != null)
			{
				ConditionPanelBase foreground = CurrentPanel;
				if (foreground != null)
				{
					Control[] c = foreground.Controls.Find(x_activateProc, true);
					if (c != null && c.Length == 1)
						c[0].Focus();
				}
				x_activateProc = null;
			}
		}

		/// <summary>
		/// Depth-first pre-order search: each node is asked FindNodeByTag before its children are
		/// searched, and the first match wins.
		/// </summary>
		ExplorerNode FindNode(TreeNodeCollection nodes, object activateObject)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				ExplorerNode n = (ExplorerNode)nodes[i];
				ExplorerNode found = n.FindNodeByTag(activateObject);
				if (found != null)
					return found;
				found = FindNode(n.Nodes, activateObject);
				if (found != null)
					return found;
			}
			return null;
		}
		/// <summary>
		/// Matches node names with an ordinal, case-sensitive comparison, depth-first, and returns
		/// the first hit.
		/// </summary>
		ExplorerNode FindArbitraryNode(TreeNodeCollection nodes, string activateObject)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				ExplorerNode n = (ExplorerNode)nodes[i];
				if (string.Equals(n.Name, activateObject))
					return n;
				n = FindArbitraryNode(n.Nodes, activateObject);
				if (n != null)
					return n;
			}
			return null;
		}

		/// <summary>
		/// With clientCoord true, x and y are treated as screen coordinates and converted, which is
		/// what drag events supply; mouse events already give client coordinates and pass false.
		/// </summary>
		ExplorerNode GetNode(int x, int y, bool clientCoord)
		{
			if (clientCoord)
			{
				Point pt = TreeView.PointToClient(new Point(x, y));
				return (ExplorerNode)TreeView.GetNodeAt(pt);
			}
			else
				return (ExplorerNode)TreeView.GetNodeAt(x, y);
		}

		/// <summary>
		/// on = true restores the TreeView's default colors, because Empty means inherit; false
		/// paints the highlight colors that mark a drop target.
		/// </summary>
		void SetNodeColors(ExplorerNode treeNode, bool on)
		{
			if (treeNode != null)
			{
				if (on)
				{
					treeNode.BackColor = Color.Empty;
					treeNode.ForeColor = Color.Empty;
				}
				else
				{
					treeNode.BackColor = SystemColors.Highlight;
					treeNode.ForeColor = SystemColors.HighlightText;
				}
			}
		}

		/// <summary>
		/// Queues an asynchronous job; the local function captures treeNode, so the node's tag is
		/// read when the job runs, not when it is queued.
		/// </summary>
		internal void ScheduleNodeUpdate(ExplorerNode treeNode)
		{
			// Local function for delegate.
			void StartEdit(UiJob job)
			{
				UIManager.Execute(job, this, treeNode.GetNodeTag());
			}

			UIManager.Complete(UiJob.OperationKind.Async, StartEdit);
		}

		/// <summary>
		/// Asks the selected node for its view and replaces the panel contents only when a
		/// different instance comes back. The application's ready state is sampled before the swap.
		/// The refresh trigger is sent even when the panel is unchanged.
		/// </summary>
		void UpdateMainPanel()
		{
			if (x_selectedNodeLocked)
				return;
			BeginUiLock();
			try
			{
				IWorkbookApplication application = UIManager.GetWorkbookApplication();
				bool wasReady = application != null && ((IControlState)application).IsReady();
				ExplorerNode selectedNode = SelectedNode;
				ConditionPanelBase oldMainPanel = CurrentPanel;
				ConditionPanelBase newMainPanel = selectedNode.CreateView(contextMenuManager);
				bool mainPanelChanged = oldMainPanel != newMainPanel;
				if (mainPanelChanged)
				{
					MainPanel.Controls.Clear();
					if (newMainPanel != null)
					{
						// A panel that is not fill-docked is set to Fill and laid out once inside
						// a throwaway Panel that has MainPanel's size, margin and padding. It is
						// then detached and the temporary panel disposed before the real add.
						if (newMainPanel.Dock != DockStyle.Fill)
						{
							newMainPanel.Dock = DockStyle.Fill;
							Panel parent = new Panel();
							parent.Margin = MainPanel.Margin;
							parent.Padding = MainPanel.Padding;
							parent.Size = MainPanel.Size;
							parent.Controls.Add(newMainPanel);
							parent.PerformLayout();
							parent.Controls.Remove(newMainPanel);
							parent.Controls.Clear();
							parent.Dispose();
						}
						MainPanel.Controls.Add(newMainPanel);
						// The panel's default control becomes the form's AcceptButton, so Enter
						// triggers it.
						AcceptButton = newMainPanel.GetDefaultControl();
					}
				}

				// Resets the application only if it was ready before the swap and is no longer
				// ready afterwards.
				if (wasReady && !((IControlState)application).IsReady())
					((IControlState)application).Reset();

				ContextMenuHelper.SendTrigger(UIManager, newMainPanel, new CloseArgs(null, HelpIconKind.Refresh));
			}
			finally
			{
				EndUiLock();
			}
		}

		internal void CollapseSelected()
		{
			// BeginUpdate/EndUpdate keep the tree from repainting for every affected node.
			TreeView.BeginUpdate();
			SelectedNode.Collapse();
			TreeView.EndUpdate();
		}

		internal void ExpandSelected()
		{
			TreeView.BeginUpdate();
			SelectedNode.ExpandAll();
			SelectedNode.EnsureVisible();
			TreeView.EndUpdate();
		}

		internal bool ExecuteCommand(Command command) => CommandManager.Execute(command);

		/// <summary>
		/// Reattaches the current panel to the selected node; does nothing while updates are
		/// suspended or when either one is missing.
		/// </summary>
		internal void RefreshSelectedNode()
		{
			if (x_selectedNodeLocked)
				return;
			ExplorerNode treeNode = SelectedNode;
			ConditionPanelBase currentPanelValue = CurrentPanel;
			if (treeNode != null && currentPanelValue != null)
				treeNode.AttachView(currentPanelValue);
		}

		internal void SetUpdatesSuspended(bool mutate)
		{
			// The assignment inside the condition stores mutate; BeginUpdate runs only for true,
			// and passing false clears the flag without calling EndUpdate.
			if (x_selectedNodeLocked = mutate)
				TreeView.BeginUpdate();
		}

		/// <summary>
		/// Acts only when suspended: it ends the tree update, then prefers a pending activation and
		/// otherwise rebuilds the panel from the current selection.
		/// </summary>
		internal void ResumeUpdates()
		{
			if (x_selectedNodeLocked)
			{
				x_selectedNodeLocked = false;
				TreeView.EndUpdate();
				if (!InitialActivate(true))
					UpdateMainPanel();
			}
		}

		/// <summary>
		/// Returns the currently active object and wait info for this ExplorerBase.
		/// </summary>
		internal ActivationInfo ActivateInfo
		{
			get => x_activateInfo;
			set => x_activateInfo = value;
		}

		/// <summary>
		/// Returns the current panel (or null if none).
		/// </summary>
		internal ConditionPanelBase CurrentPanel => MainPanel.Controls.Count > 0 ? (ConditionPanelBase)MainPanel.Controls[0] : null;

		/// <summary>
		/// Returns the current panel type (or None if none).
		/// </summary>
		internal ZoomLevel CurrentPanelType
		{
			get
			{
				ConditionPanelBase panel = CurrentPanel;
				return panel == null ? ZoomLevel.None : panel.PanelType;
			}
		}
		
		/// <summary>
		/// Returns or sets the currently selected ExplorerNode within the TreeView.
		/// </summary>
		internal ExplorerNode SelectedNode
		{
			get => (ExplorerNode)TreeView.SelectedNode;

			set
			{
				// Records the old selection before changing it, for the label-edit check.
				previouslySelectedNode = SelectedNode;
				TreeView.SelectedNode = value;
			}
		}

		/// <summary>
		/// Returns the object asociated with the current selected ExplorerNode
		/// within the TreeView or null if none is selected.
		/// </summary>
		internal object SelectedObject
		{
			get
			{
				ExplorerNode treeNode = SelectedNode;
				return treeNode != null ? treeNode.GetNodeTag() : null;
			}
		}
		internal bool HasNodes => TreeView.Nodes.Count > 0;
		/// <summary>
		/// The base versions return null, yet the members above dereference TreeView, MainPanel,
		/// SplitContainer and StatusLabel, so a usable subclass overrides them.
		/// </summary>
		internal virtual System.Windows.Forms.Panel MainPanel => null;
		internal virtual System.Windows.Forms.SplitContainer SplitContainer => null;
		internal virtual System.Windows.Forms.ToolStripStatusLabel StatusLabel => null;
		internal virtual System.Windows.Forms.TreeView TreeView => null;

		internal virtual void OnStateChange(StateChangeArgs e)
		{
		}

		/// <summary>
		/// Text comes from the event, then from the panel's GetStatus, then falls back to "Ready".
		/// A sender that is neither the current panel nor inside it also gets "Ready".
		/// </summary>
		internal virtual void OnStatusInfoChange(object sender, CloseArgs e)
		{
			if (StatusLabel != null)
			{
				string text = null;
				ConditionPanelBase p = CurrentPanel;
				if (p != null && (sender == p || (sender is Control c && p.Contains(c))))
				{
					text = e.StatusBarText;
					if (text == null)
						text = p.GetStatus();
				}
				StatusLabel.Text = text == null ? "Ready" : text;
			}
		}

		internal void ActivateAndApply()
		{
			Activate();
			InitialActivate(true);
		}

		/// <summary>
		/// Default of 620 by 412, reported as the default width and height in
		/// GetXYWHDefaultScaleDPI.
		/// </summary>
		internal virtual Size SettingDefaultSize => new Size(620, 412);

		/// <summary>
		/// The base setting properties store nothing; reads return empty values and writes are
		/// ignored unless a subclass overrides them.
		/// </summary>
		internal virtual Size SettingSize
		{
			get => Size.Empty;
			set {}
		}

		internal virtual int SettingSplitterDistance
		{
			get => 0;
			set {}
		}

		internal virtual string SettingTreeViewState
		{
			get => null;
			set {}
		}

		ActivationInfo IDialog.ActivateInfo
		{
			get => ActivateInfo;
			set => ActivateInfo = value;
		}

		/// <summary>
		/// The runtime type name is used, so each subclass keeps its own settings entry.
		/// </summary>
		string IDialog.SettingKey => GetType().Name;

		void IDialog.GetXYWHDefaultScaleDPI(out int x, out int  y, out int width, out int height, out int defaultWidth, out int defaultHeight, out bool scaleDPI)
		{
			Point pt = Location;
			Size size = SettingSize;
			Size defaultSize = SettingDefaultSize;
			x = pt.X;
			y = pt.Y;
			width = size.Width;
			height = size.Height;
			defaultWidth = defaultSize.Width;
			defaultHeight = defaultSize.Height;
			scaleDPI = true;
		}

		/// <summary>
		/// If a saved tree state exists but no activation was requested, an empty request is
		/// created so InitialActivate still applies the state.
		/// </summary>
		void IDialog.LoadSettings()
		{
			SplitContainer.SplitterDistance = SettingSplitterDistance;
			x_treeViewState = TreeViewState.Create(SettingTreeViewState);
			if (x_treeViewState != null && ActivateInfo == null)
				ActivateInfo = ActivationInfo.Create(null, null, false, false, false, false);
			if (ActivateInfo != null)
				ActivateInfo.TreeViewState = x_treeViewState;
		}

		void IDialog.ActivateAndFocusNow()
		{
			if (WindowState == FormWindowState.Minimized)
				WindowState = FormWindowState.Normal;
			ActivateAndApply();
		}

		/// <summary>
		/// Captures the tree state now if none was captured or loaded, so there is a state to
		/// serialize.
		/// </summary>
		void IDialog.SaveSettings()
		{
			SettingSplitterDistance = SplitContainer.SplitterDistance;
			if (x_treeViewState == null)
				UpdateTreeViewState();
			SettingTreeViewState = x_treeViewState.Serialize();
		}

		/// <summary>
		/// Only the size is recorded; x and y are not used.
		/// </summary>
		void IDialog.OnMove(int x, int y, int width, int height)
		{
			SettingSize = new(width, height);
		}

		void IDialog.OnSizedDependentLoad(object owner)
		{
			ContextMenuHelper.SendTrigger(UIManager, owner, this, ActivateInfo);
		}

		void IDialog.OnStatusInfoChange(object sender, CloseArgs e) => OnStatusInfoChange(sender, e);
		void IDialog.OnStateChange(UiJob uiJob, object sender, StateChangeArgs e) => OnStateChange(e);
		
		/// <summary>
		/// Reports the number of children of the selected node.
		/// </summary>
		int IManagedWindow.GetIndex => SelectedNode.Nodes.Count;
		string IManagedWindow.TreeNodeName => SelectedNode.Name;
		string IManagedWindow.TreeNodeText => SelectedNode.Text;

		void IManagedWindow.ExpandNodes(int sleepTime) => ExpandNodes(TreeView.Nodes, sleepTime);

		/// <summary>
		/// Visits every node depth-first, selecting each one, repainting and pumping messages, with
		/// an optional pause. Each selection raises AfterSelect and rebuilds the main panel; Expand
		/// itself is never called.
		/// </summary>
		void ExpandNodes(TreeNodeCollection nodes, int sleepTime)
		{
			foreach (var node in nodes)
			{
				var treeNode = (ExplorerNode)node;
				TreeView.SelectedNode = treeNode;
				Refresh();
				Application.DoEvents();

				if (sleepTime > 0)
					System.Threading.Thread.Sleep(sleepTime);

				Application.DoEvents();
				ExpandNodes(treeNode.Nodes, sleepTime);
			}
		}

		internal UiContext UIManager
		{
			get => x_uiManager;
			set => x_uiManager = value;
		}

		internal CommandManager CommandManager => UIManager.CommandManager;

		internal DialogRegistry DialogManager => UIManager.DialogManager;

		internal ValidatorHost ActiveValidator => CommandManager.ActiveValidator;

		internal IWorkbookSet WorkbookSet => UIManager.WorkbookSet;

		/// <summary>
		/// Every handler here pairs this call with EndUiLock in a finally block.
		/// </summary>
		internal void BeginUiLock() => UIManager.LogBlock();

		internal void EndUiLock() => UIManager.LogUnblock();

		void NodeUpdated()
		{
			// && binds tighter than ||, so the state is captured either when activation info with
			// TryActivateObjectFirst is pending or when the form holds focus.
			if (x_activateInfo != null && x_activateInfo.TryActivateObjectFirst || ContainsFocus)
				UpdateTreeViewState();
		}

		/// <summary>
		/// Add code to this method to automatically sync ExplorerBase::ActiveObject
		/// with TreeView state anytime the TreeView state changes.
		/// </summary>
		/// <param name="treeViewState">The TreeViewState to save.</param>
		internal virtual void AfterTreeViewStateSaved(TreeViewState treeViewState) {}

		/// <summary>
		/// Add code to this method to automatically sync TreeView state from
		/// ExplorerBase::BeforeLoadTreeViewState anytime the app activates
		/// ExplorerBase.
		/// </summary>
		internal virtual TreeViewState BeforeLoadTreeViewState(TreeViewState treeViewState) => treeViewState;

		/// <summary>
		/// Runs at most once per MarkTreeStateDirty. The saved state is reapplied, after passing
		/// through BeforeLoadTreeViewState, only when no activation is pending; the flag is cleared
		/// either way.
		/// </summary>
		internal void ApplyPendingTreeState()
		{
			if (x_refreshState)
			{
				if (x_activateInfo == null && x_treeViewState != null)
				{
					x_treeViewState =  BeforeLoadTreeViewState(x_treeViewState);
					x_activateInfo = ActivationInfo.Create(null, null, false, false, false, false);
					x_activateInfo.TreeViewState = x_treeViewState;
					InitialActivate(true);
				}
				x_refreshState = false;
			}
		}

		internal void MarkTreeStateDirty() => x_refreshState = true;

		void UpdateTreeViewState()
		{
			// A fresh state is built every time, and subclasses see it through
			// AfterTreeViewStateSaved.
			x_treeViewState = new TreeViewState();
			x_treeViewState.Update(TreeView);
			AfterTreeViewStateSaved(x_treeViewState);
		}

		internal virtual void TreeView_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e) => NodeUpdated();
		internal virtual void TreeView_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e) => NodeUpdated();

		internal virtual void TreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The state is captured before the panel is rebuilt for the new selection.
			NodeUpdated();
			UpdateMainPanel();
		}

		internal virtual void TreeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Unconditionally advance the selected node when clicking.
			BeginUiLock();
			try
			{
				// Selects the node under the cursor on any button, so a right click also moves the
				// selection, which a TreeView does not do by itself.
				ExplorerNode clickedNode = GetNode(e.X, e.Y, false);
				if (clickedNode != null)
					SelectedNode = clickedNode;
			}
			finally
			{
				EndUiLock();
			}
		}

		internal virtual void TreeView_MouseUp(object sender, MouseEventArgs e) {}

		/// <summary>
		/// BeforeLabelEdit is raised from within BeginEdit, so clearing the flag around the call
		/// skips the previous-selection check for edits started from code.
		/// </summary>
		internal void BeginNodeEdit(ExplorerNode node)
		{
			validateLabelEdit = false;
			node.BeginEdit();
			validateLabelEdit = true;
		}

		internal virtual void TreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			BeginUiLock();
			try
			{
				bool cancel = false;
				// An edit is cancelled if the click changed the selection, if the edited node is
				// not the selected one, or if the node refuses CanPaste.
				if (validateLabelEdit && previouslySelectedNode != SelectedNode)
					cancel = true;
				else if (SelectedNode != e.Node as ExplorerNode)
					cancel = true;
				else if (!(e.Node as ExplorerNode).CanPaste())
					cancel = true;
				if (cancel)
					e.CancelEdit = true;
			}
			finally
			{
				EndUiLock();
			}
		}

		internal virtual void TreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			BeginUiLock();
			try
			{
				// The node performs the rename itself and, on success, the panel is refreshed.
				if ((e.Node as ExplorerNode).RenameNode(e.Label))
					ContextMenuHelper.SendTrigger(UIManager, CurrentPanel, new CloseArgs(null, HelpIconKind.Refresh));
				// The typed label is always rejected, so the TreeView never applies the text
				// directly and the node's text stays under RenameNode's control.
				e.CancelEdit = true;
			}
			finally
			{
				EndUiLock();
			}
		}

		internal virtual void TreeView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			BeginUiLock();
			try
			{
				bool leftButton = e.Button == MouseButtons.Left;
				bool rightButton = e.Button == MouseButtons.Right;
				// Only left and right drags start drag and drop; DoDragDrop blocks until the drop
				// ends, so this lock spans the nested DragOver and DragDrop handlers.
				if (leftButton || rightButton)
				{
					// copy on right button drag or any drag + Ctrl. left button without ctrl = move.
					DragDropEffects allowedEffect = rightButton || (Control.ModifierKeys & Keys.Control) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
					ExplorerNode treeNode1 = e.Item as ExplorerNode;
					draggedNode = treeNode1;
					DoDragDrop(draggedNode, allowedEffect);
				}
			}
			finally
			{
				EndUiLock();
			}
		}

		internal virtual void TreeView_DragOver(object sender, DragEventArgs e)
		{
			BeginUiLock();
			try
			{
				// Defaults to no effect, so drags that come from another source, where draggedNode
				// is null, are refused.
				e.Effect = DragDropEffects.None;
				if (draggedNode != null && sender == TreeView)
				{
					ExplorerNode dropNode = GetNode(e.X, e.Y, true);
					// Moving onto a different node first removes the highlight from the previous
					// target.
					if (previousDropNode != dropNode) 
						SetNodeColors(previousDropNode, true);	// revert color from other node
					// The dragged node must permit the effect and the target must accept it before
					// the drop is allowed.
					if (dropNode != null && draggedNode.CanAcceptDragEffect(e.AllowedEffect) && dropNode.CanAcceptDrop(draggedNode, e.AllowedEffect))
					{
						e.Effect = e.AllowedEffect;	// accept this drop
						// set color on node t indicate receive
						SetNodeColors(dropNode, false);
						previousDropNode = dropNode;
					}
				}
			}
			finally
			{
				EndUiLock();
			}
		}

		internal virtual void TreeView_DragDrop(object sender, DragEventArgs e)
		{
			BeginUiLock();
			try
			{
				// Drag coordinates are screen-based, hence clientCoord is true; after the drop,
				// the highlight and drag state are reset.
				ExplorerNode dropNode = GetNode(e.X, e.Y, true);
				dropNode.OnDrop(draggedNode, e.Effect);
				SetNodeColors(dropNode, true);
				draggedNode = null;
				previousDropNode = null;
			}
			finally
			{
				EndUiLock();
			}
		}

		internal virtual void Form_Closed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// The close trigger is sent before this form's registrations are removed.
			ContextMenuHelper.SendTrigger(UIManager, sender, e);
			ContextMenuHelper.UnregisterAll(this);
		}

		internal virtual void Form_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e) {}

		internal virtual void Form_Load(object sender, System.EventArgs e)
		{
			ContextMenuHelper.Unused(sender, e);
			if (UIManager.IsEvaluation)
				Text = Text + " - Evaluation Version";
			// Passes false because the form is not shown yet; the focus request waits for
			// Form_Shown.
			InitialActivate(false);
		}

		internal virtual void Form_Shown(object sender, System.EventArgs e) => ControlFocus();

		internal virtual void SplitPanel_Paint(object sender, PaintEventArgs e)
		{
			Panel panel = (Panel)sender;
			Rectangle rect = new Rectangle(0, 0, panel.Width, panel.Height);
			// Paints the whole panel area through the shared splitter-color helper.
			ContextMenuHelper.UseExplorerTreeMainSplitterColor(e.Graphics, rect, false);
		}

		/// <summary>
		/// The IDialog members below forward to the Form's own position, size, Close and Show.
		/// </summary>
		int IDialog.Bottom => Bottom;
		int IDialog.Height { get => Height; set => Height = value; }
		int IDialog.Left { get => Left; set => Left = value; }
		int IDialog.Right => Right;
		int IDialog.Top { get => Top; set => Top = value; }
		int IDialog.Width { get => Width; set => Width = value; }
		void IDialog.Close() => Close();

		void IDialog.Show() => base.Show();
	}
}
