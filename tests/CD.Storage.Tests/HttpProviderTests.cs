using System;
using System.Net;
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

                Assert.True(await blob.DeleteIfExistsAsync(cancellationToken: timeout.Token));
                Assert.False(await blob.DeleteIfExistsAsync(cancellationToken: timeout.Token));
            }
        });
    }
}
