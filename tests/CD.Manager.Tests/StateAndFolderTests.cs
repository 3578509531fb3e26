using System;
using System.IO;
using System.Linq;
using Eldatix.CD.Deployment.Contract.Module;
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
                // Old format: a bare array of Key/Value pairs. StandaloneMode True must become
                // IsServerMode false. The Password entry must not survive into the saved file.
                File.WriteAllText(path, "[{\"Key\":\"Language\",\"Value\":\"de-DE\"},{\"Key\":\"StandaloneMode\",\"Value\":\"True\"},{\"Key\":\"Password\",\"Value\":\"secret\"}]");

                var repository = new JsonRepositorySingle<InstallerSettings>(path);
                // Save writes the migrated form. The second repository below proves that form
                // loads again.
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
            // Every enum value needs a folder name, so a value added without a mapping fails here.
            foreach (PlatformFolders folder in Enum.GetValues(typeof(PlatformFolders)))
            {
                Assert.NotNull(PlatformFoldersHelper.GetFolderName(folder));
            }

            // Applications.state is written under Packages and removed again through AppData.
            Assert.Equal(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Packages), PlatformFoldersHelper.GetDataFolder(PlatformFolders.AppData));
            Assert.Equal("Packages", Path.GetFileName(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Packages)));
        }
    }
}
