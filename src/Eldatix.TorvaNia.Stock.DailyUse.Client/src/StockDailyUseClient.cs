/*
 * Connects to the shop floor interface service for daily stock use. Settings and log calls use
 * short-lived HttpClient instances with a bearer token. An OData client, built on first use,
 * records picks, restocks and returns and reads stock locations, storage devices and code lookups.
 * Hardware positions are translated both ways: GetLocationInformation parses an adapter's
 * compartment text into Manufacturer, Address and X/Y/Z filter values, and
 * GetCompartmentInformation rebuilds that text from a stored location entry. The pick, restock,
 * return and item-action calls log failures and return false, while the settings and log calls and
 * most queries let exceptions reach the caller.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Simple.OData.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Infrastructure.OData;
using System;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Proxies;
using IdentityModel.Client;
using System.Net.Http;
using System.Linq;
using System.Text;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Model;
using Eldatix.TorvaNia.Security;
using System.Threading;
using Simple.OData.Client.V4.Adapter;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Extensions;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.VendingMachines.Client.Model;
using ODataClient = Eldatix.TorvaNia.Infrastructure.OData.ODataClient;

namespace Eldatix.TorvaNia.Stock.DailyUse.Client
{
    /// <summary>
    /// Instances come only from the internal constructor. Each public method opens its own request,
    /// so the class keeps no per-call state beyond the lazily built OData client and the token
    /// given at construction.
    /// </summary>
    public class StockDailyUseClient : Contracts.IStockDailyUseClient
    {
        /// <summary>
        /// nameof makes each value the constant's own identifier, so renaming a constant changes
        /// the manufacturer text sent in filters and decoded by GetAdapterTypeForManufacturer. The
        /// NORBETRA values are literals because a hyphen cannot appear in an identifier.
        /// </summary>
        private const string Lista = nameof(Lista);
        private const string Lista2023 = nameof(Lista2023);
        private const string GenericDrawer = nameof(GenericDrawer);
        private const string Lantario = nameof(Lantario);
        private const string NorteTor = nameof(NorteTor);
        private const string LantarioTB300 = nameof(LantarioTB300);
        private const string Mph = nameof(Mph);
        private const string LORRIFEN = "NORBETRA-L-01";
        private const string NORBETRA_L_03 = "NORBETRA-L-03";
        private const string NORBETRA_L_05 = "NORBETRA-L-05";
        private const string NORBETRA_L_05_2 = "NORBETRA-L-05-2";
        private const string Axcess = nameof(Axcess);
        private const string MegaStore = nameof(MegaStore);
        private const string Edge = nameof(Edge);
        private const string Solo = nameof(Solo);
        /// <summary>
        /// These values are literals equal to their identifiers, so unlike the nameof values they
        /// keep the same text if the constant is renamed.
        /// </summary>
        private const string AutoCribTX750 = "AutoCribTX750";
        private const string AutoCribVX500 = "AutoCribVX500";
        private const string AutoCribVX1000 = "AutoCribVX1000";
        private const string AutoCribLX2000 = "AutoCribLX2000";
        private const string AutoCribAutoLockerFX = "AutoCribAutoLockerFX";
        private const string KardexShuttleXP = nameof(KardexShuttleXP);
        private const string KardexMegamatRS = nameof(KardexMegamatRS);
        private const string SignifiToolbox = nameof(SignifiToolbox);
        private const string ModulaLift = nameof(ModulaLift);
        private const string MphAvc100 = nameof(MphAvc100);
        private const string GalritoCompact = nameof(GalritoCompact);
        private const string HanelLift = nameof(HanelLift);
        private const string AhnoSmartLock = "AhnoSmartLock";
        private const string AhnoToolAssembly = "AhnoToolAssembly";

        /// <summary>
        /// Lazy defers building the OData client until the first OData call. The settings and log
        /// methods, which use plain HttpClient, never force it. With the default Lazy mode,
        /// concurrent first calls still build a single client.
        /// </summary>
        private readonly Lazy<ODataClient> _sfiClientLazy;
        /// <summary>
        /// Used only by GetShopFloorPrivilegesAsync as a token that takes precedence over the
        /// provider; the other HttpClient methods always ask the token provider for a fresh one.
        /// </summary>
        private readonly string _accessToken;
        private ODataClient _sfiClient => _sfiClientLazy.Value;

        /// <summary>
        /// Both arguments are captured by the Lazy factory and only used when _sfiClient is first
        /// read. The customer id read inside GetODataClient therefore comes from the principal of
        /// the thread that makes that first OData call, not the one that constructs this object.
        /// </summary>
        internal StockDailyUseClient(string deviceId, string accessToken)
        {
            _sfiClientLazy = new Lazy<ODataClient>(() => GetODataClient(deviceId, accessToken));
            _accessToken = accessToken;
        }

        #region Settings
        public async Task<CustomerProxy> GetCustomerAsync()
        {
            // A new client per call is disposed at the end of the using block, so nothing here is
            // shared between requests.
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                client.SetBearerToken(accessToken);

                // The trailing slash matters: a relative path such as CustomerSettingsView is
                // appended to the last segment only when the base URI ends in "/". Without it that
                // segment would be replaced. This method alone uses the AccessControlDailyUse
                // path.
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/AccessControlDailyUse/");

                var response = await client.GetAsync("CustomerSettingsView").ConfigureAwait(false);

                // Any non-2xx status throws HttpRequestException here; the method does not catch
                // it, so the caller sees the failure.
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // The anonymous template tells Newtonsoft.Json to expect an envelope whose value
                // property holds an array of CustomerProxy, the shape an OData collection response
                // has.
                var result = JsonConvert.DeserializeAnonymousType(content, new { value = new CustomerProxy[] { new CustomerProxy() } });

                // SingleOrDefault gives null for an empty array and throws
                // InvalidOperationException if the service returns more than one customer.
                return result.value.SingleOrDefault();
            }
        }

        public async Task<ShopFloorPrivilegesProxy> GetShopFloorPrivilegesAsync(CancellationToken cancellationToken)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                // A token passed to the constructor wins; only when it is null does the provider
                // supply one, and only this call forwards the cancellation token to it.
                var accessToken = _accessToken ?? await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api", cancellationToken).ConfigureAwait(false);
                client.SetBearerToken(accessToken);

                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/StockDailyUse/");

                var response = await client.GetAsync("ShopFloorPrivileges/Get", cancellationToken).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // The body is a bare JSON object here, not wrapped in a value array as in
                // GetCustomerAsync.
                return JsonConvert.DeserializeObject<ShopFloorPrivilegesProxy>(content);
            }
        }

        public async Task<SettingsViewProxy> GetSettingsViewAsync()
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                client.SetBearerToken(accessToken);

                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/StockDailyUse/");

                var response = await client.GetAsync("Settings/Get").ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Like GetShopFloorPrivilegesAsync this reads a plain object, but it always
                // fetches its token from the provider and cannot be cancelled.
                return JsonConvert.DeserializeObject<SettingsViewProxy>(content);
            }
        }
        #endregion

        #region Logs
        public async Task CreateVendingEventAsync(VendingMachineEvent vendingEvent)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                client.SetBearerToken(accessToken);

                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/StockDailyUse/");

                // The event is serialized to JSON with Newtonsoft.Json and sent as UTF-8
                // application/json; no response body is read.
                var response = await client.PostAsync("Logs/CreateVendingMachineEvent", new StringContent(JsonConvert.SerializeObject(vendingEvent), Encoding.UTF8, "application/json")).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();
            }
        }

        public async Task CreateSystemEventAsync(SystemEvent systemEvent)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                client.SetBearerToken(accessToken);

                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/StockDailyUse/");

                // Same request shape as CreateVendingEventAsync, differing only in the Logs route
                // and the event type.
                var response = await client.PostAsync("Logs/CreateSystemEvent", new StringContent(JsonConvert.SerializeObject(systemEvent), Encoding.UTF8, "application/json")).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();
            }
        }
        #endregion

        #region Behavior
        /// <summary>
        /// Each of these three wrappers picks an entity set and decides which optional cost data
        /// travels: returns carry only the path, picks only the two arrays, restocks neither.
        /// </summary>
        public Task<bool> ReturnAsync(string locationId, string itemId, int quantity, CostAllocationPath path)
            => ExecuteDailyUseOperation("Returns", locationId, itemId, quantity, path: path);

        public Task<bool> RestockAsync(string locationId, string itemId, int quantity)
            => ExecuteDailyUseOperation("Restocks", locationId, itemId, quantity);

        public Task<bool> PickAsync(string locationId, string itemId, int quantity, string[] costAllocationStructure, string[] costAllocationValues)
            => ExecuteDailyUseOperation("Picks", locationId, itemId, quantity, costAllocationStructure, costAllocationValues);

        /// <summary>
        /// Builds the entry as an ExpandoObject so that optional members are left out of the
        /// payload entirely instead of being sent as null. Any exception, including one from the
        /// OData call, is logged and turned into false, so callers only learn success or failure.
        /// </summary>
        private async Task<bool> ExecuteDailyUseOperation(string operation, string locationId, string itemId, int quantity, string[] costAllocationStructure = null, string[] costAllocationValues = null, CostAllocationPath path = null)
        {
            try
            {
                dynamic item = new System.Dynamic.ExpandoObject();
                item.StockLocationId = locationId;
                item.ItemId = itemId;
                item.Quantity = quantity;
                // Version is fixed at 1 for every pick, restock and return.
                item.Version = 1;
                // Both arrays must be present; if either is null neither is sent, so a pick with
                // only a structure goes out without cost allocation data.
                if (costAllocationStructure != null && costAllocationValues != null)
                {
                    item.CostAllocationStructure = costAllocationStructure;
                    item.CostAllocationValues = costAllocationValues;
                }
                // The path is attached only when both its Id and Steps are set; a path object with
                // either missing is dropped silently.
                if (path?.Id != null && path.Steps != null)
                {
                    item.CostAllocationPath = path;
                }

                // Reading _sfiClient here may build the OData client on first use. The insert is
                // given CancellationToken.None, so it cannot be cancelled from outside.
                await _sfiClient.Client.For(operation).Set(item).InsertEntryAsync(System.Threading.CancellationToken.None).ConfigureAwait(false);

                return true;
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.Failure(exception);
            }

            return false;
        }

        /// <summary>
        /// Invokes the RestockMany action bound to ItemActions with a one-element batch. The
        /// returned enumerable is ignored; only whether the call threw decides the result.
        /// </summary>
        public async Task<bool> RestockWithItemActionAsync(string locationId, string itemId, int quantity, string itemActionId)
        {
            try
            {
                await _sfiClient.Client
                    .For("ItemActions")
                    .Action("RestockMany")
                    .Set(new
                    {
                        Restocks =
                        new[]
                        {
                            new
                            {
                                // Property names in the anonymous object become the JSON member
                                // names the action receives, so renaming them changes the request.
                                ItemActionId = itemActionId,
                                ItemId = itemId,
                                Quantity = quantity,
                                StockLocationId = locationId
                            }
                        }
                    })
                    .ExecuteAsEnumerableAsync()
                    .ConfigureAwait(false);

                return true;
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.Failure(exception);
            }

            return false;
        }

        /// <summary>
        /// Same shape as RestockWithItemActionAsync but calls PickForServiceMany; the single item
        /// is still sent under a member named Restocks.
        /// </summary>
        public async Task<bool> PickForServiceAsync(string locationId, string itemId, int quantity, string itemActionId)
        {
            try
            {
                await _sfiClient.Client
                    .For("ItemActions")
                    .Action("PickForServiceMany")
                    .Set(new
                    {
                        Restocks =
                        new[]
                        {
                            new
                            {
                                ItemActionId = itemActionId,
                                ItemId = itemId,
                                Quantity = quantity,
                                StockLocationId = locationId
                            }
                        }
                    })
                    .ExecuteAsEnumerableAsync()
                    .ConfigureAwait(false);

                return true;
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.Failure(exception);
            }

            return false;
        }
        #endregion

        #region Settings
        /// <summary>
        /// Exceptions are logged and swallowed, so a caller cannot distinguish success from
        /// failure.
        /// </summary>
        public async Task ApplyConfigurationAsync(string storageDeviceId, string locationPath)
        {
            try
            {
                // The anonymous object's member names storageDeviceId and locationPath become the
                // action's parameter names.
                await _sfiClient.Client.For("StorageDeviceViews").Action("ApplyConfiguration").Set(new { storageDeviceId, locationPath }).ExecuteAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.Failure(exception);
            }
        }

        /// <summary>
        /// Two lookups. A non-blank locationId is matched directly by Id. Otherwise the hardware
        /// description is parsed into Manufacturer and X/Y/Z values and matched on those.
        /// FindEntryAsync returns the first matching entry as a dictionary, or null when none
        /// match.
        /// </summary>
        public async Task<IDictionary<string, object>> GetStockLocationAsync(HardwareLocationInformation locationInformation, string locationId = null)
        {
            if (!string.IsNullOrWhiteSpace(locationId))
            {
                // The id is escaped because it is placed inside a quoted OData string literal.
                return await _sfiClient.Client.For("StockLocationViews").Filter($"Id eq '{EscapeODataValue(locationId)}'").FindEntryAsync().ConfigureAwait(false);
            }
            
            // Throws InvalidOperationException for an adapter type without a case and
            // FormatException when the compartment text does not parse.
            var location = GetLocationInformation((VendingAdapterType)locationInformation.AdapterType, locationInformation.CompartmentAddress);
            // This replaces any Address parsed from the compartment text, so the filter always
            // uses the caller's Address. When that is null, the Address filter below is skipped.
            location["Address"] = locationInformation.Address;

            // Address-controlled Lista locations are written as "201" by
            // GetCompartmentInformation. Parsing gives Z 201, and this maps it back to Z 1 for the
            // lookup.
            if (location.ContainsKey("Manufacturer") && (string)location["Manufacturer"] == Lista && location.ContainsKey("Z") && location["Z"].ToString() == "201")
            {
                location["Z"] = "1";
            }

            // The Manufacturer text comes from GetManufacturerFromAdapterType, so it is one of the
            // class constants.
            var boundClient = _sfiClient.Client.For("StockLocationViews").Filter($"Manufacturer eq '{location["Manufacturer"]}'");
            if (location.ContainsKey("Address") && location["Address"] != null)
            {
                // Each further Filter call narrows the same query, so all present keys must match
                // together.
                boundClient = boundClient.Filter($"Address eq '{EscapeODataValue(location["Address"].ToString())}'");
            }
            // X, Y and Z are written without quotes, as OData numeric literals.
            if (location.ContainsKey("X"))
            {
                boundClient = boundClient.Filter($"X eq {location["X"]}");
            }
            if (location.ContainsKey("Y"))
            {
                boundClient = boundClient.Filter($"Y eq {location["Y"]}");
            }
            if (location.ContainsKey("Z"))
            {
                boundClient = boundClient.Filter($"Z eq {location["Z"]}");
            }
            // Only the first entry is returned even if several locations share these values.
            return await boundClient.FindEntryAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reverses GetStockLocationAsync: it loads the location by key and rebuilds the adapter
        /// type and compartment text that identify it to the hardware. Returns null after logging
        /// when the entry is missing, a cast fails or the manufacturer is unknown.
        /// </summary>
        public async Task<HardwareLocationInformation> GetHardwareLocationAsync(string locationId)
        {
            try
            {
                var location = await _sfiClient.Client.For("StockLocationViews").Key(locationId).FindEntryAsync().ConfigureAwait(false);

                var result = new HardwareLocationInformation();
                // Unboxing needs the exact stored type: CommunicationPort must arrive as a boxed
                // int, which is then narrowed to short. A boxed long or short would throw
                // InvalidCastException.
                result.CommunicationPort = (short)(int)location["CommunicationPort"];
                result.Address = (string)location["Address"];
                result.StorageDeviceType = (int)location["StorageDeviceType"];
                result.StorageDeviceId = (string)location["StorageDeviceId"];

                // GetAdapterTypeForManufacturer throws for an unknown manufacturer, and that
                // exception is caught below, so both that case and a false return end in null.
                if (!GetCompartmentInformation(location, out var adapterType, out string compartmentaddress)) return null;

                result.CompartmentAddress = compartmentaddress;

                result.AdapterType = (int)adapterType;

                return result;
            }
            catch (Exception exception)
            {
                // The location id is included in the message because this path returns null
                // instead of rethrowing.
                StockEventSource.DailyUseInstanceLog.Failure($"GetHardwareLocation error for '{locationId}': {exception}");
            }

            return null;
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the query fails; callers must check for it.
        /// </summary>
        public async Task<IEnumerable<DeviceProxy>> GetCloudDevices()
        {
            try
            {
                // A raw OData URL selects only Id and Name, so other DeviceProxy members stay at
                // their defaults.
                var devices = await _sfiClient.Client.FindEntriesAsync("DeviceViews?$select=Id,Name&$filter=(IsCloud eq true)").ConfigureAwait(false);

                return devices.Select(x => new DeviceProxy { Id = x.AsString("Id"), Name = x.AsString("Name") }).ToArray();
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.Failure(exception);
            }

            return null;
        }


        /// <summary>
        /// Returns null without a request when storageDeviceId is blank, and null when no device
        /// matches or its Name is null.
        /// </summary>
        public async Task<string> GetStorageDeviceNameAsync(string deviceId, string storageDeviceId)
        {
            if (string.IsNullOrWhiteSpace(storageDeviceId)) return null;

            // Example: deviceId d1 and storageDeviceId s1 give (DeviceId eq 'd1') and (Id eq
            // 's1').
            var filter = new StringBuilder($"(DeviceId eq '{EscapeODataValue(deviceId)}') and (Id eq '{EscapeODataValue(storageDeviceId)}')");

            return (await _sfiClient.Client.For("StorageDeviceViews").Filter(filter.ToString()).FindEntryAsync().ConfigureAwait(false))?["Name"]?.ToString();
        }

        public async Task<IEnumerable<StorageDeviceInformation>> GetStorageDevicesAsync(string deviceId, int? adapterType = null, string storageDeviceId = null)
        {
            // Starts from the device filter; the optional clauses below are joined with and.
            // Example: d1, Lista and s1 give (DeviceId eq 'd1') and (Manufacturer eq 'Lista') and
            // (Id eq 's1').
            var filter = new StringBuilder(string.Join(" or ", $"(DeviceId eq '{EscapeODataValue(deviceId)}')"));

            // An adapter type with no manufacturer mapping throws InvalidOperationException here,
            // before any request is sent.
            if (adapterType != null) filter.Append($" and (Manufacturer eq '{GetManufacturerFromAdapterType(adapterType.Value)}')");

            if (!string.IsNullOrWhiteSpace(storageDeviceId)) filter.Append($" and (Id eq '{EscapeODataValue(storageDeviceId)}')");

            var storageDevices = await _sfiClient.Client.For("StorageDeviceViews").Filter(filter.ToString()).FindEntriesAsync().ConfigureAwait(false);

            var result = new List<StorageDeviceInformation>();

            foreach (var storageDevice in storageDevices)
            {
                var deviceType = (string)storageDevice["DeviceType"];
                // Only LocationControlled and LocationControlledCoil devices are returned; every
                // other device type is dropped.
                if (deviceType == "LocationControlled" || deviceType == "LocationControlledCoil")
                {
                    var parsedDevice = new StorageDeviceInformation();
                    parsedDevice.Id = (string)storageDevice["Id"];
                    // These are direct unboxing casts, so CommunicationPort and BoxNumber must be
                    // stored as boxed shorts. Any other numeric type throws InvalidCastException,
                    // which this method does not catch.
                    parsedDevice.CommunicationPort = (short)storageDevice["CommunicationPort"];
                    parsedDevice.IPAddress = (string)storageDevice["IPAddress"];
                    parsedDevice.SerialNumber = (string)storageDevice["SerialNumber"];
                    var manufacturer = (string)storageDevice["Manufacturer"];
                    // The manufacturer text is turned back into the enum value, and an unknown
                    // text throws.
                    parsedDevice.AdapterType = (int)GetAdapterTypeForManufacturer(manufacturer);
                    parsedDevice.BoxNumber = (short)storageDevice["BoxNumber"];
                    result.Add(parsedDevice);
                }
            }

            return result.AsEnumerable();
        }

        /// <summary>
        /// Calls the bound function named GetConfiguration on StorageDeviceViews, passing
        /// storageDeviceId as its parameter.
        /// </summary>
        public async Task<IEnumerable<StorageModuleStructureProxy>> GetConfiguration(string storageDeviceId)
        {
            var entities = await _sfiClient.Client.For("StorageDeviceViews").Function(nameof(GetConfiguration)).Set(new { storageDeviceId }).FindEntriesAsync().ConfigureAwait(false);

            // Select is lazy: the projection runs each time the result is enumerated. The .Value
            // calls throw InvalidOperationException there if IsControlled or LocationsCount is
            // missing.
            return entities.Select(x => new StorageModuleStructureProxy
            {
                Id = x.AsString("Id"),
                IsControlled = x.AsBool("IsControlled").Value,
                LocationsCount = x.AsInt("LocationsCount").Value,
                StockLocations = x.AsStockLocations(nameof(StorageModuleStructureProxy.StockLocations))
            });
        }

        /// <summary>
        /// Looks up the code table for a stock location carrying this data matrix code. Null if
        /// none matches; SingleOrDefault throws if more than one does.
        /// </summary>
        public async Task<StockLocationProxy> GetStockLocationByLantarioDataMatrixCodeAsync(string dataMatrixCode)
        {
            var entities = await _sfiClient.Client.FindEntriesAsync($"CodeEntities?$select=Id,EntityId&$filter=(EntityType eq 'StockLocation') and (CodeType eq 'LantarioDataMatrix') and (Code eq '{EscapeODataValue(dataMatrixCode)}')").ConfigureAwait(false);

            // Only the id is filled, taken from EntityId, the id of the coded entity, not the code
            // row's own Id.
            return entities.Select(x => new StockLocationProxy { Id = x.AsString("EntityId") }).SingleOrDefault();
        }

        /// <summary>
        /// Same lookup as the stock location variant, restricted to EntityType StorageModule.
        /// </summary>
        public async Task<StorageModuleProxy> GetStorageModuleByLantarioDataMatrixCodeAsync(string dataMatrixCode)
        {
            var entities = await _sfiClient.Client.FindEntriesAsync($"CodeEntities?$select=Id,EntityId&$filter=(EntityType eq 'StorageModule') and (CodeType eq 'LantarioDataMatrix') and (Code eq '{EscapeODataValue(dataMatrixCode)}')").ConfigureAwait(false);

            return entities.Select(x => new StorageModuleProxy { Id = x.AsString("EntityId") }).SingleOrDefault();
        }

        public async Task<StorageModuleInfoProxy> GetStorageModuleInfoByIdAsync(string storageModuleId)
        {
            // $expand brings the owning storage device inline, so its opening address,
            // manufacturer, serial number and box number can be read without a second request.
            var entities = await _sfiClient.Client.FindEntriesAsync($"DailyUseStorageModules?$select=Id,Address,StorageDeviceId&$expand=StorageDevice&$filter=Id eq '{EscapeODataValue(storageModuleId)}'").ConfigureAwait(false);

            // If the expansion is absent, AsObject gives null and the device fields become null.
            // First throws InvalidOperationException when no module has this id.
            return entities.Select(x => new StorageModuleInfoProxy
            {
                Address = x.AsString("Address"),
                OpeningAddress = x.AsObject("StorageDevice")?.AsString("OpeningAddress"),
                Manufacturer = x.AsObject("StorageDevice")?.AsString("Manufacturer"),
                SerialNumber = x.AsObject("StorageDevice")?.AsString("SerialNumber"),
                BoxNumber = x.AsObject("StorageDevice")?.AsInt("BoxNumber"),
                StorageDeviceId = x.AsString("StorageDeviceId")
            }).First();
        }

        /// <summary>
        /// storageModule must not be null, since its Id is read to build the filter.
        /// </summary>
        public async Task<IReadOnlyCollection<StockLocationProxy>> GetStockLocationsAsync(StorageModuleProxy storageModule)
        {
            var entities = await _sfiClient.Client.FindEntriesAsync($"StockLocations?$select=Id,StorageDeviceId,StorageModuleId&$filter=StorageModuleId eq '{EscapeODataValue(storageModule.Id)}'").ConfigureAwait(false);

            // ToArray runs the projection once and returns a fixed collection.
            return entities.Select(x => new StockLocationProxy { Id = x.AsString("Id"), StorageDeviceId = x.AsString("StorageDeviceId"), StorageModuleId = x.AsString("StorageModuleId") }).ToArray();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// OData string literals escape a single quote by doubling it, so O'Neil becomes O''Neil.
        /// Null stays null and then appears as empty text inside the interpolated filter.
        /// </summary>
        private static string EscapeODataValue(string value) => value?.Replace("'", "''");

        /// <summary>
        /// Parses the compartment text an adapter uses into the values stored on a stock location.
        /// The key set depends on the adapter: some fill only Z or only Address. Address is an int
        /// for most adapters, a string for the NORBETRA and AutoCrib VX types and a short for
        /// SignifiToolbox. Malformed text throws FormatException or ArgumentOutOfRangeException.
        /// </summary>
        private static IDictionary<string, object> GetLocationInformation(VendingAdapterType adapterType, string hardwareLocation)
        {
            var result = new Dictionary<string, object>
            {
                { "Manufacturer", GetManufacturerFromAdapterType((int)adapterType) }
            };

            switch (adapterType)
            {
                case VendingAdapterType.Lista:
                    // A single number, such as "201", becomes Z 201.
                    result["Z"] = int.Parse(hardwareLocation);
                    break;

                case VendingAdapterType.Lista2023:
                    // "7-3" gives Address 7 and Y 3. Without a hyphen, IndexOf returns -1 and
                    // Substring throws.
                    var listaSplitPosition = hardwareLocation.IndexOf('-');
                    result["Address"] = int.Parse(hardwareLocation.Substring(0, listaSplitPosition));
                    result["Y"] = int.Parse(hardwareLocation.Substring(listaSplitPosition + 1));
                    break;

                case VendingAdapterType.GenericDrawer:
                    // Fixed widths: "03007" gives Y 3 from the first two characters and Z 7 from
                    // the next three.
                    result["Y"] = int.Parse(hardwareLocation.Substring(0, 2));
                    result["Z"] = int.Parse(hardwareLocation.Substring(2, 3));
                    break;

                case VendingAdapterType.NorteTor:
                case VendingAdapterType.Lantario_TB300:
                    // "05-12" gives X 5 and Z 12, the text written for these adapters.
                    result["X"] = int.Parse(hardwareLocation.Substring(0, 2));
                    // Needs at least five characters: positions 0-1 and 3-4, with position 2
                    // skipped.
                    result["Z"] = int.Parse(hardwareLocation.Substring(3, 2));
                    break;

                case VendingAdapterType.Lantario:
                case VendingAdapterType.Mph:
                    // "0412" gives Y 4 and Z 12.
                    result["Y"] = int.Parse(hardwareLocation.Substring(0, 2));
                    result["Z"] = int.Parse(hardwareLocation.Substring(2, 2));
                    break;

                case VendingAdapterType.LORRIFEN:
                case VendingAdapterType.NORBETRA_L_03:
                    // Needs two hyphens. "A1-02-05" gives Address "A1" as text, Y 2 and Z 5. With
                    // one hyphen both positions are equal and the length passed for Y is negative,
                    // so Substring throws.
                    var norbetraSplitPositionOne = hardwareLocation.IndexOf('-');
                    var norbetraSplitPositionTwo = hardwareLocation.LastIndexOf('-');

                    result["Address"] = hardwareLocation.Substring(0, norbetraSplitPositionOne);
                    result["Y"] = int.Parse(hardwareLocation.Substring(norbetraSplitPositionOne + 1, norbetraSplitPositionTwo - norbetraSplitPositionOne - 1));
                    result["Z"] = int.Parse(hardwareLocation.Substring(norbetraSplitPositionTwo + 1));
                    break;

                case VendingAdapterType.NORBETRA_L_05:
                case VendingAdapterType.NORBETRA_L_05_2:
                    // "A1-05" gives Address "A1" as text and Z 5.
                    var norbetraSplitPosition = hardwareLocation.IndexOf('-');

                    result["Address"] = hardwareLocation.Substring(0, norbetraSplitPosition);
                    result["Z"] = int.Parse(hardwareLocation.Substring(norbetraSplitPosition + 1));
                    break;

                case VendingAdapterType.Axcess:
                case VendingAdapterType.Edge:
                case VendingAdapterType.Solo:
                case VendingAdapterType.MegaStore:
                    result["Z"] = int.Parse(hardwareLocation);
                    break;

                case VendingAdapterType.AutoCribTX750:
                    // "3-12-4" gives Address 3 and Z 12; the part after the second hyphen is not
                    // read. Two hyphens are required.
                    var autoCribSplitPositionOne = hardwareLocation.IndexOf('-');
                    var autoCribSplitPositionTwo = hardwareLocation.LastIndexOf('-');

                    result["Address"] = int.Parse(hardwareLocation.Substring(0, autoCribSplitPositionOne));
                    result["Z"] = int.Parse(hardwareLocation.Substring(autoCribSplitPositionOne + 1, autoCribSplitPositionTwo - autoCribSplitPositionOne - 1));
                    break;

                case VendingAdapterType.AutoCribVX500:
                case VendingAdapterType.AutoCribVX1000:
                case VendingAdapterType.AutoCribLX2000:
                    // Example "AB:2:5-1:3": the first colon is at 2 and the hyphen at 6. The part
                    // before the hyphen is "AB:2:5", whose last colon is at 4. This gives Address
                    // "ABX" after padding to three characters with X, Y 2 and Z 5. The text after
                    // the hyphen is not read.
                    var autoCribVSplitPositionOne = hardwareLocation.IndexOf(':');
                    var autoCribVSplitPositionThree = hardwareLocation.IndexOf('-');
                    var autoCribVPositionPart = hardwareLocation.Substring(0, autoCribVSplitPositionThree);
                    var autoCribVSplitPositionTwo = autoCribVPositionPart.LastIndexOf(':');

                    result["Address"] = hardwareLocation.Substring(0, autoCribVSplitPositionOne).PadRight(3, 'X');
                    result["Y"] = int.Parse(autoCribVPositionPart.Substring(autoCribVSplitPositionOne + 1, autoCribVSplitPositionTwo - autoCribVSplitPositionOne - 1));
                    result["Z"] = int.Parse(autoCribVPositionPart.Substring(autoCribVSplitPositionTwo + 1));
                    break;

                case VendingAdapterType.AutoCribAutoLockerFX:
                    // The whole text is one number, such as "12", which becomes Address 12.
                    result["Address"] = int.Parse(hardwareLocation);
                    break;

                case VendingAdapterType.KardexShuttleXP:
                case VendingAdapterType.KardexMegamatRS:
                    // Only the second colon-separated field is read, matching the Address slot in
                    // the text GetCompartmentInformation writes for these adapters.
                    var kardexParts = hardwareLocation.Split(':');
                    result["Address"] = int.Parse(kardexParts[1]);
                    break;

                case VendingAdapterType.SignifiToolbox:
                    // "3-B-7" gives Address 3 and Z 7 as shorts and Y "B" kept as text, which the
                    // Y filter then writes without quotes.
                    var signifiParts = hardwareLocation.Split('-');
                    result["Address"] = Convert.ToInt16(signifiParts[0]);
                    result["Y"] = signifiParts[1];
                    result["Z"] = Convert.ToInt16(signifiParts[2]);
                    break;

                case VendingAdapterType.GalritoCompact:
                    // The second field of "serial:address:box:name" is the Address.
                    var galritoParts = hardwareLocation.Split(':');
                    result["Address"] = int.Parse(galritoParts[1]);
                    break;

                case VendingAdapterType.HanelLift:
                    var hanelParts = hardwareLocation.Split(':');
                    // For "S-9:2:..." the first colon field is "S-9", and the part after its first
                    // hyphen gives Address 9.
                    result["Address"] = int.Parse(hanelParts[0].Split('-')[1]);
                    break;
                case VendingAdapterType.AhnoSmartLock:
                case VendingAdapterType.AhnoToolAssembly:
                    // The middle field of "box-address-x" is the Address, as in "4-17-2" giving
                    // 17.
                    var ahnoParts = hardwareLocation.Split('-');
                    result["Address"] = int.Parse(ahnoParts[1]);
                    break;

                case VendingAdapterType.ModulaLift:
                    // The lookup uses the Address from locationInformation.
                    break;

                case VendingAdapterType.MphAvc100:
                    // A single number, such as "7", becomes Z 7.
                    result["Z"] = int.Parse(hardwareLocation);
                    break;

                default:
                    // Reached for any enum value with no case above, though
                    // GetManufacturerFromAdapterType has already thrown for values it cannot map.
                    throw new InvalidOperationException($"Invalid adapter type {adapterType}");
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the compartment text that GetLocationInformation parses, from a location entry
        /// as the OData client returns it. Casts unbox directly, so each value must have the exact
        /// boxed type named. Every manufacturer accepted by GetAdapterTypeForManufacturer has a
        /// case here, so false is returned only through the default branch.
        /// </summary>
        private static bool GetCompartmentInformation(IDictionary<string, object> location, out VendingAdapterType adapterType, out string hardwareLocation)
        {
            var manufacturer = (string)location["Manufacturer"];

            adapterType = GetAdapterTypeForManufacturer(manufacturer);

            switch (adapterType)
            {
                case VendingAdapterType.Lista:
                    // Address-controlled Lista locations always use the fixed compartment "201";
                    // GetStockLocationAsync maps that back to Z 1.
                    if ((bool)location["IsAddressControlled"])
                    {
                        hardwareLocation = "201";
                    }
                    else
                    {
                        hardwareLocation = ((int)location["Z"]).ToString();
                    }
                    return true;

                case VendingAdapterType.Lista2023:
                    if ((bool)location["IsAddressControlled"])
                    {
                        // Address 7 gives "7-201" when address-controlled and "7-3" otherwise,
                        // with Y 3.
                        hardwareLocation = $"{location["Address"]}-201";
                    }
                    else
                    {
                        hardwareLocation = $"{location["Address"]}-{location["Y"]}";
                    }
                    return true;

                case VendingAdapterType.GenericDrawer:
                    // Y 3 and Z 7 give "03007", the fixed widths parsed back by
                    // GetLocationInformation.
                    hardwareLocation = $"{location["Y"]:00}{location["Z"]:000}";
                    return true;

                case VendingAdapterType.NorteTor:
                case VendingAdapterType.Lantario_TB300:
                    hardwareLocation = $"{location["X"]:D2}-{location["Z"]:D2}";
                    return true;

                case VendingAdapterType.Lantario:
                case VendingAdapterType.Mph:
                    // Y 4 and Z 12 give "0412".
                    hardwareLocation = $"{location["Y"]:D2}{location["Z"]:D2}";
                    return true;

                case VendingAdapterType.LORRIFEN:
                case VendingAdapterType.NORBETRA_L_03:
                    // Address A1, Y 2, Z 5 give "A1-02-05".
                    hardwareLocation = $"{location["Address"]}-{location["Y"]:D2}-{location["Z"]:D2}";
                    return true;

                case VendingAdapterType.NORBETRA_L_05:
                case VendingAdapterType.NORBETRA_L_05_2:
                    // Address A1 and Z 5 give "A1-05".
                    hardwareLocation = $"{location["Address"]}-{location["Z"]:D2}";
                    return true;

                case VendingAdapterType.Axcess:
                case VendingAdapterType.Edge:
                case VendingAdapterType.Solo:
                case VendingAdapterType.MegaStore:
                    // D2 pads to two digits, so Z 7 gives "07".
                    hardwareLocation = $"{location["Z"]:D2}";
                    return true;

                case VendingAdapterType.AutoCribTX750:
                    // The third segment is the Y of the nested Dimension dictionary, which must be
                    // present and hold an int.
                    var verticalPosition = (int)((Dictionary<string, object>)location["Dimension"])["Y"];
                    hardwareLocation = $"{location["Address"]}-{location["Z"]}-{verticalPosition}";
                    return true;

                case VendingAdapterType.AutoCribVX500:
                case VendingAdapterType.AutoCribVX1000:
                case VendingAdapterType.AutoCribLX2000:
                    var verticalPositionX = (int)((Dictionary<string, object>)location["Dimension"])["X"];
                    verticalPosition = (int)((Dictionary<string, object>)location["Dimension"])["Y"];
                    // The first three segments come from the location's X, Y and Z, and the part
                    // after the hyphen from Dimension X and Y.
                    hardwareLocation = $"{location["X"]}:{location["Y"]}:{location["Z"]}-{verticalPositionX}:{verticalPosition}";
                    return true;

                case VendingAdapterType.AutoCribAutoLockerFX:
                    hardwareLocation = $"{location["Address"]}";
                    return true;

                case VendingAdapterType.KardexShuttleXP:
                case VendingAdapterType.KardexMegamatRS:
                    // The base part is opening address, address and tray size. The second colon
                    // field is the Address that GetLocationInformation reads back.
                    hardwareLocation = $"{location["OpeningAddress"]}:{location["Address"]}:{location["TrayWidth"]}-{location["TrayDepth"]}";

                    var kardexDimension = (Dictionary<string, object>)location["Dimension"];
                    // A missing or null dimension component counts as 0, but the Dimension key
                    // itself must exist.
                    var kardexDimensionX = kardexDimension.ContainsKey("X") && kardexDimension["X"] != null ? (int)kardexDimension["X"] : 0;

                    var kardexDimensionY = kardexDimension.ContainsKey("Y") && kardexDimension["Y"] != null ? (int)kardexDimension["Y"] : 0;
                    var kardexDimensionZ = kardexDimension.ContainsKey("Z") && kardexDimension["Z"] != null ? (int)kardexDimension["Z"] : 0;

                    // Example: OpeningAddress 2, Address 17, tray 40 by 30, position 1-2-3,
                    // dimension 4-5-6 and default offsets give "2:17:40-30:1-2-3:4-5-6:0-0:1-1".
                    hardwareLocation += $":{location["X"]}-{location["Y"]}-{location["Z"]}:{kardexDimensionX}-{kardexDimensionY}-{kardexDimensionZ}:{GetOffsets(location)}";

                    return true;

                case VendingAdapterType.SignifiToolbox:
                    hardwareLocation = $"{location["Address"]}-{location["Y"]}-{location["Z"]}";
                    return true;

                case VendingAdapterType.ModulaLift:
                    // Unlike Kardex, the opening address and address are joined by a hyphen, and
                    // only X and Y of position and dimension are appended.
                    hardwareLocation = $"{location["OpeningAddress"]}-{location["Address"]}:{location["TrayWidth"]}-{location["TrayDepth"]}";

                    var modulaDimension = (Dictionary<string, object>)location["Dimension"];
                    var modulaDimensionX = modulaDimension.ContainsKey("X") && modulaDimension["X"] != null ? (int)modulaDimension["X"] : 0;

                    var modulaDimensionY = modulaDimension.ContainsKey("Y") && modulaDimension["Y"] != null ? (int)modulaDimension["Y"] : 0;

                    hardwareLocation += $":{location["X"]}-{location["Y"]}:{modulaDimensionX}-{modulaDimensionY}:{GetOffsets(location)}";

                    return true;

                case VendingAdapterType.MphAvc100:
                    hardwareLocation = $"{location["Z"]}";
                    return true;

                case VendingAdapterType.GalritoCompact:
                    // The Address sits in the second colon field, where the GalritoCompact parser
                    // reads it.
                    hardwareLocation = $"{location["SerialNumber"]}:{location["Address"]}:{location["BoxNumber"]}:{location["Name"]}";
                    return true;

                case VendingAdapterType.HanelLift:
                    // The first field is serial number and address joined by a hyphen; the
                    // HanelLift parser takes the Address after that hyphen.
                    hardwareLocation = $"{location["SerialNumber"]}-{location["Address"]}:{location["BoxNumber"]}:{location["TrayWidth"]}-{location["TrayDepth"]}";
                    var hanelDimension = (Dictionary<string, object>)location["Dimension"];
                    var hanelDimensionX = hanelDimension.ContainsKey("X") && hanelDimension["X"] != null ? (int)hanelDimension["X"] : 0;
                    var hanelDimensionY = hanelDimension.ContainsKey("Y") && hanelDimension["Y"] != null ? (int)hanelDimension["Y"] : 0;

                    hardwareLocation += $":{location["X"]}-{location["Y"]}:{hanelDimensionX}-{hanelDimensionY}:{GetOffsets(location)}";
                    return true;
                case VendingAdapterType.AhnoSmartLock:
                case VendingAdapterType.AhnoToolAssembly:
                    // BoxNumber 4, Address 17, X 2 give "4-17-2".
                    hardwareLocation = $"{location["BoxNumber"]}-{location["Address"]}-{location["X"]}";
                    return true;
                default:
                    // Set to empty because out parameters must be assigned on every path.
                    hardwareLocation = string.Empty;
                    return false;
            }
        }

        /// <summary>
        /// Formats position offset and scale as "offsetX-offsetY:scaleX-scaleY". The Offset and
        /// Scale keys must exist, but their values may be null. A missing or null offset component
        /// counts as 0 and a missing or null scale as 1. Scales are rounded to four decimals:
        /// offset X 5 and scale X 1.23456 give "5-0:1.2346-1". The scale text follows the current
        /// culture's number format.
        /// </summary>
        private static string GetOffsets(IDictionary<string, object> location)
        {
            var offset = (Dictionary<string, object>)location["Offset"];
            var scale = (Dictionary<string, object>)location["Scale"];

            var offsetX = offset?.ContainsKey("X") == true ? (int?)offset["X"] ?? 0 : 0;
            var offsetY = offset?.ContainsKey("Y") == true ? (int?)offset["Y"] ?? 0 : 0;

            var scaleX = scale?.ContainsKey("X") == true ? Math.Round((double?)scale["X"] ?? 1, 4) : 1;
            var scaleY = scale?.ContainsKey("Y") == true ? Math.Round((double?)scale["Y"] ?? 1, 4) : 1;

            return $"{offsetX}-{offsetY}:{scaleX}-{scaleY}";
        }

        /// <summary>
        /// Maps the enum to the manufacturer text stored on the server. It must stay the exact
        /// inverse of GetAdapterTypeForManufacturer so that every value round-trips.
        /// Lantario_TB300, for instance, maps to the text LantarioTB300.
        /// </summary>
        private static string GetManufacturerFromAdapterType(int adapterType)
        {
            switch (adapterType)
            {
                case (int)VendingAdapterType.Lista:
                    return Lista;
                case (int)VendingAdapterType.Lista2023:
                    return Lista2023;
                case (int)VendingAdapterType.GenericDrawer:
                    return GenericDrawer;
                case (int)VendingAdapterType.Lantario:
                    return Lantario;
                case (int)VendingAdapterType.NorteTor:
                    return NorteTor;
                case (int)VendingAdapterType.Lantario_TB300:
                    return LantarioTB300;
                case (int)VendingAdapterType.Mph:
                    return Mph;
                case (int)VendingAdapterType.LORRIFEN:
                    return LORRIFEN;
                case (int)VendingAdapterType.NORBETRA_L_03:
                    return NORBETRA_L_03;
                case (int)VendingAdapterType.NORBETRA_L_05:
                    return NORBETRA_L_05;
                case (int)VendingAdapterType.NORBETRA_L_05_2:
                    return NORBETRA_L_05_2;
                case (int)VendingAdapterType.Axcess:
                    return Axcess;
                case (int)VendingAdapterType.Edge:
                    return Edge;
                case (int)VendingAdapterType.MegaStore:
                    return MegaStore;
                case (int)VendingAdapterType.Solo:
                    return Solo;
                case (int)VendingAdapterType.AutoCribTX750:
                    return AutoCribTX750;
                case (int)VendingAdapterType.AutoCribVX500:
                    return AutoCribVX500;
                case (int)VendingAdapterType.AutoCribVX1000:
                    return AutoCribVX1000;
                case (int)VendingAdapterType.AutoCribLX2000:
                    return AutoCribLX2000;
                case (int)VendingAdapterType.AutoCribAutoLockerFX:
                    return AutoCribAutoLockerFX;
                case (int)VendingAdapterType.KardexMegamatRS:
                    return KardexMegamatRS;
                case (int)VendingAdapterType.KardexShuttleXP:
                    return KardexShuttleXP;
                case (int)VendingAdapterType.ModulaLift:
                    return ModulaLift;
                case (int)VendingAdapterType.SignifiToolbox:
                    return SignifiToolbox;
                case (int)VendingAdapterType.MphAvc100:
                    return MphAvc100;
                case (int)VendingAdapterType.GalritoCompact:
                    return GalritoCompact;
                case (int)VendingAdapterType.HanelLift:
                    return HanelLift;
                case (int)VendingAdapterType.AhnoSmartLock:
                    return AhnoSmartLock;
                case (int)VendingAdapterType.AhnoToolAssembly:
                    return AhnoToolAssembly;
                default:
                    // Unmapped values throw, which stops GetLocationInformation and
                    // GetStorageDevicesAsync before any request is made.
                    throw new InvalidOperationException($"Invalid adapter type {adapterType}");
            }
        }

        /// <summary>
        /// Reverse of GetManufacturerFromAdapterType. The match is exact and case-sensitive, since
        /// C# string switches use ordinal comparison.
        /// </summary>
        private static VendingAdapterType GetAdapterTypeForManufacturer(string manufacturer)
        {
            VendingAdapterType adapterType;
            switch (manufacturer)
            {
                case Lista:
                    adapterType = VendingAdapterType.Lista;
                    break;

                case Lista2023:
                    adapterType = VendingAdapterType.Lista2023;
                    break;

                case GenericDrawer:
                    adapterType = VendingAdapterType.GenericDrawer;
                    break;

                case Lantario:
                    adapterType = VendingAdapterType.Lantario;
                    break;

                case NorteTor:
                    adapterType = VendingAdapterType.NorteTor;
                    break;

                case LantarioTB300:
                    adapterType = VendingAdapterType.Lantario_TB300;
                    break;

                case Mph:
                    adapterType = VendingAdapterType.Mph;
                    break;

                case LORRIFEN:
                    adapterType = VendingAdapterType.LORRIFEN;
                    break;

                case NORBETRA_L_03:
                    adapterType = VendingAdapterType.NORBETRA_L_03;
                    break;

                case NORBETRA_L_05:
                    adapterType = VendingAdapterType.NORBETRA_L_05;
                    break;

                case NORBETRA_L_05_2:
                    adapterType = VendingAdapterType.NORBETRA_L_05_2;
                    break;

                case Axcess:
                    adapterType = VendingAdapterType.Axcess;
                    break;

                case MegaStore:
                    adapterType = VendingAdapterType.MegaStore;
                    break;

                case Edge:
                    adapterType = VendingAdapterType.Edge;
                    break;

                case Solo:
                    adapterType = VendingAdapterType.Solo;
                    break;

                case AutoCribTX750:
                    adapterType = VendingAdapterType.AutoCribTX750;
                    break;

                case AutoCribVX500:
                    adapterType = VendingAdapterType.AutoCribVX500;
                    break;

                case AutoCribVX1000:
                    adapterType = VendingAdapterType.AutoCribVX1000;
                    break;

                case AutoCribLX2000:
                    adapterType = VendingAdapterType.AutoCribLX2000;
                    break;

                case AutoCribAutoLockerFX:
                    adapterType = VendingAdapterType.AutoCribAutoLockerFX;
                    break;

                case KardexMegamatRS:
                    adapterType = VendingAdapterType.KardexMegamatRS;
                    break;

                case KardexShuttleXP:
                    adapterType = VendingAdapterType.KardexShuttleXP;
                    break;

                case ModulaLift:
                    adapterType = VendingAdapterType.ModulaLift;
                    break;

                case SignifiToolbox:
                    adapterType = VendingAdapterType.SignifiToolbox;
                    break;

                case MphAvc100:
                    adapterType = VendingAdapterType.MphAvc100;
                    break;

                case GalritoCompact:
                    adapterType = VendingAdapterType.GalritoCompact;
                    break;

                case HanelLift:
                    adapterType = VendingAdapterType.HanelLift;
                    break;

                case AhnoSmartLock:
                    adapterType = VendingAdapterType.AhnoSmartLock;
                    break;

                case AhnoToolAssembly:
                    adapterType = VendingAdapterType.AhnoToolAssembly;
                    break;


                default:
                    // A null manufacturer also lands here, because no case matches null.
                    throw new InvalidOperationException("Invalid manufacturer " + manufacturer);
            }

            return adapterType;
        }

        /// <summary>
        /// Builds the OData client for the StockDailyUse path of the configured service, with the
        /// constructor's token and the customer id of the current principal.
        /// </summary>
        private ODataClient GetODataClient(string deviceId, string accessToken)
        {
            return new ODataClient(new ODataClientConfiguration
            {
                BaseUri = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/StockDailyUse/"),
                AccessToken = accessToken,
                CustomerId = System.Threading.Thread.CurrentPrincipal.GetCustomerId(),
                BeforeRequestEventHandler = request =>
                {
                    // The DeviceId header is added to every request only when a non-blank device
                    // id was given; otherwise requests go out without it.
                    if (!string.IsNullOrWhiteSpace(deviceId))
                    {
                        request.Headers.Add("DeviceId", deviceId);
                    }
                }
            });
        }
        #endregion
    }
}
