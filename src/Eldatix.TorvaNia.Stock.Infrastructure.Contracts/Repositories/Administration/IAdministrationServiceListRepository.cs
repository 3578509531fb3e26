namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by ServiceListDbRepository.
    /// </summary>
    public interface IAdministrationServiceListRepository : IServiceListRepository
    {
    }
}
