/*
 * Checks a relation that grants a user group access to a pick list before the relation is created
 * or updated. The add and update hooks run the private Validate and call the base class only when
 * its result is not critical. Validate requires an existing pick list and a non-blank user group
 * id that the user group id store can name. On create it also rejects a second relation for the
 * same pick list and group.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using Crosscutting;
    using Domain.Model;
    using Domain.Model.EventSource;
    using Domain.Model.Validation;
    using Infrastructure.Contracts.Repositories;
    using System.Linq;
    using Contracts.Validation;
    using Contracts.Validation.Import;

    public class PickListUserGroupRelationValidationService : StockEntityValidationService<PickListUserGroupRelation>, IPickListUserGroupRelationValidationService
    {
        private readonly IPickListUserGroupRelationRepository _repository;
        private readonly IPickListRepository _pickListRepository;
        private readonly IAccessControlUserGroupIdStore _userGroupIdStore;

        public PickListUserGroupRelationValidationService(IPickListUserGroupRelationRepository repository,
            IPickListRepository pickListRepository,
            IAccessControlUserGroupIdStore userGroupIdStore,
            StockEventSource log)
            : base(repository, log)
        {
            _repository = repository;
            _pickListRepository = pickListRepository;
            _userGroupIdStore = userGroupIdStore;
            // FillIfRequired is called once for each service that is built, so the store has gone
            // through it before any GetUserGroupName lookup in Validate.
            _userGroupIdStore.FillIfRequired();
        }

        protected override EntityValidationResult OnValidateBeforeAdd(PickListUserGroupRelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Create);
            return result.IsCritical ? result : base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, PickListUserGroupRelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Update);
            return result.IsCritical ? result : base.OnValidateBeforeUpdate(id, entity);
        }

        private EntityValidationResult Validate(PickListUserGroupRelation relation, Operation operation)
        {
            // The pick list is fetched rather than only tested because its Name appears in the
            // duplication log message.
            var pickList = _pickListRepository.Get().Where(x => x.Id == relation.PickListId).FirstOrDefault();
            if (pickList == null)
            {
                StockLog.PickListIdNotFound(operation.ToString(), relation.PickListId);
                return Critical("PickListCannotBeFound");
            }

            // A blank id fails without a store lookup; otherwise, a null name from the store means
            // the group is unknown.
            if (string.IsNullOrWhiteSpace(relation.UserGroupId) || _userGroupIdStore.GetUserGroupName(relation.UserGroupId) == null)
            {
                StockLog.MissingPickListUserGroup(operation.ToString(), relation.UserGroupId, relation.PickListId);
                return Critical("PickListUserGroupCannotBeFound");
            }

            if (operation == Operation.Create)
            {
                // Duplicates are checked on create only, and the ids are compared with exact
                // string equality here.
                var isPickListRelationDuplicated = _repository.Get().Any(x => x.PickListId == relation.PickListId && x.UserGroupId == relation.UserGroupId);
                if (isPickListRelationDuplicated)
                {
                    StockLog.PickListRelationDuplication(operation.ToString(), relation.UserGroupId, pickList.Name, "UserGroup");
                    return Critical("PickListUserGroupDuplication");
                }
            }

            return Ok();
        }
    }
}
