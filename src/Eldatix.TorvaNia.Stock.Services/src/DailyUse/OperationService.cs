/*
 * Builds stock transaction records for one item-location assignment, hands each to its own
 * service, then writes a matching event to the daily-use log. Pick, return, restock and withdraw
 * follow the same order: copy a template onto a new object, overwrite item, quantity, device,
 * location, rule and user from the assignment and the thread's principal, save, and then log.
 * Inventory works differently: it asks the inventory service to open a cycle inventory and records
 * the counted quantity against it. Subclasses reach the injected services through protected fields
 * and call these protected methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Base for daily-use operations. Each Create method copies a caller-supplied template and
    /// stamps item, device, location, rule and current user from the assignment. It then records
    /// the result through the matching service and writes an audit log entry.
    /// </summary>
    public abstract class OperationService
    {
        /// <summary>
        /// One service per transaction kind. Each is used by the matching Create method.
        /// </summary>
        protected readonly IPickService _pickService;
        protected readonly IReturnService _returnService;
        protected readonly IRestockService _restockService;
        protected readonly IWithdrawService _withdrawService;
        
        /// <summary>
        /// Used only by CreateInventory, which opens the cycle inventory that the counted quantity
        /// is recorded against.
        /// </summary>
        protected readonly IInventoryService _inventoryService;
        /// <summary>
        /// Stores the counted-quantity rows that CreateInventory builds.
        /// </summary>
        protected readonly IDailyUseInventoryItemAssignmentService _inventoryItemAssignmentService;
        /// <summary>
        /// Copies a template's properties onto a fresh object, so the caller's template is never
        /// overwritten by the assignment values.
        /// </summary>
        protected readonly ObjectCopier _objectCopier;

        /// <summary>
        /// Arguments are stored without null checks, so a missing service only fails when a method
        /// that uses it is called.
        /// </summary>
        public OperationService(
            IPickService pickService,
            IReturnService returnService,
            IRestockService restockService,
            IWithdrawService withdrawService,
            
            IInventoryService inventoryService,
            IDailyUseInventoryItemAssignmentService inventoryItemAssignmentService,
            ObjectCopier objectCopier)
        {
            _pickService = pickService;
            _returnService = returnService;
            _restockService = restockService;
            _withdrawService = withdrawService;
            _inventoryService = inventoryService;
            _inventoryItemAssignmentService = inventoryItemAssignmentService;
            _objectCopier = objectCopier;
        }

        /// <summary>
        /// Records a counted quantity equal to the expected quantity adjusted by quantityChange,
        /// under the current user.
        /// </summary>
        protected InventoryItemAssignment CreateInventory(
            string transactionId,
            Contracts.DailyUse.Views.ItemLocationAssignmentView assignment,
            int quantityChange,
            string reason)
        {
            // Creates a cycle inventory for this one assignment. Single throws unless exactly one
            // inventory comes back.
            var inventory = _inventoryService.Create(
                new[] {assignment.Id},
                assignment.Location.StorageDevice.DeviceId,
                Thread.CurrentPrincipal.GetUserName(),
                InventoryType.Cycle).Single();

            // RealQuantity is clamped at zero. With an expected quantity of 3, a change of -5
            // gives 0 rather than -2, and a change of +2 gives 5. The assignment id comes from the
            // returned inventory, not from the view.
            var inventoryItemAssignment = new InventoryItemAssignment
            {
                InventoryId = inventory.Id,
                ItemLocationAssignmentId = inventory.ItemLocationAssignmentId,
                RealQuantity = Math.Max(0, inventory.ExpectedQuantity + quantityChange),
                Reason = reason
            };

            // Saved under the caller's transaction id before logging, so no log entry is written
            // if Add throws.
            _inventoryItemAssignmentService.Add(inventoryItemAssignment, transactionId);
            
            // The customer comes from the inventory and falls back to its type's default when
            // absent. The user name is the one stored on the inventory.
            StockEventSource.DailyUseInstanceLog.VendingInventoryCreated(
                inventory.CustomerId.GetValueOrDefault(),
                assignment.Item?.ToString(),
                assignment.Location?.ToString(),
                quantityChange,
                reason,
                inventory.UserName);
            
            return inventoryItemAssignment;
        }
        
        protected IReadOnlyCollection<Pick> CreatePick(string transactionId, Pick masterPick, Contracts.DailyUse.Views.ItemLocationAssignmentView assignment, int quantity)
        {
            // Pick that belongs to no pick list.
            return CreatePick(transactionId, null, masterPick, assignment, quantity);
        }

        /// <summary>
        /// pickListId is assigned after the copy, so a list id carried by the template is always
        /// replaced, even by null from the shorter overload.
        /// </summary>
        protected IReadOnlyCollection<Pick> CreatePick(string transactionId, string pickListId, Pick masterPick, Contracts.DailyUse.Views.ItemLocationAssignmentView assignment, int quantity)
        {
            var pick = new Pick();
            // Copy the template first, because the assignments below must override its values and
            // not the other way round.
            _objectCopier.CopyProperties(masterPick, pick);

            pick.ItemId = assignment.ItemId;
            pick.Quantity = quantity;
            // The assignment's Location and its StorageDevice must be set, since they are read
            // here without null checks.
            pick.DeviceId = assignment.Location.StorageDevice.DeviceId;
            pick.StockLocationId = assignment.LocationId;
            pick.LocationRule = assignment.Rule;
            pick.UserName = Thread.CurrentPrincipal.GetUserName();
            pick.PickListId = pickListId;

            // The service returns a sequence rather than the pick built here. ToArray enumerates
            // it once, so the logging loop and the caller see the same items.
            var picks = _pickService.Add(pick, assignment.Location.StorageDevice.DeviceId, transactionId, pickListId).ToArray();
            // Writes one log entry per pick the service returns. Each entry carries the requested
            // quantity and the template pick's customer.
            foreach (var p in picks)
            {
                StockEventSource.DailyUseInstanceLog.VendingPickCreated(
                    pick.CustomerId.GetValueOrDefault(),
                    assignment.Item?.ToString(),
                    assignment.Location?.ToString(),
                    quantity,
                    pick.UserName,
                    transactionId,
                    pickListId);
            }
            
            // The caller gets the service's picks, not the locally built pick object.
            return picks;
        }

        protected Restock CreateRestock(string transactionId, Restock masterRestock, Contracts.DailyUse.Views.ItemLocationAssignmentView assignment, int quantity)
        {
            // Shares its field stamping with CreateRestockModel, so a saved restock and an unsaved
            // model carry identical values.
            var restock = CreateRestockModel(masterRestock, assignment, quantity);
            // The transaction id goes in the last position; both middle arguments are passed as
            // null.
            _restockService.Add(restock, null, null, transactionId);

            StockEventSource.DailyUseInstanceLog.VendingRestockCreated(
                restock.CustomerId.GetValueOrDefault(),
                assignment.Item?.ToString(),
                assignment.Location?.ToString(),
                quantity,
                restock.UserName,
                transactionId);

            // Returns the same instance that was passed to Add, so any changes the service made to
            // it in place reach the caller.
            return restock;
        }
        
        protected Return CreateReturn(string transactionId, Return masterReturn, Contracts.DailyUse.Views.ItemLocationAssignmentView assignment, int quantity)
        {
            var @return = new Return();
            // Copying onto a new object leaves masterReturn untouched by the overrides that
            // follow.
            _objectCopier.CopyProperties(masterReturn, @return);

            @return.ItemId = assignment.ItemId;
            @return.Quantity = quantity;
            @return.DeviceId = assignment.Location.StorageDevice.DeviceId;
            @return.StockLocationId = assignment.LocationId;
            @return.LocationRule = assignment.Rule;
            // The principal's name replaces any user name copied from the template, as in every
            // Create method here.
            @return.UserName = Thread.CurrentPrincipal.GetUserName();

            // transactionId is not passed to the return service, so here it only reaches the audit
            // log.
            _returnService.Add(@return);
            
            // Logged only after Add returns. The customer falls back to its type's default when
            // the template has none.
            StockEventSource.DailyUseInstanceLog.VendingReturnCreated(
                @return.CustomerId.GetValueOrDefault(),
                assignment.Item?.ToString(),
                assignment.Location?.ToString(),
                quantity,
                @return.UserName,
                transactionId);

            return @return;
        }

        /// <summary>
        /// Builds the restock without saving it. CreateRestock is the path that adds and logs it.
        /// </summary>
        protected Restock CreateRestockModel(Restock masterRestock, Contracts.DailyUse.Views.ItemLocationAssignmentView assignment, int quantity)
        {
            var restock = new Restock();
            // The template is copied before the assignment fields, so those fields win over any
            // template values.
            _objectCopier.CopyProperties(masterRestock, restock);

            restock.ItemId = assignment.ItemId;
            restock.Quantity = quantity;
            restock.DeviceId = assignment.Location.StorageDevice.DeviceId;
            restock.StockLocationId = assignment.LocationId;
            restock.LocationRule = assignment.Rule;
            restock.UserName = Thread.CurrentPrincipal.GetUserName();

            // Nothing is saved or logged here; the caller decides whether to pass the model to the
            // restock service.
            return restock;
        }
        
        protected Withdraw CreateWithdraw(string transactionId, Withdraw masterWithdraw, Contracts.DailyUse.Views.ItemLocationAssignmentView assignment, int quantity)
        {
            var withdraw = new Withdraw();
            // Same copy-then-override order as the other methods, leaving masterWithdraw
            // unchanged.
            _objectCopier.CopyProperties(masterWithdraw, withdraw);

            withdraw.ItemId = assignment.ItemId;
            withdraw.Quantity = quantity;
            withdraw.DeviceId = assignment.Location.StorageDevice.DeviceId;
            withdraw.StockLocationId = assignment.LocationId;
            withdraw.LocationRule = assignment.Rule;
            withdraw.UserName = Thread.CurrentPrincipal.GetUserName();

            // Unlike the return path, the withdraw service receives the transaction id together
            // with the record.
            _withdrawService.AddWithdraw(withdraw, transactionId);
            
            // Written after AddWithdraw succeeds, with the requested quantity and the principal's
            // user name.
            StockEventSource.DailyUseInstanceLog.VendingWithdrawCreated(
                withdraw.CustomerId.GetValueOrDefault(),
                assignment.Item?.ToString(),
                assignment.Location?.ToString(),
                quantity,
                withdraw.UserName,
                transactionId);

            return withdraw;
        }
    }
}
