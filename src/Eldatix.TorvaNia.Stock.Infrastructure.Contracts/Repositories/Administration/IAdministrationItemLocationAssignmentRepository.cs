namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// The administration side of IItemLocationAssignmentRepository, which the administration services take (their store,
    /// the stock administration database, is in no part).
    /// </summary>
    public interface IAdministrationItemLocationAssignmentRepository : IItemLocationAssignmentRepository
    {
        bool Undelete(ItemLocationAssignment entity);
    }
}
