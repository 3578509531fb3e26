/*
 * Resolves the platform and environment directories, falling back to environment variables when
 * the caller passes null. EnsureEnvironmentHostPath builds the host executable's path from the
 * platform directory, and EnsureEnvironment returns a directory that exists or throws.
 */
using System;
using System.IO;

namespace Eldatix.CD.Platform
{
    public static class CDPlatform
    {
        public static string EnsureEnvironmentHostPath(DirectoryInfo platform)
        {
            // A directory passed in is used as given; existence is checked only for the fallback.
            if (platform == null)
            {
                if (string.IsNullOrWhiteSpace(CDEnvVar.Platform))
                    throw new InvalidOperationException("Platform cannot be null when there isn't a default " +
                        $"platform specified in $Env:{CDEnvVar.VarPlatform}.");
                platform = new DirectoryInfo(CDEnvVar.Platform);
                if (!platform.Exists)
                    throw new DirectoryNotFoundException($"Platform directory '{platform.FullName}' not found.");
            }

            // Example: platform "C:\P" gives "C:\P\Eldatix.CD.Environment.HostApp.exe"; the file
            // itself is never checked.
            return Path.Combine(platform.FullName, "Eldatix.CD.Environment.HostApp.exe");
        }

        public static DirectoryInfo EnsureEnvironment(DirectoryInfo environment)
        {
            if (environment == null)
            {
                environment = GetDefaultEnvironment();
            }
            if (environment == null)
                throw new InvalidOperationException("Environment cannot be null when there isn't a default " +
                    $"environment specified in $Env:{CDEnvVar.VarDefaultEnvironment}.");

            // Applies to both a passed directory and the default one.
            if (!environment.Exists)
                throw new DirectoryNotFoundException($"Environment directory '{environment.FullName}' not found.");

            return environment;
        }

        static DirectoryInfo GetDefaultEnvironment()
        {
            // Only an unset variable yields null here, unlike the whitespace check used for
            // Platform.
            if (CDEnvVar.DefaultEnvironment == null)
                return null;
            return new DirectoryInfo(CDEnvVar.DefaultEnvironment);
        }
    }
}
