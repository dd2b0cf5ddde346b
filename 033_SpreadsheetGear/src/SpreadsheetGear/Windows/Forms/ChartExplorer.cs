/*
 * Windows Forms explorer window that shows a chart as a tree on the left and a detail panel on the
 * right, built on ExplorerBase. State-change events are sorted by kind and change target into
 * layout bits gathered in _flags, and nothing is laid out right away. When an event of kind
 * KeyCode.Back arrives, FinishInvalidateFlags takes and clears those bits and lays out the flagged
 * parts of the root chart node. It then refreshes the selected node and applies pending tree
 * state. Context menu items are set up from the selected node each time the menu opens, and clicks
 * go to that node; window size, splitter, tree state and location persist in application settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SG = SpreadsheetGear;

namespace SpreadsheetGear.Windows.Forms
{
	public class ChartExplorer : SG.Windows.Forms.ExplorerBase
	{
		/// <summary>
		/// Shows every category by passing ChartExplorerCategoryFlags.All to the other constructor.
		/// </summary>
		public ChartExplorer(IWorkbookSet workbookSet) : this(workbookSet, ChartExplorerCategoryFlags.All)
		{}

		public ChartExplorer(IWorkbookSet workbookSet, ChartExplorerCategoryFlags categoryFlags) : base(workbookSet)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Set before the root node is built with this explorer, so the value is already in
			// place for anything reading CategoryFlags during that construction.
			_categoryFlags = categoryFlags;

			// The try/finally keeps BeginUiLock and EndUiLock paired even if building the root
			// node or its activator throws.
			BeginUiLock();
			try
			{
				_chartNode = new ChartExplorerNode.ChartRootNode(this);
				ActivateInfo = new ActivationHelper.NodeActivator(_chartNode, null, true, false, false, false);
			}
			finally
			{
				EndUiLock();
			}
		}

		/// <summary>
		/// Ignored until the tree has nodes. Most kinds only add flags, and Back flushes them.
		/// Example: Enter with target Series sets Header and Grid; a later Back lays out the series
		/// node and refreshes the selected node.
		/// </summary>
		internal override void OnStateChange(StateChangeEventArgs eventArgs)
		{
			if (HasNodes)
			{
				switch (eventArgs.GetKind())
				{
					case KeyCode.Escape:
						InvalidateFlagAll();
						break;

					case KeyCode.Enter:
						switch (eventArgs.GetChangeTarget())
						{
							case ChangeTarget.ChartArea:
							case ChangeTarget.PlotArea:
							case ChangeTarget.Legend:
							case ChangeTarget.ChartTitle:
							case ChangeTarget.Axis:
							case ChangeTarget.AxisTitle:
							case ChangeTarget.Point:
							case ChangeTarget.DataLabels:
							case ChangeTarget.ErrorBars:
							case ChangeTarget.Walls:
							case ChangeTarget.Floor:
							case ChangeTarget.Gridlines:
								InvalidateFlagCurrentPanel(); break;
							case ChangeTarget.Trendline:
								InvalidateFlagTrendlineNodes(); break;
							// A series-collection change flags both the series and trendline
							// nodes, while a Trendline change flags only the latter.
							case ChangeTarget.SeriesCollection:
								InvalidateFlagSeriesNodes();
								InvalidateFlagTrendlineNodes(); break;
							case ChangeTarget.Series:
								InvalidateFlagSeriesNodes(); break;
							case ChangeTarget.ChartType:
								InvalidateFlagAll(); break;
						}
						break;

					case KeyCode.Home:
						switch (eventArgs.GetPanelChangeKind())
						{
							case PanelChangeKind.Added:
							case PanelChangeKind.Removed:
							case PanelChangeKind.Changed:
							case PanelChangeKind.Reset:
								InvalidateFlagCurrentPanel(); break;
						}
						break;

					case KeyCode.Back:
						FinishInvalidateFlags();
						break;

					case KeyCode.End:
						// Acts only when the event carries no change flags.
						if (eventArgs.GetChangeFlags() == 0)
							InvalidateFlagCurrentPanel();
						break;

					case KeyCode.Left:
						if (eventArgs.GetChangeReason() == ChangeReason.Value)
							InvalidateFlagCurrentPanel();
						break;

					case KeyCode.Space:
						// Invalidates everything only when the event carries no conditional format
						// flags.
						if (eventArgs.GetConditionalFormatFlags() == 0)
							InvalidateFlagAll();
						break;

					case KeyCode.CapsLock:
					case KeyCode.NumLock:
						InvalidateFlagCurrentPanel();
						break;

					case KeyCode.Control:
					case KeyCode.Pause:
					case KeyCode.PrintScreen:
					case KeyCode.Apps:
						// These kinds also mark the tree state dirty, besides invalidating all
						// layout.
						MarkTreeStateDirty();
						InvalidateFlagAll();
						break;
				}
			}
		}

		#region Layout Operations
		private bool IsLayoutFlags
		{
			get { return _flags != PatternOptions.None; }
		}
		private bool IsLayoutFlagAxesNodes
		{
			get { return (_flags & PatternOptions.Footer) != 0; }
		}
		private bool IsLayoutFlagSeriesNodes
		{
			get { return (_flags & PatternOptions.Grid) != 0; }
		}

		/// <summary>
		/// Each method ORs bits into _flags, so repeated calls change nothing and different calls
		/// add up until the next flush. The three node-specific methods each include Header, so the
		/// selected node is refreshed with them.
		/// </summary>
		private void InvalidateFlagAll()
		{
			_flags |= PatternOptions.All;
		}
		private void InvalidateFlagCurrentPanel()
		{
			_flags |= PatternOptions.Header;
		}
		private void InvalidateFlagAxesNodes()
		{
			_flags |= PatternOptions.Header | PatternOptions.Footer;
		}
		private void InvalidateFlagSeriesNodes()
		{
			_flags |= PatternOptions.Header | PatternOptions.Grid;
		}
		private void InvalidateFlagTrendlineNodes()
		{
			_flags |= PatternOptions.Header | PatternOptions.Titles;
		}
		
		/// <summary>
		/// Lays out axes, series and trendline nodes in that order, and refreshes the selected node
		/// only after those layouts.
		/// </summary>
		private void CheckLayout(PatternOptions layoutFlags)
		{
			if ((layoutFlags & PatternOptions.Footer) != 0)
				ChartNode.LayoutAxesNode();
			if ((layoutFlags & PatternOptions.Grid) != 0)
				ChartNode.LayoutSeriesNode();
			if ((layoutFlags & PatternOptions.Titles) != 0)
				ChartNode.LayoutTrendlinesNode();
			if ((layoutFlags & PatternOptions.Header) != 0)
				RefreshSelectedNode();
		}

		private void FinishInvalidateFlags()
		{
			if (IsLayoutFlags)
			{
				// True when axes or series bits are pending. Example: Header|Grid gives true,
				// while Header alone gives false.
				bool expandAxesNode = IsLayoutFlagAxesNodes ||
					IsLayoutFlagSeriesNodes;

				// _flags is copied and cleared before layout runs, so any invalidation raised
				// during layout stays pending for the next flush instead of being wiped.
				PatternOptions flags = _flags;
				_flags = PatternOptions.None;

				SetUpdatesSuspended(expandAxesNode);
				CheckLayout(flags);
				ResumeUpdates();
			}

			// Runs on every flush, even when no layout bits were pending.
			ApplyPendingTreeState();
		}
		#endregion

		#region Properties
		internal ChartExplorerCategoryFlags CategoryFlags
		{
			get { return _categoryFlags; }
		}

		/// <summary>
		/// Panel2 is the resizable side, since the split container fixes Panel1.
		/// </summary>
		internal override Panel MainPanel
		{
			get { return splitContainerMain.Panel2; }
		}

		internal override System.Drawing.Size SettingSize
		{
			// Each setting property reads and writes its own ChartExplorer key in the shared
			// application settings.
			get { return Properties.Settings.Default.ChartExplorerSize; }
			set { Properties.Settings.Default.ChartExplorerSize = value; }
		}

		internal override int SettingSplitterDistance
		{
			get { return Properties.Settings.Default.ChartExplorerSplitterDistance; }
			set { Properties.Settings.Default.ChartExplorerSplitterDistance = value; }
		}

		internal override string SettingTreeViewState
		{
			get { return Properties.Settings.Default.ChartExplorerTreeViewState; }
			set { Properties.Settings.Default.ChartExplorerTreeViewState = value; }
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
 
		#region Event Handlers
		private void StatusClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void ExpandAll_Click(object sender, System.EventArgs e)
		{
			ExpandSelected();
		}

		private void CollapseAll_Click(object sender, System.EventArgs e)
		{
			CollapseSelected();
		}

		private void AddSeries_Click(object sender, System.EventArgs e)
		{
			// These handlers act on whatever node is selected when the menu item is clicked.
			SelectedChartExplorerNode.OnAddSeries();
		}

		private void AddTrendline_Click(object sender, System.EventArgs e)
		{
			SelectedChartExplorerNode.OnAddTrendline();
		}

		private void Delete_Click(object sender, System.EventArgs e)
		{
			SelectedNode.Delete();
		}

		private void Menu_Opened(object sender, System.EventArgs e)
		{
			// Runs after Opening has set item visibility, so the separator pass sees the final
			// item set.
			ContextMenuHelper.RemoveExtraSeparators(((ContextMenuStrip)sender).Items);
		}

		private void Menu_Opening(object sender, CancelEventArgs e)
		{
			// Every item's visibility and enabled state is taken from the selected node each time
			// the menu opens, inside a UI lock that the finally releases.
			BeginUiLock();
			try
			{
				ChartExplorerNode selectedChartExplorerNode = SelectedChartExplorerNode;
				expandAllMenuItem.Enabled = selectedChartExplorerNode.CanExpandAll();
				collapseAllMenuItem.Enabled = selectedChartExplorerNode.CanCollapseAll();
				addSeriesMenuItem.Visible = selectedChartExplorerNode.CanAddSeriesVisible();
				addSeriesMenuItem.Enabled = selectedChartExplorerNode.CanAddSeries();
				addTrendlineMenuItem.Visible = selectedChartExplorerNode.CanAddTrendlineVisible();
				addTrendlineMenuItem.Enabled = selectedChartExplorerNode.CanAddTrendline();
				deleteMenuItem.Visible = selectedChartExplorerNode.CanDeleteVisible();
				deleteMenuItem.Enabled = selectedChartExplorerNode.CanDelete();
			}
			finally
			{
				EndUiLock();
			}
		}
		#endregion

		#region Private Methods
		private ChartExplorerNode.ChartRootNode ChartNode
		{
			get { return _chartNode; }
		}

		private ChartExplorerNode SelectedChartExplorerNode
		{
			// A direct cast of the tree selection, so a selected TreeNode of any other type throws
			// InvalidCastException.
			get { return (ChartExplorerNode)TreeView.SelectedNode; }
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on explicit disposal, never from a finalizer
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.treeViewMain = new System.Windows.Forms.TreeView();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusButtonClose = new System.Windows.Forms.ToolStripDropDownButton();
			this.treeViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.expandAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.collapseAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.addSeriesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addTrendlineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
			this.splitContainerMain.Panel2.Paint += this.SplitPanel_Paint;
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
			this.treeViewMain.Location = new System.Drawing.Point(0, 0);
			this.treeViewMain.Name = "treeViewMain";
			this.treeViewMain.Size = new System.Drawing.Size(180, 188);
			this.treeViewMain.TabIndex = 0;
			this.treeViewMain.AfterCollapse += this.TreeView_AfterCollapse;
			this.treeViewMain.AfterExpand += this.TreeView_AfterExpand;
			this.treeViewMain.AfterSelect += this.TreeView_AfterSelect;
			this.treeViewMain.MouseUp += this.TreeView_MouseUp;
			this.treeViewMain.MouseDown += this.TreeView_MouseDown;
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
			this.statusLabel.Size = new System.Drawing.Size(43, 17);
			this.statusLabel.Text = "Ready";
			// 
			// statusButtonClose
			// 
			this.statusButtonClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.statusButtonClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.statusButtonClose.Margin = new System.Windows.Forms.Padding(0, 2, 10, 0);
			this.statusButtonClose.Name = "statusButtonClose";
			this.statusButtonClose.ShowDropDownArrow = false;
			this.statusButtonClose.Size = new System.Drawing.Size(42, 20);
			this.statusButtonClose.Text = "Close";
			this.statusButtonClose.Click += this.StatusClose_Click;
			// 
			// treeViewContextMenuStrip
			// 
			this.treeViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllMenuItem,
            this.collapseAllMenuItem,
            this.toolStripSeparator1,
            this.addSeriesMenuItem,
            this.addTrendlineMenuItem,
            this.deleteMenuItem});
			this.treeViewContextMenuStrip.Name = "treeViewContextMenuStrip";
			this.treeViewContextMenuStrip.Size = new System.Drawing.Size(209, 120);
			this.treeViewContextMenuStrip.Opened += this.Menu_Opened;
			this.treeViewContextMenuStrip.Opening += this.Menu_Opening;
			// 
			// expandAllMenuItem
			// 
			this.expandAllMenuItem.Name = "expandAllMenuItem";
			this.expandAllMenuItem.Size = new System.Drawing.Size(208, 22);
			this.expandAllMenuItem.Text = "E&xpand All";
			this.expandAllMenuItem.Click += this.ExpandAll_Click;
			// 
			// collapseAllMenuItem
			// 
			this.collapseAllMenuItem.Name = "collapseAllMenuItem";
			this.collapseAllMenuItem.Size = new System.Drawing.Size(208, 22);
			this.collapseAllMenuItem.Text = "Co&llapse All";
			this.collapseAllMenuItem.Click += this.CollapseAll_Click;
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(205, 6);
			// 
			// addSeriesMenuItem
			// 
			this.addSeriesMenuItem.Name = "addSeriesMenuItem";
			this.addSeriesMenuItem.Size = new System.Drawing.Size(208, 22);
			this.addSeriesMenuItem.Text = "&New Series";
			this.addSeriesMenuItem.Click += this.AddSeries_Click;
			// 
			// addTrendlineMenuItem
			// 
			this.addTrendlineMenuItem.Name = "addTrendlineMenuItem";
			this.addTrendlineMenuItem.Size = new System.Drawing.Size(208, 22);
			this.addTrendlineMenuItem.Text = "&New Trendline";
			this.addTrendlineMenuItem.Click += this.AddTrendline_Click;
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Name = "deleteMenuItem";
			this.deleteMenuItem.Size = new System.Drawing.Size(208, 22);
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += this.Delete_Click;
			// 
			// ChartExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(312, 210);
			this.Controls.Add(this.splitContainerMain);
			this.Controls.Add(this.statusStrip);
			this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default, "ChartExplorerLocation", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.Location = global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.ChartExplorerLocation;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(320, 239);
			this.Name = "ChartExplorer";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SpreadsheetGear Chart Explorer";
			this.FormClosed += this.Form_Closed;
			this.FormClosing += this.Form_Closing;
			this.Load += this.Form_Load;
			this.Shown += this.Form_Shown;
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.treeViewContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Fixed at construction; no shown code changes it.
		/// </summary>
		private ChartExplorerCategoryFlags _categoryFlags;
		private ChartExplorerNode.ChartRootNode _chartNode;
		/// <summary>
		/// Pending layout bits between flushes; None means nothing to lay out.
		/// </summary>
		private PatternOptions _flags;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainerMain;
		private System.Windows.Forms.TreeView treeViewMain;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel statusLabel;
		private System.Windows.Forms.ToolStripDropDownButton statusButtonClose;
		private System.Windows.Forms.ContextMenuStrip treeViewContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem expandAllMenuItem;
		private System.Windows.Forms.ToolStripMenuItem collapseAllMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem addSeriesMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addTrendlineMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
	}
}
