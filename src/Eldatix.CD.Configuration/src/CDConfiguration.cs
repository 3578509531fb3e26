/*
 * Public entry points that load module or environment configuration from a directory. The string
 * overloads wrap the path in a DirectoryInfo and delegate. The DirectoryInfo overloads build the
 * matching skeleton and run it through a fresh CDConfigurationLoader, so each call collects its
 * own errors and warnings and none carry over between calls.
 */
using System;
using System.IO;

namespace Eldatix.CD.Configuration
{
    public static class CDConfiguration
    {
        public static CDConfigurationResult<CDModuleInfo> LoadModuleInfo(string path, bool development)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return LoadModuleInfo(new DirectoryInfo(path), development);
        }

        public static CDConfigurationResult<CDModuleInfo> LoadModuleInfo(DirectoryInfo directory, bool development)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));
            // Passing development as true also merges the module's Development.json into its
            // settings.
            return new CDConfigurationLoader().LoadModuleInfo(new CDModuleSkeleton(directory), development);
        }

        public static CDConfigurationResult<CDEnvironmentInfo> LoadEnvironmentInfo(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return LoadEnvironmentInfo(new DirectoryInfo(path));
        }

        public static CDConfigurationResult<CDEnvironmentInfo> LoadEnvironmentInfo(DirectoryInfo directory)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));
            return new CDConfigurationLoader().LoadEnvironmentInfo(new CDEnvironmentSkeleton(directory));
        }
    }
}
