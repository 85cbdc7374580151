/*
 * Holds a placement's three axis vectors and origin point as settable properties, with no
 * computation.
 */
using System.Windows.Media.Media3D;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;

namespace Zalvavio.Bim
{
    public class XbimPlacementAxes
    {
        public XbimVector3D X { get; set; }
        public XbimVector3D Y { get; set; }
        public XbimVector3D Z { get; set; }
        public XbimPoint3D Origin { get; set; }
    }
}
