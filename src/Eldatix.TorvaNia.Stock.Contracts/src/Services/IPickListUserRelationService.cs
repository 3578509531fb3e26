using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The users of a pick list.
    /// </summary>
    public interface IPickListUserRelationService : IEntityService<PickListUserRelation>
    {
        void DeleteForPickList(string pickListId);
    }
}
