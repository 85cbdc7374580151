/*
 * Builds the spatial-structure tree of an IFC store on demand for a TreeViewAdv: project roots,
 * then nested spatial structure elements, then per-type nodes listing the elements each spatial
 * element contains. Nodes come in three kinds, told apart by their IfcTreeNodeData: project roots
 * with neither an object nor a parent object, placeholders for a type or for spaces that carry
 * only a parent object, and nodes for a real object. GetChildren handles the project level itself
 * and passes every other node to BuildChildren, which GetTreeNodeRelatedProducts also reuses for
 * nodes never expanded. GetOrLoadTreeNode expands nodes along an object's containment or
 * decomposition chain so its node exists before the lookup.
 */
using Aga.Controls.Tree;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Federation;
using Xbim.Ifc.Extensions;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using Xbim.Presentation;

namespace XbimXplorer.Controls
{
    class IfcTreeStructuralModel : IIfcTreeModel
    {
        Xbim.Ifc.IfcStore _ifcModel;
        DrawingControlGlobalCaches _drawingcontrolCache;

        public IfcTreeStructuralModel(Xbim.Ifc.IfcStore ifcModel, object custom)
        {
            _ifcModel = ifcModel;
            // The custom argument must be a DrawingControlGlobalCaches or null; any other object
            // throws InvalidCastException here.
            _drawingcontrolCache = (DrawingControlGlobalCaches)custom;
        }

        public override void InitialState(TreeViewAdv tree)
        {
            tree.CollapseAll();
            // The same expansion runs again in GetOrLoadTreeNode when a searched object has no
            // node data yet.
            TreeNodeExpand(tree.Root, 0, 4);
        }

        public override int GetTotal()
        {
            // Counts every entity instance in the store, not only the ones shown in the tree.
            return _ifcModel.Instances.Count();
        }

        public override IEnumerable GetChildren(TreePath treePath)
        {
            var items = new List<IfcTreeNodeData>();

            if (treePath.IsEmpty()) //ROOT Node
            {
                // A federation gets one project root per referenced model, each read from that
                // model's own instances.
                if (_ifcModel.IsFederation)
                {
                    foreach (var model in _ifcModel.ReferencedModels)
                    {
                        items.Add(BuildRootNode(model.Model));
                    }
                }
                else
                {
                    items.Add(BuildRootNode(_ifcModel));
                }
            }
            else //2nd level Node
            {
                var localRoot = (IfcTreeNodeData)treePath.FullPath.Last();
                // Only project roots built by BuildRootNode have both references null; their
                // project sits in Custom.
                if (localRoot.IfcObject == null && localRoot.IfcParentObject == null) /***** Level -> IfcSpatialElement/IfcSpace *******/
                {
                    foreach (var element in ((IIfcProject)localRoot.Custom).GetSpatialStructuralElements())
                    {
                        items.Add(GetTreeNodeData(element, null, element.ExpressType, true));
                    }
                }
                else
                {
                    BuildChildren(localRoot, items);
                }
            }

            return items;
        }

        IfcTreeNodeData BuildRootNode(Xbim.Common.IModel model)
        {
            // A model without an IIfcProject leaves project null, and the next line then throws.
            var project = model.Instances.OfType<IIfcProject>().FirstOrDefault();
            var result = GetTreeNodeData(null, null, project.ExpressType, project.Name, project.Description, true, true);
            // A project with entity label 1 reads "# 1".
            result.IfcLabel = "# " + project.EntityLabel.ToString();
            result.Custom = project;

            return result;
        }

        void BuildChildren(IfcTreeNodeData nodeData, List<IfcTreeNodeData> items)
        {
            // A node without an object is a placeholder whose IfcParentObject is its spatial
            // element, and whose IfcExpressType says which children to list.
            if (nodeData.IfcObject == null) //From here we get our Object
            {
                // A spaces placeholder lists the parent's spatial children of exactly that type,
                // so all spaces of the element appear under this one node.
                if (nodeData.IfcExpressType.Name == "IfcSpace")
                {
                    foreach (var element in ((IIfcProduct)nodeData.IfcParentObject).GetSpatialStructuralElements().Where(x => x.ExpressType == nodeData.IfcExpressType))
                    {
                        items.Add(GetTreeNodeData(element, null, element.ExpressType, false));
                    }
                }
                else
                {
                    foreach (var item in ((IIfcSpatialElement)nodeData.IfcParentObject).ContainsElements.SelectMany(container => container.RelatedElements).Where(x => x.ExpressType == nodeData.IfcExpressType))
                    {
                        // A decomposed element is replaced by the parts of all its decomposition
                        // relations; an element split into three parts adds three nodes and none
                        // for itself.
                        if (item.IsDecomposedBy.Count() > 0)
                        {
                            foreach (var decompose in item.IsDecomposedBy)
                            {
                                foreach (var rel in decompose.RelatedObjects)
                                {
                                    items.Add(GetTreeNodeData((IIfcObject)rel, null, rel.ExpressType, false));
                                }
                            }
                        }
                        else
                        {
                            items.Add(GetTreeNodeData(item, null, item.ExpressType, false));
                        }
                    }
                }
            }
            else
            {
                // A spatial element gets one placeholder per distinct type of contained element;
                // contained walls, doors and more walls give two placeholders, each with this
                // object as parent.
                if (nodeData.IfcObject as IIfcSpatialElement != null) // /***** Level "IIfcSpatialElement/IFcSpace" -> expression type variant *******/
                {
                    var IfcSpatialElementTypes = ((IIfcSpatialElement)nodeData.IfcObject).ContainsElements.SelectMany(container => container.RelatedElements).Select(x => x.ExpressType).Distinct();
                    foreach (var type in IfcSpatialElementTypes) //Subset w/o IfcSpace -> SpatialStructuralElement
                    {
                        items.Add(GetTreeNodeData(null, nodeData.IfcObject, type, true));
                    }
                }

                // All spatial children that are spaces collapse into one placeholder, added where
                // the first space is met; other spatial children get one node each. The cast
                // requires the object to be an IIfcProduct.
                var spacePlaceholderAdded = false;
                var product = (IIfcProduct)nodeData.IfcObject;
                foreach (var item in product.GetSpatialStructuralElements())
                {
                    if (item as IIfcSpace != null)
                    {
                        if (spacePlaceholderAdded) continue; //NN Group Space into 1
                        items.Add(GetTreeNodeData(null, product, item.ExpressType, true)); //Placeholder for IIfcSpaces
                        spacePlaceholderAdded = true;
                    }
                    else
                    {
                        items.Add(GetTreeNodeData(item, product, item.ExpressType, true)); //Below IIfcSpatialStuctureElement - Up To StoreyElevation
                    }
                }
            }
        }

        public override TreeNodeAdv GetOrLoadTreeNode(TreeViewAdv tree, IIfcObject ifcObject)
        {
            var searchTag = GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault();
            // Without node data the tree is expanded first, which builds the upper levels, so
            // sites, buildings and storeys can then be looked up directly.
            if (searchTag == null) //Force init if not run
            {
                TreeNodeExpand(tree.Root, 0, 4);
                if (ifcObject is IIfcSite || ifcObject is IIfcBuilding || ifcObject is IIfcBuildingStorey)
                {
                    searchTag = GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault();
                }
                else
                {
                    // Other products sit under a type placeholder of their container, so the
                    // container is found first; the cast throws for an object that is not an
                    // IIfcProduct.
                    IIfcObject ifcObjParent = ((IIfcProduct)ifcObject).IsContainedIn; // /***** This one is kind of tricky since most "children" have multi-parents *******/
                    if (ifcObjParent == null)
                    {
                        // An element that is not contained directly may be part of another product
                        // through its first decomposition relation.
                        var ifcObjDecomposeParent = ((IIfcObjectDefinition)ifcObject).Decomposes.FirstOrDefault();
                        if (ifcObjDecomposeParent != null)
                        {
                            if (ifcObjDecomposeParent.RelatingObject as IIfcProduct != null)
                            {
                                var ifcObjProductParent = (IIfcProduct)ifcObjDecomposeParent.RelatingObject;

                                if (ifcObjProductParent.IsContainedIn != null)
                                {
                                    ifcObjParent = ifcObjProductParent.IsContainedIn;
                                    // When the container's type differs from the product parent's,
                                    // both are loaded recursively so their nodes exist before the
                                    // object is searched again.
                                    if (((IIfcSpatialElement)ifcObjParent).ExpressType != ifcObjProductParent.ExpressType) //Need to go deeper
                                    {
                                        GetOrLoadTreeNode(tree, (IIfcSpatialElement)ifcObjParent); //This will populate its parent with containers and variants
                                        GetOrLoadTreeNode(tree, ifcObjProductParent); //Another try-loop until find parent type
                                        searchTag = GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    // A product parent that is not contained anywhere is itself
                                    // the parent to open.
                                    ifcObjParent = ifcObjProductParent;
                                }
                            }
                        }
                    }
                    if (searchTag == null)
                    {
                        searchTag = GetTreeNodeDataByIfcProduct(ifcObjParent).FirstOrDefault();
                        // Expanding the parent creates its type placeholders, and expanding the
                        // one matching the object's type creates the object's own node.
                        if (searchTag != null) //By-pass type variant nodes to expand accordingly
                        {
                            var searchNode = tree.FindNodeByTag(searchTag);
                            if (searchNode != null)
                            {
                                searchNode.Expand();
                                foreach (var item in searchNode.Children)
                                {
                                    if (((IfcTreeNodeData)item.Tag).IfcExpressType == ifcObject.ExpressType)
                                    {
                                        item.Expand();
                                        searchTag = GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // If every step fails, searchTag is still null when passed to FindNodeByTag.
            return tree.FindNodeByTag(searchTag);
        }

        public override IIfcProduct[] GetTreeNodeRelatedProducts(TreeNodeAdv treeNode)
        {
            var nodeData = (IfcTreeNodeData)treeNode.Tag;
            // The array is stored in the node data, so later calls return it unchanged, even when
            // it is empty.
            if (nodeData.IfcRelatedProductsCache != null)
            {
                return nodeData.IfcRelatedProductsCache;
            }

            var result = new List<IIfcProduct>();
            // A node without an object whose type is IfcProject or IfcBuilding yields an empty
            // array.
            if (nodeData.IfcObject != null)
            {
                result.Add((IIfcProduct)nodeData.IfcObject);
            }
            else if (nodeData.IfcExpressType.Name != "IfcProject" && nodeData.IfcExpressType.Name != "IfcBuilding")
            {
                // An expanded node reads its children's objects; an unexpanded one builds its
                // children in a temporary list, leaving the tree unchanged.
                if (treeNode.IsExpandedOnce)
                {
                    foreach (var child in treeNode.Children)
                    {
                        var childNodeData = (IfcTreeNodeData)child.Tag;
                        if (childNodeData.IfcObject != null)
                        {
                            result.Add((IIfcProduct)childNodeData.IfcObject);
                        }
                    }
                }
                else
                {
                    var items = new List<IfcTreeNodeData>();
                    BuildChildren(nodeData, items);
                    foreach (var item in items)
                    {
                        if (item.IfcObject != null)
                        {
                            result.Add((IIfcProduct)item.IfcObject);
                        }
                    }
                }
            }

            nodeData.IfcRelatedProductsCache = result.ToArray();
            return nodeData.IfcRelatedProductsCache;
        }
    }
}
