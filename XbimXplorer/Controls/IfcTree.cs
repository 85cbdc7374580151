/*
 * A WinForms control that shows an IFC model as a multi-column tree and turns what the user does
 * in the tree into product events. LoadModel builds one of five tree models, chosen by the tree
 * type given to the constructor, sets the selection mode and column headers, then binds the model
 * to the tree view. Every handler relies on _treeModel, so LoadModel must run first. Selection and
 * clicks collect the selected nodes' products and raise OnSelectIfcProduct, double-clicks raise
 * OnFocusIfcProduct, and checkbox toggles raise OnShowIfcProduct or OnHideIfcProduct.
 * SelectIfcObject moves the selection from outside without raising a selection event.
 */
using System;
using System.Windows.Forms;
using Xbim.Ifc;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using Aga.Controls;
using System.Collections.Generic;
using System.Drawing;
using XbimXplorer.Properties;
using Xbim.Ifc4.Interfaces;

namespace XbimXplorer.Controls
{
    public partial class IfcTree : UserControl
    {
        /// <summary>
        /// Set by the caller before LoadModel; when it is null, LoadModel keeps the tree model from
        /// an earlier call and only resets that model's state.
        /// </summary>
        public IfcStore Model;
        private IIfcTreeModel _treeModel;
        private IfcTreeNodeData _lastSelectedNodeData;
        /// <summary>
        /// Fixed at construction; decides which tree model LoadModel creates and how the columns
        /// are labelled.
        /// </summary>
        private IfcTreeType _treeType;

        /// <summary>
        /// Taken from the primary selected node; the else branch of Tree_SelectionChanged leaves it
        /// alone, so after an empty selection events still carry the previous object.
        /// </summary>
        public IIfcObject _ifcObject;
        /// <summary>
        /// Products behind the current selection, merged across all selected nodes, or an empty
        /// array when no node with data is selected.
        /// </summary>
        public IIfcProduct[] _products;

        public event EventHandler<IfcTreeEventArgs> OnSelectIfcProduct;
        public event EventHandler<IfcTreeEventArgs> OnFocusIfcProduct;
        public event EventHandler<IfcTreeEventArgs> OnShowIfcProduct;
        public event EventHandler<IfcTreeEventArgs> OnHideIfcProduct;

        /// <summary>
        /// The checkbox node control is bound to the node data's Render property in the designer,
        /// so its CheckStateChanged is where show/hide requests start.
        /// </summary>
        public IfcTree(IfcTreeType treeType)
        {
            InitializeComponent();
            _treeType = treeType;
            _tree.HideSelection = false;
            _tree.GridLineStyle = GridLineStyle.HorizontalAndVertical;
            _tree.SelectionChanged += Tree_SelectionChanged;
            _tree.NodeMouseDoubleClick += Tree_NodeMouseDoubleClick;
            _tree.NodeMouseClick += Tree_NodeMouseClick;
            _renderNode.CheckStateChanged += Tree_CheckStateChanged;
        }

        public void LoadModel(object custom = null)
        {
            if (Model != null)
            {
                switch (_treeType)
                {
                    case IfcTreeType.Structural:
                        _treeModel = new IfcTreeStructuralModel(Model, custom);
                        break;
                    case IfcTreeType.GroupTyped:
                        _treeModel = new IfcTreeGroupTypedModel(Model);
                        // Several nodes can be selected at once here; Tree_SelectionChanged then
                        // merges their products into one array.
                        _tree.SelectionMode = TreeSelectionMode.MultiSameParent;
                        _typeCol.Header = "Unidades";
                        // The model must exist before this line, because the name column header
                        // shows its total count.
                        _nameCol.Header = _treeModel.GetTotal().ToString();
                        break;
                    case IfcTreeType.Group:
                        _treeModel = new IfcTreeGroupModel(Model);
                        _tree.SelectionMode = TreeSelectionMode.MultiSameParent;
                        _nameCol.Header = "";
                        break;
                    case IfcTreeType.Storey:
                        _treeModel = new IfcTreeStoreyModel(Model, custom);
                        _tree.SelectionMode = TreeSelectionMode.MultiSameParent;
                        // Detaches the render checkbox from the type column for this tree type.
                        _renderNode.ParentColumn = null;
                        _typeCol.Header = "Pavimentos";
                        _nameCol.Header = _treeModel.GetTotal().ToString();
                        break;
                    case IfcTreeType.Parkings:
                        _treeModel = new IfcTreeParkingModel(Model, custom);
                        _tree.SelectionMode = TreeSelectionMode.Multi;
                        _renderNode.ParentColumn = null;
                        _typeCol.Header = "Vagas";
                        _nameCol.Header = _treeModel.GetTotal().ToString();
                        break;
                    default:
                        break;
                }

                _treeModel.SetTreeview(_tree);
                _tree.Model = _treeModel;
            }

            // Runs even when Model is null, resetting the existing tree model to its default
            // state.
            _treeModel.InitialState(_tree);
        }

        public void SelectIfcObject(IIfcObject ifcObject)
        {
            // Detached so that a selection made in code does not raise OnSelectIfcProduct back to
            // the caller; it is reattached at the end.
            _tree.SelectionChanged -= Tree_SelectionChanged;

            if (ifcObject != null)
            {
                // The model finds the node for the object and may load it first; a null result
                // clears the selection.
                TreeNodeAdv node = _treeModel.GetOrLoadTreeNode(_tree, ifcObject);
                if (node != null)
                {
                    _lastSelectedNodeData = (IfcTreeNodeData)node.Tag;
                    _tree.SelectedNode = node;
                }
                else
                {
                    _lastSelectedNodeData = null;
                    _tree.SelectedNode = null;
                }
            }
            else
            {
                _lastSelectedNodeData = null;
                _tree.SelectedNode = null;
            }

            _tree.SelectionChanged += Tree_SelectionChanged;
        }

        private void Tree_SelectionChanged(object sender, EventArgs e)
        {
            // Stays -1 when nothing is selected.
            int nodeId = -1;

            if (_tree.SelectedNode != null && _tree.SelectedNode.Tag != null)
            {
                IfcTreeNodeData iData = (IfcTreeNodeData)_tree.SelectedNode.Tag;
                // With one node, its own products and id are used. With several, products are
                // concatenated. For example, siblings with 3 and 2 products give a 5-entry array,
                // and the model derives one id from that array.
                if (_tree.SelectedNodes.Count == 1)
                {
                    _products = _treeModel.GetTreeNodeRelatedProducts(_tree.SelectedNode);
                    nodeId = iData.Id;
                }
                else
                {
                    List<IIfcProduct> auxList = new List<IIfcProduct>();
                    foreach (TreeNodeAdv node in _tree.SelectedNodes)
                    {
                        auxList.AddRange(_treeModel.GetTreeNodeRelatedProducts(node));
                    }
                    _products = auxList.ToArray();

                    nodeId = _treeModel.GetMutipleNodesId(_products);
                }

                _ifcObject = iData.IfcObject;
                // Enabled only below the top level: a top-level node's parent is the tree root,
                // whose own parent is null.
                _colapseParentButton.Enabled = _tree.SelectedNode.Parent != null && _tree.SelectedNode.Parent.Parent != null;
            }
            else
            {
                if (_tree.SelectedNode != null)
                {
                    // A node without data falls back to its index among its siblings as the id.
                    nodeId = _tree.SelectedNode.Index;
                }

                _products = new IIfcProduct[0];
                _colapseParentButton.Enabled = false;
            }

            // Raised on every selection change, including an empty one, which sends an empty
            // product array.
            OnSelectIfcProduct?.Invoke(this, new IfcTreeEventArgs(_products, _ifcObject, nodeId, true));
        }

        private void Tree_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            // Reruns the selection logic on every click, so clicking a node that is already
            // selected still raises OnSelectIfcProduct.
            Tree_SelectionChanged(sender, e);
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            // Products, object and id all come from the clicked node; a node without data has none.
            if (e.Node.Tag == null) return;
            IIfcProduct[] products = _treeModel.GetTreeNodeRelatedProducts(e.Node);

            IfcTreeNodeData iData = (IfcTreeNodeData)e.Node.Tag;
            OnFocusIfcProduct?.Invoke(this, new IfcTreeEventArgs(products, iData.IfcObject, iData.Id, true));
        }

        private void Tree_CheckStateChanged(object sender, TreePathEventArgs e)
        {
            // The path's last element is the model's data object, not the TreeNodeAdv, so the view
            // node is looked up by its tag.
            IfcTreeNodeData ifcData = (IfcTreeNodeData)e.Path.LastNode;
            TreeNodeAdv node = _tree.FindNodeByTag(ifcData);
            if (node != null)
            {
                List<IIfcProduct> products = new List<IIfcProduct>();
                products.AddRange(_treeModel.GetTreeNodeRelatedProducts(node));
                // For a building, the new Render value is copied to its direct children only, and
                // their products are added to the event.
                if (ifcData.IfcExpressType != null && ifcData.IfcExpressType.Name == "IfcBuilding")
                {
                    foreach (var it in node.Children)
                    {
                        ((IfcTreeNodeData)it.Tag).Render = ifcData.Render;
                        products.AddRange(_treeModel.GetTreeNodeRelatedProducts(it));
                    }
                }

                IfcTreeEventArgs args = new IfcTreeEventArgs(
                    products.ToArray(),
                    ifcData.IfcObject,
                    ifcData.Id,
                    true
                    );

                // Render already holds the new check state, because the checkbox writes through
                // its data binding before this event fires.
                if (ifcData.Render)
                {
                    OnShowIfcProduct?.Invoke(this, args);
                }
                else
                {
                    OnHideIfcProduct?.Invoke(this, args);
                }
            }
        }

        private void Tree_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(PointToScreen(e.Location));
            }
        }

        private void ShowContextMenu(Point pos)
        {
            // Menu texts are refreshed on each opening because LoadModel may have replaced the
            // headers, for example with a count.
            _typeColMenuItem.Text = _typeCol.Header;
            _nameColMenuItem.Text = _nameCol.Header;
            _idColMenuItem.Text = _idCol.Header;

            _typeColMenuItem.Checked = _typeCol.IsVisible;
            _nameColMenuItem.Checked = _nameCol.IsVisible;
            _idColMenuItem.Checked = _idCol.IsVisible;

            _contextMenu.Show(pos);
        }

        private void ColunmsMenuItem_CheckStateChanged(object sender, EventArgs e)
        {
            // One handler serves all three items and resets every column's visibility from every
            // item's check state.
            _typeCol.IsVisible = _typeColMenuItem.Checked;
            _nameCol.IsVisible = _nameColMenuItem.Checked;
            _idCol.IsVisible = _idColMenuItem.Checked;
        }

        private void ExpandAllButton_Click(object sender, EventArgs e)
        {
            _tree.Root.ExpandAll();
        }

        private void CollapseAllButton_Click(object sender, EventArgs e)
        {
            _tree.Root.CollapseAll();
        }

        private void InitialStateButton_Click(object sender, EventArgs e)
        {
            _treeModel.InitialState(_tree);
        }

        private void ColapseParentButton_Click(object sender, EventArgs e)
        {
            TreeNodeAdv node = _tree.SelectedNode;
            if (node != null && node.Parent != null)
            {
                // Selecting the parent afterwards raises SelectionChanged, so listeners receive
                // the parent's products.
                _tree.SelectedNode = null;
                node.Parent.CollapseAll();
                _tree.SelectedNode = node.Parent;
            }
        }
    }
}
