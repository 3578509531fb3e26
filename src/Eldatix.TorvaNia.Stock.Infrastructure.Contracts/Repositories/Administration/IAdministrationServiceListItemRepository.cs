namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by ServiceListItemDbRepository.
    /// </summary>
    public interface IAdministrationServiceListItemRepository : IServiceListItemRepository
    {
    }
}
