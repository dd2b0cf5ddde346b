/*
 * A tool window that shows a workbook set as a tree of workbooks, sheets and defined names, with a
 * detail panel beside the tree and a context menu of actions on the selected node. Workbook
 * state-change notifications reach OnStateChange, which only records pending layout work as bits
 * in _flags. That work is carried out in one batch by FinishInvalidateFlags when a LayoutComplete
 * or EventsChange notification arrives. Menu clicks forward to the selected node. Just before the
 * context menu opens, each item's visibility and enabled state are recomputed from that node.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;

namespace SpreadsheetGear.Windows.Forms
{
	/// <summary>
	/// WorkbookExplorer is used to visually explore and manage workbooks, worksheets
	/// and defined names.
	/// </summary>
	public class WorkbookExplorer : RENNOTIA.Windows.Forms.ExplorerBase
	{
		#region Constructors

		/// <summary>
		/// Counstruct a WorkbookExplorer.  If a workbookSet is specified, it will be browsed.
		/// </summary>
		public WorkbookExplorer(IWorkbookSet workbookSet) : base(workbookSet)
		{
			this.InitializeComponent();

			// Initialize and Uninitialize bracket construction of the root node, and the finally
			// block makes sure Uninitialize still runs if building the node or its activation info
			// throws.
			this.Initialize();
			try
			{
				// Only the backing value is set here; the "property set" marker stays false, so
				// AllowWorkbookDesigner keeps deferring to UIManager until a caller assigns it.
				_allowWorkbookDesigner = true;
				_workbookSetNode = new WorkbookExplorerNode.WorkbookSetNode(this, workbookSet);
				// Activation info is built from the root workbook-set node, so activation starts
				// at the top of the tree.
				this.ActivateInfo = ActivationHelper.GetActivateInfo(_workbookSetNode, null, true, false, false, false);
			}
			finally
			{
				this.Uninitialize();
			}
		}

		#endregion
		#region Private Fields

		private WorkbookExplorerNode.WorkbookSetNode _workbookSetNode = null;
		private bool _allowWorkbookDesigner;
		/// <summary>
		/// Records whether AllowWorkbookDesigner was ever assigned; only then does the stored value
		/// override the UIManager default.
		/// </summary>
		private bool _allowWorkbookDesignerPropertySet;
		/// <summary>
		/// Bit set of pending layout work. The InvalidateFlag* methods add to it, and
		/// FinishInvalidateFlags reads it and clears it.
		/// </summary>
		private LayoutFlags _flags;

		#endregion
		#region Public Properties

		/// <summary>
		/// Get or set the value determining whether "Show In Workbook Designer" is
		/// available in the workbook context menu.  The default is true.
		/// </summary>
		public bool AllowWorkbookDesigner
		{
			get 
			{
				// An explicit assignment wins. Otherwise the result is true when
				// UIManager.IsLoadedCore is set or no UI is loaded, and only then is UIManager.UI
				// consulted. For example, if nothing was assigned and the UI is loaded without
				// core, the result is UI.AllowWorkbookDesigner.
				return _allowWorkbookDesignerPropertySet 
					? _allowWorkbookDesigner
					: UIManager.IsLoadedCore || !UIManager.IsUILoaded || UIManager.UI.AllowWorkbookDesigner;
			}
			set 
			{
				// Assigning any value, even true, pins the property and stops the UIManager
				// fallback for the rest of this instance's life.
				_allowWorkbookDesigner = value;
				_allowWorkbookDesignerPropertySet = true;
			}
		}

		#endregion
		#region Internal Methods
		
		/// <summary>
		/// This gets called any time a well known state change occurs.  The underlying IWorkbookSet may, or may not, have been modified when this is called.  StateChange can be used, for example, to refresh a GUI when any state change occurs.
		/// </summary>
		/// <param name="e">Event arguments</param>
		internal override void OnStateChange(StateChangeEventArgs e)
		{
			// With no tree nodes there is nothing to lay out, so every notification is ignored and
			// no flags build up.
			if (this.HasNodes)
			{
				switch (e.GetReason())
				{
					// Begin/complete pairs for load, save, destroy, sheet copy, calculation and
					// conversion add no layout work here.
					case KeyCode.Load:
					case KeyCode.LoadComplete:
					case KeyCode.Save:
					case KeyCode.SaveComplete:
					case KeyCode.Destroy:
					case KeyCode.DestroyComplete:
					case KeyCode.CopySheet:
					case KeyCode.CopySheetComplete:
					case KeyCode.Calculate:
					case KeyCode.CalculateComplete:
					case KeyCode.ConvertToCells:
					case KeyCode.ConvertToCellsComplete:
						break;
					case KeyCode.Open:
						// Opening a workbook marks every part of the layout as stale.
						this.InvalidateFlagAll();
						break;
					case KeyCode.NameChange:
						NameChangeKind nameChangeKind = e.GetNameChangeKind();
						// For a name's RefersTo, Comment or Visible change, only the detail panel
						// is refreshed, and only while the selection is a defined name.
						if ((nameChangeKind == NameChangeKind.RefersTo || nameChangeKind == NameChangeKind.Comment || nameChangeKind == NameChangeKind.Visible) && this.SelectedObject is IName)
							this.InvalidateFlagCurrentPanel();
						break;
					case KeyCode.LayoutComplete:
						// This is one of the two points where the accumulated flags are turned
						// into actual layout work.
						this.FinishInvalidateFlags();
						break;
					case KeyCode.SheetChange:
						switch (e.GetChangeFlag())
						{
							case ChangeFlagByte.Added:
								this.InvalidateFlagSheetNodes();
								break;
							case ChangeFlagByte.Deleted:
								// Deleting a sheet marks both the sheet nodes and the defined-name
								// nodes for re-layout, while adding a sheet marks only the sheet
								// nodes.
								this.InvalidateFlagSheetNodes();
								this.InvalidateFlagDefinedNameNodes();
								break;
							case ChangeFlagByte.PageSetup:
								// Page-setup changes refresh the panel only when the event data is
								// a worksheet and the panel is currently showing page setup.
								if (e.GetData() is IWorksheet && this.SelectedObject is IPageSetup)
									this.InvalidateFlagCurrentPanel();
								break;
							case ChangeFlagByte.Outline:
								// The panel is refreshed if the changed object itself is selected.
								// Failing that, it is refreshed if the data is a worksheet whose
								// Outline object is the selection.
								if (this.SelectedObject == e.GetData())
								{
									this.InvalidateFlagCurrentPanel();
									break;
								}
								IWorksheet sheet = e.GetData() as IWorksheet;
								if (sheet != null && this.SelectedObject == sheet.Outline)
									this.InvalidateFlagCurrentPanel();
								break;
							case ChangeFlagByte.Split:
							case ChangeFlagByte.Freeze:
								if (this.SelectedObject == e.GetData())
									this.InvalidateFlagCurrentPanel();
								break;
						}
						break;
					case KeyCode.WorkbookModified:
						this.InvalidateFlagWorkbookNodes();
						break;
					case KeyCode.CalculationChange:
						switch (e.GetChangeReason())
						{
							// Calculation-type changes need no layout, while each other reason
							// marks a different part of the tree, as listed below.
							case ChangeReason.Type:
								break;
							case ChangeReason.Mode:
								InvalidateFlagDefinedNameNodes();
								break;
							case ChangeReason.Workbook:
								InvalidateFlagSheetNodes();
								InvalidateFlagDefinedNameNodes();
								break;
							case ChangeReason.Worksheet:
								InvalidateFlagWorkbookNodes();
								break;
							case ChangeReason.Name:
							case ChangeReason.Style:
							case ChangeReason.Range:
								// Name, style and range calculation changes touch only the panel,
								// and only when the event target is the selected object.
								if (this.SelectedObject == e.GetTarget())
									this.InvalidateFlagCurrentPanel();
								break;
						}
						break;
					case KeyCode.EventsChange:
						InvalidateFlagWorkbookNodes();
						// Unlike the other cases, this one flushes at once instead of waiting for
						// LayoutComplete.
						FinishInvalidateFlags();
						break;
					case KeyCode.WindowInfoChange:
						ChangeKind changeKind = e.GetChangeKind();
						if ((changeKind == ChangeKind.Display || changeKind == ChangeKind.Headings) && this.SelectedObject == e.GetWorkbook())
							this.InvalidateFlagCurrentPanel();
						break;
					case KeyCode.VisibilityChange:
						WorkbookChangeKind workbookChangeKind = e.GetWorkbookChangeKind();
						// The comparison uses the workbook of the sheet carried by the event, so
						// the panel is refreshed when that workbook is the one selected.
						if ((workbookChangeKind == WorkbookChangeKind.Name || workbookChangeKind == WorkbookChangeKind.Visible || workbookChangeKind == WorkbookChangeKind.Hidden || workbookChangeKind == WorkbookChangeKind.VeryHidden) && this.SelectedObject == e.GetSheet().Workbook)
							this.InvalidateFlagCurrentPanel();
						break;
					case KeyCode.VisibilityComplete:
						switch (e.GetConditionalFormatFlag())
						{
							case ConditionalFormatFlagByte.Hide:
							case ConditionalFormatFlagByte.Unhide:
							case ConditionalFormatFlagByte.MakeVeryHidden:
							case ConditionalFormatFlagByte.Move:
								// Hide, unhide, very-hidden and move refresh the panel when the
								// selected object is the worksheet of the event's range.
								if (this.SelectedObject == e.GetRange().Worksheet)
									this.InvalidateFlagCurrentPanel();
								break;
							case ConditionalFormatFlagByte.Name:
								if (this.SelectedObject is IName)
									this.InvalidateFlagCurrentPanel();
								break;
						}
						break;
					case KeyCode.UpdateExternalReferencesChange:
						InvalidateFlagCurrentPanel();
						break;
					case KeyCode.CellModified:
					case KeyCode.StyleChange:
						// Cell and style edits may change what a selected defined name shows, so
						// its panel is refreshed. Any other selection is left alone.
						if (this.SelectedObject is IName)
							this.InvalidateFlagCurrentPanel();
						break;
					default:
						break;
				}
			}
		}

		#region Flag Invalidation / Layout Processing

		/// <summary>
		/// True when any layout bit is pending, including CurrentPanel alone.
		/// </summary>
		private bool IsLayoutFlags { get { return LayoutFlags.None != _flags; } }
		private bool IsLayoutFlagWorkbookNodes { get { return ((_flags & LayoutFlags.WorkbookNodes) != 0); } }
		private bool IsLayoutFlagSheetNodes { get { return ((_flags & LayoutFlags.SheetNodes) != 0); } }
		private bool IsLayoutFlagDefinedNameNodes { get { return ((_flags & LayoutFlags.DefinedNameNodes) != 0); } }

		/// <summary>
		/// The invalidate methods only OR bits into _flags, so repeated notifications before a
		/// flush collapse into a single pass.
		/// </summary>
		private void InvalidateFlagAll() { _flags |= LayoutFlags.All; }
		private void InvalidateFlagCurrentPanel() { _flags |= LayoutFlags.CurrentPanel; }
		private void InvalidateFlagWorkbookNodes() { _flags |= LayoutFlags.WorkbookNodes; }
		private void InvalidateFlagSheetNodes() { _flags |= LayoutFlags.SheetNodes; }
		private void InvalidateFlagDefinedNameNodes() { _flags |= LayoutFlags.DefinedNameNodes; }

		/// <summary>
		/// Runs the layout check for each bit in the given set, in a fixed order: workbook, then
		/// sheets, then defined names, then the current panel. A bit that is absent skips its
		/// check.
		/// </summary>
		private void CheckLayout(LayoutFlags layoutFlags)
		{
			if ((layoutFlags & LayoutFlags.WorkbookNodes) != 0)
				this.WorkbookSetNode.CheckNamesLayout();
			if ((layoutFlags & LayoutFlags.SheetNodes) != 0)
				this.WorkbookSetNode.CheckSheetsLayout();
			if ((layoutFlags & LayoutFlags.DefinedNameNodes) != 0)
				this.WorkbookSetNode.CheckDefinedNamesLayout();
			if ((layoutFlags & LayoutFlags.CurrentPanel) != 0)
				this.CheckCurrentNodeLayout();
		}

		private void FinishInvalidateFlags()
		{
			if (this.IsLayoutFlags)
			{
				// Expanded state is preserved only when a tree-node bit is pending. For example,
				// flags holding only CurrentPanel give saveExpanded false.
				bool saveExpanded = this.IsLayoutFlagSheetNodes || this.IsLayoutFlagWorkbookNodes || this.IsLayoutFlagDefinedNameNodes;
				LayoutFlags layoutFlags = _flags;
				// The flags are copied and cleared before any layout runs. Notifications raised
				// during layout then set bits for the next flush instead of being wiped after it.
				_flags = LayoutFlags.None;
				this.LayoutTreeNodes(saveExpanded);
				// The checks use the snapshot taken above, not _flags, which may already hold new
				// bits.
				this.CheckLayout(layoutFlags);
				this.LayoutNodeAspects();
			}
		}

		#endregion

		#endregion
		#region Internal Properties

		/// <summary>
		/// The right-hand pane of the split container is the area where the base class places a
		/// node's detail panel.
		/// </summary>
		internal override Panel MainPanel
		{
			get { return splitContainerMain.Panel2; }
		}

		/// <summary>
		/// Window size, splitter position and tree expansion state are read from and written to
		/// application settings, so they persist between sessions.
		/// </summary>
		internal override Size SettingSize
		{
			get { return global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.WorkbookExplorerSize; }
			set { global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.WorkbookExplorerSize = value; }
		}

		internal override int SettingSplitterDistance
		{
			get { return global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.WorkbookExplorerSplitterDistance; }
			set { global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.WorkbookExplorerSplitterDistance = value; }
		}

		internal override string SettingTreeViewState
		{
			get { return global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.WorkbookExplorerTreeViewState; }
			set { global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.WorkbookExplorerTreeViewState = value; }
		}

		internal override SplitContainer SplitContainer
		{
			get { return splitContainerMain; }
		}

		internal override ToolStripStatusLabel StatusLabel
		{
			get { return statusLabel; }
		}

		internal override TreeView TreeView
		{
			get { return treeViewMain; }
		}

		#endregion
		#region Control Event Handlers

		private void StatusClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void ExpandAll_Click(object sender, System.EventArgs e)
		{
			this.ExpandAll();
		}

		private void CollapseAll_Click(object sender, System.EventArgs e)
		{
			this.CollapseAll();
		}

		private void AddWorkbook_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.AddWorkbook();
		}

		private void OpenWorkbook_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.OpenWorkbook();
		}

		private void Save_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.OnRefresh(false, false);
		}

		private void SaveAs_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.OnRefresh(true, false);
		}

		private void Close_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.OnDragLeave();
		}

		private void AddWorksheet_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.AddWorksheet();
		}

		private void InsertWorksheet_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.InsertWorksheet();
		}

		private void CopySheet_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.CopySheet();
		}

		private void AddDefinedName_Click(object sender, System.EventArgs e)
		{
			this.AddDefinedName();
		}

		/// <summary>
		/// Internal so that other code can start the same action as the menu item.
		/// </summary>
		internal void AddDefinedName()
		{
			this.SelectedWorkbookExplorerNode.AddDefinedName();
		}

		private void Delete_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.OnActivated();
		}

		private void Rename_Click(object sender, System.EventArgs e)
		{
			this.Rename(this.SelectedWorkbookExplorerNode);
		}

		private void Hide_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.OnSelected();
		}

		private void Unhide_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.OnDeselected();
		}

		private void MakeVeryHidden_Click(object sender, System.EventArgs e)
		{
			this.SelectedWorkbookExplorerNode.MakeVeryHidden();
		}

		private void ShowInDesigner_Click(object sender, System.EventArgs e)
		{
			this.ShowInDesigner(this.SelectedWorkbookExplorerNode);
		}

		/// <summary>
		/// Runs after Menu_Opening has changed item visibility, so separators are adjusted against
		/// the items actually shown.
		/// </summary>
		private void Menu_Opened(object sender, System.EventArgs e)
		{
			ContextMenuStrip menu = (ContextMenuStrip)sender;
			ContextMenuHelper.FixContextMenuSeparator(menu.Items);
		}

		private void Menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Bracketed by Initialize and Uninitialize like the constructor; the finally block
			// restores state even if a node query throws.
			this.Initialize();
			try
			{
				WorkbookExplorerNode node = this.SelectedWorkbookExplorerNode;
				// Each menu item's Visible and Enabled come from separate queries on the selected
				// node, so an item can be shown yet disabled.
				expandAllMenuItem.Enabled = node.HasNodes();
				collapseAllMenuItem.Enabled = node.IsNodeExpanded();
				addWorkbookMenuItem.Visible = node.ShowAddWorkbook();
				addWorkbookMenuItem.Enabled = node.AllowAddWorkbook();
				openWorkbookMenuItem.Visible = node.ShowOpenWorkbook();
				openWorkbookMenuItem.Enabled = node.AllowOpenWorkbook();
				// Save and Save As share a single visibility value and a single enabled value.
				saveMenuItem.Visible = saveAsMenuItem.Visible = node.CanInsert();
				saveMenuItem.Enabled = saveAsMenuItem.Enabled = node.CanRefresh();
				addWorksheetMenuItem.Visible = node.ShowAddWorksheet();
				addWorksheetMenuItem.Enabled = node.AllowAddWorksheet();
				insertWorksheetMenuItem.Visible = node.ShowInsertWorksheet();
				insertWorksheetMenuItem.Enabled = node.AllowInsertWorksheet();
				copySheetMenuItem.Visible = node.ShowCopySheet();
				copySheetMenuItem.Enabled = node.AllowCopySheet();
				addDefinedNameMenuItem.Visible = node.ShowAddDefinedName();
				addDefinedNameMenuItem.Enabled = node.AllowAddDefinedName();
				closeMenuItem.Visible = node.CanRename();
				closeMenuItem.Enabled = node.CanCollapse();
				deleteMenuItem.Visible = node.CanSelect();
				deleteMenuItem.Enabled = node.CanActivate();
				renameMenuItem.Visible = node.CanCut();
				renameMenuItem.Enabled = node.CanPaste();
				hideMenuItem.Visible = node.CanDrag();
				hideMenuItem.Enabled = node.CanEdit();
				unHideMenuItem.Visible = node.CanDelete();
				unHideMenuItem.Enabled = node.CanCopy();
				makeVeryHiddenMenuItem.Visible = node.ShowMakeVeryHidden();
				makeVeryHiddenMenuItem.Enabled = node.AllowMakeVeryHidden();
				// The designer item needs both the form-level AllowWorkbookDesigner and the node's
				// own consent to be shown.
				showInDesignerMenuItem.Visible = this.AllowWorkbookDesigner && node.ShowShowInDesigner();
				showInDesignerMenuItem.Enabled = node.AllowShowInDesigner();
			}
			finally
			{
				this.Uninitialize();
			}
		}

		#endregion // Control Event Handlers
		#region Private Methods

		private WorkbookExplorerNode SelectedWorkbookExplorerNode
		{
			// A direct cast, so it throws if the selected tree node is not a WorkbookExplorerNode.
			// When nothing is selected it yields null, so the menu handlers rely on a selection
			// existing.
			get {return (WorkbookExplorerNode)this.TreeView.SelectedNode;}
		}

		/// <summary>
		/// The root node built in the constructor; CheckLayout goes through it for the workbook,
		/// sheet and defined-name checks.
		/// </summary>
		private WorkbookExplorerNode.WorkbookSetNode WorkbookSetNode { get { return _workbookSetNode; } }

		#endregion // Private Methods
		#region Control Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container owns the context menu strip and is disposed only on explicit
			// disposal, not from a finalizer.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.treeViewMain = new System.Windows.Forms.TreeView();
			this.treeViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.expandAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.collapseAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.addWorkbookMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openWorkbookMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addWorksheetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertWorksheetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copySheetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addDefinedNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.closeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.renameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.hideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unHideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.makeVeryHiddenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showInDesignerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusButtonClose = new System.Windows.Forms.ToolStripDropDownButton();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.treeViewContextMenuStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerMain
			// 
			this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
			this.splitContainerMain.Name = "splitContainerMain";
			// 
			// splitContainerMain.Panel1
			// 
			this.splitContainerMain.Panel1.Controls.Add(this.treeViewMain);
			// 
			// splitContainerMain.Panel2
			// 
			this.splitContainerMain.Panel2.Padding = new System.Windows.Forms.Padding(2);
			this.splitContainerMain.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.SplitPanel_Paint);
			this.splitContainerMain.Size = new System.Drawing.Size(312, 188);
			this.splitContainerMain.TabIndex = 0;
			// 
			// treeViewMain
			// 
			this.treeViewMain.AllowDrop = true;
			this.treeViewMain.ContextMenuStrip = this.treeViewContextMenuStrip;
			this.treeViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewMain.HideSelection = false;
			this.treeViewMain.HotTracking = true;
			this.treeViewMain.LabelEdit = true;
			this.treeViewMain.Location = new System.Drawing.Point(0, 0);
			this.treeViewMain.Name = "treeViewMain";
			this.treeViewMain.Size = new System.Drawing.Size(180, 188);
			this.treeViewMain.TabIndex = 0;
			this.treeViewMain.DragDrop += new DragEventHandler(this.TreeView_DragDrop);
			this.treeViewMain.DragOver += new DragEventHandler(this.TreeView_DragOver);
			this.treeViewMain.AfterCollapse += new TreeViewEventHandler(this.TreeView_AfterCollapse);
			this.treeViewMain.AfterExpand += new TreeViewEventHandler(this.TreeView_AfterExpand);
			this.treeViewMain.AfterLabelEdit += new NodeLabelEditEventHandler(this.TreeView_AfterLabelEdit);
			this.treeViewMain.AfterSelect += new TreeViewEventHandler(this.TreeView_AfterSelect);
			this.treeViewMain.MouseUp += new MouseEventHandler(this.TreeView_MouseUp);
			this.treeViewMain.BeforeLabelEdit += new NodeLabelEditEventHandler(this.TreeView_BeforeLabelEdit);
			this.treeViewMain.ItemDrag += new ItemDragEventHandler(this.TreeView_ItemDrag);
			this.treeViewMain.MouseDown += new MouseEventHandler(this.TreeView_MouseDown);
			// 
			// treeViewContextMenuStrip
			// 
			this.treeViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllMenuItem,
            this.collapseAllMenuItem,
            this.toolStripSeparator1,
            this.addWorkbookMenuItem,
            this.openWorkbookMenuItem,
            this.addWorksheetMenuItem,
            this.insertWorksheetMenuItem,
            this.copySheetMenuItem,
            this.addDefinedNameMenuItem,
            this.closeMenuItem,
            this.saveMenuItem,
            this.saveAsMenuItem,
            this.deleteMenuItem,
            this.renameMenuItem,
            this.toolStripSeparator2,
            this.hideMenuItem,
            this.unHideMenuItem,
            this.makeVeryHiddenMenuItem,
            this.showInDesignerMenuItem});
			this.treeViewContextMenuStrip.Name = "treeViewContextMenuStrip";
			this.treeViewContextMenuStrip.Size = new System.Drawing.Size(221, 390);
			this.treeViewContextMenuStrip.Opened += new EventHandler(this.Menu_Opened);
			this.treeViewContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.Menu_Opening);
			// 
			// expandAllMenuItem
			// 
			this.expandAllMenuItem.Name = "expandAllMenuItem";
			this.expandAllMenuItem.Size = new System.Drawing.Size(220, 22);
			this.expandAllMenuItem.Text = "E&xpand All";
			this.expandAllMenuItem.Click += new System.EventHandler(this.ExpandAll_Click);
			// 
			// collapseAllMenuItem
			// 
			this.collapseAllMenuItem.Name = "collapseAllMenuItem";
			this.collapseAllMenuItem.Size = new System.Drawing.Size(220, 22);
			this.collapseAllMenuItem.Text = "Co&llapse All";
			this.collapseAllMenuItem.Click += new System.EventHandler(this.CollapseAll_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(217, 6);
			// 
			// addWorkbookMenuItem
			// 
			this.addWorkbookMenuItem.Image = Properties.Resources.fileNew_Image;
			this.addWorkbookMenuItem.Name = "addWorkbookMenuItem";
			this.addWorkbookMenuItem.Size = new System.Drawing.Size(220, 22);
			this.addWorkbookMenuItem.Text = "&New Workbook";
			this.addWorkbookMenuItem.Click += new System.EventHandler(this.AddWorkbook_Click);
			// 
			// openWorkbookMenuItem
			// 
			this.openWorkbookMenuItem.Image = Properties.Resources.fileOpen_Image;
			this.openWorkbookMenuItem.Name = "openWorkbookMenuItem";
			this.openWorkbookMenuItem.Size = new System.Drawing.Size(220, 22);
			this.openWorkbookMenuItem.Text = "&Open Workbook...";
			this.openWorkbookMenuItem.Click += new System.EventHandler(this.OpenWorkbook_Click);
			// 
			// addWorksheetMenuItem
			// 
			this.addWorksheetMenuItem.Name = "addWorksheetMenuItem";
			this.addWorksheetMenuItem.Size = new System.Drawing.Size(220, 22);
			this.addWorksheetMenuItem.Text = "&New Worksheet";
			this.addWorksheetMenuItem.Click += new System.EventHandler(this.AddWorksheet_Click);
			// 
			// insertWorksheetMenuItem
			// 
			this.insertWorksheetMenuItem.Name = "insertWorksheetMenuItem";
			this.insertWorksheetMenuItem.Size = new System.Drawing.Size(220, 22);
			this.insertWorksheetMenuItem.Text = "&Insert Worksheet";
			this.insertWorksheetMenuItem.Click += new System.EventHandler(this.InsertWorksheet_Click);
			// 
			// copySheetMenuItem
			// 
			this.copySheetMenuItem.Name = "copySheetMenuItem";
			this.copySheetMenuItem.Size = new System.Drawing.Size(220, 22);
			this.copySheetMenuItem.Text = "Copy &Sheet";
			this.copySheetMenuItem.Click += new System.EventHandler(this.CopySheet_Click);
			// 
			// addDefinedNameMenuItem
			// 
			this.addDefinedNameMenuItem.Name = "addDefinedNameMenuItem";
			this.addDefinedNameMenuItem.Size = new System.Drawing.Size(220, 22);
			this.addDefinedNameMenuItem.Text = "&New Defined Name";
			this.addDefinedNameMenuItem.Click += new System.EventHandler(this.AddDefinedName_Click);
			// 
			// closeMenuItem
			// 
			this.closeMenuItem.Name = "closeMenuItem";
			this.closeMenuItem.Size = new System.Drawing.Size(220, 22);
			this.closeMenuItem.Text = "&Close";
			this.closeMenuItem.Click += new System.EventHandler(this.Close_Click);
			// 
			// saveMenuItem
			// 
			this.saveMenuItem.Image = Properties.Resources.fileSave_Image;
			this.saveMenuItem.Name = "saveMenuItem";
			this.saveMenuItem.Size = new System.Drawing.Size(220, 22);
			this.saveMenuItem.Text = "&Save";
			this.saveMenuItem.Click += new System.EventHandler(this.Save_Click);
			// 
			// saveAsMenuItem
			// 
			this.saveAsMenuItem.Name = "saveAsMenuItem";
			this.saveAsMenuItem.Size = new System.Drawing.Size(220, 22);
			this.saveAsMenuItem.Text = "Save &As...";
			this.saveAsMenuItem.Click += new System.EventHandler(this.SaveAs_Click);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Name = "deleteMenuItem";
			this.deleteMenuItem.Size = new System.Drawing.Size(220, 22);
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += new System.EventHandler(this.Delete_Click);
			// 
			// renameMenuItem
			// 
			this.renameMenuItem.Name = "renameMenuItem";
			this.renameMenuItem.Size = new System.Drawing.Size(220, 22);
			this.renameMenuItem.Text = "&Rename";
			this.renameMenuItem.Click += new System.EventHandler(this.Rename_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(217, 6);
			// 
			// hideMenuItem
			// 
			this.hideMenuItem.Name = "hideMenuItem";
			this.hideMenuItem.Size = new System.Drawing.Size(220, 22);
			this.hideMenuItem.Text = "&Hide";
			this.hideMenuItem.Click += new System.EventHandler(this.Hide_Click);
			// 
			// unHideMenuItem
			// 
			this.unHideMenuItem.Name = "unHideMenuItem";
			this.unHideMenuItem.Size = new System.Drawing.Size(220, 22);
			this.unHideMenuItem.Text = "&Unhide";
			this.unHideMenuItem.Click += new System.EventHandler(this.Unhide_Click);
			// 
			// makeVeryHiddenMenuItem
			// 
			this.makeVeryHiddenMenuItem.Name = "makeVeryHiddenMenuItem";
			this.makeVeryHiddenMenuItem.Size = new System.Drawing.Size(220, 22);
			this.makeVeryHiddenMenuItem.Text = "Make &Very Hidden";
			this.makeVeryHiddenMenuItem.Click += new System.EventHandler(this.MakeVeryHidden_Click);
			// 
			// showInDesignerMenuItem
			// 
			this.showInDesignerMenuItem.Name = "showInDesignerMenuItem";
			this.showInDesignerMenuItem.Size = new System.Drawing.Size(220, 22);
			this.showInDesignerMenuItem.Text = "Show In &Workbook Designer...";
			this.showInDesignerMenuItem.Click += new System.EventHandler(this.ShowInDesigner_Click);
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel,
            this.statusButtonClose});
			this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.statusStrip.Location = new System.Drawing.Point(0, 188);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(312, 22);
			this.statusStrip.TabIndex = 1;
			this.statusStrip.Text = "statusStrip";
			// 
			// statusLabel
			// 
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(38, 17);
			this.statusLabel.Text = "Ready";
			// 
			// statusButtonClose
			// 
			this.statusButtonClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.statusButtonClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.statusButtonClose.Margin = new System.Windows.Forms.Padding(0, 2, 10, 0);
			this.statusButtonClose.Name = "statusButtonClose";
			this.statusButtonClose.ShowDropDownArrow = false;
			this.statusButtonClose.Size = new System.Drawing.Size(37, 20);
			this.statusButtonClose.Text = "Close";
			this.statusButtonClose.Click += new System.EventHandler(this.StatusClose_Click);
			// 
			// WorkbookExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(312, 210);
			this.Controls.Add(this.splitContainerMain);
			this.Controls.Add(this.statusStrip);
			this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default, "WorkbookExplorerLocation", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.Location = global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.WorkbookExplorerLocation;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(320, 239);
			this.Name = "WorkbookExplorer";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SpreadsheetGear Workbook Explorer";
			this.FormClosed += new FormClosedEventHandler(this.Form_Closed);
			this.FormClosing += new FormClosingEventHandler(this.Form_Closing);
			this.Load += new System.EventHandler(this.Form_Load);
			this.Shown += new System.EventHandler(this.Form_Shown);
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.ResumeLayout(false);
			this.treeViewContextMenuStrip.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// The left pane holds the tree and is fixed in size when the form resizes; the right pane
		/// is returned by MainPanel.
		/// </summary>
		private SplitContainer splitContainerMain;
		/// <summary>
		/// Drag-and-drop, label editing and selection events from this tree are wired to handlers
		/// that the base class provides.
		/// </summary>
		private TreeView treeViewMain;
		private ContextMenuStrip treeViewContextMenuStrip;
		private ToolStripMenuItem expandAllMenuItem;
		private ToolStripMenuItem collapseAllMenuItem;
		private ToolStripMenuItem deleteMenuItem;
		private ToolStripMenuItem insertWorksheetMenuItem;
		private ToolStripMenuItem addWorksheetMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem copySheetMenuItem;
		private ToolStripMenuItem makeVeryHiddenMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem hideMenuItem;
		private ToolStripMenuItem unHideMenuItem;
		private ToolStripMenuItem renameMenuItem;
		private ToolStripMenuItem addWorkbookMenuItem;
		private ToolStripMenuItem openWorkbookMenuItem;
		private ToolStripMenuItem showInDesignerMenuItem;
		private ToolStripMenuItem closeMenuItem;
		private ToolStripMenuItem saveMenuItem;
		private ToolStripMenuItem saveAsMenuItem;
		private StatusStrip statusStrip;
		/// <summary>
		/// Exposed through StatusLabel so the base class can write status text.
		/// </summary>
		private ToolStripStatusLabel statusLabel;
		private ToolStripDropDownButton statusButtonClose;
		private ToolStripMenuItem addDefinedNameMenuItem;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#endregion
		#endregion
	}
}
