/*
 * Joins the item, generic Item entity and error-report validation contracts into one
 * administration contract, and adds a check for setting an alternative item given both ids.
 */
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation {
    public interface IAdministrationItemValidationService : IItemValidationService, IEntityValidationService<Item>, IErrorReportService {
        EntityValidationResult ValidateBeforeAlternativeItemUpdate(string itemId, string alternativeItemId);
    }
}
