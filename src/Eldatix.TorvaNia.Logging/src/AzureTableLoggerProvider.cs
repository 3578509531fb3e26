using Azure.Data.Tables;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Logging;

internal class AzureTableLoggerProvider : ILoggerProvider
{
    /// <summary>
    /// Per-field limit of the table store. StringSplitter measures it in UTF-16 bytes.
    /// </summary>
    private const int TableFieldMaxSize = 64 * 1024; //Field max size is 64KB
    /// <summary>
    /// Delay in milliseconds before each pass of the write loop.
    /// </summary>
    private const int TimerDueTime = 5000;

    private readonly string _partitionName;
    private readonly string _connectionString;

    private string _workerInstanceName;

    private CancellationTokenSource _processQueuedEventsCts;
    private Task _processEventsTask;

    private TableLogClient _client;

    private readonly StorageQueue _queue;
    /// <summary>
    /// Rows waiting to be written. Only the background loop reads or changes this list.
    /// </summary>
    private readonly List<LogsTableEntity> _tableEntities;

    public AzureTableLoggerProvider(string partitionName, string connectionString)
    {
        _partitionName = partitionName;
        _connectionString = connectionString;

        InitWorkerInstanceName();

        _queue = new StorageQueue();
        _tableEntities = new List<LogsTableEntity>();
    }

    public ILogger CreateLogger(string categoryName)
    {
        //Create and start the thread that does the actual queue procesing and writing to storage
        if (_processEventsTask == null && IsEnabled)
        {
            _processQueuedEventsCts = new CancellationTokenSource();
            _processEventsTask = Task.Run(async () => await ProcessQueuedEventsAsync(), _processQueuedEventsCts.Token);
        }

        return new AzureTableLogger(this, categoryName);
    }


    /// <summary>
    /// Cancelling ends the loop at its next delay or storage call. Events still queued after that
    /// are not written.
    /// </summary>
    public void Dispose()
    {
        if (_processQueuedEventsCts != null)
        {
            _processQueuedEventsCts.Cancel();
            _processQueuedEventsCts.Dispose();
            _processQueuedEventsCts = null;
        }

        if (_client != null)
        {
            _client.Dispose();
            _client = null;
        }
    }

    public StorageQueue Queue => _queue;

    public bool IsEnabled => !string.IsNullOrWhiteSpace(_connectionString);

    /// <summary>
    /// Get the worker instance name according to the different runtimes:
    /// - Azure App Service (Windows or Linux)
    /// - Azure Function App
    /// Otherwise the machine name is used.
    /// </summary>
    void InitWorkerInstanceName()
    {
        var machineName = EnvironmentEx.MachineName;
        var slotName = EnvironmentEx.SlotName;
        var instanceId = EnvironmentEx.InstanceName;

        // The suffix needs both values. For example, machine "web1", slot "staging" and instance
        // "ab12" give "web1 (staging@ab12)".
        if (slotName != null && instanceId != null)
        {
            _workerInstanceName = $"{machineName} ({slotName}@{instanceId})";
            return;
        }

        _workerInstanceName = machineName;
    }

    /// <summary>
    /// Created on first use and kept until Dispose.
    /// </summary>
    TableLogClient TableClient => _client ?? (_client = new TableLogClient(_connectionString));


    private async Task ProcessQueuedEventsAsync()
    {
        try
        {
            while (!_processQueuedEventsCts.IsCancellationRequested)
            {
                //Dequeuing is deferred for timer due time in order to enqueue events in batch
                await Task.Delay(TimerDueTime, _processQueuedEventsCts.Token);
                try
                {
                    // Rows left by a failed pass are written before anything new is dequeued. The
                    // continue skips draining on that pass.
                    if (_tableEntities.Count() > 0)
                    {
                        await InsertTableLogsToStorageAsync();
                        continue;
                    }

                    EventEntity entity = _queue.Dequeue();
                    while (entity != null)
                    {
                        while (entity != null)
                        {
                            ConvertEventToTableLogs(ref entity);
                            entity = _queue.Dequeue();

                            // The flush happens once more than 50 rows are pending. One split
                            // event can add several rows at once. The event already dequeued is
                            // carried into the next inner loop, so it is not lost.
                            if (_tableEntities.Count() > 50)
                            {
                                //Flush if number of entries has exceeded batch operation size limit
                                break;
                            }
                        }

                        // Reached when the queue is empty or the batch is full. The outer loop
                        // goes on while an event is still held.
                        await InsertTableLogsToStorageAsync();
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation goes to the outer handler, which ends the loop quietly.
                    throw;
                }
                catch (Exception ex)
                {
                    //If an operation fails, we insert an entity to Azure storage to warn what happened
                    //Try to insert operations unitarily in order to identify events too large than cannot be logged
                    try
                    {
                        // Each pending row is sent alone, wrapped with the error text. The index
                        // gives its position in the failed batch.
                        int index = 0;
                        foreach (var tableEntity in _tableEntities)
                        {
                            await TableClient.InsertAsync(LogItemsFromException(ex, tableEntity, index++), _processQueuedEventsCts.Token);
                        }
                        _tableEntities.Clear();
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex2)
                    {
                        //If, somehow even the emit of the store operation fails, the pending entities are dropped and the error is logged instead.
                        _tableEntities.Clear();

                        // These rows replace the dropped ones and are written at the start of the
                        // next pass.
                        _tableEntities.AddRange(
                            LogItemsFromException(ex2));
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
            return;
        }
        finally
        {
            // Clearing this lets a later CreateLogger call start a new loop.
            _processEventsTask = null;
        }
    }

    private async Task InsertTableLogsToStorageAsync()
    {
        await TableClient.InsertAsync(_tableEntities.ToArray(), _processQueuedEventsCts.Token);
        // Rows are cleared only after the insert finished and no cancellation was requested. On
        // failure they stay for the catch block.
        _processQueuedEventsCts.Token.ThrowIfCancellationRequested();
        _tableEntities.Clear();
    }

    private void ConvertEventToTableLogs(ref EventEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        var tableEvents = GetTableEvents(entity);
        if (tableEvents != null && tableEvents.Count() > 0)
        {
            _tableEntities.AddRange(tableEvents);
        }
        // Clears the caller's reference. The caller then dequeues the next event.
        entity = null;
    }


    LogsTableEntity[] GetTableEvents(EventEntity eventEntity)
    {
        var message = GetMessage(eventEntity);
        if (string.IsNullOrWhiteSpace(message))
        {
            //This can happen when EnableEvent is used at runtime and the EventSource raises instrumentation events targeted for the ETW infrastructure
            //In this case event.Message is null and event.Payload is an array with one empty string
            return null;
        }

        return GetTableSplittedEntities(message, eventEntity.EventSource, eventEntity.Level, eventEntity.Timestamp, eventEntity.Key);
    }

    LogsTableEntity[] GetTableSplittedEntities(string message, string eventSourceName, EventLevel eventLevel, DateTimeOffset timestamp, string key = null)
    {
        // Error rows from LogItemsFromException pass no key, so their timestamp ticks are used.
        key = key ?? timestamp.Ticks.ToString();

        //Split message if size is above the max size for event message field
        var messages = StringSplitter.Split(message, TableFieldMaxSize);

        List<LogsTableEntity> entries = new List<LogsTableEntity>();
        // Only split messages get a part number. Three chunks give "{key}-{guid}-1" to "-3". One
        // chunk gives "{key}-{guid}".
        string rowKeyFormat = messages.Length > 1 ? "{0}-{1}" : "{0}";
        for (var i = 0; i < messages.Length; i++)
        {
            entries.Add(new LogsTableEntity
            {
                RowKey = string.Format(CultureInfo.InvariantCulture, rowKeyFormat, GetRowKey(key), i + 1),
                PartitionKey = GetPartitionKey(timestamp),
                Timestamp = timestamp,
                Message = messages[i],
                EventSource = eventSourceName,
                Severity = GetSeverity(eventLevel),
                Instance = _workerInstanceName
            });
        }
        return entries.ToArray();
    }

    string GetMessage(EventEntity eventArgs)
    {
        // Without a payload, the message is stored as it is.
        if (eventArgs.Payload == null || eventArgs.Payload.Count() == 0)
        {
            return eventArgs.Message;
        }
        return FormatEventMessage(eventArgs);
    }

    string FormatEventMessage(EventEntity entity)
    {
        // With no message, the payload values are joined with ";".
        if (string.IsNullOrWhiteSpace(entity.Message))
        {
            return string.Join(";", entity.Payload.ToArray());
        }
        else if (!Regex.IsMatch(entity.Message, @"({\d})"))
        {
            //This happens for example when TPL is enabled and only the message is set in the log
            //the payload contains extra objects that are not part of the formatted message
            return entity.Message + " " + string.Join(";", entity.Payload.ToArray());
        }
        // Numbered placeholders such as "{0}" are filled from the payload.
        return string.Format(entity.Message, entity.Payload.ToArray());
    }

    string GetSeverity(EventLevel eventLevel)
    {
        // Informational is stored as "Info". Other levels keep their enum name.
        if (eventLevel == System.Diagnostics.Tracing.EventLevel.Informational)
        {
            return "Info";
        }
        return eventLevel.ToString();
    }

    string GetRowKey(string key)
    {
        //Events may have a same timestamp when recorded by different servers (yes, it happens)
        //Adding a Guid makes key unique and fix an issue with servers clocks which store events with the same timestamp and RowKey, and therefore get overwriten
        return $"{key}-{Guid.NewGuid().ToString()}";
    }

    string GetPartitionKey(DateTimeOffset timestamp)
    {
        // One partition per hour of the day. For example, "orders" at 09:15 gives "orders-09", so
        // every day reuses the same 24 partitions.
        return (string.IsNullOrWhiteSpace(_partitionName) ? "<NotConfiguredPartition>" : _partitionName) + "-" + timestamp.Hour.ToString().PadLeft(2, '0');
    }

    /// <summary>
    /// Builds Critical rows under the source "AzureTableLoggerProvider". With a failed row, that
    /// row's message follows a separator numbered by index.
    /// </summary>
    private LogsTableEntity[] LogItemsFromException(Exception ex, LogsTableEntity failedEntity = null, int? index = null)
    {
        var message = ex.ToString();
        if (failedEntity != null)
        {
            message = $"{message}{Environment.NewLine}------------{index}: failed entity message------------{Environment.NewLine}{failedEntity?.Message}";
        }
        return GetTableSplittedEntities(message, "AzureTableLoggerProvider", EventLevel.Critical, DateTimeOffset.UtcNow);
    }
}
