namespace Eldatix.TorvaNia.AccessControl.Lookups
{
    /// <summary>
    /// Which portal a support person may enter for the customer.
    /// </summary>
    public enum SupportAccessType
    {
        Disabled,
        AdminPortal,
        UserPortal
    }
}
