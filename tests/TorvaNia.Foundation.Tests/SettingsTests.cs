using System;
using Eldatix.TorvaNia.Configuration;
using Xunit;

namespace TorvaNia.Foundation.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void Section_is_bound_from_settings_json()
        {
            // AskControlVersion is given as a JSON array and comes back as a string array in the
            // same order.
            TestSettings.Use(@"{ ""NorteTorSettings"": { ""PortNo"": 1000, ""AskControlVersion"": [ ""1.2"", ""1.3"" ], ""IsTest"": true } }");

            var settings = NorteTorSettings.Instance;

            Assert.Equal(1000, settings.PortNo);
            Assert.Equal(new[] { "1.2", "1.3" }, settings.AskControlVersion);
            Assert.True(settings.IsTest);
        }

        [Fact]
        public void Environment_variables_override_the_file_and_prefixed_ones_override_plain_ones()
        {
            const string json = @"{ ""NorteTorSettings"": { ""PortNo"": 1000, ""LocationConfigPath"": ""file"" } }";
            // A fresh prefix for each run, so no variable already in the process environment can
            // carry it.
            var prefix = "T" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("NorteTorSettings__PortNo", "2000");
            Environment.SetEnvironmentVariable("NorteTorSettings__LocationConfigPath", "plain");
            // The prefix, an underscore, then the section and key joined by a double underscore.
            Environment.SetEnvironmentVariable(prefix + "_NorteTorSettings__LocationConfigPath", "prefixed");
            try
            {
                TestSettings.Use(json, prefix);

                Assert.Equal(2000, NorteTorSettings.Instance.PortNo);
                Assert.Equal("prefixed", NorteTorSettings.Instance.LocationConfigPath);
            }
            finally
            {
                // Environment variables are process-wide, so they are removed and the settings
                // reset to an empty file before any other test runs.
                Environment.SetEnvironmentVariable("NorteTorSettings__PortNo", null);
                Environment.SetEnvironmentVariable("NorteTorSettings__LocationConfigPath", null);
                Environment.SetEnvironmentVariable(prefix + "_NorteTorSettings__LocationConfigPath", null);
                TestSettings.Use("{}");
            }
        }

        [Fact]
        public void Missing_section_or_file_gives_the_defaults()
        {
            TestSettings.Use("{}");
            // With no section in the file, the class's own default comes back.
            Assert.Equal(2000, VendingMachinesSettings.Instance.EmulatorWaitLocationUnlockedTimeout);

            // A path that does not exist and an unused prefix leave neither the file nor the
            // environment as a source.
            Settings.DefaultSettingsPath = "no-such-dir/Settings.json";
            Settings.EnvironmentVariablesPrefix = "T" + Guid.NewGuid().ToString("N");
            Assert.Equal(15000, VendingMachinesSettings.Instance.EmulatorWaitFinishTimeout);
        }
    }
}
