/*
 * Read-only item overview row that carries both an Id and an ItemId plus a Level; only its custom
 * field values can be set.
 */
using Eldatix.TorvaNia.Domain.Model;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public interface IItemOverview
    {
        string Id { get; }
        string ItemId { get; }
        string ItemName { get; }
        string ItemDescription { get; }
        int Level { get; }
        ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
    }
}
