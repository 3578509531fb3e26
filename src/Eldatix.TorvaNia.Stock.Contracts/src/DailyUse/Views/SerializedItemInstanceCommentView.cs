/*
 * Sealed comment on a serialized item instance, with its author, time and text.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public sealed class SerializedItemInstanceCommentView
    {
        public string Id { get; set; }
        public int? Version { get; set; }
        public string EntityId { get; set; }

        public string UserName { get; set; }
        public DateTimeOffset? Timestamp { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Formats EntityId and Text, and a null value prints as empty; for example, EntityId "A1"
        /// with a null Text gives SerializedItemInstanceComment(InstanceId=A1,Comment=).
        /// </summary>
        public override string ToString()
        {
            return $"SerializedItemInstanceComment(InstanceId={EntityId},Comment={Text})";
        }
    }
}
