using System.Net;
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
        /// the response, so it must not block a synchronization context the request needs.
        /// </summary>
        [Fact]
        public Task BlobIsWrittenAndReadThroughTheBlobEndpoints() => Task.Run(async () =>
        {
            using (var root = new TempFolder())
            using (var server = new BlobServer(root.Path))
            {
                var container = new CDStorageAccountHttp(server.BaseAddress + "blobs").CreateBlobClient().GetContainerReference("box");
                var blob = container.GetBlobReference("h.txt");
                Assert.False(await blob.ExistsAsync());

                await blob.WriteTextAsync("over http");

                Assert.True(await blob.ExistsAsync());
                Assert.Equal("over http", await blob.ReadTextAsync());
                Assert.Equal("over http", System.IO.File.ReadAllText(System.IO.Path.Combine(root.Path, "box", "h.txt")));

                // The server refuses a create-only write of an existing blob; the stream reports it on close.
                var refused = await Assert.ThrowsAsync<CDStorageException>(() => blob.WriteTextAsync("again", new CDAccessCondition { IfNoneMatchETag = "*" }));
                Assert.Equal(HttpStatusCode.PreconditionFailed, refused.HttpStatusCode);
                Assert.Equal("over http", await blob.ReadTextAsync());
            }
        });
    }
}
