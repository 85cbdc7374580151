using System;
using log4net.Appender;
using log4net.Core;

namespace XbimXplorer.LogViewer
{
    /// <summary>
    /// log4net appender that hands each logged event to the Logged subscribers.
    /// </summary>
    public class EventAppender : AppenderSkeleton
    {
        public event EventHandler<LogEventArgs> Logged;

        protected override void Append(LoggingEvent loggingEvent)
        {
            Logged?.Invoke(this, new LogEventArgs(new[] { loggingEvent }));
        }
    }
}
