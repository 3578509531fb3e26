/*
 * Writes blob content so that an existing file is swapped out only once writing is finished.
 * Create opens the destination directly when no file exists there. Otherwise it writes to a
 * sibling temporary file, and Close replaces the destination with it in one step. On failure the
 * temporary file is deleted and the error rethrown.
 */
namespace Eldatix.CD.Storage
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    internal sealed class ReplaceFileOnCloseStream : DelegatingStream
    {
        private readonly FileInfo _destinationFile;
        private readonly FileInfo _tempFile;
        private bool _closed;

        private ReplaceFileOnCloseStream(Stream tempStream, FileInfo tempFile, FileInfo destinationFile)
            : base(tempStream)
        {
            if (tempFile == null) throw new ArgumentNullException(nameof(tempFile));
            if (destinationFile == null) throw new ArgumentNullException(nameof(destinationFile));

            _tempFile = tempFile;
            _destinationFile = destinationFile;
        }


        public override void Close()
        {
            // The temporary stream must be closed first, so its data is flushed and its handle
            // released before the swap.
            base.Close();

            // Close can run more than once, for example through Dispose, and the swap must happen
            // only once.
            if (_closed) return;
            _closed = true;

            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // kernel32 is absent on Unix (Mono); File.Replace makes the same swap there.
                try { File.Replace(_tempFile.FullName, _destinationFile.FullName, null, true); }
                catch
                {
                    try { _tempFile.Delete(); }
                    catch { /* IGNORED */ }
                    throw;
                }
                return;
            }

            if (NativeMethods.ReplaceFile(
                _destinationFile.FullName,
                _tempFile.FullName,
                null,
                NativeMethods.ReplaceFileFlags.IgnoreMergeErrors | NativeMethods.ReplaceFileFlags.IgnoreAclErrors,
                IntPtr.Zero,
                IntPtr.Zero
            )) return;

            {
                // The last Win32 error is captured before the Delete call, which could overwrite
                // it.
                var exception = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                try { _tempFile.Delete(); }
                catch { /* IGNORED */ }
                throw exception;
            }
        }

        public static Stream Create(FileInfo destinationFile)
        {
            if (destinationFile == null) throw new ArgumentNullException(nameof(destinationFile));

            Directory.CreateDirectory(destinationFile.DirectoryName);
            try
            {
                // Any IOException, such as the file already existing, falls through to the
                // temporary-file path.
                return new FileStream(destinationFile.FullName, FileMode.CreateNew);
            }
            catch(IOException) { /* IGNORED */ }

            // For C:\c\report.txt this gives C:\c\report.<32 hex digits>.txt, a unique sibling in
            // the same folder.
            var tempFilePath = Path.ChangeExtension(destinationFile.FullName, Guid.NewGuid().ToString("N") + destinationFile.Extension);
            return new ReplaceFileOnCloseStream(new FileStream(tempFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None), new FileInfo(tempFilePath), destinationFile);
        }
    }
}
