/*
 * Validates assembly operations before they run: picking an assembly instance, and creating an
 * assembly from its component items. Picking checks that the serial number is unique within the
 * item and that a lot number is present when one is required. Creation checks that the item
 * exists, is an assembly and has component relations, then checks component quantities and whether
 * the caller can access the components. The early creation checks return on the first failure, but
 * the quantity and access problems are collected and returned together. Each failure is logged to
 * StockEventSource before its critical result is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public sealed class AssemblyValidationService : EntityValidationServiceBase, IAssemblyValidationService
    {
        private readonly IDailyUseItemRelationService _itemRelationService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IItemRepository _itemRepository;
        private readonly IAssemblyItemRelationRepository _assemblyItemRelationRepository;

        public AssemblyValidationService(IDailyUseItemRelationService itemRelationService,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            IItemRepository itemRepository,
            IAssemblyItemRelationRepository assemblyItemRelationRepository)
        {
            _itemRelationService = itemRelationService;
            _itemRepository = itemRepository;
            _assemblyItemRelationRepository = assemblyItemRelationRepository;
            _serializedItemInstanceService = serializedItemInstanceService;
        }

        public EntityValidationResult ValidateBeforePickAssembly(AssemblyQuantityModelView assemblyView)
        {
            // Uniqueness is only checked when a serial number is given. An empty serial skips
            // straight to the lot check.
            if (!string.IsNullOrEmpty(assemblyView.SerialNumber))
            {
                // Loads every serialized instance view and filters in memory. A serial is only a
                // duplicate when it appears under the same ItemId, so the same serial under
                // another item passes.
                var items = _serializedItemInstanceService.GetEntitiesViews(null);

                if (items.Any(x => x.ItemId == assemblyView.ItemId && x.SerialNumber == assemblyView.SerialNumber))
                {
                    StockEventSource.DailyUseInstanceLog.SerialNumberIsNotUnique(Operation.Add.ToString(), assemblyView.SerialNumber, assemblyView.ItemId);
                    return Critical("SerialNumberMustBeUnique");
                }
            }

            var item = _itemRepository.Get(assemblyView.ItemId);
            // A lot number is required only when the item both tracks lot numbers and is
            // serialized. A whitespace-only value counts as missing.
            if (item.HasLotNumbersTracking && item.IsSerialized && string.IsNullOrWhiteSpace(assemblyView.LotNumber))
            {
                StockEventSource.DailyUseInstanceLog.LotNumberMissingInSerialInstance(
                    Thread.CurrentPrincipal.GetCustomerId(), Operation.Add.ToString(), assemblyView.SerialNumber, assemblyView.ItemId);

                return Critical("LotNumberMissing");
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeCreate(string itemId, AuthenticationInfo authentication)
        {
            var item = _itemRepository.Get(itemId);

            if (item == null)
            {
                StockEventSource.DailyUseInstanceLog.ItemDoesNotExist(itemId);
                return Critical("ItemDoesNotExist");
            }

            if (!item.IsAssembly)
            {
                StockEventSource.DailyUseInstanceLog.ItemIsNotAssembly(Operation.Add, item);
                return Critical("ItemIsNotAssembly");
            }

            // All relations are loaded and filtered to this assembly. Their AssemblyItemId values
            // are compared later against the items the caller can pick.
            var relations = _assemblyItemRelationRepository.Get().Where(x => x.AssemblyId == itemId).ToArray();

            if (!relations.Any())
            {
                StockEventSource.DailyUseInstanceLog.AssemblyCannotBeCreatedNoRelations(item.Id);
                return Critical("AssemblyWithoutAssemblyItems");
            }

            var messages = new List<string>();
            // Rows are grouped by item Id, and the required quantities within a group are summed.
            // For example, two rows for one component requiring 3 and 2, with a Quantity of 4 on
            // the first row, become one entry with RequiredQuantity 5 and Quantity 4.
            var assemblyView = _itemRelationService.GetAssemblyItemsForPick(itemId, null, authentication).GroupBy(x => x.Id).Select(x =>
                new
                {
                    ItemId = x.Key,
                    ItemType = x.First().ItemType,
                    RequiredQuantity = x.Select(y => y.RequiredQuantity).DefaultIfEmpty().Sum(),
                    Quantity = x.First().Quantity
                }).ToArray();

            // Only components that are themselves assemblies are checked for shortage. A
            // comparison involving a null quantity is false, so such entries are never flagged.
            var errorAssemblies = assemblyView.Where(x => x.RequiredQuantity > x.Quantity && x.RequiredQuantity != null && x.ItemType == ItemType.Assembly).ToArray();

            if (errorAssemblies.Any())
            {
                StockEventSource.DailyUseInstanceLog.MissingRelatedItemsQuantitiesToCreateAssembly(itemId, string.Join(", ", errorAssemblies.Select(x => x.ItemId)));
                messages.Add("QtyNotAvailable");
            }

            // GetAssemblyItemsForPick is given the caller's authentication. A relation whose
            // component is absent from its result is treated as inaccessible to that caller.
            var availableItems = new HashSet<string>(assemblyView.Select(x => x.ItemId));
            var notAccessibleItems = relations.Where(x => !availableItems.Contains(x.AssemblyItemId)).ToArray();

            if (notAccessibleItems.Any())
            {
                StockEventSource.DailyUseInstanceLog.RestrictedItemsToCreateAssembly(itemId, string.Join(", ", notAccessibleItems.Select(x => x.AssemblyItemId)));
                messages.Add("InaccessibleItem");
            }

            // Both the quantity and the access problems can be reported at once. Each gets a fresh
            // Guid id and Critical status.
            if (messages.Any())
            {
                return new EntityValidationResult(messages.Select(e => new EntityValidationMessage { Id = Guid.NewGuid().ToString(), MessageKey = e, Status = ValidationStatus.Critical }));
            }

            return Ok();
        }
    }
}
