/*
 * Categories of backup failure, carried by BackupException.ErrorType; GeneralException is the zero
 * value.
 */
namespace Eldatix.CD.Backup.Contracts
{
    public enum BackupErrorEnum
    { 
        GeneralException,

        MissingSqlWriteRights,

        MissingAdveonWriteRights,

        LocationNotFound,

        PathEmpty,

        PathNotAbsolute,

        LocalPathAndRemoteSql,

        SqlTimeOut,

        DataMigrationFailed,

        DirectoryNotFound
    }
}
