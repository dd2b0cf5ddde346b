/*
 * Holds a tree of nodes, each owning three RowInfo channels plus either child nodes or, at a leaf,
 * an array of RowInfo channels, with Count giving how many entries of that array are used.
 * Downward walks visit the children or leaf channels first and then the node's own three channels,
 * so every descendant is handled before its ancestor. Upward walks follow Parent until it is null,
 * touching only the node and its ancestors. The dirty and pending-update flags record which nodes
 * need work, and MarkPendingUpdate lets FlushIfPending descend only along marked branches.
 */
using System.Reflection;
using System.Diagnostics;

[DefaultMember("Item")]
internal class FormulaNodeBase : IFormulaNode
{
	internal readonly RowInfo Primary;
	internal readonly RowInfo Secondary;
	internal readonly RowInfo Tertiary;
	internal readonly FormulaNodeBase Parent;
	/// <summary>
	/// Read only when Children is null; Count applies to whichever array the walks use.
	/// </summary>
	protected RowInfo[] Channels;
	private FormulaNodeBase[] Children;
	/// <summary>
	/// Shared by Channels and Children and stored as 16 bits, so a count passed in is truncated to
	/// that width.
	/// </summary>
	protected ushort Count;
	private bool isDirty;
	/// <summary>
	/// Set along the path to the root by MarkPendingUpdate and cleared by RefreshTree, FlushPending
	/// and FlushIfPending.
	/// </summary>
	private bool hasPendingUpdate;

	#region FormulaNodeBase() / FormulaNodeBase(FeatureFlags flags, FormulaNodeBase parent, CacheKind baseKind)
	protected FormulaNodeBase()
	{
	}

	/// <summary>
	/// Channel kinds are consecutive: Primary gets baseKind, Secondary baseKind + 1 and Tertiary
	/// baseKind + 2. The node starts dirty.
	/// </summary>
	internal FormulaNodeBase(FeatureFlags flags, FormulaNodeBase parent, CacheKind baseKind)
	{
		this.Parent = parent;
		this.Primary = new RowInfo(flags, this, baseKind, ChannelRole.Primary, 0);
		this.Tertiary = new RowInfo(flags, this, (CacheKind) (baseKind + 2), ChannelRole.Tertiary, 0);
		this.Secondary = new RowInfo(flags, this, (CacheKind) (baseKind + 1), ChannelRole.Secondary, 0);
		this.isDirty = true;
	}
	#endregion

	#region GetChannel / GetCount / GetIsDirty / GetChannels / GetChildren
	/// <summary>
	/// Any kind other than Secondary or Tertiary, including unrelated kinds, falls through to
	/// Primary.
	/// </summary>
	internal RowInfo GetChannel(CacheKind kind)
	{
		if (kind == CacheKind.Secondary)
		{
			return this.Secondary;
		}
		if (kind == CacheKind.Tertiary)
		{
			return this.Tertiary;
		}
		return this.Primary;
	}
	internal int GetCount()
	{
		return (int) this.Count;
	}
	internal bool GetIsDirty()
	{
		return this.isDirty;
	}
	internal RowInfo[] GetChannels()
	{
		return this.Channels;
	}
	internal FormulaNodeBase[] GetChildren()
	{
		return this.Children;
	}
	#endregion

	#region DebugCheck()
	/// <summary>
	/// Calls to this method are removed unless the DEBUG symbol is defined.
	/// </summary>
	[Conditional("DEBUG")]
	internal void DebugCheck()
	{
		int num = this.GetCount();
		if (this.GetChildren() != null)
		{
			for (int i = 0; i < num; i++)
			{
			}
		}
		else
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
			}
		}
	}
	#endregion
	#region ProcessTree(BondFunctions.RecordContext context) / ProcessUpward(BondFunctions.RecordContext context)
	/// <summary>
	/// Post-order: the node's own channels are processed only after its whole subtree.
	/// </summary>
	internal void ProcessTree(BondFunctions.RecordContext context)
	{
		int num = this.GetCount();
		FormulaNodeBase[] children = this.GetChildren();
		if (children != null)
		{
			for (int i = 0; i < num; i++)
			{
				children[i].ProcessTree(context);
			}
		}
		else
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
				channels[j].Process(context);
			}
		}
		this.Primary.Process(context);
		this.Secondary.Process(context);
		this.Tertiary.Process(context);
	}

	/// <summary>
	/// Does not visit children; it processes this node's channels, then each ancestor's up to the
	/// root.
	/// </summary>
	internal void ProcessUpward(BondFunctions.RecordContext context)
	{
		this.Primary.Process(context);
		this.Secondary.Process(context);
		this.Tertiary.Process(context);
		if (this.Parent != null)
		{
			this.Parent.ProcessUpward(context);
		}
	}
	#endregion
	#region ResetTree()
	internal void ResetTree()
	{
		int num = this.GetCount();
		FormulaNodeBase[] children = this.GetChildren();
		if (children != null)
		{
			for (int i = 0; i < num; i++)
			{
				children[i].ResetTree();
			}
		}
		else
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
				channels[j].Reset();
			}
		}
		this.Primary.Reset();
		this.Secondary.Reset();
		this.Tertiary.Reset();
	}
	#endregion
	#region FlushTree()
	internal void FlushTree()
	{
		int num = this.GetCount();
		FormulaNodeBase[] children = this.GetChildren();
		if (children != null)
		{
			for (int i = 0; i < num; i++)
			{
				children[i].FlushTree();
			}
		}
		else
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
				channels[j].Flush();
			}
		}
		this.Primary.Flush();
		this.Secondary.Flush();
		this.Tertiary.Flush();
	}
	#endregion
	#region MarkClean()
	internal void MarkClean()
	{
		this.isDirty = false;
	}
	#endregion
	#region RefreshTree()
	/// <summary>
	/// Each recursive call re-marks the full ancestor path dirty, so every visited node and all of
	/// its ancestors end up dirty; channels are refreshed with false.
	/// </summary>
	internal void RefreshTree()
	{
		this.MarkAncestorsDirty();
		int num = this.GetCount();
		FormulaNodeBase[] children = this.GetChildren();
		if (children != null)
		{
			for (int i = 0; i < num; i++)
			{
				children[i].RefreshTree();
			}
		}
		else
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
				channels[j].Refresh(false);
			}
		}
		this.Primary.Refresh(false);
		this.Secondary.Refresh(false);
		this.Tertiary.Refresh(false);
		this.hasPendingUpdate = false;
	}
	#endregion
	#region MarkDirty()
	/// <summary>
	/// Virtual, but the constructor and PropagateFlags also set isDirty directly, and those writes
	/// skip any override.
	/// </summary>
	internal virtual void MarkDirty()
	{
		this.isDirty = true;
	}
	#endregion
	#region SetLevel(CacheKind level, bool flag)
	/// <summary>
	/// The checks are nested: with level 2, Tertiary at 3, Secondary at 1 and Primary at 5, only
	/// Tertiary is refreshed, because Primary is checked only when Secondary also exceeds level.
	/// The call then climbs to the parent whatever the comparisons gave.
	/// </summary>
	internal void SetLevel(CacheKind level, bool flag)
	{
		this.MarkDirty();
		if (this.Tertiary.GetLevel() > level)
		{
			this.Tertiary.Refresh(flag);
			if (this.Secondary.GetLevel() > level)
			{
				this.Secondary.Refresh(flag);
				if (this.Primary.GetLevel() > level)
				{
					this.Primary.Refresh(flag);
				}
			}
		}
		if (this.Parent != null)
		{
			this.Parent.SetLevel(level, flag);
		}
	}
	#endregion
	#region MarkPendingUpdate()
	/// <summary>
	/// Marking every ancestor lets FlushIfPending, started at the root, reach this node.
	/// </summary>
	internal void MarkPendingUpdate()
	{
		this.hasPendingUpdate = true;
		if (this.Parent != null)
		{
			this.Parent.MarkPendingUpdate();
		}
	}
	#endregion

	#region MarkAncestorsDirty()
	internal void MarkAncestorsDirty()
	{
		this.MarkDirty();
		FormulaNodeBase parent = this.Parent;
		if (parent != null)
		{
			parent.MarkAncestorsDirty();
		}
	}
	#endregion
	#region ResetChannels()
	/// <summary>
	/// Disables channels on this node and its ancestors only; children keep their state.
	/// </summary>
	internal void ResetChannels()
	{
		this.Tertiary.SetEnabled(false);
		this.Secondary.SetEnabled(false);
		this.Primary.SetEnabled(false);
		FormulaNodeBase parent = this.Parent;
		if (parent != null)
		{
			parent.ResetChannels();
		}
	}
	#endregion
	#region PropagateFlags(bool flag)
	/// <summary>
	/// Walks exactly two levels up with no null checks, so the node must have a parent and a
	/// grandparent. Only the grandparent goes through the virtual MarkDirty.
	/// </summary>
	internal void PropagateFlags(bool flag)
	{
		this.isDirty = true;
		this.Tertiary.Refresh(flag);
		this.Secondary.Refresh(flag);
		this.Primary.Refresh(flag);
		FormulaNodeBase parent = this.Parent;
		parent.isDirty = true;
		parent.Tertiary.Refresh(flag);
		parent.Secondary.Refresh(flag);
		parent.Primary.Refresh(flag);
		FormulaNodeBase grandparent = parent.Parent;
		grandparent.MarkDirty();
		grandparent.Tertiary.Refresh(flag);
		grandparent.Secondary.Refresh(flag);
		grandparent.Primary.Refresh(flag);
	}
	#endregion
	#region FlushPending()
	/// <summary>
	/// Children are always visited; leaf channels are flushed only when this leaf has a pending
	/// update. The node's own channels are refreshed in either case.
	/// </summary>
	internal void FlushPending()
	{
		this.MarkDirty();
		int num = this.GetCount();
		FormulaNodeBase[] children = this.GetChildren();
		if (children != null)
		{
			for (int i = 0; i < num; i++)
			{
				children[i].FlushPending();
			}
		}
		else if (this.hasPendingUpdate)
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
				channels[j].FlushPending();
			}
		}
		this.Primary.Refresh(false);
		this.Secondary.Refresh(false);
		this.Tertiary.Refresh(false);
		this.hasPendingUpdate = false;
	}
	#endregion
	#region FlushIfPending()
	/// <summary>
	/// An unmarked node skips its whole subtree. Unlike FlushPending, this neither marks nodes
	/// dirty nor refreshes a node's own channels.
	/// </summary>
	internal void FlushIfPending()
	{
		if (this.hasPendingUpdate)
		{
			int num = this.GetCount();
			FormulaNodeBase[] children = this.GetChildren();
			if (children != null)
			{
				for (int i = 0; i < num; i++)
				{
					children[i].FlushIfPending();
				}
			}
			else
			{
				RowInfo[] channels = this.GetChannels();
				for (int j = 0; j < num; j++)
				{
					channels[j].FlushPending();
				}
			}
			this.hasPendingUpdate = false;
		}
	}
	#endregion
	#region DisableTree()
	/// <summary>
	/// Marks the node dirty and disables every channel below it and its own three, but leaves
	/// ancestors unmarked.
	/// </summary>
	internal void DisableTree()
	{
		this.MarkDirty();
		int num = this.GetCount();
		FormulaNodeBase[] children = this.GetChildren();
		if (children != null)
		{
			for (int i = 0; i < num; i++)
			{
				children[i].DisableTree();
			}
		}
		else
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
				channels[j].SetEnabled(false);
			}
		}
		this.Primary.SetEnabled(false);
		this.Secondary.SetEnabled(false);
		this.Tertiary.SetEnabled(false);
	}
	#endregion
	#region SetChannels(RowInfo[] channels, int count)
	/// <summary>
	/// Does not clear Children; walks test Children first, so leaf channels are used only while
	/// Children is null.
	/// </summary>
	internal void SetChannels(RowInfo[] channels, int count)
	{
		this.Channels = channels;
		this.Count = (ushort) count;
	}
	#endregion
	#region SetChildren(FormulaNodeBase[] children, int count)
	/// <summary>
	/// Overwrites the Count used by Channels, since both arrays share it.
	/// </summary>
	internal void SetChildren(FormulaNodeBase[] children, int count)
	{
		this.Children = children;
		this.Count = (ushort) count;
	}
	#endregion

	#region ClearTree()
	/// <summary>
	/// Post-order like the other downward walks: descendants are cleared before the node's own
	/// channels.
	/// </summary>
	internal void ClearTree()
	{
		int num = this.GetCount();
		FormulaNodeBase[] children = this.GetChildren();
		if (children != null)
		{
			for (int i = 0; i < num; i++)
			{
				children[i].ClearTree();
			}
		}
		else
		{
			RowInfo[] channels = this.GetChannels();
			for (int j = 0; j < num; j++)
			{
				channels[j].Clear();
			}
		}
		this.Primary.Clear();
		this.Secondary.Clear();
		this.Tertiary.Clear();
	}
	#endregion
}
