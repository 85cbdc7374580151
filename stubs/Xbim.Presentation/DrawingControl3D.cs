// Stands in for the presentation library's DrawingControl3D: a WPF control holding the Helix stand-in's
// Viewport3DX. LoadModel gives the view its own copies of the scene's product meshes and computes the model's
// caches (DrawingControlGlobalCaches); the display calls keep their state (fragments' visibility, emphasis and
// selection, decoration geometries, background colours, camera) and raise the events the program subscribes to.
// Mouse picking casts the camera's ray through the fragments' triangles. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Zalvavio.SharpDX;
using GeometryModel3D = HelixToolkit.Wpf.SharpDX.GeometryModel3D;
using OrthographicCamera = HelixToolkit.Wpf.SharpDX.OrthographicCamera;
using PerspectiveCamera = HelixToolkit.Wpf.SharpDX.PerspectiveCamera;
using DecoratorGeometryTypes = Xbim.Presentation.DrawingControl3DViewModel.DecoratorGeometryTypes;
using FragmentEmphasis = Xbim.Presentation.IfcProductMeshGeometryFragment3D.FragmentEmphasis;

namespace Xbim.Presentation
{
    public class DrawingControlSelectionEventArgs : EventArgs
    {
        public IEnumerable<IPersistEntity> Entities { get; set; }
        public IEnumerable<GeometryModel3D> Geometries { get; set; }
        public IPersistEntity CurrentSelectedEntity { get; set; }
        public EventsSource Source { get; set; }
        public bool IsUserAction { get; set; }
        public object Custom { get; set; }
    }

    public class GradientColorChangedEventArgs : EventArgs
    {
        public SharpDX.Color GradientColor1 { get; set; }
        public SharpDX.Color GradientColor2 { get; set; }
    }

    public class DrawingControl3D : UserControl
    {
        public delegate void ProgressChangeEventHandler(bool show, string title, string info, int progress);

        public static string TempPath = Path.GetTempPath();
        public static bool defFillPolygon;
        public static double defLineDiameter = 0.02;
        public static bool sceneTranslucent;
        public static bool sceneTransparent;
        public static readonly SharpDX.Color DefaultPrimaryColor = new SharpDX.Color(255, 255, 255, 255);
        public static readonly SharpDX.Color DefaultSecondaryColor = new SharpDX.Color(190, 205, 225, 255);

        /// <summary>The 3D view (the control set up as DrawingControlTypes.Default).</summary>
        public static DrawingControl3D MainInstance { get; private set; }

        public bool _onProgressChangeAdded;
        public bool _onMouseOverEntityChangedAdded;
        public bool _onSelectedEntityChangedAdded;
        public bool _onGradientColorChangedAdded;
        public bool _onSetStatusBarTextAdded;

        public event ProgressChangeEventHandler OnProgressChange;
        public event EventHandler<DrawingControlSelectionEventArgs> OnMouseOverEntityChanged;
        public event EventHandler<DrawingControlSelectionEventArgs> OnSelectedEntityChanged;
        public event EventHandler<DrawingControlSelectionEventArgs> OnSelectedProjectionChanged;
        public event EventHandler<GradientColorChangedEventArgs> OnGradientColorChanged;
        public event EventHandler<string> OnSetStatusBarText;
        public event EventHandler OnCacheDataChange;
        /// <summary>Raised with the storey-clip slider's value when the control resets the clipping.</summary>
        public event Action<double> StoreyClipSliderValueChangedEventHandlerFirer;

        private DrawingControlTypes _drawingControlType;
        private IIfcBuildingStorey _selectedStorey;
        private bool _storeySelected;
        private SharpDX.Color _primaryBackgroundColor = DefaultPrimaryColor;
        private SharpDX.Color _secondaryBackgroundColor = DefaultSecondaryColor;
        private bool _heightChartVisible;
        private readonly List<HoverableGeometryModel3D> _setbackGeometries = new List<HoverableGeometryModel3D>();
        private readonly List<HoverableGeometryModel3D> _heightChartGeometries = new List<HoverableGeometryModel3D>();
        private Dictionary<IfcProductMeshGeometryFragment3D, FragmentEmphasis?> _savedEmphasis;
        private IPersistEntity _mouseOverEntity;

        public DrawingControl3D()
        {
            Viewport = new Viewport3DX();
            Content = Viewport;
            // The viewport draws nothing: a background lets the control take the mouse over its whole area.
            Background = System.Windows.Media.Brushes.Transparent;
            ViewModel = new DrawingControl3DViewModel(this, Viewport);
        }

        public Viewport3DX Viewport { get; }
        public DrawingControl3DViewModel ViewModel { get; }
        public DrawingControlGlobalCaches Cache { get; private set; } = new DrawingControlGlobalCaches();
        public BackendRenderer RenderManager { get; set; }
        public string CurrentOpenedFileName { get; set; }
        public bool BimEngineVisible { get; set; }

        public DrawingControlTypes DrawingControlType
        {
            get { return _drawingControlType; }
            set
            {
                _drawingControlType = value;
                if (value == DrawingControlTypes.Default)
                    MainInstance = this;
            }
        }

        public SharpDX.Color PrimaryBackgroundColor
        {
            get { return _primaryBackgroundColor; }
            set
            {
                _primaryBackgroundColor = value;
                OnGradientColorChanged?.Invoke(this, new GradientColorChangedEventArgs { GradientColor1 = _primaryBackgroundColor, GradientColor2 = _secondaryBackgroundColor });
            }
        }

        public SharpDX.Color SecondaryBackgroundColor
        {
            get { return _secondaryBackgroundColor; }
            set
            {
                _secondaryBackgroundColor = value;
                OnGradientColorChanged?.Invoke(this, new GradientColorChangedEventArgs { GradientColor1 = _primaryBackgroundColor, GradientColor2 = _secondaryBackgroundColor });
            }
        }

        private EventsSource Source => DrawingControlType == DrawingControlTypes.Blueprint ? EventsSource.BluePrintDrawingControl : EventsSource.DrawingControl;

        public static double Round2(double value) => Math.Round(value, 2);

        public static bool IsDoubleEqual(double value1, double value2, int decimals) => Math.Round(value1, decimals) == Math.Round(value2, decimals);

        #region Model
        /// <summary>
        /// Shows the scene's products and computes the model's caches; a null model empties the view.
        /// </summary>
        public void LoadModel(IfcStore model, XbimRect3D modelBounds, XbimVector3D modelTranslation, XbimModelPositioningCollection modelPositions, IfcProductsGeometries geometries)
        {
            ViewModel.LoadScene(geometries);
            _storeySelected = false;
            _setbackGeometries.Clear();
            _heightChartGeometries.Clear();
            _savedEmphasis = null;
            if (model == null || geometries == null)
            {
                Cache = new DrawingControlGlobalCaches();
                return;
            }
            Cache = DrawingControlGlobalCaches.For(model, geometries, (progress, info) => OnProgressChange?.Invoke(true, "Aguarde, calculando parâmetros do modelo...", info, progress));
            OnProgressChange?.Invoke(false, null, null, 100);
            RecalculateView();
            StoreyClipSliderValueChangedEventHandlerFirer?.Invoke(Math.Max(0, Cache.Storeys.Full.Count - 1));
            OnSetStatusBarText?.Invoke(this, $"{geometries.Count} produtos com geometria, {Cache.Storeys.Full.Count} pavimentos");
        }

        public void SetScriptureAreaAndRecalculateCaches(double scriptureArea)
        {
            Cache.Site.scriptureArea = scriptureArea;
            OnCacheDataChange?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the area of the Z projection of the products of type T to total and returns it.
        /// </summary>
        public double GetProductProjectionZAreaTotals<T>(IEnumerable<IIfcProduct> products, ref double total)
        {
            var area = Cache.ProjectedArea(products.OfType<T>().OfType<IPersistEntity>());
            total += area;
            return area;
        }
        #endregion

        #region Camera
        public void RecalculateView(DrawingControlModelRefreshOptions options = DrawingControlModelRefreshOptions.None)
        {
            ViewModel.FitCamera(ViewModel.Bounds(f => f.IsRendering), new Vector3D(1, 1, -1), new Vector3D(0, 0, 1));
            InvalidateRender(true);
        }

        public void ZoomSelected()
        {
            ViewModel.FitCamera(ViewModel.Bounds(f => f.IsSelected), Viewport.Camera.LookDirection, Viewport.Camera.UpDirection);
        }

        public void CenterScene()
        {
            ViewModel.FitCamera(ViewModel.Bounds(f => f.IsRendering), Viewport.Camera.LookDirection, Viewport.Camera.UpDirection);
        }
        #endregion

        #region Storeys
        private int StoreyIndex(List<IPersistEntity> storeys, IPersistEntity product)
        {
            return Cache.ProductStorey.TryGetValue(product, out var storey) ? storeys.IndexOf(storey) : -1;
        }

        /// <summary>
        /// Shows the storeys up to the storeyIndex-th (by elevation) and what lies on no storey.
        /// </summary>
        public void ClipToStorey(IfcStore model, int storeyIndex)
        {
            var storeys = Cache.Storeys.Full.Keys.ToList();
            ViewModel.ActOverIfcProducts(f => f.IsRendering = (!f.IsSpace || ViewModel.SpacesVisibility) && StoreyIndex(storeys, f.IfcEntities.First()) <= storeyIndex, null, true);
        }

        /// <summary>
        /// Pulls the storeys apart: the n-th storey (by elevation) moves n times (x, y, z).
        /// </summary>
        public void Slide(double x, double y, double z)
        {
            var storeys = Cache.Storeys.Full.Keys.ToList();
            foreach (var mesh in ViewModel.SceneGeometry.OfType<IfcProductMeshGeometry3D>())
            {
                var index = Math.Max(0, StoreyIndex(storeys, mesh.IfcEntities.First()));
                mesh.Transform = new TranslateTransform3D(index * x, index * y, index * z);
            }
            InvalidateRender(true);
        }

        /// <summary>False for every storey (null too) until one is set after a load.</summary>
        public bool IsSelectedStorey(IIfcBuildingStorey storey) => _storeySelected && _selectedStorey == storey;

        public void SetSelectedStorey(IIfcBuildingStorey storey)
        {
            _selectedStorey = storey;
            _storeySelected = true;
        }
        #endregion

        #region Selection and visibility
        /// <summary>
        /// Makes the selection exactly the products, which every caller passes whole (none clears it), and raises
        /// OnSelectedEntityChanged with it.
        /// </summary>
        public void SelectEntities(IEnumerable<IIfcProduct> entities, bool clearSelection, bool isUserAction, EventsSource source = EventsSource.DrawingControl)
        {
            var products = (entities ?? Enumerable.Empty<IIfcProduct>()).ToList();
            ViewModel.ClearEntitySelection(null, DrawingControl3DViewModel.EntityTypes.Model, false, source, null);
            ViewModel.Select(products);
            RaiseSelectedEntityChanged(products.LastOrDefault(), isUserAction, source, null);
        }

        internal void RaiseSelectedEntityChanged(IPersistEntity currentSelectedEntity, bool isUserAction, EventsSource source, object custom)
        {
            var selected = ViewModel.SelectedItens.ToList();
            OnSelectedEntityChanged?.Invoke(this, new DrawingControlSelectionEventArgs
            {
                Entities = selected,
                Geometries = ViewModel.SceneGeometry.OfType<IfcProductMeshGeometry3D>().Where(m => m.IfcEntities.Any(selected.Contains)).ToList(),
                CurrentSelectedEntity = currentSelectedEntity,
                Source = source,
                IsUserAction = isUserAction,
                Custom = custom
            });
        }

        /// <summary>Nothing is drawn, so the billboards are not kept.</summary>
        public void AddProductBillboard(IEnumerable<IIfcProduct> products)
        {
        }

        public void SetObjectsVisibility(bool visible, IIfcProduct[] products)
        {
            ViewModel.SetIfcProductsVisibility(visible, f => f.IfcEntities.Any(products.Contains), true);
        }

        /// <summary>Nothing is drawn, so the whole scene's emphasis is not kept.</summary>
        public void SetSceneEmphasis(bool emphasis)
        {
        }

        /// <summary>
        /// Saves the fragments' emphasis (when save and nothing is saved yet) or puts the saved emphasis back.
        /// </summary>
        public void SaveOrRestoreColors(bool save)
        {
            if (save && _savedEmphasis == null)
                _savedEmphasis = ViewModel.Fragments.ToDictionary(f => f, f => f.Emphasis);
            else if (!save && _savedEmphasis != null)
            {
                foreach (var saved in _savedEmphasis)
                    saved.Key.Emphasis = saved.Value;
                _savedEmphasis = null;
            }
        }

        /// <summary>
        /// Emphasises a product group in colour and shows it (its spaces too) or puts it back.
        /// </summary>
        private void ShowGroup(string group, bool show)
        {
            ViewModel.ActOverIfcProducts(f =>
            {
                f.SetEmphasis(show, FragmentEmphasis.ColorOnly);
                f.IsRendering = show || !f.IsSpace || ViewModel.SpacesVisibility;
            }, ViewModel.InGroup(group), true);
        }

        public void Confrontings_Click(bool show)
        {
            ShowGroup("confrontings", show);
        }

        public void SetupPermeabilityIndexVisibility(bool semiPermeable, bool fullSemiPermeable, bool nonPermeable)
        {
            ShowGroup("semipermeable", semiPermeable);
            ShowGroup("fullsemipermeable", fullSemiPermeable);
            ShowGroup("nonpermeable", nonPermeable);
        }

        /// <summary>
        /// This stub only marks the WPF control for a new layout pass and ignores isUserAction,
        /// unlike the library's DrawingControl3D, which redraws its 3D scene when its render is
        /// invalidated.
        /// </summary>
        public void InvalidateRender(bool isUserAction = false)
        {
            InvalidateVisual();
        }
        #endregion

        #region Decorations
        internal static HoverableGeometryModel3D NewDecoration(List<Point3D[]> polygons, bool fill, double elevation, IPersistEntity owner)
        {
            return new HoverableGeometryModel3D { Poly = polygons, triangulated = fill, OriginalElevation = elevation, RelatedProductEntityLabel = owner?.EntityLabel };
        }

        private void ShowDecorations(IEnumerable<HoverableGeometryModel3D> decorations, bool show)
        {
            foreach (var decoration in decorations)
            {
                decoration.IsRendering = show;
                if (!show)
                    ViewModel.SceneGeometry.Remove(decoration);
                else if (!ViewModel.SceneGeometry.Contains(decoration))
                    ViewModel.SceneGeometry.Add(decoration);
            }
            InvalidateRender(true);
        }

        /// <summary>
        /// Shows or hides the projections of a kind (built from the caches' polygons) and tells whether any is shown.
        /// </summary>
        public bool OnShowProjection(DecoratorGeometryTypes decoratorType, bool show, bool fillPolygon, double lineDiameter)
        {
            var decorations = ViewModel.DecoratorGeometries[decoratorType];
            ShowDecorations(decorations, false);
            decorations.Clear();
            if (show && Cache.Projections.TryGetValue(decoratorType, out var projections))
                foreach (var projection in projections.Where(p => p.Polygons.Any()))
                {
                    var decoration = NewDecoration(projection.Polygons.Select(p => p.Select(v => new Point3D(v.X, v.Y, projection.Z)).ToArray()).ToList(),
                        fillPolygon, projection.Z, projection.Owner);
                    decoration.Area = DrawingControlGlobalCaches.Area(projection.Polygons);
                    decorations.Add(decoration);
                }
            ShowDecorations(decorations, true);
            return decorations.Any();
        }

        /// <summary>
        /// Shows the given frontlets (all when null) with their sidewalks emphasised, or hides them.
        /// </summary>
        public void FrontletToogleState(List<HoverableGeometryModel3D> frontlets, bool show)
        {
            var geometries = frontlets ?? Cache.Frontlet.Items.Select(f => f.Geometry).ToList();
            var labels = geometries.Select(g => g.RelatedProductEntityLabel).ToList();
            ShowDecorations(geometries, show);
            ViewModel.SetIfcProductsGroupEmphasis("frontlets", f => labels.Contains(f.Mesh.RelatedProductEntityLabel), show, FragmentEmphasis.ColorOnly, true);
        }

        /// <summary>
        /// Each working storey's setbacks: the shortest line from its projection to each frontlet and confronting.
        /// </summary>
        public void Setback_Click(bool show)
        {
            if (show && _setbackGeometries.Count == 0)
                _setbackGeometries.AddRange(Cache.Storeys.Working.Values.SelectMany(s => s.Setbacks.Where(b => !b.Ignore).Select(b => NewDecoration(
                    new List<Point3D[]> { new[] { new Point3D(b.From.X, b.From.Y, s.Elevation), new Point3D(b.To.X, b.To.Y, s.Elevation) } },
                    false, s.Elevation, b.ConfrontingOrFrontlet))));
            ShowDecorations(_setbackGeometries, show);
        }

        /// <summary>
        /// Toggles the height chart: a mast at the site's centre from the height's base to the roof, with a mark at
        /// each working storey's elevation. The toggle outlives a load, as the program's GA button does.
        /// </summary>
        public void HeightChart_Click(object sender, RoutedEventArgs e)
        {
            _heightChartVisible = !_heightChartVisible;
            if (_heightChartGeometries.Count == 0 && Cache.GA.ZMax.HasValue)
            {
                var centre = Cache.Site.centroid;
                var line = new Func<double, double, double, HoverableGeometryModel3D>((halfWidth, bottom, top) => NewDecoration(
                    new List<Point3D[]> { new[] { new Point3D(centre.X - halfWidth, centre.Y, bottom), new Point3D(centre.X + halfWidth, centre.Y, top) } },
                    false, bottom, null));
                _heightChartGeometries.Add(line(0, Cache.GA.ZMax.Value - Cache.GA.Height, Cache.GA.ZMax.Value));
                _heightChartGeometries.AddRange(Cache.Storeys.Working.Values.Select(s => line(1, s.Elevation, s.Elevation)));
            }
            ShowDecorations(_heightChartGeometries, _heightChartVisible);
        }
        #endregion

        #region Mouse
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var entity = (Pick(e.GetPosition(Viewport)) as IfcProductMeshGeometry3D)?.IfcEntities.First();
            if (entity == _mouseOverEntity)
                return;
            _mouseOverEntity = entity;
            OnMouseOverEntityChanged?.Invoke(this, new DrawingControlSelectionEventArgs { CurrentSelectedEntity = entity, Source = Source, IsUserAction = true });
        }

        /// <summary>
        /// A click selects the product under the mouse (adding to the selection with Ctrl) or the projection under
        /// it; a click on nothing clears the selection.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var picked = Pick(e.GetPosition(Viewport));
            var adding = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (picked is IfcProductMeshGeometry3D mesh)
                SelectEntities((adding ? ViewModel.SelectedItens.OfType<IIfcProduct>() : Enumerable.Empty<IIfcProduct>()).Union(mesh.IfcEntities.OfType<IIfcProduct>()), !adding, true, Source);
            else if (picked != null)
            {
                picked.IsSelected = true;
                var owner = picked.RelatedProductEntityLabel.HasValue ? Cache.WorkingModel?.Instances[picked.RelatedProductEntityLabel.Value] : null;
                OnSelectedProjectionChanged?.Invoke(this, new DrawingControlSelectionEventArgs
                {
                    Entities = owner == null ? new IPersistEntity[0] : new[] { owner },
                    Geometries = new GeometryModel3D[] { picked },
                    CurrentSelectedEntity = owner,
                    Source = Source,
                    IsUserAction = true
                });
            }
            else
                SelectEntities(null, true, true, Source);
        }

        /// <summary>
        /// The nearest shown product or filled decoration that the camera's ray through the point crosses.
        /// </summary>
        private HoverableGeometryModel3D Pick(Point position)
        {
            if (Viewport.ActualWidth <= 0 || Viewport.ActualHeight <= 0)
                return null;
            var camera = Viewport.Camera;
            var look = camera.LookDirection;
            look.Normalize();
            var right = Vector3D.CrossProduct(look, camera.UpDirection);
            right.Normalize();
            var up = Vector3D.CrossProduct(right, look);
            var aspect = Viewport.ActualHeight / Viewport.ActualWidth;
            double x = 2 * position.X / Viewport.ActualWidth - 1, y = 1 - 2 * position.Y / Viewport.ActualHeight;
            var origin = camera.Position;
            var direction = look;
            if (camera is PerspectiveCamera perspective)
            {
                var spread = Math.Tan(perspective.FieldOfView * Math.PI / 360);
                direction = look + right * x * spread + up * y * spread * aspect;
            }
            else if (camera is OrthographicCamera orthographic)
                origin += (right * x + up * y * aspect) * orthographic.Width / 2;

            HoverableGeometryModel3D nearest = null;
            var nearestDistance = double.PositiveInfinity;
            foreach (var model in ViewModel.SceneGeometry.OfType<HoverableGeometryModel3D>())
            {
                var transform = model.Transform;
                var triangles = model is IfcProductMeshGeometry3D mesh
                    ? mesh.Fragments.Where(f => f.IsRendering).SelectMany(f => f.Triangles()).Select(t => t.Select(p => transform.Transform(p)).ToArray())
                    : model.IsRendering && model.triangulated && model.Poly != null
                        ? model.Poly.Where(p => p.Length > 2).SelectMany(p => p.Skip(1).Zip(p.Skip(2), (b, c) => new[] { p[0], b, c }))
                        : Enumerable.Empty<Point3D[]>();
                foreach (var triangle in triangles)
                {
                    var distance = RayDistance(origin, direction, triangle);
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = model;
                    }
                }
            }
            return nearest;
        }

        /// <summary>Möller–Trumbore: the distance along the ray to the triangle, infinity when it misses.</summary>
        private static double RayDistance(Point3D origin, Vector3D direction, Point3D[] triangle)
        {
            var edge1 = triangle[1] - triangle[0];
            var edge2 = triangle[2] - triangle[0];
            var p = Vector3D.CrossProduct(direction, edge2);
            var determinant = Vector3D.DotProduct(edge1, p);
            if (Math.Abs(determinant) < 1e-12)
                return double.PositiveInfinity;
            var s = origin - triangle[0];
            var u = Vector3D.DotProduct(s, p) / determinant;
            var q = Vector3D.CrossProduct(s, edge1);
            var v = Vector3D.DotProduct(direction, q) / determinant;
            var distance = Vector3D.DotProduct(edge2, q) / determinant;
            return u < 0 || v < 0 || u + v > 1 || distance <= 0 ? double.PositiveInfinity : distance;
        }
        #endregion
    }
}
