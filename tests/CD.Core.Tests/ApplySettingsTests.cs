using System.IO;
using System.Reflection;
using Eldatix.CD.Configuration.ApplySettings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Eldatix.CD.Core.Tests
{
    public class ApplySettingsTests
    {
        private static int RunApplySettings(params string[] args)
        {
            var program = typeof(SetupDataApplier).Assembly.GetType("Eldatix.CD.Configuration.ApplySettings.ApplySettingsProgram");
            var main = program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void WritesEachModulesSettingsFromItsProfileWithPlaceholdersResolved()
        {
            using (var temp = new TempFolder())
            {
                var setup = temp.Write("setup.json", "{ 'profile': 'Prod', 'db': { 'host': 'srv1', 'port': 1433 } }");
                temp.Write(@"Modules/Store/PackageRoot/Config/Profiles/Default.json", "{ 'profile': 'default' }");
                temp.Write(@"Modules/Store/PackageRoot/Config/Profiles/Prod.json",
                    "{ 'port': '[db.port]', 'connection': 'Host=[db.host];Port=[db.port]', 'nested': { 'host': '[db.host]' }, 'missing': '[db.user]' }");
                temp.Write(@"Modules/Other/PackageRoot/Config/Profiles/Default.json", "{ 'host': '[db.host]' }");

                // '[db.user]' is not in the setup data: an error, so the exit code is 1; the settings are written all the same.
                Assert.Equal(1, RunApplySettings(setup));

                var store = JObject.Parse(File.ReadAllText(Path.Combine(temp.Path, "Modules/Store/PackageRoot/Config/Settings.json")));
                Assert.Equal(JTokenType.Integer, store["port"].Type);
                Assert.Equal(1433, (int)store["port"]);
                Assert.Equal("Host=srv1;Port=1433", (string)store["connection"]);
                Assert.Equal("srv1", (string)store["nested"]["host"]);
                Assert.Equal("[db.user]", (string)store["missing"]);

                // No Prod profile here: Default is taken.
                var other = JObject.Parse(File.ReadAllText(Path.Combine(temp.Path, "Modules/Other/PackageRoot/Config/Settings.json")));
                Assert.Equal("srv1", (string)other["host"]);
            }
        }

        [Fact]
        public void UnresolvedPlaceholdersAndMissingProfilesAreReported()
        {
            using (var temp = new TempFolder())
            {
                var setup = temp.Write("setup.json", "{ 'db': { } }");
                temp.Write(@"Modules/Store/PackageRoot/Config/Profiles/Default.json", "{ 'user': '[db.user]' }");
                Directory.CreateDirectory(Path.Combine(temp.Path, "Modules/NoProfile"));

                var result = new SetupDataApplier(new FileInfo(setup), null).Apply();

                Assert.Contains(result.Errors, e => e.Contains("'db.user'") && e.Contains("'user'"));
                Assert.Contains(result.Warnings, w => w.Contains("NoProfile"));
                Assert.False(File.Exists(Path.Combine(temp.Path, "Modules/NoProfile/PackageRoot/Config/Settings.json")));
            }
        }
    }
}
