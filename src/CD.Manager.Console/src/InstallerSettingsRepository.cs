/*
 * Reads a JSON file into InstallerSettings, checking first that the file exists.
 */
using System.IO;
using Newtonsoft.Json;

namespace Eldatix.CD.Manager.Console
{
    internal class InstallerSettingsRepository
    {
        public static InstallerSettings Load(string filename)
        {
            return JsonConvert.DeserializeObject<InstallerSettings>(ReadJson(filename));
        }

        private static string ReadJson(string filename)
        {
            if (!File.Exists(filename))
            {
                // A missing file fails here with its name in the message, before any read is
                // attempted.
                throw new FileNotFoundException($"File {filename} not found");
            }

            return File.ReadAllText(filename);
        }
    }
}
