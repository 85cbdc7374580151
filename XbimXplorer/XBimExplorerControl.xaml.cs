/*
 * Hosts an IFC model viewer. It loads a model file on a background worker, builds missing
 * geometry, centres the main and referenced models, and then feeds the same geometry to a 3D
 * drawing control and a blueprint drawing control, several IFC trees, inspectors and a project
 * panel. The current model lives only in the ObjectDataProvider behind MainFrame, and the Model
 * property reads it back from there. The bounds, translation, positions and geometries fields are
 * filled in FileLoadCompleted, and every later LoadModel call reuses them. A load runs
 * LoadAnyModel, then SetWorkerForFileLoad, then OpenAcceptableExtension on the worker thread, then
 * FileLoadCompleted and OnLoadModelCompleted on the UI thread, and ends with
 * FileLoadCompletedFinish. Two other inputs come in from outside: engine progress, which drives a
 * dialog window, and web API requests, which are turned into static WebApiCommand calls run on the
 * UI thread, some of them finished later by the load path.
 */
using Fluent;
using Zalvavio.Bim;
using HelixToolkit.Wpf.SharpDX;
using Zalvavio.Profiling.Desktop;
using Zalvavio.Services.Bim.Api;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Xbim.Common;
using Xbim.Common.Federation;
using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using Xbim.ModelGeometry.Scene;
using Xbim.Presentation;
using Xbim.Presentation.FederatedModel;
using Xbim.Presentation.LayerStyling;
using log4net.Core;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using XbimXplorer.Control;
using XbimXplorer.Controls;
using XbimXplorer.EditableTextBlock;
using XbimXplorer.Explorer.WebApi.Commands;
using Zalvavio.Core;
using Zalvavio.Core.Extensions;
using System.Drawing;
using Zalvavio.WinForms;
using System.Threading;
using Xbim.Presentation.BackendRendering;

using XbimXplorer.LogViewer;

namespace XbimXplorer
{
    /// <summary>
    /// Interaction logic for XBimExplorerControl.xaml
    /// </summary>
    public partial class XBimExplorerControl : UserControl, INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// Most recent dialog created by ShowMessage; progress reports update its secondary text,
        /// and it stays null until the first dialog is shown.
        /// </summary>
        private CustomWindow _dialogWindow;
        /// <summary>
        /// LoadAnyModel sets this to the lowercased name, save-as sets it as typed, and a close or
        /// a cancelled load sets it to null; LoadAnyModel compares against it to skip reopening.
        /// </summary>
        public string OpenedModelFileName { get; private set; }
        /// <summary>
        /// Passed as the visibility flag to SetModalProgress by NotifyProgressChange; it is true
        /// from SetWorkerForFileLoad until FileLoadCompletedFinish.
        /// </summary>
        private bool _globalLoading = false;
        /// <summary>
        /// OnLoadModelCompleted runs on every load but subscribes a lambda that cannot be removed,
        /// so this flag limits the subscription to one.
        /// </summary>
        private bool _onCacheDataChangeAdded;


        /// <summary>
        /// Raised with "open-ifc" each time a file-load worker is prepared.
        /// </summary>
        public event EventHandler<string> OnStateChange;

        /// <summary>
        /// Every change raises LoadingStart with the new name, including null on close or
        /// cancellation, so subscribers also see when a model goes away.
        /// </summary>
        private void SetOpenedModelFileName(string ifcFilename)
        {
            OpenedModelFileName = ifcFilename;
            LoadingStart?.Invoke(this, ifcFilename);
        }

        /// <summary>
        /// Latest file-load worker; a replaced worker can still finish later, and FileLoadCompleted
        /// tells the two apart by comparing the sender with this field.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Reserved with Path.GetTempFileName at the start of each load; it is deleted on a
        /// cancelled load, on close, or after a save-as to .xbim.
        /// </summary>
        private string _temporaryXbimFileName;

        /// <summary>
        /// Builds the scene geometry; FileLoadCompleted dereferences it, and it is only created by
        /// SetDefaultModeStyler, which CloseAndDeleteTemporaryFiles calls, so LoadAnyModel's close
        /// step must run before the first load completes.
        /// </summary>
        private ILayerStyler _defaultLayerStyler;
        private BluePrintToolBar _bluePrintToolBar = new BluePrintToolBar();
        /// <summary>
        /// One tree per view type; the constructor wires their select, focus, show and hide events
        /// to this control.
        /// </summary>
        private IfcTree _ifcTreeStructural = new IfcTree(IfcTreeType.Structural);
        private IfcTree _ifcTreeGroupTyped = new IfcTree(IfcTreeType.GroupTyped);
        private IfcTree _ifcTreeGroup = new IfcTree(IfcTreeType.Group);
        private IfcTree _ifcTreeParkings = new IfcTree(IfcTreeType.Parkings);
        private IfcTree _ifcTreeStoreys = new IfcTree(IfcTreeType.Storey);
        /// <summary>
        /// Geometry for the main model from BuildScene, extended in LoadReferencedModel; its counts
        /// size the renderers in OnLoadModelCompleted.
        /// </summary>
        private IfcProductsGeometries _ifcProductsGeometries;
        /// <summary>
        /// Feature elements of both schemas are left out of every BuildScene call.
        /// </summary>
        private readonly List<Type> _excludedTypes = new List<Type> { typeof(Xbim.Ifc2x3.ProductExtension.IfcFeatureElement), typeof(Xbim.Ifc4.ProductExtension.IfcFeatureElement) };
        /// <summary>
        /// Recreated on each load; models are keyed by their ReferencingModel, and the transforms
        /// read in LoadReferencedModel come from here.
        /// </summary>
        private XbimModelPositioningCollection _modelPositions = new XbimModelPositioningCollection();
        /// <summary>
        /// Applied to the view models of both drawing controls whenever they are set up.
        /// </summary>
        private MSAALevel _msaaLevel = MSAALevel.Eight;

        /// <summary>
        /// Receives log4net events and forwards them to appender_Logged.
        /// </summary>
        private EventAppender _appender;
        /// <summary>
        /// Handle returned by the web API startup; null when startup failed.
        /// </summary>
        private IDisposable _webApiServer;

        private static readonly ILog Log = LogManager.GetLogger("Xbim.WinUI");

        /// <summary>
        /// Replaced by each BuildBimEngineCancelationToken call, cancelled by OnClickCancel and
        /// cleared when a Finished progress report arrives.
        /// </summary>
        private CancellationTokenSource _currentEngineOperationCancelation;

        /// <summary>
        /// Tree handlers, settings, drawing controls and logging are set up here; the web API
        /// starts later, in UserControl_Loaded.
        /// </summary>
        public XBimExplorerControl()
        {
            InitializeComponent();

            IfcMetaAnchorable.ToggleAutoHide();

            // The storey, grouped and parking trees send selections through
            // OnIfcTreeSelectIfcSpaces, which handles multi-selection of spaces; only the
            // structural tree goes straight to OnIfcTreeSelectIfcProduct.
            _ifcTreeStoreys.OnSelectIfcProduct += OnIfcTreeSelectIfcSpaces;
            _ifcTreeStoreys.OnFocusIfcProduct += OnIfcTreeFocusIfcProduct;
            _ifcTreeStoreys.OnShowIfcProduct += OnIfcTreeShowIfcProduct;
            _ifcTreeStoreys.OnHideIfcProduct += OnIfcTreeHideIfcProduct;

            _ifcTreeGroupTyped.OnSelectIfcProduct += OnIfcTreeSelectIfcSpaces;
            _ifcTreeGroupTyped.OnFocusIfcProduct += OnIfcTreeFocusIfcProduct;
            _ifcTreeGroupTyped.OnShowIfcProduct += OnIfcTreeShowIfcProduct;
            _ifcTreeGroupTyped.OnHideIfcProduct += OnIfcTreeHideIfcProduct;

            _ifcTreeGroup.OnSelectIfcProduct += OnIfcTreeSelectIfcSpaces;
            _ifcTreeGroup.OnFocusIfcProduct += OnIfcTreeFocusIfcProduct;
            _ifcTreeGroup.OnShowIfcProduct += OnIfcTreeShowIfcProduct;
            _ifcTreeGroup.OnHideIfcProduct += OnIfcTreeHideIfcProduct;

            _ifcTreeParkings.OnSelectIfcProduct += OnIfcTreeSelectIfcSpaces;
            _ifcTreeParkings.OnFocusIfcProduct += OnIfcTreeFocusIfcProduct;
            _ifcTreeParkings.OnShowIfcProduct += OnIfcTreeShowIfcProduct;
            _ifcTreeParkings.OnHideIfcProduct += OnIfcTreeHideIfcProduct;

            _ifcTreeStructural.OnSelectIfcProduct += OnIfcTreeSelectIfcProduct;
            _ifcTreeStructural.OnFocusIfcProduct += OnIfcTreeFocusIfcProduct;
            _ifcTreeStructural.OnShowIfcProduct += OnIfcTreeShowIfcProduct;
            _ifcTreeStructural.OnHideIfcProduct += OnIfcTreeHideIfcProduct;

            _bluePrintToolBar.OnButtonClick += OnBluePrintToolbarButtonClick;

            // Settings are read before the drawing controls are set up, so FileAccessMode is ready
            // for the first load.
            InitFromSettings();

            // Zero counts create empty renderers until a model exists, and this first call also
            // attaches the one-time event handlers; OnLoadModelCompleted calls both setups again
            // with real counts.
            SetupDrawingControl(0, 0, 0);
            SetupBlueprintDrawingControl(0);

            // LoggedEvents has to exist before the appender is configured, because appender_Logged
            // queues additions to it.
            LoggedEvents = new ObservableCollection<EventViewModel>();
            _appender = new EventAppender();
            _appender.Logged += appender_Logged;
            // Sends log4net output to the event appender, which fills LoggedEvents and the error
            // and warning counts.
            log4net.Config.BasicConfigurator.Configure(_appender);

            // Gives the workflow-parameters command a static reference to this control.
            BuildWorkflowParametersJson.xbimXplorer = this;
        }

        /// <summary>
        /// Progress&lt;T&gt; captures the synchronization context current at construction, so
        /// building the reporter on the UI thread makes ReportBimEngineProgress run on the UI
        /// thread.
        /// </summary>
        public System.Progress<BimEngineProgress> BuildBimEngineProgressReporter()
        {
            return new Progress<BimEngineProgress>(ReportBimEngineProgress);
        }

        /// <summary>
        /// Each call drops the previous source, so only the most recent engine operation can be
        /// cancelled from OnClickCancel.
        /// </summary>
        public CancellationToken BuildBimEngineCancelationToken()
        {
            _currentEngineOperationCancelation = new CancellationTokenSource();
            return _currentEngineOperationCancelation.Token;
        }

        /// <summary>
        /// StepStart and StepProgress open one dialog per operation name and update its text.
        /// Finished writes the outcome, picks an icon and adds buttons. Ready, Step and StepFinish
        /// are ignored, and any other type throws.
        /// </summary>
        private void ReportBimEngineProgress(BimEngineProgress progressData)
        {
            switch (progressData.Type)
            {
                case BimEngineProgressType.Ready:
                    break;
                case BimEngineProgressType.StepStart:
                case BimEngineProgressType.StepProgress:
                    // Operations are matched by substring; other operations get no new dialog but
                    // still update the text of an existing one.
                    if (progressData.Operation.Contains("GetPermeabilityData"))
                    {
                        // WindowOpenByName stops repeated progress reports from opening a second
                        // window for the same operation.
                        if (_dialogWindow == null || (_dialogWindow != null && !_dialogWindow.WindowOpenByName("IP")))
                        {
                            ShowMessage("IP", "Info", "Spinner.jpg",false, "Obter índice de permeabilidade.", progressData.Message, "", "Cancelar", "");
                        }

                    }
                    else if (progressData.Operation.Contains("GetFrontletData"))
                    {
                        if (_dialogWindow == null || (_dialogWindow != null && !_dialogWindow.WindowOpenByName("GA")))
                        {
                            ShowMessage("GA", "Info", "Spinner.gif",false, "Calculando testadas...", progressData.Message, "", "Cancelar", "");
                        }
                    }

                    _dialogWindow?.AlterSecundaryText(progressData.Message);
                    break;
                case BimEngineProgressType.Finished:
                    // Clearing the source means a later Cancel click no longer affects the
                    // finished operation.
                    _currentEngineOperationCancelation = null;

                    // A failure shows the numeric error code with its description, except that
                    // InvokeFail gets a fixed communication-failure text; a success shows a
                    // success message.
                    _dialogWindow?.AlterSecundaryText(!progressData.Result.Success ? $"Erro {(int)progressData.Result.Error.Code} - {(progressData.Result.Error.Code == Zalvavio.Core.ErrorCode.InvokeFail ? "Falha de comunicação com a BIM Engine." : progressData.Result.Error.Description)}" : "Operação realizada com sucesso!");


                    // The icon is picked by operation name; the same substrings as the opening
                    // branch select the matching 32x32 image.
                    if (progressData.Operation != null)
                    {
                        if (progressData.Operation.Contains("GetPermeabilityData"))
                        {
                            _dialogWindow?.SelectImage("IP_32x32");
                        }
                        else if (progressData.Operation.Contains("GetFrontletData"))
                        {
                            _dialogWindow?.SelectImage("GA_32x32");
                        }
                    }
                    
                    // With no dialog there is nowhere to add buttons, so the method returns rather
                    // than breaking.
                    if (_dialogWindow == null)
                    {
                        return;
                    }

                    // Hands the dialog the log folder so its log button has a path to open.
                    _dialogWindow.InsertButtons("Abrir log", "Ok");
                    _dialogWindow._defaultLogPath = _defaultLogPath;


                    break;
                case BimEngineProgressType.Step:
                    break;
                case BimEngineProgressType.StepFinish:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Always replaces _dialogWindow with a new CustomWindow, centred on the main window: with
        /// Top 100 and ActualHeight 800 the vertical position is 100 + 400 = 500. Without a main
        /// window the new object is kept but never created as a window.
        /// </summary>
        private void ShowMessage(string name = "", string title = "Info", string image = "", bool closeLoseFocus = false, string textPrimaryText = "",
            string textSecundaryText = "", string textPrimaryButton = "", string textSecondaryButton = "", string logPath = "")
        {
            _dialogWindow = new CustomWindow();

            if (Application.Current.MainWindow != null)
            {
                _dialogWindow.CreateWindow(name, title, (int)(Application.Current.MainWindow.Top + Application.Current.MainWindow.ActualHeight / 2),
                   (int)(Application.Current.MainWindow.Left + Application.Current.MainWindow.ActualWidth / 2), image,
                   true, textPrimaryText, textSecundaryText, textPrimaryButton, textSecondaryButton, logPath);
            }

        }

        /// <summary>
        /// Same as the other overload, but also passes an explicit centre point and an optional
        /// WinForms parent to CreateWindow.
        /// </summary>
        private void ShowMessage(System.Drawing.Point center, string name = "", string title = "Info", string image = "", bool closeLoseFocus = false, string textPrimaryText = "",
            string textSecundaryText = "", string textPrimaryButton = "", string textSecundaryButton = "", string logPath = "", System.Windows.Forms.Control parent = null)
        {
            _dialogWindow = new CustomWindow();

            if (Application.Current.MainWindow != null)
            {
                _dialogWindow.CreateWindow(center, name, title, (int)(Application.Current.MainWindow.Top + Application.Current.MainWindow.ActualHeight / 2),
                   (int)(Application.Current.MainWindow.Left + Application.Current.MainWindow.ActualWidth / 2), image,
                   true, textPrimaryText, textSecundaryText, textPrimaryButton, textSecundaryButton, logPath, parent);
            }

        }

        /// <summary>
        /// Raises DeveloperVisible so bindings reread it after the settings are applied.
        /// </summary>
        private void InitFromSettings()
        {
            FileAccessMode = Properties.Settings.Default.FileAccessMode;
            OnPropertyChanged("DeveloperVisible");
        }

        /// <summary>
        /// Access mode handed to IfcStore.Open for every background load.
        /// </summary>
        public XbimDBAccess FileAccessMode { get; set; }
        #endregion

        #region Load and save data files
        /// <summary>
        /// Background process to open data file
        /// </summary>
        /// <param name="s"></param>
        /// <param name="args"></param>
        private void OpenAcceptableExtension(object s, DoWorkEventArgs args)
        {
            var worker = s as BackgroundWorker;
            var filename = args.Argument as string;
            IfcStore model = null;
            try
            {
                // Without the worker there would be no progress or cancellation channel, so this
                // is treated as a load failure.
                if (worker == null)
                {
                    throw new Exception("Background thread could not be accessed");
                }
                _temporaryXbimFileName = Path.GetTempFileName();

                // LoadingStart is raised here on the worker thread, so its handlers must not touch
                // UI elements directly.
                SetOpenedModelFileName(filename);

                var loadTimer = new HighPrecisionTimer();
                // worker.ReportProgress routes open progress to OnProgressChanged, which marshals
                // it to the UI.
                model = IfcStore.Open(filename, null, null, worker.ReportProgress, FileAccessMode);
                Log.Info($"Load file: {loadTimer.ElapsedSeconds:F6} second(s)");
                
                var geomTimer = new HighPrecisionTimer();

                // Geometry is generated only when the store has none, so files that already hold
                // stored geometry skip this costly step.
                if (model.GeometryStore.IsEmpty)
                {
                    var c = new Xbim3DModelContext(model);
                    c.CreateContext(worker.ReportProgress, true);
                }

                // Referenced models that failed to resolve have a null Model and are skipped here.
                foreach (IReferencedModel rm in model.ReferencedModels)
                {
                    if (rm.Model != null && rm.Model.GeometryStore.IsEmpty)
                    {
                        var c = new Xbim3DModelContext(rm.Model);
                        c.CreateContext(worker.ReportProgress, true);
                    }
                }

                // Cancellation is checked only after all geometry has been built; the cancelled
                // load closes its model and deletes its own temp file, which
                // CloseAndDeleteTemporaryFiles leaves for it.
                if (worker.CancellationPending)
                {
                    try
                    {
                        model.Close();
                        if (File.Exists(_temporaryXbimFileName)) File.Delete(_temporaryXbimFileName);
                        _temporaryXbimFileName = null;
                        SetOpenedModelFileName(null);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.Message, e);
                    }
                    // args.Result stays null, and FileLoadCompleted ignores such a result when
                    // this worker is no longer the current one.
                    return;
                }

                args.Result = model;
                // The logged figure covers everything since geomTimer started, including the
                // referenced models.
                Log.Info($"Build geometry: {geomTimer.ElapsedSeconds:F6} second(s)");
            }
            catch (Exception e)
            {

                // The message carries the file name and stack trace and wraps the original
                // exception, so FileLoadCompleted can show the whole inner chain.
                var sb = new StringBuilder();
                sb.AppendLine("Error opening '" + filename + "' " + e.StackTrace + ".");

                var loadException = new Exception(sb.ToString(), e);
                Log.Error(sb.ToString(), e);
                model?.Close();

                args.Result = loadException;
            }
        }

        /// <summary>
        /// Runs on the dialog's FileOk event, before the dialog closes.
        /// </summary>
        private void dlg_OpenAnyFile(object sender, CancelEventArgs e)
        {
            var dlg = sender as OpenFileDialog;
            if (dlg == null) return;
            LoadAnyModel(dlg.FileName);
        }

        /// <summary>
        /// Loads any file given a filename
        /// </summary>
        /// <param name="modelFileName">file to load</param>
        /// <param name="doWork">run the worker or just prepare it</param>
        /// <returns></returns>
        public BackgroundWorker LoadAnyModel(string modelFileName, bool doWork = true)
        {
            var fInfo = new FileInfo(modelFileName);
            if (!fInfo.Exists)
            {
                return null;
            }

            if (fInfo.FullName.ToLower() == OpenedModelFileName)
            {
                return null;
            }

            // Positions are reset and the previous model closed before the new load, and closing
            // also makes sure a layer styler exists for FileLoadCompleted.
            _modelPositions = new XbimModelPositioningCollection();
            CloseAndDeleteTemporaryFiles();
            

            // The name is stored lowercased, which is the form the earlier comparison checks
            // against.
            SetOpenedModelFileName(modelFileName.ToLower());
            ProgressStatusBar.Visibility = Visibility.Visible;
            var worker = SetWorkerForFileLoad();
            if (!doWork) return worker;
            BaseLogEx.AddInfo($"IFC File: {modelFileName}");
            var fileExt = fInfo.Extension.ToLower();
            // Only these extensions start the worker; any other extension logs a warning and the
            // unstarted worker is returned.
            if (fileExt == ".ifc" || fileExt == ".ifcxml" || fileExt == ".ifczip" || fileExt == ".zip" || fileExt == ".xbimf" || fileExt == ".xbim")
                _worker.RunWorkerAsync(modelFileName); //start the async file open
            else
                Log.WarnFormat("Extension '{0}' has not been recognised.", fileExt);
            return worker;
        }

        public void SetStatusBarText(string text)
        {
            StatusBarText.Text = text;
        }

        public void SetVisibleStatusbox(bool visible)
        {
            Statusbox.Visibility = visible
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        /// <summary>
        /// Cancels only a pending engine operation, not a file load, and always hides the status
        /// box.
        /// </summary>
        public void OnClickCancel(object sender, RoutedEventArgs e)
        {
            if (_currentEngineOperationCancelation != null && !_currentEngineOperationCancelation.IsCancellationRequested)
            {
                _currentEngineOperationCancelation.Cancel();
            }
            Statusbox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the log folder through the shell using its absolute file URI, and marks the
        /// navigation handled so the hyperlink does not navigate itself.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Uri modPath = new Uri(_defaultLogPath, UriKind.Absolute);
            Process.Start(new ProcessStartInfo(modPath.AbsoluteUri));
            e.Handled = true;
        }

        public delegate void LoadingCompleteEventHandler(object s, RunWorkerCompletedEventArgs args);

        public event LoadingCompleteEventHandler LoadingComplete;
        public event EventHandler<string> LoadingStart;

        /// <summary>
        /// Raised for both successful and failed loads, always from FileLoadCompletedFinish.
        /// </summary>
        private void FireLoadingComplete(object s, RunWorkerCompletedEventArgs args)
        {
            if (LoadingComplete != null)
                LoadingComplete(s, args);
        }

        /// <summary>
        /// A new worker is created for every load, so handlers never pile up on one instance;
        /// setting global progress here makes the modal progress overlay visible during the load.
        /// </summary>
        private BackgroundWorker SetWorkerForFileLoad()
        {
            OnStateChange?.Invoke(this, "open-ifc");

            SetGlobalProgress(true);
            _worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _worker.ProgressChanged += OnProgressChanged;
            _worker.DoWork += OpenAcceptableExtension;
            _worker.RunWorkerCompleted += FileLoadCompleted;


            return _worker;
        }

        /// <summary>
        /// Shared ending for both outcomes: subscribers are told first, then the progress bar is
        /// hidden and the modal progress is cleared with a null title and zero.
        /// </summary>
        private void FileLoadCompletedFinish(object s, RunWorkerCompletedEventArgs args)
        {

            FireLoadingComplete(s, args);

            ProgressStatusBar.Visibility = Visibility.Hidden;
            SetGlobalProgress(false);

            NotifyProgressChange(null, null, 0);
        }

        readonly string _defaultLogPath = "D:\\BIMEngine-Log";


        /// <summary>
        /// Runs on the thread that started the worker. On success it publishes the model, numbers
        /// the models, computes positions, builds the scene, centres everything and hands off to
        /// OnLoadModelCompleted. On failure it reports the error, resets the status and fails any
        /// pending web API load.
        /// </summary>
        private void FileLoadCompleted(object s, RunWorkerCompletedEventArgs args)
        {
            
            var model = args.Result as IfcStore;
            if (model != null)
            {
                // The main model gets id 0, and referenced models get 1, 2 and so on in
                // enumeration order.
                short counter = 0;
                ModelProvider.ObjectInstance = args.Result;
                // The model must be in the provider before this line, because the Model property
                // reads it back from there.
                ModelProvider.Refresh(); //binds the handler               
                Model.UserDefinedId = counter;
                _modelPositions = new XbimModelPositioningCollection();
                // The main scene is built before the referenced ones, which are added only after
                // centring, once their transforms are final.
                _ifcProductsGeometries =_defaultLayerStyler.BuildScene(Model.ReferencingModel,_excludedTypes);
                

                _modelPositions.AddModel(Model.ReferencingModel);
                if (Model.IsFederation)
                    foreach (var refModel in Model.ReferencedModels)
                    {
                        refModel.Model.UserDefinedId = ++counter;
                        var m = refModel.Model as IfcStore;
                        if (m != null)
                            _modelPositions.AddModel(m.ReferencingModel);
                    }
                // The envelope of all models is in meters, and the translation moves its centroid
                // to the origin in X and Y only, keeping elevations: a centroid of (120, 40, 15)
                // gives (-120, -40, 0).
                _modelBounds = _modelPositions.GetEnvelopeInMeters();
                var center = _modelBounds.Centroid();

                _modelTranslation = new XbimVector3D(-center.X, -center.Y, 0);
                _modelPositions.SetCenterInMeters(_modelTranslation);

                // Referenced scenes are built after SetCenterInMeters, so the transforms
                // LoadReferencedModel reads are taken after the centre has been set.
                if (Model.IsFederation)
                    foreach (var refModel in Model.ReferencedModels)
                        LoadReferencedModel(refModel);

                OnLoadModelCompleted(s,args);
                return;
            }
            else
            {
                // A load cancelled by a newer one leaves no result; the newer load reports for itself.
                if (args.Result == null && s != _worker) return;
                var errorMessage = args.Result as string;
                if (errorMessage != null)
                    MessageBox.Show(Application.Current.MainWindow, errorMessage, "Error Opening File", MessageBoxButton.OK,
                        MessageBoxImage.Error);

                // Each inner exception is shown on its own line, indented one more tab than the
                // one before: the outer message, then a tab and the inner message, and so on.
                var exception = args.Result as Exception;
                if (exception != null)
                {
                    var sb = new StringBuilder();
                    string tabbing = "";
                    while (exception != null)
                    {
                        sb.AppendFormat("{0}{1}\n", tabbing, exception.Message);
                        exception = exception.InnerException;
                        tabbing += "\t";
                    }
                    MessageBox.Show(Application.Current.MainWindow, sb.ToString(), "Error Opening Ifc File", MessageBoxButton.OK,
                    MessageBoxImage.Error);

                }
            }

            {
                // Failure path: the progress bar is reset, the status shows the error/ready text
                // and the shared finish runs.
                this.ProgressBar.Value = 0;
                this.StatusMsg.Text = "Erro/Pronto";
               
                FileLoadCompletedFinish(s, args);

                // A web API load waiting on this file gets an Error result, and the pending task
                // is cleared so a later load cannot complete it a second time.
                if (WebApiCommand.PendingLoadIfcCompletionTask != null)
                    WebApiCommand.PendingLoadIfcCompletionTask.SetResult(new Result(Zalvavio.Core.ErrorCode.Error));
                WebApiCommand.PendingLoadIfcCompletionTask = null;

            }
        }

        /// <summary>
        /// SetupDrawingControl replaces the renderer, so it runs with the real fragment counts
        /// before LoadModel uses them.
        /// </summary>
        private void OnLoadModelCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            SetupDrawingControl(_ifcProductsGeometries.CountAllNonTranslucidValues
                , _ifcProductsGeometries.CountAllTranslucidValues
                , _ifcProductsGeometries.CountAllIfcSpaceValues);

            DrawingControl.LoadModel(Model, _modelBounds, _modelTranslation,
                _modelPositions, _ifcProductsGeometries);

            DrawingControl.ViewModel.DrawingControlType = DrawingControl3DViewModel.DrawingControlViewModelTypes.Default;
            DrawingControl.CurrentOpenedFileName = OpenedModelFileName;


            SetupBlueprintDrawingControl(_ifcProductsGeometries.CountAllValues);

            BlueprintDrawingControl.LoadModel(Model, _modelBounds, _modelTranslation,
                _modelPositions, _ifcProductsGeometries);

            BlueprintDrawingControl.ViewModel.DrawingControlType = DrawingControl3DViewModel.DrawingControlViewModelTypes.Blueprint;
            BlueprintDrawingControl.ViewModel.UpdateBlueprintCamera();
            BlueprintDrawingControl.CurrentOpenedFileName = OpenedModelFileName;

            // Starts with no storey selected, which hides every blueprint product until a storey
            // is chosen.
            ShowBlueprintByStorey(null, false, false);


            BlueprintDrawingControl.InvalidateRender();

            _bluePrintToolBar.Enabled = true;

            BluePrintStatus.Text = "Nenhum elemento selecionado";

            // Trees, inspectors, the clip slider and the project panel are only bound when the
            // cache found at least one storey.
            if (DrawingControl.Cache.Storeys.Full.Count() > 0)
            {
                var storeys = DrawingControl.Cache.Storeys.Full;
                // The slider runs from 0 to storeys minus one, starts at the top storey and is 15
                // units tall per step: 4 storeys give Maximum 3, Value 3 and Height 45.
                StoreyClipTrackBar.Maximum = Math.Max(0, storeys.Count() - 1);
                StoreyClipTrackBar.Minimum = 0;
                StoreyClipTrackBar.Value = StoreyClipTrackBar.Maximum;
                StoreyClipTrackBar.Height = Math.Max(0, storeys.Count() - 1) * 15;

                // Removing before adding keeps a single subscription across repeated loads.
                DrawingControl.StoreyClipSliderValueChangedEventHandlerFirer -= SetSliderValue;
                DrawingControl.StoreyClipSliderValueChangedEventHandlerFirer += SetSliderValue;

                // The structural tree is given the loaded model and the cache, while the other
                // trees and the inspectors use the cache's WorkingModel.
                _ifcTreeStructural.Model = Model;
                _ifcTreeStructural.LoadModel(this.DrawingControl.Cache);

                _ifcTreeGroup.Model = DrawingControl.Cache.WorkingModel;
                _ifcTreeGroup.LoadModel(null);

                _ifcTreeGroupTyped.Model = DrawingControl.Cache.WorkingModel;
                _ifcTreeGroupTyped.LoadModel(null);


                _ifcTreeStoreys.Model = DrawingControl.Cache.WorkingModel;
                _ifcTreeStoreys.LoadModel(new IfcTreeStoreyParkingArgs() { ParkingData = DrawingControl.Cache.Parking, StoreyData = DrawingControl.Cache.Storeys.Working });
                
                _ifcTreeParkings.Model = DrawingControl.Cache.WorkingModel;
                _ifcTreeParkings.LoadModel(DrawingControl.Cache.Parking);

                this.ProgressBar.Value = 0;
                this.StatusMsg.Text = "Pronto";

                IfcInspectorGroupModel.Instance.SetModel(DrawingControl.Cache.WorkingModel);
                IfcInspectorParkingModel.Instance.SetModel(DrawingControl.Cache.WorkingModel);
                IfcInspectorItemModel.Instance.SetModel(DrawingControl.Cache.WorkingModel);

                ProjectPanelModel.Instance.LoadModel(Model, this.DrawingControl);

                ProjectPanel.BindModel(ProjectPanelModel.Instance);
            }


            // Refreshes the project panel whenever the drawing control reports changed cache data.
            if (!_onCacheDataChangeAdded)
            {
                DrawingControl.OnCacheDataChange += (s, e) =>
                {
                    ProjectPanelModel.Instance.UpdateModel(Model);
                    ProjectPanel.BindModel(ProjectPanelModel.Instance);
                };
                _onCacheDataChangeAdded = true;
            }

            // The shared finish raises LoadingComplete before any pending web API load is
            // resolved.
            FileLoadCompletedFinish(sender, args);

            ProgressStatusBar.Visibility = Visibility.Hidden;
            SetGlobalProgress(false);

            NotifyProgressChange(null, null, 0);

            // Metadata is extracted only after the trees, inspectors and panel are bound, then
            // returned as the success result of the pending web API load.
            if (WebApiCommand.PendingLoadIfcCompletionTask != null)
            {
                var ifcMetaData = IfcBaseDataExtractoor.GetIfcMetaData(this);

                WebApiCommand.PendingLoadIfcCompletionTask
                    .SetResult(new Result().SetSuccess(ifcMetaData));
                WebApiCommand.PendingLoadIfcCompletionTask = null;
            }
            
            
        }

      
        /// <summary>
        /// Detaching ValueChanged means a value pushed from the drawing control does not loop back
        /// into ClipToStorey.
        /// </summary>
        private void SetSliderValue(double value)
        {
            StoreyClipTrackBar.ValueChanged -= StoreyClipTrackBar_ValueChanged;
            StoreyClipTrackBar.Value = value;
            StoreyClipTrackBar.ValueChanged += StoreyClipTrackBar_ValueChanged;
        }

        /// <summary>
        /// Missing or non-IfcStore referenced models are skipped; the rest are appended to the
        /// shared geometry with their own placement transform.
        /// </summary>
        private void LoadReferencedModel(IReferencedModel refModel)
        {
            if (refModel.Model == null) return;
            var ifcModel = refModel.Model as IfcStore;
            if (ifcModel == null) return;
            var modelTransform = _modelPositions[ifcModel.ReferencingModel].Transform;
            _ifcProductsGeometries.Add(_defaultLayerStyler.BuildScene(ifcModel.ReferencingModel,modelTransform,_excludedTypes));
        }

        /// <summary>
        /// Serves both the load worker and progressive layer stylers. Percentages outside 0..100
        /// are dropped, UserState is cast to string for the status text, and updates go to the UI
        /// at Send priority.
        /// </summary>
        private void OnProgressChanged(object s, ProgressChangedEventArgs args)
        {
            if (args.ProgressPercentage < 0 || args.ProgressPercentage > 100)
                return;

            Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                this.ProgressBar.Value = args.ProgressPercentage;
                this.StatusMsg.Text = (string)args.UserState;

                NotifyProgressChange("Aguarde, carregando IFC...", (string)args.UserState, args.ProgressPercentage);                
            }));
        }

        /// <summary>
        /// Only sets the flag; nothing is shown until NotifyProgressChange is called.
        /// </summary>
        public void SetGlobalProgress(bool globalLoading)
        {
            _globalLoading = globalLoading;
        }

        /// <summary>
        /// Visibility follows _globalLoading and not the arguments, so a call with a null title and
        /// zero hides the overlay only after the flag is false.
        /// </summary>
        public void NotifyProgressChange(string title, string info, int progress)
        {
            SetModalProgress(_globalLoading, title, info, progress);
        }

        /// <summary>
        /// An existing file at the target path is deleted before saving. After a save as .xbim the
        /// temp working copy is deleted, since the saved file now takes its place. Any error is
        /// shown in a message box.
        /// </summary>
        private void dlg_FileSaveAs(object sender, CancelEventArgs e)
        {
            var dlg = sender as SaveFileDialog;
            if (dlg == null) return;

            var fi = new FileInfo(dlg.FileName);
            try
            {

                if (fi.Exists)
                {
                    fi.Delete();
                }
                if (Model != null)
                {
                    Model.SaveAs(dlg.FileName);
                    
                    SetOpenedModelFileName(dlg.FileName);
                    var ext = Path.GetExtension(dlg.FileName);
                    if (string.IsNullOrWhiteSpace(ext)) return;
                    if (ext.ToLowerInvariant() != ".xbim") return;
                    if (string.IsNullOrWhiteSpace(_temporaryXbimFileName)) return;
                    File.Delete(_temporaryXbimFileName);
                    _temporaryXbimFileName = null;
                    
                }
                else
                {
                    throw new Exception("Invalid Model Server");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Saving as", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Does nothing when no file is recorded or the recorded file no longer exists.
        /// </summary>
        public void CommandBinding_Refresh(object sender, ExecutedRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(OpenedModelFileName)) return;
            if (!File.Exists(OpenedModelFileName)) return;
            LoadAnyModel(OpenedModelFileName);
        }

        /// <summary>
        /// Defaults come from the current file when there is one; the save itself happens in
        /// dlg_FileSaveAs on FileOk.
        /// </summary>
        public void CommandBinding_SaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog saveAsDialog = new SaveFileDialog();
            if (OpenedModelFileName != null)
            {
                var fileInfo = new FileInfo(OpenedModelFileName);
                saveAsDialog.DefaultExt = fileInfo.Extension;
                // A file name without a directory raises InvalidOperationException here.
                saveAsDialog.InitialDirectory = fileInfo.DirectoryName ?? throw new InvalidOperationException();
                saveAsDialog.FileName = fileInfo.Name;
            }
            saveAsDialog.Filter = String.Join("|", "Ifc File (*.ifc)|*.ifc", "xBIM File (*.xBIM)|*.xBIM", "IfcXml File (*.IfcXml)|*.ifcxml", "IfcZip File (*.IfcZip)|*.ifczip");
            saveAsDialog.Title = "Save As";
            saveAsDialog.AddExtension = true;

            saveAsDialog.FileOk += dlg_FileSaveAs;

            saveAsDialog.ShowDialog();
        }

        public void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            CloseAndDeleteTemporaryFiles();
        }

        /// <summary>
        /// Loading starts from dlg_OpenAnyFile on FileOk, not after ShowDialog returns.
        /// </summary>
        public void CommandBinding_Open(object sender, ExecutedRoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Xbim Files|*.xbim;*.xbimf;*.ifc;*.ifcxml;*.ifczip"
                
            };
            openFileDialog.FileOk += dlg_OpenAnyFile;
            openFileDialog.ShowDialog();
        }

        /// <summary>
        /// Closes the current file and deletes any associated files that were opened implcitly (i.e.) we made a local working copy.
        /// </summary>
        public void CloseAndDeleteTemporaryFiles()
        {
            try
            {
                if (_worker != null && _worker.IsBusy) _worker.CancelAsync();
                SetOpenedModelFileName(null);
                if (Model != null)
                {
                    Model.Dispose();
                    ModelProvider.ObjectInstance = null;
                    ModelProvider.Refresh();
                }
                if (!(_defaultLayerStyler is SurfaceLayerStyler))
                    SetDefaultModeStyler(null, null);
                
            }
            finally
            {

                // The temp file is kept while a cancelled worker is still busy, because that
                // worker deletes it itself once it notices the cancellation.
                if (_worker == null || !_worker.IsBusy || !_worker.CancellationPending)
                {
                    if (!string.IsNullOrWhiteSpace(_temporaryXbimFileName) && File.Exists(_temporaryXbimFileName))
                        File.Delete(_temporaryXbimFileName);
                    _temporaryXbimFileName = null;
                }
            }
        }
        #region Command Bindings

        /// <summary>
        /// Enables a command only when a model is loaded and a file name is recorded.
        /// </summary>
        private void CanExecuteIfFileOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model != null && !string.IsNullOrEmpty(OpenedModelFileName);
        }

        /// <summary>
        /// Every command routed here is disabled while a load runs; Close and SaveAs also need a
        /// model, and export also needs a file name.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_worker != null && _worker.IsBusy)
            {
                e.CanExecute = false;
                return;
            }

            if (e.Command == ApplicationCommands.Close || e.Command == ApplicationCommands.SaveAs)
            {
                e.CanExecute = Model != null;
                return;
            }

            if (e.Command == OpenExportWindowCmd)
            {
                e.CanExecute = Model != null && !string.IsNullOrEmpty(OpenedModelFileName);
                return;
            }
              
            e.CanExecute = true;
        }

        #endregion

        #region Federation specific Commands
        /// <summary>
        /// Routed commands bound in XAML; the export command is private and only checked in
        /// CommandBinding_CanExecute.
        /// </summary>
        public static RoutedCommand CreateFederationCmd = new RoutedCommand();
        public static RoutedCommand EditFederationCmd = new RoutedCommand();
        private static readonly RoutedCommand OpenExportWindowCmd = new RoutedCommand();

        /// <summary>
        /// After the dialog edits the federation, both controls are reloaded with the bounds,
        /// positions and geometries computed at the last load.
        /// </summary>
        private void EditFederationCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var win = new FederatedModelDialog { DataContext = Model };
            win.ShowDialog();
            DrawingControl.LoadModel(Model,
                _modelBounds, _modelTranslation, _modelPositions,
                _ifcProductsGeometries);
            BlueprintDrawingControl.LoadModel(Model,
                _modelBounds, _modelTranslation, _modelPositions,
                _ifcProductsGeometries);
        }

        private void EditFederationCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model != null && Model.IsFederation;
        }

        /// <summary>
        /// A cancelled dialog returns without touching the current model.
        /// </summary>
        public void CreateFederationCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            var dlg = new OpenFileDialog
            {
                Title = "Select model files to federate.",
                Filter = "Model Files|*.ifc;*.ifcxml;*.ifczip",
                CheckFileExists = true,
                Multiselect = true
            };
            if (!dlg.ShowDialog().Value) return; //user cancelled action     

            FederationFromDialogbox(dlg);
        }

        /// <summary>
        /// Internal logic to build the federation from the dlg box is separated
        /// </summary>
        /// <param name="dlg"></param>
        private void FederationFromDialogbox(OpenFileDialog dlg)
        {
            if (!dlg.FileNames.Any()) return; //noting was selected, or possible to open

            // The extension of the first file decides the path for the whole selection.
            var fileExt = Path.GetExtension(dlg.FileNames[0]);

            if (fileExt == null) return;

            var extLower = fileExt.ToLower();

            IfcStore model = null;

            switch (extLower)
            {
                case ".xbimf":
               
                    if (dlg.FileNames.Length > 1) //we are going to use the first name to create
                    {
                        var res = System.Windows.MessageBox.Show($@"Multiple files selected, open {
                            dlg.FileNames[0]}?", @"Cannot open multiple Xbim files",
                            MessageBoxButton.OKCancel,MessageBoxImage.Warning);
                        if (res == MessageBoxResult.Cancel)
                            return;
                        model = IfcStore.Open(dlg.FileNames[0]);
                    }
                    break;
                case ".ifc":

                case ".ifczip":
                case ".ifcxml":
                    model = IfcStore.Create(null, IfcSchemaVersion.Ifc2X3, XbimStoreType.InMemoryModel);
                    using (var txn = model.BeginTransaction())
                    {
                        var project = model.Instances.New<IfcProject>();
                        project.Name = "Default Project Name";
                        // The project must get units before references are added; the transaction
                        // commits the project and its units together.
                        project.Initialize(ProjectUnits.SIUnitsUK);
                        txn.Commit();
                    }
                    break;
            }

            // Once the user answers No, later failures are skipped without a prompt.
            var nextShowConvertMsg = true;
            if (model != null && extLower != ".xbimf")
            {
                for (var i = 0; i < dlg.FileNames.Length; i++)
                {
                    var fileName = dlg.FileNames[i];
                    var reference = new XbimReferencedModelViewModel
                    {
                        Name = fileName,
                        OrganisationName = "OrganisationName " + i,
                        OrganisationRole = "Undefined"
                    };

                    var worked = false;

                    Exception exception = null;
                    try
                    {
                        worked = reference.TryBuildAndAddTo(model);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                    if (!worked)
                    {
                        if (nextShowConvertMsg)
                        {
                            var excMessage = exception == null ? "" : "\r\nMessage: " + exception.Message;
                            var result = MessageBox.Show(
                                fileName + " couldn't be opened." + excMessage + "\r\nShow this message again?",
                                "Failed to open a file",
                                MessageBoxButton.YesNoCancel, MessageBoxImage.Error);

                            // No suppresses further prompts and moves on, Cancel discards the
                            // model and stops the loop, and Yes keeps prompting.
                            switch (result)
                            {
                                case MessageBoxResult.No:
                                    nextShowConvertMsg = false;
                                    continue;
                                case MessageBoxResult.Cancel:
                                    model = null;
                                    break;
                            }
                            if (result == MessageBoxResult.Cancel) break;
                        }
                    }
                }
            }
            if (model == null) return;
            // The current model is closed only after the federation succeeded, so a cancel leaves
            // the open model untouched.
            CloseAndDeleteTemporaryFiles();
            ModelProvider.ObjectInstance = model;
            ModelProvider.Refresh(); //binds the handler
            // Called directly with a null sender; the success path never inspects the sender, so
            // this runs the same scene and tree setup as a file load.
            FileLoadCompleted(null, new RunWorkerCompletedEventArgs(model, null, false));
            // Set directly rather than through SetOpenedModelFileName, so no LoadingStart is
            // raised for this name.
            OpenedModelFileName = Path.GetDirectoryName(dlg.FileNames[0]) + "\\Federated.ifc";
            CommandBinding_SaveAs(null, null);
        }

        #endregion
        #endregion


        #region Dependency properties
        /// <summary>
        /// The property is registered under the name SelectedEntity; its callback writes the entity
        /// label to the status text.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedEntity",
            typeof(IPersistEntity), typeof(XBimExplorerControl),
            new UIPropertyMetadata(null, OnSelectedItemChanged));

        public IPersistEntity SelectedItem
        {
            get { return (IPersistEntity)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Shows "#" followed by the entity label, or clears the text when the new value is not an
        /// IPersistEntity.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wnd = d as XBimExplorerControl;
            if (wnd != null)
            {
                var v = e.NewValue as IPersistEntity;
                if (v != null)
                {
                    wnd.SelectedEntityInformation.Text = "#" + v.EntityLabel;
                    return;
                }
            }
            if (wnd != null)
                wnd.SelectedEntityInformation.Text = "";
        }
        #endregion

        /// <summary>
        /// Returns null when MainFrame's DataContext is not an ObjectDataProvider.
        /// </summary>
        private ObjectDataProvider ModelProvider { get { return MainFrame.DataContext as ObjectDataProvider; } }

        /// <summary>
        /// Accesses the current IfcStore in the application
        /// </summary>
        public IfcStore Model
        {
            // Null when there is no provider or the instance is not an IfcStore, for example
            // during a close.
            get
            {
                var p = MainFrame.DataContext as ObjectDataProvider;
                return p != null ? p.ObjectInstance as IfcStore : null;
            }
        }


        /// <summary>
        /// Camera changes are tracked only for the duration of this zoom or view reset, because the
        /// handler is removed right after.
        /// </summary>
        private void SpatialControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _camChanged = false;
            DrawingControl.Viewport.Camera.Changed += Camera_Changed;
            if (DrawingControl.ViewModel.SelectedItens.Any()) //if we have a selection zoom to that
                DrawingControl.ZoomSelected();
            else
                DrawingControl.RecalculateView();  //just go with the default view
            DrawingControl.Viewport.Camera.Changed -= Camera_Changed;
        }

        private bool _camChanged;

        private void Camera_Changed(object sender, EventArgs e)
        {
            _camChanged = true;
        }

        public void RecalculateView(DrawingControlModelRefreshOptions options = DrawingControlModelRefreshOptions.None)
        {
            DrawingControl.RecalculateView(options);

        }

        /// <summary>
        /// Computed in FileLoadCompleted and reused by every later LoadModel call, including styler
        /// changes and federation edits.
        /// </summary>
        private XbimRect3D _modelBounds;
        private XbimVector3D _modelTranslation;

        /// <summary>
        /// Installs a new surface styler and reloads both controls with the existing data; during a
        /// close this runs with a null model.
        /// </summary>
        private void SetDefaultModeStyler(object sender, RoutedEventArgs e)
        {
            _defaultLayerStyler = new SurfaceLayerStyler();
            ConnectStylerFeedBack();

            DrawingControl.LoadModel(Model,
                _modelBounds, _modelTranslation, _modelPositions,
                _ifcProductsGeometries);
            BlueprintDrawingControl.LoadModel(Model,
                _modelBounds, _modelTranslation, _modelPositions,
                _ifcProductsGeometries);
        }

        /// <summary>
        /// Only progressive stylers report progress, and they report through OnProgressChanged just
        /// like the load worker.
        /// </summary>
        private void ConnectStylerFeedBack()
        {
            var pstyler = _defaultLayerStyler as IProgressiveLayerStyler;
            if (pstyler != null)
                pstyler.ProgressChanged += OnProgressChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The slider value is truncated to an integer storey index.
        /// </summary>
        private void StoreyClipTrackBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Model == null)
                return;
            DrawingControl.ClipToStorey(Model, (int)StoreyClipTrackBar.Value);
        }

        private void AxisSliderTrackBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Model == null)
                return;
            DrawingControl.Slide(StoreyXSlider.Value, StoreyYSlider.Value, StoreyZSlider.Value);
        }

        private void Control_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetVisibleStatusbox(false);
        }

        private void InspectorLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Hosts the WinForms trees and toolbar in their containers; the web API is started here,
        /// on each Loaded event.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BluPrintToolBarHost.Child = _bluePrintToolBar;

            IfcTreeHost.Child = _ifcTreeStructural;
            IfcTreeParkingsHost.Child = _ifcTreeParkings;
            IfcTreeGroupHost.Child = _ifcTreeGroup;
            IfcTreeGroupTypedHost.Child = _ifcTreeGroupTyped;
            IfcTreeStoreysHost.Child = _ifcTreeStoreys;

            StartWebApiServer();
        }

        /// <summary>
        /// Replaces the renderer, sized by fragment counts, on every call. Event handlers are
        /// attached once, guarded by flags kept on the drawing control, because this runs at
        /// construction and again after each load.
        /// </summary>
        private void SetupDrawingControl(int ifcNonTranslucidProductFragmentsCount, int ifcTranslucidProductFragmentsCount, int ifcSpaceFragmentsCount)
        {
            DrawingControl.DrawingControlType = DrawingControlTypes.Default;
            DrawingControl.RenderManager = new IfcSceneBackendRenderer(ifcNonTranslucidProductFragmentsCount, ifcTranslucidProductFragmentsCount, ifcSpaceFragmentsCount);

            if (DrawingControl.ViewModel != null)
            {
                DrawingControl.ViewModel.SpacesVisibility = false;
                DrawingControl.ViewModel.MsaaLevel = _msaaLevel;
            }


            if (!DrawingControl._onProgressChangeAdded)
            {
                this.DrawingControl.OnProgressChange += SetModalProgress;
                DrawingControl._onProgressChangeAdded = true;
            }

            if (!DrawingControl._onMouseOverEntityChangedAdded)
            {
                DrawingControl.OnMouseOverEntityChanged += (s, e) =>
                {
                    // Hovering over an IFC object shows its label and name; anything else clears
                    // the text.
                    if (e.CurrentSelectedEntity is IIfcObject eobj)
                    {
                        SelectedEntityInformation.Text =
                            $"{eobj.EntityLabel} - {eobj.Name}";

                        return;
                    }

                    SelectedEntityInformation.Text =
                        "";
                };

                DrawingControl._onMouseOverEntityChangedAdded = true;
            }

            if (!DrawingControl._onSelectedEntityChangedAdded)
            {
                // An empty projection clears the selection and shows the first structural product
                // in the inspector as a storey; otherwise the projected entities are bound to the
                // inspector.
                DrawingControl.OnSelectedProjectionChanged += (s, e) =>
                {
                    
                    if (e.Entities.Count() == 0)
                    {
                        Inspector.BindModel(null);
                        DrawingControl.ViewModel.SetIfcSpacesVisibility(false, e.IsUserAction);
                        DrawingControl.ViewModel.ClearEntitySelection(null, DrawingControl3DViewModel.EntityTypes.All, false, EventsSource.DrawingControl, e.Custom);

                        if (_ifcTreeStructural._products != null && _ifcTreeStructural._products.Length > 0)
                        {
                            Inspector.BindModel(IfcInspectorItemModel.Instance.BindStorey(BlueprintDrawingControl, _ifcTreeStructural._products[0] as IIfcBuildingStorey));
                        }

                        return;
                    }

                    Inspector.BindModel(IfcInspectorItemModel.Instance.BindProjection(DrawingControl, e.Entities, e.Geometries));
                };

                // Mirrors 3D selection into the inspector, the blueprint storey and the blueprint
                // selection; an empty selection clears both controls.
                DrawingControl.OnSelectedEntityChanged += (s, e) =>
                {
                    var entities = e.Entities?.OfType<IIfcProduct>() ?? Enumerable.Empty<IIfcProduct>();

                    // Materialised once so Count and Last do not re-enumerate the filter.
                    var enumerable = entities as IList<IIfcProduct> ?? entities.ToList();
                    if (enumerable.Count() == 0)
                    {
                        Inspector.BindModel(null);

                        BluePrintStatus.Text = "Nenhum elemento selecionado";
                        DrawingControl.ViewModel.SetIfcSpacesVisibility(false, e.IsUserAction);

                        DrawingControl.ViewModel.ClearEntitySelection(null, DrawingControl3DViewModel.EntityTypes.All, false, EventsSource.DrawingControl, e.Custom);
                        BlueprintDrawingControl.ViewModel.ClearEntitySelection(null, DrawingControl3DViewModel.EntityTypes.Model, false, EventsSource.DrawingControl, e.Custom);
                        
                        if (_ifcTreeStructural._products != null && _ifcTreeStructural._products.Length > 0)
                        {
                            Inspector.BindModel(IfcInspectorItemModel.Instance.BindStorey(BlueprintDrawingControl, _ifcTreeStructural._products[0] as IIfcBuildingStorey));
                        }
                        return;
                    }

                    Inspector.BindModel(IfcInspectorItemModel.Instance.BindEntity(DrawingControl, e.Entities, e.Geometries));

                    // The blueprint storey follows the last selected product, except for spaces,
                    // which keep the current storey.
                    if (!(enumerable.Last() is IIfcSpace))
                    {
                        ShowBlueprintByProduct(enumerable.Last(), false, false);
                    }
                    PropertiesControl.SelectedEntity = e.CurrentSelectedEntity;

                    // Selections that came from the blueprint are not sent back to it, which
                    // prevents the two controls from echoing each other.
                    if (e.Source != EventsSource.BluePrintDrawingControl)
                    {
                        BlueprintDrawingControl.SelectEntities(enumerable,
                            enumerable.Count() == 0,
                            e.IsUserAction, EventsSource.DrawingControl);
                    }

                    DrawingControl.InvalidateRender(e.IsUserAction);
                };

                DrawingControl._onSelectedEntityChangedAdded = true;
            }

            if (!DrawingControl._onGradientColorChangedAdded)
            {
                this.DrawingControl.OnGradientColorChanged += (s, e) =>
                {
                    // The renderer that takes the gradient colours is only an
                    // IfcSceneBackendRenderer; any other renderer ignores the change.
                    if (DrawingControl.RenderManager is IfcSceneBackendRenderer renderManager)
                        renderManager.SetGradientColors(e.GradientColor1, e.GradientColor2);
                };

                DrawingControl._onGradientColorChangedAdded = true;
            }

            if (!DrawingControl._onSetStatusBarTextAdded)
            {
                DrawingControl.OnSetStatusBarText += (source, e) =>
                {
                    SetStatusBarText(e);
                };

                DrawingControl._onSetStatusBarTextAdded = true;
            }
        }

        /// <summary>
        /// The blueprint is a plan view, so its coordinate system and view cube are hidden.
        /// </summary>
        private void BlueprintDrawingControlLoaded(object sender, RoutedEventArgs e)
        {
            var dc = sender as Xbim.Presentation.DrawingControl3D;

            if (dc != null)
            {
                dc.ViewModel.Viewport.ShowCoordinateSystem = false;
                dc.ViewModel.Viewport.ShowViewCube = false;
            }
        }

        /// <summary>
        /// Same one-time handler pattern as SetupDrawingControl; the blueprint shows spaces by
        /// default.
        /// </summary>
        private void SetupBlueprintDrawingControl(int ifcBlueprintProductFragmentsCount)
        {
            BlueprintDrawingControl.DrawingControlType = DrawingControlTypes.Blueprint;
            BlueprintDrawingControl.RenderManager = new BlueprintBackendRenderer(ifcBlueprintProductFragmentsCount);

            if (BlueprintDrawingControl.ViewModel != null)
            {
                BlueprintDrawingControl.ViewModel.SpacesVisibility = true;
                BlueprintDrawingControl.ViewModel.MsaaLevel = _msaaLevel;
            }

            if (!BlueprintDrawingControl._onProgressChangeAdded)
            {
                this.BlueprintDrawingControl.OnProgressChange += SetModalProgress;
                BlueprintDrawingControl._onProgressChangeAdded = true;
            }


            if (!BlueprintDrawingControl._onSelectedEntityChangedAdded)
            {
                BlueprintDrawingControl.OnSelectedEntityChanged += (s, e) =>
                {
                    var entities = e.Entities?.OfType<IIfcProduct>() ?? Enumerable.Empty<IIfcProduct>();

                    var enumerable = entities as IList<IIfcProduct> ?? entities.ToList();

                    // Selections that came from the 3D control are not sent back to it.
                    if (e.Source != EventsSource.DrawingControl)
                    {
                        DrawingControl.SelectEntities(enumerable,
                            enumerable.Count() == 0,
                            e.IsUserAction, EventsSource.BluePrintDrawingControl);
                    }

                    if (enumerable.Count() > 0)
                    {
                        // The billboard and the area total, formatted with two decimals, appear
                        // only when the last product belongs to a storey the blueprint can show.
                        if (ShowBlueprintByProduct(enumerable.Last(), false, false))
                        {
                            BlueprintDrawingControl.AddProductBillboard(enumerable);
                            BluePrintStatus.Text = $"{enumerable.Count()} Elementos - Área total: {DrawingControl.ViewModel._selectedProductsGeometryMeasure.area:N2}m²";
                        }
                        else
                        {
                            BluePrintStatus.Text = "Nenhum elemento selecionado";
                        }
                    }
                    else
                    {
                        BluePrintStatus.Text = "Nenhum elemento selecionado";
                    }

                    BlueprintDrawingControl.InvalidateRender(e.IsUserAction);
                };

                BlueprintDrawingControl._onSelectedEntityChangedAdded = true;
            }
        }

        /// <summary>
        /// Returns early when the storey is already selected. A null storey hides every product and
        /// returns false. Otherwise it titles the view with the storey name and elevation and
        /// renders only valid blueprint geometry on that storey.
        /// </summary>
        public bool ShowBlueprintByStorey(IIfcBuildingStorey storey, bool bindInspector, bool IsUserAction)
        {

            if (BlueprintDrawingControl.IsSelectedStorey(storey)) return true;
            BlueprintDrawingControl.SetSelectedStorey(storey);
            if (storey == null)
            {
                if (bindInspector)
                    Inspector.BindModel(null);
                BlueprintAnchorable.Title = "Selecione um Pavimento";
                BlueprintDrawingControl.ViewModel.ActOverIfcProducts(p => p.IsRendering = false, null, IsUserAction);

                BlueprintDrawingControl.ViewModel.UpdateBlueprintCamera();
                return false;
            }

            if (bindInspector) Inspector.BindModel(IfcInspectorItemModel.Instance.BindStorey(BlueprintDrawingControl, storey));
            BlueprintAnchorable.Title = "Planta Baixa - " + storey.Name + " - Elevação: (" + DrawingControl.Cache.Storeys.Full[storey].Elevation.FormatDoubleWithUnits() + ")";
            BlueprintDrawingControl.ViewModel.ActOverIfcProducts(p =>
            {
                // When the product has no storey entry, s stays null and the comparison hides it.
                BlueprintDrawingControl.Cache.ProductStorey.TryGetValue(p.IfcEntities.First(), out var s);
                p.IsRendering = p.IsBlueprintValidGeometry && s == storey;
            }, null, IsUserAction);
            BlueprintDrawingControl.ViewModel.UpdateBlueprintCamera();
            return true;
        }

        /// <summary>
        /// A null product, or one with no storey, is passed on as null, which clears the blueprint
        /// and returns false.
        /// </summary>
        public bool ShowBlueprintByProduct(IIfcProduct product, bool bindInspector, bool IsUserAction)
        {
            IIfcBuildingStorey s = null;
            if (product != null) BlueprintDrawingControl.Cache.ProductStorey.TryGetValue(product, out s);
            return ShowBlueprintByStorey(s, bindInspector, IsUserAction);
        }

        /// <summary>
        /// A single storey shows that storey's plan, and a building, or an empty selection, clears
        /// it. Any other single product or a multi-selection leaves the blueprint as it is. The 3D
        /// selection is always replaced.
        /// </summary>
        private void OnIfcTreeSelectIfcProduct(object sender, IfcTreeEventArgs e)
        {
            if (e.Products.Length == 1)
            {
                var storey = e.Products[0] as IIfcBuildingStorey;
                if (storey != null)
                {
                    ShowBlueprintByStorey(storey, true, false);
                    BlueprintDrawingControl.InvalidateRender(e.IsUserAction);
                }
                else if (e.Products[0] is IIfcBuilding)
                {
                    ShowBlueprintByStorey(null, true, false);
                    BlueprintDrawingControl.InvalidateRender(e.IsUserAction);
                }

            }
            else if (e.Products.Length == 0)
            {
                ShowBlueprintByStorey(null, true, false);
                BlueprintDrawingControl.InvalidateRender(e.IsUserAction);
            }

            DrawingControl.SelectEntities(e.Products, e.Products.Length == 0, e.IsUserAction);
        }

        /// <summary>
        /// A single non-space goes through the product handler; spaces and multiple items are
        /// selected directly, and whether Ctrl is held decides the second SelectEntities argument.
        /// </summary>
        private void OnIfcTreeSelectIfcSpaces(object sender, IfcTreeEventArgs e)
        {
            if (e.Products.Length == 1 && !(e.Products[0] is IIfcSpace))
            {
                OnIfcTreeSelectIfcProduct(sender, e);
            }
            else
            {
                DrawingControl.SelectEntities(e.Products, !NativeHelper.Native_IsCtrlKeyDown(), e.IsUserAction);
            }
        }

        /// <summary>
        /// Zooms to the 3D control's current selection rather than to the event's products.
        /// </summary>
        private void OnIfcTreeFocusIfcProduct(object sender, IfcTreeEventArgs e)
        {
            DrawingControl.ZoomSelected();
        }

        private void OnIfcTreeShowIfcProduct(object sender, IfcTreeEventArgs e)
        {
            DrawingControl.SetObjectsVisibility(true, e.Products);
        }

        private void OnIfcTreeHideIfcProduct(object sender, IfcTreeEventArgs e)
        {
            DrawingControl.SetObjectsVisibility(false, e.Products);
        }

        /// <summary>
        /// Shows the clicked button's name in a message box.
        /// </summary>
        private void OnBluePrintToolbarButtonClick(object sender, string button)
        {
            MessageBox.Show(button);
        }



        #region Modal Progress

        /// <summary>
        /// InvokeAsync queues the update, so this can be called from worker threads and
        /// drawing-control events alike.
        /// </summary>
        private void SetModalProgress(bool show, string title, string info, int progress)
        {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                this.modalProgressContainer.Visibility = show ? Visibility.Visible : Visibility.Hidden;
                modalProgress.SetText(title, info, progress);
            }));
        }
        #endregion

        #region Possible Errors/Warnings Binding

        /// <summary>
        /// Derived from NumErrors; bindings refresh when UpdateLoggerCounts raises PropertyChanged.
        /// </summary>
        public Visibility AnyErrors
        {
            get
            {
                return this.NumErrors > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public int NumErrors { get; private set; }

        public Visibility AnyWarnings
        {
            get
            {
                return this.NumWarnings > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public int NumWarnings { get; private set; }
        #endregion

        #region Logging
        /// <summary>
        /// Bind to this in XAML for custom presentation of logs
        /// </summary>
        public ObservableCollection<EventViewModel> LoggedEvents { get; private set; }

        /// <summary>
        /// May run on any logging thread; the add and a full recount are queued on the dispatcher
        /// for each event, with the add queued first.
        /// </summary>
        internal void appender_Logged(object sender, LogEventArgs e)
        {
            foreach (LoggingEvent evt in e.LoggingEvents)
            {
                var evtView = new EventViewModel(evt);
                
                Dispatcher.BeginInvoke(new Action(() => { LoggedEvents.Add(evtView); }));

                Dispatcher.BeginInvoke(new Action(UpdateLoggerCounts));
            }
        }

        /// <summary>
        /// Recounts the whole list on each call, matching levels by their names ERROR and WARN;
        /// other levels are not counted.
        /// </summary>
        internal void UpdateLoggerCounts()
        {
            this.NumErrors = 0;
            this.NumWarnings = 0;

            foreach (EventViewModel evt in LoggedEvents)
            {
                switch (evt.Level)
                {
                    case "ERROR":
                        this.NumErrors++;
                        break;

                    case "WARN":
                        this.NumWarnings++;
                        break;
                }
            }

            this.OnPropertyChanged("AnyErrors");
            this.OnPropertyChanged("NumErrors");
            this.OnPropertyChanged("AnyWarnings");
            this.OnPropertyChanged("NumWarnings");
        }
        #endregion


        #region WebApiServer

        /// <summary>
        /// A startup failure is reported asynchronously on the UI thread, and the request handler
        /// is subscribed whether or not startup succeeded.
        /// </summary>
        private void StartWebApiServer()
        {
            this._webApiServer = AppOwinWebApi.Startup();

            if (this._webApiServer == null)
            {
                this.Dispatcher.InvokeAsync(
                   new Action(() =>
                   {
                       System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                        "Não foi possível inicializar API de instrumentação no endereço " + AppOwinWebApi.GetHostAddress() + ".\r\n\r\nCertifique-se que não existe outra instância do Brimetra Viewer em execução.", 
                        "Erro inicializando API de instrumentação",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                   })
                )
                   ;
            }
      
                // For each request a task source is created and the named static WebApiCommand
                // method is run synchronously on the UI thread. Commands complete the task
                // themselves, possibly much later, as a load does through
                // PendingLoadIfcCompletionTask.
                BimController.OnWebApiRequest +=
                async (string command, object[] args) =>
                {
                    var taskSource = new System.Threading.Tasks.TaskCompletionSource<Zalvavio.Core.Result>();

                    BaseLogEx.AddInfo("[REQUEST] WebApi.BimController - task: {0}, command: {1}, args: {2}", taskSource.Task.Id, command, string.Join(", ", args));

                    this.Dispatcher.Invoke(
                        new Action(() => {

                            BaseLogEx.AddInfo("WebApi.BimController.ProcessUICommandAsync - task: {0}", taskSource.Task.Id);

                            try
                            {
                                // An unknown name gives a null method, so the Invoke below throws,
                                // and the catch turns that into an exception on the task.
                                var method = typeof(WebApiCommand).GetMethod(command);

                                // Every command except GetWorkflowParameters has its second
                                // argument replaced by the log path: args ["a.ifc", "x"] become
                                // ["a.ifc", log path].
                                if (args.Length > 1 && command != "GetWorkflowParameters")
                                    args[1] = _defaultLogPath;

                                // Command methods receive this control, then the task source, then
                                // the request arguments in order.
                                var methodArgs = (new List<object> { this, taskSource }).Concat(args);

                                method.Invoke(null, methodArgs.ToArray());
                            }
                            catch (Exception ex)
                            {
                                var errorOpenError = new InvalidOperationException(
                                    "BimController.ProcessUICommandAsync - Invalid command: " + command, ex);

                                BaseLogEx.AddError(errorOpenError);

                                // The await below then rethrows this error to the web API caller.
                                taskSource.SetException(errorOpenError);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Normal);

                    // The UI thread is not blocked here; only the web API handler waits until the
                    // command completes the task.
                    var result = await taskSource.Task;

                    BaseLogEx.AddInfo("[RESPONSE] WebApi.BimController - task: {0}, {1}",
                        taskSource.Task.Id,
                        result.ToJson());

                    return result;
                };
           
        }
        #endregion
    }

    #region JsonParameters

    /// <summary>
    /// Plain data holders for JSON parameters, with lowercase property names as they stand;
    /// instruments holds untyped entries.
    /// </summary>
    public class JsonInstrument
    {
        public string id { get; set; }
        public int step { get; set; }
        public string instrumentname { get; set; }
        public string label { get; set; }
        public string reportpath { get; set; }
        public List<object> instruments { get; set; }
    }

    public class JsonBasedock
    {
        public string id { get; set; }
        public string type { get; set; }
        public string label { get; set; }
    }

    public class JsonGuids
    {
        public List<string> guids { get; set; }
    }
    #endregion
}
