/*
 * Records in package-settings.json whether SQL and MongoDB packages may be processed; the file
 * sits under the install root read from the registry. UpdateSemaphore reads the existing file if
 * there is one, overwrites both flags and writes it back. When no install root is found it logs an
 * error and writes nothing.
 */
using Newtonsoft.Json;
using System.IO;

namespace TorvaNia.Installer.Common.Settings
{
    public class PackageSettings
    {
        public static void UpdateSemaphore(bool allowSqlProcessing, bool allowMongoDbProcessing)
        {
            var root = CommonHelper.GetRegistryInstallPath();
            if (string.IsNullOrEmpty(root))
            {
                TempLogger.Instance.Write("PackageSettings: getting install root error - invalid reg key.", LogRecType.Error);
                return;
            }

            var semaphore = new PackagesSemaphore();
            var fullPath = Path.Combine(root, "package-settings.json");
            if (File.Exists(fullPath))
            {
                // Read and parse errors are not caught and reach the caller. Fields other than the
                // two flags are dropped when the file is rewritten.
                semaphore = JsonConvert.DeserializeObject<PackagesSemaphore>(File.ReadAllText(fullPath));
            }

            semaphore = semaphore ?? new PackagesSemaphore();
            // Flags are stored as the strings "True" or "False" that bool.ToString produces.
            semaphore.AllowSqlPackage = allowSqlProcessing.ToString();
            semaphore.AllowMongoDbPackage = allowMongoDbProcessing.ToString();
            File.WriteAllText(fullPath, JsonConvert.SerializeObject(semaphore));
            TempLogger.Instance.Write($"PackageSettings: successfully updated in {fullPath} (sqlProcessing={allowSqlProcessing}, mongoProcessing={allowMongoDbProcessing}).", LogRecType.Info);
        }

        private class PackagesSemaphore
        {
            public string AllowSqlPackage { get; set; }

            public string AllowMongoDbPackage { get; set; }
        }
    }
}
