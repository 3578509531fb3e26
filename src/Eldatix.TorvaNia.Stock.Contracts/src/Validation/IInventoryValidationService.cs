using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    public interface IInventoryValidationService : IEntityValidationService<Inventory>
    {
        /// <summary>
        /// Checks that an inventory can be started on the device for the given keys.
        /// </summary>
        EntityValidationResult ValidateBeforeCreate(string deviceId, IEnumerable<string> keys);
    }
}
