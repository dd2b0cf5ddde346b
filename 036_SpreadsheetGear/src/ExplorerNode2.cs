/*
 * Builds and maintains a Windows Forms explorer tree that mirrors a SpreadsheetGear workbook set.
 * The tree has one root node for the set and a node per workbook. Each workbook node has a node
 * per sheet that is not VeryHidden, plus a defined-names node. Each worksheet node has child nodes
 * for its defined names, outline and page setup. Node kinds override the base's capability flags
 * and actions, and actions run spreadsheet commands through Execute2. Refresh2, SyncSheets and
 * SyncNames then reconcile child nodes with the current collections in place, and a marker in Tag
 * is swapped for the node created by a command.
 */
using System.Windows.Forms;
using SpreadsheetGear;
using SC = SpreadsheetGear.Commands;

/// <summary>
/// Base for every node kind here. Each Can* flag and its Is*Allowed partner defaults to false and
/// each action to a no-op, so a node kind offers only what it overrides. In the overrides, Can* is
/// a constant true for the kinds that offer the action, while Is*Allowed checks the current
/// protection state.
/// </summary>
internal abstract class ExplorerNode2
	: ExplorerNode
{
	internal ExplorerNode2(RENNOTIA.Windows.Forms.ExplorerBase owner)
		: base(owner)
	{
	}

	internal virtual bool CanAddItem
	{
		get { return false; }
	}

	internal virtual bool IsAddAllowed
	{
		get { return false; }
	}

	internal virtual bool CanPasteItem
	{
		get { return false; }
	}

	internal virtual bool IsPasteAllowed
	{
		get { return false; }
	}

	internal virtual bool CanDeleteItem
	{
		get { return false; }
	}

	internal virtual bool IsDeleteAllowed
	{
		get { return false; }
	}

	internal virtual bool CanInsertWorksheet
	{
		get { return false; }
	}

	internal virtual bool IsInsertWorksheetAllowed
	{
		get { return false; }
	}

	internal virtual bool CanCopySheet
	{
		get { return false; }
	}

	internal virtual bool IsCopySheetAllowed
	{
		get { return false; }
	}

	internal virtual bool CanHideSheet
	{
		get { return false; }
	}

	internal virtual bool IsHideSheetAllowed
	{
		get { return false; }
	}

	internal virtual bool CanAddDefinedName
	{
		get { return false; }
	}

	internal virtual bool IsAddDefinedNameAllowed
	{
		get { return false; }
	}

	internal virtual bool CanDropOn
	{
		get { return false; }
	}

	internal virtual bool IsDropAllowed
	{
		get { return false; }
	}

	internal virtual void ResetItems()
	{
	}

	internal virtual void AddPendingWorkbooks()
	{
	}

	internal virtual void AddWorksheet()
	{
	}

	internal virtual void InsertWorksheet()
	{
	}

	internal virtual void CopySheet()
	{
	}

	internal virtual void HideSheet()
	{
	}

	internal virtual void AddDefinedName()
	{
	}

	/// <summary>
	/// Returns true only when neither the workbook set nor the structure of wb is protected, and
	/// the overrides use it as their allowed test. For example, an unprotected set with
	/// wb.ProtectStructure true gives false.
	/// </summary>
	protected bool IsWorkbookProtected(IWorkbook wb)
	{
		return !UIManager.IsWorkbookSetProtected && !wb.ProtectStructure;
	}

	// ****************************************************************

	internal class WorkbookSetNode
		: ExplorerNode2
	{
		/// <summary>
		/// Root node for the workbook set. Its Load also attaches this node to the tree view, so
		/// constructing it is enough to show the tree.
		/// </summary>
		internal WorkbookSetNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorkbookSet mgr)
			: base(owner)
		{
			Load(mgr);
		}

		internal override string NodeName
		{
			get { return "WorkbookSet"; }
		}

		internal override bool CanAddItem
		{
			get { return true; }
		}

		internal override bool IsAddAllowed
		{
			get { return !UIManager.IsWorkbookSetProtected; }
		}

		/// <summary>
		/// Resetting adds a new workbook, passing null as the name argument to
		/// UIManager.AddWorkbook.
		/// </summary>
		internal override void ResetItems()
		{
			AddWorkbook(null);
		}

		/// <summary>
		/// Asks UIManager to add a workbook and returns its result; the out flag reports whether
		/// the add raised an exception.
		/// </summary>
		private WorkbookOpenResult AddWorkbook(string sheetName)
		{
			// The marker is set before the add so that Refresh2, when it creates a node for the
			// new workbook, replaces the marker with that node. It is cleared if the add
			// raised an exception.
			this.Tag = "AddWorkbook";

			bool hadException;
			WorkbookOpenResult command = UIManager.AddWorkbook(sheetName, out hadException);
			if (hadException)
				this.Tag = null;

			return command;
		}

		internal override bool CanPasteItem
		{
			get { return true; }
		}

		internal override bool IsPasteAllowed
		{
			get { return !UIManager.IsWorkbookSetProtected; }
		}

		/// <summary>
		/// Keeps taking names from SpreadsheetUiHelpers.GetWorkbookToPaste and adding them. It
		/// stops when no name is left (null), when an add returns null, or when an add ends without
		/// an exception. So a failed add is followed by an attempt with the next pending name.
		/// </summary>
		internal override void AddPendingWorkbooks()
		{
			string name;
			SC::Command command;
			do
			{
				name = SpreadsheetUiHelpers.GetWorkbookToPaste();
				if (name == null)
					break;

				command = AddWorkbook(name);
			}
			while (command != null && command.HasException);
		}

		internal override object GetKey()
		{
			return mgr;
		}

		/// <summary>
		/// Reuses one WorkbookSetView per ExplorerCache: the view is created and registered only
		/// the first time, and ApplyView then points it at this node's set. The shared view
		/// therefore shows whichever node asked last, and the other node kinds follow the same
		/// pattern with their own view types.
		/// </summary>
		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(WorkbookSetView));
			if (tp == null)
			{
				tp = new WorkbookSetView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((WorkbookSetView)properties).SetWorkbookSet(mgr);
		}

		/// <summary>
		/// Rebuilds the children from scratch, one WorkbookNode per workbook in collection order,
		/// then adds this node as a root of the explorer's TreeView.
		/// </summary>
		internal void Load(IWorkbookSet mgr)
		{
			this.mgr = mgr;
			Text = "WorkbookSet";

			Nodes.Clear();

			for (int i = 0; i < Workbooks.Count; i++)
				Nodes.Add(new WorkbookNode(Explorer, Workbooks[i]));

			Explorer.TreeView.Nodes.Add(this);
		}

		// Update the Workbook nodes based on the current Workbooks.
		internal void Refresh2()
		{
			// Remove nodes for any workbooks that have been removed.
			int i = Nodes.Count;
			// Walks backward so that removing a node does not shift the indices still to be
			// visited.
			while (i-- > 0)
			{
				WorkbookNode node = (WorkbookNode)Nodes[i];
				if (!Workbooks.Contains(node.GetWorkbook()))
					Nodes.Remove(node);
			}

			// Add nodes for any workbooks that have been added.
			int nodeIndex = 0;
			// The second pass walks the workbooks in order with nodeIndex as the expected
			// position. A matching node is only renamed; otherwise a node found elsewhere is moved
			// to that position or a new one is created. Example: with nodes A,B,C and workbooks
			// A,C,D, the first pass drops B, A and C match in place, and D finds nothing at index
			// 2, so a new node is inserted there.
			for (int w=0; w<Workbooks.Count; w++)
			{
				IWorkbook wb = Workbooks[w];
				WorkbookNode node = (nodeIndex < Nodes.Count) ? (WorkbookNode)Nodes[nodeIndex] : null;
				if (node == null || node.GetWorkbook() != wb)
				{
					// Node missing or not in our list.
					// Look for it in the tree.
					node = (WorkbookNode)FindNode(wb);

					if (node == null)
					{
						node = new WorkbookNode(Explorer, wb);

						// A non-null Tag means a command left a marker before the add, and the
						// marker is replaced with the newly created node. Nodes that are only
						// moved leave Tag unchanged.
						if (this.Tag != null)
							this.Tag = node;
					}
					else
						Nodes.Remove(node);

					Nodes.Insert(nodeIndex, node);
				}
				else
					node.Text = wb.Name;

				nodeIndex++;
			}

			ShowInfo(false, false);
		}

		/// <summary>
		/// Delegates to each workbook node to reconcile its sheet nodes; every child is cast to
		/// WorkbookNode, which relies on the set node holding only workbook nodes.
		/// </summary>
		internal void SyncWorkbooks()
		{
			for (int i=0; i < Nodes.Count; i++)
				((WorkbookNode)Nodes[i]).SyncSheets();
		}

		/// <summary>
		/// Same walk as SyncWorkbooks, but reconciles defined names at workbook and sheet level.
		/// </summary>
		internal void SyncWorkbookNodes()
		{
			for (int i=0; i < Nodes.Count; i++)
				((WorkbookNode)Nodes[i]).SyncChildren();
		}

		/// <summary>
		/// With Conditional("DEBUG"), calls to this method are dropped from builds without the
		/// DEBUG symbol. It walks the children in step with the workbooks, casting each child to
		/// WorkbookNode.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		internal void CheckNodes()
		{
			int i=0;
			foreach (ExplorerNode2 node in Nodes)
			{
				WorkbookNode wbNode = (WorkbookNode)node;
				IWorkbook wb = Workbooks[i++];
			}
		}

		private IWorkbooks Workbooks
		{
			get { return mgr.Workbooks; }
		}

		private IWorkbookSet mgr;
	}

	/// <summary>
	/// Node for one workbook. Its children are the sheet nodes in sheet order followed by one
	/// DefinedNamesNode, and it accepts sheet nodes dropped on it to move or copy them relative to
	/// its last sheet node.
	/// </summary>
	private class WorkbookNode
		: ExplorerNode2
	{
		internal WorkbookNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorkbook workbook)
			: base(owner)
		{
			Load(workbook);
		}

		internal override string NodeName
		{
			get { return "Workbook"; }
		}

		internal override bool CanDeleteItem
		{
			get { return true; }
		}

		internal override bool IsDeleteAllowed
		{
			get { return IsWorkbookProtected(GetWorkbook()); }
		}

		/// <summary>
		/// Marks this node so SyncSheets can swap the marker for the new sheet's node, and clears
		/// it when Execute2 returns false. The sheet argument is null here, whereas
		/// SheetNode.InsertWorksheet passes its own sheet.
		/// </summary>
		internal override void AddWorksheet()
		{
			this.Tag = "AddWorksheet";

			InsertWorksheetCommand command = new InsertWorksheetCommand(GetWorkbook(), null);
			if (!Execute2(command))
				this.Tag = null;
		}

		internal override bool CanCreateFolder
		{
			get { return true; }
		}

		internal override bool CanShowProperties
		{
			get { return !UIManager.IsWorkbookSetProtected; }
		}

		/// <summary>
		/// The bool result of SelectWorkbook is discarded through CommandHelper.Ignore, as in
		/// Activate.
		/// </summary>
		internal override void SetSelectionState(bool selected, bool expanded)
		{
			CommandHelper.Ignore<bool>(UIManager.SelectWorkbook(GetWorkbook(), selected, expanded));
		}

		internal override bool CanDelete
		{
			get { return true; }
		}

		internal override bool CanRename
		{
			get { return !UIManager.IsWorkbookSetProtected; }
		}

		internal override void Activate()
		{
			CommandHelper.Ignore<bool>(UIManager.ActivateWorkbook(GetWorkbook()));
		}

		internal override bool CanDropOn
		{
			get { return true; }
		}

		internal override bool IsDropAllowed
		{
			get { return !UIManager.IsWorkbookSetProtected; }
		}

		/// <summary>
		/// A copy of any sheet node is accepted. A move is accepted only for a sheet of this
		/// workbook that is not already the last sheet node, and other node kinds are refused.
		/// </summary>
		internal override bool CanAcceptNode(ExplorerNode node, DragDropEffects effect)
		{
			if (node is SheetNode)
			{
				if (effect == DragDropEffects.Copy)
					return true;

				SheetNode worksheetNode = (SheetNode)node;
				return 
					worksheetNode != this.LastSheetNode &&
					worksheetNode.GetSheet().Workbook == workbook;
			}

			return false;
		}

		/// <summary>
		/// Uses the last sheet node's sheet as destination, with false as the third command
		/// argument; a drop on a sheet node passes true. A move stores the dragged node in Tag, and
		/// a copy stores a marker that SyncSheets replaces with the new node. Both are cleared if
		/// Execute2 returns false, and effects other than Move and Copy do nothing.
		/// </summary>
		internal override void AcceptNode(ExplorerNode node, DragDropEffects effect)
		{
			if (node is SheetNode)
			{
				SheetNode worksheetNode = (SheetNode)node;
				ISheet source = worksheetNode.GetSheet();
				ISheet destination = this.LastSheetNode.GetSheet();

				if (effect == DragDropEffects.Move)
				{
					Tag = worksheetNode;
					MoveSheetCommand command = new MoveSheetCommand(source, destination, false);
					if (!Execute2(command))
						Tag = null;
				}
				else if (effect == DragDropEffects.Copy)
				{
					this.Tag = "CopySheet";
					CopySheetCommand command = new CopySheetCommand(source, destination, false);
					if (!Execute2(command))
						this.Tag = null;
				}
			}
		}

		internal override object GetKey()
		{
			return workbook;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(WorkbookView2));
			if (tp == null)
			{
				tp = new WorkbookView2( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((WorkbookView2)properties).SetWorkbook(workbook);
		}

		internal ISheets GetSheets()
		{
			return this.GetWorkbook().Sheets;
		}

		internal IWorkbook GetWorkbook()
		{
			return workbook;
		}

		/// <summary>
		/// Rebuilds the children: one SheetNode per sheet that is not VeryHidden, then the
		/// workbook-scope DefinedNamesNode last, which SyncSheets relies on.
		/// </summary>
		internal void Load(IWorkbook workbook)
		{
			this.workbook = workbook;
			Text = workbook.Name;

			Nodes.Clear();

			for (int s=0; s < GetSheets().Count; s++)
			{
				ISheet sheet = GetSheets()[s];
				// Don't display VeryHidden sheets.
				if (sheet.Visible != SheetVisibility.VeryHidden)
					Nodes.Add(new SheetNode(Explorer, sheet));
			}

			Nodes.Add(new DefinedNamesNode(Explorer, this.workbook));
		}

		/// <summary>
		/// Scans all children and returns the last SheetNode, or null when no sheet node exists;
		/// the trailing DefinedNamesNode is skipped by the as-cast.
		/// </summary>
		private SheetNode LastSheetNode
		{
			get
			{
				SheetNode lastNode = null;
				for (int i=0; i < Nodes.Count; i++)
				{
					SheetNode node = Nodes[i] as SheetNode;
					if (node != null)
						lastNode = node;
				}

				return lastNode;
			}
		}

		/// <summary>
		/// Looks up the child under the key "DefinedNames" through the collection's string indexer.
		/// </summary>
		private DefinedNamesNode DefinedNamesNode
		{
			get { return (DefinedNamesNode)Nodes["DefinedNames"]; }
		}

		internal void SyncSheets()
		{
			// Remove nodes for any worksheets that have been removed.
			int i = Nodes.Count;
			// Only SheetNode children are examined, so the DefinedNamesNode survives. A sheet that
			// became VeryHidden is removed just like one that left the workbook.
			while (i-- > 0)
			{
				SheetNode worksheetNode = Nodes[i] as SheetNode;

				if (worksheetNode != null)
				{
					ISheet sheet = worksheetNode.GetSheet();
					// Remove node for sheet that is no longer in our list or is VeryHidden.
					if (!this.GetSheets().Contains(sheet) || sheet.Visible == SheetVisibility.VeryHidden)
						Nodes.Remove(worksheetNode);
				}
			}

			// Add nodes for any worksheets that have been added.
			int nodeIndex = 0;
			// Same positional pass as Refresh2, but VeryHidden sheets are skipped without
			// advancing nodeIndex. When nodeIndex reaches the DefinedNamesNode, the as-cast gives
			// null, so a new sheet node is inserted before it. Example: with sheets S1, S2
			// (VeryHidden), S3 and nodes S1, Names, S1 matches at 0, S2 is skipped, and S3 sees
			// Names at 1, so its node is inserted at 1.
			for (int w=0; w<this.GetSheets().Count; w++)
			{
				ISheet sheet = GetSheets()[w];
				// Skip over any VeryHidden sheets.
				if (sheet.Visible != SheetVisibility.VeryHidden)
				{
					SheetNode worksheetNode = (nodeIndex < Nodes.Count) ? Nodes[nodeIndex] as SheetNode : null;
					if (worksheetNode == null || worksheetNode.GetSheet() != sheet)
					{
						// Node missing or not in our list.
						// Look for it in the tree.
						worksheetNode = (SheetNode)FindNode(sheet);

						if (worksheetNode == null)
						{
							worksheetNode = new SheetNode(Explorer, sheet);

							// Replaces a pending marker, such as the one set by AddWorksheet,
							// CopySheet or InsertWorksheet, with the new node.
							if (this.Tag != null)
								this.Tag = worksheetNode;
						}
						else
							Nodes.Remove(worksheetNode);

						Nodes.Insert(nodeIndex, worksheetNode);
					}
					else
						worksheetNode.Text = sheet.Name;

					nodeIndex++;
				}
			}

			ShowInfo(false, false);
		}

		/// <summary>
		/// Reconciles the workbook-scope names first, then each sheet node's names; sheet nodes
		/// that are not worksheets skip this in SyncDefinedNames.
		/// </summary>
		internal void SyncChildren()
		{
			DefinedNamesNode.SyncNames();
			for (int i=0; i < Nodes.Count; i++)
			{
				SheetNode worksheetNode = Nodes[i] as SheetNode;
				if (worksheetNode != null)
					worksheetNode.SyncDefinedNames();
			}
		}

		/// <summary>
		/// DEBUG-only walk that pairs each sheet node with the next sheet, stepping past VeryHidden
		/// ones.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		internal void CheckSheets()
		{
			int i = 0;
			foreach (TreeNode node in Nodes)
			{
				if (node is SheetNode)
				{
					SheetNode wsNode = (SheetNode)node;
					ISheet sheet = GetSheets()[i++];

					// Skip over any VeryHidden sheets.
					while (sheet.Visible == SheetVisibility.VeryHidden)
						sheet = GetSheets()[i++];
				}
			}
		}

		private IWorkbook workbook;
	}

	/// <summary>
	/// Node for one sheet. Sheet-level commands mark the parent workbook node's Tag rather than
	/// this node's, because SyncSheets runs on the parent and swaps that marker for the node it
	/// creates.
	/// </summary>
	private class SheetNode
		: ExplorerNode2
	{
		private ISheet sheet;

		internal SheetNode(RENNOTIA.Windows.Forms.ExplorerBase owner, ISheet sheet)
			: base(owner)
		{
			Load(sheet);
		}

		internal override string NodeName
		{
			get { return "Sheet"; }
		}

		internal override bool CanDrag
		{
			get { return true; }
		}

		internal override bool CanDrop
		{
			get { return IsWorkbookProtected(GetWorkbook()); }
		}

		/// <summary>
		/// Runs the delete without a Tag marker; SyncSheets removes the node once the sheet is gone
		/// from the workbook.
		/// </summary>
		internal override void Delete()
		{
			Execute2(new DeleteSheetCommand(this.sheet));
		}

		internal override bool CanCopySheet
		{
			get { return true; }
		}

		internal override bool IsCopySheetAllowed
		{
			get { return IsWorkbookProtected(GetWorkbook()); }
		}

		/// <summary>
		/// Copies the sheet with the sheet itself as destination and false as the last argument; a
		/// failed Execute2 clears the parent's marker.
		/// </summary>
		internal override void CopySheet()
		{
			Parent.Tag = "CopySheet";
			CopySheetCommand command = new CopySheetCommand(this.sheet, this.sheet, false);
			if (!Execute2(command))
				Parent.Tag = null;
		}

		internal override bool CanInsertWorksheet
		{
			get { return true; }
		}

		internal override bool IsInsertWorksheetAllowed
		{
			get { return IsWorkbookProtected(GetWorkbook()); }
		}

		internal override void InsertWorksheet()
		{
			Parent.Tag = "InsertWorksheet";
			InsertWorksheetCommand command = new InsertWorksheetCommand(GetWorkbook(), GetSheet());
			if (!Execute2(command))
				Parent.Tag = null;
		}

		internal override bool CanHideSheet
		{
			get { return true; }
		}

		internal override bool IsHideSheetAllowed
		{
			get { return IsWorkbookProtected(GetWorkbook()); }
		}

		/// <summary>
		/// Sets the sheet to VeryHidden, which both Load and SyncSheets exclude, so the node leaves
		/// the tree on the next sync.
		/// </summary>
		internal override void HideSheet()
		{
			Execute2(new SetSheetVisibilityCommand(this.sheet, SheetVisibility.VeryHidden));
		}

		internal override bool CanOpen
		{
			get { return true; }
		}

		internal override bool CanRefresh
		{
			get { return IsWorkbookProtected(GetWorkbook()); }
		}

		/// <summary>
		/// Null or empty text returns false without running a command. Otherwise the text becomes
		/// the new sheet name, and the result is whether Execute2 reports success.
		/// </summary>
		internal override bool MatchesFilter(string text)
		{
			if (text == null || text.Length == 0)
				return false;

			RenameSheetCommand renameCommand = new RenameSheetCommand(this.sheet, text);
			return Execute2(renameCommand);
		}

		internal override bool CanDropOn
		{
			get { return true; }
		}

		internal override bool IsDropAllowed
		{
			get { return !UIManager.IsWorkbookSetProtected; }
		}

		/// <summary>
		/// Copy is always acceptable; any other effect needs more than one Visible sheet, as
		/// counted by VisibleSheetCount.
		/// </summary>
		internal override bool CanAcceptData(DragDropEffects effect)
		{
			return effect == DragDropEffects.Copy || CanMove;
		}

		/// <summary>
		/// Refuses a drop of a node onto itself. A copy may come from any workbook, while a move
		/// must come from the same workbook.
		/// </summary>
		internal override bool CanAcceptNode(ExplorerNode node, DragDropEffects effect)
		{
			if (node is SheetNode)
			{
				SheetNode worksheetNode = (SheetNode)node;
				if (worksheetNode != this)
				{
					if (effect == DragDropEffects.Copy)
						return true;
					else
						return worksheetNode.GetWorkbook() == this.GetWorkbook();
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike a drop on the workbook node, this sheet is the destination and the command's last
		/// argument is true. The parent workbook node's Tag holds the moved node or a copy marker,
		/// and is cleared when Execute2 fails.
		/// </summary>
		internal override void AcceptNode(ExplorerNode node, DragDropEffects effect)
		{
			if (node is SheetNode)
			{
				SheetNode worksheetNode = (SheetNode)node;
				ISheet sheet = worksheetNode.GetSheet();

				if (effect == DragDropEffects.Move)
				{
					Parent.Tag = worksheetNode;
					MoveSheetCommand command = new MoveSheetCommand(sheet, this.sheet, true);
					if (!Execute2(command))
						Parent.Tag = null;
				}
				else if (effect == DragDropEffects.Copy)
				{
					Parent.Tag = "CopySheet";
					CopySheetCommand command = new CopySheetCommand(sheet, this.sheet, true);
					if (!Execute2(command))
						Parent.Tag = null;
				}
			}
		}

		internal override object GetKey()
		{
			return this.sheet;
		}
		
		/// <summary>
		/// Worksheets get the shared SheetView, while any other sheet kind gets the shared
		/// ChartSheetView.
		/// </summary>
		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			if (GetWorksheet() != null)
			{
				ExplorerView tp = tree.FindPropertyType(typeof(SheetView));
				if (tp == null)
				{
					tp = new SheetView( UIManager );
					tree.AddPropertyType( tp );
				}

				ApplyView(tp);

				return tp;
			}
			else
			{
				ExplorerView tp = tree.FindPropertyType(typeof(ChartSheetView));
				if (tp == null)
				{
					tp = new ChartSheetView(UIManager);
					tree.AddPropertyType( tp );
				}

				ApplyView(tp);

				return tp;
			}
		}

		/// <summary>
		/// Dispatches on the view's runtime type, matching the view CreateView chose.
		/// </summary>
		internal override void ApplyView(ExplorerView properties)
		{
			if (properties is SheetView)
				((SheetView)properties).SetWorksheet(this.GetWorksheet());
			else
				((ChartSheetView)properties).SetChartsheet(this.GetSheet());
		}

		/// <summary>
		/// Worksheets get three children in this order: defined names, outline and page setup.
		/// Other sheet kinds get none.
		/// </summary>
		internal void Load(ISheet sheet)
		{
			// Replace the sheet.
			this.sheet = sheet;

			Text = sheet.Name;

			// Clear out sub-nodes.
			Nodes.Clear();

			IWorksheet worksheet = GetWorksheet();
			if (worksheet != null)
			{
				Nodes.Add(new DefinedNamesNode(Explorer, worksheet));
				Nodes.Add(new OutlineNode(Explorer, worksheet));
				Nodes.Add(new PageSetupNode(Explorer, worksheet));
			}
		}

		/// <summary>
		/// Guarded because only worksheet nodes have a DefinedNamesNode child.
		/// </summary>
		internal void SyncDefinedNames()
		{
			if (GetWorksheet() != null)
				DefinedNamesNode.SyncNames();
		}

		internal ISheet GetSheet()
		{
			return this.sheet;
		}

		internal IWorksheet GetWorksheet()
		{
			return this.GetSheet() as IWorksheet;
		}

		private IWorkbook GetWorkbook()
		{
			return this.sheet.Workbook;
		}

		private bool CanMove
		{
			get { return VisibleSheetCount > 1; }
		}

		private DefinedNamesNode DefinedNamesNode
		{
			get { return (DefinedNamesNode)Nodes["DefinedNames"]; }
		}

		/// <summary>
		/// Counts only sheets whose Visible is exactly Visible, so Hidden and VeryHidden sheets
		/// both fall out. Example: three sheets with one Hidden gives 2, so CanMove is true; with
		/// only one Visible sheet, a move drop is refused.
		/// </summary>
		private int VisibleSheetCount
		{
			get
			{
				int count = 0;

				ISheets sheets = GetWorkbook().Sheets;
				for (int s=0; s < sheets.Count; s++)
				{
					if (((ISheet)sheets[s]).Visible == SheetVisibility.Visible)
						count++;
				}
				return count;
			}
		}
	}

	/// <summary>
	/// Holds either workbook-scope or sheet-scope names: each constructor sets only one of workbook
	/// and worksheet. IsSheetScope, GetWorkbook and CanEditNames choose their path by which of the
	/// two is set.
	/// </summary>
	private class DefinedNamesNode
		: ExplorerNode2
	{
		private INames definedNames;
		private IWorkbook workbook;
		private IWorksheet worksheet;

		internal DefinedNamesNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorkbook workbook)
			: base(owner)
		{
			this.workbook = workbook;
			Load(workbook.Names);
		}

		internal DefinedNamesNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorksheet worksheet)
			: base(owner)
		{
			this.worksheet = worksheet;
			Load(worksheet.Names);
		}

		internal override string NodeName
		{
			get { return "DefinedNames"; }
		}

		internal override bool CanAddDefinedName
		{
			get { return true; }
		}

		internal override bool IsAddDefinedNameAllowed
		{
			get { return CanEditNames; }
		}

		/// <summary>
		/// UpdateView runs first and RedrawView runs in finally, so the redraw happens even if the
		/// command throws. With no active reference, cell A1 of this sheet or of the workbook's
		/// first worksheet is used, and if that worksheet is null the range stays null. SyncNames
		/// replaces the Tag marker with the new name's node.
		/// </summary>
		internal override void AddDefinedName()
		{
			UpdateView();

			try
			{
				IRange range = ActiveValidator.GetActiveReference();
				if (range == null)
				{
					//We're on a node that's not a cell, so put in a default cell reference.
					if (IsSheetScope)
						range = GetWorksheet().Cells[0,0];
					else
					{
						IWorksheet worksheet = GetWorkbook().Worksheets[0];
						if (worksheet != null)
							range = worksheet.Cells[0,0];
					}
				}

				this.Tag = "AddDefinedName";

				AddDefinedNameCommand addCommand = new AddDefinedNameCommand(GetWorkbook(), definedNames, range);

				if (!Execute2(addCommand))
					this.Tag = null;
			}
			finally
			{
				RedrawView();
			}
		}

		internal override object GetKey()
		{
			return definedNames;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(DefinedNamesView));
			if (tp == null)
			{
				tp = new DefinedNamesView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((DefinedNamesView)properties).SetDefinedNames(this.definedNames);
		}

		/// <summary>
		/// Only names whose Visible is true get child nodes, in collection order.
		/// </summary>
		internal void Load(INames names)
		{
			definedNames = names;
			this.Text = "Defined Names";

			Nodes.Clear();

			for (int n = 0; n < definedNames.Count; n++)
			{
				IName name = definedNames[n];
				if (name.Visible)
					Nodes.Add(new DefinedNameNode(Explorer, name));
			}
		}

		/// <summary>
		/// False when the set is protected. Otherwise a sheet-scope node checks its own worksheet
		/// and a workbook-scope node checks the workbook's active worksheet; the result is true
		/// only if that worksheet exists and its contents are not protected.
		/// </summary>
		internal bool CanEditNames
		{
			get
			{
				if (UIManager.IsWorkbookSetProtected)
					return false;

				IWorksheet activeSheet = IsSheetScope ? worksheet : workbook.ActiveWorksheet;
				return (activeSheet != null) && !activeSheet.ProtectContents;
			}
		}

		internal bool IsSheetScope
		{
			get { return GetWorksheet() != null; }
		}

		internal IWorkbook GetWorkbook()
		{
			if (!IsSheetScope)
				return workbook;
			else
				return (GetWorksheet().Workbook);
		}

		internal IWorksheet GetWorksheet()
		{
			return worksheet;
		}

		internal void SyncNames()
		{
			// Remove nodes that are no longer in the defined names.
			int i = Nodes.Count;
			// Every child is cast to DefinedNameNode. Names removed from the collection or no
			// longer visible are dropped, walking backward so the remaining indices stay valid.
			while (i-- > 0)
			{
				DefinedNameNode definedNameNode = (DefinedNameNode)Nodes[i];
				IName name = definedNameNode.GetName();
				if (!definedNames.Contains(name) || !name.Visible)
					Nodes.Remove(definedNameNode);
			}

			int n = 0;
			bool expandNecessary = false;
				
			// n is the node position and advances only on visible names. Unlike the sheet sync, a
			// matching or moved node is reloaded so its text follows a rename. Creating a node
			// while a marker is in Tag stores the node there and sets expandNecessary, which is
			// passed to ShowInfo.
			for (int nodeIndex = 0; nodeIndex < definedNames.Count;	nodeIndex++)
			{
				IName name = definedNames[nodeIndex];
				if (name.Visible)
				{
					DefinedNameNode definedNameNode = (n < Nodes.Count) ? (DefinedNameNode)Nodes[n] : null;
					if (definedNameNode == null || definedNameNode.GetName() != name)
					{
						definedNameNode = (DefinedNameNode)FindNode(name);
						if (definedNameNode == null)
						{
							definedNameNode = new DefinedNameNode(Explorer, name);

							if (this.Tag != null)
							{
								this.Tag = definedNameNode;
								expandNecessary = true;
							}
						}
						else
						{
							definedNameNode.Load(name);
							Nodes.Remove(definedNameNode);
						}

						Nodes.Insert(n, definedNameNode);
					}
					else
					{
						definedNameNode.Load(name);
					}

					n++;
				}

			}

			ShowInfo(false, expandNecessary);
		}

		/// <summary>
		/// DEBUG-only walk that pairs each child with the next visible name.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		internal void CheckNames()
		{
			int i=0;
			foreach (TreeNode node in Nodes)
			{
				DefinedNameNode nameNode = (DefinedNameNode)node;
				IName name = definedNames[i++];

				while (!name.Visible)
					name = definedNames[i++];
			}
		}
	}

	/// <summary>
	/// Leaf node for one name. It reaches its workbook and edit permission through Parent, so it
	/// must sit under a DefinedNamesNode whenever those members run.
	/// </summary>
	private class DefinedNameNode
		: ExplorerNode2
	{
		internal DefinedNameNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IName definedName)
			: base(owner)
		{
			Load(definedName);
		}

		internal override string NodeName
		{
			get { return "DefinedName"; }
		}

		internal override bool CanDrag
		{
			get { return true; }
		}

		internal override bool CanDrop
		{
			get { return ParentDefinedNames.CanEditNames; }
		}

		/// <summary>
		/// Deletes through the parent's workbook; SyncNames drops the node once the name is gone.
		/// </summary>
		internal override void Delete()
		{
			Execute2(new DeleteDefinedNameCommand(GetWorkbook(), definedName));
		}

		internal override bool CanOpen
		{
			get { return true; }
		}

		internal override bool CanRefresh
		{
			get { return ParentDefinedNames.CanEditNames; }
		}

		/// <summary>
		/// Renames the name to text, marking the parent with this node beforehand. The marker is
		/// cleared when Execute2 fails, and null or empty text returns false without running a
		/// command.
		/// </summary>
		internal override bool MatchesFilter(string text)
		{
			if(text == null || text.Length == 0)
				return false;

			Parent.Tag = this;
			RenameDefinedNameCommand renameCommand = new RenameDefinedNameCommand(GetWorkbook(), definedName, text);

			bool success = Execute2(renameCommand);
			if (!success)
				Parent.Tag = null;

			return success;
		}

		internal override object GetKey()
		{
			return definedName;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(DefinedNameView));
			if (tp == null)
			{
				tp = new DefinedNameView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((DefinedNameView)properties).SetDefinedName(definedName);
		}

		/// <summary>
		/// Also called by SyncNames on existing nodes, so the text follows the name after a rename.
		/// </summary>
		internal void Load(IName definedName)
		{
			this.definedName = definedName;
			this.Text = definedName.Name;

			Nodes.Clear();
		}

		internal IName GetName()
		{
			return definedName;
		}

		internal IWorkbook GetWorkbook()
		{
			return ParentDefinedNames.GetWorkbook();
		}

		private DefinedNamesNode ParentDefinedNames
		{
			get { return (DefinedNamesNode)Parent; }
		}

		private IName definedName;
	}

	/// <summary>
	/// Leaf node keyed by the worksheet's Outline object, while its view is given the worksheet
	/// itself.
	/// </summary>
	private class OutlineNode
		: ExplorerNode2
	{
		private IWorksheet worksheet;

		internal OutlineNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorksheet worksheet)
			: base(owner)
		{
			Load(worksheet);
		}

		internal override string NodeName
		{
			get { return "Outline"; }
		}

		internal override object GetKey()
		{
			return this.worksheet.Outline;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(OutlineView));
			if (tp == null)
			{
				tp = new OutlineView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((OutlineView)properties).SetOutline(this.worksheet);
		}

		internal void Load(IWorksheet worksheet)
		{
			this.worksheet = worksheet;
			this.Text = "Outline";
			Nodes.Clear();
		}
	}

	/// <summary>
	/// Node for a worksheet's page setup, with four fixed children that Load adds in order:
	/// margins, header, footer and sheet.
	/// </summary>
	private class PageSetupNode
		: ExplorerNode2
	{
		private IWorksheet worksheet;

		internal PageSetupNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorksheet printable)
			: base(owner)
		{
			Load(printable);
		}

		internal override string NodeName
		{
			get { return "PageSetup"; }
		}

		/// <summary>
		/// This node and its four children all return the same PageSetup object as their key.
		/// </summary>
		internal override object GetKey()
		{
			return worksheet.PageSetup;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(PageSetupView));
			if (tp == null)
			{
				tp = new PageSetupView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((PageSetupView)properties).SetPrintable(worksheet);
		}

		internal void Load(IWorksheet worksheet)
		{
			this.worksheet = worksheet;
			this.Text = "Page Setup";

			Nodes.Clear();
			Nodes.Add(new PageSetupMarginsNode(Explorer, worksheet));
			Nodes.Add(new PageSetupHeaderNode(Explorer, worksheet));
			Nodes.Add(new PageSetupFooterNode(Explorer, worksheet));
			Nodes.Add(new PageSetupSheetNode(Explorer, worksheet));
		}
	}

	/// <summary>
	/// Leaf under the page setup node that binds the shared PageSetupMarginsView to the worksheet
	/// through SetPrintable.
	/// </summary>
	private class PageSetupMarginsNode
		: ExplorerNode2
	{
		private IWorksheet printable;

		internal PageSetupMarginsNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorksheet printable)
			: base(owner)
		{
			Load(printable);
		}

		internal override string NodeName
		{
			get { return "PageSetupMargins"; }
		}

		internal override object GetKey()
		{
			return printable.PageSetup;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(PageSetupMarginsView));
			if (tp == null)
			{
				tp = new PageSetupMarginsView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((PageSetupMarginsView)properties).SetPrintable(printable);
		}

		internal void Load(IWorksheet printable)
		{
			this.printable = printable;
			this.Text = "Margins";

			Nodes.Clear();
		}
	}

	/// <summary>
	/// Leaf under the page setup node that binds the shared PageSetupHeaderView to the worksheet
	/// through SetPrintable.
	/// </summary>
	private class PageSetupHeaderNode
		: ExplorerNode2
	{
		private IWorksheet printable;

		internal PageSetupHeaderNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorksheet printable)
			: base(owner)
		{
			Load(printable);
		}

		internal override string NodeName
		{
			get { return "PageSetupHeader"; }
		}

		internal override object GetKey()
		{
			return printable.PageSetup;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(PageSetupHeaderView));
			if (tp == null)
			{
				tp = new PageSetupHeaderView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((PageSetupHeaderView)properties).SetPrintable(printable);
		}

		internal void Load(IWorksheet printable)
		{
			this.printable = printable;
			this.Text = "Header";

			Nodes.Clear();
		}
	}

	/// <summary>
	/// Leaf under the page setup node that binds the shared PageSetupFooterView to the worksheet
	/// through SetPrintable.
	/// </summary>
	private class PageSetupFooterNode
		: ExplorerNode2
	{
		private IWorksheet printable;

		internal PageSetupFooterNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorksheet printable)
			: base(owner)
		{
			Load(printable);
		}

		internal override string NodeName
		{
			get { return "PageSetupFooter"; }
		}

		internal override object GetKey()
		{
			return printable.PageSetup;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(PageSetupFooterView));
			if (tp == null)
			{
				tp = new PageSetupFooterView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((PageSetupFooterView)properties).SetPrintable(printable);
		}

		internal void Load(IWorksheet printable)
		{
			this.printable = printable;
			this.Text = "Footer";

			Nodes.Clear();
		}
	}

	/// <summary>
	/// Leaf under the page setup node that binds the shared PageSetupSheetView to the worksheet
	/// through SetPrintable; its text is "Sheet", the same as a plain sheet label would read.
	/// </summary>
	private class PageSetupSheetNode
		: ExplorerNode2
	{
		private IWorksheet printable;

		internal PageSetupSheetNode(RENNOTIA.Windows.Forms.ExplorerBase owner, IWorksheet printable)
			: base(owner)
		{
			Load(printable);
		}

		internal override string NodeName
		{
			get { return "PageSetupSheet"; }
		}

		internal override object GetKey()
		{
			return printable.PageSetup;
		}

		internal override ExplorerView CreateView(ExplorerCache tree)
		{
			ExplorerView tp = tree.FindPropertyType(typeof(PageSetupSheetView));
			if (tp == null)
			{
				tp = new PageSetupSheetView( UIManager );
				tree.AddPropertyType( tp );
			}

			ApplyView(tp);

			return tp;
		}

		internal override void ApplyView(ExplorerView properties)
		{
			((PageSetupSheetView)properties).SetPrintable(printable);
		}

		internal void Load(IWorksheet printable)
		{
			this.printable = printable;
			this.Text = "Sheet";

			Nodes.Clear();
		}
	}
}
