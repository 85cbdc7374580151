/*
 * Runs one command in an external engine process and returns its result, reporting progress along
 * the way. Each call starts an IPC server on a pipe named from the current timer ticks and
 * launches the engine with that name as `--remote-id`. The engine calls back over the pipe. Its
 * `OnReady` event is answered with the command and its parameters, and later events become
 * progress reports. The awaited result is set only when the process exits. A pipe error or
 * cancellation ends the wait early.
 */
using System;
using System.Diagnostics;
using System.IO;

using Atlas.Common.Extensions;
using Atlas.IPC;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Threading;

using Zalvavio.Core;
using Zalvavio.Profiling.Desktop;

namespace Zalvavio.Bim
{
    public class BimEngine
    {
        /// <summary>
        /// Relative path, used when no path is given or the given path is null.
        /// </summary>
        private static string _defaultPath = @"BIMEngine\BIMEngine.exe";
        public string EngineFullPath { get; private set; }
        public bool ShowEngineUI { get; private set; }

        public BimEngine(bool showEngineUI = true)
        {
            EngineFullPath = _defaultPath;
            ShowEngineUI = showEngineUI;
        }

        public BimEngine(string path, bool showEngineUI = true)
        {
            // A null path falls back to the default, but an empty string is kept as it is.
            EngineFullPath = path ?? _defaultPath;
            ShowEngineUI = showEngineUI;
        }

        public async Task<Result> InvokeAsync(string command, params object[] paramsList)
        {
            // Runs without cancellation or progress reporting.
            return await InvokeWorkerAsync(CancellationToken.None, null, command, paramsList);
        }

        public async Task<Result> InvokeWorkerAsync(CancellationToken ct, IProgress<BimEngineProgress> progress, string command, params object[] paramsList)
        {
            TaskCompletionSource<Result> taskSource = new TaskCompletionSource<Result>();

            // `Task.Run` is given `ct`, so a token that is already cancelled cancels the task
            // before any directory is touched or any process is started.
            return await Task.Run(async () =>
            {
                // Starts as a failure. If the engine exits without sending `OnFinished`, or is
                // killed, the caller gets this `InvokeFail` result.
                Result result = new Result(ErrorCode.InvokeFail);
                string pipeId = $"metropolis-p-{HighPrecisionTimer.CurrentTicks().ToString()}";
                IPCServer pipeServer = new IPCServer(pipeId);
                // Shared by the request handler and the `Exited` handler, so that the `Finished`
                // progress is reported only once.
                bool finishReported = false;
                EventHandlerEx<Exception> onError = null;
                onError = (object sender, EventArsgEx<Exception> error) =>
                {
                    BaseLogEx.AddError(error.Data);
                    // A pipe error fails the awaited task, unless it is already completed. When that
                    // happens, the exception comes out of the await below after the pipe server is
                    // stopped.
                    taskSource.TrySetException(new Exception(error.Data.Message));
                };
                
                // Requires at least two parameters, the second being a directory path string;
                // otherwise this throws. Any existing directory and its contents are deleted, then
                // an empty one is created before the engine starts.
                if (Directory.Exists((string)paramsList[1])) Directory.Delete((string)paramsList[1], true);
                Directory.CreateDirectory((string)paramsList[1]);
                pipeServer.OnError += onError;
                // Every request gets a response. For requests that are not events, and for unknown
                // event names, it is an empty `Response`.
                pipeServer.OnIPCRequest += (object sender, EventArsgEx<IPCContext> evt) =>
                {
                    IPCProtocol request = evt.Data.Request;
                    IPCProtocol response = new IPCProtocol(CommandType.Response);

                    BaseLogEx.AddInfo("< IPC.Server.Request - {0}", pipeId);

                    if (request.CommandType == CommandType.Event)
                    {
                        BimEngineProgress report = new BimEngineProgress();
                        report.JobId = pipeId;
                        report.Operation = command;
                            
                        if (request.Command.Equals("OnReady"))
                        {
                            // The engine receives its work here, as the reply to `OnReady`: the
                            // command name first, then every parameter in order.
                            response.AddParam(command);
                            response.AddParams(paramsList);
                            report.Type = BimEngineProgressType.Ready;
                            progress?.Report(report);
                        }
                        else if (request.Command.Equals("OnStepStart"))
                        {
                            // `Params` must be an `object[]`. The first element is the message, so
                            // an empty array leaves the message unset.
                            if (((object[])request.Params).Length > 0) report.Message = (string)(((object[])request.Params)?[0]);
                            report.Type = BimEngineProgressType.StepStart;
                            progress?.Report(report);
                        }
                        else if (request.Command.Equals("OnStep"))
                        {
                            if (((object[])request.Params).Length > 0) report.Message = (string)(((object[])request.Params)?[0]);
                            // The second element is unboxed as a `double`, so it must be a boxed
                            // `double`; for example, a boxed `int` throws here.
                            if (((object[])request.Params).Length > 1) report.TimeDelta = (double)(((object[])request.Params)?[1]);
                            report.Type = BimEngineProgressType.StepProgress;
                            progress?.Report(report);
                        }
                        else if (request.Command.Equals("OnStepProgress"))
                        {
                            // Handled the same as `OnStep`; both map to `StepProgress`.
                            if (((object[])request.Params).Length > 0) report.Message = (string)(((object[])request.Params)?[0]);
                            if (((object[])request.Params).Length > 1) report.TimeDelta = (double)(((object[])request.Params)?[1]);
                            report.Type = BimEngineProgressType.StepProgress;
                            progress?.Report(report);
                        }
                        else if (request.Command.Equals("OnStepFinish"))
                        {
                            // For this event the first element is the time delta, not a message.
                            if (((object[])request.Params).Length > 0) report.TimeDelta = (double)(((object[])request.Params)?[0]);
                            report.Type = BimEngineProgressType.StepFinish;
                            progress?.Report(report);
                        }
                        else if (request.Command.Equals("OnFinished"))
                        {
                            // Any non-empty parameter array counts as success and becomes the
                            // result data. The caller still waits until the process exits before
                            // it gets this result.
                            if (((object[])request.Params).Length > 0) result.SetSuccess((object[])request.Params);
                            else result.SetError(ErrorCode.InvalidResult);
                            finishReported = true;
                            report.Type = BimEngineProgressType.Finished;
                            report.Result = result;
                            progress?.Report(report);
                        }
                    }
                    
                    BaseLogEx.AddInfo("> IPC.Server.Response - {0}", pipeId);
                    evt.Data.Response = response;
                };

                BaseLogEx.AddInfo("[START] Engine.Invoke - {0}, {1}", pipeId, command);

                // Started before the process so the pipe already exists when the engine connects
                // with its remote id.
                pipeServer.Start();

                string bimEnginePath = this.EngineFullPath;
                string bimEngineArgs = $"--remote-id={pipeId}";

                Process engineProcess = new Process();
                // Without this flag `Exited` never fires, and the await below would never
                // complete.
                engineProcess.EnableRaisingEvents = true;
                engineProcess.StartInfo = new ProcessStartInfo(bimEnginePath, bimEngineArgs);
                if (this.ShowEngineUI == false) engineProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                engineProcess.Exited += (object sender, System.EventArgs e) =>
                {
                    BaseLogEx.AddInfo("[END] BIMEngine.End - {0}, {1}, {2}", bimEnginePath, bimEngineArgs, result.Error);
                    // Has no effect if a pipe error already faulted the task.
                    taskSource.TrySetResult(result);
                    // This fallback report carries no `JobId` or `Operation`; it covers exits that
                    // came without `OnFinished`.
                    if (finishReported == false) progress?.Report(new BimEngineProgress() { Type = BimEngineProgressType.Finished, Result = result });
                };

                BaseLogEx.AddInfo("[START] BIMEngine.Start - {0}, {1}", bimEnginePath, bimEngineArgs);

                Result taskResult;
                // Starts as the default registration, so the `Dispose` in `finally` still works if
                // `Start` throws before registering.
                CancellationTokenRegistration registration = default(CancellationTokenRegistration);
                try
                {
                    engineProcess.Start();

                    // Registered only after `Start`, so `Kill` always targets a launched process.
                    // An already cancelled token runs `Kill` at once. The kill then raises
                    // `Exited`, which completes the wait with the current result.
                    registration = ct.Register(() =>
                    {
                        engineProcess.Kill();
                    });

                    taskResult = await taskSource.Task;
                }
                finally
                {
                    // Reached after the engine process has exited, or when it failed to start or
                    // the pipe failed.
                    registration.Dispose();
                    engineProcess.Dispose();
                    pipeServer.Stop();
                }

                BaseLogEx.AddInfo("[END] Engine.Invoke - {0}, {1}", pipeId, command);
                
                return taskResult;
            }, ct);
        }

    }

}
