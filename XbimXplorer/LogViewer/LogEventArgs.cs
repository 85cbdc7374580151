/*
 * Event arguments carrying a batch of log4net events; the constructor rejects a null sequence and
 * the set cannot be replaced afterwards.
 */
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Common.Federation;
using Xbim.Ifc4.Interfaces;

namespace XbimXplorer.LogViewer
{
    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(IEnumerable<log4net.Core.LoggingEvent> loggingEvents)
        {
            if (loggingEvents == null) throw new ArgumentNullException("loggingEvents");
            LoggingEvents = loggingEvents;
        }

        public IEnumerable<log4net.Core.LoggingEvent> LoggingEvents { get; private set; }
    }
}
