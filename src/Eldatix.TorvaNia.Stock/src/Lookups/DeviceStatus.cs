namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Connection and lock state of a device.
    /// </summary>
    public enum DeviceStatus
    {
        NotSynchronized = 0,
        Connected = 1,
        WaitingForLock = 2,
        Locked = 3,
        WaitingForUnlock = 4,
        Active = 5,
        NoConnection = 6,
        UnlockRequested = 7,
        LockRequested = 8,
        Unknown = 9,
        Undefined = 10,
        RequestReceived = 11,
        RequestAwaitingAccept = 12,
        RequestAccepted = 13,
        Offline = 14,
        None = 15,
        Monitored = 16,
        Lost = 17,
        Inactive = 18,
        DelayedSynchronization = 19,
        Decommissioned = 20,
        Commissioning = 21,
        New = 22,
        Released = 23,
    }
}
