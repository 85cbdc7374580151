/*
 * Static extension helpers for an xbim IFC model. They walk spatial, aggregation, property,
 * classification and group relations, and turn space-boundary surfaces into point loops through
 * one shared geometry engine. The two classification searches store the model they are given in
 * Model and collect results in one shared static list, clearing it first. Each call therefore
 * overwrites what the previous one left. Every other method reads only the entities or the model
 * passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;

namespace Zalvavio.Bim
{
    public static class ObjectRepository
    {
        /// <summary>
        /// Replaced by each classification search and checked by IsModelLoaded; the navigation and
        /// geometry methods do not read it.
        /// </summary>
        public static IfcStore Model;
        /// <summary>
        /// To Double 2 decimal
        /// </summary>
        public static double ToDouble2(this string val) => Math.Round(Convert.ToDouble(val, DoubleCulture),2, MidpointRounding.AwayFromZero);

        private static readonly System.Globalization.CultureInfo DoubleCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

        private static List<IIfcSpace> ListSpaceReturn = new List<IIfcSpace>();

        /// <summary>
        /// Shared accumulator for the classification searches, cleared at the start of each search,
        /// so results from an earlier call do not carry over.
        /// </summary>
        private static List<IIfcDefinitionSelect> ListDefinitionSelectReturn = new List<IIfcDefinitionSelect>();

        /// <summary>
        /// One engine instance, created with the class and reused by every ExtractGeometry call.
        /// </summary>
        static Xbim.Geometry.Engine.Interop.XbimGeometryEngine engine = new Xbim.Geometry.Engine.Interop.XbimGeometryEngine();

        private static bool IsModelLoaded()
        {
            // True only when a model has been assigned and it holds at least one entity.
            return (Model != null && Model.Instances.Count > 0);
        }

        public static IIfcSurfaceStyle GetSurfaceStyle(this IIfcRepresentationItem representationItem)
        {
            // If any style assignment exists, the first surface style across all of them is
            // returned. That may be null when only non-surface styles are assigned, and then the
            // boolean operands are not searched.
            if (representationItem.StyledByItem.Any())
                return representationItem.StyledByItem.SelectMany(st => st.Styles.SelectMany(ss => ss.SurfaceStyles)).FirstOrDefault();

            // An unstyled boolean result takes its style from its operands, so CSG trees are
            // searched recursively.
            var boolean = representationItem as IIfcBooleanResult;
            if (boolean == null)
                return null;

            IIfcSurfaceStyle result = null;
            // The first operand is tried first and its style wins, even when the second operand is
            // also styled.
            if (boolean.FirstOperand is IIfcRepresentationItem ifcItem1)
                result = ifcItem1.GetSurfaceStyle();
            if (result != null)
                return result;

            return !(boolean.SecondOperand is IIfcRepresentationItem ifcItem2) ? null : ifcItem2.GetSurfaceStyle();
        }

        /// <summary>
        /// Direct spatial containment is checked first. Otherwise the code climbs one aggregation
        /// level and then reads the containment of that whole. For example, a flight aggregated
        /// into a stair that a storey contains resolves to that storey. Any result that is not a
        /// storey, such as a space or a building, gives null.
        /// </summary>
        public static IIfcBuildingStorey GetStorey(this IIfcProduct product)
        {
            if (product == null)
                return null;
            if (product.IsContainedIn is IIfcBuildingStorey result)
                return result;

            var part = (IIfcObjectDefinition)product;

            //move up the decomposition structure
            List<IIfcRelAggregates> decomposes = part.Decomposes.ToList();
            if (decomposes.Any())
                foreach (IIfcRelAggregates dec in decomposes)
                {
                    // The self-check keeps part from being reset to itself. When there are several
                    // aggregation relations, the last one read decides the parent.
                    if (dec.RelatingObject != part)
                        part = dec.RelatingObject;
                }

            if (product is IIfcElement)
            {
                // The containment read here is that of the aggregate found above, not of the
                // product itself, which had no storey containment.
                List<IIfcRelContainedInSpatialStructure> containedInSpatialStructures = ((IIfcElement)part).ContainedInStructure.ToList();
                if (containedInSpatialStructures.Any())
                    foreach (IIfcRelContainedInSpatialStructure dec in containedInSpatialStructures)
                    {
                        if (dec.RelatingStructure != part)
                            part = dec.RelatingStructure;
                    }
            }

            return part as IIfcBuildingStorey;
        }

        public static IEnumerable<IIfcProduct> GetAllContainedElements(this IIfcBuildingStorey storey)
        {
            var elements = new List<IIfcProduct>();
            // Elements placed directly in the storey come first, in relation order.
            elements.AddRange(storey.ContainsElements.AsParallel().SelectMany(i => i.RelatedElements));
            // Adds the parts of contained elements, one aggregation level deep. Each aggregation
            // relation whose whole is a contained element triggers a full pass over the model's
            // instances to match its parts by entity label, so cost grows with model size. Because
            // the query is parallel, the order of these parts is not fixed.
            elements.AddRange(
                storey.Model.Instances.AsParallel().Where(i => i is IIfcRelAggregates)
                    .Where(i => storey.ContainsElements.SelectMany(e => e.RelatedElements).Any(e => e.EntityLabel == (((IIfcRelAggregates)i).RelatingObject).EntityLabel))
                    .SelectMany(i => storey.Model.Instances.Where(ii =>
                        ((IIfcRelAggregates)i).RelatedObjects.Select(o => o.EntityLabel).Any(l => l == ii.EntityLabel)))
                    .OfType<IIfcProduct>());

            return elements;
        }


        public static IIfcValue GetPropertyValue(this IIfcProduct ifcProduct,
             string propertyName)
        {
            // By objectType or elementType
            IIfcValue result = ifcProduct.IsTypedBy.Select(t => t.RelatingType)
                .SelectMany(t => t.HasPropertySets)
                .OfType<IIfcPropertySet>()
                .SelectMany(p => p.HasProperties).OfType<IIfcProperty>()
                .Select(p => GetProperty(p, propertyName))
                .FirstOrDefault(p => p != null);

            if (result != null)
                return result;

            // By normal properties
            return ifcProduct.IsDefinedBy
                .SelectMany(d => d.RelatingPropertyDefinition.PropertySetDefinitions)
                .OfType<IIfcPropertySet>()
                .SelectMany(p => p.HasProperties)
                .Select(p => GetProperty(p, propertyName))
                .FirstOrDefault(p => p != null);
        }

        public static IIfcValue GetProperty(this IEnumerable<IIfcProperty> ifcPropertySetProperties, string propertyName)
        {
            // Returns the first non-null match in enumeration order, or null when no property
            // matches.
            return ifcPropertySetProperties.Select(property => property.GetProperty(propertyName)).FirstOrDefault(p => p != null);
        }

        public static IIfcValue GetProperty(this IIfcProperty ifcProperty, string propertyName)
        {
            switch (ifcProperty)
            {
                // Complex properties are searched recursively through their nested properties.
                case IIfcComplexProperty property:
                    return property.HasProperties.GetProperty(propertyName);

                case IIfcPropertySingleValue singleValue:
                    // Only single-value properties can match. Enumerated, list, bounded and table
                    // properties fall through to null.
                    if (singleValue.Name == propertyName) return singleValue.NominalValue;
                    break;
            }

            return null;
        }

        public static IEnumerable<IIfcElement> GetBoundaryBuildingElements(this IIfcSpace ifcSpace)
        {
            // Returns null rather than an empty sequence when the space or its boundary collection
            // is null. An element that bounds the space several times appears once per boundary,
            // in no fixed order.
            return ifcSpace?.BoundedBy?
                .AsParallel()
                .Where(b => b.RelatedBuildingElement != null)
                .Select(b => b.RelatedBuildingElement);
        }

        /// <summary>
        /// Returns one point list per face outline. The case order matters because a curve-bounded
        /// plane and a linear extrusion are also IIfcSurface, and the general surface case would
        /// otherwise catch them first.
        /// </summary>
        public static List<List<XbimPoint3D>> ExtractGeometry(IIfcSurfaceOrFaceSurface surface, out bool supportedGeometry)
        {
            supportedGeometry = true;
            switch (surface)
            {
                case IIfcSurfaceOfLinearExtrusion linearExtrusion:
                    List<List<XbimPoint3D>> result = new List<List<XbimPoint3D>>();
                    // All faces of the extruded shell are flattened into a single point list,
                    // unlike the face-based model case, which keeps one list per face. A null
                    // shell leaves the result empty.
                    var shell = engine.CreateShell(linearExtrusion);
                    if (shell != null)
                        result.Add(shell.Faces?.SelectMany(f => f.OuterBound.Points).ToList());

                    IIfcArbitraryOpenProfileDef profile = linearExtrusion.SweptCurve as IIfcArbitraryOpenProfileDef;
                    IIfcTrimmedCurve trimmedCurve = ((profile != null) ? profile.Curve as IIfcTrimmedCurve : null);
                    // supportedGeometry is set to false only for an open profile built on a
                    // trimmed curve. The extracted points are still returned, so callers must
                    // check the flag themselves.
                    if (trimmedCurve != null)
                        supportedGeometry = false;

                    return result;

                case IIfcCurveBoundedPlane curveBoundedPlane:
                    var face = engine.CreateFace(curveBoundedPlane);
                    // The face is moved into the basis plane's placement.
                    var axis = curveBoundedPlane.BasisSurface.Position.ToMatrix3D();
                    face = face.TransformShallow(axis) as IXbimFace;
                    return new List<List<XbimPoint3D>> { face.OuterBound.Points.ToList() };

                case IIfcSurface iFcSurface:
                    var xbimFace = engine.CreateFace(iFcSurface);
                    return new List<List<XbimPoint3D>> { xbimFace.OuterBound.Points.ToList() };

                case IIfcFaceSurface faceSurface:
                    // The face's own surface is converted, not the face topology with its bounds.
                    var xbimFaceSurface = engine.CreateFace(faceSurface.FaceSurface);
                    return new List<List<XbimPoint3D>> { xbimFaceSurface.OuterBound.Points.ToList() };

                case IIfcFaceBasedSurfaceModel surfaceModel:
                    // Only the first connected face set is converted; any further sets in
                    // FbsmFaces are ignored.
                    var xbimFaceBasedSurface = engine.CreateShell(surfaceModel.FbsmFaces.First);
                    return xbimFaceBasedSurface.Faces.Select(f => f.OuterBound.Points.ToList()).ToList();

                default:
                    // Unrecognised surface kinds give an empty list, not null, and keep
                    // supportedGeometry true.
                    return new List<List<XbimPoint3D>>();
            }
        }


        public static List<List<XbimPoint3D>> GetBoundariesGeometries(
            this IIfcSpace ifcSpace,
            IfcPhysicalOrVirtualEnum physicalOrVirtualBoundary = IfcPhysicalOrVirtualEnum.NOTDEFINED)
        {
            // Only boundaries whose physical/virtual flag equals the argument are kept. With the
            // default, that means only boundaries marked NOTDEFINED, not all boundaries. Curve and
            // point connection geometries are dropped by the OfType filter.
            return ifcSpace?.BoundedBy?
                .AsParallel()
                .Where(b => b.PhysicalOrVirtualBoundary == physicalOrVirtualBoundary)
                .Select(b => b.ConnectionGeometry)
                .OfType<IIfcConnectionSurfaceGeometry>()
                .SelectMany(c =>
                {
                    // The support flag from ExtractGeometry is discarded here, so unsupported
                    // extrusion outlines are mixed in with the rest.
                    bool supported;
                    var result = new List<List<XbimPoint3D>>();
                    if (c.SurfaceOnRelatingElement != null)
                        result = ExtractGeometry(c.SurfaceOnRelatingElement, out supported);
                    // Outlines on the related element are appended after those on the relating
                    // element, so one boundary can add two sets of loops.
                    if (c.SurfaceOnRelatedElement != null)
                        result = result.Concat(ExtractGeometry(c.SurfaceOnRelatedElement, out supported)).ToList();
                    return result;
                }
                ).ToList();
        }

        public static XbimPlacementAxes GetLocalPlacementAxes(this IIfcProduct product)
        {
            // A null or non-local placement, such as a grid placement, matches no case and falls
            // through to return null.
            switch (product.ObjectPlacement)
            {
                // The IFC2x3 class is matched explicitly because the IfcLocalPlacement in the next
                // case comes from the IFC4 namespace. P supplies the three axis directions, and
                // the origin is read from the 3D placement's location.
                case Xbim.Ifc2x3.GeometricConstraintResource.IfcLocalPlacement localPlacement2:
                    return new XbimPlacementAxes
                    {
                        X = localPlacement2.RelativePlacement.P[0],
                        Y = localPlacement2.RelativePlacement.P[1],
                        Z = localPlacement2.RelativePlacement.P[2],
                        Origin = new XbimPoint3D(((IIfcAxis2Placement3D)localPlacement2.RelativePlacement).Location.Coordinates[0],
                            ((IIfcAxis2Placement3D)localPlacement2.RelativePlacement).Location.Coordinates[1],
                            ((IIfcAxis2Placement3D)localPlacement2.RelativePlacement).Location.Coordinates[2])
                    };

                case IfcLocalPlacement localPlacement3:
                    return new XbimPlacementAxes
                    {
                        X = localPlacement3.RelativePlacement.P[0],
                        Y = localPlacement3.RelativePlacement.P[1],
                        Z = localPlacement3.RelativePlacement.P[2],
                        Origin = new XbimPoint3D(((IIfcAxis2Placement3D)localPlacement3.RelativePlacement).Location.Coordinates[0],
                        ((IIfcAxis2Placement3D)localPlacement3.RelativePlacement).Location.Coordinates[1],
                        ((IIfcAxis2Placement3D)localPlacement3.RelativePlacement).Location.Coordinates[2])
                    };
            }

            return null;
        }

        /// <summary>
        /// Get elements by classification
        /// </summary>
        public static List<IIfcDefinitionSelect> GetListElementByClassification(string abntClassification, IfcStore model)
        {
            // Wraps the single code in a list, so it filters the same way as the list overload.
            return GetListElementByClassification(new List<string> { abntClassification }, model);
        }

        /// <summary>
        /// Get the classification codes found in the model
        /// </summary>
        public static List<string> GetListElementByClassification_ReturnClassification(List<string> ListABNT, IfcStore model)
        {
            // This also fills the shared object list, but only the codes are returned. A code
            // repeats once for each matching reference, and a reference without one gives null.
            Model = model;
            // Clearing here means the object list from any earlier search is lost as soon as this
            // runs.
            ListDefinitionSelectReturn.Clear();


            List<string> listClassification = new List<string>();
            if (IsModelLoaded())
            {
                var classifications = Model.Instances.OfType<IIfcClassificationReference>();

                // A null or empty code list disables filtering, so every classification reference
                // in the model is reported.
                if (ListABNT != null && ListABNT.Count > 0)
                {
                    // Codes are compared exactly against the identification's underlying string.
                    // References with no identification are excluded whenever a filter is given.
                    classifications = classifications.Where(r => (!String.IsNullOrEmpty(r.Identification?.Value?.ToString())) && ListABNT.Contains(r.Identification.Value.Value.ToString()));
                }

                foreach (var classification in classifications)
                {

                    listClassification.Add(classification.Identification?.Value?.ToString());
                    foreach (var ifcRelAssociatesClassification in classification.ClassificationRefForObjects)
                    {
                        ListDefinitionSelectReturn.AddRange(ifcRelAssociatesClassification.RelatedObjects);
                    }
                }
            }

            return listClassification;
        }

        /// <summary>
        /// Search for various elements with Classification
        /// </summary>
        public static List<IIfcDefinitionSelect> GetListElementByClassification(List<string> ListABNT, IfcStore model)
        {
            // The argument replaces the shared model before IsModelLoaded checks it.
            Model = model;
            ListDefinitionSelectReturn.Clear();
            if (IsModelLoaded())
            {

                var classifications = Model.Instances.OfType<IIfcClassificationReference>();

                // As in the other search, a null or empty list selects every classification
                // reference.
                if (ListABNT != null && ListABNT.Count > 0)
                {
                    classifications = classifications.Where(r => (!String.IsNullOrEmpty(r.Identification?.Value?.ToString())) && ListABNT.Contains(r.Identification.Value.Value.ToString()));
                }

                foreach (var classification in classifications)
                {
                    foreach (var ifcRelAssociatesClassification in classification.ClassificationRefForObjects)
                    {
                        ListDefinitionSelectReturn.AddRange(ifcRelAssociatesClassification.RelatedObjects);
                    }
                }
            }


            // Distinct drops objects reached through several matching references. ToList returns a
            // new list, so a later clear of the shared list does not empty what the caller
            // received.
            return ListDefinitionSelectReturn.Distinct().ToList();
        }

        /// <summary>
        /// Get element classification
        /// </summary>
        public static List<IIfcClassificationReference> GetClassificationByProduct(IIfcProduct product)
        {
            // Associations to a whole classification system rather than to a reference are dropped
            // by the second OfType filter.
            return product.HasAssociations.OfType<IIfcRelAssociatesClassification>().ToList().Select(s => s.RelatingClassification).OfType<IIfcClassificationReference>().ToList();
        }

        /// <summary>
        /// Get Products by List of Groups
        /// </summary>
        public static List<IIfcProduct> GetListProductsByGroups(List<IIfcGroup> groups)
        {
            List<IIfcProduct> productsGroupsReturn = new List<IIfcProduct>();
            // Results are concatenated, so a product in several groups appears once per group.
            groups.ForEach(g =>
            {
                productsGroupsReturn.AddRange(ObjectRepository.GetListProductsByGroup(g));
            });
            return productsGroupsReturn;
        }


        /// <summary>
        /// Get products by group
        /// </summary>
        public static List<IIfcProduct> GetListProductsByGroup(IIfcGroup group)
        {
            // Non-product members such as other groups are filtered out. A group without grouping
            // relations yields an empty list.
            var objects = group.IsGroupedBy != null && group.IsGroupedBy.Select(gb => gb.RelatedObjects.ToList()).Any()
                ? group.IsGroupedBy.Select(r => r.RelatedObjects.OfType<IIfcProduct>().ToList())
                : null;

            List<IIfcProduct> objectReturn = new List<IIfcProduct>();

            objects?.ToList().ForEach(f =>
            {
                objectReturn.AddRange((f));
            });

            return objectReturn;
        }


        /// <summary>
        /// Get walls by groups
        /// </summary>
        public static List<IIfcProduct> GetListWallByGroups(List<IIfcGroup> groups)
        {
            // SingleOrDefault throws when a group has more than one grouping relation. A group
            // without one is skipped.
            List<IIfcRelAssignsToGroup> assignsToGroup = groups.Where(g => g.IsGroupedBy != null).Count() > 0
                ? groups.Select(s => s.IsGroupedBy.SingleOrDefault()).Where(r => r != null).ToList()
                : null;

            // Lists are built only if at least one relation has members; otherwise the result
            // stays empty.
            var objects = assignsToGroup != null && assignsToGroup.Count > 0 && assignsToGroup.Where(g => g.RelatedObjects.Count > 0).Count() > 0
                ? assignsToGroup.Select(g => g.RelatedObjects.ToList()).ToList()
                : null;

            List<IIfcProduct> objectReturn = new List<IIfcProduct>();

            objects?.ForEach(f =>
            {
                // At most one wall is taken per grouping relation: the first IIfcWallStandardCase
                // among its members.
                if (f.OfType<IIfcWallStandardCase>().Any())
                    objectReturn.Add(f.OfType<IIfcWallStandardCase>().First());
            });

            return objectReturn;
        }


        public static List<IIfcProduct> GroupElementByTag(IModel model, IIfcElement element)
        {
            // Scans every element in the model and keeps those with the same runtime type name, an
            // equal tag, and membership as a part of some aggregation. The element itself is
            // included when it meets these tests.
            List<IIfcProduct> objects = model.Instances.OfType<IIfcElement>().Where(a => a.GetType().Name.Equals(element.GetType().Name)).Select(a =>
            {
                if (a.Tag.HasValue)
                    if (a.Tag.Value == element.Tag.GetValueOrDefault())
                        if (a.Decomposes.Any())
                            return a;
                return null;
            }).OfType<IIfcProduct>().ToList();

            // When nothing qualifies, the element alone is returned, so callers always get at
            // least one product.
            if (!objects.Any())
            {
                return new List<IIfcProduct> { element };
            }

            return objects;
        }


        /// <summary>
        /// Value of Multilingual Elements
        /// </summary>
        public static IIfcValue GetMultilinguePropertyValue(IIfcProduct element, string propertyName)
        {
            // A direct lookup is tried first and then, if it finds nothing, one retry with the
            // paired name. For example, "Width" missing retries as "Largura", and "Elevação"
            // retries as "Elevation".
            var valor = element.GetPropertyValue(propertyName);

            if (valor == null)
            {
                if (propertyName == "Largura")
                    propertyName = "Width";
                else if (propertyName == "Width")
                    propertyName = "Largura";
                else if (propertyName == "Comprimento")
                    propertyName = "Length";
                else if (propertyName == "Length")
                    propertyName = "Comprimento";
                else if (propertyName == "Altura")
                    propertyName = "Height";
                else if (propertyName == "Height")
                    propertyName = "Altura";
                else if (propertyName == "Transmissão de luz visual")
                    propertyName = "Visual Light Transmittance";
                else if (propertyName == "Visual Light Transmittance")
                    propertyName = "Transmissão de luz visual";
                else if (propertyName == "Absorção")
                    propertyName = "Absorptance";
                else if (propertyName == "Absorptance")
                    propertyName = "Absorção";
                else if (propertyName == "Restrição de base")
                    propertyName = "Base Level";
                else if (propertyName == "Base Level")
                    propertyName = "Restrição de base";
                else if (propertyName == "Restrição superior")
                    propertyName = "Top Level";
                else if (propertyName == "Top Level")
                    propertyName = "Restrição superior";
                else if (propertyName == "Elevação")
                    propertyName = "Elevation";
                else if (propertyName == "Elevation")
                    propertyName = "Elevação";

                // A name not in the pairing table is retried unchanged, which repeats the first
                // lookup. Null is returned when both names are missing.
                valor = element.GetPropertyValue(propertyName);
            }

            return valor;
        }

    }
}
