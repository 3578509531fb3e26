using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xunit;

namespace CD.Storage.Tests
{
    /// <summary>
    /// Tests in the "blob server" collection run one after another. Each BlobServer replaces the
    /// static Account that the controller reads.
    /// </summary>
    [Collection("blob server")]
    public class BlobEndpointTests
    {
        /// <summary>
        /// Holds 1000 bytes that count 0 to 255 and wrap, so a slice taken at the wrong offset
        /// fails the comparison. For example, offset 300 holds 44.
        /// </summary>
        private static readonly byte[] Content = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();

        private static HttpRequestMessage Request(HttpMethod method, string url, byte[] body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null) request.Content = new ByteArrayContent(body);
            return request;
        }

        [Fact]
        public async Task BlobIsPutReadWithHeadGetAndRangeThenDeleted()
        {
            using (var root = new TempFolder())
            using (var server = new BlobServer(root.Path))
            using (var client = new HttpClient())
            {
                // "box" is the container BlobServer creates. The rest of the path is the blob name
                // inside it.
                var url = server.BaseAddress + "blobs/box/f.bin";

                var put = await client.SendAsync(Request(HttpMethod.Put, url, Content));
                Assert.Equal(HttpStatusCode.Created, put.StatusCode);
                var etag = put.Headers.ETag;
                Assert.NotNull(etag);

                var head = await client.SendAsync(Request(HttpMethod.Head, url));
                Assert.Equal(HttpStatusCode.OK, head.StatusCode);
                Assert.Equal(etag.Tag, head.Headers.ETag.Tag);

                var get = await client.GetAsync(url);
                Assert.Equal(HttpStatusCode.OK, get.StatusCode);
                Assert.Equal(Content, await get.Content.ReadAsByteArrayAsync());

                var ranged = Request(HttpMethod.Get, url);
                // Both ends are inclusive, so this asks for 100 bytes, offsets 100 through 199.
                ranged.Headers.Range = new RangeHeaderValue(100, 199);
                var part = await client.SendAsync(ranged);
                Assert.Equal(HttpStatusCode.PartialContent, part.StatusCode);
                Assert.Equal(Content.Skip(100).Take(100).ToArray(), await part.Content.ReadAsByteArrayAsync());
                Assert.Equal(199, part.Content.Headers.ContentRange.To);

                var openEnded = Request(HttpMethod.Get, url);
                // An open-ended range runs to the last byte. That gives 100 bytes, and
                // Content-Range ends at 999, which is length 1000 minus 1.
                openEnded.Headers.Range = new RangeHeaderValue(900, null);
                var tail = await client.SendAsync(openEnded);
                Assert.Equal(Content.Skip(900).ToArray(), await tail.Content.ReadAsByteArrayAsync());
                Assert.Equal(999, tail.Content.Headers.ContentRange.To);

                Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(Request(HttpMethod.Delete, url))).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(url)).StatusCode);
                // Deleting a blob that is already gone answers 404, not 200.
                Assert.Equal(HttpStatusCode.NotFound, (await client.SendAsync(Request(HttpMethod.Delete, url))).StatusCode);
            }
        }

        [Fact]
        public async Task ConditionsAndRangesThatFailAreAnswered()
        {
            using (var root = new TempFolder())
            using (var server = new BlobServer(root.Path))
            using (var client = new HttpClient())
            {
                var url = server.BaseAddress + "blobs/box/f.bin";
                var etag = (await client.SendAsync(Request(HttpMethod.Put, url, Content))).Headers.ETag;

                var ifNoneMatch = Request(HttpMethod.Get, url);
                ifNoneMatch.Headers.IfNoneMatch.Add(etag);
                Assert.Equal(HttpStatusCode.NotModified, (await client.SendAsync(ifNoneMatch)).StatusCode);

                var ifModifiedSince = Request(HttpMethod.Head, url);
                // The blob was last written before a time an hour ahead, so the HEAD answers 304.
                ifModifiedSince.Headers.IfModifiedSince = DateTimeOffset.UtcNow.AddHours(1);
                Assert.Equal(HttpStatusCode.NotModified, (await client.SendAsync(ifModifiedSince)).StatusCode);

                var ifMatch = Request(HttpMethod.Get, url);
                ifMatch.Headers.IfMatch.Add(etag);
                Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(ifMatch)).StatusCode);

                var staleWrite = Request(HttpMethod.Put, url, new byte[] { 1 });
                staleWrite.Headers.IfMatch.Add(new EntityTagHeaderValue("\"other\""));
                Assert.Equal(HttpStatusCode.PreconditionFailed, (await client.SendAsync(staleWrite)).StatusCode);

                var oldDelete = Request(HttpMethod.Delete, url);
                // The blob was written after the hour-old time, so the precondition fails with 412
                // and the blob stays. The last GET checks that it stayed.
                oldDelete.Headers.IfUnmodifiedSince = DateTimeOffset.UtcNow.AddHours(-1);
                Assert.Equal(HttpStatusCode.PreconditionFailed, (await client.SendAsync(oldDelete)).StatusCode);

                var suffix = Request(HttpMethod.Get, url);
                // A suffix range has no start byte. The server refuses it with 416, and the
                // exception filter puts the reason in Log.
                suffix.Headers.Range = new RangeHeaderValue(null, 100);
                var refused = await client.SendAsync(suffix);
                Assert.Equal(HttpStatusCode.RequestedRangeNotSatisfiable, refused.StatusCode);
                Assert.Contains("InvalidRange", await refused.Content.ReadAsStringAsync());
                Assert.Contains(server.Log, l => l.Contains("Range header value must contain range start byte!"));

                // None of the refused requests changed the stored bytes.
                Assert.Equal(Content, await client.GetByteArrayAsync(url));
            }
        }
    }
}
