/*
 * Central names, folder fragments and minimum versions used by backup and restore. The const
 * values are fixed. The static readonly values are read once from appSettings when the class is
 * first used, each falling back to a built-in name if its key is absent. The two version
 * properties reread appSettings on every access.
 */
using System.Configuration;

namespace Eldatix.CD.Admin.Client.Helpers.BackupServiceHelpers
{
    public class BackupConstants
    {
        /// <summary>
        /// Resource alias of the Adveon Shared library tool
        /// </summary>
        public const string ToolLibraryResourceAlias = "ToolLibrary";

        /// <summary>
        /// Relative path of Server Modules folder
        /// Should be relative to the Client Installation root
        /// </summary>
        public const string ServerModulesRelativeFolder = @"..\..\Modules\Server\Modules\";
        /// <summary>
        /// Search patterns with a trailing wildcard, matching any folder whose name starts with the
        /// given prefix.
        /// </summary>
        public const string AdveonMigrationFolderPattern = "Adveon.Server.Role*";
        public const string APMigrationFolderPattern = "AP.Infrastructure.Role*";
        public const string DBFileExtension = ".bak";
        /// <summary>
        /// Subfolder names inside a backup; the trailing backslash allows direct string
        /// concatenation with names that follow.
        /// </summary>
        public const string DBBakDir = @"DatabaseBackup\";
        public const string DocumentsBakDir = @"DocumentsBackup\";
        /// <summary>
        /// Name of the backup metadata file and of the folder that holds it.
        /// </summary>
        public const string InfoFileName = "backup.info";
        public const string InfoDir = @"_MetaInfo";
        /// <summary>
        /// The same relative location that IsLuceneIndexAvailable checks under the install root.
        /// </summary>
        public const string LuceneIndexDir = @"Database\Lucene";

        /// <summary>
        /// Only a missing key falls back, because only null triggers ??. A key present with an
        /// empty value gives an empty string, and later changes to appSettings don't affect these
        /// fields.
        /// </summary>
        public static readonly string AdveonApplicationName = ConfigurationManager.AppSettings["AdveonApplicationName"] ?? "Adveon";
        public static readonly string AdveonDatabaseName = ConfigurationManager.AppSettings["AdveonDatabaseName"] ?? "ToolLibrary";
        public static readonly string DocumentDirectoryPathRelativeToDataRoot = ConfigurationManager.AppSettings["DocumentDirectoryPathRelativeToDataRoot"] ?? @"Repository\Documents\";
        public static readonly string CacheRepositoryName = ConfigurationManager.AppSettings["CacheRepositoryName"] ?? "Cache";
        public static readonly string CaptureRepositoryName = ConfigurationManager.AppSettings["CaptureRepositoryName"] ?? "Capture";
        public static readonly string DefaultRepositoryName = ConfigurationManager.AppSettings["DefaultRepositoryName"] ?? "Default";
        public static readonly string USRDirectory = ConfigurationManager.AppSettings["USRDirectory"] ?? "USR";
        public static readonly string SYSDirectory = ConfigurationManager.AppSettings["SYSDirectory"] ?? "SYS";
        public static readonly string UndefinedDirectory = ConfigurationManager.AppSettings["UndefinedDirectory"] ?? "Undefined";
        public static readonly string CatalogDirectory = ConfigurationManager.AppSettings["CatalogDirectory"] ?? "Catalog";

        public static System.Version MinimumSupportedAdveonVersion
        {
            get
            {
                System.Version version;
                var minimumSupportedAdveonVersion = System.Configuration.ConfigurationManager.AppSettings["MinimumSupportedAdveonVersion"];
                // Both a missing and an unparsable setting fall back. A value like "2" without a
                // dot fails TryParse and also takes the default.
                if (string.IsNullOrEmpty(minimumSupportedAdveonVersion) || !System.Version.TryParse(minimumSupportedAdveonVersion, out version))
                {
                    // Defaults to 1.6.0
                    version = new System.Version(1, 6, 0);
                }

                return version;
            }
        }

        public static System.Version MinimumSupportedPlatformVersion
        {
            get
            {
                System.Version version;
                var minimumSupportedPlatformVersion = System.Configuration.ConfigurationManager.AppSettings["MinimumSupportedPlatformVersion"];
                // Same parsing and fallback rules as the property above, read afresh on each
                // access.
                if (string.IsNullOrEmpty(minimumSupportedPlatformVersion) || !System.Version.TryParse(minimumSupportedPlatformVersion, out version))
                {
                    // Defaults to 1.0.0
                    version = new System.Version(1, 0, 0);
                }

                return version;
            }
        }
    }
}
