/*
 * Saves and restores which nodes of a TreeView are expanded and which one is selected, as a tree
 * of name and text records that can round-trip through XML. CaptureState copies the view's state
 * in, ToXml and FromXml convert it to and from a string, and RestoreState applies it back to a
 * view by matching nodes on both Name and Text. Only expanded or selected nodes are kept, and
 * children only under expanded ones, so the record follows the open part of the tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

internal class TreeState
{
    /// <summary>
    /// One saved tree node: its Name and Text as match keys, its two flags, and its saved children.
    /// </summary>
    private class TreeStateNode
    {
        private bool expanded;
        private bool selected;
        private string name;
        private string text;
        private List<TreeStateNode> children;

        internal TreeStateNode()
        {
            this.children = new List<TreeStateNode>();
        }

        internal bool IsExpanded()
        {
            return this.expanded;
        }

        internal void SetExpanded(bool value)
        {
            this.expanded = value;
        }

        internal bool IsSelected()
        {
            return this.selected;
        }

        internal void SetSelected(bool value)
        {
            this.selected = value;
        }

        internal string Name()
        {
            return this.name;
        }

        internal void SetName(string value)
        {
            this.name = value;
        }

        internal List<TreeStateNode> Children()
        {
            return this.children;
        }

        internal string Text()
        {
            return this.text;
        }

        internal void SetText(string value)
        {
            this.text = value;
        }
    }

    private List<TreeStateNode> nodes;
    /// <summary>
    /// Set by RestoreState to the last matching node that was saved as selected; the selection
    /// itself is not applied there, so callers read this and select it.
    /// </summary>
    private System.Windows.Forms.TreeNode selectedNode;
    private const string TextAttribute = "text";
    private const string ExpandedAttribute = "expanded";
    private const string SelectedAttribute = "selected";

    internal TreeState()
    {
        this.nodes = new List<TreeStateNode>();
    }

    internal System.Windows.Forms.TreeNode SelectedNode()
    {
        return this.selectedNode;
    }

    internal static TreeState FromXml(string xml)
    {
        // Null or empty input, or any failure while parsing, yields null rather than an exception.
        if (xml != null && xml.Length > 0)
        {
            try
            {
                System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                // With no resolver, no external entities or DTDs are fetched while parsing.
                xmlDocument.XmlResolver = null;
                System.Xml.XmlDocumentFragment fragment = xmlDocument.CreateDocumentFragment();
                // A fragment allows several top-level elements, one for each saved root node.
                fragment.InnerXml = xml;
                TreeState state = new TreeState();
                state.ReadNodes(fragment.ChildNodes, state.nodes);
                return state;
            }
            catch (System.Exception)
            {
            }
        }
        return null;
    }

    internal string ToXml()
    {
        // Returns "" if writing fails or when there are no nodes.
        string outerXml = "";
        try
        {
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.PreserveWhitespace = false;
            System.Xml.XmlDocumentFragment fragment = xmlDocument.CreateDocumentFragment();
            // Each node becomes an element named after its TreeNode.Name, so an empty or non-XML
            // name makes CreateElement throw and the catch leaves the result empty.
            this.WriteNodes(xmlDocument, fragment, this.nodes);
            outerXml = fragment.InnerXml;
        }
        catch (System.Exception)
        {
        }
        return outerXml;
    }

    internal void RestoreState(System.Windows.Forms.TreeView treeView)
    {
        this.RestoreNodes(treeView.Nodes, this.nodes);
    }

    internal void CaptureState(System.Windows.Forms.TreeView treeView)
    {
        // Appends to the saved list without clearing it, so capturing twice into one instance
        // keeps the earlier entries ahead of the new ones.
        this.CaptureNodes(treeView.Nodes, this.nodes);
    }

    private void WriteNodes(System.Xml.XmlDocument document, System.Xml.XmlNode parent, List<TreeState.TreeStateNode> stateNodes)
    {
        for (int i = 0; i < stateNodes.Count; i++)
        {
            TreeState.TreeStateNode stateNode = stateNodes[i];
            System.Xml.XmlElement xmlElement = document.CreateElement(stateNode.Name());
            xmlElement.SetAttribute(TreeState.TextAttribute, stateNode.Text());
            this.SetBoolAttribute(xmlElement, TreeState.ExpandedAttribute, stateNode.IsExpanded());
            this.SetBoolAttribute(xmlElement, TreeState.SelectedAttribute, stateNode.IsSelected());
            parent.AppendChild(xmlElement);
            if (stateNode.Children().Count > 0)
            {
                this.WriteNodes(document, xmlElement, stateNode.Children());
            }
        }
    }

    private void ReadNodes(System.Xml.XmlNodeList xmlNodes, List<TreeState.TreeStateNode> stateNodes)
    {
        for (int i = 0; i < xmlNodes.Count; i++)
        {
            // Every child must be an element; a text or comment node makes this cast throw, which
            // FromXml turns into a null result.
            System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)xmlNodes[i];
            string name = xmlElement.Name;
            string text = xmlElement.GetAttribute(TreeState.TextAttribute);
            bool expanded = this.GetBoolAttribute(xmlElement, TreeState.ExpandedAttribute);
            bool selected = this.GetBoolAttribute(xmlElement, TreeState.SelectedAttribute);
            TreeState.TreeStateNode stateNode = new TreeState.TreeStateNode();
            stateNode.SetName(name);
            stateNode.SetText(text);
            stateNode.SetExpanded(expanded);
            stateNode.SetSelected(selected);
            stateNodes.Add(stateNode);
            if (xmlElement.ChildNodes.Count > 0)
            {
                this.ReadNodes(xmlElement.ChildNodes, stateNode.Children());
            }
        }
    }

    private bool GetBoolAttribute(System.Xml.XmlElement element, string attributeName)
    {
        // A missing attribute reads as empty, so only the exact lowercase "true" counts as set.
        return element.GetAttribute(attributeName).Equals("true");
    }

    private void SetBoolAttribute(System.Xml.XmlElement element, string attributeName, bool value)
    {
        element.SetAttribute(attributeName, value ? "true" : "false");
    }

    /// <summary>
    /// Walks the live tree and, for each node with a saved match, expands it, notes it if selected,
    /// and recurses with the matched children; unmatched nodes and their subtrees are left as they
    /// are. A parent is expanded before its children are visited.
    /// </summary>
    private void RestoreNodes(System.Windows.Forms.TreeNodeCollection treeNodes, List<TreeState.TreeStateNode> stateNodes)
    {
        for (int i = 0; i < treeNodes.Count; i++)
        {
            System.Windows.Forms.TreeNode treeNode = treeNodes[i];
            TreeState.TreeStateNode stateNode = this.FindNode(stateNodes, treeNode);
            if (stateNode != null)
            {
                if (stateNode.IsExpanded())
                {
                    treeNode.Expand();
                }
                if (stateNode.IsSelected())
                {
                    this.selectedNode = treeNode;
                }
                if (stateNode.Children().Count > 0)
                {
                    this.RestoreNodes(treeNode.Nodes, stateNode.Children());
                }
            }
        }
    }

    private TreeState.TreeStateNode FindNode(List<TreeState.TreeStateNode> stateNodes, System.Windows.Forms.TreeNode treeNode)
    {
        for (int i = 0; i < stateNodes.Count; i++)
        {
            TreeState.TreeStateNode stateNode = stateNodes[i];
            // Both keys must match; siblings sharing the same Name and Text all map to the first
            // saved record.
            if (string.Equals(stateNode.Name(), treeNode.Name) && string.Equals(stateNode.Text(), treeNode.Text))
            {
                return stateNode;
            }
        }
        return null;
    }

    private void CaptureNodes(System.Windows.Forms.TreeNodeCollection treeNodes, List<TreeState.TreeStateNode> stateNodes)
    {
        for (int i = 0; i < treeNodes.Count; i++)
        {
            System.Windows.Forms.TreeNode treeNode = treeNodes[i];
            bool isExpanded = treeNode.IsExpanded;
            bool isSelected = treeNode.IsSelected;
            // Nodes that are neither expanded nor selected are dropped with all their descendants,
            // so a selected node under a collapsed parent is not saved.
            if (isExpanded || isSelected)
            {
                TreeState.TreeStateNode stateNode = new TreeState.TreeStateNode();
                stateNode.SetName(treeNode.Name);
                stateNode.SetText(treeNode.Text);
                stateNode.SetExpanded(isExpanded);
                stateNode.SetSelected(isSelected);
                stateNodes.Add(stateNode);
                // Selected but collapsed nodes are saved without their children.
                if (treeNode.Nodes.Count > 0 && isExpanded)
                {
                    this.CaptureNodes(treeNode.Nodes, stateNode.Children());
                }
            }
        }
    }
}
