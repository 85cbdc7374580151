/*
 * Builds the flat list of labelled property rows shown in the project panel from an IFC store and
 * the geometry caches of a 3D drawing control. LoadModel clears all state, keeps the model and
 * control, and, when the site has geometry, runs the Set*Info methods in a fixed order. Each of
 * those methods can append rows grouped by a header string in PropertySetName, so the order of the
 * calls is the order of the rows. Storey and garage rows are first built into their own cache
 * lists and then copied into the shared data set. SetProperties hands the gathered rows to a bound
 * collection. UpdateModel re-runs only the coefficient and occupation steps, which find their
 * earlier rows by header and name and overwrite the values in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvavio.Bim;
using Xbim.Ifc;
using Xbim.Presentation;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;
using Xbim.Ifc4.ProductExtension;
using System.Windows.Media.Media3D;
using Zalvavio.Core;
using Zalvavio.Wpf;

namespace XbimXplorer.Control
{
    /// <summary>
    /// The constructor is private and Instance is created once, so every public method works on and
    /// returns that single shared object.
    /// </summary>
    public class ProjectPanelModel
    {
        #region Model Headers
        /// <summary>
        /// Each header string becomes the PropertySetName of the rows that share it. SetUcInfo,
        /// SetOiInfo and SetHousingInfo also match on these values, together with the row Name, to
        /// find rows added earlier. Changing a header text therefore changes both the grouping and
        /// that lookup.
        /// </summary>
        private static readonly string _basicInfoText = "Informações Sobre a Construção";

        private static readonly string _areasText = "Informações Sobre Áreas";
        private static readonly string _testadasText = "Informações Sobre Testadas";

        private static readonly string _storeysInfoText = "Informações Sobre Pavimentos";
        private static readonly string _storeysTotalAreaText = "Áreas dos Pavimentos";
        private static readonly string _storeysBuiltAreaText = "Áreas Construídas";
        private static readonly string _storeysBuiltExceptionAreaText = "Áreas Construídas de Exceção";
        private static readonly string _storeyAccAreaText = "Áreas Construídas Computáveis (ACC)";
        private static readonly string _storeysCoveredAreaText = "Áreas Cobertas";

        private static readonly string _garagesInfoText = "Informações sobre Garagens";
        private static readonly string _garagesText = "Área Construída de Garagens";


        private static readonly string _pbzpaText = "Altura Total da Edificação";

        private static readonly string _ipText = "Índice de Permeabilidade";

        private static readonly string _gaText = "Gabarito de Altura";

        private static readonly string _lvText = "Limite de Vedação";

        private static readonly string _setbackText = "Recuos";

        private static readonly string _ucText = "Coeficiente de Aproveitamento";
        private static readonly string _oiText = "Índice de Ocupação";
        private static readonly string _housingText = "Unidades Habitacionais";

        #endregion

        #region Singleton
        /// <summary>
        /// The returned Instance is the same object the methods ran on, because no other instance
        /// can be built outside this class.
        /// </summary>
        public static ProjectPanelModel Instance { get; private set; } = new ProjectPanelModel();
        #endregion

        /// <summary>
        /// Set by LoadModel and reset to null by UnloadModel. SetBuildingInfo, SetStoreysInfo and
        /// SetGaragesInfo read it, so those steps need a loaded model.
        /// </summary>
        IfcStore _ifcModel = null;
        /// <summary>
        /// All rows in display order. Most steps only append to it; the UC, OI and housing steps
        /// may also update existing entries found with Find.
        /// </summary>
        List<PropertyItem> _currentDataSet;
        /// <summary>
        /// Kept so UpdateModel and the editable deed-area callback can reach the same caches after
        /// LoadModel returns. After UnloadModel it is null, so both need a prior LoadModel.
        /// </summary>
        DrawingControl3D _drawingControl = null;

        #region Storeys Caches
        /// <summary>
        /// Storey rows are grouped here before being copied into _currentDataSet. The five
        /// dictionaries below are keyed by the IFC storey entity label and hold the raw area values
        /// that those rows show as formatted text.
        /// </summary>
        List<PropertyItem> _storeysDataSetCache = new List<PropertyItem>();
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each storey label may appear only once
        /// between calls to UnloadModel.
        /// </summary>
        Dictionary<int, double> _storeyTotalArea = new Dictionary<int, double>();
        Dictionary<int, double> _storeyBuiltArea = new Dictionary<int, double>();
        Dictionary<int, double> _storeyAccExceptionArea = new Dictionary<int, double>();
        Dictionary<int, double> _storeyAccArea = new Dictionary<int, double>();
        Dictionary<int, double> _storeyCoveredArea = new Dictionary<int, double>();
        #endregion

        #region Garages Caches
        /// <summary>
        /// Holds the garage count row followed by one row per storey with garage area. It is filled
        /// only while empty and then copied into the data set.
        /// </summary>
        List<PropertyItem> _garagesDataSetCache = new List<PropertyItem>();
        #endregion

        #region Public Methods
        /// <summary>
        /// _currentDataSet is created once here. Later resets go through Clear, so callers holding
        /// the list never see it replaced.
        /// </summary>
        ProjectPanelModel()
        {
            _currentDataSet = new List<PropertyItem>();
        }

        /// <summary>
        /// Loads a model and fills the data set from the control's caches. The control passed in is
        /// both stored and used directly, so its Cache must already be computed.
        /// </summary>
        public ProjectPanelModel LoadModel(IfcStore model, DrawingControl3D drawingControl)
        {
            // Clears the previous rows and all caches first. Because of this, the storey and
            // garage caches are always empty when their builders run, and both are rebuilt from
            // the new control.
            UnloadModel();

            _ifcModel = model;
            _drawingControl = drawingControl;

            // When the site has no geometry, every step is skipped and the data set stays empty.
            // The model and control are still stored.
            if (drawingControl.Cache.Site.geometry != null)
            {
                SetBuildingInfo(drawingControl.Cache);
                SetAreasInfo(drawingControl.Cache);
                SetTestadasInfo(drawingControl.Cache);
                // Must run before SetGaragesInfo, because its per-storey total-area dictionary is
                // passed on to that step.
                var storeyTotalBuildingArea = SetStoreysInfo(drawingControl.Cache); //get the total building area per storey
                SetGaragesInfo(drawingControl.Cache, storeyTotalBuildingArea); //set the garages info too
                SetPBZPAInfo(drawingControl.Cache);
                SetIpInfo(drawingControl.Cache);
                // The margin argument here is 1.5, the same value as the parameter's default.
                SetGaInfo(drawingControl.Cache, 1.5);
                SetLvInfo(drawingControl.Cache);
                SetStoreysBack(drawingControl.Cache);
                SetUcInfo(drawingControl.Cache);
                SetOiInfo(drawingControl.Cache);
                SetHousingInfo(drawingControl.Cache);
            }

            return Instance;
        }

        /// <summary>
        /// Refreshes only the UC and OI rows from the stored control's current caches. This is used
        /// after those caches change, for example after a new deed area is entered. The rows are
        /// updated in place, so nothing is added twice.
        /// </summary>
        public ProjectPanelModel UpdateModel(IfcStore model)
        {
            if (_drawingControl.Cache.Site.geometry != null)
            {
                SetUcInfo(_drawingControl.Cache);
                SetOiInfo(_drawingControl.Cache);
            }

            return Instance;
        }

        /// <summary>
        /// Empties the lists and dictionaries instead of replacing them, so the same list objects
        /// stay in use between loads.
        /// </summary>
        public ProjectPanelModel UnloadModel()
        {
            _ifcModel = null;
            _drawingControl = null;
            _currentDataSet.Clear();

            _storeysDataSetCache.Clear();
            _storeyTotalArea.Clear();
            _storeyBuiltArea.Clear();
            _storeyAccExceptionArea.Clear();
            _storeyAccArea.Clear();
            _storeyCoveredArea.Clear();

            _garagesDataSetCache.Clear();

            return Instance;
        }

        /// <summary>
        /// Appends the current rows to the given collection in one AddRange call. The collection is
        /// not cleared first, so a caller that calls this twice sees the rows twice.
        /// </summary>
        public void SetProperties(RangeObservableCollection<PropertyItem> dataSet)
        {
            if (_currentDataSet != null)
            {
                dataSet.AddRange(_currentDataSet);
            }
        }
        #endregion

        #region Methods to Calculate and Set Model Properties
        /// <summary>
        /// The tower count and the use category are fixed texts. Only the unit count comes from the
        /// model.
        /// </summary>
        void SetBuildingInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _basicInfoText,
                Name = "Quantidade de Torres",
                Value = "1"
            });

            int houseCount;
            List<IIfcGroup> residenceGroups;
            // Only houseCount is shown; the residence groups returned alongside it are not used
            // here.
            _ifcModel.GetCountResidenceTypes(out houseCount, out residenceGroups);

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _basicInfoText,
                Name = "Unidades",
                Value = houseCount.ToString()                
            });

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _basicInfoText,
                Name = "Categoria de Uso",
                Value = "Residencial - Multiresidencial R3"
            });
        }

        void SetAreasInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            // Picks the frontlet used for the site depth. When there is exactly one frontlet, it
            // is used whether or not it is marked as main access. Otherwise the first frontlet
            // with MainAccess is used. The cast to a nullable value makes FirstOrDefault return
            // null when none qualifies, rather than a default struct, so that case can be detected
            // below.
            DrawingControlGlobalCaches.FrontletDataItem? firstFrontlet = (calculatedGlobals.Frontlet.Items.Count == 1 ? calculatedGlobals.Frontlet.Items.First() : calculatedGlobals.Frontlet.Items.Where(f => f.MainAccess).Select(f => (DrawingControlGlobalCaches.FrontletDataItem?)f).FirstOrDefault());
            // With no main access frontlet, a fixed message is shown in place of the depth.
            var siteLength = !firstFrontlet.HasValue ? "Acesso principal não identificado" : XbimExtensions.FormatDoubleWithUnits(firstFrontlet.Value.SiteLength); 

            // The deed area wins when present; otherwise the topology area is used. Note that
            // SetUcInfo and SetOiInfo fall back to the polygonal area instead.
            var originalTopographicArea = calculatedGlobals.Site.scriptureArea ?? calculatedGlobals.Site.topologyArea;
            var originalTopographicAreaValue = XbimExtensions.FormatDoubleWithUnits(originalTopographicArea, FormatDoubleType.MetterSquares);

            // This is the only editable row. The UI calls HandleValueChange with the typed text
            // and shows whatever string it returns.
            _currentDataSet.Add(
                new PropertyItem()
                {
                    PropertySetName = _areasText,
                    Name = "Área da Escritura (Editável)",
                    Value = originalTopographicAreaValue,
                    IsReadOnlyLabel = false,
                    HandleValueChange = (value) =>
                    {
                        try
                        {
                            // Keeps only digits, dots and commas, so a unit suffix or spaces typed
                            // by the user are dropped. Each comma then becomes a dot. For example,
                            // "350,5" becomes "350.5", which parses as 350.5. "1.234,56" becomes
                            // "1.234.56", which fails to parse and ends in the catch block.
                            var onlyNumbers = new string(value.Where(c => Char.IsDigit(c) || c == '.' || c == ',').ToArray());
                            // Parsing with the invariant culture makes the dot the decimal
                            // separator whatever the machine's locale.
                            var newValue = Convert.ToDouble(onlyNumbers.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                            var formattedValue = XbimExtensions.FormatDoubleWithUnits(newValue, FormatDoubleType.MetterSquares);

                            // Sends the parsed area to the drawing control so it rebuilds its
                            // caches. The rows already in the list are not changed by this call;
                            // UpdateModel is what refreshes the UC and OI values.
                            _drawingControl.SetScriptureAreaAndRecalculateCaches(newValue);

                            return formattedValue;
                        }
                        catch (Exception ex)
                        {
                            BaseLogEx.AddError(ex);
                            // On any failure the error is logged, and the row goes back to the
                            // value captured when the model was loaded, not to the last accepted
                            // edit.
                            return originalTopographicAreaValue;
                        }
                    }
                }
            );

            _currentDataSet.Add(
                new PropertyItem
                {
                    PropertySetName = _areasText,
                    Name = "Área da Poligonal",
                    Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.Polygonal.Area, FormatDoubleType.MetterSquares)
                }
            );

            // Shows the percentage by which the deed or topology area differs from the polygonal
            // area. For example, 510 against 500 gives (1.02 − 1) × 100 = 2, shown as "2%" after
            // Round2.
            _currentDataSet.Add(
                new PropertyItem
                {
                    PropertySetName = _areasText,
                    Name = "Diferença entre Áreas da Escritura/Topografia",
                    Value = DrawingControl3D.Round2((originalTopographicArea / calculatedGlobals.Polygonal.Area - 1) * 100) + "%"
                }
            );

            // The same occupation-area value is shown again under the OI header by SetOiInfo.
            _currentDataSet.Add(
                new PropertyItem
                {
                    PropertySetName = _areasText,
                    Name = "Área Ocupada Computável",
                    Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.Built.occupationArea.Area, FormatDoubleType.MetterSquares)
                }
            );

            _currentDataSet.Add(
                new PropertyItem
                {
                    PropertySetName = _areasText,
                    Name = "Profundidade do Terreno",
                    Value = siteLength
                }
            );
        }

        void SetTestadasInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            // A null frontlet list adds no rows. An empty list also adds none, because the loop
            // does not run.
            if (calculatedGlobals.Frontlet.Items == null)
                return;

            foreach (var frontlet in calculatedGlobals.Frontlet.Items)
            {
                // The slope is printed as an absolute value, so the direction is carried by this
                // word. Zero degrees gives no word, positive gives "em aclive" and negative gives
                // "em declive".
                var slopeSignal = frontlet.SlopeInDegrees == 0 ? "" : frontlet.SlopeInDegrees > 0 ? "em aclive" : "em declive";
                // A missing sidewalk width is shown as "-" instead of a number.
                var calcaWidth = (frontlet.SidewalkWidth == null ? "-" : XbimExtensions.FormatDoubleWithUnits((double)frontlet.SidewalkWidth));
                // The label comes from the first IFC product among the sidewalk entities. First
                // throws if there is none, and a missing name passes null to FormatUILabelText.
                var testadaName = ((string)frontlet.SidewalkEntities.OfType<IIfcProduct>().First().Name?.Value).FormatUILabelText(true);

                // A header row with no value. The rows that follow use leading spaces in their
                // names so they read as its children.
                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _testadasText,
                        Name = "Testada: " + testadaName,                        
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _testadasText,
                        Name = "      Inclinação do Terreno",
                        Value = string.Format("{0:N2} %", Math.Abs(frontlet.SlopeInPercentage)) + " " + slopeSignal,
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _testadasText,
                        Name = "      Extensão da Testada",
                        Value = XbimExtensions.FormatDoubleWithUnits(frontlet.Length)
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _testadasText,
                        Name = "      Largura da Calçada",
                        Value = calcaWidth
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _testadasText,
                        Name = "      Alargamento da Calçada",
                        Value = XbimExtensions.FormatDoubleWithUnits(frontlet.EnlargementArea, FormatDoubleType.MetterSquares)
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _testadasText,
                        Name = "      Cota de Nível da Calçada",
                        Value = XbimExtensions.FormatDoubleWithUnits(frontlet.MidPoint.Z)
                    }
                );
            }
        }

        /// <returns>An <see cref="Dictionary{Int32, double}"/> where the key is the storey entity label and the value is the total area of the building in that storey, counting all towers</returns>
        Dictionary<int, double> SetStoreysInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            // Builds the storey rows only when the cache is empty, then copies the cache into the
            // data set and returns the total-area dictionary. The cache ends up holding one
            // storey-count row, then five rows per storey in the order total, built, exception,
            // ACC and covered area, then five "Total" rows in the same order.
            if (_storeysDataSetCache.Count == 0)
            {
                double totalPavArea = 0;
                double totalBuiltArea = 0;
                double totalBuiltExceptionArea = 0;
                double totalAccArea = 0;
                double totalCoveredArea = 0;
                              
                // May be null. The null-conditional comparisons below then compare null with an
                // int and are false, so no storey gets the ground-floor suffix.
                var groundFloorDataItem = _ifcModel.GetGroundFloor();
                List<PropertyItem> storeysDataSetCacheLocal = new List<PropertyItem>();
                foreach (var storey in calculatedGlobals.Storeys.Working.Values)
                {
                    var ifcStorey = storey.Storey;
                    // Storey names get a trailing "*" when their exception projection covers the
                    // full area. The mark is added to the name before any suffix is added to the
                    // value.
                    var storeyName = (ifcStorey.Name.HasValue ? (string)ifcStorey.Name.Value : null).FormatUILabelText() + (storey.ExceptionProjection.FullArea ? "*" : "");

                    var pavArea = storey.ProjectedArea;

                    var totalAreaItem = new PropertyItem()
                    {
                        PropertySetName = _storeysTotalAreaText,
                        Name = storeyName,
                        Value = XbimExtensions.FormatDoubleWithUnits(pavArea, FormatDoubleType.MetterSquares)

                    };

                    // The ground-floor marker goes on the value text, not the name, and is
                    // repeated on each of the five rows for that storey.
                    if (groundFloorDataItem?.EntityLabel == ifcStorey.EntityLabel)
                        totalAreaItem.Value += " (Térreo)";

                    totalPavArea += storey.ProjectedArea;

                    storeysDataSetCacheLocal.Add(totalAreaItem);
                    // Stores the raw number beside the formatted row. This dictionary is also what
                    // the method returns.
                    _storeyTotalArea.Add(ifcStorey.EntityLabel, storey.ProjectedArea);


                    var builtAreaItem = new PropertyItem()
                    {
                        PropertySetName = _storeysBuiltAreaText,
                        Name = storeyName,
                        Value = XbimExtensions.FormatDoubleWithUnits(storey.BuiltArea, FormatDoubleType.MetterSquares)
                    };

                    if (groundFloorDataItem?.EntityLabel == ifcStorey.EntityLabel)
                        builtAreaItem.Value += " (Térreo)";

                    totalBuiltArea += storey.BuiltArea;

                    storeysDataSetCacheLocal.Add(builtAreaItem);
                    _storeyBuiltArea.Add(ifcStorey.EntityLabel, storey.BuiltArea);

                    var exceptionAreaItem = new PropertyItem()
                    {
                        PropertySetName = _storeysBuiltExceptionAreaText,
                        Name = storeyName,
                        Value = XbimExtensions.FormatDoubleWithUnits(storey.ExceptionBuiltArea, FormatDoubleType.MetterSquares)
                    };

                    if (groundFloorDataItem?.EntityLabel == ifcStorey.EntityLabel)
                        exceptionAreaItem.Value += " (Térreo)";

                    totalBuiltExceptionArea += storey.ExceptionBuiltArea;

                    storeysDataSetCacheLocal.Add(exceptionAreaItem);
                    _storeyAccExceptionArea.Add(ifcStorey.EntityLabel, storey.ExceptionBuiltArea);

                    var accArea = storey.AccArea;
                    var accAreaItem = new PropertyItem()
                    {
                        PropertySetName = _storeyAccAreaText,
                        Name = storeyName,
                        Value = XbimExtensions.FormatDoubleWithUnits(accArea, FormatDoubleType.MetterSquares)
                    };

                    if (groundFloorDataItem?.EntityLabel == ifcStorey.EntityLabel)
                        accAreaItem.Value += " (Térreo)";

                    totalAccArea += storey.AccArea;

                    storeysDataSetCacheLocal.Add(accAreaItem);
                    _storeyAccArea.Add(ifcStorey.EntityLabel, accArea);


                    var coveredAreaItem = new PropertyItem()
                    {
                        PropertySetName = _storeysCoveredAreaText,
                        Name = storeyName,
                        Value = XbimExtensions.FormatDoubleWithUnits(storey.CoveredArea, FormatDoubleType.MetterSquares)

                    };

                    if (groundFloorDataItem?.EntityLabel == ifcStorey.EntityLabel)
                        coveredAreaItem.Value += " (Térreo)";

                    totalCoveredArea += storey.CoveredArea;

                    storeysDataSetCacheLocal.Add(coveredAreaItem);
                    _storeyCoveredArea.Add(ifcStorey.EntityLabel, storey.CoveredArea);
                }
                //Insert total areas at the end 
                _storeysDataSetCache.Add(new PropertyItem()
                {
                    PropertySetName = _storeysInfoText,
                    Name = "Quantidade de Pavimentos",
                    Value = _drawingControl.Cache.Storeys.Working.Count().ToString()
                });

                // Each total is the plain sum of the per-storey values added in the loop. For
                // example, storeys of 120 and 80 give a "Total" row of 200.
                storeysDataSetCacheLocal.Add(new PropertyItem()
                {
                    PropertySetName = _storeysTotalAreaText,
                    Name = "Total",
                    Value = XbimExtensions.FormatDoubleWithUnits(totalPavArea, FormatDoubleType.MetterSquares)

                });

                storeysDataSetCacheLocal.Add(new PropertyItem()
                {
                    PropertySetName = _storeysBuiltAreaText,
                    Name = "Total",
                    Value = XbimExtensions.FormatDoubleWithUnits(totalBuiltArea, FormatDoubleType.MetterSquares)
                });

                storeysDataSetCacheLocal.Add(new PropertyItem()
                {
                    PropertySetName = _storeysBuiltExceptionAreaText,
                    Name = "Total",
                    Value = XbimExtensions.FormatDoubleWithUnits(totalBuiltExceptionArea, FormatDoubleType.MetterSquares)
                });

                storeysDataSetCacheLocal.Add(new PropertyItem()
                {
                    PropertySetName = _storeyAccAreaText,
                    Name = "Total",
                    Value = XbimExtensions.FormatDoubleWithUnits(totalAccArea, FormatDoubleType.MetterSquares)
                });

                storeysDataSetCacheLocal.Add(new PropertyItem()
                {
                    PropertySetName = _storeysCoveredAreaText,
                    Name = "Total",
                    Value = XbimExtensions.FormatDoubleWithUnits(totalCoveredArea, FormatDoubleType.MetterSquares)

                });

                // Copies the per-storey rows and totals after the count row that was already added
                // to the cache, so the count always comes first.
                foreach (var item in storeysDataSetCacheLocal)
                    _storeysDataSetCache.Add(item);
            }

            // Runs whether or not the cache was just built, so the stored rows are added to the
            // data set on every call.
            foreach (var item in _storeysDataSetCache)
                _currentDataSet.Add(item);

            return _storeyTotalArea;
        }

        void SetGaragesInfo(DrawingControlGlobalCaches calculatedGlobals, Dictionary<int, double> storeyTotalBuildingArea)
        {
            // Same build-once pattern as the storeys: the garage count row first, then one row per
            // storey that has garage data.
            if (_garagesDataSetCache.Count == 0)
            {
                var storeyGarageData = BuildWorkflowParametersJson.GetStoreysGarageData(calculatedGlobals);
                List<PropertyItem> garageInfoLocal = new List<PropertyItem>();
                if (storeyGarageData.Count() > 0)
                {
                    foreach (var sgd in storeyGarageData)
                    {
                        // Looks up the storey by its entity label so its IFC name can be shown.
                        // The cast throws if that label belongs to an entity that is not a
                        // building storey.
                        var ifcStorey = (IIfcBuildingStorey)_ifcModel.Instances[sgd.Key.EntityLabel];
                        PropertyItem item = new PropertyItem()
                        {
                            PropertySetName = _garagesText,
                            Name = (ifcStorey.Name.HasValue ? (string)ifcStorey.Name.Value : null).FormatUILabelText(),
                            Value = XbimExtensions.FormatDoubleWithUnits(sgd.Value.TotalArea, FormatDoubleType.MetterSquares)
                        };

                        // Marks storeys whose floor is used only for garage.
                        if (sgd.Value.FloorOnlyGarage)
                        {
                            item.Value += " (Somente Garagem)";
                        }

                        garageInfoLocal.Add(item);
                    }
                }

                // With no garage data the count row shows "0" and no per-storey rows follow.
                _garagesDataSetCache.Add(new PropertyItem()
                {
                    PropertySetName = _garagesInfoText,
                    Name = "Quantidade de Garagens",
                    Value = storeyGarageData.Count().ToString()
                });

                foreach (var item in garageInfoLocal)
                    _garagesDataSetCache.Add(item);

            }

            foreach (var item in _garagesDataSetCache)
                _currentDataSet.Add(item);
        }


        void SetPBZPAInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            // No row is added when no storey was chosen for the total height.
            if (calculatedGlobals.Storeys.PBZPAStorey == null)
                return;

            // The height shown is the elevation of that chosen storey, read from its Elevation
            // value.
            var totalBuildingHeight = (double)calculatedGlobals.Storeys.PBZPAStorey.Elevation.Value;

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _pbzpaText,
                Name = "Altura Total da Edificação",
                Value = XbimExtensions.FormatDoubleWithUnits(totalBuildingHeight)
            });
        }

        /// <summary>
        /// Adds the index row and five area rows, then a header row followed by one row per
        /// semi-permeable entry. The "Área Total" row uses the site's polygonal area.
        /// </summary>
        void SetIpInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _ipText,
                Name = "Índice de Permeabilidade",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.IP.Value, FormatDoubleType.Index)
            });

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _ipText,
                Name = "Área Não-permeável",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.IP.NonPermeableArea, FormatDoubleType.MetterSquares)
            });

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _ipText,
                Name = "Área Semi-permeável",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.IP.SemiPermeableArea, FormatDoubleType.MetterSquares)
            });

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _ipText,
                Name = "Área Não Pavimentada",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.IP.UnpavedArea, FormatDoubleType.MetterSquares)
            });

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _ipText,
                Name = "Área Permeável Computável",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.IP.ComputablePermeableArea, FormatDoubleType.MetterSquares)
            });
            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _ipText,
                Name = "Área Total",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.Site.polygonalArea, FormatDoubleType.MetterSquares)
            });

            // An empty-value row that works as a sub-header for the per-absorption rows below it.
            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _ipText,
                Name = "Áreas Semi-Permeáveis",
                Value = ""
            });


            foreach (var semiPermeableData in calculatedGlobals.IP.SemiPermeableData)
            {
                // Each entry is labelled by its absorption value as text and shows its area.
                _currentDataSet.Add(new PropertyItem()
                {
                    PropertySetName = _ipText,
                    Name = semiPermeableData.Value.Absorption.ToString(),
                    Value = XbimExtensions.FormatDoubleWithUnits(semiPermeableData.Value.Area, FormatDoubleType.MetterSquares)
                });
            }
        }

        /// <summary>
        /// The heights come straight from the GA cache. A missing roof or ground-floor level is
        /// shown as a fixed message instead of a number.
        /// </summary>
        void SetGaInfo(DrawingControlGlobalCaches calculatedGlobals, double frontletToGroundFloorMargin = 1.5)
        {
            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _gaText,
                Name = "Gabarito",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.GA.Height)
            });

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _gaText,
                Name = "Cota de Nível da Cobertura",
                Value = calculatedGlobals.GA.ZMax.HasValue ? XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.GA.ZMax.Value) : "Não foi possível calcular..."
            });

            _currentDataSet.Add(new PropertyItem()
            {
                PropertySetName = _gaText,
                Name = "Cota de nível do Térreo",
                Value = calculatedGlobals.GA.Z.HasValue ? XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.GA.Z.Value) : "Não foi possível calcular..."
            });

            // The lowest frontlet row is added only when at least one frontlet exists, because Min
            // throws on an empty sequence.
            if (calculatedGlobals.Frontlet.Items.Any())
                _currentDataSet.Add(new PropertyItem()
                {
                PropertySetName = _gaText,
                Name = "Cota de Nível da Testada mais Baixa",
                Value = XbimExtensions.FormatDoubleWithUnits(calculatedGlobals.Frontlet.Items.Min(f => f.MidPoint.Z))
            });
        }

        /// <summary>
        /// Adds, for each sealing item, a header row followed by four indented rows: wall area,
        /// area of elements with visual permeability, transparency and sill height.
        /// </summary>
        void SetLvInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            // No rows are added when the LV values were not calculated or when there is no
            // frontlet list.
            if (!calculatedGlobals.LV.Calculated || calculatedGlobals.Frontlet.Items == null)
            {
                return;
            }

            // Any exception is logged. Rows added before it stay in the data set, so a failure
            // part way through leaves a partial LV section.
            try
            {
                foreach (DrawingControlGlobalCaches.SealingDataItem sealingDataItem in calculatedGlobals.LV.Items)
                {
                    // A sidewalk with no product, or a product with no name, gets a label built from null.
                    var frontletName = (sealingDataItem.Sidewalk.IfcProduct == null ? null : (string)sealingDataItem.Sidewalk.IfcProduct.Name?.Value).FormatUILabelText(true);

                    _currentDataSet.Add(
                        new PropertyItem()
                        {
                            PropertySetName = _lvText,
                            Name = "Testada: " + frontletName,
                        }
                    );

                    _currentDataSet.Add(
                        new PropertyItem()
                        {
                            PropertySetName = _lvText,
                            Name = "      Área do Muro",
                            Value = XbimExtensions.FormatDoubleWithUnits(sealingDataItem.impermArea, FormatDoubleType.MetterSquares)
                        }
                    );

                    _currentDataSet.Add(
                        new PropertyItem()
                        {
                            PropertySetName = _lvText,
                            Name = "      Elemento Com Permeabilidade Visual",
                            Value = XbimExtensions.FormatDoubleWithUnits(sealingDataItem.permArea, FormatDoubleType.MetterSquares)
                        }
                    );

                    // The transparency is rounded by Round2 and shown without a unit.
                    _currentDataSet.Add(
                        new PropertyItem()
                        {
                            PropertySetName = _lvText,
                            Name = "      Percentual de Transparência",
                            Value = DrawingControl3D.Round2(sealingDataItem.permTransparency).ToString()
                        }
                    );

                    _currentDataSet.Add(
                        new PropertyItem()
                        {
                            PropertySetName = _lvText,
                            Name = "      Altura de Peitoril",
                            Value = XbimExtensions.FormatDoubleWithUnits(sealingDataItem.SillHeight.Count() > 0 ? sealingDataItem.SillHeight.Max() : 0D)
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                BaseLogEx.AddError(ex);
            }
        }

        /// <summary>
        /// Adds one header row per storey, carrying its entity label in IfcLabel, followed by one
        /// indented row per setback of that storey. As in SetLvInfo, an exception is logged and
        /// earlier rows stay.
        /// </summary>
        void SetStoreysBack(DrawingControlGlobalCaches calculatedGlobals)
        {
            try
            {
                foreach (var storey in calculatedGlobals.Storeys.Working.Values)
                {
                    _currentDataSet.Add(new PropertyItem()
                    {
                        PropertySetName = _setbackText,
                        Name = storey.Storey.LongName.ToString(),
                        IfcLabel = storey.Storey.EntityLabel
                    });

                    foreach (var setback in storey.Setbacks)
                    {
                        var type = setback.Type.ToString();
                        // Turns the enum name into a capitalised word. For example, a value named
                        // FRONTAL would show as "Frontal".
                        type = type[0] + type.Substring(1).ToLower();

                        _currentDataSet.Add(new PropertyItem()
                        {
                            PropertySetName = _setbackText,
                            Name = "     " + type,
                            Value = Math.Round(setback.Length, 2) + "m"
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                BaseLogEx.AddError(ex);
            }
        }

        /// <summary>
        /// Runs at load and again from UpdateModel. The first run adds five rows; later runs find
        /// the existing rows and update the site area and CAE values in place.
        /// </summary>
        void SetUcInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            var builtTotalArea = calculatedGlobals.Built.exceptionAreas.BuiltTotalArea;
            var exceptionBuiltTotalArea = calculatedGlobals.Built.exceptionAreas.ExceptionBuiltTotalArea;
            var accTotalArea = calculatedGlobals.Built.exceptionAreas.AccTotalArea;
            // The deed area is preferred; the polygonal area is the fallback, unlike SetAreasInfo,
            // which falls back to the topology area.
            var siteArea = calculatedGlobals.Site.scriptureArea ?? calculatedGlobals.Site.polygonalArea;

            // Whether the site-area row exists decides between adding and updating for that row
            // and for the three built-total rows below.
            var foundItem = _currentDataSet.Find(item => item.PropertySetName == _ucText && item.Name == "Área do Terreno Escriturada");
            if (foundItem == null)
            {
                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _ucText,
                        Name = "Área do Terreno Escriturada",
                        Value = XbimExtensions.FormatDoubleWithUnits(siteArea, FormatDoubleType.MetterSquares)
                    }
                );
            }
            else
            {
                foundItem.Value = XbimExtensions.FormatDoubleWithUnits(siteArea, FormatDoubleType.MetterSquares);
            }

            // The three built-total rows are written only when the site-area row was missing. On a
            // later call their values stay as they were first written.
            if (foundItem == null)
            {
                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _ucText,
                        Name = "Área Construída Total",
                        Value = XbimExtensions.FormatDoubleWithUnits(builtTotalArea, FormatDoubleType.MetterSquares)
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _ucText,
                        Name = "Área Construída de Exceção Total",
                        Value = XbimExtensions.FormatDoubleWithUnits(exceptionBuiltTotalArea, FormatDoubleType.MetterSquares)
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _ucText,
                        Name = "Área Construída Computável Total",
                        Value = XbimExtensions.FormatDoubleWithUnits(accTotalArea, FormatDoubleType.MetterSquares)
                    }
                );
            }

            foundItem = _currentDataSet.Find(item => item.PropertySetName == _ucText && item.Name == "CAE");
            if (foundItem == null)
            {
                // CAE is the built area minus the exception area, divided by the site area. For
                // example, (1200 − 200) / 500 gives 2.
                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _ucText,
                        Name = "CAE",
                        Value = XbimExtensions.FormatDoubleWithUnits((builtTotalArea - exceptionBuiltTotalArea) / siteArea, FormatDoubleType.Index)
                    }
                );
            }
            else
            {
                foundItem.Value = XbimExtensions.FormatDoubleWithUnits((builtTotalArea - exceptionBuiltTotalArea) / siteArea, FormatDoubleType.Index);
            }

        }

        /// <summary>
        /// Same add-or-update pattern as SetUcInfo. The first call adds the occupied area and the
        /// index; later calls update only the index value.
        /// </summary>
        void SetOiInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            var occupationArea = calculatedGlobals.Built.occupationArea.Area;
            var siteArea = calculatedGlobals.Site.scriptureArea ?? calculatedGlobals.Site.polygonalArea;

            // The existing row is found by the index row's name, so the occupied-area row is never
            // looked up or changed after it is added.
            var foundItem = _currentDataSet.Find(item => item.PropertySetName == _oiText && item.Name == "Índice de Ocupação");
            if (foundItem == null)
            {
                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _oiText,
                        Name = "Área Ocupada Computável",
                        Value = XbimExtensions.FormatDoubleWithUnits(occupationArea, FormatDoubleType.MetterSquares)
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _oiText,
                        Name = "Índice de Ocupação",
                        Value = XbimExtensions.FormatDoubleWithUnits(occupationArea / siteArea, FormatDoubleType.Index)
                    }
                );
            }
            else
            {
                // For example, an occupied area of 300 on a site of 500 gives an index of 0.6.
                foundItem.Value = XbimExtensions.FormatDoubleWithUnits(occupationArea / siteArea, FormatDoubleType.Index);
            }
        }
        /// <summary>
        /// Computes the same occupied-area and occupation-index pair as SetOiInfo, using the same
        /// site-area fallback, but files the rows under the _housingText header.
        /// </summary>
        void SetHousingInfo(DrawingControlGlobalCaches calculatedGlobals)
        {
            var occupationArea = calculatedGlobals.Built.occupationArea.Area;
            var siteArea = calculatedGlobals.Site.scriptureArea ?? calculatedGlobals.Site.polygonalArea;

            // Found by header and name, so these rows are separate from the SetOiInfo rows with
            // the same name and are not touched by UpdateModel.
            var foundItem = _currentDataSet.Find(item => item.PropertySetName == _housingText && item.Name == "Índice de Ocupação");
            if (foundItem == null)
            {
                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _housingText,
                        Name = "Área Ocupada Computável",
                        Value = XbimExtensions.FormatDoubleWithUnits(occupationArea, FormatDoubleType.MetterSquares)
                    }
                );

                _currentDataSet.Add(
                    new PropertyItem()
                    {
                        PropertySetName = _housingText,
                        Name = "Índice de Ocupação",
                        Value = XbimExtensions.FormatDoubleWithUnits(occupationArea / siteArea, FormatDoubleType.Index)
                    }
                );
            }
            else
            {
                foundItem.Value = XbimExtensions.FormatDoubleWithUnits(occupationArea / siteArea, FormatDoubleType.Index);
            }
        }
        #endregion
    }
}
