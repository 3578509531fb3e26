using System.Threading.Tasks;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    /// <summary>
    /// Client of the daily-use access control integration calls (AccessControlDailyUseIntegration
    /// controller): the synchronization of a Trajectory device's users.
    /// </summary>
    public interface IAccessControlDailyUseIntegrationClient
    {
        Task SynchronizeTrajectoryUsersAsync(string serialNumber);
    }
}
