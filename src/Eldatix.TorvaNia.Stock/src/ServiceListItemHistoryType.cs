/*
 * Lists numbered kinds of history entries for a service list item.
 */
namespace Eldatix.TorvaNia.Stock
{
    public enum ServiceListItemHistoryType
    {
        Total = 0,
        Expected = 1,
        Received = 2,
        Restocked = 3,
        /// <summary>
        /// The numbers skip 4, so values map by number, not by position.
        /// </summary>
        Picked = 5,
        Scrapped = 6,
    }
}
