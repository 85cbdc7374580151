/*
 * Supplies data for a tree view of grouped IFC objects. The top level has one header row for each
 * group ObjectType found by the residence classification query. Each header opens into its groups,
 * and each group opens into its members. Every object row is built through GetTreeNodeData, which
 * also records the row against its object in a shared dictionary. GetOrLoadTreeNode and
 * GetTreeNodeRelatedProducts use that record to find rows or collect products. Rows that are not
 * loaded yet are made by expanding their parents, or are built off-view through BuildChildren.
 */
using Aga.Controls.Tree;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zalvavio.Bim;
using Xbim.Common;
using Xbim.Common.Metadata;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using IfcStore = Xbim.Ifc.IfcStore;

namespace XbimXplorer.Controls
{
    /// <summary>
    /// Base class for the tree models. It keeps the object-to-node registry, an id counter shared
    /// by all created nodes, and the tree view that SetTreeview attaches.
    /// </summary>
    abstract class IIfcTreeModel : TreeModelBase
    {
        public IIfcTreeModel()
        {
            this._nodes = new Dictionary<IIfcObject, List<IfcTreeNodeData>>();
        }
        
        /// <summary>
        /// One object can have several node records, because each rebuild of a level or off-view
        /// build appends a new one. Header rows have no object and are never registered here.
        /// </summary>
        protected Dictionary<IIfcObject, List<IfcTreeNodeData>> _nodes;
        /// <summary>
        /// Starts at zero and grows with every node created. It is never reset.
        /// </summary>
        protected int _nodeId;

        protected TreeViewAdv _tree;
        
        public void SetTreeview(TreeViewAdv tree)
        {
            this._tree = tree;
        }

        public List<IfcTreeNodeData> GetIfcObjectTreeNodes(IIfcObject ifcObject)
        {
            // Throws KeyNotFoundException if no node was ever built for the object. Unlike
            // GetTreeNodeDataByIfcProduct, it also returns records that have no row in the view.
            return this._nodes[ifcObject];
        }

        /// <summary>
        /// Uses the HasChildren flag set when the node was built, so nothing is loaded just to
        /// decide whether to draw an expander.
        /// </summary>
        public override bool IsLeaf(TreePath treePath) => !((IfcTreeNodeData)treePath.LastNode).HasChildren;

        public abstract int GetTotal();

        /// <summary>
        /// Pre-increments the shared counter and returns the new value. The result does not depend
        /// on the products argument.
        /// </summary>
        public int GetMutipleNodesId(IIfcProduct[] products)
        {
            return ++_nodeId;
        }

        public abstract void InitialState(TreeViewAdv tree);

        /// <summary>
        /// Needs SetTreeview to have been called first, because _tree is used for the lookup. A
        /// null or unregistered object gives an empty list instead of an exception.
        /// </summary>
        protected List<IfcTreeNodeData> GetTreeNodeDataByIfcProduct(IIfcObject product)
        {
            if (product != null && this._nodes.ContainsKey(product)) {
                // Only nodes shown in the tree: those built off-view by GetTreeNodeRelatedProducts have no row.
                return this._nodes[product].Where(nodeData => this._tree.FindNodeByTag(nodeData) != null).ToList();
            }
            return new List<IfcTreeNodeData>();
        }
        
        /// <summary>
        /// Expands down to maxLevel levels below parent. Example: InitialState passes (root, 0, 2),
        /// so the root expands at level 1 and its header children expand at level 2. The groups
        /// under them become visible but stay collapsed.
        /// </summary>
        protected void TreeNodeExpand(TreeNodeAdv parent, int currentLevel, int maxLevel)
        {
            if (currentLevel < maxLevel) {
                currentLevel++;
                parent.Expand();
                foreach (var child in parent.Children) {
                    this.TreeNodeExpand(child, currentLevel, maxLevel);
                }
            }
        }

        /// <summary>
        /// Picks the display name and description by IFC kind, then passes them to the overload
        /// below. Spaces use LongName. Sites and buildings get fixed names with an empty
        /// description. Storeys keep their Name and get a fixed description.
        /// </summary>
        protected IfcTreeNodeData GetTreeNodeData(IIfcObject ifcProduct, IIfcObject ifcParentProduct, ExpressType expressType, bool hasChildren = false)
        {
            var ifcProductName = ifcProduct?.Name;
            if (ifcProduct is IIfcSpace space) {
                ifcProductName = space.LongName;
            }
            string ifcProductDescription = ifcProduct?.Description;
            if (ifcProduct is IIfcSite) {
                ifcProductDescription = string.Empty;
                ifcProductName = "Terreno";
            }
            else if (ifcProduct is IIfcBuilding) {
                ifcProductDescription = string.Empty;
                ifcProductName = "Empreendimento";
            }
            else if (ifcProduct is IIfcBuildingStorey) {
                ifcProductDescription = "Pavimento";
                ifcProductName = ifcProduct?.Name;
            }
            
            return this.GetTreeNodeData(
                ifcProduct: ifcProduct,
                ifcParentProduct: ifcParentProduct,
                expressType: expressType,
                ifcName: ifcProductName,
                ifcDescription: ifcProductDescription,
                hasChildren: hasChildren
            );
        }
        
        protected IfcTreeNodeData GetTreeNodeData(IIfcObject ifcProduct, IIfcObject ifcParentProduct, ExpressType expressType, string ifcName, string ifcDescription, bool render = true, bool hasChildren = false)
        {
            // Joins name and description only when a description exists. Name "A" with description
            // "B" gives "A - B", and an empty description leaves "A".
            var productName = !string.IsNullOrEmpty(ifcDescription) ? $"{ifcName} - {ifcDescription}" : ifcName;
            // The post-increment gives the node the current counter value and then advances the
            // counter.
            IfcTreeNodeData result = new IfcTreeNodeData(this._nodeId++) {
                IfcObject = ifcProduct,
                IfcParentObject = ifcParentProduct,
                IfcExpressType = expressType,
                IfcType = FormatUIText(expressType?.ToString()),
                IfcName = FormatUIText(productName),
                IfcDescription = FormatUIText(ifcDescription),
                Render = render,
                HasChildren = hasChildren
            };

            if (ifcProduct != null) {
                // For example, EntityLabel 42 gives the label "# 42".
                result.IfcLabel = "# " + ifcProduct?.EntityLabel;

                if (!this._nodes.ContainsKey(ifcProduct)) {
                    this._nodes[ifcProduct] = new List<IfcTreeNodeData>();
                }

                this._nodes[ifcProduct].Add(result);
            }
            
            return result;
        }

        protected string FormatUIText(string value, bool keepRight = false)
        {
            return value.FormatUILabelText(keepRight);
        }
        
        public abstract Aga.Controls.Tree.TreeNodeAdv GetOrLoadTreeNode(TreeViewAdv tree, IIfcObject product);
        
        /// <summary>
        /// Return the <see cref="IIfcProduct">IfcProducts</see> related to the <see cref="IfcTreeNodeData"/> recursively updating the Cache.<para/>
        /// This properties are related to the <see cref="IfcTreeNodeData"/> see <see cref="IfcTreeNodeData.IfcRelatedProductsCache"/> for more informations.<para/>
        /// </summary>
        /// <param name="treeNode">The <see cref="TreeNodeAdv"/>.</param>
        /// <returns></returns>
        public abstract IIfcProduct[] GetTreeNodeRelatedProducts(TreeNodeAdv treeNode);
    }

    /// <summary>
    /// Groups the residence-classified IIfcGroup objects by ObjectType, and lists each group's
    /// assigned members beneath it.
    /// </summary>
    class IfcTreeGroupTypedModel : IIfcTreeModel
    {
        protected IModel _ifcModel;
        
        public IfcTreeGroupTypedModel(IModel ifcModel)
        {
            this._ifcModel = ifcModel;
        }

        public override void InitialState(TreeViewAdv tree)
        {
            tree.CollapseAll();
            TreeNodeExpand(tree.Root, 0, 2);
        }
        
        /// <summary>
        /// Sums the sizes of all ObjectType groupings, so this equals the number of groups. That
        /// includes groups whose ObjectType is null or empty, which GetChildren does not show as
        /// headers.
        /// </summary>
        public override int GetTotal()
        {
            var keys = new List<string>();
            keys.Add(ABNTClassifications.Residence.Code);
            return ObjectRepository
                .GetListElementByClassification(keys, this._ifcModel as IfcStore)
                .OfType<IIfcGroup>()
                .ToList()
                .GroupBy(x => x.ObjectType)
                .Sum(x => x.Count());
        }

        public override System.Collections.IEnumerable GetChildren(TreePath treePath)
        {
            var items = new List<IfcTreeNodeData>();

            // An empty path means the root was asked for, so one header row is built per non-empty
            // ObjectType. Its IfcName holds the count, and Custom keeps the raw key that
            // BuildChildren filters on.
            if (treePath.IsEmpty()) {
                var keys = new List<string>();
                keys.Add(ABNTClassifications.Residence.Code);
                var ifcGroupsWithObjectsType = ObjectRepository
                    .GetListElementByClassification(keys, this._ifcModel as IfcStore)
                    .OfType<IIfcGroup>()
                    .ToList()
                    .GroupBy(x => x.ObjectType);
                foreach (var node in ifcGroupsWithObjectsType) {
                    if (!string.IsNullOrEmpty(node.Key)) {
                        items.Add(new IfcTreeNodeData(this._nodeId++) {
                            IfcType = this.FormatUIText(node.Key, true),
                            IfcName = node.Count().ToString(),
                            Render = true,
                            HasChildren = true,
                            Custom = node.Key.ToString()
                        });
                    }
                }
            }
            else {
                // Any deeper level is resolved from the last node in the path.
                var treeNodeData = (IfcTreeNodeData)treePath.FullPath.Last();
                this.BuildChildren(treeNodeData, items);
            }
            
            return items;
        }

        protected void BuildChildren(IfcTreeNodeData nodeData, List<IfcTreeNodeData> items)
        {
            // Having neither an object nor a parent object marks a header row. Its children are
            // the groups whose ObjectType equals the header's Custom key.
            if (nodeData.IfcObject == null && nodeData.IfcParentObject == null) {
                var keys = new List<string>();
                keys.Add(ABNTClassifications.Residence.Code);
                var ifcElements = ObjectRepository
                    .GetListElementByClassification(keys, this._ifcModel as IfcStore)
                    .OfType<IIfcGroup>()
                    .ToList();
                var ifcGroupsByObjectType = ifcElements
                    .Where(x => x.ObjectType == (string)nodeData.Custom);
                foreach (var ifcGroup in ifcGroupsByObjectType) {
                    IfcTreeNodeData treeNodeData = this.GetTreeNodeData(ifcGroup, null, ifcGroup.ExpressType, true);
                    if (!string.IsNullOrEmpty(ifcGroup.ObjectType)) {
                        treeNodeData.IfcType = this.FormatUIText(ifcGroup.Name, true);
                    }
                    // The group Name is shown. It is then replaced by the storey name when the
                    // group's first wall is contained in a building storey.
                    treeNodeData.IfcName = this.FormatUIText(ifcGroup.Name, false);
                    
                    var ifcProduct = ObjectRepository
                        .GetListWallByGroups(new List<IIfcGroup> { ifcGroup })
                        .FirstOrDefault();
                    if (ifcProduct != null) {
                        var ifcProductContainsIn = ifcProduct.IsContainedIn;
                        if (ifcProductContainsIn != null && ifcProductContainsIn is IIfcBuildingStorey) {
                            treeNodeData.IfcName = this.FormatUIText(ifcProductContainsIn.Name, false);
                        }
                    }
                    
                    items.Add(treeNodeData);
                }
            }
            else {
                // For a group row, every object assigned through IsGroupedBy becomes a child.
                // Nested groups are expandable. Any other member is cast to IIfcProduct and built
                // as a leaf.
                if (nodeData.IfcObject is IIfcGroup group) {
                    foreach (var assign in group.IsGroupedBy) {
                        foreach (var child in assign.RelatedObjects) {
                            if (child is IIfcGroup childGroup) {
                                items.Add(this.GetTreeNodeData(childGroup, group, childGroup.ExpressType, true));
                            }
                            else {
                                items.Add(this.GetTreeNodeData((IIfcProduct)child, group, child.ExpressType));
                            }
                        }
                    }
                }
            }
        }

        public override Aga.Controls.Tree.TreeNodeAdv GetOrLoadTreeNode(TreeViewAdv tree, IIfcObject ifcObject)
        {
            // Loads a missing row lazily. Expanding a parent makes the view call GetChildren,
            // which registers new node records, so the lookup is retried after each expansion.
            var treeNodeData = this.GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault();
            if (treeNodeData == null) {
                if (ifcObject is IIfcGroup ifcGroup) {
                    foreach (var treeNodeAdv in tree.Root.Children) {
                        var typeData = ((IfcTreeNodeData)treeNodeAdv.Tag).IfcType;
                        // Header rows are matched by comparing their formatted IfcType with the
                        // group's formatted ObjectType, using the same keepRight formatting as
                        // when the header was built.
                        if (typeData == this.FormatUIText(ifcGroup.ObjectType, true)) {
                            treeNodeAdv.Expand();
                            treeNodeData = this.GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault();
                        }
                    }
                }
                else if (ifcObject is IIfcProduct ifcProduct) {
                    // Only the first group assignment is followed. That group's row is loaded
                    // recursively and expanded, so the product's row gets created.
                    var ifcRelAssignsToGroup = (IIfcRelAssignsToGroup)ifcProduct
                        .HasAssignments.Where(x => x is IIfcRelAssignsToGroup).FirstOrDefault();
                    if (ifcRelAssignsToGroup != null) {
                        var treeNode = this.GetOrLoadTreeNode(tree, ifcRelAssignsToGroup.RelatingGroup);
                        if (treeNode != null) {
                            treeNode.Expand();
                            treeNodeData = this.GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault();
                        }
                    }
                }
            }

            // Searches the view for whatever record was found or loaded.
            return tree.FindNodeByTag(treeNodeData);
        }

        public override IIfcProduct[] GetTreeNodeRelatedProducts(TreeNodeAdv treeNode)
        {
            IfcTreeNodeData treeNodeData = (IfcTreeNodeData) treeNode.Tag;
            // The first call stores its result on the node data, and later calls return that array
            // without checking for changes.
            if (treeNodeData.IfcRelatedProductsCache != null) {
                return treeNodeData.IfcRelatedProductsCache;
            }
            
            List<IIfcProduct> products = new List<IIfcProduct>();
            if (treeNodeData.IfcObject is IIfcGroup) {
                // Once expanded, the node's children already exist in the view and are read from
                // there. Otherwise BuildChildren makes temporary records without touching the
                // view.
                if (treeNode.IsExpandedOnce) {
                    foreach (var node in treeNode.Children) {
                        var nodeData = (IfcTreeNodeData)node.Tag;
                        if (nodeData.IfcObject is IIfcProduct ifcProduct) {
                            products.Add(ifcProduct);
                        }
                    }
                }
                else {
                    List<IfcTreeNodeData> children = new List<IfcTreeNodeData>();
                    this.BuildChildren(treeNodeData, children);
                    foreach (var nodeData in children) {
                        // As with loaded children, only products are taken; nested groups are skipped.
                        if (nodeData.IfcObject is IIfcProduct childProduct) {
                            products.Add(childProduct);
                        }
                    }
                }
            }
            else if (treeNodeData.IfcObject is IIfcProduct ifcProduct) {
                products.Add(ifcProduct);
            }
            else if (treeNodeData.IfcObject == null && treeNodeData.IfcParentObject == null) {
                // For an expanded header, each child group is resolved through this method, which
                // caches each group's own result too.
                if (treeNode.IsExpandedOnce) {
                    foreach (var child in treeNode.Children) {
                        products.AddRange(this.GetTreeNodeRelatedProducts(child));
                    }
                }
                else {
                    List<IfcTreeNodeData> children = new List<IfcTreeNodeData>();
                    this.BuildChildren(treeNodeData, children);
                    foreach (var nodeData in children) {
                        // Unexpanded headers are resolved two levels deep here: the header's
                        // groups and their direct products.
                        if (nodeData.IfcObject is IIfcGroup) {
                            List<IfcTreeNodeData> groupChildren = new List<IfcTreeNodeData>();
                            this.BuildChildren(nodeData, groupChildren);
                            foreach (var childData in groupChildren) {
                                // Only the group's products are gathered; its nested groups are skipped.
                                if (childData.IfcObject is IIfcProduct childProduct) {
                                    products.Add(childProduct);
                                }
                            }
                            continue;
                        }
                        products.Add((IIfcProduct)nodeData.IfcObject);
                    }
                }
            }
            
            // An empty array is also cached, so a node with no products is not computed again.
            treeNodeData.IfcRelatedProductsCache = products.ToArray();
            return treeNodeData.IfcRelatedProductsCache;
        }
    }
}
