/*
 * Treats one directory as a blob container. Files anywhere beneath it are its blobs, and a blob
 * name is the file's path relative to the directory, with '/' as the separator. Create and delete
 * operations first check existence through a refreshed DirectoryInfo, then act on the directory.
 * Any file-system exception is wrapped as a storage exception. Listing sorts blob names
 * case-insensitively, then applies the prefix filter and the continuation marker. It cuts out one
 * page and hands back a marker only when more entries remain.
 */
namespace Eldatix.CD.Storage.Blob
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class CDBlobContainerFileSystem : ICDBlobContainer
    {
        private readonly DirectoryInfo _directory;

        /// <summary>
        /// Sorting, prefix matching and marker comparison all use this same case-insensitive
        /// ordinal rule. That is what keeps the marker-based paging consistent with the sort order.
        /// </summary>
        private static readonly StringComparer FileNameComparer = StringComparer.OrdinalIgnoreCase;
        private static readonly StringComparison FileNameComparison = StringComparison.OrdinalIgnoreCase;
        /// <summary>
        /// This is the page-size ceiling. Larger requested page sizes are reduced to this value.
        /// </summary>
        private const int MaxResults = 2000;

        internal CDBlobContainerFileSystem(DirectoryInfo directory)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));

            _directory = directory;
        }

        public string Name => _directory.Name;

        public Task CreateAsync(CDBlobContainerPublicAccessType accessType, CancellationToken cancellationToken)
        {
            if (Exists)
            {
                throw CDStorageExceptions.ContainerAlreadyExists(Name);
            }

            try
            {
                _directory.Create();
                return Task.CompletedTask;
            }
            catch(Exception x) { throw CDStorageExceptions.Wrap(x); }
        }

        public Task<bool> CreateIfNotExistsAsync(CDBlobContainerPublicAccessType accessType, CancellationToken cancellationToken)
        {
            if (Exists)
            {
                // An existing container yields false and leaves the directory untouched.
                return BooleanTask.False;
            }

            try
            {
                _directory.Create();
                return BooleanTask.True;
            }
            catch (Exception x) { throw CDStorageExceptions.Wrap(x); }
        }

        public Task DeleteAsync(CancellationToken cancellationToken)
        {
            if (!Exists)
            {
                throw CDStorageExceptions.ContainerNotFound(Name);
            }

            try
            {
                // A recursive delete removes every blob file and subfolder in the container.
                _directory.Delete(recursive: true);
                return Task.CompletedTask;
            }
            catch (Exception x) { throw CDStorageExceptions.Wrap(x); }
        }

        public Task<bool> DeleteIfExistsAsync(CancellationToken cancellationToken)
        {
            if (!Exists)
            {
                return BooleanTask.False;
            }

            try
            {
                _directory.Delete(recursive: true);
                return BooleanTask.True;
            }
            catch (Exception x) { throw CDStorageExceptions.Wrap(x); }
        }

        private bool Exists
        {
            get
            {
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed to see directories
                    // created or deleted since the object was built.
                    _directory.Refresh();
                    return _directory.Exists;
                }
                catch (Exception x) { throw CDStorageExceptions.Wrap(x); }
            }
        }

        public Task<bool> ExistsAsync(CancellationToken cancellationToken)
        {
            if (!Exists)
            {
                return BooleanTask.False;
            }

            return BooleanTask.True;
        }

        public ICDBlob GetBlobReference(string blobName)
        {
            if (blobName == null) throw new ArgumentNullException(nameof(blobName));

            CDStorageNameValidator.ValidateBlobName(blobName);
            // Slashes become path separators, so 'a/b.txt' maps to the file b.txt inside subfolder a.
            return new CDBlobFileSystem(new FileInfo(Path.Combine(_directory.FullName, blobName.Replace('/', Path.DirectorySeparatorChar))), blobName);
        }

        public Task<CDResultSegment<ICDBlob>> ListBlobsSegmentedAsync(
            CDStorageContinuationToken continuationToken,
            int? maxResults,
            bool flat,
            string prefix,
            CancellationToken cancellationToken)
        {
            // A null page size becomes 2000, and 5000 is clamped to 2000, while 10 stays 10. A
            // value of zero or less reaches TakeToArray, which throws, and the throw surfaces here
            // as a CDStorageException.
            maxResults = Math.Min(MaxResults, maxResults ?? MaxResults);
            try
            {
                _directory.Refresh();
                // A flat listing walks every subfolder. Otherwise only files sitting directly in
                // the container directory are listed, so a blob named 'a/b.txt' is left out.
                var result = _directory.EnumerateFiles("*.*", flat ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                                       .OrderBy(GetBlobName, FileNameComparer)
                                       .AsEnumerable();

                // Prefix matching is case-insensitive and is applied to the '/'-separated blob
                // name, not to the file-system path.
                result = string.IsNullOrEmpty(prefix) ? result : result.Where(f => GetBlobName(f).StartsWith(prefix, FileNameComparison));
                if (continuationToken != null)
                {
                    // The marker holds the last name of the previous page, so skipping every name
                    // less than or equal to it resumes at the first unseen blob. This relies on
                    // the list being sorted with the same comparer.
                    result = result.SkipWhile(IsNotAfterContinuationToken(continuationToken));
                }

                bool moreResults;
                CDStorageContinuationToken resultContinuationToken = null;
                // A marker is created only when TakeToArray saw at least one entry beyond the
                // page.
                var resultResults = result.TakeToArray(maxResults.Value, out moreResults);
                if (moreResults) resultContinuationToken = new CDStorageContinuationToken(GetBlobName(resultResults.Last()));

                return Task.FromResult(
                    new CDResultSegment<ICDBlob>(
                        resultResults.Select(fi => new CDBlobFileSystem(fi, GetBlobName(fi)), cancellationToken),
                        resultContinuationToken
                    )
                );
            }
            catch (Exception x) { throw new CDStorageException(x); }
        }

        /// <summary>
        /// Strips the container path plus one separator and turns separators into '/'. For example,
        /// container C:\r\c1 and file C:\r\c1\a\b.txt give 'a/b.txt', which is the inverse of
        /// GetBlobReference.
        /// </summary>
        private string GetBlobName(FileInfo blob) => blob.FullName.Remove(0, _directory.FullName.Length + 1).Replace(Path.DirectorySeparatorChar, '/');

        private Func<FileInfo, bool> IsNotAfterContinuationToken(CDStorageContinuationToken token)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            return fi => FileNameComparer.Compare(GetBlobName(fi), token.NextMarker) <= 0;
        }
    }
}
