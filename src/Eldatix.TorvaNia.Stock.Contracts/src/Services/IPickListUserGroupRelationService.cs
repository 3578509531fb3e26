using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The user groups of a pick list.
    /// </summary>
    public interface IPickListUserGroupRelationService : IEntityService<PickListUserGroupRelation>
    {
        void DeleteForPickList(string pickListId);
    }
}
