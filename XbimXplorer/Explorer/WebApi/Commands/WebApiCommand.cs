/*
 * Static commands that run requests against the IFC model shown in an explorer control and report
 * back through a caller-supplied TaskCompletionSource<Result>, which each command completes with a
 * Result or an exception. Three commands call the external BimEngine worker by routine name and
 * decode its object[] payload in a continuation; a second continuation forwards faults. LoadIfc
 * may first download an http source to a temp file. It then either answers at once for an
 * already-open file or starts a background load and leaves the task source pending in
 * PendingLoadIfcCompletionTask.
 */
using Zalvavio.Bim;
using Zalvavio.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xbim.Ifc4.Interfaces;
using Xbim.ModelGeometry.Scene;
using XbimXplorer.Explorer.WebApi.ModelsExtensions;

namespace XbimXplorer.Explorer.WebApi.Commands
{
    /// <summary>
    /// Entry points take the control and the task source the caller awaits; none returns its answer
    /// directly.
    /// </summary>
    public static class WebApiCommand
    {
        /// <summary>
        /// Holds the task source of the load LoadIfc last started; it is reset to null before each
        /// new load attempt and is not completed by LoadIfc itself.
        /// </summary>
        public static TaskCompletionSource<Result> PendingLoadIfcCompletionTask;

        /// <summary>
        /// Needs a loaded model: storey data is read from it and the drawing cache, and the engine
        /// is run on uiControl.Model.FileName.
        /// </summary>
        public static void GetBuildingHeightData(XBimExplorerControl uiControl, TaskCompletionSource<Result> taskSource, string ifcFileFullPath, string engineLogPath = "")
        {
            // Without a model the call ends at once with a validation error and no engine run.
            if (uiControl.Model == null)
            {
                var result = new Result(ErrorCode.VALIDATIONS_WEBAPI_MODEL_NOT_LOADED);
                taskSource.SetResult(result);
                return;
            }

            // Keyed by EntityLabel so the cached storeys below can be matched to their IFC entity;
            // the indexer throws if a cached storey's label is not found here.
            var ifcBuildingStoreys = uiControl.Model.Instances.OfType<IIfcBuildingStorey>().ToDictionary(p => p.EntityLabel, p => p);

            // Storeys is a deferred LINQ query, so the cache and model are read when it is
            // enumerated, not here; a storey with no Elevation gets 0.0, and the two flags test
            // the upper-cased storey name and space names for fixed marker strings.
            var buildingHeightData = new BuildingHeightData
            {
                Storeys = from s in uiControl.DrawingControl.Cache.Storeys.Working
                          let storey = ifcBuildingStoreys[s.Key.EntityLabel]
                          let label = storey.EntityLabel
                          let elevation = storey.Elevation.HasValue ? (double)storey.Elevation.Value : 0.0
                          let gFloor = storey.Name.ToString().ToUpper().Contains("4A 72 24 18 00")
                          let eHall = s.Value.Products.OfType<IIfcSpace>().Any(i => i.Name.ToString().ToUpper().Contains("4A 15 13 13 00"))
                          select new BuildingHeightData.StoreyInfo
                          {
                              Label = label,
                              Elevation = elevation,
                              MarkedAsGroundFloor = gFloor,
                              HasEntranceHall = eHall
                          },
                RoofHeight = uiControl.DrawingControl.Cache.Storeys.RoofHeight
            };
            var externalCancelationToken = uiControl.BuildBimEngineCancelationToken();
            var engineProgress = uiControl.BuildBimEngineProgressReporter();

            var bimEngine = new BimEngine(uiControl.DrawingControl.BimEngineVisible);
            // Second ContinueWith runs only if the first faults, e.g. a failed cast on the
            // payload, and passes its inner exceptions to taskSource.
            bimEngine.InvokeWorkerAsync(externalCancelationToken, engineProgress, "GetFrontletData", uiControl.Model.FileName, engineLogPath).
                ContinueWith(taskResult =>
                {
                    var result = taskResult.Result;

                    if (result.Success)
                    {
                        // Payload layout expected from the worker: [0] bool success flag, [1] JSON
                        // text, [2] terrain height.
                        object[] returnedPayload = (object[])result.Data;
                        bool returnedSuccess = (bool)returnedPayload[0];

                        if (returnedSuccess)
                        {
                            buildingHeightData.Frontlets = FrontletData.FromJson(returnedPayload[1].ToString());

                            // Every frontlet's AdjacentStreetMidPointElevation is overwritten with
                            // the fixed value 22.0, whatever the JSON held.
                            buildingHeightData.Frontlets.AsParallel().ForAll(f => f.AdjacentStreetMidPointElevation = 22.0);

                            // Unboxing cast: the boxed value must be exactly a double; a boxed int
                            // or other numeric type throws InvalidCastException.
                            buildingHeightData.TerrainHeightInMeters = (double)returnedPayload[2];
                            // Reuses the engine's Result object, replacing its data with the
                            // assembled building data.
                            result.SetSuccess(buildingHeightData);
                        }
                        else
                        {
                            // The engine ran but reported failure in its payload, so a generic
                            // error with a fixed user message replaces its data.
                            result.SetError(ErrorCode.VALIDATIONS_WEBAPI_UNEXPECTED_ERROR, null, "Não foi possível realizar a operação.", null);
                        }
                    }

                    // Set on every path. When the engine call itself failed, its own error result
                    // passes through unchanged; when the engine task faults or the payload has
                    // another shape, the exception goes to taskSource instead.
                    taskSource.SetResult(result);

                    return result;

                }).ContinueWith(t => taskSource.SetException(t.Exception.InnerExceptions), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Same engine routine as GetBuildingHeightData but on the given path, with no loaded model
        /// needed; only the parsed frontlets are returned.
        /// </summary>
        public static void CalculateFrontlets(XBimExplorerControl uiControl, TaskCompletionSource<Result> taskSource, string ifcFileFullPath, string engineLogPath = "")
        {

            var externalCancelationToken = uiControl.BuildBimEngineCancelationToken();
            var engineProgress = uiControl.BuildBimEngineProgressReporter();

            var bimEngine = new BimEngine(uiControl.DrawingControl.BimEngineVisible);
            bimEngine.InvokeWorkerAsync(externalCancelationToken, engineProgress, "GetFrontletData", ifcFileFullPath, engineLogPath).
                ContinueWith(taskResult =>
                {
                    var result = taskResult.Result;

                    if (result.Success)
                    {
                        object[] returnedPayload = (object[])result.Data;
                        bool returnedSuccess = (bool)returnedPayload[0];

                        if (returnedSuccess)
                        {
                            var frontlets = FrontletData.FromJson(returnedPayload[1].ToString());
                            result.SetSuccess(frontlets);
                        }
                        else
                        {
                            result.SetError(ErrorCode.VALIDATIONS_WEBAPI_UNEXPECTED_ERROR, null, "Não foi possível realizar a operação.", null);
                        }
                    }

                    taskSource.SetResult(result);

                    return result;

                }).ContinueWith(t => taskSource.SetException(t.Exception.InnerExceptions), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Runs synchronously on the caller's thread.
        /// </summary>
        public static void GetWorkflowParameters(XBimExplorerControl uiControl, TaskCompletionSource<Result> taskSource, string processId)
        {
            try
            {
                var returnedData = BuildWorkflowParametersJson.Build(uiControl.Model, uiControl.DrawingControl);
                taskSource.SetResult(new Result { Data = returnedData, Success = true });
            }
            catch (System.Exception ex)
            {
                // The message box is modal, so the task source faults only after the user
                // dismisses it.
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, $"Detalhes: {ex.Message}", "Erro estratificando Parâmetros do IFC", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                taskSource.SetException(ex);
            }
        }

        /// <summary>
        /// Possible outcomes: immediate error, immediate success with metadata for an already-open
        /// file, or a started background load that leaves taskSource pending.
        /// </summary>
        public static async Task LoadIfc(XBimExplorerControl uiControl, TaskCompletionSource<Result> taskSource, string ifcFileFullPath)
        {
            var result = new Result();

            if (string.IsNullOrEmpty(ifcFileFullPath))
            {
                result.SetError(ErrorCode.EXTERNAL_IFCFILENOTSET);
                taskSource.SetResult(result);
                return;
            }
            else if (ifcFileFullPath.IndexOf("http") == 0)
            {
                // A failed download yields null, and File.Exists(null) returns false, so it ends
                // as file-not-found below.
                ifcFileFullPath = await FetchIfcFile(uiControl, ifcFileFullPath);
            }

            if (!File.Exists(ifcFileFullPath))
            {
                result.SetError(ErrorCode.EXTERNAL_IFCFILENOTFOUND);
                taskSource.SetResult(result);
                return;
            }

            // Model is already opened
            // Returning its data with success 
            if (uiControl.Model != null && uiControl.Model.FileName == ifcFileFullPath)
            {
                // Callback metadata
                var ifcMetaData = IfcBaseDataExtractoor.GetIfcMetaData(uiControl);

                result.SetSuccess(ifcMetaData);
                taskSource.SetResult(result);
            }
            else
            {
                // Reset before LoadAnyModel so a stale task source from an earlier load is not
                // kept.
                PendingLoadIfcCompletionTask = null;
                // Returns a worker to run, or null when the control rejects the path.
                var loadModelAsync = uiControl.LoadAnyModel(ifcFileFullPath, false);

                if (loadModelAsync != null)
                {
                    // Request to load a new IFC file
                    // Waiting until this procedure is complete completly
                    PendingLoadIfcCompletionTask = taskSource;

                    // Async model loading
                    loadModelAsync.RunWorkerAsync(ifcFileFullPath);
                }

                // Filename is undefined or invalid
                else
                {
                    result.SetError(ErrorCode.EXTERNAL_IFCFILENOTSET);
                    taskSource.SetResult(result);
                }

            }
        }

        /// <summary>
        /// Downloads into the drawing control's temp folder; on any failure it clears the global
        /// progress, shows the error and returns null instead of throwing.
        /// </summary>
        private static async Task<string> FetchIfcFile(XBimExplorerControl uiControl, string url)
        {
            try
            {
                // The file is named by the current tick count, e.g. 638000000000000000.ifc, so
                // successive downloads get distinct names.
                var outFile = $"{ Xbim.Presentation.DrawingControl3D.TempPath }\\{ DateTime.Now.Ticks }.ifc";

                using (var wc = new WebClient())
                {
                    // download progress
                    wc.DownloadProgressChanged += (s, e) =>
                    {
                        uiControl.NotifyProgressChange("Aguarde, baixando IFC...", "Obtento arquivo IFC enviado para os formulários...", e.ProgressPercentage);
                    };

                    // notify main window
                    uiControl.SetGlobalProgress(true);

                    // Download async
                    await wc.DownloadFileTaskAsync(new Uri(url), outFile);
                }

                // The path is returned only after DownloadFileTaskAsync finishes.
                return outFile;

            }
            catch (System.Exception ex)
            {
                uiControl.SetGlobalProgress(false);
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                    $"URL: {url}\r\n\r\nDetalhes: {ex.Message}",
                    "Erro baixando arquivo IFC",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                return null;
            }
        }

        /// <summary>
        /// Same engine pattern as CalculateFrontlets, calling the "GetPermeabilityData" routine and
        /// parsing its JSON into PermeabilityData.
        /// </summary>
        public static void CalculatePermeabilityIndex(XBimExplorerControl uiControl, TaskCompletionSource<Result> taskSource, string ifcFileFullPath, string engineLogPath = "")
        {

            var externalCancelationToken = uiControl.BuildBimEngineCancelationToken();
            var engineProgress = uiControl.BuildBimEngineProgressReporter();

            var bimEngine = new BimEngine(uiControl.DrawingControl.BimEngineVisible);
            bimEngine.InvokeWorkerAsync(externalCancelationToken, engineProgress, "GetPermeabilityData", ifcFileFullPath, engineLogPath).
                ContinueWith(taskResult =>
                {
                    var result = taskResult.Result;

                    if (result.Success)
                    {
                        object[] returnedPayload = (object[])result.Data;
                        bool returnedSuccess = (bool)returnedPayload[0];

                        if (returnedSuccess)
                        {
                            var permeabilityData = PermeabilityData.FromJson(returnedPayload[1].ToString());
                            result.SetSuccess(permeabilityData);
                        }
                        else
                        {
                            result.SetError(ErrorCode.VALIDATIONS_WEBAPI_UNEXPECTED_ERROR, null, "Não foi possível realizar a operação.", null);
                        }
                    }

                    taskSource.SetResult(result);

                    return result;

                }).ContinueWith(t => taskSource.SetException(t.Exception.InnerExceptions), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Storeys and Frontlets default to empty lists, so a fresh instance serializes with empty
        /// collections rather than null.
        /// </summary>
        public class BuildingHeightData
        {
            public double TerrainHeightInMeters { get; set; }

            public double RoofHeight { get; set; }

            public IEnumerable<StoreyInfo> Storeys { get; set; } = new List<StoreyInfo>();

            public IEnumerable<FrontletData> Frontlets { get; set; } = new List<FrontletData>();

            public class StoreyInfo
            {
                /// <summary>
                /// Holds the IFC storey's EntityLabel.
                /// </summary>
                public int Label { get; set; }
                public double Elevation { get; set; }
                public bool MarkedAsGroundFloor { get; set; }
                public bool HasEntranceHall { get; set; }
            }

        }
    }
}
