/*
 * Builds the shape explorer's category tree. ShapeRootNode creates one child node for each
 * category enabled in the explorer's CategoryFlags, numbers them in order and attaches itself to
 * the explorer's TreeView. RefreshVisibility then shows or hides those children according to the
 * option flags reported for the current shape selection, and it reinserts shown nodes in index
 * order. Every category node follows the same pattern: CreateView reuses a panel of its type from
 * the DisposableGroup, or adds a new one, and then calls Render to push that node's state into the
 * panel. Nodes without their own Render use the base one, which only calls the panel's ᨉ().
 */
using RENNOTIA.Windows.Forms;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Forms;

	internal abstract partial class ShapeNodeBase : ExplorerNode
	{
		internal ShapeNodeBase(ExplorerBase explorer, int index) : base(explorer)
		{
			// The index is fixed at construction. SetNodeVisible compares it to find where a
			// hidden node goes back in.
			this.categoryIndex = index;
		}

		internal int GetIndex() => this.categoryIndex;

		/// <summary>
		/// This and the two accessors below all read from GetValidator(), so they follow whatever
		/// selection the validator currently holds.
		/// </summary>
		internal bool IsEnabled() => GetValidator().ᝅ();

		internal ShapeExplorer ShapeExplorer()
		{
			return (ShapeExplorer)this.GetExplorer();
		}

		/// <summary>
		/// These are the option flags of the current selection. RefreshVisibility treats 0 as "none
		/// reported" and uses a default instead.
		/// </summary>
		internal ControlOptionFlags CategoryFlags() => GetValidator().__n25c3e08079179a1bda69f77f();

		internal IShapeRange ShapeRange() => GetValidator().ᝠ();

		/// <summary>
		/// This is the fallback used by AutoShapeNode, ControlNode, ProtectionNode and the root,
		/// which push no state of their own.
		/// </summary>
		internal override void Render(PanelBase panel)
		{
			panel.ᨉ();
		}

		internal partial class ShapeRootNode : ShapeNodeBase
		{
			/// <summary>
			/// The root always takes index 0. BuildNodes must run before RefreshVisibility because
			/// it assigns the node fields that RefreshVisibility reads, and fields of categories it
			/// skips stay null.
			/// </summary>
			internal ShapeRootNode(ExplorerBase explorer) : base(explorer, 0)
			{
				this.BuildNodes();
				this.RefreshVisibility(true);
			}

			internal override string DisplayName()
			{
				return "Shape";
			}

			/// <summary>
			/// Any IShapeRange key resolves to the root node itself; other keys use the base
			/// lookup.
			/// </summary>
			internal override ExplorerNode FindNodeByKey(object key)
			{
				if (key is IShapeRange)
				{
					return this;
				}
				return base.FindNodeByKey(key);
			}

			/// <summary>
			/// One ShapeRangePanel per group is reused across calls and is only created and added
			/// the first time.
			/// </summary>
			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(ShapeRangePanel));
				if (by == null)
				{
					by = new ShapeRangePanel(this.GetUIManager(), this.ShapeExplorer().CategoryFlags);
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			/// <summary>
			/// When only some categories are enabled and at least one child is showing, selection
			/// lands on the first visible child instead of the root.
			/// </summary>
			internal override ExplorerNode GetNearestNode()
			{
				if (!this.AllCategoriesShown() && this.Nodes.Count > 0)
				{
					return (ExplorerNode)this.FirstNode;
				}
				return base.GetNearestNode();
			}

			/// <summary>
			/// With force false and a null ShapeRange(), the current visibility stays unchanged.
			/// The constructor passes true so that visibility is set once even without a selection.
			/// </summary>
			internal void RefreshVisibility(bool force)
			{
				if (force || this.ShapeRange() != null)
				{
					var by = this.CategoryFlags();
					// Trace of the default 12800: it contains the bits 512 and 4096 and overlaps
					// the mask 24576, so Fill, Line and Protection show. It has none of the bits
					// 1, 2048, 524288 or 378, so Alignment, Font, AutoShape and Control are
					// hidden.
					if (by == 0)
					{
						by = (ControlOptionFlags)12800;
					}
					this.SetNodeVisible(this.alignmentNode, ((int)by & 1) != 0);
					this.SetNodeVisible(this.fontNode, ((int)by & 2048) != 0);
					this.SetNodeVisible(this.fillNode, ((int)by & 512) != 0);
					this.SetNodeVisible(this.lineNode, ((int)by & 4096) != 0);
					// This mask and the Control mask cover several bits, and any single bit that
					// is set makes the node visible.
					this.SetNodeVisible(this.protectionNode, ((int)by & 24576) != 0);
					this.SetNodeVisible(this.autoShapeNode, ((int)by & 524288) != 0);
					this.SetNodeVisible(this.controlNode, ((int)by & 378) != 0);
				}
			}

			private bool AllCategoriesShown()
			{
				// The check is an exact match with All, so removing even one category makes
				// GetNearestNode move to the first child.
				return this.ShapeExplorer().CategoryFlags == ShapeExplorerCategoryFlags.All;
			}

			/// <summary>
			/// The counter only advances when a node is created, so indices have no gaps. For
			/// example, with only Font and Line enabled, Font gets 0 and Line gets 1.
			/// </summary>
			private void BuildNodes()
			{
				this.Text = "ShapeSelection";
				this.Nodes.Clear();
				int
					by = 0;
				ShapeExplorerCategoryFlags pe = this.ShapeExplorer().CategoryFlags;
				if ((pe & ShapeExplorerCategoryFlags.Alignment) != 0)
					this.Nodes.Add((System.Windows.Forms.TreeNode)(alignmentNode = new ShapeNodeBase.AlignmentNode(this.GetExplorer(), by++)));
				if ((pe & ShapeExplorerCategoryFlags.Font) != 0)
					this.Nodes.Add((System.Windows.Forms.TreeNode)(this.fontNode = new ShapeNodeBase.FontNode(this.GetExplorer(), by++)));
				if ((pe & ShapeExplorerCategoryFlags.Fill) != 0)
					this.Nodes.Add((System.Windows.Forms.TreeNode)(this.fillNode = new ShapeNodeBase.FillNode(this.GetExplorer(), by++)));
				if ((pe & ShapeExplorerCategoryFlags.Line) != 0)
					this.Nodes.Add((System.Windows.Forms.TreeNode)(this.lineNode = new ShapeNodeBase.LineNode(this.GetExplorer(), by++)));
				if ((pe & ShapeExplorerCategoryFlags.Protection) != 0)
					this.Nodes.Add((System.Windows.Forms.TreeNode)(this.protectionNode = new ShapeNodeBase.ProtectionNode(this.GetExplorer(), by++)));
				if ((pe & ShapeExplorerCategoryFlags.AutoShape) != 0)
					this.Nodes.Add((System.Windows.Forms.TreeNode)(autoShapeNode = new ShapeNodeBase.AutoShapeNode(this.GetExplorer(), by++)));
				if ((pe & ShapeExplorerCategoryFlags.Control) != 0)
					this.Nodes.Add((System.Windows.Forms.TreeNode)(this.controlNode = new ShapeNodeBase.ControlNode(this.GetExplorer(), by++)));
				// The root adds itself to the explorer's TreeView, so each construction adds one
				// more top-level node.
				this.GetExplorer().TreeView.Nodes.Add((System.Windows.Forms.TreeNode)this);
			}

			private void SetNodeVisible(ShapeNodeBase node, bool visible)
			{
				// A null node means its category was never built, so it can be neither shown nor
				// hidden.
				if (node != null)
				{
					if (visible)
					{
						// The node goes in before the first child with a larger index, or at the
						// end otherwise. For example, with children at indices 0 and 2, a node
						// with index 1 is inserted at position 1. A node that is already present
						// is left where it is.
						if (!this.Nodes.Contains((System.Windows.Forms.TreeNode)node))
						{
							for (int
								by = 0; by < this.Nodes.Count; by++)
							{
								var @do = (ShapeNodeBase)this.Nodes[by];
								if (node.GetIndex() < @do.GetIndex())
								{
									this.Nodes.Insert(by, (System.Windows.Forms.TreeNode)node);
									return;
								}
							}
							this.Nodes.Add((System.Windows.Forms.TreeNode)node);
							return;
						}
					}
					else if (this.Nodes.Contains((System.Windows.Forms.TreeNode)node))
					{
						// A node that is hidden stays in its field, so a later RefreshVisibility
						// can show it again.
						this.Nodes.Remove((System.Windows.Forms.TreeNode)node);
					}
				}
			}
		}

		private partial class AlignmentNode : ShapeNodeBase
		{
			internal AlignmentNode(ExplorerBase explorer, int index) : base(explorer, index)
			{
				// A single alignment state object is created per node and passed to the panel on
				// every Render.
				this.alignmentData = new __nead8c4732715429bb415ac76.IAlignmentState.ᜂ(this.GetUIManager());
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "Alignment";
			}

			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(AlignmentOptionsPanel));
				if (by == null)
				{
					by = new AlignmentOptionsPanel(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			/// <summary>
			/// The as cast expects the panel from CreateView, an AlignmentOptionsPanel.
			/// </summary>
			internal override void Render(PanelBase panel)
			{
				(panel as AlignmentOptionsPanel).ApplyState(this.alignmentData);
			}

			/// <summary>
			/// Category nodes are leaves, so clearing Nodes keeps them without children.
			/// </summary>
			private void Initialize()
			{
				this.Text = "Alignment";
				this.Nodes.Clear();
			}
		}

		private class AutoShapeNode : ShapeNodeBase
		{
			internal AutoShapeNode(ExplorerBase explorer, int index) : base(explorer, index)
			{
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "AutoShape";
			}

			/// <summary>
			/// AutoShapeNode does not override Render, so the base Render runs on the
			/// AutoShapePanel.
			/// </summary>
			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(AutoShapePanel));
				if (by == null)
				{
					by = new AutoShapePanel(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			private void Initialize()
			{
				this.Text = "AutoShape";
				this.Nodes.Clear();
			}
		}

		private class ControlNode : ShapeNodeBase
		{
			internal ControlNode(ExplorerBase explorer, int index) : base(explorer, index)
			{
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "Control";
			}

			/// <summary>
			/// ControlNode's panel also gets only the base Render.
			/// </summary>
			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(PanelShapeRangeControl));
				if (by == null)
				{
					by = new PanelShapeRangeControl(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			private void Initialize()
			{
				this.Text = "Control";
				this.Nodes.Clear();
			}
		}

		private partial class FillNode : ShapeNodeBase
		{
			internal FillNode(ExplorerBase explorer, int index) : base(explorer, index)
			{
				// As with the other stateful categories, the fill state object lives as long as
				// the node and is passed to the panel on every Render.
				this.fillData = new __n47d68bf078099475e579d4fe.ᜀ.ᜁ(this.GetUIManager());
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "Fill";
			}

			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(af));
				if (by == null)
				{
					by = new af(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			/// <summary>
			/// The panel from CreateView is of type af, and the fill state is handed to its ᜀ
			/// method.
			/// </summary>
			internal override void Render(PanelBase panel)
			{
				(panel as af).ᜀ(this.fillData);
			}

			private void Initialize()
			{
				this.Text = "Fill";
				this.Nodes.Clear();
			}
		}

		private partial class FontNode : ShapeNodeBase
		{
			internal FontNode(ExplorerBase explorer, int index) : base(explorer, index)
			{
				// The font state object is created once per node and passed to FontPanel.SetFont
				// on every Render.
				this.fontData = new __nb6eea3cacf391cd8c663cef7.FontSelection.ᜃ(this.GetUIManager());
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "Font";
			}

			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(FontPanel));
				if (by == null)
				{
					by = new FontPanel(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			internal override void Render(PanelBase panel)
			{
				(panel as FontPanel).SetFont(this.fontData);
			}

			private void Initialize()
			{
				this.Text = "Font";
				this.Nodes.Clear();
			}
		}

		private partial class LineNode : ShapeNodeBase
		{
			internal LineNode(ExplorerBase explorer, int index) : base(explorer, index)
			{
				// The line state object is created once per node and passed to LinePanel.ᜀ on
				// every Render.
				this.lineData = new LineCommandHost.LineOptionsSource.ᜁ(this.GetUIManager());
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "Line";
			}

			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(LinePanel));
				if (by == null)
				{
					by = new LinePanel(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			internal override void Render(PanelBase panel)
			{
				(panel as LinePanel).ᜀ(this.lineData);
			}

			private void Initialize()
			{
				this.Text = "Line";
				this.Nodes.Clear();
			}
		}

		private class ProtectionNode : ShapeNodeBase
		{
			internal ProtectionNode(ExplorerBase explorer, int index) : base(explorer, index)
			{
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "Protection";
			}

			/// <summary>
			/// ProtectionNode also relies on the base Render for its ProtectionPanel.
			/// </summary>
			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(ProtectionPanel));
				if (by == null)
				{
					by = new ProtectionPanel(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			private void Initialize()
			{
				this.Text = "Protection";
				this.Nodes.Clear();
			}
		}
	}
