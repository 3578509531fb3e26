using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Newtonsoft.Json;
using Xunit;

namespace Synchronization.Tests
{
    /// <summary>
    /// The terminal's pick list, matching item and policy downloads, each run as its workflow
    /// joins its commands, against the synchronization API's answers.
    /// </summary>
    public partial class ShopFloorSynchronizationTests
    {
        private static readonly DateTimeOffset DownloadFrom = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero);

        private static HttpResponseMessage JsonAnswer(object value) =>
            new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json") };

        private static SynchronizationClient DownloadServer(string prepare, object prepared, byte[] package) => new SynchronizationClient((uri, content) =>
            uri.StartsWith("Synchronization/" + prepare + "/") ? JsonAnswer(prepared)
            : uri == DownloadAddress ? Ok(package)
            : new HttpResponseMessage(uri == "Synchronization/Delete/?synchronizationId=sync-1" ? HttpStatusCode.OK : HttpStatusCode.NotFound));

        [Fact]
        public void DownloadedPickListsAreStoredWithTheirRelationsAndTheServerCopyDeleted()
        {
            var stamp = DownloadFrom.AddHours(1);
            var lists = new List<PickList> { new PickList { Id = "pl1", InternalId = 1, Version = 2, LastModified = stamp, Name = "Shift A" } };
            var items = new List<PickListItemRelation> { new PickListItemRelation { Id = "r1", InternalId = 11, Version = 1, LastModified = stamp, PickListId = "pl1", PickListInternalId = 1, ItemId = "i1", QuantityForPick = 4 } };
            var stream = new MemoryStream();
            Context<PickListsSynchronizationDataTransferContext>(lists, items).Serialize(DataTransferFilter.Empty, stream, null, leaveOpen: true);
            var client = DownloadServer("PreparePickLists", new { BlobId = "sync-1" }, stream.ToArray());
            var database = new Database();
            // A stored list changed later on the terminal is kept (pick lists take only newer ones).
            database.Set<PickList>().Add(new PickList { Id = "pl1", InternalId = 1, Version = 1, LastModified = stamp.AddHours(1), Name = "kept" });

            new WorkflowFactory(null, client).GetDownloadPickListsWorkflow(7, "D1", "1.2.3", () => database, DownloadFrom, DownloadFrom.AddDays(1)).Execute(CancellationToken.None);

            Assert.Equal(new[] { "Synchronization/PreparePickLists/?from=1796083200000&to=1796169600000", DownloadAddress, "Synchronization/Delete/?synchronizationId=sync-1" },
                client.Requests.Select(x => x.Split(new[] { "&customerSecret" }, StringSplitOptions.None)[0]));
            Assert.Equal("kept", database.Set<PickList>().Single().Name);
            Assert.Equal(("pl1", 1, "i1", 4), database.Set<PickListItemRelation>().AsEnumerable().Select(x => (x.PickListId, x.PickListInternalId, x.ItemId, x.QuantityForPick)).Single());
        }

        [Fact]
        public void DownloadedMatchingItemsAreAddedOncePerIdAsTheirCatalogItemIds()
        {
            var stream = new MemoryStream();
            SynchronizationExtension.SerializeData(stream, writer => JsonSerializer.CreateDefault().Serialize(writer, new[]
            {
                new { Id = "m1", CatalogItemIds = new[] { "c1", "c2" } },
                new { Id = "m2", CatalogItemIds = new string[0] },
                new { Id = "m1", CatalogItemIds = new[] { "c3" } },
            }), leaveOpen: true);
            var client = DownloadServer("PrepareMatchingItems", new { MatchingItemsBlobId = "sync-1" }, stream.ToArray());
            var database = new Database();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(database).As<IDbContext>();
            builder.RegisterInstance(new SystemEvents()).As<ISystemEventService>();

            new DownloadMatchingItemsWorkflow(client, new Range<DateTimeOffset> { From = DownloadFrom, To = DownloadFrom.AddDays(1) }, 7, "D1", "1.2.3", builder.Build()).GetWorkflow().Execute(CancellationToken.None);

            Assert.Equal(3, client.Requests.Count);
            Assert.Equal("Synchronization/Delete/?synchronizationId=sync-1", client.Requests.Last());
            Assert.Equal(
                new[] { ("m1", true, "{\"CatalogItemIds\":[\"c1\",\"c2\"]}"), ("m2", false, "{\"CatalogItemIds\":[]}") },
                database.Set<DailyUseMatchingItemRelation>().AsEnumerable().Select(x => (x.Id, x.HasMatchingItems, Encoding.UTF8.GetString(x.Data))));
            Assert.Equal(1, database.Saves);
        }

        [Fact]
        public void DownloadedPoliciesReplaceTheStoredOnes()
        {
            var folder = Path.Combine(Path.GetTempPath(), "policies-" + Guid.NewGuid().ToString("N"));
            var accounts = CDStorageSettings.Instance.Accounts;
            CDStorageSettings.Instance.Accounts = new CDAccounts { Storage = new CDStorage { Type = "FileSystem", ConnectionString = folder } };
            try
            {
                var blobs = DomainContainerBuilder.CreateContainer().Resolve<IBlobClient>();
                blobs.UploadText("p1", "sspolicies", "old");
                blobs.UploadText("p0", "sspolicies", "withdrawn");
                var client = new SynchronizationClient((uri, content) => JsonAnswer(new[] { new { Id = "p1", Text = "allow picks" }, new { Id = "p2", Text = "deny returns" } }));

                new WorkflowFactory(null, client).GetDownloadPoliciesWorkflow(7, "D1", "1.2.3").Execute(CancellationToken.None);

                Assert.StartsWith("Synchronization/GetPolicies/?customerSecret=", client.Requests.Single());
                Assert.EndsWith("&applicationVersion=1.2.3", client.Requests.Single());
                Assert.Equal(new[] { "p1", "p2" }, blobs.ListAllBlobs("sspolicies", null).Select(x => x.Name).OrderBy(x => x));
                Assert.Equal(("allow picks", "deny returns"), (blobs.DownloadText("p1", "sspolicies"), blobs.DownloadText("p2", "sspolicies")));
            }
            finally
            {
                CDStorageSettings.Instance.Accounts = accounts;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AFailedPolicyDownloadFailsTheWorkflowAndKeepsTheStoredPolicies()
        {
            var folder = Path.Combine(Path.GetTempPath(), "policies-" + Guid.NewGuid().ToString("N"));
            var accounts = CDStorageSettings.Instance.Accounts;
            CDStorageSettings.Instance.Accounts = new CDAccounts { Storage = new CDStorage { Type = "FileSystem", ConnectionString = folder } };
            try
            {
                var blobs = DomainContainerBuilder.CreateContainer().Resolve<IBlobClient>();
                blobs.UploadText("p1", "sspolicies", "allow picks");
                var client = new SynchronizationClient((uri, content) => new HttpResponseMessage(HttpStatusCode.InternalServerError));
                var builder = new ContainerBuilder();
                builder.RegisterInstance(blobs).As<IBlobClient>();
                builder.RegisterInstance(new SystemEvents { Inserted = new List<SystemEvent>() }).As<ISystemEventService>();

                Assert.ThrowsAny<Exception>(() => new DownloadPoliciesWorkflow(client, 7, "D1", "1.2.3", builder.Build()).GetWorkflow().Execute(CancellationToken.None));

                Assert.Equal("allow picks", blobs.DownloadText("p1", "sspolicies"));
            }
            finally
            {
                CDStorageSettings.Instance.Accounts = accounts;
                Directory.Delete(folder, true);
            }
        }
    }
}
