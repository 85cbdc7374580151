/*
 * Runs BimEngine against the BIMEngine.exe in the test output folder, with the sample IFC file and
 * a log folder unique to each test instance that Dispose deletes. Reports records progress reports
 * in arrival order and signals Finished. One test checks a successful call's result shape and the
 * order of its stages. One cancels at Ready and expects InvokeFail with only Ready and Finished
 * reported. One starts a missing executable, expects an exception, and then checks that the pipe
 * named in the log stops answering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using Zalvavio.Bim;
using Zalvavio.Core;

namespace Zalvavio.Tests
{
    /// <summary>
    /// Zalvavio.Bim's BimEngine driving the BIMEngine stand-in over the Atlas pipe. FrontletData.FromJson needs
    /// Point3D (PresentationCore), which Mono lacks, so the engine's JSON is read with JArray here.
    /// </summary>
    public class BimEngineTests : IDisposable
    {
        static readonly string Engine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BIMEngine.exe");
        static readonly string SampleIfc = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.ifc");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes its logs into its own
        /// folder.
        /// </summary>
        readonly string _logFolder = Path.Combine(Path.GetTempPath(), "zengine-" + Guid.NewGuid().ToString("N"));

        public void Dispose() { if (Directory.Exists(_logFolder)) Directory.Delete(_logFolder, true); }

        /// <summary>Keeps the reports in order as they come (Progress&lt;T&gt; would post them).</summary>
        class Reports : IProgress<BimEngineProgress>
        {
            public readonly List<BimEngineProgress> Items = new List<BimEngineProgress>();
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();
            public Action<BimEngineProgress> OnReport;
            /// <summary>
            /// The lock guards Items because reports can arrive on another thread. OnReport runs
            /// before Finished is set, so a handler that waits on Finished blocks until a later
            /// report sets it.
            /// </summary>
            public void Report(BimEngineProgress report)
            {
                lock (Items) Items.Add(report);
                OnReport?.Invoke(report);
                if (report.Type == BimEngineProgressType.Finished) Finished.Set();
            }
        }

        [Fact]
        public async Task GetFrontletDataAnswersWithTheSampleFrontletsAndReportsEachStage()
        {
            var reports = new Reports();
            Result result = await new BimEngine(Engine, false).InvokeWorkerAsync(CancellationToken.None, reports, "GetFrontletData", SampleIfc, _logFolder);

            Assert.True(result.Success);
            // The result data is three items: a true flag, the frontlets as a JSON string, and a
            // double.
            var data = (object[])result.Data;
            Assert.Equal(true, data[0]);
            Assert.IsType<double>(data[2]);
            JArray frontlets = JArray.Parse((string)data[1]);
            Assert.Equal(4, frontlets[0]["geometry"].Count());
            Assert.True(File.Exists(Path.Combine(_logFolder, "BIMEngine.log")));
            // Each of the two stages is bracketed by StepStart and StepFinish, between Ready and
            // Finished.
            Assert.Equal(new[] { BimEngineProgressType.Ready, BimEngineProgressType.StepStart, BimEngineProgressType.StepFinish,
                BimEngineProgressType.StepStart, BimEngineProgressType.StepFinish, BimEngineProgressType.Finished }, reports.Items.Select(r => r.Type).ToArray());
        }

        [Fact]
        public async Task ACancelledTokenKillsTheEngineAndTheCallFailsWithInvokeFail()
        {
            var cancel = new CancellationTokenSource();
            var reports = new Reports();
            // Cancelled while the engine waits for its work; the reply is held until the engine is gone.
            reports.OnReport = r => { if (r.Type == BimEngineProgressType.Ready) { cancel.Cancel(); reports.Finished.Wait(10000); } };
            Result result = await new BimEngine(Engine, false).InvokeWorkerAsync(cancel.Token, reports, "GetFrontletData", SampleIfc, _logFolder);

            Assert.Equal(ErrorCode.InvokeFail, result.Error.Code);
            // A cancelled call must still report Finished, and that report carries the same
            // InvokeFail error as the returned result.
            Assert.True(reports.Finished.Wait(10000));
            Assert.Equal(new[] { BimEngineProgressType.Ready, BimEngineProgressType.Finished }, reports.Items.Select(r => r.Type).ToArray());
            Assert.Equal(ErrorCode.InvokeFail, reports.Items.Last().Result.Error.Code);
        }

        [Fact]
        public async Task AnEngineThatCannotStartFailsTheCallAndStopsItsPipeServer()
        {
            // The log names each call's pipe; the first Intialize of the run picks the file.
            BaseLogEx.Intialize(true, _logFolder + ".log");
            // A null progress is passed here; any exception type counts as the expected failure.
            await Assert.ThrowsAnyAsync<Exception>(() => new BimEngine(Path.Combine(_logFolder, "missing.exe"), false).InvokeWorkerAsync(CancellationToken.None, null, "GetFrontletData", SampleIfc, _logFolder));

            string text;
            using (var reader = new StreamReader(new FileStream(BaseLogEx.FileFullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) text = reader.ReadToEnd();
            // The log file can hold entries from earlier calls in the run, so the last match is
            // the pipe of this call.
            string pipeId = Regex.Matches(text, @"\[START\] Engine\.Invoke - (metropolis-p-\d+)").Cast<Match>().Last().Groups[1].Value;
            // The server's own thread may still be closing the pipe; within a few seconds nothing answers on it.
            for (DateTime deadline = DateTime.Now.AddSeconds(5); ; Thread.Sleep(100))
                using (var client = new NamedPipeClientStream(".", pipeId, PipeDirection.InOut))
                {
                    // A connect timeout means nothing is listening, and the test passes. A
                    // successful connect retries every 100 ms until the five-second deadline fails
                    // the assertion.
                    try { client.Connect(500); } catch (TimeoutException) { break; }
                    Assert.True(DateTime.Now < deadline, "the pipe server still answers");
                }
        }
    }
}
