using System;

namespace Eldatix.CD.Storage.Blob
{
    public interface ICDBlobProperties
    {
        string CacheControl { get; }
        string ContentDisposition { get; }
        string ContentEncoding { get; }
        string ContentLanguage { get; }
        string ContentType { get; }
        string ETag { get; }
        DateTimeOffset? LastModified { get; }
        long ContentLength { get; }
    }
}
