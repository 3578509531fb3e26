using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Eldatix.CD.Backup;
using Eldatix.CD.Deployment.Contract.Module;
using Xunit;

namespace CD.Manager.Tests
{
    public class BackupTests
    {
        [Fact]
        public void LegacyBackup_IsConvertedChecked_AndRestored()
        {
            using (var packages = new TestPackages())
            {
                var legacy = packages.PathOf("legacy.zip");
                using (var zip = ZipFile.Open(legacy, ZipArchiveMode.Create))
                {
                    // Backslash separators as in legacy backups; the converter has to accept them.
                    TestPackages.Write(zip, @"DatabaseBackup\Adveon.bak", "tool library");
                    TestPackages.Write(zip, @"DatabaseBackup\AP.bak", "ap");
                    // This content must come through the conversion unchanged.
                    TestPackages.Write(zip, @"_MetaInfo\backup.info", "Version: 1.0 Backup type: Partial");
                    TestPackages.Write(zip, "Drawings/part.txt", "document");
                }

                var converter = new BackupConverter();
                Assert.True(converter.IsLegacyBackup(legacy));
                // Convert returns the path of the converted archive, which the rest of the test
                // reads.
                var converted = converter.Convert(legacy);

                var service = new BackupService();
                Assert.True(service.IsBackupVersionSupported(converted));
                using (var zip = ZipFile.OpenRead(converted))
                {
                    // Separators are normalised because the converted entries may use either.
                    var names = zip.Entries.Select(x => x.FullName.Replace('\\', '/')).ToList();
                    // Adveon.bak is expected at the root as ToolLibrary.bak, while AP.bak keeps
                    // its name.
                    Assert.Contains("ToolLibrary.bak", names);
                    Assert.Contains("AP.bak", names);
                    // Files outside DatabaseBackup and _MetaInfo are expected under
                    // Adveon.Server.Role/Documents/Default.
                    Assert.Contains("Adveon.Server.Role/Documents/Default/Drawings/part.txt", names);
                    var info = zip.Entries.Single(x => x.FullName.Replace('\\', '/') == "Adveon.Server.Role/_MetaInfo/backup.info");
                    using (var reader = new StreamReader(info.Open()))
                        Assert.Equal("Version: 1.0 Backup type: Partial", reader.ReadToEnd());
                }

                // Without resources and module scripts the restore only unpacks into the database
                // backup folder and removes it again.
                service.DoRestore(converted, new Resource[0], runModuleScripts: false);
            }
        }

        [Fact]
        public void AdveonBackupWithDirectoryEntries_IsConverted()
        {
            using (var packages = new TestPackages())
            {
                var backup = packages.PathOf("adveon.zip");
                using (var zip = ZipFile.Open(backup, ZipArchiveMode.Create))
                {
                    // An explicit directory entry has an empty name after its slash; the
                    // conversion must skip it, not fail on it.
                    zip.CreateEntry("Adveon.Server.Role/");
                    TestPackages.Write(zip, "Adveon.Server.Role/Adveon.bak", "tool library");
                    TestPackages.Write(zip, "Adveon.Server.Role/Documents/part.txt", "document");
                }

                using (var zip = ZipFile.OpenRead(new BackupConverter().Convert(backup)))
                {
                    var names = zip.Entries.Select(x => x.FullName.Replace('\\', '/')).ToList();
                    Assert.Contains("ToolLibrary.bak", names);
                    // In this layout the document keeps its path, with no Default folder inserted.
                    Assert.Contains("Adveon.Server.Role/Documents/part.txt", names);
                }
            }
        }

        [Fact]
        public void BackupOfAnotherVersion_IsNotSupported()
        {
            using (var packages = new TestPackages())
            {
                var backup = packages.PathOf("backup.zip");
                using (var zip = ZipFile.Open(backup, ZipArchiveMode.Create))
                {
                    // Only the version differs from a supported backup, so 2.0 alone is what makes
                    // it unsupported.
                    TestPackages.Write(zip, "Adveon.Server.Role/_MetaInfo/backup.info", "Version: 2.0 Backup type: Full");
                }

                Assert.False(new BackupService().IsBackupVersionSupported(backup));
            }
        }
    }
}
