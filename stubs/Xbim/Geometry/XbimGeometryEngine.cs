// Stand-in for the xBIM toolkit's Xbim.Geometry.Engine.Interop.XbimGeometryEngine (the wrapper
// around the native geometry engine): builds plain polygon faces and shells for the simple
// shapes the program hands it (polyline sweeps, curve-bounded planes, polyloop face sets).
// Other shapes throw NotSupportedException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Geometry.Engine.Interop
{
    public class XbimGeometryEngine
    {
        /// <summary>The faces swept by a polyline profile along the extrusion, placed by the surface's position; null for other profiles.</summary>
        public IXbimShell CreateShell(IIfcSurfaceOfLinearExtrusion surface)
        {
            var curve = (surface.SweptCurve as IIfcArbitraryOpenProfileDef)?.Curve ?? (surface.SweptCurve as IIfcArbitraryClosedProfileDef)?.OuterCurve;
            if (!(curve is IIfcPolyline polyline)) return null;
            var placement = surface.Position?.ToMatrix3D() ?? XbimMatrix3D.Identity;
            var direction = surface.ExtrudedDirection == null ? new XbimVector3D(0, 0, 1) : new XbimVector3D(surface.ExtrudedDirection.X, surface.ExtrudedDirection.Y, surface.ExtrudedDirection.Z).Normalized();
            var depth = direction * surface.Depth;
            var points = polyline.Points.Select(p => new XbimPoint3D(p.X, p.Y, 0)).ToList();
            var faces = Enumerable.Range(0, points.Count - 1)
                .Select(i => (IXbimFace)new XbimFace(new[] { points[i], points[i + 1], points[i + 1] + depth, points[i] + depth }.Select(placement.Transform)));
            return new XbimShell(faces);
        }

        /// <summary>A shell of the faces of the set; each face is its outer polyloop.</summary>
        public IXbimShell CreateShell(IIfcConnectedFaceSet faceSet) => new XbimShell(faceSet.CfsFaces.Select(CreateFace));

        public IXbimFace CreateFace(IIfcFace face)
        {
            var bound = face.Bounds.OfType<IIfcFaceOuterBound>().FirstOrDefault() ?? face.Bounds.FirstOrDefault();
            if (!(bound?.Bound is IIfcPolyLoop loop))
                throw new NotSupportedException($"Faces are supported with polyloop bounds only (#{face.EntityLabel}).");
            return new XbimFace(loop.Polygon.Select(p => new XbimPoint3D(p.X, p.Y, p.Z)));
        }

        /// <summary>A curve-bounded plane gives its polyline outer boundary in the plane's own coordinates.</summary>
        public IXbimFace CreateFace(IIfcSurface surface)
        {
            if (surface is IIfcCurveBoundedPlane plane && plane.OuterBoundary is IIfcPolyline boundary)
                return new XbimFace(boundary.Points.Select(p => new XbimPoint3D(p.X, p.Y, p.Z)));
            throw new NotSupportedException($"Only curve-bounded planes with polyline boundaries make faces here, not {surface.ExpressType.Name} (#{surface.EntityLabel}).");
        }
    }

    abstract class XbimGeometryObject : IXbimGeometryObject
    {
        public abstract IXbimGeometryObject Transform(XbimMatrix3D matrix3D);
        public IXbimGeometryObject TransformShallow(XbimMatrix3D matrix3D) => Transform(matrix3D);
        public void Dispose() { }
    }

    class XbimWire : XbimGeometryObject, IXbimWire
    {
        public XbimWire(IEnumerable<XbimPoint3D> points) { Points = points.ToList(); }
        public IEnumerable<XbimPoint3D> Points { get; }
        public override IXbimGeometryObject Transform(XbimMatrix3D matrix3D) => new XbimWire(Points.Select(matrix3D.Transform));
    }

    class XbimFace : XbimGeometryObject, IXbimFace
    {
        public XbimFace(IEnumerable<XbimPoint3D> points) { OuterBound = new XbimWire(points); }
        public IXbimWire OuterBound { get; }
        public override IXbimGeometryObject Transform(XbimMatrix3D matrix3D) => new XbimFace(OuterBound.Points.Select(matrix3D.Transform));
    }

    class XbimShell : XbimGeometryObject, IXbimShell, IXbimFaceSet
    {
        readonly List<IXbimFace> _faces;
        public XbimShell(IEnumerable<IXbimFace> faces) { _faces = faces.ToList(); }
        public IXbimFaceSet Faces => this;
        public override IXbimGeometryObject Transform(XbimMatrix3D matrix3D) => new XbimShell(_faces.Select(f => (IXbimFace)f.Transform(matrix3D)));
        public IEnumerator<IXbimFace> GetEnumerator() => _faces.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
