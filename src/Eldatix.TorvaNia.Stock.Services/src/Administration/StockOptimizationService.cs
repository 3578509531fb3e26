/*
 * Runs the administration side of stock optimization: it starts an optimization task and records
 * its parameters, reads chart series, builds a grouped overview from optimization results and item
 * overviews, and turns edited overview rows into item and device-assignment updates. Start queues
 * a task through the inherited tasks service and stores a snapshot keyed by the task id, and
 * GetOverview later reads the results stored under that same task id. TransformMany builds the
 * item and assignment collections that PatchMany then saves. Exports go through blob storage:
 * ScheduleExport uploads the request and queues a task, and DownloadExportFileAsync reads a file
 * by name from a second container.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using System.Reflection;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Storage;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class StockOptimizationService : StockOptimizationServiceBase, IStockOptimizationService
    {
        /// <summary>
        /// Keys looked up in the expando rows handled by TransformMany; Id holds a stock
        /// optimization result id, and the other three mark which fields a row changes.
        /// </summary>
        public const string PropertyItemClassification = "ItemClassification";
        public const string PropertyId = "Id";
        public const string PropertyOrderPoint = "OrderPoint";
        public const string PropertyMinQuantity = "MinQuantity";
        public const string PropertyMaxQuantity = "MaxQuantity";
        /// <summary>
        /// Holds every public property name of StockOptimizationResult except the three stock-level
        /// series, computed once by reflection. GetOverview projects results onto these fields so
        /// the series are left out of the overview query.
        /// </summary>
        private static readonly string[] ResultListFields = typeof(StockOptimizationResult).GetProperties().Select(x => x.Name)
            .Except(new [] { "HistoricalStockLevels", "StockLevels", "SafetyStockLevels" }).ToArray();
        
        private readonly IAdministrationItemDeviceAssignmentService _itemDeviceAssignmentService;
        private readonly IItemOverviewService _itemOverviewService;
        private readonly IAdministrationItemService _itemService;
        /// <summary>
        /// Both settings are read lazily, so each settings service is only called the first time
        /// its value is needed, once per service instance.
        /// </summary>
        private readonly Lazy<TimeZoneInfoView> _timeZoneLazy;
        private readonly Lazy<ItemSettings> _itemSettings;
        private readonly IBlobClient _blobClient;
        /// <summary>
        /// Result error messages that GetOverview reports as the NoTransactions advice; a result
        /// with a null error or any other message gets no such advice.
        /// </summary>
        private string[] NoTransactionErrors = { "UnableToCalculateLeadTime", "NoDataToPerformStockOptimization", "NotEnoughDataToPerformStockOptimization"};

        public StockOptimizationService(
            ITasksService tasksService,
            IStockOptimizationSnapshotInfoRepository stockOptimizationInfoRepository,
            IStockOptimizationResultRepository stockOptimizationResultRepository,
            IItemDeviceAssignmentRepository deviceAssignmentRepository,
            IAdministrationItemDeviceAssignmentService itemDeviceAssignmentService,
            IItemOverviewService itemOverviewService,
            IAdministrationItemService itemService,
            IGeneralSettingsService generalSettings,
            IStockSettingService stockSettings,
            IBlobClient blobClient)
            : base(tasksService, deviceAssignmentRepository, stockOptimizationInfoRepository, stockOptimizationResultRepository)
        {
            _blobClient = blobClient;
            _itemDeviceAssignmentService = itemDeviceAssignmentService;
            _itemOverviewService = itemOverviewService;
            _itemService = itemService;
            _timeZoneLazy = new Lazy<TimeZoneInfoView>(() => generalSettings.CurrentTimeZone());
            _itemSettings = new Lazy<ItemSettings>(() => stockSettings.GetStockAdministrationSettingGroup().ItemSettings);
        }
        
        /// <summary>
        /// Resolves the optimization window, queues the task and records its snapshot, then returns
        /// the task id as a string.
        /// </summary>
        public string Start(StockOptimizationParams optimizationParams)
        {
            // From and To are written back into the parameters before serialization, so the queued
            // task payload and the snapshot both carry the concrete window and not only the chosen
            // time period.
            CalculateOptimizationPeriod(out var from, out var to, optimizationParams.TimePeriod, _timeZoneLazy.Value);
            optimizationParams.From = from;
            optimizationParams.To = to;

            // The task is created under the current thread principal's user name and customer id.
            // Its id also becomes the snapshot key and the value returned to the caller.
            var taskId = _tasksService.EnsureTask(RunnableTasks.StockOptimization.ToString(), JsonConvert.SerializeObject(optimizationParams),
                UserExtensions.GetUserName(Thread.CurrentPrincipal), UserExtensions.GetCustomerId(Thread.CurrentPrincipal));
            // From.Value and To.Value depend on the assignments above having set both values.
            _optimizationInfoRepo.AddInfo(taskId.ToString(), new StockOptimizationSnapshotInfo
            {
                Id = taskId.ToString(),
                From = optimizationParams.From.Value,
                To = optimizationParams.To.Value,
                ServiceLevel = optimizationParams.ServiceLevel,
                OrderingDays = optimizationParams.OrderingDays,
                Devices = optimizationParams.Devices,
                Vendors = optimizationParams.Vendors,
                Stocks = optimizationParams.Stocks,
                ItemCategory = optimizationParams.ItemCategory,
                ItemClassification = optimizationParams.ItemClassification,
                CalculateSafetyStock = optimizationParams.CalculateSafetyStock
            });

            return taskId.ToString();
        }

        /// <summary>
        /// Removes only the latest task found for the current customer; when there is none, the
        /// call does nothing.
        /// </summary>
        public void Delete()
        {
            var task = GetLatestForCustomer();
            
            if (task != null)
            {
                _tasksService.Delete(task);
            }
        }

        /// <summary>
        /// Returns null when no result exists for the id. Otherwise requireHistoryData chooses
        /// between the historical series and the calculated series of the same result.
        /// </summary>
        public ICollection<StockLevelInTime> GetChartData(string optimizationId, bool requireHistoryData = false)
        {
            var result = _optimizationResultRepo.Get(optimizationId);

            if (requireHistoryData)
            {
                return result?.HistoricalStockLevels;
            }

            return result?.StockLevels;
        }

        /// <summary>
        /// Saves the collections built by TransformMany, items first and device assignments second,
        /// each through its own service.
        /// </summary>
        public void PatchMany(IReadOnlyCollection<Item> items, IReadOnlyCollection<ItemDeviceAssignment> itemDeviceAssignments)
        {
            _itemService.UpdateMany(items);
            _itemDeviceAssignmentService.UpdateMany(itemDeviceAssignments);
        }

        /// <summary>
        /// Turns edited overview rows into item and device-assignment objects. Each row's Id is a
        /// stock optimization result id, and that result supplies the item external id and device
        /// id that locate the real records. One row can feed both outputs: ItemClassification
        /// changes the item, while OrderPoint, MinQuantity and MaxQuantity change the assignment of
        /// that item on that device.
        /// </summary>
        public (IReadOnlyCollection<Item>, IReadOnlyCollection<ItemDeviceAssignment>) TransformMany(
            IReadOnlyCollection<ExpandoObject> expandoObjects)
        {
            // Every row must contain an Id key, or the dictionary lookup throws
            // KeyNotFoundException.
            var idHash = new HashSet<string>(expandoObjects.Select(x => ((IDictionary<string, object>) x)[PropertyId].ToString()));
            
            // Loads only Id, ItemExternalId and DeviceId for the results named by the rows, keyed
            // by result id.
            var resultsByIdCache = _optimizationResultRepo.Get()
                .Filter(idHash, x => idHash.Contains(x.Id), x => new { x.Id, x.ItemExternalId, x.DeviceId }, x => idHash.Contains(x.Id))
                .ToDictionary(x =>x.Id);

            // Rows that touch assignment fields, keyed by result id; two such rows with the same
            // Id make ToDictionary throw.
            var assignmentsExpandos = expandoObjects.Where(ShouldUpdateDeviceAssignment)
                .ToDictionary(x => ((IDictionary<string, object>) x)[PropertyId].ToString());

            // Rows that change classification, keyed by the item external id of their result, or
            // by the raw Id when no result matches. Two rows for different devices of the same
            // item map to one external id, and ToDictionary then throws on the duplicate key.
            var itemsExpandos = expandoObjects.Where(ShouldUpdateItem)
                .ToDictionary(x => resultsByIdCache.TryGetValue(((IDictionary<string, object>) x)[PropertyId].ToString(), out var result) ? result.ItemExternalId : ((IDictionary<string, object>) x)[PropertyId].ToString());
            
            var updatingAssignmentIds = new HashSet<string>(assignmentsExpandos.Keys);
            var itemsExternalIdHash = new HashSet<string>(itemsExpandos.Keys);
            
            var deviceAssignments = Array.Empty<ItemDeviceAssignment>();
            var items = Array.Empty<Item>();
            
            // Each lookup is skipped when no row needs it, which leaves the matching output as an
            // empty array.
            if (updatingAssignmentIds.Any())
            {
                // Maps (item external id, device id) back to the result id so each loaded
                // assignment can find its row. For example, row {Id: r1, OrderPoint: 5} with
                // result r1 for item A on device d1 gives the key (A, d1) -> r1, and the
                // assignment of A on d1 gets OrderPoint 5.
                var itemDeviceToResultIdCache = resultsByIdCache.Where(x => updatingAssignmentIds.Contains(x.Key))
                    .ToDictionary(x => (x.Value.ItemExternalId, x.Value.DeviceId), x => x.Key);
                var externalIdHash = new HashSet<string>(itemDeviceToResultIdCache.Keys.Select(x => x.Item1));

                // Assignments are narrowed first by item external id and then kept only when their
                // exact item and device pair was edited, so other devices of the same item are
                // left out.
                deviceAssignments = _deviceAssignmentRepo.Get()
                    .Filter(externalIdHash, x => externalIdHash.Contains(x.Item.ExternalId), x => new {Assignment = x, x.Item.ExternalId},
                        x => itemDeviceToResultIdCache.ContainsKey((x.ExternalId, x.Assignment.DeviceId)))
                    .Where(x => itemDeviceToResultIdCache.ContainsKey((x.ExternalId, x.Assignment.DeviceId)))
                    .Select(x =>
                    {
                        IDictionary<string, object> expando = assignmentsExpandos[itemDeviceToResultIdCache[(x.ExternalId, x.Assignment.DeviceId)]];
                        // The values are set on the object returned by ObjectDeepCopier, and that
                        // object, not x.Assignment, is what goes into the result.
                        var copy = ObjectDeepCopier.Default.Copy<ItemDeviceAssignment>(x.Assignment);

                        if (expando.ContainsKey(PropertyOrderPoint))
                        {
                            // A present key with a null or non-numeric value makes int.Parse
                            // throw, and that aborts the whole transformation.
                            copy.OrderPoint = int.Parse(expando[PropertyOrderPoint]?.ToString());
                        }

                        if (expando.ContainsKey(PropertyMaxQuantity))
                        {
                            copy.MaxQuantity = int.Parse(expando[PropertyMaxQuantity]?.ToString());
                        }

                        if (expando.ContainsKey(PropertyMinQuantity))
                        {
                            copy.MinQuantity = int.Parse(expando[PropertyMinQuantity]?.ToString());
                        }

                        return copy;
                    })
                    .ToArray();
            }
            
            if (itemsExternalIdHash.Any())
            {
                // The service calibration and custom field values are included so they can be
                // attached to each returned item.
                items = _itemService.Get()
                    .Include(x => x.ServiceCalibration)
                    .Include(x => x.CustomFieldValues)
                    .Filter(itemsExternalIdHash, x => itemsExternalIdHash.Contains(x.ExternalId), x => x, x => itemsExternalIdHash.Contains(x.ExternalId))
                    .Select(x =>
                    {
                        IDictionary<string, object> expando = itemsExpandos[x.ExternalId];
                        var copy = ObjectDeepCopier.Default.Copy<Item>(x);
                        // These two navigation properties are set to the loaded instances instead
                        // of being taken from the copier's result.
                        copy.CustomFieldValues = x.CustomFieldValues;
                        copy.ServiceCalibration = x.ServiceCalibration;
                        
                        if (expando.ContainsKey(PropertyItemClassification))
                        {
                            // The value must name an ItemClassification member, or give its
                            // numeric form, which Enum.Parse also accepts; a null or any other
                            // value throws.
                            copy.Classification = (ItemClassification) Enum.Parse(typeof(ItemClassification), expando[PropertyItemClassification]?.ToString());
                        }
                        return copy;
                    })
                    .ToArray();
            }
            
            return (items, deviceAssignments);
        }

        /// <summary>
        /// A row counts as an item change only when it has the ItemClassification key, whatever
        /// that key's value is.
        /// </summary>
        private bool ShouldUpdateItem(IDictionary<string, object> expando)
        {
            return expando.Any(x => x.Key == PropertyItemClassification);
        }

        /// <summary>
        /// A row counts as an assignment change when any of the three quantity keys is present; the
        /// same row can also count as an item change.
        /// </summary>
        private bool ShouldUpdateDeviceAssignment(IDictionary<string, object> expando)
        {
            return expando.Any(x => x.Key == PropertyOrderPoint) || expando.Any(x => x.Key == PropertyMinQuantity) ||
                   expando.Any(x => x.Key == PropertyMaxQuantity);
        }

        /// <summary>
        /// The export request is uploaded as a JSON blob to the sstasks container before the task
        /// is created, and the task payload is only that blob's file name. The name joins the task
        /// name with a new Guid, so each request gets its own blob.
        /// </summary>
        public Guid ScheduleExport(StockOptimizationOverviewExportModel exportModel)
        {
            var filename = $"{RunnableTasks.StockOptimizationOverviewsExport}_{Guid.NewGuid()}.json";
            _blobClient.UploadText(filename, "sstasks", JsonConvert.SerializeObject(exportModel));
            
            return _tasksService.CreateTask(RunnableTasks.StockOptimizationOverviewsExport.ToString(), filename,
                UserExtensions.GetUserName(Thread.CurrentPrincipal), UserExtensions.GetCustomerId(Thread.CurrentPrincipal));
        }

        public async Task<Stream> DownloadExportFileAsync(string fileName)
        {
            // A null file name is replaced by an empty string. Files are read from the
            // ssoverviewsexports container, not from the container ScheduleExport writes to.
            return (await _blobClient.DownloadToStream(fileName ?? "", "ssoverviewsexports")).BlobStream;
        }

        /// <summary>
        /// Builds a flat, grouped list: for each item external id, a Level 0 summary row followed
        /// by one Level 1 row per device that has both a result in this task and a matching item
        /// overview. Returns an empty sequence when the task has no results in scope.
        /// </summary>
        public IEnumerable<StockOptimizationOverview> GetOverview(string taskId, StockOptimizationOverviewFilter overviewFilter, IReadOnlyCollection<string> itemIds)
        {
            // isDefined is null when the filter or its status list is null; only a true value
            // triggers the Defined filtering further down.
            var isDefinedImported = overviewFilter?.IsFromExternalSource == true;
            var isDefined = overviewFilter?.ItemStatuses?.Contains(ItemStatus.Defined);

            // Only Level 1 item overviews are kept, and each one is matched below to a result by
            // item external id and device id.
            var itemOverviews = _itemOverviewService.Get(
                new ItemOverviewFilter
                {
                    Devices = overviewFilter.Devices,
                    Vendors = overviewFilter.Vendors,
                    Manufacturers = overviewFilter.Manufacturers,
                    Categories = overviewFilter.Categories,
                    ItemClassifications = overviewFilter.ItemClassifications,
                    GtcClassifications = overviewFilter.GtcClassification == null ? null : new[] { overviewFilter.GtcClassification },
                    ItemStatuses = overviewFilter.ItemStatuses,
                    Stocks = overviewFilter.Stocks,
                    IsQuoted= overviewFilter.IsQuoted,
                    IsFromExternalSource= overviewFilter.IsFromExternalSource,
                    IsAssembly = overviewFilter.IsAssembly,
                    IsSerialized = overviewFilter.IsSerialized,
                    IsServiced = overviewFilter.IsServiced,
                    ItemTypes = overviewFilter.ItemTypes
                },
                itemIds).Where(x => x.Level == 1).ToArray();

            var itemStockOptimizationResults = _optimizationResultRepo.Get().Where(x => x.TaskId == taskId);

            // Rebuilds the result query as x => new StockOptimizationResult { field = x.field, ...
            // } over ResultListFields, so the three stock-level series are not selected.
            var resultSelectStatmentExpression = CreateStatementExpression<StockOptimizationResult>(ResultListFields);
            itemStockOptimizationResults = itemStockOptimizationResults
                .Provider
                .CreateQuery<StockOptimizationResult>(Expression.Call(typeof(Queryable), "Select", new Type[] { typeof(StockOptimizationResult), typeof(StockOptimizationResult) },
                    itemStockOptimizationResults.Expression, resultSelectStatmentExpression));
            
            StockOptimizationResult[] optimizationResult = Array.Empty<StockOptimizationResult>();
            // With explicit item ids, results are limited to the external ids of the overviews
            // found for those ids; without ids, every result of the task is used.
            if (itemIds != null && itemIds.Any())
            {
                var externalIds = new HashSet<string>(itemOverviews.Select(x => x.ItemExternalId));
                optimizationResult = itemStockOptimizationResults.Filter(externalIds, x => externalIds.Contains(x.ItemExternalId), x => x, x => externalIds.Contains(x.ItemExternalId)).ToArray();
            }
            else
            {
                optimizationResult = itemStockOptimizationResults.ToArray();
            }

            if (optimizationResult == null || !optimizationResult.Any())
            {
                return Enumerable.Empty<StockOptimizationOverview>();
            }
            
            // When Defined is requested, only Defined overviews are kept: internal ones if Defined
            // is among the statuses, and imported ones if IsFromExternalSource is true. An
            // overview with another status is dropped even if that status was also requested.
            if (isDefined == true || isDefinedImported)
            {
                itemOverviews = itemOverviews.Where(a => (isDefined == true && a.ItemStatus == ItemStatus.Defined && !a.IsFromExternalSource) ||
                                                            (isDefinedImported && a.ItemStatus == ItemStatus.Defined && a.IsFromExternalSource)).ToArray();
            }

            var stockOptimization = new Dictionary<string, List<StockOptimizationOverview>>();

            foreach (var resultItem in optimizationResult)
            {
                // Searches the overviews linearly for each result, so the cost grows with results
                // times overviews; results without a matching overview are skipped.
                var overviewItem = itemOverviews.FirstOrDefault(x => x.ItemExternalId == resultItem.ItemExternalId && x.DeviceId == resultItem.DeviceId);
                
                if (overviewItem != null)
                {
                    // Results are grouped by item external id so that IterateDictionary can emit
                    // one summary row per item.
                    if (!stockOptimization.ContainsKey(resultItem.ItemExternalId))
                    {
                        stockOptimization.Add(resultItem.ItemExternalId, new List<StockOptimizationOverview>());
                    }

                    var item = new StockOptimizationOverview
                    {
                        Id = resultItem.Id,
                        ItemExternalId = overviewItem.ItemExternalId,
                        ItemId = overviewItem.ItemId,
                        ItemName = overviewItem.ItemName,
                        ItemDescription = overviewItem.ItemDescription,
                        ItemStatus = overviewItem.ItemStatus,
                        ItemClassification = overviewItem.ItemClassification,
                        GtcClassification = overviewItem.GtcClassification,
                        BarCode = overviewItem.BarCode,
                        OrderCode = overviewItem.OrderCode,
                        PackageQuantity = resultItem.DispensePackageQuantity,
                        CustomFieldValues = overviewItem.CustomFieldValues,
                        CategoryId = overviewItem.CategoryId,
                        StockId = resultItem.StockId,
                        StockName = resultItem.StockName,
                        DeviceId = overviewItem.DeviceId,
                        DeviceName = overviewItem.DeviceName,
                        IsQuoted = overviewItem.IsQuoted,
                        VendorId = overviewItem.VendorId,
                        ManufacturerId = overviewItem.ManufacturerId,
                        SafetyStockProposed = resultItem.SafetyStock,
                        MaxQuantity = overviewItem.MaxQuantity,
                        OrderPoint = overviewItem.OrderPoint
                    };
                    // Proposed values add the safety stock, with a missing safety stock counted as
                    // 0. For example, MaxQuantity 20, OrderPoint 8 and SafetyStock 5 give
                    // MaxQuantityProposed 25 and OrderPointProposed 13.
                    item.MaxQuantityProposed = resultItem.MaxQuantity + (resultItem.SafetyStock ?? 0);
                    item.OrderPointProposed = resultItem.OrderPoint + (resultItem.SafetyStock ?? 0);
                    item.Advices = new List<Advice>();
                    item.ConsumedQuantity = resultItem.ConsumedQuantity;
                    item.AverageDailyConsumption = resultItem.AverageDailyConsumption;
                    item.ProposedClassification = resultItem.Classification;
                    item.NumberOfPicks = resultItem.NumberOfPicks;
                    item.CostOfPicks = resultItem.CostOfPicks;
                    // A blank currency name leaves Currency null instead of creating an entry with
                    // no name.
                    item.Currency = string.IsNullOrWhiteSpace(resultItem.CostOfPicksCurrency)
                        ? null
                        : new Currency
                        {
                            Name = resultItem.CostOfPicksCurrency,
                            Position = resultItem.CostOfPicksCurrencyPosition
                        };
                    item.PurchasedQuantity = resultItem.PurchasedQuantity;
                    item.HasOptimizationAvailable = ItemHasOptimization(overviewItem, resultItem);
                    item.ItemType = overviewItem.ItemType;
                    item.IsConsignment = overviewItem?.IsConsignment;
                    item.ItemCriticalLevel = overviewItem?.ItemCriticalLevel;
                    item.ItemQuantityState = overviewItem?.ItemQuantityState;
                    item.ItemQuantityValue = overviewItem?.ItemQuantityValue ?? 0;
                    item.MissingToMax = overviewItem?.MissingToMax;
                    item.MinQuantity = overviewItem?.MinQuantity;
                    item.NewQuantity = overviewItem?.NewQuantity;
                    item.PickedQuantity = overviewItem?.PickedQuantity;
                    item.ForServiceQuantity = overviewItem?.ForServiceQuantity;
                    item.RefurbishedQuantity = overviewItem?.RefurbishedQuantity;
                    item.UsedQuantity = overviewItem?.UsedQuantity;
                    item.Level = 1;
                    // Runs after Advices is set to an empty list and ItemType is copied, because
                    // the checks read both of them.
                    CheckAdvices(ref item, resultItem);

                    // Total quantity is derived by ItemQuantityCalculator from the overview's new,
                    // used and refurbished quantities and then its picked quantity.
                    var totalQuantityInStock = ItemQuantityCalculator.CalculateQuantityInStock(overviewItem.NewQuantity, overviewItem.UsedQuantity, overviewItem.RefurbishedQuantity);
                    item.TotalQuantity = ItemQuantityCalculator.CalculateTotalQuantity(totalQuantityInStock, overviewItem.PickedQuantity);
                    stockOptimization[resultItem.ItemExternalId].Add(item);
                }
            }

            // Materialized so the lazy iterator runs once and the caller receives an array.
            return IterateDictionary(stockOptimization).ToArray();
        }
        
        /// <summary>
        /// For each group, yields a synthetic Level 0 row whose Id and ItemExternalId are both the
        /// external id, with item-level fields taken from the group's first row, followed by the
        /// group's own rows. Every group has at least one row, because a list is only created just
        /// before an item is added to it.
        /// </summary>
        private IEnumerable<StockOptimizationOverview> IterateDictionary(Dictionary<string, List<StockOptimizationOverview>> overviews)
        {
            foreach (var pair in overviews)
            {
                var firstItem = pair.Value.First();
                var mainRecord = new StockOptimizationOverview
                {
                    Id = pair.Key,
                    ItemExternalId = pair.Key,
                    ItemId = firstItem.ItemId,
                    ItemName = firstItem.ItemName,
                    ItemDescription = firstItem.ItemDescription,
                    ItemStatus = firstItem.ItemStatus,
                    ItemType = firstItem.ItemType,
                    ItemClassification = firstItem.ItemClassification,
                    GtcClassification = firstItem.GtcClassification,
                    BarCode = firstItem.BarCode,
                    OrderCode = firstItem.OrderCode,
                    PackageQuantity = firstItem.PackageQuantity,
                    CustomFieldValues = firstItem.CustomFieldValues,
                    CategoryId = firstItem.CategoryId,
                    IsQuoted = firstItem.IsQuoted,
                    VendorId = firstItem.VendorId,
                    ManufacturerId = firstItem.ManufacturerId,
                    ProposedClassification = firstItem.ProposedClassification,
                    Level = 0
                };

                yield return mainRecord;
                foreach(var item in pair.Value)
                {
                    yield return item;
                }
            }
        }

        private bool ItemHasOptimization(ItemOverview overview, StockOptimizationResult optimizationResult)
        {
            //not calculate for Asset type and result must be optimized.
            return overview.ItemType != ItemType.Asset && optimizationResult.IsSucceeded;
        }

        /// <summary>
        /// Adds each advice independently, so one row can receive several, such as ItemDurable and
        /// NoPick for an asset that was never picked.
        /// </summary>
        private void CheckAdvices(ref StockOptimizationOverview overviewItem, StockOptimizationResult resultItem)
        {
            if (overviewItem.ItemType == ItemType.Asset)
            {
                overviewItem.Advices.Add(Advice.ItemDurable);
            }

            if (resultItem.NumberOfPicks == 0)
            {
                overviewItem.Advices.Add(Advice.NoPick);
            }

            if (NoTransactionErrors.Contains(resultItem.Error?.Message))
            {
                overviewItem.Advices.Add(Advice.NoTransactions);
            }
        }
        
        /// <summary>
        /// Builds x =&gt; new T { P = x.P, ... } for the given fields that are actual properties of
        /// T. Unknown names are ignored, and the HashSet drops repeated names so each property is
        /// bound once.
        /// </summary>
        private static Expression<Func<T, T>> CreateStatementExpression<T>(IReadOnlyCollection<string> fields)
        {
            var modelProperties = new HashSet<string>(typeof(T).GetProperties().Select(p => p.Name));
            var filteredFields = new HashSet<string>();
            foreach (var field in fields)
            {
                if (modelProperties.Contains(field))
                {
                    filteredFields.Add(field);
                }
            }

            var xParameter = Expression.Parameter(typeof(T), "x");
            // Uses T's parameterless constructor, so properties not in the list keep their default
            // values in the projected object.
            var resultNewExpression = Expression.New(typeof(T));
            var bindings = filteredFields.Select(o =>
            {
                var mi = typeof(T).GetProperty(o);
                var xOriginal = Expression.Property(xParameter, mi); 

                return Expression.Bind(mi, xOriginal);              
            });

            return Expression.Lambda<Func<T, T>>(
                Expression.MemberInit(resultNewExpression, bindings), xParameter);
        }
    }
}
