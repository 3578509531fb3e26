/*
 * Emits trace events for package metadata lookups under the provider name
 * Eldatix-CD-PackageRepository. Callers log through the shared Log instance, and each method
 * forwards its arguments to WriteEvent under a fixed event id. The start, file-count and per-file
 * events are Verbose, a selected file is Informational and a miss is a Warning. A listener at
 * Informational level therefore sees only outcomes.
 */
using System.Diagnostics.Tracing;


namespace Eldatix.CD.Manager.Pkg.Repository.Logging
{
    [EventSource(Name = "Eldatix-CD-PackageRepository")]
    internal class PackageRepositoryEventSource : EventSource
    {
        /// <summary>
        /// Shared instance that callers log through; the static initializer creates it before its
        /// first use.
        /// </summary>
        public static PackageRepositoryEventSource Log = new PackageRepositoryEventSource();

        /// <summary>
        /// Repeats the attribute's Name so code can refer to the provider name; the two are
        /// separate literals and do not update each other.
        /// </summary>
        public const string EventSourceName = "Eldatix-CD-PackageRepository";

        /// <summary>
        /// Each id must equal the id in its Event attribute and the first WriteEvent argument of
        /// the matching method.
        /// </summary>
        private const int ID_FindPackageMetadataStart = 1;
        private const int ID_FindPackageMetadataFilesFound = 2;
        private const int ID_FindPackageMetadataFileChecked = 3;
        private const int ID_FindPackageMetadataSelected = 4;
        private const int ID_FindPackageMetadataNotFound = 5;


        [Event(ID_FindPackageMetadataStart, Level = EventLevel.Verbose, Message = "FindPackageMetadata start")]
        public void FindPackageMetadataStart(string id, string minVersion, string maxVersion, string versionSpec)
        {
            // Arguments go in the same order as the method parameters, which EventSource needs to
            // match payloads to its event manifest.
            WriteEvent(ID_FindPackageMetadataStart, id, minVersion, maxVersion, versionSpec);
        }


        [Event(ID_FindPackageMetadataFilesFound, Level = EventLevel.Verbose, Message = "FindPackageMetadata files found")]
        public void FindPackageMetadataFilesFound(string id, int fileCount)
        {
            WriteEvent(ID_FindPackageMetadataFilesFound, id, fileCount);
        }


        [Event(ID_FindPackageMetadataFileChecked, Level = EventLevel.Verbose, Message = "FindPackageMetadata file checked")]
        public void FindPackageMetadataFileChecked(string filename, string version, bool matches)
        {
            WriteEvent(ID_FindPackageMetadataFileChecked, filename, version, matches);
        }


        [Event(ID_FindPackageMetadataSelected, Level = EventLevel.Informational, Message = "FindPackageMetadata selected file")]
        public void FindPackageMetadataSelected(string id, string version, string filename, string fullPath)
        {
            WriteEvent(ID_FindPackageMetadataSelected, id, version, filename, fullPath);

        }

        [Event(ID_FindPackageMetadataNotFound, Level = EventLevel.Warning, Message = "FindPackageMetadata no matching file found")]
        public void FindPackageMetadataNotFound(string id, string minVersion, string maxVersion)
        {
            WriteEvent(ID_FindPackageMetadataNotFound, id, minVersion, maxVersion);
        }
    }
}
