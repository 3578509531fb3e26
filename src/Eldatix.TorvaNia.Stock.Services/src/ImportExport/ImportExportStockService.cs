/*
 * Adapts IStockService for importing and exporting stocks, using a per-export Context that holds
 * the stock custom field definitions. Import setup merges each row with the existing stock,
 * keeping stored custom field values unless custom fields were imported. It then resolves the
 * central stock name, the cost allocation set external id and the custom field dictionary into ids
 * and values. Export maps each stock back to a central stock name, an external id and a custom
 * field dictionary built from the context.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportStockService : DataTransferStorageServiceWrapper<Stock, ImportExportStock, ImportExportStockService.Context>, IImportExportStockService
    {
        private readonly ICustomFieldService _customFieldService;
        private readonly ICostAllocationSetIdStore _caSetIdStore;
        private readonly Lazy<TimeZoneInfoView> _timeZoneLazy;

        public ImportExportStockService(IStockService service, ICustomFieldService customFieldService, IGeneralSettingsService generalSettings,
            ICostAllocationSetIdStore costAllocationSetIdStore, ObjectCopier objectCopier)
            : base(service, objectCopier)
        {
            _customFieldService = customFieldService;
            _caSetIdStore = costAllocationSetIdStore;
            // The method group becomes the Lazy factory, so the current time zone is read only
            // when first needed, which is when custom field values are converted.
            _timeZoneLazy = new Lazy<TimeZoneInfoView>(generalSettings.CurrentTimeZone);
        }

        public override ImportExportStock SetupInstance(IImportedInstance importedInstance)
        {
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(importedInstance);

            // The Include loads the existing stock's custom field values so that the callback can
            // copy them onto the imported row.
            var instance = Setup((ImportExportStock)importedInstance.Instance, importedProperties,
                query => query.Include(x => x.CustomFieldValues),
                (x, existing) =>
                {
                    /* Because we do not import or export custom field values with by default, we have to paste existing values when updating. */
                    if (!importedProperties.ContainsCustomFieldsProperty())
                    {
                        x.CustomFieldValues = existing.CustomFieldValues;
                    }
                });

            // The central stock is matched by exact name: no match gives a null CentralId, and
            // several stocks with the same name make SingleOrDefault throw.
            if (!string.IsNullOrEmpty(instance.CentralStockName))
            {
                instance.CentralId = Service.Get().SingleOrDefault(x => x.Name == instance.CentralStockName)?.Id;
            }

            // Only runs when the column was actually imported, so exports without it leave the set
            // id as Setup produced it.
            if (importedProperties.Contains(nameof(ImportExportStock.CostAllocationSetExternalId)))
            {
                instance.CostAllocationSetId = _caSetIdStore.GetSetId(instance.CostAllocationSetExternalId);
            }

            // A null dictionary makes the condition false. Otherwise the converted values replace
            // any values copied from the existing stock above.
            if (instance.CustomFields?.Count > 0)
            {
                instance.CustomFieldValues = instance.CustomFields.ToValues<StockCustomFieldValue>(
                    _customFieldService.GetCustomFieldViews(CustomFieldEntity.Stock),
                    _timeZoneLazy.Value);
            }

            return instance;
        }

        protected override ImportExportStock MapEntity(Stock entity, Context context)
        {
            var result = base.MapEntity(entity);
            // A stock with no central stock exports a null name.
            result.CentralStockName = entity.CentralStock?.Name;
            result.CostAllocationSetExternalId = _caSetIdStore.GetSetExternalId(entity.CostAllocationSetId);
            // Stored values are turned into views and keyed using the definitions from the
            // context, then copied into a new mutable dictionary.
            result.CustomFields = new Dictionary<string, object>(entity.CustomFieldValues
                .ToViews()
                .ToIdValueDictionary(context.CustomFields));

            return result;
        }

        /// <summary>
        /// The definitions are fetched here and handed to MapEntity through the context instead of
        /// being fetched inside it for each stock.
        /// </summary>
        protected override Context CreateContext() => new Context
        {
            CustomFields = _customFieldService.GetCustomFieldViews(CustomFieldEntity.Stock),
        };

        public class Context
        {
            public IReadOnlyDictionary<string, CustomFieldView> CustomFields { get; set; }
        }
    }
}
