/*
 * Runs stock optimization tasks and works with their results. Start takes parameters and returns a
 * task id string, which GetInfo and GetOverview take back, and overviews can be exported through a
 * Guid-returning schedule and a file download. TransformMany turns ExpandoObject rows into items
 * and item device assignments, the same pair of collections PatchMany takes.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IStockOptimizationService
    {
        string Start(StockOptimizationParams optimizationParams);

        StockOptimizationSnapshotInfo GetInfo(string taskId);

        string GetCurrentTaskId();

        IEnumerable<StockOptimizationOverview> GetOverview(string taskId, StockOptimizationOverviewFilter overviewFilter, IReadOnlyCollection<string> itemIds);

        Guid ScheduleExport(StockOptimizationOverviewExportModel exportModel);

        Task<Stream> DownloadExportFileAsync(string fileName);

        /// <summary>
        /// Chart data is keyed by an optimization id rather than a task id, and requireHistoryData
        /// defaults to false.
        /// </summary>
        ICollection<StockLevelInTime> GetChartData(string optimizationId, bool requireHistoryData = false);

        (IReadOnlyCollection<Item> items, IReadOnlyCollection<ItemDeviceAssignment> itemDeviceAssignments) TransformMany(IReadOnlyCollection<ExpandoObject> expandoObjects);

        void PatchMany(IReadOnlyCollection<Item> items, IReadOnlyCollection<ItemDeviceAssignment> itemDeviceAssignments);

        void Delete();
    }
}
