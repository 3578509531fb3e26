using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Eldatix.CD.Installer.Bootstrapper.Helpers
{
    public enum ProcessExecutionResult
    {
        ExecutionNotCalled,
        FileNotFound,
        Unknown,
        Sucess
    }

    /// <summary>
    /// Starts the installed Manager and finds the folder the bundle was started from.
    /// </summary>
    public static class ProcessHelper
    {
        public static BootstrapperApplication CurrentBootstrapper { get; set; }

        /// <summary>
        /// The folder of the bundle the user started (not the engine's cache copy).
        /// </summary>
        public static string GetBundleExecDir()
        {
            var variables = CurrentBootstrapper.Engine.StringVariables;
            return variables.Contains(Constants.VarBundleOriginalSourceDir)
                ? variables[Constants.VarBundleOriginalSourceDir]
                : variables[Constants.VarBundleProcessDir];
        }

        /// <summary>
        /// Starts the Manager GUI, or the Manager console when silent, with the given arguments.
        /// </summary>
        public static ProcessExecutionResult LaunchManager(bool silent, string arguments)
        {
            var result = ProcessExecutionResult.ExecutionNotCalled;
            try
            {
                var managerPath = silent
                    ? Path.Combine(CurrentBootstrapper.Engine.StringVariables[Constants.varInstallFolder], Constants.ManagerConsoleRelativePath)
                    : BrandInfoHelper.ManagerExePath;
                if (!File.Exists(managerPath))
                {
                    LogHelper.LogError($"Manager not found at {managerPath}");
                    return ProcessExecutionResult.FileNotFound;
                }

                LogHelper.LogInfo($"Starting {managerPath} {arguments}");
                Process.Start(new ProcessStartInfo(managerPath, arguments)
                {
                    WorkingDirectory = Path.GetDirectoryName(managerPath),
                    UseShellExecute = false,
                    CreateNoWindow = silent
                });
                result = ProcessExecutionResult.Sucess;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.ToString());
                result = ProcessExecutionResult.Unknown;
            }

            return result;
        }
    }
}
