using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage.Blob
{
    public interface ICDBlob
    {
        string Name { get; }

        CDBlobType BlobType { get; }

        ICDBlobProperties Properties { get; }

        Task FetchAttributesAsync(CDAccessCondition accessCondition = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Unlike the other calls, this takes no access condition.
        /// </summary>
        Task<bool> ExistsAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task DeleteAsync(CDAccessCondition accessCondition = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This returns whether a blob was deleted, where DeleteAsync returns nothing.
        /// </summary>
        Task<bool> DeleteIfExistsAsync(CDAccessCondition accessCondition = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The access condition is optional; null places no condition on the read.
        /// </summary>
        Task<Stream> OpenReadAsync(CDAccessCondition accessCondition = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// With createNew the stream writes the whole content; otherwise it appends to the existing
        /// blob.
        /// </summary>
        Task<Stream> OpenWriteAsync(bool createNew = true, CDAccessCondition accessCondition = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
