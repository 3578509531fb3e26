/*
 * Asynchronous client contract that sends entities, device information, location quantities and
 * assignments. Each post method returns the same type it sends, Put returns a bare Task, and every
 * call takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Clients
{
    public interface IStockODataClient
    {
        Task PutEntityAsync(IEntity entity, CancellationToken token);
        Task<DeviceInformation> PostDeviceInformationAsync(DeviceInformation deviceInfo, CancellationToken token);
        Task<ItemLocationQuantity> PostQuantityAsync(ItemLocationQuantity quantity, CancellationToken token);
        Task<DailyUseItemDeviceAssignment> PostItemDeviceAssignment(DailyUseItemDeviceAssignment assignment,
            CancellationToken token);

        Task<DailyUseItemLocationAssignment> PostItemLocationAssignment(DailyUseItemLocationAssignment assignment,
            CancellationToken token);
    }
}
