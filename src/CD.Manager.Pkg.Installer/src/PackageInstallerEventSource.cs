/*
 * Defines the event source that the installer writes to. It has one Informational event for each
 * install or uninstall phase, an Error event when content extraction fails, and a Warning event
 * when there is no archive to guide content removal.
 */
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Manager.Pkg.Installer
{
    [EventSource(Name = EventSourceName)]
    internal class PackageInstallerEventSource : EventSource
    {
        public const string EventSourceName = "Eldatix-CD-Installer";
        /// <summary>
        /// A single shared instance; every installer step logs through this field.
        /// </summary>
        public static PackageInstallerEventSource Logger = new PackageInstallerEventSource();

        /// <summary>
        /// Each constant must equal both the Event attribute ID and the first WriteEvent argument
        /// of its method. Listeners identify events by these numbers, so changing one changes which
        /// event consumers see.
        /// </summary>
        private const int ID_InstallPackage = 100;
        private const int ID_InstallPackageContent = 101;
        private const int ID_InstallPackageNupkg = 102;
        private const int ID_UninstallPackage = 103;
        private const int ID_UninstallPackageContent = 104;
        private const int ID_UninstallPackageNupkg = 105;
        private const int ID_ExtractPackageFailed = 106;
        private const int ID_PackageNotFound = 107;

        [Event(ID_InstallPackage, Level = EventLevel.Informational)]
        public void InstallPackage(string id, string version)
        {
            WriteEvent(ID_InstallPackage, id, version);
        }

        [Event(ID_InstallPackageContent, Level = EventLevel.Informational)]
        public void InstallPackageContent(string id, string version)
        {
            WriteEvent(ID_InstallPackageContent, id, version);
        }

        [Event(ID_InstallPackageNupkg, Level = EventLevel.Informational)]
        public void InstallPackageNupkg(string id, string version)
        {
            WriteEvent(ID_InstallPackageNupkg, id, version);
        }

        [Event(ID_UninstallPackage, Level = EventLevel.Informational)]
        public void UninstallPackage(string id, string version)
        {
            WriteEvent(ID_UninstallPackage, id, version);
        }

        [Event(ID_UninstallPackageContent, Level = EventLevel.Informational)]
        public void UninstallPackageContent(string id, string version)
        {
            WriteEvent(ID_UninstallPackageContent, id, version);
        }

        [Event(ID_UninstallPackageNupkg, Level = EventLevel.Informational)]
        public void UninstallPackageNupkg(string id, string version)
        {
            WriteEvent(ID_UninstallPackageNupkg, id, version);
        }

        [Event(ID_ExtractPackageFailed, Level = EventLevel.Error)]
        public void ExtractPackageContentFailed(string message, string idWithVersion, string target)
        {
            // Arguments are passed in the same order and with the same types as the method
            // parameters. EventSource relies on this to build the event's payload fields.
            WriteEvent(ID_ExtractPackageFailed, message, idWithVersion, target);
        }

        [Event(ID_PackageNotFound, Level = EventLevel.Warning)]
        public void PackageNotFound(string action, string idWithVersion, string destinationDir)
        {
            WriteEvent(ID_PackageNotFound, action, idWithVersion, destinationDir);
        }
    }
}
