using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Xunit;

namespace Synchronization.Tests
{
    /// <summary>
    /// The terminal's uploads of picks and of its device information, up to the local database and the
    /// Administration API.
    /// </summary>
    public partial class ShopFloorSynchronizationTests
    {
        [Fact]
        public void PicksOfTheWindowAndThePicksTheirAllocationsAndReturnsReferToAreUploaded()
        {
            // The upload window is the day that starts at from. before lies three days earlier,
            // outside the window, and inside lies five hours into it.
            var from = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero);
            var before = from.AddDays(-3);
            var inside = from.AddHours(5);
            // InternalId is parsed from the id's digits after its first character, so p3 gets 3.
            Pick NewPick(string id, string device, DateTimeOffset modified) => new Pick { Id = id, InternalId = int.Parse(id.Substring(1)), DeviceId = device, LastModified = modified, Quantity = 1 };
            // p1 is the only D1 pick changed in the window. p5 changed in it too, but belongs to
            // D2.
            var picks = new[] { NewPick("p1", "D1", inside), NewPick("p2", "D1", before), NewPick("p3", "D1", before), NewPick("p4", "D1", before), NewPick("p5", "D2", inside) };
            var database = new Database();
            foreach (var pick in picks)
            {
                database.Set<Pick>().Add(pick);
            }

            // p2 and p3 are outside the window and are expected to be sent only because an
            // allocation or a return changed in the window refers to them.
            database.Set<PickCostAllocation>().Add(new PickCostAllocation { Id = "ca1", InternalId = 1, PickId = "p2", Pick = picks[1], LastModified = inside, Value = "K-100" });
            // This allocation is in the window but on D2's pick, so neither it nor p5 may be
            // uploaded for D1.
            database.Set<PickCostAllocation>().Add(new PickCostAllocation { Id = "ca2", InternalId = 2, PickId = "p5", Pick = picks[4], LastModified = inside });
            database.Set<ReturnedQuantity>().Add(new ReturnedQuantity { Id = "rq1", InternalId = 1, PickId = "p3", DeviceId = "D1", LastModified = inside, Quantity = 2 });
            // Both this return and its pick p4 are outside the window, so p4 is expected to stay
            // behind.
            database.Set<ReturnedQuantity>().Add(new ReturnedQuantity { Id = "rq2", InternalId = 2, PickId = "p4", DeviceId = "D1", LastModified = before, Quantity = 1 });
            byte[] posted = null;
            var client = new SynchronizationClient((uri, content) =>
            {
                // The body is expected as a single multipart part, and its bytes are kept to be
                // read back below.
                posted = ((MultipartFormDataContent)content).Single().ReadAsByteArrayAsync().Result;
                // The reply carries an empty result for each of the three entity kinds.
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"PicksUploadResult\":{},\"PickCostAllocationsUploadResult\":{},\"ReturnedQuantitiesUploadResult\":{}}", System.Text.Encoding.UTF8, "application/json") };
            });
            var blobs = new BlobStorage();
            var range = new Eldatix.TorvaNia.Domain.Model.Range<DateTimeOffset> { From = from, To = from.AddDays(1) };

            new PostPicksChangesWorkflow(() => database, 7, "D1", "1.2.3", range, client, () => blobs).GetWorkflow().Execute(CancellationToken.None);

            Assert.Equal(new[] { "Synchronization/ConsumePicks/?deviceId=D1&applicationVersion=1.2.3" }, client.Requests);
            // Nothing went to blob storage, so the payload went in the request itself.
            Assert.Empty(blobs.Blobs);
            var sentPicks = new List<Pick>();
            var sentAllocations = new List<PickCostAllocation>();
            var sentReturns = new List<ReturnedQuantity>();
            Context<SfiPicksSynchronizationDataTransferContext>(sentPicks, sentAllocations, sentReturns).Deserialize(new MemoryStream(posted));
            // Sorted because the order of the sent picks is not asserted.
            Assert.Equal(new[] { "p1", "p2", "p3" }, sentPicks.Select(x => x.Id).OrderBy(x => x));
            Assert.Equal(("ca1", "p2", "K-100"), sentAllocations.Select(x => (x.Id, x.PickId, x.Value)).Single());
            Assert.Equal(("rq1", "p3", 2), sentReturns.Select(x => (x.Id, x.PickId, x.Quantity)).Single());
        }

        [Fact]
        public void DeviceInformationKeepsTheFirstPendingSynchronizationTimeUntilThisBuildMatchesThePortal()
        {
            var current = Version.Parse(ApplicationConfiguration.GetApplicationVersion());
            var newerPortal = new Version(current.Major + 1, 0).ToString();
            // Math.Max keeps the major at zero or above, since Version rejects negative parts.
            var older = new Version(Math.Max(current.Major - 1, 0), 0).ToString();
            var first = new DateTimeOffset(2026, 11, 1, 0, 0, 0, TimeSpan.Zero);
            // One device is shared by every Run, so each call sees what the previous one left.
            var device = new Device { Id = "D1", CustomerId = 7, DeviceInformation = new DeviceInformation { Id = "i1", InternalId = 1 } };
            var logging = new LoggingContext("PostDeviceInformationWorkflow", "D1", 7, StockEventSource.DailyUseInstanceLog, new SystemEvents());
            DateTimeOffset? Run(string portal, string synchronizedWith, DateTimeOffset on)
            {
                new SetDeviceInformationCommand(device, portal, new LastSynchronizedInfo { ApplicationVersion = synchronizedWith, LastSynchronizedOn = on }, logging).Execute(CancellationToken.None);
                return device.DeviceInformation.LatestLastSynchronizedOn;
            }

            Assert.Equal(first, Run(newerPortal, older, first));
            // A later pending synchronization does not move the time already recorded.
            Assert.Equal(first, Run(newerPortal, older, first.AddDays(1)));
            Assert.Equal(ApplicationConfiguration.GetApplicationVersion(), device.DeviceInformation.ApplicationVersion);
            // Once the portal's version is this build's own, the pending time is cleared.
            Assert.Null(Run(current.ToString(), older, first));

            // After the clearing, a newer portal records the time afresh.
            Assert.Equal(first, Run(newerPortal, older, first));
            // The time is also cleared when the last synchronization was already with the portal's
            // version.
            Assert.Null(Run(newerPortal, newerPortal, first));
        }
    }
}
