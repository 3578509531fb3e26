namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    public interface IAccessControlDailyUseClientFactory
    {
        IAccessControlDailyUseClient Create();
    }
}
