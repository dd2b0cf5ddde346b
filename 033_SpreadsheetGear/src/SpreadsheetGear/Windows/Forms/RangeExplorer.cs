/*
 * A tool window that shows a tree for the current selection of a workbook set, with a details
 * panel beside it, and keeps both in step with workbook changes. Most state changes only record
 * which views are stale, as bits in _flags, and may drop cached hyperlink or validation panel
 * data. The refresh itself waits for an InvalidateFlagsBegin change. FinishInvalidateFlags then
 * snapshots and clears the flags, rebuilds tree nodes, runs CheckLayout on the snapshot to refresh
 * conditional format nodes and the current panel, and ends the state change. Window size, splitter
 * position, tree state and location are stored in application settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RENNOTIA.Windows.Forms;

namespace SpreadsheetGear.Windows.Forms
{
	/// <summary>
	/// The RangeExplorer provides access to the properties, validation settings,
	/// hyperlinks and conditional formatting of the current selection of the specified <see cref="IWorkbookSet"/>.
	/// </summary>
	public class RangeExplorer : ExplorerBase
	{
		/// <summary>
		/// Categories chosen at construction, exposed read-only through CategoryFlags.
		/// </summary>
		RangeExplorerCategoryFlags _categoryFlags;
		/// <summary>
		/// Root node for the selection, created once in the constructor; conditional format checks
		/// and refreshes go through it.
		/// </summary>
		ExplorerNode2.RangeNode _rangeNode = null;
		
		// Panels
		HyperlinkProperties _propsHyperlink = null;
		/// <summary>
		/// Cached data for the hyperlink panel (above) and the validation panel. Null forces the
		/// next check to build new data, and that check then reports a change.
		/// </summary>
		ValidationProperties _propsValidation = null;

		// Layout flags - reset at the end of each operation...
		PrintFlags _flags = PrintFlags.None;

		/// <summary>Creates a RangeExplorer for the specified workbook set showing all categories.</summary>
		public RangeExplorer(IWorkbookSet workbookSet) 
			: this(workbookSet, RangeExplorerCategoryFlags.All) 
		{
		}

		/// <summary>Creates a RangeExplorer for the specified workbook set showing the specified categories.</summary>
		public RangeExplorer(IWorkbookSet workbookSet, RangeExplorerCategoryFlags categoryFlags) : base(workbookSet)
		{
			InitializeComponent();
			_categoryFlags = categoryFlags;
			// EndUpdate sits in finally so the update bracket is closed even if building the root
			// node throws.
			BeginUpdate();
			try 
			{
				_rangeNode = new ExplorerNode2.RangeNode(this);
				ActivateInfo = ActivationHelper.CreateActivateInfo(_rangeNode, null, true, false, false, false);
			}
			finally 
			{
				EndUpdate();
			}
		}
  	
		/// <summary>
		/// Ignores every change until the tree has nodes. Each case only ORs bits into _flags or
		/// clears caches, so many changes can pile up. InvalidateFlagsBegin then makes
		/// FinishInvalidateFlags act once on everything gathered.
		/// </summary>
		internal override void OnStateChange(StateChangeEventArgs e)
		{
			if (HasNodes)
			{
				KeyCode stateChangeType = e.GetChangeType();
				switch (stateChangeType)
				{
					case KeyCode.ParentChanged:
						InvalidateFlagAll();
						break;
					case KeyCode.Style:
						// Value changes stale only the current panel. Format changes also stale
						// the conditional format nodes. Hyperlink, validation, conditional format
						// and data changes also drop the cache of whichever panel is not shown.
						switch (e.GetContentChangeType())
						{
							case NameChangeKind.Values:
								InvalidateFlagCurrentPanel();
								break;
							case NameChangeKind.Format:
								InvalidateFlagCurrentPanel();
								InvalidateFlagConditionalFormatNodes();
								break;
							case NameChangeKind.Hyperlink:
							case NameChangeKind.Validation:
							case NameChangeKind.ConditionalFormats:
							case NameChangeKind.Data:
								// false keeps the shown panel's cache, so the later check compares
								// against it and rebuilds only if CheckProperties reports a
								// difference.
								InvalidateFlagCurrentPanelChecked(false);
								InvalidateFlagConditionalFormatNodes();
								break;
							case NameChangeKind.Selection:
								InvalidateFlagCurrentPanelChecked(false);
								break;
						}
						break;	
					case KeyCode.InvalidateFlagsBegin:
						FinishInvalidateFlags();
						break;
					case KeyCode.Active:
						if (e.GetActive() == ChangeFlagByte.None)
						{
							InvalidateFlagCurrentPanel();
						}
						break;
					case KeyCode.Calculation:
						ChangeReason calculationType = e.GetCalculationType();
						if (calculationType == ChangeReason.Calculated)
						{
							InvalidateFlagCurrentPanel();
						}
						break;
					case KeyCode.ConditionalFormats:
						if (e.GetConditionalFormatFlag() == ConditionalFormatFlagByte.None)
						{
							// true drops both caches, so a shown hyperlink or validation panel is
							// always rebuilt on the next finish.
							InvalidateFlagCurrentPanelChecked(true);
							InvalidateFlagConditionalFormatNodes();
						}
						break;
					case KeyCode.Content:
						InvalidateFlagCurrentPanel();
						break;
					case KeyCode.PanelChanged:
						if (CurrentPanelType == ZoomLevel.RangeProperties)
						{
							InvalidateFlagCurrentPanel();
						}
						break;
					case KeyCode.DefaultColumnWidthChanged:
					case KeyCode.ShowFormulasChanged:
					case KeyCode.OptionsChanged:
					case KeyCode.WorkbookViewMinimizedStatusChanged:
						InvalidateFlagCurrentPanelChecked(true);
						Failsafe();
						InvalidateFlagConditionalFormatNodes();
						break;
					case KeyCode.ReferenceStyleChanged:
						InvalidateFlagCurrentPanelChecked(true);
						InvalidateFlagConditionalFormatNodes();
						break;
				}
			}
		}

		// Layout flags - reset at the end of each operation...
		bool IsLayoutFlags => _flags != PrintFlags.None;

		bool IsLayoutFlagConditionalFormatNodes => (_flags & PrintFlags.ConditionalFormatNodes) != 0; 
		
		/// <summary>
		/// Marks every view stale and drops both panel caches, used when the parent changes.
		/// </summary>
		void InvalidateFlagAll()
		{
			_flags |= PrintFlags.All; 
			_propsHyperlink = null;
			_propsValidation = null;
		}
		
		void InvalidateFlagCurrentPanel()
		{
			_flags |= PrintFlags.CurrentPanel;
		}
	
		/// <summary>
		/// Example: with the validation panel shown and delete false, CurrentPanelValidation is
		/// set, _propsHyperlink is nulled and _propsValidation is kept. Any other panel type gets a
		/// plain CurrentPanel flag, and both caches are cleared.
		/// </summary>
		void InvalidateFlagCurrentPanelChecked(bool delete)
		{
			bool deleteHyperlink = true;
			bool deleteValidation = true;
			switch (CurrentPanelType)
			{
				case ZoomLevel.HyperlinkProperties:
					_flags |= PrintFlags.CurrentPanelHyperlink;
					deleteHyperlink = delete;
					break;
				case ZoomLevel.ValidationProperties:
					_flags |= PrintFlags.CurrentPanelValidation;
					deleteValidation = delete;
					break;
				default:
					InvalidateFlagCurrentPanel();
					break;
			}
			if (deleteHyperlink)
			{
				_propsHyperlink = null;
			}
			if (deleteValidation)
			{
				_propsValidation = null;
			}
		}
		
		void InvalidateFlagConditionalFormatNodes() 
		{
			_flags |= PrintFlags.ConditionalFormatNodes;
		}

		/// <summary>
		/// Works on the snapshot passed in. Bits added here change only the local copy, never
		/// _flags. A hyperlink or validation change is turned into a CurrentPanel bit, so
		/// UITreePanels runs at most once.
		/// </summary>
		void CheckLayout(PrintFlags layoutFlags)
		{
			// Check for conditional formatting changes
			if ((layoutFlags & PrintFlags.ConditionalFormatNodes) != 0)
			{
				RangeNode.RefreshConditionalFormats();
			}

			// Check for hyperlink changes
			if ((layoutFlags & PrintFlags.CurrentPanelHyperlink) != 0 && CheckHyperlink())
			{
				layoutFlags |= PrintFlags.CurrentPanel;
			}

			// Check for validation changes
			if ((layoutFlags & PrintFlags.CurrentPanelValidation) != 0 && CheckValidation())
			{
				layoutFlags |= PrintFlags.CurrentPanel;
			}

			// Check the current panel
			if ((layoutFlags & PrintFlags.CurrentPanel) != 0)
			{
				UITreePanels();
			}
		}
	
		/// <summary>
		/// Returns false unless the hyperlink panel is current. It returns true when the cache had
		/// to be created or CheckProperties reports a change, and the cache stays filled for later
		/// comparisons.
		/// </summary>
		private bool CheckHyperlink()
		{
			bool invalidate = false;
			if (CurrentPanelType == ZoomLevel.HyperlinkProperties) 
			{
				if (_propsHyperlink == null)
				{				
					_propsHyperlink = new HyperlinkProperties();
					invalidate = true;
				}
				invalidate |= _propsHyperlink.CheckProperties(UIManager);
			}
			return invalidate;
		}
		
		private bool CheckValidation()
		{
			bool invalidate = false;
			if (CurrentPanelType == ZoomLevel.ValidationProperties) 
			{
				if (_propsValidation == null) 
				{
					_propsValidation = new ValidationProperties();
					invalidate = true;
				}
				invalidate |= _propsValidation.CheckProperties(UIManager);
			}
			return invalidate;
		}

		/// <summary>
		/// Order matters: the nodes are rebuilt before CheckLayout and UITreePanelsEnsureActive
		/// touch the panels. The conditional format test is read before _flags is cleared.
		/// </summary>
		void FinishInvalidateFlags()
		{
			if (IsLayoutFlags)
			{
				bool invalidateConditionalFormatNodes = false;
				if (IsLayoutFlagConditionalFormatNodes)
				{
					invalidateConditionalFormatNodes = RangeNode.HasConditionalFormats();
				}
				PrintFlags layoutFlags = _flags;
				// Cleared before the refresh calls, so any flag raised while they run survives for
				// the next round instead of being wiped.
				_flags = PrintFlags.None;
				UITreeNodes(invalidateConditionalFormatNodes);
				CheckLayout(layoutFlags);
				UITreePanelsEnsureActive();
			}
			// Runs even when no flag was set, so every InvalidateFlagsBegin is matched.
			EndStateChange();
		}

		internal RangeExplorerCategoryFlags CategoryFlags => _categoryFlags;

		internal override Panel MainPanel => splitContainerMain.Panel2;

		/// <summary>
		/// Size, splitter distance and tree state read and write Properties.Settings.Default
		/// directly. Location is bound to it in InitializeComponent.
		/// </summary>
		internal override Size SettingSize
		{
			get => Properties.Settings.Default.RangeExplorerSize;
			set => Properties.Settings.Default.RangeExplorerSize = value;
		}

		internal override int SettingSplitterDistance
		{
			get => Properties.Settings.Default.RangeExplorerSplitterDistance;
			set => Properties.Settings.Default.RangeExplorerSplitterDistance = value;
		}

		internal override string SettingTreeViewState
		{
			get => Properties.Settings.Default.RangeExplorerTreeViewState;
			set => Properties.Settings.Default.RangeExplorerTreeViewState = value;
		}

		internal override SplitContainer SplitContainer => splitContainerMain;

		internal override ToolStripStatusLabel StatusLabel => statusLabel;

		internal override TreeView TreeView => treeViewMain;

		/// <summary>
		/// Activation and deactivation of this form are reported to UIManager.
		/// </summary>
		private void Form_Activated(object sender, EventArgs e) 
		{
			UIManager.RangeExplorerFormActive();
		}
		
		private void Form_Deactivate(object sender, EventArgs e) 
		{
			UIManager.RangeExplorerFormInactive();
		}

		private void StatusClose_Click(object sender, EventArgs e)
		{ 
			Close();
		}

		private void ExpandAll_Click(object sender, System.EventArgs e)
		{
			ExpandNodeAll();
		}

		private void CollapseAll_Click(object sender, System.EventArgs e)
		{
			CollapseNodeAll();
		}

		private void AddConditionalFormat_Click(object sender, System.EventArgs e)
		{
			SelectedRangeExplorerNode.AddNewItem();
		}

		private void IncreaseCFPriority_Click(object sender, System.EventArgs e)
		{
			SelectedRangeExplorerNode.OnActivated2();
		}

		private void DecreaseCFPriority_Click(object sender, System.EventArgs e)
		{
			SelectedRangeExplorerNode.OnDeactivated();
		}

		private void Delete_Click(object sender, System.EventArgs e)
		{
			SelectedNode.OnActivated();
		}

		private void Menu_Opened(object sender, EventArgs e)
		{
			ContextMenuHelper.ShowKeyboardCues(((ToolStripDropDownMenu)sender).Items);
		}

		/// <summary>
		/// Visibility and enabled state of each item are recomputed from the selected node every
		/// time the menu opens, inside an update bracket closed by finally.
		/// </summary>
		private void Menu_Opening(object sender, CancelEventArgs e)
		{
			BeginUpdate();
			try
			{
				ExplorerNode2 node = SelectedRangeExplorerNode;

				// Expand/Collapse
				expandAllMenuItem.Enabled = node.HasNodes();
				collapseAllMenuItem.Enabled = node.IsNodeExpanded();

				// Conditional formats
				addConditionalFormatMenuItem.Visible = node.IsContainer();
				addConditionalFormatMenuItem.Enabled = node.IsAvailable();
				increaseCFPriorityMenuItem.Visible = node.IsSelectable();
				increaseCFPriorityMenuItem.Enabled = node.IsExpandable();
				decreaseCFPriorityMenuItem.Visible = node.IsChecked();
				decreaseCFPriorityMenuItem.Enabled = node.IsReadOnly();

				// Delete
				deleteMenuItem.Visible = node.CanSelect();
				deleteMenuItem.Enabled = node.CanActivate();  
			}
			finally 
			{
				EndUpdate();
			}
		}
		
		ExplorerNode2.RangeNode RangeNode => _rangeNode;

		/// <summary>
		/// Casts the tree's selected node, so every node placed in this tree is expected to be an
		/// ExplorerNode2.
		/// </summary>
		ExplorerNode2 SelectedRangeExplorerNode => (ExplorerNode2)TreeView.SelectedNode;

		/// <summary>Releases the resources used by this object.</summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the context menu strip, which is created with it, so disposing it
			// also disposes the menu.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Generated Code
		private IContainer components;
		private SplitContainer splitContainerMain;
		private TreeView treeViewMain;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel statusLabel;
		private ToolStripDropDownButton statusButtonClose;
		private ContextMenuStrip treeViewContextMenuStrip;
		private ToolStripMenuItem expandAllMenuItem;
		private ToolStripMenuItem collapseAllMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem addConditionalFormatMenuItem;
		private ToolStripMenuItem increaseCFPriorityMenuItem;
		private ToolStripMenuItem decreaseCFPriorityMenuItem;
		private ToolStripMenuItem deleteMenuItem;

		/// <summary>Component initialization code.</summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.treeViewMain = new System.Windows.Forms.TreeView();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusButtonClose = new System.Windows.Forms.ToolStripDropDownButton();
			this.treeViewContextMenuStrip = new ContextMenuStrip(this.components);
			this.expandAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.collapseAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.addConditionalFormatMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.increaseCFPriorityMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.decreaseCFPriorityMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();

			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.treeViewContextMenuStrip.SuspendLayout();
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

			this.treeViewMain.AllowDrop = true;
			this.treeViewMain.ContextMenuStrip = treeViewContextMenuStrip;
			this.treeViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewMain.HideSelection = false;
			this.treeViewMain.HotTracking = true;
			this.treeViewMain.Location = new System.Drawing.Point(0, 0);
			this.treeViewMain.Name = "treeViewMain";
			this.treeViewMain.Size = new System.Drawing.Size(180, 188);
			this.treeViewMain.TabIndex = 0;
			this.treeViewMain.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterCollapse);
			this.treeViewMain.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterExpand);
			this.treeViewMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
			this.treeViewMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TreeView_MouseUp);
			this.treeViewMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TreeView_MouseDown);

			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.statusLabel,this.statusButtonClose});
			this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.statusStrip.Location = new System.Drawing.Point(0, 188);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(312, 22);
			this.statusStrip.TabIndex = 1;
			this.statusStrip.Text = "statusStrip";

			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(43, 17);
			this.statusLabel.Text = "Ready";

			this.statusButtonClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.statusButtonClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.statusButtonClose.Margin = new System.Windows.Forms.Padding(0, 2, 10, 0);
			this.statusButtonClose.Name = "statusButtonClose";
			this.statusButtonClose.ShowDropDownArrow = false;
			this.statusButtonClose.Size = new System.Drawing.Size(42, 20);
			this.statusButtonClose.Text = "Close";
			this.statusButtonClose.Click += new System.EventHandler(this.StatusClose_Click);

			this.treeViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.expandAllMenuItem,this.collapseAllMenuItem,this.toolStripSeparator1,this.addConditionalFormatMenuItem,this.increaseCFPriorityMenuItem,this.decreaseCFPriorityMenuItem,this.toolStripSeparator2,this.deleteMenuItem});
			this.treeViewContextMenuStrip.Name = "treeViewContextMenuStrip";
			this.treeViewContextMenuStrip.Size = new System.Drawing.Size(209, 120);
			this.treeViewContextMenuStrip.Opened += new System.EventHandler(this.Menu_Opened);
			this.treeViewContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.Menu_Opening);

			this.expandAllMenuItem.Name = "expandAllMenuItem";
			this.expandAllMenuItem.Size = new System.Drawing.Size(208, 22);
			this.expandAllMenuItem.Text = "E&xpand All";
			this.expandAllMenuItem.Click += new System.EventHandler(this.ExpandAll_Click);

			this.collapseAllMenuItem.Name = "collapseAllMenuItem";
			this.collapseAllMenuItem.Size = new System.Drawing.Size(208, 22);
			this.collapseAllMenuItem.Text = "Co&llapse All";
			this.collapseAllMenuItem.Click += new System.EventHandler(this.CollapseAll_Click);

			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(205, 6);

			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(205, 6);

			this.addConditionalFormatMenuItem.Name = "addConditionalFormatMenuItem";
			this.addConditionalFormatMenuItem.Size = new System.Drawing.Size(208, 22);
			this.addConditionalFormatMenuItem.Text = "&New Conditional Format";
			this.addConditionalFormatMenuItem.Click += new System.EventHandler(this.AddConditionalFormat_Click);

			this.increaseCFPriorityMenuItem.Name = "increaseCFPriorityMenuItem";
			this.increaseCFPriorityMenuItem.Size = new System.Drawing.Size(208, 22);
			this.increaseCFPriorityMenuItem.Text = "Move Priority &Up";
			this.increaseCFPriorityMenuItem.Click += new System.EventHandler(this.IncreaseCFPriority_Click);

			this.decreaseCFPriorityMenuItem.Name = "decreaseCFPriorityMenuItem";
			this.decreaseCFPriorityMenuItem.Size = new System.Drawing.Size(208, 22);
			this.decreaseCFPriorityMenuItem.Text = "M&ove Priority Down";
			this.decreaseCFPriorityMenuItem.Click += new System.EventHandler(this.DecreaseCFPriority_Click);

			this.deleteMenuItem.Name = "deleteMenuItem";
			this.deleteMenuItem.Size = new System.Drawing.Size(208, 22);
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += new System.EventHandler(this.Delete_Click);

			// 
			// RangeExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(312, 210);
			this.Controls.Add(this.splitContainerMain);
			this.Controls.Add(this.statusStrip);
			this.DataBindings.Add(new System.Windows.Forms.Binding("Location", Properties.Settings.Default, "RangeExplorerLocation", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.Location = Properties.Settings.Default.RangeExplorerLocation;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(320, 239);
			this.Name = "RangeExplorer";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SpreadsheetGear Range Explorer";
			this.Deactivate += new System.EventHandler(this.Form_Deactivate);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form_Closed);
			this.Activated += new System.EventHandler(this.Form_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Closing);
			this.Load += new System.EventHandler(this.Form_Load);
			this.Shown += new System.EventHandler(this.Form_Shown);
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.treeViewContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
