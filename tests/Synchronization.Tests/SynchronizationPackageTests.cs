using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Newtonsoft.Json;
using Xunit;

namespace Synchronization.Tests
{
    public class SynchronizationPackageTests
    {
        private static readonly DateTimeOffset Noon = new DateTimeOffset(2026, 3, 1, 12, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Only picks and returned quantities are backed by lists, and the middle store is null.
        /// </summary>
        private static Dictionary<string, DataTransferContextBase> Contexts(List<Pick> picks, List<ReturnedQuantity> returned) =>
            new Dictionary<string, DataTransferContextBase>
            {
                ["Stock"] = new SfiPicksSynchronizationDataTransferContext(picks.GetStorage(), null, returned.GetStorage())
            };

        [Fact]
        public void BsonPackageIsWrittenAndReadBack()
        {
            var picks = new List<Pick>
            {
                new Pick { Id = "p1", InternalId = 7, LastModified = Noon, Version = 3, CustomerId = 5, ItemId = "i1", Quantity = 4, DeviceId = "d1", LotNumber = "L9" },
                new Pick { Id = "p2", InternalId = 8, LastModified = Noon, IsDeleted = true, ItemId = "i2", Quantity = 1 }
            };
            var returned = new List<ReturnedQuantity> { new ReturnedQuantity { Id = "r1", PickId = "p1", Quantity = 2, DeviceId = "d1" } };

            var stream = new MemoryStream();
            // The visitor writes a DomainVersion property beside the context data, outside any
            // context.
            Contexts(picks, returned).Serialize(DataTransferFilter.Empty, stream, null, leaveOpen: true, format: SynchronizationDataFormat.Bson,
                noDataContextPropertyVisitor: writer => { writer.WritePropertyName("DomainVersion"); writer.WriteValue("42"); });

            var readPicks = new List<Pick>();
            var readReturned = new List<ReturnedQuantity>();
            string domainVersion = null;
            stream.Position = 0;
            // The read has to use the same Bson format the package was written in.
            Contexts(readPicks, readReturned).Deserialize(stream, null, format: SynchronizationDataFormat.Bson,
                noDataContextPropertyVisitor: (name, reader) =>
                {
                    // The visitor reads the value and moves the reader past it before returning
                    // true.
                    domainVersion = reader.ReadAsString();
                    reader.Read();
                    return true;
                });

            Assert.Equal(new[] { "p1", "p2" }, readPicks.Select(x => x.Id));
            var first = readPicks[0];
            Assert.Equal(("i1", 4, "d1", "L9", 7, 3, 5), (first.ItemId, first.Quantity, first.DeviceId, first.LotNumber, first.InternalId, first.Version, first.CustomerId));
            // Compared in UTC because the value read back may carry a different offset from the
            // one written.
            Assert.Equal(Noon, first.LastModified.Value.ToUniversalTime());
            // A deleted pick is still carried, with its flag.
            Assert.True(readPicks[1].IsDeleted);
            Assert.Equal(2, readReturned.Single().Quantity);
            Assert.Equal("42", domainVersion);
        }

        [Fact]
        public void DomainChangesOfTheTerminalAreWrittenAndReadBack()
        {
            // Only stock locations, item action quantities and user keys get lists, and every
            // other store is null.
            SfiSynchronizationDataTransferContext Upload(List<DailyUseStockLocation> locations, List<ItemActionQuantity> quantities, List<DailyUseUserKey> keys) =>
                new SfiSynchronizationDataTransferContext(locations.GetStorage(), null, null, null, quantities.GetStorage(), null, null, null, keys.GetStorage(), null, null, null, null);

            var stream = new MemoryStream();
            Upload(
                new List<DailyUseStockLocation> { new DailyUseStockLocation { Id = "l1", Name = "A-01", LastModified = Noon } },
                new List<ItemActionQuantity> { new ItemActionQuantity { Id = "q1", AvailableQuantity = 5, IsDeleted = true } },
                new List<DailyUseUserKey> { new DailyUseUserKey { Id = "k1", Number = "4711", UserId = "u1", Type = Eldatix.TorvaNia.AccessControl.DailyUse.DailyUseUserKeyType.Rfid } })
                .Serialize(DataTransferFilter.Empty, stream, null, leaveOpen: true);

            var locations = new List<DailyUseStockLocation>();
            var quantities = new List<ItemActionQuantity>();
            var keys = new List<DailyUseUserKey>();
            Upload(locations, quantities, keys).Deserialize(new MemoryStream(stream.ToArray()));

            Assert.Equal("A-01", locations.Single().Name);
            // Deleted entries keep their IsDeleted flag through the round trip.
            Assert.Equal((5, true), (quantities.Single().AvailableQuantity, quantities.Single().IsDeleted));
            Assert.Equal(("4711", "u1", Eldatix.TorvaNia.AccessControl.DailyUse.DailyUseUserKeyType.Rfid), (keys.Single().Number, keys.Single().UserId, keys.Single().Type));
        }

        [Fact]
        public void OlderPeerGetsNeitherNewerEntitiesNorNewerFields()
        {
            var picks = new List<Pick> { new Pick { Id = "p1", ItemId = "i1", LotNumber = "L9", CreatedIn = 2 } };
            var returned = new List<ReturnedQuantity> { new ReturnedQuantity { Id = "r1", Quantity = 2 } };

            var stream = new MemoryStream();
            // The peer is version 1.55. noCompression leaves the output as plain UTF-8 JSON, so it
            // can be searched as text.
            Contexts(picks, returned).Serialize(DataTransferFilter.Empty, stream, new Version(1, 55), leaveOpen: true, noCompression: true);
            var json = System.Text.Encoding.UTF8.GetString(stream.ToArray());

            // For this peer ItemId is kept, LotNumber is left out and the returned quantities are
            // not written at all.
            Assert.Contains("\"ItemId\":\"i1\"", json);
            Assert.DoesNotContain("LotNumber", json);
            Assert.DoesNotContain("{\"ReturnedQuantity\":[", json);
        }

        [Fact]
        public void PayloadEnvelopeKeepsItsVersionAndRefusesAnother()
        {
            var range = new Range<DateTimeOffset> { From = Noon.AddHours(-1), To = Noon };
            var stream = new MemoryStream();
            // Besides the data, the envelope carries the range and the id sync-1.
            new[] { "a", "b" }.SerializeSynchronizationData(stream, range, "sync-1", leaveOpen: true);

            Assert.Equal(new[] { "a", "b" }, new MemoryStream(stream.ToArray()).DeserializeSynchronizationData<string[]>());

            var other = new MemoryStream();
            SynchronizationExtension.SerializeData(other, w => w.WriteValue("x"), leaveOpen: true);
            Assert.Equal("x", new MemoryStream(other.ToArray()).DeserializeData<string>());
            // Data written without the synchronization envelope reads back with DeserializeData
            // but throws when read as synchronization data.
            Assert.Throws<InvalidOperationException>(() => new MemoryStream(other.ToArray()).DeserializeSynchronizationData<string>());
        }

        [Fact]
        public void ChangesAreTakenFromTheTimeRangeAndPagedAfterTheLastRecord()
        {
            var items = new[]
            {
                new Pick { Id = "old", InternalId = 1, LastModified = Noon.AddDays(-2) },
                new Pick { Id = "never", InternalId = 2, LastModified = null },
                new Pick { Id = "a", InternalId = 3, LastModified = Noon },
                new Pick { Id = "b", InternalId = 4, LastModified = Noon },
                new Pick { Id = "c", InternalId = 1, LastModified = Noon.AddMinutes(1) },
            };
            var range = new Range<DateTimeOffset> { From = Noon.AddDays(-1), To = Noon.AddHours(1) };

            // old lies before the range. never, which has no LastModified, is still taken.
            Assert.Equal(new[] { "never", "a", "b", "c" }, items.FromTimeRange(range).Select(x => x.Id));
            // The queryable overload also takes the listed ids whatever their time. old is sorted
            // last because its place is not asserted.
            Assert.Equal(new[] { "never", "a", "b", "c", "old" },
                items.AsQueryable().FromTimeRange(range, new[] { "old" }).Select(x => x.Id).OrderBy(x => x == "old").ToArray());

            // Paging resumes after (Noon, 3). a is the last record already sent, b follows on its
            // higher InternalId, and c follows on its later time despite its lower InternalId.
            // never and old are not paged.
            var page = new SynchronizationEntityPageContext<Pick, object> { LastModified = Noon, LastInternalId = 3 };
            Assert.Equal(new[] { "b", "c" }, items.PageContextFilter(page).Select(x => x.Id));
        }
    }
}
