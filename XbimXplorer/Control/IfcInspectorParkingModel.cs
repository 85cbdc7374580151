/*
 * Builds the inspector's parking summary for a selected set of products. BindData takes a coverage
 * map keyed by entity label and counts the selected products as covered, uncovered or partially
 * covered. It stores the resulting rows, which SetProperties later copies into a display
 * collection. One shared instance holds the current rows, the last coverage map and a per-id cache
 * of row lists, and SetModel swaps the store and empties that cache. BindData has to run before
 * SetProperties for any rows to appear.
 */
using System;
using Zalvavio.Bim;
using Zalvavio.Wpf;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Ifc.Extensions;
using Xbim.Ifc4.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Xbim.Presentation;
using Xbim.Ifc;


namespace XbimXplorer.Control
{
	public class IfcInspectorParkingModel : IIfcInspectorModel
	{

        private Xbim.Ifc.IfcStore _ifcModel;
        private List<PropertyItem> _currentDataSet;
        /// <summary>
        /// Row lists keyed by the id passed to BindData; a hit reuses the stored list and skips
        /// counting.
        /// </summary>
        private Dictionary<int, List<PropertyItem>> _dataSetCache;

        /// <summary>
        /// Coverage ratio per entity label, replaced on each BindData call that misses the cache
        /// and read by CountParkings.
        /// </summary>
        private Dictionary<int, double> _parkingSpacesModel;

        public static IfcInspectorParkingModel Instance { get; private set; } = new IfcInspectorParkingModel();

        /// <summary>
        /// Ratios above 0.9 count as covered and ratios below 0.1 as uncovered, so both bounds
        /// themselves count as partial.
        /// </summary>
        private readonly double _minCoverageThreshold = .1;
        private readonly double _maxCoverageThreshold = .9;
        private static readonly string _basicInfoText = "Vagas Selecionadas";


        private IfcInspectorParkingModel()
        {
            _currentDataSet = null;
            _dataSetCache = new Dictionary<int, List<PropertyItem>>();
        }

        public IIfcInspectorModel SetModel(Xbim.Ifc.IfcStore model)
        {
            this._ifcModel = model;
            // Emptied so that rows cached for earlier ids are not reused once the store changes.
            _dataSetCache.Clear();
            return IfcInspectorParkingModel.Instance;
        }

        public IfcInspectorParkingModel BindData(Int32 id, IIfcObject ifcObject, IIfcProduct[] products, Dictionary<int, double> parkingSpacesModel, out bool hasParking)
        {
            // A cache hit sets hasParking to true without looking at the products or the new map.
            if (this._dataSetCache.ContainsKey(id))
            {
                this._currentDataSet = this._dataSetCache[id];
                hasParking = true;
            }
            else
            {
                this._currentDataSet = new List<PropertyItem>();
                // Has to be set before SetBasicInfo, because CountParkings reads this field rather
                // than the argument.
                _parkingSpacesModel = parkingSpacesModel;
                this.SetBasicInfo(products);
                // Parking was found when a selected product is in the coverage map.
                hasParking = products.Any(p => parkingSpacesModel.ContainsKey(p.EntityLabel));
            }
            return IfcInspectorParkingModel.Instance;
        }

        public void SetProperties(RangeObservableCollection<PropertyItem> dataSet)
        {
            // The current rows are null until the first BindData call, so nothing is added before
            // then.
            if (_currentDataSet != null) dataSet.AddRange(_currentDataSet);
        }

        private void SetBasicInfo(IIfcProduct[] products)
        {
            Int32 uncoveraged, coveraged, partialCoveraged;
            CountParkings(products, out uncoveraged, out coveraged, out partialCoveraged);
            var tempArea = 0.0;

            // The area row is added only when this call returns a positive result; the area itself
            // comes back through tempArea.
            if (DrawingControl3D.MainInstance.GetProductProjectionZAreaTotals<IIfcSpace>(products, ref tempArea) > 0)
                this._currentDataSet.Add(new PropertyItem
                {
                    PropertySetName = _basicInfoText,
                    Name = "Área Útil Total",
                    Value = tempArea.FormatDoubleWithUnits(FormatDoubleType.MetterSquares)
                });

            this._currentDataSet.Add(new PropertyItem
            {
                PropertySetName = _basicInfoText,
                Name = "Descobertas",
                Value = uncoveraged.ToString()
            });
            this._currentDataSet.Add(new PropertyItem
            {
                PropertySetName = _basicInfoText,
                Name = "Cobertas",
                Value = coveraged.ToString()
            });
            this._currentDataSet.Add(new PropertyItem
            {
                PropertySetName = _basicInfoText,
                Name = "Parcialmente Cobertas",
                Value = partialCoveraged.ToString()
            });
        }

        private void CountParkings(IIfcProduct[] products, out Int32 uncoveraged, out Int32 coveraged, out Int32 partialCoveraged)
        {
            uncoveraged = 0;
            coveraged = 0;
            partialCoveraged = 0;

            // Products missing from the coverage map are counted in none of the three totals.
            foreach (var product in products)
            {
                if (this._parkingSpacesModel.ContainsKey(product.EntityLabel))
                {
                    double coef = this._parkingSpacesModel[product.EntityLabel];
                    // For example, ratios of 0.95, 0.9 and 0.05 give one covered, one partial and
                    // one uncovered space.
                    if(coef > _maxCoverageThreshold)
                    {
                        coveraged++;
                    }
                    else if (coef < _minCoverageThreshold)
                    {
                        uncoveraged++;
                    }
                    else
                    {
                        partialCoveraged++;
                    }
                }
                       
            }
        }
    }
}
