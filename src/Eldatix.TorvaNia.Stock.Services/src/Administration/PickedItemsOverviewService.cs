/*
 * Builds an overview of picks that still have quantity outstanding after returns, enriched with
 * item, device, user, translation, custom field, loan due date and cost allocation data. Get
 * narrows items with ApplyItemFilters and picks with ApplyDeviceFilters, then loads the related
 * data into in-memory dictionaries and lookups. It builds one row per pick and due date and groups
 * the rows by a key from GetPickItemId. IterateDictionary emits a Level 0 header ahead of each
 * group's Level 1 rows, and ApplyCriticalLevelFilter then thins out those rows. ScheduleExport
 * stores an export request as a JSON blob for a background task, and DownloadExportFileAsync
 * streams a finished export back.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Tasks.Contracts;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class PickedItemsOverviewService : AdministrationOverviewServiceBase, IPickedItemsOverviewService
    {
        /// <summary>
        /// Group key for picks whose cost allocation has no DefinitionValue; IterateDictionary
        /// gives the header for this group null allocation fields.
        /// </summary>
        private const string NoCostAllocationID = "#nolocationid#";
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IPickRepository _pickRepository;
        private readonly IPickCostAllocationRepository _pickCostAllocationRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCustomFieldValueRepository _customFieldValueRepository;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        /// <summary>
        /// Used only while grouping, to decide whether two cost allocation definitions with the
        /// same value and step name have equal thumbnails.
        /// </summary>
        private readonly IEntityThumbnailRepository _entityThumbnailRepository;
        private readonly ITasksService _tasksService;
        private readonly IBlobClient _blobClient;
        private readonly IAccessControlClientFactory _accessControlClientFactory;

        /// <summary>
        /// The device repository goes to the base class, which exposes it as _deviceRepository; Get
        /// reads every device from it.
        /// </summary>
        public PickedItemsOverviewService(IItemCategoryService itemCategoryService,
            ITasksService tasksService,
            IDeviceRepository deviceRepository,
            IEntityThumbnailRepository entityThumbnailRepository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IPickRepository pickRepository,
            IPickCostAllocationRepository pickCostAllocationRepository,
            IItemRepository itemRepository,
            IItemTranslationRepository itemTranslationRepository,
            IItemCustomFieldValueRepository customFieldValueRepository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IAccessControlClientFactory accessControlClientFactory,
            IBlobClient blobClient,
            Application.Security.Contracts.IAccessControlProvider accessControlProvider) : base(itemCategoryService, deviceRepository, accessControlProvider)
        {
            _entityThumbnailRepository = entityThumbnailRepository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _pickRepository = pickRepository;
            _pickCostAllocationRepository = pickCostAllocationRepository;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _itemRepository = itemRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldValueRepository = customFieldValueRepository;
            _tasksService = tasksService;
            _blobClient = blobClient;
            _accessControlClientFactory = accessControlClientFactory;
        }

        /// <summary>
        /// Each set filter adds one more Where, so all given criteria must hold together. Inside a
        /// single list such as Vendors, any matching entry is enough.
        /// </summary>
        private IQueryable<Item> ApplyItemFilters(IQueryable<Item> itemsQuery, PickedItemsOverviewFilter filter)
        {
            // The category filter applies only when exactly one category id is given.
            // With more than one element the category filter is left off.
            var singleCategoryId = filter?.Categories?.Length == 1 ? filter.Categories[0] : null;
            var categoryIds = new HashSet<string>();
            if (!string.IsNullOrEmpty(singleCategoryId))
            {
                categoryIds = GetFilteredItemCategories(singleCategoryId);
            }

            if (filter?.Vendors?.Any() == true)
            {
                itemsQuery = itemsQuery.Where(x => filter.Vendors.Contains(x.VendorItem.VendorId));
            }

            if (filter?.Manufacturers?.Any() == true)
            {
                itemsQuery = itemsQuery.Where(x => filter.Manufacturers.Contains(x.ManufacturerItem.ManufacturerId));
            }

            if (filter?.ItemClassifications?.Any() == true)
            {
                itemsQuery = itemsQuery.Where(x => filter.ItemClassifications.Contains(x.Classification));
            }

            if (filter?.IsAssembly != null)
            {
                itemsQuery = itemsQuery.Where(x => x.IsAssembly == filter.IsAssembly);
            }

            if (filter?.GtcClassifications?.Any() == true)
            {
                itemsQuery = itemsQuery.Where(x => filter.GtcClassifications.Contains(x.GtcClassification));
            }

            if (filter?.IsQuoted.HasValue == true)
            {
                itemsQuery = itemsQuery.Where(x => x.IsQuoted == filter.IsQuoted);
            }

            if (filter?.IsSerialized.HasValue == true)
            {
                itemsQuery = itemsQuery.Where(x => x.IsSerialized == filter.IsSerialized);
            }

            if (filter?.IsServiced.HasValue == true)
            {
                itemsQuery = itemsQuery.Where(x => x.HasServiceCalibration == filter.IsServiced);
            }

            if (categoryIds.Count() > 0)
            {
                itemsQuery = itemsQuery.Where(x => categoryIds.Contains(x.CategoryId));
            }

            if (filter?.ItemTypes?.Any() == true)
            {
                itemsQuery = itemsQuery.Where(x => filter.ItemTypes.Contains(x.Type));
            }

            // IsFromExternalSource does not filter on its own; it adds Defined items whose Source
            // is at or above ImportedFromExternalSystem to the status match below.
            bool isDefinedImported = filter?.IsFromExternalSource ?? false;

            // Defined is split out of the plain status list because it matches only non-imported
            // items. For example, statuses [Defined, S] with IsFromExternalSource false become
            // [S], and items match when they are S, or when they are Defined with Source below
            // ImportedFromExternalSystem.
            bool? isDefined = filter?.ItemStatuses?.Contains(ItemStatus.Defined);
            if (isDefined == true)
            {
                // This writes back into the caller's filter object, so a later pass over the same
                // filter no longer contains Defined.
                filter.ItemStatuses = filter.ItemStatuses.Except(new[] { ItemStatus.Defined }).ToArray();
            }

            if (filter?.ItemStatuses?.Any() == true || isDefined == true || isDefinedImported)
            {
                // ItemStatuses can be null when only IsFromExternalSource is set; an empty array
                // then leaves only the two Defined clauses in the query.
                var itemStatuses = filter.ItemStatuses ?? new ItemStatus[0];
                itemsQuery = itemsQuery.Where(x =>
                    itemStatuses.Contains(x.Status) ||
                    (isDefined == true && x.Status == ItemStatus.Defined && x.Source < ItemSource.ImportedFromExternalSystem) ||
                    (isDefinedImported == true && x.Status == ItemStatus.Defined && x.Source >= ItemSource.ImportedFromExternalSystem));
            }

            return itemsQuery;
        }

        /// <summary>
        /// deviceIds holds every known device id. Requested devices are first intersected with it,
        /// so if no requested device is known, no pick matches. Without requested devices, picks
        /// are limited to known devices, which keeps the later devicesDict[pickItem.DeviceId]
        /// lookups in Get from failing. This limit applies only when at least one device exists.
        /// </summary>
        private IQueryable<Pick> ApplyDeviceFilters(IQueryable<Pick> picksQuery, string[] deviceIds, PickedItemsOverviewFilter filter)
        {
            if (filter?.Devices?.Any() == true)
            {
                var devicesFilter = filter.Devices.Where(d => deviceIds.Contains(d));
                picksQuery = picksQuery.Where(x => devicesFilter.Contains(x.DeviceId));
            }
            else
            {
                if (deviceIds?.Any() == true)
                {
                    picksQuery = picksQuery.Where(x => deviceIds.Contains(x.DeviceId));
                }
            }

            return picksQuery;
        }

        /// <summary>
        /// Level 0 group headers always pass, even if every row under them is dropped. Each row's
        /// critical level is derived from the item's CriticalLevel and the OrderPoint of its
        /// item-device assignment, then compared to the filter value with Equal, GreaterThan or,
        /// for any other operator, LessThan.
        /// </summary>
        private IEnumerable<PickedItemsOverview> ApplyCriticalLevelFilter(IEnumerable<PickedItemsOverview> overviews,
                                                                                PickedItemsOverviewFilter filter)
        {
            if (filter?.ItemCriticalLevel != null)
            {
                // Collecting the ids enumerates the overviews once here, and the Where below
                // enumerates them again. For a lazy source such as IterateDictionary, the whole
                // sequence is therefore produced twice.
                var itemIDs = overviews.Select(x => x.ItemId).Distinct().ToArray();
                // ToDictionary throws on a duplicate (ItemId, DeviceId) assignment. The indexer
                // below throws KeyNotFoundException for a row whose item and device have no
                // assignment.
                var deviceAssignments = _itemDeviceAssignmentRepository.Get().Where(x => itemIDs.Contains(x.ItemId))
                                                                        .Select(x => new { x.ItemId, x.DeviceId, x.OrderPoint })
                                                                        .ToDictionary(x => (x.ItemId, x.DeviceId), x => x.OrderPoint);

                overviews = overviews.Where(x => x.Level == 0 || (filter.ItemCriticalLevel.Operator == ComparisonOperator.Equal
                                                 ? ItemQuantityCalculator.CriticalLevel(x.CriticalLevel, deviceAssignments[(x.ItemId, x.DeviceId)]) == filter.ItemCriticalLevel.Value
                                                 : filter.ItemCriticalLevel.Operator == ComparisonOperator.GreaterThan
                                                 ? ItemQuantityCalculator.CriticalLevel(x.CriticalLevel, deviceAssignments[(x.ItemId, x.DeviceId)]) > filter.ItemCriticalLevel.Value
                                                 : ItemQuantityCalculator.CriticalLevel(x.CriticalLevel, deviceAssignments[(x.ItemId, x.DeviceId)]) < filter.ItemCriticalLevel.Value));
            }

            return overviews;
        }

        /// <summary>
        /// All joins are done in memory. Items, devices, picks, allocations, due dates,
        /// translations and custom fields are each read once into dictionaries or lookups before
        /// the rows are built, so the returned IQueryable is only a wrapper over an in-memory
        /// sequence.
        /// </summary>
        public IQueryable<PickedItemsOverview> Get(PickedItemsOverviewFilter filter)
        {
            var locale = Thread.CurrentPrincipal.GetLocale();
            // Users are keyed by Name so that GetUserFullName can resolve the domain-stripped pick
            // user name; .Result blocks the calling thread until the user list arrives.
            var users = _accessControlClientFactory.Create().GetUsersSpecialAsync().Result.ToLookup(x => x.Name);

            IQueryable<Item> itemsQuery = _itemRepository.Get().Where(x => x.Type == ItemType.Item);

            itemsQuery = ApplyItemFilters(itemsQuery, filter);

            var itemsDict = itemsQuery.Select(x => new
            {
                x.Id,
                x.ExternalId,
                x.Name,
                x.Type,
                DispenseUnit = x.Units.DispenseUnit,
                VendorId = x.VendorItem.VendorId,
                OrderCode = x.VendorItem.OrderCode,
                BarCode = x.VendorItem.BarCode,
                ManufacturerId = x.ManufacturerItem.ManufacturerId,
                x.GtcClassification,
                x.CategoryId,
                x.PackageQuantity,
                x.CriticalLevel,
                x.IsSerialized,
            }).ToDictionary(x => x.Id);

            // Holds every device, not only filtered ones, because its keys also define the set of
            // known devices passed to ApplyDeviceFilters.
            var devicesDict = _deviceRepository.Get().Select(x => new
            {
                x.Id,
                x.Name,
                x.DeviceInformation.ApplicationVersion
            }).ToDictionary(x => x.Id);

            // Keeps only picks with quantity still out. For example, Quantity 5 with
            // ReturnedQuantity 1 and returned entries summing to 2 leaves 2 and is kept; returns
            // totalling 5 drop the pick.
            var pickedItemsQuery = _pickRepository.Get()
                .Where(x => x.Quantity > ((x.ReturnedQuantity ?? 0) + (x.ReturnedQuantities.Any() ? x.ReturnedQuantities.Sum(q => q.Quantity) : 0)));

            pickedItemsQuery = ApplyDeviceFilters(pickedItemsQuery, devicesDict.Keys.ToArray(), filter);

            var itemIds = new HashSet<string>(itemsDict.Keys);

            // The projected Quantity repeats the remaining-quantity arithmetic above, so a row
            // shows 2 rather than 5 in that example. Each item id set is passed both as a query
            // predicate and as a separate predicate to the Filter extension.
            var filteredPickedItems = pickedItemsQuery.Filter(itemIds, x => itemIds.Contains(x.ItemId),
                x => new
                {
                    x.Id,
                    x.ItemId,
                    Quantity = x.Quantity - (x.ReturnedQuantity ?? 0) - (x.ReturnedQuantities.Any() ? x.ReturnedQuantities.Sum(q => q.Quantity) : 0),
                    x.CreatedOn,
                    x.UserName,
                    x.SerialNumber,
                    x.DeviceId
                },
                x => itemIds.Contains(x.ItemId)).ToArray();

            var pickIds = new HashSet<string>(filteredPickedItems.Select(x => x.Id));
            // Only physical allocations are loaded. A pick with several of them uses the first one
            // found when the rows are built below.
            var pickCostAllocations = _pickCostAllocationRepository.Get().Where(x => x.IsPhysical)
                .Filter(pickIds, x => pickIds.Contains(x.PickId),
                        x => new
                        {
                            x.PickId,
                            x.DefinitionId,
                            x.DefinitionValue,
                            x.LevelId,
                            x.LevelName
                        },
                        x => pickIds.Contains(x.PickId))
                .ToLookup(x => x.PickId);

            // Only serialized instances without a stock location are read, keyed by item and
            // serial number. Their due dates become each row's LoanTimeEnds.
            var dueDates = _serializedItemInstanceRepository.Get().Where(x => x.StockLocationId == null).Filter(itemIds,
                x => itemIds.Contains(x.ItemId),
                x => new
                {
                    x.ItemId,
                    x.SerialNumber,
                    x.DueDate
                },
                x => itemIds.Contains(x.ItemId)).ToLookup(x => (x.ItemId, x.SerialNumber), x => x.DueDate);

            // Translations are read for the current locale and for the "Default" culture; a row
            // prefers the locale text and falls back to the default one.
            var itemTranslations = _itemTranslationRepository.Get().Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
              .Filter(itemIds, x => itemIds.Contains(x.ItemId),
              x => new
              {
                  x.ItemId,
                  x.TranslationEntry.CultureCode,
                  x.TranslationEntry.Translation
              },
              x => itemIds.Contains(x.ItemId)).ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);

            var customFieldValues = _customFieldValueRepository.Get().AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId),
                x => new
                {
                    x.ItemId,
                    x.CustomFieldId,
                    x.Value
                },
                x => itemIds.Contains(x.ItemId)).ToLookup(x => x.ItemId, x => new CustomFieldValueView()
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value
                });


            // groups maps a group key to its rows. searchCache maps a (DefinitionValue, LevelName)
            // pair to the definitions already seen under it, each stored with its definition and
            // level ids for thumbnail comparison.
            var groups = new Dictionary<string, List<PickedItemsOverview>>();
            var searchCache = new Dictionary<(string, string), Dictionary<string, (string, string)>>();
            foreach (var pickItem in filteredPickedItems)
            {
                // The local function GetPickItemId reads this captured variable, so allocation
                // must be assigned before that function is called.
                var allocation = pickCostAllocations[pickItem.Id].FirstOrDefault();
                var pickItemId = GetPickItemId();
                if (!groups.ContainsKey(pickItemId))
                {
                    groups.Add(pickItemId, new List<PickedItemsOverview>());
                }

                // Every pick here has an item in itemsDict, because picks were filtered by the
                // same item id set.
                var item = itemsDict[pickItem.ItemId];
                var level = 1;
                // One row is built per matching due date, so a pick whose item and serial number
                // match several instances yields several rows. Without any match, one row with a
                // null due date is built.
                foreach (var dueDate in dueDates.Contains((pickItem.ItemId, pickItem.SerialNumber)) ? dueDates[(pickItem.ItemId, pickItem.SerialNumber)] : new DateTimeOffset?[] { null })
                {
                    var overview = new PickedItemsOverview()
                    {
                        Id = pickItem?.Id,
                        ItemId = pickItem.ItemId,
                        ItemExternalId = item.ExternalId,
                        ItemName = item.Name,
                        ItemDescription = itemTranslations[(item.Id, locale)]?.FirstOrDefault() ?? itemTranslations[(item.Id, "Default")]?.FirstOrDefault(),
                        ItemType = item.Type,
                        IsSerialized = item.IsSerialized,
                        SerialNumber = pickItem.SerialNumber,
                        DefinitionId = allocation?.DefinitionId,
                        DefinitionValue = allocation?.DefinitionValue,
                        StepId = allocation?.LevelId,
                        StepName = allocation?.LevelName,
                        Quantity = pickItem.Quantity,
                        UnitOfMeasure = item.DispenseUnit,
                        OrderCode = item.OrderCode,
                        BarCode = item.BarCode,
                        PickedOn = pickItem.CreatedOn,
                        PickedBy = GetUserFullName(users, pickItem.UserName),
                        PickedByUserName = GetUserName(pickItem.UserName),
                        GtcClassification = item.GtcClassification,
                        CategoryId = item.CategoryId,
                        CustomFieldValues = new List<CustomFieldValueView>(customFieldValues[pickItem.ItemId]),
                        CriticalLevel = item.CriticalLevel,
                        PackageQuantity = item.PackageQuantity,
                        ManufacturerId = item.ManufacturerId,
                        VendorId = item.VendorId,
                        DeviceId = pickItem.DeviceId,
                        DeviceName = devicesDict[pickItem.DeviceId].Name,
                        IsScrapAllowed = IsScrapAllowed(devicesDict[pickItem.DeviceId].ApplicationVersion),
                        LoanTimeEnds = dueDate,
                        Level = level
                    };

                    groups[pickItemId].Add(overview);
                }

                // Builds the group key. With no DefinitionValue, the key is NoCostAllocationID.
                // Otherwise definitions sharing a value and step name are merged when their
                // thumbnails match. For example, definition d1 with value X and step L gives key
                // "d1-X" and is cached under (X, L). A later d2 with value X and step L and equal
                // thumbnails also gets "d1-X"; with different thumbnails it is cached and gets
                // "d2-X".
                string GetPickItemId()
                {
                    if (string.IsNullOrEmpty(allocation?.DefinitionValue))
                    {
                        return NoCostAllocationID;
                    }

                    if (searchCache.TryGetValue((allocation?.DefinitionValue, allocation?.LevelName), out var cachedSteps))
                    {
                        // A definition already cached under this value and step skips the
                        // thumbnail comparison and keeps its own key from the final return.
                        if (!cachedSteps.ContainsKey(allocation?.DefinitionId))
                        {
                            foreach (var cachedStep in cachedSteps)
                            {
                                if (CAThumbnailsComparer.HasEqualThumbnails(_entityThumbnailRepository, cachedStep.Value.Item1, cachedStep.Value.Item2, allocation?.DefinitionId, allocation?.LevelId))
                                {
                                    return string.Format("{0}-{1}", cachedStep.Key, allocation?.DefinitionValue);
                                }
                            }

                            // Caching a definition with no thumbnail match lets later definitions
                            // be compared against it as well.
                            cachedSteps.Add(allocation?.DefinitionId, (allocation?.DefinitionId, allocation?.LevelId));
                        }
                    }
                    else
                    {
                        searchCache.Add((allocation?.DefinitionValue, allocation?.LevelName), new Dictionary<string, (string, string)>
                        {
                            [allocation.DefinitionId] = (allocation?.DefinitionId, allocation?.LevelId)
                        });
                    }

                    return allocation?.DefinitionId + "-" + allocation.DefinitionValue;
                }
            }

            return ApplyCriticalLevelFilter(IterateDictionary(groups), filter).AsQueryable();
        }

        /// <summary>
        /// Yields each group as a Level 0 header with zero quantity, followed by its rows. The
        /// header's DefinitionId is the group key itself, and its value and step fields come from
        /// the group's first row.
        /// </summary>
        private IEnumerable<PickedItemsOverview> IterateDictionary(Dictionary<string, List<PickedItemsOverview>> dictionary)
        {
            foreach (var pair in dictionary)
            {
                var groupOverview = new PickedItemsOverview
                {
                    Id = pair.Key,
                    DefinitionId = pair.Key == NoCostAllocationID ? null : pair.Key,
                    DefinitionValue = pair.Key == NoCostAllocationID ? null : pair.Value.First().DefinitionValue,
                    StepId = pair.Key == NoCostAllocationID ? null : pair.Value.First().StepId,
                    StepName = pair.Key == NoCostAllocationID ? null : pair.Value.First().StepName,
                    Quantity = 0,
                    Level = 0
                };

                yield return groupOverview;

                foreach (var item in pair.Value)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Scrapping requires a device application version of at least 1.58. For example, "1.57.3"
        /// gives false while "1.58" and "2.0" give true, and a blank version gives false. new
        /// Version throws for a string it cannot parse, such as a single number.
        /// </summary>
        private bool IsScrapAllowed(string deviceVersion)
        {
            if (string.IsNullOrWhiteSpace(deviceVersion))
            {
                return false;
            }

            var version = new Version(deviceVersion);
            if (version.Major < 1 || (version.Major == 1 && version.Minor < 58))
            {
                return false;
            }

            return true;
        }
        private static string GetUserFullName(ILookup<string, AccessControl.Client.Proxies.UserProxy> users, string userName)
        {
            if (string.IsNullOrWhiteSpace(userName))
            {
                return userName;
            }

            if (userName.IndexOf('\\') > -1)
            {
                userName = userName.Substring(userName.IndexOf('\\') + 1);
            }

            var user = users[userName].FirstOrDefault();

            if(user == null)
            {
                return userName;
            }

            return string.IsNullOrWhiteSpace(user.UserName) ? user.UserSurname : user.UserName + " " + user.UserSurname;
        }

        /// <summary>
        /// Same domain stripping as GetUserFullName without the lookup; a null name stays null.
        /// </summary>
        private static string GetUserName(string userName)
        {
            if (userName?.IndexOf('\\') > -1)
            {
                userName = userName.Substring(userName.IndexOf('\\') + 1);
            }

            return userName;
        }

        /// <summary>
        /// The request is uploaded before the task is created, so the task's file name already
        /// points to stored content. A fresh Guid in the blob name keeps concurrent exports apart.
        /// The returned Guid is whatever CreateTask returns for the task.
        /// </summary>
        public Guid ScheduleExport(PickedItemsOverviewExportModel exportModel)
        {
            string uploadFileName = $"{RunnableTasks.PickedItemsPdfExporter}_{Guid.NewGuid()}.json";
            _blobClient.UploadText(uploadFileName, TaskContainerName, Newtonsoft.Json.JsonConvert.SerializeObject(exportModel));

            return _tasksService.CreateTask(RunnableTasks.PickedItemsPdfExporter.ToString(), uploadFileName, Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetCustomerId());
        }

        /// <summary>
        /// Reads from the exports container, not the task container used by ScheduleExport, and
        /// returns only the blob stream of the download result.
        /// </summary>
        public async Task<Stream> DownloadExportFileAsync(string fileName)
        {
            return (await _blobClient.DownloadToStream(fileName ?? "", OverviewsExportsContainerName, true)).BlobStream;
        }

        /// <summary>
        /// Flat shape joining a pick's cost allocation fields with its item, remaining quantity,
        /// pick time, user, device and serial number.
        /// </summary>
        private sealed class PickedItem
        {
            public string PickId { get; set; }
            public string DefinitionId { get; set; }
            public string DefinitionValue { get; set; }
            public string LevelId { get; set; }
            public string LevelName { get; set; }
            public string ItemId { get; set; }
            public int Quantity { get; set; }
            public DateTimeOffset? PickedOn { get; set; }
            public string UserName { get; set; }
            public string DeviceId { get; set; }
            public string SerialNumber { get; set; }
        }
    }
}
