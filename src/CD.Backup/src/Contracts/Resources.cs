/*
 * Declares a lookup that turns a key into translated text, along with the key constants for backup
 * progress messages.
 */
namespace Eldatix.CD.Backup.Contracts
{
    using Eldatix.CD.Backup;
    using Eldatix.CD.Backup.Logging;

    public interface ILocalizedResources
    {
        string GetTranslatedString(string messegeKey);
    }

    /// <summary>
    /// Each constant's value equals its own name, so it is a key to translate and not display text.
    /// </summary>
    public static class BackupMesssages
    {
        public const string Backup_Started = "Backup_Started";
        public const string Backup_CreatingInfoFile = "Backup_CreatingInfoFile";
        public const string Backup_BackupInitialCatalog = "Backup_BackupInitialCatalog";
        public const string Backup_CreatingZip = "Backup_CreatingZip";
        public const string Backup_Finished = "Backup_Finished";
        public const string Backup_CannotGetInstalledVersion = "Backup_CannotGetInstalledVersion";
    }
}
