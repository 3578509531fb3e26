/*
 * Query option naming a field, a SliceOperation and a count to apply.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model.Queries
{
    public class QuerySlice
    {
        public string Field { get; set; }

        public SliceOperation Operation { get; set; }

        public int Count { get; set; }
    }
}
