using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using CD.Installer.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Installer.Tests
{
    public class CustomActionsTests
    {
        /// <summary>
        /// Each test works in its own random temp directory, so tests never share state files.
        /// </summary>
        private static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ca-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The action data is one string of key=value pairs separated by ';'.
        /// </summary>
        private static Session SessionWith(string data) => new Session(new CustomActionData(data));

        [Fact]
        public void RemoveAPRenameAdveon_keeps_only_renamed_Adveon_entry()
        {
            var appDir = NewDir();
            Directory.CreateDirectory(Path.Combine(appDir, "Packages"));
            var stateFile = Path.Combine(appDir, "Packages", "Applications.state");
            File.WriteAllText(stateFile, "[{\"Name\":\"AP\",\"Version\":\"1.0\",\"InstalledOn\":\"2020-01-01T00:00:00\",\"Settings\":[]}," +
                                         "{\"Name\":\"Adveon\",\"Version\":\"1.6\",\"InstalledOn\":\"2020-01-01T00:00:00\",\"Settings\":[]}]");

            var result = CustomActions.UpdateApplicationStateFile(SessionWith($"appDir={appDir};previousVesion=1.0.0.200;updateMode=RemoveAPRenameAdveon"));

            Assert.Equal(ActionResult.Success, result);
            var apps = JArray.Parse(File.ReadAllText(stateFile));
            // AP is dropped and Adveon is renamed, so exactly one entry remains.
            Assert.Equal("Adveon.Installer.Application", (string)apps.Single()["Name"]);
        }

        [Fact]
        public void CreateResourcesStateFile_only_for_versions_up_to_1_0_0_211()
        {
            var oldDir = NewDir();
            Directory.CreateDirectory(Path.Combine(oldDir, "Packages"));
            var newDir = NewDir();
            Directory.CreateDirectory(Path.Combine(newDir, "Packages"));

            Assert.Equal(ActionResult.Success, CustomActions.UpdateApplicationStateFile(SessionWith($"appDir={oldDir};previousVesion=1.0.0.211;updateMode=CreateResourcesStateFile")));
            Assert.Equal(ActionResult.Success, CustomActions.UpdateApplicationStateFile(SessionWith($"appDir={newDir};previousVesion=1.0.0.212;updateMode=CreateResourcesStateFile")));

            // Neither folder has an Applications.state, so the AP and Adveon entries come from the
            // action itself.
            var resources = JArray.Parse(File.ReadAllText(Path.Combine(oldDir, "Packages", "Resources.state")));
            Assert.Equal(new[] { "AP", "Adveon" }, resources.Select(r => (string)r["Name"]));
            Assert.False(File.Exists(Path.Combine(newDir, "Packages", "Resources.state")));
        }

        [Fact]
        public void UpdateApplicationStateFile_fails_on_unknown_mode_or_missing_data()
        {
            Assert.Equal(ActionResult.Failure, CustomActions.UpdateApplicationStateFile(SessionWith("appDir=x;previousVesion=1.0;updateMode=Other")));
            // Missing keys give Failure rather than an exception.
            Assert.Equal(ActionResult.Failure, CustomActions.UpdateApplicationStateFile(SessionWith("appDir=x")));
        }

        [Fact]
        public void Runner_calls_the_named_action_with_the_data_given_and_exits_with_its_result()
        {
            var appDir = NewDir();
            Directory.CreateDirectory(Path.Combine(appDir, "Packages"));
            // The runner must sit next to the test assembly in the output directory.
            var runner = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CD.Installer.CustomActions.Runner.exe"));

            // The data can come as separate arguments or, below, as one ';'-joined argument.
            // Success exits with 0 and Failure with 1.
            Assert.Equal(0, runner.EntryPoint.Invoke(null, new object[] { new[] { "UpdateApplicationStateFile", $"appDir={appDir}", "previousVesion=1.0.0.200", "updateMode=CreateResourcesStateFile" } }));
            Assert.True(File.Exists(Path.Combine(appDir, "Packages", "Resources.state")));
            Assert.Equal(1, runner.EntryPoint.Invoke(null, new object[] { new[] { "UpdateApplicationStateFile", $"appDir={appDir};previousVesion=1.0.0.200;updateMode=Other" } }));
        }

        [Fact]
        public void UnpackManagerPackage_installs_package_content_from_prerequisites()
        {
            var installerDir = NewDir();
            var prereq = Path.Combine(installerDir, "prerequisites");
            Directory.CreateDirectory(prereq);
            // The package is found in "prerequisites" by its CD.Manager name, and its Content
            // folder maps to the destination root.
            using (var zip = ZipFile.Open(Path.Combine(prereq, "CD.Manager.2.0.0.1.nupkg"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("Content/bin/manager.txt").Open()))
            {
                writer.Write("new");
            }

            var destination = NewDir();
            File.WriteAllText(Path.Combine(destination, "old.txt"), "old");

            var result = CustomActions.UnpackManagerPackage(SessionWith($"installDestinationDir={destination};installerDir={installerDir}"));

            Assert.Equal(ActionResult.Success, result);
            Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "bin", "manager.txt")));
            // Files already in the destination are removed, not kept beside the new content.
            Assert.False(File.Exists(Path.Combine(destination, "old.txt")));
        }

        [Fact]
        public void UnpackManagerPackage_fails_without_package()
        {
            var installerDir = NewDir();
            Directory.CreateDirectory(Path.Combine(installerDir, "prerequisites"));

            Assert.Equal(ActionResult.Failure, CustomActions.UnpackManagerPackage(SessionWith($"installDestinationDir={NewDir()};installerDir={installerDir}")));
        }

        [Fact]
        public void RemoveManagerShortcuts_deletes_manager_link_only()
        {
            var folder = Path.Combine(NewDir(), "Brand");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Application Manager.lnk"), "");
            File.WriteAllText(Path.Combine(folder, "Other.lnk"), "");

            // shortcutName has no extension, and only the matching .lnk is deleted.
            var result = CustomActions.RemoveManagerShortcuts(SessionWith($"shortcutFolder={folder};shortcutName=Application Manager;managerDirPath=m"));

            Assert.Equal(ActionResult.Success, result);
            Assert.Equal(new[] { Path.Combine(folder, "Other.lnk") }, Directory.GetFiles(folder));
        }
    }
}
