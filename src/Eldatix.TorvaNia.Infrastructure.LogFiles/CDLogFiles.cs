using System;
using System.IO;

namespace Eldatix.TorvaNia.Infrastructure.LogFiles
{
    /// <summary>
    /// Where the CD module host writes the modules' logs (one folder per module).
    /// </summary>
    public static class CDLogFiles
    {
        /// <summary>
        /// The key under which the module host hands each module the logs folder.
        /// </summary>
        private const string ModuleLogsPathKey = "PackageRoot.ModuleLogsPath";

        /// <summary>
        /// The module host's logs folder; outside the host, the Logs folder beside the program.
        /// </summary>
        public static string GetRootDirectory()
        {
            return AppDomain.CurrentDomain.GetData(ModuleLogsPathKey) as string
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
        }
    }
}
