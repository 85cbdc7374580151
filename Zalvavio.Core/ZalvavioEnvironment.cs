using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;

namespace Zalvavio.Core
{
    /// <summary>
    /// Log levels; a lower value is more severe.
    /// </summary>
    public enum LogLevel { Error = 0, Warning = 1, Info = 2, Debug = 3 }

    public delegate void LogFilterArgs(ref string data, ref object[] args);

    /// <summary>
    /// Facts about the running process that the log header and paths use.
    /// </summary>
    public static class ZalvavioEnvironment
    {
        private static readonly Assembly _entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        public static string ProcessName => Path.GetFileName(_entry.Location);
        public static string BasePath => Path.GetDirectoryName(_entry.Location);
        public static string Vendor => "Zalvavio";
        public static string AppName => _entry.GetName().Name;
        public static string AppVersion => _entry.GetName().Version.ToString();
        public static string AppMode => Debugger.IsAttached ? "Debug" : "Release";
        public static int LogMaxSizeMb => 5;
        public static LogLevel LogLevel => LogLevel.Debug;
    }

    public static class Util
    {
        /// <summary>
        /// Runs the action once after the given delay, on the caller's synchronization context
        /// when it has one (a UI thread), else on a pool thread.
        /// </summary>
        public static void Timeout(Action action, int milliseconds)
        {
            var context = SynchronizationContext.Current;
            System.Threading.Tasks.Task.Delay(milliseconds).ContinueWith(_ =>
            {
                if (context != null) context.Post(s => action(), null);
                else action();
            });
        }
    }

    public static class JsonEx
    {
        public static JsonSerializerSettings Settings { get; } = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
    }
}

namespace Zalvavio.Core.Extensions
{
    public static class ResultExtensions
    {
        public static string ToJson(this Result result) => JsonConvert.SerializeObject(result, JsonEx.Settings);
    }
}

namespace Zalvavio.Profiling.Desktop
{
    public class HighPrecisionTimer
    {
        private readonly long _start = CurrentTicks();

        public static long CurrentTicks() => Stopwatch.GetTimestamp();

        public double ElapsedSeconds => (CurrentTicks() - _start) / (double)Stopwatch.Frequency;
    }
}
