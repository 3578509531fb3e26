/*
 * Holds the settings for launching one module host process and turns them into a ProcessStartInfo
 * with a quoted command line. EnableConsoleRedirection, if called, picks per-module output files.
 * ToProcessStartInfo turns on redirection only when those paths are set and no console window is
 * shown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Eldatix.CD.Environment.HostApp
{
    internal sealed class HostedModuleStartInfo
    {
        public Guid InstanceId
        {
            get;
            set;
        }

        public string Environment { get; set; }

        public string ModuleName
        {
            get;
            set;
        }

        public string ModuleHostPath
        {
            get;
            set;
        }

        public string WorkingDirectory
        {
            get;
            set;
        }

        public string StandardErrorPath
        {
            get;
            set;
        }

        public string StandardOutputPath
        {
            get;
            set;
        }

        public bool ShowConsoleWindow
        {
            get;
            set;
        }

        public bool LaunchDebugger
        {
            get;
            set;
        }

        public void EnableConsoleRedirection( string moduleLogsPath )
        {
            // The name comes from Unix seconds, so a value of 1234 gives 1234-stderr.txt and
            // 1234-stdout.txt in the module's folder. Two calls within the same second give the
            // same paths.
            var uniqueFileName = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            var directory = Path.Combine( moduleLogsPath, this.ModuleName );

            // Creates the module folder and any missing parents; an existing folder is left as is.
            Directory.CreateDirectory( directory );

            this.StandardErrorPath = Path.Combine( directory, $"{uniqueFileName}-stderr.txt" );
            this.StandardOutputPath = Path.Combine( directory, $"{uniqueFileName}-stdout.txt" );
        }

        public ProcessStartInfo ToProcessStartInfo()
        {
            // ModuleName sits inside quotes, so it is escaped. A null name yields an empty value
            // after the colon.
            var argument = $"-Remote \"-ModuleName:{EscapeArgument( this.ModuleName )}\"";

            // A debugger on this process also makes the child launch one.
            if ( Debugger.IsAttached || this.LaunchDebugger )
                argument += " -LaunchDebugger";

            if ( this.Environment != null )
            {
                argument += $" \"-Environment:{EscapeArgument( this.Environment )}\"";
            }

            // The D format writes the 32 hex digits with hyphens; an empty id is left off
            // entirely.
            if ( this.InstanceId != Guid.Empty )
                argument += $" -InstanceId:{this.InstanceId:D}";

            if ( this.ShowConsoleWindow )
                argument += " -ShowConsoleWindow";

            // With a console window the shell launches the process, and stream redirection needs
            // UseShellExecute false. So output is redirected only when no window is shown and a
            // path was chosen.
            return new ProcessStartInfo {
                Arguments = argument,
                CreateNoWindow = !this.ShowConsoleWindow,
                FileName = this.ModuleHostPath,
                RedirectStandardError = !this.ShowConsoleWindow && this.StandardErrorPath != null,
                RedirectStandardOutput = !this.ShowConsoleWindow && this.StandardOutputPath != null,
                UseShellExecute = this.ShowConsoleWindow,
                WorkingDirectory = this.WorkingDirectory
            };
        }

        private static string EscapeArgument( string value )
        {
            // Applies Windows command-line quoting: backslashes before a quote are doubled and the
            // quote is escaped, so a"b becomes a\"b and a\"b becomes a\\\"b. Trailing backslashes
            // are doubled so they don't escape the closing quote the caller appends, so dir\
            // becomes dir\\.
            return value == null
                ? null
                : Regex.Replace( Regex.Replace( value, @"(\\*)""", @"$1$1\""" ), @"(\\+)$", "$1$1" );
        }
    }
}
