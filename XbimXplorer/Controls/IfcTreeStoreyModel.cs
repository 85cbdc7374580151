/*
 * Supplies a tree view with a per-storey breakdown of a building model: storeys at the root, then
 * each storey's areas, exception elements, unit groups, and parking spaces grouped by roof
 * coverage and by category. Storey data, per-space coverage rates and per-storey parking
 * categories arrive precomputed through the constructor argument. The model itself is only read to
 * resolve entities by label and to find a storey's spaces and units. GetChildren is called as
 * nodes open and passes each parent to BuildChildren, which decides what to create from the
 * runtime type of the parent's Custom value. GetTreeNodeRelatedProducts reads the same Custom
 * values back to list the products a selected node stands for, and caches that list on the node.
 */
using Aga.Controls.Tree;
using Zalvavio.Bim;
using static Zalvavio.Bim.XbimExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using Xbim.Presentation;
using static Xbim.Presentation.DrawingControlGlobalCaches;

namespace XbimXplorer.Controls
{
    class IfcTreeStoreyModel : IIfcTreeModel
    {
        /// <summary>
        /// Entity labels are resolved against this model, and it must be an IfcStore whenever a
        /// storey is expanded, because the unit lookup casts it.
        /// </summary>
        IModel _ifcModel;
        /// <summary>
        /// Storeys keyed by their entity. Key order sets the order of the root rows, and the key
        /// set decides which expanded nodes get the storey summary.
        /// </summary>
        Dictionary<IPersistEntity, StoreyDataItem> _storeysModel;
        /// <summary>
        /// Coverage rate per parking space entity, sorted into bands by the two thresholds below.
        /// </summary>
        Dictionary<IPersistEntity, double> _parkingSpacesModel;
        /// <summary>
        /// Parking categories per storey, each keyed by a string. A storey missing here gets an
        /// empty category dictionary when it is expanded.
        /// </summary>
        Dictionary<IPersistEntity, Dictionary<string, ParkingDataItem>> _categoriesByStorey;
        /// <summary>
        /// Lower and upper bounds of the partial-coverage band used by SetParkingsByType.
        /// </summary>
        private readonly double _minCoverageThreshold = 0.1;
        private readonly double _maxCoverageThreshold = 0.9;

        public IfcTreeStoreyModel(IModel ifcModel, object custom)
        {
            // The custom argument must be an IfcTreeStoreyParkingArgs, or the cast throws. The
            // three dictionaries are kept by reference, so later changes to them show in nodes
            // built afterwards.
            var data = (IfcTreeStoreyParkingArgs)custom;
            _ifcModel = ifcModel;
            _storeysModel = data.StoreyData;
            _parkingSpacesModel = data.ParkingData.CoverageRates;
            _categoriesByStorey = data.ParkingData.CategoriesByStorey;
        }

        public override void InitialState(TreeViewAdv tree)
        {
            // Collapsing first leaves open only the levels that the following TreeNodeExpand call
            // opens, whatever the user had expanded before.
            tree.CollapseAll();
            TreeNodeExpand(tree.Root, 0, 2);
        }

        /// <summary>
        /// Counts storeys only, not the rows beneath them.
        /// </summary>
        public override int GetTotal() => _storeysModel.Count;

        public override System.Collections.IEnumerable GetChildren(TreePath treePath)
        {
            var nodes = new List<IfcTreeNodeData>();
            // An empty path means the root level is requested, which holds one row per storey in
            // dictionary order.
            if (treePath.IsEmpty())
            {
                foreach (var storey in _storeysModel)
                {
                    var buildingStorey = storey.Value.Storey;
                    var nodeData = GetTreeNodeData(buildingStorey, null, buildingStorey.ExpressType, true);
                    // Moves the text that GetTreeNodeData put in the name column into the type
                    // column and blanks the name, so each storey row shows a single label.
                    nodeData.IfcType = nodeData.IfcName;
                    nodeData.IfcName = "";
                    nodes.Add(nodeData);
                }
            }
            else
            {
                // The last element of the path is the node being expanded. Its data was created by
                // an earlier call to this method.
                var parentNodeData = (IfcTreeNodeData)treePath.FullPath.Last();
                BuildChildren(parentNodeData, nodes);
            }

            return nodes;
        }

        private void BuildChildren(IfcTreeNodeData nodeData, List<IfcTreeNodeData> items)
        {
            IIfcObject ifcObject = nodeData.IfcObject;
            // This is a separate if, not part of the chain below, so after the group rows are
            // added the node is still tested against the other branches.
            if (nodeData.Custom != null && nodeData.Custom is List<GroupStruct>)
            {
                foreach (var group in (List<GroupStruct>)nodeData.Custom)
                {
                    // Each group becomes a leaf showing its formatted type and its count. The
                    // GroupStruct is kept so that GetTreeNodeRelatedProducts can resolve its
                    // instances.
                    items.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcType = FormatUIText(group.typeGroup, true),
                        IfcName = group.countTypes.ToString(),
                        Custom = group,
                        IfcParentObject = ifcObject,
                        HasChildren = false
                    });
                }
            }
            if (nodeData.Custom != null && nodeData.Custom is ParkingChildren)
            {
                var parkingChildren = (ParkingChildren)nodeData.Custom;

                #region Uncivered parkings

                // All three coverage leaves carry the same ParkingChildren.
                // GetTreeNodeRelatedProducts tells them apart only by the IfcType label, so these
                // labels must match the strings compared there.
                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcType = "Descobertas",
                    IfcName = parkingChildren.UncoveredListSpace == null ? "0" : parkingChildren.UncoveredListSpace.Count.ToString(),
                    HasChildren = false,
                    IfcParentObject = ifcObject,
                    Custom = parkingChildren
                });

                #endregion

                

                #region Civered parkings

                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcType = "Cobertas",
                    IfcName = parkingChildren.CoveredListSpace == null ? "0" : parkingChildren.CoveredListSpace.Count.ToString(),
                    HasChildren = false,
                    IfcParentObject = ifcObject,
                    Custom = parkingChildren
                });

                #endregion

                #region Partialy covered parkings

                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcType = "Parcialmente Cobertas",
                    IfcName = parkingChildren.PartialyCoveredListSpace == null ? "0" : parkingChildren.PartialyCoveredListSpace.Count.ToString(),
                    HasChildren = false,
                    IfcParentObject = ifcObject,
                    Custom = parkingChildren
                });

                #endregion

                // StoreyCategories is not null when the ParkingChildren comes from the storey
                // branch below, which substitutes an empty dictionary. The Categories row is left
                // out when the storey has no category.
                if (parkingChildren.StoreyCategories.Count > 0)
                {
                    #region Categories

                    items.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcType = "Categorias",
                        IfcName = "",
                        HasChildren = true,
                        Custom = parkingChildren.StoreyCategories
                    });

                    #endregion
                }

            }
            else if(nodeData.Custom != null && nodeData.Custom is Dictionary<string, ParkingDataItem>)
            {
                // One dictionary feeds two levels. The Categories row lists entries whose
                // CalculatedRideVehicle is false and then appends a row for the rest; that row
                // carries the same dictionary and is recognised only by its label.
                var categoriesByStorey = (nodeData.Custom as Dictionary<string, ParkingDataItem>);

                // The comparison is exact, so this text must stay identical to the IfcType given
                // to the row added below.
                if (nodeData.IfcType == "Enquadramento para veículos de passeio")
                {
                    foreach (var catgoryItem in categoriesByStorey)
                    {
                        if (catgoryItem.Value.CalculatedRideVehicle)
                        {
                            items.Add(new IfcTreeNodeData(_nodeId++)
                            {
                                IfcType = catgoryItem.Value.Alias,
                                IfcName = (catgoryItem.Value.Spaces.Count()).ToString(),
                                HasChildren = false,
                                Custom = catgoryItem.Value.Spaces
                            });
                        }
                    }
                }
                else
                {
                    foreach (var catgoryItem in categoriesByStorey)
                    {
                        if (!catgoryItem.Value.CalculatedRideVehicle)
                        {
                            items.Add(new IfcTreeNodeData(_nodeId++)
                            {
                                IfcType = catgoryItem.Value.Alias,
                                IfcName = (catgoryItem.Value.Spaces.Count()).ToString(),
                                HasChildren = false,
                                Custom = catgoryItem.Value.Spaces
                            });
                        }
                    }

                    // Added even when no category has CalculatedRideVehicle set, in which case
                    // expanding it yields no rows.
                    items.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcType = "Enquadramento para veículos de passeio",
                        IfcName = "",
                        HasChildren = true,
                        Custom = categoriesByStorey
                    });
                }

                
            }else if(nodeData.Custom != null && nodeData.Custom is Dictionary<string,List<IIfcSpace>>)
            {
                // One row per key, showing the size of its list, and expandable only when that
                // list holds spaces.
                var parkingSpacesBytype = nodeData.Custom as Dictionary<string, List<IIfcSpace>>;

                foreach(var parkingSpacebyType in parkingSpacesBytype)
                {
                    items.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcParentObject = ifcObject,
                        IfcType = parkingSpacebyType.Key,
                        IfcName = parkingSpacebyType.Value.Count.ToString(),
                        Custom = parkingSpacebyType.Value,
                        HasChildren = parkingSpacebyType.Value.Count > 0,
                    });
                }
            }
            else if(nodeData.Custom != null && nodeData.Custom is List<IIfcSpace>)
            {
                var parkingSpaces = nodeData.Custom as List<IIfcSpace>;

                foreach (var parkingSpace in parkingSpaces)
                {
                    // Space leaves set IfcObject, so selecting one resolves to that space alone.
                    items.Add(new IfcTreeNodeData(_nodeId++)
                    {
                        IfcParentObject = ifcObject,
                        IfcObject = parkingSpace,
                        IfcType = parkingSpace.ExpressType.Name,
                        IfcName = ""
                    });
                }
            }
            else if (ifcObject != null && _storeysModel.ContainsKey(ifcObject))
            {
                // Storey branch, reached only when the node's IfcObject is a key of the storey
                // dictionary. It builds a fresh ParkingChildren and five summary rows every time
                // the storey is expanded.
                var parkingChildren = new ParkingChildren();

                var StoreyData = _storeysModel[ifcObject];

                #region Built Area

                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcParentObject = ifcObject,
                    IfcType = "Área Construída",
                    IfcName = FormatValue(StoreyData.BuiltArea)
                });

                #endregion

                #region Projected Area

                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcParentObject = ifcObject,
                    IfcType = "Área Projetada",
                    IfcName = FormatValue(StoreyData.ProjectedArea)
                });

                #endregion

                #region Excepctions elements

                // Counts elements across all groups of the exception projection. For example,
                // groups of 2 and 3 elements show 5.
                var exceptionsCount = StoreyData.ExceptionProjection.items.SelectMany(x => x.Value).Count();
                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcParentObject = ifcObject,
                    IfcName = exceptionsCount.ToString(),
                    IfcType = "Elementos de Exceção",
                    HasChildren = exceptionsCount > 0,
                    Custom = StoreyData.ExceptionProjection.items
                });
                
                #endregion

                #region Residencial Units

                // Requires the model to be an IfcStore and the object to be a building storey, or
                // a cast throws.
                var residence = XbimExtensions.GetStoreyResidence((IfcStore)_ifcModel, (IIfcBuildingStorey)ifcObject);

                // Shows the total of countTypes over all groups. For example, groups of 4 and 6
                // show 10.
                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcParentObject = ifcObject,
                    IfcName = residence.listGroup.Sum(l => l.countTypes).ToString(),
                    IfcType = "Unidades",
                    HasChildren = true,
                    Custom = residence.listGroup
                });

                #endregion

                #region Parakings

                // Each call rescans the storey's spaces and the whole coverage dictionary. The
                // lists returned are never null.
                parkingChildren.UncoveredListSpace = SetParkingsByType(ParkingType.Uncoveraged, ifcObject.EntityLabel);
                parkingChildren.CoveredListSpace = SetParkingsByType(ParkingType.Coveraged, ifcObject.EntityLabel);
                parkingChildren.PartialyCoveredListSpace = SetParkingsByType(ParkingType.PartialCoveraged, ifcObject.EntityLabel);
                // A storey missing from the category map gets an empty dictionary rather than
                // null.
                parkingChildren.StoreyCategories = _categoriesByStorey.ContainsKey(ifcObject) ? _categoriesByStorey[ifcObject] : new Dictionary<string, ParkingDataItem>();

                // The total is the sum of the three coverage lists.
                var parkingCount = (parkingChildren.UncoveredListSpace != null ? parkingChildren.UncoveredListSpace.Count : 0)
                    + (parkingChildren.CoveredListSpace != null ? parkingChildren.CoveredListSpace.Count : 0)
                    + (parkingChildren.PartialyCoveredListSpace != null ? parkingChildren.PartialyCoveredListSpace.Count : 0);

                // ParkingChildren is a struct, so it is boxed here and each row holds its own
                // copy. The lists and dictionary inside are still shared by reference with the
                // child rows.
                items.Add(new IfcTreeNodeData(_nodeId++)
                {
                    IfcParentObject = ifcObject,
                    IfcType = "Vagas",
                    IfcName = parkingCount.ToString(),
                    HasChildren = true,
                    Custom = parkingChildren
                });

                #endregion
            }
        }

        /// <summary>
        /// Returns the spaces of one storey whose coverage rate falls in the band for the given
        /// type. Below 0.1 is uncovered, above 0.9 is covered, and 0.1 through 0.9 inclusive is
        /// partial. The result is never null, but it is empty when nothing matches.
        /// </summary>
        private List<IIfcSpace> SetParkingsByType(ParkingType type, int storeyEntityLabel)
        {
            var elements = new List<IIfcSpace>();
            // Resolves the storey by its label. The cast fails if that label does not denote a
            // building storey.
            var storey = (IIfcBuildingStorey)_ifcModel.Instances[storeyEntityLabel];
            // When none of the storey's spaces appears as a key in the coverage map, the scan is
            // skipped and an empty list is returned.
            if (storey.Spaces.Where(s => _parkingSpacesModel.Where(w => w.Key == s).Any()).Any())
            {
                foreach (var coverage in _parkingSpacesModel)
                {
                    // Each coverage key is re-resolved by label and cast to IIfcSpace, so every
                    // key must denote a space.
                    var space = (IIfcSpace)_ifcModel.Instances[coverage.Key.EntityLabel];
                    // Membership in the storey is tested by comparing the entity labels as text.
                    if (storey.Spaces.ToList().Where(w => w.EntityLabel.ToString().Equals(space.EntityLabel.ToString())).Any())
                    {
                        // A NaN rate fails every comparison below and lands in none of the three
                        // lists.
                        switch (type)
                        {
                            case ParkingType.Coveraged:
                                {
                                    if (coverage.Value > _maxCoverageThreshold) elements.Add(space);
                                }
                                break;
                            case ParkingType.Uncoveraged:
                                {
                                    if (coverage.Value < _minCoverageThreshold) elements.Add(space);
                                }
                                break;
                            case ParkingType.PartialCoveraged:
                                {
                                    // Both bounds are inclusive. For example, with rates 0.05,
                                    // 0.1, 0.5, 0.9 and 0.95, the uncovered list holds 0.05, the
                                    // partial list holds 0.1, 0.5 and 0.9, and the covered list
                                    // holds 0.95.
                                    if (coverage.Value <= _maxCoverageThreshold && coverage.Value >= _minCoverageThreshold) elements.Add(space);
                                }
                                break;
                        }
                    }
                }
            }

            return elements;
        }

        /// <summary>
        /// Formats an area in square metres through the shared helper.
        /// </summary>
        private string FormatValue(double value) => XbimExtensions.FormatDoubleWithUnits(value, FormatDoubleType.MetterSquares);
        

        public override TreeNodeAdv GetOrLoadTreeNode(TreeViewAdv tree, IIfcObject ifcObject)
        {
            // Finds the tree row whose tag is the first node data that GetTreeNodeDataByIfcProduct
            // returns for the object.
            return tree.FindNodeByTag(GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault());
        }

        public override IIfcProduct[] GetTreeNodeRelatedProducts(TreeNodeAdv treeNode)
        {
            var nodeData = (IfcTreeNodeData)treeNode.Tag;
            // The array is cached after the first call, even when it is empty, so later changes to
            // the lists in Custom are not reflected.
            if (nodeData.IfcRelatedProductsCache != null)
            {
                return nodeData.IfcRelatedProductsCache;
            }

            var items = new List<IIfcProduct>();
            // The order of the checks matters. Typed Custom values are tested before IfcObject,
            // and IfcObject is tested before ParkingChildren and the exception dictionary.
            if (nodeData.Custom != null && nodeData.Custom is Dictionary<string, List<IIfcSpace>>)
            {
                foreach (var parkingElements in nodeData.Custom as Dictionary<string, List<IIfcSpace>>)
                {
                    items.AddRange(parkingElements.Value.Select(x=>(IIfcProduct)x).ToList());
                }
            }
            else if(nodeData.Custom != null && nodeData.Custom is List<IIfcSpace>)
            {
                items = (nodeData.Custom as List<IIfcSpace>).Select(x => (IIfcProduct)x).ToList();
            }
            else if (nodeData.Custom != null && nodeData.Custom is XbimExtensions.GroupStruct)
            {
                var element = (XbimExtensions.GroupStruct)nodeData.Custom;
                if (element.typesInstances != null)
                {
                    // The foreach with an explicit element type casts each instance to IIfcGroup.
                    foreach (IIfcGroup group in element.typesInstances)
                        items.AddRange(ObjectRepository.GetListProductsByGroup(group));
                }
            }
            else if (nodeData.Custom != null && nodeData.Custom is List<XbimExtensions.GroupStruct>)
            {
                // Each group's typesInstances is taken whole and handed to the lookup for a list
                // of groups.
                var groupListGroups = ((List<XbimExtensions.GroupStruct>)nodeData.Custom).Select(s => s.typesInstances).ToList();
                foreach (List<IIfcGroup> groups in groupListGroups)
                {
                    items.AddRange(ObjectRepository.GetListProductsByGroups(groups));
                }
            }
            else if (nodeData.IfcObject != null)
            {
                items.Add((IIfcProduct)nodeData.IfcObject);
            }
            else if (nodeData.Custom != null && nodeData.Custom is ParkingChildren)
            {
                var parkingChildren = (ParkingChildren)nodeData.Custom;
                // The Vagas row gathers all three lists in covered, uncovered, partial order,
                // while each coverage leaf takes only its own list.
                if(nodeData.IfcType.Equals("Cobertas") || nodeData.IfcType.Equals("Vagas"))
                    items.AddRange(parkingChildren.CoveredListSpace.ToList());
                if(nodeData.IfcType.Equals("Descobertas") || nodeData.IfcType.Equals("Vagas"))
                    items.AddRange(parkingChildren.UncoveredListSpace.ToList());
                if (nodeData.IfcType.Equals("Parcialmente Cobertas") || nodeData.IfcType.Equals("Vagas"))
                    items.AddRange(parkingChildren.PartialyCoveredListSpace.ToList());
                
            }else if(nodeData.Custom != null && nodeData.Custom is Dictionary<IIfcSpace,Size>)
            {
                // In the exception dictionary the spaces are the keys, and only the keys are
                // returned.
                var exceptions = nodeData.Custom as Dictionary<IIfcSpace, Size>;
                items.AddRange(exceptions.Keys.Select(x => (IIfcProduct)x).ToList());
            }

            nodeData.IfcRelatedProductsCache = items.ToArray();
            return nodeData.IfcRelatedProductsCache;
        }

        /// <summary>
        /// Holds one storey's coverage lists and category dictionary, shared between the parking
        /// summary row and its child rows.
        /// </summary>
        public struct ParkingChildren
        {
            public List<IIfcSpace> UncoveredListSpace;
            public List<IIfcSpace> CoveredListSpace;
            public List<IIfcSpace> PartialyCoveredListSpace;

            public Dictionary<string, ParkingDataItem> StoreyCategories;
        }

        /// <summary>
        /// The three coverage bands that SetParkingsByType sorts spaces into.
        /// </summary>
        private enum ParkingType
        {
            Uncoveraged,
            Coveraged,
            PartialCoveraged
        }
    }
}
