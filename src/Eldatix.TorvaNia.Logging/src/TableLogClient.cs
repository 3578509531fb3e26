/*
 * Writes log entities to Azure Table Storage in one table per day. InsertAsync groups entities by
 * the yyyyMMdd form of their Timestamp and makes sure that day's table exists, remembering success
 * in a per-instance cache. It then splits each day by PartitionKey and submits timestamp-ordered
 * transactions of at most 100 adds. Failures inside the client are reported to a console logger
 * that is created only when first needed and released by Dispose.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Azure.Data.Tables;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Logging.SemanticLogging;

namespace Eldatix.TorvaNia.Logging;

internal class TableLogClient : IDisposable
{
    /// <summary>
    /// Holds the names of tables already confirmed to exist; only true is ever stored, so a hit
    /// skips the CreateIfNotExists call.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool> _existingTablesCache = new();
    private readonly TableServiceClient _client;
    /// <summary>
    /// Created by EnsureErrorLogger; it stays null until the first warning or error, and becomes
    /// null again after Dispose.
    /// </summary>
    private ILoggerFactory? _errorLoggerFactory;
    private ILogger<TableLogClient>? _logger;

    internal TableLogClient(string connectionString)
    {
        _client = new TableServiceClient(connectionString);
        InitializeTableStorageEndpoint();
    }

    /// <summary>
    /// Releases the console logger factory if one was made and clears both references, so a later
    /// failure builds a new one.
    /// </summary>
    public void Dispose()
    {
        if (_errorLoggerFactory != null)
        {
            _errorLoggerFactory.Dispose();
            _errorLoggerFactory = null;
            _logger = null;
        }
    }

    private void InitializeTableStorageEndpoint()
    {
        try
        {
            // Reads the client's non-public _endpoint field through reflection. If the value is
            // not a Uri, nothing is configured. If the read throws, the client still works and
            // only a warning is logged.
            var endpointObject = typeof(TableServiceClient).InvokeMember("_endpoint", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _client, null) as Uri;

            if (endpointObject != null)
            {
                ServicePointManagerConfigurator.OptimizeEndpointsPerformance([endpointObject]);
            }
        }
        catch (Exception ex)
        {
            EnsureErrorLogger();
            _logger!.LogWarning(ex, "Table Storage performance won't be optimized.");
        }
    }

    public async Task InsertAsync(LogsTableEntity[] entities, CancellationToken cancellationToken = default)
    {
        // Null or empty input returns at once, without looking up or creating any table.
        if (entities == null || entities.Count() == 0)
        {
            return;
        }

        await InsertByTimeStampGroupsAsync(entities, cancellationToken);
    }

    private async Task InsertByTimeStampGroupsAsync(LogsTableEntity[] entities, CancellationToken cancellationToken = default)
    {
        // The key is the Timestamp rendered as yyyyMMdd, so entities from one calendar day share a
        // table; GetTableName resolves a blank key.
        var timeStampGroups = entities.GroupBy(x => $"{x.Timestamp:yyyyMMdd}");
        foreach (var groupItems in timeStampGroups)
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                var table = _client.GetTableClient(GetTableName(groupItems.Key));

                await EnsureTableExistsAsync(table, cancellationToken);

                // A table transaction must share one partition key, so each day is grouped again
                // by PartitionKey.
                var partitionKeyGroups = groupItems.ToArray().GroupBy(x => x.PartitionKey);

                foreach (var partitionKeyGroup in partitionKeyGroups)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    await ExecuteTableBatchAsync(partitionKeyGroup.ToArray().OrderBy(x => x.Timestamp), table, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through without being logged.
                throw;
            }
            catch (Exception exception)
            {
                // Other failures are logged and rethrown. The remaining day groups are skipped,
                // and groups already submitted stay written.
                EnsureErrorLogger();

                _logger!.LogError(exception, "Table Storage communication issue");

                throw;
            }
        }
    }

    private async Task ExecuteTableBatchAsync(IOrderedEnumerable<LogsTableEntity> entities, TableClient table, CancellationToken cancellationToken = default)
    {
        var transaction = new List<TableTransactionAction>();

        foreach (var entity in entities)
        {
            cancellationToken.ThrowIfCancellationRequested();

            transaction.Add(new TableTransactionAction(TableTransactionActionType.Add, entity));

            // Sends each full block of 100 actions, the Table Storage transaction limit. For
            // example, 250 entities go as 100 and 100 here, and the last 50 go after the loop.
            if (transaction.Count == 100)
            {
                await table.SubmitTransactionAsync(transaction, cancellationToken).ConfigureAwait(false);

                transaction.Clear();
            }
        }

        if (transaction.Count > 0)
        {
            await table.SubmitTransactionAsync(transaction, cancellationToken).ConfigureAwait(false);
        }
    }

    private string GetTableName(string timeGroup)
    {
        if (!string.IsNullOrWhiteSpace(timeGroup))
        {
            return "Logs" + timeGroup;
        }

        // A blank group key falls back to the current UTC date, so the table is still named "Logs"
        // followed by eight digits.
        return "Logs" + DateTimeOffset.UtcNow.ToString("yyyyMMdd");
    }

    private async Task EnsureTableExistsAsync(TableClient table, CancellationToken cancellationToken = default)
    {
        if (_existingTablesCache.TryGetValue(table.Name, out var exist) && exist)
        {
            return;
        }

        // Allows up to three attempts. Each failure waits 1.5 s, and the third failure rethrows
        // after its own wait, so 4.5 s pass in total before giving up.
        var counter = 3;

        while (counter > 0)
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                await table.CreateIfNotExistsAsync(cancellationToken).ConfigureAwait(false);

                // TryAdd ignores a duplicate name, so concurrent inserts that confirm the same
                // table do not conflict.
                _existingTablesCache.TryAdd(table.Name, true);

                counter = 0;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                // Cancellation during this wait throws out of the catch block instead of starting
                // another attempt.
                await Task.Delay(1500, cancellationToken);

                counter--;

                if (counter == 0)
                {
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Called from the failure paths in the constructor and in InsertByTimeStampGroupsAsync. It
    /// builds the console factory once and reuses it until Dispose.
    /// </summary>
    private void EnsureErrorLogger()
    {
        if (_errorLoggerFactory == null)
        {
            _errorLoggerFactory = LoggerFactory.Create(logging => logging.AddConsole());
            _logger = _errorLoggerFactory.CreateLogger<TableLogClient>();
        }
    }
}
