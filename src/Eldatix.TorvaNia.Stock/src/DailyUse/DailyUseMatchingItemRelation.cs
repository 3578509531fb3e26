/*
 * Pairs an id with a flag for whether matching items exist and an opaque byte payload.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class DailyUseMatchingItemRelation : IIdentifyableType
    {
        public string Id { get; set; }

        public bool HasMatchingItems { get; set; }

        public byte[] Data { get; set; }
    }
}
