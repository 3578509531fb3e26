/*
 * Carries an array of pick list statuses to filter by.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class PickListFilter
    {
        public PickListStatus[] statuses { get; set; }
    }
}
