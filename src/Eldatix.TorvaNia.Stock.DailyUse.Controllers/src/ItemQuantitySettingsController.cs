/*
 * Exposes OData actions for daily-use item location assignments (stock settings) on the calling
 * device: deleting them, querying them, building withdraw lists, recording withdraws and moving
 * settings to another location. Deletes resolve a key through GetDeleteMethod, which returns a
 * deferred delegate or null so callers can tell "not found" apart from a failed delete. Batch
 * actions (DeleteAllForItem, DeleteMany, WithdrawFromList) check every entry before acting on any
 * of them, or roll back on the first failure. Most write actions first require the
 * WriteStockSetting privilege through ThrowIfAuthorizationRequired.
 */
using System;
using System.Net;
using System.Transactions;
using System.Web.Http;
using System.Web.Http.Results;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock;
using IsolationLevel = System.Transactions.IsolationLevel;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemQuantitySettingsController : DailyUseEntityController<DailyUseItemLocationAssignment, ItemLocationAssignment, ItemLocationAssignmentView>
    {
        /// <summary>
        /// Keys read from the ODataActionParameters dictionaries in the actions below; renaming one
        /// changes which body field an action reads.
        /// </summary>
        internal const string ItemIdParameterName = "itemId";
        internal const string AssignmentIdParameterName = "assignmentId";
        internal const string LocationIdParameterName = "locationId";
        internal const string RuleParameterName = "rule";
        internal const string FromSettingsParameterName = "fromSettings";
        internal const string ToSettingsParameterName = "toSettings";
        internal const string PostManyParameterName = "entities";
        internal const string MoveSettingsParameterName = "params";
        internal const string DataContextParameterName = "dataContext";
        internal const string TransactionIdParameterName = "transactionId";

        private readonly IReadOnlySettingsService _settingsService;
        private readonly IWithdrawService _withdrawService;
        private readonly IWithdrawValidationService _withdrawValidationService;
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IDailyUseItemLocationAssignmentValidationService _itemLocationAssignmentValidationService;
        private readonly IVendingTransactionService _vendingTransactionService;

        /// <summary>
        /// Gives the base controller the same WriteStockSetting privilege code that the actions
        /// here pass to ThrowIfAuthorizationRequired.
        /// </summary>
        protected override string UpdateActionPermissionCheck
        {
            get { return PrivilegeCode.WriteStockSetting.ToString(); }
        }

        /// <summary>
        /// The same validationService instance goes to the base constructor and into
        /// _itemLocationAssignmentValidationService, so ValidationService and that field refer to
        /// one object.
        /// </summary>
        public ItemQuantitySettingsController(
            IDailyUseItemLocationAssignmentService entityService,
            IItemLocationAssignmentService assignmentService,
            IDailyUseItemLocationAssignmentValidationService validationService,
            IReadOnlySettingsService settingsService,
            IWithdrawService withdrawService,
            IWithdrawValidationService withdrawValidationService,
            IVendingTransactionService vendingTransactionService,
            IDailyUseItemDeviceAssignmentService deviceAssignmentService)
            : base(entityService, validationService, assignmentService)
        {
            _settingsService = settingsService;
            _withdrawService = withdrawService;
            _withdrawValidationService = withdrawValidationService;
            _itemLocationAssignmentValidationService = validationService;
            _vendingTransactionService = vendingTransactionService;
            _deviceAssignmentService = deviceAssignmentService;
        }

        [HttpDelete]
        public override IHttpActionResult Delete([FromODataUri] string key)
        {
            // Authorization runs before the key lookup, so an unauthorized caller fails before
            // anything is learned about the key.
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.WriteStockSetting.ToString(), "ItemLocationAssignment");
            
            // Null means the key matched neither the base entities nor this device's views, which
            // gives a 404.
            var action = GetDeleteMethod(key);
            if (action == null)
            {
                return NotFound();
            }

            return action();
        }

        [HttpPost]
        public IHttpActionResult DeleteAllForItem([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.WriteStockSetting.ToString(), "ItemLocationAssignment");
            
            // The indexer throws if "itemId" is absent, and ToString throws if its value is null,
            // so this action requires the parameter.
            var itemId = parameters[ItemIdParameterName].ToString();

            var options = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted,
                Timeout = TransactionManager.DefaultTimeout
            };

            var deviceId = Request.GetDeviceId();

            // The whole batch runs inside the execution strategy's Execute delegate, and the
            // transaction scope is created inside that delegate.
            return new SuspendableSqlAzureExecutionStrategy().Execute(() =>
            {
                // Required joins an ambient transaction if one exists; ReadCommitted with the
                // default timeout applies to a newly created scope.
                using (var transaction = new TransactionScope(TransactionScopeOption.Required, options))
                {
                    // The query is deferred and is enumerated by the foreach below. It keeps only
                    // views for this item whose location's storage device is the requesting
                    // device.
                    var ilasToDelete =
                        Service.GetEntitiesIncludedViews(Request.GetDeviceId())
                            .Where(
                                view =>
                                    view.ItemId == itemId && view.Location.StorageDevice.DeviceId == deviceId);

                    foreach (var ila in ilasToDelete)
                    {
                        var action = GetDeleteMethod(ila.Id);
                        // Returning here leaves the scope uncompleted, so disposing it rolls back
                        // the deletions already made in this loop.
                        if (action == null)
                        {
                            return NotFound();
                        }

                        var result = action();

                        // A result counts as a failure if it is a BadRequest message, a NotFound,
                        // or any status code of 400 or above, such as the 500 that GetDeleteMethod
                        // returns when Service.Delete reports false. For example, if the second of
                        // two assignments fails validation, its BadRequest is returned and the
                        // first deletion is rolled back.
                        var statusCodeResult = result as StatusCodeResult;
                        if (result is BadRequestErrorMessageResult || result is NotFoundResult ||
                            (statusCodeResult != null && (int)statusCodeResult.StatusCode >= 400))
                        {
                            return result;
                        }
                    }

                    // Complete is called only after every assignment has been deleted without a
                    // failure result.
                    transaction.Complete();

                    return StatusCode(HttpStatusCode.NoContent);
                }
            });
        }

        /// <summary>
        /// Checks the base entity set first; a key found there is deleted through the base
        /// ValidateAndDelete. Otherwise it looks in this device's views and returns a delegate that
        /// validates for the device (a critical result gives 400), deletes (false gives 500) and
        /// otherwise returns 204. A key present in both sets always takes the first path.
        /// </summary>
        private Func<IHttpActionResult> GetDeleteMethod(string key)
        {
            if (Service.Get().FirstOrDefault(existing => existing.Id == key) != null)
            {
                return () => ValidateAndDelete(key);
            }

            if (Service.GetEntitiesViews(Request.GetDeviceId()).FirstOrDefault(existing => existing.Id == key) != null)
            {
                return () =>
                {
                    var validationResult = _itemLocationAssignmentValidationService.ValidateBeforeDelete(Request.GetDeviceId(), key);

                    if (validationResult.IsCritical)
                    {
                        return BadRequest(validationResult.ToString());
                    }

                    if (!Service.Delete(key))
                    {
                        return StatusCode(HttpStatusCode.InternalServerError);
                    }

                    return StatusCode(HttpStatusCode.NoContent);
                };
            }

            return null;
        }

        [EnableQuery]
        [HttpPost]
        public IHttpActionResult ItemLocationAssignmentViews([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Both filters are optional: a missing key or a null value passes null to the service.
            var itemId = parameters.ContainsKey(ItemIdParameterName) && parameters[ItemIdParameterName] != null ? parameters[ItemIdParameterName].ToString() : null;
            var locationId = parameters.ContainsKey(LocationIdParameterName) && parameters[LocationIdParameterName] != null ? parameters[LocationIdParameterName].ToString() : null;

            LocationAssignmentRule? rule = null;

            // The rule is applied only when it is a string that Enum.TryParse accepts. A
            // non-string or unparseable value leaves rule null rather than producing a 400.
            // TryParse is case-sensitive here and also accepts numeric text such as "1".
            if (parameters.ContainsKey(RuleParameterName))
            {
                var ruleString = parameters[RuleParameterName] as string;

                if (ruleString != null)
                {
                    LocationAssignmentRule tempRule;
                    if (Enum.TryParse(ruleString, out tempRule))
                    {
                        rule = tempRule;
                    }
                }
            }

            // Item-level "Get" authorization is checked only when an itemId is supplied.
            if (!String.IsNullOrWhiteSpace(itemId))
            {
                Request.ThrowIfAuthorizationRequired("Get", "Item", itemId);
            }

            // Service must be an IDailyUseItemLocationAssignmentService; otherwise this cast
            // throws InvalidCastException.
            var locationAssignments = ((IDailyUseItemLocationAssignmentService) Service).GetItemAssignmentViews(Request.GetDeviceId(), itemId, locationId, rule);

            return Ok(locationAssignments);
        }

        [EnableQuery]
        [HttpPost]
        public IHttpActionResult CreateItemWithdrawList([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.WriteStockSetting.ToString(), "ItemLocationAssignment");
            
            var itemId = parameters[ItemIdParameterName].ToString();

            var itemLocationForWithdrawLists = ((IDailyUseItemLocationAssignmentService)Service).GetItemWithdrawList(Request.GetDeviceId(), itemId);

            // Each call generates a new GUID string as TransactionId and returns it with the list;
            // nothing in this controller stores it.
            return Ok(new LocationsListView<ItemLocationForWithdrawListView>
            {
                ItemLocations = itemLocationForWithdrawLists,
                TransactionId = Guid.NewGuid().ToString()
            });
        }

        [EnableQuery]
        [HttpPost]
        public IHttpActionResult CreateLocationWithdrawList([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.WriteStockSetting.ToString(), "ItemLocationAssignment");
            
            var locationId = parameters[LocationIdParameterName].ToString();

            var itemLocationForWithdrawLists = ((IDailyUseItemLocationAssignmentService)Service).GetLocationWithdrawList(Request.GetDeviceId(), locationId);

            return Ok(new LocationsListView<ItemLocationForWithdrawListView>
            {
                ItemLocations = itemLocationForWithdrawLists,
                TransactionId = Guid.NewGuid().ToString()
            });
        }

        [EnableQuery]
        [HttpPost]
        public IHttpActionResult CreateSettingWithdrawList([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.WriteStockSetting.ToString(), "ItemLocationAssignment");
            
            var assignmentId = parameters[AssignmentIdParameterName].ToString();

            var itemLocationForWithdrawLists = ((IDailyUseItemLocationAssignmentService)Service).GetSettingWithdrawList(Request.GetDeviceId(), assignmentId);

            // The single setting is wrapped in a one-element array, so the response has the same
            // shape as the item and location withdraw lists.
            return Ok(new LocationsListView<ItemLocationForWithdrawListView>
            {
                ItemLocations = new[] { itemLocationForWithdrawLists },
                TransactionId = Guid.NewGuid().ToString()
            });
        }

        [HttpPost]
        public IHttpActionResult WithdrawFromList([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            
            // "entities" is required and must be a WithdrawItem sequence; it is copied to an array
            // once so both paths can read it.
            var withdrawItems = ((IEnumerable<WithdrawItem>) parameters[PostManyParameterName]).ToArray();

            string transactionId = null;
            
            if (parameters.ContainsKey(TransactionIdParameterName))
            {
                // A transactionId that is not a string throws InvalidCastException at this cast.
                transactionId = (string) parameters[TransactionIdParameterName];
            }

            // The vending path is taken only when both transactionId and a non-null dataContext
            // are supplied; otherwise the withdraws go through ordinary validation below.
            if (transactionId != null && parameters.ContainsKey(DataContextParameterName) && parameters[DataContextParameterName] != null)
            {
                var vendingTransactions = ((IEnumerable<VendingTransaction>) parameters[DataContextParameterName]).ToArray();

                // Single() requires exactly one withdraw item; zero or several throw
                // InvalidOperationException. This path skips _withdrawValidationService and
                // returns whatever ConsumeTransactions produces.
                var withdraws = withdrawItems.Select(withdrawItem => new Withdraw
                {
                    ItemId = withdrawItem.ItemId,
                    StockLocationId = withdrawItem.LocationId,
                    LocationRule = withdrawItem.LocationRule,
                    Quantity = withdrawItem.Quantity,
                    DeviceId = Request.GetDeviceId(),
                    SerialNumbers = withdrawItem.SerialNumbers
                });

                var transactions = _vendingTransactionService.ConsumeTransactions(transactionId, withdraws.Single(), vendingTransactions);

                return Ok(transactions);
            }

            // Every withdraw is validated before any is added, so one critical result stops all of
            // them. For example, with three items where the third is critical, the response is 400
            // and none is written. transactionId may be null on this path.
            var validatedWithdraws = new List<Withdraw>();

            foreach (var withdrawItem in withdrawItems)
            {
                var withdraw = new Withdraw
                {
                    ItemId = withdrawItem.ItemId,
                    StockLocationId = withdrawItem.LocationId,
                    LocationRule = withdrawItem.LocationRule,
                    Quantity = withdrawItem.Quantity,
                    DeviceId = Request.GetDeviceId(),
                    SerialNumbers = withdrawItem.SerialNumbers
                };

                var withdrawValidationResult = _withdrawValidationService.ValidateBeforeAdd(Request.GetDeviceId(), withdraw);

                if (withdrawValidationResult.IsCritical)
                {
                    return BadRequest(withdrawValidationResult.ToString());
                }

                validatedWithdraws.Add(withdraw);
            }

            foreach (var validatedWithdraw in validatedWithdraws)
            {
                _withdrawService.AddWithdraw(validatedWithdraw, transactionId);
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult DeleteMany([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.WriteStockSetting.ToString(), "ItemLocationAssignment");
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Every id is validated first and nothing is deleted unless all pass. The deletes are
            // not wrapped in a transaction scope, and the boolean from Service.Delete is not
            // inspected, so the response is 204 once validation has passed.
            var deleteManyParameters = ((IEnumerable<string>)parameters[PostManyParameterName]).ToArray();

            foreach (var id in deleteManyParameters)
            {
                var validationResult = ((IDailyUseItemLocationAssignmentValidationService)ValidationService).ValidateBeforeDelete(Request.GetDeviceId(), id);

                if (validationResult.IsCritical)
                {
                    return BadRequest(validationResult.ToString());
                }
            }

            foreach (var id in deleteManyParameters)
            {
                Service.Delete(id);
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult MoveSettings([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.WriteStockSetting.ToString(), "ItemLocationAssignment");
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The "params" value must be a MoveSettingsInfo, or this cast throws.
            var moveSettingsInfo = (MoveSettingsInfo)parameters[MoveSettingsParameterName];

            // First() throws InvalidOperationException when the assignment id is not among this
            // device's views, so an unknown id does not produce a 404.
            var fromAssignment = Service.GetEntitiesIncludedViews(Request.GetDeviceId()).Where(a => a.Id == moveSettingsInfo.AssignmentId).First();

            // This is the item's total quantity at the target location, captured before the move
            // so the placement event gets the pre-move amount. For example, two target assignments
            // holding 3 and 4 give 7, and none give 0 because Sum of an empty sequence is 0.
            var quantityBeforeTransaction =
                Service.GetEntitiesViews(Request.GetDeviceId()).Where(x => x.LocationId == moveSettingsInfo.LocationId && x.ItemId == fromAssignment.ItemId).Sum(x => x.Quantity);

            var validationResult = ((IDailyUseItemLocationAssignmentValidationService)ValidationService).ValidateBeforeMove(Request.GetDeviceId(), moveSettingsInfo.AssignmentId, fromAssignment.ItemId, 
                moveSettingsInfo.LocationId, moveSettingsInfo.LocationRule, moveSettingsInfo.SerialNumbers);
            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult.ToString());
            }

            ((IDailyUseItemLocationAssignmentService)Service).MoveAssignments(Request.GetDeviceId(), fromAssignment, moveSettingsInfo.LocationId, moveSettingsInfo.Quantity, moveSettingsInfo.LotNumber, moveSettingsInfo.SerialNumbers);
            // Runs after MoveAssignments, so the lookup inside AddPlacementEvent sees the
            // assignment the move produced at the target location.
            AddPlacementEvent(Request.GetDeviceId(), moveSettingsInfo.LocationId, fromAssignment.ItemId, fromAssignment.Rule, quantityBeforeTransaction, moveSettingsInfo.SerialNumbers);

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Finds the item's assignment at the given location, pairs it with the item's device
        /// assignment, and passes both to the service together with the pre-move quantity and the
        /// serial numbers.
        /// </summary>
        private void AddPlacementEvent(string deviceId, string stockLocationId, string itemId, LocationAssignmentRule locationRule, int quantityBeforeTransaction, IEnumerable<string> serialNumbers)
        {
            var assignments = Service.GetEntitiesIncludedViews(deviceId)
                .Where(view => view.LocationId == stockLocationId && view.ItemId == itemId).ToArray();

            // A single assignment is used whatever its rule. With several, the first whose rule
            // matches is taken; with none or no match, assignment is null and the method throws.
            var assignment = assignments.Length == 1 ? assignments[0] : assignments.FirstOrDefault(x => x.Rule == locationRule);
            if (assignment == null)
            {
                throw new Exception(string.Format("ItemLocationAssignment not found for itemId:'{0}'/locationId:'{1}' (rule:'{2}')", itemId, stockLocationId, locationRule));
            }

            // Single() requires exactly one item-device assignment for this item on the device;
            // zero or several throw InvalidOperationException.
            var itemDeviceAssignmentView = _deviceAssignmentService.GetEntitiesIncludedViews(deviceId).Single(v => v.ItemId == itemId);
            ((IDailyUseItemLocationAssignmentService)Service).AddPlacementEvent(assignment, itemDeviceAssignmentView, quantityBeforeTransaction, serialNumbers);
        }
    }
}
