/*
 * Runs a PowerShell script file in a hidden child process with the execution policy bypassed, and
 * returns its exit code. Each output and error line is copied to the console and to the event log
 * as it arrives. ExecuteScript chains ExecuteScriptWithResult and ThrowIfNotSuccess, so any
 * non-zero code becomes an exception.
 */
using System;
using System.Diagnostics;
using Eldatix.CD.Manager.Common.Logging;

namespace Eldatix.CD.Manager.Common.ScriptExecutor
{
    public class PowerShellExecutor
    {
        public const int SuccessExitCode = 0;
        /// <summary>
        /// Both codes are non-zero, so ThrowIfNotSuccess reports them as failures.
        /// </summary>
        public const int ProcessNotStartedErrorExitCode = int.MinValue;
        public const int ScriptFileNotFoundErrorExitCode = int.MinValue + 1;

        public static void ExecuteScript(String path, String parameters)
        {
            ThrowIfNotSuccess(ExecuteScriptWithResult(path, parameters));
        }

        public static int ExecuteScriptWithResult(String path, String parameters)
        {
            // Only the path is quoted. Parameters are appended as given, so callers must quote
            // values containing spaces; path C:\a b.ps1 with -Name x yields -file "C:\a b.ps1"
            // -Name x.
            var processStartInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = string.Format("-ExecutionPolicy Bypass -file \"{0}\" {1}", path, parameters),                
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            var process = Process.Start(processStartInfo);            
            if (process != null)
            {
                process.EnableRaisingEvents = true;
                process.OutputDataReceived += OnOutputDataReceived;
                process.ErrorDataReceived += OnErrorDataReceived;                
                // Both streams are read asynchronously before WaitForExit, so a full pipe buffer
                // cannot stall the child while this thread waits.
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
                process.WaitForExit();
                return process.ExitCode;
            }

            return ProcessNotStartedErrorExitCode;
        }

        public static void ThrowIfNotSuccess(int result)
        {
            if (result != SuccessExitCode)
            {
                throw new PowerShellExecuterException("One or more error's occured while executing powershell script");
            }
        }

        static void OnErrorDataReceived(object sender, DataReceivedEventArgs dataReceivedEventArgs)
        {
            var line = dataReceivedEventArgs.Data;
            // A null line marks the end of the stream.
            if (line == null)
                return;
            Console.Error.WriteLine(line);
            CommonEventSource.Log.ExternalPsScriptError(line);
        }

        static void OnOutputDataReceived(object sender, DataReceivedEventArgs dataReceivedEventArgs)
        {
            var line = dataReceivedEventArgs.Data;
            if (line == null)
                return;
            Console.Out.WriteLine(line);
            CommonEventSource.Log.ExternalPsScriptOthers(line);
        }
    }
}
