/*
 * Static front over one shared Log instance. Results, warnings, debug text and exceptions are each
 * written at a set level, after a header with thread id and time is prepended. Intialize and
 * FileFullPath pass straight through to that instance.
 */
using Zalvavio.Core;
using Zalvavio.Core.Diagnostics;
using Zalvavio.Core.Extensions;
using System;
using System.Threading;

namespace Zalvavio.Bim
{
    public static class BaseLogEx
    {
        public static Result Intialize(bool restart, string fileFullPath = null, LogFilterArgs filterArgs = null)
        {
            return log.Intialize(restart, fileFullPath, filterArgs);
        }

        public static string FileFullPath
        {
            get { return log.FileFullPath; }
        }

        /// <summary>
        /// Built from environment settings when the class is first used.
        /// </summary>
        static readonly Log log = new Log(null, false, ZalvavioEnvironment.Vendor, ZalvavioEnvironment.AppName, ZalvavioEnvironment.AppVersion, ZalvavioEnvironment.AppMode, ZalvavioEnvironment.LogMaxSizeMb, ZalvavioEnvironment.LogLevel);

        public static bool AddResult(string calee, Result result, string extraData = null)
        {
            // A successful result is written at Info and a failed one at Error.
            var logLevel = result.Success ? LogLevel.Info : LogLevel.Error;
            var resultText = result.ToJson();
            if (!string.IsNullOrEmpty(extraData))
            {
                // The separator is added only when extra data is present. For example, with extra
                // data "id 3" the entry ends "{json} - id 3", and without it the entry ends right
                // after the JSON.
                resultText += " - ";
            }

            return log.Add(logLevel, AddContextHeader("[RESULT] {0} - {1}{2}"), calee, resultText, extraData);
        }

        public static void AddWarning(string data, params object[] args)
        {
            log.Add(LogLevel.Warning, AddContextHeader("[#WARNING] - " + data), args);
        }

        public static void AddInfo(string data, params object[] args)
        {
            // Written at Debug level, not Info.
            log.Add(LogLevel.Debug, AddContextHeader(data), args);
        }

        public static void AddError(Exception error)
        {
            log.Add(LogLevel.Error, AddContextHeader("{0}"), error.ToString());
        }

        private static string AddContextHeader(string msg)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            // Thread id 10 prints as 000A, followed by local time down to ten-thousandths of a
            // second. The message is inserted as an argument, so its own placeholders survive for
            // log.Add to fill.
            return string.Format("{0:X4} {1:HH\\:mm\\:ss\\:ffff} - {2}", threadId, DateTime.Now, msg);
        }
    }
}
