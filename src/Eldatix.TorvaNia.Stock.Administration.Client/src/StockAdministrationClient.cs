/*
 * Wraps the stock administration service behind IStockAdministrationClient and reaches it in two
 * ways. Most members go through one Simple.OData client, built on first use and shared by all of
 * them, using typed fluent queries, untyped set names, raw OData URL strings or bound actions. The
 * others send JSON directly with a short-lived HttpClient against AdministrationBaseUri, and each
 * of those fetches its own bearer token and disposes its client when done. Untyped entries are
 * mapped into proxy objects through helpers such as AsString, AsInt, AsBool and AsObject, and
 * string arguments written into raw $filter text go through EscapeODataString first. Several raw
 * filters start with a clause that is always true, so each optional criterion can simply append "
 * and (...)".
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client
{

  using Domain.Model;
  using Domain.Model.Lookups;
  using Extensions;
  using Infrastructure.OData;
  using ODataClient = Eldatix.TorvaNia.Infrastructure.OData.ODataClient;
  using Proxies;
  using Simple.OData.Client;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Dynamic;
  using System.Linq;
  using System.Net;
  using System.Net.Http;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  using Eldatix.TorvaNia.Stock.Lookups;
  using Configuration;
  using Infrastructure.Data;
  using Newtonsoft.Json;
  using Security;

  /// <summary>
  /// The constructor is internal, so instances are created from inside this assembly and callers
  /// work through the interface. The only instance state is the lazily built OData client.
  /// </summary>
  public class StockAdministrationClient : IStockAdministrationClient
  {

    /// <summary>
    /// The OData client is built on first use, not in the constructor. Lazy's default mode builds
    /// it once even under concurrent access. If the factory throws, the same exception is cached
    /// and rethrown on every later access.
    /// </summary>
    private readonly Lazy<ODataClient> _lazyClient;

    /// <summary>
    /// Every OData-based member reads this property. The first read runs GetODataClient through the
    /// Lazy, and later reads reuse the same client, so configuration is fixed after that first
    /// call.
    /// </summary>
    private ODataClient _administrationClient => _lazyClient.Value;

    /// <summary>
    /// The token and timeout are captured here and used only when the OData client is first built.
    /// </summary>
    internal StockAdministrationClient(string accessToken, TimeSpan? requestTimeout)
    {

      // No request is made and ConnectivitySettings is not read here. Both arguments are only
      // captured by the lambda, so a bad setting shows up on the first member call, not at
      // construction.
      _lazyClient = new Lazy<ODataClient>(() => GetODataClient(accessToken, requestTimeout));
    }

    public async Task<string> ConfirmDeviceLockStatusAsync(string userName, string deviceId)
    {
      // The scalar is read as DeviceStatus and returned as its member name.
      return (await _administrationClient.Client.For("Device").Action("ConfirmLockStatus").Set(new { userName = userName, deviceId = deviceId }).ExecuteAsScalarAsync<DeviceStatus>()).ToString();
    }

    /// <summary>
    /// The task is returned without await. If building the OData client throws, that exception is
    /// thrown straight out of this call instead of being carried in a returned task, unlike in the
    /// awaiting neighbours.
    /// </summary>
    public Task ConfirmDeviceOnlineAsync(string userName, string deviceId, long? lastSfiChange)
    {
      return _administrationClient.Client.For("Device").Action("ConfirmDeviceOnline").Set(new { userName = userName, deviceId = deviceId, lastSfiChange = lastSfiChange }).ExecuteAsync();
    }

    /// <summary>
    /// Unlike the other device actions here, no user name is sent, only the device id and the
    /// in-progress flag.
    /// </summary>
    public async Task ConfirmDeviceSynchronizationStatusAsync(string deviceId, bool inProgress)
    {
      await _administrationClient.Client.For("Device").Action("ConfirmSynchronizationStatus").Set(new { deviceId = deviceId, inProgress = inProgress }).ExecuteAsync();
    }

    /// <summary>
    /// This is the only member of the class that accepts a cancellation token. It is handed to the
    /// scalar execution so the caller can abandon the wait for the boolean.
    /// </summary>
    public async Task<bool> CheckSynchronizationStatusInProgressAsync(CancellationToken token)
    {
      return await _administrationClient.Client.For("Device").Action("CheckSynchronizationStatusInProgress").ExecuteAsScalarAsync<bool>(token);
    }

    /// <summary>
    /// The name has no Async suffix, but it still returns an awaitable task. The reason text
    /// travels as an action parameter next to the user and device ids.
    /// </summary>
    public async Task SynchronizationFailed(string userName, string deviceId, string reason)
    {
      await _administrationClient.Client.For("Device").Action("SynchronizationFailed").Set(new { userName = userName, deviceId = deviceId, reason = reason }).ExecuteAsync();
    }

    /// <summary>
    /// A null itemId prints as nothing inside the literal, because EscapeODataString returns null,
    /// so the filter becomes ItemId eq '' rather than throwing.
    /// </summary>
    public async Task<IEnumerable<TranslationProxy>> GetItemTranslations(string itemId)
    {
      var expression = $"ItemTranslations?&$filter=(ItemId eq '{EscapeODataString(itemId)}')";
      var values = await _administrationClient.Client.FindEntriesAsync(expression);
      // Only CultureCode and Translation are mapped, so the proxies do not carry the item id.
      // Select is deferred and builds new proxies each time the caller enumerates.
      return values.Select(entry =>
        new TranslationProxy
        {
          CultureCode = entry.AsString("CultureCode"),
          Translation = entry.AsString("Translation")
        });
    }

    public async Task<IEnumerable<StockHistoryProxy>> GetStockHistoriesAsync()
    {
      // The set name alone is the whole request. No filter, select or ordering is set here, so
      // every stock history row the service returns is mapped.
      var expression = "StockHistories";
      var values = await _administrationClient.Client.FindEntriesAsync(expression);

      // Select is deferred, so the InvalidCastException for a missing TimeStamp, Quantity, Value
      // or past value is thrown when the caller enumerates the result, not at the await.
      // Consumption, AverageConsumption and Turnover may be null. The two flags default to false.
      return values.Select(x => new StockHistoryProxy()
      {
        Id = x.AsString("Id"),
        TimeStamp = x.AsDateTimeOffset("TimeStamp") ?? throw new InvalidCastException("TimeStamp must have a value."),
        Rule = x.AsString("Rule"),
        ItemType = x.AsString("ItemType"),
        StockId = x.AsString("StockId"),
        StockName = x.AsString("StockName"),
        Quantity = x.AsInt("Quantity") ?? throw new InvalidCastException("Quantity must have a value"),
        Value = x.AsDecimal("Value") ?? throw new InvalidCastException("Value must have a value"),
        OneMonthAgoValue = x.AsDecimal("OneMonthAgoValue") ?? throw new InvalidCastException("OneMonthAgoValue must have a value"),
        TwoMonthsAgoValue = x.AsDecimal("TwoMonthsAgoValue") ?? throw new InvalidCastException("TwoMonthsAgoValue must have a value"),
        Consumption = x.AsDecimal("Consumption"),
        AverageConsumption = x.AsDecimal("AverageConsumption"),
        Turnover = x.AsDecimal("Turnover"),
        ItemIsAssembly = x.AsBool("ItemIsAssembly").GetValueOrDefault(),
        ItemIsSerialized = x.AsBool("ItemIsSerialized").GetValueOrDefault()
      });
    }

    /// <summary>
    /// Returns true when the vendor supplies or calibrates at least one item. The lambda filter is
    /// translated into an OData $filter by the typed query API.
    /// </summary>
    public async Task<bool> IsVendorWithItemsAsync(string vendorId)
    {
      // Only Id is selected to keep the payload small. An item counts if the vendor is either its
      // supplier or its service calibration vendor.
      var items = await _administrationClient.Client.For<Item>()
          .Select(item => item.Id)
          .Filter(item => item.VendorItem.VendorId == vendorId
                          || (item.HasServiceCalibration == true && item.ServiceCalibration != null &&
                              item.ServiceCalibration.ServiceVendorId == vendorId))
          .FindEntriesAsync();

      // The matching Ids have already been fetched by the await above. Any only checks that at
      // least one came back, e.g. one entry gives true and none gives false.
      return items.Any();
    }

    public async Task<bool> AreItemsAssignedToManufacturerAsync(string manufacturerId)
    {
      // A server-side count avoids transferring the matching rows.
      var numberOfItems = await _administrationClient.Client.For<Item>()
          .Select(item => item.Id)
          .Filter(item => item.ManufacturerItem.ManufacturerId == manufacturerId)
          .Count()
          .FindScalarAsync<int>();
      // For example, a count of 3 gives true and 0 gives false. No item data is materialized on
      // the client.
      return numberOfItems > 0;
    }

    /// <summary>
    /// Only Id is selected, so the typed ServiceList objects that come back are empty apart from
    /// their Id.
    /// </summary>
    public async Task<IEnumerable<string>> GetServiceListIdsFromVendorAsync(string vendorId)
    {
      var serviceList = await _administrationClient.Client.For<ServiceList>()
          .Filter(list => list.VendorId == vendorId)
          .Select(list => list.Id)
          .FindEntriesAsync();
      // Deferred projection over the already fetched lists, yielding just the id strings.
      return serviceList.Select(o => o.Id);
    }

    /// <summary>
    /// Service lists are always returned with their Items expanded. The three id collections narrow
    /// the result independently, and an argument of null behaves the same as an empty collection.
    /// </summary>
    public Task<IEnumerable<ServiceList>> GetServiceListsAsync(IEnumerable<string> stocks, IEnumerable<string> vendors, IEnumerable<string> devices)
    {
      var tempQuery = _administrationClient.Client.For<ServiceList>()
          .Expand(list => list.Items);

      // A null or empty collection leaves that dimension unrestricted. Within a dimension the ids
      // are ORed, and each non-empty dimension adds its own filter to the query.
      if (stocks != null && stocks.Any())
      {
        // Each group needs its own fresh flag. If the flag were already false, the first call
        // would see the null seed and return null, and every later call would keep returning null,
        // so the group would end up with no predicate.
        var first = true;
        // For stocks {"s1","s2"} the fold yields list.StockId == "s1" | list.StockId == "s2". Each
        // lambda captures its own stockId parameter, so each predicate keeps its own id.
        var stockFilterExpression = stocks
            .Aggregate<string, ODataExpression<ServiceList>>(null, (current, stockId) => ODataExpressionOr(current, new ODataExpression<ServiceList>(list => list.StockId == stockId), ref first));

        // The stocks sequence is enumerated twice, once by Any and once by Aggregate, so a lazily
        // computed sequence is evaluated twice.
        tempQuery = tempQuery.Filter(stockFilterExpression);
      }

      if (vendors != null && vendors.Any())
      {
        var first = true;
        // The same fold for vendor ids: vendors {"v1"} give just list.VendorId == "v1", since a
        // single id never reaches the OR branch.
        var vendorFilterExpression = vendors
            .Aggregate<string, ODataExpression<ServiceList>>(null, (current, vendorId) => ODataExpressionOr(current, new ODataExpression<ServiceList>(list => list.VendorId == vendorId), ref first));

        tempQuery = tempQuery.Filter(vendorFilterExpression);
      }

      if (devices != null && devices.Any())
      {
        var first = true;
        // The same fold for device ids, with its own flag for the reason given above.
        var deviceFilterExpression = devices
            .Aggregate<string, ODataExpression<ServiceList>>(null, (current, deviceId) => ODataExpressionOr(current, new ODataExpression<ServiceList>(list => list.DeviceId == deviceId), ref first));

        tempQuery = tempQuery.Filter(deviceFilterExpression);
      }

      // The query is sent only here. With all three collections null or empty, every service list
      // is returned with its items.
      return tempQuery.FindEntriesAsync();
    }

    /// <summary>
    /// Follows the same pattern as GetServiceListsAsync, over satellite stock, central stock and
    /// device ids. The satellite filter is added before the central one, the reverse of the
    /// parameter order.
    /// </summary>
    public Task<IEnumerable<TransferList>> GetTransferListsAsync(IEnumerable<string> centralStocks, IEnumerable<string> satelliteStocks, IEnumerable<string> devices)
    {
      var tempQuery = _administrationClient.Client.For<TransferList>()
          .Expand(list => list.Items);

      if (satelliteStocks != null && satelliteStocks.Any())
      {
        // A separate flag for the satellite group. The central and device groups below start their
        // own.
        var first = true;
        var stockFilterExpression = satelliteStocks
            .Aggregate<string, ODataExpression<TransferList>>(null, (current, stockId) => ODataExpressionOr(current, new ODataExpression<TransferList>(list => list.SatelliteStockId == stockId), ref first));
        tempQuery = tempQuery.Filter(stockFilterExpression);
      }

      if (centralStocks != null && centralStocks.Any())
      {
        var first = true;
        var stockFilterExpression = centralStocks
            .Aggregate<string, ODataExpression<TransferList>>(null, (current, stockId) => ODataExpressionOr(current, new ODataExpression<TransferList>(list => list.CentralStockId == stockId), ref first));
        tempQuery = tempQuery.Filter(stockFilterExpression);
      }

      if (devices != null && devices.Any())
      {
        var first = true;
        var deviceFilterExpression = devices
            .Aggregate<string, ODataExpression<TransferList>>(null, (current, deviceId) => ODataExpressionOr(current, new ODataExpression<TransferList>(list => list.DeviceId == deviceId), ref first));
        tempQuery = tempQuery.Filter(deviceFilterExpression);
      }

      // With no restriction given, every transfer list is returned with its items expanded.
      return tempQuery.FindEntriesAsync();
    }

    public Task<TransferList> GetTransferListAsync(string id)
    {
      // The lambda parameter is named order but ranges over transfer lists. The items are expanded
      // so the single list arrives with its lines.
      var tempQuery = _administrationClient.Client.For<TransferList>()
        .Expand(list => list.Items)
        .Filter(order => order.Id == id);

      // FindEntryAsync yields a single entry for the id filter.
      return tempQuery.FindEntryAsync();
    }

    /// <summary>
    /// Each non-null argument contributes one clause. For example, stockId "S1" and itemId "I1"
    /// give (true eq true) and (Device/StockId eq 'S1') and (ItemId eq 'I1'), with the clauses
    /// appended in the order stock, vendor, service vendor, device, item.
    /// </summary>
    public async Task<IEnumerable<ItemDeviceAssignmentProxy>> GetItemDeviceAssignmentsAsync(string stockId = null, string vendorId = null, string deviceId = null, string itemId = null, string serviceVendorId = null)
    {

      // The vendor is reached from the assignment through its Item navigation property, then
      // VendorItem.
      var vendorExpression = vendorId != null ?
          $" and (Item/VendorItem/VendorId eq '{EscapeODataString(vendorId)}')" : string.Empty;

      var serviceVendorExpression = serviceVendorId != null ?
          $" and (Item/ServiceCalibration/ServiceVendorId eq '{EscapeODataString(serviceVendorId)}')" : string.Empty;

      // The stock is reached through the assignment's Device, so assignments match by the stock
      // that their device belongs to.
      var stockExpression = stockId != null ?
          $" and (Device/StockId eq '{EscapeODataString(stockId)}')" : string.Empty;

      var deviceExpression = deviceId != null ?
          $" and (DeviceId eq '{EscapeODataString(deviceId)}')" : string.Empty;

      var itemExpression = itemId != null ?
          $" and (ItemId eq '{EscapeODataString(itemId)}')" : string.Empty;

      // The (true eq true) seed lets each optional clause start with " and". A null argument omits
      // its clause, while an empty string still filters on an empty value.
      var expression = $"ItemQuantityPreferences?" +
          $"$select=Id,DeviceId,ItemId,IsConsignment,OrderDirectlyToSatellite,ServiceAddonInformation" +
          $"&$expand=Device" +
          $"&$filter=(true eq true)" +
          stockExpression + vendorExpression + serviceVendorExpression + deviceExpression + itemExpression;

      // The whole request is one raw URL string. $select limits the assignment's own columns, and
      // $expand=Device brings in the device used for StockId below.
      var values = await _administrationClient.Client.FindEntriesAsync(expression);

      // StockId is read from the expanded Device object. IsConsignment and
      // OrderDirectlyToSatellite fall back to false when the service leaves them out.
      return values.Select(entry =>
        new ItemDeviceAssignmentProxy
        {
          StockId = entry.AsObject("Device").AsString("StockId"),
          DeviceId = entry.AsString("DeviceId"),
          ItemId = entry.AsString("ItemId"),
          IsConsignment = entry.AsBool("IsConsignment").GetValueOrDefault(),
          OrderDirectlyToSatellite = entry.AsBool("OrderDirectlyToSatellite").GetValueOrDefault(),
          ServiceAddonInformation = entry.AsString("ServiceAddonInformation")
        });
    }

    /// <summary>
    /// The set is addressed through the InternalServiceListItem subclass, and the entity is picked
    /// by item.Id as the key. The payload is whatever property set
    /// CopierHelper.GetResourceProperties builds from the item. The updated entry comes back typed
    /// as the subclass and is returned as a ServiceListItem.
    /// </summary>
    public async Task<ServiceListItem> UpdateServiceListItemAsync(ServiceListItem item)
    {
      return await _administrationClient
         .Client
         .For<InternalServiceListItem>()
         .Key(item.Id)
         .Set(CopierHelper.GetResourceProperties(item))
         .UpdateEntryAsync();
    }

    /// <summary>
    /// Same set and payload as the update, but sent as an insert with no key. The inserted entry
    /// that comes back is returned.
    /// </summary>
    public async Task<ServiceListItem> CreateServiceListItemAsync(ServiceListItem item)
    {
      return await _administrationClient
         .Client
         .For<InternalServiceListItem>()
         .Set(CopierHelper.GetResourceProperties(item))
         .InsertEntryAsync();
    }

    /// <summary>
    /// Delegated to the wrapper's own CreateItemAsync instead of using the fluent client like its
    /// neighbours.
    /// </summary>
    public Task<ServiceList> CreateServiceListAsync(ServiceList list)
    {
      return _administrationClient.CreateItemAsync(list);
    }

    /// <summary>
    /// The script name goes beside the serialized list as a second action parameter. The single
    /// entity the action returns is read back as a TransferList.
    /// </summary>
    public async Task<TransferList> CreateTransferListFromScriptAsync(TransferList transferList, string scriptName)
    {
      // The transfer list travels as a JSON string action parameter, not as an entity payload.
      return await _administrationClient
       .Client
       .For<TransferList>()
       .Action("CreateFromScript")
       .Set(new { transferList = JsonConvert.SerializeObject(transferList), scriptName = scriptName })
       .ExecuteAsSingleAsync();
    }


    /// <summary>
    /// Same action name as the list overload, but bound to TransferListItem, with the serialized
    /// proxy under the parameter name item.
    /// </summary>
    public async Task<TransferListItem> CreateTransferListItemFromScriptAsync(TransferListItemProxy item, string scriptName)
    {
      return await _administrationClient
       .Client
       .For<TransferListItem>()
       .Action("CreateFromScript")
       .Set(new { item = JsonConvert.SerializeObject(item), scriptName = scriptName })
       .ExecuteAsSingleAsync();
    }

    /// <summary>
    /// The update counterpart of the item creation above, calling UpdateFromScript with the same
    /// two parameters.
    /// </summary>
    public async Task<TransferListItem> UpdateTransferListItemFromScriptAsync(TransferListItemProxy item, string scriptName)
    {
      return await _administrationClient
       .Client
       .For<TransferListItem>()
       .Action("UpdateFromScript")
       .Set(new { item = JsonConvert.SerializeObject(item), scriptName = scriptName })
       .ExecuteAsSingleAsync();
    }

    /// <summary>
    /// An unbound-style call on the untyped CostAllocationSet set with no parameters. The string
    /// scalar the action yields is returned as is.
    /// </summary>
    public async Task<string> CreateDefaultCostAllocationSetAsync()
    {
      return await _administrationClient.Client
          .For("CostAllocationSet")
          .Action("CreateDefaultCostAllocationSet")
          .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// The typed Stock set is used here, so the set name comes from the type name.
    /// </summary>
    public async Task<string> CreateDefaultStockAsync()
    {
      return await _administrationClient.Client
          .For<Stock>()
          .Action("CreateDefaultStock")
          .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// Set is called before Action in this chain. The name is passed as the action's name
    /// parameter, and the string scalar result is returned.
    /// </summary>
    public async Task<string> CreateDemoDeviceAsync(string name)
    {
      return await _administrationClient.Client
          .For("Device")
          .Set(new { name = name })
          .Action("CreateDemoDevice")
          .ExecuteAsScalarAsync<string>();
    }


    /// <summary>
    /// The dictionary is serialized to one JSON string so that it travels as a single string
    /// parameter named demoEntitiesData.
    /// </summary>
    public async Task<string> CreateDemoStorageDeviceAsync(IDictionary<string, string> demoEntities)
    {
      return await _administrationClient.Client
          .For("StorageDevice")
          .Set(new { demoEntitiesData = JsonConvert.SerializeObject(demoEntities) })
          .Action("CreateDemoStorageDevice")
          .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// Same serialized dictionary and parameter name as the creation call, but sent to the release
    /// action, and nothing is returned.
    /// </summary>
    public async Task ReleaseDemoStorageDevices(IDictionary<string, string> demoEntities)
    {
      await _administrationClient.Client
          .For("StorageDevice")
          .Set(new { demoEntitiesData = JsonConvert.SerializeObject(demoEntities) })
          .Action("ReleaseDemoStorageDevices")
          .ExecuteAsync();
    }

    /// <summary>
    /// Bound to the typed Item set, with the same demoEntitiesData string parameter.
    /// </summary>
    public async Task CreateDemoItems(IDictionary<string, string> demoEntities)
    {
      await _administrationClient.Client
          .For<Item>()
          .Set(new { demoEntitiesData = JsonConvert.SerializeObject(demoEntities) })
          .Action("CreateDemoItems")
          .ExecuteAsync();
    }

    /// <summary>
    /// The entries returned by the action are read as an enumerable of property dictionaries, not
    /// as a scalar.
    /// </summary>
    public async Task<IDictionary<string, string>> CreateDefaultCostAllocationLevelTypesAsync()
    {
      var response = await _administrationClient.Client
          .For("CostAllocationLevelType")
          .Action("CreateDefaultCostAllocationLevelTypes")
          .ExecuteAsEnumerableAsync();
      // Maps type Name to Id. A null response gives null, and duplicate names throw.
      return response?.ToDictionary(d => d.AsString("Name"), d => d.AsString("Id"));
    }

    /// <summary>
    /// The level type id is the only action parameter, and the action's string scalar is returned.
    /// </summary>
    public async Task<string> CreateDefaultCostAllocationLevelAsync(string costAllocationLevelTypeId)
    {
      return await _administrationClient.Client
          .For("CostAllocationLevel")
          .Set(new { costAllocationLevelTypeId = costAllocationLevelTypeId })
          .Action("CreateDefaultCostAllocationLevel")
          .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// The proxy's properties are inserted as a new CostAllocationDefinition entry.
    /// </summary>
    public async Task<IDictionary<string, object>> CreateCostAllocationDefinitionAsync(CostAllocationDefinitionCreateProxy caDefinition)
    {
      var response = await _administrationClient.Client
          .For("CostAllocationDefinition")
          .Set(caDefinition)
          .InsertEntryAsync();
      // The raw property dictionary the service sends back is returned without being mapped to a
      // proxy.
      return response;
    }

    /// <summary>
    /// Posts the item as plain JSON to the Items endpoint of the base address, bypassing the OData
    /// client, and returns the new entry's Id.
    /// </summary>
    public async Task<string> CreateItemAsync(ItemProxy item)
    {
      using (var httpClient = GetHttpClient())
      {
        // A 400 response surfaces its body in the exception message. Other failures go through
        // EnsureSuccessStatusCode, whose exception does not include the body.
        var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/Items", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
        // For example, a 400 reply with the body {"error":"x"} throws an Exception whose message
        // is Code: BadRequest, {"error":"x"}, because the status enum prints its member name.
        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
          var responseString = await response.Content.ReadAsStringAsync();
          throw new Exception($"Code: {response.StatusCode}, {responseString}");
        }
        // Any other non-success status throws HttpRequestException here, and the content is not
        // read.
        response.EnsureSuccessStatusCode();

        // The response must be a JSON object; its Id property is returned through dynamic binding.
        dynamic responseObject = JsonConvert.DeserializeObject(
          await response.Content.ReadAsStringAsync());

        return responseObject.Id;
      }
    }

    /// <summary>
    /// Sends the id and the property collection, as given, to the Update action, and returns the
    /// action's string result.
    /// </summary>
    public async Task<string> UpdateItemAsync(ItemUpdateProxy item)
    {
      return await _administrationClient.Client
          .For<Item>()
          .Action("Update")
          .Set(new { id = item.Id, properties = item.Properties })
          .ExecuteAsScalarAsync<string>();
    }

    public async Task<string> CreateItemTranslationAsync(string itemId, TranslationProxy translation)
    {
      // The translation type is sent as the numeric value of the enum.
      var response = await _administrationClient.Client
        .For("ItemTranslations")
        .Set(new { translationType = (int)TranslationType.Description, itemId = itemId, cultureCode = translation.CultureCode, translation = translation.Translation })
        .InsertEntryAsync();
      // Returns the Id of the inserted translation entry. A response without Id gives whatever
      // AsString yields for a missing key.
      return response.AsString("Id");
    }

    /// <summary>
    /// ReCreate receives one nested translation object. Its id is set to an empty string and its
    /// type to the same Description value used for creation.
    /// </summary>
    public async Task<string> UpdateItemTranslationAsync(string itemId, TranslationProxy translation)
    {
      var response = await _administrationClient.Client
         .For("ItemTranslations")
         .Action("ReCreate")
         .Set(new
         {
           translation = new
           {
             itemId = itemId,
             translation = translation.Translation,
             cultureCode = translation.CultureCode,
             id = string.Empty,
             translationType = (int)TranslationType.Description,
           }
         })
         .ExecuteAsScalarAsync<string>();
      return response;
    }

    /// <summary>
    /// The relation proxy itself is the payload of the insert, so its properties become the entry's
    /// properties.
    /// </summary>
    public async Task<string> CreateSparePartRelationAsync(SparePartRelationProxy sparePartRelation)
    {
      var response = await _administrationClient.Client
        .For("SpareParts")
        .Set(sparePartRelation)
        .InsertEntryAsync();
      // Only the new relation's Id is read from the inserted entry.
      return response.AsString("Id");
    }

    /// <summary>
    /// Same insert pattern as the spare part relation, on the AssemblyItemRelations set.
    /// </summary>
    public async Task<string> CreateAssemblyItemRelationAsync(AssemblyItemRelationProxy assemblyItemRelation)
    {
      var response = await _administrationClient.Client
        .For("AssemblyItemRelations")
        .Set(assemblyItemRelation)
        .InsertEntryAsync();
      return response.AsString("Id");
    }

    /// <summary>
    /// All relations travel as one collection parameter named itemSpareParts of the
    /// ReCreateRelations action.
    /// </summary>
    public async Task<string> UpdateItemSparePartsAsync(IEnumerable<SparePartRelationProxy> itemSpareParts)
    {
      return await _administrationClient.Client
        .For("SpareParts")
        .Action("ReCreateRelations")
        .Set(new { itemSpareParts = itemSpareParts })
        .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// The item id is the only parameter, and the string result of the delete action is returned.
    /// </summary>
    public async Task<string> DeleteItemSparePartsAsync(string itemId)
    {
      return await _administrationClient.Client
        .For("SpareParts")
        .Action("DeleteSparePartRelations")
        .Set(new { itemId = itemId })
        .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// The whole set of assembly relations goes as one collection parameter named
    /// assemblyItemRelations.
    /// </summary>
    public async Task<string> UpdateItemAssembliesAsync(IEnumerable<AssemblyItemRelationProxy> assemblyItemRelations)
    {
      return await _administrationClient.Client
        .For("AssemblyItemRelations")
        .Action("ReCreateAssemblyRelations")
        .Set(new { assemblyItemRelations = assemblyItemRelations })
        .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// Only the assembly id is sent to the delete action.
    /// </summary>
    public async Task<string> DeleteItemAssembliesAsync(string assemblyId)
    {
      return await _administrationClient.Client
        .For("AssemblyItemRelations")
        .Action("DeleteAssemblyRelations")
        .Set(new { assemblyId = assemblyId })
        .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// Both the user id and the group id are sent, either of which may be null, and the action's
    /// string result is returned as is.
    /// </summary>
    public async Task<string> DeleteCostAllocationInstanceUserRelationsAsync(string userId, string userGroupId)
    {
      return await _administrationClient.Client
          .For("CostAllocationInstances")
          .Action("RemoveUser")
          .Set(new { userId = userId, userGroupId = userGroupId })
          .ExecuteAsScalarAsync<string>();
    }

    /// <summary>
    /// The property shorthand new { usersIds } makes the parameter name usersIds, taken from the
    /// variable name.
    /// </summary>
    public async Task DeleteManyCostAllocationInstanceUserRelationsAsync(IEnumerable<string> usersIds)
    {
      await _administrationClient.Client
          .For("CostAllocationInstances")
          .Action("RemoveManyUsers")
          .Set(new { usersIds })
          .ExecuteAsync();
    }

    /// <summary>
    /// The shorthand makes the single parameter name userGroupId.
    /// </summary>
    public async Task<string> DeleteCostAllocationInstanceUserGroupRelationsAsync(string userGroupId)
    {
      return await _administrationClient.Client
          .For("CostAllocationInstances")
          .Action("RemoveUserGroup")
          .Set(new { userGroupId })
          .ExecuteAsScalarAsync<string>();
    }

    public async Task DeleteManyCostAllocationInstanceUserGroupRelationsAsync(IEnumerable<string> userGroupIds)
    {
      // The group ids travel under the parameter name usersIds.
      await _administrationClient.Client
       .For("CostAllocationInstances")
       .Action("RemoveManyUserGroups")
       .Set(new { usersIds = userGroupIds })
       .ExecuteAsync();
    }

    /// <summary>
    /// A parameterless action whose result is not read.
    /// </summary>
    public async Task CreateDefaultItemCategoriesAsync()
    {
      await _administrationClient.Client
          .For("ItemCategory")
          .Action("CreateDefaultItemCategories")
          .ExecuteAsync();
    }

    /// <summary>
    /// The shorthand members give parameters named number and costAllocationLevelId.
    /// </summary>
    public async Task<string> CreateDefaultCostAllocationDefinitionAsync(int number, string costAllocationLevelId)
    {
      return await _administrationClient.Client
          .For("CostAllocationDefinition")
          .Set(new { number, costAllocationLevelId })
          .Action("CreateDefaultCostAllocationDefinition")
          .ExecuteAsScalarAsync<string>();
    }

    public async Task<IEnumerable<string>> GetCostAllocationLevelIdsAsync()
    {
      // Only Id is selected on the typed CostAllocationLevel set, so the returned objects carry
      // just their ids.
      var result = await _administrationClient.Client.For<CostAllocationLevel>().Select(c => c.Id).FindEntriesAsync();
      // Deferred projection of those ids.
      return result.Select(c => c.Id);
    }

    public async Task<StockProxy> GetStockAsync(string stockId, string stockName)
    {
      // When a name is given it drives the query and the id is ignored for the request.
      var query = !string.IsNullOrWhiteSpace(stockName)
          ? $"Name eq '{EscapeODataString(stockName)}'"
          : $"Id eq '{EscapeODataString(stockId)}'";

      // Only Id and Name are selected. FindEntryAsync yields a single entry or null.
      var values = await _administrationClient.Client.FindEntryAsync($"Stocks?$select=Id,Name&$filter={query}");

      // The entry is kept only if its Id equals the given id or its Name equals the given name,
      // using ordinal comparison. This discards a hit the service matched with a looser
      // comparison. When both arguments are blank, any hit is discarded.
      if (values != null
          && (string.IsNullOrWhiteSpace(stockId) || (string)values["Id"] != stockId)
          && (string.IsNullOrWhiteSpace(stockName) || (string)values["Name"] != stockName))
      {
        // For example, with stockName "Main" and a hit named "MAIN", the blank id passes the first
        // test, the names differ ordinally, and the entry is cleared, so null is returned.
        values = null;
      }

      // Id and Name are cast from object to string, so a non-string value there throws
      // InvalidCastException.
      return values == null ? null : new StockProxy
      {
        Id = (string)values["Id"],
        Name = (string)values["Name"]
      };
    }

    public async Task<IEnumerable<StockProxy>> GetStocksAsync()
    {
      // Only Id and Name are requested, with no filter, so every stock is returned.
      var values = await _administrationClient.Client.For("Stocks")
          .Select("Id", "Name")
          .FindEntriesAsync();

      // Both values are converted with ToString, so a missing value gives null instead of
      // throwing.
      return values.Select(entry =>
        new StockProxy
        {
          Id = entry["Id"]?.ToString(),
          Name = entry["Name"]?.ToString()
        });
    }

    public async Task<DeviceProxy> GetDeviceAsync(string deviceId)
    {
      // The selected columns cover every property the proxy below fills.
      var values = await _administrationClient.Client.FindEntryAsync($"Devices?$select=Id,Name,Description,PhysicalLocation,StockId,IsCloud&$filter=Id eq '{EscapeODataString(deviceId)}'");
      // The Id is compared again, case-sensitively, so only an exact id match is returned.
      if (values != null && (string)values["Id"] != deviceId)
      {
        values = null;
      }

      // IsCloud is unboxed with a cast, so a null IsCloud throws NullReferenceException.
      // Description and PhysicalLocation go through AsString instead.
      return values == null
          ? null
          : new DeviceProxy
          {
            Id = (string)values["Id"],
            Name = (string)values["Name"],
            StockId = (string)values["StockId"],
            IsCloud = (bool)values["IsCloud"],
            Description = values.AsString("Description"),
            PhysicalLocation = values.AsString("PhysicalLocation"),
          };
    }

    public async Task<IEnumerable<DeviceProxy>> GetDevicesAsync()
    {
      // No filter is set, so every device is returned with the six selected columns.
      var values = await _administrationClient.Client
          .For("Devices")
          .Select("Id", "Name", "Description", "PhysicalLocation", "StockId", "IsCloud")
          .FindEntriesAsync();

      // IsCloud uses .Value, so a device without IsCloud throws during enumeration by the caller.
      return values.Select(entry =>
        new DeviceProxy
        {
          Id = entry.AsString("Id"),
          Name = entry.AsString("Name"),
          StockId = entry.AsString("StockId"),
          IsCloud = entry.AsBool("IsCloud").Value,
          Description = entry.AsString("Description"),
          PhysicalLocation = entry.AsString("PhysicalLocation"),
        });
    }

    public async Task<IEnumerable<DeviceProxy>> GetDevicesAsync(params string[] ids)
    {
      // Calling with no arguments returns every device. Passing a null array throws here.
      if (ids.Length == 0)
      {
        return await GetDevicesAsync();
      }

      // Builds a raw filter such as "Id eq 'a' or Id eq 'b'", with quotes in each id doubled.
      var filter = string.Join(" or ", ids.Select(id => $"Id eq '{EscapeODataString(id)}'"));

      // The raw filter string is passed next to the fluent Select, so only the listed devices come
      // back.
      var values = await _administrationClient.Client
        .For("Devices")
        .Select("Id", "Name", "Description", "PhysicalLocation", "StockId", "IsCloud")
        .Filter(filter)
        .FindEntriesAsync();

      // The mapping is the same as in the parameterless overload, including the throw on a missing
      // IsCloud.
      return values.Select(entry =>
        new DeviceProxy
        {
          Id = entry.AsString("Id"),
          Name = entry.AsString("Name"),
          StockId = entry.AsString("StockId"),
          IsCloud = entry.AsBool("IsCloud").Value,
          Description = entry.AsString("Description"),
          PhysicalLocation = entry.AsString("PhysicalLocation"),
        });
    }

    /// <summary>
    /// Reads a JSON array from the AnalyticsDeviceInfo view endpoint and deserializes it straight
    /// into device entry proxies.
    /// </summary>
    public async Task<IEnumerable<DeviceEntryProxy>> GetAnalyticsDeviceInfo()
    {
      using (var httpClient = GetHttpClient())
      {

        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/DeviceViews/AnalyticsDeviceInfo";
        var response = httpClient.GetAsync(query).Result;
        // A non-success status throws HttpRequestException before the body is read.
        response.EnsureSuccessStatusCode();

        return JsonConvert.DeserializeObject<IEnumerable<DeviceEntryProxy>>(await response.Content.ReadAsStringAsync());
      }
    }

    public async Task<IEnumerable<StorageDeviceEntryProxy>> GetStorageDeviceEntriesAsync()
    {
      // No filter is set, so every storage device is returned with the seven selected columns.
      var values = await _administrationClient.Client.For("StorageDevices")
          .Select("Id", "Name", "DeviceId", "DeviceType", "Status", "Manufacturer", "TrayGridSize")
          .FindEntriesAsync();

      // The DeviceType column maps to Type. Every value is read as a string, including
      // TrayGridSize.
      return values.Select(x => new StorageDeviceEntryProxy()
      {
        Id = x.AsString("Id"),
        DeviceId = x.AsString("DeviceId"),
        Name = x.AsString("Name"),
        Status = x.AsString("Status"),
        Type = x.AsString("DeviceType"),
        Manufacturer = x.AsString("Manufacturer"),
        TrayGridSize = x.AsString("TrayGridSize"),
      });
    }

    /// <summary>
    /// Returns a map from stock Id to that stock's delivery address. A null Id throws
    /// NullReferenceException in the key selector, and a repeated Id throws ArgumentException in
    /// ToDictionary.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, AddressProxy>> GetStocksDeliveryAddress()
    {
      var properties = new[]
          {
                    "Id",
                    "Street",
                    "StreetNumber",
                    "PostalCode",
                    "City",
                    "CountryCode",
                    "RegionCode"
                };

      // Only the id and the address columns listed above are selected.
      var stocks = await _administrationClient.Client.For("Stocks")
                                              .Select(properties)
                                              .FindEntriesAsync();

      // Keyed by stock Id. Each AddressProxy carries only the address fields.
      return stocks.ToDictionary(i => i["Id"].ToString(),
                                 x => new AddressProxy
                                 {
                                   Street = x.AsString("Street"),
                                   StreetNumber = x.AsString("StreetNumber"),
                                   PostalCode = x.AsString("PostalCode"),
                                   City = x.AsString("City"),
                                   CountryCode = x.AsString("CountryCode"),
                                   RegionCode = x.AsString("RegionCode")
                                 });
    }

    /// <summary>
    /// Maps category Id to Name. ToString is called on both, so a null Id or Name throws, and a
    /// duplicate Id throws.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, string>> GetItemCategoryNames()
    {
      var values = await _administrationClient.Client
          .For("ItemCategories")
          .Select("Id", "Name")
          .FindEntriesAsync();

      return values.ToDictionary(i => i["Id"].ToString(), x => x["Name"].ToString());
    }

    public async Task<IReadOnlyDictionary<string, string>> GetPickListNames()
    {
      var values = await _administrationClient.Client
          .For("PickLists")
          .Select("ExternalId", "Name")
          .FindEntriesAsync();

      // ToDictionary requires every pick list to have a non-null ExternalId, with no duplicates.
      return values.ToDictionary(i => i["ExternalId"].ToString(), x => x["Name"].ToString());
    }

    /// <summary>
    /// The body is deserialized as described below.
    /// </summary>
    public async Task<IEnumerable<PickListProxy>> GetPickListsDataAsync(bool activeOnly = false)
    {
      using (var httpClient = GetHttpClient())
      {
        // activeOnly is interpolated through bool.ToString, so the query string carries True or
        // False.
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/PickLists/GetAll?activeOnly={activeOnly}";

        var response = httpClient.GetAsync(query).Result;
        response.EnsureSuccessStatusCode();

        // The body is a JSON string whose content is itself JSON. The first pass unwraps the
        // string and the second parses the pick lists.
        var pickLists = JsonConvert.DeserializeObject<IEnumerable<PickListProxy>>(JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()));
        return pickLists;
      }
    }

    public async Task<IEnumerable<PickListProxy>> GetPickListsSimpleAsync()
    {
      // Only Id, ExternalId and Name are requested, so the other proxy properties stay at their
      // defaults.
      var entries = await _administrationClient.Client
          .For("PickLists")
          .Select("Id", "ExternalId", "Name")
          .FindEntriesAsync();

      return entries.Select(x => new PickListProxy { Id = x.AsString("Id"), ExternalId = x.AsString("ExternalId"), Name = x.AsString("Name") });
    }

    /// <summary>
    /// Shares HandlePickListAsync with the update. Only the endpoint name differs.
    /// </summary>
    public async Task<string> CreatePickListAsync(PickListProxy proxy)
    {
      return await HandlePickListAsync(proxy, true);
    }

    public async Task<string> UpdatePickListAsync(PickListProxy proxy)
    {
      return await HandlePickListAsync(proxy, false);
    }

    /// <summary>
    /// Chooses the endpoint from createNew and posts the proxy as JSON. A non-success status throws
    /// an Exception whose message is the raw response body.
    /// </summary>
    async Task<string> HandlePickListAsync(PickListProxy proxy, bool createNew)
    {
      using (var httpClient = GetHttpClient())
      {
        // true selects CreatePickList and false selects UpdatePickList.
        var endPoint = createNew ? "CreatePickList" : "UpdatePickList";
        var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/PickLists/{endPoint}", new StringContent(JsonConvert.SerializeObject(proxy), Encoding.UTF8, "application/json"));
        if (!response.IsSuccessStatusCode)
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }

        // The service answers with a JSON string literal, so it is deserialized to strip the
        // quotes and escapes.
        return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
      }
    }

    /// <summary>
    /// Deletion is a POST of the whole proxy. Success returns nothing, and failure throws with the
    /// response body as the message.
    /// </summary>
    public async Task DeletePickListAsync(PickListProxy proxy)
    {
      using (var httpClient = GetHttpClient())
      {
        var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/PickLists/DeletePickList", new StringContent(JsonConvert.SerializeObject(proxy), Encoding.UTF8, "application/json"));
        if (!response.IsSuccessStatusCode)
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }
      }
    }

    public async Task<IReadOnlyDictionary<string, string>> GetCostAllocationLevelsAsync()
    {
      // LevelType is expanded so that its Name is present in each entry for the map below.
      var values = await _administrationClient.Client
          .For("CostAllocationLevels")
          .Expand("LevelType").Select("Id", "LevelType")
          .FindEntriesAsync();

      // The value is the level type's Name, not the level's own data.
      return values.ToDictionary(i => i["Id"].ToString(), x => x.AsObject("LevelType").AsString("Name"));
    }

    /// <summary>
    /// IsRequired is unboxed with a cast and Type is converted with ToString, so a null in either
    /// throws. SetExternalId comes from the expanded Set object.
    /// </summary>
    public async Task<IEnumerable<CostAllocationLevelProxy>> GetCostAllocationLevelsDataAsync()
    {
      var values = await _administrationClient.Client
          .For("CostAllocationLevels")
          .Expand("LevelType", "Set").Select("Id", "LevelType", "Type", "IsRequired", "Set")
          .FindEntriesAsync();

      // LevelId is filled with the level type's Name.
      return values.Select(x => new CostAllocationLevelProxy()
      {
        Id = x["Id"].ToString(),
        LevelId = x.AsObject("LevelType").AsString("Name"),
        ValueType = x["Type"].ToString(),
        IsRequired = (bool)x["IsRequired"],
        SetExternalId = x.AsObject("Set").AsString("ExternalId")
      });
    }

    public async Task<IReadOnlyDictionary<string, string>> GetCostAllocationSetsAsync()
    {
      var values = await _administrationClient.Client
          .For("CostAllocationSets")
          .Select("Id", "ExternalId")
          .FindEntriesAsync();

      // Maps ExternalId to Id, the reverse of the other name lookups here. Duplicate ExternalIds
      // throw.
      return values.ToDictionary(i => i["ExternalId"].ToString(), i => i["Id"].ToString());
    }

    public async Task<IEnumerable<CostAllocationInstanceDefinitionProxy>> GetCostAllocationInstanceDefinitionsAsync(string caSetId)
    {
      // A blank set id returns instances of every set. Otherwise caSetId is matched against the
      // set's ExternalId.
      var queryFilterString = string.IsNullOrWhiteSpace(caSetId)
        ? string.Empty
        : $@" and (Definition/Level/Set/ExternalId eq '{EscapeODataString(caSetId)}')";
      // For caSetId "A" the filter reads (true eq true) and (Definition/Level/Set/ExternalId eq
      // 'A'). With a blank id only the seed clause remains.
      var expression = $"CostAllocationInstances?$select=Id,ParentId,DefinitionId&$filter=(true eq true)" + queryFilterString;
      var values = await _administrationClient.Client.FindEntriesAsync(expression);

      return values.Select(x => new CostAllocationInstanceDefinitionProxy
      {
        Id = x.AsString("Id"),
        ParentId = x.AsString("ParentId"),
        DefinitionId = x.AsString("DefinitionId")
      });
    }

    /// <summary>
    /// The set id is placed in the query string of the GetHierarchy endpoint rather than in an
    /// OData filter, and the JSON array reply is deserialized into proxies.
    /// </summary>
    public async Task<IEnumerable<CostAllocationInstanceProxy>> GetCostAllocationInstancesDataAsync(
        string caSetId)
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/CostAllocationInstances/GetHierarchy/?caSetId={caSetId}";
        var response = httpClient.GetAsync(query).Result;
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<IEnumerable<CostAllocationInstanceProxy>>(await response.Content.ReadAsStringAsync());
      }
    }

    /// <summary>
    /// Posts the instances as a JSON array to UpdateHierarchy for the given set. A non-success
    /// status throws with the body, and success returns the JSON string the service answers with.
    /// </summary>
    public async Task<string> UpdateCostAllocationInstancesDataAsync(IEnumerable<CostAllocationInstanceProxy> caInstances, string caSetId)
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/CostAllocationInstances/UpdateHierarchy/?caSetId={caSetId}";
        var httpRequestContent = new StringContent(JsonConvert.SerializeObject(caInstances), Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(query, httpRequestContent);
        if (!response.IsSuccessStatusCode)
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }

        return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
      }
    }

    /// <summary>
    /// Same request shape as the update, sent to DeleteHierarchy.
    /// </summary>
    public async Task<string> DeleteCostAllocationInstancesDataAsync(IEnumerable<CostAllocationInstanceProxy> caInstances, string caSetId)
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/CostAllocationInstances/DeleteHierarchy/?caSetId={caSetId}";
        var httpRequestContent = new StringContent(JsonConvert.SerializeObject(caInstances), Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(query, httpRequestContent);
        if (!response.IsSuccessStatusCode)
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }

        return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
      }
    }

    /// <summary>
    /// Same request shape again, sent to UpdateRestrictions.
    /// </summary>
    public async Task<string> UpdateCostAllocationInstanceRestrictionsDataAsync(IEnumerable<CostAllocationInstanceProxy> caInstanceRescrictions, string caSetId)
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/CostAllocationInstances/UpdateRestrictions/?caSetId={caSetId}";
        var httpRequestContent = new StringContent(JsonConvert.SerializeObject(caInstanceRescrictions), Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(query, httpRequestContent);
        if (!response.IsSuccessStatusCode)
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }

        return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
      }
    }

    /// <summary>
    /// Deserializes into a concrete Dictionary, which is returned through the read-only interface
    /// it implements.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetStockSettingDefaultsAsync()
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/StockAdministrationSettingGroup/GetSettingDefaults";
        var response = await httpClient.GetAsync(query);
        response.EnsureSuccessStatusCode();

        return JsonConvert.DeserializeObject<Dictionary<string, List<SettingValueProxy>>>(await response.Content.ReadAsStringAsync());
      }
    }

    /// <summary>
    /// Keyed by item Id, which must be non-null and unique. Each NameProxy holds the name and the
    /// external id, either of which may be null.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, NameProxy>> GetItemNames()
    {
      var values = await _administrationClient.Client
          .For("Items")
          .Select("Id", "ExternalId", "Name")
          .FindEntriesAsync();

      return values.ToDictionary(i => i["Id"].ToString(), x => new NameProxy
      {
        Name = x.AsString("Name"),
        ExternalId = x.AsString("ExternalId")
      });
    }

    /// <summary>
    /// Count turns this into a count request on Items, so the total is returned without fetching
    /// any entries.
    /// </summary>
    public async Task<int> GetItemsCount()
    {
      return await _administrationClient.Client
        .For("Items")
        .Count()
        .FindScalarAsync<int>();
    }

    /// <summary>
    /// Maps definition Id to its Value. A null Value throws in ToString.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, string>> GetCostAllocationDefinitionNames()
    {
      var values = await _administrationClient.Client
       .For("CostAllocationDefinitions")
       .Select("Id", "Value")
       .FindEntriesAsync();

      return values.ToDictionary(i => i["Id"].ToString(), x => x["Value"].ToString());
    }

    /// <summary>
    /// VendorName, DeviceName and StockName are read straight from the ServiceList entries, with
    /// nothing expanded.
    /// </summary>
    public async Task<IEnumerable<ServiceListProxy>> GetServiceListsForVendorAsync(string vendorId)
    {
      var values = await _administrationClient.Client.FindEntriesAsync($"ServiceLists?$filter=VendorId eq '{EscapeODataString(vendorId)}'");
      return values.Select(x => new ServiceListProxy
      {
        Id = x.AsString("Id"),
        VendorId = x.AsString("VendorId"),
        VendorName = x.AsString("VendorName"),
        DeviceId = x.AsString("DeviceId"),
        DeviceName = x.AsString("DeviceName"),
        StockId = x.AsString("StockId"),
        StockName = x.AsString("StockName"),
      });
    }

    /// <summary>
    /// AllowCustomValue falls back to false when the service omits it.
    /// </summary>
    public async Task<IEnumerable<CoastAllocationDefinitionProxy>> GetCostAllocationDefinitionsWithLevelsAsync()
    {
      var operationResult = await _administrationClient.Client
          .For("CostAllocationDefinitions")
          .Select("Id", "Value", "LevelId", "AllowCustomValue")
          .FindEntriesAsync();

      return operationResult.Select(entry =>
        new CoastAllocationDefinitionProxy
        {
          Id = entry.AsString("Id"),
          Value = entry.AsString("Value"),
          LevelId = entry.AsString("LevelId"),
          AllowCustomValue = entry.AsBool("AllowCustomValue").GetValueOrDefault()
        });
    }


    public async Task<IEnumerable<CategoryProxy>> GetCategoriesAsync()
    {
      // $levels=max expands the whole parent chain, which GetItemCategoryPath walks.
      var values = await _administrationClient.Client.FindEntriesAsync("ItemCategories?$expand=Parent($levels=max)");
      // The entry itself starts the walk, so each path begins with the category's own name.
      return values.Select(entry =>
          new CategoryProxy
          {
            Id = entry.AsString("Id"),
            Name = entry.AsString("Name"),
            Path = GetItemCategoryPath(entry),
          });
    }


    /// <summary>
    /// Sends the same request as GetCategoriesAsync but keeps only ParentId. The expanded parent
    /// chain is fetched and not used.
    /// </summary>
    public async Task<IEnumerable<CategoryProxy>> GetCategoryHierarchyAsync()
    {
      var values = await _administrationClient.Client.FindEntriesAsync("ItemCategories?$expand=Parent($levels=max)");
      return values.Select(entry =>
          new CategoryProxy
          {
            Id = entry.AsString("Id"),
            Name = entry.AsString("Name"),
            ParentId = entry.AsString("ParentId"),
          });
    }

    /// <summary>
    /// Only custom fields defined for the Item entity are fetched, with their list items expanded.
    /// </summary>
    public async Task<IEnumerable<Domain.Model.CustomFieldView>> GetItemCustomFieldsAsync()
    {
      var expression = $"CustomFields?$select=Id,Name,Type,IsMandatory,ListItems&$expand=ListItems&$filter=(Entity eq 'Item')";
      // The raw expression restricts both the columns and the entity type.
      var values = await _administrationClient.Client.FindEntriesAsync(expression);

      // Type and IsMandatory use .Value and throw during enumeration when missing.
      return values.Select(x => new Domain.Model.CustomFieldView
      {
        Id = x.AsString("Id"),
        Name = x.AsString("Name"),
        Type = x.AsEnum<Domain.Model.Lookups.CustomFieldType>("Type").Value,
        IsMandatory = x.AsBool("IsMandatory").Value,
        ListItems = (ICollection<Domain.Model.CustomFieldListItemView>)x.AsEnumerable("ListItems").AsCustomFieldListItems()
      });
    }

    /// <summary>
    /// Posts the item ids as a JSON array and reads the reply as loosely typed objects, one per
    /// item and field pair.
    /// </summary>
    public async Task<IEnumerable<ItemCustomFieldValueBaseProxy>> GetItemCustomFieldValuesAsync(IEnumerable<string> itemIds)
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/ItemCustomFieldValues/GetForItems";
        var httpRequestContent = new StringContent(JsonConvert.SerializeObject(itemIds), Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(query, httpRequestContent);
        response.EnsureSuccessStatusCode();

        var entries = JsonConvert.DeserializeObject<IEnumerable<ExpandoObject>>(await response.Content.ReadAsStringAsync());

        // An empty or null ("null") response becomes an empty array rather than null.
        if (entries is null || !entries.Any())
        {
          return Array.Empty<ItemCustomFieldValueBaseProxy>();
        }

        // A list is materialized here, so every row is mapped before the HttpClient is disposed.
        var result = new List<ItemCustomFieldValueBaseProxy>();

        foreach (var entry in entries)
        {
          result.Add(new ItemCustomFieldValueBaseProxy
          {
            ItemId = entry.AsString("ItemId"),
            CustomFieldId = entry.AsString("CustomFieldId"),
            Value = entry.AsString("Value", true)
          });
        }

        return result;
      }
    }

    /// <summary>
    /// Posts the item ids as a JSON array, and the reply objects are mapped to identification
    /// proxies.
    /// </summary>
    public async Task<IEnumerable<ItemIdentificationProxy>> GetItemsIdentifications(IEnumerable<string> itemIds)
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/Items/GetIdentifications";
        var httpRequestContent = new StringContent(JsonConvert.SerializeObject(itemIds), Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(query, httpRequestContent);
        response.EnsureSuccessStatusCode();

        var entries = JsonConvert.DeserializeObject<IEnumerable<ExpandoObject>>(await response.Content.ReadAsStringAsync());

        if (entries is null || !entries.Any())
        {
          return Array.Empty<ItemIdentificationProxy>();
        }

        // The mapping is deferred and runs when the caller enumerates, after the client is
        // disposed. That is harmless because the JSON has already been parsed into objects.
        return entries.Select(x => new ItemIdentificationProxy
        {
          Id = x.AsString("Id"),
          ExternalId = x.AsString("ExternalId"),
          Name = x.AsString("Name"),
          PackageQuantity = x.AsInt("PackageQuantity"),
          Type = x.AsString("Type"),
          Description = x.AsString("Description"),
          CategoryId = x.AsString("CategoryId"),
          VendorId = x.AsString("VendorId"),
          ManufacturerId = x.AsString("ManufacturerId"),
          CustomFieldValues = x.AsCustomFieldValues("CustomFieldValues")
        });
      }
    }

    /// <summary>
    /// For itemId "E1", vendorId "V1", deviceId "D1", released true and isConsignment false, the
    /// filter ends with (Status eq 'Released') and the any() clause tests c/IsConsignment eq false.
    /// </summary>
    public async Task<ItemInfoProxy> GetItemByExternalIdAsync(string itemId, string vendorId, string deviceId, bool released, bool isConsignment)
    {
      // When released is false, no status clause is added, so items of any status match.
      var releasedExpression = released ?
          $" and (Status eq 'Released')" : string.Empty;

      // bool.ToString gives "True" or "False". Lowering it produces the OData boolean literal. The
      // any() clause requires a device assignment for the given device with a matching consignment
      // flag.
      var expression = $"Items?$select=Id,Name,Status,VendorItem,ManufacturerItem,Category,Units&$expand=Category" +
          $"&$filter=(ExternalId eq '{EscapeODataString(itemId)}') and (VendorItem/VendorId eq '{EscapeODataString(vendorId)}')" + releasedExpression +
          $" and (ItemQuantityPreferences/any(c:(c/DeviceId eq '{EscapeODataString(deviceId)}' and c/IsConsignment eq {isConsignment.ToString().ToLower()})) eq true)";

      var values = await _administrationClient.Client.FindEntryAsync(expression);

      // Unlike the shared GetItemAsync, no category path, type or flag fields are read here.
      return values == null ?
          null :
          new ItemInfoProxy
          {
            Id = values.AsString("Id"),
            Name = values.AsString("Name"),
            OrderCode = values.AsObject("VendorItem").AsString("OrderCode"),
            BarCode = values.AsObject("VendorItem").AsString("BarCode"),
            VendorId = values.AsObject("VendorItem").AsString("VendorId"),
            PricePerPiece = values.AsObject("VendorItem").AsDecimal("PricePerPiece").GetValueOrDefault(),
            CategoryId = values.AsObject("Category").AsString("Id"),
            CategoryName = values.AsObject("Category").AsString("Name"),
            Status = values.AsString("Status"),
            DispenseUnit = values.AsObject("Units").AsString("DispenseUnit"),
            DispenseUnitRatio = values.AsObject("Units").AsInt("DispenseUnitRatio"),
            PurchaseUnit = values.AsObject("Units").AsString("PurchaseUnit"),
            PurchaseUnitRatio = values.AsObject("Units").AsInt("PurchaseUnitRatio")
          };
    }

    /// <summary>
    /// Gets item based on Id.
    /// </summary>
    /// <param name="itemId">Internal id.</param>
    /// <returns>Item</returns>
    public Task<ItemInfoProxy> GetItemAsync(string itemId)
    {
      // The other two criteria are null, so only the id clause is added.
      return GetItemAsync(itemId, null, null);
    }

    /// <summary>
    /// Gets item based on external item id, which is unique for item.
    /// </summary>
    /// <param name="externalId">item external id</param>
    /// <returns></returns>
    public Task<ItemInfoProxy> GetItemByExternalIdAsync(string externalId)
    {
      // Only the external id clause is added to the shared lookup.
      return GetItemAsync(null, externalId, null);
    }

    /// <summary>
    /// Gets item based on Id.
    /// </summary>
    /// <param name="itemId">Internal id.</param>
    /// <param name="vendorId">Parameter used only for validation.</param>
    /// <returns>Item</returns>
    public Task<ItemInfoProxy> GetItemAsync(string itemId, string vendorId)
    {
      // vendorId is ANDed with the id, so an item belonging to another vendor gives null.
      return GetItemAsync(itemId, null, vendorId);
    }

    /// <summary>
    /// Shared lookup behind the public GetItemAsync overloads. Any combination of the three
    /// criteria is ANDed together.
    /// </summary>
    async Task<ItemInfoProxy> GetItemAsync(string itemId, string itemExternalId, string vendorId)
    {
      // When all three criteria are blank, this returns null without sending a query.
      if (string.IsNullOrWhiteSpace(itemId) && string.IsNullOrWhiteSpace(itemExternalId) && string.IsNullOrWhiteSpace(vendorId))
      {
        return null;
      }

      // The leading (Id ne '') clause lets every optional condition below begin with "and"
      // unconditionally. Each appended clause ends with a space so that the next one concatenates
      // cleanly.
      var expression = $"Items?$select=Id,Name,IsAssembly,IsSerialized,IsQuoted,CustomField1,CustomField2,CustomField3,Type,Classification,VendorItem,ManufacturerItem,Category,Units&$expand=Category($expand=Parent($levels=max))&$filter=(Id ne '') ";

      // For itemId "I1" and vendorId "V1" the filter reads (Id ne '') and (Id eq 'I1') and
      // (VendorItem/VendorId eq 'V1'), followed by a space.
      if (!string.IsNullOrWhiteSpace(itemId))
      {
        expression += $@"and (Id eq '{EscapeODataString(itemId)}') ";
      }
      if (!string.IsNullOrWhiteSpace(itemExternalId))
      {
        expression += $@"and (ExternalId eq '{EscapeODataString(itemExternalId)}') ";
      }
      if (!string.IsNullOrWhiteSpace(vendorId))
      {
        expression += $@"and (VendorItem/VendorId eq '{EscapeODataString(vendorId)}') ";
      }

      // FindEntryAsync yields a single entry. When only vendorId is given, that is just one of the
      // vendor's items.
      var values = await _administrationClient.Client.FindEntryAsync(expression);

      // ItemType is set only for the texts Consumable and Durable. Other types keep ItemTypeText
      // but get a null ItemType. IsAssembly and IsSerialized use .Value and throw when the service
      // omits them.
      return values == null ?
          null :
          new ItemInfoProxy
          {
            Id = values.AsString("Id"),
            Name = values.AsString("Name"),
            OrderCode = values.AsObject("VendorItem").AsString("OrderCode"),
            BarCode = values.AsObject("VendorItem").AsString("BarCode"),
            VendorId = values.AsObject("VendorItem").AsString("VendorId"),
            PricePerPiece = values.AsObject("VendorItem").AsDecimal("PricePerPiece").GetValueOrDefault(),
            CategoryId = values.AsObject("Category").AsString("Id"),
            CategoryName = values.AsObject("Category").AsString("Name"),
            CategoryPath = values.AsCategoryPath("Category"),
            ManufacturerId = values.AsObject("ManufacturerItem").AsString("ManufacturerId"),
            ItemTypeText = values.AsString("Type"),
            ItemType = values.AsString("Type") == "Consumable" ? (int?)ItemType.Consumable : values.AsString("Type") == "Durable" ? (int?)ItemType.Durable : null,
            ItemOwnClassification = values.AsString("Classification"),
            IsAssembly = values.AsBool("IsAssembly").Value,
            IsSerialized = values.AsBool("IsSerialized").Value,
            IsQuoted = values.AsBool("IsQuoted"),
            DispenseUnit = values.AsObject("Units").AsString("DispenseUnit"),
            PurchaseUnit = values.AsObject("Units").AsString("PurchaseUnit"),
            DispenseUnitRatio = values.AsObject("Units").AsInt("DispenseUnitRatio"),
            PurchaseUnitRatio = values.AsObject("Units").AsInt("PurchaseUnitRatio"),
          };
    }

    public async Task<ItemInfoProxy> GetItemOrderPropertiesAsync(string itemId)
    {
      if (string.IsNullOrWhiteSpace(itemId))
      {
        return null;
      }

      // The same (Id ne '') seed as the shared lookup. Translations are expanded with their
      // entries to fill Descriptions.
      var expression = $"Items?$select=Id,ExternalId,Name,Status,IsSerialized,IsAssembly,VendorItem,ManufacturerItem,HasServiceCalibration,HasValueAddedServices,ValueAddedServices,Units,CustomField1,CustomField2,CustomField3,GLAccount&$expand=ServiceCalibration,Translations($expand=TranslationEntry)&$filter=(Id ne '') and (Id eq '{EscapeODataString(itemId)}')";

      // The filter names one id, so FindEntryAsync yields that item or null.
      var values = await _administrationClient.Client.FindEntryAsync(expression);

      if (values == null)
      {
        return null;
      }

      // HasServiceCalibration, HasValueAddedServices, IsSerialized and IsAssembly use .Value and
      // throw when absent. ValueAddedServices is created in every case, even when the item has
      // none, with its three strings then null.
      var resultItem = new ItemInfoProxy
      {
        Id = values.AsString("Id"),
        ExternalId = values.AsString("ExternalId"),
        Name = values.AsString("Name"),
        Status = values.AsString("Status"),
        Descriptions = values.AsTranslationsFromTranslationEntries("Translations"),
        OrderCode = values.AsObject("VendorItem").AsString("OrderCode"),
        BarCode = values.AsObject("VendorItem").AsString("BarCode"),
        VendorId = values.AsObject("VendorItem").AsString("VendorId"),
        PricePerPiece = values.AsObject("VendorItem").AsDecimal("PricePerPiece").GetValueOrDefault(),
        GrossPricePerPiece = values.AsObject("VendorItem").AsDecimal("GrossPricePerPiece"),
        LeadTimeValue = values.AsObject("VendorItem").AsObject("LeadTime").AsInt("Value"),
        LeadTimeUnits = values.AsObject("VendorItem").AsObject("LeadTime").AsEnum<TimeUnits>("Units"),
        ManufacturerId = values.AsObject("ManufacturerItem").AsString("ManufacturerId"),
        ManufacturerOrderCode = values.AsObject("ManufacturerItem").AsString("OrderCode"),
        HasServiceCalibration = values.AsBool("HasServiceCalibration").Value,
        HasValueAddedServices = values.AsBool("HasValueAddedServices").Value,
        ValueAddedServices = new ValueAddedServices
        {
          Code = values.AsObject("ValueAddedServices").AsString("Code"),
          TypeCode = values.AsObject("ValueAddedServices").AsString("TypeCode"),
          Content = values.AsObject("ValueAddedServices").AsString("Content")
        },
        DispenseUnit = values.AsObject("Units").AsString("DispenseUnit"),
        DispenseUnitRatio = values.AsObject("Units").AsInt("DispenseUnitRatio"),
        PurchaseUnit = values.AsObject("Units").AsString("PurchaseUnit"),
        PurchaseUnitRatio = values.AsObject("Units").AsInt("PurchaseUnitRatio"),
        GLAccount = values.AsString("GLAccount"),
        IsSerialized = values.AsBool("IsSerialized").Value,
        IsAssembly = values.AsBool("IsAssembly").Value
      };

      // The service calibration is built only when the item flags one. Version uses .Value and
      // throws when absent.
      if (resultItem?.HasServiceCalibration == true)
      {
        // The calibration object comes from the expanded ServiceCalibration. Its nested
        // TimeInterval, LeadTime, TimeAfterFirstUse and TimePicked are each read through their own
        // AsObject call.
        var serviceCalibration = values.AsObject("ServiceCalibration");
        resultItem.ServiceCalibration = new ServiceCalibrationInfoProxy
        {
          Id = serviceCalibration.AsString("Id"),
          Version = serviceCalibration.AsInt("Version").Value,
          Type = serviceCalibration.AsEnum<ServiceType>("Type"),
          ServiceVendorId = serviceCalibration.AsString("ServiceVendorId"),
          TimeInterval = new TimeSpecificationProxy
          {
            Weeks = serviceCalibration.AsObject("TimeInterval").AsInt("Weeks"),
            Days = serviceCalibration.AsObject("TimeInterval").AsInt("Days"),
            Hours = serviceCalibration.AsObject("TimeInterval").AsInt("Hours")
          },
          DueDate = serviceCalibration.AsDateTimeOffset("DueDate"),
          LeadTime = new TimePeriodProxy
          {
            Value = serviceCalibration.AsObject("LeadTime").AsInt("Value"),
            Units = serviceCalibration.AsObject("LeadTime").AsString("Units"),
          },
          TimeAfterFirstUse = new TimePeriodProxy
          {
            Value = serviceCalibration.AsObject("TimeAfterFirstUse").AsInt("Value"),
            Units = serviceCalibration.AsObject("TimeAfterFirstUse").AsString("Units"),
          },
          NumberOfTimesUsed = serviceCalibration.AsInt("NumberOfTimesUsed"),
          TimePicked = new TimeSpecificationProxy
          {
            Weeks = serviceCalibration.AsObject("TimePicked").AsInt("Weeks"),
            Days = serviceCalibration.AsObject("TimePicked").AsInt("Days"),
            Hours = serviceCalibration.AsObject("TimePicked").AsInt("Hours")
          },
          Price = serviceCalibration.AsDecimal("Price"),
          Code = serviceCalibration.AsString("Code"),
          MinQuantityForService = serviceCalibration.AsInt($"MinQuantityForService"),
        };
      }

      // When HasServiceCalibration is false, ServiceCalibration is left unset on the result.
      return resultItem;
    }

    public async Task<ServiceItemProxy> GetServiceItemByExternalIdAsync(
        string itemId, string deviceId, bool released, bool isConsignment)
    {
      // When released is false, no status clause is added.
      var releasedExpression = released ?
          $" and (Status eq 'Released')" : string.Empty;

      // Unlike the vendor-aware lookup, this matches by external id alone, plus the release and
      // device-assignment conditions.
      var expression = $"Items?$select=Id,Name,Type,Status,IsSerialized,HasServiceCalibration,VendorItem,Units,ServiceCalibration&$expand=ServiceCalibration" +
          $"&$filter=(ExternalId eq '{EscapeODataString(itemId)}') " + releasedExpression +
          $" and (ItemQuantityPreferences/any(c:(c/DeviceId eq '{EscapeODataString(deviceId)}' and c/IsConsignment eq {isConsignment.ToString().ToLower()})) eq true)";

      var values = await _administrationClient.Client.FindEntryAsync(expression);

      // IsSerialized and HasServiceCalibration use .Value and throw when missing. The service
      // vendor, code and price come from the expanded ServiceCalibration.
      return values == null ?
          null :
          new ServiceItemProxy
          {
            Id = values.AsString("Id"),
            Name = values.AsString("Name"),
            ItemType = values.AsString("Type") == "Consumable" ? (int?)ItemType.Consumable : values.AsString("Type") == "Durable" ? (int?)ItemType.Durable : null,
            VendorId = values.AsObject("VendorItem").AsString("VendorId"),
            PricePerPiece = values.AsObject("VendorItem").AsDecimal("PricePerPiece").GetValueOrDefault(),
            IsSerialized = values.AsBool("IsSerialized").Value,
            HasServiceCalibration = values.AsBool("HasServiceCalibration").Value,
            ServiceVendorId = values.AsObject("ServiceCalibration").AsString("ServiceVendorId"),
            ServiceCode = values.AsObject("ServiceCalibration").AsString("Code"),
            ServicePrice = values.AsObject("ServiceCalibration").AsDecimal("Price"),
            Status = values.AsString("Status"),
            DispenseUnit = values.AsObject("Units").AsString("DispenseUnit"),
            DispenseUnitRatio = values.AsObject("Units").AsInt("DispenseUnitRatio"),
            PurchaseUnit = values.AsObject("Units").AsString("PurchaseUnit"),
            PurchaseUnitRatio = values.AsObject("Units").AsInt("PurchaseUnitRatio")
          };
    }

    /// <summary>
    /// For vendorId "V1" and assignedToDeviceOnly true, the filter reads (true eq true) and
    /// (ItemQuantityPreferences/any()) and (VendorItem/VendorId eq 'V1'). The clauses are appended
    /// in the order assignment, vendor, service vendor.
    /// </summary>
    public async Task<IEnumerable<ItemInfoProxy>> GetItemsAsync(string vendorId = null, string serviceVendorId = null, bool assignedToDeviceOnly = false, bool appendCustomFields = false)
    {
      var vendorExpression = vendorId != null ?
          $" and (VendorItem/VendorId eq '{EscapeODataString(vendorId)}')" :
          string.Empty;

      var serviceVendorExpression = serviceVendorId != null ?
          $" and (ServiceCalibration/ServiceVendorId eq '{EscapeODataString(serviceVendorId)}')" :
          string.Empty;

      // any() without a predicate keeps only items with at least one device assignment.
      var assignmentExpression = assignedToDeviceOnly ?
          $" and (ItemQuantityPreferences/any())" :
          string.Empty;

      // Appended to the $expand list, which then reads "Category,CustomFieldValues".
      var customFieldsExpression = appendCustomFields ? ",CustomFieldValues" : string.Empty;

      var expression = $"Items?$select=Id,ExternalId,Name,Type,Classification,VendorItem,ManufacturerItem,Units,Category,IsAssembly,IsSerialized&$expand=Category{customFieldsExpression}" +
          $"&$filter=(true eq true)" +
          assignmentExpression + vendorExpression + serviceVendorExpression;
      // The whole request is one raw URL string.
      var values = await _administrationClient.Client.FindEntriesAsync(expression);
      // Unlike the single item lookups, a missing IsAssembly or IsSerialized falls back to false.
      // CustomFieldValues is read with AsCustomFieldValues whether or not appendCustomFields
      // expanded it.
      return values.Select(entry =>
          new ItemInfoProxy
          {
            Id = entry.AsString("Id"),
            ExternalId = entry.AsString("ExternalId"),
            Name = entry.AsString("Name"),
            OrderCode = entry.AsObject("VendorItem").AsString("OrderCode"),
            BarCode = entry.AsObject("VendorItem").AsString("BarCode"),
            VendorId = entry.AsObject("VendorItem").AsString("VendorId"),
            CustomFieldValues = entry.AsCustomFieldValues("CustomFieldValues"),
            ManufacturerId = entry.AsObject("ManufacturerItem").AsString("ManufacturerId"),
            ManufacturerOrderCode = entry.AsObject("ManufacturerItem").AsString("OrderCode"),
            PricePerPiece = entry.AsObject("VendorItem").AsDecimal("PricePerPiece").GetValueOrDefault(),
            GrossPricePerPiece = entry.AsObject("VendorItem").AsDecimal("GrossPricePerPiece"),
            CategoryId = entry.AsObject("Category").AsString("Id"),
            CategoryName = entry.AsObject("Category").AsString("Name"),
            ItemTypeText = entry.AsString("Type"),
            ItemType = entry.AsString("Type") == "Consumable" ? (int?)ItemType.Consumable : entry.AsString("Type") == "Durable" ? (int?)ItemType.Durable : null,
            ItemOwnClassification = entry.AsString("Classification"),
            IsAssembly = entry.AsBool("IsAssembly").GetValueOrDefault(),
            IsSerialized = entry.AsBool("IsSerialized").GetValueOrDefault(),
            DispenseUnit = entry.AsObject("Units").AsString("DispenseUnit"),
            DispenseUnitRatio = entry.AsObject("Units").AsInt("DispenseUnitRatio"),
            PurchaseUnit = entry.AsObject("Units").AsString("PurchaseUnit"),
            PurchaseUnitRatio = entry.AsObject("Units").AsInt("PurchaseUnitRatio")
          });
    }

    /// <summary>
    /// Matches items the vendor supplies or calibrates. With vendorId "V1" the filter reads
    /// (VendorItem/VendorId eq 'V1') or (ServiceCalibration/ServiceVendorId eq 'V1').
    /// </summary>
    public async Task<IEnumerable<ItemInfoProxy>> GetVendorItemsAsync(string vendorId)
    {
      var vendorExpression = vendorId != null
          ? $"(VendorItem/VendorId eq '{EscapeODataString(vendorId)}') or (ServiceCalibration/ServiceVendorId eq '{EscapeODataString(vendorId)}')"
          : string.Empty;

      var expression = $"Items?$select=Id,ExternalId,Name,VendorItem&$filter={vendorExpression}";
      var values = await _administrationClient.Client.FindEntriesAsync(expression);
      // Only the id, external id, name and vendor id are mapped.
      return values.Select(entry =>
          new ItemInfoProxy
          {
            Id = entry.AsString("Id"),
            ExternalId = entry.AsString("ExternalId"),
            Name = entry.AsString("Name"),
            VendorId = entry.AsObject("VendorItem").AsString("VendorId"),
          });
    }

    public async Task<IEnumerable<string>> GetAssemblyIdsAsync()
    {
      // Only Id is selected, and only items flagged as assemblies are requested.
      var result = await _administrationClient.Client.FindEntriesAsync("Items?$select=Id&$filter=IsAssembly eq true");
      // ToArray materializes the ids before returning.
      return result.Select(entry =>
          entry.AsString("Id")
      ).ToArray();
    }

    /// <summary>
    /// The lookup is by external id. IsAssembly uses .Value, so an entry without it throws.
    /// </summary>
    public async Task<AssemblyItemProxy> GetAssemblyItemAsync(string externalId)
    {
      var expression = $"Items?$select=Id,IsAssembly&$filter=(Id ne '') and (ExternalId eq '{EscapeODataString(externalId)}')";
      var values = await _administrationClient.Client.FindEntryAsync(expression);

      return values == null ?
          null :
          new AssemblyItemProxy
          {
            Id = values.AsString("Id"),
            IsAssembly = values.AsBool("IsAssembly").Value
          };
    }


    /// <summary>
    /// Walks from the category up through its parents, so the path reads leaf first: "Screws -
    /// Hardware - Root". A null category gives null instead of an empty string.
    /// </summary>
    static string GetItemCategoryPath(object category)
    {
      // Collects names from the category upward. The loop ends when AsObject finds no Parent
      // object.
      var path = new List<string>();
      while (category != null)
      {
        path.Add(category.AsString("Name"));
        category = category.AsObject("Parent");
      }
      // A null start leaves the list empty, which is what produces the null result.
      if (!path.Any())
      {
        return null;
      }
      return string.Join(" - ", path);
    }
    public async Task<IReadOnlyDictionary<string, string>> GetItemCategories()
    {
      // No filter is set, so every item's id and category id is fetched.
      var values = await _administrationClient.Client
          .For("Items")
          .Select("Id", "CategoryId")
          .FindEntriesAsync();

      // CategoryId may be null for uncategorized items. Id must be present.
      return values.ToDictionary(i => i["Id"].ToString(), x => x["CategoryId"]?.ToString());
    }

    public async Task<IReadOnlyDictionary<string, string>> GetConsignmentItemUoms()
    {
      // The enum interpolates as its member name, giving a string literal the service compares
      // with Type.
      var expression = $"Items?$select=Id,Units&$filter=Type eq '{ItemType.Consumable}' and (ItemQuantityPreferences/any(c:(c/IsConsignment eq true)) eq true)";

      var values = await _administrationClient.Client.FindEntriesAsync(expression);

      // Each Id becomes a key and must be non-null and unique. A null DispenseUnit is stored as a
      // null value.
      return values.Select(x => new
      {
        Id = x.AsString("Id"),
        DispenseUnit = x.AsObject("Units").AsString("DispenseUnit")
      }).ToDictionary(x => x.Id, e => e.DispenseUnit);
    }

    public async Task<IReadOnlyDictionary<string, LeadTimesInHoursProxy>> GetItemsLeadTimeInHoursAsync(
        IReadOnlyCollection<string> itemIds)
    {
      // Items not found among the fetched entries simply get no key in the result.
      var results = new Dictionary<string, LeadTimesInHoursProxy>();

      // Every item is fetched and then narrowed on the client. The request does not filter by the
      // given ids, so its cost grows with the whole item catalogue.
      var itemEntries = await _administrationClient.Client
          .For("Items")
          .Expand("ServiceCalibration")
          .Select("Id", "VendorItem", "HasServiceCalibration", "ServiceCalibration")
          .FindEntriesAsync();

      // A null id collection matches nothing and yields an empty dictionary.
      var filteredEntries = itemEntries.Where(x => itemIds?.Contains(x["Id"].ToString()) == true);

      foreach (var entry in filteredEntries)
      {
        var leadTimeInHours = new LeadTimesInHoursProxy();
        // Both VendorItem and its LeadTime must be present. A null at either level throws before
        // any hours are computed.
        var itemLeadTime = ((IDictionary)entry["VendorItem"])["LeadTime"] as IDictionary;
        // The item's own lead time is converted first, so a malformed LeadTime throws before any
        // service calibration is read.
        leadTimeInHours.LeadTimeInHours = CalculateLeadTimeInHours(itemLeadTime);

        // .Value throws when the flag is absent. ServiceLeadTimeInHours stays null unless the flag
        // is true and ServiceCalibration is a dictionary.
        if (entry.AsBool("HasServiceCalibration").Value)
        {
          // A ServiceCalibration that is not a dictionary is skipped without error.
          if (entry.AsObject("ServiceCalibration") is IDictionary serviceCalibration)
          {
            var serviceLeadTime = serviceCalibration.AsObject("LeadTime") as IDictionary;
            // A missing LeadTime on the calibration gives a null dictionary here.
            leadTimeInHours.ServiceLeadTimeInHours = CalculateLeadTimeInHours(serviceLeadTime);
          }
        }

        // Add throws if the same item id appears twice.
        results.Add(entry["Id"].ToString(), leadTimeInHours);
      }

      return results;
    }

    /// <summary>
    /// Converts a lead time dictionary holding "Value" and "Units" into hours. A month counts as 30
    /// days and a week as 7 days, so 2 Month gives 2 * 24 * 30 = 1440, 3 Week gives 504 and 2 Day
    /// gives 48. Any other unit is taken as hours unchanged. If either the value or the units is
    /// missing, the result is null.
    /// </summary>
    private static int? CalculateLeadTimeInHours(IDictionary leadTime)
    {
      // This cast unboxes, so the stored value must be a boxed int or null. A boxed long or
      // decimal throws InvalidCastException.
      var value = (int?)leadTime["Value"];
      // Units stays null when the dictionary has no Units value, which makes the result null
      // below.
      TimeUnits? units = null;
      if (leadTime["Units"] != null)
      {
        // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        // TimeUnits member.
        units = (TimeUnits)Enum.Parse(typeof(TimeUnits), leadTime["Units"].ToString());
      }

      int? result = null;

      if (value.HasValue && units.HasValue)
      {
        switch (units)
        {
          case TimeUnits.Months:
            // Unless the project enables checked arithmetic, a month count above 2982616 overflows
            // int and wraps around instead of throwing.
            result = value * 24 * 30;
            break;
          case TimeUnits.Weeks:
            result = value * 24 * 7;
            break;
          case TimeUnits.Days:
            result = value * 24;
            break;
          // Hours and any other TimeUnits member land here, and the value is returned unchanged.
          default:
            result = value;
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// True when at least one assignment of the item to the device is marked as consignment.
    /// </summary>
    public async Task<bool> GetItemDeviceIsConsignment(string itemId, string deviceId)
    {
      var expression = $"ItemQuantityPreferences?$filter=ItemId eq '{EscapeODataString(itemId)}' and DeviceId eq '{EscapeODataString(deviceId)}' and IsConsignment eq true&select=Id";

      var values = await _administrationClient.Client.FindEntriesAsync(expression);

      // Any only checks whether the fetched set is non-empty.
      return values.Any();
    }

    public async Task SendEmailItemAddToPurchaseNotification(IReadOnlyCollection<(string itemId, string deviceId, decimal neededPurchaseQuantity, string messageTemplate, string ccRecipient)> notifications)
    {
      using (var httpClient = GetHttpClient())
      {
        // Tuple element names become the JSON property names, so the body carries itemId,
        // deviceId, neededPurchaseQuantity, messageTemplate and ccRecipient.
        var body = new
        {
          Notifications = notifications.Select(x => new
          {
            x.itemId,
            x.deviceId,
            x.neededPurchaseQuantity,
            x.messageTemplate,
            x.ccRecipient
          })
        };

        // The notifications go in one POST to the item notifications endpoint of the base address.
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/ItemNotifications/SendEmailItemAddToPurchaseNotification";

        var response = await httpClient.PostAsync(
            query,
            new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));

        // Only success matters. A non-success status throws HttpRequestException, and the body is
        // never read.
        response.EnsureSuccessStatusCode();
      }
    }

    /// <summary>
    /// The shorthand members make the parameter names itemId and deviceId. The int scalar result is
    /// returned.
    /// </summary>
    public async Task<int> GetMaximalItemQuantityOnDeviceForService(string itemId, string deviceId)
    {
      return await _administrationClient.Client.For("Items")
          .Action("GetMaximalItemQuantityOnDeviceForService")
          .Set(new { itemId, deviceId })
          .ExecuteAsScalarAsync<int>();
    }

    public async Task<bool> IsSerializedItemAvailableForService(string itemId, string deviceId, string serialNumber)
    {
      // The serial number filter is applied to the action's result set. The method returns true
      // when at least one instance matches.
      var result = await _administrationClient.Client.For("SerializedItems")
          .Action("InstancesOfItemOnDeviceForService")
          .Set(new { itemId, deviceId })
          .Filter($"SerialNumber eq '{EscapeODataString(serialNumber)}'")
          .ExecuteAsEnumerableAsync();

      // True when the filtered result has one or more instances.
      return result.Count() > 0;
    }

    public async Task<bool> IsSerialNumberAvailable(string itemId, string deviceId, string serialNumber)
    {
      // With a device, the instance must sit in a location whose storage device belongs to that
      // device.
      var expression = $"SerializedItems?$filter=ItemId eq '{EscapeODataString(itemId)}' and SerialNumber eq '{EscapeODataString(serialNumber)}' and Location/StorageDevice/DeviceId eq '{EscapeODataString(deviceId)}'";

      // Without a device, any instance of the item with that serial number counts, wherever it is
      // stored.
      if (string.IsNullOrEmpty(deviceId))
      {
        expression = $"SerializedItems?$filter=ItemId eq '{EscapeODataString(itemId)}' and SerialNumber eq '{EscapeODataString(serialNumber)}'";
      }


      var result = await _administrationClient.Client.FindEntriesAsync(expression);

      // Any match counts, whatever the instance's status.
      return result.Any();
    }

    /// <summary>
    /// Posts an empty JSON body to the overview endpoint, then maps each returned object into a
    /// SerializedItemsProxy. Along the way it computes the remaining picked hours and flattens the
    /// custom field values into ExtraFields.
    /// </summary>
    public async Task<IEnumerable<SerializedItemsProxy>> GetSerializedItems()
    {
      using (var httpClient = GetHttpClient())
      {
        // A non-success status throws an Exception whose message is the response body.
        var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/SerializedItemOverview", new StringContent(String.Empty, Encoding.UTF8, "application/json"));
        if (!response.IsSuccessStatusCode)
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }

        // A null body (JSON "null") leaves result null, and the foreach then throws.
        var result = JsonConvert.DeserializeObject<IEnumerable<ExpandoObject>>(await response.Content.ReadAsStringAsync());


        var serializedItemsProxies = new List<SerializedItemsProxy>();

        foreach (var entry in result)
        {
          // Remaining picked time is summed in hours from weeks, days and hours. For example, 1
          // week, 2 days and 3 hours give 168 + 48 + 3 = 219. A total of zero is reported as null
          // further down, so zero remaining time looks the same as having no PickedRemaining.
          var timePickedRemainingHours = 0;
          var pickedRemaining = entry.AsObject("PickedRemaining");
          if (pickedRemaining != null)
          {
            var weeks = pickedRemaining.AsInt("Weeks");
            if (weeks.HasValue)
            {
              timePickedRemainingHours += weeks.Value * 7 * 24;
            }

            var days = pickedRemaining.AsInt("Days");
            if (days.HasValue)
            {
              timePickedRemainingHours += days.Value * 24;
            }

            var hours = pickedRemaining.AsInt("Hours");
            if (hours.HasValue)
            {
              timePickedRemainingHours += hours.Value;
            }
          }

          var customFieldValueViews = new List<CustomFieldValueView>();
          // The cast is "as List<object>", so a value of any other type gives null, and the item
          // then has no custom fields.
          var customFieldValues = entry.AsObject("CustomFieldValues") as List<object>;

          if (customFieldValues != null)
          {
            foreach (var customFieldValue in customFieldValues)
            {
              // Each custom field value must be a dictionary with non-null CustomFieldId and
              // Value, otherwise the indexer or ToString throws.
              var dict = customFieldValue as IDictionary<string, object>;
              customFieldValueViews.Add(new CustomFieldValueView
              {
                CustomFieldId = dict["CustomFieldId"].ToString(),
                Value = dict["Value"].ToString(),
              });
            }
          }

          // Id is filled with the item's external id, not the serialized instance id. ExtraFields
          // is built with ToDictionary, which throws when two custom field values share a
          // CustomFieldId.
          serializedItemsProxies.Add(new SerializedItemsProxy()
          {
            Id = entry.AsString("ItemExternalId"),
            Name = entry.AsString("ItemName"),
            Description = entry.AsString("ItemDescription"),
            IsAssembly = entry.AsBool("IsAssembly").Value,
            VendorId = entry.AsString("VendorId"),
            VendorOrderCode = entry.AsString("OrderCode"),
            ManufacturerId = entry.AsString("ManufacturerId"),
            SerialNumber = entry.AsString("SerialNumber"),
            InstanceStatus = entry.AsString("InstanceStatus"),
            AvailabilityState = entry.AsString("AvailabilityState"),
            StockId = entry.AsString("StockId"),
            StockName = entry.AsString("StockName"),
            DeviceId = entry.AsString("DeviceId"),
            DeviceName = entry.AsString("DeviceName"),
            StorageDeviceName = entry.AsString("StorageDeviceName"),
            StockLocationId = entry.AsString("LocationId"),
            StockLocationName = entry.AsString("LocationName"),
            LoanTimeEnds = entry.AsDateTimeOffset("LoanTimeEnds"),
            NumberOfPicksRemaining = entry == null ? (int?)null : entry.AsInt("NumOfPicksRemaining"),
            ServiceListId = entry.AsString("ServiceListId"),
            ServiceOrderId = entry.AsString("ServiceOrderId"),
            HasServiceCalibration = entry.AsBool("HasServiceCalibration").Value,
            TargetServiceDate = entry.AsDateTimeOffset("TargetServiceDate"),
            ServiceTriggerDate = entry == null ? (DateTimeOffset?)null : entry.AsDateTimeOffset("ServiceTriggerDate"),
            LastService = entry.AsDateTimeOffset("LastService"),
            TimePickedRemaining = timePickedRemainingHours > 0 ? (int?)timePickedRemainingHours : null,
            CustomField1 = entry.AsString("CustomField1"),
            CustomField2 = entry.AsString("CustomField2"),
            CustomField3 = entry.AsString("CustomField3"),
            ExtraFields = customFieldValueViews.ToDictionary(x => x.CustomFieldId, y => (object)y.Value),
          });
        }

        // Copied into an array, so callers get a fixed snapshot of the mapped proxies.
        return serializedItemsProxies.ToArray();
      }
    }

    /// <summary>
    /// Sends every (itemId, serialNumber) pair with the same status in one request, and returns the
    /// pairs the service reports back.
    /// </summary>
    public async Task<(string serializedItemId, string itemId)[]> UpdateSerializedItems(
        (string itemId, string serialNumber)[] serializedItems,
        SerializedInstanceStatus status)
    {
      using (var httpClient = GetHttpClient())
      {
        var uri = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/SerializedItems/UpdateStatusMany";
        var httpResponseMessage = await httpClient.PostAsync(uri, new StringContent(JsonConvert.SerializeObject(new
        { items = serializedItems.Select(x => new SerializedItemInstanceUpdateStatus { ItemId = x.itemId, SerialNumber = x.serialNumber, Status = status }) }), Encoding.UTF8, "application/json"));
        httpResponseMessage.EnsureSuccessStatusCode();

        // The whole reply is parsed as one JSON object.
        var responseObject = JsonConvert.DeserializeObject<ExpandoObject>(await httpResponseMessage.Content.ReadAsStringAsync());

        // The service wraps its results in a "value" array.
        var response = responseObject.AsEnumerable("value");

        // In each returned tuple the first element holds ItemId and the second holds SerialNumber.
        // The element names written here do not change that order.
        return response.Select(x => (itemId: x.AsString("ItemId"), serialNumber: x.AsString("SerialNumber"))).ToArray();
      }
    }

    private static ODataClient GetODataClient(string accessToken, TimeSpan? requestTimeout)
    {
      // This runs on whichever thread first reads the client. CustomerId therefore comes from that
      // thread's principal, not from the constructing thread's. The StockAdministration BaseUri
      // wins when set, otherwise AdministrationBaseUri is used. The trailing slash makes relative
      // paths such as "Items" resolve beneath /StockAdministration/.
      return new ODataClient(
          new ODataClientConfiguration
          {
            BaseUri = new Uri((string.IsNullOrWhiteSpace(ConnectivitySettings.Instance.StockAdministration?.BaseUri) ? ConnectivitySettings.Instance.AdministrationBaseUri : ConnectivitySettings.Instance.StockAdministration.BaseUri) + "/StockAdministration/"),
            Authentication = new ODataClientAuthentication
            {
              ClientId = "tasks_client",
              Scope = "admin_portal_api",
            },
            TokenProvider = TokenProviderFactory.AdminPortalInstance,
            CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
            AccessToken = accessToken,
            RequestTimeout = requestTimeout,
          });
    }

    /// <summary>
    /// Doubles single quotes as OData string literals require, so O'Neil becomes O''Neil. A null
    /// value stays null, and interpolation renders it as nothing.
    /// </summary>
    private static string EscapeODataString(string value)
    {
      return value?.Replace("'", "''");
    }

    /// <summary>
    /// A fresh token is requested for every HttpClient, and the caller owns and disposes the
    /// returned client. These HTTP calls always use AdministrationBaseUri, unlike the OData client,
    /// which may use the StockAdministration override.
    /// </summary>
    private static HttpClient GetHttpClient()
    {
      // The client id and scope match those configured for the OData client in GetODataClient.
      var accessToken = TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").Result;
      var httpClient = Security.Proxy.HttpClientProxyFactory.Create();


      // The token is set as the bearer token on every request this client sends.
      httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
      // odata.metadata=none keeps annotations out of the JSON that is deserialized directly into
      // proxies. TryAddWithoutValidation lets the header carry the OData media type parameter as
      // written.
      httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json;odata.metadata=none");
      return httpClient;
    }

    /// <summary>
    /// For&lt;T&gt;() takes the entity set name from the type name. These empty subclasses let the
    /// typed query API address sets whose names differ from the base model types.
    /// </summary>
    class ItemQuantityPreferences : ItemDeviceAssignment
    {
    }

    /// <summary>
    /// Lets the typed API address the ItemQuantitySettings set while reusing the
    /// ItemLocationAssignment model.
    /// </summary>
    class ItemQuantitySettings : ItemLocationAssignment
    {
    }

    /// <summary>
    /// UpdateServiceListItemAsync and CreateServiceListItemAsync go through this type to reach the
    /// InternalServiceListItem set.
    /// </summary>
    class InternalServiceListItem : ServiceListItem
    {
    }

    /// <summary>
    /// Folds a sequence of predicates into one OR chain inside Aggregate. The first call ignores
    /// the null seed, returns the right-hand predicate and clears the flag. Later calls OR the
    /// accumulated predicate with the new one, so ids "a", "b", "c" give (x == "a" | x == "b") | x
    /// == "c". The flag is passed by ref so that a single local tracks the state across the fold.
    /// Each filter group must start with its own flag set to true.
    /// </summary>
    private ODataExpression<T> ODataExpressionOr<T>(ODataExpression<T> filterLeft, ODataExpression<T> filterRight, ref bool first) where T : class
    {
      if (!first)
      {
        // Once the flag is cleared, filterLeft holds the chain built so far, and the new predicate
        // is ORed onto its right side.
        return filterLeft != null ? filterLeft | filterRight : filterLeft;
      }

      // The flag is cleared before returning, so the next call in the same fold takes the OR
      // branch.
      first = false;
      return filterRight;
    }

    /// <summary>
    /// Posts the three optional id lists in one body. A null list is serialized as JSON null rather
    /// than as an empty array.
    /// </summary>
    public async Task<IReadOnlyCollection<EventItemInfoProxy>> GetItemEventInfoProxies(
      IEnumerable<string> vendors = null,
      IEnumerable<string> serviceVendors = null,
      IEnumerable<string> items = null)
    {
      using (var httpClient = GetHttpClient())
      {
        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/Items/EventInfo";

        var body = new
        {
          Vendors = vendors?.ToArray(),
          ServiceVendors = serviceVendors?.ToArray(),
          Items = items?.ToArray()
        };

        var response = await httpClient.PostAsync(
          query,
          new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        
        response.EnsureSuccessStatusCode();

        // The anonymous template only fixes the expected shape, an object with a "value" array.
        var result = JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new EventItemInfoProxy[] { } });

        // A reply without "value" leaves the array null, and that null is returned.
        return result.value;
      }
    }
    
    /// <summary>
    /// Looks up the event info for one item and serial number, using the same value-wrapped reply
    /// shape as the list variant.
    /// </summary>
    public async Task<EventItemInfoProxy> GetItemEventInfoProxy(string itemId, string serialNumber)
    {
      using (var httpClient = GetHttpClient())
      {
        var body = new
        {
          ItemId = itemId,
          SerialNumber = serialNumber
        };

        var query = $"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/Items/ItemEventInfo";

        var response = await httpClient.PostAsync(
          query,
          new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        
        response.EnsureSuccessStatusCode();

        var result = JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new EventItemInfoProxy[] { } });

        // Returns the first match, or null when "value" is missing or empty.
        return result.value?.Any() == true ? result.value[0] : null;
      }
    }
  }
}
