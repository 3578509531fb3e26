using System;
using System.Diagnostics.Tracing;

using static TorvaNia.Infrastructure.Logging.StorageEventListener;

namespace Eldatix.TorvaNia.ImportExport.CrossCutting
{
    /// <summary>
    /// Events of the import/export of entities. One instance per process, registered with the log
    /// listener when first used.
    /// </summary>
    public sealed class ImportExportEventSource : EventSource
    {
        private static readonly Lazy<ImportExportEventSource> Instance = new Lazy<ImportExportEventSource>(() => new ImportExportEventSource(), true);

        private ImportExportEventSource()
            : base("TorvaNia-ImportExport-Events")
        {
            LogListener.RegisterEvents(this);
        }

        public static ImportExportEventSource Log => Instance.Value;

        protected override void Dispose(bool disposing)
        {
        }

        [Event(1, Message = "{0}/{1}: Import failed during service action: {2}", Level = EventLevel.Error)]
        public void ImportFailedDuringServiceAction(int customerId, string entity, string exception)
        {
            WriteEvent(1, customerId, entity, exception);
        }

        [NonEvent]
        public void ImportFailedDuringServiceAction(int customerId, string entity, Exception exception)
        {
            ImportFailedDuringServiceAction(customerId, entity, exception?.ToString());
        }
    }
}
