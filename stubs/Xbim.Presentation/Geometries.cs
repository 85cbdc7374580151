// Stands in for the presentation library's scene geometry: the product meshes a layer styler builds from the
// model's geometry store (IfcProductsGeometries, IfcProductMeshGeometry3D — a Zalvavio.SharpDX HoverableGeometryModel3D — and
// its fragments) and the loaded models' positioning.
// Meshes keep their triangles in metres, in model coordinates, for the caches' projections and measures; nothing
// is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;
using Zalvavio.ComputationalGeometry;
using Zalvavio.GraphicsCore;
using Zalvavio.SharpDX;

namespace Xbim.Presentation
{
    /// <summary>
    /// One shape instance of a product: its triangles in metres, its display state and emphasis.
    /// </summary>
    public class IfcProductMeshGeometryFragment3D
    {
        public enum FragmentEmphasis
        {
            ColorOnly
        }

        internal IfcProductMeshGeometryFragment3D(IfcProductMeshGeometry3D mesh, bool isTranslucent, Point3D[] positions, int[] triangleIndices)
        {
            Mesh = mesh;
            IsTranslucent = isTranslucent;
            Positions = positions;
            TriangleIndices = triangleIndices;
            // A plan draws what has an upward face: vertical-only pieces leave nothing to see from above.
            IsBlueprintValidGeometry = Triangles().Any(t => Util3D.ComputeTriangleSurfaceNormal(t[0], t[1], t[2]).Z > 0.01);
        }

        internal IfcProductMeshGeometryFragment3D(IfcProductMeshGeometry3D mesh, IfcProductMeshGeometryFragment3D source)
        {
            Mesh = mesh;
            IsTranslucent = source.IsTranslucent;
            Positions = source.Positions;
            TriangleIndices = source.TriangleIndices;
            IsBlueprintValidGeometry = source.IsBlueprintValidGeometry;
        }

        internal IfcProductMeshGeometry3D Mesh { get; }
        public IEnumerable<IPersistEntity> IfcEntities => Mesh.IfcEntities;
        internal Point3D[] Positions { get; }
        internal int[] TriangleIndices { get; }
        internal bool IsTranslucent { get; }
        internal bool IsSpace => IfcEntities.Any(e => e is IIfcSpace);
        public bool IsBlueprintValidGeometry { get; }
        public bool IsRendering { get; set; } = true;
        internal bool IsSelected { get; set; }
        internal FragmentEmphasis? Emphasis { get; set; }

        public void SetEmphasis(bool emphasis, FragmentEmphasis fragmentEmphasis)
        {
            Emphasis = emphasis ? fragmentEmphasis : (FragmentEmphasis?)null;
        }

        internal IEnumerable<Point3D[]> Triangles()
        {
            for (var i = 0; i + 2 < TriangleIndices.Length; i += 3)
                yield return new[] { Positions[TriangleIndices[i]], Positions[TriangleIndices[i + 1]], Positions[TriangleIndices[i + 2]] };
        }
    }

    /// <summary>
    /// The scene model of one product: its fragments and their measures.
    /// </summary>
    public class IfcProductMeshGeometry3D : HoverableGeometryModel3D
    {
        internal IfcProductMeshGeometry3D(IIfcProduct product)
        {
            IfcEntities = new IPersistEntity[] { product };
            RelatedProductEntityLabel = product.EntityLabel;
        }

        /// <summary>A view's own copy of a scene mesh: the same triangles, its own display state.</summary>
        internal IfcProductMeshGeometry3D(IfcProductMeshGeometry3D source)
        {
            IfcEntities = source.IfcEntities;
            RelatedProductEntityLabel = source.RelatedProductEntityLabel;
            Fragments.AddRange(source.Fragments.Select(f => new IfcProductMeshGeometryFragment3D(this, f)));
        }

        public IEnumerable<IPersistEntity> IfcEntities { get; }
        internal List<IfcProductMeshGeometryFragment3D> Fragments { get; } = new List<IfcProductMeshGeometryFragment3D>();
        internal IEnumerable<Point3D[]> Triangles => Fragments.SelectMany(f => f.Triangles());

        internal Rect3D Bounds => BoundsOf(Fragments);

        internal static Rect3D BoundsOf(IEnumerable<IfcProductMeshGeometryFragment3D> fragments)
        {
            var bounds = Rect3D.Empty;
            foreach (var position in fragments.SelectMany(f => f.Positions))
                bounds.Union(position);
            return bounds;
        }

        /// <summary>
        /// Surface area and volume of the mesh (Util3D), and the area and perimeter of its Z projection
        /// (Projection2D); sizes are those of its bounding box.
        /// </summary>
        public void GetMeasures(out double surfaceArea, out double projectedNetArea, out double projectedGrossArea, out double projectedPerimeter,
            out double volume, out double sizeX, out double sizeY, out double sizeZ)
        {
            surfaceArea = Fragments.Sum(f => Util3D.ComputeMeshSurfaceArea(f.Positions, f.TriangleIndices));
            volume = Fragments.Where(f => f.TriangleIndices.Length > 0)
                .Sum(f => System.Math.Abs(Util3D.ComputeMeshVolume(f.Positions, f.TriangleIndices, 0, f.TriangleIndices.Length - 1)));
            Projection2D.GetProjectionMeasures(DrawingControlGlobalCaches.ProjectZ(Triangles), out projectedNetArea, out projectedGrossArea, out _, out projectedPerimeter, out _);
            var bounds = Bounds;
            sizeX = bounds.IsEmpty ? 0 : bounds.SizeX;
            sizeY = bounds.IsEmpty ? 0 : bounds.SizeY;
            sizeZ = bounds.IsEmpty ? 0 : bounds.SizeZ;
        }
    }

    /// <summary>
    /// The product meshes of a scene.
    /// </summary>
    public class IfcProductsGeometries : List<IfcProductMeshGeometry3D>
    {
        IEnumerable<IfcProductMeshGeometryFragment3D> Fragments => this.SelectMany(m => m.Fragments);

        public int CountAllValues => Fragments.Count();
        public int CountAllIfcSpaceValues => Fragments.Count(f => f.IsSpace);
        public int CountAllTranslucidValues => Fragments.Count(f => !f.IsSpace && f.IsTranslucent);
        public int CountAllNonTranslucidValues => Fragments.Count(f => !f.IsSpace && !f.IsTranslucent);

        public void Add(IfcProductsGeometries geometries)
        {
            AddRange(geometries);
        }
    }

    /// <summary>
    /// Where a loaded model sits: its geometry's envelope in metres and the transform that takes its coordinates
    /// to metres around the scene's centre.
    /// </summary>
    public class XbimModelPositioning
    {
        internal IModel Model { get; set; }
        internal XbimRect3D BoundsInMeters { get; set; }
        public XbimMatrix3D Transform { get; internal set; }
    }

    public class XbimModelPositioningCollection
    {
        private readonly List<XbimModelPositioning> _positions = new List<XbimModelPositioning>();

        public XbimModelPositioning this[IModel model] => _positions.FirstOrDefault(p => p.Model == model);

        internal static XbimMatrix3D ToMeters(IModel model)
        {
            var factor = model.ModelFactors.LengthToMetresConversionFactor;
            return new XbimMatrix3D(factor, 0, 0, 0, 0, factor, 0, 0, 0, 0, factor, 0, 0, 0, 0, 1);
        }

        public void AddModel(IModel model)
        {
            var toMeters = ToMeters(model);
            var bounds = XbimRect3D.Empty;
            using (var reader = model.GeometryStore.BeginRead())
                foreach (var instance in reader.ShapeInstances)
                    bounds.Union(XbimRect3D.TransformBy(instance.BoundingBox, instance.Transformation * toMeters));
            _positions.Add(new XbimModelPositioning { Model = model, BoundsInMeters = bounds, Transform = toMeters });
        }

        public XbimRect3D GetEnvelopeInMeters()
        {
            var envelope = XbimRect3D.Empty;
            foreach (var position in _positions)
                envelope.Union(position.BoundsInMeters);
            return envelope;
        }

        public void SetCenterInMeters(XbimVector3D translation)
        {
            foreach (var position in _positions)
                position.Transform = ToMeters(position.Model) * XbimMatrix3D.CreateTranslation(translation.X, translation.Y, translation.Z);
        }
    }
}
