/*
 * Reports a table conflict for a partition and row key pair, naming both keys and keeping the
 * storage error as the inner exception.
 */
using System;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Table
{
    public sealed class TableEntityConflictException : Exception
    {
        public TableEntityConflictException(string partitionKey, string rowKey, Exception innerException)
            : base($"Table storage conflict for partition key: '{partitionKey}' and row key: '{rowKey}'", innerException)
        {

        }
    }
}
