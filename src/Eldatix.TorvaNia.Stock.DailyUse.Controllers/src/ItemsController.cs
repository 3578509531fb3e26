/*
 * Exposes read-only item data and a set of daily-use item actions over OData and Web API, most of
 * them scoped to the calling device through Request.GetDeviceId(). The OData actions read named
 * entries from ODataActionParameters, pass them to the injected daily-use services and return
 * views, queryables or status results. GetAvailability and GetItemsPurchases first probe the
 * administration service's health URI, then call it over HttpClient with a bearer token, blocking
 * on each async call. AddOrUpdateItemLocationAssignments writes the device assignment, serialized
 * instances, their comments, the location assignments and placement events, using one serializable
 * transaction per assignment. The health-check URI and the placeholder image bytes are static and
 * computed once when the type initializes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Transactions;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Autofac;
using Newtonsoft.Json.Linq;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Extensions;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using SerializedItemInstanceView = Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views.SerializedItemInstanceView;
using Eldatix.TorvaNia.Domain.Model;
using IdentityModel.Client;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemsController : ReadOnlyEntityController<Item>
    {
        #region Constants

        /// <summary>
        /// Built once from ConnectivitySettings when the type initializes; GetAvailability and
        /// GetItemsPurchases both probe this URI before making any other administration call.
        /// </summary>
        private static readonly string StockAdministrationHealthCheckUri =
            $"{ConnectivitySettings.Instance.AdministrationBaseUri}{"/StockAdministration/StockAdministrationHealth/Check"}";

        /// <summary>
        /// The placeholder PNG is read into memory once, from a manifest resource in the assembly
        /// that holds EntityThumbnailController. Image serves these bytes when an item has no
        /// stored image.
        /// </summary>
        private static readonly byte[] DefaultImageContent =
            Read(typeof(EntityThumbnailController).Assembly.GetManifestResourceStream($"{typeof(EntityThumbnailController).Namespace}.Images.placeholder.png"));
        private static readonly string DefaultImageMimeType = "image/png";

        /// <summary>
        /// Each string here is a key into ODataActionParameters. Actions that read a missing key
        /// through the dictionary indexer get a KeyNotFoundException, so only the keys guarded with
        /// ContainsKey are optional.
        /// </summary>
        internal const string ItemLocationForListParameterName = "list";
        internal const string CADefinitionsParameterName = "definitionIds";
        internal const string LocationAssignmentRuleParameterName = "requiredRule";
        internal const string RestockRequiredLocationAssignmentRuleParameterName = "RequiredRule";
        internal const string ItemCategoryIdParameterName = "itemCategoryId";
        internal const string LocationIdParameterName = "locationId";
        internal const string MoveQuantityParameterName = "quantity";
        internal const string SelectedCostAllocationsParameterName = "selectedCostAllocations";
        internal const string ItemLocationAssignmentsParameterName = "locationAssignments";
        internal const string SerializedItemInstanceParameterName = "serializedItemInstance";
        internal const string SerializedItemInstancesParameterName = "serializedItemInstances";
        internal const string ItemDeviceAssignmentParameterName = "deviceAssignment";
        internal const string LocationQuantitiesParameterName = "items";
        internal const string ItemIdsParameterName = "itemIds";
        internal const string ItemIdParameterName = "itemId";
        internal const string PickIdParameterName = "pickId";

        #endregion

        /// <summary>
        /// Injected services; _dailyUseItemService is the same instance the constructor hands to
        /// the base entity controller.
        /// </summary>
        private readonly IDailyUseItemService _dailyUseItemService;
        private readonly IDailyUseItemRelationService _itemRelationService;
        private readonly IDailyUseItemLocationAssignmentService _locationAssignmentService;
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseSerializedItemInstanceCommentService _serializedItemInstanceCommentService;

        private readonly IDailyUsePruneService _pruneService;
        private readonly IDailyUsePruneValidationService _pruneValidationService;

        private readonly IDailyUseItemValidationService _itemValidationService;
        private readonly IDailyUseItemLocationAssignmentValidationService _itemLocationAssignmentValidationService;

        private readonly IReturnService _returnService;
        private readonly IPickService _pickService;
        private readonly IItemImageService _itemImageService;
        private readonly IReadOnlySettingsService _settingsService;
        private readonly ISerializedItemOverviewService _serializedItemOverviewService;

        /// <summary>
        /// Copies the whole remaining stream into a MemoryStream and returns its bytes; the source
        /// stream itself is not disposed here.
        /// </summary>
        private static byte[] Read(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The base controller receives the item service and an EmptyValidationService for Item, so
        /// the base class does no item validation of its own.
        /// </summary>
        public ItemsController(IDailyUseItemService service, IDailyUseItemRelationService itemRelationService, IDailyUseItemLocationAssignmentService locationAssignmentService, IDailyUseItemDeviceAssignmentService deviceAssignmentService, IDailyUseSerializedItemInstanceService serializedItemInstanceService, IDailyUseSerializedItemInstanceCommentService serializedItemInstanceCommentService, IDailyUseItemValidationService itemValidationService, IDailyUseItemLocationAssignmentValidationService itemLocationAssignmentValidationService, IReturnService returnService, IPickService pickService, IItemImageService itemImageService, IReadOnlySettingsService settingsService, IDailyUsePruneService pruneService, IDailyUsePruneValidationService pruneValidationService, ISerializedItemOverviewService serializedItemOverviewService)
            : base(service, new EmptyValidationService<Item>(), "Get")
        {
            _dailyUseItemService = service;
            _itemRelationService = itemRelationService;
            _locationAssignmentService = locationAssignmentService;
            _deviceAssignmentService = deviceAssignmentService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _serializedItemInstanceCommentService = serializedItemInstanceCommentService;
            _itemValidationService = itemValidationService;
            _returnService = returnService;
            _pickService = pickService;
            _itemImageService = itemImageService;
            _settingsService = settingsService;
            _pruneService = pruneService;
            _pruneValidationService = pruneValidationService;
            _serializedItemOverviewService = serializedItemOverviewService;
            _itemLocationAssignmentValidationService = itemLocationAssignmentValidationService;
        }

        /// <summary>
        /// Returns per-location counts for the given item ids on the calling device. The return
        /// type is not IHttpActionResult, so an invalid model state is reported by throwing a 400
        /// HttpResponseException.
        /// </summary>
        [HttpPost]
        public IEnumerable<ItemLocationCountView> ItemLocationCounts([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));

            var itemIds = ((IEnumerable<string>)parameters[ItemIdsParameterName]).ToArray();

            var deviceId = Request.GetDeviceId();

            return _dailyUseItemService.GetItemLocationCountViews(itemIds, deviceId);
        }

        /// <summary>
        /// Moves a quantity taken from an existing pick: first a Return of type "Move" is recorded
        /// against that pick, then a new Pick is added with the same item, lot and state. The move
        /// is refused with 400 when the settings disable item moves.
        /// </summary>
        [HttpPost]
        [EnableQuery]
        public IHttpActionResult MoveItem([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // Single throws unless the settings service yields exactly one settings entry.
            var settings = this._settingsService.Get().Single();

            if (!settings.IsItemMoveAllowed)
                return BadRequest("MoveItemIsDisabledByCurrentCustomerSettingsOrInstallationType");

            var pickId = (string)parameters[PickIdParameterName];

            // Integral OData parameters arrive boxed as long, so the value is unboxed to long
            // before narrowing; for example 5L becomes 5.
            var selectedQuantity = (int)(long)parameters[MoveQuantityParameterName];
            var selectedCostAllocations = ((IEnumerable<SelectedCostAllocation>)parameters[SelectedCostAllocationsParameterName]).ToArray();

            // The serialized instance is optional. When it is present, its serial number takes the
            // place of the pick's serial number in both the return and the new pick.
            SerializedItemInstanceView serializedItemInstance = null;
            if (parameters.ContainsKey(SerializedItemInstanceParameterName))
                serializedItemInstance = (SerializedItemInstanceView)parameters[SerializedItemInstanceParameterName];

            // Single throws when no pick has this id, so an unknown pickId fails instead of moving
            // anything.
            var pick = this._pickService.Get().Where(x => x.Id == pickId).Select(x => new { x.ItemId, x.SerialNumber, x.ItemState, x.LotNumber })
                    .Single();

            // The return is linked to its source pick with the same quantity as the move, for
            // example 3 units of that pick.
            var @return = new Return
            {
                ItemId = pick.ItemId,
                LocationRule = pick.ItemState,
                SerialNumber = serializedItemInstance?.SerialNumber ?? pick.SerialNumber,
                Quantity = selectedQuantity,
                DeviceId = Request.GetDeviceId(),
                LotNumber = pick.LotNumber,
                TypeOfReturn = "Move",
                Source = new ReturnSource
                {
                    Picks = new[]
                        {
                            new ReturnSourcePick
                            {
                                PickId = pickId,
                                Quantity = selectedQuantity
                            }
                        }
                }
            };

            @return.FillComplexType();

            // The instance array is passed only when a serialized instance was supplied; otherwise
            // null is passed.
            _returnService.Add(@return, serializedItemInstance == null ? null : new[] { serializedItemInstance },
                @return.DeviceId);

            // The new pick takes its cost allocations from the request, not from the original
            // pick; item, lot and state are copied from the original.
            var item = new Pick()
            {
                ItemId = pick.ItemId,
                SerialNumber = serializedItemInstance?.SerialNumber ?? pick.SerialNumber,
                Quantity = selectedQuantity,
                DeviceId = Request.GetDeviceId(),
                LotNumber = pick.LotNumber,
                SelectedCostAllocations = selectedCostAllocations,
                ItemState = pick.ItemState
            };

            item.FillComplexType();

            _pickService.Add(item, item.DeviceId);

            // Success returns 204 No Content with no body.
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Lists items not yet assigned that are available for picking, filtered by device, by the
        /// current thread principal's user name and role, and by contract definitions. A null
        /// parameters object or a missing definitions key leaves the filter null.
        /// </summary>
        [HttpPost]
        [EnableQuery]
        public IQueryable<AvailableForPickView> NotAssignedItemsForPick([FromBody] ODataActionParameters parameters)
        {
            string[] contractDefinitionsIds = null;
            if (parameters?.ContainsKey(ItemsController.CADefinitionsParameterName) == true)
            {
                contractDefinitionsIds = ((IEnumerable<string>)parameters[CADefinitionsParameterName]).ToArray();
            }

            return this._dailyUseItemService.GetNotAssignedItemsForPick(
                Request.GetDeviceId(),
                Thread.CurrentPrincipal.GetUserName(),
                Thread.CurrentPrincipal.GetRole(),
                contractDefinitionsIds);
        }

        /// <summary>
        /// Reports whether any items match the given item. Any exception from the lookup is turned
        /// into false, but reading the parameter happens outside the try block, so a missing itemId
        /// key still throws.
        /// </summary>
        [HttpPost]
        public bool AreMatchingItemsAvailable([FromBody] ODataActionParameters parameters)
        {
            var itemId = (string)parameters[ItemIdParameterName];
            try
            {
                return this._dailyUseItemService.GetMatchingItemsIds(itemId).Any();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Prunes an item on the calling device. The validation result is checked first; if it is
        /// critical, the validation text comes back as 400 and nothing is pruned, otherwise the
        /// prune response is returned with 200.
        /// </summary>
        [HttpPost]
        public IHttpActionResult Prune([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            var itemId = (string)parameters[ItemIdParameterName];

            var validationResult = _pruneValidationService.ValidateBeforePrune(
                Request.GetDeviceId(),
                itemId);

            //Check validation results
            if (validationResult.IsCritical)
                return BadRequest(validationResult.ToString());

            var response = _pruneService.Prune(Request.GetDeviceId(),
                itemId);

            return Ok(response);
        }

        /// <summary>
        /// Returns the picks of the current thread principal on this device. The parameters are
        /// bound but not read.
        /// </summary>
        [HttpPost]
        [EnableQuery]
        public IQueryable<PicksForUserView> GetPicksForUser([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));

            return _dailyUseItemService.GetPicksForUser(Request.GetDeviceId(),
                Thread.CurrentPrincipal.GetUserName());
        }

        /// <summary>
        /// Returns the list view of item location assignments without device or user filtering; the
        /// parameters are bound but not read.
        /// </summary>
        [HttpPost]
        [EnableQuery]
        public IQueryable<ItemLocationAsssigmentForListView> GetItemLocationAsssigmentForListView(
            [FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));

            return _dailyUseItemService.GetItemLocationAsssigmentForListView();
        }

        /// <summary>
        /// Computes the quantities available for restocking the requested locations. Validation
        /// runs first and maps a critical result to 400; after that, both privilege checks run in
        /// order, each able to throw, before any quantities are computed.
        /// </summary>
        [HttpPost]
        [EnableQuery]
        public IQueryable<ItemAvailableQuantity> ItemQuantitiesForRestock([FromBody] ODataActionParameters parameters)
        {
            var locations = ((IEnumerable<ItemRestockQuantity>)parameters[LocationQuantitiesParameterName]).ToArray();
            if (_itemValidationService.ValidateBeforeGetLocationsForRestock(locations).IsCritical)
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));

            Request.ThrowIfAuthorizationRequired(PrivilegeCode.PutOneTimeRequestForItemReplenishment.ToString(),
                "Restock");
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.StandaloneModeOperationsAccess.ToString(), "Restock");

            // The service result is materialized before AsQueryable, so EnableQuery applies its
            // OData options in memory.
            return this._dailyUseItemService.GetItemQuantitiesForRestock(Request.GetDeviceId(), locations).AsQueryable();
        }

        /// <summary>
        /// Combines item availability on this device with availability reported by the
        /// administration service. If the health check fails, the action logs the event and returns
        /// 400 without contacting the administration service further.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetAvailability([FromUri] string itemId)
        {
            try
            {
                // Result blocks on the async check, so any failure inside it surfaces as an
                // AggregateException, which the first catch filter inspects.
                var isAdminAvailable = new UriChecker(StockAdministrationHealthCheckUri).IsUriAvailableAsync(CancellationToken.None).Result;
                if (!isAdminAvailable)
                {
                    StockEventSource.DailyUseInstanceLog.AdminPortalNotAvailableForGettingItemLocations(itemId);
                    return BadRequest("AdminPortalIsNotAvailableToGetItemLocations");
                }

                using (var httpClient = HttpClientProxyFactory.Create())
                {
                    // The token is requested for the client and scope shown. A token provider that
                    // is not available surfaces as an AggregateException and is mapped to the same
                    // 400 as the failed health check.
                    var accessToken = TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync(
                        "shop_floor_interface_client",
                        "admin_portal_api").Result;
                    httpClient.SetBearerToken(accessToken);
                    httpClient.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri);
                    // A null itemId is sent as an empty escaped value, and the device id is passed
                    // as a filter so the administration service can scope its answer.
                    var url = $"/StockAdministration/Items/GetAvailability?itemId={Uri.EscapeDataString(itemId ?? string.Empty)}&deviceIdfilter={Request.GetDeviceId()}";
                    var response = httpClient.GetAsync(url).Result;
                    // A non-success status throws HttpRequestException. Only messages containing
                    // "Not Found" are caught below and become 400; other statuses propagate out of
                    // the action.
                    response.EnsureSuccessStatusCode();
                    var stockAvailability = JToken.Parse(response.Content.ReadAsStringAsync().Result)
                        .ToObject<ItemAvailabilityView[]>();

                    var ssAvailability = _locationAssignmentService
                        .GetItemAvailabilityView(Request.GetDeviceId(), itemId).ToArray();

                    // Local device entries come first in the combined sequence, followed by the
                    // entries from the administration service.
                    return Ok(Enumerable.Empty<ItemAvailabilityView>().Concat(ssAvailability).Concat(stockAvailability));
                }
            }
            catch (AggregateException ex) when (ex.ContainsTokenProviderNotAvailable())
            {
                StockEventSource.DailyUseInstanceLog.AdminPortalNotAvailableForGettingItemLocations(itemId);
                return BadRequest("AdminPortalIsNotAvailableToGetItemLocations");
            }
            catch (HttpRequestException ex) when (ex.Message?.Contains("Not Found") ?? false)
            {
                StockEventSource.DailyUseInstanceLog.AdminPortalNotAvailableForGettingItemLocations(itemId);
                return BadRequest("AdminPortalIsNotAvailableToGetItemLocations");
            }
        }

        /// <summary>
        /// Fetches an item's orders from the administration service, using the same health check,
        /// token, error mapping and blocking calls as GetAvailability. The JSON is returned as
        /// parsed, without being mapped to a view type.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetItemsPurchases([FromUri] string itemId)
        {
            try
            {
                var isAdminAvailable = new UriChecker(StockAdministrationHealthCheckUri).IsUriAvailableAsync(CancellationToken.None).Result;
                if (!isAdminAvailable)
                {
                    StockEventSource.DailyUseInstanceLog.AdminPortalNotAvailableForGettingItemOrders(itemId);
                    return BadRequest("AdminPortalIsNotAvailableToGetItemOrders");
                }

                using (var httpClient = HttpClientProxyFactory.Create())
                {
                    var accessToken = TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync(
                        "shop_floor_interface_client",
                        "admin_portal_api").Result;
                    httpClient.SetBearerToken(accessToken);
                    httpClient.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri);
                    var url = $"/Purchase/ItemPurchase/GetItemOrders?itemId={Uri.EscapeDataString(itemId ?? string.Empty)}";
                    var response = httpClient.GetAsync(url).Result;
                    response.EnsureSuccessStatusCode();

                    var items = JToken.Parse(response.Content.ReadAsStringAsync().Result);

                    return Ok(items);
                }
            }
            catch (AggregateException ex) when (ex.ContainsTokenProviderNotAvailable())
            {
                StockEventSource.DailyUseInstanceLog.AdminPortalNotAvailableForGettingItemOrders(itemId);
                return BadRequest("AdminPortalIsNotAvailableToGetItemOrders");
            }
            catch (HttpRequestException ex) when (ex.Message?.Contains("Not Found") ?? false)
            {
                StockEventSource.DailyUseInstanceLog.AdminPortalNotAvailableForGettingItemOrders(itemId);
                return BadRequest("AdminPortalIsNotAvailableToGetItemOrders");
            }
        }

        /// <summary>
        /// Always answers 200 with raw image bytes. When no image is stored, the embedded
        /// placeholder is sent with the image/png content type; otherwise the stored content is
        /// sent with its own MIME type.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Image(string itemId)
        {
            var image = _itemImageService.Get(itemId);

            if (image == null)
            {
                var result = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(DefaultImageContent)
                };
                result.Content.Headers.ContentType = new MediaTypeHeaderValue(DefaultImageMimeType);
                return ResponseMessage(result);
            }

            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ByteArrayContent(image.Content)
            };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(image.MimeType);

            return ResponseMessage(response);
        }

        /// <summary>
        /// Records a placement event for an item at a location on a device. If exactly one
        /// assignment matches the item and location, it is used whatever its rule; with several,
        /// the one whose rule equals the given rule is chosen. For example, with assignments of
        /// rules A and B and rule B requested, B is used, and with none matching an exception is
        /// thrown.
        /// </summary>
        private void AddPlacementEvent(string deviceId, string stockLocationId, string itemId, LocationAssignmentRule rule, Dictionary<string, string> instanceLotNumbers)
        {
            var localAssignment = this._locationAssignmentService.GetEntitiesIncludedViews(deviceId)
                .Where(view => view.LocationId == stockLocationId && view.ItemId == itemId).ToArray();

            var locationAssignment = localAssignment.Length == 1
                ? localAssignment[0]
                : localAssignment.FirstOrDefault(view => view.Rule == rule);

            if (locationAssignment == null)
            {
                throw new Exception(
                    $"ItemLocationAssignment not found for item:'{itemId}'/location:'{stockLocationId}' (rule '{rule}')");
            }

            // Single requires exactly one device assignment for the item on this device, otherwise
            // it throws.
            var deviceAssignment = this._deviceAssignmentService.GetEntitiesIncludedViews(deviceId)
                .Single(v => v.ItemId == itemId);

            this._dailyUseItemService.AddPlacementEvent(locationAssignment, deviceAssignment, instanceLotNumbers);
        }

        /// <summary>
        /// Returns the relation summary for an item. Contract definition ids are optional, and the
        /// request is scoped to the device through GetAuthenticationInfo.
        /// </summary>
        [HttpPost]
        public ItemRelationSummaryView RelationsSummary([FromBody]ODataActionParameters parameters)
        {
            ModelState.ThrowIfNotValid();

            var itemId = (string)parameters[ItemIdParameterName];
            string[] contractDefinitionsIds = null;
            if (parameters.ContainsKey(ItemsController.CADefinitionsParameterName))
                contractDefinitionsIds = ((IEnumerable<string>)parameters[CADefinitionsParameterName]).ToArray();

            return _itemRelationService.GetItemRelationSummary(itemId, contractDefinitionsIds, GetAuthenticationInfo());
        }

        /// <summary>
        /// Shares the parameter reading used by the related-item actions: it validates the model,
        /// extracts itemId and the optional contract definition ids, then calls the supplied
        /// service method with them and the device's authentication info.
        /// </summary>
        private IQueryable<ItemRelationAvailableForPickView> GetRelatedItemsForPick(ODataActionParameters parameters, Func<string, string[], AuthenticationInfo, IQueryable<ItemRelationAvailableForPickView>> method)
        {
            ModelState.ThrowIfNotValid();

            var itemId = (string)parameters[ItemIdParameterName];
            string[] contractDefinitionsIds = null;
            if (parameters.ContainsKey(ItemsController.CADefinitionsParameterName))
                contractDefinitionsIds = ((IEnumerable<string>)parameters[CADefinitionsParameterName]).ToArray();

            return method(itemId, contractDefinitionsIds, GetAuthenticationInfo());
        }

        /// <summary>
        /// The authentication info carries only the device id of the current request.
        /// </summary>
        private AuthenticationInfo GetAuthenticationInfo()
        {
            return new AuthenticationInfo
            {
                DeviceId = Request.GetDeviceId()
            };
        }

        /// <summary>
        /// Returns the serialized instance overview for an item; an invalid model throws through
        /// ThrowIfNotValid.
        /// </summary>
        [HttpPost]
        public SerializedItemInstanceOverview SerializedOverview([FromBody] ODataActionParameters parameters)
        {
            ModelState.ThrowIfNotValid();

            var itemId = (string)parameters[ItemIdParameterName];

            return this._serializedItemOverviewService.GetByItemId(itemId);
        }

        /// <summary>
        /// Validates all assignments first and returns only the critical entries as 400. Each
        /// assignment then runs in its own serializable transaction scope, so a failure rolls back
        /// only the current assignment and leaves earlier ones committed.
        /// </summary>
        [HttpPost]
        public IHttpActionResult AddOrUpdateItemLocationAssignments(
            [FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // create parameters
            var assignments = ((IEnumerable<DailyUseItemLocationAssignment>)parameters[ItemLocationAssignmentsParameterName]).ToArray();
            // Serialized instances are optional and stay as the bound enumerable, which is
            // enumerated again in every loop iteration.
            var serializedItemInstances = parameters.ContainsKey(ItemsController.SerializedItemInstancesParameterName) ? ((IEnumerable<SerializedItemInstanceView>)parameters[ItemsController.SerializedItemInstancesParameterName]) : null;
            // A cast of a missing key throws here, so the device assignment parameter is required.
            var itemDeviceAssignment = (DailyUseItemDeviceAssignment)parameters[ItemDeviceAssignmentParameterName];

            var validationResults = this._itemLocationAssignmentValidationService.ValidateBeforeAddOrUpdateMany(assignments);

            if (validationResults.Any(x => x.Value.IsCritical))
                return this.Content(HttpStatusCode.BadRequest, validationResults.Where(x => x.Value.IsCritical));

            // set transaction options
            var options = new TransactionOptions { IsolationLevel = IsolationLevel.Serializable };

            var isAssignmentUpdated = false;
            var areCommentsAdded = false;
            var locationAssignmentViews = new List<ItemLocationAssignmentView>();

            foreach (var assignment in assignments)
            {
                using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
                {
                    // The existence check runs before AddOrUpdate, so it reflects the stored state
                    // before this assignment is written. A placement event is added only when no
                    // assignment with the same item, location and rule existed beforehand.
                    var isPlacementEventNeeded = this._locationAssignmentService.GetEntitiesIncludedViews(Request.GetDeviceId()).Any(x =>
                        x.ItemId == assignment.ItemId && x.LocationId == assignment.LocationId &&
                        (int)x.Rule == (int)assignment.Rule);

                    // The device assignment is written once, inside the first assignment's
                    // transaction.
                    if (!isAssignmentUpdated)
                    {
                        this._deviceAssignmentService.AddOrUpdate(itemDeviceAssignment);
                        isAssignmentUpdated = true;
                    }

                    Dictionary<string, string> instanceLotNumbers = null;

                    if (serializedItemInstances != null)
                    {
                        foreach (var serializedItemInstance in serializedItemInstances)
                        {
                            // Lot numbers are collected by serial number for the placement event;
                            // a repeated serial keeps the last lot seen, and the dictionary stays
                            // null when no instance has a lot.
                            if (!string.IsNullOrWhiteSpace(serializedItemInstance.LotNumber))
                            {
                                if (instanceLotNumbers == null)
                                    instanceLotNumbers = new Dictionary<string, string>();

                                instanceLotNumbers[serializedItemInstance.SerialNumber] = serializedItemInstance.LotNumber;
                            }

                            // Every instance is upserted again in each iteration, and the returned
                            // entity supplies the id that its comments are attached to.
                            var instance =
                                this._serializedItemInstanceService.AddOrUpdate(
                                    serializedItemInstance);

                            // Comments are added only during the first iteration, so a request
                            // with several assignments does not store the same comments again.
                            if (!areCommentsAdded && serializedItemInstance.Comments != null)
                            {
                                foreach (var comment in serializedItemInstance.Comments)
                                {
                                    comment.EntityId = instance.Id;
                                    this._serializedItemInstanceCommentService.Add(comment);
                                }
                            }
                        }
                    }

                    // Set after the first iteration even when no instances were sent, so comments
                    // are never added in later iterations.
                    areCommentsAdded = true;

                    //lot transaction feature: when serialized instances exist, we use the instance lot for Picks, there is no need for the assignment to hold a lot, so it is cleaned, otherwise, we keep existing one
                    assignment.LotNumber = serializedItemInstances?.Any() == true ? null : assignment.LotNumber;
                    // When serialized instances were sent, the assignment's lot has already been
                    // cleared above, because picks take the lot from the instances.
                    this._locationAssignmentService.AddOrUpdate(assignment);

                    if (!isPlacementEventNeeded)
                    {
                        // Runs inside the same transaction scope, so a missing location or device
                        // assignment throws and rolls back this assignment's writes.
                        AddPlacementEvent(Request.GetDeviceId(),
                            assignment.LocationId, assignment.ItemId, assignment.Rule, instanceLotNumbers);
                    }

                    locationAssignmentViews.Add(_locationAssignmentService.Transform(assignment))
                        ;

                    // Commits this assignment's transaction; leaving the using block without
                    // Complete rolls it back.
                    scope.Complete();
                }
            }

            // Success returns 200 with no body.
            return Ok();
        }
    }
}
