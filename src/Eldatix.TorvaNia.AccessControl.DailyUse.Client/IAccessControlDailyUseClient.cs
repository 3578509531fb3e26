namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    public interface IAccessControlDailyUseClient
    {
    }
}
