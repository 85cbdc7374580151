// Stands in for the presentation library's layer stylers: SurfaceLayerStyler turns the triangulated shapes of a
// model's geometry store into the scene's product meshes (one IfcProductMeshGeometry3D per product, one fragment
// per shape instance, in metres), reporting its progress.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Presentation.LayerStyling
{
    public interface ILayerStyler
    {
        IfcProductsGeometries BuildScene(IModel model, List<Type> exclude);

        IfcProductsGeometries BuildScene(IModel model, XbimMatrix3D modelTransform, List<Type> exclude);
    }

    public interface IProgressiveLayerStyler : ILayerStyler
    {
        event ProgressChangedEventHandler ProgressChanged;
    }

    public class SurfaceLayerStyler : IProgressiveLayerStyler
    {
        public event ProgressChangedEventHandler ProgressChanged;

        public IfcProductsGeometries BuildScene(IModel model, List<Type> exclude)
        {
            return BuildScene(model, XbimModelPositioningCollection.ToMeters(model), exclude);
        }

        /// <summary>
        /// modelTransform takes the model's coordinates to the scene's (metres); excluded product types get no mesh.
        /// Windows are the translucent fragments.
        /// </summary>
        public IfcProductsGeometries BuildScene(IModel model, XbimMatrix3D modelTransform, List<Type> exclude)
        {
            var scene = new IfcProductsGeometries();
            using (var reader = model.GeometryStore.BeginRead())
            {
                var shapesByProduct = reader.ShapeInstances
                    .Where(i => i.RepresentationType == XbimGeometryRepresentationType.OpeningsAndAdditionsIncluded)
                    .GroupBy(i => i.IfcProductLabel).ToList();
                var percentage = -1;
                for (var n = 0; n < shapesByProduct.Count; n++)
                {
                    var product = model.Instances[shapesByProduct[n].Key] as IIfcProduct;
                    if (product == null || (exclude != null && exclude.Any(t => t.IsInstanceOfType(product))))
                        continue;
                    var mesh = new IfcProductMeshGeometry3D(product);
                    foreach (var instance in shapesByProduct[n])
                    {
                        var shape = reader.ShapeGeometry(instance.ShapeGeometryLabel);
                        if (shape == null)
                            continue;
                        var transform = instance.Transformation * modelTransform;
                        var positions = shape.Positions.Select(p => transform.Transform(p)).Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
                        mesh.Fragments.Add(new IfcProductMeshGeometryFragment3D(mesh, product is IIfcWindow, positions, shape.Indices.ToArray()));
                    }
                    scene.Add(mesh);
                    if (100 * (n + 1) / shapesByProduct.Count != percentage)
                    {
                        percentage = 100 * (n + 1) / shapesByProduct.Count;
                        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percentage, "Criando cena 3D"));
                    }
                }
            }
            return scene;
        }
    }
}
