/*
 * Checks a relation that grants a single user access to a pick list before the relation is created
 * or updated. The add and update hooks run the private Validate and call the base class only when
 * its result is not critical. Validate requires an existing pick list and a non-blank user id for
 * which the user id store returns a parsed user name. On create it also rejects a second relation
 * for the same pick list and user.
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

    public class PickListUserRelationValidationService : StockEntityValidationService<PickListUserRelation>, IPickListUserRelationValidationService
    {
        private readonly IPickListUserRelationRepository _repository;
        private readonly IPickListRepository _pickListRepository;
        private readonly IAccessControlUserIdStore _userIdStore;

        public PickListUserRelationValidationService(IPickListUserRelationRepository repository,
            IPickListRepository pickListRepository,
            IAccessControlUserIdStore userIdStore,
            StockEventSource log)
            : base(repository, log)
        {
            _repository = repository;
            _pickListRepository = pickListRepository;
            _userIdStore = userIdStore;
            // FillIfRequired is called once for each service that is built, so the store has gone
            // through it before any GetUserNameParsed lookup in Validate.
            _userIdStore.FillIfRequired();
        }

        protected override EntityValidationResult OnValidateBeforeAdd(PickListUserRelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Create);
            return result.IsCritical ? result : base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, PickListUserRelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Update);
            return result.IsCritical ? result : base.OnValidateBeforeUpdate(id, entity);
        }

        private EntityValidationResult Validate(PickListUserRelation relation, Operation operation)
        {
            // The pick list is fetched rather than only tested because its Name appears in the
            // duplication log message.
            var pickList = _pickListRepository.Get().Where(x => x.Id == relation.PickListId).FirstOrDefault();
            if (pickList == null)
            {
                StockLog.PickListIdNotFound(operation.ToString(), relation.PickListId);
                return Critical("PickListCannotBeFound");
            }

            // A blank id fails without a store lookup; otherwise, a null parsed name from the
            // store means the user is unknown.
            if (string.IsNullOrWhiteSpace(relation.UserId) || _userIdStore.GetUserNameParsed(relation.UserId) == null)
            {
                StockLog.MissingPickListUser(operation.ToString(), relation.UserId, relation.PickListId);
                return Critical("PickListUserCannotBeFound");
            }

            if (operation == Operation.Create)
            {
                // Duplicates are checked on create only, and the ids are compared with exact
                // string equality here.
                var isPickListRelationDuplicated = _repository.Get().Any(x => x.PickListId == relation.PickListId && x.UserId == relation.UserId);
                if (isPickListRelationDuplicated)
                {
                    StockLog.PickListRelationDuplication(operation.ToString(), relation.UserId, pickList.Name, "User");
                    return Critical("PickListUserDuplication");
                }
            }

            return Ok();
        }
    }
}
