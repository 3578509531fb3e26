using System;
using System.IO;
using System.Threading;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;
using Eldatix.TorvaNia.Integration.Accessories.Infrastructure;
using Eldatix.TorvaNia.Integration.Accessories.Infrastructure.UpdateAgent;
using Xunit;

namespace Synchronization.Tests
{
    /// <summary>
    /// The update agent runs the updater's commands; here the commands are shell scripts ending with
    /// the exit code under test.
    /// </summary>
    public class UpdateAgentTests
    {
        /// <summary>
        /// The script runs through /bin/sh, so its exit status becomes the command's exit code,
        /// which is what the agent reads.
        /// </summary>
        private static string Exit(string script) => "/bin/sh|-c \"" + script + "\"";

        private static (bool Available, bool Necessary, bool Elevated, DateTimeOffset? From) Check(string checkCommand)
        {
            // Only the check command varies. Download and the third command succeed, so the tuple
            // reflects the check's exit code alone.
            var agent = new UpdateAgent(checkCommand, Exit("exit 0"), Exit("exit 0"), TimeSpan.FromHours(1));
            var available = agent.AreUpdatesAvailable(out var necessary, out var elevated, out var from);
            return (available, necessary, elevated, from);
        }

        [Fact]
        public void PeriodicCheckReportsTheUpdateTheUpdaterFound()
        {
            AutoUpdateSettings.Instance.CheckForUpdatesCmd = Exit("exit 1");
            AutoUpdateSettings.Instance.DownloadUpdatesCmd = Exit("exit 5");
            AutoUpdateSettings.Instance.CheckUpdatesIntervalSeconds = 3600;
            var agent = new ClientUpdateAgent();
            var raised = new ManualResetEventSlim();
            UpdateEventArgs args = null;
            agent.UpdatesAvailable += (sender, e) => { args = e; raised.Set(); };

            agent.StartPeriodicUpdateCheck();
            // With a one-hour interval, an event within 20 s can only come from the check made at
            // start, not from a repeat.
            Assert.True(raised.Wait(TimeSpan.FromSeconds(20)));
            agent.StopPeriodicUpdateCheck();

            Assert.True(args.AreUpdatesNecessary);
            Assert.False(args.IsElevationRequired);
            Assert.Null(args.AutoUpdateFrom);
            // The download command exits 5, and DownloadUpdate surfaces that as
            // ClientUpdateException.
            Assert.Throws<ClientUpdateException>(() => agent.DownloadUpdate());
        }

        [Fact]
        public void ExitCodesOfTheCheckTellWhatUpdateThereIs()
        {
            // The low two bits: 1 means a necessary update, 2 an optional one, and 3 reports none.
            // Exit 10 is 2 + (2 << 2): an optional update from minute 2, i.e. 120 s after the
            // epoch.
            Assert.Equal((false, false, false, (DateTimeOffset?)null), Check(Exit("exit 0")));
            Assert.Equal((true, true, false, (DateTimeOffset?)null), Check(Exit("exit 1")));
            Assert.Equal((true, false, false, (DateTimeOffset?)null), Check(Exit("exit 2")));
            Assert.Equal((false, false, false, (DateTimeOffset?)null), Check(Exit("exit 3")));
            // Above the two update bits: minutes since the Unix epoch from which it installs itself.
            Assert.Equal((true, false, false, (DateTimeOffset?)DateTimeOffset.FromUnixTimeSeconds(120)), Check(Exit("exit 10")));
        }

        [Fact]
        public void TransientExitCodeRunsTheCommandOnceMore()
        {
            // A fresh name per run keeps concurrent or earlier runs from leaving a marker that
            // would skip the first branch.
            var marker = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // 99: another updater instance runs; the second run finds an update.
                Assert.True(Check(Exit($"if [ -f {marker} ]; then exit 1; fi; touch {marker}; exit 99")).Available);
                // The marker proves the first run happened before the retry found the update.
                Assert.True(File.Exists(marker));

                // Starting without the file makes the line count below equal the number of runs.
                File.Delete(marker);
                var download = new UpdateAgent(Exit("exit 0"), Exit("exit 0"), Exit($"touch {marker}; echo x >> {marker}; exit 88"), TimeSpan.FromHours(1));
                Assert.Equal(88, download.ExecuteDownloadPackages());
                // Each run appends one line, so two lines mean 88 was also retried once and then
                // returned as it is.
                Assert.Equal(2, File.ReadAllLines(marker).Length);
            }
            finally
            {
                File.Delete(marker);
            }
        }
    }
}
