/*
 * Declares the command-line switches of the installer console. CommandLineParser fills one
 * instance, and Program keeps it for the whole run. The three folder paths are required. The
 * remaining switches choose which package groups are installed and how module packages are placed
 * in the destination folder.
 */
using CommandLine;

namespace Eldatix.CD.Manager.Pkg.Installer.Console
{
    internal class Options
    {
        [Option('s', "source", Required = true, HelpText = "Source repository folder.")]
        public string Source { get; set; }

        [Option('l', "local", Required = true, HelpText = "Local repository folder.")]
        public string Local { get; set; }

        [Option('d', "destination", Required = true, HelpText = "Destination install folder.")]
        public string Destination { get; set; }

        [Option('p', "packages", Required = false, HelpText = "Package specification file.")]
        public string Packages { get; set; }

        /// <summary>
        /// Only module packages from the specification file use this flag. Platform groups are
        /// always installed with it off.
        /// </summary>
        [Option("destinationsubfolder", Required = false,
            HelpText="Packages will be installed to dedicated subfolders in destination folder.")]
        public bool InstallPackageToSubfolder { get; set; }

        /// <summary>
        /// The three desktop_part switches can be combined with each other. The parser rejects any
        /// of them given together with --desktop-all, which belongs to a different set.
        /// </summary>
        [Option("desktop-server", Required = false, HelpText = "Desktop server host.", SetName = "desktop_part")]
        public bool DesktopServer { get; set; }

        [Option("desktop-client", Required = false, HelpText = "Desktop client host.", SetName = "desktop_part")]
        public bool DesktopClient { get; set; }

        [Option("desktop-management", Required = false, HelpText = "Desktop management tools - admin client.", SetName = "desktop_part")]
        public bool DesktopManagement { get; set; }

        [Option("desktop-all", Required = false, HelpText = "Desktop server/client host & management tools.", SetName = "desktop_all")]
        public bool DesktopAll { get; set; }

        [Option("platform", Required = false, HelpText = "Platform runtime & tools.")]
        public bool Platform { get; set; }
    }
}
