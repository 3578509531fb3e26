/*
 * A timestamped text note by a user, attached to another record through EntityId; every field may
 * be null.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class DailyUseSerializedItemInstanceComment : DailyUseEntity
    {
        public DateTimeOffset? Timestamp { get; set; }
        public string UserName { get; set; }
        public string Text { get; set; }
        public string EntityId { get; set; }
    }
}
