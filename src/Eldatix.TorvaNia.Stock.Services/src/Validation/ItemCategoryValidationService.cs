/*
 * Validates item categories: adds and updates need a name and, when a parent is given, a stored
 * parent, while deletes are refused if the category or any category beneath it has items. Each
 * check defers to the inherited stock-entity validation only when it passes.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using Domain.Model.EventSource;
    using Domain.Model.Validation;
    using Domain.Services.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.Validation;
    using Crosscutting;
    using Infrastructure.Contracts.Repositories;
    using System.Collections.Generic;
    using System.Linq;

    public class ItemCategoryValidationService : StockEntityValidationService<ItemCategory>, IItemCategoryValidationService
    {
        public ItemCategoryValidationService(IItemCategoryRepository repository, StockEventSource log) :base(repository, log)
        {
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemCategory entity, Operation operation)
        {
            #region Validation Logic
            if (string.IsNullOrEmpty(entity.Name))
            {
                StockLog.ItemCategoryMustHaveName(entity, operation);
                return EntityValidationServiceBase.Critical("MissingName");
            }

            // The lookup runs even when there is no parent, but only a non-null ParentId with no
            // stored match is rejected, so a root category passes.
            var item = Repository.Get(entity.ParentId);
            if (entity.ParentId != null && item == null)
            {
                StockLog.NonExistentItemCategory(operation.ToString(), entity.ParentId);
                return EntityValidationServiceBase.Critical("NonExistentParentItemCategory");
            }
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
            #endregion
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var itemCategory = Repository.Get(id);

            // The whole subtree is checked, not just the category itself; a null Items collection
            // counts as empty through the == true comparison.
            if (GetDescendantsAndSelf(itemCategory).Any(category => category.Items?.Any() == true))
            {
                StockLog.CannotDeleteItemCategoryWithItemsAssigned(itemCategory);
                return EntityValidationServiceBase.Critical("CannotDeleteCategoryWithItemsAssigned");
            }
            return base.OnValidateBeforeDelete(id);
        }

        /// <summary>
        /// Lazily yields the category and then its subtree depth-first, treating a null Children as
        /// no children. For A with child B, which has child C, the order is A, B, C.
        /// </summary>
        private IEnumerable<ItemCategory> GetDescendantsAndSelf(ItemCategory entity)
        {
            return new[] { entity}.Concat((entity.Children ?? Enumerable.Empty<ItemCategory>()).SelectMany(GetDescendantsAndSelf));
        }
    }
}
