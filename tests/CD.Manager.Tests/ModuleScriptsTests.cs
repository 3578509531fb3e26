using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.CD.Manager.ModuleScripts;
using Eldatix.CD.PowerShell;
using Xunit;

namespace CD.Manager.Tests
{
    public class ModuleScriptsTests
    {
        /// <summary>
        /// Prereq's ExecutionOrder is earlier than Install's, so ordering by it puts PrereqInstall
        /// first. Install carries two arguments, "-Mode Full" and "-Force" with no value.
        /// </summary>
        private const string Manifest =
            "<ModuleManifest>" +
            "<InstallEntryPoint><ExecutionOrder>2020-01-02T00:00:00</ExecutionOrder>" +
            "<ExeHost><Program>Install.ps1</Program><Arguments>-Mode Full -Force</Arguments></ExeHost></InstallEntryPoint>" +
            "<PrereqInstallEntryPoint><ExecutionOrder>2020-01-01T00:00:00</ExecutionOrder>" +
            "<ExeHost><Program>Prereq.ps1</Program></ExeHost></PrereqInstallEntryPoint>" +
            "</ModuleManifest>";

        /// <summary>
        /// PowerShell does not run here: the script call is built from the manifest and the
        /// caller's arguments and handed to the PowerShell host, whose failure comes back as a
        /// PowerShellException naming the script.
        /// </summary>
        [Fact]
        public void InstallScript_IsBuiltFromManifest_AndRunThroughPowerShellHost()
        {
            using (var packages = new TestPackages())
            {
                var moduleDirectory = packages.PathOf("ModuleA");
                var packageRoot = Path.Combine(moduleDirectory, "PackageRoot");
                Directory.CreateDirectory(packageRoot);
                File.WriteAllText(Path.Combine(packageRoot, "modulemanifest.xml"), Manifest);
                File.WriteAllText(Path.Combine(packageRoot, "Install.ps1"), "exit 0");

                var log = new List<string>();
                // The same list takes both output callbacks, so the tests can check every logged
                // line. Only exit code 0 counts as success.
                var executor = new ModuleScriptExecutor(() => new PowerShellExecutor(), code => code == 0, log.Add, log.Add);

                // No entry point of that type: nothing runs and the common exit code is 0.
                Assert.Equal(0, executor.Execute(new[] { moduleDirectory }, ScriptType.Uninstall, new IArgument[0]));
                Assert.Empty(log);

                // ThrowsAny also accepts subtypes of PowerShellException thrown by the host.
                var ex = Assert.ThrowsAny<PowerShellException>(() => executor.Execute(new[] { moduleDirectory }, ScriptType.Install,
                    new[] { ModuleScriptExecutor.CreateArgument("backupType", "Full") }));

                Assert.Equal(Path.Combine(packageRoot, "Install.ps1"), ex.ScriptFile);
                // Manifest arguments come first, each value quoted. The valueless -Force gets an
                // empty "" value, and the caller's argument follows. Only this one line is logged
                // before the failure.
                Assert.Equal("module: ModuleA, script: Install.ps1 -Mode \"Full\" -Force \"\" -backupType \"Full\"", log.Single());
            }
        }

        [Fact]
        public void PrerequisiteEntryPoint_IsReadFromManifest()
        {
            using (var packages = new TestPackages())
            {
                var packageRoot = Path.Combine(packages.PathOf("Prereq"), "PackageRoot");
                Directory.CreateDirectory(packageRoot);
                // The same XML under a PrerequisiteManifest root in prerequisitemanifest.xml must
                // produce the same entry points as the module manifest.
                File.WriteAllText(Path.Combine(packageRoot, "prerequisitemanifest.xml"), Manifest.Replace("ModuleManifest", "PrerequisiteManifest"));

                var manifest = ManifestFactory.FromDirectory(packages.PathOf("Prereq"));

                Assert.Equal(new[] { ScriptType.PrereqInstall, ScriptType.Install }, manifest.EntryPoints.OrderBy(x => x.ExecutionOrder).Select(x => x.Type).ToArray());
                Assert.Equal("Prereq.ps1", manifest.EntryPoints.Single(x => x.Type == ScriptType.PrereqInstall).ExeHost.Program);
            }
        }

        [Fact]
        public void TextElementWithAttribute_IsReadIntoItsEntryPoint()
        {
            // A Type attribute on Program must not stop its text being read, nor disturb the
            // sibling Arguments or the other entry point.
            var manifest = ManifestFactory.FromStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
                Manifest.Replace("<Program>Install.ps1</Program>", "<Program Type=\"PowerShell\">Install.ps1</Program>"))));

            var install = manifest.EntryPoints.Single(x => x.Type == ScriptType.Install);
            Assert.Equal("Install.ps1", install.ExeHost.Program);
            Assert.Equal(2, install.ExeHost.Arguments.Count);
            Assert.Equal("Prereq.ps1", manifest.EntryPoints.Single(x => x.Type == ScriptType.PrereqInstall).ExeHost.Program);
        }

        [Fact]
        public void UninstallExecutorInTempFolder_KeepsDeployedPackageRoot()
        {
            using (var packages = new TestPackages())
            {
                var packageRoot = Path.Combine(packages.PathOf("ModuleA"), "PackageRoot");
                Directory.CreateDirectory(packageRoot);
                File.WriteAllText(Path.Combine(packageRoot, "modulemanifest.xml"), Manifest);

                // The manifest has no Uninstall entry point, so Execute returns 0. The manifest
                // under packages.Root must still exist afterwards.
                var executor = new Eldatix.CD.Manager.Common.ScriptExecutor.ModuleScriptsExecutor(true, ScriptType.Uninstall, new IArgument[0],
                    new Eldatix.CD.Manager.Common.ScriptExecutor.ModuleScriptsExecutor.ModuleEntry("ModuleA", packages.Root));

                Assert.Equal(0, executor.Execute());
                Assert.True(File.Exists(Path.Combine(packageRoot, "modulemanifest.xml")));
            }
        }
    }
}
