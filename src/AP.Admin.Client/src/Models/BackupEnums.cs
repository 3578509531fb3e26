/*
 * Enumerations for the kind of a backup, how a backup package version compares, and compatibility
 * severity.
 */
namespace Eldatix.CD.Admin.Client.Models
{
    public enum BackupType
    {
        None = 0,
        Full = 1,
        Partial = 2
    }
    public enum BackupPackageVersion
    {
        IsTheSame = 0,
        IsOlder = 1,
        IsNewer = 2
    }
    public enum BackupCompatibilityType
    {
        OK = 0,
        Warning = 1,
        Error =2
    }
}
