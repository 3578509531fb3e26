using System;
using System.IO;
using System.Linq;
using Eldatix.CD.Configuration;
using Xunit;

namespace Eldatix.CD.Core.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void LoadsEnvironmentWithModulesFolderAndIncludedModules()
        {
            using (var temp = new TempFolder())
            {
                temp.Write("Environment.json", "{ 'moduleStartTimeout': '00:00:10', 'singleProcessMode': true, 'hostLogsPath': 'HostLogs', 'startupGroups': [ [ 'Alpha' ] ] }");
                temp.Write(@"Modules/Alpha/PackageRoot/Config/Settings.json", "{ 'forceHostProcess': true, 'eventSources': [ 'Eldatix-A' ] }");
                temp.Write(@"Modules/Alpha/PackageRoot/ModuleManifest.xml", "<ModuleManifest><Version>1.2</Version></ModuleManifest>");
                temp.Write(@"Modules/Alpha/PackageRoot/EventSources.json", "{ 'eventSources': [ 'Eldatix-B' ] }");
                temp.Write(@"Extra/Beta/PackageRoot/Config/Settings.json", "{ }");
                Directory.CreateDirectory(Path.Combine(temp.Path, "Extra/Gamma"));
                temp.Write(@"Dev/Delta/bin/Debug/PackageRoot/Config/Settings.json", "{ }");
                temp.Write("IncludedModules.json", @"{ 'includes': [ 'Extra\\*', 'Modules\\Alpha' ] }");
                temp.Write("IncludedModules.Dev.json", @"{ 'includes': [ 'Dev\\Delta\\bin\\Debug' ] }");

                var result = CDConfiguration.LoadEnvironmentInfo(temp.Path);
                var environment = result.ValidateSuccessful();

                Assert.Equal(new[] { "Alpha", "Beta", "Delta", "Gamma" }, environment.Modules.Select(m => m.Name).OrderBy(n => n));
                Assert.Equal(TimeSpan.FromSeconds(10), environment.ModuleStartTimeout);
                Assert.Equal(TimeSpan.FromMinutes(1), environment.ModuleInitializeTimeout);
                Assert.True(environment.SingleProcessMode);
                Assert.Equal(Path.Combine(temp.Path, "HostLogs"), environment.HostLogsPath);
                Assert.Equal(Path.Combine(temp.Path, "Logs"), environment.ModulesLogsPath);

                var alpha = environment.Modules.Single(m => m.Name == "Alpha");
                Assert.True(alpha.ForceHostProcess);
                Assert.Equal("1.2", alpha.ManifestContent.Element("Version").Value);
                Assert.Equal(new[] { "Eldatix-A", "Eldatix-B" }, alpha.EventSources.OrderBy(n => n));
                Assert.Null(alpha.Settings["eventSources"]);

                Assert.Contains(result.Warnings, w => w.Contains("Ignoring multiple inclusion (2x)"));
                Assert.Contains(result.Warnings, w => w.Contains(Path.Combine("Gamma", "PackageRoot", "Config", "Settings.json")));
            }
        }

        [Fact]
        public void MissingIncludedModuleAndUnknownStartupGroupModuleFailTheLoad()
        {
            using (var temp = new TempFolder())
            {
                temp.Write("Environment.json", "{ 'startupGroups': [ [ 'Alpha', 'Nope' ] ] }");
                temp.Write(@"Modules/Alpha/PackageRoot/Config/Settings.json", "{ }");
                temp.Write("IncludedModules.json", @"{ 'includes': [ 'Missing\\Module' ] }");

                var result = CDConfiguration.LoadEnvironmentInfo(temp.Path);

                Assert.False(result.Success);
                Assert.Contains(result.Errors, e => e.StartsWith("Included module not found") && e.Contains(Path.Combine("Missing", "Module")));
                Assert.Contains(result.Errors, e => e.Contains("nope") && e.Contains("startup group"));
                Assert.Throws<InvalidOperationException>(() => result.ValidateSuccessful());
            }
        }
    }
}
