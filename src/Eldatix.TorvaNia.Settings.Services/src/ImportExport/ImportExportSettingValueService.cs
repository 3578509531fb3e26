/*
 * Imports and exports setting values through a generic data-transfer wrapper, adding module
 * defaults on export and filtering protected settings in both directions. On export, Query reads
 * stored values, appends defaults from the stock, purchase, access-control and import-items
 * clients plus in-code groups, and rewrites identification field values; MapEntity turns the
 * device administrator value into a login. On import, SetupManyInstances turns device
 * administrator user ids into user names. Add and Update both go through UpdateMany, which fills
 * group data for new settings from the defaults and resets the custom order counter when its range
 * start changes. UpdateMany then writes every accepted row in one AddOrUpdateMany call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.ImportExport;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.Integration.ImportItems.Client;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.Integration.ImportItems.Client.Proxies;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Settings.Services.ImportExport
{
    public class ImportExportSettingValueService: DataTransferStorageServiceWrapper<SettingValue, SettingValue>,IImportExportSettingValueService
    {
        /// <summary>
        /// Setting ids this class checks against directly; most of them are also placed in
        /// CannotUpdateEntities below.
        /// </summary>
        private const string DeviceAdministrationSettingValueId = "DeviceAdministrator";
        private const string ToolsUnitedSessionIdSettingValueId = "SessionId";
        private const string GlobalLineUserNameSettingValueId = "UserName";
        private const string GlobalLinePasswordSettingValueId = "Password";
        private const string GlobalLineUrlSettingValueId = "Url";
        private const string GlobalLineClientIdSettingValueId = "ClientId";
        private const string GlobalLineClientSecretSettingValueId = "ClientSecret";
        private const string GlobalLineTenantIdSettingValueId = "TenantId";
        private const string GlobalLineUserIdSettingValueId = "UserId";

        /// <summary>
        /// UpdateMany uses the first two ids to reset the order counter when the range start
        /// changes on import.
        /// </summary>
        public const string CustomOrderIdRangeFromSettingValueId = "CustomOrderIdRangeFrom";
        public const string CustomOrderIdCurrentValueSettingValueId = "CustomOrderIdCurrentValue";
        public const string SynchronizationPeriodSettingValueId = "SynchronizationPeriod";

        /// <summary>
        /// Setting ids that Query drops from exports and UpdateMany skips on import; filled in the
        /// static constructor.
        /// </summary>
        private static readonly HashSet<string> CannotUpdateEntities;
        /// <summary>
        /// The six identification field ids whose values are stored with a "CustomField" prefix and
        /// exchanged without it.
        /// </summary>
        internal static readonly HashSet<string> ItemIdentificationEntities;

        static ImportExportSettingValueService()
        {
            CannotUpdateEntities = new HashSet<string>
            {
                SynchronizationPeriodSettingValueId,
                CustomOrderIdCurrentValueSettingValueId,
                "ServiceAccessUntil",
                "IsSAMLEnabled",
                "SAMLLoginUrl",
                "SAMLLogoutUrl",
                "SAMLCertificateThumbprint",
                ToolsUnitedSessionIdSettingValueId,
                GlobalLineClientIdSettingValueId,
                GlobalLineClientSecretSettingValueId,
                GlobalLineTenantIdSettingValueId,
                GlobalLineUserIdSettingValueId,
                GlobalLineUserNameSettingValueId,
                GlobalLinePasswordSettingValueId,
                GlobalLineUrlSettingValueId,
                "ItemIdentification"
            };

            // Every customer group setting id is protected as well; the HashSet ignores ids that
            // are already present.
            foreach (var id in CustomerSettingsGroup.SettingIds)
            {
                CannotUpdateEntities.Add(id);
            }

            ItemIdentificationEntities = new HashSet<string>()
            {
                "DailyUseItemIdentificationField1",
                "DailyUseItemIdentificationField2",
                "DailyUseItemIdentificationField3",
                "AdministrationItemIdentificationField1",
                "AdministrationItemIdentificationField2",
                "AdministrationItemIdentificationField3"
            };
        }

        private readonly IAccessControlUserIdStore _accessControlUserIdStore;
        private readonly ISettingValueService _service;
        private readonly ISettingGroupRepository _settingGroupRepository;
        private readonly Lazy<IStockAdministrationClient> _stockClientLazy;
        private readonly Lazy<IAccessControlClient> _accessControlClientLazy;
        private readonly Lazy<IPurchaseClient> _purchaseClientLazy;
        private readonly Lazy<IImportItemsSettingsClient> _importItemsSettingsClientLazy;

        /// <summary>
        /// Each client is built by its factory on first access and reused afterwards, so a call
        /// that needs no defaults creates no clients.
        /// </summary>
        private IStockAdministrationClient StockClient => _stockClientLazy.Value;
        private IAccessControlClient AccessControlClient => _accessControlClientLazy.Value;
        private IPurchaseClient PurchaseClient => _purchaseClientLazy.Value;
        private IImportItemsSettingsClient ImportItemsClient => _importItemsSettingsClientLazy.Value;

        public ImportExportSettingValueService(
           ISettingValueService service,
           ISettingGroupRepository settingGroupRepository,
           IAccessControlUserIdStore accessControlUserIdStore,
           IStockAdministrationClientFactory stockAdministrationClientFactory,
           IPurchaseClientFactory purchaseClientFactory,
           IAccessControlClientFactory accessControlClientFactory,
           IImportItemsSettingsClientFactory importItemsSettingsClientFactory,
           ObjectCopier objectCopier)
            : base(service, objectCopier)
        {
            _service = service;
            _settingGroupRepository = settingGroupRepository;
            _accessControlUserIdStore = accessControlUserIdStore;
            // The user id store is prepared here, before any conversion calls GetUserName or
            // GetUserLogin on it.
            _accessControlUserIdStore.FillIfRequired();
            _stockClientLazy = new Lazy<IStockAdministrationClient>(() => stockAdministrationClientFactory.Create());
            _purchaseClientLazy = new Lazy<IPurchaseClient>(purchaseClientFactory.Create);
            _accessControlClientLazy = new Lazy<IAccessControlClient>(accessControlClientFactory.Create);
            _importItemsSettingsClientLazy = new Lazy<IImportItemsSettingsClient>(importItemsSettingsClientFactory.Create);
        }

        public override SettingValue SetupInstance(IImportedInstance importedInstance)
        {
            // Delegates to the batch path; Single throws unless exactly one result comes back.
            return SetupManyInstances(Methods.The(importedInstance)).Single().Value;
        }

        public IDictionary<IImportedInstance, SettingValue> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // The imported property list is read from the first instance and applied to all of
            // them; an empty collection makes First throw.
            var properties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            // Keys are the SettingValue objects themselves, so each result of SetupMany can be
            // traced back to its import record.
            var instancesCache = instances.ToDictionary(x => (SettingValue)x.Instance, x => x);

            return SetupMany(instancesCache.Keys, properties).ToDictionary(x => instancesCache[x.Key],
                x =>
                {
                    var result = x.Value;
                    // A device administrator value without a backslash is passed to GetUserName;
                    // for example "1234" is replaced, while "a\\b" is kept as it stands.
                    if (result.Id == DeviceAdministrationSettingValueId &&
                        !String.IsNullOrEmpty(result.Value) &&
                        !result.Value.Contains("\\"))
                    {
                        result.Value = _accessControlUserIdStore.GetUserName(result.Value);
                    }
                    return result;
                });
        }

        /// <summary>
        /// Export counterpart of the import conversion: the device administrator value is replaced
        /// in place by the store's GetUserLogin result, and other settings pass through unchanged.
        /// </summary>
        protected override SettingValue MapEntity(SettingValue entity)
        {
            if (entity.Id == DeviceAdministrationSettingValueId)
            {
                entity.Value = _accessControlUserIdStore.GetUserLogin(entity.Value);
            }

            return entity;
        }

        public override void Add(SettingValue instance)
        {
            AddMany(Methods.The(instance));
        }

        public override bool Delete(string id)
        {
            // Single throws when no setting, or more than one, has this id.
            var entity = Get().Single(x => x.Id == id);
            DeleteMany(Methods.The(entity));

            return true;
        }

        /// <summary>
        /// Each given entity is deleted one at a time through Service.Delete.
        /// </summary>
        public void DeleteMany(IReadOnlyCollection<SettingValue> entities)
        {
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var existingEntities = Service.Get().Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id)).ToArray();
            foreach (var instance in entities)
            {
                Service.Delete(instance);
            }
        }

        /// <summary>
        /// Settings are never created on their own: added rows take the update path, which creates
        /// a value only where a module default names its group.
        /// </summary>
        public void AddMany(IReadOnlyCollection<SettingValue> entities)
        {
            UpdateMany(entities);
        }

        /// <summary>
        /// The id argument is not used: the instance's own Id decides what is written, and the
        /// result is always true.
        /// </summary>
        public override bool Update(SettingValue instance, string id)
        {
            UpdateMany(Methods.The(instance));
            return true;
        }

        public void UpdateMany(IReadOnlyCollection<SettingValue> entities)
        {
            // Returns before any repository or client call when there is nothing to write.
            if (entities == null || !entities.Any())
            {
                return;
            }
            // Maps each group Id to its InternalId, which new settings need in
            // SettingGroupInternalId.
            var groupIds = _settingGroupRepository.Get().Select(x => new { x.Id, x.InternalId }).ToDictionary(x => x.Id, x => x.InternalId);

            // Blocks until all four module clients have answered.
            var settingDefaultsDictionary = RetrieveSettingDefaultsAsync().Result;
            // Flattened by setting Id; ToDictionary throws if two groups return the same setting
            // Id.
            var defaultSettingValues = settingDefaultsDictionary.SelectMany(x => x.Value).ToDictionary(x => x.Id);
            // Snapshot of stored values, taken before anything is written, used to tell new
            // settings from existing ones.
            var currentSettingValues = _service.Get().Select(x => new { x.Id, x.SettingGroupId, x.Value }).ToDictionary(x => x.Id);

            var settingsListToUpdate = new List<SettingValue>();
            foreach (var entity in entities)
            {
                // Protected settings in the import are dropped silently.
                if (CannotUpdateEntities.Contains(entity.Id))
                {
                    continue;
                }

                // A row without a group counts as new. It is skipped if its id is already stored,
                // if no module default has that id, or if the default's group is not in the
                // repository. Rows that already carry a group go straight on.
                if (string.IsNullOrEmpty(entity.SettingGroupId))
                {
                    if (currentSettingValues.ContainsKey(entity.Id) || !defaultSettingValues.TryGetValue(entity.Id, out var setting)
                        || !groupIds.TryGetValue(setting.SettingGroupId, out var settingGroupInternalId))
                    {
                        continue;
                    }
                    entity.SettingGroupId = setting.SettingGroupId;
                    entity.SettingGroupInternalId = settingGroupInternalId;
                    // Allowed values and data type come from the default only where the imported
                    // row left them null.
                    entity.AllowedValues ??= setting.AllowedValues;
                    entity.DataType ??= setting.DataType;
                }

                // For example, stored range start "1000" and imported "5000" queue the
                // CustomOrderIdCurrentValue default too, so the counter is written back to its
                // default. This happens even though that id is protected from direct import. An
                // equal value, or no stored value, causes no reset.
                if (string.Equals(entity.Id, CustomOrderIdRangeFromSettingValueId))
                {
                    if (currentSettingValues.TryGetValue(entity.Id, out var currentSettingValue)
                        && !string.Equals(entity.Value, currentSettingValue.Value)
                        && defaultSettingValues.TryGetValue(CustomOrderIdCurrentValueSettingValueId, out var currentCustomOrderIdValue))
                    {
                        settingsListToUpdate.Add(currentCustomOrderIdValue);
                    }
                }

                // Bare numeric identification values are put back into stored "CustomField" form
                // before saving.
                UpdateIdentificationFieldsForImport(entity);

                settingsListToUpdate.Add(entity);

            }

            // One batch write covers every accepted row, including a queued counter reset.
            _service.AddOrUpdateMany(settingsListToUpdate);
        }

        /// <summary>
        /// Protected ids are filtered before the base query and again after the concatenation,
        /// because module and in-code defaults can contain them too.
        /// </summary>
        protected override IQueryable<SettingValue> Query(IQueryable<SettingValue> queryable)
        {
            // ToList materializes the stored rows so the export rewrite below changes the objects
            // that are returned.
            var entities = base.Query(queryable.Where(x => !CannotUpdateEntities.Contains(x.Id))).ToList();

            var defaultValuesDictionary = RetrieveSettingDefaultsAsync().Result;
            var extraDefaultValues = defaultValuesDictionary.SelectMany(x => x.Value).ToList();
            // A default is exported only when no stored value has the same (group, id) pair; the
            // same Id under another group does not suppress it.
            var existingKeys = new HashSet<(string SettingGroupId, string Id)>(entities.Select(v => (v.SettingGroupId, v.Id)));
            var entitiesWithDefaultValuesToExport = extraDefaultValues
                .Where(dv => !existingKeys.Contains((dv.SettingGroupId, dv.Id)));

            // Only stored rows are rewritten; appended defaults are exported as they are.
            UpdateIdentificationFieldsForExport(entities);

            return entities.Concat(entitiesWithDefaultValuesToExport).Where(x => !CannotUpdateEntities.Contains(x.Id)).AsQueryable();
        }

        public IReadOnlyCollection<SettingValue> GetMany()
        {
            return Get().ToArray();
        }

        /// <summary>
        /// Collects defaults keyed by group id from the four module clients, awaited one after
        /// another, copying each entry into a new SettingValue. Dictionary.Add throws if two
        /// modules return the same group key. The in-code groups below use the indexer and
        /// overwrite any module entry with the same key.
        /// </summary>
        private async Task<IReadOnlyDictionary<string, List<SettingValue>>> RetrieveSettingDefaultsAsync()
        {
            var groupIds = new Dictionary<string, List<SettingValue>>();

            // ConfigureAwait(false) lets each continuation resume without the captured context,
            // which callers blocking on .Result would otherwise hold.
            var stockDefaults = await StockClient.GetStockSettingDefaultsAsync().ConfigureAwait(false);
            foreach (var p in stockDefaults)
            {
                groupIds.Add(p.Key, p.Value.Select(g => new SettingValue()
                {
                    Id = g.Id,
                    SettingGroupId = g.SettingGroupId,
                    DataType = g.DataType,
                    AllowedValues = g.AllowedValues,
                    Value = g.Value
                }).ToList());
            }

            var purchaseDefaults = await PurchaseClient.GetPurchaseSettingDefaultsAsync().ConfigureAwait(false);
            foreach (var p in purchaseDefaults)
            {
                groupIds.Add(p.Key, p.Value.Select(g => new SettingValue()
                {
                    Id = g.Id,
                    SettingGroupId = g.SettingGroupId,
                    DataType = g.DataType,
                    AllowedValues = g.AllowedValues,
                    Value = g.Value
                }).ToList());
            }

            var accessControlDefaults = await AccessControlClient.GetAccessControlSettingDefaultsAsync().ConfigureAwait(false);
            foreach (var p in accessControlDefaults)
            {
                groupIds.Add(p.Key, p.Value.Select(g => new SettingValue()
                {
                    Id = g.Id,
                    SettingGroupId = g.SettingGroupId,
                    DataType = g.DataType,
                    AllowedValues = g.AllowedValues,
                    Value = g.Value
                }).ToList());
            }

            var importItemsDefaults = await ImportItemsClient.GetSettingDefaultsAsync().ConfigureAwait(false);
            foreach (var p in importItemsDefaults)
            {
                groupIds.Add(p.Key, p.Value.Select(g => new SettingValue()
                {
                    Id = g.Id,
                    SettingGroupId = g.SettingGroupId,
                    DataType = g.DataType,
                    AllowedValues = g.AllowedValues,
                    Value = g.Value
                }).ToList());
            }

            // Update all settings that are available in the code - but might have had not been updated in DB
            groupIds["CustomerSettingsGroup"] = SettingGroup.GetDefaultValues<CustomerSettingsGroup>();
            groupIds["GeneralSettings"] = SettingGroup.GetDefaultValues<GeneralSettings>();
            groupIds[DiagnosticsSettings.SettingGroupId] = SettingGroup.GetDefaultValues<DiagnosticsSettings>();
            groupIds["CustomerSettingsGroup"] = SettingGroup.GetDefaultValues<CustomerSettingsGroup>();

            return groupIds;
        }

        /// <summary>
        /// For example "CustomField3" becomes "3"; Replace removes every occurrence, not just the
        /// prefix, and null values are skipped by the ?. check.
        /// </summary>
        private void UpdateIdentificationFieldsForExport(List<SettingValue> entities)
        {
            var entitiesChanged = entities
                .Where(x=>ItemIdentificationEntities.Contains(x.Id)&&
                          x.Value?.StartsWith("CustomField") == true);
            
            foreach (var value in entitiesChanged)
            {
                value.Value = value.Value.Replace("CustomField", string.Empty);
            }
        }

        private void UpdateIdentificationFieldsForImport(SettingValue entity)
        {
            if (!ItemIdentificationEntities.Contains(entity.Id) || string.IsNullOrEmpty(entity.Value))
            {
                return;
            }

            // For example "7" becomes "CustomField7" and "CF7" becomes "CustomFieldCF7"; values
            // such as "Name" or "CustomField7" are left unchanged.
            if (Regex.IsMatch(entity.Value, @"^(CF\d+|\d+)$"))
            {
                entity.Value = $"CustomField{entity.Value}";
            }               
        }
    }
}
