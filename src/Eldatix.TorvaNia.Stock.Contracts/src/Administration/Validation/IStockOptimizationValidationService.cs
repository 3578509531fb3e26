/*
 * Declares checks for stock optimization: before getting, starting with parameters, reading a
 * snapshot overview, deleting, and patching many entities. The typed patch check returns a tuple
 * of two dictionaries, one for items and one for item-device assignments.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using System.Collections.Generic;
using System.Dynamic;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    public interface IStockOptimizationValidationService
    {
        EntityValidationResult ValidateBeforeGet();
        EntityValidationResult ValidateBeforeStart(StockOptimizationParams optimizationParams);
        EntityValidationResult ValidateBeforeGetOverview(string snapshotId);
        EntityValidationResult ValidateBeforeDelete();
        (IDictionary<Item, EntityValidationResult>, IDictionary<ItemDeviceAssignment, EntityValidationResult>) ValidateBeforePatchMany(IReadOnlyCollection<Item> items,
            IReadOnlyCollection<ItemDeviceAssignment> itemDeviceAssignments);
        /// <summary>
        /// Untyped patch check over dynamic ExpandoObject rows, with its results keyed by those row
        /// objects.
        /// </summary>
        IDictionary<ExpandoObject, EntityValidationResult> ValidateBeforePatchMany(IReadOnlyCollection<ExpandoObject> expandoObjects);
    }
}
