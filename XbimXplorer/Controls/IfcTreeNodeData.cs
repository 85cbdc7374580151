/*
 * Holds per-node tree state: an IFC object and its parent object, its express type, cached related
 * products, display strings, and render and has-children flags.
 */
using Xbim.Common.Metadata;
using Xbim.Ifc4.Interfaces;

namespace XbimXplorer.Controls
{
    internal class IfcTreeNodeData
    {
        public int Id;
        public IIfcObject IfcObject;
        public IIfcObject IfcParentObject;
        public ExpressType IfcExpressType;
        public IIfcProduct[] IfcRelatedProductsCache;
        public string IfcLabel;
        public string IfcType;
        public string IfcName;
        public string IfcDescription;

        public bool Render;
        public bool HasChildren;

        public object Custom;

        /// <summary>
        /// Only Id is set here; every other field keeps its default until the caller fills it.
        /// </summary>
        public IfcTreeNodeData(int id)
        {
            Id = id;
        }
    }
}
