/*
 * Validates item-device assignments before they are undeleted, taking the related devices
 * alongside them and returning validation results keyed by assignment.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation {
    public interface IAdministrationItemDeviceAssignmentUndeleteValidationService {
        IDictionary<ItemDeviceAssignment, EntityValidationResult> ValidateBeforeUndelete(IReadOnlyCollection<Device> devices, IReadOnlyCollection<ItemDeviceAssignment> deviceAssignments);
    }
}
