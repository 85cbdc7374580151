/*
 * Builds a two-level tree of groups taken from the IFC store by the Residence classification code.
 * The root level lists the classified IIfcGroup instances whose ObjectType is null or empty.
 * Opening one of them lists the IIfcSpace objects it groups, each labelled with its storey name
 * and ordered by storey elevation. Node data comes from the base class's GetTreeNodeData, and the
 * store is the base class's _ifcModel cast to IfcStore.
 */
using Aga.Controls.Tree;
using Zalvavio.Bim;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Metadata;
using Xbim.Ifc4.Interfaces;

namespace XbimXplorer.Controls
{
    class IfcTreeGroupModel : IfcTreeGroupTypedModel
    {
        public IfcTreeGroupModel(Xbim.Common.IModel ifcModel)
            : base(ifcModel)
        {
        }

        /// <summary>
        /// Grouping by ObjectType and summing the group sizes gives the count of every classified
        /// IIfcGroup, including those with a non-empty ObjectType that GetChildren leaves off the
        /// root level.
        /// </summary>
        public override int GetTotal()
        {
            var list= new List<string>();
           
            list.Add(ABNTClassifications.Residence.Code);

            return ObjectRepository.GetListElementByClassification(list, _ifcModel as Xbim.Ifc.IfcStore).OfType<IIfcGroup>().ToList().GroupBy(x => x.ObjectType).Sum(x=> x.Count());
           
        }

        public override IEnumerable GetChildren(TreePath treePath)
        {

            var items = new List<IfcTreeNodeData>();

            if (treePath.IsEmpty()) //ROOT Node
            {
                List<string> list = new List<string>();
               
                    list.Add(ABNTClassifications.Residence.Code);

                var query = ObjectRepository.GetListElementByClassification(list, _ifcModel as Xbim.Ifc.IfcStore).OfType<IIfcGroup>().ToList().Where(x => string.IsNullOrEmpty(x.ObjectType));
                foreach (var item in query)
                {
                   
                    var itemData = GetTreeNodeData(item, null, item.ExpressType,true);

                    itemData.IfcType = itemData.IfcName;
                    // The type text moves into IfcType, and the name slot shows how many objects
                    // the first grouping relation holds, for example "12"; a group with no
                    // grouping relation gets null.
                    itemData.IfcName= item.IsGroupedBy?.FirstOrDefault()?.RelatedObjects.Count().ToString(); 


                    items.Add(itemData);

                }
            }
            else //2nd level Node
            {
                var localRoot = (IIfcGroup)((IfcTreeNodeData)treePath.FullPath.Last()).IfcObject;
                foreach (var assign in localRoot.IsGroupedBy)
                {
                    foreach (var rel in assign.RelatedObjects.OfType<IIfcSpace>())
                    {
                        var itemData = GetTreeNodeData(rel, localRoot, rel.ExpressType, false);
                        // The storey is kept in Custom so the sort below can read its elevation; a
                        // space with no storey keeps its own name.
                        var IfcParentObject = rel.GetIfcObjectStorey();
                        if (IfcParentObject != null)
                        {
                            itemData.IfcName = FormatUIText(IfcParentObject.Name);
                            itemData.Custom = IfcParentObject;
                        }
                        items.Add(itemData);
                    }
                }

                // Highest storey first, and spaces without a storey, or whose storey has no
                // elevation, sort as elevation 0. For example, storeys at 6, 3 and -3 give 6, 3,
                // then spaces without a storey, then -3.
                items = items.OrderByDescending(x => x.Custom is IIfcBuildingStorey storey && storey.Elevation.HasValue ? (double)storey.Elevation.Value : 0).ToList();
               
            }

            return items;
        }

        public override TreeNodeAdv GetOrLoadTreeNode(TreeViewAdv tree, IIfcObject ifcObject)
        {
            // Unlike the structural model, no nodes are expanded before the lookup.
            return tree.FindNodeByTag(GetTreeNodeDataByIfcProduct(ifcObject).FirstOrDefault());
        }
    }
}
