/*
 * Checks a relation that puts an item with a pick quantity on a pick list before the relation is
 * created or updated, and checks the quantities in a mass update. The add and update hooks run the
 * private Validate first and call the base class only when its result is not critical. Validate
 * keeps the pick list and item ids fixed on update and requires the pick list to exist and the
 * quantity to be at least 1. On create it also rejects an item that is already on the pick list or
 * an item id that cannot be found. Each failure is logged through StockLog and returned at once.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using Crosscutting;
    using Domain.Model;
    using Domain.Model.EventSource;
    using Domain.Model.Validation;
    using Contracts.Model;
    using Infrastructure.Contracts.Repositories;
    using System;
    using System.Linq;
    using Contracts.Validation;
    using Security;
    using System.Threading;

    public class PickListItemRelationValidationService : StockEntityValidationService<PickListItemRelation>, IPickListItemRelationValidationService
    {
        private readonly IPickListItemRelationRepository _repository;
        private readonly IPickListRepository _pickListRepository;
        private readonly IItemRepository _itemRepository;

        public PickListItemRelationValidationService(IPickListItemRelationRepository repository,
            IPickListRepository pickListRepository,
            IItemRepository itemRepository,
            StockEventSource log)
            : base(repository, log)
        {
            _repository = repository;
            _pickListRepository = pickListRepository;
            _itemRepository = itemRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAdd(PickListItemRelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Create);
            return result.IsCritical ? result : base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, PickListItemRelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Update);
            return result.IsCritical ? result : base.OnValidateBeforeUpdate(id, entity);
        }

        /// <summary>
        /// Only the pick quantity is checked here, and the first entry below 1 stops the loop; an
        /// empty array yields Ok. For example, quantities 2, 0, 5 fail on the second entry, and
        /// that entry's Id is logged.
        /// </summary>
        public EntityValidationResult ValidateBeforeMassUpdate(PickListItemRelationMassUpdate[] itemRelations)
        {
            foreach (var pickListItemRelationMassUpdate in itemRelations)
            {
                if (pickListItemRelationMassUpdate.QuantityForPick < 1)
                {
                    StockLog.PickListInvalidItemMassUpdateQuantity(Thread.CurrentPrincipal.GetCustomerId(), Operation.Update.ToString(), pickListItemRelationMassUpdate.QuantityForPick, pickListItemRelationMassUpdate.Id);
                    return Critical("PickListInvalidItemQuantity");
                }
            }
            return Ok();
        }

        private EntityValidationResult Validate(PickListItemRelation relation, Operation operation)
        {
            // A null relation passes these checks and is left to the base validation.
            if (relation == null)
            {
                return Ok();
            }

            // On update, both the pick list and the item of a relation are fixed. Each is compared
            // with the stored relation, ignoring case.
            if (operation == Operation.Update)
            {
                var existingRelation = _repository.Get(relation.Id);

                if (!string.Equals(existingRelation.PickListId, relation.PickListId, StringComparison.OrdinalIgnoreCase))
                {
                    StockLog.PickListRelationMismatch(operation.ToString(), relation.Id, nameof(relation.PickListId), nameof(PickListItemRelation));
                    return Critical("PickListPickListIdMismatch");
                }

                if (!string.Equals(existingRelation.ItemId, relation.ItemId, StringComparison.OrdinalIgnoreCase))
                {
                    StockLog.PickListRelationMismatch(operation.ToString(), relation.Id, nameof(relation.ItemId), nameof(PickListItemRelation));
                    return Critical("PickListItemIdMismatch");
                }
            }

            var pickList = _pickListRepository.Get().Where(x => x.Id == relation.PickListId).FirstOrDefault();
            if (pickList == null)
            {
                StockLog.PickListIdNotFound(operation.ToString(), relation.PickListId);
                return Critical("PickListCannotBeFound");
            }

            // Duplicates are checked on create only. On update the ids equal the stored relation's
            // ids, so this query would find that relation itself.
            if (operation == Operation.Create)
            {
                var isPickListRelationDuplicated = _repository.Get().Any(x => x.PickListId == relation.PickListId && x.ItemId == relation.ItemId);
                if (isPickListRelationDuplicated)
                {
                    StockLog.PickListItemsDuplication(operation.ToString(), relation.ItemId, pickList.Name);
                    return Critical("PickListItemsDuplication");
                }
            }

            // This rule applies to both create and update, so a quantity of 0 or any negative
            // value fails.
            if (relation.QuantityForPick < 1)
            {
                StockLog.PickListInvalidItemQuantity(operation.ToString(), pickList.Name,
                    relation.ItemId, relation.QuantityForPick);

                return Critical("PickListInvalidItemQuantity");
            }

            if (operation == Operation.Create)
            {
                // A blank ItemId fails without a query to the item repository.
                var isItemExists = !string.IsNullOrWhiteSpace(relation.ItemId) &&
                                   _itemRepository.Get().Any(x => x.Id == relation.ItemId);

                if (!isItemExists)
                {
                    StockLog.PickListItemNotFound(Thread.CurrentPrincipal.GetCustomerId(), operation, pickList, relation.ItemId);
                    return Critical("ItemDoesNotExist");
                }
            }

            return Ok();
        }
    }
}
