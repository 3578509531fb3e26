namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// State of the remote-control information of a device.
    /// </summary>
    public enum RemoteControlInformationStatus
    {
        Ok = 0,
        NotInstalled = 1,
        NotRefreshed = 2,
        Error = 3,
        NoAvailable = 4,
        OK = Ok,
    }
}
