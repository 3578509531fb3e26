/*
 * Serves OData actions for returns and recycling, built on TransactionsControllerBase, which
 * receives the return service and validation service. CreateList maps the requested return type to
 * a location rule, checks the privilege for that type and validates each pick. It then builds item
 * locations through the recycle service or the item service and issues a transaction id.
 * UpdateList recomputes a posted location list. ReturnFromList either passes one return to the
 * vending transaction service or validates all returns before adding them. Recycle and other
 * returns go to different services, and an item e-mail notification is sent for each record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ReturnsController : TransactionsControllerBase<ReturnedQuantity>
    {
        /// <summary>
        /// Keys for reading the posted ODataActionParameters; reading a key that was not posted
        /// with the indexer throws.
        /// </summary>
        internal const string PostManyParameterName = "entities";
        internal const string CommentParameterName = "comment";
        internal const string TransactionIdParameterName = "transactionId";
        internal const string ItemIdsParameterName = "itemIds";
        internal const string DataContextParameterName = "dataContext";
        internal const string TypeOfReturnParameterName = "typeOfReturn";
        internal const string PicksParameterName = "picks";
        internal const string LocationsParameterName = "locations";
        internal const string SerializedItemInstancesParameterName = "serializedItemInstances";

        private readonly IReturnService _service;
        private readonly IRecycleService _recycleService;
        private readonly IReturnValidationService _validationService;
        private readonly ICommentService _commentService;
        private readonly IItemNotificationService _notificationService;
        private readonly IDailyUseItemService _itemService;        
        private readonly IDailyUseItemValidationService _itemValidationService;
        private readonly IVendingTransactionService _vendingTransactionService;        
        private readonly ISettingsViewRepository _settings;

        /// <summary>
        /// The return service and validation service are kept here and also handed to the base
        /// class.
        /// </summary>
        public ReturnsController(IReturnService service, IRecycleService recycleService, IReturnValidationService validationService, ICommentService commentService, IItemNotificationService notificationService, IDailyUseItemService itemService, IDailyUseItemValidationService itemValidationService, IVendingTransactionService vendingTransactionService, ISettingsViewRepository settings):base(service, validationService)
        {
            _service = service;
            _recycleService = recycleService;
            _validationService = validationService;
            _commentService = commentService;
            _notificationService = notificationService;
            _itemService = itemService;
            _itemValidationService = itemValidationService;
            _vendingTransactionService = vendingTransactionService;            
            _settings = settings;
        }        

        [HttpPost]
        public IHttpActionResult Comment([FromBody] ODataActionParameters parameters)
        {
            if(!ModelState.IsValid)
                return BadRequest(ModelState);

            string transactionId = null;
            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                transactionId = (string) parameters[TransactionIdParameterName];
            }

            var comment = (string)parameters[CommentParameterName];
            var itemIds = ((IEnumerable<string>)parameters[ItemIdsParameterName]).ToArray();

            _commentService.SendComment(nameof(Return), comment, Request.GetDeviceId(), transactionId, itemIds);
            
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult CreateList([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            var typeOfReturn = (string)parameters[TypeOfReturnParameterName];
            var picks = ((IEnumerable<PickForReturnView>)parameters[PicksParameterName]).ToArray();
            // "Recycle" maps to LocationAssignmentRule.Recycling. Any other string is parsed as an
            // enum member name: "FloorStock" gives FloorStock, while an unknown name makes
            // Enum.Parse throw.
            var locationRule = typeOfReturn == nameof(Return.TypeOfReturns.Recycle) ? LocationAssignmentRule.Recycling : (LocationAssignmentRule)Enum.Parse(typeof(LocationAssignmentRule), typeOfReturn);

            // The rule holds one value, so at most one of the first three privilege checks
            // applies. Recycle is checked by its string instead, and other rules get no extra
            // check here.
            if (locationRule == LocationAssignmentRule.FloorStock)
            {
                Request.ThrowIfAuthorizationRequired(PrivilegeCode.FloorReturnModificationAll.ToString(),nameof(Return));
            }
            if (locationRule == LocationAssignmentRule.EquipmentOnLoan)
            {
                Request.ThrowIfAuthorizationRequired(PrivilegeCode.ToolReturnModificationAll.ToString(),nameof(Return));
            }
            if (locationRule == LocationAssignmentRule.Parking)
            {
                Request.ThrowIfAuthorizationRequired(PrivilegeCode.PartReturnModificationAll.ToString(), nameof(Return));
            }
            if (typeOfReturn == nameof(Return.TypeOfReturns.Recycle))
            {
                Request.ThrowIfAuthorizationRequired(PrivilegeCode.RecycleModificationAll.ToString(),nameof(Return));
            }

            // Each pick is validated against the device; the first critical result ends the
            // request with its message.
            foreach (var pick in picks)
            {
                var validationResult = _itemValidationService.ValidateBeforeGetLocationsForReturn(pick, typeOfReturn, Request.GetDeviceId());
                if (validationResult.IsCritical)
                    return BadRequest(validationResult.ToString());
            }

            // Recycle lists come from the recycle service, which does not take the location rule;
            // other types use the item service with the parsed rule.
            var result = typeOfReturn == nameof(Return.TypeOfReturns.Recycle)
                ? _recycleService.GetLocationForRecycleCreateList(Request.GetDeviceId(), picks).ToArray()
                : _itemService.GetItemLocationsForReturnCreateList(Request.GetDeviceId(), locationRule, picks).ToArray();
            return Ok(new LocationsListView<ItemLocationForReturnView>
            {
                ItemLocations = result,
                TransactionId = GetTransactionId()
            });                        
        }
        [HttpPost]
        public IHttpActionResult UpdateList([FromBody] ODataActionParameters parameters)
        {
            if(!ModelState.IsValid)
                return BadRequest(ModelState);

            var itemLocations = ((IEnumerable<ItemLocationForReturnView>) parameters[LocationsParameterName]);
            var transactionId = (string) parameters[TransactionIdParameterName];
            // Unlike the restock version, this recomputation gets no device id; the posted
            // transaction id is echoed unchanged.
            itemLocations = _itemService.UpdateItemLocationsForReturn(itemLocations.ToArray()).ToArray();
            return Ok(new LocationsListView<ItemLocationForReturnView>
            {
                ItemLocations = itemLocations,
                TransactionId = transactionId
            });                        
        }

        [HttpPost]
        public IHttpActionResult ReturnFromList([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            var itemLocations = ((IEnumerable<Return>) parameters[PostManyParameterName]).ToArray();
            SerializedItemInstanceView[] inventoriedItems = null;

            if (parameters.ContainsKey(SerializedItemInstancesParameterName))
            {
                inventoriedItems = ((IEnumerable<SerializedItemInstanceView>)parameters[SerializedItemInstancesParameterName]).ToArray();
            }

            string transactionId = null;

            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                transactionId = (string)parameters[TransactionIdParameterName];
            }

            // The vending path needs a transaction id and a non-null dataContext, and Single()
            // throws unless exactly one return was posted.
            if (transactionId != null && parameters.ContainsKey(DataContextParameterName) && parameters[DataContextParameterName] != null)
            {
                var context =
                  ((IEnumerable<VendingTransaction>)parameters[DataContextParameterName]).ToArray();
                var result = _vendingTransactionService.ConsumeTransactions(transactionId, itemLocations.Single(), context);
                return Ok(result);            
            }
            else
            {
                var records = new List<Return>();
                foreach (var record in itemLocations)
                {
                    // Every posted return is validated before any is added, so a critical result
                    // on any of them rejects the batch with nothing saved.
                    var res = _validationService.ValidateBeforeAdd(Request.GetDeviceId(), inventoriedItems, record);
                    if (res.IsCritical)
                        return BadRequest(res.ToString());
                }

                // Single() throws unless the settings source yields exactly one row; its company
                // name goes into every notification.
                var settings = _settings.Get().Single();
                foreach (var record in itemLocations)
                {
                    // Routing follows each record's own TypeOfReturn, so one batch can mix recycle
                    // and other returns. The recycle path does not receive the serialized
                    // instances.
                    if (record.TypeOfReturn == nameof(Return.TypeOfReturns.Recycle))
                    {
                        records.AddRange(_recycleService.Add(record, Request.GetDeviceId(), transactionId));
                    }
                    else
                    {
                        records.AddRange(_service.Add(record, inventoriedItems, Request.GetDeviceId(), transactionId));
                    }
                    // The notification is sent after the record is added and uses the posted
                    // record's DeviceId and Quantity rather than the request's device id.
                    _notificationService.SendEmailItemNotification(record.ItemId, record.DeviceId, record.Quantity, null,
                        nameof(Return), Thread.CurrentPrincipal.GetUserName(), settings.CompanyName);
                }
                // The response holds what the Add calls returned, which can differ in count from
                // the posted returns.
                return Ok(records);
            }
        }
    }
}
