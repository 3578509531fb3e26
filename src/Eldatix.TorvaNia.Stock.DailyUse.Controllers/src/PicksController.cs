/*
 * Serves the OData actions for daily-use picks: listing picks that can be returned, posting
 * comments, building a pick list of item locations, recording picks, and reading pick history and
 * info for an item. Each action reads its inputs from the ODataActionParameters body by the name
 * constants below, takes the device id from the request, and hands the work to the injected
 * services. PickFromList has two paths. With a transaction id and a data context it consumes
 * vending transactions. Otherwise it validates every pick, grouped by item, before adding any.
 * Each recorded pick triggers an item e-mail notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;

using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class PicksController : TransactionsControllerBase<Pick>
    {
        /// <summary>
        /// Keys looked up in the ODataActionParameters dictionary; each must match the name the
        /// OData action declares, because a missing key makes the indexer throw.
        /// </summary>
        internal const string PostManyParameterName = "entities";
        internal const string CommentParameterName = "comment";
        internal const string TransactionIdParameterName = "transactionId";
        internal const string DataParameterName = "data";
        internal const string ItemIdsParameterName = "itemIds";

        internal const string DataContextParameterName = "dataContext";

        internal const string TypeOfReturnParameterName = "typeOfReturn";
        internal const string FilterByUserParameterName = "filterByUser";

        private readonly IPickService _service;
        private readonly IPickValidationService _validationService;
        private readonly ICommentService _commentService;
        private readonly IItemNotificationService _notificationService;
        private readonly IDailyUseItemService _itemService;
        private readonly IVendingTransactionService _vendingTransactionService;
        private readonly ISettingsViewRepository _settings;

        /// <summary>
        /// The pick and validation services go to the base class and are also kept here for the
        /// custom actions below.
        /// </summary>
        public PicksController(
            IPickService service,
            IPickValidationService validationService,
            ICommentService commentService,
            IItemNotificationService notificationService,
            IDailyUseItemService itemService,
            IVendingTransactionService vendingTransactionService,
            ISettingsViewRepository settings)
            : base(service, validationService)
        {
            _service = service;
            _validationService = validationService;
            _commentService = commentService;
            _notificationService = notificationService;
            _itemService = itemService;
            _vendingTransactionService = vendingTransactionService;
            _settings = settings;
        }

        [HttpPost]
        [EnableQuery]
        public IQueryable<AvailablePickForReturnView> AvailablePicksForReturn([FromBody] ODataActionParameters parameters)
        {
            // Both casts throw if the parameter is absent or of another type; filterByUser is a
            // non-nullable bool, so a null value fails the unbox.
            string typeOfReturnParameter = (string) parameters[TypeOfReturnParameterName];
            bool filterByUser = (bool) parameters[FilterByUserParameterName];

            // Scrap and Move set the export flag and Recycle sets only the recycle flag; all three
            // give the rule OriginWarehouse combined with ExportAvailable.
            bool exportAvailable = typeOfReturnParameter == "Scrap" ||
                                   typeOfReturnParameter == "Move";
            bool recycleAvailable = typeOfReturnParameter == "Recycle";

            // Any other text must name a LocationAssignmentRule member, e.g. "ConsumptionPoint"
            // parses to that member; an unknown name or null makes Enum.Parse throw.
            LocationAssignmentRule locationAssignmentRule = exportAvailable || recycleAvailable
                ? LocationAssignmentRule.OriginWarehouse | LocationAssignmentRule.ExportAvailable
                : (LocationAssignmentRule)Enum.Parse(typeof(LocationAssignmentRule), typeOfReturnParameter);

            // AsQueryable wraps the service result so EnableQuery can apply the client's OData
            // query options to it.
            return _service.GetAvailablePicksForReturn(Request.GetDeviceId(), Thread.CurrentPrincipal,
                locationAssignmentRule, filterByUser, exportAvailable, recycleAvailable).AsQueryable();
        }

        [HttpPost]
        public IHttpActionResult Comment([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The transaction id is optional; without it the comment is sent with null.
            string transactionId = null;
            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                transactionId = (string)parameters[TransactionIdParameterName];
            }

            string comment = (string)parameters[CommentParameterName];
            // itemIds is required; a present but empty list gives an empty array.
            string[] itemIds = ((IEnumerable<string>)parameters[ItemIdsParameterName]).ToArray();

            _commentService.SendComment("Pick", comment, Request.GetDeviceId(), transactionId, itemIds);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult CreateList([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The daily-use pick privilege is checked before any lookup; GetItemLocationsForPick
            // may demand the maintenance pick privilege on top of it.
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.StockDailyUsePick.ToString(), new[] { "Pick" });

            AvailableForPickView[] views = ((IEnumerable<AvailableForPickView>)parameters[ItemLocationForListParameterName]).ToArray();
            // ToArray runs the item service query now, so the response carries a fixed list
            // together with the value of GetTransactionId.
            ItemLocationForPickView[] result = GetItemLocationsForPick(views).ToArray();

            return Ok(new LocationsListView<ItemLocationForPickView>
            {
                ItemLocations = result,
                TransactionId = GetTransactionId()
            });
        }

        [HttpPost]
        public IHttpActionResult PickFromList([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // entities is required; both paths below work on this materialized array.
            var entities = ((IEnumerable<Pick>)parameters[PostManyParameterName]).ToArray();

            string transactionId = null;
            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                transactionId = (string) parameters[TransactionIdParameterName];
            }

            // Only a transaction id plus a non-null data context selects the vending path; a data
            // context without a transaction id falls through to the validated add.
            if (transactionId != null && parameters.ContainsKey(DataContextParameterName) &&
                (parameters[DataContextParameterName] != null))
            {
                var dataContext = ((IEnumerable<VendingTransaction>) parameters[DataContextParameterName]).ToArray();

                var resultPicks = new List<Pick>();

                // No validation runs in the controller on this path, and each entity is consumed
                // and notified in turn, so an exception partway leaves earlier entities already
                // processed.
                foreach (var entity in entities)
                {
                    resultPicks.AddRange(_vendingTransactionService.ConsumeTransactions(transactionId, entity, dataContext));

                    // The company name argument is null here, while the other path passes it from
                    // settings.
                    _notificationService.SendEmailItemNotification(entity.ItemId, entity.DeviceId, entity.Quantity, null,
                        "Pick", Thread.CurrentPrincipal.GetUserName(), null);
                }

                return Ok(resultPicks);
            }
            else {

                string deviceId = Request.GetDeviceId();

                var correctEntities = new List<Pick>();
                var result = new List<Pick>();

                // Picks are grouped by item so each is validated against the total for its item,
                // e.g. picks of 3 and 4 for one item are each checked with total 7.
                foreach (var entity in entities.GroupBy(p => p.ItemId))
                {
                    int total = entity.Sum((i) => i.Quantity);

                    foreach (var operation in entity)
                    {
                        // Every pick is validated before any is added, so a critical result
                        // returns 400 with the validation text and this action adds nothing from
                        // the batch; non-critical results let the pick through.
                        var validationResult = _validationService.ValidateBeforeAdd(deviceId, operation, total,
                            transactionId);
                        if (validationResult.IsCritical)
                        {
                            return BadRequest(validationResult.ToString());
                        }

                        correctEntities.Add(operation);
                    }
                }

                // Single throws unless the settings repository yields exactly one row; it is read
                // once, outside the loop, for the company name in each notification.
                var settings = _settings.Get().Single();

                foreach (var entity in correctEntities)
                {
                    // Add returns a sequence for one entity, hence AddRange; the response lists
                    // every record produced.
                    result.AddRange(_service.Add(entity, deviceId, transactionId));

                    _notificationService.SendEmailItemNotification(entity.ItemId, entity.DeviceId, entity.Quantity, null,
                        "Pick", Thread.CurrentPrincipal.GetUserName(), settings.CompanyName);
                }

                return Ok(result);
            }
        }

        [HttpPost]
        [EnableQuery]
        public IQueryable<PicksForItemView> GetPicksForItem([FromBody] ODataActionParameters parameters)
        {
            // This action returns IQueryable rather than an action result, so invalid input is
            // signalled by throwing a bare 400 response.
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new System.Net.Http.HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            // itemId is optional; without it the service is called with null.
            string itemId = null;
            if (parameters.ContainsKey("itemId"))
            {
                itemId = (string) parameters["itemId"];
            }

            // The service result is returned as is, and EnableQuery composes the client's query
            // options onto it.
            return _service.GetPicksForItem(itemId, Request.GetDeviceId());
        }

        [HttpPost]
        public ItemPicksInfoView GetItemPicksInfo([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                // Unlike GetPicksForItem, this 400 carries the model state text as its body.
                throw new HttpResponseException(new System.Net.Http.HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new System.Net.Http.StringContent(ModelState.ToString())
                });
            }

            // The cast throws if data is missing or holds another type.
            PickInfoParameter param = (PickInfoParameter) parameters[DataParameterName];
            var validationResult = _validationService.ValidateBeforeGetItemPicksInfo(Request.GetDeviceId(), param);
            // A critical validation result becomes a 400 whose body is the validation text;
            // otherwise the info lookup goes ahead.
            if (validationResult.IsCritical)
                throw new HttpResponseException(new System.Net.Http.HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new System.Net.Http.StringContent(validationResult.ToString())
                });

            return _service.GetItemPicksInfo(param, Request.GetDeviceId());
        }

        private IQueryable<ItemLocationForPickView> GetItemLocationsForPick(AvailableForPickView[] views)
        {
            // Any view with a rule other than ConsumptionPoint requires the maintenance pick
            // privilege as well; views with no rule don't trigger it.
            if (views != null)
                if (views.Any(x => x.Rule.HasValue && x.Rule != LocationAssignmentRule.ConsumptionPoint))
                {
                    Request.ThrowIfAuthorizationRequired(PrivilegeCode.StockMaintenancePick.ToString(),
                        new[] { "Pick" });
                }

            if (views != null)
                if (views.Any(x => x.Rule.GetValueOrDefault() == LocationAssignmentRule.LocationsWithoutStock))
                {
                    throw new HttpResponseException(
                        new System.Net.Http.HttpResponseMessage(HttpStatusCode.BadRequest));
                }

            // All views go to the item service together with the device id from the request.
            return _itemService.GetItemLocationsForPick(Request.GetDeviceId(), views);
        }
    }
}
