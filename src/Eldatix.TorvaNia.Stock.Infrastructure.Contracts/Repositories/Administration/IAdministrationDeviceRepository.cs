namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// The administration side of IDeviceRepository, which the administration services take (their store,
    /// the stock administration database, is in no part).
    /// </summary>
    public interface IAdministrationDeviceRepository : IDeviceRepository
    {
        bool Undelete(Device entity);
    }
}
