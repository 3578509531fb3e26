/*
 * Stages of a backup run, in the order the stages are listed.
 */
namespace Eldatix.CD.Backup.Contracts
{
    public enum BackupStatusEnum
    {
        Starting,
        CheckingTargetLocation,
        BackingUpDatabase,
        BackingUpDocuments,
        Compressing,
        DeletingTempFiles
    }
}
