/*
 * Flags enum with implicit values None 0, Full 1 and Partial 2.
 */
namespace Eldatix.CD.Backup.Contracts
{
    using System;

    [Flags]
    public enum BackupTypeEnum
    {
        None,

        Full,

        Partial,
    }
}
