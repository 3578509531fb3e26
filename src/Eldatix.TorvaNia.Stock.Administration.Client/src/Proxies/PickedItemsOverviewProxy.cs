/*
 * Lists one picked item with its quantity, physical location, pick time, who picked it by full
 * name and user name, and when a loan ends.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System;

    public class PickedItemsOverviewProxy
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string ItemDescription { get; set; }

        public int Quantity { get; set; }

        public string PhysicalLocation { get; set; }

        public string PhysicalLocationType { get; set; }

        /// <summary>
        /// PickedOn and LoanTimeEnds are nullable DateTimeOffset values, so either may be absent.
        /// </summary>
        public DateTimeOffset? PickedOn { get; set; }

        public string PickedByFullName { get; set; }

        public string PickedByUserName { get; set; }

        public DateTimeOffset? LoanTimeEnds { get; set; }
    }
}
