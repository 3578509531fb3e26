using System;
using System.IO;

namespace CD.Storage.Tests
{
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // The GUID in the name keeps tests that run in parallel out of each other's folders.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cdstorage-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            // If a file is still open, the folder stays behind instead of failing the test.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
