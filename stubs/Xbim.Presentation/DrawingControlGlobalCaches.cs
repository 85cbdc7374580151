// Stands in for the presentation library's DrawingControlGlobalCaches: the figures of a loaded model that the
// program's trees, panels, inspector and workflow JSON read. They are computed when DrawingControl3D.LoadModel
// loads a model: spatial and classification data through Zalvavio.Bim's ObjectRepository / XbimExtensions lookups and the
// ABNT lists, areas from the Z projections of the product meshes (Projection2D), surface areas through
// Util3D. Lengths are in metres, in the model's own coordinates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Zalvavio.Bim;
using Zalvavio.ComputationalGeometry;
using Zalvavio.GraphicsCore;
using Zalvavio.SharpDX;
using DecoratorGeometryTypes = Xbim.Presentation.DrawingControl3DViewModel.DecoratorGeometryTypes;

namespace Xbim.Presentation
{
    public class DrawingControlGlobalCaches
    {
        #region Data items
        public class StoreysData
        {
            /// <summary>Every storey, ordered by elevation.</summary>
            public Dictionary<IPersistEntity, StoreyDataItem> Full = new Dictionary<IPersistEntity, StoreyDataItem>();
            /// <summary>The storeys not classified as outside storeys.</summary>
            public Dictionary<IPersistEntity, StoreyDataItem> Working = new Dictionary<IPersistEntity, StoreyDataItem>();
            /// <summary>Top of the meshes of the working storeys' products.</summary>
            public double RoofHeight;
            /// <summary>The storey classified PBZPA, or else the top working storey.</summary>
            public IIfcBuildingStorey PBZPAStorey;
        }

        public class StoreyDataItem
        {
            public IIfcBuildingStorey Storey;
            public double Elevation;
            /// <summary>The next storey's elevation; for the top storey, the top of its products.</summary>
            public double ElevationTop;
            public List<IIfcProduct> Products = new List<IIfcProduct>();
            public double ProjectedArea;
            public double BuiltArea;
            public double ExceptionBuiltArea;
            public double AccArea;
            public double CoveredArea;
            public double ParkingBuiltArea;
            public ExceptionProjectionData ExceptionProjection = new ExceptionProjectionData();
            public List<Point3D[]> GarageBoundariesProjection3D = new List<Point3D[]>();
            public List<SetbackDataItem> Setbacks = new List<SetbackDataItem>();
        }

        public class ExceptionProjectionData
        {
            /// <summary>Exception spaces by the description of their ABNT exception classification.</summary>
            public Dictionary<string, List<IIfcSpace>> items = new Dictionary<string, List<IIfcSpace>>();
            /// <summary>Whether the exception spaces cover the whole built area.</summary>
            public bool FullArea;
        }

        public enum SetbackTypes
        {
            FRONTAL,
            LATERAL,
            FUNDO
        }

        public class SetbackDataItem
        {
            public SetbackTypes Type;
            public double Length;
            public IIfcProduct ConfrontingOrFrontlet;
            public bool Ignore;
            internal Point From;
            internal Point To;
        }

        public class SiteData
        {
            public IfcProductMeshGeometry3D geometry;
            public Point3D centroid;
            /// <summary>Area of the site's upward faces.</summary>
            public double topologyArea;
            public double polygonalArea;
            /// <summary>The deed area the user typed; null until then.</summary>
            public double? scriptureArea;
        }

        public class PolygonLine
        {
            public Point[] points;
        }

        public class PolygonalData
        {
            /// <summary>The site outline's edges along each frontlet sidewalk and confronting, by entity label.</summary>
            public Dictionary<int, PolygonLine> Lines = new Dictionary<int, PolygonLine>();
            public double Area;
            public Point[] simplifiedPoints = new Point[0];
        }

        public class ProductDataItem
        {
            public IIfcProduct IfcProduct;
        }

        public class ConfrontingDataItem : ProductDataItem
        {
        }

        public class ConfrontingsData
        {
            public List<ConfrontingDataItem> Items = new List<ConfrontingDataItem>();
        }

        public struct FrontletDataItem
        {
            public List<IPersistEntity> SidewalkEntities;
            /// <summary>Length of the site outline along the sidewalk.</summary>
            public double Length;
            /// <summary>Depth of the site measured square to the frontlet.</summary>
            public double SiteLength;
            public Point3D MidPoint;
            public double SlopeInDegrees;
            public double SlopeInPercentage;
            public double? SidewalkWidth;
            public double EnlargementArea;
            public bool MainAccess;
            public HoverableGeometryModel3D Geometry;
        }

        public class FrontletsData
        {
            public List<FrontletDataItem> Items = new List<FrontletDataItem>();
        }

        public struct SealingDataItem
        {
            public ProductDataItem Sidewalk;
            public double impermArea;
            public double permArea;
            public double permTransparency;
            public List<double> SillHeight;
        }

        public class SealingData
        {
            public List<SealingDataItem> Items = new List<SealingDataItem>();
            public bool Calculated;
        }

        public class SemiPermeableDataItem
        {
            public double Area;
            public double Absorption;
        }

        public class PermeabilityIndexData
        {
            public double Value;
            public double NonPermeableArea;
            public double SemiPermeableArea;
            public double UnpavedArea;
            public double ComputablePermeableArea;
            /// <summary>Semi-permeable area by absorption (a fraction).</summary>
            public Dictionary<double, SemiPermeableDataItem> SemiPermeableData = new Dictionary<double, SemiPermeableDataItem>();
        }

        public class HeightData
        {
            public double? Z;
            public double? ZMax;
            public double Height;
        }

        public class OccupationAreaData
        {
            public double Area;
        }

        public class ExceptionAreasData
        {
            public double BuiltTotalArea;
            public double ExceptionBuiltTotalArea;
            public double AccTotalArea;
            /// <summary>Exception spaces of the working storeys by ABNTClassifications.ExceptionSpaces key.</summary>
            public Dictionary<string, int> ExceptionBuiltCountByCategory = new Dictionary<string, int>();
        }

        public class HousingAreasData
        {
            /// <summary>Area of each residence group's spaces, by (group label, group type).</summary>
            public Dictionary<Tuple<int, string>, double> HousingAreasFullBuilding = new Dictionary<Tuple<int, string>, double>();
        }

        public class ResidenceWallsData
        {
            /// <summary>Lengths of each residence group's walls, by group label.</summary>
            public Dictionary<int, List<double>> Walls = new Dictionary<int, List<double>>();
        }

        public class BuiltData
        {
            public OccupationAreaData occupationArea = new OccupationAreaData();
            public ExceptionAreasData exceptionAreas = new ExceptionAreasData();
            public HousingAreasData housingAreas = new HousingAreasData();
            public ResidenceWallsData residenceWalls = new ResidenceWallsData();
        }

        public class ParkingDataItem
        {
            public string Id;
            public string Alias;
            /// <summary>Each space with the sides (width, length) of the rectangle of its projection.</summary>
            public Dictionary<IIfcSpace, Size> Spaces = new Dictionary<IIfcSpace, Size>();
            public bool CalculatedRideVehicle;
        }

        public class ParkingData
        {
            public Dictionary<IPersistEntity, Dictionary<string, ParkingDataItem>> CategoriesByStorey = new Dictionary<IPersistEntity, Dictionary<string, ParkingDataItem>>();
            public Dictionary<string, ParkingDataItem> TotalCategories = new Dictionary<string, ParkingDataItem>();
            /// <summary>Share of each parking space's projection covered by the storeys above.</summary>
            public Dictionary<IPersistEntity, double> CoverageRates = new Dictionary<IPersistEntity, double>();
        }

        internal class Projection
        {
            public List<Point[]> Polygons;
            public double Z;
            public IPersistEntity Owner;
        }
        #endregion

        public IfcStore WorkingModel { get; private set; }
        public Dictionary<IPersistEntity, IIfcBuildingStorey> ProductStorey { get; } = new Dictionary<IPersistEntity, IIfcBuildingStorey>();
        public StoreysData Storeys { get; } = new StoreysData();
        public SiteData Site { get; } = new SiteData();
        public PolygonalData Polygonal { get; } = new PolygonalData();
        public FrontletsData Frontlet { get; } = new FrontletsData();
        public ConfrontingsData Confrontings { get; } = new ConfrontingsData();
        public SealingData LV { get; } = new SealingData();
        public PermeabilityIndexData IP { get; } = new PermeabilityIndexData();
        public HeightData GA { get; } = new HeightData();
        public BuiltData Built { get; } = new BuiltData();
        public ParkingData Parking { get; } = new ParkingData();

        /// <summary>Products shown together: frontlets, confrontings and the permeability classes.</summary>
        internal readonly Dictionary<string, HashSet<IPersistEntity>> Groups = new Dictionary<string, HashSet<IPersistEntity>>();
        /// <summary>The polygons behind the figures, by the projection menu's kinds.</summary>
        internal readonly Dictionary<DecoratorGeometryTypes, List<Projection>> Projections = new Dictionary<DecoratorGeometryTypes, List<Projection>>();

        /// <summary>Products whose outlines lie this close (metres) touch: a sidewalk and the lot's edge, a fence and its sidewalk.</summary>
        private const double NearDistance = 0.5;
        private static DrawingControlGlobalCaches _lastComputed;
        private readonly Dictionary<int, IfcProductMeshGeometry3D> _meshes = new Dictionary<int, IfcProductMeshGeometry3D>();
        private IfcProductsGeometries _geometries;
        private double _toMeters = 1;

        internal DrawingControlGlobalCaches()
        {
        }

        /// <summary>
        /// The caches of a model and its scene; both views of a model share them.
        /// </summary>
        internal static DrawingControlGlobalCaches For(IfcStore model, IfcProductsGeometries geometries, Action<int, string> progress)
        {
            if (_lastComputed == null || _lastComputed.WorkingModel != model || _lastComputed._geometries != geometries)
                _lastComputed = new DrawingControlGlobalCaches(model, geometries, progress);
            return _lastComputed;
        }

        private DrawingControlGlobalCaches(IfcStore model, IfcProductsGeometries geometries, Action<int, string> progress)
        {
            WorkingModel = model;
            _geometries = geometries;
            _toMeters = model.ModelFactors.LengthToMetresConversionFactor;
            foreach (var mesh in geometries)
                if (model.Instances[mesh.IfcEntities.First().EntityLabel] == mesh.IfcEntities.First())
                    _meshes[mesh.IfcEntities.First().EntityLabel] = mesh;

            progress(0, "Pavimentos");
            foreach (var product in model.Instances.OfType<IIfcProduct>())
            {
                var storey = product as IIfcBuildingStorey ?? StoreyOf(product);
                if (storey != null)
                    ProductStorey[product] = storey;
            }
            var productsByStorey = ProductStorey.Where(p => p.Key != p.Value).GroupBy(p => p.Value, p => p.Key).ToDictionary(g => g.Key, g => g.OfType<IIfcProduct>().ToList());
            var outsideStoreys = Classified(ABNTClassifications.OutsideStoreys);
            foreach (var storey in model.Instances.OfType<IIfcBuildingStorey>().OrderBy(Elevation))
            {
                var item = new StoreyDataItem { Storey = storey, Elevation = Elevation(storey) };
                if (productsByStorey.TryGetValue(storey, out var products))
                    item.Products = products;
                Storeys.Full[storey] = item;
                if (!outsideStoreys.Contains(storey))
                    Storeys.Working[storey] = item;
            }
            var storeys = Storeys.Full.Values.ToList();
            for (var i = 0; i < storeys.Count; i++)
                storeys[i].ElevationTop = i + 1 < storeys.Count ? storeys[i + 1].Elevation : Top(storeys[i].Products) ?? storeys[i].Elevation;
            var groundFloor = XbimExtensions.GetGroundFloor(model);
            GA.Z = groundFloor == null ? (double?)null : Elevation(groundFloor);

            progress(15, "Terreno e testadas");
            var site = model.Instances.OfType<IIfcSite>().FirstOrDefault(s => Mesh(s) != null);
            var siteProjection = Project(new[] { site });
            var outline = siteProjection.OrderByDescending(Util2D.ComputePolygonArea).FirstOrDefault() ?? new Point[0];
            var siteZ = GA.Z ?? 0;
            if (site != null)
            {
                Site.geometry = Mesh(site);
                var bounds = Site.geometry.Bounds;
                Site.centroid = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
                siteZ = bounds.Z + bounds.SizeZ;
                Site.topologyArea = Site.geometry.Triangles.Where(t => Util3D.ComputeTriangleSurfaceNormal(t[0], t[1], t[2]).Z > 0.01)
                    .Sum(t => Util3D.ComputeTriangleArea(t[0], t[1], t[2]));
                Site.polygonalArea = Polygonal.Area = Area(siteProjection);
                Polygonal.simplifiedPoints = Projection2D.SimplifyPolygon(new[] { outline }, 0.01)
                    .OrderByDescending(Util2D.ComputePolygonArea).FirstOrDefault() ?? outline;
                AddProjection(DecoratorGeometryTypes.Polygon, siteProjection, siteZ, site);
            }

            var sidewalks = Classified(new[] { ABNTClassifications.SidewalkPaving }).OfType<IIfcProduct>().ToList();
            var confrontings = Classified(ABNTClassifications.Confrontings).OfType<IIfcProduct>().ToList();
            var borders = sidewalks.Concat(confrontings).Distinct().ToDictionary(p => p, p => Project(new[] { p }));
            var lineLengths = new Dictionary<int, double>();
            foreach (var border in borders.Where(b => b.Value.Any()))
            {
                var line = Chain(outline, (a, b) => DistanceTo(a + (b - a) / 2, border.Value, out _) <= NearDistance, out var length);
                if (line.Length == 0)
                    continue;
                Polygonal.Lines[border.Key.EntityLabel] = new PolygonLine { points = line };
                lineLengths[border.Key.EntityLabel] = length;
            }
            Confrontings.Items.AddRange(confrontings.Select(p => new ConfrontingDataItem { IfcProduct = p }));
            var mainAccess = Classified(new[] { ABNTClassifications.MainBuildingAccess }).Select(p => Project(new[] { p })).FirstOrDefault(p => p.Any());
            var nearestToMainAccess = mainAccess == null ? null
                : sidewalks.Where(s => borders[s].Any()).OrderBy(s => Distance(borders[s], mainAccess, out _, out _)).FirstOrDefault();
            foreach (var sidewalk in sidewalks)
                Frontlet.Items.Add(FrontletOf(sidewalk, borders[sidewalk], outline, lineLengths, sidewalk == nearestToMainAccess));

            progress(30, "Limite de vedação e permeabilidade");
            var sealingElements = Classified(new[] { ABNTClassifications.TestedSealingElement, ABNTClassifications.ClosingSealingElement })
                .OfType<IIfcProduct>().Where(p => Mesh(p) != null).ToList();
            foreach (var sidewalk in Frontlet.Items.Select(f => (IIfcProduct)f.SidewalkEntities.First()))
                LV.Items.Add(SealingOf(sidewalk, sealingElements.Where(e => Distance(Project(new[] { e }), borders[sidewalk], out _, out _) <= NearDistance)));
            LV.Calculated = true;

            var nonPermeable = Classified(ABNTClassifications.NonPermeableProducts);
            var semiPermeable = Classified(ABNTClassifications.SemiPermeableProducts);
            var fullSemiPermeable = Classified(new[] { ABNTClassifications.FullSemiPermeableFloor });
            var nonPermeableProjection = Project(nonPermeable);
            var semiPermeableProjection = Project(semiPermeable);
            IP.NonPermeableArea = Area(nonPermeableProjection);
            IP.SemiPermeableArea = Area(semiPermeableProjection);
            // Each absorption's area is that of the union of its products, so overlapping products count once.
            foreach (var products in semiPermeable.OfType<IIfcProduct>().GroupBy(p => fullSemiPermeable.Contains(p) ? 1 : Fraction(ObjectRepository.GetMultilinguePropertyValue(p, "Absorção"))))
            {
                var projection = Project(products);
                IP.SemiPermeableData[products.Key] = new SemiPermeableDataItem { Absorption = products.Key, Area = Area(projection) };
                AddProjection(DecoratorGeometryTypes.ByAbsorptionSemipermeableAreaProjecting, projection, siteZ);
            }
            // The unpaved area is the site's projection less the union of the paved ones, not a difference of sums.
            IP.UnpavedArea = Area(Combine(siteProjection, Combine(nonPermeableProjection, semiPermeableProjection, BooleanOperation.Union), BooleanOperation.Difference));
            IP.ComputablePermeableArea = IP.UnpavedArea + IP.SemiPermeableData.Values.Sum(d => d.Area * d.Absorption);
            IP.Value = Site.polygonalArea > 0 ? IP.ComputablePermeableArea / Site.polygonalArea : 0;
            AddProjection(DecoratorGeometryTypes.PermeableAreaProjecting, nonPermeableProjection, siteZ);
            AddProjection(DecoratorGeometryTypes.ResultingSemipermeableAreaProjecting, semiPermeableProjection, siteZ);

            Groups["frontlets"] = new HashSet<IPersistEntity>(sidewalks);
            Groups["confrontings"] = new HashSet<IPersistEntity>(confrontings);
            Groups["nonpermeable"] = nonPermeable;
            Groups["semipermeable"] = Classified(new[] { ABNTClassifications.SemiPermeableFloor });
            Groups["fullsemipermeable"] = fullSemiPermeable;

            progress(45, "Áreas dos pavimentos");
            ComputeStoreys(borders, new HashSet<IPersistEntity>(sidewalks));
            GA.ZMax = Top(Storeys.Working.Values.SelectMany(s => s.Products));
            Storeys.RoofHeight = GA.ZMax ?? 0;
            Storeys.PBZPAStorey = XbimExtensions.GetBuildingStoreyByClassification(model, new List<string> { ABNTClassifications.PBZPA.Code }).FirstOrDefault()
                ?? Storeys.Working.Values.LastOrDefault()?.Storey;
            GA.Height = GA.ZMax.HasValue ? GA.ZMax.Value - (Frontlet.Items.Any() ? Frontlet.Items.Min(f => f.MidPoint.Z) : GA.Z ?? 0) : 0;

            progress(85, "Áreas ocupadas e unidades habitacionais");
            var aboveGround = Storeys.Working.Values.Where(s => s.Elevation >= (GA.Z ?? 0)).ToList();
            var occupiedTotal = Combine(aboveGround.SelectMany(s => _storeyProjections[s]), null, BooleanOperation.Union);
            var occupiedExceptions = Combine(aboveGround.SelectMany(s => _exceptionProjections[s]), null, BooleanOperation.Union);
            var occupied = Combine(occupiedTotal, occupiedExceptions, BooleanOperation.Difference);
            Built.occupationArea.Area = Area(occupied);
            AddProjection(DecoratorGeometryTypes.ProjectionOcuppedTotalCordenate, occupiedTotal, GA.Z ?? 0);
            AddProjection(DecoratorGeometryTypes.ProjectionOccupationIndexExceptionCordenate, occupiedExceptions, GA.Z ?? 0);
            AddProjection(DecoratorGeometryTypes.ProjectionOccupiedCordenate, occupied, GA.Z ?? 0);
            Built.exceptionAreas.BuiltTotalArea = Storeys.Working.Values.Sum(s => s.BuiltArea);
            Built.exceptionAreas.ExceptionBuiltTotalArea = Storeys.Working.Values.Sum(s => s.ExceptionBuiltArea);
            Built.exceptionAreas.AccTotalArea = Storeys.Working.Values.Sum(s => s.AccArea);

            foreach (var group in XbimExtensions.GetResidenceGroup(model, out _))
            {
                var products = ObjectRepository.GetListProductsByGroup(group);
                var spacesProjection = Project(products.OfType<IIfcSpace>());
                var groupType = group.ObjectType.HasValue ? group.ObjectType.Value.ToString() : "";
                Built.housingAreas.HousingAreasFullBuilding[Tuple.Create(group.EntityLabel, groupType)] = Area(spacesProjection);
                Built.residenceWalls.Walls[group.EntityLabel] = products.OfType<IIfcWall>().Select(Mesh).Where(m => m != null)
                    .Select(m => Math.Max(m.Bounds.SizeX, m.Bounds.SizeY)).ToList();
                var groupStorey = products.OfType<IIfcSpace>().Select(s => ProductStorey.TryGetValue(s, out var storey) ? storey : null).FirstOrDefault(s => s != null);
                AddProjection(DecoratorGeometryTypes.HousingUnitsCordenateProjecting, spacesProjection, groupStorey == null ? siteZ : Elevation(groupStorey), group);
            }
            progress(100, "Pronto");
        }

        private readonly Dictionary<StoreyDataItem, List<Point[]>> _storeyProjections = new Dictionary<StoreyDataItem, List<Point[]>>();
        private readonly Dictionary<StoreyDataItem, List<Point[]>> _exceptionProjections = new Dictionary<StoreyDataItem, List<Point[]>>();

        /// <summary>
        /// Working storeys from the top down, so that the union of the storeys above is at hand for the covered
        /// areas and the parking coverage. A storey's own members leave out the spaces and paving the ABNT lists
        /// keep outside the storeys.
        /// </summary>
        private void ComputeStoreys(Dictionary<IIfcProduct, List<Point[]>> borders, HashSet<IPersistEntity> sidewalks)
        {
            var notInStorey = Classified(ABNTClassifications.NonStoreySpaces.Concat(ABNTClassifications.OutsideStoreys));
            var exceptionClasses = ABNTClassifications.ExceptionSpaces.Select(e => Tuple.Create(e.Key, e.Value, Classified(new[] { e.Value }))).ToList();
            var parkingClasses = ABNTClassifications.ParkingSpaces.Values.Select(c => Tuple.Create(c, Classified(new[] { c }))).ToList();
            var toValidateLength = Classified(ABNTClassifications.ParkingSpacesToValidateLength);
            var sideConfrontings = Classified(new[] { ABNTClassifications.SideConfronting });
            var setbackExclusions = Classified(ABNTClassifications.SetBackExclusions);
            var above = new List<Point[]>();
            foreach (var item in Storeys.Working.Values.Reverse())
            {
                var members = item.Products.Where(p => !notInStorey.Contains(p)).ToList();
                var spaces = members.OfType<IIfcSpace>().ToList();
                var exceptionSpaces = spaces.Where(s => exceptionClasses.Any(e => e.Item3.Contains(s))).ToList();
                var parkingSpaces = spaces.Where(s => parkingClasses.Any(p => p.Item2.Contains(s))).ToList();
                var projection = _storeyProjections[item] = Project(members);
                var spacesProjection = Project(spaces);
                var exceptionProjection = _exceptionProjections[item] = Project(exceptionSpaces);
                var parkingProjection = Project(parkingSpaces);
                var covered = Combine(spacesProjection, above, BooleanOperation.Intersection);
                item.ProjectedArea = Area(projection);
                item.BuiltArea = Area(spacesProjection);
                item.ExceptionBuiltArea = Area(exceptionProjection);
                item.AccArea = item.BuiltArea - item.ExceptionBuiltArea;
                item.CoveredArea = Area(covered);
                item.ParkingBuiltArea = Area(parkingProjection);
                item.GarageBoundariesProjection3D = parkingProjection.Select(p => p.Select(v => new Point3D(v.X, v.Y, item.Elevation)).ToArray()).ToList();
                foreach (var exceptionClass in exceptionClasses)
                {
                    var inClass = exceptionSpaces.Where(exceptionClass.Item3.Contains).ToList();
                    if (inClass.Count == 0)
                        continue;
                    item.ExceptionProjection.items[exceptionClass.Item2.Description] = inClass;
                    Built.exceptionAreas.ExceptionBuiltCountByCategory.TryGetValue(exceptionClass.Item1, out var count);
                    Built.exceptionAreas.ExceptionBuiltCountByCategory[exceptionClass.Item1] = count + inClass.Count;
                }
                item.ExceptionProjection.FullArea = item.ExceptionBuiltArea > 0 && DrawingControl3D.IsDoubleEqual(item.ExceptionBuiltArea, item.BuiltArea, 2);

                var categories = new Dictionary<string, ParkingDataItem>();
                foreach (var space in parkingSpaces)
                {
                    var spaceProjection = Project(new[] { space });
                    Projection2D.GetProjectionMeasures(spaceProjection, out var area, out _, out _, out var perimeter, out _);
                    // The rectangle with this area and perimeter: its sides w and l solve w + l = perimeter / 2, w l = area.
                    var halfPerimeter = perimeter / 2;
                    var width = (halfPerimeter - Math.Sqrt(Math.Max(0, halfPerimeter * halfPerimeter - 4 * area))) / 2;
                    var size = new Size(width, halfPerimeter - width);
                    Parking.CoverageRates[space] = area > 0 ? Area(Combine(spaceProjection, above, BooleanOperation.Intersection)) / area : 0;
                    foreach (var parkingClass in parkingClasses.Where(p => p.Item2.Contains(space)))
                        AddParkingSpace(categories, parkingClass.Item1.Code, parkingClass.Item1.Description, false, space, size);
                    if (!toValidateLength.Contains(space))
                        continue;
                    if (Math.Round(size.Width, 2) >= 2.5 && Math.Round(size.Height, 2) >= 5)
                        AddParkingSpace(categories, "validParkingSpacesMin2_5x5", "Vagas válidas (mínimo 2,50 x 5,00 m)", true, space, size);
                    else if (Math.Round(size.Width, 2) >= 2.3 && Math.Round(size.Height, 2) >= 4.5)
                        AddParkingSpace(categories, "validParkingSpacesMin2_3x4_5", "Vagas válidas (mínimo 2,30 x 4,50 m)", true, space, size);
                    else
                        AddParkingSpace(categories, "invalidParkingSpaces", "Vagas inválidas", true, space, size);
                }
                if (categories.Count > 0)
                    Parking.CategoriesByStorey[item.Storey] = categories;

                var setbackProjection = members.Any(setbackExclusions.Contains) ? Project(members.Where(p => !setbackExclusions.Contains(p))) : projection;
                foreach (var border in borders.Where(b => b.Value.Any() && setbackProjection.Any()))
                {
                    var length = Distance(setbackProjection, border.Value, out var from, out var to);
                    item.Setbacks.Add(new SetbackDataItem
                    {
                        Type = sidewalks.Contains(border.Key) ? SetbackTypes.FRONTAL : sideConfrontings.Contains(border.Key) ? SetbackTypes.LATERAL : SetbackTypes.FUNDO,
                        Length = length,
                        ConfrontingOrFrontlet = border.Key,
                        Ignore = setbackExclusions.Contains(border.Key),
                        From = from,
                        To = to
                    });
                }

                if (item.Elevation >= (GA.Z ?? 0))
                    AddProjection(DecoratorGeometryTypes.StoreysAboveGround, projection, item.Elevation, item.Storey);
                AddProjection(DecoratorGeometryTypes.ProjectionCoverageCordenate, covered, item.Elevation, item.Storey);
                AddProjection(DecoratorGeometryTypes.ProjectionBuiltCordenate, spacesProjection, item.Elevation, item.Storey);
                AddProjection(DecoratorGeometryTypes.ProjectionUsableCordenate, Combine(spacesProjection, exceptionProjection, BooleanOperation.Difference), item.Elevation, item.Storey);
                AddProjection(DecoratorGeometryTypes.ProjectionGarageBuiltCordenate, parkingProjection, item.Elevation, item.Storey);
                AddProjection(DecoratorGeometryTypes.ProjectionExceptionCordenate, exceptionProjection, item.Elevation, item.Storey);
                foreach (var space in exceptionSpaces)
                    AddProjection(DecoratorGeometryTypes.ProjectionRawExceptionCordenate, Project(new[] { space }), item.Elevation, space);
                above = Combine(above, projection, BooleanOperation.Union);
            }
        }

        /// <summary>
        /// A frontlet from its sidewalk: the site outline along it, the slope between its ends, the site's depth
        /// square to it and the sidewalk's width (its area over the frontlet's length).
        /// </summary>
        private FrontletDataItem FrontletOf(IIfcProduct sidewalk, List<Point[]> sidewalkProjection, Point[] outline, Dictionary<int, double> lineLengths, bool mainAccess)
        {
            var mesh = Mesh(sidewalk);
            var line = Polygonal.Lines.TryGetValue(sidewalk.EntityLabel, out var polygonLine) ? polygonLine.points : new Point[0];
            lineLengths.TryGetValue(sidewalk.EntityLabel, out var length);
            var frontlet = new FrontletDataItem { SidewalkEntities = new List<IPersistEntity> { sidewalk }, Length = length, MainAccess = mainAccess };
            if (line.Length > 1)
            {
                var startZ = TopZNear(mesh, line[0]);
                var endZ = TopZNear(mesh, line[line.Length - 1]);
                var middle = PointAlong(line, length / 2);
                frontlet.MidPoint = new Point3D(middle.X, middle.Y, (startZ + endZ) / 2);
                frontlet.SlopeInPercentage = length > 0 ? (endZ - startZ) / length * 100 : 0;
                frontlet.SlopeInDegrees = Math.Atan2(endZ - startZ, length) * 180 / Math.PI;
                var direction = line[line.Length - 1] - line[0];
                if (direction.Length > 0)
                {
                    direction.Normalize();
                    frontlet.SiteLength = outline.Max(v => Math.Abs(Vector.CrossProduct(direction, v - line[0])));
                }
                frontlet.SidewalkWidth = length > 0 ? Area(sidewalkProjection) / length : (double?)null;
            }
            else if (mesh != null)
            {
                var bounds = mesh.Bounds;
                frontlet.MidPoint = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ);
            }
            frontlet.Geometry = DrawingControl3D.NewDecoration(new List<Point3D[]> { line.Select(p => new Point3D(p.X, p.Y, frontlet.MidPoint.Z)).ToArray() },
                false, frontlet.MidPoint.Z, sidewalk);
            return frontlet;
        }

        /// <summary>
        /// The fences on a frontlet: the face they show the street (half their vertical faces), split into the part
        /// seen through and the solid part by their visual light transmittance, and their heights.
        /// </summary>
        private SealingDataItem SealingOf(IIfcProduct sidewalk, IEnumerable<IIfcProduct> fences)
        {
            var sealing = new SealingDataItem { Sidewalk = new ProductDataItem { IfcProduct = sidewalk }, SillHeight = new List<double>() };
            foreach (var fence in fences)
            {
                var mesh = Mesh(fence);
                var faceArea = mesh.Triangles.Where(t => Math.Abs(Util3D.ComputeTriangleSurfaceNormal(t[0], t[1], t[2]).Z) < 0.1)
                    .Sum(t => Util3D.ComputeTriangleArea(t[0], t[1], t[2])) / 2;
                var transmittance = Fraction(ObjectRepository.GetMultilinguePropertyValue(fence, "Transmissão de luz visual"));
                sealing.permArea += faceArea * transmittance;
                sealing.impermArea += faceArea * (1 - transmittance);
                sealing.SillHeight.Add(mesh.Bounds.SizeZ);
            }
            sealing.permTransparency = sealing.permArea + sealing.impermArea > 0 ? sealing.permArea / (sealing.permArea + sealing.impermArea) : 0;
            return sealing;
        }

        private void AddParkingSpace(Dictionary<string, ParkingDataItem> storeyCategories, string id, string alias, bool calculatedRideVehicle, IIfcSpace space, Size size)
        {
            foreach (var categories in new[] { storeyCategories, Parking.TotalCategories })
            {
                if (!categories.TryGetValue(id, out var category))
                    categories[id] = category = new ParkingDataItem { Id = id, Alias = alias, CalculatedRideVehicle = calculatedRideVehicle };
                category.Spaces[space] = size;
            }
        }

        private void AddProjection(DecoratorGeometryTypes type, List<Point[]> polygons, double z, IPersistEntity owner = null)
        {
            if (!Projections.TryGetValue(type, out var projections))
                Projections[type] = projections = new List<Projection>();
            projections.Add(new Projection { Polygons = polygons, Z = z, Owner = owner });
        }

        #region Model lookups
        private static IIfcBuildingStorey StoreyOf(IIfcProduct product)
        {
            if (product is IIfcSite || product is IIfcBuilding)
                return null;
            try
            {
                return XbimExtensions.GetStoreyByProduct(product) ?? product.GetStorey();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private double Elevation(IIfcBuildingStorey storey)
        {
            return (storey.Elevation.HasValue ? (double)storey.Elevation.Value : 0) * _toMeters;
        }

        private HashSet<IPersistEntity> Classified(IEnumerable<Classifications> classifications)
        {
            return new HashSet<IPersistEntity>(ObjectRepository.GetListElementByClassification(classifications.Select(c => c.Code).ToList(), WorkingModel).OfType<IPersistEntity>());
        }

        /// <summary>
        /// A fraction from a property value: 0.35 or 35 (per cent) give 0.35; no value gives 0.
        /// </summary>
        private static double Fraction(IIfcValue value)
        {
            if (value == null || !double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return 0;
            return number > 1 ? number / 100 : number;
        }
        #endregion

        #region Geometry
        private IfcProductMeshGeometry3D Mesh(IPersistEntity product)
        {
            return product != null && _meshes.TryGetValue(product.EntityLabel, out var mesh) ? mesh : null;
        }

        private double? Top(IEnumerable<IPersistEntity> products)
        {
            return products.Select(Mesh).Where(m => m != null).SelectMany(m => m.Triangles).SelectMany(t => t).Select(p => (double?)p.Z).Max();
        }

        /// <summary>The union of the Z projections of the products' meshes.</summary>
        internal List<Point[]> Project(IEnumerable<IPersistEntity> products)
        {
            return ProjectZ(products.Select(Mesh).Where(m => m != null).SelectMany(m => m.Triangles));
        }

        internal double ProjectedArea(IEnumerable<IPersistEntity> products)
        {
            return Area(Project(products));
        }

        /// <summary>
        /// Each triangle is turned counter-clockwise seen from above, so that top and bottom faces alike cover the
        /// footprint; vertical faces, which have none, are left out.
        /// </summary>
        internal static List<Point[]> ProjectZ(IEnumerable<Point3D[]> triangles)
        {
            var upward = triangles
                .Select(t => new { t, z = Util3D.ComputeTriangleSurfaceNormal(t[0], t[1], t[2]).Z })
                .Where(t => Math.Abs(t.z) > 1e-9)
                .Select(t => t.z > 0 ? t.t : new[] { t.t[0], t.t[2], t.t[1] });
            return Projection2D.ProjectAndGetPolygonsUnion(upward, Axis.Z).ToList();
        }

        internal static double Area(IEnumerable<Point[]> polygons)
        {
            Projection2D.GetProjectionMeasures(polygons, out var netArea, out _, out _, out _, out _);
            return netArea;
        }

        private static List<Point[]> Combine(IEnumerable<Point[]> subject, IEnumerable<Point[]> clip, BooleanOperation operation)
        {
            return Projection2D.PerformBooleanOperation(subject, clip, operation, false, PolyFill.NonZero, PolyFill.NonZero).ToList();
        }

        private static double DistanceTo(Point point, IEnumerable<Point[]> polygons, out Point closest)
        {
            closest = point;
            var best = double.PositiveInfinity;
            foreach (var polygon in polygons)
                for (var i = 0; i < polygon.Length; i++)
                {
                    var edge = polygon[(i + 1) % polygon.Length] - polygon[i];
                    var along = edge.LengthSquared > 0 ? Math.Max(0, Math.Min(1, Vector.Multiply(point - polygon[i], edge) / edge.LengthSquared)) : 0;
                    var candidate = polygon[i] + along * edge;
                    if ((point - candidate).Length < best)
                    {
                        best = (point - candidate).Length;
                        closest = candidate;
                    }
                }
            return best;
        }

        /// <summary>
        /// Shortest horizontal distance between two projections (0 when they overlap) and the points it joins.
        /// </summary>
        private static double Distance(List<Point[]> a, List<Point[]> b, out Point nearestOnA, out Point nearestOnB)
        {
            var overlap = Combine(a, b, BooleanOperation.Intersection);
            nearestOnA = nearestOnB = overlap.Count > 0 && overlap[0].Length > 0 ? overlap[0][0] : new Point();
            if (Area(overlap) > 0)
                return 0;
            var best = double.PositiveInfinity;
            foreach (var pair in new[] { Tuple.Create(a, b, false), Tuple.Create(b, a, true) })
                foreach (var point in pair.Item1.SelectMany(p => p))
                {
                    var distance = DistanceTo(point, pair.Item2, out var closest);
                    if (distance >= best)
                        continue;
                    best = distance;
                    nearestOnA = pair.Item3 ? closest : point;
                    nearestOnB = pair.Item3 ? point : closest;
                }
            return best;
        }

        /// <summary>
        /// The outline's vertices along the edges that touch, in outline order, and the length of those edges.
        /// </summary>
        private static Point[] Chain(Point[] outline, Func<Point, Point, bool> touches, out double length)
        {
            var count = outline.Length;
            var touching = Enumerable.Range(0, count).Select(i => touches(outline[i], outline[(i + 1) % count])).ToArray();
            var start = Enumerable.Range(0, count).FirstOrDefault(i => touching[i] && !touching[(i + count - 1) % count]);
            var points = new List<Point>();
            length = 0;
            for (var k = 0; k < count; k++)
            {
                var i = (start + k) % count;
                if (!touching[i])
                    continue;
                if (points.Count == 0 || points[points.Count - 1] != outline[i])
                    points.Add(outline[i]);
                points.Add(outline[(i + 1) % count]);
                length += (outline[(i + 1) % count] - outline[i]).Length;
            }
            return points.ToArray();
        }

        private static Point PointAlong(Point[] line, double distance)
        {
            for (var i = 0; i + 1 < line.Length; i++)
            {
                var segment = line[i + 1] - line[i];
                if (distance <= segment.Length)
                    return line[i] + segment * (segment.Length > 0 ? distance / segment.Length : 0);
                distance -= segment.Length;
            }
            return line.LastOrDefault();
        }

        /// <summary>Top of the mesh at its vertices nearest to the point.</summary>
        private static double TopZNear(IfcProductMeshGeometry3D mesh, Point point)
        {
            var positions = mesh?.Fragments.SelectMany(f => f.Positions).ToList() ?? new List<Point3D>();
            if (positions.Count == 0)
                return 0;
            var distances = positions.Select(p => (new Point(p.X, p.Y) - point).Length).ToList();
            var nearest = distances.Min();
            return positions.Where((p, i) => distances[i] <= nearest + 0.01).Max(p => p.Z);
        }
        #endregion
    }
}
