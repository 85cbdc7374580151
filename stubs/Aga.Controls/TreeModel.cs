// Stands in for the model side of Aga.Controls' TreeViewAdv, which no registry here serves: the tree
// model base, paths, nodes, columns and event arguments that XbimXplorer's IfcTree and its tree models use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    public enum TreeSelectionMode
    {
        Single,
        Multi,
        MultiSameParent
    }

    [Flags]
    public enum GridLineStyle
    {
        Horizontal = 1,
        Vertical = 2,
        HorizontalAndVertical = Horizontal | Vertical
    }

    /// <summary>
    /// A model tells the tree the children of a path (the tags from the top level down to a node;
    /// the empty path is the root) and whether a path is a leaf.
    /// </summary>
    public abstract class TreeModelBase
    {
        public abstract IEnumerable GetChildren(TreePath treePath);

        public abstract bool IsLeaf(TreePath treePath);
    }

    public class TreePath
    {
        public TreePath(params object[] fullPath)
        {
            FullPath = fullPath;
        }

        public object[] FullPath { get; }

        public object LastNode => FullPath.Length > 0 ? FullPath[FullPath.Length - 1] : null;

        public bool IsEmpty() => FullPath.Length == 0;
    }

    public class TreePathEventArgs : EventArgs
    {
        public TreePathEventArgs(TreePath path)
        {
            Path = path;
        }

        public TreePath Path { get; }
    }

    public class TreeNodeAdvMouseEventArgs : MouseEventArgs
    {
        public TreeNodeAdvMouseEventArgs(TreeNodeAdv node, MouseEventArgs args)
            : base(args.Button, args.Clicks, args.X, args.Y, args.Delta)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; }
    }

    /// <summary>
    /// A node of the view, holding one model object as its Tag. Its children are read from the model
    /// the first time it is expanded (IsExpandedOnce); the root is the invisible top node.
    /// </summary>
    public class TreeNodeAdv
    {
        private readonly TreeViewAdv _tree;
        internal readonly List<TreeNodeAdv> Nodes = new List<TreeNodeAdv>();
        internal TreeNode View;

        internal TreeNodeAdv(TreeViewAdv tree, TreeNodeAdv parent, object tag)
        {
            _tree = tree;
            Parent = parent;
            Tag = tag;
        }

        public object Tag { get; }

        public TreeNodeAdv Parent { get; }

        public ReadOnlyCollection<TreeNodeAdv> Children => Nodes.AsReadOnly();

        public int Index => Parent == null ? -1 : Parent.Nodes.IndexOf(this);

        internal bool IsExpanded { get; set; }

        public bool IsExpandedOnce { get; internal set; }

        public void Expand()
        {
            _tree.LoadChildren(this);
            IsExpanded = true;
            View?.Expand();
        }

        public void ExpandAll()
        {
            Expand();
            foreach (var child in Nodes)
                child.ExpandAll();
        }

        /// <summary>
        /// Collapses the loaded nodes below this one and this one; the root stays open.
        /// </summary>
        public void CollapseAll()
        {
            foreach (var child in Nodes)
                child.CollapseAll();
            if (Parent != null)
            {
                IsExpanded = false;
                View.Collapse();
            }
        }

        internal void ExpandParents()
        {
            if (Parent == null) return;
            Parent.ExpandParents();
            Parent.Expand();
        }
    }

    public class TreeColumn
    {
        private string _header;
        private int _width;
        private bool _isVisible = true;
        internal TreeViewAdv Owner;

        public string Header { get => _header; set { _header = value; Owner?.Redraw(); } }

        public int Width { get => _width; set { _width = value; Owner?.Redraw(); } }

        public bool IsVisible { get => _isVisible; set { _isVisible = value; Owner?.Redraw(); } }

        public bool Sortable { get; set; }

        public SortOrder SortOrder { get; set; }

        public string TooltipText { get; set; }
    }

    public class TreeColumnCollection : Collection<TreeColumn>
    {
        private readonly TreeViewAdv _tree;

        internal TreeColumnCollection(TreeViewAdv tree)
        {
            _tree = tree;
        }

        protected override void InsertItem(int index, TreeColumn item)
        {
            item.Owner = _tree;
            base.InsertItem(index, item);
            _tree.Redraw();
        }
    }
}
