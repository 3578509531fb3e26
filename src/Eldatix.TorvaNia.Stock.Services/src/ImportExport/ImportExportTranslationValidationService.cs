/*
 * Validates import/export item translations before they are added, updated, fetched or deleted.
 * Single and batched add and update calls go through ValidateMany. It loads, in one repository
 * query, the items whose ExternalId matches a translation Id, then checks each translation in
 * turn. A translation gets a Critical result if no item matches it, or if the string form of any
 * property other than Id and IsDeleted is longer than 400 characters; otherwise it gets Ok. Get
 * and delete, single or batched, return Ok.
 */
using Eldatix.TorvaNia.AdminPortal.Resources.Resources;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportTranslationValidationService : EntityValidationServiceBase, IImportExportTranslationValidationService, IManyEntitiesValidationService<ImportExportTranslation>
    {
        private readonly IItemRepository _itemRepository;

        public ImportExportTranslationValidationService(IItemRepository itemRepository)
        {
            _itemRepository = itemRepository;
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportTranslation entity)
        {
            // Wraps the entity in a one-element batch so single and batch adds share the same
            // rules; Single() then takes the only result back out.
            return ValidateMany(new[] { entity }, Operation.Add).Single().Value;
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportTranslation entity)
        {
            return ValidateMany(new[] { entity }, Operation.Edit).Single().Value;
        }

        private IDictionary<ImportExportTranslation, EntityValidationResult> ValidateMany(IReadOnlyCollection<ImportExportTranslation> entities, Operation operation)
        {
            // The customer id is used only in the too-long log entry below.
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            // A translation's Id is matched against item ExternalIds; the set removes repeats so
            // the repository filter receives each id once.
            var ids = new HashSet<string>(entities.Select(x => x.Id).Distinct());
            var items = _itemRepository.Get()
                .Filter(ids, x => ids.Contains(x.ExternalId), x => x.ExternalId, ids.Contains)
                .ToDictionary(x => x);

            // Results are keyed by entity, so passing two equal entities makes ToDictionary throw
            // ArgumentException.
            return entities
                .ToDictionary(
                    x => x,
                    item =>
                    {
                        // A translation with no matching item is logged and fails at once, without
                        // the length checks.
                        if (!items.ContainsKey(item.Id))
                        {
                            StockEventSource.AdministrationLog.ItemDoesNotExist(item.Id);
                            return Critical("ItemForTranslationNotFound");
                        }

                        // Reflection reads the runtime type, so every public property except Id
                        // and IsDeleted is checked, and each property's name also selects the
                        // language label used in the message.
                        foreach (var propertyInfo in item
                            .GetType()
                            .GetProperties()
                            .Where(x => x.Name != nameof(ImportExportTranslation.Id) &&
                                        x.Name != nameof(ImportExportTranslation.IsDeleted)))
                        {
                            var value = propertyInfo.GetValue(item)?.ToString();
                            // A null value passes because the lifted comparison is false; a
                            // 401-character value fails and a 400-character one passes. The first
                            // too-long property ends the check for that translation.
                            if (value?.Length > 400)
                            {
                                StockEventSource.AdministrationLog.ItemTranslationTooLong(customerId, nameof(ValidateMany), $"{nameof(Item)}(id={ item.Id})", value);
                                // %LANGUAGE% is filled from LookupsResource under "Language" plus
                                // the property name, so a property X reads key LanguageX.
                                return Critical("ItemTranslationTooLong", 
                                    new Dictionary<string, string>
                                    {
                                        { "%LANGUAGE%", LookupsResource.ResourceManager.GetString($"Language{propertyInfo.Name}") }
                                    });
                            }
                                
                        }

                        return Ok();
                    });
        }

        public IDictionary<ImportExportTranslation, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportTranslation> entities)
        {
            return ValidateMany(entities, Operation.Edit);
        }

        public IDictionary<ImportExportTranslation, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportTranslation> entities)
        {
            return ValidateMany(entities, Operation.Add);
        }

        public IDictionary<ImportExportTranslation, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportTranslation> entities)
        {
            // Deletion has no rules: every entity maps to Ok.
            return entities.ToDictionary(x => x, _ => Ok());
        }
    }
}
