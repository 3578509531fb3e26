using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Stock.Integration;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Integration;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Vending;
using Eldatix.TorvaNia.VendingMachines.Client.Contracts;
using Eldatix.TorvaNia.Workflows.Commands;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// An interface whose calls are recorded by name and answered by a handler (null: the return type's default,
    /// a completed task for tasks). Out arguments are set by the handler in the array it gets.
    /// </summary>
    internal sealed class InterfaceFake<T> : RealProxy where T : class
    {
        /// <summary>
        /// The handler gets the method name and a copy of the arguments. Values it writes into that
        /// copy are returned as out arguments.
        /// </summary>
        private readonly Func<string, object[], object> _handler;

        public InterfaceFake(Func<string, object[], object> handler = null) : base(typeof(T))
        {
            _handler = handler;
        }

        public List<string> Calls { get; } = new List<string>();

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            var args = call.Args.ToArray();
            // Calls may arrive from several threads, hence the lock. Overloads are recorded only
            // by name, and a null argument shows as an empty place.
            lock (Calls) Calls.Add(method.Name + "(" + string.Join(",", args) + ")");
            var result = _handler?.Invoke(method.Name, args);
            var type = method.ReturnType;
            // A void method discards whatever the handler returned. The branches below fill in
            // only when the handler returned null: a completed Task, Task<T> holding default(T),
            // or the default of a value type. A null reference type stays null.
            if (type == typeof(void)) result = null;
            else if (result == null && type == typeof(Task)) result = Task.CompletedTask;
            else if (result == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                result = typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new object[] { null });
            else if (result == null && type.IsValueType && type != typeof(void)) result = Activator.CreateInstance(type);
            // The argument array is passed back as the out arguments, so values the handler set
            // reach the caller's out parameters.
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// Sets the thread's principal to a customer and user name, with an optional "role" claim.
    /// Disposing restores the principal that was there before.
    /// </summary>
    internal static class SignedIn
    {
        public static IDisposable As(int customerId, string name, string role = null)
        {
            var previous = Thread.CurrentPrincipal;
            var claims = new List<Claim> { new Claim(Eldatix.TorvaNia.Security.Claims.CustomerId, customerId.ToString()), new Claim(ClaimTypes.Name, name) };
            if (role != null) claims.Add(new Claim("role", role));
            // A non-empty authentication type makes the identity count as authenticated.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(claims, "test"));
            return new Restore(() => Thread.CurrentPrincipal = previous);
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) => _action = action;
            public void Dispose() => _action();
        }
    }

    public class DailyUsePrincipalHelperTests
    {
        [Fact]
        public async Task UserAndGroupIdsComeFromOneFetchPerListAndUnknownNamesAreUnauthorized()
        {
            // The stored names differ in case from the signed-in ones ("anna" and "Anna",
            // "OPERATORS" and "Operators"), so matching ignores case.
            var client = new InterfaceFake<IAccessControlDailyUseClient>((name, args) =>
                name == "GetUsersAsync" ? Task.FromResult<IEnumerable<UserViewProxy>>(new[] { new UserViewProxy { Id = "u1", Name = "Anna" }, new UserViewProxy { Id = "u2", Name = "Bert" } })
                : name == "GetUserGroupsAsync" ? Task.FromResult<IEnumerable<UserGroupViewProxy>>(new[] { new UserGroupViewProxy { Id = "g1", Name = "Operators" } })
                : (object)null);
            var helper = new PrincipalHelper(new InterfaceFake<IAccessControlDailyUseClientFactory>((name, args) => client.Object).Object);

            using (SignedIn.As(7, "anna", "OPERATORS"))
            {
                Assert.Equal("u1", await helper.GetUserIdAsync(CancellationToken.None));
                Assert.Equal("g1", await helper.GetUserGroupIdAsync(CancellationToken.None));
            }

            using (SignedIn.As(7, "BERT"))
            {
                Assert.Equal("u2", await helper.GetUserIdAsync(CancellationToken.None));
            }

            // Both users of customer 7 were resolved from one user list fetch.
            Assert.Equal(1, client.Calls.Count(c => c.StartsWith("GetUsersAsync")));

            using (SignedIn.As(7, "carl"))
            {
                await Assert.ThrowsAsync<UnauthorizedAccessException>(() => helper.GetUserIdAsync(CancellationToken.None));
            }

            using (SignedIn.As(8, "anna"))
            {
                // Names are cached per customer: another customer's user is fetched again.
                Assert.Equal("u1", await helper.GetUserIdAsync(CancellationToken.None));
            }

            // The unknown name and customer 8 together account for two more fetches.
            Assert.Equal(3, client.Calls.Count(c => c.StartsWith("GetUsersAsync")));
        }
    }

    public class DailyUseSynchronizationWorkerTests
    {
        private readonly List<string> _steps = new List<string>();
        private readonly InterfaceFake<IStockAdministrationClient> _administration = new InterfaceFake<IStockAdministrationClient>();
        private readonly InterfaceFake<IDailyUseNotificationClient> _notifications = new InterfaceFake<IDailyUseNotificationClient>();

        /// <summary>
        /// A fake command that records its name when an Execute method is called. A void Execute
        /// returns nothing; any other Execute returns result(). Other members return defaults.
        /// </summary>
        private T Step<T>(string name, Func<object> result) where T : class =>
            new InterfaceFake<T>((method, args) =>
            {
                if (!method.StartsWith("Execute")) return null;
                _steps.Add(name);
                return typeof(T).GetMethod("Execute", new[] { typeof(CancellationToken) })?.ReturnType == typeof(void) ? null : result();
            }).Object;

        /// <summary>
        /// Each workflow the worker asks for becomes a recorded step. An unknown workflow throws,
        /// so a new call in the worker makes these tests fail.
        /// </summary>
        private SynchronizationWorker CreateWorker(LastSynchronizedInfo lastSynchronized, DeviceSynchronizationResult verification, Device device,
            InterfaceFake<IStockAdministrationClient> administration = null)
        {
            var factory = new InterfaceFake<IWorkflowFactory>((name, args) =>
            {
                switch (name)
                {
                    case "GetLastSynchronizedTimeWorkflow": return Step<IExecResultCommand<LastSynchronizedInfo>>("LastSynchronizedTime", () => lastSynchronized);
                    case "GetPostEventsWorkflow": return Step<IExecCommand>("PostEvents", () => null);
                    case "GetPostDomainWorkflow": return Step<IExecResultCommand<DateTimeOffset?>>("PostDomain", () => null);
                    case "GetDownloadEntitiesWorkflow":
                        // Two chained steps: the first hands on the next, which carries the device.
                        var last = Step<IExecResultCommand<DownloadEntitiesInfo>>("DownloadEntities2", () => new DownloadEntitiesInfo(device, false));
                        return Step<IExecResultCommand<DownloadEntitiesInfo>>("DownloadEntities1", () => new DownloadEntitiesInfo(null, false, last));
                    case "GetUpdateDomainWorkflow": return Step<IExecCommand>("UpdateDomain", () => null);
                    case "GetDownloadThumbnailsWorkflow": return Step<IExecResultCommand<RecursiveWorkflowResult>>("DownloadThumbnails", () => new RecursiveWorkflowResult());
                    case "GetPostDeviceInformationWorkflow": return Step<IExecCommand>("PostDeviceInformation", () => null);
                }

                throw new InvalidOperationException(name);
            });
            var verificationService = new InterfaceFake<IDeviceVerificationService>((name, args) =>
            {
                if (name != "TryGetSynchronizationResult") throw new InvalidOperationException(name);
                // The third parameter of TryGetSynchronizationResult is its out result, set
                // through the argument array.
                args[2] = verification;
                return true;
            });

            return new SynchronizationWorker(factory.Object, verificationService.Object,
                new InterfaceFake<IStockAdministrationClientFactory>((name, args) => (administration ?? _administration).Object).Object,
                new InterfaceFake<IVendingMachineClientFactory>((name, args) => new InterfaceFake<IVendingMachinesClient>().Object).Object,
                new InterfaceFake<IDailyUseNotificationClientProvider>((name, args) => _notifications.Object).Object,
                new DailyUseEventSource());
        }

        [Fact]
        public void RunUploadsThenDownloadsMarksTheDeviceAndSchedulesTheNextRunFromItsPeriod()
        {
            var device = new Device { Id = "dev1", CustomerId = 5, DeviceInformation = new DeviceInformation { Status = DeviceStatus.None }, DeviceSettings = new DeviceSettings { SynchronizationPeriodInMilliseconds = 600000 } };
            var worker = CreateWorker(new LastSynchronizedInfo { IsDeleted = false, LastSynchronizedOn = DateTimeOffset.UtcNow.AddHours(-1) }, DeviceSynchronizationResult.CreateSuccess(), device);

            SynchronizationResult result;
            using (SignedIn.As(5, "sync"))
            {
                result = worker.RunImmediatelly("dev1", DateTimeOffset.UtcNow.AddMinutes(-30));
            }

            // Uploads come before downloads, and device information is posted last.
            Assert.Equal(new[] { "LastSynchronizedTime", "PostEvents", "PostDomain", "DownloadEntities1", "DownloadEntities2", "UpdateDomain", "DownloadThumbnails", "PostDeviceInformation" }, _steps);
            // The device is marked as synchronizing before the run and cleared after it.
            Assert.Equal(new[] { "ConfirmDeviceSynchronizationStatusAsync(dev1,True)", "ConfirmDeviceSynchronizationStatusAsync(dev1,False)" }, _administration.Calls);
            Assert.Contains(_notifications.Calls, c => c.StartsWith("NotifySynchronizationFinishedAsync(dev1,"));
            Assert.Contains(_notifications.Calls, c => c.StartsWith("NotifyDeviceUnlockedAsync(dev1,5,"));
            // The run turns a device in status None into Active.
            Assert.Equal(DeviceStatus.Active, device.DeviceInformation.Status);
            Assert.True(worker.InitialSynchronizationCompleted);
            Assert.False(result.IsFailed);
            // Period 600000 ms: the next run waits at least the default delta (900000 ms) less one minute.
            Assert.Equal(TimeSpan.FromMilliseconds(840000), result.NextSynchronization.Delay);
            // A successful run sets the retry counter to 1.
            Assert.Equal(1, result.NextSynchronization.RetryCounter);
        }

        [Fact]
        public void ADownloadWithoutDeviceFailsTheRunAndADeviceDeletedOnBothSidesIsSkipped()
        {
            // The download chain ends without a device, which fails the run before device
            // information is posted.
            var failing = CreateWorker(new LastSynchronizedInfo { IsDeleted = false }, DeviceSynchronizationResult.CreateSuccess(), null);
            SynchronizationResult result;
            using (SignedIn.As(5, "sync"))
            {
                result = failing.RunImmediatelly("dev1", DateTimeOffset.UtcNow.AddMinutes(-30));
            }

            Assert.True(result.IsFailed);
            Assert.DoesNotContain("PostDeviceInformation", _steps);
            Assert.Contains(_notifications.Calls, c => c.StartsWith("NotifySynchronizationFailedAsync(dev1,"));
            // The in-progress mark is cleared after a failed run as well.
            Assert.Equal("ConfirmDeviceSynchronizationStatusAsync(dev1,False)", _administration.Calls.Last());

            _steps.Clear();
            _administration.Calls.Clear();
            // The device counts as deleted on both sides: in the last synchronization info and in
            // the verification response.
            var deleted = CreateWorker(new LastSynchronizedInfo { IsDeleted = true }, DeviceSynchronizationResult.CreateSuccess(new DeviceVerificationResponseMessage("DeviceIsDeleted")), null);
            using (SignedIn.As(5, "sync"))
            {
                result = deleted.RunImmediatelly("dev1", null);
            }

            // Only the first step runs, and the device is never marked as synchronizing.
            Assert.Equal(new[] { "LastSynchronizedTime" }, _steps);
            Assert.Empty(_administration.Calls);
            Assert.False(result.IsFailed);
        }

        [Fact]
        public void AnUnreachablePortalFailsTheRunWithoutBlockingTheNextOne()
        {
            // Every portal call returns a faulted task.
            var unreachable = new InterfaceFake<IStockAdministrationClient>((name, args) => Task.FromException(new InvalidOperationException("unreachable")));
            var worker = CreateWorker(new LastSynchronizedInfo { IsDeleted = false }, DeviceSynchronizationResult.CreateSuccess(), null, unreachable);
            using (SignedIn.As(5, "sync"))
            {
                Assert.True(worker.RunImmediatelly("dev1", DateTimeOffset.UtcNow.AddMinutes(-30)).IsFailed);
                // Clearing here leaves only the second run's steps to be checked.
                _steps.Clear();
                Assert.True(worker.RunImmediatelly("dev1", DateTimeOffset.UtcNow.AddMinutes(-30)).IsFailed);
            }

            // The second run starts again instead of being skipped as overlapping.
            Assert.Equal(new[] { "LastSynchronizedTime" }, _steps);
        }
    }

    public class DailyUseVendingTransactionTests
    {
        [Fact]
        public void APickBeyondTheStockBooksTheShortfallFirstAndAnUnknownLocationRaisesAWarning()
        {
            // The preferred assignment holds 2 at loc1 on device dev1.
            var assignment = new ItemLocationAssignmentView
            {
                Id = "ila1", ItemId = "item1", LocationId = "loc1", Quantity = 2, Rule = LocationAssignmentRule.Preferred,
                Item = new Item { Id = "item1" },
                Location = new StockLocationView { Id = "loc1", StorageDevice = new StorageDevice { Id = "sd1", DeviceId = "dev1", Manufacturer = "Generic", DeviceType = DeviceType.VendingMachine } }
            };
            var assignments = new InterfaceFake<IDailyUseItemLocationAssignmentService>((name, args) => name == "GetEntitiesIncludedViews" ? new[] { assignment }.AsQueryable() : null);
            var inventories = new InterfaceFake<IInventoryService>((name, args) => name == "Create" ? new[] { new Inventory { Id = "inv1", ItemLocationAssignmentId = "ila1", ExpectedQuantity = 2 } } : null);
            var counted = new List<InventoryItemAssignment>();
            var inventoryItems = new InterfaceFake<IDailyUseInventoryItemAssignmentService>((name, args) =>
            {
                if (name == "Add") counted.Add((InventoryItemAssignment)args[0]);
                return null;
            });
            var picks = new InterfaceFake<IPickService>((name, args) => name == "Add" ? new[] { (Pick)args[0] } : null);
            var events = new InterfaceFake<ISystemEventService>();
            var service = new VendingTransactionService(picks.Object, new InterfaceFake<IReturnService>().Object, new InterfaceFake<IRestockService>().Object,
                new InterfaceFake<IWithdrawService>().Object, inventories.Object, inventoryItems.Object, assignments.Object,
                new InterfaceFake<IStorageDeviceRepository>((name, args) => new StorageDevice { Id = "sd1", DeviceId = "dev1" }).Object, events.Object, new ObjectCopier());

            IReadOnlyCollection<Pick> result;
            using (SignedIn.As(3, "picker"))
            {
                // The second transaction names loc9, which has no assignment.
                result = service.ConsumeTransactions("tx1", new Pick { StockLocationId = "loc1" }, new[]
                {
                    new VendingTransaction { StorageDeviceId = "sd1", StockLocationId = "loc1", QtyDispensed = 5 },
                    new VendingTransaction { StorageDeviceId = "sd1", StockLocationId = "loc9", QtyDispensed = 1 }
                });
            }

            // 2 in stock and 5 dispensed: the count is set to 5 before the pick of 5.
            Assert.Equal(5, Assert.Single(counted).RealQuantity);
            var pick = Assert.Single(result);
            // The user name comes from the signed-in principal.
            Assert.Equal(("item1", 5, "dev1", "loc1", "picker"), (pick.ItemId, pick.Quantity, pick.DeviceId, pick.StockLocationId, pick.UserName));
            // Assignments are always looked up by dev1, the device of storage device sd1.
            Assert.All(assignments.Calls, c => Assert.Equal("GetEntitiesIncludedViews(dev1)", c));
            // The one event is the warning about the unknown location loc9.
            Assert.Single(events.Calls, c => c.StartsWith("Insert("));
        }
    }

    public class DailyUseTrajectoryTests
    {
        private static ItemLocationAssignmentView Assignment(int quantity, Item item, StorageDevice storageDevice) => new ItemLocationAssignmentView
        {
            Id = "ila1", ItemId = item.Id, LocationId = "Stock.StockLocation17", Quantity = quantity, Item = item,
            Location = new StockLocationView { Id = "Stock.StockLocation17", Z = 4, StorageDeviceId = storageDevice.Id, StorageDevice = storageDevice, Status = StockLocationStatus.Ok,
                StorageModule = new StorageModuleView { Address = "m1@e1" } }
        };

        [Fact]
        public void AVendingMachineDispenseIsScaledByThePackageQuantityAndBookedAsAPick()
        {
            var storageDevice = new StorageDevice { Id = "sd1", DeviceId = "dev1", DeviceType = DeviceType.VendingMachine, Manufacturer = "Apex" };
            // Each package holds 6 items and 3 are in stock.
            var assignment = Assignment(3, new Item { Id = "item1", PackageQuantity = 6 }, storageDevice);
            var counted = new List<InventoryItemAssignment>();
            var picks = new List<Pick>();
            var service = new TrajectoryConsumptionService(
                new InterfaceFake<IPickService>((name, args) => { if (name == "Add") picks.Add((Pick)args[0]); return null; }).Object,
                new InterfaceFake<IReturnService>().Object, new InterfaceFake<IRestockService>().Object, new InterfaceFake<IWithdrawService>().Object,
                new InterfaceFake<IInventoryService>((name, args) => new[] { new Inventory { Id = "inv1", ItemLocationAssignmentId = "ila1", ExpectedQuantity = 3 } }).Object,
                new InterfaceFake<IDailyUseInventoryItemAssignmentService>((name, args) => { if (name == "Add") counted.Add((InventoryItemAssignment)args[0]); return null; }).Object,
                new InterfaceFake<IDailyUseItemLocationAssignmentService>((name, args) => new[] { assignment }.AsQueryable()).Object,
                new InterfaceFake<IDailyUseStockLocationService>().Object,
                new InterfaceFake<IStorageDeviceRepository>((name, args) => storageDevice).Object,
                new InterfaceFake<ISystemEventService>().Object, new InterfaceFake<IApexApiClientFactory>().Object, new ObjectCopier());

            var transaction = new StockTrajectoryTransaction { StorageDeviceId = "sd1", ProductSku = "5_sd1-17", QtyDispensed = 2 };
            using (SignedIn.As(5, "machine"))
            {
                service.ConsumeVendingTransaction(transaction);
            }

            // 2 packages of 6 from 3 in stock: the count goes to 12, then 12 are picked.
            Assert.Equal(12, transaction.QtyDispensed);
            Assert.Equal(12, Assert.Single(counted).RealQuantity);
            var pick = Assert.Single(picks);
            Assert.Equal(("item1", 12, "dev1", "Stock.StockLocation17"), (pick.ItemId, pick.Quantity, pick.DeviceId, pick.StockLocationId));
        }

        [Fact]
        public async Task APositionThatDiffersFromTheAssignmentIsSentAsAQuantityChange()
        {
            var storageDevice = new StorageDevice { Id = "Stock.StorageDevice3", CustomerId = 5, Manufacturer = "MegaStore" };
            var sent = new List<TrajectoryQuantityChangedNotification>();
            var integration = new InterfaceFake<IStockDailyUseIntegrationClient>((name, args) =>
            {
                sent.Add((TrajectoryQuantityChangedNotification)args[0]);
                return null;
            });
            var service = new TrajectoryLocationAssignmentService(new InterfaceFake<IApexApiClientFactory>().Object,
                new InterfaceFake<IStockDailyUseClientFactory>((name, args) => integration.Object).Object);

            using (SignedIn.As(5, "sync"))
            {
                // The position holds 5, as the assignment does, so nothing is sent.
                await service.SynchronizeItemLocationAssignmentAsync(storageDevice, Assignment(5, new Item { Id = "item1" }, storageDevice), new PositionInfo { Status = "TAUGHT", Quantity = 5 });
                // The position holds 8 against 5 assigned, which gives an adjustment of 3.
                await service.SynchronizeItemLocationAssignmentAsync(storageDevice, Assignment(5, new Item { Id = "item1" }, storageDevice), new PositionInfo { Status = "TAUGHT", Quantity = 8 });
            }

            var notification = Assert.Single(sent);
            // The SKU joins customer 5, the storage device's number 3 and the location's number
            // 17, giving 5_3-17.
            Assert.Equal(("5_3-17", 3, 8, "Stock.StorageDevice3"), (notification.ProductSku, notification.InvAdjustedQty, notification.CurrentQty, notification.StorageDeviceId));
        }
    }
}
