/*
 * Validates item notification records before they are stored: every recipient address must parse
 * as an email, the notification must name an existing item, and each item may have at most one
 * notification. Inside the add-or-update hook the recipient check runs first, then the item
 * checks, then the base class checks. Each failure logs an event and returns a Critical result
 * named after the broken rule.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ItemNotificationValidationService : StockEntityValidationService<ItemNotification>, IItemNotificationValidationService
    {
        /// <summary>
        /// Same StockEventSource instance as the one passed to the base constructor, used here for
        /// the item-notification log events.
        /// </summary>
        protected readonly StockEventSource _log;
        private readonly IItemRepository _itemRepository;

        public ItemNotificationValidationService(IItemNotificationRepository repository, IItemRepository itemRepository, StockEventSource log) : base(repository, log)
        {
            _itemRepository = itemRepository;
            _log = log;
        }

        public virtual EntityValidationResult OnValidateBeforeSave(ItemNotification entity)
        {
            if (entity == null)
            {
                return EntityValidationServiceBase.Ok();
            }

            foreach (var recipent in entity.RecipientsAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.IsNullOrEmpty(recipent))
                {
                    _log.ItemNotificationEmailMustBeSpecified();
                    return EntityValidationServiceBase.Critical("MissingEmail");
                }

                if (!EmailHelper.IsEmailValid(recipent))
                {
                    _log.ItemNotificationInvalidEmailFormat();
                    return EntityValidationServiceBase.Critical("InvalidEmailFormat");
                }
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// True when at least one of the ten event settings has email or notification turned on. A
        /// null entity, or settings that are all null, gives false.
        /// </summary>
        protected static bool AnythingIsEnabled(ItemNotification entity)
        {
            return IsEnabled(entity?.Pick) ||
                   IsEnabled(entity?.Return) ||
                   IsEnabled(entity?.Purchase) ||
                   IsEnabled(entity?.GoodsReceived) ||
                   IsEnabled(entity?.Scrap) ||
                   IsEnabled(entity?.PickForService) ||
                   IsEnabled(entity?.RestockFromService) ||
                   IsEnabled(entity?.LoanTime) ||
                   IsEnabled(entity?.CriticalQuantity) ||
                   IsEnabled(entity?.CommentOnPickReturnRestock);
        }

        /// <summary>
        /// A null setting counts as disabled. Either flag being true enables it.
        /// </summary>
        protected static bool IsEnabled(ItemNotificationSetting setting)
        {
            return setting?.IsEmail == true || (setting?.IsNotification ?? false);
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemNotification entity, Operation operation)
        {
            // Recipient format is checked first, so a bad address is reported before any item
            // lookup.
            var result = OnValidateBeforeSave(entity);
            if (result.IsCritical)
            {
                return result;
            }

            if (entity.ItemId == null)
            {
                _log.ItemMustBeSpecifiedForItemNotification(entity.Id);
                return EntityValidationServiceBase.Critical("ItemMustBeSpecifiedForItemNotification");
            }

            if (!_itemRepository.Get().Any(i => i.Id == entity.ItemId))
            {
                _log.NonExistentItem(entity.ItemId);
                return EntityValidationServiceBase.Critical("NonExistentItem");
            }

            // One notification per item. On Add, any stored notification for the item conflicts;
            // on Update, only one with a different Id does, so a notification can be saved again
            // under its own Id. Other Operation values skip this check.
            if ((operation == Operation.Add && Repository.Get().Any(n => n.ItemId == entity.ItemId)) || (operation == Operation.Update && Repository.Get().Any(n => n.Id != entity.Id && n.ItemId == entity.ItemId)))
            {
                _log.ItemNotificationForSpecificItemAlreadyExist(entity.ItemId);
                return EntityValidationServiceBase.Critical("ItemNotificationForSpecificItemAlreadyExist");
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }
    }
}
