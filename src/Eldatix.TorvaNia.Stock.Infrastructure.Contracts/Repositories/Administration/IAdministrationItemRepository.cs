namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// The administration side of IItemRepository, which the administration services take (their store,
    /// the stock administration database, is in no part).
    /// </summary>
    public interface IAdministrationItemRepository : IItemRepository
    {
        Item Undelete(string id, string renewedTranslation);
    }
}
