using System;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;

#if !NO_PUBLIC
#pragma warning disable 1591

namespace SpreadsheetGear.Windows.Forms
{
	/// <summary><c>ShapeExplorer</c> is a <c>Form</c> used to inspect shape information at design or run-time.</summary>
	/// <remarks>
	/// <p>Create an instance of <c>ShapeExplorer</c>, passing the desired workbook set in the constructor, and show the form.</p>
	/// <p>The <c>ShapeExplorerCategoryFlags</c> constructor argument allows you to show or hide categories of shape information.</p>
	/// </remarks>
	/// <example>
	/// This example demonstrates how to create and use a <see cref="SpreadsheetGear.Windows.Forms.ShapeExplorer"/>.
	/// <code lang="C#">
	/// void RunShapeExplorer(SpreadsheetGear.IWorkbookSet workbookSet)
	/// {
	///		SpreadsheetGear.Windows.Forms.ShapeExplorer shapeExplorer = new SpreadsheetGear.Windows.Forms.ShapeExplorer(workbookSet);
	///		shapeExplorer.Text = "SpreadsheetGear Shape Explorer";
	///		shapeExplorer.Show();
	/// }
	/// </code>
	/// <code lang="Visual Basic">
	/// Sub RunShapeExplorer(ByVal workbookSet As SpreadsheetGear.IWorkbookSet)
	///		Dim shapeExplorer As SpreadsheetGear.Windows.Forms.ShapeExplorer = New SpreadsheetGear.Windows.Forms.ShapeExplorer(workbookSet)
	///		shapeExplorer.Text = "SpreadsheetGear Shape Explorer"
	///		shapeExplorer.Show()
	/// End Sub
	/// </code>
	/// </example>
	public partial class ShapeExplorer : RENNOTIA.Windows.Forms.ExplorerBase
	{
		/// <summary>Initializes an instance of SpreadsheetGear.Windows.Forms.ShapeExplorer.</summary>
		/// <param name="workbookSet">The <see cref="SpreadsheetGear.IWorkbookSet"/> containing shapes to inspect.</param>
		public ShapeExplorer(IWorkbookSet workbookSet) : this(workbookSet, ShapeExplorerCategoryFlags.All) {}
		
		/// <summary>Initializes an instance of SpreadsheetGear.Windows.Forms.ShapeExplorer.</summary>
		/// <param name="workbookSet">The <see cref="SpreadsheetGear.IWorkbookSet"/> containing shapes to inspect.</param>
		/// <param name="categoryFlags">The categories of shape information to inspect.  One or more <see cref="SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags"/>, ORed together.</param>
		public ShapeExplorer(IWorkbookSet workbookSet, ShapeExplorerCategoryFlags categoryFlags) : base(workbookSet)
		{
			InitializeComponent();
			_categoryFlags = categoryFlags;
			this.BeginConstructor();
			try
			{
				_shapeNode = new ShapeTreeNode(this);
				this.ActivateInfo = ActivationHelper.Create(_shapeNode, null, true, false, false, false);
			}
			finally { this.EndConstructor(); }
		}

		#region Invalidate project node attributes and layout in response to state changes in the application.
		internal override void OnStateChange(StateChangeEventArgs e)
		{
			if (this.HasNodes)
			{
				KeyCode id = e.GetKeyCode();

				// If any of the following events occur, format nodes must be recreated.
				if ((id == KeyCode.ShapesChanged)
					|| (id == KeyCode.ShapeAdded)
					|| (id == KeyCode.ShapeRemoved)
					|| (id == KeyCode.ShapeFormatChanged)
					|| (id == KeyCode.ShapeOrderChanged)
					|| (id == KeyCode.ShapeGroupingChanged))
				{
					this.InvalidateFlagFormatNodes();
					return;
				}

				// Invalidate all visible items.
				if (id == KeyCode.SettingsChanged)
				{
					this.InvalidateFlagAll();
					return;
				}

				// Apply the collected invalidation flags.
				if (id == KeyCode.SelectionChanged)
				{
					this.FinishInvalidateFlags();
					return;
				}

				if (id == KeyCode.PanelChanged)
				{
					switch (e.GetPanelChangeKind())
					{
						case PanelChangeKind.Added:
						case PanelChangeKind.Removed:
						case PanelChangeKind.Renamed:
						case PanelChangeKind.Moved:
						case PanelChangeKind.Resized:
						case PanelChangeKind.Activated:
						case PanelChangeKind.Deactivated:
							this.InvalidateFlagCurrentPanel();
							return;
						default:
							return;
					}
				}

				if (id == KeyCode.FlagChanged)
				{
					ChangeFlagByte cf = e.GetChangeFlag();
					if (cf == 0)
					{
						this.InvalidateFlagCurrentPanel();
						return;
					}
				}

				if (id == KeyCode.ReasonChanged)
				{
					ChangeReason ce = e.GetChangeReason();
					if (ce == ChangeReason.Activate)
					{
						this.InvalidateFlagCurrentPanel();
						return;
					}
				}

				if (id == KeyCode.ConditionalFormatChanged)
				{
					ConditionalFormatFlagByte bz = e.GetConditionalFormatFlag();
					if (bz == 0)
					{
						this.InvalidateFlagFormatNodes();
						return;
					}
				}

				if (id == KeyCode.ZoomChanged)
				{
					if (this.CurrentPanelType == ZoomLevel.Detail)
						this.InvalidateFlagCurrentPanel();
				}
			}
		}
		#endregion Invalidate project node attributes and layout in response to state changes in the application.

		#region Private members related to invalidating and layout flags.

		bool IsLayoutFlags { get { return _flags != SaveMode.None; } }
		bool IsLayoutFlagFormatNodes { get { return ((_flags & SaveMode.FormatNodes) != 0); } }

		// After invalidating a flag, a layout flag is expected to follow.
		void InvalidateFlagAll() { _flags |= SaveMode.All; }
		void InvalidateFlagCurrentPanel() { _flags |= SaveMode.CurrentPanel; }
		void InvalidateFlagFormatNodes() { _flags |= SaveMode.All; }

		void CheckLayout(SaveMode layoutFlags)
		{
			if ((layoutFlags & SaveMode.FormatNodes) != 0)
				this.ShapeNode.Refresh(false);
			if ((layoutFlags & SaveMode.CurrentPanel) != 0)
				this.ShowMainPanel();
		}
		#endregion ShapeExplorer private members.

		void FinishInvalidateFlags()
		{
			if (this.IsLayoutFlags)
			{
				// Format nodes need not be invalidated if the WorkbookSet's state
				// is the same as at the previous selection change.
				ViewOptions2 id = this.ActiveValidator.GetViewOptions();
				if (id == _lastFormatFlags)
					_flags &= ~SaveMode.FormatNodes;
				_lastFormatFlags = id;

				// Cache and reset _flags.
				bool di = this.IsLayoutFlagFormatNodes;
				SaveMode dk = _flags;
				_flags = SaveMode.None;

				// Invalidate format nodes.
				this.InvalidateFormatNodes(di);

				// Layout to match invalidated nodes.
				this.CheckLayout(dk);

				// Layout the panels whose visibility has just changed.
				this.ShowPanels();
			}
		}

		ShapeTreeNode _shapeNode;
		SaveMode _flags;
		ViewOptions2 _lastFormatFlags;
		ShapeExplorerCategoryFlags _categoryFlags;
		internal ShapeExplorerCategoryFlags CategoryFlags { get { return _categoryFlags; } }

		#region ExplorerBase overrides.
		internal override Panel MainPanel { get { return splitContainerMain.Panel2; } }
		internal override Size SettingSize { get { return global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.ShapeExplorerSize; } set { global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.ShapeExplorerSize = value; } }
		internal override int SettingSplitterDistance { get { return global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.ShapeExplorerSplitterDistance; } set { global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.ShapeExplorerSplitterDistance = value; } }
		internal override string SettingTreeViewState { get { return global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.ShapeExplorerTreeViewState; } set { global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.ShapeExplorerTreeViewState = value; } }
		internal override SplitContainer SplitContainer { get { return splitContainerMain; } }
		internal override ToolStripStatusLabel StatusLabel { get { return statusLabel; } }
		internal override TreeView TreeView { get { return treeViewMain; } }
		#endregion ExplorerBase overrides.

		private ShapeTreeNode ShapeNode { get { return _shapeNode; } }

		#region Click methods.
		private void StatusClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		#endregion
	}
}

#pragma warning restore 1591
#endif
