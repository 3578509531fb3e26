/*
 * Holds the named switches the command-line parser fills; either source switch may be omitted, but
 * the run builds its source URI from the network source, falling back to the folder source, so one
 * of them is needed.
 */
using CommandLine;

namespace Eldatix.CD.Manager.Pkg.Downloader.Console
{
    class Options
    {
        [Option("networksource", Required = false, HelpText = "Network source")]
        public string NetworkSource { get; set; }

        [Option("foldersource", Required = false, HelpText = "Folder source")]
        public string FolderSource { get; set; }

        [Option("localcache", Required = true, HelpText = "Local directory for downloaded packages")]
        public string LocalCache { get; set; }

        [Option("packages", Required = true, HelpText = "Package specification file.")]
        public string Packages { get; set; }

        /// <summary>
        /// When set, the resolved package list is written to this path as JSON after all downloads.
        /// </summary>
        [Option("downloadedpackages", Required = false, HelpText = "Downloaded packages specification file.")]
        public string DownloadedPackages { get; set; }

        [Option("implicitdependencies", Required = false, HelpText = "Download also implicit dependencies")]
        public bool WithImplicitDependencies { get; set; }
    }
}
