/*
 * Library-side progress record type carried by ProgressData: Processing while work is going on,
 * Completed when the activity has finished.
 */
namespace Eldatix.CD.PowerShell
{
    public enum ProgressRecordType
    {
        Completed = 0,
        Processing = 1
    }
}
