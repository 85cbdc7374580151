/*
 * Builds the JSON request body for a workflow from a loaded IFC model. Most of the data comes from
 * the drawing cache, which is reached through the static xbimXplorer field, so that field and its
 * cache must be populated before Build or any cache-reading helper runs. Build is the entry point:
 * it validates the model and gathers storeys, residence types, frontlet slope, parking counts,
 * garage rows, confronting and frontlet setbacks per storey section, and geolocation. It first
 * serialises a fixed set of properties, then appends optional ones only when their values are
 * positive. Several section builders catch their own exceptions, show a message box and still
 * return an object, so the body is produced even if one section fails.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using Zalvavio.Bim;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Presentation;
using Xbim.IO;
using System.Windows.Media.Media3D;
using static Xbim.Presentation.DrawingControlGlobalCaches;
using System.IO;

namespace XbimXplorer
{
    /// <summary>
    /// All members are static, and they share state only through the static xbimXplorer field, so
    /// no instance is ever needed.
    /// </summary>
    public class BuildWorkflowParametersJson
    {

        /// <summary>
        /// Carries an x/y pair that is serialised for originUTM and directionUTM; the lowercase
        /// property names become the JSON keys exactly as written.
        /// </summary>
        public class OriginUTMValues
        {
            public double x { get; set; }
            public double y { get; set; }
        }

        /// <summary>
        /// Per-storey garage summary made by GetStoreysGarageData and keyed by storey entity.
        /// TotalArea is the parking built area and Elevation is the storey base. FloorOnlyGarage is
        /// true when the storey's built area equals its parking area under
        /// DrawingControl3D.IsDoubleEqual.
        /// </summary>
        public struct GarageInfo
        {
            public double TotalArea;
            public double Elevation;
            public bool FloorOnlyGarage;
        }

        /// <summary>
        /// Storey category. GetPavimentos sends its integer value as typeCod and its lower-cased
        /// name as type; GetGarage reuses the codes but writes its type strings literally and never
        /// produces Cobertura.
        /// </summary>
        private enum PavimentoTypeCode
        {
            Cobertura = 2,
            Andar =1,
            Terreo = 0,
            Subsolo = -1
        }

        /// <summary>
        /// Explorer control whose DrawingControl.Cache feeds nearly every method here. This class
        /// never assigns it, so the caller must set it first; otherwise the first member access
        /// throws NullReferenceException.
        /// </summary>
        public static XBimExplorerControl xbimXplorer;

        /// <summary>
        /// Gets the polygon info.
        /// Estratification of project polygon
        /// </summary>
        /// <returns>The polygon.</returns>
        /// <param name="points">Points.</param>
        public static List<object> GetPolygon(Point[] points)
        {
            // Projects each point to an anonymous {x, y} object and boxes it to object, so
            // JArray.FromObject can serialise the list in Build; an empty array gives an empty
            // list.
            return points.Select(p => new
            {
                x = p.X,
                y = p.Y
            }).ToList().ConvertAll(x => (object)x);
        }

        /// <summary>
        /// Gets the storeys confrontings and frontlets full info.
        /// Estratification of project confrontings
        /// </summary>
        /// <returns>The storeys confrontings and frontlets full info.</returns>
        /// <param name="groundFloor">Ground floor.</param>
        /// <param name="drawingControlCache">Drawing control cache.</param>
        public static List<List<Object>> GetStoreysConfrontingsAndFrontletsFullInfo(IIfcBuildingStorey groundFloor, DrawingControlGlobalCaches drawingControlCache)
        {
            // A null ground floor, or one without an elevation, makes 0 the reference level. With
            // a ground elevation of 3.0, for example, the upper threshold becomes 15.0.
            var groundFloorElevation = (groundFloor?.Elevation) ?? 0;
            var groundFloorPlus12Meters = groundFloorElevation + 12;

            // Storeys whose top rises above the threshold. This query is used twice: once as a
            // single combined section, and once, reversed, to give each such storey its own
            // section.
            var upperStoreys = drawingControlCache.Storeys.Working.Values.Where(s => s.ElevationTop > groundFloorPlus12Meters);
            // The first three sections, in this order: storeys whose base is below the reference;
            // storeys whose top lies within the reference and threshold inclusive; all high
            // storeys together. A basement whose top sits exactly at ground level meets both of
            // the first two conditions, so it appears in both.
            var listBySections = new List<IEnumerable<StoreyDataItem>> {
                drawingControlCache.Storeys.Working.Values.Where(s => s.Elevation < groundFloorElevation),
                drawingControlCache.Storeys.Working.Values.Where(s => s.ElevationTop <= groundFloorPlus12Meters && s.ElevationTop >= groundFloorElevation),
                upperStoreys
            };

            // Appends one single-storey section per high storey, in reverse of the cache's value
            // order. With high storeys A, B, C the list ends with {A,B,C}, {C}, {B}, {A}, so the
            // result's length is 3 plus the number of high storeys.
            foreach (var w in upperStoreys.Reverse())
            {
                listBySections.Add(new List<StoreyDataItem>() { w });
            }

            // Parallel to listBySections: entry i holds every confronting and frontlet, each
            // evaluated against the setbacks of section i only.
            var storeysConfrontingsAndFrontletsFullInfo = new List<List<Object>>();

            foreach(var section in listBySections)
            {
                // Every confronting appears in every section; only its minimum setback and ignore
                // flag change with the section. progressive is always false here. The ToList below
                // forces evaluation inside this iteration, so each lambda reads the current
                // section.
                IEnumerable<Object> confrontingsValues = drawingControlCache.Confrontings.Items.Select(confrontingItem =>
                                    GetConfrontingFormValue(drawingControlCache.Polygonal,
                                                            GetConfrontingTypeClassification(confrontingItem.IfcProduct),
                                                            GetConfrontingPositioningClassification(confrontingItem.IfcProduct),
                                                            confrontingItem,
                                                            GetMinSetBack(section, confrontingItem.IfcProduct),
                                                            false,
                                                            GetIgnoreSetBack(section, confrontingItem.IfcProduct)));
                // A frontlet's setbacks are looked up by its first sidewalk entity that is an
                // IIfcProduct, so every frontlet must have one, because First throws on an empty
                // sequence.
                IEnumerable<Object> frontletsValues = drawingControlCache.Frontlet.Items.Select(frontlet =>
                                    GetFrontletFormValue(drawingControlCache.Site,
                                                         drawingControlCache.Polygonal,
                                                         drawingControlCache.LV,
                                                         frontlet,
                                                         GetMinSetBack(section, frontlet.SidewalkEntities.OfType<IIfcProduct>().First()),
                                                         false,
                                                         GetIgnoreSetBack(section, frontlet.SidewalkEntities.OfType<IIfcProduct>().First())));
                // Within each entry, all confrontings come first and all frontlets follow, in
                // cache order.
                storeysConfrontingsAndFrontletsFullInfo.Add(confrontingsValues.Concat(frontletsValues).ToList());
            }

            return storeysConfrontingsAndFrontletsFullInfo;
        }

        /// <summary>
        /// Returns the smallest non-ignored setback length for the product, matched by EntityLabel,
        /// across all storeys of the section. For example, setbacks of 3.0, 1.5 (ignored) and 2.0
        /// give 2.0. An empty section, no setbacks, or only ignored or foreign setbacks give null,
        /// which reaches the JSON as setback null.
        /// </summary>
        private static double? GetMinSetBack(IEnumerable<StoreyDataItem> storeys, IIfcProduct confronting)
        {
            if (!storeys.Any())
            {
                return null;
            }
            
            // Deferred query; the Count and Min calls below each enumerate it again over the
            // storeys' Setbacks collections.
            var setBacks = storeys.SelectMany(s => s.Setbacks);

            // Caso não seja marcado um recuo clique direito do usuário no recuo em um confornto ou testada essa lista estará vazia
            if (setBacks.Count() == 0) {
                return null;
            }

            // recuperar o valor minimo de recuo disnponíve para o confronto
            var setBacksForConfronting = setBacks.Where(s => s.ConfrontingOrFrontlet.EntityLabel == confronting.EntityLabel && !s.Ignore);
            if (setBacksForConfronting.Count() == 0) {
                return null;
            }
            
            return setBacksForConfronting.Min(s => s.Length);
        }

        /// <summary>
        /// Reports the Ignore flag only when the section holds exactly one setback for the product.
        /// Zero or several matching setbacks give false. Unlike GetMinSetBack, ignored setbacks
        /// take part in this match.
        /// </summary>
        private static bool GetIgnoreSetBack(IEnumerable<StoreyDataItem> storeys, IIfcProduct confronting)
        {
            if (!storeys.Any())
            {
                return false;
            }

            var setBacks = storeys.SelectMany(s => s.Setbacks);

            // Caso não seja marcado um recuo clique direito do usuário no recuo em um confornto ou testada essa lista estará vazia
            if (setBacks.Count() == 0)
            {
                return false;
            }

            var setBacksForConfronting = setBacks.Where(s => s.ConfrontingOrFrontlet.EntityLabel == confronting.EntityLabel);

            // With two setbacks for the product, one of them ignored, this returns false, while
            // GetMinSetBack still returns the length of the non-ignored one.
            if(setBacksForConfronting.Count() > 1)
            {
                return false;
            }

            // Reached with zero or one match; zero matches give null from FirstOrDefault, and the
            // fallback turns that into false.
            return setBacksForConfronting.FirstOrDefault()?.Ignore ?? false;
        }

        /// <summary>
        /// Shapes one confronting entry: its type classification code, the polygon path of its own
        /// line, and formData holding position, the rounded setback and the two flags.
        /// </summary>
        private static object GetConfrontingFormValue(PolygonalData polygonalData,
                                                      string typeClassification,
                                                      string positioningClassification,
                                                      ConfrontingDataItem confronting,
                                                      double? setbackLength,
                                                      bool progressive = false,
                                                      bool ignoreSetback = false)
            {
                // The polygon path is looked up only by the confronting product's own entity
                // label, so a confronting with no polygon line gets an empty path.
                return new
                {
                    type = typeClassification,
                    polygonPath = FindPolygonPath(polygonalData,
                        new List<int> { confronting.IfcProduct.EntityLabel }),
                    formData = new
                    {
                        position = positioningClassification == ABNTClassifications.SideConfronting.Code ?
                        "lateral" : "fundo",
                        setback = setbackLength is double length ? System.Math.Round(length, 2) : setbackLength,
                        progressive = progressive,
                        ignoreSetback = ignoreSetback
                    }
                };
            }

            /// <summary>
            /// Combines the frontlet's geometry, its matching item from the LV collection and the
            /// section setback into one entry, always typed with the sidewalk paving code.
            /// </summary>
            private static object GetFrontletFormValue(SiteData siteData,
                                                       PolygonalData polygonalData,
                                                       SealingData lvData,
                                                       FrontletDataItem frontlet,
                                                       double? setbackLength,
                                                       bool progressive = false,
                                                       bool ignoreSetback = false)
            {
                // Takes the first item whose Sidewalk product label equals any of this frontlet's
                // sidewalk entity labels. The fields of sealing are read below without a null
                // check, so each frontlet needs a matching item.
                var sealing = lvData.Items.FirstOrDefault(v => frontlet.SidewalkEntities.OfType<IIfcProduct>()
                    .Any(s => s.EntityLabel == v.Sidewalk.IfcProduct?.EntityLabel));
                // transParcial is a percentage: permTransparency 0.375 becomes 37.5. soleiraUp is
                // the highest sill height rounded, or 0 when the frontlet has none.
                var sealingFormValue = new
                {
                    acessAreaPerm = Math.Round(sealing.permArea, 2),
                    acessAreaImp = Math.Round(sealing.impermArea, 2),
                    transParcial = Math.Round(sealing.permTransparency * 100, 2),
                    soleiraUp = sealing.SillHeight.Count() > 0 ? Math.Round(sealing.SillHeight.Max(), 2) : 0
                };
                // Rounded once and reused, so increase and increaseArea always agree: an
                // enlargement of 0.004 rounds to 0 and gives increase false.
                var enlargenAreaFull = Math.Round(frontlet.EnlargementArea, 2);
                // height is the Z of the frontlet's midpoint, not a storey elevation. A null
                // SidewalkWidth stays null and a present one is rounded to two decimals.
                var frontValues = new
                {
                    frontExten = Math.Round(frontlet.Length, 2),
                    sidewalk = frontlet.SidewalkWidth is double sWidth ? Math.Round(sWidth, 2) : frontlet.SidewalkWidth,
                    increase = enlargenAreaFull > 0 ? true : false,
                    increaseArea = enlargenAreaFull,
                    height = Math.Round(frontlet.MidPoint.Z, 2),
                    sealingData = sealingFormValue
                };
                // position is fixed as "frontal" for every frontlet. The setback is rounded
                // exactly as in GetConfrontingFormValue.
                var setbackValues = new
                {
                    position = "frontal",
                    setback = setbackLength is double length ? System.Math.Round(length, 2) : setbackLength,
                    progressive = progressive,
                    ignoreSetback = ignoreSetback
                };   
                // The path lookup tries the sidewalk entity labels in order and uses the first one
                // that has a polygon line.
                return new
                {
                    type = ABNTClassifications.SidewalkPaving.Code,
                    polygonPath = FindPolygonPath(polygonalData, frontlet.SidewalkEntities
                        .Select(s => s.EntityLabel).ToList()),
                    frontValues = frontValues,
                    formData = setbackValues
                };
            }

            /// <summary>
            /// Returns the identification text of the first classification on the product whose
            /// code is in the given list, or null when none matches. Each candidate's
            /// Identification.Value.Value is read for the comparison.
            /// </summary>
            private static string GetConfrontingClassification(IIfcProduct ifcProduct, List<Classifications> classifications)
            {
                var classificationByProduct = ObjectRepository.GetClassificationByProduct(ifcProduct).FirstOrDefault(
                    c => classifications
                    .Any(classification => classification.Code == c.Identification.Value.Value.ToString()));

                return classificationByProduct == null ? null : classificationByProduct.Identification.Value.Value.ToString();
            }

            /// <summary>
            /// The lookup restricted to confronting type codes; the result becomes the entry's type
            /// property.
            /// </summary>
            private static string GetConfrontingTypeClassification(IIfcProduct ifcProduct)
            {
                return GetConfrontingClassification(ifcProduct, ABNTClassifications.Confrontings);
            }

            /// <summary>
            /// The lookup restricted to positioning codes; the result decides between "lateral" and
            /// "fundo".
            /// </summary>
            private static string GetConfrontingPositioningClassification(IIfcProduct ifcProduct)
            {
                return GetConfrontingClassification(ifcProduct, ABNTClassifications.ConfrontingPositionings);
            }

            /// <summary>
            /// Returns the points of the polygon line registered for the first label found in
            /// polygonalData.Lines, as boxed {x, y} objects. Later labels are not checked once one
            /// matches. No match gives an empty list, which serialises as [].
            /// </summary>
            private static List<object> FindPolygonPath(PolygonalData polygonalData, List<int> entityLabels)
            {
                foreach (var entityLabel in entityLabels)
                {
                    if (polygonalData.Lines.TryGetValue(entityLabel, out PolygonLine line))
                    {
                        return line.points.Select(p => new
                        {
                            x = p.X,
                            y = p.Y
                        }
                        ).ToList().ConvertAll(x => (object)x);
                    }
                }

                return new List<object>();
            }

            /// <summary>
            /// Gets the geoLocation.
            /// Estratification of model coordenation position in UTM
            /// </summary>
            /// <returns>The geoLocation.</returns>
            /// <param name="model">Model.</param>
        public static JObject GetGeoLocation(IfcStore model)
        {
            // Returns {value: {x, y}, type: "Json"} built from XbimExtensions.GetGeoLocation. On
            // any exception it shows an error box and returns an object holding only the type
            // property, so Build still gets a value to nest under originUTM.
            try
            {

                XbimExtensions.GetGeoLocation(model, out double x, out double y);

                JArray value = new JArray();
                // Serialising and then deserialising without a target type turns the POCO into a
                // JObject that can be added to the JArray.
                object originValues = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new OriginUTMValues
                {
                    x = x,
                    y = y
                }));

                value.Add(originValues);

                // The array only wraps the single object; its first child is taken back out, so
                // value is an object, not an array.
                return new JObject(new JProperty("value", value.Children().FirstOrDefault()), new JProperty("type", "Json"));
            }
            catch (Exception e)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Detalhes: " + e.Message, "Erro estratificando geoLocation", MessageBoxButton.OK, MessageBoxImage.Error);
                return new JObject(new JProperty("type", "Json"));
            }
        }

        /// <summary>
        /// Gets the direction.
        /// Estratification of model direction in UTM
        /// </summary>
        /// <returns>The direction.</returns>
        /// <param name="model">Model.</param>
        public static JObject GetDirection(IfcStore model)
        {
            // Same shape and error handling as GetGeoLocation, but the x/y pair comes from
            // XbimExtensions.GetDirection and Build nests it under directionUTM.
            try
            {
                XbimExtensions.GetDirection(model, out double x, out double y);

                JArray value = new JArray();
                object originValues = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new OriginUTMValues
                {
                    x = x,
                    y = y
                }));

                value.Add(originValues);

                return new JObject(new JProperty("value", value.Children().FirstOrDefault()), new JProperty("type", "Json"));
            }
            catch (Exception e)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Detalhes: " + e.Message, "Erro estratificando geoLocation", MessageBoxButton.OK, MessageBoxImage.Error);
                return new JObject(new JProperty("type", "Json"));
            }
        }

        /// <summary>
        /// Count the parking space by category.
        /// </summary>
        /// <returns>Quantity of parking space by category.</returns>
        /// <param name="parkingData">Parking data.</param>
        /// <param name="categoryId">Category identifier.</param>
        public static int CountParkingSpaceByCategory(ParkingData parkingData, string categoryId)
        {
            // An absent category key and a null category entry both count as 0, so callers can
            // probe any category name.
            if(!parkingData.TotalCategories.ContainsKey(categoryId))
            {
                return 0;
            }

            return parkingData.TotalCategories[categoryId]?.Spaces.Count ?? 0;
        }

        /// <summary>
        /// Create a dictionary of Garaege.
        /// </summary>
        /// <returns>Dictionary that has a IfcBuildingStory as key and GarageInfo as Value.</returns>
        /// <param name="cache">Cache.</param>
        public static Dictionary<IPersistEntity, GarageInfo> GetStoreysGarageData(DrawingControlGlobalCaches cache)
        {
            // Keeps storeys that have at least one projected garage boundary; a null collection is
            // dropped because a lifted comparison with null is false. Maps each storey entity to
            // its parking area and elevation, and to FloorOnlyGarage, computed by IsDoubleEqual
            // with 2 as its last argument.
            return cache.Storeys.Working.Values.Where(s => s.GarageBoundariesProjection3D?.Count() > 0)
                .Select(s => Tuple.Create(s.Storey as IPersistEntity, new GarageInfo{ TotalArea = s.ParkingBuiltArea, Elevation = s.Elevation , FloorOnlyGarage = DrawingControl3D.IsDoubleEqual(s.BuiltArea, s.ParkingBuiltArea, 2)})).ToDictionary(t => t.Item1, t => t.Item2);
        }

        /// <summary>
        /// Gets the garage.
        /// Estratification of Garage
        /// </summary>
        /// <returns>The garage.</returns>
        public static JObject GetGarage(List<StoreyDataItem> floors, StoreyDataItem groundFloor, Dictionary<IPersistEntity, double> propertyFloor)
        {
            // Rows added before an exception are kept: the catch only shows a message, and the
            // returned object still wraps the partly filled array.
            var value = new JArray();

            #region EstratificaoDoGaragem
            try
            {
                // Reads garage data from the static cache, not from a parameter, so floors must
                // come from the same cache for the storey match below to find entries.
                var parkingList = GetStoreysGarageData(xbimXplorer.DrawingControl.Cache);

                var groundFloorElevation = (groundFloor?.Elevation) ?? 0;

                foreach (var parking in parkingList)
                {

                    // Exact double comparison against the ground elevation: with ground at 0.0, a
                    // garage at 0.0 gives terreo (0), 3.0 gives andar (1) and -3.0 gives subsolo
                    // (-1). Without a ground floor, typeCod is 0 and type is an empty string.
                    var typeCod = groundFloor != null ? parking.Value.Elevation == groundFloorElevation ? (int)PavimentoTypeCode.Terreo :
                                                        parking.Value.Elevation > groundFloorElevation  ? (int)PavimentoTypeCode.Andar : (int)PavimentoTypeCode.Subsolo : 0;
                    var type = groundFloor != null ? parking.Value.Elevation == groundFloorElevation ? "terreo" :
                                                     parking.Value.Elevation > groundFloorElevation  ? "andar" : "subsolo" : "";
                    // No matching floor gives a null storey, so descricao is empty and id becomes
                    // "object:" with no label. More than one match throws in SingleOrDefault and
                    // lands in the catch.
                    var storey = floors.Where(f => f.Storey == parking.Key).Select(x => x.Storey).SingleOrDefault();
                    var referenceDescription = storey?.Name.Value.ToString() ?? "";
                    // propertyFloor is the built-area map from Build. The matching value is
                    // rounded, and a missing key yields the default 0; an empty map skips the
                    // lookup and gives 0.
                    var areaProp = propertyFloor.Count > 0 ? Convert.ToDouble(propertyFloor.Where(prop => prop.Key == parking.Key).Select(s => Math.Round(s.Value, 2)).SingleOrDefault()) : 0;
                    var reference = "object:" + storey?.EntityLabel;

                    var pavimento = new JObject
                    {
                        {"typeCod", typeCod },
                        {"type", type },
                        {"area", areaProp },
                        {"descricao", referenceDescription },
                        {"quantidade", 1 },
                        {"id", reference }
                    };

                    // Storeys whose parking area rounds to 0.00 are dropped here, even though they
                    // passed the boundary filter in GetStoreysGarageData.
                    var garageAr = Math.Round(parking.Value.TotalArea, 2);

                    if (garageAr > 0)
                    {
                        var somenteGaragem = parking.Value.FloorOnlyGarage;

                        value.Add(new JObject
                        {
                            { "pavimento", pavimento },
                            { "area", garageAr },
                            { "somenteGaragem", somenteGaragem }
                        });
                    }

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Detalhes: " + e.Message, "Erro estratificando Garagem", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            #endregion

            return new JObject(new JProperty("value", value), new JProperty("type", "Json"));
        }

        /// <summary>
        /// Gets the total area property floors.
        /// </summary>
        /// <returns>The total area property floors.</returns>
        /// <param name="floors">Floors.</param>
        public static Dictionary<IPersistEntity, double> GetTotalAreaPropertyFloors(List<IIfcBuildingStorey> floors)
        {
          // Maps each given storey found in the cache's working storeys to its ProjectedArea.
          // Storeys missing from the cache are skipped rather than mapped to 0, and a storey
          // listed twice makes Dictionary.Add throw.
          Dictionary<IPersistEntity, StoreyDataItem> cacheStorey = xbimXplorer.DrawingControl != null && xbimXplorer.DrawingControl.Cache != null ? xbimXplorer.DrawingControl.Cache.Storeys.Working : null;
          var areaProjFloor = new Dictionary<IPersistEntity, double>();
          foreach (var floor in floors)
          {
            if (cacheStorey.ContainsKey(floor))
            {
              StoreyDataItem storey = cacheStorey[floor];
              areaProjFloor.Add(floor, storey.ProjectedArea);
            }
          }

          return areaProjFloor;
        }

        /// <summary>
        /// Gets the built area property floors.
        /// </summary>
        /// <returns>The built area property floors.</returns>
        /// <param name="floors">Floors.</param>
        public static Dictionary<IPersistEntity, double> GetBuiltAreaPropertyFloors(List<IIfcBuildingStorey> floors)
        {
          // Same lookup as GetTotalAreaPropertyFloors, using BuiltArea. Build passes this map to
          // both GetPavimentos and GetGarage as their area source.
          Dictionary<IPersistEntity, StoreyDataItem> cacheStorey = xbimXplorer.DrawingControl != null && xbimXplorer.DrawingControl.Cache != null ? xbimXplorer.DrawingControl.Cache.Storeys.Working : null;
          var areaBuiltFloor = new Dictionary<IPersistEntity, double>();
          foreach (var floor in floors)
          {
            if (cacheStorey.ContainsKey(floor))
            {
              StoreyDataItem storey = cacheStorey[floor];
              areaBuiltFloor.Add(floor, storey.BuiltArea);
            }
          }

          return areaBuiltFloor;
        }

        /// <summary>
        /// Gets the covered area property floors.
        /// </summary>
        /// <returns>The covered area property floors.</returns>
        /// <param name="floors">Floors.</param>
        public static Dictionary<IPersistEntity, double> GetCoveredAreaPropertyFloors(List<IIfcBuildingStorey> floors)
        {
          // Same lookup as GetTotalAreaPropertyFloors, using CoveredArea.
          Dictionary<IPersistEntity, StoreyDataItem> cacheStorey = xbimXplorer.DrawingControl != null && xbimXplorer.DrawingControl.Cache != null ? xbimXplorer.DrawingControl.Cache.Storeys.Working : null;
          var areaCoveredFloor = new Dictionary<IPersistEntity, double>();
          foreach (var floor in floors)
          {
            if (cacheStorey.ContainsKey(floor))
            {
              StoreyDataItem storey = cacheStorey[floor];
              areaCoveredFloor.Add(floor, storey.CoveredArea);
            }
          }
          
          return areaCoveredFloor;
        }

        public static List<XbimExtensions.GroupStruct> GetCountResidenceTypes(IfcStore model, out int countResidence)
        {
            // Groups housing units by type name, the key's Item2, and returns one GroupStruct per
            // distinct name: its unit count, its average built area per unit, and the Z-projected
            // IIfcSpace area of the matching IFC group. countResidence is the total number of
            // units across all types.
            var structReturn = new List<XbimExtensions.GroupStruct>();

            var classifications = new List<string>();
            classifications.Add(ABNTClassifications.Residence.Code);
            // IIfcGroup instances classified as residences; below, each type name is matched
            // against their ObjectType.
            var listIfcGroup = ObjectRepository.GetListElementByClassification(classifications, model).OfType<IIfcGroup>().ToList();
            // Falls back to an empty map when housing areas are missing, which gives
            // countResidence 0 and an empty result list.
            var listGroup = xbimXplorer.DrawingControl.Cache.Built.housingAreas != null && xbimXplorer.DrawingControl.Cache.Built.housingAreas.HousingAreasFullBuilding != null ? 
                            xbimXplorer.DrawingControl.Cache.Built.housingAreas.HousingAreasFullBuilding : new Dictionary<Tuple<int, string>, double>();
            countResidence = listGroup.Count();
            listGroup.ToList().ForEach(housingUnit =>
            {
                var unidDataToAdd = new XbimExtensions.GroupStruct();
                // A type is added only once; types are matched by their whole name.
                if (structReturn.Count() == 0 ||
                    (structReturn.Count() > 0 &&
                        structReturn.Where(s => s.typeGroup == housingUnit.Key.Item2).Count() == 0))
                {
                    // Starts at 0 for each new type and is filled through ref by
                    // GetProductProjectionZAreaTotals.
                    double areatypes = 0;

                    unidDataToAdd.typeGroup = housingUnit.Key.Item2;
                    unidDataToAdd.countTypes = listGroup
                                                    .Where(w => w.Key.Item2.ToString() == housingUnit.Key.Item2).Count();
                    var _builtAreaType = listGroup.Where(w => w.Key.Item2.ToString() == housingUnit.Key.Item2)
                                                  .Sum(s => s.Value);
                    // Average built area per unit: three units of type A summing 150.0 give 50.0.
                    // countTypes is at least 1 here because the current unit matches its own type.
                    unidDataToAdd.builtAreaType = _builtAreaType > 0 ? _builtAreaType / unidDataToAdd.countTypes : 0;
                    // Takes the first residence IFC group whose ObjectType is the type name,
                    // and collects its products.
                    var group = ObjectRepository.GetListProductsByGroup(listIfcGroup.Where(w =>
                        w.ObjectType.Value.ToString() == housingUnit.Key.Item2).ToList().FirstOrDefault());
                    // When no residence group has this ObjectType, areaType keeps its default
                    // value and the entry is still added.
                    if (group != null)
                    {
                        xbimXplorer.DrawingControl.GetProductProjectionZAreaTotals<IIfcSpace>(group, ref areatypes);
                        unidDataToAdd.areaType = areatypes;
                    }
                    structReturn.Add(unidDataToAdd);
                }
            });

            return structReturn;
        }

        public static JObject GetUnidHabitacional(List<XbimExtensions.GroupStruct> listGroupsResidence)
        {
            // One row per residence type: descricao is the type name, quantidade its unit count,
            // area the rounded projected space area, and accArea the rounded average built area
            // per unit.
            var value = new JArray();

            #region UnidadeHabitacional
            try
            {
                listGroupsResidence.ForEach(unid =>
                {
                    var descricao = unid.typeGroup;
                    var quantidade = unid.countTypes;
                    var area = Math.Round(unid.areaType, 2);
                    var accArea = Math.Round(unid.builtAreaType, 2);

                    value.Add(new JObject
                        {
                            { "descricao", descricao },
                            { "quantidade", quantidade },
                            { "area", area },
                            { "accArea", accArea }
                        });
                });
            }
            catch (Exception e)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Detalhes: " + e.Message, "Erro estratificando Unidade Habitacional", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            #endregion

            return new JObject(new JProperty("value", value), new JProperty("type", "Json"));
        }

        /// <summary>
        /// Gets the front let info.
        /// </summary>
        /// <returns>The front let info.</returns>
        /// <param name="frontLetExtension">Front let extension.</param>
        /// <param name="depthConstruction">Depth construction.</param>
        /// <param name="slopeName">Slope name.</param>
        /// <param name="slopeValue">Slope value.</param>
        /// <param name="groundFloor">Ground floor.</param>
        /// <param name="model">Model.</param>
        public static void GetFrontLetInfo(out double frontLetExtension, out double depthConstruction, out string slopeName, out double slopeValue, IIfcBuildingStorey groundFloor, IfcStore model)
        {
            var hasFrontlet = xbimXplorer.DrawingControl.Cache.Frontlet.Items != null && xbimXplorer.DrawingControl.Cache.Frontlet.Items.Count > 0;

            var sidewalkProducts = xbimXplorer.DrawingControl.Cache.Frontlet.Items.SelectMany(s => s.SidewalkEntities).OfType<IIfcProduct>().ToList();

            // The outputs are initialised to zero or empty values and stay that way when there is
            // no frontlet.
            frontLetExtension = 0;

            depthConstruction = 0;

            slopeName = string.Empty;
            
            slopeValue = 0;

            if (hasFrontlet)
            {
                
                var classifications = new List<string>();
                classifications.Add(ABNTClassifications.MainBuildingAccess.Code);
                // The first product classified as main building access decides the reference
                // storey. Without such a product, or when its storey is not found, the ground
                // floor passed in is used instead.
                var productFrontletReference = XbimExtensions.GetProductsByClassification(model, classifications).FirstOrDefault();
                var storeyRefFrontlet = (productFrontletReference != null ? ObjectRepository.GetStorey(productFrontletReference) : null) ?? groundFloor;

                // Returns the entity label of the sidewalk slab to use as reference; the frontlet
                // whose sidewalk entities contain that label is chosen below.
                var slabEntityLabel = XbimExtensions.GetFrontLetExtensionReference(storeyRefFrontlet, sidewalkProducts);

                var frontLetExt = xbimXplorer.DrawingControl.Cache.Frontlet.Items.Where(i => i.SidewalkEntities.Where(s => s.EntityLabel == slabEntityLabel).Count() > 0).FirstOrDefault();

                // frontLetExt is read without a null check, so the reference label must belong to
                // one of the cached frontlets.
                frontLetExtension = frontLetExt.Length;

                // A non-positive site length becomes 0, and Build then leaves frontLetExt out of
                // the body.
                depthConstruction = frontLetExt.SiteLength > 0 ? Math.Round(frontLetExt.SiteLength, 2) : 0;

                slopeValue = frontLetExt.SlopeInPercentage;

                // The sign of SlopeInDegrees picks the name: -2 gives DECLIVE, 2 gives ACLIVE and
                // 0 gives PLANO. Only ACLIVE lets slopeValue reach the body, as cliveAltura.
                slopeName = frontLetExt.SlopeInDegrees < 0 ? "DECLIVE" : frontLetExt.SlopeInDegrees > 0 ? "ACLIVE" : "PLANO";
            }
        }

        /// <summary>
        /// Gets the GLP.
        /// Check if project has Gas GlP room
        /// </summary>
        /// <returns>The GLP.</returns>
        /// <param name="model">Model.</param>
        public static JObject GetGLP(IfcStore model)
        {
            try
            {
                // true when at least one product carries the gas room classification. On an
                // exception an empty object is returned after the error box.
                var value = XbimExtensions.GetProductsByClassification(model, ABNTClassifications.GasRoom.Code).Count() > 0;

                return new JObject(new JProperty("value", value));
            }
            catch (Exception e)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Detalhes: " + e.Message, "Erro estratificando GLP", MessageBoxButton.OK, MessageBoxImage.Error);
                return new JObject();
            }
        }

        public static void GetBasicInfoConstruct(IfcStore model, out List<StoreyDataItem> floors, out StoreyDataItem groundFloor, out StoreyDataItem topFloor, out string address, out IIfcSpace hall, out StoreyDataItem storeyHall)
        {
            // floors is null when the cache has no working storeys, and every storey output
            // derived from it is then null as well.
            floors = xbimXplorer.DrawingControl.Cache.Storeys.Working.Any() ? xbimXplorer.DrawingControl.Cache.Storeys.Working.Select(x => x.Value).ToList() : null;

            var groundFloorStorey = XbimExtensions.GetGroundFloor(model);
            var topFloorStorey = XbimExtensions.GetTopFloor(model);

            address = XbimExtensions.GetAddress(model);

            hall = XbimExtensions.GetEnterHall(model);
            var storeyHallStorey = XbimExtensions.GetStoreyByProduct(hall);

            // Model storeys are matched to cache entries by EntityLabel. A null model storey
            // compares each int label with a null int?, which never matches, so the output is
            // null.
            groundFloor = floors?.Where(x => x.Storey.EntityLabel == groundFloorStorey?.EntityLabel).FirstOrDefault();
            topFloor = floors?.Where(x => x.Storey.EntityLabel == topFloorStorey?.EntityLabel).FirstOrDefault();
            storeyHall = floors?.Where(x => x.Storey.EntityLabel == storeyHallStorey?.EntityLabel).FirstOrDefault();
        }

        public static void GetIPInfo(IfcStore model, out double volumeRainwaterTank, out double unpavedArea)
        {
            // Tank volume is summed from scene meshes by GetRainwaterTank; the unpaved area is
            // read directly from cache.IP.
            volumeRainwaterTank = GetRainwaterTank(model);

            unpavedArea = xbimXplorer.DrawingControl.Cache.IP.UnpavedArea;
        }

        public static void GetGabInfo(out bool gabCalculated, out double gabValue, out double zMax, out double centerSiteElevation)
        {
            // gabCalculated is always set to true. gabValue is ga.Height, and zMax falls back to 0
            // when ga.ZMax is null. centerSiteElevation is the Z of the site centroid.
            var ga = xbimXplorer.DrawingControl.Cache.GA;

            gabCalculated = true;

            gabValue = ga.Height;

            zMax = ga.ZMax is double maxZposition ? maxZposition : 0;

            centerSiteElevation = xbimXplorer.DrawingControl.Cache.Site.centroid.Z;
        }

        public static double GetAreaOcupadaIO()
        {
            // The occupation area, or 0 when none was computed, rounded to two decimals; Build
            // adds areaOccupada only when this is positive.
            var area = xbimXplorer.DrawingControl.Cache.Built.occupationArea != null ? xbimXplorer.DrawingControl.Cache.Built.occupationArea.Area : 0;
            return Math.Round(area, 2);
        }

        public static JObject GetAccValues()
        {
            try
            {
                // Turns the per-category exception counts into flags, each true when its value is
                // positive; a missing key reads as the default 0 and gives false. An empty object
                // is returned when there are no counts or after an error.
                var accValues = xbimXplorer.DrawingControl.Cache.Built.exceptionAreas?.ExceptionBuiltCountByCategory;
                if (accValues != null && accValues.Count() > 0)
                {
                    var isAcessAreaValid = accValues.Where(w => w.Key.Equals("VerticalCirculationAreaOfCommonUse")).Select(s => s.Value).FirstOrDefault();
                    var isCommonArea = accValues.Where(w => w.Key.Equals("TechnicalAreasOfCommonOrSpecializedUse")).Select(s => s.Value).FirstOrDefault();
                    var isHallsAreaValid = accValues.Where(w => w.Key.Equals("AccessHallAndElevatorsHall")).Select(s => s.Value).FirstOrDefault();
                    var isCirculationsValid = accValues.Where(w => w.Key.Equals("CommonHorizontalCirculation")).Select(s => s.Value).FirstOrDefault();
                    var isBalconiesValid = accValues.Where(w => w.Key.Equals("Balconies")).Select(s => s.Value).FirstOrDefault();
                    var isGardensAndPlanters = accValues.Where(w => w.Key.Equals("GardensAndPlantersArea")).Select(s => s.Value).FirstOrDefault();
                    var isTicketOfficeGuardHouseValid = accValues.Where(w => w.Key.Equals("TicketOffice_Ordinances_Guardhouse")).Select(s => s.Value).FirstOrDefault();
                    var isPrivateDepositAreaUpTo5M = accValues.Where(w => w.Key.Equals("PrivateDepositAreaUpTo5M")).Select(s => s.Value).FirstOrDefault();
                    var isProductionArea = accValues.Where(w => w.Key.Equals("CommonUseArea")).Select(s => s.Value).FirstOrDefault();
                    var isGLP = accValues.Where(w => w.Key.Equals("GasRoom")).Select(s => s.Value).FirstOrDefault();
                    // Gas room counts are folded into the common-area value, so CommonArea is true
                    // when either category is positive.
                    isCommonArea += isGLP;

                    // Sums the first value of each residence wall entry, where an empty value
                    // sequence contributes 0; missing wall data gives 0.
                    var isWallMultifunction = xbimXplorer.DrawingControl.Cache.Built.residenceWalls != null && xbimXplorer.DrawingControl.Cache.Built.residenceWalls.Walls != null ?
                    xbimXplorer.DrawingControl.Cache.Built.residenceWalls.Walls.Sum(s => s.Value.FirstOrDefault()) : 0;

                    // Uses the same storey filter as GetGarage but without rounding, so an area of
                    // 0.001 sets GarageArea true even though GetGarage emits no row for it.
                    var accGarageArea = GetStoreysGarageData(xbimXplorer.DrawingControl.Cache).Sum(x => x.Value.TotalArea);

                    var accValuesExpando = new
                    {
                        AccessAreaValid = new
                        {
                            value = isAcessAreaValid > 0
                        },
                        CommonArea = new
                        {
                            value = isCommonArea > 0
                        },
                        HallsAreaValid = new
                        {
                            value = isHallsAreaValid > 0
                        },
                        CirculationsValid = new
                        {
                            value = isCirculationsValid > 0
                        },
                        BalconiesValid = new
                        {
                            value = isBalconiesValid > 0
                        },
                        GardensAndPlanters = new
                        {
                            value = isGardensAndPlanters > 0
                        },
                        TicketOfficeGuardHouse = new
                        {
                            value = isTicketOfficeGuardHouseValid > 0
                        },
                        GarageArea = new
                        {
                            value = accGarageArea > 0
                        },
                        PrivateDepositUpTo5M = new
                        {
                            value = isPrivateDepositAreaUpTo5M > 0
                        },
                        ProductionArea = new
                        {
                            value = isProductionArea > 0
                        },
                        WallMultiFunction = new
                        {
                            value = isWallMultifunction > 0
                        }
                    };

                    // Each member becomes {"Name": {"value": bool}} at the top level of the
                    // returned object, and Build merges those properties directly into the body.
                    return JObject.FromObject(accValuesExpando);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Detalhes: " + e.Message, "Erro estratificando áreas para ACC", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return new JObject();
        }

        private static double GetRainwaterTank(IfcStore model)
        {
            // For each product classified as a rainwater reservoir, finds the first scene mesh
            // that lists the product's label and adds its volume. A product without a mesh adds
            // nothing, and no reservoirs give 0.
            double volumeTank = 0;
            var RainwaterTank = XbimExtensions.GetProductsByClassification(model, new List<string> { ABNTClassifications.RainwaterReservoir.Code });
            RainwaterTank.ForEach(r =>
            {

                var tankMesh = RainwaterTank != null ? xbimXplorer.DrawingControl.ViewModel.SceneGeometry.OfType<IfcProductMeshGeometry3D>().Where(i => i.IfcEntities.Any(e => e.EntityLabel == r.EntityLabel)).FirstOrDefault() : null;
                
                if (tankMesh != null)
                {
                    // Of GetMeasures' outputs only the volume is kept; the rest are discarded.
                    tankMesh.GetMeasures(out var _, out var _, out var _, out double _, out double volume, out var _, out var _, out var _);
                    volumeTank += volume;
                }
            });

            return volumeTank;
        }

        /// <summary>
        /// Builds the json request parameter.
        /// Generates the json request body to send to the workflow
        /// </summary>
        /// <returns>The json request parameter.</returns>
        /// <param name="model">Model.</param>
        /// <param name="drawingControl">Drawing control.</param>
        public static JObject Build(IfcStore model, DrawingControl3D drawingControl)
        {
            // Stops with OperationCanceledException before any cache data is read when the model
            // is not a valid IFC file or the cache is null.
            if (!XbimExtensions.ValidIFCFile(model) || xbimXplorer.DrawingControl.Cache == null)
            {
                throw new OperationCanceledException("IFC project file not ready to estratification...");

            }
            
            // The drawingControl parameter is used only for the zero-elevation storey below; every
            // other read goes through xbimXplorer.DrawingControl.Cache.
            var cache = xbimXplorer.DrawingControl.Cache;

            #region AcessPrincipals
            int countResidence;
            // countResidence is sent as numESC, and the grouped types feed unidHabitacional.
            List<XbimExtensions.GroupStruct> listGroupsResidence = GetCountResidenceTypes(model, out countResidence);

            #endregion

            List<StoreyDataItem> floors;
            StoreyDataItem groundFloor;
            StoreyDataItem topFloor;
            string address;
            IIfcSpace hall;
            StoreyDataItem storeyHall;

            // These outputs must come before the lines below, which use the cache storey items
            // rather than model storeys.
            GetBasicInfoConstruct(model, out floors, out groundFloor, out topFloor, out address, out hall, out storeyHall);

            // Without a recognised ground floor the reference elevation is 0.
            var storeysConfrontingsAndFrontletsFullInfo = GetStoreysConfrontingsAndFrontletsFullInfo(groundFloor?.Storey, cache);

            // The simplified polygon is appended at the end as $bim_poligonal.
            var polygonSimplified = GetPolygon(cache.Polygonal.simplifiedPoints);

            var parkingData = cache.Parking;

            // Built area per storey, used as the area source for both Pavimentos and garageData.
            var pavimentosProps = GetBuiltAreaPropertyFloors(floors.Select(x => x.Storey).ToList());

            #region BasicInfo
            // Elevation of the cache's PBZPAStorey, or 0 when that storey or its elevation is
            // missing; it is sent as cotaOrigin only when positive.
            var zeroElevation = (double)(drawingControl.Cache.Storeys.PBZPAStorey?.Elevation?.Value ?? 0d);

            var occupationArea = GetAreaOcupadaIO();

            double frontLetExtension;
            double depthConstruction;
            string slopeName;
            double slopeValue;
            
            // These outputs drive projType and cliveAltura, and the optional frontLetExt property.
            GetFrontLetInfo(out frontLetExtension, out depthConstruction, out slopeName, out slopeValue, groundFloor?.Storey, model);
            // Whether any product is classified as fire control center is sent as the incineratorRoom value.
            var fireControlCenters = XbimExtensions.GetProductsByClassification(model, ABNTClassifications.FireControlCenter.Code);
            #endregion

            #region DocumentacaoAuxiliar
            double volumeRainwaterTank;
            double unpavedArea;
            // volumeRainwaterTank feeds both centralCombate, as a positive check, and caixaAgua;
            // unpavedArea is appended later only when positive.
            GetIPInfo(model, out volumeRainwaterTank, out unpavedArea);

            #endregion

            #region GAB
            bool gabCalculated;
            double gabValue, zMax, centerSiteElevation;

            // Only gabValue, zMax and centerSiteElevation reach the body; gabCalculated is filled
            // but not sent.
            GetGabInfo(out gabCalculated, out gabValue, out zMax, out centerSiteElevation);

            #endregion


            #region Dados
            // The fixed part of the body: every property here is emitted even when zero, empty or
            // false. Anonymous member names become JSON keys exactly as written, so renaming one
            // changes the output. parkingException is true when the invalid-space count used for
            // parkingSpacesException is positive.
            var projectData = new
            {
                appModule = new
                {
                    name = App.VERSION,
                    type = "String",
                    value = new {}
                },
                projectModule = new
                {
                    name = "Multiresidencial R3-01",
                    type = "String",
                    value = new {}
                },
                numBus = new
                {
                    value = 1
                },
                numESC = new
                {
                    value = countResidence
                },
                projType = new
                {
                    value = slopeName
                },
                cliveAltura = new
                {
                    value = slopeName.Equals("ACLIVE") ? slopeValue : 0
                },
                areaPermitida = new
                {
                    value = cache.Polygonal.Area
                },
                areaTerreno = new
                {
                    value = cache.Site.topologyArea
                },
                areaRegistro = new
                {
                    value = cache.Site.scriptureArea
                },
                Pavimentos = GetPavimentos(floors, groundFloor, topFloor, pavimentosProps),
                garageData = GetGarage(floors, groundFloor, pavimentosProps),
                unidHabitacional = GetUnidHabitacional(listGroupsResidence),
                incineratorRoom = new
                {
                    value = fireControlCenters.Count() > 0
                },
                parkingException = new {
                    value = CountParkingSpaceByCategory(parkingData, "invalidParkingSpaces") > 0
                },
                parkingSpacesException = new
                {
                    value = CountParkingSpaceByCategory(parkingData, "invalidParkingSpaces")
                },
                parkingSpacesMin2_5x5Count = new
                {
                    value = CountParkingSpaceByCategory(parkingData, "validParkingSpacesMin2_5x5")
                },
                parkingSpacesMin2_3x4_5Count = new
                {
                    value = CountParkingSpaceByCategory(parkingData, "validParkingSpacesMin2_3x4_5")
                },
                parkingSpacesObstructedCount = new
                {
                    value = CountParkingSpaceByCategory(parkingData, ABNTClassifications.BlockedParkingSpace.Code)
                },
                parkingSpacesFreeCount = new
                {
                    value = CountParkingSpaceByCategory(parkingData, ABNTClassifications.FreeParkingSpace.Code)
                },
                pcdParkingSpaceCount = new
                {
                    value = CountParkingSpaceByCategory(parkingData, ABNTClassifications.PCD.Code)
                },
                parkingSpacesBikeCount = new
                {
                    value = CountParkingSpaceByCategory(parkingData, ABNTClassifications.Bicycles.Code)
                },
                parkingSpacesMotorbikeCount = new
                {
                    value = CountParkingSpaceByCategory(parkingData, ABNTClassifications.Motorcycles.Code)
                },
                parkingSpacesIdosCount = new
                {
                    value = CountParkingSpaceByCategory(parkingData, ABNTClassifications.Seniors.Code)
                },
                parkingSpacesElectricCarCount = new
                {
                    value = CountParkingSpaceByCategory(parkingData, ABNTClassifications.ElectricalVehicles.Code)
                },
                centralCombate = new
                {
                    value = volumeRainwaterTank > 0
                },
                caixaAgua = new
                {
                    value = volumeRainwaterTank
                },
                gabDaValue = new
                {
                    value = gabValue
                },
                umDaMaxValue = new
                {
                    value = zMax
                },
                autorSitio = new
                {
                    value = string.Empty
                },
                nbr15575_4 = new
                {
                    value = hall != null
                },
                umDaRef = new
                {
                    value = centerSiteElevation
                }
            };
			#endregion

            // JObject.FromObject merges the anonymous objects and the JObjects returned by
            // GetPavimentos, GetGarage and GetUnidHabitacional into one tree; optional properties
            // are appended after this.
            var body = JObject.FromObject(projectData);

            #region Estratificacao_Editor_Confrontantes_Ate_12m

            // Each optional block serialises a one-property anonymous object and adds its single
            // JProperty to the body. JObject.Add throws if a property of that name already exists,
            // so these keys must stay distinct from the fixed ones.
            if (depthConstruction > 0)
            {
                var frontLetexpando = new
                {
                    frontLetExt = new
                    {
                        value = depthConstruction
                    }
                };
                JObject frontLetToken = JObject.FromObject(frontLetexpando);
                body.Add(frontLetToken.Children().First());
            }

            // The occupation area goes under the key areaOccupada.
            if (occupationArea > 0)
            {
                var occupationAreaRow = new
                {
                    areaOccupada = new
                    {
                        value = occupationArea
                    }
                };

                JObject occupationAreaToken = JObject.FromObject(occupationAreaRow);

                body.Add(occupationAreaToken.Children().First());

            }

            // The unpaved area goes under the separate key areaOcupada, rounded to two decimals,
            // so it can sit beside areaOccupada.
            if(unpavedArea > 0)
            {
                var unpavedAreaRow = new
                {
                    areaOcupada = new
                    {
                         value = Math.Round(unpavedArea, 2)
                    }
                };

                JObject unpavedAreaToken = JObject.FromObject(unpavedAreaRow);

                body.Add(unpavedAreaToken.Children().First());
            }

            // Each semi-permeable entry becomes {area, absorcao}, with absorption scaled to a
            // percentage: 0.3 becomes 30.
            if(cache.IP.SemiPermeableData.Count > 0)
            {
                var semiPermeableRow = new
                {
                    areasPermeaveisData = new
                    {
                        value = cache.IP.SemiPermeableData
                                        .Select(semiPermeable => new { area = Math.Round(semiPermeable.Value.Area, 2), absorcao = Math.Round(semiPermeable.Value.Absorption * 100, 2) })
                    }
                };

                JObject semiPermeableToken = JObject.FromObject(semiPermeableRow);

                body.Add(semiPermeableToken.Children().First());
            }

            if(topFloor != null)
            {
                var z = topFloor.Elevation;

                // cotaR15 is the top floor's base elevation, added only when positive; a top floor
                // at or below 0 adds nothing.
                if (z > 0)
                {
                    var zTopFloorExpando = new
                    {
                        cotaR15 = new
                        {
                            value = Math.Round(z, 2)
                        }
                    };

                    JObject zTopFloorToken = JObject.FromObject(zTopFloorExpando);

                    body.Add(zTopFloorToken.Children().First());
                }
            }

            // cotaOrigin is added only for a positive zero-elevation storey, so a value of 0 or
            // below is left out.
            if(zeroElevation > 0)
            {
                var zZeroExpando = new
                {
                    cotaOrigin = new
                    {
                        value = Math.Round(zeroElevation, 2)
                    }
                };

                JObject zZeroToken = JObject.FromObject(zZeroExpando);

                body.Add(zZeroToken.Children().First());

            }

            // cotaNB is the elevation of the storey holding the entrance hall, added only when
            // that storey was found and lies above 0.
            if(storeyHall != null && storeyHall.Elevation > 0)
            {
                var zExpando = new
                {
                    cotaNB = new
                    {
                        value = Math.Round(storeyHall.Elevation, 2)
                    }
                };

                JObject zToken = JObject.FromObject(zExpando);

                body.Add(zToken.Children().First());
            }


            #endregion

            // An empty object from GetAccValues, when there is no data or an error, contributes no
            // properties.
            var accValues = GetAccValues();

            body.Add(accValues.Children());

            // Geolocation and direction are always nested; after a failed lookup each holds only
            // its type property.
            body.Add("originUTM", Newtonsoft.Json.Linq.JToken.FromObject(GetGeoLocation(model)));
            body.Add("directionUTM", Newtonsoft.Json.Linq.JToken.FromObject(GetDirection(model)));
            body.Add("$bim_poligonal", JArray.FromObject(polygonSimplified));
            // An array of arrays, with one inner array per storey section in the order built by
            // GetStoreysConfrontingsAndFrontletsFullInfo.
            body.Add("$bim_confrontantes", JArray.FromObject(storeysConfrontingsAndFrontletsFullInfo));

            try
            {
                // Writes the same body as compact JSON to exported_IFC_Data.json in the log file's
                // folder, replacing any earlier copy. A write failure is only logged and does not
                // stop the body from being returned.
                File.WriteAllText(Path.GetDirectoryName(BaseLogEx.FileFullPath) + @"\exported_IFC_Data.json", JsonConvert.SerializeObject(body));
            }
            catch (Exception ex)
            {
                BaseLogEx.AddError(ex);
            }

            return body;
        }

        public static JObject GetPavimentos(List<StoreyDataItem> floors, StoreyDataItem groundFloor, StoreyDataItem topFloor, Dictionary<IPersistEntity, double> propertyFloor)
        {
            // One row per floor, highest first. Rows added before an exception stay in the array,
            // because the catch only reports the error.
            var value = new JArray();

                #region EstratificacaoDePavimentos
            try
            {
                // A missing ground floor uses 0 as the reference; a missing top floor uses
                // double.MaxValue, so no floor is classed as cobertura.
                var zeroElevation = (groundFloor?.Elevation) ?? 0;
                var topElevation = (topFloor?.Elevation) ?? double.MaxValue;
                // Sorts on each elevation cast to float; elevations that are equal at float
                // precision keep their cache order, because OrderByDescending is stable.
                foreach (var floor in floors.OrderByDescending(x => (float)x.Elevation))
                {

                    var elevationRecord = floor.Elevation;

                    // Checks run in order (top, ground, below ground, otherwise andar) with exact
                    // equality. With top 30.0 and ground 0.0: 30.0 is cobertura (2), 0.0 terreo
                    // (0), -3.0 subsolo (-1) and 3.0 andar (1). If top equals ground, that floor
                    // is cobertura.
                    var type = elevationRecord == topElevation  ? PavimentoTypeCode.Cobertura.ToString().ToLower() :
                               elevationRecord == zeroElevation ? PavimentoTypeCode.Terreo.ToString().ToLower() :
                               elevationRecord < zeroElevation  ? PavimentoTypeCode.Subsolo.ToString().ToLower() : PavimentoTypeCode.Andar.ToString().ToLower();

                    var typeCod = elevationRecord == topElevation  ? (int)PavimentoTypeCode.Cobertura :
                                  elevationRecord == zeroElevation ? (int)PavimentoTypeCode.Terreo : 
                                  elevationRecord < zeroElevation  ? (int)PavimentoTypeCode.Subsolo : (int)PavimentoTypeCode.Andar;

                    // The floor's value from the built-area map, or 0 when the floor is absent or
                    // the map is null.
                    var areaProp = Convert.ToDouble(propertyFloor != null ? propertyFloor.Where(prop => prop.Key == floor.Storey).Select(s => s.Value).SingleOrDefault() : 0);

                    var allGrossAreaProp = floor.ExceptionBuiltArea;

                    // descricao uses Storey.Name.ToString(), and id is "object:" followed by the
                    // entity label, the same form GetGarage uses to refer to storeys.
                    value.Add(new JObject
                    {
                        {"typeCod", typeCod },
                        {"type", type },
                        {"cotaNivel", Math.Round(elevationRecord, 2) },
                        {"area", Math.Round(areaProp, 2) },
                        {"areaExcecao", Math.Round(allGrossAreaProp, 2) },
                        {"descricao", floor.Storey.Name.ToString() },
                        {"quantidade", 1 },
                        {"id", "object:" + floor.Storey.EntityLabel }
                    });

                }
            }
            catch (Exception e)
            {
                // A failure on one floor ends the loop; only the rows already added are returned.
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Detalhes: " + e.Message, "Erro estratificando Pavimentos", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            #endregion
            
            return new JObject(new JProperty("value", value), new JProperty("type", "Json"));
        }
    }
}
