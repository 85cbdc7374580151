/*
 * Code-behind for the main ribbon window of an IFC model viewer. It starts loading a model from
 * the command line or a dropped file, keeps the title in step with the loaded file and enables the
 * analysis tab groups once a load succeeds. Ribbon clicks and keyboard shortcuts become calls on
 * the embedded XBimExplorer control and its DrawingControl. Projection overlays are driven by
 * checkable menu items mapped to decorator geometry types through GetMenuItemByDecoratorType, and
 * ShowProjections reads those check states to draw or hide each overlay. Parameter toggles call
 * ResetDrawingControlVisibleParams with their own group in the ignore list, so switching one on
 * turns the other groups off first.
 */
using Aga.Controls.Tree;
using Fluent;
using HelixToolkit.Wpf.SharpDX;
using Zalvavio.Bim;
using Zalvavio.Profiling;
using Zalvavio.SharpDX;
using Zalvavio.Core;
using Zalvavio.WinForms;
using Zalvavio.GraphicsCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Presentation;
using MessageBox = System.Windows.MessageBox;
using RibbonWindow = Fluent.RibbonWindow;
using MenuItem = System.Windows.Controls.MenuItem;
using Separator = System.Windows.Controls.Separator;
using System.IO;
using Newtonsoft.Json.Linq;

namespace XbimXplorer
{
    /// <summary>
    /// Interaction logic for AppMainWindow.xaml
    /// </summary>
    public partial class AppMainWindow : Fluent.RibbonWindow
    {
        /// <summary>
        /// Initializes a new instance of the AppMainWindow class.
        /// </summary>
        public AppMainWindow(string ifcFileFullpath)
        {
            // The named ribbon controls used by every handler below exist only after
            // InitializeComponent, so it must run first.
            InitializeComponent();
            // An argument that starts with '-' is treated as a command-line switch rather than a
            // file path, so no load is started for it.
            if (!string.IsNullOrEmpty(ifcFileFullpath) && ifcFileFullpath[0] != '-')
            {
                // The load is handed to Util.Timeout with a value of 500 instead of running inline
                // in the constructor.
                Util.Timeout(() =>
                {
                    // The flag is set just before LoadAnyModel, so the code that reads it can tell
                    // that this load came from the command line.
                    ApplicationSettings.loadIfcFromCommandLine = true;
                    XBimExplorer.LoadAnyModel(ifcFileFullpath, true);
                }, 500);
            }
        }

        /// <summary>
        /// Runs when a model load begins. The title is set inside Dispatcher.Invoke so it is
        /// changed on the window's UI thread. Only the file name, not the full path, is appended,
        /// for example "Title - model.ifc".
        /// </summary>
        private void XBimExplorer_LoadingStart(object sender, string e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                string fileName = System.IO.Path.GetFileName(e);
                // GetWindowBaseTitle strips the suffix left by an earlier load, so repeated loads
                // replace the file name rather than stacking several " - name" parts.
                this.Title = GetWindowBaseTitle() + " - " + fileName;
            }));
        }

        /// <summary>
        /// Completion handler for a model load. A null Result or an Exception Result counts as a
        /// failed or cancelled load: the file-name suffix is removed and the tab groups keep their
        /// current enabled state. Any other Result enables the calculation, parameter and
        /// building-info groups.
        /// </summary>
        private void XBimExplorer_LoadingComplete(object s, RunWorkerCompletedEventArgs args)
        {
            if (args.Result == null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Title = GetWindowBaseTitle();
                }));
                return;
            }
            else if (args.Result is Exception)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Title = GetWindowBaseTitle();
                }));
                return;
            }
            this.CalculationsTabGrup.IsEnabled = true;
            this.ParamsTabGrup.IsEnabled= true;
            this.BuildingInfoTabGrup.IsEnabled = true;
            // The frontlet menu and the parameter reset depend on the cached site geometry, so
            // they are only rebuilt when the loaded model produced one.
            if (this.XBimExplorer.DrawingControl.Cache.Site.geometry != null)
            {
               this.PrepareFrontletsMenuItens();
               this.PrepareLVMenuItens();
               // Called with no ignore list, so every parameter group left on from a previous
               // model is switched off.
               this.ResetDrawingControlVisibleParams();
            }
        }

        /// <summary>
        /// Returns the title up to the first " -", the separator that XBimExplorer_LoadingStart
        /// adds. For example, "Viewer - house.ifc" gives "Viewer". A title without the separator is
        /// returned unchanged.
        /// </summary>
        private string GetWindowBaseTitle()
        {
            string result = this.Title;
            int pos = this.Title.IndexOf(" -");
            if (pos != -1)
            {
                result = this.Title.Substring(0, pos);
            }
            return result;
        }

        /// <summary>
        /// Only the first dropped file is loaded. Any other files in the same drop are ignored.
        /// </summary>
        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                this.XBimExplorer.LoadAnyModel(files[0], true);
            }
        }

        /// <summary>
        /// Keyboard shortcuts. The function keys, the numeric-keypad keys and Escape are tested in
        /// separate if chains, so one key press can only match one branch of each. Escape returns
        /// early, which keeps the letter view keys below from being tested for that press.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Funções auxiliares com F1..F12
            if (e.Key == Key.F1)
                System.Diagnostics.Process.Start(BaseLogEx.FileFullPath);
            else if (e.Key == Key.F2)
            {
                // F2 switches to whichever camera mode is not active at present.
                if (this.XBimExplorer.DrawingControl.Viewport.Orthographic)
                    this.PerspectiveViewMenuItem_Click(sender, e);
                else
                    this.OrtogonalViewMenuItem_Click(sender, e);
            }
            else if (e.Key == Key.F3)
                this.ViewTabSetCamPos_Click(sender, e);
            else if (e.Key == Key.F4)
                this.DropDown3DViewTop_Click(sender, e);
            else if (e.Key == Key.F6)
            {
                // The checkable handlers read IsChecked instead of toggling it, so the shortcut
                // flips the check itself before calling the same handler a menu click would use.
                this.EnableFilledProjectionsMenuItem.IsChecked = !this.EnableFilledProjectionsMenuItem.IsChecked;
                this.EnableFilledProjectionsMenuItem_Click(sender, e);
            }
            else if (e.Key == Key.F7)
            {
                this.DuplicateLineDiameterMenuItem.IsChecked = !this.DuplicateLineDiameterMenuItem.IsChecked;
                this.DuplicateLineDiameterMenuItem_Click(sender, e);
            }
            else if (e.Key == Key.F8)
                this.ProjectionResetMenuItem_Click(sender, e);
            else if (e.Key == Key.F9)
            {
                // F9 and F10 go through the same flip-then-call pattern. Each handler also
                // unchecks the other button, which keeps translucent and transparent mutually
                // exclusive.
                this.ToogleModelTranslucentButton.IsChecked = !this.ToogleModelTranslucentButton.IsChecked;
                this.ToogleModelTranslucent_Click(sender, e);
            }
            else if (e.Key == Key.F10 || (e.Key == Key.System && e.KeyboardDevice.Modifiers == ModifierKeys.None))
            {
                // WPF reports F10 as Key.System, so a system key with no modifier held is accepted
                // as F10 as well.
                this.ToogleModelTransparentButton.IsChecked = !this.ToogleModelTransparentButton.IsChecked;
                this.ToogleModelTransparent_Click(sender, e);
            }

            // Funções auxiliares com teclado numérico
            if (e.Key == Key.NumPad4)
                this.DropDown3DViewRotateLeft_Click(sender, e);
            else if (e.Key == Key.NumPad2)
                this.DropDown3DViewRotateDown_Click(sender, e);
            else if (e.Key == Key.NumPad6)
                this.DropDown3DViewRotateRight_Click(sender, e);
            else if (e.Key == Key.NumPad8)
                this.DropDown3DViewRotateUp_Click(sender, e);

            // Estados de esca/exibição
            if (e.Key == Key.Escape)
            {
                // Escape returns the scene to its default state: perspective camera, opaque model,
                // permeability overlays off, confrontings off, GA and setback unchecked, no
                // frontlet selected, no projections, and products other than spaces made visible.
                this.DropDown3DViewDefault_Click(sender, e);

                // The buttons are unchecked and the scene mode is set directly here, without
                // calling the toggle handlers.
                this.ToogleModelTranslucentButton.IsChecked = false;
                this.ToogleModelTransparentButton.IsChecked = false;
                ApplicationSettings.SetSceneMode(SceneMode.Opaque);

                this.ToogleIPParamResetMenuItem_Click(sender, e);

                // The confrontings handler is called after unchecking, so the drawing control
                // receives Confrontings_Click(false).
                this.ToogleConfrontingsParamButton.IsChecked = false;
                this.ToogleConfrontingsParamButton_Click(sender, e);

                // These two buttons are only unchecked; no drawing-control call is made for them
                // on this path.
                this.ToogleGAParamButton.IsChecked = false;
                this.ToogleSetbackParamButton.IsChecked = false;

                this.ResetMenuItemsChecked(this.ToogleFrontletParamButton.Items, null);
                this.XBimExplorer.DrawingControl.FrontletToogleState(null, false);
                this.ToogleFrontletParamButton.IsDropDownOpen = false;
                this.SetDropDownButtonAsChecked(this.ToogleFrontletParamButton);

                // The menu checks are first synced with the geometries on the scene.
                // ShowProjections(None) then unchecks every projection item and hides its overlay,
                // because no menu item maps to None.
                this.DropDownProjectionsButton_DropDownOpened(null, null);
                this.ShowProjections(DrawingControl3DViewModel.DecoratorGeometryTypes.None);

                // The predicate selects products that hold at least one entity that is not an
                // IIfcSpace, so pure space products do not match it.
                this.XBimExplorer.DrawingControl.ViewModel.SetIfcProductsVisibility(true, p =>
                {
                    return p.IfcEntities.Any(ent => !(ent is IIfcSpace));
                }, true);
                return;
            }
            // Visualizações ideais
            if (e.Key == Key.U)
                this.DropDown3DViewTop_Click(sender, e);
            else if (e.Key == Key.D)
                this.DropDown3DViewDown_Click(sender, e);
            else if (e.Key == Key.B)
                this.DropDown3DViewBack_Click(sender, e);
            else if (e.Key == Key.F)
                this.DropDown3DViewFront_Click(sender, e);
            else if (e.Key == Key.R)
                this.DropDown3DViewRight_Click(sender, e);
            else if (e.Key == Key.L)
                this.DropDown3DViewLeft_Click(sender, e);
        }

        /// <summary>
        /// Maps each of fifteen decorator geometry types to its menu item. Any other value, such as
        /// None, returns null. Every loop below treats null as "this type has no menu item" and
        /// skips it, so a new projection type needs a case here before it can appear in the menu
        /// logic.
        /// </summary>
        public MenuItem GetMenuItemByDecoratorType(DrawingControl3DViewModel.DecoratorGeometryTypes decoratorType)
        {
            switch (decoratorType)
            {
                case DrawingControl3DViewModel.DecoratorGeometryTypes.Polygon:
                    return this.ProjectionPolygonalMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.StoreysAboveGround:
                    return this.ProjectionStoreysMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionCoverageCordenate:
                    return this.ProjectionCoveragedAreaMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionBuiltCordenate:
                    return this.ProjectionBuiltAreaMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionUsableCordenate:
                    return this.ProjectionUsableAreaMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionGarageBuiltCordenate:
                    return this.ProjectionGarageBuiltAreaMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionRawExceptionCordenate:
                    return this.ProjectionRawExceptionAreaMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionExceptionCordenate:
                    return this.ProjectionExceptionAreaUnionMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.HousingUnitsCordenateProjecting:
                    return this.ACCHousingUnitstAreaProjectionMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionOccupiedCordenate:
                    return this.ProjectionOccupiedAreaMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionOccupationIndexExceptionCordenate:
                    return this.ProjectionOccupationIndexExceptionMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionOcuppedTotalCordenate:
                    return this.ProjectionOccupiedAreaTotalMenuItem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.PermeableAreaProjecting:
                    return this.ResultingNonPermeableAreaProjectionMenuitem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ByAbsorptionSemipermeableAreaProjecting:
                    return this.ByAbsorptionSemiPermeableAreaProjectionMenuitem;
                case DrawingControl3DViewModel.DecoratorGeometryTypes.ResultingSemipermeableAreaProjecting:
                    return this.ResultingSemiPermeableAreaProjectionMenuitem;
            }
            return null;
        }

        /// <summary>
        /// Syncs the projection menu checks with the scene when the dropdown opens: an item is
        /// checked exactly when its decorator type currently has geometries. The indexer requires
        /// DecoratorGeometries to hold an entry for every mapped type.
        /// </summary>
        private void DropDownProjectionsButton_DropDownOpened(object sender, EventArgs e)
        {
            var values = Enum.GetValues(typeof(DrawingControl3DViewModel.DecoratorGeometryTypes));
            foreach (var value in values)
            {
                var decoratorType = (DrawingControl3DViewModel.DecoratorGeometryTypes)value;
                var menuItem = this.GetMenuItemByDecoratorType(decoratorType);
                if (menuItem != null)
                {
                    var hasProjections = this.XBimExplorer.DrawingControl.ViewModel.DecoratorGeometries[decoratorType].Any();
                    menuItem.IsChecked = hasProjections;
                }
            }
        }

        /// <summary>
        /// Returns false for types without a menu item, so callers can pass any enum value.
        /// </summary>
        public bool GetMenuStatusByDecoratorType(DrawingControl3DViewModel.DecoratorGeometryTypes decoratorType)
        {
            var item = this.GetMenuItemByDecoratorType(decoratorType);
            if (item == null)
                return false;
            return item.IsChecked;
        }

        /// <summary>
        /// ORs the check state of every mapped item and returns true if at least one projection
        /// item is checked. All values are visited, since the loop does not stop at the first hit.
        /// </summary>
        public bool IsAnyProjectionMenuChecked()
        {
            bool result = false;
            var values = Enum.GetValues(typeof(DrawingControl3DViewModel.DecoratorGeometryTypes));
            foreach (var value in values)
            {
                var decoratorType = (DrawingControl3DViewModel.DecoratorGeometryTypes)value;
                result |= this.GetMenuStatusByDecoratorType(decoratorType);
            }
            return result;
        }

        /// <summary>
        /// Usado quando as configurações de desenho são alteradas (ex: poligonal preenchido)
        /// e os desenhos devem ser atualizados.
        /// </summary>
        private void UpdateProjections()
        {
            var values = Enum.GetValues(typeof(DrawingControl3DViewModel.DecoratorGeometryTypes));
            foreach (var value in values)
            {
                var decoratorType = (DrawingControl3DViewModel.DecoratorGeometryTypes)value;
                var menuItem = this.GetMenuItemByDecoratorType(decoratorType);
                if (menuItem != null && menuItem.IsChecked)
                {
                    // Each checked overlay is hidden and then drawn again, so the new fill and
                    // line-diameter defaults take effect. Unchecked types are left untouched.
                    this.XBimExplorer.DrawingControl.OnShowProjection(decoratorType, false,
                        DrawingControl3D.defFillPolygon, DrawingControl3D.defLineDiameter);
                    this.XBimExplorer.DrawingControl.OnShowProjection(decoratorType, true,
                        DrawingControl3D.defFillPolygon, DrawingControl3D.defLineDiameter);
                }
            }
            this.XBimExplorer.DrawingControl.InvalidateRender(true);
        }

        /// <summary>
        /// Applies the projection menu state to the scene. Without Ctrl, only the clicked type
        /// keeps its check, which WPF has already toggled, and every other item is cleared. With
        /// Ctrl held, the current checks are kept, so several overlays can be combined. For
        /// example, clicking Built while Usable is shown hides Usable, and Ctrl+click shows both.
        /// </summary>
        private void ShowProjections(DrawingControl3DViewModel.DecoratorGeometryTypes decoratorTypeParam)
        {
            if (!NativeHelper.Native_IsCtrlKeyDown())
            {
                var values = Enum.GetValues(typeof(DrawingControl3DViewModel.DecoratorGeometryTypes));
                foreach (var value in values)
                {
                    var decoratorType = (DrawingControl3DViewModel.DecoratorGeometryTypes)value;
                    var menuItem = this.GetMenuItemByDecoratorType(decoratorType);
                    if (menuItem != null)
                    {
                        // For decoratorTypeParam None, no mapped item matches, so this clears
                        // every projection check.
                        menuItem.IsChecked = (decoratorTypeParam == decoratorType) && this.GetMenuStatusByDecoratorType(decoratorType);
                    }
                }
            }
            // Called after the checks are final: the model colours are saved when an overlay is
            // about to be shown and restored when none remain checked.
            this.XBimExplorer.DrawingControl.SaveOrRestoreColors(this.IsAnyProjectionMenuChecked());

            bool anyProjectionVisible = false;
            var decoratorTypes = Enum.GetValues(typeof(DrawingControl3DViewModel.DecoratorGeometryTypes));
            foreach (var value in decoratorTypes)
            {
                var decoratorType = (DrawingControl3DViewModel.DecoratorGeometryTypes)value;
                var menuItem = this.GetMenuItemByDecoratorType(decoratorType);
                if (menuItem != null)
                {
                    // OnShowProjection is called for every mapped type, checked or not, so
                    // unchecked overlays are hidden as well. Its return values are ORed to learn
                    // whether anything is still drawn.
                    anyProjectionVisible |= this.XBimExplorer.DrawingControl.OnShowProjection(decoratorType, menuItem.IsChecked,
                        DrawingControl3D.defFillPolygon, DrawingControl3D.defLineDiameter);
                }
            }

            // The scene is emphasised only while at least one overlay is visible.
            this.XBimExplorer.DrawingControl.SetSceneEmphasis(anyProjectionVisible);
            this.XBimExplorer.DrawingControl.InvalidateRender(true);
        }

        /// <summary>
        /// Returns true if any decorator type, including unmapped values such as None, currently
        /// has geometries in the view model. Every enum value is used as a key, so the dictionary
        /// must contain all of them.
        /// </summary>
        private bool HasAnyProjectionsOnScene()
        {
            bool anyProjectionVisible = false;
            var values = Enum.GetValues(typeof(DrawingControl3DViewModel.DecoratorGeometryTypes));
            foreach (var value in values)
            {
                var decoratorType = (DrawingControl3DViewModel.DecoratorGeometryTypes)value;
                anyProjectionVisible |= this.XBimExplorer.DrawingControl.ViewModel.DecoratorGeometries[decoratorType].Any();
            }
            return anyProjectionVisible;
        }

        /// <summary>
        /// The file commands pass null sender and arguments straight to the explorer's command
        /// bindings.
        /// </summary>
        private void OpenFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.CommandBinding_Open(null, null);
        }

        private void ReloadFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.CommandBinding_Refresh(null, null);
        }

        private void SaveAsFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.CommandBinding_SaveAs(null, null);
        }

        /// <summary>
        /// The model is closed before the application shuts down.
        /// </summary>
        private void CloseAppMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.CommandBinding_Close(null, null);
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Re-frames the camera for the current model without reloading it (refresh option None).
        /// </summary>
        private void ViewTabSetCamPos_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.RecalculateView(DrawingControlModelRefreshOptions.None);
        }

        /// <summary>
        /// Shows the current camera mode in the dropdown; the two items are always set to opposite
        /// values.
        /// </summary>
        private void DropDown3DButton_DropDownOpened(object sender, EventArgs e)
        {
            this.OrtogonalViewMenuItem.IsChecked = this.XBimExplorer.DrawingControl.Viewport.Orthographic;
            this.PerspectiveViewMenuItem.IsChecked = !this.OrtogonalViewMenuItem.IsChecked;
        }

        /// <summary>
        /// Switching between orthographic and perspective uses FullReload, unlike the plain view
        /// resets that use None.
        /// </summary>
        private void OrtogonalViewMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.SetOrtographicCamera(true);
            this.XBimExplorer.RecalculateView(DrawingControlModelRefreshOptions.FullReload);
        }

        private void PerspectiveViewMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.SetOrtographicCamera(false);
            this.XBimExplorer.RecalculateView(DrawingControlModelRefreshOptions.FullReload);
        }

        /// <summary>
        /// Resets to the perspective camera and re-frames it without reloading the model. Escape
        /// uses this as the default view.
        /// </summary>
        private void DropDown3DViewDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.SetOrtographicCamera(false);
            this.XBimExplorer.RecalculateView(DrawingControlModelRefreshOptions.None);
        }

        /// <summary>
        /// Each fixed view resets the camera's up direction, then animates to a look direction and
        /// up vector over 500 ms. Here the camera looks along -X with Z up. The scene is re-centred
        /// afterwards.
        /// </summary>
        private void DropDown3DViewFront_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ResetCameraUpDirection();
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ChangeDirection(
                new System.Windows.Media.Media3D.Vector3D(-1.0, 0.0, 0.0),
                new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0),
                500);
            this.XBimExplorer.DrawingControl.CenterScene();
        }

        /// <summary>
        /// Looks along +X with Z up, opposite to the front view.
        /// </summary>
        private void DropDown3DViewBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ResetCameraUpDirection();
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ChangeDirection(
                new System.Windows.Media.Media3D.Vector3D(1.0, 0.0, 0.0),
                new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0),
                500);
            this.XBimExplorer.DrawingControl.CenterScene();
        }

        /// <summary>
        /// Looks straight down along -Z. Y is used as the up vector because Z would be parallel to
        /// the look direction.
        /// </summary>
        private void DropDown3DViewTop_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ResetCameraUpDirection();
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ChangeDirection(
                new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, -1.0),
                new System.Windows.Media.Media3D.Vector3D(0.0, 1.0, 0.0),
                500);
            this.XBimExplorer.DrawingControl.CenterScene();
        }

        /// <summary>
        /// Looks up along +Z from below, again with Y as the up vector.
        /// </summary>
        private void DropDown3DViewDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ResetCameraUpDirection();
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ChangeDirection(
                new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0),
                new System.Windows.Media.Media3D.Vector3D(0.0, 1.0, 0.0),
                500);
            this.XBimExplorer.DrawingControl.CenterScene();
        }

        /// <summary>
        /// Looks along +Y with Z up.
        /// </summary>
        private void DropDown3DViewRight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ResetCameraUpDirection();
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ChangeDirection(
                new System.Windows.Media.Media3D.Vector3D(0.0, 1.0, 0.0),
                new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0),
                500);
            this.XBimExplorer.DrawingControl.CenterScene();
        }

        /// <summary>
        /// Looks along -Y with Z up, opposite to the right view.
        /// </summary>
        private void DropDown3DViewLeft_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ResetCameraUpDirection();
            this.XBimExplorer.DrawingControl.Viewport.CameraController.ChangeDirection(
                new System.Windows.Media.Media3D.Vector3D(0.0, -1.0, 0.0),
                new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0),
                500);
            this.XBimExplorer.DrawingControl.CenterScene();
        }

        /// <summary>
        /// The four rotate handlers add a fixed force of 25 units: horizontal for left and right,
        /// vertical for up and down. Negative values give left and up.
        /// </summary>
        private void DropDown3DViewRotateLeft_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.AddRotateForce(-25, 0);
        }

        private void DropDown3DViewRotateUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.AddRotateForce(0, -25);
        }

        private void DropDown3DViewRotateRight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.AddRotateForce(25, 0);
        }

        private void DropDown3DViewRotateDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.Viewport.AddRotateForce(0, 25);
        }

        /// <summary>
        /// Sets the static translucency flag that DrawingControl3D reads, mirrors it in the scene
        /// mode settings and emphasises the scene while the mode is on. Unchecking returns to
        /// Opaque.
        /// </summary>
        private void ToogleModelTranslucent_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Transparent and translucent are mutually exclusive, so the other button is cleared
            // first. Its handler is not run for this.
            this.ToogleModelTransparentButton.IsChecked = false;
            DrawingControl3D.sceneTranslucent = this.ToogleModelTranslucentButton.IsChecked.Value;
            if (DrawingControl3D.sceneTranslucent)
                ApplicationSettings.SetSceneMode(SceneMode.Translucent);
            else
                ApplicationSettings.SetSceneMode(SceneMode.Opaque);
            this.XBimExplorer.DrawingControl.SetSceneEmphasis(DrawingControl3D.sceneTranslucent);
            this.XBimExplorer.DrawingControl.InvalidateRender(true);
        }

        /// <summary>
        /// Mirror of the translucent handler for the transparent mode. It clears the translucent
        /// button and sets the static sceneTransparent flag, then the scene mode and the emphasis.
        /// </summary>
        private void ToogleModelTransparent_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ToogleModelTranslucentButton.IsChecked = false;
            DrawingControl3D.sceneTransparent = this.ToogleModelTransparentButton.IsChecked.Value;
            if (DrawingControl3D.sceneTransparent)
                ApplicationSettings.SetSceneMode(SceneMode.Transparent);
            else
                ApplicationSettings.SetSceneMode(SceneMode.Opaque);
            this.XBimExplorer.DrawingControl.SetSceneEmphasis(DrawingControl3D.sceneTransparent);
            this.XBimExplorer.DrawingControl.InvalidateRender(true);
        }

        /// <summary>
        /// Each projection menu handler passes its decorator type to HandleProjectionMenuItemClick.
        /// By then WPF has already toggled the item's IsChecked, which ShowProjections reads.
        /// </summary>
        private void ProjectionPolygonalMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionPolygonalMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.Polygon);
        }

        private void ProjectionStoreysMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionStoreysMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.StoreysAboveGround);
        }

        private void ProjectionCoveragedAreaMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionCoveragedAreaMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionCoverageCordenate);
        }

        private void ProjectionBuiltAreaMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionBuiltAreaMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionBuiltCordenate);
        }

        private void ProjectionUsableAreaMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionUsableAreaMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionUsableCordenate);
        }

        private void ProjectionRawExceptionAreaMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionRawExceptionAreaMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionRawExceptionCordenate);
        }

        private void ProjectionExceptionAreaUnionMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionExceptionAreaUnionMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionExceptionCordenate);
        }

        private void ACCHousingUnitstAreaProjectionMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ACCHousingUnitstAreaProjectionMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.HousingUnitsCordenateProjecting);
        }

        private void ProjectionOccupiedAreaTotalMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionOccupiedAreaTotalMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionOcuppedTotalCordenate);
        }

        private void ProjectionOccupationIndexExceptionMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionOccupationIndexExceptionMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionOccupationIndexExceptionCordenate);
        }

        private void ProjectionOccupiedAreaMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionOccupiedAreaMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionOccupiedCordenate);
        }

        private void ProjectionGarageBuiltAreaMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ProjectionGarageBuiltAreaMenuItem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ProjectionGarageBuiltCordenate);
        }

        /// <summary>
        /// The fill setting is a static default shared by every projection drawn afterwards.
        /// UpdateProjections redraws the overlays already shown so they pick it up.
        /// </summary>
        private void EnableFilledProjectionsMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DrawingControl3D.defFillPolygon = this.EnableFilledProjectionsMenuItem.IsChecked;
            this.UpdateProjections();
        }

        private void DuplicateLineDiameterMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The line diameter is 0.08 when the item is checked and 0.02 otherwise. The visible
            // overlays are then redrawn with the new value.
            if (this.DuplicateLineDiameterMenuItem.IsChecked)
                DrawingControl3D.defLineDiameter = 0.08;
            else
                DrawingControl3D.defLineDiameter = 0.02;
            this.UpdateProjections();
        }

        /// <summary>
        /// Shared path for every projection item: update the overlays, then restyle the projections
        /// dropdown so it is highlighted while any of its items is checked.
        /// </summary>
        private void HandleProjectionMenuItemClick(bool isChecked, DrawingControl3DViewModel.DecoratorGeometryTypes decoratorType)
        {
            this.ShowProjections(decoratorType);
            this.SetDropDownButtonAsChecked(this.ProjectionsDropDownButton);
        }

        /// <summary>
        /// Syncs the checks with the scene first, so ShowProjections(None) finds and hides every
        /// overlay that is really drawn, even ones whose items had fallen out of sync.
        /// </summary>
        private void ProjectionResetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.DropDownProjectionsButton_DropDownOpened(null, null);
            this.ShowProjections(DrawingControl3DViewModel.DecoratorGeometryTypes.None);
        }

        private void DropDownOptionsButton_DropDownOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The three lighting handlers act like a radio group: each sets the view model's lighting
        /// mode and checks only its own item.
        /// </summary>
        private void LightingNoneMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.LightingMode = DrawingControl3DViewModel.LightingModes.None;
            this.LightingNoneMenuItem.IsChecked = true;
            this.LightingNormalMenuItem.IsChecked = false;
            this.LightingShadowsMenuItem.IsChecked = false;
        }

        private void LightingNormalMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.LightingMode = DrawingControl3DViewModel.LightingModes.Normal;
            this.LightingNoneMenuItem.IsChecked = false;
            this.LightingNormalMenuItem.IsChecked = true;
            this.LightingShadowsMenuItem.IsChecked = false;
        }

        private void LightingShadowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.LightingMode = DrawingControl3DViewModel.LightingModes.Shadows;
            this.LightingNoneMenuItem.IsChecked = false;
            this.LightingNormalMenuItem.IsChecked = false;
            this.LightingShadowsMenuItem.IsChecked = true;
        }

        /// <summary>
        /// The five MSAA items also act as a radio group. Each sets one MSAALevel on the view model
        /// and leaves only its own item checked.
        /// </summary>
        private void MsaaLavelMinMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.MsaaLevel = MSAALevel.Disable;
            this.MsaaLavelMinMenuItem.IsChecked = true;
            this.MsaaLavel2xMenuItem.IsChecked = false;
            this.MsaaLavel4xMenuItem.IsChecked = false;
            this.MsaaLavel8xMenuItem.IsChecked = false;
            this.MsaaLavelMaxMenuItem.IsChecked = false;
        }

        private void MsaaLavel2xMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.MsaaLevel = MSAALevel.Two;
            this.MsaaLavelMinMenuItem.IsChecked = false;
            this.MsaaLavel2xMenuItem.IsChecked = true;
            this.MsaaLavel4xMenuItem.IsChecked = false;
            this.MsaaLavel8xMenuItem.IsChecked = false;
            this.MsaaLavelMaxMenuItem.IsChecked = false;
        }

        private void MsaaLavel4xMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.MsaaLevel = MSAALevel.Four;
            this.MsaaLavelMinMenuItem.IsChecked = false;
            this.MsaaLavel2xMenuItem.IsChecked = false;
            this.MsaaLavel4xMenuItem.IsChecked = true;
            this.MsaaLavel8xMenuItem.IsChecked = false;
            this.MsaaLavelMaxMenuItem.IsChecked = false;
        }

        private void MsaaLavel8xMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.MsaaLevel = MSAALevel.Eight;
            this.MsaaLavelMinMenuItem.IsChecked = false;
            this.MsaaLavel2xMenuItem.IsChecked = false;
            this.MsaaLavel4xMenuItem.IsChecked = false;
            this.MsaaLavel8xMenuItem.IsChecked = true;
            this.MsaaLavelMaxMenuItem.IsChecked = false;
        }

        private void MsaaLavelMaxMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.ViewModel.MsaaLevel = MSAALevel.Maximum;
            this.MsaaLavelMinMenuItem.IsChecked = false;
            this.MsaaLavel2xMenuItem.IsChecked = false;
            this.MsaaLavel4xMenuItem.IsChecked = false;
            this.MsaaLavel8xMenuItem.IsChecked = false;
            this.MsaaLavelMaxMenuItem.IsChecked = true;
        }

        /// <summary>
        /// Switches every other parameter group off, then calls HeightChart_Click. The same
        /// argument-less call is used to switch the height chart off in
        /// ResetDrawingControlVisibleParams.
        /// </summary>
        private void ToogleGAParamButton_Click(object sender, RoutedEventArgs e)
        {
            this.ResetDrawingControlVisibleParams(new string[] { "ga" });
            this.XBimExplorer.DrawingControl.HeightChart_Click(null, null);
        }

        /// <summary>
        /// The three permeability product items share one handler body: the drawing control is
        /// given all three check states together each time.
        /// </summary>
        private void NonPermeableProductsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.SetupPermeabilityIndexVisibility();
        }

        private void SemiPermeableProductsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.SetupPermeabilityIndexVisibility();
        }

        private void FullSemiPermeableProductsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.SetupPermeabilityIndexVisibility();
        }

        /// <summary>
        /// The permeability area overlays are ordinary projection types and go through the same
        /// projection path as the other overlays.
        /// </summary>
        private void ResultingNonPermeableAreaProjectionMenuitem_Click(object sender, RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ResultingNonPermeableAreaProjectionMenuitem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.PermeableAreaProjecting);
        }

        private void ByAbsorptionSemiPermeableAreaProjectionMenuitem_Click(object sender, RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ByAbsorptionSemiPermeableAreaProjectionMenuitem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ByAbsorptionSemipermeableAreaProjecting);
        }

        private void ResultingSemiPermeableAreaProjectionMenuitem_Click(object sender, RoutedEventArgs e)
        {
            this.HandleProjectionMenuItemClick(this.ResultingSemiPermeableAreaProjectionMenuitem.IsChecked, DrawingControl3DViewModel.DecoratorGeometryTypes.ResultingSemipermeableAreaProjecting);
        }

        /// <summary>
        /// Clears all six permeability items. Each projection item is unchecked and its handler
        /// run, so ShowProjections clears every projection overlay when Ctrl is not held. The final
        /// call then sends three false flags to the drawing control.
        /// </summary>
        private void ToogleIPParamResetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.SemiPermeableProductsMenuItem.IsChecked = false;
            this.NonPermeableProductsMenuItem.IsChecked = false;
            this.FullSemiPermeableProductsMenuItem.IsChecked = false;

            this.ResultingNonPermeableAreaProjectionMenuitem.IsChecked = false;
            this.ResultingNonPermeableAreaProjectionMenuitem_Click(sender, e);

            this.ByAbsorptionSemiPermeableAreaProjectionMenuitem.IsChecked = false;
            this.ByAbsorptionSemiPermeableAreaProjectionMenuitem_Click(sender, e);

            this.ResultingSemiPermeableAreaProjectionMenuitem.IsChecked = false;
            this.ResultingSemiPermeableAreaProjectionMenuitem_Click(sender, e);
            this.SetupPermeabilityIndexVisibility();
        }

        private void SetupPermeabilityIndexVisibility()
        {
            // Argument order is semi-permeable, full semi-permeable, then non-permeable, which
            // differs from the order of the menu items.
            this.XBimExplorer.DrawingControl.SetupPermeabilityIndexVisibility(this.SemiPermeableProductsMenuItem.IsChecked,
                                                                              this.FullSemiPermeableProductsMenuItem.IsChecked,
                                                                              this.NonPermeableProductsMenuItem.IsChecked);
        }

        /// <summary>
        /// Turns off every group except setback, then applies the setback button's current check
        /// state.
        /// </summary>
        private void ToogleSetbackParamButton_Click(object sender, RoutedEventArgs e)
        {
            this.ResetDrawingControlVisibleParams(new string[] { "setback" });
            this.SetupSetbackVisibility();
        }

        private void SetupSetbackVisibility()
        {
            // A null IsChecked is read as false, so an indeterminate button hides the setback.
            this.XBimExplorer.DrawingControl.Setback_Click(this.ToogleSetbackParamButton.IsChecked.GetValueOrDefault());
        }

        private void SetupConfrontingsVisibility()
        {
            // As with setback, a null check state is read as false.
            this.XBimExplorer.DrawingControl.Confrontings_Click(this.ToogleConfrontingsParamButton.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Restores the drawing control's default background colours.
        /// </summary>
        private void BkColorOriginalButton_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.PrimaryBackgroundColor = DrawingControl3D.DefaultPrimaryColor;
            this.XBimExplorer.DrawingControl.SecondaryBackgroundColor = DrawingControl3D.DefaultSecondaryColor;
        }

        private void BkColorBlueButton_Click(object sender, RoutedEventArgs e)
        {
            // The colour buttons set the primary and secondary background to the same opaque RGBA
            // colour, giving a solid background.
            this.XBimExplorer.DrawingControl.PrimaryBackgroundColor = new SharpDX.Color(80, 178, 241, 255);
            this.XBimExplorer.DrawingControl.SecondaryBackgroundColor = new SharpDX.Color(80, 178, 241, 255);
        }

        private void BkColorBlackButton_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.PrimaryBackgroundColor = new SharpDX.Color(35, 35, 35, 255);
            this.XBimExplorer.DrawingControl.SecondaryBackgroundColor = new SharpDX.Color(35, 35, 35, 255);
        }

        private void BkColorWhiteButton_Click(object sender, RoutedEventArgs e)
        {
            // White uses the library's predefined colour for both background slots.
            this.XBimExplorer.DrawingControl.PrimaryBackgroundColor = SharpDX.Color.White;
            this.XBimExplorer.DrawingControl.SecondaryBackgroundColor = SharpDX.Color.White;
        }

        private void BkColorGrayButton_Click(object sender, RoutedEventArgs e)
        {
            this.XBimExplorer.DrawingControl.PrimaryBackgroundColor = new SharpDX.Color(145, 145, 145, 255);
            this.XBimExplorer.DrawingControl.SecondaryBackgroundColor = new SharpDX.Color(145, 145, 145, 255);
        }

        private void CreateFederationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Starts federation creation through the explorer's command handler, passing the click
            // sender and no arguments.
            this.XBimExplorer.CreateFederationCmdExecuted(sender, null);
        }

        /// <summary>
        /// Builds the workflow parameters from the loaded model and drawing control as JSON and
        /// writes them to a fixed file name in DrawingControl3D.TempPath. File.WriteAllText
        /// overwrites any earlier export.
        /// </summary>
        private void DebugEstractParametersToLog_Click(object sender, RoutedEventArgs e)
        {
            JObject parameters = BuildWorkflowParametersJson.Build(this.XBimExplorer.Model,
                                                                   this.XBimExplorer.DrawingControl);
            File.WriteAllText(DrawingControl3D.TempPath + @"\Metropolis.Estratification.json", parameters.ToString());
        }

        /// <summary>
        /// The frontlet selection is in the ignore list together with confrontings, so turning
        /// confrontings on or off keeps any selected frontlet. GA and setback are still switched
        /// off.
        /// </summary>
        private void ToogleConfrontingsParamButton_Click(object sender, RoutedEventArgs e)
        {
            this.ResetDrawingControlVisibleParams(new string[] { "lv", "frontlets", "confrontings" });
            this.SetupConfrontingsVisibility();
        }

        /// <summary>
        /// Rebuilds the frontlet dropdown from the cached frontlets. It contains an "all" item, one
        /// item per frontlet that has sidewalk entities, and a reset item, with separators between
        /// the sections. The checkable items behave like a radio group: clicking one unchecks the
        /// others, shows its frontlet geometries and tints every product in colour-only emphasis
        /// while it is checked.
        /// </summary>
        private void PrepareFrontletsMenuItens()
        {
            // Clearing first keeps items from a previously loaded model from piling up when this
            // runs again after another load.
            this.ToogleFrontletParamButton.Items.Clear();

            var itemTodas = new MenuItem() { Header = "Todas", IsCheckable = true, IsChecked = false };
            itemTodas.Click += (sender, e) =>
            {
                this.ResetDrawingControlVisibleParams(new string[] { "lv", "frontlets", "confrontings" });
                // OriginalSource is the clicked item, whose IsChecked WPF has already toggled, so
                // it gives the new state to apply.
                var sourceMenuItem = e.OriginalSource as MenuItem;
                this.ResetMenuItemsChecked(this.ToogleFrontletParamButton.Items, sourceMenuItem);

                // The "all" entry switches every cached frontlet geometry together.
                var fs = this.XBimExplorer.DrawingControl.Cache.Frontlet.Items.Select(x => x.Geometry);
                this.XBimExplorer.DrawingControl.FrontletToogleState(fs.ToList(), sourceMenuItem.IsChecked);
                
                this.XBimExplorer.DrawingControl.ViewModel.ActOverIfcProducts(p =>
                {
                    p.SetEmphasis(sourceMenuItem.IsChecked, IfcProductMeshGeometryFragment3D.FragmentEmphasis.ColorOnly);
                }, null, true);
                this.ToogleFrontletParamButton.IsDropDownOpen = false;
            };
            this.ToogleFrontletParamButton.Items.Add(itemTodas);
            this.ToogleFrontletParamButton.Items.Add(new Separator());

            foreach (var frontletData in this.XBimExplorer.DrawingControl.Cache.Frontlet.Items)
            {
                if (frontletData.SidewalkEntities != null)
                {
                    // The first sidewalk entity serves as the label source, and its IFC Name
                    // becomes the item header. A missing product or name gives a null label.
                    IIfcProduct sampleProduct = (IIfcProduct)frontletData.SidewalkEntities.FirstOrDefault();
                    var productName = sampleProduct?.Name;
                    string label = productName.HasValue ? (string)productName.Value : null;
                    var header = label.FormatUILabelText();
                    var item = new MenuItem() { Header = header, IsCheckable = true, IsChecked = false };
                    // The C# foreach variable is fresh for each iteration, so each handler
                    // captures and switches only its own frontletData.
                    item.Click += (sender, e) =>
                    {
                        this.ResetDrawingControlVisibleParams(new string[] { "lv", "frontlets", "confrontings" });
                        var sourceMenuItem = e.OriginalSource as MenuItem;
                        this.ResetMenuItemsChecked(this.ToogleFrontletParamButton.Items, sourceMenuItem);

                        this.XBimExplorer.DrawingControl.FrontletToogleState(new List<HoverableGeometryModel3D>() { frontletData.Geometry }, sourceMenuItem.IsChecked);
                        this.XBimExplorer.DrawingControl.ViewModel.ActOverIfcProducts(p =>
                        {
                            p.SetEmphasis(sourceMenuItem.IsChecked, IfcProductMeshGeometryFragment3D.FragmentEmphasis.ColorOnly);
                        }, null, true);

                        this.ToogleFrontletParamButton.IsDropDownOpen = false;
                    };
                    this.ToogleFrontletParamButton.Items.Add(item);
                }
            }
            this.ToogleFrontletParamButton.Items.Add(new Separator());

            // The reset entry is not checkable. It clears every frontlet item, hides all frontlet
            // geometries, removes the colour emphasis and restyles the dropdown button.
            var resetButton = new MenuItem() { Header = "Resetar" };
            resetButton.Click += (sender, e) =>
            {
                this.ResetDrawingControlVisibleParams(new string[] { "lv", "frontlets", "confrontings" });
                this.ResetMenuItemsChecked(this.ToogleFrontletParamButton.Items, null);
                this.XBimExplorer.DrawingControl.FrontletToogleState(null, false);

                this.XBimExplorer.DrawingControl.ViewModel.ActOverIfcProducts(p =>
                {
                    p.SetEmphasis(false, IfcProductMeshGeometryFragment3D.FragmentEmphasis.ColorOnly);
                }, null, true);

                this.ToogleFrontletParamButton.IsDropDownOpen = false;
                this.SetDropDownButtonAsChecked(this.ToogleFrontletParamButton);
            };
            this.ToogleFrontletParamButton.Items.Add(resetButton);
        }

        private void PrepareLVMenuItens()
        {

        }

        /// <summary>
        /// Unchecks every MenuItem in the collection except sourceMenuItem. Separators are skipped,
        /// and a null source unchecks all of them.
        /// </summary>
        private void ResetMenuItemsChecked(ItemCollection menuItems, MenuItem sourceMenuItem)
        {
            foreach (var menuItem in menuItems)
            {
                if (menuItem is MenuItem)
                {
                    var item = menuItem as MenuItem;
                    if (item != null && item != sourceMenuItem)
                        item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Returns true at the first checked MenuItem. Separators and other non-MenuItem entries
        /// are skipped.
        /// </summary>
        private bool MenuHasCheckedItems(ItemCollection menuItems)
        {
            bool anyItemSelected = false;
            foreach (var menuItem in menuItems)
            {
                if (menuItem is MenuItem)
                {
                    var item = menuItem as MenuItem;
                    if (item.IsChecked)
                    {
                        anyItemSelected = true;
                        break;
                    }
                }
            }
            return anyItemSelected;
        }

        /// <summary>
        /// Highlights a dropdown button with a blue border and a light background while any of its
        /// items is checked. Otherwise the border brush and background are cleared, and the border
        /// thickness keeps the value set earlier.
        /// </summary>
        private void SetDropDownButtonAsChecked(DropDownButton button)
        {
            if (MenuHasCheckedItems(button.Items))
            {
                button.BorderThickness = new System.Windows.Thickness(1);
                button.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(8, 111, 158));
                button.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(213, 221, 235));
            }
            else
            {
                button.BorderBrush = null;
                button.Background = null;
            }
        }

        /// <summary>
        /// Switches off each parameter group that is currently on, except the groups named in
        /// ignore. The keys tested are "frontlets", "confrontings", "ga" and "setback", and null
        /// means no group is spared. A group that is already off gets no drawing-control call.
        /// Afterwards the dropdown buttons are restyled to match their items.
        /// </summary>
        private void ResetDrawingControlVisibleParams(string[] ignore = null)
        {
            if ((ignore == null) || (!ignore.Contains("frontlets")))
            {
                if (this.MenuHasCheckedItems(this.ToogleFrontletParamButton.Items))
                {
                    this.XBimExplorer.DrawingControl.FrontletToogleState(null, false);
                    // Besides hiding the frontlet geometries, the colour-only emphasis on the
                    // "frontlets" product group is removed.
                    this.XBimExplorer.DrawingControl.ViewModel.SetIfcProductsGroupEmphasis("frontlets", null, false, IfcProductMeshGeometryFragment3D.FragmentEmphasis.ColorOnly, false);
                    this.ResetMenuItemsChecked(this.ToogleFrontletParamButton.Items, null);
                    this.ToogleFrontletParamButton.IsDropDownOpen = false;
                }
            }
            if ((ignore == null) || (!ignore.Contains("confrontings")))
            {
                if (this.ToogleConfrontingsParamButton.IsChecked.GetValueOrDefault())
                {
                    this.ToogleConfrontingsParamButton.IsChecked = false;
                    this.XBimExplorer.DrawingControl.Confrontings_Click(false);
                }
            }
            if ((ignore == null) || (!ignore.Contains("ga")))
            {
                if (this.ToogleGAParamButton.IsChecked.GetValueOrDefault())
                {
                    this.ToogleGAParamButton.IsChecked = false;
                    // The height chart is switched off through the same argument-less call that
                    // ToogleGAParamButton_Click uses to switch it on.
                    this.XBimExplorer.DrawingControl.HeightChart_Click(null, null);
                }
            }
            if ((ignore == null) || (!ignore.Contains("setback")))
            {
                if (this.ToogleSetbackParamButton.IsChecked.GetValueOrDefault())
                {
                    this.ToogleSetbackParamButton.IsChecked = false;
                    this.XBimExplorer.DrawingControl.Setback_Click(false);
                }
            }
            this.SetDropDownButtonAsChecked(this.ProjectionsDropDownButton);
            this.SetDropDownButtonAsChecked(this.ToogleFrontletParamButton);
            this.SetDropDownButtonAsChecked(this.ToogleFrontletParamButton);
            this.SetDropDownButtonAsChecked(this.ToogleIPParamButton);
        }

        /// <summary>
        /// Any resize recomputes how much ribbon width is left for the logo group.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLogoAreaWidth();
        }

        /// <summary>
        /// Starts a 10 ms DispatcherTimer that recomputes the logo width on each tick. The first
        /// ticks can come before the ribbon is laid out, and UpdateLogoAreaWidth returns early
        /// until it is. The timer is not stopped in this method.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var loadTimer = new System.Windows.Threading.DispatcherTimer();
            loadTimer.Interval = TimeSpan.FromMilliseconds(10);
            loadTimer.Tick += (_, __) =>
            {
                UpdateLogoAreaWidth();
            };
            loadTimer.Start();
        }

        /// <summary>
        /// Gives the logo group whatever width the five other tab groups leave. Sixteen pixels more
        /// are taken off when maximized, and the group is hidden when 180 or less remains. For
        /// example, a 1600-wide maximized window whose groups take 1200 leaves 1600 - 1200 - 16 =
        /// 384, so the logo is shown 384 wide.
        /// </summary>
        private void UpdateLogoAreaWidth()
        {
            // A zero width means the ribbon has not been laid out yet, so no width is computed.
            if (this.VisionTabGrup.ActualWidth <= 0) return;  //too young, please wait some more ms
            var remainWidth = this.MainWindow.ActualWidth - 
                (this.VisionTabGrup.ActualWidth + 
                this.CalculationsTabGrup.ActualWidth +
                this.BuildingInfoTabGrup.ActualWidth + 
                this.ParamsTabGrup.ActualWidth + 
                this.VisualizationTabGrup.ActualWidth);
            if (this.MainWindow.WindowState == System.Windows.WindowState.Maximized)
            {
                remainWidth -= 16;
            }
            if (remainWidth > 180)
            {
                this.LogoTabGrup.Width = remainWidth;
                this.LogoTabGrup.Visibility = System.Windows.Visibility.Visible;
            }
            else
                this.LogoTabGrup.Visibility = System.Windows.Visibility.Hidden;
        }

        private void MenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Shared DropDownClosed handler: restyles the closing dropdown according to whether any of
        /// its items is checked. It expects the sender to be a DropDownButton.
        /// </summary>
        private void General_DropDownClosed(object sender, EventArgs e)
        {
            this.SetDropDownButtonAsChecked(sender as DropDownButton);
        }
    }
}
