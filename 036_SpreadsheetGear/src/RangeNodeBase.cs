/*
 * Builds and drives a tree of explorer nodes for editing a spreadsheet range's formatting, with
 * one child node per enabled category. RangeNode is the root: it reads the explorer's category
 * flags, adds the matching category nodes in a fixed order, then adds itself to the explorer's
 * tree view. Each node follows the same two-step pattern: CreateView fetches the panel for its
 * view type from the shared cache, or creates and caches it, then ApplyView points that panel at
 * the node's own editor model or condition. The conditional-formats group keeps its children in
 * step with the range's format conditions. It also uses its Tag to carry a newly added condition
 * from the add command through to the node that ends up showing it.
 */
using System;
using RENNOTIA.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

/// <summary>
/// Base for every node in the range explorer. The virtual flags all default to false, and the hooks
/// do nothing, so subclasses override only what they need.
/// </summary>
internal abstract class RangeNodeBase : ExplorerNode
{
    #region Constructor

    internal RangeNodeBase(ExplorerBase explorer)
        : base(explorer)
    {
    }
    #endregion Constructor

    #region Virtual

    internal virtual bool IsGroup
    {
        get { return false; }
    }

    internal virtual bool IsAvailable
    {
        get { return false; }
    }

    internal virtual bool CanEdit2
    {
        get { return false; }
    }

    internal virtual bool ShowsPreview
    {
        get { return false; }
    }

    internal virtual bool IsExpandable
    {
        get { return false; }
    }

    internal virtual bool IsChecked
    {
        get { return false; }
    }

    /// <summary>
    /// Casts the owning explorer. If the explorer is not a RangeExplorer, the cast throws
    /// InvalidCastException, so these nodes only work under a RangeExplorer.
    /// </summary>
    internal RangeExplorer GetRangeExplorer()
    {
        return (RangeExplorer)this.Explorer;
    }

    internal virtual void Execute3()
    {
    }

    internal virtual void OnLoad()
    {
    }

    internal virtual void OnUnload()
    {
    }

    /// <summary>
    /// The default binding just resets the panel. Nodes that do not override this, such as
    /// Hyperlink, Protection and Validation, get a reset view with no model attached.
    /// </summary>
    internal override void ApplyView(ExplorerView view)
    {
        view.ResetView();
    }
    #endregion Virtual

    /// <summary>
    /// Root node for the current selection. Its children depend only on the category flags read
    /// while BuildNodes runs.
    /// </summary>
    internal class RangeNode : RangeNodeBase
    {
        #region Constructor

        internal RangeNode(ExplorerBase explorer)
            : base(explorer)
        {
            // The tree is built in the constructor, so the root is already in the explorer's tree
            // view when construction returns.
            this.BuildNodes();
        }
        #endregion Constructor

        #region Override Node

        internal override string NodeName
        {
            get { return "Range"; }
        }
        #endregion Override Node

        #region Internal

        #region ConditionalFormats
        /// <summary>
        /// True only when a conditional-formats child exists and reports changes. With that
        /// category switched off, this is always false.
        /// </summary>
        internal bool HasPendingChanges
        {
            get
            {
                ConditionalFormatsNode conditionalFormatsNode = this.ConditionalFormats;
                return conditionalFormatsNode != null && conditionalFormatsNode.HasChanges;
            }
        }
        #endregion ConditionalFormats

        /// <summary>
        /// Clears and rebuilds the children from the explorer's CategoryFlags. The order of the
        /// checks below fixes the order of the category nodes in the tree.
        /// </summary>
        internal void BuildNodes()
        {
            this.Text = "RangeSelection";
            this.Nodes.Clear();

            // Update the categories.
            RangeExplorerCategoryFlags categoryFlags = this.GetRangeExplorer().CategoryFlags;

            // Each category is tested as a bit, so any combination of flags works. With no flag
            // set, the root has no children.
            if ((categoryFlags & RangeExplorerCategoryFlags.NumberFormat) != 0) this.Nodes.Add(new NumberFormatNode(this.Explorer, new NumberFormatEditors.FormatNumberSource.NumberFormatModelFactory(this.UIManager)));
            if ((categoryFlags & RangeExplorerCategoryFlags.Alignment) != 0) this.Nodes.Add(new AlignmentNode(this.Explorer));
            if ((categoryFlags & RangeExplorerCategoryFlags.Font) != 0) this.Nodes.Add(new FontNode(this.Explorer, new FontEditors.FontEditorBase.FontModelFactory(this.Explorer.UIManager)));
            // The root Borders node covers every edge (BorderKind.All), so its Populate adds both
            // group and per-edge children. The conditional-format Borders node uses only Outside.
            if ((categoryFlags & RangeExplorerCategoryFlags.Borders) != 0) this.Nodes.Add(new BordersNode(this.Explorer, BorderKind.All, new BorderEditors.BorderModel.BorderModelImpl(this.Explorer.UIManager)));
            if ((categoryFlags & RangeExplorerCategoryFlags.Interior) != 0) this.Nodes.Add(new InteriorNode(this.Explorer, new InteriorEditors.FillSource.InteriorModelImpl(this.Explorer.UIManager)));
            if ((categoryFlags & RangeExplorerCategoryFlags.Protection) != 0) this.Nodes.Add(new ProtectionNode(this.Explorer));
            if ((categoryFlags & RangeExplorerCategoryFlags.Hyperlink) != 0) this.Nodes.Add(new HyperlinkNode(this.Explorer));
            if ((categoryFlags & RangeExplorerCategoryFlags.Validation) != 0) this.Nodes.Add(new ValidationNode(this.Explorer));
            if ((categoryFlags & RangeExplorerCategoryFlags.FormatConditions) != 0) this.Nodes.Add(new ConditionalFormatsNode(this.Explorer));

            // The root attaches itself to the tree view only after its children are in place.
            this.Explorer.TreeView.Nodes.Add(this);
        }

        /// <summary>
        /// Any IRange key resolves to this root node. Other keys go to the base search.
        /// </summary>
        internal override ExplorerNode FindNodeByKey(object value)
        {
            if (value is IRange)
                return this;
            else
                return base.FindNodeByKey(value);
        }

        /// <summary>
        /// There is one RangeSettingsView per cache. Its category flags are taken when it is first
        /// created, and later calls reuse that same instance.
        /// </summary>
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView root = cache.GetView(typeof(RangeSettingsView));
            if (root == null)
            {
                root = new RangeSettingsView(this.UIManager, this.GetRangeExplorer().CategoryFlags);
                cache.Add(root);
            }
            this.ApplyView(root);
            return root;
        }

        /// <summary>
        /// When only some categories are enabled and at least one exists, the first category node
        /// is returned instead of the base result. With all categories enabled, or none present,
        /// the base result is used.
        /// </summary>
        internal override ExplorerNode RefreshRNProp()
        {
            if (!this.AllCategoriesIncluded)
            {
                if (this.Nodes.Count > 0)
                    return (ExplorerNode)this.FirstNode;
            }
            return base.RefreshRNProp();
        }

        /// <summary>
        /// Pushes the range's current format conditions into the conditional-formats subtree. This
        /// does nothing when that category is not present.
        /// </summary>
        internal void CommitChanges()
        {
            ConditionalFormatsNode conditionalFormats = this.ConditionalFormats;
            if (conditionalFormats != null) conditionalFormats.SyncChildren();
        }
        #endregion Internal

        #region Private

        /// <summary>
        /// True only when the flags equal All exactly. A set that is missing even one category
        /// counts as partial.
        /// </summary>
        private bool AllCategoriesIncluded
        {
            get { return this.GetRangeExplorer().CategoryFlags == RangeExplorerCategoryFlags.All; }
        }

        private ConditionalFormatsNode ConditionalFormats
        {
            get
            {
                // TreeNodeCollection's string indexer looks children up by key. When no child has
                // the key "ConditionalFormats", the result is null.
                System.Windows.Forms.TreeNode conditionFormatsNode = this.Nodes["ConditionalFormats"];
                return conditionFormatsNode == null ? null : (ConditionalFormatsNode)conditionFormatsNode;
            }
        }
        #endregion Private
    }

    /// <summary>
    /// The alignment category node. It owns an alignment model created once, in the constructor,
    /// and reattaches it each time its panel is shown.
    /// </summary>
    private class AlignmentNode : RangeNodeBase
    {
        private AlignmentEditors.AlignmentEditorBase uiContext;
        internal AlignmentNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.uiContext = new AlignmentEditors.AlignmentEditorBase.AlignmentModelImpl(this.UIManager);
            this.Populate();
        }

        #region Override Node

        internal override string NodeName
        {
            get { return "Alignment"; }
        }
        #endregion Override Node

        #region Internal

        internal void Populate()
        {
            this.Text = "Alignment";
            this.Nodes.Clear();
        }
        #endregion Internal

        #region Override Node

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView alignment = cache.GetView(typeof(AlignmentPanel));
            if (alignment == null)
            {
                alignment = new AlignmentPanel(this.UIManager);
                cache.Add(alignment);
            }
            this.ApplyView(alignment);
            return alignment;
        }

        /// <summary>
        /// Attaches this node's own model to the shared AlignmentPanel, replacing whatever model
        /// the panel held for a previous node.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as AlignmentPanel).Attach(this.uiContext);
        }
        #endregion Override Node
    }

    /// <summary>
    /// Borders category node. Its mask decides which edge children it creates and is passed to the
    /// view along with the border model.
    /// </summary>
    private class BordersNode : RangeNodeBase
    {
        private BorderEditors.BorderModel borderColorSelector;
        /// <summary>
        /// The set of border edges this node covers. It controls both which children Populate adds
        /// and what the BordersView is told to edit.
        /// </summary>
        private BorderKind mask;

        internal BordersNode(ExplorerBase explorer, BorderKind bordersIndex)
            : base(explorer)
        {
            this.mask = bordersIndex;
            this.Populate();
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so Populate has already created the edge
        /// children when ApplyEditor hands them the model.
        /// </summary>
        internal BordersNode(ExplorerBase explorer, BorderKind bordersIndex, BorderEditors.BorderModel borderColorSelector)
            : this(explorer, bordersIndex)
        {
            this.ApplyEditor(borderColorSelector);
        }

        #region Override Node

        internal override string NodeName
        {
            get { return "Borders"; }
        }
        #endregion Override Node

        #region Internal

        /// <summary>
        /// Adds one BordersEdgeNode for each edge bit in the mask. The order is: Outside and Inside
        /// groups, then Top, Left, Bottom, Right, InsideVertical, InsideHorizontal.
        /// </summary>
        internal void Populate()
        {
            this.Text = "Borders";
            this.Nodes.Clear();

            // A group node appears only when the mask contains that group's bits and is not
            // exactly that group. For example, a mask equal to Outside gets no extra "Outside"
            // child, because the parent already stands for it.
            if ((this.mask & BorderKind.Outside) != 0 && this.mask != BorderKind.Outside) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.Outside));
            if ((this.mask & BorderKind.Inside) != 0 && this.mask != BorderKind.Inside) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.Inside));
            if ((this.mask & BorderKind.Top) != 0) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.Top));
            if ((this.mask & BorderKind.Left) != 0) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.Left));
            if ((this.mask & BorderKind.Bottom) != 0) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.Bottom));
            if ((this.mask & BorderKind.Right) != 0) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.Right));
            if ((this.mask & BorderKind.InsideVertical) != 0) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.InsideVertical));
            if ((this.mask & BorderKind.InsideHorizontal) != 0) this.Nodes.Add(new BordersEdgeNode(this.Explorer, BorderKind.InsideHorizontal));
        }
        #endregion Internal

        #region Override Node

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView borders = cache.GetView(typeof(BordersView));
            if (borders == null)
            {
                borders = new BordersView(this.UIManager);
                cache.Add(borders);
            }
            this.ApplyView(borders);
            return borders;
        }

        /// <summary>
        /// Hands the shared BordersView the current model plus the whole mask. Edge children pass a
        /// single edge to the same cached view.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as BordersView).Attach(this.borderColorSelector, this.mask);
        }
        #endregion Override Node

        #region Private

        /// <summary>
        /// Stores the model and copies it to every current child. Children are created only by
        /// Populate, and every one of them is a BordersEdgeNode, so the cast holds.
        /// </summary>
        internal void ApplyEditor(BorderEditors.BorderModel borderColorSelector)
        {
            this.borderColorSelector = borderColorSelector;
            for (int i = 0; i < this.Nodes.Count; i++)
                ((BordersEdgeNode)this.Nodes[i]).SetEditor(this.borderColorSelector);
        }
        #endregion Private
    }

    /// <summary>
    /// One border edge or edge group. It shares its parent's border model, which is set through
    /// SetEditor.
    /// </summary>
    private class BordersEdgeNode : RangeNodeBase
    {
        private BorderEditors.BorderModel borderColorSelector;
        private BorderKind edge;

        internal BordersEdgeNode(ExplorerBase explorer, BorderKind edge)
            : base(explorer)
        {
            this.edge = edge;
            this.SetLabel();
        }

        #region Override Node
        internal override string NodeName
        {
            get { return "BordersEdge"; }
        }
        #endregion Override Node

        #region Internal

        /// <summary>
        /// Sets the label for the known edge kinds. A kind not listed in the switch keeps its
        /// existing Text.
        /// </summary>
        internal void SetLabel()
        {
            switch (this.edge)
            {
                case BorderKind.Outside: this.Text = "Outside"; break;
                case BorderKind.Inside: this.Text = "Inside"; break;
                case BorderKind.Top: this.Text = "Top"; break;
                case BorderKind.Left: this.Text = "Left"; break;
                case BorderKind.Bottom: this.Text = "Bottom"; break;
                case BorderKind.Right: this.Text = "Right"; break;
                case BorderKind.InsideVertical: this.Text = "Inside Vertical"; break;
                case BorderKind.InsideHorizontal: this.Text = "Inside Horizontal"; break;
            }
            this.Nodes.Clear();
        }
        #endregion Internal

        #region Override Node

        /// <summary>
        /// Uses the same cached BordersView type as BordersNode. Selecting an edge therefore
        /// re-targets the panel its parent also uses.
        /// </summary>
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView borders = cache.GetView(typeof(BordersView));
            if (borders == null)
            {
                borders = new BordersView(this.UIManager);
                cache.Add(borders);
            }
            this.ApplyView(borders);
            return borders;
        }

        /// <summary>
        /// The model is whatever SetEditor last supplied. It is null if the parent never called
        /// ApplyEditor.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as BordersView).Attach(this.borderColorSelector, this.edge);
        }
        #endregion Override Node

        #region Private

        internal void SetEditor(BorderEditors.BorderModel borderColorSelector)
        {
            this.borderColorSelector = borderColorSelector;
        }
        #endregion Private
    }

    /// <summary>
    /// Child of a data-bar condition that edits the bar's axis through PanelCFDatabarAxis.
    /// </summary>
    private class AxisNode : RangeNodeBase
    {
        /// <summary>
        /// Null until SetCondition runs. ConditionalFormatNode calls SetCondition on every Bind for
        /// data-bar conditions.
        /// </summary>
        private IFormatCondition formatCondition;

        internal AxisNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.Populate();
        }

        internal override string NodeName
        {
            get { return "Axis"; }
        }

        internal void Populate()
        {
            this.Nodes.Clear();

            this.Text = "Axis";
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView executor = cache.GetView(typeof(PanelCFDatabarAxis));
            if (executor == null)
            {
                executor = new PanelCFDatabarAxis(this.UIManager);
                cache.Add(executor);
            }
            this.ApplyView(executor);
            return executor;
        }

        /// <summary>
        /// Re-targets the cached axis panel to this node's condition every time the node's view is
        /// requested.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as PanelCFDatabarAxis).SetCondition(this.formatCondition);
        }

        internal void SetCondition(IFormatCondition formatCondition)
        { this.formatCondition = formatCondition; }
    }

    /// <summary>
    /// One entry in the conditional-formats list. Bind fills it from a format condition and its
    /// position, and its children depend on the condition's type.
    /// </summary>
    private class ConditionalFormatNode : RangeNodeBase
    {
        /// <summary>
        /// The child references below are set only when Bind creates the matching children. While
        /// they exist, Bind reuses them and only swaps their editor models.
        /// </summary>
        private IFormatCondition formatCondition;
        private NumberFormatNode numberFormats;
        private FontNode font;
        private BordersNode borders;
        private InteriorNode interior;
        private AxisNode axis;

        internal ConditionalFormatNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.ResetNodes();
        }

        #region Override Node
        internal override string NodeName
        {
            get { return "ConditionalFormat"; }
        }

        internal override bool CanDrag
        {
            get { return true; }
        }

        /// <summary>
        /// Dropping onto a condition is allowed only while the explorer is in edit mode. Dragging
        /// is always allowed.
        /// </summary>
        internal override bool CanDrop
        {
            get { return this.IsInEditMode; }
        }
        #endregion Override Node

        internal IFormatCondition GetCondition() { return this.formatCondition; }

        #region Override Node

        /// <summary>
        /// Runs a ConditionalFormatCommand, built from the target range and this node's condition,
        /// through Execute2.
        /// </summary>
        internal override void Delete()
        {
            this.Execute2(new Actions.ConditionalFormatCommand(this.TargetRange, this.formatCondition));
        }
        #endregion Override Node

        internal void ResetNodes()
        {
            this.Nodes.Clear();
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView root = cache.GetView(typeof(ConditionEditorOwner));
            if (root == null)
            {
                root = new ConditionEditorOwner(this.UIManager);
                cache.Add(root);
            }
            this.ApplyView(root);
            return root;
        }

        internal override void ApplyView(ExplorerView view)
        {
            (view as ConditionEditorOwner).SetCondition(this.formatCondition);
        }

        /// <summary>
        /// Binds this node to a condition at a zero-based position. It updates the label, then
        /// rebuilds or re-targets the children for the condition's type.
        /// </summary>
        internal void Bind(IFormatCondition formatCondition, int index)
        {
            this.formatCondition = formatCondition;

            // The label is one-based: index 0 gives "Condition 1". Text is assigned only when it
            // differs, to avoid setting an unchanged label.
            string text = "Condition " + (index + 1);
            if (!String.Equals(this.Text, text))
                this.Text = text;

            // Each group of condition types decides which child editors the node shows.
            switch (this.formatCondition.Type)
            {
                case FormatConditionType.CellValue:
                case FormatConditionType.Expression:
                case FormatConditionType.Top10:
                case FormatConditionType.UniqueValues:
                case FormatConditionType.TextString:
                case FormatConditionType.BlanksCondition:
                case FormatConditionType.TimePeriod:
                case FormatConditionType.AboveAverageCondition:
                case FormatConditionType.NoBlanksCondition:
                case FormatConditionType.ErrorsCondition:
                case FormatConditionType.NoErrorsCondition:
                    // Style-based types share four children: number format, font, outside borders
                    // and interior. They are rebuilt only when the first child is not already a
                    // NumberFormatNode, for example after the node previously held a data bar.
                    if (this.Nodes.Count == 0 || !(this.Nodes[0] is NumberFormatNode))
                    {
                        if (this.Nodes.Count > 0) this.Nodes.Clear();
                        this.Nodes.Add(this.numberFormats = new NumberFormatNode(this.Explorer));
                        this.Nodes.Add(this.font = new FontNode(this.Explorer));
                        this.Nodes.Add(this.borders = new BordersNode(this.Explorer, BorderKind.Outside));
                        this.Nodes.Add(this.interior = new InteriorNode(this.Explorer));
                    }

                    // Fresh models tied to this condition are attached each time. Reused children
                    // therefore edit the newly bound condition and not the previous one.
                    this.numberFormats.SetEditor(new NumberFormatEditors.FormatNumberSource.NumberFormatModelImpl(this.UIManager, this.formatCondition));
                    this.font.SetEditor(new FontEditors.FontEditorBase.FontModelImpl(this.UIManager, this.formatCondition));
                    this.borders.ApplyEditor(new BorderEditors.BorderModel.BorderConditionModel(this.UIManager, this.formatCondition));
                    this.interior.SetEditor(new InteriorEditors.FillSource.InteriorConditionModel(this.UIManager, this.formatCondition));
                    break;

                // Color scales and icon sets have no child editors, so any earlier children are
                // removed.
                case FormatConditionType.ColorScale:
                case FormatConditionType.IconSets:
                    if (this.Nodes.Count > 0) this.Nodes.Clear();
                    break;

                // A data bar gets a single Axis child. It is rebuilt only if the first child is
                // not already an AxisNode, and then pointed at the current condition.
                case FormatConditionType.Databar:
                    if (this.Nodes.Count == 0 || !(this.Nodes[0] is AxisNode))
                    {
                        if (this.Nodes.Count > 0) this.Nodes.Clear();
                        this.Nodes.Add(this.axis = new AxisNode(this.Explorer));
                    }
                    this.axis.SetCondition(this.formatCondition);
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Group node that lists the range's conditional formats. It keeps one ConditionalFormatNode
    /// per condition, in the range's order.
    /// </summary>
    private class ConditionalFormatsNode : RangeNodeBase
    {
        internal ConditionalFormatsNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.Initialize();
        }

        #region Override Node

        internal override string NodeName
        {
            get { return "ConditionalFormats"; }
        }

        internal override bool IsGroup
        {
            get { return true; }
        }

        internal override bool IsAvailable
        {
            get { return this.IsInEditMode; }
        }
        #endregion Override Node

        /// <summary>
        /// There are changes when the child count differs from the range's condition count. There
        /// are also changes when Tag still holds a condition entry that SyncChildren has not yet
        /// matched to a node.
        /// </summary>
        internal bool HasChanges
        {
            get { return this.FormatConditionCount != this.Nodes.Count || this.Tag is SheetObject.FormatConditionList.FormatConditionEntry; }
        }

        #region Override Node

        /// <summary>
        /// Adds a new cell-value "Between" condition to the range.
        /// </summary>
        internal override void Execute3()
        {
            // Any non-null Tag tells SyncChildren to treat the last node it appends as the new
            // condition and store that node in Tag.
            this.Tag = "AddConditionalFormat";
            Actions.AddConditionalFormatCommand cmd = new Actions.AddConditionalFormatCommand(this.TargetRange, this.SelectedRange, FormatConditionType.CellValue, FormatConditionOperator.Between, null, null);
            // If Execute2 reports failure, the marker is cleared, so no later sync mistakes an
            // unrelated new node for this one.
            bool formatAdded = this.Execute2(cmd);
            if (!formatAdded)
                this.Tag = null;
        }
        #endregion Override Node

        /// <summary>
        /// Sets the label and builds the initial children from the range's current conditions.
        /// </summary>
        internal void Initialize()
        {
            this.Text = "Conditional Formats";
            this.SyncChildren();
        }

        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView root = cache.GetView(typeof(ConditionalFormatsView));
            if (root == null)
            {
                root = new ConditionalFormatsView(this.UIManager);
                cache.Add(root);
            }
            this.ApplyView(root);
            return root;
        }

        internal override void ApplyView(ExplorerView view)
        {
            (view as ConditionalFormatsView).ResetView();
        }

        /// <summary>
        /// Makes the child list match the range's conditions: adds or trims nodes at the end, then
        /// rebinds every node by position. With no active range the source counts as zero
        /// conditions, so all children are removed.
        /// </summary>
        internal void SyncChildren()
        {
            IFormatConditions formatConditions = this.GetFormatConditions();
            // Both counts are taken before any change. For example, with 3 conditions and 1 child,
            // nodes are added at positions 1 and 2.
            int count1 = formatConditions != null ? formatConditions.Count : 0;
            int count2 = this.Nodes.Count;
            // First, make sure we have the right number of ConditionFormat notes.
            if (count1 > count2)
            {
                for (int i = count2; i < count1; i++)
                {
                    ConditionalFormatNode node = new ConditionalFormatNode(this.Explorer);
                    this.Nodes.Add(node);
                    // Only the last appended node is recorded, and only while a Tag marker is set.
                    // With 3 conditions and 1 child, position 2 becomes the Tag.
                    if (this.Tag != null && i == count1 - 1)
                        this.Tag = node;
                }
                this.ShowInfo(true, false);
            }
            else if (count1 < count2)
            {
                // Removes from the end downward. With 5 children and 2 conditions, this removes
                // positions 4, 3 and 2, so the remaining indices stay valid.
                for (int i = count2; i-- > count1; )
                    this.Nodes.RemoveAt(i);
            }

            // Now refresh the FormatConditionNode.
            if (formatConditions != null)
                for (int i = 0; i < count1; i++)
                {
                    // At this point child i and condition i line up one to one, so each node is
                    // rebound to the condition at its own position.
                    ConditionalFormatAdapter formatCondition = formatConditions[i] as ConditionalFormatAdapter;
                    ConditionalFormatNode node = this.Nodes[i] as ConditionalFormatNode;

                    node.Bind(formatCondition, i);

                    // If this node matches the tag, set the tag to be this node.
                    SheetObject.FormatConditionList.FormatConditionEntry fc = this.Tag as SheetObject.FormatConditionList.FormatConditionEntry;
                    // Matched by reference against the adapter's underlying entry. The node that
                    // now shows that entry replaces the entry in Tag.
                    if (fc != null && object.ReferenceEquals(fc, formatCondition.GetEntry()))
                    {
                        this.Tag = node;
                        this.ShowInfo(false, false);    // Just expand the new node.
                    }
                }
        }

        private IFormatConditions GetFormatConditions()
        {
            // Conditions are only read while a range is active. Otherwise this returns
            // null and callers treat it as an empty list.
            if (!this.HasActiveRange)
                return null;
            return this.TargetRange.FormatConditions;
        }
        /// <summary>
        /// Reads the same source as SyncChildren, so it is zero whenever no range is active.
        /// </summary>
        private int FormatConditionCount { get { IFormatConditions formatConditions = this.GetFormatConditions(); return formatConditions == null ? 0 : formatConditions.Count; } }
    }

    /// <summary>
    /// Font category node. The root passes a range-level font model, and a conditional-format node
    /// passes a condition model through SetEditor.
    /// </summary>
    private class FontNode : RangeNodeBase
    {
        private FontEditors.FontEditorBase fontSelector;

        internal FontNode(ExplorerBase explorer)
            : base( explorer )
        {
            this.Populate();
        }
        /// <summary>
        /// Chains to the one-argument constructor, so the label is set before the model is stored.
        /// </summary>
        internal FontNode(ExplorerBase explorer, FontEditors.FontEditorBase fontSelector)
            : this( explorer )
        {
            this.SetEditor(fontSelector);
        }

        #region Override Node
        internal override string NodeName
        {
            get { return "Font"; }
        }
        #endregion Override Node

        #region Internal

        internal void Populate()
        {
            this.Text = "Font";
            this.Nodes.Clear();
        }
        internal void SetEditor(FontEditors.FontEditorBase fontSelector)
        {
            this.fontSelector = fontSelector;
        }
        #endregion Internal

        #region Override Node
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView rnwFont = cache.GetView(typeof(FontPanel));
            if (rnwFont == null)
            {
                rnwFont = new FontPanel(this.UIManager);
                cache.Add(rnwFont);
            }
            this.ApplyView(rnwFont);
            return rnwFont;
        }

        /// <summary>
        /// Attaches the last model given to SetEditor to the shared FontPanel. The model can be
        /// null if SetEditor was never called.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as FontPanel).Attach(this.fontSelector);
        }
        #endregion Override Node
    }

    /// <summary>
    /// Hyperlink category node. It has no model of its own, so its panel gets the base ApplyView
    /// reset.
    /// </summary>
    private class HyperlinkNode : RangeNodeBase
    {
        internal HyperlinkNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.Populate();
        }

        #region Override Node
        internal override string NodeName
        {
            get { return "Hyperlink"; }
        }
        #endregion Override Node

        #region Internal

        internal void Populate()
        {
            this.Text = "Hyperlink";
            this.Nodes.Clear();
        }
        #endregion Internal

        #region Override Node
        /// <summary>
        /// The cached HyperlinkView is reset through the base ApplyView every time it is shown.
        /// </summary>
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView hyperlink = cache.GetView(typeof(HyperlinkView));
            if (hyperlink == null)
            {
                hyperlink = new HyperlinkView(this.UIManager);
                cache.Add(hyperlink);
            }
            this.ApplyView(hyperlink);
            return hyperlink;
        }
        #endregion Override Node
    }

    /// <summary>
    /// Interior (fill) category node. It works like FontNode: its fill model comes either from the
    /// constructor or from a later SetEditor call.
    /// </summary>
    private class InteriorNode : RangeNodeBase
    {
        private InteriorEditors.FillSource interiorSelector;

        internal InteriorNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.Populate();
        }
        /// <summary>
        /// The one-argument constructor runs first, so Populate has set the label before the fill
        /// model is stored.
        /// </summary>
        internal InteriorNode(ExplorerBase explorer, InteriorEditors.FillSource interiorSelector)
            : this(explorer)
        {
            this.SetEditor(interiorSelector);
        }
        internal override string NodeName
        {
            get { return "Interior"; }
        }
        internal void Populate()
        {
            this.Text = "Interior";
            this.Nodes.Clear();
        }
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView interior = cache.GetView(typeof(PanelInterior));
            if (interior == null)
            {
                interior = new PanelInterior(this.UIManager);
                cache.Add(interior);
            }
            this.ApplyView(interior);
            return interior;
        }
        internal override void ApplyView(ExplorerView view)
        {
            (view as PanelInterior).Attach(this.interiorSelector);
        }
        internal void SetEditor(InteriorEditors.FillSource interiorSelector)
        {
            this.interiorSelector = interiorSelector;
        }
    }

    /// <summary>
    /// Number-format category node. The root gives it a range model, and ConditionalFormatNode
    /// replaces the model on each Bind.
    /// </summary>
    private class NumberFormatNode : RangeNodeBase
    {
        private NumberFormatEditors.FormatNumberSource numberFormatSelector;

        #region Constructor variables
        internal NumberFormatNode(ExplorerBase explorer) 
            : base( explorer )
        {
            this.Populate();
        }
        /// <summary>
        /// Chains to the one-argument constructor, then stores the model that NumberFormatView will
        /// attach.
        /// </summary>
        internal NumberFormatNode(ExplorerBase explorer, NumberFormatEditors.FormatNumberSource numberFormatSelector)
            : this( explorer )
        {
            this.SetEditor(numberFormatSelector);
        }
        #endregion Constructor variables

        #region Override Node
        internal override string NodeName
        {
            get { return "NumberFormat" ; }
        }
        #endregion Override Node

        #region Internal

        internal void Populate()
        {
            this.Text = "Number Format" ;
            this.Nodes.Clear() ;
        }
        internal void SetEditor(NumberFormatEditors.FormatNumberSource numberFormatSelector)
        {
            this.numberFormatSelector = numberFormatSelector;
        }
        #endregion Internal

        #region Override Node
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView numberFormat = cache.GetView(typeof(NumberFormatView));
            if (numberFormat == null)
            {
                numberFormat = new NumberFormatView(this.UIManager);
                cache.Add(numberFormat);
            }
            this.ApplyView(numberFormat);
            return numberFormat;
        }

        /// <summary>
        /// Re-targets the shared NumberFormatView to whichever model this node holds now.
        /// </summary>
        internal override void ApplyView(ExplorerView view)
        {
            (view as NumberFormatView).Attach(this.numberFormatSelector);
        }
        #endregion Override Node
    }

    /// <summary>
    /// Protection category node. It has no model, so its cached ProtectionView is only reset when
    /// shown.
    /// </summary>
    private class ProtectionNode : RangeNodeBase
    {
        internal ProtectionNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.Populate();
        }

        internal override string NodeName
        {
            get { return "Protection"; }
        }

        internal void Populate()
        {
            this.Text = "Protection";
            this.Nodes.Clear();
        }
        /// <summary>
        /// Relies on the base ApplyView, which calls ResetView on the cached panel.
        /// </summary>
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView protection = cache.GetView(typeof(ProtectionView));
            if (protection == null)
            {
                protection = new ProtectionView(this.UIManager);
                cache.Add(protection);
            }
            this.ApplyView(protection);
            return protection;
        }
    }

    /// <summary>
    /// Validation category node. It has no model, so the base ApplyView resets the cached
    /// ValidationPanel.
    /// </summary>
    private class ValidationNode : RangeNodeBase
    {
        internal ValidationNode(ExplorerBase explorer)
            : base(explorer)
        {
            this.Populate();
        }

        #region Override Node
        internal override string NodeName
        {
            get { return "Validation"; }
        }
        #endregion Override Node

        #region Internal

        internal void Populate()
        {
            this.Text = "Validation";
            this.Nodes.Clear();
        }
        #endregion Internal

        #region Override Node
        /// <summary>
        /// Like the other category nodes, it reuses one ValidationPanel per cache and creates the
        /// panel only the first time.
        /// </summary>
        internal override ExplorerView CreateView(ExplorerCache cache)
        {
            ExplorerView validation = cache.GetView(typeof(ValidationPanel));
            if (validation == null)
            {
                validation = new ValidationPanel(this.UIManager);
                cache.Add(validation);
            }
            this.ApplyView(validation);
            return validation;
        }
        #endregion Override Node
    }
}
