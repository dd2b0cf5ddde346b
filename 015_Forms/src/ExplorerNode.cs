/*
 * Abstract explorer tree node built on TreeNode. Its capability queries for rename, cut, copy,
 * paste, selection, drag and drop answer false, and its event hooks do nothing, until a subclass
 * overrides them. The node keeps the explorer it was built for. The helpers below walk from that
 * explorer to its UIManager, then to the command manager and its ActiveValidator, looked up again
 * on every call, so range, selection and editability queries follow whichever validator is active
 * at that moment.
 */
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

#pragma warning disable 1591

internal abstract partial class ExplorerNode : System.Windows.Forms.TreeNode
{
    internal abstract string DisplayName();

    /// <summary>
    /// DisplayName is called from this base constructor, before any derived constructor body runs
    /// and before vh is assigned, so an override may not depend on derived fields or on
    /// GetExplorer().
    /// </summary>
    internal ExplorerNode(RENNOTIA.Windows.Forms.ExplorerBase explorer)
    {
        Name = DisplayName();
        vh = explorer;
    }

    #region type

    // Expand/Collapse

    internal virtual bool HasChildren()
    {
        return Nodes.Count > 0;
    }

    internal virtual bool IsNodeExpanded()
    {
        return IsExpanded;
    }

    internal virtual bool IsRootNode()
    {
        return false;
    }

    internal virtual bool IsReadOnly()
    {
        return false;
    }

    // Copying/Pasting
    internal virtual bool CanRename()
    {
        return false;
    }

    internal virtual bool CanCutNode()
    {
        return false;
    }

    internal virtual bool CanCopyNode()
    {
        return false;
    }

    internal virtual bool CanPasteNode()
    {
        return false;
    }

    internal virtual bool IsSelectable()
    {
        return false;
    }

    internal virtual bool CanDrag()
    {
        return false;
    }

    internal virtual bool IsHidden()
    {
        return false;
    }

    internal virtual bool IsLocked()
    {
        return false;
    }

    internal virtual bool IsVisible()
    {
        return false;
    }

    internal virtual bool IsDirty()
    {
        return false;
    }



    internal virtual bool CanStartDrag(DragDropEffects effects) { return false; }
    internal virtual bool CanDrop(ExplorerNode node, DragDropEffects effects) { return false; }

    internal virtual void HandleDrop(ExplorerNode node, DragDropEffects effects) { }

    internal virtual void OnSelected() { }
    internal virtual void __n38badc62fb4ea7cf2620f411() { }
    internal virtual void OnEdit() { }
    internal virtual void OnDelete() { }

    internal virtual bool MatchesName(string name) { return false; }
    internal virtual void UpdateState(bool first, bool second) { }

    /// <summary>
    /// Consumes Tag once: it goes with both flags to NodeActivator.ᜀ, the result becomes the
    /// explorer's ActivateInfo, and Tag is cleared, so a repeat call does nothing until Tag is set
    /// again; a null Tag leaves ActivateInfo unchanged.
    /// </summary>
    internal void ActivateTag(bool first, bool second)
    {
        if (Tag != null)
        {
            GetExplorer().ActivateInfo = NodeActivator.ᜀ(Tag, (string)null, first, second, true, false);
            Tag = null;
        }
    }

    /// <summary>
    /// Checks direct children in order and returns the first match; with the base FindNodeByKey a
    /// child matches only itself, so deeper nodes are found only through overrides that search
    /// further.
    /// </summary>
    internal ExplorerNode FindDescendant(object key)
    {
        for (int s = 0; s < Nodes.Count; s++)
        {
            ExplorerNode g = ((ExplorerNode)Nodes[s]).FindNodeByKey(key);
            if (g != null)
                return g;
        }
        return null;
    }

    internal virtual ExplorerNode FindNodeByKey(object key)
    {
        // With object operands == compares references, so only the very instance GetKeyValue
        // returns matches; an equal but separate value, such as a second boxing of the same
        // number, does not.
        if (key == GetKeyValue())
            return this;
        else
            return null;
    }

    internal virtual ExplorerNode GetNearestNode()
    {
        return null;
    }

    internal virtual object GetKeyValue()
    {
        return null;
    }

    internal virtual PanelBase CreateView(DisposableGroup group) { return null; }

    internal virtual void Render(PanelBase panel) { }



    #endregion

    #region active

    internal RENNOTIA.Windows.Forms.ExplorerBase GetExplorer()
    {
        return vh;
    }

    internal ParentHost GetUIManager()
    {
        return GetExplorer().UIManager;
    }

    internal CommandManager GetCommandManager()
    {
        return GetUIManager().__n6235e2d6b703075f237d6e78();
    }

    internal __n7e6de8310002e8a3b1672ab1 GetValidator()
    {
        return GetCommandManager().ActiveValidator;
    }

    internal IRange GetActiveRange()
    {
        return GetValidator().ᜋ();
    }

    internal bool IsEditable()
    {
        return GetValidator().__nf1d07b80994e46a0992108fb();
    }

#pragma warning restore 1591
    internal bool IsSelectionValid()
    {
        return GetValidator().ᝃ();
    }

    internal IRange GetSelection()
    {
        return GetValidator().__nf9249ba311dae75419f78cda();
    }

    internal bool Execute2(Command command)
    {
        return GetCommandManager().Execute(command);
    }

    internal void ShowProperties()
    {
        GetUIManager().__n7d47d6f177ecfcc035affa0d();
    }

    internal void ShowFormat()
    {
        GetUIManager().__n595c7b38217c1132528da2a7();
    }
    #endregion
}
