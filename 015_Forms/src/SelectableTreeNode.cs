/*
 * Exposes a WinForms TreeNode through the ITreeNode interface, with each member forwarding to the
 * matching TreeNode property or child collection.
 */
using System.Windows.Forms;

/// <summary>
/// tree node that shows a conditional formatting rule in a treeview
/// </summary>
internal class SelectableTreeNode : TreeNode, ITreeNode
{
  #region ITreeNode Members

  bool ITreeNode.IsExpanded
  {
    get 
    { 
      return this.IsExpanded; 
    }
    set 
    {
      // Expand or Collapse is called only when the requested state differs from the current one.
      if (this.IsExpanded != value)
      {
        if (value)
          this.Expand();
        else
          this.Collapse();
      }
    }
  }

  int ITreeNode.SubItemsCount
  {
    get { return Nodes.Count; }
  }

  ITreeNode ITreeNode.Parent
  {
    get
    {
      // This is null when the node is a root or its parent does not implement ITreeNode.
      return this.Parent as ITreeNode;
    }
  }

  object ITreeNode.Tag
  {
    get 
    {
      return this.Tag;
    }
    set 
    { 
      this.Tag = value;
    }
  }

  string ITreeNode.Text
  {
    get 
    {
      return this.Text;
    }
    set 
    { 
      this.Text = value;
    }
  }

  void ITreeNode.AddSubItem(ITreeNode item)
  {
    this.Nodes.Add(item as SelectableTreeNode);
  }

  ITreeNode ITreeNode.GetSubItem(int index)
  {
    return Nodes[index] as ITreeNode;
  }

  #endregion
}
