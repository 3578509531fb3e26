/*
 * Serves OData actions for restocking locations on the calling device. CreateList turns requested
 * item quantities into item locations and issues a new GUID transaction id. UpdateList regroups
 * and reorders a location list and echoes the same id back. RestockFromList records the restocks,
 * and Finish closes the transaction. RestockFromList has two paths. When a transaction id and a
 * vending data context are posted, it hands one restock to the vending transaction service.
 * Otherwise it validates every record first and then adds each one through the restock service.
 * Comment attaches free text to items, with or without a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class RestocksController : ODataController
    {
        /// <summary>
        /// Keys for reading the posted ODataActionParameters dictionary. Reading a key that was not
        /// posted with the indexer throws, so only keys checked with ContainsKey are optional.
        /// </summary>
        public const string PostManyParameterName = "entities";
        internal const string CommentParameterName = "comment";
        internal const string TransactionIdParameterName = "transactionId";
        internal const string ItemIdsParameterName = "itemIds";
        internal const string ItemQuantityParameterName = "items";
        internal const string DataContextParameterName = "dataContext";
        internal const string LocationsParameterName = "locations";
        internal const string SerializedItemInstancesParameterName = "serializedItemInstances";

        private readonly IRestockService _service;
        private readonly IRestockValidationService _validationService;
        private readonly ICommentService _commentService;
        private readonly IDailyUseItemService _itemService;
        private readonly IVendingTransactionService _vendingTransactionService;
        private readonly ILocationInventoryService _locationInventoryService;

        public RestocksController(IRestockService service, IRestockValidationService validationService, ICommentService commentService, IDailyUseItemService itemService, IVendingTransactionService vendingTransactionService, ILocationInventoryService locationInventoryService)
        {
            _service = service;
            _validationService = validationService;
            _commentService = commentService;
            _itemService = itemService;
            _vendingTransactionService = vendingTransactionService;
            _locationInventoryService = locationInventoryService;
        }

        [HttpGet]
        public bool IsRestockWithoutOrderAvailable()
        {
         // The result is true only if at least one item that can be restocked without an order on
         // this device passes the shop-floor access check for its id. AsEnumerable makes the Where
         // run in memory, so CheckAccess is called per item, and Any stops at the first item that
         // passes.
         return _service.ItemsAvailableForRestockWithoutOrder(Request.GetDeviceId()).AsEnumerable().Where(x => Request.CheckAccess("GetShopFloorInterface", nameof(Eldatix.TorvaNia.Stock.Item), x.Id)).Any();
        }

        [HttpPost]
        public IHttpActionResult RestockFromList([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The entities list is required; serialized instances and the transaction id are
            // optional and stay null when absent.
            var itemLocations = ((IEnumerable<ItemLocationForRestockView>)parameters[PostManyParameterName]).ToArray();
            SerializedItemInstanceView[] inventoriedItems = null;

            if(parameters.ContainsKey(SerializedItemInstancesParameterName))
            {
                inventoriedItems = ((IEnumerable<SerializedItemInstanceView>)parameters[SerializedItemInstancesParameterName]).ToArray();
            }

            string transactionId = null;

            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                transactionId = (string) parameters[TransactionIdParameterName];
            }

            var records = new List<Restock>();
            foreach (var location in itemLocations)
            {
                // Builds one Restock per posted location. Every record gets the serial numbers of
                // all posted serialized instances, not only those for its own item, and null when
                // none were posted. User, role and device come from the current principal and the
                // request, and Version starts at 1.
                records.Add(new Restock
                {
                    Quantity = location.Quantity,
                    ItemId = location.ItemId,
                    SerialNumbers = inventoriedItems?.Select(x => x.SerialNumber).ToArray(),
                    StockLocationId = location.LocationId,
                    LocationRule = location.LocationRule,
                    LotNumber = location.LotNumber,
                    UserName = Thread.CurrentPrincipal.GetUserName(),
                    UserGroupName = Thread.CurrentPrincipal.GetRole(),
                    Version = 1,
                    DeviceId = Request.GetDeviceId()
                });
            }

            // The vending path needs both a transaction id and a non-null dataContext. Single()
            // throws unless exactly one location was posted, so this path handles one restock per
            // call.
            if (transactionId != null && parameters.ContainsKey(DataContextParameterName) && parameters[DataContextParameterName] != null)
            {
                var context =
                  ((IEnumerable<VendingTransaction>) parameters[DataContextParameterName]).ToArray();
                var result = _vendingTransactionService.ConsumeTransactions(transactionId, records.Single(), context);
                return Ok(result);
            }
            else
            {
                // All records are validated together before any Add. A critical result rejects the
                // whole batch with its message, so no record of that batch is added.
                var res = _validationService.ValidateBeforeAdd(records.ToArray(), inventoriedItems);
                if (res.IsCritical)
                    return BadRequest(res.ToString());

                var result = new List<Restock>();
                foreach (var record in records)
                {
                    // Add returns a collection per record, and all of them are flattened into one
                    // response list, so its count can differ from the number of posted locations.
                    result.AddRange(_service.Add(record, inventoriedItems, transactionId: transactionId));
                }
                return Ok(result);
            }
        }

        [HttpPost]
        public IHttpActionResult CreateList([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // Both privilege checks run before any parameter is read, and either one can stop the
            // request.
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.RestockModificationAll.ToString(), nameof(Restock));
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.ManageLocationDailyUseModuleContentAll.ToString(), nameof(Restock));
            var itemsAndQuantities = ((IEnumerable<Contracts.Views.ItemRestockQuantity>)parameters[ItemQuantityParameterName]);

            var result =  _itemService.GetItemLocationsForRestockCreateList(Request.GetDeviceId(), itemsAndQuantities.ToArray());
            return Ok(new LocationsListView<ItemLocationForRestockView>
            {
                ItemLocations = result,
                TransactionId = Guid.NewGuid().ToString()
            });                        
        }

        [HttpPost]
        public IHttpActionResult UpdateList([FromBody] ODataActionParameters parameters)
        {
            if(!ModelState.IsValid)
                return BadRequest(ModelState);

            var itemLocations = ((IEnumerable<ItemLocationForRestockView>) parameters[LocationsParameterName]);
            // Here the transaction id is required and is returned unchanged; only the locations
            // are regrouped and reordered for the device.
            var transactionId = (string) parameters[TransactionIdParameterName];
            itemLocations = _itemService.GroupAndOrderItemLocationsForRestock(Request.GetDeviceId(), itemLocations.ToArray())
                .ToArray();
            return Ok(new LocationsListView<ItemLocationForRestockView>
            {
                ItemLocations = itemLocations,
                TransactionId = transactionId
            });                        
        }

        [HttpPost]
        public IHttpActionResult Finish([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The transaction id is required, and on success the response is 204 with no body.
            var transactionId = (string) parameters[TransactionIdParameterName];            
            _locationInventoryService.Finish(transactionId, Request.GetDeviceId(), Thread.CurrentPrincipal.GetUserName());
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult Comment([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            string transactionId = null;
            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                transactionId = (string)parameters[TransactionIdParameterName];
            }

            // The comment and item ids are required, while the transaction id is optional; the
            // comment is filed under the Restock entity name.
            var comment = (string)parameters[CommentParameterName];
            var itemIds = ((IEnumerable<string>)parameters[ItemIdsParameterName]).ToArray();

            _commentService.SendComment(nameof(Restock), comment, Request.GetDeviceId(), transactionId, itemIds);

            return StatusCode(HttpStatusCode.NoContent);
        }
    }
}
