namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    /// <summary>
    /// Whether a locker code can still open its locker.
    /// </summary>
    public enum LockerCodeStatus
    {
        Unused,
        Used
    }
}
