/*
 * Serves OData actions for daily-use item actions on the requesting device, identified by
 * Request.GetDeviceId(). Query actions unpack a list id or views from the action parameters and
 * return service-built IQueryable results that EnableQuery can filter further. Write actions
 * follow one pipeline: a domain service turns the posted views into pairs (or triplets) of an item
 * action and its entities, a matching validation service checks every entity, and AddMany runs
 * only once nothing critical was found. Restock is a sequence of calls: CreateList issues a
 * transaction id, UpdateList carries it along, RestockFromList may carry it too, and FinishRestock
 * closes it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Transactions;
using System.Web.Http;
using Microsoft.AspNet.OData;

using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemActionsController : TransactionsControllerBase<ItemActionView>
    {
        /// <summary>
        /// Keys looked up in ODataActionParameters, so they must equal the parameter names the
        /// client posts. ODataActionParameters is a dictionary, so indexing a key that was not
        /// posted throws KeyNotFoundException.
        /// </summary>
        public const string PostManyParameterName = "entities";
        public const string ItemActionQuantitiesParameterName = "itemActionQuantities";
        public const string ListIdParameterName = "listId";
        internal const string TransactionIdParameterName = "transactionId";
        internal const string SerializedItemInstancesParameterName = "serializedItemInstances";
        public const string ItemActionsParameterName = "items";
        public const string ItemActionParameterName = "item";
        public const string ItemIdParameterName = "itemId";
        internal const string DataContextParameterName = "dataContext";
        internal const string LocationsParameterName = "locations";

        /// <summary>
        /// Action-specific services and validators. The base class gets _service and an
        /// EmptyValidationService, so the checks in this controller come from these injected
        /// validators.
        /// </summary>
        private readonly IItemActionService _service;
        private readonly IItemActionQuantityService _itemActionQuantityService;
        private readonly IItemActionLocationService _itemActionLocationService;
        private readonly IItemActionItemService _itemActionItemService;
        private readonly IItemActionValidationService _validator;


        private readonly IRestockService _restockService;
        private readonly IRestockValidationService _restockValidationService;

        private readonly IWithdrawValidationService _withdrawValidationService;
        private readonly IWithdrawService _withdrawService;

        private readonly IItemNotificationService _notificationService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IVendingTransactionService _vendingTransactionService;
        private readonly ObjectCopier _copier;

        private readonly IGoodsReceivedValidationService _goodsReceivedValidationService;
        private readonly IGoodsReceivedService _goodsReceivedService;
        private readonly IScrapService _scrapService;
        private readonly IScrapValidationService _scrapValidationService;
        private readonly ICancelService _cancelService;
        private readonly ICancelValidationService _cancelValidationService;
        private readonly ILocationInventoryService _locationInventoryService;

        /// <summary>
        /// Each dependency is stored in its field. The item action service is also handed to the
        /// base class as its data service.
        /// </summary>
        public ItemActionsController(IItemActionService service,
            IItemActionQuantityService itemActionQuantityService,
            IItemActionLocationService itemActionLocationService,
            IItemActionItemService itemActionItemService,
            IItemActionValidationService validator,
            IRestockService restockService,
            IRestockValidationService restockValidationService,
            IWithdrawService withdrawService,
            IWithdrawValidationService withdrawValidationService,
            IGoodsReceivedService goodsReceiveService,
            IGoodsReceivedValidationService goodsReceivedValidationService,
            IScrapService scrapService,
            IScrapValidationService scrapValidationService,
            ICancelService cancelService,
            ICancelValidationService cancelValidationService,
            IItemNotificationService notificationService,
            IItemActionListService itemActionListService,
            IVendingTransactionService vendingTransactionService,
            ILocationInventoryService locationInventoryService,
            ObjectCopier copier)
            : base(service, new EmptyValidationService<ItemActionView>())
        {
            _service = service;
            _itemActionQuantityService = itemActionQuantityService;
            _itemActionLocationService = itemActionLocationService;
            _itemActionItemService = itemActionItemService;
            _validator = validator;

            _restockService = restockService;
            _restockValidationService = restockValidationService;

            _withdrawValidationService = withdrawValidationService;
            _withdrawService = withdrawService;
            _goodsReceivedService = goodsReceiveService;
            _goodsReceivedValidationService = goodsReceivedValidationService;
            _scrapService = scrapService;
            _scrapValidationService = scrapValidationService;
            _cancelService = cancelService;
            _cancelValidationService = cancelValidationService;
            _notificationService = notificationService;
            _itemActionListService = itemActionListService;
            _vendingTransactionService = vendingTransactionService;
            _locationInventoryService = locationInventoryService;
            _copier = copier;
        }
        [EnableQuery]
        [HttpPost]
        public IQueryable<AggregatedItemActionView> GetItemQuantityAggregationByList([FromBody]ODataActionParameters parameters)
        {
            // ?.ToString() turns a posted null into a null list id. A missing key still throws
            // before the service is called.
            var listId = parameters[ItemActionsController.ListIdParameterName]?.ToString();

            return _itemActionItemService.GetItemQuantityAggregationByList(listId, Request.GetDeviceId());
        }


        /// <summary>
        /// Differs from GetServiceCalibrationItemView only in the true flag passed to
        /// GetItemActionItemViews.
        /// </summary>
        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionItemView> GetTransferItemView([FromBody]ODataActionParameters parameters)
        {
            var listId = parameters[ItemActionsController.ListIdParameterName]?.ToString();

            return _itemActionItemService
                .GetItemActionItemViews(Request.GetDeviceId(),
                    listId,
                    true);
        }

        /// <summary>
        /// Same call as GetTransferItemView but with the flag set to false.
        /// </summary>
        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionItemView> GetServiceCalibrationItemView([FromBody]ODataActionParameters parameters)
        {
            var listId = parameters[ItemActionsController.ListIdParameterName]?.ToString();

            return _itemActionItemService
                .GetItemActionItemViews(Request.GetDeviceId(),
                    listId,
                    false);
        }

        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionQuantityView> GetNotReceivedItemView([FromBody]ODataActionParameters parameters)
        {
            // A direct cast lets null through but throws InvalidCastException if the posted value
            // is not a string, unlike the ?.ToString() used by the actions above.
            var listId = (string)parameters[ItemActionsController.ListIdParameterName];


            return _itemActionQuantityService
                .GetNotReceivedItemViews(listId,
                    Request.GetDeviceId());
        }

        /// <summary>
        /// Same shape as GetNotReceivedItemView, backed by GetReceiveItemViews.
        /// </summary>
        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionQuantityView> GetReceiveItemView([FromBody]ODataActionParameters parameters)
        {
            var listId = (string)parameters[ItemActionsController.ListIdParameterName];


            return _itemActionQuantityService
                .GetReceiveItemViews(listId,
                    Request.GetDeviceId());
        }

        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionQuantityView> GetRestockItemView([FromBody]ODataActionParameters parameters)
        {
            var listId = (string)parameters[ItemActionsController.ListIdParameterName];

            // itemId is optional. Checking ContainsKey first gives null instead of the
            // KeyNotFoundException a bare index would throw.
            var itemId = parameters.ContainsKey(ItemIdParameterName)
                ? (string)parameters[ItemIdParameterName]
                : null;

            return _itemActionQuantityService
                .GetRestockItemViews(listId, itemId,
                    Request.GetDeviceId());
        }
        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemAvailableQuantity> ItemQuantitiesForRestock([FromBody]ODataActionParameters parameters)
        {
            // The privilege check for ItemStockControl runs before any parameter is read, so an
            // unauthorized caller never reaches the location service.
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.ItemStockControl.ToString(), "Restock");

            // The posted collection is materialized once so the service gets an array rather than
            // a lazy sequence.
            var views = ((IEnumerable<ItemRestockQuantity>)parameters[ItemActionsController.ItemActionsParameterName])
            .ToArray();


            return _itemActionLocationService.GetItemQuantitiesForRestock(Request.GetDeviceId(), views);

        }


        /// <summary>
        /// Starts a restock list: the locations come from the location service, and a new id from
        /// the base class's GetTransactionId() is returned with them. Later restock calls send that
        /// id back as transactionId.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CreateList([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var entities = ((IEnumerable<ItemRestockQuantity>)parameters[ItemActionsController.ItemActionsParameterName]).ToArray();

            var itemActionViews = _itemActionLocationService
                .GetItemLocationsForRestockCreateList(Request.GetDeviceId(),
                    entities).ToArray();


            // LocationsListView pairs the locations with the transaction id so the client can keep
            // both for UpdateList, RestockFromList and FinishRestock.
            return Ok(new LocationsListView<ItemLocationForItemActionView>
            {
                ItemLocations = itemActionViews,
                TransactionId = GetTransactionId()
            });
        }

        /// <summary>
        /// Regroups and reorders a client-edited location list. The transaction id is echoed back
        /// unchanged rather than generated, which keeps the same restock transaction going.
        /// </summary>
        [HttpPost]
        public IHttpActionResult UpdateList([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // If the locations value was posted as null, the ToArray call below throws
            // ArgumentNullException.
            var itemLocations = (IEnumerable< ItemLocationForItemActionView>)parameters[LocationsParameterName];

            var transactionId = (string)parameters[TransactionIdParameterName];

            var result = _itemActionLocationService
                .GroupAndOrderLocationsForRestock(
                    Request
                        .GetDeviceId(), itemLocations.ToArray()).ToArray();



            return Ok(new LocationsListView<ItemLocationForItemActionView>
            {
                ItemLocations = result,
                TransactionId = transactionId
            });
        }

        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemLocationForItemActionView> ItemLocationsForService([FromBody]ODataActionParameters parameters)
        {

            // The single entity is wrapped in an array so it can share GetItemLocationsForService
            // with the plural ItemLocationsForServices.
            var entity = (ItemActionForPickView)parameters[ItemActionParameterName];

            return _itemActionLocationService
                .GetItemLocationsForService(
                    Request.GetDeviceId(),
                    new[] { entity });
        }

        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemLocationForItemActionView> ItemLocationsForTransfer([FromBody]ODataActionParameters parameters)
        {
            var entity = (ItemActionForPickView)parameters[ItemActionParameterName];

            // An action returning IQueryable cannot return a BadRequest result. A critical
            // validation result is therefore thrown as an HttpResponseException whose body is the
            // validation text.
            var validationResult = _validator.ValidateBeforeGetLocationsForTransfer(entity);
            if (validationResult.IsCritical)
                throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(validationResult.ToString())
                });

            // Reached only when validation found nothing critical. Non-critical findings are
            // ignored here.
            return _itemActionLocationService
                .GetItemLocationsForTransfer(
                    Request.GetDeviceId(),
                    new[] { entity });
        }


        /// <summary>
        /// Plural form of ItemLocationsForService: the whole posted array goes to the service in
        /// one call.
        /// </summary>
        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemLocationForItemActionView> ItemLocationsForServices([FromBody]ODataActionParameters parameters)
        {
            var viewEntities = ((IEnumerable<ItemActionForPickView>)
                parameters[ItemActionsParameterName])
                    .ToArray();



            return _itemActionLocationService
                .GetItemLocationsForService(
                    Request.GetDeviceId(),
                    viewEntities);
        }

        /// <summary>
        /// Plural form of ItemLocationsForTransfer. It passes all views straight to the service
        /// without calling ValidateBeforeGetLocationsForTransfer.
        /// </summary>
        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemLocationForItemActionView> ItemLocationsForTransfers([FromBody]ODataActionParameters parameters)
        {
            var viewEntities = ((IEnumerable<ItemActionForPickView>)
                parameters[ItemActionsParameterName])
                    .ToArray();



            return _itemActionLocationService
                .GetItemLocationsForTransfer(
                    Request.GetDeviceId(),
                    viewEntities);
        }


        /// <summary>
        /// Validates one posted item action and updates its quantities. The response is 201
        /// carrying the entity object that was passed to UpdateQuantities.
        /// </summary>
        [HttpPut]
        public IHttpActionResult Put([FromODataUri] string key, ItemActionView entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Validation comes before UpdateQuantities, so a critical result leaves quantities
            // untouched and returns 400 with the validation text.
            var validationResult = _validator.ValidateBeforeUpdate(entity);

            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult.ToString());
            }

            _service.UpdateQuantities(entity);


            return Created(entity);
        }



        /// <summary>
        /// Applies quantity updates for many item actions inside one ambient transaction, so they
        /// commit together or not at all.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostMany([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var entities = ((IEnumerable<ItemActionView>)parameters[PostManyParameterName])
                    .ToArray();

            // ReadCommitted replaces TransactionScope's default Serializable isolation. The
            // timeout is the machine-wide default.
            var options = new TransactionOptions
            {
                IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted,
                Timeout = TransactionManager.DefaultTimeout,
            };

            var executionStrategy = new SuspendableSqlAzureExecutionStrategy();

            return executionStrategy
                .Execute<IHttpActionResult>(() =>
                {
                    // The scope is opened inside the delegate passed to Execute, so each run of
                    // the delegate gets its own fresh transaction.
                    using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
                    {
                        foreach (var itemActionView in entities)
                        {
                            var validationResult = _validator.ValidateBeforeUpdate(itemActionView);

                            if (validationResult.IsCritical)
                            {
                                // Returning here leaves the using block without Complete, so
                                // disposing the scope rolls back work enlisted in it. Example:
                                // with three entities and a critical result on the second, the
                                // first entity's update is discarded.
                                return BadRequest(validationResult.ToString());
                            }

                            _service.UpdateQuantities(itemActionView);
                        }

                        // Complete is reached only after every entity passed validation and was
                        // updated. The transaction commits when the scope is disposed.
                        scope.Complete();
                    }

                    return Ok(entities);
                });


        }

        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionView> ScrapMany([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            var itemViewEntities = ((IEnumerable<ItemActionScrapQuantityView>)
                parameters[ItemActionsParameterName]).ToArray();


            // Transform groups the posted views into pairs of an item action and the scrap
            // entities belonging to it. ToArray fixes those pairs so validation and AddMany see
            // the same objects.
            var itemActionScrapPairs = _scrapService.Transform(itemViewEntities, Request.GetDeviceId()).ToArray();

            // Every scrap entity in every pair is validated before AddMany. The first critical
            // result rejects the whole batch before anything is added.
            foreach (var itemActionScrapPair in itemActionScrapPairs)
            {

                foreach (var scrap in itemActionScrapPair.Entities)
                {
                    var result = _scrapValidationService.ValidateBeforeAdd(scrap, itemActionScrapPair.ItemAction);

                    if (result.IsCritical)
                    {
                        throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest)
                        {
                            Content = new StringContent(result.ToString())
                        });
                    }
                }

            }

            // AddMany gets the already validated pairs, and its returned views become the query
            // result.
            return _scrapService
                .AddMany(itemActionScrapPairs, Request.GetDeviceId())
                .AsQueryable();

        }

        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionView> ReceiveMany([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            var itemViewEntities = ((IEnumerable<ItemActionQuantityView>)
                parameters[ItemActionsParameterName]).ToArray();

            var itemActionGoodsReceivedPairs = _goodsReceivedService.Transform(itemViewEntities, Request.GetDeviceId()).ToArray();

            foreach (var itemActionGoodsReceivedPair in itemActionGoodsReceivedPairs)
            {
                foreach (var goodsReceived in itemActionGoodsReceivedPair.Entities)
                {
                    var result = _goodsReceivedValidationService.ValidateBeforeAdd(goodsReceived, itemActionGoodsReceivedPair.ItemAction);

                    if (result.IsCritical)
                    {
                        throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest)
                        {
                            Content = new StringContent(result.ToString())
                        });
                    }
                }

            }

            return _goodsReceivedService
                .AddMany(itemActionGoodsReceivedPairs, Request.GetDeviceId())
                .AsQueryable();

        }


        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemActionView> RestockFromList([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            // nameof yields the type name as the label passed to the privilege check. The check
            // runs after the model-state check but before any parameter is read.
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.ItemStockControl.ToString(), nameof(ItemLocationForRestockView));


            var itemRestockQuantityEntities = ((IEnumerable<ItemLocationForRestockView>)
                parameters[PostManyParameterName]).ToArray();

            var itemRestockActionQuantityEntities = ((IEnumerable<ItemActionForRestockQuantity>)
                parameters[ItemActionQuantitiesParameterName]).ToArray();

            // Serialized instances are optional. When absent, null is passed on to Transform,
            // validation and AddMany.
            SerializedItemInstanceView[] serializedItemInstanceEntities=null;

            if (parameters.ContainsKey(SerializedItemInstancesParameterName))
            {
                serializedItemInstanceEntities = ((IEnumerable<SerializedItemInstanceView>) parameters[SerializedItemInstancesParameterName]).ToArray();
            }


            // transactionId stays null when not posted. The non-vending path then calls AddMany
            // with null.
            string transactionId = null;
            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                transactionId = (string)parameters[TransactionIdParameterName];
            }
            

            // All three conditions are needed for the vending path. A posted dataContext whose
            // value is null falls through to the normal path.
            if (transactionId != null && parameters.ContainsKey(DataContextParameterName) && parameters[DataContextParameterName] != null)
            {
                
                var vendingTransactions = ((IEnumerable<VendingTransaction>)parameters[DataContextParameterName]).ToArray();

                // Both Single calls throw InvalidOperationException unless exactly one location
                // view was posted and Transform produced exactly one triplet. Example: posting two
                // location views together with a dataContext fails at the first Single.
                var restockTriplet =
                    _restockService.Transform(
                            new[] { itemRestockQuantityEntities.Single() },
                            itemRestockActionQuantityEntities,
                            serializedItemInstanceEntities,
                            Request.GetDeviceId()).ToArray()
                        .Single();



                // This path returns the vending service's result directly and skips the validation
                // loop below.
                return _vendingTransactionService.ConsumeTransactions(transactionId, restockTriplet, vendingTransactions)
                    .AsQueryable();
            }

            var itemActionRestockTriplets = _restockService.Transform(
                                itemRestockQuantityEntities, itemRestockActionQuantityEntities, serializedItemInstanceEntities,
                                Request.GetDeviceId()).ToArray();
            // Unlike scrap and receive, validation here is per triplet: all of its entities go in
            // at once, together with the serialized instances.
            foreach (var itemAction in itemActionRestockTriplets)
            {
                var result = _restockValidationService.ValidateBeforeAdd(itemAction.Entities.ToArray(), serializedItemInstanceEntities, itemAction.ItemAction);

                if (result.IsCritical)
                {
                    throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest)
                    {
                        Content = new StringContent(result.ToString())
                    });
                }
            }

            // AddMany runs only when no triplet was critical and carries the transaction id, null
            // if none was posted.
            return _restockService
                .AddMany(itemActionRestockTriplets, serializedItemInstanceEntities, transactionId)
                .AsQueryable();

        }
        /// <summary>
        /// Closes a restock transaction through the location inventory service, with the device id
        /// and the user name taken from Thread.CurrentPrincipal. It answers 204 with no body.
        /// </summary>
        [HttpPost]
        public IHttpActionResult FinishRestock([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // The transaction id is required here: a missing key throws instead of defaulting to
            // null as in RestockFromList.
            var transactionId = (string)parameters[TransactionIdParameterName];


            _locationInventoryService.Finish(transactionId, Request.GetDeviceId(), Thread.CurrentPrincipal.GetUserName());
            return StatusCode(HttpStatusCode.NoContent);
        }


        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemLocationForItemActionView> PickForTransferMany([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            var itemLocationForItemActionViews = ((IEnumerable<ItemLocationForItemActionView>)
                parameters[PostManyParameterName]).ToArray();


            // Transform pairs each posted location view with its item action. Every pick entity is
            // then validated against that action and the device before any pick is added.
            var viewActionPairs = _withdrawService.TransformPickForTransfer(itemLocationForItemActionViews, Request.GetDeviceId()).ToArray();
            foreach (var viewActionPair in viewActionPairs)
            {
                foreach (var pickForTransfer in viewActionPair.Entities)
                {
                    var result = _withdrawValidationService.ValidateBeforeAdd(Request.GetDeviceId(), pickForTransfer, viewActionPair.ItemAction);

                    if (result.IsCritical)
                    {
                        throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest)
                        {
                            Content = new StringContent(result.ToString())
                        });
                    }
                }

            }


            // ToArray forces the returned sequence to be fully enumerated. Its contents are
            // discarded, and the response echoes the posted views rather than the service's
            // output.
            _withdrawService
                .AddManyPickForTransfer(viewActionPairs).ToArray();




            return itemLocationForItemActionViews.AsQueryable();

        }

        [EnableQuery]
        [HttpPost]
        public IQueryable<ItemLocationForItemActionView> PickForServiceMany([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            var itemLocationForItemActionViews = ((IEnumerable<ItemLocationForItemActionView>)
                parameters[PostManyParameterName]).ToArray();


            var viewActionPairs = _withdrawService.TransformPickForService(itemLocationForItemActionViews, Request.GetDeviceId()).ToArray();
            foreach (var viewActionPair in viewActionPairs)
            {
                foreach (var pickForService in viewActionPair.Entities)
                {
                    var result = _withdrawValidationService.ValidateBeforeAdd(Request.GetDeviceId(), pickForService, viewActionPair.ItemAction);

                    if (result.IsCritical)
                    {
                        throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest)
                        {
                            Content = new StringContent(result.ToString())
                        });
                    }
                }

            }

            // Enumerated with ToArray and then discarded, and the posted views are returned as the
            // result.
            _withdrawService
                .AddManyPickForService(viewActionPairs, Request.GetDeviceId()).ToArray();


            return itemLocationForItemActionViews.AsQueryable();

        }


        /// <summary>
        /// Cancels posted quantities. It shares CancelManyTransform with CancelManyForTransfer and
        /// differs only in passing false as the last AddMany argument. It answers 200 with no body.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CancelMany([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            var itemViewEntities = ((IEnumerable<ItemActionQuantityView>)
                parameters[ItemActionsParameterName]).ToArray();

            var itemActionCancelPairs = CancelManyTransform(itemViewEntities);


            // AsQueryable only wraps the returned sequence and does not enumerate it. Its result
            // is discarded.
            _cancelService.AddMany(itemActionCancelPairs, Request.GetDeviceId(), false).AsQueryable();


            return Ok();
        }

        /// <summary>
        /// Transfer variant of CancelMany: identical except that AddMany receives true.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CancelManyForTransfer([FromBody]ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            var itemViewEntities = ((IEnumerable<ItemActionQuantityView>)
                parameters[ItemActionsParameterName]).ToArray();

            var itemActionCancelPairs = CancelManyTransform(itemViewEntities);

            _cancelService.AddMany(itemActionCancelPairs, Request.GetDeviceId(), true).AsQueryable();


            return Ok();
        }

        /// <summary>
        /// Turns cancel views into action–cancel pairs and validates every cancel in them, throwing
        /// 400 with the validation text on the first critical result. Pairs are returned only when
        /// all passed, so both cancel actions add nothing from a rejected batch.
        /// </summary>
        private ActionCancelPair[] CancelManyTransform(ItemActionQuantityView[] entityViews)
        {
            var itemActionCancelPairs = _cancelService.Transform(entityViews, Request.GetDeviceId()).ToArray();

            foreach (var itemActionReceivePair in itemActionCancelPairs)
            {
                foreach (var cancel in itemActionReceivePair.Entities)
                {
                    var result = _cancelValidationService.ValidateBeforeAdd(cancel, itemActionReceivePair.ItemAction);

                    if (result.IsCritical)
                    {
                        throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest)
                        {
                            Content = new StringContent(result.ToString())
                        });
                    }
                }

            }

            return itemActionCancelPairs;
        }

        
    }
}
