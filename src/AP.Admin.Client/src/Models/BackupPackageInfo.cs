/*
 * Describes a backup package: its path and type, the versions it records, the outcome of comparing
 * each of those versions, and flags for validity and for the older backup format.
 */
namespace Eldatix.CD.Admin.Client.Models
{
    using System;

    internal class BackupPackageInfo
    {
        public string PackagePath { get; set; }

        public BackupType Type { get; set; }

        public Version AdveonVersion { get; set; }

        public Version PlatformVersion { get; set; }

        public Version Version { get; set; }

        public BackupPackageVersion BackupVersionComparisonResult { get; set; }

        public BackupPackageVersion BackupAdveonVersionComparisonResult { get; set; }

        public BackupPackageVersion BackupPlatformVersionComparisonResult { get; set; }

        public bool IsValidAM { get; set; }

        public bool IsValidNext { get; set; }

        public bool IsOldTypeBackup { get; set; }
    }
}
