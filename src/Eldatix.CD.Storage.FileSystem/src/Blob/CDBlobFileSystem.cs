/*
 * Treats one file as a block blob addressed by its '/'-separated name. Every operation refreshes
 * the cached FileInfo before deciding anything. Access conditions are checked against the file's
 * last-write time and the ETag computed by CDBlobPropertiesFileSystem. Deleting a blob, or a
 * failed open for writing, also removes the subfolders it leaves empty, climbing no higher than
 * the blob name's nesting allows. New content is written through ReplaceFileOnCloseStream, while
 * non-new writes append to the existing file.
 */
namespace Eldatix.CD.Storage.Blob
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class CDBlobFileSystem : ICDBlob
    {
        private readonly FileInfo _blob;
        private readonly string _name;

        internal CDBlobFileSystem(FileInfo blob, string name)
        {
            if (blob == null) throw new ArgumentNullException(nameof(blob));

            _blob = blob;
            _name = name;
            _blob.Refresh();
        }

        public string Name => _name;
        public CDBlobType BlobType => CDBlobType.BlockBlob;
        /// <summary>
        /// Each read builds a new properties object over the same FileInfo, and that object
        /// refreshes the file state itself.
        /// </summary>
        public ICDBlobProperties Properties => new CDBlobPropertiesFileSystem(_blob);

        public Task FetchAttributesAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public Task<bool> ExistsAsync(CancellationToken cancellationToken)
        {
            try
            {
                _blob.Refresh();
                return Task.FromResult(_blob.Exists);
            }
            catch(Exception x) { throw CDStorageExceptions.Wrap(x);}
        }

        public Task DeleteAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            try
            {
                _blob.Refresh();
                // Existence is checked before the access condition, so a missing blob reports
                // not-found even when a condition was given.
                if (!_blob.Exists)
                {
                    throw CDStorageExceptions.BlobNotFound(_blob.FullName);
                }

                if(!CheckPreconditions(accessCondition))
                {
                    throw CDStorageExceptions.ConditionNotMetWrite();
                }

                _blob.Delete();

                DeleteEmptyAncestorDirectories(_blob.Directory, GetNestLevel());

                return Task.CompletedTask;
            }
            catch (Exception x) { throw CDStorageExceptions.Wrap(x); }
        }

        public Task<bool> DeleteIfExistsAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            try
            {
                _blob.Refresh();
                // Here the condition is checked first. For example, IfMatchETag "*" on a missing
                // blob fails the check and throws instead of returning false.
                if (!CheckPreconditions(accessCondition))
                {
                    throw CDStorageExceptions.ConditionNotMetWrite();
                }

                if (_blob.Exists)
                {
                    _blob.Delete();

                    DeleteEmptyAncestorDirectories(_blob.Directory, GetNestLevel());

                    return BooleanTask.True;
                }

                return BooleanTask.False;
            }
            catch(Exception x) { throw CDStorageExceptions.Wrap(x); }
        }

        public Task<Stream> OpenReadAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            try
            {
                _blob.Refresh();
                if (!_blob.Exists)
                {
                    throw CDStorageExceptions.BlobNotFound(_blob.FullName);
                }

                if (!CheckPreconditions(accessCondition))
                {
                    throw CDStorageExceptions.ConditionNotMetRead();
                }

                // Other handles may keep reading the file, or delete it, while this stream is
                // open.
                return Task.FromResult((Stream)_blob.Open(FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete));
            }
            catch (Exception x) { throw CDStorageExceptions.Wrap(x); }
        }

        public Task<Stream> OpenWriteAsync(bool createNew, CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            try
            {
                _blob.Refresh();
                if (!CheckPreconditions(accessCondition))
                {
                    throw CDStorageExceptions.ConditionNotMetWrite();
                }

                if (createNew)
                {
                    // The write goes to the file directly, or through a temporary file that
                    // replaces the old content on Close.
                    return Task.FromResult(ReplaceFileOnCloseStream.Create(_blob));
                }

                return Task.FromResult(OpenForAppend());
            }
            catch (Exception x)
            {
                // ReplaceFileOnCloseStream.Create makes the blob's folder chain before opening. If
                // opening fails, the empty folders it created are removed here.
                DeleteEmptyAncestorDirectories(_blob.Directory, GetNestLevel());
                throw CDStorageExceptions.Wrap(x);
            }
        }

        private bool CheckPreconditions(CDAccessCondition accessCondition)
        {
            if (accessCondition == null) return true;
            // The write fails when the file was not modified after the given time. For example,
            // IfModifiedSince 10:00 against a file written at 09:59 returns false.
            if(accessCondition.IfModifiedSinceTime >= _blob.LastWriteTimeUtc) return false;
            if (accessCondition.IfNotModifiedSinceTime < _blob.LastWriteTimeUtc) return false;
            // "*" requires the blob to exist. Any other value must equal the current computed
            // ETag.
            if (!string.IsNullOrEmpty(accessCondition.IfMatchETag) && (accessCondition.IfMatchETag == "*" ? !_blob.Exists : accessCondition.IfMatchETag != Properties.ETag)) return false;
            if (!string.IsNullOrEmpty(accessCondition.IfNoneMatchETag))
            {
                if (accessCondition.IfNoneMatchETag == "*")
                {
                    // "*" here means the write is allowed only when no file exists yet.
                    if (_blob.Exists) return false;
                }
                else if (accessCondition.IfNoneMatchETag == Properties.ETag) return false;
            }

            return true;
        }

        private Stream OpenForAppend()
        {
            if (!_blob.Exists)
            {
                throw CDStorageExceptions.BlobNotFound(_name);
            }

            // FileShare.None keeps the file exclusive while it is being appended to.
            return new FileStream(_blob.FullName, FileMode.Append, FileAccess.Write, FileShare.None);
        }

        private void DeleteEmptyAncestorDirectories(DirectoryInfo directory, int level)
        {
            try
            {
                // The level counts the folders between the file and the container, so climbing
                // stops before the container directory itself.
                if (level == 0) return;

                // A folder is deleted only when it holds no files and no subfolders. The walk
                // still goes upward, where a parent that still contains it stays as well.
                if (!directory.EnumerateDirectories().Any() && !directory.EnumerateFiles().Any())
                {
                    directory.Delete();
                }

                if (directory.Parent != null)
                {
                    // The prefix decrement passes the reduced level. For 'a/b/c.txt' the level is
                    // 2, so b and then a are tried, and the walk ends at the container.
                    DeleteEmptyAncestorDirectories(directory.Parent, --level);
                }
            }
            catch(DirectoryNotFoundException) { }
            catch(IOException) { }
        }

        /// <summary>
        /// A name with n segments gives n-1. Empty segments are dropped, so 'a//b.txt' counts as 1.
        /// </summary>
        private int GetNestLevel() => _name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length - 1;
    }
}
