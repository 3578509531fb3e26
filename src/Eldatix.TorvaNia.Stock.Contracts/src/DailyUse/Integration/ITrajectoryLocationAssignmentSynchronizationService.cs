/*
 * Asynchronously synchronizes the assignments of one storage device, given by its id.
 */
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration
{
    public interface ITrajectoryLocationAssignmentSynchronizationService
    {
        Task SynchronizeStorageDeviceAssignmentsAsync(string storageDeviceId);
    }
}
