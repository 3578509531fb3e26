/*
 * Checks a stock optimization simulation: one check runs before starting it for an assignment id,
 * and one takes no arguments and runs before reading the result.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    public interface IStockOptimizationSimulationValidationService
    {
        EntityValidationResult ValidateBeforeStart(string assignmentId);
        EntityValidationResult ValidateBeforeGetResult();
    }
}
