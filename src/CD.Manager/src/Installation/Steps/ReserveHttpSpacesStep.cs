/*
 * Registers http.sys URL reservations through netsh for the server host's base address and for its
 * Services endpoint. Plan enables the step only when the server host is deployed on a non-Unix
 * platform, and then either always in repair mode or when at least one of the two URLs lacks a
 * reservation according to HttpApiHelper.QueryNamespaceReservation. Execution stops the port
 * checker's listener, reserves each URL and logs the configuration. A URL that fails is logged and
 * does not stop the others.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class ReserveHttpSpacesStep : InstallerStep
    {
        public ReserveHttpSpacesStep(IInstallerContext context) : base(context)
        {
        }

        /// <summary>
        /// Adds no units of progress.
        /// </summary>
        internal override int GetProcessStepsCount()
        {
            return 0;
        }

        protected override void ExecuteInternal()
        {
            Context.PortChecker.StopListening();
            ReserveHttpSpaces();
            Context.GlobalConfiguration.LogSettings();
        }

        /// <summary>
        /// Elevation is required only when Plan has enabled the step, so Plan must run before this
        /// is asked.
        /// </summary>
        public override bool RequiresElevation() => IsEnabled;

        public override void Plan()
        {
            // URL reservations (http.sys) do not exist on Unix.
            if (!Context.InstallationPlanner.WillBeServerHostDeployed || System.Environment.OSVersion.Platform == System.PlatformID.Unix)
            {
                IsEnabled = false;
            }
            else
            {
                //CD-595 always reserver during repair
                if (Context.InstallationPlanner.IsRepairMode)
                {
                    IsEnabled = true;
                }
                else
                {
                    var urls = GetUrls();
                    // The step is enabled as soon as any one URL is unreserved; both URLs are then
                    // reserved again, including one that already had a reservation.
                    IsEnabled = !urls.All(HttpApiHelper.QueryNamespaceReservation);
                }
            }
        }

        private void ReserveHttpSpaces()
        {
            var urls = GetUrls();
            foreach (var url in urls)
            {
                ReserveHttpSpace(url);
            }
        }

        private void ReserveHttpSpace(string url)
        {
            try
            {
                ManagerEventSource.Log.ReserveSingleHttp(url);
                // The SDDL grants generic execute to the Everyone group (WD), so the reservation
                // does not restrict which account may listen on the URL.
                var arguments = "http add urlacl " + url + @" SDDL=""D:(A;;GX;;;WD)""";
                var startInfo = new ProcessStartInfo("netsh", arguments)
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                ManagerEventSource.Log.ProcessStarted(nameof(ReserveHttpSpacesStep), startInfo.FileName, arguments);
                var process = Process.Start(startInfo);
                if (process != null)
                {
                    // Redirected output is read to the end before WaitForExit, so the child cannot
                    // block on a full output pipe while this thread waits for it to exit.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        // A nonzero exit code only produces a warning. Newlines in the netsh
                        // output are replaced by tabs so the message fits on one log line.
                        ManagerEventSource.Log.ReserveSingleHttpFailedWarning(url, process.ExitCode, output.Replace(System.Environment.NewLine, "\t"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are swallowed per URL, so a failure to start netsh for one address
                // does not skip the next one.
                ManagerEventSource.Log.ReserveSingleHttpFailed(url, ex.Message);
            }
        }

        private List<string> GetUrls()
        {
            // The URL is cloned so that setting Host to "+" changes only the local copy, not the
            // configured server URL.
            var serverUrl = Context.GlobalConfiguration.InstallerSettings.ServerUrl.Clone();
            // The base address keeps the configured host and always ends in exactly one slash;
            // only the Services address uses the "+" wildcard host.
            var baseAddress = $"{serverUrl}".TrimEnd('/') + "/";
            serverUrl.Host = "+";
            // With Suffix "cd/" this yields "cd/Services/"; with a null Suffix it yields
            // "/Services/".
            serverUrl.Suffix = $"{serverUrl.Suffix?.TrimEnd('/')}/Services/";
            var wcfAddress = $"{serverUrl}";
            return new List<string> { baseAddress, wcfAddress };
        }
    }
}
