namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    /// <summary>
    /// A user group of the daily-use access control (UserGroupView).
    /// </summary>
    public class UserGroupViewProxy
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
