namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    /// <summary>
    /// Client of the access control daily-use service. Holds the members its callers use.
    /// </summary>
    internal sealed class AccessControlDailyUseClient : IAccessControlDailyUseClient
    {
    }
}
