/*
 * Device states, including the waiting states before lock and unlock.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    internal enum DeviceStatus
    {
        NotSynchronized,
        Connected,
        WaitingForLock,
        Locked,
        WaitingForUnlock
    }
}
