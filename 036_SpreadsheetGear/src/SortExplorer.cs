/// <summary>
/// Builds two explorer trees: one lists categories of shape formatting, the other lists a sort
/// model's options and its keys. ShapeSelectionNode is the root of the shape tree. It creates one
/// child for each category switched on in the explorer's flags and numbers them in a fixed order;
/// SyncNodes later shows or hides those children against the categories the active validator
/// reports, putting returning nodes back in numbered order. Every node's CreateView reuses a panel
/// cached by panel type, creating and registering it only on first use, then ApplyView either binds
/// the panel to the node's own editor or resets it. SortOptionsNode loads a SortModel per range
/// from a store, keeps one SortKeyNode child per key and saves the model after each change, while
/// key nodes reach that model through their parent.
/// </summary>
internal abstract class ShapeCategoryNode : ExplorerNode
{
    /// <summary>
    /// Position among sibling categories, fixed at construction; ShowNode compares it to keep
    /// visible children in creation order.
    /// </summary>
    private int index;

    internal ShapeCategoryNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner)
    {
        this.index = index;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal int Index()
    {
        return this.index;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal bool IsCategoryEnabled()
    {
        // The enabled state comes from the active validator, not from anything stored on this
        // node.
        return ActiveValidator().IsEnabled();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.Windows.Forms.ShapeExplorer Explorer3()
    {
        // The owner passed to the constructor must be a ShapeExplorer, or this cast throws.
        return (SpreadsheetGear.Windows.Forms.ShapeExplorer)(object)Explorer();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal ShapeCategories Categories()
    {
        return ActiveValidator().GetShapeCategories();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.Shapes.IShapeRange Shapes()
    {
        return ActiveValidator().GetShapes();
    }

    internal override void ApplyView(ExplorerView view)
    {
        // Default for categories without an editor: the shared cached panel is only reset. Nodes
        // that own an editor override this to bind it instead.
        view.Reset();
    }

    internal class ShapeSelectionNode : ShapeCategoryNode
    {
        /// <summary>
        /// These fields stay null for any category whose flag is off, because Initialize creates
        /// only the enabled ones; ShowNode skips nulls.
        /// </summary>
        private ShapeCategoryNode.AlignmentNode alignmentNode;
        private ShapeCategoryNode.AutoShapeNode autoShapeNode;
        private ShapeCategoryNode.ControlNode controlNode;
        private ShapeCategoryNode.FillNode fillNode;
        private ShapeCategoryNode.FontNode fontNode;
        private ShapeCategoryNode.LineNode lineNode;
        private ShapeCategoryNode.ProtectionNode protectionNode;

        internal ShapeSelectionNode(RENNOTIA.Windows.Forms.ExplorerBase owner) : base(owner, 0)
        {
            // Initialize must run first, since SyncNodes shows or hides the children it creates;
            // force makes the sync happen even when Shapes() returns null.
            this.Initialize();
            this.SyncNodes(true);
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Shape";
        }

        internal override ExplorerNode FindNodeByKey(object key)
        {
            if (key is SpreadsheetGear.Shapes.IShapeRange)
            {
                // Any shape range key resolves to this root node, whatever shapes it holds.
                return this;
            }
            return base.FindNodeByKey(key);
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView a = cache.GetView(typeof(SelectionPanel));
            if (a == null)
            {
                // The panel is built with the explorer's category flags, so it is created for one
                // flag set and then reused from the cache.
                a = new SelectionPanel(UIManager(), this.Explorer3().CategoryFlags);
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        internal override ExplorerNode NodeToSelect()
        {
            // When the explorer shows only some categories, the first visible category is selected
            // instead of the root.
            if (!this.ShowsAllCategories() && Nodes.Count > 0)
            {
                return (ExplorerNode)(object)FirstNode;
            }
            return base.NodeToSelect();
        }

        internal void SyncNodes(bool force)
        {
            // Without force, visibility is left unchanged while Shapes() returns null.
            if (force || this.Shapes() != null)
            {
                ShapeCategories a = this.Categories();
                // No reported categories falls back to Fill, Line and Locked, so the fill, line
                // and protection nodes show and the rest hide.
                if (a == 0)
                {
                    a = ShapeCategories.Fill | ShapeCategories.Line | ShapeCategories.Locked;
                }
                this.ShowNode((ShapeCategoryNode)alignmentNode, (a & ShapeCategories.Alignment) != 0);
                this.ShowNode((ShapeCategoryNode)this.fontNode, (a & ShapeCategories.Font) != 0);
                this.ShowNode((ShapeCategoryNode)this.fillNode, (a & ShapeCategories.Fill) != 0);
                this.ShowNode((ShapeCategoryNode)this.lineNode, (a & ShapeCategories.Line) != 0);
                // Protection stays visible if either of its two flags is set.
                this.ShowNode((ShapeCategoryNode)this.protectionNode, (a & (ShapeCategories.Locked | ShapeCategories.LockText)) != 0);
                this.ShowNode((ShapeCategoryNode)autoShapeNode, (a & ShapeCategories.AutoShape) != 0);
                // Control shows for any of the six control kinds.
                this.ShowNode((ShapeCategoryNode)this.controlNode, (a & (ShapeCategories.Button | ShapeCategories.CheckBox | ShapeCategories.DropDown | ShapeCategories.ListBox | ShapeCategories.OptionButton | ShapeCategories.ScrollBar)) != 0);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        private bool ShowsAllCategories()
        {
            // This is an equality test, so any partial flag set counts as not showing all.
            return this.Explorer3().CategoryFlags == SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.All;
        }

        private void Initialize()
        {
            Text = "ShapeSelection";
            Nodes.Clear();
            // Only created nodes take a number: with just Font and Line flags set, Font gets 0 and
            // Line gets 1.
            int a = 0;
            SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags r = this.Explorer3().CategoryFlags;
            if ((r & SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.Alignment) != 0)
            {
                Nodes.Add((System.Windows.Forms.TreeNode)(alignmentNode = new ShapeCategoryNode.AlignmentNode(Explorer(), a++)));
            }
            if ((r & SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.Font) != 0)
            {
                Nodes.Add((System.Windows.Forms.TreeNode)(this.fontNode = new ShapeCategoryNode.FontNode(Explorer(), a++)));
            }
            if ((r & SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.Fill) != 0)
            {
                Nodes.Add((System.Windows.Forms.TreeNode)(this.fillNode = new ShapeCategoryNode.FillNode(Explorer(), a++)));
            }
            if ((r & SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.Line) != 0)
            {
                Nodes.Add((System.Windows.Forms.TreeNode)(this.lineNode = new ShapeCategoryNode.LineNode(Explorer(), a++)));
            }
            if ((r & SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.Protection) != 0)
            {
                Nodes.Add((System.Windows.Forms.TreeNode)(this.protectionNode = new ShapeCategoryNode.ProtectionNode(Explorer(), a++)));
            }
            if ((r & SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.AutoShape) != 0)
            {
                Nodes.Add((System.Windows.Forms.TreeNode)(autoShapeNode = new ShapeCategoryNode.AutoShapeNode(Explorer(), a++)));
            }
            if ((r & SpreadsheetGear.Windows.Forms.ShapeExplorerCategoryFlags.Control) != 0)
            {
                Nodes.Add((System.Windows.Forms.TreeNode)(this.controlNode = new ShapeCategoryNode.ControlNode(Explorer(), a++)));
            }
            // The root is added to the tree view after its children are built.
            Explorer().TreeView.Nodes.Add((System.Windows.Forms.TreeNode)this);
        }

        private void ShowNode(ShapeCategoryNode node, bool show)
        {
            if (node != null)
            {
                if (show)
                {
                    // A node that is already visible stays where it is.
                    if (!Nodes.Contains((System.Windows.Forms.TreeNode)node))
                    {
                        // Insert before the first child with a larger index. Example: children
                        // with indices 0 and 2 and a node with index 1: at position 0, 1 < 0
                        // fails; at position 1, 1 < 2 holds, so it goes in at 1.
                        for (int a = 0; a < Nodes.Count; a++)
                        {
                            ShapeCategoryNode b = (ShapeCategoryNode)(object)Nodes[a];
                            if (node.Index() < b.Index())
                            {
                                Nodes.Insert(a, (System.Windows.Forms.TreeNode)node);
                                return;
                            }
                        }
                        // No child has a larger index, so the node goes last.
                        Nodes.Add((System.Windows.Forms.TreeNode)node);
                        return;
                    }
                }
                else if (Nodes.Contains((System.Windows.Forms.TreeNode)node))
                {
                    // The node object stays in its field after removal, so a later sync can show
                    // it again with its editor intact.
                    Nodes.Remove((System.Windows.Forms.TreeNode)node);
                }
            }
        }
    }

    private class AlignmentNode : ShapeCategoryNode
    {
        /// <summary>
        /// Created once per node and bound on each ApplyView, so the shared cached panel always
        /// shows this node's editor.
        /// </summary>
        private AlignmentEditors.AlignmentEditorBase editor;

        internal AlignmentNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner, index)
        {
            editor = new AlignmentEditors.AlignmentEditorBase.AlignmentEditor(UIManager());
            // The editor is assigned before Initialize, so it exists before the node can be
            // selected.
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Alignment";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            // All alignment nodes share one AlignmentPanel from the cache; ApplyView rebinds it
            // each time.
            ExplorerView a = cache.GetView(typeof(AlignmentPanel));
            if (a == null)
            {
                a = new AlignmentPanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        /// <summary>
        /// Replaces the base reset: the panel is bound to this node's editor rather than cleared.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as AlignmentPanel).Bind(editor);
        }

        private void Initialize()
        {
            Text = "Alignment";
            Nodes.Clear();
        }
    }

    private class AutoShapeNode : ShapeCategoryNode
    {
        internal AutoShapeNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner, index)
        {
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "AutoShape";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            // AutoShapeNode has no editor, so the cached panel goes through the inherited
            // ApplyView, which resets it.
            ExplorerView a = cache.GetView(typeof(AutoShapePanel));
            if (a == null)
            {
                a = new AutoShapePanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        private void Initialize()
        {
            Text = "AutoShape";
            Nodes.Clear();
        }
    }

    private class ControlNode : ShapeCategoryNode
    {
        internal ControlNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner, index)
        {
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Control";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            // ControlNode also relies on the inherited reset for its cached panel.
            ExplorerView a = cache.GetView(typeof(ControlPanel));
            if (a == null)
            {
                a = new ControlPanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        private void Initialize()
        {
            Text = "Control";
            Nodes.Clear();
        }
    }

    private class FillNode : ShapeCategoryNode
    {
        /// <summary>
        /// Fill context created once in the constructor and handed to the fill panel each time this
        /// node's view is applied.
        /// </summary>
        private FillEditors.FillContext context;

        internal FillNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner, index)
        {
            context = new FillEditors.FillContext.FillEditor(UIManager());
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Fill";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView a = cache.GetView(typeof(FillOptionsPanel));
            if (a == null)
            {
                a = new FillOptionsPanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        /// <summary>
        /// Binds the cached fill panel to this node's context instead of resetting it.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as FillOptionsPanel).BindFillContext(context);
        }

        private void Initialize()
        {
            Text = "Fill";
            Nodes.Clear();
        }
    }

    private class FontNode : ShapeCategoryNode
    {
        /// <summary>
        /// Font editor kept for the node's lifetime and rebound to the shared FontPanel on each
        /// ApplyView.
        /// </summary>
        private FontEditors.FontEditorBase editor;

        internal FontNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner, index)
        {
            editor = new FontEditors.FontEditorBase.FontEditor(UIManager());
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Font";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView a = cache.GetView(typeof(FontPanel));
            if (a == null)
            {
                a = new FontPanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        internal override void ApplyView(ExplorerView view)
        {
            (view as FontPanel).Bind(editor);
        }

        private void Initialize()
        {
            Text = "Font";
            Nodes.Clear();
        }
    }

    private class LineNode : ShapeCategoryNode
    {
        /// <summary>
        /// Line editor kept for the node's lifetime and rebound to the shared LinePanel on each
        /// ApplyView.
        /// </summary>
        private LineEditors.LineEditorBase editor;

        internal LineNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner, index)
        {
            editor = new LineEditors.LineEditorBase.LineEditor(UIManager());
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Line";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView a = cache.GetView(typeof(LinePanel));
            if (a == null)
            {
                a = new LinePanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        internal override void ApplyView(ExplorerView view)
        {
            (view as LinePanel).Bind(editor);
        }

        private void Initialize()
        {
            Text = "Line";
            Nodes.Clear();
        }
    }

    private class ProtectionNode : ShapeCategoryNode
    {
        internal ProtectionNode(RENNOTIA.Windows.Forms.ExplorerBase owner, int index) : base(owner, index)
        {
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Protection";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            // ProtectionNode has no editor; its cached panel is reset through the inherited
            // ApplyView.
            ExplorerView a = cache.GetView(typeof(ProtectionPanel));
            if (a == null)
            {
                a = new ProtectionPanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        private void Initialize()
        {
            Text = "Protection";
            Nodes.Clear();
        }
    }
}

/// <summary>
/// Base for sort tree nodes: movement, default and key queries all answer false, and Commit and
/// Revert do nothing unless a subclass overrides them.
/// </summary>
internal abstract class SortNodeBase : ExplorerNode
{
    internal SortNodeBase(RENNOTIA.Windows.Forms.ExplorerBase owner) : base(owner)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal virtual bool CanMoveUp()
    {
        return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal virtual bool CanMoveDown()
    {
        return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal bool HasSortKeys()
    {
        // Asks the validator whether sort keys apply in general, unlike the per-node HasSortKey
        // below.
        return ActiveValidator().HasSortKeys();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal virtual bool IsDefault()
    {
        return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal virtual bool HasSortKey()
    {
        return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal RENNOTIA.Windows.Forms.SortExplorer SortExplorerView()
    {
        return (RENNOTIA.Windows.Forms.SortExplorer)(object)Explorer();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal SortModelStore ModelStore()
    {
        return UIManager().GetSortModelStore();
    }

    internal virtual void Commit()
    {
    }

    internal virtual void Revert()
    {
    }

    internal class SortOptionsNode : SortNodeBase
    {
        /// <summary>
        /// Replaced by LoadModel at construction and on selection changes; key nodes read it
        /// through their Parent.
        /// </summary>
        private SortModel model;

        internal SortOptionsNode(RENNOTIA.Windows.Forms.ExplorerBase owner) : base(owner)
        {
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "Sort";
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool CanMoveUp()
        {
            return true;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool CanMoveDown()
        {
            // Example: keys 3 and a target range of 5 columns with orientation 0 gives 5 > 3,
            // true. A nonzero orientation compares against the row count instead.
            if (this.HasSortKeys())
            {
                SpreadsheetGear.IRange a = TargetRange();
                if ((int)model.Orientation() != 0)
                {
                    return a.RowCount > model.Keys().Count;
                }
                return a.ColumnCount > model.Keys().Count;
            }
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal SortModel SortModel()
        {
            return model;
        }

        internal override void Commit()
        {
            UpdateView();
            try
            {
                // Tag takes whatever Reset returns; RefreshKeyNodes later swaps a Tag equal to a
                // key for that key's new node.
                Tag = (object)model.Reset();
                this.SaveModel();
                this.SortExplorerView().InvalidateFlagSortKeyNodes(false);
            }
            finally
            {
                // RedrawView runs even if resetting, saving or invalidation throws, so the
                // UpdateView and RedrawView pair stays balanced.
                RedrawView();
            }
        }

        internal void SaveModel()
        {
            this.ModelStore().Save(model);
        }

        internal bool ExecuteSortCommand()
        {
            // The command captures the current range and model. The model is saved before
            // execution, so it is stored whatever Execute2 returns.
            Actions.ApplySortCommand a = new Actions.ApplySortCommand(TargetRange(), model);
            this.SaveModel();
            return this.Execute2((SpreadsheetGear.Commands.Command)a);
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView a = cache.GetView(typeof(SortOptionsPanel));
            if (a == null)
            {
                a = new SortOptionsPanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        private void Initialize()
        {
            Text = "Sort Options";
            // The node joins the tree first, then the model loads before the key nodes are built,
            // because RefreshKeyNodes reads the model's keys.
            Explorer().TreeView.Nodes.Add((System.Windows.Forms.TreeNode)this);
            this.LoadModel();
            this.RefreshKeyNodes();
        }

        internal override void ApplyView(ExplorerView view)
        {
            ((SortOptionsPanel)(object)view).Bind(model);
        }

        internal void RefreshKeyNodes()
        {
            System.Collections.Generic.List<SpreadsheetGear.SortKey> a = model.Keys();
            int b = a.Count;
            int d = Nodes.Count;
            // Makes the child count equal the key count, adding or trimming nodes at the end.
            if (b > d)
            {
                for (int e = d; e < b; e++)
                {
                    SortNodeBase.SortKeyNode f = new SortNodeBase.SortKeyNode(Explorer());
                    Nodes.Add((System.Windows.Forms.TreeNode)f);
                    // If Tag holds the key object at this position, it is replaced by that key's
                    // node.
                    if (Tag == (object)a[e])
                    {
                        Tag = (object)f;
                    }
                }
                this.ShowInfo(false, false);
            }
            else if (b < d)
            {
                int g = d;
                // Removes from the end: 5 nodes with 3 keys removes positions 4 then 3, so
                // surviving nodes keep their indices.
                while (g-- > b)
                {
                    Nodes.RemoveAt(g);
                }
            }
            // Only newly added nodes are numbered here: with d = 2 and b = 4, nodes 2 and 3 become
            // Key 3 and Key 4. When the list shrinks the loop runs zero times.
            for (int i = d; i < b; i++)
            {
                ((SortNodeBase.SortKeyNode)(object)Nodes[i]).SetIndex(i);
            }
        }

        internal bool HandleChange(ExplorerChanges changes)
        {
            if ((changes & ExplorerChanges.Selection) != 0)
            {
                // The model is reloaded only when the selection changed, because the target range
                // may differ.
                this.LoadModel();
            }
            // True when key and child counts differ, the mismatch RefreshKeyNodes reconciles.
            return !(model.Keys().Count == Nodes.Count);
        }

        private void LoadModel()
        {
            // A stored model is looked up only while a range is active and has a single area,
            // keyed by that range's name key. A new model for that case is bound to the range. In
            // every other case a fresh, unbound model is used.
            if (HasActiveRange() && TargetRange().AreaCount == 1)
            {
                string a = RangeNameHelper.GetKey(TargetRange());
                // A model found in the store is used as it is, without Reset or SetRange.
                model = this.ModelStore().Find(a);
                if (model == null)
                {
                    model = new SortModel();
                    model.Reset();
                    model.SetRange(TargetRange());
                    return;
                }
            }
            else
            {
                model = new SortModel();
                model.Reset();
            }
        }
    }

    private class SortKeyNode : SortNodeBase
    {
        /// <summary>
        /// Position of this node's key in the model's key list, set by SetIndex and used by Delete,
        /// Revert and ApplyView.
        /// </summary>
        private int index;

        internal SortKeyNode(RENNOTIA.Windows.Forms.ExplorerBase owner) : base(owner)
        {
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override string NodeName()
        {
            return "SortKey";
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool CanMoveUp()
        {
            // Movement rules belong to the parent options node, which compares key count to range
            // size.
            return this.OptionsNode().CanMoveUp();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool CanMoveDown()
        {
            return this.OptionsNode().CanMoveDown();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool CanDrag()
        {
            return true;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool CanDrop()
        {
            // Dropping needs at least two keys, since one key has nothing to reorder against.
            return this.HasSortKeys() && Model().Keys().Count > 1;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool IsDefault()
        {
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool HasSortKey()
        {
            return this.HasSortKeys();
        }

        internal override void Commit()
        {
            // Committing a key commits the whole model through the parent.
            this.OptionsNode().Commit();
        }

        internal override void Delete()
        {
            UpdateView();
            try
            {
                // Only the key is removed here. When RefreshKeyNodes later trims surplus nodes
                // from the end, deleting key 1 of 3 drops the node labelled Key 3, and the others
                // keep their indices.
                Model().Keys().RemoveAt(index);
                this.OptionsNode().SaveModel();
                this.SortExplorerView().InvalidateFlagSortKeyNodes(false);
            }
            finally
            {
                RedrawView();
            }
        }

        internal override void Revert()
        {
            UpdateView();
            try
            {
                // Tag takes RevertKey's result for this index, and the model is saved at once
                // through the parent.
                Tag = (object)Model().RevertKey(index);
                this.OptionsNode().SaveModel();
                this.SortExplorerView().InvalidateFlagSortKeyNodes(false);
            }
            finally
            {
                RedrawView();
            }
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView a = cache.GetView(typeof(SortKeyPanel));
            if (a == null)
            {
                a = new SortKeyPanel(UIManager());
                cache.AddView(a);
            }
            ApplyView(a);
            return a;
        }

        private void Initialize()
        {
            Nodes.Clear();
        }

        internal override void ApplyView(ExplorerView view)
        {
            ((SortKeyPanel)(object)view).Bind(Model(), index);
        }

        internal void SetIndex(int value)
        {
            index = value;
            // Labels are 1-based: index 0 shows as "Key 1".
            Text = "Key " + (index + 1);
        }

        [System.Runtime.CompilerServices.SpecialName]
        private SortModel Model()
        {
            return this.OptionsNode().SortModel();
        }

        [System.Runtime.CompilerServices.SpecialName]
        private SortNodeBase.SortOptionsNode OptionsNode()
        {
            // The cast requires this node to be a direct child of a SortOptionsNode, which holds
            // for the nodes RefreshKeyNodes adds.
            return (SortNodeBase.SortOptionsNode)(object)Parent;
        }
    }
}
