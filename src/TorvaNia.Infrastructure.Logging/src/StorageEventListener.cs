/*
 * Writes logged events to Azure table storage in the background. Events from registered sources
 * and plain core messages are timestamped and pushed into a StorageQueue under _sync. A one-shot
 * timer fires every five seconds and drains the queue under _flushSync; each event becomes one or
 * more LogsTableEntity rows, and the rows are inserted through TableLogClient in batches. Nothing
 * is registered or queued while the table connection string is blank. When an insert fails, the
 * buffered rows are written again as critical rows that carry the exception text.
 */
using Microsoft.WindowsAzure.Storage;
using Eldatix.TorvaNia.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace TorvaNia.Infrastructure.Logging
{
    /// <summary>
    /// Azure table storage event listener
    /// </summary>
    public class StorageEventListener : EventListener
    {
        /// <summary>
        /// Thread-safe lazy singleton; LogListener throws ObjectDisposedException once this
        /// instance has been disposed.
        /// </summary>
        private static readonly Lazy<StorageEventListener> Instance = new Lazy<StorageEventListener>(() => { return new StorageEventListener(); }, true);

        private static readonly Lazy<string> LazyName = new Lazy<string>(GetWorkerInstanceName, true);

        /// <summary>
        /// This is the byte limit passed to StringSplitter.Split, so a longer message is stored as
        /// several numbered rows.
        /// </summary>
        private const int TableFieldMaxSize = 65536;
        /// <summary>
        /// Milliseconds before the timer fires. The timer is set with period -1 and re-armed after
        /// each run, so timer runs never overlap.
        /// </summary>
        private const int TimerDueTime = 5000;

        private bool _isDisposed;

        private TableLogClient _client;

        private Timer _timer;
        private StorageQueue _queue;
        /// <summary>
        /// _sync guards enqueuing, registration and lazy client creation. _flushSync stops timer
        /// runs and Flush from draining the queue at the same time.
        /// </summary>
        private readonly object _sync = new object();
        private readonly object _flushSync = new object();
        /// <summary>
        /// These are the rows waiting to be inserted. They are only touched inside TimerCallback,
        /// which holds _flushSync.
        /// </summary>
        private List<LogsTableEntity> _tableEntities;

        /// <summary>
        /// Singleton listener thread
        /// </summary>
        public static StorageEventListener LogListener
        {
            get
            {
                Instance.Value.CheckDisposed();
                return Instance.Value;
            }
        }

        /// <summary>
        /// Full role name with slot indicator
        /// </summary>
        static string Name
        {
            get
            {
                return LazyName.Value;
            }
        }

        /// <summary>
        /// Builds the name from machine, slot and instance: "HOST", "prod" and "0" give "HOST
        /// (prod@0)". If slot or instance is null, only the machine name is used.
        /// </summary>
        private static string GetWorkerInstanceName()
        {
            string name = ApplicationConfiguration.GetMachineName();
            string slot = ApplicationConfiguration.GetSlotName();
            string instance = ApplicationConfiguration.GetInstanceName();

            string formattedName = name;

            if (slot != null && instance != null)
            {
                formattedName += " (" + slot + "@" + instance + ")";
            }

            return formattedName;
        }

        /// <summary>
        /// Default ctor creates the queue
        /// </summary>
        public StorageEventListener()
        {
            _queue = new StorageQueue();
            _tableEntities = new List<LogsTableEntity>();
        }

        /// <summary>
        /// Flushes remaining queue and releases resources.
        /// </summary>
        public override void Dispose()
        {
            // Flush runs first, so queued events are written before the timer is disposed. The
            // finally marks the listener disposed even if flushing throws. A second Dispose throws
            // ObjectDisposedException from Flush's check.
            try
            {
                Flush();

                _timer?.Dispose();

                base.Dispose();
            }
            finally
            {
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Partition prefix of the table storage partition key, combined with the hour
        /// </summary>
        public string Partition { get; set; }

        /// <summary>
        /// Registers the given eventsource to write to table storage.
        /// <see cref="EventListener.EnableEvents"/>. Logs events of all levels.
        /// </summary>
        /// <param name="eventSource"><see cref="EventSource"/></param>
        public void RegisterEvents(EventSource eventSource)
        {
            CheckDisposed();

            lock (_sync)
            {
                try
                {
                    // This message is written before the enabled check, so it appears even when
                    // registration is skipped.
                    TableLogEventSource.Log.Info("Registering '" + eventSource.Name + "' to log table listener.");
                    // With no connection string the source is never enabled, so its events never
                    // reach the queue.
                    if (!IsEnabled)
                    {
                        return;
                    }

                    // The timer is created once, by the first successful registration, and later
                    // sources share it.
                    if (_timer == null)
                    {
                        _timer = new Timer(TimerCallback);
                        _timer.Change(TimerDueTime, -1);
                    }
                    EnableEvents(eventSource, EventLevel.LogAlways);
                    TableLogEventSource.Log.Info("'" + eventSource.Name + "' registered to log table listener.");
                }
                catch (Exception ex)
                {
                    // Registration failures are only reported through TableLogEventSource; they
                    // never reach the caller.
                    TableLogEventSource.Log.Failure(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Flush remaining logs synchronously
        /// </summary>
        public void Flush()
        {
            CheckDisposed();

            // Runs the timer work on the caller's thread, but only when logging is enabled and
            // some source has been registered; otherwise Flush does nothing.
            if (IsEnabled && _timer != null)
            {
                TimerCallback(null);
            }
        }

        /// <summary>
        /// Core listener writer, since core logger don't have ETW support
        /// </summary>
        public void OnCoreEventWritten(EventLevel level, string message)
        {
            // Blank messages are dropped. The rest carry no payload and are stored under the
            // source name CoreHttpSysListener.
            if (!IsEnabled || string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            lock (_sync)
            {
                _queue.Enqueue(level, message, "CoreHttpSysListener");
            }
        }

        #region EventListener

        /// <summary>
        /// Occurs when event is created. We register each event to use the instance
        /// </summary>

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
            // Only the source with this exact name is registered automatically; other sources must
            // call RegisterEvents themselves.
            if (eventSource.Name == "Eldatix-CD-Manager")
            {
                RegisterEvents(eventSource);
            }

            base.OnEventSourceCreated(eventSource);
        }

        /// <summary>
        /// Occurs when event is writing to EventSource. We push the message to temporary queue
        /// </summary>
        /// <param name="eventArgs">Event written</param>
        protected override void OnEventWritten(EventWrittenEventArgs eventArgs)
        {
            // The lock serializes StorageQueue's timestamp generation, which reads and updates its
            // last tick without synchronization. This gives each event a later tick than the one
            // before.
            lock (_sync)
            {
                base.OnEventWritten(eventArgs);

                _queue.Enqueue(eventArgs);
            }
        }

        #endregion

        /// <summary>
        /// Inserts new entities to table storage.
        /// </summary>
        /// <param name="x">Callback dummy</param>
        private void TimerCallback(object x)
        {
            EventEntity entity = null;
            // Monitor.Enter sits before the try, so the finally only releases a lock that was
            // actually taken.
            Monitor.Enter(_flushSync);
            try
            {
                // Rows left by a failed run (the exception rows added below) are inserted first
                // and the run ends there; the queue is drained on the next run.
                if (_tableEntities.Count > 0)
                {
                    InsertTableLogsToStorage();
                    return;
                }

                entity = _queue.Dequeue();

                while (entity != null)
                {
                    ConvertEventToTableLogs(ref entity);

                    entity = _queue.Dequeue();

                    // Rows are inserted once the buffer passes 50 or the queue is empty. For
                    // example, with 120 single-row events, inserts happen at 51 rows, at 102, and
                    // for the last 18 when the queue runs dry.
                    if (_tableEntities.Count > 50 || entity == null)
                    {
                        InsertTableLogsToStorage();
                    }
                }
            }
            catch (Exception ex)
            {
                // ignore exceptions, if logging fails, write notice
                try
                {
                    // Each buffered row is replaced by a critical row that holds the exception
                    // text, the row's index and its original message.
                    int index = 0;
                    foreach (var entities in _tableEntities)
                    {
                        TableClient.Insert(LogItemsFromException(ex, entities, index++));
                    }
                    _tableEntities.Clear();
                }
                catch (Exception exc)
                {
                    // If that also fails, the buffer keeps only rows describing the second
                    // exception, and the next run inserts them through the early branch above.
                    _tableEntities.Clear();
                    _tableEntities.AddRange(LogItemsFromException(exc));
                }
            }
            finally
            {
                Monitor.Exit(_flushSync);
                try
                {
                    // Re-arms the one-shot timer after every run, including runs started by Flush.
                    // After Dispose the timer throws ObjectDisposedException, which is ignored.
                    _timer.Change(TimerDueTime, -1);
                }
                catch (ObjectDisposedException)
                {
                    // The timer was disposed by Dispose; there is nothing to re-arm.
                }
            }
        }

        /// <summary>
        /// If Insert throws, the buffer is not cleared, and TimerCallback's catch turns those rows
        /// into exception rows.
        /// </summary>
        private void InsertTableLogsToStorage()
        {
            TableClient.Insert(_tableEntities.ToArray());
            _tableEntities.Clear();
        }

        /// <summary>
        /// WARNING!
        /// Making synchronous calls to Storage tables here (and everywhere)
        /// Since we run in console mode, the core run-time will not wait for remaining
        /// async operations to complete if the process is killed
        /// </summary>
        private void ConvertEventToTableLogs(ref EventEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            // A blank message yields null, and the event is dropped.
            var tableEvents = GetTableEvents(entity);
            if (tableEvents != null && tableEvents.Count() > 0)
            {
                _tableEntities.AddRange(tableEvents);
            }
            entity = null;
        }

        private LogsTableEntity[] GetTableEvents(EventEntity eventEntity)
        {
            string message = GetMessage(eventEntity);
            if (String.IsNullOrWhiteSpace(message))
            {
                return null;
            }

            return GetTableSplittedEntities(message, eventEntity.EventSource.Name, eventEntity.Level, eventEntity.Timestamp);
        }

        private LogsTableEntity[] GetTableSplittedEntities(string message, string eventSourceName, EventLevel eventLevel, DateTimeOffset timestamp)
        {
            // Chunks of one message share the timestamp, severity and source, and each chunk gets
            // its own row key.
            var messages = StringSplitter.Split(message, TableFieldMaxSize);

            // For example, "TorvaNia-ModuleHost" is stored as "ModuleHost".
            string source = eventSourceName.Replace("TorvaNia-", string.Empty);

            return messages.Select(x =>
            {
                return new LogsTableEntity()
                {
                    RowKey = GetRowKey(timestamp),
                    PartitionKey = GetPartitionKey(timestamp),
                    Timestamp = timestamp,
                    Message = x,
                    EventSource = source,
                    Severity = GetSeverity(eventLevel),
                    Instance = Name,
                };

            }).ToArray();
        }

        private TableLogClient TableClient
        {
            get
            {
                // Created on first use under _sync, so the connection string is parsed only once
                // per listener.
                lock (_sync)
                {
                    if (_client == null)
                    {
                        _client = new TableLogClient();
                    }
                    return _client;
                }
            }
        }

        private string GetMessage(EventEntity eventArgs)
        {
            if (eventArgs.Payload == null || eventArgs.Payload.Count() == 0)
            {
                return eventArgs.Message;
            }
            else
            {
                return FormatEventMessage(eventArgs);
            }
        }

        private string FormatEventMessage(EventEntity entity)
        {
            // There are three cases. A blank template gives the payload joined by semicolons, e.g.
            // "1;2". A template with no {digit} placeholder, such as "Done", gives "Done 1;2".
            // Otherwise the template is filled: "Assembly {0} version {1}" with A, 1.0 and a time
            // gives "Assembly A version 1.0", and extra values are ignored.
            if (String.IsNullOrWhiteSpace(entity.Message))
            {
                return String.Join(";", entity.Payload.ToArray());
            }
            else if (!Regex.IsMatch(entity.Message, @"({\d})"))
            {
                return $"{entity.Message} {String.Join(";", entity.Payload.ToArray())}";
            }
            else
            {
                // A placeholder index beyond the payload count makes String.Format throw, and that
                // exception reaches TimerCallback's catch.
                return String.Format(entity.Message, entity.Payload.ToArray());
            }
        }

        private string GetSeverity(EventLevel eventLevel)
        {
            switch (eventLevel)
            {
                // Informational is stored as "Info"; every other level uses its enum name, such as
                // "Error" or "LogAlways".
                case EventLevel.Informational:
                    return "Info";
                default:
                    return eventLevel.ToString();
            }
        }

        private string GetRowKey(DateTimeOffset timestamp)
        {
            // The key is the tick count followed by a new Guid, so rows with the same timestamp,
            // such as split chunks, still get distinct keys.
            return string.Format("{0}-{1}", timestamp.Ticks, Guid.NewGuid());
        }

        private string GetPartitionKey(DateTimeOffset timestamp)
        {
            // Falls back to a fixed marker when Partition is not set; Partition "Api" at 09:xx
            // gives "Api-09". The hour comes from the timestamp's own offset, which is UTC for
            // queue timestamps.
            string c = string.IsNullOrWhiteSpace(Partition) ? "<NotConfiguredPartition>" : Partition;
            return $"{c}-{timestamp.Hour.ToString().PadLeft(2, '0')}";
        }

        private bool IsEnabled
        {
            get { return !string.IsNullOrWhiteSpace(LoggingSettings.Instance.TableLogsConnectionString); }
        }

        private LogsTableEntity[] LogItemsFromException(Exception ex, LogsTableEntity failedEntity = null, int? index = null)
        {
            string data = ex.ToString();
            if(failedEntity != null)
            {
                data = $"{data}{Environment.NewLine}------------{index}: failed entity message------------{Environment.NewLine}{failedEntity?.Message}";
            }

            // These rows are stored as critical under the source StorageEventListener, using the
            // current UTC time rather than the failed row's time.
            return GetTableSplittedEntities(data, "StorageEventListener", EventLevel.Critical, DateTimeOffset.UtcNow);
        }

        /// <summary>
        /// Inlined to avoid the methodcall overhead for the elided API.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void CheckDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("StorageEventListener");
            }
        }
    }
}
