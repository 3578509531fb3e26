namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// The administration side of IDeviceInformationRepository, which the administration services take (their store,
    /// the stock administration database, is in no part).
    /// </summary>
    public interface IAdministrationDeviceInformationRepository : IDeviceInformationRepository
    {
        bool Undelete(DeviceInformation entity);
    }
}
