/*
 * Exposes process environment variables under the Eldatix_CD_ prefix as static properties. Each
 * read calls Environment.GetEnvironmentVariable again, so changes are seen at once, and an unset
 * variable reads as null. Only the three AppUserModel properties have setters, and those write to
 * the current process's environment, which processes it starts afterwards inherit.
 */
using System;

namespace Eldatix.CD.Platform
{
    public static class CDEnvVar
    {
        const string VarAumId = "Eldatix_CD_AppUserModelId";
        const string VarAumRelaunchCommand = "Eldatix_CD_AppUserModelRelaunchCommand";
        const string VarAumRelaunchDisplayName = "Eldatix_CD_AppUserModelRelaunchDisplayName";
        /// <summary>
        /// Public so callers such as CDPlatform can name the variable in error messages.
        /// </summary>
        public const string VarDefaultEnvironment = "Eldatix_CD_DefaultEnvironment";
        public const string VarDevelopmentHost = "Eldatix_CD_DevelopmentHost";
        public const string VarPlatform = "Eldatix_CD_Platform";
        public const string VarSdk = "Eldatix_CD_Sdk";

        public static string AppUserModelId
        {
            get => Environment.GetEnvironmentVariable(VarAumId);
            // Setting null or an empty string removes the variable from the process environment.
            set => Environment.SetEnvironmentVariable(VarAumId, value);
        }

        public static string AppUserModelRelauchCommand
        {
            get => Environment.GetEnvironmentVariable(VarAumRelaunchCommand);
            set => Environment.SetEnvironmentVariable(VarAumRelaunchCommand, value);
        }

        public static string AppUserModelRelauchDisplayName
        {
            get => Environment.GetEnvironmentVariable(VarAumRelaunchDisplayName);
            set => Environment.SetEnvironmentVariable(VarAumRelaunchDisplayName, value);
        }

        public static string DefaultEnvironment => Environment.GetEnvironmentVariable(VarDefaultEnvironment);
        public static string DevelopmentHost => Environment.GetEnvironmentVariable(VarDevelopmentHost);
        public static string Platform => Environment.GetEnvironmentVariable(VarPlatform);
        public static string Sdk => Environment.GetEnvironmentVariable(VarSdk);

        public const string VarAllowDebugEnvironmentHost = "Eldatix_CD_AllowDebugEnvironmentHost";

        /// <summary>
        /// True whenever the variable exists, whatever its value, so a value like "0" or "false"
        /// still enables it.
        /// </summary>
        public static bool AllowEnvironmentHostDebug => Environment.GetEnvironmentVariable(VarAllowDebugEnvironmentHost) != null;
    }
}
