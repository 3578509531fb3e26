/*
 * Maintains the lines of transfer lists and keeps their quantities consistent across lines of the
 * same list and item. Add and Update set missing picked and restocked quantities to zero, raise
 * the main line's requested quantity (the line without a Rule) to cover picked plus cancelled, and
 * queue a delayed notification task. They delete the main line once restocked quantities (on add,
 * plus cancelled) reach its requested quantity. Sync calls group the lines of a non-serialized
 * item; other calls act only on the line given.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class TransferListItemService :
        AdministrationStockEntityService<TransferListItem, DailyUseItemAction>, ITransferListItemService
    {
        private readonly ITasksService _tasksService;
        /// <summary>
        /// Used only to learn whether a line's item is serialized, which decides whether sibling
        /// lines are grouped.
        /// </summary>
        private readonly IItemRepository _itemRepository;

        public TransferListItemService(
            ITransferListItemRepository repository,
            IItemRepository itemRepository,
            ITasksService tasksService,
            ObjectCopier copier) : base(repository, copier)
        {
            _itemRepository = itemRepository;
            _tasksService = tasksService;
        }

        /// <summary>
        /// Without sync, the given line is both the main line and the only line. With sync and a
        /// non-serialized item, all stored lines of that list and item are loaded, and the main one
        /// is the line without a Rule; Single throws if there is none or more than one. An item
        /// that is not found reads as false, so it counts as non-serialized.
        /// </summary>
        private (TransferListItem Main, TransferListItem[] All) GetAllItems(TransferListItem item, bool isFromSync = false)
        {
            var itemMain = item;
            var allItems = new[] { item };

            if (isFromSync)
            {
                var isSerialized = _itemRepository.Get().Where(x => x.Id == item.ItemId).Select(x => x.IsSerialized).SingleOrDefault();
                if (!isSerialized)
                {
                    allItems = Repository.Get().Where(x => x.TransferListId == item.TransferListId && x.ItemId == item.ItemId).ToArray();
                    itemMain = allItems.Single(x => !x.Rule.HasValue);
                }
            }
            return (itemMain, allItems);
        }

        /// <summary>
        /// Keeps the main line's requested quantity at least the picked plus cancelled total and
        /// writes only when it must rise. Example: requested 5, picked 4 and cancelled 3 give a sum
        /// of 7, so 7 is stored; with requested 9, nothing is written and true is returned.
        /// </summary>
        private bool UpdateRequestedQuantity(TransferListItem itemMain, TransferListItem[] listItems)
        {
            var sum = listItems.Sum(x => x.PickedQuantity ?? 0) + listItems.Sum(x => x.CancelledQuantity ?? 0);
            if (itemMain.RequestedQuantity - sum < 0)
            {
                itemMain.RequestedQuantity = sum;
                return Repository.Update(itemMain, itemMain.Id);
            }
            return true;
        }

        public void Add(TransferListItem item, string scriptId, bool isFromSync)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }
            item.DateCreated = DateTimeOffset.UtcNow;

            var allItems = GetAllItems(item, isFromSync);
            var itemMain = allItems.Main;

            // Update(item) sets null picked and restocked quantities to zero before the insert.
            base.Add(Update(item));
            // The sibling query ran before the add, so the new line is appended to be counted
            // unless it is already among the lines.
            var listItems = allItems.All.Any(x => x.Id == item.Id) ? allItems.All : allItems.All.Concat(new[] { item }).ToArray();
            UpdateRequestedQuantity(itemMain, listItems);

            // A new line has no previous requested quantity, so SendNotification always queues or
            // postpones the task here.
            if (item.RequestedQuantity > 0)
            {
                SendNotification(item, null, scriptId);
            }

            if (isFromSync)
            {
                var quantity = itemMain.RequestedQuantity;
                // Sum over int? skips nulls. The lines include the new one, counted once.
                var updated = listItems.Sum(x => x.RestockedQuantity) + listItems.Sum(x => x.CancelledQuantity);

                // Example: requested 6 against restocked 4 and cancelled 2 gives 6, so the main
                // line is deleted, and through Delete its sibling lines are deleted too.
                if (quantity <= updated)
                {
                    Delete(itemMain.Id);
                }
            }
        }

        public override void Add(TransferListItem item)
        {
            Add(item, null, false);
        }

        public bool Update(TransferListItem item, string id, string scriptId, bool isFromSync, string[] properties)
        {
            var allItems = GetAllItems(item, isFromSync);
            var itemMain = allItems.Main;

            // Read before anything is written, so SendNotification can compare the new value
            // against it.
            var requestedQuantityOld = Repository.Get(itemMain.Id).RequestedQuantity;

            // The && short-circuits: when the base update fails, the requested quantity is not
            // adjusted and false is returned without notifying.
            var isUpdated = base.Update(Update(item), id, properties) && UpdateRequestedQuantity(itemMain, allItems.All);
            if (!isUpdated)
            {
                return isUpdated;
            }

            SendNotification(itemMain, requestedQuantityOld, scriptId);

            var quantity = itemMain.RequestedQuantity;
            // Only restocked quantities count here, unlike Add. Example: requested 3 against
            // restocked 1 and 2 deletes the main line and returns the result of that delete.
            var all = allItems.All.Sum(x => x.RestockedQuantity);

            if (quantity <= all)
            {
                return Delete(itemMain.Id);
            }

            return isUpdated;
        }

        public override bool Update(TransferListItem item, string id)
        {
            return Update(item, id, null, false, null);
        }

        /// <summary>
        /// Changes and returns the same instance, so it can wrap the argument of base.Add and
        /// base.Update; the cancelled quantity is left as it is.
        /// </summary>
        public TransferListItem Update(TransferListItem item)
        {
            item.RestockedQuantity = item.RestockedQuantity ?? 0;
            item.PickedQuantity = item.PickedQuantity ?? 0;
            return item;
        }

        /// <summary>
        /// Sets the requested quantity on the passed line without saving it, treating the
        /// mass-update value as the still-open amount on top of what the lines already picked or
        /// cancelled. Example: value 10 with lines that picked 2 and cancelled 1 gives 13. A null
        /// value leaves the line unchanged.
        /// </summary>
        public void UpdateFromMassUpdate(TransferListItem item, Contracts.Administration.Views.TransferListItemMassUpdate massUpdate)
        {
            var allItems = Repository.Get().Where(x => x.TransferListId == item.TransferListId && x.ItemId == item.ItemId).ToArray();
            if (massUpdate.RequestedQuantity.HasValue)
            {
                item.RequestedQuantity = massUpdate.RequestedQuantity.Value + allItems.Sum(x => (x.PickedQuantity ?? 0) + (x.CancelledQuantity ?? 0));
            }
        }

        public override bool Delete(string id)
        {
            // One join returns the line's list, item and Rule together with the item's
            // serialization flag; if either the line or its item is absent, deleted is null.
            var deleted =
                Repository.Get().Where(x => x.Id == id).Join(_itemRepository.Get(), list => list.ItemId, item => item.Id,
                    (list, item) =>
                        new {list.TransferListId, list.ItemId, list.Rule, item.IsSerialized}).SingleOrDefault();

            // A main line of a non-serialized item takes its sibling lines of the same list and
            // item with it. Rule lines and lines of serialized items delete only themselves.
            if (deleted != null && !deleted.Rule.HasValue && !deleted.IsSerialized)
            {
                foreach (var item in Repository.Get().Where(x => x.Id != id && x.TransferListId == deleted.TransferListId && x.ItemId == deleted.ItemId).ToArray())
                {
                    base.Delete(item.Id);
                }
                return base.Delete(id);
            }

            // Nothing matched, so success is reported without deleting.
            if (deleted == null)
            {
                return true;
            }

            return base.Delete(id);
        }

        public override TransferListItem CreateNewFromDailyUseEntity(DailyUseItemAction dailyUseEntity, string[] properties)
        {
            var result = base.CreateNewFromDailyUseEntity(dailyUseEntity, properties);

            result.TransferListId = dailyUseEntity.ItemActionListId;
            result.RequestedQuantity = dailyUseEntity.TotalQuantity;
            result.PickedQuantity = dailyUseEntity.AvailableQuantity;
            result.CancelledQuantity = dailyUseEntity.NotReceivedQuantity;

            return result;
        }

        private void SendNotification(TransferListItem transferListItem, int? requestedQuantityOld, string scriptId)
        {
            // With an old value, a notification goes out only when the requested quantity rose; a
            // null old value, as from Add, always proceeds.
            if (requestedQuantityOld.HasValue)
            {
                var requestedQuantity = transferListItem.RequestedQuantity;
                var requestedQuantityOldValue = requestedQuantityOld.Value;

                if (requestedQuantity <= requestedQuantityOldValue)
                {
                    return;
                }
            }

            var parameter = CreateParameter(transferListItem.TransferListId, scriptId);
            var customerId = Thread.CurrentPrincipal.GetCustomerId();

            // Finds a still-New notification task for this customer with the same list and script
            // parameter, so repeated changes share one task.
            var task =
                _tasksService.Get().Where(
                    x =>
                        x.Name == RunnableTasks.GenerateTransferListItemNotification.ToString() &&
                        x.Parameter == parameter && x.CustomerId == customerId && x.Status == TaskStatus.New)
                        .FirstOrDefault();

            var dueDateTime = DateTimeOffset.UtcNow.AddSeconds(300);

            // A new task is created when none matches, or when the current time is no earlier than
            // 15 seconds before the match's Created stamp. Otherwise the match is reset to the new
            // due time, 300 seconds from now.
            if (task == null || DateTimeOffset.Now >= task.Created.AddSeconds(-15))
            {
                _tasksService.CreateTask(new TaskEntry
                {
                    Name = RunnableTasks.GenerateTransferListItemNotification.ToString(),
                    Parameter = parameter,
                    UserName = Thread.CurrentPrincipal.GetUserName(),
                    CustomerId = customerId
                }, dueDateTime);
            }
            else
            {
                _tasksService.Reset(task.Id, dueDateTime);
            }
        }

        /// <summary>
        /// Example: list "L1" with script "S2" gives "L1#S2"; a null or empty script gives "L1".
        /// </summary>
        private string CreateParameter(string transferListId, string scriptId)
        {
            if (string.IsNullOrEmpty(scriptId))
            {
                return transferListId;
            }
            return $"{transferListId}#{scriptId}";
        }

        public override void HandleDailyUseEntity(DailyUseItemAction dailyUseEntity, string[] properties)
        {
            // The three quantity columns are always added to the written properties, so the mapped
            // totals reach the stored line.
            properties = properties.Concat(new[]
            {
                nameof(TransferListItem.RequestedQuantity),
                nameof(TransferListItem.PickedQuantity),
                nameof(TransferListItem.CancelledQuantity)
            }).ToArray();

            var existing = GetExistingFromDailyUseEntity(dailyUseEntity);

            // Daily use never lowers the requested quantity: an existing 8 against a total of 5
            // raises the total to 8 before mapping. With no existing line, the lifted comparison
            // is false.
            if (existing?.RequestedQuantity > dailyUseEntity.TotalQuantity)
            {
                dailyUseEntity.TotalQuantity = existing.RequestedQuantity;
            }

            var entity = CreateNewFromDailyUseEntity(dailyUseEntity, properties);

            // A deleted record removes an existing line. An existing line is updated only when
            // ShouldUpdateExistingFromDailyUseEntity agrees, and a new non-deleted record is
            // added. A deleted record with no line does nothing. Both writes run in sync mode.
            if (existing != null && dailyUseEntity.IsDeleted)
            {
                Delete(existing.Id);
            }
            else if (existing != null)
            {
                if (ShouldUpdateExistingFromDailyUseEntity(existing, dailyUseEntity))
                {
                    entity.Version = null;
                    Update(entity, existing.Id, null, true, properties);
                }
            }
            else if (!dailyUseEntity.IsDeleted)
            {
                Add(entity, null, true);
            }
        }
    }
}
