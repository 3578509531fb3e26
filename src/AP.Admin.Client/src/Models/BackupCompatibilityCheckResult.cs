/*
 * Result of a backup compatibility check: its category and a message.
 */
namespace Eldatix.CD.Admin.Client.Models
{
    public class BackupCompatibilityCheckResult
    {
        public BackupCompatibilityType CompatibilityType { get; set; }

        public string Message { get; set; }
    }
}
