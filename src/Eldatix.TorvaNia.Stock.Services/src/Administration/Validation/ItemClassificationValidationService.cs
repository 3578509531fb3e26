/*
 * Rejects an item classification calculation whose day count lies outside 1 to 90.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class ItemClassificationValidationService : EntityValidationServiceBase, IItemClassificationValidationService
    {
        public EntityValidationResult ValidateBeforeCalculation(int numberOfDays)
        {
            // Both bounds are inclusive: 1 and 90 pass, while 0 and 91 are logged and rejected.
            if (numberOfDays < 1 || numberOfDays > 90)
            {
                StockEventSource.AdministrationLog.RequiredNumberOfDaysForItemClassificationIsOutsideOfAllowedRange(numberOfDays);

                return Critical("AllowedRangeForItemClassificationExceeded");
            }

            return Ok();
        }
    }
}
