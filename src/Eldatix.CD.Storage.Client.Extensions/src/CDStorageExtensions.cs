namespace Eldatix.CD.Storage.Client.Extensions
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http.Headers;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Blob;

    using Newtonsoft.Json;

    public static class CDStorageExtensions
    {
        /// <summary>
        /// Greedy leading ".*" makes this keep the last quoted section, e.g. W/"abc" becomes abc;
        /// input without a quote pair does not match and is returned unchanged.
        /// </summary>
        private static readonly Regex UnquoteRegex = new Regex(
            @"(?x) 
            .* 
            ""
            ([^""]*)
            ""
            .*
        ");

        /// <summary>
        /// Shared by every overload that takes no serializer, so changing its settings changes all
        /// of them.
        /// </summary>
        public static readonly JsonSerializer Serializer = JsonSerializer.Create();

        /// <summary>
        /// Check whether the provided CDAccessCondition is satisfied for the blob.
        /// </summary>
        /// <param name="blob">The Blob.</param>
        /// <param name="accessConditions">CDAccessCondition to check.</param>
        /// <param name="cancellationToken">The CancellationToken used to cancel the request.</param>
        /// <returns><c>True</c> if conditions are satisfied, <c>false</c> otherwise.</returns>
        public static async Task<bool> CheckPreconditionsAsync(this ICDBlob blob, CDAccessCondition accessConditions, CancellationToken cancellationToken = default(CancellationToken))
        {
            // No preconditions to check
            if (accessConditions == null)
            {
                return true;
            }

            // Check for IfModifiedSince
            if (accessConditions.IfModifiedSinceTime != null)
            {
                // An unknown last-modified time skips this condition rather than failing it.
                if (blob.Properties.LastModified != null)
                {
                    // Equal times fail here: the blob must have changed strictly after the given
                    // time.
                    if (accessConditions.IfModifiedSinceTime >= blob.Properties.LastModified.Value)
                    {
                        return false;
                    }
                }
            }

            // Check for IfNotModifiedSince
            if (accessConditions.IfNotModifiedSinceTime != null)
            {
                if (blob.Properties.LastModified != null)
                {
                    // Equal times pass here: only a change strictly after the given time fails.
                    if (accessConditions.IfNotModifiedSinceTime.Value < blob.Properties.LastModified.Value)
                    {
                        return false;
                    }
                }
            }

            // Check for IfMatch, IfNoneMatch
            // As the etag format should be platform agnostic, we'll remove all forms of quotes before doing comparisons.
            string blobEtag = Unquote(blob.Properties.ETag);

            // IfMatch
            string ifMatchETag = Unquote(accessConditions.IfMatchETag);
            // An empty tag counts as no condition; "*" matches any existing blob, and any other
            // set tag against a blob with no ETag never matches and fails.
            if (!string.IsNullOrEmpty(ifMatchETag))
            {
                if (ifMatchETag == "*")
                {
                    if (!await blob.ExistsAsync(cancellationToken))
                    {
                        return false;
                    }
                }
                else if (ifMatchETag != blobEtag)
                {
                    return false;
                }
            }

            // IfNoneMatch
            string ifNoneMatchETag = Unquote(accessConditions.IfNoneMatchETag);
            if (!string.IsNullOrEmpty(ifNoneMatchETag))
            {
                // "*" fails whenever the blob exists, whatever its ETag.
                if (ifNoneMatchETag == "*")
                {
                    if (await blob.ExistsAsync(cancellationToken))
                    {
                        return false;
                    }
                }
                else
                {
                    if (ifNoneMatchETag == blobEtag)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Extracts CDAccessCondition from Request Headers.
        /// </summary>
        /// <param name="requestHeaders">Request headers</param>
        /// <returns>CDAccessCondition object</returns>
        public static CDAccessCondition GetAccessConditions(this HttpRequestHeaders requestHeaders)
        {
            // Only the first If-Match and If-None-Match values are kept; any further tags are
            // ignored.
            var condition = CDAccessCondition.GenerateEmptyCondition();
            condition.IfModifiedSinceTime = requestHeaders.IfModifiedSince;
            condition.IfNotModifiedSinceTime = requestHeaders.IfUnmodifiedSince;
            // EntityTagHeaderValue.Tag holds the quoted value without any W/ prefix, so weak and
            // strong tags compare equal after unquoting.
            condition.IfMatchETag = Unquote(requestHeaders.IfMatch?.FirstOrDefault()?.Tag);
            condition.IfNoneMatchETag = Unquote(requestHeaders.IfNoneMatch?.FirstOrDefault()?.Tag);
            return condition;
        }

        /// <summary>
        /// Unquote the supplied tag
        /// </summary>
        /// <param name="tag">Tag name</param>
        /// <returns>Unquoted tag</returns>
        private static string Unquote(string tag)
        {
            return tag == null ? null : UnquoteRegex.Replace(tag, "$1");
        }

        /// <summary>
        /// Normalizes a blob name, as these are allowed to contain characters that server DevOps links, etc. can't (e.g. "\").
        /// </summary>
        /// <param name="blobName">The blob name.</param>
        /// <returns></returns>
        public static string NormalizeBlobName(string blobName)
        {
            // Escapes every reserved character, e.g. "a\b" becomes "a%5Cb"; a null name throws.
            return System.Uri.EscapeDataString(blobName);
        }

        /// <summary>
        /// Lists the containers in this client.
        /// </summary>
        /// <param name="blobClient">The blob client.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="prefix">An optional prefix; it is not applied to the listing.</param>
        /// <param name="maxResults">Maximum results per segment. A <c>null</c> value indicates there is no limit.</param>
        /// <returns>The containers in this client.</returns>
        public static async Task<List<ICDBlobContainer>> ListContainersAsync(this ICDBlobClient blobClient, CancellationToken cancellationToken, string prefix = null, int? maxResults = null)
        {
            var result = new List<ICDBlobContainer>();

            // A null token asks for the first segment; the loop ends when the service returns no
            // further token, so maxResults limits each segment, not the total.
            CDStorageContinuationToken token = null;
            do
            {
                CDResultSegment<ICDBlobContainer> containerSegment = await blobClient.ListContainersSegmentedAsync(token, maxResults, cancellationToken);
                result.AddRange(containerSegment.Results);
                token = containerSegment.ContinuationToken;
            } while (token != null);

            return result;
        }

        /// <summary>
        /// Lists the blobs in this container.
        /// </summary>
        /// <param name="blobContainer">The blob container.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="prefix">An optional prefix to filter results with.</param>
        /// <param name="maxResults">Maximum results per segment. A <c>null</c> value indicates there is no limit.</param>
        /// <returns>The blobs in this container.</returns>
        public static async Task<List<ICDBlob>> ListBlobsAsync(this ICDBlobContainer blobContainer, CancellationToken cancellationToken, string prefix = null, int? maxResults = null)
        {
            var blobs = new List<ICDBlob>();

            CDStorageContinuationToken token = null;
            do
            {
                CDResultSegment<ICDBlob> blobSegment = await blobContainer.ListBlobsSegmentedAsync(token, maxResults, false, prefix, cancellationToken);
                foreach (ICDBlob blob in blobSegment.Results)
                {
                    blobs.Add(blob);
                }

                token = blobSegment.ContinuationToken;
            } while (token != null);

            return blobs;
        }

        /// <summary>
        /// Uses the default JsonSerializer to deserialize the blob's content to T.
        /// </summary>
        /// <typeparam name="T">The type to deserialize to.</typeparam>
        /// <param name="blob">The blob to deserialize.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Null if the blob does not exist, otherwise the value from the blob</returns>
        public static async Task<T> DeserializeFromJsonStreamAsync<T>(this ICDBlob blob, CancellationToken cancellationToken)
        {
            return await blob.DeserializeFromJsonStreamAsync<T>(Serializer, cancellationToken);
        }

        /// <summary>
        /// Uses the supplied JsonSerializer to deserialize the blob's content to T.
        /// </summary>
        /// <typeparam name="T">The type to deserialize to.</typeparam>
        /// <param name="blob">The blob to deserialize.</param>
        /// <param name="serializer">The serializer to use</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Null if the blob does not exist, otherwise the value from the blob</returns>
        public static async Task<T> DeserializeFromJsonStreamAsync<T>(this ICDBlob blob, JsonSerializer serializer, CancellationToken cancellationToken)
        {
            // A missing blob gives default(T), which is zero rather than null for value types.
            if (!await blob.ExistsAsync(cancellationToken))
            {
                return default(T);
            }

            // Disposing the reader also closes the underlying blob stream.
            using (Stream s = await blob.OpenReadAsync(null, cancellationToken))
            using (var reader = new JsonTextReader(new StreamReader(s)))
            {
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// Uses the default JsonSerializer to serialize the supplied object to the blob
        /// </summary>
        /// <typeparam name="T">The type of the object</typeparam>
        /// <param name="blob">The blob to serialize to</param>
        /// <param name="obj">The object to serialize</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public static async Task SerializeToJsonStreamAsync<T>(this ICDBlob blob, T obj, CancellationToken cancellationToken)
        {
            await blob.SerializeToJsonStreamAsync(obj, Serializer, cancellationToken);
        }

        /// <summary>
        /// Uses the supplied JsonSerializer to serialize the supplied object to the blob
        /// </summary>
        /// <typeparam name="T">The type of the object</typeparam>
        /// <param name="blob">The blob to serialize to</param>
        /// <param name="obj">The object to serialize</param>
        /// <param name="serializer">The serializer to use</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public static async Task SerializeToJsonStreamAsync<T>(this ICDBlob blob, T obj, JsonSerializer serializer, CancellationToken cancellationToken)
        {
            // The JSON is only flushed into the blob stream when the writer is disposed at the end
            // of this block.
            using (Stream s = await blob.OpenWriteAsync(true, null, cancellationToken))
            using (var writer = new JsonTextWriter(new StreamWriter(s)))
            {
                serializer.Serialize(writer, obj);
            }
        }

        /// <summary>
        /// Uses the default JsonSerializer to deserialize all blobs under the supplied container to T.
        /// </summary>
        /// <typeparam name="T">The type to deserialize to.</typeparam>
        /// <param name="blobContainer">The container with the blobs to deserialize.</param>
        /// <param name="prefix">The prefix to use for listing blobs</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The deserialized blobs</returns>
        public static async Task<List<T>> DeserializeBlobsAsync<T>(this ICDBlobContainer blobContainer, string prefix, CancellationToken cancellationToken)
        {
            return await blobContainer.DeserializeBlobsAsync<T>(prefix, Serializer, cancellationToken);
        }

        /// <summary>
        /// Uses the supplied JsonSerializer to deserialize all blobs under the supplied container to T.
        /// </summary>
        /// <typeparam name="T">The type to deserialize to.</typeparam>
        /// <param name="serializer">The serializer to use</param>
        /// <param name="blobContainer">The container with the blobs to deserialize.</param>
        /// <param name="prefix">The prefix to use for listing blobs</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The deserialized blobs</returns>
        public static async Task<List<T>> DeserializeBlobsAsync<T>(this ICDBlobContainer blobContainer, string prefix, JsonSerializer serializer, CancellationToken cancellationToken)
        {
            // The listing is awaited; the reads below then block the calling thread until every
            // blob has been read.
            List<ICDBlob> blobs = await blobContainer.ListBlobsAsync(cancellationToken, prefix);

            // The result order does not follow the listing order, because items are pushed in
            // whatever order the parallel reads finish.
            var metadata = new ConcurrentStack<T>();
            Parallel.ForEach(blobs, (blob) =>
            {
                // A blob removed after listing yields default(T) in the result; a failed read
                // surfaces wrapped in an AggregateException.
                T md = blob.DeserializeFromJsonStreamAsync<T>(cancellationToken).Result;
                metadata.Push(md);
            });
            return metadata.ToList();
        }
    }
}
