/*
 * Validates item translations, each of which links an item to a translation entry whose
 * CultureCode names its language. The add-or-update checks require an existing item and a culture
 * listed in Language.SupportedLanguages. Add also rejects a second translation of the same item in
 * the same culture, and update forbids changing the item or the culture of the stored record.
 * ValidateBeforeTransform separately checks the client form before conversion. Each failure logs
 * through StockLog and returns a Critical result named after a StockValidationMessage key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.AdminPortal.Resources.Resources;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Transformation;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ItemTranslationValidationService : StockEntityValidationService<ItemTranslation>, IItemTranslationValidationService
    {
        private readonly IItemRepository _itemRepository;

        private readonly ITranslationEntryRepository _translationEntryRepository;

        public ItemTranslationValidationService(IItemTranslationRepository repository, IItemRepository itemRepository, ITranslationEntryRepository translationEntryRepository, StockEventSource log) : base(repository, log)
        {
            _itemRepository = itemRepository;
            _translationEntryRepository = translationEntryRepository;
        }

        /// <summary>
        /// Public entry point for callers that do not say whether the entity is new. It passes
        /// Operation.Unknown, and the override hands that value on to its log call.
        /// </summary>
        public EntityValidationResult ValidateBeforeAddOrUpdate(ItemTranslation entity)
        {
            return OnValidateBeforeAddOrUpdate(entity, Operation.Unknown);
        }

        protected override EntityValidationResult OnValidateBeforeAdd(ItemTranslation entity)
        {
            var item = _itemRepository.Get(entity.ItemId);

            // Single throws when no translation entry has the given InternalId, or when more than
            // one does, so an unknown entry surfaces as an exception rather than as a validation
            // result.
            var translationEntry = _translationEntryRepository.Get().Single(x => x.InternalId == entity.TranslationEntryInternalId);
            // Prevents two translations of one item in the same language. Codes are compared
            // through each stored translation's entry, so two different entries with the same
            // CultureCode still collide.
            if (Repository.Get().FirstOrDefault(x => x.ItemId == entity.ItemId && x.TranslationEntry.CultureCode == translationEntry.CultureCode) != null)
            {
                StockLog.TranslationForSpecifiedLanguageAlreadyExist(translationEntry.CultureCode, item);
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.TranslationForSpecifiedLanguageAlreadyExist));
            }

            return base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, ItemTranslation entity)
        {
            var item = _itemRepository.Get(entity.ItemId);
            var cultureInfo = _translationEntryRepository.Get().Single(x => x.InternalId == entity.TranslationEntryInternalId);

            // Loads the stored record by id and compares it with the incoming entity. The item and
            // the culture of an existing translation must stay as stored.
            var itemTranslationFromDb = Repository.Get(id);
            if (itemTranslationFromDb.ItemId != entity.ItemId)
            {
                StockLog.CannotChangeItemTranslationItemId(Operation.Update, itemTranslationFromDb, entity.ItemId);
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.CannotChangeItemTranslationItemId));
            }

            // The culture is read through the stored entry's CultureCode and the newly looked-up
            // entry's CultureCode, so pointing at a different entry with the same code still
            // passes.
            if (itemTranslationFromDb.TranslationEntry.CultureCode != cultureInfo.CultureCode)
            {
                StockLog.CannotChangeLanguageDuringTranslationUpdate(itemTranslationFromDb.TranslationEntry.CultureCode, cultureInfo.CultureCode, item);
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.CannotChangeLanguageDuringTranslationUpdate));
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemTranslation entity, Operation operation)
        {
            // A null lookup means the item id is unknown. This is checked before the entry lookup,
            // which uses Single and so throws on an unknown InternalId.
            var item = _itemRepository.Get(entity.ItemId);
            if (item == null)
            {
                StockLog.NonExistentItem(entity.ItemId);
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.NonExistentItemInAssignation));
            }

            var translationEntry = _translationEntryRepository.Get().Single(x => x.InternalId == entity.TranslationEntryInternalId);
            if (!Language.SupportedLanguages.Contains(translationEntry.CultureCode))
            {
                StockLog.UnsupportedLanguage(operation, translationEntry.CultureCode, item);
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.UnsupportedLanguage));
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// Runs on the client model before transformation, so CultureCode is the client's own
        /// string rather than a stored entry. The rules run in order and the first failure is
        /// returned.
        /// </summary>
        public EntityValidationResult ValidateBeforeTransform(ClientItemTranslation clientEntity)
        {
            if (!Language.SupportedLanguages.Contains(clientEntity.CultureCode))
            {
                StockLog.UnsupportedLanguage(nameof(IItemTranslationTransformationService.Transform), "Item(id=" + clientEntity.ItemId + ")", clientEntity.CultureCode);
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.UnsupportedLanguage));
            }

            // Logs the customer id taken from the current thread principal together with the item
            // id.
            if (clientEntity.Translation == null)
            {
                StockLog.ItemTranslationCannotBeNull(Thread.CurrentPrincipal.GetCustomerId(), nameof(IItemTranslationTransformationService.Transform), "Item(id=" + clientEntity.ItemId + ")");
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.ItemTranslationInvalid));
            }

            // The limit is 400 characters: a 400-character text passes and a 401-character text
            // fails.
            if (clientEntity.Translation.Length > 400)
            {
                StockLog.ItemTranslationTooLong(Thread.CurrentPrincipal.GetCustomerId(), nameof(IItemTranslationTransformationService.Transform), "Item(id=" + clientEntity.ItemId + ")", clientEntity.Translation);
                // The %LANGUAGE% placeholder is filled from LookupsResource using "Language" plus
                // the culture code with hyphens removed; for example, "en-US" becomes the key
                // "LanguageenUS".
                return EntityValidationServiceBase.Critical(nameof(StockValidationMessage.ItemTranslationTooLong), new Dictionary<string, string> { { "%LANGUAGE%", LookupsResource.ResourceManager.GetString("Language" + clientEntity.CultureCode.Replace("-", String.Empty)) } });
            }

            return EntityValidationServiceBase.Ok();
        }
    }
}
