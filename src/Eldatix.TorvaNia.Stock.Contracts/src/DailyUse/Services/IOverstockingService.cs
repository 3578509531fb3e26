/*
 * Contract with one call that handles overstocking for an item action view. It is given custom
 * field views keyed by string and legacy custom fields as a string array, and returns a bool.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IOverstockingService
    {
        bool HandleOverstocking(ItemActionView itemActionView, IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields);
    }
}
