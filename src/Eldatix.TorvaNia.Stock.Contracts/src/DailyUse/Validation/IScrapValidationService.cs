using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    /// <summary>
    /// Inherits both generic add checks for Scrap entities. ValidateBeforeScrap instead checks the
    /// picks held in a parameter object against one device.
    /// </summary>
    public interface IScrapValidationService : IDailyUseOperationValidationService<Scrap>
    {
        /// <summary>
        /// Validates the picks from the scrap parameters. Checks if parameters are null or empty,
        /// validates if picks are available for that device, a transaction id is given if the list id is not null, and
        /// all quantities are available. Additionally, checks if parameters for item and location id are null or empty
        /// for every pick.
        /// Returns an <see cref="EntityValidationResult"/>.
        /// </summary>
        /// <param name="parameter">scrap parameters</param>
        /// <param name="deviceId">id of the device</param>
        EntityValidationResult ValidateBeforeScrap(ScrapPicksParameter parameter, string deviceId);
    }
}
