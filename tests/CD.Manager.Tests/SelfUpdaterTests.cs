using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace CD.Manager.Tests
{
    /// <summary>
    /// CD.Manager.Console.exe started as its own process from a copy of its files, as installed:
    /// at start the manager looks for a newer CD.Manager package in the source of Setup.state and
    /// hands it to the self-updater, which takes it only if it carries the brand's signature.
    /// </summary>
    public class SelfUpdaterTests
    {
        [Fact]
        public void ManagerStart_RefusesUpdateNotSignedWithBrandKey()
        {
            using (var packages = new TestPackages())
            using (var key = TestPackages.NewKey())
            {
                // A short folder: under Mono the single-instance channel is a Unix socket named after it.
                var manager = Path.Combine(Path.GetTempPath(), "cdm-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                try
                {
                    Directory.CreateDirectory(manager);
                    foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)
                                 .Where(x => !Path.GetFileName(x).StartsWith("CD.Manager.Tests", StringComparison.OrdinalIgnoreCase)))
                    {
                        File.Copy(file, Path.Combine(manager, Path.GetFileName(file)));
                    }

                    var install = packages.PathOf("install");
                    var registryKey = packages.PathOf("registry/LocalMachine/software/bramenia/1.0");
                    Directory.CreateDirectory(registryKey);
                    File.WriteAllText(Path.Combine(registryKey, "values.xml"),
                        $"<values><value name=\"InstallRoot\" type=\"string\">{install}</value></values>");
                    File.WriteAllText(packages.PathOf("Setup.state"), "{\"Revision\":1,\"Data\":[{\"SourceLocation\":\"source\"}]}");

                    var update = Path.Combine(packages.Source, "CD.Manager.99.0.0.nupkg");
                    using (var zip = ZipFile.Open(update, ZipArchiveMode.Create))
                    {
                        TestPackages.Write(zip, "CD.Manager.nuspec",
                            "<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd\"><metadata>" +
                            "<id>CD.Manager</id><version>99.0.0</version><authors>test</authors><description>test</description></metadata></package>");
                        TestPackages.Write(zip, "content/NewManager.txt", "new");
                    }
                    TestPackages.Sign(update, key);

                    var startInfo = new ProcessStartInfo("mono", $"\"{Path.Combine(manager, "CD.Manager.Console.exe")}\" --noselfupdaterestart --installerdir \"{packages.Root}\" --logfilename \"{packages.PathOf("manager.log")}\"")
                    {
                        UseShellExecute = false,
                        WorkingDirectory = packages.Root
                    };
                    startInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = packages.PathOf("registry");
                    using (var process = Process.Start(startInfo))
                    {
                        Assert.True(process.WaitForExit(180000));
                        Assert.Equal(0, process.ExitCode);
                    }

                    // The update was found and fetched, but not installed: the manager stays as it was.
                    var log = File.ReadAllText(packages.PathOf("manager.log"));
                    Assert.Contains("Update available [newVersion : 99.0.0]", log);
                    Assert.Contains("Update of CD.Manager finished [success : False]", log);
                    Assert.True(File.Exists(Path.Combine(manager, "CD.Manager.Console.exe")));
                    Assert.False(File.Exists(Path.Combine(manager, "NewManager.txt")));
                }
                finally
                {
                    Directory.Delete(manager, true);
                }
            }
        }
    }
}
