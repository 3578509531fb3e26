using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using AccessControl = Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Events.Client;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Cloud;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Xunit;
using SynchronizationContext = Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.SynchronizationContext;

namespace Synchronization.Tests
{
    /// <summary>
    /// The terminal's synchronization commands on the parts that need no local database: the domain
    /// package downloaded from the Administration synchronization API, the upload of the terminal's
    /// changes, and the event upload in batches.
    /// </summary>
    public partial class ShopFloorSynchronizationTests
    {
        private const string DownloadAddress = "Synchronization/Download/?synchronizationId=sync-1";

        /// <summary>
        /// A transfer context of type T over the given lists (one per entity type), every other entity
        /// type left out.
        /// </summary>
        private static T Context<T>(params IList[] lists) where T : DataTransferContextBase
        {
            var constructor = typeof(T).GetConstructors().Single();
            var arguments = constructor.GetParameters().Select(parameter =>
            {
                var entityType = parameter.ParameterType.GetGenericArguments()[0];
                var list = lists.SingleOrDefault(x => x.GetType().GetGenericArguments()[0] == entityType);
                return list == null ? null : Activator.CreateInstance(typeof(SynchronizationDataTransferStorage<>).MakeGenericType(entityType), list);
            }).ToArray();
            return (T)constructor.Invoke(arguments);
        }

        private static byte[] DomainPackage()
        {
            var devices = new List<Device>
            {
                new Device { Id = "d1", InternalId = 1, DeviceInformation = new DeviceInformation { Id = "i1", InternalId = 1, Status = DeviceStatus.RequestReceived } },
                new Device { Id = "d2", InternalId = 2, DeviceInformation = new DeviceInformation { Id = "i2", InternalId = 2, Status = DeviceStatus.RequestAwaitingAccept } },
                new Device { Id = "d3", InternalId = 3, DeviceInformation = new DeviceInformation { Id = "i3", InternalId = 3, Status = DeviceStatus.Undefined } },
                new Device { Id = "d4", InternalId = 4, DeviceInformation = new DeviceInformation { Id = "i4", InternalId = 4, Status = DeviceStatus.Locked } },
            };
            // Children before their parents, and one instance whose parent is not in the package.
            var instances = new List<CostAllocationInstance>
            {
                new CostAllocationInstance { Id = "c", InternalId = 30, InternalParentId = 20 },
                new CostAllocationInstance { Id = "b", InternalId = 20, InternalParentId = 10 },
                new CostAllocationInstance { Id = "a", InternalId = 10 },
                new CostAllocationInstance { Id = "x", InternalId = 40, InternalParentId = 99 },
            };
            var categories = new List<ItemCategory>
            {
                new ItemCategory { Id = "tools", InternalId = 2, ParentInternalId = 1 },
                new ItemCategory { Id = "all", InternalId = 1 },
            };

            var stream = new MemoryStream();
            Context<SynchronizationDataTransferContext>(devices, instances, categories).Serialize(DataTransferFilter.Empty, stream, null, leaveOpen: true);
            return stream.ToArray();
        }

        [Fact]
        public void DownloadedDomainIsReadParentsFirstWithTheDeviceStatusSettled()
        {
            var package = DomainPackage();
            var client = new SynchronizationClient((uri, content) => Ok(package));
            var context = new SynchronizationContext();
            long length = 0;

            new ConsumeSynchronizationDataCommand(context, 7, "D1", client, () => "sync-1", x => length = x).Execute(CancellationToken.None);

            Assert.Equal(new[] { DownloadAddress }, client.Requests);
            Assert.Equal(package.Length, length);
            Assert.Equal(new[] { "a", "x", "b", "c" }, context.CostAllocationInstances.Select(x => x.Id));
            Assert.Equal(new[] { "all", "tools" }, context.ItemCategories.Select(x => x.Id));
            Assert.Equal(
                new[] { DeviceStatus.Active, DeviceStatus.RequestAccepted, DeviceStatus.Active, DeviceStatus.Locked },
                context.Devices.OrderBy(x => x.Id).Select(x => x.DeviceInformation.Status).ToArray());
        }

        [Fact]
        public void DownloadIsTriedThreeTimes()
        {
            var package = DomainPackage();
            var calls = 0;
            var recovering = new SynchronizationClient((uri, content) => ++calls < 3 ? new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) : Ok(package));
            var context = new SynchronizationContext();

            new ConsumeSynchronizationDataCommand(context, 7, "D1", recovering, () => "sync-1", x => { }).Execute(CancellationToken.None);

            Assert.Equal(3, calls);
            Assert.Equal(4, context.Devices.Count);

            var failing = new SynchronizationClient((uri, content) => new HttpResponseMessage(HttpStatusCode.ServiceUnavailable));
            Assert.ThrowsAny<Exception>(() => new ConsumeSynchronizationDataCommand(new SynchronizationContext(), 7, "D1", failing, () => "sync-1", x => { }).Execute(CancellationToken.None));
            Assert.Equal(3, failing.Requests.Count);
        }

        [Fact]
        public void DownloadedImagesPackageFillsTheThumbnailsAndItemImages()
        {
            var thumbnails = new List<EntityThumbnail> { new EntityThumbnail { Id = "t1", InternalId = 1, EntityId = "i1", EntityType = "Item", MimeType = "image/png", Content = new byte[] { 1, 2, 3 } } };
            var images = new List<ItemImage> { new ItemImage { Id = "m1", InternalId = 2, ItemId = "i1", MimeType = "image/jpeg", Content = new byte[] { 4, 5 } } };
            var stream = new MemoryStream();
            Context<ImagesDataTransferContext>(thumbnails, images).Serialize(DataTransferFilter.Empty, stream, null, leaveOpen: true, noCompression: true, format: SynchronizationDataFormat.Diff);
            var client = new SynchronizationClient((uri, content) => Ok(stream.ToArray()));
            var context = new DownloadImagesContext();

            new ConsumeImagesDataCommand(context, 7, "D1", client, () => "sync-1", x => { }).Execute(CancellationToken.None);

            Assert.Equal(new[] { DownloadAddress }, client.Requests);
            Assert.Equal(("i1", "Item", "AQID"), context.EntityThumbnails.Select(x => (x.EntityId, x.EntityType, Convert.ToBase64String(x.Content))).Single());
            Assert.Equal(("i1", "image/jpeg", "BAU="), context.ItemImages.Select(x => (x.ItemId, x.MimeType, Convert.ToBase64String(x.Content))).Single());
        }

        [Fact]
        public void DomainChangesAreUploadedAsOnePackageAndTheBlobRemoved()
        {
            var locations = new List<DailyUseStockLocation> { new DailyUseStockLocation { Id = "l1", InternalId = 5, Name = "A-01", LinkedEntityVersion = 3 } };
            var context = new UploadDomainContext { StockLocationsStorage = SynchronizationExtension.CreateDataTransferStorage(locations) };
            byte[] posted = null;
            var client = new SynchronizationClient((uri, content) =>
            {
                posted = ((MultipartFormDataContent)content).Single().ReadAsByteArrayAsync().Result;
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{}", System.Text.Encoding.UTF8, "application/json") };
            });
            var blobs = new BlobStorage();
            Eldatix.TorvaNia.Configuration.ConnectivitySettings.Instance.StreamContentBufferSize = 64 * 1024;

            new CreateSfiSynchronizationContextCommand(context).Execute(CancellationToken.None);
            new FinishSfiSynchronizationOnApCommand(context, client, "D1", "1.2.3", null, blobs).Execute(CancellationToken.None);

            Assert.Equal(new[] { "Synchronization/Consume/?deviceId=D1&applicationVersion=1.2.3" }, client.Requests);
            Assert.NotNull(context.UploadResult);
            Assert.Null(context.SynchronizationContext);
            Assert.Empty(blobs.Blobs);
            Assert.Single(blobs.Deleted);

            var read = new List<DailyUseStockLocation>();
            Context<SfiSynchronizationDataTransferContext>(read).Deserialize(new MemoryStream(posted));
            Assert.Equal(("l1", 5, "A-01"), (read.Single().Id, read.Single().InternalId, read.Single().Name));
        }

        [Fact]
        public void EventsArePostedInBatchesAndOldSynchronizedOnesRemoved()
        {
            var now = DateTimeOffset.UtcNow;
            var repository = new EventRepository<PickEvent>(
                Enumerable.Range(1, 5).Select(i => new DbEvent { InternalId = i, CustomerId = 7, DeviceId = "D1", Type = "Pick", Data = new[] { (byte)i } })
                    .Concat(new[]
                    {
                        new DbEvent { InternalId = 6, CustomerId = 7, DeviceId = "", Type = "Pick", Data = new byte[] { 6 } },
                        new DbEvent { InternalId = 7, CustomerId = 7, DeviceId = "D2", Type = "Pick" },
                        new DbEvent { InternalId = 8, CustomerId = 8, DeviceId = "D1", Type = "Pick" },
                        new DbEvent { InternalId = 9, CustomerId = 7, DeviceId = "D1", Type = "Pick", SynchronizedOn = now.AddDays(-8) },
                        new DbEvent { InternalId = 10, CustomerId = 7, DeviceId = "D1", Type = "Pick", SynchronizedOn = now.AddDays(-6) },
                    }));
            var client = new EventsClient();
            var logging = new LoggingContext("PostEventsWorkflow", "D1", 7, StockEventSource.DailyUseInstanceLog, new SystemEvents());
            var settings = Eldatix.TorvaNia.Configuration.ScalabilitySettings.Instance;
            var batchSize = settings.BatchSize;
            settings.BatchSize = 2;
            try
            {
                new PostEventsCommand<PickEvent>(new AsyncWorkflowContext(), 7, "D1", client, repository, logging).Execute(CancellationToken.None);
            }
            finally
            {
                settings.BatchSize = batchSize;
            }

            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5, 6 } }, client.Batches.Select(x => x.Select(e => (int)e.Data[0]).ToArray()));
            Assert.All(client.CustomerIds, x => Assert.Equal(7, x));
            Assert.Equal(new[] { 7, 8 }, repository.Events.Where(x => x.SynchronizedOn == null).Select(x => x.InternalId));
            Assert.DoesNotContain(repository.Events, x => x.InternalId == 9);
            Assert.Contains(repository.Events, x => x.InternalId == 10);
        }

        [Fact]
        public void ReceivedUsersAreAddedChangedOrSkippedKeepingTheTerminalsNewerLoginState()
        {
            var stamp = new DateTimeOffset(2026, 12, 1, 8, 0, 0, TimeSpan.Zero);
            var database = new Database();
            database.Set<AccessControl.UserView>().Add(new AccessControl.UserView { Id = "u1", InternalId = 1, Version = 1, LastModified = stamp, Name = "anna", InvalidLoginAttempts = 2, IsLocked = true, LastLoginAttempt = stamp.AddHours(2) });
            database.Set<AccessControl.UserView>().Add(new AccessControl.UserView { Id = "u2", InternalId = 2, Version = 4, LastModified = stamp, Name = "ben" });
            var received = new[]
            {
                new AccessControl.UserView { Id = "u1", InternalId = 1, Version = 2, LastModified = stamp.AddHours(1), Name = "anna.m", LastLoginAttempt = stamp.AddHours(1) },
                new AccessControl.UserView { Id = "u2", InternalId = 2, Version = 4, LastModified = stamp.AddMilliseconds(300), Name = "ben.changed.elsewhere" },
                new AccessControl.UserView { Id = "u3", InternalId = 3, Version = 1, LastModified = stamp, Name = "carl" },
            };
            var logging = new LoggingContext("DownloadEntitiesWorkflow", "D1", 7, StockEventSource.DailyUseInstanceLog, new SystemEvents());

            new StoreUsersToDatabaseCommand(() => database, () => received, logging, 7, "D1").Execute(CancellationToken.None);

            var users = database.Set<AccessControl.UserView>().OrderBy(x => x.InternalId).ToArray();
            Assert.Equal(new[] { "anna.m", "ben", "carl" }, users.Select(x => x.Name));
            Assert.Equal((2, true, stamp.AddHours(2)), (users[0].InvalidLoginAttempts, users[0].IsLocked, users[0].LastLoginAttempt.Value));
            Assert.Equal(2, database.Saves);
        }

        private static HttpResponseMessage Ok(byte[] content) => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(content) };

        private sealed class SynchronizationClient : ISynchronizationHttpClient
        {
            private readonly Func<string, HttpContent, HttpResponseMessage> _respond;

            public SynchronizationClient(Func<string, HttpContent, HttpResponseMessage> respond)
            {
                _respond = respond;
            }

            public List<string> Requests { get; } = new List<string>();

            public Task<HttpResponseMessage> GetAuthorizedAsync(string requestUri, CancellationToken cancellationToken) => Respond(requestUri, null);

            public Task<HttpResponseMessage> PostAuthorizedAsync(string requestUri, HttpContent content, CancellationToken cancellationToken) => Respond(requestUri, content);

            public Task<HttpResponseMessage> DeleteAuthorizedAsync(string requestUri, CancellationToken cancellationToken) => Respond(requestUri, null);

            private Task<HttpResponseMessage> Respond(string requestUri, HttpContent content)
            {
                Requests.Add(requestUri);
                return Task.FromResult(_respond(requestUri, content));
            }
        }

        private sealed class BlobStorage : ISynchronizationBlobStorageClient
        {
            public Dictionary<string, byte[]> Blobs { get; } = new Dictionary<string, byte[]>();

            public List<string> Deleted { get; } = new List<string>();

            public Task<Stream> GetUploadStreamAsync(string dataId) => Task.FromResult<Stream>(new UploadStream(bytes => Blobs[dataId] = bytes));

            public Task<Stream> GetStreamAsync(string dataId) => Task.FromResult<Stream>(new MemoryStream(Blobs[dataId]));

            public Task<bool> DeleteSynchronizationDataAsync(string dataId)
            {
                Deleted.Add(dataId);
                return Task.FromResult(Blobs.Remove(dataId));
            }

            private sealed class UploadStream : MemoryStream
            {
                private readonly Action<byte[]> _store;

                public UploadStream(Action<byte[]> store)
                {
                    _store = store;
                }

                protected override void Dispose(bool disposing)
                {
                    _store?.Invoke(ToArray());
                    base.Dispose(disposing);
                }
            }
        }

        private sealed class EventsClient : IEventsClient
        {
            public List<ClientEvent[]> Batches { get; } = new List<ClientEvent[]>();

            public List<int> CustomerIds { get; } = new List<int>();

            public Task PostClientEventsAsync(ClientEvent[] events, int customerId, CancellationToken cancellationToken)
            {
                Batches.Add(events);
                CustomerIds.Add(customerId);
                return Task.CompletedTask;
            }
        }

        private sealed class EventRepository<T> : IEventDbRepository<T> where T : DeviceEvent
        {
            public EventRepository(IEnumerable<DbEvent> events)
            {
                Events = events.ToList();
            }

            public List<DbEvent> Events { get; }

            public IQueryable<DbEvent> GetDbEvents() => Events.ToList().AsQueryable();

            public void SetAsSynchronizedForRange(DbEvent[] events)
            {
                foreach (var dbEvent in events)
                {
                    dbEvent.SynchronizedOn = DateTimeOffset.UtcNow;
                }
            }

            public void SetAsDeletedForRange(DbEvent[] events) => Events.RemoveAll(events.Contains);

            public IQueryable<T> Get() => throw new NotSupportedException();

            public T Get(string id) => throw new NotSupportedException();

            public void Add(T item) => throw new NotSupportedException();

            public bool Update(T item, string id) => throw new NotSupportedException();

            public bool Delete(string id) => throw new NotSupportedException();

            public int DeleteAll(string[] idsExcludeFilter = null) => throw new NotSupportedException();
        }

        /// <summary>
        /// The terminal's local database in memory: one list per entity type; writing an entity
        /// over the stored one replaces it by InternalId.
        /// </summary>
        private sealed class Database : Eldatix.TorvaNia.Infrastructure.IDbContext, Eldatix.TorvaNia.Infrastructure.IDbContextConfiguration
        {
            private readonly Dictionary<Type, object> _sets = new Dictionary<Type, object>();

            public int Saves { get; private set; }

            public Eldatix.TorvaNia.Infrastructure.IDbContextConfiguration Configuration => this;

            public bool AutoDetectChangesEnabled { get; set; }

            public bool ValidateOnSaveEnabled { get; set; }

            public bool ProxyCreationEnabled { get; set; }

            public bool LazyLoadingEnabled { get; set; }

            public bool EnsureTransactionsForFunctionsAndCommands { get; set; }

            public bool UseDatabaseNullSemantics { get; set; }

            public System.Data.Entity.IDbSet<T> Set<T>() where T : class
            {
                if (!_sets.TryGetValue(typeof(T), out var set))
                {
                    _sets[typeof(T)] = set = new MemorySet<T>();
                }

                return (System.Data.Entity.IDbSet<T>)set;
            }

            public int SaveChanges() => ++Saves;

            public void AttachEntryCurrentValuesSetValues<T>(T entity, int? dbEntityVersion) where T : class, Eldatix.TorvaNia.Domain.Model.IModifyableType => AttachEntryCurrentValuesSetValues(entity);

            public void AttachEntryCurrentValuesSetValues<T>(T entity) where T : class
            {
                var set = (MemorySet<T>)Set<T>();
                set.Items.RemoveAll(x => ((Eldatix.TorvaNia.Domain.Model.IDbIdentifyableType)x).InternalId == ((Eldatix.TorvaNia.Domain.Model.IDbIdentifyableType)entity).InternalId);
                set.Items.Add(entity);
            }

            public Eldatix.TorvaNia.Infrastructure.IDbEntityEntry<T> Entry<T>(T entity) where T : class => throw new NotSupportedException();

            public bool AttachEntryDeleteChecked<T>(T entity) where T : Eldatix.TorvaNia.Domain.Model.ComplexType => throw new NotSupportedException();

            public void EntryModified<T>(T entity) where T : class => throw new NotSupportedException();

            public void EntryDeleted<T>(T entity) where T : class => ((MemorySet<T>)Set<T>()).Items.Remove(entity);

            public void EntryCurrentValuesSetValues<T>(T entity, object obj) where T : class => throw new NotSupportedException();

            public void Dispose()
            {
            }

            private sealed class MemorySet<T> : System.Data.Entity.IDbSet<T> where T : class
            {
                public List<T> Items { get; } = new List<T>();

                public System.Collections.ObjectModel.ObservableCollection<T> Local => new System.Collections.ObjectModel.ObservableCollection<T>(Items);

                public Type ElementType => typeof(T);

                public System.Linq.Expressions.Expression Expression => Items.AsQueryable().Expression;

                public IQueryProvider Provider => Items.AsQueryable().Provider;

                public T Add(T entity)
                {
                    Items.Add(entity);
                    return entity;
                }

                public T Remove(T entity)
                {
                    Items.Remove(entity);
                    return entity;
                }

                public T Attach(T entity) => Add(entity);

                public T Create() => throw new NotSupportedException();

                public TDerived Create<TDerived>() where TDerived : class, T => throw new NotSupportedException();

                public T Find(params object[] keyValues) => throw new NotSupportedException();

                public IEnumerator<T> GetEnumerator() => Items.ToList().GetEnumerator();

                IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
            }
        }

        private sealed class SystemEvents : ISystemEventService
        {
            // Events are refused unless a list is given to take them.
            public List<SystemEvent> Inserted { get; set; }

            public IQueryable<SystemEvent> Get() => throw new NotSupportedException();

            public SystemEvent Get(string id) => throw new NotSupportedException();

            public void Insert(SystemEvent @event) => (Inserted ?? throw new NotSupportedException()).Add(@event);

            public void Update(SystemEvent @event) => throw new NotSupportedException();

            public Task<CreateOrIgnoreResult> CreateOrIgnoreAsync(SystemEvent[] events, CancellationToken token) => throw new NotSupportedException();

            public bool Delete(string id) => throw new NotSupportedException();
        }
    }
}
