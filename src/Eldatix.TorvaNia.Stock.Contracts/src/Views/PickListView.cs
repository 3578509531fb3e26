/*
 * Header data of a pick list: identity, status, active-till and target dates, and flags on whether
 * quantities may be changed, exceeded or are fixed; a smaller class of the same name lives in the
 * PickLists namespace.
 */
using Eldatix.TorvaNia.Stock.Lookups;
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public sealed class PickListView
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public PickListStatus Status { get; set; }
        public DateTimeOffset? ActiveTillDate { get; set; }
        public DateTimeOffset? TargetDate { get; set; }
        public bool AllowChangeQuantity { get; set; }
        public bool AllowPickMoreThanRequested { get; set; }
        public bool FixedQuantities { get; set; }

    }
}
