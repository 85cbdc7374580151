// Stand-in for the xBIM toolkit's Xbim.ModelGeometry.Scene.Xbim3DModelContext: triangulates the
// products' extruded area solids with rectangle or polyline profiles, placed by their local
// placements, into the model's geometry store. Other representation items get no mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace Xbim.ModelGeometry.Scene
{
    public class Xbim3DModelContext
    {
        readonly IModel _model;

        public Xbim3DModelContext(IModel model) { _model = model; }

        InMemoryGeometryStore Store => (InMemoryGeometryStore)_model.GeometryStore;

        public IEnumerable<XbimShapeGeometry> ShapeGeometries() => Store.ShapeGeometries;
        public IEnumerable<XbimShapeInstance> ShapeInstances() => Store.ShapeInstances;

        /// <summary>
        /// adjustWcs is ignored here and no coordinate shift is applied, unlike xBIM, which can
        /// move the world coordinate system when the flag is set.
        /// </summary>
        public bool CreateContext(ReportProgressDelegate progDelegate = null, bool adjustWcs = true)
        {
            Store.Clear();
            var products = _model.Instances.OfType<IIfcProduct>().Where(p => p.Representation != null).ToList();
            int label = 0;
            for (int n = 0; n < products.Count; n++)
            {
                var product = products[n];
                var transformation = product.ObjectPlacement?.ToMatrix3D() ?? XbimMatrix3D.Identity;
                foreach (var representation in product.Representation.Representations)
                    foreach (var solid in representation.Items.OfType<IIfcExtrudedAreaSolid>())
                    {
                        var geometry = Triangulate(solid);
                        if (geometry == null) continue;
                        geometry.ShapeLabel = ++label;
                        Store.Add(geometry);
                        Store.Add(new XbimShapeInstance
                        {
                            IfcProductLabel = product.EntityLabel,
                            ShapeGeometryLabel = geometry.ShapeLabel,
                            RepresentationType = product is IIfcFeatureElement ? XbimGeometryRepresentationType.OpeningsAndAdditionsOnly : XbimGeometryRepresentationType.OpeningsAndAdditionsIncluded,
                            BoundingBox = XbimRect3D.FromPoints(geometry.Positions),
                            Transformation = transformation
                        });
                    }
                progDelegate?.Invoke((n + 1) * 100 / products.Count, "Creating geometry");
            }
            return true;
        }

        /// <summary>The profile's outline in its own 2D coordinates, counter-clockwise; null when not supported.</summary>
        internal static List<XbimPoint3D> Outline(IIfcProfileDef profile)
        {
            List<XbimPoint3D> points;
            switch (profile)
            {
                case IIfcRectangleProfileDef rectangle:
                    double x = rectangle.XDim / 2, y = rectangle.YDim / 2;
                    var position = rectangle.Position?.ToMatrix3D() ?? XbimMatrix3D.Identity;
                    points = new[] { (-x, -y), (x, -y), (x, y), (-x, y) }.Select(p => position.Transform(new XbimPoint3D(p.Item1, p.Item2, 0))).ToList();
                    break;
                case IIfcArbitraryClosedProfileDef closed when closed.OuterCurve is IIfcPolyline polyline:
                    points = polyline.Points.Select(p => new XbimPoint3D(p.X, p.Y, 0)).ToList();
                    if (points.Count > 1 && (points[0] - points[points.Count - 1]).Length < 1e-9) points.RemoveAt(points.Count - 1);
                    break;
                default:
                    return null;
            }
            if (points.Count < 3) return null;
            if (SignedArea(points) < 0) points.Reverse();
            return points;
        }

        static double SignedArea(IList<XbimPoint3D> p) => Enumerable.Range(0, p.Count).Sum(i => p[i].X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * p[i].Y) / 2;

        static XbimShapeGeometry Triangulate(IIfcExtrudedAreaSolid solid)
        {
            var outline = solid.SweptArea == null ? null : Outline(solid.SweptArea);
            if (outline == null) return null;
            var placement = solid.Position?.ToMatrix3D() ?? XbimMatrix3D.Identity;
            var direction = solid.ExtrudedDirection == null ? new XbimVector3D(0, 0, 1) : new XbimVector3D(solid.ExtrudedDirection.X, solid.ExtrudedDirection.Y, solid.ExtrudedDirection.Z).Normalized();
            var depth = direction * solid.Depth;
            var geometry = new XbimShapeGeometry();

            void Face(IList<XbimPoint3D> corners, IEnumerable<int> triangles)
            {
                var first = geometry.Positions.Count;
                foreach (var c in corners) geometry.Positions.Add(placement.Transform(c));
                geometry.Indices.AddRange(triangles.Select(i => first + i));
            }

            var upward = depth.Z >= 0;
            var capTriangles = EarClip(outline);
            var flipped = capTriangles.Select((_, k) => capTriangles[k - k % 3 + 2 - k % 3]).ToList();
            Face(outline.Select(p => p + depth).ToList(), upward ? capTriangles : flipped);
            Face(outline, upward ? flipped : capTriangles);
            for (int i = 0; i < outline.Count; i++)
            {
                var a = outline[i]; var b = outline[(i + 1) % outline.Count];
                var side = new[] { a, b, b + depth, a + depth };
                Face(upward ? side : side.Reverse().ToArray(), new[] { 0, 1, 2, 0, 2, 3 });
            }
            return geometry;
        }

        /// <summary>Triangles (index triples) of a counter-clockwise simple polygon.</summary>
        internal static List<int> EarClip(IList<XbimPoint3D> p)
        {
            double Cross(XbimPoint3D a, XbimPoint3D b, XbimPoint3D c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
            var result = new List<int>();
            var open = Enumerable.Range(0, p.Count).ToList();
            while (open.Count > 3)
            {
                int ear = -1;
                for (int i = 0; i < open.Count && ear < 0; i++)
                {
                    int a = open[(i + open.Count - 1) % open.Count], b = open[i], c = open[(i + 1) % open.Count];
                    if (Cross(p[a], p[b], p[c]) <= 0) continue;
                    if (open.Any(k => k != a && k != b && k != c && Cross(p[a], p[b], p[k]) >= 0 && Cross(p[b], p[c], p[k]) >= 0 && Cross(p[c], p[a], p[k]) >= 0)) continue;
                    ear = i;
                }
                if (ear < 0) break;
                result.AddRange(new[] { open[(ear + open.Count - 1) % open.Count], open[ear], open[(ear + 1) % open.Count] });
                open.RemoveAt(ear);
            }
            for (int i = 1; i + 1 < open.Count; i++) result.AddRange(new[] { open[0], open[i], open[i + 1] });
            return result;
        }
    }
}
