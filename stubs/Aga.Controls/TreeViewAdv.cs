// Stands in for Aga.Controls' TreeViewAdv, a WinForms tree grid that no registry here serves: the
// members XbimXplorer's IfcTree and its tree models use, built on a WinForms TreeView under a column header.
// Each row draws its node's bound texts in the visible columns; a NodeCheckBox shows as the row's
// check box. Selection (single or multiple) is kept and drawn here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public class TreeViewAdv : UserControl
    {
        private readonly TreeView _view = new TreeView();
        private readonly Panel _header = new Panel();
        private readonly List<TreeNodeAdv> _selection = new List<TreeNodeAdv>();
        private TreeModelBase _model;
        private bool _useColumns;
        private bool _syncing;

        public event EventHandler SelectionChanged;
        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseClick;
        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseDoubleClick;

        public TreeViewAdv()
        {
            Columns = new TreeColumnCollection(this);
            Root = new TreeNodeAdv(this, null, null);
            _view.Dock = DockStyle.Fill;
            _view.BorderStyle = BorderStyle.None;
            _view.DrawMode = TreeViewDrawMode.OwnerDrawText;
            _view.DrawNode += View_DrawNode;
            _view.BeforeExpand += (sender, e) =>
            {
                if (e.Node.Tag is TreeNodeAdv node)
                {
                    LoadChildren(node);
                    node.IsExpanded = true;
                }
            };
            _view.AfterCollapse += (sender, e) =>
            {
                if (e.Node.Tag is TreeNodeAdv node) node.IsExpanded = false;
            };
            _view.AfterCheck += View_AfterCheck;
            _view.AfterSelect += (sender, e) =>
            {
                if (!_syncing && e.Action == TreeViewAction.ByKeyboard && e.Node.Tag is TreeNodeAdv node) SetSelection(new List<TreeNodeAdv> { node });
            };
            _view.NodeMouseClick += View_NodeMouseClick;
            _view.NodeMouseDoubleClick += (sender, e) =>
            {
                var node = NodeAt(e);
                if (node != null) NodeMouseDoubleClick?.Invoke(this, new TreeNodeAdvMouseEventArgs(node, e));
            };
            // Mouse presses on the rows reach the tree's own MouseDown, as on the tree itself.
            _view.MouseDown += (sender, e) => OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + _view.Left, e.Y + _view.Top, e.Delta));
            _view.GotFocus += (sender, e) => _view.Invalidate();
            _view.LostFocus += (sender, e) => _view.Invalidate();
            _header.Dock = DockStyle.Top;
            _header.Height = Font.Height + 6;
            _header.Visible = false;
            _header.Paint += Header_Paint;
            Controls.Add(_view);
            Controls.Add(_header);
        }

        public TreeColumnCollection Columns { get; }

        public List<NodeControl> NodeControls { get; } = new List<NodeControl>();

        public TreeNodeAdv Root { get; private set; }

        public object DefaultToolTipProvider { get; set; }

        public Func<object, bool> NodeFilter { get; set; }

        public Color DragDropMarkColor { get; set; }

        public Color FullRowSelectActiveColor { get; set; } = SystemColors.Highlight;

        public Color FullRowSelectInactiveColor { get; set; } = SystemColors.InactiveCaption;

        public GridLineStyle GridLineStyle { get; set; }

        public bool HideSelection { get; set; } = true;

        public bool LoadOnDemand { get; set; }

        public TreeSelectionMode SelectionMode { get; set; }

        public bool FullRowSelect { get => _view.FullRowSelect; set => _view.FullRowSelect = value; }

        public int Indent { get => _view.Indent; set => _view.Indent = value; }

        public Color LineColor { get => _view.LineColor; set => _view.LineColor = value; }

        public int RowHeight { get => _view.ItemHeight; set => _view.ItemHeight = value; }

        public bool UseColumns
        {
            get => _useColumns;
            set
            {
                _useColumns = value;
                _header.Visible = value;
                Redraw();
            }
        }

        /// <summary>
        /// Setting a model reads its top level again; deeper levels are read as they are expanded
        /// (all at once when LoadOnDemand is false).
        /// </summary>
        public TreeModelBase Model
        {
            get => _model;
            set
            {
                _model = value;
                _selection.Clear();
                _view.Nodes.Clear();
                Root = new TreeNodeAdv(this, null, null);
                Root.Expand();
                Redraw();
            }
        }

        public ReadOnlyCollection<TreeNodeAdv> SelectedNodes => _selection.AsReadOnly();

        /// <summary>
        /// The first selected node. Setting it selects that node alone (opening its parents) or
        /// clears the selection; SelectionChanged is raised when the selection changes.
        /// </summary>
        public TreeNodeAdv SelectedNode
        {
            get => _selection.FirstOrDefault();
            set
            {
                value?.ExpandParents();
                SetSelection(value == null ? new List<TreeNodeAdv>() : new List<TreeNodeAdv> { value });
            }
        }

        public void CollapseAll() => Root.CollapseAll();

        /// <summary>
        /// Searches the nodes loaded so far.
        /// </summary>
        public TreeNodeAdv FindNodeByTag(object tag) => Descendants(Root, false).FirstOrDefault(node => Equals(node.Tag, tag));

        /// <summary>
        /// Reads a node's children from the model the first time it opens. A child that is not a leaf
        /// gets an empty placeholder row, so that it shows an expander until it is read.
        /// </summary>
        internal void LoadChildren(TreeNodeAdv parent)
        {
            if (parent.IsExpandedOnce || _model == null) return;
            parent.IsExpandedOnce = true;
            var views = parent.View?.Nodes ?? _view.Nodes;
            var path = GetPath(parent);
            _view.BeginUpdate();
            views.Clear();
            if (parent == Root || !_model.IsLeaf(path))
            {
                foreach (var tag in _model.GetChildren(path))
                {
                    if (NodeFilter != null && !NodeFilter(tag)) continue;
                    var child = new TreeNodeAdv(this, parent, tag) { View = new TreeNode() };
                    child.View.Tag = child;
                    if (!_model.IsLeaf(GetPath(child))) child.View.Nodes.Add(new TreeNode());
                    parent.Nodes.Add(child);
                    views.Add(child.View);
                    ShowValues(child);
                }
            }
            _view.EndUpdate();
            if (!LoadOnDemand)
                foreach (var child in parent.Nodes)
                    LoadChildren(child);
        }

        /// <summary>
        /// Shows the bound values, the check boxes and the columns again, after a column or a bound
        /// value changed.
        /// </summary>
        internal void Redraw()
        {
            var checkBoxes = ShownControls.OfType<NodeCheckBox>().Any();
            if (_view.CheckBoxes != checkBoxes)
            {
                // Switching the check boxes may close the rows (the TreeView is rebuilt): open them again.
                var expanded = Descendants(Root, true).Where(node => node.IsExpanded).ToList();
                _view.CheckBoxes = checkBoxes;
                expanded.ForEach(node => node.Expand());
            }
            foreach (var node in Descendants(Root, false))
                ShowValues(node);
            _header.Invalidate();
            _view.Invalidate();
        }

        private IEnumerable<NodeControl> ShownControls => NodeControls.Where(control => !_useColumns || control.ParentColumn != null && control.ParentColumn.IsVisible);

        private IEnumerable<TreeColumn> VisibleColumns => Columns.Where(column => column.IsVisible);

        private static TreePath GetPath(TreeNodeAdv node)
        {
            var tags = new List<object>();
            for (; node.Parent != null; node = node.Parent)
                tags.Insert(0, node.Tag);
            return new TreePath(tags.ToArray());
        }

        /// <summary>
        /// The loaded nodes below parent, in row order; with expandedOnly, only those shown as rows.
        /// </summary>
        private static IEnumerable<TreeNodeAdv> Descendants(TreeNodeAdv parent, bool expandedOnly)
        {
            return parent.Nodes.SelectMany(child => new[] { child }.Concat(expandedOnly && !child.IsExpanded ? Enumerable.Empty<TreeNodeAdv>() : Descendants(child, expandedOnly)));
        }

        /// <summary>
        /// The row text holds the shown texts in column order; the check box shows the bound bool.
        /// </summary>
        private void ShowValues(TreeNodeAdv node)
        {
            var texts = ShownControls.OfType<NodeTextBox>().OrderBy(control => _useColumns ? Columns.IndexOf(control.ParentColumn) : 0);
            node.View.Text = string.Join("  ", texts.Select(control => control.GetValue(node)));
            _syncing = true;
            node.View.Checked = ShownControls.OfType<NodeCheckBox>().FirstOrDefault()?.GetValue(node) is bool value && value;
            _syncing = false;
        }

        private void SetSelection(List<TreeNodeAdv> nodes)
        {
            if (nodes.SequenceEqual(_selection)) return;
            _selection.Clear();
            _selection.AddRange(nodes);
            _syncing = true;
            _view.SelectedNode = SelectedNode?.View;
            _syncing = false;
            _view.Invalidate();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The node clicked on, or null when the click hit its expander or check box.
        /// </summary>
        private TreeNodeAdv NodeAt(TreeNodeMouseClickEventArgs e)
        {
            var place = _view.HitTest(e.Location).Location;
            if (place == TreeViewHitTestLocations.PlusMinus || place == TreeViewHitTestLocations.StateImage) return null;
            return e.Node.Tag as TreeNodeAdv;
        }

        /// <summary>
        /// A left click selects the node; in the multiple modes Ctrl adds or removes it and Shift
        /// takes the rows from the first selected node to it. MultiSameParent keeps only its siblings.
        /// </summary>
        private void View_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var node = NodeAt(e);
            if (node == null) return;
            if (e.Button == MouseButtons.Left)
            {
                var selection = new List<TreeNodeAdv> { node };
                var multiple = SelectionMode != TreeSelectionMode.Single;
                if (multiple && ModifierKeys == Keys.Control)
                {
                    selection = _selection.ToList();
                    if (!selection.Remove(node)) selection.Add(node);
                }
                else if (multiple && ModifierKeys == Keys.Shift && SelectedNode != null)
                {
                    var rows = Descendants(Root, true).ToList();
                    var to = rows.IndexOf(node);
                    var from = Math.Max(rows.IndexOf(SelectedNode), 0);
                    selection = rows.Skip(Math.Min(from, to)).Take(Math.Abs(to - from) + 1).ToList();
                    if (from > to) selection.Reverse();
                }
                if (SelectionMode == TreeSelectionMode.MultiSameParent)
                    selection.RemoveAll(selected => selected.Parent != node.Parent);
                SetSelection(selection);
            }
            NodeMouseClick?.Invoke(this, new TreeNodeAdvMouseEventArgs(node, e));
        }

        /// <summary>
        /// A click on a check box stores the new value in the tag and raises the check box's
        /// CheckStateChanged; the rows then show the bound values again, as the handler may change them.
        /// </summary>
        private void View_AfterCheck(object sender, TreeViewEventArgs e)
        {
            var checkBox = ShownControls.OfType<NodeCheckBox>().FirstOrDefault();
            if (_syncing || checkBox == null || !(e.Node.Tag is TreeNodeAdv node)) return;
            if (checkBox.EditEnabled)
            {
                checkBox.SetValue(node, e.Node.Checked);
                checkBox.OnCheckStateChanged(new TreePathEventArgs(GetPath(node)));
            }
            Redraw();
        }

        private void View_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            var node = e.Node.Tag as TreeNodeAdv;
            if (node == null || e.Bounds.IsEmpty) return;
            if (!_useColumns)
            {
                e.DrawDefault = true;
                return;
            }
            var selected = _selection.Contains(node) && (_view.Focused || !HideSelection);
            if (selected)
                using (var back = new SolidBrush(_view.Focused ? FullRowSelectActiveColor : FullRowSelectInactiveColor))
                    e.Graphics.FillRectangle(back, Rectangle.FromLTRB(e.Bounds.Left, e.Bounds.Top, _view.ClientSize.Width, e.Bounds.Bottom));
            using (var fore = new SolidBrush(selected && _view.Focused ? SystemColors.HighlightText : _view.ForeColor))
            using (var grid = new Pen(LineColor))
            {
                var left = 0;
                foreach (var column in VisibleColumns)
                {
                    var cell = Rectangle.FromLTRB(Math.Max(left, e.Bounds.Left), e.Bounds.Top, left + column.Width, e.Bounds.Bottom);
                    var texts = NodeControls.OfType<NodeTextBox>().Where(control => control.ParentColumn == column).ToList();
                    if (texts.Count > 0 && cell.Width > texts[0].LeftMargin)
                        using (var format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = texts[0].Trimming, LineAlignment = StringAlignment.Center })
                            e.Graphics.DrawString(string.Join(" ", texts.Select(control => control.GetValue(node))), _view.Font, fore,
                                Rectangle.FromLTRB(cell.Left + texts[0].LeftMargin, cell.Top, cell.Right, cell.Bottom), format);
                    left += column.Width;
                    if ((GridLineStyle & GridLineStyle.Vertical) != 0) e.Graphics.DrawLine(grid, left - 1, e.Bounds.Top, left - 1, e.Bounds.Bottom);
                }
                if ((GridLineStyle & GridLineStyle.Horizontal) != 0) e.Graphics.DrawLine(grid, e.Bounds.Left, e.Bounds.Top, _view.ClientSize.Width, e.Bounds.Top);
            }
        }

        private void Header_Paint(object sender, PaintEventArgs e)
        {
            var left = 0;
            foreach (var column in VisibleColumns)
            {
                var cell = new Rectangle(left, 0, column.Width, _header.Height);
                TextRenderer.DrawText(e.Graphics, column.Header, Font, cell, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                e.Graphics.DrawLine(SystemPens.ControlDark, cell.Right - 1, 0, cell.Right - 1, cell.Bottom);
                left += column.Width;
            }
        }
    }
}
