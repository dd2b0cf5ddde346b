/*
 * Builds the sort explorer tree: a SortNode root holds the sort settings for the current selection
 * and has one SortKeyNode child per sort key. The settings come from a cache keyed by a string
 * derived from a single-area selection, or they are created new. Each edit writes them back
 * through SaveToCache and then asks the SortExplorer to invalidate its key nodes. Key nodes keep
 * no settings of their own; they reach the shared settings object through their parent SortNode
 * and use their position in its key list. RebuildKeyNodes and HandleFlags keep the number of
 * children equal to the number of keys.
 */
using RENNOTIA.Windows.Forms;
using SpreadsheetGear;

	internal abstract partial class SortNodeBase : ExplorerNode
	{
		internal SortNodeBase(ExplorerBase explorer) : base(explorer)
		{
		}

		/// <summary>
		/// The base defaults deny every action, and Refresh and Reset do nothing; SortNode and
		/// SortKeyNode override the parts that apply to them.
		/// </summary>
		internal virtual bool IsSortable()
		{
			return false;
		}

		internal virtual bool CanAddKey()
		{
			return false;
		}

		internal bool HasSelection() => this.GetValidator().__n7e6de8310002e8a3b1672ab1();

		internal virtual bool IsRemovable()
		{
			return false;
		}

		internal virtual bool IsKeyEditable()
		{
			return false;
		}

		internal SortExplorer SortExplorer()
		{
			return (SortExplorer)this.GetExplorer();
		}

		internal ISortDocument SortCache() => this.GetUIManager().ᜰ();

		internal virtual void Refresh()
		{
		}

		internal virtual void Reset()
		{
		}

		internal partial class SortNode : SortNodeBase
		{
			internal SortNode(ExplorerBase explorer) : base(explorer)
			{
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "Sort";
			}

			internal override bool IsSortable()
			{
				return true;
			}

			/// <summary>
			/// The key count is compared to the selection size along the sort direction. For
			/// example, with orientation other than Rows, a 5-row selection and 3 keys, the result
			/// is true. With no selection the result is always false.
			/// </summary>
			internal override bool CanAddKey()
			{
				if (this.HasSelection())
				{
					IRange
						by = this.GetSelection();
					if (this.sortData.ᜃ() != SortOrientation.Rows)
					{
						return by.RowCount > this.sortData.ᜂ().Count;
					}
					return by.ColumnCount > this.sortData.ᜂ().Count;
				}
				return false;
			}

			internal ISortSettings GetSortData() => this.sortData;

			internal override void Refresh()
			{
				// ShowProperties and ShowFormat bracket the update, and the finally block makes
				// ShowFormat run even if saving or invalidation throws.
				this.ShowProperties();
				try
				{
					// Tag is set to whatever sortData.ᜇ() returns; RebuildKeyNodes later swaps Tag
					// to the matching key node if it equals one of the keys.
					this.Tag = this.sortData.ᜇ();
					this.SaveToCache();
					this.SortExplorer().InvalidateFlagSortKeyNodes(false);
				}
				finally
				{
					this.ShowFormat();
				}
			}

			internal void SaveToCache()
			{
				this.SortCache().ᜀ(this.sortData);
			}

			internal bool ApplySort()
			{
				// The command is built from the selection and settings as they are now, and the
				// settings are cached before it runs, so they are saved even when Execute2 returns
				// false.
				__n72e339a6c48df2d7f70e5ceb.__nf1d07b80994e46a0992108fb
					by = new __n72e339a6c48df2d7f70e5ceb.__nf1d07b80994e46a0992108fb(this.GetSelection(), this.sortData);
				this.SaveToCache();
				return this.Execute2(by);
			}

			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(PanelSort));
				if (by == null)
				{
					by = new PanelSort(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			/// <summary>
			/// The order matters: the node joins the TreeView, then loads the settings, and only
			/// then builds key nodes, which need sortData.
			/// </summary>
			private void Initialize()
			{
				this.Text = "Sort Options";
				this.GetExplorer().TreeView.Nodes.Add((System.Windows.Forms.TreeNode)this);
				this.LoadSortData();
				this.RebuildKeyNodes();
			}

			internal override void Render(PanelBase panel)
			{
				((PanelSort)panel).Bind(this.sortData);
			}

			/// <summary>
			/// Nodes are added or removed at the end until the count matches the keys, and then
			/// only the newly added nodes are numbered. For example, with 2 nodes and 4 keys, nodes
			/// 2 and 3 are created and labelled "Key 3" and "Key 4". When shrinking, the numbering
			/// loop does not run.
			/// </summary>
			internal void RebuildKeyNodes()
			{
				System.Collections.Generic.List<SortKey>
					by = this.sortData.ᜂ();
				int
					@do = by.Count;
				int
					@if = this.Nodes.Count;
				if (@do > @if)
				{
					for (int
						@in = @if; @in < @do; @in++)
					{
						var @is = new SortNodeBase.SortKeyNode(this.GetExplorer());
						this.Nodes.Add((System.Windows.Forms.TreeNode)@is);
						// If Tag holds the key at this position, it is replaced by the new node so
						// that ActivateTag can select that node.
						if (this.Tag == (object)by[@in])
						{
							this.Tag = (object)@is;
						}
					}
					this.ActivateTag(false, false);
				}
				else if (@do < @if)
				{
					int
						on = @if;
					while (on-- > @do)
					{
						this.Nodes.RemoveAt(on);
					}
				}
				for (int
					op = @if; op < @do; op++)
				{
					((SortNodeBase.SortKeyNode)this.Nodes[op]).SetKeyIndex(op);
				}
			}

			internal bool HandleFlags(fw flags)
			{
				// Settings are reloaded only when the ᜃ flag is set. The return value is true
				// whenever the number of keys and the number of child nodes differ, meaning the
				// key nodes are out of step.
				if ((flags & fw.ᜃ) != 0)
				{
					this.LoadSortData();
				}
				return !(this.sortData.ᜂ().Count == this.Nodes.Count);
			}

			private void LoadSortData()
			{
				// The cache is used only for a valid selection with exactly one area, looked up by
				// a string derived from that selection. On a cache miss, new settings are created
				// and tied to the selection.
				if (this.IsSelectionValid() && this.GetSelection().AreaCount == 1)
				{
					string
						by = __n20c54013769f487730216784.ᜂ(this.GetSelection());
					this.sortData = this.SortCache().ᜀ(by);
					if (this.sortData == null)
					{
						this.sortData = new ISortSettings();
						this.sortData.ᜇ();
						this.sortData.ᜀ(this.GetSelection());
						return;
					}
				}
				else
				{
					// With no usable selection, the new settings are never tied to a range.
					this.sortData = new ISortSettings();
					this.sortData.ᜇ();
				}
			}
		}

		private partial class SortKeyNode : SortNodeBase
		{
			internal SortKeyNode(ExplorerBase explorer) : base(explorer)
			{
				this.Initialize();
			}

			internal override string DisplayName()
			{
				return "SortKey";
			}

			internal override bool IsSortable()
			{
				return this.ParentSortNode().IsSortable();
			}

			internal override bool CanAddKey()
			{
				return this.ParentSortNode().CanAddKey();
			}

			internal override bool CanRename()
			{
				return true;
			}

			internal override bool CanCutNode()
			{
				// Cutting requires a selection and at least two keys, so the last remaining key
				// cannot be cut.
				return this.HasSelection() && this.GetSettings().ᜂ().Count > 1;
			}

			internal override bool IsRemovable()
			{
				return false;
			}

			internal override bool IsKeyEditable()
			{
				return this.HasSelection();
			}

			internal override void Refresh()
			{
				this.ParentSortNode().Refresh();
			}

			/// <summary>
			/// Removes this node's key from the shared list by position and then saves and
			/// invalidates, so keyIndex must still match the list when this is called.
			/// </summary>
			internal override void __n38badc62fb4ea7cf2620f411()
			{
				this.ShowProperties();
				try
				{
					this.GetSettings().ᜂ().RemoveAt(this.keyIndex);
					this.ParentSortNode().SaveToCache();
					this.SortExplorer().InvalidateFlagSortKeyNodes(false);
				}
				finally
				{
					this.ShowFormat();
				}
			}

			internal override void Reset()
			{
				this.ShowProperties();
				try
				{
					// Tag is set to what the settings' ᜁ returns for this key index, and then the
					// settings are saved and the nodes invalidated, as in Refresh.
					this.Tag = this.GetSettings().ᜁ(this.keyIndex);
					this.ParentSortNode().SaveToCache();
					this.SortExplorer().InvalidateFlagSortKeyNodes(false);
				}
				finally
				{
					this.ShowFormat();
				}
			}

			internal override PanelBase CreateView(DisposableGroup group)
			{
				var by = group.Find(typeof(PanelSortKey));
				if (by == null)
				{
					by = new PanelSortKey(this.GetUIManager());
					group.Add(by);
				}
				this.Render(by);
				return by;
			}

			private void Initialize()
			{
				this.Nodes.Clear();
			}

			internal override void Render(PanelBase panel)
			{
				((PanelSortKey)panel).Bind(this.GetSettings(), this.keyIndex);
			}

			/// <summary>
			/// keyIndex is zero-based while the label is one-based, so index 0 shows as "Key 1".
			/// </summary>
			internal void SetKeyIndex(int index)
			{
				this.keyIndex = index;
				this.Text = "Key " + (this.keyIndex + 1);
			}

			private ISortSettings GetSettings()
			{
				return this.ParentSortNode().GetSortData();
			}

			/// <summary>
			/// The cast assumes every key node sits directly under a SortNode, which is how
			/// RebuildKeyNodes adds them.
			/// </summary>
			private SortNodeBase.SortNode ParentSortNode()
			{
				return (SortNodeBase.SortNode)this.Parent;
			}
		}
	}
