/*
 * Builds the labelled rows that the inspector shows for the current selection, each filed under
 * one of the group names below. Every Bind call starts a new private list, fills it through Add
 * and returns the shared Instance. SetProperties later copies that list into the caller's
 * collection, so a Bind must run before SetProperties for the rows to be current. Entity and
 * projection figures are summed from the geometries passed in, while storey figures are read from
 * the drawing control's cache, which must already hold that storey.
 */
using System.Collections.Generic;
using System.Linq;
using Zalvavio.Bim;
using Zalvavio.Wpf;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Presentation;
using GeometryModel3D = HelixToolkit.Wpf.SharpDX.GeometryModel3D;
using ExposedMaterialGeometryModel3D = Zalvavio.SharpDX.ExposedMaterialGeometryModel3D;

namespace XbimXplorer.Control
{
    /// <summary>
    /// Inspector rows for what is selected: one product, several products, a projection or a
    /// storey. Each Bind replaces the rows and returns the model the inspector shows; a selection
    /// made only of parking spaces is handed to IfcInspectorParkingModel, a single storey gets the
    /// storey's rows.
    /// </summary>
    public class IfcInspectorItemModel : IIfcInspectorModel
    {
        /// <summary>
        /// Group names passed to Add; every row belongs to one of them.
        /// </summary>
        private static readonly string _elementText = "Elemento Selecionado";
        private static readonly string _selectionText = "Elementos Selecionados";
        private static readonly string _measuresText = "Medidas";
        private static readonly string _projectionText = "Projeção Selecionada";
        private static readonly string _storeyText = "Pavimento";
        private static readonly string _storeyAreasText = "Áreas do Pavimento";

        /// <summary>
        /// The constructor is private and every Bind and SetModel returns this one object, so the
        /// rows it holds are always those of the last call.
        /// </summary>
        public static IfcInspectorItemModel Instance { get; private set; } = new IfcInspectorItemModel();

        /// <summary>
        /// Each Bind replaces this with a new list rather than clearing it.
        /// </summary>
        private List<PropertyItem> _currentDataSet = new List<PropertyItem>();

        private IfcInspectorItemModel()
        {
        }

        /// <summary>
        /// Only resets the rows to an empty list; the model argument is not read.
        /// </summary>
        public IIfcInspectorModel SetModel(Xbim.Ifc.IfcStore model)
        {
            _currentDataSet = new List<PropertyItem>();
            return Instance;
        }

        public void SetProperties(RangeObservableCollection<PropertyItem> dataSet)
        {
            // Appends rather than replaces, so the caller must empty the collection first if it
            // should show only these rows.
            dataSet.AddRange(_currentDataSet);
        }

        public IIfcInspectorModel BindEntity(DrawingControl3D drawingControl, IEnumerable<IPersistEntity> entities, IEnumerable<GeometryModel3D> geometries)
        {
            // A null entity list, or one with no products, gives an empty array; the selection
            // then shows Quantidade 0 and three measures of zero.
            var products = entities?.OfType<IIfcProduct>().ToArray() ?? new IIfcProduct[0];
            var coverageRates = drawingControl.Cache.Parking.CoverageRates;
            // Only a selection of two or more spaces, each with a coverage rate in the parking
            // cache, goes to the parking model. A single parking space falls through and gets the
            // ordinary one-product rows.
            if (products.Length > 1 && products.All(p => p is IIfcSpace && coverageRates.ContainsKey(p)))
            {
                // Passes the first space's label and the whole rate table, rekeyed by entity
                // label; the model returned here replaces this one in the inspector.
                return IfcInspectorParkingModel.Instance.BindData(products[0].EntityLabel, null, products,
                    coverageRates.ToDictionary(r => r.Key.EntityLabel, r => r.Value), out _);
            }

            // A single storey that the cache holds gets the storey rows instead. A storey missing
            // from the cache falls through to the one-product rows.
            if (products.Length == 1 && products[0] is IIfcBuildingStorey storeySelected && drawingControl.Cache.Storeys.Full.ContainsKey(storeySelected))
                return BindStorey(drawingControl, storeySelected);

            _currentDataSet = new List<PropertyItem>();
            if (products.Length == 1)
            {
                var product = products[0];
                // Spaces show their LongName in place of Name.
                string name = product is IIfcSpace space ? space.LongName : product.Name;
                Add(_elementText, "Nome", name);
                Add(_elementText, "Tipo", product.ExpressType.Name);
                Add(_elementText, "Id", "# " + product.EntityLabel);
                // The storey row is added only when the cache maps the product to a storey.
                if (drawingControl.Cache.ProductStorey.TryGetValue(product, out var storey))
                    Add(_elementText, "Pavimento", storey.Name);
            }
            else
            {
                Add(_selectionText, "Quantidade", products.Length.ToString());
            }

            // Only IfcProductMeshGeometry3D geometries count, and a null list adds nothing, so the
            // three rows always appear, at zero if need be. For example, two meshes with projected
            // areas of 3 and 5 give a row of 8 m².
            double surfaceArea = 0, projectedArea = 0, volume = 0;
            foreach (var mesh in geometries?.OfType<IfcProductMeshGeometry3D>() ?? Enumerable.Empty<IfcProductMeshGeometry3D>())
            {
                // GetMeasures gives out eight figures; only surface area, projected area and
                // volume are summed here.
                mesh.GetMeasures(out var meshSurfaceArea, out var meshProjectedArea, out _, out _, out var meshVolume, out _, out _, out _);
                surfaceArea += meshSurfaceArea;
                projectedArea += meshProjectedArea;
                volume += meshVolume;
            }
            Add(_measuresText, "Área Projetada", XbimExtensions.FormatDoubleWithUnits(projectedArea, FormatDoubleType.MetterSquares));
            Add(_measuresText, "Área de Superfície", XbimExtensions.FormatDoubleWithUnits(surfaceArea, FormatDoubleType.MetterSquares));
            Add(_measuresText, "Volume", XbimExtensions.FormatDoubleWithUnits(volume, FormatDoubleType.Volume));
            return Instance;
        }

        public IIfcInspectorModel BindProjection(DrawingControl3D drawingControl, IEnumerable<IPersistEntity> entities, IEnumerable<GeometryModel3D> geometries)
        {
            // Rows start fresh. Only the first product among the entities is named as the
            // projection's owner, and the row is left out when there is none.
            _currentDataSet = new List<PropertyItem>();
            var owner = entities?.OfType<IIfcProduct>().FirstOrDefault();
            if (owner != null)
                Add(_projectionText, "Elemento", owner.Name + " (" + owner.ExpressType.Name + ")");
            var projections = geometries?.OfType<ExposedMaterialGeometryModel3D>().ToList() ?? new List<ExposedMaterialGeometryModel3D>();
            // Uses the first projection that has an elevation; when none has one, the row is left
            // out.
            var elevation = projections.Select(p => p.OriginalElevation).FirstOrDefault(z => z.HasValue);
            if (elevation.HasValue)
                Add(_projectionText, "Elevação", XbimExtensions.FormatDoubleWithUnits(elevation.Value, FormatDoubleType.Metter));
            // Counts a missing area as 0, so with no projections the row shows 0 m².
            Add(_projectionText, "Área", XbimExtensions.FormatDoubleWithUnits(projections.Sum(p => p.Area ?? 0), FormatDoubleType.MetterSquares));
            return Instance;
        }

        /// <summary>
        /// Rows of the storey's figures in the drawing control's cache; a null storey, or one the
        /// cache does not hold, gives no model.
        /// </summary>
        public IIfcInspectorModel BindStorey(DrawingControl3D drawingControl, IIfcBuildingStorey storey)
        {
            if (storey == null || !drawingControl.Cache.Storeys.Full.TryGetValue(storey, out var data))
                return null;

            // The list is replaced only after the checks, so a null return leaves the previous
            // rows in place.
            _currentDataSet = new List<PropertyItem>();
            Add(_storeyText, "Nome", storey.Name);
            Add(_storeyText, "Elevação", XbimExtensions.FormatDoubleWithUnits(data.Elevation, FormatDoubleType.Metter));
            // Storey height is top elevation minus base elevation; for example, a top of 6.0 and a
            // base of 3.0 give 3.0.
            Add(_storeyText, "Pé-direito", XbimExtensions.FormatDoubleWithUnits(data.ElevationTop - data.Elevation, FormatDoubleType.Metter));
            Add(_storeyText, "Elementos", data.Products.Count.ToString());
            Add(_storeyAreasText, "Área Projetada", XbimExtensions.FormatDoubleWithUnits(data.ProjectedArea, FormatDoubleType.MetterSquares));
            Add(_storeyAreasText, "Área Construída", XbimExtensions.FormatDoubleWithUnits(data.BuiltArea, FormatDoubleType.MetterSquares));
            Add(_storeyAreasText, "Área Construída de Exceção", XbimExtensions.FormatDoubleWithUnits(data.ExceptionBuiltArea, FormatDoubleType.MetterSquares));
            Add(_storeyAreasText, "Área Construída Computável", XbimExtensions.FormatDoubleWithUnits(data.AccArea, FormatDoubleType.MetterSquares));
            Add(_storeyAreasText, "Área Coberta", XbimExtensions.FormatDoubleWithUnits(data.CoveredArea, FormatDoubleType.MetterSquares));
            Add(_storeyAreasText, "Área Construída de Garagem", XbimExtensions.FormatDoubleWithUnits(data.ParkingBuiltArea, FormatDoubleType.MetterSquares));
            return Instance;
        }

        private void Add(string propertySetName, string name, string value)
        {
            _currentDataSet.Add(new PropertyItem { PropertySetName = propertySetName, Name = name, Value = value });
        }
    }
}
