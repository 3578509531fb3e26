/*
 * Validates a whole array of scraps with one shared reason before scrapping, returning one
 * combined result.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Administration;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation {
    public interface IAdministrationScrapValidationService {
        EntityValidationResult ValidateBeforeScrap(Scrap[] scraps, string reason);
    }
}
