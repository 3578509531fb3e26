/*
 * Reports that no row exists for the given partition and row keys, quoting both in its message.
 */
using System;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Table
{
    public sealed class TableEntityNotFoundException : Exception
    {
        public TableEntityNotFoundException(string partitionKey, string rowKey)
            : base($"Table for partition key: '{partitionKey}' and row key: '{rowKey}' not found")
        {

        }
    }
}
