/*
 * Works per storage device: it reads the device's positions asynchronously, and it synchronizes
 * one item location assignment view against one PositionInfo, a type from the Apex integration
 * client models.
 */
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration
{
    public interface ITrajectoryLocationAssignmentService
    {
        Task SynchronizeItemLocationAssignmentAsync(
            StorageDevice storageDevice,
            ItemLocationAssignmentView assignment,
            PositionInfo position);

        Task<IReadOnlyCollection<PositionInfo>> GetPositionsAsync(StorageDevice storageDevice);
    }
}
