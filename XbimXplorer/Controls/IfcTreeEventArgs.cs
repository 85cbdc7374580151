/*
 * Carries what a tree node event reports: the node id, its IFC object, related products, and
 * whether a user action raised it.
 */
using Xbim.Ifc4.Interfaces;

namespace XbimXplorer.Controls
{
    public class IfcTreeEventArgs
    {
        public int NodeId;
        public IIfcObject Object;
        public IIfcProduct[] Products;
        public bool IsUserAction;

        /// <summary>
        /// userAction defaults to false, so callers pass true only for user-driven events.
        /// </summary>
        public IfcTreeEventArgs(IIfcProduct[] products, IIfcObject ifcObject, int nodeId, bool userAction = false)
        {
            NodeId = nodeId;
            Object = ifcObject;
            Products = products;
            IsUserAction = userAction;
        }
    }
}
