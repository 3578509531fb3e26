/*
 * Adds administration checks to cost allocation instance validation: before creating many
 * instances from definition ids or copying instances under a parent, each returning an
 * EntityValidationResult.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    public interface IAdministrationCostAllocationInstanceValidationService : ICostAllocationInstanceValidationService,
        IEntityValidationService<CostAllocationInstance>
    {
        EntityValidationResult ValidateBeforeCreateMany(string parentId, string[] definitionIds);
        EntityValidationResult ValidateBeforeCopy(string parentId, string[] instanceIds);

        /// <summary>
        /// Validates client instances within one set and returns a sequence of strings, with
        /// isCheckForDelete selecting checks for deletion.
        /// </summary>
        IEnumerable<string> ValidateClientInstances(IEnumerable<ClientCostAllocationInstance> clientInstances,
            string caSetId, bool isCheckForDelete);
    }
}
