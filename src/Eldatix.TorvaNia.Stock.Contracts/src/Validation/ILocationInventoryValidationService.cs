using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Checks a location inventory before it is created for a device's assignments and before an
    /// item assignment is added to it.
    /// </summary>
    public interface ILocationInventoryValidationService
    {
        EntityValidationResult ValidateBeforeCreate(string deviceId, IEnumerable<string> assignmentIds);

        EntityValidationResult ValidateBeforeAdd(InventoryItemAssignment entity);
    }
}
