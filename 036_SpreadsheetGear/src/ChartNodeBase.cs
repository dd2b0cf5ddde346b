/*
 * Builds the tree of nodes that a chart explorer shows for one chart, and supplies the editing
 * view each node displays. ChartRootNode adds one child for each category enabled in the
 * explorer's CategoryFlags, then attaches itself to the explorer's TreeView. Each child builds its
 * own subtree in its constructor through RefreshNode. Every CreateView takes a view of one type
 * from the shared ExplorerCache, creating and caching it only when missing, and ApplyView then
 * binds or resets it for the current node. SyncSeries, SyncTrendlines and RefreshAxes reconcile
 * existing nodes with the chart's current series, trendlines and axes, and reuse a node wherever
 * the item's shape is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using UI = SpreadsheetGear.Windows.Forms;
using ExplorerBase = RENNOTIA.Windows.Forms.ExplorerBase;

/// <summary>
/// Common base for every node in the chart tree. Chart state is reached through ActiveValidator.
/// The add and add-trendline hooks default to unsupported; in this tree only SeriesCollectionNode
/// overrides the add pair and only TrendlinesNode the trendline pair.
/// </summary>
internal abstract class ChartNodeBase : ExplorerNode
	{
	//==========================================================================
	#region Constructor(s)

	internal ChartNodeBase(ExplorerBase explorer) : base(explorer)
		{
		}

	#endregion
	//==========================================================================
	// Properties

	#region SupportsAdd

	internal virtual bool SupportsAdd
		{get {return false;}}
	#endregion
	#region CanAdd

	/// <summary>
	/// Kept separate from SupportsAdd. For example, SeriesCollectionNode returns true for
	/// SupportsAdd unconditionally, but returns true for CanAdd only while the chart flag is set
	/// and fewer than 255 series exist.
	/// </summary>
	internal virtual bool CanAdd
		{get {return false;}}
	#endregion
	#region SupportsAddTrendline

	/// <summary>
	/// Trendline counterparts of SupportsAdd and CanAdd; TrendlinesNode is the only override of
	/// this pair.
	/// </summary>
	internal virtual bool SupportsAddTrendline
		{get {return false;}}
	#endregion
	#region CanAddTrendline

	/// <summary>
	/// Defaults to false, so adding a trendline is never possible unless a subclass says otherwise.
	/// </summary>
	internal virtual bool CanAddTrendline
		{get {return false;}}
	#endregion
	#region Explorer2

	/// <summary>
	/// Casts the base Explorer, so every node here requires its explorer to be a ChartExplorer, or
	/// the cast throws InvalidCastException. The root reads CategoryFlags through it.
	/// </summary>
	internal UI.ChartExplorer Explorer2
		{get {return (UI.ChartExplorer)this.Explorer;}}
	#endregion
	#region Chart

	/// <summary>
	/// Chart, IsChartFlagSet and HasChart each read the explorer's ActiveValidator on every call,
	/// so they reflect the chart active at call time, not when the node was built.
	/// </summary>
	internal IChart Chart
		{get {return this.ActiveValidator.Chart;}}
	#endregion
	#region IsChartFlagSet

	internal bool IsChartFlagSet
		{get {return this.ActiveValidator.IsChartFlagSet;}}
	#endregion
	#region HasChart

	internal bool HasChart
		{get {return this.ActiveValidator.HasChart;}}
	#endregion
	#region PageSetup

	/// <summary>
	/// Gives the chart's page setup, or null when there is no chart.
	/// </summary>
	internal IPageSetup PageSetup
		{
		get
			{
			// Checks HasChart before touching Chart, so a missing chart yields null instead of a
			// chart lookup; PageSetupNode.GetKey hands this value on unchanged.
			if (!this.HasChart)
				return null;
			return this.Chart.PageSetup;
			}
		}
	#endregion
	// Methods

	#region AddItem

	internal virtual void AddItem()
		{
		}
	#endregion
	#region AddTrendlineItem

	/// <summary>
	/// Empty by default; TrendlinesNode overrides it to run an AddTrendline command.
	/// </summary>
	internal virtual void AddTrendlineItem()
		{
		}
	#endregion
	#region ApplyView

	/// <summary>
	/// Default for nodes that bind nothing themselves, such as AxesNode, ChartAreaNode, LegendNode
	/// and the bars nodes.
	/// </summary>
	internal override void ApplyView(ExplorerView view)
		{
		// The shared view is only reset. Nodes that own an editor source or chart object override
		// ApplyView to bind it instead.
		view.Reset();
		}
	#endregion

	#region ChartRootNode

	/// <summary>
	/// Top node of the tree. Its children depend on the explorer's CategoryFlags at construction,
	/// and it forwards the explorer's resync calls to its axes and series children.
	/// </summary>
	internal class ChartRootNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private ChartTypeEditors.ChartTypeSource chartTypeSource;
		#endregion
		#region Constructor(s)

		internal ChartRootNode(ExplorerBase explorer) : base(explorer)
			{
			// One chart-wide chart-type source is made here from the UIManager and is rebound to
			// ChartTypeView on every ApplyView.
			this.chartTypeSource = new ChartTypeEditors.ChartTypeSource.ForChart(this.UIManager);
			// RefreshNode ends by adding this node to the explorer's TreeView, so constructing a
			// ChartRootNode also attaches it to the tree.
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "Chart";}}
		#endregion
		// Methods

		#region FindNodeByKey

		internal override ExplorerNode FindNodeByKey(object key)
			{
			// Any IChart key resolves to the root itself; all other keys go to the base search.
			if (key is IChart)
				return this;
			return base.FindNodeByKey(key);
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			// The view is created at most once per cache. The flag passed when it is first created
			// is AddNodesForEachCategory, evaluated at that moment.
			ExplorerView view = cache.GetView(typeof(ChartTypeView));
			if (view == null)
				{
				view = new ChartTypeView(this.UIManager, this.AddNodesForEachCategory);
				cache.AddView(view);
				}
			// Binding runs on every call, whether the view is new or reused from the cache, so a
			// cached view always shows this node's source.
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region FindFirstChild

		internal override ExplorerNode FindFirstChild()
			{
			// When only some categories are enabled and a child exists, the first child tree node
			// is returned directly. Example: flags Axes|SeriesCollection give two children, and
			// the Axes node comes back. With All flags, or with no children, the base lookup
			// decides.
			if (!this.AddNodesForEachCategory && this.Nodes.Count > 0)
				return (ExplorerNode)this.FirstNode;
			return base.FindFirstChild();
			}
		#endregion
		#region ApplyView

		/// <summary>
		/// Replaces the base Reset with a bind to the chart-wide chart-type source.
		/// </summary>
		internal override void ApplyView(ExplorerView view)
			{
			(view as ChartTypeView).Bind(this.chartTypeSource);
			}
		#endregion
		#region RefreshAxes

		internal void RefreshAxes()
			{
			// The Axes flag guard is needed. Without it there is no AxesNode child, AxesChild
			// yields null, and calling RefreshAxisList on it would throw.
			if ((this.Explorer2.CategoryFlags & UI.ChartExplorerCategoryFlags.Axes) != 0)
				this.AxesChild.RefreshAxisList();
			}
		#endregion
		#region SyncSeries

		internal void SyncSeries()
			{
			// Same guard for the series collection child. SyncSeriesNodes adds, removes, reorders
			// and updates series nodes.
			if ((this.Explorer2.CategoryFlags & UI.ChartExplorerCategoryFlags.SeriesCollection) != 0)
				this.SeriesCollectionChild.SyncSeriesNodes();
			}
		#endregion
		#region RefreshSeries

		internal void RefreshSeries()
			{
			// Unlike SyncSeries, this only resyncs the trendlines under each existing series node.
			if ((this.Explorer2.CategoryFlags & UI.ChartExplorerCategoryFlags.SeriesCollection) != 0)
				this.SeriesCollectionChild.RefreshSeriesNodes();
			}
		#endregion
		// Properties

		#region AddNodesForEachCategory

		private bool AddNodesForEachCategory
			{get {return this.Explorer2.CategoryFlags == UI.ChartExplorerCategoryFlags.All;}}
		#endregion
		#region AxesChild

		/// <summary>
		/// Finds the child by key "Axes", the NodeName of AxesNode. The result is null when the
		/// Axes category was not added.
		/// </summary>
		private AxesNode AxesChild
			{get {return (AxesNode)this.Nodes["Axes"];}}
		#endregion
		#region SeriesCollectionChild

		/// <summary>
		/// Same key lookup for the series collection child, using SeriesCollectionNode's NodeName.
		/// </summary>
		private SeriesCollectionNode SeriesCollectionChild
			{get {return (SeriesCollectionNode)this.Nodes["SeriesCollection"];}}
		#endregion
		// Methods

		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Chart";

			// Clears first so the children reflect only the current flags, not an earlier build.
			this.Nodes.Clear();

			// Flags are read once. Each category bit independently adds one child, in this fixed
			// order: data, chart area, plot area, legend, title, axes, series, page setup.
			// Example: ChartTitle|Legend adds the legend node and then the title node.
			UI.ChartExplorerCategoryFlags categoryFlags = this.Explorer2.CategoryFlags;

			if ((categoryFlags & UI.ChartExplorerCategoryFlags.ChartData) != 0)
				this.Nodes.Add(new ChartDataNode(this.Explorer));

			if ((categoryFlags & UI.ChartExplorerCategoryFlags.ChartArea) != 0)
				this.Nodes.Add(new ChartAreaNode(this.Explorer));

			// The plot area reuses the BarsNode fill-and-line layout, with both editor contexts
			// aimed at ChartElement.PlotArea.
			if ((categoryFlags & UI.ChartExplorerCategoryFlags.PlotArea) != 0)
				this.Nodes.Add(new BarsNode.PlotAreaNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ChartElement.PlotArea), new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ChartElement.PlotArea)));

			if ((categoryFlags & UI.ChartExplorerCategoryFlags.Legend) != 0)
				this.Nodes.Add(new LegendNode(this.Explorer));

			if ((categoryFlags & UI.ChartExplorerCategoryFlags.ChartTitle) != 0)
				this.Nodes.Add(new ChartTitleNode(this.Explorer));

			if ((categoryFlags & UI.ChartExplorerCategoryFlags.Axes) != 0)
				this.Nodes.Add(new AxesNode(this.Explorer));

			if ((categoryFlags & UI.ChartExplorerCategoryFlags.SeriesCollection) != 0)
				this.Nodes.Add(new SeriesCollectionNode(this.Explorer));

			if ((categoryFlags & UI.ChartExplorerCategoryFlags.PageSetup) != 0)
				this.Nodes.Add(new PageSetupNode(this.Explorer));

			// The root is added to the TreeView only after all children exist, so the tree
			// receives the complete subtree in one step.
			this.Explorer.TreeView.Nodes.Add(this);
			}
		#endregion
		}

	#endregion
	#region AlignmentNode

	/// <summary>
	/// Leaf node that edits alignment through an AlignmentPanel bound to the editor source it was
	/// given.
	/// </summary>
	private class AlignmentNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private AlignmentEditors.AlignmentEditorBase source;
		#endregion
		#region Constructor(s)

		internal AlignmentNode(ExplorerBase explorer) : base(explorer)
			{
			// Sets the label and leaves the node without children.
			this.RefreshNode();
			}

		/// <summary>
		/// Chains to the one-argument constructor, which sets the text and clears children, and
		/// only then stores the source. With the one-argument constructor alone, the source stays
		/// null.
		/// </summary>
		internal AlignmentNode(ExplorerBase explorer, AlignmentEditors.AlignmentEditorBase source) : this(explorer)
			{
			this.UpdateSource(source);
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "Alignment";}}
		#endregion
		// Methods

		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Alignment";

			this.Nodes.Clear();
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(AlignmentPanel));
			if (view == null)
				{
				view = new AlignmentPanel(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		/// <summary>
		/// Binds the shared AlignmentPanel to this node's source each time its view is applied.
		/// </summary>
		internal override void ApplyView(ExplorerView view)
			{
			(view as AlignmentPanel).Bind(this.source);
			}
		#endregion
		#region UpdateSource

		/// <summary>
		/// Only replaces the stored source; the panel picks it up on the next ApplyView.
		/// </summary>
		internal void UpdateSource(AlignmentEditors.AlignmentEditorBase source)
			{
			this.source = source;
			}
		#endregion
		}
	#endregion
	#region BarsNode

	/// <summary>
	/// Shared shape for a node with one fill child and one line child, used for the plot area and
	/// for up and down bars. Subclasses supply only the label and node name.
	/// </summary>
	private abstract class BarsNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private FillEditors.FillContext fill;
		private LineEditors.LineEditorBase line;
		#endregion
		#region Abstract Property Overrides

		/// <summary>
		/// Read by RefreshNode while the base constructor runs, before any subclass constructor
		/// body. The overrides therefore return constants and must not rely on subclass fields.
		/// </summary>
		internal abstract string DisplayText {get;}
		#endregion
		#region Constructor(s)

		internal BarsNode(ExplorerBase explorer, FillEditors.FillContext fill, LineEditors.LineEditorBase line) : base(explorer)
			{
			// Both contexts are stored before RefreshNode, because RefreshNode passes them to the
			// new FillNode and LineNode children.
			this.fill = fill;
			this.line = line;
			this.RefreshNode();
			}

		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			// No ApplyView override, so the shared FillAndLineView is only reset; the editing
			// itself happens in the two children.
			ExplorerView view = cache.GetView(typeof(FillAndLineView));
			if (view == null)
				{
				view = new FillAndLineView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = this.DisplayText;

			this.Nodes.Clear();

			// Fill always comes before line among the children.
			this.Nodes.Add(new FillNode(this.Explorer, this.fill));
			this.Nodes.Add(new LineNode(this.Explorer, this.line));
			}
		#endregion
		#region DownBarsNode

		internal class DownBarsNode : BarsNode
			{
			//==========================================================================
			#region Constructor(s)

			internal DownBarsNode(ExplorerBase explorer, FillEditors.FillContext fill, LineEditors.LineEditorBase line) : base(explorer, fill, line)
				{
				}

			#endregion
			#region Abstract Property Overrides

			/// <summary>
			/// The label shown in the tree; NodeName below gives the unspaced name.
			/// </summary>
			internal override string DisplayText
				{get {return "Down Bars";}}
			internal override string NodeName
				{get {return "DownBars";}}
			#endregion
			}

		#endregion
		#region PlotAreaNode

		internal class PlotAreaNode : BarsNode
			{
			//==========================================================================
			#region Constructor(s)

			internal PlotAreaNode(ExplorerBase explorer, FillEditors.FillContext fill, LineEditors.LineEditorBase line) : base(explorer, fill, line)
				{
				}

			#endregion
			#region Abstract Property Overrides

			internal override string DisplayText
				{get {return "Plot Area";}}
			internal override string NodeName
				{get {return "PlotArea";}}
			#endregion
			}

		#endregion
		#region UpBarsNode

		internal class UpBarsNode : BarsNode
			{
			//==========================================================================
			#region Constructor(s)

			internal UpBarsNode(ExplorerBase explorer, FillEditors.FillContext fill, LineEditors.LineEditorBase line) : base(explorer, fill, line)
				{
				}

			#endregion
			#region Abstract Property Overrides

			internal override string DisplayText
				{get {return "Up Bars";}}
			internal override string NodeName
				{get {return "UpBars";}}
			#endregion
			}

		#endregion
		}
	#endregion
	#region AxesNode

	/// <summary>
	/// Holds one AxisNode for each axis that SpreadsheetUiHelpers.GetAxes reports for the chart, in
	/// the order of that list.
	/// </summary>
	private class AxesNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal AxesNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "Axes";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(AxesView));
			if (view == null)
				{
				view = new AxesView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region RefreshAxisList

		internal void RefreshAxisList()
			{
			// Reconciles the children with the chart's current axes, keeping the existing nodes
			// when the list has the same shape.
			List<IAxis> list = SpreadsheetUiHelpers.GetAxes(this.Chart);

			// A different count forces a rebuild without comparing items. Example: two children
			// and three axes now reported make rebuild true at once.
			bool rebuild = list.Count != this.Nodes.Count;
			if (!rebuild)
				{
				for (int i = 0; i < list.Count; i++)
					{
					// Nodes are matched to axes by position.
					AxisNode axisNode = this.Nodes[i] as AxisNode;
					IAxis oldAxis = axisNode.GetAxis();
					IAxis newAxis = list[i];
					// A change of axis group or axis type at any index forces a full rebuild.
					// Example: if index 1 was a primary-group axis and is now a secondary-group
					// axis, the loop stops there.
					if (oldAxis.AxisGroup != newAxis.AxisGroup ||
						oldAxis.Type != newAxis.Type)
						{
						rebuild = true;
						break;
						}
					// When the shape matches, the node keeps its children and only takes the
					// current axis object and its name. Nodes updated before a later mismatch are
					// cleared by the rebuild anyway.
					axisNode.SetAxis(newAxis);
					}
				}

			if (rebuild)
				this.RebuildAxisList(list);
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Axes";

			List<IAxis> list = SpreadsheetUiHelpers.GetAxes(this.Chart);
			// The first build goes through the same rebuild path as a structural change.
			this.RebuildAxisList(list);
			}
		#endregion
		#region RebuildAxisList

		private void RebuildAxisList(List<IAxis> list)
			{
			// Clearing and re-adding gives fresh AxisNode children, and each one builds its own
			// formatting subtree.
			this.Nodes.Clear();
			for (int i = 0; i < list.Count; i++)
				{
				IAxis axis = list[i];
				this.Nodes.Add(new AxisNode(this.Explorer, axis));
				}
			}
		#endregion
		}
	#endregion
	#region AxisNode

	/// <summary>
	/// Node for one axis. Its editing view is chosen by the axis kind, and its children by the axis
	/// group's title setting.
	/// </summary>
	private class AxisNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private IAxis axis;
		#endregion
		#region Constructor(s)

		internal AxisNode(ExplorerBase explorer, IAxis axis) : base(explorer)
			{
			// The axis is stored before RefreshNode, which scopes every child editor to it.
			this.axis = axis;
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "Axis";}}
		#endregion
		#region GetAxis

		internal IAxis GetAxis()
			{
			return this.axis;
			}
		#endregion
		#region SetAxis

		internal void SetAxis(IAxis axis)
			{
			this.axis = axis;
			// Updates the label as well as the reference, because the displayed name is derived
			// from the axis.
			this.Text = SpreadsheetUiHelpers.GetAxisName(this.axis);
			}
		#endregion
		#region Accessor

		/// <summary>
		/// Casts the stored IAxis to AxisAccessor. Kind and Group are read through it, so axes
		/// given to this node must be AxisAccessor instances or the cast throws.
		/// </summary>
		internal AxisAccessor Accessor
			{get {return (AxisAccessor)this.GetAxis();}}
		#endregion
		// Methods

		#region GetKey

		internal override object GetKey()
			{
			// The axis object itself serves as this node's key.
			return this.axis;
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view;
			// Category and series axes each get their own view type. Value and any other kind fall
			// to ValueAxisView.
			switch (this.AxisKind)
				{
				case AxisCategoryKind.Category:
					view = cache.GetView(typeof(CategoryAxisView));
					if (view == null)
						{
						view = new CategoryAxisView(this.UIManager);
						cache.AddView(view);
						}
					break;
				case AxisCategoryKind.Series:
					view = cache.GetView(typeof(SeriesAxisView));
					if (view == null)
						{
						view = new SeriesAxisView(this.UIManager);
						cache.AddView(view);
						}
					break;
				case AxisCategoryKind.Value:
				default:
					view = cache.GetView(typeof(ValueAxisView));
					if (view == null)
						{
						view = new ValueAxisView(this.UIManager);
						cache.AddView(view);
						}
					break;
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			// Repeats CreateView's switch, so the cast and bind target the same view type that
			// CreateView selected for this axis kind.
			switch (this.AxisKind)
				{
				case AxisCategoryKind.Category:
					(view as CategoryAxisView).Bind(this.axis);
					return;
				case AxisCategoryKind.Series:
					(view as SeriesAxisView).Bind(this.axis);
					return;
				case AxisCategoryKind.Value:
				default:
					(view as ValueAxisView).Bind(this.axis);
					return;
				}
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = SpreadsheetUiHelpers.GetAxisName(this.axis);

			this.Nodes.Clear();
			// Each editor is scoped with ElementScope.Create to this axis. The two gridline nodes
			// use the MajorGridlines and MinorGridlines elements of the same axis instead of
			// ChartElement.Axis.
			this.Nodes.Add(new NumberFormatNode(this.Explorer, new NumberFormatEditors.FormatNumberSource.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.Axis, this.axis))));
			this.Nodes.Add(new AlignmentNode(this.Explorer, new AlignmentEditors.AlignmentEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.Axis, this.axis))));
			this.Nodes.Add(new FontNode(this.Explorer, new FontEditors.FontEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.Axis, this.axis))));
			this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.Axis, this.axis))));
			this.Nodes.Add(new LineNode.GridlinesNode.MajorGridlinesNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.MajorGridlines, this.axis))));
			this.Nodes.Add(new LineNode.GridlinesNode.MinorGridlinesNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.MinorGridlines, this.axis))));

			// The title child is decided only here, when the node is built. SetAxis does not
			// revisit it, so a title added later appears only after AxesNode rebuilds its list.
			if (this.Accessor.Group.HasTitle)
				this.Nodes.Add(new AxisTitleNode(this.Explorer, this.axis));
			}
		#endregion
		#region AxisKind

		/// <summary>
		/// Read through Accessor on each use, so it follows the axis most recently given to
		/// SetAxis.
		/// </summary>
		private AxisCategoryKind AxisKind
			{get {return this.Accessor.Kind;}}
		#endregion
		}
	#endregion
	#region AxisTitleNode

	/// <summary>
	/// Node for one axis title. It binds AxisTitleView to the axis and offers alignment, font, fill
	/// and line children scoped to ChartElement.AxisTitle for that axis.
	/// </summary>
	private class AxisTitleNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private IAxis axis;
		#endregion
		#region Constructor(s)

		internal AxisTitleNode(ExplorerBase explorer, IAxis axis) : base(explorer)
			{
			// The axis is stored before RefreshNode, which scopes each child to it.
			this.axis = axis;
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "AxisTitle";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(AxisTitleView));
			if (view == null)
				{
				view = new AxisTitleView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as AxisTitleView).Bind(this.axis);
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Title";

			this.Nodes.Clear();
			this.Nodes.Add(new AlignmentNode(this.Explorer, new AlignmentEditors.AlignmentEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.AxisTitle, this.axis))));
			this.Nodes.Add(new FontNode(this.Explorer, new FontEditors.FontEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.AxisTitle, this.axis))));
			this.Nodes.Add(new FillNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.AxisTitle, this.axis))));
			this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.AxisTitle, this.axis))));
			}
		#endregion
		}
	#endregion
	#region ChartAreaNode

	/// <summary>
	/// Chart area node. Its own view is only reset, while its font, fill and line children edit
	/// ChartElement.ChartArea.
	/// </summary>
	private class ChartAreaNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal ChartAreaNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "ChartArea";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(ChartAreaView));
			if (view == null)
				{
				view = new ChartAreaView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Chart Area";

			this.Nodes.Clear();
			this.Nodes.Add(new FontNode(this.Explorer, new FontEditors.FontEditorBase.ForElement(this.Explorer.UIManager, ChartElement.ChartArea)));
			this.Nodes.Add(new FillNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ChartElement.ChartArea)));
			this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ChartElement.ChartArea)));
			}
		#endregion
		}
	#endregion
	#region ChartDataNode

	/// <summary>
	/// Leaf node labelled Data Source. Its ChartDataView is reset rather than bound.
	/// </summary>
	private class ChartDataNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal ChartDataNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "ChartData";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(ChartDataView));
			if (view == null)
				{
				view = new ChartDataView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Data Source";

			this.Nodes.Clear();
			}
		#endregion
		}
	#endregion
	#region ChartTitleNode

	/// <summary>
	/// Chart title node whose alignment, font, fill and line children are each scoped to
	/// ChartElement.ChartTitle. Its own view is only reset.
	/// </summary>
	private class ChartTitleNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal ChartTitleNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "ChartTitle";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(ChartTitleView));
			if (view == null)
				{
				view = new ChartTitleView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Title";

			this.Nodes.Clear();
			this.Nodes.Add(new AlignmentNode(this.Explorer, new AlignmentEditors.AlignmentEditorBase.ForElement(this.Explorer.UIManager, ChartElement.ChartTitle)));
			this.Nodes.Add(new FontNode(this.Explorer, new FontEditors.FontEditorBase.ForElement(this.Explorer.UIManager, ChartElement.ChartTitle)));
			this.Nodes.Add(new FillNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ChartElement.ChartTitle)));
			this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ChartElement.ChartTitle)));
			}
		#endregion
		}
	#endregion
	#region FillNode

	/// <summary>
	/// Leaf node that binds FillOptionsPanel, through BindFillContext, to the fill context it was
	/// given.
	/// </summary>
	private class FillNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private FillEditors.FillContext source;
		#endregion
		#region Constructor(s)

		internal FillNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		/// <summary>
		/// Runs the one-argument constructor first, then stores the context that ApplyView binds.
		/// </summary>
		internal FillNode(ExplorerBase explorer, FillEditors.FillContext source) : this(explorer)
			{
			this.UpdateSource(source);
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "Fill";}}
		#endregion
		// Methods

		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Fill";

			this.Nodes.Clear();
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(FillOptionsPanel));
			if (view == null)
				{
				view = new FillOptionsPanel(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as FillOptionsPanel).BindFillContext(this.source);
			}
		#endregion
		#region UpdateSource

		internal void UpdateSource(FillEditors.FillContext source)
			{
			this.source = source;
			}
		#endregion
		}
	#endregion
	#region FontNode

	/// <summary>
	/// Leaf node that binds FontPanel to its font editor source.
	/// </summary>
	private class FontNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private FontEditors.FontEditorBase source;
		#endregion
		#region Constructor(s)

		internal FontNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		/// <summary>
		/// Runs the one-argument constructor first, then stores the source that ApplyView binds.
		/// </summary>
		internal FontNode(ExplorerBase explorer, FontEditors.FontEditorBase source) : this(explorer)
			{
			this.UpdateSource(source);
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "Font";}}
		#endregion
		// Methods

		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Font";

			this.Nodes.Clear();
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(FontPanel));
			if (view == null)
				{
				view = new FontPanel(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as FontPanel).Bind(this.source);
			}
		#endregion
		#region UpdateSource

		internal void UpdateSource(FontEditors.FontEditorBase source)
			{
			this.source = source;
			}
		#endregion
		}
	#endregion
	#region LegendNode

	/// <summary>
	/// Legend node with font, fill and line children for ChartElement.Legend. Its own view is only
	/// reset.
	/// </summary>
	private class LegendNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal LegendNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "Legend";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(LegendView));
			if (view == null)
				{
				view = new LegendView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Legend";

			this.Nodes.Clear();
			this.Nodes.Add(new FontNode(this.Explorer, new FontEditors.FontEditorBase.ForElement(this.Explorer.UIManager, ChartElement.Legend)));
			this.Nodes.Add(new FillNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ChartElement.Legend)));
			this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ChartElement.Legend)));
			}
		#endregion
		}
	#endregion
	#region LineNode

	/// <summary>
	/// Leaf line-format node. Subclasses change only the label and node name, and all of them bind
	/// LinePanel to the stored line editor.
	/// </summary>
	private class LineNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private LineEditors.LineEditorBase source;
		#endregion
		#region Constructor(s)

		internal LineNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		/// <summary>
		/// Chains through the one-argument constructor, so RefreshNode runs and reads DisplayLabel
		/// before the source is stored.
		/// </summary>
		internal LineNode(ExplorerBase explorer, LineEditors.LineEditorBase source) : this(explorer)
			{
			this.UpdateSource(source);
			}

		#endregion
		//==========================================================================
		// Properties

		#region DisplayLabel

		internal virtual string DisplayLabel
			{get {return "Line";}}
		#endregion
		#region NodeName

		internal override string NodeName
			{get {return "Line";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(LinePanel));
			if (view == null)
				{
				view = new LinePanel(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as LinePanel).Bind(this.source);
			}
		#endregion
		#region UpdateSource

		internal void UpdateSource(LineEditors.LineEditorBase source)
			{
			this.source = source;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			// DisplayLabel is virtual and is read here during construction, so a subclass override
			// takes effect, such as Major Gridlines for MajorGridlinesNode.
			this.Text = this.DisplayLabel;

			this.Nodes.Clear();
			}
		#endregion
		#region DropLinesNode

		/// <summary>
		/// Line node for a series' drop lines, created only when the series' chart group has them.
		/// </summary>
		internal class DropLinesNode : LineNode
			{
			//==========================================================================
			#region Constructor(s)

			internal DropLinesNode(ExplorerBase explorer, LineEditors.LineEditorBase source) : base(explorer, source)
				{
				}

			#endregion
			#region Property Overrides

			internal override string DisplayLabel
				{get {return "Drop Lines";}}
			internal override string NodeName
				{get {return "DropLines";}}
			#endregion
			}
		#endregion
		#region GridlinesNode

		/// <summary>
		/// Gives both gridline kinds the node name Gridlines; major and minor differ only in
		/// DisplayLabel.
		/// </summary>
		internal abstract class GridlinesNode : LineNode
			{
			//==========================================================================
			#region Constructor(s)

			internal GridlinesNode(ExplorerBase explorer, LineEditors.LineEditorBase source) : base(explorer, source)
				{
				}

			#endregion
			#region Property Overrides

			internal override string NodeName
				{get {return "Gridlines";}}
			#endregion
			#region MajorGridlinesNode

			internal class MajorGridlinesNode : GridlinesNode
				{
				//==========================================================================
				#region Constructor(s)

				internal MajorGridlinesNode(ExplorerBase explorer, LineEditors.LineEditorBase source) : base(explorer, source)
					{
					}

				#endregion
				#region Property Overrides

				internal override string DisplayLabel
					{get {return "Major Gridlines";}}
				#endregion
				}
			#endregion
			#region MinorGridlinesNode

			internal class MinorGridlinesNode : GridlinesNode
				{
				//==========================================================================
				#region Constructor(s)

				internal MinorGridlinesNode(ExplorerBase explorer, LineEditors.LineEditorBase source) : base(explorer, source)
					{
					}

				#endregion
				#region Property Overrides

				internal override string DisplayLabel
					{get {return "Minor Gridlines";}}
				#endregion
				}
			#endregion
			}

		#endregion
		#region HighLowLinesNode

		/// <summary>
		/// Line node for a series' high-low lines, created only when the series' chart group has
		/// them.
		/// </summary>
		internal class HighLowLinesNode : LineNode
			{
			//==========================================================================
			#region Constructor(s)

			internal HighLowLinesNode(ExplorerBase explorer, LineEditors.LineEditorBase source) : base(explorer, source)
				{
				}

			#endregion
			#region Property Overrides

			internal override string DisplayLabel
				{get {return "High-Low Lines";}}
			internal override string NodeName
				{get {return "HighLowLines";}}
			#endregion
			}
		#endregion
		}
	#endregion
	#region NumberFormatNode

	/// <summary>
	/// Leaf node labelled Number that binds NumberFormatView to its format source.
	/// </summary>
	private class NumberFormatNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private NumberFormatEditors.FormatNumberSource source;
		#endregion
		#region Constructor(s)

		internal NumberFormatNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		/// <summary>
		/// Runs the one-argument constructor first, then stores the format source that ApplyView
		/// binds.
		/// </summary>
		internal NumberFormatNode(ExplorerBase explorer, NumberFormatEditors.FormatNumberSource source) : this(explorer)
			{
			this.UpdateSource(source);
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "NumberFormat";}}
		#endregion
		// Methods

		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Number";

			this.Nodes.Clear();
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(NumberFormatView));
			if (view == null)
				{
				view = new NumberFormatView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as NumberFormatView).Bind(this.source);
			}
		#endregion
		#region UpdateSource

		internal void UpdateSource(NumberFormatEditors.FormatNumberSource source)
			{
			this.source = source;
			}
		#endregion
		}
	#endregion
	#region PageSetupNode

	/// <summary>
	/// Page setup node with fixed children for margins, header, footer and chart settings. It and
	/// each of those children bind their views to the chart cast to IPrintable.
	/// </summary>
	private class PageSetupNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal PageSetupNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "PageSetup";}}
		#endregion
		// Methods

		#region GetKey

		internal override object GetKey()
			{
			// Null when there is no chart, since PageSetup returns null in that case.
			return this.PageSetup;
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(PageSetupView));
			if (view == null)
				{
				view = new PageSetupView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		/// <summary>
		/// The chart is cast to IPrintable at bind time; the cast throws if the active chart does
		/// not implement it.
		/// </summary>
		internal override void ApplyView(ExplorerView view)
			{
			((PageSetupView)view).Bind((IPrintable)this.Chart);
			}
		#endregion
		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Page Setup";

			this.Nodes.Clear();
			// Children are added in a fixed order: margins, header, footer, chart. None of them
			// depends on chart content.
			this.Nodes.Add(new PageSetupMarginsNode(this.Explorer));
			this.Nodes.Add(new PageSetupHeaderNode(this.Explorer));
			this.Nodes.Add(new PageSetupFooterNode(this.Explorer));
			this.Nodes.Add(new PageSetupChartNode(this.Explorer));
			}
		#endregion
		}
	#endregion
	#region PageSetupMarginsNode

	private class PageSetupMarginsNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal PageSetupMarginsNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "PageSetupMargins";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(PageSetupMarginsView));
			if (view == null)
				{
				view = new PageSetupMarginsView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		/// <summary>
		/// Same IPrintable cast as the parent node, read from the chart active when the view is
		/// applied.
		/// </summary>
		internal override void ApplyView(ExplorerView view)
			{
			((PageSetupMarginsView)view).Bind((IPrintable)this.Chart);
			}
		#endregion
		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Margins";

			this.Nodes.Clear();
			}
		#endregion
		}
	#endregion
	#region PageSetupHeaderNode

	private class PageSetupHeaderNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal PageSetupHeaderNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "PageSetupHeader";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(PageSetupHeaderView));
			if (view == null)
				{
				view = new PageSetupHeaderView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			((PageSetupHeaderView)view).Bind((IPrintable)this.Chart);
			}
		#endregion
		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Header";

			this.Nodes.Clear();
			}
		#endregion
		}
	#endregion
	#region PageSetupFooterNode

	private class PageSetupFooterNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal PageSetupFooterNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "PageSetupFooter";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(PageSetupFooterView));
			if (view == null)
				{
				view = new PageSetupFooterView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			((PageSetupFooterView)view).Bind((IPrintable)this.Chart);
			}
		#endregion
		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Footer";

			this.Nodes.Clear();
			}
		#endregion
		}
	#endregion
	#region PageSetupChartNode

	private class PageSetupChartNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal PageSetupChartNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "PageSetupChart";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(PageSetupChartView));
			if (view == null)
				{
				view = new PageSetupChartView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			((PageSetupChartView)view).Bind((IPrintable)this.Chart);
			}
		#endregion
		#region RefreshNode

		internal void RefreshNode()
			{
			this.Text = "Chart";

			this.Nodes.Clear();
			}
		#endregion
		}
	#endregion
	#region RadarAxisLabelsNode

	/// <summary>
	/// Node for a series' radar axis labels. Its number format, alignment and font children are
	/// scoped to ChartElement.RadarAxisLabels for that series, and its own view is only reset.
	/// </summary>
	private class RadarAxisLabelsNode : ChartNodeBase
		{
		#region Fields

		private ISeries series;
		#endregion

		#region Constructor(s)

		internal RadarAxisLabelsNode(ExplorerBase explorer, ISeries series) : base(explorer)
			{
			// The series is stored before RefreshNode, because every child scope is built from it.
			this.series = series;
			this.RefreshNode();
			}

		#endregion

		#region Properties

		#region NodeName
		internal override string NodeName
			{get {return "RadarAxisLabels";}}
		#endregion

		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(RadarAxisLabelsView));
			if (view == null)
				{
				view = new RadarAxisLabelsView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Radar Labels";
			this.Nodes.Clear();
			this.Nodes.Add(new NumberFormatNode(this.Explorer, new NumberFormatEditors.FormatNumberSource.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.RadarAxisLabels, this.series))));
			this.Nodes.Add(new AlignmentNode(this.Explorer, new AlignmentEditors.AlignmentEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.RadarAxisLabels, this.series))));
			this.Nodes.Add(new FontNode(this.Explorer, new FontEditors.FontEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.RadarAxisLabels, this.series))));
			}
		#endregion
		}
	#endregion
	#region SeriesNode

	/// <summary>
	/// Node for one series. It keeps a snapshot of the series' index, chart group type, element
	/// flags, analysis flags and error-bar directions, and rebuilds its children only when that
	/// snapshot changes.
	/// </summary>
	private class SeriesNode : ChartNodeBase
		{
		#region Fields

		private ISeries series;
		/// <summary>
		/// Set only while the series has a trendlines child, so SyncTrendlines can skip series
		/// without one.
		/// </summary>
		private TrendlinesNode trendlinesNode;

		/// <summary>
		/// These six fields form the snapshot that SetSeries compares; any difference means the set
		/// of children may differ.
		/// </summary>
		private int seriesIndex;
		private ChartGroupType groupType;
		private SeriesElementFlags elementFlags;
		private SeriesAnalysisFlags analysisFlags;
		private bool hasXErrorBars;
		private bool hasYErrorBars;
		#endregion

		#region Constructor(s)

		internal SeriesNode(ExplorerBase explorer, ISeries series) : base(explorer)
			{
			this.InitializeWithSeries(series);
			}

		#endregion

		#region Properties

		#region CanDrag
		internal override bool CanDrag
			{get {return true;}}
		#endregion
		#region CanDrop
		/// <summary>
		/// Dropping is allowed only while the validator's chart flag is set; dragging is always
		/// allowed.
		/// </summary>
		internal override bool CanDrop
			{get {return this.IsChartFlagSet;}}
		#endregion
		#region NodeName
		internal override string NodeName
			{get {return "Series";}}
		#endregion
		#region Series

		internal ISeries Series
			{get {return this.series;}}
		#endregion

		#endregion
		// Methods

		#region Delete

		internal override void Delete()
			{
			// Runs a DeleteSeries command through Execute2 and leaves the tree alone here.
			// SyncSeriesNodes removes a node once its series is no longer in the collection.
			base.Execute2(new ChartCommands.DeleteSeries(this.Chart, this.series));
			}
		#endregion
		#region SetSeries

		internal void SetSeries(ISeries series)
			{
			// Computes the same snapshot for the incoming series so it can be compared with the
			// stored one.
			int existingSeriesIndex = this.GetSeriesIndex(series);
			ChartGroupType existingGroupType = this.GetChartGroupType(series);
			SeriesElementFlags existingElementFlags;
			SeriesAnalysisFlags existingAnalysisFlags;
			bool existingHasXErrorBars, existingHasYErrorBars;
			GetSeriesFlags(series, out existingElementFlags, out existingAnalysisFlags, out existingHasXErrorBars, out existingHasYErrorBars);

			// Any difference re-initializes the node. Example: a series moved from a column group
			// to a line group changes groupType, so the Fill child must go and the children are
			// rebuilt.
			if (this.seriesIndex != existingSeriesIndex ||
				this.groupType != existingGroupType ||
				this.elementFlags != existingElementFlags ||
				this.analysisFlags != existingAnalysisFlags ||
				this.hasXErrorBars != existingHasXErrorBars ||
				this.hasYErrorBars != existingHasYErrorBars)
				{
				this.InitializeWithSeries(series);
				return;
				}

			// With an unchanged shape, the label is reassigned only when the series name differs,
			// and the new series reference replaces the old one.
			string existingName = series.Name;
			if (!string.Equals(this.Text, existingName))
				this.Text = existingName;

			this.series = series;
			}
		#endregion
		#region GetKey

		internal override object GetKey()
			{
			return this.series;
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(SeriesView));
			if (view == null)
				{
				view = new SeriesView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as SeriesView).Bind(this.series);
			}
		#endregion
		#region SyncTrendlines

		internal void SyncTrendlines()
			{
			if (this.trendlinesNode != null)
				this.trendlinesNode.SyncTrendlines();
			}
		#endregion
		#region InitializeWithSeries

		/// <summary>
		/// Shared by the constructor and SetSeries. It refreshes the snapshot, sets the label to
		/// the series name, and rebuilds every child after the first two.
		/// </summary>
		private void InitializeWithSeries(ISeries series)
			{
			this.series = series;
			this.seriesIndex = this.GetSeriesIndex(this.series);
			this.groupType = this.GetChartGroupType(this.series);
			GetSeriesFlags(this.series, out this.elementFlags, out this.analysisFlags, out this.hasXErrorBars, out this.hasYErrorBars);

			this.Text = this.series.Name;

			// The chart-type and data-source children are created once, on the first call, and
			// stay at indexes 0 and 1 through later re-initializations.
			if (this.Nodes.Count == 0)
				{
				this.Nodes.Add(new SeriesChartTypeNode(this.Explorer, this.series));
				this.Nodes.Add(new SeriesDataNode(this.Explorer, this.series));
				}
			else
				{
				// Removes children from the end down to index 2. Example: six children lose
				// indexes 5, 4, 3 and 2, leaving the chart-type and data nodes.
				int i = this.Nodes.Count;
				while (--i >= 2)
					this.Nodes.RemoveAt(i);
				}

			bool addFill = true;
			bool addLine = true;
			// Line and XY scatter groups get no Fill child. Every other group gets Fill, and every
			// group gets Line.
			if (this.groupType == ChartGroupType.Line || this.groupType == ChartGroupType.XYScatter)
				addFill = false;

			// GetSeriesFlags has already cleared the bits the chart group lacks, so each bit
			// tested here maps directly to one kind of child.
			bool addDropLines = (this.elementFlags & SeriesElementFlags.DropLines) != 0;
			bool addHighLowLines = (this.elementFlags & SeriesElementFlags.HighLowLines) != 0;
			bool addUpDownBars = (this.elementFlags & SeriesElementFlags.UpDownBars) != 0;
			bool addTrendlines = (this.analysisFlags & SeriesAnalysisFlags.Trendlines) != 0;
			bool addErrorBars = (this.analysisFlags & SeriesAnalysisFlags.ErrorBars) != 0;
			bool addRadarAxisLabels = (this.elementFlags & SeriesElementFlags.RadarAxisLabels) != 0;

			// Children follow in this order: fill, line, drop lines, high-low lines, up bars then
			// down bars, trendlines, X then Y error bars, radar axis labels.
			if (addFill)
				this.Nodes.Add(new FillNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.Series, this.series))));

			if (addLine)
				this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.Series, this.series))));

			if (addDropLines)
				this.Nodes.Add(new LineNode.DropLinesNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.DropLines, this.series))));

			if (addHighLowLines)
				this.Nodes.Add(new LineNode.HighLowLinesNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.HighLowLines, this.series))));

			if (addUpDownBars)
				{
				// Up and down bars are always added as a pair, each with fill and line contexts
				// for its own element.
				this.Nodes.Add(new BarsNode.UpBarsNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.UpBars, this.series)), new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.UpBars, this.series))));
				this.Nodes.Add(new BarsNode.DownBarsNode(this.Explorer, new FillEditors.FillContext.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.DownBars, this.series)), new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.DownBars, this.series))));
				}

			// The field is set to null when the series has no trendlines, so a trendlines node
			// from an earlier build is no longer reached by SyncTrendlines.
			if (addTrendlines)
				{
				this.trendlinesNode = new TrendlinesNode(this.Explorer, this.series);
				this.Nodes.Add(this.trendlinesNode);
				}
			else
				this.trendlinesNode = null;

			if (addErrorBars)
				{
				// A direction's child appears only when the ErrorBars flag is set and the group
				// has that direction. Both direction flags stay false without ErrorBars, so the
				// outer and inner checks agree.
				if (this.hasXErrorBars)
					this.Nodes.Add(new SeriesErrorBarsNode(this.Explorer, this.series, ErrorBarDirection.X));
				if (this.hasYErrorBars)
					this.Nodes.Add(new SeriesErrorBarsNode(this.Explorer, this.series, ErrorBarDirection.Y));
				}

			if (addRadarAxisLabels)
				this.Nodes.Add(new RadarAxisLabelsNode(this.Explorer, this.series));
			}
		#endregion
		#region GetChartGroupType

		private ChartGroupType GetChartGroupType(ISeries series)
			{
			// Both snapshot helpers cast to SeriesAccessor, so a series given to this node must be
			// one or the cast throws.
			return ((SeriesAccessor)series).ChartGroup.GroupType;
			}
		#endregion
		#region GetSeriesIndex

		private int GetSeriesIndex(ISeries series)
			{
			return ((SeriesAccessor)series).SeriesIndex;
			}
		#endregion
		#region GetSeriesFlags

		private static void GetSeriesFlags(ISeries series, out SeriesElementFlags elementFlags, out SeriesAnalysisFlags analysisFlags, out bool hasXErrorBars, out bool hasYErrorBars)
			{
			// Starts from the helper's flags, then clears each element bit the series' chart group
			// does not have. Example: the helper reports DropLines and HighLowLines but the group
			// has only drop lines, so HighLowLines is cleared.
			SpreadsheetUiHelpers.GetSeriesFlags(series, out elementFlags, out analysisFlags);

			ChartGroupAccessor chartGroup = ((SeriesAccessor)series).ChartGroup;
			if (!chartGroup.HasDropLines)
				elementFlags &= ~SeriesElementFlags.DropLines;
			if (!chartGroup.HasHiLoLines)
				elementFlags &= ~SeriesElementFlags.HighLowLines;
			if (!chartGroup.HasUpDownBars)
				elementFlags &= ~SeriesElementFlags.UpDownBars;
			if (!chartGroup.HasRadarAxisLabels)
				elementFlags &= ~SeriesElementFlags.RadarAxisLabels;
			// Both directions default to false and are looked up in the group's error-bar info
			// only when the ErrorBars analysis flag is set.
			hasXErrorBars = hasYErrorBars = false;
			if ((analysisFlags & SeriesAnalysisFlags.ErrorBars) != 0)
				{
				if (chartGroup.ErrorBarInfo.HasErrorBar(ErrorBarDirection.X))
					hasXErrorBars = true;
				if (chartGroup.ErrorBarInfo.HasErrorBar(ErrorBarDirection.Y))
					hasYErrorBars = true;
				}
			}
		#endregion
		}
	#endregion
	#region SeriesChartTypeNode

	/// <summary>
	/// Chart-type editor for a single series, bound to a ForSeries source made in the constructor.
	/// </summary>
	private class SeriesChartTypeNode : ChartNodeBase
		{
		//==========================================================================
		#region Fields

		private ChartTypeEditors.ChartTypeSource source;
		#endregion
		#region Constructor(s)

		internal SeriesChartTypeNode(ExplorerBase explorer, ISeries series) : base(explorer)
			{
			// The source is tied to the series passed here and is not replaced when the parent
			// SeriesNode re-initializes.
			this.source = new ChartTypeEditors.ChartTypeSource.ForSeries(this.UIManager, series);
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region NodeName

		internal override string NodeName
			{get {return "SeriesChartType";}}
		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(ChartTypeView));
			if (view == null)
				{
				// When this node is the first to need the view, it is created with true;
				// ChartRootNode passes AddNodesForEachCategory instead.
				view = new ChartTypeView(this.UIManager, true);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as ChartTypeView).Bind(this.source);
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Chart Type";

			this.Nodes.Clear();
			}
		#endregion
		}
	#endregion
	#region SeriesDataNode

	/// <summary>
	/// Data Source leaf for one series, binding SeriesDataView to that series.
	/// </summary>
	private class SeriesDataNode : ChartNodeBase
		{
		#region Fields

		private ISeries series;
		#endregion

		#region Constructor(s)

		internal SeriesDataNode(ExplorerBase explorer, ISeries series) : base(explorer)
			{
			this.series = series;
			this.RefreshNode();
			}

		#endregion

		#region Properties

		#region NodeName
		internal override string NodeName
			{get {return "SeriesData";}}
		#endregion

		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(SeriesDataView));
			if (view == null)
				{
				view = new SeriesDataView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as SeriesDataView).Bind(this.series);
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Data Source";
			this.Nodes.Clear();
			}
		#endregion
		}
	#endregion
	#region SeriesErrorBarsNode

	/// <summary>
	/// Node for one direction of a series' error bars, with a single line child for that
	/// direction's element.
	/// </summary>
	private class SeriesErrorBarsNode : ChartNodeBase
		{
		#region Fields

		private ISeries series;
		private ErrorBarDirection direction;
		#endregion

		#region Constructor(s)

		internal SeriesErrorBarsNode(ExplorerBase explorer, ISeries series, ErrorBarDirection direction) : base(explorer)
			{
			this.series = series;
			this.direction = direction;
			this.RefreshNode();
			}

		#endregion

		#region Properties

		#region NodeName
		internal override string NodeName
			{get {return "SeriesErrorBars";}}
		#endregion

		#endregion
		// Methods

		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(SeriesErrorBarsView));
			if (view == null)
				{
				view = new SeriesErrorBarsView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as SeriesErrorBarsView).Bind(this.series, this.direction);
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			string text;
			ChartElement element;
			// X selects the X label and element; Y and any other value are treated as Y.
			switch (this.direction)
				{
				case ErrorBarDirection.X:
					text = "X Error Bars";
					element = ChartElement.XErrorBars;
					break;
				case ErrorBarDirection.Y:
				default:
					text = "Y Error Bars";
					element = ChartElement.YErrorBars;
					break;
				}
			this.Text = text;
			this.Nodes.Clear();
			// The single line child is scoped to the chosen error-bar element of this series.
			this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(element, this.series))));
			}
		#endregion
		}
	#endregion
	#region SeriesCollectionNode

	/// <summary>
	/// Holds one SeriesNode per series in the chart's series collection, in collection order, and
	/// supports adding series.
	/// </summary>
	private class SeriesCollectionNode : ChartNodeBase
		{
		//==========================================================================
		#region Constructor(s)

		internal SeriesCollectionNode(ExplorerBase explorer) : base(explorer)
			{
			this.RefreshNode();
			}

		#endregion
		//==========================================================================
		// Properties

		#region Overrides

		#region SupportsAdd

		internal override bool SupportsAdd
			{get {return true;}}
		#endregion
		#region CanAdd

		/// <summary>
		/// True only while the chart flag is set and fewer than 255 series exist. Example: 254
		/// series allow one more add and 255 block it; with no chart, SeriesCount is 0, so only the
		/// flag decides.
		/// </summary>
		internal override bool CanAdd
			{get {return this.IsChartFlagSet && this.SeriesCount < 255;}}
		#endregion
		#region NodeName
		internal override string NodeName
			{get {return "SeriesCollection";}}
		#endregion
		#endregion

		// Methods

		#region Overrides

		#region AddItem

		internal override void AddItem()
			{
			// Tag holds a marker string while the command runs and goes back to null if Execute2
			// reports failure. While Tag is non-null, SyncSeriesNodes replaces it with the next
			// series node it creates.
			this.Tag = "AddSeries";
			ChartCommands.AddSeries command = new ChartCommands.AddSeries(this.Chart);
			if (!this.Execute2(command))
				this.Tag = null;
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(SeriesCollectionView));
			if (view == null)
				{
				view = new SeriesCollectionView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#endregion

		#region SyncSeriesNodes

		internal void SyncSeriesNodes()
			{
			// Two passes: first drop nodes whose series is gone, then walk the collection in order
			// and place a node for each series at the matching position.
			ISeriesCollection seriesCollection = this.ChartSeriesCollection;
			int i = this.Nodes.Count;
			// Walks backwards so that removing a node does not shift the indexes still to be
			// visited. Children that are not series nodes are left alone.
			while (--i >= 0)
				{
				SeriesNode seriesNode = this.Nodes[i] as SeriesNode;
				if (seriesNode != null)
					{
					ISeries series = seriesNode.Series;
					// With a null collection no series is ever found, so every series node is
					// removed and the second pass is skipped.
					if (!this.SeriesCollectionContainsSeries(seriesCollection, series))
						this.Nodes.Remove(seriesNode);
					}
				}
			if (seriesCollection != null)
				{
				int p = 0;
				for (int n = 0; n < seriesCollection.Count; n++)
					{
					ISeries series = seriesCollection[n];
					// p is the position where the next series node belongs. Past the end, or on a
					// child that is not a series node, the slot counts as empty.
					SeriesNode seriesNode = p < this.Nodes.Count ? this.Nodes[p] as SeriesNode : null;
					// Example: nodes A, B and collection B, A. At n=0 the slot holds A, so B's
					// node is found, removed and inserted at 0, giving B, A; at n=1 A already
					// matches.
					if (seriesNode == null || seriesNode.Series != series)
						{
						seriesNode = (SeriesNode)this.FindNode(series);
						if (seriesNode == null)
							{
							seriesNode = new SeriesNode(this.Explorer, series);
							// Only a node created for a new series replaces a pending Tag, so
							// after a successful AddItem the Tag ends up holding the added series'
							// node.
							if (this.Tag != null)
								this.Tag = seriesNode;
							}
						else
							this.Nodes.Remove(seriesNode);
						this.Nodes.Insert(p, seriesNode);
						}
					// Also called for nodes that already matched, so each one rechecks its series
					// shape and label.
					seriesNode.SetSeries(series);
					p++;
					}
				base.ShowInfo(false, false);
				}
			}
		#endregion
		#region RefreshSeriesNodes

		internal void RefreshSeriesNodes()
			{
			// Visits each series child and only resyncs its trendlines; series nodes are not
			// added, removed or reordered here.
			int i = this.Nodes.Count;
			while (--i >= 0)
				{
				SeriesNode seriesNode = this.Nodes[i] as SeriesNode;
				if (seriesNode != null)
					seriesNode.SyncTrendlines();
				}
			}
		#endregion
		#region ChartSeriesCollection

		private ISeriesCollection ChartSeriesCollection
			{
			get
				{
				// Null when no chart is present. SeriesCount and SeriesCollectionContainsSeries
				// treat null as an empty collection.
				if (!this.HasChart)
					return null;
				return this.Chart.SeriesCollection;
				}
			}
		#endregion
		#region SeriesCount

		private int SeriesCount
			{
			get
				{
				ISeriesCollection seriesCollection = this.ChartSeriesCollection;
				return seriesCollection != null ? seriesCollection.Count : 0;
				}
			}
		#endregion
		#region SeriesCollectionContainsSeries

		/// <summary>
		/// Matches by reference, so a series counts as present only if the same object is still in
		/// the collection.
		/// </summary>
		private bool SeriesCollectionContainsSeries(ISeriesCollection seriesCollection, ISeries series)
			{
			if (seriesCollection != null)
				for (int i = 0; i < seriesCollection.Count; i++)
					if (seriesCollection[i] == series)
						return true;
			return false;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Series";

			this.Nodes.Clear();
			ISeriesCollection seriesCollection = this.ChartSeriesCollection;
			// Builds one node per series in collection order; with no chart the node has no
			// children.
			if (seriesCollection != null)
				{
				for (int i = 0; i < seriesCollection.Count; i++)
					{
					ISeries series = seriesCollection[i];
					this.Nodes.Add(new SeriesNode(this.Explorer, series));
					}
				}
			}
		#endregion
		}
	#endregion
	#region TrendlineNode

	/// <summary>
	/// Node for one trendline. It tracks the trendline's index and holds one line child scoped to
	/// that trendline.
	/// </summary>
	private class TrendlineNode : ChartNodeBase
		{
		#region Fields

		private ITrendline trendline;
		private int trendlineIndex;
		#endregion

		#region Constructor(s)

		internal TrendlineNode(ExplorerBase explorer, ITrendline trendline) : base(explorer)
			{
			this.InitializeWithTrendline(trendline);
			}

		#endregion

		#region Properties

		#region CanDrag
		internal override bool CanDrag
			{get {return true;}}
		#endregion
		#region CanDrop
		/// <summary>
		/// As for series, dropping depends on the chart flag while dragging is always allowed.
		/// </summary>
		internal override bool CanDrop
			{get {return this.IsChartFlagSet;}}
		#endregion
		#region NodeName
		internal override string NodeName
			{get {return "Trendline";}}
		#endregion
		#region Trendline

		internal ITrendline Trendline
			{get {return this.trendline;}}
		#endregion

		#endregion
		// Methods

		#region Delete

		internal override void Delete()
			{
			// Runs a DeleteTrendline command through Execute2. SyncTrendlines removes the node
			// once the trendline is no longer in the series' trendlines.
			base.Execute2(new ChartCommands.DeleteTrendline(this.Chart, this.trendline));
			}
		#endregion
		#region SetTrendline

		internal void SetTrendline(ITrendline trendline)
			{
			// An index change re-initializes the node and replaces its line child; otherwise only
			// the label and reference change.
			int existingIndex = trendline.Index;
			if (this.trendlineIndex != existingIndex)
				{
				this.InitializeWithTrendline(trendline);
				return;
				}

			string existing = SpreadsheetUiHelpers.GetTrendlineName(trendline);
			if (!string.Equals(this.Text, existing))
				this.Text = existing;

			this.trendline = trendline;
			}
		#endregion
		#region GetKey

		internal override object GetKey()
			{
			return this.trendline;
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(TrendlineView));
			if (view == null)
				{
				view = new TrendlineView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#region ApplyView

		internal override void ApplyView(ExplorerView view)
			{
			(view as TrendlineView).Bind(this.trendline);
			}
		#endregion
		#region InitializeWithTrendline

		private void InitializeWithTrendline(ITrendline trendline)
			{
			this.trendline = trendline;
			// The stored index is the value SetTrendline compares later.
			this.trendlineIndex = trendline.Index;

			this.Text = SpreadsheetUiHelpers.GetTrendlineName(this.trendline);

			// Clearing first means a re-initialization leaves exactly one line child, scoped to
			// the new trendline.
			this.Nodes.Clear();
			this.Nodes.Add(new LineNode(this.Explorer, new LineEditors.LineEditorBase.ForElement(this.Explorer.UIManager, ElementScope.Create(ChartElement.Trendline, this.trendline))));
			}
		#endregion
		}
	#endregion
	#region TrendlinesNode

	/// <summary>
	/// Holds one TrendlineNode per trendline of its series and supports adding trendlines to that
	/// series.
	/// </summary>
	private class TrendlinesNode : ChartNodeBase
		{
		#region Fields

		private ISeries series;
		#endregion

		#region Constructor(s)

		internal TrendlinesNode(ExplorerBase explorer, ISeries series) : base(explorer)
			{
			this.series = series;
			this.RefreshNode();
			}

		#endregion

		#region Properties

		#region SupportsAddTrendline

		internal override bool SupportsAddTrendline
			{get {return true;}}
		#endregion
		#region CanAddTrendline

		/// <summary>
		/// Allows adding while fewer than 255 trendlines exist. Example: 3 trendlines allow an add.
		/// Unlike the series collection's CanAdd, the chart flag is not consulted.
		/// </summary>
		internal override bool CanAddTrendline
			{get {return this.TrendlineCount < 255;}}
		#endregion
		#region NodeName

		internal override string NodeName
			{get {return "Trendlines";}}
		#endregion

		#endregion

		// Methods

		#region Overrides

		#region AddTrendlineItem

		internal override void AddTrendlineItem()
			{
			// Same Tag marker scheme as AddItem on the series collection: the marker is cleared if
			// the command fails and is replaced by the next trendline node SyncTrendlines creates.
			this.Tag = "AddTrendline";
			ChartCommands.AddTrendline command = new ChartCommands.AddTrendline(this.Chart, this.series);
			if (!this.Execute2(command))
				this.Tag = null;
			}
		#endregion
		#region CreateView

		internal override ExplorerView CreateView(ExplorerCache cache)
			{
			ExplorerView view = cache.GetView(typeof(TrendlinesView));
			if (view == null)
				{
				view = new TrendlinesView(this.UIManager);
				cache.AddView(view);
				}
			this.ApplyView(view);
			return view;
			}
		#endregion
		#endregion

		#region SyncTrendlines

		internal void SyncTrendlines()
			{
			// Same two-pass reconciliation as SyncSeriesNodes, applied to the series' trendlines:
			// remove the missing ones, then place or create a node for each trendline by position.
			ITrendlines trendlines = this.ChartTrendlines;
			int i = this.Nodes.Count;
			while (--i >= 0)
				{
				TrendlineNode trendlineNode = this.Nodes[i] as TrendlineNode;
				if (trendlineNode != null)
					{
					ITrendline trendline = trendlineNode.Trendline;
					if (!this.TrendlinesContainsTrendline(trendlines, trendline))
						this.Nodes.Remove(trendlineNode);
					}
				}

			if (trendlines != null)
				{
				int p = 0;
				for (int n = 0; n < trendlines.Count; n++)
					{
					ITrendline trendline = trendlines[n];
					// Past the end, or on a child that is not a trendline node, the slot counts as
					// empty and the node is found or created.
					TrendlineNode trendlineNode = p < this.Nodes.Count ? this.Nodes[p] as TrendlineNode : null;
					if (trendlineNode == null || trendlineNode.Trendline != trendline)
						{
						trendlineNode = (TrendlineNode)this.FindNode(trendline);
						if (trendlineNode == null)
							{
							trendlineNode = new TrendlineNode(this.Explorer, trendline);
							if (this.Tag != null)
								this.Tag = trendlineNode;
							}
						else
							this.Nodes.Remove(trendlineNode);
						this.Nodes.Insert(p, trendlineNode);
						}
					// Called for every trendline, so a moved or matched node still rechecks its
					// index and label.
					trendlineNode.SetTrendline(trendline);
					p++;
					}
				base.ShowInfo(false, false);
				}
			}
		#endregion
		#region ChartTrendlines

		/// <summary>
		/// Read from the series on each use, so the count and items are current.
		/// </summary>
		private ITrendlines ChartTrendlines
			{get {return this.series.Trendlines;}}
		#endregion
		#region TrendlineCount

		private int TrendlineCount
			{get {return this.ChartTrendlines.Count;}}
		#endregion
		#region TrendlinesContainsTrendline

		private bool TrendlinesContainsTrendline(ITrendlines trendlines, ITrendline trendline)
			{
			// Reference comparison, as in SeriesCollectionContainsSeries.
			for (int i = 0; i < trendlines.Count; i++)
				if (trendlines[i] == trendline)
					return true;
			return false;
			}
		#endregion
		#region RefreshNode

		private void RefreshNode()
			{
			this.Text = "Trendlines";

			this.Nodes.Clear();
			ITrendlines trendlines = this.ChartTrendlines;
			// Builds one TrendlineNode per trendline, in the series' order.
			for (int i = 0; i < trendlines.Count; i++)
				{
				ITrendline trendline = trendlines[i];
				this.Nodes.Add(new TrendlineNode(this.Explorer, trendline));
				}
			}
		#endregion
		}
	#endregion
	}
