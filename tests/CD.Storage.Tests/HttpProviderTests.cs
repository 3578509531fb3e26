using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Storage;
using Xunit;

namespace CD.Storage.Tests
{
    [Collection("blob server")]
    public class HttpProviderTests
    {
        /// <summary>
        /// Runs on a pool thread, as the program's callers do: the write stream's Close waits for
        /// the response, so it must not block a synchronization context the request needs. Every call
        /// is cancelled after 30 seconds, so a hang fails instead of blocking the run.
        /// </summary>
        [Fact]
        public Task BlobIsWrittenAndReadThroughTheBlobEndpoints() => Task.Run(async () =>
        {
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            using (var root = new TempFolder())
            using (var server = new BlobServer(root.Path))
            {
                var container = new CDStorageAccountHttp(server.BaseAddress + "blobs").CreateBlobClient().GetContainerReference("box");
                var blob = container.GetBlobReference("h.txt");
                Assert.False(await blob.ExistsAsync(timeout.Token));

                await blob.WriteTextAsync("over http", cancellationToken: timeout.Token);

                Assert.True(await blob.ExistsAsync(timeout.Token));
                Assert.Equal("over http", await blob.ReadTextAsync(cancellationToken: timeout.Token));
                Assert.Equal("over http", System.IO.File.ReadAllText(System.IO.Path.Combine(root.Path, "box", "h.txt")));

                // The server refuses a create-only write of an existing blob; the stream reports it on close.
                var refused = await Assert.ThrowsAsync<CDStorageException>(() => blob.WriteTextAsync("again", new CDAccessCondition { IfNoneMatchETag = "*" }, timeout.Token));
                Assert.Equal(HttpStatusCode.PreconditionFailed, refused.HttpStatusCode);
                Assert.Equal("over http", await blob.ReadTextAsync(cancellationToken: timeout.Token));

                // The wildcard matches any existing blob, in the server's check and in its file-system store.
                await blob.WriteTextAsync("matched", new CDAccessCondition { IfMatchETag = "*" }, timeout.Token);
                Assert.Equal("matched", await blob.ReadTextAsync(cancellationToken: timeout.Token));

                Assert.True(await blob.DeleteIfExistsAsync(cancellationToken: timeout.Token));
                Assert.False(await blob.DeleteIfExistsAsync(cancellationToken: timeout.Token));
            }
        });

        /// <summary>
        /// The HEAD answer has no body; the attributes come from its headers.
        /// </summary>
        [Fact]
        public Task FetchAttributesFillsThePropertiesFromTheHeadResponse() => Task.Run(async () =>
        {
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            using (var root = new TempFolder())
            using (var server = new BlobServer(root.Path))
            {
                var blob = new CDStorageAccountHttp(server.BaseAddress + "blobs").CreateBlobClient().GetContainerReference("box").GetBlobReference("a.txt");
                await blob.WriteTextAsync("attributes", cancellationToken: timeout.Token);

                await blob.FetchAttributesAsync(cancellationToken: timeout.Token);

                var stored = BlobServer.Account.CreateBlobClient().GetContainerReference("box").GetBlobReference("a.txt").Properties;
                Assert.Equal("\"" + stored.ETag + "\"", blob.Properties.ETag);
                Assert.Equal("text/plain", blob.Properties.ContentType);
                Assert.NotNull(blob.Properties.LastModified);
            }
        });

        /// <summary>
        /// Through one account (one message handler), as the storage client does before each call: the container is
        /// created the first time and reported as existing afterwards.
        /// </summary>
        [Fact]
        public async Task ContainerIsCreatedOnceAndThenReportedAsExisting()
        {
            var container = new CDStorageAccountHttp("http://127.0.0.1/blobs", new ContainerService()).CreateBlobClient().GetContainerReference("box");

            Assert.True(await container.CreateIfNotExistsAsync());
            Assert.False(await container.CreateIfNotExistsAsync());
        }

        /// <summary>
        /// Answers a container create as the storage service does (201, then 409 once it exists); like HttpClientHandler,
        /// it refuses requests once disposed.
        /// </summary>
        private sealed class ContainerService : HttpMessageHandler
        {
            private bool _exists;
            private bool _disposed;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(ContainerService));
                }

                var status = _exists ? HttpStatusCode.Conflict : HttpStatusCode.Created;
                _exists = true;
                return Task.FromResult(new HttpResponseMessage(status));
            }

            protected override void Dispose(bool disposing)
            {
                _disposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
