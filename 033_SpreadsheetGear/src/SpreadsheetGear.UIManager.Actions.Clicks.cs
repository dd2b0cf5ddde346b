#pragma warning disable 644
using System;

using System.Windows.Forms;

using SpreadsheetGear;

/// <summary>⁝ Do not use in external development code</summary>
internal abstract class ExplorerNode : TreeNode
{
    private RENNOTIA.Windows.Forms.ExplorerBase _explorerBase;

    /// <summary>Returns the name given to the node</summary>
    internal abstract String GetNodeName();

    internal ExplorerNode(RENNOTIA.Windows.Forms.ExplorerBase explorerBase)
    {
        // GetNodeName is abstract and runs before the subclass constructor body, so overrides must
        // not depend on fields that constructor sets; _explorerBase is also still null here.
        this.Name = this.GetNodeName();
        this._explorerBase = explorerBase;
    }

    internal virtual Boolean HasNodes() { return this.Nodes.Count > 0; }
    internal virtual Boolean IsNodeExpanded() { return this.IsExpanded; }

    internal virtual Boolean CanRename() { return false; }
    internal virtual Boolean CanCollapse() { return false; }
    internal virtual Boolean CanSelect() { return false; }
    internal virtual Boolean CanActivate() { return false; }
    internal virtual Boolean CanDrag() { return false; }
    internal virtual Boolean CanEdit() { return false; }
    internal virtual Boolean CanDelete() { return false; }
    internal virtual Boolean CanCopy() { return false; }
    internal virtual Boolean CanCut() { return false; }
    internal virtual Boolean CanPaste() { return false; }
    internal virtual Boolean CanInsert() { return false; }
    internal virtual Boolean CanRefresh() { return false; }

    internal virtual Boolean CanAcceptDragEffect(System.Windows.Forms.DragDropEffects allowedEffects) { return false; }
    internal virtual Boolean CanAcceptDrop(ExplorerNode sourceNode, System.Windows.Forms.DragDropEffects allowedEffects) { return false; }
    internal virtual void OnDrop(ExplorerNode sourceNode, System.Windows.Forms.DragDropEffects allowedEffects) { }
    internal virtual void OnDragLeave() { }

    internal virtual void OnActivated() { }
    internal virtual void OnSelected() { }
    internal virtual void OnDeselected() { }
    internal virtual Boolean RenameNode(String name) { return false; }
    internal virtual void OnRefresh(Boolean include_trace, Boolean timerExpired) { }

    internal void ApplyActivateInfo(Boolean include_trace, Boolean timerExpired)
    {
        // Tag is consumed once: it becomes the explorer's activation info and is then cleared, so
        // a second call does nothing.
        if (this.Tag != null)
        {
            this.GetExplorer().ActivateInfo = ActivationHelper.Create(this.Tag, null, include_trace, timerExpired, true, false);
            this.Tag = null;
        }
    }

    internal ExplorerNode FindChildByTag(Object tag)
    {
        // Searches each child through its own FindNodeByTag, so the depth searched depends on
        // overrides; this node itself is not checked.
        for (Int32 i=0; i<this.Nodes.Count; i++)
        {
            // Cast throws if any child is not an ExplorerNode.
            ExplorerNode node = (ExplorerNode)this.Nodes[i];
            ExplorerNode found = node.FindNodeByTag(tag);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Uses reference equality; with the default null tag, a null search matches any node that does
    /// not override GetNodeTag.
    /// </summary>
    internal virtual ExplorerNode FindNodeByTag(Object tag) { if (tag == this.GetNodeTag()) return this; else return null;}

    internal virtual ExplorerNode GetParentNode() { return null; }
    internal virtual Object GetNodeTag() { return null; }
    internal virtual ConditionPanelBase CreateView(NodeHost host) { return null; }
    internal virtual void AttachView(ConditionPanelBase view) { }

    #region User Data

    /// <summary>Returns the parent user control of type ExplorerBase</summary>
    internal RENNOTIA.Windows.Forms.ExplorerBase GetExplorer() { return this._explorerBase; }

    /// <summary>Returns the UI manager of the parent user control</summary>
    internal PanelContext GetUiManager() { return GetExplorer().UIManager; }

    /// <summary>Returns the command manager</summary>
    internal SpreadsheetGear.Commands.CommandManager GetCommandManager() { return GetUiManager().GetCommandManager(); }

    /// <summary>Returns the valiador associated with the command manager</summary>
    internal CommandValidator GetValidator() { return GetCommandManager().ActiveValidator; }

    /// <summary>Returns the selected range</summary>
    internal SpreadsheetGear.IRange GetSelectionRange() { return GetValidator().GetSelectionRange(); }

    /// <summary>Returns a boolean result to indicate if there is an active range</summary>
    internal Boolean HasActiveRange() { return GetValidator().HasActiveRange(); }

    /// <summary>Returns a boolean result to indicate if a cell is being edited</summary>
    internal Boolean IsCellEditing() { return GetValidator().IsCellEditing(); }

    /// <summary>Returns the active range</summary>
    internal SpreadsheetGear.IRange GetActiveRange() { return GetValidator().GetActiveRange(); }

    /// <summary>⁝ internal use:  Execute the selected command</summary>
    /// <param name="command">Command to execute</param>
    /// <returns>True if successfull, otherwise false</returns>
    internal Boolean ExecuteCommand(SpreadsheetGear.Commands.Command command) { return GetCommandManager().Execute(command); }

    /// <summary>⁝ internal use:  Show the UI panel</summary>
    internal void ShowUiPanel() { GetUiManager().ShowUiPanel(); }

    /// <summary>⁝ internal use:  Hide the UI panel</summary>
    internal void HideUiPanel() { GetUiManager().HideUiPanel(); }
    #endregion
}
