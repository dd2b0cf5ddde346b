/*
 * Abstract base for nodes in an explorer tree built on the WinForms TreeNode. Every capability
 * check returns false and every action hook does nothing, so a subclass opts in by overriding only
 * what it supports. The utility methods walk from the stored explorer to its UIManager, then to
 * the command manager and its ActiveValidator, afresh on each call.
 */
using System.Windows.Forms;

internal abstract class ExplorerNode : TreeNode
{
  internal ExplorerNode(RENNOTIA.Windows.Forms.ExplorerBase explorer)
  {
    // NodeName is abstract, so the subclass override runs here, before the subclass constructor
    // body and before explorer is assigned; an override must not use Explorer() or its own
    // constructor-set fields.
    this.Name = NodeName();
    this.explorer = explorer;
  }

  #region Internal Properties

  internal virtual bool HasChildren()
  {
    return this.Nodes.Count > 0;
  }

  internal virtual bool Expanded()
  {
    return this.IsExpanded;
  }

  internal virtual bool CanDelete()
  {
    return false;
  }

  internal virtual bool CanRename()
  {
    return false;
  }

  internal virtual bool CanDrag()
  {
    return false;
  }

  internal virtual bool CanDrop()
  {
    return false;
  }

  internal virtual bool CanInsert()
  {
    return false;
  }

  internal virtual bool CanMove()
  {
    return false;
  }

  internal virtual bool CanEdit()
  {
    return false;
  }

  internal virtual bool CanSort()
  {
    return false;
  }

  internal virtual bool CanOpen()
  {
    return false;
  }

  internal virtual bool CanRefresh()
  {
    return false;
  }

  internal virtual bool CanCreateFolder()
  {
    return false;
  }

  internal virtual bool CanShowProperties()
  {
    return false;
  }
  #endregion
  #region Internal Methods

  internal virtual bool CanAcceptData(System.Windows.Forms.DragDropEffects effects)
  {
    return false;
  }

  internal virtual bool CanAcceptNode(ExplorerNode node, System.Windows.Forms.DragDropEffects effects)
  {
    return false;
  }

  internal virtual void AcceptNode(ExplorerNode node, System.Windows.Forms.DragDropEffects effects)
  {
  }

  internal virtual void Activate()
  {
  }

  internal virtual void Delete()
  {
  }

  internal virtual void Open()
  {
  }

  internal virtual void Refresh()
  {
  }

  internal virtual bool MatchesFilter(string filter)
  {
    return false;
  }

  internal virtual void SetSelectionState(bool selected, bool focused)
  {
  }

  internal void ShowInfo(bool activate, bool focus)
  {
    // Tag is a one-shot payload: it is handed to ItemState.Create, the result is stored as the
    // explorer's ActivateInfo, and Tag is cleared, so a second call does nothing until Tag is set
    // again.
    if (this.Tag != null)
    {
      this.Explorer().ActivateInfo = ItemState.Create(this.Tag, null, activate, focus, true, false);
      this.Tag = null;
    }
  }

  internal ExplorerNode FindNode(object key)
  {
    // Checks only direct children and returns the first match; deeper levels are reached only if a
    // FindNodeByKey override searches further. Every child must be an ExplorerNode, since the
    // as-cast result is dereferenced directly.
    for (int i = 0; i < this.Nodes.Count; ++i)
    {
      var found = (this.Nodes[i] as ExplorerNode).FindNodeByKey(key);
      if (found != null)
        return found;
    }

    return null;
  }

  internal virtual ExplorerNode FindNodeByKey(object key)
  {
    // Both operands are typed object, so == compares references, and a separately boxed equal
    // value does not match. Because the base GetKey returns null, a null key matches this node.
    if (key == this.GetKey())
      return this;

    return null;
  }

  internal virtual ExplorerNode GetRelatedNode()
  {
    return null;
  }

  internal virtual object GetKey()
  {
    return null;
  }

  internal virtual ExplorerView CreateView(ExplorerCache cache)
  {
    return null;
  }

  internal virtual void ApplyView(ExplorerView view)
  {
  }
  #endregion
  #region Utility Methods

  RENNOTIA.Windows.Forms.ExplorerBase explorer;

  internal RENNOTIA.Windows.Forms.ExplorerBase Explorer()
  {
    return explorer;
  }

  internal DialogHost UIManager()
  {
    return this.Explorer().UIManager;
  }

  internal SpreadsheetGear.Commands.CommandManager CommandManager()
  {
    return UIManager().lmo();
  }

  internal Validator ActiveValidator()
  {
    return this.CommandManager().ActiveValidator;
  }

  internal SpreadsheetGear.IRange SelectedRange()
  {
    return ActiveValidator().ᜋ();
  }

  internal bool IsInEditMode()
  {
    return ActiveValidator().kex();
  }

  internal bool HasActiveRange()
  {
    return ActiveValidator().ᝃ();
  }

  internal SpreadsheetGear.IRange TargetRange()
  {
    return ActiveValidator().kfq();
  }

  internal bool Execute2(SpreadsheetGear.Commands.Command command)
  {
    return this.CommandManager().Execute(command);
  }

  internal void UpdateView()
  {
    this.UIManager().lne();
  }

  internal void RedrawView()
  {
    this.UIManager().lnf();
  }

  internal abstract string NodeName();
  #endregion
}
