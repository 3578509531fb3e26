using System.IO;
using System.IO.Compression;
using System.Text;

namespace AP.Tests
{
    internal static class TestPackages
    {
        /// <summary>An application package: a nuspec and an application manifest under content/PackageRoot.</summary>
        public static byte[] Application(string id, string version)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    Write(zip, id + ".nuspec", $"<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2011/08/nuspec.xsd\"><metadata><id>{id}</id><version>{version}</version><authors>Eldatix</authors><description>Test</description></metadata></package>");
                    Write(zip, "content/PackageRoot/ApplicationManifest.xml", $"<?xml version=\"1.0\"?><Application><Id>{id}</Id><Version>{version}</Version></Application>");
                }

                return memory.ToArray();
            }
        }

        private static void Write(ZipArchive zip, string name, string text)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), Encoding.UTF8))
            {
                writer.Write(text);
            }
        }
    }
}
