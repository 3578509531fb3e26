using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    /// <summary>
    /// Defines a client for the StockAdministration API (OData and plain HTTP endpoints).
    /// </summary>
    public interface IStockAdministrationClient
    {
        Task<string> ConfirmDeviceLockStatusAsync(string userName, string deviceId);

        Task ConfirmDeviceOnlineAsync(string userName, string deviceId, long? lastSfiChange);

        Task ConfirmDeviceSynchronizationStatusAsync(string deviceId, bool inProgress);

        Task<bool> CheckSynchronizationStatusInProgressAsync(CancellationToken token);

        Task SynchronizationFailed(string userName, string deviceId, string reason);

        Task<IEnumerable<TranslationProxy>> GetItemTranslations(string itemId);

        Task<IEnumerable<StockHistoryProxy>> GetStockHistoriesAsync();

        Task<bool> IsVendorWithItemsAsync(string vendorId);

        Task<bool> AreItemsAssignedToManufacturerAsync(string manufacturerId);

        Task<IEnumerable<string>> GetServiceListIdsFromVendorAsync(string vendorId);

        Task<IEnumerable<ServiceList>> GetServiceListsAsync(IEnumerable<string> stocks, IEnumerable<string> vendors, IEnumerable<string> devices);

        Task<IEnumerable<TransferList>> GetTransferListsAsync(IEnumerable<string> centralStocks, IEnumerable<string> satelliteStocks, IEnumerable<string> devices);

        Task<TransferList> GetTransferListAsync(string id);

        Task<IEnumerable<ItemDeviceAssignmentProxy>> GetItemDeviceAssignmentsAsync(string stockId = null, string vendorId = null, string deviceId = null, string itemId = null, string serviceVendorId = null);

        Task<ServiceListItem> UpdateServiceListItemAsync(ServiceListItem item);

        Task<ServiceListItem> CreateServiceListItemAsync(ServiceListItem item);

        Task<ServiceList> CreateServiceListAsync(ServiceList list);

        Task<TransferList> CreateTransferListFromScriptAsync(TransferList transferList, string scriptName);

        Task<TransferListItem> CreateTransferListItemFromScriptAsync(TransferListItemProxy item, string scriptName);

        Task<TransferListItem> UpdateTransferListItemFromScriptAsync(TransferListItemProxy item, string scriptName);

        Task<string> CreateDefaultCostAllocationSetAsync();

        Task<string> CreateDefaultStockAsync();

        Task<string> CreateDemoDeviceAsync(string name);

        Task<string> CreateDemoStorageDeviceAsync(IDictionary<string, string> demoEntities);

        Task ReleaseDemoStorageDevices(IDictionary<string, string> demoEntities);

        Task CreateDemoItems(IDictionary<string, string> demoEntities);

        Task<IDictionary<string, string>> CreateDefaultCostAllocationLevelTypesAsync();

        Task<string> CreateDefaultCostAllocationLevelAsync(string costAllocationLevelTypeId);

        Task<IDictionary<string, object>> CreateCostAllocationDefinitionAsync(CostAllocationDefinitionCreateProxy caDefinition);

        Task<string> CreateItemAsync(ItemProxy item);

        Task<string> UpdateItemAsync(ItemUpdateProxy item);

        Task<string> CreateItemTranslationAsync(string itemId, TranslationProxy translation);

        Task<string> UpdateItemTranslationAsync(string itemId, TranslationProxy translation);

        Task<string> CreateSparePartRelationAsync(SparePartRelationProxy sparePartRelation);

        Task<string> CreateAssemblyItemRelationAsync(AssemblyItemRelationProxy assemblyItemRelation);

        Task<string> UpdateItemSparePartsAsync(IEnumerable<SparePartRelationProxy> itemSpareParts);

        Task<string> DeleteItemSparePartsAsync(string itemId);

        Task<string> UpdateItemAssembliesAsync(IEnumerable<AssemblyItemRelationProxy> assemblyItemRelations);

        Task<string> DeleteItemAssembliesAsync(string assemblyId);

        Task<string> DeleteCostAllocationInstanceUserRelationsAsync(string userId, string userGroupId);

        Task DeleteManyCostAllocationInstanceUserRelationsAsync(IEnumerable<string> usersIds);

        Task<string> DeleteCostAllocationInstanceUserGroupRelationsAsync(string userGroupId);

        Task DeleteManyCostAllocationInstanceUserGroupRelationsAsync(IEnumerable<string> userGroupIds);

        Task CreateDefaultItemCategoriesAsync();

        Task<string> CreateDefaultCostAllocationDefinitionAsync(int number, string costAllocationLevelId);

        Task<IEnumerable<string>> GetCostAllocationLevelIdsAsync();

        Task<StockProxy> GetStockAsync(string stockId, string stockName);

        Task<IEnumerable<StockProxy>> GetStocksAsync();

        Task<DeviceProxy> GetDeviceAsync(string deviceId);

        Task<IEnumerable<DeviceProxy>> GetDevicesAsync();

        Task<IEnumerable<DeviceProxy>> GetDevicesAsync(params string[] ids);

        Task<IEnumerable<DeviceEntryProxy>> GetAnalyticsDeviceInfo();

        Task<IEnumerable<StorageDeviceEntryProxy>> GetStorageDeviceEntriesAsync();

        Task<IReadOnlyDictionary<string, AddressProxy>> GetStocksDeliveryAddress();

        Task<IReadOnlyDictionary<string, string>> GetItemCategoryNames();

        Task<IReadOnlyDictionary<string, string>> GetPickListNames();

        Task<IEnumerable<PickListProxy>> GetPickListsDataAsync(bool activeOnly = false);

        Task<IEnumerable<PickListProxy>> GetPickListsSimpleAsync();

        Task<string> CreatePickListAsync(PickListProxy proxy);

        Task<string> UpdatePickListAsync(PickListProxy proxy);

        Task DeletePickListAsync(PickListProxy proxy);

        Task<IReadOnlyDictionary<string, string>> GetCostAllocationLevelsAsync();

        Task<IEnumerable<CostAllocationLevelProxy>> GetCostAllocationLevelsDataAsync();

        Task<IReadOnlyDictionary<string, string>> GetCostAllocationSetsAsync();

        Task<IEnumerable<CostAllocationInstanceDefinitionProxy>> GetCostAllocationInstanceDefinitionsAsync(string caSetId);

        Task<IEnumerable<CostAllocationInstanceProxy>> GetCostAllocationInstancesDataAsync(string caSetId);

        Task<string> UpdateCostAllocationInstancesDataAsync(IEnumerable<CostAllocationInstanceProxy> caInstances, string caSetId);

        Task<string> DeleteCostAllocationInstancesDataAsync(IEnumerable<CostAllocationInstanceProxy> caInstances, string caSetId);

        Task<string> UpdateCostAllocationInstanceRestrictionsDataAsync(IEnumerable<CostAllocationInstanceProxy> caInstanceRescrictions, string caSetId);

        Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetStockSettingDefaultsAsync();

        Task<IReadOnlyDictionary<string, NameProxy>> GetItemNames();

        Task<int> GetItemsCount();

        Task<IReadOnlyDictionary<string, string>> GetCostAllocationDefinitionNames();

        Task<IEnumerable<ServiceListProxy>> GetServiceListsForVendorAsync(string vendorId);

        Task<IEnumerable<CoastAllocationDefinitionProxy>> GetCostAllocationDefinitionsWithLevelsAsync();

        Task<IEnumerable<CategoryProxy>> GetCategoriesAsync();

        Task<IEnumerable<CategoryProxy>> GetCategoryHierarchyAsync();

        Task<IEnumerable<Domain.Model.CustomFieldView>> GetItemCustomFieldsAsync();

        Task<IEnumerable<ItemCustomFieldValueBaseProxy>> GetItemCustomFieldValuesAsync(IEnumerable<string> itemIds);

        Task<IEnumerable<ItemIdentificationProxy>> GetItemsIdentifications(IEnumerable<string> itemIds);

        Task<ItemInfoProxy> GetItemByExternalIdAsync(string itemId, string vendorId, string deviceId, bool released, bool isConsignment);

        Task<ItemInfoProxy> GetItemAsync(string itemId);

        Task<ItemInfoProxy> GetItemByExternalIdAsync(string externalId);

        Task<ItemInfoProxy> GetItemAsync(string itemId, string vendorId);

        Task<ItemInfoProxy> GetItemOrderPropertiesAsync(string itemId);

        Task<ServiceItemProxy> GetServiceItemByExternalIdAsync(string itemId, string deviceId, bool released, bool isConsignment);

        Task<IEnumerable<ItemInfoProxy>> GetItemsAsync(string vendorId = null, string serviceVendorId = null, bool assignedToDeviceOnly = false, bool appendCustomFields = false);

        Task<IEnumerable<ItemInfoProxy>> GetVendorItemsAsync(string vendorId);

        Task<IEnumerable<string>> GetAssemblyIdsAsync();

        Task<AssemblyItemProxy> GetAssemblyItemAsync(string externalId);

        Task<IReadOnlyDictionary<string, string>> GetItemCategories();

        Task<IReadOnlyDictionary<string, string>> GetConsignmentItemUoms();

        Task<IReadOnlyDictionary<string, LeadTimesInHoursProxy>> GetItemsLeadTimeInHoursAsync(IReadOnlyCollection<string> itemIds);

        Task<bool> GetItemDeviceIsConsignment(string itemId, string deviceId);

        Task SendEmailItemAddToPurchaseNotification(IReadOnlyCollection<(string itemId, string deviceId, decimal neededPurchaseQuantity, string messageTemplate, string ccRecipient)> notifications);

        Task<int> GetMaximalItemQuantityOnDeviceForService(string itemId, string deviceId);

        Task<bool> IsSerializedItemAvailableForService(string itemId, string deviceId, string serialNumber);

        Task<bool> IsSerialNumberAvailable(string itemId, string deviceId, string serialNumber);

        Task<IEnumerable<SerializedItemsProxy>> GetSerializedItems();

        Task<(string serializedItemId, string itemId)[]> UpdateSerializedItems((string itemId, string serialNumber)[] serializedItems, SerializedInstanceStatus status);

        Task<IReadOnlyCollection<EventItemInfoProxy>> GetItemEventInfoProxies(IEnumerable<string> vendors = null, IEnumerable<string> serviceVendors = null, IEnumerable<string> items = null);

        Task<EventItemInfoProxy> GetItemEventInfoProxy(string itemId, string serialNumber);
    }

    /// <summary>
    /// Creates the StockAdministration clients.
    /// </summary>
    public interface IStockAdministrationClientFactory
    {
        IStockAdministrationClient Create(string accessToken = null, TimeSpan? requestTimeout = null);

        IAssignmentsClient CreateAssignmentsClient(string accessToken);

        IStockLocationsClient CreateLocationsClient(string accessToken);

        IPickedItemLocationsClient CreatePickedItemsLocationsClient(string accessToken);

        IOrderingStockClient CreateOrderingClient();
    }

    /// <summary>
    /// Defines a client for the reporting stock locations API.
    /// </summary>
    public interface IStockLocationsClient
    {
        Task<IEnumerable<ReportingStockLocationsProxy>> Get(string[] stockNames = null, string[] itemIds = null, string[] itemNames = null, string[] deviceNames = null);
    }
}
