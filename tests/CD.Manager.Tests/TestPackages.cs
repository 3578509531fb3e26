using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Verification;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace CD.Manager.Tests
{
    /// <summary>
    /// Builds .nupkg files (nuspec + content) in a temporary folder, signs them the way the
    /// package verification expects (checksum.xml with MD5 per entry and an XML signature) and
    /// runs the console programs in process.
    /// </summary>
    internal sealed class TestPackages : IDisposable
    {
        public TestPackages()
        {
            // A unique folder per instance keeps tests that run in parallel from sharing files.
            Root = Path.Combine(Path.GetTempPath(), "cdm-tests-" + Guid.NewGuid().ToString("N"));
            Source = Path.Combine(Root, "source");
            Directory.CreateDirectory(Source);
        }

        public string Root { get; }

        public string Source { get; }

        public string PathOf(string name) => Path.Combine(Root, name);

        /// <summary>
        /// A signing key made for the run; the brand data does not trust it.
        /// </summary>
        public static RSA NewKey() => new RSACryptoServiceProvider(2048);

        /// <summary>
        /// The key's public half in the PEM form a PackageVerificator is constructed with.
        /// </summary>
        public static string PublicKeyPem(RSA key)
        {
            using (var writer = new StringWriter())
            {
                // ExportParameters(false) exports only the public half, so the PEM carries no
                // private key.
                new PemWriter(writer).WriteObject(DotNetUtilities.GetRsaPublicKey(key.ExportParameters(false)));
                return writer.ToString();
            }
        }

        /// <summary>
        /// The program's folder installation source over Source, checking packages with the given verificator.
        /// </summary>
        public InstallationSource FolderSource(IPackageVerificator verificator, IInstallerSettings settings = null)
        {
            // The folder source is looked up by name and created through reflection. Passing true
            // throws if the type is absent instead of returning null.
            var type = typeof(InstallationSource).Assembly.GetType("Eldatix.CD.Manager.Pkg.Downloader.InstallationSource.FolderInstallationSource", true);
            return (InstallationSource) Activator.CreateInstance(type, new Uri(Source), new DirectoryInfo(PathOf("cache")), verificator, settings);
        }

        public string Add(string id, string version, string dependencies = null, string manifest = null, RSA signWith = null)
        {
            // The <id>.<version>.nupkg file name is the one the tests look for in the cache and
            // local folders.
            var path = Path.Combine(Source, $"{id}.{version}.nupkg");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Write(zip, id + ".nuspec",
                    "<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd\"><metadata>" +
                    $"<id>{id}</id><version>{version}</version><authors>test</authors><description>test</description>" +
                    (dependencies == null ? "" : "<dependencies>" + dependencies + "</dependencies>") +
                    "</metadata></package>");
                Write(zip, $"content/{id}.txt", id + " " + version);
                if (manifest != null)
                {
                    // The manifest sits under lower-case content/packageroot, which is the folder
                    // the installer test expects under dest.
                    Write(zip, $"content/packageroot/{manifest}", "<?xml version=\"1.0\"?><Root />");
                }
            }

            // Signing reopens the finished archive, so every entry written above is covered by the
            // checksums.
            if (signWith != null)
            {
                Sign(path, signWith);
            }

            return path;
        }

        public static void Write(ZipArchive zip, string name, string text)
        {
            // UTF-8 without a byte order mark, so the stored bytes are exactly the text.
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        public static void Sign(string nupkgPath, RSA key)
        {
            using (var zip = ZipFile.Open(nupkgPath, ZipArchiveMode.Update))
            {
                var document = new XmlDocument { PreserveWhitespace = true };
                var root = document.CreateElement("Root");
                document.AppendChild(root);
                // The entries are copied to a list before iterating. checksum.xml is added only
                // after the loop, so it never lists itself.
                foreach (var entry in zip.Entries.ToList())
                {
                    string checksum;
                    using (var md5 = MD5.Create())
                    using (var stream = entry.Open())
                    {
                        // Upper-case hex without dashes, e.g. bytes 0A 1B give "0A1B".
                        checksum = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                    }

                    var item = document.CreateElement("Item");
                    // Entry names are stored lower-cased, so content/Altered.txt is listed as
                    // content/altered.txt.
                    item.AppendChild(document.CreateElement("Uri")).InnerText = entry.FullName.ToLowerInvariant();
                    item.AppendChild(document.CreateElement("Checksum")).InnerText = checksum;
                    root.AppendChild(item);
                }

                var signedXml = new SignedXml(document) { SigningKey = key };
                // Reference "" signs the whole document. The enveloped transform leaves out the
                // Signature element that is appended to Root afterwards.
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                signedXml.ComputeSignature();
                // GetXml returns an element owned by another document, so it must be imported
                // before appending.
                root.AppendChild(document.ImportNode(signedXml.GetXml(), true));

                using (var stream = zip.CreateEntry("checksum.xml").Open())
                {
                    document.Save(stream);
                }
            }
        }

        /// <summary>
        /// Calls the console program's Main as the program itself would be started.
        /// </summary>
        public static int RunConsole(string assemblyName, params string[] args)
        {
            // The console .exe must have been copied to the test output folder.
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".exe"));
            // Main's string[] is passed as the single invoke argument. The cast requires Main to
            // return int.
            return (int) assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        public void Dispose()
        {
            try
            {
                // A file still held open must not fail the test. In that case the temporary folder
                // is left behind.
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
