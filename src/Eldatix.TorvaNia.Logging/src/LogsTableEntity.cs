using Azure;
using Azure.Data.Tables;
using System;

namespace Eldatix.TorvaNia.Logging;

/// <summary>
/// Row written to the log table. The keys come from the provider: an hourly partition and a unique
/// row key.
/// </summary>
internal class LogsTableEntity : ITableEntity
{
    /// <summary>
    /// Gets or sets the name of the entity that emitted the event.
    /// </summary>
    public string EventSource { get; set; }

    /// <summary>
    /// Host name built by the provider, for example "web1 (staging@ab12)".
    /// </summary>
    public string Instance { get; set; }

    /// <summary>
    /// Gets or sets the message of the log.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// "Info" for Informational, otherwise the EventLevel name.
    /// </summary>
    public string Severity { get; set; }

    /// <summary>
    /// Gets or sets the partition key.
    /// </summary>
    public string PartitionKey { get; set; }

    /// <summary>
    /// Gets or sets the row key.
    /// </summary>
    public string RowKey { get; set; }

    /// <summary>
    /// Gets or sets a DateTime value representing the timestamp of the entity.
    /// This data member is ignored when inserting an entity into the table.
    /// </summary>
    public DateTimeOffset? Timestamp { get; set; }

    /// <summary>
    /// Gets or sets the entity's ETag value. This value is used to perform optimistic
    /// concurrency when updating an entity.
    /// </summary>
    public ETag ETag { get; set; }
}
