namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    public sealed class AccessControlDailyUseClientFactory : IAccessControlDailyUseClientFactory
    {
        public IAccessControlDailyUseClient Create() => new AccessControlDailyUseClient();
    }
}
