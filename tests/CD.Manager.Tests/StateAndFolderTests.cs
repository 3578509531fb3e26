using System;
using System.IO;
using System.Linq;
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Manager.Common.Helpers;
using Xunit;

namespace CD.Manager.Tests
{
    public class StateAndFolderTests
    {
        [Fact]
        public void InstallerSettingsState_OldKeyValueFileIsMigratedAndPasswordDropped()
        {
            using (var files = new TestPackages())
            {
                var path = files.PathOf("Installer.state");
                File.WriteAllText(path, "[{\"Key\":\"Language\",\"Value\":\"de-DE\"},{\"Key\":\"StandaloneMode\",\"Value\":\"True\"},{\"Key\":\"Password\",\"Value\":\"secret\"}]");

                var repository = new JsonRepositorySingle<InstallerSettings>(path);
                repository.Save();

                Assert.Equal("de-DE", repository.Instance.Language);
                Assert.False(repository.Instance.IsServerMode);
                Assert.Equal(4, repository.Revision);
                Assert.DoesNotContain("secret", File.ReadAllText(path));
                Assert.True(new JsonRepositorySingle<InstallerSettings>(path).Instance.Language == "de-DE");
            }
        }

        [Fact]
        public void StateFiles_OnlyMigrationsNewerThanTheFileRevisionRun()
        {
            using (var files = new TestPackages())
            {
                var settingsPath = files.PathOf("Installer.state");
                var resourcesPath = files.PathOf("Resources.state");
                // At revision 2 the StandaloneMode step must not run again, so IsServerMode stays.
                File.WriteAllText(settingsPath, "{\"Revision\":2,\"Data\":[{\"IsServerMode\":true}]}");
                // A bare array of resources is wrapped and older records count as managed.
                File.WriteAllText(resourcesPath, "[{\"ResourceType\":\"Sql\",\"Alias\":\"a\",\"Name\":\"n\"}]");

                Assert.True(new JsonRepositorySingle<InstallerSettings>(settingsPath).Instance.IsServerMode);
                Assert.True(new JsonRepository<Resource>(resourcesPath).GetAll().Single().IsManaged);
            }
        }

        [Fact]
        public void PlatformFolders_EveryFolderHasANameAndStateFoldersAgree()
        {
            foreach (PlatformFolders folder in Enum.GetValues(typeof(PlatformFolders)))
            {
                Assert.NotNull(PlatformFoldersHelper.GetFolderName(folder));
            }

            // Applications.state is written under Packages and removed again through AppData.
            Assert.Equal(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Packages), PlatformFoldersHelper.GetDataFolder(PlatformFolders.AppData));
            Assert.Equal("Packages", Path.GetFileName(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Packages)));
        }

        [Fact]
        public void InstallerVersion_IsTheVersionOfTheBundleEntryWithTheInstallerUpgradeCode()
        {
            // Mono keeps HKLM under MONO_REGISTRY_PATH and reads that once per domain, so a new domain
            // gets a registry of its own.
            var registry = Path.Combine(Path.GetTempPath(), "reg-" + Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            var domain = AppDomain.CreateDomain("registry", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(RegisterInstallerBundleAndReadInstallerVersion);
                Assert.Equal("3.1.7", domain.GetData("InstallerVersion"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
                Directory.Delete(registry, true);
            }
        }

        private static void RegisterInstallerBundleAndReadInstallerVersion()
        {
            // The bundle registers its upgrade code with braces, here in lower case.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0d1d5e4c-4a4e-4b43-9b9e-0e7d1c2f3a4b}"))
            {
                key.SetValue("BundleUpgradeCode", new[] { "{18367735-a00d-4695-9356-42492dd87f9e}" });
                key.SetValue("DisplayVersion", "3.1.7");
            }

            AppDomain.CurrentDomain.SetData("InstallerVersion", DeploymentEnvironment.InstallerVersion);
        }
    }
}
