using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;
using Eldatix.CD.Storage.Client.Extensions;
using Xunit;

namespace CD.Storage.Tests
{
    public class FileSystemProviderTests
    {
        [Fact]
        public async Task BlobsAreWrittenReplacedReadListedAndDeleted()
        {
            using (var root = new TempFolder())
            {
                var container = new CDStorageAccountFileSystem(root.Path).CreateBlobClient().GetContainerReference("box");
                Assert.True(await container.CreateIfNotExistsAsync());
                // The second call returns false because the container already exists.
                Assert.False(await container.CreateIfNotExistsAsync());

                await container.GetBlobReference("a/x.txt").WriteTextAsync("x");
                await container.GetBlobReference("b.txt").WriteTextAsync("old");
                // A second whole write goes through the temp file that replaces the blob on close.
                await container.GetBlobReference("b.txt").WriteTextAsync("new");
                await container.GetBlobReference("c.txt").WriteTextAsync("c");

                Assert.Equal("new", await container.GetBlobReference("b.txt").ReadTextAsync());
                // Only b.txt starts with "b" in the folder, so no temporary file is left beside
                // the replaced blob.
                Assert.Equal(new[] { "b.txt" }, Directory.GetFiles(Path.Combine(root.Path, "box")).Select(Path.GetFileName).Where(n => n.StartsWith("b")).ToArray());
                // The content type follows the .txt extension of the name.
                Assert.Equal("text/plain", container.GetBlobReference("c.txt").Properties.ContentType);

                Assert.True(await container.GetBlobReference("a/x.txt").DeleteIfExistsAsync());
                // Deleting the last blob in folder "a" also removes the emptied folder. The
                // container stays.
                Assert.False(Directory.Exists(Path.Combine(root.Path, "box", "a")));
                Assert.True(await container.ExistsAsync());
                // The listing is flat and ordered by name, and the deleted "a/x.txt" is not in it.
                Assert.Equal(new[] { "b.txt", "c.txt" }, (await container.ListBlobsAsync(default(System.Threading.CancellationToken))).Select(b => b.Name).ToArray());
            }
        }

        [Fact]
        public async Task ListingPagesResumeAfterTheContinuationToken()
        {
            using (var root = new TempFolder())
            {
                var container = new CDStorageAccountFileSystem(root.Path).CreateBlobClient().GetContainerReference("box");
                await container.CreateAsync();
                foreach (var name in new[] { "d/1.txt", "B.txt", "a.txt" })
                    await container.GetBlobReference(name).WriteTextAsync(name);

                var first = await container.ListBlobsSegmentedAsync(null, 2, true, null);
                // The order ignores case, so "a.txt" comes before "B.txt", and "d/1.txt" comes
                // last. Pages hold at most 2 blobs.
                Assert.Equal(new[] { "a.txt", "B.txt" }, first.Results.Select(b => b.Name).ToArray());
                // NextMarker is the last name of the page, and the next page starts after it.
                Assert.Equal("B.txt", first.ContinuationToken.NextMarker);

                var second = await container.ListBlobsSegmentedAsync(first.ContinuationToken, 2, true, null);
                Assert.Equal(new[] { "d/1.txt" }, second.Results.Select(b => b.Name).ToArray());
                // The last page has no continuation token.
                Assert.Null(second.ContinuationToken);

                // Not flat: only the blobs at the top of the container.
                var top = await container.ListBlobsSegmentedAsync(null, null, false, null);
                Assert.Equal(new[] { "a.txt", "B.txt" }, top.Results.Select(b => b.Name).ToArray());
            }
        }

        [Fact]
        public async Task UnmetAccessConditionsFailReadsAndWrites()
        {
            using (var root = new TempFolder())
            {
                var container = new CDStorageAccountFileSystem(root.Path).CreateBlobClient().GetContainerReference("box");
                await container.CreateAsync();
                var blob = container.GetBlobReference("f.txt");
                await blob.WriteTextAsync("v1");
                // The write sets ETag on the blob's Properties.
                var etag = blob.Properties.ETag;

                // If-None-Match with the current ETag fails a read with NotModified.
                var read = await Assert.ThrowsAsync<CDStorageException>(() => blob.ReadTextAsync(new CDAccessCondition { IfNoneMatchETag = etag }));
                Assert.Equal(HttpStatusCode.NotModified, read.HttpStatusCode);

                var write = await Assert.ThrowsAsync<CDStorageException>(() => blob.WriteTextAsync("v2", new CDAccessCondition { IfMatchETag = "other" }));
                Assert.Equal("ConditionNotMetForWrite", write.ErrorCode);

                // IfNoneMatchETag "*" allows creation only, so an existing blob gives Conflict.
                var createOnly = await Assert.ThrowsAsync<CDStorageException>(() => blob.WriteTextAsync("v2", new CDAccessCondition { IfNoneMatchETag = "*" }));
                Assert.Equal(HttpStatusCode.Conflict, createOnly.HttpStatusCode);

                Assert.Equal("v1", await blob.ReadTextAsync(new CDAccessCondition { IfMatchETag = etag }));

                // A rewrite within the same second still makes the earlier ETag stale.
                await blob.WriteTextAsync("v2");
                var stale = await Assert.ThrowsAsync<CDStorageException>(() => blob.WriteTextAsync("v3", new CDAccessCondition { IfMatchETag = etag }));
                Assert.Equal("ConditionNotMetForWrite", stale.ErrorCode);

                var missing = await Assert.ThrowsAsync<CDStorageException>(() => container.GetBlobReference("none.txt").ReadTextAsync());
                Assert.Equal("BlobNotFound", missing.ErrorCode);
                // CreateAsync throws when the container already exists, unlike
                // CreateIfNotExistsAsync.
                await Assert.ThrowsAsync<CDStorageException>(() => container.CreateAsync());
            }
        }
    }
}
