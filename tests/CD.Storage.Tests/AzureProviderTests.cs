using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;
using TestSupport;
using Xunit;

namespace CD.Storage.Tests
{
    public class AzureProviderTests
    {
        [Fact]
        public Task AppendBlobsAreWrittenListedReadAndDeletedInAzurite() => Task.Run(async () =>
        {
            using (var azurite = new Azurite())
            {
                var container = new CDStorageAccountAzure(azurite.ConnectionString).CreateBlobClient().GetContainerReference("box");
                // The container is new, so CreateIfNotExistsAsync reports that it created it.
                Assert.True(await container.CreateIfNotExistsAsync());

                var blob = container.GetBlobReference("a/m.json");
                // Blob references from this client are append blobs.
                Assert.Equal(CDBlobType.AppendBlob, blob.BlobType);
                await blob.WriteTextAsync("{\"v\":1}");

                // With prefix "a/" the blob comes back under its full name. All results fit in one
                // segment, so there is no continuation token.
                var listed = await container.ListBlobsSegmentedAsync(null, null, true, "a/");
                Assert.Equal(new[] { "a/m.json" }, listed.Results.Select(b => b.Name).ToArray());
                Assert.Null(listed.ContinuationToken);

                Assert.Equal("{\"v\":1}", await blob.ReadTextAsync());
                await blob.FetchAttributesAsync();
                // {"v":1} is 7 ASCII characters, so 7 bytes.
                Assert.Equal(7, blob.Properties.ContentLength);

                // An If-Match ETag that does not match surfaces as a CDStorageException carrying
                // 412.
                var unmet = await Assert.ThrowsAsync<CDStorageException>(() => blob.ReadTextAsync(new CDAccessCondition { IfMatchETag = "\"0x0\"" }));
                Assert.Equal(HttpStatusCode.PreconditionFailed, unmet.HttpStatusCode);

                Assert.True(await blob.DeleteIfExistsAsync());
                Assert.False(await blob.ExistsAsync());
                // Only DeleteIfExistsAsync tolerates a missing blob. DeleteAsync reports 404.
                var missing = await Assert.ThrowsAsync<CDStorageException>(() => blob.DeleteAsync());
                Assert.Equal(HttpStatusCode.NotFound, missing.HttpStatusCode);
            }
        });
    }
}
