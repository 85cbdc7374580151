/*
 * Writes a text log file that starts with a banner, can put a context header before each entry,
 * and rotates by size, echoing entries to the console and reporting its own failures to the
 * Windows event log. A Log is built with its settings, then Intialize opens the file and writes
 * the banner. Add filters and formats each entry and writes it under the lock; when RotateSize has
 * copied a full file aside, Add calls Intialize again with restart. The typed helpers all go
 * through Add, and Unitialize or Dispose closes the writer, leaving _file null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

using Zalvavio.Core.Extensions;

namespace Zalvavio.Core.Diagnostics {
    public class Log : IDisposable {
        /// <summary>
        /// Used only when the one-argument constructor receives a null path.
        /// </summary>
        private static string _defaultFilePath = ZalvavioEnvironment.BasePath + "\\" + ZalvavioEnvironment.ProcessName + ".log";

        /// <summary>
        /// Null while closed, which Intialize requires and Add, the helpers and Unitialize check.
        /// RotateSize and a failed Intialize also set it to null.
        /// </summary>
        private StreamWriter _file = null;

        private string _fileFullPath;
        private string _appVendor;
        private string _appName;
        private string _appVersion;
        private string _appMode;

        private bool _logContextHeader;
        private int _rotateSizeBytes;

        /// <summary>
        /// GetContextHeader compares this with the current time to decide whether to write a
        /// date-change marker.
        /// </summary>
        private DateTime _lastEntryTime;
        private LogLevel _level;
        /// <summary>
        /// Called by Add with data and args by reference before formatting, so it can rewrite both;
        /// null skips filtering.
        /// </summary>
        private LogFilterArgs _filterArgs;

        /// <summary>
        /// Guards opening, writing, rotating and closing _file.
        /// </summary>
        private object _lockId = new object();

        //----------------------------------------------------------------- Properties
        public string FileFullPath
        {
            get { return _fileFullPath; }
        }
        public LogLevel Level
        {
            get { return _level; }
            set { _level = value;  }
        }

        //----------------------------------------------------------------- Constructors
        public Log(string fileFullPath) : this(fileFullPath ?? _defaultFilePath, true, ZalvavioEnvironment.Vendor, ZalvavioEnvironment.AppName, ZalvavioEnvironment.AppVersion, ZalvavioEnvironment.AppMode, ZalvavioEnvironment.LogMaxSizeMb, ZalvavioEnvironment.LogLevel) { }
        public Log(string fileFullPath, bool logContextHeader, string appVendor, string appName, string appVersion, string appMode, int rotateSizeMb, LogLevel level)
        {
            _fileFullPath = fileFullPath;
            _logContextHeader = logContextHeader;
            _appVendor = appVendor;
            _appName = appName;
            _appVersion = appVersion;
            _appMode = appMode;
            // The size is given in megabytes and kept in bytes. For example, 5 gives 5 * 1024 *
            // 1024 = 5242880. Zero or negative gives -1, which turns rotation off.
            _rotateSizeBytes = rotateSizeMb > 0 ? rotateSizeMb * 1024 * 1024 : -1;
            _level = level;
        }

        //----------------------------------------------------------------- Core
        public Result Intialize(bool restart, string fileFullPath = null, LogFilterArgs filterArgs = null)
        {
            Result r = new Result();

            // Already open gives InvalidArgument, so reopening after rotation works only because
            // RotateSize nulls _file first.
            if (_file != null)
                return r.SetError(ErrorCode.InvalidArgument);

            if (!string.IsNullOrEmpty(fileFullPath))
                _fileFullPath = fileFullPath;

            _filterArgs = filterArgs;

            lock (_lockId)
            {
                try
                {
                    // With Create the file is truncated. With Append the stream starts at the end,
                    // so a position above zero means earlier content, which is then followed by
                    // two blank lines.
                    var mode = !restart ? FileMode.Append : FileMode.Create;
                    // FileShare.ReadWrite lets other readers and writers open the file while this
                    // writer holds it.
                    _file = new StreamWriter(File.Open(_fileFullPath, mode, FileAccess.Write, FileShare.ReadWrite));

                    if (_file.BaseStream.Position > 0)
                        _file.Write("\r\n\r\n");

                    _lastEntryTime = DateTime.Now;
                    // The timestamp prints as day/month/year then
                    // hours:minutes:seconds:ten-thousandths, with the colons escaped inside the
                    // format.
                    var startLogDetails = string.Format("[STARTED] {0:dd/MM/yyyy HH\\:mm\\:ss\\:ffff} - Log Level {10}\r\n" +
                                                        "{1} {2} {3} {4} - .Net Framework {5} - {6}\r\n" +
                                                        "{1} {2} Location: \"{7}\" - {8} - {9}\r\n",
                        _lastEntryTime, _appVendor, _appName, _appMode, _appVersion, Environment.Version, Environment.OSVersion,
                        Environment.CurrentDirectory, Environment.MachineName, Environment.UserName, _level.ToString());


                    _file.Write(startLogDetails);
                    _file.Flush();

                    Console.WriteLine("Log: " + _fileFullPath);
                }
                catch (Exception e)
                {
                    AddSystemCriticalEvent(e);
                    // Clearing the field lets a later Intialize call pass the open-file check.
                    _file = null;

                    return r.SetError(ErrorCode.InitializeLog, null, e.ToString(), e.HelpLink);
                }
            }

            return r.SetSuccess(this);
        }

        public bool Unitialize()
        {
            // A second call, such as a repeated Dispose, returns false without touching the file.
            if (_file == null)
                return false;

            lock (_lockId)
            {
                try
                {
                    _file.Close();
                    _file = null;
                }
                catch (Exception e)
                {
                    AddSystemCriticalEvent(e);
                    return false;
                }
            }

            return true;
        }

        public bool Add(LogLevel level, string data, params object[] args)
        {
            // Entries whose level compares greater than the configured level are dropped before
            // any formatting or console output.
            if (level > _level)
                return false;

            if (string.IsNullOrEmpty(data))
                return false;

            _filterArgs?.Invoke(ref data, ref args);            
            // data is a composite format string, so literal braces in it must be doubled when args
            // are used.
            data = string.Format(data, args);
            // The console gets the entry even when the file is closed.
            Console.WriteLine(data);

            if (_file == null)
            {
                AddSystemCriticalEvent(new Exception("Invalid log file handle"));

                return false;
            }

            bool rotate = false;
            lock (_lockId)
            {
                try
                {
                    // Each entry starts with a line break rather than ending with one, which
                    // follows on from the banner's closing line.
                    _file.WriteLine();

                    if (_logContextHeader)
                        _file.Write(GetContextHeader(level));

                    _file.Write(data);
                    _file.Flush();

                    // Checked after Flush so the stream length includes this entry.
                    rotate = RotateSize();
                }
                catch (Exception e)
                {
                    AddSystemCriticalEvent(e);
                    return false;
                }
            }

            // Runs after the lock is released. Restart truncates the file that was just copied and
            // keeps the current filter.
            if (rotate) Intialize(true, null, _filterArgs);

            return true;
        }

        public bool AddResult(string calee, Result result, string extraData = null)
        {          
            // With the configured level at or below Error, successful results are not logged.
            if (_level <= LogLevel.Error && result.Success)
                return false;

            LogLevel level = result.Success ? LogLevel.Info : LogLevel.Warning;
            var json = result.ToJson();
            // The separator goes in only when extra text follows; null extraData formats as an
            // empty string.
            if (!string.IsNullOrEmpty(extraData))
                json += " - ";

            return Add(level, "[RESULT] {0} - {1}{2}", calee, json, extraData);
        }

        public void AddWarning(string data, params object[] args)
        {
            // With the context header on, a warning shows both the header's #WARNING and this
            // prefix.
            if (_file != null)
                Add(LogLevel.Warning, "[#WARNING] - " + data, args);
        }

        public void AddInfo(string data, params object[] args)
        {
            if (_file != null)
                Add(LogLevel.Info, data, args);
        }

        public void AddError(Exception error)
        {
            // The event log entry is written even when the file is closed.
            AddSystemCriticalEvent(error);

            if (_file != null)
                Add(LogLevel.Error, "{0}", error.ToString());
        }

        //----------------------------------------------------------------- Auxiliares

        private string GetContextHeader(LogLevel level)
        {
            string header = "";
            var threadId = Thread.CurrentThread.ManagedThreadId;

            var lastEntry = _lastEntryTime;
            _lastEntryTime = DateTime.Now;

            // Only the day-of-month is compared. The marker uses the general date/time format.
            if (lastEntry.Day != _lastEntryTime.Day)
                header += string.Format("\r\n[DATE-CHANGE] {0:G}\r\n", _lastEntryTime);

            // For example, thread 10 at 14:07:09.1234 gives "000A 14:07:09:1234 - ".
            header += string.Format("{0:X4} {1:HH\\:mm\\:ss\\:ffff} - ", threadId, _lastEntryTime);

            switch (level)
            {
                case LogLevel.Error:
                    header += "#ERROR ";
                    break;

                case LogLevel.Warning:
                    header += "#WARNING ";
                    break;

                default:
                    break;
            }

            return header;
        }

        private bool RotateSize()
        {
            if (_rotateSizeBytes <= 0)
                return false;

            // For example, a 5 MB limit rotates once the file reaches 5242880 bytes.
            if (_file.BaseStream.Length < _rotateSizeBytes)
                return false;

            // Closing and nulling the writer lets Intialize reopen the file afterwards.
            _file.Close();
            _file = null;

            var directory = Path.GetDirectoryName(_fileFullPath) + Path.DirectorySeparatorChar;
            var fileName = Path.GetFileNameWithoutExtension(_fileFullPath);
            var extension = Path.GetExtension(_fileFullPath);
            // The copy is named from the base name, this month.day.year and hour.minute.second
            // suffix, and the original extension.
            var dated = DateTime.Now.ToString(" - MM.dd.yyyy - HH.mm.ss");
            var newFullPath = directory + fileName + dated + extension;

            // Overwrite is on, so a second rotation within the same second replaces the earlier
            // copy.
            File.Copy(_fileFullPath, newFullPath, true);

            return true;
        }

        private bool AddSystemCriticalEvent(Exception error)
        {
            try
            {
                // The vendor name serves as the event source and is created under the Application
                // log when missing; any failure returns false and skips the console echo.
                if (!EventLog.SourceExists(_appVendor))
                    EventLog.CreateEventSource(_appVendor, "Application");

                EventLog.WriteEntry(_appVendor, error.ToString(), EventLogEntryType.Error);
            }
            catch
            {
                return false;
            }
            Console.WriteLine(error.ToString());

            return true;
        }

        #region IDisposable Support
        /// <summary>
        /// Only the managed path closes the file, and the class shows no finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Unitialize();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
