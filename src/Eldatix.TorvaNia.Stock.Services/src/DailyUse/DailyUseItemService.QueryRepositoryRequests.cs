using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// ItemQueryRepository is queried up to three times per daily-use listing: for alternatives
        /// the user does not hold, for package quantities and lots, and again in
        /// LookupAlternatives.
        /// </summary>
        public IReadOnlyQueryRepository<Item> ItemQueryRepository { set; get; }
        public IReadOnlyQueryRepository<BuyingCode> BuyingCodeQueryRepository { set; get; }
        public IReadOnlyQueryRepository<Service> ServiceQueryRepository { set; get; }

        public IReadOnlyQueryRepository<Assignment> AssignmentQueryRepository { set; get; }
        public IReadOnlyQueryRepository<LocationContents> LocationContentsQueryRepository { set; get; }
        public IReadOnlyQueryRepository<Location> LocationQueryRepository { set; get; }

        /// <summary>
        /// Properties with a private getter can be set from outside but are only read inside the
        /// class.
        /// </summary>
        public IDailyUseLocationService DailyUseLocationService { set; private get; }

        public IReadOnlyItemService ItemService { set; private get; }

        public INotificationService NotificationService { set; private get; }

        public IUserService UserService { set; private get; }

        public IDailyUseCodeService DailyUseCodeService { set; private get; }

        public IUseCodeService UseCodeService { set; private get; }

        public IRepairCodeService RepairCodeService { set; private get; }

        public IReturnCodeService ReturnCodeService { set; private get; }

        public ILogger Logger { get; set; }

        public IItemEventService ItemEventService { get; set; }

        public IEntityManager<Item> ItemManager { get; set; }

        public IBuyingService BuyingService { set; private get; }

        public IAlertService AlertService { get; set; }

        public IStockItemCustomFieldService StockItemCustomFieldService { get; set; }
        public IItemServiceFactory ItemServiceFactory { get; set; }

        public IItemDirectoryService ItemDirectoryService { set; private get; }

        public IAccountProfileService AccountProfileService { set; private get; }

        public IDailyUsePrecedenceService DailyUsePrecedenceService { set; private get; }

        public IProductTranslationService ProductTranslationService { set; private get; }

        public IItemDocumentService ItemDocumentService { set; private get; }

        /// <summary>
        /// Returns the assignments of one location. When LocationId is null, or Find returns null
        /// for it, BuildResponse receives null and loads every assignment, so an id that matches no
        /// location gives the same result as no id.
        /// </summary>
        public GetAllActiveItemsForDailyUseResponse GetAllActiveItemsForDailyUse(GetAllActiveItemsForDailyUseRequest request)
        {
            Location location = null;
            if (request.LocationId != null)
            {
                location = this.LocationQueryRepository.Find(request.LocationId);
            }

            return this.BuildResponse(request.Locale, location == null ? null : location.AssignedItems);
        }

        /// <summary>
        /// Builds the daily-use list of one user. Assignments are loaded once, and item facts are
        /// gathered in bulk for the assigned items and their alternatives, so the per-view builder
        /// in the final Select only reads dictionaries and lookups.
        /// </summary>
        public IEnumerable<ItemForDailyUseView> ListAllActiveForDailyUse(ListAllActiveForDailyUseQuery query)
        {
            var allAssignmentsForRequestedUser = this.AssignmentQueryRepository.ListAll(new FindAssignmentsForDailyUseQuery()
            {
                Username = query.ForUser
            });

            Dictionary<string, ItemForDailyUseView> itemCache = new Dictionary<string, ItemForDailyUseView>();

            // itemIds keeps one entry per assignment, so an item assigned at several locations
            // repeats; it only feeds the custom-field flag and the translation query.
            string[] itemIds = allAssignmentsForRequestedUser.Select(assignment => assignment.ItemId).ToArray();

            // The information of each assigned item, once per item; itemCache only fills while the
            // views are built below.
            Dictionary<string, ItemInfo> assignedItems = allAssignmentsForRequestedUser.GroupBy(assignment => assignment.ItemId).ToDictionary(g => g.Key, g => g.First().Item.ItemInfo);

            string locationId = query.LocationId;
            // A null ItemIds means no item filter; otherwise a set gives fast Contains checks.
            HashSet<string> allowedItemIds = query.ItemIds == null ? null : new HashSet<string>(query.ItemIds);
            string relationItemId = query.RelationItemId;

            var assignmentViews = allAssignmentsForRequestedUser
                .Select(a => new ItemLocationAssignmentView(a))
                .Select(a => new { pair = (a.ItemId, a), assignment = a })
                .Select(a => new { entry = a, item = itemCache.ContainsKey(a.pair.Item1) ? itemCache[a.pair.Item1] : null })
                .Where(a =>
                {
                    // With a LocationId, only assignments at that location stay.
                    if (locationId != null)
                        return a.entry.assignment?.LocationId == locationId;

                    return true;
                })
                .Where(a =>
                {
                    // When RelationItemId is set, the test ignores each assignment's own item and
                    // checks that one id, so either every assignment passes or none does. With
                    // ItemIds [A, B] and no RelationItemId, only assignments of A or B remain.
                    if (allowedItemIds != null)
                        return allowedItemIds.Contains(relationItemId ?? a.entry.pair.Item1);

                    return true;
                });

            // Materialising here runs the filters once; the restock step reads this array twice,
            // once for the views and once for their item ids.
            ItemLocationAssignmentView[] filteredAssignments = assignmentViews.Select(a => a.entry.assignment).ToArray();

            // Collects alternatives the user does not hold: if A is assigned with alternative B
            // and B is not assigned, B is listed. If B is also assigned, its info is already in
            // assignedItems. The source is every assignment of the user, not only those that
            // passed the filters.
            string[] remainingIds = assignedItems
                .Where(x => !string.IsNullOrEmpty(x.Value.AlternativeItemId) && !assignedItems.ContainsKey(x.Value.AlternativeItemId))
                .Select(x => x.Value.AlternativeItemId)
                .ToArray();

            // A null result becomes empty, and duplicates by Id are dropped before ToDictionary,
            // which would otherwise throw on a repeated key.
            Dictionary<string, Item> alternativesCache = (this.ItemQueryRepository.Pipe(x => x.Find(from item in x.Query() where remainingIds.Contains(item.Id) select item)) ?? Enumerable.Empty<Item>())
                    .Distinct(new GenericEqualityComparer<Item>((a, b) => a.Id == b.Id))
                    .ToDictionary(a => a.Id, a => a);

            // Only items whose status is in this list reach the views; without ItemStatuses only
            // Active items do.
            var acceptableStatuses = query.ItemStatuses == null ? new[] { ItemStatus.Active } : query.ItemStatuses;

            string locale = query.Locale;

            // Assigned items plus loaded alternatives, kept when their status is acceptable;
            // allItemIds is the id set every bulk lookup below is restricted to.
            ItemInfo[] allAccessendItems = assignedItems.Values.Concat(alternativesCache.Values.Select(x => x.ItemInfo)).Where(x => acceptableStatuses.Contains(x.Status)).ToArray();
            string[] allItemIds = allAccessendItems.Select(i => i.ItemId).ToArray();

            // Loads package quantity and lots per item, then rebuilds the dictionary in allItemIds
            // order, holding only the ids the repository returned.
            var packageItems = this.ItemQueryRepository.Pipe(x => x.Find(from item in x.Query()
                                                                  where allItemIds.Contains(item.Id)
                                                                  select new { Item = item, PackageQuantity = item.PackageQuantity, LotNumbers = item.Lots }))
                .ToDictionary(x => x.Item.Id, x => new
                {
                    packageQuantity = x.PackageQuantity,
                    lotNumbers = x.LotNumbers
                })
                .Pipe(x => allItemIds.Where(y => x.ContainsKey(y)).ToDictionary(y => y, y => x[y]));

            // Calibration services are kept only for items in this listing.
            string[] itemIdsWithServiceCalibration = this.ServiceQueryRepository.ListAll(ServicesQuery.Calibration).Select(s => s.ItemId).Where(id => allItemIds.Contains(id)).ToArray();

            string[] vendorIds = allAccessendItems.Where(x => x.VendorId != null).Select(x => x.VendorId).Distinct().ToArray();

            // Without ForUser no profile is read, and every vendor lookup in the view builder
            // returns null. Otherwise the user's vendor approvals and quote levels are keyed by
            // VendorId.
            Dictionary<string, ItemVendorSetting> vendorSettings = string.IsNullOrWhiteSpace(query.ForUser) ? new Dictionary<string, ItemVendorSetting>() : this.UserService.Pipe(x => x.GetProfile(query.ForUser)).Pipe(x => x.GetVendors(vendorIds)).ToDictionary(x => x.VendorId, x => x.Pipe(y => new ItemVendorSetting()
            {
                Approved = y.Approved,
                QuoteLevelFrom = y.QuoteLevelFrom,
                QuoteLevelTo = y.QuoteLevelTo
            }));

            // True as soon as the user has any assignment, even one later filtered out.
            bool loadCustomFields = itemIds.Any();
            string[] legacyCustomFields = this.StockItemCustomFieldService.GetAllReferencedCustomFields().Select(t => t.Id).ToArray();

            // Anonymous-type keys compare by value, so this lookup is matched by the new { ItemId,
            // CultureCode } built in the view builder. Translations are requested only for
            // assigned ids, so an item that appears only as an alternative gets null from
            // FirstOrDefault.
            var translations = this.ProductTranslationService.ListAll(new ProductTranslationsQuery(itemIds, query.Locale)).ToLookup(x => x.Pipe(t => new { ItemId = t.ItemId, CultureCode = t.CultureCode }), x => x.Translations.Pipe(t => t[x.CultureCode]));

            // Barcode and alternative codes both count as barcodes; an item without any gets an
            // empty sequence from the lookup.
            ILookup<string, string> itemBarCodes = this.ItemService.ListCodes().Where(a => a.CodeType == ItemCodeType.BarCode || a.CodeType == ItemCodeType.Alternative).Where(x => allItemIds.Contains(x.ItemId)).ToLookup(a => a.ItemId, a => a.Code);

            IDictionary<string, int> quantityLimits = this.QuantityLimits(allItemIds);

            var categories = this.ItemCategoryQueryRepository.Pipe(x => x.ListAll(new ItemCategoryQuery(itemIds: allItemIds))).ToLookup(x => x.ItemId, x => Tuple.Create(x.CategoryId, x.CategoryDescription));

            ILookup<string, string> serviceCodes = this.ItemService.ListItemServiceDescriptions(allItemIds);

            // Assignment candidates go through the restock calculation and then availability, and
            // the alternatives are appended after that. Alternatives carry a null LocationId, so
            // they form their own group.
            return this.LookupAvailability(
                    this.LookupRestockerInformation(
                        filteredAssignments,
                        filteredAssignments.Select(x => x.ItemId).ToArray(),
                        quantityLimits
                    ))
                    .Concat(this.LookupAlternatives(query, allAccessendItems))
                    .GroupBy(v => v.Assignment.LocationId)
                    .Select(g =>
                    {
                        var itemViews = g.Select(v =>
                        {
                            ItemForDailyUseView itemView;

                            // An item built for an earlier group is reused and only its
                            // SuggestedQuantity changes; because the object is shared, later
                            // groups overwrite that value on it.
                            if (itemCache.TryGetValue(v.Assignment.ItemId, out itemView))
                            {
                                itemView.SuggestedQuantity = v.RestockSuggestion;
                            }
                            else
                            {
                                // allAccessendItems.First needs the assignment's item to have
                                // passed acceptableStatuses, otherwise it throws
                                // InvalidOperationException. The vendor selector returns null for
                                // an empty key or for a vendor without settings.
                                itemView = this.PipeLookup(allAccessendItems.First(x => x.ItemId == v.Assignment.ItemId), key => !string.IsNullOrEmpty(key) && vendorSettings.ContainsKey(key) ? vendorSettings[key] : null, v.RestockSuggestion, false, alternativesCache, itemIdsWithServiceCalibration, itemBarCodes, quantityLimits, packageItems, loadCustomFields, legacyCustomFields, locale, (x) => translations[new { ItemId = x, CultureCode = locale }].FirstOrDefault(), serviceCodes, categories);
                                itemCache.Add(itemView.ItemId, itemView);
                            }

                            return itemView;
                        }).ToList();

                        // Located views are ordered by the text Row + Column + Shelf, so row A,
                        // column 1, shelf 2 sorts as "A12"; views with none of the three share the
                        // key "9999". The alternatives group has no location and is ordered by
                        // ItemId.
                        if (g.Key != null)
                            itemViews = itemViews.OrderBy(itemView =>
                            string.IsNullOrWhiteSpace(itemView.LocationRow) && string.IsNullOrWhiteSpace(itemView.LocationColumn) && string.IsNullOrWhiteSpace(itemView.LocationShelf) ? "9999" : itemView.LocationRow + itemView.LocationColumn + itemView.LocationShelf).ToList();
                        else
                            itemViews = itemViews.OrderBy(item => item.ItemId).ToList();

                        return itemViews;
                    })
                    .SelectMany(item => item);
        }

        /// <summary>
        /// Pairs each assignment with its replenishment figures and works out Available from the
        /// current user's restocker setting, which counts as off when unset.
        /// </summary>
        private IEnumerable<RestockCandidate> LookupRestockerInformation(IEnumerable<ItemLocationAssignmentView> allAssignmentsForRequestedUser, string[] allItemIds, IDictionary<string, int> quantityLimits)
        {
            bool restockerEnabled = false;
            if (UserContext.Current.Profile().Context.RestockerEnabled.HasValue)
                restockerEnabled = UserContext.Current.Profile().Context.RestockerEnabled.Value;

            // Inputs are distinct (ItemId, LocationId, Quantity) triples taken from the assignment
            // views.
            var replenishmentInfo = this.ItemService.CalculateReplenishmentQuantities(allAssignmentsForRequestedUser.Select(x => new ItemReplenishmentInfoInput(x.ItemId, x.LocationId, x.Quantity)).Distinct().Original());

            // Only the first result per item and location is kept, and it is joined to the first
            // assignment view with the same item and location; Assignment is null when none
            // matches. The Select is lazy and edits ItemInfo in place, so each enumeration repeats
            // the edits.
            return replenishmentInfo.GroupBy(x => new { x.ItemId, x.LocationId }).Select(x => x.First()).GroupJoin(allAssignmentsForRequestedUser, k => new { k.ItemId, k.LocationId }, a => new { ItemId = a.ItemId, LocationId = a.LocationId }, (x, y) => new RestockCandidate { ItemInfo = x, Assignment = y.FirstOrDefault() })
                .Select(item =>
                {
                    // With restocking off the limits are cleared, so Available reduces to 0 <
                    // assignment quantity: a quantity of 5 is available, 0 is not.
                    if (!restockerEnabled)
                    {
                        item.ItemInfo.MaxQuantity = null;
                        item.ItemInfo.MinQuantity = null;
                        item.ItemInfo.ReplenishmentQuantity = null;
                        item.ItemInfo.Available = (item.ItemInfo.MinQuantity ?? 0) < item.Assignment.Quantity;
                    }
                    else
                    {
                        // A positive MaxQuantityMixed replaces MaxQuantity.
                        if (item.ItemInfo.MaxQuantityMixed > 0)
                        {
                            item.ItemInfo.MaxQuantity = item.ItemInfo.MaxQuantityMixed;
                        }

                        // Min-only rule: with min 5, total 8 and an assignment quantity of 3,
                        // Available is true because 3 < 5.
                        if (item.ItemInfo.MaxQuantity == null && item.ItemInfo.MinQuantity != null)
                        {
                            item.ItemInfo.Available = item.ItemInfo.TotalQuantity <= item.ItemInfo.MinQuantity || item.Assignment.Quantity < item.ItemInfo.MinQuantity;
                        }

                        // With a maximum, Available survives only if ReplenishmentQuantity is
                        // above zero; a null replenishment compares as false and clears it.
                        if (item.ItemInfo.MaxQuantity != null)
                        {
                            item.ItemInfo.Available = item.ItemInfo.ReplenishmentQuantity > 0 && item.ItemInfo.Available;

                            if ((item.ItemInfo.ReplenishmentQuantity ?? 0) < 0)
                            {
                                item.ItemInfo.Available = false;
                            }
                        }
                    }

                    return item;
                });
        }

        private IEnumerable<RestockCandidate> LookupAvailability(IEnumerable<RestockCandidate> items)
        {
            // ToArray runs the lazy restock step once, because the array is read twice below: to
            // build the estimation inputs and to produce the result.
            var assignedItems = items.ToArray();

            // Estimation inputs mirror the assignment: a null location when the view has none, and
            // a lot number only for lot-tracked assignments that hold stock.
            var unregulatedQuantites = this.ItemService.CalculateUnregulatedLocationQuantityEstimations(
                assignedItems.Select(x => new ItemLocationAssignmentInput { Item = new ItemInput { Id = x.Assignment.ItemId }, Location = x.Assignment.Location.Location == null ? null : new LocationAssignmentLocationInput() { Id = x.Assignment.Location.Location.Id, StorageDeviceDeviceType = x.Assignment.Location.StorageDevice.DeviceType }, Quantity = x.Assignment.Quantity, LotNumber = x.Assignment.HasLotNumbersTracking && x.Assignment.Quantity > 0 ? x.Assignment.LotNumber : null })
                .Distinct()
                .Original())
                .ToLookup(x => new { ItemId = x.Assignment.ItemId, LocationId = x.Assignment.Location.Location.Id, StockLotNumber = x.LotNumber }, x => x.Assignment.Quantity);

            return assignedItems
                .Select(x =>
                {
                    // The key is rebuilt from the same fields as the input, so lot-tracked stock
                    // is matched per lot. Estimates are summed: 3 and 2 give 5, which makes the
                    // item available. No estimate leaves Available unchanged, and a sum of 0 or
                    // less cannot clear it.
                    var unregulatedQuantity = unregulatedQuantites[new { ItemId = x.Assignment.ItemId, LocationId = x.Assignment.Location.Location.Id, StockLotNumber = x.Assignment.HasLotNumbersTracking && x.Assignment.Quantity > 0 ? x.Assignment.LotNumber : null }]
                        .Pipe(y => y.Any() ? (int?)y.Sum() : null);

                    if (unregulatedQuantity != null)
                        x.ItemInfo.Available = x.ItemInfo.Available || unregulatedQuantity > 0;

                    return x;
                });
        }

        /// <summary>
        /// Builds one location-less candidate for each alternative of an active item, restricted to
        /// ItemRelationIds when they are given.
        /// </summary>
        private IEnumerable<RestockCandidate> LookupAlternatives(ListAllActiveForDailyUseQuery query, IEnumerable<ItemInfo> items)
        {
            var itemsWithAlternativesIds = items
                .Where(x => x.Status == ItemStatus.Active && x.AlternativeItemId != null)
                .Where(y => query.ItemRelationIds == null || query.ItemRelationIds.Contains(y.ItemId))
                .ToArray();

            // arr can repeat an id when two items share an alternative; Contains is not affected.
            var arr = itemsWithAlternativesIds.Select(x => x.AlternativeItemId).ToArray();

            var alternativeItems = this.ItemQueryRepository.Pipe(x => x.Find(from item in x.Query() where arr.Contains(item.Id) select item));

            var assignmentViews = alternativeItems.Select(x =>
            {
                // When several items share an alternative, the first one found supplies the
                // relation and the figures.
                var item = itemsWithAlternativesIds.First(y => y.AlternativeItemId == x.Id);
                var itemView = new ItemForDailyUseView(x);
                // Relations points back from the alternative to the item it stands in for.
                itemView.Relations = new ItemRelations() { AlternativeItemId = item.ItemId };

                // The view takes its total, min, max and suggestion from the replaced item, not
                // from the alternative, and has no assignment, location or quantity. Available is
                // true only when that item's replenishment is above zero.
                return new ItemLocationAssignmentView()
                {
                    ItemId = x.Id,
                    ItemQuantity = item.TotalQuantity ?? 0,
                    ItemDescription = x.Description,
                    ItemView = itemView,
                    AssignmentId = null,
                    LocationId = null,
                    LocationType = StockLocationType.Shelf,
                    Quantity = 0,
                    Column = null,
                    Row = null,
                    Shelf = null,
                    Available = item.ReplenishmentQuantity > 0
                }.Pipe(y =>
                {
                    y.ItemView.MaxQuantity = item.MaxQuantity;
                    y.ItemView.MinQuantity = item.MinQuantity;
                    y.ItemView.SuggestedQuantity = item.ReplenishmentQuantity ?? 0;
                    return y;
                });
            }).Select(v => new RestockCandidate() { Assignment = v, RestockSuggestion = 0 });

            // These candidates carry no ItemInfo and a RestockSuggestion of 0; they join the
            // pipeline after LookupAvailability, so no unregulated estimate is applied to them.
            return assignmentViews;
        }

        /// <summary>
        /// Builds a flat response from the given assignments. With null it loads every assignment
        /// and calls itself once with that list.
        /// </summary>
        private GetAllActiveItemsForDailyUseResponse BuildResponse(string locale, IEnumerable<Assignment> locations)
        {
            // Calibration ids, barcodes and service descriptions are loaded for all items, not
            // only the given ones.
            var itemIdsWithServiceCalibration = this.ServiceQueryRepository.ListAll(ServicesQuery.Calibration).Select(s => s.ItemId).ToList();
            var itemBarCodes = this.ItemService.ListCodes().Where(a => a.CodeType == ItemCodeType.BarCode || a.CodeType == ItemCodeType.Alternative).ToLookup(a => a.ItemId, a => a.Code);
            var serviceCodes = this.ItemService.ListItemServiceDescriptions();
            if (locations != null)
            {
                var itemIds = locations.Select(i => i.ItemId).ToArray();

                IDictionary<string, int> quantityLimits = this.QuantityLimits(itemIds);

                // Builds one view per item from the first assignment of that item; description,
                // quantity and item view all come from that same assignment.
                var assignmentsByItem = locations
                    .GroupBy(x => x.Item.Pipe(t => { return new ItemLocationAssignmentInput.ItemInput { Id = t.Id }; }))
                    .Select(x => new { item = x.Key, assignments = x.ToArray() })
                    .Select(x =>
                    {
                        return new ItemLocationAssignmentView
                        {
                            ItemId = x.item.Id,
                            ItemDescription = x.assignments.FirstOrDefault(y => y.Item.Id == x.item.Id).Item.Description,
                            ItemQuantity = x.assignments.FirstOrDefault(y => y.Item.Id == x.item.Id).Item.TotalQuantity,
                            ItemView = new ItemForDailyUseView(x.assignments.FirstOrDefault(y => y.Item.Id == x.item.Id).Item, itemIdsWithServiceCalibration, serviceCodes)
                            {
                                Barcodes = itemBarCodes[x.item.Id]

                            }
                                .Pipe((y) =>
                                {
                                    // The IDictionary indexer throws KeyNotFoundException if
                                    // QuantityLimits has no entry for the item.
                                    y.QuantityLimit = quantityLimits[y.ItemId];

                                    return y;
                                })
                        };
                    }).ToArray();
                // Keeps assignments at active locations that hold stock. Each gets a fresh view
                // built from the assignment with LocationType Shelf, while the per-item view only
                // receives HasAssignment = true. Assignments whose item has no per-item view are
                // dropped.
                IEnumerable<ItemLocationAssignmentView> orderedLocations = new List<ItemLocationAssignmentView>(
                    from l in locations.Where(x => x.Location.Location.Status == StockLocationStatus.Active && x.Quantity > 0).Reorder(new int[] { 0 }, new int[] { 3 }, new int[] { 1 }, new int[] { 2 })
                    let assignmentViewItem = assignmentsByItem.Where(a => a.ItemId == l.Item.Id).Cast<ItemLocationAssignmentView>().FirstOrDefault()
                    where assignmentViewItem != null
                    select
                        assignmentViewItem.Pipe(
                            t =>
                            {
                                var x = ItemLocationAssignmentView.Create(l);
                                t.HasAssignment = true;
                                x.LocationType = StockLocationType.Shelf;
                                return x;
                            }));

                return new GetAllActiveItemsForDailyUseResponse { ItemLocations = orderedLocations.ToArray() };
            }

            return this.BuildResponse(locale, this.AssignmentQueryRepository.ListAll());
        }

        /// <summary>
        /// Lists where the requested items can be stocked, most preferred first, after dropping
        /// full locations and lots that are not active.
        /// </summary>
        public IEnumerable<ItemLocationAssignmentView> ListLocationsByItemId(ListLocationsByItemIdQuery query)
        {
            // daysFactor is 1 - DaysFactor clamped to [0, 1]. With DaysFactor 0.25 and
            // DaysThreshold 8, the threshold is now plus 6 days; a DaysFactor of 1.5 clamps to 0,
            // which gives now.
            var daysFactor = 1 - query.DaysFactor;

            if (daysFactor > 1)
                daysFactor = 1;

            if (daysFactor < 0)
                daysFactor = 0;

            var assignments = this.AssignmentQueryRepository.ListAll(new AssignmentsByItemQuery(query.ItemIds));
            var serviceCodes = this.ItemService.ListItemServiceDescriptions();
            // The device and user of the current profile narrow the recent-lot search below.
            var deviceId = UserContext.Current.Profile().Context.DeviceId;
            var username = UserContext.Current.Profile().Username;
            var threshold = DateTime.UtcNow.AddDays(query.DaysThreshold * daysFactor);

            // Only active items are kept. Each view's item part is rebuilt with its quantity
            // limit, package quantity and service codes, then Copy is applied with the view built
            // from the assignment. QuantityLimits and GetPackageQuantity run once per assignment.
            var assignmentViews = assignments
                .Where(a => a.Item.Status == ItemStatus.Active)
                .Select(a => new { assignmentLocationView = ItemLocationAssignmentView.Create(a), assignment = a })
                .Select(a => new ItemLocationAssignmentView(a.assignmentLocationView)
                {
                    ItemView = ItemForDailyUseView.Create(a.assignment.Item, quantityLimit: this.QuantityLimits(a.assignment.ItemId).Pipe(x => x.ContainsKey(a.assignment.ItemId) ? x[a.assignment.ItemId] : (int?)null), packageQuantity: this.GetPackageQuantity(a.assignment.ItemId), serviceCodes: serviceCodes[a.assignment.ItemId].ToArray())
                        .Copy(a.assignmentLocationView.ItemView)
                })
                .ToArray();

            // Sums the quantities of all listed assignments per location, across items, to measure
            // how full a location is: 4 of item A and 6 of item B at one location give 10.
            var itemLocationQuantities = assignmentViews
                .GroupBy(x => x.LocationId)
                .ToDictionary(x => x.Key, x => x.Sum(a => a.Quantity));

            var candidates = assignmentViews
                .Select(assignment => new { assignment, storageDeviceType = assignment.Location.StorageDevice.DeviceType })
                .Select(a => new { a.assignment, a.storageDeviceType, packageQuantity = a.assignment.Item.PackageQuantity.GetValueOrDefault(1) })
                .Select(a => new { a.assignment, a.storageDeviceType, a.packageQuantity, itemLocationQuantity = itemLocationQuantities[a.assignment.LocationId] })
                .Select(a => new { a.assignment, a.storageDeviceType, a.packageQuantity, a.itemLocationQuantity, assignedLotNumber = a.assignment.Item.HasLotNumbersTracking && a.assignment.Quantity > 0 ? a.assignment.LotNumber : null })
                .Where(a =>
                {
                    // A location at or above its maximum is dropped.
                    if (a.assignment.MaxQuantity != null)
                        return a.itemLocationQuantity < a.assignment.MaxQuantity;

                    return true;
                })
                .Where(a => a.assignment.Location.Status == StockLocationStatus.Active)
                .Where(a =>
                {
                    // A storage module must have room for a whole package: with max 20 and 14
                    // stored, a package of 6 keeps it (6 >= 6) and a package of 7 drops it. A
                    // missing package quantity counts as 1.
                    if (a.storageDeviceType == DeviceType.StorageModule && a.assignment.MaxQuantity != null)
                    {
                        return a.assignment.MaxQuantity - a.itemLocationQuantity >= a.packageQuantity;
                    }

                    return true;
                })
                .ToArray();

            // The lot query is skipped when no candidate has a lot number.
            var lotNumbers = candidates.Where(a => a.assignedLotNumber != null).Select(a => a.assignedLotNumber).Distinct().ToArray();

            var activeLotNumbers = lotNumbers.Any()
                ? this.LotQueryRepository.ListAll(new ListRecentLotsQuery(assignedLotNumber: lotNumbers, deviceId: deviceId, username: username, threshold: threshold))
                    .Where(lot => lot.Status == LotStatus.Active)
                    .Select(lot => lot.LotNumber)
                    .ToArray()
                : new string[0];

            var restockingFolder = query.RestockingFolder;

            // Candidates without a lot pass, while lot-tracked ones need their lot among the
            // recent active lots. A null or empty restocking folder keeps every location;
            // otherwise only its locations remain. The sort puts storage modules first, then open
            // storage devices, vending machines and other devices, then orders by device id,
            // module order and location name.
            var orderedAssignments = candidates
                .Where(a => a.assignedLotNumber == null || activeLotNumbers.Contains(a.assignedLotNumber))
                .Where(a => restockingFolder == null || restockingFolder.Count <= 0 || restockingFolder.Any(rf => rf.LocationId == a.assignment.LocationId))
                .OrderByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.StorageModule)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.VendingMachine)
                .ThenBy(a => a.assignment.Location.StorageDevice.Id)
                .ThenBy(a => a.assignment.Location.StorageModule?.Order)
                .ThenBy(a => a.assignment.Location.Name)
                .Select(a => a.assignment)
                .ToArray();

            return this.LookupUseAndReturnLocation(orderedAssignments);
        }

        /// <summary>
        /// Swaps a view for the location of equipment coded for its item, when such equipment
        /// exists. The use, return and repair lookups each also include UseAndReturn codes.
        /// </summary>
        private IEnumerable<ItemLocationAssignmentView> LookupUseAndReturnLocation(IEnumerable<ItemLocationAssignmentView> assignments)
        {
            var useCodes = this.DailyUseCodeService.ReverseLookup(new[] { StandCodeType.Use, StandCodeType.UseAndReturn }, assignments.SelectMany(i => i.ItemView.StandEquipmentIds));
            var returnCodes = this.DailyUseCodeService.ReverseLookup(new[] { StandCodeType.Return, StandCodeType.UseAndReturn }, assignments.SelectMany(i => i.ItemView.StandEquipmentIds));
            var repairCodes = this.DailyUseCodeService.ReverseLookup(new[] { StandCodeType.Repair, StandCodeType.UseAndReturn }, assignments.SelectMany(i => i.ItemView.StandEquipmentIds));

            var useEquipments = this.UseCodeService.Lookup(useCodes.Select(i => i.EntityId));
            var returnEquipments = this.ReturnCodeService.Lookup(returnCodes.Select(i => i.EntityId));
            var repairEquipments = this.RepairCodeService.Lookup(repairCodes.Select(i => i.EntityId));

            // Locations are searched by the distinct, non-blank stand equipment ids, limited to
            // active ones, with every location passed as RoutedToAnchorLocations.
            LocationsQuery query = new LocationsQuery();
            query.RoutedToAnchorLocations = this.LocationQueryRepository.ListAll();
            query.IdsOrCodes = (from i in assignments.SelectMany(i => i.ItemView.StandEquipmentIds).ToArray() where string.IsNullOrWhiteSpace(i) == false select i).Distinct().ToArray();
            query.Active = true;
            var locationIds = this.LocationQueryRepository.ListAll(query).Select(x => x.Id).ToArray();

            var locationAssignments = this.AssignmentQueryRepository.ListAll(new AssignmentsByItemQuery(locationIds));

            // The Select is lazy, so the per-view searches, including the LocationContents query,
            // run again each time the caller enumerates the result.
            return assignments
                .Select(assignment =>
                {
                    // Codes are matched against the view's ItemId. With no code, or no equipment
                    // behind any code, the view is returned unchanged.
                    var useCode = useCodes.FirstOrDefault(i => i.StandEquipmentId == assignment.ItemId);
                    var returnCode = returnCodes.FirstOrDefault(i => i.StandEquipmentId == assignment.ItemId);
                    var repairCode = repairCodes.FirstOrDefault(i => i.StandEquipmentId == assignment.ItemId);

                    if (useCode == null && returnCode == null && repairCode == null)
                        return assignment;

                    var useEquipment = useEquipments.FirstOrDefault(i => i.Id == useCode?.EntityId);
                    var returnEquipment = returnEquipments.FirstOrDefault(i => i.Id == returnCode?.EntityId);
                    var repairEquipment = repairEquipments.FirstOrDefault(i => i.Id == repairCode?.EntityId);

                    if (useEquipment == null && returnEquipment == null && repairEquipment == null)
                        return assignment;

                    var hasEquipmentLocation = locationAssignments.Any(v => v.Item.Id == assignment.ItemId);

                    // The use equipment's location wins over the return location, and the return
                    // location over the repair location.
                    var locationView = useEquipment?.LocationId != null ? useEquipment.Location : returnEquipment?.LocationId != null ? returnEquipment.Location : repairEquipment?.LocationId != null ? repairEquipment.Location : null;
                    if (locationView == null)
                    {
                        // MatchedPackageType needs the item among locationAssignments; when an
                        // equipment location exists, it also needs contents for the item at that
                        // location.
                        assignment.ItemView.MatchedPackageType = hasEquipmentLocation;
                    }
                    else
                    {
                        assignment.ItemView.MatchedPackageType = hasEquipmentLocation && this.LocationContentsQueryRepository.Find(locationView.Id, assignment.ItemId) != null;
                    }

                    if (locationView == null)
                        return assignment;

                    // The view of the equipment location replaces the original view.
                    return ItemLocationAssignmentView.Create(locationView);
                });
        }

        /// <summary>
        /// Passes the request straight through to GetAssignedItems.
        /// </summary>
        public GetAssignedItemsResponse GetAssignedStockItems(GetAssignedStockItemsRequest request)
        {
            return this.GetAssignedItems(request);
        }

        /// <summary>
        /// Runs the full daily-use list once and pages over it, with each view followed by its
        /// EquipmentForUse entries.
        /// </summary>
        public ListAllActiveForDailyUseSearchResponse ListAllItemsForDailyUseSearch(ListAllActiveForDailyUseQuery query)
        {
            var orderedLocations = this.ListAllActiveForDailyUse(query).ToArray();

            int count = orderedLocations.Sum(x => 1 + x.EquipmentForUse.Count());
            // The page count rounds up and counts each view with its EquipmentForUse entries. For
            // example, 25 entries at 10 per page give 3 pages. A ResultsPerPage of zero throws DivideByZeroException.
            int pages = count / query.ResultsPerPage;
            if (count % query.ResultsPerPage != 0) pages++;

            var retList = orderedLocations.SelectMany(x => new[] { x }.Concat(x.EquipmentForUse)).ToList();

            // PageNumber is zero-based: with ResultsPerPage 10, PageNumber 2 returns entries 20 to
            // 29. ResultsCount is the flattened total, which equals count.
            return new ListAllActiveForDailyUseSearchResponse()
            {
                ResultsCount = retList.Count,
                PagesCount = pages,
                ItemView = retList.Skip(query.ResultsPerPage * query.PageNumber).Take(query.ResultsPerPage).ToArray()
            };
        }

        /// <summary>
        /// Carries one assignment view through the restock and availability steps together with its
        /// replenishment figures; RestockSuggestion becomes the view's SuggestedQuantity.
        /// </summary>
        private sealed class RestockCandidate
        {
            public ItemLocationAssignmentView Assignment { get; set; }

            /// <summary>
            /// Null for candidates built from alternatives.
            /// </summary>
            public ItemInfo ItemInfo { get; set; }

            public int RestockSuggestion { get; set; }
        }
    }
}
