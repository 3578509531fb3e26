namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// The administration side of IItemDeviceAssignmentRepository, which the administration services take (their store,
    /// the stock administration database, is in no part).
    /// </summary>
    public interface IAdministrationItemDeviceAssignmentRepository : IItemDeviceAssignmentRepository
    {
        bool Undelete(ItemDeviceAssignment entity);
    }
}
