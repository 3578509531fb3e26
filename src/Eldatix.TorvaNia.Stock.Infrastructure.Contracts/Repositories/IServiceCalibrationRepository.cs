using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ServiceCalibrationDbRepository.
    /// </summary>
    public interface IServiceCalibrationRepository : IReadOnlyRepository<ServiceCalibration>, ICustomerDeletable
    {
    }
}
