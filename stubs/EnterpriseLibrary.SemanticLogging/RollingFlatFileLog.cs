// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    public static class RollingFlatFileLog
    {
        /// <summary>
        /// Writes each event to fileName through the formatter. The file is archived (renamed with
        /// the timestamp pattern) when it would grow past rollSizeKB kilobytes or when the roll
        /// interval has passed; at most maxArchivedFiles archives are kept (0 keeps all).
        /// Disposing the result, or the listener, flushes and closes the file.
        /// </summary>
        public static IDisposable LogToRollingFlatFile(this IObservable<EventEntry> eventStream, string fileName,
            int rollSizeKB, string timestampPattern, RollFileExistsBehavior rollFileExistsBehavior,
            RollInterval rollInterval, IEventTextFormatter formatter, int maxArchivedFiles = 0, bool isAsync = false)
        {
            if (eventStream == null) throw new ArgumentNullException(nameof(eventStream));

            var sink = new RollingFlatFileSink(fileName, rollSizeKB, timestampPattern, rollFileExistsBehavior,
                rollInterval, maxArchivedFiles, formatter, isAsync);
            return new Subscription(eventStream.Subscribe(sink), sink);
        }

        private sealed class Subscription : IDisposable
        {
            private readonly IDisposable _subscription;
            private readonly RollingFlatFileSink _sink;

            public Subscription(IDisposable subscription, RollingFlatFileSink sink)
            {
                _subscription = subscription;
                _sink = sink;
            }

            public void Dispose()
            {
                _subscription.Dispose();
                _sink.OnCompleted();
            }
        }
    }
}
