// Stand-in for the commercial multi-column tree control (DevComponents.AdvTree): a plain Windows
// Forms TreeView. Bound to a list through DataSource, it builds one node per item, nested by the
// key and parent fields named in ParentFieldNames, and shows the node's visible cells as
// "cell | cell | ...". Style and licence properties are kept but change nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.AdvTree
{
    public enum eExpandButtonType { Ellipse, Rectangle, Triangle }
    public enum eMultiSelectRule { SameParent, AnyNode }
    public enum eCellPartAlignment { Default, NearTop, NearCenter, FarCenter }

    public class AdvTree : TreeView, ISupportInitialize
    {
        private object _dataSource;

        public AdvTree()
        {
            HideSelection = false;
            // A right click selects the node under the pointer, so its context menu acts on it.
            NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) SelectedNode = e.Node; };
        }

        public List<ColumnHeader> Columns { get; } = new List<ColumnHeader>();
        public List<ElementStyle> Styles { get; } = new List<ElementStyle>();
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ElementStyle NodeStyle { get; set; }
        /// <summary>
        /// Only stored: cells here cannot be edited, whereas the real AdvTree lets the user edit
        /// cells when CellEdit is true.
        /// </summary>
        public bool CellEdit { get; set; }
        /// <summary>
        /// Only stored: this plain tree view does no node drag and drop, unlike the real control
        /// when DragDropEnabled is set.
        /// </summary>
        public bool DragDropEnabled { get; set; }
        public bool DragDropNodeCopyEnabled { get; set; }
        public eExpandButtonType ExpandButtonType { get; set; }
        public bool GridColumnLines { get; set; }
        public string LicenseKey { get; set; }
        public bool MultiSelect { get; set; }
        public eMultiSelectRule MultiSelectRule { get; set; }
        public string ParentFieldNames { get; set; }

        /// <summary>The selected node; the plain tree view selects one node at a time.</summary>
        public List<Node> SelectedNodes
        {
            // MultiSelect and MultiSelectRule are kept but ignored, so this list never holds more
            // than one node, while the real AdvTree returns every selected node.
            get { return SelectedNode is Node n ? new List<Node> { n } : new List<Node>(); }
        }

        /// <summary>Setting a list builds the nodes from its items.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                Nodes.Clear();
                if (value is IEnumerable items) Bind(items.Cast<object>().ToList());
            }
        }

        private void Bind(List<object> items)
        {
            var fields = (ParentFieldNames ?? "").Split(',').Select(f => f.Trim()).ToArray();
            Func<object, string, string> field = (o, name) =>
                string.IsNullOrEmpty(name) ? null : Convert.ToString(o.GetType().GetProperty(name)?.GetValue(o, null));
            var nodes = new List<Node>();
            var byKey = new Dictionary<string, Node>();
            foreach (var item in items)
            {
                var node = new Node { DataKey = item };
                foreach (var column in Columns)
                    node.Cells.Add(new Cell(node, column.Name) { Text = field(item, column.DataFieldName) ?? "" });
                var key = fields.Length > 1 ? field(item, fields[0]) : null;
                if (!string.IsNullOrEmpty(key)) byKey[key] = node;
                nodes.Add(node);
            }
            foreach (var node in nodes)
            {
                var parent = fields.Length > 1 ? field(node.DataKey, fields[1]) : null;
                Node parentNode;
                if (!string.IsNullOrEmpty(parent) && byKey.TryGetValue(parent, out parentNode) && parentNode != node)
                    parentNode.Nodes.Add(node);
                else
                    Nodes.Add(node);
                node.RefreshText();
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class Node : TreeNode
    {
        private bool _enabled = true;

        public object DataKey { get; set; }
        public CellCollection Cells { get; } = new CellCollection();
        public AdvTree TreeControl { get { return TreeView as AdvTree; } }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                ForeColor = value ? SystemColors.WindowText : SystemColors.GrayText;
            }
        }

        /// <summary>Cells are found by their column's Name. Shows the visible columns' cells; a cell without text shows its image's key.</summary>
        internal void RefreshText()
        {
            var tree = TreeControl;
            if (tree == null) return;
            var texts = new List<string>();
            foreach (var column in tree.Columns.Where(c => c.Visible))
            {
                var cell = Cells.GetByColumnName(column.Name);
                if (cell == null) continue;
                var text = cell.Text;
                if (string.IsNullOrEmpty(text) && cell.Images.ImageIndex >= 0 && tree.ImageList != null && cell.Images.ImageIndex < tree.ImageList.Images.Count)
                    text = "[" + tree.ImageList.Images.Keys[cell.Images.ImageIndex] + "]";
                texts.Add(text);
            }
            Text = string.Join(" | ", texts);
        }
    }

    public class CellCollection : List<Cell>
    {
        public Cell GetByColumnName(string columnName)
        {
            return this.FirstOrDefault(c => c.ColumnName == columnName);
        }
    }

    public class CellImages
    {
        private readonly Cell _cell;
        private int _imageIndex = -1;
        internal CellImages(Cell cell) { _cell = cell; }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; _cell.Changed(); }
        }
    }

    public class Cell
    {
        private readonly Node _node;
        private string _text;

        internal Cell(Node node, string columnName)
        {
            _node = node;
            ColumnName = columnName;
            Images = new CellImages(this);
        }

        public string ColumnName { get; }
        public CellImages Images { get; }
        public string Tooltip { get; set; }
        public bool ShowToolTips { get; set; }
        public eCellPartAlignment ImageAlignment { get; set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; Changed(); }
        }

        internal void Changed() { _node.RefreshText(); }
    }

    public class ColumnWidth
    {
        public int Absolute { get; set; }
        public bool AutoSizeMinHeader { get; set; }
    }

    public class ColumnHeader
    {
        public string ColumnName { get; set; }
        public string DataFieldName { get; set; }
        public bool Editable { get; set; }
        public string Name { get; set; }
        public bool SortingEnabled { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public ColumnWidth Width { get; } = new ColumnWidth();
    }
}

namespace DevComponents.DotNetBar
{
    public enum eCornerType { Square, Rounded, Diagonal }
    public enum eStyleBorderType { None, Solid, Dash }

    /// <summary>A style description; the plain tree view keeps it without drawing it.</summary>
    public class ElementStyle
    {
        public string Class { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public eCornerType CornerType { get; set; }
        public int CornerDiameter { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public int BackColorGradientAngle { get; set; }
        public Color BorderColor { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public Color TextColor { get; set; }
    }
}
