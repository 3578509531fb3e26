/*
 * Serves paged, sorted and filtered read views of item actions, each carrying up to ten of its
 * quantity values. Every public method builds the same kind of deferred query on the repository.
 * It group-joins each action to its quantity rows and spreads them over ten numbered slots. It
 * then left-outer-joins those slot rows back onto the actions and projects the result into a view
 * type. Each method starts one query for the requested page and a second for the total match
 * count. It hands both unawaited tasks to an AsyncView, so the caller gets the page and the total
 * together.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System;
    using System.Linq;
    using Contracts;
    using Contracts.DailyUse.Services;
    using Contracts.Views;
    using Domain;
    using Domain.Services;
    using Eldatix.TorvaNia.Stock.DailyUse;

    /// <summary>
    /// Read-only query service over item actions, built on the repository's IQueryable sources. No
    /// state changes after construction, so concurrent calls share only the injected repository.
    /// </summary>
    public class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
    {
        /// <summary>
        /// Supplies the item action source (Query) and the quantity rows
        /// (QueryAllItemActionQuantities) that every method below composes into queries.
        /// </summary>
        private readonly IItemActionRepository _repository;
        private readonly IDataLoader _dataLoader;

        public ItemActionService(IItemActionRepository repository, IDataLoader dataLoader)
        {
            _repository = repository;
            _dataLoader = dataLoader;
        }

        /// <summary>
        /// Returns one page of item actions as ItemActionView plus the total number of actions that
        /// match the search and filters.
        /// </summary>
        public IAsyncView<ItemActionView> ItemActions(DataLoadOptions options)
        {
            // The inner GroupJoin matches quantity rows to actions by ItemActionId and copies them
            // into fixed slots: Skip(n).First() takes the (n+1)th row of the group, so quantities
            // 5, 2, 7 land in First, Second and Third. Rows after the tenth are not carried into
            // the slots. The outer join then keys actions by Id and slot rows by ItemActionId, and
            // the result selector turns each action and its matches into a view. Sort, search and
            // filter run before ApplyLimit, so Skip and Take page through the already filtered and
            // ordered rows.
            var itemActionView = _repository.Query
                .ToLeftOuterJoin(_repository.Query.GroupJoin(_repository.QueryAllItemActionQuantities, item => item.Id, quantities => quantities.ItemActionId, (itemAction, quantities) => new ItemActionQuantity
                {
                    ItemActionId = itemAction.Id,
                    First = quantities.First().Quantity,
                    Second = quantities.Skip(1).First().Quantity,
                    Third = quantities.Skip(2).First().Quantity,
                    Forth = quantities.Skip(3).First().Quantity,
                    Fifth = quantities.Skip(4).First().Quantity,
                    Sixth = quantities.Skip(5).First().Quantity,
                    Seventh = quantities.Skip(6).First().Quantity,
                    Eighth = quantities.Skip(7).First().Quantity,
                    Nineth = quantities.Skip(8).First().Quantity,
                    Tenth = quantities.Skip(9).First().Quantity
                }),
                    a => a.Id,
                    q => q.ItemActionId,
                    (a, q) => new ItemActionView
                    {
                        Id = a.Id,
                        ItemContainerId = a.ItemContainerId,
                        ItemId = a.ItemId,
                        LocationId = a.LocationId,
                        PreviousItemActionId = a.PreviousItemActionId,
                        TaskInstanceId = a.TaskInstanceId,
                        ItemActionType = a.ItemActionType,
                        RecordTime = a.RecordTime,
                        ItemNumber = a.ItemNumber,
                        Description = a.Description,
                        ItemConsumptionClassification = a.ItemConsumptionClassification,
                        ItemClassification = a.ItemClassification,
                        QuantityUnit = a.QuantityUnit,
                        Barcode = a.Barcode,
                        ItemLocationAssignmentRule = a.ItemLocationAssignmentRule,
                        SelectedQuantity = a.SelectedQuantity,
                        AdditionalInformationUri = a.AdditionalInformationUri,
                        MinimumOrder = a.MinimumOrder,
                        StandardOrder = a.StandardOrder,
                        LocationCode = a.LocationCode,
                        ItemContainerName = a.ItemContainerName,
                        NotifiedItemId = a.NotifiedItemId,
                        NotifiedTime = a.NotifiedTime,
                        ItemActionQuantities = q.AsEnumerable()
                    }
                    )
                .ApplySort(options.SortField, options.SortDirection)
                .ApplySearch(options.SearchFilter)
                .ApplyFilter(options.Filters)
                .ApplyLimit(options.Skip, options.Take)
                .ToArrayAsync();

            // The count skips the join and the quantity slots and has no sort or limit, so it
            // gives the total over all pages. For example, with 45 matching actions and Skip 20,
            // Take 10, the page holds 10 rows and the count is 45. It applies search and filters
            // to the raw action query rather than to the projected views.
            var itemActionCount = _repository.Query
                .ApplySearch(options.SearchFilter)
                .ApplyFilter(options.Filters)
                .CountAsync();

            // Neither task is awaited here; AsyncView receives the count task and the page task as
            // they are.
            return new AsyncView<ItemActionView>(itemActionCount, itemActionView);
        }

        /// <summary>
        /// Returns one page of ItemActionPickView rows plus their total count. The pick view adds
        /// Remark, ItemCondition and the reported-lost fields that ItemActionView does not carry.
        /// Unlike the other methods, this one never applies option.SearchFilter, only sort, filters
        /// and paging.
        /// </summary>
        public IAsyncView<ItemActionPickView> ItemActionPickViews(DataLoadOptions option)
        {
            // The joined query is projected into an anonymous type and left deferred. Both the
            // page query and the count query below build on it, so each runs the full join on its
            // own.
            var itemActionPickViews = _repository.Query
                .ToLeftOuterJoin(_repository.Query.GroupJoin(_repository.QueryAllItemActionQuantities, item => item.Id, quantities => quantities.ItemActionId, (itemAction, quantities) => new ItemActionQuantity
                {
                    ItemActionId = itemAction.Id,
                    First = quantities.First().Quantity,
                    Second = quantities.Skip(1).First().Quantity,
                    Third = quantities.Skip(2).First().Quantity,
                    Forth = quantities.Skip(3).First().Quantity,
                    Fifth = quantities.Skip(4).First().Quantity,
                    Sixth = quantities.Skip(5).First().Quantity,
                    Seventh = quantities.Skip(6).First().Quantity,
                    Eighth = quantities.Skip(7).First().Quantity,
                    Nineth = quantities.Skip(8).First().Quantity,
                    Tenth = quantities.Skip(9).First().Quantity
                }),
                    ia => ia.Id,
                    q => q.ItemActionId,
                    (ia, q) => new 
                    {
                        Id = ia.Id,
                        ItemNumber = ia.ItemNumber,
                        Description = ia.Description,
                        ItemContainerId = ia.ItemContainerId,
                        ItemContainerName = ia.ItemContainerName,
                        Remark = ia.Remark,
                        ItemCondition = ia.ItemCondition,
                        QuantityUnit = ia.QuantityUnit,
                        NotifiedItemId = ia.NotifiedItemId,
                        ItemConsumptionClassification = ia.ItemConsumptionClassification,
                        ItemClassification = ia.ItemClassification,
                        PreviousItemActionId = ia.PreviousItemActionId,
                        ItemId = ia.ItemId,
                        ItemActionType = ia.ItemActionType,
                        RecordTime = ia.RecordTime,
                        Barcode = ia.Barcode,
                        ItemLocationAssignmentRule = ia.ItemLocationAssignmentRule,
                        SelectedQuantity = ia.SelectedQuantity,
                        AdditionalInformationUri = ia.AdditionalInformationUri,
                        MinimumOrder = ia.MinimumOrder,
                        StandardOrder = ia.StandardOrder,
                        ReportedLostTime = ia.ReportedLostTime,
                        ReportedLostBy = ia.ReportedLostBy,
                        LocationId = ia.LocationId,
                        LocationCode = ia.LocationCode,
                        ItemActionQuantities = q.AsEnumerable()
                    }
                    );

            // The anonymous rows are copied field for field into ItemActionPickView, so ApplySort
            // and ApplyFilter work on the pick view's property names. ApplyLimit comes last, after
            // filtering and ordering.
            var itemActionView = itemActionPickViews.Select(ia => new ItemActionPickView
            {
                Id = ia.Id,
                ItemNumber = ia.ItemNumber,
                Description = ia.Description,
                ItemContainerId = ia.ItemContainerId,
                ItemContainerName = ia.ItemContainerName,
                Remark = ia.Remark,
                ItemCondition = ia.ItemCondition,
                QuantityUnit = ia.QuantityUnit,
                NotifiedItemId = ia.NotifiedItemId,
                ItemConsumptionClassification = ia.ItemConsumptionClassification,
                ItemClassification = ia.ItemClassification,
                PreviousItemActionId = ia.PreviousItemActionId,
                ItemId = ia.ItemId,
                ItemActionType = ia.ItemActionType,
                RecordTime = ia.RecordTime,
                Barcode = ia.Barcode,
                ItemLocationAssignmentRule = ia.ItemLocationAssignmentRule,
                SelectedQuantity = ia.SelectedQuantity,
                AdditionalInformationUri = ia.AdditionalInformationUri,
                MinimumOrder = ia.MinimumOrder,
                StandardOrder = ia.StandardOrder,
                ReportedLostTime = ia.ReportedLostTime,
                ReportedLostBy = ia.ReportedLostBy,
                LocationId = ia.LocationId,
                LocationCode = ia.LocationCode,
                ItemActionQuantities = ia.ItemActionQuantities
            }).ApplySort(option.SortField, option.SortDirection)
                .ApplyFilter(option.Filters)
                .ApplyLimit(option.Skip, option.Take)
                .ToArrayAsync();


            // Same projection and filters as the page query but with no limit, so the count covers
            // every matching pick view. The sort step does not change the number counted.
            var itemActionCount = itemActionPickViews.Select(ia => new ItemActionPickView
            {
                Id = ia.Id,
                ItemNumber = ia.ItemNumber,
                Description = ia.Description,
                ItemContainerId = ia.ItemContainerId,
                ItemContainerName = ia.ItemContainerName,
                Remark = ia.Remark,
                ItemCondition = ia.ItemCondition,
                QuantityUnit = ia.QuantityUnit,
                NotifiedItemId = ia.NotifiedItemId,
                ItemConsumptionClassification = ia.ItemConsumptionClassification,
                ItemClassification = ia.ItemClassification,
                PreviousItemActionId = ia.PreviousItemActionId,
                ItemId = ia.ItemId,
                ItemActionType = ia.ItemActionType,
                RecordTime = ia.RecordTime,
                Barcode = ia.Barcode,
                ItemLocationAssignmentRule = ia.ItemLocationAssignmentRule,
                SelectedQuantity = ia.SelectedQuantity,
                AdditionalInformationUri = ia.AdditionalInformationUri,
                MinimumOrder = ia.MinimumOrder,
                StandardOrder = ia.StandardOrder,
                ReportedLostTime = ia.ReportedLostTime,
                ReportedLostBy = ia.ReportedLostBy,
                LocationId = ia.LocationId,
                LocationCode = ia.LocationCode,
                ItemActionQuantities = ia.ItemActionQuantities
            }).ApplySort(option.SortField, option.SortDirection)
                .ApplyFilter(option.Filters)
                .CountAsync();


            // Pairs the unawaited count and page tasks in the same way as ItemActions.
            return new AsyncView<ItemActionPickView>(itemActionCount, itemActionView);
        }

        /// <summary>
        /// Like ItemActions, but restricted to actions whose ItemId equals itemId. An itemId with
        /// no actions gives an empty page and a count of zero.
        /// </summary>
        public IAsyncView<ItemActionView> ItemActionsByItemId(int itemId, DataLoadOptions option)
        {
            // The ItemId restriction runs on the joined views before sort, search, filter and
            // limit. Paging therefore only ever covers this item's actions, and the quantity slots
            // are built the same way as in ItemActions.
            var itemActionView = _repository.Query
                .ToLeftOuterJoin(_repository.Query.GroupJoin(_repository.QueryAllItemActionQuantities, item => item.Id, quantities => quantities.ItemActionId, (itemAction, quantities) => new ItemActionQuantity
                {
                    ItemActionId = itemAction.Id,
                    First = quantities.First().Quantity,
                    Second = quantities.Skip(1).First().Quantity,
                    Third = quantities.Skip(2).First().Quantity,
                    Forth = quantities.Skip(3).First().Quantity,
                    Fifth = quantities.Skip(4).First().Quantity,
                    Sixth = quantities.Skip(5).First().Quantity,
                    Seventh = quantities.Skip(6).First().Quantity,
                    Eighth = quantities.Skip(7).First().Quantity,
                    Nineth = quantities.Skip(8).First().Quantity,
                    Tenth = quantities.Skip(9).First().Quantity
                }),
                    o => o.Id,
                    q => q.ItemActionId,
                    (ia, q) => new ItemActionView
                    { 
                        Id = ia.Id,
                        ItemContainerId = ia.ItemContainerId,
                        ItemId = ia.ItemId,
                        LocationId = ia.LocationId,
                        PreviousItemActionId = ia.PreviousItemActionId,
                        TaskInstanceId = ia.TaskInstanceId,
                        ItemActionType = ia.ItemActionType,
                        RecordTime = ia.RecordTime,
                        ItemNumber = ia.ItemNumber,
                        Description = ia.Description,
                        ItemConsumptionClassification = ia.ItemConsumptionClassification,
                        ItemClassification = ia.ItemClassification,
                        QuantityUnit = ia.QuantityUnit,
                        Barcode = ia.Barcode,
                        ItemLocationAssignmentRule = ia.ItemLocationAssignmentRule,
                        SelectedQuantity = ia.SelectedQuantity,
                        AdditionalInformationUri = ia.AdditionalInformationUri,
                        MinimumOrder = ia.MinimumOrder,
                        StandardOrder = ia.StandardOrder,
                        LocationCode = ia.LocationCode,
                        ItemContainerName = ia.ItemContainerName,
                        NotifiedItemId = ia.NotifiedItemId,
                        NotifiedTime = ia.NotifiedTime,
                        ItemActionQuantities = q.AsEnumerable()
                    }
                    )
                .Where(y => y.ItemId == itemId)
                .ApplySort(option.SortField, option.SortDirection)
                .ApplySearch(option.SearchFilter)
                .ApplyFilter(option.Filters)
                .ApplyLimit(option.Skip, option.Take)
                .ToArrayAsync();

            // Here the ItemId restriction comes after search and filters on the raw action query.
            // Because all three are plain Where-style narrowing steps, the order does not change
            // which actions are counted.
            var itemActionCount = _repository.Query
                .ApplySearch(option.SearchFilter)
                .ApplyFilter(option.Filters)
                .Where(y => y.ItemId == itemId)
                .CountAsync();

            return new AsyncView<ItemActionView>(itemActionCount, itemActionView);
        }

        /// <summary>
        /// Returns restock actions for a set of item containers within a record-time window. Only
        /// actions of type RestockPlanned or RestockNeeded are kept. Both ends of the window are
        /// inclusive, and an empty itemContainerIds array matches no action.
        /// </summary>
        public IAsyncView<ItemActionView> PlannedItemActionsByItemContainerId(int[] itemContainerIds, DataLoadOptions option, DateTimeOffset fromTime, DateTimeOffset toTime)
        {
            // The Where combines four conditions with AND: the container is in the list,
            // RecordTime is at or after fromTime, RecordTime is at or before toTime, and the type
            // is one of the two restock types. For example, with the window 08:00 to 12:00, an
            // action recorded exactly at 12:00 is included and one at 12:01 is not. The conditions
            // run before paging, so Skip and Take count only qualifying rows.
            var itemActionView = _repository.Query
                .ToLeftOuterJoin(_repository.Query.GroupJoin(_repository.QueryAllItemActionQuantities, item => item.Id, quantities => quantities.ItemActionId, (itemAction, quantities) => new ItemActionQuantity
                {
                    ItemActionId = itemAction.Id,
                    First = quantities.First().Quantity,
                    Second = quantities.Skip(1).First().Quantity,
                    Third = quantities.Skip(2).First().Quantity,
                    Forth = quantities.Skip(3).First().Quantity,
                    Fifth = quantities.Skip(4).First().Quantity,
                    Sixth = quantities.Skip(5).First().Quantity,
                    Seventh = quantities.Skip(6).First().Quantity,
                    Eighth = quantities.Skip(7).First().Quantity,
                    Nineth = quantities.Skip(8).First().Quantity,
                    Tenth = quantities.Skip(9).First().Quantity
                }),
                    o => o.Id,
                    q => q.ItemActionId,
                    (ia, q) => new ItemActionView
                    {
                        Id = ia.Id,
                        ItemContainerId = ia.ItemContainerId,
                        ItemId = ia.ItemId,
                        LocationId = ia.LocationId,
                        PreviousItemActionId = ia.PreviousItemActionId,
                        TaskInstanceId = ia.TaskInstanceId,
                        ItemActionType = ia.ItemActionType,
                        RecordTime = ia.RecordTime,
                        ItemNumber = ia.ItemNumber,
                        Description = ia.Description,
                        ItemConsumptionClassification = ia.ItemConsumptionClassification,
                        ItemClassification = ia.ItemClassification,
                        QuantityUnit = ia.QuantityUnit,
                        Barcode = ia.Barcode,
                        ItemLocationAssignmentRule = ia.ItemLocationAssignmentRule,
                        SelectedQuantity = ia.SelectedQuantity,
                        AdditionalInformationUri = ia.AdditionalInformationUri,
                        MinimumOrder = ia.MinimumOrder,
                        StandardOrder = ia.StandardOrder,
                        LocationCode = ia.LocationCode,
                        ItemContainerName = ia.ItemContainerName,
                        NotifiedItemId = ia.NotifiedItemId,
                        NotifiedTime = ia.NotifiedTime,
                        ItemActionQuantities = q.AsEnumerable()
                    }
                    )
                .Where(y => (itemContainerIds.Contains(y.ItemContainerId)) && (y.RecordTime >= fromTime) && (y.RecordTime <= toTime) && (y.ItemActionType == ItemActionType.RestockPlanned || y.ItemActionType == ItemActionType.RestockNeeded))
                .ApplySort(option.SortField, option.SortDirection)
                .ApplySearch(option.SearchFilter)
                .ApplyFilter(option.Filters)
                .ApplyLimit(option.Skip, option.Take)
                .ToArrayAsync();

            // The count repeats the same container, time and type condition on the raw action
            // query after search and filters, so it matches the rows the page query draws from.
            var itemActionCount = _repository.Query
                .ApplySearch(option.SearchFilter)
                .ApplyFilter(option.Filters)
                .Where(y => (itemContainerIds.Contains(y.ItemContainerId)) && (y.RecordTime >= fromTime) && (y.RecordTime <= toTime) && (y.ItemActionType == ItemActionType.RestockPlanned || y.ItemActionType == ItemActionType.RestockNeeded))
                .CountAsync();

            // Both tasks are returned unawaited, as in the other methods.
            return new AsyncView<ItemActionView>(itemActionCount, itemActionView);
        }
    }
}
