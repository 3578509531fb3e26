/*
 * Declares the check that runs before an item classification calculation over a given number of
 * days.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    public interface IItemClassificationValidationService
    {
        EntityValidationResult ValidateBeforeCalculation(int numberOfDays);
    }
}
