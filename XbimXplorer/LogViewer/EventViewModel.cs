/*
 * Wraps a log4net LoggingEvent so a log view can show its logger, rendered message, level, short
 * time and an error text built from the exception chain.
 */
using log4net.Core;
using System.Text;

namespace XbimXplorer.LogViewer
{
    public class EventViewModel
    {
        LoggingEvent loggingEvent;

        public EventViewModel(LoggingEvent loggingEvent)
        {
            this.loggingEvent = loggingEvent;
        }

        public string Logger { get { return loggingEvent.LoggerName; } }

        public string Message { get { return loggingEvent.RenderedMessage; } }

        public string Level { get { return loggingEvent.Level.ToString(); } }

        /// <summary>
        /// Lists the message of the exception and each inner one, outermost first, then only the
        /// outermost stack trace; empty when the event has no exception.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                if (loggingEvent.ExceptionObject == null) return "";
                else
                {
                    var sbuilder = new StringBuilder();
                    var ex = loggingEvent.ExceptionObject;
                    var stackTrace = ex.StackTrace;
                    while (ex != null)
                    {
                        sbuilder.AppendLine(ex.Message);
                        ex = ex.InnerException;
                    }
                    sbuilder.AppendLine(stackTrace);
                    return sbuilder.ToString();
                }
            }
        }

        public string TimeStamp { get { return loggingEvent.TimeStamp.ToShortTimeString(); } }
    }
}
