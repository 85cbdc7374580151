// Stands in for the presentation library's DrawingControl3DViewModel: the scene state of one DrawingControl3D —
// its own copies of the product fragments with their visibility, emphasis and selection, the decoration
// geometries by projection kind, lighting, MSAA and the camera, kept through the Helix stand-in's Viewport3DX.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using Xbim.Common;
using Zalvavio.SharpDX;
using GeometryModel3D = HelixToolkit.Wpf.SharpDX.GeometryModel3D;
using OrthographicCamera = HelixToolkit.Wpf.SharpDX.OrthographicCamera;
using PerspectiveCamera = HelixToolkit.Wpf.SharpDX.PerspectiveCamera;
using FragmentEmphasis = Xbim.Presentation.IfcProductMeshGeometryFragment3D.FragmentEmphasis;

namespace Xbim.Presentation
{
    public class DrawingControl3DViewModel
    {
        public enum DrawingControlViewModelTypes
        {
            Default,
            Blueprint
        }

        public enum EntityTypes
        {
            All,
            Model
        }

        public enum LightingModes
        {
            None,
            Normal,
            Shadows
        }

        public enum DecoratorGeometryTypes
        {
            None,
            Polygon,
            StoreysAboveGround,
            ProjectionCoverageCordenate,
            ProjectionBuiltCordenate,
            ProjectionUsableCordenate,
            ProjectionGarageBuiltCordenate,
            ProjectionRawExceptionCordenate,
            ProjectionExceptionCordenate,
            HousingUnitsCordenateProjecting,
            ProjectionOccupiedCordenate,
            ProjectionOccupationIndexExceptionCordenate,
            ProjectionOcuppedTotalCordenate,
            PermeableAreaProjecting,
            ByAbsorptionSemipermeableAreaProjecting,
            ResultingSemipermeableAreaProjecting
        }

        public struct GeometryMeasure
        {
            /// <summary>Area of the Z projection of the selected products.</summary>
            public double area;
        }

        private readonly DrawingControl3D _drawingControl;
        private readonly List<IfcProductMeshGeometryFragment3D> _fragments = new List<IfcProductMeshGeometryFragment3D>();
        private bool _spacesVisibility;

        internal DrawingControl3DViewModel(DrawingControl3D drawingControl, Viewport3DX viewport)
        {
            _drawingControl = drawingControl;
            Viewport = viewport;
            foreach (DecoratorGeometryTypes type in Enum.GetValues(typeof(DecoratorGeometryTypes)))
                DecoratorGeometries[type] = new ObservableCollection<HoverableGeometryModel3D>();
        }

        public Viewport3DX Viewport { get; }
        public DrawingControlViewModelTypes DrawingControlType { get; set; }
        public LightingModes LightingMode { get; set; } = LightingModes.Normal;
        public ObservableCollection<GeometryModel3D> SceneGeometry { get; } = new ObservableCollection<GeometryModel3D>();
        public Dictionary<DecoratorGeometryTypes, ObservableCollection<HoverableGeometryModel3D>> DecoratorGeometries { get; } = new Dictionary<DecoratorGeometryTypes, ObservableCollection<HoverableGeometryModel3D>>();
        public List<IPersistEntity> SelectedItens { get; } = new List<IPersistEntity>();
        public GeometryMeasure _selectedProductsGeometryMeasure;

        internal IEnumerable<IfcProductMeshGeometryFragment3D> Fragments => _fragments;

        public MSAALevel MsaaLevel
        {
            get { return Viewport.MSAA; }
            set { Viewport.MSAA = value; }
        }

        public bool SpacesVisibility
        {
            get { return _spacesVisibility; }
            set { SetIfcSpacesVisibility(value, false); }
        }

        /// <summary>
        /// The view's own meshes and fragments for the scene's products, so that each view keeps its own display state.
        /// </summary>
        internal void LoadScene(IfcProductsGeometries geometries)
        {
            SceneGeometry.Clear();
            _fragments.Clear();
            SelectedItens.Clear();
            _selectedProductsGeometryMeasure.area = 0;
            foreach (var decorations in DecoratorGeometries.Values)
                decorations.Clear();
            foreach (var mesh in (geometries ?? new IfcProductsGeometries()).Select(m => new IfcProductMeshGeometry3D(m)))
            {
                SceneGeometry.Add(mesh);
                _fragments.AddRange(mesh.Fragments);
            }
            foreach (var fragment in _fragments.Where(f => f.IsSpace))
                fragment.IsRendering = _spacesVisibility;
        }

        public void ActOverIfcProducts(Action<IfcProductMeshGeometryFragment3D> action, Func<IfcProductMeshGeometryFragment3D, bool> filter, bool isUserAction)
        {
            foreach (var fragment in _fragments.Where(filter ?? (f => true)))
                action(fragment);
            _drawingControl.InvalidateRender(isUserAction);
        }

        public void SetIfcProductsVisibility(bool visible, Func<IfcProductMeshGeometryFragment3D, bool> filter, bool isUserAction)
        {
            ActOverIfcProducts(f => f.IsRendering = visible, filter, isUserAction);
        }

        public void SetIfcSpacesVisibility(bool visible, bool isUserAction)
        {
            _spacesVisibility = visible;
            SetIfcProductsVisibility(visible, f => f.IsSpace, isUserAction);
        }

        public void SetIfcProductsGroupEmphasis(string group, Func<IfcProductMeshGeometryFragment3D, bool> filter, bool emphasis, FragmentEmphasis fragmentEmphasis, bool isUserAction)
        {
            var inGroup = InGroup(group);
            ActOverIfcProducts(f => f.SetEmphasis(emphasis, fragmentEmphasis), f => inGroup(f) && (filter == null || filter(f)), isUserAction);
        }

        internal Func<IfcProductMeshGeometryFragment3D, bool> InGroup(string group)
        {
            var members = _drawingControl.Cache.Groups.TryGetValue(group, out var entities) ? entities : new HashSet<IPersistEntity>();
            return f => f.IfcEntities.Any(members.Contains);
        }

        public void SetOrtographicCamera(bool orthographic)
        {
            Viewport.Orthographic = orthographic;
        }

        /// <summary>
        /// A plan: an orthographic camera looking down on what the view shows.
        /// </summary>
        public void UpdateBlueprintCamera()
        {
            Viewport.Orthographic = true;
            FitCamera(Bounds(f => f.IsRendering), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0));
        }

        internal void Select(IEnumerable<IPersistEntity> entities)
        {
            SelectedItens.AddRange(entities.Where(e => !SelectedItens.Contains(e)).ToList());
            foreach (var fragment in _fragments.Where(f => f.IfcEntities.Any(SelectedItens.Contains)))
            {
                fragment.IsSelected = true;
                // Spaces are hidden in the 3D view until they are selected.
                if (fragment.IsSpace && DrawingControlType == DrawingControlViewModelTypes.Default)
                    fragment.IsRendering = true;
            }
            _selectedProductsGeometryMeasure.area = _drawingControl.Cache.ProjectedArea(SelectedItens);
        }

        /// <summary>
        /// Deselects the given entities (all when null); EntityTypes.All also deselects the decorations.
        /// </summary>
        public void ClearEntitySelection(IEnumerable<IPersistEntity> entities, EntityTypes entityTypes, bool raiseEvent, EventsSource source, object custom)
        {
            var cleared = (entities ?? SelectedItens).ToList();
            SelectedItens.RemoveAll(cleared.Contains);
            foreach (var fragment in _fragments.Where(f => f.IfcEntities.Any(cleared.Contains)))
                fragment.IsSelected = false;
            if (entityTypes == EntityTypes.All)
                foreach (var decoration in DecoratorGeometries.Values.SelectMany(d => d))
                    decoration.IsSelected = false;
            _selectedProductsGeometryMeasure.area = _drawingControl.Cache.ProjectedArea(SelectedItens);
            if (raiseEvent)
                _drawingControl.RaiseSelectedEntityChanged(null, false, source, custom);
        }

        internal Rect3D Bounds(Func<IfcProductMeshGeometryFragment3D, bool> filter) => IfcProductMeshGeometry3D.BoundsOf(_fragments.Where(filter));

        /// <summary>
        /// Puts the camera on the bounds' centre, looking along lookDirection from where the whole box is in view.
        /// </summary>
        internal void FitCamera(Rect3D bounds, Vector3D lookDirection, Vector3D upDirection)
        {
            if (bounds.IsEmpty || lookDirection.Length == 0)
                return;
            var camera = Viewport.Camera;
            var radius = Math.Max(new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2, 1);
            var target = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            var distance = camera is PerspectiveCamera perspective ? radius / Math.Sin(perspective.FieldOfView * Math.PI / 360) : 2 * radius;
            if (camera is OrthographicCamera orthographic)
                orthographic.Width = 2 * radius;
            lookDirection.Normalize();
            camera.LookDirection = lookDirection * distance;
            camera.Position = target - camera.LookDirection;
            camera.UpDirection = upDirection;
        }
    }
}
