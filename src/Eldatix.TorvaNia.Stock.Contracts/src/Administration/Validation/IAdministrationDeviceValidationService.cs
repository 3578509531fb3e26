using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    /// <summary>
    /// Provide validation service for administration device handling.
    /// </summary>
    /// <remarks>
    /// The Confirmation Pending property need to be set before calling validation.
    /// </remarks>
    public interface IAdministrationDeviceValidationService : IDeviceValidationService, IEntityValidationService<Device>, IErrorReportService
    {
        /// <summary>
        /// Lock confirmation is validated from the device ID alone, with no Device instance passed.
        /// </summary>
        EntityValidationResult ValidateBeforeLockConfirmation(string deviceId);
    }
}
