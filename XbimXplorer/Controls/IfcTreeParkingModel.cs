/*
 * Presents the parking spaces of an IFC model as a tree, grouped by how much of each space is
 * covered, with an optional branch of parking categories. The constructor takes a ParkingData from
 * the untyped custom argument. It sorts each CoverageRates entry once into uncovered, covered or
 * partly covered node lists and keeps them. GetChildren builds the top-level group nodes for the
 * empty path and passes deeper paths to BuildChildren, which returns the kept lists or builds
 * category nodes from TotalCategories on each call. GetTreeNodeRelatedProducts maps a selected
 * node to the products it stands for and caches that array on the node.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aga.Controls.Tree;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using static Xbim.Presentation.DrawingControlGlobalCaches;

namespace XbimXplorer.Controls
{
    /// <summary>
    /// A node's role is read from its data: a ParkingType in Custom marks a coverage group or the
    /// category parent, a string in Custom marks a category or the ride-vehicle subgroup, and a set
    /// IfcObject marks a single space.
    /// </summary>
    class IfcTreeParkingModel : IIfcTreeModel
    {
        private readonly IModel _ifcModel;
        /// <summary>
        /// Maps each parking space entity to its coverage rate; each key's EntityLabel is looked up
        /// in _ifcModel.Instances, so the keys are expected to come from that model.
        /// </summary>
        private readonly Dictionary<IPersistEntity, double> _parkingSpacesModel;
        /// <summary>
        /// Also supplies TotalCategories, which is read again on every category expansion and
        /// selection.
        /// </summary>
        private ParkingData _parkingData;

        /// <summary>
        /// Filled only in the constructor, so later changes to CoverageRates do not reach the tree;
        /// BuildChildren hands these same list objects to the view.
        /// </summary>
        private List<IfcTreeNodeData> _coveredTreeNodeData;
        private List<IfcTreeNodeData> _uncoveredTreeNodeData;
        private List<IfcTreeNodeData> _partialyCoveredTreeNodeData;
        /// <summary>
        /// SetParkingsByType skips its loop for Categories, so this list holds no nodes; category
        /// nodes are built on demand in BuildChildren.
        /// </summary>
        private List<IfcTreeNodeData> _parkingSpacesByCategory;

        /// <summary>
        /// Coverage rates are compared against these bounds; a rate of exactly 0.1 or exactly 0.9
        /// counts as partly covered.
        /// </summary>
        private readonly double _minCoverageThreshold = 0.1;
        private readonly double _maxCoverageThreshold = 0.9;
      
        public IfcTreeParkingModel(IModel ifcModel, object custom)
        {
            _ifcModel = ifcModel;
            // The cast throws if custom is not a ParkingData.
            _parkingData = (ParkingData)custom;
            _parkingSpacesModel = _parkingData.CoverageRates;

            // _ifcModel and _parkingSpacesModel must be assigned before these calls, since
            // SetParkingsByType iterates the one and looks up instances in the other.
            _uncoveredTreeNodeData = SetParkingsByType(ParkingType.Uncovered);
            _coveredTreeNodeData = SetParkingsByType(ParkingType.Covered);
            _partialyCoveredTreeNodeData = SetParkingsByType(ParkingType.PartialyCovered);
            _parkingSpacesByCategory = SetParkingsByType(ParkingType.Categories);
        }

        #region Methods
        public override void InitialState(TreeViewAdv tree)
        {
            tree.CollapseAll();
            TreeNodeExpand(tree.Root, 0, 2);
        }
        /// <summary>
        /// Counts only spaces in the three coverage groups; e.g. rates 0.05, 0.5 and 0.95 give 1 +
        /// 1 + 1 = 3. A NaN rate fails every comparison, so it falls in no group and is not
        /// counted.
        /// </summary>
        public override int GetTotal()
        {
            // Sum of the three coverage groups.
            return _uncoveredTreeNodeData.Count + _coveredTreeNodeData.Count + _partialyCoveredTreeNodeData.Count;
        }

        public override IEnumerable GetChildren(TreePath treePath)
        {
            var treeData = new List<IfcTreeNodeData>();

            // The empty path is the root; each coverage group node shows its space count in
            // IfcName and has children only when that count is above zero.
            if (treePath.IsEmpty())
            {
                if (_parkingSpacesModel != null)
                {
                    // _nodeId++ hands the current value to this node and then advances it, so
                    // every node built here, on every call, gets a new id.
                    treeData.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcType = "Descobertas",
                        IfcName = _uncoveredTreeNodeData.Count().ToString(),
                        HasChildren = _uncoveredTreeNodeData.Count() > 0,
                        Custom = ParkingType.Uncovered
                    });

                    treeData.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcType = "Cobertas",
                        IfcName = _coveredTreeNodeData.Count().ToString(),
                        HasChildren = _coveredTreeNodeData.Count() > 0,
                        Custom = ParkingType.Covered
                    });

                    treeData.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcType = "Parcialmente Cobertas",
                        IfcName = _partialyCoveredTreeNodeData.Count().ToString(),
                        HasChildren = _partialyCoveredTreeNodeData.Count() > 0,
                        Custom = ParkingType.PartialyCovered
                    });

                    // The category parent is marked HasChildren unconditionally because
                    // BuildChildren always adds at least the ride-vehicle subgroup under it.
                    if (_parkingData.TotalCategories.Count > 0)
                    {
                        treeData.Add(new IfcTreeNodeData(_nodeId++)
                        {
                            IfcType = "Categorias",
                            IfcName = "",
                            HasChildren = true,
                            Custom = ParkingType.Categories
                        });
                    }
                }
            }
            else
            {
                // Only the last node of the path decides which children are built.
                var nodeData = (IfcTreeNodeData) treePath.FullPath.Last();
                BuildChildren(nodeData, ref treeData);
            }

            return treeData;
        }

        /// <summary>
        /// For a coverage group, items is replaced with the kept list itself rather than a copy;
        /// for the category parent and the ride-vehicle subgroup, new leaf nodes are appended. A
        /// node with an IfcObject or IfcParentObject, or with no Custom, gets no children.
        /// </summary>
        private void BuildChildren(IfcTreeNodeData nodeData, ref List<IfcTreeNodeData> items)
        {
            if (nodeData.IfcObject == null && nodeData.IfcParentObject == null && nodeData.Custom != null)
            {
                ParkingType parkingType;
                switch (nodeData.Custom)
                {
                    case ParkingType pt:
                        parkingType = pt;

                        if (parkingType == ParkingType.Uncovered)
                        {
                            items = _uncoveredTreeNodeData;
                        }

                        if (parkingType == ParkingType.Covered)
                        {
                            items = _coveredTreeNodeData;
                        }

                        if (parkingType == ParkingType.PartialyCovered)
                        {
                            items = _partialyCoveredTreeNodeData;
                        }

                        if (parkingType == ParkingType.Categories)
                        {
                            // Categories not flagged CalculatedRideVehicle are listed here, and
                            // flagged ones go under the subgroup added below. Each leaf's Custom
                            // holds the category Id, which GetTreeNodeRelatedProducts uses as a
                            // TotalCategories key when it is a string.
                            foreach (var category in _parkingData.TotalCategories)
                            {
                                //if category vehicles ignore for calculate ride vehicles
                                if (category.Value.CalculatedRideVehicle == false)
                                {
                                    items.Add(new IfcTreeNodeData(_nodeId++)
                                    {
                                        IfcType = category.Value.Alias, 
                                        IfcName = category.Value.Spaces.Count().ToString(),
                                        HasChildren = false,
                                        Custom = category.Value.Id
                                    });
                                }
                            }

                            // This subgroup is added even when no category is flagged; its string
                            // Custom sends its own expansion to the string case below.
                            items.Add(new IfcTreeNodeData(_nodeId++)
                            {
                                IfcType = "Enquadramento para veículos de passeio", IfcName = "",
                                HasChildren = true, Custom = "hideVehiclesCategory"
                            });
                            return;
                        }

                        break;
                    case string stringCustom:
                        if (stringCustom == "hideVehiclesCategory")
                        {
                            foreach (var category in _parkingData.TotalCategories)
                            {
                                if (category.Value.CalculatedRideVehicle == true)
                                {
                                    items.Add(new IfcTreeNodeData(_nodeId++)
                                    {
                                        IfcType = category.Value.Alias, 
                                        IfcName = category.Value.Spaces.Count().ToString(),
                                        HasChildren = false, 
                                        Custom = category.Value.Id
                                    });
                                }
                            }
                        }

                        break;
                }

                return;
            }
        }

        /// <summary>
        /// Builds fresh nodes for spaces whose rate falls in the band for type; e.g. 0.05 is
        /// uncovered, 0.9 is partly covered and 0.91 is covered. For Categories, the loop is
        /// skipped and an empty list is returned.
        /// </summary>
        private List<IfcTreeNodeData> SetParkingsByType(ParkingType type)
        {
            var parkingSpacesOfType = new List<IfcTreeNodeData>();

            if (type != ParkingType.Categories)
            {
                foreach (var parking in _parkingSpacesModel)
                {
                    var exists = false;

                    switch (type)
                    {
                        case ParkingType.Covered:
                            exists = parking.Value > _maxCoverageThreshold;
                            break;
                        case ParkingType.Uncovered:
                            exists = parking.Value < _minCoverageThreshold;
                            break;
                        case ParkingType.PartialyCovered:
                            exists = parking.Value <= _maxCoverageThreshold && parking.Value >= _minCoverageThreshold;
                            break;
                    }

                    if (exists)
                    {
                        // The entity is fetched from _ifcModel by its label and cast to
                        // IIfcObject; the cast throws if that instance is not one.
                        var ifcObject = (IIfcObject) _ifcModel.Instances[parking.Key.EntityLabel];
                        var item = GetTreeNodeData(ifcObject, null, ifcObject.ExpressType, false);
                        // Custom is set to the group as well, but BuildChildren ignores it because
                        // the node has an IfcObject.
                        item.Custom = type;

                        parkingSpacesOfType.Add(item);
                    }
                }
            }

            return parkingSpacesOfType;
        }

        public override TreeNodeAdv GetOrLoadTreeNode(TreeViewAdv tree, IIfcObject ifcObject)
        {
            // FirstOrDefault yields null when no node data matches the product, and that null is
            // what FindNodeByTag receives.
            return tree.FindNodeByTag(GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault());
        }

        /// <summary>
        /// The array is cached on the node data, so the first call fixes the answer for that node.
        /// </summary>
        public override IIfcProduct[] GetTreeNodeRelatedProducts(TreeNodeAdv treeNode)
        {
            var nodeData = (IfcTreeNodeData) treeNode.Tag;
            if (nodeData.IfcRelatedProductsCache != null) return nodeData.IfcRelatedProductsCache;
            var cRelated = new List<IIfcProduct>();

            // A node with no object, no parent and no Custom selects every space in the coverage
            // map.
            if (nodeData.IfcObject == null && nodeData.IfcParentObject == null && nodeData.Custom == null)
            {
                foreach (var row in _parkingSpacesModel)
                {
                    cRelated.Add((IIfcProduct) _ifcModel.Instances[row.Key.EntityLabel]);
                }
            }
            else if (nodeData.IfcObject != null)
            {
                // A single space node selects only itself; this check comes before Custom, so the
                // group value set on space nodes has no effect here.
                cRelated.Add((IIfcProduct) nodeData.IfcObject);
            }
            else if (nodeData.Custom != null)
            {
                var nodeList = new List<IfcTreeNodeData>();

                switch (nodeData.Custom)
                {
                    case ParkingType pt:

                        switch (pt)
                        {
                            case ParkingType.Uncovered:
                                nodeList = _uncoveredTreeNodeData;
                                break;
                            case ParkingType.Covered:
                                nodeList = _coveredTreeNodeData;
                                break;
                            case ParkingType.PartialyCovered:
                                nodeList = _partialyCoveredTreeNodeData;
                                break;
                            case ParkingType.Categories:
                                // This list is always empty, so the Categories node selects the
                                // spaces of every category from TotalCategories.
                                nodeList = _parkingSpacesByCategory;
                                // Distinct keeps a space that appears under several categories
                                // only once.
                                cRelated.AddRange(_parkingData.TotalCategories.Values.SelectMany(c => c.Spaces.Keys).Distinct());
                                break;
                        }

                        break;
                }

                // case is category node - search spaces
                if (nodeData.Custom is string category)
                {
                    // An Id missing from TotalCategories adds nothing; the ride-vehicle subgroup's
                    // string also reaches this check and adds spaces only if TotalCategories has
                    // it as a key.
                    if (_parkingData.TotalCategories.ContainsKey(category))
                    {
                        foreach (var space in _parkingData.TotalCategories[category].Spaces.Keys)
                        {
                            cRelated.Add(space);
                        }
                    }
                }

                //for node previous nodes get spaces - uncovered, covered, partialyCovered
                foreach (var element in nodeList)
                {
                    if (element.IfcObject != null)
                    {
                        cRelated.Add((IIfcProduct) element.IfcObject);
                    }
                }
            }

            nodeData.IfcRelatedProductsCache = cRelated.ToArray();
            return nodeData.IfcRelatedProductsCache;
        }

        /// <summary>
        /// Categories marks the category parent node rather than a coverage band; only the other
        /// three are tested against rates and summed by GetTotal.
        /// </summary>
        private enum ParkingType
        {
            Uncovered,
            Covered,
            PartialyCovered,
            Categories
        }

        #endregion
    }

}
