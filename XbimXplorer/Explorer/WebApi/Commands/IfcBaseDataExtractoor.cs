/*
 * Builds a nested dictionary that describes a loaded IFC model: its schema version, first
 * organization name, site and per-storey plan areas, product counts per type and geometry entity
 * counts. The areas come from the geometry store. UnionExt merges the shape instances of an entity
 * into one transformed bounding box, and the box's X and Y sizes go to the model's area helper. A
 * single read handle on the store serves both the site pass and the storey pass. The counts come
 * straight from the model's instances, and a new 3D context supplies the shape totals.
 */
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Ifc2x3.Interfaces;
using Xbim.ModelGeometry.Scene;
using XbimXplorer.Explorer.WebApi.ModelsExtensions;

namespace XbimXplorer.Explorer.WebApi.Commands
{
    /// <summary>
    /// Static so that UnionExt can be declared as an extension method on sequences of shape
    /// instances.
    /// </summary>
    public static class IfcBaseDataExtractoor
    {
        /// <summary>
        /// Requires a loaded model. Returns version, organization, site area, per-storey data,
        /// product counts and geometry counts.
        /// </summary>
        public static Dictionary<string, object> GetIfcMetaData(XBimExplorerControl uiControl)
        {
            var ifcMetadata = new Dictionary<string, object>();
            ifcMetadata.Add("version", uiControl.Model.IfcSchemaVersion.ToString());

            // Taken in instance order, so with several organizations only the first one found is
            // reported.
            var firstOrganization = uiControl.Model.Instances.OfType<IIfcOrganization>().FirstOrDefault();

            // A model without an organization gives a null organization.
            ifcMetadata.Add("organization", (string)firstOrganization?.Name.Value);

            var firstProject = uiControl.Model.Instances.OfType<IIfcProject>().FirstOrDefault();

            // Matched exactly against ExpressType.Name, so case and spelling must equal the IFC
            // entity names.
            var buildingTypes = new string[] { "IfcBuildingElementProxy", "IfcStair" };

            // The read handle is disposed at the end of this block, so every
            // ShapeInstancesOfEntity call must stay inside it.
            using (var store = uiControl.Model.GeometryStore.BeginRead())
            {
                foreach (var site in uiControl.Model.Instances.OfType<IIfcSite>())
                {
                    var siteBoundingBox = store.ShapeInstancesOfEntity(site.EntityLabel).UnionExt();
                    // Only plan extents count: a box 20 wide in X and 30 in Y passes 20 and 30,
                    // and its height is ignored. A site with no shapes gives 0, and a model with
                    // no site gets no "site-area" key.
                    var siteArea = !siteBoundingBox.IsEmpty ? uiControl.Model.ToIfcNormalizedGetArea(siteBoundingBox.SizeX, siteBoundingBox.SizeY) : 0;
                    // With several sites, the first one's area is kept.
                    if (!ifcMetadata.ContainsKey("site-area"))
                        ifcMetadata.Add("site-area", siteArea);
                }

                var storeys = new List<Dictionary<string, object>>();

                // Storeys are listed in reverse of model instance order.
                foreach (var storey in uiControl.Model.Instances.OfType<IIfcBuildingStorey>().Reverse())
                {
                    // Starts empty so that the first non-empty element box sets it. A storey whose
                    // elements all lack shapes keeps it empty and gets area 0.0.
                    var storeyBoundingBox = XbimRect3D.Empty;
                    foreach (var item in storey.ContainsElements)
                    {
                        foreach (var element in item.RelatedElements)
                        {
                            // Proxies and stairs are left out of the storey footprint.
                            if (buildingTypes.Contains(element.ExpressType.Name))
                                continue;

                            var elementBoundingBox = store.ShapeInstancesOfEntity(element.EntityLabel).UnionExt();

                            // Empty boxes are skipped, so an element without geometry cannot
                            // change the footprint.
                            if (!elementBoundingBox.IsEmpty)
                                storeyBoundingBox.Union(elementBoundingBox);
                        }
                    }

                    var storeyArea = 0.0;
                    if (!storeyBoundingBox.IsEmpty)
                        storeyArea = uiControl.Model.ToIfcNormalizedGetArea(storeyBoundingBox.SizeX, storeyBoundingBox.SizeY);

                    var storeyInfo = new Dictionary<string, object>();
                    // Name must be set, or Value throws. A missing elevation is taken as 0.0, as in
                    // GetBuildingHeightData.
                    storeyInfo.Add("storey-name", (string)storey.Name.Value.Value);
                    storeyInfo.Add("storey-building-area", storeyArea);
                    // The elevation is formatted as a length string through the model, while the
                    // areas are stored as raw numbers.
                    storeyInfo.Add("storey-elevation", uiControl.Model.ToIfcMeasureString(storey.Elevation.HasValue ? (double)storey.Elevation.Value : 0.0, "length"));

                    storeys.Add(storeyInfo);
                }

                ifcMetadata.Add("storeys", storeys);
            }

            var products = new Dictionary<string, object>();
            foreach (var instance in uiControl.Model.Instances.OfType<IIfcProduct>())
            {
                // Lower-casing makes the key independent of the case that ExpressType.Name
                // returns.
                var typeName = instance.ExpressType.Name.ToLower();

                if (!products.ContainsKey(typeName))
                    products[typeName] = 0;

                // Counted per lower-cased type name. For example, three IfcWall instances give
                // "ifcwall": 3.
                products[typeName] = System.Convert.ToInt32(products[typeName] ?? 0) + 1;
            }
            ifcMetadata.Add("products", products);

            var geometryStatistics = new Dictionary<string, object>();

            geometryStatistics["product-definitions-hape"] = (uiControl.Model.Instances.OfType<IIfcProductDefinitionShape>()).ToList().Count;
            // OfType also matches subtypes, so each count covers every entity that implements the
            // interface, for example all kinds of solid model under "solid-model".
            geometryStatistics["cartesian-point"] = uiControl.Model.Instances.OfType<IIfcCartesianPoint>().Count();
            geometryStatistics["face-based-surface-model"] = uiControl.Model.Instances.OfType<IIfcFaceBasedSurfaceModel>().Count();
            geometryStatistics["shell-based-surface-model"] = uiControl.Model.Instances.OfType<IIfcShellBasedSurfaceModel>().Count();
            geometryStatistics["solid-model"] = uiControl.Model.Instances.OfType<IIfcSolidModel>().Count();
            geometryStatistics["half-space-solid"] = uiControl.Model.Instances.OfType<IIfcHalfSpaceSolid>().Count();
            geometryStatistics["boolean-result"] = uiControl.Model.Instances.OfType<IIfcBooleanResult>().Count();
            geometryStatistics["mapped-item"] = uiControl.Model.Instances.OfType<IIfcMappedItem>().Count();

            // A separate context over the same model, used only to count shapes and instances.
            Xbim3DModelContext context = new Xbim3DModelContext(uiControl.Model);
            // Both totals enumerate the whole context, so their cost grows with the model's
            // geometry.
            geometryStatistics["shape-geometries"] = context.ShapeGeometries().Count();
            geometryStatistics["shape-Instances"] = context.ShapeInstances().Count();

            ifcMetadata.Add("geometry", geometryStatistics);

            return ifcMetadata;

        }

        /// <summary>
        /// Union of each instance's box after applying its transformation. Stays empty when there
        /// are no instances.
        /// </summary>
        private static XbimRect3D UnionExt(this IEnumerable<XbimShapeInstance> aShapes)
        {
            XbimRect3D bb = XbimRect3D.Empty;
            foreach (XbimShapeInstance shapeInstance in aShapes)
            {

                // Each box is first moved by its instance's transformation, so boxes from
                // different placements are merged in one coordinate frame.
                XbimRect3D bbTransformed = XbimRect3D.TransformBy(shapeInstance.BoundingBox, shapeInstance.Transformation);
                bb.Union(bbTransformed);
            }
            return bb;
        }

    }
}
