/*
 * Builds a WinForms tree of explorer nodes for a spreadsheet range selection, with one child per
 * formatting category enabled in the range explorer's flags, and pairs each node with an editor
 * panel. Every node's CreateView reuses the host's panel of the needed type or creates and
 * registers one, then AttachView binds that node's setting object to it. ConditionalFormatsNode
 * mirrors the active range's format conditions with one ConditionalFormatNode per condition. Each
 * of those rebuilds its children from the condition's type. The Tag of ConditionalFormatsNode
 * carries a marker, a condition key or a node, so a newly added condition can be located after the
 * tree refreshes.
 */
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using RENNOTIA.Windows.Forms;

/// <summary>
/// Shared base for the range explorer's nodes: capability queries default to false, the extra hooks
/// do nothing, and AttachView by default only refreshes the panel.
/// </summary>
internal abstract class ExplorerNode2 : ExplorerNode
{
	/// <summary>
	/// Root node; its constructor builds the category children and inserts itself into the
	/// explorer's TreeView, so constructing it is enough to populate the tree.
	/// </summary>
	internal class RangeNode : ExplorerNode2
	{
		internal override string GetNodeName()
		{
			return "Range";
		}

		internal RangeNode(ExplorerBase explorer)
			: base(explorer)
		{
			BuildNodes();
		}

		internal bool HasConditionalFormats()
		{
			ConditionalFormatsNode obj = GetConditionalFormatsNode();
			// True only when the conditional-formats child exists and HasChanges reports either a
			// count mismatch with the active range or a pending condition key in its Tag.
			return obj != null && obj.HasChanges();
		}

		internal void BuildNodes()
		{
			base.Text = "RangeSelection";
			// Clearing first lets BuildNodes be rerun without duplicating category children.
			base.Nodes.Clear();
			// Each set flag bit adds one child, always in the order of the checks below whatever
			// order the flags were combined in; for example NumberFormat | Font yields Number
			// Format then Font.
			RangeExplorerCategoryFlags categoryFlags = GetRangeExplorer().CategoryFlags;
			if ((categoryFlags & RangeExplorerCategoryFlags.NumberFormat) != 0)
			{
				base.Nodes.Add(new NumberFormatNode(GetExplorer(), new NumberFormatOptions.NumberFormatSetting.RangeSetting(GetUiManager())));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.Alignment) != 0)
			{
				base.Nodes.Add(new AlignmentNode(GetExplorer()));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.Font) != 0)
			{
				base.Nodes.Add(new FontNode(GetExplorer(), new FontOptions.FontSetting.RangeSetting(GetExplorer().UIManager)));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.Borders) != 0)
			{
				// Range borders are built with every edge bit, so Reset adds the grouping and
				// per-edge children that BorderEdges.All contains, all sharing this one range
				// setting.
				base.Nodes.Add(new BordersNode(GetExplorer(), BorderEdges.All, new BorderOptions2.BorderSetting.RangeSetting(GetExplorer().UIManager)));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.Interior) != 0)
			{
				base.Nodes.Add(new InteriorNode(GetExplorer(), new InteriorOptions2.DocumentSelection.RangeSetting(GetExplorer().UIManager)));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.Protection) != 0)
			{
				base.Nodes.Add(new ProtectionNode(GetExplorer()));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.Hyperlink) != 0)
			{
				base.Nodes.Add(new HyperlinkNode(GetExplorer()));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.Validation) != 0)
			{
				base.Nodes.Add(new ValidationNode(GetExplorer()));
			}
			if ((categoryFlags & RangeExplorerCategoryFlags.FormatConditions) != 0)
			{
				base.Nodes.Add(new ConditionalFormatsNode(GetExplorer()));
			}
			// The root is added to the TreeView only after its children are in place.
			GetExplorer().TreeView.Nodes.Add(this);
		}

		internal override ExplorerNode FindNodeByTag(object tag)
		{
			// Any IRange tag resolves to this root; other tags fall through to the base search.
			if (tag is IRange)
			{
				return this;
			}
			return base.FindNodeByTag(tag);
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(RangeView));
			if (view == null)
			{
				// The range panel is given the same category flags, so it can match the categories
				// present in the tree.
				view = new RangeView(GetUiManager(), GetRangeExplorer().CategoryFlags);
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override ExplorerNode GetParentNode()
		{
			// With a partial category set and at least one child, the first child is returned
			// instead of the base result; for example with only Font enabled, the Font node is
			// returned.
			if (!IsAllCategories() && base.Nodes.Count > 0)
			{
				return (ExplorerNode)base.FirstNode;
			}
			return base.GetParentNode();
		}

		internal void RefreshConditionalFormats()
		{
			ConditionalFormatsNode obj = GetConditionalFormatsNode();
			if (obj != null)
			{
				obj.RefreshFormats();
			}
		}

		private bool IsAllCategories()
		{
			return GetRangeExplorer().CategoryFlags == RangeExplorerCategoryFlags.All;
		}

		private ConditionalFormatsNode GetConditionalFormatsNode()
		{
			// The string indexer of the node collection matches a child by its Name key, so this
			// depends on the conditional-formats child carrying that name; the result is null when
			// its flag was not set.
			TreeNode treeNode = base.Nodes["ConditionalFormats"];
			if (treeNode != null)
			{
				return (ConditionalFormatsNode)treeNode;
			}
			return null;
		}
	}

	private class AlignmentNode : ExplorerNode2
	{
		private AlignmentOptions.AlignmentSetting alignmentSetting;

		internal override string GetNodeName()
		{
			return "Alignment";
		}

		internal AlignmentNode(ExplorerBase explorer)
			: base(explorer)
		{
			// Alignment always edits the range selection, so its setting is fixed at construction
			// and never replaced.
			alignmentSetting = new AlignmentOptions.AlignmentSetting.RangeSetting(GetUiManager());
			Reset();
		}

		internal void Reset()
		{
			base.Text = "Alignment";
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(AlignmentView));
			if (view == null)
			{
				view = new AlignmentView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((AlignmentView)view).BindSetting(alignmentSetting);
		}
	}

	private class BordersNode : ExplorerNode2
	{
		private BorderOptions2.BorderSetting borderSetting;

		/// <summary>
		/// Bit mask of the edges this node covers; Reset derives the children from it and the panel
		/// receives it in BindSetting.
		/// </summary>
		private BorderEdges edges;

		internal override string GetNodeName()
		{
			return "Borders";
		}

		/// <summary>
		/// This constructor leaves borderSetting null until SetBorderSetting is called, as
		/// ConditionalFormatNode does after building its children.
		/// </summary>
		internal BordersNode(ExplorerBase explorer, BorderEdges edges)
			: base(explorer)
		{
			this.edges = edges;
			Reset();
		}

		internal BordersNode(ExplorerBase explorer, BorderEdges edges, BorderOptions2.BorderSetting setting)
			: this(explorer, edges)
		{
			// Runs after the chained constructor's Reset, so the edge children already exist and
			// receive the same setting.
			SetBorderSetting(setting);
		}

		internal void Reset()
		{
			base.Text = "Borders";
			base.Nodes.Clear();
			// A separate Outside or Inside child is added only when the mask holds more than that
			// group alone, so a node covering exactly Outside does not list Outside again beneath
			// itself.
			if ((edges & BorderEdges.Outside) != 0 && edges != BorderEdges.Outside)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.Outside));
			}
			if ((edges & BorderEdges.Inside) != 0 && edges != BorderEdges.Inside)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.Inside));
			}
			if ((edges & BorderEdges.Top) != 0)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.Top));
			}
			if ((edges & BorderEdges.Left) != 0)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.Left));
			}
			if ((edges & BorderEdges.Bottom) != 0)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.Bottom));
			}
			if ((edges & BorderEdges.Right) != 0)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.Right));
			}
			if ((edges & BorderEdges.InsideVertical) != 0)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.InsideVertical));
			}
			if ((edges & BorderEdges.InsideHorizontal) != 0)
			{
				base.Nodes.Add(new BordersEdgeNode(GetExplorer(), BorderEdges.InsideHorizontal));
			}
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(BordersView));
			if (view == null)
			{
				view = new BordersView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((BordersView)view).BindSetting(borderSetting, edges);
		}

		internal void SetBorderSetting(BorderOptions2.BorderSetting setting)
		{
			borderSetting = setting;
			// Every child is cast to BordersEdgeNode, which holds because Reset adds only that
			// type; all children share one setting object, each restricted by its own edges.
			for (int i = 0; i < base.Nodes.Count; i++)
			{
				((BordersEdgeNode)base.Nodes[i]).SetBorderSetting(borderSetting);
			}
		}
	}

	private class BordersEdgeNode : ExplorerNode2
	{
		private BorderOptions2.BorderSetting borderSetting;

		private BorderEdges edges;

		internal override string GetNodeName()
		{
			return "BordersEdge";
		}

		internal BordersEdgeNode(ExplorerBase explorer, BorderEdges edges)
			: base(explorer)
		{
			this.edges = edges;
			Reset();
		}

		internal void Reset()
		{
			// Only single edges and the Outside and Inside groups get a label; any other mask
			// leaves Text unchanged.
			switch (edges)
			{
			case BorderEdges.Outside:
				base.Text = "Outside";
				break;
			case BorderEdges.Inside:
				base.Text = "Inside";
				break;
			case BorderEdges.Top:
				base.Text = "Top";
				break;
			case BorderEdges.Left:
				base.Text = "Left";
				break;
			case BorderEdges.Bottom:
				base.Text = "Bottom";
				break;
			case BorderEdges.Right:
				base.Text = "Right";
				break;
			case BorderEdges.InsideVertical:
				base.Text = "Inside Vertical";
				break;
			case BorderEdges.InsideHorizontal:
				base.Text = "Inside Horizontal";
				break;
			}
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(BordersView));
			if (view == null)
			{
				view = new BordersView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((BordersView)view).BindSetting(borderSetting, edges);
		}

		internal void SetBorderSetting(BorderOptions2.BorderSetting setting)
		{
			borderSetting = setting;
		}
	}

	private class AxisNode : ExplorerNode2
	{
		/// <summary>
		/// Stays null until SetFormatCondition is called by the parent data-bar condition node.
		/// </summary>
		private IFormatCondition formatCondition;

		internal override string GetNodeName()
		{
			return "Axis";
		}

		internal AxisNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		internal void Reset()
		{
			base.Nodes.Clear();
			base.Text = "Axis";
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(DataBarAxisPanel));
			if (view == null)
			{
				view = new DataBarAxisPanel(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((DataBarAxisPanel)view).SetFormatCondition(formatCondition);
		}

		internal void SetFormatCondition(IFormatCondition condition)
		{
			formatCondition = condition;
		}
	}

	private class ConditionalFormatNode : ExplorerNode2
	{
		private IFormatCondition formatCondition;

		/// <summary>
		/// The child nodes are kept in fields so a later rebind of the same condition type can
		/// reuse them and swap only their settings.
		/// </summary>
		private NumberFormatNode numberFormatNode;

		private FontNode fontNode;

		private BordersNode bordersNode;

		private InteriorNode interiorNode;

		private AxisNode axisNode;

		internal override string GetNodeName()
		{
			return "ConditionalFormat";
		}

		internal override bool CanSelect()
		{
			return true;
		}

		internal override bool CanActivate()
		{
			// Activation needs an active range because OnActivated issues a delete command against
			// it.
			return HasActiveRange();
		}

		internal IFormatCondition GetFormatCondition()
		{
			return formatCondition;
		}

		internal override void OnActivated()
		{
			// Activating a condition node removes that condition from the active range through a
			// command.
			ExecuteCommand(new ConditionCommands.DeleteConditionalFormatCommand(GetActiveRange(), formatCondition));
		}

		internal ConditionalFormatNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		internal void Reset()
		{
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(ConditionHost));
			if (view == null)
			{
				view = new ConditionHost(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((ConditionHost)view).SetCondition(formatCondition);
		}

		internal void SetFormatCondition(IFormatCondition condition, int index)
		{
			formatCondition = condition;
			// The index is zero-based and the label one-based: index 0 gives "Condition 1". Text
			// is written only when it differs, avoiding a needless tree update.
			string text = "Condition " + (index + 1);
			if (!string.Equals(base.Text, text))
			{
				base.Text = text;
			}
			switch (formatCondition.Type)
			{
			// Condition types not listed below leave the existing children as they are.
			default:
				return;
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
				// The four category children are rebuilt only when the first child is not a
				// NumberFormatNode, such as after a data bar or an empty list; otherwise the
				// existing ones are kept and only rebound below.
				if (base.Nodes.Count == 0 || !(base.Nodes[0] is NumberFormatNode))
				{
					if (base.Nodes.Count > 0)
					{
						base.Nodes.Clear();
					}
					base.Nodes.Add(numberFormatNode = new NumberFormatNode(GetExplorer()));
					base.Nodes.Add(fontNode = new FontNode(GetExplorer()));
					// Condition borders cover only the Outside edges.
					base.Nodes.Add(bordersNode = new BordersNode(GetExplorer(), BorderEdges.Outside));
					base.Nodes.Add(interiorNode = new InteriorNode(GetExplorer()));
				}
				// Fresh condition-backed settings are created on every call, so the children
				// always point at the current condition.
				numberFormatNode.SetNumberFormatSetting(new NumberFormatOptions.NumberFormatSetting.ConditionSetting(GetUiManager(), formatCondition));
				fontNode.SetFontSetting(new FontOptions.FontSetting.ConditionSetting(GetUiManager(), formatCondition));
				bordersNode.SetBorderSetting(new BorderOptions2.BorderSetting.ConditionSetting(GetUiManager(), formatCondition));
				interiorNode.SetInteriorSetting(new InteriorOptions2.DocumentSelection.ConditionSetting(GetUiManager(), formatCondition));
				break;
			case FormatConditionType.ColorScale:
			case FormatConditionType.IconSets:
				// Color scales and icon sets have no category children.
				if (base.Nodes.Count > 0)
				{
					base.Nodes.Clear();
				}
				break;
			case FormatConditionType.Databar:
				// A data bar gets a single Axis child, rebuilt only when the first child is not
				// already an AxisNode.
				if (base.Nodes.Count == 0 || !(base.Nodes[0] is AxisNode))
				{
					if (base.Nodes.Count > 0)
					{
						base.Nodes.Clear();
					}
					base.Nodes.Add(axisNode = new AxisNode(GetExplorer()));
				}
				axisNode.SetFormatCondition(formatCondition);
				break;
			}
		}
	}

	/// <summary>
	/// Container node listing one child per format condition of the active range; it is available
	/// only while a range is active.
	/// </summary>
	private class ConditionalFormatsNode : ExplorerNode2
	{
		internal override string GetNodeName()
		{
			return "ConditionalFormats";
		}

		internal override bool IsContainer()
		{
			return true;
		}

		internal override bool IsAvailable()
		{
			return HasActiveRange();
		}

		internal bool HasChanges()
		{
			// Example: three conditions on the range but two children gives true; a
			// ConditionalFormatKey still waiting in Tag also counts as a change.
			return GetConditionCount() != base.Nodes.Count || base.Tag is Worksheet.ConditionalFormatStore.ConditionalFormatKey;
		}

		internal override void AddNewItem()
		{
			// The marker is set before the command runs, so while Tag is non-null RefreshFormats
			// stores the last appended node in Tag; it is cleared again if ExecuteCommand returns
			// false.
			base.Tag = "AddConditionalFormat";
			// The new condition defaults to a cell-value Between test with both formulas null.
			ConditionCommands.AddConditionalFormatCommand command = new ConditionCommands.AddConditionalFormatCommand(GetActiveRange(), GetSelectionRange(), FormatConditionType.CellValue, FormatConditionOperator.Between, null, null);
			if (!ExecuteCommand(command))
			{
				base.Tag = null;
			}
		}

		internal ConditionalFormatsNode(ExplorerBase explorer)
			: base(explorer)
		{
			// Children are filled from the active range's conditions at construction.
			Initialize();
		}

		internal void Initialize()
		{
			base.Text = "Conditional Formats";
			RefreshFormats();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(ConditionalFormatsView));
			if (view == null)
			{
				view = new ConditionalFormatsView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((ConditionalFormatsView)view).RefreshView();
		}

		/// <summary>
		/// Brings the child count into line with the range's conditions, then rebinds every child
		/// by position; with no active range the condition list is treated as empty and all
		/// children are removed.
		/// </summary>
		internal void RefreshFormats()
		{
			IFormatConditions fcs = GetFormatConditions();
			int conditionCount = ((fcs != null) ? fcs.Count : 0);
			int count = base.Nodes.Count;
			if (conditionCount > count)
			{
				// Example: two children and four conditions adds nodes at indices 2 and 3, and if
				// Tag is set it ends up holding the node at index 3.
				for (int i = count; i < conditionCount; i++)
				{
					ConditionalFormatNode node = new ConditionalFormatNode(GetExplorer());
					base.Nodes.Add(node);
					if (base.Tag != null && i == conditionCount - 1)
					{
						base.Tag = node;
					}
				}
				ApplyActivateInfo(true, false);
			}
			else if (conditionCount < count)
			{
				// Removal runs from the end: five children and two conditions removes indices 4, 3
				// and 2.
				int index = count;
				while (index-- > conditionCount)
				{
					base.Nodes.RemoveAt(index);
				}
			}
			// Without an active range the count was taken as zero, so every child has just been
			// removed and nothing is left to bind.
			if (fcs == null)
			{
				return;
			}
			for (int j = 0; j < conditionCount; j++)
			{
				FormatConditionAdapter adapter = fcs[j] as FormatConditionAdapter;
				ConditionalFormatNode node = base.Nodes[j] as ConditionalFormatNode;
				// Children are bound to conditions by position, so node j always shows condition j
				// after the count adjustment above.
				node.SetFormatCondition((IFormatCondition)adapter, j);
				Worksheet.ConditionalFormatStore.ConditionalFormatKey key = base.Tag as Worksheet.ConditionalFormatStore.ConditionalFormatKey;
				// The key is compared by reference; on a match Tag is replaced by the node, so
				// later iterations see no key and at most one node is matched.
				if (key != null && ReferenceEquals(key, adapter.GetKey()))
				{
					base.Tag = node;
					ApplyActivateInfo(false, false);
				}
			}
		}

		/// <summary>
		/// Returns null when there is no active range; callers treat null as zero conditions.
		/// </summary>
		private IFormatConditions GetFormatConditions()
		{
			if (!HasActiveRange())
			{
				return null;
			}
			return GetActiveRange().FormatConditions;
		}

		/// <summary>
		/// Zero when no range is active, matching RefreshFormats' treatment of a missing list.
		/// </summary>
		private int GetConditionCount()
		{
			IFormatConditions iFormatConditions = GetFormatConditions();
			if (iFormatConditions == null)
			{
				return 0;
			}
			return iFormatConditions.Count;
		}
	}

	private class FontNode : ExplorerNode2
	{
		private FontOptions.FontSetting fontSetting;

		internal override string GetNodeName()
		{
			return "Font";
		}

		/// <summary>
		/// Without a setting, fontSetting stays null until SetFontSetting binds one, as condition
		/// nodes do.
		/// </summary>
		internal FontNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		internal FontNode(ExplorerBase explorer, FontOptions.FontSetting setting)
			: this(explorer)
		{
			SetFontSetting(setting);
		}

		internal void Reset()
		{
			base.Text = "Font";
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(FontView));
			if (view == null)
			{
				view = new FontView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((FontView)view).BindSetting(fontSetting);
		}

		internal void SetFontSetting(FontOptions.FontSetting setting)
		{
			fontSetting = setting;
		}
	}

	/// <summary>
	/// Hyperlink has no setting object; the base AttachView just refreshes its panel.
	/// </summary>
	private class HyperlinkNode : ExplorerNode2
	{
		internal override string GetNodeName()
		{
			return "Hyperlink";
		}

		internal HyperlinkNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		internal void Reset()
		{
			base.Text = "Hyperlink";
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(HyperlinkView));
			if (view == null)
			{
				view = new HyperlinkView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}
	}

	private class InteriorNode : ExplorerNode2
	{
		private InteriorOptions2.DocumentSelection interiorSetting;

		internal override string GetNodeName()
		{
			return "Interior";
		}

		internal InteriorNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		/// <summary>
		/// Chains to the basic constructor first, so Text and children are reset before the setting
		/// is stored.
		/// </summary>
		internal InteriorNode(ExplorerBase explorer, InteriorOptions2.DocumentSelection setting)
			: this(explorer)
		{
			SetInteriorSetting(setting);
		}

		internal void Reset()
		{
			base.Text = "Interior";
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(PanelInterior));
			if (view == null)
			{
				view = new PanelInterior(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((PanelInterior)view).BindDocument(interiorSetting);
		}

		internal void SetInteriorSetting(InteriorOptions2.DocumentSelection setting)
		{
			interiorSetting = setting;
		}
	}

	private class NumberFormatNode : ExplorerNode2
	{
		private NumberFormatOptions.NumberFormatSetting numberFormatSetting;

		internal override string GetNodeName()
		{
			return "NumberFormat";
		}

		internal NumberFormatNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		/// <summary>
		/// Range nodes use this constructor with a range setting; condition nodes use the basic one
		/// and receive a condition setting later.
		/// </summary>
		internal NumberFormatNode(ExplorerBase explorer, NumberFormatOptions.NumberFormatSetting setting)
			: this(explorer)
		{
			SetNumberFormatSetting(setting);
		}

		internal void Reset()
		{
			base.Text = "Number Format";
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(NumberFormatView));
			if (view == null)
			{
				view = new NumberFormatView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}

		internal override void AttachView(ConditionPanelBase view)
		{
			((NumberFormatView)view).BindSetting(numberFormatSetting);
		}

		internal void SetNumberFormatSetting(NumberFormatOptions.NumberFormatSetting setting)
		{
			numberFormatSetting = setting;
		}
	}

	/// <summary>
	/// Protection binds no setting; attaching only refreshes the panel.
	/// </summary>
	private class ProtectionNode : ExplorerNode2
	{
		internal override string GetNodeName()
		{
			return "Protection";
		}

		internal ProtectionNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		internal void Reset()
		{
			base.Text = "Protection";
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(ProtectionView));
			if (view == null)
			{
				view = new ProtectionView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}
	}

	/// <summary>
	/// Validation binds no setting; attaching only refreshes the panel.
	/// </summary>
	private class ValidationNode : ExplorerNode2
	{
		internal override string GetNodeName()
		{
			return "Validation";
		}

		internal ValidationNode(ExplorerBase explorer)
			: base(explorer)
		{
			Reset();
		}

		internal void Reset()
		{
			base.Text = "Validation";
			base.Nodes.Clear();
		}

		internal override ConditionPanelBase CreateView(NodeHost host)
		{
			ConditionPanelBase view = host.GetView(typeof(ValidationView));
			if (view == null)
			{
				view = new ValidationView(GetUiManager());
				host.AddView(view);
			}
			AttachView(view);
			return view;
		}
	}

	internal ExplorerNode2(ExplorerBase explorer)
		: base(explorer)
	{
	}

	/// <summary>
	/// Capability defaults; of these only IsContainer and IsAvailable are overridden here, by
	/// ConditionalFormatsNode.
	/// </summary>
	internal virtual bool IsContainer()
	{
		return false;
	}

	internal virtual bool IsAvailable()
	{
		return false;
	}

	internal virtual bool IsSelectable()
	{
		return false;
	}

	internal virtual bool IsExpandable()
	{
		return false;
	}

	internal virtual bool IsChecked()
	{
		return false;
	}

	internal virtual bool IsReadOnly()
	{
		return false;
	}

	internal RangeExplorer GetRangeExplorer()
	{
		// The cast throws InvalidCastException if this node was created for an explorer that is
		// not a RangeExplorer.
		return (RangeExplorer)(object)GetExplorer();
	}

	/// <summary>
	/// Hooks left empty by default; ConditionalFormatsNode overrides AddNewItem to add a condition.
	/// </summary>
	internal virtual void AddNewItem()
	{
	}

	internal virtual void OnActivated2()
	{
	}

	internal virtual void OnDeactivated()
	{
	}

	/// <summary>
	/// Default for nodes without a setting object, such as the root, Hyperlink, Protection and
	/// Validation.
	/// </summary>
	internal override void AttachView(ConditionPanelBase view)
	{
		view.RefreshView();
	}
}
