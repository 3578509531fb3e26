/*
 * Query option that sorts by a named field in a given direction.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model.Queries
{
    public class QuerySort
    {
        public string Field { get; set; }

        public SortDirection Direction { get; set; }
    }
}
