using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The pick lists.
    /// </summary>
    public interface IPickListService : IEntityService<PickList>
    {
        /// <summary>
        /// Marks a partially picked list as completed once every item on it is picked; true when this call completed it.
        /// </summary>
        bool CloseIfCompleted(string pickListId);
    }
}
