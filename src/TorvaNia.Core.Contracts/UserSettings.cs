namespace TorvaNia.Core.Contracts
{
    /// <summary>
    /// A user's own settings of the shop-floor interface (AccessControlDailyUse/UserSettings/Get).
    /// </summary>
    public class UserSettings
    {
        public bool RememberLastDevice { get; set; }
        public string LastDeviceId { get; set; }
    }
}
